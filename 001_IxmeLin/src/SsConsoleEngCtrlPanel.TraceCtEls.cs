/*
 * Expands captured Fibre Channel trace payloads into child nodes of a trace tree. Each method
 * takes a payload title node, whose offset and byte length locate the payload inside the trace
 * entry's buffer, and adds one SsTraceItemNode per decoded field. All follow the same path: check
 * the payload length, copy that byte range from traceEntry.m_traceBuff into a local buffer, then
 * read fields at fixed indexes of the copy while giving each child the field's absolute offset and
 * length in the original buffer. The integer item-type constants declared here tag those children.
 * The two GID_FF methods call traceCommon_loadCtHdrItemNodes on the copy before adding their own
 * fields.
 */
namespace IxmeLin
{
    using System;
    using System.Windows.Forms;
    using System.Drawing;
    using SimSANs_v4_Common;

    public partial class SsConsoleEngCtrlPanel : Form
    {
        /// <summary>
        /// Item-type codes passed as the first argument of SsTraceItemNode to tag which field a
        /// child node shows; the ELS codes sit in the 2000s and the GID_FF codes in the 3000s.
        /// </summary>
        public const int TRACE_ITEM_TYPE_FC_ELS_PRLI_PAGE_LEN = 2007;
        public const int TRACE_ITEM_TYPE_FC_ELS_PRLI_PAYLOAD_LEN = 2008; 
        // Expanded items for Service Parameter Page
        public const int TRACE_ITEM_TYPE_FC_ELS_PRLI_SRV_PARM_TITLE = 2300;
        /// <summary>
        /// Codes 2301 to 2313 tag children nested under the 2300 Service Parameter Page title node,
        /// not under the payload title node.
        /// </summary>
        public const int TRACE_ITEM_TYPE_FC_ELS_PRLI_SRVP_TYPE = 2301;
        public const int TRACE_ITEM_TYPE_FC_ELS_PRLI_SRVP_TYPE_EXT = 2302;
        public const int TRACE_ITEM_TYPE_FC_ELS_PRLI_SRVP_IMG_PAIR = 2303;
        public const int TRACE_ITEM_TYPE_FC_ELS_PRLI_SRVP_EN_DISC = 2304;
        public const int TRACE_ITEM_TYPE_FC_ELS_PRLI_SRVP_REC = 2305;
        public const int TRACE_ITEM_TYPE_FC_ELS_PRLI_SRVP_TASK_RETRY = 2306;
        public const int TRACE_ITEM_TYPE_FC_ELS_PRLI_SRVP_RETRY = 2307;
        public const int TRACE_ITEM_TYPE_FC_ELS_PRLI_SRVP_CONF = 2308;
        public const int TRACE_ITEM_TYPE_FC_ELS_PRLI_SRVP_OVERLAY = 2309;
        public const int TRACE_ITEM_TYPE_FC_ELS_PRLI_SRVP_INIT = 2310;
        public const int TRACE_ITEM_TYPE_FC_ELS_PRLI_SRVP_TGT = 2311;
        public const int TRACE_ITEM_TYPE_FC_ELS_PRLI_SRVP_RD_XFER_NO = 2312;
        public const int TRACE_ITEM_TYPE_FC_ELS_PRLI_SRVP_WR_XFER_NO = 2313;

        public const int TRACE_ITEM_TYPE_FC_ELS_SCR_REG_FUNC = 2009;
        public const int TRACE_ITEM_TYPE_FC_ELS_LOGO_PORT_ID = 2010;
        public const int TRACE_ITEM_TYPE_FC_ELS_LOGO_PORT_NAME = 2011;
        public const int TRACE_ITEM_TYPE_FC_ELS_RJT_REASON = 2012;
        public const int TRACE_ITEM_TYPE_FC_ELS_RJT_EXPL = 2013;

        /// <summary>
        /// GID_FF codes: 3026 to 3030 tag request fields, 3034 tags each accept entry, and 3031 and
        /// 3032 tag that entry's nested Control and Port ID nodes.
        /// </summary>
        public const int TRACE_ITEM_TYPE_FC_GS_GIDFF_FLAGS = 3026;

        public const int TRACE_ITEM_TYPE_FC_GS_GIDFF_DOM = 3027;
        public const int TRACE_ITEM_TYPE_FC_GS_GIDFF_AREA = 3028;
        public const int TRACE_ITEM_TYPE_FC_GS_GIDFF_FFBITS = 3029;
        public const int TRACE_ITEM_TYPE_FC_GS_GIDFF_TYPE = 3030;
        public const int TRACE_ITEM_TYPE_FC_GS_GIDFF_RESP_CTRL = 3031;
        public const int TRACE_ITEM_TYPE_FC_GS_GIDFF_RESP_PID = 3032;
        public const int TRACE_ITEM_TYPE_FC_GS_GIDFF_ENTRY_TITLE = 3034;

