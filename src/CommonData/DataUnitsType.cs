using System;

namespace DalleRex.CommonData
{
	/// <summary>
	/// Units of logged values. DS_BAR, DS_BARS and BAR are all bar. UnitsMetres is metres of water,
	/// a depth or a pressure head (1 m = 0.0980665 bar).
	/// </summary>
	public enum DataUnitsEnum
	{
		UnitsNone = 0,
		UnitsMetres,
		DS_BAR,
		DS_BARS = DS_BAR,
		BAR = DS_BAR,
		DS_mBAR,
		DS_PSI,
		INCHES_WG,
		UnitsLitersPerSec
	}

	/// <summary>
	/// A unit of logged values, with its short description, conversions and the unit index the
	/// host blocks carry for each measurement type.
	/// </summary>
	public class DataUnitsType
	{
		#region Unit tables
		// Indexed by DataUnitsEnum: quantity (0 none, 1 pressure/head, 2 flow rate), factor to the
		// quantity's reference unit (bar, l/s) and short description.
		private static readonly int[] m_intQuantity = { 0, 1, 1, 1, 1, 1, 2 };
		private static readonly double[] m_dblFactor = { 1.0, 0.0980665, 1.0, 0.001, 0.0689475729, 0.0024908891, 1.0 };
		private static readonly string[] m_strShort = { "", "m", "bar", "mbar", "psi", "inWG", "l/s" };

		// Host block unit index -> unit, per quantity; entry 0 is the base unit of the logger.
		private static readonly DataUnitsEnum[][] m_enIndexTable =
		{
			new DataUnitsEnum[] { DataUnitsEnum.UnitsNone },
			new DataUnitsEnum[] { DataUnitsEnum.UnitsMetres, DataUnitsEnum.BAR, DataUnitsEnum.DS_mBAR, DataUnitsEnum.DS_PSI, DataUnitsEnum.INCHES_WG },
			new DataUnitsEnum[] { DataUnitsEnum.UnitsLitersPerSec }
		};
		#endregion

		private DataUnitsEnum m_enUnits;

		#region Constructors
		/// <summary>
		/// No unit (UnitsNone).
		/// </summary>
		public DataUnitsType() : this(DataUnitsEnum.UnitsNone)
		{
		}

		/// <summary>
		/// The given unit.
		/// </summary>
		public DataUnitsType(DataUnitsEnum a_enUnits)
		{
			m_enUnits = a_enUnits;
		}
		#endregion

		#region Properties and conversions
		/// <summary>
		/// Short text of the unit, e.g. "bar", "m", "l/s".
		/// </summary>
		public string ShortDescription
		{
			get
			{
				return m_strShort[(int)m_enUnits];
			}
		}

		/// <summary>
		/// The unit as a DataUnitsEnum.
		/// </summary>
		public static implicit operator DataUnitsEnum(DataUnitsType a_objUnits)
		{
			return a_objUnits.m_enUnits;
		}

		/// <summary>
		/// Converts a value between two units of the same quantity; UnitsNone on either side leaves
		/// the value as it is. Throws ArgumentException for units of different quantities.
		/// </summary>
		public static double ConvertUnits(double a_dblValue, DataUnitsEnum a_enFrom, DataUnitsEnum a_enTo)
		{
			if (a_enFrom == a_enTo || a_enFrom == DataUnitsEnum.UnitsNone || a_enTo == DataUnitsEnum.UnitsNone)
				return a_dblValue;
			if (m_intQuantity[(int)a_enFrom] != m_intQuantity[(int)a_enTo])
				throw new ArgumentException(String.Format("Cannot convert {0} to {1}", a_enFrom, a_enTo));
			return a_dblValue * m_dblFactor[(int)a_enFrom] / m_dblFactor[(int)a_enTo];
		}

		/// <summary>
		/// The unit the logger's values of a measurement type are in: metres (of water) for
		/// pressure and depth, l/s for flow rate.
		/// </summary>
		public static DataUnitsEnum GetPrimeLogBaseUnits(LoggingFunctionEnum a_enType)
		{
			return IndexTable(a_enType)[0];
		}

		/// <summary>
		/// The unit of a host block unit index for a measurement type; an unknown index gives the
		/// base unit.
		/// </summary>
		public static DataUnitsType FindPrimeLogDataUnit(LoggingFunctionEnum a_enType, int a_intUnitIndex)
		{
			DataUnitsEnum[] l_enTable = IndexTable(a_enType);
			return new DataUnitsType((a_intUnitIndex >= 0 && a_intUnitIndex < l_enTable.Length) ? l_enTable[a_intUnitIndex] : l_enTable[0]);
		}

		/// <summary>
		/// The host block unit index of this unit for a measurement type (the inverse of
		/// FindPrimeLogDataUnit); 0, the base unit, when the unit does not belong to the type.
		/// </summary>
		public int GetPrimeLogdataUnitIndex(LoggingFunctionEnum a_enType)
		{
			return Math.Max(0, Array.IndexOf(IndexTable(a_enType), m_enUnits));
		}

		/// <summary>
		/// Unit index table of the quantity a measurement type measures.
		/// </summary>
		private static DataUnitsEnum[] IndexTable(LoggingFunctionEnum a_enType)
		{
			switch (a_enType)
			{
				case LoggingFunctionEnum.PressureType:
				case LoggingFunctionEnum.WaterDepthType:
					return m_enIndexTable[1];
				case LoggingFunctionEnum.FlowRateType:
					return m_enIndexTable[2];
				default:
					return m_enIndexTable[0];
			}
		}
		#endregion
	}
}
