/*
 * Reads and writes one fixed 104-byte record of 24 little-endian UINT32 values followed by an
 * 8-byte device WWN. The UINT32 values are thirteen named settings and then eleven reserved words.
 * After a read the WWN is also converted into m_szDevWwn through SsConst.ssWwnToString, but on
 * write only m_deviceWwn goes out. The field order in the reader and the writer is the wire
 * layout, so both must change together.
 */
using System;
using System.IO;
using System.Reflection;

namespace SimSANs_v4_Common {
  public class SsOneNodeIoGen : SsBaseObject {
    /// <summary>
    /// Fields without an initializer below still start at zero, as any class field does.
    /// </summary>
    public uint    m_indexMajor      = (uint)0;
    public uint    m_indexMinor      = (uint)0;
    public uint    m_deviceId;
    public uint    m_startSector;
    public uint    m_maxSector;
    public uint    m_maxOutstdIos;
    public uint    m_reqSize;
    public uint    m_reqSizeUnit;
    public uint    m_seqRatio;
    public uint    m_readRatio;
    public uint    m_burstLen;
    public uint    m_burstDelay;
    public uint    m_isEnabled;
    public uint    m_reserved             = (uint)0;
    public uint    m_reserved_1           = (uint)0;
    public uint    m_reserved_2           = (uint)0;
    public uint    m_reserved_3           = (uint)0;
    public uint    m_reserved_4           = (uint)0;
    public uint    m_reserved_5           = (uint)0;
    public uint    m_reserved_6           = (uint)0;
    public uint    m_reserved_7           = (uint)0;
    public uint    m_reserved_8           = (uint)0;
    public uint    m_reserved_9           = (uint)0;
    public uint    m_reserved_10          = (uint)0;
    /// <summary>
    /// Wire form of the device WWN; the writer sends exactly its first eight bytes, so it must hold
    /// at least eight.
    /// </summary>
    public byte[]  m_deviceWwn            = new byte[8];
    /// <summary>
    /// Derived from m_deviceWwn after each read; setting it alone does not change what is written.
    /// </summary>
    public string  m_szDevWwn             = "";        // [Not sent on the wire]

    public SsOneNodeIoGen() {
    }

    /// <summary>
    /// Sets the two indexes, the device id and only the text WWN; m_deviceWwn stays eight zero
    /// bytes, and every other setting stays zero until assigned.
    /// </summary>
    public SsOneNodeIoGen(uint major, uint minor, uint devId, string devWwn) {
      m_indexMajor       = major;
      m_indexMinor       = minor;
      m_deviceId         = devId;
      m_szDevWwn         = devWwn;
    }

    // Get SsOneNodeIoGen data from buffer
    public int m_getDataFromBuff(byte[] byBuffer, int offset, int nBytes) {
      // Returns 104 whenever nBytes is at least 104; any bytes after the record are not read.
      MethodBase method = MethodInfo.GetCurrentMethod();
      string prefix = "(SsOneNodeIoGen." + method.Name + ") >> ";

      int nRetValue = 0;

      try {
        // Minimum size required 104 = sizeof(UINT32) * 24 (values) + sizeof(BYTE) * 8 (WWN string)
        if(nBytes < 104) {
          throw new Exception("Incorrect buffer size " + nBytes);
        }

        MemoryStream     mStream = new MemoryStream(byBuffer, offset, nBytes);
        BinaryReader     bReader = new BinaryReader(mStream);

        // The read order fixes the layout: offsets 0 and 4 hold the two indexes, 8 the device id,
        // and so on in steps of four up to offset 92 for m_reserved_10.
        m_indexMajor       = bReader.ReadUInt32();
        m_indexMinor       = bReader.ReadUInt32();
        m_deviceId         = bReader.ReadUInt32();
        m_startSector      = bReader.ReadUInt32();
        m_maxSector        = bReader.ReadUInt32();
        m_maxOutstdIos     = bReader.ReadUInt32();
        m_reqSize          = bReader.ReadUInt32();
        m_reqSizeUnit      = bReader.ReadUInt32();
        m_seqRatio         = bReader.ReadUInt32();
        m_readRatio        = bReader.ReadUInt32();
        m_burstLen         = bReader.ReadUInt32();
        m_burstDelay       = bReader.ReadUInt32();
        m_isEnabled        = bReader.ReadUInt32();
        m_reserved         = bReader.ReadUInt32();
        m_reserved_1       = bReader.ReadUInt32();
        m_reserved_2       = bReader.ReadUInt32();
        m_reserved_3       = bReader.ReadUInt32();
        m_reserved_4       = bReader.ReadUInt32();
        m_reserved_5       = bReader.ReadUInt32();
        m_reserved_6       = bReader.ReadUInt32();
        m_reserved_7       = bReader.ReadUInt32();
        m_reserved_8       = bReader.ReadUInt32();
        m_reserved_9       = bReader.ReadUInt32();
        m_reserved_10      = bReader.ReadUInt32();
        // The WWN occupies offsets 96 to 103, which closes the 104-byte record.
        m_deviceWwn        = bReader.ReadBytes(8); // WWN size "should" be same on all platform

        bReader.Close();
        mStream.Close();

        // Done after the streams are closed, using the bytes just read.
        m_szDevWwn = SsConst.ssWwnToString(m_deviceWwn);

        nRetValue = 104;
      }

      catch(Exception e) {
        throw new Exception(prefix + e.Message);
      }

      return(nRetValue);
    }

