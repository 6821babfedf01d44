using System;
using System.Globalization;

namespace DalleRex.CommonData
{
	/// <summary>
	/// Number formatting of the user's language, for numbers typed or shown in the user interface.
	/// </summary>
	public class LanguageConversion
	{
		/// <summary>
		/// The number format of the current culture.
		/// </summary>
		public IFormatProvider NumberFormat
		{
			get
			{
				return CultureInfo.CurrentCulture.NumberFormat;
			}
		}
	}
}
