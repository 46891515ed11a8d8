/*
 * Parses and builds a 16-byte header of four little-endian UINT32 values (payload size, entity
 * count, two reserved) followed by a run of SsGetDevIoStatsEntityHdr records. m_getDataFromBuff
 * reads the header, hands the rest of the buffer to each entity in turn, and advances by the byte
 * count each one reports. It then requires the total to equal 16 plus the payload size.
 * m_setDataIntoBuff writes the header with a provisional payload size, lets each entity append
 * itself, then patches the real size over the header's first four bytes. Both methods share
 * m_entities and the header fields.
 */
using System;
using System.IO;
using System.Reflection;
using System.Collections;

namespace SimSANs_v4_Common {
  public class SsGetDevIoStatsHdr : SsBaseObject {
    /// <summary>
    /// Byte length of the entity records after the header, not counting the 16 header bytes; on
    /// write it is recomputed and patched in after the entities are written.
    /// </summary>
    public uint                m_payloadSize   = (uint)0;
    /// <summary>
    /// Entity count on the wire; m_setDataIntoBuff overwrites it from m_entities.Count, so fill the
    /// list rather than setting this field.
    /// </summary>
    public uint                m_numEntities   = (uint)0;
    public uint                m_reserved_1    = (uint)0;
    public uint                m_reserved_2    = (uint)0;

    /// <summary>
    /// m_getDataFromBuff appends to m_entities without clearing it, so call this before reusing an
    /// object for another parse.
    /// </summary>
    public void  m_cleanupArrayLists() {
      m_entities.Clear();
    }

    /// <summary>
    /// Holds SsGetDevIoStatsEntityHdr objects; m_setDataIntoBuff casts every element to that type,
    /// so any other type here makes the write fail.
    /// </summary>
    public ArrayList           m_entities      = new ArrayList();

    public SsGetDevIoStatsHdr() {
      m_cleanupArrayLists();
    }

    // Get SsGetDevIoStatsHdr data from buffer
    public int m_getDataFromBuff(byte[] byBuffer, int offset, int nBytes) {
      // Returns the bytes consumed, which is 16 plus the sizes the entities report; that total
      // must match the declared payload size or the call throws.
      MethodBase method = MethodInfo.GetCurrentMethod();
      string prefix = "(SsGetDevIoStatsHdr." + method.Name + ") >> ";

      int nRetValue = 0;

      try {
        // Minimum size required 16 = sizeof(UINT32) * 4
        if(nBytes < 16) {
          throw new Exception("Incorrect buffer size " + nBytes);
        }

        // BinaryReader reads little-endian, matching the BinaryWriter byte order in
        // m_setDataIntoBuff.
        MemoryStream     mStream = new MemoryStream(byBuffer, offset, nBytes);
        BinaryReader     bReader = new BinaryReader(mStream);

        m_payloadSize      = bReader.ReadUInt32();
        m_numEntities      = bReader.ReadUInt32();
        m_reserved_1       = bReader.ReadUInt32();
        m_reserved_2       = bReader.ReadUInt32();

        bReader.Close();
        mStream.Close();

        nRetValue += 16;

        // nBytes is at least 16 here, so the difference is non-negative before the unsigned cast.
        // Example: nBytes 100 with payload size 90 fails, since only 84 bytes follow the header.
        if ((uint)(nBytes - 16) < m_payloadSize) {
          throw new Exception("Incorrect buffer payload size (" + nBytes + ", " + m_payloadSize + ")");
        }

        int bOffset = offset + 16;
        int bLen    = nBytes - 16;

        {
          if (m_numEntities > 0) {
            // Every byte after the header is copied into a separate array, so entity offsets start
            // at zero while bOffset and bLen track the same position in byBuffer.
            MemoryStream     mStream1 = new MemoryStream(byBuffer, bOffset, bLen);
            BinaryReader     bReader1 = new BinaryReader(mStream1);

            byte[] byReadBytes1 = new byte[bLen];
            byReadBytes1        = bReader1.ReadBytes(bLen);

            bReader1.Close();
            mStream1.Close();

            int offset1    = 0;
            int len1       = byReadBytes1.Length;

            for (int i = 0; i < m_numEntities; i++) {
              SsGetDevIoStatsEntityHdr sObj = new SsGetDevIoStatsEntityHdr();
              // Each entity reports how many bytes it consumed, and only that count moves the
              // cursor; entity sizes come from the entity code, not from this header.
              int nRead   = sObj.m_getDataFromBuff(byReadBytes1, offset1, len1);
              offset1   += nRead;
              len1      -= nRead;

              nRetValue += nRead;
              bOffset   += nRead;
              bLen      -= nRead;

              // Stops if an entity reports more bytes than remain in the copied array.
              if (offset1 > byReadBytes1.Length || len1 < 0) {
                throw new Exception("Incorrect buffer offset (" + i + ", " + offset1 + ", " + byReadBytes1.Length + ", " + len1 + ")");
              }

              m_entities.Add(sObj);
            }
          }
        }

        // Cross-checks the declared payload size against what the entities consumed. Example:
        // payload size 48 with entities consuming 20 and 28 gives 16 + 48 = 64 and passes; if they
        // consumed 20 and 20, the total is 56 and parsing fails.
        if (nRetValue != (m_payloadSize + 16)) {
          throw new Exception("Incorrect total buffer size (" + m_payloadSize + ", " + bOffset + ", " + nRetValue + ")");
        }
      }

      catch(Exception e) {
        // Rewraps any failure as a plain Exception with this class and method name prepended, so
        // nested failures read as a chain of prefixes; the original exception type is not kept.
        throw new Exception(prefix + e.Message);
      }

      return(nRetValue);
    }

