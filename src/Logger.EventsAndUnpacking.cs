/*
 * Drives a PrimeLog through the shared communication object and turns its configuration blocks
 * into channel, sensor and logging-function objects. It can average a zero reading, clear and
 * re-send event and output triggers, and close serial or modem links. Most exchanges pick a logger
 * by setting communication.CommandAdd.Slave and set it back to 0 before returning. Long operations
 * raise ProgressBarUpdate and call UpdateCommsProgress after each exchange, and a false result
 * turns into COMMS_ABORTED. Channel data lives in three slots per logger, at slave*3 plus the
 * channel number. UnPackData sends each host block to the digital or analogue unpacker, and both
 * fill the average, minimum, maximum and total functions.
 */
using System;
using System.Windows.Forms;
using DalleRex.CommonLib;
using DalleRex.PrimeLogControl.Sensors;
using Valmebex.SerialComms;
using Valmebex.ModemComms;
using DalleRex.CommonData;
using DalleRex.PrimeLogComms;
using System.Resources;

namespace DalleRex.PrimeLogControl
{
/// <summary>
/// The Logger class is used to communicate with a PrimeLog.
/// </summary>
public partial class Logger
{
	#region Methods
	/// <summary>
	/// Read the zero reading from an analogue sensor.
	/// </summary>
	/// <param name="a_intSlave">Logger number to communicate with.</param>
	/// <param name="a_intZero">Zero reading.</param>
	/// <returns>enComms</returns>
	public enComms ReadAutoZero(int a_intSlave, ref int a_intZero)
	{
		CmdZCor objCmdZCor = new CmdZCor();
		enComms enCommsError = enComms.COMMS_NO_ERR;
		int intTotal = 0;
		int intZero = 0;
		// The number of zero readings taken and averaged. It also sets the progress bar maximum,
		// so each PERFORMSTEP below moves the bar one step.
		int intReadings = 10;

		if (ProgressBarUpdate != null)
		{
			ProgressBarUpdate(this, new ProgressBarUpdateEventArgs(enProgressType.PROGRESS_SETMAX, intReadings.ToString()));
			ProgressBarUpdate(this, new ProgressBarUpdateEventArgs(enProgressType.PROGRESS_SETTEXT, resourceManager.GetString("srReading")));
		}

		// Selects the logger that gets every CmdZCor read until the slave is set back to 0.
		communication.CommandAdd.Slave = a_intSlave;
		for (int i = 0; i < intReadings; i++)
		{
			if (ProgressBarUpdate != null)
			{
				ProgressBarUpdate(this, new ProgressBarUpdateEventArgs(enProgressType.PROGRESS_PERFORMSTEP, i.ToString()));
			}
			// objCmdZCor is reused for each read. The first failed read ends the loop, so a
			// partial total is never averaged.
			enCommsError = (enComms)communication.Read(objCmdZCor);
			if (enCommsError == enComms.COMMS_NO_ERR)
			{
				intTotal += objCmdZCor.AnalogReading;
			}
			else
			{
				// On failure a_intZero keeps the value the caller passed in.
				communication.CommandAdd.Slave = 0;
				return enComms.COMMS_AUTOZERO_ERR;
			}
		}

		if (enCommsError == enComms.COMMS_NO_ERR)
		{
			// Integer division drops the fraction. For example, readings that add up to 1234 give
			// a zero of 123. A total that is not above zero is stored without dividing.
			if (intTotal > 0)
			{
				intZero = intTotal / intReadings;
			}
			else
			{
				intZero = intTotal;
			}
			a_intZero = intZero;
		}

		// The abort check comes after a_intZero has been written, so an aborted call still hands
		// back the computed zero through the ref parameter.
		if (!UpdateCommsProgress())
		{
			enCommsError = enComms.COMMS_ABORTED;
		}

		communication.CommandAdd.Slave = 0;
		return (enCommsError);
	}

