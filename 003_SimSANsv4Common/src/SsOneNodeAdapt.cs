/*
 * Converts one adapter record between its object form and a little-endian byte layout: an 88-byte
 * fixed header followed by a payload of port records, each parsed or written by
 * SsOneNodeAdaptPort. Reading parses the header, copies the declared payload, then hands each port
 * the unread rest of that copy and checks that the consumed lengths add up to the payload size.
 * Writing emits the header with a provisional size, lets each port append itself, then patches the
 * header's first word with the summed port lengths. Failures surface as exceptions whose messages
 * are prefixed by the method that raised them.
 */
using System;
using System.Collections;
using System.Reflection;
using System.IO;

namespace SimSANs_v4_Common
{
	/***************************************************************/
	/* SsOneNodeAdapt                                              */
	/***************************************************************/

	public class SsOneNodeAdapt : SsBaseObject
	{
		/// <summary>
		/// First header word. On read it bounds the port records that follow. On write it is
		/// recomputed from the ports' written lengths and patched into place.
		/// </summary>
		public uint        m_payloadSize;
		/// <summary>
		/// On read this sets how many port records are parsed. On write it is replaced by
		/// m_ports.Count.
		/// </summary>
		public uint        m_numPorts;
		public uint        m_isFcoe;
		public uint        m_adaptIdx;
		public uint        m_adaptCpuId;
		public uint        m_adaptCpuModelLen;
		public uint        m_adaptCpuCnt;
		public uint        m_reserved;
		public uint        m_reserved_1;
		public uint        m_reserved_2;
		public uint        m_reserved_3;
		public uint        m_reserved_4;
		public uint        m_reserved_5;
		public uint        m_reserved_6;
		/// <summary>
		/// m_setDataIntoBuff writes exactly 32 bytes from this array, so it must hold at least that
		/// many.
		/// </summary>
		public byte[]      m_adaptCpuModel = new byte[32];
		/// <summary>
		/// Decoded from m_adaptCpuModel on read. It is never written back, so setting only this
		/// string leaves the serialized model unchanged.
		/// </summary>
		public string      m_szAdaptCpuModel = "";
		public ArrayList   m_ports = new ArrayList();

		/// <summary>
		/// Empties the port list. m_getDataFromBuff appends without clearing, so an object reused
		/// for a second read keeps its old ports in front unless this is called first.
		/// </summary>
		public void m_cleanupArrayLists()
		{
			m_ports.Clear();
		}

		public SsOneNodeAdapt()
		{
			m_cleanupArrayLists();
		}

		/// <summary>
		/// Only the string form of the CPU model is set here. m_adaptCpuModel and
		/// m_adaptCpuModelLen keep their defaults, and those defaults are what m_setDataIntoBuff
		/// writes.
		/// </summary>
		public SsOneNodeAdapt(Boolean isFcoe, uint adaptIdx, string cpuModel)
		{
			m_cleanupArrayLists();
			
			if (isFcoe == true)
			{
				m_isFcoe = 1;
			}
			else
			{
				m_isFcoe = 0;
			}

			m_adaptIdx        = adaptIdx;
			m_szAdaptCpuModel = cpuModel;
		}

