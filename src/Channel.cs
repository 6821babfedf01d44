using System;

using DalleRex.CommonData;
using DalleRex.PrimeLogComms;
using DalleRex.PrimeLogControl.Sensors;

namespace DalleRex.PrimeLogControl
{
	/// <summary>
	/// One logger channel: its sensors, its four logging functions and its latest values. Every
	/// channel carries both an analogue and a digital sensor, since reading a configuration may
	/// retype a channel; ChannelType decides which one converts its values.
	/// </summary>
	public class Channel
	{
		#region Member Vars
		private enChanType m_enChannelType;
		private enChanNum m_enChannelNum;
		private bool m_blnChannelAvailable;
		private AnalogueSensor m_objAnaSensor;
		private DigitalSensor m_objDigSensor;
		private LoggingFunctionEnum m_enMeasType = LoggingFunctionEnum.None;
		private double m_dblCurrentValue;
		private double m_dblCurrentTotal;

		/// <summary>
		/// The logging functions, indexed by enLogFuncType (average, minimum, maximum, total).
		/// </summary>
		public LoggerData[] m_objLoggerData;
		#endregion Member Vars

		#region Constructors
		/// <summary>
		/// A channel of type a_enType at position a_enNum, with a flow application on each sensor
		/// (the applications the sensors name by default).
		/// </summary>
		public Channel(enChanType a_enType, enChanNum a_enNum)
		{
			m_enChannelType = a_enType;
			m_enChannelNum = a_enNum;
			m_objAnaSensor = new AnalogueSensor();
			m_objAnaSensor.Application = new FlowApplication();
			m_objDigSensor = new DigitalSensor();
			m_objDigSensor.Application = new FlowMeter();
			m_objLoggerData = new LoggerData[(int)enLogFuncType.FUNC_TOTAL + 1];
			for (int i = 0; i < m_objLoggerData.Length; i++)
				m_objLoggerData[i] = new LoggerData((int)a_enNum, (enLogFuncType)i);
		}
		#endregion Constructors

		#region Properties
		/// <summary>Analogue or digital.</summary>
		public enChanType ChannelType
		{
			get { return m_enChannelType; }
			set { m_enChannelType = value; }
		}

		/// <summary>The channel's position, an enChanNum value.</summary>
		public int ChannelNum
		{
			get { return (int)m_enChannelNum; }
		}

		/// <summary>
		/// Position among channels of its own type: analogue 2 and 5 give 0 and 1, digital 0, 1, 3
		/// and 4 give 0 to 3.
		/// </summary>
		public int ChanNumEx
		{
			get
			{
				int intNum = (int)m_enChannelNum;
				return (m_enChannelType == enChanType.CHANTYPE_ANALOGUE) ? intNum / 3 : intNum - intNum / 3;
			}
		}

		/// <summary>Whether the logger type has this channel.</summary>
		public bool ChannelAvailable
		{
			get { return m_blnChannelAvailable; }
			set { m_blnChannelAvailable = value; }
		}

		/// <summary>The analogue sensor.</summary>
		public AnalogueSensor AnaSensor
		{
			get { return m_objAnaSensor; }
		}

		/// <summary>The digital sensor.</summary>
		public DigitalSensor DigSensor
		{
			get { return m_objDigSensor; }
		}

		/// <summary>What the channel measures.</summary>
		public LoggingFunctionEnum MeasType
		{
			get { return m_enMeasType; }
		}

		/// <summary>Latest calibrated value read from the logger.</summary>
		public double CurrentValue
		{
			get { return m_dblCurrentValue; }
			set { m_dblCurrentValue = value; }
		}

		/// <summary>Latest calibrated total read from the logger.</summary>
		public double CurrentTotal
		{
			get { return m_dblCurrentTotal; }
			set { m_dblCurrentTotal = value; }
		}
		#endregion Properties

		#region Public Methods
		/// <summary>Sets what the channel measures.</summary>
		public void SetMeasType(LoggingFunctionEnum a_enMeasType)
		{
			m_enMeasType = a_enMeasType;
		}

		/// <summary>
		/// True when the function is worked out from the average readings instead of read from the
		/// logger; only analogue applications derive.
		/// </summary>
		public bool Derived(enLogFuncType a_enFuncType)
		{
			return m_enChannelType == enChanType.CHANTYPE_ANALOGUE && m_objAnaSensor.Application.Derived(a_enFuncType);
		}

