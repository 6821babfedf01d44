/*
 * Fills a logger host block's byte buffer with one channel's sensor settings, and works out which
 * analogue sensor index a channel really uses. PackData picks the channel from the host block
 * enum. It writes the digital fields itself and hands analogue blocks to PackDataAnalogueSensor.
 * Each value is written at an offset held in an m_int field through the small ByteArray helpers,
 * using BitConverter's machine byte order. GetRealSensorIndex reads the sensor type and analogue
 * host block from the logger through communication. For transducer and current sensors it asks
 * GetRealTransducerSensorIndex, and it falls back to DisplayAnalogueSensors when that gives -1.
 * The transducer match reads Range back from the same m_intRange offset that
 * PackDataAnalogueSensor writes it to.
 */
using System;
using System.Text;

using DalleRex.CommonData;
using DalleRex.CommonLib;
using DalleRex.PrimeLogComms;
using DalleRex.PrimeLogControl.Sensors;


namespace DalleRex.PrimeLogControl
{
	public partial class Logger
	{
		#region Declaration
		public static double FLT_MAX = 3.402823466385288598117041834847E+38;
		public static double FLT_MIN = 1.175494350822287507968736537222E-38;
		/// <summary>
		/// These are static fields, not consts, so they are set once at type load. Changing FLT_MAX
		/// later does not move FLOAT_NO_VALUE. A quarter of FLT_MAX (about 8.5E+37) stays apart
		/// from FLOAT_OVER_RANGE while still lying far above any real reading.
		/// </summary>
		public static double FLOAT_NO_VALUE = FLT_MAX / 4.0;
		public static double FLOAT_UNDER_RANGE = FLT_MIN;
		public static double FLOAT_OVER_RANGE = FLT_MAX;

		/// <summary>
		/// Signatures for the events raised by the logger's reading, progress and modem code.
		/// </summary>
		public delegate void LoggingFunctionReadHandler(object sender, LoggingFunction e);
		public delegate void ProgressBarUpdateEventHandler(object sender, ProgressBarUpdateEventArgs e);
		public delegate void ConnectEventHandler(object sender, ModemStatusEventArgs e);
		public delegate void DisconnectEventHandler(object sender);
		public delegate void SendReceiveEventHandler(object sender, ModemStatusEventArgs e);
		public delegate void DiallingEventHandler(object sender, ModemStatusEventArgs e);
		public delegate void IdleEventHandler(object sender);
		#endregion

		#region Setup Data Functions
		/// <summary>
		/// Loggers that are not internal skip all logger reads and go straight to
		/// DisplayAnalogueSensors.
		/// </summary>
		public int GetRealSensorIndex(int channel)
		{
			if (!m_IsInternal)
			{
				return DisplayAnalogueSensors(channel);
			}

			int nSensorIndex = -1;

			// get the sensor index in the logger (is it a transducer or MVT?)
			CmdSensor _cmdSensorType = new CmdSensor();
			communication.Read(_cmdSensorType);

			// then read the analogue sensor
			CmdHostInfo.enHostBlock _enHostBlock;

			// Only channel 1 maps to the first analogue block. Any other number, including 0 or 3,
			// reads the second.
			if (channel == 1)
			{
				_enHostBlock = CmdHostInfo.enHostBlock.HIBLOCK_ANALOGUESENSOR_1;
			}
			else
			{
				_enHostBlock = CmdHostInfo.enHostBlock.HIBLOCK_ANALOGUESENSOR_2;
			}

			// create the command to read the host from the logger
			CmdHostAnalogueInfo _cmdHostInfo = new CmdHostAnalogueInfo();
			_cmdHostInfo.Index = _enHostBlock;
			// The Read results are not checked here, so a failed read leaves whatever the command
			// objects already hold.
			communication.Read(_cmdHostInfo);

			// Voltage and any other type leave the index at -1, which sends the call to the
			// DisplayAnalogueSensors fallback below.
			switch (_cmdSensorType.SensorType)
			{
				case CmdSensor.enSensorType.SENSTYPE_TRANSDUCER:
				case CmdSensor.enSensorType.SENSTYPE_CURRENT:
					nSensorIndex = GetRealTransducerSensorIndex(_cmdHostInfo); //this is A+ style transducer analogue sensor
					break;
				case CmdSensor.enSensorType.SENSTYPE_VOLTAGE:
					break;
				default:
					break;
			}

			if (nSensorIndex == -1)
			{
				return DisplayAnalogueSensors(channel);
			}

			return nSensorIndex;
		}

