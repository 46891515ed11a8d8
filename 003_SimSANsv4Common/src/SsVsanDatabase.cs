/*
 * Holds the list of VSANs and moves it through a communications buffer as a six-word little-endian
 * header, followed by the VSANs back to back, each handled by SsVsan. Reading checks the declared
 * payload against the VSAN count and the window. It then copies the payload into its own array and
 * parses each VSAN from a running offset. Writing takes m_numVsans from the list and writes the
 * header with a placeholder payload size. It then appends the VSANs and patches the summed payload
 * size into the header's first word.
 */
using System;
using System.IO;
using System.Reflection;
using System.Collections;

namespace SimSANs_v4_Common
{
    /// <summary>
    /// Summary description for SsVsanDatabase.
    /// </summary>
    [Serializable()]
    public class SsVsanDatabase : SsBaseObject
    {
        public uint m_payloadSize;
        public uint m_numVsans;
        public uint m_reserved;
        public uint m_reserved_1;
        public uint m_reserved_2;
        public uint m_reserved_3;

        /// <summary>
        /// Elements are SsVsan objects. The write path casts each one, and the read path appends to
        /// this list without clearing it.
        /// </summary>
        public ArrayList m_vsanDb = new ArrayList();
        
        public SsVsanDatabase()
        {
            m_vsanDb.Clear();
        }

        /// <summary>
        ///  Get data from communications transfer buffer
        /// </summary>
        public int m_getDataFromBuff(byte[] byBuffer, int offset, int nBytes)
        {
            MethodBase currentMethodName = MethodInfo.GetCurrentMethod();
            String errNameStr = "(SsVsanDatabase." + currentMethodName.Name + ") >> ";
            
            int retLen = 0;
            
            try
            {
                // At least the fixed header must fit in the window before any field is read.
                if (nBytes < SsConst.VSAN_DATABASE_SIZE) {
                    throw( new Exception ("Incorrect buffer size " + nBytes));
                }

                // read data from the communications receive buffer
                //
                MemoryStream msRead = new MemoryStream(byBuffer, offset, nBytes);
                BinaryReader brRead = new BinaryReader(msRead);
                          
                m_payloadSize = brRead.ReadUInt32();
                m_numVsans = brRead.ReadUInt32();
                m_reserved = brRead.ReadUInt32();
                m_reserved_1 = brRead.ReadUInt32();
                m_reserved_2 = brRead.ReadUInt32();
                m_reserved_3 = brRead.ReadUInt32();
               
                brRead.Close();
                msRead.Close();
                
                retLen += SsConst.VSAN_DATABASE_SIZE;
                 
                // check that the nBytes param correctly specifies the
                // number of bytes in the VSAN database payload
                //
                if (m_payloadSize < (m_numVsans * SsConst.VSAN_SIZE)) {
                    throw( new Exception(
                        "Incorrect payload size (" + m_payloadSize +
                        ", " + m_numVsans + ")"));
                }

                // The declared payload must fit in what is left of the window after the header.
                if ((nBytes - SsConst.VSAN_DATABASE_SIZE) < m_payloadSize) {
                    throw( new Exception ("Incorrect buffer payload size (" +
                            nBytes + ", " + m_payloadSize + ")"));
                }
                
                // With zero VSANs the payload is not read, and only the header length is returned,
                // whatever m_payloadSize declares.
                if (m_numVsans > 0) {

                    // now read the VSANs
                    //
                    int vsanOffset = offset + SsConst.VSAN_DATABASE_SIZE;
                    int maxVsanLen = nBytes - SsConst.VSAN_DATABASE_SIZE;
           
                    MemoryStream msVsan = new MemoryStream(byBuffer, vsanOffset, maxVsanLen);
                    BinaryReader brVsan = new BinaryReader(msVsan);
                          
                    // The payload copy gives each SsVsan offsets relative to the payload start,
                    // bounded by m_payloadSize.
                    byte[] byVsanBuffer = new byte[m_payloadSize];
                    byVsanBuffer = brVsan.ReadBytes((int)m_payloadSize);

                    brVsan.Close();
                    msVsan.Close();
                 
                    int vsanLbuffOffset = 0;
                    int maxVsanLbuffLen = byVsanBuffer.Length;
                
                    for (int i = 0; i < m_numVsans; i++) {
                        SsVsan thisVsan = new SsVsan();
                        // Each VSAN returns its header plus switch bytes, which moves the offset
                        // to the next VSAN and shrinks the remaining window.
                        int vsanLen = thisVsan.m_getDataFromBuff(byVsanBuffer,
                                            vsanLbuffOffset, maxVsanLbuffLen);

                        vsanLbuffOffset += vsanLen;
                        maxVsanLbuffLen -= vsanLen;

                        retLen += vsanLen;
                    
                        if (vsanLbuffOffset > byVsanBuffer.Length || maxVsanLbuffLen < 0) {
                            throw( new Exception ("Incorrect buffer offset (" +
                                i + ", " + vsanLbuffOffset + ", " + byVsanBuffer.Length
                                + ", " + maxVsanLbuffLen + ")"));
                        }
                        
                        m_vsanDb.Add(thisVsan);
                    }

                    // The VSANs must end exactly at the declared payload size, so trailing or
                    // missing bytes inside the payload are reported rather than ignored.
                    if (m_payloadSize != vsanLbuffOffset ||
                        retLen != (m_payloadSize + SsConst.VSAN_DATABASE_SIZE))
                    {
                        throw(new Exception ("Incorrect total buffer size (" +
                            m_payloadSize + ", " + vsanLbuffOffset + ", " +
                            retLen +  ")"));
                    }
                }
            }
            catch (Exception e)
            {
                // The message is wrapped with this class and method name, so an error deep inside
                // a switch shows the full path of readers it passed through.
                throw( new Exception(errNameStr + e.Message));
            }
            
            return retLen;  
        }

