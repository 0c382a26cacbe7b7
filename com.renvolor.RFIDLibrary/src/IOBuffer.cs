/*
 * Turns reader replies made of AVPs into CAENRFIDTag objects and a status result. getFramedTag
 * builds at most one tag: it walks a small state machine held in parsing_case and fetches a new
 * packet by id on each pass. getNotFramedTags walks the packet already loaded in IBuffer and
 * collects every tag it holds. Both treat a failed source-name read, and getFramedTag also a
 * failed compact EPC read, as the start of the closing status AVP. They rewind to where that AVP
 * began, let getAVPStatus decode it, then move the position to capacity. rescod is true only when
 * getAVPStatus returns exactly "Status_OK".
 */
using System;
using System.Collections;
using com.renvolor.RFIDLibrary;
using com.renvolor.RFIDLibrary.Data;
using DateTimeHelper;

namespace com.renvolor.RFIDLibrary
{
    public partial class CAENRFIDReader
    {
        #region IOBuffer

        private partial class IOBuffer
        {
            //   /**
            //    * it map single AVP interpreting the AVP header
            //    * @param LSource the logical source from which to look for the AVP
            //    * @return an CAENRFIDTag object that contain AVP's data
            //    */

            protected internal CAENRFIDTag getFramedTag(CAENRFIDLogicalSource LSource, bool rssi, bool TID, bool compact, bool XPC, out bool rescod)
            {
                // Parses one tag from a run of AVPs in this order: source name, antenna, time,
                // protocol, length, EPC, then optional RSSI, TID and extra data. Cases 3 and 4 are
                // listed out of order, but the parsing order is 0, 1, 2, 3, 4, 5.
                int index = 0;
                // parsing_case names the step to run next: 0 source, 1 antenna, 2 time, 3
                // protocol, 4 length, 5 EPC, 6 status, 7 compact EPC, 8 RSSI, 9 TID length, 10 TID
                // data, 11 extra data. Getting back to 0 ends the loop.
                int parsing_case = 0;

                String lsource_name;
                // Stays as an error string unless a status AVP is reached. So rescod is true only
                // when the status AVP reports code 0.
                String status = "@ Communication Error";
                String reader_ant_name = "";
                // Starts as the local time of this call and is replaced only by the timestamp
                // step. Compact reads skip that step, so their tags carry the time the call began.
                DateTime tagSeenTime = DateTime.Now;

                // Set once the status AVP has been found in the loaded packet. From then on the
                // loop stops calling GetPacket, so case 6 parses the same buffer that held the
                // failed read.
                bool avperror = false;

                // Overwritten by the length AVP at case 4 before case 5 reads with it. The compact
                // EPC read takes no length, so in compact mode this value is not read.
                short epclen = 12;
                // Stays 0 unless the RSSI step runs, so every tag built without RSSI gets 0.
                short rssi_value = 0;
                short tidlen = 0;

                byte[] data = null;
                byte[] userdata = new byte[4];

                bool finish = false;
                // Changes only when case 3 sees a listed code, or when case 7 sets EPC C1G2 for
                // compact replies.
                CAENRFIDProtocol protocol = CAENRFIDProtocol.CAENRFID_MULTYPROTOCOL;

                byte[] epcdata = new byte[2];

                short chwpid;

                CAENRFIDTag tag = null;
                // Holds seconds in [0] and microseconds in [1].
                uint []runixsec;

                // Read once before the loop, so every packet this call fetches is requested under
                // the same id.
                chwpid = getAVPPid();

                // A new packet is fetched on each pass until the first status error. After
                // avperror is set, the buffer already loaded is reused.
                while (!finish)
                {
                    // avperror starts false, so at least one packet is always fetched before any
                    // parsing happens.
                    if (!avperror)
                    {
                        //Call GetPacket() method to retrieve a raw buffer
                        bool get_answer;
                        // Any missing packet aborts parsing with a communication error. There is
                        // no retry.
                        get_answer = GetPacket(chwpid);

                        if (get_answer == false)
                        {
                            throw new CAENRFIDException("@ Communication Error");
                        }
                    }

                    // In compact mode the steps for source, antenna, time, protocol and length are
                    // skipped. Parsing jumps straight to the compact EPC read at case 7, though
                    // cases 6 and above still run normally.
                    if ((compact == true) && (parsing_case < 6))
                        parsing_case = 7;
                    
                    // Each pass runs one step. A step moves parsing_case on, sets it back to 0
                    // after building a tag, or throws. Only cases 0 and 7 fall back to the status
                    // step. Steps 1 to 5 and 8 to 11 turn any read failure into a communication
                    // error.
                    switch (parsing_case)
                    {
                        //Logical Source
                        case 0:
                            try
                            {
                                // The start of this AVP is remembered so the catch below can
                                // rewind to it.
                                index = IBuffer.position();
                                lsource_name = getstringAVP(AVPCommands.AVP_SOURCE_NAME, MAX_CHAR_DESCRIPTION);

                                // A source name that does not match means the AVP is probably the
                                // trailing status. The position is rewound so getAVPStatus can
                                // read it from its start.
                                if ((!lsource_name.Equals(LSource.GetName())))
                                {
                                    throw new CAENRFIDException("@ Communication Error");
                                }
                                parsing_case = 1;

                            }
                            catch (CAENRFIDException se)
                            {
                                IBuffer.position(index);
                                avperror = true;
                                // Going to 6 rather than 0 keeps the loop running, because only
                                // parsing_case 0 sets finish.
                                parsing_case = 6;
                            }
                            break;
                        //Antenna name
                        case 1:
                            try
                            {
                                reader_ant_name = getstringAVP(AVPCommands.AVP_READPOINT_NAME, 5);
                                parsing_case = 2;
                            }
                            catch (Exception e)
                            {
                                throw new CAENRFIDException("@ Communication Error");
                            }
                            break;
                        //Seen Time
                        case 2:
                            try
                            {
                                runixsec = getDateAVP(AVPCommands.AVP_TIMESTAMP);
                                // Builds the time from whole seconds plus the microseconds field
                                // divided by 1000. For example {1000, 2500000} gives 1000 s plus
                                // 2500 ms. Integer division drops anything below a millisecond.
                                tagSeenTime = DateTimeHelperClass.FromUnixSec2DateTime(runixsec[0]);
                                tagSeenTime = tagSeenTime.AddMilliseconds(runixsec[1] / 1000);
                                parsing_case = 3;
                            }
                            catch (Exception e)
                            {
                                throw new CAENRFIDException("@ Communication Error");
                            }
                            break;
                        //Length
                        case 4:
                            try
                            {
                                // The length read here sizes the EPC read in case 5, which is why
                                // the protocol and length steps must both run before the EPC step.
                                epclen = getShortAVP(AVPCommands.AVP_TAGIDLENGTH);
                                parsing_case = 5;
                            }
                            catch (Exception e)
                            {
                                throw new CAENRFIDException("@ Communication Error");
                            }
                            break;
                        //Protocol
                        case 3:
                            try
                            {
                                Proto proto = (Proto)getShortAVP(AVPCommands.AVP_TAGTYPE);

                                // A protocol code not listed here leaves protocol at its previous
                                // value, which starts as multiprotocol.
                                switch (proto)
                                {
                                    case Proto.PROTO_ISO180006B:
                                        protocol = CAENRFIDProtocol.CAENRFID_ISO18000_6b;
                                        break;

                                    case Proto.PROTO_EPCC1G1:
                                        protocol = CAENRFIDProtocol.CAENRFID_EPC_C1G1;
                                        break;

                                    case Proto.PROTO_ISO180006A:
                                        protocol = CAENRFIDProtocol.CAENRFID_ISO18000_6a;
                                        break;

                                    case Proto.PROTO_EPCC1G2:
                                        protocol = CAENRFIDProtocol.CAENRFID_EPC_C1G2;
                                        break;

                                    case Proto.PROTO_MULTI:
                                        protocol = CAENRFIDProtocol.CAENRFID_MULTYPROTOCOL;
                                        break;

                                    case Proto.PROTO_EPC119:
                                        protocol = CAENRFIDProtocol.CAENRFID_EPC119;
                                        break;
                                }

                                parsing_case = 4;
                            }
                            catch (Exception e)
                            {
                                throw new CAENRFIDException("@ Communication Error");
                            }
                            break;
                        //EPC code
                        case 5:
                            try
                            {

                                index = IBuffer.position();
                                // Exactly epclen bytes are requested. Each constructor below is
                                // passed epcdata.Length as the tag length, not epclen.
                                epcdata = getDataAVP(AVPCommands.AVP_TAGID, epclen);
                                
                                // The optional fields are read in a fixed order: RSSI first, then
                                // TID, then extra data. Each stage passes control to the next flag
                                // that is set, and the last one builds the tag.
                                if (rssi == true)
                                {
                                    // This break leaves the whole switch, not only the if, so the
                                    // tag construction below is skipped and the next pass runs the
                                    // RSSI step. The breaks for TID and extra data work the same
                                    // way.
                                    parsing_case = 8;
                                    break;
                                }

                                if (TID == true)
                                {
                                    parsing_case = 9;
                                    break;
                                }

                                if (XPC == true)
                                {
                                    parsing_case = 11;
                                    break;
                                }

                                // With no optional field, the tag gets RSSI 0 and no TID.
                                tag = new CAENRFIDTag(epcdata, protocol, (short)epcdata.Length, LSource, reader_ant_name, 0, tagSeenTime);
                                
                                // Going back to 0 ends the loop after this pass, and this tag is
                                // the call's result.
                                parsing_case = 0;
                            }
                            catch (Exception e)
                            {
                                throw new CAENRFIDException("@ Communication Error");
                            }
                            break;
                        case 6:
                            // Whatever getAVPStatus returns becomes status, including its own "@
                            // AVP_ERROR" and "Internal Error!" texts. Only "Status_OK" counts as
                            // success at the end.
                            status = getAVPStatus();
                            // Setting the position to capacity marks the whole buffer as consumed.
                            // The loop then finishes with parsing_case 0 and tag left null.
                            IBuffer.position(IBuffer.capacity());
                            parsing_case = 0;
                            break;
                        //Compact read
                        case 7:
                            try
                            {
                                protocol = CAENRFIDProtocol.CAENRFID_EPC_C1G2;
                                // Compact replies carry no protocol or antenna AVPs, so these
                                // values are assumed here.
                                reader_ant_name = "Ant0";
                                // This is the position the catch rewinds to if the compact EPC
                                // read fails.
                                index = IBuffer.position();
                                // No length is passed here, so the compact read does not depend on
                                // epclen or on any length AVP.
                                epcdata = getDataAVPCompact(AVPCommands.AVP_TAGID);

                                if (rssi == true)
                                {
                                    // Compact tags follow the same optional chain as case 5: RSSI,
                                    // then TID, then extra data, each only when its flag is set.
                                    parsing_case = 8;
                                    break;
                                }

                                if (TID == true)
                                {
                                    parsing_case = 9;
                                    break;
                                }

                                if (XPC == true)
                                {
                                    parsing_case = 11;
                                    break;
                                }

                                // A compact tag with no optional fields gets EPC C1G2, antenna
                                // "Ant0", RSSI 0 and the time this call started.
                                tag = new CAENRFIDTag(epcdata, protocol, (short)epcdata.Length, LSource, reader_ant_name, 0, tagSeenTime);
                                parsing_case = 0;
                            }
                            catch
                            {
                                // A failed compact EPC read is handled like a source-name
                                // mismatch: rewind, set avperror and read the status from the same
                                // buffer. This catch takes any exception, not only
                                // CAENRFIDException.
                                IBuffer.position(index);
                                avperror = true;
                                parsing_case = 6;
                            }
                            break;

                        case 8:
                            try
                            {
                                // In compact mode this step also follows case 7, so compact tags
                                // can carry RSSI too.
                                rssi_value = getShortAVP(AVPCommands.AVP_RSSI);

                                if (TID == true)
                                {
                                    parsing_case = 9;
                                    break;
                                }

                                if (XPC == true)
                                {
                                    parsing_case = 11;
                                    break;
                                }

                                // A tag with RSSI but no TID and no extra data.
                                tag = new CAENRFIDTag(epcdata, protocol, (short)epcdata.Length, LSource, reader_ant_name, rssi_value, tagSeenTime);
                                parsing_case = 0;
                            }
                            catch (Exception e)
                            {
                                throw new CAENRFIDException("@ Communication Error");
                            }
                            break;

                        case 9:
                            try
                            {
                                // tidlen decides whether a TID data AVP follows, and it also sizes
                                // the read in case 10.
                                tidlen = getShortAVP(AVPCommands.AVP_LENGTH);

                                // A TID length of 0 means no TID data AVP follows, so the tag is
                                // built without one.
                                if (tidlen == 0)
                                {
                                    // With XPC set, the extra-data step still runs after an empty
                                    // TID, and data is then null. The breaks in this branch leave
                                    // the whole switch, so the move to case 10 after the try
                                    // happens only when tidlen is non-zero.
                                    if (XPC == true)
                                    {
                                        parsing_case = 11;
                                        break;
                                    }

                                    tag = new CAENRFIDTag(epcdata, protocol, (short)epcdata.Length, LSource, reader_ant_name, rssi_value, tagSeenTime);
                                    parsing_case = 0;
                                    break;
                                }
                            }
                            catch
                            {
                                throw new CAENRFIDException("@ Communication Error");
                            }

                            // Any non-zero tidlen ends up here, including a negative one, because
                            // only 0 is tested.
                            parsing_case = 10;
                            break;

                        case 10:
                            try
                            {
                                // Reads exactly tidlen bytes of TID data from the next AVP.
                                data = getDataAVP(AVPCommands.AVP_TAG_VALUE, tidlen);

                                if (XPC == true)
                                {
                                    parsing_case = 11;
                                    break;
                                }

                                // The TID bytes go to the constructor together with the RSSI read
                                // earlier, or 0 when RSSI was off.
                                tag = new CAENRFIDTag(epcdata, protocol, (short)epcdata.Length, LSource, reader_ant_name, rssi_value, data, tagSeenTime);
                                parsing_case = 0;
                            }
                            catch
                            {
                                throw new CAENRFIDException("@ Communication Error");
                            }
                            break;

                        case 11:
                            try
                            {
                                // The extra data is always read as exactly 4 bytes. data stays null
                                // unless a TID was read, so the tag then has no TID.
                                userdata = getDataAVP(AVPCommands.AVP_XPC, 4);
                                tag = new CAENRFIDTag(epcdata, protocol, (short)epcdata.Length, LSource, reader_ant_name, rssi_value, data, tagSeenTime, userdata);
                                parsing_case = 0;
                            }
                            catch (CAENRFIDException se)
                            {
                                throw new CAENRFIDException("@ Communication Error");
                            }
                            break;
                    }

                    // Case 0 marks a finished tag, or a status that has been consumed. A single
                    // call returns at most one tag.
                    if (parsing_case == 0)
                    {
                        // The loop ends only here. Any other value of parsing_case causes another
                        // pass and, while avperror is false, another GetPacket call.
                        finish = true;
                    }
                    
                }

                // status changes only at case 6, so a call that returns a tag has rescod false. A
                // call with rescod true returns a null tag.
                if (status.Equals("Status_OK"))
                {
                    rescod = true;
                }
                else
                {
                    rescod = false;
                }

                return tag;

            } //fine getFramedTag
            //   /**
            //    * it map multiple AVP interpreting the AVPs header
            //    * @param LSource the logical source from which to look for the AVPs
            //    * @return an ArrayList of CAENRFIDTag objects that represent the tags informations
            //    */
            protected internal ArrayList getNotFramedTags(CAENRFIDLogicalSource LSource, bool rssi, bool TID, out bool rescod)
            {
                // Parses every tag in the current buffer into a list until the position reaches
                // capacity. The trailing status AVP sets rescod.
                int index = 0;
                // Here 7 is the RSSI step. The states run 0 to 5, then 7, 9 and 10, with 6 for the
                // status.
                int parsing_case = 0;

                String lsource_name;
                String status = "@ Communication Error";
                String reader_ant_name = "";
                // tagSeenTime, protocol and reader_ant_name live outside the loop, so each tag
                // starts with the previous tag's values. For example, an unlisted protocol code
                // keeps the prior tag's protocol.
                DateTime tagSeenTime = DateTime.Now;

                // rssi_value is never reset between tags. With rssi false it stays 0 for the whole
                // call. With rssi true, each tag's RSSI step overwrites it before use.
                short len = 12, rssi_value = 0, tidlen = 0;
                byte[] data = new byte[2];
                byte[] tiddata;

                CAENRFIDProtocol protocol = CAENRFIDProtocol.CAENRFID_MULTYPROTOCOL;

                CAENRFIDTag tag;
                ArrayList ret;
                uint []runixsec;

                // A new list is made for each call, and tags are added in the order they appear in
                // the buffer.
                ret = new ArrayList();

                // The loop is driven by the buffer position, not by parsing_case. If nothing is
                // left to read, it ends at once and returns an empty list with rescod false, since
                // status keeps its initial text.
                while (IBuffer.position() < IBuffer.capacity())
                {
                    switch (parsing_case)
                    {
                        //Logical Source
                        case 0:
                            try
                            {
                                index = IBuffer.position();
                                lsource_name = getstringAVP(AVPCommands.AVP_SOURCE_NAME, MAX_CHAR_DESCRIPTION);

                                // A name that does not match is thrown here so the catch below
                                // treats this AVP as the status.
                                if ((!lsource_name.Equals(LSource.GetName())))
                                {
                                    throw new CAENRFIDException("@ Communication Error");
                                }
                                parsing_case = 1;
                            }
                            catch
                            {
                                // Rewinds to where this AVP started, so getAVPStatus reads its
                                // header from the beginning.
                                IBuffer.position(index);
                                // Any parse failure here is taken as the start of the status AVP.
                                // Case 6 reads it and then marks the buffer as consumed.
                                parsing_case = 6;
                            }
                            break;
                        //Antenna name
                        case 1:
                            try
                            {
                                // Once a source name has matched, a failure anywhere in the rest
                                // of the tag throws instead of rewinding. The whole call then
                                // fails, and the tags already collected are not returned.
                                reader_ant_name = getstringAVP(AVPCommands.AVP_READPOINT_NAME, 5);
                                parsing_case = 2;
                            }
                            catch
                            {
                                throw new CAENRFIDException("@ Communication Error");
                            }
                            break;
                        //Seen Time
                        case 2:
                            try
                            {
                                runixsec = getDateAVP(AVPCommands.AVP_TIMESTAMP);
                                tagSeenTime = DateTimeHelperClass.FromUnixSec2DateTime(runixsec[0]);
                                tagSeenTime = tagSeenTime.AddMilliseconds(runixsec[1] / 1000);
                                parsing_case = 3;
                            }
                            catch
                            {
                                throw new CAENRFIDException("@ Communication Error");
                            }
                            break;
                        //Length
                        case 4:
                            try
                            {
                                // Sizes the EPC read at case 5. It is replaced by each tag's own
                                // length AVP.
                                len = getShortAVP(AVPCommands.AVP_TAGIDLENGTH);
                                parsing_case = 5;
                            }
                            catch
                            {
                                throw new CAENRFIDException("@ Communication Error");
                            }
                            break;
                        //Protocol
                        case 3:
                            try
                            {
                                // Same mapping as in getFramedTag. The two switches must list the
                                // same codes to map protocols alike.
                                Proto proto = (Proto)getShortAVP(AVPCommands.AVP_TAGTYPE);

                                switch (proto)
                                {
                                    case Proto.PROTO_ISO180006B:
                                        protocol = CAENRFIDProtocol.CAENRFID_ISO18000_6b;
                                        break;

                                    case Proto.PROTO_EPCC1G1:
                                        protocol = CAENRFIDProtocol.CAENRFID_EPC_C1G1;
                                        break;

                                    case Proto.PROTO_ISO180006A:
                                        protocol = CAENRFIDProtocol.CAENRFID_ISO18000_6a;
                                        break;

                                    case Proto.PROTO_EPCC1G2:
                                        protocol = CAENRFIDProtocol.CAENRFID_EPC_C1G2;
                                        break;

                                    case Proto.PROTO_MULTI:
                                        protocol = CAENRFIDProtocol.CAENRFID_MULTYPROTOCOL;
                                        break;

                                    case Proto.PROTO_EPC119:
                                        protocol = CAENRFIDProtocol.CAENRFID_EPC119;
                                        break;
                                }

                                parsing_case = 4;
                            }
                            catch
                            {
                                throw new CAENRFIDException("@ Communication Error");
                            }
                            break;
                        //EPC code
                        case 5:
                            try
                            {
                                index = IBuffer.position();
                                // data is replaced for each tag, and its actual length is what the
                                // constructors receive.
                                data = getDataAVP(AVPCommands.AVP_TAGID, len);

                                if (rssi == true)
                                {
                                    // This if has no break of its own. The switch's break ends the
                                    // pass, and the next pass reads the RSSI.
                                    parsing_case = 7;
                                }
                                else
                                {
                                    // With TID the tag is added by the TID step at case 9.
                                    if (TID == true)
                                    {
                                        parsing_case = 9;
                                        break;
                                    }

                                    tag = new CAENRFIDTag(data, protocol, (short)data.Length, LSource, reader_ant_name, 0, tagSeenTime);
                                    // Each finished tag is appended, and the state goes back to 0
                                    // to read the next tag's source name.
                                    ret.Add(tag);
                                    parsing_case = 0;
                                }
                            }
                            catch
                            {
                                throw new CAENRFIDException("@ Communication Error");
                            }
                            break;
                        case 6:
                            // parsing_case stays 6. The loop stops because the next line moves the
                            // position to capacity, so any bytes after the status AVP are ignored.
                            status = getAVPStatus();
                            IBuffer.position(IBuffer.capacity());
                            break;
                        //rssi
                        case 7:
                            try
                            {
                                rssi_value = getShortAVP(AVPCommands.AVP_RSSI);

                                // With TID the tag is added by the TID step at case 9.
                                if (TID == true)
                                {
                                    parsing_case = 9;
                                    break;
                                }

                                tag = new CAENRFIDTag(data, protocol, (short)data.Length, LSource, reader_ant_name, rssi_value, tagSeenTime);
                                ret.Add(tag);
                                parsing_case = 0;
                            }
                            catch
                            {
                                throw new CAENRFIDException("@ Communication Error");
                            }
                            break;

                        case 9:
                            try
                            {
                                // As in getFramedTag, a zero length means the tag is finished
                                // without TID bytes.
                                tidlen = getShortAVP(AVPCommands.AVP_LENGTH);

                                if (tidlen == 0)
                                {
                                    // A TID length of 0 here adds the tag without a TID.
                                    tag = new CAENRFIDTag(data, protocol, (short)data.Length, LSource, reader_ant_name, rssi_value, tagSeenTime);
                                    ret.Add(tag);
                                    parsing_case = 0;
                                    break;
                                }

                                // Any non-zero tidlen leads to the TID data read on the next pass.
                                parsing_case = 10;
                            }
                            catch
                            {
                                throw new CAENRFIDException("@ Communication Error");
                            }
                            break;

                        case 10:
                            try
                            {
                                // tiddata is read fresh for each tag, so TID bytes are never
                                // shared between tags.
                                tiddata = getDataAVP(AVPCommands.AVP_TAG_VALUE, tidlen);
                                tag = new CAENRFIDTag(data, protocol, (short)data.Length, LSource, reader_ant_name, rssi_value, tiddata, tagSeenTime);
                                ret.Add(tag);
                                parsing_case = 0;
                            }
                            catch
                            {
                                throw new CAENRFIDException("@ Communication Error");
                            }
                            break;
                    }
                }
                // rescod reflects only the status AVP. The tags already added are returned even
                // when it is false.
                if (status.Equals("Status_OK"))
                {
                    rescod = true;
                }
                else
                {
                    rescod = false;
                }

                return ret;
            }

