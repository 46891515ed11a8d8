/*
 * Holds one module record and converts it to and from a fixed 32-byte little-endian header
 * followed by a payload of port records, mirroring the switch-level code one level down. Reading
 * parses eight words, checks that the payload can hold m_numPorts ports of at least 208 bytes
 * each, and copies the payload into its own array. It then lets SsSanSwModPort parse each port in
 * sequence. Writing refreshes the port count, writes the header with a placeholder size, appends
 * each port through the shared ref offset and length, then patches the first word with the summed
 * port lengths. Errors are rethrown with a class-and-method prefix.
 */
using System;

namespace SimSANs_v4_Common
{
    public class SsSanSwMod : SsBaseObject
    {
        /* MEMBERS */
        public uint                         m_payloadSize;        /* port size * NumPort */
        /// <summary>
        /// Reading uses this to decide how many ports to parse; writing overwrites it with
        /// m_ports.Count.
        /// </summary>
        public uint                         m_numPorts;         /* number of ports */
        public uint                         m_isFcoe;
        public uint                         m_modIdx;
        /// <summary>
        /// Entries are cast to SsSanSwModPort when writing; reading appends here without clearing
        /// the list first.
        /// </summary>
        public System.Collections.ArrayList m_ports = new System.Collections.ArrayList();   /* list of SsSanSwModPort objects */
        /// <summary>
        /// Four reserved words that fill out the 32-byte header and are copied in and out
        /// unchanged.
        /// </summary>
        public uint                         m_reserved;
        public uint                         m_reserved_1;
        public uint                         m_reserved_2;
        public uint                         m_reserved_3;


        /* METHODS */
        ///////////////////////////////
        //  m_cleanupArrayLists      //
        ///////////////////////////////
        public void m_cleanupArrayLists() { m_ports.Clear(); }
        
        ///////////////////////////////
        //        CONSTRUCTORS       //
        ///////////////////////////////
        public SsSanSwMod()            { m_cleanupArrayLists(); }
        
        /// <summary>
        /// Stores the flag as 1 or 0; with an empty port list, writing right after this produces a
        /// 32-byte record with payload size 0.
        /// </summary>
        public SsSanSwMod(bool isFcoe, uint modIdx)       
        { 
            m_cleanupArrayLists();
            if (isFcoe)
                m_isFcoe = 1u;
            else
                m_isFcoe = 0u;
            m_modIdx   = modIdx;
        }



