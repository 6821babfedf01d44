using System;
using DalleRex.CommonData ;

namespace DalleRex.PrimeLogControl
{
	/// <summary>
	/// Venturi flume (critical depth flume): flow in L/s from the upstream head in metres.
	/// </summary>
	public class VenturiChannel:AnalogueApplication
	{
		private float m_fltCoeffInVel;
		private float m_fltCoeffWallFric;
		private float m_fltChannelWidth;
		private float m_fltMaxHead;
		private float m_fltMinHead;

		/// <summary>Coefficient of approach (inlet) velocity.</summary>
		public float CoeffInVel 
		{
			get { return m_fltCoeffInVel; }
			set { m_fltCoeffInVel = value; }
		}
		/// <summary>Coefficient of wall friction (discharge coefficient).</summary>
		public float CoeffWallFric 
		{
			get { return m_fltCoeffWallFric; }
			set { m_fltCoeffWallFric = value; }
		}
		/// <summary>Throat width in metres.</summary>
		public float ChannelWidth 
		{
			get { return m_fltChannelWidth; }
			set { m_fltChannelWidth = value; }
		}
		/// <summary>Highest head in metres that gives a flow.</summary>
		public float MaxHead 
		{
			get { return m_fltMaxHead; }
			set { m_fltMaxHead = value; }
		}
		/// <summary>Lowest head in metres that gives a flow.</summary>
		public float MinHead 
		{
			get { return m_fltMinHead; }
			set { m_fltMinHead = value; }
		}

		//*****************************************************************************
		#region		Constructors

		public VenturiChannel()
		{
			m_fltCoeffInVel = 1.0f ;
			m_fltCoeffWallFric = 1.0f ;
			m_fltChannelWidth = 1.0f ;
			m_fltMinHead		= 0.0f ;
			m_fltMaxHead		= 2.5f ;
		}

		public VenturiChannel(float a_fltCoeffInVel, float a_fltCoeffWallFric, float a_fltChannelWidth, float a_fltMaxHead, float a_fltMinHead)
		{
			m_fltCoeffInVel = a_fltCoeffInVel ;
			m_fltCoeffWallFric = a_fltCoeffWallFric ;
			m_fltChannelWidth = a_fltChannelWidth ;
			m_fltMaxHead		= a_fltMaxHead ;
			m_fltMinHead		= a_fltMinHead ;
		}
		#endregion
		//*****************************************************************************

		/// <summary>
		/// Q = Cv * Cd * (2/3)^1.5 * sqrt(g) * b * h^1.5 in m3/s, times 1000 for L/s (ISO 4359
		/// form). Heads outside MinHead..MaxHead give NO_VALUE. Example: b 1, Cv 1, Cd 1, head 0.5
		/// gives 0.5443 * 3.1316 * 0.3536 = 0.603 m3/s, about 603 L/s.
		/// </summary>
		public override double CalAppValue(double a_dblValue)
		{
			if(a_dblValue < m_fltMinHead || a_dblValue >m_fltMaxHead)
				return LoggingFunction.NO_VALUE;

			double l_dblQ = m_fltCoeffInVel ;
			l_dblQ *= m_fltCoeffWallFric ;
			l_dblQ *= Math.Pow((double)2/3, 1.5) ;
			l_dblQ *= Math.Sqrt(9.8066) ;
			l_dblQ *= m_fltChannelWidth ;
			l_dblQ *= Math.Pow(a_dblValue, 1.5) ;

			return l_dblQ * 1000 ;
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
