using SimSANs_v4_Common;
using System;
using System.IO;
using System.Collections;
using System.Reflection;

namespace SimSANs_v4_Common
{
	/// <summary>
	/// Fabric switch list. It has a 24-byte header of six uint32s (payload size, switch count, four
	/// reserved), followed by the switch records.
	/// </summary>
	public class SsSanFabric : SsBaseObject
	{
		/// <summary>
		/// size of entire data structure (straight from the buffer)
		/// </summary>
		public uint m_payloadSize;

		/// <summary>
		/// total number of SAN switches (straight from the buffer)
		/// </summary>
		public uint m_numSanSwitches;
		
		public uint m_reserved;
		public uint m_reserved_1;
		public uint m_reserved_2;
		public uint m_reserved_3;

		public ArrayList m_switches = new ArrayList();

		public SsSanFabric()
		{
			m_switches.Clear();
		}

		/// <summary>
		/// Returns 24 plus the bytes the switch records consume. With zero switches only the
		/// 24-byte header counts.
		/// </summary>
		public int m_getDataFromBuff(byte [] byBuffer, int offset, int nBytes)
		{
			MethodBase mb = MethodInfo.GetCurrentMethod();
			String functionName = "(SsSanFabric." + mb.Name + ") >> ";
			int totalConsumed = 0;
		
			try {
				// need at least space for the fields (24)
				if (nBytes < 24) { 
					throw new Exception("Incorrect buffer size " + nBytes);
				} // else OK
			
				MemoryStream ms = new MemoryStream(byBuffer, offset, nBytes);
				BinaryReader reader = new BinaryReader(ms);
			
				m_payloadSize   = reader.ReadUInt32();
				m_numSanSwitches = reader.ReadUInt32();
				m_reserved       = reader.ReadUInt32();
				m_reserved_1     = reader.ReadUInt32();
				m_reserved_2     = reader.ReadUInt32();
				m_reserved_3     = reader.ReadUInt32();

				reader.Close();
				ms.Close();

				totalConsumed += 24;

				// Each switch needs at least 200 bytes. For example, 5 switches need a declared
				// size of at least 1000.
				if (m_payloadSize < (m_numSanSwitches * 200)) {
					throw new Exception("Incorrect payload size (" + m_payloadSize + ", " + m_numSanSwitches + ")");
				} // OK else

				// The declared payload must fit in the bytes after the 24-byte header.
				if (nBytes - 24 < m_payloadSize) {
					throw new Exception("Incorrect buffer payload size (" + nBytes + ", " + m_payloadSize + ")");
				} // else OK
			
				if (m_numSanSwitches > 0) {
					int payloadOffset = offset + 24;
					int nbytes        = nBytes - 24;

					// copy entire buffer from stream at the current offset (it did NOT work correctly by reading
					// the entries directly from the buffer)
					MemoryStream msEntries = new MemoryStream(byBuffer, payloadOffset, nbytes);
					BinaryReader readerEntries = new BinaryReader(msEntries);
					// Switch parsing sees only the declared payload, copied and indexed from zero.
					byte[] sourceBuffer = new byte[m_payloadSize];
					sourceBuffer = readerEntries.ReadBytes((int) m_payloadSize);
					readerEntries.Close();					
					msEntries.Close();

					int temp1Offset     = 0;
					int temp1AvailBytes = sourceBuffer.Length;

					// now parse out the switch entries from the flattened buffer
					for (int iEntry = 0; iEntry < m_numSanSwitches; iEntry++)
					{
						// build constructed object from flattened data in temp read buffer
						SsSanSw switchEntry = new SsSanSw ();
						int consumedBytes = switchEntry.m_getDataFromBuff(sourceBuffer, temp1Offset, temp1AvailBytes);

						// update processing offsets
						temp1Offset     += consumedBytes;
						temp1AvailBytes -= consumedBytes;
						totalConsumed   += consumedBytes;
					
						// This stops the loop once the switch records have consumed more than the
						// copied payload.
						if ((temp1Offset > sourceBuffer.Length) || (temp1AvailBytes < 0)) {
							throw new Exception("Incorrect buffer offset (" + iEntry + ", " + temp1Offset + ", " 
								+ sourceBuffer.Length + ", " + temp1AvailBytes + ")");
						}
					
						// add constructed object to local holder
						m_switches.Add(switchEntry);
					}
					// The switch records must fill the declared payload exactly, with no bytes
					// left over.
					if ((m_payloadSize != temp1Offset) || (totalConsumed != m_payloadSize + 24)) {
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
		/// Serializes the header and switches at buffOffset. The count comes from m_switches, and
		/// the payload size is patched in after the switches are written.
		/// </summary>
		public int m_setDataIntoBuff(ref byte [] byBuffer, ref int buffOffset, ref int maxLen)
		{
			MethodBase mb = MethodInfo.GetCurrentMethod();
			string functionName = "(SsSanFabric." + mb.Name + ") >> ";
			int totalConsumed = 0;
		
			try {
				m_numSanSwitches = (uint) (m_switches.Count);
				totalConsumed = 24;

				// This is the header start, kept so the payload size can be rewritten once it is
				// known.
				int offset = buffOffset;

				// make sure we have enough room for the fixed fields
				SsConst.m_checkAndResizeXmitBuff(totalConsumed, ref byBuffer, ref buffOffset, ref maxLen);
	
				MemoryStream ms = new MemoryStream(byBuffer, buffOffset, maxLen);
				BinaryWriter wt = new BinaryWriter( ms );
	
				// This is a placeholder. It is overwritten with the summed switch sizes at the
				// end.
				wt.Write(m_payloadSize);
				wt.Write(m_numSanSwitches);
				wt.Write(m_reserved);
				wt.Write(m_reserved_1);
				wt.Write(m_reserved_2);
				wt.Write(m_reserved_3);

				wt.Close();
				ms.Close();
	
				buffOffset = buffOffset + totalConsumed;
				maxLen -= totalConsumed;

				if ((buffOffset > byBuffer.Length) || (maxLen < 0)) {
					throw new Exception("Incorrect write buffer size (" + buffOffset + ", " + byBuffer.Length + ", " + maxLen 
						+ ", " + totalConsumed + ")");
				}

				// The payload size is recomputed from what each switch reports writing, so switch
				// records need not all be the same size.
				m_payloadSize = 0;
				if (m_numSanSwitches > 0) {
					for (int iCnt = 0; iCnt < m_numSanSwitches; iCnt++) {
						SsSanSw swport = (SsSanSw) (m_switches[iCnt]);
						int consumedBytes = swport.m_setDataIntoBuff(ref byBuffer, ref buffOffset, ref maxLen);
						totalConsumed += consumedBytes;
						m_payloadSize += (uint) consumedBytes;
					}
				}
			
				if (totalConsumed != m_payloadSize + 24) {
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
} // namespace
