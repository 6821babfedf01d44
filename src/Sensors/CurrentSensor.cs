using System;
using System.Windows.Forms;

using DalleRex.PrimeLogComms;

namespace DalleRex.PrimeLogControl.Sensors
{
    /// <summary>
    ///The current sensor has the following 
    ///Full is the currents range, usually 4->20 mA, 
    /// also has 400/100 offset for 4-20 mA loops
    /// </summary>
    public class CurrentSensor:AnalogueSensorType
    {
        #region Constructors
        public CurrentSensor()
            : base(enAnaSensType.SENSTYPE_CURRENT)
        {
            Range = 100;
            Offset = 0;
        }

        /// <summary>
        /// Constructor for current sensors. 
        /// </summary>
        /// <param name="a_fltRange"></param>
        /// <param name="a_fltOffset">Offset for sensor, 400 if used </param>
        /// <param name="a_fltAmpGain">Gains for external amp, 100 or 200 if used.</param>
        public CurrentSensor(float a_fltRange, float a_fltOffset, float a_fltAmpGain)
            : base(enAnaSensType.SENSTYPE_CURRENT)
        {
            Range = a_fltRange;
            Offset = a_fltOffset;
            AmpGain = a_fltAmpGain;
        }
        public CurrentSensor(float a_fltRange, float a_fltFullScale, float a_fltOffset,
                            UInt32 a_uiCurrGain, UInt32 a_uiCurrImp, UInt32 a_uiCurrOffset)
            : base(enAnaSensType.SENSTYPE_CURRENT)
        {
            Range = a_fltRange;
            Offset = a_fltOffset;
            m_fltFullScale = a_fltFullScale;
            m_uiCurrGain = a_uiCurrGain;
            m_uiCurrImp = a_uiCurrImp;
            m_uiCurrOffset = a_uiCurrOffset;
        }
        #endregion Constructors

        #region Properties
        private float m_fltMinScale;
        /// <summary>
        /// The mimimum value of the current loop, part of calculations.
        /// </summary>
        public float MinScale
            {
            get
                {
                return m_fltMinScale;
                }
            set
                {
                m_fltMinScale = value;
                }
            }
        private float m_fltFullScale = 100;
        /// <summary>
        /// The maximum value of the current loop , part for calculations.
        /// </summary>
        public float FullScale
            {
            get
                {
                return m_fltFullScale;
                }
            set
                {
                m_fltFullScale = value;
                }
            }

        private UInt32 m_uiCurrGain = 16;
        /// <summary>
        /// The gain that is internal to the logger.
        /// </summary>
        public UInt32 CurrentGain
            {
            get
                {
                return m_uiCurrGain;
                }
            set
                {
                m_uiCurrGain = value;
                }
            }

        private UInt32 m_uiCurrImp = 1;
        /// <summary>
        /// The current impedance internal to the logger. NOT USED!
        /// </summary>
        public UInt32 CurrentImpendence
            {
            get
                {
                return m_uiCurrImp;
                }
            set
                {
                m_uiCurrImp = value;
                }
            }

        private UInt32 m_uiCurrOffset;
        /// <summary>
        /// The current offset, internal to the logger.
        /// </summary>
        public UInt32 CurrentOffset
            {
            get
                {
                return m_uiCurrOffset;
                }
            set
                {
                m_uiCurrOffset = value;
                }
            }
        #endregion Properties

        #region Public Methods
        /// <summary>
        /// Checks the low 16 bits for the logger's marker codes before converting. Any other value
        /// is scaled from raw counts to mA and then onto MinScale..FullScale.
        /// </summary>
        public override double CalPressureValue(UInt32 a_uiValue, bool a_bolUseOffset, bool a_bolGrndLevel)
        {
            double dblCurr;
            double dblOffset;
            double dblRetVal;
            UInt32 uiLowWord = a_uiValue & 0x0000FFFF;
            // 0x8282 (33410)
            if (uiLowWord == 0x8282)
            { // value of 'undefined' Return Nullstr
                return Logger.FLOAT_NO_VALUE;
            }
            // 0x8181 (33153)
            if (uiLowWord == 0x8181)
                {	// value of 0x8181 is 'under range'
				return Logger.FLOAT_UNDER_RANGE;
				}
            // 0x7F7F (32639)
            if (uiLowWord == 0x7F7F)
				{	// value of 0x7F7F is 'over range'
				return Logger.FLOAT_OVER_RANGE;
				}
            // The internal offset and gain are in sixteenths, and the gain is scaled to 20 mA.
            // With the default gain 16 and offset 0, raw 10 gives 10/1*20 = 200.
            dblCurr = (base.ConvertValue(a_uiValue) - m_uiCurrOffset / 16.0) / (m_uiCurrGain / 16.0) * 20.0;
            // Offset is in hundredths, so 400 gives 4 and the conversion maps 4..Range onto
            // MinScale..FullScale. If Range equals Offset/100, the division is by zero.
            dblOffset = Offset / 100; // Ex 4, 2 , or 0. Offset is 400 for 4-20mA loops
            dblRetVal = ((dblCurr - dblOffset) * (FullScale - MinScale) / (Range - dblOffset)) + MinScale;
            
            return dblRetVal;
        }
        /// <summary>
        /// The exact reverse of CalPressureValue. The sentinel codes are not produced, and the
        /// result is rounded to the nearest int.
        /// </summary>
        public override int UnCalPressureValue(double a_dblValue, bool a_bolUseOffset, bool a_bolGrndLevel)
        {
            double dblTop;
            double dblCurr;
            dblTop = a_dblValue - MinScale;
            double dblOffset = (Offset/100);
            dblCurr = (((dblTop * (Range - dblOffset))
                         / (FullScale - MinScale) + dblOffset) / 20)
                          * (m_uiCurrGain / 16.0) + (m_uiCurrOffset / 16.0);
            return Convert.ToInt32(dblCurr);
        }
        #endregion Public Methods

    }
}
