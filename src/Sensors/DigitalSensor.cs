/*
 * Models one digital input as a config byte, an application enum and a matching application
 * object. SetApplication keeps the enum, the object and the config byte in step. The calibration
 * methods pass values straight to whichever application object is current, so the application has
 * to be chosen before values are converted. SensorNumber only has meaning while that object is a
 * FlowMeter.
 */
using System;

using DalleRex.PrimeLogComms;

namespace DalleRex.PrimeLogControl.Sensors
{

    public class DigitalSensor
        {
        #region Member Vars
        private int m_intSensorType;
        private Byte m_bytSensorConfig;
        /// <summary>
        /// Starts as APP_FLOWMETER so it agrees with the FlowMeter created for
        /// m_objDigitalApplication. SetApplication compares only this enum, so the two start out in
        /// step.
        /// </summary>
        private DalleRex.PrimeLogComms.CmdHostDigitalInfo.enDigApp m_enApplication = DalleRex.PrimeLogComms.CmdHostDigitalInfo.enDigApp.APP_FLOWMETER;
        public int SensorType
            {
            get
                {
                return this.m_intSensorType;
                }
            set
                {
                m_intSensorType = value;
                }
            }
        // Applications
        /// <summary>
        /// Rain gauge bit (0x04) of the config byte: a flow meter clears it, other applications set it with 8.
        /// </summary>
        private static int RAIN_GAUGE = 4;

        public Byte SensorConfig
            {
            get
                {
                return this.m_bytSensorConfig;
                }
            set
                {
                m_bytSensorConfig = value;
                }
            }
        private DigitalApplication m_objDigitalApplication = new FlowMeter();
        /// <summary>
        /// Assigning here does not change ApplicationInt or SensorConfig.
        /// </summary>
        public DigitalApplication Application
            {
            get
                {
                return this.m_objDigitalApplication;
                }
            set
                {
                m_objDigitalApplication = value;
                }
            }
        public DalleRex.PrimeLogComms.CmdHostDigitalInfo.enDigApp ApplicationInt
            {
            get
                {
                return this.m_enApplication;
                }
            set
                {
                m_enApplication = value;
                }
            }

        /// <summary>
        /// Reads and writes pass through to the FlowMeter. With any other application the getter
        /// gives 0 and the setter discards the value. SetApplication(APP_FLOWMETER) builds a new
        /// FlowMeter, so a number stored earlier is not carried over.
        /// </summary>
        public int SensorNumber 
            {
            get
                {
                if (this.m_objDigitalApplication is FlowMeter)
                    return ((FlowMeter)m_objDigitalApplication).SensorNumber;
                else
                    return 0;
                }
            set
                {
                if (this.m_objDigitalApplication is FlowMeter)
                    ((FlowMeter)m_objDigitalApplication).SensorNumber = value;
                }
	        }
        #endregion Member Vars

        #region Constructors 
        /// <summary>
        /// A new sensor has a flow meter, the application its initial ApplicationInt names, so
        /// SetApplication(APP_FLOWMETER) on a new instance returns false and keeps it.
        /// </summary>
        public DigitalSensor()
            {
            }
        #endregion Constructors
        #region Public Methods
        /// <summary>
        /// Sets the digital sensor application based on the input. The CMD 0x73, Byte 1
        /// </summary>
        /// <param name="a_enApplication"></param>
        /// <returns></returns>
        public bool SetApplication(DalleRex.PrimeLogComms.CmdHostDigitalInfo.enDigApp a_enApplication)
            {
            // The object is rebuilt only when the enum differs from the stored one.
            if (m_enApplication != a_enApplication)
                {
                this.m_enApplication = a_enApplication;
                // An enum value with no case here still updates ApplicationInt and returns true.
                // The previous application object and the config byte stay as they were.
                switch (a_enApplication)
                    {
                    case DalleRex.PrimeLogComms.CmdHostDigitalInfo.enDigApp.APP_FLOWMETER:
                        // Build a flow meter
                        this.m_objDigitalApplication = new FlowMeter();
                        // Flag the Config byte.
                        this.m_bytSensorConfig &= (byte)(~(RAIN_GAUGE));
                        break;
                    // The rain gauge, pump and overflow cases all overwrite the whole byte with 4
                    // + 8 = 12 (0x0C), dropping any bits set before.
                    case DalleRex.PrimeLogComms.CmdHostDigitalInfo.enDigApp.APP_RAINGAUGE:
                        // Build a rain gauge
                        this.m_objDigitalApplication = new RainGauge();
                        // Flag the Config byte.
                        this.m_bytSensorConfig = (byte)(RAIN_GAUGE + 8);
                        break;

                    case DalleRex.PrimeLogComms.CmdHostDigitalInfo.enDigApp.APP_PUMP:
                        // Build a pump
                        this.m_objDigitalApplication = new Pump();
                        this.m_bytSensorConfig = (byte)(RAIN_GAUGE + 8);
                        break;

     	            case CmdHostDigitalInfo.enDigApp.APP_OVERFLOW:
                        // Build an overflow sensor
                        this.m_objDigitalApplication = new OverflowSensor();
                        this.m_bytSensorConfig = (byte)(RAIN_GAUGE + 8);
                        break;
                    }
                // True means the enum changed.
                return true;
                }
            return false;
            }

        /// <summary>
        /// cvr is passed through so the application object can read the raw value by counter
        /// register.
        /// </summary>
        public double CalDigitalValue(UInt32 a_uiValue, eCVRNumber a_eCVRNumber)
            {
            return m_objDigitalApplication.CalDigitalValue(a_uiValue, a_eCVRNumber);
            }

        /// <summary>
        /// This is the reverse of CalDigitalValue and uses the same application object, so both
        /// must use one application for a value to round-trip.
        /// </summary>
        public int UnCalDigitalValue(double a_dblValue, eCVRNumber a_eCVRNumber)
            {
            return m_objDigitalApplication.UnCalDigitalValue(a_dblValue, a_eCVRNumber);
            }
        #endregion Public Methods
        }
}