            //   /**
            //    * it is the most straight way to see the exited message from channel.
            //    * @return string with return message (exit file)
            //    */
            protected internal String getAVPStatus()
            {
                // Reads the status AVP at the current position: skip 2 bytes, read the length,
                // then the flags. Only flags equal to 2 carry a status code. Any read past the end
                // gives "@ AVP_ERROR".
                String retstring = "";
                // Used only to compute the skip target. The method never rewinds to it.
                int position = IBuffer.position();

                try
                {
                    // Moving past the end throws. That is caught and reported as "@ AVP_ERROR"
                    // rather than rethrown, so callers always get a string back.
                    IBuffer.position(position+2);
                }
                catch (Exception ex)
                {
                    // Any exception type is caught here, not only CAENRFIDException.
                    retstring = "@ AVP_ERROR";
                    return retstring;
                }

                short length;

                try
                {
                    length = IBuffer.getShort();
                }
                catch
                {
                    retstring = "@ AVP_ERROR";
                    return retstring;
                }

                // The length has the 6-byte AVP header taken off but is not used afterwards.
                length = (short)(length - 6);

                short flags;

                try
                {
                    // Only the exact value 2 is accepted below. Any other flags value gives
                    // "Internal Error!".
                    flags = IBuffer.getShort();
                }
                catch
                {
                    retstring = "@ AVP_ERROR";
                    return retstring;
                }

                if (flags == 2)
                {
                    //get status
                    short ststatus;

                    try
                    {
                        // The status code comes after the skipped field, the length and the flags,
                        // in that order.
                        ststatus = IBuffer.getShort();
                    }
                    catch
                    {
                        retstring = "@ AVP_ERROR";
                        return retstring;
                    }

                    // Codes are matched exactly. 204 and 209 both give "@ Tag Locked", so the
                    // string alone cannot tell them apart. Unlisted codes such as 108 fall to the
                    // default.
                    switch (ststatus)
                    {
                        // Only code 0 produces "Status_OK", which is the string callers compare
                        // against to set rescod. Unlisted codes map to the generic error.
                        case 0:
                            retstring = "Status_OK";
                            break;
                        case 100:
                            retstring = "@ Channel Name exist";
                            break;
                        case 101:
                            retstring = "@ Channel address already in use";
                            break;
                        case 102:
                            retstring = "@ Unknown Error";
                            break;
                        case 103:
                            retstring = "@ Bad Channel";
                            break;
                        case 104:
                            retstring = "@ Invalid Source Name";
                            break;
                        case 105:
                            retstring = "@ Invalid Channel Name";
                            break;
                        case 106:
                            retstring = "@ To many Channels";
                            break;
                        case 107:
                            retstring = "@ To many Sources";
                            break;
                        case 109:
                            retstring = "@ Source not in Channel";
                            break;
                        case 110:
                            retstring = "@ Bad timer value";
                            break;
                        case 111:
                            retstring = "@ Trigger name exist";
                            break;
                        case 112:
                            retstring = "@ To manu Triggers";
                            break;
                        case 113:
                            retstring = "@ Bad Trigger";
                            break;
                        case 114:
                            retstring = "@ Bad Address";
                            break;
                        case 115:
                            retstring = "@ Invalid Protocol";
                            break;
                        case 116:
                            retstring = "@ Bad Port Address";
                            break;
                        case 117:
                            retstring = "@ Can't connect to server";
                            break;
                        case 118:
                            retstring = "@ Invalid Trigger Name";
                            break;
                        case 119:
                            retstring = "@ Invalid Time";
                            break;
                        case 120:
                            retstring = "@ Source not found";
                            break;
                        case 121:
                            retstring = "@ Trigger not found";
                            break;
                        case 122:
                            retstring = "@ Channel not found";
                            break;
                        case 123:
                            retstring = "@ Bad ReadPoint";
                            break;
                        case 124:
                            retstring = "@ Channel busy";
                            break;
                        case 125:
                            retstring = "@ Trigger busy";
                            break;
                        case 126:
                            retstring = "@ Internal Filesystem error";
                            break;
                        case 127:
                            retstring = "@ Invalid Command";
                            break;
                        case 128:
                            retstring = "@ Bad Parameter's value";
                            break;
                        case 129:
                            retstring = "@ Notify Server not ready";
                            break;
                        case 183:
                            retstring = "@ Power value out of range";
                            break;
                        case 200:
                            retstring = "@ Invalid parameter";
                            break;
                        case 201:
                            retstring = "@ Logical Source disabled";
                            break;
                        case 202:
                            retstring = "@ Tag not present";
                            break;
                        case 203:
                            retstring = "@ Error writing in Tag";
                            break;
                        case 204:
                            retstring = "@ Tag Locked";
                            break;
                        case 205:
                            retstring = "@ Bad Tag's address";
                            break;
                        case 206:
                            retstring = "@ Invalid function";
                            break;
                        case 207:
                            retstring = "@ Select/Unselect error";
                            break;
                        case 209:
                            retstring = "@ Tag Locked";
                            break;
                        case 210:
                            retstring = "@ Unsupported";
                            break;
                        case 211:
                            retstring = "@ Power Error";
                            break;
                        case 212:
                            retstring = "@ Non Specific Error";
                            break;
                        case 213:
                            retstring = "@ Kill Tag Error";
                            break;
                        case 214:
                            retstring = "@ Channels Fulls";
                            break;
                        // Any code missing from the list above, including negative values, maps to
                        // this text.
                        default:
                            retstring = "@ Generic Error";
                            break;
                    }
                }
                else
                {
                    // Flags other than 2 are reported with this text. It has no "@ " prefix,
                    // unlike the other error strings.
                    retstring = "Internal Error!";
                }

                // On an early "@ AVP_ERROR" return, the position is left wherever the failing read
                // stopped. Both tag parsers move it to capacity right after this call, so that
                // leftover position does not affect them.
                return retstring;

            }
        }

        #endregion

    }
}
