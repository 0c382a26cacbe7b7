namespace com.renvolor.RFIDLibrary
{
	/// <summary>
	/// Read-only pair of model name and serial number. It can only be built inside the library.
	/// </summary>
	public class CAENRFIDReaderInfo
	{

		string Model;
		string SerialNumber;
		protected internal CAENRFIDReaderInfo(string model, string serial)
		{
			Model = model;
			SerialNumber = serial;
		}
		/*
		 * Returns the model name
		 */
		public string GetModel()
		{
			return Model;
		}
		/*
		 * Returns the serial number
		 */
		public string GetSerialNumber()
		{
			return SerialNumber;
		}

	}
}
