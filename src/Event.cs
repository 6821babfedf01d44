/*
 * Holds one event or output-trigger setting for a logger channel in engineering units and converts
 * it to and from the raw CmdEventTrigger and CmdOutputTrigger blocks. Pack methods turn a
 * threshold plus or minus the deadband into raw trigger and return counts through
 * Channel.UnCalValue, and write a trigger code chosen from the event type. Unpack methods go the
 * other way: they read the code back into an event type, then rebuild threshold and deadband
 * through Channel.CalValue. The CVR byte travels with each block and selects the conversion in
 * every call, so it is set before any values are converted.
 */
using System;
using System.Windows.Forms;
using DalleRex.CommonData;
using DalleRex.PrimeLogComms;

namespace DalleRex.PrimeLogControl
{
	/// <summary>
	/// Summary description for Event.
	/// </summary>
	public class Event
	{
		private enEventType m_enEventType;
		/// <summary>
		/// -1 means no output is assigned; UnPackOutputBlock sets it back to -1 when the trigger
		/// code is not recognised.
		/// </summary>
		private int m_intOutput = -1;
		private byte m_ucCVR;
		private float m_fltHiThreshold;
		private float m_fltLoThreshold;
		private float m_fltDeadband;
		private uint m_ulVolThres;
		private byte m_ucAlarm;

		private CmdEventTrigger m_objCmdEventTrigger = new CmdEventTrigger();
		private CmdOutputTrigger m_objCmdOutputTrigger = new CmdOutputTrigger();

		#region properties
		public enEventType EventType
		{
			get
			{
				return m_enEventType;
			}
			set
			{
				m_enEventType = value;
			}
		}
		public int Output
		{
			get
			{
				return m_intOutput;
			}
			set
			{
				m_intOutput = value;
			}
		}
		public byte cvr
		{
			get
			{
				return m_ucCVR;
			}
			set
			{
				m_ucCVR = value;
			}
		}
		public float HighThreshold
		{
			get
			{
				return m_fltHiThreshold;
			}
			set
			{
				m_fltHiThreshold = value;
			}
		}
		public float LowThreshold
		{
			get
			{
				return m_fltLoThreshold;
			}
			set
			{
				m_fltLoThreshold = value;
			}
		}
		public float DeadBand
		{
			get
			{
				return m_fltDeadband;
			}
			set
			{
				m_fltDeadband = value;
			}
		}
		public uint VolumeThreshold
		{
			get
			{
				return m_ulVolThres;
			}
			set
			{
				m_ulVolThres = value;
			}
		}
		public byte Alarm
		{
			get
			{
				return m_ucAlarm;
			}
			set
			{
				m_ucAlarm = value;
			}
		}
		#endregion

		public Event()
		{
		}

		#region public methods
		
