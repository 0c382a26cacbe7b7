using System;
using System.Collections;
using System.Text;

using com.renvolor.RFIDLibrary.Data;

namespace com.renvolor.RFIDLibrary
{
	public partial class CAENRFIDReader
	{
		#region Public Members

		/// <summary>
		/// Raised once for each tag seen by EventInventoryTag.
		/// </summary>
		public event CAENRFIDEventHandler CAENRFIDEvent;

		/// <summary>
		/// Connect: Opens the link to the reader. TCP: Address is the host, the port is 1000.
		/// RS232: Address is "PORT[:baud[:parity[:databits[:stopbits]]]]".
		/// </summary>
		public void Connect(CAENRFIDPort ConnectionType, string Address)
		{
			m_provider = new DataProvider();
			m_provider.Connect(ConnectionType, Address);
		}

		public void Disconnect()
		{
			if (m_provider != null)
				m_provider.Disconnect();
		}

		public void Dispose()
		{
			Disconnect();
		}

		/// <summary>
		/// GetSource: Retrieves the logical source of the reader with that name, for example "Source_0"
		/// </summary>
		public CAENRFIDLogicalSource GetSource(string SourceName)
		{
			return new CAENRFIDLogicalSource(this, SourceName);
		}

		/// <summary>
		/// GetTrigger: Retrieves the trigger of the reader with that name
		/// </summary>
		public CAENRFIDTrigger GetTrigger(string TriggerName)
		{
			return new CAENRFIDTrigger(TriggerName);
		}

		/// <summary>
		/// GetReaderInfo: Retrieves the model and the serial number of the reader
		/// </summary>
		public CAENRFIDReaderInfo GetReaderInfo()
		{
			IOBuffer io = Command(Commands.GETREADERINFO_COMMAND);
			string model = io.getstringAVP(AVPCommands.AVP_READERINFO, MAX_CHAR_DESCRIPTION);
			return new CAENRFIDReaderInfo(model, io.getstringAVP(AVPCommands.AVP_READERINFO, MAX_CHAR_DESCRIPTION));
		}

		/// <summary>
		/// AllocateChannel: Creates on the reader a channel that notifies host:port
		/// </summary>
		[Obsolete("This method is obsolete.No longer support.")]
		public CAENRFIDChannel AllocateChannel(string ChannelName, string Host, int Port)
		{
			Command(Commands.ALLOCATECHANNEL_COMMAND, AVP(AVPCommands.AVP_CHANNEL_NAME, ChannelName), AVP(AVPCommands.AVP_CHANNEL_ADDRESS, Host + ":" + Port));
			return new CAENRFIDChannel(this, ChannelName, Host, Port);
		}

		[Obsolete("This method is obsolete.No longer support.")]
		public void DeallocateChannel(CAENRFIDChannel Channel)
		{
			Command(Commands.DEALLOCATECHANNEL_COMMAND, AVP(AVPCommands.AVP_CHANNEL_NAME, Channel.GetName()));
			Channel.Deallocate();
		}

		#endregion // Public Members

		#region Commands

		protected internal const short HEADER_SIZE = 8;
		protected internal const int MAX_CHAR_DESCRIPTION = 32;

		private DataProvider m_provider;

		internal CAENRFIDTag[] InventoryTag(CAENRFIDLogicalSource source)
		{
			bool rescod;
			IOBuffer io = Command(Commands.RAWREADID_COMMAND, AVP(AVPCommands.AVP_SOURCE_NAME, source.GetName()));
			ArrayList tags = io.getNotFramedTags(source, false, false, out rescod);
			return (CAENRFIDTag[])tags.ToArray(typeof(CAENRFIDTag));
		}

		/// <summary>
		/// Each AVP of the reply comes as a frame of its own, queued under the inventory pid; one
		/// event is raised for each tag until the final status.
		/// </summary>
		internal void EventInventoryTag(CAENRFIDLogicalSource source)
		{
			bool rescod;
			short pid = Provider.NextPid;
			RaiseEventDelegate handOn = new RaiseEventDelegate(OnCAENRFIDEvent);

			m_provider.SetInventoryPID(pid);
			Send(pid, Commands.NEWRAWREADID_COMMAND, AVP(AVPCommands.AVP_SOURCE_NAME, source.GetName()));

			IOBuffer io = new IOBuffer(m_provider);
			CAENRFIDTag tag;
			while ((tag = io.getFramedTag(source, false, false, false, false, out rescod)) != null)
			{
				ArrayList notify = new ArrayList();
				notify.Add(new CAENRFIDNotify(tag.GetId(), tag.GetReadPoint(), tag.GetTimeStamp()));
				handOn(new CAENRFIDEventArgs(notify));
			}

			if (!rescod)
			{
				// The last frame loaded is the status that ended the inventory.
				io.IBuffer.position(0);
				throw new CAENRFIDException(io.getAVPStatus());
			}
		}

		private void OnCAENRFIDEvent(CAENRFIDEventArgs e)
		{
			CAENRFIDEventHandler handler = CAENRFIDEvent;
			if (handler != null)
				handler(this, e);
		}

		internal byte[] G2ReadTag(CAENRFIDLogicalSource source, CAENRFIDTag tag, short bank, short address, short length, int? password)
		{
			IOBuffer io = Command(Commands.G2READTAG_COMMAND, TagAVPs(source, tag, bank, address, length, password, null));
			return io.getDataAVP(AVPCommands.AVP_TAG_VALUE, length);
		}

		internal void G2WriteTag(CAENRFIDLogicalSource source, CAENRFIDTag tag, short bank, short address, short length, byte[] data, int? password)
		{
			byte[] value = new byte[length];
			Array.Copy(data, value, length);
			Command(Commands.G2WRITETAG_COMMAND, TagAVPs(source, tag, bank, address, length, password, value));
		}

