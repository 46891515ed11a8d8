/*
 * Parses and builds a 40-byte client record of ten little-endian UINT32 values (payload size, host
 * id, three counts, five reserved). Three runs of child records follow in fixed order: m_initCnt
 * SsOneNodeClientPort, m_tgtCnt SsOneNodeClientPort, then m_lunCnt SsOneNodeClientLun.
 * m_getDataFromBuff walks those runs with a shared cursor, each child reporting the bytes it
 * consumed, and requires the total to equal 40 plus the payload size. m_setDataIntoBuff takes the
 * counts from the three lists and writes the header with a placeholder payload size. It lets each
 * child append itself in the same order, then patches the real size into the header's first four
 * bytes.
 */
using System;
using System.IO;
using System.Reflection;
using System.Collections;

namespace SimSANs_v4_Common {
  public class SsOneNodeClient : SsBaseObject {
    /// <summary>
    /// Bytes of child records after the 40-byte header; recomputed and rewritten during
    /// m_setDataIntoBuff.
    /// </summary>
    public uint                m_payloadSize   = (uint)0;
    public uint                m_hostId        = (uint)0;
    /// <summary>
    /// m_initCnt, m_tgtCnt and m_lunCnt are the wire counts for m_init, m_tgt and m_lun;
    /// m_setDataIntoBuff overwrites them from the list counts.
    /// </summary>
    public uint                m_initCnt       = (uint)0;
    public uint                m_tgtCnt        = (uint)0;
    public uint                m_lunCnt        = (uint)0;
    public uint                m_reserved      = (uint)0;
    public uint                m_reserved_1    = (uint)0;
    public uint                m_reserved_2    = (uint)0;
    public uint                m_reserved_3    = (uint)0;
    public uint                m_reserved_4    = (uint)0;

    /// <summary>
    /// Parsing appends to all three lists, so call this before reusing an object for another parse.
    /// </summary>
    public void  m_cleanupArrayLists() {
      m_init.Clear();
      m_tgt.Clear();
      m_lun.Clear();
    }

    /// <summary>
    /// Holds SsOneNodeClientPort objects; the writer casts each element to that type.
    /// </summary>
    public ArrayList           m_init          = new ArrayList();
    /// <summary>
    /// Holds SsOneNodeClientPort objects, serialized after every entry of m_init.
    /// </summary>
    public ArrayList           m_tgt           = new ArrayList();
    /// <summary>
    /// Holds SsOneNodeClientLun objects, serialized after both port lists.
    /// </summary>
    public ArrayList           m_lun           = new ArrayList();

    public SsOneNodeClient() {
      m_cleanupArrayLists();
    }

    /// <summary>
    /// Sets only the host id; the counts are taken from the lists when the object is written.
    /// </summary>
    public SsOneNodeClient(uint hostId) {
      m_cleanupArrayLists();
      m_hostId        = hostId;
    }

