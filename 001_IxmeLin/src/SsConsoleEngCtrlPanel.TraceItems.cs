/*
 * Decodes one captured trace entry into a tree of labeled byte ranges and a three-column hex dump
 * for the console's trace panel. The single method takes the entry from the selected tree node and
 * holds m_traceAccessLock while it works. It clears the detail tree and the hex box, then picks a
 * layout from the entry's m_proto value: a native Fibre Channel frame, or an Ethernet II frame
 * with a VLAN tag that carries either FCoE or FIP. Decoding of any embedded FC header and payload
 * goes to traceCommon_getFcHeader and traceCommon_getFcPayload, which add children to the node
 * they are given. The finished tree is attached only after all its children are built, and any
 * exception releases the lock and is logged rather than propagated.
 */
using System;
using System.Runtime.InteropServices;            // marshalling between managed and unmanaged code
using System.Collections;                        // array lists
using System.Windows.Forms;                      // .Net Forms Library
using System.Drawing;                            // for drawing with colors and text
using System.Windows.Forms.VisualStyles;         // progress bar visual style
using System.Threading;                          // for mutex, multithreading
using System.Reflection;                         // for writing to Log file
using System.Globalization;                      // for transaction events List box display

// SimSANs Common Library modules to be used...

using SimSANs_v4_Common;


