using System;
using System.Collections;
using System.Drawing;
using System.Text;
using System.Resources;
using System.Windows.Forms;

using Valmebex.SerialComms;

using DalleRex.CommonLib;
using DalleRex.PrimeLogComms;
using DalleRex.CommonData;


namespace DalleRex.PrimeLogControl
{
    public partial class Logger
    {
        /// <summary>
        /// Used to read the flow total for a selected channel assuming it has a flowmeter attached.
        /// </summary>
        /// <param name="a_objChannel">The channel for which we want to read the flow total</param>
        /// <returns></returns>
        private enComms ReadFlowTotal(Channel a_objChannel)
        {
            // See if channel is a digital channel with a flow meter connected
            if ((a_objChannel.ChannelType == enChanType.CHANTYPE_DIGITAL) && (a_objChannel.DigSensor.ApplicationInt == CmdHostDigitalInfo.enDigApp.APP_FLOWMETER))
            {
                CmdCVR CommandCVR = new CmdCVR();
                byte[] CVRList = new byte[1];

                //Get the channel number
                enChanNum ChanNum = enChanNum.CHANNEL_DIG1A;
                // Channel numbers above 2 are folded down by 3, so the second slave's channels
                // reuse the first slave's CVR numbering. For example, channel 4 maps to 1.
                if (a_objChannel.ChannelNum > (int)enChanNum.CHANNEL_ANA1)
                    ChanNum = (enChanNum)a_objChannel.ChannelNum - 3;
                else
                    ChanNum = (enChanNum)a_objChannel.ChannelNum;

                CVRList[0] = (byte)PLUtility.Instance.ChannelToCVR(ChanNum, enLogFuncType.FUNC_TOTAL);
                CommandCVR.Init(CVRList);
                if (communication.Read(CommandCVR) != RxTx.LoggerResponse.RESPONSE_OK)
                    return enComms.COMMS_RDCVR_ERR;

                if (!UpdateCommsProgress())
                    return enComms.COMMS_ABORTED;

                // Convert the value and store it
                uint ulRawValue = (uint)(CommandCVR.Data[0] + (CommandCVR.Data[1] << 8) + (CommandCVR.Data[2] << 16) + (CommandCVR.Data[3] << 24));
                double FlowTotalIndex = 0;
                // When the register holds 0x82828282, no calibration is done and the stored flow
                // total stays at 0.
                if (ulRawValue != BatteryLevel.LOGGER_NO_VALUE)
                    FlowTotalIndex = a_objChannel.CalValue(ulRawValue, false, false, (eCVRNumber)CVRList[0]);

                ((FlowMeter)a_objChannel.DigSensor.Application).FlowTotalIndex = FlowTotalIndex;
            }
            return enComms.COMMS_NO_ERR;
        }

        /// <summary>
        /// Calculates the file start position in the cyclic memory area, based on the start position address.
        /// </summary>
        /// <remarks>
        /// There are cases where the file will start from the beginning or the end of memory area.
        /// </remarks>
        /// <param name="a_objCmdLogReadFunc">The logging function to calculate the position from</param>
        /// <param name="a_objReadData">The object to contain the results of the calculation</param>
        /// <param name="a_untStart">The start julian date</param>
        /// <param name="a_untStop">The stop julian date</param>
        private void CalcStartPos(
            DataLogging a_objCmdLogReadFunc,		// I - logging function
            CmdReadLogData a_objReadData,			// O - read data
            uint a_untStart,						// I - start julian date
            uint a_untStop						    // I - stop julian date
            )
        {
            uint StopJDay;
            uint MeasIntervalSecs;
            uint NumValsBack;
            uint ValuesHeld;

            bool bCalcValsToRead = false;

            // With no dates the whole file is read, and with only a stop date the read begins at
            // the next position. Otherwise quick start mode reads from the oldest values, and the
            // remaining case works out the start position from the dates, up to now when only a
            // start date is given.
            if ((a_untStart == 0) && (a_untStop == 0))
            {
                //Read the whole file from start to finish
                a_objReadData.StartPos = a_objCmdLogReadFunc.OldestPos;
            }
            else if ((a_untStart == 0) && (a_untStop != 0))
            {
                //Read from the start and stop at the current position
                a_objReadData.StartPos = a_objCmdLogReadFunc.NextPos;
            }
            else if (Convert.ToBoolean(a_objCmdLogReadFunc.LogParam & (byte)enLogFuncMode.LOG_MODE_QUICK_START))
            {
                //Get from oldest values
                a_objReadData.StartPos = a_objCmdLogReadFunc.OldestPos;
            }
            else
            {
                if (a_untStop == 0)
                {
                    // Need to convert the logger time to standard date time format
                    StopJDay = (uint)m_objJulianConversion.LoggerTimeToJulian(a_objCmdLogReadFunc.CurDateTime);	//Now
                }
                else
                {
                    StopJDay = a_untStop;
                }

                MeasIntervalSecs = (uint)PLUtility.Instance.IndexToMeasInt(a_objCmdLogReadFunc.MeasureInt);

                //If the measurement interval is 0, we want to avoid a divison by 0
                if (MeasIntervalSecs == 0)
                {
                    a_objReadData.ValuesToRead = 0;
                    NumValsBack = 0;
                }
                else //Calc the number of VCNT we require back from end of file pointer
                {
                    // This is an inclusive count of intervals between start and stop. For example,
                    // stop minus start of 3600 with a 900 interval gives 3600 / 900 + 1 = 5
                    // values. Start must not be after stop, or the unsigned subtraction wraps.
                    a_objReadData.ValuesToRead = (StopJDay - a_untStart) / MeasIntervalSecs + 1;
                    // This counts back from the logger's own current time, not from the stop date,
                    // so the read position lines up with CurPos.
                    NumValsBack = ((uint)m_objJulianConversion.LoggerTimeToJulian(a_objCmdLogReadFunc.CurDateTime) - a_untStart) / MeasIntervalSecs + 1;
                }

                if (a_objCmdLogReadFunc.CurPos >= a_objCmdLogReadFunc.OldestPos)
                {
                    ValuesHeld = a_objCmdLogReadFunc.CurPos - a_objCmdLogReadFunc.OldestPos;
                }
                else
                {
                    // This is the wrapped case of the cyclic area. For example, CurPos 100,
                    // OldestPos 900 and ValueCount 1000 give 100 - 900 + 1000 = 200 values held.
                    // The unsigned arithmetic wraps in the middle but ends up correct.
                    ValuesHeld = a_objCmdLogReadFunc.CurPos - a_objCmdLogReadFunc.OldestPos + a_objCmdLogReadFunc.ValueCount;
                }

                // The area cannot go back further than the values it actually holds, so the count
                // is clamped to what is stored.
                if (NumValsBack > ValuesHeld)
                {
                    NumValsBack = ValuesHeld;
                }

                /*****************************************************
                 * Calculate our start position (Cyclic memory area) *
                 * StartPos is in values (int's, short's etc.)        *
                 *****************************************************/
                if (NumValsBack > a_objCmdLogReadFunc.CurPos)
                {
                    // Going back past position 0 wraps to the end of the area. For example, CurPos
                    // 50, ValueCount 1000 and 120 values back give a start of 930.
                    a_objReadData.StartPos = a_objCmdLogReadFunc.CurPos + a_objCmdLogReadFunc.ValueCount - NumValsBack;
                }
                else
                {
                    a_objReadData.StartPos = a_objCmdLogReadFunc.CurPos - NumValsBack;
                }

                //The start and stop dates both contain values so already have enough to do this calculation
                bCalcValsToRead = true;
            }
            // With both dates set, the count derived from the dates is kept unless memory holds
            // fewer values.
            CalcValuesToRead(a_objCmdLogReadFunc, a_objReadData, bCalcValsToRead);
        }

