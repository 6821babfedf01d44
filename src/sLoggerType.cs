using System.Resources;
using System.Reflection;

namespace DalleRex.PrimeLogControl
{
	/// <summary>
	/// Stores what type the logger is, depending on thenumber of input channels available etc.
	/// </summary>
	public class sLoggerType
	{
		#region Channel Configuration
		/// <summary>
		/// The low six bits of the input configuration byte each mark one input. Bits 0 to 2 form
		/// the first digital A, digital B and analogue group, and bits 3 to 5 form the second.
		/// </summary>
		private const int CHANNEL1_DIGA		= 0x0001;
		private const int CHANNEL1_DIGB		= 0x0002;
		private const int CHANNEL2_ANA		= 0x0004;
		private const int CHANNEL3_DIGA		= 0x0008;
		private const int CHANNEL3_DIGB		= 0x0010;
		private const int CHANNEL4_ANA		= 0x0020;
		#endregion
		#region Output Configuration
		/// <summary>
		/// Each of the low four bits of the output configuration byte marks one digital output.
		/// </summary>
		private const int DIGITAL_OUT1		= 0x0001;
		private const int DIGITAL_OUT2		= 0x0002;
		private const int DIGITAL_OUT3		= 0x0004;
		private const int DIGITAL_OUT4		= 0x0008;
		#endregion
		#region Member Variables
		/// <summary>
		/// A textual description to the logger type.
		/// </summary>
		private string	m_strLoggerDescription;
		/// <summary>
		/// A configurable byte describing what input channels are available.
		/// </summary>
		private byte	m_bytChannelConfig;
		/// <summary>
		/// A configurable byte describing what output channels are available.
		/// </summary>
		private byte	m_bytOutputConfig;
		/// <summary>
		/// A ushort code describing what type of logger.
		/// </summary>
		private ushort  m_usLoggerType;
		#endregion
		
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="a_strLoggerDescription">A textual description to the logger type.</param>
		/// <param name="a_bytChannelConfig">A configurable byte describing what input channels are available.</param>
		/// <param name="a_bytOutputConfig">A configurable byte describing what output channels are available.</param>
		/// <param name="a_usLoggerType">A ushort code describing what type of logger.</param>
		public sLoggerType(string a_strLoggerDescription, byte a_bytChannelConfig, byte a_bytOutputConfig, ushort a_usLoggerType)
		{
			m_strLoggerDescription = a_strLoggerDescription;
			m_bytChannelConfig = a_bytChannelConfig;
			m_bytOutputConfig = a_bytOutputConfig;
			m_usLoggerType = a_usLoggerType;
		}
		/// <summary>
		/// Gets or sets a textual description to the logger type.
		/// </summary>
		public string LoggerDescription
		{
			set
			{
				m_strLoggerDescription = value;
			}
			get {return m_strLoggerDescription;}
		}
		/// <summary>
		/// Gets or sets a configurable byte describing what input channels are available.
		/// </summary>
		public byte ChannelConfig
		{
			set
			{
				m_bytChannelConfig = value;
			}
			get {return m_bytChannelConfig;}
		}
		/// <summary>
		/// Gets or sets a configurable byte describing what output channels are available.
		/// </summary>
		public byte OutputConfig
		{
			set
			{
				m_bytOutputConfig = value;
			}
			get {return m_bytOutputConfig;}
		}
		/// <summary>
		/// Gets or sets a ushort code describing what type of logger.
		/// </summary>
		public ushort LoggerType
		{
			set
			{
				m_usLoggerType = value;
			}
			get {return m_usLoggerType;}
		}
		/// <summary>
		/// Gets an array of arrays representing the available
		/// logger and channel configurations supported in the program.
		/// </summary>
		public static sLoggerType[]  Types
		{
			get
			{
				ResourceManager resourceManager = new ResourceManager("PrimeLogControl.Language",Assembly.GetExecutingAssembly());
				// Every type code stays within the 0x017F mask that PLUtility applies to the
				// options word. Within each family the 0x010 and 0x100 bits distinguish the
				// variants, so codes must remain unique under that mask for lookups to be
				// unambiguous. A fresh array is built on each read.
				return(new sLoggerType[]{new sLoggerType(resourceManager.GetString("srPrimeLog1P"),	(CHANNEL2_ANA), 0,								0x101),
											 new sLoggerType(resourceManager.GetString("srPrimeLog1PM"),	(CHANNEL2_ANA), 0,								0x111),
											 new sLoggerType(resourceManager.GetString("srPrimeLog1A"),	(CHANNEL2_ANA), (DIGITAL_OUT1|DIGITAL_OUT2),	0x001),
											 new sLoggerType(resourceManager.GetString("srPrimeLog1F"),	(CHANNEL1_DIGA|CHANNEL1_DIGB), (DIGITAL_OUT1|DIGITAL_OUT2),	0x000),
											 new sLoggerType(resourceManager.GetString("srPrimeLog1FM"),	(CHANNEL1_DIGA|CHANNEL1_DIGB), (DIGITAL_OUT1|DIGITAL_OUT2),	0x010),
											 new sLoggerType(resourceManager.GetString("srPrimeLog2"),	(CHANNEL1_DIGA|CHANNEL1_DIGB|CHANNEL2_ANA), (DIGITAL_OUT1|DIGITAL_OUT2),  0x002),
											 new sLoggerType(resourceManager.GetString("srPrimeLog2MCM"),(CHANNEL1_DIGA|CHANNEL1_DIGB|CHANNEL2_ANA), (DIGITAL_OUT1|DIGITAL_OUT2),  0x012),
											 new sLoggerType(resourceManager.GetString("srPrimeLog2i"),	(CHANNEL1_DIGA|CHANNEL1_DIGB|CHANNEL2_ANA), (DIGITAL_OUT1|DIGITAL_OUT2),  0x0102),
											 new sLoggerType(resourceManager.GetString("srPrimeLog2iM"),	(CHANNEL1_DIGA|CHANNEL1_DIGB|CHANNEL2_ANA), (DIGITAL_OUT1|DIGITAL_OUT2),  0x0112),
											 new sLoggerType(resourceManager.GetString("srPrimeLog4"),	(CHANNEL1_DIGA|CHANNEL1_DIGB|CHANNEL2_ANA|CHANNEL3_DIGA|CHANNEL3_DIGB|CHANNEL4_ANA), (DIGITAL_OUT1|DIGITAL_OUT2|DIGITAL_OUT3|DIGITAL_OUT4),	0x003),
											 new sLoggerType(resourceManager.GetString("srPrimeLog4MCM"),(CHANNEL1_DIGA|CHANNEL1_DIGB|CHANNEL2_ANA|CHANNEL3_DIGA|CHANNEL3_DIGB|CHANNEL4_ANA), (DIGITAL_OUT1|DIGITAL_OUT2|DIGITAL_OUT3|DIGITAL_OUT4),	0x013),
											 new sLoggerType(resourceManager.GetString("srPrimeLog4i"),	(CHANNEL1_DIGA|CHANNEL1_DIGB|CHANNEL2_ANA|CHANNEL3_DIGA|CHANNEL3_DIGB|CHANNEL4_ANA), (DIGITAL_OUT1|DIGITAL_OUT2|DIGITAL_OUT3|DIGITAL_OUT4),	0x0103)});
			}
		}
	}
}
