// Stand-in for the PrimeLog logger device: a loopback TCP server that answers the framed
// commands of DalleRex.PrimeLogComms.RxTx (wire format at the top of src/PrimeLogComms/RxTx.cs)
// as a logger does. Everything it returns comes from its inputs or from what was written to it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using DalleRex.CommonData;
using DalleRex.PrimeLogComms;
using DalleRex.PrimeLogControl;

namespace PrimeLogSimulator
{
	/// <summary>
	/// A simulated logger of one or two boards (slaves), listening on 127.0.0.1:Port and taking
	/// one connection at a time (a dial or a reconnect opens a new one).
	/// </summary>
	public class LoggerSimulator : IDisposable
	{
		/// <summary>Logging memory of each board in bytes.</summary>
		public const uint LOGGING_MEMORY = 120720;
		/// <summary>Event ring size of a board until the PC sets one.</summary>
		public const int DEFAULT_EVENTS = 100;

		#region Private Types
		private class Function
		{
			public byte[] Block;                      // DataLogging layout, as written
			public uint Start;                        // logger time of the first value
			public List<uint> Values = new List<uint>();
			public uint NextPos;
		}

		private class Board
		{
			public Dictionary<string, byte[]> Blocks = new Dictionary<string, byte[]>();
			public Dictionary<uint, byte> Nvr = new Dictionary<uint, byte>();
			public Dictionary<uint, byte> Ram = new Dictionary<uint, byte>();
			public SortedDictionary<byte, Function> Functions = new SortedDictionary<byte, Function>();
			public Dictionary<byte, uint> Registers = new Dictionary<byte, uint>();
			public int ZeroReading;
			public byte[][] Events = new byte[DEFAULT_EVENTS][];
			public uint Current, Oldest;
		}
		#endregion

		#region Private Members
		private readonly object m_objLock = new object();
		private readonly CmdLogInfo m_objIdentity;
		private readonly Board[] m_objBoards = { new Board(), new Board() };
		private readonly JulianConversion m_objClock = new JulianConversion();
		private readonly TcpListener m_objListener;
		private readonly Thread m_objThread;
		private TcpClient m_objClient;
		private volatile bool m_blnStop, m_blnSilent, m_blnReadOnly;
		private int m_intClockOffset;
		#endregion

		/// <summary>
		/// Starts a logger with the identity its log info reports: serial number, option bits
		/// (logger type, see sLoggerType), software byte (0x24 = 2.4), hardware revision and
		/// channel counts. Board addresses are 0 and 1.
		/// </summary>
		public LoggerSimulator(uint a_uiSerialNo, ushort a_usOptions, byte a_bytSoftware, byte a_bytHardware, byte a_bytAnalogue, byte a_bytDigital)
		{
			m_objIdentity = new CmdLogInfo(a_uiSerialNo, a_usOptions, a_bytSoftware, a_bytHardware, a_bytAnalogue, a_bytDigital);
			m_objListener = new TcpListener(IPAddress.Loopback, 0);
			m_objListener.Start();
			m_objThread = new Thread(Run);
			m_objThread.IsBackground = true;
			m_objThread.Start();
		}

		#region Public Accessors
		/// <summary>The TCP port listened on; the PC's PortName is "127.0.0.1:" + Port.</summary>
		public int Port { get { return ((IPEndPoint)m_objListener.LocalEndpoint).Port; } }
		/// <summary>When true, requests are read but never answered (the PC times out).</summary>
		public bool Silent { get { return m_blnSilent; } set { m_blnSilent = value; } }
		/// <summary>When true, the logger is write protected: every write is refused.</summary>
		public bool ReadOnly { get { return m_blnReadOnly; } set { m_blnReadOnly = value; } }
		/// <summary>Seconds the logger clock runs ahead of the PC clock.</summary>
		public int ClockOffset { get { lock (m_objLock) return m_intClockOffset; } set { lock (m_objLock) m_intClockOffset = value; } }
		/// <summary>The logger clock now, in logger time.</summary>
		public uint LoggerTime { get { return m_objClock.GetCurTimeLoggerFormat(ClockOffset); } }
		#endregion

		#region Public Methods
		/// <summary>Writes bytes into a board's non-volatile memory.</summary>
		public void SetNvr(int a_intSlave, uint a_uiAddress, params byte[] a_bytData)
		{
			lock (m_objLock)
				for (int i = 0; i < a_bytData.Length; i++)
					m_objBoards[a_intSlave].Nvr[a_uiAddress + (uint)i] = a_bytData[i];
		}

