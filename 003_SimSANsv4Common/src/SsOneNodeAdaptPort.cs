/*
 * Converts one port record between its object form and a little-endian layout: a 216-byte fixed
 * header of forty-four 32-bit words and five 8-byte address fields, followed by a payload of NPIV
 * records handled by SsOneNodeAdaptPortNpiv. Reading parses the header, turns the address fields
 * into strings, then parses m_numNpiv child records from a copy of the remaining bytes and
 * requires them to fill the declared payload exactly. Writing emits the header with a provisional
 * size, lets each NPIV entry append itself, then patches the size word with the summed lengths.
 * SsOneNodeAdapt drives both directions, one port after another.
 */
using System;
using System.Collections;
using System.Reflection;
using System.IO;

namespace SimSANs_v4_Common
{
	/***************************************************************/
	/* SsOneNodeAdaptPort                                          */
	/***************************************************************/

	public class SsOneNodeAdaptPort : SsBaseObject
	{
		/// <summary>
		/// First header word: the byte length of the NPIV records that follow. It is checked on
		/// read and recomputed on write.
		/// </summary>
		public uint		   m_payloadSize;
		public uint		   m_portIdx;
		/// <summary>
		/// Starts at 1 for new objects; a read overwrites it with the stored value.
		/// </summary>
		public uint		   m_numLeps       = 1;
		public uint		   m_linkStatus;
		public uint		   m_dataRate;
		public uint		   m_dataRateConf;
		public uint		   m_topo;
		public uint		   m_topoConf;
		public uint		   m_sfpType;
		public uint		   m_bbCredit;
		public uint		   m_recvBufCnt;
		public uint		   m_exchAlloc;
		public uint		   m_exchFree;
		public uint		   m_protocol;
		public uint		   m_vsanId;
		public uint		   m_vlanId;
		public uint		   m_frameSize;
		public uint		   m_macMtu;
		public uint		   m_mxId;
		public uint		   m_adjMxId;
		public uint		   m_adjLocEntityIdx;
		public uint		   m_adjLocModuleIdx;
		public uint		   m_adjLocPortIdx;
		public uint		   m_adjType;
		/// <summary>
		/// On read this sets how many NPIV records are parsed. On write it is replaced by
		/// m_npiv.Count.
		/// </summary>
		public uint		   m_numNpiv;
		public uint		   m_portDisabled;
		public uint		   m_setPortEvent;
		public uint		   m_cablePushed;
		public uint        m_reserved;
		public uint        m_reserved_1;
		public uint        m_reserved_2;
		public uint        m_reserved_3;
		public uint        m_reserved_4;
		public uint        m_reserved_5;
		public uint        m_reserved_6;
		public uint        m_reserved_7;
		public uint        m_reserved_8;
		public uint        m_reserved_9;
		public uint        m_reserved_10;
		public uint        m_reserved_11;
		public uint        m_reserved_12;
		public uint        m_reserved_13;
		public uint        m_reserved_14;
		public uint        m_reserved_15;
		/// <summary>
		/// Each of these five arrays is written as exactly 8 bytes, so each must hold at least 8.
		/// </summary>
		public byte[]	   m_wwpn		  = new byte[8];
		public byte[]	   m_wwnn		  = new byte[8];
		public byte[]	   m_fabPortWwn	  = new byte[8];
		public byte[]	   m_burnInMac	  = new byte[8];
		public byte[]	   m_lepMac		  = new byte[8];
		/// <summary>
		/// These strings are filled from the byte arrays on read and are never written back, so
		/// setting only them leaves the serialized addresses unchanged.
		/// </summary>
		public string	   m_szWwpn		  = "";
		public string	   m_szWwnn		  = "";
		public string	   m_szFabPortWwn = "";
		public string	   m_szBurnInMac  = "";
		public string	   m_szLepMac     = "";
		public ArrayList   m_npiv		  = new ArrayList();

		/// <summary>
		/// Empties the NPIV list. Reading appends without clearing, so a reused object needs this
		/// call first.
		/// </summary>
		public void m_cleanupArrayLists()
		{
			m_npiv.Clear();
		}

		public SsOneNodeAdaptPort()
		{
			m_cleanupArrayLists();
		}

