using System;
using System.Resources;
using System.Reflection;

using DalleRex.CommonData;
using DalleRex.CommonLib;
using DalleRex.PrimeLogControl.Measure;
using DalleRex.PrimeLogControl.Sensors;

namespace DalleRex.PrimeLogControl
{
	/// <summary>
	/// Class containing utility fuctions relevant to the logger
	/// </summary>
	public class PLUtility
	{
		public const int DEFAULT_ANASENS		= 11;
		public const int CMD_MODE_BITS			= 7;
		public const int CMD_NO_LOGGING_MODE	= 0;
		public const int CMD_START_STOP_MODE	= 1;
		public const int CMD_STOP_FULL_MODE		= 2;
		public const int CMD_CYCLIC_MODE		= 3;
		public const int CMD_ALT_MES_INT_BIT	= 16;

		/// <summary>
		/// This must stay ahead of the string arrays, which read from it in their initializers.
		/// Static initializers run in textual order before any instance fields.
		/// </summary>
		private static ResourceManager 			resourceManager	= new ResourceManager("PrimeLogControl.Language",Assembly.GetExecutingAssembly());
		private static LanguageConversion		languageConversion							= new LanguageConversion();

		private string[]						m_strChannelName		= new string[] {resourceManager.GetString("srDigital1a"),
																			            resourceManager.GetString("srDigital1b"),
																			            resourceManager.GetString("srAnalogue1"),
																			            resourceManager.GetString("srDigital2a"),
																			            resourceManager.GetString("srDigital2b"),
																			            resourceManager.GetString("srAnalogue2")
																					   };
		private double[]						m_dblLoggerMeterFCal	= new double[] {0.1,0.5,1,5,10,50,100,1000,10000};
		private string[]						m_strLoggingFunctionName = new string[] {resourceManager.GetString("srAverage"),
																					resourceManager.GetString("srMinimum"),
																					resourceManager.GetString("srMaximum"),
																					resourceManager.GetString("srTotal")
																				 };
		private string[]						m_strDigitalOutput	= new string[] {resourceManager.GetString("srOutput1"),
																				    resourceManager.GetString("srOutput2"),
																				    resourceManager.GetString("srOutput3"),
																				    resourceManager.GetString("srOutput4")
																				   };
		/// <summary>
		/// SampPerToIndex and MeasIntToSampPer look values up by position in this list, so
		/// reordering it changes the indexes the rest of the program stores.
		/// </summary>
		private long[]							m_lngSampleSeconds	= new long[] {0,1,2,3,4,5,6,10,12,15,20,30,60,120,180,240,300,600,900,1200,1800,3600,7200,10800,14400,21600,43200,86400};
		private string[]						m_strDigitalApp		= new string[] {resourceManager.GetString("srFlowMeter"),
																				    resourceManager.GetString("srRainGauge"),
																				    resourceManager.GetString("srPump"),
																				    resourceManager.GetString("srOverflowSensor")
																				   };
		private string[]						m_strAnalogueApp	= new string[] {resourceManager.GetString("srPressure"),
																			        resourceManager.GetString("srDepth"),
																				    resourceManager.GetString("srRectangularWeir"),
																				    resourceManager.GetString("srConstrictedRectangularWeir"),
																				    resourceManager.GetString("srVNotchWeir"),
																				    resourceManager.GetString("srVenturiChannel"),
																				    resourceManager.GetString("srPolynomialFormula"),
																				    resourceManager.GetString("srFlowMeter"),
																				    resourceManager.GetString("srTemperature"),
																				    resourceManager.GetString("srChlorine"),
																				    resourceManager.GetString("srColour"),
																				    resourceManager.GetString("srTurbidity"),
																				    resourceManager.GetString("srVolume"),
																				    resourceManager.GetString("srREDOX"),
																				    resourceManager.GetString("srpH"),
																				    resourceManager.GetString("srDissolvedOxygen"),
																				    resourceManager.GetString("srConductivity")
																				   };
		/// <summary>
		/// These tables are static, while the properties that replace them are instance members.
		/// Assigning through any instance changes the lookups for every caller. Each table is built
		/// once, when the class is first used.
		/// </summary>
		private static sLoggerType[]			m_objLoggerType					= sLoggerType.Types;
		private static sFlowMeter[]				m_objFlowMeter					= sFlowMeter.Meters;
		private static sAnalogueSensor[]		m_objAnalogueSensor			= sAnalogueSensor.Sensors;
		private static sPressureRating[]		m_objPressureRating			= sPressureRating.PressureRatings;
		private static sCVRFunction[]			m_objCVRFunction			= sCVRFunction.Functions;
		private static sMeasureInterval[]		m_objMeasureInterval		= sMeasureInterval.Intervals;
		public sAppGroup						m_objAppGroup					= new sAppGroup();

