/*
 * Holds fixed lists of selectable analogue sensor types and flow meter types, and converts
 * transducer readings between raw values and scaled pressure values. The static Sensors and Meters
 * properties build a fresh array on every read, with display text taken from localised string
 * resources in the executing assembly, so each caller gets its own objects to change. Sensors has
 * two branches, chosen by IsADSVersion. Both list the same 26 sensor numbers in the same order and
 * differ only in transducer descriptions and ranges. TransducerSensor takes its calibration values
 * from its base class and applies them in CalPressureValue, while UnCalPressureValue runs the same
 * scaling steps in reverse to give back an integer.
 */
using System;
using System.Text;
using System.Resources;
using System.Reflection;
using DalleRex.CommonData;

namespace DalleRex.PrimeLogControl.Sensors
{
    #region Class sAnalogueSensor
    /// <summary>
    /// Describes one selectable analogue sensor type: its number on the device, its type, display
    /// text, range and app group. Instances are plain mutable holders, and the list of them comes
    /// from the static Sensors property.
    /// </summary>
    public class sAnalogueSensor
    {
        #region Member Variables

        /// <summary>
        /// Sensor numbers in the list are not contiguous and do not match array position (index 0
        /// holds 33), so look entries up by this value rather than by index.
        /// </summary>
        private int m_intSensorNumber;
        private enSens m_enSensorType;
        private string m_strSensorDescription;
        /// <summary>
        /// The unit of this value depends on the entry. ADS transducer entries hold the
        /// ConvertUnits result for DS_BAR, non-ADS depth entries hold the result for DS_mBAR, and
        /// voltage, current and chlorine entries hold literal numbers.
        /// </summary>
        private float m_fltRange;
        /// <summary>
        /// The list uses four groups: AG_DEPTHTRANS, AG_PRESTRANS, AG_VOLTCURR and AG_CHLORINE.
        /// </summary>
        private sAppGroup.enAppGroup m_enAppGroup;
        
        #endregion
        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="a_intSensorNumber">The sensor number on the PrimeLog.</param>
        /// <param name="a_enSensorType">The PrimeLog sensor type being used.</param>
        /// <param name="a_strSensorDescription">Description of the sensor.</param>
        /// <param name="a_fltRange">mBar range of the sensor.</param>
        /// <param name="a_enAppGroup">The required sensor app group (if sensor is a transducer).</param>
        public sAnalogueSensor(int a_intSensorNumber, enSens a_enSensorType, string a_strSensorDescription, 
            float a_fltRange, sAppGroup.enAppGroup a_enAppGroup)
        {
            m_intSensorNumber = a_intSensorNumber;
            m_enSensorType = a_enSensorType;
            m_strSensorDescription = a_strSensorDescription;
            m_fltRange = a_fltRange;
            m_enAppGroup = a_enAppGroup;
        }

        #endregion
        #region override Methods

        /// <summary>
        /// Returns the description as it is, so list controls that show items through ToString
        /// display it, and a null description gives null text.
        /// </summary>
        public override string ToString()
        {
            return this.SensorDescription;
        }

        #endregion
        #region Properties

        /// <summary>
        /// Gets/sets the sensor number of the sensor on the PrimeLog.
        /// </summary>
        public int SensorNumber
        {
            get { return m_intSensorNumber; }
            set { m_intSensorNumber = value; }
        }

        /// <summary>
        /// Gets/sets the PrimeLog sensor type being used.
        /// </summary>
        public enSens SensorType
        {
            get { return m_enSensorType; }
            set { m_enSensorType = value; }
        }

        /// <summary>
        /// Gets/sets the sensor description.
        /// </summary>
        public string SensorDescription
        {
            get { return m_strSensorDescription; }
            set { m_strSensorDescription = value; }
        }

        /// <summary>
        /// Gets/sets the mBar range of the sensor.
        /// </summary>
        public float Range
        {
            get { return m_fltRange; }
            set { m_fltRange = value; }
        }

        /// <summary>
        /// Gets/sets the app group. The constructor summary ties it to transducers, but every list
        /// entry sets one, including the voltage, current and chlorine types.
        /// </summary>
        public sAppGroup.enAppGroup AppGroup
        {
            get { return m_enAppGroup; }
            set { m_enAppGroup = value; }
        }

        #endregion
        #region Statics

