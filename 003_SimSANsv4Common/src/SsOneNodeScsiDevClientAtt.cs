/*
 * Reads and writes one fixed 32-byte record of eight little-endian UINT32 values: an assigned
 * flag, host id, connection id, lun and four reserved words. Reading fills all eight fields and
 * returns 32. Writing appends the same eight values at the caller's offset and advances it by 32.
 * The field order the two methods share is the wire layout.
 */
using System;
using System.IO;
using System.Reflection;

namespace SimSANs_v4_Common {
  public class SsOneNodeScsiDevClientAtt : SsBaseObject {
    /// <summary>
    /// Written and read as a full UINT32; the code here does not restrict it to 0 or 1.
    /// </summary>
    public uint    m_isAssigned       = (uint)0;       // Flag to mark it "valid/active"
    public uint    m_hostId           = (uint)0;
    public uint    m_connectId        = (uint)0;       // Connection ID
    public uint    m_lun              = (uint)0;
    public uint    m_reserved         = (uint)0;
    public uint    m_reserved_1       = (uint)0;
    public uint    m_reserved_2       = (uint)0;
    public uint    m_reserved_3       = (uint)0;

    public SsOneNodeScsiDevClientAtt() {
    }

    /// <summary>
    /// Leaves m_isAssigned at zero; set it separately when the record should be marked assigned.
    /// </summary>
    public SsOneNodeScsiDevClientAtt(uint hostId, uint connectId, uint lun) {
      m_hostId           = hostId;
      m_connectId        = connectId;
      m_lun              = lun;
    }

    // Get SsOneNodeScsiDevClientAtt data from buffer
    public int m_getDataFromBuff(byte[] byBuffer, int offset, int nBytes) {
      // Returns 32 when nBytes is at least 32; any further bytes are left for the caller, which
      // must advance by the return value.
      MethodBase method = MethodInfo.GetCurrentMethod();
      string prefix = "(SsOneNodeScsiDevClientAtt." + method.Name + ") >> ";

      int nRetValue = 0;

      try {
        // Minimum size required 32 = sizeof(UINT32) * 8
        if (nBytes < 32) {
          throw new Exception("Incorrect buffer size " + nBytes);
        }

        // BinaryReader reads little-endian, so the byte order matches the writer below.
        MemoryStream     mStream = new MemoryStream(byBuffer, offset, nBytes);
        BinaryReader     bReader = new BinaryReader(mStream);

        m_isAssigned       = bReader.ReadUInt32();
        m_hostId           = bReader.ReadUInt32();
        m_connectId        = bReader.ReadUInt32();
        m_lun              = bReader.ReadUInt32();
        m_reserved         = bReader.ReadUInt32();
        m_reserved_1       = bReader.ReadUInt32();
        m_reserved_2       = bReader.ReadUInt32();
        m_reserved_3       = bReader.ReadUInt32();

        bReader.Close();
        mStream.Close();

        nRetValue = 32;
      }

      catch(Exception e) {
        throw new Exception(prefix + e.Message);
      }

      return(nRetValue);
    }

    // Write SsOneNodeScsiDevClientAtt data into buffer
    public int m_setDataIntoBuff(ref byte[] byBuffer, ref int buffOffset, ref int maxLen) {
      // On success buffOffset moves forward and maxLen moves down by 32, both through ref.
      MethodBase method = MethodInfo.GetCurrentMethod();
      string prefix = "(SsOneNodeScsiDevClientAtt." + method.Name + ") >> ";

      int nRetValue = 0;

      try {
          // Minimum size required 32 = sizeof(UINT32) * 8
          nRetValue = 32;
        // Called with the 32-byte size before writing; the buffer, offset and length go by ref and
        // may be changed.
        SsConst.m_checkAndResizeXmitBuff(nRetValue, ref byBuffer, ref buffOffset, ref maxLen);

        // The stream spans buffOffset to buffOffset + maxLen and cannot grow, so a write past
        // maxLen throws instead of extending byBuffer.
        MemoryStream     mStream = new MemoryStream(byBuffer, buffOffset, maxLen);
        BinaryWriter     bWriter = new BinaryWriter(mStream);

        // Write UINT32 fields
        bWriter.Write(m_isAssigned);
        bWriter.Write(m_hostId);
        bWriter.Write(m_connectId);
        bWriter.Write(m_lun);
        bWriter.Write(m_reserved);
        bWriter.Write(m_reserved_1);
        bWriter.Write(m_reserved_2);
        bWriter.Write(m_reserved_3);

        bWriter.Close();
        mStream.Close();

        buffOffset  += 32;
        maxLen       -= 32;

        // Make sure the fields does not over run buffer
        if(buffOffset > byBuffer.Length || maxLen < 0) {
          throw new Exception("Incorrect SsOneNodeScsiDevLunAlias write buffer size (" + buffOffset + ", " + byBuffer.Length + ", " + maxLen + ", " + nRetValue + ")");
        }
      }

      catch(Exception e) {
        // Rewraps with the class and method name prepended, so a parent's own prefix stacks in
        // front of it.
        throw new Exception(prefix + e.Message);
      }

      return(nRetValue);
    }


  };

}