        /// <summary>
        /// Calculates the number of values to read
        /// </summary>
        /// <param name="a_objLogFunc">The logging function to use for the calculation</param>
        /// <param name="a_objReadData">The results of the calculation</param>
        /// <param name="a_blnCheckValues">Boolean indicating if we should check the number of values to read</param>
        private void CalcValuesToRead(
            DataLogging a_objLogFunc,				// I - logging function
            CmdReadLogData a_objReadData,			// IO - read data
            bool a_blnCheckValues
            )
        {
            uint ValsToRead;
            uint intervalRead;
            uint CurPos = a_objLogFunc.CurPos;
            uint StartPos = a_objReadData.StartPos;
            uint ValueCount = a_objLogFunc.ValueCount;
            uint MeasurementInterval = System.Convert.ToUInt32(PLUtility.Instance.IndexToMeasInt(a_objLogFunc.MeasureInt));


            if ((a_objLogFunc.LogParam & (byte)enLogFuncMode.LOG_MODE_MASK) == (byte)enLogFuncMode.LOG_MODE_DAYLIGHT_SAVE)
            {
                // Daylight saving has changed, make sure that we read another reading past
                // the daylight savings change so that this change is recorded
                // If logging interval is less than a minute then just add 2 minutes to CurPos
                // otherwise add on 2 logging intervals

                if (MeasurementInterval < 60)
                {
                    // For intervals under a minute, this reads far enough past CurPos to cover one
                    // minute plus one more value. For example, a 15 s interval gives CurPos + 5.
                    // MeasurementInterval must be non-zero here.
                    intervalRead = CurPos + (60 / MeasurementInterval) + 1;
                }
                else
                {
                    intervalRead = CurPos + 2;
                }

                // Just make sure intervalRead has not wrapped around
                if (intervalRead >= ValueCount)
                {
                    // A single subtraction is enough only while the overshoot is less than
                    // ValueCount.
                    intervalRead = intervalRead - ValueCount;
                }

                // Now need to make sure that the values returned is the correct one when StartPos and CurPos overlap
                // There are two cases to consider StartPos >(greater than)Curpos  or StartPos <(less than)Curpos

                if (StartPos > CurPos)
                {
                    // This means tha we have overlapped if intervalRead > than StartPos or intervalRead < CurPos
                    // In either of these cases we need to update StartPos
                    if ((intervalRead > StartPos) || (intervalRead < CurPos))
                    {
                        StartPos = intervalRead;
                    }
                }
                else
                {
                    // This means that we have overlapped if intervalRead > than StartPos and intervalRead < CurPos
                    // In this case we need to update StartPos
                    if ((intervalRead > StartPos) && (intervalRead < CurPos))
                    {
                        StartPos = intervalRead;
                    }
                }
            }

            if (CurPos >= StartPos)
            {
                // When StartPos equals CurPos this gives 0 values. It is not a full area.
                ValsToRead = CurPos - StartPos;
            }
            else
            {
                // For example, ValueCount 1000, CurPos 10 and StartPos 990 give 20 values.
                ValsToRead = ValueCount + CurPos - StartPos;
            }

            a_objReadData.StartPos = StartPos;

            // With both dates given, the date-derived count only ever shrinks to what memory
            // holds. Otherwise the memory count is used as is.
            if (a_blnCheckValues)
            {
                if (ValsToRead < a_objReadData.ValuesToRead)
                {
                    a_objReadData.ValuesToRead = ValsToRead;
                }
            }
            else
            {
                a_objReadData.ValuesToRead = ValsToRead;
            }
        }

