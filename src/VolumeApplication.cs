using DalleRex.CommonData ;
using DalleRex.PrimeLog ;

namespace DalleRex.PrimeLogControl
{
	/// <summary>
	/// Class for handling Volume logging and functions
	/// </summary>
	public class VolumeApplication : AnalogueApplication
	{

		/// <summary>
		/// Constructor
		/// </summary>
		public VolumeApplication() : base ()
		{
		}
	}
}
