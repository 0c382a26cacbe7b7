/*
 * Carries framed packets between the reader and the library over either a TCP socket or a serial
 * port. Connect opens the chosen transport and starts receiving: TCP through a BeginRead loop that
 * posts itself again, serial through the DataReceived event. Both receive paths take m_rx_mutex,
 * append the bytes to global_rx_rawbuffer and let UpdateCache cut complete frames out of it into
 * PacketCache, keyed by protocol id. NextPid hands out ids, SendPacket writes a packet, and
 * GetPacket returns the oldest frame queued under an id, or null when none has arrived. m_tx_mutex
 * serialises writes and id allocation, m_rx_mutex guards the cache, and gb_rx_mutex guards the raw
 * buffer.
 */
using System;
using com.renvolor.RFIDLibrary;
using System.Net.Sockets;
using System.IO.Ports;
using com.renvolor.RFIDLibrary.Data;
using System.Collections;
using System.Threading;
using System.Collections.Generic;

namespace com.renvolor.RFIDLibrary
{
    public partial class CAENRFIDReader
    {
        #region DataProvider

        private class DataProvider
        {
            /// <summary>
            /// Static, so ids keep counting across every DataProvider instance rather than
            /// restarting per connection.
            /// </summary>
            private static short m_pid = 0;                 //protocol id
            private bool m_is_connected = false;
            /// <summary>
            /// Chooses the branch taken in SendPacket and Disconnect; Connect sets it first, even
            /// when the connection then fails.
            /// </summary>
            private CAENRFIDPort m_connection_type;
            private SerialPort m_serial_port;
            private TcpClient m_tcp_client;
            private NetworkStream m_tcp_stream;

            public DataProvider()
            {

            }

