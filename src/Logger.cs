using System;
using System.IO;
using System.Windows.Forms;
using System.Resources;
using Valmebex.SerialComms;
using Valmebex.ModemComms;
using DalleRex.CommonData;
using DalleRex.PrimeLogComms;
using DalleRex.CommonLib;

namespace DalleRex.PrimeLogControl
{
	public partial class Logger
	{
    #region Constants
    private const int LoggerBattery = 1 ;
    private const int ModemBattery = 2 ;
    private const int AuxBattery = 3 ;
		private const int MAX_PRIMELOG_CHANNELS = 6;
    private const uint EIGHT_BYTE_BLOCK = 8 ;
    
    #endregion

    #region Public Constants

    /// <summary>
    /// The old chlorine gain.
    /// </summary>
    public const double CHLORINE_GAIN = .3d ;
    /// <summary>The default offset for the old chlorine system.</summary>
    public const double CHLORINE_DEFAULT_DEFAULT_OFFSETV = .045d ;
    /// <summary>The default offset in mg/L for the old chlorine system.</summary>
    public const double CHLORINE_DEFAULT_OFFSET_MGL = .15d ;
    /// <summary>The old chlorine system span in volts.</summary>
    public const double CHLORINE_SPAN_V = 2.0d ;
    #endregion

    #region Public Variables
    public string[] strCommsErrors ;

    /// <summary>
    /// Tone or pulse dialling.
    /// </summary>
    public enDialType DialType ;
    #endregion
		#region Private Variables
    private System.Resources.ResourceManager resourceManager = new ResourceManager("PrimeLogControl.Language", System.Reflection.Assembly.GetExecutingAssembly());
    //Header Data
    private int m_intChannels;
    private bool m_blnNewConfig ;
    private string m_strSiteName = "";
    private string m_strTestName = "";
    private string m_strNode = "";
    private string m_strDMA = "";
    private string m_strGridRefEast  = "";
    private string m_strGridRefNorth = "";
    private string m_strNotes  = "";
    private enSync m_enSynchronise ;
    private uint[] m_ulNumCyclicBytesPerDay;
    private int m_intNumEventFunctions;
    private int m_intTotalFunctions;


    //Channel Info array
    private Channel[] m_objChannel ;
    private DigitalOutput[] m_objDigitalOutput;

    //Event Log
    private EventLog m_objEventLog;

    //To store last data read
    private uint m_ulLastRead;

    private bool m_bolConfigValid = false;

		//Software
    private int m_intVersion = 0;

    //Communication parameters
    RxTx communication = new RxTx();
    private enCommsSettings m_enCommsSetting;
    private ModemPortSettings m_objModemPortSettings = null;
    private SerialPortSettings m_objSerialPortSettings = null;

    //PrimeLog attribute
    private uint m_ulMemAvailable;
    private uint m_ulSerialNumber;
    private BatteryLevel m_objBatteryLevel = new BatteryLevel();
    private JulianConversion m_objJulianConversion = new JulianConversion();

    private string m_strThisPhoneNumber = "";
    private string[] m_strPhoneNumbersToDial = new string[4];
    private string[] m_strModemStrings = new string[5];
    private bool m_blnAutoDialOrAlarmInProgress = false;

    private long m_lngStart;
    private long m_lngEnd;
    private bool m_blnAbortClicked;
    private int m_intAtoDCount;

    private enLoggerType m_enLoggerType;
    private enModemType m_enModemType;
    private double m_dblSoftwareVersion;
    private double m_dblHardwareVersion;

    /// <summary>
    /// These instance fields start with the same values as the public CHLORINE constants, but they
    /// can be changed separately through the properties.
    /// </summary>
    private double m_dblChlorineGain         = CHLORINE_GAIN ;
    private double m_dblChlorineDefaultOffsetV  = CHLORINE_DEFAULT_DEFAULT_OFFSETV ;
    private double m_dblChlorineDefaultOffsetMgL = CHLORINE_DEFAULT_OFFSET_MGL ;
    private double m_dblChlorineSpanV = CHLORINE_SPAN_V ;
    private bool m_Is8BitTransducer ;
    private bool m_Is12BitTransducer = true ;
    /// <summary>
    /// Does the logger have an internal transducer (CmdLogInfo.IsInternal)?
    /// </summary>
    private bool m_IsInternal ;

    /// <summary>
    /// These values are byte positions within the data block read from the logger. They are not the
    /// settings themselves.
    /// </summary>
    int m_intApplication = 1 ; /// The sensor application as read from the logger. < 1 for a depth sensor and > 1 for flow.
    int m_intLoggingFunc1MI = 2 ; /// The logging function 1 measurements imperial.
    int m_intLoggingFunc1Unit = 3 ; /// The logging function 1 unit type 0 for metric.
    int m_intLoggingFunc2MI = 4 ; /// The logging function 2 measurements imperial.
    int m_intLoggingFunc3MI = 5 ; /// The logging function 3 measurements imperial.
    int m_intLoggingFunc4MI = 6 ; /// The logging function 4 measurements imperial.
    int m_intLoggingFunc4Unit = 7 ; /// The logging function 4 unit type 0 for metric. 

    int m_intFCAL = 9 ; /// The flow calibration factor
    int m_intM1 = 13 ; /// The flow measurement factor 1
    int m_intC1 = 17 ; /// The flow measurement factor 2
    int m_intSamplePeriod = 25 ; /// The logging period.
    int m_intLowFlows = 29 ;//*? Not available for PrimeLog or PrimeV3 controllers */
    int m_intHeightPerTip = 8 ; /// The deleveloped flow inches per tip of the tipping bucket.
    int m_intFlowRate = 8 ; /// The pump implied flow rate.
    int m_intActiveHigh = 12 ; /// Is the tipping bucket normally open or closed.
    int m_intPeriodStart = 21 ;/* ? = LostProgram; Logging period start */