		/// <summary>
		/// Sets up a logging function, as a Set from the PC does: interval index, LogParam (mode
		/// bits 0-2, 3 = cyclic; size code bits 5-7), logger time of its first value, and size of its
		/// area in values (0: no fixed size).
		/// </summary>
		public void SetLoggingFunction(int a_intSlave, byte a_bytCvr, byte a_bytMeasureInt, byte a_bytLogParam, uint a_uiStart, uint a_uiValueCount)
		{
			DataLogging objFunc = new DataLogging();
			objFunc.CVR = a_bytCvr;
			objFunc.MeasureInt = a_bytMeasureInt;
			objFunc.LogParam = a_bytLogParam;
			objFunc.ValueCount = a_uiValueCount;
			lock (m_objLock)
				m_objBoards[a_intSlave].Functions[a_bytCvr] = new Function { Block = objFunc.Data, Start = a_uiStart };
		}

		/// <summary>
		/// Logs raw values (as the logger stores them, of the function's value size) one interval
		/// apart after those already logged. A full non-cyclic area drops them; a cyclic one wraps.
		/// </summary>
		public void AddLoggedValues(int a_intSlave, byte a_bytCvr, params uint[] a_uiValues)
		{
			lock (m_objLock)
			{
				Function objFunc = m_objBoards[a_intSlave].Functions[a_bytCvr];
				uint uiArea = BitConverter.ToUInt32(objFunc.Block, 20);
				bool blnCyclic = (objFunc.Block[1] & PLUtility.CMD_MODE_BITS) == PLUtility.CMD_CYCLIC_MODE;
				foreach (uint uiValue in a_uiValues)
					if (blnCyclic || uiArea == 0 || objFunc.Values.Count < uiArea)
						objFunc.Values.Add(uiValue);
			}
		}

		/// <summary>Sets the current value register of a CVR.</summary>
		public void SetRegister(int a_intSlave, byte a_bytCvr, uint a_uiValue)
		{
			lock (m_objLock)
				m_objBoards[a_intSlave].Registers[a_bytCvr] = a_uiValue;
		}

		/// <summary>Sets the A/D zero reading of a board's analogue input.</summary>
		public void SetZeroReading(int a_intSlave, int a_intValue)
		{
			lock (m_objLock)
				m_objBoards[a_intSlave].ZeroReading = a_intValue;
		}

		/// <summary>
		/// Adds an event to a board's ring: logger time, type byte (event code in bits 0-2, state
		/// from bit 3), CVR and raw value. A full ring loses its oldest event.
		/// </summary>
		public void AddEvent(int a_intSlave, uint a_uiTime, byte a_bytType, byte a_bytCvr, short a_shtValue)
		{
			byte[] bytEvent = new byte[8];
			BitConverter.GetBytes(a_uiTime).CopyTo(bytEvent, 0);
			bytEvent[4] = a_bytType;
			bytEvent[5] = a_bytCvr;
			BitConverter.GetBytes(a_shtValue).CopyTo(bytEvent, 6);
			lock (m_objLock)
			{
				Board objBoard = m_objBoards[a_intSlave];
				uint uiSize = (uint)objBoard.Events.Length;
				if (uiSize == 0)
					return;
				objBoard.Events[objBoard.Current] = bytEvent;
				objBoard.Current = (objBoard.Current + 1) % uiSize;
				if (objBoard.Current == objBoard.Oldest)
					objBoard.Oldest = (objBoard.Oldest + 1) % uiSize;
			}
		}

		/// <summary>Stops listening and drops the connection.</summary>
		public void Dispose()
		{
			m_blnStop = true;
			m_objListener.Stop();
			TcpClient objClient = m_objClient;
			if (objClient != null)
				objClient.Close();
			m_objThread.Join(2000);
		}
		#endregion

		#region Connection
		private void Run()
		{
			while (!m_blnStop)
			{
				try
				{
					using (TcpClient objClient = m_objListener.AcceptTcpClient())
					{
						m_objClient = objClient;
						Serve(objClient.GetStream());
					}
				}
				catch (Exception)
				{
					// Listener stopped or line dropped: wait for the next connection.
				}
				m_objClient = null;
			}
		}