		/// <summary>
		/// Fills the caller's event block from this setting and always returns 0. All four raw
		/// levels are zeroed first, so only the levels the chosen type uses carry values. Example
		/// for EVENT_GTTHRES with HighThreshold 10 and DeadBand 1: the trigger level is
		/// UnCalValue(11) and the return level UnCalValue(9), giving hysteresis around 10.
		/// </summary>
		public int PackEventBlock(CmdEventTrigger a_objEventTrigger, Channel a_objChannel)
		{
			a_objEventTrigger.CVR = m_ucCVR;
			a_objEventTrigger.HighThreshold = a_objEventTrigger.HighReturn = a_objEventTrigger.LowThreshold = a_objEventTrigger.LowReturn = 0;
			a_objEventTrigger.Alarm = m_ucAlarm;

			switch(m_enEventType)
			{
				case enEventType.EVENT_GTTHRES:
					a_objEventTrigger.HighThreshold = (short)a_objChannel.UnCalValue(m_fltHiThreshold+m_fltDeadband, true, false, (eCVRNumber)m_ucCVR);
					a_objEventTrigger.HighReturn = (short)a_objChannel.UnCalValue(m_fltHiThreshold-m_fltDeadband, true, false, (eCVRNumber)m_ucCVR);
					a_objEventTrigger.EventTrigger = 0x01;
					break;
				// Below-threshold events mirror the high case: trigger at threshold minus
				// deadband, return at threshold plus deadband.
				case enEventType.EVENT_LTTHRES:
					a_objEventTrigger.LowThreshold = (short)a_objChannel.UnCalValue(m_fltLoThreshold-m_fltDeadband, true, false, (eCVRNumber)m_ucCVR);
					a_objEventTrigger.LowReturn = (short)a_objChannel.UnCalValue(m_fltLoThreshold+m_fltDeadband, true, false, (eCVRNumber)m_ucCVR);
					a_objEventTrigger.EventTrigger = 0x02;
					break;
				// Out-of-band uses both pairs and code 0x03, the bitwise OR of the high (0x01) and
				// low (0x02) codes.
				case enEventType.EVENT_OUTTHRES:
					a_objEventTrigger.HighThreshold = (short)a_objChannel.UnCalValue(m_fltHiThreshold+m_fltDeadband, true, false, (eCVRNumber)m_ucCVR);
					a_objEventTrigger.HighReturn = (short)a_objChannel.UnCalValue(m_fltHiThreshold-m_fltDeadband, true, false, (eCVRNumber)m_ucCVR);
					a_objEventTrigger.LowThreshold = (short)a_objChannel.UnCalValue(m_fltLoThreshold-m_fltDeadband, true, false, (eCVRNumber)m_ucCVR);
					a_objEventTrigger.LowReturn = (short)a_objChannel.UnCalValue(m_fltLoThreshold+m_fltDeadband, true, false, (eCVRNumber)m_ucCVR);
					a_objEventTrigger.EventTrigger = 0x03;
					break;
				// Digital events carry no levels; codes are 0x01 for low, 0x10 for high and 0x11
				// for both. 0x01 is also the greater-than code, so the CVR decides which meaning
				// UnPackEventBlock reads back.
				case enEventType.EVENT_DIGLOW:
					a_objEventTrigger.HighThreshold = 0;
					a_objEventTrigger.HighReturn = 0;
					a_objEventTrigger.LowThreshold = 0;
					a_objEventTrigger.LowReturn = 0;
					a_objEventTrigger.EventTrigger = 0x01;
					break;
				case enEventType.EVENT_DIGHIGH:
					a_objEventTrigger.HighThreshold = 0;
					a_objEventTrigger.HighReturn = 0;
					a_objEventTrigger.LowThreshold = 0;
					a_objEventTrigger.LowReturn = 0;
					a_objEventTrigger.EventTrigger = 0x10;
					break;
				case enEventType.EVENT_DIGBOTH:
					a_objEventTrigger.HighThreshold = 0;
					a_objEventTrigger.HighReturn = 0;
					a_objEventTrigger.LowThreshold = 0;
					a_objEventTrigger.LowReturn = 0;
					a_objEventTrigger.EventTrigger = 0x11;
					break;
				// Any other type, including unset, writes trigger code 0 while keeping the CVR and
				// Alarm already written.
				default:
					a_objEventTrigger.EventTrigger = 0x00;
					break;
			}
			return 0;
		}

		/// <summary>
		/// Rebuilds this setting from a received event block and always returns 0.
		/// </summary>
		public int UnPackEventBlock(CmdEventTrigger a_objEventTrigger, Channel a_objChannel)
		{
			float fltTrigger = 0, fltReturn = 0;

			m_ucCVR = a_objEventTrigger.CVR;

			// Only the two digital-state CVRs read the 0x01/0x10/0x11 codes; every other CVR reads
			// the analogue codes. In the digital branch an unknown code leaves the event type as
			// it was.
			if(m_ucCVR == sCVRFunction.CVR_DIG1_STATE || m_ucCVR == sCVRFunction.CVR_DIG2_STATE)//Digital CVRs
			{
				switch(a_objEventTrigger.EventTrigger)
				{
					case 0x01 :
						m_enEventType = enEventType.EVENT_DIGLOW;
						break;
					case 0x10 :
						m_enEventType = enEventType.EVENT_DIGHIGH;
						break;
					case 0x11 :
						m_enEventType = enEventType.EVENT_DIGBOTH;
						break;
				}
			}
			else
			{
				switch(a_objEventTrigger.EventTrigger)
				{
					case 0x01 :
						m_enEventType = enEventType.EVENT_GTTHRES;
						break;
					case 0x02 :
						m_enEventType = enEventType.EVENT_LTTHRES;
						break;
					case 0x03:
						m_enEventType = enEventType.EVENT_OUTTHRES;
						break;
					default:
						m_enEventType = enEventType.EVENT_NOTSET;
						break;
				}
			}

			// First pass in raw counts: half the gap between high trigger and high return is the
			// deadband, and subtracting it from the trigger recovers the high threshold. Example:
			// trigger 110, return 90 gives deadband 10 and threshold CalValue(100); the cast to
			// short drops any half count.
			m_fltDeadband = ((float)a_objEventTrigger.HighThreshold - (float)a_objEventTrigger.HighReturn) / 2.0F;
			m_fltHiThreshold = (float)a_objChannel.CalValue(a_objEventTrigger.HighThreshold - (short)m_fltDeadband, true, false, (eCVRNumber)cvr);
			// The low threshold is the midpoint of its trigger and return using integer division,
			// so trigger 40 and return 60 give CalValue(50) and an odd gap rounds toward zero.
			m_fltLoThreshold = (float)a_objChannel.CalValue(a_objEventTrigger.LowThreshold + (a_objEventTrigger.LowReturn - a_objEventTrigger.LowThreshold) / 2, true, false, (eCVRNumber)cvr);

			// The raw deadband is then replaced by one in engineering units: greater-than events
			// take it from the high pair, every other type, including out-of-band and digital
			// ones, from the low pair, whose order is reversed so the result is positive when
			// return is above trigger.
			if(m_enEventType == enEventType.EVENT_GTTHRES)
			{
				fltTrigger = (float)a_objChannel.CalValue(a_objEventTrigger.HighThreshold, true, false, (eCVRNumber)cvr);
				fltReturn = (float)a_objChannel.CalValue(a_objEventTrigger.HighReturn, true, false, (eCVRNumber)cvr);
				m_fltDeadband = (fltTrigger - fltReturn) / 2.0F;
			}
			else
			{
				fltTrigger = (float)a_objChannel.CalValue(a_objEventTrigger.LowThreshold, true, false, (eCVRNumber)cvr);
				fltReturn = (float)a_objChannel.CalValue(a_objEventTrigger.LowReturn, true, false, (eCVRNumber)cvr);
				m_fltDeadband = (fltReturn - fltTrigger) / 2.0F;
			}

			m_ucAlarm = a_objEventTrigger.Alarm;

			return 0;
		}

