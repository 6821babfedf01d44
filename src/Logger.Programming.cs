/*
 * Partial Logger methods that each perform one step of programming a logger through the shared
 * communication object. The steps read calibration words from NVR addresses into a channel's
 * sensor, send a CmdLogInfo, set the clock, send sensor configuration and sample rate tables, read
 * free memory, reserve event space, write phone numbers, stop and set logging functions, and run
 * auto-zero or chlorine calibration. Most steps return COMMS_NO_ERR, a step-specific error when a
 * Read or Set does not return RESPONSE_OK, or COMMS_ABORTED when UpdateCommsProgress returns
 * false. GetAvailableMemory stores m_ulMemAvailable, which CalcCyclicVcnt later divides among
 * cyclic functions.
 */
using System;
using System.Text;
using DalleRex.CommonData;
using DalleRex.CommonLib;

using System.Resources;
using DalleRex.PrimeLogComms;
using DalleRex.PrimeLogControl.Sensors;

namespace DalleRex.PrimeLogControl
{
    public partial class Logger
    {
        #region CommsState Utility Methods
        /// <summary>
        /// Reads the two-byte word at NVR address 452 into the caller's CmdNVR, overwriting its
        /// Address and Length, and stores it on the channel's sensor as a non-linearity value. The
        /// sensor is cast to TransducerSensor, so any other sensor type throws InvalidCastException
        /// on a successful read. UpdateCommsProgress runs whether or not the read succeeded, and an
        /// abort replaces any read error.
        /// </summary>
        private enComms ReadNonLin(Channel a_objChannel, CmdNVR a_objCmdNVR)
        {
            enComms l_enState = enComms.COMMS_NO_ERR;
            a_objCmdNVR.Address = 452;
            a_objCmdNVR.Length = 2;
            if (communication.Read(a_objCmdNVR) == RxTx.LoggerResponse.RESPONSE_OK)
            {
                // The word is read as a signed 16-bit value and divided by 256, so the low byte is
                // a fraction. On a little-endian host, bytes 0x80, 0x01 give 384, then 1.5, which
                // after rounding to two decimals is stored as 1.5 * 4096 = 6144.
                double dblNonLinear = (float)(BitConverter.ToInt16(a_objCmdNVR.Data, 0)) / 256;
                decimal decNonLinear = (decimal)dblNonLinear;
                // Correct rounding
                decimal decRounded = decimal.Round(decNonLinear, 2);
                ((TransducerSensor)a_objChannel.AnaSensor.Sensor).NonLinear = Decimal.ToSingle(decRounded) * 4096;
            }
            else
            {
                l_enState = enComms.COMMS_RDNONLIN_ERR;
            }

            if (!UpdateCommsProgress())
            {
                l_enState = enComms.COMMS_ABORTED;
            }
            return l_enState;
        }

        /// <summary>
        /// Reads NVR address 444 and stores it as the sensor's PCAL. Data[0] is the low byte and
        /// Data[1] the high byte, both unsigned, so the raw word is 0 to 65535. Dividing by 2.56
        /// turns raw 256 (bytes 0x00, 0x01) into 100. No cast is made here, so any sensor type is
        /// accepted.
        /// </summary>
        private enComms ReadPCal(Channel a_objChannel, CmdNVR a_objCmdNVR)
        {
            enComms l_enState = enComms.COMMS_NO_ERR;

            a_objCmdNVR.Address = 444;
            a_objCmdNVR.Length = 2;
            if (communication.Read(a_objCmdNVR) == RxTx.LoggerResponse.RESPONSE_OK)
            {
                a_objChannel.AnaSensor.Sensor.PCAL = (a_objCmdNVR.Data[0] + (a_objCmdNVR.Data[1] << 8)) / 2.56f;
            }
            else
            {
                l_enState = enComms.COMMS_RDPCAL_ERR;
            }
            if (!UpdateCommsProgress())
            {
                l_enState = enComms.COMMS_ABORTED;
            }
            return l_enState;
        }

        /// <summary>
        /// Reads the voltage gain from NVR address 428. Like the offset and impedance readers that
        /// follow, it builds an unsigned little-endian word from Data[0] and Data[1]. The value
        /// therefore fits 0 to 65535 and Convert.ToUInt32 cannot overflow. The sensor must be a
        /// VoltageSensor or the cast throws.
        /// </summary>
        private enComms ReadVoltageGain(Channel a_objChannel, CmdNVR a_objCmdNVR)
        {
            enComms l_enState = enComms.COMMS_NO_ERR;

            a_objCmdNVR.Address = 428;
            a_objCmdNVR.Length = 2;
            if (communication.Read(a_objCmdNVR) == RxTx.LoggerResponse.RESPONSE_OK)
            {
                ((VoltageSensor)a_objChannel.AnaSensor.Sensor).VoltGain = Convert.ToUInt32((a_objCmdNVR.Data[0] + (a_objCmdNVR.Data[1] << 8)));
            }
            else
            {
                l_enState = enComms.COMMS_RDVOLTGAIN_ERR;
            }
            if (!UpdateCommsProgress())
            {
                l_enState = enComms.COMMS_ABORTED;
            }
            return l_enState;
        }

        /// <summary>
        /// Reads the voltage offset from NVR address 432. A failed read yields
        /// COMMS_RDVOLTOFFSET_ERR unless the progress check then reports an abort.
        /// </summary>
        private enComms ReadVoltageOffset(Channel a_objChannel, CmdNVR a_objCmdNVR)
        {
            enComms l_enState = enComms.COMMS_NO_ERR;

            a_objCmdNVR.Address = 432;
            a_objCmdNVR.Length = 2;
            if (communication.Read(a_objCmdNVR) == RxTx.LoggerResponse.RESPONSE_OK)
            {
                ((VoltageSensor)a_objChannel.AnaSensor.Sensor).VoltOffset = Convert.ToUInt32(a_objCmdNVR.Data[0] + (a_objCmdNVR.Data[1] << 8));
            }
            else
            {
                l_enState = enComms.COMMS_RDVOLTOFFSET_ERR;
            }
            if (!UpdateCommsProgress())
            {
                l_enState = enComms.COMMS_ABORTED;
            }
            return l_enState;
        }

