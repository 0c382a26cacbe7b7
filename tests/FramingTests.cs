/*
 * Each test plays the reader itself: the fixture listens on a loopback address, lets the library
 * connect, and keeps the accepted socket to read the library's requests and write replies split,
 * joined or repeated as the test needs. Request gives one request's pid and read length, Reply
 * builds a matching read answer from that pair, and ReadTag runs a library read on a worker task
 * so the test thread stays free to answer it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using com.renvolor.RFIDLibrary;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The library against a reader played by the test on 127.0.0.2:1000, which answers with the
    /// bytes split or joined as each test needs.
    /// </summary>
    [Collection("reader")]
    public class FramingTests : IDisposable
    {
        readonly TcpListener listener = new TcpListener(IPAddress.Parse("127.0.0.2"), 1000);
        readonly CAENRFIDReader reader = new CAENRFIDReader();
        readonly TcpClient device;
        readonly NetworkStream stream;

        public FramingTests()
        {
            // The listener must be started before Connect, or the library's connection attempt
            // finds nothing listening; the accept that follows then takes the queued connection.
            listener.Start();
            reader.Connect(CAENRFIDPort.CAENRFID_TCP, "127.0.0.2");
            device = listener.AcceptTcpClient();
            stream = device.GetStream();
        }

        public void Dispose()
        {
            reader.Dispose();
            device.Close();
            listener.Stop();
        }

        /// <summary>Reads one request; returns its pid and the value of its AVP_LENGTH.</summary>
        KeyValuePair<int, int> Request()
        {
            byte[] header = Read(8);
            byte[] body = Read((header[6] << 8 | header[7]) - 8);
            int length = 0;
            // Each AVP is stepped over by its own length field; the value of type 80 is the number
            // of bytes the read asked for.
            for (int pos = 0; pos < body.Length; pos += body[pos + 2] << 8 | body[pos + 3])
                if ((body[pos + 4] << 8 | body[pos + 5]) == 80)
                    length = body[pos + 6] << 8 | body[pos + 7];
            return new KeyValuePair<int, int>(header[2] << 8 | header[3], length);
        }

        byte[] Read(int count)
        {
            byte[] buffer = new byte[count];
            for (int read = 0; read < count;)
                read += stream.Read(buffer, read, count - read);
            return buffer;
        }

        static byte[] Avp(int type, params byte[] value)
        {
            return new byte[] { 0, 0, 0, (byte)(6 + value.Length), 0, (byte)type }.Concat(value).ToArray();
        }

        /// <summary>A read reply of the request's length, each byte that length.</summary>
        static byte[] Reply(KeyValuePair<int, int> request)
        {
            // For a request of length 3 this is AVP 77 holding 3,3,3 (9 bytes) and a zero status
            // AVP (8 bytes), so the length byte is 8 + 17 = 25; the copied pid lets the library
            // match the reply to its caller.
            byte[] avps = Avp(77, Enumerable.Repeat((byte)request.Value, request.Value).ToArray()).Concat(Avp(2, 0, 0)).ToArray();
            return new byte[] { 0, 1, (byte)(request.Key >> 8), (byte)request.Key, 0, 0, 0, (byte)(8 + avps.Length) }.Concat(avps).ToArray();
        }

        Task<byte[]> ReadTag(short length)
        {
            CAENRFIDLogicalSource source = reader.GetSource("Source_0");
            return Task.Run(() => source.ReadTagData_EPC_C1G2(new CAENRFIDTag(new byte[12], 12, source), 3, 0, length));
        }

        [Fact]
        public void AReplySplitAcrossTwoReadsIsJoined()
        {
            Task<byte[]> read = ReadTag(3);
            byte[] reply = Reply(Request());

            // The first write holds only part of the header, and the pause lets it arrive alone,
            // so the library must wait for the rest before decoding.
            stream.Write(reply, 0, 5);
            Thread.Sleep(200);
            stream.Write(reply, 5, reply.Length - 5);

            Assert.Equal(new byte[] { 3, 3, 3 }, read.Result);
        }

        [Fact]
        public void AnEventInventoryWithNoTagEndsWithoutAnEvent()
        {
            int events = 0;
            reader.CAENRFIDEvent += (sender, e) => events++;
            Task inventory = Task.Run(() => reader.GetSource("Source_0").EventInventoryTag());

            Request();
            // With no tags the event inventory is answered by the status frame alone: a 6-byte AVP
            // header and a two-byte zero status, with no packet header.
            stream.Write(Avp(2, 0, 0), 0, 8);

            Assert.True(inventory.Wait(5000));
            Assert.Equal(0, events);
        }

        [Fact]
        public void TwoRepliesInOneReadEachReachTheirCaller()
        {
            Task<byte[]> two = ReadTag(2), four = ReadTag(4);
            // Both requests are read before either reply is sent; each reply carries its own
            // request's pid and length, so each caller can recognise its bytes by value.
            byte[] replies = Reply(Request()).Concat(Reply(Request())).ToArray();

            stream.Write(replies, 0, replies.Length);

            Assert.Equal(new byte[] { 2, 2 }, two.Result);
            Assert.Equal(new byte[] { 4, 4, 4, 4 }, four.Result);
        }

        [Fact]
        public void ARepeatedReplyLeavesTheLinkWorking()
        {
            Task<byte[]> two = ReadTag(2);
            byte[] replies = Reply(Request());
            // The second copy carries a pid that no caller is still waiting on.
            replies = replies.Concat(replies).ToArray();
            stream.Write(replies, 0, replies.Length);
            Assert.True(two.Wait(5000));

            Task<byte[]> four = ReadTag(4);
            byte[] reply = Reply(Request());
            stream.Write(reply, 0, reply.Length);

            Assert.True(four.Wait(5000));
            Assert.Equal(new byte[] { 4, 4, 4, 4 }, four.Result);
        }

        [Fact]
        public void AReaderThatClosesTheLinkLeavesNoReadSpinning()
        {
            // The half-second wait lets the library see the closed stream; a loop that kept
            // reading zero bytes would use nearly all of the measured second, well over the 500 ms
            // allowed.
            device.Close();
            Thread.Sleep(500);
            TimeSpan before = Process.GetCurrentProcess().TotalProcessorTime;
            Thread.Sleep(1000);

            Assert.InRange((Process.GetCurrentProcess().TotalProcessorTime - before).TotalMilliseconds, 0, 500);
        }
    }
}