        /// <summary>
        /// Returns the part of LogParam that contains the field representing the size for the logging data
        /// </summary>
        /// <param name="LogParam">The LogParam that contains the information we want to filter</param>
        /// <returns></returns>
        private byte GetDataSize(
            byte LogParam				// I - LogParam
            )
        {
            // The size field sits in the bits above bit 4. It is masked first so the shift leaves
            // only the field value.
            LogParam = (byte)(LogParam & (byte)enLogFuncMode.LOG_MODE_DATA_SIZE_MASK);
            LogParam = (byte)(LogParam >> 5);
            return LogParam;
        }

        /// <summary>
        /// Save the logged data in memory or to the logger log file
        /// </summary>
        /// <param name="a_objChannel">The logger channel from which we are reading</param>
        /// <param name="a_objReadLogFunction">Object representing the logging function being read from</param>
        /// <param name="a_intFuncType">The function number we are reading</param>
        /// <param name="a_objData">Object containing the log data that has been read</param>
        private void SaveLoggedData(
            Channel a_objChannel,					// I - channel parameters and data area
            DataLogging a_objReadLogFunction,		// I - cmd object with read logging function
            int a_intFuncType,						// I - logging function type
            TempData a_objData						// I - log data read from logger
            )
        {
            // Transducer data has to be raised before conversion, because ConvertToUnits produces
            // derived units.
            SaveDataBeforeDeriving(a_objChannel, a_intFuncType, a_objData);

            int Interval = a_objReadLogFunction.MeasureInt;
            double[] dblTo = new double[a_objData.Readings];
            short[] shtTimeTo = new short[a_objData.Readings];

            // Convert the logged data to the required units
            if (ConvertToUnits(a_objChannel, a_intFuncType, a_objData.Data, a_objData.Size, ref dblTo, ref shtTimeTo, a_objData.Readings))
            {
                a_objChannel.m_objLoggerData[a_intFuncType].AppendData(
                        ref dblTo, shtTimeTo,
                        Convert.ToUInt32(m_objJulianConversion.LoggerTimeToJulian(a_objData.Start)),
                        Interval, Convert.ToUInt32(a_objData.Readings));
            }
            else
            {
                a_objChannel.m_objLoggerData[a_intFuncType].AppendData(
                        ref dblTo,
                        Convert.ToUInt32(m_objJulianConversion.LoggerTimeToJulian(a_objData.Start)),
                        Interval, Convert.ToUInt32(a_objData.Readings));
            }
        }


        /// <summary>
        /// Save data for the analogue channels 5 and 2 before any derivations have occurred
        /// PL2s can have transducers connected. This data has to be saved before any derivation
        /// of the data occurs
        /// </summary>
        /// <param name="a_objChannel">The logger channel from which we are reading</param>
        /// <param name="FuncType">The function number we are reading</param>
        /// <param name="a_objData">Object containing the log data that has been read</param>
        private void SaveDataBeforeDeriving(Channel a_objChannel, int FuncType, TempData a_objData)
        {
            // Only channel 5 and 2 need to be checked to see if they are PL2 channels
            // and have a transducer connected
            if ((a_objChannel.ChannelNum == (int)enChanNum.CHANNEL_ANA1) || (a_objChannel.ChannelNum == (int)enChanNum.CHANNEL_ANA2))
            {
                // Only pressure channels have transducers connected
                if ((a_objChannel.AnaSensor.Sensor.enType == enAnaSensType.SENSTYPE_TRANSDUCER) && (a_objChannel.MeasType == LoggingFunctionEnum.PressureType))
                {
                    JulianConversion objConvert = new JulianConversion();
                    LoggingFunction Result = new LoggingFunction();
                    Result.SiteName = this.SiteName;

                    Result.DataInterval = TimeSpan.FromSeconds(PLUtility.Instance.IndexToMeasInt(a_objChannel.m_objLoggerData[FuncType].MeasurementInterval));
                    if (PLUtility.Instance.SensorIndexToAppGroup(a_objChannel.AnaSensor.SensorIndex) == sAppGroup.enAppGroup.APP_GROUP_FLOW)
                    {
                        Result.Type = (LoggingFunctionType)LoggingFunctionEnum.FlowRateType;
                        Result.DataUnits = new DataUnitsType(DataUnitsEnum.UnitsLitersPerSec);
                    }
                    else
                    {
                        Result.Type = (LoggingFunctionType)LoggingFunctionEnum.WaterDepthType;
                        Result.DataUnits = new DataUnitsType(DataUnitsEnum.UnitsMetres);
                    }

                    Result.ReadingsType = (ReadingsType)FuncType;
                    // The name ends in 2 for CHANNEL_ANA2 and in 1 for CHANNEL_ANA1.
                    Result.Name = String.Format("{0} {1}", Result.Type.ToString(), a_objChannel.ChannelNum == (int)enChanNum.CHANNEL_ANA2 ? 2 : 1);

                    ArrayList values = new ArrayList();

                    for (int y = 0; y < a_objData.Data.Count; y++)
                    {

                        int intRawVal = Convert.ToInt32(a_objData.Data[y]);
                        double value = a_objChannel.CalPressureValue(intRawVal, true, true);
                        // The logger's no-value marker is swapped for the library's NO_VALUE so
                        // that consumers see a single marker.
                        if (value == FLOAT_NO_VALUE)
                            value = LoggingFunction.NO_VALUE;

                        values.Add(value);
                    }

                    Int64 jDay = objConvert.LoggerTimeToJulian(a_objData.Start);
                    DateTime date = objConvert.JulianToDateTime(jDay);

                    Result.AddLoggedDataBlock(date, values, (DataUnitsEnum)Result.DataUnits);
                    if (DataRead != null)
                        DataRead(this, Result);
                }
            }
        }