            /// <summary>
            /// A connection failure throws CAENRFIDException on either transport, and leaves
            /// m_is_connected false.
            /// </summary>
            public void Connect(CAENRFIDPort connection_type, String address)
            {
                m_connection_type = connection_type;

                switch (m_connection_type)
                {
                    case CAENRFIDPort.CAENRFID_TCP:

                        try
                        {
                            // The TCP port is fixed at 1000 and address supplies only the host;
                            // NoDelay turns off Nagle's algorithm so short packets are sent at
                            // once.
                            m_tcp_client = new TcpClient(address, 1000);
                            m_tcp_client.NoDelay = true;
                            m_tcp_stream = m_tcp_client.GetStream();
                            m_is_connected = true;

                            // Starts the receive loop; passing this as the state object lets the
                            // static callback reach this instance's stream, buffer and locks.
                            m_tcp_stream.BeginRead(m_tcp_read_buffer, 0, m_tcp_read_buffer.Length, new AsyncCallback(TcpStreamReadCallBack), this);
                        }
                        catch (Exception e)
                        {
                            // m_tcp_client is null if its constructor failed, and m_tcp_stream may
                            // be null as well; the empty catch swallows whatever this cleanup
                            // throws so the caller sees only the CAENRFIDException.
                            try
                            {
                                m_tcp_client.Close();
                                m_tcp_stream.Close();
                            }
                            catch (Exception ex) { };
                            throw new CAENRFIDException("@ Communication Error");
                        }

                        break;

                    case CAENRFIDPort.CAENRFID_RS232:

                        // Defaults for any sections the address leaves out.
                        int baudrate = 115200;
                        StopBits stopbits = StopBits.One;
                        int databit = 8;
                        Parity parity = Parity.None;
                        
                        // The address reads port[:baud[:parity[:databits[:stopbits]]]], and each
                        // case below reads one more section. For example "COM2:9600:E" gives port
                        // COM2, 9600 baud, even parity, and the default 8 data bits and one stop
                        // bit.
                        string[] sections = address.Split(new Char[] {':'}); //("COM2:115200:N:8:1")

                        String strPort;

                        switch (sections.Length)
                        {
                            case 1:
                                strPort = sections[0];
                                break;

                            case 2:
                                strPort = sections[0];
                                // A non-numeric baud rate makes Convert.ToInt32 throw here, before
                                // the try below, so it reaches the caller as a FormatException and
                                // not a CAENRFIDException.
                                baudrate = System.Convert.ToInt32(sections[1]);
                                break;

                            case 3:
                                strPort = sections[0];
                                baudrate = System.Convert.ToInt32(sections[1]);

                                // The parity letter is matched without regard to case; any letter
                                // other than N, E, M, O or S keeps Parity.None.
                                if (sections[2].ToUpper().Equals("N"))
                                    parity = Parity.None;

                                if (sections[2].ToUpper().Equals("E"))
                                    parity = Parity.Even;

                                if (sections[2].ToUpper().Equals("M"))
                                    parity = Parity.Mark;

                                if (sections[2].ToUpper().Equals("O"))
                                    parity = Parity.Odd;

                                if (sections[2].ToUpper().Equals("S"))
                                    parity = Parity.Space;
                                
                                break;

                            case 4:
                                strPort = sections[0];
                                baudrate = System.Convert.ToInt32(sections[1]);

                                if (sections[2].ToUpper().Equals("N"))
                                    parity = Parity.None;

                                if (sections[2].ToUpper().Equals("E"))
                                    parity = Parity.Even;

                                if (sections[2].ToUpper().Equals("M"))
                                    parity = Parity.Mark;

                                if (sections[2].ToUpper().Equals("O"))
                                    parity = Parity.Odd;

                                if (sections[2].ToUpper().Equals("S"))
                                    parity = Parity.Space;

                                databit = System.Convert.ToInt32(sections[3]);
                                break;

                            case 5:
                                strPort = sections[0];
                                baudrate = System.Convert.ToInt32(sections[1]);

                                if (sections[2].ToUpper().Equals("N"))
                                    parity = Parity.None;

                                if (sections[2].ToUpper().Equals("E"))
                                    parity = Parity.Even;

                                if (sections[2].ToUpper().Equals("M"))
                                    parity = Parity.Mark;

                                if (sections[2].ToUpper().Equals("O"))
                                    parity = Parity.Odd;

                                if (sections[2].ToUpper().Equals("S"))
                                    parity = Parity.Space;

                                databit = System.Convert.ToInt32(sections[3]);

                                // Stop bits are compared as doubles, so "1", "1.0" and "1.5" all
                                // match. They are parsed with the invariant culture, so "1.5" reads
                                // the same whatever the system's decimal separator.
                                if (double.Parse(sections[4], System.Globalization.CultureInfo.InvariantCulture) == 1.0)
                                    stopbits = StopBits.One;

                                if (double.Parse(sections[4], System.Globalization.CultureInfo.InvariantCulture) == 1.5)
                                    stopbits = StopBits.OnePointFive;

                                if (double.Parse(sections[4], System.Globalization.CultureInfo.InvariantCulture) == 2.0)
                                    stopbits = StopBits.Two;

                                // A stop-bit value other than 1, 1.5 or 2 keeps the default
                                // StopBits.One.
                                break;

                            default:
                                // Split always returns at least one element, so this case is
                                // reached only with six or more sections; then only the port is
                                // used and every other setting keeps its default.
                                strPort = sections[0];
                                break;
                        }

                        try
                        {
                            // The port name is trimmed and upper-cased, so " com3 " opens COM3.
                            string port = strPort.Trim().ToUpper();
                            
                            m_serial_port = new SerialPort(port, baudrate, parity, databit, stopbits);
                            // The handler is attached before Open, so it is already in place when
                            // the first bytes arrive.
                            m_serial_port.DataReceived += new SerialDataReceivedEventHandler(OnSerialDataReceived);
                            m_serial_port.Open();
                            // A threshold of 1 raises DataReceived for every byte, so partial
                            // packets reach UpdateRawBuffer and are reassembled there.
                            m_serial_port.ReceivedBytesThreshold = 1;
                            
                            // Drops bytes the driver buffered before this point, and clearing
                            // global_rx_rawbuffer drops any partial frame left from an earlier
                            // session, so frame parsing starts on fresh data.
                            m_serial_port.DiscardInBuffer();
                            
                            gb_rx_mutex.WaitOne();
                            global_rx_rawbuffer = null;
                            gb_rx_mutex.ReleaseMutex();

                        }
                        catch (Exception e)
                        {
                            throw new CAENRFIDException("@ Error while opening RS232 Port");
                        };

                        // Reached only when the port opened without an exception.
                        m_is_connected = true;

                        break;
                }
            }

