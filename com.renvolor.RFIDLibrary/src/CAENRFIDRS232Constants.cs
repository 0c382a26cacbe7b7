namespace com.renvolor.RFIDLibrary
{
	public enum CAENRFIDRS232Constants
	{
		//Parities
		CAENRS232_Parity_None = 0x00,
		/// <summary>
		/// Parity and flow-control values share one range: each group counts up from 0x00.
		/// </summary>
		CAENRS232_Parity_Odd = 0x01,
		CAENRS232_Parity_Even = 0x02,
		//Flow Controls
		CAENRFID_RS232_FlowControl_XonXoff = 0x00,
		CAENRFID_RS232_FlowControl_Hardware = 0x01,
		CAENRFID_RS232_FlowControl_None = 0x02
	}
}
