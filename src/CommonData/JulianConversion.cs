using System;

namespace DalleRex.CommonData
{
	/// <summary>
	/// Converts between logger times, Julian times and DateTime. The logger clock counts seconds
	/// from 1 January 2000 00:00 local time. A Julian time is that same count of seconds (a long),
	/// so logger times, Julian times and GetCurrentJulianTime compare directly.
	/// </summary>
	public class JulianConversion
	{
		private static readonly DateTime m_dtEpoch = new DateTime(2000, 1, 1, 0, 0, 0, DateTimeKind.Local);

		/// <summary>
		/// The PC's local time now, moved on by a_intOffsetSecs seconds, in logger format.
		/// </summary>
		public uint GetCurTimeLoggerFormat(int a_intOffsetSecs = 0)
		{
			return (uint)DateTimeToJulian(DateTime.Now.AddSeconds(a_intOffsetSecs));
		}

		/// <summary>
		/// The PC's local time now as a Julian time.
		/// </summary>
		public uint GetCurrentJulianTime()
		{
			return (uint)DateTimeToJulian(DateTime.Now);
		}

		/// <summary>
		/// A logger time as a Julian time (the same scale, widened).
		/// </summary>
		public long LoggerTimeToJulian(uint a_uiLoggerTime)
		{
			return a_uiLoggerTime;
		}

		/// <summary>
		/// The local date and time of a Julian time.
		/// </summary>
		public DateTime JulianToDateTime(long a_lngJulian)
		{
			return m_dtEpoch.AddSeconds(a_lngJulian);
		}

		/// <summary>
		/// Whole seconds from the epoch to a local date and time.
		/// </summary>
		private static long DateTimeToJulian(DateTime a_dtTime)
		{
			return (long)Math.Floor((a_dtTime - m_dtEpoch).TotalSeconds);
		}
	}
}