		/// <summary>
		/// Fills an output-trigger block for digital output a_intOutput and always returns 0. Bit
		/// 0x80 of the trigger code carries the output's ActiveHigh flag and the event code is ORed
		/// into the low bits, so a greater-than trigger on an active-high output gives 0x81.
		/// </summary>
		public int PackOutputBlock(int a_intOutput, DigitalOutput a_objDigOutput, CmdOutputTrigger a_objOutputTrigger, Channel a_objChannel)
		{
			a_objOutputTrigger.CVR = m_ucCVR;
			a_objOutputTrigger.DigOut = Convert.ToByte(a_intOutput);
			a_objOutputTrigger.HighThreshold = a_objOutputTrigger.HighReturn = a_objOutputTrigger.LowThreshold = a_objOutputTrigger.LowReturn = 0;
			a_objOutputTrigger.VolumeThreshold = 0;
			a_objOutputTrigger.EventTrigger = Convert.ToByte((a_objDigOutput.ActiveHigh == true)?0x80:0x00);

			switch(m_enEventType)
			{
				case enEventType.EVENT_GTTHRES:		a_objOutputTrigger.HighThreshold = (short)a_objChannel.UnCalValue(m_fltHiThreshold+m_fltDeadband, true, false, (eCVRNumber)m_ucCVR);
					a_objOutputTrigger.HighReturn = (short)a_objChannel.UnCalValue(m_fltHiThreshold-m_fltDeadband, true, false, (eCVRNumber)m_ucCVR);
					a_objOutputTrigger.EventTrigger |= 0x01;
					break;
				case enEventType.EVENT_LTTHRES:		a_objOutputTrigger.LowThreshold = (short)a_objChannel.UnCalValue(m_fltLoThreshold-m_fltDeadband, true, false, (eCVRNumber)m_ucCVR);
					a_objOutputTrigger.LowReturn = (short)a_objChannel.UnCalValue(m_fltLoThreshold+m_fltDeadband, true, false, (eCVRNumber)m_ucCVR);
					a_objOutputTrigger.EventTrigger |= 0x02;
					break;
				// Out-of-band (0x03) and in-band (0x04) fill the same four levels; only the code
				// differs.
				case enEventType.EVENT_OUTTHRES:		a_objOutputTrigger.HighThreshold = (short)a_objChannel.UnCalValue(m_fltHiThreshold+m_fltDeadband, true, false, (eCVRNumber)m_ucCVR);
					a_objOutputTrigger.LowThreshold = (short)a_objChannel.UnCalValue(m_fltLoThreshold-m_fltDeadband, true, false, (eCVRNumber)m_ucCVR);
					a_objOutputTrigger.HighReturn = (short)a_objChannel.UnCalValue(m_fltHiThreshold-m_fltDeadband, true, false, (eCVRNumber)m_ucCVR);
					a_objOutputTrigger.LowReturn = (short)a_objChannel.UnCalValue(m_fltLoThreshold+m_fltDeadband, true, false, (eCVRNumber)m_ucCVR);
					a_objOutputTrigger.EventTrigger |= 0x03;
					break;
				case enEventType.EVENT_INTHRES: 		a_objOutputTrigger.HighThreshold = (short)a_objChannel.UnCalValue(m_fltHiThreshold+m_fltDeadband, true, false, (eCVRNumber)m_ucCVR);
					a_objOutputTrigger.LowThreshold = (short)a_objChannel.UnCalValue(m_fltLoThreshold-m_fltDeadband, true, false, (eCVRNumber)m_ucCVR);
					a_objOutputTrigger.HighReturn = (short)a_objChannel.UnCalValue(m_fltHiThreshold-m_fltDeadband, true, false, (eCVRNumber)m_ucCVR);
					a_objOutputTrigger.LowReturn = (short)a_objChannel.UnCalValue(m_fltLoThreshold+m_fltDeadband, true, false, (eCVRNumber)m_ucCVR);
					a_objOutputTrigger.EventTrigger |= 0x04;
					break;
				// Volume events carry no levels; the volume threshold is written instead.
				case enEventType.EVENT_VOLACTIVE:	a_objOutputTrigger.EventTrigger |= 0x05;
					a_objOutputTrigger.VolumeThreshold = m_ulVolThres;
					break;
				// Here the whole code is overwritten with 0, which also clears the active-high
				// bit.
				default:
					a_objOutputTrigger.EventTrigger = 0x00;
					break;
			}

			return 0;
		}

