/*
 * Converts a head reading into a flow value for a full-width rectangular weir and marks the total
 * function as derived. Heads outside MinHead to MaxHead give NO_VALUE; others go through a closed
 * formula with a coefficient that grows linearly with head over crest height.
 */
using System;
using DalleRex.CommonData ;
using DalleRex.PrimeLog ;

namespace DalleRex.PrimeLogControl
{
	/// <summary>
	/// Summary description for RectangularWeir.
	/// </summary>
	public class RectangularWeir:AnalogueApplication
	{
		private float m_fltWidth;
		private float m_fltCrestHeight;
		private float m_fltMaxHead;
		private float m_fltMinHead;
		
		public float Width 
		{
			get { return m_fltWidth; }
			set { m_fltWidth = value; }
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
		#region		Constructors
		
		public RectangularWeir()
		{
			m_fltWidth = 1.0f ;
			m_fltCrestHeight = 1.0f ;
			m_fltMinHead		= 0.0f ;
			m_fltMaxHead		= 2.5f ;
		}
		
		
		public RectangularWeir(float a_fltWidth, float a_fltCrestHeight , float a_fltMaxHead , float a_fltMinHead  )
		{
			m_fltWidth = a_fltWidth ;
			m_fltCrestHeight	= a_fltCrestHeight ;
			m_fltMaxHead		= a_fltMaxHead ;
			m_fltMinHead		= a_fltMinHead ;
		}
		#endregion	
	
		//*****************************************************************************
		#region		Member functions
		//*****************************************************************************

		public override   double CalAppValue(double a_dblValue)
		{
			if(a_dblValue < m_fltMinHead || a_dblValue >m_fltMaxHead)
				return LoggingFunction.NO_VALUE;


			//See: http://www.hydro-international.com/files/ConsworksUsersManual.pdf
			//Rectangular flume:  Refer to figure 8.5
			double l_dblH = a_dblValue;
			double l_dblhP = l_dblH/m_fltCrestHeight ;
			// Zero head gives a zero coefficient and so zero flow; otherwise head 1 over crest 1
			// gives 0.19355 x 0.4 + 0.6 = 0.67742.
			double l_dblC0 = l_dblhP == 0 ? 0 : 0.193550 * (l_dblhP/2.5) + 0.6 ;

			double l_dblg2 = 2 * 9.8066 ;
			double l_dblb0  = m_fltWidth - 0.0009;
			double l_dblHPlus = l_dblH+0.001 ;
			
			//Calculate the Q term
			double l_dblQ = l_dblC0 ;
			l_dblQ *= (double)2/3 ;
			l_dblQ *= Math.Sqrt(l_dblg2) ;
			l_dblQ *= l_dblb0 ;
			// With the default width of 1 and head 1: 0.67742 x 2/3 x 4.4287 x 0.9991 x 1.001^1.5
			// is about 2.001, returned as about 2001.
			l_dblQ *= Math.Pow(l_dblHPlus, (double)3/2);
			
			// Refer to Consworks user manual eqn 8.23

			return l_dblQ * 1000 ;

		}
		
		/// <summary>
		/// Only FUNC_TOTAL is marked as derived here; other functions answer false as in the base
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


		#endregion


	}
}
