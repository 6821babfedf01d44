/*
 * Hosts a native date-time picker window inside a managed form and exposes its size, position and
 * date through properties that talk to that window, not to the Control base. The constructor finds
 * the form's native handle by giving it a temporary caption, restores the caption, registers the
 * date control classes and creates the picker as a visible bordered child of that handle. Size and
 * Location move or query the picker with SetWindowPos and GetWindowRect, DateTime exchanges a
 * SystemTime structure with it, and Dispose destroys it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace DalleRex.DateTimeControl
{
	/// <summary>
	/// Pocket PC DateTimePicker Control
	/// </summary>
	public class DateTimeControl: Control
	{
		#region Constants

		/// <summary>
		/// Class name registered by the ICC_DATE_CLASSES initialisation, which has to run before
		/// CreateWindowEx can use it.
		/// </summary>
		private const string DATETIMEPICK_CLASS = "SysDateTimePick32";
             
		private const int ICC_DATE_CLASSES    = 0x00000100;
		private const int MCSC_BACKGROUND     = 0; // the background color (between months)
		private const int MCSC_TEXT           = 1; // the dates
		private const int MCSC_TITLEBK        = 2; // background of the title
		private const int MCSC_TITLETEXT      = 3;
		private const int MCSC_MONTHBK        = 4; // background within the month cal
		private const int MCSC_TRAILINGTEXT   = 5; // the text color of header & trailing days

		private const int DTS_UPDOWN         = 0x0001;
		private const int DTS_SHOWNONE       = 0x0002;
		private const int DTS_SHORTDATEFORMAT = 0x0000;
		private const int DTS_LONGDATEFORMAT = 0x0004;
		private const int DTS_TIMEFORMAT     = 0x0009;
		private const int DTS_APPCANPARSE    = 0x0010;
		private const int DTS_RIGHTALIGN     = 0x0020;

		/// <summary>
		/// Picker and month calendar messages count from the same 0x1000 base, so DTM_ and MCM_
		/// codes overlap and only mean something when sent to their own window class.
		/// </summary>
		private const int DTM_GETSYSTEMTIME = (0x1000 + 1);
		private const int DTM_SETSYSTEMTIME = (0x1000 + 2);
		private const int DTM_GETRANGE      = (0x1000 + 3);
		private const int DTM_SETRANGE      = (0x1000 + 4);
		private const int DTM_SETFORMATA    = (0x1000 + 5);
		private const int DTM_SETFORMATW    = (0x1000 + 50);
		private const int DTM_SETMCCOLOR    = (0x1000 + 6);
		private const int DTM_GETMCCOLOR    = (0x1000 + 7);
		private const int DTM_GETMONTHCAL   = (0x1000 + 8);
		private const int DTM_SETMCFONT     = (0x1000 + 9);
		private const int DTM_GETMCFONT     = (0x1000 + 10);
         
		private const int MCM_GETCURSEL        = (0x1000 + 1);
		private const int MCM_SETCURSEL        = (0x1000 + 2);
		private const int MCM_GETMAXSELCOUNT   = (0x1000 + 3);
		private const int MCM_SETMAXSELCOUNT   = (0x1000 + 4);
		private const int MCM_GETSELRANGE      = (0x1000 + 5);
		private const int MCM_SETSELRANGE      = (0x1000 + 6);
		private const int MCM_GETMONTHRANGE    = (0x1000 + 7);
		private const int MCM_SETDAYSTATE      = (0x1000 + 8);
		private const int MCM_GETMINREQRECT    = (0x1000 + 9);
		private const int MCM_SETCOLOR         = (0x1000 + 10);
		private const int MCM_GETCOLOR         = (0x1000 + 11);
		private const int MCM_SETTODAY         = (0x1000 + 12);
		private const int MCM_GETTODAY         = (0x1000 + 13);
		private const int MCM_HITTEST          = (0x1000 + 14);

		private const uint WS_POPUP            = 0x80000000;
		private const uint WS_BORDER           = 0x00800000;
		private const uint WS_CHILD            = 0x40000000;
		private const uint WS_VISIBLE          = 0x10000000;

		private const int SWP_NOSIZE         = 0x0001;
		private const int SWP_NOMOVE         = 0x0002;
		private const int SWP_NOZORDER       = 0x0004;
		private const int SWP_NOREDRAW       = 0x0008;
		private const int SWP_NOACTIVATE     = 0x0010;
		private const int SWP_FRAMECHANGED   = 0x0020;
		private const int SWP_SHOWWINDOW     = 0x0040;
		private const int SWP_HIDEWINDOW     = 0x0080;
		private const int SWP_NOCOPYBITS     = 0x0100;
		private const int SWP_NOOWNERZORDER  = 0x0200;

		private const int GW_HWNDFIRST       = 0;
		private const int GW_HWNDLAST        = 1;
		private const int GW_HWNDNEXT        = 2;
		private const int GW_HWNDPREV        = 3;
		private const int GW_OWNER           = 4;
		private const int GW_CHILD           = 5;


		#endregion

		/// <summary>
		/// Native picker handle; every property sends to it, and Dispose zeroes it after destroying
		/// the window.
		/// </summary>
		private IntPtr _hWnd;
		private IntPtr _hWndParent;

		#region Constructor and Destructor
		public DateTimeControl(Control control)
		{
			string strOldCaption = control.Text;
             
		
			// FindWindow with a null class matches on title alone, so this caption has to be
			// unique while it is set.
			control.Text = "DalleRex Date Time Control";
             
			IntPtr hWndParent = Win32.FindWindow(null, control.Text);
			_hWndParent = hWndParent;

			control.Text = strOldCaption; 
			
			Win32.InitCommonControlsExType init = new Win32.InitCommonControlsExType();
			init.dwICC = ICC_DATE_CLASSES;
			// The native call requires dwSize to hold the structure size, 8 bytes for its two
			// ints.
			init.dwSize = Marshal.SizeOf(init);

			Win32.InitCommonControlsEx(ref init);
      
			// Bounds are this control's inherited Left, Top, Width and Height at construction
			// time; later changes reach the picker only through Size and Location.
			_hWnd = Win32.CreateWindowEx(
				0,
				DATETIMEPICK_CLASS,
				"",
				WS_BORDER | WS_CHILD | WS_VISIBLE,
				Left,
				Top,
				Width,
				Height,
				hWndParent,
				0,0,
				null);
	
		}

		/// <summary>
		/// The native picker window goes with the control.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			Win32.DestroyWindow(_hWnd);
			_hWnd = IntPtr.Zero;
			base.Dispose(disposing);
		}

		#endregion


		#region Properties

		/// <summary>
		/// Hides Control.Size, so code that holds this object as a Control reads and sets the
		/// managed bounds instead of the picker's.
		/// </summary>
		public Size Size
		{
			get
			{
				Rectangle r;
                  
				// The native RECT's right and bottom land in Width and Height.
				Win32.GetWindowRect(_hWnd, out r);

				return new Size(r.Width - r.X, r.Height - r.Y);
			}
         
			set
			{
				// SWP_NOMOVE makes the zero x and y ignored. With no SWP_NOZORDER, the zero
				// insert-after handle is HWND_TOP, so resizing also raises the picker among its
				// siblings.
				Win32.SetWindowPos(_hWnd, IntPtr.Zero, 
					0, 0, value.Width, value.Height, 
					SWP_NOMOVE);
			}
		}
         
		public Point Location
		{
			get
			{   
				Rectangle r;
                  
				Win32.GetWindowRect(_hWnd, out r);

				// Screen coordinates, turned into the parent's client coordinates that the setter
				// takes.
				Point p = new Point(r.Left, r.Top);
				Win32.ScreenToClient(_hWndParent, ref p);
				return p;
			}
         
			set
			{
				// SWP_NOSIZE keeps the current size; the point is in the parent's client
				// coordinates, matching what the getter returns.
				Win32.SetWindowPos(_hWnd, IntPtr.Zero, 
					value.X, value.Y,
					0, 0, 
					SWP_NOSIZE);
			}
		}
         
		public DateTime DateTime
		{
			get
			{
			   Win32.SystemTime st = new Win32.SystemTime();
            
				// The return code is not checked. If the picker leaves st unfilled, its zero
				// fields make the conversion to DateTime throw.
				Win32.SendMessageSystemTime(
					_hWnd,
					DTM_GETSYSTEMTIME,
					0, ref st);

				return st;
			}

			set
			{
				// The explicit conversion also fills the day of week, which the native structure
				// carries alongside the date.
				Win32.SystemTime st = 	(Win32.SystemTime)value;
            
				Win32.SendMessageSystemTime(
					_hWnd, 
					DTM_SETSYSTEMTIME,
					0, ref st);
			}
		}

		#endregion
	}
}
