/*
 * Holds one fabric login record for a switch module port and moves it to and from a communications
 * buffer as a fixed 40-byte little-endian block. m_getDataFromBuff reads six 32-bit words, then
 * the WWPN and MAC bytes, and rebuilds the string forms from those bytes. m_setDataIntoBuff writes
 * the same fields in the same order, then advances the caller's offset and remaining length by 40.
 * Both methods report a failure as an exception whose message is prefixed with the class and
 * method name.
 */
using System;
using System.IO;
using System.Reflection;

namespace SimSANs_v4_Common
{
    /// <summary>
    ///  SsSwModPortLogins - Fabric logins for a specific HW switch module port
    /// </summary>
    [Serializable()]
    public class SsSanSwModPortLogin : SsBaseObject
    {
        /// <summary>
        /// Field order below matches the wire order; the six uint fields take the first 24 of the
        /// 40 bytes, and the WWPN and MAC arrays fill the rest.
        /// </summary>
        public uint m_portId;
        public uint m_portFunc;
        public uint m_reserved;
        public uint m_reserved_1;
        public uint m_reserved_2;
        public uint m_reserved_3;
        public byte[] m_wwpn = new byte[SsConst.SS_WWN_SIZE];
        public byte[] m_mac = new byte[8];

        public string m_szWwpn = "";
        public string m_szMac = "";

        public SsSanSwModPortLogin()
        {
        }

        /// <summary>
        /// Only the string forms are set here; the byte arrays that m_setDataIntoBuff writes keep
        /// their zero-filled defaults unless assigned directly.
        /// </summary>
        public SsSanSwModPortLogin(uint portId, uint portFunc, string wwpn, string mac)
        {
            m_portId = portId;
            m_portFunc = portFunc;
            m_szWwpn = wwpn;
            m_szMac = mac;
        }

        /// <summary>
        ///  Get data from communications transfer buffer
        /// </summary>
        public int m_getDataFromBuff(byte[] byBuffer, int offset, int nBytes)
        {
            MethodBase currentMethodName = MethodInfo.GetCurrentMethod();
            String errNameStr = "(SsSanSwModPortLogin." + currentMethodName.Name +
                                                                        ") >> ";
            int retLen = 0;

            try
            {
                // A record is always 40 bytes, so a shorter window is rejected before anything is
                // read; a longer window is allowed, and only its first 40 bytes are consumed.
                if (nBytes < 40) {
                    throw (new Exception("Incorrect buffer size " + nBytes));
                }

                // read data from the communications receive buffer
                //
                MemoryStream msRead = new MemoryStream(byBuffer, offset, nBytes);
                BinaryReader brRead = new BinaryReader(msRead);

                m_portId = brRead.ReadUInt32();
                m_portFunc = brRead.ReadUInt32();

                m_reserved = brRead.ReadUInt32();
                m_reserved_1 = brRead.ReadUInt32();
                m_reserved_2 = brRead.ReadUInt32();
                m_reserved_3 = brRead.ReadUInt32();

                m_wwpn = brRead.ReadBytes(SsConst.SS_WWN_SIZE);
                m_mac = brRead.ReadBytes(8);

                brRead.Close();
                msRead.Close();

                // The strings are rebuilt from the bytes just read, so after a read they match the
                // received binary fields.
                m_szWwpn = SsConst.ssWwnToString(m_wwpn);
                m_szMac = SsConst.ssMacToString(m_mac);

                retLen = 40;
            }
            catch (Exception e)
            {
                // Any exception is rethrown with only its message, prefixed by the class and
                // method name; this includes one from the stream constructor when offset plus
                // nBytes runs past the array.
                throw (new Exception(errNameStr + e.Message));
            }

            return retLen;
        }

        /// <summary>
        ///  Write HW switch module port parse object into communications transfer buffer
        /// </summary>
        public int m_setDataIntoBuff(ref byte[] byBuffer, ref int buffOffset, ref int maxLen)
        {
            MethodBase currentMethodName = MethodInfo.GetCurrentMethod();
            String errNameStr = "(SsSanSwModPortLogin." + currentMethodName.Name +
                                                                        ") >> ";
            int xmitLen = 0;

            try
            {
                // The record size is fixed, so this is both the space requested and the value
                // returned for the caller to add to its running length.
                xmitLen = 40;

                SsConst.m_checkAndResizeXmitBuff(xmitLen,
                    ref byBuffer, ref buffOffset, ref maxLen);

                // write data into the communications transfer buffer
                //
                MemoryStream msWrite = new MemoryStream(byBuffer,
                                            buffOffset, maxLen);
                BinaryWriter bwWrite = new BinaryWriter(msWrite);

                bwWrite.Write(m_portId);
                bwWrite.Write(m_portFunc);

                bwWrite.Write(m_reserved);
                bwWrite.Write(m_reserved_1);
                bwWrite.Write(m_reserved_2);
                bwWrite.Write(m_reserved_3);

                bwWrite.Write(m_wwpn, 0, SsConst.SS_WWN_SIZE);
                bwWrite.Write(m_mac, 0, 8);

                bwWrite.Close();
                msWrite.Close();

                // now update the communications xmit buffer offset and length
                //
                buffOffset = buffOffset + 40;
                maxLen = maxLen - 40;

                // The offset and remaining length are checked after they are advanced; a failure
                // here, like any other in this block, is rethrown with the method prefix.
                if (buffOffset > byBuffer.Length || maxLen < 0) {
                    throw (new Exception(
                    "Incorrect SsSanSwModPortLogin write buffer size (" + buffOffset +
                            ", " + byBuffer.Length + ", " + maxLen + ", " + xmitLen + ")"));
                }
            }
            catch (Exception e)
            {
                throw (new Exception(errNameStr + e.Message));
            }

            return xmitLen;
        }
    }
}
