/*
 * Converts management-service records to and from a flat binary layout: NPIV name-server port
 * entries, NPIV targets with their LUNs, and SCSI devices with LUN aliases and client attachments.
 * Each m_getDataFromBuff reads a fixed-size header of little-endian uint32 fields and raw byte
 * arrays through BinaryReader, and returns the number of bytes it consumed so a parent can step to
 * the next record. Parent records (target, SCSI device) keep a payload size and child counts in
 * their header, and decode their children one after another from the bytes that follow. Each
 * m_setDataIntoBuff writes the header, then the children, then goes back and rewrites the payload
 * size, advancing the caller's buffOffset and shrinking maxLen by reference. Every method catches
 * any failure and rethrows a new Exception whose message is prefixed with the class and method
 * name.
 */
using System;
using System.Collections;
using System.Reflection;

namespace SimSANs_v4_Common
{
  /// <summary>
  /// One NPIV name-server port entry of exactly 40 bytes: six uint32 fields (24 bytes), then an
  /// 8-byte WWPN and an 8-byte MAC.
  /// </summary>
  public class SsOneNodeAdaptPortNpivSns : SsBaseObject
  {
    public uint m_portId;
    public uint m_portFunc;
    public uint m_logiState;
    public uint m_reserved;
    public uint m_reserved_1;
    public uint m_reserved_2;
    public byte[] m_wwpn = new byte[8];
    public byte[] m_mac = new byte[8];
    /// <summary>
    /// The constructor that takes strings sets only these text forms. m_setDataIntoBuff writes
    /// m_wwpn and m_mac, which stay all zero unless they are set separately.
    /// </summary>
    public string m_szWwpn = "";
    public string m_szMac = "";

    public SsOneNodeAdaptPortNpivSns()
    {
    }

    public SsOneNodeAdaptPortNpivSns(uint portId, uint portFunc, string wwpn, string mac)
    {
      m_portId = portId;
      m_portFunc = portFunc;
      m_szWwpn = wwpn;
      m_szMac = mac;
    }

    /// <summary>
    /// Decodes the window byBuffer[offset, offset+nBytes). It always returns 40, however large
    /// nBytes is, so the caller advances by that amount. If offset+nBytes is beyond the array, the
    /// MemoryStream constructor throws, and that exception is wrapped like any other.
    /// </summary>
    public int m_getDataFromBuff(byte[] byBuffer, int offset, int nBytes)
    {
      MethodBase mtdClass = MethodBase.GetCurrentMethod();
      string nsClass = "(SsOneNodeAdaptPortNpivSns." + mtdClass.Name + ") >> ";

      int ret = 0;

      try
      {
        // With fewer than 40 bytes, ReadUInt32 would throw EndOfStreamException and ReadBytes
        // would quietly return a short array. This check rejects the input before either can
        // happen.
        if (nBytes < 40)
        {
          throw new Exception("Incorrect buffer size " + nBytes);
        }

        // The stream is a bounded view over the caller's array, so reads begin at offset and never
        // go past offset+nBytes.
        System.IO.MemoryStream ms = new System.IO.MemoryStream(byBuffer, offset, nBytes);
        System.IO.BinaryReader ss = new System.IO.BinaryReader(ms);

        m_portId = ss.ReadUInt32();
        m_portFunc = ss.ReadUInt32();
        m_logiState = ss.ReadUInt32();
        m_reserved = ss.ReadUInt32();
        m_reserved_1 = ss.ReadUInt32();
        m_reserved_2 = ss.ReadUInt32();
        m_wwpn = ss.ReadBytes(8);
        m_mac = ss.ReadBytes(8);

        ss.Close();
        ms.Close();

        // The text forms are always rebuilt from the bytes just read, which replaces any strings
        // set by a constructor.
        m_szWwpn = SsConst.ssWwnToString(m_wwpn);
        m_szMac = SsConst.ssMacToString(m_mac);

        ret = 40;
      }
      catch (Exception err)
      {
        // The original exception type is lost and only its message is kept. Nested calls therefore
        // build a chain, e.g. "(SsOneNodeAdaptPortNpivTgt.m_getDataFromBuff) >>
        // (SsOneNodeAdaptPortNpivTgtLun.m_getDataFromBuff) >> Incorrect buffer size 12".
        throw new Exception(nsClass + err.Message);
      }

      return ret;
    }

