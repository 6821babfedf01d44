using System;
using DalleRex.CommonData;
using DalleRex.PrimeLogComms;
using DalleRex.PrimeLogControl;
using DalleRex.PrimeLogControl.Sensors;
using Xunit;

namespace PrimeLogControl.Tests
{
	/// <summary>
	/// Rules of the library that need no logger: texts, memory planning, host block packing, lookup
	/// tables, the event log, sensor calibration and time conversion.
	/// </summary>
	public class RulesTests
	{
		#region Texts
		/// <summary>
		/// Every comms error has a text, found by position in the embedded language resources.
		/// </summary>
		[Fact]
		public void ErrorTextsAndTableNamesComeFromTheLanguageResources()
		{
			Logger objLogger = new Logger();

			foreach (enComms enError in Enum.GetValues(typeof(enComms)))
				Assert.False(string.IsNullOrEmpty(objLogger.GetError(enError)), enError.ToString());
			Assert.Equal("No error", objLogger.GetError(enComms.COMMS_NO_ERR));
			Assert.Equal("Reading site information", objLogger.GetError(enComms.COMMS_SITEINFO_ERR));
			Assert.Equal("Connecting", objLogger.GetError(enComms.COMMS_CONNECT_ERR));
			Assert.Equal("Unknown modem", objLogger.GetError(enComms.MODEM_CONNECT_UNKNOWN_ERR));

			PLUtility objUtil = PLUtility.Instance;
			Assert.Equal("Analogue 2", objUtil.ChannelName[(int)enChanNum.CHANNEL_ANA2]);
			Assert.Equal("Rain gauge", objUtil.IndexToApplicationName(enChanType.CHANTYPE_DIGITAL, 1));
			Assert.Equal("Venturi channel", objUtil.IndexToApplicationName(enChanType.CHANTYPE_ANALOGUE, (int)enAnaApp.APP_VENTURI));
			Assert.Equal("15 min", objUtil.MeasureInterval[16].Text);
		}
		#endregion

		#region Memory planning
		/// <summary>
		/// Slave 0 logs: analogue 1 average every 900 s (CVR 12, 2 bytes) cyclic, its minimum
		/// every 86400 s (CVR 14, 4 bytes) cyclic and its maximum every 900 s (CVR 13, 4 bytes)
		/// stop-when-full; digital 1a total every 300 s (CVR 1, 4 bytes) cyclic; digital 1b a
		/// phantom average every 60 s (CVR 8, 2 bytes) cyclic. Not counted: analogue 1's total
		/// (derived by the V-notch weir) and digital 1a's average (interval without a mode).
		/// Slave 1 logs analogue 2's average every 900 s cyclic.
		/// Bytes per day: 192 + 4 + 384 + 1152 + 2880 = 4612 in 5 functions.
		/// </summary>
		static Logger PlannedLogger()
		{
			Logger objLogger = new Logger();
			Channel objAna1 = objLogger.LoggChannel[(int)enChanNum.CHANNEL_ANA1];
			objAna1.AnaSensor.SetApplication(enAnaApp.APP_VNOTCHWEIR);
			SetFunction(objAna1, enLogFuncType.FUNC_AVERAGE, 16, enLogFuncMode.LOG_CYCLIC);
			SetFunction(objAna1, enLogFuncType.FUNC_MINIMUM, 25, enLogFuncMode.LOG_CYCLIC);
			SetFunction(objAna1, enLogFuncType.FUNC_MAXIMUM, 16, enLogFuncMode.LOG_STOPWHENFULL);
			SetFunction(objAna1, enLogFuncType.FUNC_TOTAL, 16, enLogFuncMode.LOG_CYCLIC);
			Channel objDig1a = objLogger.LoggChannel[(int)enChanNum.CHANNEL_DIG1A];
			SetFunction(objDig1a, enLogFuncType.FUNC_TOTAL, 14, enLogFuncMode.LOG_CYCLIC);
			SetFunction(objDig1a, enLogFuncType.FUNC_AVERAGE, 16, enLogFuncMode.LOG_NOTHING);
			LoggerData objPhantom = objLogger.LoggChannel[(int)enChanNum.CHANNEL_DIG1B].m_objLoggerData[0];
			objPhantom.PhantomMeasurementInterval = 10;
			objPhantom.PhantomLoggingMode = enLogFuncMode.LOG_CYCLIC;
			SetFunction(objLogger.LoggChannel[(int)enChanNum.CHANNEL_ANA2], enLogFuncType.FUNC_AVERAGE, 16, enLogFuncMode.LOG_CYCLIC);
			return objLogger;
		}

		static void SetFunction(Channel a_objChannel, enLogFuncType a_enFunc, int a_intInterval, enLogFuncMode a_enMode)
		{
			a_objChannel.m_objLoggerData[(int)a_enFunc].MeasurementInterval = a_intInterval;
			a_objChannel.m_objLoggerData[(int)a_enFunc].LoggingMode = a_enMode;
		}

