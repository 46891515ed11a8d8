/*
 * Serializes a fixed 32-byte start/stop trace request to and from a byte buffer as eight
 * little-endian uint32 fields in declaration order. Reading needs at least 32 bytes at the given
 * offset and returns 32. Writing first lets SsConst.m_checkAndResizeXmitBuff make room, then
 * advances the caller's buffOffset and shrinks maxLen by 32. Both methods rethrow any failure with
 * the class and method name prefixed to the message.
 */
using SimSANs_v4_Common;
using System;
using System.IO;
using System.Reflection;

namespace SimSANs_v4_Common
{
	public class SsStartStopTrace : SsBaseObject
	{
		public uint m_startTrace;    // 0 - stop trace, 1 -- start trace

		public uint m_entityType;    // host = 0, server =1, disk = 2
		/// <summary>
		/// The 0xFFFFFFFF defaults hold only after the parameterless constructor; the other
		/// constructor overwrites all three indices.
		/// </summary>
		public uint m_entityIdx = 0xFFFFFFFF;     // index into wanted model array
		public uint m_adaptIdx = 0xFFFFFFFF;      // index into adaptor array within a host or server
		public uint m_portIdx = 0xFFFFFFFF;       // index into port array within an adaptor 

		public uint m_reserved;
		public uint m_reserved_1;
		public uint m_reserved_2;

		public SsStartStopTrace()
		{
		}

		/// <summary>
		/// Signed arguments are converted to uint unchecked, so an index of -1 gives the same
		/// 0xFFFFFFFF as the default.
		/// </summary>
		public SsStartStopTrace( int startTrace, int entityType, int entityIdx, 
			                     int adaptIdx, int portIdx)
		{
			m_startTrace    = (uint) startTrace;

			m_entityType    = (uint) entityType;
			m_entityIdx     = (uint) entityIdx;
			m_adaptIdx      = (uint) adaptIdx;
			m_portIdx       = (uint) portIdx;
		}

		public int m_getDataFromBuff(byte [] byBuffer, int offset, int nBytes)
		{
			MethodBase mb = MethodInfo.GetCurrentMethod();
			String functionName = "(SsStartStopTrace." + mb.Name + ") >> ";
			int totalConsumed = 0;
		
			try {
				// need at least space for the fields (32)
				if (nBytes < 32) { 
					throw new Exception("Incorrect buffer size " + nBytes);
				} // else OK
			
				MemoryStream ms = new MemoryStream(byBuffer, offset, nBytes);
				BinaryReader reader = new BinaryReader(ms);
			
				// Reads must stay in the same order as the writes in m_setDataIntoBuff: 8 fields ×
				// 4 bytes = 32.
				m_startTrace = reader.ReadUInt32();
				m_entityType = reader.ReadUInt32();
				m_entityIdx  = reader.ReadUInt32();
				m_adaptIdx   = reader.ReadUInt32();
				m_portIdx    = reader.ReadUInt32();
				m_reserved   = reader.ReadUInt32();
				m_reserved_1 = reader.ReadUInt32();
				m_reserved_2 = reader.ReadUInt32();

				reader.Close();
				ms.Close();

				// A fixed 32 is returned however large nBytes is, so any bytes after the record
				// are left for the caller.
				totalConsumed = 32;

			} catch (Exception e) {
				throw new Exception(functionName + e.Message);
			} 

			return totalConsumed;
		}
		public int m_setDataIntoBuff(ref byte [] byBuffer, ref int buffOffset, ref int maxLen)
		{
			MethodBase mb = MethodInfo.GetCurrentMethod();
			String functionName = "(SsStartStopTrace." + mb.Name + ") >> ";
			int totalConsumed = 0;
		
			try {
				totalConsumed = 32;

				// make sure we have enough room for the fixed fields
				SsConst.m_checkAndResizeXmitBuff(totalConsumed, ref byBuffer, ref buffOffset, ref maxLen);
	
				// The stream is bounded by maxLen from buffOffset, so the 32-byte write fails
				// unless at least 32 bytes remain.
				MemoryStream ms = new MemoryStream(byBuffer, buffOffset, maxLen);
				BinaryWriter wt = new BinaryWriter( ms );
	
				wt.Write(m_startTrace);
				wt.Write(m_entityType);
				wt.Write(m_entityIdx);
				wt.Write(m_adaptIdx);
				wt.Write(m_portIdx);
				wt.Write(m_reserved);
				wt.Write(m_reserved_1);
				wt.Write(m_reserved_2);

				wt.Close();
				ms.Close();
	
				// Moving the shared cursor lets the next record be written directly after this
				// one.
				buffOffset = buffOffset + totalConsumed;
				maxLen -= totalConsumed;

				if ((buffOffset > byBuffer.Length) || (maxLen < 0)) {
					throw new Exception("Incorrect SsStartTrace write buffer size (" + buffOffset + ", " + byBuffer.Length + 
					                    ", " + maxLen + ", " + totalConsumed + ")");
				}
			} catch (Exception e) {
				throw new Exception(functionName + e.Message);
			} 
			return totalConsumed;
		}
	}
} // namespace
