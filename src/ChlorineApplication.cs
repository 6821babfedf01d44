using DalleRex.CommonData ;
using DalleRex.PrimeLog ;

namespace DalleRex.PrimeLogControl
{
	/// <summary>
	/// Class for handling chlorine logging and functions
	/// </summary>
	public class ChlorineApplication : AnalogueApplication
	{
		/// <summary>
		/// Constructor
		/// </summary>
		public ChlorineApplication() : base ()
		{
		}
	}
}