        /// <summary>
        /// Gets all the available sensor types.
        /// </summary>
        public static sAnalogueSensor[] Sensors
        {
            get
            {
                // A new ResourceManager is created on every read of this property. GetString looks
                // each key up for the current UI culture and returns null for a key it cannot
                // find; the String.Format calls below then throw ArgumentNullException when given
                // that null as a format string.
                ResourceManager rm = new ResourceManager("PrimeLogControl.Language",
                    Assembly.GetExecutingAssembly());

                // The ADS branch builds each transducer description from the converted range in
                // bar, shown with two decimals. The other branch uses fixed localised names and
                // stores its depth ranges in mBar.
                if (Valmebex.Utilities.ADSUtilities.IsADSVersion())
                {
                    #region ADS Sensors.

                    // Holds the latest converted value. Each transducer entry assigns it inside
                    // the String.Format argument and reads it in the next constructor argument.
                    // This works because C# evaluates arguments left to right, so the description
                    // and Range always come from the same conversion.
                    double dblValue = 0;

                    // The size of 26 matches the assignments below. A slot left unassigned would
                    // stay null, and an assignment past index 25 would throw
                    // IndexOutOfRangeException.
                    sAnalogueSensor[] sensors = new sAnalogueSensor[26];

                    // Depth Transducers.
                    // Range are in mBars.
                    sensors[0] = new sAnalogueSensor(33, enSens.SENS_TRANSDUCER,
                        String.Format("{0:F2} {1}", dblValue = DataUnitsType.ConvertUnits(75, DataUnitsEnum.DS_PSI, DataUnitsEnum.DS_BAR), rm.GetString("srPSIDepthTransducer")),
                        Convert.ToSingle(dblValue),
                        sAppGroup.enAppGroup.AG_DEPTHTRANS);
                    // The {0:F2} format rounds the converted value to two decimals in the current
                    // culture, so 1.5 becomes "1.50", while Range keeps the unrounded value
                    // narrowed to float.
                    sensors[1] = new sAnalogueSensor(32, enSens.SENS_TRANSDUCER,
                        String.Format("{0:F2} {1}", dblValue = DataUnitsType.ConvertUnits(150, DataUnitsEnum.DS_PSI, DataUnitsEnum.DS_BAR), rm.GetString("srPSIDepthTransducer")),
                        Convert.ToSingle(dblValue),
                        sAppGroup.enAppGroup.AG_DEPTHTRANS);
                    sensors[2] = new sAnalogueSensor(17, enSens.SENS_TRANSDUCER,
                        String.Format("{0:F2} {1}", dblValue = DataUnitsType.ConvertUnits(350, DataUnitsEnum.DS_PSI, DataUnitsEnum.DS_BAR), rm.GetString("srPSIDepthTransducer")),
                        Convert.ToSingle(dblValue),
                        sAppGroup.enAppGroup.AG_DEPTHTRANS);
                    sensors[3] = new sAnalogueSensor(34, enSens.SENS_TRANSDUCER,
                        String.Format("{0:F2} {1}", dblValue = DataUnitsType.ConvertUnits(700, DataUnitsEnum.DS_PSI, DataUnitsEnum.DS_BAR), rm.GetString("srPSIDepthTransducer")),
                        Convert.ToSingle(dblValue),
                        sAppGroup.enAppGroup.AG_DEPTHTRANS);
                    // Unlike the four entries above, this one converts a value given in DS_BARS.
                    // Its description still uses the srPSIDepthTransducer text.
                    sensors[4] = new sAnalogueSensor(2, enSens.SENS_TRANSDUCER,
                        String.Format("{0:F2} {1}", dblValue = DataUnitsType.ConvertUnits(1, DataUnitsEnum.DS_BARS, DataUnitsEnum.DS_BAR), rm.GetString("srPSIDepthTransducer")),
                        Convert.ToSingle(dblValue),
                        sAppGroup.enAppGroup.AG_DEPTHTRANS);

                    // Pressure Transducers.
                    // Ranges are mBars.
                    sensors[5] = new sAnalogueSensor(35, enSens.SENS_TRANSDUCER,
                        String.Format("{0:F2} {1}", dblValue = DataUnitsType.ConvertUnits(1.5, DataUnitsEnum.DS_BARS, DataUnitsEnum.DS_BAR), rm.GetString("srPSIPressureTransducer")),
                        Convert.ToSingle(dblValue),
                        sAppGroup.enAppGroup.AG_PRESTRANS);
                    // Pressure entries 5 to 18 follow the same pattern with DS_BARS input, so
                    // their description and Range change together when a rating here is edited.
                    sensors[6] = new sAnalogueSensor(36, enSens.SENS_TRANSDUCER,
                        String.Format("{0:F2} {1}", dblValue = DataUnitsType.ConvertUnits(2, DataUnitsEnum.DS_BARS, DataUnitsEnum.DS_BAR), rm.GetString("srPSIPressureTransducer")),
                        Convert.ToSingle(dblValue),
                        sAppGroup.enAppGroup.AG_PRESTRANS);
                    sensors[7] = new sAnalogueSensor(12, enSens.SENS_TRANSDUCER,
                        String.Format("{0:F2} {1}", dblValue = DataUnitsType.ConvertUnits(3, DataUnitsEnum.DS_BARS, DataUnitsEnum.DS_BAR), rm.GetString("srPSIPressureTransducer")),
                        Convert.ToSingle(dblValue),
                        sAppGroup.enAppGroup.AG_PRESTRANS);
                    sensors[8] = new sAnalogueSensor(37, enSens.SENS_TRANSDUCER,
                        String.Format("{0:F2} {1}", dblValue = DataUnitsType.ConvertUnits(3.5, DataUnitsEnum.DS_BARS, DataUnitsEnum.DS_BAR), rm.GetString("srPSIPressureTransducer")),
                        Convert.ToSingle(dblValue),
                        sAppGroup.enAppGroup.AG_PRESTRANS);
                    sensors[9] = new sAnalogueSensor(13, enSens.SENS_TRANSDUCER,
                        String.Format("{0:F2} {1}", dblValue = DataUnitsType.ConvertUnits(5, DataUnitsEnum.DS_BARS, DataUnitsEnum.DS_BAR), rm.GetString("srPSIPressureTransducer")),
                        Convert.ToSingle(dblValue),
                        sAppGroup.enAppGroup.AG_PRESTRANS);
                    sensors[10] = new sAnalogueSensor(14, enSens.SENS_TRANSDUCER,
                        String.Format("{0:F2} {1}", dblValue = DataUnitsType.ConvertUnits(7, DataUnitsEnum.DS_BARS, DataUnitsEnum.DS_BAR), rm.GetString("srPSIPressureTransducer")),
                        Convert.ToSingle(dblValue),
                        sAppGroup.enAppGroup.AG_PRESTRANS);
                    sensors[11] = new sAnalogueSensor(1, enSens.SENS_TRANSDUCER,
                        String.Format("{0:F2} {1}", dblValue = DataUnitsType.ConvertUnits(10, DataUnitsEnum.DS_BARS, DataUnitsEnum.DS_BAR), rm.GetString("srPSIPressureTransducer")),
                        Convert.ToSingle(dblValue),
                        sAppGroup.enAppGroup.AG_PRESTRANS);
                    sensors[12] = new sAnalogueSensor(38, enSens.SENS_TRANSDUCER,
                        String.Format("{0:F2} {1}", dblValue = DataUnitsType.ConvertUnits(15, DataUnitsEnum.DS_BARS, DataUnitsEnum.DS_BAR), rm.GetString("srPSIPressureTransducer")),
                        Convert.ToSingle(dblValue),
                        sAppGroup.enAppGroup.AG_PRESTRANS);
                    sensors[13] = new sAnalogueSensor(11, enSens.SENS_TRANSDUCER,
                        String.Format("{0:F2} {1}", dblValue = DataUnitsType.ConvertUnits(16, DataUnitsEnum.DS_BARS, DataUnitsEnum.DS_BAR), rm.GetString("srPSIPressureTransducer")),
                        Convert.ToSingle(dblValue),
                        sAppGroup.enAppGroup.AG_PRESTRANS);
                    sensors[14] = new sAnalogueSensor(8, enSens.SENS_TRANSDUCER,
                        String.Format("{0:F2} {1}", dblValue = DataUnitsType.ConvertUnits(20, DataUnitsEnum.DS_BARS, DataUnitsEnum.DS_BAR), rm.GetString("srPSIPressureTransducer")),
                        Convert.ToSingle(dblValue),
                        sAppGroup.enAppGroup.AG_PRESTRANS);
                    sensors[15] = new sAnalogueSensor(18, enSens.SENS_TRANSDUCER,
                        String.Format("{0:F2} {1}", dblValue = DataUnitsType.ConvertUnits(25, DataUnitsEnum.DS_BARS, DataUnitsEnum.DS_BAR), rm.GetString("srPSIPressureTransducer")),
                        Convert.ToSingle(dblValue),
                        sAppGroup.enAppGroup.AG_PRESTRANS);
                    sensors[16] = new sAnalogueSensor(20, enSens.SENS_TRANSDUCER,
                        String.Format("{0:F2} {1}", dblValue = DataUnitsType.ConvertUnits(30, DataUnitsEnum.DS_BARS, DataUnitsEnum.DS_BAR), rm.GetString("srPSIPressureTransducer")),
                        Convert.ToSingle(dblValue),
                        sAppGroup.enAppGroup.AG_PRESTRANS);
                    sensors[17] = new sAnalogueSensor(39, enSens.SENS_TRANSDUCER,
                        String.Format("{0:F2} {1}", dblValue = DataUnitsType.ConvertUnits(35, DataUnitsEnum.DS_BARS, DataUnitsEnum.DS_BAR), rm.GetString("srPSIPressureTransducer")),
                        Convert.ToSingle(dblValue),
                        sAppGroup.enAppGroup.AG_PRESTRANS);
                    // Last transducer entry. Both branches end the pressure list at sensor number
                    // 19.
                    sensors[18] = new sAnalogueSensor(19, enSens.SENS_TRANSDUCER,
                        String.Format("{0:F2} {1}", dblValue = DataUnitsType.ConvertUnits(60, DataUnitsEnum.DS_BARS, DataUnitsEnum.DS_BAR), rm.GetString("srPSIPressureTransducer")),
                        Convert.ToSingle(dblValue),
                        sAppGroup.enAppGroup.AG_PRESTRANS);


                    // Non transducers... Voltage etc...
                    sensors[19] = new sAnalogueSensor(3, enSens.SENS_VOLTAGE,
                        String.Format(rm.GetString("srVoltageNVmax"), 2),
                        1,
                        sAppGroup.enAppGroup.AG_VOLTCURR);
                    // srVoltageNVmax is used as a composite format whose {0} placeholder receives
                    // the number passed after it, here 5. The Range beside it is a literal and
                    // does not follow from that number.
                    sensors[20] = new sAnalogueSensor(4, enSens.SENS_VOLTAGE,
                        String.Format(rm.GetString("srVoltageNVmax"), 5),
                        69.8f,
                        sAppGroup.enAppGroup.AG_VOLTCURR);
                    sensors[21] = new sAnalogueSensor(5, enSens.SENS_VOLTAGE,
                        String.Format(rm.GetString("srVoltageNVmax"), 10),
                        187,
                        sAppGroup.enAppGroup.AG_VOLTCURR);
                    // Current entries use the resource text directly with no formatting, so a
                    // missing key leaves a null description here instead of throwing.
                    sensors[22] = new sAnalogueSensor(16, enSens.SENS_CURRENT,
                        rm.GetString("srCurrent010mA"),
                        10,
                        sAppGroup.enAppGroup.AG_VOLTCURR);
                    sensors[23] = new sAnalogueSensor(15, enSens.SENS_CURRENT,
                        rm.GetString("srCurrent420mA"),
                        20,
                        sAppGroup.enAppGroup.AG_VOLTCURR);
                    // Both chlorine entries share SENS_VOLTAGE and a Range of 1 with the entry at
                    // index 19. They differ from it only in text and in the AG_CHLORINE group.
                    sensors[24] = new sAnalogueSensor(30, enSens.SENS_VOLTAGE,
                        rm.GetString("srPrimeCenseChlorine1pt"),
                        1,
                        sAppGroup.enAppGroup.AG_CHLORINE);
                    sensors[25] = new sAnalogueSensor(31, enSens.SENS_VOLTAGE,
                        rm.GetString("srPrimeCenseChlorine2pt"),
                        1,
                        sAppGroup.enAppGroup.AG_CHLORINE);

                    // Callers receive this newly built array, so changes to it or to its entries
                    // do not affect later reads of Sensors.
                    return (sensors);

                        #endregion
                }
                else
                {
                    #region Non-ADS Sensors.

                    // This array has the same 26 sensor numbers in the same order as the ADS
                    // branch, and its voltage, current and chlorine entries are identical to that
                    // branch's. Pressure ranges here are literal floats rather than ConvertUnits
                    // results, so editing the bar figure passed to srNBarPressureTransducer
                    // changes only the text, not Range.
                    sAnalogueSensor[] sensors = new sAnalogueSensor[] { 
                        new sAnalogueSensor(33, enSens.SENS_TRANSDUCER, rm.GetString("sr75mBarDepthTransducer"), Convert.ToSingle(DataUnitsType.ConvertUnits(75, DataUnitsEnum.DS_PSI, DataUnitsEnum.DS_mBAR)), sAppGroup.enAppGroup.AG_DEPTHTRANS),
                        new sAnalogueSensor(32, enSens.SENS_TRANSDUCER, rm.GetString("sr150mBarDepthTransducer"), Convert.ToSingle(DataUnitsType.ConvertUnits(150, DataUnitsEnum.DS_PSI, DataUnitsEnum.DS_mBAR)), sAppGroup.enAppGroup.AG_DEPTHTRANS),
                        new sAnalogueSensor(17, enSens.SENS_TRANSDUCER, rm.GetString("sr350mBarDepthTransducer"), Convert.ToSingle(DataUnitsType.ConvertUnits(350, DataUnitsEnum.DS_PSI, DataUnitsEnum.DS_mBAR)), sAppGroup.enAppGroup.AG_DEPTHTRANS),
                        new sAnalogueSensor(34, enSens.SENS_TRANSDUCER, rm.GetString("sr700mBarDepthTransducer"), Convert.ToSingle(DataUnitsType.ConvertUnits(700, DataUnitsEnum.DS_PSI, DataUnitsEnum.DS_mBAR)), sAppGroup.enAppGroup.AG_DEPTHTRANS),
                        new sAnalogueSensor(2, enSens.SENS_TRANSDUCER, rm.GetString("sr1BarDepthTransducer"), Convert.ToSingle(DataUnitsType.ConvertUnits(1, DataUnitsEnum.DS_BARS, DataUnitsEnum.DS_mBAR)), sAppGroup.enAppGroup.AG_DEPTHTRANS),
                        new sAnalogueSensor(35, enSens.SENS_TRANSDUCER, String.Format(rm.GetString("srNBarPressureTransducer"), 1.5), 15.30f, sAppGroup.enAppGroup.AG_PRESTRANS),
                        new sAnalogueSensor(36, enSens.SENS_TRANSDUCER, String.Format(rm.GetString("srNBarPressureTransducer"), 2), 20.40f, sAppGroup.enAppGroup.AG_PRESTRANS),
                        new sAnalogueSensor(12, enSens.SENS_TRANSDUCER, String.Format(rm.GetString("srNBarPressureTransducer"), 3), 30.59f, sAppGroup.enAppGroup.AG_PRESTRANS),
                        new sAnalogueSensor(37, enSens.SENS_TRANSDUCER, String.Format(rm.GetString("srNBarPressureTransducer"), 3.5), 35.70f, sAppGroup.enAppGroup.AG_PRESTRANS),
                        new sAnalogueSensor(13, enSens.SENS_TRANSDUCER, String.Format(rm.GetString("srNBarPressureTransducer"), 5), 50.99f, sAppGroup.enAppGroup.AG_PRESTRANS),
                        new sAnalogueSensor(14, enSens.SENS_TRANSDUCER, String.Format(rm.GetString("srNBarPressureTransducer"), 7), 71.38f, sAppGroup.enAppGroup.AG_PRESTRANS),
                        new sAnalogueSensor(1, enSens.SENS_TRANSDUCER, String.Format(rm.GetString("srNBarPressureTransducer"), 10), 101.97f, sAppGroup.enAppGroup.AG_PRESTRANS),
                        new sAnalogueSensor(38, enSens.SENS_TRANSDUCER, String.Format(rm.GetString("srNBarPressureTransducer"), 15), 153.00f, sAppGroup.enAppGroup.AG_PRESTRANS),
                        new sAnalogueSensor(11, enSens.SENS_TRANSDUCER, String.Format(rm.GetString("srNBarPressureTransducer"), 16), 163.15f, sAppGroup.enAppGroup.AG_PRESTRANS),
                        new sAnalogueSensor(8, enSens.SENS_TRANSDUCER, String.Format(rm.GetString("srNBarPressureTransducer"), 20), 203.94f, sAppGroup.enAppGroup.AG_PRESTRANS),
                        new sAnalogueSensor(18, enSens.SENS_TRANSDUCER, String.Format(rm.GetString("srNBarPressureTransducer"), 25), 254.93f, sAppGroup.enAppGroup.AG_PRESTRANS),
                        new sAnalogueSensor(20, enSens.SENS_TRANSDUCER, String.Format(rm.GetString("srNBarPressureTransducer"), 30), 305.91f, sAppGroup.enAppGroup.AG_PRESTRANS),
                        new sAnalogueSensor(39, enSens.SENS_TRANSDUCER, String.Format(rm.GetString("srNBarPressureTransducer"), 35), 357.00f, sAppGroup.enAppGroup.AG_PRESTRANS),
                        new sAnalogueSensor(19, enSens.SENS_TRANSDUCER, String.Format(rm.GetString("srNBarPressureTransducer"), 60), 612.00f, sAppGroup.enAppGroup.AG_PRESTRANS),
                        new sAnalogueSensor(3, enSens.SENS_VOLTAGE, String.Format(rm.GetString("srVoltageNVmax"), 2), 1, sAppGroup.enAppGroup.AG_VOLTCURR),
                        new sAnalogueSensor(4, enSens.SENS_VOLTAGE, String.Format(rm.GetString("srVoltageNVmax"), 5), 69.8f, sAppGroup.enAppGroup.AG_VOLTCURR),
                        new sAnalogueSensor(5, enSens.SENS_VOLTAGE, String.Format(rm.GetString("srVoltageNVmax"), 10), 187, sAppGroup.enAppGroup.AG_VOLTCURR),
                        new sAnalogueSensor(16, enSens.SENS_CURRENT, rm.GetString("srCurrent010mA"), 10, sAppGroup.enAppGroup.AG_VOLTCURR),
                        new sAnalogueSensor(15, enSens.SENS_CURRENT, rm.GetString("srCurrent420mA"), 20, sAppGroup.enAppGroup.AG_VOLTCURR),
                        new sAnalogueSensor(30, enSens.SENS_VOLTAGE, rm.GetString("srPrimeCenseChlorine1pt"), 1, sAppGroup.enAppGroup.AG_CHLORINE),
                        new sAnalogueSensor(31, enSens.SENS_VOLTAGE, rm.GetString("srPrimeCenseChlorine2pt"), 1, sAppGroup.enAppGroup.AG_CHLORINE)
                    };
                    return (sensors);
                    #endregion
                }
            }
        }

