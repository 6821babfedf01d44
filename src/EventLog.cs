/*
 * Decodes raw logger event records into EventLogEntry objects, keeps them in arrival order, and
 * answers queries that filter them by type, CVR and time. AppendData is the only path that parses
 * device bytes; FindEntries and NumEntries with the same arguments apply the same filter, so a
 * caller can size the result array from the count before filling it. EventLogEntry can also be
 * filled locally for program readback events stamped with the current time.
 */
using System;
using System.Windows.Forms;
using System.Collections;
using DalleRex.CommonData;

namespace DalleRex.PrimeLogControl
{
	public class EventLogEntry
	{
		public DateTime			m_dtDateTime;
		public CommonData.EventType		EventType;
		public int				EventState;
		public byte				m_bytCVR;
		public Double			m_dblValue;
		public double			m_dblThreshold;
		public int				m_intChannel;
		public byte[]			EventData;

		/// <summary>
		/// EventData always holds three bytes; AppendData copies record bytes 5 to 7 into it, so
		/// EventData[0] is the CVR byte the queries filter on.
		/// </summary>
		public EventLogEntry()
		{
			EventData = new byte[3];
		}

		public void PopulateProgramReadbackEvent(int a_intChannelNum, SystemEventState a_enSystemEventState)
		{		
			EventType = DalleRex.CommonData.EventType.Event_System;
			EventState = Convert.ToInt32(a_enSystemEventState);
			PopulateProgramReadbackEvent(a_intChannelNum);
		}

		public void PopulateProgramReadbackEvent(int a_intChannelNum, ChangeOfStateEventState a_enChangeEventState)
		{
			EventType = DalleRex.CommonData.EventType.Event_ChangeOfState;
			EventState = Convert.ToInt32(a_enChangeEventState);
			PopulateProgramReadbackEvent(a_intChannelNum);
		}

		private void PopulateProgramReadbackEvent(int a_intChannelNum)
		{
			m_intChannel = a_intChannelNum;
			System.Globalization.CultureInfo objSavedCulture = System.Threading.Thread.CurrentThread.CurrentCulture;
			System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("en-GB");
			m_dtDateTime = DateTime.Now;
			System.Threading.Thread.CurrentThread.CurrentCulture = objSavedCulture;
		}
	}

	public class EventLog
	{
		/// <summary>
		/// Both counters are static, so every EventLog instance shares them; each is reset at the
		/// start of its query and counts entries scanned.
		/// </summary>
		public static int intFindEntriesIndex;
		public static int m_intNumEntriesIndex;

		private ArrayList m_arEventData;
		private JulianConversion m_objJC = new JulianConversion();

		#region properties
		public ArrayList EventLogEntries
		{
			get
			{
				return m_arEventData;
			}
		}

		#endregion

		public EventLog()
		{
			m_arEventData = new System.Collections.ArrayList();
		}

		#region public methods

		/// <summary>
		/// Returns the first event in the array whose type matches, or null when none does.
		/// </summary>
		public static Event GetEvent(Event[] arEvents, enEventType eEventType)
		{
			Event objEvent = null;

			foreach(Event objCandidate in arEvents)
			{
				if(objCandidate.EventType == eEventType)
				{
					objEvent = objCandidate;
					break;
				}
			}

			return objEvent;
		}