		/// <summary>
		/// Each stored function takes 2044 bytes from what remains; the daily bytes are counted
		/// afresh on every call.
		/// </summary>
		[Fact]
		public void CyclicBytesPerDayCountStoredFunctionsOfTheSlave()
		{
			Logger objLogger = PlannedLogger();

			for (int i = 0; i < 2; i++)
			{
				Assert.Equal(114688u - 5 * 2044u, objLogger.CalcNumCyclicBytesPerDay(0, 114688u));
				Assert.Equal(4612u, objLogger.NumCyclicBytesPerDay[0]);
				Assert.Equal(5, objLogger.TotalFunctions);
				Assert.Equal(0, objLogger.NumEventFunctions);
			}
			Assert.Equal(114688u - 2044u, objLogger.CalcNumCyclicBytesPerDay(1, 114688u));
			Assert.Equal(192u, objLogger.NumCyclicBytesPerDay[1]);
		}

		/// <summary>
		/// Memory 120720 less 754 VCNTs of 8 bytes = 114688, less 2044 per stored function, less
		/// the 6032 bytes of VCNTs: slave 0 keeps 98436 (slave 1: 106612). A cyclic function gets
		/// its share of that by its daily bytes, cut to whole 2044-byte chunks (at least one), in
		/// values: average 98436 * 192 / 4612 = 4098 -> 4088 / 2 bytes = 2044; phantom average
		/// 98436 * 2880 / 4612 = 61469 -> 61320 / 2 = 30660; minimum 85 -> 2044 / 4 = 511; stop-when
		/// -full maximum 0, or when forced 8196 -> 8176 / 4 = 2044; the derived total 0; slave 1's
		/// only function all of 106612 -> 106288 / 2 = 53144.
		/// </summary>
		[Theory]
		[InlineData(enChanNum.CHANNEL_ANA1, enLogFuncType.FUNC_AVERAGE, false, 2044u)]
		[InlineData(enChanNum.CHANNEL_DIG1B, enLogFuncType.FUNC_AVERAGE, false, 30660u)]
		[InlineData(enChanNum.CHANNEL_ANA1, enLogFuncType.FUNC_MINIMUM, false, 511u)]
		[InlineData(enChanNum.CHANNEL_ANA1, enLogFuncType.FUNC_MAXIMUM, false, 0u)]
		[InlineData(enChanNum.CHANNEL_ANA1, enLogFuncType.FUNC_MAXIMUM, true, 2044u)]
		[InlineData(enChanNum.CHANNEL_ANA1, enLogFuncType.FUNC_TOTAL, false, 0u)]
		[InlineData(enChanNum.CHANNEL_ANA2, enLogFuncType.FUNC_AVERAGE, false, 53144u)]
		public void StopWhenFullSharesCyclicMemoryByDailyBytes(enChanNum a_enChannel, enLogFuncType a_enFunc, bool a_blnForce, uint a_ulValues)
		{
			Assert.Equal(a_ulValues, PlannedLogger().CalcStopWhenFullMemory((int)a_enChannel, (int)a_enFunc, a_blnForce));
		}
		#endregion

