/*
 * Reads and writes one fixed 24-byte record of six little-endian UINT32 values: a device id, a
 * client lun and four reserved words. SsOneNodeClient uses this record for its lun run. The reader
 * returns 24 however many bytes were offered, and the writer advances the caller's cursor by 24.
 */
using System;
using System.IO;
using System.Reflection;

namespace SimSANs_v4_Common {
  public class SsOneNodeClientLun : SsBaseObject {
    public uint    m_deviceId        = (uint)0;
    public uint    m_clientLun       = (uint)0;
    public uint    m_reserved        = (uint)0;
    public uint    m_reserved_1      = (uint)0;
    public uint    m_reserved_2      = (uint)0;
    public uint    m_reserved_3      = (uint)0;

    public SsOneNodeClientLun() {
    }

    /// <summary>
    /// Sets only the client lun; m_deviceId and the reserved words stay zero.
    /// </summary>
    public SsOneNodeClientLun(uint lun) {
      m_clientLun        = lun;
    }

    // Get SsOneNodeClientLun data from buffer
    public int m_getDataFromBuff(byte[] byBuffer, int offset, int nBytes) {
      // Only the first 24 of nBytes are read; the parent relies on the returned 24 to find the
      // next record.
      MethodBase method = MethodInfo.GetCurrentMethod();
      string prefix = "(SsOneNodeClientLun." + method.Name + ") >> ";

      int nRetValue = 0;

      try {
        // Minimum size required 24 = sizeof(UINT32) * 6
        if(nBytes < 24) {
          throw new Exception("Incorrect buffer size " + nBytes);
        }

        // BinaryReader reads little-endian, matching the BinaryWriter in m_setDataIntoBuff.
        MemoryStream     mStream = new MemoryStream(byBuffer, offset, nBytes);
        BinaryReader     bReader = new BinaryReader(mStream);

        m_deviceId         = bReader.ReadUInt32();
        m_clientLun        = bReader.ReadUInt32();
        m_reserved         = bReader.ReadUInt32();
        m_reserved_1       = bReader.ReadUInt32();
        m_reserved_2       = bReader.ReadUInt32();
        m_reserved_3       = bReader.ReadUInt32();

        bReader.Close();
        mStream.Close();

        nRetValue = 24;
      }

      catch(Exception e) {
        throw new Exception(prefix + e.Message);
      }

      return(nRetValue);
    }

    // Write SsOneNodeClientLun data into buffer
    public int m_setDataIntoBuff(ref byte[] byBuffer, ref int buffOffset, ref int maxLen) {
      // Writes at buffOffset, then moves buffOffset forward and maxLen down by 24, both by ref, so
      // consecutive calls lay records end to end.
      MethodBase method = MethodInfo.GetCurrentMethod();
      string prefix = "(SsOneNodeClientLun." + method.Name + ") >> ";

      int nRetValue = 0;

      try {
          // Minimum size required 24 = sizeof(UINT32) * 6
          nRetValue = 24;
        // Called with the record size before writing; it may replace the buffer and cursor it
        // receives by ref.
        SsConst.m_checkAndResizeXmitBuff(nRetValue, ref byBuffer, ref buffOffset, ref maxLen);

        MemoryStream     mStream = new MemoryStream(byBuffer, buffOffset, maxLen);
        BinaryWriter     bWriter = new BinaryWriter(mStream);

        // Write UINT32 fields
        bWriter.Write(m_deviceId);
        bWriter.Write(m_clientLun);
        bWriter.Write(m_reserved);
        bWriter.Write(m_reserved_1);
        bWriter.Write(m_reserved_2);
        bWriter.Write(m_reserved_3);

        bWriter.Close();
        mStream.Close();

        buffOffset   += 24;
        maxLen       -= 24;

        // Make sure the fields does not over run buffer
        if(buffOffset > byBuffer.Length || maxLen < 0) {
          throw new Exception("Incorrect SsOneNodeClientLun write buffer size (" + buffOffset + ", " + byBuffer.Length + ", " + maxLen + ", " + nRetValue + ")");
        }
      }

      catch(Exception e) {
        throw new Exception(prefix + e.Message);
      }

      return(nRetValue);
    }
  };

}
