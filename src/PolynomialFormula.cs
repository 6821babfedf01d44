using System;
using DalleRex.CommonData ;

namespace DalleRex.PrimeLogControl
{
	/// <summary>
	/// Flow from head by a user polynomial: Q = A + B*h + C*h^2 + D*h^N.
	/// </summary>
	public class PolynomialFormula:AnalogueApplication
	{
		private float m_fltA;
		private float m_fltB;
		private float m_fltC;
		private float m_fltD;
		private float m_fltN;
		private float m_fltMaxHead;
		private float m_fltMinHead;

		/// <summary>Constant term.</summary>
		public float A 
		{
			get { return m_fltA; }
			set { m_fltA = value; }
		}
		/// <summary>Coefficient of h.</summary>
		public float B 
		{
			get { return m_fltB; }
			set { m_fltB = value; }
		}
		/// <summary>Coefficient of h^2.</summary>
		public float C 
		{
			get { return m_fltC; }
			set { m_fltC = value; }
		}
		/// <summary>Coefficient of h^N.</summary>
		public float D 
		{
			get { return m_fltD; }
			set { m_fltD = value; }
		}
		/// <summary>Exponent of the D term.</summary>
		public float N 
		{
			get { return m_fltN; }
			set { m_fltN = value; }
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

		public PolynomialFormula()
		{
			m_fltA = 0.0f ;
			m_fltB = 1.0f ;
			m_fltC = 0.0f ;
			m_fltD = 0.0f ;
			m_fltN = 3.0f ;
			m_fltMinHead		= 0.0f ;
			m_fltMaxHead		= 2.5f ;
		}

		public PolynomialFormula(float a_fltA, float a_fltB, float a_fltC, float a_fltD, float a_fltN, float a_fltMaxHead, float a_fltMinHead)
		{
			m_fltA = a_fltA ;
			m_fltB = a_fltB ;
			m_fltC = a_fltC ;
			m_fltD = a_fltD ;
			m_fltN = a_fltN ;
			m_fltMaxHead		= a_fltMaxHead ;
			m_fltMinHead		= a_fltMinHead ;
		}
		#endregion
		//*****************************************************************************

		/// <summary>
		/// Q = A + B*h + C*h^2 + D*h^N, in the units the coefficients give. Heads outside
		/// MinHead..MaxHead give NO_VALUE. Example: A 1, B 2, C 3, D 4, N 3, head 0.5 gives
		/// 1 + 1 + 0.75 + 0.5 = 3.25.
		/// </summary>
		public override double CalAppValue(double a_dblValue)
		{
			if(a_dblValue < m_fltMinHead || a_dblValue >m_fltMaxHead)
				return LoggingFunction.NO_VALUE;

			double h = a_dblValue ;
			return m_fltA + (m_fltB * h) + (m_fltC * h * h) + (m_fltD * Math.Pow(h, m_fltN)) ;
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