	/// <summary>
	/// Set Event Triggers.
	/// </summary>
	/// <param name="a_intSlave">Logger number to communicate with.</param>
	/// <param name="a_blnDisconnect">Specifies whether to disconnect at the end of the routine or not.</param>
	/// <returns>enComms</returns>
	public enComms SetEvents(int a_intSlave, bool a_blnDisconnect)
	{
		int i;
		enComms enCommsError = enComms.COMMS_NO_ERR;
		CmdEventTrigger objCmdEventTrigger = new CmdEventTrigger();
		CmdOutputTrigger objCmdOutputTrigger = new CmdOutputTrigger();

		// Opens the serial link with m_objSerialPortSettings only when needed. If that fails, the
		// method returns before any slave is selected.
		if (!communication.Serial.IsConnected)
		{
			communication.SetUpConnection(m_objSerialPortSettings);
			if (!SerialConnect())
			{
				return (enComms.COMMS_COMMS_ERR);
			}
		}

		// The slave's triggers are sent to it, and slave 0 is selected again on every return.
		communication.CommandAdd.Slave = a_intSlave;
		// Stop existing event triggers.
		for (i = 1; i < 18; i++)
		{
			if ((i != 4) && (i != 5) && (i != 9) &&
			  (i != 10) && (i != 13) && (i != 14) &&
			  (i != 15))
			{
				enCommsError = StopEvent(i, objCmdEventTrigger);
				if (enCommsError != enComms.COMMS_NO_ERR)
				{
					// Uses the same rule as the end of the method: the link closes when the caller
					// asks for it or when the slave is 1.
					if ((a_blnDisconnect) || (a_intSlave == 1))
						communication.Serial.Disconnect();
					communication.CommandAdd.Slave = 0;
					return (enCommsError);
				}
			}
		}

		// Clears output triggers 0 and 1 before any new trigger is sent.
		for (i = 0; i < 2; i++)
		{
			enCommsError = StopOutput(i, objCmdOutputTrigger);
			if (enCommsError != enComms.COMMS_NO_ERR)
			{
				if ((a_blnDisconnect) || (a_intSlave == 1))
					communication.Serial.Disconnect();
				communication.CommandAdd.Slave = 0;
				return (enCommsError);
			}
		}

		// Set new event triggers.
		for (i = 0; (i <= System.Convert.ToInt32(enChanNum.CHANNEL_ANA1)) && (enCommsError == enComms.COMMS_NO_ERR); i++)
		{
			// Each slave owns three consecutive slots. For example, slave 2 with i = 1 uses slot
			// 7.
			Channel objChannel = LoggChannel[a_intSlave * 3 + i];
			for (int j = 0; (j <= System.Convert.ToInt32(enLogFuncType.FUNC_TOTAL)) && (enCommsError == enComms.COMMS_NO_ERR); j++)
			{
				for (int k = 0; k < System.Convert.ToInt32(enEventNum.NUM_EVENTS); k++)
				{
					// Event k of logging function j. Events that are EVENT_NOTSET send nothing and
					// do not touch the progress count.
					Event objEvent = objChannel.m_objLoggerData[j].mEvent[k];
					if (objEvent.EventType != enEventType.EVENT_NOTSET)
					{
						// An Output of -1 sends a plain event trigger. Any other value sends an
						// output trigger tied to that digital output.
						if ((objEvent.Output != -1))
						{
							// Output Trigger.
							int intDigOut = objEvent.Output - (a_intSlave * 2);
							objEvent.PackOutputBlock(intDigOut, DigOutput[objEvent.Output], objCmdOutputTrigger, objChannel);
							if (communication.Set(objCmdOutputTrigger) != RxTx.LoggerResponse.RESPONSE_OK)
							{
								enCommsError = enComms.COMMS_SETEVENT_ERR;
								break;
							}
						}
						else
						{
							objEvent.PackEventBlock(objCmdEventTrigger, objChannel);
							if (communication.Set(objCmdEventTrigger) != RxTx.LoggerResponse.RESPONSE_OK)
							{
								enCommsError = enComms.COMMS_SETEVENT_ERR;
								break;
							}
						}

						// Progress is checked once for each trigger sent, so cancelling stops
						// between triggers.
						if (!UpdateCommsProgress())
						{
							enCommsError = enComms.COMMS_ABORTED;
							break;
						}
					}
				}
			}
		}

		if ((a_blnDisconnect) ||
		  (a_intSlave == 1))
		{
			communication.Serial.Disconnect();
		}

		// Runs on success and on a failure inside the trigger loops, so slave 0 is selected again
		// in both cases.
		communication.CommandAdd.Slave = 0;
		return (enCommsError);
	}

	/// <summary>
	/// Stop the event trigger on the PrimeLog.
	/// </summary>
	/// <param name="a_intCvr">The event trigger CPU virtual register.</param>
	/// <param name="a_objEventTrigger">The command object to communicate with the PrimeLog.</param>
	/// <returns>enComms</returns>
	private enComms StopEvent(int a_intCvr, CmdEventTrigger a_objEventTrigger)
	{
		// The command object is reused. ResetObject prepares it for this register before it is
		// sent. Convert.ToByte throws for values outside 0 to 255.
		a_objEventTrigger.ResetObject(System.Convert.ToByte(a_intCvr));

		if (communication.Set(a_objEventTrigger) != RxTx.LoggerResponse.RESPONSE_OK)
		{
			return (enComms.COMMS_SETEVENT_ERR);
		}

		if (!UpdateCommsProgress())
		{
			return (enComms.COMMS_ABORTED);
		}

		return (enComms.COMMS_NO_ERR);
	}

	/// <summary>
	/// Stop the output trigger on the PrimeLog.
	/// </summary>
	/// <param name="a_intOutput">The output trigger number.</param>
	/// <param name="a_objCmdOutputTrigger">The command object to communicate with the PrimeLog.</param>
	/// <returns>enComms</returns>
	private enComms StopOutput(int a_intOutput, CmdOutputTrigger a_objCmdOutputTrigger)
	{
		// Re-initialises the shared output command for this output number before it is sent.
		a_objCmdOutputTrigger.Init(3, a_intOutput);

		if (communication.Set(a_objCmdOutputTrigger) != RxTx.LoggerResponse.RESPONSE_OK)
		{
			return (enComms.COMMS_SETEVENT_ERR);
		}

		if (!UpdateCommsProgress())
		{
			return (enComms.COMMS_ABORTED);
		}
		return (enComms.COMMS_NO_ERR);
	}

	/// <summary>
	/// Disconnect from the logger.
	/// </summary>
	public void Disconnect()
	{
		// For a modem link, sends the hang-up string built from CommandAdd, records DE_HANGUP as
		// the reason, and then closes the serial port. Any other setting does nothing here.
		switch (m_enCommsSetting)
		{
			case enCommsSettings.Serial:
				communication.Serial.Disconnect();
				break;
			case enCommsSettings.Modem:
				ModemHangupString objModemHangupString = new ModemHangupString();
				communication.Set(objModemHangupString, objModemHangupString.HangUp(communication.CommandAdd));
				communication.Modem.DisconnectErr = ModemPort.DisconnectError.DE_HANGUP;
				communication.Serial.Disconnect();
				break;
		}
	}

	/// <summary>
	/// Disconnect from the logger but maintain or forcibly disconnect a GSM connection depending on the
	/// parameter given.
	/// </summary>
	/// <param name="a_blnDisconnectDuringConnection">
	/// Specifies, if a GSM connection has been made, whether to
	/// disconnect and maintain the connection (false) or disconnect forcibly
	/// (true).
	/// </param>
	public void Disconnect(bool a_blnDisconnectDuringConnection)
	{
		// Going by the code, false clears RTS, hangs up, flushes and aborts the modem, and closes
		// the current line. True calls Modem.Disconnect instead. Both paths then close the serial
		// port.
		if (!a_blnDisconnectDuringConnection)
		{
			if (m_enCommsSetting == enCommsSettings.Modem)
			{
				communication.Modem.EscapeCommFunction(EscapeFunctions.CLRRTS);
				communication.Modem.HangUp();
				communication.Modem.FlushPort();
				communication.Modem.Abort();

				if (ModemSettings.CurrentLine != null)
				{
					// Any exception from LineClose is ignored, so the serial disconnect below
					// still runs.
					try
					{
						ModemSettings.CurrentLine.LineClose();
					}
					catch
					{
					}
				}
			}

			communication.Serial.Disconnect();
		}
		else
		{
			communication.Modem.Disconnect();
			communication.Serial.Disconnect();
		}
	}