		private void Serve(NetworkStream a_objStream)
		{
			while (true)
			{
				int intFirst = a_objStream.ReadByte();
				if (intFirst < 0)
					return;
				if (intFirst != RxTx.STX)
					continue;
				byte[] bytHead = ReadExact(a_objStream, 4);       // address, code, flag, key length
				byte[] bytKey = ReadExact(a_objStream, bytHead[3]);
				byte[] bytLen = ReadExact(a_objStream, 2);
				int intLen = bytLen[0] | (bytLen[1] << 8);
				bool blnWrite = bytHead[2] == 1;
				byte[] bytPayload = ReadExact(a_objStream, blnWrite ? intLen : 0);
				int intSum = intFirst + ReadExact(a_objStream, 1)[0];
				foreach (byte[] bytPart in new[] { bytHead, bytKey, bytLen, bytPayload })
					foreach (byte b in bytPart)
						intSum += b;
				if (m_blnSilent)
					continue;

				byte[] bytReply = null;
				bool blnHangUp = false;
				lock (m_objLock)
				{
					int intSlave = (bytHead[0] == m_objIdentity.AddressZero) ? 0 : (bytHead[0] == m_objIdentity.AddressOne) ? 1 : -1;
					if ((intSum & 0xFF) == 0 && intSlave >= 0 && !(blnWrite && m_blnReadOnly))
						bytReply = Answer(m_objBoards[intSlave], (CmdCode)bytHead[1], blnWrite, bytKey, bytPayload, intLen, ref blnHangUp);
				}
				Send(a_objStream, bytReply);
				if (blnHangUp)
					return;
			}
		}

		private static byte[] ReadExact(NetworkStream a_objStream, int a_intCount)
		{
			byte[] bytData = new byte[a_intCount];
			for (int intGot = 0, intRead; intGot < a_intCount; intGot += intRead)
				if ((intRead = a_objStream.Read(bytData, intGot, a_intCount - intGot)) == 0)
					throw new IOException("Line closed");
			return bytData;
		}

		// A null reply is a refusal (NAK).
		private static void Send(NetworkStream a_objStream, byte[] a_bytReply)
		{
			byte[] bytPayload = a_bytReply ?? new byte[0];
			byte[] bytFrame = new byte[bytPayload.Length + 4];
			bytFrame[0] = (a_bytReply != null) ? RxTx.ACK : RxTx.NAK;
			bytFrame[1] = (byte)bytPayload.Length;
			bytFrame[2] = (byte)(bytPayload.Length >> 8);
			bytPayload.CopyTo(bytFrame, 3);
			bytFrame[bytFrame.Length - 1] = RxTx.Checksum(bytFrame, bytFrame.Length - 1);
			a_objStream.Write(bytFrame, 0, bytFrame.Length);
		}
		#endregion

