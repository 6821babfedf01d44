// Wire format of the logger link (all numbers little endian):
//   request: STX(0x02) address code flag(0 read, 1 write) keyLen key[keyLen] len(2) payload[len if write] checksum
//            address = CommandAdd.Zero or One (by Slave); len = bytes asked for on a read, payload size on a write.
//   reply:   ACK(0x06) or NAK(0x15) len(2) payload[len] checksum
//   checksum: the byte that makes the sum of all bytes of the frame, itself included, 0 modulo 256.
using System;
using System.Runtime.CompilerServices;
using Valmebex.SerialComms;
using Valmebex.ModemComms;

[assembly: InternalsVisibleTo("PrimeLogSimulator")]

namespace DalleRex.PrimeLogComms
{
	/// <summary>
	/// How the logger is reached.
	/// </summary>
	public enum enCommsSettings
	{
		Serial = 0,
		Modem = 1
	}

	/// <summary>
	/// The modem code byte the logger reports in its log info; the code names no value.
	/// </summary>
	public enum enModemType
	{
	}

	/// <summary>
	/// Command codes on the wire.
	/// </summary>
	internal enum CmdCode : byte
	{
		LogInfo = 1, DateTime, Ram, Nvr, MemAllocation, Logging, LoggedData, EventStatus, EventData,
		HostInfo, PhoneNum, Sensor, EventTrigger, OutputTrigger, Cvr, Reset, ZCor, LookupTable,
		SampleRate, EventCount, ModemHangup
	}

	/// <summary>
	/// Addressing state: which logger board (slave) commands go to, and the bus addresses of both.
	/// </summary>
	public class CommandAdd
	{
		#region Private Members
		private int m_intSlave;
		private byte m_bytZero = 0;
		private byte m_bytOne = 1;
		#endregion

		#region Public Accessors
		/// <summary>Board the next commands go to: 0 or 1.</summary>
		public int Slave { get { return m_intSlave; } set { m_intSlave = value; } }
		/// <summary>Bus address of board 0, as the log info reports it.</summary>
		public byte Zero { get { return m_bytZero; } set { m_bytZero = value; } }
		/// <summary>Bus address of board 1, as the log info reports it.</summary>
		public byte One { get { return m_bytOne; } set { m_bytOne = value; } }
		#endregion

		internal byte Address { get { return (m_intSlave == 0) ? m_bytZero : m_bytOne; } }
	}

	/// <summary>
	/// Owns the link to the logger: frames commands, sends them and checks the replies.
	/// </summary>
	public class RxTx
	{
		/// <summary>
		/// Result of one exchange; success is 0.
		/// </summary>
		public enum LoggerResponse
		{
			RESPONSE_OK = 0,
			/// <summary>The logger refused the command (NAK).</summary>
			REFUSED,
			/// <summary>The reply failed its checksum.</summary>
			BAD_CHECKSUM,
			/// <summary>The reply did not start with ACK or NAK.</summary>
			BAD_REPLY
		}

		internal const byte STX = 0x02, ACK = 0x06, NAK = 0x15;

		#region Private Members
		private SerialPort m_objSerial = new SerialPort();
		private ModemPort m_objModem;
		private CommandAdd m_objCommandAdd = new CommandAdd();
		#endregion

		/// <summary>
		/// Creates the link: a closed serial port and a modem over that same port.
		/// </summary>
		public RxTx()
		{
			m_objModem = new ModemPort(m_objSerial);
		}

		#region Public Accessors
		/// <summary>The serial port of the link.</summary>
		public SerialPort Serial { get { return m_objSerial; } }
		/// <summary>The modem that dials over the serial port.</summary>
		public ModemPort Modem { get { return m_objModem; } }
		/// <summary>Addressing state used by every request.</summary>
		public CommandAdd CommandAdd { get { return m_objCommandAdd; } }
		#endregion

		#region Public Methods
		/// <summary>
		/// Gives the port its settings (a ModemPortSettings is also a SerialPortSettings).
		/// </summary>
		public void SetUpConnection(SerialPortSettings a_objSettings)
		{
			m_objSerial.Settings = a_objSettings;
		}