	/// <summary>
	/// Show a Communication error message.
	/// </summary>
	/// <param name="a_enError"></param>
	private void ShowError(enComms a_enError)
	{
		// No dialog is shown while m_blnAutoDialOrAlarmInProgress is set. The text is looked up by
		// the enum value, the same way as GetError.
		if (!m_blnAutoDialOrAlarmInProgress)
		{
			ModelessMessageBox.Show((IWin32Window)null, string.Format("{0} {1}", strCommsErrors[(int)a_enError], resourceManager.GetString("srError")), resourceManager.GetString("srCommsError"), MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1);
		}
	}
	#endregion Methods

	#region Properties
	/// <summary>
	/// Returns the string describing the communications error.
	/// </summary>
	/// <param name="a_enError"></param>
	/// <returns>string</returns>
	public string GetError(enComms a_enError)
	{
		// The enum value is used directly as the array index, so strCommsErrors needs one entry
		// per enComms value, in enum order.
		return (strCommsErrors[(int)a_enError]);
	}

	/// <summary>
	/// Checks to see if the channel can be logged on. Returns true/false..
	/// </summary>
	public bool CanLog(Channel ch)
	{
		// An available channel can always be logged. For an unavailable digital channel, the next
		// check returns ChannelAvailable, which is false at that point. An unavailable analogue
		// channel is still allowed when ChanNumEx is below NumberAnalogueChannels.
		if (ch.ChannelAvailable) return true;
		if (ch.ChannelType == enChanType.CHANTYPE_DIGITAL)
			return ch.ChannelAvailable;
		else
			if (ch.ChanNumEx < NumberAnalogueChannels) return true;
		return false;
	}

	/// <summary>
	/// Configure the object for a specific PrimeLog type.
	/// </summary>
	/// <param name="a_enLoggerType">PrimeLog type to configure for.</param>
	/// <returns>enLoggerType</returns>
	public enLoggerType SetLoggerType(enLoggerType a_enLoggerType)
	{
		// The channel and output masks come from the PLUtility row for this logger type. Bit i of
		// each mask covers channel or output i.
		byte bytChannelConfig =
		  (PLUtility.Instance.LoggerType[System.Convert.ToInt32(a_enLoggerType)].ChannelConfig);
		byte bytOutputConfig =
		  (PLUtility.Instance.LoggerType[System.Convert.ToInt32(a_enLoggerType)].OutputConfig);
		byte bytMask = 0x01;

		// m_intChannels is recounted from zero. For example, a channel mask of 0x09 marks channels
		// 0 and 3 available and leaves m_intChannels at 2.
		m_intChannels = 0;

		// Work out which channels are available.
		for (int i = 0; i < MAX_PRIMELOG_CHANNELS; i++)
		{
			if (System.Convert.ToBoolean(bytChannelConfig & bytMask))
			{
				m_objChannel[i].ChannelAvailable = true;
				m_intChannels += 1;
			}
			else
			{
				m_objChannel[i].ChannelAvailable = false;
			}

			// Both analogue slots start as internal sensors whatever the mask says. The switch
			// below then clears that flag for some logger types.
			if ((i == (int)enChanNum.CHANNEL_ANA1)
			  || (i == (int)enChanNum.CHANNEL_ANA2))
			{
				m_objChannel[i].AnaSensor.SensorInternal = true;
			}

			bytMask <<= 1;
		}

		// 1A, 2 and 2MCM make ANA1 external. 4 and 4MCM make both ANA1 and ANA2 external. 1P, 1PM
		// and 4I keep both internal.
		switch (a_enLoggerType)
		{
			case enLoggerType.PrimeLog_1A:
				m_objChannel[System.Convert.ToInt32(enChanNum.CHANNEL_ANA1)].AnaSensor.SensorInternal = false;
				break;
			case enLoggerType.PrimeLog_2:
			case enLoggerType.PrimeLog_2MCM:
				m_objChannel[System.Convert.ToInt32(enChanNum.CHANNEL_ANA1)].AnaSensor.SensorInternal = false;
				break;
			case enLoggerType.PrimeLog_4:
			case enLoggerType.PrimeLog_4MCM:
				m_objChannel[System.Convert.ToInt32(enChanNum.CHANNEL_ANA1)].AnaSensor.SensorInternal = false;
				m_objChannel[System.Convert.ToInt32(enChanNum.CHANNEL_ANA2)].AnaSensor.SensorInternal = false;
				break;
			case enLoggerType.PrimeLog_1P:
				break;
			case enLoggerType.PrimeLog_1PM:
				break;
			case enLoggerType.PrimeLog_4I:
				break;
		}

		bytMask = 0x01;

		// Work out which outputs are available.
		for (int i = 0; i < System.Convert.ToInt32(enDigOut.NUM_DIGOUTS); i++)
		{
			m_objDigitalOutput[i].OutputAvailable = (System.Convert.ToBoolean(bytOutputConfig & bytMask));
			bytMask <<= 1;
		}

		// The stored type is set only after all channel and output flags are updated.
		m_enLoggerType = a_enLoggerType;
		return (a_enLoggerType);
	}

