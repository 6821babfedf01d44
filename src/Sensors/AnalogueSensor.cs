using System;

using DalleRex.PrimeLogComms;

namespace DalleRex.PrimeLogControl.Sensors
{
  
  /// <summary>
  /// Holds one analogue input: the sensor index chosen from the PLUtility table, the sensor type
  /// object that turns raw readings into electrical values, and the application object that turns
  /// those into engineering values.
  /// </summary>
  public class AnalogueSensor
		{
	 
		// Internal
		// when looking at setting sensors we have a sensor index, which i associated with a port number 
		// and sensor config. The sensor config is used to determine what type of sensor it is 
		// on the external sensor(s). As we need to know how to interpret the sensor so we create a 
		// sensor object for this.
		private bool m_bolSensorInternal;
		/// <summary>
		/// If the sensor is located internally on the board we have an
		/// internal sensor.
		/// </summary>
		public bool SensorInternal
			{
			get
				{
				return this.m_bolSensorInternal;
				}
			set
				{
				m_bolSensorInternal = value;
				}
			}
		// Sensor
		private int m_intSensorNumber;
		/// <summary>
		/// The sensor number for the sensor
		/// </summary>
		public int SensorNumber
			{
			get
				{
				return this.m_intSensorNumber;
				}
			set
				{
				m_intSensorNumber = value;
				}
			}
         private byte m_bytSensorConfig;
        /// <summary>
        /// The sensor config of the sensor, to determine the type Int or Ext sensor 
        /// If external is it Volt Amps,..
        /// </summary>
        public byte SensorConfig
        {
            get
            {
                return m_bytSensorConfig;
            }
            set
            {
                m_bytSensorConfig = value;
            }
        }
        private int m_intSensorIndex;
        /// <summary>
        /// The sensor index of the sensor
        /// </summary>
        public int SensorIndex
        {
            get
            {
                return this.m_intSensorIndex;
            }
            set
            {
                m_intSensorIndex = value;
                // Setting the index also recalculates SensorNumber. It does not rebuild Sensor or
                // SensorType, so SetSensor(int) is needed for a full change of sensor.
                SensorNumber = PLUtility.Instance.IndexToSensorNumber(value, true);
            }
        }
        private enAnaSensType m_enSensorType;
        /// <summary>
        /// The sensor type, Trans,Volt or Amp.
        /// </summary>
        public enAnaSensType SensorType
        {
            get
            {
                return this.m_enSensorType;
            }
            set
            {
                m_enSensorType = value;
            }
        }
        private AnalogueSensorType m_objSensorType;
        /// <summary>
        /// The sensor object
        /// </summary>
        public AnalogueSensorType Sensor
        {
            get
            {
                return this.m_objSensorType;
            }
            set
            {
                m_objSensorType = value;
            }
        }
        // Application
        private AnalogueApplication m_objApplication = new FlowApplication();
        /// <summary>
        /// the anlogue application object
        /// </summary>
        public AnalogueApplication Application
        {
            get
            {
                return this.m_objApplication;
            }
            set
            {
                m_objApplication = value;
            }
        }
        private enAnaApp m_enApplication = enAnaApp.APP_FLOW;
        /// <summary>
        /// the anlogue application number
        /// </summary>
        public enAnaApp ApplicationInt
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

        // constructors
        public AnalogueSensor()
        {
            // -1 marks "no index yet". SetSensor(int) uses it to skip reading AmpGain from a
            // sensor object that does not exist yet.
            m_intSensorIndex = -1;
            // The default sensor is index DEFAULT_ANASENS (11) in the PLUtility analogue sensor table.
            SetSensor(PLUtility.DEFAULT_ANASENS);
        }
        public AnalogueSensor(int a_intSensorIndex)
        {
            m_intSensorIndex = -1;
            SetSensor(a_intSensorIndex);
        }

        /// <summary>
        /// Only replaces the Sensor object. Index, number, config and range are left as they were,
        /// and an unknown type gets the plain AnalogueSensorType, which passes raw values through.
        /// </summary>
        public void SetSensor(enAnaSensType type)
        {
            switch (type)
            {
                case (enAnaSensType.SENSTYPE_VOLTAGE):
                    {
                        Sensor = new VoltageSensor();
                        break;
                    }
                case (enAnaSensType.SENSTYPE_CURRENT):
                    {
                        Sensor = new CurrentSensor();
                        break;
                    } 
                case (enAnaSensType.SENSTYPE_TRANSDUCER):
                    {
                        Sensor = new TransducerSensor();
                        break;
                    }
                default:
                    {
                        Sensor = new AnalogueSensorType();
                        break;
                    }
            }
        }

