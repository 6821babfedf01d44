/*
 * Supplies the pressure sensor ratings as pairs of display text and enAnaSens value, from
 * PRES_1POINT5BAR up to PRES_60BAR in ascending order. Each read of PressureRatings loads the
 * language resources and builds a new 14-entry array. When
 * Valmebex.Utilities.ADSUtilities.IsADSVersion returns true, the texts come from
 * CreateADSDescription; otherwise each rating has its own resource string. Both branches hold the
 * same enAnaSens values in the same order, so an index picks the same sensor in either mode.
 */
using System;
using System.Reflection;

namespace DalleRex.PrimeLogControl.Measure
{
	#region "s classes" aka Datatypes aka records
	/// <summary>
	/// This structure has the pressure rating information.
	/// </summary>
	public class sPressureRating
	{
		/// <summary>
		/// Text shown for the rating, taken from the resources or built by CreateADSDescription;
		/// ResourceManager.GetString gives null for a missing key, so this can be null.
		/// </summary>
		private string		m_strRatingDesc;
		/// <summary>
		/// The sensor this rating selects, which is not the array position: index 0 holds
		/// PRES_1POINT5BAR, whose enum value is 5, and index 13 holds PRES_60BAR, whose value is
		/// 18.
		/// </summary>
		private enAnaSens	m_enSenseIndex;

		/// <summary>
		/// The Constructor. It needs to be passed every item because there is no empty constructor.
		/// </summary>
		/// <param name="a_strRatingDesc">In the specified language</param>
		/// <param name="a_enSenseIndex">Index in array</param>
		public sPressureRating(string a_strRatingDesc, enAnaSens a_enSenseIndex)
		{
			m_strRatingDesc = a_strRatingDesc;
			m_enSenseIndex = a_enSenseIndex;
		}
		public string RatingDescription
		{
			get{return m_strRatingDesc;}
			set{m_strRatingDesc=value;}
		}
		public enAnaSens SenseIndex
		{
			get{return m_enSenseIndex;}
			set{m_enSenseIndex=value;}
		}
		/// <summary>
		/// Returns a new array on every call, so changing an entry through the setters does not
		/// carry over to later reads.
		/// </summary>
		public static sPressureRating[] PressureRatings
		{
			get
			{
				System.Resources.ResourceManager	resourceManager 
					= new System.Resources.ResourceManager("PrimeLogControl.Language", 
															Assembly.GetExecutingAssembly() );

				sPressureRating[] arrPressRatings = null;

				if (Valmebex.Utilities.ADSUtilities.IsADSVersion())
				{
					// Ratings here are given in bar and converted only for display, so a new
					// rating must go into both arrays at the same position to keep the
					// index-to-sensor mapping equal in both modes.
					arrPressRatings = new sPressureRating[14]
					{	new sPressureRating(CreateADSDescription(1.5, resourceManager),	enAnaSens.PRES_1POINT5BAR)	// Position 0 where it would be called 1Point5Bar
						, new sPressureRating(CreateADSDescription(2, resourceManager), enAnaSens.PRES_2BAR)		
						, new sPressureRating(CreateADSDescription(3, resourceManager), enAnaSens.PRES_3BAR)
						, new sPressureRating(CreateADSDescription(3.5, resourceManager), enAnaSens.PRES_3POINT5BAR)
						, new sPressureRating(CreateADSDescription(5, resourceManager), enAnaSens.PRES_5BAR)
						, new sPressureRating(CreateADSDescription(7, resourceManager), enAnaSens.PRES_7BAR)
						, new sPressureRating(CreateADSDescription(10, resourceManager), enAnaSens.PRES_10BAR)
						, new sPressureRating(CreateADSDescription(15, resourceManager), enAnaSens.PRES_15BAR)
						, new sPressureRating(CreateADSDescription(16, resourceManager), enAnaSens.PRES_16BAR)
						, new sPressureRating(CreateADSDescription(20, resourceManager), enAnaSens.PRES_20BAR)
						, new sPressureRating(CreateADSDescription(25, resourceManager), enAnaSens.PRES_25BAR)
						, new sPressureRating(CreateADSDescription(30, resourceManager), enAnaSens.PRES_30BAR)
						, new sPressureRating(CreateADSDescription(35, resourceManager), enAnaSens.PRES_35BAR)
						, new sPressureRating(CreateADSDescription(60, resourceManager), enAnaSens.PRES_60BAR)
					};
				}
				else
				{
					arrPressRatings = new sPressureRating[14]
						{	new sPressureRating(resourceManager.GetString("sr1Point5Bar")	,		enAnaSens.PRES_1POINT5BAR)	// Position 0 where it would be called 1Point5Bar
							, new sPressureRating(resourceManager.GetString("sr2Bar")		, enAnaSens.PRES_2BAR)		
							, new sPressureRating(resourceManager.GetString("sr3Bar")		, enAnaSens.PRES_3BAR)
							, new sPressureRating(resourceManager.GetString("sr3Point5Bar")	, enAnaSens.PRES_3POINT5BAR)
							, new sPressureRating(resourceManager.GetString("sr5Bar")		, enAnaSens.PRES_5BAR)
							, new sPressureRating(resourceManager.GetString("sr7Bar")		, enAnaSens.PRES_7BAR)
							, new sPressureRating(resourceManager.GetString("sr10Bar")		, enAnaSens.PRES_10BAR)
							, new sPressureRating(resourceManager.GetString("sr15Bar")		, enAnaSens.PRES_15BAR)
							, new sPressureRating(resourceManager.GetString("sr16Bar")		, enAnaSens.PRES_16BAR)
							, new sPressureRating(resourceManager.GetString("sr20Bar")		, enAnaSens.PRES_20BAR)
							, new sPressureRating(resourceManager.GetString("sr25Bar")		, enAnaSens.PRES_25BAR)
							, new sPressureRating(resourceManager.GetString("sr30Bar")		, enAnaSens.PRES_30BAR)
							, new sPressureRating(resourceManager.GetString("sr35Bar")		, enAnaSens.PRES_35BAR)
							, new sPressureRating(resourceManager.GetString("sr60Bar")		, enAnaSens.PRES_60BAR)
						};
				}
										
				return (arrPressRatings);
			}
		}

		/// <summary>
		/// {0:F2} formats with the current culture, so the decimal separator follows it; 1.5 bar,
		/// for example, is converted first, then rounded to two places and followed by a space and
		/// the srPSI text.
		/// </summary>
		private static string CreateADSDescription(double a_dblBarValue, System.Resources.ResourceManager resourceManager)
		{
			// The value goes through ConvertUnits from BAR to DS_PSI and is shown with two
			// decimals, followed by the srPSI resource text.
			return string.Format("{0:F2} {1}", DalleRex.CommonData.DataUnitsType.ConvertUnits(a_dblBarValue, DalleRex.CommonData.DataUnitsEnum.BAR, DalleRex.CommonData.DataUnitsEnum.DS_PSI), resourceManager.GetString("srPSI"));
		}
	}
	#endregion
}