		#region "Public Properties"
		public sLoggerType[] LoggerType
		{
			set
			{ 
				m_objLoggerType = value;
			}
			get {return m_objLoggerType;}
		}
		public sFlowMeter[] FlowMeter
		{
			set
			{
				m_objFlowMeter = value;
			}
			get {return m_objFlowMeter;}
		}
		public sAnalogueSensor[] AnalogueSensor
		{
			set
			{
				m_objAnalogueSensor = value;
			}
			get {return m_objAnalogueSensor;}
		}
		public sPressureRating[] PressureRating
		{
			set
			{
				m_objPressureRating = value ;
			}
			get {return m_objPressureRating;}
		}
		public sCVRFunction[] CVRFunction
		{
			set
			{
				m_objCVRFunction = value;
			}
			get {return m_objCVRFunction;}
		}
		public sMeasureInterval[] MeasureInterval
		{
			set
			{
				m_objMeasureInterval = value ;
			}
			get {return m_objMeasureInterval;}
		}
		public string[] ChannelName
		{
			set
			{
				m_strChannelName = value ;
			}
			get {return m_strChannelName;}
		}
		public double[] LoggerMeterFCal
		{
			set
			{
				m_dblLoggerMeterFCal = value ;
			}
			get {return m_dblLoggerMeterFCal;}
		}
		public string[] LoggFunctionName
		{
			set
			{
				m_strLoggingFunctionName = value ;
			}
			get {return m_strLoggingFunctionName;}
		}
		public string[] DigitalOutput
		{
			set
			{
				m_strDigitalOutput = value ;
			}
			get {return m_strDigitalOutput;}
		}
		public long[] SampleSeconds
		{
			set
			{
				m_lngSampleSeconds = value ;
			}
			get {return m_lngSampleSeconds;}
		}
		public string[] DigitalApplication
		{
			set
			{
				m_strDigitalApp = value ;
			}
			get {return m_strDigitalApp;}
		}
		public string[] AnalogueApplication
		{
			set
			{
				m_strAnalogueApp = value ;
			}
			get {return m_strAnalogueApp;}
		}
		#endregion

		#region "Public Functions"
		public sFlowMeter FlowMeterUsingSensorNumber(int sensorNumber)
		{
		  foreach(sFlowMeter objFlowMeter in FlowMeter)
		    if(sensorNumber == objFlowMeter.SensorNumber)
		      return objFlowMeter;
		  return(null);
		}


