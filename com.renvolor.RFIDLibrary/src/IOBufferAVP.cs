using System;
using System.Diagnostics;
using System.Text;
using System.Threading;
using com.renvolor.RFIDLibrary.Data;

namespace com.renvolor.RFIDLibrary
{
    public partial class CAENRFIDReader
    {
        #region IOBuffer

        /// <summary>
        /// Reads the AVPs of one received packet. An AVP is a 0x0000 cookie, its length with its
        /// 6-byte header, its attribute type and its value, all big-endian.
        /// </summary>
        private partial class IOBuffer
        {
            /// <summary>
            /// How long GetPacket waits for a reply, in milliseconds.
            /// </summary>
            private const int REPLY_TIMEOUT = 5000;

            private DataProvider m_provider;

            /// <summary>
            /// The packet being read. A packet with a header is read from past the header, a lone
            /// AVP frame from its start.
            /// </summary>
            protected internal ByteBuffer IBuffer;

            protected internal IOBuffer(DataProvider provider)
            {
                m_provider = provider;
            }

            /// <summary>
            /// Waits up to REPLY_TIMEOUT for the oldest packet queued under pid and loads it into
            /// IBuffer. Returns false when none came.
            /// </summary>
            protected internal bool GetPacket(short pid)
            {
                Stopwatch waited = Stopwatch.StartNew();
                ByteBuffer packet = m_provider.GetPacket(pid);

                while (packet == null && waited.ElapsedMilliseconds < REPLY_TIMEOUT)
                {
                    Thread.Sleep(1);
                    packet = m_provider.GetPacket(pid);
                }

                if (packet == null)
                    return false;

                IBuffer = packet;
                IBuffer.position(IBuffer.array()[1] == 0x01 ? HEADER_SIZE : 0);
                return true;
            }

            protected internal short getAVPPid()
            {
                return m_provider.getAVPPid();
            }

            /// <summary>
            /// Reads the header of the AVP at the position and returns its value length. Throws
            /// when the AVP is not of the given type or runs past the packet.
            /// </summary>
            private int getAVPHeader(AVPCommands type)
            {
                try
                {
                    IBuffer.getShort();
                    int length = IBuffer.getShort() - 6;
                    int attribute = IBuffer.getShort();

                    if (attribute == (int)type && length >= 0 && length <= IBuffer.capacity() - IBuffer.position())
                        return length;
                }
                catch (Exception e) { }

                throw new CAENRFIDException("@ Communication Error");
            }

            protected internal String getstringAVP(AVPCommands type, int maxChars)
            {
                byte[] value = getDataAVPCompact(type);
                String text = Encoding.ASCII.GetString(value).Split('\0')[0];

                return (text.Length > maxChars) ? text.Substring(0, maxChars) : text;
            }

            protected internal short getShortAVP(AVPCommands type)
            {
                return ByteBuffer.wrap(getDataAVP(type, 2)).getShort();
            }

            /// <summary>
            /// Returns the first length bytes of the AVP's value and moves past the whole AVP.
            /// </summary>
            protected internal byte[] getDataAVP(AVPCommands type, int length)
            {
                int start = IBuffer.position();
                int avplen = getAVPHeader(type);

                if (length > avplen)
                    throw new CAENRFIDException("@ Communication Error");

                byte[] value = new byte[length];
                IBuffer.get(value, 0, length);
                IBuffer.position(start + 6 + avplen);
                return value;
            }

            /// <summary>
            /// Returns the whole value of the AVP, its length taken from the AVP header.
            /// </summary>
            protected internal byte[] getDataAVPCompact(AVPCommands type)
            {
                int start = IBuffer.position();
                int avplen = getAVPHeader(type);

                IBuffer.position(start);
                return getDataAVP(type, avplen);
            }

            /// <summary>
            /// The value holds seconds since 1970 and microseconds, two 32-bit words.
            /// </summary>
            protected internal uint[] getDateAVP(AVPCommands type)
            {
                ByteBuffer value = ByteBuffer.wrap(getDataAVP(type, 8));

                return new uint[] { (uint)value.getInt(), (uint)value.getInt() };
            }
        }

        #endregion
    }
}