    // Write SsGetDevIoStatsHdr data into buffer
    public int m_setDataIntoBuff(ref byte[] byBuffer, ref int buffOffset, ref int maxLen) {
      // Returns the bytes written, 16 plus the entity sizes. byBuffer, buffOffset and maxLen are
      // passed by ref and left just past the last byte written, so the caller can append the next
      // record.
      MethodBase method = MethodInfo.GetCurrentMethod();
      string prefix = "(SsGetDevIoStatsHdr." + method.Name + ") >> ";

      int nRetValue = 0;

      try {
        // Update array count
        m_numEntities = (uint)m_entities.Count;

        // Minimum size required 16 = sizeof(UINT32) * 4
        nRetValue = 16;
        // Start of this header, kept so the payload size can be rewritten once the entity sizes
        // are known.
        int buffCurrOffset = buffOffset;

        // Called with the fixed header size before any write; it receives the buffer and cursor by
        // ref and may replace them.
        SsConst.m_checkAndResizeXmitBuff(nRetValue, ref byBuffer, ref buffOffset, ref maxLen);

        MemoryStream     mStream = new MemoryStream(byBuffer, buffOffset, maxLen);
        BinaryWriter     bWriter = new BinaryWriter(mStream);

        // Write UINT32 fields
        bWriter.Write(m_payloadSize);
        bWriter.Write(m_numEntities);
        bWriter.Write(m_reserved_1);
        bWriter.Write(m_reserved_2);

        bWriter.Close();
        mStream.Close();

        buffOffset   += nRetValue;
        maxLen       -= nRetValue;

        // Make sure the fields does not over run buffer
        if(buffOffset > byBuffer.Length || maxLen < 0) {
          throw new Exception("Incorrect write buffer size (" + buffOffset + ", " + byBuffer.Length + ", " + maxLen + ", " + nRetValue + ")");
        }

        // Reset before summing, because the value written a moment ago was only a placeholder.
        m_payloadSize  = 0;

        if (m_numEntities > 0) {
          for (int i = 0; i < m_numEntities; i++) {
            SsGetDevIoStatsEntityHdr sObj = (SsGetDevIoStatsEntityHdr) m_entities[i];
            int n = sObj.m_setDataIntoBuff(ref byBuffer, ref buffOffset, ref maxLen);
            nRetValue += n;
            m_payloadSize += (uint)n;
          }
        }

        if (nRetValue != (m_payloadSize + 16)) {
          throw new Exception("Incorrect payload length (" + m_payloadSize + ", " + nRetValue + ")");
        }

        // Rewrite payload size value
        {
          // A four-byte stream at the header start overwrites only the payload size and leaves the
          // other header fields and the entity bytes untouched.
          MemoryStream mStream1 = new MemoryStream(byBuffer, buffCurrOffset, 4);
          BinaryWriter bWriter1 = new BinaryWriter(mStream1);

          bWriter1.Write(m_payloadSize);

          bWriter1.Close();
          mStream1.Close();
        }
      }

      catch(Exception e) {
        throw new Exception(prefix + e.Message);
      }

      return(nRetValue);
    }

  };

}
