/*
 * Reads a logger's identity, host configuration, sensor setup, logging functions, event triggers,
 * event log and logged values through the shared `communication` object, and writes survey details
 * back to it. Each method fills or sends command objects and turns a response other than
 * RESPONSE_OK into an enComms error code. Most methods then call UpdateCommsProgress and report
 * COMMS_ABORTED when it returns false. The `cmdLogging` field is shared by FixLogBlockLinks,
 * ReadLoggingFuncs and ReadbackNewData, and ReadNext is given communication.CommandAdd, whose
 * addresses ReadLogInfo stores from the logger's info block. Channels of a slave are found in
 * LoggChannel at slave * 3 plus the channel offset.
 */
using System;
using System.Windows.Forms;
using System.Resources;
using DalleRex.PrimeLogComms;
using DalleRex.CommonData;

namespace DalleRex.PrimeLogControl {
    public partial class Logger {

		#region Logger functions

            /// <summary>
            /// Copies the DMA and both grid references into a host location block and sends it. The
            /// abort check runs even after a failed send, and because it is assigned last,
            /// COMMS_ABORTED replaces COMMS_RDHOST_ERR when both happen.
            /// </summary>
            private enComms SetHostSurveyLocation()
            {
                CmdHostSurveyLocation cmdHostSurveyLocation = new CmdHostSurveyLocation();
                enComms eCommErr = enComms.COMMS_NO_ERR;

                cmdHostSurveyLocation.DMA = this.DMA;
                cmdHostSurveyLocation.GridRefEast = this.GridRefEast;
                cmdHostSurveyLocation.GridRefNorth = this.GridRefNorth;
                if (communication.Set(cmdHostSurveyLocation) != RxTx.LoggerResponse.RESPONSE_OK)
                {
                    eCommErr = enComms.COMMS_RDHOST_ERR;
                }
                if (!UpdateCommsProgress())
                {
                    eCommErr = enComms.COMMS_ABORTED;
                }
                return eCommErr;
            }

			/// <summary>
			/// Sends the Node and TestName values as a host test block. Its error handling matches
			/// SetHostSurveyLocation: a failed send gives COMMS_RDHOST_ERR unless the abort check
			/// overrides it.
			/// </summary>
			private enComms SetHostSurveyTest() {
                CmdHostSurveyTest cmdHostSurveyTest = new CmdHostSurveyTest();
                enComms eCommErr = enComms.COMMS_NO_ERR;

                cmdHostSurveyTest.Node = this.Node;
                cmdHostSurveyTest.TestName = this.TestName;
                if (communication.Set(cmdHostSurveyTest) != RxTx.LoggerResponse.RESPONSE_OK)
                {
                    eCommErr = enComms.COMMS_RDHOST_ERR;
                }
                if (!UpdateCommsProgress())
                {
                    eCommErr = enComms.COMMS_ABORTED;
                }
                return eCommErr;
			}

			/// <summary>
			/// Reads the logger info block and copies its identity and capability values into the
			/// fields. It then sends a RAM command for two known software bytes and checks that
			/// this logger may be read. blnReadback selects a plain serial-number match instead of
			/// the full CheckCompatibility test.
			/// </summary>
			private enComms ReadLogInfo(bool blnReadback) {
                // Kept in the cmdReadLogInfo field rather than a local, so the decoded info block
                // is still there after this method returns.
                cmdReadLogInfo = new CmdLogInfo();
                enComms eCommErr = enComms.COMMS_NO_ERR;

                if (communication.Read(cmdReadLogInfo) == RxTx.LoggerResponse.RESPONSE_OK)
                {
                    // These two addresses go onto communication.CommandAdd, which the ReadNext
                    // calls in FixLogBlockLinks and ReadLoggingFuncs are given.
                    communication.CommandAdd.Zero = cmdReadLogInfo.AddressZero;
                    communication.CommandAdd.One = cmdReadLogInfo.AddressOne;

                    // The options are masked before mapping, so bits outside the mask have no
                    // effect on the logger type. The string returned here is then turned into the
                    // enLoggerType index.
                    string strOpts = PLUtility.Instance.OptsToLoggerType(Convert.ToUInt32(cmdReadLogInfo.Options & 383));	// Mask off known common opts
                    SetLoggerType((enLoggerType)PLUtility.Instance.LoggerStringToIndex(strOpts));

                    m_ulSerialNumber = cmdReadLogInfo.SerialNo;
                    m_enModemType = cmdReadLogInfo.ModemType;
                    m_dblSoftwareVersion = cmdReadLogInfo.SoftwareVersion;
                    m_dblHardwareVersion = cmdReadLogInfo.HardwareVersion;
                    m_Is8BitTransducer = cmdReadLogInfo.Is8BitTransducer;
                    // The 12-bit flag is always set to the inverse of the 8-bit flag, so exactly
                    // one of the two is true.
                    m_Is12BitTransducer = !cmdReadLogInfo.Is8BitTransducer;
                    m_IsInternal = cmdReadLogInfo.IsInternal;
                    m_intNumAnalogueChannels = cmdReadLogInfo.TotalAnalogueChannels;
                    m_intNumDigitalChannels = cmdReadLogInfo.TotalDigitalChannels;
                    m_byteHWVersion = cmdReadLogInfo.HWByte;

                    CmdRam cmdRam = new CmdRam();

					// Only the software bytes 0x12 and 0x24 lead to a RAM set, each with its own
					// fixed address. Any other value skips this step. A failed set returns
					// COMMS_RDRAM_ERR at once, before the compatibility check.
					switch (cmdReadLogInfo.SWByte) {
						case 0x12:
							cmdRam.Update(0xFD2D);
							if (communication.Set(cmdRam) != RxTx.LoggerResponse.RESPONSE_OK)
							{
								return enComms.COMMS_RDRAM_ERR;
							}
							break;
						case 0x24:
							cmdRam.Update(0xFD2F);
							if (communication.Set(cmdRam) != RxTx.LoggerResponse.RESPONSE_OK)
							{
								return enComms.COMMS_RDRAM_ERR;
							}
							break;
					}
				} 
				else 
				{
					return enComms.COMMS_LOGINFO_ERR;
				}

				// In readback mode the only test is that the serial number matches SerialNumber.
				// Otherwise CheckCompatibility judges the whole info block, and any error it gives
				// becomes COMMS_INCOMPAT_ERR.
				if (blnReadback) 
				{
					if (cmdReadLogInfo.SerialNo != SerialNumber) {	// Can't read a different logger with 'read last connected'
						eCommErr = enComms.COMMS_INCOMPAT_ERR;
					}
				} 
				else 
				{
                    if (CheckCompatibility(cmdReadLogInfo) != enComms.COMMS_NO_ERR)
                    {
                        eCommErr = enComms.COMMS_INCOMPAT_ERR;
                    }
				}

				return eCommErr;
			}