    /// <summary>
    /// Writes the 40-byte record at buffOffset. On success it returns 40, adds 40 to buffOffset and
    /// subtracts 40 from maxLen, so the next record is written directly after this one.
    /// </summary>
    public int m_setDataIntoBuff(ref byte[] byBuffer, ref int buffOffset, ref int maxLen)
    {
      MethodBase mtdClass = MethodBase.GetCurrentMethod();
      string nsClass = "(SsOneNodeAdaptPortNpivSns." + mtdClass.Name + ") >> ";

      int ret = 0;

      try
      {
        ret = 40;

        // Runs before the stream is opened, because the stream window is fixed at
        // buffOffset..buffOffset+maxLen. All three arguments are passed by ref, so the stream
        // below uses whatever array and values the helper leaves.
        SsConst.m_checkAndResizeXmitBuff(ret, ref byBuffer, ref buffOffset, ref maxLen);

        // A MemoryStream built over an existing array cannot grow. A write past maxLen throws
        // NotSupportedException rather than extending the buffer.
        System.IO.MemoryStream ms = new System.IO.MemoryStream(byBuffer, buffOffset, maxLen);
        System.IO.BinaryWriter ss = new System.IO.BinaryWriter(ms);

        ss.Write(m_portId);
        ss.Write(m_portFunc);
        ss.Write(m_logiState);
        ss.Write(m_reserved);
        ss.Write(m_reserved_1);
        ss.Write(m_reserved_2);
        ss.Write(m_wwpn, 0, 8);
        ss.Write(m_mac, 0, 8);

        ss.Close();
        ms.Close();

        // The cursor is advanced only after all 40 bytes are written. If a write fails, the
        // caller's offset and length are not moved.
        buffOffset += 40;
        maxLen -= 40;

        if (buffOffset > byBuffer.Length || maxLen < 0)
        {
          throw new Exception("Incorrect SsOneNodeAdaptPortNpivSns write buffer size (" + buffOffset + ", " + byBuffer.Length + ", " + maxLen + ", " + ret + ")");
        }
      }
      catch (Exception err)
      {
        throw new Exception(nsClass + err.Message);
      }

      return ret;
    }
  }

  /// <summary>
  /// An NPIV target: a 48-byte header (ten uint32 fields plus an 8-byte WWPN), followed by m_lunCnt
  /// LUN records of 40 bytes each. m_payloadSize counts only the bytes after the header.
  /// </summary>
  public class SsOneNodeAdaptPortNpivTgt : SsBaseObject
  {
    public uint m_payloadSize;
    public uint m_isOnline;
    public uint m_portId;
    public uint m_scsiId;
    public uint m_lunCnt;
    public uint m_reserved;
    public uint m_reserved_1;
    public uint m_reserved_2;
    public uint m_reserved_3;
    public uint m_reserved_4;
    public byte[] m_wwpn = new byte[8];
    public string m_szWwpn = "";

    /// <summary>
    /// Empties the LUN list. The field initializer below runs before any constructor body, so m_lun
    /// already exists when the constructors call this method.
    /// </summary>
    public void m_cleanupArrayLists()
    {
      m_lun.Clear();
    }

    public ArrayList m_lun = new ArrayList();

    public SsOneNodeAdaptPortNpivTgt()
    {
      m_cleanupArrayLists();
    }

    public SsOneNodeAdaptPortNpivTgt(uint isOnline, uint portId, uint scsiId, string wwpn)
    {
      m_cleanupArrayLists();
      m_isOnline = isOnline;
      m_portId = portId;
      m_scsiId = scsiId;
      m_szWwpn = wwpn;
    }

