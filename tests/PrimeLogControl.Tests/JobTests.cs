/*
 * Runs the Logger jobs (WriteConfig, ReadConfig, ReadBack, ReadCurrentValues, AutoCal, SetEvents)
 * against a LoggerSimulator reached over a local TCP port, then checks results through a second
 * Logger that reads the device back, so nothing passes between writer and reader except through
 * the device. xUnit builds a new JobTests for every test, so each test gets a fresh simulator with
 * the calibration NVR set, and Dispose releases it afterwards. Configured builds the usual
 * write-side logger, ReadBackLogger opens and reads a separate one, and CloseMessageBox dismisses
 * windows left open by interactive steps. Parallel test runs are switched off for the assembly, so
 * one test's open-forms checks do not see another test's windows.
 */
using System;
using System.Collections;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using DalleRex.CommonData;
using DalleRex.PrimeLogComms;
using DalleRex.PrimeLogControl;
using PrimeLogSimulator;
using Valmebex.SerialComms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PrimeLogControl.Tests
{
	/// <summary>
	/// The logger jobs, run as a program runs them against the logger stand-in (a PrimeLog 2).
	/// </summary>
	public class JobTests : IDisposable
	{
		/// <summary>
		/// Created per test instance and disposed in Dispose, so every test starts with a device
		/// holding no logged values or events from another test.
		/// </summary>
		private readonly LoggerSimulator m_objDevice = new LoggerSimulator(4711, 0x002, 0x25, 0x01, 1, 1);
		/// <summary>
		/// Used both as the LoggChannel index and as the channel argument of AutoCal.
		/// </summary>
		private const int ANA = (int)enChanNum.CHANNEL_ANA1;

		/// <summary>
		/// Runs before every test, because xUnit constructs the class once per test.
		/// </summary>
		public JobTests()
		{
			// Factory calibration: PCAL 25600 / 2.56 = 10000.
			m_objDevice.SetNvr(0, 444, 0x00, 0x64);
		}

		public void Dispose()
		{
			m_objDevice.Dispose();
		}

		private Logger NewLogger()
		{
			return new Logger(new SerialPortSettings { PortName = "127.0.0.1:" + m_objDevice.Port });
		}

		/// <summary>
		/// A logger with a 1.5 bar transducer (range 15.30 m) on Analogue 1, its average logged every
		/// 15 minutes cyclically, under the given application.
		/// </summary>
		private Logger Configured(enAnaApp a_enApp)
		{
			Logger objLogger = NewLogger();
			objLogger.NewConfig = true;
			// Host information version 2 carries the sensor numbers.
			objLogger.Version = 2;
			objLogger.SiteName = "Reservoir";
			Channel objChannel = objLogger.LoggChannel[ANA];
			objChannel.ChannelAvailable = true;
			objChannel.AnaSensor.SetSensor(5);
			objChannel.AnaSensor.SetApplication(a_enApp);
			objChannel.SetMeasType(LoggingFunctionEnum.PressureType);
			LoggerData objAverage = objChannel.m_objLoggerData[(int)enLogFuncType.FUNC_AVERAGE];
			// 900 s maps to interval index 16 in the measurement interval table.
			objAverage.MeasurementInterval = PLUtility.Instance.MeasIntToIndex(900);
			objAverage.LoggingMode = enLogFuncMode.LOG_CYCLIC;
			return objLogger;
		}

		/// <summary>
		/// The read is asserted here, so a failing ReadConfig fails the calling test at this point,
		/// before any of its own checks run.
		/// </summary>
		private Logger ReadBackLogger()
		{
			Logger objReader = NewLogger();
			Assert.Equal(enComms.COMMS_NO_ERR, objReader.ReadConfig(false, true));
			return objReader;
		}

		/// <summary>
		/// Closes the message box an interactive step leaves open, as its user would, and returns
		/// its caption.
		/// </summary>
		internal static string CloseMessageBox()
		{
			// Polls up to 100 times at 50 ms, about 5 s, and returns null if no form opens in that
			// time. The forms list is copied with ToArray because closing a form changes
			// OpenForms. Close goes through Invoke because the form belongs to the thread that
			// created it. Only the first form found is closed.
			for (int i = 0; i < 100; i++, Thread.Sleep(50))
			{
				foreach (Form objForm in Application.OpenForms.Cast<Form>().ToArray())
				{
					string strCaption = objForm.Text;
					objForm.Invoke(new Action(objForm.Close));
					return strCaption;
				}
			}
			return null;
		}

		[Fact]
		public void WriteConfig_ThenReadConfig_GivesTheProgrammedSettingsBack()
		{
			Logger objLogger = Configured(enAnaApp.APP_PRESSURE);
			objLogger.Notes = "Inlet chamber";
			objLogger.TestName = "Night flow";
			objLogger.Node = "N12";
			objLogger.DMA = "DMA7";
			objLogger.GridRefEast = "412345";
			objLogger.GridRefNorth = "298765";
			objLogger.PhoneNumbersToDial[1] = "01234567890";
			Event objEvent = objLogger.LoggChannel[ANA].m_objLoggerData[(int)enLogFuncType.FUNC_AVERAGE].mEvent[0];
			objEvent.EventType = enEventType.EVENT_GTTHRES;
			objEvent.cvr = (byte)PLUtility.Instance.ChannelToCVR(enChanNum.CHANNEL_ANA1, enLogFuncType.FUNC_AVERAGE);
			objEvent.HighThreshold = 9.18f;
			Assert.Equal(enComms.COMMS_NO_ERR, objLogger.WriteConfig(true, true));

			Logger objReader = ReadBackLogger();
			Assert.Equal("Reservoir", objReader.SiteName);
			Assert.Equal("Inlet chamber", objReader.Notes);
			Assert.Equal(new[] { "Night flow", "N12", "DMA7", "412345", "298765" },
				new[] { objReader.TestName, objReader.Node, objReader.DMA, objReader.GridRefEast, objReader.GridRefNorth });
			// The phone number field can come back padded with NUL characters, so they are trimmed
			// before comparing.
			Assert.Equal("01234567890", objReader.PhoneNumbersToDial[1].TrimEnd('\0'));
			Channel objChannel = objReader.LoggChannel[ANA];
			Assert.Equal(5, objChannel.AnaSensor.SensorIndex);
			Assert.Equal(enAnaApp.APP_PRESSURE, objChannel.AnaSensor.ApplicationInt);
			// PCAL here comes from the factory calibration set in the constructor, not from
			// anything this test writes.
			Assert.Equal(10000f, objChannel.AnaSensor.Sensor.PCAL, 1);
			LoggerData objAverage = objChannel.m_objLoggerData[(int)enLogFuncType.FUNC_AVERAGE];
			Assert.Equal(PLUtility.Instance.MeasIntToIndex(900), objAverage.MeasurementInterval);
			Assert.Equal(enLogFuncMode.LOG_CYCLIC, objAverage.LoggingMode);
			Event objRead = objAverage.mEvent[0];
			Assert.Equal(enEventType.EVENT_GTTHRES, objRead.EventType);
			Assert.Equal(9.18, objRead.HighThreshold, 1);
		}

		[Fact]
		public void RefusedWrites_GiveTheirOwnErrorCodes()
		{
			Logger objLogger = Configured(enAnaApp.APP_PRESSURE);
			Assert.Equal(enComms.COMMS_NO_ERR, objLogger.WriteConfig(true, true));
			// Once the simulator refuses writes, the first failing step is reported by its own
			// code: the site information for WriteConfig, the host information for AutoCal.
			m_objDevice.ReadOnly = true;
			Assert.Equal(enComms.COMMS_SITEINFO_ERR, objLogger.WriteConfig(true, true));
			Assert.Equal(enComms.COMMS_WRITEHOST_ERR, objLogger.AutoCal(ANA, objLogger, true));
			// The first AutoCal leaves a message box open, and it must be closed before the next
			// call.
			CloseMessageBox();
			// An offset that was not written is not confirmed.
			Assert.Equal(enComms.COMMS_WRITEHOST_ERR, objLogger.AutoCal(ANA, objLogger, false));
			// The one-second wait gives the second AutoCal time to open a window if it were going
			// to, so the empty check means it opened none.
			Thread.Sleep(1000);
			Assert.Empty(Application.OpenForms);
		}

		[Fact]
		public void ReadBack_DownloadsLoggedValuesInEngineeringUnitsWithTheirTimesAndDerivesTheTotal()
		{
			// The V-notch application makes the average come back as flow rather than head.
			Logger objLogger = Configured(enAnaApp.APP_VNOTCHWEIR);
			LoggerData objTotal = objLogger.LoggChannel[ANA].m_objLoggerData[(int)enLogFuncType.FUNC_TOTAL];
			objTotal.MeasurementInterval = PLUtility.Instance.MeasIntToIndex(3600);
			objTotal.LoggingMode = enLogFuncMode.LOG_CYCLIC;
			Assert.Equal(enComms.COMMS_NO_ERR, objLogger.WriteConfig(true, true));
			uint uiProgrammed = m_objDevice.LoggerTime;
			// Twelve quarter hours hold two whole hours whatever the minute of programming.
			m_objDevice.AddLoggedValues(0, 12, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12);
			// A high threshold event (code 3, state 1) on the analogue average register.
			m_objDevice.AddEvent(0, uiProgrammed + 60, 3 | (1 << 3), 12, 2);

			Logger objReader = ReadBackLogger();
			ArrayList objRead = new ArrayList();
			int intSteps = 0, intAllRead = 0;
			objReader.DataRead += (sender, objFunction) => objRead.Add(objFunction);
			objReader.AllDataRead += (sender, e) => intAllRead++;
			objReader.ProgressBarUpdate += (sender, e) => { if (e.ProgressType == enProgressType.PROGRESS_PERFORMSTEP) intSteps++; };
			Assert.Equal(enComms.COMMS_NO_ERR, objReader.ReadBack(true, true, false));
			Assert.Equal(1, intAllRead);
			// Single also asserts that exactly one threshold entry was logged.
			EventLogEntry objEntry = objReader.EventLog.EventLogEntries.Cast<EventLogEntry>().Single(e => e.EventType == EventType.Event_Threshold);
			Assert.Equal(ANA, objEntry.m_intChannel);
			Assert.Equal(new JulianConversion().JulianToDateTime(uiProgrammed + 60), objEntry.m_dtDateTime);
			// Raw 2 is calibrated through the same channel and CVR, so the entry's value follows
			// the channel's settings.
			Assert.Equal(objReader.LoggChannel[ANA].CalValue(2, true, true, eCVRNumber.cvr12), objEntry.m_dblValue);
			Assert.True(intSteps > 0);

			Channel objChannel = objReader.LoggChannel[ANA];
			ArrayList objData = objReader.GetLogData(new[] { ReadingsTypeEnum.Average, ReadingsTypeEnum.Minimum, ReadingsTypeEnum.Maximum, ReadingsTypeEnum.Total }, "");
			// The average is picked out as the function whose first block has 15-minute steps.
			LoggingFunction objAverage = objData.Cast<LoggingFunction>().Single(f => f.Blocks[0].Interval == TimeSpan.FromMinutes(15));
			LoggedDataBlock objBlock = objAverage.Blocks[0];
			Assert.Equal(12, objBlock.Values.Length);
			// The weir's flow from the head: raw 1 is 1 / 100 * 15.30 = 0.153 m of head.
			Assert.Equal(objChannel.AnaSensor.Application.CalAppValue(0.153), objBlock.Values[0], 3);
			Assert.True(objBlock.Values[7] > objBlock.Values[0]);
			// Logging starts on the first whole interval after programming.
			DateTime dtmFirst = new JulianConversion().JulianToDateTime(uiProgrammed + 900 - uiProgrammed % 900);
			Assert.Equal(dtmFirst, objBlock.TimeOf(0));
			Assert.Equal(dtmFirst.AddMinutes(7 * 15), objBlock.TimeOf(7));

			// The hourly total is derived from the average, not read from the logger: each hour
			// after the first sums the quarter-hour flows that end within it.
			LoggerData objFlow = objChannel.m_objLoggerData[(int)enLogFuncType.FUNC_AVERAGE];
			LoggerData objTotalRead = objChannel.m_objLoggerData[(int)enLogFuncType.FUNC_TOTAL];
			Assert.True(objTotalRead.Readings >= 2);
			for (int k = 1; k < objTotalRead.Readings; k++)
			{
				long lngEnd = objTotalRead.Start + 3600L * k;
				// Each hour window is (end - 3600, end]. With a total Start of 3600 and k = 1, it
				// sums the averages timed after 3600 up to and including 7200.
				double dblSum = Enumerable.Range(0, objFlow.Readings).Where(i => objFlow.Start + 900L * i <= lngEnd && objFlow.Start + 900L * i > lngEnd - 3600)
					.Sum(i => objFlow.Data[i]);
				Assert.Equal(dblSum, objTotalRead.Data[k], 6);
			}
			// Before deriving, the transducer's heads are handed on as they were logged.
			LoggingFunction objHeads = (LoggingFunction)objRead[0];
			Assert.Equal(DataUnitsEnum.UnitsMetres, (DataUnitsEnum)objHeads.DataUnits);
			// Index 7 holds raw 8: 8 / 100 * 15.30 = 1.224 m.
			Assert.Equal(1.224, objHeads.Blocks[0].Values[7], 3);
		}

		[Fact]
		public void ReadBack_FromAStartDate_ReadsTheValuesLoggedSinceIt()
		{
			Assert.Equal(enComms.COMMS_NO_ERR, Configured(enAnaApp.APP_PRESSURE).WriteConfig(true, true));
			m_objDevice.AddLoggedValues(0, 12, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12);
			Logger objReader = ReadBackLogger();
			Assert.Equal(enComms.COMMS_NO_ERR, objReader.ReadBack(true, true, false));
			LoggerData objAverage = objReader.LoggChannel[ANA].m_objLoggerData[(int)enLogFuncType.FUNC_AVERAGE];
			// The ninth reading is eight 900 s steps after the first.
			uint uiNinth = objAverage.Start + 8 * 900;

			// Setting Start makes the second ReadBack fetch only what was logged from that time
			// on, so the data begins at raw 9.
			objReader.Start = uiNinth;
			Assert.Equal(enComms.COMMS_NO_ERR, objReader.ReadBack(true, true, false));
			Assert.Equal(uiNinth, objAverage.Start);
			Assert.Equal(new double[] { 9, 10, 11, 12 }.Select(d => objReader.LoggChannel[ANA].CalValue((long)d, true, true, eCVRNumber.cvr12)), objAverage.Data.Cast<double>());
		}

		[Fact]
		public void ReadConfig_GivesTheEarliestUnreadTime_PastAFunctionWithNoInterval()
		{
			Assert.Equal(enComms.COMMS_NO_ERR, Configured(enAnaApp.APP_PRESSURE).WriteConfig(true, true));
			// One hour before the simulator's current time.
			uint uiStart = m_objDevice.LoggerTime - 3600;
			m_objDevice.SetLoggingFunction(0, 12, (byte)PLUtility.Instance.MeasIntToIndex(900), 0x23, uiStart, 0);
			// CVR 13 has interval 0; the test expects LastRead to pass over it and still take the
			// start of CVR 12.
			m_objDevice.SetLoggingFunction(0, 13, 0, 0x23, uiStart, 0);
			Assert.Equal((uint)new JulianConversion().LoggerTimeToJulian(uiStart), ReadBackLogger().LastRead);
		}

		[Fact]
		public void ReadBack_OfACyclicLoggerBefore2_4_LinksEachFunctionsBlocksIntoARingOfItsOwn()
		{
			using (LoggerSimulator objOld = new LoggerSimulator(4712, 0x002, 0x23, 0x01, 1, 1))
			{
				SerialPortSettings objPort = new SerialPortSettings { PortName = "127.0.0.1:" + objOld.Port };
				Logger objReader = new Logger(objPort);
				objReader.NewConfig = true;
				objReader.Version = 2;
				Assert.Equal(enComms.COMMS_NO_ERR, objReader.WriteConfig(true, true));
				foreach (byte bytCvr in new byte[] { 12, 13 })
					objOld.SetLoggingFunction(0, bytCvr, (byte)PLUtility.Instance.MeasIntToIndex(900), 0x23, objOld.LoggerTime, 100);
				// Block bitmaps: CVR 12 owns blocks 8 and 16, CVR 13 blocks 24 and 32 (bit 0 of bytes 1 to 4).
				RxTx objLink = new RxTx();
				objLink.SetUpConnection(objPort);
				Assert.True(objLink.Serial.Connect());
				foreach (int intByte in new[] { 11 * 240 + 1, 11 * 240 + 2, 12 * 240 + 3, 12 * 240 + 4 })
				{
					CmdRam objBit = new CmdRam();
					objBit.Update(65578 + intByte);
					Assert.Equal(RxTx.LoggerResponse.RESPONSE_OK, objLink.Set(objBit));
				}
				// The raw link is closed before the Logger's own jobs connect to the same
				// simulator.
				objLink.Serial.Disconnect();

				Assert.Equal(enComms.COMMS_NO_ERR, objReader.ReadConfig(false, true));
				Assert.Equal(enComms.COMMS_NO_ERR, objReader.ReadBack(true, true, false));

				// Each record's link sits after its 2044 data bytes, from 0x20000 in records of 2046.
				Assert.True(objLink.Serial.Connect());
				Func<int, short> objLinkOf = intBlock =>
				{
					CmdRam objRam = new CmdRam();
					objRam.Address = (uint)(0x20000 + intBlock * 2046 + 2044);
					objRam.Length = 2;
					Assert.Equal(RxTx.LoggerResponse.RESPONSE_OK, objLink.Read(objRam));
					return BitConverter.ToInt16(objRam.Data, 0);
				};
				// Block 8 links to 16 and 16 back to 8, and 24 and 32 link to each other, so each
				// CVR's two blocks form a ring of their own.
				Assert.Equal(new short[] { 16, 8, 32, 24 }, new[] { 8, 16, 24, 32 }.Select(objLinkOf));
				objLink.Serial.Disconnect();
			}
		}

		[Fact]
		public void ReadBack_StopsOnALowLoggerBattery()
		{
			Assert.Equal(enComms.COMMS_NO_ERR, Configured(enAnaApp.APP_PRESSURE).WriteConfig(true, true));
			Logger objReader = ReadBackLogger();
			// Battery calibration: 3 V reads 1000, 3.6 V reads 1600 (stored times 16); the logger
			// battery register reports under range.
			m_objDevice.SetNvr(0, 412, 0xE8, 0x03);
			m_objDevice.SetNvr(0, 420, 0x00, 0x64);
			// An under-range battery register makes ReadBack stop with COMMS_LOWBATTERY.
			m_objDevice.SetRegister(0, 18, BatteryLevel.LOGGER_UNDER_RANGE);
			Assert.Equal(enComms.COMMS_LOWBATTERY, objReader.ReadBack(true, true, false));
			// 1300 lies on the calibration line at 3 + 300 / 600 * 0.6 = 3.3 V, and ReadBack then
			// completes.
			m_objDevice.SetRegister(0, 18, 1300);
			Assert.Equal(enComms.COMMS_NO_ERR, objReader.ReadBack(true, true, false));
		}

		[Fact]
		public void ReadCurrentValues_CalibratesTheAverageOfTenZeroReadings()
		{
			Assert.Equal(enComms.COMMS_NO_ERR, Configured(enAnaApp.APP_PRESSURE).WriteConfig(true, true));
			// A zero reading of 50 counts on the 15.30 m transducer gives 50 / 100 * 15.30 = 7.65.
			m_objDevice.SetZeroReading(0, 50);
			Logger objReader = ReadBackLogger();
			Assert.Equal(enComms.COMMS_NO_ERR, objReader.ReadCurrentValues());
			Assert.Equal(7.65, objReader.LoggChannel[ANA].CurrentValue, 2);
			// Readings below zero are averaged too.
			m_objDevice.SetZeroReading(0, -50);
			Assert.Equal(enComms.COMMS_NO_ERR, objReader.ReadCurrentValues());
			// The negative count reaches AtoDCount as -50 and is not lost as an unsigned value.
			Assert.Equal(-50, objReader.AtoDCount);
			Assert.Equal(-7.65, objReader.LoggChannel[ANA].CurrentValue, 2);
		}

		[Fact]
		public void AutoCal_TakesTheZeroFromTheLoggerAndWritesTheOffset()
		{
			Assert.Equal(enComms.COMMS_NO_ERR, Configured(enAnaApp.APP_PRESSURE).WriteConfig(true, true));
			m_objDevice.SetZeroReading(0, 30);
			Logger objLogger = ReadBackLogger();
			// AutoCal is called on a disconnected Logger, passing that Logger as its own second
			// argument.
			objLogger.Disconnect();
			Assert.Equal(enComms.COMMS_NO_ERR, objLogger.AutoCal(ANA, objLogger, true));
			// The caption shows that the zero step finished with its confirmation message.
			Assert.Equal("Auto zero setting", CloseMessageBox());

			Logger objReader = ReadBackLogger();
			// The offset AutoCal computed is compared with the one a fresh Logger reads back, and
			// the next line asserts it is not zero.
			Assert.Equal(objLogger.LoggChannel[ANA].AnaSensor.Sensor.Offset, objReader.LoggChannel[ANA].AnaSensor.Sensor.Offset);
			Assert.NotEqual(0f, objReader.LoggChannel[ANA].AnaSensor.Sensor.Offset);
		}

		[Fact]
		public void SetEvents_WritesTriggersThatReadConfigReadsBack()
		{
			Logger objLogger = Configured(enAnaApp.APP_PRESSURE);
			Assert.Equal(enComms.COMMS_NO_ERR, objLogger.WriteConfig(true, true));
			Event objEvent = objLogger.LoggChannel[ANA].m_objLoggerData[(int)enLogFuncType.FUNC_AVERAGE].mEvent[0];
			objEvent.EventType = enEventType.EVENT_LTTHRES;
			objEvent.cvr = (byte)PLUtility.Instance.ChannelToCVR(enChanNum.CHANNEL_ANA1, enLogFuncType.FUNC_AVERAGE);
			objEvent.LowThreshold = 3.06f;
			// SetEvents writes the trigger after the configuration is in place, without writing
			// the whole configuration again.
			Assert.Equal(enComms.COMMS_NO_ERR, objLogger.SetEvents(0, true));

			Event objRead = ReadBackLogger().LoggChannel[ANA].m_objLoggerData[(int)enLogFuncType.FUNC_AVERAGE].mEvent[0];
			Assert.Equal(enEventType.EVENT_LTTHRES, objRead.EventType);
			// Compared to one decimal place, because the threshold is stored in raw counts and
			// converted back.
			Assert.Equal(3.06, objRead.LowThreshold, 1);
		}
	}
}
