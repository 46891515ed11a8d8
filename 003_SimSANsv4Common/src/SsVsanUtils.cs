/*
 * Converts a nested VSAN switch-module record tree to and from a little-endian byte buffer. A
 * module holds ports, a port holds LEPs, and a LEP holds fixed-size vport entries. Each level's
 * m_getDataFromBuff reads its own header, checks the declared payload size against the child count
 * and the buffer, copies the payload into a fresh array, and lets one new child object per entry
 * parse its slice; the children must fill the payload exactly. m_setDataIntoBuff walks the same
 * tree through a shared ref buffer, offset and remaining length: each level writes its header with
 * a provisional payload size, lets each child append itself, then overwrites the first header
 * field with the sum of the child lengths. Failures at any level are rethrown with a
 * "(Class.Method) >> " prefix, so the final message shows the whole path down to the level that
 * failed.
 */
using System;
using System.Collections;
using System.IO;
using System.Reflection;

namespace SimSANs_v4_Common
{
    /// <summary>
    /// Yes/no flags are stored in the records as these UInt32 values. The constructors map a
    /// Boolean to 0 or 1, while the readers keep whatever 32-bit value the buffer holds.
    /// </summary>
    public enum E_SS_YES_NO : uint
    {
        ssNo = 0,
        ssYes = 1
    }

    /// <summary>
    /// Fixed header sizes of the VSAN switch module records in this file.
    /// </summary>
    public static class Sc
    {
        /// <summary>
        /// Each alias is the header size for one record level, in the order module, port, LEP,
        /// vport. Readers and writers advance their cursors by these values, so each must match the
        /// bytes its class serializes; for example, the module header's eight UInt32 fields take 32
        /// bytes.
        /// </summary>
        public const int c_SS_VSAN_MOD_SIZE = SsConst.SIZE_HDR_VSAN_SW_MOD;
        public const int c_SS_VSAN_PSTRUCT_SIZE = SsConst.SIZE_HDR_VSAN_SW_MOD_PORT;
        public const int c_SS_VSAN_LEPSTRUCT_SIZE = SsConst.SIZE_HDR_VSAN_SW_MOD_PORT_LEP;
        public const int c_SS_VSAN_VPSTRUCT_SIZE = SsConst.SIZE_PKT_VSAN_SW_MOD_PORT_LEP_NVP;
    }

