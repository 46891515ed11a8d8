/*
 * Converts a device I/O statistics message between its object form and a little-endian byte
 * buffer. The message is a 32-byte header followed by one fixed 96-byte record per device. Reading
 * parses the header, checks that the buffer holds the declared payload, then parses the records
 * one after another into the header's list. Writing puts the header first with a provisional
 * payload size, appends each record while counting bytes, and then overwrites the header's first
 * four bytes with the counted payload size. All errors are rethrown as a plain Exception whose
 * message starts with the class and method name.
 */
namespace SimSANs_v4_Common
{
    using System;
    using System.Reflection;
    using System.IO;
    using System.Collections;

    /// <summary>
    /// Message header that owns the list of per-device records; its six numeric fields make up the
    /// 32-byte header, in the order they are read and written.
    /// </summary>
    public class SsGetDevIoStatsEntityHdr : SsBaseObject
    {
        /// <summary>
        /// Holds SsGetDevIoStatsEntry objects and is cast back to that type when writing, so other
        /// types must not be added.
        /// </summary>
        public ArrayList m_scsiDevs = new ArrayList();

        /// <summary>
        /// Byte count of the device records that follow the header, not counting the header itself.
        /// </summary>
        public uint m_payloadSize;
        /// <summary>
        /// Number of records; the writer recomputes it from m_scsiDevs.Count instead of trusting
        /// the stored value.
        /// </summary>
        public uint m_numDevices;
        public uint m_reserved_1;
        public uint m_reserved_2;
        public UInt64 m_currSimTimeUs;
        public UInt64 m_startSimTimeUs;

        /// <summary>
        /// Empties the record list, so that it can be reused before parsing another buffer.
        /// </summary>
        public void m_cleanupArrayLists()
        {
            this.m_scsiDevs.Clear();
        }

        // constructor
        public SsGetDevIoStatsEntityHdr()
        {
            this.m_cleanupArrayLists();
        }

        // Extract the info from the net buffer
        public int m_getDataFromBuff(byte[] byBuffer, int offset, int nBytes)
        {
            MethodBase a_Method = MethodInfo.GetCurrentMethod();
            // Prefix added to every rethrown error message so the failing method can be
            // identified.
            string StrMssgHead = "(SsGetDevIoStatsEntityHdr." + a_Method.Name + ") >> ";

            int processedBytes = 0;

            try
            {
                // The header is four uint and two UInt64 values, 16 + 16 = 32 bytes, so anything
                // shorter cannot be parsed.
                if (nBytes < 32)
                {
                    throw new Exception("Incorrect buffer size " + nBytes);
                }

                MemoryStream msRead = new MemoryStream(byBuffer, offset, nBytes);
                BinaryReader rd = new BinaryReader(msRead);

                this.m_payloadSize = rd.ReadUInt32();
                this.m_numDevices = rd.ReadUInt32();
                this.m_reserved_1 = rd.ReadUInt32();
                this.m_reserved_2 = rd.ReadUInt32();
                this.m_currSimTimeUs = rd.ReadUInt64();
                this.m_startSimTimeUs = rd.ReadUInt64();

                rd.Close();
                msRead.Close();

                processedBytes = processedBytes + 32;

                // Check payload size
                if ((nBytes - 32) < this.m_payloadSize)
                {
                    throw new Exception("Incorrect buffer payload size (" + nBytes + ", " + this.m_payloadSize + ")");
                }

                // These running values track position in byBuffer but are only used for the error
                // message and are not used to read.
                int currBuffOffset = offset + 32;
                int currBuffSize = nBytes - 32;

                // Extract new data
                if (this.m_numDevices > 0)
                {
                    MemoryStream ms = new MemoryStream(byBuffer, currBuffOffset, currBuffSize);
                    BinaryReader br = new BinaryReader(ms);

                    // Copies the rest of the buffer so that each record is parsed at offsets
                    // relative to zero in this copy.
                    byte[] newBuffer = new byte[currBuffSize];
                    newBuffer = br.ReadBytes(currBuffSize);

                    br.Close();
                    ms.Close();

                    int newBuffStart = 0;
                    int newBuffLength = newBuffer.Length;

                    // Records are appended to whatever m_scsiDevs already holds, because parsing
                    // does not clear the list.
                    for (Int64 m_iLoop = 0; m_iLoop < this.m_numDevices; m_iLoop++)
                    {
                        SsGetDevIoStatsEntry det = new SsGetDevIoStatsEntry();
                        // Each entry reads a fixed 96 bytes and throws if fewer than 96 remain, so
                        // a device count that is too large fails here.
                        int moveBytes = det.m_getDataFromBuff(newBuffer, newBuffStart, newBuffLength);

                        newBuffStart = newBuffStart + moveBytes;
                        newBuffLength = newBuffLength - moveBytes;
                        
                        processedBytes = processedBytes + moveBytes;
                        currBuffOffset = currBuffOffset + moveBytes;
                        currBuffSize = currBuffSize - moveBytes;

                        // A guard against a record reporting more bytes than remained in the copy.
                        if ((newBuffStart > newBuffer.Length) || ((newBuffLength < 0)))
                        {
                            throw new Exception("Incorrect buffer offset (" + m_iLoop + ", " + newBuffStart + ", " + newBuffer.Length + ", " + newBuffLength + ")");
                        }

                        this.m_scsiDevs.Add(det);
                    }                
                }

                // Validate the length of the buffer extracted
                if (processedBytes != (this.m_payloadSize + 32))
                {
                    throw new Exception("Incorrect total buffer size (" + this.m_payloadSize + ", " + currBuffOffset + ", " + processedBytes + ")");
                }

            }
            catch (Exception e)
            {
                // The inner message is kept, but the original exception type and stack are
                // replaced.
                throw new Exception(StrMssgHead + e.Message);
            }

            return processedBytes;
        }