		//get the MvT sensor Range and sensor number A+ via sensor number existing in eeprom 
		private int GetRealTransducerSensorIndex(CmdHostAnalogueInfo cmd)
		{
			int sensornumberInEEprom = 0; // this is A+ style sensor number existing in eeprom
			#region the sensor number stored in NVR
			// address 443 is a byte variable
			CmdNVR objCmdNVR = new CmdNVR();
			objCmdNVR.Address = 443;
			objCmdNVR.Length = 1;

			// If the read fails or the byte is 0, the number stays 0 and matching falls through to
			// the range search.
			if (communication.Read(objCmdNVR) == RxTx.LoggerResponse.RESPONSE_OK)
			{
				sensornumberInEEprom = objCmdNVR.Data[0];
			}
			#endregion

			if (sensornumberInEEprom != 0)
			{
				return PLUtility.Instance.SensorNumberToIndex(sensornumberInEEprom, true);
			}

			#region match the transducer by its range

			// Reads four bytes at m_intRange, the offset where PackDataAnalogueSensor stores a
			// transducer's Range. It throws if cmd.Data has fewer than four bytes there.
			Single sensorRange = BitConverter.ToSingle(cmd.Data, this.m_intRange);

			// search the PLUtility analogue sensor list for a transducer with the range held in the host block
			foreach (sAnalogueSensor sens in PLUtility.Instance.AnalogueSensor)
			{
				// Uses an exact float comparison, and the first matching transducer in list order
				// is returned.
				if (sens.SensorType == enSens.SENS_TRANSDUCER && sensorRange == sens.Range)
				{
					return PLUtility.Instance.SensorNumberToIndex(sens.SensorNumber, true);
				}
			}

			return -1;

			#endregion
		}

