// Small replacement (stand-in) for the third-party Valmebex serial library. There is no serial
// hardware here and Mono's System.IO.Ports cannot open a pseudo-terminal, so the port carries its
// bytes over TCP, as a serial device server does: PortName is "host:port".
using System;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;

namespace Valmebex.SerialComms
{
	/// <summary>
	/// Settings of a serial line reached over TCP.
	/// </summary>
	public class SerialPortSettings
	{
		#region Private Members
		private string m_strPortName;
		private int m_intBaudRate = 9600;
		private int m_intReadTimeout = 3000;
		#endregion

		#region Public Accessors
		/// <summary>
		/// The line as "host:port", e.g. "127.0.0.1:4001".
		/// </summary>
		public string PortName
		{
			get { return m_strPortName; }
			set { m_strPortName = value; }
		}

		/// <summary>
		/// Baud rate; informational only, TCP sets the pace. Default 9600.
		/// </summary>
		public int BaudRate
		{
			get { return m_intBaudRate; }
			set { m_intBaudRate = value; }
		}

		/// <summary>
		/// Longest wait in ms for the bytes asked of one Read. Default 3000.
		/// </summary>
		public int ReadTimeout
		{
			get { return m_intReadTimeout; }
			set { m_intReadTimeout = value; }
		}
		#endregion
	}

	/// <summary>
	/// Thrown when the line is not open, times out, is closed by the peer or fails.
	/// </summary>
	public class SerialCommsException : Exception
	{
		/// <summary>Creates the exception with a message.</summary>
		public SerialCommsException(string a_strMessage) : base(a_strMessage)
		{
		}

		/// <summary>Creates the exception with a message and its cause.</summary>
		public SerialCommsException(string a_strMessage, Exception a_objInner) : base(a_strMessage, a_objInner)
		{
		}
	}

	/// <summary>
	/// A serial line carried over a TCP connection.
	/// </summary>
	public class SerialPort
	{
		#region Private Members
		// Longest wait for the TCP connection to open.
		private const int CONNECT_TIMEOUT = 3000;

		private SerialPortSettings m_objSettings;
		private TcpClient m_objClient;
		private NetworkStream m_objStream;
		#endregion

		#region Public Methods
		/// <summary>
		/// Creates a closed port without settings.
		/// </summary>
		public SerialPort()
		{
		}

		/// <summary>
		/// Settings used by the next Connect and by Read.
		/// </summary>
		public SerialPortSettings Settings
		{
			get { return m_objSettings; }
			set { m_objSettings = value; }
		}

		/// <summary>
		/// True while the line is open.
		/// </summary>
		public bool IsConnected
		{
			get { return m_objStream != null; }
		}

		/// <summary>
		/// Opens a TCP connection to Settings.PortName ("host:port"), closing any open one first.
		/// Returns false when it cannot: no settings, a bad name, or nothing answering in time.
		/// </summary>
		public bool Connect()
		{
			Disconnect();
			if (m_objSettings == null || m_objSettings.PortName == null)
				return false;

			string strName = m_objSettings.PortName;
			int intColon = strName.LastIndexOf(':');
			int intPort;
			if (intColon <= 0 || !int.TryParse(strName.Substring(intColon + 1), out intPort)
				|| intPort < 1 || intPort > 65535)
				return false;

			TcpClient objClient = new TcpClient();
			try
			{
				IAsyncResult objResult = objClient.BeginConnect(strName.Substring(0, intColon), intPort, null, null);
				if (!objResult.AsyncWaitHandle.WaitOne(CONNECT_TIMEOUT))
				{
					objClient.Close();
					return false;
				}
				objClient.EndConnect(objResult);
				objClient.NoDelay = true;
				m_objClient = objClient;
				m_objStream = objClient.GetStream();
				return true;
			}
			catch (Exception)
			{
				objClient.Close();
				return false;
			}
		}

		/// <summary>
		/// Closes the line; harmless when it is not open.
		/// </summary>
		public void Disconnect()
		{
			if (m_objClient != null)
				m_objClient.Close();
			m_objClient = null;
			m_objStream = null;
		}

		/// <summary>
		/// Sends all the bytes.
		/// </summary>
		public void Write(byte[] a_bytData)
		{
			NetworkStream objStream = OpenStream();
			try
			{
				objStream.Write(a_bytData, 0, a_bytData.Length);
			}
			catch (Exception e) when (e is IOException || e is SocketException || e is ObjectDisposedException)
			{
				Disconnect();
				throw new SerialCommsException("Write failed on " + m_objSettings.PortName, e);
			}
		}

		/// <summary>
		/// Returns exactly a_intCount bytes, waiting at most Settings.ReadTimeout ms for them.
		/// </summary>
		public byte[] Read(int a_intCount)
		{
			NetworkStream objStream = OpenStream();
			byte[] bytData = new byte[a_intCount];
			int intGot = 0;
			Stopwatch objWatch = Stopwatch.StartNew();
			try
			{
				while (intGot < a_intCount)
				{
					long lngLeft = m_objSettings.ReadTimeout - objWatch.ElapsedMilliseconds;
					if (lngLeft <= 0 || !m_objClient.Client.Poll((int)Math.Min(lngLeft * 1000, int.MaxValue), SelectMode.SelectRead))
						throw new SerialCommsException("Read timed out on " + m_objSettings.PortName
							+ " after " + intGot + " of " + a_intCount + " bytes");

					int intRead = objStream.Read(bytData, intGot, a_intCount - intGot);
					if (intRead == 0)
					{
						Disconnect();
						throw new SerialCommsException("Line closed by the other end: " + m_objSettings.PortName);
					}
					intGot += intRead;
				}
			}
			catch (Exception e) when (e is IOException || e is SocketException || e is ObjectDisposedException)
			{
				Disconnect();
				throw new SerialCommsException("Read failed on " + m_objSettings.PortName, e);
			}
			return bytData;
		}

		/// <summary>
		/// Drops any input received but not read yet.
		/// </summary>
		public void DiscardInBuffer()
		{
			if (!IsConnected)
				return;
			byte[] bytScratch = new byte[256];
			try
			{
				while (m_objClient.Available > 0)
					m_objStream.Read(bytScratch, 0, Math.Min(m_objClient.Available, bytScratch.Length));
			}
			catch (Exception e) when (e is IOException || e is SocketException || e is ObjectDisposedException)
			{
				Disconnect();
			}
		}
		#endregion

		#region Private Methods
		private NetworkStream OpenStream()
		{
			if (m_objStream == null)
				throw new SerialCommsException("Port not open");
			return m_objStream;
		}
		#endregion
	}
}