            /// <summary>
            /// Rebuilds the block chain for each logging channel. Channels are read one by one by
            /// CVR, starting at 0. For each channel it reads a 64-byte bitmap from RAM and links
            /// every set bit's block to the next set bit. In cyclic mode the last block is also
            /// linked back to the first. The outer loop ends at the first non-OK result, which is
            /// how running past the last channel stops it.
            /// </summary>
            private void FixLogBlockLinks()
            {
                byte cvr = 0;
                int  i = 0;
                RxTx.LoggerResponse eErr = RxTx.LoggerResponse.RESPONSE_OK;
                short sMin = 0, sLast = 0;
                bool blnFoundFirst = false;
                byte[] bytBlockBitmap = new byte[64];
                CmdMemAllocation cmdMA = new CmdMemAllocation();
                CmdRam cmdRam = new CmdRam();

                if (communication.Read(cmdMA) == RxTx.LoggerResponse.RESPONSE_OK)
                {
                    // Integer division, so for example a LoggingMemory of 204400 gives 100 + 4 =
                    // 104, and bits 4 to 103 of the bitmap are scanned. The 64-byte bitmap holds
                    // 512 bits, which is the upper limit the bit index can reach.
                    int max = Convert.ToInt32(cmdMA.LoggingMem / 2044 + 4);			// Recs used as block points

                    do
                    {
                        cmdLogging.CVR = cvr;

                        if ((eErr = communication.Read(cmdLogging, cmdLogging.ReadNext(communication.CommandAdd))) == RxTx.LoggerResponse.RESPONSE_OK) // May be an event only channel
                        {
                            // The RAM address steps by 240 for each CVR. For example, CVR 1 reads
                            // from 65578 and CVR 2 reads from 65818.
                            cmdRam.Address = Convert.ToUInt32(((cmdLogging.CVR - 1) * 240) + 65578);
                            cmdRam.Length = 64;
                            if ((eErr = communication.Read(cmdRam)) == RxTx.LoggerResponse.RESPONSE_OK)
                            {
                                for (i = 0; i < bytBlockBitmap.Length; i++)
                                {
                                    bytBlockBitmap[i] = cmdRam.Data[i];
                                }

                                // Each channel's chain starts afresh from its own first block.
                                blnFoundFirst = false;

                                // The loop starts at bit 4, so the first four bits of the bitmap
                                // never take part in a chain.
                                for (i = 4; i < max; i++)									// Recs used as block points
                                {
                                    // Block i is bit i % 8 of byte i / 8. Here % binds tighter
                                    // than <<. For example, i = 10 tests byte 1 with mask 0x04.
                                    if ((bytBlockBitmap[i / 8] & 1 << i % 8) != 0)
                                    {
                                        if (blnFoundFirst)
                                        {
                                            // Writes a link from the previous set block (sLast) to
                                            // this one, so the blocks are chained in ascending
                                            // index order.
                                            cmdRam.LoggingMemoryBlockLink(sLast, Convert.ToInt16(i));
                                            if (communication.Set(cmdRam) != RxTx.LoggerResponse.RESPONSE_OK)
                                            {
                                                // A failed link write stops the scan of this
                                                // channel's bitmap only. The cyclic step and the CVR
                                                // increment below still run.
                                                break;
                                            }
                                        }
                                        else
                                        {
                                            blnFoundFirst = true;
                                            // The first set bit is remembered as sMin so that the
                                            // cyclic link can close the chain back to it.
                                            sMin = Convert.ToInt16(i);
                                        }

                                        sLast = Convert.ToInt16(i);
                                    }
                                }

                                // Update the last block link only if using cyclic mode
                                if ((cmdLogging.LogParam & 0x03) == Convert.ToInt32(enLogFuncMode.LOG_CYCLIC))
                                {
                                    cmdRam.LoggingMemoryBlockLink(sLast, sMin);					// Finish the circle
                                    // The result of this final Set becomes eErr, so a failure here
                                    // also ends the loop over channels.
                                    eErr = communication.Set(cmdRam);
                                }

                                // The CVR only advances after both reads succeed. Any failed read
                                // leaves eErr non-OK, which ends the do-while.
                                cvr += 1; // CVR's start at 0 for the first logging channel
                            }
                        }
                    } while (eErr == RxTx.LoggerResponse.RESPONSE_OK);
                }
            }