    /// <summary>
    /// These are byte positions for the second layout. Several groups share the same offsets
    /// because each group applies to a different application type.
    /// </summary>
    int m_intMeasType2 = 1 ;
    int m_intApplication2 = 2 ;
    int m_intRange = 3 ;
    int m_intPCal = 7 ;
    int m_intOffset = 11 ;
    int m_intNonLinear = 15 ;
    int m_intGroundLevel = 19 ;
    int m_intCurrOffset = 3 ;/* = NVR+6; offset */
    int m_intMinScale = 7/* NVR + 10; minscale */, m_intFullScale = 11/*NVR+14; fullscale*/;
    int m_intVoltOffset = 3/* NVR + 6; offset */, m_intMinScale2 = 7/* NVR+10; minscale */, m_intFullScale2 = 11/* NVR + 14; fullscale */;

    int m_intLoggingFunc1MI2 = 23 ;/* = NVR+2, LostSettings; Logging Function 1 Measurement Imperial */
    int m_intLoggingFunc1Unit2 = 24 ;/* = NVR+3; Logging Function 1 unit type */
    int m_intLoggingFunc2MI2 = 25 ;/* = NVR+4, LostProgram; Logging Function 2 Measurement Imperial */
    int m_intLoggingFunc3MI2 = 26 ;/* = NVR+5; Logging Function 3 Measurement Imperial */
    int m_intLoggingFunc4MI2 = 27 ;/* = NVR+6; Logging Function 4 Measurement Imperial */
    int m_intLoggingFunc4Unit2 = 28 ;/* = NVR+7; Logging Function 4 unit type */
    int m_intWidth = 29 ;/* = NVR+8 Width */
    int m_intCrestHeight = 33 ;/* = NVR+12 Crest Height */
    int m_intMaxHead = 37 ;/* = NVR+16 Height max */
    int m_intMinHead = 41 ;/* = NVR+20 Height min */

    int m_intChannelWidth = 29 ;/* = NVR+8 ChannelWidth */
    int m_intNotchWidth = 33 ;/* = NVR+12 NotchWidth */
    int m_intCrestHeight2 = 37 ;/* = NVR+16 CrestHeight */
    int m_intMaxHead2 = 41 ;/* = NVR+20 HeightMax */
    int m_intMinHead2 = 45 ;/* = NVR+24 HeightMin */

    int m_intChannelWidth2 = 29;/* = NVR+8 ChannelWidth */
    int m_intNotchAngle = 33;/* = NVR+12 NotchAngle */
    int m_intCrestHeight3 = 37;/* = NVR+16 CrestHeight */
    int m_intMaxHead3 = 41;/* = NVR+20 HeightMax */
    int m_intMinHead3 = 45;/* = NVR+24 HeightMin */

    int m_intCoeffInVel = 29;/* = NVR+8 CoeffInVel */
    int m_intCoeffWallFric = 33;/* = NVR+12 CoeffWallFric */
    int m_intChannelWidth3 = 37;/* = NVR+16 ChannelWidth */
    int m_intMaxHead4 = 41;/* = NVR+20 HeightMax */
    int m_intMinHead4 = 45;/* = NVR+24 HeightMin */

    int m_intA = 29;/* = NVR+8 A */
    int m_intB = 33;/* = NVR+12 B */
    int m_intC = 37;/* = NVR+16 C */
    int m_intD = 41;/* = NVR+20 D */
    int m_intN = 45;/* = NVR+24 N */
    int m_intMaxHead5 = 49;/* = NVR+28 Maxhead */
    int m_intMinHead5 = 53;/* = NVR+32 MinHead */

    int m_intSensorNumber = 57 ;/* = NVR+36; Sensor Number */
    private CmdMemAllocation cmdMemAllocation = new CmdMemAllocation();
    private CmdNVR cmdNVR = new CmdNVR();
    private DataLogging cmdLogging = new DataLogging();
    private CmdLogInfo cmdReadLogInfo = new CmdLogInfo();
    private byte m_byteHWVersion;
    public enSync m_enUpdateClock;
    public int m_intTimeBandSecs;
    public bool m_bolAutoZero1;
    public bool m_bolAutoZero2;
    public bool ReadbackFromLogger;
    
    private int m_intMeasType;
    private int m_intSensor;
    /// <summary>
    /// The number of analogue channels.
    /// </summary>
    private int m_intNumAnalogueChannels ;
    /// <summary>
    /// The number of digital channels.
    /// </summary>
    private int m_intNumDigitalChannels ;
		#endregion

		#region Events
    /// <summary>
    /// Event for idle modem.
    /// </summary>
    public event IdleEventHandler Idle;
    /// <summary>
    /// Event for modem connected.
    /// </summary>
    public event ConnectEventHandler Connected;
    /// <summary>
    /// Event for modem disconnected.
    /// </summary>
    public DisconnectEventHandler Disconnected;
    /// <summary>
    /// Event for dialling.
    /// </summary>
    public DiallingEventHandler Dialling;
    /// <summary>
    /// Event for starting to send and receive
    /// </summary>
    public event SendReceiveEventHandler SendReceive;
    /// <summary>
    /// Event to update the prosses bars.
    /// </summary>
    public event ProgressBarUpdateEventHandler ProgressBarUpdate;
    /// <summary>
    /// Event raised each time a logging function has been read.
    /// </summary>
    public event LoggingFunctionReadHandler DataRead ;
    /// <summary>
    /// Event raised when all the logging functions have been read.
    /// </summary>
    public event System.EventHandler AllDataRead ;
    #endregion

		#region Modem Events
    private void tapi_Dialling(object sender, int deviceID)
    {
      if (this.Dialling != null)
        this.Dialling(sender, new ModemStatusEventArgs(this.SiteName, this.ThisPhoneNumber));
    }

    private void tapi_Connected(object sender, int deviceID)
    {
      if (this.Connected != null)
        this.Connected(sender, new ModemStatusEventArgs(this.SiteName, this.ThisPhoneNumber));
    }

    private void tapi_Idle(object sender, int deviceID)
    {
      if (this.Idle != null)
        this.Idle(sender);
    }

