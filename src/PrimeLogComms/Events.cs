using System;

namespace DalleRex.PrimeLogComms
{
	/// <summary>
	/// State of the event ring: 0 CurrentEvent (next slot written), 4 OldestEvent (oldest unread),
	/// 8 EventCount (slots in the ring).
	/// </summary>
	public class CmdEventStatus : Command
	{
		public CmdEventStatus() : base(CmdCode.EventStatus, 12) { }

		public uint CurrentEvent { get { return U32(0); } }
		public uint OldestEvent { get { return U32(4); } }
		public uint EventCount { get { return U32(8); } }
	}

	/// <summary>
	/// Events from the ring, 8 bytes each, from EventPosition (key). The logger returns at most
	/// NumEvents, stopping at the ring's end or its newest event. Asking for none at position p
	/// moves the logger's oldest-unread pointer to p - 1.
	/// </summary>
	public class CmdEventData : Command
	{
		private uint m_uiPosition;
		private byte m_bytNumEvents;

		public CmdEventData() : base(CmdCode.EventData, 0) { }

		public ulong EventPosition { set { m_uiPosition = (uint)value; } }
		/// <summary>Events asked for; after a read, events returned.</summary>
		public byte NumEvents { get { return m_bytNumEvents; } set { m_bytNumEvents = value; } }
		public byte[] EventData { get { return m_bytData; } }

		internal override byte[] Key { get { return BitConverter.GetBytes(m_uiPosition); } }
		internal override int ReplyLength { get { return m_bytNumEvents * 8; } }

		internal override void Load(byte[] a_bytData)
		{
			base.Load(a_bytData);
			m_bytNumEvents = (byte)(a_bytData.Length / 8);
		}
	}

	/// <summary>
	/// Event trigger of a CVR (key): 0 EventTrigger, 1 Alarm, 4 HighThreshold, 6 HighReturn,
	/// 8 LowThreshold, 10 LowReturn. EventTrigger 0 = no trigger.
	/// </summary>
	public class CmdEventTrigger : Command
	{
		private byte m_bytCVR;

		public CmdEventTrigger() : base(CmdCode.EventTrigger, 12) { }

		public byte CVR { get { return m_bytCVR; } set { m_bytCVR = value; } }
		public byte EventTrigger { get { return m_bytData[0]; } set { m_bytData[0] = value; } }
		public byte Alarm { get { return m_bytData[1]; } set { m_bytData[1] = value; } }
		public short HighThreshold { get { return I16(4); } set { Put(4, value); } }
		public short HighReturn { get { return I16(6); } set { Put(6, value); } }
		public short LowThreshold { get { return I16(8); } set { Put(8, value); } }
		public short LowReturn { get { return I16(10); } set { Put(10, value); } }

		internal override byte[] Key { get { return new byte[] { m_bytCVR }; } }

		/// <summary>Selects a_bytCvr with no trigger: writing it stops that CVR's trigger.</summary>
		public void ResetObject(byte a_bytCvr)
		{
			m_bytCVR = a_bytCvr;
			m_bytData = new byte[12];
		}
	}

	/// <summary>
	/// Trigger of a digital output (key DigOut): 0 CVR watched, 1 EventTrigger (bit 7 active high),
	/// 2 output mode, 4 HighThreshold, 6 HighReturn, 8 LowThreshold, 10 LowReturn, 12 VolumeThreshold.
	/// </summary>
	public class CmdOutputTrigger : Command
	{
		private byte m_bytDigOut;

		public CmdOutputTrigger() : base(CmdCode.OutputTrigger, 16) { }

		public byte DigOut { get { return m_bytDigOut; } set { m_bytDigOut = value; } }
		public byte CVR { get { return m_bytData[0]; } set { m_bytData[0] = value; } }
		public byte EventTrigger { get { return m_bytData[1]; } set { m_bytData[1] = value; } }
		public short HighThreshold { get { return I16(4); } set { Put(4, value); } }
		public short HighReturn { get { return I16(6); } set { Put(6, value); } }
		public short LowThreshold { get { return I16(8); } set { Put(8, value); } }
		public short LowReturn { get { return I16(10); } set { Put(10, value); } }
		public uint VolumeThreshold { get { return U32(12); } set { Put(12, value); } }

		internal override byte[] Key { get { return new byte[] { m_bytDigOut }; } }

		/// <summary>Selects output a_intOutput with mode a_intMode and no trigger.</summary>
		public void Init(int a_intMode, int a_intOutput)
		{
			m_bytDigOut = (byte)a_intOutput;
			m_bytData = new byte[16];
			m_bytData[2] = (byte)a_intMode;
		}
	}
}