		#region Host blocks
		/// <summary>
		/// Analogue 1: a 2 bar transducer with its calibration and a Venturi flume; analogue 2: a
		/// 4-20 mA current sensor with a polynomial and a phantom average.
		/// </summary>
		[Fact]
		public void AnalogueHostBlocksCarryChannelSettingsToAnotherLogger()
		{
			Logger objFrom = new Logger();
			AnalogueSensor objSensor = objFrom.LoggChannel[2].AnaSensor;
			objSensor.SetSensor(6);
			objSensor.Sensor.PCAL = 9876f;
			objSensor.Sensor.Offset = 12.5f;
			objSensor.Sensor.GroundLevel = 1.25f;
			objSensor.Sensor.Range = 25f;
			((TransducerSensor)objSensor.Sensor).NonLinear = 3f;
			objSensor.SetApplication(enAnaApp.APP_VENTURI);
			objSensor.Application = new VenturiChannel(0.95f, 0.98f, 0.75f, 1.2f, 0.05f);
			objFrom.LoggChannel[2].SetMeasType(LoggingFunctionEnum.WaterDepthType);
			LoggerData[] objData = objFrom.LoggChannel[2].m_objLoggerData;
			objData[0].MeasurementType = LoggingFunctionEnum.WaterDepthType;
			objData[0].MeasurementUnits = new DataUnitsType(DataUnitsEnum.DS_mBAR);
			for (int i = 0; i < 4; i++)
				objData[i].MeasurementInterval = 16 + i;

			objSensor = objFrom.LoggChannel[5].AnaSensor;
			objSensor.SetSensor((int)enAnaSens.CURRENT_20MA);
			objSensor.Sensor.Offset = 200f;
			((CurrentSensor)objSensor.Sensor).MinScale = 1.5f;
			((CurrentSensor)objSensor.Sensor).FullScale = 60f;
			objSensor.SetApplication(enAnaApp.APP_POLYNOMIAL);
			objSensor.Application = new PolynomialFormula(1.5f, 2f, -3f, 4f, 2.5f, 3f, 0.1f);
			objFrom.LoggChannel[5].SetMeasType(LoggingFunctionEnum.FlowRateType);
			objFrom.LoggChannel[5].m_objLoggerData[0].PhantomMeasurementInterval = 10;

			Logger objTo = new Logger();
			objTo.Version = 2;
			objTo.UnPackData(CmdHostInfo.enHostBlock.HIBLOCK_ANALOGUESENSOR_1, objFrom.PackData(CmdHostInfo.enHostBlock.HIBLOCK_ANALOGUESENSOR_1, new byte[64]));
			objTo.UnPackData(CmdHostInfo.enHostBlock.HIBLOCK_ANALOGUESENSOR_2, objFrom.PackData(CmdHostInfo.enHostBlock.HIBLOCK_ANALOGUESENSOR_2, new byte[64]));

			Channel objChannel = objTo.LoggChannel[2];
			Assert.Equal(6, objChannel.AnaSensor.SensorIndex);
			Assert.Equal(36, objChannel.AnaSensor.SensorNumber);
			TransducerSensor objTransducer = Assert.IsType<TransducerSensor>(objChannel.AnaSensor.Sensor);
			Assert.Equal(new float[] { 9876f, 12.5f, 1.25f, 25f, 3f },
				new float[] { objTransducer.PCAL, objTransducer.Offset, objTransducer.GroundLevel, objTransducer.Range, objTransducer.NonLinear });
			Assert.Equal(LoggingFunctionEnum.WaterDepthType, objChannel.MeasType);
			Assert.Equal(enAnaApp.APP_VENTURI, objChannel.AnaSensor.ApplicationInt);
			VenturiChannel objVenturi = Assert.IsType<VenturiChannel>(objChannel.AnaSensor.Application);
			Assert.Equal(new float[] { 0.95f, 0.98f, 0.75f, 1.2f, 0.05f },
				new float[] { objVenturi.CoeffInVel, objVenturi.CoeffWallFric, objVenturi.ChannelWidth, objVenturi.MaxHead, objVenturi.MinHead });
			for (int i = 0; i < 4; i++)
				Assert.Equal(16 + i, objChannel.m_objLoggerData[i].MeasurementInterval);
			Assert.Equal(DataUnitsEnum.DS_mBAR, (DataUnitsEnum)objChannel.m_objLoggerData[0].MeasurementUnits);

			objChannel = objTo.LoggChannel[5];
			Assert.Equal((int)enAnaSens.CURRENT_20MA, objChannel.AnaSensor.SensorIndex);
			CurrentSensor objCurrent = Assert.IsType<CurrentSensor>(objChannel.AnaSensor.Sensor);
			Assert.Equal(new float[] { 200f, 1.5f, 60f }, new float[] { objCurrent.Offset, objCurrent.MinScale, objCurrent.FullScale });
			Assert.Equal(LoggingFunctionEnum.FlowRateType, objChannel.MeasType);
			PolynomialFormula objPoly = Assert.IsType<PolynomialFormula>(objChannel.AnaSensor.Application);
			Assert.Equal(new float[] { 1.5f, 2f, -3f, 4f, 2.5f, 3f, 0.1f },
				new float[] { objPoly.A, objPoly.B, objPoly.C, objPoly.D, objPoly.N, objPoly.MaxHead, objPoly.MinHead });
			Assert.Equal(enLogFuncMode.LOG_CYCLIC, objChannel.m_objLoggerData[0].PhantomLoggingMode);
			Assert.Equal(0, objChannel.m_objLoggerData[0].MeasurementInterval);
		}

