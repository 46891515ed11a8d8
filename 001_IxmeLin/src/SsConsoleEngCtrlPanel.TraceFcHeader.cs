/*
 * Decodes the 24-byte Fibre Channel frame header in a captured trace into a tree of labelled child
 * nodes, then labels and fills the payload node according to the trace entry's task code.
 * traceCommon_getFcHeader walks the header at fixed byte offsets from its start. For each field it
 * creates an SsTraceItemNode recording that field's offset and length, and sets the node text from
 * a per-field formatter that reads only that byte range. F_CTL is also broken into its individual
 * flags as children of its own node. traceCommon_getFcPayload then appends a type label to the
 * payload title node and hands the entry to a type-specific loader, using the command code of the
 * request being answered to choose the loader for accept replies.
 */
using System;
using System.Windows.Forms;
using System.IO;
using SimSANs_v4_Common;

namespace IxmeLin
{
    public partial class SsConsoleEngCtrlPanel : System.Windows.Forms.Form
    {
        #region -- Private Functions -- //

        /// <summary>
        /// Reads the three F_CTL bytes at offset and returns them as one hex string, for example
        /// bytes 0x29 0x00 0x08 give "0x290008". As a side effect it adds one child node per
        /// decoded flag or subfield under fCtlTitleNode, so that node must already exist before the
        /// call. The MemoryStream constructor throws if offset plus size runs past buff, and
        /// ReadByte throws if size is under 3.
        /// </summary>
        private string traceCommon_getFctlString(byte[] buff, int offset, int size, SsTraceItemNode fCtlTitleNode)
        {
            string retStr = "";

            MemoryStream buffStream = new MemoryStream(buff, offset, size);
            BinaryReader reader = new BinaryReader(buffStream);

            byte fCtlByte0 = reader.ReadByte();
            byte fCtlByte1 = reader.ReadByte();
            byte fCtlByte2 = reader.ReadByte();

            retStr = "0x" + fCtlByte0.ToString("X2") + fCtlByte1.ToString("X2") + fCtlByte2.ToString("X2");

            // Combines the bytes big-endian into a 24-bit value so each flag can be tested by its
            // bit number. For example, 0x29, 0x00, 0x08 gives 0x29*65536 + 0x00*256 + 0x08 =
            // 0x290008.
            uint fCtl = (uint)(fCtlByte0 * 65536 + fCtlByte1 * 256 + fCtlByte2);

            // Every flag node reuses the title node's offset and length, so selecting any flag
            // points at the whole three-byte F_CTL range rather than at a single bit.
            int itemOffset = fCtlTitleNode.m_itemOffset;
            int itemByteLen = fCtlTitleNode.m_itemByteLen;

            SsTraceItemNode fCtlItemNode = null;

            // Exch_Ctx (bit 23)
            fCtlItemNode = new SsTraceItemNode(TRACE_ITEM_TYPE_FC_HDR_FCTL_EXCH_CTX, itemOffset, itemByteLen);
            // With fCtl = 0x290008, bit 23 and bit 22 are clear, so the flags read Originator and
            // Initiator. Bit 21 (0x200000), bit 19 (0x080000) and bit 16 (0x010000) are set, so
            // First Sequence, End Sequence and Xfer Sequence Initiative read True, and Last
            // Sequence reads False.
            fCtlItemNode.Text = "Exchange Context = " + ((fCtl & 0x800000) > 0 ? "Responder" : "Originator");
            fCtlTitleNode.Nodes.Add(fCtlItemNode);

            // Seq_Ctx (bit 22)
            fCtlItemNode = new SsTraceItemNode(TRACE_ITEM_TYPE_FC_HDR_FCTL_SEQ_CTX, itemOffset, itemByteLen);
            fCtlItemNode.Text = "Sequence Context = " + ((fCtl & 0x400000) > 0 ? "Recipient" : "Initiator");
            fCtlTitleNode.Nodes.Add(fCtlItemNode);

            // First_Seq (bit 21)
            fCtlItemNode = new SsTraceItemNode(TRACE_ITEM_TYPE_FC_HDR_FCTL_1ST_SEQ, itemOffset, itemByteLen);
            fCtlItemNode.Text = "First Sequence = " + ((fCtl & 0x200000) > 0 ? "True" : "False");
            fCtlTitleNode.Nodes.Add(fCtlItemNode);

            // Last Sequence (bit 20)
            fCtlItemNode = new SsTraceItemNode(TRACE_ITEM_TYPE_FC_HDR_FCTL_LAST_SEQ, itemOffset, itemByteLen);
            fCtlItemNode.Text = "Last Sequence = " + ((fCtl & 0x100000) > 0 ? "True" : "False");
            fCtlTitleNode.Nodes.Add(fCtlItemNode);

            // End_Seq (bit 19)
            fCtlItemNode = new SsTraceItemNode(TRACE_ITEM_TYPE_FC_HDR_FCTL_END_SEQ, itemOffset, itemByteLen);
            fCtlItemNode.Text = "End Sequence = " + ((fCtl & 0x080000) > 0 ? "True" : "False");
            fCtlTitleNode.Nodes.Add(fCtlItemNode);

            // Seq_Initiative (bit 16)
            fCtlItemNode = new SsTraceItemNode(TRACE_ITEM_TYPE_FC_HDR_FCTL_XFER_SEQ_INIT, itemOffset, itemByteLen);
            fCtlItemNode.Text = "Xfer Sequence Initiative = " + ((fCtl & 0x010000) > 0 ? "True" : "False");
            fCtlTitleNode.Nodes.Add(fCtlItemNode);

            // ACK_Form (bit 13~12)
            fCtlItemNode = new SsTraceItemNode(TRACE_ITEM_TYPE_FC_HDR_FCTL_ACK, itemOffset, itemByteLen);

            // Masking bits 13–12 and shifting right by 12 leaves a value from 0 to 3, so the four
            // cases below cover every outcome. For example, a middle byte of 0x10 gives (0x1000 &
            // 0x3000) >> 12 = 1, which reads "ACK_1 required".
            uint ackForm = (fCtl & 0x3000) >> 12;

            fCtlItemNode.Text = "ACK Form = ";

            switch (ackForm)
            {
                case 0x00:
                    fCtlItemNode.Text += "No assistance provided";
                    break;
                case 0x01:
                    fCtlItemNode.Text += "ACK_1 required";
                    break;
                case 0x02:
                    fCtlItemNode.Text += "Reserved";
                    break;
                case 0x03:
                    fCtlItemNode.Text += "ACK_0 required";
                    break;
            }

            fCtlTitleNode.Nodes.Add(fCtlItemNode);

            // Abort Sequence Condition (bit 5,4)

            fCtlItemNode = new SsTraceItemNode(TRACE_ITEM_TYPE_FC_HDR_FCTL_ABT_SEQ_COND, itemOffset, itemByteLen);

            // The two bits are masked but not shifted, so the shown value is 0x00, 0x10, 0x20 or
            // 0x30. For example, both bits set prints "0x30", not "0x03".
            uint abortSeqCond = fCtl & 0x30;

            fCtlItemNode.Text = "Abort Sequence Condition = 0x" + abortSeqCond.ToString("X2");
            fCtlTitleNode.Nodes.Add(fCtlItemNode);

            // Relative Offset Present (bit 3)
            fCtlItemNode = new SsTraceItemNode(TRACE_ITEM_TYPE_FC_HDR_FCTL_REL_OFF, itemOffset, itemByteLen);
            // Tests the last byte directly, which matches testing bit 3 of fCtl because that byte
            // holds bits 7–0. For example, a last byte of 0x08 gives ON.
            fCtlItemNode.Text = "Relative Offset Present = " + ((fCtlByte2 & 0x08) > 0 ? "ON" : "OFF");
            fCtlTitleNode.Nodes.Add(fCtlItemNode);

            // Fill Bytes (bit 1,0)
            fCtlItemNode = new SsTraceItemNode(TRACE_ITEM_TYPE_FC_HDR_FCTL_FILL, itemOffset, itemByteLen);

            // Masking with 0x03 leaves 0 to 3, so the switch always assigns one of its four texts.
            // For example, a last byte of 0x0A gives 2 and the text "2 bytes of fill".
            byte fillBytesVal = (byte)(fCtlByte2 & 0x03);
            string fillBytesText = "Fill Bytes = ";

            switch (fillBytesVal)
            {
                case 0x00:
                    fillBytesText += "OFF";
                    break;
                case 0x01:
                    fillBytesText += "1 byte of fill";
                    break;
                case 0x02:
                    fillBytesText += "2 bytes of fill";
                    break;
                case 0x03:
                    fillBytesText += "3 bytes of fill";
                    break;
            }

            fCtlItemNode.Text = fillBytesText;
            fCtlTitleNode.Nodes.Add(fCtlItemNode);

            // These closes run only when every read succeeds. If a read throws, the exception
            // passes to the caller before this point.
            reader.Close();
            buffStream.Close();

            return retStr;
        }

