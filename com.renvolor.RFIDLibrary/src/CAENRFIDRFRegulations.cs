/*
 * Radio regulation choices, named by standard or by country, numbered from zero.
 */
namespace com.renvolor.RFIDLibrary
{
	/*
	 *	Available RF Regulations
	 */
	public enum CAENRFIDRFRegulations
	{
		ETSI_302208,
		ETSI_300220, 
		FCC_US,  
		MALAYSIA, 
		JAPAN,
		KOREA,	
		AUSTRALIA,
		CHINA,
		TAIWAN,
		SINGAPORE,
		BRAZIL
	}
}
