using System;

namespace com.renvolor.RFIDLibrary
{
	/*
	 * Event Emition Modes:
	 *	READCYCLE_MODE - emits events during read cycle 
	 *  TIME_MODE - after read cycle, devices glimpsing
	 *	a tag from lenght greater than some time are switched to TAG_OBSERVED
	 *	except in the case they have been notified as TAG_GLIMPSED
	 *  NOEVENT_MODE - no tag events available
	 */
    [Obsolete("This enum is obsolete. No longer support")]
	public enum CAENRFIDEventMode
	{
		/// <summary>
		/// Ordinals are implicit, 0 to 2. Reordering changes the values callers may store.
		/// </summary>
		READCYCLE_MODE, 
		TIME_MODE,	
		NOEVENT_MODE	
	}
}
