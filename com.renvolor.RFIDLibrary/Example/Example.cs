using System;
using com.renvolor.RFIDLibrary;

namespace Example
{
	/// <summary>
	/// The library's short example: reader info, an event inventory and a channel, against the
	/// reader at the address given (127.0.0.1 by default).
	/// </summary>
	class Example
	{
		static void Main(string[] args)
		{
			// The using block disposes the reader, which disconnects it even when a step throws.
			using (CAENRFIDReader reader = new CAENRFIDReader())
			{
				reader.Connect(CAENRFIDPort.CAENRFID_TCP, args.Length > 0 ? args[0] : "127.0.0.1");

				CAENRFIDReaderInfo info = reader.GetReaderInfo();
				Console.WriteLine("Reader " + info.GetModel() + ", serial number " + info.GetSerialNumber());

				CAENRFIDLogicalSource source = reader.GetSource("Source_0");
				// Subscribed before EventInventoryTag because that call raises the event for each
				// tag before it returns.
				reader.CAENRFIDEvent += delegate(object sender, CAENRFIDEventArgs e)
				{
					foreach (CAENRFIDNotify notify in e.Data)
						Console.WriteLine("Tag " + BitConverter.ToString(notify.GetTagID()) + " seen by " + notify.GetReadPoint() + " at " + notify.GetDate());
				};
				source.EventInventoryTag();

				CAENRFIDTrigger trigger = reader.GetTrigger("Trigger_0");
				CAENRFIDChannel channel = reader.AllocateChannel("Channel_0", "127.0.0.1", 2000);
				channel.AddSource(source);
				channel.AddTrigger(trigger);
				Console.WriteLine("Channel " + channel.GetName() + ": source present " + channel.IsSourcePresent(source) + ", trigger present " + channel.IsTriggerPresent(trigger) + ", active " + channel.GetChannelStatus());
				channel.RemoveSource(source);
				channel.RemoveTrigger(trigger);
				Console.WriteLine("Removed: source present " + channel.IsSourcePresent(source) + ", trigger present " + channel.IsTriggerPresent(trigger));
				reader.DeallocateChannel(channel);

				reader.Disconnect();
			}
		}
	}
}