        #endregion
    }
    #endregion
    #region Class sFlowMeter

    /// <summary>
    /// Describes one selectable flow meter type with its default calibration values and a
    /// configuration byte. The list of them comes from the static Meters property, and ToString
    /// returns the description.
    /// </summary>
    public class sFlowMeter
    {
        #region Member Variables

        private string m_strSensDesc;
        /// <summary>
        /// Default litres per pulse. Values in the list range from 0.5 to 100.
        /// </summary>
        private float m_fltDefFCAL;
        /// <summary>
        /// Default value exposed through the m property. Values in the list range from 32 to 3200.
        /// </summary>
        private ushort m_usM1;
        /// <summary>
        /// Default value exposed through the c property. Every list entry passes 0.
        /// </summary>
        private ushort m_usC1;
        /// <summary>
        /// Stored and returned unchanged; this class does not interpret it.
        /// </summary>
        private byte m_bytMeterConfig;
        private int m_intSensorNumber;

        #endregion
        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="a_intSensorNumber">Number from PrimeLog.</param>
        /// <param name="a_strSensDesc">Description.</param>
        /// <param name="a_fltDefFCAL">Default value for litres per pulse.</param>
        /// <param name="a_usM1">Default value for m1.</param>
        /// <param name="a_usC1">Default value for c1.</param>
        /// <param name="a_bytMeterConfig">Flow meter configuration.</param>
        public sFlowMeter(int a_intSensorNumber, string a_strSensDesc, float a_fltDefFCAL, ushort a_usM1, ushort a_usC1, byte a_bytMeterConfig)
        {
            m_strSensDesc = a_strSensDesc;
            m_fltDefFCAL = a_fltDefFCAL;
            m_usM1 = a_usM1;
            m_usC1 = a_usC1;
            m_bytMeterConfig = a_bytMeterConfig;
            m_intSensorNumber = a_intSensorNumber;
        }

