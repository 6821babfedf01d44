using System;
using DalleRex.PrimeLogControl;

namespace DalleRex.PrimeLogComms
{
	/// <summary>
	/// A logging function, keyed by its CVR. Its values sit in an area of ValueCount positions
	/// (cyclic mode wraps round and keeps one position free; other modes fill it from 0, and
	/// ValueCount 0 means no fixed size); CurPos is where the next value goes.
	/// On a read, CurDateTime is the logger time of the newest value (the one before CurPos);
	/// on a write, the time the first value is to be logged (0: the next interval boundary).
	/// Layout: 0 CVR, 1 LogParam, 2 MeasureInt, 3 SamplePeriod, 4 SettlingTime, 8 CurDateTime,
	/// 12 StartDateTime, 16 StopDateTime, 20 ValueCount, 24 CurPos, 28 OldestPos, 32 NextPos.
	/// Key: CVR and an operation (this function, the next one after the CVR, stop).
	/// </summary>
	public class DataLogging : Command
	{
		internal const byte OP_THIS = 0, OP_NEXT = 1, OP_STOP = 2;
		private CmdLoggedData m_objLoggedData;

		public DataLogging() : base(CmdCode.Logging, 36)
		{
			m_objLoggedData = new CmdLoggedData(this);
		}

		#region Public Accessors
		public byte CVR { get { return m_bytData[0]; } set { m_bytData[0] = value; } }
		/// <summary>Mode (bits 0-2), flags, value size code (bits 5-7).</summary>
		public byte LogParam { get { return m_bytData[1]; } set { m_bytData[1] = value; } }
		/// <summary>Measurement interval index (PLUtility.IndexToMeasInt).</summary>
		public byte MeasureInt { get { return m_bytData[2]; } set { m_bytData[2] = value; } }
		public byte SamplePeriod { get { return m_bytData[3]; } set { m_bytData[3] = value; } }
		public byte SettlingTime { get { return m_bytData[4]; } set { m_bytData[4] = value; } }
		public uint CurDateTime { get { return U32(8); } set { Put(8, value); } }
		/// <summary>Start time of a start/stop function.</summary>
		public uint StartDateTime { get { return U32(12); } }
		/// <summary>Stop time of a start/stop function.</summary>
		public uint StopDateTime { get { return U32(16); } }
		public uint ValueCount { get { return U32(20); } set { Put(20, value); } }
		/// <summary>Position the next value is logged at.</summary>
		public uint CurPos { get { return U32(24); } internal set { Put(24, value); } }
		/// <summary>Position of the oldest value held.</summary>
		public uint OldestPos { get { return U32(28); } internal set { Put(28, value); } }
		/// <summary>First position not yet read by the PC.</summary>
		public uint NextPos { get { return U32(32); } internal set { Put(32, value); } }
		/// <summary>The values of this function, read by position and count.</summary>
		public CmdLoggedData LoggedData { get { return m_objLoggedData; } }
		#endregion

		internal override byte[] Key { get { return new byte[] { CVR, OP_THIS }; } }

		#region Public Methods
		/// <summary>Request for the next logging function after CVR (refused when there is none).</summary>
		public byte[] ReadNext(CommandAdd a_objAdd)
		{
			return RxTx.Frame(a_objAdd, Code, false, new byte[] { CVR, OP_NEXT }, null, m_bytData.Length);
		}

		/// <summary>Request that stops the logging function of a_bytCvr.</summary>
		public byte[] Stop(byte a_bytCvr, CommandAdd a_objAdd)
		{
			CVR = a_bytCvr;
			return RxTx.Frame(a_objAdd, Code, true, new byte[] { a_bytCvr, OP_STOP }, new byte[0], 0);
		}

		/// <summary>
		/// Logger time of the value at a_uiPos: one interval per position back from the newest
		/// value at CurPos - 1; CurPos itself is the time of the next value.
		/// </summary>
		public uint TimeOfValue(uint a_uiPos)
		{
			uint uiBack = (a_uiPos <= CurPos) ? CurPos - a_uiPos : CurPos + ValueCount - a_uiPos;
			uint uiInterval = (uint)PLUtility.Instance.IndexToMeasInt(MeasureInt);
			return unchecked(CurDateTime + uiInterval - uiBack * uiInterval);
		}
		#endregion
	}

	/// <summary>
	/// Values of a logging function: NumValues values of ValueSize from Position (key: CVR,
	/// Position, ValueSize). Reading no values sets the logger's read position (NextPos).
	/// </summary>
	public class CmdLoggedData : Command
	{
		private DataLogging m_objFunction;
		private byte m_bytCVR, m_bytValueSize, m_bytNumValues;
		private uint m_uiPosition;

		internal CmdLoggedData(DataLogging a_objFunction) : base(CmdCode.LoggedData, 0)
		{
			m_objFunction = a_objFunction;
		}

		public byte CVR { set { m_bytCVR = value; } }
		public uint Position { get { return m_uiPosition; } set { m_uiPosition = value; } }
		/// <summary>Size code: 0, 1, 2 for 1, 2, 4 bytes a value.</summary>
		public byte ValueSize { get { return m_bytValueSize; } set { m_bytValueSize = value; } }
		public byte NumValues { get { return m_bytNumValues; } set { m_bytNumValues = value; } }
		/// <summary>Logger time of the value at Position.</summary>
		public uint DtTm { get { return m_objFunction.TimeOfValue(m_uiPosition); } }

		internal override byte[] Key
		{
			get
			{
				byte[] bytKey = new byte[6];
				bytKey[0] = m_bytCVR;
				BitConverter.GetBytes(m_uiPosition).CopyTo(bytKey, 1);
				bytKey[5] = m_bytValueSize;
				return bytKey;
			}
		}

		internal override int ReplyLength { get { return m_bytNumValues << m_bytValueSize; } }
	}

	/// <summary>
	/// Where and how much of a logging function to read (worked out on the PC, not sent).
	/// </summary>
	public class CmdReadLogData
	{
		private uint m_uiStartPos, m_uiValuesToRead;

		public uint StartPos { get { return m_uiStartPos; } set { m_uiStartPos = value; } }
		public uint ValuesToRead { get { return m_uiValuesToRead; } set { m_uiValuesToRead = value; } }
	}
}
