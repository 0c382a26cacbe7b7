/*
 * Runs the library's public calls against the reader listening on the loopback address at port
 * 1000, which serves two tags from memory and answers reads, writes, inventories, reader info and
 * channel commands. Each test opens its own connection in the constructor and drops it in Dispose,
 * and Tag looks a tag up by a fresh inventory each time, so no tag object is shared between tests.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.renvolor.RFIDLibrary;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Sharing one collection keeps xUnit from running these classes at the same time, so only one
    /// test at a time talks to a reader.
    /// </summary>
    [Collection("reader")]
    public class LibraryTests : IDisposable
    {
        readonly CAENRFIDReader reader = new CAENRFIDReader();
        readonly CAENRFIDLogicalSource source;

        public LibraryTests()
        {
            reader.Connect(CAENRFIDPort.CAENRFID_TCP, "127.0.0.1");
            source = reader.GetSource("Source_0");
        }

        public void Dispose()
        {
            reader.Dispose();
        }

        CAENRFIDTag Tag(int index)
        {
            return source.InventoryTag()[index];
        }

        [Fact]
        public void InventoryListsEachTagWithItsSourceReadPointProtocolAndTime()
        {
            CAENRFIDTag[] tags = source.InventoryTag();

            Assert.Equal(new[] { "E200680A0000000000000001", "E200680A0000000000000002" },
                         tags.Select(t => BitConverter.ToString(t.GetId()).Replace("-", "")));
            Assert.All(tags, t =>
            {
                Assert.Equal("Source_0", t.GetSource().GetName());
                Assert.Equal("Ant0", t.GetReadPoint());
                Assert.Equal(CAENRFIDProtocol.CAENRFID_EPC_C1G2, t.GetType());
                Assert.InRange(t.GetTimeStamp(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
            });
        }

        [Fact]
        public void ReadsTagMemoryWithAndWithoutPassword()
        {
            // Bytes 4 to 7 of bank 0 hold the access password, so the plain read shows it, and the
            // read sent with that same password, 0x12345678, is let through.
            Assert.Equal(new byte[] { 0, 0, 0, 0, 0x12, 0x34, 0x56, 0x78 }, source.ReadTagData_EPC_C1G2(Tag(0), 0, 0, 8));
            Assert.Equal(new byte[] { 0x12, 0x34 }, source.ReadTagData_EPC_C1G2(Tag(0), 0, 4, 2, 0x12345678));
        }

        [Fact]
        public void WritesOnlyTheGivenLengthAndReadsItBack()
        {
            CAENRFIDTag tag = Tag(1);
            source.WriteTagData_EPC_C1G2(tag, 3, 0x0F00, 4, new byte[] { 1, 2, 3, 4 });
            // Only the given length of 1 is copied from the two-byte buffer, so a single 9 lands
            // at 0x0F02 and the bytes on either side keep the first write's values.
            source.WriteTagData_EPC_C1G2(tag, 3, 0x0F02, 1, new byte[] { 9, 9 }, 0);

            Assert.Equal(new byte[] { 1, 2, 9, 4 }, source.ReadTagData_EPC_C1G2(tag, 3, 0x0F00, 4));
        }

        [Fact]
        public void ReaderErrorStatusesReachTheCallerWithTheirText()
        {
            // Twelve zero bytes match no listed tag, so the read is refused as an unknown tag.
            CAENRFIDTag stranger = new CAENRFIDTag(new byte[12], 12, source);

            Assert.Equal("RFID Error:  Tag not present",
                         Assert.Throws<CAENRFIDException>(() => source.ReadTagData_EPC_C1G2(stranger, 3, 0, 2)).Message);
            // 0x11111111 differs from the tag's access password; address 4095 plus 2 bytes reaches
            // 4097, past the 4096-byte bank; Source_9 is not the reader's one source.
            Assert.Equal("RFID Error:  Tag Locked",
                         Assert.Throws<CAENRFIDException>(() => source.WriteTagData_EPC_C1G2(Tag(0), 3, 0x0F00, 2, new byte[2], 0x11111111)).Message);
            Assert.Equal("RFID Error:  Bad Tag's address",
                         Assert.Throws<CAENRFIDException>(() => source.ReadTagData_EPC_C1G2(Tag(0), 3, 4095, 2)).Message);
            Assert.Equal("RFID Error:  Invalid Source Name",
                         Assert.Throws<CAENRFIDException>(() => reader.GetSource("Source_9").InventoryTag()).Message);
        }

        [Fact]
        public void ReaderInfoGivesModelAndSerialNumber()
        {
            CAENRFIDReaderInfo info = reader.GetReaderInfo();

            Assert.Equal("R-STANDIN", info.GetModel());
            Assert.Equal("SN000001", info.GetSerialNumber());
        }

        [Fact]
        public void EventInventoryRaisesOneEventPerTagInOrder()
        {
            List<CAENRFIDNotify> seen = new List<CAENRFIDNotify>();
            reader.CAENRFIDEvent += (sender, e) => seen.AddRange(e.Data);

            source.EventInventoryTag();

            Assert.Equal(new[] { 1, 2 }, seen.Select(n => (int)n.GetTagID()[11]));
            Assert.All(seen, n => Assert.Equal("Ant0", n.GetReadPoint()));
            Assert.All(seen, n => Assert.InRange(n.GetDate(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1)));
        }

        [Fact]
        public void ChannelHoldsSourcesAndTriggersUntilDeallocated()
        {
            CAENRFIDTrigger trigger = reader.GetTrigger("Trigger_0");
            CAENRFIDChannel channel = reader.AllocateChannel("Channel_T", "127.0.0.1", 2000);

            channel.AddSource(source);
            // The reader counts a channel as active only while it holds at least one source and
            // one trigger, so the status turns true only after the trigger is added.
            Assert.False(channel.GetChannelStatus());
            channel.AddTrigger(trigger);
            Assert.True(channel.IsSourcePresent(source) && channel.IsTriggerPresent(trigger) && channel.GetChannelStatus());
            channel.RemoveSource(source);
            channel.RemoveTrigger(trigger);
            Assert.False(channel.IsSourcePresent(source) || channel.IsTriggerPresent(trigger));
            // Removing a source the channel no longer holds is reported as an error rather than
            // ignored.
            Assert.Contains("Source not in Channel", Assert.Throws<CAENRFIDException>(() => channel.RemoveSource(source)).Message);

            reader.DeallocateChannel(channel);
            // After deallocation the two calls fail with different texts: the add as an invalid
            // object, the status query as a channel not found.
            Assert.Equal("RFID Error: Invalid Object", Assert.Throws<CAENRFIDException>(() => channel.AddSource(source)).Message);
            Assert.Contains("Channel not found", Assert.Throws<CAENRFIDException>(() => channel.GetChannelStatus()).Message);
        }

        [Fact]
        public void AMissingSerialPortOrAnUnreachableHostIsRefused()
        {
            using (CAENRFIDReader serial = new CAENRFIDReader())
                Assert.Equal("RFID Error:  Error while opening RS232 Port",
                             Assert.Throws<CAENRFIDException>(() => serial.Connect(CAENRFIDPort.CAENRFID_RS232, "/nonexistent:115200:N:8:1")).Message);
            // Nothing listens on this loopback address, so the connection is refused.
            using (CAENRFIDReader tcp = new CAENRFIDReader())
                Assert.Equal("RFID Error:  Communication Error",
                             Assert.Throws<CAENRFIDException>(() => tcp.Connect(CAENRFIDPort.CAENRFID_TCP, "127.0.0.3")).Message);
        }
    }
}
