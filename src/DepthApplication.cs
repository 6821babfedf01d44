using DalleRex.CommonData ;
using DalleRex.PrimeLog ;

namespace DalleRex.PrimeLogControl
{
	/// <summary>
	/// Class for handling depth logging and functions
	/// </summary>
	public class DepthApplication : AnalogueApplication
	{

		/// <summary>
		/// Constructor
		/// </summary>
		public DepthApplication() : base ()
		{
		}

		/// <summary>
		/// Returns the reading unchanged, exactly as the base class does.
		/// </summary>
		public override double CalAppValue(double a_dblValue)
		{
            return a_dblValue;
		}
    }
}