    // Get SsOneNodeClient data from buffer
    public int m_getDataFromBuff(byte[] byBuffer, int offset, int nBytes) {
      // Returns the bytes consumed, 40 plus the child sizes. Example: m_initCnt 2, m_tgtCnt 1 and
      // m_lunCnt 3, with each child taking 24 bytes, give a payload of 144 and a return of 184.
      MethodBase method = MethodInfo.GetCurrentMethod();
      string prefix = "(SsOneNodeClient." + method.Name + ") >> ";

      int nRetValue = 0;

      try {
        // Minimum size required 40 = sizeof(UINT32) * 10
        if (nBytes < 40) {
          throw new Exception("Incorrect buffer size " + nBytes);
        }

        MemoryStream     mStream = new MemoryStream(byBuffer, offset, nBytes);
        BinaryReader     bReader = new BinaryReader(mStream);

        m_payloadSize      = bReader.ReadUInt32();
        m_hostId           = bReader.ReadUInt32();
        m_initCnt          = bReader.ReadUInt32();
        m_tgtCnt           = bReader.ReadUInt32();
        m_lunCnt           = bReader.ReadUInt32();
        m_reserved         = bReader.ReadUInt32();
        m_reserved_1       = bReader.ReadUInt32();
        m_reserved_2       = bReader.ReadUInt32();
        m_reserved_3       = bReader.ReadUInt32();
        m_reserved_4       = bReader.ReadUInt32();

        bReader.Close();
        mStream.Close();

        nRetValue += 40;

        // nBytes is at least 40 here, so the difference is non-negative before the unsigned cast;
        // the declared payload must fit in the bytes that follow the header.
        if ((uint)(nBytes - 40) < m_payloadSize) {
          throw new Exception("Incorrect buffer payload size (" + nBytes + ", " + m_payloadSize + ")");
        }

        // bOffset and bLen are the shared cursor into byBuffer across all three runs, so each run
        // starts where the previous one stopped.
        int bOffset = offset + 40;
        int bLen    = nBytes -40;

        {
          if (m_initCnt > 0) {
            // Each run copies everything from the cursor to the end of the caller's range, so
            // child offsets restart at zero; a run whose count is zero copies nothing and leaves
            // the cursor in place.
            MemoryStream     mStream1 = new MemoryStream(byBuffer, bOffset, bLen);
            BinaryReader     bReader1 = new BinaryReader(mStream1);

            byte[] byReadBytes1 = new byte[bLen];
            byReadBytes1        = bReader1.ReadBytes(bLen);

            bReader1.Close();
            mStream1.Close();

            int offset1    = 0;
            int len1       = byReadBytes1.Length;

            for (int i = 0; i < m_initCnt; i++) {
              SsOneNodeClientPort sObj = new SsOneNodeClientPort();
              // The child's return value is the only thing that moves the cursor, so the next
              // child, and then the next run, start right after it.
              int nRead   = sObj.m_getDataFromBuff(byReadBytes1, offset1, len1);
              offset1   += nRead;
              len1      -= nRead;

              nRetValue += nRead;
              bOffset   += nRead;
              bLen      -= nRead;

              if (offset1 > byReadBytes1.Length || len1 < 0) {
                throw new Exception("Incorrect buffer offset (" + i + ", " + offset1 + ", " + byReadBytes1.Length + ", " + len1 + ")");
              }

              m_init.Add(sObj);
            }
          }
        }

        {
          if (m_tgtCnt > 0) {
            // Starts at bOffset, which the previous run advanced past every m_init record.
            MemoryStream     mStream1 = new MemoryStream(byBuffer, bOffset, bLen);
            BinaryReader     bReader1 = new BinaryReader(mStream1);

            byte[] byReadBytes1 = new byte[bLen];
            byReadBytes1        = bReader1.ReadBytes(bLen);

            bReader1.Close();
            mStream1.Close();

            int offset1    = 0;
            int len1       = byReadBytes1.Length;

            for (int i = 0; i < m_tgtCnt; i++) {
              SsOneNodeClientPort sObj = new SsOneNodeClientPort();
              int nRead   = sObj.m_getDataFromBuff(byReadBytes1, offset1, len1);
              offset1   += nRead;
              len1      -= nRead;

              nRetValue += nRead;
              bOffset   += nRead;
              bLen      -= nRead;

              if (offset1 > byReadBytes1.Length || len1 < 0) {
                throw new Exception("Incorrect buffer offset (" + i + ", " + offset1 + ", " + byReadBytes1.Length + ", " + len1 + ")");
              }

              m_tgt.Add(sObj);
            }
          }
        }

        {
          if (m_lunCnt > 0) {
            // Lun records follow all port records and use the same copy-and-walk pattern with
            // SsOneNodeClientLun.
            MemoryStream     mStream1 = new MemoryStream(byBuffer, bOffset, bLen);
            BinaryReader     bReader1 = new BinaryReader(mStream1);

            byte[] byReadBytes1 = new byte[bLen];
            byReadBytes1        = bReader1.ReadBytes(bLen);

            bReader1.Close();
            mStream1.Close();

            int offset1    = 0;
            int len1       = byReadBytes1.Length;

            for (int i = 0; i < m_lunCnt; i++) {
              SsOneNodeClientLun sObj = new SsOneNodeClientLun();
              int nRead   = sObj.m_getDataFromBuff(byReadBytes1, offset1, len1);
              offset1   += nRead;
              len1      -= nRead;

              nRetValue += nRead;
              bOffset   += nRead;
              bLen      -= nRead;

              if (offset1 > byReadBytes1.Length || len1 < 0) {
                throw new Exception("Incorrect buffer offset (" + i + ", " + offset1 + ", " + byReadBytes1.Length + ", " + len1 + ")");
              }

              m_lun.Add(sObj);
            }
          }
        }

        // Rejects input whose declared payload size differs from what the three runs consumed.
        // Example: payload 144 with children consuming 120 gives 160, which does not match 184, so
        // parsing fails.
        if (nRetValue != (m_payloadSize + 40)) {
          throw new Exception("Incorrect total buffer size (" + m_payloadSize + ", " + bOffset + ", " + nRetValue + ")");
        }
      }

      catch(Exception e) {
        // Prefixes this class and method name, so a child failure reads as a chain such as
        // "(SsOneNodeClient.m_getDataFromBuff) >> (SsOneNodeClientPort.m_getDataFromBuff) >>
        // Incorrect buffer size 20".
        throw new Exception(prefix + e.Message);
      }

      return(nRetValue);
    }