    /// <summary>
    /// Decodes the header, checks that the declared payload fits, decodes m_lunCnt LUNs, and then
    /// requires header plus LUN bytes to equal 48 + m_payloadSize. LUNs are appended to m_lun
    /// without clearing it first, so decode into a fresh object or call m_cleanupArrayLists
    /// beforehand.
    /// </summary>
    public int m_getDataFromBuff(byte[] byBuffer, int offset, int nBytes)
    {
      MethodBase mtdClass = MethodBase.GetCurrentMethod();
      string nsClass = "(SsOneNodeAdaptPortNpivTgt." + mtdClass.Name + ") >> ";

      int ret = 0;

      try
      {
        if (nBytes < 48)
        {
          throw new Exception("Incorrect buffer size " + nBytes);
        }

        System.IO.MemoryStream ms = new System.IO.MemoryStream(byBuffer, offset, nBytes);
        System.IO.BinaryReader ss = new System.IO.BinaryReader(ms);

        m_payloadSize = ss.ReadUInt32();
        m_isOnline = ss.ReadUInt32();
        m_portId = ss.ReadUInt32();
        m_scsiId = ss.ReadUInt32();
        m_lunCnt = ss.ReadUInt32();
        m_reserved = ss.ReadUInt32();
        m_reserved_1 = ss.ReadUInt32();
        m_reserved_2 = ss.ReadUInt32();
        m_reserved_3 = ss.ReadUInt32();
        m_reserved_4 = ss.ReadUInt32();
        m_wwpn = ss.ReadBytes(8);

        ss.Close();
        ms.Close();

        m_szWwpn = SsConst.ssWwnToString(m_wwpn);

        ret = 48;

        // The payload must fit in the bytes left after the header. For example, nBytes 100 with
        // m_payloadSize 80 leaves 52, which is less than 80, so the call throws.
        if (nBytes - 48 < m_payloadSize)
        {
          throw new Exception("Incorrect buffer payload size (" + nBytes + ", " + m_payloadSize + ")");
        }

        // oPtr and oLen track the position inside the caller's buffer. They size the copy below
        // and appear in the final error message.
        int oPtr = offset + 48;
        int oLen = nBytes - 48;

        if (m_lunCnt > 0)
        {
          ms = new System.IO.MemoryStream(byBuffer, oPtr, oLen);
          ss = new System.IO.BinaryReader(ms);

          // All remaining bytes are copied, not just the payload, so the child offsets start at 0.
          // tlen therefore includes any bytes that follow this target's payload.
          byte[] tByBuff = new byte[oLen];

          tByBuff = ss.ReadBytes(oLen);

          ss.Close();
          ms.Close();

          int tOffs = 0;
          int tlen = tByBuff.Length;

          // Each LUN consumes the byte count it returns (40), and every cursor moves by that
          // amount. The bounds check comes after the advance, so an overrun is reported with its
          // index.
          for (int i = 0; i < m_lunCnt; ++i)
          {
            SsOneNodeAdaptPortNpivTgtLun bl = new SsOneNodeAdaptPortNpivTgtLun();
            int offs = bl.m_getDataFromBuff(tByBuff, tOffs, tlen);

            tOffs += offs;
            tlen -= offs;

            ret += offs;
            oPtr += offs;
            oLen -= offs;

            if (tOffs > tByBuff.Length || tlen < 0)
            {
              throw new Exception("Incorrect buffer offset (" + i + ", " + tOffs + ", " + tByBuff.Length + ", " + tlen + ")");
            }

            m_lun.Add(bl);
          }
        }

        // Rejects the input when the count and the size disagree. Two LUNs need payload 80 and
        // give ret 128. A header that says two LUNs but a payload of 120 gives 128 against 168,
        // and the call throws.
        if (ret != m_payloadSize + 48u)
        {
          throw new Exception("Incorrect total buffer size (" + m_payloadSize + ", " + oPtr + ", " + ret + ")");
        }
      }
      catch (Exception err)
      {
        throw new Exception(nsClass + err.Message);
      }

      return ret;
    }

