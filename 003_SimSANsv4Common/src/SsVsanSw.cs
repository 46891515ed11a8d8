/*
 * Models one fabric switch and moves it through a communications buffer as a fixed 56-byte header,
 * followed by its modules, each handled by SsVsanSwMod. The header holds ten little-endian 32-bit
 * words, then the switch WWN and MAC bytes. Reading checks the declared payload against the module
 * count and the window, copies the payload and parses each module from a running offset. It also
 * rebuilds the WWN and MAC strings from their bytes. Writing takes m_numMods from the list, writes
 * the header with a placeholder size, appends every module and patches the summed size into the
 * header's first word.
 */
using System;
using System.IO;
using System.Reflection;
using System.Collections;

namespace SimSANs_v4_Common
{
    /// <summary>
    ///  SsVsanSw parse object - sw data to send via comm network
    ///  
    ///  Properties for VSAN fabric switch parse entity
    ///  
    ///  {
    ///      UINT32 PayloadSize;        // Total length of the module payload
    ///      
    ///      UINT32 DomainId;           // Domain Fabric Id
    ///      UINT32 SwIdx;              // Switch index
    ///      UINT32 NumModules;
    ///      UINT32 SwModPortCnt;
    ///      UINT32 SwModCnt;
    ///      UINT32 Reserved[4];
    ///      
    ///      BYTE   SwWwn[8];
    ///      BYTE   SwMac[8];
    ///      
    ///      Modules[NumModules];       // List of fabric HW switch mods
    ///  }
    /// </summary>
    [Serializable()]
    public class SsVsanSw : SsBaseObject
    {
        /// <summary>
        /// Number of module bytes that follow the header; after a write it holds the value patched
        /// into the buffer.
        /// </summary>
        public uint m_payloadSize;
        public uint m_domainId;
        public uint m_swIdx;
        public uint m_numMods;
        public uint m_swModPortCnt;

        // unused switch module count
        //
        public uint m_swModCnt;
        public uint m_reserved;
        public uint m_reserved_1;
        public uint m_reserved_2;
        public uint m_reserved_3;

        /// <summary>
        /// The byte arrays are what goes on the wire; m_szSwWwn and m_szSwMac are text forms that
        /// only the read path refreshes from them.
        /// </summary>
        public byte[] m_swWwn = new byte[SsConst.SS_WWN_SIZE];
        public byte[] m_swMac = new byte[8];
        
        public string m_szSwWwn = "";
        public string m_szSwMac = "";

        /// <summary>
        /// Elements are SsVsanSwMod objects. Reading appends to this list, so m_cleanupArrayLists
        /// must run first when an object is reused.
        /// </summary>
        public ArrayList m_mods = new ArrayList();

        public void m_cleanupArrayLists()
        {
            m_mods.Clear();
        }

        public SsVsanSw()
        {
            m_cleanupArrayLists();
        }

        /// <summary>
        /// Only the string forms of the WWN and MAC are set; m_swWwn and m_swMac, which the write
        /// sends, keep their zero-filled defaults unless assigned directly.
        /// </summary>
        public SsVsanSw(uint domainId, uint swIdx, string swWwn, string swMac)
        {
            m_cleanupArrayLists();
            m_domainId = domainId;
            m_swIdx = swIdx;
            m_szSwWwn = swWwn;
            m_szSwMac = swMac;
        }

        /// <summary>
        ///  Get data from communications transfer buffer
        /// </summary>
        public int m_getDataFromBuff(byte[] byBuffer, int offset, int nBytes)
        {
            MethodBase currentMethodName = MethodInfo.GetCurrentMethod();
            String errNameStr = "(SsVsanSw." + currentMethodName.Name + ") >> ";
            
            int retLen = 0;
            
            try
            {
                // 56 is the fixed header length, so a smaller window cannot hold the header.
                if (nBytes < 56) {
                    throw( new Exception ("Incorrect buffer size " + nBytes));
                }

                // read data from the communications receive buffer
                //
                MemoryStream msRead = new MemoryStream(byBuffer, offset, nBytes);
                BinaryReader brRead = new BinaryReader(msRead);
                          
                m_payloadSize = brRead.ReadUInt32();
                m_domainId = brRead.ReadUInt32();
                m_swIdx = brRead.ReadUInt32();
                m_numMods = brRead.ReadUInt32();
                m_swModPortCnt = brRead.ReadUInt32();
                // unused switch module count
                m_swModCnt = brRead.ReadUInt32();
                m_reserved = brRead.ReadUInt32();
                m_reserved_1 = brRead.ReadUInt32();
                m_reserved_2 = brRead.ReadUInt32();
                m_reserved_3 = brRead.ReadUInt32();
                
                m_swWwn = brRead.ReadBytes(SsConst.SS_WWN_SIZE);
                m_swMac = brRead.ReadBytes(8);

                brRead.Close();
                msRead.Close();

                // The string forms are derived from the bytes just read, so the two stay in step.
                m_szSwWwn = SsConst.ssWwnToString(m_swWwn);
                m_szSwMac = SsConst.ssMacToString(m_swMac);
                
                retLen += 56;

                // check that the nBytes param correctly specifies the
                // number of bytes in the sw payload
                //
                uint totalMods = m_numMods * 32u;

                if (m_payloadSize < totalMods) {
                    throw( new Exception(
                        "Incorrect payload size (" + m_payloadSize +
                        ", " + m_numMods + ")"));
                }

                // The declared payload must fit after the header; nBytes of 100 allows a payload
                // of at most 44.
                if ((nBytes - 56) < m_payloadSize) {
                    throw( new Exception ("Incorrect buffer payload size (" +
                            nBytes + ", " + m_payloadSize + ")"));
                }
                
                // now read the modules list
                //
                if (m_numMods > 0) {

                    // This is reached only with at least one module; with none, the payload is
                    // skipped and 56 is returned, whatever m_payloadSize declares.
                    int modsOffset = offset + 56;
                    int maxModsLen = nBytes - 56;
           
                    MemoryStream msMods = new MemoryStream(byBuffer, modsOffset, maxModsLen);
                    BinaryReader brMods = new BinaryReader(msMods);
                          
                    // The payload copy makes module offsets relative to the payload start and
                    // bounds them by m_payloadSize.
                    byte[] byModsBuffer = new byte[m_payloadSize];
                    byModsBuffer = brMods.ReadBytes((int)m_payloadSize);

                    brMods.Close();
                    msMods.Close();
                 
                    int modsLbuffOffset = 0;
                    int maxModsLbuffLen = byModsBuffer.Length;
                
                    for (int i = 0; i < m_numMods; i++) {
                        SsVsanSwMod thisMod = new SsVsanSwMod();
                        // Each module returns the bytes it consumed; two modules of 32 bytes leave
                        // the offset at 64 and the window at the payload size minus 64.
                        int modsLen = thisMod.m_getDataFromBuff(byModsBuffer,
                                            modsLbuffOffset, maxModsLbuffLen);

                        modsLbuffOffset += modsLen;
                        maxModsLbuffLen -= modsLen;

                        retLen += modsLen;
                    
                        if (modsLbuffOffset > byModsBuffer.Length || maxModsLbuffLen < 0) {
                            throw( new Exception ("Incorrect buffer offset (" +
                                i + ", " + modsLbuffOffset + ", " + byModsBuffer.Length
                                + ", " + maxModsLbuffLen + ")"));
                        }
                        
                        m_mods.Add(thisMod);
                    }

                    // The modules must fill the declared payload exactly, so any gap or overrun
                    // inside it raises an error instead of being ignored.
                    if (m_payloadSize != modsLbuffOffset ||
                        retLen != (m_payloadSize + 56))
                    {
                        throw(new Exception ("Incorrect total buffer size (" +
                            m_payloadSize + ", " + modsLbuffOffset + ", " +
                            retLen +  ")"));
                    }
                }
            }
            catch (Exception e)
            {
                // Rethrown with only the message, prefixed by this class and method name, as part
                // of the error chain that SsVsan extends.
                throw( new Exception(errNameStr + e.Message));
            }
            
            return retLen;  
        }