namespace IxmeLin
{
    public partial class SsConsoleEngCtrlPanel : System.Windows.Forms.Form
    {
        /// <summary>
        /// Fills treeView_trace_detail and the index, hex and ASCII panels from theNode.m_entry.
        /// Every offset is counted from the start of m_traceBuff, and fixed positions are read
        /// directly. If a frame is too short for its layout, the IndexOutOfRangeException is caught
        /// below and logged, and the detail tree is left empty. m_proto values other than 1, 2 and
        /// 3 build no tree and get only the hex dump.
        /// </summary>
        private void traceCommon_loadTraceItems(SsTraceEntryNode theNode)
        {
            // get reference to current method with MethodBase

            MethodBase mbs = MethodBase.GetCurrentMethod();
            // The method name becomes the prefix of the message that the catch block writes with
            // m_writeLog, so a logged failure names where it came from.
            string retMsg = "(" + mbs.Name + ") >> ";
            // Records whether WaitOne has returned, so the catch block releases the mutex only
            // while this thread owns it. Releasing a Mutex the thread does not own throws
            // ApplicationException, and that would happen inside the handler itself.
            bool mutexLocked = false;

            try
            {
                // Blocks until the mutex is free, which keeps this rendering from overlapping with
                // any other holder of m_traceAccessLock.
                m_traceAccessLock.WaitOne();
                mutexLocked = true;

                // Clearing happens before any decoding. A failed decode therefore leaves the tree
                // and hex box empty instead of showing the previous frame. The index and ASCII
                // panels are overwritten only when the dump at the end completes.
                treeView_trace_detail.Nodes.Clear();
                richTextBox_trace_hex.Clear();

                // Every tree node and the hex dump read from theEntry.m_traceBuff. fc4DataFlags is
                // read once and handed unchanged to each traceCommon_getFcPayload call below.
                SsTraceEntry theEntry = theNode.m_entry;
                uint fc4DataFlags = theEntry.m_fc4DataFlags;

                // m_actualLen is the number of bytes held in the buffer, and all trailing offsets
                // and payload lengths are derived from it. m_origLen appears only in the title
                // text.
                int actualLen = (int)theEntry.m_actualLen;
                int origLen = (int)theEntry.m_origLen;

                // Native FC layout: a 4-byte SOF at 0, a 24-byte header at 4..27, the payload,
                // then a 4-byte CRC and a 4-byte EOF at the very end of the captured bytes.
                if (theEntry.m_proto == 1)
                {
                    int itemOffset = 0;
                    int itemLen = (int)theEntry.m_actualLen;

                    // The title node covers the whole captured frame, offset 0 and length
                    // m_actualLen; the SOF, header, payload, CRC and EOF nodes below it cover its
                    // slices.
                    SsTraceItemNode fcTitle = new SsTraceItemNode(TRACE_ITEM_TYPE_FC_TITLE, itemOffset, itemLen);
                    fcTitle.Text = "Fibre Channel Frame (captured " + actualLen + " of " + origLen + " bytes)";

                    itemOffset = 0;
                    itemLen = 0;


                    SsTraceItemNode fcAtom = null;

                    itemOffset = 0;
                    itemLen = 4;

                    fcAtom = new SsTraceItemNode(TRACE_ITEM_TYPE_FC_SOF, itemOffset, itemLen);
                    // traceCommon_getSofString formats the first four bytes; the node records the
                    // same offset and length that are passed to it.
                    fcAtom.Text = "SOF = " + traceCommon_getSofString(theEntry.m_traceBuff, itemOffset, itemLen);
                    fcTitle.Nodes.Add(fcAtom);

                    itemOffset = 4;
                    itemLen = 24;

                    SsTraceItemNode fcHdrTitle = new SsTraceItemNode(TRACE_ITEM_TYPE_FC_HDR_TITLE, itemOffset, itemLen);
                    fcHdrTitle.Text = "FC Header";
                    fcTitle.Nodes.Add(fcHdrTitle);

                    // traceCommon_getFcHeader adds the field nodes for bytes 4..27 under
                    // fcHdrTitle, so the header node must already be attached to fcTitle before
                    // the payload node is added, which keeps the displayed order.
                    traceCommon_getFcHeader(theEntry.m_traceBuff, itemOffset, itemLen, fcHdrTitle);

                    // The payload starts after the 4-byte SOF and the 24-byte FC header, so 4 + 24
                    // = 28.
                    itemOffset = 28; // 28
                    // 36 = 4 SOF + 24 header + 4 CRC + 4 EOF. With actualLen 100 the payload
                    // covers 64 bytes at 28..91. A capture shorter than 36 bytes gives a negative
                    // length here.
                    itemLen = (int)theEntry.m_actualLen - 36;

                    SsTraceItemNode fcPayloadNode = new SsTraceItemNode(1000, itemOffset, itemLen);
                    fcPayloadNode.Text = "FC Payload (";
                    fcTitle.Nodes.Add(fcPayloadNode);

                    // The payload decoder receives the full entry and the FC-4 flags as well as
                    // the byte range, and it fills fcPayloadNode's children and text.
                    traceCommon_getFcPayload(theEntry.m_traceBuff, itemOffset, itemLen, fcPayloadNode, theEntry, fc4DataFlags);

                    // The CRC is the four bytes just before the EOF; with actualLen 100 it sits at
                    // 92..95.
                    itemOffset = (int)theEntry.m_actualLen - 8;
                    itemLen = 4;

                    fcAtom = new SsTraceItemNode(TRACE_ITEM_TYPE_FC_CRC, itemOffset, itemLen);
                    fcAtom.Text = "CRC = " + traceCommon_getCrcString(theEntry.m_traceBuff, itemOffset, itemLen);
                    fcTitle.Nodes.Add(fcAtom);

                    itemLen = 4;
                    // The EOF is the last four captured bytes; with actualLen 100 that is 96..99.
                    itemOffset = (int)(theEntry.m_actualLen - itemLen);

                    fcAtom = new SsTraceItemNode(TRACE_ITEM_TYPE_FC_EOF, itemOffset, itemLen);
                    fcAtom.Text = "EOF = " + traceCommon_getEofString(theEntry.m_traceBuff, itemOffset, itemLen);
                    fcTitle.Nodes.Add(fcAtom);

                    // The root is attached only now, after all children exist. Collapsing
                    // everything and then expanding node 0 shows just the five top-level lines:
                    // SOF, FC Header, FC Payload, CRC and EOF.
                    treeView_trace_detail.Nodes.Add(fcTitle);
                    treeView_trace_detail.CollapseAll();
                    treeView_trace_detail.Nodes[0].Expand();
                }
                else if (theEntry.m_proto == 3 || theEntry.m_proto == 2)
                {
                    // Both Ethernet variants share the decoding of the 14-byte Ethernet header and
                    // the 4-byte VLAN tag at 0..17. After that, m_proto 2 decodes FCoE from byte
                    // 18 and m_proto 3 decodes FIP from byte 18.
                    int itemOffset = 0;
                    int itemLen = (int)theEntry.m_actualLen;

                    SsTraceItemNode ethTitle = new SsTraceItemNode(6000,
                      itemOffset, itemLen);
                    // As in the FC branch, the title node spans offset 0 through m_actualLen and
                    // reports the captured and original lengths.
                    ethTitle.Text = "Ethernet II Frame (captured " + actualLen +
                      " of " + origLen + " bytes)";

                    itemOffset = 0;
                    itemLen = 0;


                    SsTraceItemNode ethAtom = null;

                    itemOffset = 0;
                    itemLen = 6;

                    // A plain reference to the entry's buffer, so every offset below is still
                    // counted from the start of the captured frame.
                    byte[] theLayerBuff = theEntry.m_traceBuff;

                    ethAtom = new SsTraceItemNode(6001,
                      itemOffset, itemLen);
                    // ssMacToString receives an 8-byte array in which only the first six bytes
                    // come from the frame. The same array is reused for the source MAC at 6..11,
                    // which overwrites those six bytes.
                    byte[] macBuff = new byte[8];
                    Array.Copy(theLayerBuff, itemOffset, macBuff, 0, 6);
                    ethAtom.Text = "Destination MAC = " + SsConst.ssMacToString(macBuff);
                    ethTitle.Nodes.Add(ethAtom);

                    itemOffset = 6;
                    itemLen = 6;

                    ethAtom = new SsTraceItemNode(TRACE_ITEM_TYPE_ETH_HDR_SA,
                      itemOffset, itemLen);
                    Array.Copy(theLayerBuff, itemOffset, macBuff, 0, 6);
                    ethAtom.Text = "Source MAC = " + SsConst.ssMacToString(macBuff);
                    ethTitle.Nodes.Add(ethAtom);

                    itemOffset = 12;
                    itemLen = 2;

                    ethAtom = new SsTraceItemNode(TRACE_ITEM_TYPE_ETH_HDR_TYPE,
                      itemOffset, itemLen);
                    // Bytes 12..13 are read big-endian: 0x81, 0x00 gives 0x81*256 + 0x00 = 0x8100,
                    // displayed as "(0x8100) 802.1Q VLAN". Any other value shows only the hex.
                    uint ethType = Convert.ToUInt32(theLayerBuff[itemOffset]) * 256 +
                       Convert.ToUInt32(theLayerBuff[itemOffset + 1]);
                    ethAtom.Text = "Type = (0x" + ethType.ToString("X4") + ")";
                    if (ethType == 0x8100)
                    {
                        ethAtom.Text = ethAtom.Text + " 802.1Q VLAN";
                    }
                    ethTitle.Nodes.Add(ethAtom);

                    itemOffset = 14;
                    itemLen = 4;

                    // The tag at 14..17 is decoded whatever value the type field held, so every
                    // frame in this branch is laid out as a tagged frame, with the inner protocol
                    // starting at 18.
                    ethAtom = new SsTraceItemNode(TRACE_ITEM_TYPE_VLAN_TITLE,
                      itemOffset, itemLen);
                    ethAtom.Text = "802.1Q Virtual LAN";
                    ethTitle.Nodes.Add(ethAtom);

                    int vlanById = 0;
                    int vlanByLen = 0;
                    SsTraceItemNode vlanByNode = null;

                    // vlan header - 2-byte VLAN TAG

                    vlanById = itemOffset;
                    vlanByLen = 2;

                    // VLAN header - PRI

                    vlanByNode = new SsTraceItemNode(TRACE_ITEM_TYPE_VLAN_HDR_PRI,
                      vlanById, vlanByLen);
                    // Priority is the top three bits of byte 14. A byte of 0x60 shifts down to 3,
                    // which gets the "Excellent Effort" label, while other priorities show only
                    // the number.
                    int vlanPri = theLayerBuff[vlanById] >> 5;
                    vlanByNode.Text = "Priority = (" + vlanPri.ToString() + ")";
                    if (vlanPri == 3)
                    {
                        vlanByNode.Text = vlanByNode.Text + " Excellent Effort";
                    }
                    ethAtom.Nodes.Add(vlanByNode);

                    // VLAN Header - ID

                    vlanById = itemOffset;
                    vlanByLen = 2;

                    vlanByNode = new SsTraceItemNode(TRACE_ITEM_TYPE_VLAN_HDR_ID,
                      vlanById, vlanByLen);
                    // The ID joins the low five bits of byte 14 with byte 15. Bytes 0x60, 0x64
                    // give (0x60 & 0x1F) = 0, then 0*256 + 0x64 = 100. The PRI node and the ID
                    // node cover the same two bytes.
                    int vlanId = (theLayerBuff[vlanById] & 0x1F) * 256 + theLayerBuff[vlanById + 1];
                    vlanByNode.Text = "ID = " + vlanId.ToString();
                    ethAtom.Nodes.Add(vlanByNode);

                    // 2-byte encapsulated proto type

                    vlanById = itemOffset + 2;
                    vlanByLen = 2;

                    vlanByNode = new SsTraceItemNode(TRACE_ITEM_TYPE_VLAN_HDR_TYPE,
                      vlanById, vlanByLen);
                    // Bytes 16..17 are read big-endian. Only 0x8914 and 0x8906 are named; any
                    // other value prints the hex followed by a blank name.
                    int vlanType = theLayerBuff[vlanById] * 256 + theLayerBuff[vlanById + 1];
                    string vlanTypeText = "";
                    if (vlanType == 0x8914)
                    {
                        vlanTypeText = "FIP - FCoE Initialization Protocol";
                    }
                    else if (vlanType == 0x8906)
                    {
                        vlanTypeText = "FCoE - Fibre Channel over Ethernet";
                    }
                    vlanByNode.Text = "Type = 0x" + vlanType.ToString("X4") + " " + vlanTypeText;
                    ethAtom.Nodes.Add(vlanByNode);

                    // The FCoE or FIP choice is made from m_proto, not from the vlanType just
                    // read, so the label and the decoding that follows can disagree.
                    if (theEntry.m_proto == 2)
                    {
                        itemOffset = 18;
                        // The FCoE node runs from the end of the 18-byte Ethernet and VLAN header
                        // to the end of the capture; with actualLen 120 that is 102 bytes.
                        itemLen = actualLen - 18;

                        ethAtom = new SsTraceItemNode(TRACE_ITEM_TYPE_FCOE_TITLE,
                          itemOffset, itemLen);
                        ethAtom.Text = "FCoE";
                        ethTitle.Nodes.Add(ethAtom);

                        int fcoeById = 0;
                        int fcoeByLen = 0;
                        SsTraceItemNode fcoeByNode = null;

                        // FCoE Header - Version

                        fcoeById = itemOffset;
                        fcoeByLen = 1;

                        fcoeByNode = new SsTraceItemNode(TRACE_ITEM_TYPE_FCOE_HDR_VER,
                          fcoeById, fcoeByLen);
                        // The whole version byte at 18 is shown in decimal.
                        fcoeByNode.Text = "Version = " + theLayerBuff[fcoeById].ToString();
                        ethAtom.Nodes.Add(fcoeByNode);

                        // FCoE Header - SOF

                        fcoeById = itemOffset + 13;
                        // The SOF code is byte 31 (18 + 13), and bytes 19..30 get no node. A code
                        // other than the five listed leaves the text as "SOF = " with nothing
                        // after it.
                        fcoeByLen = 1;

                        fcoeByNode = new SsTraceItemNode(TRACE_ITEM_TYPE_FCOE_HDR_SOF,
                          fcoeById, fcoeByLen);
                        string sofText = "";
                        switch (theLayerBuff[fcoeById])
                        {
                            case 0x28: sofText = "SOFf : Class F Frame of Sequence"; break;
                            case 0x2D: sofText = "SOFi2 : Class 2 First Frame of Sequence"; break;
                            case 0x35: sofText = "SOFn2 : Class 2 Non-First Frame of Sequence"; break;
                            case 0x2E: sofText = "SOFi3 : Class 3 First Frame of Sequence"; break;
                            case 0x36: sofText = "SOFn3 : Class 3 Non-First Frame of Sequence"; break;
                        }
                        fcoeByNode.Text = "SOF = " + sofText;
                        ethAtom.Nodes.Add(fcoeByNode);

                        // FCoE Header

                        fcoeById = itemOffset + 14;
                        // The embedded FC header follows the SOF byte directly, at 32..55, and the
                        // same header decoder used for native frames fills it.
                        fcoeByLen = 24;

                        fcoeByNode = new SsTraceItemNode(TRACE_ITEM_TYPE_FC_HDR_TITLE,
                          fcoeById, fcoeByLen);
                        fcoeByNode.Text = "FC Header";
                        ethAtom.Nodes.Add(fcoeByNode);

                        traceCommon_getFcHeader(theLayerBuff, fcoeById, fcoeByLen, fcoeByNode);

                        // FCoE Payload

                        fcoeById = itemOffset + 38;
                        // 64 = 56 bytes before the payload + 4 CRC bytes + the 4 trailing bytes
                        // that hold the EOF. With actualLen 120 the payload is 56 bytes at
                        // 56..111, the CRC is at 112..115 and the EOF byte is at 116.
                        fcoeByLen = actualLen - 64;

                        fcoeByNode = new SsTraceItemNode(1000,
                          fcoeById, fcoeByLen);
                        fcoeByNode.Text = "FC Payload (";
                        ethAtom.Nodes.Add(fcoeByNode);

                        traceCommon_getFcPayload(theLayerBuff, fcoeById, fcoeByLen,
                          fcoeByNode, theEntry, fc4DataFlags);

                        // FCoE Footer - CRC

                        fcoeById = actualLen - 8;
                        fcoeByLen = 4;

                        fcoeByNode = new SsTraceItemNode(TRACE_ITEM_TYPE_FCOE_HDR_CRC,
                          fcoeById, fcoeByLen);
                        // The four CRC bytes are printed in buffer order as two-digit hex, for
                        // example "CRC = 0x1A2B3C4D". They do not go through
                        // traceCommon_getCrcString as the native frame's CRC does.
                        string crcAutoText = theLayerBuff[fcoeById].ToString("X2") +
                           theLayerBuff[fcoeById + 1].ToString("X2") +
                           theLayerBuff[fcoeById + 2].ToString("X2") +
                           theLayerBuff[fcoeById + 3].ToString("X2");
                        fcoeByNode.Text = "CRC = 0x" + crcAutoText;
                        ethAtom.Nodes.Add(fcoeByNode);

                        // FCoE Footer - EOF

                        fcoeById = actualLen - 4;
                        // Only the first of the four trailing bytes is decoded as the EOF code. A
                        // code outside the four listed leaves the text as "EOF = " with nothing
                        // after it.
                        fcoeByLen = 1;

                        fcoeByNode = new SsTraceItemNode(TRACE_ITEM_TYPE_FCOE_HDR_EOF,
                          fcoeById, fcoeByLen);
                        string eofText = "";
                        switch (theLayerBuff[fcoeById])
                        {
                            case 0x41: eofText = "EOFn : Normal End of Frame"; break;
                            case 0x42: eofText = "EOFt : Normal End of Frame, Sequence Termination"; break;
                            case 0x49: eofText = "EOFni : Error End of Frame, Frame Invalid"; break;
                            case 0x50: eofText = "EOFa : Error End of Frame, Frame Corrupted"; break;
                        }
                        // With this node attached, the FCoE children read in frame order: version,
                        // SOF, FC Header, FC Payload, CRC, EOF.
                        fcoeByNode.Text = "EOF = " + eofText;
                        ethAtom.Nodes.Add(fcoeByNode);

                    }

                    else // FIP Node
                    {
                        // The FIP node starts at 18, as FCoE does, and runs to the end of the
                        // capture.
                        itemOffset = 18;
                        itemLen = actualLen - 18;

                        ethAtom = new SsTraceItemNode(TRACE_ITEM_TYPE_FIP_TITLE,
                          itemOffset, itemLen);
                        ethAtom.Text = "FIP";
                        ethTitle.Nodes.Add(ethAtom);

                        int fipById = 0;
                        int fipByLen = 0;
                        SsTraceItemNode fipByNode = null;

                        // FIP Header - Version

                        fipById = itemOffset;
                        fipByLen = 1;

                        fipByNode = new SsTraceItemNode(TRACE_ITEM_TYPE_FIP_HDR_VER,
                          fipById, fipByLen);
                        // Version is the high nibble of byte 18, so a byte of 0x10 gives 1.
                        fipByNode.Text = "Version = " + ((theLayerBuff[fipById] >> 4) & 0x0F);
                        ethAtom.Nodes.Add(fipByNode);

                        // FIP Header - Protocol Code

                        fipById = itemOffset + 2;
                        fipByLen = 2;

                        fipByNode = new SsTraceItemNode(TRACE_ITEM_TYPE_FIP_HDR_PROTO_CODE,
                          fipById, fipByLen);
                        // The protocol code is bytes 20..21 read big-endian, and codes 1 to 4 get
                        // a name. This value also selects the subcode wording below.
                        uint fipProtoCode = Convert.ToUInt32(theLayerBuff[fipById]) * 256 +
                           Convert.ToUInt32(theLayerBuff[fipById + 1]);
                        fipByNode.Text = "Protocol Code = 0x" + fipProtoCode.ToString("X4") + " ";
                        switch (fipProtoCode)
                        {
                            case 0x0001: fipByNode.Text = fipByNode.Text + "Discovery"; break;
                            case 0x0002: fipByNode.Text = fipByNode.Text + "Link Service"; break;
                            case 0x0003: fipByNode.Text = fipByNode.Text + "Control"; break;
                            case 0x0004: fipByNode.Text = fipByNode.Text + "VLAN Discovery"; break;
                        }
                        ethAtom.Nodes.Add(fipByNode);

                        // FIP Header - Subcode

                        fipById = itemOffset + 5;
                        fipByLen = 1;

                        fipByNode = new SsTraceItemNode(TRACE_ITEM_TYPE_FIP_HDR_SUB_CODE,
                          fipById, fipByLen);
                        // The subcode is byte 23, and its name depends on the protocol code.
                        // Subcode 1 picks the first name and any other value picks the second, so
                        // protocol 1 with subcode 2 reads "Advertisement". Protocol codes outside
                        // 1 to 4 get no subcode name.
                        uint fipSubCode = theLayerBuff[fipById];
                        fipByNode.Text = "Sub Code = 0x" + fipSubCode.ToString("X2") + " ";
                        switch (fipProtoCode)
                        {
                            case 1: fipByNode.Text = fipByNode.Text + ((fipSubCode == 1) ? "Solicitation" : "Advertisement");
                                break;
                            case 2: fipByNode.Text = fipByNode.Text + ((fipSubCode == 1) ? "Request" : "Response");
                                break;
                            case 3: fipByNode.Text = fipByNode.Text + ((fipSubCode == 1) ? "Keep Alive" : "Clear Virtual Link");
                                break;
                            case 4: fipByNode.Text = fipByNode.Text + ((fipSubCode == 1) ? "Request" : "Notification");
                                break;
                        }
                        ethAtom.Nodes.Add(fipByNode);

                        // FIP Header - Descriptor List Length

                        fipById = itemOffset + 6;
                        fipByLen = 2;

                        fipByNode = new SsTraceItemNode(TRACE_ITEM_TYPE_FIP_HDR_LEN_WORD,
                          fipById, fipByLen);
                        uint fipLength = Convert.ToUInt32(theLayerBuff[fipById]) * 256 +
                           Convert.ToUInt32(theLayerBuff[fipById + 1]);
                        // Bytes 24..25 count the descriptor list in 4-byte words. A value of 3
                        // means 12 bytes, and that byte count bounds the descriptor walk below.
                        fipByNode.Text = "Descriptor List Length (words) = " + fipLength;
                        ethAtom.Nodes.Add(fipByNode);

                        // FIP Header - Flags

                        fipById = itemOffset + 8;
                        fipByLen = 2;

                        fipByNode = new SsTraceItemNode(TRACE_ITEM_TYPE_FIP_HDR_FLAGS_TITLE,
                          fipById, fipByLen);
                        // Bytes 26..27 are read big-endian. The five child nodes each cover the
                        // same two bytes and each test one bit.
                        uint fipFlags = Convert.ToUInt32(theLayerBuff[fipById]) * 256 +
                           Convert.ToUInt32(theLayerBuff[fipById + 1]);
                        fipByNode.Text = "Flags = 0x" + fipFlags.ToString("X4");
                        ethAtom.Nodes.Add(fipByNode);

                        int fipFldById = 0;
                        int fipFldByLen = 0;
                        SsTraceItemNode fipFldByNode = null;

                        fipFldById = fipById;
                        fipFldByLen = fipByLen;

                        // The tested bits are 0x8000 FPMA, 0x4000 SPMA, 0x0004 login available,
                        // 0x0002 solicited and 0x0001 FCF. Flags 0x8005 therefore show FPMA true,
                        // SPMA false, login true, solicited false and FCF true.
                        fipFldByNode = new SsTraceItemNode(TRACE_ITEM_TYPE_FIP_HDR_FLAGS_FPMA,
                          fipFldById, fipFldByLen);
                        fipFldByNode.Text = "FPMA Support = " + (((fipFlags & 0x8000) > 0) ?
                           "true" : "false");
                        fipByNode.Nodes.Add(fipFldByNode);

                        fipFldById = fipById;
                        fipFldByLen = fipByLen;

                        fipFldByNode = new SsTraceItemNode(TRACE_ITEM_TYPE_FIP_HDR_FLAGS_SPMA,
                          fipFldById, fipFldByLen);
                        fipFldByNode.Text = "SPMA Support = " + (((fipFlags & 0x4000) > 0) ?
                           "true" : "false");
                        fipByNode.Nodes.Add(fipFldByNode);

                        fipFldById = fipById;
                        fipFldByLen = fipByLen;

                        fipFldByNode = new SsTraceItemNode(TRACE_ITEM_TYPE_FIP_HDR_FLAGS_LOGI_AVAIL,
                          fipFldById, fipFldByLen);
                        fipFldByNode.Text = "Available for Login = " + (((fipFlags & 0x0004) > 0) ?
                           "true" : "false");
                        fipByNode.Nodes.Add(fipFldByNode);

                        fipFldById = fipById;
                        fipFldByLen = fipByLen;

                        fipFldByNode = new SsTraceItemNode(TRACE_ITEM_TYPE_FIP_HDR_FLAGS_SOL,
                          fipFldById, fipFldByLen);
                        fipFldByNode.Text = "Solicited = " + (((fipFlags & 0x0002) > 0) ?
                           "true" : "false");
                        fipByNode.Nodes.Add(fipFldByNode);

                        fipFldById = fipById;
                        fipFldByLen = fipByLen;

                        fipFldByNode = new SsTraceItemNode(TRACE_ITEM_TYPE_FIP_HDR_FLAGS_FCF,
                          fipFldById, fipFldByLen);
                        fipFldByNode.Text = "FCF = " + (((fipFlags & 0x0001) > 0) ?
                           "true" : "false");
                        fipByNode.Nodes.Add(fipFldByNode);

                        // FIP Descriptors

                        int theDescLen = (int)fipLength * 4;

                        // Descriptors start at 28, right after the 10-byte FIP header. fipLeft
                        // holds how many bytes of the declared list are still unread.
                        fipById = itemOffset + 10;
                        fipByLen = 0;
                        int fipLeft = theDescLen;

                        SsTraceItemNode fipDescNode = null;

                        // Each descriptor begins with a type byte and a length byte counted in
                        // 4-byte words, so at least 2 bytes must remain. With a 12-byte list, a
                        // MAC descriptor of length 2 uses 8 bytes and leaves 4 for the next one.
                        // Reads past m_actualLen end in the exception handler.
                        while (fipLeft >= 2)
                        {
                            int fipDescCode = theLayerBuff[fipById];
                            int fipDescLen = theLayerBuff[fipById + 1];
                            int fipDescBytes = fipDescLen * 4;

                            fipByLen = fipDescBytes;

                            fipDescNode = new SsTraceItemNode(TRACE_ITEM_TYPE_FIP_DESC_TITLE, fipById, fipByLen);
                            fipDescNode.Text = "Descriptor (";
                            ethAtom.Nodes.Add(fipDescNode);

                            int fipDescById = 0;
                            int fipDescByLen = 0;
                            SsTraceItemNode fipDescByNode = null;

                            // These buffers are created fresh for each descriptor. Only six bytes
                            // of the 8-byte MAC buffer are filled, while the name buffer gets all
                            // eight.
                            byte[] fipMacBuff = new byte[8];
                            byte[] fipWwnBuff = new byte[8];
                            uint fipFka = 0;

                            // Each case reads its fields at fixed offsets from fipById, the start
                            // of the descriptor. Because the descriptor node is already attached,
                            // each case finishes its text by appending a name and ")".
                            switch (fipDescCode)
                            {
                                case 1: // Priority
                                    fipDescNode.Text = fipDescNode.Text + "Priority)";
                                    // The priority value is the fourth byte of the descriptor (+3)
                                    // and is shown in decimal.
                                    fipDescById = fipById + 3;
                                    fipDescByLen = 1;
                                    fipDescByNode = new SsTraceItemNode(TRACE_ITEM_TYPE_FIP_DESC_PRI, fipDescById, fipDescByLen);
                                    fipDescByNode.Text = "Priority = " + theLayerBuff[fipDescById];
                                    fipDescNode.Nodes.Add(fipDescByNode);
                                    break;

                                case 2: // MAC
                                    fipDescNode.Text = fipDescNode.Text + "MAC Address)";
                                    // The MAC address is the six bytes at +2..+7, formatted the
                                    // same way as the Ethernet addresses.
                                    fipDescById = fipById + 2;
                                    fipDescByLen = 6;
                                    fipDescByNode = new SsTraceItemNode(TRACE_ITEM_TYPE_FIP_DESC_MAC, fipDescById, fipDescByLen);
                                    Array.Copy(theLayerBuff, fipDescById, fipMacBuff, 0, 6);
                                    fipDescByNode.Text = "MAC Address = " + SsConst.ssMacToString(fipMacBuff);
                                    fipDescNode.Nodes.Add(fipDescByNode);
                                    break;

                                case 3: // FCMAP
                                    fipDescNode.Text = fipDescNode.Text + "FC-MAP)";
                                    // FC-MAP is the three bytes at +5..+7, printed as dashed
                                    // two-digit hex, so bytes 0x01, 0x02, 0x03 print as 01-02-03.
                                    fipDescById = fipById + 5;
                                    fipDescByLen = 3;
                                    fipDescByNode = new SsTraceItemNode(TRACE_ITEM_TYPE_FIP_DESC_FCMAP, fipDescById, fipDescByLen);
                                    fipDescByNode.Text = "FC-MAP = " + theLayerBuff[fipDescById].ToString("X2") + "-" +
                                       theLayerBuff[fipDescById+1].ToString("X2") + "-" + theLayerBuff[fipDescById + 2].ToString("X2");
                                    fipDescNode.Nodes.Add(fipDescByNode);
                                    break;

                                case 4: // Name Identifier
                                    fipDescNode.Text = fipDescNode.Text + "Name Identifier)";
                                    // The 8-byte name at +4..+11 is formatted by ssWwnToString.
                                    fipDescById = fipById + 4;
                                    fipDescByLen = 8;
                                    fipDescByNode = new SsTraceItemNode(TRACE_ITEM_TYPE_FIP_DESC_NAME_ID, fipDescById, fipDescByLen);
                                    Array.Copy(theLayerBuff, fipDescById, fipWwnBuff, 0, 8);
                                    fipDescByNode.Text = "Switch or Node Name = " + SsConst.ssWwnToString(fipWwnBuff);
                                    fipDescNode.Nodes.Add(fipDescByNode);
                                    break;

                                case 5: // Fabric
                                    fipDescNode.Text = fipDescNode.Text + "Fabric)";
                                    // A Fabric descriptor gets three children: a VFID at +2..+3
                                    // read big-endian (bytes 0x00, 0x01 give 1), an FC-MAP at
                                    // +5..+7 and a fabric name at +8..+15.
                                    fipDescById = fipById + 2;
                                    fipDescByLen = 2;
                                    fipDescByNode = new SsTraceItemNode(TRACE_ITEM_TYPE_FIP_DESC_VFAB_ID, fipDescById, fipDescByLen);
                                    fipDescByNode.Text = "VFID = " + Convert.ToInt32(theLayerBuff[fipDescById] * 256 + theLayerBuff[fipDescById + 1]);
                                    fipDescNode.Nodes.Add(fipDescByNode);
                                    fipDescById = fipById + 5;
                                    fipDescByLen = 3;
                                    fipDescByNode = new SsTraceItemNode(TRACE_ITEM_TYPE_FIP_DESC_FCMAP, fipDescById, fipDescByLen);
                                    fipDescByNode.Text = "FC-MAP = " + theLayerBuff[fipDescById].ToString("X2") + "-" +
                                       theLayerBuff[fipDescById + 1].ToString("X2") + "-" + theLayerBuff[fipDescById + 2].ToString("X2");
                                    fipDescNode.Nodes.Add(fipDescByNode);
                                    fipDescById = fipById + 8;
                                    fipDescByLen = 8;
                                    fipDescByNode = new SsTraceItemNode(TRACE_ITEM_TYPE_FIP_DESC_FAB_NAME, fipDescById, fipDescByLen);
                                    Array.Copy(theLayerBuff, fipDescById, fipWwnBuff, 0, 8);
                                    fipDescByNode.Text = "Fabric Name = " + SsConst.ssWwnToString(fipWwnBuff);
                                    fipDescNode.Nodes.Add(fipDescByNode);
                                    break;

                                case 6: // Fcoe Size
                                    fipDescNode.Text = fipDescNode.Text + "Max FCoE Size)";
                                    // The size is two bytes at +2 read big-endian: 0x08, 0x7E give
                                    // 8*256 + 126 = 2174.
                                    fipDescById = fipById + 2;
                                    fipDescByLen = 2;
                                    fipDescByNode = new SsTraceItemNode(TRACE_ITEM_TYPE_FIP_DESC_FCOE_SIZE, fipDescById, fipDescByLen);
                                    fipDescByNode.Text = "MAX FCoE Size = " + Convert.ToInt32(theLayerBuff[fipDescById] * 256 + theLayerBuff[fipDescById + 1]);
                                    fipDescNode.Nodes.Add(fipDescByNode);
                                    break;

                                case 7: // FLOGI
                                    fipDescNode.Text = fipDescNode.Text + "FLOGI)";
                                    // This descriptor holds an encapsulated FC frame. Its header
                                    // is at +4..+27 and its payload runs from +28 to the
                                    // descriptor's end, and both go through the same decoders used
                                    // for native frames. A length of 36 words (144 bytes) gives a
                                    // 116-byte payload.
                                    fipDescById = fipById + 4;
                                    fipDescByLen = 24;
                                    fipDescByNode = new SsTraceItemNode(TRACE_ITEM_TYPE_FC_HDR_TITLE, fipDescById, fipDescByLen);
                                    fipDescByNode.Text = "FC Header";
                                    fipDescNode.Nodes.Add(fipDescByNode);
                                    traceCommon_getFcHeader(theLayerBuff, fipDescById, fipDescByLen, fipDescByNode);

                                    fipDescById = fipById + 28;
                                    fipDescByLen = fipDescBytes - 28;
                                    fipDescByNode = new SsTraceItemNode(1000, fipDescById, fipDescByLen);
                                    fipDescByNode.Text = "FC Payload (";
                                    fipDescNode.Nodes.Add(fipDescByNode);
                                    traceCommon_getFcPayload(theLayerBuff, fipDescById, fipDescByLen, fipDescByNode, theEntry, fc4DataFlags);
                                    break;

                                case 8: // NPIV_FDISC
                                    fipDescNode.Text = fipDescNode.Text + "NPIV_FDISC)";
                                    // The layout and decoding are the same as the FLOGI case, and
                                    // only the title differs.
                                    fipDescById = fipById + 4;
                                    fipDescByLen = 24;
                                    fipDescByNode = new SsTraceItemNode(TRACE_ITEM_TYPE_FC_HDR_TITLE, fipDescById, fipDescByLen);
                                    fipDescByNode.Text = "FC Header";
                                    fipDescNode.Nodes.Add(fipDescByNode);
                                    traceCommon_getFcHeader(theLayerBuff, fipDescById, fipDescByLen, fipDescByNode);

                                    fipDescById = fipById + 28;
                                    fipDescByLen = fipDescBytes - 28;
                                    fipDescByNode = new SsTraceItemNode(1000, fipDescById, fipDescByLen);
                                    fipDescByNode.Text = "FC Payload (";
                                    fipDescNode.Nodes.Add(fipDescByNode);
                                    traceCommon_getFcPayload(theLayerBuff, fipDescById, fipDescByLen, fipDescByNode, theEntry, fc4DataFlags);
                                    break;

                                case 12: // FKA_ADV_Period
                                    fipDescNode.Text = fipDescNode.Text + "FKA_ADV_Period)";
                                    fipDescById = fipById + 4;
                                    fipDescByLen = 4;
                                    fipDescByNode = new SsTraceItemNode(TRACE_ITEM_TYPE_FIP_DESC_FKA_ADV_PERIOD, fipDescById, fipDescByLen);
                                    // The four bytes at +4..+7 are assembled big-endian: 00 00 1F
                                    // 40 gives 0x1F40 = 8000.
                                    fipFka = Convert.ToUInt32(theLayerBuff[fipDescById]) << 24 | Convert.ToUInt32(theLayerBuff[fipDescById + 1]) << 16
                                       | Convert.ToUInt32(theLayerBuff[fipDescById + 2]) << 8 | theLayerBuff[fipDescById + 3];
                                    fipDescByNode.Text = "FKA_ADV_Period = " + fipFka.ToString();
                                    fipDescNode.Nodes.Add(fipDescByNode);
                                    break;

                                default: // anything else
                                    // An unknown code gets only a title with its number and no
                                    // children. The walk still steps past it using its length
                                    // byte.
                                    fipDescNode.Text = fipDescNode.Text + "Unknown Type " + fipDescCode + ")";
                                    break;
                            }

                            // A length byte of 0 would leave fipById and fipLeft unchanged, so
                            // without this exit the loop would decode the same descriptor forever.
                            if (fipDescBytes == 0)
                            {
                                break;
                            }

                            // The walk moves to the next descriptor, and fipLeft shrinks by the
                            // same amount. A descriptor longer than what is left makes fipLeft
                            // drop below 2, which ends the loop.
                            fipById = fipById + fipDescBytes;
                            fipLeft = fipLeft - fipDescBytes;
                        }

                    }   // finished building FCOE or FIP node

                    // As in the FC branch, the finished Ethernet tree is attached in one step,
                    // collapsed, and then only its root is expanded.
                    treeView_trace_detail.Nodes.Add(ethTitle);
                    treeView_trace_detail.CollapseAll();
                    treeView_trace_detail.Nodes[0].Expand();

                }   // finished building node sequences

                // build three separate STRINGs as coulums for hex, standard ascii, index

                string indexText = "0000";
                // Three parallel columns are built with 16 bytes per row. The index column holds
                // each row's hex offset starting at "0000", the hex column holds two-digit bytes,
                // and the ASCII column holds printable characters.
                string hexText = "";
                string asciiText = "";

                int cx = 0;

                // The dump walks the captured bytes whatever the protocol, so entries with an
                // unhandled m_proto still get it.
                while (cx < theEntry.m_actualLen)
                {
                    byte theByte = theEntry.m_traceBuff[cx];

                    hexText = hexText + theByte.ToString("X2");
                    // Bytes 32..126 are printable ASCII and appear as themselves; every other byte
                    // appears as ".", which keeps the columns aligned.
                    if (theByte >= 32 && theByte <= 126)
                    {
                        asciiText = asciiText + Convert.ToChar(theByte);
                    }
                    else
                    {
                        asciiText = asciiText + ".";
                    }

                    // cx is incremented before the tests, so it counts the bytes already written.
                    // After the 16th byte cx = 16, which starts a new row labeled "0010".
                    cx = cx + 1;

                    // The row check comes before the group check, so byte 16 ends its line instead
                    // of getting a group gap. When the length is an exact multiple of 16, the last
                    // byte also adds an index label for a row that holds no bytes.
                    if (cx % 16 == 0)
                    {
                        indexText = indexText + "\n" + cx.ToString("X4");
                        hexText += "\n";
                        asciiText = asciiText + "\n";
                    }
                    else if (cx % 4 == 0)
                    {
                        // Inside a row, every fourth byte is followed by two spaces instead of
                        // one, which splits the row into four groups: "00 11 22 33  44 55 ...".
                        hexText += "  ";
                    }
                    else
                    {
                        hexText += " ";
                    }
                }

                // The panels are assigned only after the loop ends, so all three change together.
                richTextBox_trace_hex.Text = hexText;
                richTextBox_trace_index.Text = indexText;
                richTextBox_trace_ascii.Text = asciiText;

                // On the normal path the mutex is released here, and the flag is cleared so the
                // catch block cannot release it a second time.
                m_traceAccessLock.ReleaseMutex();
                mutexLocked = false;

            }
            catch (Exception excp)
            {
                // must release lock if engine thread pukes due to exception

                if (mutexLocked == true)
                {
                    // The release happens only if WaitOne returned and the normal-path release has
                    // not yet run. m_writeLog is then called without holding the lock.
                    m_traceAccessLock.ReleaseMutex();
                }

                // display the error messages

                m_writeLog(retMsg + excp.Message, 0);
            }
        }

    }
}
