/*
 * Holds one command packet: a fixed 168-byte header plus an optional payload of m_payloadLen
 * bytes. The header is written and parsed in field order as 22 little-endian unsigned integers,
 * then two 8-byte fields and one 64-byte field. The constructor sizes m_xmitBuff for the header
 * alone and m_setDataIntoBuff fills it, while m_setFwdBuff rebuilds it as header plus a payload
 * copied from a received buffer. m_getDataFromBuff parses only the header and leaves the payload
 * in the caller's buffer. The queue-state fields are not sent; SsSessionControl uses them to track
 * a command from queued to sent to removed.
 */
using System;
using System.Net.Sockets;
using System.IO;

namespace SimSANs_v4_Common
{
	public class SsPacket 
	{
		public uint		m_cmndId ;
		public uint		m_cmndCode ;
		public uint		m_payloadLen ;
		/// <summary>
		/// Bit 1 lets m_compOstdCmnd complete a queued command, bits 2 and 4 make m_startNewCmnd
		/// drop the command from its queue once sent, and m_setFwdBuff sets bit 4.
		/// </summary>
		public uint		m_flags ;
		public uint		m_connType ;
		public uint		m_conClientId ;
		public uint		m_engClientId ;
		/// <summary>
		/// While the command waits for completion, SsSessionControl.m_detectCmndTimeout lowers this
		/// by one per call and drops the command after it has reached zero.
		/// </summary>
		public uint		m_timeout ;
		public uint		m_status ;
		public uint		m_reason ;
		/// <summary>
		/// Must match in m_compOstdCmnd for a completion; a timed-out command with value 1 is also
		/// handed back on the engine control response queue.
		/// </summary>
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
		/// <summary>
		/// The header writers always emit 8, 8 and 64 bytes from these arrays, and m_setFwdBuff
		/// copies into them, so they must stay at least that long.
		/// </summary>
		public byte[]	m_reserved_11 = new byte[8] ;
		public byte[]	m_reserved_12 = new byte[8] ;
		public byte[]	m_dummyName = new byte[64] ;

		// The console's names for the header sizes, flags, connection types, states and command codes
		public const int	SS_PACKET_FIX_SIZE		= SsConst.SIZE_PKT_HDR ;
		public const int	SIZE_OF_RESERVED_11		= SsConst.SIZE_BYTE_8 ;
		public const int	SIZE_OF_RESERVED_12		= SsConst.SIZE_BYTE_8 ;
		public const int	SIZE_OF_DUMMY_NAME		= SsConst.SIZE_BYTE_64 ;

		public const uint	SS_CMND_OK				= SsConst.STATUS_GOOD ;
		public const uint	SS_CMND_ERR				= SsConst.STATUS_FAIL ;
		// reason of a rejected command whose size is wrong; the next free reason code
		public const uint	SS_CMND_BAD_CMND_SIZE	= SsConst.STS_REASON_UNABLE_BAKCONF_SAVE_IT + 1 ;

		/// <summary>
		/// Mask and value are the same constant, so masking m_flags with the first and comparing
		/// with the second is true exactly when every bit of FLAGS_RESPONSE is set.
		/// </summary>
		public const uint	SS_CMND_TYPE_RESPONSE	= SsConst.FLAGS_RESPONSE ;	// mask
		public const uint	SS_CMND_RESPONSE		= SsConst.FLAGS_RESPONSE ;	// value

		// connection type a request arrives with, and the one its reply goes back with
		public const uint	SS_CONNECT_ENGINE		= SsConst.CONN_TYPE_ENG2CON ;
		public const uint	SS_CONNECT_ENGINE_ACK	= SsConst.CONN_TYPE_CON2ENG ;
		public const uint	SS_CONNECT_CONSOLE		= SsConst.CONN_TYPE_AGENT2CON ;
		public const uint	SS_CONNECT_CONSOLE_ACK	= SsConst.CONN_TYPE_CON2AGENT ;

