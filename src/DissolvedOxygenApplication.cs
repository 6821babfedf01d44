using DalleRex.CommonData ;
using DalleRex.PrimeLog ;

namespace DalleRex.PrimeLogControl
{
	/// <summary>
	/// Class for handling DissolvedOxygen logging and functions
	/// </summary>
	public class DissolvedOxygenApplication : AnalogueApplication
	{
		/// <summary>
		/// Constructor
		/// </summary>
		public DissolvedOxygenApplication() : base ()
		{
		}
	}
}