        /// <summary>
        /// Convert all the reading to logged units. The values are currently normalised adcounts
        /// </summary>
        /// <param name="a_objChannel">The channel form which the log data is being read</param>
        /// <param name="a_intFuncType">The logging function type</param>
        /// <param name="a_lstFrom">The ArrayList containing the raw logged values</param>
        /// <param name="a_intSize">The size of the data to read e.g. byte, short, float</param>
        /// <param name="a_dblTo">Array of doubles to contain the converted log data</param>
        /// <param name="a_shtTimeTo">Array of shorts to contain the time data</param>
        /// <param name="a_intNValues">The number of values to convert</param>
        /// <returns></returns>
        private bool ConvertToUnits(
            Channel a_objChannel,		// I - channel number etc
            int a_intFuncType,			// I - logging function type
            ArrayList a_lstFrom,	    // I - buffer containing values to convert to units
            int a_intSize,				// I - size of values (bytes)
            ref double[] a_dblTo,			// O - buffer to contain results
            ref short[] a_shtTimeTo,		// O - array for shorts
            int a_intNValues			// I - no of values to convert
            )
        {
            int h;
            int j = 0;
            double dblCalVal = 0.0;
            bool blnTimeData = false;

            int CVR = a_objChannel.GetLoggingFuncCVR(a_intFuncType);
            for (h = 0; h < a_intNValues; h++)
            {
                // One entry of a_lstFrom is taken per value, whatever a_intSize is.
                uint ulRaw = Convert.ToUInt32(a_lstFrom[j++]);
                dblCalVal = CalibrateValue(ref blnTimeData, a_intSize, a_objChannel, h, CVR, ulRaw, a_intFuncType, ref a_shtTimeTo);

                // No-value, over-range and under-range results are all stored as NO_VALUE, so
                // range information is not passed on.
                if ((dblCalVal == FLOAT_NO_VALUE) || (dblCalVal == FLOAT_OVER_RANGE) || (dblCalVal == FLOAT_UNDER_RANGE))
                    a_dblTo[h] = LoggingFunction.NO_VALUE;
                else
                    a_dblTo[h] = dblCalVal;
            }

            return blnTimeData;
        }

        public double CalibrateValue(Channel a_objChannel, int a_intCVR, uint a_ulFrom)
        {
            short[] shtTimeTo = new short[2];
            bool blnTimeData = false;
            // A size of 1 means the value always goes through 16-bit sign extension. Index 1
            // writes into the two-element scratch array, which is then discarded.
            return CalibrateValue(ref blnTimeData, 1, a_objChannel, 1, a_intCVR, a_ulFrom, (int)enLogFuncType.FUNC_AVERAGE, ref shtTimeTo);
        }

        /// <summary>
        /// Calibrate a value from a_ulFrom
        /// </summary>
        public double CalibrateValue(
                    ref bool a_blnTimeData,// O - set if time
                    int a_intSize,						// I - data size
                    Channel a_objChannel,				// I - containing signs for the channel we are calibrating for
                    int a_intIndex,						// I - index for containing the result
                    int a_intCVR,						// I - CurrentValueRegister index
                    uint a_ulFrom,						// I - the value to convert
                    int a_intFuncType,					// I - function
                    ref short[] a_shtTimeTo)			// O - time value
        {
            double CalVal = 0;
            uint ulFrom = 0;

            switch (a_intSize)
            {
                // Size 0 passes the value straight through, size 1 is sign-extended from 16 bits,
                // and any larger size may carry time data in its top half.
                case 0:
                    CalVal = a_objChannel.CalValue(a_ulFrom, true, true, (eCVRNumber)a_intCVR);
                    break;
                case 1:
                    // A 16-bit reading is sign-extended so that negative readings reach CalValue
                    // as negative 32-bit values.
                    ulFrom = SignExtend(Convert.ToUInt16(a_ulFrom));
                    CalVal = a_objChannel.CalValue(ulFrom, true, true, (eCVRNumber)a_intCVR);
                    break;
                default:
                    ulFrom = a_ulFrom;
                    // Check if time data and separate it out
                    if (a_intFuncType != (int)enLogFuncType.FUNC_TEMP)
                    {
                        // The top 16 bits hold a time field and the low 16 bits hold the reading.
                        // For example, 0x0003FFFE gives a time of 3 and a reading of 0xFFFE.
                        // Convert.ToInt16 throws OverflowException when the top half is above
                        // 0x7FFF, because it range-checks rather than reinterpreting bits.
                        a_shtTimeTo[a_intIndex] = Convert.ToInt16(ulFrom >> 16);
                        ulFrom = ulFrom & 0xffffu;
                        a_blnTimeData = true;
                    }
                    CalVal = a_objChannel.CalValue(ulFrom, true, true, (eCVRNumber)a_intCVR);
                    break;
            }
            return CalVal;
        }

        /// <summary>
        /// Convert a ushort value to a uint value including sign bit
        /// </summary>
        /// <param name="a_ushtValue">The ushort value to convert</param>
        /// <returns>The uint value</returns>
        private uint SignExtend(ushort a_ushtValue)
        {
            byte[] from = System.BitConverter.GetBytes(a_ushtValue);
            byte[] to = new byte[4];

            to[0] = from[0];
            to[1] = from[1];

            // to[1] is the high byte of the little-endian ushort, so its top bit is the sign. For
            // example, 0xFFFE becomes 0xFFFFFFFE and 0x7FFE becomes 0x00007FFE.
            if (to[1] > 0x7f)
            {
                to[2] = to[3] = 0xff;
            }
            else
            {
                to[2] = to[3] = 0x00;
            }

            return System.BitConverter.ToUInt32(to, 0);
        }

