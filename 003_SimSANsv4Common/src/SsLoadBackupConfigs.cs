using SimSANs_v4_Common;
using System;
using System.IO;
using System.Collections;
using System.Reflection;

namespace SimSANs_v4_Common
{
	/// <summary>
	/// Holds a list of saved backup configurations. On the wire it is a 16-byte header of four
	/// little-endian uint32s (payload size, count, two reserved), followed by count fixed 72-byte
	/// entries.
	/// </summary>
	public class SsLoadBackupConfigs : SsBaseObject
	{
		/// <summary>
		/// size of the entire data structure (straight from the buffer)
		/// </summary>
		public uint m_payloadSize;

		/// <summary>
		/// total number of backup config entries (straight from the buffer)
		/// </summary>
		public uint m_bakConfCnt;

		public uint m_reserved;

		public uint m_reserved_1;

		public ArrayList m_bakConfs = new ArrayList();

		public SsLoadBackupConfigs()
		{
			m_cleanupArrayLists();
		}

		public SsLoadBackupConfigs(uint hostId)
		{
			m_cleanupArrayLists();
		}

		/// <summary>
		/// Parses the header and the entries starting at offset and returns the bytes consumed: 16
		/// plus 72 per entry. Any failure is rethrown with this routine's name prefixed, so
		/// messages from nested entries carry a chain of routine names.
		/// </summary>
		public int m_getDataFromBuff(byte [] byBuffer, int offset, int nBytes)
		{
			MethodBase mb = MethodInfo.GetCurrentMethod();
			String functionName = "(SsLoadBackupConfigs." + mb.Name + ") >> ";
			int totalConsumed = 0;
		
			try {
				// need at least space for the header fields
				if (nBytes < 16) { 
					throw new Exception("Incorrect buffer size " + nBytes);
				} // else OK
			
				MemoryStream ms = new MemoryStream(byBuffer, offset, nBytes);
				BinaryReader reader = new BinaryReader(ms);
			
				// extract peer payload size from the buffer
				m_payloadSize = reader.ReadUInt32();

				// extract count of back config entries from the buffer
				m_bakConfCnt = reader.ReadUInt32();

				m_reserved = reader.ReadUInt32();
				m_reserved_1 = reader.ReadUInt32();

				reader.Close();
				ms.Close();

				totalConsumed += 16;
			
				// now read the payload, i.e., the array of back config entries	
				if (nBytes - 16 < m_payloadSize) {
					throw new Exception("Incorrect buffer payload size (" + nBytes + ", " + m_payloadSize + ")");
				} // else OK
			
				int payloadOffset = offset + 16;
				int payloadAvailBytes = nBytes - 16;

				if (m_bakConfCnt > 0) {
					// copy entire buffer from stream at the current offset (it failed to work correctly by reading
					// the entries directly from the buffer)
					MemoryStream msEntries = new MemoryStream(byBuffer, payloadOffset, payloadAvailBytes);
					BinaryReader readerEntries = new BinaryReader(msEntries);
					byte[] sourceBuffer = new byte[payloadAvailBytes];
					sourceBuffer = readerEntries.ReadBytes(payloadAvailBytes);
					readerEntries.Close();					
					msEntries.Close();

					int entryOffset = 0;
					int entryAvailBytes = sourceBuffer.Length;

					// now parse out the config entries from the flattened buffer
					for (int iEntry = 0; iEntry < m_bakConfCnt; iEntry++) {

						// build constructed object from flattened data in temp read buffer
						SsBackConfigEntry bakCfgEntry = new SsBackConfigEntry ();
						int consumedBytes = bakCfgEntry.m_getDataFromBuff(sourceBuffer, entryOffset, entryAvailBytes);

						// update processing offsets
						entryOffset   += consumedBytes;
						entryAvailBytes -= consumedBytes;
						totalConsumed += consumedBytes;

						// update read pointers for a more comprehensive sanity check
						payloadOffset += consumedBytes;
						payloadAvailBytes -= consumedBytes;

						// Each entry consumes a fixed 72 bytes. This check stops the loop from
						// walking past the copied bytes when the count is larger than the data
						// holds.
						if (entryOffset > sourceBuffer.Length || entryAvailBytes < 0) {
							throw new Exception("Incorrect buffer offset (" + iEntry + ", " + entryOffset + ", " + sourceBuffer.Length + ", " + entryAvailBytes + ")");

						}
						m_bakConfs.Add(bakCfgEntry);
					}
				}
			
				// The bytes actually parsed must match the declared size. For example, 3 entries
				// give a payload of 216 and a total of 232.
				if (totalConsumed != m_payloadSize + 16) {
					throw new Exception("Incorrect total buffer size (" + m_payloadSize + ", " + payloadOffset + ", " + totalConsumed + ")");
				} // else should be correct
			
			} catch (Exception e) {
				throw new Exception(functionName + e.Message);
			} 

			return totalConsumed;
		}
		/// <summary>
		/// Serializes the header and entries at buffOffset, advancing buffOffset and shrinking
		/// maxLen. The count is always taken from m_bakConfs, and m_payloadSize is recomputed, so
		/// any value set by the caller is ignored.
		/// </summary>
		public int m_setDataIntoBuff(ref byte [] byBuffer, ref int buffOffset, ref int maxLen)
		{
			MethodBase mb = MethodInfo.GetCurrentMethod();
			string functionName = "(SsLoadBackupConfigs." + mb.Name + ") >> ";
			int totalConsumed = 0;
		
			try {
				// The count is refreshed from the list, so the header always matches the entries
				// written.
				m_bakConfCnt = (uint) m_bakConfs.Count;
				totalConsumed = 16;

				// Remember where the header starts, so the payload size can be patched once the
				// entries have been written.
				int offset = buffOffset;

				// make sure we have enough room for the fixed fields, sizeof(SsLoadBackupConfigs header)
				SsConst.m_checkAndResizeXmitBuff(totalConsumed, ref byBuffer, ref buffOffset, ref maxLen);
	
				MemoryStream ms = new MemoryStream(byBuffer, buffOffset, maxLen);
				BinaryWriter wt = new BinaryWriter( ms );
	
				// The payload size is not known yet. This writes the current value as a
				// placeholder, and it is overwritten at the end.
				wt.Write(m_payloadSize);
				wt.Write(m_bakConfCnt);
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

				// Reset before summing, so the size covers only the entries written in this call.
				m_payloadSize = 0;
				if (m_bakConfCnt > 0) {
					for (int iCnt = 0; iCnt < m_bakConfCnt; iCnt++) {
						SsBackConfigEntry stc = (SsBackConfigEntry) (m_bakConfs[iCnt]);
						int consumedBytes = stc.m_setDataIntoBuff(ref byBuffer, ref buffOffset, ref maxLen);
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

		/// <summary>
		/// Empties the list so a fresh parse does not append to earlier entries.
		/// </summary>
		public void m_cleanupArrayLists()
		{
			m_bakConfs.Clear();
		}
	}

	// each individual back config entry
	public class SsBackConfigEntry : SsBaseObject
	{
		public uint m_nameLen;
		public uint m_reserved;
		public byte [] m_name = new byte [64];
		public string m_szName = "";

		public SsBackConfigEntry()
		{
		}
		/// <summary>
		/// Always consumes exactly 72 bytes when it succeeds, whatever the name length is.
		/// </summary>
		public int m_getDataFromBuff(byte [] byBuffer, int offset, int nBytes)
		{
			MethodBase mb = MethodInfo.GetCurrentMethod();
			String functionName = "(SsBackConfigEntry." + mb.Name + ") >> ";
			int totalConsumed = 0;
		
			try {
				// need at least space for the fields (72)
				if (nBytes < 72) { 
					throw new Exception("Incorrect buffer size " + nBytes);
				} // else OK
			
				MemoryStream ms = new MemoryStream(byBuffer, offset, nBytes);
				BinaryReader reader = new BinaryReader(ms);
			
				m_nameLen = reader.ReadUInt32();
				m_reserved = reader.ReadUInt32();
				// This replaces m_name with the 64 bytes just read, not a copy into the existing
				// array.
				m_name = reader.ReadBytes(64);

				reader.Close();
				ms.Close();

				// A zero length is given a placeholder name instead of an empty string.
				if (m_nameLen > 0) {
					m_szName = SsConst.ssByteArrayToString (m_name, (int) m_nameLen);

				} else {
					m_szName = "_UNKNOWN_CONFIG_NAME_";
				}
				totalConsumed = 72;
			} catch (Exception e) {
				throw new Exception(functionName + e.Message);
			} 

			return totalConsumed;
		}

		/// <summary>
		/// Writes exactly 72 bytes. m_name must hold at least 64 bytes, because all 64 are always
		/// written.
		/// </summary>
		public int m_setDataIntoBuff(ref byte [] byBuffer, ref int buffOffset, ref int maxLen)
		{
			MethodBase mb = MethodInfo.GetCurrentMethod();
			string functionName = "(SsBackConfigEntry." + mb.Name + ") >> ";
			int totalConsumed = 0;
		
			try {
				totalConsumed = 72;

				// make sure we have enough room for the fixed fields
				SsConst.m_checkAndResizeXmitBuff(totalConsumed, ref byBuffer, ref buffOffset, ref maxLen);
	
				MemoryStream ms = new MemoryStream(byBuffer, buffOffset, maxLen);
				BinaryWriter wt = new BinaryWriter( ms );
	
				wt.Write(m_nameLen);
				wt.Write(m_reserved);
				wt.Write(m_name, 0, 64);

				wt.Close();
				ms.Close();
	
				buffOffset = buffOffset + totalConsumed;
				maxLen -= totalConsumed;

				if ((buffOffset > byBuffer.Length) || (maxLen < 0)) {
					throw new Exception("Incorrect SsBackConfigEntry write buffer size (" + buffOffset + ", " + byBuffer.Length + ", " + maxLen + ", "
						+ totalConsumed + ")");
				}
			} catch (Exception e) {
				throw new Exception(functionName + e.Message);
			} 
			return totalConsumed;
		}
	}

} // namespace