		/// <summary>
		/// Digital 1a: a Kent HRPPU 100 flow meter; digital 2a: a rain gauge, whose average starts
		/// at the first 300 s boundary after the block was packed; digital 2b: a pump.
		/// </summary>
		[Fact]
		public void DigitalHostBlocksCarryChannelSettingsToAnotherLogger()
		{
			Logger objFrom = new Logger();
			Channel objChannel = objFrom.LoggChannel[0];
			objChannel.SetMeasType(LoggingFunctionEnum.FlowRateType);
			FlowMeter objMeter = (FlowMeter)objChannel.DigSensor.Application;
			objMeter.FCAL = 2.5f;
			objMeter.SamplePeriod = 30;
			objMeter.LowFlows = true;
			objMeter.m_usM1 = 457;
			objMeter.m_usC1 = 3;
			objMeter.SensorNumber = 5;
			int[] intIntervals = { 14, 15, 16, 19 };
			for (int i = 0; i < 4; i++)
				objChannel.m_objLoggerData[i].MeasurementInterval = intIntervals[i];
			objFrom.LoggChannel[3].DigSensor.SetApplication(CmdHostDigitalInfo.enDigApp.APP_RAINGAUGE);
			((RainGauge)objFrom.LoggChannel[3].DigSensor.Application).HeightPerTip = 0.2f;
			objFrom.LoggChannel[3].m_objLoggerData[0].MeasurementInterval = 14;
			objFrom.LoggChannel[4].DigSensor.SetApplication(CmdHostDigitalInfo.enDigApp.APP_PUMP);
			((Pump)objFrom.LoggChannel[4].DigSensor.Application).ActiveHigh = true;
			((Pump)objFrom.LoggChannel[4].DigSensor.Application).FlowRate = 12.5f;

			Logger objTo = new Logger();
			uint ulPacked = new JulianConversion().GetCurrentJulianTime();
			objTo.UnPackData(CmdHostInfo.enHostBlock.HIBLOCK_DIGITALSENSOR_1, objFrom.PackData(CmdHostInfo.enHostBlock.HIBLOCK_DIGITALSENSOR_1, new byte[64]));
			objTo.UnPackData(CmdHostInfo.enHostBlock.HIBLOCK_DIGITALSENSOR_3, objFrom.PackData(CmdHostInfo.enHostBlock.HIBLOCK_DIGITALSENSOR_3, new byte[64]));
			objTo.UnPackData(CmdHostInfo.enHostBlock.HIBLOCK_DIGITALSENSOR_4, objFrom.PackData(CmdHostInfo.enHostBlock.HIBLOCK_DIGITALSENSOR_4, new byte[64]));

			objChannel = objTo.LoggChannel[0];
			Assert.Equal(LoggingFunctionEnum.FlowRateType, objChannel.MeasType);
			Assert.Equal(CmdHostDigitalInfo.enDigApp.APP_FLOWMETER, objChannel.DigSensor.ApplicationInt);
			objMeter = Assert.IsType<FlowMeter>(objChannel.DigSensor.Application);
			Assert.Equal(2.5f, objMeter.FCAL);
			Assert.Equal(30u, objMeter.SamplePeriod);
			Assert.True(objMeter.LowFlows);
			Assert.Equal(new int[] { 457, 3, 5 }, new int[] { objMeter.m_usM1, objMeter.m_usC1, objMeter.SensorNumber });
			Assert.Equal(0x09, objChannel.DigSensor.SensorConfig);
			for (int i = 0; i < 4; i++)
				Assert.Equal(intIntervals[i], objChannel.m_objLoggerData[i].MeasurementInterval);

			objChannel = objTo.LoggChannel[3];
			Assert.Equal(0.2f, Assert.IsType<RainGauge>(objChannel.DigSensor.Application).HeightPerTip);
			Event objEvent = objChannel.m_objLoggerData[0].mEvent[0];
			Assert.Equal(enEventType.EVENT_DIGLOW, objEvent.EventType);
			Assert.Equal(16, objEvent.cvr);
			uint ulStart = objChannel.m_objLoggerData[0].Start;
			Assert.Equal(0u, ulStart % 300);
			Assert.InRange(ulStart, ulPacked + 1, ulPacked + 302);

			objChannel = objTo.LoggChannel[4];
			Pump objPump = Assert.IsType<Pump>(objChannel.DigSensor.Application);
			Assert.True(objPump.ActiveHigh);
			Assert.Equal(12.5f, objPump.FlowRate);
			Assert.Equal(enEventType.EVENT_DIGBOTH, objChannel.m_objLoggerData[0].mEvent[0].EventType);
			Assert.Equal(17, objChannel.m_objLoggerData[0].mEvent[0].cvr);
		}

		/// <summary>
		/// A below-threshold trigger at 300 with deadband 50 on analogue 1 (10 bar transducer,
		/// offset 20 counts: (raw - 20) / 100 * 101.97) packs its trip and return points, and
		/// both the event block and the output block unpack to 300 again.
		/// </summary>
		[Fact]
		public void BelowThresholdTriggersComeBackAtTheirThreshold()
		{
			Channel objChannel = new Logger().LoggChannel[(int)enChanNum.CHANNEL_ANA1];
			objChannel.AnaSensor.Sensor.Offset = 20f;
			Event objEvent = new Event();
			objEvent.EventType = enEventType.EVENT_LTTHRES;
			objEvent.cvr = 12;
			objEvent.LowThreshold = 300f;
			objEvent.DeadBand = 50f;

			CmdEventTrigger objTrigger = new CmdEventTrigger();
			objEvent.PackEventBlock(objTrigger, objChannel);
			Event objRead = new Event();
			objRead.UnPackEventBlock(objTrigger, objChannel);
			Assert.Equal(300.0, objRead.LowThreshold, 0);
			Assert.Equal(50.0, objRead.DeadBand, 0);

			CmdOutputTrigger objOutput = new CmdOutputTrigger();
			objEvent.PackOutputBlock(0, new DigitalOutput(), objOutput, objChannel);
			objRead = new Event();
			objRead.UnPackOutputBlock(0, new DigitalOutput(), objOutput, objChannel);
			Assert.Equal(enEventType.EVENT_LTTHRES, objRead.EventType);
			Assert.Equal(300.0, objRead.LowThreshold, 0);
		}
		#endregion