    private void tapi_Disconnected(object sender, int deviceID)
    {
      if (this.Disconnected != null)
        this.Disconnected(sender);
    }
    #endregion
		#region Public Accessors
    public int MaxPrimeLogChannels 
    {
      get {return MAX_PRIMELOG_CHANNELS ;}
    }

    /// <summary>
    /// The number of analogue channels that this logger type has.
    /// </summary>
    public int NumberAnalogueChannels 
    {
      // The number of analogue inputs depends on the logger model. Any type that is not listed
      // counts as having none.
      get 
      {
        switch(m_enLoggerType) 
        {
          case enLoggerType.PrimeLog_1F :
          case enLoggerType.PrimeLog_1FM :
            return 0 ;

          case enLoggerType.PrimeLog_1P :
          case enLoggerType.PrimeLog_1PM :
          case enLoggerType.PrimeLog_1A :
          case enLoggerType.PrimeLog_2 :
          case enLoggerType.PrimeLog_2MCM :
          case enLoggerType.PrimeLog_2I :
          case enLoggerType.PrimeLog_2IM :
            return 1 ;

          case enLoggerType.PrimeLog_4 :
          case enLoggerType.PrimeLog_4MCM :
          case enLoggerType.PrimeLog_4I :
            return 2 ;
        }

        return 0 ;
      }
    }

    /// <summary>
    /// The number of digital input that this logger type has.
    /// </summary>
    public int NumberDigitalChannels 
    {
      // The number of digital inputs depends on the logger model. Any type that is not listed
      // counts as having none.
      get 
      {
        switch(m_enLoggerType) 
        {
          case enLoggerType.PrimeLog_1P :
          case enLoggerType.PrimeLog_1PM :
          case enLoggerType.PrimeLog_1A :
            return 0 ;

          case enLoggerType.PrimeLog_1F :
          case enLoggerType.PrimeLog_1FM :
          case enLoggerType.PrimeLog_2 :
          case enLoggerType.PrimeLog_2MCM :
          case enLoggerType.PrimeLog_2I :
          case enLoggerType.PrimeLog_2IM :
            return 1 ;

          case enLoggerType.PrimeLog_4 :
          case enLoggerType.PrimeLog_4MCM :
          case enLoggerType.PrimeLog_4I :
            return 2 ;
        }

        return 0 ;
      }
    }

    /// <summary>
    /// Public read write accessor
    /// for Serial Number
    /// </summary>
    public uint SerialNumber
    {
      get {return m_ulSerialNumber;}
      set {m_ulSerialNumber = value;}
    }

    /// <summary>
    /// Public read write accessor
    /// for Site Name
    /// </summary>
    public string SiteName 
    {
      get {return m_strSiteName;}
      set 
      {
        // Embedded NUL characters are removed, because names read from the logger arrive in
        // fixed-length, NUL-padded fields. This setter throws on a null value.
        m_strSiteName = value.Replace("\0", "");
      }
    }

    /// <summary>
    /// Public read accessor
    /// for Version
    /// </summary>
    public int Version 
    {
      get {return m_intVersion;}
      set {m_intVersion = value;}
    }

    /// <summary>
    /// Public read write accessor
    /// for Test Name
    /// </summary>
    public string TestName 
    {
      get {return m_strTestName;}
      set {m_strTestName = value;}
    }

    /// <summary>
    /// Public read write accessor
    /// for node
    /// </summary>
    public string Node 
    {
      get {return m_strNode;}
      set {m_strNode = value;}
    }

    /// <summary>
    /// Public read write accessor
    /// for DMA
    /// </summary>
    public string DMA 
    {
      get {return m_strDMA;}
      set {m_strDMA = value;}
    }

    /// <summary>
    /// Public read write accessor
    /// for grid ref east
    /// </summary>
    public string GridRefEast 
    {
      get {return m_strGridRefEast;}
      set {m_strGridRefEast = value;}
    }

    /// <summary>
    /// Public read write accessor
    /// for grid ref north
    /// </summary>
    public string GridRefNorth 
    {
      get {return m_strGridRefNorth;}
      set {m_strGridRefNorth = value;}
    }

    /// <summary>
    /// Public read write accessor
    /// for notes
    /// </summary>
    public string Notes 
    {
      get {return m_strNotes;}
      set {m_strNotes = value;}
    }

    /// <summary>
    /// Public read write accessor
    /// for LoggerType
    /// </summary>
    public enLoggerType LoggerType 
    {
      get {return m_enLoggerType;}
      set {m_enLoggerType = value;}
    }

    /// <summary>
    /// Public read write accessor
    /// for Channels
    /// </summary>
    public int Channels 
    {
      get {return m_intChannels;}
      set {m_intChannels = value;}
    }

    /// <summary>
    /// Public read write accessor
    /// for NewConfig
    /// </summary>
    public bool NewConfig 
    {
      get {return m_blnNewConfig;}
      set 
      {
        m_blnNewConfig = value;
      }
    }

    /// <summary>
    /// Public read, write acessor for NumCyclicBytesPerDay
    /// </summary>
    public uint[] NumCyclicBytesPerDay 
    {
      get {return m_ulNumCyclicBytesPerDay;}
      set {m_ulNumCyclicBytesPerDay = value;}
    }

    /// <summary>
    /// Public read write accessor
    /// for NumEventFunctions
    /// </summary>
    public int NumEventFunctions 
    {
      get {return m_intNumEventFunctions;}
      set {m_intNumEventFunctions = value;}
    }

    /// <summary>
    /// Public read write accessor
    /// for TotalFunctions
    /// </summary>
    public int TotalFunctions 
    {
      get {return m_intTotalFunctions;}
      set {m_intTotalFunctions = value;}
    }

    /// <summary>
    /// Public read write accessor
    /// for Synchronise
    /// </summary>
    public enSync Synchronise 
    {
      get {return m_enSynchronise;}
      set {m_enSynchronise = value;}
    }