            /// <summary>
            /// Does nothing when not connected. A TCP close failure is rethrown as
            /// CAENRFIDException and leaves m_is_connected true; an exception from the serial Close
            /// passes through unchanged.
            /// </summary>
            public void Disconnect()
            {
                if (m_is_connected)
                {
                    switch (m_connection_type)
                    {
                        case CAENRFIDPort.CAENRFID_TCP:
                            try
                            {
                                m_tcp_client.Close();
                                m_tcp_stream.Close();
                                m_is_connected = false;
                            }
                            catch
                            {
                                throw new CAENRFIDException("@ Reader Busy");
                            }

                            break;

                        case CAENRFIDPort.CAENRFID_RS232:
                            m_serial_port.Close();
                            m_is_connected = false;

                            break;
                    }
                }
            }

            /// <summary>
            /// Lock order on the receive path is m_rx_mutex first, then gb_rx_mutex inside
            /// UpdateRawBuffer; any new code taking both must keep that order.
            /// </summary>
            Mutex m_tx_mutex = new Mutex();
            Mutex m_rx_mutex = new Mutex();
            Hashtable m_rx_packet_cache = new Hashtable();

            byte[] m_in_array = new byte[10];
            ByteBuffer m_in_tmp_buffer = new ByteBuffer();
            
            short InventoryWPID;
            short InventoryRPID;
            /// <summary>
            /// Sets the id under which UpdateCache files frames of the cookie-and-length form, so
            /// that GetPacket(getAVPPid()) retrieves them.
            /// </summary>
            public void SetInventoryPID(short p)
            {
                InventoryWPID = p;
                InventoryRPID = p;
            }
            internal short getAVPPid()
            {
                return InventoryWPID;
            }
            
            /// <summary>
            /// Post-increment returns the value before the step: the first call gives 0, the next
            /// 1. The short wraps from 32767 to -32768 in the default unchecked context.
            /// </summary>
            public short NextPid
            {
                get
                {
                    m_tx_mutex.WaitOne();
                    short pid = m_pid++;
                    m_tx_mutex.ReleaseMutex(); 
                    return pid;
                }
            }

            /// <summary>
            /// Returns true once the bytes are written and false on any write exception. It does
            /// not wait for or check a reply; replies arrive through GetPacket.
            /// </summary>
            public bool SendPacket(ByteBuffer buff)
            {
                switch (m_connection_type)
                {
                    case CAENRFIDPort.CAENRFID_TCP:
                        
                        // TCP writes buff.capacity() bytes from the start of the backing array, so
                        // the packet must fill the whole buffer.
                        buff.rewind();
                        try
                        {
                            m_tx_mutex.WaitOne();     //lock
                            
                            m_tcp_stream.Write(buff.array(), 0, buff.capacity());

                        }
                        catch (Exception e)
                        {
                            return false;
                        }
                        finally
                        {
                            m_tx_mutex.ReleaseMutex();    //unlock
                        }

                        return true;

                    case CAENRFIDPort.CAENRFID_RS232:
                        
                        buff.rewind();
                        try
                        {
                            m_tx_mutex.WaitOne();   //lock

                            byte[] stream = buff.array();
                            int size = stream.Length;

                            // A packet longer than one byte first discards unread bytes held in
                            // the driver's input buffer; a one-byte write leaves them. Bytes
                            // already moved into global_rx_rawbuffer are not affected.
                            if (size != 1)
                            {
                                m_serial_port.DiscardInBuffer();
                            }

                            m_serial_port.Write(stream, 0, size);

                        }
                        catch (Exception e)
                        {
                            return false;
                        }
                        finally
                        {
                            m_tx_mutex.ReleaseMutex();  //unlock
                        }

                        return true;
                }

                // Reached only when the connection type matches neither transport.
                return false;
            }

            /// <summary>
            /// Maps a protocol id to a Queue of ByteBuffer frames, oldest first. Writers and
            /// readers both run under m_rx_mutex.
            /// </summary>
            Dictionary<int, Queue> PacketCache = new Dictionary<int, Queue>(); //protocol id, byte buffer queue

            /// <summary>
            /// Holds received bytes not yet cut into frames: null before any data arrives or after
            /// clearing, and empty after UpdateCache has used every byte.
            /// </summary>
            Byte[] global_rx_rawbuffer = null;
            ByteBuffer tmp_ByteBuffer;
            Mutex gb_rx_mutex = new Mutex();

