namespace com.renvolor.RFIDLibrary
{
	/*
	 * Possible STATUS of a ReadPoint
	 */
	public enum CAENRFIDReadPointStatus
	{
		/*
		 * Used for indicating Bad Antenna Status
		 */
		STATUS_BAD,
		/*
		 * Used for indicating Good Antenna Status
		 */
		STATUS_GOOD,
		/*
		 * Used for indicating Poor Antenna Status (it's possible to operate), but not Good
		 */
		STATUS_POOR
	}
}
