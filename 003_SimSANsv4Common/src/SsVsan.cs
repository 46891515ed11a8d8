/*
 * Models a VSAN and moves it through a communications buffer as a header of eighteen little-endian
 * 32-bit words, followed by a payload of switches that SsVsanSw serializes. Reading parses the
 * header and checks the declared payload against the switch count and the bytes available. It then
 * copies the payload and lets each switch consume its share in turn. Writing takes the counts from
 * the lists and writes the header with a placeholder size. It then appends every switch and
 * patches the real payload size into the header's first word.
 */
using System;
using System.IO;
using System.Reflection;
using System.Collections;

namespace SimSANs_v4_Common
{
    /// <summary>
    /// VSAN parse object - top class for sw data to send via comm network
    /// Properties for VSAN parse entity
    /// {
    ///      UINT32 PayloadSize;        // Total length of the switch payload
    ///      
    ///      UINT32 VsanId;
    ///      UINT32 VlanId;
    ///      UINT32 NumSwitches;
    ///      UINT32 SnsEntryCnt;
    ///      UINT32 ZoneSetCnt;
    ///      UINT32 ActiveZoneSetId;
    ///      UINT32 EngSwCnt;
    ///      UINT32 IsDisabled;
    ///      UINT32 VsanIdx;
    ///      UINT32 Reserved[8];
    ///      
    ///      Switches[NumSwitches];     // List of fabric switches in this VSAN
    /// }
    /// </summary>
    [Serializable()]
    public class SsVsan : SsBaseObject
    {
        public uint m_payloadSize;
        public uint m_vsanId;
        public uint m_vlanId;
        public uint m_numSwitches;
        public uint m_snsEntryCnt;
        public uint m_zoneSetCnt;
        public uint m_activeZoneSetId;
        public uint m_engSwCnt;
        public uint m_isDisabled;

        /// <summary>
        /// Defaults to all bits set when never assigned, and m_setDataIntoBuff writes that value as
        /// it stands.
        /// </summary>
        public uint m_vsanIdx = 0xffffffff;
        public uint m_reserved;
        public uint m_reserved_1;
        public uint m_reserved_2;
        public uint m_reserved_3;
        public uint m_reserved_4;
        public uint m_reserved_5;
        public uint m_reserved_6;
        public uint m_reserved_7;

        /// <summary>
        /// Only m_switches is serialized as payload; m_zonesets and m_snsTable appear on the wire
        /// only through m_zoneSetCnt and m_snsEntryCnt.
        /// </summary>
        public ArrayList m_switches  = new ArrayList();
        public ArrayList m_zonesets = new ArrayList();
        public ArrayList m_snsTable = new ArrayList();

        /// <summary>
        /// Empties all three lists. m_getDataFromBuff appends to m_switches rather than replacing
        /// it, so an object that is reused for another read needs this call first.
        /// </summary>
        public void m_cleanupArrayLists()
        {
            m_switches.Clear();
            m_zonesets.Clear();
            m_snsTable.Clear();
        }

        public SsVsan()
        {
            m_cleanupArrayLists();
        }

        /// <summary>
        /// Counts and payload size stay zero here; m_setDataIntoBuff recomputes them from the
        /// lists.
        /// </summary>
        public SsVsan(uint vsanId, uint vlanId, uint isDisabled, uint engSwCnt)
        {
            m_cleanupArrayLists();
            m_vsanId = vsanId;
            m_vlanId = vlanId;
            m_isDisabled = isDisabled;
            m_engSwCnt = engSwCnt;
        }

