/*
 * Wraps one named channel on a reader. Each operation passes the channel's name, plus a trigger or
 * source name, to the matching method on the reader. Any CAENRFIDException from the reader is
 * replaced by a new one that carries the original's ToString text. A validity flag is set at
 * construction and cleared by Deallocate, and most members check it and throw "Invalid Object"
 * once it is cleared. Reader queries that return 1 become true; any other value becomes false.
 */
using System;

namespace com.renvolor.RFIDLibrary
{
	/// <summary>
	/// CAENRFIDChannel: 
	/// This is a simple representation of a RFID data channel
	/// </summary>
	[Obsolete("This class is obsolete.No longer support.")]
	public class CAENRFIDChannel
	{
		/// <summary>
		/// Builds a standard channel that is tied to a host and port, with MaxSize set to zero.
		/// </summary>
		protected internal CAENRFIDChannel(CAENRFIDReader Reader, string nome, String host, int port)
		{
			Nome=nome;
			Host=host;
			Port=port;
			MainReader=Reader;
			ValidChannel=true;
			CType=CAENRFIDChannelReservedType.StandardChannel;
			MaxSize=0;
		}

		/// <summary>
		/// Builds a channel of a reserved type with no host (empty string, port 0), keeping the
		/// given buffer size in MaxSize.
		/// </summary>
		protected internal CAENRFIDChannel(CAENRFIDReader Reader, string nome, CAENRFIDChannelReservedType Type, int MaxBufferSize)
		{
			Nome=nome;
			Host="";
			Port=0;
			CType = Type;
			MaxSize = MaxBufferSize;
			MainReader=Reader;
			ValidChannel=true;
		}
		public void AddTrigger(CAENRFIDTrigger trigger)
		{
			if (!ValidChannel) throw new CAENRFIDException("Invalid Object");
			try
			{
				this.MainReader.AddNotifyTrigger(Nome,trigger.GetName());
			}
			catch(CAENRFIDException ex)
			{
				// The new exception does not keep the caught one as its inner exception; it keeps
				// only its text.
				throw new CAENRFIDException(ex.ToString());
			}
		}

		public void RemoveTrigger(CAENRFIDTrigger trigger)
		{
			if (!ValidChannel) throw new CAENRFIDException("Invalid Object");
			try
			{
				this.MainReader.RemoveNotifyTrigger(Nome,trigger.GetName());
			}
			catch(CAENRFIDException ex)
			{
				throw new CAENRFIDException(ex.ToString());
			}
		}

		public void AddSource(CAENRFIDLogicalSource source)
		{
			if (!ValidChannel) throw new CAENRFIDException("Invalid Object");
			try
			{
				this.MainReader.AddSourceToChannel(Nome,source.GetName());
			}
			catch(CAENRFIDException ex)
			{
				throw new CAENRFIDException(ex.ToString());
			}
		}

		public void RemoveSource(CAENRFIDLogicalSource source)
		{
			if (!ValidChannel) throw new CAENRFIDException("Invalid Object");
			try
			{
				this.MainReader.RemoveSourceFromChannel(this.Nome,source.GetName());
			}
			catch(CAENRFIDException ex)
			{
				throw new CAENRFIDException(ex.ToString());
			}
		}

		public bool IsSourcePresent(CAENRFIDLogicalSource Source)
		{
			if (!ValidChannel) throw new CAENRFIDException("Invalid Object");
			short ret;
			try
			{
				ret = this.MainReader.CheckSourceInChannel(this.Nome,Source.GetName());
			}
			catch(CAENRFIDException ex)
			{
				throw new CAENRFIDException(ex.ToString());
			}
			// Only an exact 1 from the reader means the source is in the channel; 0, -1 or 2 all
			// give false.
			if(ret==1)
			{
				return true;
			}
			else
			{
				return false;
			}             
		}

		public bool IsTriggerPresent(CAENRFIDTrigger Trigger)
		{
			if (!ValidChannel) throw new CAENRFIDException("Invalid Object");
			short ret;
			try
			{
				ret = this.MainReader.CheckTriggerInChannel(this.Nome,Trigger.GetName());
			}
			catch(CAENRFIDException ex)
			{
				throw new CAENRFIDException(ex.ToString());
			}
			if(ret==1)
			{
				return true;
			}
			else
			{
				return false;
			}    
		}

		public string GetName()
		{
			if (!ValidChannel) throw new CAENRFIDException("Invalid Object");
			return this.Nome;
		}

		public CAENRFIDChannelReservedType GetChannelType()
		{
			if (!ValidChannel) throw new CAENRFIDException("Invalid Object");
			return this.CType;
		}
		/// <summary>
		/// This member has no ValidChannel check, so it still asks the reader even after
		/// Deallocate.
		/// </summary>
		public bool GetChannelStatus()
		{
			try
			{
				short ret = this.MainReader.GetChannelStatus(this.Nome);
				if(ret==1)
				{
					return true;
				}
				else
				{
					return false;
				}    
			}
			catch(CAENRFIDException ex)
			{
				throw new CAENRFIDException(ex.ToString());
			}

		}

		/// <summary>
		/// After this call, each member that checks ValidChannel throws, but the reader reference
		/// is kept.
		/// </summary>
		protected internal void Deallocate()
		{
			this.ValidChannel=false;
		}

		/// <summary>
		/// This name is the key passed to every reader call.
		/// </summary>
		private string Nome;
		private string Host;
		private int Port;
		private CAENRFIDReader MainReader;
		private bool ValidChannel;
		private CAENRFIDChannelReservedType CType;
		private int MaxSize;
	}
}
