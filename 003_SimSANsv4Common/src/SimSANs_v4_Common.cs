/*
 * Encodes and decodes five fixed-layout binary command records, and provides a base class that
 * copies objects by reflection. Each command class keeps its wire fields as public members. Where
 * a class carries strings, m_setDataIntoBuff derives the string and block lengths, zero-pads each
 * string into a block whose length is a multiple of 8, and sums the blocks into the payload size;
 * it then passes the buffer to SsConst.m_checkAndResizeXmitBuff and writes the UInt32 header
 * followed by the blocks. m_getDataFromBuff reads the same header, checks the buffer size, the
 * payload and the length fields against each other, pulls each block from an offset computed from
 * the block lengths, and returns header plus payload so the caller can step past the record. Both
 * methods rethrow any failure as a plain Exception tagged with the class and method name.
 */
using System;
using System.IO;
using System.Reflection;

/**
 * Command handlers for SimSANs
*/

namespace SimSANs_v4_Common
{
    /// <summary>
    /// Login record: a 48-byte header of twelve little-endian UInt32 values (client type, payload
    /// size, engine-name length pair, path length pair, pause flag, five reserved words), followed
    /// by the engine-name block and then the physical-path block; the payload size is the sum of
    /// the two block lengths.
    /// </summary>
    public class SsCmndClientLogin
    {
        // Client type
        public UInt32 m_clientType = 1; // SS_CLIENT_TYPE

        // Payload size
        public UInt32 m_payloadSize = 0;

        // Engine name
        public UInt32 m_engNameStrLen = 0;
        /// <summary>
        /// Length of the engine-name block on the wire, which can exceed m_engNameStrLen because of
        /// zero padding; the reader uses this value, not the string length, to find where the next
        /// block starts.
        /// </summary>
        public UInt32 m_engNameBuffLen = 0;
        public String m_engNameStr = "";

        // Physical path
        public UInt32 m_phyPathStrLen = 0;
        /// <summary>
        /// Same length pair for the physical path; its block sits after the whole engine-name
        /// block.
        /// </summary>
        public UInt32 m_phyPathBuffLen = 0;
        public String m_phyPathStr = "";

        // Should be hold?
        public UInt32 m_isPauseOnLaunch = 0;

        // Reserved
        public UInt32 m_reserved = 0;
        /// <summary>
        /// The reserved words are carried through unchanged, and they keep the header at exactly 48
        /// bytes; adding or removing one changes the header size that both methods hard-code.
        /// </summary>
        public UInt32 m_reserved_1 = 0;
        public UInt32 m_reserved_2 = 0;
        public UInt32 m_reserved_3 = 0;
        public UInt32 m_reserved_4 = 0;

        /**
         * Constructor
         */
        public SsCmndClientLogin()
        {
        }

        /**
         * Constructor #2
         */
        public SsCmndClientLogin(String phyPathStr)
        {
            // Only the path is set; the engine name stays empty, so a record written from this
            // object has no engine-name block.
            m_phyPathStr = phyPathStr;
        }

