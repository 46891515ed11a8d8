/*
 * Converts a collection of SAN node records to and from a flat little-endian byte buffer. The
 * record opens with a 24-byte header of six uint fields. The first field is the byte length of
 * everything after the header, and the second is the node count. Node records follow back to back,
 * each parsed or written by SsOneNode. Reading fills m_nodes and returns the bytes consumed.
 * Writing takes the count from m_nodes, writes a placeholder header, appends every node, then
 * patches the real payload length into the first four header bytes.
 */
using System;
using System.Reflection;
using System.IO;
using System.Collections;

namespace SimSANs_v4_Common
{
    public class SsAllSanNodes : SsBaseObject
    {
        /// <summary>
        /// On read, this is the payload length taken from the buffer. After m_setDataIntoBuff, it
        /// is the summed length of the node records just written.
        /// </summary>
        public uint m_payloadSize = 0;
        public uint m_numNodes = 0;
        public uint m_reserved = 0;
        public uint m_reserved_1 = 0;
        public uint m_reserved_2 = 0;
        public uint m_reserved_3 = 0;

        /// <summary>
        /// Expected to hold SsOneNode objects only, because m_setDataIntoBuff casts every entry to
        /// SsOneNode and any other type makes serialization fail with a prefixed message.
        /// </summary>
        public ArrayList m_nodes = new ArrayList();

        public SsAllSanNodes()
        {
            m_nodes.Clear();
        }

        /// <summary>
        /// Parses the header at offset and then the node records after it, all within the nBytes
        /// window, and returns 24 plus the payload length. For example, two nodes with no child
        /// records give a payload of 448 and a return of 472. Nodes are appended to m_nodes, which
        /// is not cleared here, so parsing twice into one object accumulates nodes.
        /// </summary>
        public int m_getDataFromBuff(byte[] byBuffer, int offset, int nBytes)
        {
            MethodBase method = MethodBase.GetCurrentMethod();
            // Prefix for every exception message leaving this method, and nested calls stack their
            // prefixes, e.g. "(SsAllSanNodes.m_getDataFromBuff) >> (SsOneNode.m_getDataFromBuff)
            // >> Incorrect buffer size 100".
            String str = "(SsAllSanNodes." + method.Name + ") >> ";

            int totLen = 0;

            try
            {
                //====================================
                // Check for buffer length error
                //====================================
                if (nBytes < 24)
                {
                    throw (new Exception("Incorrect buffer size " + nBytes));
                }

                // The six reads below consume exactly the 24 header bytes that the size check
                // guarantees are present.
                MemoryStream memStream = new MemoryStream(byBuffer, offset, nBytes);
                BinaryReader binaryReader = new BinaryReader(memStream);

                //====================================
                // Read buffer data
                //====================================
                m_payloadSize = binaryReader.ReadUInt32();
                m_numNodes    = binaryReader.ReadUInt32();
                m_reserved    = binaryReader.ReadUInt32();
                m_reserved_1  = binaryReader.ReadUInt32();
                m_reserved_2  = binaryReader.ReadUInt32();
                m_reserved_3  = binaryReader.ReadUInt32();

                binaryReader.Close();
                memStream.Close();

                totLen += 24;

                //====================================
                // Check for buffer length error
                //====================================
                if (m_payloadSize < (m_numNodes * 224u))
                {
                    // Each node record has its own fixed 224-byte header, so a payload shorter
                    // than m_numNodes times 224 cannot hold the announced nodes.
                    throw (new Exception("Incorrect payload size (" + m_payloadSize + ", " + m_numNodes + ")"));
                }

                // The window after the header must hold the whole payload. nBytes is at least 24
                // here, so the subtraction is not negative before the cast.
                if (((uint)(nBytes - 24)) < m_payloadSize)
                {
                    throw (new Exception("Incorrect buffer payload size (" + nBytes + ", " + m_payloadSize + ")"));
                }

                // With zero nodes, no payload bytes are parsed and the method returns 24, whatever
                // m_payloadSize says.
                if (m_numNodes > 0)
                {
                    int  newOffset = offset + 24;
                    int  newLen    = nBytes - 24;

                    MemoryStream m_memStream = new MemoryStream(byBuffer, newOffset, newLen);
                    BinaryReader m_binaryReader = new BinaryReader(m_memStream);

                    //=====================================
                    // Get data starting from start of
                    // SAN node arrays
                    //=====================================
                    byte[] nodesBytes = new byte[(uint)m_payloadSize];
                    // Copies exactly the payload into a fresh zero-based array, so node parsing
                    // cannot see bytes past this record.
                    nodesBytes = m_binaryReader.ReadBytes((int)m_payloadSize);
                    m_binaryReader.Close();
                    m_memStream.Close();

                    int _offset = 0;
                    int _nBytes = nodesBytes.Length;
                    
                    int  recLen;

                    // Get SAN node data
                    for (uint i = 0; i < m_numNodes; i++)
                    {
                        SsOneNode node = new SsOneNode();
                     
                        // Each node returns the bytes it consumed, meaning its 224-byte header
                        // plus its children. That count moves _offset to the next node's start and
                        // shrinks _nBytes by the same amount.
                        recLen = node.m_getDataFromBuff(nodesBytes, _offset, _nBytes);

                        _offset += recLen;
                        _nBytes -= recLen;

                        totLen += recLen;

                        //=================================================
                        // Check for buffer length errors. Just in case.
                        //=================================================
                        if (_offset > nodesBytes.Length || _nBytes < 0)
                        {
                            throw (new Exception("Incorrect buffer offset (" + i + ", " + _offset + ", " + nodesBytes.Length + ", " + _nBytes + ")"));
                        }

                        //=================================================
                        //. SAN node is populated with data from buffer,
                        //. add SAN node object to lists 
                        //=================================================
                        m_nodes.Add(node);
                    }

                    // Both sums must land exactly on the announced sizes, so leftover payload
                    // bytes after the last node fail the parse.
                    if (m_payloadSize != _offset || ((uint)totLen) != ((uint)(m_payloadSize + 24)))
                    {
                        throw (new Exception("Incorrect total buffer size (" + m_payloadSize + ", " + _offset + ", " + totLen + ")"));
                    }     
                }                
            }
            catch (Exception e)
            {
                // Only the message is carried over; the caught exception's type and stack trace
                // are not attached.
                throw (new Exception(str + e.Message));
            }
    
            return totLen;
        }

