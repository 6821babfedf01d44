using System;
using System.Text;

namespace DalleRex.PrimeLogComms
{
	/// <summary>
	/// Base of every logger command: a command code, an address part (the key) and a payload
	/// (Data). Typed properties read and write Data at fixed offsets, little endian.
	/// </summary>
	[Serializable]
	public abstract class Command
	{
		#region Private Members
		private CmdCode m_enCode;
		protected byte[] m_bytData;
		#endregion

		internal Command(CmdCode a_enCode, int a_intSize)
		{
			m_enCode = a_enCode;
			m_bytData = new byte[a_intSize];
		}

		/// <summary>The payload: read from or sent to the logger.</summary>
		public byte[] Data { get { return m_bytData; } }

		#region Internal Members
		internal CmdCode Code { get { return m_enCode; } }
		/// <summary>The address part of the request.</summary>
		internal virtual byte[] Key { get { return new byte[0]; } }
		/// <summary>Bytes asked for on a read.</summary>
		internal virtual int ReplyLength { get { return m_bytData.Length; } }
		/// <summary>Bytes sent on a write.</summary>
		internal virtual byte[] Payload() { return m_bytData; }
		/// <summary>Takes the payload of a reply.</summary>
		internal virtual void Load(byte[] a_bytData) { m_bytData = a_bytData; }

		internal byte[] Request(CommandAdd a_objAdd, bool a_blnWrite)
		{
			return RxTx.Frame(a_objAdd, m_enCode, a_blnWrite, Key, Payload(), ReplyLength);
		}
		#endregion

		#region Field Helpers
		protected uint U32(int a_intOffset) { return BitConverter.ToUInt32(m_bytData, a_intOffset); }
		protected short I16(int a_intOffset) { return BitConverter.ToInt16(m_bytData, a_intOffset); }
		protected float F32(int a_intOffset) { return BitConverter.ToSingle(m_bytData, a_intOffset); }
		protected void Put(int a_intOffset, uint a_uiValue) { BitConverter.GetBytes(a_uiValue).CopyTo(m_bytData, a_intOffset); }
		protected void Put(int a_intOffset, short a_shtValue) { BitConverter.GetBytes(a_shtValue).CopyTo(m_bytData, a_intOffset); }

		/// <summary>Text of up to a_intLength single-byte characters, ending at the first NUL.</summary>
		protected string Text(int a_intOffset, int a_intLength)
		{
			StringBuilder objText = new StringBuilder();
			for (int i = a_intOffset; i < a_intOffset + a_intLength && m_bytData[i] != 0; i++)
				objText.Append((char)m_bytData[i]);
			return objText.ToString();
		}

		/// <summary>Stores text in a field of a_intLength bytes, cut or NUL padded.</summary>
		protected void Text(int a_intOffset, int a_intLength, string a_strValue)
		{
			for (int i = 0; i < a_intLength; i++)
				m_bytData[a_intOffset + i] = (a_strValue != null && i < a_strValue.Length) ? (byte)a_strValue[i] : (byte)0;
		}
		#endregion
	}

	/// <summary>
	/// The logger clock, in logger time (seconds since 1 Jan 2000). Read gives Logger; Set sends PC.
	/// </summary>
	public class CmdDateTime : Command
	{
		private uint m_uiPC;

		public CmdDateTime() : base(CmdCode.DateTime, 4) { }

		/// <summary>The PC time to send on Set.</summary>
		public uint PC { get { return m_uiPC; } set { m_uiPC = value; } }
		/// <summary>The logger's time from the last Read.</summary>
		public uint Logger { get { return U32(0); } }

		internal override byte[] Payload() { return BitConverter.GetBytes(m_uiPC); }
	}

	/// <summary>
	/// The logger's identity. Writing it (any content) clears the log memory of the board.
	/// Layout: 0 serial(4), 4 options(2), 6 software byte, 7 hardware byte, 8 modem type,
	/// 9 analogue channels, 10 digital channels, 11 address of board 0, 12 address of board 1.
	/// </summary>
	public class CmdLogInfo : Command
	{
		public CmdLogInfo() : base(CmdCode.LogInfo, 16) { }

