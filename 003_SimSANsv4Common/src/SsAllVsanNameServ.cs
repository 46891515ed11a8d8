/*
 * Converts nested records between object fields and flat little-endian byte layouts, using
 * BinaryReader and BinaryWriter over slices of a shared byte array. SsAllVsanNameServ is a 16-byte
 * header followed by SsOneVsanSns records; each SsOneVsanSns is a 32-byte header followed by fixed
 * 160-byte SsOneSnsEntry records. SsLoadSaveEngineInfoHeader is a 96-byte header followed by
 * sections that SsVsanDatabase, SsSanFabric and SsAllSanNodes parse and write. Each
 * m_getDataFromBuff parses from an offset and returns the bytes consumed; each m_setDataIntoBuff
 * writes at buffOffset, advances buffOffset and maxLen through ref, and returns the bytes written.
 * Types with a variable payload finish their header only after their children are written, and
 * every failure is rethrown with a class and method prefix so nested errors read as a chain.
 */
using SimSANs_v4_Common;
using System;
using System.Collections;
using System.IO;
using System.Reflection;


namespace SimSANs_v4_Common
{
    /// <summary>
    /// Holds a list of SsOneVsanSns records in m_vsans, an untyped ArrayList; both serialization
    /// methods create or cast its items as SsOneVsanSns, so any other item type makes
    /// m_setDataIntoBuff fail on the cast.
    /// </summary>
    public class SsAllVsanNameServ : SsBaseObject
    {
        /// <summary>
        /// Byte length of everything after the 16-byte header; on read it comes from the buffer and
        /// is checked, on write it is rebuilt from the records and written back into the header.
        /// </summary>
        public uint m_payloadSize = (uint)0;
        /// <summary>
        /// On write this is overwritten from m_vsans.Count, so setting it by hand does not change
        /// the output; on read it sets how many records are parsed.
        /// </summary>
        public uint m_numVsans = (uint)0;
        public uint m_reserved = (uint)0;
        public uint m_reserved_1 = (uint)0;
        //
        public ArrayList m_vsans = new ArrayList();

        #region constructor/destructor methods

        /// <summary>
        /// Parsing appends to m_vsans rather than replacing it, so a reused instance keeps earlier
        /// records unless this is called first.
        /// </summary>
        public void m_cleanupArrayLists()
        {
            m_vsans.Clear();
        }

        public SsAllVsanNameServ()
        {
            m_cleanupArrayLists();
        }

        #endregion

        #region GetData/SetData methods
        /*--------------------------------------------------------------------------------
        * AllVsanNameServ
        *    Header : 16 
        *    ArrayList (Vsans)x n
        *--------------------------------------------------------------------------------
        */
        //---------------------------------------------------------------
        public int m_getDataFromBuff(byte[] byBuffer, int offset, int nBytes)
        {
            // Parses the header and m_numVsans records starting at offset within nBytes, and
            // returns the bytes consumed, which must equal 16 plus m_payloadSize. Example: two
            // records, each a 32-byte header plus one 160-byte entry, take 192 bytes each, so
            // m_payloadSize must be 384 and the return is 400.
            MethodBase mb = MethodBase.GetCurrentMethod();
            // Prefix for rethrown messages, so a nested failure reads like
            // '(SsAllVsanNameServ.m_getDataFromBuff) >> (SsOneVsanSns.m_getDataFromBuff) >>
            // Incorrect buffer size 20'.
            String szMsg0 = "(SsAllVsanNameServ." + mb.Name + ") >> ";

            int nBytesRead = 0;
            int bytesReadCount = 0;

            try
            {
                // The four uint32 header fields need 16 bytes; a shorter slice fails before any
                // field changes.
                if (nBytes < 16)
                {
                    throw new System.Exception("Incorrect buffer size " + nBytes);
                }

                // The MemoryStream constructor throws if offset plus nBytes runs past the end of
                // byBuffer; that error is rewrapped by the catch below.
                MemoryStream memStrm = new MemoryStream(byBuffer, offset, nBytes);
                BinaryReader brdr = new BinaryReader(memStrm);

                // BinaryReader reads little-endian, so the header is four consecutive
                // little-endian uint32 values.
                m_payloadSize = brdr.ReadUInt32();
                m_numVsans = brdr.ReadUInt32();
                m_reserved = brdr.ReadUInt32();
                m_reserved_1 = brdr.ReadUInt32();

                brdr.Close();
                memStrm.Close();

                // Counts the header; the declared payload must then fit in the remaining nBytes -
                // 16 bytes, and the int and uint operands of that check are compared as long
                // values.
                nBytesRead = nBytesRead + 16;

                //
                // read data items
                //
                if (nBytes - 16 < m_payloadSize)
                {
                    throw new System.Exception("Incorrect buffer payload size (" + nBytes + ", " + m_payloadSize + ")");
                }

                // currentOffset and bytesRemain follow the position in byBuffer alongside
                // buffOffet in the copy below; currentOffset also appears in the final error
                // message.
                int currentOffset = offset + 16;
                int bytesRemain = nBytes - 16;

                // With no records nothing more is read, so m_payloadSize must then be 0 for the
                // final length check to pass.
                if (m_numVsans > 0)
                {
                    // Copies every byte after the header, not only m_payloadSize bytes, so the
                    // records are parsed at offsets relative to this copy, starting at 0.
                    memStrm = new MemoryStream(byBuffer, currentOffset, bytesRemain);
                    brdr = new BinaryReader(memStrm);
                    byte[] bData = new byte[bytesRemain];
                    bData = brdr.ReadBytes(bytesRemain);
                    brdr.Close();
                    memStrm.Close();

                    int buffOffet = 0;
                    int buffBytesReamin = bData.Length;

                    // Each record reports how many bytes it consumed, which depends on its own
                    // entry count, so the next record starts directly after it.
                    for (uint z = 0; z < m_numVsans; z++)
                    {
                        SsOneVsanSns entry = new SsOneVsanSns();
                        bytesReadCount = entry.m_getDataFromBuff(bData, buffOffet, buffBytesReamin);

                        buffOffet = buffOffet + bytesReadCount;
                        buffBytesReamin = buffBytesReamin - bytesReadCount;

                        nBytesRead = nBytesRead + bytesReadCount;
                        currentOffset = currentOffset + bytesReadCount;
                        bytesRemain = bytesRemain - bytesReadCount;

                        // Stops if a record reports more bytes than were left in the copy.
                        if (buffOffet > bData.Length || buffBytesReamin < 0)
                        {
                            throw new System.Exception("Incorrect buffer offset (" + z + ", " + buffOffet + ", " + bData.Length + ", " + buffBytesReamin + ")");
                        }
                        // A record is added only after its bytes are counted; one that throws is
                        // not added, but records added earlier stay in m_vsans.
                        m_vsans.Add(entry);
                    }
                }

                // The records must fill the declared payload exactly; unparsed bytes inside the
                // payload and records running past it both fail here.
                if (nBytesRead != (int)(m_payloadSize + 16))
                {
                    throw new System.Exception("Incorrect total buffer size (" + m_payloadSize + ", " + currentOffset + ", " + nBytesRead + ")");
                }
            }
            catch (System.Exception e)
            {
                // Only the message text is carried into the new exception, with this method's
                // prefix in front.
                throw new System.Exception(szMsg0 + e.Message);
            }

            return nBytesRead;

        }

