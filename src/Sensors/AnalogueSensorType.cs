using System;

using DalleRex.PrimeLogComms;

namespace DalleRex.PrimeLogControl.Sensors
{
		/// <summary>
		/// Base sensor type. On its own it passes raw values through unchanged, and subclasses
		/// override the calibration. It also builds the logger's logging-function parameters.
		/// </summary>
		public class AnalogueSensorType
		{
		#region Properties

		private float m_fltPCAL = 10000;
		private float m_fltRange = 100;
		/// <summary>
		/// The calibration factor of the Pressure Sensor, scaled by 10000.
		/// </summary>
		public float PCAL
			{
			get
				{
				return m_fltPCAL;
				}
			set
				{
				m_fltPCAL = value;
				}
			}

		private float m_fltOffset;
		/// <summary>
		/// The offset of the depth in cm, 0 to 400.0 cm dead band (percentage of range)
		/// 0-100 or 4 -20 mA loops .Percentage of full scale, 0 = 4mA ,100 = 20mA.
		/// </summary>
		public float Offset
			{
			get
				{
				return this.m_fltOffset;
				}
			set
				{
				m_fltOffset = value;
				}
			}

		/// <summary>
		/// The range of the Pressure Sensor, used to calculate the 4-20mA range. 
		/// Could be Voltage 0-3.6 volts
		/// </summary>
		public float Range
			{
			get
				{
				return m_fltRange;
				}
			set
				{
				m_fltRange = value;
				}
			}

		private float m_fltGroundLevel;
		/// <summary>
		/// The depth offset inside the logger.
		/// Pr Offset 
		/// </summary>
		public float GroundLevel
			{
			get
				{
				return this.m_fltGroundLevel;
				}
			set
				{
				m_fltGroundLevel = value;
				}
			}

		private float m_fltAmpGain = 100;
		/// <summary>
		/// The gain applied to the signal by an attached amplifier 
		/// , including any ranging resistor. It account for changes in 4-20mA loops
		/// Normally 100 ,but is adjusted to 200 for max 20mA loops
		/// </summary>
		public float AmpGain
			{
			get
				{
				return m_fltAmpGain;
				}
			set
				{
				m_fltAmpGain = value;
				}
			}
		#endregion Properties

		private enAnaSensType m_enType = enAnaSensType.SENSTYPE_NONE;
		public AnalogueSensorType()
			{
			m_enType = enAnaSensType.SENSTYPE_NONE;
			}

		public AnalogueSensorType(enAnaSensType type)
			{
			m_enType = type;
			}

		public enAnaSensType enType
			{
			get
				{
				return this.m_enType;
				}
			}

		/// <summary>
		/// Fills a_LoggingFuncParams from index 0 and packs each entry into the logger data.
		/// Returns how many entries were written. This is 0 when both logging modes are inactive or
		/// the function type is not FUNC_CURRENT, and otherwise 2, so the array needs at least two
		/// slots.
		/// </summary>
		public int GetLoggingFuncSetParams(LoggerData a_objLoggerData, ref DataLogging[] a_LoggingFuncParams)
        {
			
        	int intIndex = 0;

        	if (a_objLoggerData.LoggingMode != enLogFuncMode.LOG_NOTHING ||
        		a_objLoggerData.PhantomLoggingMode != enLogFuncMode.LOG_NOTHING)
        		{
        		if (a_objLoggerData.LoggingFunctionType == enLogFuncType.FUNC_CURRENT)
        			{
					// populate current LoggingFunctionParameters
					if (a_objLoggerData.MeasurementInterval == 1)
						{
						// at level logging we also do a run logging function per minute
						a_LoggingFuncParams[intIndex].CVR = Convert.ToByte(eCVRNumber.cvr11);
						// With a one-unit interval, CVR11 records every interval and CVR12 samples
						// at the index for a 60 period.
						a_LoggingFuncParams[intIndex].MeasureInt = 1;
						a_LoggingFuncParams[intIndex++].SamplePeriod = 
							Convert.ToByte(
								PLUtility.Instance.MeasIntToSampPer(a_objLoggerData.MeasurementInterval));
            
						// now setup the first level/run logging function
						a_LoggingFuncParams[intIndex].CVR = Convert.ToByte(eCVRNumber.cvr12);
						a_LoggingFuncParams[intIndex].MeasureInt = 0;
						a_LoggingFuncParams[intIndex++].SamplePeriod =
							Convert.ToByte(PLUtility.Instance.SampPerToIndex(60));
						}
					else
						{
						// then setup the rolling average
						a_LoggingFuncParams[intIndex].CVR = Convert.ToByte(eCVRNumber.cvr12);
						// With longer intervals, CVR12 carries the rolling average over the
						// interval and CVR11 takes an instantaneous sample.
						a_LoggingFuncParams[intIndex].MeasureInt = Convert.ToByte(a_objLoggerData.MeasurementInterval);
						a_LoggingFuncParams[intIndex].SamplePeriod =
							Convert.ToByte(
								PLUtility.Instance.MeasIntToSampPer(		
									a_objLoggerData.MeasurementInterval));
            
						intIndex++;
						// and the instantaneous
						a_LoggingFuncParams[intIndex].CVR = Convert.ToByte(eCVRNumber.cvr11);
						a_LoggingFuncParams[intIndex].MeasureInt = 0; 
						a_LoggingFuncParams[intIndex++].SamplePeriod = 
							Convert.ToByte(
								PLUtility.Instance.MeasureInterval[a_objLoggerData.MeasurementInterval].AnalogueSamplePercentage);
						}
					}
					// cycle through each logging function
					for (int i = 0; i < intIndex; i++)
						{
						// and work out the params
						int intDataSize = PLUtility.Instance.CVRToDataSize(a_LoggingFuncParams[i].CVR);
						a_LoggingFuncParams[i].SettlingTime = 0;
						// The data size goes in the top three bits of LogParam. Convert.ToByte
						// throws if the shifted value passes 255, which happens with a size of 8
						// or more.
						a_LoggingFuncParams[i].LogParam = Convert.ToByte(intDataSize << 5);
						// now actually store the log function so that it is recorded correctly
						a_objLoggerData.PackLoggingFunc(a_LoggingFuncParams[i]);
						}
					}
				return intIndex;
				}