        /// <summary>
        ///  Get data from communications transfer buffer
        /// </summary>
        public int m_getDataFromBuff(byte[] byBuffer, int offset, int nBytes)
        {
            MethodBase currentMethodName = MethodInfo.GetCurrentMethod();
            String errNameStr = "(SsVsan." + currentMethodName.Name + ") >> ";
            
            int retLen = 0;
            
            try
            {
                // The window must hold at least the fixed header; the payload is checked
                // separately once its size has been read.
                if (nBytes < SsConst.VSAN_SIZE) {
                    throw( new Exception ("Incorrect buffer size " + nBytes));
                }

                // read data from the communications receive buffer
                //
                MemoryStream msRead = new MemoryStream(byBuffer, offset, nBytes);
                BinaryReader brRead = new BinaryReader(msRead);
                          
                m_payloadSize = brRead.ReadUInt32();
                m_vsanId = brRead.ReadUInt32();
                m_vlanId = brRead.ReadUInt32();
                m_numSwitches = brRead.ReadUInt32();
                m_snsEntryCnt = brRead.ReadUInt32();
                m_zoneSetCnt = brRead.ReadUInt32();
                m_activeZoneSetId = brRead.ReadUInt32();
                m_engSwCnt = brRead.ReadUInt32();
                m_isDisabled = brRead.ReadUInt32();
                m_vsanIdx = brRead.ReadUInt32();
                m_reserved = brRead.ReadUInt32();
                m_reserved_1 = brRead.ReadUInt32();
                m_reserved_2 = brRead.ReadUInt32();
                m_reserved_3 = brRead.ReadUInt32();
                m_reserved_4 = brRead.ReadUInt32();
                m_reserved_5 = brRead.ReadUInt32();
                m_reserved_6 = brRead.ReadUInt32();
                m_reserved_7 = brRead.ReadUInt32();

                brRead.Close();
                msRead.Close();
                
                // retLen now counts the header; each switch's length is added below, so the final
                // value is header plus payload.
                retLen += SsConst.VSAN_SIZE;
                
                // check that the OVERALL nBytes param correctly specifies the
                // number of bytes in the VSAN payload
                //
                uint totalSwCnt = m_numSwitches * 56u;
                // note - these are now obsolete
                uint totalSnsCnt = 0;
                uint totalZsCnt = 0;

                if (m_payloadSize < (totalSwCnt + totalSnsCnt + totalZsCnt)) {
                    throw( new Exception(
                        "Incorrect payload size (" + m_payloadSize +
                        ", " + totalSwCnt + ", " + totalSnsCnt + ", " +
                        totalZsCnt + ")"));
                }

                // The declared payload must also fit in what is left of the caller's window after
                // the header; for example, nBytes equal to the header size allows only a payload
                // size of 0.
                if ((nBytes - SsConst.VSAN_SIZE) < m_payloadSize) {
                    throw( new Exception ("Incorrect buffer payload size (" +
                            nBytes + ", " + m_payloadSize + ")"));
                }

                // now read the remaining data in the buffer
                //
                int vsanOffset = offset + SsConst.VSAN_SIZE;
                int maxVsanLen = nBytes - SsConst.VSAN_SIZE;
           
                // The payload is copied into a separate array, so each switch is parsed with
                // offsets relative to the payload start and cannot read past m_payloadSize.
                MemoryStream msVsan = new MemoryStream(byBuffer, vsanOffset, maxVsanLen);
                BinaryReader brVsan = new BinaryReader(msVsan);
                          
                byte[] byVsanBuffer = new byte[m_payloadSize];
                byVsanBuffer = brVsan.ReadBytes((int)m_payloadSize);

                brVsan.Close();
                msVsan.Close();
                 
                int vsLbuffOffset = 0;
                int maxVsLbuffLen = byVsanBuffer.Length;
                
                int computeTotalLen = 0;
                
                // read the VSAN switches
                //
                if (m_numSwitches > 0) {
                    // Switches lie back to back. Each call returns the bytes it consumed, which
                    // advances the offset and shrinks the window for the next switch; two
                    // module-less switches of 56 bytes each move the offset from 0 to 56 to 112.
                    for (int i = 0; i < m_numSwitches; i++) {
                        SsVsanSw thisVsanSw = new SsVsanSw();
                        int vsanSwLen = thisVsanSw.m_getDataFromBuff(byVsanBuffer,
                                            vsLbuffOffset, maxVsLbuffLen);

                        computeTotalLen += vsanSwLen;
                        vsLbuffOffset += vsanSwLen;
                        maxVsLbuffLen -= vsanSwLen;

                        retLen += vsanSwLen;
                    
                        if (vsLbuffOffset > byVsanBuffer.Length || maxVsLbuffLen < 0) {
                            throw( new Exception ("Incorrect buffer offset (sw) (" +
                                i + ", " + vsLbuffOffset + ", " + byVsanBuffer.Length
                                + ", " + maxVsLbuffLen + ")"));
                        }
                        
                        // Each parsed switch is appended, so reading into an object that already
                        // holds switches adds to them.
                        m_switches.Add(thisVsanSw);
                    }
                }

                int computeTotalSnsLen = 0;
                int computeTotalZsLen = 0;
                      
                // sanity check to ensure that what we read in is correct
                //
                if (m_payloadSize != vsLbuffOffset || 
                    retLen != (m_payloadSize + SsConst.VSAN_SIZE))
                {
                    throw(new Exception ("Incorrect total buffer size (" +
                        m_payloadSize + ", " + vsLbuffOffset + ", " +
                        retLen +  ")"));
                }

                // computeTotalSnsLen and computeTotalZsLen stay zero, so this compares the switch
                // total alone against m_payloadSize.
                if (m_payloadSize != computeTotalLen + computeTotalSnsLen +
                            computeTotalZsLen)
                {
                    throw(new Exception ("Incorrect total buffer size (" + 
                        m_payloadSize + ", " + computeTotalLen + ", " + 
                        computeTotalSnsLen + ", " + computeTotalZsLen + ")"));
                }               
            }
            catch (Exception e)
            {
                // Only the inner message is kept, prefixed with this class and method, so nested
                // failures read as a chain such as (SsVsan.m_getDataFromBuff) >>
                // (SsVsanSw.m_getDataFromBuff) >> Incorrect buffer size 40.
                throw( new Exception(errNameStr + e.Message));
            }
            
            return retLen;  
        }

