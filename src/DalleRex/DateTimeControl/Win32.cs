/*
 * Declares the native window functions and structures used by the date-time picker wrapper, and
 * converts between DateTime and the native eight-field time structure. Each import names its entry
 * point explicitly, and SendMessageSystemTime is a typed SendMessageW whose last argument is
 * passed by reference so the picker can fill or read it.
 */
using System;
using System.Runtime.InteropServices;

namespace DalleRex.DateTimeControl
{
	/// <summary>
	/// This class is for Win32 imports and stuff
	/// </summary>

	internal class Win32 
	{
		
		public struct SystemTime
		{
			/// <summary>
			/// Field order matches the native layout: year, month, day of week, day, hour, minute,
			/// second, milliseconds, each 16 bits.
			/// </summary>
			private ushort _year, _month, _dayOfWeek, _day, _hour, _minute, _second, _milliseconds;
             
			public static implicit operator System.DateTime(SystemTime systemTime) 
			{
				// The day of week is ignored; the DateTime constructor throws when a field is out
				// of range, such as a month or day of 0.
				return new System.DateTime(
					systemTime._year,
					systemTime._month,
					systemTime._day,
					systemTime._hour,
					systemTime._minute,
					systemTime._second,
					systemTime._milliseconds);   
			} 

			public static explicit operator SystemTime(System.DateTime dateTime) 
			{
				// DayOfWeek numbers Sunday as 0, matching the native field; ticks below one
				// millisecond are dropped.
				return new SystemTime()
				{
					_year = (ushort)dateTime.Year,
					_month = (ushort)dateTime.Month,
					_dayOfWeek = (ushort)dateTime.DayOfWeek,
					_day = (ushort)dateTime.Day,
					_hour = (ushort)dateTime.Hour,
					_minute = (ushort)dateTime.Minute,
					_second = (ushort)dateTime.Second,
					_milliseconds = (ushort)dateTime.Millisecond
				};    
			} 
		}
             
		public struct InitCommonControlsExType
		{
			/// <summary>
			/// Field order follows the native structure: size first, then the class flags.
			/// </summary>
			public int dwSize, dwICC;            
		}     

		[DllImport("Coredll", EntryPoint="DestroyWindow", SetLastError=false)]
		public static extern int DestroyWindow(IntPtr hWnd);



		/// <summary>
		/// cch counts UTF-16 characters, two bytes each in the byte buffer.
		/// </summary>
		[DllImport("Coredll", EntryPoint="GetWindowTextW", SetLastError=false)]
		public static extern int GetWindowText(
			IntPtr hWnd, 
			[Out] byte[] lpString, 
			int cch);

		[DllImport("Coredll", EntryPoint="GetWindow", SetLastError=false)]
		public static extern IntPtr GetWindow(IntPtr hWnd, int wCmd);

		[DllImport("Coredll", EntryPoint="GetActiveWindow", SetLastError=false)]
		public static extern IntPtr GetActiveWindow();

		[DllImport("Coredll", EntryPoint="FindWindow", SetLastError=false)]
		public static extern IntPtr FindWindow(
			string className, 
			string windowName);

		[DllImport("Coredll", EntryPoint="SetWindowPos", SetLastError=false)]
		public static extern bool SetWindowPos(
			IntPtr hWnd, 
			IntPtr hWndInsertAfter, 
			int x, 
			int y, 
			int cx, 
			int cy, 
			uint uFlags);



		[DllImport("Coredll", EntryPoint="SendMessageW", SetLastError=false)]
		public static extern int SendMessageSystemTime(
			IntPtr hWnd, 
			uint Msg, 
			int wParam, 
			ref SystemTime lParam);
		
		[DllImport("CoreDll", EntryPoint="CreateWindowEx", SetLastError=false)]
		public static extern IntPtr CreateWindowEx(
			int dwExStyle, 
			string lpClassName, 
			string lpWindowName, 
			uint dwStyle, 
			int x, 
			int y, 
			int nWidth, 
			int nHeight, 
			IntPtr hWndParent, 
			int hMenu, 
			int hInstance, 
			[In] byte[] lpParam);

		[DllImport("Coredll", EntryPoint="GetWindowRect", SetLastError=false)]
		public static extern bool GetWindowRect(
			IntPtr hWnd, 
			out System.Drawing.Rectangle rect);

		[DllImport("Coredll", EntryPoint="ScreenToClient", SetLastError=false)]
		public static extern bool ScreenToClient(
			IntPtr hWnd, 
			ref System.Drawing.Point point);

		[DllImport("Commctrl", EntryPoint="InitCommonControlsEx", SetLastError=false)]
		public static extern bool InitCommonControlsEx(
			ref InitCommonControlsExType init);

	}
}
