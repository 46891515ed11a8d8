/*
 * Converts one SAN node record to and from little-endian bytes, including its nested child
 * records. The record is a fixed 224-byte header (32 uint fields, a 64-byte alias, a 32-byte CPU
 * model) whose first field is the byte length of the children after it. Five child sections follow
 * in a fixed order: adapters, SCSI devices, IO generators, clients, backends, each sized by a
 * header count. Reading walks them in that order as each child reports its byte count. Writing
 * recomputes the counts from the lists, writes a placeholder length, appends every child, then
 * patches the real length.
 */
using System;
using System.Reflection;
using System.Collections;
using System.IO;

namespace SimSANs_v4_Common
{ 

    public class SsOneNode : SsBaseObject
    {
        // m_nodeType values: 1 is a host, 2 a storage device (the one with FEIB adapters)
        public enum OneNodeTypes : uint
        {
            AL_FEIB_NODE = SsConst.ENTITY_TYPE_DEV
        }

        /// <summary>
        /// Byte length of all child records after the 224-byte header, not counting the header
        /// itself.
        /// </summary>
        public uint m_payloadSize = 0;
        public uint m_nodeType = 0;
        public uint m_nodeIdx = 0;
        public uint m_adaptCnt = 0;
        /// <summary>
        /// Unlike the five list counts, this field is not recomputed from a list before writing; it
        /// is sent as set.
        /// </summary>
        public uint m_adaptPortCnt = 0;
        public uint m_nodeCpuId = 0;
        public uint m_nodeCpuCnt = 0;
        /// <summary>
        /// Number of meaningful bytes in m_cpuModel, clamped to 32 before decoding on read.
        /// </summary>
        public uint m_nodeCpuModelLen = 0;
        public uint m_vendorId = 0;
        /// <summary>
        /// Number of meaningful bytes in m_alias, clamped to 64 before decoding on read.
        /// </summary>
        public uint m_aliasLen = 0;
        public uint m_scsiDevCnt = 0;
        public uint m_scsiTov = 0;
        public uint m_scsiQueDepth = 0;
        public uint m_ioGenCnt = 0;
        public uint m_clientCnt = 0;
        public uint m_isPowerOn = 0;
        public uint m_backendCnt = 0;
        public uint m_backendIdx = 0;
        public uint m_reserved = 0;
        public uint m_reserved_1 = 0;
        public uint m_reserved_2 = 0;
        public uint m_reserved_3 = 0;
        public uint m_reserved_4 = 0;
        public uint m_reserved_5 = 0;
        public uint m_reserved_6 = 0;
        public uint m_reserved_7 = 0;
        public uint m_reserved_8 = 0;
        public uint m_reserved_9 = 0;
        public uint m_reserved_10 = 0;
        public uint m_reserved_11 = 0;
        public uint m_reserved_12 = 0;
        public uint m_reserved_13 = 0;

        /// <summary>
        /// Fixed 64-byte wire field, of which writing copies the first 64 bytes, so a shorter array
        /// makes m_setDataIntoBuff throw.
        /// </summary>
        public byte[] m_alias = new Byte[64];
        /// <summary>
        /// Fixed 32-byte wire field, of which writing copies the first 32 bytes, so a shorter array
        /// makes m_setDataIntoBuff throw.
        /// </summary>
        public byte[] m_cpuModel = new Byte[32];

        /// <summary>
        /// Decoded text, set by m_getDataFromBuff or the three-argument constructor and never
        /// written to the buffer.
        /// </summary>
        public String m_szAlias = "";
        public String m_szCpuModel = "";

        /// <summary>
        /// Empties all five child lists. The constructors call this on lists that the field
        /// initializers already created, since those run before any constructor body.
        /// </summary>
        public void m_cleanupArrayLists()
        {
            m_adapters.Clear();
            m_scsiDevs.Clear();
            m_ioGens.Clear();
            m_clients.Clear();
            m_backends.Clear();
        }

        /// <summary>
        /// Each list is cast back to one type when writing: SsOneNodeAdapt, SsOneNodeScsiDev,
        /// SsOneNodeIoGen, SsOneNodeClient and SsOneNodeBackend respectively. A wrong entry type
        /// makes serialization fail.
        /// </summary>
        public ArrayList m_adapters = new ArrayList();
        public ArrayList m_scsiDevs = new ArrayList();
        public ArrayList m_ioGens   = new ArrayList();
        public ArrayList m_clients  = new ArrayList();
        public ArrayList m_backends = new ArrayList();

