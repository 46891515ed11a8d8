/*
 * Builds and parses a session message: a 40-byte header of ten little-endian unsigned integers,
 * followed by the raw bytes of each command packet it carries. To send, m_addNewCmndBuff is called
 * once per packet starting at offset 40, and then m_setDataIntoBuff writes the header into the
 * first 40 bytes. The header comes last because the command count and total length are known only
 * after every append. m_getDataFromBuff checks an incoming header against the bytes received, and
 * m_buildSessAck makes a header-only reply for the same session id.
 */
using System;
using System.Reflection;
using System.Net.Sockets;
using System.IO;

namespace SimSANs_v4_Common
{
	public class SsSession 
	{
		public const uint	SIGNATURE			= SsConst.SS_SESS_SIG ;
		public const uint	SIGNATURE_ACK		= SsConst.SS_SESS_ACK_SIG ;
		public const int	SS_SESSION_FIX_SIZE	= SsConst.SIZE_SESS_HDR ;

		/// <summary>
		/// Default signature for outgoing sessions. m_buildSessAck puts a different value in
		/// replies, and SsSessionControl tests for that value so it never times out a reply.
		/// </summary>
		public uint		m_signature = 0x5185A004 ;
		public uint		m_sessId ;
		public uint		m_cmndCnt ;
		public uint		m_allPktLen ;	// Aggregate Length of all Commands
		public uint		m_timeout ;
		public uint		m_reserved ;
		public uint		m_reserved_1 ;
		public uint		m_reserved_2 ;
		public uint		m_reserved_3 ;
		public uint		m_reserved_4 ;
		
		// Variables for all commands
		public byte[]	m_xmitBuffAll = new byte[40] ;
		public int		m_xmitBuffLenAll = 40 ;	// Setting to session header length; including aggregate of all commands
		
		public SsSession()
		{
		}

		public SsSession(uint sessId, uint timeout)
		{
			m_sessId = sessId;
			m_timeout = timeout;
		}
		
		public int m_setDataIntoBuff()
		{
			MethodBase currMethod = MethodBase.GetCurrentMethod();
			string dbgMsgHeader = "(SsSession."+currMethod.Name+") >> ";
			int buffLen = 0;
			try
			{
				if(m_xmitBuffAll == null || m_xmitBuffLenAll <= 0)
				{
					throw new Exception("xmitBuffAll is not ready");
				}

				buffLen = 40;
 				if(buffLen > m_xmitBuffLenAll)
				{
					throw new Exception( "Buffer overflow ("+buffLen+", "+m_xmitBuffLenAll+")" );
				}
				
				MemoryStream sessHdrBuff = new MemoryStream( m_xmitBuffAll, 0, buffLen );
				BinaryWriter sessHdrWriter = new BinaryWriter( sessHdrBuff );
 				sessHdrWriter.Write( m_signature );
				sessHdrWriter.Write( m_sessId );
				sessHdrWriter.Write( m_cmndCnt );
				sessHdrWriter.Write( m_allPktLen );
				sessHdrWriter.Write( m_timeout );
				sessHdrWriter.Write( m_reserved );
				sessHdrWriter.Write( m_reserved_1 );
				sessHdrWriter.Write( m_reserved_2 );
				sessHdrWriter.Write( m_reserved_3 );
				sessHdrWriter.Write( m_reserved_4 );
			
				sessHdrWriter.Close();
				sessHdrBuff.Close();
			}
			catch(Exception e)
			{
				throw new Exception( dbgMsgHeader + e.Message );
			}
			return buffLen;
		}

