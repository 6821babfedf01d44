using System;
using System.Linq;
using DalleRex.CommonData;
using DalleRex.PrimeLogControl;
using PrimeLogSimulator;
using Valmebex.SerialComms;
using Xunit;

namespace PrimeLogControl.Tests
{
	/// <summary>
	/// Jobs on the second slave (slave 1) of a PrimeLog 4.
	/// </summary>
	public class SecondSlaveTests : IDisposable
	{
		private LoggerSimulator m_objDevice;

		public void Dispose()
		{
			if (m_objDevice != null)
				m_objDevice.Dispose();
		}

		/// <summary>A stand-in logger (options 0x002 PrimeLog 2, 0x003 PrimeLog 4) and a Logger for it.</summary>
		private Logger Start(ushort a_usOptions, byte a_bytAnalogue, byte a_bytDigital)
		{
			m_objDevice = new LoggerSimulator(4711, a_usOptions, 0x24, 0x01, a_bytAnalogue, a_bytDigital);
			m_objDevice.SetNvr(0, 444, 0x00, 0x64);
			m_objDevice.SetNvr(1, 444, 0x00, 0x64);
			return NewLogger();
		}

		private Logger NewLogger()
		{
			Logger objLogger = new Logger(new SerialPortSettings { PortName = "127.0.0.1:" + m_objDevice.Port });
			objLogger.NewConfig = true;
			objLogger.Version = 2;
			objLogger.SiteName = "Second slave";
			return objLogger;
		}

		private Logger ReadBack()
		{
			Logger objReader = NewLogger();
			Assert.Equal(enComms.COMMS_NO_ERR, objReader.ReadConfig(false, true));
			return objReader;
		}

		/// <summary>Analogue 2, the analogue channel of slave 1, with a 1.5 bar transducer.</summary>
		private static Channel Analogue2(Logger a_objLogger)
		{
			Channel objChannel = a_objLogger.LoggChannel[(int)enChanNum.CHANNEL_ANA2];
			objChannel.ChannelAvailable = true;
			objChannel.AnaSensor.SetSensor(5);
			objChannel.SetMeasType(LoggingFunctionEnum.PressureType);
			return objChannel;
		}

		private static LoggerData Function(Logger a_objLogger, int a_intChannel, enLogFuncType a_enType)
		{
			return a_objLogger.LoggChannel[a_intChannel].m_objLoggerData[(int)a_enType];
		}

		/// <summary>A trigger in a slot of a channel's average, on the register of the slave's own channel.</summary>
		private static Event Trigger(Logger a_objLogger, int a_intChannel, enEventNum a_enSlot, enEventType a_enType, enChanNum a_enLocal)
		{
			Event objEvent = Function(a_objLogger, a_intChannel, enLogFuncType.FUNC_AVERAGE).mEvent[(int)a_enSlot];
			objEvent.EventType = a_enType;
			objEvent.cvr = (byte)PLUtility.Instance.ChannelToCVR(a_enLocal, enLogFuncType.FUNC_AVERAGE);
			return objEvent;
		}