        public const int SANSW_NODE_TYPE_PORT_FRMSIZE = 19;
        public const int SANSW_NODE_TYPE_PORT_LOGI = 22;
        public const int SANSW_NODE_TYPE_PORT_MXID = 24;

        // Engineer control panel specific
        public const uint ENG_SAVE_OUTSTD_NODE = 16;

        //2008-06-02 Support GID_FF
        private void traceCommon_loadCtGidFfItemNodes(SsTraceItemNode payTitleNode, SsTraceEntry traceEntry)
        {
            // Decodes a GID_FF request payload; the title node's m_itemOffset and m_itemByteLen
            // say where the payload starts in traceEntry.m_traceBuff and how long it is, and each
            // field becomes a one-byte child of payTitleNode.
            int itemOffset = 0;
            int itemByteLen = 0;
            SsTraceItemNode itemNode = null;

            // nodeOffset is absolute within traceBuff; each child's itemOffset is nodeOffset plus
            // the field index, while tempOffset indexes the local copy, so for a payload at 40 the
            // Flags byte has itemOffset 56 and tempOffset 16.
            int nodeOffset = payTitleNode.m_itemOffset;
            int nodeByteLen = payTitleNode.m_itemByteLen;
            byte[] traceBuff = traceEntry.m_traceBuff;
            uint taskCode = traceEntry.m_taskCode;
            uint fc4DataFlags = traceEntry.m_fc4DataFlags;

            // Only a payload of exactly 24 bytes is
            // decoded. Any other length adds no child nodes. Every fixed index below, up to 23,
            // relies on this.
            if (nodeByteLen != 24)
            {
                return;
            }

            // Array.Copy throws unless nodeOffset + nodeByteLen lies within traceBuff; reading
            // from the copy keeps field indexes relative to the payload start.
            byte[] tempBuff = new byte[nodeByteLen];
            Array.Copy(traceBuff, nodeOffset, tempBuff, 0, nodeByteLen);
            int tempOffset = 0;
            string fc4Title = "";

            //2009-07-13 load CT Hdr for GID_FF
            traceCommon_loadCtHdrItemNodes(payTitleNode, nodeOffset, tempBuff, "GID_FF", "");

            // Fields start at index 16, after the first 16 bytes handed to the CT header call;
            // bytes 16, 17, 18, 22 and 23 each get a node, and bytes 19 to 21 get none.
            itemOffset = nodeOffset + 16;
            tempOffset = 16;
            itemByteLen = 1;
            itemNode = new SsTraceItemNode(TRACE_ITEM_TYPE_FC_GS_GIDFF_FLAGS, itemOffset, itemByteLen);
            fc4Title = "Flags = 0x";
            // Each value is shown as two uppercase hex digits, so a byte of 10 reads "Flags =
            // 0x0A".
            itemNode.Text = fc4Title + tempBuff[tempOffset].ToString("X2");
            payTitleNode.Nodes.Add(itemNode);

            itemOffset = nodeOffset + 17;
            tempOffset = 17;
            itemByteLen = 1;
            itemNode = new SsTraceItemNode(TRACE_ITEM_TYPE_FC_GS_GIDFF_DOM, itemOffset, itemByteLen);
            fc4Title = "Domain_ID Scope = 0x";
            itemNode.Text = fc4Title + tempBuff[tempOffset].ToString("X2");
            payTitleNode.Nodes.Add(itemNode);

            itemOffset = nodeOffset + 18;
            tempOffset = 18;
            itemByteLen = 1;
            itemNode = new SsTraceItemNode(TRACE_ITEM_TYPE_FC_GS_GIDFF_AREA, itemOffset, itemByteLen);
            fc4Title = "Area_ID Scope = 0x";
            itemNode.Text = fc4Title + tempBuff[tempOffset].ToString("X2");
            payTitleNode.Nodes.Add(itemNode);

            itemOffset = nodeOffset + 22;
            tempOffset = 22;
            itemByteLen = 1;
            itemNode = new SsTraceItemNode(TRACE_ITEM_TYPE_FC_GS_GIDFF_FFBITS, itemOffset, itemByteLen);
            fc4Title = "FC-4 Feature bits = 0x";
            itemNode.Text = fc4Title + tempBuff[tempOffset].ToString("X2");
            payTitleNode.Nodes.Add(itemNode);

            itemOffset = nodeOffset + 23;
            tempOffset = 23;
            itemByteLen = 1;
            itemNode = new SsTraceItemNode(TRACE_ITEM_TYPE_FC_GS_GIDFF_TYPE, itemOffset, itemByteLen);
            fc4Title = "Type Code = 0x";
            itemNode.Text = fc4Title + tempBuff[tempOffset].ToString("X2");
            payTitleNode.Nodes.Add(itemNode);

            return;
        }