		public const uint	SS_ENGINE_OFFLINE		= SsConst.ENGINE_STATE_OFFLINE ;
		public const uint	SS_ENGINE_RUNNING		= SsConst.ENGINE_STATE_ONLINE ;
		public const uint	SS_ENGINE_PAUSED		= SsConst.ENGINE_STATE_PAUSED ;

		public const uint	SSAPI_COMMAND_LOGIN						= SsConst.CMND_CODE_CLIENT_LOGIN ;
		public const uint	SSAPI_COMMAND_ENGINE_POPULATE			= SsConst.CMND_CODE_POPULATE_ENG ;
		public const uint	SSAPI_COMMAND_LOCK						= SsConst.CMND_CODE_LOCK_ENG ;
		public const uint	SSAPI_COMMAND_UNLOCK					= SsConst.CMND_CODE_UNLOCK_ENG ;
		public const uint	SSAPI_COMMAND_RUN						= SsConst.CMND_CODE_START_ENG ;
		public const uint	SSAPI_COMMAND_PAUSE						= SsConst.CMND_CODE_PAUSE_ENG ;
		public const uint	SSAPI_COMMAND_STOP						= SsConst.CMND_CODE_STOP_ENG ;
		public const uint	SSAPI_COMMAND_LOAD_ONLINE				= SsConst.CMND_CODE_LOAD_ENG_ONLINE ;
		public const uint	SSAPI_COMMAND_LOAD_OFFLINE				= SsConst.CMND_CODE_LOAD_ENG_OFFLINE ;
		public const uint	SSAPI_COMMAND_SAVE_ONLINE_CONFIG		= SsConst.CMND_CODE_SAVE_ENG ;
		public const uint	SSAPI_COMMAND_START_TRACE				= SsConst.CMND_CODE_START_TRACE ;
		public const uint	SSAPI_COMMAND_STOP_TRACE				= SsConst.CMND_CODE_STOP_TRACE ;
		public const uint	SSAPI_COMMAND_COLLECT_TRACE				= SsConst.CMND_CODE_COLLECT_TRACE ;
		public const uint	SSAPI_COMMAND_COLLECT_IOSTATS			= SsConst.CMND_CODE_GET_DEV_IOSTATS ;
		public const uint	SSAPI_COMMAND_ENABLE_SINGLE_IOGEN		= SsConst.CMND_CODE_FAST_COMMIT_ENABLE_IOGEN ;
		public const uint	SSAPI_COMMAND_DISABLE_SINGLE_IOGEN		= SsConst.CMND_CODE_FAST_COMMIT_DISABLE_IOGEN ;
		public const uint	SSAPI_COMMAND_HOST_ASSIGN_NEWLUN		= SsConst.CMND_CODE_FAST_COMMIT_ASSIGN_NEW_DEV ;
		public const uint	SSAPI_COMMAND_HOST_SCAN_SCSI			= SsConst.CMND_CODE_FAST_COMMIT_SCAN_SDEV ;
		public const uint	SSAPI_COMMAND_LU_ADD_NEWLUN				= SsConst.CMND_CODE_FAST_COMMIT_LU_ADD_NEW_LUN ;
		public const uint	SSAPI_COMMAND_TGTLUN_ATTR_CHANGE		= SsConst.CMND_CODE_FAST_COMMIT_LU_CHANGE_ATTR ;
		public const uint	SSAPI_COMMAND_HOSTS_ADDNEWCLIENT		= SsConst.CMND_CODE_FAST_COMMIT_TGT_ADD_NEW_CLIENT ;
		public const uint	SSAPI_COMMAND_HOST_ADDNEWPORT			= SsConst.CMND_CODE_FAST_COMMIT_CLIENT_ADD_PORT ;
		public const uint	SSAPI_COMMAND_IOGEN_ADDNEW				= SsConst.CMND_CODE_FAST_COMMIT_HOST_ADD_NEW_IOGEN ;
		public const uint	SSAPI_COMMAND_IOGEN_ATTR_CHANGES		= SsConst.CMND_CODE_FAST_COMMIT_IOGEN_CHANGE_ATTR ;
		public const uint	SSAPI_COMMAND_HOST_CHANGEQDEPTH			= SsConst.CMND_CODE_FAST_COMMIT_HOST_CHANGE_QDEPTH ;
		public const uint	SSAPI_COMMAND_GET_SNS					= SsConst.CMND_CODE_GET_SNS ;
		public const uint	SSAPI_COMMAND_LOAD_SAVE_TRACE_PORT		= SsConst.CMND_CODE_LOAD_SAVE_TRACE_PORT_SELECTION ;
		public const uint	SSAPI_COMMAND_LOAD_BACKUP_CONFIG_LIST	= SsConst.CMND_CODE_BAKCONF_LOAD_LIST ;
		public const uint	SSAPI_COMMAND_USE_BACKUP_CONFIG			= SsConst.CMND_CODE_BAKCONF_USE_IT ;
		public const uint	SSAPI_COMMAND_SAVE_BACKUP_CONFIG		= SsConst.CMND_CODE_BAKCONF_SAVE_IT ;