    // Write SsOneNodeIoGen data into buffer
    public int m_setDataIntoBuff(ref byte[] byBuffer, ref int buffOffset, ref int maxLen) {
      // Writes the record at buffOffset, then advances buffOffset and shrinks maxLen by 104, both
      // by ref, so records can be written one after another.
      MethodBase method = MethodInfo.GetCurrentMethod();
      string prefix = "(SsOneNodeIoGen." + method.Name + ") >> ";

      int nRetValue = 0;

      try {
          // Minimum size required 104 = sizeof(UINT32) * 24 (values) + sizeof(BYTE) * 8 (WWN string)
          nRetValue = 104;  
        // Called with the 104-byte size before the write; it receives the buffer, offset and
        // length by ref and may change them.
        SsConst.m_checkAndResizeXmitBuff(nRetValue, ref byBuffer, ref buffOffset, ref maxLen);

        // The stream spans buffOffset to buffOffset + maxLen and cannot grow, so writing past
        // maxLen throws instead of extending byBuffer.
        MemoryStream     mStream = new MemoryStream(byBuffer, buffOffset, maxLen);
        BinaryWriter     bWriter = new BinaryWriter(mStream);

        // Write UINT32 fields
        bWriter.Write(m_indexMajor);
        bWriter.Write(m_indexMinor);
        bWriter.Write(m_deviceId);
        bWriter.Write(m_startSector);
        bWriter.Write(m_maxSector);
        bWriter.Write(m_maxOutstdIos);
        bWriter.Write(m_reqSize);
        bWriter.Write(m_reqSizeUnit);
        bWriter.Write(m_seqRatio);
        bWriter.Write(m_readRatio);
        bWriter.Write(m_burstLen);
        bWriter.Write(m_burstDelay);
        bWriter.Write(m_isEnabled);
        bWriter.Write(m_reserved);
        bWriter.Write(m_reserved_1);
        bWriter.Write(m_reserved_2);
        bWriter.Write(m_reserved_3);
        bWriter.Write(m_reserved_4);
        bWriter.Write(m_reserved_5);
        bWriter.Write(m_reserved_6);
        bWriter.Write(m_reserved_7);
        bWriter.Write(m_reserved_8);
        bWriter.Write(m_reserved_9);
        bWriter.Write(m_reserved_10);
        // Writes exactly eight bytes from index 0, matching ReadBytes(8) on the reader side.
        bWriter.Write(m_deviceWwn, 0, 8);

        bWriter.Close();
        mStream.Close();

        buffOffset   += 104;
        maxLen       -= 104;

        // Make sure the fields does not over run buffer
        if(buffOffset > byBuffer.Length || maxLen < 0) {
          throw new Exception("Incorrect SsOneNodeIoGen write buffer size (" + buffOffset + ", " + byBuffer.Length + ", " + maxLen + ", " + nRetValue + ")");
        }
      }

      catch(Exception e) {
        // Rewraps with this class and method name prepended; the original exception type is not
        // kept.
        throw new Exception(prefix + e.Message);
      }

      return(nRetValue);
    }

  };

}