        /// <summary>
        /// Does nothing when the index is unchanged, so existing calibration settings survive
        /// repeated calls with the same index.
        /// </summary>
        public void SetSensor(int a_intSensorIndex)
        {
            if (m_intSensorIndex != a_intSensorIndex)
            {
                float fltAmpGain = 100;
                // AmpGain is carried over from the previous sensor object so a user-set gain
                // survives a change of sensor. The first call gets the default of 100.
                if (m_intSensorIndex != -1)
                {
                    fltAmpGain = m_objSensorType.AmpGain;
                }
                m_intSensorIndex = a_intSensorIndex;
                m_enSensorType = (enAnaSensType)PLUtility.Instance.AnalogueSensor[a_intSensorIndex].SensorType;
                m_intSensorNumber = PLUtility.Instance.AnalogueSensor[m_intSensorIndex].SensorNumber;
                // Mask 225 (binary 11100001) clears bits 1 to 4, and the sensor type is written
                // into them shifted left by one. For example, config 0xFF with type 3 gives 0xE1 |
                // 0x06 = 0xE7.
                SensorConfig = (byte)((SensorConfig & 225) | (int)m_enSensorType << 1);
                switch (this.m_enSensorType)
                {

                    case enAnaSensType.SENSTYPE_TRANSDUCER:
                        // The existing object is reused when it is already the right subclass, so
                        // its other settings (Offset, GroundLevel and so on) are kept.
                        if (this.m_objSensorType == null || this.m_objSensorType.GetType() != typeof(TransducerSensor))
                        {
                            m_objSensorType = new TransducerSensor();
                        }
                        // The two low-range depth transducers get a PCAL of 5000, and every other
                        // transducer gets 10000.
                        if (a_intSensorIndex == Convert.ToInt32(enAnaSens.DEPTH_150MBAR) ||
                            a_intSensorIndex == Convert.ToInt32(enAnaSens.DEPTH_75MBAR))
                        {
                            m_objSensorType.PCAL = 5000;
                        }
                        else
                        {
                            m_objSensorType.PCAL = 10000;
                        }
                        m_objSensorType.Range = PLUtility.Instance.SensorNumberToRange(m_intSensorNumber);
                        break;

                    case enAnaSensType.SENSTYPE_VOLTAGE:
                        if (this.m_objSensorType == null || this.m_objSensorType.GetType() != typeof(VoltageSensor))
                        {
                            m_objSensorType = new VoltageSensor();
                        }
                        m_objSensorType.Range = PLUtility.Instance.SensorNumberToRange(m_intSensorNumber);
                        break;

                    case enAnaSensType.SENSTYPE_CURRENT:
                        if (this.m_objSensorType == null || this.m_objSensorType.GetType() != typeof(CurrentSensor))
                        {
                            m_objSensorType = new CurrentSensor();
                        }
                        // The 20 mA current sensor gets an offset of 400, which CurrentSensor
                        // reads as 4 mA. Other current sensors keep whatever offset the reused
                        // object already had.
                        if (a_intSensorIndex == Convert.ToInt32(enAnaSens.CURRENT_20MA))
                        {
                            m_objSensorType.Offset = 400;
                        }
                        m_objSensorType.Range = PLUtility.Instance.SensorNumberToRange(m_intSensorNumber);
                        break;
                    // For any other type, the previous sensor object is kept as it is. It stays
                    // null only if none was ever created, and then the AmpGain assignment below
                    // throws.
                    default:
                        break;
                }
                // Applied after the switch so it also reaches a newly created sensor object.
                m_objSensorType.AmpGain = fltAmpGain;
            }
        }
        
