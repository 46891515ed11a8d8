/*
 * Converts one NPIV entry between its object form and a little-endian layout: a 144-byte fixed
 * header of sixteen 32-bit words, an 8-byte WWPN, an 8-byte MAC and a 64-byte symbolic name. After
 * it comes a payload holding m_snsCnt SNS records and then m_tgtCnt target records. Reading parses
 * the header, then both child groups in that order, each from a copy of the bytes left after the
 * previous group, and requires them to fill the declared payload. Writing emits the header,
 * appends the SNS records and then the target records, and patches the size word afterwards.
 * SsOneNodeAdaptPort invokes it once per entry.
 */
using System;
using System.Collections;
using System.Reflection;
using System.IO;

namespace SimSANs_v4_Common
{
	/***************************************************************/
	/* SsOneNodeAdaptPortNpiv                                      */
	/***************************************************************/

	public class SsOneNodeAdaptPortNpiv : SsBaseObject
	{
		/// <summary>
		/// Byte length of all the SNS and target records that follow the header.
		/// </summary>
		public uint        m_payloadSize;
		public uint		   m_isOnline;
		public uint		   m_portId;
		public uint		   m_portFunc;
		public uint        m_snsCnt;
		public uint        m_tgtCnt;
		/// <summary>
		/// Number of meaningful bytes in m_symName, used to decode the name string on read.
		/// </summary>
		public uint        m_symNameLen;
		public uint        m_hostId;
		public uint        m_reserved;
		public uint        m_reserved_1;
		public uint        m_reserved_2;
		public uint        m_reserved_3;
		public uint        m_reserved_4;
		public uint        m_reserved_5;
		public uint        m_reserved_6;
		public uint        m_reserved_7;
		public byte[]	   m_wwpn		 = new byte[8];
		public byte[]	   m_mac		 = new byte[8];
		/// <summary>
		/// Written as exactly 64 bytes, and the WWPN and MAC arrays as 8 bytes each, so each array
		/// must be at least that long.
		/// </summary>
		public byte[]	   m_symName	 = new byte[64];
		public string	   m_szWwpn		 = "";
		public string	   m_szMac		 = "";
		public string	   m_szSymName   = "";
		/// <summary>
		/// SNS records come before target records in the layout. Both lists are appended to on read
		/// without being cleared.
		/// </summary>
		public ArrayList   m_sns		 = new ArrayList();
		public ArrayList   m_tgt		 = new ArrayList();

		/// <summary>
		/// Empties both child lists; call it before reusing an object for another read.
		/// </summary>
		public void m_cleanupArrayLists()
		{
			m_sns.Clear();
			m_tgt.Clear();
		}

		public SsOneNodeAdaptPortNpiv()
		{
			m_cleanupArrayLists();
		}

		/// <summary>
		/// Only the string forms are stored here. m_wwpn, m_mac, m_symName and m_symNameLen keep
		/// their defaults, and those are what gets serialized.
		/// </summary>
		public SsOneNodeAdaptPortNpiv(uint isOnline, uint portId, uint portFunc, string wwpn, string mac, string sym)
		{
			m_cleanupArrayLists();
			m_isOnline		= isOnline;
			m_portId		= portId;
			m_portFunc		= portFunc;
			m_szWwpn		= wwpn;
			m_szMac			= mac;
			m_szSymName		= sym;
		}