        /************************************************************************
         * Calculate the stop when full value (stop when memory area is filled) *
         * for the selected logging function. It is always recalculated.        *
         ************************************************************************/
        public uint CalcStopWhenFullMemory(int a_intChannel, int a_intLoggingFunc, bool a_bForceCyclicTime)
        {
            //We need to count the cyclic values for each logging function and store them.
            //We then add the  event mem for logging functions, then calc the SWF for each log function.

            uint ulStopWhenFull = 0;
            uint EventMemSize = 0;
            int intSlave = a_intChannel > (int)enChanNum.CHANNEL_ANA1 ? 1 : 0;
            DataLogging[] lstLoggingFuncParams = new DataLogging[6];
            for (int i = 0; i < lstLoggingFuncParams.Length; ++i)
                lstLoggingFuncParams[i] = new DataLogging();

            // This starts from a fixed memory size and reserves 8 bytes of VCNT per 160 bytes. For
            // example, 120720 / 160 = 754 VCNTs, and 120720 - 754 * 8 = 114688 bytes left.
            m_ulMemAvailable = 120720u;
            uint VCntCount = m_ulMemAvailable / 160;
            m_ulMemAvailable -= VCntCount * EIGHT_BYTE_BLOCK;

            // The available memory is replaced by the value CalcNumCyclicBytesPerDay returns
            // before the event memory is taken off. The order matters because CalcEventMemory
            // reads m_ulMemAvailable.
            m_ulMemAvailable = CalcNumCyclicBytesPerDay(intSlave, m_ulMemAvailable);
            EventMemSize = CalcEventMemory(ref VCntCount);

            // Calculate the amount of cyclic memory free
            m_ulMemAvailable -= EventMemSize;

            // Only the first N entries filled by GetLoggingFuncSetParams are summed. There are at
            // most 6, the size of the array.
            int noToCalcCyclicMemFor = LoggChannel[a_intChannel].GetLoggingFuncSetParams(a_intLoggingFunc, lstLoggingFuncParams);
            for (int i = 0; i < noToCalcCyclicMemFor; i++)
            {
                ulStopWhenFull += CalcStopWhenFullVcnt(intSlave, lstLoggingFuncParams[i], a_bForceCyclicTime);
            }

            return ulStopWhenFull;
        }

        private uint CalcEventMemory(ref uint a_ulEventCount)
        {
            uint EventMemSize;
            // Each event count entry takes 8 bytes.
            EventMemSize = a_ulEventCount * EIGHT_BYTE_BLOCK;

            // Now if we have some event functions then make some space for them
            if (NumEventFunctions > 0)
            {
                // Don't resteal any free space from the logging function
                // Work out what proportion of all the logging functions (TotalFunctions) are
                // event functions (NumEventFunctions)
                // and use this same proportion to steal a proportion of memory space for the event functions

                a_ulEventCount = a_ulEventCount + ((uint)(((long)m_ulMemAvailable / TotalFunctions) * NumEventFunctions) / EIGHT_BYTE_BLOCK);

                // Final adjustment, make sure that this EventCount is a multiple of the memory chunk size
                // Take off one 2044 byte memory chunk, counted in 8 byte entries
                a_ulEventCount = (a_ulEventCount * EIGHT_BYTE_BLOCK - 2044u) / EIGHT_BYTE_BLOCK; // minus off one memory chunk
                EventMemSize = a_ulEventCount * EIGHT_BYTE_BLOCK;
            }

            return EventMemSize;
        }

        uint CalcStopWhenFullVcnt(int a_intSlave, DataLogging a_objLoggingFuncParams, bool a_bForceCyclicTime)
        {
            uint ulStopWhenFull = 0;
            int[] DataTypeSize = { 1, 2, 4 };
            // Only cyclic functions get a stop-when-full size unless a_bForceCyclicTime forces it.
            // Any other mode returns 0.
            if ((a_objLoggingFuncParams.LogParam & 3) == (int)enLogFuncMode.LOG_CYCLIC || a_bForceCyclicTime)
            {
                // Look up the size of each logged value
                int intDataSizeIndex = PLUtility.Instance.CVRToDataSize(a_objLoggingFuncParams.CVR);
                // This is bytes logged per day at this interval. For example, 2-byte data at a 900
                // s interval gives 86400 * 2 / 900 = 192 bytes.
                ulStopWhenFull = Convert.ToUInt32(86400L * DataTypeSize[intDataSizeIndex] / PLUtility.Instance.IndexToMeasInt(a_objLoggingFuncParams.MeasureInt));

                // This method calculates the amount of cyclic memory space that this Logging Function will steal
                // based on the total number of cyclic bytes for a logger if this single Logging Function was recording
                // for 24 hours

                ulStopWhenFull = Convert.ToUInt32((float)m_ulMemAvailable * ulStopWhenFull / NumCyclicBytesPerDay[a_intSlave]);

                // Calculate the nearest multiple of the memory chunk size that will be stolen up by this logging function
                // and remove it from the memory available. Also check that the LoggingFuncStopWhenFull
                // will be at least doing one memory chunk of recording
                ulStopWhenFull = (ulStopWhenFull - ulStopWhenFull % 2044u);
                if (ulStopWhenFull < 2044u)
                    ulStopWhenFull = 2044u;

                //Now work out the position in the array where this LoggingFunction is going to record to
                //StopWhenFull is in values
                ulStopWhenFull /= Convert.ToUInt32(DataTypeSize[intDataSizeIndex]);
            }
            return ulStopWhenFull;
        }