        #endregion
        #region Properties

        public string SensorDescription
        {
            get { return m_strSensDesc; }
            set { m_strSensDesc = value; }
        }

        public float DefaultFCAL
        {
            get { return m_fltDefFCAL; }
            set { m_fltDefFCAL = value; }
        }

        /// <summary>
        /// Gets/sets the value stored from the constructor's a_usM1 argument.
        /// </summary>
        public ushort m
        {
            get { return m_usM1; }
            set { m_usM1 = value; }
        }

        /// <summary>
        /// Gets/sets the value stored from the constructor's a_usC1 argument.
        /// </summary>
        public ushort c
        {
            get { return m_usC1; }
            set { m_usC1 = value; }
        }

        public byte MeterConfig
        {
            get { return m_bytMeterConfig; }
            set { m_bytMeterConfig = value; }
        }

        /// <summary>
        /// Read-only, unlike the matching sAnalogueSensor property, so only the constructor sets
        /// the sensor number.
        /// </summary>
        public int SensorNumber
        {
            get { return m_intSensorNumber; }
        }

        #endregion
        #region override Methods

        /// <summary>
        /// Returns the description, so a null resource string shows as null text.
        /// </summary>
        public override string ToString()
        {
            return this.SensorDescription;
        }

        #endregion
        #region Statics