	/// <summary>
	/// Clear all Data for the logger.
	/// </summary>
	public void ClearAllData()
	{
		// Clears every logging function of every channel slot, for all slaves.
		for (int i = 0; i < MAX_PRIMELOG_CHANNELS; i++)
		{
			for (int j = 0; j <= (int)enLogFuncType.FUNC_TOTAL; j++)
			{
				m_objChannel[i].m_objLoggerData[j].ClearAllData();
			}
		}
	}

	/// <summary>
	/// Calculate the amount of memory that will be used by the current setup.
	/// </summary>
	/// <param name="a_intSlave">Logger number to communicate with.</param>
	/// <param name="a_ulMemAllocRemaining">Amount of memory remaining.</param>
	/// <returns>uint</returns>
	public uint CalcNumCyclicBytesPerDay(int a_intSlave, uint a_ulMemAllocRemaining)
	{
		// CVRToDataSize returns an index into this table: 0 means 1 byte per sample, 1 means 2 and
		// 2 means 4.
		int[] intSizes = { 1, 2, 4 };
		int intIndex;

		// The per-slave byte count is rebuilt from zero. TotalFunctions and NumEventFunctions are
		// single values reset on each call, so they describe only the slave passed in last.
		m_ulNumCyclicBytesPerDay[a_intSlave] = 0;

		TotalFunctions = NumEventFunctions = 0;

		for (int i = 0;
		  (i <= System.Convert.ToInt32(enChanNum.CHANNEL_ANA1));
		  i++)
		{
			int intChannelIndex = (a_intSlave * 3) + i;

			for (int j = 0;
			  (j <= System.Convert.ToInt32(enLogFuncType.FUNC_TOTAL));
			  j++)
			{
				LoggerData objLoggerData = m_objChannel[intChannelIndex].m_objLoggerData[j];

				int intLogInterval = 0;

				// The phantom interval is taken first. A qualifying real measurement interval then
				// replaces it, so the real interval wins when both are set.
				if (objLoggerData.PhantomMeasurementInterval > 0)
				{
					if ((objLoggerData.PhantomLoggingMode != enLogFuncMode.LOG_NOTHING) ||
					  (m_objChannel[intChannelIndex].Derived((enLogFuncType)j)))
					{
						intLogInterval = objLoggerData.PhantomMeasurementInterval;
					}
				}

				if (objLoggerData.MeasurementInterval > 0)
				{
					if ((objLoggerData.LoggingMode != enLogFuncMode.LOG_NOTHING) ||
					  (m_objChannel[intChannelIndex].Derived((enLogFuncType)j)))
					{
						intLogInterval = objLoggerData.MeasurementInterval;
					}
				}

				if (intLogInterval != 0)
				{
					// A derived function adds no bytes. Only the derived average is counted, as
					// both an event function and a function.
					if (m_objChannel[intChannelIndex].Derived((enLogFuncType)j))
					{
						// Do not take into account storing data if a function is derived.
						if (j == (int)enLogFuncType.FUNC_AVERAGE)
						{
							NumEventFunctions++;
							TotalFunctions++;
						}
					}
					else
					{
						TotalFunctions++;

						// Turns the stored interval index into seconds using the MeasureInterval
						// table.
						intLogInterval = System.Convert.ToInt32(PLUtility.Instance.MeasureInterval[intLogInterval].MeasureSeconds);

						intIndex = PLUtility.Instance.CVRToDataSize(m_objChannel[intChannelIndex].GetLoggingFuncCVR(j));
						// Samples per day times bytes per sample. For example, a 60-second
						// interval with a 2-byte CVR gives 86400 / 60 * 2 = 2880 bytes per day.
						m_ulNumCyclicBytesPerDay[a_intSlave] += System.Convert.ToUInt32(((long)(24 * 60 * 60) / intLogInterval) * intSizes[intIndex]);

						// Each stored function takes 2044 from the remaining allocation. The byte
						// total itself is kept in m_ulNumCyclicBytesPerDay for this slave.
						a_ulMemAllocRemaining -= 2044;
					}
				}
			}
		}

		return (a_ulMemAllocRemaining);
	}

	/// <summary>
	/// Return the analogue sensor on the selected channel.
	/// </summary>
	/// <param name="a_intChannel">Channel of logger.</param>
	/// <returns>AnalogueSensor</returns>
	private AnalogueSensor GetAnaSensor(int a_intChannel)
	{
		return (m_objChannel[a_intChannel].AnaSensor);
	}

	/// <summary>
	/// Return the digital sensor on the selected channel.
	/// </summary>
	/// <param name="a_intChannel">Channel of logger.</param>
	/// <returns>DigitalSensor</returns>
	private DigitalSensor GetDigSensor(int a_intChannel)
	{
		return (m_objChannel[a_intChannel].DigSensor);
	}

	/// <summary>
	/// Access the logger data for the selected channel and function.
	/// </summary>
	/// <param name="a_intChannel">Channel of logger.</param>
	/// <param name="a_enuLogType">Function to return.</param>
	/// <returns>LoggerData</returns>
	private LoggerData GetLoggerData(int a_intChannel, enLogFuncType a_enuLogType)
	{
		return (GetLoggerData(a_intChannel, System.Convert.ToInt32(a_enuLogType)));
	}

	/// <summary>
	/// Access the logger data for the selected channel and function.
	/// </summary>
	/// <param name="a_intChannel">Channel of logger.</param>
	/// <param name="a_intLogType">Function to return.</param>
	/// <returns>LoggerData</returns>
	private LoggerData GetLoggerData(int a_intChannel, int a_intLogType)
	{
		return (m_objChannel[a_intChannel].m_objLoggerData[a_intLogType]);
	}
	#endregion Properties

