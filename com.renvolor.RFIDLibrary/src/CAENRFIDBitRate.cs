/*
 * Lists the selectable bit rates. The first three members are obsolete, and each has implicit
 * value 0 to 2, while its named replacement has 3 to 5, so a stored number does not carry over.
 */
using System;

namespace com.renvolor.RFIDLibrary
{
	/*
	 *	Available Bit Rates 
	 */
	public enum CAENRFIDBitRate
	{
		[Obsolete("Replaced by DSB_ASK_FM0_TX10RX40.")]
		TX10RX40,
		[Obsolete("Replaced by DSB_ASK_FM0_TX40RX40.")]
		TX40RX40,	
		[Obsolete("Replaced by DSB_ASK_FM0_TX40RX160.")]
		TX40RX160,
		
		DSB_ASK_FM0_TX10RX40,
		DSB_ASK_FM0_TX40RX40,
		DSB_ASK_FM0_TX40RX160,	
		DSB_ASK_FM0_TX160RX400,
		DSB_ASK_M2_TX40RX160,
		PR_ASK_M4_TX40RX250,
		PR_ASK_M4_TX40RX300,
		PR_ASK_M2_TX40RX250,
		DSB_ASK_M4_TX40RX256
	}
}
