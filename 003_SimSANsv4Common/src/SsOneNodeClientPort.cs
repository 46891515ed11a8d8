/*
 * Reads and writes one fixed 24-byte port record: four little-endian UINT32 values followed by an
 * 8-byte WWPN. After a read the WWPN bytes are also converted into m_szWwpn through
 * SsConst.ssWwnToString. On write only the raw bytes in m_wwpn go out. SsOneNodeClient uses this
 * type for both of its port runs.
 */
using System;
using System.IO;
using System.Reflection;

namespace SimSANs_v4_Common {
  public class SsOneNodeClientPort : SsBaseObject {
    public uint   m_portId        = (uint)0;
    public uint   m_reserved      = (uint)0;
    public uint   m_reserved_1    = (uint)0;
    public uint   m_reserved_2    = (uint)0;
    /// <summary>
    /// Wire form of the WWPN; m_setDataIntoBuff writes its first eight bytes, so an array shorter
    /// than eight makes the write throw.
    /// </summary>
    public byte[] m_wwpn          = new byte[8];
    /// <summary>
    /// Filled from m_wwpn after each read; setting it does not change m_wwpn.
    /// </summary>
    public string m_szWwpn        = "";            // [Not sent on the wire]

    public SsOneNodeClientPort() {
    }

    /// <summary>
    /// Sets only the text form; m_wwpn stays eight zero bytes until filled, and those bytes are
    /// what gets written.
    /// </summary>
    public SsOneNodeClientPort(string szWwpn) {
      m_szWwpn             = szWwpn;
    }

    // Get SsOneNodeClientPort data from buffer
    public int m_getDataFromBuff(byte[] byBuffer, int offset, int nBytes) {
      MethodBase method = MethodInfo.GetCurrentMethod();
      string prefix = "(SsOneNodeClientPort." + method.Name + ") >> ";

      int nRetValue = 0;

      try {
        // Minimum size required 24 = sizeof(UINT32) * 4 + sizeof(BYTE) * 8 (WWN)
        if(nBytes < 24) {
          throw new Exception("Incorrect buffer size " + nBytes);
        }

        MemoryStream     mStream = new MemoryStream(byBuffer, offset, nBytes);
        BinaryReader     bReader = new BinaryReader(mStream);

        m_portId           = bReader.ReadUInt32();
        m_reserved         = bReader.ReadUInt32();
        m_reserved_1       = bReader.ReadUInt32();
        m_reserved_2       = bReader.ReadUInt32();
        m_wwpn             = bReader.ReadBytes(8); // WWN size "should" be same on all platform

        bReader.Close();
        mStream.Close();

        // Converted after the streams are closed, from the eight bytes just read.
        m_szWwpn = SsConst.ssWwnToString(m_wwpn);

        // Fixed size of 16 bytes of UINT32 values plus 8 bytes of WWPN; any further bytes in
        // nBytes are left for the caller.
        nRetValue = 24;
      }

      catch(Exception e) {
        throw new Exception(prefix + e.Message);
      }

      return(nRetValue);
    }

    // Write SsOneNodeClientPort data into buffer
    public int m_setDataIntoBuff(ref byte[] byBuffer, ref int buffOffset, ref int maxLen) {
      // Advances buffOffset and decreases maxLen by 24 through ref, leaving them at the next free
      // byte.
      MethodBase method = MethodInfo.GetCurrentMethod();
      string prefix = "(SsOneNodeClientPort." + method.Name + ") >> ";

      int nRetValue = 0;

      try {
          // Minimum size required 24 = sizeof(UINT32) * 4 + sizeof(BYTE) * 8 (WWN)
          nRetValue = 24;
        SsConst.m_checkAndResizeXmitBuff(nRetValue, ref byBuffer, ref buffOffset, ref maxLen);

        MemoryStream     mStream = new MemoryStream(byBuffer, buffOffset, maxLen);
        BinaryWriter     bWriter = new BinaryWriter(mStream);

        // Write UINT32 fields
        bWriter.Write(m_portId);
        bWriter.Write(m_reserved);
        bWriter.Write(m_reserved_1);
        bWriter.Write(m_reserved_2);
        bWriter.Write(m_wwpn, 0, 8);

        bWriter.Close();
        mStream.Close();

        buffOffset   += 24;
        maxLen       -= 24;

        // Make sure the fields does not over run buffer
        if(buffOffset > byBuffer.Length || maxLen < 0) {
          throw new Exception("Incorrect SsOneNodeClientPort write buffer size (" + buffOffset + ", " + byBuffer.Length + ", " + maxLen + ", " + nRetValue + ")");
        }
      }

      catch(Exception e) {
        throw new Exception(prefix + e.Message);
      }

      return(nRetValue);
    }
  };

}