		/// <summary>
		/// Stores only the string forms. The byte arrays keep their zeroed defaults, and those are
		/// what m_setDataIntoBuff writes.
		/// </summary>
		public SsOneNodeAdaptPort(string wwpn, string wwnn, string fpwwn, string mac, string lepMac)
		{
			m_cleanupArrayLists();
			m_szWwpn		= wwpn;
			m_szWwnn		= wwnn;
			m_szFabPortWwn	= fpwwn;
			m_szBurnInMac	= mac;
			m_szLepMac		= lepMac;
		}

		/// <summary>
		/// Parses one port at offset with nBytes available and returns 216 plus its NPIV bytes.
		/// Inside an adapter, nBytes is the rest of the adapter payload, so it may include later
		/// ports.
		/// </summary>
		public int m_getDataFromBuff(byte[] byBuffer, int offset, int nBytes)
		{
			MethodBase mb            = MethodInfo.GetCurrentMethod();
			string		sCurMethName   = "(SsOneNodeAdaptPort." + mb.Name + ") >> ";
			int			totalLen       = 0;

			try
			{
				// 216 is 44 words of 4 bytes (176) plus five 8-byte fields (40).
				if (nBytes < 216)
				{
					throw new Exception("Incorrect buffer size " + nBytes);
				}

				MemoryStream   memStreamRead   = new MemoryStream(byBuffer, offset, nBytes);
				BinaryReader   readBin         = new BinaryReader(memStreamRead);

				m_payloadSize		   = readBin.ReadUInt32();
				m_portIdx			   = readBin.ReadUInt32();
				m_numLeps			   = readBin.ReadUInt32();
				m_linkStatus		   = readBin.ReadUInt32();
				m_dataRate			   = readBin.ReadUInt32();
				m_dataRateConf		   = readBin.ReadUInt32();
				m_topo				   = readBin.ReadUInt32();
				m_topoConf			   = readBin.ReadUInt32();
				m_sfpType			   = readBin.ReadUInt32();
				m_bbCredit			   = readBin.ReadUInt32();
				m_recvBufCnt		   = readBin.ReadUInt32();
				m_exchAlloc			   = readBin.ReadUInt32();
				m_exchFree			   = readBin.ReadUInt32();
				m_protocol			   = readBin.ReadUInt32();
				m_vsanId			   = readBin.ReadUInt32();
				m_vlanId			   = readBin.ReadUInt32();
				m_frameSize			   = readBin.ReadUInt32();
				m_macMtu			   = readBin.ReadUInt32();
				m_mxId				   = readBin.ReadUInt32();
				m_adjMxId			   = readBin.ReadUInt32();
				m_adjLocEntityIdx	   = readBin.ReadUInt32();
				m_adjLocModuleIdx	   = readBin.ReadUInt32();
				m_adjLocPortIdx		   = readBin.ReadUInt32();
				m_adjType			   = readBin.ReadUInt32();
				m_numNpiv			   = readBin.ReadUInt32();
				m_portDisabled		   = readBin.ReadUInt32();
				m_setPortEvent         = readBin.ReadUInt32();
				m_cablePushed          = readBin.ReadUInt32();
				m_reserved			   = readBin.ReadUInt32();
				m_reserved_1		   = readBin.ReadUInt32();
				m_reserved_2		   = readBin.ReadUInt32();
				m_reserved_3		   = readBin.ReadUInt32();
				m_reserved_4		   = readBin.ReadUInt32();
				m_reserved_5		   = readBin.ReadUInt32();
				m_reserved_6		   = readBin.ReadUInt32();
				m_reserved_7		   = readBin.ReadUInt32();
				m_reserved_8		   = readBin.ReadUInt32();
				m_reserved_9		   = readBin.ReadUInt32();
				m_reserved_10		   = readBin.ReadUInt32();
				m_reserved_11		   = readBin.ReadUInt32();
				m_reserved_12		   = readBin.ReadUInt32();
				m_reserved_13		   = readBin.ReadUInt32();
				m_reserved_14		   = readBin.ReadUInt32();
				m_reserved_15		   = readBin.ReadUInt32();
				m_wwpn				   = readBin.ReadBytes(8);
				m_wwnn				   = readBin.ReadBytes(8);
				m_fabPortWwn		   = readBin.ReadBytes(8);
				m_burnInMac			   = readBin.ReadBytes(8);
				m_lepMac			   = readBin.ReadBytes(8);
			
				readBin.Close();
				memStreamRead.Close();

				// The three WWN fields and the two MAC fields go through different formatting
				// helpers, although all five are 8 bytes.
				m_szWwpn		= SsConst.ssWwnToString(m_wwpn);	
				m_szWwnn		= SsConst.ssWwnToString(m_wwnn);	
				m_szFabPortWwn	= SsConst.ssWwnToString(m_fabPortWwn);	
				m_szBurnInMac	= SsConst.ssMacToString(m_burnInMac);	
				m_szLepMac		= SsConst.ssMacToString(m_lepMac);	

				totalLen += 216;

				// The operands are compared as long, so a declared size larger than the remaining
				// bytes fails here, before any child is parsed.
				if ((nBytes - 216) < m_payloadSize)
				{
					throw new Exception("Incorrect buffer payload size (" + nBytes + ", " + m_payloadSize + ")");
				}

				// These track the absolute position in byBuffer. Only offsetNpiv is used
				// afterwards, and only in the final error message.
				int  offsetNpiv = offset + 216;
				int  szBuffNpiv = nBytes - 216;

				if (m_numNpiv > 0)
				{
					MemoryStream   npivMemStreamRead  = new MemoryStream(byBuffer, offsetNpiv, szBuffNpiv);
					BinaryReader   npivReadBin        = new BinaryReader(npivMemStreamRead);
					byte[]         npivByBuf          = new byte[szBuffNpiv];

					// Unlike the adapter, this copies all remaining bytes rather than just the
					// payload. A child may therefore read past this port's payload, but the total
					// check below rejects that result.
					npivByBuf = npivReadBin.ReadBytes(szBuffNpiv);

					npivReadBin.Close();
					npivMemStreamRead.Close();
					npivMemStreamRead	= null;
					npivReadBin			= null;

					int  npivLen  = 0;
					int  npivTLen = npivByBuf.Length;

					for (uint i=0; i<m_numNpiv; i++)
					{
						SsOneNodeAdaptPortNpiv  npiv = new SsOneNodeAdaptPortNpiv();
						// Each child receives the unread rest of the copy and returns its consumed
						// length, which moves the cursor to the next child.
						int                     buffLenRead = npiv.m_getDataFromBuff(npivByBuf, npivLen, npivTLen);

						npivLen += buffLenRead;
						npivTLen -= buffLenRead;
						totalLen += buffLenRead;
						offsetNpiv += buffLenRead;
						szBuffNpiv -= buffLenRead;

						// If a child reports more bytes than remained, the cursor overshoots and
						// parsing stops here.
						if ((npivLen > npivByBuf.Length) || (npivTLen < 0))
						{
							throw new Exception("Incorrect buffer offset (" + i + ", " + npivLen + ", " + npivByBuf.Length + ", " + npivTLen + ")");
						}

						m_npiv.Add(npiv);
					}
				}

				// The children must fill the payload exactly. For example, a payload of 300 needs
				// NPIV records summing to 300 and a total of 516. When m_numNpiv is zero, any
				// nonzero payload fails here.
				if (totalLen != (m_payloadSize + 216))
				{
					throw new Exception("Incorrect total buffer size (" + m_payloadSize + ", " + offsetNpiv + ", " + totalLen + ")");
				}
			}
			catch (Exception e)
			{
				// Rethrows with this method's prefix, so messages raised at adapter level name
				// both levels.
				throw new Exception(sCurMethName + e.Message);
			}
			return(totalLen);
		}