        /// <summary>
        ///  Write VSAN parse object into communications transfer buffer
        /// </summary>
        public int m_setDataIntoBuff(ref byte[] byBuffer,
                        ref int buffOffset, ref int maxLen)
        {
            MethodBase currentMethodName = MethodInfo.GetCurrentMethod();
            String errNameStr = "(SsVsan." + currentMethodName.Name + ") >> ";
            
            int xmitLen = 0;

            try
            {
                // Counts are taken from the lists at write time, so the header reflects the
                // current list contents rather than earlier values.
                m_numSwitches = (uint)m_switches.Count;
                m_snsEntryCnt = (uint)m_snsTable.Count;
                m_zoneSetCnt = (uint)m_zonesets.Count;

                // VSAN header

                xmitLen = SsConst.VSAN_SIZE;

                // Start of this VSAN's header, kept so the payload size can be patched in after
                // the switches have been written.
                int vsanOffset = buffOffset;

                SsConst.m_checkAndResizeXmitBuff(xmitLen,
                            ref byBuffer, ref buffOffset, ref maxLen);

                // write data into the communications transfer buffer
                //
                MemoryStream msWrite = new MemoryStream(byBuffer, buffOffset, maxLen);
                BinaryWriter bwWrite = new BinaryWriter(msWrite);

                // m_payloadSize still holds whatever it had before this call; it is a placeholder
                // that the patch at the end overwrites.
                bwWrite.Write(m_payloadSize);
                bwWrite.Write(m_vsanId);
                bwWrite.Write(m_vlanId);
                bwWrite.Write(m_numSwitches);
                bwWrite.Write(m_snsEntryCnt);
                bwWrite.Write(m_zoneSetCnt);
                bwWrite.Write(m_activeZoneSetId);
                bwWrite.Write(m_engSwCnt);
                bwWrite.Write(m_isDisabled);
                bwWrite.Write(m_vsanIdx);
                bwWrite.Write(m_reserved);
                bwWrite.Write(m_reserved_1);
                bwWrite.Write(m_reserved_2);
                bwWrite.Write(m_reserved_3);
                bwWrite.Write(m_reserved_4);
                bwWrite.Write(m_reserved_5);
                bwWrite.Write(m_reserved_6);
                bwWrite.Write(m_reserved_7);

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

                // now set payload data in vsan buffer
                //
                m_payloadSize = 0;

                if (m_numSwitches > 0) {
                    for (int i = 0; i < m_numSwitches; i++) {
                        SsVsanSw thisVsanSw = (SsVsanSw)m_switches[i];
                        // byBuffer, buffOffset and maxLen are passed by reference, so each switch
                        // writes right after the previous one, and later code sees whatever array
                        // and offset it leaves behind.
                        int vsanSwXmitLen = thisVsanSw.m_setDataIntoBuff(ref byBuffer,
                                                        ref buffOffset, ref maxLen);
                        xmitLen += vsanSwXmitLen;
                        m_payloadSize += (uint)vsanSwXmitLen;
                    }
                }

                // check that the xmitLen calculated in the methods above
                // equals the value set in the binary object payloadSize
                //
                if (xmitLen != (m_payloadSize + SsConst.VSAN_SIZE)) {
                    throw( new Exception ("Incorrect payload length (" +
                        m_payloadSize + ", " + xmitLen + ")"));
                }
                
                // set the vsan payload field
                //
                MemoryStream msWrite2 = new MemoryStream(byBuffer, vsanOffset, 4);
                BinaryWriter bwWrite2 = new BinaryWriter(msWrite2);

                bwWrite2.Write(m_payloadSize);

                bwWrite2.Close();
                msWrite2.Close();
            }
            catch (Exception e)
            {
                throw( new Exception(errNameStr + e.Message));
            }

            // The returned length is header plus payload, which the caller adds to its own payload
            // total.
            return xmitLen;
        }
    }
}