		// ReadConfig and SetEvents put slave 1's triggers and outputs on its own channels and outputs.
		[Fact]
		public void TriggersOfTheSecondSlave_ComeBackOnItsChannelAndOutput()
		{
			const int DIG2A = (int)enChanNum.CHANNEL_DIG2A;
			Logger objLogger = Start(0x003, 2, 2);
			LoggerData objAverage = Function(objLogger, DIG2A, enLogFuncType.FUNC_AVERAGE);
			objAverage.MeasurementInterval = PLUtility.Instance.MeasIntToIndex(900);
			objAverage.LoggingMode = enLogFuncMode.LOG_CYCLIC;
			Trigger(objLogger, DIG2A, enEventNum.EVENT_INTERNAL, enEventType.EVENT_GTTHRES, enChanNum.CHANNEL_DIG1A).HighThreshold = 50;
			Event objOutput = Trigger(objLogger, DIG2A, enEventNum.EVENT_OUTPUT1, enEventType.EVENT_LTTHRES, enChanNum.CHANNEL_DIG1A);
			objOutput.LowThreshold = 20;
			objOutput.Output = 2;                       // the first output of slave 1
			objLogger.DigOutput[0].ActiveHigh = false;
			objLogger.DigOutput[2].ActiveHigh = true;
			Assert.Equal(enComms.COMMS_NO_ERR, objLogger.WriteConfig(true, true));

			Logger objReader = ReadBack();
			Event objRead = Function(objReader, DIG2A, enLogFuncType.FUNC_AVERAGE).mEvent[(int)enEventNum.EVENT_INTERNAL];
			Assert.Equal(enEventType.EVENT_GTTHRES, objRead.EventType);
			Assert.Equal(50, objRead.HighThreshold, 3);
			objRead = Function(objReader, DIG2A, enLogFuncType.FUNC_AVERAGE).mEvent[(int)enEventNum.EVENT_OUTPUT1];
			Assert.Equal(enEventType.EVENT_LTTHRES, objRead.EventType);
			Assert.Equal(2, objRead.Output);
			Assert.Equal(20, objRead.LowThreshold, 3);
			Assert.True(objReader.DigOutput[2].ActiveHigh);
		}

		// ReadAutoZero addresses the slave it is given.
		[Fact]
		public void ReadAutoZero_ReadsTheSlaveAskedFor()
		{
			Assert.Equal(enComms.COMMS_NO_ERR, Start(0x003, 2, 2).WriteConfig(true, true));
			m_objDevice.SetZeroReading(0, 100);
			m_objDevice.SetZeroReading(1, 250);
			int intZero = 0;
			Assert.Equal(enComms.COMMS_NO_ERR, ReadBack().ReadAutoZero(1, ref intZero));
			Assert.Equal(250, intZero);
		}

		// SetEvents addresses the slave it is given and selects slave 0 again.
		[Fact]
		public void SetEvents_SendsEachSlavesTriggersToItsOwnBoard()
		{
			const int ANA2 = (int)enChanNum.CHANNEL_ANA2;
			Logger objLogger = Start(0x003, 2, 2);
			Analogue2(objLogger);
			Assert.Equal(enComms.COMMS_NO_ERR, objLogger.WriteConfig(true, true));
			Trigger(objLogger, 0, enEventNum.EVENT_INTERNAL, enEventType.EVENT_GTTHRES, enChanNum.CHANNEL_DIG1A).HighThreshold = 50;
			Event objEvent = Trigger(objLogger, ANA2, enEventNum.EVENT_INTERNAL, enEventType.EVENT_GTTHRES, enChanNum.CHANNEL_ANA1);
			objEvent.HighThreshold = 9.18f;
			objEvent.DeadBand = 0.5f;
			Event objOutput = Trigger(objLogger, ANA2, enEventNum.EVENT_OUTPUT2, enEventType.EVENT_LTTHRES, enChanNum.CHANNEL_ANA1);
			objOutput.LowThreshold = 3.06f;
			objOutput.Output = 3;                       // the second output of slave 1
			Assert.Equal(enComms.COMMS_NO_ERR, objLogger.SetEvents(0, false));
			Assert.Equal(enComms.COMMS_NO_ERR, objLogger.SetEvents(1, true));

			Logger objReader = ReadBack();
			Assert.Equal(enEventType.EVENT_GTTHRES, Function(objReader, 0, enLogFuncType.FUNC_AVERAGE).mEvent[(int)enEventNum.EVENT_INTERNAL].EventType);
			Event[] objRead = Function(objReader, ANA2, enLogFuncType.FUNC_AVERAGE).mEvent;
			Assert.Equal(enEventType.EVENT_GTTHRES, objRead[(int)enEventNum.EVENT_INTERNAL].EventType);
			Assert.Equal(9.18, objRead[(int)enEventNum.EVENT_INTERNAL].HighThreshold, 1);
			Assert.Equal(0.5, objRead[(int)enEventNum.EVENT_INTERNAL].DeadBand, 1);
			Assert.Equal(3, objRead[(int)enEventNum.EVENT_OUTPUT2].Output);
			Assert.Equal(3.06, objRead[(int)enEventNum.EVENT_OUTPUT2].LowThreshold, 1);
		}

