using SimSANs_v4_Common;
using System;
using System.IO;
using System.Collections;
using System.Reflection;

namespace SimSANs_v4_Common
{
	/// <summary>
	/// A batch of trace records. It has a 16-byte header of four uint32s (payload size, entry
	/// count, two reserved), followed by fixed 272-byte SsTraceEntry records.
	/// </summary>
	public class SsCollectTrace : SsBaseObject
	{
		/// <summary>
		/// size of entire data structure (straight from the buffer)
		/// </summary>
		public uint m_payloadSize;

		/// <summary>
		/// total number of trace entries (straight from the buffer)
		/// </summary>
		public uint m_numEntries;
		
		public uint m_reserved;
		public uint m_reserved_1;

		public ArrayList m_entries = new ArrayList();

		public SsCollectTrace()
		{
			m_entries.Clear();
		}

		/// <summary>
		/// Returns 16 plus 272 per entry. With zero entries only the header counts as consumed,
		/// whatever m_payloadSize says.
		/// </summary>
		public int m_getDataFromBuff(byte [] byBuffer, int offset, int nBytes)
		{
			MethodBase mb = MethodInfo.GetCurrentMethod();
			String functionName = "(SsCollectTrace." + mb.Name + ") >> ";
			int totalConsumed = 0;
		
			try {
				// need at least space for the fields (16)
				if (nBytes < 16) { 
					throw new Exception("Incorrect buffer size " + nBytes);
				} // else OK
			
				MemoryStream ms = new MemoryStream(byBuffer, offset, nBytes);
				BinaryReader reader = new BinaryReader(ms);
			
				m_payloadSize = reader.ReadUInt32();
				m_numEntries  = reader.ReadUInt32();
				m_reserved    = reader.ReadUInt32();
				m_reserved_1  = reader.ReadUInt32();

				reader.Close();
				ms.Close();

				totalConsumed += 16;

				// The declared size must cover every record. For example, 4 entries need at least
				// 1088 bytes.
				if (m_payloadSize < (m_numEntries * 272)) {
					throw new Exception("Incorrect payload size (" + m_payloadSize + ", " + m_numEntries + ")");
				} // OK else

				// The declared payload must also fit in the bytes after the header.
				if (nBytes - 16 < m_payloadSize) {
					throw new Exception("Incorrect buffer payload size (" + nBytes + ", " + m_payloadSize + ")");
				} // else OK
			
				if (m_numEntries > 0) {
					int payloadOffset = offset + 16;
					int nbytes        = nBytes - 16;

					// copy entire buffer from stream at the current offset (it did NOT work correctly by reading
					// the entries directly from the buffer)
					MemoryStream msEntries = new MemoryStream(byBuffer, payloadOffset, nbytes);
					BinaryReader readerEntries = new BinaryReader(msEntries);
					// Only m_payloadSize bytes are copied out, so entry parsing cannot reach data
					// that belongs to a following message.
					byte[] sourceBuffer = new byte[m_payloadSize];
					sourceBuffer = readerEntries.ReadBytes((int) m_payloadSize);
					readerEntries.Close();					
					msEntries.Close();

					int temp1Offset     = 0;
					int temp1AvailBytes = sourceBuffer.Length;

					// now parse out the trace entries from the flattened buffer
					for (int iEntry = 0; iEntry < m_numEntries; iEntry++)
					{
						// build constructed object from flattened data in temp read buffer
						SsTraceEntry entry = new SsTraceEntry ();
						int consumedBytes = entry.m_getDataFromBuff(sourceBuffer, temp1Offset, temp1AvailBytes);

						// update processing offsets
						temp1Offset     += consumedBytes;
						temp1AvailBytes -= consumedBytes;
						totalConsumed   += consumedBytes;
					
						if ((temp1Offset > sourceBuffer.Length) || (temp1AvailBytes < 0)) {
							throw new Exception("Incorrect buffer offset (" + iEntry + ", " + temp1Offset + ", " 
								+ sourceBuffer.Length + ", " + temp1AvailBytes + ")");
						}
					
						// add constructed object to local holder
						m_entries.Add(entry);
					}
					// The records must fill the payload exactly. Extra padding after the last
					// record is rejected, even though the earlier check allowed a larger size.
					if ((m_payloadSize != temp1Offset) || (totalConsumed != m_payloadSize + 16)) {
						throw new Exception("Incorrect total buffer size (" + m_payloadSize + ", " + temp1Offset + 
							", " + totalConsumed + ")");
					}
				}
			} catch (Exception e) {
				throw new Exception(functionName + e.Message);
			} 

			return totalConsumed;
		}
		/// <summary>
		/// Serializes the header and records at buffOffset. The count comes from m_entries, and the
		/// payload size is recomputed and patched in at the end.
		/// </summary>
		public int m_setDataIntoBuff(ref byte [] byBuffer, ref int buffOffset, ref int maxLen)
		{
			MethodBase mb = MethodInfo.GetCurrentMethod();
			string functionName = "(SsCollectTrace." + mb.Name + ") >> ";
			int totalConsumed = 0;
		
			try {
				m_numEntries = (uint) (m_entries.Count);
				totalConsumed = 16;

				// This is the header start, needed later to overwrite the payload-size
				// placeholder.
				int offset = buffOffset;

				// make sure we have enough room for the fixed fields
				SsConst.m_checkAndResizeXmitBuff(totalConsumed, ref byBuffer, ref buffOffset, ref maxLen);
	
				MemoryStream ms = new MemoryStream(byBuffer, buffOffset, maxLen);
				BinaryWriter wt = new BinaryWriter( ms );
	
				// This is a placeholder. The real size is known only after the records are
				// written.
				wt.Write(m_payloadSize);
				wt.Write(m_numEntries);
				wt.Write(m_reserved);
				wt.Write(m_reserved_1);

				wt.Close();
				ms.Close();
	
				buffOffset = buffOffset + totalConsumed;
				maxLen -= totalConsumed;

				if ((buffOffset > byBuffer.Length) || (maxLen < 0)) {
					throw new Exception("Incorrect write buffer size (" + buffOffset + ", " + byBuffer.Length + ", " + maxLen 
						+ ", " + totalConsumed + ")");
				}

				// The payload size is rebuilt from the bytes each record reports. For example, 3
				// records give 816, and the method returns 832.
				m_payloadSize = 0;
				if (m_numEntries > 0) {
					for (int iCnt = 0; iCnt < m_numEntries; iCnt++) {
						SsTraceEntry entry = (SsTraceEntry) (m_entries[iCnt]);
						int consumedBytes = entry.m_setDataIntoBuff(ref byBuffer, ref buffOffset, ref maxLen);
						totalConsumed += consumedBytes;
						m_payloadSize += (uint) consumedBytes;
					}
				}
			
				if (totalConsumed != m_payloadSize + 16) {
					throw new Exception("Incorrect payload length (" + m_payloadSize + ", " + totalConsumed + ")");
				}
			
				// reserialize payload size
				ms = new MemoryStream(byBuffer, offset, 4 ); // we want only first 4 bytes
				wt = new BinaryWriter( ms );			
				wt.Write(m_payloadSize);
				wt.Close();
				ms.Close();

			} catch (Exception e) {
				throw new Exception(functionName + e.Message);
			} 
			return totalConsumed;
		}
	}

