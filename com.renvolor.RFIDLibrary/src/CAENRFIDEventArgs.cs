using System;
using System.Collections;

namespace com.renvolor.RFIDLibrary
{
	/// <summary>
	/// CAENRFIDEventArgs : 
	/// This class contains all informations about the event
	/// </summary>
	public class CAENRFIDEventArgs : EventArgs
	{
		public CAENRFIDEventArgs(ArrayList obj)
		{
			// Every element of obj must be a CAENRFIDNotify, or CopyTo throws; the list is copied
			// once at construction.
			data = new CAENRFIDNotify[obj.Count];
			obj.CopyTo(data);
		}	

		public CAENRFIDNotify[] getData()
		{
			// Each call returns a new array, so callers cannot reorder or replace the stored
			// notifications.
			return (CAENRFIDNotify[])data.Clone();
		}

		public CAENRFIDNotify[] Data
		{
			get{return getData();}
		}

		private CAENRFIDNotify[] data;
	}
}
