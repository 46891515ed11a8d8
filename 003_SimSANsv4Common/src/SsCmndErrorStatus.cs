/*
 * Reads and writes a command error status block: a 32-byte header of eight little-endian unsigned
 * integers (message area length, string length and six reserved words), followed by a padded
 * message area of m_errMsgBufLen bytes. m_setDataIntoBuff works out both lengths from m_errMsg
 * before writing. m_getDataFromBuff checks both lengths against the bytes it is given before it
 * decodes the message. Both return the full block size, header plus message area, and rethrow any
 * exception with the class and method name in front.
 */
using System;
using System.IO;
using System.Reflection;

namespace SimSANs_v4_Common
{
	public class SsCmndErrorStatus
	{
		public const int SIZE_OF_ERR_MSG = SsConst.SIZE_CMND_ERR_HDR ;

		public  uint    m_errMsgBufLen = 0 ;
		public  uint    m_errMsgStrLen = 0 ;
	
        public string m_errMsg = "";

        public uint m_reserved = 0;
        public uint m_reserved_1 = 0;
        public uint m_reserved_2 = 0;
        public uint m_reserved_3 = 0;
        public uint m_reserved_4 = 0;
        public uint m_reserved_5 = 0;

		public SsCmndErrorStatus()
		{
		}

		public SsCmndErrorStatus(String errMsgStr)
		{
			m_errMsg = errMsgStr;
		}
		
		/// <summary>
		/// Throws if fewer than 32 bytes are given, if the header claims a larger message area than
		/// follows it, or if the string length exceeds that area. For nBytes 48, area length 8 and
		/// string length 5, the 8 bytes after the header are read and passed with length 5 to
		/// SsConst.ssByteArrayToString to form m_errMsg, and 40 is returned. With string length 0,
		/// m_errMsg keeps its earlier value.
		/// </summary>
		public int m_getDataFromBuff(byte[] byBuffer, int offset, int nBytes)
		{
			MethodBase currMethod = MethodBase.GetCurrentMethod();
			string dbgMsgHeader = "(SsCmndErrorStatus."+currMethod.Name+") >> ";
			int buffLen = 0;
			try
			{
 				if( nBytes < 32 )
				{ 
					throw new Exception("Incorrect buffer size "+nBytes);
				}
				
				MemoryStream currCmnd = new MemoryStream( byBuffer, offset, nBytes);
				BinaryReader currCmndReader = new BinaryReader( currCmnd );

				m_errMsgBufLen = currCmndReader.ReadUInt32();
				m_errMsgStrLen = currCmndReader.ReadUInt32();
				m_reserved = currCmndReader.ReadUInt32();
				m_reserved_1 = currCmndReader.ReadUInt32();
				m_reserved_2 = currCmndReader.ReadUInt32();
				m_reserved_3 = currCmndReader.ReadUInt32();
				m_reserved_4 = currCmndReader.ReadUInt32();
				m_reserved_5 = currCmndReader.ReadUInt32();


				currCmndReader.Close();
				currCmnd.Close();

				if( (nBytes-32) < m_errMsgBufLen)
				{
					throw new Exception("Incorrect payload size ("+nBytes+", "+m_errMsgBufLen+")");
				}
				if((m_errMsgStrLen > m_errMsgBufLen))
				{
					throw new Exception("Cannot get error message ("+m_errMsgStrLen+", "+m_errMsgBufLen+")");
				}
				if(m_errMsgStrLen > (uint)0)
				{
					MemoryStream byteErrMsgStrm = new MemoryStream( byBuffer, offset+32, nBytes-32);
					BinaryReader byteErrMsgStrReader = new BinaryReader( byteErrMsgStrm );
					byte[] byteErrMsgStr = new byte[m_errMsgBufLen];
				
					byteErrMsgStr = byteErrMsgStrReader.ReadBytes( (int)m_errMsgBufLen );
					byteErrMsgStrReader.Close();
					byteErrMsgStrm.Close();
					
					m_errMsg = SsConst.ssByteArrayToString( byteErrMsgStr, (int)m_errMsgStrLen);	
				}
				buffLen = ((int)m_errMsgBufLen + 32);
			}
			catch(Exception e)
			{
				throw new Exception( dbgMsgHeader + e.Message );
			}
			return buffLen;
		}
		public int m_setDataIntoBuff(ref byte[] byBuffer,ref int buffOffset,ref int maxLen)
		{
			MethodBase currMethod = MethodBase.GetCurrentMethod();
			string dbgMsgHeader = "(SsCmndErrorStatus."+currMethod.Name+") >> ";
			int buffLen = 0;
			try
			{
                byte[] vsrErrMsgByte = null;
				m_errMsgStrLen  = (uint)(m_errMsg.Length);
                if (m_errMsgStrLen > 0)
                {
                    // Rounds the length up to a multiple of 8 and always leaves at least one spare
                    // byte: length 5 gives 8, and length 8 gives 16.
                    m_errMsgBufLen = ((m_errMsgStrLen / 8) + 1) * 8;
                    vsrErrMsgByte = new byte[m_errMsgBufLen];
                    byte[] tmpArray = SsConst.ssStringToByteArray(m_errMsg);
                    Array.Copy(tmpArray, vsrErrMsgByte, (long)(m_errMsgStrLen));
                } 
				buffLen = (32 + (int)(m_errMsgBufLen));
				// The array, offset and available length are passed by reference and the writer
				// uses them after this call. This method's own code never moves buffOffset past
				// the bytes it writes.
				SsConst.m_checkAndResizeXmitBuff( (int)buffLen, ref byBuffer,ref buffOffset,ref maxLen);

                MemoryStream byteCmnd = new MemoryStream(byBuffer, buffOffset, maxLen);
				BinaryWriter byteCmndWriter = new BinaryWriter(byteCmnd);
				byteCmndWriter.Write(m_errMsgBufLen);
				byteCmndWriter.Write(m_errMsgStrLen);
				byteCmndWriter.Write(m_reserved);
				byteCmndWriter.Write(m_reserved_1);
				byteCmndWriter.Write(m_reserved_2);
				byteCmndWriter.Write(m_reserved_3);
				byteCmndWriter.Write(m_reserved_4);
				byteCmndWriter.Write(m_reserved_5);

				if( m_errMsgBufLen > 0 && vsrErrMsgByte != null)
				{
					byteCmndWriter.Write( vsrErrMsgByte, 0, (int)m_errMsgBufLen );
				}
				byteCmndWriter.Close();
				byteCmnd.Close();
			}
			catch(Exception e)
			{
				throw new Exception( dbgMsgHeader + e.Message );
			}
			return buffLen;
		}
	}
}