        /// <summary>
        /// Formats the single SEQ_ID byte at offset as two hex digits, for example 0x05 gives
        /// "0x05". Bytes beyond the first within size are not read.
        /// </summary>
        private string traceCommon_getSeqIdString(byte[] buff, int offset, int size)
        {
            string retStr = "";

            MemoryStream buffStream = new MemoryStream(buff, offset, size);
            BinaryReader reader = new BinaryReader(buffStream);

            byte seqId = reader.ReadByte();

            retStr = "0x" + seqId.ToString("X2");

            reader.Close();
            buffStream.Close();

            return retStr;
        }

        /// <summary>
        /// Formats the one DF_CTL byte in the same way as SEQ_ID: a single two-digit hex value.
        /// </summary>
        private string traceCommon_getDfCtlString(byte[] buff, int offset, int size)
        {
            string retStr = "";

            MemoryStream buffStream = new MemoryStream(buff, offset, size);
            BinaryReader reader = new BinaryReader(buffStream);

            byte dfCtl = reader.ReadByte();

            retStr = "0x" + dfCtl.ToString("X2");

            reader.Close();
            buffStream.Close();

            return retStr;
        }

        /// <summary>
        /// Reads the two bytes one at a time and prints them in buffer order, so the string shows
        /// the big-endian wire value. For example, 0x12 0x34 gives "0x1234", whereas
        /// BinaryReader.ReadUInt16 would have produced the little-endian 0x3412.
        /// </summary>
        private string traceCommon_getSeqCntString(byte[] buff, int offset, int size)
        {
            string retStr = "";

            MemoryStream buffStream = new MemoryStream(buff, offset, size);
            BinaryReader reader = new BinaryReader(buffStream);

            byte seqCntByte0 = reader.ReadByte();
            byte seqCntByte1 = reader.ReadByte();

            retStr = "0x" + seqCntByte0.ToString("X2") + seqCntByte1.ToString("X2");

            reader.Close();
            buffStream.Close();

            return retStr;
        }

