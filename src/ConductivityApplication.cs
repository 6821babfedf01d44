using DalleRex.CommonData ;
using DalleRex.PrimeLog ;

namespace DalleRex.PrimeLogControl
{
	/// <summary>
	/// Class for handling Conductivity logging and functions
	/// </summary>
	public class ConductivityApplication : AnalogueApplication
	{
		/// <summary>
		/// Constructor
		/// </summary>
		public ConductivityApplication() : base ()
		{
		}
	}
}