		#region Logger Behaviour
		private byte[] Answer(Board a_objBoard, CmdCode a_enCode, bool a_blnWrite, byte[] a_bytKey, byte[] a_bytPayload, int a_intLen, ref bool a_blnHangUp)
		{
			byte[] bytNone = new byte[0];
			switch (a_enCode)
			{
				case CmdCode.LogInfo:
					if (!a_blnWrite)
						return Fit(m_objIdentity.Data, a_intLen);
					ClearLog(a_objBoard);
					return bytNone;
				case CmdCode.DateTime:
					if (!a_blnWrite)
						return Fit(Words(LoggerTime), a_intLen);
					m_intClockOffset = unchecked((int)(BitConverter.ToUInt32(Fit(a_bytPayload, 4), 0) - m_objClock.GetCurTimeLoggerFormat()));
					return bytNone;
				case CmdCode.Ram:
				case CmdCode.Nvr:
					Dictionary<uint, byte> objMemory = (a_enCode == CmdCode.Ram) ? a_objBoard.Ram : a_objBoard.Nvr;
					uint uiAddress = BitConverter.ToUInt32(Fit(a_bytKey, 4), 0);
					byte[] bytMemory = a_blnWrite ? a_bytPayload : new byte[a_intLen];
					for (uint i = 0; i < bytMemory.Length; i++)
						if (a_blnWrite)
							objMemory[uiAddress + i] = bytMemory[i];
						else
							objMemory.TryGetValue(uiAddress + i, out bytMemory[i]);
					return a_blnWrite ? bytNone : bytMemory;
				case CmdCode.MemAllocation:
					// The allocation follows from the functions and the event ring, so a write only acknowledges.
					return a_blnWrite ? bytNone : Fit(Words(LOGGING_MEMORY, FreeMemory(a_objBoard)), a_intLen);
				case CmdCode.Logging:
					return LoggingFunctionReply(a_objBoard, a_bytKey, a_blnWrite, a_bytPayload, a_intLen);
				case CmdCode.LoggedData:
					return LoggedValues(a_objBoard, a_bytKey, a_intLen);
				case CmdCode.EventStatus:
					return Fit(Words(a_objBoard.Current, a_objBoard.Oldest, (uint)a_objBoard.Events.Length), a_intLen);
				case CmdCode.EventData:
					return EventRecords(a_objBoard, BitConverter.ToUInt32(Fit(a_bytKey, 4), 0), a_intLen / 8);
				case CmdCode.EventCount:
					if (!a_blnWrite)
						return Fit(Words((uint)a_objBoard.Events.Length), a_intLen);
					a_objBoard.Events = new byte[BitConverter.ToUInt32(Fit(a_bytPayload, 4), 0)][];
					a_objBoard.Current = a_objBoard.Oldest = 0;
					return bytNone;
				case CmdCode.Cvr:
					byte[] bytRegisters = new byte[a_bytKey.Length * 4];
					for (int i = 0; i < a_bytKey.Length; i++)
					{
						uint uiValue;
						a_objBoard.Registers.TryGetValue(a_bytKey[i], out uiValue);
						BitConverter.GetBytes(uiValue).CopyTo(bytRegisters, i * 4);
					}
					return Fit(bytRegisters, a_intLen);
				case CmdCode.ZCor:
					return Fit(BitConverter.GetBytes(a_objBoard.ZeroReading), a_intLen);
				case CmdCode.Reset:
					ClearLog(a_objBoard);
					a_objBoard.Blocks.Clear();
					a_objBoard.Ram.Clear();
					return bytNone;
				case CmdCode.ModemHangup:
					a_blnHangUp = true;
					return bytNone;
				default:
					// Plain storage: host blocks, phone numbers, sensor set-up, triggers, tables.
					string strKey = (byte)a_enCode + ":" + BitConverter.ToString(a_bytKey);
					if (a_blnWrite)
					{
						a_objBoard.Blocks[strKey] = a_bytPayload;
						return bytNone;
					}
					byte[] bytStored;
					a_objBoard.Blocks.TryGetValue(strKey, out bytStored);
					return Fit(bytStored ?? bytNone, a_intLen);
			}
		}

		private byte[] LoggingFunctionReply(Board a_objBoard, byte[] a_bytKey, bool a_blnWrite, byte[] a_bytPayload, int a_intLen)
		{
			a_bytKey = Fit(a_bytKey, 2);
			byte bytCvr = a_bytKey[0];
			if (a_bytKey[1] == DataLogging.OP_STOP)
			{
				a_objBoard.Functions.Remove(bytCvr);
				return new byte[0];
			}
			if (a_blnWrite)
			{
				DataLogging objSet = new DataLogging();
				objSet.Load(Fit(a_bytPayload, objSet.Data.Length));
				uint uiStart = objSet.CurDateTime, uiInterval = Interval(objSet.MeasureInt);
				if (uiStart == 0)
				{
					uiStart = LoggerTime;
					if (uiInterval != 0)
						uiStart += uiInterval - uiStart % uiInterval;
				}
				a_objBoard.Functions[bytCvr] = new Function { Block = objSet.Data, Start = uiStart };
				return new byte[0];
			}
			if (a_bytKey[1] == DataLogging.OP_NEXT)
			{
				byte bytFound = 0;
				foreach (byte bytKey in a_objBoard.Functions.Keys)
					if (bytKey > bytCvr)
					{
						bytFound = bytKey;
						break;
					}
				if (bytFound == 0)
					return null;
				bytCvr = bytFound;
			}

			DataLogging objFunc = new DataLogging();
			Function objStored;
			if (a_objBoard.Functions.TryGetValue(bytCvr, out objStored))
			{
				objFunc.Load((byte[])objStored.Block.Clone());
				uint uiCount = (uint)objStored.Values.Count, uiArea = objFunc.ValueCount;
				bool blnCyclic = IsCyclic(objFunc);
				objFunc.CurPos = blnCyclic ? uiCount % uiArea : uiCount;
				objFunc.OldestPos = (blnCyclic && uiCount >= uiArea) ? (objFunc.CurPos + 1) % uiArea : 0;
				objFunc.NextPos = objStored.NextPos;
				objFunc.CurDateTime = unchecked(objStored.Start + (uiCount - 1) * Interval(objFunc.MeasureInt));
			}
			objFunc.CVR = bytCvr;
			return Fit(objFunc.Data, a_intLen);
		}