		// ReadCurrentValues selects slave 0 again when it stops on the second slave.
		[Fact]
		public void ReadCurrentValues_AbortedOnTheSecondSlave_LeavesTheFirstSelected()
		{
			Assert.Equal(enComms.COMMS_NO_ERR, Start(0x003, 2, 2).WriteConfig(true, true));
			Logger objReader = ReadBack();
			int intSteps = 0;
			// Ten zero readings a slave, one step each: step 11 is the second slave's first.
			objReader.ProgressBarUpdate += (sender, e) =>
			{
				if (e.ProgressType == enProgressType.PROGRESS_PERFORMSTEP && ++intSteps == 11)
					objReader.AbortClicked = true;
			};
			Assert.Equal(enComms.COMMS_ABORTED, objReader.ReadCurrentValues());
			objReader.AbortClicked = false;
			objReader.SiteName = "Moved";
			Assert.Equal(enComms.COMMS_NO_ERR, objReader.WriteConfig(true, true));
			Assert.Equal("Moved", ReadBack().SiteName);
		}

		// An abort while events are read ends both the event log read and the slave loop.
		[Fact]
		public void ReadBack_AbortedOnTheFirstEvent_ReadsNoFurtherEventsOfEitherSlave()
		{
			const int ANA1 = (int)enChanNum.CHANNEL_ANA1;
			Logger objLogger = Start(0x003, 2, 2);
			Channel objChannel = objLogger.LoggChannel[ANA1];
			objChannel.ChannelAvailable = true;
			objChannel.AnaSensor.SetSensor(5);
			objChannel.SetMeasType(LoggingFunctionEnum.PressureType);
			LoggerData objAverage = Function(objLogger, ANA1, enLogFuncType.FUNC_AVERAGE);
			objAverage.MeasurementInterval = PLUtility.Instance.MeasIntToIndex(900);
			objAverage.LoggingMode = enLogFuncMode.LOG_CYCLIC;
			Assert.Equal(enComms.COMMS_NO_ERR, objLogger.WriteConfig(true, true));
			uint uiTime = m_objDevice.LoggerTime;
			// Forty events on the first board take three requests of fifteen; one on the second.
			for (uint i = 0; i < 40; i++)
				m_objDevice.AddEvent(0, uiTime + i, 3 | (1 << 3), 12, 2);
			m_objDevice.AddEvent(1, uiTime + 100, 3 | (1 << 3), 12, 2);

			Logger objReader = ReadBack();
			int intSteps = 0;
			// Connecting and reading the clock take a step each: step 3 is the first event's.
			objReader.ProgressBarUpdate += (sender, e) =>
			{
				if (e.ProgressType == enProgressType.PROGRESS_PERFORMSTEP && ++intSteps == 3)
					objReader.AbortClicked = true;
			};
			Assert.Equal(enComms.COMMS_ABORTED, objReader.ReadBack(true, true, false));
			Assert.Equal(new[] { new JulianConversion().JulianToDateTime(uiTime) },
				objReader.EventLog.EventLogEntries.Cast<EventLogEntry>().Where(e => e.EventType == EventType.Event_Threshold).Select(e => e.m_dtDateTime));
		}

		// ReadAutoZero selects slave 0 again, where the host blocks are.
		[Fact]
		public void AutoCalOfAnalogue2_WritesTheOffsetToTheHostBlockThatReadConfigReads()
		{
			Logger objLogger = Start(0x003, 2, 2);
			Analogue2(objLogger);
			Assert.Equal(enComms.COMMS_NO_ERR, objLogger.WriteConfig(true, true));
			m_objDevice.SetZeroReading(1, 52);
			Assert.Equal(enComms.COMMS_NO_ERR, objLogger.AutoCal((int)enChanNum.CHANNEL_ANA2, objLogger, true));
			JobTests.CloseMessageBox();
			Assert.Equal(52f, ReadBack().LoggChannel[(int)enChanNum.CHANNEL_ANA2].AnaSensor.Sensor.Offset);
		}
	}
}
