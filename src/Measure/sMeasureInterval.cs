using System.Resources;
using System.Reflection;

namespace DalleRex.PrimeLogControl.Measure
{
	#region "s classes" aka Datatypes aka records
	/// <summary>
	/// This structure has the Measure interval information.
	/// </summary>
	public class sMeasureInterval
	{
		private long m_lngMeasSeconds;
		private string m_strText;
		private int m_intAnaSampPer;

		/// <summary>
		/// The Constructor. It needs to be passed every item because there is no empty constructor.
		/// </summary>
		/// <param name="a_lngMeasSeconds">In seconds</param>
		/// <param name="a_strText">In the specified language</param>
		/// <param name="a_intAnaSampPer">How many analogue samples to take e.g. 10%</param>
		public sMeasureInterval(long a_lngMeasSeconds, string a_strText, int a_intAnaSampPer)
		{
			m_lngMeasSeconds	= a_lngMeasSeconds;
			m_strText			= a_strText;
			m_intAnaSampPer		= a_intAnaSampPer;
		}
		public long MeasureSeconds
		{
			get{return m_lngMeasSeconds;}
			set{m_lngMeasSeconds=value;}
		}
		public string Text
		{
			get{return m_strText;}
			set{m_strText=value;}
		}
		public int AnalogueSamplePercentage
		{
			get{return m_intAnaSampPer;}
			set{m_intAnaSampPer=value;}
		}
		/// <summary>
		/// A new array and ResourceManager are built on every read, so changes to one returned
		/// array never show in the next.
		/// </summary>
		public static sMeasureInterval[] Intervals
		{
			get
			{
				// GetString returns null for a missing resource name, which would leave that
				// entry's Text null.
				ResourceManager	resourceManager = 
					new ResourceManager("PrimeLogControl.Language"
															,Assembly.GetExecutingAssembly());

				// Callers index this array by position, so entries must stay in order and count;
				// the trailing comments give each entry's index.
				sMeasureInterval[] arrMeasInts =
					new sMeasureInterval[26]	{ new sMeasureInterval(    0, resourceManager.GetString("srNotset")	,  0)	// Valid index 0
												, new sMeasureInterval(    1, resourceManager.GetString("sr1sec")	, 10)	// Valid index 1
												, new sMeasureInterval(    2, resourceManager.GetString("sr2sec")	,  1)	// Valid index 2
												, new sMeasureInterval(    3, resourceManager.GetString("sr3sec")	,  1)	// Valid index 3
												, new sMeasureInterval(    4, resourceManager.GetString("sr4sec")	,  1)	// Valid index 4
												, new sMeasureInterval(    5, resourceManager.GetString("sr5sec")	,  1)	// Valid index 5
												, new sMeasureInterval(   10, resourceManager.GetString("sr10sec")	,  2)	// Valid index 6
												, new sMeasureInterval(   15, resourceManager.GetString("sr15sec")	,  3)	// Valid index 7
												, new sMeasureInterval(   20, resourceManager.GetString("sr20sec")	,  4)	// Valid index 8
												, new sMeasureInterval(   30, resourceManager.GetString("sr30sec")	,  6)	// Valid index 9
												, new sMeasureInterval(   60, resourceManager.GetString("sr1min")	,  8)	// Valid index 10
												, new sMeasureInterval(  120, resourceManager.GetString("sr2min")	, 10)	// Valid index 11
												, new sMeasureInterval(  180, resourceManager.GetString("sr3min")	, 11)	// Valid index 12
												, new sMeasureInterval(  240, resourceManager.GetString("sr4min")	, 11)	// Valid index 13
												, new sMeasureInterval(  300, resourceManager.GetString("sr5min")	, 12)	// Valid index 14
												, new sMeasureInterval(  600, resourceManager.GetString("sr10min")	, 13)	// Valid index 15
												, new sMeasureInterval(  900, resourceManager.GetString("sr15min")	, 14)	// Valid index 16
												, new sMeasureInterval( 1200, resourceManager.GetString("sr20min")	, 15)	// Valid index 17
												, new sMeasureInterval( 1800, resourceManager.GetString("sr30min")	, 16)	// Valid index 18
												, new sMeasureInterval( 3600, resourceManager.GetString("sr1hour")	, 16)	// Valid index 19
												, new sMeasureInterval( 7200, resourceManager.GetString("sr2hour")	, 16)	// Valid index 20
												, new sMeasureInterval(10800, resourceManager.GetString("sr3hour")	, 16)	// Valid index 21
												, new sMeasureInterval(14400, resourceManager.GetString("sr4hour")	, 16)	// Valid index 22
												, new sMeasureInterval(21600, resourceManager.GetString("sr6hour")	, 18)	// Valid index 23
												, new sMeasureInterval(43200, resourceManager.GetString("sr12hour")	, 18)	// Valid index 24
												, new sMeasureInterval(86400, resourceManager.GetString("sr24hour")	, 18)	// Valid index 25
												};

				return (arrMeasInts);
			}
		}
	}
	#endregion
}