		/// <summary>
		/// Parses one record and returns the entry count after adding it. Bytes 0 to 3 are a logger
		/// timestamp converted through Julian to DateTime, byte 4 holds the type in its low three
		/// bits and the state in its upper five, and bytes 5 to 7 hold type-specific data.
		/// </summary>
		public int AppendData(int a_intSlave, Logger a_objLogger, ref byte[] a_bytData)
		{
			EventLogEntry strctLogEntry = new EventLogEntry();

			strctLogEntry.m_dtDateTime = m_objJC.JulianToDateTime(m_objJC.LoggerTimeToJulian(BitConverter.ToUInt32(a_bytData, 0)));
			strctLogEntry.EventType = (DalleRex.CommonData.EventType)(a_bytData[4] & 0x07);
			// The stored type is the three-bit field minus one; for byte 4 = 0x1A the field is 2,
			// so the type value is 1 and the state is 3.
			strctLogEntry.EventType -= 1;
			strctLogEntry.EventState = a_bytData[4] >> 3;

			switch(strctLogEntry.EventType)
			{
				case DalleRex.CommonData.EventType.Event_ChangeOfState:
					strctLogEntry.m_bytCVR = a_bytData[5];
					strctLogEntry.m_intChannel = PLUtility.Instance.CVRToChannel(strctLogEntry.m_bytCVR);
					break;

				case DalleRex.CommonData.EventType.Event_Threshold:
					strctLogEntry.m_bytCVR = a_bytData[5];
					// Threshold events offset the channel by three per slave, so CVR channel 1 on
					// slave 2 becomes channel 7. The recorded threshold comes from the logger's
					// current average-function internal event setting, not from the record.
					strctLogEntry.m_intChannel = PLUtility.Instance.CVRToChannel(strctLogEntry.m_bytCVR) + (a_intSlave * 3);
					switch((ThresholdEventState)strctLogEntry.EventState)
					{
						case ThresholdEventState.ThresholdEventState_Low:
							strctLogEntry.m_dblThreshold = a_objLogger.LoggChannel[strctLogEntry.m_intChannel].m_objLoggerData[(int)enLogFuncType.FUNC_AVERAGE].mEvent[(int)enEventNum.EVENT_INTERNAL].LowThreshold;
							break;
						case ThresholdEventState.ThresholdEventState_High:
							strctLogEntry.m_dblThreshold = a_objLogger.LoggChannel[strctLogEntry.m_intChannel].m_objLoggerData[(int)enLogFuncType.FUNC_AVERAGE].mEvent[(int)enEventNum.EVENT_INTERNAL].HighThreshold;
							break;
					}

					// Bytes 6 and 7 form the raw reading, byte 7 high, converted through that
					// channel's calibration.
					strctLogEntry.m_dblValue = a_objLogger.LoggChannel[strctLogEntry.m_intChannel].CalValue(a_bytData[7] << 8 | a_bytData[6], true, true, (eCVRNumber)strctLogEntry.m_bytCVR);					
					break;

				case DalleRex.CommonData.EventType.Event_System:
					strctLogEntry.m_bytCVR = a_bytData[5];
					break;

				// Unrecognised types keep CVR and value at 0, but EventData still receives bytes 5
				// to 7.
				default:
					strctLogEntry.m_bytCVR = 0;
					strctLogEntry.m_dblValue = 0;
					break;
			}

			Array.Copy(a_bytData, 5, strctLogEntry.EventData, 0, 3);
			m_arEventData.Add(strctLogEntry);

			return m_arEventData.Count;
		}

		/// <summary>
		/// Sets the entry and returns its index, or returns -1 leaving the reference unchanged when
		/// the index is at or past the end.
		/// </summary>
		public int GetEntry(int a_intIndex, ref EventLogEntry a_strctLogEntry)
		{
			if(a_intIndex >= m_arEventData.Count)
				return -1;

			a_strctLogEntry = (EventLogEntry)m_arEventData[a_intIndex];
			return a_intIndex;
		}

