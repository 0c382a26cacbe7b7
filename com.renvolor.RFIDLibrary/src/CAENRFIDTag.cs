using System;

namespace com.renvolor.RFIDLibrary
{
	/// <summary>
	/// CAENRFIDTag: Basic element of an RFID System
	/// </summary>
	public class CAENRFIDTag
	{
		public CAENRFIDTag(byte[] ID, short Length, CAENRFIDLogicalSource Source)
		{
			// Ids longer than 64 bytes are rejected; the array is cloned so later changes by the
			// caller do not alter the tag.
			if (ID.Length>64) throw new CAENRFIDException("@ Invalid Tag");
			LogicalSource=Source;
			// Length is stored as given and is not checked against ID.Length, so GetLength may
			// differ from GetId().Length.
			TagLength=Length;
			TagID=(byte[])ID.Clone();
			TID=null;
			// Without a protocol argument the tag is marked multiprotocol; RSSI stays 0 and the
			// timestamp stays DateTime.MinValue.
			this.proto=CAENRFIDProtocol.CAENRFID_MULTYPROTOCOL;
		}

		public CAENRFIDTag(byte[] ID, short Length, CAENRFIDLogicalSource Source, string ReadPoint)
		{
			if (ID.Length>64)throw new CAENRFIDException("@ Invalid Tag");
			LogicalSource=Source;
			TagLength=Length;
			// A null ReadPoint is stored as null, and GetReadPoint then returns null instead of
			// throwing.
			TReadPoint=ReadPoint;
			TID=null;
			TagID=(byte[])ID.Clone();
			this.proto=CAENRFIDProtocol.CAENRFID_MULTYPROTOCOL;
		}

		protected internal CAENRFIDTag(byte[] Id, CAENRFIDProtocol type, short length,  CAENRFIDLogicalSource Source, string ReadPoint)
		{
			if (Id.Length>64)throw new CAENRFIDException("@ Invalid Tag");
			LogicalSource=Source;
			TagLength=length;
			TReadPoint=ReadPoint;
			TagID=(byte[])Id.Clone();
			TID=null;
			proto=type;
		}

		protected internal CAENRFIDTag(byte[] Id, CAENRFIDProtocol type, short length, CAENRFIDLogicalSource Source, string ReadPoint, short rssi, System.DateTime ts)
		{
			if (Id.Length>64)throw new CAENRFIDException("@ Invalid Tag");
			LogicalSource=Source;
			TagLength=length;
			TReadPoint=ReadPoint;
			TagID=(byte[])Id.Clone();
			TID=null;
			proto=type;
			m_rssi = rssi;
			m_ts = ts;
		}

		protected internal CAENRFIDTag(byte[] Id, CAENRFIDProtocol type, short length, CAENRFIDLogicalSource Source, string ReadPoint, short rssi, byte[] tTID, System.DateTime ts)
		{
			if (Id.Length>64)throw new CAENRFIDException("@ Invalid Tag");
			LogicalSource=Source;
			TagLength=length;
			TReadPoint=ReadPoint;
			TagID=(byte[])Id.Clone();
			// tTID must not be null here, since Clone is called on it; the shorter constructors
			// leave TID null instead.
			TID=(byte[])tTID.Clone();
			proto=type;
			m_rssi = rssi;
			m_ts = ts;
		}

		protected internal CAENRFIDTag(byte[] Id, CAENRFIDProtocol type, short length, CAENRFIDLogicalSource Source, string ReadPoint, short rssi, byte[] tTID, System.DateTime ts, byte[] tXPC)
		{
			if (Id.Length>64)throw new CAENRFIDException("@ Invalid Tag");
			LogicalSource=Source;
			TagLength=length;
			TReadPoint=ReadPoint;
			TagID=(byte[])Id.Clone();
			TID=(tTID == null) ? null : (byte[])tTID.Clone();
			// XPC is only set by this constructor; every other one leaves GetXPC returning null.
			XPC=(byte[])tXPC.Clone();
			proto=type;
			m_rssi = rssi;
			m_ts = ts;
		}

		/// <summary>
		/// GetSource: Allowa to Know the Source of the Tag
		/// </summary>
		/// <returns>A representig object of Source</returns>
		public CAENRFIDLogicalSource GetSource()
		{
			return LogicalSource;
		}

		/// <summary>
		/// GetId : Retrieves the EPC of the tag
		/// </summary>
		/// <returns></returns>
		public byte[] GetId()
		{
			// The internal array is returned directly, so callers can change the tag's stored
			// identifier.
			return TagID;
		}

		/// <summary>
		/// GetLength: Retrieves the length of the tag
		/// </summary>
		/// <returns></returns>
		public short GetLength()
		{
			return TagLength;
		}

		/// <summary>
		/// GetType:  Retrieves the protocol of the tag
		/// </summary>
		/// <returns></returns>
		public CAENRFIDProtocol GetType()
		{
			return this.proto;
		}

		/// <summary>
		/// GetRSSI: Get RSSI value
		/// </summary>
		/// <returns></returns>
		public short GetRSSI()
		{
			return m_rssi;
		}

		/// <summary>
		/// GetTID: Get TID
		/// </summary>
		/// <returns></returns>
		public byte[] GetTID()
		{
			return TID;
		}

		/// <summary>
		/// GetTimeStamp: Retrieves the time when tag was saw during last inventory.
		/// </summary>
		/// <returns></returns>
		public DateTime GetTimeStamp()
		{
			return m_ts;
		}

		/// <summary>
		/// GetReadPoint: Get ReadPoint
		/// </summary>
		/// <returns></returns>
		public string GetReadPoint()
		{
			// The field starts as an empty string, so tags built without a read point throw here.
			if (TReadPoint == "") throw new CAENRFIDException("@ ReadPoint not available");
			return TReadPoint;
		}

		/// <summary>
		/// GetXPC: Get XPC buffer
		/// </summary>
		/// <returns></returns>
		public byte[] GetXPC()
		{
			return XPC;
		}

		private CAENRFIDLogicalSource LogicalSource;
		private short TagLength;
		private byte[] TagID;
		private byte[] TID;
		private byte[] XPC;
		private string TReadPoint = "";
		private CAENRFIDProtocol proto;
		private short m_rssi;
		private DateTime m_ts;
	}
}
