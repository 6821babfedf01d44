namespace DalleRex.PrimeLog
{
	/// <summary>
	/// One row of a lookup table: a key (Param1) and its value (Param2).
	/// </summary>
	public struct doubleLookup
	{
		private double m_dblKey;
		private double m_dblValue;

		/// <summary>
		/// A row with key a_dblKey and value a_dblValue.
		/// </summary>
		public doubleLookup(double a_dblKey, double a_dblValue)
		{
			m_dblKey = a_dblKey;
			m_dblValue = a_dblValue;
		}

		/// <summary>The key.</summary>
		public double Param1 { get { return m_dblKey; } }

		/// <summary>The value.</summary>
		public double Param2 { get { return m_dblValue; } }
	}
}