        /// <summary>
        /// Reads the voltage impedance from address 430, which lies between the gain word at 428
        /// and the offset word at 432.
        /// </summary>
        private enComms ReadVoltageImpedance(Channel a_objChannel, CmdNVR a_objCmdNVR)
        {
            enComms l_enState = enComms.COMMS_NO_ERR;

            a_objCmdNVR.Address = 430;
            a_objCmdNVR.Length = 2;
            if (communication.Read(a_objCmdNVR) == RxTx.LoggerResponse.RESPONSE_OK)
            {
                ((VoltageSensor)a_objChannel.AnaSensor.Sensor).VoltImpendance = Convert.ToUInt32(a_objCmdNVR.Data[0] + (a_objCmdNVR.Data[1] << 8));
            }
            else
            {
                l_enState = enComms.COMMS_RDVOLTIMP_ERR;
            }
            if (!UpdateCommsProgress())
            {
                l_enState = enComms.COMMS_ABORTED;
            }
            return l_enState;
        }

        /// <summary>
        /// Reads the current gain from NVR address 434. As with the offset and impedance readers
        /// below, the sensor must be a CurrentSensor or the cast throws InvalidCastException.
        /// </summary>
        private enComms ReadCurrentGain(Channel a_objChannel, CmdNVR a_objCmdNVR)
        {
            enComms l_enState = enComms.COMMS_NO_ERR;

            a_objCmdNVR.Address = 434;
            a_objCmdNVR.Length = 2;
            if (communication.Read(a_objCmdNVR) == RxTx.LoggerResponse.RESPONSE_OK)
            {
                ((CurrentSensor)a_objChannel.AnaSensor.Sensor).CurrentGain = Convert.ToUInt32((a_objCmdNVR.Data[0] + (a_objCmdNVR.Data[1] << 8)));
            }
            else
            {
                l_enState = enComms.COMMS_RDCURRGAIN_ERR;
            }
            if (!UpdateCommsProgress())
            {
                l_enState = enComms.COMMS_ABORTED;
            }
            return l_enState;
        }

        /// <summary>
        /// Reads the current offset from address 438. The high byte is shifted as uint, so the sum
        /// is already uint and is stored without Convert. The range is the same 0 to 65535 as the
        /// other words.
        /// </summary>
        private enComms ReadCurrentOffset(Channel a_objChannel, CmdNVR a_objCmdNVR)
        {
            enComms l_enState = enComms.COMMS_NO_ERR;

            a_objCmdNVR.Address = 438;
            a_objCmdNVR.Length = 2;
            if (communication.Read(a_objCmdNVR) == RxTx.LoggerResponse.RESPONSE_OK)
            {
                ((CurrentSensor)a_objChannel.AnaSensor.Sensor).CurrentOffset = a_objCmdNVR.Data[0] + ((uint)a_objCmdNVR.Data[1] << 8);
            }
            else
            {
                l_enState = enComms.COMMS_RDCURROFFSET_ERR;
            }

            if (!UpdateCommsProgress())
            {
                l_enState = enComms.COMMS_ABORTED;
            }
            return l_enState;
        }

        /// <summary>
        /// Reads the current impedance from address 436, which lies between the current gain at 434
        /// and the current offset at 438.
        /// </summary>
        private enComms ReadCurrentImpedance(Channel a_objChannel, CmdNVR a_objCmdNVR)
        {
            enComms l_enState = enComms.COMMS_NO_ERR;

            a_objCmdNVR.Address = 436;
            a_objCmdNVR.Length = 2;
            if (communication.Read(a_objCmdNVR) == RxTx.LoggerResponse.RESPONSE_OK)
            {
                ((CurrentSensor)a_objChannel.AnaSensor.Sensor).CurrentImpendence = Convert.ToUInt32((a_objCmdNVR.Data[0] + (a_objCmdNVR.Data[1] << 8)));
            }
            else
            {
                l_enState = enComms.COMMS_RDCURRIMP_ERR;
            }
            if (!UpdateCommsProgress())
            {
                l_enState = enComms.COMMS_ABORTED;
            }
            return l_enState;
        }

        /// <summary>
        /// Sends a newly built CmdLogInfo with Set, and reports a failure as COMMS_CLRMEM_ERR.
        /// Unlike the Read methods above, UpdateCommsProgress is called only when the Set succeeds,
        /// so a failure returns without a progress step.
        /// </summary>
        private enComms ClearLogMem()
        {
            enComms l_enState = enComms.COMMS_NO_ERR;
            CmdLogInfo cmdLogInfo = new CmdLogInfo();

            if (communication.Set(cmdLogInfo) != RxTx.LoggerResponse.RESPONSE_OK)
            {
                l_enState = enComms.COMMS_CLRMEM_ERR;
            }
            else if (!UpdateCommsProgress())
            {
                l_enState = enComms.COMMS_ABORTED;
            }
            return l_enState;
        }