    /// <summary>
    /// Makes m_lunCnt match the list. It writes the header using the old m_payloadSize as a
    /// placeholder, appends every LUN, and then overwrites the payload field with the real byte
    /// total.
    /// </summary>
    public int m_setDataIntoBuff(ref byte[] byBuffer, ref int buffOffset, ref int maxLen)
    {
      MethodBase mtdClass = MethodBase.GetCurrentMethod();
      string nsClass = "(SsOneNodeAdaptPortNpivTgt." + mtdClass.Name + ") >> ";

      int ret = 0;

      try
      {
        m_lunCnt = (uint)m_lun.Count;

        ret = 48;

        // Start of this record's header. The payload size is rewritten here once the children are
        // written.
        int ssRetOffs = buffOffset;

        SsConst.m_checkAndResizeXmitBuff(ret, ref byBuffer, ref buffOffset, ref maxLen);

        System.IO.MemoryStream ms = new System.IO.MemoryStream(byBuffer, buffOffset, maxLen);
        System.IO.BinaryWriter ss = new System.IO.BinaryWriter(ms);

        ss.Write(m_payloadSize);
        ss.Write(m_isOnline);
        ss.Write(m_portId);
        ss.Write(m_scsiId);
        ss.Write(m_lunCnt);
        ss.Write(m_reserved);
        ss.Write(m_reserved_1);
        ss.Write(m_reserved_2);
        ss.Write(m_reserved_3);
        ss.Write(m_reserved_4);
        ss.Write(m_wwpn, 0, 8);

        ss.Close();
        ms.Close();

        buffOffset += 48;
        maxLen -= 48;

        if (buffOffset > byBuffer.Length || maxLen < 0)
        {
          throw new Exception("Incorrect write buffer size (" + buffOffset + ", " + byBuffer.Length + ", " + maxLen + ", " + ret + ")");
        }

        // Recounted from the bytes each child actually writes. The check below holds because ret
        // and m_payloadSize add up the same child counts.
        m_payloadSize = 0;
        if (m_lunCnt > 0)
        {
          for (int i = 0; i < m_lunCnt; ++i)
          {
            // m_lun must contain only SsOneNodeAdaptPortNpivTgtLun objects. Any other element
            // causes an InvalidCastException, which is wrapped with this method's prefix.
            SsOneNodeAdaptPortNpivTgtLun bl = (SsOneNodeAdaptPortNpivTgtLun)m_lun[i];

            // Each child writes at the current cursor and moves it forward. Because byBuffer is
            // passed by ref, the payload patch below writes into the array the children ended
            // with.
            int nBuffBytes = bl.m_setDataIntoBuff(ref byBuffer, ref buffOffset, ref maxLen);

            ret += nBuffBytes;
            m_payloadSize += (uint)nBuffBytes;
          }
        }

        if (ret != m_payloadSize + 48u)
        {
          throw new Exception("Incorrect payload length (" + m_payloadSize + ", " + ret + ")");
        }

        // A 4-byte window over the first header field. For example, with three LUNs it replaces
        // the placeholder with 120.
        ms = new System.IO.MemoryStream(byBuffer, ssRetOffs, 4);
        ss = new System.IO.BinaryWriter(ms);

        ss.Write(m_payloadSize);

        ss.Close();
        ms.Close();
      }
      catch (Exception err)
      {
        throw new Exception(nsClass + err.Message);
      }

      return ret;
    }
  }

  /// <summary>
  /// One LUN of an NPIV target: ten uint32 fields, 40 bytes in total, with no byte arrays and no
  /// children.
  /// </summary>
  public class SsOneNodeAdaptPortNpivTgtLun : SsBaseObject
  {
    public uint m_isOnline;
    public uint m_hostNo;
    public uint m_channel;
    public uint m_scsiId;
    public uint m_lun;
    public uint m_reserved;
    public uint m_reserved_1;
    public uint m_reserved_2;
    public uint m_reserved_3;
    public uint m_reserved_4;

    public SsOneNodeAdaptPortNpivTgtLun()
    {
    }

    /// <summary>
    /// a, c, s and l fill m_hostNo, m_channel, m_scsiId and m_lun, in that order.
    /// </summary>
    public SsOneNodeAdaptPortNpivTgtLun(uint isOnline, uint a, uint c, uint s, uint l)
    {
      m_isOnline = isOnline;
      m_hostNo = a;
      m_channel = c;
      m_scsiId = s;
      m_lun = l;
    }

    /// <summary>
    /// Requires at least 40 bytes and always returns 40. The parent target uses that value to step
    /// to the next LUN.
    /// </summary>
    public int m_getDataFromBuff(byte[] byBuffer, int offset, int nBytes)
    {
      MethodBase mtdClass = MethodBase.GetCurrentMethod();
      string nsClass = "(SsOneNodeAdaptPortNpivTgtLun." + mtdClass.Name + ") >> ";

      int ret = 0;

      try
      {
        // This check stops the reads below from running past the end of the window.
        if (nBytes < 40)
        {
          throw new Exception("Incorrect buffer size " + nBytes);
        }

        System.IO.MemoryStream ms = new System.IO.MemoryStream(byBuffer, offset, nBytes);
        System.IO.BinaryReader ss = new System.IO.BinaryReader(ms);

        m_isOnline = ss.ReadUInt32();
        m_hostNo = ss.ReadUInt32();
        m_channel = ss.ReadUInt32();
        m_scsiId = ss.ReadUInt32();
        m_lun = ss.ReadUInt32();
        m_reserved = ss.ReadUInt32();
        m_reserved_1 = ss.ReadUInt32();
        m_reserved_2 = ss.ReadUInt32();
        m_reserved_3 = ss.ReadUInt32();
        m_reserved_4 = ss.ReadUInt32();

        ss.Close();
        ms.Close();

        ret = 40;
      }
      catch (Exception err)
      {
        throw new Exception(nsClass + err.Message);
      }

      return ret;
    }