		/// <summary>
		/// Does nothing if the packet has no usable buffer. The final check holds only if offset
		/// started at 40 and each call continued where the last one ended: packets of 168 and 208
		/// bytes move offset from 40 to 208 to 416, and 376 plus 40 is 416.
		/// </summary>
		public void m_addNewCmndBuff( SsPacket newCmndPkt, ref int offset )
		{
			try
			{
				if( newCmndPkt.m_xmitBuff != null 
					&& newCmndPkt.m_xmitBuffLen > 0 
					&& (newCmndPkt.m_xmitBuff).Length >= newCmndPkt.m_xmitBuffLen)
				{
					MemoryStream ncPktBuff = new MemoryStream( newCmndPkt.m_xmitBuff, 0, newCmndPkt.m_xmitBuffLen );
					int bytesCntAvail = (m_xmitBuffAll.Length - offset);
					int bytesReadCnt = 0;
					int thisPktLen = 0;
					
					// The buffer and available count are passed by reference so this call can
					// change them to make room for the packet before the copy loop runs.
					SsConst.m_checkAndResizeXmitBuff( (int)ncPktBuff.Length, ref m_xmitBuffAll, ref offset, ref bytesCntAvail );
					
					while( (bytesReadCnt = ncPktBuff.Read( m_xmitBuffAll, offset, bytesCntAvail)) > 0)
					{
						offset += bytesReadCnt;
						bytesCntAvail -= bytesReadCnt;
						thisPktLen += bytesReadCnt;
					}
					
					m_xmitBuffLenAll = offset;
					m_cmndCnt++;
					m_allPktLen += (uint)thisPktLen;

					ncPktBuff.Close();
				
					if(m_xmitBuffLenAll != (m_allPktLen+40u))
					{
						throw new Exception("Buffer overrun ("+m_xmitBuffLenAll+", "+m_allPktLen+")");
					}
				}
			}
			catch(Exception e)
			{
				throw new Exception("(SsSession."+e.TargetSite.Name+") >> "+e.Message);
			}
		}
		
		/// <summary>
		/// Parses only the header. For nBytes 500 and total command length 376 it returns 416, and
		/// it throws if the commands claim more bytes than follow the header.
		/// </summary>
		public int m_getDataFromBuff(byte[] byBuffer, int offset, int nBytes)
		{
			int rcvdPktLen = 0;
			try
			{
				if(nBytes < 40)
				{ 
					throw new Exception("Incorrect buffer size "+nBytes);
				}
				
				MemoryStream sessHdrBuff = new MemoryStream( byBuffer, offset, nBytes);
				BinaryReader sessHdrReader = new BinaryReader( sessHdrBuff );
				m_signature = sessHdrReader.ReadUInt32();
				m_sessId = sessHdrReader.ReadUInt32();
				m_cmndCnt = sessHdrReader.ReadUInt32();
				m_allPktLen = sessHdrReader.ReadUInt32();
				m_timeout = sessHdrReader.ReadUInt32();
				m_reserved = sessHdrReader.ReadUInt32();
				m_reserved_1 = sessHdrReader.ReadUInt32();
				m_reserved_2 = sessHdrReader.ReadUInt32();
				m_reserved_3 = sessHdrReader.ReadUInt32();
				m_reserved_4 = sessHdrReader.ReadUInt32();
				
				sessHdrReader.Close();
				sessHdrBuff.Close();

				if( (nBytes-40) < m_allPktLen)
				{
					throw new Exception("Incorrect payload size ("+nBytes+", "+m_allPktLen+")");
				}
				rcvdPktLen = (int)m_allPktLen + 40;
			}
			catch(Exception e)
			{
				throw new Exception("(SsSession."+e.TargetSite.Name+") >> "+e.Message);
			}
			return rcvdPktLen;
		}
		
		/// <summary>
		/// The reply keeps the default 40-byte buffer, so serializing it gives a header with zero
		/// commands and zero length.
		/// </summary>
		public SsSession m_buildSessAck()
		{
			MethodBase currMethod = MethodBase.GetCurrentMethod();
			string dbgMsgHeader = "(SsSession."+currMethod.Name+") >> ";
			
			SsSession respSess = null; 
			try
			{
				respSess = new SsSession();
				respSess.m_signature = 0x15580A40;
				respSess.m_sessId = m_sessId;
				respSess.m_cmndCnt = 0;
				respSess.m_allPktLen = 0;
				respSess.m_timeout = 0;
			}
			catch(Exception e)
			{
				throw new Exception( dbgMsgHeader + e.Message );
			}
			return respSess;
		}
	}
}