        /**
         * Read data from the buffer
         */
        public int m_getDataFromBuff(byte[] byBuffer, int offset, int nBytes)
        {
            // Reflection supplies the method name for an error prefix such as
            // "(SsCmndClientLogin.m_getDataFromBuff) >> ", which the catch block puts in front of
            // every failure message.
            MethodBase mb = MethodInfo.GetCurrentMethod();
            String tmpSrc = "(SsCmndClientLogin." + mb.Name + ") >> ";

            int bytesDone = 0;
            try
            {
                // The header alone is twelve four-byte fields, 48 bytes. A shorter slice is
                // rejected before any field is read.
                if (nBytes < 48)
                {
                    throw (new Exception("Incorrect buffer size " + nBytes));
                }
                MemoryStream ms = new MemoryStream(byBuffer, offset, nBytes);
                BinaryReader br = new BinaryReader(ms);

                // Fields are read in exactly the order m_setDataIntoBuff writes them; BinaryReader
                // and BinaryWriter both use little-endian UInt32, so the layout does not depend on
                // the host.
                m_clientType = br.ReadUInt32();

                m_payloadSize = br.ReadUInt32();

                m_engNameStrLen = br.ReadUInt32();
                m_engNameBuffLen = br.ReadUInt32();
                m_phyPathStrLen = br.ReadUInt32();
                m_phyPathBuffLen = br.ReadUInt32();
                m_isPauseOnLaunch = br.ReadUInt32();
                m_reserved = br.ReadUInt32();
                m_reserved_1 = br.ReadUInt32();
                m_reserved_2 = br.ReadUInt32();
                m_reserved_3 = br.ReadUInt32();
                m_reserved_4 = br.ReadUInt32();

                // Closing the reader and stream releases only the wrappers; byBuffer itself stays
                // usable for the block reads below.
                br.Close();
                ms.Close();

                // nBytes is at least 48 here, so the difference is not negative before the cast.
                // For example, nBytes 72 leaves 24 bytes and accepts any payloadSize up to 24.
                // Bytes beyond the payload are allowed, so one slice may hold further records.
                if ((UInt32)(nBytes - 48) < m_payloadSize)
                {
                    throw (new Exception("Incorrect payload size (" + nBytes + ", " + m_payloadSize + ")"));
                }
                // The sum is taken in UInt64 so two large block lengths cannot wrap around in 32
                // bits and match a small payload; for example, 0xFFFFFFF8 + 16 would wrap to 8 as
                // UInt32.
                if (((UInt64)m_engNameBuffLen + m_phyPathBuffLen) != m_payloadSize)
                {
                    throw (new Exception("Mismatch payload size (" + m_payloadSize + ", " + m_engNameBuffLen + ", " + m_phyPathBuffLen + ")"));
                }
                // A string may not claim more bytes than its block holds; a block longer than its
                // string is normal, because of padding.
                if (m_engNameStrLen > m_engNameBuffLen)
                {
                    throw (new Exception("Cannot get engine name (" + m_engNameStrLen + ", " + m_engNameBuffLen + ")"));
                }
                if (m_phyPathStrLen > m_phyPathBuffLen)
                {
                    throw (new Exception("Cannot get physical path (" + m_phyPathStrLen + ", " + m_phyPathBuffLen + ")"));
                }
                // When the declared length is zero, m_engNameStr keeps whatever value it already
                // had rather than being cleared.
                if (m_engNameStrLen > 0)
                {
                    // The engine-name block starts immediately after the 48-byte header.
                    MemoryStream ms2 = new MemoryStream(byBuffer, offset + 48, nBytes - 48);
                    BinaryReader br2 = new BinaryReader(ms2);

                    byte[] engNameBuff = new byte[(UInt32)m_engNameBuffLen];
                    // ReadBytes returns a new array that replaces the one allocated above. The
                    // payload checks already ensure the whole block lies inside the slice, and the
                    // conversion is given the declared string length along with the padded block.
                    engNameBuff = br2.ReadBytes((Int32)m_engNameBuffLen);

                    br2.Close();
                    ms2.Close();

                    m_engNameStr = SsConst.ssByteArrayToString(engNameBuff, (int)m_engNameStrLen);
                }

                if (m_phyPathStrLen > 0)
                {
                    // The path block is located by m_engNameBuffLen, not by the string length. For
                    // example, a 4-character name in an 8-byte block puts the path at offset + 56
                    // even when m_engNameStrLen is zero.
                    MemoryStream ms3 = new MemoryStream(byBuffer, offset + (int)((UInt32)48 + m_engNameBuffLen), (int)(nBytes - 48 - m_engNameBuffLen));
                    BinaryReader br3 = new BinaryReader(ms3);

                    byte[] phyPathBuff = new byte[(UInt32)m_phyPathBuffLen];
                    phyPathBuff = br3.ReadBytes((Int32)m_phyPathBuffLen);

                    br3.Close();
                    ms3.Close();

                    m_phyPathStr = SsConst.ssByteArrayToString(phyPathBuff, (int)m_phyPathStrLen);
                }

                // This is the header plus the payload, which may be less than nBytes; adding it to
                // offset reaches the next record in the same buffer.
                bytesDone = (int)(m_payloadSize + 48);
            }
            catch (Exception ex)
            {
                // Every failure, whether from a check above or from a stream, becomes a plain
                // Exception whose message starts with the prefix. No inner exception is attached,
                // so callers see only the message text.
                throw (new Exception(tmpSrc + ex.Message));
            }
            return bytesDone;
        }