        //----------------------------------------------------------------
        public int m_setDataIntoBuff(ref byte[] byBuffer, ref int buffOffset, ref int maxLen)
        {
            // Writes the header and every record in m_vsans at buffOffset, moves buffOffset and
            // maxLen past them, and returns the bytes written; the ref parameters let
            // SsConst.m_checkAndResizeXmitBuff change byBuffer, buffOffset and maxLen.
            MethodBase mb = MethodBase.GetCurrentMethod();
            String szMsg0 = "(SsAllVsanNameServ." + mb.Name + ") >> ";

            int bytesWritten = 0;
            int bytesWrittenCount = 0;

            try
            {
                // The count is taken from the list, which keeps the header and the records that
                // follow it in step.
                m_numVsans = (uint)m_vsans.Count;

                bytesWritten = 16;

                // Kept so the final payload size can be written back into this header after the
                // records are out.
                int originalBuffOffset = buffOffset;

                SsConst.m_checkAndResizeXmitBuff(bytesWritten, ref byBuffer, ref buffOffset, ref maxLen);

                // The stream spans maxLen bytes from buffOffset and throws if that span goes past
                // the end of byBuffer, so maxLen must not exceed the space left in the array.
                MemoryStream memStrm = new MemoryStream(byBuffer, buffOffset, maxLen);
                BinaryWriter bwtr = new BinaryWriter(memStrm);

                // m_payloadSize holds whatever value the field had before the call; it is a
                // placeholder that is overwritten once the records are written.
                bwtr.Write(m_payloadSize);
                bwtr.Write(m_numVsans);
                bwtr.Write(m_reserved);
                bwtr.Write(m_reserved_1);

                bwtr.Close();
                memStrm.Close();

                // Moves the caller's cursor so the records are written right after this header.
                buffOffset = buffOffset + bytesWritten;
                maxLen = maxLen - bytesWritten;

                if (buffOffset > byBuffer.Length || maxLen < 0)
                {
                    throw new System.Exception("Incorrect write buffer size (" + buffOffset + ", "
                        + byBuffer.Length + ", " + maxLen + ", " + bytesWritten + ")");
                }

                // Cleared so the loop can add up the byte counts of the records.
                m_payloadSize = (uint)0;

                if (m_numVsans > 0)
                {
                    for (uint n = 0; n < m_numVsans; n++)
                    {
                        SsOneVsanSns tVsan = (SsOneVsanSns)m_vsans[(int)n];

                        // Each record writes at the shared cursor and moves buffOffset and maxLen
                        // itself; bytesWrittenCount is the number of bytes it used.
                        bytesWrittenCount = tVsan.m_setDataIntoBuff(ref byBuffer, ref buffOffset, ref maxLen);

                        bytesWritten = bytesWritten + bytesWrittenCount;
                        m_payloadSize = m_payloadSize + (uint)bytesWrittenCount;
                    }
                }

                // bytesWritten and m_payloadSize receive the same counts, so they should differ by
                // exactly the 16 header bytes.
                if (bytesWritten != (int)(m_payloadSize + 16))
                {
                    throw new System.Exception("Incorrect payload length (" + m_payloadSize + ", " + bytesWritten + ")");
                }

                //Update PayloadSize
                memStrm = new MemoryStream(byBuffer, originalBuffOffset, 4);
                bwtr = new BinaryWriter(memStrm);

                // Writes the final payload size over the placeholder in the first four bytes of
                // this header, at the offset captured on entry; the other three header fields were
                // already final.
                bwtr.Write(m_payloadSize);

                bwtr.Close();
                memStrm.Close();
            }
            catch (System.Exception e)
            {
                throw new System.Exception(szMsg0 + e.Message);
            }

            // Returns 16 plus the payload; one record with three entries gives 16 + 32 + 480 =
            // 528.
            return bytesWritten;
        }


        #endregion
    }


