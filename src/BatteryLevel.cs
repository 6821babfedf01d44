/*
 * Plain data holders: BatteryLevel keeps battery low limits, a voltage, event and dial-out
 * settings and three raw sentinel codes, and ProgressBarUpdateEventArgs carries a progress type
 * and value string for a progress-bar update event.
 */
using System;
using System.Windows.Forms;
using DalleRex.CommonData;
using DalleRex.PrimeLogComms;

namespace DalleRex.PrimeLogControl
{
	/// <summary>
	/// Summary description for BatteryLevel.
	/// </summary>
	public class BatteryLevel
	{
		public float	LoggerLow;
		public float	ModemLow;
		public float	AuxLow;
		public int		BatteryVoltage;
		public int		BatteryEvents;
		public int		BatteryDialOut; 

		public const uint LOGGER_NO_VALUE = 0x82828282;
		public const uint LOGGER_OVER_RANGE = 0x7f7f7f7f;
		public const uint LOGGER_UNDER_RANGE = 0x81818181;

		public BatteryLevel()
		{
		}
	}

	public class ProgressBarUpdateEventArgs : EventArgs
	{
		private enProgressType m_enProgressType;
		private string m_strProgressValue = "";
		public enProgressType ProgressType
		{
			get
			{
				return m_enProgressType;
			}
		}
		public string ProgressValue
		{
			get
			{
				return m_strProgressValue;
			}
		}
		
		/// <summary>
		/// Both values are fixed here; the properties have no setters.
		/// </summary>
		public ProgressBarUpdateEventArgs(enProgressType a_enProgressType, string a_strProgressValue)
		{
			m_enProgressType = a_enProgressType;
			m_strProgressValue = a_strProgressValue;
		}
	}
}
