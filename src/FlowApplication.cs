using DalleRex.CommonData ;
using DalleRex.PrimeLog ;

namespace DalleRex.PrimeLogControl
{
	/// <summary>
	/// Class for handling flow logging and functions
	/// </summary>
	public class FlowApplication : AnalogueApplication
	{
        /// <summary>
        /// Constructor
        /// </summary>
        public FlowApplication() : base ()
		{
		}

	}
}