    /*--------------------------------------------------------------------------------
    * SsOneVsanSns
    *    Header : 32 bytes
    *    ArrayList (SsOneSnsEntry)x n
    *--------------------------------------------------------------------------------
    */
    public class SsOneVsanSns : SsBaseObject
    {
        /// <summary>
        /// Bytes after this record's 32-byte header; when parsing succeeds it equals 160 times the
        /// number of entries.
        /// </summary>
        public uint m_payloadSize = (uint)0;
        public uint m_vsanId = (uint)0;             // 4 bytes
        public uint m_vlanId = (uint)0;             // 4 bytes
        /// <summary>
        /// Overwritten from m_sns.Count on write; on read it sets how many 160-byte entries follow
        /// the header.
        /// </summary>
        public uint m_numSnsEntries = (uint)0;      // 4 bytes
        public uint m_reserved = (uint)0;
        public uint m_reserved_1 = (uint)0;
        public uint m_reserved_2 = (uint)0;
        public uint m_reserved_3 = (uint)0;
        //
        public ArrayList m_sns = new ArrayList();

        #region constructor/destructor methods

        /// <summary>
        /// Parsing appends entries to m_sns, so a reused instance keeps the old entries unless this
        /// is called first.
        /// </summary>
        public void m_cleanupArrayLists()
        {
            m_sns.Clear();
        }

        public SsOneVsanSns()
        {
            m_cleanupArrayLists();
        }

        #endregion

        #region GetData/SetData methods
        //---------------------------------------------------------------
        public int m_getDataFromBuff(byte[] byBuffer, int offset, int nBytes)
        {
            // Parses the 32-byte header and m_numSnsEntries fixed-size entries, and returns 32
            // plus m_payloadSize. Example: 3 entries need m_payloadSize 480 and return 512, which
            // the enclosing SsAllVsanNameServ adds to its running count and offset.
            MethodBase mb = MethodBase.GetCurrentMethod();
            String szMsg0 = "(SsOneVsanSns." + mb.Name + ") >> ";

            int nBytesRead = 0;
            int bytesReadCount = 0;

            try
            {
                // The eight uint32 header fields need 32 bytes.
                if (nBytes < 32)
                {
                    throw new System.Exception("Incorrect buffer size " + nBytes);
                }

                MemoryStream memStrm = new MemoryStream(byBuffer, offset, nBytes);
                BinaryReader brdr = new BinaryReader(memStrm);

                // Read in native order: size, two identifiers and the entry count, then four
                // reserved words, which are kept so m_setDataIntoBuff writes them back.
                m_payloadSize = brdr.ReadUInt32();
                m_vsanId = brdr.ReadUInt32();
                m_vlanId = brdr.ReadUInt32();
                m_numSnsEntries = brdr.ReadUInt32();
                //
                m_reserved = brdr.ReadUInt32();
                m_reserved_1 = brdr.ReadUInt32();
                m_reserved_2 = brdr.ReadUInt32();
                m_reserved_3 = brdr.ReadUInt32();

                brdr.Close();
                memStrm.Close();

                // Counts the header; the declared payload must then fit in the bytes after it.
                nBytesRead = nBytesRead + 32;

                //
                // read data items
                //
                if (nBytes - 32 < m_payloadSize)
                {
                    throw new System.Exception("Incorrect buffer payload size (" + nBytes + ", " + m_payloadSize + ")");
                }

                int currentOffset = offset + 32;
                int bytesRemain = nBytes - 32;

                // With no entries the payload must be 0, or the final length check fails.
                if (m_numSnsEntries > 0)
                {
                    memStrm = new MemoryStream(byBuffer, currentOffset, bytesRemain);
                    brdr = new BinaryReader(memStrm);
                    // bData holds all bytes left in the slice, which can reach past this record
                    // into the records after it, so entries are bounded by the slice and the
                    // payload is enforced only by the check after the loop.
                    byte[] bData = new byte[bytesRemain];
                    bData = brdr.ReadBytes(bytesRemain);
                    brdr.Close();
                    memStrm.Close();

                    int buffOffet = 0;
                    int buffBytesReamin = bData.Length;

                    for (uint z = 0; z < m_numSnsEntries; z++)
                    {
                        SsOneSnsEntry entry = new SsOneSnsEntry();

                        // Each entry uses exactly 160 bytes or throws, so the offset into bData
                        // moves in 160-byte steps.
                        bytesReadCount = entry.m_getDataFromBuff(bData, buffOffet, buffBytesReamin);

                        buffOffet = buffOffet + bytesReadCount;
                        buffBytesReamin = buffBytesReamin - bytesReadCount;

                        nBytesRead = nBytesRead + bytesReadCount;
                        currentOffset = currentOffset + bytesReadCount;
                        bytesRemain = bytesRemain - bytesReadCount;

                        // Stops if an entry reports more bytes than were left in the copy.
                        if (buffOffet > bData.Length || buffBytesReamin < 0)
                        {
                            throw new System.Exception("Incorrect buffer offset (" + z + ", " + buffOffet + ", " + bData.Length + ", " + buffBytesReamin + ")");
                        }
                        m_sns.Add(entry);
                    }
                }

                // Fails unless the entries fill the declared payload exactly; m_payloadSize 400
                // with 2 entries gives 32 + 320 = 352 against 432 and throws.
                if (nBytesRead != (int)(m_payloadSize + 32))
                {
                    throw new System.Exception("Incorrect total buffer size (" + m_payloadSize + ", " + currentOffset + ", " + nBytesRead + ")");
                }
            }
            catch (System.Exception e)
            {
                throw new System.Exception(szMsg0 + e.Message);
            }

            return nBytesRead;

        }

