namespace DalleRex.PrimeLog
{
	/// <summary>
	/// One row of a lookup table: a key (Param1) and its value (Param2).
	/// </summary>
	public struct doubleLookup
	{
		private double m_dblParam1;
		private double m_dblParam2;

		/// <summary>
		/// A row with key a_dblKey and value a_dblValue.
		/// </summary>
		public doubleLookup(double a_dblKey, double a_dblValue)
		{
			m_dblParam1 = a_dblKey;
			m_dblParam2 = a_dblValue;
		}

		/// <summary>The key.</summary>
		public double Param1 { get { return m_dblParam1; } }

		/// <summary>The value.</summary>
		public double Param2 { get { return m_dblParam2; } }
	}
}