		internal CmdLogInfo(uint a_uiSerialNo, ushort a_usOptions, byte a_bytSW, byte a_bytHW, byte a_bytAnalogue, byte a_bytDigital) : this()
		{
			Put(0, a_uiSerialNo);
			Put(4, (short)a_usOptions);
			m_bytData[6] = a_bytSW;
			m_bytData[7] = a_bytHW;
			m_bytData[9] = a_bytAnalogue;
			m_bytData[10] = a_bytDigital;
			m_bytData[12] = 1;
		}

		/// <summary>Bus address of board 0.</summary>
		public byte AddressZero { get { return m_bytData[11]; } }
		/// <summary>Bus address of board 1.</summary>
		public byte AddressOne { get { return m_bytData[12]; } }
		/// <summary>Option bits: logger type (bits 0-6, 8), 8-bit transducer (bit 7).</summary>
		public int Options { get { return BitConverter.ToUInt16(m_bytData, 4); } }
		public uint SerialNo { get { return U32(0); } }
		public enModemType ModemType { get { return (enModemType)m_bytData[8]; } }
		/// <summary>Software byte as a version: 0x24 is 2.4.</summary>
		public double SoftwareVersion { get { return (SWByte >> 4) + (SWByte & 0x0F) / 10.0; } }
		/// <summary>Hardware revision.</summary>
		public double HardwareVersion { get { return HWByte; } }
		public bool Is8BitTransducer { get { return (Options & 0x80) != 0; } }
		/// <summary>Internal transducer (option bit 8, the "i" and pressure models).</summary>
		public bool IsInternal { get { return (Options & 0x100) != 0; } }
		public int TotalAnalogueChannels { get { return m_bytData[9]; } }
		public int TotalDigitalChannels { get { return m_bytData[10]; } }
		public byte HWByte { get { return m_bytData[7]; } }
		public byte SWByte { get { return m_bytData[6]; } }
	}

	/// <summary>
	/// Logger RAM, byte addressed: Address and Length select the bytes.
	/// </summary>
	public class CmdRam : Command
	{
		/// <summary>Start of logging memory in RAM: records of 2044 data bytes and a 2-byte link.</summary>
		internal const uint LOG_MEM_BASE = 0x20000;
		private uint m_uiAddress;

		public CmdRam() : base(CmdCode.Ram, 0) { }

		public uint Address { set { m_uiAddress = value; } }
		public int Length { set { m_bytData = new byte[value]; } }
		internal override byte[] Key { get { return BitConverter.GetBytes(m_uiAddress); } }

		/// <summary>Prepares a write that sets the one-byte flag at a_intAddress.</summary>
		public void Update(int a_intAddress)
		{
			Address = (uint)a_intAddress;
			m_bytData = new byte[] { 1 };
		}

		/// <summary>Prepares a write that links logging record a_shtFrom to record a_shtTo.</summary>
		public void LoggingMemoryBlockLink(short a_shtFrom, short a_shtTo)
		{
			Address = LOG_MEM_BASE + (uint)a_shtFrom * 2046 + 2044;
			m_bytData = BitConverter.GetBytes(a_shtTo);
		}
	}

	/// <summary>
	/// Logger non-volatile memory, byte addressed: Address and Length select the bytes.
	/// </summary>
	[Serializable]
	public class CmdNVR : Command
	{
		private uint m_uiAddress;

		public CmdNVR() : base(CmdCode.Nvr, 0) { }

		public uint Address { set { m_uiAddress = value; } }
		public int Length { set { m_bytData = new byte[value]; } }
		internal override byte[] Key { get { return BitConverter.GetBytes(m_uiAddress); } }
	}

	/// <summary>
	/// Logging memory: 0 total bytes(4), 4 bytes not yet allocated(4).
	/// </summary>
	public class CmdMemAllocation : Command
	{
		public CmdMemAllocation() : base(CmdCode.MemAllocation, 8) { }

		/// <summary>Total logging memory in bytes.</summary>
		public uint LoggingMem { get { return U32(0); } }
		/// <summary>Logging memory not yet given to functions or events, in bytes.</summary>
		public uint Availablememory() { return U32(4); }
	}