        // Set the info into the net buffer
        public int m_setDataIntoBuff(ref byte[] byBuffer, ref int buffOffset, ref int maxLen)
        {
            MethodBase a_Method = MethodInfo.GetCurrentMethod();
            string StrMssgHead = "(SsGetDevIoStatsEntityHdr." + a_Method.Name + ") >> ";

            int processedBytes = 0;

            try
            {
                // The device count always reflects the list at write time.
                this.m_numDevices = (uint)this.m_scsiDevs.Count;
                processedBytes = 32;
            
                // Remembers where the header starts, so the payload size can be overwritten after
                // the records are written.
                int currBuffOffset = buffOffset;

                // Makes sure at least 32 bytes are available at buffOffset; byBuffer, buffOffset
                // and maxLen are passed by ref and may be changed.
                SsConst.m_checkAndResizeXmitBuff(processedBytes, ref byBuffer, ref buffOffset, ref maxLen);

                MemoryStream msWrite = new MemoryStream(byBuffer, buffOffset, maxLen);
                BinaryWriter wr = new BinaryWriter(msWrite);

                // The value written here is whatever m_payloadSize held before the call; the
                // correct size is written over it at the end.
                wr.Write(this.m_payloadSize);
                wr.Write(this.m_numDevices);
                wr.Write(this.m_reserved_1);
                wr.Write(this.m_reserved_2);
                wr.Write(this.m_currSimTimeUs);
                wr.Write(this.m_startSimTimeUs);

                wr.Close();
                msWrite.Close();

                // Advances the caller's position past the header, so that the records are written
                // directly after it.
                buffOffset = buffOffset + processedBytes;
                maxLen = maxLen - processedBytes;

                if ((buffOffset > byBuffer.Length) || (maxLen < 0))
                {
                    throw new Exception("Incorrect write buffer size (" + buffOffset + ", " + byBuffer.Length + ", " + maxLen + ", " + processedBytes + ")");
                }
                
                // Resets the size so it can be rebuilt as the sum of bytes written by the records.
                this.m_payloadSize = 0;

                // Write new data
                if (this.m_numDevices > 0)
                {
                    for (Int64 m_iLoop = 0; m_iLoop < this.m_numDevices; m_iLoop++)
                    {
                        SsGetDevIoStatsEntry det = (SsGetDevIoStatsEntry)(this.m_scsiDevs[(int)m_iLoop]);
                        // Each record advances buffOffset and maxLen by its own size, so records
                        // are written back to back.
                        int moveBytes = det.m_setDataIntoBuff(ref byBuffer, ref buffOffset, ref maxLen);

                        processedBytes = processedBytes + moveBytes;
                        this.m_payloadSize = this.m_payloadSize + (uint)moveBytes;
                    }
                }

                // Validate the length of the buffer written
                if (processedBytes != (this.m_payloadSize + 32))
                {
                    throw new Exception("Incorrect payload length (" + this.m_payloadSize + ", " + processedBytes + ")");
                }
                
                // Update the payload size
                MemoryStream msWriteProps = new MemoryStream(byBuffer, currBuffOffset, 4);
                BinaryWriter wrProps = new BinaryWriter(msWriteProps);

                wrProps.Write(this.m_payloadSize);

                wrProps.Close();
                msWriteProps.Close();
            }
            catch (Exception e)
            {
                throw new Exception(StrMssgHead + e.Message);
            }

            return processedBytes;
        }

    }

    /// <summary>
    /// One device's statistics record, with a fixed 96-byte layout: two uint, eight UInt64, four
    /// uint and an 8-byte WWN, in that order.
    /// </summary>
    public class SsGetDevIoStatsEntry : SsBaseObject
    {
        /// <summary>
        /// Raw 8-byte WWN; writing needs at least 8 bytes in this array.
        /// </summary>
        public byte[] m_deviceWwn = new byte[8];

