using System;
using System.Resources;

namespace DalleRex.PrimeLogControl
{
	#region Enumerated Data Types
	/// <summary>
	/// cvr15 is absent; cvr16 is set to 16 on its own so the numbers after it stay aligned with
	/// their names.
	/// </summary>
	public enum eCVRNumber
	{
		cvr1 = 1, cvr2 = 2, cvr3, cvr4, cvr5
		, cvr6, cvr7, cvr8, cvr9, cvr10
		, cvr11, cvr12, cvr13, cvr14
		, cvr16 = 16, cvr17, cvr18, cvr19, cvr20, cvr21
	}

	public enum enModemStringOffsets
	{
		Init		= 0,
		Dial		= 1,
		Answer		= 2,
		Offline		= 3,
		HangUp		= 4
	}

	/// <summary>
	/// Enumerated datatype of the possible analogue sensors.
	/// </summary>
	public enum enAnaSens
	{
		// depth
		DEPTH_75MBAR = 0, DEPTH_150MBAR, DEPTH_350MBAR, DEPTH_700MBAR, DEPTH_1BAR,

		// pressure
		PRES_1POINT5BAR, PRES_2BAR, PRES_3BAR, PRES_3POINT5BAR
		, PRES_5BAR   , PRES_7BAR , PRES_10BAR, PRES_15BAR 
		, PRES_16BAR  , PRES_20BAR, PRES_25BAR, PRES_30BAR
		, PRES_35BAR  , PRES_60BAR,

		// voltage
		VOLTAGE_2V, VOLTAGE_5V, VOLTAGE_10V,
		// current
		CURRENT_10MA, CURRENT_20MA,

		// ProBat sensors
		PRIMECENSE_CHLR1	// Chlorine sensor type 1
		, PRIMECENSE_CHLR2	// Chlorine sensor type 2 - Only ProBat supports this at present

	};

	/// <summary>
	/// Enumerated datatype of the analogue sensor types.
	/// </summary>
	public enum enAnaSensType
	{
		SENSTYPE_TRANSDUCER=1,
		SENSTYPE_VOLTAGE,
		SENSTYPE_CURRENT,
		SENSTYPE_NONE
	};

	/// <summary>
	/// Enumerated datatype of the logger events.
	/// </summary>
	public enum enEventNum
	{
		EVENT_INTERNAL=0,
		EVENT_OUTPUT1,
		EVENT_OUTPUT2,
		/// <summary>
		/// NUM_EVENTS counts the members before it and so must stay last.
		/// </summary>
		NUM_EVENTS
	};

	/// <summary>
	/// Enumerated datatype of a threshold parameters type.
	/// </summary>
	public enum enEventType
	{
		EVENT_NOTSET=0,
		EVENT_GTTHRES,
		EVENT_LTTHRES,
		EVENT_OUTTHRES,
		EVENT_INTHRES,
		EVENT_VOLACTIVE,
		EVENT_DIGLOW,
		EVENT_DIGHIGH,
		EVENT_DIGBOTH
	};

	/// <summary>
	/// Enumerated datatype of a logger functions log types.
	/// </summary>
	public enum enLogFuncType
	{
		FUNC_AVERAGE=0,
		FUNC_MINIMUM,
		FUNC_MAXIMUM,
		FUNC_TOTAL,
		FUNC_CURRENT,
		FUNC_STATE,
		FUNC_NOTSET,
		FUNC_TEMP
	};
	
	/// <summary>
	/// Enumerated Type
	/// </summary>
	public enum enLogFuncMode
	{
		LOG_NOTHING=0,
		LOG_STARTSTOP,
		LOG_STOPWHENFULL,
		LOG_CYCLIC,
		LOG_MODE_DAYLIGHT_SAVE = 4,
		LOG_MODE_MASK = 7,
		LOG_MODE_QUICK_START = 0x08,
		LOG_MODE_DATA_SIZE_MASK = 0xE0
	};

