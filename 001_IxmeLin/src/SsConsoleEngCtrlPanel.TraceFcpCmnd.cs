/*
 * Turns the raw bytes of a traced FCP_CMND or XFER_RDY payload into labeled child nodes of a trace
 * detail tree. Each loader reads the payload's start offset and byte length from the title node it
 * is given, and copies that slice of the entry's trace buffer into a local array. It then appends
 * one SsTraceItemNode per field, tagged with a type code declared here plus the field's absolute
 * offset and byte length in the buffer. Multi-byte values are shown as hex built from consecutive
 * bytes in buffer order, with names decoded for a few known codes. A payload that fails its length
 * check adds no nodes.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using SimSANs_v4_Common;


namespace IxmeLin
{
    public partial class SsConsoleEngCtrlPanel : Form
    {

        //--------------------------------
        // Def for SsTraceItemNode types
        //   (trace detail view)
        // common to sanSimulator, FRM_tNodeB
        //--------------------------------
        //
        // SCSI Leve; type codes 40xx (not assigned)
        //   Info of entries of Control field in FCP_CMND
        //     vs SSTR_VT_SCSI_FCP_CMND
        public const int TRACE_ITEM_TYPE_FCP_CMND_LUN = 4001;
        public const int TRACE_ITEM_TYPE_FCP_CMND_CRN = 4002;
        public const int TRACE_ITEM_TYPE_FCP_CMND_TASK_ATTR = 4003;
        //- Task Management Flags
        public const int TRACE_ITEM_TYPE_FCP_CMND_TMF_TITLE = 4100;
        /// <summary>
        /// Codes for the individual flag bits under the Task Management Flags node; these nodes are
        /// attached as children of the 4100 node, not of the payload title.
        /// </summary>
        public const int TRACE_ITEM_TYPE_FCP_CMND_TMF_ABT_TASK_SET = 4101;
        public const int TRACE_ITEM_TYPE_FCP_CMND_TMF_CLR_TASK_SET = 4102;
        public const int TRACE_ITEM_TYPE_FCP_CMND_TMF_LUN_RESET = 4103;
        public const int TRACE_ITEM_TYPE_FCP_CMND_TMF_CLR_ACA = 4104;
        //
        public const int TRACE_ITEM_TYPE_FCP_CMND_ADD_CDB_LEN = 4004;
        public const int TRACE_ITEM_TYPE_FCP_CMND_RD_DATA = 4005;
        public const int TRACE_ITEM_TYPE_FCP_CMND_WR_DATA = 4006;
        public const int TRACE_ITEM_TYPE_FCP_CMND_PRIORITY = 4007;
        //
        // Info of CDB in FCP_CMND
        //  CDB group
        public const int TRACE_ITEM_TYPE_FCP_CMND_CDB_TITLE = 4200;
        // FC-Level 
        //
        public const int TRACE_ITEM_TYPE_FCP_CMND_DL = 4009;
        //  Inquiry command
        public const int TRACE_ITEM_TYPE_FCP_CMND_CDB_INQ_CMD = 4201;
        /// <summary>
        /// Codes for the Inquiry CDB fields; these, like the other 42xx codes, label children of
        /// the CDB title node.
        /// </summary>
        public const int TRACE_ITEM_TYPE_FCP_CMND_CDB_INQ_EVPD = 4202;
        public const int TRACE_ITEM_TYPE_FCP_CMND_CDB_INQ_PAGE = 4203;
        public const int TRACE_ITEM_TYPE_FCP_CMND_CDB_INQ_LEN = 4204;
        public const int TRACE_ITEM_TYPE_FCP_CMND_CDB_INQ_CTRL = 4205;
        //  Report LUNs command
        public const int TRACE_ITEM_TYPE_FCP_CMND_CDB_RLC_CMD = 4206;
        public const int TRACE_ITEM_TYPE_FCP_CMND_CDB_RLC_SELRPT = 4207;
        public const int TRACE_ITEM_TYPE_FCP_CMND_CDB_RLC_LEN = 4208;
        public const int TRACE_ITEM_TYPE_FCP_CMND_CDB_RLC_CTRL = 4209;
        //
        public const int TRACE_ITEM_TYPE_FCP_CMND_CDB_RDCAP_CMD = 4210;
        public const int TRACE_ITEM_TYPE_FCP_CMND_CDB_RDCAP_LBA = 4211;
        public const int TRACE_ITEM_TYPE_FCP_CMND_CDB_RDCAP_CTRL = 4213;
        //
        public const int TRACE_ITEM_TYPE_FCP_XFER_RDY_DATA_RO = 4011;
        public const int TRACE_ITEM_TYPE_FCP_XFER_RDY_BURST_LEN = 4012;

        // SAN-Switch common type codes
        public const int SANSW_NODE_TYPE_PORT_MAC = 11;
        public const int SANSW_NODE_TYPE_PORT_BB = 12;
        public const int SANSW_NODE_TYPE_PORT_RXBUF = 13;
        public const int SANSW_NODE_TYPE_PORT_EXCH_ALLOC = 14;
        public const int SANSW_NODE_TYPE_PORT_EXCH_FREE = 15;
        public const int SANSW_NODE_TYPE_PORT_VSAN = 17;
        public const int SANSW_NODE_TYPE_PORT_VLAN = 18;
        public const int SANSW_NODE_TYPE_PORT_LOGI_ROOT = 21;
        public const int SANSW_NODE_TYPE_PORT_MX_ROOT = 23;
        public const int SANSW_NODE_TYPE_PORT_ADJ_WWN = 28;
        public const int SANSW_NODE_TYPE_SW_MOD_CPU_ID = 32;

        //--------------------------
        //- load LINK-CMND nodes
        // 2019/10/30
        // Ref)ssTraceView_common_parseFCP_FCP_CMND
        private void traceCommon_loadFcpCmndItemNodes(SsTraceItemNode payTitleNode, SsTraceEntry traceEntry)
        {
            int o;
            int d_len;
            SsTraceItemNode nodeWk = null;

            // The title node says where the payload starts in the trace buffer and how many bytes
            // it spans. Each o below is an absolute buffer offset, item_o plus the field position,
            // so a selected node can point at its own bytes. Each j indexes the local copy ba, so
            // o equals item_o + j for every field.
            int item_o = payTitleNode.m_itemOffset;
            int item_len = payTitleNode.m_itemByteLen;

            byte[] traceBuff = traceEntry.m_traceBuff;
            byte taskCode = (byte)traceEntry.m_taskCode;
            byte flags = (byte)traceEntry.m_fc4DataFlags;

            //- check data length
            if (item_len < 32)
            {
                // The deepest read is ba[31], the last byte of FCP_DL at 28..31, so a payload
                // shorter than 32 bytes returns here with no child nodes added.
                return;
            }

            //- copy payload header to local byte array
            byte[] ba = new byte[item_len];
            // The whole payload slice is copied even when it is longer than 32 bytes, but fields
            // are only read from its first 32 bytes.
            Array.Copy(traceBuff, item_o, ba, 0, item_len);
            
            int j = 0;
            string s = "";

            //- FC_LUN: FCP_CMND0
            o = item_o + 0;
            j = 0;
            d_len = 8;
            // The node spans all eight LUN bytes, while its text shows only bytes 0 and 1; for
            // example, bytes 00 05 give FCP_LUN = 0x0005.
            nodeWk = new SsTraceItemNode(TRACE_ITEM_TYPE_FCP_CMND_LUN, o, d_len);
            s = "FCP_LUN = 0x";
            nodeWk.Text = s + ba[j].ToString("X2") + ba[j + 1].ToString("X2");
            payTitleNode.Nodes.Add(nodeWk);

            //- Command Reference Number (CRN): FCP_CMND8
            o = item_o + 8;
            j = 8;
            d_len = 1;
            nodeWk = new SsTraceItemNode(TRACE_ITEM_TYPE_FCP_CMND_CRN, o, d_len);
            s = "Command Reference Number = 0x";
            nodeWk.Text = s + ba[j].ToString("X2");
            payTitleNode.Nodes.Add(nodeWk);

            //- Command Priority: FCP_CMND9
            o = item_o + 9;
            j = 9;
            d_len = 1;
            // Priority and task attribute share byte 9. The priority is the masked bits left in
            // place without shifting, so a byte of 0x2A shows 0x28.
            nodeWk = new SsTraceItemNode(TRACE_ITEM_TYPE_FCP_CMND_PRIORITY, o, d_len);
            s = "Command Priority = 0x";
            nodeWk.Text = s + (ba[j] & 0x38).ToString("X2");
            payTitleNode.Nodes.Add(nodeWk);

            //- Task Attribute: FCP_CMND9
            o = item_o + 9;
            j = 9;
            d_len = 1;
            nodeWk = new SsTraceItemNode(TRACE_ITEM_TYPE_FCP_CMND_TASK_ATTR, o, d_len);
            s = "Task Attribute = 0x";
            // The low three bits pick the attribute; with byte 0x2A, ta is 0x02 and the text reads
            // Ordered. Values 0x03 and 0x05 to 0x07 fall to Reserved.
            byte ta = (byte)(ba[j] & 0x07);
            string attrStr = "";
            switch (ta)
            {
                case 0x00:
                    attrStr = "Simple";
                    break;
                case 0x01:
                    attrStr = "Head of Queue";
                    break;
                case 0x02:
                    attrStr = "Ordered";
                    break;
                case 0x04:
                    attrStr = "ACA";
                    break;
                default:
                    attrStr = "Reserved";
                    break;
            }
            nodeWk.Text = s + ta.ToString("X2") + " " + attrStr;
            payTitleNode.Nodes.Add(nodeWk);

            //- Task Management Flags: FCP_CMND10
            o = item_o + 10;
            j = 10;
            d_len = 1;
            nodeWk = new SsTraceItemNode(TRACE_ITEM_TYPE_FCP_CMND_TMF_TITLE, o, d_len);
            s = "Task Management Flags = 0x";
            nodeWk.Text = s + ba[j].ToString("X2");
            payTitleNode.Nodes.Add(nodeWk);
            int o_wk = 0;
            int d_len_wk = 0;
            SsTraceItemNode nodeWkSub = null;
            // Each flag sub-node reuses byte 10's offset and length, so all four point at the same
            // byte. With tmfFlags 0x12, Abort Task Set (0x02) and LUN Reset (0x10) show ON, and
            // Clear Task Set and Clear ACA show OFF.
            byte tmfFlags = ba[j];

            // Sub-nodes go into nodeWk rather than payTitleNode, so they nest under the flags
            // node.
            o_wk = o; d_len_wk = d_len;
            nodeWkSub = new SsTraceItemNode(TRACE_ITEM_TYPE_FCP_CMND_TMF_ABT_TASK_SET, o_wk, d_len_wk);
            s = "Abort Task Set = ";
            nodeWkSub.Text = s + ((tmfFlags & 0x02) > 0 ? "ON" : "OFF");
            nodeWk.Nodes.Add(nodeWkSub);

            o_wk = o; d_len_wk = d_len;
            nodeWkSub = new SsTraceItemNode(TRACE_ITEM_TYPE_FCP_CMND_TMF_CLR_TASK_SET, o_wk, d_len_wk);
            s = "Clear Task Set = ";
            nodeWkSub.Text = s + ((tmfFlags & 0x04) > 0 ? "ON" : "OFF");
            nodeWk.Nodes.Add(nodeWkSub);

            o_wk = o; d_len_wk = d_len;
            nodeWkSub = new SsTraceItemNode(TRACE_ITEM_TYPE_FCP_CMND_TMF_LUN_RESET, o_wk, d_len_wk);
            s = "LUN Reset = ";
            nodeWkSub.Text = s + ((tmfFlags & 0x10) > 0 ? "ON" : "OFF");
            nodeWk.Nodes.Add(nodeWkSub);

            o_wk = o; d_len_wk = d_len;
            nodeWkSub = new SsTraceItemNode(TRACE_ITEM_TYPE_FCP_CMND_TMF_CLR_ACA, o_wk, d_len_wk);
            s = "Clear ACA = ";
            nodeWkSub.Text = s + ((tmfFlags & 0x40) > 0 ? "ON" : "OFF");
            nodeWk.Nodes.Add(nodeWkSub);

            //- Additional FCP_CDP Length (ADDALEN)
            o = item_o + 11;
            j = 11;
            d_len = 1;
            // Byte 11 feeds this node and the next two. The length is the upper six bits left
            // unshifted, so a byte of 0x05 shows 0x04 here, with RDDATA OFF and WRDATA ON below.
            nodeWk = new SsTraceItemNode(TRACE_ITEM_TYPE_FCP_CMND_ADD_CDB_LEN, o, d_len);
            s = "Additional FCP_CDP Length = 0x";
            nodeWk.Text = s + (ba[j] & 0xFC).ToString("X2");
            payTitleNode.Nodes.Add(nodeWk);

            //- RD DATA
            o = item_o + 11;
            j = 11;
            d_len = 1;
            nodeWk = new SsTraceItemNode(TRACE_ITEM_TYPE_FCP_CMND_RD_DATA, o, d_len);
            s = "RDDATA = ";
            nodeWk.Text = s + ((ba[j] & 0x02) > 0 ? "ON" : "OFF");
            payTitleNode.Nodes.Add(nodeWk);

            //- WR DATA
            o = item_o + 11;
            j = 11;
            d_len = 1;
            nodeWk = new SsTraceItemNode(TRACE_ITEM_TYPE_FCP_CMND_WR_DATA, o, d_len);
            s = "WRDATA = ";
            nodeWk.Text = s + ((ba[j] & 0x01) > 0 ? "ON" : "OFF");
            payTitleNode.Nodes.Add(nodeWk);

            //
            //- CDB (title)
            SsTraceItemNode nodeWkCdb;
            // The CDB fills payload bytes 12..27. Its first byte, the SCSI operation code, names
            // the title here and then picks which sub-fields the second switch decodes.
            o = item_o + 12;
            j = 12;
            d_len = 16;
            nodeWkCdb = new SsTraceItemNode(TRACE_ITEM_TYPE_FCP_CMND_CDB_TITLE, o, d_len);
            s = "FCP_CDB (";
            // READ_10 and WRITE_10 get a named title only, because the second switch has no cases
            // for them; any other code shows Unrecognized and also adds no sub-nodes.
            switch (ba[j])
            {
                case 0x12:
                    s = s + ("Inquiry)");
                    break;
                case 0xA0:
                    s = s + ("Report LUNs)");
                    break;
                case 0x25:
                    s = s + ("Read Capacity)");
                    break;
                case 0x28:
                    s = s + ("READ_10)");
                    break;
                case 0x2A:
                    s = s + ("WRITE_10)");
                    break;
                default:
                    s = s + ("Unrecognized)");
                    break;
            }
            nodeWkCdb.Text = s;
            payTitleNode.Nodes.Add(nodeWkCdb);

            // Each o_cdb is measured from the CDB start o, so in every case o_cdb = o + (j - 12).
            int o_cdb = 0;
            int d_len_cdb = 0;
            SsTraceItemNode nodeWkCdbSub = null;
            switch (ba[j])
            {
                case 0x12:
                    //
                    o_cdb = o + 0;
                    j = 12;
                    d_len_cdb = 1;
                    nodeWkCdbSub = new SsTraceItemNode(TRACE_ITEM_TYPE_FCP_CMND_CDB_INQ_CMD, o_cdb, d_len_cdb);
                    s = "SCSI OP Code = 0x";
                    nodeWkCdbSub.Text = s + ba[j].ToString("X2") + " Inquiry";
                    nodeWkCdb.Nodes.Add(nodeWkCdbSub);

                    o_cdb = o + 1;
                    j = 13;
                    d_len_cdb = 1;
                    bool bln_evpd;
                    nodeWkCdbSub = new SsTraceItemNode(TRACE_ITEM_TYPE_FCP_CMND_CDB_INQ_EVPD, o_cdb, d_len_cdb);
                    s = "EVPD = ";
                    // Only bit 0 of CDB byte 1 counts. Page names are added only when it is set;
                    // with EVPD off, the page code is shown as a bare hex value.
                    bln_evpd = ((ba[j] & 0x01 & 1L) > 0L);
                    nodeWkCdbSub.Text = s + (bln_evpd ? "ON" : "OFF");
                    nodeWkCdb.Nodes.Add(nodeWkCdbSub);

                    o_cdb = o + 2;
                    j = 14;
                    d_len_cdb = 1;
                    nodeWkCdbSub = new SsTraceItemNode(TRACE_ITEM_TYPE_FCP_CMND_CDB_INQ_PAGE, o_cdb, d_len_cdb);
                    s = "Page Code = 0x" + ba[j].ToString("X2");
                    if (bln_evpd)
                    {
                        switch (ba[j])
                        {
                            case (0x00):
                                s = s + (" Supported VPD Pages");
                                break;
                            case (0x80):
                                s = s + (" Unit Serial Number");
                                break;
                            case (0x83):
                                s = s + (" Device Identification");
                                break;
                            default:
                                s = s + (" Unrecognized");
                                break;
                       }
                    }
                    nodeWkCdbSub.Text = s;
                    nodeWkCdb.Nodes.Add(nodeWkCdbSub);

                    o_cdb = o + 3;
                    j = 15;
                    d_len_cdb = 2;
                    nodeWkCdbSub = new SsTraceItemNode(TRACE_ITEM_TYPE_FCP_CMND_CDB_INQ_LEN, o_cdb, d_len_cdb);
                    // CDB bytes 3 and 4 are printed in buffer order; for example, 00 24 gives
                    // 0x0024.
                    s = "Allocation Length = 0x"+ ba[j].ToString("X2") + ba[j+1].ToString("X2");
                    nodeWkCdbSub.Text = s;
                    nodeWkCdb.Nodes.Add(nodeWkCdbSub);

                    o_cdb = o + 5;
                    j = 17;
                    d_len_cdb = 1;
                    nodeWkCdbSub = new SsTraceItemNode(TRACE_ITEM_TYPE_FCP_CMND_CDB_INQ_CTRL, o_cdb, d_len_cdb);
                    s = "Control = 0x" + ba[j].ToString("X2");
                    nodeWkCdbSub.Text = s;
                    nodeWkCdb.Nodes.Add(nodeWkCdbSub);
                    break;
                //
                case 0xA0:
                    o_cdb = o + 0;
                    j = 12;
                    d_len_cdb = 1;
                    nodeWkCdbSub = new SsTraceItemNode(TRACE_ITEM_TYPE_FCP_CMND_CDB_RLC_CMD, o_cdb, d_len_cdb);
                    s = "SCSI OP Code = 0x";
                    nodeWkCdbSub.Text = s + ba[j].ToString("X2") + " Report LUNs";
                    nodeWkCdb.Nodes.Add(nodeWkCdbSub);

                    o_cdb = o + 2;
                    j = 14;
                    d_len_cdb = 1;
                    nodeWkCdbSub = new SsTraceItemNode(TRACE_ITEM_TYPE_FCP_CMND_CDB_RLC_SELRPT, o_cdb, d_len_cdb);
                    s = "Select Report = 0x" + ba[j].ToString("X2");
                    nodeWkCdbSub.Text = s;
                    nodeWkCdb.Nodes.Add(nodeWkCdbSub);

                    // Report LUNs decodes CDB byte 2 (select report), bytes 6..9 (allocation
                    // length) and byte 11 (control); the bytes in between get no node.
                    o_cdb = o + 6;
                    j = 18;
                    d_len_cdb = 4;
                    nodeWkCdbSub = new SsTraceItemNode(TRACE_ITEM_TYPE_FCP_CMND_CDB_RLC_LEN, o_cdb, d_len_cdb);
                    s = "Allocation Length = 0x" + ba[j].ToString("X2") + ba[j + 1].ToString("X2") + ba[j + 2].ToString("X2") + ba[j + 3].ToString("X2");
                    nodeWkCdbSub.Text = s;
                    nodeWkCdb.Nodes.Add(nodeWkCdbSub);

                    o_cdb = o + 11;
                    j = 23;
                    d_len_cdb = 1;
                    nodeWkCdbSub = new SsTraceItemNode(TRACE_ITEM_TYPE_FCP_CMND_CDB_RLC_CTRL, o_cdb, d_len_cdb);
                    s = "Control = 0x" + ba[j].ToString("X2");
                    nodeWkCdbSub.Text = s;
                    nodeWkCdb.Nodes.Add(nodeWkCdbSub);
                    break;
                //
                case 0x25:
                    o_cdb = o + 0;
                    j = 12;
                    d_len_cdb = 1;
                    nodeWkCdbSub = new SsTraceItemNode(TRACE_ITEM_TYPE_FCP_CMND_CDB_RDCAP_CMD, o_cdb, d_len_cdb);
                    s = "SCSI OP Code = 0x";
                    nodeWkCdbSub.Text = s + ba[j].ToString("X2") + " Read Capacity (10)";
                    nodeWkCdb.Nodes.Add(nodeWkCdbSub);

                    // Read Capacity decodes CDB bytes 2..5 as the block address and byte 9 as
                    // control.
                    o_cdb = o + 2;
                    j = 14;
                    d_len_cdb = 4;
                    nodeWkCdbSub = new SsTraceItemNode(TRACE_ITEM_TYPE_FCP_CMND_CDB_RDCAP_LBA, o_cdb, d_len_cdb);
                    s = "Logical Block Address = 0x" + ba[j].ToString("X2") + ba[j + 1].ToString("X2") + ba[j + 2].ToString("X2") + ba[j + 3].ToString("X2");
                    nodeWkCdbSub.Text = s;
                    nodeWkCdb.Nodes.Add(nodeWkCdbSub);

                    o_cdb = o + 9;
                    j = 21;
                    d_len_cdb = 1;
                    nodeWkCdbSub = new SsTraceItemNode(TRACE_ITEM_TYPE_FCP_CMND_CDB_RDCAP_CTRL, o_cdb, d_len_cdb);
                    s = "Control = 0x" + ba[j].ToString("X2");
                    nodeWkCdbSub.Text = s;
                    nodeWkCdb.Nodes.Add(nodeWkCdbSub);
                    break;
            }

            //- 
            //- FCP_DL
            o = item_o + 28;
            // FCP_DL follows the 16-byte CDB at payload bytes 28..31; for example, bytes 00 00 10
            // 00 show as 0x00001000.
            j = 28;
            d_len = 4;
            nodeWk = new SsTraceItemNode(TRACE_ITEM_TYPE_FCP_CMND_DL, o, d_len);
            s = "FCP_DL = 0x";
            nodeWk.Text = s + ba[j].ToString("X2") + ba[j + 1].ToString("X2") + ba[j + 2].ToString("X2") + ba[j + 3].ToString("X2");
            payTitleNode.Nodes.Add(nodeWk);
        }

        //--------------------------
        //- load XFER_RDY nodes
        // 2019/10/30
        // Ref)ssTraceView_common_parseFCP_FCP_XFER_RDY
        private void traceCommon_loadFcpXferRdyItemNodes(SsTraceItemNode payTitleNode, SsTraceEntry traceEntry)
        {
            int o;
            int d_len;
            SsTraceItemNode nodeWk = null;

            // The same offset scheme as the FCP_CMND loader holds here: o = item_o + j for both
            // fields.
            int item_o = payTitleNode.m_itemOffset;
            int item_len = payTitleNode.m_itemByteLen;

            byte[] traceBuff = traceEntry.m_traceBuff;
            byte taskCode = (byte)traceEntry.m_taskCode;
            byte flags = (byte)traceEntry.m_fc4DataFlags;

            //- check data length
            if (item_len!= 12)
            {
                // Only a payload of exactly 12 bytes is decoded; any other length, shorter or
                // longer, returns with no nodes added.
                return;
            }

            //- copy payload header to local byte array
            byte[] ba = new byte[item_len];
            Array.Copy(traceBuff, item_o, ba, 0, item_len);
            
            int j = 0;
            string s = "";

            //- FCP_DATA_RO: XFER_RDY0
            o = item_o + 0;
            // Bytes 0..3 are shown as the relative offset and bytes 4..7 as the burst length, each
            // as eight hex digits; bytes 8..11 are copied but get no node.
            j = 0;
            d_len = 4;
            nodeWk = new SsTraceItemNode(TRACE_ITEM_TYPE_FCP_XFER_RDY_DATA_RO, o, d_len);
            s = "FCP_DATA_RO = 0x";
            nodeWk.Text = s + ba[j].ToString("X2") + ba[j + 1].ToString("X2") + ba[j + 2].ToString("X2") + ba[j + 3].ToString("X2");
            payTitleNode.Nodes.Add(nodeWk);

            //- FCP_BURST_LEN: XFER_RDY4
            o = item_o + 4;
            j = 4;
            d_len = 4;
            nodeWk = new SsTraceItemNode(TRACE_ITEM_TYPE_FCP_XFER_RDY_BURST_LEN, o, d_len);
            s = "FCP_BURST_LEN = 0x";
            nodeWk.Text = s + ba[j].ToString("X2") + ba[j + 1].ToString("X2") + ba[j + 2].ToString("X2") + ba[j + 3].ToString("X2");
            payTitleNode.Nodes.Add(nodeWk);

        }
    }
}
