// STAND-IN for the RFID reader device (not the real reader): a console program that listens on
// TCP port 1000 on 127.0.0.1 and answers the commands the library sends, from tags kept in memory.
//
// Wire format, big-endian:
//   packet: 0x0001, pid, flags 0x0000, total length in bytes (8-byte header), then AVPs
//   AVP:    0x0000, length including its 6-byte header, attribute type, value
// A command carries AVP_COMMAND (1) with its code and its parameter AVPs. The reply has the
// command's pid, its value AVPs, and ends with AVP_RESULT (2) holding a status code (0 = OK).
// The event inventory (0x13) is answered with each AVP as a frame of its own and no header,
// then an AVP_RESULT frame.
//
// Commands answered: 0x12 inventory, 0x13 event inventory, 0x96 EPC C1G2 read, 0x97 EPC C1G2
// write, 0x9e reader info, and the channel commands 0x53, 0x54, 0x5d, 0x5e, 0x40, 0x42, 0x77,
// 0x8f, 0xa9; anything else gets status 127.
// One logical source, "Source_0", with one read point, "Ant0". Each tag has four banks of 4096
// bytes addressed by byte. A password sent with a read or write must equal the tag's access
// password, bytes 4..7 of bank 0 (status 204 otherwise); an unknown tag ID gets status 202, a
// range outside the bank 205, an unknown source 104, an unknown channel 122.
//
// Tag file (first argument; without it, one tag with blank memory):
//   # comment
//   tag <ID in hex>
//   <bank> <byte address in hex> <bytes in hex, spaces allowed>
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace ReaderStandIn
{
    public class StandIn
    {
        public const int Port = 1000;
        const int BankSize = 4096;

        class Tag
        {
            public byte[] Id;
            public byte[][] Banks = { new byte[BankSize], new byte[BankSize], new byte[BankSize], new byte[BankSize] };
        }

        class Channel
        {
            public HashSet<string> Sources = new HashSet<string>();
            public HashSet<string> Triggers = new HashSet<string>();
        }

        readonly List<Tag> tags = new List<Tag>();
        readonly Dictionary<string, Channel> channels = new Dictionary<string, Channel>();
        readonly object state = new object();
        TcpListener listener;

        public static void Main(string[] args)
        {
            StandIn standIn = Start(args.Length > 0 ? args[0] : null);
            Console.WriteLine("Stand-in reader listening on 127.0.0.1:" + Port + " with " + standIn.tags.Count + " tag(s)");
            Thread.Sleep(Timeout.Infinite);
        }

        public static StandIn Start(string tagFile)
        {
            StandIn standIn = new StandIn();
            standIn.Load(tagFile);
            standIn.listener = new TcpListener(IPAddress.Loopback, Port);
            standIn.listener.Start();
            new Thread(standIn.Accept) { IsBackground = true }.Start();
            return standIn;
        }

        public void Stop()
        {
            listener.Stop();
        }

        void Load(string tagFile)
        {
            if (tagFile == null)
            {
                tags.Add(new Tag { Id = new byte[12] });
                return;
            }
            foreach (string raw in File.ReadAllLines(tagFile))
            {
                string line = raw.Trim();
                if (line.Length == 0 || line.StartsWith("#"))
                    continue;
                string[] words = line.Split(new[] { ' ', '\t' }, 3, StringSplitOptions.RemoveEmptyEntries);
                if (words[0] == "tag")
                    tags.Add(new Tag { Id = Hex(words[1]) });
                else
                {
                    byte[] data = Hex(words[2]);
                    Array.Copy(data, 0, tags.Last().Banks[int.Parse(words[0])], Convert.ToInt32(words[1], 16), data.Length);
                }
            }
        }

        static byte[] Hex(string text)
        {
            text = new string(text.Where(c => !char.IsWhiteSpace(c)).ToArray());
            byte[] bytes = new byte[text.Length / 2];
            for (int i = 0; i < bytes.Length; i++)
                bytes[i] = Convert.ToByte(text.Substring(i * 2, 2), 16);
            return bytes;
        }

        void Accept()
        {
            try
            {
                while (true)
                {
                    TcpClient client = listener.AcceptTcpClient();
                    new Thread(() => Serve(client)) { IsBackground = true }.Start();
                }
            }
            catch (SocketException) { }
            catch (ObjectDisposedException) { }
        }

        void Serve(TcpClient client)
        {
            using (client)
            using (NetworkStream stream = client.GetStream())
            {
                try
                {
                    while (true)
                    {
                        byte[] header = ReadExactly(stream, 8);
                        if (header == null)
                            return;
                        int length = header[6] << 8 | header[7];
                        byte[] body = ReadExactly(stream, length - 8);
                        if (body == null)
                            return;
                        byte[] reply;
                        lock (state)
                            reply = Answer((short)(header[2] << 8 | header[3]), Avps(body));
                        stream.Write(reply, 0, reply.Length);
                    }
                }
                catch (IOException) { }
            }
        }

        static byte[] ReadExactly(Stream stream, int count)
        {
            byte[] buffer = new byte[count];
            for (int read = 0, n; read < count; read += n)
                if ((n = stream.Read(buffer, read, count - read)) == 0)
                    return null;
            return buffer;
        }

        static List<KeyValuePair<int, byte[]>> Avps(byte[] body)
        {
            List<KeyValuePair<int, byte[]>> avps = new List<KeyValuePair<int, byte[]>>();
            for (int pos = 0; pos + 6 <= body.Length;)
            {
                int length = body[pos + 2] << 8 | body[pos + 3];
                int type = body[pos + 4] << 8 | body[pos + 5];
                avps.Add(new KeyValuePair<int, byte[]>(type, body.Skip(pos + 6).Take(length - 6).ToArray()));
                pos += Math.Max(length, 6);
            }
            return avps;
        }

        static byte[] Avp(int type, byte[] value)
        {
            byte[] avp = new byte[6 + value.Length];
            avp[2] = (byte)(avp.Length >> 8);
            avp[3] = (byte)avp.Length;
            avp[4] = (byte)(type >> 8);
            avp[5] = (byte)type;
            value.CopyTo(avp, 6);
            return avp;
        }

        static byte[] Word(int value)
        {
            return new[] { (byte)(value >> 8), (byte)value };
        }

        static byte[] Text(string value)
        {
            return Encoding.ASCII.GetBytes(value);
        }

        static byte[] Packet(short pid, List<byte[]> avps, int status)
        {
            avps.Add(Avp(2, Word(status)));
            int length = 8 + avps.Sum(a => a.Length);
            List<byte> packet = new List<byte> { 0, 1, (byte)(pid >> 8), (byte)pid, 0, 0, (byte)(length >> 8), (byte)length };
            avps.ForEach(packet.AddRange);
            return packet.ToArray();
        }

        byte[] Answer(short pid, List<KeyValuePair<int, byte[]>> request)
        {
            Func<int, byte[]> get = type => request.Where(a => a.Key == type).Select(a => a.Value).FirstOrDefault();
            Func<int, string> text = type => get(type) == null ? null : Encoding.ASCII.GetString(get(type));
            int command = get(1)[0] << 8 | get(1)[1];
            List<byte[]> avps = new List<byte[]>();
            int status = 0;
            Channel channel = null;

            if (text(30) != null && !channels.TryGetValue(text(30), out channel) && command != 0x53)
                return Packet(pid, avps, 122);

            switch (command)
            {
                case 0x12:
                case 0x13:
                    if (text(251) != "Source_0")
                        status = 104;
                    else
                        foreach (Tag tag in tags)
                            avps.AddRange(Seen(tag));
                    if (command == 0x12)
                        break;
                    // Event inventory: every AVP in a frame of its own, the status last.
                    avps.Add(Avp(2, Word(status)));
                    return avps.SelectMany(a => a).ToArray();
                case 0x96:
                case 0x97:
                    status = Access(command, get, avps);
                    break;
                case 0x9e:
                    avps.Add(Avp(118, Text("R-STANDIN")));
                    avps.Add(Avp(118, Text("SN000001")));
                    break;
                case 0x53:
                    if (channel != null)
                        status = 100;
                    else
                        channels[text(30)] = new Channel();
                    break;
                case 0x54:
                    channels.Remove(text(30));
                    break;
                case 0x5d:
                    channel.Sources.Add(text(251));
                    break;
                case 0x5e:
                    status = channel.Sources.Remove(text(251)) ? 0 : 109;
                    break;
                case 0x40:
                    channel.Triggers.Add(text(32));
                    break;
                case 0x42:
                    status = channel.Triggers.Remove(text(32)) ? 0 : 121;
                    break;
                case 0x77:
                    avps.Add(Avp(87, Word(channel.Sources.Contains(text(251)) ? 1 : 0)));
                    break;
                case 0x8f:
                    avps.Add(Avp(87, Word(channel.Triggers.Contains(text(32)) ? 1 : 0)));
                    break;
                case 0xa9:
                    // A channel is active once it has a source and a trigger.
                    avps.Add(Avp(87, Word(channel.Sources.Count > 0 && channel.Triggers.Count > 0 ? 1 : 0)));
                    break;
                default:
                    status = 127;
                    break;
            }
            return Packet(pid, avps, status);
        }

        static IEnumerable<byte[]> Seen(Tag tag)
        {
            TimeSpan now = DateTime.UtcNow - new DateTime(1970, 1, 1);
            long seconds = (long)now.TotalSeconds;
            int micro = (int)(now.Ticks % TimeSpan.TicksPerSecond / 10);
            yield return Avp(251, Text("Source_0"));
            yield return Avp(34, Text("Ant0"));
            yield return Avp(16, new[] { (byte)(seconds >> 24), (byte)(seconds >> 16), (byte)(seconds >> 8), (byte)seconds,
                                        (byte)(micro >> 24), (byte)(micro >> 16), (byte)(micro >> 8), (byte)micro });
            yield return Avp(18, Word(3));
            yield return Avp(15, Word(tag.Id.Length));
            yield return Avp(17, tag.Id);
        }

        /// <summary>EPC C1G2 read (0x96) or write (0x97) of one tag's bank.</summary>
        int Access(int command, Func<int, byte[]> get, List<byte[]> avps)
        {
            Tag tag = tags.FirstOrDefault(t => t.Id.SequenceEqual(get(17)));
            if (tag == null)
                return 202;
            int bank = get(113)[0] << 8 | get(113)[1];
            int address = get(78)[0] << 8 | get(78)[1];
            int length = get(80)[0] << 8 | get(80)[1];
            if (bank > 3 || address + length > BankSize)
                return 205;
            if (get(115) != null && !get(115).SequenceEqual(tag.Banks[0].Skip(4).Take(4)))
                return 204;
            if (command == 0x96)
                avps.Add(Avp(77, tag.Banks[bank].Skip(address).Take(length).ToArray()));
            else
                Array.Copy(get(77), 0, tag.Banks[bank], address, length);
            return 0;
        }
    }
}
