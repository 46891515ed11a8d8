using System;
using System.Net.Sockets;
using System.IO;

namespace SimSANs_v4_Common
{
	/// <summary>
	/// Wire layout is a 168-byte header followed by m_payloadLen payload bytes. The header holds 22
	/// little-endian uints (88 bytes), then two 8-byte fields and a 64-byte field.
	/// </summary>
	public class SsPacket 
	{
		public uint		m_cmndId ;
		public uint		m_cmndCode ;
		public uint		m_payloadLen ;
		public uint		m_flags ;
		public uint		m_connType ;
		public uint		m_conClientId ;
		public uint		m_engClientId ;
		public uint		m_timeout ;
		public uint		m_status ;
		public uint		m_reason ;
		public uint		m_cmndSrc ;
		public uint		m_reserved ;
		public uint		m_reserved_1 ;
		public uint		m_reserved_2 ;
		public uint		m_reserved_3 ;
		public uint		m_reserved_4 ;
		public uint		m_reserved_5 ;
		public uint		m_reserved_6 ;
		public uint		m_reserved_7 ;
		public uint		m_reserved_8 ;
		public uint		m_reserved_9 ;
		public uint		m_reserved_10 ;
		public byte[]	m_reserved_11 = new byte[8] ;
		public byte[]	m_reserved_12 = new byte[8] ;
		public byte[]	m_dummyName = new byte[64] ;
		
		// Variables for individual command buffer
		public byte[]	m_xmitBuff ;
		public int		m_xmitBuffLen ;
		public int		m_cmndQueueState ;
		public int		m_prevQueueState ;

		public SsPacket()
		{
		}

		public SsPacket( uint cmndId, uint cmndCode, uint flags, uint connType, uint conClientId, uint engClientId, uint timeout, 
			uint cmdSrc )
		{
			try
			{
				// A freshly built command carries only the 168-byte header, with no payload.
				m_xmitBuffLen = 168 ;
				m_xmitBuff = new byte[m_xmitBuffLen] ;
				
				m_cmndId			= cmndId;
				m_cmndCode			= cmndCode ;
				m_flags				= flags;
				m_connType			= connType ;
				m_conClientId		= conClientId ;
				m_engClientId		= engClientId ;
				m_timeout			= timeout ;
				m_cmndSrc			= cmdSrc;
 			}
			catch(Exception e)
			{
				throw new Exception( "(SsPacket."+e.TargetSite.Name+") >> "+e.Message );
			}
		}
		
	    /// <summary>
	    /// Returns 168 plus m_payloadLen. Throws when the buffer holds less than that.
	    /// </summary>
	    public int m_getDataFromBuff(byte[] byBuffer, int offset, int nBytes)
		{
			int rcvdPktLen = 0;
			try
			{
 				if( nBytes < 168 )
				{ 
					throw new Exception("Incorrect buffer size "+nBytes);
				}

				MemoryStream currCmnd = new MemoryStream( byBuffer, offset, nBytes);
				BinaryReader currCmndReader = new BinaryReader( currCmnd );
				m_cmndId = currCmndReader.ReadUInt32();
				m_cmndCode = currCmndReader.ReadUInt32();
				m_payloadLen = currCmndReader.ReadUInt32();
				m_flags = currCmndReader.ReadUInt32();
				m_connType = currCmndReader.ReadUInt32();
				m_conClientId = currCmndReader.ReadUInt32();
				m_engClientId = currCmndReader.ReadUInt32();
				m_timeout = currCmndReader.ReadUInt32();
				m_status = currCmndReader.ReadUInt32();
				m_reason = currCmndReader.ReadUInt32();
				m_cmndSrc = currCmndReader.ReadUInt32();
				m_reserved = currCmndReader.ReadUInt32();
				m_reserved_1 = currCmndReader.ReadUInt32();
				m_reserved_2 = currCmndReader.ReadUInt32();
				m_reserved_3 = currCmndReader.ReadUInt32();
				m_reserved_4 = currCmndReader.ReadUInt32();
				m_reserved_5 = currCmndReader.ReadUInt32();
				m_reserved_6 = currCmndReader.ReadUInt32();
				m_reserved_7 = currCmndReader.ReadUInt32();
				m_reserved_8 = currCmndReader.ReadUInt32();
				m_reserved_9 = currCmndReader.ReadUInt32();
				m_reserved_10 = currCmndReader.ReadUInt32();
				m_reserved_11 = currCmndReader.ReadBytes(8);
				m_reserved_12 = currCmndReader.ReadBytes(8);
				m_dummyName = currCmndReader.ReadBytes(64);
				
				currCmndReader.Close();
				currCmnd.Close();
				
				if( (nBytes-168) < m_payloadLen)
				{
					throw new Exception("Incorrect payload size ("+nBytes+", "+m_payloadLen+")");
				}
				rcvdPktLen = (int)m_payloadLen + 168;
			}
			catch(Exception e)
			{
				throw new Exception("(SsPacket."+e.TargetSite.Name+") >> "+e.Message);
			}
			return rcvdPktLen;
		}
	  
