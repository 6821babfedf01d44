using DalleRex.CommonData ;
using DalleRex.PrimeLog ;

namespace DalleRex.PrimeLogControl
{
	/// <summary>
	/// Class for handling turbidity logging and functions
	/// </summary>
	public class TurbidityApplication : AnalogueApplication
	{
		/// <summary>
		/// Constructor
		/// </summary>
		public TurbidityApplication() : base ()
		{
		}
	}
}