	#region Private Methods
	/// <summary>
	/// Read configuration block and decide which unpack method to use.
	/// </summary>
	/// <param name="a_enIndex">CPU block to read.</param>
	/// <param name="a_bytSource">Store of bytes.</param>
	/// <remarks>Parameter is of type CmdHostInfo.enHostBlock.</remarks>
	public void UnPackData(CmdHostInfo.enHostBlock a_enIndex, byte[] a_bytSource)
	{
		int intChannel;
		// Block types not listed here are ignored.
		switch (a_enIndex)
		{
			case CmdHostInfo.enHostBlock.HIBLOCK_DIGITALSENSOR_1:
			case CmdHostInfo.enHostBlock.HIBLOCK_DIGITALSENSOR_2:
			case CmdHostInfo.enHostBlock.HIBLOCK_DIGITALSENSOR_3:
			case CmdHostInfo.enHostBlock.HIBLOCK_DIGITALSENSOR_4:
				// The channel is the block's offset from the first digital block. Digital blocks map
				// to channels 0, 1, 3 and 4.
				intChannel = (int)a_enIndex - (int)CmdHostInfo.enHostBlock.HIBLOCK_DIGITALSENSOR_1;
				// The digital unpacker finds its sensor and logging data from the slot number,
				// unlike the analogue path, which is given its sensor object.
				UnPackDataDigital(a_enIndex, a_bytSource, intChannel);
				break;
			case CmdHostInfo.enHostBlock.HIBLOCK_ANALOGUESENSOR_1:
			case CmdHostInfo.enHostBlock.HIBLOCK_ANALOGUESENSOR_2:
				// Analogue 1 maps to channel 2 and analogue 2 to channel 5. These are the channels marked
				// internal in SetLoggerType.
				intChannel = (int)a_enIndex - (int)CmdHostInfo.enHostBlock.HIBLOCK_DIGITALSENSOR_1;
				UnpackDataAnalogueSensor(a_bytSource, GetAnaSensor(intChannel), a_enIndex);
				break;
		}
	}