	/// <summary>
	/// Enumerated Type
	/// </summary>
	public enum enChanNum
	{
		CHANNEL_DIG1A=0,
		CHANNEL_DIG1B,
		CHANNEL_ANA1,
		CHANNEL_DIG2A,
		CHANNEL_DIG2B,
		CHANNEL_ANA2,
		/// <summary>
		/// NUM_CHANNELS counts the members above it; a new channel must go before it.
		/// </summary>
		NUM_CHANNELS
	};

	/// <summary>
	/// The type of a logger channel: digital or analogue.
	/// </summary>
	public enum enChanType
	{
		CHANTYPE_DIGITAL,
		CHANTYPE_ANALOGUE,
		NUM_CHANTYPES
	};

	/// <summary>
	/// MaxLoggerTypes counts the types above it and so must stay last.
	/// </summary>
	public enum enLoggerType
	{
		PrimeLog_1P,	// Pressure, 1 SDI,and 1 Analogue
		PrimeLog_1PM,	// Pressure, 1 SDI and 1 Modem
		PrimeLog_1A,	// Analogue, 2 SDIs and 1 Analogue
		PrimeLog_1F,	// Flow, 2 SDIs and 1 Analogue
		PrimeLog_1FM,	// Flow, 2 SDIs and 1 Modem
		PrimeLog_2,		// Basic Logger
		PrimeLog_2MCM,	// Mini CounterMaster
		PrimeLog_2I,	// TH20 - Basic Logger and Modem interface, no modem included
		PrimeLog_2IM,	// TH40 - Basic Logger and Internal 33.6k modem
		PrimeLog_4,		// Basic Data Logger Quad Channel
		PrimeLog_4MCM,	// CounterMaster Quad Channel
		PrimeLog_4I,    // Internal Modem Quad
		MaxLoggerTypes
	};

	public enum enOutputMode
	{
		OUTPUTMODE_AUTOMATIC,
		OUTPUTMODE_SELECTABLE
	};

	public enum enOutputSelect
	{
		OUTPUT_LOG,					// Digital Logging function, same as automatic
		OUTPUT_EVENT1,				// Event 1
		OUTPUT_EVENT2,				// Event 2
		OUTPUT_SOFTWARE,			// Software, i.e. BLC not running
		OUTPUT_CONNECTED,			// Modem connected
		OUTPUT_DIAL,				// Dial Now
		OUTPUT_ANS,					// Answer phone
		OUTPUT_SLAVEPURGE			// Slave purge
	};

	public enum enDigOut
	{
		DIG_OUTPUT1,
		DIG_OUTPUT2,
		DIG_OUTPUT3,
		DIG_OUTPUT4,
		/// <summary>
		/// NUM_DIGOUTS counts the outputs above it and must stay last.
		/// </summary>
		NUM_DIGOUTS
	};

	public enum enSens
	{
		SENS_TRANSDUCER=1,
		SENS_VOLTAGE,
		SENS_CURRENT,
		SENS_PRESSURE,
		SENS_PRESSURE_LINE
	};

	/// <summary>
	/// Enumerated Type
	/// PRESSURE - Shows a Pressure type which is now BAR
	/// DEPTH    - Shows a Depth type
	/// FLOW     - Only shown on Flow Applications, a volume/time type.
	/// VOLUME   - Only shown on Flow Applications, a volume type.
	/// </summary>
	public enum enAnaApp
	{
		APP_PRESSURE,
		APP_DEPTH,
		APP_RECTWEIR,
		APP_CONSTRECTWEIR,
		APP_VNOTCHWEIR,
		APP_VENTURI,
		APP_POLYNOMIAL,
		APP_FLOW,
		APP_TEMPERATURE,
		APP_CHLORINE,
		APP_COLOUR,
		APP_TURBIDITY,
		APP_VOLUME,
		APP_REDOX,		//new water quality app
		APP_PH,
		APP_DISSOLVED_OXYGEN,
		APP_CONDUCTIVITY,
		APP_NOTSET
	}

	/// <summary>
	/// Flow meter type, the meter configuration byte shifted right by 3.
	/// </summary>
	public enum enMeterType
	{
		FLOW = 1
	}

	public enum enSync
	{
		Sync_Never=0,
		Sync_Always,
		Sync_MoreThan
	}