        /// <summary>
        /// Builds a new array of 26 flow meter types on each read, so callers may change the
        /// entries they get without affecting later reads.
        /// </summary>
        public static sFlowMeter[] Meters
        {
            get
            {
                // A new ResourceManager is created on each read, as in Sensors. No entry here
                // formats its text, so a missing key gives a null description rather than an
                // exception.
                ResourceManager rm = new ResourceManager("PrimeLogControl.Language",
                    Assembly.GetExecutingAssembly());

                // Array order is not number order: index 7 holds sensor 25, and indices 8 to 24
                // hold sensors 8 to 24. Each number from 1 to 26 appears once, so look meters up
                // by SensorNumber.
                return (new sFlowMeter[]
                {
                    new sFlowMeter(1,   rm.GetString("srGeneralContactClosure") , 10, 3200  , 0    , 0x08),
                    new sFlowMeter(2,   rm.GetString("srKentPSM")               , 0.5f, 3200, 0    , 0x08),
                    new sFlowMeter(3,   rm.GetString("srKentMSM")               , 1, 3200   , 0    , 0x08),
                    new sFlowMeter(4,   rm.GetString("srKentLRPPU10")           , 10, 3200  , 0    , 0x08),
                    new sFlowMeter(5,   rm.GetString("srKentHRPPU100")          , 1, 457    , 0    , 0x09),
                    new sFlowMeter(6,   rm.GetString("srKent4000ReedSwitch")    , 100, 3200 , 0    , 0x08),
                    new sFlowMeter(7,   rm.GetString("srKentBPG20")             , 1, 320    , 0    , 0x42),
                    new sFlowMeter(25,  rm.GetString("srPR7")             , 1, 320    , 0    , 0x42),
                    new sFlowMeter(8,   rm.GetString("srABBAquamaster")         , 1, 640    , 0    , 0x11),
                    new sFlowMeter(9,   rm.GetString("srABBAquamag")            , 1, 32     , 0    , 0x11),
                    new sFlowMeter(10,  rm.GetString("srABBAquaprobe")          , 1, 32     , 0    , 0x11),
                    new sFlowMeter(11,  rm.GetString("srABBMagmaster")          , 1, 32     , 0    , 0x11),
                    new sFlowMeter(12,  rm.GetString("srSocamMeineckeOPTO06")   , 10, 533   , 0    , 0x0A),
                    new sFlowMeter(13,  rm.GetString("srSocamMeineckeK01")      , 100, 3200 , 0    , 0x08),
                    new sFlowMeter(14,  rm.GetString("srSocamMeineckeK505R")    , 0.5f, 3200, 0    , 0x08),
                    new sFlowMeter(15,  rm.GetString("srSocamMeineckeK510")     , 1, 3200   , 0    , 0x08),
                    new sFlowMeter(16,  rm.GetString("srSocamMeineckeR02.2")    , 100, 3200 , 0    , 0x08),
                    new sFlowMeter(17,  rm.GetString("srSocamMeineckeRD022")    , 100, 3200 , 0    , 0x08),
                    new sFlowMeter(18,  rm.GetString("srSocamMeineckeOD06")     , 10, 533   , 0    , 0x0A),
                    new sFlowMeter(19,  rm.GetString("srSocamMeineckeOD07")     , 10, 533   , 0    , 0x12),
                    new sFlowMeter(20,  rm.GetString("srSchlumbergerTLOS")      , 1, 160    , 0    , 0x0A),
                    new sFlowMeter(21,  rm.GetString("srSchlumbergerS")         , 1, 3200   , 0    , 0x08),
                    new sFlowMeter(22,  rm.GetString("srSchlumbergerHF")        , 1, 3200   , 0    , 0x42),
                    new sFlowMeter(23,  rm.GetString("srSchlumbergerLF")        , 100, 3200 , 0    , 0x08),
                    new sFlowMeter(24,  rm.GetString("srPrimeProbe2")           , 1, 1000   , 0    , 0x11),
                    new sFlowMeter(26,  rm.GetString("srPrimeMag")              , 1, 1000   , 0    , 0x11)
                    });
            }
        }


