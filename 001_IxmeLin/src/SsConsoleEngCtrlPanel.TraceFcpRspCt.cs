/*
 * Decodes the payloads of captured Fibre Channel FCP response frames and common-transport (CT)
 * name-server frames into child nodes of a trace tree. Each node carries an item type, its
 * absolute byte offset in the trace buffer and the number of bytes it covers. Each loader reads
 * the payload's start and size from the title node it is given, copies that slice into a local
 * buffer, and reads fields at fixed positions within it. The CT loaders first call the shared
 * header loader, which adds the 16-byte header fields, and then append their own body fields. A
 * loader returns without adding nodes when the payload size is not one it accepts.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Windows.Forms;
using System.Net.Sockets;

using SimSANs_v4_Common;

namespace IxmeLin
{
    public partial class SsConsoleEngCtrlPanel : System.Windows.Forms.Form
    {
        /// <summary>
        /// Adds the FCP response fields under the title node: status qualifier (bytes 8-9), flags
        /// (byte 10, with one child per bit), SCSI status (byte 11), residual count (12-15), sense
        /// length (16-19) and response length (20-23). It then adds optional response-info and
        /// sense-info nodes, depending on two flag bits.
        /// </summary>
        private void traceCommon_loadFcpRspItemNodes( SsTraceItemNode payTitleNode, SsTraceEntry traceEntry )
        {
            int                 offset = 0;
            int                 byteLen = 0;
            SsTraceItemNode     workNode = null;

            // The title node must already hold the payload's start and length inside traceBuff.
            // Array.Copy throws an ArgumentException if that range runs past the end of the trace
            // buffer.
            int                 fromOffset = payTitleNode.m_itemOffset;
            int                 length = payTitleNode.m_itemByteLen;
            byte[]              traceBuff = traceEntry.m_traceBuff;
            UInt32              taskCode = traceEntry.m_taskCode;
            UInt32              dataFlags = traceEntry.m_fc4DataFlags;

            // The fixed fields end at byte 23, so a payload under 24 bytes gets no child nodes.
            // Longer payloads are accepted because optional sections may follow.
            if( length < 24 )
            {
                return;
            }
            // Two coordinate systems are used below. The node offset is fromOffset plus the field
            // position, giving an absolute position in traceBuff, while work_i indexes this
            // zero-based copy of the payload.
            byte[]      infoBuff = new byte[length];

            Array.Copy( traceBuff, fromOffset, infoBuff, 0, length );

            int     work_i = 0;
            string  description = "";

            // Bytes 0-7 of the payload get no node. With fromOffset 100, this node is placed at
            // 108 and reads infoBuff[8] and infoBuff[9].
            offset = fromOffset + 8;
            work_i = 8;
            byteLen = 2;
            workNode = new SsTraceItemNode( TRACE_ITEM_TYPE_FCP_RSP_STS_QUAL, offset, byteLen );
            description = "Status Qualifier = 0x";
            // The bytes are printed in buffer order as one hex number, so bytes 0x12 and 0x34
            // display as "Status Qualifier = 0x1234".
            workNode.Text = description + infoBuff[work_i].ToString("X2") + infoBuff[work_i+1].ToString("X2");
            payTitleNode.Nodes.Add( workNode );

            offset = fromOffset + 10;
            work_i = 10;
            byteLen = 1;
            // This node becomes the parent of eight bit nodes. Each child reuses the same offset
            // and the same one-byte length, because each one describes a single bit of this byte.
            workNode = new SsTraceItemNode( TRACE_ITEM_TYPE_FCP_RSP_FLAGS_TITLE, offset, byteLen );
            description = "Flags = 0x";
            workNode.Text = description + infoBuff[work_i].ToString("X2");
            payTitleNode.Nodes.Add( workNode );
            {
                int                 subOffset;
                int                 subByteLen;
                SsTraceItemNode     subWorkNode;
                bool                bRspValid;
                bool                bSensoryValid;

                // Bits are tested from 0x80 down to 0x01, and a bit reads ON when its masked value
                // is nonzero. For a flag byte of 0x03, only SNS_LEN_VALID and RSP_LEN_VALID show
                // ON.
                subOffset = offset;
                subByteLen = byteLen;
                subWorkNode = new SsTraceItemNode( TRACE_ITEM_TYPE_FCP_RSP_FLAGS_BIDI_RSP, subOffset, subByteLen );
                description = "BIDI_RSP = ";
                subWorkNode.Text = description + ((infoBuff[work_i] & 0x80) > 0 ? "ON" : "OFF");
                workNode.Nodes.Add( subWorkNode );

                subOffset = offset;
                subByteLen = byteLen;
                subWorkNode = new SsTraceItemNode( TRACE_ITEM_TYPE_FCP_RSP_FLAGS_BIDI_RD_UNDER, subOffset, subByteLen );
                description = "BIDI_RD_RESID_UNDER = ";
                subWorkNode.Text = description + ((infoBuff[work_i] & 0x40) > 0 ? "ON" : "OFF");
                workNode.Nodes.Add( subWorkNode );

                subOffset = offset;
                subByteLen = byteLen;
                subWorkNode = new SsTraceItemNode( TRACE_ITEM_TYPE_FCP_RSP_FLAGS_BIDI_RD_OVER, subOffset, subByteLen );
                description = "BIDI_RD_RESID_OVER = ";
                subWorkNode.Text = description + ((infoBuff[work_i] & 0x20) > 0 ? "ON" : "OFF");
                workNode.Nodes.Add( subWorkNode );

                subOffset = offset;
                subByteLen = byteLen;
                subWorkNode = new SsTraceItemNode( TRACE_ITEM_TYPE_FCP_RSP_FLAGS_CONF, subOffset, subByteLen );
                description = "CONF_REQ = ";
                subWorkNode.Text = description + ((infoBuff[work_i] & 0x10) > 0 ? "ON" : "OFF");
                workNode.Nodes.Add( subWorkNode );

                subOffset = offset;
                subByteLen = byteLen;
                subWorkNode = new SsTraceItemNode( TRACE_ITEM_TYPE_FCP_RSP_FLAGS_UNDER, subOffset, subByteLen );
                description = "RESID_UNDER = ";
                subWorkNode.Text = description + ((infoBuff[work_i] & 0x08) > 0 ? "ON" : "OFF");
                workNode.Nodes.Add( subWorkNode );

                subOffset = offset;
                subByteLen = byteLen;
                subWorkNode = new SsTraceItemNode( TRACE_ITEM_TYPE_FCP_RSP_FLAGS_OVER, subOffset, subByteLen );
                description = "RESID_OVER = ";
                subWorkNode.Text = description + ((infoBuff[work_i] & 0x04) > 0 ? "ON" : "OFF");
                workNode.Nodes.Add( subWorkNode );

                subOffset = offset;
                subByteLen = byteLen;
                subWorkNode = new SsTraceItemNode( TRACE_ITEM_TYPE_FCP_RSP_FLAGS_SNS_VALID, subOffset, subByteLen );
                description = "SNS_LEN_VALID = ";
                subWorkNode.Text = description + ((infoBuff[work_i] & 0x02) > 0 ? "ON" : "OFF");
                // Records bit 0x02 so that the later step knows whether to add the sense-info
                // node.
                bSensoryValid = ((infoBuff[work_i] & 0x02) > 0 ? true : false);
                workNode.Nodes.Add( subWorkNode );

                subOffset = offset;
                subByteLen = byteLen;
                subWorkNode = new SsTraceItemNode( TRACE_ITEM_TYPE_FCP_RSP_FLAGS_RSP_VALID, subOffset, subByteLen );
                description = "RSP_LEN_VALID = ";
                subWorkNode.Text = description + ((infoBuff[work_i] & 0x01) > 0 ? "ON" : "OFF");
                // Records bit 0x01, which decides whether the response-info node is added and
                // whether the sense-info node moves back by 8 bytes.
                bRspValid = ((infoBuff[work_i] & 0x01) > 0 ? true : false);
                workNode.Nodes.Add( subWorkNode );

                // workNode is pointed at a new node here, so the rest of the fields attach to the
                // title node as siblings of Flags, not as its children. The enclosing braces only
                // limit the scope of the sub-node variables.
                offset = fromOffset + 11;
                work_i = 11;
                byteLen = 1;
                workNode = new SsTraceItemNode( TRACE_ITEM_TYPE_FCP_RSP_SCSI_STS_CODE, offset, byteLen );
                description = "SCSI Status Code = 0x" + infoBuff[work_i].ToString("X2") + " ";
                // Listed codes get a name and any other value gets "Unknown". For example, a byte
                // of 0x08 yields "SCSI Status Code = 0x08 Busy".
                switch( infoBuff[work_i] )
                {
                    case 0x00:  description += "Good"; break;
                    case 0x02:  description += "Check Condition"; break;
                    case 0x04:  description += "Condition Met"; break;
                    case 0x08:  description += "Busy"; break;
                    case 0x18:  description += "Reservation Conflict"; break;
                    case 0x28:  description += "Task Set Full"; break;
                    case 0x30:  description += "ACA Active"; break;
                    case 0x40:  description += "Task Aborted"; break;
                    default:  description += "Unknown"; break;
                }
                workNode.Text = description;
                payTitleNode.Nodes.Add( workNode );

                offset = fromOffset + 12;
                work_i = 12;
                byteLen = 4;
                workNode = new SsTraceItemNode( TRACE_ITEM_TYPE_FCP_RSP_RESID, offset, byteLen );
                // The four bytes are only shown as text and never turned into a number, so none of
                // these length fields changes the size or position of the nodes added later.
                description = "FCP_RESID = 0x" + infoBuff[work_i].ToString("X2") + infoBuff[work_i+1].ToString("X2") + infoBuff[work_i+2].ToString("X2") + infoBuff[work_i+3].ToString("X2");
                workNode.Text = description;
                payTitleNode.Nodes.Add( workNode );

                offset = fromOffset + 16;
                work_i = 16;
                byteLen = 4;
                workNode = new SsTraceItemNode( TRACE_ITEM_TYPE_FCP_RSP_SNS_LEN, offset, byteLen );
                description = "FCP_SNS_LEN = 0x" + infoBuff[work_i].ToString("X2") + infoBuff[work_i+1].ToString("X2") + infoBuff[work_i+2].ToString("X2") + infoBuff[work_i+3].ToString("X2");
                workNode.Text = description;
                payTitleNode.Nodes.Add( workNode );

                offset = fromOffset + 20;
                work_i = 20;
                byteLen = 4;
                workNode = new SsTraceItemNode( TRACE_ITEM_TYPE_FCP_RSP_RSP_LEN, offset, byteLen );
                // This value is displayed only. The response-info node below always covers 8
                // bytes, whatever this field holds.
                description = "FCP_RSP_LEN = 0x" + infoBuff[work_i].ToString("X2") + infoBuff[work_i+1].ToString("X2") + infoBuff[work_i+2].ToString("X2") + infoBuff[work_i+3].ToString("X2");
                workNode.Text = description;
                payTitleNode.Nodes.Add( workNode );

                int     nextOffset;
                int     work_nextOffset;

                // These two variables track where the next optional section starts: nextOffset is
                // absolute in the trace buffer and work_nextOffset is relative to the payload.
                // They advance only when the response-info section is present.
                nextOffset = fromOffset + 24;
                work_nextOffset = 24;

                // With fromOffset 100 and both flag bits set, response info sits at 124 for 8
                // bytes and sense info at 132. With only SNS_LEN_VALID set, sense info starts at
                // 124.
                if( bRspValid == true )
                {
                    offset = fromOffset + 24;
                    work_i = 24;
                    // The 8-byte size here and the 32-byte sense size below are fixed. They are
                    // not compared with the payload length, and no bytes are read for these nodes.
                    byteLen = 8;
                    nextOffset += 8;
                    work_nextOffset += 8;

                    workNode = new SsTraceItemNode( TRACE_ITEM_TYPE_FCP_RSP_INFO_RSP, offset, byteLen );
                    description = "FCP_RSP_INFO";
                    workNode.Text = description;
                    payTitleNode.Nodes.Add( workNode );
                }

                // Adds only a labelled 32-byte range starting at nextOffset. The sense bytes
                // themselves are not decoded into child nodes.
                if( bSensoryValid == true )
                {
                    offset = nextOffset;
                    work_i = work_nextOffset;
                    byteLen = 32;

                    workNode = new SsTraceItemNode( TRACE_ITEM_TYPE_FCP_RSP_INFO_SNS, offset, byteLen );
                    description = "FCP_SNS_INFO";
                    workNode.Text = description;
                    payTitleNode.Nodes.Add( workNode );
                }
            }
        }

        /// <summary>
        /// Adds the 16-byte CT header fields to the title node. payloadOffset is the payload's
        /// absolute start, used for node offsets, and buff must hold the payload from index 0 with
        /// at least 16 bytes. cmndStr is appended after the command code. A non-empty accRjtCmndStr
        /// is also added in parentheses, which the accept and reject loaders use to name the
        /// request they answer.
        /// </summary>
        private void traceCommon_loadCtHdrItemNodes( SsTraceItemNode payTitleNode, int payloadOffset, byte[] buff, string cmndStr, string accRjtCmndStr )
        {
            int                 offset = 0;
            int                 byteLen = 0;
            SsTraceItemNode     workNode = null;

            string  description = "";
            int     work_i = 0;

            // Byte 0 is the revision and bytes 1-3 are shown as one three-byte hex value.
            offset = payloadOffset;
            work_i = 0;
            byteLen = 1;
            workNode = new SsTraceItemNode( 3000, offset, byteLen );
            description = "Revision = 0x";
            workNode.Text = description + buff[work_i].ToString("X2");
            payTitleNode.Nodes.Add( workNode );

            offset = payloadOffset + 1;
            work_i = 1;
            byteLen = 3;
            workNode = new SsTraceItemNode( 3001, offset, byteLen );
            description = "IN_ID = 0x";
            workNode.Text = description + buff[work_i].ToString("X2") + buff[work_i+1].ToString("X2") + buff[work_i+2].ToString("X2");
            payTitleNode.Nodes.Add( workNode );

            offset = payloadOffset + 4;
            work_i = 4;
            byteLen = 1;
            workNode = new SsTraceItemNode( 3002, offset, byteLen );
            description = "GS_Type = 0x" + buff[work_i].ToString("X2") + " ";
            // Only the three listed type bytes are named. Any other value is shown in hex with
            // "Unrecognized GS_Type".
            switch( buff[work_i] )
            {
                case 0xF4:  description += "Event Service"; break;
                case 0xFA:  description += "Management Service"; break;
                case 0xFC:  description += "Directory Service"; break;
                default:  description += "Unrecognized GS_Type"; break;
            }
            workNode.Text = description;
            payTitleNode.Nodes.Add( workNode );

            offset = payloadOffset + 5;
            work_i = 5;
            byteLen = 1;
            workNode = new SsTraceItemNode( 3003, offset, byteLen );
            description = "GS_Subtype = 0x" + buff[work_i].ToString("X2") + " ";
            // Only subtype 0x02 is given a name. Every other value is shown as unrecognized.
            switch( buff[work_i] )
            {
                case 0x02:  description += "Name Server"; break;
                default:  description += "Unrecognized Subtype"; break;
            }
            workNode.Text = description;
            payTitleNode.Nodes.Add( workNode );

            offset = payloadOffset + 6;
            work_i = 6;
            byteLen = 1;
            workNode = new SsTraceItemNode( 3004, offset, byteLen );
            description = "Options = 0x" + buff[work_i].ToString("X2");
            workNode.Text = description;
            payTitleNode.Nodes.Add( workNode );

            // Byte 7 gets no node. With bytes 0x12 0x34, cmndStr "CT_ACC" and accRjtCmndStr
            // "RFT_ID", the text is "Command/Response Code = 0x1234 CT_ACC (RFT_ID)".
            offset = payloadOffset + 8;
            work_i = 8;
            byteLen = 2;
            workNode = new SsTraceItemNode( 3005, offset, byteLen );
            description = "Command/Response Code = 0x" + buff[work_i].ToString("X2") + buff[work_i+1].ToString("X2") + " " + cmndStr;
            // The request loaders pass an empty string, so their command line has no parenthesised
            // part.
            if( accRjtCmndStr != "" )
            {
                description = description + " (" + accRjtCmndStr + ")";
            }
            workNode.Text = description;
            payTitleNode.Nodes.Add( workNode );

            // The remaining header fields are bytes 10-11, 12, 13, 14 and 15. The header therefore
            // ends at byte 15, which is why every body field below starts at byte 16 or later.
            offset = payloadOffset + 10;
            work_i = 10;
            byteLen = 2;
            workNode = new SsTraceItemNode( 3006, offset, byteLen );
            description = "Max/Resid Size = 0x" + buff[work_i].ToString("X2") + buff[work_i+1].ToString("X2");
            workNode.Text = description;
            payTitleNode.Nodes.Add( workNode );

            offset = payloadOffset + 12;
            work_i = 12;
            byteLen = 1;
            workNode = new SsTraceItemNode( 3007, offset, byteLen );
            description = "Fragment ID = 0x" + buff[work_i].ToString("X2");
            workNode.Text = description;
            payTitleNode.Nodes.Add( workNode );

            offset = payloadOffset + 13;
            work_i = 13;
            byteLen = 1;
            workNode = new SsTraceItemNode( 3008, offset, byteLen );
            description = "Reason Code = 0x" + buff[work_i].ToString("X2");
            workNode.Text = description;
            payTitleNode.Nodes.Add( workNode );

            offset = payloadOffset + 14;
            work_i = 14;
            byteLen = 1;
            workNode = new SsTraceItemNode( TRACE_ITEM_TYPE_FC_GS_HDR_EXPL, offset, byteLen );
            description = "Reason Code Explantion = 0x" + buff[work_i].ToString("X2");
            workNode.Text = description;
            payTitleNode.Nodes.Add( workNode );

            offset = payloadOffset + 15;
            work_i = 15;
            byteLen = 1;
            workNode = new SsTraceItemNode( TRACE_ITEM_TYPE_FC_GS_HDR_VEN_SPEC, offset, byteLen );
            description = "Vendor Specific = 0x" + buff[work_i].ToString("X2");
            workNode.Text = description;
            payTitleNode.Nodes.Add( workNode );
        }

        /// <summary>
        /// Handles an RFT_ID request: the CT header, then a three-byte port ID at bytes 17-19 and a
        /// 32-byte FC-4 type block at bytes 20-51. Byte 16 gets no node.
        /// </summary>
        private void traceCommon_loadCtRftIdItemNodes( SsTraceItemNode payTitleNode, SsTraceEntry traceEntry )
        {
            int                 offset = 0;
            int                 byteLen = 0;
            SsTraceItemNode     workNode = null;

            int         fromOffset = payTitleNode.m_itemOffset;
            int         length = payTitleNode.m_itemByteLen;
            byte[]      traceBuff = traceEntry.m_traceBuff;
            UInt32      taskCode = traceEntry.m_taskCode;
            UInt32      dataFlags = traceEntry.m_fc4DataFlags;

            // Despite the variable's name, the test is for inequality, so only a payload of
            // exactly 52 bytes is decoded.
            UInt32      expectedMinLen = 52;
            if( length != expectedMinLen )
            {
                return;
            }
            byte[]  infoBuff = new byte[length];

            Array.Copy( traceBuff, fromOffset, infoBuff, 0, length );

            int     work_i = 0;
            string  description = "";

            traceCommon_loadCtHdrItemNodes( payTitleNode, fromOffset, infoBuff, "RFT_ID", "" );

            offset = fromOffset + 17;
            work_i = 17;
            byteLen = 3;
            workNode = new SsTraceItemNode( TRACE_ITEM_TYPE_FC_GS_RFTID_PORTID, offset, byteLen );
            description = "Port ID = ";
            // The port ID is shown as three hex bytes joined by dashes, so bytes 0x01 0x02 0x03
            // display as "01-02-03".
            workNode.Text = description + infoBuff[work_i].ToString("X2") + "-" + infoBuff[work_i+1].ToString("X2") + "-" + infoBuff[work_i+2].ToString("X2");
            payTitleNode.Nodes.Add( workNode );

            offset = fromOffset + 20;
            work_i = 20;
            byteLen = 32;
            workNode = new SsTraceItemNode( TRACE_ITEM_TYPE_FC_GS_RFTID_FC4TYPE, offset, byteLen );
            // The node covers all 32 bytes, but only payload byte 22 (work_i + 2) is examined. A
            // value of 1 gives "FCP" and anything else gives "Unknown", whatever the other 31
            // bytes hold.
            description = "FC-4 TYPE(s) = " + ( (infoBuff[work_i+2] == 1) ? "FCP" : "Unknown" );
            workNode.Text = description;
            payTitleNode.Nodes.Add( workNode );

            return;
        }

        /// <summary>
        /// Handles an RFF_ID request of exactly 24 bytes: the CT header, a port ID at bytes 17-19,
        /// feature bits at byte 22 and a type code at byte 23. Bytes 16, 20 and 21 get no node.
        /// </summary>
        private void traceCommon_loadCtRffIdItemNodes( SsTraceItemNode payTitleNode, SsTraceEntry traceEntry )
        {
            int                 offset = 0;
            int                 byteLen = 0;
            SsTraceItemNode     workNode = null;

            int         fromOffset = payTitleNode.m_itemOffset;
            int         length = payTitleNode.m_itemByteLen;
            byte[]      traceBuff = traceEntry.m_traceBuff;
            UInt32      taskCode = traceEntry.m_taskCode;
            UInt32      dataFlags = traceEntry.m_fc4DataFlags;

            UInt32      expectedMinLen = 24;
            if( length != expectedMinLen )
            {
                return;
            }
            byte[]  infoBuff = new byte[length];

            Array.Copy( traceBuff, fromOffset, infoBuff, 0, length );

            int     work_i = 0;
            string  description = "";

            traceCommon_loadCtHdrItemNodes( payTitleNode, fromOffset, infoBuff, "RFF_ID", "" );
            offset = fromOffset + 17;
            work_i = 17;
            byteLen = 3;
            workNode = new SsTraceItemNode( TRACE_ITEM_TYPE_FC_GS_RFFID_PORTID, offset, byteLen );
            description = "Port ID = ";
            workNode.Text = description + infoBuff[work_i].ToString("X2") + "-" + infoBuff[work_i+1].ToString("X2") + "-" + infoBuff[work_i+2].ToString("X2");
            payTitleNode.Nodes.Add( workNode );

            offset = fromOffset + 22;
            work_i = 22;
            byteLen = 1;
            workNode = new SsTraceItemNode( TRACE_ITEM_TYPE_FC_GS_RFFID_FFBITS, offset, byteLen );
            description = "FC-4 Feature bits = 0x";
            workNode.Text = description + infoBuff[work_i].ToString("X2");
            payTitleNode.Nodes.Add( workNode );

            offset = fromOffset + 23;
            work_i = 23;
            byteLen = 1;
            workNode = new SsTraceItemNode( TRACE_ITEM_TYPE_FC_GS_RFFID_GSTYPE, offset, byteLen );
            description = "Type Code = 0x";
            workNode.Text = description + infoBuff[work_i].ToString("X2");
            payTitleNode.Nodes.Add( workNode );

            return;
        }

        /// <summary>
        /// Handles an RSPN_ID request of exactly 84 bytes: the CT header, a port ID at bytes 17-19,
        /// a name length at byte 20, and a symbolic name at bytes 21-83. 21 + 63 = 84, so the name
        /// runs to the end of the payload.
        /// </summary>
        private void traceCommon_loadCtRspnIdItemNodes( SsTraceItemNode payTitleNode, SsTraceEntry traceEntry )
        {
            int                 offset = 0;
            int                 byteLen = 0;
            SsTraceItemNode     workNode = null;

            int         fromOffset = payTitleNode.m_itemOffset;
            int         length = payTitleNode.m_itemByteLen;
            byte[]      traceBuff = traceEntry.m_traceBuff;
            UInt32      taskCode = traceEntry.m_taskCode;
            UInt32      dataFlags = traceEntry.m_fc4DataFlags;

            UInt32      expectedMinLen = 84;
            if( length != expectedMinLen )
            {
                return;
            }
            byte[]  infoBuff = new byte[length];

            Array.Copy( traceBuff, fromOffset, infoBuff, 0, length );

            int     work_i = 0;
            string  description = "";

            traceCommon_loadCtHdrItemNodes( payTitleNode, fromOffset, infoBuff, "RSPN_ID", "" );
            offset = fromOffset + 17;
            work_i = 17;
            byteLen = 3;
            workNode = new SsTraceItemNode( TRACE_ITEM_TYPE_FC_GS_RSPNID_PORTID, offset, byteLen );
            description = "Port ID = ";
            workNode.Text = description + infoBuff[work_i].ToString("X2") + "-" + infoBuff[work_i+1].ToString("X2") + "-" + infoBuff[work_i+2].ToString("X2");
            payTitleNode.Nodes.Add( workNode );

            offset = fromOffset + 20;
            work_i = 20;
            byteLen = 1;
            workNode = new SsTraceItemNode( TRACE_ITEM_TYPE_FC_GS_RSPNID_NAMELEN, offset, byteLen );
            description = "Name Length = 0x";
            workNode.Text = description + infoBuff[work_i].ToString("X2");
            payTitleNode.Nodes.Add( workNode );

            offset = fromOffset + 21;
            work_i = 21;
            // The name node is labelled only. Its characters are not rendered, and the length byte
            // above does not shorten the range.
            byteLen = 63;
            workNode = new SsTraceItemNode( TRACE_ITEM_TYPE_FC_GS_RSPNID_SYMNAME, offset, byteLen );
            description = "Symbolic Port Name";
            workNode.Text = description;
            payTitleNode.Nodes.Add( workNode );

            return;
        }

        /// <summary>
        /// Handles a CT accept of exactly 16 bytes, which is the header alone. The entry's FC-4
        /// data flags choose the request name shown in parentheses: 0x021F gives "CT_ACC (RFF_ID)",
        /// and an unlisted value gives "CT_ACC (Unknown)".
        /// </summary>
        private void traceCommon_loadCtAccItemNodes( SsTraceItemNode payTitleNode, SsTraceEntry traceEntry )
        {
            // Here offset is both the copy source and the absolute payload start passed to the
            // header loader, so no separate fromOffset is needed.
            int     offset = payTitleNode.m_itemOffset;
            int     length = payTitleNode.m_itemByteLen;
            byte[]  traceBuff = traceEntry.m_traceBuff;
            UInt32  taskCode = traceEntry.m_taskCode;
            UInt32  dataFlags = traceEntry.m_fc4DataFlags;

            UInt32  expectedMinLen = 16;
            if( length != expectedMinLen )
            {
                return;
            }
            byte[]  infoBuff = new byte[length];

            Array.Copy( traceBuff, offset, infoBuff, 0, length );

            string  description = "";
            switch( dataFlags )
            {
                case 0x0217:  description = "RFT_ID"; break;
                case 0x021F:  description = "RFF_ID"; break;
                case 0x0218:  description = "RSPN_ID"; break;
                default:  description = "Unknown";
                    break;
            }
            traceCommon_loadCtHdrItemNodes( payTitleNode, offset, infoBuff, "CT_ACC", description );
        }

        /// <summary>
        /// Handles a CT reject of exactly 16 bytes, in the same way as the accept loader. Its flag
        /// map also names GFF_ID and GPN_FT, and the header text reads "CT_RJT" followed by the
        /// chosen name in parentheses.
        /// </summary>
        private void traceCommon_loadCtRjtItemNodes( SsTraceItemNode payTitleNode, SsTraceEntry traceEntry )
        {
            int                 offset = payTitleNode.m_itemOffset;
            int                 length = payTitleNode.m_itemByteLen;
            byte[]              traceBuff = traceEntry.m_traceBuff;
            UInt32              taskCode = traceEntry.m_taskCode;
            UInt32              dataFlags = traceEntry.m_fc4DataFlags;

            UInt32  expectedMinLen = 16;
            if( length != expectedMinLen )
            {
                return;
            }
            byte[]  infoBuff = new byte[length];

            Array.Copy( traceBuff, offset, infoBuff, 0, length );

            string  description = "";
            switch( dataFlags )
            {
                case 0x011F:  description = "GFF_ID"; break;
                case 0x0217:  description = "RFT_ID"; break;
                case 0x021F:  description = "RFF_ID"; break;
                case 0x0218:  description = "RSPN_ID"; break;
                case 0x0172:  description = "GPN_FT"; break;
                default:  description = "Unknown";
                    break;
            }

            traceCommon_loadCtHdrItemNodes( payTitleNode, offset,infoBuff, "CT_RJT", description );
        }

        /// <summary>
        /// Handles a GPN_FT request of exactly 20 bytes. After the header come four one-byte fields
        /// at bytes 16-19: flags, domain scope, area scope and FC-4 type.
        /// </summary>
        private void traceCommon_loadCtGpnFtItemNodes( SsTraceItemNode payTitleNode, SsTraceEntry traceEntry )
        {
            int                 offset = 0;
            int                 byteLen = 0;
            SsTraceItemNode     workNode = null;

            int         fromOffset = payTitleNode.m_itemOffset;
            int         length = payTitleNode.m_itemByteLen;
            byte[]      traceBuff = traceEntry.m_traceBuff;
            UInt32      taskCode = traceEntry.m_taskCode;
            UInt32      dataFlags = traceEntry.m_fc4DataFlags;

            UInt32      expectedMinLen = 20;
            if( length != expectedMinLen )
            {
                return;
            }
            byte[]  infoBuff = new byte[length];

            Array.Copy( traceBuff, fromOffset, infoBuff, 0, length );

            int     work_i = 0;
            string  description = "";

            traceCommon_loadCtHdrItemNodes( payTitleNode, fromOffset, infoBuff, "GPN_FT", "" );

            offset = fromOffset + 16;
            work_i = 16;
            byteLen = 1;
            workNode = new SsTraceItemNode( TRACE_ITEM_TYPE_FC_GS_GPNFT_FLAGS, offset, byteLen );
            description = "Flags = 0x";
            workNode.Text = description + infoBuff[work_i].ToString("X2");
            payTitleNode.Nodes.Add( workNode );

            offset = fromOffset + 17;
            work_i = 17;
            byteLen = 1;
            workNode = new SsTraceItemNode( TRACE_ITEM_TYPE_FC_GS_GPNFT_DOM, offset, byteLen );
            description = "Domain_ID Scope = 0x";
            workNode.Text = description + infoBuff[work_i].ToString("X2");
            payTitleNode.Nodes.Add( workNode );

            offset = fromOffset + 18;
            work_i = 18;
            byteLen = 1;
            workNode = new SsTraceItemNode( TRACE_ITEM_TYPE_FC_GS_GPNFT_AREA, offset, byteLen );
            description = "Area_ID Scope = 0x";
            workNode.Text = description + infoBuff[work_i].ToString("X2");
            payTitleNode.Nodes.Add( workNode );

            offset = fromOffset + 19;
            work_i = 19;
            byteLen = 1;
            workNode = new SsTraceItemNode( TRACE_ITEM_TYPE_FC_GS_GPNFT_FC4TYPE, offset, byteLen );
            description = "FC-4 TYPE = 0x";
            workNode.Text = description + infoBuff[work_i].ToString("X2");
            payTitleNode.Nodes.Add( workNode );

            return;
        }

        /// <summary>
        /// Handles a GPN_FT accept response of at least 16 bytes. The header is always labelled
        /// "CT_ACC (GPN_FT)" without consulting the data flags, and each full 16-byte block after
        /// the header becomes one entry node.
        /// </summary>
        private void traceCommon_loadCtGpnFtRespItemNodes( SsTraceItemNode payTitleNode, SsTraceEntry traceEntry )
        {
            int                 offset = 0;
            int                 byteLen = 0;
            SsTraceItemNode     workNode = null;

            int         fromOffset = payTitleNode.m_itemOffset;
            int         length = payTitleNode.m_itemByteLen;
            byte[]      traceBuff = traceEntry.m_traceBuff;
            UInt32      taskCode = traceEntry.m_taskCode;
            UInt32      dataFlags = traceEntry.m_fc4DataFlags;

            int     minLen = 16;
            if( length < minLen )
            {
                return;
            }
            byte[]  infoBuff = new byte[length];

            Array.Copy( traceBuff, fromOffset, infoBuff, 0, length );

            int     work_i = 0;
            string  description = "";

            traceCommon_loadCtHdrItemNodes( payTitleNode, fromOffset, infoBuff, "CT_ACC", "GPN_FT" );

            // A payload of exactly 16 bytes is the header only and gets no entry nodes.
            if( length > minLen )
            {
                UInt32  remainLen = (UInt32)(length - minLen);
                UInt32  entryLen = 16;
                // Integer division drops any partial trailing entry. A 52-byte payload leaves 36
                // bytes, which gives 2 entries, and the last 4 bytes get no node.
                UInt32  totalEntryCount = remainLen / entryLen;
                int     entry_i = 0;

                for( entry_i = 0; entry_i < (int)totalEntryCount; entry_i++ )
                {
                    // Entry k starts 16 + 16*k bytes into the payload. With fromOffset 200 and
                    // entry_i 1, the node sits at 232 and is titled "Accept GPN_FT Entry 2".
                    offset = fromOffset + 16 + (entry_i * (int)entryLen);
                    byteLen = 16;
                    workNode = new SsTraceItemNode( TRACE_ITEM_TYPE_FC_GS_GPNFT_ENTRY_TITLE, offset, byteLen );
                    description = "Accept GPN_FT Entry " + ( entry_i + 1 ).ToString();
                    workNode.Text = description;
                    payTitleNode.Nodes.Add( workNode );
                    {
                        int                 subOffset = 0;
                        int                 subByteLen = 0;
                        int                 sub_i = 0;
                        SsTraceItemNode     subWorkNode = null;

                        subOffset = fromOffset + 16 + (entry_i * (int)entryLen);
                        subByteLen = 1;
                        sub_i = 16 + (entry_i * (int)entryLen);
                        subWorkNode = new SsTraceItemNode( TRACE_ITEM_TYPE_FC_GS_GPNFT_RESP_CTRL, subOffset, subByteLen );
                        description = "Control = 0x";
                        // Top bit 0x80 of the control byte is shown as "Last". The loop does not
                        // stop at that entry, because the entry count comes only from the payload
                        // length.
                        subWorkNode.Text = description + infoBuff[sub_i].ToString("X2") + " " + ((infoBuff[sub_i] & 0x80) > 0 ? "Last" : "Non-Last");
                        workNode.Nodes.Add( subWorkNode );

                        subOffset = fromOffset + 16 + (entry_i * (int)entryLen) + 1;
                        subByteLen = 3;
                        sub_i = 16 + (entry_i * (int)entryLen) + 1;
                        subWorkNode = new SsTraceItemNode( TRACE_ITEM_TYPE_FC_GS_GPNFT_RESP_PID, subOffset, subByteLen );
                        description = "Port ID = ";
                        subWorkNode.Text = description + infoBuff[sub_i].ToString("X2") + "-" + infoBuff[sub_i+1].ToString("X2") + "-" + infoBuff[sub_i+2].ToString("X2");
                        workNode.Nodes.Add( subWorkNode );

                        // Bytes 4-7 of each entry get no node. The port name in bytes 8-15 is
                        // copied into its own 8-byte array so that SsConst.ssWwnToString receives
                        // just those bytes.
                        subOffset = fromOffset + 16 + (entry_i * (int)entryLen) + 8;
                        subByteLen = 8;
                        sub_i = 16 + (entry_i * (int)entryLen) + 8;
                        subWorkNode = new SsTraceItemNode( TRACE_ITEM_TYPE_FC_GS_GPNFT_RESP_PNAME, subOffset, subByteLen );
                        description = "Port Name = ";
                        byte[]  workWwn = new byte[8];
                        Array.Copy( infoBuff, sub_i, workWwn, 0, 8 );
                        subWorkNode.Text = description + SsConst.ssWwnToString( workWwn );
                        workNode.Nodes.Add( subWorkNode );
                    }
                }
            }

            return;
        }
    }
}