			/// <summary>
			/// Reads the event status, works out how many events lie between the oldest and current
			/// positions, and sets the progress bar from that. It then reads the events in batches
			/// into EventLog for the given slave. A read-ended system event is always written
			/// afterwards, even when the status read fails.
			/// </summary>
			private enComms ReadEventLog(int Slave) {

                CmdEventStatus cmdEventStatus = new CmdEventStatus();
                CmdEventData cmdEventData = new CmdEventData();
                enComms eCommErr = enComms.COMMS_NO_ERR;
                if (communication.Read(cmdEventStatus) == RxTx.LoggerResponse.RESPONSE_OK)
                {
                    // The count allows for wrap-around. For example, Oldest 90, Current 10 and
                    // EventCount 100 give 10 + 100 - 90 = 20 events. With Oldest 10 and Current
                    // 30, no wrap is added, so the count is 20.
                    int iNum = Convert.ToInt32(cmdEventStatus.CurrentEvent);
                    if (cmdEventStatus.OldestEvent > cmdEventStatus.CurrentEvent)
                    {
                        iNum += Convert.ToInt32(cmdEventStatus.EventCount);
                    }
                    iNum -= Convert.ToInt32(cmdEventStatus.OldestEvent);
                    if (ProgressBarUpdate != null)
                    {
                        // The progress maximum is the event count plus 20 steps. Each event read
                        // then calls UpdateCommsProgress once.
                        int iEventProgress = 20 + iNum;
                        ProgressBarUpdate(this, new ProgressBarUpdateEventArgs(enProgressType.PROGRESS_SETTEXT, resourceManager.GetString("srReadingEventLog")));
                        ProgressBarUpdate(this, new ProgressBarUpdateEventArgs(enProgressType.PROGRESS_SETMAX, Convert.ToString(iEventProgress)));
                    }

                    if (cmdEventStatus.EventCount > 0)
                    {
                        ulong ulEventPos;
                        // The loop reads 15 events per request, and the position wraps modulo
                        // EventCount. It ends when the position lands exactly on CurrentEvent,
                        // or on an abort.
                        for (ulEventPos = cmdEventStatus.OldestEvent; ulEventPos != cmdEventStatus.CurrentEvent && eCommErr != enComms.COMMS_ABORTED; ulEventPos %= cmdEventStatus.EventCount)
                        {
                            cmdEventData.EventPosition = ulEventPos;
                            // Asks for 15 events. The inner loop uses NumEvents as it stands after
                            // the read, and so does the position advance.
                            cmdEventData.NumEvents = 0x0F;

                            if (communication.Read(cmdEventData) != RxTx.LoggerResponse.RESPONSE_OK)
                            {
                                eCommErr = enComms.COMMS_RDEVENT_ERR;
                                break;
                            }

                            for (int i = 0; i < cmdEventData.NumEvents; i++)
                            {
                                // Each event is 8 bytes. Event i is copied from offset i * 8 of
                                // EventData into its own array before it is appended.
                                byte[] bytEvent = new byte[8];

                                for (int j = 0; j < 8; j++)
                                {
                                    bytEvent[j] = cmdEventData.EventData[i * 8 + j];
                                }

                                EventLog.AppendData(Slave, this, ref bytEvent);
                                if (!UpdateCommsProgress())
                                {
                                    eCommErr = enComms.COMMS_ABORTED;
                                    break;
                                }
                            }

                            // The position advances by the number of events read. The for-update
                            // then wraps it modulo EventCount.
                            ulEventPos += cmdEventData.NumEvents;
                        }

                        // Ignore error here as it is merely a way to trigger updating the read pointer, is asynchronous and there is nothing we can / should do if the logger 
                        // resets it's memory at this point
                        cmdEventData.EventPosition = (ulEventPos + 1) % cmdEventStatus.EventCount;
                        cmdEventData.NumEvents = 0;
                        communication.Read(cmdEventData);
                    }
                }

                // write the system event record to the event log, this indicates that we disconnected from the logger.
                WriteSystemEventToEventLog(SystemEventState.State_ReadEnded);

                return eCommErr;
            }

