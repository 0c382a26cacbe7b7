/*
 * Public protocol choices with implicit values 0 to 5; these differ from the reader's Proto codes.
 */
namespace com.renvolor.RFIDLibrary
{
	/*
	 *	Available Protocols 
	 */

	public enum CAENRFIDProtocol 
	{
		CAENRFID_ISO18000_6b,
		CAENRFID_EPC119,
		CAENRFID_EPC_C1G1,
		CAENRFID_ISO18000_6a,
		CAENRFID_EPC_C1G2,
		CAENRFID_MULTYPROTOCOL
	};
}
