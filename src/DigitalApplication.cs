using System;

namespace DalleRex.PrimeLogControl
{
	/// <summary>
	/// Base of the digital (pulse and contact) applications. Holds the logger's linear scaling of a
	/// digital input, value = raw * m1 / 3200 + c1: m1 is a factor in 1/3200ths, 3200 being the
	/// unit factor of the general contact closure meter (sFlowMeter.Meters).
	/// </summary>
	public class DigitalApplication
	{
		/// <summary>The m1 factor as a fixed-point value.</summary>
		protected const double M1_UNIT = 3200.0;

		/// <summary>Scaling factor in 1/3200ths, as the logger's sensor configuration holds it.</summary>
		public ushort m_usM1 = 3200;
		/// <summary>Scaling offset, as the logger's sensor configuration holds it.</summary>
		public ushort m_usC1;

		/// <summary>
		/// Scales a raw register value (a_enCVR is the register it came from).
		/// </summary>
		public virtual double CalDigitalValue(uint a_uiValue, eCVRNumber a_enCVR)
		{
			return (a_uiValue * (m_usM1 / M1_UNIT)) + m_usC1;
		}

		/// <summary>
		/// The raw register value of a scaled value, rounded (reverse of CalDigitalValue).
		/// </summary>
		public virtual int UnCalDigitalValue(double a_dblValue, eCVRNumber a_enCVR)
		{
			return Convert.ToInt32((a_dblValue - m_usC1) * M1_UNIT / m_usM1);
		}
	}

	/// <summary>
	/// Pulse flow meter: scaled pulses times FCAL litres per pulse.
	/// </summary>
	public class FlowMeter : DigitalApplication
	{
		private float m_fltFCAL = 1.0f;
		private uint m_uiSamplePeriod;
		private bool m_blnLowFlows;
		private int m_intSensorNumber;
		private double m_dblFlowTotalIndex;

		/// <summary>Litres per pulse.</summary>
		public float FCAL
		{
			get { return m_fltFCAL; }
			set { m_fltFCAL = value; }
		}
		/// <summary>Sample period of the meter input.</summary>
		public uint SamplePeriod
		{
			get { return m_uiSamplePeriod; }
			set { m_uiSamplePeriod = value; }
		}
		/// <summary>Low flow measurement on.</summary>
		public bool LowFlows
		{
			get { return m_blnLowFlows; }
			set { m_blnLowFlows = value; }
		}
		/// <summary>Meter number in sFlowMeter.Meters.</summary>
		public int SensorNumber
		{
			get { return m_intSensorNumber; }
			set { m_intSensorNumber = value; }
		}
		/// <summary>The meter's running total as last read from the logger.</summary>
		public double FlowTotalIndex
		{
			get { return m_dblFlowTotalIndex; }
			set { m_dblFlowTotalIndex = value; }
		}

		/// <summary>Scaled pulses times FCAL.</summary>
		public override double CalDigitalValue(uint a_uiValue, eCVRNumber a_enCVR)
		{
			return base.CalDigitalValue(a_uiValue, a_enCVR) * m_fltFCAL;
		}

		/// <summary>Reverse of CalDigitalValue.</summary>
		public override int UnCalDigitalValue(double a_dblValue, eCVRNumber a_enCVR)
		{
			return base.UnCalDigitalValue(a_dblValue / m_fltFCAL, a_enCVR);
		}
	}

	/// <summary>
	/// Tipping bucket rain gauge: scaled tips times the rain height per tip.
	/// </summary>
	public class RainGauge : DigitalApplication
	{
		private float m_fltHeightPerTip = 1.0f;

		/// <summary>Rain height per tip of the bucket.</summary>
		public float HeightPerTip
		{
			get { return m_fltHeightPerTip; }
			set { m_fltHeightPerTip = value; }
		}

		/// <summary>Scaled tips times HeightPerTip.</summary>
		public override double CalDigitalValue(uint a_uiValue, eCVRNumber a_enCVR)
		{
			return base.CalDigitalValue(a_uiValue, a_enCVR) * m_fltHeightPerTip;
		}

		/// <summary>Reverse of CalDigitalValue.</summary>
		public override int UnCalDigitalValue(double a_dblValue, eCVRNumber a_enCVR)
		{
			return base.UnCalDigitalValue(a_dblValue / m_fltHeightPerTip, a_enCVR);
		}
	}

	/// <summary>
	/// Pump run contact.
	/// </summary>
	public class Pump : DigitalApplication
	{
		private bool m_blnActiveHigh;
		private float m_fltFlowRate;

		/// <summary>True when a high input means running.</summary>
		public bool ActiveHigh
		{
			get { return m_blnActiveHigh; }
			set { m_blnActiveHigh = value; }
		}
		/// <summary>Flow of the running pump, litres per second.</summary>
		public float FlowRate
		{
			get { return m_fltFlowRate; }
			set { m_fltFlowRate = value; }
		}
	}

	/// <summary>
	/// Overflow (storm tank) contact.
	/// </summary>
	public class OverflowSensor : DigitalApplication
	{
		private bool m_blnActiveHigh;

		/// <summary>True when a high input means overflowing.</summary>
		public bool ActiveHigh
		{
			get { return m_blnActiveHigh; }
			set { m_blnActiveHigh = value; }
		}
	}
}
