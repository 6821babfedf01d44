/*
 * Converts stored battery calibration readings into voltages, carries modem status for events, and
 * fills combo and list boxes from string arrays. BatteryNVR needs SetBatteryValue for a battery
 * type before BatteryState for that type, since BatteryState interpolates between the two
 * calibration points the former loads.
 */
using System;
using System.Windows.Forms;
using DalleRex.CommonData;
using DalleRex.PrimeLogComms;

namespace DalleRex.PrimeLogControl
{
	[Serializable]
	public class BatteryNVR:CmdNVR
	{
		private	int		m_intLogger3V;
		private	int		m_intModem6V;
		private	int 		m_intAux6V;
		private	int		m_intAux9V;
		private	int		m_intLogger3_6V;
		private	int		m_intModem9V;

		#region properties

		public int Logger3V
		{
			get
			{
				return m_intLogger3V;
			}
			set
			{
				m_intLogger3V = value;
			}
		}

		public int Modem6V
		{
			get
			{
				return m_intModem6V;
			}
			set
			{
				m_intModem6V = value;
			}
		}

		public int Aux6V
		{
			get
			{
				return m_intAux6V;
			}
			set
			{
				m_intAux6V = value;
			}
		}

		public int Aux9V
		{
			get
			{
				return m_intAux9V;
			}
			set
			{
				m_intAux9V = value;
			}
		}

		public int Logger3_6V
		{
			get
			{
				return m_intLogger3_6V;
			}
			set
			{
				m_intLogger3_6V = value;
			}
		}

		public int Modem9V
		{
			get
			{
				return m_intModem9V;
			}
			set
			{
				m_intModem9V = value;
			}
		}

		#endregion

		public BatteryNVR()
		{

		}

		#region public methods
		/// <summary>
		/// Type 1 is logger, 2 modem and 3 auxiliary; each reads two 16-bit values from Data, low
		/// byte first, and the one for the 3.6 V or 9 V point is divided by 16. Any other type
		/// changes nothing.
		/// </summary>
		public void SetBatteryValue(int a_intBatteryType)
		{
			switch(a_intBatteryType)
			{
				case 1:	m_intLogger3V = Data[0];
                     	m_intLogger3V += (Data[1] << 8);
						m_intLogger3_6V = Data[8];
						m_intLogger3_6V += (Data[9] << 8);
						m_intLogger3_6V /= 16;
						break;
				case 2:	m_intModem6V = Data[2];
						m_intModem6V += (Data[3] << 8);
						m_intModem9V = Data[10];
						m_intModem9V += (Data[11] << 8);
						m_intModem9V /= 16;
						break;
				case 3:	m_intAux6V = Data[4];
						m_intAux6V += (Data[5] << 8);
						m_intAux9V = Data[6];
						m_intAux9V += (Data[7] << 8);
						m_intAux9V /= 16;
						break;
			}
		}

		/// <summary>
		/// Linear interpolation: a reading equal to the high point gives 3.6 V (type 1) or 9 V
		/// (types 2 and 3), one equal to the low point gives 0.6 or 3 V less. Example: type 1 with
		/// points 2000 and 1400 and reading 1700 gives 3.6 - 0.6 * 300 / 600 = 3.3 V. Only type 3
		/// clamps negative results to 0; unknown types return 0.
		/// </summary>
		public float BatteryState(long a_lngBatteryLevel, int a_intBatteryType)
		{
			float fltVoltage = 0.0F;

			switch(a_intBatteryType)
			{
				case 1: fltVoltage = 3.6F - ((0.6F * ((float)m_intLogger3_6V - (float)a_lngBatteryLevel)) / (m_intLogger3_6V - m_intLogger3V));
						break;
				case 2: fltVoltage = 9.0F - (3.0F * (m_intModem9V - a_lngBatteryLevel) / (m_intModem9V - m_intModem6V));
						break;
				case 3: if((fltVoltage = 9.0F - (3 * (m_intAux9V - (float)a_lngBatteryLevel) / (m_intAux9V - m_intAux6V))) < 0)
							fltVoltage = 0;
						break;
			}

			return fltVoltage;
		}
		#endregion
	}

	public class ModemStatusEventArgs : EventArgs
	{
		private string m_strSiteName = "";
		private string m_strPhoneNumber = "" ;
		public string SiteName
		{
			get
			{
				return m_strSiteName;
			}
		}
		public string PhoneNumber
		{
			get
			{
				return m_strPhoneNumber;
			}
		}

		public ModemStatusEventArgs(string a_strSiteName, string a_strPhoneNumber)
		{
			m_strSiteName = a_strSiteName;
			m_strPhoneNumber = a_strPhoneNumber;
		}
	}

	public class FormUtilities
    {
        #region constructor/destructor
        public FormUtilities()
		{						
		}//constructor

		#endregion constructor/destructor

		#region public methods

		/// <summary>
		/// Appends the first a_intNoOfItems strings without clearing, so repeated calls add
		/// duplicates; addComboItems below does the same.
		/// </summary>
		public void AddComboItems(int a_intNoOfItems, string[] a_strItemString, ComboBox a_cmbComboBox)
		{
			object[] objItemList = new object[a_intNoOfItems];

			for (int i=0; i<=a_intNoOfItems-1; i++)
			{
				objItemList[i] = a_strItemString[i];
				a_cmbComboBox.Items.Add(objItemList[i]);
			}
		}

		public void addComboItems(int a_intNoOfItems, string[] a_strItemString, ComboBox a_cmbComboBox)
        {
			object[] objItemList = new object[a_intNoOfItems];

			for (int i=0; i<=a_intNoOfItems-1; i++)
			{
				objItemList[i] = a_strItemString[i];
				a_cmbComboBox.Items.Add(objItemList[i]);
			}
		}

		/// <summary>
		/// Clears the box first, then adds the first noOfItems strings; a count of 0 or less leaves
		/// it empty. SetListItems does the same for a ListBox.
		/// </summary>
		public void setComboItems(int noOfItems, string[] itemString, ComboBox comboBox)
        {
			comboBox.Items.Clear();
			
			if(noOfItems > 0)
			{
				object[] itemList = new object[noOfItems];
				for (int i=0; i<=noOfItems-1; i++)
				{
					itemList[i] = itemString[i];
					comboBox.Items.Add(itemList[i]);
				}
			}
		}

		public void SetListItems(int noOfItems, string[] itemString, ListBox listBox)
        {
			listBox.Items.Clear();

			if(noOfItems > 0)
			{
				object[] itemList = new object[noOfItems];
				for (int i=0; i<=noOfItems-1; i++)
				{
					itemList[i] = itemString[i];
					listBox.Items.Add(itemList[i]);
				}
			}
		}
		#endregion public methods
	}
}