		/// <summary>
		/// Convert Channel 1 config options into Logger type
		/// </summary>
		/// <param name="a_uiOpts">Channel 1 config options</param>
		/// <returns>Logger type</returns>
		public string OptsToLoggerType(uint a_uiOpts)
		{
			// Only bits 0 to 6 and bit 8 of the options take part in the match. For example 0x0312
			// masked with 0x017F gives 0x0112, the code of the srPrimeLog2iM entry. The first
			// entry that matches wins, and null comes back when none does.
			foreach (sLoggerType objLoggerType in m_objLoggerType)
				if ((a_uiOpts & 0x017F) ==objLoggerType.LoggerType)
					return objLoggerType.LoggerDescription;

			return null;
		}
		/// <summary>
		/// Convert Logger type into Logger type index
		/// </summary>
		/// <param name="a_strLoggerString">Logger type</param>
		/// <returns>Logger type index</returns>
		public int LoggerStringToIndex(string a_strLoggerString)
		{
			int intCounter = 0;

			foreach (sLoggerType objLoggerType in m_objLoggerType)
			{
				if (a_strLoggerString == objLoggerType.LoggerDescription)
					return intCounter;
				intCounter ++;
			}
			// A miss returns 0, which cannot be told apart from a match on the first logger type.
			return 0;
		}
		/// <summary>
		/// Convert sensor number to pressure rating index
		/// </summary>
		/// <param name="a_intSensNum">Sensor number</param>
		/// <returns>Pressure rating index</returns>
		public int SensorToPresRating(int a_intSensNum)
		{
			// Sensor position i in the analogue sensor array is paired with DEPTH_75MBAR plus i.
			// Reordering either that array or the enum changes which pressure rating a sensor
			// resolves to.
			enAnaSens	enSensorIndex = enAnaSens.DEPTH_75MBAR;
			int			intRatingIndex = 0;

			// The first sensor with the given number whose paired enum value appears in the rating
			// table decides the result. With no such sensor the result is 0, the same as the first
			// rating.
			foreach (sAnalogueSensor objSensor in m_objAnalogueSensor)
			{
				if (objSensor.SensorNumber == a_intSensNum)
				{
					intRatingIndex = 0;
					foreach (sPressureRating objPressRating in m_objPressureRating)
					{
						if (objPressRating.SenseIndex == enSensorIndex)
							return intRatingIndex;

						intRatingIndex ++;
					}
				}
				enSensorIndex ++;
			}
			return 0;
		}
		/// <summary>
		/// Convert Pressure rating index to sense number
		/// </summary>
		/// <param name="a_intPressureRating">Pressure rating index</param>
		/// <returns>Sense number</returns>
		public int PresRatingToSensor(int a_intPressureRating)
		{
			// The integer value of SenseIndex is used directly as a position in the analogue
			// sensor array. A rating index or SenseIndex outside the arrays throws
			// IndexOutOfRangeException.
			return m_objAnalogueSensor[Convert.ToInt32(m_objPressureRating[a_intPressureRating].SenseIndex)].SensorNumber;
		}
		/// <summary>
		/// Convert sensor number to pressure rating string
		/// </summary>
		/// <param name="a_intSensNum">Sensor number</param>
		/// <returns>Pressure rating string</returns>
		public string SensorToPresRatingString(int a_intSensNum)
		{
			return m_objPressureRating[SensorToPresRating(a_intSensNum)].RatingDescription;
		}
		/// <summary>
		/// Convert sensor name to index
		/// </summary>
		/// <param name="a_strName">Sensor name</param>
		/// <returns>Sensor index</returns>
		public int SensorNameToIndex(string a_strName)
		{
			int intCounter = 0;

			foreach (sAnalogueSensor objSensor in m_objAnalogueSensor)
			{
				if (objSensor.SensorDescription == a_strName)
					return intCounter;
				intCounter ++;
			}
			return 0;
		}
		/// <summary>
		/// Convert Sensor number to sensor index
		/// </summary>
		/// <param name="a_intSensNum">Sensor number</param>
		/// <param name="analogueSensor">Analogue sensor, set to false to search flow meter sensor array</param>
		/// <returns>Sensor index</returns>
		public int SensorNumberToIndex(int a_intSensNum, bool analogueSensor)
		{
			if(analogueSensor)
			{
				for (int i = 0; i < m_objAnalogueSensor.Length; i++)
					if (a_intSensNum == m_objAnalogueSensor[i].SensorNumber)
						return i;
			}
			else
			{
				for(int i = 0; i < this.FlowMeter.Length; i++)
					if(this.FlowMeter[i].SensorNumber == a_intSensNum)
						return i;
			}
 
			// DEFAULT_ANASENS, which is 11, is returned on a miss for the flow meter array as well
			// as the analogue one.
			return DEFAULT_ANASENS;
		}
		/// <summary>
		/// Convert Sensor number to range by reversing lookup
		/// </summary>
		/// <param name="a_intSensNum">Sensor number</param>
		/// <returns>Sensor range</returns>
		public float SensorNumberToRange(int a_intSensNum)
		{
			foreach (sAnalogueSensor objSensor in m_objAnalogueSensor)
			{
				if (a_intSensNum == objSensor.SensorNumber)
					return objSensor.Range;
			}
			//return default value
			return 100f;
		}
		/// <summary>
		/// Convert meter type index to name
		/// </summary>
		/// <param name="a_intIndex">Meter type index</param>
		/// <returns>Meter type name</returns>
		public string IndexToMeterName(int a_intIndex)
		{
			// Both bounds are checked here, and an out-of-range index gives an empty string
			// instead of throwing.
			if (a_intIndex < m_objFlowMeter.Length && a_intIndex >= 0)
				return m_objFlowMeter[a_intIndex].SensorDescription;
			else
				return "";
		}
				  
