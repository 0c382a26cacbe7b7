using System;

namespace com.renvolor.RFIDLibrary
{
	/// <summary>
	/// CAENRFIDNotify: one tag seen during an event inventory
	/// </summary>
	public class CAENRFIDNotify
	{
		protected internal CAENRFIDNotify(byte[] tagID, string readPoint, DateTime date)
		{
			TagID = (byte[])tagID.Clone();
			ReadPoint = readPoint;
			Date = date;
		}

		/// <summary>
		/// GetTagID: Retrieves the EPC of the tag seen
		/// </summary>
		public byte[] GetTagID()
		{
			return TagID;
		}

		/// <summary>
		/// GetReadPoint: Retrieves the read point that saw the tag
		/// </summary>
		public string GetReadPoint()
		{
			return ReadPoint;
		}

		/// <summary>
		/// GetDate: Retrieves the time when the tag was seen
		/// </summary>
		public DateTime GetDate()
		{
			return Date;
		}

		private byte[] TagID;
		private string ReadPoint;
		private DateTime Date;
	}
}