        /// <summary>
        /// Reads the logger's clock into cmdTM and writes the PC time back when needed. Each failed
        /// read or set returns COMMS_SETTIME_ERR at once. Each successful exchange is followed by a
        /// progress check that can return COMMS_ABORTED.
        /// </summary>
        private enComms UpdateClock(enSync a_enUpdateClock, Int32 intTimeBandSecs)
        {
            CmdDateTime cmdTM = new CmdDateTime();
            if (communication.Read(cmdTM) != RxTx.LoggerResponse.RESPONSE_OK)
            {
                return (enComms.COMMS_SETTIME_ERR);
            }
            if (!UpdateCommsProgress())
            {
                return (enComms.COMMS_ABORTED);
            }
            // The clock is considered for update in every sync mode except Sync_Never. With
            // Sync_Never it is still set when the logger time is below 0x015180, which is 86400
            // seconds.
            if (a_enUpdateClock != enSync.Sync_Never || cmdTM.Logger < 0x015180) // 60*60*24: January 2 2000
            {
                cmdTM.PC = m_objJulianConversion.GetCurTimeLoggerFormat();
                // A band of zero forces the write. Otherwise the absolute difference must exceed
                // the band; it is taken as larger minus smaller, so it cannot go negative. For
                // example, PC 1000 and logger 940 differ by 60, so a band of 30 causes a write,
                // while a band of 60 is not exceeded and nothing is sent.
                if (intTimeBandSecs == 0 || Convert.ToInt32((Math.Max(cmdTM.PC, cmdTM.Logger) - Math.Min(cmdTM.PC, cmdTM.Logger))) > intTimeBandSecs)
                {
                    // CVR 1 is selected on the shared cmdLogging before the read below. That
                    // read's response is ignored, so the clock write goes ahead even if it fails.
                    cmdLogging.CVR = 1;
                    communication.Read(cmdLogging);  // Stop logging as the logger clock is being adjusted
                    if (communication.Set(cmdTM) != RxTx.LoggerResponse.RESPONSE_OK)
                    {
                        return (enComms.COMMS_SETTIME_ERR);
                    }
                    if (!UpdateCommsProgress())
                    {
                        return (enComms.COMMS_ABORTED);
                    }
                }
            }
            return (enComms.COMMS_NO_ERR);
        }

        /// <summary>
        /// Builds one CmdSensor for the three-channel block starting at intChannel. The channel at
        /// intChannel fills the A slot, intChannel + 1 can fill the B slot, and intChannel + 2
        /// fills the analogue slot. The sample rate table for the block is sent first, and its
        /// error is returned unchanged. A slot is filled only when CanLog and LoggingSet hold for
        /// the channel supplying it; otherwise it keeps the value a new CmdSensor has. A failed Set
        /// gives COMMS_SETSENS_ERR, which a later abort replaces.
        /// </summary>
        private enComms SetSensorConfig(int intChannel, byte a_bytHWVersion)
        {
            enComms l_enState = enComms.COMMS_NO_ERR;
            CmdSensor cmdSensor = new CmdSensor();

            if ((l_enState = SetSampleTable(a_bytHWVersion, intChannel)) != enComms.COMMS_NO_ERR)
            {
                return l_enState;
            }
            if (CanLog(LoggChannel[intChannel]) && LoggingSet(LoggChannel[intChannel]))
            {
                cmdSensor.DigA = LoggChannel[intChannel].DigSensor.SensorConfig;
                // Convert.ToInt16 throws OverflowException if the stored value is outside the
                // Int16 range, so out-of-range multipliers or constants fail here rather than
                // being truncated.
                cmdSensor.M1a = Convert.ToInt16(LoggChannel[intChannel].DigSensor.Application.m_usM1);
                cmdSensor.C1a = Convert.ToInt16(LoggChannel[intChannel].DigSensor.Application.m_usC1);
                // When the A channel is a flowmeter whose meter type index is non-zero, its
                // settings are copied into the B slot as well. A logging digital channel at
                // intChannel + 1 then overwrites that B slot below.
                if (LoggChannel[intChannel].DigSensor.ApplicationInt == CmdHostDigitalInfo.enDigApp.APP_FLOWMETER &&
                      PLUtility.Instance.IndexToMeterType(((FlowMeter)LoggChannel[intChannel].DigSensor.Application).SensorNumber) !=
                           (0)) //MVx Pulse Channel Configured
                {
                    cmdSensor.DigB = LoggChannel[intChannel].DigSensor.SensorConfig;
                    cmdSensor.M1b = Convert.ToInt16(LoggChannel[intChannel].DigSensor.Application.m_usM1);
                    cmdSensor.C1b = Convert.ToInt16(LoggChannel[intChannel].DigSensor.Application.m_usC1);
                }
            }
            if (CanLog(LoggChannel[intChannel + 1]) && LoggingSet(LoggChannel[intChannel + 1]) &&
                    (LoggChannel[intChannel + 1].ChannelType == enChanType.CHANTYPE_DIGITAL))
            {
                cmdSensor.DigB = LoggChannel[intChannel + 1].DigSensor.SensorConfig;
                cmdSensor.M1b = Convert.ToInt16(LoggChannel[intChannel + 1].DigSensor.Application.m_usM1);
                cmdSensor.C1b = Convert.ToInt16(LoggChannel[intChannel + 1].DigSensor.Application.m_usC1);
            }
            if (CanLog(LoggChannel[intChannel + 2]) && LoggingSet(LoggChannel[intChannel + 2]))
            {
                // The sensor type is shifted left one bit and ORed into the stored SensorConfig,
                // so bit 0 is left as it was and other bits are only ever set. For example, type 2
                // sets bit 2 (0x04). The change is written to the channel itself, not only to the
                // command.
                LoggChannel[intChannel + 2].AnaSensor.SensorConfig |= (byte)((byte)LoggChannel[intChannel + 2].AnaSensor.Sensor.enType << 1);
                cmdSensor.Ana = LoggChannel[intChannel + 2].AnaSensor.SensorConfig;
            }
            if (communication.Set (cmdSensor) != RxTx.LoggerResponse.RESPONSE_OK)
                l_enState = enComms.COMMS_SETSENS_ERR;
            if (!UpdateCommsProgress())
            {
                l_enState = enComms.COMMS_ABORTED;
            }

            return l_enState;
        }