		public string FlowMeterName(int sensorNumber)
		{
		  sFlowMeter	objCurrentMeter = FlowMeterUsingSensorNumber(sensorNumber);
		  if(objCurrentMeter != null)
			return objCurrentMeter.SensorDescription;
		  else
			return "";
		}

		public int FlowMeterNameToSensorNumber(string a_strName)
		{
		  foreach(sFlowMeter objMeter in m_objFlowMeter)
			if(objMeter.SensorDescription == a_strName)
			  return objMeter.SensorNumber;
		 // 0 is returned when no meter has the given description.
		 return(0);
		}

		/// <summary>
		/// Convert meter type index to meter type
		/// </summary>
		/// <param name="a_intIndex">Meter type index</param>
		/// <returns>Meter type</returns>
		public int IndexToMeterType(int a_intIndex)
		{
		  // Only the upper bound is checked, so a negative index throws IndexOutOfRangeException
		  // instead of returning the fallback type enMeterType.FLOW.
		  if (a_intIndex < m_objFlowMeter.Length)
			return SensorNumberToMeterType(m_objFlowMeter[a_intIndex].SensorNumber);
		  else
			return (int)enMeterType.FLOW;
		}

		public int SensorNumberToMeterType(int a_intSensNum)
		{
		  sFlowMeter	objCurrentMeter = FlowMeterUsingSensorNumber(a_intSensNum);
		  if(objCurrentMeter != null)
			return objCurrentMeter.MeterConfig >> 3;
		  else
			return (int)enMeterType.FLOW;
		}

		/// <summary>
		/// Check whether the sensor name is the Socam Meinecke OPTO sensor
		/// </summary>
		/// <param name="a_strSensorName">Sensor name</param>
		/// <returns>True if the sensor is the Socam Meinecke OPTO sensor</returns>
		public bool SocamMeineckeOPTOSensor(string a_strSensorName)
		{
			return(a_strSensorName == resourceManager.GetString("srSocamMeineckeOPTO06"));
		}

		public int FCALToIndex(string a_strFCAL)
		{
			int intCounter = 0;
			double dblFCAL = double.Parse(a_strFCAL,languageConversion.NumberFormat);
			foreach (double dblValue in m_dblLoggerMeterFCal)
			{
				// Multiplying the difference by 100 does not widen the test, so this is still an
				// exact comparison. 0.5 matches only 0.5, and an unlisted value gives index 0.
				// double.Parse throws FormatException or ArgumentNullException on bad or null
				// text.
				if (((dblValue-dblFCAL) * 100) == 0)
					return intCounter;
				intCounter ++;
			}
			return 0;
		}