		/// <summary>
		/// Parses one entry at offset with nBytes available and returns 144 plus the bytes its SNS
		/// and target records consume.
		/// </summary>
		public int m_getDataFromBuff(byte[] byBuffer, int offset, int nBytes)
		{
			MethodBase mb = MethodInfo.GetCurrentMethod();
			string	   sCurMethName = "(SsOneNodeAdaptPortNpiv." + mb.Name + ") >> ";
			int	       totalLen = 0;

			try
			{
				// 144 is 16 words of 4 bytes (64) plus 8 + 8 + 64 bytes.
				if (nBytes < 144)
				{
					throw new Exception("Incorrect buffer size " + nBytes);
				}

				MemoryStream	memStreamRead   = new MemoryStream(byBuffer, offset, nBytes);
				BinaryReader	readBin         = new BinaryReader(memStreamRead);

				m_payloadSize = readBin.ReadUInt32();
				m_isOnline    = readBin.ReadUInt32();
				m_portId      = readBin.ReadUInt32();
				m_portFunc    = readBin.ReadUInt32();
				m_snsCnt      = readBin.ReadUInt32();
				m_tgtCnt      = readBin.ReadUInt32();
				m_symNameLen  = readBin.ReadUInt32();
				m_hostId      = readBin.ReadUInt32();
				m_reserved    = readBin.ReadUInt32();
				m_reserved_1  = readBin.ReadUInt32();
				m_reserved_2  = readBin.ReadUInt32();
				m_reserved_3  = readBin.ReadUInt32();
				m_reserved_4  = readBin.ReadUInt32();
				m_reserved_5  = readBin.ReadUInt32();
				m_reserved_6  = readBin.ReadUInt32();
				m_reserved_7  = readBin.ReadUInt32();
				m_wwpn        = readBin.ReadBytes(8);
				m_mac         = readBin.ReadBytes(8);
				m_symName     = readBin.ReadBytes(64);
			
				readBin.Close();
				memStreamRead.Close();
	
				m_szWwpn		= SsConst.ssWwnToString(m_wwpn);	
				m_szMac			= SsConst.ssMacToString(m_mac);	
				m_szSymName     = SsConst.ssByteArrayToString(m_symName, (int)m_symNameLen);

				totalLen += 144;

				// The operands are compared as long, so a payload bigger than what remains fails
				// before any child is read.
				if ((nBytes - 144) < m_payloadSize)
				{
					throw new Exception("Incorrect buffer payload size (" + nBytes + ", " + m_payloadSize + ")");
				}

				// These track the absolute position in byBuffer, and the target group starts
				// wherever the SNS records ended.
				int  offsetSns = offset + 144;
				int  szBuffSns = nBytes - 144;

				if (m_snsCnt > 0)
				{
					MemoryStream	snsMemStreamRead  = new MemoryStream(byBuffer, offsetSns, szBuffSns);
					BinaryReader	snsReadBin        = new BinaryReader(snsMemStreamRead);
					byte[]			snsByBuf          = new byte[szBuffSns];

					snsByBuf = snsReadBin.ReadBytes(szBuffSns);

					snsReadBin.Close();
					snsMemStreamRead.Close();
					snsMemStreamRead	= null;
					snsReadBin			= null;

					int  snsLen  = 0;
					int  snsTLen = snsByBuf.Length;

					for (uint i=0; i<m_snsCnt; i++)
					{
						SsOneNodeAdaptPortNpivSns  sns = new SsOneNodeAdaptPortNpivSns();
						// Each SNS record receives the unread rest of the copy and reports how
						// many bytes it used.
						int                        buffLenRead = sns.m_getDataFromBuff(snsByBuf, snsLen, snsTLen);

						snsLen += buffLenRead;
						snsTLen -= buffLenRead;
						totalLen += buffLenRead;
						// Advancing these keeps the absolute position current, so the target copy
						// below begins after the last SNS record.
						offsetSns += buffLenRead;
						szBuffSns -= buffLenRead;

						if ((snsLen > snsByBuf.Length) || (snsTLen < 0))
						{
							throw new Exception("Incorrect buffer offset (" + i + ", " + snsLen + ", " + snsByBuf.Length + ", " + snsTLen + ")");
						}
						m_sns.Add(sns);
					}
				}

				if (m_tgtCnt > 0)
				{
					// Reads from the advanced offsetSns. For example, if the entry starts at
					// offset 1000 and has two SNS records of 40 bytes each, the header ends at
					// 1144 and target parsing starts at 1224.
					MemoryStream	tgtMemStreamRead  = new MemoryStream(byBuffer, offsetSns, szBuffSns);
					BinaryReader	tgtReadBin        = new BinaryReader(tgtMemStreamRead);
					byte[]			tgtByBuf          = new byte[szBuffSns];

					tgtByBuf = tgtReadBin.ReadBytes(szBuffSns);

					tgtReadBin.Close();
					tgtMemStreamRead.Close();
					tgtMemStreamRead	= null;
					tgtReadBin			= null;

					int  tgtLen  = 0;
					int  tgtTLen = tgtByBuf.Length;

					for (uint i=0; i<m_tgtCnt; i++)
					{
						SsOneNodeAdaptPortNpivTgt   tgt = new SsOneNodeAdaptPortNpivTgt();
						int                         buffLenRead = tgt.m_getDataFromBuff(tgtByBuf, tgtLen, tgtTLen);

						tgtLen += buffLenRead;
						tgtTLen -= buffLenRead;
						totalLen += buffLenRead;
						offsetSns += buffLenRead;
						szBuffSns -= buffLenRead;

						if ((tgtLen > tgtByBuf.Length) || (tgtTLen < 0))
						{
							throw new Exception("Incorrect buffer offset (" + i + ", " + tgtLen + ", " + tgtByBuf.Length + ", " + tgtTLen + ")");
						}

						m_tgt.Add(tgt);
					}
				}

				// Both groups together must fill the payload exactly. When both counts are zero,
				// only a payload of 0 passes.
				if (totalLen != (m_payloadSize + 144))
				{
					throw new Exception("Incorrect total buffer size (" + m_payloadSize + ", " + offsetSns + ", " + totalLen + ")");
				}
			}
			catch (Exception e)
			{
				// Rethrows with this method's prefix, extending the message chain built by the
				// port and adapter levels.
				throw new Exception(sCurMethName + e.Message);
			}
			return(totalLen);
		}