        public SsOneNode()
        {
            this.m_cleanupArrayLists();
        }

        /// <summary>
        /// Sets only the index and the two decoded strings. m_alias, m_cpuModel and their length
        /// fields keep their defaults, and it is those fields, not the strings, that
        /// m_setDataIntoBuff writes.
        /// </summary>
        public SsOneNode(uint nodeIdx, String alias, String cpuModel)
        {
            this.m_cleanupArrayLists();

            this.m_nodeIdx = nodeIdx;
            this.m_szAlias = alias;
            this.m_szCpuModel = cpuModel;
        }

        /// <summary>
        /// Parses one node at offset within nBytes and returns the bytes consumed, which is 224
        /// plus the child records. Children are appended to lists that are not cleared first.
        /// Example: a node with two backends has m_payloadSize 192 and returns 224 + 2 × 96 = 416.
        /// </summary>
        public int m_getDataFromBuff(byte[] byBuffer, int offset, int nBytes)
        {
            MethodBase method = MethodBase.GetCurrentMethod();
            String str = "(SsOneNode." + method.Name + ") >> ";
                       
            int totLen = 0;

            try
            {
                //====================================
                // Check for buffer length error
                //====================================
                if (nBytes < 224)
                {
                    // The fixed header alone takes 224 bytes.
                    throw (new Exception("Incorrect buffer size " + nBytes));
                }

                MemoryStream memStream = new MemoryStream(byBuffer, offset, nBytes);
                BinaryReader binaryReader = new BinaryReader(memStream);

                //====================================
                // Read buffer data
                //====================================
                this.m_payloadSize       = binaryReader.ReadUInt32();
                // The order of these reads must match the writes in m_setDataIntoBuff field for
                // field. The 32 uints fill the first 128 header bytes.
                this.m_nodeType          = binaryReader.ReadUInt32();
                this.m_nodeIdx           = binaryReader.ReadUInt32();
                this.m_adaptCnt          = binaryReader.ReadUInt32();
                this.m_adaptPortCnt      = binaryReader.ReadUInt32();
                this.m_nodeCpuId         = binaryReader.ReadUInt32();
                this.m_nodeCpuCnt        = binaryReader.ReadUInt32();
                this.m_nodeCpuModelLen   = binaryReader.ReadUInt32();
                this.m_vendorId          = binaryReader.ReadUInt32();
                this.m_aliasLen          = binaryReader.ReadUInt32();
                this.m_scsiDevCnt        = binaryReader.ReadUInt32();
                this.m_scsiTov           = binaryReader.ReadUInt32();
                this.m_scsiQueDepth      = binaryReader.ReadUInt32();
                this.m_ioGenCnt          = binaryReader.ReadUInt32();
                this.m_clientCnt         = binaryReader.ReadUInt32();
                this.m_isPowerOn         = binaryReader.ReadUInt32();
                this.m_backendCnt        = binaryReader.ReadUInt32();
                this.m_backendIdx        = binaryReader.ReadUInt32();
                this.m_reserved          = binaryReader.ReadUInt32();
                this.m_reserved_1 = binaryReader.ReadUInt32();
                this.m_reserved_2 = binaryReader.ReadUInt32();
                this.m_reserved_3 = binaryReader.ReadUInt32();
                this.m_reserved_4 = binaryReader.ReadUInt32();
                this.m_reserved_5 = binaryReader.ReadUInt32();
                this.m_reserved_6 = binaryReader.ReadUInt32();
                this.m_reserved_7 = binaryReader.ReadUInt32();
                this.m_reserved_8 = binaryReader.ReadUInt32();
                this.m_reserved_9 = binaryReader.ReadUInt32();
                this.m_reserved_10 = binaryReader.ReadUInt32();
                this.m_reserved_11 = binaryReader.ReadUInt32();
                this.m_reserved_12 = binaryReader.ReadUInt32();
                this.m_reserved_13 = binaryReader.ReadUInt32();
                // The last 96 header bytes are the alias and CPU model fields, and the size check
                // above guarantees both reads return full arrays.
                this.m_alias = binaryReader.ReadBytes(64);
                this.m_cpuModel = binaryReader.ReadBytes(32);

                binaryReader.Close();
                memStream.Close();

                // Caps the declared length at the array size, so an m_aliasLen of 100 decodes 64
                // bytes while an m_aliasLen of 10 decodes 10.
                int sleng = (m_aliasLen > 64) ? 64 : (int)m_aliasLen;
                m_szAlias = SsConst.ssByteArrayToString(m_alias, sleng);
                                                            
                sleng = (m_nodeCpuModelLen > 32) ? 32 : (int)m_nodeCpuModelLen;
                m_szCpuModel = SsConst.ssByteArrayToString(m_cpuModel, sleng);

                totLen += 224;

                //===========================================
                // Check for buffer payload length error
                //===========================================
                if ((uint)(nBytes - 224) < this.m_payloadSize)
                {
                    // Everything after the header in the window must be at least m_payloadSize.
                    // nBytes is at least 224 here, so the subtraction is not negative.
                    throw (new Exception("Incorrect buffer payload size (" + nBytes + ", " + this.m_payloadSize + ")"));
                }

                // These track, in the caller's buffer, where the next child section starts and how
                // much of the window remains. Each section loop below advances them by the bytes
                // its children used.
                int newOffset = offset + 224;
                int newLen    = nBytes - 224;

                //=====================================
                // Get SAN node adapter data
                //=====================================
                if (this.m_adaptCnt > 0)
                {
                    // Copies everything left in the window, not only this node's payload, into a
                    // zero-based array. When called from SsAllSanNodes, that window also spans
                    // later nodes' bytes.
                    MemoryStream m_memStream = new MemoryStream(byBuffer, newOffset, newLen);
                    BinaryReader m_binaryReader = new BinaryReader(m_memStream);

                    byte[] adaptBytes = new byte[newLen];
                    adaptBytes = m_binaryReader.ReadBytes(newLen);
                    m_binaryReader.Close();
                    m_memStream.Close();

                    int _offset = 0;
                    int nBytes_ = adaptBytes.Length;
                    int recLen;

                    for (uint i = 0; i < this.m_adaptCnt; i++)
                    {
                        SsOneNodeAdapt adapt = new SsOneNodeAdapt();

                        // The adapter parses from _offset and returns its length. _offset and
                        // nBytes_ walk the copy, while newOffset and newLen move the same amount
                        // in byBuffer, so the next section begins right after the last adapter.
                        recLen = adapt.m_getDataFromBuff(adaptBytes, _offset, nBytes_);

                        _offset += recLen;
                        nBytes_ -= recLen;

                        totLen += recLen;
                        newOffset += recLen;
                        newLen -= recLen;
                        
                        //=================================================
                        // Check for buffer length errors.
                        //=================================================
                        if (_offset > adaptBytes.Length || nBytes_ < 0)
                        {
                            // Fails when a child reports more bytes than the copy holds.
                            throw (new Exception("Incorrect buffer offset (" + i + ", " + _offset + ", " + adaptBytes.Length + ", " + nBytes_ + ")"));
                        }

                        //=================================================
                        // Adapt is populated with data from buffer, 
                        // add adapt object to lists 
                        //=================================================
                        this.m_adapters.Add(adapt);
                    }
                }

                //=====================================
                // Get SAN node SCSI device data
                //=====================================
                if (this.m_scsiDevCnt > 0)
                {
                    // SCSI devices start where the adapters ended, or at the header end if there
                    // are none. The same copy-and-walk pattern repeats for each remaining section.
                    MemoryStream m_memStream = new MemoryStream(byBuffer, newOffset, newLen);
                    BinaryReader m_binaryReader = new BinaryReader(m_memStream);

                    byte[] scsiDevBytes = new byte[newLen];
                    scsiDevBytes = m_binaryReader.ReadBytes(newLen);
                    m_binaryReader.Close();
                    m_memStream.Close();

                    int _offset = 0;
                    int nBytes_ = scsiDevBytes.Length;
                    int recLen;

                    for (uint i = 0; i < this.m_scsiDevCnt; i++)
                    {
                        SsOneNodeScsiDev scsiDev = new SsOneNodeScsiDev();

                        recLen = scsiDev.m_getDataFromBuff(scsiDevBytes, _offset, nBytes_);

                        _offset += recLen;
                        nBytes_ -= recLen;

                        totLen += recLen;
                        newOffset += recLen;
                        newLen -= recLen;

                        //=================================================
                        // Check for buffer length errors. Just in case.
                        //=================================================
                        if (_offset > scsiDevBytes.Length || nBytes_ < 0)
                        {
                            throw (new Exception("Incorrect buffer offset (" + i + ", " + _offset + ", " + scsiDevBytes.Length + ", " + nBytes_ + ")"));
                        }

                        //=================================================
                        // SCSI device is populated with data from buffer, add object list
                        //=================================================
                        this.m_scsiDevs.Add(scsiDev);
                    }
                }

                //=====================================
                // Get SAN node IO Genrator data
                //=====================================
                if (this.m_ioGenCnt > 0)
                {
                    // IO generators follow the SCSI devices.
                    MemoryStream m_memStream = new MemoryStream(byBuffer, newOffset, newLen);
                    BinaryReader m_binaryReader = new BinaryReader(m_memStream);

                    byte[] ioGenBytes = new byte[newLen];
                    ioGenBytes = m_binaryReader.ReadBytes(newLen);
                    m_binaryReader.Close();
                    m_memStream.Close();

                    int _offset = 0;
                    int nBytes_ = ioGenBytes.Length;
                    int recLen;

                    for (uint i = 0; i < this.m_ioGenCnt; i++)
                    {
                        SsOneNodeIoGen ioGen = new SsOneNodeIoGen();

                        recLen = ioGen.m_getDataFromBuff(ioGenBytes, _offset, nBytes_);

                        _offset += recLen;
                        nBytes_ -= recLen;

                        totLen += recLen;
                        newOffset += recLen;
                        newLen -= recLen;

                        //=================================================
                        // Check for buffer length errors. Just in case.
                        //=================================================
                        if (_offset > ioGenBytes.Length || nBytes_ < 0)
                        {
                            throw (new Exception("Incorrect buffer offset (" + i + ", " + _offset + ", " + ioGenBytes.Length + ", " + nBytes_ + ")"));
                        }

                        //=================================================
                        // IO generator is populated with data from buffer, 
                        // add IO generator object to lists 
                        //=================================================
                        this.m_ioGens.Add(ioGen);
                    }
                }

                //=====================================
                // Get SAN node client data
                //=====================================
                if (this.m_clientCnt > 0)
                {
                    // Clients follow the IO generators.
                    MemoryStream m_memStream = new MemoryStream(byBuffer, newOffset, newLen);
                    BinaryReader m_binaryReader = new BinaryReader(m_memStream);

                    byte[] clientBytes = new byte[newLen];
                    clientBytes = m_binaryReader.ReadBytes(newLen);
                    m_binaryReader.Close();
                    m_memStream.Close();

                    int _offset = 0;
                    int nBytes_ = clientBytes.Length;
                    int recLen;

                    for (uint i = 0; i < this.m_clientCnt; i++)
                    {
                        SsOneNodeClient client = new SsOneNodeClient();

                        recLen = client.m_getDataFromBuff(clientBytes, _offset, nBytes_);

                        _offset += recLen;
                        nBytes_ -= recLen;

                        totLen += recLen;
                        newOffset += recLen;
                        newLen -= recLen;

                        //=================================================
                        // Check for buffer length errors. Just in case.
                        //=================================================
                        if (_offset > clientBytes.Length || nBytes_ < 0)
                        {
                            throw (new Exception("Incorrect buffer offset (" + i + ", " + _offset + ", " + clientBytes.Length + ", " + nBytes_ + ")"));
                        }

                        //=================================================
                        // Client is populated with data from buffer, add object list
                        //=================================================
                        this.m_clients.Add(client);
                    }
                }

                //=====================================
                // Get SAN node backend data
                //=====================================
                if (this.m_backendCnt > 0)
                {
                    // Backends come last, and each backend parse consumes a fixed 96 bytes.
                    MemoryStream m_memStream = new MemoryStream(byBuffer, newOffset, newLen);
                    BinaryReader m_binaryReader = new BinaryReader(m_memStream);

                    byte[] backendBytes = new byte[newLen];
                    backendBytes = m_binaryReader.ReadBytes(newLen);
                    m_binaryReader.Close();
                    m_memStream.Close();

                    int _offset = 0;
                    int nBytes_ = backendBytes.Length;
                    int recLen;

                    for (uint i = 0; i < this.m_backendCnt; i++)
                    {
                        SsOneNodeBackend backend = new SsOneNodeBackend();

                        recLen = backend.m_getDataFromBuff(backendBytes, _offset, nBytes_);

                        _offset += recLen;
                        nBytes_ -= recLen;

                        totLen += recLen;
                        newOffset += recLen;
                        newLen -= recLen;

                        //=================================================
                        // Check for buffer length errors. Just in case.
                        //=================================================
                        if (_offset > backendBytes.Length || nBytes_ < 0)
                        {
                            throw (new Exception("Incorrect buffer offset (" + i + ", " + _offset + ", " + backendBytes.Length + ", " + nBytes_ + ")"));
                        }

                        //=================================================
                        // Backend is populated with data from buffer, 
                        // add backend object to lists 
                        //=================================================
                        this.m_backends.Add(backend);
                    }
                }
                
                // Children must use exactly m_payloadSize bytes. Any shortfall or excess fails
                // here, which also stops a child's bytes from spilling into a following node's
                // record unnoticed.
                if (((uint)totLen) != ((uint)(this.m_payloadSize + 224)))
                {
                    throw (new Exception("Incorrect total buffer size (" + this.m_payloadSize + ", " + newOffset + ", " + totLen + ")"));
                }
            }
            catch (Exception e)
            {
                // Only the message survives, prefixed with this class and method name.
                throw (new Exception(str + e.Message));
            }

            return totLen;
        }
          
