using System;
using DalleRex.CommonData;
using DalleRex.PrimeLogControl;
using PrimeLogSimulator;
using Valmebex.SerialComms;
using Xunit;

namespace PrimeLogControl.Tests
{
	/// <summary>
	/// Jobs on the second slave of a PrimeLog 4 that each went wrong through one slipped line.
	/// </summary>
	public class SlipTests : IDisposable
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
			objLogger.SiteName = "Slip";
			return objLogger;
		}

		private Logger ReadBack()
		{
			Logger objReader = NewLogger();
			Assert.Equal(enComms.COMMS_NO_ERR, objReader.ReadConfig(false, true));
			return objReader;
		}

		private static LoggerData Function(Logger a_objLogger, int a_intChannel, enLogFuncType a_enType)
		{
			return a_objLogger.LoggChannel[a_intChannel].m_objLoggerData[(int)a_enType];
		}

		// (b) Logger.2.cs:886, (d) Logger.5.cs:151
		[Fact]
		public void TriggersOfTheSecondSlave_ComeBackOnItsChannelAndOutput()
		{
			const int DIG = 3;
			Logger objLogger = Start(0x003, 2, 2);
			LoggerData objAverage = Function(objLogger, DIG, enLogFuncType.FUNC_AVERAGE);
			objAverage.MeasurementInterval = PLUtility.Instance.MeasIntToIndex(900);
			objAverage.LoggingMode = enLogFuncMode.LOG_CYCLIC;
			Event objEvent = objAverage.mEvent[(int)enEventNum.EVENT_INTERNAL];
			objEvent.EventType = enEventType.EVENT_GTTHRES;
			objEvent.cvr = (byte)PLUtility.Instance.ChannelToCVR(enChanNum.CHANNEL_DIG1A, enLogFuncType.FUNC_AVERAGE);
			objEvent.HighThreshold = 50;
			Event objOutput = objAverage.mEvent[(int)enEventNum.EVENT_OUTPUT1];
			objOutput.EventType = enEventType.EVENT_LTTHRES;
			objOutput.cvr = objEvent.cvr;
			objOutput.LowThreshold = 20;
			objOutput.Output = 2;                       // the first output of slave 1
			objLogger.DigOutput[0].ActiveHigh = false;
			objLogger.DigOutput[2].ActiveHigh = true;
			Assert.Equal(enComms.COMMS_NO_ERR, objLogger.WriteConfig(true, true));

			Logger objReader = ReadBack();
			Event objRead = Function(objReader, DIG, enLogFuncType.FUNC_AVERAGE).mEvent[(int)enEventNum.EVENT_INTERNAL];
			Assert.Equal(enEventType.EVENT_GTTHRES, objRead.EventType);
			Assert.Equal(50, objRead.HighThreshold, 3);
			objRead = Function(objReader, DIG, enLogFuncType.FUNC_AVERAGE).mEvent[(int)enEventNum.EVENT_OUTPUT1];
			Assert.Equal(enEventType.EVENT_LTTHRES, objRead.EventType);
			Assert.Equal(2, objRead.Output);
			Assert.Equal(20, objRead.LowThreshold, 3);
			Assert.True(objReader.DigOutput[2].ActiveHigh);
		}

		// (i) Logger.5.cs:25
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
	}
}