		public int DefFCalToIndex(string a_strFCal)
		{
			int intCounter = 0;
			double dblFCal = double.Parse(a_strFCal,languageConversion.NumberFormat);
			foreach(double dblValue in m_dblLoggerMeterFCal)
			{
				if(((dblValue - dblFCal) *100)== 0)
					return intCounter;

				intCounter++;
			}
			return 0;
		}

		public int DefFCalToIndex(float a_fltFCal)
		{
			for(int i=0; i < m_dblLoggerMeterFCal.Length; i++)
			{
				// The float widens to double before the subtraction, and 0.1f becomes
				// 0.100000001490116. It never equals the table's 0.1, so it falls through to the
				// default 0, which happens to be 0.1's own index.
				if(((m_dblLoggerMeterFCal[i] - a_fltFCal)*100) == 0)
					return i;
			}

			return 0;
		}

		/// <summary>
		/// Convert measurement interval to measurement index
		/// </summary>
		/// <param name="a_lngMeasInt">Measurement interval</param>
		/// <returns>Measurement interval index</returns>
		public int MeasIntToIndex(long a_lngMeasInt)
		{
			int intCounter=0;
			
			foreach (sMeasureInterval objInterval in m_objMeasureInterval)
			{
				if (objInterval.MeasureSeconds == a_lngMeasInt)
					return intCounter;
				intCounter++;
			}
			return 0;
		}

		public int ApproxMeasIntToIndex(long a_lngMeasInt)
		{
			int intCounter = 0;
			int intIndex = 0;
			int intDifference;
			int intClosest = 86400;

			foreach (sMeasureInterval objInterval in m_objMeasureInterval)
			{
				// Ties keep the earlier table entry because the comparison is strict. For example,
				// with entries of 30 and 60 seconds, a request for 45 gives index 30's, while 50
				// gives 60's (difference 10 against 20). If every difference is 86400 or more,
				// index 0 is returned.
				intDifference = (int)System.Math.Abs(objInterval.MeasureSeconds - a_lngMeasInt);

				if (intDifference < intClosest)
				{
					intClosest = intDifference;
					intIndex = intCounter;
				}
				intCounter++;
			}
			return intIndex;
		}

		/// <summary>
		/// Convert measurement index to measurement interval
		/// </summary>
		/// <param name="a_intIndex">Measurement interval index</param>
		/// <returns>Measurement interval</returns>
		public long IndexToMeasInt(int a_intIndex)
		{
			return MeasureInterval[a_intIndex].MeasureSeconds;
		}

		/// <summary>
		/// Convert Sampling period to Sampling period index
		/// </summary>
		/// <param name="a_lngSampleSeconds">Sampling period</param>
		/// <returns>Sampling period index</returns>
		public int SampPerToIndex(long a_lngSampleSeconds)
		{
			int intCounter=0;

			foreach (long lngSampleSeconds in m_lngSampleSeconds)
			{
				if (lngSampleSeconds == a_lngSampleSeconds)
					return intCounter;
				intCounter ++;
			}
			return 0;
		}
		/// <summary>
		/// Convert measurement interval index to sample period index
		/// </summary>
		/// <param name="a_intIndex">Measurement interval index</param>
		/// <returns>Sample period index</returns>
		public int MeasIntToSampPer(int a_intIndex)
		{
			int intCounter = 0;

			foreach (long lngSampleSeconds in m_lngSampleSeconds)
			{
				// The interval index must be valid for m_objMeasureInterval or this throws. When
				// its seconds value is not in m_lngSampleSeconds, 0 is returned.
				if (m_objMeasureInterval[a_intIndex].MeasureSeconds == lngSampleSeconds)
					return intCounter;
				intCounter ++;
			}
			return 0;
		}