        public enComms AutoCal(int a_intChannel, Logger a_objLogger, bool blnAutoZero)
        {
            enComms ret = enComms.COMMS_NO_ERR;

            // Only transducers have Autocal
            if (a_objLogger.LoggChannel[a_intChannel].AnaSensor.Sensor.enType != enAnaSensType.SENSTYPE_TRANSDUCER)
                return ret;

            // Only a connection not already open is set up. A port that is already open is reused.
            if (!communication.Serial.IsConnected)
            {
                communication.SetUpConnection(m_objSerialPortSettings);
                if (!SerialConnect())
                    return enComms.COMMS_COMMS_ERR;
            }

            if (blnAutoZero)
            {
                ret = AutoZero(a_intChannel);
            }
            else
                ret = enComms.COMMS_NO_ERR;

            if (ret == enComms.COMMS_NO_ERR)
            {
                // CHANNEL_ANA1 uses the first analogue host block. Every other channel uses the second.
                CmdHostInfo.enHostBlock block = (a_intChannel == (int)enChanNum.CHANNEL_ANA1) ? CmdHostInfo.enHostBlock.HIBLOCK_ANALOGUESENSOR_1 : CmdHostInfo.enHostBlock.HIBLOCK_ANALOGUESENSOR_2;
                ret = SetAnalogueHostInfo(block);
            }
            // The port is closed whatever the result, including after a failed auto zero.
            communication.Serial.Disconnect();

            // Must display a message after Disconnecting from the logger since the user could
            // remove the logger connection while the messagebox is showing! It is shown only once
            // the offset is written.
            if (!blnAutoZero && ret == enComms.COMMS_NO_ERR)
            {
                LoggingFunctionEnum enMeasurement = LoggingFunctionEnum.None;
                DataUnitsType objUnits = new DataUnitsType();
                double PrevOffsetValue;
                Channel channel = a_objLogger.LoggChannel[a_intChannel];
                channel.GetUserUnits(ref enMeasurement, ref objUnits);

                PrevOffsetValue = channel.AnaSensor.Sensor.Offset;

                // The offset is calibrated as an absolute count and its sign is put back
                // afterwards, so CalValue only ever sees a non-negative count.
                double dblOffset = channel.CalValue((int)Math.Abs(channel.AnaSensor.Sensor.Offset), false, false, eCVRNumber.cvr3);
                if (PrevOffsetValue < 0.0)
                    dblOffset *= -1.0;

                // The result is converted from the base units to the user's chosen units, so the
                // message shows the offset as the user reads values.
                dblOffset = DataUnitsType.ConvertUnits(
                    dblOffset,
                    DataUnitsType.GetPrimeLogBaseUnits(enMeasurement),
                    objUnits
                    );

                String strChannelName;
                if (a_intChannel == (int)enChanNum.CHANNEL_ANA1)
                    strChannelName = resourceManager.GetString("srAnalogue1");
                else
                    strChannelName = resourceManager.GetString("srAnalogue2");

                ModelessMessageBox.Show(
                    string.Format("{0} {1} {2} {3:F2}", strChannelName,
                    resourceManager.GetString("srAutoZeroSuccessful"),
                    (float)dblOffset,
                    objUnits.ShortDescription),
                    resourceManager.GetString("srAutoZeroSetting"),
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Exclamation,
                    MessageBoxDefaultButton.Button1
                    );
            }
            return ret;
        }

        public ArrayList GetLogData(ReadingsTypeEnum[] a_objReadingsType, string analogueName)
        {
            ArrayList Output = new ArrayList();
            JulianConversion objConvert = new JulianConversion();
            for (int i = 0; i < (int)enChanNum.NUM_CHANNELS; i++)
            {
                for (int j = (int)enLogFuncType.FUNC_AVERAGE; j <= (int)enLogFuncType.FUNC_TOTAL; j++)
                {
                    int interval = LoggChannel[i].m_objLoggerData[j].MeasurementInterval;
                    LoggingFunction Result = new LoggingFunction();


                    ArrayList values = new ArrayList();

                    // An interval of 0 marks an event function, which is not returned as timed
                    // data.
                    if (interval == 0)
                        continue; //event function

                    for (int v = 0; v < LoggChannel[i].m_objLoggerData[j].Readings; v++)
                    {
                        values.Add(LoggChannel[i].m_objLoggerData[j].GetReading(v));
                    }

                    if (values.Count == 0)
                        continue;

                    Result.SiteName = this.SiteName;
                    Output.Add(Result);

                    Result.DataInterval = TimeSpan.FromSeconds(PLUtility.Instance.IndexToMeasInt(interval));

                    LoggingFunctionEnum type = LoggChannel[i].m_objLoggerData[j].MeasurementType;

                    Result.Type = (LoggingFunctionType)type;
                    // CVRs 1 and 6 are reported as instantaneous unless the total function on that
                    // channel is derived.
                    if (((PLUtility.Instance.ChannelToCVR((enChanNum)i, (enLogFuncType)j) == 1) || (PLUtility.Instance.ChannelToCVR((enChanNum)i, (enLogFuncType)j) == 6)) && (!LoggChannel[i].Derived(enLogFuncType.FUNC_TOTAL)))
                    {
                        Result.ReadingsType = (ReadingsType)ReadingsTypeEnum.Instantaneous;
                    }
                    else
                        Result.ReadingsType = (ReadingsType)a_objReadingsType[j];

                    string title = type.ToString();
                    // Three channel indexes make up one physical channel. The first two get the
                    // letters a and b, and the third gets none. For example, index 4 gives "2b".
                    int channel = (i / 3) + 1;
                    string letter = "";
                    if (i == (int)enChanNum.CHANNEL_DIG1A || i == (int)enChanNum.CHANNEL_DIG2A)
                        letter = "a";
                    else if (i == (int)enChanNum.CHANNEL_DIG1B || i == (int)enChanNum.CHANNEL_DIG2B)
                        letter = "b";

                    Result.Name = title + " " + channel.ToString() + letter;

                    if (LoggChannel[i].AnaSensor != null && LoggChannel[i].ChannelType == enChanType.CHANTYPE_ANALOGUE && LoggChannel[i].AnaSensor.ApplicationInt == enAnaApp.APP_FLOW)
                    {
                        // Analogue flow channels are prefixed with the caller's analogue name so
                        // they can be told apart from digital flow.
                        Result.Name = analogueName + " " + Result.Name;
                    }

                    Result.DataUnits = LoggChannel[i].m_objLoggerData[j].MeasurementUnits;


                    DateTime start = objConvert.JulianToDateTime(LoggChannel[i].m_objLoggerData[j].Start);

                    Result.AddLoggedDataBlock(start, values, (DataUnitsEnum)Result.DataUnits);
                }
            }

            return Output;
        }