        /// <summary>
        /// Returns true only when the application actually changed. A value with no case updates
        /// ApplicationInt but leaves the old application object in place.
        /// </summary>
        public bool SetApplication(enAnaApp a_enApplication)
        {
            if (m_enApplication != a_enApplication)
            {
                m_enApplication = a_enApplication;
                switch (a_enApplication)
                {
                    case enAnaApp.APP_PRESSURE:
                        m_objApplication = new PressureApplication();
                        break;
                    case enAnaApp.APP_DEPTH:
                        m_objApplication = new DepthApplication();
                        break;
                    case enAnaApp.APP_RECTWEIR:
                        m_objApplication = new RectangularWeir();
                        break;
                    case enAnaApp.APP_CONSTRECTWEIR:
                        m_objApplication = new ConstrictedRectangularWeir();
                        break;
                    case enAnaApp.APP_VNOTCHWEIR:
                        m_objApplication = new VNotchWeir();
                        break;
                    case enAnaApp.APP_VENTURI:
                        m_objApplication = new VenturiChannel();
                        break;
                    case enAnaApp.APP_POLYNOMIAL:
                        m_objApplication = new PolynomialFormula();
                        break;
                    case enAnaApp.APP_FLOW:
                        m_objApplication = new FlowApplication();
                        break;
                    case enAnaApp.APP_TEMPERATURE:
                        m_objApplication = new TemperatureApplication();
                        break;
                    case enAnaApp.APP_CHLORINE:
                        m_objApplication = new ChlorineApplication();
                        break;
                    case enAnaApp.APP_COLOUR:
                        m_objApplication = new ColourApplication();
                        break;
                    case enAnaApp.APP_TURBIDITY:
                        m_objApplication = new TurbidityApplication();
                        break;
                    case enAnaApp.APP_VOLUME:
                        m_objApplication = new VolumeApplication();
                        break;
                    case enAnaApp.APP_REDOX:
                        m_objApplication = new REDOXApplication();
                        break;
                    case enAnaApp.APP_PH:
                        m_objApplication = new PHApplication();
                        break;
                    case enAnaApp.APP_DISSOLVED_OXYGEN:
                        m_objApplication = new DissolvedOxygenApplication();
                        break;
                    case enAnaApp.APP_CONDUCTIVITY:
                        m_objApplication = new ConductivityApplication();
                        break;
                }
                return true;
            }
            return false;
        }
        /// <summary>
        /// Calibrates the fed in value returning the engineering 
        /// parameter and unit it is measrued in
        /// </summary>
        /// <param name="a_uiValue">
        /// A uint of the value to be calibrated
        /// </param>
        /// <param name="a_bolUseOffset">
        /// Do we require to use the ground level and depth offset
        /// </param>
        /// <returns>
        /// a double of the calibrated value
        /// </returns>
        public double CalAnalogueValue(UInt32 a_uiValue, bool a_bolUseOffset, bool a_bolGrndLevel)
        {
            // The sensor object converts the raw reading into an electrical value, and the
            // application object below turns that into the engineering unit.
            double dblRetValue = m_objSensorType.CalPressureValue(a_uiValue, a_bolUseOffset, a_bolGrndLevel);
            // No Value read or ignore offsets return value
            if ((dblRetValue == Logger.FLOAT_NO_VALUE) || (!a_bolUseOffset)) 
            {
                return dblRetValue;
            }
            // Depth applications take the value as it is. Every other application on sensor
            // indexes 0 to 4 gets it divided by 1000, for example 12000 becomes 12.
            if (m_enApplication != enAnaApp.APP_DEPTH)
            {
                if ((SensorIndex == Convert.ToInt32(enAnaSens.DEPTH_75MBAR)) ||
                    (SensorIndex == Convert.ToInt32(enAnaSens.DEPTH_150MBAR)) ||
                    (SensorIndex == Convert.ToInt32(enAnaSens.DEPTH_350MBAR)) ||
                   (SensorIndex == Convert.ToInt32(enAnaSens.DEPTH_1BAR)) ||
                   (SensorIndex == Convert.ToInt32(enAnaSens.DEPTH_700MBAR)))
                {
                    dblRetValue /= 1000;
                }
            }
            return m_objApplication.CalAppValue(dblRetValue); // switch between depth, pressure, flow 
        }
        /// <summary>
        /// Calibrates the engineering value by specific app and 
        /// returning SCAL.
        /// </summary>
        /// <param name="a_dblValue">
        /// A double of the value to be calibrated
        /// </param>
        /// <param name="a_bolUseOffset">
        /// Do we require to use the ground level and depth offset
        /// </param>
        /// <returns>
        /// Return an int of the calibrated value
        /// </returns>
        public int UnCalAnalogueValue(double a_dblValue, bool a_bolUseOffset, bool a_bolGrndLevel)
        {
            // The application reversal gives the electrical value, which the sensor reverses.
            double dblElectrical = m_objApplication.UnCalAppValue(a_dblValue); 
            return m_objSensorType.UnCalPressureValue(dblElectrical, a_bolUseOffset, a_bolGrndLevel);
        }
    }
}