        //2008-06-02 Support GID_FF
        private void traceCommon_loadCtGidFfRespItemNodes(SsTraceItemNode payTitleNode, SsTraceEntry traceEntry)
        {
            // Decodes a GID_FF accept payload: the first 16 bytes go to the CT header call, and
            // the rest is read as 4-byte entries, each shown as a title node with two nested
            // children.
            int itemOffset = 0;
            int itemByteLen = 0;
            SsTraceItemNode itemNode = null;

            int nodeOffset = payTitleNode.m_itemOffset;
            int nodeByteLen = payTitleNode.m_itemByteLen;
            byte[] traceBuff = traceEntry.m_traceBuff;
            uint taskCode = traceEntry.m_taskCode;
            uint fc4DataFlags = traceEntry.m_fc4DataFlags;

            // A payload shorter than 16 bytes adds nothing at all; at exactly 16 only the CT
            // header call runs.
            if (nodeByteLen < 16)
            {
                return;
            }

            byte[] tempBuff = new byte[nodeByteLen];
            Array.Copy(traceBuff, nodeOffset, tempBuff, 0, nodeByteLen);
            int tempOffset = 0;
            string fc4Title = "";

            //2009-07-13 load CT Hdr for GID_FF
            traceCommon_loadCtHdrItemNodes(payTitleNode, nodeOffset, tempBuff, "CT_ACC", "GID_FF");

            // With 17 to 19 bytes maxEntry would come out 0 anyway, so the loop adds entries only
            // from 20 bytes on.
            if (nodeByteLen > 16)
            {
                // Integer division drops a trailing partial entry: a 30-byte payload gives
                // dataSize 14 and maxEntry 3, covering indexes 16 to 27, and bytes 28 and 29 get
                // no node.
                int dataSize = nodeByteLen - 16;
                int entrySize = 4;
                int maxEntry = dataSize / entrySize;
                // The loop does not stop at an entry whose Control byte is flagged Last; every
                // whole 4-byte slot becomes an entry node.
                for (int entryCnt = 0; entryCnt < maxEntry; entryCnt++)
                {
                    // For entryCnt 1 with a payload at offset 100, the entry node covers absolute
                    // offsets 116 to 119 and its local index is 20.
                    itemOffset = nodeOffset + 16 + (entryCnt * entrySize);
                    itemByteLen = 4;
                    itemNode = new SsTraceItemNode(TRACE_ITEM_TYPE_FC_GS_GIDFF_ENTRY_TITLE, itemOffset, itemByteLen);
                    // Entry titles are numbered from 1 although entryCnt starts at 0.
                    fc4Title = "Accept GID_FF Entry " + (entryCnt + 1).ToString();
                    itemNode.Text = fc4Title;
                    // The entry node goes under payTitleNode, and its Control and Port ID children
                    // go under the entry node, giving a three-level tree.
                    payTitleNode.Nodes.Add(itemNode);

                    int titleOffset = 0;
                    int titleLen = 0;
                    SsTraceItemNode titleNode = null;

                    titleOffset = itemOffset;
                    titleLen = 1;
                    tempOffset = 16 + (entryCnt * entrySize);
                    titleNode = new SsTraceItemNode(TRACE_ITEM_TYPE_FC_GS_GIDFF_RESP_CTRL, titleOffset, titleLen);
                    fc4Title = "Control = 0x";
                    // Bit 0x80 of the Control byte picks the label: 0x80 shows "Control = 0x80
                    // Last" and 0x00 shows "Control = 0x00 Non-Last".
                    byte tempByte = tempBuff[tempOffset];
                    titleNode.Text = fc4Title + tempByte.ToString("X2") + " " + (((tempByte & 0x80) > 0) ? "Last" : "Non-Last");
                    itemNode.Nodes.Add(titleNode);

                    // The Port ID node spans the entry's other three bytes, shown as
                    // dash-separated hex, so bytes 01, 0A, 00 read "01-0A-00".
                    titleOffset = itemOffset + 1;
                    titleLen = 3;
                    tempOffset = 16 + (entryCnt * entrySize) + 1;
                    titleNode = new SsTraceItemNode(TRACE_ITEM_TYPE_FC_GS_GIDFF_RESP_PID, titleOffset, titleLen);
                    fc4Title = "Port ID = ";
                    titleNode.Text = fc4Title +
                        tempBuff[tempOffset].ToString("X2") + "-" +
                        tempBuff[tempOffset + 1].ToString("X2") + "-" +
                        tempBuff[tempOffset + 2].ToString("X2");
                    itemNode.Nodes.Add(titleNode);
                }
            }

            return;
        }