    /// <summary>
    /// Top-level record: a header of eight UInt32 fields followed by m_payloadSize bytes holding
    /// m_numPorts SsVsanSwModPort records.
    /// </summary>
    public class SsVsanSwMod : SsBaseObject
    {
        /// <summary>
        /// Byte length of all port records after the header, not counting the header itself;
        /// m_setDataIntoBuff recomputes it.
        /// </summary>
        public UInt32 m_payloadSize;
        /// <summary>
        /// On write this is reset from m_ports.Count, so the list is what actually gets serialized.
        /// </summary>
        public UInt32 m_numPorts;
        public UInt32 m_isFcoe;
        public UInt32 m_modIdx;
        public UInt32 m_reserved;
        public UInt32 m_reserved_1;
        public UInt32 m_reserved_2;
        public UInt32 m_reserved_3;
        /// <summary>
        /// Holds SsVsanSwModPort objects and is cast back on write. m_getDataFromBuff appends to it
        /// without clearing, so reading twice into one object accumulates ports.
        /// </summary>
        public ArrayList m_ports = new ArrayList();
        public void m_cleanupArrayLists()
        {
            m_ports.Clear();
        }
        public SsVsanSwMod()
        {
            m_cleanupArrayLists();
        }
        /// <summary>
        /// Sets only the flag and index; the count and payload size stay 0 until ports are added
        /// and the record is written.
        /// </summary>
        public SsVsanSwMod(Boolean isFcoe, UInt32 modIdx)
        {
            m_cleanupArrayLists();
            if (true == isFcoe) { m_isFcoe = (UInt32)E_SS_YES_NO.ssYes; }
            else { m_isFcoe = (UInt32)E_SS_YES_NO.ssNo; }
            m_modIdx = modIdx;
        }
        /// <summary>
        /// Parses one module from the window byBuffer[offset, offset+nBytes) and returns the bytes
        /// consumed, which is the header plus the ports' lengths. nBytes may exceed the record; any
        /// trailing bytes are left for the caller.
        /// </summary>
        public int m_getDataFromBuff(Byte [] byBuffer, int offset, int nBytes)
        {
            MethodBase m = System.Reflection.MethodInfo.GetCurrentMethod();
            string szFunctionName = "(SsVsanSwMod." + m.Name + ") >> ";
            int curLen = 0;
            try
            {
                // Rejects a window too small to hold the header before any field is read.
                if (nBytes < (int)(Sc.c_SS_VSAN_MOD_SIZE))
                {
                    throw new Exception("Incorrect buffer size " + nBytes);
                }
                MemoryStream ms = new MemoryStream(byBuffer, offset, nBytes);
                BinaryReader br = new BinaryReader(ms);
                // BinaryReader reads each field as a little-endian UInt32, in wire order.
                m_payloadSize = br.ReadUInt32();
                m_numPorts = br.ReadUInt32();
                m_isFcoe = br.ReadUInt32();
                m_modIdx = br.ReadUInt32();
                m_reserved = br.ReadUInt32();
                m_reserved_1 = br.ReadUInt32();
                m_reserved_2 = br.ReadUInt32();
                m_reserved_3 = br.ReadUInt32();
                br.Close();
                ms.Close();
                curLen += (int)(Sc.c_SS_VSAN_MOD_SIZE);
                // Each port needs at least its own header. For example, if 3 ports are declared, a
                // payload smaller than three port headers is rejected before any port is parsed.
                if (m_payloadSize < (m_numPorts * (Sc.c_SS_VSAN_PSTRUCT_SIZE)))
                {
                    throw new Exception("Incorrect payload size (" + m_payloadSize + ", " + (m_numPorts) + ")");
                }
                // The declared payload must fit in what remains after the header. This check
                // guarantees that the ReadBytes call below returns the full payload rather than a
                // shorter array.
                if ((nBytes - (int)(Sc.c_SS_VSAN_MOD_SIZE)) < m_payloadSize)
                {
                    throw new Exception("Incorrect buffer payload size (" + nBytes + ", " + m_payloadSize + ")");
                }
                // With no ports, nothing past the header is read, and only the header length is
                // returned.
                if (m_numPorts > 0)
                {
                    int offset2 = offset + (int)(Sc.c_SS_VSAN_MOD_SIZE);
                    int nBytes2 = nBytes - (int)(Sc.c_SS_VSAN_MOD_SIZE);
                    // The payload is copied into its own array, so the ports parse within exactly
                    // m_payloadSize bytes and cannot read into whatever follows this module.
                    MemoryStream ms2 = new MemoryStream(byBuffer, offset2, nBytes2);
                    BinaryReader br2 = new BinaryReader(ms2);
                    Byte[] buff2 = new Byte[m_payloadSize];
                    buff2 = br2.ReadBytes((int)m_payloadSize);
                    br2.Close();
                    ms2.Close();
                    int offset3 = 0;
                    int nBytes3 = buff2.Length;
                    // Each port starts where the previous one ended: offset3 is the cursor into
                    // buff2 and nBytes3 is the bytes left. For example, ports returning 80 and
                    // then 56 leave offset3 at 136.
                    for (int idx = 0; idx < m_numPorts; ++idx)
                    {
                        SsVsanSwModPort port = new SsVsanSwModPort();
                        int curLen3 = port.m_getDataFromBuff(buff2, offset3, nBytes3);
                        offset3 += curLen3;
                        nBytes3 -= curLen3;
                        curLen += curLen3;
                        // A port reporting more bytes than remain is rejected before it is added
                        // to m_ports.
                        if (offset3 > buff2.Length || nBytes3 < 0)
                        {
                            throw new Exception("Incorrect buffer offset (" + idx + ", " + offset3 + ", " + buff2.Length + ", " + nBytes3 + ")");
                        }
                        else
                        {
                            m_ports.Add(port);
                        }
                    }
                    // The ports must fill the payload exactly. For example, a payload of 140 with
                    // ports totalling 136 fails here; curLen must also equal header plus payload.
                    if (offset3 != m_payloadSize || curLen != m_payloadSize + (int)(Sc.c_SS_VSAN_MOD_SIZE))
                    {
                        throw new Exception("Incorrect total buffer size (" + m_payloadSize + ", " + offset3 + ", " + curLen + ")");
                    }
                }
            }
            catch (Exception e)
            {
                // Any failure, including a nested one, is rethrown as a plain Exception whose
                // message gains this method's prefix, for example "(SsVsanSwMod.m_getDataFromBuff)
                // >> (SsVsanSwModPort.m_getDataFromBuff) >> Incorrect buffer size 10". The
                // original exception type is not kept.
                throw new Exception(szFunctionName + e.Message);
            }
            return curLen;
        }
        /// <summary>
        /// Appends this module at buffOffset and returns the bytes written. byBuffer, buffOffset
        /// and maxLen are all passed by ref and advanced in place, so the caller continues from
        /// where the last port ended.
        /// </summary>
        public int m_setDataIntoBuff(ref Byte[] byBuffer, ref int buffOffset, ref int maxLen)
        {
            MethodBase m = System.Reflection.MethodInfo.GetCurrentMethod();
            string szFunctionName = "(SsVsanSwMod." + m.Name + ") >> ";
            int curLen = 0;
            try
            {
                // The count written comes from the list, so any earlier value of m_numPorts is
                // ignored.
                m_numPorts = (UInt32)this.m_ports.Count;
                curLen = (int)(Sc.c_SS_VSAN_MOD_SIZE);
                // Remembers where the header starts, so its payload-size field can be overwritten
                // once the ports' lengths are known.
                int bytePosStart = buffOffset;
                // Called with the header size and the ref buffer, offset and length, any of which
                // it may change. The stream below is built from the values it leaves.
                SsConst.m_checkAndResizeXmitBuff((int)(Sc.c_SS_VSAN_MOD_SIZE), ref byBuffer, ref buffOffset, ref maxLen);
                // A MemoryStream over an existing array cannot grow, so writing more than maxLen
                // bytes through it throws.
                MemoryStream ms = new MemoryStream(byBuffer, buffOffset, maxLen);
                BinaryWriter bw = new BinaryWriter(ms);
                // Provisional value: whatever m_payloadSize held before is written now and
                // overwritten at the end.
                bw.Write(m_payloadSize);
                bw.Write(m_numPorts);
                bw.Write(m_isFcoe);
                bw.Write(m_modIdx);
                bw.Write(m_reserved);
                bw.Write(m_reserved_1);
                bw.Write(m_reserved_2);
                bw.Write(m_reserved_3);
                bw.Close();
                ms.Close();
                buffOffset += (int)(Sc.c_SS_VSAN_MOD_SIZE);
                maxLen -= (int)(Sc.c_SS_VSAN_MOD_SIZE);
                // Checks the cursor after it moves past the header; a negative maxLen means the
                // header did not fit in the remaining space.
                if (buffOffset > byBuffer.Length || maxLen < 0)
                {
                    throw new Exception("Incorrect write buffer size (" + buffOffset + ", " + byBuffer.Length + ", " + maxLen + ", " + (int)(Sc.c_SS_VSAN_MOD_SIZE) + ")");
                }
                // Reset so that the loop can sum the child lengths into it.
                m_payloadSize = 0;
                if (m_numPorts > 0)
                {
                    for (int idx = 0; idx < m_numPorts; ++idx)
                    {
                        SsVsanSwModPort port = (SsVsanSwModPort)this.m_ports[idx];
                        // Each port writes itself, including its LEPs, at the shared cursor and
                        // advances it. The length it returns is added both to the total and to the
                        // payload size.
                        int curLen2 = port.m_setDataIntoBuff(ref byBuffer, ref buffOffset, ref maxLen);
                        curLen += curLen2;
                        m_payloadSize += (UInt32)curLen2;
                    }
                }
                // Self-check that the total equals the header size plus the summed payload.
                if (curLen != (int)m_payloadSize + (int)(Sc.c_SS_VSAN_MOD_SIZE))
                {
                    throw new Exception("Incorrect payload length (" + m_payloadSize + ", " + curLen + ")");
                }
                // Write buffer length back.
                MemoryStream ms2 = new MemoryStream(byBuffer, bytePosStart, 4);
                // This 4-byte stream at bytePosStart overwrites only the first header field.
                // byBuffer is read again here because the ports received it by ref and may have
                // replaced it.
                BinaryWriter bw2 = new BinaryWriter(ms2);
                bw2.Write(m_payloadSize);
                bw2.Close();
                ms2.Close();
            }
            catch (Exception e)
            {
                throw new Exception(szFunctionName + e.Message);
            }
            return curLen;
        }
    }
    /// <summary>
    /// Port record: a header of eight UInt32 fields and two 8-byte addresses, followed by
    /// m_payloadSize bytes of SsVsanSwModPortLep records.
    /// </summary>
    public class SsVsanSwModPort : SsBaseObject
    {
        public UInt32 m_payloadSize;
        public UInt32 m_portIdx;
        public UInt32 m_numLeps;
        public UInt32 m_confChanged;
        public UInt32 m_reserved;
        public UInt32 m_reserved_1;
        public UInt32 m_reserved_2;
        public UInt32 m_reserved_3; 
        /// <summary>
        /// Raw 8-byte forms that are read from and written to the buffer.
        /// </summary>
        public Byte[] m_fxWwn = new Byte[8];
        public Byte[] m_fxMac = new Byte[8];
        /// <summary>
        /// Text forms, filled from the byte arrays via SsConst after a read, or by the second
        /// constructor. m_setDataIntoBuff writes only the byte arrays.
        /// </summary>
        public string m_szFxWwn = "";
        public string m_szFxMac = "";
        public void m_cleanupArrayLists()
        {
            m_leps.Clear();
        }
        /// <summary>
        /// Holds SsVsanSwModPortLep objects; reads append to it without clearing.
        /// </summary>
        public ArrayList m_leps = new ArrayList();
        public SsVsanSwModPort()
        {
            m_cleanupArrayLists();
        }
        /// <summary>
        /// Stores only the address strings; the byte arrays are left as allocated.
        /// </summary>
        public SsVsanSwModPort(string fxWwn, string fxMac)
        {
            m_cleanupArrayLists();
            m_szFxWwn = fxWwn;
            m_szFxMac = fxMac;
        }
        /// <summary>
        /// Parses one port and its LEPs the same way the module parses its ports, returning the
        /// header length plus the LEP lengths.
        /// </summary>
        public int m_getDataFromBuff(Byte[] byBuffer, int offset, int nBytes)
        {
            MethodBase m = System.Reflection.MethodInfo.GetCurrentMethod();
            string szFunctionName = "(SsVsanSwModPort." + m.Name + ") >> ";
            int curLen = 0;
            try
            {
                if (nBytes < (int)(Sc.c_SS_VSAN_PSTRUCT_SIZE))
                {
                    throw new Exception("Incorrect buffer size " + nBytes);
                }
                MemoryStream ms = new MemoryStream(byBuffer, offset, nBytes);
                BinaryReader br = new BinaryReader(ms);
                m_payloadSize = br.ReadUInt32();
                m_portIdx = br.ReadUInt32();
                m_numLeps = br.ReadUInt32();
                m_confChanged = br.ReadUInt32();
                m_reserved = br.ReadUInt32();
                m_reserved_1 = br.ReadUInt32();
                m_reserved_2 = br.ReadUInt32();
                m_reserved_3 = br.ReadUInt32();
                // The two 8-byte addresses follow the eight UInt32 fields, so the fields read
                // total 48 bytes.
                m_fxWwn = br.ReadBytes(8);
                m_fxMac = br.ReadBytes(8);
                br.Close();
                ms.Close();
                m_szFxWwn = SsConst.ssWwnToString(m_fxWwn);
                m_szFxMac = SsConst.ssMacToString(m_fxMac);
                curLen += (int)(Sc.c_SS_VSAN_PSTRUCT_SIZE);
                // Each LEP needs at least its own header inside the payload.
                if (m_payloadSize < (m_numLeps * (Sc.c_SS_VSAN_LEPSTRUCT_SIZE)))
                {
                    throw new Exception("Incorrect payload size (" + m_payloadSize + ", " + (m_numLeps) + ")");
                }
                // The payload must fit after the header, so the ReadBytes below receives all
                // m_payloadSize bytes.
                if ((nBytes - (int)(Sc.c_SS_VSAN_PSTRUCT_SIZE)) < m_payloadSize)
                {
                    throw new Exception("Incorrect buffer payload size (" + nBytes + ", " + m_payloadSize + ")");
                }
                if (m_numLeps > 0)
                {
                    int offset2 = offset + (int)(Sc.c_SS_VSAN_PSTRUCT_SIZE);
                    int nBytes2 = nBytes - (int)(Sc.c_SS_VSAN_PSTRUCT_SIZE);
                    // Copies only this port's payload, so its LEPs cannot read past it.
                    MemoryStream ms2 = new MemoryStream(byBuffer, offset2, nBytes2);
                    BinaryReader br2 = new BinaryReader(ms2);
                    Byte[] buff2 = new Byte[m_payloadSize];
                    buff2 = br2.ReadBytes((int)m_payloadSize);
                    br2.Close();
                    ms2.Close();
                    int offset3 = 0;
                    int nBytes3 = buff2.Length;
                    // offset3 walks through buff2, and each LEP begins where the previous one's
                    // returned length ended.
                    for (int idx = 0; idx < m_numLeps; ++idx)
                    {
                        SsVsanSwModPortLep lep = new SsVsanSwModPortLep();
                        int curLen3 = lep.m_getDataFromBuff(buff2, offset3, nBytes3);
                        offset3 += curLen3;
                        nBytes3 -= curLen3;
                        curLen += curLen3;
                        if (offset3 > buff2.Length || nBytes3 < 0)
                        {
                            throw new Exception("Incorrect buffer offset (" + idx + ", " + offset3 + ", " + buff2.Length + ", " + nBytes3 + ")");
                        }
                        else
                        {
                            m_leps.Add(lep);
                        }
                    }
                    // The LEPs must consume the payload exactly, with no bytes left over.
                    if (offset3 != m_payloadSize || curLen != m_payloadSize + (int)(Sc.c_SS_VSAN_PSTRUCT_SIZE))
                    {
                        throw new Exception("Incorrect total buffer size (" + m_payloadSize + ", " + offset3 + ", " + curLen + ")");
                    }
                }
            }
            catch (Exception e)
            {
                throw new Exception(szFunctionName + e.Message);
            }
            return curLen;
        }
        /// <summary>
        /// Appends this port and its LEPs at the shared ref cursor and returns the total bytes
        /// written.
        /// </summary>
        public int m_setDataIntoBuff(ref Byte[] byBuffer, ref int buffOffset, ref int maxLen)
        {
            MethodBase m = System.Reflection.MethodInfo.GetCurrentMethod();
            string szFunctionName = "(SsVsanSwModPort." + m.Name + ") >> ";
            int curLen = 0;
            try
            {
                // The LEP count comes from the list, not from any earlier field value.
                m_numLeps = (UInt32)this.m_leps.Count;
                curLen = (int)(Sc.c_SS_VSAN_PSTRUCT_SIZE);
                // Marks the header start for the payload-size write-back below.
                int bytePosStart = buffOffset;
                SsConst.m_checkAndResizeXmitBuff((int)(Sc.c_SS_VSAN_PSTRUCT_SIZE), ref byBuffer, ref buffOffset, ref maxLen);
                MemoryStream ms = new MemoryStream(byBuffer, buffOffset, maxLen);
                BinaryWriter bw = new BinaryWriter(ms);
                // Provisional payload size, overwritten once the LEPs are written.
                bw.Write(m_payloadSize);
                bw.Write(m_portIdx);
                bw.Write(m_numLeps);
                bw.Write(m_confChanged);
                bw.Write(m_reserved);
                bw.Write(m_reserved_1);
                bw.Write(m_reserved_2);
                bw.Write(m_reserved_3);
                // Exactly 8 bytes of each array are written; an array shorter than 8 makes
                // BinaryWriter throw.
                bw.Write(m_fxWwn, 0, 8);
                bw.Write(m_fxMac, 0, 8);
                bw.Close();
                ms.Close();
                buffOffset += (int)(Sc.c_SS_VSAN_PSTRUCT_SIZE);
                maxLen -= (int)(Sc.c_SS_VSAN_PSTRUCT_SIZE);
                if (buffOffset > byBuffer.Length || maxLen < 0)
                {
                    throw new Exception("Incorrect write buffer size (" + buffOffset + ", " + byBuffer.Length + ", " + maxLen + ", " + (int)(Sc.c_SS_VSAN_PSTRUCT_SIZE) + ")");
                }
                // Cleared so that it becomes the sum of the LEP lengths returned below.
                m_payloadSize = 0;
                if (m_numLeps > 0)
                {
                    for (int idx = 0; idx < m_numLeps; ++idx)
                    {
                        SsVsanSwModPortLep lep = (SsVsanSwModPortLep)this.m_leps[idx];
                        // Each LEP advances buffOffset and maxLen itself, including the space
                        // taken by its vport entries.
                        int curLen2 = lep.m_setDataIntoBuff(ref byBuffer, ref buffOffset, ref maxLen);
                        curLen += curLen2;
                        m_payloadSize += (UInt32)curLen2;
                    }
                }
                if (curLen != (int)m_payloadSize + (int)(Sc.c_SS_VSAN_PSTRUCT_SIZE))
                {
                    throw new Exception("Incorrect payload length (" + m_payloadSize + ", " + curLen + ")");
                }
                // Write buffer length back.
                MemoryStream ms2 = new MemoryStream(byBuffer, bytePosStart, 4);
                // Overwrites the provisional first header field with the real payload size, in
                // whatever array byBuffer now refers to.
                BinaryWriter bw2 = new BinaryWriter(ms2);
                bw2.Write(m_payloadSize);
                bw2.Close();
                ms2.Close();
            }
            catch (Exception e)
            {
                throw new Exception(szFunctionName + e.Message);
            }
            return curLen;
        }
    }
    /// <summary>
    /// LEP record: six UInt32 fields and three 8-byte addresses, followed by m_numVports fixed-size
    /// SsVsanSwModPortLepNvp entries. Unlike the levels above, its payload size is fully determined
    /// by the count.
    /// </summary>
    public class SsVsanSwModPortLep : SsBaseObject
    {
        public UInt32 m_payloadSize;
        public UInt32 m_isActive;
        public UInt32 m_numVports;
        public UInt32 m_reserved;
        public UInt32 m_reserved_1;
        public UInt32 m_reserved_2;
        public Byte[] m_fxWwn = new Byte[8];
        public Byte[] m_fxMac = new Byte[8];
        public Byte[] m_nxMac = new Byte[8];
        /// <summary>
        /// Text forms of the three addresses, set after a read or by the second constructor; they
        /// are not written to the buffer.
        /// </summary>
        public string m_szFxWwn = "";
        public string m_szFxMac = "";
        public string m_szNxMac = "";
        public void m_cleanupArrayLists()
        {
            m_vports.Clear();
        }
        /// <summary>
        /// Holds SsVsanSwModPortLepNvp objects; reads append to it without clearing.
        /// </summary>
        public ArrayList m_vports = new ArrayList();
        public SsVsanSwModPortLep()
        {
            m_cleanupArrayLists();
        }
        public SsVsanSwModPortLep(string fxWwn, string fxMac, string nxMac, Boolean isActive)
        {
            m_cleanupArrayLists();
            if (true == isActive) { m_isActive = (UInt32)E_SS_YES_NO.ssYes; }
            else { m_isActive = (UInt32)E_SS_YES_NO.ssNo; }
            m_szFxWwn = fxWwn;
            m_szFxMac = fxMac;
            m_szNxMac = nxMac;
        }
        /// <summary>
        /// Parses one LEP and its vport entries, returning the header length plus the entries'
        /// lengths.
        /// </summary>
        public int m_getDataFromBuff(Byte[] byBuffer, int offset, int nBytes)
        {
            MethodBase m = System.Reflection.MethodInfo.GetCurrentMethod();
            string szFunctionName = "(SsVsanSwModPortLep." + m.Name + ") >> ";
            int curLen = 0;
            try
            {
                if (nBytes < (int)(Sc.c_SS_VSAN_LEPSTRUCT_SIZE))
                {
                    throw new Exception("Incorrect buffer size " + nBytes);
                }
                MemoryStream ms = new MemoryStream(byBuffer, offset, nBytes);
                BinaryReader br = new BinaryReader(ms);
                m_payloadSize = br.ReadUInt32();
                m_isActive = br.ReadUInt32();
                m_numVports = br.ReadUInt32();
                m_reserved = br.ReadUInt32();
                m_reserved_1 = br.ReadUInt32();
                m_reserved_2 = br.ReadUInt32();
                m_fxWwn = br.ReadBytes(8);
                m_fxMac = br.ReadBytes(8);
                m_nxMac = br.ReadBytes(8);
                br.Close();
                ms.Close();
                m_szFxWwn = SsConst.ssWwnToString(m_fxWwn);
                m_szFxMac = SsConst.ssMacToString(m_fxMac);
                m_szNxMac = SsConst.ssMacToString(m_nxMac);
                curLen += (int)(Sc.c_SS_VSAN_LEPSTRUCT_SIZE);     // Always read 48 bytes.
                // The expected payload is count times the fixed entry size; for example, 3 vports
                // require exactly three entry sizes.
                UInt32 vportsSize = m_numVports * (Sc.c_SS_VSAN_VPSTRUCT_SIZE); 
                // Requires exact equality, where the port and module levels accept any payload at
                // least as large as the minimum.
                if (m_payloadSize != vportsSize)
                {
                    throw new Exception("Incorrect payload size (" + vportsSize + ", " + m_payloadSize + ")");
                }
                // The payload must fit in the remaining window so the copy below is complete.
                if ((nBytes - (int)(Sc.c_SS_VSAN_LEPSTRUCT_SIZE)) < m_payloadSize)
                {
                    throw new Exception("Incorrect buffer payload size (" + nBytes + ", " + m_payloadSize + ")");
                }
                if (m_numVports > 0)
                {
                    int offset2 = offset + (int)(Sc.c_SS_VSAN_LEPSTRUCT_SIZE);
                    int nBytes2 = nBytes - (int)(Sc.c_SS_VSAN_LEPSTRUCT_SIZE);
                    // Copies exactly vportsSize bytes, which the check above made equal to
                    // m_payloadSize.
                    MemoryStream ms2 = new MemoryStream(byBuffer, offset2, nBytes2);
                    BinaryReader br2 = new BinaryReader(ms2);
                    Byte[] buff2 = new Byte[vportsSize];
                    buff2 = br2.ReadBytes((int)vportsSize);
                    br2.Close();
                    ms2.Close();
                    int offset3 = 0;
                    int nBytes3 = buff2.Length;
                    for (int idx = 0; idx < m_numVports; ++idx)
                    {
                        SsVsanSwModPortLepNvp vport = new SsVsanSwModPortLepNvp();
                        // Each entry reports the fixed entry size, so offset3 advances in equal
                        // steps.
                        int curLen3 = vport.m_getDataFromBuff(buff2, offset3, nBytes3);
                        offset3 += curLen3;
                        nBytes3 -= curLen3;
                        curLen += curLen3;
                        if (offset3 > buff2.Length || nBytes3 < 0)
                        {
                            throw new Exception("Incorrect buffer offset (" + idx + ", " + offset3 + ", " + buff2.Length + ", " + nBytes3 + ")");
                        }
                        else
                        {
                            m_vports.Add(vport);
                        }
                    }
                    // The entries must account for the whole payload, and the total must equal
                    // header plus payload.
                    if (offset3 != m_payloadSize || curLen != (m_payloadSize + (int)(Sc.c_SS_VSAN_LEPSTRUCT_SIZE)))
                    {
                        throw new Exception("Incorrect total buffer size (" + m_payloadSize + ", " + offset3 + ", " + curLen + ")");
                    }
                }
            }
            catch (Exception e)
            {
                throw new Exception(szFunctionName + e.Message);
            }
            return curLen;
        }
        /// <summary>
        /// Appends this LEP and its vport entries at the shared ref cursor and returns the bytes
        /// written.
        /// </summary>
        public int m_setDataIntoBuff(ref Byte[] byBuffer, ref int buffOffset, ref int maxLen)
        {
            MethodBase m = System.Reflection.MethodInfo.GetCurrentMethod();
            string szFunctionName = "(SsVsanSwModPortLep." + m.Name + ") >> ";
            int curLen = 0;
            try
            {
                m_numVports = (UInt32)this.m_vports.Count;
                // Here the provisional size is computed from the count, so the header is already
                // correct before the write-back; the loop then recomputes it from the entries'
                // returned lengths.
                m_payloadSize = m_numVports * (Sc.c_SS_VSAN_VPSTRUCT_SIZE); 
                curLen = (int)(Sc.c_SS_VSAN_LEPSTRUCT_SIZE);
                int bytePosStart = buffOffset;
                SsConst.m_checkAndResizeXmitBuff((int)(Sc.c_SS_VSAN_LEPSTRUCT_SIZE), ref byBuffer, ref buffOffset, ref maxLen);
                MemoryStream ms = new MemoryStream(byBuffer, buffOffset, maxLen);
                BinaryWriter bw = new BinaryWriter(ms);
                bw.Write(m_payloadSize);
                bw.Write(m_isActive);
                bw.Write(m_numVports);
                bw.Write(m_reserved);
                bw.Write(m_reserved_1);
                bw.Write(m_reserved_2);
                // Three 8-byte arrays follow the six UInt32 fields, in the same order the reader
                // expects.
                bw.Write(m_fxWwn, 0, 8);
                bw.Write(m_fxMac, 0, 8);
                bw.Write(m_nxMac, 0, 8);
                bw.Close();
                ms.Close();
                buffOffset += (int)(Sc.c_SS_VSAN_LEPSTRUCT_SIZE);
                maxLen -= (int)(Sc.c_SS_VSAN_LEPSTRUCT_SIZE);
                if (buffOffset > byBuffer.Length || maxLen < 0)
                {
                    throw new Exception("Incorrect write buffer size (" + buffOffset + ", " + byBuffer.Length + ", " + maxLen + ", " + (int)(Sc.c_SS_VSAN_LEPSTRUCT_SIZE) + ")");
                }
                // Reset so that the returned entry lengths can be summed into it.
                m_payloadSize = 0;
                if (m_numVports > 0)
                {
                    for (int idx = 0; idx < m_numVports; ++idx)
                    {
                        SsVsanSwModPortLepNvp lep = (SsVsanSwModPortLepNvp)this.m_vports[idx];
                        int curLen2 = lep.m_setDataIntoBuff(ref byBuffer, ref buffOffset, ref maxLen);
                        curLen += curLen2;
                        m_payloadSize += (UInt32)curLen2;
                    }
                }
                // Since each entry returns the fixed size, the sum must equal the count times that
                // size.
                if (curLen != (int)m_payloadSize + (int)(Sc.c_SS_VSAN_LEPSTRUCT_SIZE))
                {
                    throw new Exception("Incorrect payload length (" + m_payloadSize + ", " + curLen + ", " + m_numVports + ")");
                }
                // Write buffer length back.
                MemoryStream ms2 = new MemoryStream(byBuffer, bytePosStart, 4);
                // Overwrites the header's first field with the summed size, at the start recorded
                // before the header was written.
                BinaryWriter bw2 = new BinaryWriter(ms2);
                bw2.Write(m_payloadSize);
                bw2.Close();
                ms2.Close();
            }
            catch (Exception e)
            {
                throw new Exception(szFunctionName + e.Message);
            }
            return curLen;
        }
    }
    /// <summary>
    /// Vport entry: a fixed-size record of six UInt32 fields and two 8-byte names, with no payload
    /// size and no children.
    /// </summary>
    public class SsVsanSwModPortLepNvp : SsBaseObject
    {
        public UInt32 m_isOnline;
        public UInt32 m_portId;
        public UInt32 m_reserved;
        public UInt32 m_reserved_1;
        public UInt32 m_reserved_2;
        public UInt32 m_reserved_3;
        public Byte[] m_wwpn = new Byte[8];
        public Byte[] m_wwnn = new Byte[8];
        public string m_szWwpn = "";
        public string m_szWwnn = "";
        public SsVsanSwModPortLepNvp()
        {
        }
        /// <summary>
        /// Maps the Boolean to the 0/1 flag and stores the names only as strings; m_wwpn and m_wwnn
        /// are left as allocated.
        /// </summary>
        public SsVsanSwModPortLepNvp(Boolean isOnline, UInt32 portId, string wwpn, string wwnn)
        {
            if (true == isOnline) { m_isOnline = (UInt32)E_SS_YES_NO.ssYes; }
            else { m_isOnline = (UInt32)E_SS_YES_NO.ssNo; }
            m_portId = portId;
            m_szWwpn = wwpn;
            m_szWwnn = wwnn;
        }
        /// <summary>
        /// Reads one entry and returns the fixed entry size on every successful path. The LEP
        /// reader relies on this to step through its payload.
        /// </summary>
        public int m_getDataFromBuff(Byte[] byBuffer, int offset, int nBytes)
        {
            MethodBase m = System.Reflection.MethodInfo.GetCurrentMethod();
            string szFunctionName = "(SsVsanSwModPortLepNvp." + m.Name + ") >> ";
            int curLen = 0;
            try
            {
                // The window must hold at least one full entry.
                if (nBytes < (int)(Sc.c_SS_VSAN_VPSTRUCT_SIZE))
                {
                    throw new Exception("Incorrect buffer size " + nBytes);
                }
                MemoryStream ms = new MemoryStream(byBuffer, offset, nBytes);
                BinaryReader br = new BinaryReader(ms);
                m_isOnline = br.ReadUInt32();
                m_portId = br.ReadUInt32();
                m_reserved = br.ReadUInt32();
                m_reserved_1 = br.ReadUInt32();
                m_reserved_2 = br.ReadUInt32();
                m_reserved_3 = br.ReadUInt32();
                m_wwpn = br.ReadBytes(8);
                m_wwnn = br.ReadBytes(8);
                br.Close();
                ms.Close();
                // Both names are converted with the WWN formatter, not the MAC formatter.
                m_szWwpn = SsConst.ssWwnToString(m_wwpn);
                m_szWwnn = SsConst.ssWwnToString(m_wwnn);
                curLen = (int)(Sc.c_SS_VSAN_VPSTRUCT_SIZE);     // Always read 40 bytes.
            }
            catch (Exception e)
            {
                throw new Exception(szFunctionName + e.Message);
            }
            return curLen;
        }
        /// <summary>
        /// Writes one entry at the shared cursor. There is no write-back step because the entry has
        /// no payload-size field.
        /// </summary>
        public int m_setDataIntoBuff(ref Byte[] byBuffer, ref int buffOffset, ref int maxLen)
        {
            MethodBase m = System.Reflection.MethodInfo.GetCurrentMethod();
            string szFunctionName = "(SsVsanSwModPortLepNvp." + m.Name + ") >> ";
            int curLen = 0;
            try
            {
                curLen = (int)(Sc.c_SS_VSAN_VPSTRUCT_SIZE);
                // Called with the entry size before the stream is created, with the same ref
                // contract as in the parent writers.
                SsConst.m_checkAndResizeXmitBuff((int)(Sc.c_SS_VSAN_VPSTRUCT_SIZE), ref byBuffer, ref buffOffset, ref maxLen);
                MemoryStream ms = new MemoryStream(byBuffer, buffOffset, maxLen);
                BinaryWriter bw = new BinaryWriter(ms);
                bw.Write(m_isOnline);
                bw.Write(m_portId);
                bw.Write(m_reserved);
                bw.Write(m_reserved_1);
                bw.Write(m_reserved_2);
                bw.Write(m_reserved_3);
                bw.Write(m_wwpn, 0, 8);
                bw.Write(m_wwnn, 0, 8);
                bw.Close();
                ms.Close();
                buffOffset += (int)(Sc.c_SS_VSAN_VPSTRUCT_SIZE);
                maxLen -= (int)(Sc.c_SS_VSAN_VPSTRUCT_SIZE);
                // A negative maxLen after advancing means the entry did not fit in the remaining
                // space.
                if (buffOffset > byBuffer.Length || maxLen < 0)
                {
                    throw new Exception("Incorrect SsVsanSwModPortLepNvp write buffer size (" + buffOffset + ", " + byBuffer.Length + ", " + maxLen + ", " + (int)(Sc.c_SS_VSAN_VPSTRUCT_SIZE) + ")");
                }
            }
            catch (Exception e)
            {
                // Adds this method's prefix to the message before the parent adds its own.
                throw new Exception(szFunctionName + e.Message);
            }
            return curLen;
        }
    }    
}
