using DalleRex.CommonData ;
using DalleRex.PrimeLog ;

namespace DalleRex.PrimeLogControl
{
	/// <summary>
	/// Class for handling REDOX logging and functions
	/// </summary>
	public class REDOXApplication : AnalogueApplication
	{

		/// <summary>
		/// Constructor
		/// </summary>
		public REDOXApplication() : base ()
		{
		}

	}
}