		/// <summary>
		/// Copies matching entries into the caller's array and returns how many; the array must
		/// already be large enough, for example as sized by NumEntries with the same arguments. A
		/// start or end of 0 means unbounded: start defaults to the first entry's time and end to
		/// DateTime.MaxValue, and the range includes the start but excludes the end.
		/// </summary>
		public int FindEntries(int a_intType, int a_intCVR, ulong a_ulStartTime, ulong a_ulEndTime, ref EventLogEntry[] a_strctLogEntry)
		{
			int intIndex = 0;
			
			DateTime dtStart, dtEnd;

			if(m_arEventData.Count > 0)
			{
				dtStart = ((EventLogEntry)m_arEventData[0]).m_dtDateTime;
				dtEnd = DateTime.MaxValue;

				if(a_ulStartTime != 0)
					dtStart = m_objJC.JulianToDateTime((long)a_ulStartTime);

				if(a_ulEndTime != 0)
					dtEnd = m_objJC.JulianToDateTime((long)a_ulEndTime);

				intFindEntriesIndex = 0;
				foreach(EventLogEntry strctLogEntry in m_arEventData)
				{
					// CVR 0 matches every CVR; otherwise EventData[0] must equal it.
					if(a_intCVR == 0)
					{
						if((int)strctLogEntry.EventType == a_intType)
						{
							if(strctLogEntry.m_dtDateTime >= dtStart && strctLogEntry.m_dtDateTime < dtEnd)
								a_strctLogEntry[intIndex++] = strctLogEntry;
						}
					}
					else if(((int)strctLogEntry.EventType == a_intType) && (strctLogEntry.EventData[0] == a_intCVR) && strctLogEntry.m_dtDateTime >= dtStart && strctLogEntry.m_dtDateTime < dtEnd)
					{
						a_strctLogEntry[intIndex++] = strctLogEntry;
					}
					else if (((int)strctLogEntry.EventType == a_intType) && (strctLogEntry.EventData[0] == a_intCVR) && strctLogEntry.m_dtDateTime >= ((EventLogEntry)m_arEventData[0]).m_dtDateTime && strctLogEntry.m_dtDateTime < dtEnd && intFindEntriesIndex == 0)
					{
						a_strctLogEntry[intIndex++] = strctLogEntry;
					}
					intFindEntriesIndex++;
				}
			}

			return intIndex;
		}

		/// <summary>
		/// Collects every entry of the type regardless of CVR and time, with the same array-size
		/// rule as above.
		/// </summary>
		public int FindEntries(int a_intType, ref EventLogEntry[] a_strctLogEntry)
		{
			int intIndex = 0;

			if(m_arEventData.Count > 0)
			{
				foreach(EventLogEntry strctLogEntry in m_arEventData)
				{
					if((int)strctLogEntry.EventType == a_intType)
					{
						a_strctLogEntry[intIndex++] = strctLogEntry;
					}
				}
			}

			return intIndex;
		}

		/// <summary>
		/// Counts with exactly the filter of the five-argument FindEntries.
		/// </summary>
		public int NumEntries(int a_intType, int a_intCVR, ulong a_ulStartTime, ulong a_ulEndTime)
		{ 
			int intNum = 0;

			DateTime dtStart, dtEnd;

			if(m_arEventData.Count > 0)
			{
				dtStart = ((EventLogEntry)m_arEventData[0]).m_dtDateTime;
				dtEnd = DateTime.MaxValue;

				if(a_ulStartTime != 0)
					dtStart = m_objJC.JulianToDateTime((long)a_ulStartTime);

				if(a_ulEndTime != 0)
					dtEnd = m_objJC.JulianToDateTime((long)a_ulEndTime );

				m_intNumEntriesIndex = 0;
				foreach(EventLogEntry strctLogEntry in m_arEventData)
				{
					if(a_intCVR == 0)
					{
						if((int)strctLogEntry.EventType == a_intType)
							if(strctLogEntry.m_dtDateTime >= dtStart && strctLogEntry.m_dtDateTime < dtEnd)
								intNum++;
					}
					else if(((int)strctLogEntry.EventType == a_intType) && (strctLogEntry.EventData[0] == a_intCVR) && strctLogEntry.m_dtDateTime >= dtStart && strctLogEntry.m_dtDateTime < dtEnd)
					{
						intNum++;
					}
					else if (((int)strctLogEntry.EventType == a_intType) && (strctLogEntry.EventData[0] == a_intCVR) && strctLogEntry.m_dtDateTime >= ((EventLogEntry)m_arEventData[0]).m_dtDateTime && strctLogEntry.m_dtDateTime < dtEnd && m_intNumEntriesIndex == 0)
					{
						intNum++;
					}
					m_intNumEntriesIndex++;
				}
			}

			return intNum;
		}

		public int NumEntries(int a_intType)
		{
			int intNum = 0;

			if(m_arEventData.Count > 0)
			{
				foreach(EventLogEntry strctLogEntry in m_arEventData)
				{
					if((int)strctLogEntry.EventType == a_intType)
						intNum++;
				}
			}

			return intNum;
		}

		/// <summary>
		/// Removes all entries; the static counters are left as they were.
		/// </summary>
		public void ClearAllData()
		{
			m_arEventData.Clear();
		}
		#endregion
	}
}
