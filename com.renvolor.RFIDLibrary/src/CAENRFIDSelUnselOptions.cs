/*
 * Values 0 to 3 select tags and 4 to 7 unselect them, each by one of four comparisons.
 */
namespace com.renvolor.RFIDLibrary
{
	/*
	 *	Group Select Options 
	 */
	public enum CAENRFIDSelUnselOptions
	{
		SEL_EQUAL = 0,
		SEL_NOT_EQUAL = 1,
		SEL_GREATER_THAN = 2,
		SEL_LOWER_THAN = 3,

		UNS_EQUAL = 4,
		UNS_NOT_EQUAL = 5,
		UNS_GREATER_THAN = 6,
		UNS_LOWER_THAN = 7
	};
}