        /// <summary>
        /// Writes the header and all nodes at buffOffset and returns the bytes written. The buffer,
        /// offset and remaining length are passed by ref here and onward to
        /// SsConst.m_checkAndResizeXmitBuff and to every node, so the caller's values end up just
        /// past the whole record.
        /// </summary>
        public int m_setDataIntoBuff(ref byte[] byBuffer, ref int buffOffset, ref int maxLen)
        {
            MethodBase method = MethodBase.GetCurrentMethod();
            String str = "(SsAllSanNodes." + method.Name + ") >> ";

            int retLen = 0;

            try
            {
                //=====================================================
                // Set payload header and "element count" fields
                //=====================================================
                m_numNodes    = (uint)m_nodes.Count;
                retLen        = 24;
                // Header start, kept so the payload length can be written here once all nodes are
                // done.
                int origOffset = buffOffset;

                SsConst.m_checkAndResizeXmitBuff(retLen, ref byBuffer, ref buffOffset, ref maxLen);

                // maxLen is used as the stream length, so buffOffset plus maxLen must not pass the
                // end of byBuffer.
                MemoryStream memStream = new MemoryStream(byBuffer, buffOffset, maxLen);
                BinaryWriter binWriter = new BinaryWriter(memStream);

                //==================================================
                // Since each element has its own "undefined" length
                // we can't set this information into the buffer
                // till we are done processing it. So write a
                // placeholder payload length for now
                //==================================================
                binWriter.Write(this.m_payloadSize);
                // Field order must match the reads in m_getDataFromBuff.
                binWriter.Write(this.m_numNodes);
                binWriter.Write(this.m_reserved);
                binWriter.Write(this.m_reserved_1);
                binWriter.Write(this.m_reserved_2);
                binWriter.Write(this.m_reserved_3);

                binWriter.Close();
                memStream.Close();

                buffOffset = buffOffset + retLen;
                maxLen     = maxLen - retLen;

                //=======================================
                // Check for buffer length errors.
                //=======================================
                if ((buffOffset > byBuffer.Length) || (maxLen < 0))
                {
                    throw (new Exception("Incorrect write buffer size (" + buffOffset + ", " + byBuffer.Length + ", " + maxLen + ", " + retLen + ")"));
                }

                //=======================================
                // Set record payload size
                //=======================================
                this.m_payloadSize = 0;

                //=======================================
                // Set array list payload
                //=======================================
                if (this.m_numNodes > 0)
                {
                    // m_payloadSize was reset to zero above and grows by each node's returned
                    // length, so after the loop it is the exact payload size.
                    for (uint i = 0; i < m_numNodes; i++)
                    {
                        SsOneNode node = (SsOneNode)this.m_nodes[(int)i];
                        
                        // Each node writes itself at the current buffOffset and advances
                        // buffOffset and maxLen, so nodes land back to back in list order.
                        int _retLen = node.m_setDataIntoBuff(ref byBuffer, ref buffOffset, ref maxLen);

                        retLen             += _retLen;
                        this.m_payloadSize += ((uint)_retLen);
                    }
                }

                //===================================================
                // Check payload total aginst calculated buffer size
                //===================================================
                if (retLen != (int)(this.m_payloadSize + 24))
                {
                    // retLen started at 24 and received the same increments as m_payloadSize, so
                    // the two stay 24 apart.
                    throw (new Exception("Incorrect payload length (" + this.m_payloadSize + ", " + retLen + ")"));
                }

                //===================================================
                // Calculated payload size is correct. 
                // Write it into the buffer now.
                //===================================================
                memStream = new MemoryStream(byBuffer, origOffset, 4);
                // A 4-byte window at the header start overwrites the placeholder with the computed
                // length, e.g. 448 for two childless nodes.
                binWriter = new BinaryWriter(memStream);
                binWriter.Write(this.m_payloadSize);
                binWriter.Close();
                memStream.Close();
            }
            catch (Exception e)
            {
                throw (new Exception(str + e.Message));
            }

            return retLen;
        }
    }
}
