/*
 * Holds one port record and converts it to and from a fixed 208-byte little-endian header followed
 * by a payload of login records. Reading parses 44 words and four 8-byte address blocks, then
 * builds string forms of the port's own and adjacent WWN and MAC. It checks the payload against
 * m_numLogins at 40 bytes per login, copies it into its own array, and lets SsSanSwModPortLogin
 * parse each login in turn. Writing refreshes the login count, writes the header with a
 * placeholder size, appends each login through the shared ref offset and length, and then patches
 * the first word with the summed login lengths. Errors are rethrown with a class-and-method
 * prefix.
 */
using System;

namespace SimSANs_v4_Common
{
    public class SsSanSwModPort:SsBaseObject
    {
        /* MEMBERS */
        public uint                         m_payloadSize;        /* login size * numLogins */
        public uint                         m_portIdx;
        /// <summary>
        /// New objects start at 1; reading replaces this with the stored word.
        /// </summary>
        public uint                         m_numLeps = 1u;
        public uint                         m_portType;
        public uint                         m_linkStatus;
        public uint                         m_dataRate;
        public uint                         m_dataRateConf;
        public uint                         m_topo;
        public uint                         m_topoConf;
        public uint                         m_sfpType;
        public uint                         m_bbCredit;
        public uint                         m_recvBufCnt;
        public uint                         m_exchAlloc;
        public uint                         m_exchFree;
        public uint                         m_protocol;
        public uint                         m_vsanId;
        public uint                         m_vlanId;
        public uint                         m_frameSize;
        public uint                         m_macMtu;
        /// <summary>
        /// Raw 8-byte blocks for the port's own and adjacent WWN and MAC; writing copies exactly 8
        /// bytes from each, so each must be at least that long.
        /// </summary>
        public byte[]                       m_fxWwn = new byte[8];  /* WWN  */
        public byte[]                       m_fxMac = new byte[8];  /* MAC  */       
        public byte[]                       m_adjWwn = new byte[8];  /* WWN  */
        public byte[]                       m_adjMac= new byte[8];  /* MAC  */
        /// <summary>
        /// Filled from the byte blocks only when reading; the constructor sets them directly, and
        /// m_setDataIntoBuff never reads them.
        /// </summary>
        public string                       m_szFxWwn    = "";      /* WWN as a string */
        public string                       m_szFxMac    = "";      /* MAC as a string */
        public string                       m_szAdjWwn   = "";      /* WWN as a string */
        public string                       m_szAdjMac   = "";      /* MAC as a string */
        public uint                         m_mxId;
        public uint                         m_adjMxId;
        public uint                         m_adjLocEntityIdx;
        public uint                         m_adjLocModuleIdx;
        public uint                         m_adjLocPortIdx;
        public uint                         m_adjType;
        /// <summary>
        /// Reading uses this to decide how many logins to parse; writing overwrites it with
        /// m_logins.Count.
        /// </summary>
        public uint                         m_numLogins;
        public uint                         m_portDisabled;
        public uint                         m_setPortEvent;
        public uint                         m_cablePushed;
        /// <summary>
        /// Entries are cast to SsSanSwModPortLogin when writing; reading appends here without
        /// clearing the list first.
        /// </summary>
        public System.Collections.ArrayList m_logins = new System.Collections.ArrayList();   /* list of SsSanSwModPortLogin objects */
        /// <summary>
        /// Fifteen reserved words, m_reserved through m_reserved_14, take 60 bytes of the header
        /// and are copied in and out unchanged.
        /// </summary>
        public uint                         m_reserved;
        public uint                         m_reserved_1;
        public uint                         m_reserved_2;
        public uint                         m_reserved_3;
        public uint                         m_reserved_4;
        public uint                         m_reserved_5;
        public uint                         m_reserved_6;
        public uint                         m_reserved_7;
        public uint                         m_reserved_8;
        public uint                         m_reserved_9;
        public uint                         m_reserved_10;
        public uint                         m_reserved_11;
        public uint                         m_reserved_12;
        public uint                         m_reserved_13;
        public uint                         m_reserved_14;


        /* METHODS */
        ///////////////////////////////
        //  m_cleanupArrayLists      //
        ///////////////////////////////
        public void m_cleanupArrayLists() { m_logins.Clear(); }
        
        ///////////////////////////////
        //        CONSTRUCTORS       //
        ///////////////////////////////
        public SsSanSwModPort()            { m_cleanupArrayLists(); }
        
        /// <summary>
        /// Sets only the string forms; the byte blocks stay zero-filled, so writing straight after
        /// this puts zeros in all four address blocks.
        /// </summary>
        public SsSanSwModPort(string fxWwn, string fxMac, string adjWwn, string adjMac)       
        { 
            m_cleanupArrayLists();
            m_szFxWwn  = fxWwn;
            m_szFxMac  = fxMac;
            m_szAdjWwn = adjWwn;
            m_szAdjMac = adjMac;
        }