        /**
         * Write data to the buffer
         */
        public int m_setDataIntoBuff(ref byte[] byBuffer, ref int buffOffset, ref int maxLen)
        {
            // Writing recomputes the string lengths from the strings, and the block lengths for
            // non-empty strings, so the header matches the blocks this call produces.
            MethodBase mb = MethodInfo.GetCurrentMethod();
            String tmpSrc = "(SsCmndClientLogin." + mb.Name + ") >> ";

            int bytesDone = 0;
            try
            {
                byte[] phyPathBuff = null;
                // The string length serves as a byte count: exactly m_phyPathStrLen bytes are
                // copied from the converted array into the block.
                m_phyPathStrLen = (UInt32)m_phyPathStr.Length;
                if (m_phyPathStrLen > 0)
                {
                    // The block length is the string length rounded up to the next multiple of 8,
                    // always with at least one spare byte: length 5 gives 8, length 8 gives 16,
                    // and length 13 gives 16. The new array is zero-filled, so the padding is
                    // zeros.
                    m_phyPathBuffLen = (((UInt32)(m_phyPathStrLen / 8)) + 1) * 8;
                    phyPathBuff = new byte[(UInt32)m_phyPathBuffLen];
                    byte[] tmpPhyPath = SsConst.ssStringToByteArray(m_phyPathStr);
                    Array.Copy(tmpPhyPath, phyPathBuff, (UInt32)m_phyPathStrLen);
                }

                // The engine name is packed the same way, ahead of the path.
                byte[] engNameBuff = null;
                m_engNameStrLen = (UInt32)m_engNameStr.Length;
                // The reset means an empty engine name adds nothing to the payload, even if an
                // earlier read set a block length.
                m_engNameBuffLen = 0;
                if (m_engNameStrLen > 0)
                {
                    m_engNameBuffLen = (((UInt32)(m_engNameStrLen / 8)) + 1) * 8;
                    engNameBuff = new byte[(UInt32)m_engNameBuffLen];
                    Array.Copy(SsConst.ssStringToByteArray(m_engNameStr), engNameBuff, (UInt32)m_engNameStrLen);
                }

                // For example, name "eng1" (4 characters, 8-byte block) and a 10-character path
                // (16-byte block) give a payload of 24 and a 72-byte record.
                m_payloadSize = m_engNameBuffLen + m_phyPathBuffLen;

                int totalSize = 48 + (int)m_payloadSize;
                bytesDone = totalSize;
                // The buffer, offset and limit are passed by reference, so any of them may be
                // replaced or adjusted to fit totalSize bytes before the stream is opened on them.
                SsConst.m_checkAndResizeXmitBuff(totalSize, ref byBuffer, ref buffOffset, ref maxLen);

                // A MemoryStream built over an existing array cannot grow, so writing past maxLen
                // bytes from buffOffset would throw NotSupportedException.
                MemoryStream ms = new MemoryStream(byBuffer, buffOffset, maxLen);
                BinaryWriter bw = new BinaryWriter(ms);

                // Each UInt32 becomes four little-endian bytes, in the same order the reader
                // expects.
                bw.Write(m_clientType);

                bw.Write(m_payloadSize);

                bw.Write(m_engNameStrLen);
                bw.Write(m_engNameBuffLen);
                bw.Write(m_phyPathStrLen);
                bw.Write(m_phyPathBuffLen);

                bw.Write((UInt32)m_isPauseOnLaunch);

                bw.Write(m_reserved);
                bw.Write(m_reserved_1);
                bw.Write(m_reserved_2);
                bw.Write(m_reserved_3);
                bw.Write(m_reserved_4);

                // The engine block must come before the path block, because the reader finds the
                // path at 48 + m_engNameBuffLen.
                if ((m_engNameBuffLen > 0) && (engNameBuff != null))
                {
                    bw.Write(engNameBuff, 0, (int)m_engNameBuffLen);
                }
                if ((m_phyPathBuffLen > 0) && (phyPathBuff != null))
                {
                    bw.Write(phyPathBuff, 0, (int)m_phyPathBuffLen);
                }

                bw.Close();
                ms.Close();
            }
            catch (Exception ex)
            {
                throw (new Exception(tmpSrc + ex.Message));
            }
            // The count is 48 plus the payload; this method writes starting at buffOffset, and
            // nothing in it adds the count to buffOffset afterwards.
            return bytesDone;
        }
    }

    /// <summary>
    /// Populate record: a 48-byte header of twelve UInt32 values (payload size, engine id, engine
    /// state, three length pairs, three reserved words), followed by the engine-name, owner and
    /// physical-path blocks in that order.
    /// </summary>
    public class SsCmndPopulateEngine
    {
        public const int SsEngHdrSize = SsConst.SIZE_HDR_POPULATE_ENG;

        // Payload size
        public UInt32 m_payloadSize = 0;

        // Engine attribute
        public UInt32 m_engineId = 0;
        public UInt32 m_engineState = 0;

        // Engine name
        public UInt32 m_engNameStrLen = 0;
        public UInt32 m_engNameBuffLen = 0;
        public String m_engNameStr = "";

        // Owner
        public UInt32 m_ownerStrLen = 0;
        public UInt32 m_ownerBuffLen = 0;
        public String m_ownerStr = "";

        // Physical path
        public UInt32 m_phyPathStrLen = 0;
        public UInt32 m_phyPathBuffLen = 0;
        public String m_phyPathStr = "";

        // Reserved
        public UInt32 m_reserved = 0;
        public UInt32 m_reserved_1 = 0;
        public UInt32 m_reserved_2 = 0;

        /**
         * Constructor
         */
        public SsCmndPopulateEngine()
        {
        }

        /**
         * Constructor #2
         */
        public SsCmndPopulateEngine(String engNameStr, String ownerStr, String phyPathStr, UInt32 engClientId, UInt32 engState)
        {
            // Only the content fields are stored here; the length fields are filled when
            // m_setDataIntoBuff runs.
            m_engNameStr = engNameStr;
            m_ownerStr = ownerStr;
            m_phyPathStr = phyPathStr;
            m_engineId = engClientId;
            m_engineState = engState;
        }

