using System;
using Valmebex.SerialComms;
using DalleRex.CommonLib;
using DalleRex.PrimeLogComms;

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
				if (communication.Read(m_objBatteryNVR) != RxTx.LoggerResponse.RESPONSE_OK)
					return enComms.COMMS_RDNVR_ERR;
			}
			m_objBatteryNVR.SetBatteryValue(a_intBatteryType);

			// The battery registers follow each other in the order of the battery types.
			CmdCVR objCmdCVR = new CmdCVR();
			objCmdCVR.Init(new byte[] { (byte)(sCVRFunction.CVR_LOGGER_BATT + a_intBatteryType - LoggerBattery) });
			if (communication.Read(objCmdCVR) != RxTx.LoggerResponse.RESPONSE_OK)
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
			Channel objChannel = LoggChannel[(a_intSlave * 3) + (int)enChanNum.CHANNEL_ANA1];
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
			return SetHostInfo(new CmdHostAnalogueInfo(), a_enBlock);
		}

		/// <summary>
		/// Pack the settings of a channel into its analogue or digital host block and write it.
		/// </summary>
		private enComms SetHostInfo(CmdHostInfo a_objHostInfo, CmdHostInfo.enHostBlock a_enBlock)
		{
			a_objHostInfo.Index = a_enBlock;

			// The block is read first so that the bytes PackData does not own are kept.
			if (!ReadHostBlock(a_objHostInfo))
				return enComms.COMMS_RDHOST_ERR;

			PackData(a_enBlock, a_objHostInfo.Data);
			if (communication.Set(a_objHostInfo) != RxTx.LoggerResponse.RESPONSE_OK)
				return enComms.COMMS_WRITEHOST_ERR;

			if (!UpdateCommsProgress())
				return enComms.COMMS_ABORTED;

			return enComms.COMMS_NO_ERR;
		}
		#endregion

		#region WriteConfig
		/// <summary>
		/// Program the logger with this configuration: site information, notes, survey details,
		/// host blocks, phone numbers, and per slave the clock, sensors, memory, logging functions
		/// and events. The log memory is cleared.
		/// </summary>
		/// <param name="a_blnDisconnect">Disconnect when done.</param>
		/// <param name="a_blnAutoDialOrAlarmInProgress">Suppresses message boxes.</param>
		/// <returns>Error code.</returns>
		public enComms WriteConfig(bool a_blnDisconnect, bool a_blnAutoDialOrAlarmInProgress)
		{
			m_blnAutoDialOrAlarmInProgress = a_blnAutoDialOrAlarmInProgress;
			enComms enReturn = enComms.COMMS_NO_ERR;

			try
			{
				if (ProgressBarUpdate != null)
				{
					ProgressBarUpdate(this, new ProgressBarUpdateEventArgs(enProgressType.PROGRESS_SETTEXT, resourceManager.GetString(m_enCommsSetting == enCommsSettings.Modem ? "srConnect" : "srInitialisation")));
					ProgressBarUpdate(this, new ProgressBarUpdateEventArgs(enProgressType.PROGRESS_SETVALUE, "1"));
				}

				if (!Connect())
				{
					enReturn = enComms.COMMS_CONNECT_ERR;
					goto END;
				}

				if ((enReturn = ReadLogInfo(true)) != enComms.COMMS_NO_ERR)
					goto END;

				int intSlaves = Channels <= 3 ? 1 : 2;
				if (ProgressBarUpdate != null)
					ProgressBarUpdate(this, new ProgressBarUpdateEventArgs(enProgressType.PROGRESS_SETMAX, (40 * intSlaves).ToString()));

				if ((enReturn = SetSiteInfo()) != enComms.COMMS_NO_ERR
					|| (enReturn = SetHostNotes()) != enComms.COMMS_NO_ERR
					|| (enReturn = SetHostSurveyTest()) != enComms.COMMS_NO_ERR
					|| (enReturn = SetHostSurveyLocation()) != enComms.COMMS_NO_ERR)
					goto END;

				if (NewConfig)
				{
					// Auto zero sets the sensor offset that the analogue block carries.
					if (m_bolAutoZero1 && (enReturn = AutoZero((int)enChanNum.CHANNEL_ANA1)) != enComms.COMMS_NO_ERR)
						goto END;
					if (m_bolAutoZero2 && m_intNumAnalogueChannels > 1 && (enReturn = AutoZero((int)enChanNum.CHANNEL_ANA2)) != enComms.COMMS_NO_ERR)
						goto END;

					// The blocks are written as ReadNewConfig reads them.
					foreach (CmdHostInfo.enHostBlock index in CmdHostInfo.AnalogueChannelIndices)
					{
						if ((index != CmdHostInfo.enHostBlock.HIBLOCK_ANALOGUESENSOR_2 || m_intNumAnalogueChannels > 1)
							&& (enReturn = SetAnalogueHostInfo(index)) != enComms.COMMS_NO_ERR)
							goto END;
					}
					foreach (CmdHostInfo.enHostBlock index in CmdHostInfo.DigitalChannelIndices)
					{
						if ((m_intNumDigitalChannels > 1 || (index != CmdHostInfo.enHostBlock.HIBLOCK_DIGITALSENSOR_3 && index != CmdHostInfo.enHostBlock.HIBLOCK_DIGITALSENSOR_4))
							&& (enReturn = SetHostInfo(new CmdHostDigitalInfo(), index)) != enComms.COMMS_NO_ERR)
							goto END;
					}
				}

				if ((enReturn = SetPhoneNumbers()) != enComms.COMMS_NO_ERR)
					goto END;

				for (int intSlave = 0; intSlave < intSlaves; intSlave++)
				{
					communication.CommandAdd.Slave = intSlave;
					if ((enReturn = UpdateClock(m_enUpdateClock, m_intTimeBandSecs)) != enComms.COMMS_NO_ERR
						|| (enReturn = ClearLogMem()) != enComms.COMMS_NO_ERR
						|| (enReturn = SetSensorConfig(intSlave * 3, m_byteHWVersion)) != enComms.COMMS_NO_ERR
						|| (enReturn = GetAvailableMemory(intSlave)) != enComms.COMMS_NO_ERR)
						goto END;

					// The memory left after the phantom and stored functions is shared between
					// the event counts and the cyclic functions.
					CheckPhantomFuncs();
					m_ulMemAvailable = CalcNumCyclicBytesPerDay(intSlave, m_ulMemAvailable);
					uint ulEventCount = m_ulMemAvailable / 160;
					m_ulMemAvailable -= CalcEventMemory(ref ulEventCount);

					if ((enReturn = ReserveEventMemory(intSlave, ulEventCount)) != enComms.COMMS_NO_ERR
						|| (enReturn = SetLoggingFuncs(intSlave)) != enComms.COMMS_NO_ERR
						|| (enReturn = SetEvents(intSlave, false)) != enComms.COMMS_NO_ERR)
						goto END;
				}

				communication.CommandAdd.Slave = 0;
			}
			catch (SerialCommsException)
			{
				enReturn = enComms.COMMS_COMMS_ERR;
			}

			END:
			if (a_blnDisconnect && enReturn != enComms.COMMS_CONNECT_ERR)
				Disconnect(false);

			if (enReturn != enComms.COMMS_NO_ERR && enReturn != enComms.COMMS_ABORTED)
				ShowError(enReturn);

			return enReturn;
		}
		#endregion
	}
}
