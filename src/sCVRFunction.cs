using System;
using System.Resources;
using System.Reflection;

namespace DalleRex.PrimeLogControl
{
	/// <summary>
	/// Logged function supported by the logger
	/// </summary>
	public class sCVRFunction
	{
		#region Commands
		public const int CVR_FLOW1_TOTAL	= 1;
		public const int CVR_FLOW1_CUR   = 2;
		public const int CVR_FLOW1_AVG   = 3;
		public const int CVR_FLOW1_MAX   = 4;
		public const int CVR_FLOW1_MIN   = 5;
		public const int CVR_FLOW2_TOTAL = 6;
		public const int CVR_FLOW2_CUR   = 7;
		public const int CVR_FLOW2_AVG   = 8;
		public const int CVR_FLOW2_MAX   = 9;
		public const int CVR_FLOW2_MIN   = 10;
		public const int CVR_ANALOG_CUR  = 11;
		public const int CVR_ANALOG_AVG  = 12;
		public const int CVR_ANALOG_MAX  = 13;
		public const int CVR_ANALOG_MIN  = 14;
		public const int CVR_DIG1_STATE  = 16;
		public const int CVR_DIG2_STATE  = 17;
		public const int CVR_LOGGER_BATT = 18;
		public const int CVR_MODEM_BATT  = 19;
		public const int CVR_AUX_BATT    = 20;
		public const int CVR_DAY_TIME    = 21;
		#endregion

		/// <summary>
		/// The CVR number of the logged function.
		/// </summary>
		private int				m_intCVR;
		/// <summary>
		/// The channel the logged function relates to.
		/// </summary>
		private enChanNum		m_enChannel;
		/// <summary>
		/// Textual description of the logged function.
		/// </summary>
		private string			m_strFuncDesc;
		/// <summary>
		/// The number of bytes in the logged function.
		/// </summary>
		private int				m_intSize;
		/// <summary>
		/// Stores the logged function type
		/// </summary>
		private enLogFuncType	m_enType;

		private eCVRNumber  m_eCVRNumber = eCVRNumber.cvr1;
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="a_intCVR">The CVR number of the logged function.</param>
		/// <param name="a_enChannel">The channel the logged function relates to.</param>
		/// <param name="a_strFuncDesc">Textual description of the logged function.</param>
		/// <param name="a_intSize">The number of bytes in the logged function.</param>
		/// <param name="a_enType">The logged function type</param>
		public sCVRFunction(int a_intCVR, enChanNum a_enChannel, string a_strFuncDesc, int a_intSize, enLogFuncType a_enType)
		{
			m_intCVR = a_intCVR;
			m_eCVRNumber = (eCVRNumber)a_intCVR;
			m_enChannel = a_enChannel;
			m_strFuncDesc = a_strFuncDesc;
			m_intSize = a_intSize;
			m_enType = a_enType;
		}
		/// <summary>
		/// Gets or sets the CVR number of the logged function.
		/// </summary>
		public int CVR
		{
			set
			{
				m_intCVR = value;
				// CVRNumber follows CVR, the integer cast straight to eCVRNumber, as in the
				// constructor.
				m_eCVRNumber = (eCVRNumber)m_intCVR;
			}
			get{return m_intCVR;}
		}
		/// <summary>
		/// Gets or sets The channel the logged function relates to.
		/// </summary>
		public enChanNum Channel
		{
			set{m_enChannel = value;}
			get{return m_enChannel;}
		}
		/// <summary>
		/// Gets or sets Textual description of the logged function.
		/// </summary>
		public string FunctionDescription
		{
			set{m_strFuncDesc = value;}
			get{return m_strFuncDesc;}
		}
		/// <summary>
		/// Gets or sets The number of bytes in the logged function.
		/// </summary>
		public int Size
		{
			set{m_intSize = value;}
			get{return m_intSize;}
		}
		/// <summary>
		/// Gets or sets The logged function type.
		/// </summary>
		public enLogFuncType Type
		{
			set{m_enType = value;}
			get{return m_enType;}
		}