		#region Lookup tables
		/// <summary>
		/// Only options bits 0-6 and 8 pick the logger type (0x0312 is a 2iM); unknown options
		/// have no type and no channels.
		/// </summary>
		[Fact]
		public void LoggerTypeAndChannelsFollowTheOptionsWord()
		{
			PLUtility objUtil = PLUtility.Instance;
			Assert.Equal("PrimeLog 2iM", objUtil.OptsToLoggerType(0x0312));
			Assert.Equal(8, objUtil.LoggerStringToIndex("PrimeLog 2iM"));
			Assert.Equal("PrimeLog 4", objUtil.IndexToLoggerString((int)enLoggerType.PrimeLog_4));
			Assert.Null(objUtil.IndexToLoggerString((int)enLoggerType.MaxLoggerTypes));
			Assert.Equal(0x3F, objUtil.OptsToChannelConfig(0x0003));
			Assert.Equal(0x04, objUtil.OptsToChannelConfig(0x0101));
			Assert.Null(objUtil.OptsToLoggerType(0x0040));
			Assert.Equal(0, objUtil.OptsToChannelConfig(0x0040));
		}

		/// <summary>
		/// Sensor numbers, table positions, ranges and pressure ratings; an unknown sensor number
		/// gives the default sensor 11 and range 100.
		/// </summary>
		[Fact]
		public void AnalogueSensorTableLooksUpByNumberNameAndRating()
		{
			PLUtility objUtil = PLUtility.Instance;
			Assert.Equal(6, objUtil.SensorNumberToIndex(36, true));
			Assert.Equal(PLUtility.DEFAULT_ANASENS, objUtil.SensorNumberToIndex(99, true));
			Assert.Equal(30.59f, objUtil.SensorNumberToRange(12));
			Assert.Equal(100f, objUtil.SensorNumberToRange(99));
			Assert.Equal(15, objUtil.IndexToSensorNumber((int)enAnaSens.CURRENT_20MA, true));
			Assert.Equal((int)enSens.SENS_VOLTAGE, objUtil.IndexToSensorType((int)enAnaSens.VOLTAGE_2V));
			Assert.Equal("0-2V", objUtil.IndexToSensorDeascription((int)enAnaSens.VOLTAGE_2V));
			Assert.Equal(6, objUtil.SensorNameToIndex("2 Bar pressure transducer"));
			Assert.Equal(sAppGroup.enAppGroup.AG_DEPTHTRANS, objUtil.SensorIndexToAppGroup((int)enAnaSens.DEPTH_1BAR));
			Assert.Equal(4, objUtil.SensorToPresRating(13));
			Assert.Equal(13, objUtil.PresRatingToSensor(4));
			Assert.Equal("5 Bar", objUtil.SensorToPresRatingString(13));
		}

		/// <summary>
		/// Flow meters are found by sensor number, not position (PR7, number 25, sits 8th); the
		/// meter type is the configuration byte >> 3, 1 for an unknown meter.
		/// </summary>
		[Fact]
		public void FlowMeterTableLooksUpBySensorNumber()
		{
			PLUtility objUtil = PLUtility.Instance;
			Assert.Equal("PR7", objUtil.FlowMeterName(25));
			Assert.Equal("", objUtil.FlowMeterName(99));
			Assert.Equal(7, objUtil.SensorNumberToIndex(25, false));
			Assert.Equal("PR7", objUtil.IndexToMeterName(7));
			Assert.Equal("", objUtil.IndexToMeterName(-1));
			Assert.Equal(5, objUtil.FlowMeterNameToSensorNumber("Kent HRPPU 100"));
			Assert.Equal(8, objUtil.SensorNumberToMeterType(7));
			Assert.Equal(1, objUtil.SensorNumberToMeterType(5));
			Assert.Equal(1, objUtil.SensorNumberToMeterType(99));
			Assert.Equal(8, objUtil.IndexToMeterType(7));
			Assert.Equal(3, objUtil.FCALToIndex("5"));
			Assert.Equal(4, objUtil.DefFCalToIndex(10f));
		}

		/// <summary>
		/// Interval indexes, seconds and sample periods; the nearest interval keeps the earlier
		/// entry on a tie (45 s is as near 30 s as 60 s).
		/// </summary>
		[Fact]
		public void MeasurementIntervalsConvertBetweenIndexSecondsAndSamplePeriod()
		{
			PLUtility objUtil = PLUtility.Instance;
			Assert.Equal(16, objUtil.MeasIntToIndex(900));
			Assert.Equal(0, objUtil.MeasIntToIndex(7));
			Assert.Equal(900, objUtil.IndexToMeasInt(16));
			Assert.Equal(9, objUtil.ApproxMeasIntToIndex(45));
			Assert.Equal(10, objUtil.ApproxMeasIntToIndex(50));
			Assert.Equal(18, objUtil.MeasIntToSampPer(16));
			Assert.Equal(900, objUtil.SampleSeconds[18]);
			Assert.Equal(12, objUtil.SampPerToIndex(60));
			Assert.Equal(14, objUtil.MeasureInterval[16].AnalogueSamplePercentage);
		}