    /// <summary>
    /// Public read write accessor
    /// for LoggChannel
    /// </summary>
    public Channel[] LoggChannel 
    {
      get {return m_objChannel;}
      set {m_objChannel = value;}
    }

    /// <summary>
    /// Public read write accessor
    /// for DigOutput
    /// </summary>
    public DigitalOutput[] DigOutput 
    {
      get {return m_objDigitalOutput;}
      set {m_objDigitalOutput = value;}
    }

    /// <summary>
    /// Public read write accessor
    /// for EventLog
    /// </summary>
    public EventLog EventLog 
    {
      get {return m_objEventLog;}
      set {m_objEventLog = value;}
    }

    /// <summary>
    /// Public read write accessor
    /// for LastRead
    /// </summary>
    public uint LastRead 
    {
      get {return m_ulLastRead;}
      set {m_ulLastRead = value;}
    }

    /// <summary>
    /// Public read write accessor
    /// for ConfigValid
    /// </summary>
    public bool ConfigValid 
    {
      get {return m_bolConfigValid;}
      set {m_bolConfigValid = value;}
    }

    /// <summary>
    /// Public read write accessor
    /// for ModemType
    /// </summary>
    public enModemType ModemType 
    {
      get {return m_enModemType;}
      set 
      {
        m_enModemType = value;
      }
    }

    /// <summary>
    /// Public read write accessor
    /// for ThisPhoneNumber
    /// </summary>
    public string ThisPhoneNumber 
    {
      get {return m_strThisPhoneNumber;}
      set {m_strThisPhoneNumber = value;}
    }

    /// <summary>
    /// Public read write accessor
    /// for PhoneNumbersToDial
    /// </summary>
    public string[] PhoneNumbersToDial 
    {
      get {return m_strPhoneNumbersToDial;}
      set {m_strPhoneNumbersToDial = value;}
    }

    /// <summary>
    /// Public read write accessor
    /// for ModemString
    /// </summary>
    public string[] ModemString 
    {
      get {return m_strModemStrings;}
      set {m_strModemStrings = value;}
    }

    /// <summary>
    /// Public read write accessor
    /// for Modem Comm Port Settings
    /// </summary>
    public ModemPortSettings ModemSettings 
    {
      get {return m_objModemPortSettings;}
      set 
      {
        m_objModemPortSettings = value;
      }
    }

    /// <summary>
    /// Public read write accessor
    /// </summary>
    public long Start 
    {
      get {return m_lngStart;}
      set {m_lngStart = value;}
    }

    /// <summary>
    /// Public read write accessor
    /// </summary>
    public long End 
    {
      get {return m_lngEnd;}
      set {m_lngEnd = value;}
    }

    /// <summary>
    /// Chlorine gain. This is used to convert local up-loaded readings into mg/L
    /// </summary>
    /// <remarks>Default .3d.</remarks>
    public double ChlorineGain 
    {
      get {return m_dblChlorineGain ;}
      set {m_dblChlorineGain = value ;}
    }

    /// <summary>
    /// Chlorine default offset in volts. This is used to convert downloaded chlorine local readings
    /// into mg/L when the local offset has not been entered.
    /// </summary>
    public double ChlorineDefaultOffsetV 
    {
      get {return m_dblChlorineDefaultOffsetV ;}
      set {m_dblChlorineDefaultOffsetV = value ;}
    }

    /// <summary>
    /// Chlorine default offset in mg/L. This is used to convert downloaded chlorine local readings
    /// into mg/L when the local offset has not been entered.
    /// </summary>
    public double ChlorineDefaultOffsetMgL 
    {
      get {return m_dblChlorineDefaultOffsetMgL ;}
      set {m_dblChlorineDefaultOffsetMgL = value ;}
    }

    /// <summary>
    /// Chlorine span in volts. This is used to convert downloaded and local readings into mg/L.
    /// </summary>
    public double ChlorineSpanV 
    {
      get {return m_dblChlorineSpanV ;}
      set {m_dblChlorineSpanV = value ;}
    }

    public bool AbortClicked 
    {
      get {return m_blnAbortClicked;}
      set 
      {
        m_blnAbortClicked = value;
      }
    }

    /// <summary>
    /// Reads the number of analog digital conversions that happen within one second and returns it
    /// </summary>
    public int AtoDCount 
    {
      get {return m_intAtoDCount;}
    }

    #endregion

    #region Public Methods
    public Logger(enCommsSettings a_enCommsSetting,SerialPortSettings a_objSerialPortSettings, ModemPortSettings a_objModemPortSettings) : this()
    {
      m_enCommsSetting   = a_enCommsSetting;
      m_objSerialPortSettings    = a_objSerialPortSettings;
      m_objModemPortSettings     = a_objModemPortSettings;
    }

    public Logger(ModemPortSettings a_objModemPortSettings) : this()
    {
      m_enCommsSetting   = enCommsSettings.Modem;
      m_objModemPortSettings     = a_objModemPortSettings;
      // Over a modem, the same settings object also serves as the serial settings, so code that
      // uses the serial settings still has a port to work with.
      m_objSerialPortSettings = a_objModemPortSettings;
    }

    public Logger(SerialPortSettings a_objSerialPortSettings) : this()
    {
      m_enCommsSetting   = enCommsSettings.Serial;
      m_objSerialPortSettings    = a_objSerialPortSettings;
      m_objModemPortSettings     = null;
    }

