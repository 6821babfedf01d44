using DalleRex.CommonData ;
using DalleRex.PrimeLog ;

namespace DalleRex.PrimeLogControl
{
	/// <summary>
	/// Class for handling Pressure logging and functions
	/// </summary>
	public class PressureApplication : AnalogueApplication
	{

		/// <summary>
		/// Constructor
		/// </summary>
		public PressureApplication() : base ()
		{
		}

	}
}