        //-----------------------------------------------------------------------
        public int m_setDataIntoBuff(ref byte[] byBuffer, ref int buffOffset, ref int maxLen)
        {
            // Writes the 32-byte header with a placeholder size, then every entry in m_sns, then
            // writes the real size back; returns 32 plus 160 for each entry.
            MethodBase mb = MethodBase.GetCurrentMethod();
            String szMsg0 = "(SsOneVsanSns." + mb.Name + ") >> ";

            int bytesWritten = 0;
            int bytesWrittenCount = 0;

            try
            {
                m_numSnsEntries = (uint)m_sns.Count;

                bytesWritten = 32;

                // Kept so the size can be written into this record's header after the entries are
                // written.
                int originalBuffOffset = buffOffset;

                // Asks for room for the header only; each entry checks its own space before
                // writing.
                SsConst.m_checkAndResizeXmitBuff(bytesWritten, ref byBuffer, ref buffOffset, ref maxLen);

                MemoryStream memStrm = new MemoryStream(byBuffer, buffOffset, maxLen);
                BinaryWriter bwtr = new BinaryWriter(memStrm);

                // Same field order as the read side; the size written here is still a placeholder.
                bwtr.Write(m_payloadSize);
                bwtr.Write(m_vsanId);
                bwtr.Write(m_vlanId);
                bwtr.Write(m_numSnsEntries);
                bwtr.Write(m_reserved);
                bwtr.Write(m_reserved_1);
                bwtr.Write(m_reserved_2);
                bwtr.Write(m_reserved_3);

                bwtr.Close();
                memStrm.Close();

                // Moves the shared cursor so the entries follow this header directly.
                buffOffset = buffOffset + bytesWritten;
                maxLen = maxLen - bytesWritten;

                if (buffOffset > byBuffer.Length || maxLen < 0)
                {
                    throw new System.Exception("Incorrect write buffer size (" + buffOffset + ", "
                        + byBuffer.Length + ", " + maxLen + ", " + bytesWritten + ")");
                }

                // Cleared so it can collect the byte counts of the entries.
                m_payloadSize = (uint)0;

                if (m_numSnsEntries > 0)
                {
                    for (uint n = 0; n < m_numSnsEntries; n++)
                    {
                        // Every item in m_sns must be an SsOneSnsEntry, or this cast fails and the
                        // write stops with the prefixed message.
                        SsOneSnsEntry tSns = (SsOneSnsEntry)m_sns[(int)n];

                        bytesWrittenCount = tSns.m_setDataIntoBuff(ref byBuffer, ref buffOffset, ref maxLen);

                        bytesWritten = bytesWritten + bytesWrittenCount;
                        m_payloadSize = m_payloadSize + (uint)bytesWrittenCount;
                    }

                }

                // The header bytes plus the entry bytes must equal 32 plus the summed payload.
                if (bytesWritten != (int)(m_payloadSize + 32))
                {
                    throw new System.Exception("Incorrect payload length (" + m_payloadSize + ", " + bytesWritten + ")");
                }

                //Update PayloadSize
                memStrm = new MemoryStream(byBuffer, originalBuffOffset, 4);
                // The four bytes at the start of this header, so only m_payloadSize is rewritten
                // and the other seven fields keep the values written earlier.
                bwtr = new BinaryWriter(memStrm);

                bwtr.Write(m_payloadSize);

                bwtr.Close();
                memStrm.Close();
            }
            catch (System.Exception e)
            {
                throw new System.Exception(szMsg0 + e.Message);
            }

            // Returns 32 plus 160 for each entry.
            return bytesWritten;
        }

        #endregion
    }


    /*--------------------------------------------------------------------------------
    * SsOneSnsEntry
    *    Header : 160 bytes
    *    no arraylist
    *--------------------------------------------------------------------------------
    */
    public class SsOneSnsEntry : SsBaseObject
    {
        //
        // copy of the corresponding native structure - don't change order of the variables.
        //
        //    uint32         swIdx          ;
        //    uint32         domain         ;
        //    uint32         phyPort        ;
        //    uint32         portId         ;
        //    uint32         isNpiv         ;       //1|0
        //    uint32         func           ;       //init = 1, target = 2
        //    uint32         fc4            ;       //scsi ?
        //    uint32         symNameLen     ;
        //    uint32         reserved[8]    ;

        //    uint8          wwpn       [8] ;
        //    uint8          wwnn       [8] ;
        //    uint8          fabWwn     [8] ;
        //    uint8          mac        [8] ;
        //    char           symName    [ZENMETIX_MAX_SNS_SYM_NAME_CHAR + 1];
        //
        public uint m_swIdx = (uint)0;
        public uint m_domain = (uint)0;
        public uint m_phyPort = (uint)0;
        public uint m_portId = (uint)0;
        public uint m_isNpiv = (uint)0;
        public uint m_func = (uint)0;
        public uint m_fc4 = (uint)0;
        /// <summary>
        /// Used as the length when m_szSymName is built from m_symName; the code here does not
        /// check it against the 64 bytes of that array.
        /// </summary>
        public uint m_symNameLen = (uint)0;
        public uint m_reserved = (uint)0;
        public uint m_reserved_1 = (uint)0;
        public uint m_reserved_2 = (uint)0;
        public uint m_reserved_3 = (uint)0;
        public uint m_reserved_4 = (uint)0;
        public uint m_reserved_5 = (uint)0;
        public uint m_reserved_6 = (uint)0;
        public uint m_reserved_7 = (uint)0;
        // 8 bytes
        public byte[] m_wwpn = new byte[8];
        /// <summary>
        /// m_wwpn, m_wwnn, m_fabWwn and m_mac are each written as exactly 8 bytes, and parsing
        /// replaces each array with the one ReadBytes returns.
        /// </summary>
        public byte[] m_wwnn = new byte[8];
        public byte[] m_fabWwn = new byte[8];
        public byte[] m_mac = new byte[8];
        /// <summary>
        /// 64 bytes in the record; with the four 8-byte arrays and the sixteen uint32 fields this
        /// makes 64 + 32 + 64 = 160 bytes.
        /// </summary>
        public byte[] m_symName = new byte[64];
        //
        public String m_szWwpn = "";
        /// <summary>
        /// The string fields are built from the byte arrays during parsing; m_setDataIntoBuff
        /// writes only the byte arrays, so changing a string alone does not change the output.
        /// </summary>
        public String m_szWwnn = "";
        public String m_szFabWwn = "";
        public String m_szMac = "";
        public String m_szSymName = "";

        #region constructor/destructor methods
        public SsOneSnsEntry()
        {
        }
        #endregion

