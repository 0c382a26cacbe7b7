/*
 * Tag event kinds, marked obsolete, with implicit values 0 to 3.
 */
using System;

namespace com.renvolor.RFIDLibrary
{
	/*
	 * Tag Event Types
	 */
    [Obsolete("This enum is obsolete. No longer support")]
	public enum CAENRFIDTagEventType
	{
		TAG_GLIMPSED, 
		TAG_LOST, 
		TAG_OBSERVED,	
		TAG_UNKNOWN
	}
}
