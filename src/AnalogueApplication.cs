/*
 * Supplies the behaviour that analogue application classes inherit unless they override it:
 * readings pass through CalAppValue and UnCalAppValue unchanged, Derived answers false, and
 * DeriveValues rebuilds a minimum, maximum or total series from an average series. DeriveValues
 * clears the destination, walks the average readings at the average interval and groups them into
 * buckets at the destination interval. It appends one value per completed bucket, with both
 * intervals first looked up in the shared PLUtility.Instance.MeasureInterval table.
 */
using System;

using DalleRex.CommonData ;
using DalleRex.PrimeLog ;
using DalleRex.CommonLib ;
namespace DalleRex.PrimeLogControl
{
	/// <summary>
	///  Base class for all Analogue applications.
	/// </summary>
	public class AnalogueApplication
	{
		public AnalogueApplication()
		{
		}
		//*****************************************************************************
		
		public virtual double CalAppValue(double a_dblValue)
		{
			return a_dblValue;
		}

		public virtual double UnCalAppValue(double a_dblValue)
		{
			return a_dblValue;
		}

		
		//*****************************************************************************
		
		public virtual bool Derived(enLogFuncType a_enFuncType)
		{
			return false;
		}
		
		// If a value is derived (ie Function <> AVERAGE) then the caller should call this function
		// to derive the correct value based on the raw data
		// For example for this call is made for the FUNC_MINIMUM, FUNC_MAXIMUM and FUNC_TOTAL functions
		//
		public virtual int DeriveValues( LoggerData a_objAverage, LoggerData a_objDest)
		{
			// Clear the destination values
			a_objDest.ClearAllData();

			// Get the measureInterval in seconds
			int	iAverageIntervalSeconds;
			int iDestIntervalSeconds;
			// A nonzero phantom interval takes precedence over the logger's own interval; either
			// way the value is a key into the MeasureInterval table, not yet a count of seconds.
			if(a_objAverage.PhantomMeasurementInterval == 0)
				iAverageIntervalSeconds = a_objAverage.MeasurementInterval;
			else
				iAverageIntervalSeconds = a_objAverage.PhantomMeasurementInterval;

			if(a_objDest.PhantomMeasurementInterval == 0)
				iDestIntervalSeconds = a_objDest.MeasurementInterval;
			else
				iDestIntervalSeconds = a_objDest.PhantomMeasurementInterval;


			// Only the average interval is converted here, while the destination interval is
			// converted inside each case. An average interval that converts to 0 leaves the
			// destination empty.
			iAverageIntervalSeconds = Convert.ToInt32 (PLUtility.Instance.MeasureInterval[iAverageIntervalSeconds].MeasureSeconds) ;

			// The destination's function type picks the fold; any type other than minimum, maximum
			// or total leaves the destination cleared.
			switch(a_objDest.LoggingFunctionType)
			{
				case enLogFuncType.FUNC_MINIMUM:
					if (iAverageIntervalSeconds > 0)
					{
						iDestIntervalSeconds = Convert.ToInt32 (PLUtility.Instance.MeasureInterval[iDestIntervalSeconds].MeasureSeconds) ;
						if (iDestIntervalSeconds > 0)
						{
							uint start = a_objAverage.Start;
							uint endtime = a_objDest.Start;
							int i = 0;
							// With no destination start, the first bucket ends at the next
							// multiple of the destination interval after the first reading: start
							// 1000 with interval 900 gives 1000 + 900 - 100 = 1800, and a start of
							// exactly 900 also gives 1800.
							if (endtime == 0)
								endtime = (uint)(start+iDestIntervalSeconds-(start%iDestIntervalSeconds));
							for ( ; i < a_objAverage.Readings; )
							{
								double minValue = Logger.FLT_MAX;
								// Readings are timed at start plus i average intervals, and one
								// taken exactly at endtime still joins the bucket: with 300
								// seconds, readings at 1000, 1300 and 1600 fill the bucket ending
								// 1800, and 1900 opens the next.
								while ((start <= endtime) && (i < a_objAverage.Readings))
								{
									double dblDatum =  a_objAverage.Data[i];
									// NO_VALUE readings are skipped, so a bucket holding only
									// NO_VALUE readings is appended with FLT_MAX.
									if (dblDatum != LoggingFunction.NO_VALUE && minValue > dblDatum)
									{
										minValue = dblDatum;
									}

									i++;
									start = (uint)(start+iAverageIntervalSeconds);
								}
								
								// Only a bucket whose end time was passed is written, stamped with
								// that end time; when readings run out first, the final partial
								// bucket is dropped.
								if (start > endtime)	
								{
									a_objDest.AppendData(minValue ,endtime) ;								
								}

								endtime = (uint)(endtime+iDestIntervalSeconds);
							}
						}
					}
					break;
				case enLogFuncType.FUNC_MAXIMUM:
					if (iAverageIntervalSeconds > 0)
					{
						iDestIntervalSeconds = Convert.ToInt32 (PLUtility.Instance.MeasureInterval[iDestIntervalSeconds].MeasureSeconds) ;
						if (iDestIntervalSeconds > 0)
						{
							uint start = a_objAverage.Start;
							uint endtime = a_objDest.Start;
							int i = 0;
							if (endtime == 0)
								endtime = (uint)(start+iDestIntervalSeconds-(start%iDestIntervalSeconds));
							for ( ; i < a_objAverage.Readings; )
							{
								double maxValue = -Logger.FLT_MAX;
								while ((start <= endtime) && (i < a_objAverage.Readings))
								{
									double dblDatum = a_objAverage.Data[i];
									if (dblDatum != LoggingFunction.NO_VALUE && maxValue < dblDatum)
									{
										maxValue = dblDatum;
									}
									i++;
									start = (uint)(start+iAverageIntervalSeconds);
								}
								
								if (start > endtime)	
								{
									a_objDest.AppendData(maxValue,endtime) ;								
								}
								endtime = (uint)(endtime + iDestIntervalSeconds);
							}
						}
					} 
					break;
				case enLogFuncType.FUNC_TOTAL:
					if (iAverageIntervalSeconds > 0)
					{
						iDestIntervalSeconds = Convert.ToInt32 (PLUtility.Instance.MeasureInterval[iDestIntervalSeconds].MeasureSeconds) ;
						if (iDestIntervalSeconds > 0)
						{
							uint start = a_objAverage.Start;
							uint endtime = a_objDest.Start;
							int i = 0;
							if (endtime == 0)
								endtime = (uint)(start+iDestIntervalSeconds-(start%iDestIntervalSeconds));
							for ( ; i < a_objAverage.Readings; )
							{
								double totalValue = 0.0;
								while ((start <= endtime) && (i < a_objAverage.Readings))
								{
									double dblDatum = a_objAverage.Data[i];
									// Ignore bad values
									if (dblDatum != LoggingFunction.NO_VALUE)
									{
										totalValue = totalValue + dblDatum;
									}
									i++;
									start = (uint)(start+iAverageIntervalSeconds);
								}
								
								if (start > endtime)	
								{

									a_objDest.AppendData(totalValue,endtime) ;								
								}
								endtime = (uint)(endtime+iDestIntervalSeconds);
							}
						}
					}
					break;
				
			}
			
			return 0;
		}

	}
}