	/// <summary>
	/// Enumeration of the LogZ messages we may receive during the start sequence.
	/// </summary>
	public enum enComms
	{
		COMMS_NO_ERR				= 0,	// If error code is 0 it applies to the actual comms command
		COMMS_ABORTED				= 1,
		COMMS_COMMS_ERR				= 2,
		COMMS_LOGINFO_ERR			= 3,
		COMMS_SITEINFO_ERR			= 4,
		COMMS_LOWBATTERY			= 5,
		COMMS_DIGINFO_ERR			= 6,
		COMMS_ANAINFO_ERR			= 7,
		COMMS_INCOMPAT_ERR			= 8,
		COMMS_CLRMEM_ERR			= 9,
		COMMS_SETTIME_ERR			= 10,
		COMMS_RDPRESK0_ERR			= 11,
		COMMS_RDPCAL_ERR			= 12,
		COMMS_RDNONLIN_ERR			= 13,
		COMMS_RDTRANS_ERR			= 14,
		COMMS_RDVOLTGAIN_ERR		= 15,
		COMMS_RDVOLTIMP_ERR			= 16,
		COMMS_RDVOLTOFFSET_ERR		= 17,
		COMMS_RDCURRGAIN_ERR		= 18,
		COMMS_RDCURRIMP_ERR			= 19,
		COMMS_RDCURROFFSET_ERR		= 20,
		COMMS_RDSENS_ERR			= 21,
		COMMS_SETSENS_ERR			= 22,
		COMMS_SETSAMP_ERR			= 23,
		COMMS_AUTOZERO_ERR			= 24,
		COMMS_RDMEMALLOC_ERR		= 25,
		COMMS_ALLOCEVENT_ERR		= 26,
		COMMS_RDLOGFUNC_ERR			= 27,
		COMMS_SETLOGFUNC_ERR		= 28,
		COMMS_WRITEHOST_ERR			= 29,
		COMMS_RDHOST_ERR			= 30,
		COMMS_SETBATT_ERR			= 31,
		COMMS_RDNVR_ERR				= 32,
		COMMS_RDCVR_ERR				= 33,
		COMMS_RDDATA_ERR			= 34,
		COMMS_SETEVENT_ERR			= 35,
		COMMS_RDEVENT_ERR			= 36,
		COMMS_LOGFUNC_TIME_ERR		= 37,
		COMMS_SETLOOKUP_ERR			= 38,
		COMMS_RDLOOKUP_ERR			= 39,
		COMMS_RDRAM_ERR				= 40,
		COMMS_WRRAM_ERR				= 41,
		COMMS_WRCVR_ERR				= 42,
		COMMS_STARTSTOP_ERR			= 43,
		COMMS_CONNECT_ERR			= 44,	// The comms never connected.
		COMMS_RDPHONENUM_ERR		= 45,
		COMMS_SETPHONENUM_ERR		= 46,
		COMMS_RDMODEMSTRING_ERR		= 47,
		COMMS_SETMODEMSTRING_ERR	= 48,
		/// <summary>
		/// From 49 onward the codes report how the modem connection ended, not a failed command.
		/// </summary>
		MODEM_DISCONNECT_NORMAL		= 49,
		MODEM_NODIALTONE			= 50,
		MODEM_NOMODEM				= 51,
		MODEM_NOANSWER				= 52,
		MODEM_CONNECT_CANCELLED		= 53,
		MODEM_CONNECT_OUTOFORDER	= 54,
		MODEM_CONNECT_UNKNOWN_ERR	= 55
	}

	public enum enProgressType
	{
		PROGRESS_SETTEXT,
		PROGRESS_SETVALUE,
		PROGRESS_SETMAX,
		PROGRESS_PERFORMSTEP
	}
	/// <summary>
	/// Public Enumerated type that describes the supplied dial type to the Prime Log Control.
	/// </summary>
	public enum enDialType
	{
		Manual,
		Automatic,
		AutoAnswer
	}
	#endregion
}; // end of namespace DalleRex.PrimeLogControl