        //////////////////////////////////////////
        // m_getDataFromBuff                    //
        // fill referenced object from buffer   //
        // returns bytes read                   //
        //////////////////////////////////////////
        public int m_getDataFromBuff(byte[] byBuffer, int offset, int nBytes)
        {
            System.Reflection.MethodBase    mb      = System.Reflection.MethodInfo.GetCurrentMethod();
            string                          errLoc  = "(SsSanSwMod." + mb.Name + ") >> "; 
            int                             retLen  = 0;
 
            // The header is eight four-byte words, 32 bytes; a shorter buffer is refused before
            // reading.
            try
            {
                // SANSWMOD size + max expected ports
                if (nBytes < (32))
                    throw new Exception("Incorrect buffer size " + nBytes);
            
                // create a stream
                System.IO.MemoryStream msRd = new System.IO.MemoryStream(
                    byBuffer,
                    offset,
                    nBytes
                    );
                // create a reader
                System.IO.BinaryReader    bes  = new System.IO.BinaryReader(msRd);
                // Little-endian words in the same order m_setDataIntoBuff writes them, since the
                // layout has no tags.
                m_payloadSize = bes.ReadUInt32();
                m_numPorts    = bes.ReadUInt32();
                m_isFcoe      = bes.ReadUInt32();
                m_modIdx      = bes.ReadUInt32();
                m_reserved  = bes.ReadUInt32();
                m_reserved_1  = bes.ReadUInt32();
                m_reserved_2  = bes.ReadUInt32();
                m_reserved_3  = bes.ReadUInt32();
                bes.Close();
                msRd.Close();

                // adjust return bytes
                retLen += (32);

                // sanity check
                if (m_payloadSize < (m_numPorts * 208u))
                    throw new Exception("Incorrect payload size (" + m_payloadSize + ", " + m_numPorts + ")");
                // sanity check
                if ((nBytes - 32) < m_payloadSize)
                    throw new Exception("Incorrect buffer payload size (" + nBytes + ", " + m_payloadSize + ")");


                // create ports
                if (m_numPorts > 0)
                {
                    // The checks above require at least 208 payload bytes per port and require
                    // nBytes - 32 to cover m_payloadSize, so the copy below stays inside the
                    // buffer.
                    int                 payloadOffset = offset + 32;
                    int                 payloadSize   = nBytes - 32;

                    System.IO.MemoryStream    msRdPayload = new System.IO.MemoryStream(
                        byBuffer,
                        payloadOffset,
                        payloadSize
                        );
                    System.IO.BinaryReader    besPayload  = new System.IO.BinaryReader(msRdPayload);

                    // Copies exactly m_payloadSize bytes so each port parses from offset zero
                    // within this module's slice.
                    byte[]              byPayloadBuffer = new byte[m_payloadSize];
                    byPayloadBuffer = besPayload.ReadBytes((int)m_payloadSize);
                    besPayload.Close();
                    msRdPayload.Close();

                    int    offsetPort    = 0;
                    int    remainingLen = byPayloadBuffer.Length;;
                    
                    // Each port returns the bytes it consumed, which moves offsetPort forward; two
                    // ports without logins end it at 416.
                    for (int l=0; l<m_numPorts; l++)
                    {
                        SsSanSwModPort  mod = new SsSanSwModPort();
                        int rdLen = mod.m_getDataFromBuff(byPayloadBuffer, offsetPort, remainingLen);

                        // adjust parameters
                        offsetPort     += rdLen;
                        remainingLen   -= rdLen;
                        // The check after the loop demands that the ports consume exactly
                        // m_payloadSize, so with 416 payload bytes the return is 448.
                        retLen         += rdLen;

                        // sanity check
                        if (offsetPort > byPayloadBuffer.Length || remainingLen < 0)
                            throw new Exception("Incorrect buffer offset (" + l + ", " + offsetPort + ", " + byPayloadBuffer.Length + ", " + remainingLen + ")");

                
                        // add ...
                        m_ports.Add(mod);
                    }

                    // sanity check
                    if (m_payloadSize != (uint)offsetPort || retLen != (m_payloadSize + 32u))
                        throw new Exception("Incorrect total buffer size (" + m_payloadSize + ", " + offsetPort + ", " + retLen + ")");
                }
            }
            catch (Exception E)
            {
                // Only the message is kept; the object may already hold header fields and some
                // ports.
                throw new Exception(errLoc + E.Message);
            }

            // With zero ports this is 32, whatever m_payloadSize says.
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
            string                          errLoc  = "(SsSanSwMod." + mb.Name + ") >> "; 
            int                             retLen  = 0;
 
            // m_numPorts is refreshed from the list first so the header count matches the ports
            // written after it.
            try
            {
                // port size
                this.m_numPorts = (UInt32)m_ports.Count;

                // SANSWMOD size
                retLen = 32;

                // Saved so the real payload size can be patched over the first header word after
                // the ports are written.
                int tmpBuffOffset = buffOffset;

                // sanity checks and resize
                SsConst.m_checkAndResizeXmitBuff(retLen, ref byBuffer, ref buffOffset, ref maxLen);


                // create a stream and writer
                System.IO.MemoryStream	 msWr = new System.IO.MemoryStream(byBuffer, buffOffset, maxLen);
                // Non-growable stream over the caller's array at buffOffset, limited to maxLen
                // bytes; the resize helper above gets all three by ref.
                System.IO.BinaryWriter   bw   = new System.IO.BinaryWriter(msWr);

                // Placeholder size taken from the previous m_payloadSize value; it is overwritten
                // at the end.
                bw.Write(m_payloadSize);
                bw.Write(m_numPorts   );
                bw.Write(m_isFcoe);
                bw.Write(m_modIdx   );
                bw.Write(m_reserved   );
                bw.Write(m_reserved_1   );
                bw.Write(m_reserved_2   );
                bw.Write(m_reserved_3   );

                bw.Close();
                msWr.Close();


                // bump up offset and remaining size
                buffOffset += (Int32)retLen;
                // Through the refs, the caller and the ports now see the position just past this
                // 32-byte header.
                maxLen     -= (Int32)retLen;


                // inner sanity checks
                if (buffOffset > byBuffer.Length || maxLen < 0)
                    throw new Exception("Incorrect write buffer size (" + buffOffset + ", " + byBuffer.Length + ", " + maxLen + ", " + retLen + ")");


                // write ports, record payload length
                this.m_payloadSize = 0;
                // m_payloadSize is reset and summed from each port's returned length while the
                // shared refs move the write position from one port to the next.
                if (m_numPorts > 0)
                {
                    for (int j=0; j<m_numPorts; j++)
                    {
                        SsSanSwModPort port = (SsSanSwModPort)m_ports[j];
                        
                        int portLen = port.m_setDataIntoBuff(ref byBuffer, ref buffOffset, ref maxLen);

                        // adjust paramters
                        retLen             += portLen;
                        this.m_payloadSize += (UInt32)portLen;
                    }

                }

                // sanity check
                if (retLen != (this.m_payloadSize + 32u))
                    throw new Exception("Incorrect payload length (" + m_payloadSize + ", " + retLen + ")");


                // create a stream and writer
                System.IO.MemoryStream	 msWrPayload = new System.IO.MemoryStream(byBuffer, tmpBuffOffset, sizeof(UInt32));
                // Built after the ports ran, so it writes into the current byBuffer; one 208-byte
                // port gives a size word of 208 and a return of 240.
                System.IO.BinaryWriter   bwPayload   = new System.IO.BinaryWriter(msWrPayload);

                bwPayload.Write(m_payloadSize);

                
                bwPayload.Close();
                msWrPayload.Close();
            }
            catch (Exception E)
            {
                // Adds this method's location to the message; buffOffset and maxLen may already
                // have advanced.
                throw new Exception(errLoc + E.Message);
            }

            // Header plus port bytes, which SsSanSw adds to its own payload size.
            return retLen;
        }
    }
}