        /// <summary>
        /// Same two-byte, buffer-order hex formatting as SEQ_CNT, applied to the OX_ID field.
        /// </summary>
        private string traceCommon_getOxIdString(byte[] buff, int offset, int size)
        {
            string retStr = "";

            MemoryStream buffStream = new MemoryStream(buff, offset, size);
            BinaryReader reader = new BinaryReader(buffStream);

            byte oxIdByte0 = reader.ReadByte();
            byte oxIdByte1 = reader.ReadByte();

            retStr = "0x" + oxIdByte0.ToString("X2") + oxIdByte1.ToString("X2");

            reader.Close();
            buffStream.Close();

            return retStr;
        }

        /// <summary>
        /// Same two-byte, buffer-order hex formatting, applied to the RX_ID field.
        /// </summary>
        private string traceCommon_getRxIdString(byte[] buff, int offset, int size)
        {
            string retStr = "";

            MemoryStream buffStream = new MemoryStream(buff, offset, size);
            BinaryReader reader = new BinaryReader(buffStream);

            byte rxIdByte0 = reader.ReadByte();
            byte rxIdByte1 = reader.ReadByte();

            retStr = "0x" + rxIdByte0.ToString("X2") + rxIdByte1.ToString("X2");

            reader.Close();
            buffStream.Close();

            return retStr;
        }