    #region DoNothingConstructor
    public Logger()
    {
      // The order of these strings has to follow the order of the error codes they are shown for,
      // because entries are looked up by position. srSetBatteryLevels appears twice.
      strCommsErrors = new string[]{
                                     resourceManager.GetString("srNoError"),
                                      resourceManager.GetString("srAborted"),
                                      resourceManager.GetString("srInitialisation"),
                                      resourceManager.GetString("srReadLogInfo"),
                                      resourceManager.GetString("srReadSiteInfo"),
                                      resourceManager.GetString("srSetBatteryLevels"),
                                      resourceManager.GetString("srReadDigitalInfo"),
                                      resourceManager.GetString("srReadAnalogueInfo"),
                                      resourceManager.GetString("srLoggerIncompatibility"),
                                      resourceManager.GetString("srClearMemory"),
                                      resourceManager.GetString("srSetTime"),
                                      resourceManager.GetString("srReadAmpGain"),
                                      resourceManager.GetString("srReadPCAL"),
                                      resourceManager.GetString("srReadNonLinearity"),
                                      resourceManager.GetString("srReadTransducer"),
                                      resourceManager.GetString("srReadVoltageGain"),
                                      resourceManager.GetString("srReadVoltageImpedance"),
                                      resourceManager.GetString("srReadVoltageOffset"),
                                      resourceManager.GetString("srReadCurrentGain"),
                                      resourceManager.GetString("srReadCurrentImpedance"),
                                      resourceManager.GetString("srReadCurrentOffset"),
                                      resourceManager.GetString("srReadSensor"),
                                      resourceManager.GetString("srSetSensor"),
                                      resourceManager.GetString("srSetSampleTable"),
                                      resourceManager.GetString("srAutoZero"),
                                      resourceManager.GetString("srReadMemoryAllocation"),
                                      resourceManager.GetString("srAllocateEventMemory"),
                                      resourceManager.GetString("srReadLoggingFunction"),
                                      resourceManager.GetString("srSetLoggingFunction"),
                                      resourceManager.GetString("srWriteHostInfo"),
                                      resourceManager.GetString("srReadHostInfo"),
                                      resourceManager.GetString("srSetBatteryLevels"),
                                      resourceManager.GetString("srReadNVR"),
                                      resourceManager.GetString("srReadCVR"),
                                      resourceManager.GetString("srReadData"),
                                      resourceManager.GetString("srSetEvent"),
                                      resourceManager.GetString("srReadEvent"),
                                      resourceManager.GetString("srLoggingFunctionTime"),
                                      resourceManager.GetString("srSetLookupTable"),
                                      resourceManager.GetString("srReadLookupTable"),
                                      resourceManager.GetString("srReadMemory"),
                                      resourceManager.GetString("srWriteMemory"),
                                      resourceManager.GetString("srWriteCVR"),
                                      resourceManager.GetString("srStartStopError"),
                                      //Modem errors
                                      resourceManager.GetString("srConnect"),
                                      resourceManager.GetString("srRdPhoneNum"),
                                      resourceManager.GetString("srSetPhoneNum"),
                                      resourceManager.GetString("srRdModemString"),
                                      resourceManager.GetString("srSetModemString"),
                                      resourceManager.GetString("srModemDisconnectNormal"),
                                      resourceManager.GetString("srNoDialtone"),
                                      resourceManager.GetString("srNoModem"),
                                      resourceManager.GetString("srNoAnswer"),
                                      resourceManager.GetString("srConnectionCancelled"),
                                      resourceManager.GetString("srOutofOrder"),
                                      resourceManager.GetString("srUnknownModemErr")
                                     } ;
      //Initialise Channels
      m_objChannel = new Channel[MAX_PRIMELOG_CHANNELS];
      m_objDigitalOutput = new DigitalOutput[(int)enDigOut.NUM_DIGOUTS];

      for(int intLoop = 0; intLoop < MAX_PRIMELOG_CHANNELS; intLoop++)
      {
        // Only the two channel numbers ANA1 and ANA2 are created as analogue channels. Every other
        // slot up to MAX_PRIMELOG_CHANNELS is created as digital.
        if(intLoop == (int)enChanNum.CHANNEL_ANA1 || intLoop == (int)enChanNum.CHANNEL_ANA2)
          m_objChannel[intLoop] = new Channel(enChanType.CHANTYPE_ANALOGUE,(enChanNum) intLoop);
        else
          m_objChannel[intLoop] = new Channel(enChanType.CHANTYPE_DIGITAL,(enChanNum) intLoop);
      }

      for (int intLoop = 0; intLoop < (int)enDigOut.NUM_DIGOUTS; intLoop++)
      {
        m_objDigitalOutput[intLoop] = new DigitalOutput() ;
      }

      //Initialise event log
      m_objEventLog = new EventLog();

      // There is one cyclic byte count per slave, which is why the array has two entries.
      m_ulNumCyclicBytesPerDay = new uint[2];

      m_enSynchronise = enSync.Sync_Always;

      for(int intLoop = 0; intLoop < 4; intLoop++)
        m_strPhoneNumbersToDial[intLoop] = new String('\0',48);

      // These are the default modem strings in the order they are stored: initialisation, dial
      // prefix, answer, escape and hang-up.
      m_strModemStrings[(int)enModemStringOffsets.Init] = "ATV0S0=1";
      m_strModemStrings[(int)enModemStringOffsets.Dial] = "ATDT" ;
      m_strModemStrings[(int)enModemStringOffsets.Answer] = "ATA" ;
      m_strModemStrings[(int)enModemStringOffsets.Offline] = "+++";
      m_strModemStrings[(int)enModemStringOffsets.HangUp] = "ATH";

      //Select default logger
      SetLoggerType(enLoggerType.PrimeLog_4);

    }
    #endregion

    #region GetLines
    /// <summary>
    /// Simply get the lines installed and their caps so they can be 
    /// assigned to ModemPort properties.
    /// </summary>
    public static Line[] GetLines()
    {
      // A Tapi instance is only created if none exists yet, so repeated calls reuse the one
      // already there.
      if(ModemPort.Tapi == null)
        ModemPort.Tapi = new Tapi();

      ModemPort.Initialise();

      // Device and address capabilities are filled in on each line before the lines are returned,
      // so callers see complete line data.
      foreach(Line objLine in ModemPort.Lines)
      {
        objLine.GetDeviceCaps();
        objLine.FillAddressCaps();
      }

      return ModemPort.Lines;
    }
    #endregion