		/// <summary>
		/// Appends the entry at buffOffset, then its SNS and target records, and returns the bytes
		/// written. buffOffset and maxLen advance past all of them.
		/// </summary>
		public int m_setDataIntoBuff(ref byte[] byBuffer, ref int buffOffset, ref int maxLen)
		{
			MethodBase mb          = MethodInfo.GetCurrentMethod();
			string	   sCurMethName = "(SsOneNodeAdaptPortNpiv." + mb.Name + ") >> ";
			int	       totalLen     = 0;
			
			try
			{
				// Both counts come from the lists, so the header matches the records written
				// below.
				m_snsCnt   = (uint)m_sns.Count;
				m_tgtCnt   = (uint)m_tgt.Count;
				totalLen   = 144;
				
				// Start of the header, kept so the size word can be patched later.
				int  marker = buffOffset;
				SsConst.m_checkAndResizeXmitBuff(totalLen, ref byBuffer, ref buffOffset, ref maxLen);

				MemoryStream	memStreamWrite = new MemoryStream(byBuffer, buffOffset, maxLen);
				BinaryWriter	writeBin       = new BinaryWriter(memStreamWrite);

				// Provisional value, replaced at marker after the children are written.
				writeBin.Write(m_payloadSize);
				writeBin.Write(m_isOnline);
				writeBin.Write(m_portId);
				writeBin.Write(m_portFunc);
				writeBin.Write(m_snsCnt);
				writeBin.Write(m_tgtCnt);
				writeBin.Write(m_symNameLen);
				writeBin.Write(m_hostId);
				writeBin.Write(m_reserved);
				writeBin.Write(m_reserved_1);
				writeBin.Write(m_reserved_2);
				writeBin.Write(m_reserved_3);
				writeBin.Write(m_reserved_4);
				writeBin.Write(m_reserved_5);
				writeBin.Write(m_reserved_6);
				writeBin.Write(m_reserved_7);
				writeBin.Write(m_wwpn, 0, 8);
				writeBin.Write(m_mac, 0, 8);
				writeBin.Write(m_symName, 0, 64);
				writeBin.Close();
				memStreamWrite.Close();
				memStreamWrite = null;
				writeBin       = null;			

				buffOffset = buffOffset + totalLen;
				maxLen     = maxLen - totalLen;

				if ((buffOffset > byBuffer.Length) || (maxLen < 0))
				{
					throw new Exception("Incorrect write buffer size (" + buffOffset + ", " + byBuffer.Length + ", " + maxLen + ", " + totalLen + ")");
				}

				// Reset so it sums what the children actually write.
				m_payloadSize = 0;

				if (m_snsCnt > 0)
				{
					for (int  i=0; i<m_snsCnt; i++)
					{
						SsOneNodeAdaptPortNpivSns  sns = (SsOneNodeAdaptPortNpivSns)m_sns[i];
						int                     buffLenWrite = sns.m_setDataIntoBuff(ref byBuffer, ref buffOffset, ref maxLen);

						totalLen      += buffLenWrite;
						m_payloadSize += (uint)buffLenWrite;
					}
				}

				// Target records are written after all SNS records, which is the order the reader
				// expects.
				if (m_tgtCnt > 0)
				{
					for (int  i=0; i<m_tgtCnt; i++)
					{
						SsOneNodeAdaptPortNpivTgt   tgt = (SsOneNodeAdaptPortNpivTgt)m_tgt[i];
						int                         buffLenWrite = tgt.m_setDataIntoBuff(ref byBuffer, ref buffOffset, ref maxLen);

						totalLen      += buffLenWrite;
						m_payloadSize += (uint)buffLenWrite;
					}
				}

				if ((m_payloadSize + 144) != totalLen)
				{
					throw new Exception("Incorrect payload length (" + m_payloadSize + ", " + totalLen + ")");
				}

				// Patches the 4-byte size word. For example, SNS records totalling 80 bytes and
				// target records totalling 120 store 200 here, and the method returns 344.
				MemoryStream	memStreamPayloadSize = new MemoryStream(byBuffer, marker, 4);
				BinaryWriter	writeBinPayloadSize  = new BinaryWriter(memStreamPayloadSize);
				
				writeBinPayloadSize.Write(m_payloadSize);
				writeBinPayloadSize.Close();
				memStreamPayloadSize.Close();
				memStreamPayloadSize = null;
				writeBinPayloadSize  = null;			
			}
			catch (Exception e)
			{
				throw new Exception(sCurMethName + e.Message);
			}
			return(totalLen);
		}
	}
}
