using System;
using DalleRex.CommonData ;
using DalleRex.PrimeLog ;

namespace DalleRex.PrimeLogControl
{
	/// <summary>
	/// Summary description for VNotchWeir.
	/// </summary>
	public class VNotchWeir:AnalogueApplication
	{
		private float m_fltChannelWidth;
		private float m_fltNotchAngle;
		private float m_fltCrestHeight;
		private float m_fltMaxHead;
		private float m_fltMinHead;
		
		public float ChannelWidth 
		{
			get { return m_fltChannelWidth; }
			set { m_fltChannelWidth = value; }
		}
		public float NotchAngle 
		{
			get { return m_fltNotchAngle; }
			set { m_fltNotchAngle = value; }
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
		#region
		public VNotchWeir()
		{																	
			m_fltChannelWidth = 1.0f;
			m_fltNotchAngle  =  90.0f;
			m_fltCrestHeight = 1.0f;
			m_fltMinHead	 = 0.0f;			
			m_fltMaxHead	 = 2.5f;						
		}
		
		public VNotchWeir(float a_fltChannelWidth, float a_fltNotchAngle, float a_fltCrestHeight, float a_fltMaxHead, float a_fltMinHead  )
		{                                                 							
			m_fltChannelWidth = a_fltChannelWidth ;
			m_fltNotchAngle = a_fltNotchAngle ;
			m_fltCrestHeight	= a_fltCrestHeight ;
			m_fltMaxHead		= a_fltMaxHead ;
			m_fltMinHead		= a_fltMinHead ;		

		}

		#endregion	
		
		//*****************************************************************************
		
		public override   double CalAppValue(double a_dblValue)
		{
			if(a_dblValue < m_fltMinHead || a_dblValue >m_fltMaxHead)
				return LoggingFunction.NO_VALUE;

			//See: ISO 1438:1980

			//Unit conversion factors


			double l_dblCfsToLitresPerSec = 28.339 ;
			// Metres to feet for the head and K. 28.339 turns ft3/s into L/s.
			double l_dblMetresToFeet = 3.28 ;
			double l_dblPi = 3.14159265359 ;

			double l_dblHead = a_dblValue * l_dblMetresToFeet ;




		   // The full angle; it is halved below. 
			double l_dblTheta = m_fltNotchAngle ;
			double l_dblC	  = LookupC(l_dblTheta);
			// Both table lookups take the full angle in degrees. K is scaled by the same
			// metre-to-foot factor as the head.
			double l_dblK     = LookupK(l_dblTheta)* l_dblMetresToFeet;

		   // Convert to radians. 
			l_dblTheta = l_dblTheta/180.0*l_dblPi;

		   // Calculate the flow
			a_dblValue = 4.28 * l_dblC ;
			// The halving happens here. Example: angle 90, head 0.3 m gives C 0.5779, K 0.0029 ft
			// and head 0.984 ft, so 4.28 * 0.5779 * 1 * 0.9869^2.5 = 2.393 ft3/s, about 67.8 L/s.
			a_dblValue *= Math.Tan(l_dblTheta/2);
			a_dblValue *= Math.Pow(l_dblHead+l_dblK, 2.5);
			
			// Convert ft3/s to L/s
			return a_dblValue * l_dblCfsToLitresPerSec ;
		}
		
		/// <summary>
		/// Interpolates in 5-degree steps by scanning down to the first key strictly below theta.
		/// Angles of 20 or less return the 20-degree value. Angles above 90 read past the table and
		/// throw.
		/// </summary>
		public double LookupK(double a_dblTheta)
		{
			doubleLookup[]  Lut = new doubleLookup[]
			{	new doubleLookup(  20.0 , .002723 ),	
				new doubleLookup(  25.0 , .002407 ),
				new doubleLookup(  30.0 , .002129 ),	
				new doubleLookup(  35.0 , .001887 ),
				new doubleLookup(  40.0 , .001678 ),	
				new doubleLookup(  45.0 , .001500 ),
				new doubleLookup(  50.0 , .001350 ),	
				new doubleLookup(  55.0 , .001227 ),
				new doubleLookup(  60.0 , .001127 ),	
				new doubleLookup(  65.0 , .001048 ),
				new doubleLookup(  70.0 , .000987 ),	
				new doubleLookup(  75.0 , .000943 ),
				new doubleLookup(  80.0 , .000913 ),	
				new doubleLookup(  85.0 , .000894 ),
				new doubleLookup(  90.0 , .000885)
			} ;

			double l_dblDifference=0;

			int intIndex = Lut.Length - 1;
			while(intIndex>=0)
			{
				l_dblDifference = a_dblTheta - Lut[intIndex].Param1;

				if(l_dblDifference>0)
				{
					break;
				}
				intIndex--;

			}
			if(intIndex < 0)
				return .002723;

			// Calculate the fractional part of the difference
			l_dblDifference  = l_dblDifference / (Lut[intIndex+1].Param1-Lut[intIndex].Param1);


			return Lut[intIndex].Param2 + ((Lut[intIndex+1].Param2-Lut[intIndex].Param2) * l_dblDifference);

		}
		
		/// <summary>
		/// Uses the same scan and limits as LookupK: angles of 20 or less give the 20-degree value,
		/// and angles above 90 throw.
		/// </summary>
		private double LookupC(double a_dblTheta)
		{
			double l_dblDifference = 0;

			doubleLookup[]  Lut = new doubleLookup[]
			{	new doubleLookup(  20.0 , .5921 ),	
				new doubleLookup(  25.0 , .5891 ),
				new doubleLookup(  30.0 , .5864 ),	
				new doubleLookup(  35.0 , .5840 ),
				new doubleLookup(  40.0 , .5820 ),	
				new doubleLookup(  45.0 , .5802 ),
				new doubleLookup(  50.0 , .5787 ),	
				new doubleLookup(  55.0 , .5775 ),
				new doubleLookup(  60.0 , .5767 ),	
				new doubleLookup(  65.0 , .5761 ),
				new doubleLookup(  70.0 , .5759 ),	
				new doubleLookup(  75.0 , .5759 ),
				new doubleLookup(  80.0 , .5763 ),	
				new doubleLookup(  85.0 , .5769 ),
				new doubleLookup(  90.0 , .5779)
			} ;

			int intIndex = Lut.Length - 1;

			while(intIndex>=0)
			{
				l_dblDifference = a_dblTheta - Lut[intIndex].Param1;

				if(l_dblDifference>0)
				{
					break;
				}
				intIndex--;
			}
			if(intIndex < 0)
				return .5921;
			
			// Calculate the fractional part of the difference
			l_dblDifference  = l_dblDifference / (Lut[intIndex+1].Param1-Lut[intIndex].Param1);

			return Lut[intIndex].Param2 + ((Lut[intIndex+1].Param2-Lut[intIndex].Param2) * l_dblDifference);

		}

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