		/// <summary>
		/// Convert logged function to index
		/// </summary>
		/// <param name="a_strFunction">Logged function</param>
		/// <returns>Logged function index</returns>
		public int LoggingFunctionToIndex(string a_strFunction)
		{
			int intCounter = 0;

			foreach (string strFunction in m_strLoggingFunctionName)
			{
				if (strFunction == a_strFunction)
					return intCounter;
				intCounter++;
			}
			return 0;
		}
		/// <summary>
		/// Convert CVR number to logged function type
		/// </summary>
		/// <param name="a_intCVR">CVR number</param>
		/// <returns>Logged function type</returns>
		public int CVRToFuncType(int a_intCVR)
		{
			// The first entry with the CVR number wins. A CVR absent from the table gives 0, or
			// null for the function name.
			foreach(sCVRFunction objFunction in m_objCVRFunction)
			{
				if (objFunction.CVR == a_intCVR)
					return Convert.ToInt32(objFunction.Type);
			}
			return 0;
		}
		/// <summary>
		/// Convert CVR number to logged channel
		/// </summary>
		/// <param name="a_intCVR">CVR number</param>
		/// <returns>Logged channel</returns>
		public int CVRToChannel(int a_intCVR)
		{
			foreach(sCVRFunction objFunction in m_objCVRFunction)
			{
				if (objFunction.CVR == a_intCVR)
					return Convert.ToInt32(objFunction.Channel);
			}
			return 0;
		}
		/// <summary>
		/// Convert CVR number to Logged data size (bytes)
		/// </summary>
		/// <param name="a_intCVR">CVR number</param>
		/// <returns>Logged data size</returns>
		public int CVRToDataSize(int a_intCVR)
		{
			foreach(sCVRFunction objFunction in m_objCVRFunction)
			{
				if (objFunction.CVR == a_intCVR)
					return objFunction.Size;
			}
			return 0;
		}
		/// <summary>
		/// Convert CVR number to logged function name
		/// </summary>
		/// <param name="a_intCVR">CVR number</param>
		/// <returns>Logged function name</returns>
		public string CVRToFunctionName(int a_intCVR)
		{
			foreach(sCVRFunction objFunction in m_objCVRFunction)
			{
				if (objFunction.CVR == a_intCVR)
					return objFunction.FunctionDescription;
			}
			return null;
		}