        /**
         * Read data from the buffer
         */
        public int m_getDataFromBuff(byte[] byBuffer, int offset, int nBytes)
        {
            MethodBase mb = MethodInfo.GetCurrentMethod();
            String tmpSrc = "(SsCmndPopulateEngine." + mb.Name + ") >> ";

            int bytesDone = 0;
            try
            {
                // Twelve four-byte header fields make 48 bytes.
                if (nBytes < 48)
                {
                    throw (new Exception("Incorrect buffer size " + nBytes));
                }
                MemoryStream ms = new MemoryStream(byBuffer, offset, nBytes);
                BinaryReader br = new BinaryReader(ms);

                // Unlike the login record, there is no client-type word; the payload size is the
                // first field.
                m_payloadSize = br.ReadUInt32();

                m_engineId = br.ReadUInt32();
                m_engineState = br.ReadUInt32();

                m_engNameStrLen = br.ReadUInt32();
                m_engNameBuffLen = br.ReadUInt32();
                m_ownerStrLen = br.ReadUInt32();
                m_ownerBuffLen = br.ReadUInt32();
                m_phyPathStrLen = br.ReadUInt32();
                m_phyPathBuffLen = br.ReadUInt32();

                m_reserved = br.ReadUInt32();
                m_reserved_1 = br.ReadUInt32();
                m_reserved_2 = br.ReadUInt32();

                br.Close();
                ms.Close();

                // Slack after the payload is allowed, and the returned count lets the caller skip
                // it.
                if ((UInt32)(nBytes - 48) < m_payloadSize)
                {
                    throw (new Exception("Incorrect payload size (" + nBytes + ", " + m_payloadSize + ")"));
                }
                // The three block lengths must add up to the payload exactly; the UInt64 sum
                // prevents a 32-bit wraparound from producing a false match.
                if (((UInt64)m_engNameBuffLen + m_ownerBuffLen + m_phyPathBuffLen) != m_payloadSize)
                {
                    throw (new Exception("Mismatch payload size (" + m_payloadSize + ", " + m_engNameBuffLen + ", " + m_ownerBuffLen + ", " + m_phyPathBuffLen + ")"));
                }
                if (m_engNameStrLen > m_engNameBuffLen)
                {
                    throw (new Exception("Cannot get engine name (" + m_engNameStrLen + ", " + m_engNameBuffLen + ")"));
                }
                if (m_ownerStrLen > m_ownerBuffLen)
                {
                    throw (new Exception("Cannot get owner (" + m_ownerStrLen + ", " + m_ownerBuffLen + ")"));
                }
                if (m_phyPathStrLen > m_phyPathBuffLen)
                {
                    throw (new Exception("Cannot get physical path (" + m_phyPathStrLen + ", " + m_phyPathBuffLen + ")"));
                }
                if (m_engNameStrLen > 0)
                {
                    // Each block offset is the header plus the preceding block lengths. With
                    // blocks of 8, 8 and 24 bytes, the name is at offset + 48, the owner at offset
                    // + 56 and the path at offset + 64.
                    MemoryStream ms2 = new MemoryStream(byBuffer, offset + 48, nBytes - 48);
                    BinaryReader br2 = new BinaryReader(ms2);

                    byte[] engNameBuff = new byte[(UInt32)m_engNameBuffLen];
                    engNameBuff = br2.ReadBytes((Int32)m_engNameBuffLen);

                    br2.Close();
                    ms2.Close();

                    m_engNameStr = SsConst.ssByteArrayToString(engNameBuff, (int)m_engNameStrLen);
                }

                if (m_ownerStrLen > 0)
                {
                    // The owner block follows the full engine block, even when the engine-name
                    // string length is zero.
                    MemoryStream ms3 = new MemoryStream(byBuffer, offset + (int)((UInt32)48 + m_engNameBuffLen), (int)(nBytes - 48 - m_engNameBuffLen));
                    BinaryReader br3 = new BinaryReader(ms3);

                    byte[] ownerBuff = new byte[(UInt32)m_ownerBuffLen];
                    ownerBuff = br3.ReadBytes((Int32)m_ownerBuffLen);

                    br3.Close();
                    ms3.Close();

                    m_ownerStr = SsConst.ssByteArrayToString(ownerBuff, (int)m_ownerStrLen);
                }

                if (m_phyPathStrLen > 0)
                {
                    // The path block follows both earlier blocks; the earlier payload checks keep
                    // this slice inside nBytes.
                    MemoryStream ms4 = new MemoryStream(byBuffer, offset + (int)((UInt32)48 + m_engNameBuffLen + m_ownerBuffLen), (int)(nBytes - 48 - m_engNameBuffLen - m_ownerBuffLen));
                    BinaryReader br4 = new BinaryReader(ms4);

                    byte[] phyPathBuff = new byte[(UInt32)m_phyPathBuffLen];
                    phyPathBuff = br4.ReadBytes((Int32)m_phyPathBuffLen);

                    br4.Close();
                    ms4.Close();

                    m_phyPathStr = SsConst.ssByteArrayToString(phyPathBuff, (int)m_phyPathStrLen);
                }

                bytesDone = (int)(m_payloadSize + 48);
            }
            catch (Exception ex)
            {
                throw (new Exception(tmpSrc + ex.Message));
            }
            return bytesDone;
        }