        //////////////////////////////////////////
        // m_getDataFromBuff                    //
        // fill referenced object from buffer   //
        // returns bytes read                   //
        //////////////////////////////////////////
        public int m_getDataFromBuff(byte[] byBuffer, int offset, int nBytes)
        {
            // Nested errors stack their prefixes, so a failing login appears after
            // "(SsSanSwModPort.m_getDataFromBuff) >> " in the message that reaches the module and
            // switch.
            System.Reflection.MethodBase    mb      = System.Reflection.MethodInfo.GetCurrentMethod();
            string                          errLoc  = "(SsSanSwModPort." + mb.Name + ") >> "; 
            int                             retLen  = 0;
 
            // The header is 44 four-byte words (176 bytes) plus four 8-byte address blocks (32
            // bytes), which makes 208; a shorter buffer is refused before reading.
            try
            {
                // SANSWMODPORT size + max expected logins
                if (nBytes < (208))
                    throw new Exception("Incorrect buffer size " + nBytes);
            
                // create a stream
                System.IO.MemoryStream msRd = new System.IO.MemoryStream(
                    byBuffer,
                    offset,
                    nBytes
                    );
                // create a reader
                System.IO.BinaryReader    bes  = new System.IO.BinaryReader(msRd);
                // Little-endian words in exactly the order m_setDataIntoBuff writes them;
                // inserting or moving a field here without the same change there shifts every
                // later field.
                m_payloadSize = bes.ReadUInt32();
                m_portIdx     = bes.ReadUInt32();
                m_numLeps     = bes.ReadUInt32();
                m_portType    = bes.ReadUInt32();
                m_linkStatus  = bes.ReadUInt32();
                m_dataRate    = bes.ReadUInt32();
                m_dataRateConf = bes.ReadUInt32();
                m_topo        = bes.ReadUInt32();
                m_topoConf    = bes.ReadUInt32();
                m_sfpType     = bes.ReadUInt32();
                m_bbCredit    = bes.ReadUInt32();
                m_recvBufCnt  = bes.ReadUInt32();
                m_exchAlloc   = bes.ReadUInt32();
                m_exchFree    = bes.ReadUInt32();
                m_protocol    = bes.ReadUInt32();
                m_vsanId      = bes.ReadUInt32();
                m_vlanId      = bes.ReadUInt32();
                m_frameSize   = bes.ReadUInt32();
                m_macMtu      = bes.ReadUInt32();
                m_mxId        = bes.ReadUInt32();
                m_adjMxId     = bes.ReadUInt32();
                m_adjLocEntityIdx = bes.ReadUInt32();
                m_adjLocModuleIdx = bes.ReadUInt32();
                m_adjLocPortIdx = bes.ReadUInt32();
                m_adjType     = bes.ReadUInt32();
                m_numLogins   = bes.ReadUInt32();
                m_portDisabled = bes.ReadUInt32();
                m_setPortEvent = bes.ReadUInt32();
                m_cablePushed = bes.ReadUInt32();
                // Reserved words are read and kept so they are written back unchanged.
                m_reserved  = bes.ReadUInt32();                
                m_reserved_1  = bes.ReadUInt32();                
                m_reserved_2  = bes.ReadUInt32();                
                m_reserved_3  = bes.ReadUInt32();                
                m_reserved_4  = bes.ReadUInt32();                
                m_reserved_5  = bes.ReadUInt32();                
                m_reserved_6  = bes.ReadUInt32();                
                m_reserved_7  = bes.ReadUInt32();                
                m_reserved_8  = bes.ReadUInt32();                
                m_reserved_9  = bes.ReadUInt32();                
                m_reserved_10  = bes.ReadUInt32();                
                m_reserved_11  = bes.ReadUInt32();                
                m_reserved_12  = bes.ReadUInt32();                
                m_reserved_13  = bes.ReadUInt32();                
                m_reserved_14  = bes.ReadUInt32();                
                // The four address blocks come after all 44 words, in the order own WWN, own MAC,
                // adjacent WWN, adjacent MAC.
                m_fxWwn       = bes.ReadBytes(8);
                m_fxMac       = bes.ReadBytes(8);
                m_adjWwn      = bes.ReadBytes(8);
                m_adjMac      = bes.ReadBytes(8);

                bes.Close();
                msRd.Close();
         
                // Wwn and MAC to string
                m_szFxWwn = SsConst.ssWwnToString(m_fxWwn);
                // String forms are rebuilt from the freshly read blocks, replacing anything the
                // constructor set.
                m_szFxMac = SsConst.ssMacToString(m_fxMac);
                m_szAdjWwn = SsConst.ssWwnToString(m_adjWwn);
                m_szAdjMac = SsConst.ssMacToString(m_adjMac);

                // adjust return bytes
                retLen += (208);

                // sanity check
                if (m_payloadSize < (m_numLogins * 40u))
                    throw new Exception("Incorrect payload size (" + m_payloadSize + ", " + m_numLogins + ")");
                // sanity check
                if ((nBytes - 208) < m_payloadSize)
                    throw new Exception("Incorrect buffer payload size (" + nBytes + ", " + m_payloadSize + ")");


                // create logins
                if (m_numLogins > 0)
                {
                    // The checks above require at least 40 payload bytes per login and require
                    // nBytes - 208 to cover m_payloadSize. With offset 0 and two logins, for
                    // example, m_payloadSize must be at least 80 and nBytes at least 288.
                    int                 payloadOffset = offset + 208;
                    int                 payloadSize   = nBytes - 208;

                    System.IO.MemoryStream    msRdPayload = new System.IO.MemoryStream(
                        byBuffer,
                        payloadOffset,
                        payloadSize
                        );
                    System.IO.BinaryReader    besPayload  = new System.IO.BinaryReader(msRdPayload);

                    // Copies exactly m_payloadSize bytes into a separate array, so each login
                    // parses from offset zero and cannot run past this port's slice even when
                    // nBytes reaches further.
                    byte[]              byPayloadBuffer = new byte[m_payloadSize];
                    byPayloadBuffer = besPayload.ReadBytes((int)m_payloadSize);
                    besPayload.Close();
                    msRdPayload.Close();

                    int    offsetLogin    = 0;
                    int    remainingLen = byPayloadBuffer.Length;;

                    // Each login returns the bytes it consumed, which moves offsetLogin to the
                    // start of the next. Two 40-byte logins end offsetLogin at 80.
                    for (int l=0; l<m_numLogins; l++)
                    {
                        SsSanSwModPortLogin  login = new SsSanSwModPortLogin();
                        int rdLen = login.m_getDataFromBuff(byPayloadBuffer, offsetLogin, remainingLen);

                        // adjust parameters
                        offsetLogin  += rdLen;
                        remainingLen -= rdLen;
                        // retLen becomes 208 plus all login bytes. The check after the loop
                        // demands that the logins consume exactly m_payloadSize, so the two
                        // 40-byte logins must come with a payload size of 80, giving a return of
                        // 288.
                        retLen       += rdLen;

                        // sanity check
                        if (offsetLogin > byPayloadBuffer.Length || remainingLen < 0)
                            throw new Exception("Incorrect buffer offset (" + l + ", " + offsetLogin + ", " + byPayloadBuffer.Length + ", " + remainingLen + ")");

                
                        // add ...
                        m_logins.Add(login);
                    }

                    // sanity check
                    if (m_payloadSize != (uint)offsetLogin || retLen != (m_payloadSize + 208u))
                        throw new Exception("Incorrect total buffer size (" + m_payloadSize + ", " + offsetLogin + ", " + retLen + ")");
                }
            }
            catch (Exception E)
            {
                // Only the message is kept; the original exception type is lost, and the object
                // may already hold header fields and some logins.
                throw new Exception(errLoc + E.Message);
            }

            // With zero logins this is 208, whatever m_payloadSize says.
            return retLen;
        }