		/// <summary>
		/// Gets or sets the CVR number of the logged function.
		/// </summary>
		public eCVRNumber CVRNumber
		{
			set
			{
				m_eCVRNumber = value;
			}
			get{return m_eCVRNumber;}
		}
		/// <summary>
		/// Gets the array of logging functions referred to for the different applications
		/// </summary>
		public static sCVRFunction[]  Functions
		{
			get
			{
				ResourceManager resourceManager = new ResourceManager("PrimeLogControl.Language",Assembly.GetExecutingAssembly());
				// A new array and ResourceManager are built on every read. The table order decides
				// which entry first-match lookups find. Dig1 and Dig2 state have size 0, and CVR
				// numbers 15 and 18 to 21 have no entry, so lookups on them return defaults.
				return (new sCVRFunction[] {new sCVRFunction(CVR_FLOW1_CUR		, enChanNum.CHANNEL_DIG1A, resourceManager.GetString("srDigACurrent"), 1, enLogFuncType.FUNC_CURRENT),
												new sCVRFunction(CVR_FLOW1_AVG		, enChanNum.CHANNEL_DIG1A, resourceManager.GetString("srDigAAverage"), 1, enLogFuncType.FUNC_AVERAGE),
												new sCVRFunction(CVR_FLOW1_MIN		, enChanNum.CHANNEL_DIG1A, resourceManager.GetString("srDigAMinimum"), 2, enLogFuncType.FUNC_MINIMUM),
												new sCVRFunction(CVR_FLOW1_MAX		, enChanNum.CHANNEL_DIG1A, resourceManager.GetString("srDigAMaximum"), 2, enLogFuncType.FUNC_MAXIMUM),
												new sCVRFunction(CVR_FLOW1_TOTAL	, enChanNum.CHANNEL_DIG1A, resourceManager.GetString("srDigATotal"), 2, enLogFuncType.FUNC_TOTAL),
												new sCVRFunction(CVR_FLOW2_CUR		, enChanNum.CHANNEL_DIG1B, resourceManager.GetString("srDigBCurrent"), 1, enLogFuncType.FUNC_CURRENT),
												new sCVRFunction(CVR_FLOW2_AVG		, enChanNum.CHANNEL_DIG1B, resourceManager.GetString("srDigBAverage"), 1, enLogFuncType.FUNC_AVERAGE),
												new sCVRFunction(CVR_FLOW2_MIN		, enChanNum.CHANNEL_DIG1B, resourceManager.GetString("srDigBMinimum"), 2, enLogFuncType.FUNC_MINIMUM),
												new sCVRFunction(CVR_FLOW2_MAX		, enChanNum.CHANNEL_DIG1B, resourceManager.GetString("srDigBMaximum"), 2, enLogFuncType.FUNC_MAXIMUM),
												new sCVRFunction(CVR_FLOW2_TOTAL	, enChanNum.CHANNEL_DIG1B, resourceManager.GetString("srDigBTotal"), 2, enLogFuncType.FUNC_TOTAL),
												new sCVRFunction(CVR_ANALOG_CUR		, enChanNum.CHANNEL_ANA1, resourceManager.GetString("srAnaCurrent"), 1, enLogFuncType.FUNC_CURRENT),
												new sCVRFunction(CVR_ANALOG_AVG		, enChanNum.CHANNEL_ANA1, resourceManager.GetString("srAnaAverage"), 1, enLogFuncType.FUNC_AVERAGE),
												new sCVRFunction(CVR_ANALOG_MIN		, enChanNum.CHANNEL_ANA1, resourceManager.GetString("srAnaMinimum"), 2, enLogFuncType.FUNC_MINIMUM),
												new sCVRFunction(CVR_ANALOG_MAX		, enChanNum.CHANNEL_ANA1, resourceManager.GetString("srAnaMaximum"), 2, enLogFuncType.FUNC_MAXIMUM),
												new sCVRFunction(CVR_DIG1_STATE		, enChanNum.CHANNEL_DIG1A, resourceManager.GetString("srDigAState"), 0, enLogFuncType.FUNC_STATE),
												new sCVRFunction(CVR_DIG2_STATE		, enChanNum.CHANNEL_DIG1B, resourceManager.GetString("srDigBState"), 0, enLogFuncType.FUNC_STATE)});
			}
		}
	}
}
