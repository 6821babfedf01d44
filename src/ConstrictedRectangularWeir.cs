/*
 * Converts a head reading into a flow value for a rectangular notch narrower than its channel, and
 * marks the total function as derived. CalAppValue rejects heads outside MinHead to MaxHead, then
 * takes two coefficients from interpolated tables keyed on notch width over channel width:
 * LookupCe also depends on head over crest height, while LookupKb gives a width correction. The
 * constructors and properties only store the five dimensions, and nothing checks them until
 * CalAppValue runs.
 */
using System;

using DalleRex.CommonData ;
using DalleRex.PrimeLog ;

namespace DalleRex.PrimeLogControl
{
	/// <summary>
	/// Summary description for ConstrictedRectangularWeir.
	/// </summary>
	public class ConstrictedRectangularWeir:AnalogueApplication
	{
		private float m_fltChannelWidth;
		private float m_fltNotchWidth;
		private float m_fltCrestHeight;
		private float m_fltMaxHead;
		private float m_fltMinHead;

		public float ChannelWidth 
		{
			get { return m_fltChannelWidth; }
			set { m_fltChannelWidth = value; }
		}
		public float NotchWidth 
		{
			get { return m_fltNotchWidth; }
			set { m_fltNotchWidth = value; }
		}
		public float CrestHeight 
		{
			get { return m_fltCrestHeight; }
			set { m_fltCrestHeight = value; }
		}
		public float MaxHead 
		{
			get { return m_fltMaxHead; }
			set { m_fltMaxHead = value; }
		}
		public float MinHead 
		{
			get { return m_fltMinHead; }
			set { m_fltMinHead = value; }
		}
		//*****************************************************************************
		#region		Constructors

		public ConstrictedRectangularWeir()
		{
			// Defaults give a notch-to-channel ratio of 1/2 and accept heads from 0 to 2.5.
			m_fltNotchWidth = 1.0f ;
			m_fltCrestHeight = 1.0f ;
			m_fltMinHead		= 0.0f ;
			m_fltMaxHead		= 2.5f ;
			m_fltChannelWidth = 2.0f ;
		}
		
		
		public ConstrictedRectangularWeir(float a_fltChannelWidth, float a_fltNotchWidth, float a_fltCrestHeight , float a_fltMaxHead , float a_fltMinHead  )
		{
			m_fltChannelWidth = a_fltChannelWidth ;
			m_fltNotchWidth = a_fltNotchWidth ;
			m_fltCrestHeight	= a_fltCrestHeight ;
			m_fltMaxHead		= a_fltMaxHead ;
			m_fltMinHead		= a_fltMinHead ;
		}
		#endregion	
		//*****************************************************************************

		public override double CalAppValue(double a_dblValue)
		{
			// Both bounds are inclusive, so a head exactly equal to MinHead or MaxHead is
			// converted.
			if(a_dblValue < m_fltMinHead || a_dblValue >m_fltMaxHead)
				return LoggingFunction.NO_VALUE;

			// See http://www.hydro-international.com/files/ConsworksUsersManual.pdf
			//	Constricted rectangular flume:  Refer to figure 8.5

			double dblH = a_dblValue ;
			double dblhP = dblH / m_fltCrestHeight ;


			// Calculate the Ce term

			/*
			 * Refer to eqn 8.32
			 * */

			
			double dbl2g = 2 * 9.8066 ;
			
			double dblH1 = dblH + 0.001 ;

			// Both lookup tables are keyed on this ratio from 0 to 1. A notch wider than the
			// channel makes LookupKb read past its table and throw IndexOutOfRangeException.
			double dblbB = m_fltNotchWidth / m_fltChannelWidth ;



			double dblCe = LookupCe(dblbB,dblhP);

			// Calculate the KbC term
			// Refer to Consworks user manual fig 8.9
			// eqn (8.33)


			double dblKbC = LookupKb(dblbB) ;


			//Calculate the QC term
			
			double l_dblQ = dblCe ;
			// With the defaults and a head of 1, Ce is about 0.6034 and Kb is 0.003064, so Q is
			// 0.6034 x 2/3 x 4.4287 x 1.003064 x 1.001^1.5, about 1.790, returned as about 1790
			// after the final scaling by 1000.
			l_dblQ *= (double)2/3 ;
			l_dblQ *= Math.Sqrt(dbl2g) ;
			// The table value widens the notch width before the head term is applied.
			l_dblQ *= m_fltNotchWidth+dblKbC ;
			l_dblQ *= Math.Pow(dblH1, (double)3/2);



			return l_dblQ *1000 ;
		}