        #region GetData/SetData methods
        /// <summary>
        /// Parses one 160-byte record at offset and returns 160; nBytes only has to be at least
        /// 160, and the bytes after the record belong to the caller's next record.
        /// </summary>
        public int m_getDataFromBuff(byte[] byBuffer, int offset, int nBytes)
        {
            MethodBase mb = MethodBase.GetCurrentMethod();
            String szMsg0 = "(SsOneSnsEntry." + mb.Name + ") >> ";

            int nBytesRead = 0;

            try
            {
                // The record always takes 160 bytes, so any shorter slice fails before a field is
                // set.
                if (nBytes < 160)
                {
                    throw new System.Exception("Incorrect buffer size " + nBytes);
                }

                // The stream starts at offset, so the record's fields are read from there.
                MemoryStream memStrm = new MemoryStream(byBuffer, offset, nBytes);
                BinaryReader brdr = new BinaryReader(memStrm);

                // Sixteen uint32 values, then the byte arrays, in the same order m_setDataIntoBuff
                // writes them.
                m_swIdx = brdr.ReadUInt32();
                m_domain = brdr.ReadUInt32();
                m_phyPort = brdr.ReadUInt32();
                m_portId = brdr.ReadUInt32();
                m_isNpiv = brdr.ReadUInt32();
                m_func = brdr.ReadUInt32();
                m_fc4 = brdr.ReadUInt32();
                m_symNameLen = brdr.ReadUInt32();
                //
                m_reserved = brdr.ReadUInt32();
                m_reserved_1 = brdr.ReadUInt32();
                m_reserved_2 = brdr.ReadUInt32();
                m_reserved_3 = brdr.ReadUInt32();
                m_reserved_4 = brdr.ReadUInt32();
                m_reserved_5 = brdr.ReadUInt32();
                m_reserved_6 = brdr.ReadUInt32();
                m_reserved_7 = brdr.ReadUInt32();
                //
                m_wwpn = brdr.ReadBytes(8);
                m_wwnn = brdr.ReadBytes(8);
                m_fabWwn = brdr.ReadBytes(8);
                m_mac = brdr.ReadBytes(8);
                // This read ends exactly at byte 160 of the record.
                m_symName = brdr.ReadBytes(64);

                brdr.Close();
                memStrm.Close();

                // Text forms are built by SsConst helpers after all bytes are read; if a helper
                // throws, the error is rewrapped like a read error, but the numeric and byte
                // fields already hold the new values.
                m_szWwpn = SsConst.ssWwnToString(m_wwpn);
                m_szWwnn = SsConst.ssWwnToString(m_wwnn);
                m_szFabWwn = SsConst.ssWwnToString(m_fabWwn);
                m_szMac = SsConst.ssMacToString(m_mac);
                // The name text uses m_symNameLen from the record as its length rather than the
                // full 64-byte field.
                m_szSymName = SsConst.ssByteArrayToString(m_symName, (int)m_symNameLen);

                // Fixed size, so the callers advance by 160 for each entry.
                nBytesRead = 160;
            }
            catch (System.Exception e)
            {
                throw new System.Exception(szMsg0 + e.Message);
            }

            return nBytesRead;

        }

        //-----------------------------------------------------------------------
        public int m_setDataIntoBuff(ref byte[] byBuffer, ref int buffOffset, ref int maxLen)
        {
            // Writes the 160-byte record at buffOffset, moves buffOffset and maxLen on by 160, and
            // returns 160.
            MethodBase mb = MethodBase.GetCurrentMethod();
            String szMsg0 = "(SsOneSnsEntry." + mb.Name + ") >> ";

            int bytesWritten = 0;

            try
            {
                bytesWritten = 160;

                // Checks for room for 160 bytes; byBuffer, buffOffset and maxLen are passed by
                // ref, so the stream below uses their values after this call.
                SsConst.m_checkAndResizeXmitBuff(bytesWritten, ref byBuffer, ref buffOffset, ref maxLen);

                // Throws if maxLen bytes from buffOffset go past the end of byBuffer.
                MemoryStream memStrm = new MemoryStream(byBuffer, buffOffset, maxLen);
                BinaryWriter bwtr = new BinaryWriter(memStrm);

                bwtr.Write(m_swIdx);
                bwtr.Write(m_domain);
                bwtr.Write(m_phyPort);
                bwtr.Write(m_portId);
                bwtr.Write(m_isNpiv);
                bwtr.Write(m_func);
                bwtr.Write(m_fc4);
                bwtr.Write(m_symNameLen);
                bwtr.Write(m_reserved);
                bwtr.Write(m_reserved_1);
                bwtr.Write(m_reserved_2);
                bwtr.Write(m_reserved_3);
                bwtr.Write(m_reserved_4);
                bwtr.Write(m_reserved_5);
                bwtr.Write(m_reserved_6);
                bwtr.Write(m_reserved_7);
                // Written with an explicit count of 8, so only the first 8 bytes of a longer array
                // go out and a shorter array makes BinaryWriter throw.
                bwtr.Write(m_wwpn, 0, 8);
                bwtr.Write(m_wwnn, 0, 8);
                bwtr.Write(m_fabWwn, 0, 8);
                bwtr.Write(m_mac, 0, 8);
                // The whole 64-byte name field is written, whatever m_symNameLen says.
                bwtr.Write(m_symName, 0, 64);

                bwtr.Close();
                memStrm.Close();

                // Moves the caller's cursor to just after this record.
                buffOffset = buffOffset + bytesWritten;
                maxLen = maxLen - bytesWritten;

                // Stops if the cursor has moved past the array or the remaining length has gone
                // negative.
                if (buffOffset > byBuffer.Length || maxLen < 0)
                {
                    throw new System.Exception("Incorrect SsOneSnsEntry write buffer size (" + buffOffset + ", "
                        + byBuffer.Length + ", " + maxLen + ", " + bytesWritten + ")");
                }
            }
            catch (System.Exception e)
            {
                throw new System.Exception(szMsg0 + e.Message);
            }

            return bytesWritten;
        }