		/// <summary>Reads the command's Data from the logger.</summary>
		public LoggerResponse Read(Command a_objCommand)
		{
			return Exchange(a_objCommand, a_objCommand.Request(m_objCommandAdd, false), true);
		}

		/// <summary>Sends the command's Data to the logger.</summary>
		public LoggerResponse Set(Command a_objCommand)
		{
			return Exchange(a_objCommand, a_objCommand.Request(m_objCommandAdd, true), false);
		}

		/// <summary>Sends a prebuilt request and fills the command's Data from the reply.</summary>
		public LoggerResponse Read(Command a_objCommand, byte[] a_bytRequest)
		{
			return Exchange(a_objCommand, a_bytRequest, true);
		}

		/// <summary>Sends a prebuilt request; the reply only acknowledges it.</summary>
		public LoggerResponse Set(Command a_objCommand, byte[] a_bytRequest)
		{
			return Exchange(a_objCommand, a_bytRequest, false);
		}
		#endregion

		#region Internal Methods
		/// <summary>
		/// Builds a request frame. a_bytPayload is sent only when a_blnWrite.
		/// </summary>
		internal static byte[] Frame(CommandAdd a_objAdd, CmdCode a_enCode, bool a_blnWrite, byte[] a_bytKey, byte[] a_bytPayload, int a_intReplyLength)
		{
			int intLen = a_blnWrite ? a_bytPayload.Length : a_intReplyLength;
			byte[] bytFrame = new byte[8 + a_bytKey.Length + (a_blnWrite ? intLen : 0)];
			bytFrame[0] = STX;
			bytFrame[1] = a_objAdd.Address;
			bytFrame[2] = (byte)a_enCode;
			bytFrame[3] = (byte)(a_blnWrite ? 1 : 0);
			bytFrame[4] = (byte)a_bytKey.Length;
			a_bytKey.CopyTo(bytFrame, 5);
			bytFrame[5 + a_bytKey.Length] = (byte)intLen;
			bytFrame[6 + a_bytKey.Length] = (byte)(intLen >> 8);
			if (a_blnWrite)
				a_bytPayload.CopyTo(bytFrame, 7 + a_bytKey.Length);
			bytFrame[bytFrame.Length - 1] = Checksum(bytFrame, bytFrame.Length - 1);
			return bytFrame;
		}

		/// <summary>
		/// The checksum byte for the first a_intCount bytes.
		/// </summary>
		internal static byte Checksum(byte[] a_bytData, int a_intCount)
		{
			int intSum = 0;
			for (int i = 0; i < a_intCount; i++)
				intSum += a_bytData[i];
			return (byte)(-intSum);
		}
		#endregion

		#region Private Methods
		// No reply in time: the port throws SerialCommsException, which is left to the caller.
		private LoggerResponse Exchange(Command a_objCommand, byte[] a_bytRequest, bool a_blnRead)
		{
			m_objSerial.DiscardInBuffer();
			m_objSerial.Write(a_bytRequest);

			byte[] bytHead = m_objSerial.Read(3);
			if (bytHead[0] != ACK && bytHead[0] != NAK)
			{
				m_objSerial.DiscardInBuffer();
				return LoggerResponse.BAD_REPLY;
			}
			int intLen = bytHead[1] | (bytHead[2] << 8);
			byte[] bytReply = new byte[intLen + 4];
			bytHead.CopyTo(bytReply, 0);
			m_objSerial.Read(intLen + 1).CopyTo(bytReply, 3);
			if (Checksum(bytReply, bytReply.Length) != 0)
				return LoggerResponse.BAD_CHECKSUM;
			if (bytHead[0] == NAK)
				return LoggerResponse.REFUSED;

			if (a_blnRead)
			{
				byte[] bytPayload = new byte[intLen];
				Array.Copy(bytReply, 3, bytPayload, 0, intLen);
				a_objCommand.Load(bytPayload);
			}
			return LoggerResponse.RESPONSE_OK;
		}
		#endregion
	}
}
