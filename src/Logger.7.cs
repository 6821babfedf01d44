using System;
using System.Windows.Forms;
using Valmebex.SerialComms;
using DalleRex.CommonLib;
using DalleRex.PrimeLogComms;
using DalleRex.PrimeLogControl.Sensors;

namespace DalleRex.PrimeLogControl
{
	public partial class Logger
	{
		#region Constants
		/// <summary>
		/// NVR address of the 12 bytes of battery calibration that BatteryNVR unpacks.
		/// </summary>
		private const uint BATTERY_NVR_ADDRESS = 412;
		private const int BATTERY_NVR_LENGTH = 12;
		#endregion

		/// <summary>
		/// The battery calibration last read from NVR.
		/// </summary>
		private BatteryNVR m_objBatteryNVR;

		#region Connection
		/// <summary>
		/// Open the link to the logger for the selected comms setting: the serial port, or a
		/// dial through the modem to this logger's phone number. An open link is kept.
		/// </summary>
		/// <returns>True when the link is open.</returns>
		private bool Connect()
		{
			if (communication.Serial.IsConnected)
				return true;

			if (m_enCommsSetting != enCommsSettings.Modem)
			{
				communication.SetUpConnection(m_objSerialPortSettings);
				return SerialConnect();
			}

			communication.SetUpConnection(m_objModemPortSettings);
			communication.Modem.Dialling -= tapi_Dialling;
			communication.Modem.Connected -= tapi_Connected;
			communication.Modem.Idle -= tapi_Idle;
			communication.Modem.Disconnected -= tapi_Disconnected;
			communication.Modem.Dialling += tapi_Dialling;
			communication.Modem.Connected += tapi_Connected;
			communication.Modem.Idle += tapi_Idle;
			communication.Modem.Disconnected += tapi_Disconnected;

			return communication.Modem.Dial(m_strModemStrings[(int)enModemStringOffsets.Dial] + ThisPhoneNumber);
		}

		/// <summary>
		/// Open the serial port given to the last SetUpConnection.
		/// </summary>
		/// <returns>True when the port is open.</returns>
		private bool SerialConnect()
		{
			return communication.Serial.Connect();
		}

		/// <summary>
		/// Step the progress bar once.
		/// </summary>
		/// <returns>False once the user has clicked abort.</returns>
		private bool UpdateCommsProgress()
		{
			if (ProgressBarUpdate != null)
				ProgressBarUpdate(this, new ProgressBarUpdateEventArgs(enProgressType.PROGRESS_PERFORMSTEP, ""));

			return !m_blnAbortClicked;
		}
		#endregion

		#region Checks
		/// <summary>
		/// Read the battery calibration from NVR and the battery's level register, and compare the
		/// level in volts with the low level of that battery.
		/// </summary>
		/// <param name="a_blnShowWarning">Show a message when the battery is low and no auto dial
		/// or alarm is in progress.</param>
		/// <param name="a_intBatteryType">LoggerBattery, ModemBattery or AuxBattery.</param>
		/// <param name="a_blnReadCalibration">Read the calibration from NVR first.</param>
		/// <returns>COMMS_LOWBATTERY when low, else the comms result.</returns>
		private enComms CheckBatteryStatus(bool a_blnShowWarning, int a_intBatteryType, bool a_blnReadCalibration)
		{
			if (m_objBatteryNVR == null || a_blnReadCalibration)
			{
				m_objBatteryNVR = new BatteryNVR();
				m_objBatteryNVR.Address = BATTERY_NVR_ADDRESS;
				m_objBatteryNVR.Length = BATTERY_NVR_LENGTH;
				if (communication.Read(m_objBatteryNVR) != RxTx.LoggerResponse.LOGGER_OK)
					return enComms.COMMS_RDNVR_ERR;
			}
			m_objBatteryNVR.SetBatteryValue(a_intBatteryType);

			// The battery registers follow each other in the order of the battery types.
			CmdCVR objCmdCVR = new CmdCVR();
			objCmdCVR.Init(new byte[] { (byte)(sCVRFunction.CVR_LOGGER_BATT + a_intBatteryType - LoggerBattery) });
			if (communication.Read(objCmdCVR) != RxTx.LoggerResponse.LOGGER_OK)
				return enComms.COMMS_RDCVR_ERR;

			uint ulLevel = BitConverter.ToUInt32(objCmdCVR.Data, 0);
			if (ulLevel == BatteryLevel.LOGGER_NO_VALUE || ulLevel == BatteryLevel.LOGGER_OVER_RANGE)
				return enComms.COMMS_NO_ERR;

			float fltLow = m_objBatteryLevel.AuxLow;
			if (a_intBatteryType == LoggerBattery)
				fltLow = m_objBatteryLevel.LoggerLow;
			else if (a_intBatteryType == ModemBattery)
				fltLow = m_objBatteryLevel.ModemLow;

			if (ulLevel != BatteryLevel.LOGGER_UNDER_RANGE && !(m_objBatteryNVR.BatteryState(ulLevel, a_intBatteryType) < fltLow))
				return enComms.COMMS_NO_ERR;

			if (a_blnShowWarning && !m_blnAutoDialOrAlarmInProgress)
				ModelessMessageBox.Show(GetError(enComms.COMMS_LOWBATTERY));
			return enComms.COMMS_LOWBATTERY;
		}