        /// <summary>
        /// Decodes an 8-byte SCR payload into two children: the command code at byte 0 and the
        /// registration function at byte 7; bytes 1 to 6 get no node.
        /// </summary>
        private void traceCommon_loadScrItemNodes(SsTraceItemNode payTitleNode, SsTraceEntry traceEntry)
        {
            int itemOffset = 0;
            int itemByteLen = 0;
            SsTraceItemNode itemNode = null;

            int nodeOffset = payTitleNode.m_itemOffset;
            int nodeByteLen = payTitleNode.m_itemByteLen;
            byte[] traceBuff = traceEntry.m_traceBuff;
            uint taskCode = traceEntry.m_taskCode;
            uint fc4DataFlags = traceEntry.m_fc4DataFlags;

            // Currently, all valid packet length is 8 bytes.
            if (nodeByteLen != 8)
            {
                return;
            }

            byte[] tempBuff = new byte[nodeByteLen];
            Array.Copy(traceBuff, nodeOffset, tempBuff, 0, nodeByteLen);
            int tempOffset = 0;

            // Item type 2000 tags the command code node here, the same value the LOGO, LS_ACC,
            // LS_RJT and PRLI decoders use for theirs.
            itemOffset = nodeOffset;
            tempOffset = 0;
            itemByteLen = 1;
            itemNode = new SsTraceItemNode(2000, itemOffset, itemByteLen);
            string cmdSymbol = "SCR";
            // The label SCR is fixed and is appended whatever byte 0 holds.
            itemNode.Text = "Command Code = 0x" + tempBuff[tempOffset].ToString("X2") + " " + cmdSymbol;
            payTitleNode.Nodes.Add(itemNode);

            itemOffset = nodeOffset + 7;
            tempOffset = 7;
            itemByteLen = 1;
            itemNode = new SsTraceItemNode(TRACE_ITEM_TYPE_FC_ELS_SCR_REG_FUNC, itemOffset, itemByteLen);
            string regFunc = "Registration Function = ";
            // Values 1, 2 and 3 get a name; any other value falls to default and is shown as two
            // hex digits with no 0x prefix, so 5 reads "Registration Function = 05".
            switch (tempBuff[tempOffset])
            {
                case 1:
                    regFunc += "Fabric Detected";
                    break;
                case 2:
                    regFunc += "Nx_Port Detected";
                    break;
                case 3:
                    regFunc += "Full";
                    break;
                default:
                    regFunc += tempBuff[tempOffset].ToString("X2");
                    break;
            }
            itemNode.Text = regFunc;
            payTitleNode.Nodes.Add(itemNode);
        }

        /// <summary>
        /// Decodes a 16-byte LOGO payload into three children: the command code at byte 0, a 3-byte
        /// N_PORT_ID at bytes 5 to 7 and an 8-byte N_PORT_Name at bytes 8 to 15; bytes 1 to 4 get
        /// no node.
        /// </summary>
        private void traceCommon_loadLogoItemNodes(SsTraceItemNode payTitleNode, SsTraceEntry traceEntry)
        {
            int itemOffset = 0;
            int itemByteLen = 0;
            SsTraceItemNode itemNode = null;

            int nodeOffset = payTitleNode.m_itemOffset;
            int nodeByteLen = payTitleNode.m_itemByteLen;
            byte[] traceBuff = traceEntry.m_traceBuff;
            uint taskCode = traceEntry.m_taskCode;
            uint fc4DataFlags = traceEntry.m_fc4DataFlags;

            // Currently, all valid packet length is 16 bytes.
            if (nodeByteLen != 16)
            {
                return;
            }

            byte[] tempBuff = new byte[nodeByteLen];
            Array.Copy(traceBuff, nodeOffset, tempBuff, 0, nodeByteLen);
            int tempOffset = 0;
            string fc4Title = "";

            itemOffset = nodeOffset;
            tempOffset = 0;
            itemByteLen = 1;
            itemNode = new SsTraceItemNode(2000, itemOffset, itemByteLen);
            string cmdSymbol = "LOGO";
            itemNode.Text = "Command Code = 0x" + tempBuff[tempOffset].ToString("X2") + " " + cmdSymbol;
            payTitleNode.Nodes.Add(itemNode);

            itemOffset = nodeOffset + 5;
            tempOffset = 5;
            itemByteLen = 3;
            itemNode = new SsTraceItemNode(TRACE_ITEM_TYPE_FC_ELS_LOGO_PORT_ID, itemOffset, itemByteLen);
            fc4Title = "N_PORT_ID = ";
            // The port ID is shown as three dash-separated hex pairs, for example "N_PORT_ID =
            // 01-0A-00".
            itemNode.Text = fc4Title + 
                tempBuff[tempOffset].ToString("X2") + "-" +
                tempBuff[tempOffset + 1].ToString("X2") + "-" +
                tempBuff[tempOffset + 2].ToString("X2");
            payTitleNode.Nodes.Add(itemNode);

            itemOffset = nodeOffset + 8;
            tempOffset = 8;
            itemByteLen = 8;
            itemNode = new SsTraceItemNode(TRACE_ITEM_TYPE_FC_ELS_LOGO_PORT_NAME, itemOffset, itemByteLen);
            fc4Title = "N_PORT_Name = ";
            // The eight name bytes are copied into their own array so SsConst.ssWwnToString gets
            // just that field; the text after the label comes from that helper.
            byte [] tempWwn = new byte[8];
            Array.Copy(tempBuff, tempOffset, tempWwn, 0, 8);
            itemNode.Text = fc4Title + SsConst.ssWwnToString(tempWwn);
            payTitleNode.Nodes.Add(itemNode);
        }