        public uint   m_index;
        public uint   m_deviceId;
        public UInt64 m_totalReadCnt;
        public UInt64 m_totalReadBlk;
        public UInt64 m_totalReadRsp;
        public UInt64 m_totalWriteCnt;
        public UInt64 m_totalWriteBlk;
        public UInt64 m_totalWriteRsp;
        public UInt64 m_reserved_5;
        public UInt64 m_reserved_6;
        public uint   m_reserved_1;
        public uint   m_reserved_2;
        public uint   m_reserved_3;
        public uint   m_reserved_4;
        /// <summary>
        /// Text form of m_deviceWwn, refreshed on each parse but not used when writing.
        /// </summary>
        public string m_szDevWwn = "";

        // constructor
        public SsGetDevIoStatsEntry()
        {
        }

        // constructor
        public SsGetDevIoStatsEntry(uint devId)
        {
            this.m_deviceId = devId;
        }

        // Extract the info from the net buffer
        public int m_getDataFromBuff(byte[] byBuffer, int offset, int nBytes)
        {
            MethodBase a_Method = MethodInfo.GetCurrentMethod();
            string StrMssgHead = "(SsGetDevIoStatsEntry." + a_Method.Name + ") >> ";

            int processedBytes = 0;

            try
            {
                // The record size is fixed, so a smaller remainder means the header's device count
                // or payload is wrong.
                if (nBytes < 96)
                {
                    throw new Exception("Incorrect buffer size " + nBytes);
                }

                MemoryStream msRead = new MemoryStream(byBuffer, offset, nBytes);
                BinaryReader rd = new BinaryReader(msRead);

                this.m_index = rd.ReadUInt32();
                this.m_deviceId = rd.ReadUInt32();
                this.m_totalReadCnt = rd.ReadUInt64();
                this.m_totalReadBlk = rd.ReadUInt64();
                this.m_totalReadRsp = rd.ReadUInt64();
                this.m_totalWriteCnt = rd.ReadUInt64();
                this.m_totalWriteBlk = rd.ReadUInt64();
                this.m_totalWriteRsp = rd.ReadUInt64();
                this.m_reserved_5 = rd.ReadUInt64();
                this.m_reserved_6 = rd.ReadUInt64();
                this.m_reserved_1 = rd.ReadUInt32();
                this.m_reserved_2 = rd.ReadUInt32();
                this.m_reserved_3 = rd.ReadUInt32();
                this.m_reserved_4 = rd.ReadUInt32();
                // The reader now holds 96 bytes, so these 8 bytes are always available.
                this.m_deviceWwn = rd.ReadBytes(8);

                rd.Close();
                msRead.Close();

                // Keeps the string form in step with the raw bytes just read.
                this.m_szDevWwn = SsConst.ssWwnToString(this.m_deviceWwn);

                // Reports the fixed record size, so the caller can move to the next record.
                processedBytes = 96;
            }
            catch (Exception e)
            {
                throw new Exception(StrMssgHead + e.Message);
            }

            return processedBytes;
        }

        // Set the info into the net buffer
        public int m_setDataIntoBuff(ref byte[] byBuffer, ref int buffOffset, ref int maxLen)
        {
            MethodBase a_Method = MethodInfo.GetCurrentMethod();
            string StrMssgHead = "(SsGetDevIoStatsEntry." + a_Method.Name + ") >> ";

            int processedBytes = 0;

            try
            {
                processedBytes = 96;
                // Reserves room for the full record before writing; the buffer and position may be
                // changed through the ref parameters.
                SsConst.m_checkAndResizeXmitBuff(processedBytes, ref byBuffer, ref buffOffset, ref maxLen);

                MemoryStream msWrite = new MemoryStream(byBuffer, buffOffset, maxLen);
                BinaryWriter wr = new BinaryWriter(msWrite);

                wr.Write(this.m_index);
                wr.Write(this.m_deviceId);
                wr.Write(this.m_totalReadCnt);
                wr.Write(this.m_totalReadBlk);
                wr.Write(this.m_totalReadRsp);
                wr.Write(this.m_totalWriteCnt);
                wr.Write(this.m_totalWriteBlk);
                wr.Write(this.m_totalWriteRsp);
                wr.Write(this.m_reserved_5);
                wr.Write(this.m_reserved_6);
                wr.Write(this.m_reserved_1);
                wr.Write(this.m_reserved_2);
                wr.Write(this.m_reserved_3);
                wr.Write(this.m_reserved_4);
                wr.Write(this.m_deviceWwn, 0, 8);

                wr.Close();
                msWrite.Close();

                // Moves the caller's position past this record, so the next record starts right
                // after it.
                buffOffset = buffOffset + 96;
                maxLen = maxLen - 96;

                if ((buffOffset > byBuffer.Length) || (maxLen < 0))
                {
                    throw new Exception("Incorrect SsGetDevIoStatsEntry write buffer size (" + buffOffset + ", " + byBuffer.Length + ", " + maxLen + ", " + processedBytes + ")");
                }
            }
            catch (Exception e)
            {
                throw new Exception(StrMssgHead + e.Message);
            }

            return processedBytes;
        }
    }


}
