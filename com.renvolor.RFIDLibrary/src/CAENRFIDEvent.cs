using System;
using com.renvolor.RFIDLibrary.Data;
using System.IO.Ports;

namespace com.renvolor.RFIDLibrary
{
	/*
	 * Event Handler
	 */
	public delegate void CAENRFIDEventHandler(Object Sender, CAENRFIDEventArgs Event);
}