		/// <summary>
		/// Scans down from the last key to the first one strictly below the ratio and interpolates
		/// linearly toward the next key. For 0.5 the scan stops at 0.45, the fraction is 0.05 /
		/// 0.05 = 1, and the result is .003064, the 0.5 entry.
		/// </summary>
		public double LookupKb(double a_dblbB)
		{
							double l_dblDifference = 0;

					doubleLookup[]  Lut = new doubleLookup[]
					{
						new doubleLookup( 0.0  ,  .002398 ),
						new doubleLookup( 0.05 ,  .002340 ),
						new doubleLookup( 0.1  ,  .002338 ),
						new doubleLookup( 0.15 ,  .002363 ),
						new doubleLookup( 0.2  ,  .002400 ),
						new doubleLookup( 0.25 ,  .002446 ),
						new doubleLookup( 0.3  ,  .002504 ),
						new doubleLookup( 0.35 ,  .002585 ),
						new doubleLookup( 0.4  ,  .002700 ),
						new doubleLookup( 0.45 ,  .002858 ),
						new doubleLookup( 0.5  ,  .003064 ),
						new doubleLookup( 0.55 ,  .003316 ),
						new doubleLookup( 0.6  ,  .003600 ),
						new doubleLookup( 0.65 ,  .003887 ),
						new doubleLookup( 0.7  ,  .004131 ),
						new doubleLookup( 0.75 ,  .004266 ),
						new doubleLookup( 0.8  ,  .004200 ),
						new doubleLookup( 0.85 ,  .003816 ),
						new doubleLookup( 0.9  ,  .002966 ),
						new doubleLookup( 0.95 ,  .001467 ),
						new doubleLookup( 1.0  , -.000900 )


					} ;
					int intIndex = Lut.GetUpperBound(0);
					while(intIndex>0)
					{
						l_dblDifference = a_dblbB - Lut[intIndex].Param1;

						if(l_dblDifference>0)
						{
							break;
						}
						intIndex--;
					}
					// The scan never tests index 0, so any ratio of 0.05 or less ends here and
					// gets this fixed value instead of an interpolated one.
					if(intIndex == 0)
						return .0024500 ;

					// Calculate the fractional part of the difference
					l_dblDifference  = l_dblDifference / ( Lut[intIndex+1].Param1-Lut[intIndex].Param1);


					return Lut[intIndex].Param2 + ((Lut[intIndex+1].Param2-Lut[intIndex].Param2) * l_dblDifference);

		}

		/// <summary>
		/// Each row holds a line in head over crest height, with the value Param1 plus Param2 times
		/// hP / 2.5. Rows sit at steps of 1/40 in the width ratio, and the result is interpolated
		/// between the two rows around the ratio.
		/// </summary>
		public double LookupCe(double a_dblbB, double a_dblhP)
		{
			doubleLookup[]
				Lut = new doubleLookup[]
				{
					new doubleLookup(0.5859  ,  -0.0026	),
					new doubleLookup(0.5862  ,  -0.0043	),
					new doubleLookup(0.5865  ,  -0.0058	),
					new doubleLookup(0.5869  ,  -0.0070	),
					new doubleLookup(0.5872  ,  -0.0077	),
					new doubleLookup(0.5876  ,  -0.0082	),
					new doubleLookup(0.5879  ,  -0.0083	),
					new doubleLookup(0.5882  ,  -0.0080	),
					new doubleLookup(0.5886  ,  -0.0075	),
					new doubleLookup(0.5889  ,  -0.0065	),
					new doubleLookup(0.5893  ,  -0.0053	),
					new doubleLookup(0.5896  ,  -0.0036	),
					new doubleLookup(0.5899  ,  -0.0016	),
					new doubleLookup(0.5903  ,   0.0006	),
					new doubleLookup(0.5906  ,   0.0034	),
					new doubleLookup(0.5910  ,   0.0063	),
					new doubleLookup(0.5913  ,   0.0097	),
					new doubleLookup(0.5916  ,   0.0135	),
					new doubleLookup(0.5920  ,   0.0175	),
					new doubleLookup(0.5923  ,   0.0219	),
					new doubleLookup(0.5927  ,   0.0267	),
					new doubleLookup(0.5930  ,   0.0318	),
					new doubleLookup(0.5933  ,   0.0373	),
					new doubleLookup(0.5937  ,   0.0430	),
					new doubleLookup(0.5940  ,   0.0492	),
					new doubleLookup(0.5944  ,   0.0557	),
					new doubleLookup(0.5947  ,   0.0626	),
					new doubleLookup(0.5951  ,   0.0697	),
					new doubleLookup(0.5954  ,   0.0773	),
					new doubleLookup(0.5957  ,   0.0852	),
					new doubleLookup(0.5961  ,   0.0934	),
					new doubleLookup(0.5964  ,   0.1020	),
					new doubleLookup(0.5968  ,   0.1109	),
					new doubleLookup(0.5971  ,   0.1202	),
					new doubleLookup(0.5975  ,   0.1298	),
					new doubleLookup(0.5978  ,   0.1398	),
					new doubleLookup(0.5981  ,   0.1502	),
					new doubleLookup(0.5985  ,   0.1608	),
					new doubleLookup(0.5988  ,   0.1719	),
					new doubleLookup(0.5992  ,   0.1832	),
					new doubleLookup(0.5995  ,   0.1949	),
					new doubleLookup(0.5995  ,   0.1949	)
				} ;

			// A ratio of 0.5 gives row 20 with fraction 0; with hP = 1 that is 0.5927 + 0.0267 x
			// 0.4, about 0.6034.
			a_dblbB *= 40;
			int intRow = (int)a_dblbB;
			a_dblbB -= intRow; // bB of exactly 1.0 gives row 40 with fraction 0, hence the repeated last row

			double low = Lut[intRow].Param2 * (a_dblhP / 2.5) + Lut[intRow].Param1;
			double high = Lut[intRow+1].Param2 * (a_dblhP / 2.5) + Lut[intRow+1].Param1;

			return low + (high - low) * a_dblbB ;
		}
		
		/// <summary>
		/// Only FUNC_TOTAL is marked as derived, so minimum and maximum answer false as in the base
		/// class.
		/// </summary>
		public override bool Derived(enLogFuncType a_enFuncType)
		{
			if (a_enFuncType == enLogFuncType.FUNC_TOTAL)
				//Override the function
				return true ;

			//Don't override the function
			return false ;
		}

	}
}