        /// <summary>
        /// Prints the four Parameter bytes in buffer order as eight hex digits. For example, 0x00
        /// 0x00 0x01 0x00 gives "0x00000100".
        /// </summary>
        private string traceCommon_getParamString(byte[] buff, int offset, int size)
        {
            string retStr = "";

            MemoryStream buffStream = new MemoryStream(buff, offset, size);
            BinaryReader reader = new BinaryReader(buffStream);

            byte paramByte0 = reader.ReadByte();
            byte paramByte1 = reader.ReadByte();
            byte paramByte2 = reader.ReadByte();
            byte paramByte3 = reader.ReadByte();

            retStr = "0x" + paramByte0.ToString("X2") + paramByte1.ToString("X2")
                + paramByte2.ToString("X2") + paramByte3.ToString("X2");

            reader.Close();
            buffStream.Close();

            return retStr;
        }

        /// <summary>
        /// Adds one child per header field under hdrTitleNode, in wire order. Each offset is
        /// hdrTitleOffset plus the field's fixed position, and the last field ends at
        /// hdrTitleOffset + 24. The whole 24 bytes must therefore lie inside buff, or the
        /// formatters' MemoryStream construction throws partway, leaving the earlier fields already
        /// added.
        /// </summary>
        private void traceCommon_getFcHeader(byte[] buff, int hdrTitleOffset, int hdrTitleSize, SsTraceItemNode hdrTitleNode)
        {
            int offset = 0;
            int size = 0;
            SsTraceItemNode itemNode = null;

            // R_CTL
            offset = hdrTitleOffset;
            // The size passed to each formatter is the field's byte length. It also becomes the
            // node's item length, which is what the node records as its byte range in the trace.
            size = 1;
            itemNode = new SsTraceItemNode(TRACE_ITEM_TYPE_FC_HDR_RCTL, offset, size);
            itemNode.Text = "R_CTL = " + traceCommon_getRctlString(buff, offset, size);
            hdrTitleNode.Nodes.Add(itemNode);

            // D_ID
            offset = hdrTitleOffset + 1;
            size = 3;
            itemNode = new SsTraceItemNode(TRACE_ITEM_TYPE_FC_HDR_DID, offset, size);
            itemNode.Text = "D_ID = " + traceCommon_getDidString(buff, offset, size);
            hdrTitleNode.Nodes.Add(itemNode);

            // CS_CTL
            offset = hdrTitleOffset + 4;
            size = 1;
            itemNode = new SsTraceItemNode(TRACE_ITEM_TYPE_FC_HDR_CSCTL, offset, size);
            itemNode.Text = "CS_CTL = " + traceCommon_getCsCtlString(buff, offset, size);
            hdrTitleNode.Nodes.Add(itemNode);

            // S_ID
            offset = hdrTitleOffset + 5;
            size = 3;
            itemNode = new SsTraceItemNode(TRACE_ITEM_TYPE_FC_HDR_SID, offset, size);
            itemNode.Text = "S_ID = " + traceCommon_getSidString(buff, offset, size);
            hdrTitleNode.Nodes.Add(itemNode);

            // TYPE
            offset = hdrTitleOffset + 8;
            size = 1;
            itemNode = new SsTraceItemNode(TRACE_ITEM_TYPE_FC_HDR_TYPE, offset, size);
            itemNode.Text = "TYPE = " + traceCommon_getTypeString(buff, offset, size);
            hdrTitleNode.Nodes.Add(itemNode);

            // F_CTL
            offset = hdrTitleOffset + 9;
            size = 3;
            // The F_CTL node is created before its text is formatted because
            // traceCommon_getFctlString adds the per-flag children to it. Only after that is the
            // node attached under the header node.
            SsTraceItemNode fCtlTitleNode = new SsTraceItemNode(TRACE_ITEM_TYPE_FC_HDR_FCTL_TITLE, offset, size);
            fCtlTitleNode.Text = "F_CTL = " + traceCommon_getFctlString(buff, offset, size, fCtlTitleNode);
            hdrTitleNode.Nodes.Add(fCtlTitleNode);

            // SEQ_ID
            offset = hdrTitleOffset + 12;
            size = 1;
            itemNode = new SsTraceItemNode(TRACE_ITEM_TYPE_FC_HDR_SEQID, offset, size);
            itemNode.Text = "SEQ_ID = " + traceCommon_getSeqIdString(buff, offset, size);
            hdrTitleNode.Nodes.Add(itemNode);

            // DF_CTL
            offset = hdrTitleOffset + 13;
            size = 1;
            itemNode = new SsTraceItemNode(TRACE_ITEM_TYPE_FC_HDR_DFCTL, offset, size);
            itemNode.Text = "DF_CTL = " + traceCommon_getDfCtlString(buff, offset, size);
            hdrTitleNode.Nodes.Add(itemNode);

            // SEQ_CNT
            offset = hdrTitleOffset + 14;
            size = 2;
            itemNode = new SsTraceItemNode(TRACE_ITEM_TYPE_FC_HDR_SEQCNT, offset, size);
            itemNode.Text = "SEQ_CNT = " + traceCommon_getSeqCntString(buff, offset, size);
            hdrTitleNode.Nodes.Add(itemNode);

            // OX_ID
            offset = hdrTitleOffset + 16;
            size = 2;
            itemNode = new SsTraceItemNode(TRACE_ITEM_TYPE_FC_HDR_OXID, offset, size);
            itemNode.Text = "OX_ID = " + traceCommon_getOxIdString(buff, offset, size);
            hdrTitleNode.Nodes.Add(itemNode);

            // RX_ID
            offset = hdrTitleOffset + 18;
            size = 2;
            itemNode = new SsTraceItemNode(TRACE_ITEM_TYPE_FC_HDR_RXID, offset, size);
            itemNode.Text = "RX_ID = " + traceCommon_getRxIdString(buff, offset, size);
            hdrTitleNode.Nodes.Add(itemNode);

            // Parameter
            offset = hdrTitleOffset + 20;
            // Parameter is the final four bytes, offsets 20 to 23 from the header start.
            size = 4;
            itemNode = new SsTraceItemNode(TRACE_ITEM_TYPE_FC_HDR_PARM, offset, size);
            itemNode.Text = "Parameter = " + traceCommon_getParamString(buff, offset, size);
            hdrTitleNode.Nodes.Add(itemNode);
        }