        /// <summary>
        /// Decides whether a channel has anything to log. A digital channel whose application is
        /// STATUS, READING or DEBOUNCE counts at once, and a null DigSensor skips that test instead
        /// of throwing. Otherwise each function from FUNC_AVERAGE to FUNC_TOTAL is checked. A
        /// function counts when it has a real or phantom measurement interval and either has a real
        /// or phantom mode other than LOG_NOTHING or is derived.
        /// </summary>
        private bool LoggingSet(Channel a_objChannel)
        {
            bool bLogging = false;
            if (a_objChannel.DigSensor != null && a_objChannel.ChannelType == enChanType.CHANTYPE_DIGITAL)
            {
                if (a_objChannel.DigSensor.ApplicationInt == DalleRex.PrimeLogComms.CmdHostDigitalInfo.enDigApp.STATUS ||
                    a_objChannel.DigSensor.ApplicationInt == DalleRex.PrimeLogComms.CmdHostDigitalInfo.enDigApp.READING ||
                    a_objChannel.DigSensor.ApplicationInt == DalleRex.PrimeLogComms.CmdHostDigitalInfo.enDigApp.DEBOUNCE)
                    bLogging = true;
            }
            if (!bLogging)
            {
                for (int FuncType = (int)enLogFuncType.FUNC_AVERAGE; FuncType <= (int)enLogFuncType.FUNC_TOTAL; FuncType++)
                {
                    if (a_objChannel.m_objLoggerData[FuncType].MeasurementInterval != 0 || a_objChannel.m_objLoggerData[FuncType].PhantomMeasurementInterval != 0)
                    {
                        if (a_objChannel.m_objLoggerData[FuncType].LoggingMode != enLogFuncMode.LOG_NOTHING ||
                           a_objChannel.m_objLoggerData[FuncType].PhantomLoggingMode != enLogFuncMode.LOG_NOTHING || a_objChannel.Derived((enLogFuncType)FuncType))
                            bLogging = true;
                    }
                }
            }
            return bLogging;
        }

        /// <summary>
        /// Builds and sends the sample rate table for the block starting at a_intChannel.
        /// flowMeterNo and flowMeterNo2 stay -1 when the channel, or the next one, is not a
        /// flowmeter. The name checks below are tried in order and the first match sets nSample;
        /// some groups test both channels and others only the first. When neither channel is a
        /// flowmeter, or no name matches, the table is sent as a new CmdSampleRateTable leaves it.
        /// </summary>
        private enComms SetSampleTable(byte a_bytHWVersion, int a_intChannel)
        {
            CmdSampleRateTable cmdSampleTbl = new CmdSampleRateTable();
            int flowMeterNo = -1;

            // ChannelType is not tested for this channel, so its DigSensor must be non-null or
            // this line throws NullReferenceException.
            if (LoggChannel[a_intChannel].DigSensor.ApplicationInt == CmdHostDigitalInfo.enDigApp.APP_FLOWMETER) //Pulse channel
                flowMeterNo = ((FlowMeter)LoggChannel[a_intChannel].DigSensor.Application).SensorNumber;

            int flowMeterNo2 = -1;

            if (LoggChannel[a_intChannel + 1].ChannelType == enChanType.CHANTYPE_DIGITAL &&
                    LoggChannel[a_intChannel + 1].DigSensor.ApplicationInt == CmdHostDigitalInfo.enDigApp.APP_FLOWMETER) //2nd pulse channel for MVx meter
                flowMeterNo2 = ((FlowMeter)LoggChannel[a_intChannel + 1].DigSensor.Application).SensorNumber;

            if (flowMeterNo != -1 || flowMeterNo2 != -1)
            {
                uint nSample = 0;

                // Names are compared with strings loaded from resourceManager, so a match depends
                // on the resource text for the current UI culture.
                if (PLUtility.Instance.FlowMeterName(flowMeterNo) == resourceManager.GetString("srSchlumbergerHF") || PLUtility.Instance.FlowMeterName(flowMeterNo2) == resourceManager.GetString("srSchlumbergerHF") || PLUtility.Instance.FlowMeterName(flowMeterNo) == resourceManager.GetString("srPR7"))
                    nSample = 256;
                else if (PLUtility.Instance.FlowMeterName(flowMeterNo) == resourceManager.GetString("srKentHRPPU100") || PLUtility.Instance.FlowMeterName(flowMeterNo2) == resourceManager.GetString("srKentHRPPU100"))
                {
                    // For this group, hardware versions 0 and 1 get 256 samples and version 2 or
                    // later gets 128.
                    if (a_bytHWVersion < 2)
                        nSample = 256;
                    else
                        nSample = 128;
                }
                else if (PLUtility.Instance.FlowMeterName(flowMeterNo) == resourceManager.GetString("srPrimeProbe2") || PLUtility.Instance.FlowMeterName(flowMeterNo) == resourceManager.GetString("srPrimeMag"))
                    nSample = 128;
                else if (PLUtility.Instance.FlowMeterName(flowMeterNo) == resourceManager.GetString("srSocamMeineckeOD07"))
                    nSample = 512;

                // Rates fill table slots by size: 128 sets slot 0 only, 256 sets slots 0 and 1,
                // and 512 sets slots 0, 1 and 2. Remaining slots keep their defaults.
                if (nSample != 0)
                {
                    cmdSampleTbl.SampleRate[0] = nSample;
                    if (nSample == 256)
                        cmdSampleTbl.SampleRate[1] = nSample;
                    else if (nSample == 512)
                    {
                        cmdSampleTbl.SampleRate[1] = nSample;
                        cmdSampleTbl.SampleRate[2] = nSample;
                    }
                }
            }
            if (communication.Set(cmdSampleTbl) != RxTx.LoggerResponse.RESPONSE_OK)
            {
                return enComms.COMMS_SETSAMP_ERR;
            }
            if (!UpdateCommsProgress())
            {
                return enComms.COMMS_ABORTED;
            }
            return enComms.COMMS_NO_ERR;
        }

