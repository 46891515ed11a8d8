/*
 * Converts one backend record to and from a fixed 96-byte little-endian layout: sixteen uint
 * fields followed by a 32-byte name. The record has no length field of its own, so both methods
 * report 96 on success. SsOneNode uses that count to step to the next record.
 */
using System;
using System.Reflection;
using System.IO;

namespace SimSANs_v4_Common
{ 
    public class SsOneNodeBackend : SsBaseObject
    {
        public uint     m_index       = 0;
        public uint     m_seqRangeLo  = 0;
        public uint     m_seqRangeHi  = 0;
        public uint     m_seqDist     = 0;
        public uint     m_rndRangeLo  = 0;
        public uint     m_rndRangeHi  = 0;
        public uint     m_rndDist     = 0;
        /// <summary>
        /// Number of meaningful bytes in m_backendName, passed to the decoder as read with no cap
        /// at 32.
        /// </summary>
        public uint     m_backendNameLen = 0;
        public uint     m_reserved   = 0;
        public uint     m_reserved_1 = 0;
        public uint     m_reserved_2 = 0;
        public uint     m_reserved_3 = 0;
        public uint     m_reserved_4 = 0;
        public uint     m_reserved_5 = 0;
        public uint     m_reserved_6 = 0;
        public uint     m_reserved_7 = 0;

        /// <summary>
        /// Fixed 32-byte wire field, of which writing copies the first 32 bytes, so a shorter array
        /// makes m_setDataIntoBuff throw.
        /// </summary>
        public byte[]  m_backendName = new Byte[32];
        /// <summary>
        /// Decoded on read only and never written back to the buffer.
        /// </summary>
        public String m_szBackendName = "";

        public SsOneNodeBackend()
        {
        }

        /// <summary>
        /// Reads one record at offset and returns 96. It requires at least 96 bytes in the window
        /// and ignores any bytes beyond them.
        /// </summary>
        public int m_getDataFromBuff(byte[] byBuffer, int offset, int nBytes)
        {
            MethodBase method = MethodBase.GetCurrentMethod();
            String str = "(SsOneNodeBackend." + method.Name + ") >> ";

            int totLen = 0;

            try
            {
                //====================================
                // Check for buffer length error
                //====================================
                if (nBytes < 96)
                {
                    throw (new Exception("Incorrect buffer size " + nBytes));
                }

                MemoryStream memStream = new MemoryStream(byBuffer, offset, nBytes);
                BinaryReader binaryReader = new BinaryReader(memStream);
                
                //====================================
                // Read buffer data
                //====================================
                this.m_index          = binaryReader.ReadUInt32();
                // The order of these reads must match the writes in m_setDataIntoBuff.
                this.m_seqRangeLo     = binaryReader.ReadUInt32();
                this.m_seqRangeHi     = binaryReader.ReadUInt32();
                this.m_seqDist        = binaryReader.ReadUInt32();
                this.m_rndRangeLo     = binaryReader.ReadUInt32();
                this.m_rndRangeHi     = binaryReader.ReadUInt32();
                this.m_rndDist        = binaryReader.ReadUInt32();
                this.m_backendNameLen = binaryReader.ReadUInt32();
                this.m_reserved       = binaryReader.ReadUInt32();
                this.m_reserved_1 = binaryReader.ReadUInt32();
                this.m_reserved_2 = binaryReader.ReadUInt32();
                this.m_reserved_3 = binaryReader.ReadUInt32();
                this.m_reserved_4 = binaryReader.ReadUInt32();
                this.m_reserved_5 = binaryReader.ReadUInt32();
                this.m_reserved_6 = binaryReader.ReadUInt32();
                this.m_reserved_7 = binaryReader.ReadUInt32();
                this.m_backendName    = binaryReader.ReadBytes(32);

                binaryReader.Close();
                memStream.Close();

                this.m_szBackendName = SsConst.ssByteArrayToString(m_backendName, (int)(this.m_backendNameLen));

                totLen = 96;
            }
            catch (Exception e)
            {
                throw (new Exception(str + e.Message));
            }

            return totLen;
        }

        /// <summary>
        /// Writes the record at buffOffset, advances buffOffset by 96, reduces maxLen by 96, and
        /// returns 96.
        /// </summary>
        public int m_setDataIntoBuff(ref byte[] byBuffer, ref int buffOffset, ref int maxLen)
        {
            MethodBase method = MethodBase.GetCurrentMethod();
            String str = "(SsOneNodeBackend." + method.Name + ") >> ";
            
            int retLen = 0;

            try
            {
                retLen = 96;
                
                // Given the 96 bytes about to be written, and receives buffer, offset and
                // remaining length by ref before the stream below is opened over them.
                SsConst.m_checkAndResizeXmitBuff(retLen, ref byBuffer, ref buffOffset, ref maxLen);

                MemoryStream memStream = new MemoryStream(byBuffer, buffOffset, maxLen);
                BinaryWriter binWriter = new BinaryWriter(memStream);
                
                binWriter.Write(this.m_index); 
                binWriter.Write(this.m_seqRangeLo);
                binWriter.Write(this.m_seqRangeHi);
                binWriter.Write(this.m_seqDist);
                binWriter.Write(this.m_rndRangeLo);
                binWriter.Write(this.m_rndRangeHi);
                binWriter.Write(this.m_rndDist);
                binWriter.Write(this.m_backendNameLen);
                binWriter.Write(this.m_reserved);
                binWriter.Write(this.m_reserved_1);
                binWriter.Write(this.m_reserved_2);
                binWriter.Write(this.m_reserved_3);
                binWriter.Write(this.m_reserved_4);
                binWriter.Write(this.m_reserved_5);
                binWriter.Write(this.m_reserved_6);
                binWriter.Write(this.m_reserved_7);
                // Always writes 32 bytes regardless of m_backendNameLen, so the record size stays
                // fixed.
                binWriter.Write(this.m_backendName, 0, 32);
            
                binWriter.Close();
                memStream.Close();
                
                buffOffset = buffOffset + 96;
                maxLen     = maxLen - 96;

                // Confirms the advanced position still lies within the buffer and the remaining
                // length did not go below zero.
                if ((buffOffset > byBuffer.Length) || (maxLen < 0))
                {
                    throw (new Exception("Incorrect SsOneNodeBackend write buffer size (" + 
                        buffOffset + ", " + byBuffer.Length + ", " + maxLen + ", " + retLen + ")"));
                }
            }
            catch (Exception e)
            {
                // Only the message is kept, prefixed with this class and method name.
                throw (new Exception(str + e.Message));
            }

            return retLen;
        }
    }
}