		/// <summary>
		/// Reads an output-trigger block back into this setting and into the given DigitalOutput,
		/// and always returns 0. The output is marked unavailable unless the code is unrecognised,
		/// in which case the setting becomes unassigned (Output -1) and the output is marked
		/// available.
		/// </summary>
		public int UnPackOutputBlock(int a_intOutput, DigitalOutput a_objDigOutput, CmdOutputTrigger a_objOutputTrigger, Channel a_objChannel)
		{
			float fltTrigger = 0, fltReturn = 0;

			m_ucCVR = a_objOutputTrigger.CVR;
			m_intOutput = a_intOutput;
			a_objDigOutput.ActiveHigh = Convert.ToBoolean(a_objOutputTrigger.EventTrigger & 0x80);
			a_objDigOutput.OutputAvailable = false;

			// Clears the active-high bit on the caller's block itself, after it has been copied to
			// ActiveHigh, so the switch sees only the event code.
			a_objOutputTrigger.EventTrigger &= 0x7F;

			switch(a_objOutputTrigger.EventTrigger)
			{
				case 0x01 :
					m_enEventType = enEventType.EVENT_GTTHRES;
					break;
				case 0x02 :
					m_enEventType = enEventType.EVENT_LTTHRES;
					break;
				case 0x03 :
					m_enEventType = enEventType.EVENT_OUTTHRES;
					break;
				case 0x04 :
					m_enEventType = enEventType.EVENT_INTHRES;
					break;
				case 0x05 :
					m_enEventType = enEventType.EVENT_VOLACTIVE;
					break;
				default :
					m_enEventType = enEventType.EVENT_NOTSET;
					m_intOutput = -1;
					a_objDigOutput.OutputAvailable = true;
					break;
			}

			// Level decoding matches UnPackEventBlock; volume events instead restore only the
			// volume threshold and keep the previous threshold and deadband values.
			if(m_enEventType != enEventType.EVENT_VOLACTIVE)
			{
				m_fltDeadband = ((float)a_objOutputTrigger.HighThreshold - (float)a_objOutputTrigger.HighReturn) / 2.0F;
				m_fltHiThreshold = (float)a_objChannel.CalValue(a_objOutputTrigger.HighThreshold - (short)m_fltDeadband, true, false, (eCVRNumber)m_ucCVR);
				m_fltLoThreshold = (float)a_objChannel.CalValue(a_objOutputTrigger.LowThreshold + (a_objOutputTrigger.LowReturn - a_objOutputTrigger.LowThreshold) / 2, true, false, (eCVRNumber)m_ucCVR);

				if(m_enEventType == enEventType.EVENT_GTTHRES)
				{
					fltTrigger = (float)a_objChannel.CalValue(a_objOutputTrigger.HighThreshold, true, false, (eCVRNumber)m_ucCVR);
					fltReturn = (float)a_objChannel.CalValue(a_objOutputTrigger.HighReturn, true, false, (eCVRNumber)m_ucCVR);
					m_fltDeadband = (fltTrigger - fltReturn) / 2.0F;
				}
				else
				{
					fltTrigger = (float)a_objChannel.CalValue(a_objOutputTrigger.LowThreshold, true, false, (eCVRNumber)m_ucCVR);
					fltReturn = (float)a_objChannel.CalValue(a_objOutputTrigger.LowReturn, true, false, (eCVRNumber)m_ucCVR);
					m_fltDeadband = (fltReturn - fltTrigger) / 2.0F;
				}
			}
			else
			{
				m_ulVolThres = a_objOutputTrigger.VolumeThreshold;
			}

			return 0;
		}
		#endregion
	}
}