        /// <summary>
        /// Chooses the payload decoding from traceEntry.m_taskCode. Each recognised case appends a
        /// label ending in ")" to the text already on payTitleNode and then calls a loader that
        /// fills in the payload children from traceEntry. accRjtCmndCode only affects the two
        /// accept cases, where it picks the decoder for the reply to a given request.
        /// </summary>
        private void traceCommon_getFcPayload(byte[] buff, int payTitleOffset, int payTitleSize, SsTraceItemNode payTitleNode, SsTraceEntry traceEntry, uint accRjtCmndCode)
        {
            switch (traceEntry.m_taskCode)
            {
                case 32769u: // Type : CT_RJT
                    payTitleNode.Text += "FC-GS CT_RJT)";
                    traceCommon_loadCtRjtItemNodes(payTitleNode, traceEntry);
                    break;
                case 32770u: // Type : CT_ACC
                    payTitleNode.Text += "FC-GS CT_ACC)";
                    // A CT accept is decoded as a GPN_FT or GID_FF response only when the answered
                    // command code is 370 or 497. Any other code uses the generic CT accept
                    // loader.
                    if (accRjtCmndCode == 370u) // GPN_FT
                    {
                        traceCommon_loadCtGpnFtRespItemNodes(payTitleNode, traceEntry);
                    }
                    else if (accRjtCmndCode == 497u) // GID_FF
                    {
                        traceCommon_loadCtGidFfRespItemNodes(payTitleNode, traceEntry);
                    }
                    else
                    {
                        traceCommon_loadCtAccItemNodes(payTitleNode, traceEntry);
                    }
                    break;
                case 4u: // Type : Link Service and CT
                    payTitleNode.Text += "FC-ELS FLOGI: F_Port Login)";
                    traceCommon_loadLogiItemNodes(payTitleNode, traceEntry);
                    break;
                case 81u: // Type : Link Service
                    payTitleNode.Text += "FC-ELS FDISC: Discover F_Port Parameters)";
                    traceCommon_loadLogiItemNodes(payTitleNode, traceEntry);
                    break;
                case 3u: // Type : Link Service and CT
                    payTitleNode.Text += "FC-ELS PLOGI: N_Port Login)";
                    traceCommon_loadLogiItemNodes(payTitleNode, traceEntry);
                    break;
                case 32u: // Type : Link Service
                    payTitleNode.Text += "FC-ELS PRLI: Process Login)";
                    traceCommon_loadPrliItemNodes(payTitleNode, traceEntry);
                    break;
                case 5u: // Type : Link Service
                    payTitleNode.Text += "FC-ELS LOGO: Logout)";
                    traceCommon_loadLogoItemNodes(payTitleNode, traceEntry);
                    break;
                case 98u: // Type : Link Service
                    payTitleNode.Text += "FC-ELS SCR: State Change Registration)";
                    traceCommon_loadScrItemNodes(payTitleNode, traceEntry);
                    break;
                case 2u: // Type : Link Service
                    payTitleNode.Text += "FC-ELS ACC)";
                    // An ELS accept to a PLOGI, FLOGI or FDISC is decoded with the same login
                    // loader as the requests themselves. An accept to a PRLI uses the PRLI loader,
                    // and any other code falls back to the generic accept loader.
                    if (accRjtCmndCode == 3u     // PLOGI
                        || accRjtCmndCode == 4u  // FLOGI
                        || accRjtCmndCode == 81u) // FDISC
                    {
                        traceCommon_loadLogiItemNodes(payTitleNode, traceEntry);
                    }
                    else if (accRjtCmndCode == 32u) // PRLI
                    {
                        traceCommon_loadPrliItemNodes(payTitleNode, traceEntry);
                    }
                    else
                    {
                        traceCommon_loadLsAccItemNodes(payTitleNode, traceEntry);
                    }
                    break;
                case 1u: // Type : Link Service
                    payTitleNode.Text += "FC-ELS RJT)";
                    traceCommon_loadLsRjtItemNodes(payTitleNode, traceEntry);
                    break;
                case 535u: // Type : CT
                    payTitleNode.Text += "FC-GS RFT_ID: Register FC-4 TYPEs)";
                    traceCommon_loadCtRftIdItemNodes(payTitleNode, traceEntry);
                    break;
                case 543u: // Type : CT
                    payTitleNode.Text += "FC-GS RFF_ID: Register FC-4 Features)";
                    traceCommon_loadCtRffIdItemNodes(payTitleNode, traceEntry);
                    break;
                case 536u: // Type : CT
                    payTitleNode.Text += "FC-GS RSPN_ID: Register Symbolic Port Name)";
                    traceCommon_loadCtRspnIdItemNodes(payTitleNode, traceEntry);
                    break;
                case 370u: // Type : CT
                    payTitleNode.Text += "FC-GS GPN_FT: Get Port Names)";
                    traceCommon_loadCtGpnFtItemNodes(payTitleNode, traceEntry);
                    break;
                case 497u:
                    payTitleNode.Text += "FC-GS GID_FF: Get Port Identifiers)";
                    traceCommon_loadCtGidFfItemNodes(payTitleNode, traceEntry);
                    break;
                // FCP Layer Cmd IU types
                case 0xFFFFFF06u:
                    // The four FCP information-unit task codes share the 0xFFFFFF prefix and
                    // differ only in the low byte. Each one gets its own loader.
                    payTitleNode.Text += "FCP_CMND IU)";
                    traceCommon_loadFcpCmndItemNodes(payTitleNode, traceEntry);
                    break;

                case 0xFFFFFF05u:
                    payTitleNode.Text += "FCP_XFER_RDY IU)";
                    traceCommon_loadFcpXferRdyItemNodes(payTitleNode, traceEntry);
                    break;

                case 0xFFFFFF01u:
                    payTitleNode.Text += "FCP_DATA IU)";
                    traceCommon_loadFcpDataItemNodes(payTitleNode, traceEntry);
                    break;

                case 0xFFFFFF07u:
                    payTitleNode.Text += "FCP_RSP IU)";
                    traceCommon_loadFcpRspItemNodes(payTitleNode, traceEntry);
                    break;

                // An unmatched task code only marks the title as unrecognised. No loader runs, so
                // the payload node gets no children.
                default:
                    payTitleNode.Text += "Unrecognized)";
                    break;
            }
        }

        #endregion // -- Private Functions -- //
    }
}