        /// <summary>
        /// Writes the node at buffOffset, advances buffOffset, reduces maxLen by the bytes written,
        /// and returns that count. Counts are recomputed from the lists first, so the header
        /// matches what follows. The placeholder length is whatever m_payloadSize held before the
        /// call.
        /// </summary>
        public int m_setDataIntoBuff(ref byte[] byBuffer, ref int buffOffset, ref int maxLen)
        {
            MethodBase method = MethodBase.GetCurrentMethod();
            String str = "(SsOneNode." + method.Name + ") >> ";

            int retLen = 0;

            try
            {
                //=====================================================
                // Set payload header and "element count" fields
                //=====================================================
                this.m_adaptCnt   = (uint)this.m_adapters.Count;
                this.m_scsiDevCnt = (uint)this.m_scsiDevs.Count;
                this.m_ioGenCnt   = (uint)this.m_ioGens.Count;
                this.m_clientCnt  = (uint)this.m_clients.Count;
                this.m_backendCnt = (uint)this.m_backends.Count;
                retLen            = 224;
                // Header start, kept so the real payload length can overwrite the placeholder at
                // the end.
                int origOffset = buffOffset;

                // Called with the 224 header bytes about to be written. Buffer, offset and length
                // go by ref, so it can change them before the stream below is opened.
                SsConst.m_checkAndResizeXmitBuff(retLen, ref byBuffer, ref buffOffset, ref maxLen);

                // maxLen is the stream length, so buffOffset plus maxLen must not pass the end of
                // byBuffer.
                MemoryStream memStream = new MemoryStream(byBuffer, buffOffset, maxLen);
                BinaryWriter binWriter = new BinaryWriter(memStream);

                //==================================================
                // Since each element has its own "undefined" length
                // we can't set this information into the buffer
                // till we are done processing it. So write a
                // placeholder payload length for now
                //==================================================
                binWriter.Write(this.m_payloadSize);
                binWriter.Write(this.m_nodeType);
                binWriter.Write(this.m_nodeIdx);
                binWriter.Write(this.m_adaptCnt);
                binWriter.Write(this.m_adaptPortCnt);
                binWriter.Write(this.m_nodeCpuId);
                binWriter.Write(this.m_nodeCpuCnt);
                binWriter.Write(this.m_nodeCpuModelLen);
                binWriter.Write(this.m_vendorId);
                binWriter.Write(this.m_aliasLen);
                binWriter.Write(this.m_scsiDevCnt);
                binWriter.Write(this.m_scsiTov);
                binWriter.Write(this.m_scsiQueDepth);
                binWriter.Write(this.m_ioGenCnt);
                binWriter.Write(this.m_clientCnt);
                binWriter.Write(this.m_isPowerOn);
                binWriter.Write(this.m_backendCnt);
                binWriter.Write(this.m_backendIdx);
                binWriter.Write(this.m_reserved);
                binWriter.Write(this.m_reserved_1);
                binWriter.Write(this.m_reserved_2);
                binWriter.Write(this.m_reserved_3);
                binWriter.Write(this.m_reserved_4);
                binWriter.Write(this.m_reserved_5);
                binWriter.Write(this.m_reserved_6);
                binWriter.Write(this.m_reserved_7);
                binWriter.Write(this.m_reserved_8);
                binWriter.Write(this.m_reserved_9);
                binWriter.Write(this.m_reserved_10);
                binWriter.Write(this.m_reserved_11);
                binWriter.Write(this.m_reserved_12);
                binWriter.Write(this.m_reserved_13);
                // Writes exactly 64 and 32 bytes regardless of m_aliasLen and m_nodeCpuModelLen,
                // keeping the header at 224 bytes.
                binWriter.Write(this.m_alias, 0, 64);
                binWriter.Write(this.m_cpuModel, 0, 32);

                binWriter.Close();
                memStream.Close();

                // Moves past the header so the first child is written directly after it.
                buffOffset = buffOffset + retLen;
                maxLen = maxLen - retLen;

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
                // Set adapter array list payload
                //=======================================
                if (this.m_adaptCnt > 0)
                {
                    // Sections are written in the order m_getDataFromBuff reads them.
                    // m_payloadSize, reset to zero above, gains each child's returned length, and
                    // each child call advances buffOffset and maxLen itself.
                    for (uint i = 0; i < m_adaptCnt; i++)
                    {
                        SsOneNodeAdapt adapt = (SsOneNodeAdapt)this.m_adapters[(int)i];

                        int _retLen = adapt.m_setDataIntoBuff(ref byBuffer, ref buffOffset, ref maxLen);

                        retLen += _retLen;
                        this.m_payloadSize += ((uint)_retLen);
                    }
                }

                //=======================================
                // Set SCSI device array list payload
                //=======================================
                if (this.m_scsiDevCnt > 0)
                {
                    for (uint i = 0; i < m_scsiDevCnt; i++)
                    {
                        SsOneNodeScsiDev scsiDev = (SsOneNodeScsiDev)this.m_scsiDevs[(int)i];

                        int _retLen = scsiDev.m_setDataIntoBuff(ref byBuffer, ref buffOffset, ref maxLen);

                        retLen += _retLen;
                        this.m_payloadSize += ((uint)_retLen);
                    }
                }

                //================================
                // Set IO Generator array list payload
                //================================
                if (this.m_ioGenCnt > 0)
                {
                    for (uint i = 0; i < m_ioGenCnt; i++)
                    {
                        SsOneNodeIoGen ioGen = (SsOneNodeIoGen)this.m_ioGens[(int)i];

                        int _retLen = ioGen.m_setDataIntoBuff(ref byBuffer, ref buffOffset, ref maxLen);

                        retLen += _retLen;
                        this.m_payloadSize += ((uint)_retLen);
                    }
                }

                //=======================================
                // Set advanced client list payload
                //=======================================
                if (this.m_clientCnt > 0)
                {
                    for (uint i = 0; i < m_clientCnt; i++)
                    {
                        SsOneNodeClient client =  (SsOneNodeClient)this.m_clients[(int)i];
                        
                        int _retLen = client.m_setDataIntoBuff(ref byBuffer, ref buffOffset, ref maxLen);

                        retLen += _retLen;
                        this.m_payloadSize += ((uint)_retLen);
                    }
                }

                //=======================================
                // Set advanced backend list payload
                //=======================================
                if (this.m_backendCnt > 0)
                {
                    for (uint i = 0; i < m_backendCnt; i++)
                    {
                        SsOneNodeBackend backend = (SsOneNodeBackend)this.m_backends[(int)i];

                        int _retLen = backend.m_setDataIntoBuff(ref byBuffer, ref buffOffset, ref maxLen);

                        retLen += _retLen;
                        this.m_payloadSize += ((uint)_retLen);
                    }
                }

                //===================================================
                // Check payload total aginst calculated buffer size
                //===================================================
                if (retLen != (int)(this.m_payloadSize + 224))
                {
                    // retLen started at 224 and received the same increments as m_payloadSize, so
                    // the two stay 224 apart.
                    throw (new Exception("Incorrect payload length (" + this.m_payloadSize + ", " + retLen + ")"));
                }

                //===================================================
                // Calculated payload size is correct. 
                // Write it into the buffer now.
                //===================================================
                memStream = new MemoryStream(byBuffer, origOffset, 4);
                // Overwrites the placeholder in the first four header bytes, e.g. with 192 for a
                // node holding only two backends.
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