        /// <summary>
        /// Reads the shared cmdMemAllocation and keeps Availablememory() in m_ulMemAvailable for
        /// CalcCyclicVcnt. A failed read returns COMMS_RDMEMALLOC_ERR before the field is assigned,
        /// so the previous figure is kept.
        /// </summary>
        private enComms GetAvailableMemory(int intSlave)
        {
            enComms l_enState = enComms.COMMS_NO_ERR;

            if (communication.Read(cmdMemAllocation) != RxTx.LoggerResponse.RESPONSE_OK)
            {
                return (enComms.COMMS_RDMEMALLOC_ERR);
            }
            m_ulMemAvailable = cmdMemAllocation.Availablememory();
            if (!UpdateCommsProgress())
            {
                l_enState = enComms.COMMS_ABORTED;
            }
            return l_enState;
        }

        /// <summary>
        /// Sends a_ulEventCount in a CmdEventCount. A failure returns COMMS_ALLOCEVENT_ERR and
        /// skips the progress check.
        /// </summary>
        private enComms ReserveEventMemory(int intSlave, uint a_ulEventCount)
        {
            CmdEventCount cmdEventCnt = new CmdEventCount();
            cmdEventCnt.Count = a_ulEventCount;
            if (communication.Set(cmdEventCnt) != RxTx.LoggerResponse.RESPONSE_OK)
            {
                return (enComms.COMMS_ALLOCEVENT_ERR);
            }
            if (!UpdateCommsProgress())
            {
                return (enComms.COMMS_ABORTED);
            }
            return (enComms.COMMS_NO_ERR);
        }

        /// <summary>
        /// Sends each entry of PhoneNumbersToDial as its own CmdPhoneNum, with Index set to its
        /// position in the array. Each character becomes one byte via Convert.ToByte, which throws
        /// OverflowException for characters above code 255. The first failed Set returns
        /// COMMS_SETPHONENUM_ERR, and later entries are not sent. No progress step is taken, and an
        /// empty array sends nothing and returns COMMS_NO_ERR.
        /// </summary>
        private enComms SetPhoneNumbers()
        {
            for (int i = 0; i < PhoneNumbersToDial.Length; i++)
            {
                string phoneSeg = PhoneNumbersToDial[i];
                byte[] btPhoneSeg = new byte[PhoneNumbersToDial[i].Length];
                for (int j = 0; j < PhoneNumbersToDial[i].Length; j++)
                {
                    btPhoneSeg[j] = Convert.ToByte(phoneSeg[j]);
                }
                CmdPhoneNum cmdPhoneNum = new CmdPhoneNum(btPhoneSeg);
                cmdPhoneNum.Index = i;
                if (communication.Set(cmdPhoneNum) != RxTx.LoggerResponse.RESPONSE_OK)
                {
                    return (enComms.COMMS_SETPHONENUM_ERR);
                }
            }
            return (enComms.COMMS_NO_ERR);
        }

        /// <summary>
        /// Programs the logging functions for slave intSlave in three stages. First every CVR from
        /// 1 to 17 except 15 is stopped. Then CheckPhantomFuncs adds phantom averages. Finally,
        /// each loggable channel in the slave's block has its function types set. The first failure
        /// in any stage returns at once, and nothing after it is sent.
        /// </summary>
        private enComms SetLoggingFuncs(int intSlave)
        {
            // GetLoggingFuncSetParams fills up to six parameter sets for one function type. Slot 0
            // also serves as the object passed with every stop command.
            DataLogging[] cmdLogSetupParams = new DataLogging[6];
            enComms l_enState = enComms.COMMS_NO_ERR;

            for (int i = 0; i < cmdLogSetupParams.Length; i++)
            {
                cmdLogSetupParams[i] = new DataLogging();
            }

            for (int CVR = 1; CVR < 18; CVR++)
            {
                if (CVR != 15)
                {
                    if ((l_enState = StopLoggingFunc(CVR, ref cmdLogSetupParams[0])) != enComms.COMMS_NO_ERR)
                    {
                        return (l_enState);
                    }
                }
            }

            // Phantom averages are added after all CVRs are stopped and before any function is
            // programmed.
            CheckPhantomFuncs();

            // Only the first three channels of the slave are set up, up to CHANNEL_ANA1. Index
            // intSlave * 3 + intChannel picks the slave's block.
            for (int intChannel = 0; intChannel <= (int)enChanNum.CHANNEL_ANA1; intChannel++)
            {
                if (CanLog(LoggChannel[(intSlave * 3) + intChannel]))
                {
                    for (int FuncType = (int)enLogFuncType.FUNC_AVERAGE; FuncType <= (int)enLogFuncType.FUNC_TOTAL; FuncType++)
                    {
                        LoggerData l_objLogData = LoggChannel[(intSlave * 3) + intChannel].m_objLoggerData[FuncType];
                        // Only a start time already in the past is moved; a future start is sent
                        // as set.
                        if (l_objLogData.Start < m_objJulianConversion.GetCurrentJulianTime())
                        {
                            if (l_objLogData.MeasurementInterval > 0 || l_objLogData.PhantomMeasurementInterval > 0)
                            {
                                // Start time needs to be on a measurement interval boundary
                                uint startTm = m_objJulianConversion.GetCurrentJulianTime();
                                Int64 lngIntervalSecs = (l_objLogData.MeasurementInterval > 0) ? PLUtility.Instance.IndexToMeasInt(l_objLogData.MeasurementInterval) :
                                                                    PLUtility.Instance.IndexToMeasInt(l_objLogData.PhantomMeasurementInterval);
                                // Rounds up to the next multiple of the interval, and a start
                                // already on a boundary still moves a full interval on. For
                                // example, with startTm 1000 and lngIntervalSecs 300, this gives 1000 +
                                // 300 - 100 = 1200.
                                l_objLogData.Start = (uint)(startTm + lngIntervalSecs - (startTm % lngIntervalSecs));
                            }
                        }

                        // GetLoggingFuncSetParams fills cmdLogSetupParams and returns how many of
                        // its entries to send for this function type. Entries beyond that count
                        // still hold earlier contents and are not sent.
                        int NumFuncsToSet = LoggChannel
                                    [intSlave * 3 + intChannel].GetLoggingFuncSetParams
                                    (FuncType, cmdLogSetupParams);

                        // Set the function, may need to set up several CVRs for this function type
                        for (int i = 0; i < NumFuncsToSet; i++)
                        {
                            // The cyclic value count is worked out just before each Set, so it
                            // uses the m_ulMemAvailable current at that moment.
                            CalcCyclicVcnt(intSlave, cmdLogSetupParams[i]);
                            if (communication.Set(cmdLogSetupParams[i]) != RxTx.LoggerResponse.RESPONSE_OK)
                            {
                                // The error code depends on the channel's logging mode for this
                                // function type, not on which entry failed.
                                if (l_objLogData.LoggingMode == enLogFuncMode.LOG_STARTSTOP)
                                {
                                    return (enComms.COMMS_STARTSTOP_ERR);
                                }
                                else
                                {
                                    return (enComms.COMMS_SETLOGFUNC_ERR);
                                }
                            }
                            if (!UpdateCommsProgress())
                            {
                                return (enComms.COMMS_ABORTED);
                            }
                        }
                    }
                }
            }
            return (enComms.COMMS_NO_ERR);
        }