		/// <summary>
		/// Derives a_objDest from the readings of a_objSource through the analogue application.
		/// </summary>
		public int DeriveValues(EventLog a_objEventLog, LoggerData a_objSource, LoggerData a_objDest)
		{
			if (m_enChannelType != enChanType.CHANTYPE_ANALOGUE)
				return 0;
			return m_objAnaSensor.Application.DeriveValues(a_objSource, a_objDest);
		}

		/// <summary>
		/// Calibrates a raw logger value (any integer width; negative values are sign-extended 32-bit
		/// readings): through the analogue sensor and application, or the digital application for
		/// register a_enCVR.
		/// </summary>
		public double CalValue(long a_lngRaw, bool a_blnUseOffset, bool a_blnGroundLevel, eCVRNumber a_enCVR)
		{
			uint uiRaw = unchecked((uint)a_lngRaw);
			if (m_enChannelType == enChanType.CHANTYPE_ANALOGUE)
				return m_objAnaSensor.CalAnalogueValue(uiRaw, a_blnUseOffset, a_blnGroundLevel);
			return m_objDigSensor.CalDigitalValue(uiRaw, a_enCVR);
		}

		/// <summary>The raw logger value of an engineering value (reverse of CalValue).</summary>
		public int UnCalValue(float a_fltValue, bool a_blnUseOffset, bool a_blnGroundLevel, eCVRNumber a_enCVR)
		{
			if (m_enChannelType == enChanType.CHANTYPE_ANALOGUE)
				return m_objAnaSensor.UnCalAnalogueValue(a_fltValue, a_blnUseOffset, a_blnGroundLevel);
			return m_objDigSensor.UnCalDigitalValue(a_fltValue, a_enCVR);
		}

		/// <summary>
		/// Converts a raw analogue reading through the sensor only, before any application.
		/// </summary>
		public double CalPressureValue(int a_intRaw, bool a_blnUseOffset, bool a_blnGroundLevel)
		{
			return m_objAnaSensor.Sensor.CalPressureValue(unchecked((uint)a_intRaw), a_blnUseOffset, a_blnGroundLevel);
		}

		/// <summary>
		/// Gives what the channel measures and the units the user reads it in (those of the average
		/// function, else the base units of the measurement).
		/// </summary>
		public void GetUserUnits(ref LoggingFunctionEnum a_enMeasurement, ref DataUnitsType a_objUnits)
		{
			a_enMeasurement = m_enMeasType;
			DataUnitsType objUnits = m_objLoggerData[(int)enLogFuncType.FUNC_AVERAGE].MeasurementUnits;
			a_objUnits = (objUnits != null) ? objUnits : new DataUnitsType(DataUnitsType.GetPrimeLogBaseUnits(m_enMeasType));
		}

		/// <summary>
		/// The CVR that logs function a_intFuncType (enLogFuncType) of this channel; 0 if none.
		/// </summary>
		public int GetLoggingFuncCVR(int a_intFuncType)
		{
			return m_objAnaSensor.Sensor.GetLoggingFuncCVR(m_objLoggerData[a_intFuncType]);
		}

		/// <summary>
		/// Fills a_objParams from index 0 with the logger commands that set function a_intFuncType
		/// and returns how many were filled: the sensor's own set-up if it has one, else one command
		/// for an active, not derived function with a CVR, else 0.
		/// </summary>
		public int GetLoggingFuncSetParams(int a_intFuncType, DataLogging[] a_objParams)
		{
			LoggerData objData = m_objLoggerData[a_intFuncType];
			int intCount = m_objAnaSensor.Sensor.GetLoggingFuncSetParams(objData, ref a_objParams);
			if (intCount > 0 || Derived((enLogFuncType)a_intFuncType))
				return intCount;

			bool blnPhantom = (objData.MeasurementInterval == 0);
			int intInterval = blnPhantom ? objData.PhantomMeasurementInterval : objData.MeasurementInterval;
			enLogFuncMode enMode = blnPhantom ? objData.PhantomLoggingMode : objData.LoggingMode;
			int intCVR = GetLoggingFuncCVR(a_intFuncType);
			if (intInterval == 0 || enMode == enLogFuncMode.LOG_NOTHING || intCVR == 0)
				return 0;

			DataLogging objParams = a_objParams[0];
			objParams.CVR = Convert.ToByte(intCVR);
			objParams.MeasureInt = Convert.ToByte(intInterval);
			objParams.SamplePeriod = Convert.ToByte(PLUtility.Instance.MeasIntToSampPer(intInterval));
			objParams.SettlingTime = 0;
			objParams.LogParam = Convert.ToByte(PLUtility.Instance.CVRToDataSize(intCVR) << 5);
			objData.PackLoggingFunc(objParams);
			return 1;
		}
		#endregion Public Methods
	}
}
