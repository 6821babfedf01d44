using DalleRex.CommonData ;
using DalleRex.PrimeLog ;

namespace DalleRex.PrimeLogControl
{
	/// <summary>
	/// Class for handling Colour logging and functions
	/// </summary>
	public class ColourApplication : AnalogueApplication
	{

		/// <summary>
		/// Constructor
		/// </summary>
		public ColourApplication() : base ()
		{
		}
	}
}