        /// <summary>
        ///  Write sw parse object into communications transfer buffer
        /// </summary>
        public int m_setDataIntoBuff(ref byte[] byBuffer,
                ref int buffOffset, ref int maxLen)
        {
            MethodBase currentMethodName = MethodInfo.GetCurrentMethod();
            String errNameStr = "(SsVsanSw." + currentMethodName.Name + ") >> ";
            
            int xmitLen = 0;

            try
            {
                // The module count written comes from the list at write time.
                m_numMods = (uint)m_mods.Count;

                // database header
                //

                xmitLen = 56;
                // Kept so the payload-size word at the start of this header can be patched after
                // the modules are written.
                int swOffset = buffOffset;

                SsConst.m_checkAndResizeXmitBuff(xmitLen,
                        ref byBuffer, ref buffOffset, ref maxLen);

                // write data into the communications transfer buffer
                //
                MemoryStream msWrite = new MemoryStream(byBuffer, buffOffset, maxLen);
                BinaryWriter bwWrite = new BinaryWriter(msWrite);

                // Placeholder; it is overwritten below once the module lengths are known.
                bwWrite.Write(m_payloadSize);
                bwWrite.Write(m_domainId);
                bwWrite.Write(m_swIdx);
                bwWrite.Write(m_numMods);
                bwWrite.Write(m_swModPortCnt);
                // unused switch mods count
                bwWrite.Write(m_swModCnt);
                bwWrite.Write(m_reserved);
                bwWrite.Write(m_reserved_1);
                bwWrite.Write(m_reserved_2);
                bwWrite.Write(m_reserved_3);

                bwWrite.Write(m_swWwn, 0, SsConst.SS_WWN_SIZE);
                bwWrite.Write(m_swMac, 0, 8);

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

                // set the sw payload
                //
                m_payloadSize = 0;

                // m_payloadSize was just reset, so the sum counts only the modules written in this
                // call.
                if (m_numMods > 0) {
                    for (int i = 0; i < m_numMods; i++) {
                        SsVsanSwMod thisMod = (SsVsanSwMod)m_mods[i];
                        // The buffer, offset and length are passed by reference, which chains the
                        // writes: each module lands right after the previous one, and any array
                        // the callee leaves in byBuffer is the one patched later.
                        int modsXmitLen = thisMod.m_setDataIntoBuff(ref byBuffer,
                                                        ref buffOffset, ref maxLen);
                        xmitLen += modsXmitLen;
                        m_payloadSize += (uint)modsXmitLen;
                    }
                }

                // check that the xmitLen calculated in the methods above
                // equals the value set in the binary object payloadSize
                //
                if (xmitLen != (m_payloadSize + 56)) {
                    throw( new Exception ("Incorrect payload length (" +
                        m_payloadSize + ", " + xmitLen + ")"));
                }

                // finally, update the payload field in the database header
                // remember byte ordering for multi-byte fields!
                //
                MemoryStream msWrite2 = new MemoryStream(byBuffer, swOffset, 4);
                BinaryWriter bwWrite2 = new BinaryWriter(msWrite2);

                bwWrite2.Write(m_payloadSize);

                bwWrite2.Close();
                msWrite2.Close();
            }
            catch (Exception e)
            {
                throw( new Exception(errNameStr + e.Message));
            }

            // Returns header plus module bytes, which SsVsan adds to its own payload total.
            return xmitLen;
        }
    }
}
