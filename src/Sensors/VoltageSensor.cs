/*
 * Converts raw analogue readings from a voltage sensor into scaled values and back.
 * CalPressureValue maps three reserved 16-bit patterns to Logger's special float values. Otherwise
 * it turns the ConvertValue result into volts using the gain, volt offset, impedance and
 * percentage offset, then scales it between MinScale and FullScale. UnCalPressureValue inverts
 * those steps in reverse order and rounds to an int.
 */
using System;
namespace DalleRex.PrimeLogControl.Sensors
{
	public class VoltageSensor : AnalogueSensorType
	{
		#region Variables
		private float m_fltMinScale;
		private float m_fltFullScale = 100.0f;

		/// <summary>
		/// Gain and volt offset are used divided by 16, so the default gain of 16 acts as a factor
		/// of 1 and the default volt offset of 0 subtracts nothing.
		/// </summary>
		private uint m_uiVoltGain = 16;
		private uint m_uiVoltImp  =  1;
		private uint m_uiVoltOffset;
		#endregion
		#region Public Properties
		public float MinScale
		{
			get{return m_fltMinScale;}
			set{m_fltMinScale=value;}
		}
		public float FullScale
		{
			get{return m_fltFullScale;}
			set{m_fltFullScale=value;}
		}
		public uint VoltGain
		{
			get{return m_uiVoltGain;}
			set{m_uiVoltGain=value;}
		}
		public uint VoltImpendance
		{
			get{return m_uiVoltImp;}
			set{m_uiVoltImp=value;}
		}
		public uint VoltOffset
		{
			get{return m_uiVoltOffset;}
			set{m_uiVoltOffset=value;}
		}
		#endregion

		#region Construction
		public VoltageSensor():base(enAnaSensType.SENSTYPE_VOLTAGE)
		{
			Range  = 100;
			Offset = 0;
		}
		public VoltageSensor(float a_fltRange, float a_fltOffset, float a_fltAmpGain):base(enAnaSensType.SENSTYPE_VOLTAGE)
		{
			Range = a_fltRange;
			Offset = a_fltOffset;
			AmpGain = a_fltAmpGain;
		}
		/// <summary>
		/// This overload leaves AmpGain and MinScale as they were.
		/// </summary>
		public VoltageSensor(float a_fltRange, float a_fltFullScale, float a_fltOffset, 
							uint a_uiVoltGain, uint a_uiVoltImp, uint a_uiVoltOffset):base(enAnaSensType.SENSTYPE_VOLTAGE)
		{
			Range 			= a_fltRange;
			m_fltFullScale 	= a_fltFullScale;
			Offset 			= a_fltOffset;

			m_uiVoltGain	= a_uiVoltGain;
			m_uiVoltImp		= a_uiVoltImp;
			m_uiVoltOffset	= a_uiVoltOffset;
			
		}

		#endregion

		#region Member Functions
		public override double CalPressureValue(uint a_uiValue, bool a_bolUseOffset, bool a_bolGrndLevel)
		{
			double dblVoltage;

			// deal with special values first
			if((a_uiValue & 0xFFFF) == 0x8262)		// FFF8 on 32 bit version
				return Logger.FLOAT_NO_VALUE;

			if((a_uiValue & 0xFFFF) == 0x8161)		// FFF7 on 32 bit version
				return Logger.FLOAT_UNDER_RANGE;
      
			if((a_uiValue & 0xFFFF) == 0x7F7F)		// FFF9 on 32 bit version
				return Logger.FLOAT_OVER_RANGE;
			
			// first of all convert to volts
			dblVoltage  = ConvertValue(a_uiValue);
			// With defaults (gain 16, volt offset 0, Offset 0, MinScale 0, FullScale 100) and
			// Range 1, a ConvertValue result of 0.25 becomes 0.5 here. The impedance step skips
			// it, the re-base makes it 50, and case 10 divides it by 2, giving 25.
			dblVoltage *= 2;	// 1 / (4096 / 2)
			dblVoltage /= (m_uiVoltGain / 16.0);

			// adjust for volt offset
			dblVoltage -= ((m_uiVoltOffset / 16.0) * (2.0 / (m_uiVoltGain/16.0)));

			// adjust for current offset, if range is 1V no adjustment
			if(Range != 1.0f)
				dblVoltage *= (1 + ((Range * 1000.0) / m_uiVoltImp));

			// offset as a percentage
			double dblOffset = Offset / 100.0f;

			// deal with voltage offset
			dblVoltage -= dblOffset;

			// re-base it so lowest is 0
			dblVoltage *= (FullScale - MinScale);

			// scale it up to correct range (0-10/2/5 V)
			switch((int)(Range * 10.0))
			{
				// Range times 10 is truncated, so Range 1 selects case 10; any other value,
				// including the default 100, falls through unscaled, and a zero divisor skips the
				// division.
				case 10:	if((2 - dblOffset) != 0) dblVoltage /= (2 - dblOffset);	break;
				case  698:	if((5 - dblOffset) != 0) dblVoltage /= (5 - dblOffset);	break;
				case 1870:	if((10 - dblOffset) != 0) dblVoltage /= (10 - dblOffset);	break;
			}
 
			// offset to full scale
			dblVoltage += MinScale;

			return dblVoltage;
		}
		public override int UnCalPressureValue(double a_dblValue, bool a_bolUseOffset, bool a_bolGrndLevel)
		{
			double dblVoltage = (a_dblValue) - MinScale;

			// offset as a percentage
			double dblOffset = Offset / 100.0f;

			switch((int)(Range * 10.0))
			{
				case 10:	if((2 - dblOffset) != 0) dblVoltage *= (2 - dblOffset);	break;
				case  698:	if((5 - dblOffset) != 0) dblVoltage *= (5 - dblOffset);	break;
				case 1870:	if((10 - dblOffset) != 0) dblVoltage *= (10 - dblOffset);	break;
			}

			dblVoltage /= (FullScale - MinScale);

			dblVoltage += dblOffset;

			if(Range != 1)
				dblVoltage /= (1 + ((Range * 1000.0) / m_uiVoltImp));
				
			dblVoltage += ((m_uiVoltOffset / 16.0) * (2.0 / (m_uiVoltGain/16.0)));
			
			dblVoltage *= (m_uiVoltGain/16.0);
			dblVoltage /= 2;

			// Convert.ToInt32 rounds to the nearest integer, ties to even, and throws
			// OverflowException outside the int range.
			return System.Convert.ToInt32(dblVoltage);
		}
	#endregion

	}
}