		/// <summary>
		/// Writes into a_bytSource in place and returns that same array. Blocks other than the four
		/// digital and two analogue ones come back untouched.
		/// </summary>
		public byte[] PackData(CmdHostInfo.enHostBlock a_enIndex, byte[] a_bytSource)
		{
			int intChannel;
			LoggerData _lgdData = null;
			JulianConversion _jlcConv = new JulianConversion();

			switch (a_enIndex)
			{
				// The channel is the block's enum value less the first digital block, so renumbering enHostBlock changes
				// which LoggChannel entry and sensor get packed.
				case CmdHostInfo.enHostBlock.HIBLOCK_DIGITALSENSOR_1:
				case CmdHostInfo.enHostBlock.HIBLOCK_DIGITALSENSOR_2:
				case CmdHostInfo.enHostBlock.HIBLOCK_DIGITALSENSOR_3:
				case CmdHostInfo.enHostBlock.HIBLOCK_DIGITALSENSOR_4:
					{
						// work out channel
						intChannel = (Convert.ToInt32(a_enIndex) - (int)CmdHostInfo.enHostBlock.HIBLOCK_DIGITALSENSOR_1);

						// get digital sensor for channel
						DigitalSensor _snsSensor = GetDigSensor(intChannel);

						// measurement type
						a_bytSource[m_intMeasType] = (Convert.ToByte(LoggChannel[intChannel].MeasType));

						// Digital sensor application
						a_bytSource[m_intApplication] = Convert.ToByte(Convert.ToInt32(_snsSensor.ApplicationInt));

						// logging function data type
						_lgdData = GetLoggerData(intChannel, enLogFuncType.FUNC_AVERAGE);
						// A nonzero phantom interval is flagged by writing 255 instead of the real
						// interval. Convert.ToByte throws OverflowException rather than truncating
						// when a value lies outside 0 to 255, and this applies to every interval
						// and unit byte here.
						a_bytSource[m_intLoggingFunc1MI] = _lgdData.PhantomMeasurementInterval != 0 ? Convert.ToByte(255) : Convert.ToByte(_lgdData.MeasurementInterval);
						a_bytSource[m_intLoggingFunc1Unit] = Convert.ToByte(_lgdData.MeasurementUnits.GetPrimeLogdataUnitIndex(_lgdData.MeasurementType));

						// logging function data type
						_lgdData = GetLoggerData(intChannel, enLogFuncType.FUNC_MINIMUM);
						// Minimum and maximum carry only an interval byte. Only average and total
						// also carry a unit byte.
						a_bytSource[m_intLoggingFunc2MI] = Convert.ToByte(_lgdData.MeasurementInterval);


						// logging function data type
						_lgdData = GetLoggerData(intChannel, enLogFuncType.FUNC_MAXIMUM);
						a_bytSource[m_intLoggingFunc3MI] = Convert.ToByte(_lgdData.MeasurementInterval);

						// logging function data type
						_lgdData = GetLoggerData(intChannel, enLogFuncType.FUNC_TOTAL);
						a_bytSource[m_intLoggingFunc4MI] = Convert.ToByte(_lgdData.MeasurementInterval);
						a_bytSource[m_intLoggingFunc4Unit] = Convert.ToByte(_lgdData.MeasurementUnits.GetPrimeLogdataUnitIndex(_lgdData.MeasurementType));

						// application data for the digital sensor
						if (LoggChannel[intChannel].DigSensor.ApplicationInt == CmdHostDigitalInfo.enDigApp.APP_FLOWMETER)
						{
							// digital sensor for channel
							FlowMeter _flmMeter = (FlowMeter)_snsSensor.Application;

							// flow meter data
							FloatToByteArray(ref a_bytSource, _flmMeter.FCAL, m_intFCAL);
							// M1 and C1 take two bytes each and SamplePeriod takes four, so the
							// offsets must leave room for those widths.
							UInt16ToByteArray(ref a_bytSource, _snsSensor.Application.m_usM1, m_intM1);
							UInt16ToByteArray(ref a_bytSource, _snsSensor.Application.m_usC1, m_intC1);
							IntToByteArray(ref a_bytSource, (int)_flmMeter.SamplePeriod, m_intSamplePeriod);
							a_bytSource[m_intLowFlows] = (byte)(_flmMeter.LowFlows ? 1 : 0);
						}
						else if (LoggChannel[intChannel].DigSensor.ApplicationInt == CmdHostDigitalInfo.enDigApp.APP_RAINGAUGE)
						{
							// digital sensor for channel
							RainGauge _rgRain = (RainGauge)_snsSensor.Application;

							FloatToByteArray(ref a_bytSource, _rgRain.HeightPerTip, m_intHeightPerTip);
						}
						else if (LoggChannel[intChannel].DigSensor.ApplicationInt == CmdHostDigitalInfo.enDigApp.APP_PUMP)
						{
							// digital sensor for channel
							Pump _pmpPump = (Pump)_snsSensor.Application;

							// Pump and overflow both write their flag to the same m_intActiveHigh
							// byte.
							a_bytSource[m_intActiveHigh] = _pmpPump.ActiveHigh ? Convert.ToByte(1) : Convert.ToByte(0);
							FloatToByteArray(ref a_bytSource, _pmpPump.FlowRate, m_intFlowRate);
						}
						else if (LoggChannel[intChannel].DigSensor.ApplicationInt == CmdHostDigitalInfo.enDigApp.APP_OVERFLOW)
						{
							// digital sensor for channel
							OverflowSensor _ofsOverflow = (OverflowSensor)_snsSensor.Application;

							a_bytSource[m_intActiveHigh] = _ofsOverflow.ActiveHigh ? Convert.ToByte(1) : Convert.ToByte(0);
						}

						// Every digital block gets the current Julian time, with any fraction
						// dropped by the int cast, whatever its application.
						int iPeriodStart = (int)_jlcConv.GetCurrentJulianTime();
						IntToByteArray(ref a_bytSource, iPeriodStart, m_intPeriodStart);

						// fix the sensor number
						byte[] _bytNumber = BitConverter.GetBytes(_snsSensor.SensorNumber);
						// Only the first two bytes of BitConverter's output are kept. On a
						// little-endian machine that is the low 16 bits of the sensor number.
						a_bytSource[m_intSensorNumber] = _bytNumber[0];
						a_bytSource[m_intSensorNumber + 1] = _bytNumber[1];

						break;
					}



				// The analogue blocks use the same mapping, less the first digital block: analogue 1 and 2 are blocks 6
				// and 9, channels 2 and 5, between the digital ones.
				case CmdHostInfo.enHostBlock.HIBLOCK_ANALOGUESENSOR_1:
				case CmdHostInfo.enHostBlock.HIBLOCK_ANALOGUESENSOR_2:
					{
						// work out channel
						intChannel = (Convert.ToInt32(a_enIndex) - (int)CmdHostInfo.enHostBlock.HIBLOCK_DIGITALSENSOR_1);

						// get analogue sensor for channel
						AnalogueSensor _snsSensor = GetAnaSensor(intChannel);

						// set data in log record
						PackDataAnalogueSensor(a_bytSource, _snsSensor, intChannel);

						break;
					}
				default:
					break;
			}

			return a_bytSource;
		}