	/// <summary>
	/// Sensor configuration of a board: 0 DigA, 1 DigB, 2 Ana, 4 M1a, 6 C1a, 8 M1b, 10 C1b.
	/// </summary>
	public class CmdSensor : Command
	{
		/// <summary>Analogue sensor type, carried in bits 1-3 of Ana.</summary>
		public enum enSensorType { SENSTYPE_TRANSDUCER = 1, SENSTYPE_VOLTAGE = 2, SENSTYPE_CURRENT = 3 }

		public CmdSensor() : base(CmdCode.Sensor, 12) { }

		public byte DigA { get { return m_bytData[0]; } set { m_bytData[0] = value; } }
		public byte DigB { get { return m_bytData[1]; } set { m_bytData[1] = value; } }
		public byte Ana { get { return m_bytData[2]; } set { m_bytData[2] = value; } }
		public short M1a { get { return I16(4); } set { Put(4, value); } }
		public short C1a { get { return I16(6); } set { Put(6, value); } }
		public short M1b { get { return I16(8); } set { Put(8, value); } }
		public short C1b { get { return I16(10); } set { Put(10, value); } }
		public enSensorType SensorType { get { return (enSensorType)((Ana >> 1) & 0x07); } }
	}

	/// <summary>
	/// Current value registers: 4 bytes per CVR of List, in list order.
	/// </summary>
	public class CmdCVR : Command
	{
		private byte[] m_bytCvrList = new byte[0];

		public CmdCVR() : base(CmdCode.Cvr, 0) { }

		/// <summary>Selects the CVRs to read.</summary>
		public void Init(byte[] a_bytCvrList)
		{
			m_bytCvrList = (byte[])a_bytCvrList.Clone();
			m_bytData = new byte[4 * m_bytCvrList.Length];
		}

		public byte[] List { get { return m_bytCvrList; } }
		internal override byte[] Key { get { return m_bytCvrList; } }
	}

	/// <summary>Factory reset of the board: sending it (read or write) clears its memory.</summary>
	public class CmdReset : Command
	{
		public CmdReset() : base(CmdCode.Reset, 0) { }
	}

	/// <summary>The A/D zero reading of the board's analogue input.</summary>
	public class CmdZCor : Command
	{
		public CmdZCor() : base(CmdCode.ZCor, 4) { }

		public int AnalogReading { get { return BitConverter.ToInt32(m_bytData, 0); } }
	}

	/// <summary>The board's lookup table block.</summary>
	public class CmdLookupTable : Command
	{
		public CmdLookupTable() : base(CmdCode.LookupTable, 64) { }
	}

	/// <summary>Pulse sample rate table: four 4-byte entries.</summary>
	public class CmdSampleRateTable : Command
	{
		private uint[] m_uiSampleRate = new uint[4];

		public CmdSampleRateTable() : base(CmdCode.SampleRate, 16) { }

		public uint[] SampleRate { get { return m_uiSampleRate; } }

		internal override byte[] Payload()
		{
			for (int i = 0; i < m_uiSampleRate.Length; i++)
				Put(i * 4, m_uiSampleRate[i]);
			return m_bytData;
		}

		internal override void Load(byte[] a_bytData)
		{
			base.Load(a_bytData);
			for (int i = 0; i < m_uiSampleRate.Length && i * 4 + 4 <= a_bytData.Length; i++)
				m_uiSampleRate[i] = U32(i * 4);
		}
	}

	/// <summary>Size of the event ring in events (8 bytes each); writing it empties the ring.</summary>
	public class CmdEventCount : Command
	{
		public CmdEventCount() : base(CmdCode.EventCount, 4) { }

		public uint Count { set { Put(0, value); } }
	}

	/// <summary>Asks the logger to hang up its modem.</summary>
	public class ModemHangupString : Command
	{
		public ModemHangupString() : base(CmdCode.ModemHangup, 0) { }

		/// <summary>The prebuilt hang-up request for the addressed board.</summary>
		public byte[] HangUp(CommandAdd a_objAdd)
		{
			return RxTx.Frame(a_objAdd, Code, true, Key, Payload(), 0);
		}
	}
}