        /**
         * Write data to the buffer
         */
        public int m_setDataIntoBuff(ref byte[] byBuffer, ref int buffOffset, ref int maxLen)
        {
            MethodBase mb = MethodInfo.GetCurrentMethod();
            String tmpSrc = "(SsCmndPopulateEngine." + mb.Name + ") >> ";

            int bytesDone = 0;
            try
            {
                byte[] engNameBuff = null;
                // Each non-empty string gets a zero-padded block of its length rounded up to the
                // next multiple of 8, with at least one spare byte.
                m_engNameStrLen = (UInt32)m_engNameStr.Length;
                if (m_engNameStrLen > 0)
                {
                    m_engNameBuffLen = (((UInt32)(m_engNameStrLen / 8)) + 1) * 8;
                    engNameBuff = new byte[(UInt32)m_engNameBuffLen];
                    byte[] tmpEngName = SsConst.ssStringToByteArray(m_engNameStr);
                    Array.Copy(tmpEngName, engNameBuff, (UInt32)m_engNameStrLen);
                }

                byte[] ownerBuff = null;
                m_ownerStrLen = (UInt32)m_ownerStr.Length;
                if (m_ownerStrLen > 0)
                {
                    m_ownerBuffLen = (((UInt32)(m_ownerStrLen / 8)) + 1) * 8;
                    ownerBuff = new byte[(UInt32)m_ownerBuffLen];
                    byte[] tmpOwner = SsConst.ssStringToByteArray(m_ownerStr);
                    Array.Copy(tmpOwner, ownerBuff, (UInt32)m_ownerStrLen);
                }

                byte[] phyPathBuff = null;
                m_phyPathStrLen = (UInt32)m_phyPathStr.Length;
                if (m_phyPathStrLen > 0)
                {
                    m_phyPathBuffLen = (((UInt32)(m_phyPathStrLen / 8)) + 1) * 8;
                    phyPathBuff = new byte[(UInt32)m_phyPathBuffLen];
                    byte[] tmpPhyPath = SsConst.ssStringToByteArray(m_phyPathStr);
                    Array.Copy(tmpPhyPath, phyPathBuff, (UInt32)m_phyPathStrLen);
                }

                // For example, name "E1" (8-byte block), owner "ops" (8-byte block) and a
                // 16-character path (24-byte block) give a payload of 40 and an 88-byte record.
                m_payloadSize = m_engNameBuffLen + m_ownerBuffLen + m_phyPathBuffLen;

                int totalSize = 48 + (int)m_payloadSize;
                bytesDone = totalSize;
                SsConst.m_checkAndResizeXmitBuff(totalSize, ref byBuffer, ref buffOffset, ref maxLen);

                MemoryStream ms = new MemoryStream(byBuffer, buffOffset, maxLen);
                BinaryWriter bw = new BinaryWriter(ms);

                bw.Write(m_payloadSize);

                bw.Write(m_engineId);
                bw.Write((UInt32)m_engineState);

                bw.Write(m_engNameStrLen);
                bw.Write(m_engNameBuffLen);
                bw.Write(m_ownerStrLen);
                bw.Write(m_ownerBuffLen);
                bw.Write(m_phyPathStrLen);
                bw.Write(m_phyPathBuffLen);

                bw.Write(m_reserved);
                bw.Write(m_reserved_1);
                bw.Write(m_reserved_2);

                // The blocks are written as name, owner, path, which matches the offsets the
                // reader computes.
                if ((m_engNameBuffLen > 0) && (engNameBuff != null))
                {
                    bw.Write(engNameBuff, 0, (int)m_engNameBuffLen);
                }

                if ((m_ownerBuffLen > 0) && (ownerBuff != null))
                {
                    bw.Write(ownerBuff, 0, (int)m_ownerBuffLen);
                }

                if ((m_phyPathBuffLen > 0) && (phyPathBuff != null))
                {
                    bw.Write(phyPathBuff, 0, (int)m_phyPathBuffLen);
                }

                bw.Close();
                ms.Close();
            }
            catch (Exception ex)
            {
                throw (new Exception(tmpSrc + ex.Message));
            }
            return bytesDone;
        }
    }

    /// <summary>
    /// Lock record: a 32-byte header of eight UInt32 values (payload size, engine id, owner length
    /// pair, four reserved words), followed by an owner block.
    /// </summary>
    public class SsCmndLockEngine
    {
        // Payload size
        public UInt32 m_payloadSize = 0;

        // Engine attribute
        public UInt32 m_engineId = 0;

        // Owner
        public UInt32 m_ownerStrLen = 0;
        public UInt32 m_ownerBuffLen = 0;
        public String m_ownerStr = "";

        // Reserved
        public UInt32 m_reserved = 0;
        public UInt32 m_reserved_1 = 0;
        public UInt32 m_reserved_2 = 0;
        public UInt32 m_reserved_3 = 0;

        /**
         * Constructor
         */
        public SsCmndLockEngine()
        {
        }

        /**
         * Constructor #2
         */
        public SsCmndLockEngine(String ownerStr, UInt32 engClientId)
        {
            m_ownerStr = ownerStr;
            m_engineId = engClientId;
        }