    /// <summary>
    /// Writes the 40 bytes at buffOffset, then advances buffOffset and reduces maxLen by 40. The
    /// parent target adds the returned 40 to its payload size.
    /// </summary>
    public int m_setDataIntoBuff(ref byte[] byBuffer, ref int buffOffset, ref int maxLen)
    {
      MethodBase mtdClass = MethodBase.GetCurrentMethod();
      string nsClass = "(SsOneNodeAdaptPortNpivTgtLun." + mtdClass.Name + ") >> ";

      int ret = 0;

      try
      {
        ret = 40;

        SsConst.m_checkAndResizeXmitBuff(ret, ref byBuffer, ref buffOffset, ref maxLen);

        System.IO.MemoryStream ms = new System.IO.MemoryStream(byBuffer, buffOffset, maxLen);
        System.IO.BinaryWriter ss = new System.IO.BinaryWriter(ms);

        ss.Write(m_isOnline);
        ss.Write(m_hostNo);
        ss.Write(m_channel);
        ss.Write(m_scsiId);
        ss.Write(m_lun);
        ss.Write(m_reserved);
        ss.Write(m_reserved_1);
        ss.Write(m_reserved_2);
        ss.Write(m_reserved_3);
        ss.Write(m_reserved_4);

        ss.Close();
        ms.Close();

        buffOffset += 40;
        maxLen -= 40;

        if (buffOffset > byBuffer.Length || maxLen < 0)
        {
          throw new Exception("Incorrect SsOneHostAdaptPortNpivTgtLun write buffer size (" + buffOffset + ", " + byBuffer.Length + ", " + maxLen + ", " + ret + ")");
        }
      }
      catch (Exception err)
      {
        throw new Exception(nsClass + err.Message);
      }

      return ret;
    }
  }

  /// <summary>
  /// A SCSI device: a 120-byte header (sixteen uint32 fields, a 16-byte WWID, an 8-byte serial and
  /// a 32-byte inquiry string). After the header come m_lunAliasCnt LUN alias records of 56 bytes
  /// each, and then m_clientAttCnt client attachment records. The reader depends on that order.
  /// </summary>
  public class SsOneNodeScsiDev : SsBaseObject
  {
    public uint m_payloadSize;
    public uint m_osDevId;
    public uint m_blkSize;
    public uint m_devType;
    public uint m_capacity;
    public uint m_currActiveAlias;
    public uint m_lunAliasCnt;
    public uint m_clientAttCnt;
    public uint m_reserved;
    public uint m_reserved_1;
    public uint m_reserved_2;
    public uint m_reserved_3;
    public uint m_reserved_4;
    public uint m_reserved_5;
    public uint m_reserved_6;
    public uint m_reserved_7;
    public byte[] m_devWwid = new byte[16];
    public byte[] m_devSn = new byte[8];
    /// <summary>
    /// All 32 bytes are stored and written back, but m_szInqStr is built from only the first 28.
    /// </summary>
    public byte[] m_inqStrCharArray = new byte[32];
    public string m_szDevWwid = "";
    public string m_szDevSn = "";
    public string m_szInqStr = "";

    /// <summary>
    /// Empties both child lists. Field initializers run before the constructor body, so the lists
    /// exist when the constructors call this.
    /// </summary>
    public void m_cleanupArrayLists()
    {
      m_lunAlias.Clear();
      m_clientAtt.Clear();
    }

    public ArrayList m_lunAlias = new ArrayList();
    public ArrayList m_clientAtt = new ArrayList();

    public SsOneNodeScsiDev()
    {
      m_cleanupArrayLists();
    }

    /// <summary>
    /// Sets only the text forms of WWID and serial. The byte arrays that m_setDataIntoBuff writes
    /// stay zero.
    /// </summary>
    public SsOneNodeScsiDev(uint devId, string devWwid, string devSn)
    {
      m_cleanupArrayLists();
      m_osDevId = devId;
      m_szDevWwid = devWwid;
      m_szDevSn = devSn;
    }

