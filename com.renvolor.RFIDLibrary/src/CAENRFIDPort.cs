/*
 * Selects the connection link: RS232 serial, TCP network or USB.
 */
namespace com.renvolor.RFIDLibrary
{
	/*
	 * Connection Ports
	 */
	public enum CAENRFIDPort 
	{
		CAENRFID_RS232,
		CAENRFID_TCP,
		CAENRFID_USB
	};
}