        /**
         * Read data from the buffer
         */
        public int m_getDataFromBuff(byte[] byBuffer, int offset, int nBytes)
        {
            MethodBase mb = MethodInfo.GetCurrentMethod();
            String tmpSrc = "(SsCmndLockEngine." + mb.Name + ") >> ";

            int bytesDone = 0;
            try
            {
                // Eight four-byte header fields make 32 bytes.
                if (nBytes < 32)
                {
                    throw (new Exception("Incorrect buffer size " + nBytes));
                }
                MemoryStream ms = new MemoryStream(byBuffer, offset, nBytes);
                BinaryReader br = new BinaryReader(ms);

                m_payloadSize = br.ReadUInt32();

                m_engineId = br.ReadUInt32();

                m_ownerStrLen = br.ReadUInt32();
                m_ownerBuffLen = br.ReadUInt32();

                m_reserved = br.ReadUInt32();
                m_reserved_1 = br.ReadUInt32();
                m_reserved_2 = br.ReadUInt32();
                m_reserved_3 = br.ReadUInt32();

                br.Close();
                ms.Close();

                if ((UInt32)(nBytes - 32) < m_payloadSize)
                {
                    throw (new Exception("Incorrect payload size (" + nBytes + ", " + m_payloadSize + ")"));
                }
                // The owner block only has to fit inside the payload, not fill it; any payload
                // bytes past it are not read but are counted in the return value.
                if (m_ownerBuffLen > m_payloadSize)
                {
                    throw (new Exception("Mismatch payload size (" + m_payloadSize + ", " + m_ownerBuffLen + ")"));
                }
                if (m_ownerStrLen > m_ownerBuffLen)
                {
                    throw (new Exception("Cannot get owner (" + m_ownerStrLen + ", " + m_ownerBuffLen + ")"));
                }
                if (m_ownerStrLen > 0)
                {
                    // The owner block starts immediately after the 32-byte header.
                    MemoryStream ms2 = new MemoryStream(byBuffer, offset + 32, nBytes - 32);
                    BinaryReader br2 = new BinaryReader(ms2);

                    byte[] ownerBuff = new byte[(UInt32)m_ownerBuffLen];
                    ownerBuff = br2.ReadBytes((Int32)m_ownerBuffLen);

                    br2.Close();
                    ms2.Close();

                    m_ownerStr = SsConst.ssByteArrayToString(ownerBuff, (int)m_ownerStrLen);
                }

                // Returns 32 plus the payload, so extra payload bytes are skipped as part of this
                // record.
                bytesDone = (int)(m_payloadSize + 32);
            }
            catch (Exception ex)
            {
                throw (new Exception(tmpSrc + ex.Message));
            }
            return bytesDone;
        }

        /**
         * Write data to the buffer
         */
        public int m_setDataIntoBuff(ref byte[] byBuffer, ref int buffOffset, ref int maxLen)
        {
            MethodBase mb = MethodInfo.GetCurrentMethod();
            String tmpSrc = "(SsCmndLockEngine." + mb.Name + ") >> ";

            int bytesDone = 0;
            try
            {
                byte[] ownerBuff = null;
                m_ownerStrLen = (UInt32)m_ownerStr.Length;
                if (m_ownerStrLen > 0)
                {
                    // For example, owner "admin" (5 characters) gets an 8-byte block, giving a
                    // payload of 8 and a 40-byte record.
                    m_ownerBuffLen = (((UInt32)(m_ownerStrLen / 8)) + 1) * 8;
                    ownerBuff = new byte[(UInt32)m_ownerBuffLen];
                    byte[] tmpOwner = SsConst.ssStringToByteArray(m_ownerStr);
                    Array.Copy(tmpOwner, ownerBuff, (UInt32)m_ownerStrLen);
                }

                m_payloadSize = m_ownerBuffLen;

                int totalSize = 32 + (int)m_payloadSize;
                bytesDone = totalSize;
                SsConst.m_checkAndResizeXmitBuff(totalSize, ref byBuffer, ref buffOffset, ref maxLen);

                MemoryStream ms = new MemoryStream(byBuffer, buffOffset, maxLen);
                BinaryWriter bw = new BinaryWriter(ms);

                bw.Write(m_payloadSize);

                bw.Write(m_engineId);

                bw.Write(m_ownerStrLen);
                bw.Write(m_ownerBuffLen);

                bw.Write(m_reserved);
                bw.Write(m_reserved_1);
                bw.Write(m_reserved_2);
                bw.Write(m_reserved_3);

                if ((m_ownerBuffLen > 0) && (ownerBuff != null))
                {
                    bw.Write(ownerBuff, 0, (int)m_ownerBuffLen);
                }

                bw.Close();
                ms.Close();
            }
            catch (Exception ex)
            {
                throw (new Exception(tmpSrc + ex.Message));
            }
            return bytesDone;
        }
    }

    /// <summary>
    /// Unlock record: exactly 32 bytes, eight UInt32 values (payload size, engine id, console id,
    /// five reserved words), with no variable part.
    /// </summary>
    public class SsCmndUnlockEngine
    {
        // Payload size
        public UInt32 m_payloadSize = 0;

        // Engine attribute
        public UInt32 m_engineId = 0;
        public UInt32 m_consoleId = 0;

        // Reserved
        public UInt32 m_reserved = 0;
        public UInt32 m_reserved_1 = 0;
        public UInt32 m_reserved_2 = 0;
        public UInt32 m_reserved_3 = 0;
        public UInt32 m_reserved_4 = 0;

        /**
         * Constructor
         */
        public SsCmndUnlockEngine()
        {
        }

        /**
         * Constructor #2
         */
        public SsCmndUnlockEngine(UInt32 engClientId, UInt32 conClientId)
        {
            m_engineId = engClientId;
            m_consoleId = conClientId;
        }

        /**
         * Read data from the buffer
         */
        public int m_getDataFromBuff(byte[] byBuffer, int offset, int nBytes)
        {
            MethodBase mb = MethodInfo.GetCurrentMethod();
            String tmpSrc = "(SsCmndUnlockEngine." + mb.Name + ") >> ";

            int bytesDone = 0;
            try
            {
                if (nBytes < 32)
                {
                    throw (new Exception("Incorrect buffer size " + nBytes));
                }
                MemoryStream ms = new MemoryStream(byBuffer, offset, nBytes);
                BinaryReader br = new BinaryReader(ms);

                m_payloadSize = br.ReadUInt32();

                m_engineId = br.ReadUInt32();
                m_consoleId = br.ReadUInt32();

                m_reserved = br.ReadUInt32();
                m_reserved_1 = br.ReadUInt32();
                m_reserved_2 = br.ReadUInt32();
                m_reserved_3 = br.ReadUInt32();
                m_reserved_4 = br.ReadUInt32();

                br.Close();
                ms.Close();

                // The payload must be exactly zero, so a valid unlock record always consumes 32
                // bytes.
                if (m_payloadSize != 0)
                {
                    throw (new Exception("Incorrect payload size (" + m_payloadSize + ")"));
                }

                bytesDone = (int)(m_payloadSize + 32);
            }
            catch (Exception ex)
            {
                throw (new Exception(tmpSrc + ex.Message));
            }
            return bytesDone;
        }