		/// <summary>
		/// Convert channel and logged function type to a CVR number
		/// </summary>
		/// <param name="a_enChannel">Logging Channel</param>
		/// <param name="a_enFuncType">Logged function type</param>
		/// <returns>CVR number</returns>
		public int ChannelToCVR(enChanNum a_enChannel, enLogFuncType a_enFuncType)
		{
			// The channel is folded modulo 3 before the search, so a channel value of 4 is looked
			// up as 1. Channels in the second input group therefore resolve to the same CVR
			// numbers as the first. With no matching channel and type pair the result is 0.
			a_enChannel = (enChanNum)((int)a_enChannel % 3);

			foreach(sCVRFunction objFunction in m_objCVRFunction)
			{
				if ((objFunction.Channel == a_enChannel) && (objFunction.Type == a_enFuncType))
					return objFunction.CVR;
			}
			return 0;
		}
		/// <summary>
		/// Convert digital output description into index
		/// </summary>
		/// <param name="a_strOutput">Digital output description</param>
		/// <returns>Digital output index</returns>
		public int DigitalOutputToIndex(string a_strOutput)
		{
			int intCounter=0;

			foreach (string strOutput in m_strDigitalOutput)
			{
				if (strOutput == a_strOutput)
					return intCounter;
				intCounter++;
			}
			return 0;
		}
		/// <summary>
		/// Convert channel name to index
		/// </summary>
		/// <param name="a_strName">Channel name</param>
		/// <returns>Channel index</returns>
		public int ChannelNameToIndex(string a_strName)
		{
			int intCounter=0;

			foreach (string strName in m_strChannelName)
			{
				if (strName == a_strName)
					return intCounter;
				intCounter++;
			}
			return 0;
		}
		/// <summary>
		/// Convert application name to index
		/// </summary>
		/// <param name="a_enChanType">Channel Type</param>
		/// <param name="a_strName">application name</param>
		/// <returns>Application index</returns>
		public int ApplicationNameToIndex(enChanType a_enChanType, string a_strName)
		{
			int intCounter=0;

			if (a_enChanType == enChanType.CHANTYPE_DIGITAL)
			{
				foreach (string strName in m_strDigitalApp)
				{
					if (strName == a_strName)
						return intCounter;
					intCounter ++;
				}
			}
			else
			{
				foreach (string strName in m_strAnalogueApp)
				{
					if (strName == a_strName)
						return intCounter;
					intCounter ++;
				}
			}

			// A miss returns 0, the index of the first application of the chosen channel type.
			// Every channel type other than digital searches the analogue list.
			return 0;
		}
		/// <summary>
		/// Convert application index to application enumeration
		/// </summary>
		/// <param name="a_enAppGroup">application group</param>
		/// <param name="a_intIndex">Application index</param>
		/// <returns>enumerated application</returns>
		public enAnaApp IndexToApp(sAppGroup.enAppGroup a_enAppGroup, int a_intIndex)
		{
			return m_objAppGroup.IndexToApp(a_enAppGroup, a_intIndex);
		}
		/// <summary>
		/// Convert enumerated application to application index
		/// </summary>
		/// <param name="a_enAppGroup">Application group</param>
		/// <param name="a_enAnaApp">Enumerated application</param>
		/// <returns>application index</returns>
		public int AppToIndex(sAppGroup.enAppGroup a_enAppGroup, enAnaApp a_enAnaApp)
		{
			return m_objAppGroup.AppToIndex(a_enAppGroup, a_enAnaApp);
		}
		/// <summary>
		/// Get number of application handled by the group
		/// </summary>
		/// <param name="a_enAppGroup">Application group</param>
		/// <returns>number of applications within group</returns>
		public int GetMaxApp(sAppGroup.enAppGroup a_enAppGroup)
		{
			return m_objAppGroup.GetMaxApp(a_enAppGroup);
		}