        /// <summary>
        /// Decodes a 4-byte LS_ACC payload; only byte 0 is shown, and the request it answers is
        /// taken from traceEntry.m_fc4DataFlags, not from the payload.
        /// </summary>
        private void traceCommon_loadLsAccItemNodes(SsTraceItemNode payTitleNode, SsTraceEntry traceEntry)
        {
            int itemOffset = 0;
            int itemByteLen = 0;
            SsTraceItemNode itemNode = null;

            int nodeOffset = payTitleNode.m_itemOffset;
            int nodeByteLen = payTitleNode.m_itemByteLen;
            byte[] traceBuff = traceEntry.m_traceBuff;
            uint taskCode = traceEntry.m_taskCode;
            uint fc4DataFlags = traceEntry.m_fc4DataFlags;

            // Currently, all valid packet length is 4 bytes.
            if (nodeByteLen != 4)
            {
                return;
            }

            byte[] tempBuff = new byte[nodeByteLen];
            Array.Copy(traceBuff, nodeOffset, tempBuff, 0, nodeByteLen);
            int tempOffset = 0;

            itemOffset = nodeOffset;
            tempOffset = 0;
            itemByteLen = 1;
            itemNode = new SsTraceItemNode(2000, itemOffset, itemByteLen);
            string cmdSymbol = "LS_ACC(";
            // fc4DataFlags 98 gives "LS_ACC(SCR)", 5 gives "LS_ACC(LOGO)" and any other value
            // "LS_ACC(Unknown)"; the command code byte is shown in hex in every case.
            switch (fc4DataFlags)
            {
                case 98:
                    cmdSymbol += "SCR)";
                    break;
                case 5:
                    cmdSymbol += "LOGO)";
                    break;
                default:
                    cmdSymbol += "Unknown)";
                    break;
            }
            itemNode.Text = "Command Code = 0x" + tempBuff[tempOffset].ToString("X2") + " " + cmdSymbol;
            payTitleNode.Nodes.Add(itemNode);
        }