        #endregion

    }



    /*--------------------------------------------------------------------------------
    * 
    * 		Save or load Engine Data Request Header
    *    Header : 96 bytes
    *        : SsVsanDatabase => ZENMETIX_API_SIMSANS_VSAN_DATABASE_T        
    *        : SsSanFabric => SIMSANS_SW_EXPORT_DATA_T
    *        : SsAllSanNodes => SIMSANS_HOST_EXPORT_DATA_T
    *--------------------------------------------------------------------------------
    */
    public class SsLoadSaveEngineInfoHeader : SsBaseObject
    {
        //
        // copy of the corresponding native structure - don't change order of the variables.
        //
        // uint32: 24; 
        //
        //    uint32        payloadSize       ;   
        //    uint32        engineId          ;
        //    uint32        isEngOnlineData   ;
        //    uint32        engCmdDir         ;
        //    //
        //    uint32        vsanDataSize      ;
        //    uint32        switchDataSize    ;
        //    uint32        nodeDataSize      ;   
        //    uint32        reserved_10       ;     // reserved
        //    //
        //    uint32        zoneDataSize      ;
        //    uint32        snsDataSize       ;
        //    uint32        reqFlags          ;
        //    uint32        swEntityIdx       ;
        //    //
        //    uint32        hostEntityIdx     ;
        //    uint32        devEntityIdx      ;
        //    uint32        reserved[8]       ;
        //    //		

        // data members
        //
        public uint m_payloadSize = (uint)0;
        public uint m_engineId = (uint)0;
        public uint m_isEngOnlineData = (uint)0;
        public uint m_engCmdDir = (uint)0;
        /// <summary>
        /// On read, each nonzero size must equal what its section parser consumes; on an outbound
        /// write it is set to the bytes that section wrote.
        /// </summary>
        public uint m_vsanDataSize = (uint)0;
        public uint m_switchDataSize = (uint)0;
        public uint m_nodeDataSize = (uint)0;
        public uint m_reserved_10 = (uint)0;
        public uint m_zoneDataSize = (uint)0;
        public uint m_snsDataSize = (uint)0;
        /// <summary>
        /// m_setDataIntoBuff sets bits 8, 16 and 512 for the m_vsanData, m_switchData and
        /// m_nodeData sections or for their request markers; it only ORs bits in, so bits from an
        /// earlier write remain set.
        /// </summary>
        public uint m_reqFlags = (uint)0;
        public uint m_swEntityIdx = (uint)0;
        public uint m_hostEntityIdx = (uint)0;
        public uint m_devEntityIdx = (uint)0;
        public uint m_reserved = (uint)0;
        public uint m_reserved_1 = (uint)0;
        public uint m_reserved_2 = (uint)0;
        public uint m_reserved_3 = (uint)0;
        public uint m_reserved_4 = (uint)0;
        public uint m_reserved_5 = (uint)0;
        public uint m_reserved_6 = (uint)0;
        public uint m_reserved_7 = (uint)0;
        public uint m_reserved_8 = (uint)0;
        public uint m_reserved_9 = (uint)0;
        //
        public String m_szEngName = "";
        /// <summary>
        /// Set by parsing when m_vsanDataSize is nonzero and otherwise left as it was; on an
        /// outbound write it is serialized whenever it is not null, and the same holds for
        /// m_switchData and m_nodeData.
        /// </summary>
        public SsVsanDatabase m_vsanData = null;
        public SsSanFabric m_switchData = null;
        public SsAllSanNodes m_nodeData = null;
        //
        public int m_reqVsanData = 0;
        /// <summary>
        /// m_reqVsanData, m_reqSwitchData and m_reqNodeData matter only when they equal 1 and
        /// m_engCmdDir is 1, where they set flag bits in place of sending data.
        /// </summary>
        public int m_reqSwitchData = 0;
        public int m_reqNodeData = 0;
        public int m_reqZoneData = 0;
        public int m_reqSnsData = 0;

        #region constructor/destructor methods
        public SsLoadSaveEngineInfoHeader()
        {
        }

        //-----------------------------------------------------------------
        public SsLoadSaveEngineInfoHeader(String szEngName,
                                          uint engineId,
                                          uint engCmdDir)
        {
            // Sets the name, engine id and direction; the data sections and request markers keep
            // their defaults.
            m_szEngName = szEngName;
            m_engineId = engineId;
            m_engCmdDir = engCmdDir;
        }
        //-----------------------------------------------------------------
        public SsLoadSaveEngineInfoHeader(String szEngName,
                                          uint engineId,
                                          uint engCmdDir,
                                          int reqVsan,
                                          int reqSwitch,
                                          int reqNode,
                                          int reqZone,
                                          int reqSns)
        {
            // Same as the constructor above, and also stores the five request markers.
            m_szEngName = szEngName;
            m_engineId = engineId;
            m_engCmdDir = engCmdDir;
            //
            m_reqVsanData = reqVsan;
            m_reqSwitchData = reqSwitch;
            m_reqNodeData = reqNode;
            m_reqZoneData = reqZone;
            m_reqSnsData = reqSns;
        }
        #endregion