        /// <summary>
        /// Factory Reset the Logger
        /// </summary>
        public enComms FactoryReset()
        {
            enComms Ret = enComms.COMMS_NO_ERR;

            CmdLogInfo commandLogInfo = new CmdLogInfo();
            CmdReset commandReset = new CmdReset();

            //Check if we are already connected to the logger
            if (!communication.Serial.IsConnected)
            {
                //Connected via Dialup - Need to re-establish the connection
                if (this.m_enCommsSetting == enCommsSettings.Modem)
                {
                    if (!Connect())
                        return enComms.COMMS_CONNECT_ERR;
                }
                else // Connected via RS-232 - Try the connection again
                {
                    communication.SetUpConnection(m_objSerialPortSettings);
                    if (!SerialConnect())
                        return enComms.COMMS_CONNECT_ERR;
                }
            }

            //Read in the log info to confirm logger connection
            if (communication.Read(commandLogInfo) != RxTx.LoggerResponse.RESPONSE_OK)
            {
                Ret = enComms.COMMS_CONNECT_ERR;
                communication.Serial.Disconnect();
            }
            else
            {
                //Write the request to factory reset the logger
                communication.Read(commandReset);
            }
            communication.Serial.Disconnect();
            return Ret;
        }

        /// <summary>
        /// Read the current position and current values
        /// </summary>
        public enComms ReadCurrentValues()
        {
            enComms Ret = enComms.COMMS_NO_ERR;

            //Keep the serial number so we can see if the configuraiton has changed
            uint ulSerNum = this.SerialNumber;

            //Reading into logger to use
            CmdCVR commandCVR = new CmdCVR();

            //Check if we are already connected to the logger
            if (!communication.Serial.IsConnected)
            {
                //Connected via Dialup - Need to re-establish the connection
                if (this.m_enCommsSetting == enCommsSettings.Modem)
                {
                    if (!Connect())
                        return enComms.COMMS_CONNECT_ERR;
                }
                else// CommsSettingsRS232 and No Comms Error
                {
                    communication.SetUpConnection(m_objSerialPortSettings);
                    if (!SerialConnect())
                        return enComms.COMMS_COMMS_ERR;
                }
            }

            //Check that were still connected to the logger                       
            if ((Ret = ReadLogInfo(true)) != enComms.COMMS_NO_ERR)
                return Ret;

            //Check if logger configuration has changed
            if (ulSerNum != this.SerialNumber)
            {
                // The configuration is marked invalid before the re-read, so a failed ReadConfig
                // leaves it flagged invalid.
                this.ConfigValid = false;

                if ((Ret = ReadConfig(false, false)) != enComms.COMMS_NO_ERR)
                    return Ret;
            }

            int intNumSlaves = Channels > 3 ? 2 : 1;// PL2s are done as 2 slaves, PrimeLog 1 and 1f are just 1 slave, and they have different methods to read as well

            if (ProgressBarUpdate != null)
            {
                // There are ten progress steps per slave, one for each zero-correction read.
                int max = 10 * intNumSlaves;
                ProgressBarUpdate(this, new ProgressBarUpdateEventArgs(enProgressType.PROGRESS_SETTEXT, this.resourceManager.GetString("srReadingValues")));
                ProgressBarUpdate(this, new ProgressBarUpdateEventArgs(enProgressType.PROGRESS_SETMAX, max.ToString()));
                ProgressBarUpdate(this, new ProgressBarUpdateEventArgs(enProgressType.PROGRESS_SETVALUE, "0"));
            }

            for (int intSlave = 0; intSlave < intNumSlaves; ++intSlave)
            {
                // Commands are addressed to slave intSlave, so channel indexes for this pass are offset
                // by intSlave * 3.
                communication.CommandAdd.Slave = intSlave;

                if (LoggerType != enLoggerType.PrimeLog_1F && LoggerType != enLoggerType.PrimeLog_1FM)
                {
                    CmdZCor commandZCor = new CmdZCor();
                    int ad_running = 0;
                    RxTx.LoggerResponse cmdResponse = RxTx.LoggerResponse.RESPONSE_OK;
                    int ad_average = 0;

                    //Read Normalised value 10x and take an average
                    for (int r = 0; r < 10; ++r)
                    {
                        // Any failed read ends the whole method with an auto zero error, so the
                        // average always covers all 10 samples.
                        if ((cmdResponse = communication.Read(commandZCor)) == RxTx.LoggerResponse.RESPONSE_OK)
                        {
                            ad_running += commandZCor.AnalogReading;
                        }
                        else
                        {
                            communication.CommandAdd.Slave = 0;
                            return enComms.COMMS_AUTOZERO_ERR;
                        }

                        if (!UpdateCommsProgress())
                        {
                            communication.CommandAdd.Slave = 0;
                            return enComms.COMMS_ABORTED;
                        }

                    }

                    if (cmdResponse == RxTx.LoggerResponse.RESPONSE_OK)
                    {
                        // Index 2 of each three-channel group holds the pressure reading. For
                        // example, slave 1 uses channel 5.
                        int channel = intSlave * 3 + (int)enChanNum.CHANNEL_ANA1;


                        // The sum of the ten readings is averaged, whatever its sign.
                        ad_average = ad_running / 10;

                        LoggChannel[channel].CurrentValue = LoggChannel[channel].CalPressureValue(ad_average, true, true);
                        m_intAtoDCount = ad_average;
                    }

                }
                //Read the CVRs for the channels
                if (LoggerType != enLoggerType.PrimeLog_1P && LoggerType != enLoggerType.PrimeLog_1PM && LoggerType != enLoggerType.PrimeLog_1A) // Cant read CVRs for any of these loggers.
                {
                    // Each CVR in this list returns 4 bytes, in list order. For example, entry 3
                    // sits at Data[12..15].
                    byte[] CVRlist = { 0x01, 0x02, 0x03, 0x06, 0x07, 0x08, 0x10, 0x11 };
                    // Init the command - this must be done after reading the logger info
                    commandCVR.Init(CVRlist);
                    // Read the command
                    if (communication.Read(commandCVR) != RxTx.LoggerResponse.RESPONSE_OK)
                    {
                        communication.CommandAdd.Slave = 0;
                        return enComms.COMMS_RDCVR_ERR;
                    }

                    // Convert the value and store it
                    uint ulRawValue = (uint)(commandCVR.Data[0] + (commandCVR.Data[1] << 8) + (commandCVR.Data[2] << 16) + (commandCVR.Data[3] << 24));
                    // The first entry in the list is read as a total and the second as a current
                    // value for the same slave.
                    int channel = PLUtility.Instance.CVRToChannel(commandCVR.List[0]) + intSlave * 3;
                    LoggChannel[channel].CurrentTotal = LoggChannel[channel].CalValue(ulRawValue, false, false, (eCVRNumber)commandCVR.List[0]);
                    ulRawValue = commandCVR.Data[4] + ((uint)commandCVR.Data[5] << 8) + ((uint)commandCVR.Data[6] << 16) + ((uint)commandCVR.Data[7] << 24);
                    channel = PLUtility.Instance.CVRToChannel(commandCVR.List[1]) + intSlave * 3;
                    // When the second register holds 0x82828282, the value is taken from the third
                    // register. Rain gauge and tip count channels read raw bytes 24 to 27 instead.
                    if (ulRawValue != BatteryLevel.LOGGER_NO_VALUE)
                    {
                        LoggChannel[channel].CurrentValue = LoggChannel[channel].CalValue(ulRawValue, false, false, (eCVRNumber)commandCVR.List[1]);
                    }
                    else if (LoggChannel[channel].DigSensor.ApplicationInt != CmdHostDigitalInfo.enDigApp.APP_RAINGAUGE && LoggChannel[channel].DigSensor.ApplicationInt != CmdHostDigitalInfo.enDigApp.DIG_APP_TIP_COUNT)
                    {
                        ulRawValue = (uint)(commandCVR.Data[8] + (commandCVR.Data[9] << 8) + (commandCVR.Data[10] << 16) + (commandCVR.Data[11] << 24));
                        LoggChannel[channel].CurrentValue = LoggChannel[channel].CalValue(ulRawValue, false, false, (eCVRNumber)commandCVR.List[2]);
                    }
                    else
                        LoggChannel[channel].CurrentValue = System.BitConverter.ToUInt32(commandCVR.Data, 24);

                    channel = PLUtility.Instance.CVRToChannel(commandCVR.List[3]) + intSlave * 3;

                    // The second group of registers is only decoded when that channel is present
                    // on the logger.
                    if (LoggChannel[channel].ChannelAvailable)
                    {
                        ulRawValue = (uint)(commandCVR.Data[12] + (commandCVR.Data[13] << 8) + (commandCVR.Data[14] << 16) + (commandCVR.Data[15] << 24));
                        LoggChannel[channel].CurrentTotal = LoggChannel[channel].CalValue(ulRawValue, false, false, (eCVRNumber)commandCVR.List[3]);
                        ulRawValue = commandCVR.Data[16] + ((uint)commandCVR.Data[17] << 8) + ((uint)commandCVR.Data[18] << 16) + ((uint)commandCVR.Data[19] << 24);
                        channel = PLUtility.Instance.CVRToChannel(commandCVR.List[4]) + intSlave * 3;
                        if (ulRawValue != BatteryLevel.LOGGER_NO_VALUE)
                        {
                            LoggChannel[channel].CurrentValue = LoggChannel[channel].CalValue(ulRawValue, false, false, (eCVRNumber)commandCVR.List[4]);
                        }
                        else if (LoggChannel[channel].DigSensor.ApplicationInt != CmdHostDigitalInfo.enDigApp.APP_RAINGAUGE && LoggChannel[channel].DigSensor.ApplicationInt != CmdHostDigitalInfo.enDigApp.DIG_APP_TIP_COUNT)
                        {
                            ulRawValue = (uint)(commandCVR.Data[20] + (commandCVR.Data[21] << 8) + (commandCVR.Data[22] << 16) + (commandCVR.Data[23] << 24));
                            LoggChannel[channel].CurrentValue = LoggChannel[channel].CalValue(ulRawValue, false, false, (eCVRNumber)commandCVR.List[5]);
                        }
                        else
                            LoggChannel[channel].CurrentValue = System.BitConverter.ToUInt32(commandCVR.Data, 28);
                    }
                }
            }

            // The slave address is put back to 0 so later commands reach the first slave, as on
            // every early return.
            communication.CommandAdd.Slave = 0;

            return enComms.COMMS_NO_ERR;
        }
    }
}
