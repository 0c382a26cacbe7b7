namespace com.renvolor.RFIDLibrary
{
	/// <summary>
	/// CAENRFIDTrigger: a trigger of the reader, known by its name
	/// </summary>
	public class CAENRFIDTrigger
	{
		protected internal CAENRFIDTrigger(string name)
		{
			Name = name;
		}

		public string GetName()
		{
			return Name;
		}

		private string Name;
	}
}
