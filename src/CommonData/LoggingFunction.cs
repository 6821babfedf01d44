using System;
using System.Collections;
using System.Collections.Generic;

namespace DalleRex.CommonData
{
	/// <summary>
	/// A named series of logged values: its site, interval, measurement type, units and readings
	/// type, and the blocks of values read from the logger.
	/// </summary>
	public class LoggingFunction
	{
		/// <summary>
		/// Marks a reading that has no value (no value, over range or under range).
		/// </summary>
		public static readonly double NO_VALUE = double.MinValue;

		#region Member Variables
		private string m_strName;
		private string m_strSiteName;
		private TimeSpan m_tsDataInterval;
		private LoggingFunctionType m_enType;
		private DataUnitsType m_objDataUnits = new DataUnitsType();
		private ReadingsType m_enReadingsType;
		private List<LoggedDataBlock> m_objBlocks = new List<LoggedDataBlock>();
		#endregion

		#region Properties
		/// <summary>Name of the series.</summary>
		public string Name { get { return m_strName; } set { m_strName = value; } }

		/// <summary>Site name of the logger.</summary>
		public string SiteName { get { return m_strSiteName; } set { m_strSiteName = value; } }

		/// <summary>Time between two values; blocks added later keep the interval set at that time.</summary>
		public TimeSpan DataInterval { get { return m_tsDataInterval; } set { m_tsDataInterval = value; } }

		/// <summary>Measurement type.</summary>
		public LoggingFunctionType Type { get { return m_enType; } set { m_enType = value; } }

		/// <summary>Units of the series.</summary>
		public DataUnitsType DataUnits { get { return m_objDataUnits; } set { m_objDataUnits = value; } }

		/// <summary>Kind of readings (average, minimum, ...).</summary>
		public ReadingsType ReadingsType { get { return m_enReadingsType; } set { m_enReadingsType = value; } }

		/// <summary>The blocks of logged values, in the order added.</summary>
		public LoggedDataBlock[] Blocks { get { return m_objBlocks.ToArray(); } }
		#endregion

		/// <summary>
		/// Adds a block of values (doubles, NO_VALUE for none) in the given units, the first taken
		/// at a_dtStart and the next ones DataInterval apart.
		/// </summary>
		public void AddLoggedDataBlock(DateTime a_dtStart, ArrayList a_arValues, DataUnitsEnum a_enUnits)
		{
			double[] l_dblValues = new double[a_arValues.Count];
			for (int i = 0; i < l_dblValues.Length; i++)
				l_dblValues[i] = Convert.ToDouble(a_arValues[i]);
			m_objBlocks.Add(new LoggedDataBlock(a_dtStart, m_tsDataInterval, l_dblValues, a_enUnits));
		}
	}

	/// <summary>
	/// Values logged at a fixed interval from a start time, in one unit.
	/// </summary>
	public class LoggedDataBlock
	{
		private DateTime m_dtStart;
		private TimeSpan m_tsInterval;
		private double[] m_dblValues;
		private DataUnitsEnum m_enUnits;

		/// <summary>
		/// A block of values, the first at a_dtStart, a_tsInterval apart.
		/// </summary>
		public LoggedDataBlock(DateTime a_dtStart, TimeSpan a_tsInterval, double[] a_dblValues, DataUnitsEnum a_enUnits)
		{
			m_dtStart = a_dtStart;
			m_tsInterval = a_tsInterval;
			m_dblValues = a_dblValues;
			m_enUnits = a_enUnits;
		}

		/// <summary>Time of the first value.</summary>
		public DateTime Start { get { return m_dtStart; } }

		/// <summary>Time between two values.</summary>
		public TimeSpan Interval { get { return m_tsInterval; } }

		/// <summary>The values (NO_VALUE for none).</summary>
		public double[] Values { get { return m_dblValues; } }

		/// <summary>Units of the values.</summary>
		public DataUnitsEnum Units { get { return m_enUnits; } }

		/// <summary>Time of value a_intIndex.</summary>
		public DateTime TimeOf(int a_intIndex)
		{
			return m_dtStart + TimeSpan.FromTicks(m_tsInterval.Ticks * a_intIndex);
		}
	}
}