        #region GetData/SetData methods
        /// <summary>
        /// Parses the 96-byte header, then the SsVsanDatabase, SsSanFabric and SsAllSanNodes
        /// sections in that order, each only when its size field is nonzero, and returns the bytes
        /// consumed.
        /// </summary>
        public int m_getDataFromBuff(byte[] byBuffer, int offset, int nBytes)
        {
            MethodBase mb = MethodBase.GetCurrentMethod();
            String szMsg0 = "(SsLoadSaveEngineInfoHeader." + mb.Name + ") >> ";

            int nBytesRead = 0;

            try
            {
                // The twenty-four uint32 header fields need 96 bytes.
                if (nBytes < 96)
                {
                    throw new System.Exception("Incorrect buffer size " + nBytes);
                }

                MemoryStream memStrm = new MemoryStream(byBuffer, offset, nBytes);
                BinaryReader brdr = new BinaryReader(memStrm);

                // Twenty-four little-endian uint32 values, read in native field order.
                m_payloadSize       = brdr.ReadUInt32();
                m_engineId          = brdr.ReadUInt32();
                m_isEngOnlineData   = brdr.ReadUInt32();
                m_engCmdDir         = brdr.ReadUInt32();
                //
                m_vsanDataSize      = brdr.ReadUInt32();
                m_switchDataSize    = brdr.ReadUInt32();
                m_nodeDataSize      = brdr.ReadUInt32();
                m_reserved_10       = brdr.ReadUInt32();
                //
                m_zoneDataSize      = brdr.ReadUInt32();
                m_snsDataSize       = brdr.ReadUInt32();
                m_reqFlags          = brdr.ReadUInt32();
                m_swEntityIdx       = brdr.ReadUInt32();
                //
                m_hostEntityIdx     = brdr.ReadUInt32();
                m_devEntityIdx      = brdr.ReadUInt32();
                m_reserved          = brdr.ReadUInt32();
                m_reserved_1        = brdr.ReadUInt32();
                //                    
                m_reserved_2        = brdr.ReadUInt32();
                m_reserved_3        = brdr.ReadUInt32();
                m_reserved_4        = brdr.ReadUInt32();
                m_reserved_5        = brdr.ReadUInt32();
                //
                m_reserved_6        = brdr.ReadUInt32();
                m_reserved_7        = brdr.ReadUInt32();
                m_reserved_8        = brdr.ReadUInt32();
                m_reserved_9        = brdr.ReadUInt32();
                //
                brdr.Close();
                memStrm.Close();

                // Counts the header; the declared payload must then fit in the bytes that follow
                // it.
                nBytesRead = nBytesRead + 96;

                //
                // read data items
                //
                if (nBytes - 96 < m_payloadSize)
                {
                    throw new System.Exception("Incorrect buffer payload size (" + nBytes + ", " + m_payloadSize + ")");
                }

                // The payload is split among five sections whose sizes must add up to
                // m_payloadSize; sizes 200, 300, 0, 0 and 0 require m_payloadSize 500.
                UInt32 totalDataLength = m_vsanDataSize +
                                         m_switchDataSize +
                                         m_nodeDataSize +
                                         m_zoneDataSize +
                                         m_snsDataSize;
                // m_zoneDataSize and m_snsDataSize count toward this sum, but no section is parsed
                // for them below, so when either is nonzero the returned count covers only the
                // header and the three parsed sections.
                if (m_payloadSize != totalDataLength)
                {
                    throw new System.Exception("Mismatch data size (" + m_payloadSize + ", " + m_vsanDataSize + ", " + 
                        m_switchDataSize + ", " + m_nodeDataSize + ", " + m_zoneDataSize + ", " + m_snsDataSize + ")");
                }

                // Sections start right after the header, at an absolute position in byBuffer.
                int currentOffset = offset + 96;
                int bytesRemain = nBytes - 96;

                if (m_vsanDataSize > 0)
                {
                    SsVsanDatabase vsanData = new SsVsanDatabase();
                    // Section parsers receive the whole byBuffer with an absolute offset, unlike
                    // the nested records above, which parse a copied slice.
                    int readCount = vsanData.m_getDataFromBuff(byBuffer, currentOffset, bytesRemain);
                    // The section must use exactly its declared size; in the example above, the
                    // SsVsanDatabase parser must return 200, and the next section then starts 296
                    // bytes after offset.
                    if (m_vsanDataSize != readCount)
                    {
                        throw new System.Exception("Mismatch vsan data size (" + m_vsanDataSize + ", " + readCount + ")");
                    }
                    m_vsanData = vsanData;

                    currentOffset = currentOffset + readCount;
                    bytesRemain = bytesRemain - readCount;

                    nBytesRead = nBytesRead + readCount;
                }

                // Read only after the preceding section, so its position depends on the size that
                // section consumed.
                if (m_switchDataSize > 0)
                {
                    SsSanFabric switchData = new SsSanFabric();
                    int readCount = switchData.m_getDataFromBuff(byBuffer, currentOffset, bytesRemain);
                    if (m_switchDataSize != readCount)
                    {
                        throw new System.Exception("Mismatch sanSw data size (" + m_switchDataSize + ", " + readCount + ")");
                    }
                    m_switchData = switchData;

                    currentOffset = currentOffset + readCount;
                    bytesRemain = bytesRemain - readCount;

                    nBytesRead = nBytesRead + readCount;
                }

                // The node section comes last in the parse order and follows any sections before
                // it.
                if (m_nodeDataSize > 0)
                {
                    SsAllSanNodes nodeData = new SsAllSanNodes();
                    int readCount = nodeData.m_getDataFromBuff(byBuffer, currentOffset, bytesRemain);
                    if (m_nodeDataSize != readCount)
                    {
                        throw new System.Exception("Mismatch node data size (" + m_nodeDataSize + ", " + readCount + ")");
                    }
                    m_nodeData = nodeData;

                    currentOffset = currentOffset + readCount;
                    bytesRemain = bytesRemain - readCount;

                    nBytesRead = nBytesRead + readCount;
                }
            }
            catch (System.Exception e)
            {
                throw new System.Exception(szMsg0 + e.Message);
            }

            // Returns 96 plus the sizes of the sections actually parsed.
            return nBytesRead;
        }