        /**
         * Write data to the buffer
         */
        public int m_setDataIntoBuff(ref byte[] byBuffer, ref int buffOffset, ref int maxLen)
        {
            MethodBase mb = MethodInfo.GetCurrentMethod();
            String tmpSrc = "(SsCmndUnlockEngine." + mb.Name + ") >> ";

            int bytesDone = 0;
            try
            {
                // Forced to zero so the written record is the fixed 32 bytes the reader accepts.
                m_payloadSize = 0;

                int totalSize = 32 + (int)m_payloadSize;
                bytesDone = totalSize;
                SsConst.m_checkAndResizeXmitBuff(totalSize, ref byBuffer, ref buffOffset, ref maxLen);

                MemoryStream ms = new MemoryStream(byBuffer, buffOffset, maxLen);
                BinaryWriter bw = new BinaryWriter(ms);

                bw.Write(m_payloadSize);

                bw.Write(m_engineId);
                bw.Write(m_consoleId);

                bw.Write(m_reserved);
                bw.Write(m_reserved_1);
                bw.Write(m_reserved_2);
                bw.Write(m_reserved_3);
                bw.Write(m_reserved_4);

                bw.Close();
                ms.Close();
            }
            catch (Exception ex)
            {
                throw (new Exception(tmpSrc + ex.Message));
            }
            return bytesDone;
        }
    }

    /// <summary>
    /// Start/stop record: a 24-byte header of six UInt32 values (payload size, engine id, four
    /// reserved words).
    /// </summary>
    public class SsCmndStartStopEngine
    {
        // Payload size
        public UInt32 m_payloadSize = 0;

        // Engine attribute
        public UInt32 m_engineId = 0;

        // Reserved
        public UInt32 m_reserved = 0;
        public UInt32 m_reserved_1 = 0;
        public UInt32 m_reserved_2 = 0;
        public UInt32 m_reserved_3 = 0;

        /**
         * Constructor
         */
        public SsCmndStartStopEngine()
        {
        }

        /**
         * Constructor #2
         */
        public SsCmndStartStopEngine(UInt32 engClientId)
        {
            m_engineId = engClientId;
        }

        /**
         * Read data from the buffer
         */
        public int m_getDataFromBuff(byte[] byBuffer, int offset, int nBytes)
        {
            MethodBase mb = MethodInfo.GetCurrentMethod();
            String tmpSrc = "(SsCmndStartStopEngine." + mb.Name + ") >> ";

            int bytesDone = 0;
            try
            {
                if (nBytes < 24)
                {
                    throw (new Exception("Incorrect buffer size " + nBytes));
                }
                MemoryStream ms = new MemoryStream(byBuffer, offset, nBytes);
                BinaryReader br = new BinaryReader(ms);

                m_payloadSize = br.ReadUInt32();

                m_engineId = br.ReadUInt32();

                m_reserved = br.ReadUInt32();
                m_reserved_1 = br.ReadUInt32();
                m_reserved_2 = br.ReadUInt32();
                m_reserved_3 = br.ReadUInt32();

                br.Close();
                ms.Close();

                // Unlike unlock, a nonzero payload is accepted if it fits. Its bytes are not read
                // but are included in the return value: payload 8 with nBytes 40 returns 32.
                if ((UInt32)(nBytes - 24) < m_payloadSize)
                {
                    throw (new Exception("Incorrect payload size (" + nBytes + ", " + m_payloadSize + ")"));
                }

                bytesDone = (int)(m_payloadSize + 24);
            }
            catch (Exception ex)
            {
                throw (new Exception(tmpSrc + ex.Message));
            }
            return bytesDone;
        }

        /**
         * Write data to the buffer
         */
        public int m_setDataIntoBuff(ref byte[] byBuffer, ref int buffOffset, ref int maxLen)
        {
            MethodBase mb = MethodInfo.GetCurrentMethod();
            String tmpSrc = "(SsCmndStartStopEngine." + mb.Name + ") >> ";

            int bytesDone = 0;
            try
            {
                // The writer always sends an empty payload, so each record it produces is 24
                // bytes.
                m_payloadSize = 0;

                int totalSize = 24 + (int)m_payloadSize;
                bytesDone = totalSize;
                SsConst.m_checkAndResizeXmitBuff(totalSize, ref byBuffer, ref buffOffset, ref maxLen);

                MemoryStream ms = new MemoryStream(byBuffer, buffOffset, maxLen);
                BinaryWriter bw = new BinaryWriter(ms);

                bw.Write(m_payloadSize);

                bw.Write(m_engineId);

                bw.Write(m_reserved);
                bw.Write(m_reserved_1);
                bw.Write(m_reserved_2);
                bw.Write(m_reserved_3);

                bw.Close();
                ms.Close();
            }
            catch (Exception ex)
            {
                throw (new Exception(tmpSrc + ex.Message));
            }
            return bytesDone;
        }
    }