        #endregion
    }
    #endregion
    #region Class TransducerSensor

    /// <summary>
    /// Determines what type of conversions are required.  Will give a 
    /// different method of calibration on a per sensor basis.
    /// </summary>
    public class TransducerSensor : AnalogueSensorType
    {

        #region Member Variables

        /// <summary>
        /// NonLinear value for this sensor.
        /// </summary>
        private float m_fltNonLinear;

        #endregion

        #region Properties

        /// <summary>
        /// Non-linearity coefficient used by both conversion methods. Neither constructor sets it,
        /// so it starts at 0, and 0 turns the correction off entirely.
        /// </summary>
        public float NonLinear
        {
            get { return m_fltNonLinear; }
            set { m_fltNonLinear = value; }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Leaves PCAL, gain, offset, range and ground level at the defaults of the base class.
        /// </summary>
        public TransducerSensor()
            : base(enAnaSensType.SENSTYPE_TRANSDUCER)
        { }

        /// <summary>
        /// Sets calibration through the base class properties rather than fields, so any logic in
        /// those setters runs. NonLinear is left at 0.
        /// </summary>
        public TransducerSensor(float a_fltPCAL,
                                float a_fltGroundLevel,
                                float a_fltOffset,
                                float a_fltAmpGain,
                                float a_fltRange)
            : base(enAnaSensType.SENSTYPE_TRANSDUCER)
        {
            this.PCAL = a_fltPCAL;
            this.GroundLevel = a_fltGroundLevel;
            this.Offset = a_fltOffset;
            this.AmpGain = a_fltAmpGain;
            this.Range = a_fltRange;
        }
        #endregion

        #region Methods

        /// <summary>
        /// Calculates the pressure based on the values passed in.
        /// </summary>
        /// <param name="a_uiValue">The raw value from the sensor.</param>
        /// <param name="a_bolUseOffset">True/False based on whether this function should do figures
        /// using the offset.</param>
        /// <param name="a_bolUseGrndLevel">True/False based on whether this function should do figures
        /// using the ground level.</param>
        /// <returns>Double containing the converted value, or Logger.FLOAT_NO_VALUE</returns>
        public override double CalPressureValue(uint a_uiValue, bool a_bolUseOffset, bool a_bolUseGrndLevel)
        {
            // Check for No Value.
            if ((a_uiValue & 0xFFFF) == 33410)
                return (Logger.FLOAT_NO_VALUE);

            // Check for underrange.
            if ((a_uiValue & 0xFFFF) == 33153)
                return (Logger.FLOAT_UNDER_RANGE);

            // Check for overrange.
            if ((a_uiValue & 0xFFFF) == 32639)
                return (Logger.FLOAT_OVER_RANGE);

            // All other values...
            double dblPresComp = this.ConvertValue(a_uiValue);

            // This point is reached only when the low 16 bits of the raw value match none of the
            // three markers above; the upper bits play no part in those checks. When the flag is
            // set, the offset is taken off the converted value before scaling.
            if (a_bolUseOffset == true)
                dblPresComp = dblPresComp - this.Offset;

            // An exact zero skips all scaling and the non-linear step, so the result is 0 plus the
            // ground level when that is enabled.
            if (dblPresComp != 0)
            {
                // PCAL is scaled down by 10000 and kept as a float. The divisions below run in
                // double, so a zero PCAL or AmpGain gives an infinite or NaN result rather than an
                // exception.
                float fltPCAL = this.PCAL / 10000;
                dblPresComp /= fltPCAL;
                // For example, with a converted value of 2000, no offset, PCAL 20000 and AmpGain
                // 1000: 2000 / 2 = 1000, then 1000 / 1000 = 1, a normalised value that the Range
                // step below scales.
                dblPresComp /= this.AmpGain;

                // Copied into a double so the chain of multiplications below runs at double
                // precision.
                double dblNonLin = this.m_fltNonLinear;

                // Correction = NonLinear / 4096 / 100 × -8 × PCAL / 10000 × AmpGain × x × (x − 1),
                // where x is the normalised value, so it is zero when x is 0 or 1. For example,
                // NonLinear 409.6, PCAL 20000, AmpGain 1000 and x 0.5 give 0.001 × -8 × 2 × 1000 ×
                // 0.5 × -0.5 = 4.
                if (dblNonLin != 0)
                {
                    // Devide by 100 old buggy sensors will have the non-linear
                    // value defined as a percentage.
                    dblNonLin /= 4096;
                    dblNonLin /= 100;
                    dblNonLin *= -8.0;
                    dblNonLin *= (this.PCAL / (double)10000);
                    dblNonLin *= this.AmpGain;
                    dblNonLin *= dblPresComp;
                    dblNonLin *= (dblPresComp - 1);

                    // The corrected value is rebuilt from the a_uiValue parameter, not from the
                    // ConvertValue result. After that it is normalised again by PCAL and gain.
                    if (a_bolUseOffset == true)
                        dblPresComp = (a_uiValue - this.Offset) + dblNonLin;
                    else
                        dblPresComp = a_uiValue + dblNonLin;

                    // Recalc, as before...
                    dblPresComp /= ((double)this.PCAL / 10000);
                    // The rebuilt value is normalised by the same PCAL / 10000 and AmpGain as the
                    // first pass. Here PCAL is cast to double before dividing, whereas the first
                    // pass kept the quotient as a float.
                    dblPresComp /= this.AmpGain;
                }

                // Scales the normalised value by Range. Continuing the example, 1 × 350 = 350.
                dblPresComp *= this.Range;
            }

            // Ground level is added after Range scaling, so it is not divided by PCAL or AmpGain.
            // Skipping a zero ground level gives the same result as adding it. The three marker
            // returns above never reach this step.
            if (a_bolUseGrndLevel == true && this.GroundLevel != 0)
            {
                dblPresComp += this.GroundLevel;
            }

            return (dblPresComp);
        }

        /// <summary>
        /// Un-Calculates the pressure based on the value passed in.
        /// </summary>
        /// <param name="a_dblValue">The value to un-convert.</param>
        /// <param name="a_bolUseOffset">True/False based on whether this function should do figures
        /// using the offset.</param>
        /// <param name="a_bolUseGrndLevel">True/False based on whether this function should do figures
        /// using the ground level.</param>
        /// <returns>Int containing the converted value.</returns>
        public override int UnCalPressureValue(double a_dblValue, bool a_bolUseOffset, bool a_bolUseGrndLevel)
        {
            // Takes the absolute value and narrows it to float precision before widening back to
            // double. So -350 and 350 map to the same result, and digits beyond float precision
            // are dropped.
            double dblValue = Convert.ToSingle(System.Math.Abs(a_dblValue));


            // The steps run in the reverse order of CalPressureValue: ground level, Range, gain
            // and PCAL, the non-linear term, then offset. Taking the forward example back, 350
            // with ground level 0 and Range 350 gives 1, then 1 × 1000 × 2 = 2000.
            if (a_bolUseGrndLevel == true)
            {
                if (this.GroundLevel != 0)
                    dblValue -= this.GroundLevel;
            }

            // A zero Range gives infinity or NaN here, which makes the final Convert.ToInt32 throw
            // OverflowException.
            dblValue /= this.Range;

            // The correction is computed from the normalised value after dividing by Range, with
            // the same formula as CalPressureValue. With NonLinear at 0 it stays 0, and the
            // subtraction below has no effect.
            double dblNonLin = this.m_fltNonLinear;

            if (dblNonLin != 0)
            {
                dblNonLin /= 4096;
                dblNonLin /= 100;
                dblNonLin *= -8.0;
                dblNonLin *= (this.PCAL / (double)10000);
                dblNonLin *= this.AmpGain;
                dblNonLin *= dblValue;
                dblNonLin *= (dblValue - 1);
            }

            dblValue *= this.AmpGain;
            dblValue *= (this.PCAL / (double)10000);
            // Subtracting the correction mirrors its addition in CalPressureValue. With NonLinear
            // 409.6 and x 0.5 the correction is 4, so 0.5 × 1000 × 2 = 1000 becomes 996.
            dblValue -= dblNonLin;

            // Offset is added last because CalPressureValue takes it off first.
            if (a_bolUseOffset == true)
                dblValue += this.Offset;

            // Convert.ToInt32 rounds to the nearest integer, with halves going to the even
            // neighbour, so 2.5 gives 2 and 3.5 gives 4. Values outside the int range throw
            // OverflowException.
            return (Convert.ToInt32(dblValue));
        }
        #endregion
    }
    #endregion
}