		/// <summary>
		/// General compatibility checks of a logger read for the first time: its options must name
		/// a logger type this control knows.
		/// </summary>
		private enComms CheckCompatibility(CmdLogInfo a_objLogInfo)
		{
			if (PLUtility.Instance.OptsToLoggerType(Convert.ToUInt32(a_objLogInfo.Options & 383)) == null)
				return enComms.COMMS_INCOMPAT_ERR;

			return enComms.COMMS_NO_ERR;
		}
		#endregion

		#region ReadInternalValues
		/// <summary>
		/// Read the factory calibration held in NVR for the analogue channel of a slave, by the
		/// type of its sensor.
		/// </summary>
		/// <param name="a_intSlave">Slave whose analogue channel is read.</param>
		private enComms ReadInternalValues(int a_intSlave)
		{
			Channel objChannel = LoggChannel[(a_intSlave * 3) + 2];
			enComms enReturn = enComms.COMMS_NO_ERR;

			if (!objChannel.ChannelAvailable)
				return enReturn;

			switch (objChannel.AnaSensor.Sensor.enType)
			{
				case enAnaSensType.SENSTYPE_TRANSDUCER:
					if ((enReturn = ReadPCal(objChannel, cmdNVR)) == enComms.COMMS_NO_ERR)
						enReturn = ReadNonLin(objChannel, cmdNVR);
					break;
				case enAnaSensType.SENSTYPE_VOLTAGE:
					if ((enReturn = ReadVoltageGain(objChannel, cmdNVR)) == enComms.COMMS_NO_ERR
						&& (enReturn = ReadVoltageImpedance(objChannel, cmdNVR)) == enComms.COMMS_NO_ERR)
						enReturn = ReadVoltageOffset(objChannel, cmdNVR);
					break;
				case enAnaSensType.SENSTYPE_CURRENT:
					if ((enReturn = ReadCurrentGain(objChannel, cmdNVR)) == enComms.COMMS_NO_ERR
						&& (enReturn = ReadCurrentImpedance(objChannel, cmdNVR)) == enComms.COMMS_NO_ERR)
						enReturn = ReadCurrentOffset(objChannel, cmdNVR);
					break;
			}

			return enReturn;
		}
		#endregion

		#region SetAnalogueHostInfo
		/// <summary>
		/// Pack the settings of an analogue channel into its host block and write the block.
		/// </summary>
		/// <param name="a_enBlock">The analogue host block of the channel.</param>
		private enComms SetAnalogueHostInfo(CmdHostInfo.enHostBlock a_enBlock)
		{
			CmdHostAnalogueInfo cmdAnalogueInfo = new CmdHostAnalogueInfo();
			cmdAnalogueInfo.Index = a_enBlock;

			// The block is read first so that the bytes PackData does not own are kept.
			if (!ReadHostBlock(cmdAnalogueInfo))
				return enComms.COMMS_RDHOST_ERR;

			PackData(a_enBlock, cmdAnalogueInfo.Data);
			if (communication.Set(cmdAnalogueInfo) != RxTx.LoggerResponse.RESPONSE_OK)
				return enComms.COMMS_WRITEHOST_ERR;

			if (!UpdateCommsProgress())
				return enComms.COMMS_ABORTED;

			return enComms.COMMS_NO_ERR;
		}
		#endregion
	}
}