		/// <summary>
		/// Analogue fields use their own "2"-suffixed offsets, separate from the digital ones. Only
		/// m_intSensorNumber is shared with the digital layout.
		/// </summary>
		private void PackDataAnalogueSensor(byte[] a_bytSource, AnalogueSensor sensor, int a_intChannel)
		{
			LoggerData _lgdData = null;
			a_bytSource[m_intSensor] = Convert.ToByte(sensor.SensorIndex);

			// measurement type
			a_bytSource[m_intMeasType2] = (Convert.ToByte(LoggChannel[a_intChannel].MeasType));

			a_bytSource[m_intApplication2] = Convert.ToByte(Convert.ToInt32(sensor.ApplicationInt));

			// get sensor data
			switch (sensor.Sensor.enType)
			{
				case enAnaSensType.SENSTYPE_TRANSDUCER:
					{
						// base data
						FloatToByteArray(ref a_bytSource, sensor.Sensor.PCAL, m_intPCal);
						FloatToByteArray(ref a_bytSource, sensor.Sensor.Offset, m_intOffset);
						FloatToByteArray(ref a_bytSource, sensor.Sensor.GroundLevel, m_intGroundLevel);
						FloatToByteArray(ref a_bytSource, sensor.Sensor.Range, m_intRange);
						FloatToByteArray(ref a_bytSource, ((TransducerSensor)sensor.Sensor).NonLinear, m_intNonLinear);

						break;
					}
				case enAnaSensType.SENSTYPE_CURRENT:
					{
						// base data
						FloatToByteArray(ref a_bytSource, ((CurrentSensor)sensor.Sensor).Offset, m_intCurrOffset);
						FloatToByteArray(ref a_bytSource, ((CurrentSensor)sensor.Sensor).MinScale, m_intMinScale);
						FloatToByteArray(ref a_bytSource, ((CurrentSensor)sensor.Sensor).FullScale, m_intFullScale);

						break;
					}
				case enAnaSensType.SENSTYPE_VOLTAGE:
					{
						FloatToByteArray(ref a_bytSource, ((VoltageSensor)sensor.Sensor).Offset, m_intVoltOffset);
						FloatToByteArray(ref a_bytSource, ((VoltageSensor)sensor.Sensor).MinScale, m_intMinScale2);
						FloatToByteArray(ref a_bytSource, ((VoltageSensor)sensor.Sensor).FullScale, m_intFullScale2);

						break;
					}
			}

			// logging function data type
			_lgdData = GetLoggerData(a_intChannel, enLogFuncType.FUNC_AVERAGE);
			// Same rule as the digital path: a nonzero phantom interval becomes 255.
			a_bytSource[m_intLoggingFunc1MI2] = _lgdData.PhantomMeasurementInterval != 0 ? Convert.ToByte(255) : Convert.ToByte(_lgdData.MeasurementInterval);
			a_bytSource[m_intLoggingFunc1Unit2] = Convert.ToByte(_lgdData.MeasurementUnits.GetPrimeLogdataUnitIndex(_lgdData.MeasurementType));

			// logging function data type
			_lgdData = GetLoggerData(a_intChannel, enLogFuncType.FUNC_MINIMUM);
			a_bytSource[m_intLoggingFunc2MI2] = Convert.ToByte(_lgdData.MeasurementInterval);

			// logging function data type
			_lgdData = GetLoggerData(a_intChannel, enLogFuncType.FUNC_MAXIMUM);
			a_bytSource[m_intLoggingFunc3MI2] = Convert.ToByte(_lgdData.MeasurementInterval);

			// logging function data type
			_lgdData = GetLoggerData(a_intChannel, enLogFuncType.FUNC_TOTAL);
			a_bytSource[m_intLoggingFunc4MI2] = Convert.ToByte(_lgdData.MeasurementInterval);
			a_bytSource[m_intLoggingFunc4Unit2] = Convert.ToByte(_lgdData.MeasurementUnits.GetPrimeLogdataUnitIndex(_lgdData.MeasurementType));


			// application
			switch (sensor.ApplicationInt)
			{
				case enAnaApp.APP_RECTWEIR:
					{
						FloatToByteArray(ref a_bytSource, ((RectangularWeir)sensor.Application).Width, m_intWidth);
						FloatToByteArray(ref a_bytSource, ((RectangularWeir)sensor.Application).CrestHeight, m_intCrestHeight);
						FloatToByteArray(ref a_bytSource, ((RectangularWeir)sensor.Application).MinHead, m_intMinHead);
						FloatToByteArray(ref a_bytSource, ((RectangularWeir)sensor.Application).MaxHead, m_intMaxHead);
						break;
					}
				case enAnaApp.APP_CONSTRECTWEIR:
					{
						FloatToByteArray(ref a_bytSource, ((ConstrictedRectangularWeir)sensor.Application).ChannelWidth, m_intChannelWidth);
						FloatToByteArray(ref a_bytSource, ((ConstrictedRectangularWeir)sensor.Application).NotchWidth, m_intNotchWidth);
						FloatToByteArray(ref a_bytSource, ((ConstrictedRectangularWeir)sensor.Application).CrestHeight, m_intCrestHeight2);
						FloatToByteArray(ref a_bytSource, ((ConstrictedRectangularWeir)sensor.Application).MinHead, m_intMinHead2);
						FloatToByteArray(ref a_bytSource, ((ConstrictedRectangularWeir)sensor.Application).MaxHead, m_intMaxHead2);
						break;
					}
				case enAnaApp.APP_VNOTCHWEIR:
					{
						FloatToByteArray(ref a_bytSource, ((VNotchWeir)sensor.Application).ChannelWidth, m_intChannelWidth2);
						FloatToByteArray(ref a_bytSource, ((VNotchWeir)sensor.Application).NotchAngle, m_intNotchAngle);
						FloatToByteArray(ref a_bytSource, ((VNotchWeir)sensor.Application).CrestHeight, m_intCrestHeight3);
						FloatToByteArray(ref a_bytSource, ((VNotchWeir)sensor.Application).MinHead, m_intMinHead3);
						FloatToByteArray(ref a_bytSource, ((VNotchWeir)sensor.Application).MaxHead, m_intMaxHead3);
						break;
					}
				case enAnaApp.APP_VENTURI:
					{
						FloatToByteArray(ref a_bytSource, ((VenturiChannel)sensor.Application).ChannelWidth, m_intChannelWidth3);
						FloatToByteArray(ref a_bytSource, ((VenturiChannel)sensor.Application).CoeffInVel, m_intCoeffInVel);
						FloatToByteArray(ref a_bytSource, ((VenturiChannel)sensor.Application).CoeffWallFric, m_intCoeffWallFric);
						FloatToByteArray(ref a_bytSource, ((VenturiChannel)sensor.Application).MinHead, m_intMinHead4);
						FloatToByteArray(ref a_bytSource, ((VenturiChannel)sensor.Application).MaxHead, m_intMaxHead4);
						break;
					}
				case enAnaApp.APP_POLYNOMIAL:
					{
						FloatToByteArray(ref a_bytSource, ((PolynomialFormula)sensor.Application).A, m_intA);
						FloatToByteArray(ref a_bytSource, ((PolynomialFormula)sensor.Application).B, m_intB);
						FloatToByteArray(ref a_bytSource, ((PolynomialFormula)sensor.Application).C, m_intC);
						FloatToByteArray(ref a_bytSource, ((PolynomialFormula)sensor.Application).D, m_intD);
						FloatToByteArray(ref a_bytSource, ((PolynomialFormula)sensor.Application).N, m_intN);
						FloatToByteArray(ref a_bytSource, ((PolynomialFormula)sensor.Application).MinHead, m_intMinHead5);
						FloatToByteArray(ref a_bytSource, ((PolynomialFormula)sensor.Application).MaxHead, m_intMaxHead5);
						break;
					}
				// Pressure, depth, flow, temperature and chlorine have no extra parameters, so
				// nothing is written for them. The same holds for any value not listed.
				case enAnaApp.APP_PRESSURE:
					break;
				case enAnaApp.APP_DEPTH:
					break;
				case enAnaApp.APP_FLOW:
					break;
				case enAnaApp.APP_TEMPERATURE:
					break;
				case enAnaApp.APP_CHLORINE:
					break;
			}

			// fix the sensor number
			byte[] _bytNumber = BitConverter.GetBytes(sensor.SensorNumber);
			a_bytSource[m_intSensorNumber] = _bytNumber[0];
			a_bytSource[m_intSensorNumber + 1] = _bytNumber[1];

		}