    /// <summary>
    /// Decodes the 120-byte header, then the aliases, then the client attachments, and checks the
    /// total against 120 + m_payloadSize. Children are appended to lists that are not cleared here.
    /// </summary>
    public int m_getDataFromBuff(byte[] byBuffer, int offset, int nBytes)
    {
      MethodBase mtdClass = MethodBase.GetCurrentMethod();
      string nsClass = "(SsOneNodeScsiDev." + mtdClass.Name + ") >> ";

      int ret = 0;

      try
      {
        if (nBytes < 120)
        {
          throw new Exception("Incorrect buffer size " + nBytes);
        }

        System.IO.MemoryStream ms = new System.IO.MemoryStream(byBuffer, offset, nBytes);
        System.IO.BinaryReader ss = new System.IO.BinaryReader(ms);

        m_payloadSize = ss.ReadUInt32();
        m_osDevId = ss.ReadUInt32();
        m_blkSize = ss.ReadUInt32();
        m_devType = ss.ReadUInt32();
        m_capacity = ss.ReadUInt32();
        m_currActiveAlias = ss.ReadUInt32();
        m_lunAliasCnt = ss.ReadUInt32();
        m_clientAttCnt = ss.ReadUInt32();
        m_reserved = ss.ReadUInt32();
        m_reserved_1 = ss.ReadUInt32();
        m_reserved_2 = ss.ReadUInt32();
        m_reserved_3 = ss.ReadUInt32();
        m_reserved_4 = ss.ReadUInt32();
        m_reserved_5 = ss.ReadUInt32();
        m_reserved_6 = ss.ReadUInt32();
        m_reserved_7 = ss.ReadUInt32();
        m_devWwid = ss.ReadBytes(16);
        m_devSn = ss.ReadBytes(8);
        m_inqStrCharArray = ss.ReadBytes(32);

        ss.Close();
        ms.Close();

        // These conversions receive explicit lengths: 16, 8, and 28 of the 32 inquiry bytes.
        m_szDevWwid = SsConst.ssByteArrayToString(m_devWwid, 16);
        m_szDevSn = SsConst.ssByteArrayToString(m_devSn, 8);
        m_szInqStr = SsConst.ssByteArrayToString(m_inqStrCharArray, 28);

        ret = 120;

        // The declared payload must fit after the header. The int-to-uint comparison is done in
        // long, so nBytes of at least 120 cannot wrap.
        if (nBytes - 120 < m_payloadSize)
        {
          throw new Exception("Incorrect buffer payload size (" + nBytes + ", " + m_payloadSize + ")");
        }

        int oPtr = offset + 120;
        int oLen = nBytes - 120;

        if (m_lunAliasCnt > 0)
        {
          ms = new System.IO.MemoryStream(byBuffer, oPtr, oLen);
          ss = new System.IO.BinaryReader(ms);

          // Copies the rest of the window so that alias offsets start at 0.
          byte[] tByBuff = new byte[oLen];

          tByBuff = ss.ReadBytes(oLen);

          ss.Close();
          ms.Close();

          int tOffs = 0;
          int tlen = tByBuff.Length;

          // Each alias consumes 56 bytes. oPtr and oLen are advanced together with the local
          // cursor so the client attachment block can start right after the last alias.
          for (int i = 0; i < m_lunAliasCnt; ++i)
          {
            SsOneNodeScsiDevLunAlias bl = new SsOneNodeScsiDevLunAlias();
            int offs = bl.m_getDataFromBuff(tByBuff, tOffs, tlen);

            tOffs += offs;
            tlen -= offs;

            ret += offs;
            oPtr += offs;
            oLen -= offs;

            if (tOffs > tByBuff.Length || tlen < 0)
            {
              throw new Exception("Incorrect buffer offset (" + i + ", " + tOffs + ", " + tByBuff.Length + ", " + tlen + ")");
            }

            m_lunAlias.Add(bl);
          }
        }

        // Starts at the oPtr left by the alias loop. For example, with two aliases it starts at
        // offset + 120 + 112.
        if (m_clientAttCnt > 0)
        {
          ms = new System.IO.MemoryStream(byBuffer, oPtr, oLen);
          ss = new System.IO.BinaryReader(ms);

          byte[] tByBuff = new byte[oLen];

          tByBuff = ss.ReadBytes(oLen);

          ss.Close();
          ms.Close();

          int tOffs = 0;
          int tlen = tByBuff.Length;

          // Each attachment consumes whatever byte count its own decoder returns. All cursors and
          // ret move by that amount.
          for (int i = 0; i < m_clientAttCnt; ++i)
          {
            SsOneNodeScsiDevClientAtt ca = new SsOneNodeScsiDevClientAtt();
            int offs = ca.m_getDataFromBuff(tByBuff, tOffs, tlen);

            tOffs += offs;
            tlen -= offs;

            ret += offs;
            oPtr += offs;
            oLen -= offs;

            if (tOffs > tByBuff.Length || tlen < 0)
            {
              throw new Exception("Incorrect buffer offset (" + i + ", " + tOffs + ", " + tByBuff.Length + ", " + tlen + ")");
            }

            m_clientAtt.Add(ca);
          }
        }

        // For example, two aliases and no attachments give payload 112 and ret 232. A header whose
        // payload disagrees with the children it describes is rejected.
        if (ret != m_payloadSize + 120u)
        {
          throw new Exception("Incorrect total buffer size (" + m_payloadSize + ", " + oPtr + ", " + ret + ")");
        }
      }
      catch (Exception err)
      {
        throw new Exception(nsClass + err.Message);
      }

      return ret;
    }