		/// <summary>
		/// Parses the record at offset, with nBytes available, and returns the bytes consumed. That
		/// is 88 plus the ports' lengths, or just 88 when m_numPorts is zero; in that case
		/// m_payloadSize is checked only against the buffer.
		/// </summary>
		public int m_getDataFromBuff(byte[] byBuffer, int offset, int nBytes)
		{
			MethodBase mb = MethodInfo.GetCurrentMethod();
			string	   sCurMethName = "(SsOneNodeAdapt." + mb.Name + ") >> ";
			int	       totalLen = 0;

			try
			{
				// 88 bytes is the fixed header: fourteen 32-bit words (56 bytes) plus the 32-byte
				// model field.
				if (nBytes < 88)
				{
					throw new Exception("Incorrect buffer size " + nBytes);
				}

				MemoryStream   memStreamRead   = new MemoryStream(byBuffer, offset, nBytes);
				BinaryReader   readBin         = new BinaryReader(memStreamRead);

				m_payloadSize      = readBin.ReadUInt32();
				m_numPorts         = readBin.ReadUInt32();
				m_isFcoe           = readBin.ReadUInt32();
				m_adaptIdx         = readBin.ReadUInt32();
				m_adaptCpuId       = readBin.ReadUInt32();
				m_adaptCpuModelLen = readBin.ReadUInt32();
				m_adaptCpuCnt      = readBin.ReadUInt32();
				m_reserved         = readBin.ReadUInt32();
				m_reserved_1       = readBin.ReadUInt32();
				m_reserved_2       = readBin.ReadUInt32();
				m_reserved_3       = readBin.ReadUInt32();
				m_reserved_4       = readBin.ReadUInt32();
				m_reserved_5       = readBin.ReadUInt32();
				m_reserved_6       = readBin.ReadUInt32();
				m_adaptCpuModel    = readBin.ReadBytes(32);

				readBin.Close();
				memStreamRead.Close();

				// Caps the decoded length at the 32-byte field; for example, a declared length of
				// 40 decodes only 32 bytes.
				int  szmLen = (m_adaptCpuModelLen > 32u) ? 32 : (int)m_adaptCpuModelLen;
				m_szAdaptCpuModel = SsConst.ssByteArrayToString(m_adaptCpuModel, szmLen);

				totalLen += 88;

				// Each port needs at least its 216-byte header, so 3 ports need a payload of at
				// least 648.
				if (m_payloadSize < (m_numPorts * 216u))
				{
					throw new Exception("Incorrect payload size (" + m_payloadSize + ", " + m_numPorts + ")");
				}

				// The int and uint operands are compared as long. After this check m_payloadSize
				// fits in an int, so the (int) cast below cannot go negative.
				if ((nBytes - 88) < m_payloadSize)
				{
					throw new Exception("Incorrect buffer payload size (" + nBytes + ", " + m_payloadSize + ")");
				}

				if (m_numPorts > 0)
				{
					int  xOffset = offset + 88;
					int  xSzBuff = nBytes - 88;

					MemoryStream   xMemStreamRead   = new MemoryStream(byBuffer, xOffset, xSzBuff);
					BinaryReader   xReadBin         = new BinaryReader(xMemStreamRead);
					byte[]         xByBuf           = new byte[m_payloadSize];

					// Copies only the declared payload, so port parsing cannot see bytes past it.
					// Offsets into xByBuf start at 0.
					xByBuf = xReadBin.ReadBytes((int)m_payloadSize);

					xReadBin.Close();
					xMemStreamRead.Close();
					xMemStreamRead   = null;
					xReadBin         = null;

					int  xLen  = 0;
					int  xTLen = xByBuf.Length;

					for (uint i=0; i<m_numPorts; i++)
					{
						SsOneNodeAdaptPort  oneNodeAdaptPort = new SsOneNodeAdaptPort();
						// Each port receives everything left in the copy and returns how much it
						// consumed, which moves the cursor to the next port.
						int                 buffLenRead = oneNodeAdaptPort.m_getDataFromBuff(xByBuf, xLen, xTLen);

						xLen += buffLenRead;
						xTLen -= buffLenRead;
						totalLen += buffLenRead;

						if ((xLen > xByBuf.Length) || (xTLen < 0))
						{
							throw new Exception("Incorrect buffer offset (" + i + ", " + xLen + ", " + xByBuf.Length + ", " + xTLen + ")");
						}

						m_ports.Add(oneNodeAdaptPort);
					}

					// The ports must consume the payload exactly. For example, ports of 216 and
					// 360 bytes must match a payload of 576 and a total of 664.
					if ((m_payloadSize != xLen) || (totalLen != (m_payloadSize + 88)))
					{
						throw new Exception("Incorrect total buffer size (" + m_payloadSize + ", " + xLen + ", " + totalLen + ")");
					}
				}
			}
			catch (Exception e)
			{
				// Catches every exception, framework ones included, and rethrows a plain Exception
				// with this method's prefix. Nested failures then read like
				// "(SsOneNodeAdapt.m_getDataFromBuff) >> (SsOneNodeAdaptPort.m_getDataFromBuff) >>
				// Incorrect buffer size 100", but the original type and stack are lost.
				throw new Exception(sCurMethName + e.Message);
			}

			return(totalLen);
		}

		/// <summary>
		/// Appends the record at buffOffset and returns the bytes written. buffOffset and maxLen
		/// advance past everything written, and byBuffer is passed by ref so the resize helper and
		/// the ports are able to replace it.
		/// </summary>
		public int m_setDataIntoBuff(ref byte[] byBuffer, ref int buffOffset, ref int maxLen)
		{
			MethodBase mb = MethodInfo.GetCurrentMethod();
			string	   sCurMethName = "(SsOneNodeAdapt." + mb.Name + ") >> ";
			int	       totalLen = 0;
			
			try
			{
				m_numPorts = (uint)m_ports.Count;
				totalLen = 88;
				
				// Remembers where the header begins, so its size word can be patched once the port
				// lengths are known.
				int  marker = buffOffset;
				SsConst.m_checkAndResizeXmitBuff(totalLen, ref byBuffer, ref buffOffset, ref maxLen);

				MemoryStream	memStreamWrite = new MemoryStream(byBuffer, buffOffset, maxLen);
				BinaryWriter	writeBin       = new BinaryWriter(memStreamWrite);

				// Provisional: this is whatever m_payloadSize held before the call, and it is
				// overwritten at marker below.
				writeBin.Write(m_payloadSize);
				writeBin.Write(m_numPorts);
				writeBin.Write(m_isFcoe);
				writeBin.Write(m_adaptIdx);
				writeBin.Write(m_adaptCpuId);
				writeBin.Write(m_adaptCpuModelLen);
				writeBin.Write(m_adaptCpuCnt);
				writeBin.Write(m_reserved);
				writeBin.Write(m_reserved_1);
				writeBin.Write(m_reserved_2);
				writeBin.Write(m_reserved_3);
				writeBin.Write(m_reserved_4);
				writeBin.Write(m_reserved_5);
				writeBin.Write(m_reserved_6);
				writeBin.Write(m_adaptCpuModel, 0, 32);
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
				
				// Reset so the loop sums the lengths the ports actually write.
				m_payloadSize = 0;

				if (m_numPorts > 0)
				{
					for (int  i=0; i<m_numPorts; i++)
					{
						SsOneNodeAdaptPort  oneNodeAdaptPort = (SsOneNodeAdaptPort)m_ports[i];
						int                 buffLenWrite = oneNodeAdaptPort.m_setDataIntoBuff(ref byBuffer, ref buffOffset, ref maxLen);

						totalLen      += buffLenWrite;
						m_payloadSize += (uint)buffLenWrite;
					}
				}

				if ((m_payloadSize + 88) != totalLen)
				{
					throw new Exception("Incorrect payload length (" + m_payloadSize + ", " + totalLen + ")");
				}

				// Rewrites only the 4-byte size word at the header start. For example, two ports
				// writing 216 bytes each store 432 here, and the method returns 520.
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