        /// <summary>
        /// Sends a stop command for one CVR. Stop builds it from the CVR number and
        /// communication.CommandAdd, and Set sends it together with the parameter object. A failure
        /// gives COMMS_SETLOGFUNC_ERR; success is followed by a progress check.
        /// </summary>
        private enComms StopLoggingFunc(int a_intCvr, ref DataLogging a_objLoggingFuncParams)
        {
            if (communication.Set(a_objLoggingFuncParams, a_objLoggingFuncParams.Stop((byte)a_intCvr, communication.CommandAdd))
                    != RxTx.LoggerResponse.RESPONSE_OK)
            {
                return (enComms.COMMS_SETLOGFUNC_ERR);
            }
            if (!UpdateCommsProgress())
            {
                return (enComms.COMMS_ABORTED);
            }
            return (enComms.COMMS_NO_ERR);
        }

        /// <summary>
        /// Sizes the value count of a cyclic function so that cyclic functions share
        /// m_ulMemAvailable in proportion to their daily data use. bytesPerValue maps
        /// CVRToDataSize's index 0, 1 or 2 to 1, 2 or 4 bytes per value.
        /// </summary>
        private void CalcCyclicVcnt(int a_intSlave, DataLogging a_objLoggingFuncParams)
        {
            uint cycInMemory = 0;
            int[] bytesPerValue = { 1, 2, 4 };

            // Only cyclic functions get a value count sized from memory.
            // All other functions keep the count they already have.
            if ((a_objLoggingFuncParams.LogParam & 3) == (int)enLogFuncMode.LOG_CYCLIC)
            {
                int nDataSizeIndex = PLUtility.Instance.CVRToDataSize(a_objLoggingFuncParams.CVR);
                // Number of bytes this function logs in a 24 hr period
                cycInMemory = Convert.ToUInt32((86400 * bytesPerValue[nDataSizeIndex]) / PLUtility.Instance.IndexToMeasInt(a_objLoggingFuncParams.MeasureInt));
                // Share of the available memory for this function, in proportion to its daily use
                cycInMemory = Convert.ToUInt32((float)m_ulMemAvailable * cycInMemory / NumCyclicBytesPerDay[a_intSlave]);
                // Round down to whole 2044 byte data blocks, with at least one block
                cycInMemory -= (cycInMemory % 2044);
                // Example: 2 bytes per value at a 60 s interval gives 2880 bytes per day. With
                // 100000 bytes available and 5760 cyclic bytes per day for the slave, the share is
                // 50000. That rounds down to 49056 (24 blocks), giving a ValueCount of 24528.
                if (cycInMemory < 2044)
                {
                    cycInMemory = 2044;
                }
                a_objLoggingFuncParams.ValueCount = cycInMemory / Convert.ToUInt32(bytesPerValue[nDataSizeIndex]);
            }
        }

