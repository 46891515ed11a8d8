/*
 * Holds one switch record and converts it to and from a binary layout: a fixed 200-byte
 * little-endian header followed by a payload made of module records. Reading parses the header and
 * builds string forms of the WWN, MAC and alias. It then copies the payload into its own array and
 * has SsSanSwMod.m_getDataFromBuff parse each module in turn, checking sizes on the way. Writing
 * first sets the module count from m_mods and writes the header. It then appends each module
 * through the shared ref offset and length, and finally patches the header's first word with the
 * real payload size. Both directions return the byte count, and they rethrow errors with a
 * class-and-method prefix.
 */
using System;

namespace SimSANs_v4_Common
{
    public class SsSanSw : SsBaseObject
    {
        /* MEMBERS */
        public uint                         m_payloadSize;          /* size of module and port objects */
        public uint                         m_swIdx;
        public uint                         m_swModPortCnt;
        /// <summary>
        /// Number of module records; reading uses it to decide how many modules to parse, and
        /// writing overwrites it with m_mods.Count first.
        /// </summary>
        public uint                         m_swModCnt;
        public uint                         m_edtov;
        public uint                         m_ratov;
        public uint                         m_swCpuId;
        public uint                         m_swCpuCnt;
        public uint                         m_swModCpuId;
        public uint                         m_swModCpuCnt;
        public uint                         m_vendorId;
        public uint                         m_addrBase;
        /// <summary>
        /// Count of meaningful bytes in m_alias; it is clamped to 64 when building m_szAlias and is
        /// written back unchanged by m_setDataIntoBuff.
        /// </summary>
        public uint                         m_aliasLen;
        public uint                         m_isPowerOn;
        /// <summary>
        /// These raw arrays are what goes on the wire; writing copies exactly 8, 8 and 64 bytes
        /// from them, so each must be at least that long, and reading replaces them with the arrays
        /// returned by ReadBytes.
        /// </summary>
        public byte[]                       m_swWwn = new byte[8];  /* WWN  */
        public byte[]                       m_swMac = new byte[8];  /* MAC  */
        public byte[]                       m_alias = new byte[64]; /* alias */
        /// <summary>
        /// The string forms are filled from the byte arrays only when reading; m_setDataIntoBuff
        /// never reads them.
        /// </summary>
        public string                       m_szSwWwn = "";         /* WWN as a string */
        public string                       m_szSwMac = "";         /* MAC as a string */
        public string                       m_szAlias = "";         /* alias as a string */
        /// <summary>
        /// Entries are cast to SsSanSwMod when writing; reading appends parsed modules here without
        /// clearing the list first.
        /// </summary>
        public System.Collections.ArrayList m_mods = new System.Collections.ArrayList(); /* SsSanSwMod list */
        /// <summary>
        /// Sixteen reserved words, m_reserved through m_reserved_15, take 64 bytes of the header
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
        public uint                         m_reserved_15;

        /* METHODS */
        ///////////////////////////////
        //  m_cleanupArrayLists      //
        ///////////////////////////////
        public void m_cleanupArrayLists() { m_mods.Clear(); }
        
        ///////////////////////////////
        //        CONSTRUCTORS       //
        ///////////////////////////////
        public SsSanSw()            { m_cleanupArrayLists(); }
        
        /// <summary>
        /// Sets only the index and string forms; the byte arrays stay zero-filled and the counts
        /// stay zero, so writing straight after this constructor puts zeros in the WWN, MAC and
        /// alias bytes.
        /// </summary>
        public SsSanSw(uint swIdx, string swWwn, string swMac, string alias)       
        { 
            m_cleanupArrayLists();
            m_swIdx    = swIdx;
            m_szSwWwn  = swWwn;
            m_szSwMac  = swMac;
            m_szAlias  = alias;
        }      
        

