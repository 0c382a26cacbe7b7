namespace com.renvolor.RFIDLibrary
{
	/// <summary>
	/// CAENRFIDLogicalSource: a named group of read points of the reader, through which tags are
	/// seen, read and written
	/// </summary>
	public class CAENRFIDLogicalSource
	{
		protected internal CAENRFIDLogicalSource(CAENRFIDReader reader, string name)
		{
			Reader = reader;
			Name = name;
		}

		public string GetName()
		{
			return Name;
		}

		/// <summary>
		/// InventoryTag: Retrieves the tags in the field of this source
		/// </summary>
		public CAENRFIDTag[] InventoryTag()
		{
			return Reader.InventoryTag(this);
		}

		/// <summary>
		/// EventInventoryTag: Runs an inventory that raises the reader's event once for each tag seen
		/// </summary>
		public void EventInventoryTag()
		{
			Reader.EventInventoryTag(this);
		}

		/// <summary>
		/// ReadTagData_EPC_C1G2: Reads Length bytes of a memory bank from the byte Address on
		/// </summary>
		public byte[] ReadTagData_EPC_C1G2(CAENRFIDTag ID, short MemBank, short Address, short Length)
		{
			return Reader.G2ReadTag(this, ID, MemBank, Address, Length, null);
		}

		public byte[] ReadTagData_EPC_C1G2(CAENRFIDTag ID, short MemBank, short Address, short Length, int AccessPassword)
		{
			return Reader.G2ReadTag(this, ID, MemBank, Address, Length, AccessPassword);
		}

		/// <summary>
		/// WriteTagData_EPC_C1G2: Writes the first Length bytes of Data into a memory bank from the
		/// byte Address on
		/// </summary>
		public void WriteTagData_EPC_C1G2(CAENRFIDTag ID, short MemBank, short Address, short Length, byte[] Data)
		{
			Reader.G2WriteTag(this, ID, MemBank, Address, Length, Data, null);
		}

		public void WriteTagData_EPC_C1G2(CAENRFIDTag ID, short MemBank, short Address, short Length, byte[] Data, int AccessPassword)
		{
			Reader.G2WriteTag(this, ID, MemBank, Address, Length, Data, AccessPassword);
		}

		private CAENRFIDReader Reader;
		private string Name;
	}
}