        /// <summary>
        ///  Write VSAN database parse object into
        ///  communications transfer buffer
        /// </summary>
        public int m_setDataIntoBuff(ref byte[] byBuffer,
                ref int buffOffset, ref int maxLen)
        {
            MethodBase currentMethodName = MethodInfo.GetCurrentMethod();
            String errNameStr = "(SsVsanDatabase." + currentMethodName.Name + ") >> ";
            
            int xmitLen = 0;

            try
            {
                // The count written comes from the list, not from any earlier value of the field.
                m_numVsans = (uint)m_vsanDb.Count;
                
                // VSAN database
                //
                xmitLen = SsConst.VSAN_DATABASE_SIZE;

                // Offset of the header's payload-size word, which is patched once the VSAN lengths
                // are known.
                int databaseOffset = buffOffset;

                SsConst.m_checkAndResizeXmitBuff(xmitLen,
                        ref byBuffer, ref buffOffset, ref maxLen);

                // write VSAN database data into the communications transfer buffer
                //
                MemoryStream msWrite = new MemoryStream(byBuffer, buffOffset, maxLen);
                BinaryWriter bwWrite = new BinaryWriter(msWrite);

                // Placeholder value; the patch at the end overwrites it with the sum of the VSAN
                // lengths.
                bwWrite.Write(m_payloadSize);
                bwWrite.Write(m_numVsans);
                bwWrite.Write(m_reserved);
                bwWrite.Write(m_reserved_1);
                bwWrite.Write(m_reserved_2);
                bwWrite.Write(m_reserved_3);

                bwWrite.Close();
                msWrite.Close();

                // now update the communications xmit buffer offset and length
                //
                buffOffset = buffOffset + xmitLen;
                maxLen = maxLen - xmitLen;

                if (buffOffset > byBuffer.Length || maxLen < 0) {
                    throw( new Exception(
                        "Incorrect write buffer size (" + buffOffset + ", " +
                        byBuffer.Length + ", " + maxLen + ", " + xmitLen + ")"));
                }
                
                // now set data for the actual VSAN database
                //
                m_payloadSize = 0;

                // m_payloadSize was reset just above, so the sum covers only the VSANs written in
                // this call; VSANs of 200 and 128 bytes give 328.
                if (m_numVsans > 0) {
                    for (int i = 0; i < m_numVsans; i++) {
                        SsVsan thisVsan = (SsVsan)m_vsanDb[i];
                        // The shared ref arguments chain the writes, so each VSAN starts where the
                        // previous one ended.
                        int vsanXmitLen = thisVsan.m_setDataIntoBuff(ref byBuffer,
                                                    ref buffOffset, ref maxLen);
                        xmitLen += vsanXmitLen;
                        m_payloadSize += (uint)vsanXmitLen;
                    }
                }

                // check that the xmitLen calculated in the methods above
                // equals the value set in the binary object payloadSize
                //
                if (xmitLen != (m_payloadSize + SsConst.VSAN_DATABASE_SIZE)) {
                    throw( new Exception ("Incorrect payload length (" +
                        m_payloadSize + ", " + xmitLen + ")"));
                }

                // finally, update the payload field in the database header
                // remember MS C# byte ordering for multi-byte fields!
                //
                MemoryStream msWrite2 = new MemoryStream(byBuffer, databaseOffset, 4);
                BinaryWriter bwWrite2 = new BinaryWriter(msWrite2);

                bwWrite2.Write(m_payloadSize);

                bwWrite2.Close();
                msWrite2.Close();
            }
            catch (Exception e)
            {
                throw( new Exception(errNameStr + e.Message));
            }

            // Returns the header plus all VSAN bytes, which is the total this call added to the
            // buffer.
            return xmitLen;
        }
    }
}
