// Small replacement (stand-in) for the third-party Valmebex modem library. The modem dials by
// opening its serial line, which is carried over TCP (see SerialComms.cs); Tapi and Line are a
// plain stand-in for Windows telephony, with one Line per serial port this machine reports.
using System;
using Valmebex.SerialComms;

namespace Valmebex.ModemComms
{
	/// <summary>
	/// Serial line settings plus the telephony line the modem sits on.
	/// </summary>
	public class ModemPortSettings : SerialPortSettings
	{
		private Line m_objCurrentLine;

		/// <summary>
		/// The telephony line in use, or null.
		/// </summary>
		public Line CurrentLine
		{
			get { return m_objCurrentLine; }
			set { m_objCurrentLine = value; }
		}
	}

	/// <summary>
	/// Modem state change; deviceID is the DeviceID of the line in use, or 0.
	/// </summary>
	public delegate void ModemEventHandler(object sender, int deviceID);

	/// <summary>
	/// Modem control functions.
	/// </summary>
	public enum EscapeFunctions
	{
		CLRRTS
	}

	/// <summary>
	/// A modem dialling over a serial line.
	/// </summary>
	public class ModemPort
	{
		/// <summary>
		/// Why the last connection ended.
		/// </summary>
		public enum DisconnectError
		{
			DE_HANGUP
		}

		#region Private Members
		private static Tapi m_objTapi;
		private static Line[] m_objLines = new Line[0];

		private SerialPort m_objPort;
		private DisconnectError m_enDisconnectErr;
		#endregion

		#region Events
		/// <summary>Raised when dialling starts.</summary>
		public event ModemEventHandler Dialling;
		/// <summary>Raised when the line is connected.</summary>
		public event ModemEventHandler Connected;
		/// <summary>Raised when a dial fails and the modem is idle again.</summary>
		public event ModemEventHandler Idle;
		/// <summary>Raised when a connected line is closed.</summary>
		public event ModemEventHandler Disconnected;
		#endregion

		#region Public Methods
		/// <summary>
		/// Creates a modem dialling over the given serial port.
		/// </summary>
		public ModemPort(SerialPort a_objPort)
		{
			m_objPort = a_objPort;
		}

		/// <summary>
		/// Dials by opening the line. The number itself is not sent: the TCP line already leads to
		/// the remote device. Returns true when connected.
		/// </summary>
		public bool Dial(string a_strNumber)
		{
			Raise(Dialling);
			if (m_objPort.Connect())
			{
				Raise(Connected);
				return true;
			}
			Raise(Idle);
			return false;
		}

		/// <summary>
		/// Why the last connection ended.
		/// </summary>
		public DisconnectError DisconnectErr
		{
			get { return m_enDisconnectErr; }
			set { m_enDisconnectErr = value; }
		}

		/// <summary>
		/// Applies a modem control function. A TCP line has no RTS signal, so CLRRTS changes nothing.
		/// </summary>
		public void EscapeCommFunction(EscapeFunctions a_enFunction)
		{
		}

		/// <summary>
		/// Hangs up: closes the line and records DE_HANGUP.
		/// </summary>
		public void HangUp()
		{
			m_enDisconnectErr = DisconnectError.DE_HANGUP;
			Disconnect();
		}

		/// <summary>
		/// Drops unread input.
		/// </summary>
		public void FlushPort()
		{
			if (m_objPort.IsConnected)
				m_objPort.DiscardInBuffer();
		}

		/// <summary>
		/// Closes the line if it is still open.
		/// </summary>
		public void Abort()
		{
			if (m_objPort.IsConnected)
				m_objPort.Disconnect();
		}

		/// <summary>
		/// Closes the line; raises Disconnected if it was connected.
		/// </summary>
		public void Disconnect()
		{
			bool blnWasConnected = m_objPort.IsConnected;
			m_objPort.Disconnect();
			if (blnWasConnected)
				Raise(Disconnected);
		}
		#endregion

		#region Static Members
		/// <summary>
		/// The telephony session.
		/// </summary>
		public static Tapi Tapi
		{
			get { return m_objTapi; }
			set { m_objTapi = value; }
		}

		/// <summary>
		/// Fills Lines with one Line per serial port name this machine reports, sorted by name.
		/// </summary>
		public static void Initialise()
		{
			string[] strNames = System.IO.Ports.SerialPort.GetPortNames();
			Array.Sort(strNames, StringComparer.Ordinal);
			Line[] objLines = new Line[strNames.Length];
			for (int intLoop = 0; intLoop < strNames.Length; intLoop++)
				objLines[intLoop] = new Line(intLoop, strNames[intLoop]);
			m_objLines = objLines;
		}

		/// <summary>
		/// The lines found by the last Initialise.
		/// </summary>
		public static Line[] Lines
		{
			get { return m_objLines; }
		}
		#endregion

		#region Private Methods
		private void Raise(ModemEventHandler a_objHandler)
		{
			if (a_objHandler == null)
				return;
			ModemPortSettings objSettings = m_objPort.Settings as ModemPortSettings;
			a_objHandler(this, (objSettings != null && objSettings.CurrentLine != null) ? objSettings.CurrentLine.DeviceID : 0);
		}
		#endregion
	}

	/// <summary>
	/// Plain stand-in for a Windows telephony session.
	/// </summary>
	public class Tapi
	{
		/// <summary>Creates the session.</summary>
		public Tapi()
		{
		}
	}

	/// <summary>
	/// A telephony line: one serial port of this machine.
	/// </summary>
	public class Line
	{
		#region Private Members
		private int m_intDeviceID;
		private string m_strName;
		private string m_strLineName;
		private int m_intNumAddresses;
		private string m_strAddressName;
		#endregion

		internal Line(int a_intDeviceID, string a_strName)
		{
			m_intDeviceID = a_intDeviceID;
			m_strName = a_strName;
		}

		#region Public Accessors
		/// <summary>Index of the line in ModemPort.Lines.</summary>
		public int DeviceID
		{
			get { return m_intDeviceID; }
		}

		/// <summary>The serial port name, e.g. /dev/ttyS0 or COM1.</summary>
		public string Name
		{
			get { return m_strName; }
		}

		/// <summary>Line name; set by GetDeviceCaps.</summary>
		public string LineName
		{
			get { return m_strLineName; }
		}

		/// <summary>Number of addresses on the line; set by GetDeviceCaps.</summary>
		public int NumAddresses
		{
			get { return m_intNumAddresses; }
		}

		/// <summary>Name of the line's address; set by FillAddressCaps.</summary>
		public string AddressName
		{
			get { return m_strAddressName; }
		}
		#endregion

		#region Public Methods
		/// <summary>
		/// Fills the device caps: the port's name and its single address.
		/// </summary>
		public void GetDeviceCaps()
		{
			m_strLineName = m_strName;
			m_intNumAddresses = 1;
		}

		/// <summary>
		/// Fills the address caps: the address is the port itself.
		/// </summary>
		public void FillAddressCaps()
		{
			m_strAddressName = m_strName;
		}

		/// <summary>
		/// Closes the line. The stand-in holds no line handle; the port is closed by its SerialPort.
		/// </summary>
		public void LineClose()
		{
		}
		#endregion
	}
}