    /// <summary>
    /// Writes the header with a placeholder payload size, then every alias, then every client
    /// attachment (the same order the reader expects), and then rewrites the payload size at the
    /// start of the header.
    /// </summary>
    public int m_setDataIntoBuff(ref byte[] byBuffer, ref int buffOffset, ref int maxLen)
    {
      MethodBase mtdClass = MethodBase.GetCurrentMethod();
      string nsClass = "(SsOneNodeScsiDev." + mtdClass.Name + ") >> ";

      int ret = 0;

      try
      {
        // The counts always come from the lists, so any values stored earlier in these fields are
        // overwritten.
        m_lunAliasCnt = (uint)m_lunAlias.Count;
        m_clientAttCnt = (uint)m_clientAtt.Count;

        ret = 120;

        // Header start. The payload size at this position is patched at the end.
        int ssRetOffs = buffOffset;

        SsConst.m_checkAndResizeXmitBuff(ret, ref byBuffer, ref buffOffset, ref maxLen);

        System.IO.MemoryStream ms = new System.IO.MemoryStream(byBuffer, buffOffset, maxLen);
        System.IO.BinaryWriter ss = new System.IO.BinaryWriter(ms);

        ss.Write(m_payloadSize);
        ss.Write(m_osDevId);
        ss.Write(m_blkSize);
        ss.Write(m_devType);
        ss.Write(m_capacity);
        ss.Write(m_currActiveAlias);
        ss.Write(m_lunAliasCnt);
        ss.Write(m_clientAttCnt);
        ss.Write(m_reserved);
        ss.Write(m_reserved_1);
        ss.Write(m_reserved_2);
        ss.Write(m_reserved_3);
        ss.Write(m_reserved_4);
        ss.Write(m_reserved_5);
        ss.Write(m_reserved_6);
        ss.Write(m_reserved_7);
        ss.Write(m_devWwid, 0, 16);
        ss.Write(m_devSn, 0, 8);
        ss.Write(m_inqStrCharArray, 0, 32);

        ss.Close();
        ms.Close();

        buffOffset += 120;
        maxLen -= 120;

        if (buffOffset > byBuffer.Length || maxLen < 0)
        {
          throw new Exception("Incorrect write buffer size (" + buffOffset + ", " + byBuffer.Length + ", " + maxLen + ", " + ret + ")");
        }

        // Rebuilt from the bytes the children write. Its value before this point is only a
        // placeholder in the header.
        m_payloadSize = 0;
        if (m_lunAliasCnt > 0)
        {
          for (int i = 0; i < m_lunAliasCnt; ++i)
          {
            // m_lunAlias must contain only SsOneNodeScsiDevLunAlias objects, or the cast throws
            // and the failure is wrapped.
            SsOneNodeScsiDevLunAlias bl = (SsOneNodeScsiDevLunAlias)m_lunAlias[i];

            int nBuffBytes = bl.m_setDataIntoBuff(ref byBuffer, ref buffOffset, ref maxLen);

            ret += nBuffBytes;
            m_payloadSize += (uint)nBuffBytes;
          }
        }

        // Client attachments are written after all aliases, to match the decode order.
        if (m_clientAttCnt > 0)
        {
          for (int i = 0; i < m_clientAttCnt; ++i)
          {
            SsOneNodeScsiDevClientAtt ca = (SsOneNodeScsiDevClientAtt)m_clientAtt[i];

            int nBuffBytes = ca.m_setDataIntoBuff(ref byBuffer, ref buffOffset, ref maxLen);

            ret += nBuffBytes;
            m_payloadSize += (uint)nBuffBytes;
          }
        }

        if (ret != m_payloadSize + 120u)
        {
          throw new Exception("Incorrect payload length (" + m_payloadSize + ", " + ret + ")");
        }

        // Overwrites the first 4 bytes of the header with the total child byte count.
        ms = new System.IO.MemoryStream(byBuffer, ssRetOffs, 4);
        ss = new System.IO.BinaryWriter(ms);

        ss.Write(m_payloadSize);

        ss.Close();
        ms.Close();
      }
      catch (Exception err)
      {
        throw new Exception(nsClass + err.Message);
      }

      return ret;
    }
  }