        /// <summary>
        /// Runs over all this.Channels channels, not just one slave's block. It changes only the
        /// phantom interval and mode of the FUNC_AVERAGE entry.
        /// </summary>
        private void CheckPhantomFuncs()
        {
            for (int i = 0; i < this.Channels; i++)
            {
                Channel objChannel = LoggChannel[i];
                for (int FuncType = (int)enLogFuncType.FUNC_MINIMUM; FuncType <= (int)enLogFuncType.FUNC_TOTAL; FuncType++)
                {
                    LoggerData lobjMinMaxData = objChannel.m_objLoggerData[FuncType];
                    // A derived min/max or total function needs an average to derive from. When the channel
                    // has neither a real nor a phantom average, a cyclic phantom average is added.
                    if (objChannel.Derived((enLogFuncType)FuncType) &&
                        objChannel.m_objLoggerData[(int)enLogFuncType.FUNC_AVERAGE].MeasurementInterval == 0 &&
                        objChannel.m_objLoggerData[(int)enLogFuncType.FUNC_AVERAGE].PhantomMeasurementInterval == 0)
                    {
                        LoggerData lobjMinMaxAverageData = objChannel.m_objLoggerData[(int)enLogFuncType.FUNC_AVERAGE];
                        int intMinMaxIntervalSecs = Convert.ToInt32(PLUtility.Instance.IndexToMeasInt(lobjMinMaxData.MeasurementInterval));
                        // Interval for this log set to 1/100 of interval for min/max
                        lobjMinMaxAverageData.PhantomMeasurementInterval = PLUtility.Instance.ApproxMeasIntToIndex(intMinMaxIntervalSecs / 100);

                        // The min/max interval in seconds is divided by 100 with integer division,
                        // so an interval under 100 s asks for 0 s; a 900 s interval asks
                        // ApproxMeasIntToIndex for 9 s. A resulting index of 0 falls back to index
                        // 5.
                        if (lobjMinMaxAverageData.PhantomMeasurementInterval == 0)
                            lobjMinMaxAverageData.PhantomMeasurementInterval = 5;
                        lobjMinMaxAverageData.PhantomLoggingMode = enLogFuncMode.LOG_CYCLIC;
                    }
                }
            }
        }

        /// <summary>
        /// Calibrates an analogue channel's zero, handing the two chlorine sensor types to AutoCal1
        /// and AutoCal2 instead. For other sensors, the averaged raw zero for slave a_intChannel /
        /// 3 is read (channel 5 gives slave 1). It is stored as the sensor Offset, converted
        /// through CalValue on cvr3 and then into the user's units, and shown in a message box. A
        /// failed ReadAutoZero returns its error and leaves Offset unchanged.
        /// </summary>
        private enComms AutoZero(int a_intChannel)
        {
            int nAverageZero = 0;
            double dCalValue = 0.0;

            DalleRex.CommonData.LoggingFunctionEnum logFunc = LoggingFunctionEnum.None;
            DataUnitsType dut = new DataUnitsType();

            Channel objChannel = LoggChannel[a_intChannel];
            enComms l_enState = enComms.COMMS_NO_ERR;

            if (objChannel.AnaSensor.SensorIndex == (int)enAnaSens.PRIMECENSE_CHLR1)
            {
                return AutoCal1(ref objChannel);
            }
            if (objChannel.AnaSensor.SensorIndex == (int)enAnaSens.PRIMECENSE_CHLR2)
            {
                return AutoCal2(ref objChannel);
            }

            // GetUserUnits fills logFunc and dut, which give the base units and the target units
            // for the display conversion below.
            objChannel.GetUserUnits(ref logFunc, ref dut);
            if ((l_enState = ReadAutoZero(a_intChannel / 3, ref nAverageZero)) != enComms.COMMS_NO_ERR)
            {
                return (l_enState);
            }

            objChannel.AnaSensor.Sensor.Offset = nAverageZero;
            dCalValue = objChannel.CalValue(nAverageZero, false, false, eCVRNumber.cvr3);

            // Convert its value for display

            dCalValue = DataUnitsType.ConvertUnits(dCalValue, DataUnitsType.GetPrimeLogBaseUnits(logFunc), dut);

            // Any channel other than CHANNEL_ANA1 gets the second analogue label.
            String str = a_intChannel == (int)enChanNum.CHANNEL_ANA1 ? resourceManager.GetString("srAnalogue1") : resourceManager.GetString("srAnalogue2");
            ModelessMessageBox.Show(String.Format("{0} {1} {2} {3:F2}", str, resourceManager.GetString("srAutoZeroSuccessful"), (float)dCalValue, dut.ShortDescription),
                                            resourceManager.GetString("srAutoZeroSetting"), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning, System.Windows.Forms.MessageBoxDefaultButton.Button1);
            return (l_enState);
        }

