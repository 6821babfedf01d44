using System;
using System.Collections.Generic;

using DalleRex.CommonData;
using DalleRex.PrimeLogComms;

namespace DalleRex.PrimeLogControl
{
	/// <summary>
	/// One logging function (average, minimum, maximum or total) of a channel: its settings, its
	/// event and output triggers, and the readings read back or derived for it. Readings lie on a
	/// regular grid: reading i belongs to Start plus i measurement intervals.
	/// </summary>
	public class LoggerData
	{
		#region Member Vars
		private int m_intChannelNumber;
		private enLogFuncType m_enLoggingFunctionType;
		private int m_intMeasurementInterval;
		private int m_intPhantomMeasurementInterval;
		private enLogFuncMode m_enLoggingMode = enLogFuncMode.LOG_NOTHING;
		private enLogFuncMode m_enPhantomLoggingMode = enLogFuncMode.LOG_NOTHING;
		private uint m_ulStart;
		private uint m_ulEnd;
		private LoggingFunctionEnum m_enMeasurementType = LoggingFunctionEnum.None;
		private DataUnitsType m_objMeasurementUnits = new DataUnitsType();
		private List<double> m_lstData = new List<double>();

		/// <summary>
		/// Triggers of this function, by enEventNum: slot 0 the event trigger, slots 1 and 2 the
		/// output triggers of digital outputs 0 and 1.
		/// </summary>
		public Event[] mEvent;
		#endregion Member Vars

		#region Constructors
		/// <summary>
		/// A function of channel a_intChannelNumber (enChanNum) of type a_enType.
		/// </summary>
		public LoggerData(int a_intChannelNumber, enLogFuncType a_enType)
		{
			m_intChannelNumber = a_intChannelNumber;
			m_enLoggingFunctionType = a_enType;
			mEvent = new Event[(int)enEventNum.NUM_EVENTS];
			for (int i = 0; i < mEvent.Length; i++)
				mEvent[i] = new Event();
		}
		#endregion Constructors

		#region Properties
		/// <summary>Measurement interval, an index into PLUtility.Instance.MeasureInterval (0 = not logged).</summary>
		public int MeasurementInterval
		{
			get { return m_intMeasurementInterval; }
			set { m_intMeasurementInterval = value; }
		}

		/// <summary>Interval index of a phantom function (logged only to derive others from).</summary>
		public int PhantomMeasurementInterval
		{
			get { return m_intPhantomMeasurementInterval; }
			set { m_intPhantomMeasurementInterval = value; }
		}

		/// <summary>Logging mode of the function.</summary>
		public enLogFuncMode LoggingMode
		{
			get { return m_enLoggingMode; }
			set { m_enLoggingMode = value; }
		}

		/// <summary>Logging mode of the phantom function.</summary>
		public enLogFuncMode PhantomLoggingMode
		{
			get { return m_enPhantomLoggingMode; }
			set { m_enPhantomLoggingMode = value; }
		}

		/// <summary>Start time (Julian seconds): the time of the first reading once data is held.</summary>
		public uint Start
		{
			get { return m_ulStart; }
			set { m_ulStart = value; }
		}

		/// <summary>Stop time (Julian seconds) of a start/stop function.</summary>
		public uint End
		{
			get { return m_ulEnd; }
			set { m_ulEnd = value; }
		}

		/// <summary>What the function measures.</summary>
		public LoggingFunctionEnum MeasurementType
		{
			get { return m_enMeasurementType; }
			set { m_enMeasurementType = value; }
		}

		/// <summary>The units the user reads the function in.</summary>
		public DataUnitsType MeasurementUnits
		{
			get { return m_objMeasurementUnits; }
			set { m_objMeasurementUnits = value; }
		}

		/// <summary>Average, minimum, maximum or total.</summary>
		public enLogFuncType LoggingFunctionType
		{
			get { return m_enLoggingFunctionType; }
		}

		/// <summary>The channel (enChanNum) the function belongs to.</summary>
		public int ChannelNumber
		{
			get { return m_intChannelNumber; }
		}

		/// <summary>Number of readings held.</summary>
		public int Readings
		{
			get { return m_lstData.Count; }
		}

		/// <summary>The readings, oldest first.</summary>
		public List<double> Data
		{
			get { return m_lstData; }
		}
		#endregion Properties

		#region Public Methods
		/// <summary>Reading a_intIndex.</summary>
		public double GetReading(int a_intIndex)
		{
			return m_lstData[a_intIndex];
		}

		/// <summary>
		/// Appends the first a_ulCount values of a block logged every a_intInterval (interval index)
		/// from a_ulStart. The 16-bit time fields of a_shtTimes (when within an interval a minimum or
		/// maximum occurred) are not kept: readings stay on the interval grid.
		/// </summary>
		public void AppendData(ref double[] a_dblValues, short[] a_shtTimes, uint a_ulStart, int a_intInterval, uint a_ulCount)
		{
			AppendData(ref a_dblValues, a_ulStart, a_intInterval, a_ulCount);
		}

		/// <summary>
		/// Appends the first a_ulCount values of a block logged every a_intInterval (interval index)
		/// from a_ulStart (Julian seconds), which becomes Start when no readings are held.
		/// </summary>
		public void AppendData(ref double[] a_dblValues, uint a_ulStart, int a_intInterval, uint a_ulCount)
		{
			if (m_lstData.Count == 0)
				m_ulStart = a_ulStart;
			for (int i = 0; i < a_ulCount && i < a_dblValues.Length; i++)
				m_lstData.Add(a_dblValues[i]);
		}

		/// <summary>
		/// Appends one reading at a_ulTime (Julian seconds), which becomes Start when it is the first.
		/// </summary>
		public void AppendData(double a_dblValue, uint a_ulTime)
		{
			if (m_lstData.Count == 0)
				m_ulStart = a_ulTime;
			m_lstData.Add(a_dblValue);
		}

		/// <summary>
		/// Drops all readings and sets Start to 0, so the next data sets it again.
		/// </summary>
		public void ClearAllData()
		{
			m_lstData.Clear();
			m_ulStart = 0;
		}

		/// <summary>
		/// Puts this function's logging mode into the mode bits of a_objParams.LogParam (the
		/// phantom mode when only the phantom interval is set) and its Start, in logger time, into
		/// CurDateTime. Interval, CVR and data size are the caller's.
		/// </summary>
		public void PackLoggingFunc(DataLogging a_objParams)
		{
			enLogFuncMode enMode = (m_intMeasurementInterval == 0 && m_intPhantomMeasurementInterval != 0) ? m_enPhantomLoggingMode : m_enLoggingMode;
			int intMask = (int)enLogFuncMode.LOG_MODE_MASK;
			a_objParams.LogParam = (byte)((a_objParams.LogParam & ~intMask) | ((int)enMode & intMask));
			if (m_ulStart != 0)
			{
				// Julian and logger times are both seconds; their offset is taken from one clock reading.
				JulianConversion objConvert = new JulianConversion();
				uint ulNow = objConvert.GetCurTimeLoggerFormat();
				a_objParams.CurDateTime = unchecked((uint)(m_ulStart - (objConvert.LoggerTimeToJulian(ulNow) - ulNow)));
			}
		}
		#endregion Public Methods
	}
}
