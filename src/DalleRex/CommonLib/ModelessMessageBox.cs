using System;
using System.Threading;
using System.Windows.Forms;

namespace DalleRex.CommonLib
{
	/// <summary>
	/// Message boxes that leave the caller's windows free: each box runs on a thread of its own.
	/// A box with only an OK button returns DialogResult.OK at once and stays up by itself; a box
	/// that asks a question waits for the answer and returns it.
	/// </summary>
	public static class ModelessMessageBox
	{
		/// <summary>
		/// Shows a text with an OK button and returns at once.
		/// </summary>
		public static DialogResult Show(string a_strText)
		{
			return Show(null, a_strText, "", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1);
		}

		/// <summary>
		/// Shows a message box without owner; see the class summary for when it returns.
		/// </summary>
		public static DialogResult Show(string a_strText, string a_strCaption, MessageBoxButtons a_enButtons, MessageBoxIcon a_enIcon, MessageBoxDefaultButton a_enDefault)
		{
			return Show(null, a_strText, a_strCaption, a_enButtons, a_enIcon, a_enDefault);
		}

		/// <summary>
		/// Shows a message box owned by a_objOwner (none if null); see the class summary for when
		/// it returns.
		/// </summary>
		public static DialogResult Show(IWin32Window a_objOwner, string a_strText, string a_strCaption, MessageBoxButtons a_enButtons, MessageBoxIcon a_enIcon, MessageBoxDefaultButton a_enDefault)
		{
			DialogResult l_enResult = DialogResult.OK;
			Exception l_objError = null;
			// The owner's handle is read here, on the owner's thread.
			IWin32Window l_objOwner = (a_objOwner == null) ? null : new OwnerHandle(a_objOwner.Handle);
			Thread l_thrBox = new Thread(delegate()
			{
				try
				{
					l_enResult = MessageBox.Show(l_objOwner, a_strText, a_strCaption, a_enButtons, a_enIcon, a_enDefault);
				}
				catch (Exception e)
				{
					l_objError = e;
				}
			});
			l_thrBox.SetApartmentState(ApartmentState.STA);
			l_thrBox.IsBackground = true;
			l_thrBox.Start();
			if (a_enButtons == MessageBoxButtons.OK)
				return DialogResult.OK;
			l_thrBox.Join();
			if (l_objError != null)
				throw new InvalidOperationException("The message box could not be shown.", l_objError);
			return l_enResult;
		}

		/// <summary>
		/// A window handle taken from the owner, usable from the box's thread.
		/// </summary>
		private class OwnerHandle : IWin32Window
		{
			private IntPtr m_ptrHandle;

			public OwnerHandle(IntPtr a_ptrHandle)
			{
				m_ptrHandle = a_ptrHandle;
			}

			public IntPtr Handle
			{
				get { return m_ptrHandle; }
			}
		}
	}
}