    #region CheckSerialNumber
    /// <summary>
    ///  Read in PrimeLog parameters and ensure that the correct log file is updated rather than randomly
    ///  overwriting one of the others in the factory.
    ///
    ///  Returns true if the serial numbers are identical else returns false.
    /// </summary>
    /// <param name="originalSerial">The PrimeLog attached to the computer's serial number.</param>
    /// <returns>True for identical serials.</returns>
    public bool CheckSerialNumber(uint originalSerial)
    {
        bool blnReturn = false ;
        // The result stays false when Connect fails, so a connection failure cannot be told apart
        // from a serial number mismatch.
        if(Connect()) 
        {
            //Read in serial number, then check id numbers from log and from the Hardware
            if(ReadLogInfo(true) == enComms.COMMS_NO_ERR && originalSerial == SerialNumber)
                blnReturn = true;
        }

        return blnReturn ;
    }
    #endregion
    #region ReadBack
    public enComms ReadBack(bool a_blnCyclic,bool a_blnAutoDialOrAlarmInProgress, bool blnUpdateClock)
    {
      m_blnAutoDialOrAlarmInProgress = a_blnAutoDialOrAlarmInProgress;
      CmdDateTime objDateTimeCommand = new CmdDateTime();
      enComms enReturn = enComms.COMMS_NO_ERR;
      bool blnAbort = false;

      try
      {
        // A logger whose configuration has not been read yet gets a full ReadConfig instead, and
        // ReadBack returns that result without reading any data.
        if(!ConfigValid)
          return ReadConfig(false, a_blnAutoDialOrAlarmInProgress);
        if(m_enCommsSetting == enCommsSettings.Modem)
          if(ProgressBarUpdate != null)
          {
            ProgressBarUpdate(this, new ProgressBarUpdateEventArgs(enProgressType.PROGRESS_SETTEXT, resourceManager.GetString("srConnect")));
            ProgressBarUpdate(this, new ProgressBarUpdateEventArgs(enProgressType.PROGRESS_SETVALUE, "1"));
          }

        if(!Connect())
        {
          if(m_blnAbortClicked) //Aborting
          {
            enReturn = enComms.COMMS_ABORTED;
            blnAbort = true;
          }
          else //Error
          {
            enReturn = enComms.COMMS_CONNECT_ERR;
          }
          goto END;
        }

        ClearAllData();

        if(ProgressBarUpdate != null)
        {
          ProgressBarUpdate(this, new ProgressBarUpdateEventArgs(enProgressType.PROGRESS_SETTEXT, resourceManager.GetString("srReading")));
          ProgressBarUpdate(this, new ProgressBarUpdateEventArgs(enProgressType.PROGRESS_SETVALUE, "0"));
          ProgressBarUpdate(this, new ProgressBarUpdateEventArgs(enProgressType.PROGRESS_SETMAX, "20"));
        }

        if(!UpdateCommsProgress())
        {
          enReturn = enComms.COMMS_ABORTED;
          goto END;
        }
        //Fix the links between logging blocks.
        if(m_dblSoftwareVersion < 2.4 && a_blnCyclic) /// At some point in the logger's history the cyclic logging block sizes were bypassed.
          FixLogBlockLinks() ;

        enReturn = CheckBatteryStatus(false, LoggerBattery, true);
        if(enReturn != enComms.COMMS_NO_ERR)
          goto END;

        // Read the PC's local time
        // Read the logger's local time
        if(communication.Read(objDateTimeCommand) != RxTx.LoggerResponse.RESPONSE_OK)
        {
          enReturn = enComms.COMMS_SETTIME_ERR;
          goto END;
        }
        if(!UpdateCommsProgress())
        {
          enReturn = enComms.COMMS_ABORTED;
          goto END;
        }

        // The PC time is converted to logger format so that it can be compared directly with the
        // logger's own time.
        objDateTimeCommand.PC = m_objJulianConversion.GetCurTimeLoggerFormat(0);
        DialogResult mrSetClock = DialogResult.No;
        // The clock is only offered for reset when the PC and the logger differ by more than 60 in
        // either direction and the caller allowed it. Taking the max minus the min keeps the
        // difference positive without Math.Abs. For example, PC 1000 and logger 930 give 70, so a
        // reset is offered; PC 1000 and logger 1050 give 50, so it is not.
        if(Math.Max(objDateTimeCommand.PC,objDateTimeCommand.Logger) - Math.Min(objDateTimeCommand.PC,objDateTimeCommand.Logger) > 60 && blnUpdateClock)
        {
          // If difference is greater than one minute
          // Update the time to the PC's time
          if(m_blnAutoDialOrAlarmInProgress)
            mrSetClock = DialogResult.Yes;
          else
            mrSetClock = ModelessMessageBox.Show(resourceManager.GetString("srloggertimeoutbymorethan1minute"),resourceManager.GetString("srLoggerTime"),MessageBoxButtons.YesNo,MessageBoxIcon.Question,MessageBoxDefaultButton.Button1);
          if(mrSetClock == DialogResult.Yes)
          {
            // Logging block 1 is read before the time is written.
            cmdLogging.CVR = 1 ;

            communication.Read(cmdLogging) ;

            // The PC time is taken again just before the write, because the dialog may have stayed
            // open for a while since the first reading.
            objDateTimeCommand.PC = m_objJulianConversion.GetCurTimeLoggerFormat(0);
            if(communication.Set(objDateTimeCommand) != RxTx.LoggerResponse.RESPONSE_OK)
            {
              enReturn = enComms.COMMS_SETTIME_ERR;
              goto END;
            }

            if(!UpdateCommsProgress())
            {
              enReturn = enComms.COMMS_ABORTED;
              goto END;
            }
          }
        }

        // One slave is read when Channels is three or fewer, otherwise two. Each slave is selected
        // through CommandAdd.Slave before its commands are sent, so the event log, the memory
        // allocation and the new data all belong to the slave selected at that point. A slave
        // whose data read fails or is aborted ends the loop with its error.
        int max = Channels <= 3 ? 1 : 2 ;
        for(int loop = 0 ; loop < max && enReturn == enComms.COMMS_NO_ERR ; loop ++)
        {
          communication.CommandAdd.Slave = loop ;
          //This clears all the data from the event log
          EventLog.ClearAllData();
          //Read the event log
          ReadEventLog(loop);
          //Allocate event memory
          communication.Set(cmdMemAllocation);
          //Read new data for each logging block that is active on the logger
          enReturn = ReadbackNewData(loop,objDateTimeCommand, mrSetClock);
        }

        // Slave 0 is selected again after the loop so that later commands on this connection go to
        // the first slave.
        communication.CommandAdd.Slave = 0 ;
      }
      catch (SerialCommsException)
      {
        enReturn = enComms.COMMS_COMMS_ERR;
      }

      // Errors are shown for every result except success, abort and incompatibility. After a
      // serial comms exception, Disconnect is skipped. AllDataRead is raised on every path that
      // reaches this label, whether it succeeded or failed.
      END:
        if(enReturn != enComms.COMMS_NO_ERR && enReturn != enComms.COMMS_ABORTED && enReturn != enComms.COMMS_INCOMPAT_ERR)
          ShowError(enReturn);

        if(enReturn != enComms.COMMS_COMMS_ERR)
          Disconnect(blnAbort);

        if(this.AllDataRead != null)
          this.AllDataRead(this,new System.EventArgs()) ;

        return enReturn;
    }
    #endregion
    #region ReadConfig
    public enComms ReadConfig(bool a_blnDisconnect,bool a_blnAutoDialOrAlarmInProgress)
    {
      m_blnAutoDialOrAlarmInProgress = a_blnAutoDialOrAlarmInProgress;

      enComms enReturn = enComms.COMMS_NO_ERR;
      bool blnDisconnect = false;

      try
      {
        if(this.ProgressBarUpdate != null)
        {
          if(this.m_enCommsSetting == enCommsSettings.Modem)
            this.ProgressBarUpdate(this, new ProgressBarUpdateEventArgs(enProgressType.PROGRESS_SETTEXT, this.resourceManager.GetString("srConnect")));
          else
            this.ProgressBarUpdate(this, new ProgressBarUpdateEventArgs(enProgressType.PROGRESS_SETTEXT, this.resourceManager.GetString("srReadingConfig"))) ;

          this.ProgressBarUpdate(this, new ProgressBarUpdateEventArgs(enProgressType.PROGRESS_SETVALUE, "1")) ;
        }

        if(!this.Connect())
        {
          // A connect failure forces the disconnect flag on, but the END condition excludes
          // COMMS_CONNECT_ERR, so only the modem branch below disconnects.
          if(!a_blnDisconnect)
            a_blnDisconnect = true ;
          blnDisconnect = true;
          enReturn = enComms.COMMS_CONNECT_ERR;
          goto END ;
        }

        //This may not have any functionality because
        //it should have fired a while ago, when trying to Connect
        //The check still needs to happen though
        if(this.m_enCommsSetting == enCommsSettings.Modem && this.SendReceive != null)
          this.SendReceive(this, new ModemStatusEventArgs(this.SiteName, this.ThisPhoneNumber));

        enReturn = this.ReadLogInfo(true);
        if(enReturn != enComms.COMMS_NO_ERR)
          goto END ;

        int intLoop ;

        int intNumSlaves = this.Channels <= 3 ? 1 : 2 ;
        // The progress maximum is the number of progress steps per slave times the slave count.
        // For example, with 4 channels this gives 37 * 2 = 74.
        int intMaxSteps = (13 + 12 + 6 + 6) * intNumSlaves ;
        if(this.ProgressBarUpdate != null) 
        {
          if(this.m_enCommsSetting == enCommsSettings.Modem)
            this.ProgressBarUpdate(this, new ProgressBarUpdateEventArgs(enProgressType.PROGRESS_SETTEXT, this.resourceManager.GetString("srReadingConfig"))) ;

          this.ProgressBarUpdate(this, new ProgressBarUpdateEventArgs(enProgressType.PROGRESS_SETMAX, intMaxSteps.ToString())) ;
        }

        enReturn = this.ReadSiteInfo() ;
        if(enReturn != enComms.COMMS_NO_ERR) goto END ;

        enReturn = ReadPhoneNumbers() ;
        if(enReturn != enComms.COMMS_NO_ERR) goto END ;

        int max = Channels <= 3 ? 1 : 2 ;
        for (intLoop = 0 ; intLoop < max ; intLoop++)
        {
          this.communication.CommandAdd.Slave = intLoop ;
          // Each slave owns half of the channel array. Slave 0 starts at channel 0 and slave 1
          // starts at channel 6 / 2 = 3.
          enReturn = ReadSensorConfig(intLoop * this.MaxPrimeLogChannels/2);
          if(enReturn != enComms.COMMS_NO_ERR) goto END ;

          enReturn = this.ReadInternalValues(intLoop);
          // From this point on, a failure leaves the loop with break instead of goto. The code
          // after the loop, which adjusts channel availability, still runs before END.
          if(enReturn != enComms.COMMS_NO_ERR) break ;

          // This is where the logging function information is read.
          enReturn = ReadLoggingFuncs(intLoop);
          if(enReturn != enComms.COMMS_NO_ERR) break ;

          // Read out event logging table that corresponds with the logging functions above
          enReturn = ReadEvents(intLoop);
          if(enReturn != enComms.COMMS_NO_ERR) break ;
          // If Flow Logging functions via a flowmeter then it needs to be tidied up 
          for(int intLoop2 = 0 ; intLoop2 < 2 ; intLoop2++)
          {
            // Only the first two channels of each slave's block are checked for a flow total. For
            // slave 1 these are channels 3 and 4.
            Channel objChannel = this.LoggChannel[(intLoop * this.MaxPrimeLogChannels/2) + intLoop2];
            if((enReturn = ReadFlowTotal(objChannel)) != enComms.COMMS_NO_ERR)
              break;

          }

          if(enReturn != enComms.COMMS_NO_ERR)
            break ;
        }//EO : for each slave

        this.communication.CommandAdd.Slave = 0 ;

        // When channel 0 is a flow application whose sensor number does not map to a flow meter
        // type, channel 1 is marked unavailable. Channels 3 and 4 are handled the same way below
        // for the second slave.
        if(this.LoggChannel[(int)enChanNum.CHANNEL_DIG1A].ChannelAvailable && this.LoggChannel[(int)enChanNum.CHANNEL_DIG1A].DigSensor.ApplicationInt == CmdHostDigitalInfo.enDigApp.APP_FLOWMETER // if digital && of type flow
          && PLUtility.Instance.SensorNumberToMeterType(((FlowMeter)this.LoggChannel[(int)enChanNum.CHANNEL_DIG1A].DigSensor.Application).SensorNumber) != (int)enMeterType.FLOW)// 4 : depth, 1-3 flow
          this.LoggChannel[(int)enChanNum.CHANNEL_DIG1B].ChannelAvailable = false ;

        if(this.LoggChannel[(int)enChanNum.CHANNEL_DIG2A].ChannelAvailable
            && this.LoggChannel[(int)enChanNum.CHANNEL_DIG2A].DigSensor.ApplicationInt == CmdHostDigitalInfo.enDigApp.APP_FLOWMETER // if digital && of type flow
          && PLUtility.Instance.SensorNumberToMeterType(((FlowMeter)this.LoggChannel[(int)enChanNum.CHANNEL_DIG2A].DigSensor.Application).SensorNumber) != (int)enMeterType.FLOW)// 4 : depth, 1-3 flow
          this.LoggChannel[(int)enChanNum.CHANNEL_DIG2B].ChannelAvailable = false ;


      }
      catch (SerialCommsException)
      {
        enReturn = enComms.COMMS_COMMS_ERR;
      }

      // A disconnect happens when the caller asked for one and the connection had succeeded, or
      // whenever the log info read failed. Over a modem, every failure disconnects as well, so the
      // line is not left open.
      END:
      if ((a_blnDisconnect && enReturn != enComms.COMMS_CONNECT_ERR) ||(enReturn == enComms.COMMS_LOGINFO_ERR))
        Disconnect(blnDisconnect);

      if (enReturn != enComms.COMMS_NO_ERR &&  enReturn != enComms.COMMS_ABORTED)
        ShowError(enReturn);

      if (enReturn == enComms.COMMS_NO_ERR)
      {
        // The configuration is only marked valid on full success. A site without a name takes its
        // serial number as its name.
        ConfigValid = true;
        if(SiteName == "")
          SiteName = SerialNumber.ToString();
      }

      if(m_enCommsSetting == enCommsSettings.Modem && enReturn != enComms.COMMS_NO_ERR)
        Disconnect(blnDisconnect);

      return enReturn;

    }
    #endregion
    #region ReadSiteInfo
      /// <summary>
      /// Read's the site name, phone number and version from the host controller.
      /// </summary>
      /// <returns>Error code.</returns>
      private enComms ReadSiteInfo()
      {
        CmdHostSiteInfo objHostSiteInfo = new CmdHostSiteInfo();
        enComms enReturn = enComms.COMMS_NO_ERR;
        if(this.communication.Read(objHostSiteInfo) == RxTx.LoggerResponse.RESPONSE_OK)
        {
          // The site name goes through the SiteName setter, so NUL padding from the logger is
          // removed.
          this.SiteName = objHostSiteInfo.SiteName ;
          this.ThisPhoneNumber = objHostSiteInfo.PhoneNumber ;
          this.Version = objHostSiteInfo.Version;
          // The ProgrammedByPW flag decides which configuration layout is read, and NewConfig
          // records that choice for later use.
          if(objHostSiteInfo.ProgrammedByPW == false) // Programming flag bit.
          {
            enReturn = ReadOldConfig();
            NewConfig = false ;
          } 
          else
          {
            enReturn = ReadNewConfig();
            NewConfig = true;
          }
        }
        else
        {
          // Error Reading in Host Info - Invalid Log File !
          enReturn = enComms.COMMS_SITEINFO_ERR;
        }

        // A pending abort overrides the read result, even when the read itself succeeded.
        if(!UpdateCommsProgress())
          enReturn = enComms.COMMS_ABORTED;

        return enReturn;
      }//EOM
    #endregion
    #region SetSiteInfo
      private enComms SetSiteInfo() 
      {
        CmdHostSiteInfo objHostSiteInfo = new CmdHostSiteInfo();
        enComms enReturn = enComms.COMMS_NO_ERR;
        objHostSiteInfo.SiteName = SiteName ;
        objHostSiteInfo.PhoneNumber = ThisPhoneNumber ;
        // Version is narrowed to short for the command. Values outside the short range do not
        // survive this cast.
        objHostSiteInfo.Version = (short)Version ;
        if(this.communication.Set(objHostSiteInfo) != RxTx.LoggerResponse.RESPONSE_OK)
        {
          enReturn = enComms.COMMS_SITEINFO_ERR;
        }

        // A pending abort overrides the result of the write.
        if(!UpdateCommsProgress())
          enReturn = enComms.COMMS_ABORTED;

        return enReturn;
      }//EOM
    #endregion
    #region SetHostNotes
      private enComms SetHostNotes() 
      {
        CmdHostNotes objCommand = new CmdHostNotes();
        enComms enReturn = enComms.COMMS_NO_ERR;
        objCommand.Notes = Notes ;

        if(this.communication.Set(objCommand) != RxTx.LoggerResponse.RESPONSE_OK)
        {
          enReturn = enComms.COMMS_RDHOST_ERR;
        }

        // A pending abort overrides the result of the write.
        if(!UpdateCommsProgress())
          enReturn = enComms.COMMS_ABORTED;

        return enReturn;
      }//EOM
    #endregion
    #endregion
  }// EOC

}// EON
