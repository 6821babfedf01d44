using System;
using System.Globalization;
using System.Windows.Forms;

namespace DalleRex.CommonLib
{
	/// <summary>
	/// Key filter for text boxes that take a decimal number.
	/// </summary>
	public static class PWKeyPress
	{
		/// <summary>
		/// True when a_chrKey must be dropped (the KeyPress Handled value): control keys always
		/// pass; a typed character passes only if the box's text, with the selection replaced by
		/// it, is still a leading minus, digits and at most one decimal separator of the current
		/// culture.
		/// </summary>
		public static bool Validate(TextBox a_txtBox, char a_chrKey)
		{
			if (Char.IsControl(a_chrKey))
				return false;
			char l_chrSeparator = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator[0];
			string l_strNew = a_txtBox.Text.Remove(a_txtBox.SelectionStart, a_txtBox.SelectionLength).Insert(a_txtBox.SelectionStart, a_chrKey.ToString());
			bool l_blnSeparator = false;
			for (int i = 0; i < l_strNew.Length; i++)
			{
				char c = l_strNew[i];
				if (c == '-' && i == 0)
					continue;
				if (c == l_chrSeparator && !l_blnSeparator)
					l_blnSeparator = true;
				else if (c < '0' || c > '9')
					return true;
			}
			return false;
		}
	}
}