	/// <summary>
	/// One trace record of 272 bytes: eighteen uint32s (72 bytes), a uint64 nanosecond timestamp (8
	/// bytes), then 192 bytes of captured trace data.
	/// </summary>
	public class SsTraceEntry : SsBaseObject
	{

		public uint m_proto;  // 1 - FC, 2 - IP
		public uint m_traceId; // user specified id for entity being traced

		public uint m_taskCode; // 1 - Success, 2 - Failure, 3 - Congested, 4 - Mutating, 5 - RetrySuccess, 6 - RetryFailure
		public uint m_actualLen; // Actual packet length being traced
		public uint m_isTx; // 1 - Event for transmit, 0 - Event for receive
		public uint m_fc4DataFlags;
		public uint m_origLen;

		public uint m_entityIdx;  // index into either host name array, server farm array,  disk array or device array based on device type
		public uint m_adaptIdx;   // index into host's initiator adaptor array or server's front end target adaptor array or disk's target adaptor array
		public uint m_portIdx;    // index into host's port array or server's target port array or disk's target port array

		public uint m_entityType; // Host = 0, Server=1, Disk==2

		public uint m_reserved;
		public uint m_reserved_1;
		public uint m_reserved_2;
		public uint m_reserved_3;
		public uint m_reserved_4;
		public uint m_reserved_5;
		public uint m_reserved_6;

		public ulong m_rawTimeNs;

		public byte [] m_traceBuff = new byte [192];

		/// <summary>
		/// Starts with zeroed trace data, so unused bytes are serialized as zeros.
		/// </summary>
		public SsTraceEntry()
		{
			m_resetTraceBuff();
		}

		public SsTraceEntry( uint proto, uint traceId, uint taskCode, uint actualLen, uint isTx, ulong rawTimeNs )
		{
			m_proto = proto;
			m_traceId = traceId;
			m_taskCode = taskCode;
			m_actualLen = actualLen;
			m_isTx = isTx;
			m_rawTimeNs = rawTimeNs;
			m_resetTraceBuff();
		}