		internal void AddNotifyTrigger(string channel, string trigger)
		{
			Command(Commands.ADDNOTIFYTRIGGER_COMMAND, AVP(AVPCommands.AVP_CHANNEL_NAME, channel), AVP(AVPCommands.AVP_TRIGGER_NAME, trigger));
		}

		internal void RemoveNotifyTrigger(string channel, string trigger)
		{
			Command(Commands.REMOVENOTIFYTRIGGER_COMMAND, AVP(AVPCommands.AVP_CHANNEL_NAME, channel), AVP(AVPCommands.AVP_TRIGGER_NAME, trigger));
		}

		internal void AddSourceToChannel(string channel, string source)
		{
			Command(Commands.ADDSOURCETOCHANNEL_COMMAND, AVP(AVPCommands.AVP_CHANNEL_NAME, channel), AVP(AVPCommands.AVP_SOURCE_NAME, source));
		}

		internal void RemoveSourceFromChannel(string channel, string source)
		{
			Command(Commands.REMOVESOURCEFROMCHANNEL_COMMAND, AVP(AVPCommands.AVP_CHANNEL_NAME, channel), AVP(AVPCommands.AVP_SOURCE_NAME, source));
		}

		/// <summary>
		/// The check and status commands answer 1 or 0 in an AVP_BOOLEAN.
		/// </summary>
		internal short CheckSourceInChannel(string channel, string source)
		{
			return Command(Commands.CHECKSOURCEINCHANNEL_COMMAND, AVP(AVPCommands.AVP_CHANNEL_NAME, channel), AVP(AVPCommands.AVP_SOURCE_NAME, source)).getShortAVP(AVPCommands.AVP_BOOLEAN);
		}

		internal short CheckTriggerInChannel(string channel, string trigger)
		{
			return Command(Commands.CHECKTRIGGERINCHANNEL_COMMAND, AVP(AVPCommands.AVP_CHANNEL_NAME, channel), AVP(AVPCommands.AVP_TRIGGER_NAME, trigger)).getShortAVP(AVPCommands.AVP_BOOLEAN);
		}

		internal short GetChannelStatus(string channel)
		{
			return Command(Commands.GETCHANNELSTATUS_COMMAND, AVP(AVPCommands.AVP_CHANNEL_NAME, channel)).getShortAVP(AVPCommands.AVP_BOOLEAN);
		}

		private DataProvider Provider
		{
			get
			{
				if (m_provider == null)
					throw new CAENRFIDException("@ Communication Error");
				return m_provider;
			}
		}

		private static byte[][] TagAVPs(CAENRFIDLogicalSource source, CAENRFIDTag tag, short bank, short address, short length, int? password, byte[] data)
		{
			ArrayList avps = new ArrayList();
			avps.Add(AVP(AVPCommands.AVP_SOURCE_NAME, source.GetName()));
			avps.Add(AVP(AVPCommands.AVP_TAGIDLENGTH, (short)tag.GetId().Length));
			avps.Add(AVP(AVPCommands.AVP_TAGID, tag.GetId()));
			avps.Add(AVP(AVPCommands.AVP_MEMBANCK, bank));
			avps.Add(AVP(AVPCommands.AVP_TAGADDRESS, address));
			avps.Add(AVP(AVPCommands.AVP_LENGTH, length));
			if (data != null)
				avps.Add(AVP(AVPCommands.AVP_TAG_VALUE, data));
			if (password.HasValue)
				avps.Add(AVP(AVPCommands.AVP_G2PWD, ByteBuffer.allocate(4).putInt(password.Value).array()));
			return (byte[][])avps.ToArray(typeof(byte[]));
		}

		private static byte[] AVP(AVPCommands type, byte[] value)
		{
			return ByteBuffer.allocate(6 + value.Length).putShort(0).putShort((short)(6 + value.Length)).putShort((short)type).put(value).array();
		}

		private static byte[] AVP(AVPCommands type, short value)
		{
			return AVP(type, ByteBuffer.allocate(2).putShort(value).array());
		}

		private static byte[] AVP(AVPCommands type, string value)
		{
			return AVP(type, Encoding.ASCII.GetBytes(value));
		}

		/// <summary>
		/// A packet is the header (0x0001, pid, flags 0, total length) and AVP_COMMAND followed by
		/// the command's AVPs.
		/// </summary>
		private void Send(short pid, Commands command, params byte[][] avps)
		{
			int length = HEADER_SIZE + 8;
			foreach (byte[] avp in avps)
				length += avp.Length;

			ByteBuffer packet = ByteBuffer.allocate(length);
			packet.putShort(1).putShort(pid).putShort(0).putShort((short)length);
			packet.put(AVP(AVPCommands.AVP_COMMAND, (short)command));
			foreach (byte[] avp in avps)
				packet.put(avp);

			if (!Provider.SendPacket(packet))
				throw new CAENRFIDException("@ Communication Error");
		}

		/// <summary>
		/// Sends a command and waits for its reply. The reply ends with its 8-byte AVP_RESULT; a
		/// status other than 0 is thrown with its text. The reply is returned positioned at its
		/// first AVP.
		/// </summary>
		private IOBuffer Command(Commands command, params byte[][] avps)
		{
			short pid = Provider.NextPid;
			Send(pid, command, avps);

			IOBuffer io = new IOBuffer(m_provider);
			if (!io.GetPacket(pid))
				throw new CAENRFIDException("@ Communication Error");

			io.IBuffer.position(io.IBuffer.capacity() - 8);
			string status = io.getAVPStatus();
			if (!status.Equals("Status_OK"))
				throw new CAENRFIDException(status);

			io.IBuffer.position(HEADER_SIZE);
			return io;
		}

		#endregion // Commands
	}
}