    /// <summary>
    /// Base for objects copied field by field through reflection; nested collections are handled
    /// one level deep.
    /// </summary>
    public abstract class SsBaseObject : System.ICloneable
    {
        /**
         * Make a clone for this object
         */
        public object Clone()
        {
            // Activator.CreateInstance needs a public parameterless constructor on the runtime
            // type; the new object starts with that constructor's values, which are then
            // overwritten field by field.
            SsBaseObject clone = (SsBaseObject)System.Activator.CreateInstance(this.GetType());
            // Both field lists come from the same runtime type, so fields[index] is the clone's
            // field matching fi. GetFields() with no flags returns public fields only, so
            // non-public fields keep their constructor values.
            System.Reflection.FieldInfo[] fields = clone.GetType().GetFields();

            int index = 0;
            foreach (System.Reflection.FieldInfo fi in this.GetType().GetFields())
            {
                // The test uses the declared field type, not the runtime value, so a field
                // declared as object holding a cloneable value is copied by reference.
                // String.Clone returns the same instance, and an array field gets a shallow copy.
                System.Type type = fi.FieldType.GetInterface("ICloneable", true);
                if (type != null)
                {
                    // Field is Coneable...
                    ICloneable obj = (ICloneable)fi.GetValue(this);
                    // A null value in an ICloneable field is copied as null.
                    fields[index].SetValue(clone, obj == null ? null : obj.Clone());
                }
                else
                {
                    // Field is not Coneable...
                    fields[index].SetValue(clone, fi.GetValue(this));
                }

                // A second pass over collection-typed fields, after the first pass stored either a
                // clone or a shared reference. Strings are IEnumerable but are neither IList nor
                // IDictionary, so they pass through unchanged.
                System.Type type2 = fi.FieldType.GetInterface("IEnumerable", true);
                if (type2 != null)
                {
                    // It is enumerable container and need to iterate its members.
                    System.Collections.IEnumerable ce = (System.Collections.IEnumerable)fi.GetValue(this);

                    System.Type arrType = fields[index].FieldType.GetInterface("IList", true);
                    System.Type dicType = fields[index].FieldType.GetInterface("IDictionary", true);
                    int idx = 0;
                    if (arrType != null && ce != null)
                    {
                        // Clonable IEnumerable for list
                        System.Collections.IList thisList = (System.Collections.IList)fields[index].GetValue(clone);
                        // A shared reference here means the first pass copied the list itself, as
                        // with List<T>, which is not ICloneable. A new list of the same type is
                        // built and filled, so the element replacements below do not touch the
                        // source. Array fields arrive already copied by Array.Clone, so their Add
                        // path is not taken.
                        if (object.ReferenceEquals(thisList, ce))
                        {
                            thisList = (System.Collections.IList)System.Activator.CreateInstance(thisList.GetType());
                            foreach (object item in ce) thisList.Add(item);
                            fields[index].SetValue(clone, thisList);
                        }
                        // Elements whose runtime type implements ICloneable are replaced by their
                        // clones at the same index; other elements stay shared with the source.
                        foreach (object value in ce)
                        {
                            type = value.GetType().GetInterface("ICloneable", true);
                            if (type != null)
                            {
                                // Member is clonable, set it as IList
                                ICloneable obj = (ICloneable)(value);
                                thisList[idx] = obj.Clone(); // set at index
                            }
                            idx++;
                        }
                    }
                    else if (dicType != null && ce != null)
                    {
                        // Clonable IEnumerable for Dictionary
                        System.Collections.IDictionary thisDic = (System.Collections.IDictionary)fields[index].GetValue(clone);
                        // Same treatment for dictionaries: a shared instance is replaced by a new
                        // one with the same entries before any value is swapped.
                        if (object.ReferenceEquals(thisDic, ce))
                        {
                            thisDic = (System.Collections.IDictionary)System.Activator.CreateInstance(thisDic.GetType());
                            foreach (System.Collections.DictionaryEntry entry in (System.Collections.IDictionary)ce) thisDic.Add(entry.Key, entry.Value);
                            fields[index].SetValue(clone, thisDic);
                        }
                        idx = 0;

                        // Keys are reused as they are; only values whose runtime type implements
                        // ICloneable are replaced by clones.
                        foreach (System.Collections.DictionaryEntry kvp in (System.Collections.IDictionary)ce)
                        {
                            type = kvp.Value.GetType().GetInterface("ICloneable", true);
                            if (type != null)
                            {
                                // Member is clonable, set it as IDictionary
                                ICloneable obj = (ICloneable)(kvp.Value);
                                thisDic[kvp.Key] = obj.Clone(); // set at key
                            }
                            idx++;
                        }
                    }


                }
                // The index advances in step with the foreach, so fields[index] stays paired with
                // fi.
                index++;
            }
            return (object)clone;
        }
    }

    /// <summary>
    /// Has no fields or members beyond a parameterless constructor.
    /// </summary>
    public class SsCommon
    {
        public SsCommon()
        {
        }
    }
}