    // Write SsOneNodeClient data into buffer
    public int m_setDataIntoBuff(ref byte[] byBuffer, ref int buffOffset, ref int maxLen) {
      // Returns the bytes written and leaves buffOffset and maxLen just past them, so a caller can
      // write several clients back to back.
      MethodBase method = MethodInfo.GetCurrentMethod();
      string prefix = "(SsOneNodeClient." + method.Name + ") >> ";

      int nRetValue = 0;

      try {
        // Update array count
        m_initCnt = (uint)m_init.Count;
        m_tgtCnt  = (uint)m_tgt.Count;
        m_lunCnt  = (uint)m_lun.Count;

        // Minimum size required 40 = sizeof(UINT32) * 10
        nRetValue = 40;
        // Header start, kept for the final rewrite of the payload size.
        int buffCurrOffset = buffOffset;

        // Called with the 40-byte header size; it receives the buffer, offset and length by ref
        // and may change them.
        SsConst.m_checkAndResizeXmitBuff(nRetValue, ref byBuffer, ref buffOffset, ref maxLen);

        MemoryStream     mStream = new MemoryStream(byBuffer, buffOffset, maxLen);
        BinaryWriter     bWriter = new BinaryWriter(mStream);

        // Write UINT32 fields
        bWriter.Write(m_payloadSize);
        bWriter.Write(m_hostId);
        bWriter.Write(m_initCnt);
        bWriter.Write(m_tgtCnt);
        bWriter.Write(m_lunCnt);
        bWriter.Write(m_reserved);
        bWriter.Write(m_reserved_1);
        bWriter.Write(m_reserved_2);
        bWriter.Write(m_reserved_3);
        bWriter.Write(m_reserved_4);

        bWriter.Close();
        mStream.Close();

        buffOffset   += nRetValue;
        maxLen       -= nRetValue;

        // Make sure the fields does not over run buffer
        if(buffOffset > byBuffer.Length || maxLen < 0) {
          throw new Exception("Incorrect write buffer size (" + buffOffset + ", " + byBuffer.Length + ", " + maxLen + ", " + nRetValue + ")");
        }

        // Discards the placeholder just written; the value is rebuilt from the sizes the children
        // report.
        m_payloadSize  = 0;

        // The child order here must match the read order: m_init, then m_tgt, then m_lun.
        if (m_initCnt > 0) {
          for (int i = 0; i < m_initCnt; i++) {
            SsOneNodeClientPort sObj = (SsOneNodeClientPort) m_init[i];
            int n = sObj.m_setDataIntoBuff(ref byBuffer, ref buffOffset, ref maxLen);
            nRetValue += n;
            m_payloadSize += (uint)n;
          }
        }

        if (m_tgtCnt > 0) {
          for (int i = 0; i < m_tgtCnt; i++) {
            SsOneNodeClientPort sObj = (SsOneNodeClientPort) m_tgt[i];
            int n = sObj.m_setDataIntoBuff(ref byBuffer, ref buffOffset, ref maxLen);
            nRetValue += n;
            m_payloadSize += (uint)n;
          }
        }

        if (m_lunCnt > 0) {
          for (int i = 0; i < m_lunCnt; i++) {
            // Any element in m_lun that is not an SsOneNodeClientLun fails this cast, and the
            // whole write fails.
            SsOneNodeClientLun sObj = (SsOneNodeClientLun) m_lun[i];
            int n = sObj.m_setDataIntoBuff(ref byBuffer, ref buffOffset, ref maxLen);
            nRetValue += n;
            m_payloadSize += (uint)n;
          }
        }

        if (nRetValue != (m_payloadSize + 40)) {
          throw new Exception("Incorrect payload length (" + m_payloadSize + ", " + nRetValue + ")");
        }

        // Rewrite payload size value
        {
          // Only the four payload-size bytes at the header start are overwritten.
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