            /// <summary>
            /// Never blocks: it returns null when no frame is queued for pid, so callers must poll.
            /// The id's entry is removed once its queue is empty, and a later frame with that id
            /// creates a new one.
            /// </summary>
            public ByteBuffer GetPacket(short pid)
            {
                ByteBuffer ret = null;
                Queue avp_queue = null;
                
                try
                {
                    m_rx_mutex.WaitOne();
                    
                    bool ret_var = PacketCache.TryGetValue(pid, out avp_queue);
                    
                    if (ret_var)            //pid found
                    {
                        //Retrieve oldest AVP found
                        ret = (ByteBuffer)avp_queue.Dequeue();

                        //Remove the pid from cache if empty
                        if (avp_queue.Count == 0)
                            PacketCache.Remove(pid);
                        else
                            PacketCache[pid] = avp_queue;
                    }
                }
                catch
                {
                    // An exception also yields null; the finally still releases m_rx_mutex.
                    return null;
                }
                finally
                {
                    m_rx_mutex.ReleaseMutex();
                }
                
                return ret;
            }

            /// <summary>
            /// Drops partly received bytes only; frames already in PacketCache stay. It takes
            /// gb_rx_mutex alone, not m_rx_mutex.
            /// </summary>
            internal void clearGBuffer()
            {
                gb_rx_mutex.WaitOne();
                global_rx_rawbuffer = null;
                gb_rx_mutex.ReleaseMutex();
            }

            /// <summary>
            /// Appends new bytes to global_rx_rawbuffer and then parses, both under gb_rx_mutex.
            /// Every caller shown already holds m_rx_mutex, which UpdateCache relies on for
            /// PacketCache.
            /// </summary>
            private void UpdateRawBuffer(Byte[] rx_data, int rx_data_len)
            {
                int old_len;
                int index=0;

                gb_rx_mutex.WaitOne();

                if (global_rx_rawbuffer == null)
                    old_len = 0;
                else
                    old_len = global_rx_rawbuffer.Length;

                int new_len = old_len + rx_data_len;

                Byte[] tmp_buffer = new Byte[new_len];

                // The lengths differ only when bytes were left from earlier calls. With 4 pending
                // and 10 new, new_len is 14, the old 4 go to indexes 0 to 3 and the new bytes
                // start at index 4.
                if (new_len != rx_data_len)
                {
                    Array.Copy(global_rx_rawbuffer, tmp_buffer, global_rx_rawbuffer.Length);
                    index = global_rx_rawbuffer.Length;
                }

                // The bytes are copied out of rx_data, so the TCP read buffer can be refilled by
                // the next BeginRead without disturbing them.
                Array.Copy(rx_data, 0, tmp_buffer, index, rx_data_len);

                global_rx_rawbuffer = new byte[tmp_buffer.Length];
                Array.Copy(tmp_buffer, global_rx_rawbuffer, tmp_buffer.Length);

                UpdateCache();

                gb_rx_mutex.ReleaseMutex();
            }