		/// <summary>
		/// Channels of the second group use the CVRs of the first; analogue channels have no total.
		/// </summary>
		[Fact]
		public void CvrsMapToChannelFunctionAndSize()
		{
			PLUtility objUtil = PLUtility.Instance;
			Assert.Equal(6, objUtil.ChannelToCVR(enChanNum.CHANNEL_DIG2B, enLogFuncType.FUNC_TOTAL));
			Assert.Equal(13, objUtil.ChannelToCVR(enChanNum.CHANNEL_ANA2, enLogFuncType.FUNC_MAXIMUM));
			Assert.Equal(0, objUtil.ChannelToCVR(enChanNum.CHANNEL_ANA1, enLogFuncType.FUNC_TOTAL));
			Assert.Equal((int)enChanNum.CHANNEL_ANA1, objUtil.CVRToChannel(12));
			Assert.Equal((int)enLogFuncType.FUNC_MAXIMUM, objUtil.CVRToFuncType(9));
			Assert.Equal(2, objUtil.CVRToDataSize(1));
			Assert.Equal(1, objUtil.CVRToDataSize(12));
			Assert.Equal("Digital B minimum", objUtil.CVRToFunctionName(10));
			Assert.Null(objUtil.CVRToFunctionName(15));
			foreach (sCVRFunction objFunction in objUtil.CVRFunction)
				Assert.Equal((eCVRNumber)objFunction.CVR, objFunction.CVRNumber);
		}
		#endregion

		#region Event log
		static byte[] EventRecord(uint a_ulTime, int a_intCode, int a_intState, byte a_bytCVR, ushort a_usRaw)
		{
			byte[] bytRecord = new byte[8];
			BitConverter.GetBytes(a_ulTime).CopyTo(bytRecord, 0);
			bytRecord[4] = (byte)((a_intState << 3) | a_intCode);
			bytRecord[5] = a_bytCVR;
			BitConverter.GetBytes(a_usRaw).CopyTo(bytRecord, 6);
			return bytRecord;
		}

		/// <summary>
		/// Records as ReadEventLog passes them: a high threshold on analogue 1 of slave 0, a low one
		/// on analogue 1 of slave 1 (channel 5), a change of state of digital 1a, a system event.
		/// The default 10 bar transducer gives raw / 100 * 101.97. An end time of 0 sets no upper
		/// bound, so the newest entry, the system event, is found.
		/// </summary>
		[Fact]
		public void EventLogQueriesFindEntriesByTypeCvrAndTime()
		{
			Logger objLogger = new Logger();
			objLogger.LoggChannel[2].m_objLoggerData[0].mEvent[0].HighThreshold = 7.5f;
			objLogger.LoggChannel[5].m_objLoggerData[0].mEvent[0].LowThreshold = 1.25f;
			EventLog objLog = objLogger.EventLog;
			byte[][] bytRecords = { EventRecord(1000, 3, 1, 12, 500), EventRecord(2000, 3, 2, 12, 100), EventRecord(3000, 2, 0, 16, 0), EventRecord(4000, 1, 0, 0, 0) };
			for (int i = 0; i < bytRecords.Length; i++)
				Assert.Equal(i + 1, objLog.AppendData(i == 1 ? 1 : 0, objLogger, ref bytRecords[i]));

			int intThreshold = (int)EventType.Event_Threshold;
			Assert.Equal(2, objLog.NumEntries(intThreshold));
			Assert.Equal(1, objLog.NumEntries((int)EventType.Event_ChangeOfState));
			Assert.Equal(1, objLog.NumEntries((int)EventType.Event_System));
			Assert.Equal(2, objLog.NumEntries(intThreshold, 0, 0, 0));
			Assert.Equal(1, objLog.NumEntries(intThreshold, 0, 1500, 4000));
			Assert.Equal(1, objLog.NumEntries((int)EventType.Event_System, 0, 0, 0));

			EventLogEntry[] objFound = new EventLogEntry[4];
			Assert.Equal(2, objLog.FindEntries(intThreshold, 12, 0, 0, ref objFound));
			Assert.Equal(0, objLog.FindEntries(intThreshold, 13, 0, 0, ref objFound));
			Assert.Equal(1, objLog.FindEntries((int)EventType.Event_System, 0, 0, 0, ref objFound));
			Assert.Equal(2, objLog.FindEntries(intThreshold, ref objFound));
			EventLogEntry objHigh = objFound[0];
			Assert.Equal(new DateTime(2000, 1, 1, 0, 16, 40), objHigh.m_dtDateTime);
			Assert.Equal((int)ThresholdEventState.ThresholdEventState_High, objHigh.EventState);
			Assert.Equal(2, objHigh.m_intChannel);
			Assert.Equal(7.5, objHigh.m_dblThreshold);
			Assert.Equal(5 * (double)101.97f, objHigh.m_dblValue, 1e-9);
			Assert.Equal(5, objFound[1].m_intChannel);
			Assert.Equal(1.25, objFound[1].m_dblThreshold);
			Assert.Equal((double)101.97f, objFound[1].m_dblValue, 1e-9);

			EventLogEntry objEntry = null;
			Assert.Equal(2, objLog.GetEntry(2, ref objEntry));
			Assert.Equal(EventType.Event_ChangeOfState, objEntry.EventType);
			Assert.Equal(0, objEntry.m_intChannel);
			Assert.Equal(-1, objLog.GetEntry(4, ref objEntry));
		}
		#endregion