		/// <summary>
		/// Writes the header only. Any payload bytes past 168 are left as they are.
		/// </summary>
		public int m_setDataIntoBuff()
		{
			int buffLen = 0;
			try
			{
				if(m_xmitBuff == null || m_xmitBuffLen <= 0)
				{
					throw new Exception("xmitBuff is not ready");
				}

				buffLen = 168;
 				if(buffLen > m_xmitBuffLen)
				{
					throw new Exception( "Buffer overflow ("+buffLen+", "+m_xmitBuffLen+")" );
				}

				MemoryStream cmnd = new MemoryStream( m_xmitBuff, 0, buffLen);
				BinaryWriter cmndWriter = new BinaryWriter( cmnd);
				cmndWriter.Write( m_cmndId );
				cmndWriter.Write( m_cmndCode );
				cmndWriter.Write( m_payloadLen );
				cmndWriter.Write( m_flags );				
				cmndWriter.Write( m_connType );					
				cmndWriter.Write( m_conClientId );
				cmndWriter.Write( m_engClientId );
				cmndWriter.Write( m_timeout );	
				cmndWriter.Write( m_status );	
				cmndWriter.Write( m_reason );
				cmndWriter.Write( m_cmndSrc );
				cmndWriter.Write( m_reserved );
				cmndWriter.Write( m_reserved_1 );
				cmndWriter.Write( m_reserved_2 );
				cmndWriter.Write( m_reserved_3 );
				cmndWriter.Write( m_reserved_4 );
				cmndWriter.Write( m_reserved_5 );
				cmndWriter.Write( m_reserved_6 );
				cmndWriter.Write( m_reserved_7 );
				cmndWriter.Write( m_reserved_8 );
				cmndWriter.Write( m_reserved_9 );
				cmndWriter.Write( m_reserved_10 );
				cmndWriter.Write( m_reserved_11, 0, 8 );
				cmndWriter.Write( m_reserved_12, 0, 8 );
				cmndWriter.Write( m_dummyName, 0, 64 );
			
				cmndWriter.Close();
				cmnd.Close();
			}
			catch(Exception e)
			{
				throw new Exception("(SsPacket."+e.TargetSite.Name+") >> "+e.Message);
			}
			return buffLen;
		}

		/// <summary>
		/// The source arrays must hold at least 8, 8 and 64 bytes, and srcBuff must hold
		/// m_payloadLen bytes at srcPktPayloadOffset. Otherwise Array.Copy throws.
		/// </summary>
		public void m_setFwdBuff(SsPacket srcPkt, byte[] srcBuff, int srcPktPayloadOffset)
		{
			m_cmndId 		= srcPkt.m_cmndId;
			m_cmndCode		= srcPkt.m_cmndCode;
			m_payloadLen	= srcPkt.m_payloadLen;
			// The forwarded command is executed on the receiving side,
			// so the forward flag is added to the source flags.
			m_flags			= srcPkt.m_flags | 4;
			m_connType		= srcPkt.m_connType;
			m_conClientId	= srcPkt.m_conClientId;
			m_engClientId	= srcPkt.m_engClientId;
			m_timeout		= srcPkt.m_timeout;
			m_status		= srcPkt.m_status;
			m_reason		= srcPkt.m_reason;
			m_cmndSrc		= srcPkt.m_cmndSrc;
			m_reserved		= srcPkt.m_reserved;
			m_reserved_1	= srcPkt.m_reserved_1;
			m_reserved_2	= srcPkt.m_reserved_2;
			m_reserved_3	= srcPkt.m_reserved_3;
			m_reserved_4	= srcPkt.m_reserved_4;
			m_reserved_5	= srcPkt.m_reserved_5;
			m_reserved_6	= srcPkt.m_reserved_6;
			m_reserved_7	= srcPkt.m_reserved_7;
			m_reserved_8	= srcPkt.m_reserved_8;
			m_reserved_9	= srcPkt.m_reserved_9;
			m_reserved_10	= srcPkt.m_reserved_10;
			Array.Copy(srcPkt.m_reserved_11, m_reserved_11, 8);
			Array.Copy(srcPkt.m_reserved_12,  m_reserved_12, 8);
			Array.Copy(srcPkt.m_dummyName, m_dummyName, 64);
			
			// Example: a payload of 32 bytes gives a 200-byte buffer.
			m_xmitBuffLen	= (int) m_payloadLen + 168;
			m_xmitBuff = new byte[m_xmitBuffLen];
		
			MemoryStream cmnd = new MemoryStream( m_xmitBuff, 0, 168);
			BinaryWriter cmndWriter = new BinaryWriter( cmnd);
			cmndWriter.Write( m_cmndId );
			cmndWriter.Write( m_cmndCode );
			cmndWriter.Write( m_payloadLen );
			cmndWriter.Write( m_flags );				
			cmndWriter.Write( m_connType );					
			cmndWriter.Write( m_conClientId );
			cmndWriter.Write( m_engClientId );
			cmndWriter.Write( m_timeout );	
			cmndWriter.Write( m_status );	
			cmndWriter.Write( m_reason );
			cmndWriter.Write( m_cmndSrc );
			cmndWriter.Write( m_reserved );
			cmndWriter.Write( m_reserved_1 );
			cmndWriter.Write( m_reserved_2 );
			cmndWriter.Write( m_reserved_3 );
			cmndWriter.Write( m_reserved_4 );
			cmndWriter.Write( m_reserved_5 );
			cmndWriter.Write( m_reserved_6 );
			cmndWriter.Write( m_reserved_7 );
			cmndWriter.Write( m_reserved_8 );
			cmndWriter.Write( m_reserved_9 );
			cmndWriter.Write( m_reserved_10 );
			cmndWriter.Write( m_reserved_11, 0, 8 );
			cmndWriter.Write( m_reserved_12, 0, 8 );
			cmndWriter.Write( m_dummyName, 0, 64 );
		
			cmndWriter.Close();
			cmnd.Close();
			Array.Copy( srcBuff, srcPktPayloadOffset, m_xmitBuff, 168, (int)m_payloadLen);
		}
	}
}