        //////////////////////////////////////////
        // m_getDataFromBuff                    //
        // fill referenced object from buffer   //
        // returns bytes read                   //
        //////////////////////////////////////////
        public int m_getDataFromBuff(byte[] byBuffer, int offset, int nBytes)
        {
            // Every error inside is rethrown with this prefix, so a failure in a nested record
            // reads like "(SsSanSw.m_getDataFromBuff) >> (SsSanSwMod.m_getDataFromBuff) >>
            // Incorrect buffer size 10".
            System.Reflection.MethodBase    mb      = System.Reflection.MethodInfo.GetCurrentMethod();
            string                          errLoc  = "(SsSanSw." + mb.Name + ") >> "; 
            int                             retLen  = 0;
 
            // The header is 30 four-byte words (120 bytes) plus WWN 8, MAC 8 and alias 64, which
            // makes 200; a buffer shorter than that is refused before anything is read.
            try
            {
                // SANSW size + max expected mods
                if (nBytes < (200))
                    throw new Exception("Incorrect buffer size " + nBytes);
            
                // create a stream
                System.IO.MemoryStream msRd = new System.IO.MemoryStream(
                    byBuffer,
                    offset,
                    nBytes
                    );
                // create a reader
                System.IO.BinaryReader    bes  = new System.IO.BinaryReader(msRd);
                // BinaryReader reads little-endian, and the layout has no tags, so this field
                // order must match m_setDataIntoBuff word for word.
                m_payloadSize = bes.ReadUInt32();
                m_swIdx       = bes.ReadUInt32();
                m_swModPortCnt= bes.ReadUInt32();
                m_swModCnt    = bes.ReadUInt32();
                m_edtov       = bes.ReadUInt32();
                m_ratov       = bes.ReadUInt32();
                m_swCpuId     = bes.ReadUInt32();
                m_swCpuCnt    = bes.ReadUInt32();
                m_swModCpuId  = bes.ReadUInt32();
                m_swModCpuCnt = bes.ReadUInt32();
                m_vendorId    = bes.ReadUInt32();
                m_addrBase    = bes.ReadUInt32();
                m_aliasLen    = bes.ReadUInt32();
                m_isPowerOn   = bes.ReadUInt32();
                m_reserved    = bes.ReadUInt32();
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
                m_reserved_15  = bes.ReadUInt32();

                // The three byte blocks follow the 30 words; ReadBytes gives new arrays that
                // replace the ones from the field initializers.
                m_swWwn       = bes.ReadBytes(8);
                m_swMac       = bes.ReadBytes(8);
                m_alias       = bes.ReadBytes(64);

                bes.Close();
                msRd.Close();

                // Wwn and MAC to string
                m_szSwWwn = SsConst.ssWwnToString(m_swWwn);
                m_szSwMac = SsConst.ssMacToString(m_swMac);

                // alias string
                int aliasLen = (int)(m_aliasLen > 64u ? 64u : m_aliasLen);
                // m_aliasLen 5 converts the first 5 alias bytes; a stored value of 100 is clamped
                // to 64 so the conversion stays inside the 64-byte array.
                m_szAlias = SsConst.ssByteArrayToString(m_alias, aliasLen);

                // adjust return bytes
                retLen += (200);

                // sanity check
                if (m_payloadSize < (m_swModCnt * 32u))
                    throw new Exception("Incorrect payload size (" + m_payloadSize + ", " + m_swModCnt + ")");
                // sanity check
                if ((nBytes - 200) < m_payloadSize)
                    throw new Exception("Incorrect buffer payload size (" + nBytes + ", " + m_payloadSize + ")");


                // create mods
                if (m_swModCnt > 0)
                {
                    // The checks above require at least 32 bytes of payload per module (a bare
                    // module header) and require nBytes - 200 to cover m_payloadSize. With offset
                    // 16, for example, the payload starts at 216.
                    int                 payloadOffset = offset + 200;
                    int                 payloadSize   = nBytes - 200;

                    System.IO.MemoryStream    msRdPayload = new System.IO.MemoryStream(
                        byBuffer,
                        payloadOffset,
                        payloadSize
                        );
                    System.IO.BinaryReader    besPayload  = new System.IO.BinaryReader(msRdPayload);

                    // Copies exactly m_payloadSize bytes into a separate array. Each module
                    // therefore parses from offset zero and cannot run past this switch's payload,
                    // even when nBytes reaches further.
                    byte[]              byPayloadBuffer = new byte[m_payloadSize];
                    byPayloadBuffer = besPayload.ReadBytes((int)m_payloadSize);
                    besPayload.Close();
                    msRdPayload.Close();

                    int    offsetMod    = 0;
                    int    remainingLen = byPayloadBuffer.Length;;
                    
                    // Each module returns the bytes it consumed, which moves offsetMod to the
                    // start of the next module. For example, two modules that each hold one port
                    // without logins consume 32 + 208 = 240 bytes each, so offsetMod ends at 480.
                    for (int l=0; l<m_swModCnt; l++)
                    {
                        SsSanSwMod  sw = new SsSanSwMod();
                        int rdLen = sw.m_getDataFromBuff(byPayloadBuffer, offsetMod, remainingLen);

                        // adjust parameters
                        offsetMod    += rdLen;
                        remainingLen -= rdLen;
                        // retLen grows to 200 plus all module bytes. The check after the loop
                        // demands that the modules consume exactly m_payloadSize, so a valid
                        // 480-byte payload returns 680.
                        retLen       += rdLen;

                        // sanity check
                        if (offsetMod > byPayloadBuffer.Length || remainingLen < 0)
                            throw new Exception("Incorrect buffer offset (" + l + ", " + offsetMod + ", " + byPayloadBuffer.Length + ", " + remainingLen + ")");

                
                        // add ...
                        m_mods.Add(sw);
                    }

                    // sanity check
                    if (m_payloadSize != (uint)offsetMod || retLen != (m_payloadSize + 200u))
                        throw new Exception("Incorrect total buffer size (" + m_payloadSize + ", " + offsetMod + ", " + retLen + ")");
                }
            }
            catch (Exception E)
            {
                // Only the message is carried forward; the original exception type and stack trace
                // are dropped. The object may already hold header fields and some modules when
                // this fires.
                throw new Exception(errLoc + E.Message);
            }

            // With zero modules this is 200, whatever m_payloadSize says.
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
            string                          errLoc  = "(SsSanSw." + mb.Name + ") >> "; 
            int                             retLen  = 0;
 
            // m_swModCnt is refreshed from the list before the header is written, so the count on
            // the wire matches the modules that follow it.
            try
            {
                // mod size
                this.m_swModCnt = (UInt32)m_mods.Count;

                // SANSW size
                retLen = 200;

                // Keeps the offset passed in, so the payload size can be patched into the first
                // header word once the modules have been written.
                int tmpBuffOffset = buffOffset;

                // sanity checks and resize
                SsConst.m_checkAndResizeXmitBuff(retLen, ref byBuffer, ref buffOffset, ref maxLen);

                // create a stream and writer
                System.IO.MemoryStream	 msWr = new System.IO.MemoryStream(byBuffer, buffOffset, maxLen);
                // The stream wraps the caller's array at buffOffset with capacity maxLen and
                // cannot grow. m_checkAndResizeXmitBuff, called just before, takes the buffer,
                // offset and length by ref and may replace any of them.
                System.IO.BinaryWriter   bw   = new System.IO.BinaryWriter(msWr);

                // The size word written here is whatever m_payloadSize held beforehand and serves
                // only as a placeholder until the patch at the end.
                bw.Write(m_payloadSize   );
                bw.Write(m_swIdx         );
                bw.Write(m_swModPortCnt  );
                bw.Write(m_swModCnt      );
                bw.Write(m_edtov         );
                bw.Write(m_ratov         );
                bw.Write(m_swCpuId       );
                bw.Write(m_swCpuCnt      );
                bw.Write(m_swModCpuId    );
                bw.Write(m_swModCpuCnt   );
                bw.Write(m_vendorId      );
                bw.Write(m_addrBase      );
                bw.Write(m_aliasLen      );
                bw.Write(m_isPowerOn   );
                bw.Write(m_reserved   );
                bw.Write(m_reserved_1   );
                bw.Write(m_reserved_2   );
                bw.Write(m_reserved_3   );
                bw.Write(m_reserved_4   );
                bw.Write(m_reserved_5   );
                bw.Write(m_reserved_6   );
                bw.Write(m_reserved_7   );
                bw.Write(m_reserved_8   );
                bw.Write(m_reserved_9   );
                bw.Write(m_reserved_10   );
                bw.Write(m_reserved_11   );
                bw.Write(m_reserved_12   );
                bw.Write(m_reserved_13   );
                bw.Write(m_reserved_14   );
                bw.Write(m_reserved_15   );
                // The 30 words plus these 80 bytes make up the 200-byte header that the reader
                // expects.
                bw.Write(m_swWwn, 0, 8);
                bw.Write(m_swMac, 0, 8);
                bw.Write(m_alias, 0, 64);

                bw.Close();
                msWr.Close();

                // bump up offset and remaining size
                buffOffset += (Int32)retLen;
                // buffOffset and maxLen are refs, so the caller and every module now see the
                // position just past this header.
                maxLen     -= (Int32)retLen;


                // inner sanity checks
                if (buffOffset > byBuffer.Length || maxLen < 0)
                    throw new Exception("Incorrect write buffer size (" + buffOffset + ", " + byBuffer.Length + ", " + maxLen + ", " + retLen + ")");


                // write modules, record payload length
                this.m_payloadSize = 0;
                // m_payloadSize is rebuilt as the sum of the module lengths. Each module writes at
                // buffOffset and advances it and maxLen through the shared refs, which places the
                // modules back to back.
                if (m_swModCnt > 0)
                {
                    for (int j=0; j<m_swModCnt; j++)
                    {
                        SsSanSwMod mod = (SsSanSwMod)m_mods[j];
                        
                        int modLen = mod.m_setDataIntoBuff(ref byBuffer, ref buffOffset, ref maxLen);

                        // adjust paramters
                        retLen               += modLen;
                        this.m_payloadSize   += (UInt32)modLen;
                    }

                }

                // sanity check
                if (retLen != (this.m_payloadSize + 200u))
                    throw new Exception("Incorrect payload length (" + m_payloadSize + ", " + retLen + ")");


                // create a stream and writer
                System.IO.MemoryStream	 msWrPayload = new System.IO.MemoryStream(byBuffer, tmpBuffOffset, 4);
                // This stream is built after the modules have run, so it targets whichever array
                // byBuffer refers to now, and it rewrites only the four bytes at tmpBuffOffset.
                // Two 240-byte modules give a first word of 480 and a return of 680.
                System.IO.BinaryWriter   bwPayload   = new System.IO.BinaryWriter(msWrPayload);

                bwPayload.Write(m_payloadSize);

                
                bwPayload.Close();
                msWrPayload.Close();
            }
            catch (Exception E)
            {
                // Adds the location prefix; only the message survives, and buffOffset and maxLen
                // may already have moved.
                throw new Exception(errLoc + E.Message);
            }

            // Header plus all module bytes, which the caller adds to its own payload total.
            return retLen;
        }
    }
}