            /// <summary>
            /// Adds one program-readback entry, carrying the given state, to the event log. An
            /// entry is added for each loggable digital channel whose application is total flow,
            /// actual flow or system balancing. Analogue channels and other digital applications
            /// get no entry.
            /// </summary>
            public void WriteSystemEventToEventLog(SystemEventState a_enSystemEventState)
            {
                for (int i = 0; i < LoggChannel.Length; i++)
                {
                    if (CanLog(LoggChannel[i]) == true)
                    {
                        if (LoggChannel[i].ChannelType == enChanType.CHANTYPE_DIGITAL)
                        {
                            if ((LoggChannel[i].DigSensor.ApplicationInt == CmdHostDigitalInfo.enDigApp.DIG_APP_TOTAL)         // Total Flow
                                || (LoggChannel[i].DigSensor.ApplicationInt == CmdHostDigitalInfo.enDigApp.DIG_APP_OTHER)      // Actual Flow
                                || (LoggChannel[i].DigSensor.ApplicationInt == CmdHostDigitalInfo.enDigApp.DIG_APP_BALANCING))  // System Balancing
                            {
                                EventLogEntry logEventProgramReadback = new EventLogEntry();
                                logEventProgramReadback.PopulateProgramReadbackEvent(LoggChannel[i].ChannelNum, a_enSystemEventState);
                                this.EventLog.EventLogEntries.Add(logEventProgramReadback);
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// Reads new logged values for the channels of one slave and stores them through
            /// SaveLoggedData. Each channel and each function type up to FUNC_TOTAL is handled in
            /// turn. A function is handled only when it has a real or phantom interval, or when it
            /// is derived. Derived functions are computed from the channel's average data instead
            /// of being read from the logger.
            /// </summary>
            private enComms ReadbackNewData(int a_intSlave, CmdDateTime cmdTime, DialogResult a_enSetClock)
            {
                CmdReadLogData cmdReadLogData = new CmdReadLogData();
                int            i = 0;
                int            j = 0;
                RxTx.LoggerResponse eErr = RxTx.LoggerResponse.RESPONSE_OK;

                for (j = 0; j <= Convert.ToInt32(enChanNum.CHANNEL_ANA1); j++)
                {
                    // Channel offsets 0 to CHANNEL_ANA1 within the slave. For example, slave 1
                    // with j = 0 gives LoggChannel[3].
                    Channel chan = LoggChannel[j + (a_intSlave * 3)];

                    for (i = 0; i <= Convert.ToInt32(enLogFuncType.FUNC_TOTAL); i++)
                    {
                        if ((chan.m_objLoggerData[i].MeasurementInterval != 0) || (chan.m_objLoggerData[i].PhantomMeasurementInterval != 0) || (chan.Derived((enLogFuncType)i)))
                        {
                            if (chan.Derived((enLogFuncType)i))
                            {
                                // The derived values take the channel's FUNC_AVERAGE logger data
                                // as their source, so no logger read happens for this function.
                                chan.DeriveValues(this.EventLog, chan.m_objLoggerData[(int)enLogFuncType.FUNC_AVERAGE], chan.m_objLoggerData[i]);
                            }
                            else
                            {
                                // A fresh DataLogging is stored in the shared cmdLogging field for
                                // every function read.
                                cmdLogging = new DataLogging();
                                cmdLogging.CVR = (byte)chan.GetLoggingFuncCVR(i);

                                if ((eErr = communication.Read(cmdLogging)) == RxTx.LoggerResponse.RESPONSE_OK)
                                {
                                    // When the clock is set, a logger time that differs from the
                                    // PC time by more than one interval is moved by whole
                                    // intervals only. For example, with a 60 s interval, logger
                                    // 1000 and PC 1250, the difference of 250 becomes 4 * 60 =
                                    // 240, and CurDateTime becomes 1240.
                                    if (a_enSetClock == DialogResult.Yes)
                                    {
                                        int intMeasIntSecs = (int)PLUtility.Instance.IndexToMeasInt(cmdLogging.MeasureInt);
                                        // The unchecked uint subtraction wraps, and the cast to
                                        // int turns the result back into a signed difference. For
                                        // example, 1000 - 1250 gives -250, whose absolute value is
                                        // 250.
                                        if ((intMeasIntSecs > 0) && (Math.Abs(unchecked((int)(cmdLogging.CurDateTime - cmdTime.PC))) > intMeasIntSecs))
                                        {
                                            int timeDelta = unchecked((int)(cmdTime.PC - cmdLogging.CurDateTime));    // logger time is the earlier value before adjusting
                                            // Integer division truncates toward zero, so the
                                            // fraction of an interval is dropped whichever clock
                                            // is ahead.
                                            timeDelta = timeDelta / intMeasIntSecs; // format this to eliminate fractions of an interval
                                            timeDelta = timeDelta * intMeasIntSecs;
                                            int iTime = unchecked((int)cmdLogging.CurDateTime);
                                            iTime += timeDelta;
                                            cmdLogging.CurDateTime = unchecked((uint)iTime);
                                        }
                                    }

                                    // The data block is given the same CVR as its logging
                                    // function.
                                    cmdLogging.LoggedData.CVR = cmdLogging.CVR;

                                    if (cmdLogging.MeasureInt != 0)
                                    {
                                        TempData tempData = new TempData();
                                        uint uiNumToRead;   // number of values to read this round, limited in size
                                        // CalcStartPos fills StartPos and ValuesToRead from the
                                        // Start and End range. The data position then starts at
                                        // StartPos.
                                        CalcStartPos(cmdLogging, cmdReadLogData, Convert.ToUInt32(Start), Convert.ToUInt32(End));
                                        cmdLogging.LoggedData.Position = cmdReadLogData.StartPos;

                                        byte lp = cmdLogging.LogParam;
                                        byte vs = cmdLogging.LoggedData.ValueSize = GetDataSize(lp);

                                        // Larger value sizes get smaller batches: size 0 reads 120
                                        // values per request, size 1 reads 60, and anything else
                                        // reads 30.
                                        switch (vs)
                                        {
                                            case 0x00: uiNumToRead = 120; break;
                                            case 0x01: uiNumToRead = 60; break;
                                            case 0x02:
                                            default: uiNumToRead = 30; break;
                                        }
                                        enChanType eChanType = chan.ChannelType;
                                        int intApplication;
                                        if (eChanType == enChanType.CHANTYPE_DIGITAL)
                                        {
                                            intApplication = (int)chan.DigSensor.ApplicationInt;
                                        }
                                        else
                                        {
                                            intApplication = (int)chan.AnaSensor.ApplicationInt;
                                        }
                                        string strTmp = PLUtility.Instance.IndexToApplicationName(eChanType, intApplication);

                                        if (ProgressBarUpdate != null)
                                        {
                                            ProgressBarUpdate(this, new ProgressBarUpdateEventArgs(enProgressType.PROGRESS_SETTEXT, strTmp));
                                            ProgressBarUpdate(this, new ProgressBarUpdateEventArgs(enProgressType.PROGRESS_SETVALUE, "0"));
                                            // The progress maximum is the number of whole batches,
                                            // using integer division. For example, 250 values in
                                            // batches of 60 give 4.
                                            strTmp = Convert.ToString(cmdReadLogData.ValuesToRead / uiNumToRead);
                                            ProgressBarUpdate(this, new ProgressBarUpdateEventArgs(enProgressType.PROGRESS_SETMAX, strTmp));
                                        }

                                        while ((eErr == RxTx.LoggerResponse.RESPONSE_OK) && (cmdReadLogData.ValuesToRead > 0))
                                        {
                                            unchecked
                                            {
                                                // A batch is capped at uiNumToRead, or at whatever
                                                // is left when fewer values remain.
                                                if (cmdReadLogData.ValuesToRead > uiNumToRead)
                                                {
                                                    cmdLogging.LoggedData.NumValues = Convert.ToByte(uiNumToRead);
                                                }
                                                else
                                                {
                                                    cmdLogging.LoggedData.NumValues = (byte)cmdReadLogData.ValuesToRead;
                                                }
                                                lp = cmdLogging.LogParam;
                                                // A cyclic buffer must not be read past ValueCount,
                                                // so the batch stops at the end of the buffer. A
                                                // non-cyclic log must not be read past CurPos. For
                                                // example, with ValueCount 1000, Position 980 and a
                                                // batch of 60, the batch is cut to 20.
                                                if ((lp & (int)enLogFuncMode.LOG_MODE_MASK) == (int)enLogFuncMode.LOG_CYCLIC)
                                                {
                                                    if (cmdLogging.LoggedData.NumValues + cmdLogging.LoggedData.Position > cmdLogging.ValueCount)
                                                    {
                                                        cmdLogging.LoggedData.NumValues = (byte)(cmdLogging.ValueCount - cmdLogging.LoggedData.Position);
                                                    }
                                                }
                                                else if (cmdLogging.LoggedData.NumValues + cmdLogging.LoggedData.Position > cmdLogging.CurPos)
                                                {
                                                    cmdLogging.LoggedData.NumValues = (byte)(cmdLogging.CurPos - cmdLogging.LoggedData.Position);
                                                }

                                                if ((eErr = communication.Read(cmdLogging.LoggedData)) == RxTx.LoggerResponse.RESPONSE_OK)
                                                {
                                                    tempData.AppendData(cmdLogging.LoggedData.Data, cmdLogging.LoggedData.NumValues,
                                                                        cmdLogging.LoggedData.ValueSize, cmdLogging.LoggedData.DtTm);

                                                    // After a good read, the remaining count drops and
                                                    // the position moves on by the values actually
                                                    // requested. In cyclic mode, a position at or past
                                                    // ValueCount wraps to 0, so the next batch continues
                                                    // from the start of the buffer.
                                                    cmdReadLogData.ValuesToRead -= cmdLogging.LoggedData.NumValues;
                                                    cmdLogging.LoggedData.Position += cmdLogging.LoggedData.NumValues;
                                                    if (((cmdLogging.LogParam & (int)enLogFuncMode.LOG_MODE_MASK) == (int)enLogFuncMode.LOG_CYCLIC) &&
                                                        (cmdLogging.LoggedData.Position >= cmdLogging.ValueCount))
                                                    {
                                                        cmdLogging.LoggedData.Position = 0;
                                                    }
                                                }

                                                // An abort is checked after every batch and returns
                                                // at once, without saving the values gathered so
                                                // far.
                                                if (!UpdateCommsProgress())
                                                {
                                                    return enComms.COMMS_ABORTED;
                                                }
                                            }
                                        }


                                        // After the data, a zero-count read is sent at the final
                                        // position, matching the zero-count read at the end of
                                        // ReadEventLog. In a cyclic log that has wrapped to 0
                                        // while OldestPos is nonzero, the last slot, ValueCount -
                                        // 1, is used instead.
                                        if (eErr == RxTx.LoggerResponse.RESPONSE_OK)
                                        {
                                            cmdLogging.LoggedData.NumValues = 0;

                                            if (((cmdLogging.LogParam & (int)enLogFuncMode.LOG_MODE_MASK) == (int)enLogFuncMode.LOG_CYCLIC) &&
                                                (cmdLogging.LoggedData.Position == 0) && (cmdLogging.OldestPos != 0))
                                            {
                                                cmdLogging.LoggedData.Position = cmdLogging.ValueCount - 1;
                                            }

                                            eErr = communication.Read(cmdLogging.LoggedData);
                                        }

                                        if (eErr != RxTx.LoggerResponse.RESPONSE_OK)
                                        {
                                            return enComms.COMMS_RDDATA_ERR;
                                        }
                                        // Values are saved only when the logging function has a
                                        // nonzero interval and every read succeeded.
                                        SaveLoggedData(chan, cmdLogging, i, tempData);
                                    }
                                }
                                else
                                {
                                    // A failed logging read skips this function entirely,
                                    // including the abort check below, and moves on to the next
                                    // function type.
                                    continue;
                                }
                            }

                            if (!UpdateCommsProgress())
                            {
                                return enComms.COMMS_ABORTED;
                            }
                        }
                    }
                }
                return enComms.COMMS_NO_ERR;
            }

			/// <summary>
			/// Reads the digital info and, only if that succeeds, the analogue info. The first
			/// error found is returned.
			/// </summary>
			private enComms ReadOldConfig() {
				enComms eCommErr = enComms.COMMS_NO_ERR;

				if ((eCommErr = ReadDigInfo()) == enComms.COMMS_NO_ERR) {
					eCommErr = ReadAnaInfo();
				}

				return eCommErr;
			}

			/// <summary>
			/// Reads one host digital-info block and hands its entries to the channels in order.
			/// Each visited channel has all its function intervals cleared, so a stale interval
			/// does not mark a function as active in ReadbackNewData's check.
			/// </summary>
			private enComms ReadDigInfo() 
			{
				CmdHostDigitalInfo cmdDigitalInfo = new CmdHostDigitalInfo();
				int intDig = 0;
				enComms eCommErr = enComms.COMMS_NO_ERR;

				if (communication.Read(cmdDigitalInfo) == RxTx.LoggerResponse.RESPONSE_OK) 
				{
                    intDig = 0;
                    // intDig advances on every pass, including for unavailable channels, so
                    // entries map to channel positions rather than to available channels only.
                    for (int i = 0; i < MaxPrimeLogChannels; i++)
                    {
                        if (LoggChannel[i].ChannelAvailable)
                        {
                            LoggChannel[i].ChannelType = enChanType.CHANTYPE_DIGITAL;
                            LoggChannel[i].DigSensor.SensorType = cmdDigitalInfo.Digital[intDig].Sensor;
                            ((FlowMeter)LoggChannel[i].DigSensor.Application).FCAL = cmdDigitalInfo.Digital[intDig].Calib;
                        }
                        for (int j = 0; j <= (int)enLogFuncType.FUNC_TOTAL; j++)
                        {
                            LoggChannel[i].m_objLoggerData[j].MeasurementInterval = 0;   // Digital channels other will not have this set 
                        }
                        // At CHANNEL_DIG1B or CHANNEL_DIG2B the extra ++i, together with the
                        // loop's own increment, skips the following channel. That channel gets
                        // neither a digital entry nor cleared intervals.
                        if (i == Convert.ToInt32(enChanNum.CHANNEL_DIG1B) || i == Convert.ToInt32(enChanNum.CHANNEL_DIG2B))
                        {
                            ++i;
                        }
                        ++intDig;
                    }
					// Progress is updated once, after the whole block, and only on the successful
					// read path.
					if (!UpdateCommsProgress()) 
					{
						eCommErr = enComms.COMMS_ABORTED;
					}
				} 
				else 
				{
					eCommErr = enComms.COMMS_DIGINFO_ERR;
				}
				return eCommErr;
			}

			/// <summary>
			/// Reads the analogue host block for block number 2 and applies its sensor,
			/// calibration, range, ground level and zero values to the ANA1 and ANA2 channels. All
			/// function intervals of both channels are cleared.
			/// </summary>
			private enComms ReadAnaInfo() 
			{
				CmdHostAnalogueInfo cmdAnalogueInfo = new CmdHostAnalogueInfo();
				int intAna = 0;
				int intBlock = 2;
				enComms eCommErr = enComms.COMMS_NO_ERR;

				// These models read the HIBLOCK_ANALOGUESENSOR_1 block. Other models keep the default index.
				if ((LoggerType == enLoggerType.PrimeLog_1P) || (LoggerType == enLoggerType.PrimeLog_1PM) ||
					(LoggerType == enLoggerType.PrimeLog_1A)) 
				{
					cmdAnalogueInfo.Index = CmdHostInfo.enHostBlock.HIBLOCK_ANALOGUESENSOR_1;
				}

				cmdAnalogueInfo.BlockNumber = intBlock;

				if (communication.Read(cmdAnalogueInfo) == RxTx.LoggerResponse.RESPONSE_OK) 
				{
					// intAna advances only for available analogue channels, through the
					// post-increment on the zero-reading line. The block's entries are therefore
					// packed for available channels only, unlike ReadDigInfo.
					foreach (Channel anaChan in LoggChannel) 
					{
						if (anaChan.ChannelNum == Convert.ToInt32(enChanNum.CHANNEL_ANA1) || anaChan.ChannelNum == Convert.ToInt32(enChanNum.CHANNEL_ANA2)) 
						{
							if (anaChan.ChannelAvailable) 
							{
								int realIndex;
								int intSensor = cmdAnalogueInfo.Analogue[intAna].Sensor;

								if (anaChan.ChannelNum == Convert.ToInt32(enChanNum.CHANNEL_ANA2)) {
									// ANA2 takes the real sensor index for sensor 2, and every
									// other analogue channel takes sensor 1.
									realIndex = GetRealSensorIndex(2);
								} else {
									realIndex = GetRealSensorIndex(1);
								}

								anaChan.ChannelType = enChanType.CHANTYPE_ANALOGUE;
								anaChan.AnaSensor.SetSensor(realIndex);
								// A nonzero Scaled flag means Calib is held in hundredths. For
								// example, 12345 becomes 123.45.
								anaChan.AnaSensor.Sensor.PCAL = (Convert.ToBoolean(cmdAnalogueInfo.Scaled[intAna])) ? cmdAnalogueInfo.Analogue[intAna].Calib / 100.0f : cmdAnalogueInfo.Analogue[intAna].Calib;
								anaChan.AnaSensor.Sensor.Range = cmdAnalogueInfo.Analogue[intAna].Range;
								if ((intSensor == (int)enSens.SENS_PRESSURE) || (intSensor == (int)enSens.SENS_PRESSURE_LINE)) // Pressure range is stored in kPA
								{
									// For example, a stored pressure range of 10000 becomes 10.
									anaChan.AnaSensor.Sensor.Range /= 1000.0f;
								}
								// Ground level is held in hundredths. For example, 250 becomes
								// 2.5.
								anaChan.AnaSensor.Sensor.GroundLevel = cmdAnalogueInfo.Analogue[intAna].GroundLevel / 100.0f;
								anaChan.AnaSensor.Sensor.Offset = cmdAnalogueInfo.Analogue[intAna++].ZeroReading;
							}

							// Runs for unavailable analogue channels too, so their intervals are
							// always cleared.
							foreach (LoggerData logData in anaChan.m_objLoggerData) 
							{
								logData.MeasurementInterval = 0;
							}
						}
					}
				}
				else 
				{
					eCommErr = enComms.COMMS_ANAINFO_ERR;
				}

				// This check runs after a failed read as well, and COMMS_ABORTED then replaces
				// COMMS_ANAINFO_ERR.
				if (!UpdateCommsProgress()) 
				{
					eCommErr = enComms.COMMS_ABORTED;
				}
				return eCommErr;
			}
                
			/// <summary>
			/// Reads each phone-number slot with its own command and stores the trimmed text in
			/// PhoneNumbersToDial. The first failed read stops the loop, and later slots keep their
			/// earlier values.
			/// </summary>
			private enComms ReadPhoneNumbers() 
			{
                enComms eCommErr = enComms.COMMS_NO_ERR;
				int intIndex = 0;
				string strPhoneNumber = "";

				for (intIndex = 0; intIndex < PhoneNumbersToDial.Length; intIndex++) 
				{
					CmdPhoneNum cmdPhone = new CmdPhoneNum();
					cmdPhone.Index = intIndex;

					if (communication.Read(cmdPhone) != RxTx.LoggerResponse.RESPONSE_OK) 
					{
						eCommErr = enComms.COMMS_RDPHONENUM_ERR;
						break;
					}

					strPhoneNumber = "";

					for (int j = 0; j < cmdPhone.PhoneNumber.Length; j++) 
					{
						// Each byte becomes the char with the same code value, so a byte of 0x31
						// gives '1'.
						strPhoneNumber += Convert.ToChar(cmdPhone.PhoneNumber[j]).ToString();
					}

					// Trailing 0xFF, CR and LF characters are stripped. For example, "0123\r\n"
					// followed by two 0xFF bytes becomes "0123".
					PhoneNumbersToDial[intIndex] = strPhoneNumber.TrimEnd(new char[] { '\xFF', '\r', '\n', '\xFF' });
				}

                return eCommErr;
			}

			/// <summary>
			/// Returns true only when the logger answers RESPONSE_OK.
			/// </summary>
			private bool ReadHostBlock(Command command) 
			{
				return (communication.Read(command) == RxTx.LoggerResponse.RESPONSE_OK);
			}

			/// <summary>
			/// Reads the notes, test and location host blocks, and any failure among these three
			/// returns COMMS_RDHOST_ERR at once. It then reads each analogue and digital sensor
			/// block and passes its raw data to UnPackData. A sensor block that fails to read is
			/// skipped without an error. One abort check covers the whole method.
			/// </summary>
			private enComms ReadNewConfig() 
			{
                enComms eCommErr = enComms.COMMS_NO_ERR;
                CmdHostNotes cmdNotes = new CmdHostNotes();
                CmdHostSurveyTest cmdTest = new CmdHostSurveyTest();
                CmdHostSurveyLocation cmdLocation = new CmdHostSurveyLocation();

                if (ReadHostBlock(cmdNotes))
                {
                    Notes = cmdNotes.Notes;
                }
                else
                {
                    return enComms.COMMS_RDHOST_ERR;
                }

                if (ReadHostBlock(cmdTest))
                {
                    TestName = cmdTest.TestName;
                    Node = cmdTest.Node;
                }
                else
                {
                    return enComms.COMMS_RDHOST_ERR;
                }

                if (ReadHostBlock(cmdLocation))
                {
                    DMA = cmdLocation.DMA;
                    GridRefEast = cmdLocation.GridRefEast;
                    GridRefNorth = cmdLocation.GridRefNorth;
                }
                else
                {
                    return enComms.COMMS_RDHOST_ERR;
                }

                foreach (CmdHostInfo.enHostBlock index in CmdHostInfo.AnalogueChannelIndices)
				{
					bool include = true;

					if (index == CmdHostInfo.enHostBlock.HIBLOCK_ANALOGUESENSOR_2)
					{
						// The second analogue block is only read when the logger reports more than
						// one analogue channel. The same rule applies to HIBLOCK_DIGITALSENSOR_3 and HIBLOCK_DIGITALSENSOR_4
						// below.
						include = (m_intNumAnalogueChannels > 1);
					}

					if (include)
					{
						CmdHostAnalogueInfo cmdAnalogueInfo = new CmdHostAnalogueInfo();
						cmdAnalogueInfo.Index = index;

						if (ReadHostBlock(cmdAnalogueInfo))
						{
							// UnPackData receives the block index with the raw data, so it can
							// tell which block the data came from.
							UnPackData(index, cmdAnalogueInfo.Data);
						}
					}
				}

				foreach (CmdHostInfo.enHostBlock index in CmdHostInfo.DigitalChannelIndices)
				{
					bool include = true;

					if ((index == CmdHostInfo.enHostBlock.HIBLOCK_DIGITALSENSOR_3) || (index == CmdHostInfo.enHostBlock.HIBLOCK_DIGITALSENSOR_4))
					{
						include = (m_intNumDigitalChannels > 1);
					}

					if (include)
					{
						CmdHostDigitalInfo cmdDigitalInfo = new CmdHostDigitalInfo();
						cmdDigitalInfo.Index = index;

						if (ReadHostBlock(cmdDigitalInfo))
						{
							UnPackData(index, cmdDigitalInfo.Data);
						}
					}
				}

                if (!UpdateCommsProgress())
                {
                    eCommErr = enComms.COMMS_ABORTED;
                }

				return eCommErr;
			}

			/// <summary>
			/// Uses one sensor command to configure three consecutive channels: a_intChannel and
			/// a_intChannel + 1 as digital A and B, and a_intChannel + 2 as analogue. The caller
			/// must pass an index with two more channels after it in LoggChannel.
			/// </summary>
			private enComms ReadSensorConfig(int a_intChannel)
			{
				CmdSensor cmdSensor = new CmdSensor();
				enComms eCommErr = enComms.COMMS_NO_ERR;

				if (communication.Read(cmdSensor) == RxTx.LoggerResponse.RESPONSE_OK) 
				{
					if (LoggChannel[a_intChannel].ChannelAvailable) 
					{
						LoggChannel[a_intChannel].DigSensor.SensorConfig = cmdSensor.DigA;
						// Convert.ToUInt16 throws OverflowException when the value does not fit in
						// 0 to 65535.
						LoggChannel[a_intChannel].DigSensor.Application.m_usM1 = Convert.ToUInt16(cmdSensor.M1a);
						LoggChannel[a_intChannel].DigSensor.Application.m_usC1 = Convert.ToUInt16(cmdSensor.C1a);
					}

					if (LoggChannel[a_intChannel + 1].ChannelAvailable) 
					{
						LoggChannel[a_intChannel + 1].DigSensor.SensorConfig = cmdSensor.DigB;
						LoggChannel[a_intChannel + 1].DigSensor.Application.m_usM1 = Convert.ToUInt16(cmdSensor.M1b);
						LoggChannel[a_intChannel + 1].DigSensor.Application.m_usC1 = Convert.ToUInt16(cmdSensor.C1b);
					}

					if (LoggChannel[a_intChannel + 2].ChannelAvailable) 
					{
						// workaround: sensor settings above the current transducer are replaced by the transducer setting
						if ((cmdSensor.Ana >> 1) > Convert.ToInt32(enSens.SENS_CURRENT)) {
							// Masking with 0xF1 clears bits 1 to 3 and keeps bit 0 and bits 4 to
							// 7. SENS_TRANSDUCER is then placed into bits 1 to 3.
							cmdSensor.Ana = Convert.ToByte((cmdSensor.Ana & 0xF1) | (Convert.ToInt32(enSens.SENS_TRANSDUCER) << 1));
						}
						LoggChannel[a_intChannel + 2].AnaSensor.SensorConfig = cmdSensor.Ana;
					}
				} 
				else 
				{
					eCommErr = enComms.COMMS_RDSENS_ERR;
				}

				if (!UpdateCommsProgress()) 
				{
					eCommErr = enComms.COMMS_ABORTED;
				}
				return eCommErr;
			}

            /// <summary>
            /// Walks the logging functions by CVR from 0 through ReadNext. For each one it records
            /// the interval, mode and, for start-stop mode, the start and end times in the matching
            /// channel's logger data. It also tracks the earliest next-value time. LastRead starts
            /// at the current Julian time, is lowered to any earlier time found, and is stored even
            /// when an exception cuts the scan short.
            /// </summary>
            private enComms ReadLoggingFuncs(int intSlave)
            {
                enComms eCommErr = enComms.COMMS_NO_ERR;
                RxTx.LoggerResponse eErr;
                byte cvr = 0;
                uint uiLastRead = m_objJulianConversion.GetCurrentJulianTime();

                try
                {
                    do
                    {
                        cmdLogging.CVR = cvr;

                        if ((eErr = communication.Read(cmdLogging, cmdLogging.ReadNext(communication.CommandAdd))) == RxTx.LoggerResponse.RESPONSE_OK) // May be an event only channel
                        {
                            // A channel with a zero interval ends the scan early with
                            // success, keeping the earliest read time found so far.
                            if (cmdLogging.MeasureInt == 0)
                            {
                                break;
                            }

                            // The time of the next value to be logged is converted to Julian time,
                            // and the smallest such time is kept.
                            uint uiTime = (uint)m_objJulianConversion.LoggerTimeToJulian(cmdLogging.TimeOfValue(cmdLogging.NextPos));
                            if (uiTime < uiLastRead)
                            {
                                uiLastRead = uiTime;
                            }

                            int intType = PLUtility.Instance.CVRToFuncType(cmdLogging.CVR);
                            // Function types above FUNC_TOTAL are stored as FUNC_AVERAGE.
                            if (intType > Convert.ToInt32(enLogFuncType.FUNC_TOTAL))    intType = Convert.ToInt32(enLogFuncType.FUNC_AVERAGE);

                            int intChan = PLUtility.Instance.CVRToChannel(cmdLogging.CVR);
                            LoggerData objLoggerData = LoggChannel[intSlave * 3 + intChan].m_objLoggerData[intType];
                            int intLogMode = cmdLogging.LogParam & (int)enLogFuncMode.LOG_MODE_MASK;
                            // When the phantom mode is cyclic, the interval goes to
                            // PhantomMeasurementInterval and LoggingMode is left as it was. The
                            // start-stop test below then uses that earlier mode.
                            if (objLoggerData.PhantomLoggingMode == enLogFuncMode.LOG_CYCLIC)
                            {
                                objLoggerData.PhantomMeasurementInterval = cmdLogging.MeasureInt;
                            }
                            else
                            {
                                objLoggerData.MeasurementInterval = cmdLogging.MeasureInt;
                                objLoggerData.LoggingMode = (enLogFuncMode)intLogMode;
                            }

                            if (objLoggerData.LoggingMode == enLogFuncMode.LOG_STARTSTOP)
                            {
                                objLoggerData.Start = (uint)m_objJulianConversion.LoggerTimeToJulian(cmdLogging.StartDateTime);
                                objLoggerData.End = (uint)m_objJulianConversion.LoggerTimeToJulian(cmdLogging.StopDateTime);
                            }
                            // The CVR advances only after a successful read. A failed read ends
                            // the do-while, which is how the scan stops after the last function.
                            ++cvr;
                        }

                        // The abort check runs after every attempt, including the final failed
                        // read.
                        if (!UpdateCommsProgress())
                        {
                            eCommErr = enComms.COMMS_ABORTED;
                            break;
                        }
                    } while (eErr == RxTx.LoggerResponse.RESPONSE_OK);
                }
                catch (System.Exception)
                {
                    eCommErr = enComms.COMMS_RDLOGFUNC_ERR;
                }

                LastRead = uiLastRead;

                return eCommErr;
            }

			/// <summary>
			/// Reads the event triggers for CVRs 1 to 17, then the two digital output triggers.
			/// Each nonzero trigger is unpacked into its channel and function. Event triggers go to
			/// mEvent[0], and output triggers go to mEvent[DigOut + 1]. A read that fails skips
			/// that CVR or output without an error.
			/// </summary>
			private enComms ReadEvents(int intSlave)
			{
				CmdEventTrigger cmdEventTrigger = new CmdEventTrigger();
				CmdOutputTrigger cmdOutputTrigger = new CmdOutputTrigger();
				enComms eCommErr = enComms.COMMS_NO_ERR;

				for (int i = 1; i <= 17; i++)
				{
					cmdEventTrigger.CVR = Convert.ToByte(i);

					if (communication.Read(cmdEventTrigger) == RxTx.LoggerResponse.RESPONSE_OK)
					{
						if (cmdEventTrigger.EventTrigger != 0)
						{
							int chanIndex = (PLUtility.Instance.CVRToChannel(cmdEventTrigger.CVR) + (intSlave * 3));
							Channel chan = LoggChannel[chanIndex];

							int typeIndex = PLUtility.Instance.CVRToFuncType(cmdEventTrigger.CVR);
							// As in ReadLoggingFuncs, function types above FUNC_TOTAL are stored
							// as FUNC_AVERAGE.
							if (typeIndex > Convert.ToInt32(enLogFuncType.FUNC_TOTAL))
							{
								typeIndex = Convert.ToInt32(enLogFuncType.FUNC_AVERAGE);
							}

							chan.m_objLoggerData[typeIndex].mEvent[0].UnPackEventBlock(cmdEventTrigger, chan);
						}
					}

					if (!UpdateCommsProgress())
					{
						eCommErr = enComms.COMMS_ABORTED;
						break;
					}
				}

				for (int i = 0; i < 2; i++)
				{
					cmdOutputTrigger.DigOut = Convert.ToByte(i);

					if (communication.Read(cmdOutputTrigger) == RxTx.LoggerResponse.RESPONSE_OK)
					{
						if (cmdOutputTrigger.EventTrigger != 0)
						{
							// The output trigger's own CVR decides which channel and function
							// receive it.
							int chanIndex = (PLUtility.Instance.CVRToChannel(cmdOutputTrigger.CVR) + (intSlave * 3));
							Channel chan = LoggChannel[chanIndex];

							int typeIndex = PLUtility.Instance.CVRToFuncType(cmdOutputTrigger.CVR);
							if (typeIndex > Convert.ToInt32(enLogFuncType.FUNC_TOTAL))
							{
								typeIndex = Convert.ToInt32(enLogFuncType.FUNC_AVERAGE);
							}

							// Outputs are numbered two per slave. For example, slave 1 with DigOut
							// 1 gives output 3.
							int outputIndex = cmdOutputTrigger.DigOut + (intSlave * 2); // Digital output

							chan.m_objLoggerData[typeIndex].mEvent[(cmdOutputTrigger.DigOut + 1)].UnPackOutputBlock(outputIndex, DigOutput[outputIndex], cmdOutputTrigger, chan);
						}
					}

					if (!UpdateCommsProgress())
					{
						eCommErr = enComms.COMMS_ABORTED;
						break;
					}
				}

				return eCommErr;
			}
		#endregion
	}
}
