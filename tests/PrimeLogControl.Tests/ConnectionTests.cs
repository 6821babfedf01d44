/*
 * Tests the logger control code against a LoggerSimulator reached over loopback TCP, because the
 * serial and modem ports carry their bytes over TCP with PortName "host:port". xUnit builds a new
 * instance for each test, so each test gets a fresh simulator, which Dispose shuts down. Program
 * writes a configuration through a Logger first, so that later reads have something to return.
 * Link opens a raw RxTx link so a test can check the simulator's state directly. Failure cases use
 * DeadPort, the simulator's Silent and ReadOnly switches, or a small TCP server that sends
 * malformed replies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using DalleRex.CommonData;
using DalleRex.PrimeLogComms;
using DalleRex.PrimeLogControl;
using PrimeLogSimulator;
using Valmebex.ModemComms;
using Valmebex.SerialComms;
using Xunit;

namespace PrimeLogControl.Tests
{
	/// <summary>
	/// The link to the logger: modem and serial connections, identity checks, reset, abort and the
	/// ways a link fails, against the logger stand-in (a PrimeLog 2).
	/// </summary>
	public class ConnectionTests : IDisposable
	{
		private const uint SERIAL = 4711;
		private const string SITE = "Pumping station", NUMBER = "01632960123";
		/// <summary>
		/// SERIAL is the serial number the simulator reports. CheckSerialNumber and the CmdLogInfo
		/// read are compared against it.
		/// </summary>
		private readonly LoggerSimulator m_objDevice = new LoggerSimulator(SERIAL, 0x002, 0x24, 0x01, 1, 1);

		public ConnectionTests()
		{
			m_objDevice.SetNvr(0, 444, 0x00, 0x64);
		}

		public void Dispose()
		{
			m_objDevice.Dispose();
		}

		private SerialPortSettings Port()
		{
			// A 300 ms ReadTimeout, down from the default 3000, makes the silent-logger cases fail
			// fast. Each SerialPort.Read waits at most this long for all the bytes it asks for.
			return new SerialPortSettings { PortName = "127.0.0.1:" + m_objDevice.Port, ReadTimeout = 300 };
		}

		/// <summary>A loopback port nothing listens on.</summary>
		private static string DeadPort()
		{
			// Binding to port 0 lets the system choose a free port. Stopping the listener leaves
			// that port with nothing listening, so SerialPort.Connect fails there and returns
			// false.
			TcpListener objListener = new TcpListener(IPAddress.Loopback, 0);
			objListener.Start();
			int intPort = ((IPEndPoint)objListener.LocalEndpoint).Port;
			objListener.Stop();
			return "127.0.0.1:" + intPort;
		}

		/// <summary>Programs the stand-in over the serial port: site, number and an average on Analogue 1.</summary>
		private void Program()
		{
			Logger objLogger = new Logger(Port());
			objLogger.NewConfig = true;
			objLogger.Version = 2;
			objLogger.SiteName = SITE;
			objLogger.ThisPhoneNumber = NUMBER;
			Channel objChannel = objLogger.LoggChannel[(int)enChanNum.CHANNEL_ANA1];
			objChannel.ChannelAvailable = true;
			objChannel.AnaSensor.SetSensor(5);
			objChannel.AnaSensor.SetApplication(enAnaApp.APP_PRESSURE);
			objChannel.SetMeasType(LoggingFunctionEnum.PressureType);
			LoggerData objAverage = objChannel.m_objLoggerData[(int)enLogFuncType.FUNC_AVERAGE];
			objAverage.MeasurementInterval = PLUtility.Instance.MeasIntToIndex(900);
			objAverage.LoggingMode = enLogFuncMode.LOG_CYCLIC;
			// The tests that read back the site, number or Analogue 1 depend on this write
			// succeeding.
			Assert.Equal(enComms.COMMS_NO_ERR, objLogger.WriteConfig(true, true));
		}

		/// <summary>A link opened on the stand-in directly, as a program's own tool opens one.</summary>
		private static RxTx Link(SerialPortSettings a_objPort)
		{
			RxTx objLink = new RxTx();
			objLink.SetUpConnection(a_objPort);
			// Asserting here stops the test at a failed open, rather than at a later Read that
			// would throw "Port not open".
			Assert.True(objLink.Serial.Connect());
			return objLink;
		}

		[Fact]
		public void Modem_DialsReadsAndHangsUp_WithStatusEvents()
		{
			Program();
			// CurrentLine is not set, so ModemPort.Raise passes deviceID 0. Dial ignores the
			// number and only opens the TCP line.
			Logger objLogger = new Logger(new ModemPortSettings { PortName = "127.0.0.1:" + m_objDevice.Port });
			objLogger.SiteName = SITE;
			objLogger.ThisPhoneNumber = NUMBER;
			List<string> objEvents = new List<string>();
			objLogger.Dialling += (sender, e) => objEvents.Add("Dialling " + e.SiteName + " " + e.PhoneNumber);
			objLogger.Connected += (sender, e) => objEvents.Add("Connected " + e.SiteName + " " + e.PhoneNumber);
			objLogger.Disconnected += sender => objEvents.Add("Disconnected");
			objLogger.Idle += sender => objEvents.Add("Idle");

			// The expected events show the pattern. ReadConfig(false, ...) leaves the line open
			// with no Disconnected event, while ReadConfig(true, ...) below ends with
			// Disconnected.
			Assert.Equal(enComms.COMMS_NO_ERR, objLogger.ReadConfig(false, true));
			Assert.Equal(SITE, objLogger.SiteName);
			Assert.Equal(SERIAL, objLogger.SerialNumber);
			Assert.Equal(new[] { "Dialling " + SITE + " " + NUMBER, "Connected " + SITE + " " + NUMBER }, objEvents);

			objLogger.Disconnect(false);
			Assert.Equal("Disconnected", objEvents.Last());
			// The line is closed: the next job dials again (the handlers are wired once) and hangs up when asked.
			objEvents.Clear();
			Assert.Equal(enComms.COMMS_NO_ERR, objLogger.ReadConfig(true, true));
			Assert.Equal(new[] { "Dialling " + SITE + " " + NUMBER, "Connected " + SITE + " " + NUMBER, "Disconnected" }, objEvents);

			// A dial that nobody answers.
			Logger objNobody = new Logger(new ModemPortSettings { PortName = DeadPort() });
			bool blnIdle = false;
			objNobody.Idle += sender => blnIdle = true;
			// Connect fails on the dead port, so ModemPort.Dial raises Idle and returns false. The
			// Logger reports this as COMMS_CONNECT_ERR.
			Assert.Equal(enComms.COMMS_CONNECT_ERR, objNobody.ReadConfig(false, true));
			Assert.True(blnIdle);

			// The telephony lines are the machine's serial ports, with their caps filled.
			string[] strPorts = System.IO.Ports.SerialPort.GetPortNames();
			Line[] objLines = Logger.GetLines();
			// ModemPort.Initialise sorts the names ordinally, so the expected list is sorted the
			// same way. With no serial ports, both sequences are empty. The caps check follows
			// from GetDeviceCaps and FillAddressCaps, which copy Name and set one address.
			Assert.Equal(strPorts.OrderBy(s => s, StringComparer.Ordinal), objLines.Select(l => l.Name));
			Assert.All(objLines, l => Assert.True(l.LineName == l.Name && l.AddressName == l.Name && l.NumAddresses == 1));
		}

		[Fact]
		public void CheckSerialNumber_IsTrueOnlyForTheConnectedLoggersSerial()
		{
			Logger objLogger = new Logger(Port());
			Assert.True(objLogger.CheckSerialNumber(SERIAL));
			Assert.False(objLogger.CheckSerialNumber(SERIAL + 1));
			// An unreachable logger yields false rather than an exception.
			Assert.False(new Logger(new SerialPortSettings { PortName = DeadPort() }).CheckSerialNumber(SERIAL));
		}

		[Fact]
		public void FactoryReset_ClearsSiteInfoAndLoggingFunctions()
		{
			Program();
			// The probe opens its own link, reads the site info and the first logging function,
			// then closes the link before the next Logger job uses the port.
			Func<Tuple<string, bool, RxTx.LoggerResponse>> objProbe = () =>
			{
				RxTx objLink = Link(Port());
				CmdHostSiteInfo objSite = new CmdHostSiteInfo();
				Assert.Equal(RxTx.LoggerResponse.RESPONSE_OK, objLink.Read(objSite));
				DataLogging objFirst = new DataLogging();
				RxTx.LoggerResponse enFunction = objLink.Read(objFirst, objFirst.ReadNext(objLink.CommandAdd));
				objLink.Serial.Disconnect();
				return Tuple.Create(objSite.SiteName, objSite.ProgrammedByPW, enFunction);
			};
			Assert.Equal(Tuple.Create(SITE, true, RxTx.LoggerResponse.RESPONSE_OK), objProbe());

			Assert.Equal(enComms.COMMS_NO_ERR, new Logger(Port()).FactoryReset());
			// After the reset the site name is empty and ProgrammedByPW is false. The logger also
			// refuses the logging-function read, so no function remains.
			Assert.Equal(Tuple.Create("", false, RxTx.LoggerResponse.REFUSED), objProbe());

			// A logger still connected from an earlier job is reset too.
			Program();
			Logger objConnected = new Logger(Port());
			// ReadConfig(false, ...) leaves this Logger connected, so the FactoryReset below runs
			// on an already open line.
			Assert.Equal(enComms.COMMS_NO_ERR, objConnected.ReadConfig(false, true));
			Assert.Equal(enComms.COMMS_NO_ERR, objConnected.FactoryReset());
			Assert.Equal(Tuple.Create("", false, RxTx.LoggerResponse.REFUSED), objProbe());
			Assert.Equal(enComms.COMMS_CONNECT_ERR, new Logger(new SerialPortSettings { PortName = DeadPort() }).FactoryReset());
		}

		[Fact]
		public void AbortClicked_DuringAJob_StopsItWithAborted()
		{
			Program();
			Logger objLogger = new Logger(Port());
			int intSteps = 0, intAfterAbort = 0;
			// The handler counts PERFORMSTEP updates and sets AbortClicked at the second one.
			// intAfterAbort counts any steps reported after that, and it must stay 0 because the
			// job stops before another step.
			Logger.ProgressBarUpdateEventHandler objAbortAtStep2 = (sender, e) =>
			{
				if (e.ProgressType != enProgressType.PROGRESS_PERFORMSTEP)
					return;
				if (objLogger.AbortClicked)
					intAfterAbort++;
				if (++intSteps == 2)
					objLogger.AbortClicked = true;
			};
			objLogger.ProgressBarUpdate += objAbortAtStep2;
			Assert.Equal(enComms.COMMS_ABORTED, objLogger.ReadConfig(true, true));
			// An aborted read leaves ConfigValid false.
			Assert.False(objLogger.ConfigValid);
			Assert.Equal(0, intAfterAbort);

			// Once the abort is cleared the same logger reads fully.
			objLogger.ProgressBarUpdate -= objAbortAtStep2;
			objLogger.AbortClicked = false;
			Assert.Equal(enComms.COMMS_NO_ERR, objLogger.ReadConfig(true, true));
			Assert.True(objLogger.ConfigValid);
		}

		[Fact]
		public void ALoggerThatStopsAnswering_GivesCommsError_AndNoLoggerGivesConnectError()
		{
			Program();
			Logger objLogger = new Logger(Port());
			Assert.Equal(enComms.COMMS_NO_ERR, objLogger.ReadConfig(true, true));
			int intAllRead = 0;
			objLogger.AllDataRead += (sender, e) => intAllRead++;
			// At the first step the simulator goes silent. Each later read then waits the 300 ms
			// ReadTimeout and fails, so ReadBack returns COMMS_COMMS_ERR, yet AllDataRead is still
			// raised once.
			objLogger.ProgressBarUpdate += (sender, e) =>
			{
				if (e.ProgressType == enProgressType.PROGRESS_PERFORMSTEP)
					m_objDevice.Silent = true;
			};
			Assert.Equal(enComms.COMMS_COMMS_ERR, objLogger.ReadBack(true, true, false));
			Assert.Equal(1, intAllRead);

			Assert.Equal(enComms.COMMS_CONNECT_ERR, new Logger(new SerialPortSettings { PortName = DeadPort() }).ReadConfig(false, true));
		}

		[Fact]
		public void RxTx_RefusedCorruptedAndMissingReplies()
		{
			// A write protected logger refuses writes but still answers reads.
			RxTx objLink = Link(Port());
			m_objDevice.ReadOnly = true;
			// A ReadOnly simulator answers Set with REFUSED, but the Read that follows still
			// succeeds.
			Assert.Equal(RxTx.LoggerResponse.REFUSED, objLink.Set(new CmdHostSiteInfo { SiteName = SITE }));
			CmdLogInfo objInfo = new CmdLogInfo();
			Assert.Equal(RxTx.LoggerResponse.RESPONSE_OK, objLink.Read(objInfo));
			Assert.Equal(SERIAL, objInfo.SerialNo);

			// A logger that does not answer.
			m_objDevice.Silent = true;
			// A silent logger makes SerialPort.Read throw SerialCommsException when the timeout
			// passes. RxTx.Read lets that exception through instead of returning a response code.
			Assert.Throws<SerialCommsException>(() => objLink.Read(new CmdLogInfo()));
			objLink.Serial.Disconnect();

			// A line that corrupts the replies: a wrong checksum, then a reply that is no reply.
			TcpListener objListener = new TcpListener(IPAddress.Loopback, 0);
			objListener.Start();
			// The server reads 8 bytes as each request and answers it with the next canned reply.
			// The asserts below show that the first reply is judged BAD_CHECKSUM and the second
			// BAD_REPLY. ReadByte then blocks until the client closes the line, which ends the
			// thread.
			Thread objServer = new Thread(() =>
			{
				using (TcpClient objClient = objListener.AcceptTcpClient())
				{
					NetworkStream objStream = objClient.GetStream();
					foreach (byte[] bytReply in new[] { new byte[] { 0x06, 1, 0, 0x55, 0x00 }, new byte[] { 0x41, 0, 0 } })
					{
						byte[] bytRequest = new byte[8];
						for (int intGot = 0; intGot < bytRequest.Length; )
							intGot += objStream.Read(bytRequest, intGot, bytRequest.Length - intGot);
						objStream.Write(bytReply, 0, bytReply.Length);
					}
					objStream.ReadByte();
				}
			});
			objServer.Start();
			RxTx objBad = Link(new SerialPortSettings { PortName = "127.0.0.1:" + ((IPEndPoint)objListener.LocalEndpoint).Port, ReadTimeout = 300 });
			Assert.Equal(RxTx.LoggerResponse.BAD_CHECKSUM, objBad.Read(new CmdLogInfo()));
			Assert.Equal(RxTx.LoggerResponse.BAD_REPLY, objBad.Read(new CmdLogInfo()));
			objBad.Serial.Disconnect();
			// Joining within 2000 ms confirms that both requests arrived and the client's close
			// reached the server.
			Assert.True(objServer.Join(2000));
			objListener.Stop();
		}
	}
}
