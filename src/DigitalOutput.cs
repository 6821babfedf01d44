using System;

namespace DalleRex.PrimeLogControl
{
	/// <summary>
	/// One digital output of the logger, driven by output triggers.
	/// </summary>
	public class DigitalOutput
	{
		private bool m_blnActiveHigh;
		private bool m_blnOutputAvailable;

		/// <summary>
		/// An output of its own, not yet available and active low until the logger type and its
		/// triggers say otherwise.
		/// </summary>
		public DigitalOutput()
		{
		}

		/// <summary>True when the output is driven high while its trigger is active.</summary>
		public bool ActiveHigh
		{
			get { return m_blnActiveHigh; }
			set { m_blnActiveHigh = value; }
		}

		/// <summary>True when the logger has the output and no trigger uses it.</summary>
		public bool OutputAvailable
		{
			get { return m_blnOutputAvailable; }
			set { m_blnOutputAvailable = value; }
		}
	}
}