		#region Sensor calibration
		/// <summary>
		/// The logger marks no value 0x8282, over range 0x7F7F and under range 0x8181 in the low
		/// 16 bits (16-bit data reaches the sensor sign-extended).
		/// </summary>
		[Theory]
		[InlineData(enAnaSensType.SENSTYPE_TRANSDUCER)]
		[InlineData(enAnaSensType.SENSTYPE_CURRENT)]
		public void SensorsReportTheLoggerRangeMarkers(enAnaSensType a_enType)
		{
			AnalogueSensor objSensor = new AnalogueSensor();
			objSensor.SetSensor(a_enType);

			Assert.Equal(Logger.FLOAT_NO_VALUE, objSensor.Sensor.CalPressureValue(0xFFFF8282u, true, true));
			Assert.Equal(Logger.FLOAT_OVER_RANGE, objSensor.Sensor.CalPressureValue(0x7F7Fu, true, true));
			Assert.Equal(Logger.FLOAT_UNDER_RANGE, objSensor.Sensor.CalPressureValue(0xFFFF8181u, true, true));
		}

		/// <summary>
		/// PCAL 10000 (factor 1), ground level 1.5, offset 100, gain 2, range 10: raw 2100 gives
		/// (2100 - 100) / 2 * 10 + 1.5; without offset and ground 2100 / 2 * 10; raw 0xFFFFFFF6 is
		/// -10; a zero reading skips scaling but not the ground level. Non-linearity 4096 adds
		/// -0.16 x (x - 1) for x = 1000 to the raw less offset: (2000 - 159840) / 2 * 10 + 1.5.
		/// </summary>
		[Fact]
		public void TransducerScalesRawReadings()
		{
			TransducerSensor objSensor = new TransducerSensor(10000f, 1.5f, 100f, 2f, 10f);
			Assert.Equal(10001.5, objSensor.CalPressureValue(2100, true, true));
			Assert.Equal(10500.0, objSensor.CalPressureValue(2100, false, false));
			Assert.Equal(-50.0, objSensor.CalPressureValue(0xFFFFFFF6u, false, false));
			Assert.Equal(1.5, objSensor.CalPressureValue(100, true, true));
			objSensor.NonLinear = 4096f;
			Assert.Equal(-789198.5, objSensor.CalPressureValue(2100, true, true), 1e-6);
		}

		/// <summary>
		/// A new sensor's readings go through its application, the flow application, which passes
		/// them on. A program's own application that doubles readings halves values on the way back.
		/// </summary>
		[Fact]
		public void AnalogueSensorTakesReadingsThroughItsApplicationBothWays()
		{
			AnalogueSensor objSensor = new AnalogueSensor();
			objSensor.Sensor = new TransducerSensor(10000f, 1.5f, 100f, 2f, 10f);
			objSensor.SetApplication(enAnaApp.APP_FLOW);
			Assert.Equal(10001.5, objSensor.CalAnalogueValue(2100, true, true));

			objSensor.Application = new DoublingApplication();
			Assert.Equal(20003.0, objSensor.CalAnalogueValue(2100, true, true));
			Assert.Equal(2100, objSensor.UnCalAnalogueValue(20003.0, true, true));
		}

		class DoublingApplication : AnalogueApplication
		{
			public override double CalAppValue(double a_dblValue) { return a_dblValue * 2; }
			public override double UnCalAppValue(double a_dblValue) { return a_dblValue / 2; }
		}

		/// <summary>
		/// Gain 320/16 = 20 and internal offset 32/16 = 2 counts: raw 14 is (14 - 2) / 20 * 20 =
		/// 12 mA; offset 400 makes 4-20 mA span MinScale 2 to FullScale 10: (12 - 4) * 8 / 16 + 2.
		/// UnCal is the reverse.
		/// </summary>
		[Fact]
		public void CurrentSensorMapsTheLoopOntoItsScale()
		{
			CurrentSensor objSensor = new CurrentSensor(20f, 10f, 400f, 320u, 1u, 32u);
			objSensor.MinScale = 2f;
			Assert.Equal(6.0, objSensor.CalPressureValue(14, true, true), 1e-9);
			Assert.Equal(14, objSensor.UnCalPressureValue(6.0, true, true));
		}