		// Key: CVR, position(4), size code. Asking for no values sets the read position.
		private byte[] LoggedValues(Board a_objBoard, byte[] a_bytKey, int a_intLen)
		{
			a_bytKey = Fit(a_bytKey, 6);
			Function objStored;
			if (!a_objBoard.Functions.TryGetValue(a_bytKey[0], out objStored))
				return null;
			uint uiPos = BitConverter.ToUInt32(a_bytKey, 1);
			int intSize = 1 << Math.Min((int)a_bytKey[5], 2);
			int intNum = a_intLen / intSize;
			if (intNum == 0)
			{
				objStored.NextPos = uiPos;
				return new byte[0];
			}

			DataLogging objFunc = new DataLogging();
			objFunc.Load(objStored.Block);
			long lngCount = objStored.Values.Count, lngArea = objFunc.ValueCount;
			bool blnCyclic = IsCyclic(objFunc);
			byte[] bytValues = new byte[intNum * intSize];
			for (int i = 0; i < intNum; i++)
			{
				long lngPos = uiPos + i, lngIndex = lngPos;
				if (blnCyclic)
				{
					lngPos %= lngArea;
					lngIndex = lngCount - 1 - ((lngCount % lngArea) + lngArea - 1 - lngPos) % lngArea;
				}
				uint uiValue = (lngIndex >= 0 && lngIndex < lngCount) ? objStored.Values[(int)lngIndex] : 0;
				Array.Copy(BitConverter.GetBytes(uiValue), 0, bytValues, i * intSize, intSize);
			}
			return bytValues;
		}

		// Up to a_intNum events from a_uiPos, stopping at the ring's end or its newest event.
		private byte[] EventRecords(Board a_objBoard, uint a_uiPos, int a_intNum)
		{
			uint uiSize = (uint)a_objBoard.Events.Length;
			if (a_uiPos >= uiSize)
				return null;
			if (a_intNum == 0)
			{
				a_objBoard.Oldest = (a_uiPos + uiSize - 1) % uiSize;
				return new byte[0];
			}
			uint uiAvailable = (a_uiPos <= a_objBoard.Current) ? a_objBoard.Current - a_uiPos : uiSize - a_uiPos;
			int intNum = (int)Math.Min((uint)a_intNum, uiAvailable);
			byte[] bytEvents = new byte[intNum * 8];
			for (int i = 0; i < intNum; i++)
				if (a_objBoard.Events[a_uiPos + i] != null)
					a_objBoard.Events[a_uiPos + i].CopyTo(bytEvents, i * 8);
			return bytEvents;
		}

		// Writing the log info clears the log memory: logging functions and events.
		private static void ClearLog(Board a_objBoard)
		{
			a_objBoard.Functions.Clear();
			Array.Clear(a_objBoard.Events, 0, a_objBoard.Events.Length);
			a_objBoard.Current = a_objBoard.Oldest = 0;
		}

		private static uint FreeMemory(Board a_objBoard)
		{
			long lngUsed = a_objBoard.Events.Length * 8L;
			foreach (Function objFunc in a_objBoard.Functions.Values)
			{
				uint uiArea = BitConverter.ToUInt32(objFunc.Block, 20);
				lngUsed += (uiArea != 0 ? (long)uiArea : objFunc.Values.Count) << Math.Min((objFunc.Block[1] >> 5) & 0x07, 2);
			}
			return (uint)Math.Max(0, LOGGING_MEMORY - lngUsed);
		}

		private static bool IsCyclic(DataLogging a_objFunc)
		{
			return (a_objFunc.LogParam & PLUtility.CMD_MODE_BITS) == PLUtility.CMD_CYCLIC_MODE && a_objFunc.ValueCount != 0;
		}

		private static uint Interval(byte a_bytIndex)
		{
			return (a_bytIndex < PLUtility.Instance.MeasureInterval.Length) ? (uint)PLUtility.Instance.IndexToMeasInt(a_bytIndex) : 0;
		}

		private static byte[] Words(params uint[] a_uiValues)
		{
			byte[] bytData = new byte[a_uiValues.Length * 4];
			for (int i = 0; i < a_uiValues.Length; i++)
				BitConverter.GetBytes(a_uiValues[i]).CopyTo(bytData, i * 4);
			return bytData;
		}

		// The bytes cut or zero padded to the length asked for.
		private static byte[] Fit(byte[] a_bytData, int a_intLen)
		{
			byte[] bytFit = new byte[a_intLen];
			Array.Copy(a_bytData, bytFit, Math.Min(a_intLen, a_bytData.Length));
			return bytFit;
		}
		#endregion
	}
}
