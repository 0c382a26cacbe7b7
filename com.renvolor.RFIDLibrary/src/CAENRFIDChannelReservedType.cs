/*
 * Channel kinds; the only one defined is the standard channel.
 */
namespace com.renvolor.RFIDLibrary
{
	/*
	 * Channel Types
	 */
	public enum CAENRFIDChannelReservedType
	{
		StandardChannel
	}
}