	/// <summary>
	/// Unpack the CPU bytes.
	/// </summary>
	/// <param name="a_enIndex">CPU block to read.</param>
	/// <param name="a_bytSource">Store of bytes.</param>
	/// <param name="a_intChannel">Channel to interrogate.</param>
	private void UnPackDataDigital(CmdHostInfo.enHostBlock a_enIndex, byte[] a_bytSource, int a_intChannel)
	{
		LoggerData objLoggerData = null;
		// Standard Info.
		m_objChannel[a_intChannel].SetMeasType((LoggingFunctionEnum)a_bytSource[m_intMeasType]);

		DigitalSensor objDigitalSensor = GetDigSensor(a_intChannel);
		objDigitalSensor.SetApplication((CmdHostDigitalInfo.enDigApp)a_bytSource[m_intApplication]);

		objLoggerData = GetLoggerData(a_intChannel, enLogFuncType.FUNC_AVERAGE);
		// 0xff in the first function's interval byte means phantom cyclic logging with a
		// measurement interval of 0. Any other value is stored as the interval index.
		objLoggerData.PhantomLoggingMode = (a_bytSource[m_intLoggingFunc1MI] == 0xff) ? enLogFuncMode.LOG_CYCLIC : enLogFuncMode.LOG_NOTHING;
		objLoggerData.MeasurementInterval = (objLoggerData.PhantomLoggingMode == enLogFuncMode.LOG_CYCLIC) ? 0 : a_bytSource[m_intLoggingFunc1MI];
		// Minimum and maximum copy the channel's measurement type. The total function does not set
		// it here, so its units lookup uses whatever MeasurementType it already held.
		objLoggerData.MeasurementType = m_objChannel[a_intChannel].MeasType;
		objLoggerData.MeasurementUnits = DataUnitsType.FindPrimeLogDataUnit(objLoggerData.MeasurementType, a_bytSource[m_intLoggingFunc1Unit]);

		objLoggerData = GetLoggerData(a_intChannel, enLogFuncType.FUNC_MINIMUM);
		objLoggerData.MeasurementInterval = a_bytSource[m_intLoggingFunc2MI];
		objLoggerData.MeasurementType = m_objChannel[a_intChannel].MeasType;

		objLoggerData = GetLoggerData(a_intChannel, enLogFuncType.FUNC_MAXIMUM);
		objLoggerData.MeasurementInterval = a_bytSource[m_intLoggingFunc3MI];
		objLoggerData.MeasurementType = m_objChannel[a_intChannel].MeasType;

		objLoggerData = GetLoggerData(a_intChannel, enLogFuncType.FUNC_TOTAL);
		objLoggerData.MeasurementInterval = a_bytSource[m_intLoggingFunc4MI];
		objLoggerData.MeasurementUnits = DataUnitsType.FindPrimeLogDataUnit(objLoggerData.MeasurementType, a_bytSource[m_intLoggingFunc4Unit]);

		// Sensor specific.
		bool blnSensorFound;
		int intStart;
		// Each known application gets a fresh object filled from the block. An application value
		// not listed leaves Application as it was.
		switch (objDigitalSensor.ApplicationInt)
		{
			case CmdHostDigitalInfo.enDigApp.APP_FLOWMETER:
				objDigitalSensor.Application = new FlowMeter();
				((FlowMeter)objDigitalSensor.Application).FCAL = BitConverter.ToSingle(a_bytSource, m_intFCAL);
				((FlowMeter)objDigitalSensor.Application).SamplePeriod = BitConverter.ToUInt32(a_bytSource, m_intSamplePeriod);
				((FlowMeter)objDigitalSensor.Application).LowFlows = (a_bytSource[m_intLowFlows] == 0x01);

				// BitConverter reads values in the machine's byte order.
				objDigitalSensor.Application.m_usM1 = BitConverter.ToUInt16(a_bytSource, m_intM1);
				objDigitalSensor.Application.m_usC1 = BitConverter.ToUInt16(a_bytSource, m_intC1);

				// The sensor number stored in the block is tried first. Any exception in reading
				// it or looking it up is swallowed, and the index fallback below is used instead.
				blnSensorFound = false;
				try
				{
					short shSensorNumber = BitConverter.ToInt16(a_bytSource, m_intSensorNumber);
					sFlowMeter sMeter = PLUtility.Instance.FlowMeterUsingSensorNumber(shSensorNumber);
					if (sMeter != null)
					{
						((FlowMeter)objDigitalSensor.Application).SensorNumber = shSensorNumber;
						objDigitalSensor.SensorConfig = sMeter.MeterConfig;
						blnSensorFound = true;
					}
				}
				catch
				{
				}

				if (!blnSensorFound)
				{
					// The fallback reads a single byte at fixed offset 8.
					int intSensorIndexOffset = 8;
					try
					{
						// The single byte is read as a table index into FlowMeter.
						short shSensorIndex = BitConverter.ToInt16(new byte[] { a_bytSource[intSensorIndexOffset], 0x00 }, 0);
						// A one-byte index ranges from 0 to 255 and is never negative. Outside the
						// table, SensorNumber and SensorConfig stay unchanged.
						if (shSensorIndex < PLUtility.Instance.FlowMeter.Length)
						{
							((FlowMeter)objDigitalSensor.Application).SensorNumber = PLUtility.Instance.FlowMeter[shSensorIndex].SensorNumber;
							objDigitalSensor.SensorConfig = PLUtility.Instance.FlowMeter[shSensorIndex].MeterConfig;
						}
					}
					catch
					{
					}
				}
				break;
			case CmdHostDigitalInfo.enDigApp.APP_RAINGAUGE:
				objDigitalSensor.Application = new RainGauge();
				((RainGauge)objDigitalSensor.Application).HeightPerTip = BitConverter.ToSingle(a_bytSource, m_intHeightPerTip);

				objLoggerData = GetLoggerData(a_intChannel, enLogFuncType.FUNC_AVERAGE);
				// The rain gauge's average function gets event 0 as a low-edge digital event on
				// the channel's FUNC_STATE register.
				objLoggerData.mEvent[0].EventType = enEventType.EVENT_DIGLOW;
				// a_intChannel % 3 turns the slot number into the channel number within one logger.
				objLoggerData.mEvent[0].cvr = (byte)PLUtility.Instance.ChannelToCVR((enChanNum)(a_intChannel % 3), enLogFuncType.FUNC_STATE);
				// A period start of 0 leaves every function's Start unchanged.
				intStart = BitConverter.ToInt32(a_bytSource, m_intPeriodStart);
				if (intStart != 0)
				{
					for (int intLogIndex = 0; intLogIndex <= (int)enLogFuncType.FUNC_TOTAL; intLogIndex++)
					{
						objLoggerData = GetLoggerData(a_intChannel, (enLogFuncType)intLogIndex);
						// Uses the real interval index when it is set and the phantom one
						// otherwise. An interval of 0 is skipped, which avoids dividing by zero.
						long lngMeasInterval = (objLoggerData.MeasurementInterval > 0) ?
												PLUtility.Instance.IndexToMeasInt(objLoggerData.MeasurementInterval) :
												PLUtility.Instance.IndexToMeasInt(objLoggerData.PhantomMeasurementInterval);
						if (lngMeasInterval != 0)
						{
							// Moves Start to the next interval boundary strictly after the given
							// start. For example, start 1000 with a 300-second interval gives 1000
							// + 300 - 100 = 1200. A start of 1200 moves on to 1500.
							objLoggerData.Start = (uint)(intStart + lngMeasInterval - (intStart % lngMeasInterval));
						}
					}
				}
				break;
			case CmdHostDigitalInfo.enDigApp.APP_PUMP:
				objDigitalSensor.Application = new Pump();
				((Pump)objDigitalSensor.Application).ActiveHigh = (a_bytSource[m_intActiveHigh] == 0x01);
				((Pump)objDigitalSensor.Application).FlowRate = BitConverter.ToSingle(a_bytSource, m_intFlowRate);

				// Flow rates in Litres/s
				objLoggerData = GetLoggerData(a_intChannel, enLogFuncType.FUNC_AVERAGE);
				// Pump and overflow sensors use a both-edges event on the same register and align
				// Start the same way as the rain gauge.
				objLoggerData.mEvent[0].EventType = enEventType.EVENT_DIGBOTH;
				objLoggerData.mEvent[0].cvr = (byte)PLUtility.Instance.ChannelToCVR((enChanNum)(a_intChannel % 3), enLogFuncType.FUNC_STATE);
				intStart = BitConverter.ToInt32(a_bytSource, m_intPeriodStart);
				if (intStart != 0)
				{
					for (int intLogIndex = 0; intLogIndex <= (int)enLogFuncType.FUNC_TOTAL; intLogIndex++)
					{
						objLoggerData = GetLoggerData(a_intChannel, (enLogFuncType)intLogIndex);
						long lngMeasInterval = (objLoggerData.MeasurementInterval > 0) ?
												PLUtility.Instance.IndexToMeasInt(objLoggerData.MeasurementInterval) :
												PLUtility.Instance.IndexToMeasInt(objLoggerData.PhantomMeasurementInterval);
						if (lngMeasInterval != 0)
						{
							objLoggerData.Start = (uint)(intStart + lngMeasInterval - (intStart % lngMeasInterval));
						}
					}
				}
				break;
			case CmdHostDigitalInfo.enDigApp.APP_OVERFLOW:
				objDigitalSensor.Application = new OverflowSensor();
				((OverflowSensor)objDigitalSensor.Application).ActiveHigh = (a_bytSource[m_intActiveHigh] == 0x01);

				objLoggerData = GetLoggerData(a_intChannel, enLogFuncType.FUNC_AVERAGE);
				objLoggerData.mEvent[0].EventType = enEventType.EVENT_DIGBOTH;
				objLoggerData.mEvent[0].cvr = (byte)PLUtility.Instance.ChannelToCVR((enChanNum)(a_intChannel % 3), enLogFuncType.FUNC_STATE);
				intStart = BitConverter.ToInt32(a_bytSource, m_intPeriodStart);
				if (intStart != 0)
				{
					for (int intLogIndex = 0; intLogIndex <= (int)enLogFuncType.FUNC_TOTAL; intLogIndex++)
					{
						objLoggerData = GetLoggerData(a_intChannel, (enLogFuncType)intLogIndex);
						long lngMeasInterval = (objLoggerData.MeasurementInterval > 0) ?
							PLUtility.Instance.IndexToMeasInt(objLoggerData.MeasurementInterval) :
							PLUtility.Instance.IndexToMeasInt(objLoggerData.PhantomMeasurementInterval);
						if (lngMeasInterval != 0)
						{
							objLoggerData.Start = (uint)(intStart + lngMeasInterval - (intStart % lngMeasInterval));
						}
					}
				}
				break;
		}
	}

