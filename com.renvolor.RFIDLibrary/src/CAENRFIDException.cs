/*
 * Carries an RFID error text, and Message, ToString and getError each return it after the "RFID
 * Error: " prefix.
 */
using System;


namespace com.renvolor.RFIDLibrary
{
	public class CAENRFIDException : Exception
	{
		string Error="";

		public CAENRFIDException()
			: base()
		{
		}

		public CAENRFIDException(String error)
		{
			// Only the text after the first "@" is kept; with no "@", IndexOf gives -1 and the
			// whole string is kept.
			int i = error.IndexOf("@");
			Error = error.Substring(i + 1);
		}

		public override String ToString()
		{
			return "RFID Error: " + Error;
		}
		public override String Message
		{
			get
			{
				return "RFID Error: " + Error;
			}
		}
		public String getError()
		{
			return "RFID Error: " + Error;
		}
	}
}