		public void m_resetTraceBuff()
		{
			Array.Clear(m_traceBuff, 0, 192);
		}

		/// <summary>
		/// Reads exactly 272 bytes in the same order the write uses. The field order and sizes must
		/// stay in step with m_setDataIntoBuff.
		/// </summary>
		public int m_getDataFromBuff(byte [] byBuffer, int offset, int nBytes)
		{
			MethodBase mb = MethodInfo.GetCurrentMethod();
			String functionName = "(SsTraceEntry." + mb.Name + ") >> ";
			int totalConsumed = 0;
		
			try {
				// need at least space for the fields (272)
				if (nBytes < 272) { 
					throw new Exception("Incorrect buffer size " + nBytes);
				} // else OK
			
				MemoryStream ms = new MemoryStream(byBuffer, offset, nBytes);
				BinaryReader reader = new BinaryReader(ms);
			
				m_proto      = reader.ReadUInt32();
				m_traceId    = reader.ReadUInt32();
				m_taskCode   = reader.ReadUInt32();
				m_actualLen  = reader.ReadUInt32();
				m_isTx       = reader.ReadUInt32();
				m_fc4DataFlags = reader.ReadUInt32();
				m_origLen      = reader.ReadUInt32();
				
				m_entityIdx  = reader.ReadUInt32();
				m_adaptIdx   = reader.ReadUInt32();
				m_portIdx    = reader.ReadUInt32();
			
				m_entityType = reader.ReadUInt32();

				m_reserved   = reader.ReadUInt32();
				m_reserved_1 = reader.ReadUInt32();
				m_reserved_2 = reader.ReadUInt32();
				m_reserved_3 = reader.ReadUInt32();
				m_reserved_4 = reader.ReadUInt32();
				m_reserved_5 = reader.ReadUInt32();
				m_reserved_6 = reader.ReadUInt32();

				m_rawTimeNs  = reader.ReadUInt64();

				// This replaces m_traceBuff with the 192 bytes read, rather than filling the
				// existing array.
				m_traceBuff  = reader.ReadBytes(192);

				reader.Close();
				ms.Close();

				totalConsumed = 272;

			} catch (Exception e) {
				throw new Exception(functionName + e.Message);
			} 

			return totalConsumed;
		}
		/// <summary>
		/// Writes exactly 272 bytes. m_traceBuff must hold at least 192 bytes, because all 192 are
		/// always written.
		/// </summary>
		public int m_setDataIntoBuff(ref byte [] byBuffer, ref int buffOffset, ref int maxLen)
		{
			MethodBase mb = MethodInfo.GetCurrentMethod();
			string functionName = "(SsTraceEntry." + mb.Name + ") >> ";
			int totalConsumed = 0;
		
			try {
				totalConsumed = 272;   // size of this record

				// make sure we have enough room for the fixed fields
				SsConst.m_checkAndResizeXmitBuff(totalConsumed, ref byBuffer, ref buffOffset, ref maxLen);
	
				MemoryStream ms = new MemoryStream(byBuffer, buffOffset, maxLen);
				BinaryWriter wt = new BinaryWriter( ms );
	
				wt.Write(m_proto);	
				wt.Write(m_traceId);	
				wt.Write(m_taskCode);	
				wt.Write(m_actualLen);	
				wt.Write(m_isTx);
				wt.Write(m_fc4DataFlags);
				wt.Write(m_origLen);

				wt.Write(m_entityIdx);
				wt.Write(m_adaptIdx);	
				wt.Write(m_portIdx);	

				wt.Write(m_entityType);
				
				wt.Write(m_reserved);
				wt.Write(m_reserved_1);
				wt.Write(m_reserved_2);
				wt.Write(m_reserved_3);
				wt.Write(m_reserved_4);
				wt.Write(m_reserved_5);
				wt.Write(m_reserved_6);

				wt.Write(m_rawTimeNs);

				wt.Write(m_traceBuff, 0, 192);

				wt.Close();
				ms.Close();
	
				buffOffset = buffOffset + totalConsumed;
				maxLen -= totalConsumed;

				if ((buffOffset > byBuffer.Length) || (maxLen < 0)) {
					throw new Exception("Incorrect SsTraceEntry write buffer size (" + buffOffset + ", " + byBuffer.Length + ", " + maxLen 
						+ ", " + totalConsumed + ")");
				}

			} catch (Exception e) {
				throw new Exception(functionName + e.Message);
			} 
			return totalConsumed;
		}
	}
} // namespace