		/// <summary>
		/// returns the CVR number for the logging parameters used to store measurements
		/// </summary>
		/// <param name="a_objLoggerData">The logging data structure containing the logging information</param>
		/// <returns>the cvr number of the CVR that is storing the measurement</returns>
		public int GetLoggingFuncCVR(LoggerData a_objLoggerData)
			{
			// Channel numbers are folded into 0 to 2 before the CVR lookup, so channels 0, 3 and 6
			// map to the same CVR.
			int intGroupChannel = (a_objLoggerData.ChannelNumber % 3);
			int intCVR;
			// Both branches make the same call when the type is FUNC_CURRENT, so the result
			// depends only on the folded channel and the function type.
			if (a_objLoggerData.MeasurementInterval == 1 &&
				a_objLoggerData.LoggingFunctionType == enLogFuncType.FUNC_CURRENT)
				intCVR = PLUtility.Instance.ChannelToCVR((enChanNum)intGroupChannel, enLogFuncType.FUNC_CURRENT);
			else
				intCVR = PLUtility.Instance.ChannelToCVR((enChanNum)intGroupChannel, a_objLoggerData.LoggingFunctionType);
			return intCVR;
			}
		/// <summary>
		/// calibrate the Pressure Sensor into an Int representing mBar
		/// </summary>
        /// <param name="a_uiValue">The value read from the Logger to be calibrated</param>
        /// <param name="a_bolUseOffset">apply the ground level offset in calibration</param>
        /// <param name="a_bolUseGrndLevel"></param>
        /// <returns>The double value of the Pressure Sensor in mBar</returns>
		public virtual double CalPressureValue(UInt32 a_uiValue, bool a_bolUseOffset, bool a_bolUseGrndLevel)
			{
			return a_uiValue;
			}

        /// <summary>
        /// UnCalibrate a value
        /// </summary>
        /// <param name="a_dblValue">
        /// A double of the value to be calibrated
        /// </param>
        /// <param name="a_bolUseOffset">
        /// Do we require to use the ground level and depth offset
        /// </param>
        /// <returns>
        /// Return a double of the calibrated value
        /// </returns>
		public virtual int UnCalPressureValue(double a_dblValue, bool a_bolUseOffset, bool a_bolGrndLevel)
			{
			// By default return a Data value, the same as the engineering value.
			return (Convert.ToInt32(a_dblValue));
		}

		public int ConvertValue(UInt32 a_uintValue)

			{
			// Reinterprets the unsigned bits as signed. For example 0xFFFFFFFF gives -1.
			return (BitConverter.ToInt32(BitConverter.GetBytes(a_uintValue), 0));
			}
		}
}
