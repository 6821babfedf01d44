using DalleRex.CommonData ;
using DalleRex.PrimeLog ;

namespace DalleRex.PrimeLogControl
{
	/// <summary>
	/// Class for handling temperature logging and functions
	/// </summary>
	public class TemperatureApplication : AnalogueApplication
	{
		/// <summary>
		/// Constructor
		/// </summary>
		public TemperatureApplication() : base ()
		{
		}

	}
}
