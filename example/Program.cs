// Example: a program that programs a PrimeLog logger, gives it readings, and reads them back.
// The logger here is the stand-in of stubs/PrimeLogSimulator on a loopback port.
using System;
using System.Collections;
using DalleRex.CommonData;
using DalleRex.PrimeLogControl;
using PrimeLogSimulator;
using Valmebex.SerialComms;

namespace PrimeLogExample
{
	public static class Program
	{
		public static int Main()
		{
			// The device: a PrimeLog 2 (options 0x002) with one analogue and one digital input pair,
			// and its factory transducer calibration in NVR (PCAL 0x6400 = 25600 / 2.56 = 10000).
			using (LoggerSimulator objDevice = new LoggerSimulator(4711, 0x002, 0x24, 0x01, 1, 1))
			{
				objDevice.SetNvr(0, 444, 0x00, 0x64);
				SerialPortSettings objPort = new SerialPortSettings { PortName = "127.0.0.1:" + objDevice.Port };

				// Program the logger: site, a 1.5 bar pressure transducer on Analogue 1 logging its
				// average every 15 minutes, cyclically.
				Logger objLogger = new Logger(objPort);
				objLogger.SiteName = "Example reservoir";
				objLogger.NewConfig = true;
				objLogger.Version = 2;	// host information that carries the sensor numbers
				Channel objChannel = objLogger.LoggChannel[(int)enChanNum.CHANNEL_ANA1];
				objChannel.ChannelAvailable = true;
				objChannel.AnaSensor.SetSensor(5);
				objChannel.AnaSensor.SetApplication(enAnaApp.APP_PRESSURE);
				objChannel.SetMeasType(LoggingFunctionEnum.PressureType);
				LoggerData objAverage = objChannel.m_objLoggerData[(int)enLogFuncType.FUNC_AVERAGE];
				objAverage.MeasurementInterval = PLUtility.Instance.MeasIntToIndex(900);
				objAverage.LoggingMode = enLogFuncMode.LOG_CYCLIC;
				Report("WriteConfig", objLogger.WriteConfig(true, true), objLogger);

				// The logger logs a few raw readings.
				objDevice.AddLoggedValues(0, sCVRFunction.CVR_ANALOG_AVG, 100, 120, 140, 160);

				// Another program run reads the logger back.
				Logger objReader = new Logger(objPort);
				Report("ReadConfig", objReader.ReadConfig(false, true), objReader);
				Console.WriteLine("Site: {0}", objReader.SiteName);
				objReader.DataRead += (sender, objFunction) => Console.WriteLine("Read {0}", objFunction.Name);
				Report("ReadBack", objReader.ReadBack(true, true, false), objReader);

				foreach (LoggingFunction objFunction in objReader.GetLogData(new ReadingsTypeEnum[] { ReadingsTypeEnum.Average, ReadingsTypeEnum.Minimum, ReadingsTypeEnum.Maximum, ReadingsTypeEnum.Total }, ""))
				{
					Console.WriteLine("{0} ({1}):", objFunction.Name, objFunction.DataUnits.ShortDescription);
					foreach (LoggedDataBlock objBlock in objFunction.Blocks)
						for (int i = 0; i < objBlock.Values.Length; i++)
							Console.WriteLine("  {0:yyyy-MM-dd HH:mm}  {1:F3}", objBlock.TimeOf(i), objBlock.Values[i]);
				}

				objDevice.SetZeroReading(0, 150);
				Report("ReadCurrentValues", objReader.ReadCurrentValues(), objReader);
				Console.WriteLine("Analogue 1 now: {0:F3}", objReader.LoggChannel[(int)enChanNum.CHANNEL_ANA1].CurrentValue);
			}
			return 0;
		}

		private static void Report(string a_strJob, enComms a_enResult, Logger a_objLogger)
		{
			Console.WriteLine("{0}: {1}", a_strJob, a_enResult == enComms.COMMS_NO_ERR ? "done" : a_objLogger.GetError(a_enResult));
		}
	}
}