        /// <summary>
        /// Decodes an 8-byte LS_RJT payload: the command code at byte 0, labelled from
        /// fc4DataFlags, then the reason code at byte 5 and its explanation at byte 6, both as raw
        /// hex.
        /// </summary>
        private void traceCommon_loadLsRjtItemNodes(SsTraceItemNode payTitleNode, SsTraceEntry traceEntry)
        {
            int itemOffset = 0;
            int itemByteLen = 0;
            SsTraceItemNode itemNode = null;

            int nodeOffset = payTitleNode.m_itemOffset;
            int nodeByteLen = payTitleNode.m_itemByteLen;
            byte[] traceBuff = traceEntry.m_traceBuff;
            uint taskCode = traceEntry.m_taskCode;
            uint fc4DataFlags = traceEntry.m_fc4DataFlags;

            // Currently, all valid packet length is 8 bytes.
            if (nodeByteLen != 8)
            {
                return;
            }

            byte[] tempBuff = new byte[nodeByteLen];
            Array.Copy(traceBuff, nodeOffset, tempBuff, 0, nodeByteLen);
            int tempOffset = 0;
            string fc4Title = "";

            itemOffset = nodeOffset;
            tempOffset = 0;
            itemByteLen = 1;
            itemNode = new SsTraceItemNode(2000, itemOffset, itemByteLen);
            string cmdSymbol = "LS_RJT(";
            // Same mapping as the LS_ACC decoder: 98 gives SCR, 5 gives LOGO, anything else
            // Unknown; the two switches must be changed together to label a new request type in
            // both.
            switch (fc4DataFlags)
            {
                case 98:
                    cmdSymbol += "SCR)";
                    break;
                case 5:
                    cmdSymbol += "LOGO)";
                    break;
                default:
                    cmdSymbol += "Unknown)";
                    break;
            }
            itemNode.Text = "Command Code = 0x" + tempBuff[tempOffset].ToString("X2") + " " + cmdSymbol;
            payTitleNode.Nodes.Add(itemNode);

            // Reason Code
            itemOffset = nodeOffset + 5;
            tempOffset = 5;
            itemByteLen = 1;
            itemNode = new SsTraceItemNode(TRACE_ITEM_TYPE_FC_ELS_RJT_REASON, itemOffset, itemByteLen);
            fc4Title = "Reason Code = 0x";
            itemNode.Text = fc4Title + tempBuff[tempOffset].ToString("X2");
            payTitleNode.Nodes.Add(itemNode);

            // Reason Code Explanation
            itemOffset = nodeOffset + 6;
            tempOffset = 6;
            itemByteLen = 1;
            itemNode = new SsTraceItemNode(TRACE_ITEM_TYPE_FC_ELS_RJT_EXPL, itemOffset, itemByteLen);
            // The label has no space before the equals sign, so a value of 3 reads "Reason Code
            // Explanation= 0x03".
            fc4Title = "Reason Code Explanation= 0x";
            itemNode.Text = fc4Title + tempBuff[tempOffset].ToString("X2");
            payTitleNode.Nodes.Add(itemNode);
        }