		/// <summary>
		/// Convert sensor index to application group
		/// </summary>
		/// <param name="a_intIndex">Sensor index</param>
		/// <returns>application group</returns>
		public sAppGroup.enAppGroup SensorIndexToAppGroup(int a_intIndex)
		{
			return m_objAnalogueSensor[a_intIndex].AppGroup ;
		}
		/// <summary>
		/// Convert Sensor index to sensor number
		/// </summary>
		/// <param name="a_intIndex">Sensor index</param>
		/// <param name="analogue">Analogue sensor, set to false to search flow meter sensor array</param>
		/// <returns>Sensor number</returns>
		public int IndexToSensorNumber(int a_intIndex, bool analogue)
		{
			if(analogue)
				return m_objAnalogueSensor[a_intIndex].SensorNumber;
			else
				return m_objFlowMeter[a_intIndex].SensorNumber;
		}
		/// <summary>
		/// Convert sensor index to sensor type
		/// </summary>
		/// <param name="a_intIndex">Sensor index</param>
		/// <returns>Sensor type</returns>
		public int IndexToSensorType(int a_intIndex)
		{
			return Convert.ToInt32(m_objAnalogueSensor[a_intIndex].SensorType) ;
		}
		/// <summary>
		/// Convert Sensor index to sensor deascription
		/// </summary>
		/// <param name="a_intIndex">Sensor index</param>
		/// <returns>Sensor deascription string</returns>
		public string  IndexToSensorDeascription(int a_intIndex)
		{
			return m_objAnalogueSensor[a_intIndex].SensorDescription;
		}
		/// <summary>
		/// Convert Logger type index into Logger type
		/// </summary>
		/// <param name="a_intIndex">Logger type index</param>
		/// <returns>Logger type</returns>
		public string IndexToLoggerString(int a_intIndex)
		{
			// Negative indexes are not caught and throw. Indexes past the end return null.
			if(a_intIndex < m_objLoggerType.Length)
				return m_objLoggerType[a_intIndex].LoggerDescription;
			else
				return null;
		}
		/// <summary>
		/// Convert application index into application name string based on channel type
		/// </summary>
		/// <param name="a_enChanType">Channel Type</param>
		/// <param name="a_intIndex">Application index</param>
		/// <returns>application string name</returns>
		public string IndexToApplicationName(enChanType a_enChanType, int a_intIndex)
		{
			if (a_enChanType == enChanType.CHANTYPE_DIGITAL)
				return m_strDigitalApp[a_intIndex];
			else
				return m_strAnalogueApp[a_intIndex];
		}
		/// <summary>
		/// Get number of application supported by a particular sensor type and input channel
		/// </summary>
		/// <param name="a_intChanType">Logger channel type</param>
		/// <param name="a_intSensorType">Sensor type</param>
		/// <returns>number of application</returns>
		public int GetMaxApplicationIndex(int a_intChanType, int a_intSensorType, bool a_bolInternal)
		{
			if (a_intChanType == Convert.ToInt32(enChanType.CHANTYPE_DIGITAL))
				return m_strDigitalApp.Length;
			else
			{
				if (a_intSensorType == Convert.ToInt32(enSens.SENS_TRANSDUCER))
				{
					// For a transducer, the count returned is the numeric value of APP_DEPTH or
					// APP_FLOW. Only applications ahead of that entry in m_strAnalogueApp are then
					// offered, so the enum values must follow that list's order.
					if (a_bolInternal)
						return Convert.ToInt32(enAnaApp.APP_DEPTH);
					else
						return Convert.ToInt32(enAnaApp.APP_FLOW);
				}
				else
					return m_strAnalogueApp.Length;
			}
		}
		/// <summary>
		/// Convert config options into channel configuration byte
		/// </summary>
		/// <param name="a_uiOpts">Config options</param>
		/// <returns>Channel configuration byte</returns>
		public byte OptsToChannelConfig(uint a_uiOpts)
		{
			// This uses the same 0x017F mask and match order as OptsToLoggerType, so the two stay
			// consistent for any one options value. With no match it returns 0, which means no
			// input channels.
			foreach (sLoggerType objLoggerType in m_objLoggerType)
				if ((a_uiOpts & 0x017F) ==objLoggerType.LoggerType)
					return objLoggerType.ChannelConfig;

			return 0;
		}
		/// <summary>
		/// Get number of Logging functions based on application type
		/// </summary>
		/// <param name="a_enFuncType">Logging function</param>
		/// <returns>Number of logging functions</returns>
		public int GetMaxLoggingFunction(enLogFuncType a_enFuncType)
		{
			switch (a_enFuncType)
			{
				case enLogFuncType.FUNC_CURRENT    :
				case enLogFuncType.FUNC_STATE      :
					return m_strLoggingFunctionName.Length;
				default             :
					// Total is the last entry of m_strLoggingFunctionName. Subtracting one drops it
					// for every type except current and state.
					return m_strLoggingFunctionName.Length - 1;
			}
		}

		#endregion

		#region Singleton Pattern
		/// <summary>
		/// The instance is created lazily on first access, and the private constructor prevents
		/// other instances from being created.
		/// </summary>
		public static PLUtility Instance
		{
			get
			{
				if(m_Instance == null)
				{
					m_Instance = new PLUtility();
				}
				return m_Instance;
			}
		}

		private static PLUtility m_Instance = null;

		private PLUtility()
		{
		}
		#endregion
	}
}