	/// <summary>
	/// Uses the same block-to-slot offset as UnPackData. An index outside m_objChannel is caught
	/// and returns null.
	/// </summary>
	private Channel GetChannel(CmdHostInfo.enHostBlock hostBlock)
	{
		try
		{
			return m_objChannel[(int)hostBlock - (int)CmdHostInfo.enHostBlock.HIBLOCK_DIGITALSENSOR_1];
		}
		catch { }
		return null;
	}

	/// <summary>
	/// Returns the same offset without checking it against the channel array.
	/// </summary>
	private int GetChannelIndex(CmdHostInfo.enHostBlock hostBlock)
	{
		try
		{
			return (int)hostBlock - (int)CmdHostInfo.enHostBlock.HIBLOCK_DIGITALSENSOR_1;
		}
		catch { }
		return 0;
	}

	private void UnpackDataAnalogueSensor(byte[] a_bytSource,
  AnalogueSensor sensor, CmdHostInfo.enHostBlock hostBlock)
	{
		// Get the actual index of the sensor. If the firmware is a new version, this is sent.
		// If not, GetRealSensorIndex works it out from the analogue number.
		int intAnalogueNumber = 2;
		// Analogue block 1 is analogue 1. All other analogue blocks are analogue 2.
		if (hostBlock == CmdHostInfo.enHostBlock.HIBLOCK_ANALOGUESENSOR_1)
		{
			intAnalogueNumber = 1;
		}

		int intSensorIndex = -1;

		try
		{
			// For Version above 0x0001, the sensor number is read from the block and turned into a
			// table index. Otherwise the index is derived from the analogue number.
			if (Version > 0x0001)
			{
				short shSensorNumber = BitConverter.ToInt16(a_bytSource, m_intSensorNumber);
				intSensorIndex = PLUtility.Instance.SensorNumberToIndex(shSensorNumber, true);
			}
			else
			{
				intSensorIndex = GetRealSensorIndex(intAnalogueNumber);
			}
		}
		catch (Exception e)
		{
			// After showing the exception message, the raw byte at m_intSensor is used directly as
			// the sensor index.
			ModelessMessageBox.Show(e.Message);
			intSensorIndex = a_bytSource[m_intSensor];
		}

		// The sensor is set before the channel check, so it is applied even when the block has no
		// matching channel slot.
		sensor.SetSensor(intSensorIndex);

		// Standard Info.
		Channel ch = GetChannel(hostBlock);
		int channelIndex = GetChannelIndex(hostBlock);
		// With no matching slot, nothing else is unpacked.
		if (ch == null)
			return;

		ch.SetMeasType((LoggingFunctionEnum)a_bytSource[m_intMeasType2]);

		sensor.SetApplication((enAnaApp)a_bytSource[m_intApplication2]);

		// Setup sensor type and unpack bytes.
		switch (sensor.Sensor.enType)
		{
			case enAnaSensType.SENSTYPE_TRANSDUCER:
				sensor.Sensor.PCAL = BitConverter.ToSingle(a_bytSource, m_intPCal);
				sensor.Sensor.Offset = BitConverter.ToSingle(a_bytSource, m_intOffset);
				sensor.Sensor.GroundLevel = BitConverter.ToSingle(a_bytSource, m_intGroundLevel);
				if (!sensor.SensorInternal)
				{
					sensor.Sensor.Range = BitConverter.ToSingle(a_bytSource, m_intRange);
				}
				((TransducerSensor)sensor.Sensor).NonLinear = BitConverter.ToSingle(a_bytSource, m_intNonLinear);
				break;
			case enAnaSensType.SENSTYPE_CURRENT:
				((CurrentSensor)sensor.Sensor).Offset = BitConverter.ToSingle(a_bytSource, m_intCurrOffset);
				((CurrentSensor)sensor.Sensor).MinScale = BitConverter.ToSingle(a_bytSource, m_intMinScale);
				((CurrentSensor)sensor.Sensor).FullScale = BitConverter.ToSingle(a_bytSource, m_intFullScale);
				break;
			case enAnaSensType.SENSTYPE_VOLTAGE:
				((VoltageSensor)sensor.Sensor).Offset = BitConverter.ToSingle(a_bytSource, m_intVoltOffset);
				((VoltageSensor)sensor.Sensor).MinScale = BitConverter.ToSingle(a_bytSource, m_intMinScale2);
				((VoltageSensor)sensor.Sensor).FullScale = BitConverter.ToSingle(a_bytSource, m_intFullScale2);
				break;
		}

		// Logging info.
		LoggerData objLoggerData = GetLoggerData(channelIndex, enLogFuncType.FUNC_AVERAGE);
		// Uses the same 0xff phantom-cyclic rule and the same minimum, maximum and total handling
		// as the digital unpacker, but with the second set of offsets.
		objLoggerData.PhantomLoggingMode = (a_bytSource[m_intLoggingFunc1MI2] == 0xff) ? enLogFuncMode.LOG_CYCLIC : enLogFuncMode.LOG_NOTHING;
		objLoggerData.MeasurementInterval = (objLoggerData.PhantomLoggingMode == enLogFuncMode.LOG_CYCLIC) ? 0 : a_bytSource[m_intLoggingFunc1MI2];
		objLoggerData.MeasurementType = ch.MeasType;
		objLoggerData.MeasurementUnits = DataUnitsType.FindPrimeLogDataUnit(objLoggerData.MeasurementType,
		  a_bytSource[m_intLoggingFunc1Unit2]);

		objLoggerData = GetLoggerData(channelIndex, enLogFuncType.FUNC_MINIMUM);
		objLoggerData.MeasurementInterval = a_bytSource[m_intLoggingFunc2MI2];
		objLoggerData.MeasurementType = ch.MeasType;

		objLoggerData = GetLoggerData(channelIndex, enLogFuncType.FUNC_MAXIMUM);
		objLoggerData.MeasurementInterval = a_bytSource[m_intLoggingFunc3MI2];
		objLoggerData.MeasurementType = ch.MeasType;

		objLoggerData = GetLoggerData(channelIndex, enLogFuncType.FUNC_TOTAL);
		objLoggerData.MeasurementInterval = a_bytSource[m_intLoggingFunc4MI2];
		objLoggerData.MeasurementUnits = DataUnitsType.FindPrimeLogDataUnit(objLoggerData.MeasurementType, a_bytSource[m_intLoggingFunc4Unit2]);

		// Setup application.
		switch (sensor.ApplicationInt)
		{
			case enAnaApp.APP_PRESSURE:
				sensor.Application = new PressureApplication();
				break;
			case enAnaApp.APP_DEPTH:
				sensor.Application = new DepthApplication();
				break;
			case enAnaApp.APP_RECTWEIR:
				sensor.Application = new RectangularWeir(
				  BitConverter.ToSingle(a_bytSource, m_intWidth),
				  BitConverter.ToSingle(a_bytSource, m_intCrestHeight),
				  BitConverter.ToSingle(a_bytSource, m_intMaxHead),
				  BitConverter.ToSingle(a_bytSource, m_intMinHead));
				break;
			case enAnaApp.APP_CONSTRECTWEIR:
				sensor.Application = new ConstrictedRectangularWeir(
				  BitConverter.ToSingle(a_bytSource, m_intChannelWidth),
				  BitConverter.ToSingle(a_bytSource, m_intNotchWidth),
				  BitConverter.ToSingle(a_bytSource, m_intCrestHeight2),
				  BitConverter.ToSingle(a_bytSource, m_intMaxHead2),
				  BitConverter.ToSingle(a_bytSource, m_intMinHead2));
				break;
			case enAnaApp.APP_VNOTCHWEIR:
				sensor.Application = new VNotchWeir(
				  BitConverter.ToSingle(a_bytSource, m_intChannelWidth2),
				  BitConverter.ToSingle(a_bytSource, m_intNotchAngle),
				  BitConverter.ToSingle(a_bytSource, m_intCrestHeight3),
				  BitConverter.ToSingle(a_bytSource, m_intMaxHead3),
				  BitConverter.ToSingle(a_bytSource, m_intMinHead3));
				break;
			case enAnaApp.APP_VENTURI:
				sensor.Application = new VenturiChannel(
				  BitConverter.ToSingle(a_bytSource, m_intCoeffInVel),
				  BitConverter.ToSingle(a_bytSource, m_intCoeffWallFric),
				  BitConverter.ToSingle(a_bytSource, m_intChannelWidth3),
				  BitConverter.ToSingle(a_bytSource, m_intMaxHead4),
				  BitConverter.ToSingle(a_bytSource, m_intMinHead4));
				break;
			case enAnaApp.APP_POLYNOMIAL:
				sensor.Application = new PolynomialFormula(
				  BitConverter.ToSingle(a_bytSource, m_intA),
				  BitConverter.ToSingle(a_bytSource, m_intB),
				  BitConverter.ToSingle(a_bytSource, m_intC),
				  BitConverter.ToSingle(a_bytSource, m_intD),
				  BitConverter.ToSingle(a_bytSource, m_intN),
				  BitConverter.ToSingle(a_bytSource, m_intMaxHead5),
				  BitConverter.ToSingle(a_bytSource, m_intMinHead5));
				break;
			case enAnaApp.APP_FLOW:
				sensor.Application = new FlowApplication();
				break;
			case enAnaApp.APP_TEMPERATURE:
				sensor.Application = new TemperatureApplication();
				break;
			case enAnaApp.APP_CHLORINE:
				sensor.Application = new ChlorineApplication();
				break;
			case enAnaApp.APP_REDOX:
				sensor.Application = new REDOXApplication();
				break;
			case enAnaApp.APP_PH:
				sensor.Application = new PHApplication();
				break;
			case enAnaApp.APP_DISSOLVED_OXYGEN:
				sensor.Application = new DissolvedOxygenApplication();
				break;
			case enAnaApp.APP_CONDUCTIVITY:
				sensor.Application = new ConductivityApplication();
				break;
			case enAnaApp.APP_COLOUR:
			case enAnaApp.APP_TURBIDITY:
			case enAnaApp.APP_VOLUME:
				break;
		}
	}

	/// <summary>
	/// Displays the Analogue Sensor Diagram.
	/// </summary>
	/// <param name="channel">Channel to be displayed</param>
	/// <returns>Sensor index chosen</returns>
	private int DisplayAnalogueSensors(int channel)
	{
		// The dialog is shown only when analogue channels exist. It is modal, and it is disposed
		// after its Sensor is read.
		if (NumberAnalogueChannels > 0)
		{
			AnalogueSensorsFrm frm = new AnalogueSensorsFrm(channel);
			frm.ShowDialog();
			sAnalogueSensor sensor = frm.Sensor;
			frm.Dispose();
			if (sensor != null)
				return PLUtility.Instance.SensorNumberToIndex(sensor.SensorNumber, true);
		}
		// Returns 0 when there are no analogue channels or no sensor was chosen.
		return 0;
	}
	#endregion Private Methods
}	// End of class Logger
}	// End of namespace DalleRex.PrimeLogControl