            /// <summary>
            /// Scans global_rx_rawbuffer from the front and cuts out every complete frame of either
            /// form it recognises, then keeps only the unused tail. Bytes that fit neither form are
            /// skipped one at a time until a frame boundary is found again. It must run with
            /// gb_rx_mutex and m_rx_mutex held.
            /// </summary>
            private void UpdateCache()
            {
                int new_pos = 0;
                short len, pid;
                //AVPheader
                // cookie          2 bytes
                // pid             2 bytes
                // flag            2 bytes
                // status          2 bytes

                while ((new_pos + 6) < global_rx_rawbuffer.Length) //1 msg is 10 bytes at least, 6 correspond to the first 3 fields (cookie bytes, pid bytes, flag bytes and length bytes)!
                {
                    // The loop needs at least seven bytes from new_pos. This first form needs
                    // bytes 0 and 1 to be 0x00 and 0x01 and bytes 4 and 5 to be zero.
                    if (global_rx_rawbuffer[new_pos] == 0x0 && global_rx_rawbuffer[new_pos + 1] == 0x1 && (global_rx_rawbuffer[new_pos + 4] == 0x00 && global_rx_rawbuffer[new_pos + 5] == 0x00))
                    {

                        // At least one byte past a whole header must be buffered before the length
                        // field is read; otherwise the tail is kept and parsing waits for more
                        // data.
                        if ((new_pos + HEADER_SIZE) < global_rx_rawbuffer.Length)
                        {
                            tmp_ByteBuffer = ByteBuffer.wrap(global_rx_rawbuffer);
                            // The length field is the last two bytes of the header.
                            tmp_ByteBuffer.position(new_pos + HEADER_SIZE - 2);
                            len = tmp_ByteBuffer.getShort();
                            
                            // A length of 0 is taken as an 18-byte frame.
                            if (len == 0)
                                len = 18;

                            // A length shorter than the header cannot be a frame, so the scan
                            // moves on by one byte and tries again.
                            if (len < HEADER_SIZE)
                            {
                                new_pos += 1;
                                continue;
                            }

                            // The frame is not complete yet. Its start is moved to index 0 and
                            // parsing stops until more bytes arrive; when it already starts at 0
                            // the buffer is kept as it is.
                            if (len > (global_rx_rawbuffer.Length - new_pos))
                            {
                                if (new_pos != 0)
                                {
                                    Byte[] rem_array = new Byte[global_rx_rawbuffer.Length - new_pos];
                                    Array.Copy(global_rx_rawbuffer, new_pos, rem_array, 0, global_rx_rawbuffer.Length - new_pos);
                                    global_rx_rawbuffer = new byte[rem_array.Length];
                                    Array.Copy(rem_array, 0, global_rx_rawbuffer, 0, rem_array.Length);
                                }

                                return;
                            }

                            Byte[] buffer = new byte[len];
                            Array.Copy(global_rx_rawbuffer, new_pos, buffer, 0, len);

                            tmp_ByteBuffer = ByteBuffer.wrap(buffer);
                            tmp_ByteBuffer.position(2);
                            // The protocol id sits at offset 2 of the frame.
                            pid = tmp_ByteBuffer.getShort();

                            Queue avp_queue = new Queue();
                            avp_queue.Enqueue(tmp_ByteBuffer);

                            // A packet for a pid that is already queued replaces the one queued,
                            // so the receive path never throws here.
                            PacketCache[pid] = avp_queue;

                            // The scan continues at the first byte after this frame.
                            new_pos += len;
                        }
                        else
                        {
                            if (new_pos != 0)
                            {
                                Byte[] rem_array = new Byte[global_rx_rawbuffer.Length - new_pos];
                                Array.Copy(global_rx_rawbuffer, new_pos, rem_array, 0, global_rx_rawbuffer.Length - new_pos);
                                global_rx_rawbuffer = new byte[rem_array.Length];
                                Array.Copy(rem_array, 0, global_rx_rawbuffer, 0, rem_array.Length);
                            }

                            return;
                        }
                    }
                    else
                    {
                        //calcolo la len
                        tmp_ByteBuffer = ByteBuffer.wrap(global_rx_rawbuffer);
                        tmp_ByteBuffer.position(new_pos);
                        // Second form: a 2-byte cookie at offset 0 followed by a 2-byte length
                        // that counts the whole frame.
                        short cookie = tmp_ByteBuffer.getShort();
                        len = tmp_ByteBuffer.getShort();

                        // Accepted only with a zero cookie and a length of at least 6. For
                        // example, cookie 0 and length 12 with only 8 bytes buffered takes the
                        // incomplete-frame path below and waits.
                        if ((cookie == 0) && (len >= 6))
                        {
                            if (len > (global_rx_rawbuffer.Length - new_pos))
                            {
                                if (new_pos != 0)
                                {
                                    Byte[] rem_array = new Byte[global_rx_rawbuffer.Length - new_pos];
                                    Array.Copy(global_rx_rawbuffer, new_pos, rem_array, 0, global_rx_rawbuffer.Length - new_pos);
                                    global_rx_rawbuffer = new byte[rem_array.Length];
                                    Array.Copy(rem_array, 0, global_rx_rawbuffer, 0, rem_array.Length);
                                }

                                return;
                            }

                            Byte[] buffer = new byte[len];
                            Array.Copy(global_rx_rawbuffer, new_pos, buffer, 0, len);

                            tmp_ByteBuffer = ByteBuffer.wrap(buffer);
                            tmp_ByteBuffer.getShort();
                            tmp_ByteBuffer.getShort();
                            tmp_ByteBuffer.getShort();
                            tmp_ByteBuffer = ByteBuffer.wrap(buffer);

                            //... and save it in cache using WPID as identifier
                            pid = InventoryWPID;
                            Queue avp_queue;
                            // Unlike the first form, these frames pile up in arrival order under
                            // the same id, so each GetPacket call returns the next one.
                            bool ret_var = PacketCache.TryGetValue(pid, out avp_queue);

                            if (ret_var == false)           //pid not found
                            {
                                avp_queue = new Queue();
                                avp_queue.Enqueue(tmp_ByteBuffer);
                                PacketCache.Add(pid, avp_queue);
                            }
                            else
                            {
                                //Get the queue, enqueue the AVP and save it
                                avp_queue.Enqueue(tmp_ByteBuffer);
                                PacketCache[pid] = avp_queue;
                            }

                            new_pos += len;
                        }
                        else
                            new_pos += 1;
                    }
                }

                // Keeps only the bytes after the last consumed frame. With 30 bytes buffered and
                // new_pos at 26, four bytes remain for the next call; when every byte was used,
                // the buffer becomes an empty array.
                if (new_pos != 0)
                {
                    Byte[] rem_array = new Byte[global_rx_rawbuffer.Length - new_pos];
                    Array.Copy(global_rx_rawbuffer, new_pos, rem_array, 0, global_rx_rawbuffer.Length - new_pos);
                    global_rx_rawbuffer = new byte[rem_array.Length];
                    Array.Copy(rem_array, 0, global_rx_rawbuffer, 0, rem_array.Length);
                }
            }