        //-----------------------------------------------------------------------
        public int m_setDataIntoBuff(ref byte[] byBuffer, ref int buffOffset, ref int maxLen)
        {
            // Reserves 96 bytes for the header, writes any sections after them, then fills the
            // reserved space with the whole header, so its size and flag fields describe what was
            // written.
            MethodBase mb = MethodBase.GetCurrentMethod();
            String szMsg0 = "(SsLoadSaveEngineInfoHeader." + mb.Name + ") >> ";

            int bytesWritten = 0;

            try
            {
                bytesWritten = 96;

                // Kept so the header can be written into the reserved space once the sections are
                // out.
                int originalBuffOffset = buffOffset;

                // Checks room for the header only; each section checks its own space as it writes.
                SsConst.m_checkAndResizeXmitBuff(bytesWritten, ref byBuffer, 
                                                 ref buffOffset, ref maxLen);

                // Skips past the header without writing it yet; its bytes are filled in at the
                // end.
                buffOffset = buffOffset + bytesWritten; 
                maxLen = maxLen - bytesWritten;

                if (buffOffset > byBuffer.Length || maxLen < 0)
                {
                    throw new System.Exception("Incorrect write buffer size (" + buffOffset + ", "
                        + byBuffer.Length + ", " + maxLen + ")");
                }

                // Copy request data items
                m_payloadSize = (uint)0;

                // Direction 1 writes no sections and m_payloadSize stays 0, while the other size
                // fields are written with the values they already hold; a direction other than 1,
                // 2 or 3 writes the header alone with a zero payload.
                if (m_engCmdDir == 1)
                {
                    //
                    // inbound, payload size and data size fields are 0
                    //
                    if (m_reqVsanData == 1)
                    {
                        // Bits 8, 16 and 512 match the bits the outbound branch sets when the
                        // matching section is present.
                        m_reqFlags = m_reqFlags | 8;
                    }
                    if (m_reqSwitchData == 1)
                    {
                        m_reqFlags = m_reqFlags | 16;
                    }
                    if (m_reqNodeData == 1)
                    {
                        m_reqFlags = m_reqFlags | 512;
                    }
                }
                else if (m_engCmdDir == 3
                    || m_engCmdDir == 2)
                {
                    //
                    // outbound
                    //
                    if (m_vsanData != null)
                    {
                        int writeCount = 0;

                        m_reqFlags = m_reqFlags | 8;
                        // The section writes at the shared cursor and moves it; its return is both
                        // its size field and its share of the payload. Sections of 200 and 300
                        // bytes give m_payloadSize 500, flags 8 | 16 = 24 and a return of 596.
                        writeCount = m_vsanData.m_setDataIntoBuff(ref byBuffer, ref buffOffset, ref maxLen);
                        //
                        bytesWritten = bytesWritten + writeCount;
                        m_payloadSize = m_payloadSize + (uint)writeCount;
                        m_vsanDataSize = (uint)writeCount;
                    }

                    if (m_switchData != null)
                    {
                        int writeCount = 0;

                        m_reqFlags = m_reqFlags | 16;
                        // Written after the m_vsanData section, which matches the order the parser
                        // expects.
                        writeCount = m_switchData.m_setDataIntoBuff(ref byBuffer, ref buffOffset, ref maxLen);
                        //
                        bytesWritten = bytesWritten + writeCount;
                        m_payloadSize = m_payloadSize + (uint)writeCount;
                        m_switchDataSize = (uint)writeCount;
                    }

                    if (m_nodeData != null)
                    {
                        int writeCount = 0;
                        m_reqFlags = m_reqFlags | 512;

                        // Written last of the three sections, as the parser also reads it last.
                        writeCount = m_nodeData.m_setDataIntoBuff(ref byBuffer, ref buffOffset, ref maxLen);
                        //
                        bytesWritten = bytesWritten + writeCount;
                        m_payloadSize = m_payloadSize + (uint)writeCount;
                        m_nodeDataSize = (uint)writeCount;
                    }
                }

                // The header bytes plus the section bytes must equal 96 plus the payload.
                if (bytesWritten != (int)(m_payloadSize + 96))
                {
                    throw new System.Exception("Incorrect payload length (" + m_payloadSize + ", " + bytesWritten + ")");
                }

                //
                // Update Payload size
                //
                MemoryStream memStrm = new MemoryStream(byBuffer, originalBuffOffset, 96);
                // Covers exactly the 96 reserved bytes at the offset captured on entry, so the
                // header lands in front of the sections already written.
                BinaryWriter bwtr = new BinaryWriter(memStrm);

                // The header fields are written in the same order m_getDataFromBuff reads them,
                // starting with the final payload size.
                bwtr.Write(m_payloadSize);
                //
                bwtr.Write(m_engineId);
                bwtr.Write(m_isEngOnlineData);
                bwtr.Write(m_engCmdDir);
                //
                bwtr.Write(m_vsanDataSize);
                bwtr.Write(m_switchDataSize);
                bwtr.Write(m_nodeDataSize);
                bwtr.Write(m_reserved_10);
                //
                bwtr.Write(m_zoneDataSize);
                bwtr.Write(m_snsDataSize);
                // Includes any bits added in this call on top of the value the field already held.
                bwtr.Write(m_reqFlags);
                bwtr.Write(m_swEntityIdx);
                //
                bwtr.Write(m_hostEntityIdx);
                bwtr.Write(m_devEntityIdx);
                bwtr.Write(m_reserved);
                bwtr.Write(m_reserved_1);
                bwtr.Write(m_reserved_2);
                bwtr.Write(m_reserved_3);
                bwtr.Write(m_reserved_4);
                bwtr.Write(m_reserved_5);
                bwtr.Write(m_reserved_6);
                bwtr.Write(m_reserved_7);
                bwtr.Write(m_reserved_8);
                bwtr.Write(m_reserved_9);
                //
                bwtr.Close();
                memStrm.Close();
            }
            catch (System.Exception e)
            {
                throw new System.Exception(szMsg0 + e.Message);
            }

            // Returns 96 plus the bytes of every section written.
            return bytesWritten;
        }


        #endregion
    }

}