        /// <summary>
        /// Decodes a PRLI request or its accept: a 4-byte header of command code, page length and
        /// total payload length, then a Service Parameter Page title node whose children come from
        /// payload bytes 4, 5, 6, 18 and 19.
        /// </summary>
        private void traceCommon_loadPrliItemNodes(SsTraceItemNode payTitleNode, SsTraceEntry traceEntry)
        {
            int itemOffset = 0;
            int itemByteLen = 0;
            SsTraceItemNode itemNode = null;

            int nodeOffset = payTitleNode.m_itemOffset;
            int nodeByteLen = payTitleNode.m_itemByteLen;
            byte[] traceBuff = traceEntry.m_traceBuff;
            uint taskCode = traceEntry.m_taskCode;
            uint fc4DataFlags = traceEntry.m_fc4DataFlags;

            // Currently, valid packet length is more than 4 bytes just in case.
            if (nodeByteLen <= 4)
            {
                return;
            }

            // 16 bytes of all the Service Parameter fields are used.
            byte[] tempBuff = new byte[nodeByteLen];
            Array.Copy(traceBuff, nodeOffset, tempBuff, 0, nodeByteLen);
            int tempOffset = 0;
            string fc4Title = "";

            itemOffset = nodeOffset;
            tempOffset = 0;
            itemByteLen = 1;
            itemNode = new SsTraceItemNode(2000, itemOffset, itemByteLen);
            string cmdSymbol = "";
            // taskCode 32 labels the payload "PRLI" and every other task code gives "LS_ACC
            // (PRLI)", so the label depends on the trace entry, not on the command byte.
            if (taskCode == 32)
                cmdSymbol = "PRLI";
            else
                cmdSymbol = "LS_ACC (PRLI)";
            itemNode.Text = "Command Code = 0x" + tempBuff[tempOffset].ToString("X2") + " " + cmdSymbol;
            payTitleNode.Nodes.Add(itemNode);

            itemOffset = nodeOffset + 1;
            tempOffset = 1;
            itemByteLen = 1;
            itemNode = new SsTraceItemNode(TRACE_ITEM_TYPE_FC_ELS_PRLI_PAGE_LEN, itemOffset, itemByteLen);
            fc4Title = "Page Length = 0x";
            itemNode.Text = fc4Title + tempBuff[tempOffset].ToString("X2");
            payTitleNode.Nodes.Add(itemNode);
            // This offset is used by the Total Payload Length node built just below.
            itemOffset = nodeOffset + 2;

            tempOffset = 2;
            itemByteLen = 2;
            itemNode = new SsTraceItemNode(TRACE_ITEM_TYPE_FC_ELS_PRLI_PAYLOAD_LEN, itemOffset, itemByteLen);
            fc4Title = "Total Payload Length = 0x";
            // The two bytes are joined high byte first as four hex digits, so bytes 00 and 14 read
            // "Total Payload Length = 0x0014".
            itemNode.Text = fc4Title + tempBuff[tempOffset].ToString("X2") + tempBuff[tempOffset + 1].ToString("X2");
            payTitleNode.Nodes.Add(itemNode);

            itemOffset = nodeOffset + 4;
            tempOffset = 4;
            // The title node spans everything after the 4-byte header, so a 20-byte payload gives
            // a 16-byte page at nodeOffset + 4; the flag children hang off this node, not off
            // payTitleNode.
            itemByteLen = nodeByteLen - 4;
            itemNode = new SsTraceItemNode(TRACE_ITEM_TYPE_FC_ELS_PRLI_SRV_PARM_TITLE, itemOffset, itemByteLen);
            itemNode.Text = "PRLI Service Parameter Page";
            payTitleNode.Nodes.Add(itemNode);

            // With fewer than 16 page bytes (a 5 to 19 byte payload) only the header nodes and the
            // bare page title are shown; from 20 bytes on, indexes up to 19 can be read, and page
            // bytes past the first 16 are never decoded.
            if (itemByteLen < 16)
            {
                return;
            }

            // tempInt packs page bytes 0 to 3 (payload indexes 4 to 7) high byte first, and
            // tempInt1 packs page bytes 12 to 15 (indexes 16 to 19); the flags below test bits of
            // these words, not single bytes.
            uint tempInt = (uint)((tempBuff[tempOffset] << 24) + (tempBuff[tempOffset + 1] << 16) + (tempBuff[tempOffset + 2] << 8) + tempBuff[tempOffset + 3]);
            uint tempInt1 = (uint)((tempBuff[tempOffset + 12] << 24) + (tempBuff[tempOffset + 13] << 16) + (tempBuff[tempOffset + 14] << 8) + tempBuff[tempOffset + 15]);
            SsTraceItemNode srvParmNode = null;

            int subTitleOffset = 0;
            int subTitleLen = 0;
            subTitleOffset = itemOffset;
            subTitleLen = 1;
            tempOffset = 4;
            // Type Code and Type Code Extension are read straight from payload bytes 4 and 5.
            srvParmNode = new SsTraceItemNode(TRACE_ITEM_TYPE_FC_ELS_PRLI_SRVP_TYPE, subTitleOffset, subTitleLen);
            fc4Title = "Type Code = 0x";
            srvParmNode.Text = fc4Title + tempBuff[tempOffset].ToString("X2");
            itemNode.Nodes.Add(srvParmNode);

            subTitleOffset = itemOffset + 1;
            subTitleLen = 1;
            tempOffset = 5;
            srvParmNode = new SsTraceItemNode(TRACE_ITEM_TYPE_FC_ELS_PRLI_SRVP_TYPE_EXT, subTitleOffset, subTitleLen);
            fc4Title = "Type Code Extension = 0x";
            srvParmNode.Text = fc4Title + tempBuff[tempOffset].ToString("X2");
            itemNode.Nodes.Add(srvParmNode);

            subTitleOffset = itemOffset + 2;
            subTitleLen = 1;
            tempOffset = 6;
            srvParmNode = new SsTraceItemNode(TRACE_ITEM_TYPE_FC_ELS_PRLI_SRVP_IMG_PAIR, subTitleOffset, subTitleLen);
            fc4Title = "Establish Image Pair = ";
            // Mask 0x00002000 in tempInt is bit 0x20 of payload byte 6, the byte this node's
            // offset itemOffset + 2 points at.
            srvParmNode.Text = fc4Title + (((tempInt & 0x00002000) > 0) ? "ON" : "OFF");
            itemNode.Nodes.Add(srvParmNode);

            // Masks 0x800, 0x400, 0x200 and 0x100 in tempInt1 are bits 0x08, 0x04, 0x02 and 0x01
            // of payload byte 18, so these four nodes share offset itemOffset + 14; tempOffset is
            // set to 18 but the value comes from tempInt1.
            subTitleOffset = itemOffset + 14;
            subTitleLen = 1;
            tempOffset = 18;
            srvParmNode = new SsTraceItemNode(TRACE_ITEM_TYPE_FC_ELS_PRLI_SRVP_EN_DISC, subTitleOffset, subTitleLen);
            fc4Title = "Enhanced Discovery = ";
            // Each flag shows ON when its bit is set and OFF otherwise; each node is one byte long
            // though it reports one bit, so several nodes cover the same byte.
            srvParmNode.Text = fc4Title + (((tempInt1 & 0x00000800) > 0) ? "ON" : "OFF");
            itemNode.Nodes.Add(srvParmNode);

            subTitleOffset = itemOffset + 14;
            subTitleLen = 1;
            tempOffset = 18;
            srvParmNode = new SsTraceItemNode(TRACE_ITEM_TYPE_FC_ELS_PRLI_SRVP_REC, subTitleOffset, subTitleLen);
            fc4Title = "REC Support = ";
            srvParmNode.Text = fc4Title + (((tempInt1 & 0x00000400) > 0) ? "ON" : "OFF");
            itemNode.Nodes.Add(srvParmNode);

            subTitleOffset = itemOffset + 14;
            subTitleLen = 1;
            tempOffset = 18;
            srvParmNode = new SsTraceItemNode(TRACE_ITEM_TYPE_FC_ELS_PRLI_SRVP_TASK_RETRY, subTitleOffset, subTitleLen);
            fc4Title = "Task Retry ID = ";
            srvParmNode.Text = fc4Title + (((tempInt1 & 0x00000200) > 0) ? "ON" : "OFF");
            itemNode.Nodes.Add(srvParmNode);

            subTitleOffset = itemOffset + 14;
            subTitleLen = 1;
            tempOffset = 18;
            srvParmNode = new SsTraceItemNode(TRACE_ITEM_TYPE_FC_ELS_PRLI_SRVP_RETRY, subTitleOffset, subTitleLen);
            fc4Title = "Retry = ";
            srvParmNode.Text = fc4Title + (((tempInt1 & 0x00000100) > 0) ? "ON" : "OFF");
            itemNode.Nodes.Add(srvParmNode);

            // The remaining masks, 0x80, 0x40, 0x20, 0x10, 0x02 and 0x01, fall in payload byte 19
            // at itemOffset + 15, and bits 0x08 and 0x04 of it get no node; byte 19 = 0x12 shows
            // Target Function and Read XFER_RDY Disabled ON and the other four OFF.
            subTitleOffset = itemOffset + 15;
            subTitleLen = 1;
            tempOffset = 19;
            srvParmNode = new SsTraceItemNode(TRACE_ITEM_TYPE_FC_ELS_PRLI_SRVP_CONF, subTitleOffset, subTitleLen);
            fc4Title = "Confirmed Completion = ";
            srvParmNode.Text = fc4Title + (((tempInt1 & 0x00000080) > 0) ? "ON" : "OFF");
            itemNode.Nodes.Add(srvParmNode);

            subTitleOffset = itemOffset + 15;
            subTitleLen = 1;
            tempOffset = 19;
            srvParmNode = new SsTraceItemNode(TRACE_ITEM_TYPE_FC_ELS_PRLI_SRVP_OVERLAY, subTitleOffset, subTitleLen);
            fc4Title = "Data Overlay = ";
            srvParmNode.Text = fc4Title + (((tempInt1 & 0x00000040) > 0) ? "ON" : "OFF");
            itemNode.Nodes.Add(srvParmNode);

            subTitleOffset = itemOffset + 15;
            subTitleLen = 1;
            tempOffset = 19;
            srvParmNode = new SsTraceItemNode(TRACE_ITEM_TYPE_FC_ELS_PRLI_SRVP_INIT, subTitleOffset, subTitleLen);
            fc4Title = "Initiator Function = ";
            srvParmNode.Text = fc4Title + (((tempInt1 & 0x00000020) > 0) ? "ON" : "OFF");
            itemNode.Nodes.Add(srvParmNode);

            subTitleOffset = itemOffset + 15;
            subTitleLen = 1;
            tempOffset = 19;
            srvParmNode = new SsTraceItemNode(TRACE_ITEM_TYPE_FC_ELS_PRLI_SRVP_TGT, subTitleOffset, subTitleLen);
            fc4Title = "Target Function = ";
            srvParmNode.Text = fc4Title + (((tempInt1 & 0x00000010) > 0) ? "ON" : "OFF");
            itemNode.Nodes.Add(srvParmNode);

            subTitleOffset = itemOffset + 15;
            subTitleLen = 1;
            tempOffset = 19;
            srvParmNode = new SsTraceItemNode(TRACE_ITEM_TYPE_FC_ELS_PRLI_SRVP_RD_XFER_NO, subTitleOffset, subTitleLen);
            fc4Title = "Read XFER_RDY Disabled = ";
            srvParmNode.Text = fc4Title + (((tempInt1 & 0x00000002) > 0) ? "ON" : "OFF");
            itemNode.Nodes.Add(srvParmNode);

            subTitleOffset = itemOffset + 15;
            subTitleLen = 1;
            tempOffset = 19;
            srvParmNode = new SsTraceItemNode(TRACE_ITEM_TYPE_FC_ELS_PRLI_SRVP_WR_XFER_NO, subTitleOffset, subTitleLen);
            fc4Title = "Write XFER_RDY Disabled = ";
            srvParmNode.Text = fc4Title + (((tempInt1 & 0x00000001) > 0) ? "ON" : "OFF");
            itemNode.Nodes.Add(srvParmNode);
        }
    }
}