		/// <summary>
		/// Gain 32768/16 = 2048: raw 1024 is 1 V. A 2 V sensor (range 1) with offset 10 % and
		/// scale 1-10: (1 - 0.1) * 9 / (2 - 0.1) + 1. A 5 V sensor (range 69.8) first multiplies by
		/// 1 + range * 1000 / impedance, 2 for impedance 69800: (2 - 0) * 10 / 5 = 4.
		/// </summary>
		[Fact]
		public void VoltageSensorScalesVoltsOntoItsSpan()
		{
			VoltageSensor objSensor = new VoltageSensor(1f, 10f, 10f, 32768u, 1u, 0u);
			objSensor.MinScale = 1f;
			Assert.Equal(0.9 * 9 / 1.9 + 1, objSensor.CalPressureValue(1024, true, true), 1e-6);
			objSensor = new VoltageSensor(69.8f, 10f, 0f, 32768u, 69800u, 0u);
			Assert.Equal(4.0, objSensor.CalPressureValue(1024, true, true), 1e-6);
			Assert.Equal(1024, objSensor.UnCalPressureValue(4.0, true, true));
		}

		/// <summary>
		/// Battery levels give volts on a straight line through the two calibration readings: the
		/// aux battery's 6 V reading 6 V, its 9 V reading 9 V, as for the modem battery.
		/// </summary>
		[Fact]
		public void BatteryStateGivesVoltsBetweenTheCalibrationReadings()
		{
			BatteryNVR objBattery = new BatteryNVR();
			objBattery.Aux6V = 300;
			objBattery.Aux9V = 360;
			Assert.Equal(9f, objBattery.BatteryState(360, 3), 4);
			Assert.Equal(6f, objBattery.BatteryState(300, 3), 4);
		}

		/// <summary>
		/// Digital channels scale raw counts by m1/3200 plus c1, then by the application: flow
		/// (6400 * 457 / 3200 + 4) * 2.5 litres; rain gauge 15 tips * 0.2; a pump only scales. A
		/// new digital sensor has its flow meter, 1 litre a pulse.
		/// </summary>
		[Fact]
		public void DigitalChannelsScaleCountsThroughTheirApplication()
		{
			Assert.Equal(6400.0, new DigitalSensor().CalDigitalValue(6400, eCVRNumber.cvr3));

			Logger objLogger = new Logger();
			Channel objFlow = objLogger.LoggChannel[0];
			FlowMeter objMeter = (FlowMeter)objFlow.DigSensor.Application;
			objMeter.m_usM1 = 457;
			objMeter.m_usC1 = 4;
			objMeter.FCAL = 2.5f;
			Assert.Equal(2295.0, objFlow.CalValue(6400, true, true, eCVRNumber.cvr3), 1e-9);
			Assert.Equal(6400, objFlow.UnCalValue(2295f, true, true, eCVRNumber.cvr3));

			Channel objRain = objLogger.LoggChannel[1];
			objRain.DigSensor.SetApplication(CmdHostDigitalInfo.enDigApp.APP_RAINGAUGE);
			((RainGauge)objRain.DigSensor.Application).HeightPerTip = 0.2f;
			Assert.Equal(3.0, objRain.CalValue(15, true, true, eCVRNumber.cvr8), 1e-6);
			Assert.Equal(15, objRain.UnCalValue(3f, true, true, eCVRNumber.cvr8));

			Channel objPump = objLogger.LoggChannel[3];
			objPump.DigSensor.SetApplication(CmdHostDigitalInfo.enDigApp.APP_PUMP);
			Assert.Equal(10.0, objPump.CalValue(10, true, true, eCVRNumber.cvr3));
		}
		#endregion

		#region Time
		/// <summary>
		/// Logger and Julian times count seconds from 1 Jan 2000 00:00 local time; 2025 starts
		/// 9132 days (25 years, 7 of them leap) after it.
		/// </summary>
		[Fact]
		public void LoggerTimesAreSecondsSince2000()
		{
			JulianConversion objConvert = new JulianConversion();
			Assert.Equal(new DateTime(2000, 1, 1), objConvert.JulianToDateTime(objConvert.LoggerTimeToJulian(0)));
			Assert.Equal(new DateTime(2025, 1, 1, 1, 1, 1), objConvert.JulianToDateTime(objConvert.LoggerTimeToJulian(9132u * 86400u + 3661u)));

			uint ulNow = objConvert.GetCurTimeLoggerFormat();
			Assert.InRange((objConvert.JulianToDateTime(ulNow) - DateTime.Now).TotalSeconds, -2.0, 0.0);
			Assert.InRange(objConvert.GetCurrentJulianTime(), ulNow, ulNow + 2);
			Assert.InRange(objConvert.GetCurTimeLoggerFormat(3600), ulNow + 3600, ulNow + 3602);
		}
		#endregion
	}
}