        //////////////////////////////////////////
        // m_setDataIntoBuff                    //
        // copy members to buffer               //
        // returns number of bytes written      //
        //////////////////////////////////////////
        public int m_setDataIntoBuff(ref byte[] byBuffer, ref int buffOffset, ref int maxLen)
        {
            System.Reflection.MethodBase    mb      = System.Reflection.MethodInfo.GetCurrentMethod();
            string                          errLoc  = "(SsSanSwModPort." + mb.Name + ") >> "; 
            int                             retLen  = 0;
 
            // m_numLogins is refreshed from the list first so the header count matches the logins
            // written after it.
            try
            {
                // login size
                m_numLogins = (UInt32)m_logins.Count;

                // SANSWPORT size
                retLen = 208;

                // Saved so the summed login length can be patched over the first header word at
                // the end.
                int tmpBuffOffset = buffOffset;

                // sanity checks and resize
                SsConst.m_checkAndResizeXmitBuff(retLen, ref byBuffer, ref buffOffset, ref maxLen);

                // create a stream and writer
                System.IO.MemoryStream	 msWr = new System.IO.MemoryStream(byBuffer, buffOffset, maxLen);
                // Non-growable stream over the caller's array at buffOffset with capacity maxLen.
                // The resize helper above takes the buffer, offset and length by ref and may
                // replace any of them first.
                System.IO.BinaryWriter   bw   = new System.IO.BinaryWriter(msWr);

                // Placeholder taken from the previous m_payloadSize value; the patch below
                // overwrites it.
                bw.Write(m_payloadSize  );
                bw.Write(m_portIdx        );
                bw.Write(m_numLeps        );
                bw.Write(m_portType       );
                bw.Write(m_linkStatus     );
                bw.Write(m_dataRate       );
                bw.Write(m_dataRateConf   );
                bw.Write(m_topo           );
                bw.Write(m_topoConf       );
                bw.Write(m_sfpType        );
                bw.Write(m_bbCredit       );
                bw.Write(m_recvBufCnt     );
                bw.Write(m_exchAlloc      );
                bw.Write(m_exchFree       );
                bw.Write(m_protocol       );
                bw.Write(m_vsanId         );
                bw.Write(m_vlanId         );
                bw.Write(m_frameSize      );
                bw.Write(m_macMtu         );
                bw.Write(m_mxId           );
                bw.Write(m_adjMxId        );
                bw.Write(m_adjLocEntityIdx);
                bw.Write(m_adjLocModuleIdx);
                bw.Write(m_adjLocPortIdx  );
                bw.Write(m_adjType        );
                bw.Write(m_numLogins      );
                bw.Write(m_portDisabled   );
                bw.Write(m_setPortEvent   );
                bw.Write(m_cablePushed    );
                bw.Write(m_reserved    );
                bw.Write(m_reserved_1    );
                bw.Write(m_reserved_2    );
                bw.Write(m_reserved_3    );
                bw.Write(m_reserved_4    );
                bw.Write(m_reserved_5    );
                bw.Write(m_reserved_6    );
                bw.Write(m_reserved_7    );
                bw.Write(m_reserved_8    );
                bw.Write(m_reserved_9    );
                bw.Write(m_reserved_10    );
                bw.Write(m_reserved_11    );
                bw.Write(m_reserved_12    );
                bw.Write(m_reserved_13    );
                bw.Write(m_reserved_14    );
                // The four blocks complete the 208-byte header in the order the reader expects.
                bw.Write(m_fxWwn,   0, 8);
                bw.Write(m_fxMac,   0, 8);
                bw.Write(m_adjWwn,  0, 8);
                bw.Write(m_adjMac,  0, 8);

                bw.Close();
                msWr.Close();

                // bump up offset and remaining size
                buffOffset += (Int32)retLen;
                // Through the refs, the caller and every login now see the position just past this
                // header.
                maxLen     -= (Int32)retLen;


                // inner sanity checks
                if (buffOffset > byBuffer.Length || maxLen < 0)
                    throw new Exception("Incorrect write buffer size (" + buffOffset + ", " + byBuffer.Length + ", " + maxLen + ", " + retLen + ")");


                // write logins, record payload length
                this.m_payloadSize = 0;
                // m_payloadSize is reset and summed from each login's returned length. Each login
                // gets buffOffset and maxLen by ref, which carries the write position from one
                // login to the next.
                if (m_numLogins > 0)
                {

                    for (int j=0; j<m_numLogins; j++)
                    {
                        SsSanSwModPortLogin login = (SsSanSwModPortLogin)m_logins[j];
                        
                        int portLoginLen = login.m_setDataIntoBuff(ref byBuffer, ref buffOffset, ref maxLen);

                        // adjust paramters
                        retLen             += portLoginLen;
                        // The check below compares retLen with 208 plus this sum; two 40-byte
                        // logins give 80 and 288.
                        this.m_payloadSize += (UInt32)portLoginLen;
                    }

                }

                // sanity check
                if (retLen != (this.m_payloadSize + 208u))
                    throw new Exception("Incorrect payload length (" + m_payloadSize + ", " + retLen + ")");


                // create a stream and writer for payload
                System.IO.MemoryStream	 msWrPayload = new System.IO.MemoryStream(byBuffer, tmpBuffOffset, sizeof(UInt32));
                // Built after the logins ran, so it writes into whichever array byBuffer now
                // refers to, rewriting only the four bytes at tmpBuffOffset.
                System.IO.BinaryWriter   bwPayload   = new System.IO.BinaryWriter(msWrPayload);

                bwPayload.Write(m_payloadSize);

                
                bwPayload.Close();
                msWrPayload.Close();
            }
            catch (Exception E)
            {
                // Adds this method's location to the message; buffOffset and maxLen may already
                // have advanced past a partial record.
                throw new Exception(errLoc + E.Message);
            }

            // Header plus login bytes, which SsSanSwMod adds to its own payload size.
            return retLen;
        }
    }
}
