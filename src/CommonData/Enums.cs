namespace DalleRex.CommonData
{
	/// <summary>
	/// Kind of an event log entry: the logger's event code (low three bits of byte 4) less one.
	/// </summary>
	public enum EventType
	{
		Event_System = 0,
		Event_ChangeOfState,
		Event_Threshold
	}

	/// <summary>
	/// State of a system event.
	/// </summary>
	public enum SystemEventState
	{
		State_ReadEnded = 0
	}

	/// <summary>
	/// State of a change-of-state (digital) event.
	/// </summary>
	public enum ChangeOfStateEventState
	{
	}

	/// <summary>
	/// State of a threshold event (byte 4 of the entry shifted right by 3); the codes follow the
	/// trigger bits of an event block, 0x01 high and 0x02 low.
	/// </summary>
	public enum ThresholdEventState
	{
		ThresholdEventState_High = 1,
		ThresholdEventState_Low = 2
	}

	/// <summary>
	/// Measurement type of a channel, carried as a byte in the host blocks; None is the "not
	/// chosen" start value.
	/// </summary>
	public enum LoggingFunctionEnum
	{
		None = 0,
		PressureType = 1,
		FlowRateType = 2,
		WaterDepthType = 3
	}

	/// <summary>
	/// Measurement type of a LoggingFunction; numbered as LoggingFunctionEnum.
	/// </summary>
	public enum LoggingFunctionType
	{
		None = 0,
		PressureType = 1,
		FlowRateType = 2,
		WaterDepthType = 3
	}

	/// <summary>
	/// Kind of readings in a series; 0 to 3 follow enLogFuncType (average, minimum, maximum, total).
	/// </summary>
	public enum ReadingsTypeEnum
	{
		Average = 0,
		Minimum,
		Maximum,
		Total,
		Instantaneous
	}

	/// <summary>
	/// Kind of readings of a LoggingFunction; numbered as ReadingsTypeEnum.
	/// </summary>
	public enum ReadingsType
	{
		Average = 0,
		Minimum,
		Maximum,
		Total,
		Instantaneous
	}

	/// <summary>
	/// Holder of the logged value size codes.
	/// </summary>
	public static class SaveRetrieveForm
	{
		/// <summary>
		/// Value size code of a logging function: 1, 2 or 4 bytes per value.
		/// </summary>
		public enum enSizes
		{
			SIZE_FLOW = 0,
			SIZE_CONCENTRATION = 1,
			SIZE_VOLUME = 2
		}
	}
}