		private float ByteArrayToFloat(byte[] a_bytSource, int a_intStartIndex)
		{
			// Reads four bytes from the start index. It throws if fewer than four remain in the
			// array.
			return BitConverter.ToSingle(a_bytSource, a_intStartIndex);
		}

		/// <summary>
		/// Writes one byte per char from index 0 and leaves any later bytes of a_bytDest as they
		/// were. Convert.ToByte throws OverflowException for a char above 255, and a destination
		/// shorter than the source throws IndexOutOfRangeException.
		/// </summary>
		public void CharArrayToByteArray(ref byte[] a_bytDest, char[] a_chrSource)
		{
			for (int intCount = 0; intCount < a_chrSource.Length; intCount++)
			{
				a_bytDest[intCount] = Convert.ToByte(a_chrSource[intCount]);
			}
		}

		/// <summary>
		/// Copies the four bytes of the float in the machine's byte order. The destination must
		/// have four bytes free from the start index.
		/// </summary>
		private void FloatToByteArray(ref byte[] a_bytDest, float a_fltSource, int a_intStartIndex)
		{
			byte[] _bytArray = BitConverter.GetBytes(a_fltSource);
			for (int intCount = 0; intCount < _bytArray.Length; intCount++)
			{
				a_bytDest[a_intStartIndex++] = _bytArray[intCount];
			}
		}

		/// <summary>
		/// Copies two bytes in the machine's byte order.
		/// </summary>
		private void UInt16ToByteArray(ref byte[] a_bytDest, UInt16 a_usSource, int a_intStartIndex)
		{
			byte[] _bytArray = BitConverter.GetBytes(a_usSource);
			for (int intCount = 0; intCount < _bytArray.Length; intCount++)
			{
				a_bytDest[a_intStartIndex++] = _bytArray[intCount];
			}
		}

		/// <summary>
		/// Copies four bytes in the machine's byte order.
		/// </summary>
		private void IntToByteArray(ref byte[] a_bytDest, int a_intSource, int a_intStartIndex)
		{
			byte[] _bytArray = BitConverter.GetBytes(a_intSource);
			for (int intCount = 0; intCount < _bytArray.Length; intCount++)
			{
				a_bytDest[a_intStartIndex++] = _bytArray[intCount];
			}
		}
		#endregion
	}
}