        /// <summary>
        /// One-point chlorine calibration. The user enters the current chlorine value, a live
        /// reading is taken, and offset and span are fitted through that point using the preset
        /// m_dblChlorineGain. The scale is set to 0–2 before the reading is converted, and the
        /// computed minimum, offset and full scale replace it afterwards. If ReadAutoZero fails,
        /// the method returns with the 0–2 scale left in place.
        /// </summary>
        private enComms AutoCal1(ref Channel a_objChannel)
        {
            enComms l_enState = enComms.COMMS_NO_ERR;
            DoubleValue objDoubleValue = new DoubleValue();
            int nAverageZero = 0;

            ((VoltageSensor)a_objChannel.AnaSensor.Sensor).MinScale = 0;
            ((VoltageSensor)a_objChannel.AnaSensor.Sensor).FullScale = 2;
            objDoubleValue.Text = resourceManager.GetString("srChlorineCalibration");
            objDoubleValue.Prompt = resourceManager.GetString("srEntercurrentchlorinevalue");
            objDoubleValue.ShowDialog();
            double dblCurValue = objDoubleValue.Value;

            if ((l_enState = ReadAutoZero(a_objChannel.ChannelNum / 3, ref nAverageZero)) != enComms.COMMS_NO_ERR)
            {
                return (l_enState);
            }

            double dblAverageZero = a_objChannel.CalValue(nAverageZero, false, false, eCVRNumber.cvr3);

            double dblGain = m_dblChlorineGain;
            // The offset is the reading minus gain times the entered value; for example, gain 0.1,
            // reading 0.5 and an entered 2 give 0.3.
            double dblOffsetValue = (dblAverageZero) - ((dblGain) * dblCurValue);
            // When that offset falls below m_dblChlorineDefaultOffsetV, the gain is refitted so
            // the line still passes through the measured point. The offset then becomes gain ×
            // m_dblChlorineDefaultOffsetMgL, since reading = gain × (value + default offset)
            // satisfies both.
            if (dblOffsetValue < m_dblChlorineDefaultOffsetV)
            {
                dblGain = (dblAverageZero) / (dblCurValue + m_dblChlorineDefaultOffsetMgL);
                dblOffsetValue = dblGain * m_dblChlorineDefaultOffsetMgL;
            }
            // Full scale is the chlorine value at which the output reaches m_dblChlorineSpanV.
            // With a span voltage of 2, offset 0.3 and gain 0.1, it is 17.
            double dblSpanValue = (m_dblChlorineSpanV - dblOffsetValue) / dblGain;
            double dblMinValue = 0;

            ((VoltageSensor)a_objChannel.AnaSensor.Sensor).MinScale = (float)dblMinValue;
            ((VoltageSensor)a_objChannel.AnaSensor.Sensor).Offset = (float)dblOffsetValue;
            ((VoltageSensor)a_objChannel.AnaSensor.Sensor).FullScale = (float)dblSpanValue;

            String str = a_objChannel.ChannelNum == (int)enChanNum.CHANNEL_ANA1 ? resourceManager.GetString("srAnalogue1") : resourceManager.GetString("srAnalogue2");
            ModelessMessageBox.Show(String.Format("{0} {1} {2:F2}, {3} {4:F2}, {5} {6:F2}", str, resourceManager.GetString("srChlorineCalibrationSuccessful"), (float)dblMinValue, resourceManager.GetString("srFullScale"), (float)dblSpanValue, resourceManager.GetString("srOffset"), (float)dblOffsetValue),
                                           resourceManager.GetString("srChlorineCalibration"), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning, System.Windows.Forms.MessageBoxDefaultButton.Button1);

            return l_enState;
        }

        /// <summary>
        /// Two-point chlorine calibration. The user enters two chlorine values, each followed by a
        /// fresh reading, and a straight line is fitted through both points. The result is applied
        /// only when the offset is not negative and the gain is positive; otherwise
        /// COMMS_AUTOZERO_ERR is returned and the 0–2 scale set at the start stays. A failed
        /// ReadAutoZero after either prompt returns its error the same way.
        /// </summary>
        private enComms AutoCal2(ref Channel a_objChannel)
        {
            enComms l_enState = enComms.COMMS_NO_ERR;
            DoubleValue objDoubleValue = new DoubleValue();

            ((VoltageSensor)a_objChannel.AnaSensor.Sensor).MinScale = 0;
            ((VoltageSensor)a_objChannel.AnaSensor.Sensor).FullScale = 2;
            objDoubleValue.Text = resourceManager.GetString("srChlorineCalibration");
            objDoubleValue.Prompt = resourceManager.GetString("srEntercurrentchlorinevalue");
            objDoubleValue.ShowDialog();
            double dblFirstValue = objDoubleValue.Value;

            int nAverageZero = 0;
            if ((l_enState = ReadAutoZero(a_objChannel.ChannelNum / 3, ref nAverageZero)) != enComms.COMMS_NO_ERR)
            {
                return (l_enState);
            }
            double dblFirstReading = a_objChannel.CalValue(nAverageZero, false, false, eCVRNumber.cvr3);

            objDoubleValue.Prompt = resourceManager.GetString("srEnterSecondchlorinevalue");
            objDoubleValue.ShowDialog();
            double dblSecondValue = objDoubleValue.Value;

            if ((l_enState = ReadAutoZero(a_objChannel.ChannelNum / 3, ref nAverageZero)) != enComms.COMMS_NO_ERR)
            {
                return (l_enState);
            }
            double dblSecondReading = a_objChannel.CalValue(nAverageZero, false, false, eCVRNumber.cvr3);

            // Example: entered values 1 and 3 with readings 0.4 and 0.8 give a gain of 0.2 and an
            // offset of 0.4 - 0.2 = 0.2.
            double dblGain = (dblSecondReading - dblFirstReading) / (dblSecondValue - dblFirstValue);
            double dblOffsetValue = (dblFirstReading) - ((dblGain) * dblFirstValue);

            if (dblOffsetValue >= 0 && dblGain > 0)
            {
                // Full scale is the chlorine value where the fitted line reaches 2; with the
                // example above it is (2 - 0.2) / 0.2 = 9.
                double dblSpanValue = (2 - dblOffsetValue) / dblGain;
                double dblMinValue = 0;

                ((VoltageSensor)a_objChannel.AnaSensor.Sensor).MinScale = (float)dblMinValue;
                ((VoltageSensor)a_objChannel.AnaSensor.Sensor).Offset = (float)dblOffsetValue;
                ((VoltageSensor)a_objChannel.AnaSensor.Sensor).FullScale = (float)dblSpanValue;

                String str = a_objChannel.ChannelNum == (int)enChanNum.CHANNEL_ANA1 ? resourceManager.GetString("srAnalogue1") : resourceManager.GetString("srAnalogue2");
                ModelessMessageBox.Show(String.Format("{0} {1} {2:F2} {3} {4:F2} {5} {6:F2}", str, resourceManager.GetString("srChlorineCalibrationSuccessful"), (float)dblMinValue, resourceManager.GetString("srOffset"), (float)dblOffsetValue, resourceManager.GetString("srFullScale"), (float)dblSpanValue),
                                                resourceManager.GetString("srChlorineCalibration"), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning, System.Windows.Forms.MessageBoxDefaultButton.Button1);
            }
            else
            {
                l_enState = enComms.COMMS_AUTOZERO_ERR;
            }

            return (l_enState);
        }


        #endregion

    }
}