            /// <summary>
            /// With ReceivedBytesThreshold set to 1 this can run for any part of a packet. Whatever
            /// BytesToRead reports is read in one call and passed on for reassembly.
            /// </summary>
            public void OnSerialDataReceived(object sender, SerialDataReceivedEventArgs args)
            {
                Byte[] rx_data = null;
                int rx_data_len = 0;

                try
                {
                    m_rx_mutex.WaitOne();   //lock

                    rx_data_len = m_serial_port.BytesToRead;
                        
                    // The event can fire with nothing left to read, because an earlier call may
                    // already have taken those bytes.
                    if (rx_data_len != 0)
                    {
                        rx_data = new Byte[rx_data_len];
                        m_serial_port.Read(rx_data, 0, rx_data_len);
                        UpdateRawBuffer(rx_data, rx_data_len);
                    }

                }
                finally
                {
                    m_rx_mutex.ReleaseMutex(); //unlock
                }
            }

            /// <summary>
            /// Each TCP read delivers at most 1024 bytes; longer or split frames are joined in
            /// global_rx_rawbuffer.
            /// </summary>
            byte[] m_tcp_read_buffer = new byte[1024];

            /// <summary>
            /// Completes one asynchronous read, passes the bytes to UpdateRawBuffer and posts the
            /// next read with the same state object. The loop stops only when the stream cannot
            /// read or the peer has closed the connection.
            /// </summary>
            public static void TcpStreamReadCallBack(IAsyncResult ar)
            {
                int bytes_read;
                bool toContinue = true;

                DataProvider state = (DataProvider)ar.AsyncState;

                // If the stream can no longer read, no further read is posted and the loop ends.
                if (state.m_tcp_stream.CanRead)
                {
                    try
                    {
                        // A return of 0 means the peer closed the connection, so the loop
                        // stops there and posts no further read.
                        bytes_read = state.m_tcp_stream.EndRead(ar);

                        if (bytes_read == 0)
                        {
                            toContinue = false;
                            return;
                        }

                        state.m_rx_mutex.WaitOne();    //lock

                        state.UpdateRawBuffer(state.m_tcp_read_buffer, bytes_read);

                    }
                    catch (Exception e)
                    {
                        toContinue = false;
                    }
                    finally
                    {
                        // The mutex is released only when no exception was raised, so a failure in
                        // EndRead does not release a mutex this thread never took.
                        if (toContinue == true)
                        {
                            state.m_rx_mutex.ReleaseMutex();    //unlock
                        }
                        
                        toContinue = true;
                    }

                    try
                    {
                        // Also runs after an exception, so one failed read does not end the loop;
                        // a failure to post the read is swallowed and ends it.
                        state.m_tcp_stream.BeginRead(state.m_tcp_read_buffer, 0, state.m_tcp_read_buffer.Length, new AsyncCallback(TcpStreamReadCallBack), state);
                    }
                    catch { }
                }
            }
        }

        #endregion
    }
}
