using DalleRex.CommonData ;
using DalleRex.PrimeLog ;

namespace DalleRex.PrimeLogControl
{
	/// <summary>
	/// Class for handling ph logging and functions
	/// </summary>
	public class PHApplication : AnalogueApplication
	{
		/// <summary>
		/// Constructor
		/// </summary>
		public PHApplication() : base ()
		{
		}
	}
}