  /// <summary>
  /// One LUN alias: fourteen uint32 fields, 56 bytes in total, with no byte arrays and no children.
  /// </summary>
  public class SsOneNodeScsiDevLunAlias : SsBaseObject
  {
    public uint m_devState;
    public uint m_outstdCnt;
    public uint m_queDepth;
    public uint m_hostNo;
    public uint m_channel;
    public uint m_scsiId;
    public uint m_lun;
    public uint m_aliasIdx;
    public uint m_reserved;
    public uint m_reserved_1;
    public uint m_reserved_2;
    public uint m_reserved_3;
    public uint m_reserved_4;
    public uint m_reserved_5;

    public SsOneNodeScsiDevLunAlias()
    {
    }

    /// <summary>
    /// a, c, s and l fill m_hostNo, m_channel, m_scsiId and m_lun, in that order. The remaining
    /// fields stay zero.
    /// </summary>
    public SsOneNodeScsiDevLunAlias(uint a, uint c, uint s, uint l)
    {
      m_hostNo = a;
      m_channel = c;
      m_scsiId = s;
      m_lun = l;
    }

    /// <summary>
    /// Requires at least 56 bytes and always returns 56, which the parent device uses to step to
    /// the next alias.
    /// </summary>
    public int m_getDataFromBuff(byte[] byBuffer, int offset, int nBytes)
    {
      MethodBase mtdClass = MethodBase.GetCurrentMethod();
      string nsClass = "(SsOneNodeScsiDevLunAlias." + mtdClass.Name + ") >> ";

      int ret = 0;

      try
      {
        if (nBytes < 56)
        {
          throw new Exception("Incorrect buffer size " + nBytes);
        }

        System.IO.MemoryStream ms = new System.IO.MemoryStream(byBuffer, offset, nBytes);
        System.IO.BinaryReader ss = new System.IO.BinaryReader(ms);

        m_devState = ss.ReadUInt32();
        m_outstdCnt = ss.ReadUInt32();
        m_queDepth = ss.ReadUInt32();
        m_hostNo = ss.ReadUInt32();
        m_channel = ss.ReadUInt32();
        m_scsiId = ss.ReadUInt32();
        m_lun = ss.ReadUInt32();
        m_aliasIdx = ss.ReadUInt32();
        m_reserved = ss.ReadUInt32();
        m_reserved_1 = ss.ReadUInt32();
        m_reserved_2 = ss.ReadUInt32();
        m_reserved_3 = ss.ReadUInt32();
        m_reserved_4 = ss.ReadUInt32();
        m_reserved_5 = ss.ReadUInt32();

        ss.Close();
        ms.Close();

        ret = 56;
      }
      catch (Exception err)
      {
        throw new Exception(nsClass + err.Message);
      }

      return ret;
    }

    /// <summary>
    /// Writes the 56 bytes at buffOffset, then advances buffOffset and reduces maxLen by 56. The
    /// parent device adds the returned 56 to its payload size.
    /// </summary>
    public int m_setDataIntoBuff(ref byte[] byBuffer, ref int buffOffset, ref int maxLen)
    {
      MethodBase mtdClass = MethodBase.GetCurrentMethod();
      string nsClass = "(SsOneNodeScsiDevLunAlias." + mtdClass.Name + ") >> ";

      int ret = 0;

      try
      {
        ret = 56;

        SsConst.m_checkAndResizeXmitBuff(ret, ref byBuffer, ref buffOffset, ref maxLen);

        System.IO.MemoryStream ms = new System.IO.MemoryStream(byBuffer, buffOffset, maxLen);
        System.IO.BinaryWriter ss = new System.IO.BinaryWriter(ms);

        ss.Write(m_devState);
        ss.Write(m_outstdCnt);
        ss.Write(m_queDepth);
        ss.Write(m_hostNo);
        ss.Write(m_channel);
        ss.Write(m_scsiId);
        ss.Write(m_lun);
        ss.Write(m_aliasIdx);
        ss.Write(m_reserved);
        ss.Write(m_reserved_1);
        ss.Write(m_reserved_2);
        ss.Write(m_reserved_3);
        ss.Write(m_reserved_4);
        ss.Write(m_reserved_5);

        ss.Close();
        ms.Close();

        buffOffset += 56;
        maxLen -= 56;

        if (buffOffset > byBuffer.Length || maxLen < 0)
        {
          throw new Exception("Incorrect SsOneNodeScsiDevLunAlias write buffer size (" + buffOffset + ", " + byBuffer.Length + ", " + maxLen + ", " + ret + ")");
        }
      }
      catch (Exception err)
      {
        throw new Exception(nsClass + err.Message);
      }

      return ret;
    }
  }
}