		/// <summary>
		/// Typed aliases for the three backup-configuration command codes that also appear above as
		/// constants.
		/// </summary>
		public enum SsPacketTypes : uint
		{
			ENG_LOAD_BACKUP_CONFIG_LIST		= SsConst.CMND_CODE_BAKCONF_LOAD_LIST,
			ENG_USE_SELECTED_BACKUP_CONFIG	= SsConst.CMND_CODE_BAKCONF_USE_IT,
			ENG_SAVE_BACKUP_CONFIG			= SsConst.CMND_CODE_BAKCONF_SAVE_IT
		}

		public enum SsFlagTypes : uint
		{
			REQUEST = SsConst.FLAGS_REQUEST
		}

		public enum SsStatusTypes : uint
		{
			SUCCESS = SsConst.STATUS_GOOD
		}
		
		// Variables for individual command buffer
		public byte[]	m_xmitBuff ;
		/// <summary>
		/// Count of meaningful bytes in m_xmitBuff: 168 after the constructor, or header plus
		/// payload after m_setFwdBuff. SsSession.m_addNewCmndBuff copies exactly this many.
		/// </summary>
		public int		m_xmitBuffLen ;
		/// <summary>
		/// SsSessionControl sets 1 when a command is queued, 2 when it is sent and awaits
		/// completion or timeout, and 0 when it is removed. m_prevQueueState keeps the value from
		/// before the last change.
		/// </summary>
		public int		m_cmndQueueState ;
		public int		m_prevQueueState ;

		public SsPacket()
		{
		}

		/// <summary>
		/// Payload length, status and reason stay 0, so a packet built here has no payload and fits
		/// the 168-byte buffer allocated below.
		/// </summary>
		public SsPacket( uint cmndId, uint cmndCode, uint flags, uint connType, uint conClientId, uint engClientId, uint timeout, 
			uint cmdSrc )
		{
			try
			{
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
	    /// Needs at least the 168 header bytes, and the payload length in the header must fit in
	    /// the bytes that follow. For nBytes 300 and payload length 100 it returns 268, this
	    /// packet's size within the buffer; with payload length 200 it throws. The three byte
	    /// arrays are replaced by freshly read ones.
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
		/// Writes only the header into the first 168 bytes of m_xmitBuff and returns 168. Bytes
		/// after the header are left untouched, and m_payloadLen is written as it stands.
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
		/// Makes this packet a copy of srcPkt ready to send on. Every header field is copied,
		/// m_xmitBuff is reallocated to header plus payload, the header is written, and
		/// m_payloadLen bytes are taken from srcBuff starting at srcPktPayloadOffset. With payload
		/// length 40 the buffer is 208 bytes and the payload fills bytes 168 to 207.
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
			// This copy writes straight into the array rather than through the stream, so the
			// stream's 168-byte limit does not stop it.
			Array.Copy( srcBuff, srcPktPayloadOffset, m_xmitBuff, 168, (int)m_payloadLen);
		}
	}
}