		/// <summary>
		/// Appends the port at buffOffset and returns the bytes written. buffOffset and maxLen
		/// advance past the header and every NPIV record.
		/// </summary>
		public int m_setDataIntoBuff(ref byte[] byBuffer, ref int buffOffset, ref int maxLen)
		{
			MethodBase mb            = MethodInfo.GetCurrentMethod();
			string		sCurMethName   = "(SsOneNodeAdaptPort." + mb.Name + ") >> ";
			int			totalLen       = 0;
			
			try
			{
				// Taken from the list, so the header count matches the records the loop below
				// writes.
				m_numNpiv = (uint)m_npiv.Count;
				totalLen = 216;
				
				// Start of this port's header, kept so the size word can be patched after the
				// children are written.
				int  marker = buffOffset;
				SsConst.m_checkAndResizeXmitBuff(totalLen, ref byBuffer, ref buffOffset, ref maxLen);

				// Writes from buffOffset with maxLen as the stream length. The stream constructor
				// throws if that range runs past the array.
				MemoryStream	memStreamWrite = new MemoryStream(byBuffer, buffOffset, maxLen);
				BinaryWriter	writeBin       = new BinaryWriter(memStreamWrite);

				// Provisional value, overwritten at marker once the NPIV lengths are known.
				writeBin.Write(m_payloadSize);
				writeBin.Write(m_portIdx);
				writeBin.Write(m_numLeps);
				writeBin.Write(m_linkStatus);
				writeBin.Write(m_dataRate);
				writeBin.Write(m_dataRateConf);
				writeBin.Write(m_topo);
				writeBin.Write(m_topoConf);
				writeBin.Write(m_sfpType);
				writeBin.Write(m_bbCredit);
				writeBin.Write(m_recvBufCnt);
				writeBin.Write(m_exchAlloc);
				writeBin.Write(m_exchFree);
				writeBin.Write(m_protocol);
				writeBin.Write(m_vsanId);
				writeBin.Write(m_vlanId);
				writeBin.Write(m_frameSize);
				writeBin.Write(m_macMtu);
				writeBin.Write(m_mxId);
				writeBin.Write(m_adjMxId);
				writeBin.Write(m_adjLocEntityIdx);
				writeBin.Write(m_adjLocModuleIdx);
				writeBin.Write(m_adjLocPortIdx);
				writeBin.Write(m_adjType);
				writeBin.Write(m_numNpiv);
				writeBin.Write(m_portDisabled);
				writeBin.Write(m_setPortEvent);
				writeBin.Write(m_cablePushed);
				writeBin.Write(m_reserved);
				writeBin.Write(m_reserved_1);
				writeBin.Write(m_reserved_2);
				writeBin.Write(m_reserved_3);
				writeBin.Write(m_reserved_4);
				writeBin.Write(m_reserved_5);
				writeBin.Write(m_reserved_6);
				writeBin.Write(m_reserved_7);
				writeBin.Write(m_reserved_8);
				writeBin.Write(m_reserved_9);
				writeBin.Write(m_reserved_10);
				writeBin.Write(m_reserved_11);
				writeBin.Write(m_reserved_12);
				writeBin.Write(m_reserved_13);
				writeBin.Write(m_reserved_14);
				writeBin.Write(m_reserved_15);
				writeBin.Write(m_wwpn, 0, 8);
				writeBin.Write(m_wwnn, 0, 8);
				writeBin.Write(m_fabPortWwn, 0, 8);
				writeBin.Write(m_burnInMac, 0, 8);
				writeBin.Write(m_lepMac, 0, 8);
				writeBin.Close();
				memStreamWrite.Close();
				memStreamWrite = null;
				writeBin       = null;			

				// Moves the caller's cursor past the 216-byte header, so the children write
				// directly after it.
				buffOffset = buffOffset + totalLen;
				maxLen     = maxLen - totalLen;

				if ((buffOffset > byBuffer.Length) || (maxLen < 0))
				{
					throw new Exception("Incorrect write buffer size (" + buffOffset + ", " + byBuffer.Length + ", " + maxLen + ", " + totalLen + ")");
				}

				// Reset so it accumulates the lengths the children actually write.
				m_payloadSize = 0;

				if (m_numNpiv > 0)
				{
					for (int  i=0; i<m_numNpiv; i++)
					{
						SsOneNodeAdaptPortNpiv  npiv = (SsOneNodeAdaptPortNpiv)m_npiv[i];
						// Each child advances buffOffset and maxLen itself, so the records land
						// back to back.
						int                     buffLenWrite = npiv.m_setDataIntoBuff(ref byBuffer, ref buffOffset, ref maxLen);

						totalLen      += buffLenWrite;
						m_payloadSize += (uint)buffLenWrite;
					}
				}
					
				if ((m_payloadSize + 216) != totalLen)
				{
					throw new Exception("Incorrect payload length (" + m_payloadSize + ", " + totalLen + ")");
				}

				// Patches the first 4 bytes of this port's header. For example, three NPIV entries
				// of 144 bytes each store 432 here, and the method returns 648.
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
