/*
 * Decodes the data payload of one captured trace entry into a tree of labelled nodes for display,
 * choosing a layout from the entry's m_fc4DataFlags: SCSI standard INQUIRY data, three INQUIRY VPD
 * pages, REPORT LUNS data, or READ CAPACITY (10) data. The caller passes a payload title node
 * whose m_itemOffset and m_itemByteLen mark the payload inside m_traceBuff. The method copies that
 * range into a local array, reads fields from it at fixed byte positions and builds one child node
 * per field. Each node records a label together with the offset and length of the bytes it
 * describes in the trace buffer, which ties it back to the raw bytes. All decoded nodes hang under
 * one intermediate title node, and that node is attached to the caller's node only when decoding
 * runs to the end of the switch; a length check that fails returns before that point and leaves
 * the caller's node unchanged.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Net.Sockets;
using System.IO.Ports;
using SimSANs_v4_Common;

namespace IxmeLin {
	public partial class SsConsoleEngCtrlPanel : Form {

		/// <summary>
		/// Builds the decoded-data subtree for payTitleNode from traceEntry. It reads the range
		/// from the title node and the bytes and flags from the entry, then adds at most one child
		/// to payTitleNode: the data title node with its field nodes beneath it.
		/// </summary>
		private void traceCommon_loadFcpDataItemNodes (SsTraceItemNode payTitleNode, SsTraceEntry traceEntry)
		{
			int itemOffset, itemByteLen;
			int offset, len;
			SsTraceItemNode itemNode = null;
			
			// itemOffset is where the payload starts inside m_traceBuff and itemByteLen is its
			// length in bytes. Node offsets below are built from itemOffset, while field bytes are
			// read from the zero-based copy bData.
			itemOffset = payTitleNode.m_itemOffset;
			itemByteLen = payTitleNode.m_itemByteLen;
			byte[] buff = traceEntry.m_traceBuff;
			int taskCode = (int)traceEntry.m_taskCode;
			uint fc4DataFlags = traceEntry.m_fc4DataFlags;



			// An empty or negative range means no payload was captured, so nothing is added to
			// payTitleNode.
			if (itemByteLen <= 0)
			{
				return;
			}

			// The data title node spans the whole payload. Each case sets its Text, and each field
			// node is added beneath it or beneath one of its children.
			SsTraceItemNode cdbTitleNode = new SsTraceItemNode (TRACE_ITEM_TYPE_NONE, itemOffset, itemByteLen);

			byte[] bData = new byte[itemByteLen];
			// The copy lets each case read fields from index 0 wherever the payload sits in the
			// trace buffer. Array.Copy throws if itemOffset plus itemByteLen runs past the end of
			// m_traceBuff.
			Array.Copy (buff, itemOffset, bData, 0, itemByteLen);
			
			// bIdx indexes bData. vItem serves as both a decoded length and a loop index. strBuff
			// collects each label before it is assigned to a node's Text.
			int bIdx = 0;
			string strBuff = "";
			int vItem = 0;
			UInt32 dwValue = 0, dwValue2 = 0;

			// Each case checks itemByteLen before reading fields and returns when the length does
			// not fit its layout. An unmatched flag goes to default.
			switch (fc4DataFlags)
			{
				// Standard INQUIRY layout, decoded from fixed byte positions 0 through 35. The
				// payload length must equal TRACE_FCP4_DATA_SCSI_INQUIRY_STD_LEN exactly,
				// otherwise nothing is attached.
				case TRACE_FLAG_DATA_SCSI_INQUIRY_STD:
					{
						// タイトル
						cdbTitleNode.Text = "SCSI Inquiry Data";
		
		
						// データ長チェック
						if (itemByteLen != TRACE_FCP4_DATA_SCSI_INQUIRY_STD_LEN)
						{
							return;
						}
						
						
						// Peripheral Qualifier
						offset = itemOffset + 0;
						// Byte 0 carries two fields, so both this node and the next cover the same
						// byte: the top three bits are the qualifier and the low five bits the
						// device type. Example: 0x7F gives qualifier (0x7F & 0xE0) >> 5 = 3 and
						// device type 0x7F & 0x1F = 0x1F.
						bIdx = 0;
						len = 1;
						itemNode = new SsTraceItemNode(TRACE_ITEM_TYPE_FCP_DATA_INQ_STD_PQ, offset, len);
						
						strBuff = "Peripheral Qualifier = 0x" + ((bData[bIdx] & 0xe0) >> 5).ToString("X") + " ";
						// Values without a matching constant are labelled Unknown.
						switch ((bData[bIdx] & 0xe0) >> 5)
						{
							case TRACE_FCP4_DATA_INQ_STD_VPD_PQ_CONNECTED:
								strBuff += "Connected";
								break;
							case TRACE_FCP4_DATA_INQ_STD_VPD_PQ_NOT_CONNECTED:
								strBuff += "Not Connected";
								break;
							case TRACE_FCP4_DATA_INQ_STD_VPD_PQ_NO_SUPPORT:
								strBuff += "No Support";
								break;
							default:
								strBuff += "Unknown";
								break;
						}
						
						itemNode.Text = strBuff;
						cdbTitleNode.Nodes.Add (itemNode);



						// Peripheral Device Type
						offset = itemOffset + 0;
						bIdx = 0;
						len = 1;
						itemNode = new SsTraceItemNode(TRACE_ITEM_TYPE_FCP_DATA_INQ_STD_PD, offset, len);

						// X2 pads the five-bit type to two hex digits, while the qualifier above
						// uses X and prints a single digit.
						strBuff = "Peripheral Device Type = 0x" + (bData[bIdx] & 0x1f).ToString("X2") + " ";
						switch (bData[bIdx] & 0x1f)
						{
							case TRACE_FCP4_DATA_INQ_STD_VPD_PD_DIRECT_ACCESS:
								strBuff += "Direct-access";
								break;
							case TRACE_FCP4_DATA_INQ_STD_VPD_PD_SEQUENTIAL_ACCESS:
								strBuff += "Sequential-access";
								break;
							case TRACE_FCP4_DATA_INQ_STD_VPD_PD_MEDIUM_CHANGER:
								strBuff += "Medium changer";
								break;
							case TRACE_FCP4_DATA_INQ_STD_VPD_PD_ARRAY_CONTROLER:
								strBuff += "Array controller";
								break;
							default:
								strBuff += "Unknown";
								break;
						}
						
						itemNode.Text = strBuff;
						cdbTitleNode.Nodes.Add (itemNode);
						
						
						// RMB
						offset = itemOffset + 1;
						// Only bit 7 of byte 1 is decoded; the rest of the byte is not shown.
						bIdx = 1;
						len = 1;
						itemNode = new SsTraceItemNode(TRACE_ITEM_TYPE_FCP_DATA_INQ_STD_RMB, offset, len);
						
						strBuff = "RMB = " + ((bData[bIdx] & 0x80) > 0 ? "Yes" : "No");

						itemNode.Text = strBuff;
						cdbTitleNode.Nodes.Add (itemNode);
						
						
						// Version
						offset = itemOffset + 2;
						bIdx = 2;
						len = 1;
						itemNode = new SsTraceItemNode(TRACE_ITEM_TYPE_FCP_DATA_INQ_STD_VER, offset, len);
						
						// The version byte is shown raw in hex, without interpretation.
						strBuff = "Version = 0x" + bData[bIdx].ToString("X2");
					
						itemNode.Text = strBuff;
						cdbTitleNode.Nodes.Add (itemNode);



						// Normal ACA
						offset = itemOffset + 3;
						// Byte 3 yields three nodes over the same byte: NormACA from bit 5, HiSup
						// from bit 4 and the response data format from the low four bits.
						bIdx = 3;
						len = 1;
						itemNode = new SsTraceItemNode(TRACE_ITEM_TYPE_FCP_DATA_INQ_STD_FLAG_B3_NACA, offset, len);
						
						strBuff = "NormACA = " + ((bData[bIdx] & 0x20) > 0 ? "ON" : "OFF");
						
						itemNode.Text = strBuff;
						cdbTitleNode.Nodes.Add (itemNode);

						
						
						// HiSup
						offset = itemOffset + 3;
						bIdx = 3;
						len = 1;
						itemNode = new SsTraceItemNode(TRACE_ITEM_TYPE_FCP_DATA_INQ_STD_FLAG_B3_HISUP, offset, len);
						
						strBuff = "HiSup = " + ((bData[bIdx] & 0x10) > 0 ? "ON" : "OFF");
						
						itemNode.Text = strBuff;
						cdbTitleNode.Nodes.Add (itemNode);

						
						
						// Response Data Format
						offset = itemOffset + 3;
						bIdx = 3;
						len = 1;
						itemNode = new SsTraceItemNode(TRACE_ITEM_TYPE_FCP_DATA_INQ_STD_FLAG_B3_RSPDF, offset, len);
						
						// Example: a byte 3 of 0x12 shows NormACA OFF, HiSup ON and format 0x2.
						strBuff = "Resp Data Format = 0x" + (bData[bIdx] & 0x0f).ToString("X");
						
						itemNode.Text = strBuff;
						cdbTitleNode.Nodes.Add (itemNode);



						// Additional Length
						offset = itemOffset + 4;
						// The additional length is only displayed. The field positions used here
						// come from the fixed-length check at the top of this case, not from this
						// value.
						bIdx = 4;
						len = 1;
						itemNode = new SsTraceItemNode(TRACE_ITEM_TYPE_FCP_DATA_INQ_STD_ADD_LEN, offset, len);
						
						strBuff = "Additional Length = 0x" + bData[bIdx].ToString("X2");
						
						itemNode.Text = strBuff;
						cdbTitleNode.Nodes.Add (itemNode);



						// SCCS
						offset = itemOffset + 5;
						// Byte 5 is split into five flag nodes: SCCS from bit 7, ACC from bit 6,
						// TPGS from bits 5-4, 3PC from bit 3 and Protect from bit 0.
						bIdx = 5;
						len = 1;
						itemNode = new SsTraceItemNode(TRACE_ITEM_TYPE_FCP_DATA_INQ_STD_FLAG_B567_SCCS, offset, len);
						
						strBuff = "SCCS = " + ((bData[bIdx] & 0x80) > 0 ? "ON" : "OFF");
						
						itemNode.Text = strBuff;
						cdbTitleNode.Nodes.Add (itemNode);



						// ACC
						offset = itemOffset + 5;
						bIdx = 5;
						len = 1;
						itemNode = new SsTraceItemNode(TRACE_ITEM_TYPE_FCP_DATA_INQ_STD_FLAG_B567_ACC, offset, len);
						
						strBuff = "ACC = " + ((bData[bIdx] & 0x40) > 0 ? "ON" : "OFF");
						
						itemNode.Text = strBuff;
						cdbTitleNode.Nodes.Add (itemNode);
						

						
						// TPGS
						offset = itemOffset + 5;
						bIdx = 5;
						len = 1;
						itemNode = new SsTraceItemNode(TRACE_ITEM_TYPE_FCP_DATA_INQ_STD_FLAG_B567_TPGS, offset, len);
						
						strBuff = "TPGS = ";
						// TPGS is the two-bit value (byte & 0x30) >> 4. A value that matches none
						// of the four constants leaves the label ending at "TPGS = ".
						switch ((bData[bIdx] & 0x30) >> 4)
						{
							case TRACE_FCP4_DATA_INQ_STD_FLAG_B5_TPGS_ZERO:
								strBuff = strBuff + "No Support";
								break;
							case TRACE_FCP4_DATA_INQ_STD_FLAG_B5_TPGS_ONE:
								strBuff = strBuff + "Implicit only";
								break;
							case TRACE_FCP4_DATA_INQ_STD_FLAG_B5_TPGS_TWO:
								strBuff = strBuff + "Explicit only";
								break;
							case TRACE_FCP4_DATA_INQ_STD_FLAG_B5_TPGS_THREE:
								strBuff = strBuff + "Both Impl and Expl";
								break;
						}
						
						itemNode.Text = strBuff;
						cdbTitleNode.Nodes.Add (itemNode);
						
						
						// 3PC
						offset = itemOffset + 5;
						bIdx = 5;
						len = 1;
						itemNode = new SsTraceItemNode(TRACE_ITEM_TYPE_FCP_DATA_INQ_STD_FLAG_B567_3PC, offset, len);
						
						strBuff = "3PC = " + ((bData[bIdx] & 0x08) > 0 ? "ON" : "OFF");
						
						itemNode.Text = strBuff;
						cdbTitleNode.Nodes.Add (itemNode);
						
						
						// PROTECT
						offset = itemOffset + 5;
						bIdx = 5;
						len = 1;
						itemNode = new SsTraceItemNode(TRACE_ITEM_TYPE_FCP_DATA_INQ_STD_FLAG_B567_PROTECT, offset, len);
						
						strBuff = "Protect = " + ((bData[bIdx] & 0x01) > 0 ? "ON" : "OFF");
						
						itemNode.Text = strBuff;
						cdbTitleNode.Nodes.Add (itemNode);



						// ENCSERV
						offset = itemOffset + 6;
						// Byte 6 gives EncServ from bit 6, MultiP from bit 4 and Addr16 from bit
						// 0. Byte 7 below gives WBUS16 from bit 5, SYNC from bit 4 and CmdQue from
						// bit 1.
						bIdx = 6;
						len = 1;
						itemNode = new SsTraceItemNode(TRACE_ITEM_TYPE_FCP_DATA_INQ_STD_FLAG_B567_ENCSERV, offset, len);
						
						strBuff = "EncServ = " + ((bData[bIdx] & 0x40) > 0 ? "ON" : "OFF");
						
						itemNode.Text = strBuff;
						cdbTitleNode.Nodes.Add (itemNode);
						
						
						// MULTIP
						offset = itemOffset + 6;
						bIdx = 6;
						len = 1;
						itemNode = new SsTraceItemNode(TRACE_ITEM_TYPE_FCP_DATA_INQ_STD_FLAG_B567_MULTIP, offset, len);
						
						strBuff = "MultiP = " + ((bData[bIdx] & 0x10) > 0 ? "ON" : "OFF");
						
						itemNode.Text = strBuff;
						cdbTitleNode.Nodes.Add (itemNode);
						
						
						// ADDR16
						offset = itemOffset + 6;
						bIdx = 6;
						len = 1;
						itemNode = new SsTraceItemNode(TRACE_ITEM_TYPE_FCP_DATA_INQ_STD_FLAG_B567_ADDR16, offset, len);
						
						strBuff = "Addr16 = " + ((bData[bIdx] & 0x01) > 0 ? "ON" : "OFF");
						
						itemNode.Text = strBuff;
						cdbTitleNode.Nodes.Add (itemNode);


						// WBUS16
						offset = itemOffset + 7;
						bIdx = 7;
						len = 1;
						itemNode = new SsTraceItemNode(TRACE_ITEM_TYPE_FCP_DATA_INQ_STD_FLAG_B567_WBUS16, offset, len);
						
						strBuff = "WBUS16 = " + ((bData[bIdx] & 0x20) > 0 ? "ON" : "OFF");
						
						itemNode.Text = strBuff;
						cdbTitleNode.Nodes.Add (itemNode);


						// SYNC
						offset = itemOffset + 7;
						bIdx = 7;
						len = 1;
						itemNode = new SsTraceItemNode(TRACE_ITEM_TYPE_FCP_DATA_INQ_STD_FLAG_B567_SYNC, offset, len);
						
						strBuff = "SYNC = " + ((bData[bIdx] & 0x10) > 0 ? "ON" : "OFF");
						
						itemNode.Text = strBuff;
						cdbTitleNode.Nodes.Add (itemNode);
						
						
						// CMDQUE
						offset = itemOffset + 7;
						bIdx = 7;
						len = 1;
						itemNode = new SsTraceItemNode(TRACE_ITEM_TYPE_FCP_DATA_INQ_STD_FLAG_B567_CMDQUE, offset, len);
						
						strBuff = "CmdQue = " + ((bData[bIdx] & 0x02) > 0 ? "ON" : "OFF");
						
						itemNode.Text = strBuff;
						cdbTitleNode.Nodes.Add (itemNode);
						


						// Vendor ID
						offset = itemOffset + 8;
						// Each byte becomes one character, because Convert.ToChar maps a byte to
						// the UTF-16 code unit with the same number. Bytes 8-15 become the vendor
						// ID, bytes 16-31 the product ID and bytes 32-35 the revision, with any
						// padding bytes included as they are.
						bIdx = 8;
						len = 8;
						itemNode = new SsTraceItemNode(TRACE_ITEM_TYPE_FCP_DATA_INQ_STD_VENDOR_ID, offset, len);
						
						strBuff = "T10 Vendor ID = ";
						for (vItem = 0; vItem < len; vItem++)
						{
							strBuff = strBuff + Convert.ToChar(bData[bIdx + vItem]);
						}

						itemNode.Text = strBuff;
						cdbTitleNode.Nodes.Add (itemNode);
						
						
						// Product ID
						offset = itemOffset + 16;
						bIdx = 16;
						len = 16;
						itemNode = new SsTraceItemNode(TRACE_ITEM_TYPE_FCP_DATA_INQ_STD_PROD_ID, offset, len);
						
						strBuff = "Product ID = ";
						for (vItem = 0; vItem < len; vItem++)
						{
							strBuff = strBuff + Convert.ToChar(bData[bIdx + vItem]);
						}
						
						itemNode.Text = strBuff;
						cdbTitleNode.Nodes.Add (itemNode);
						
						
						// Product revision
						offset = itemOffset + 32;
						bIdx = 32;
						len = 4;
						itemNode = new SsTraceItemNode(TRACE_ITEM_TYPE_FCP_DATA_INQ_STD_PROD_REV, offset, len);
						
						strBuff = "Product Revision = ";
						for (vItem = 0; vItem < len; vItem++)
						{
							strBuff = strBuff + Convert.ToChar(bData[bIdx + vItem]);
						}
						
						itemNode.Text = strBuff;
						cdbTitleNode.Nodes.Add (itemNode);

						// Leaves the switch and continues to the attach step at the end of the
						// method.
						break;
					}

				// VPD page layout: a four-byte header (qualifier and type, page code, two-byte
				// page length) followed by the page data. At least four bytes are needed to read
				// the header.
				case TRACE_FLAG_DATA_SCSI_INQUIRY_VPD_0:
					{
						// タイトル
						cdbTitleNode.Text = "SCSI Inquiry VPD Page (Supported VPD Pages)";
						// データ長チェック
						if (itemByteLen < 4)
						{
							return;
						}



						// Pripheral Qualifier & Device Type
						offset = itemOffset + 0;
						// The same header decode appears in the next two cases. It differs from
						// the standard INQUIRY decode only in using the VPD node types.
						bIdx = 0;
						len = 1;
						itemNode = new SsTraceItemNode(TRACE_ITEM_TYPE_FCP_DATA_INQ_VPD_PQ, offset, len);
						
						strBuff = "Peripheral Qualifier = 0x" + ((bData[bIdx] & 0xe0) >> 5).ToString("X") + " ";
						switch ((bData[bIdx] & 0xe0) >> 5)
						{
							case TRACE_FCP4_DATA_INQ_STD_VPD_PQ_CONNECTED:
								strBuff += "Connected";
								break;
							case TRACE_FCP4_DATA_INQ_STD_VPD_PQ_NOT_CONNECTED:
								strBuff += "Not Connected";
								break;
							case TRACE_FCP4_DATA_INQ_STD_VPD_PQ_NO_SUPPORT:
								strBuff += "No Support";
								break;
							default:
								strBuff += "Unknown";
								break;
						}
						
						itemNode.Text = strBuff;
						cdbTitleNode.Nodes.Add (itemNode);



						// Peripheral Device Type
						offset = itemOffset + 0;
						bIdx = 0;
						len = 1;
						itemNode = new SsTraceItemNode(TRACE_ITEM_TYPE_FCP_DATA_INQ_VPD_PD, offset, len);

						strBuff = "Peripheral Device Type = 0x" + (bData[bIdx] & 0x1f).ToString("X2") + " ";
						switch (bData[bIdx] & 0x1f)
						{
							case TRACE_FCP4_DATA_INQ_STD_VPD_PD_DIRECT_ACCESS:
								strBuff += "Direct-access";
								break;
							case TRACE_FCP4_DATA_INQ_STD_VPD_PD_SEQUENTIAL_ACCESS:
								strBuff += "Sequential-access";
								break;
							case TRACE_FCP4_DATA_INQ_STD_VPD_PD_MEDIUM_CHANGER:
								strBuff += "Medium changer";
								break;
							case TRACE_FCP4_DATA_INQ_STD_VPD_PD_ARRAY_CONTROLER:
								strBuff += "Array controller";
								break;
							default:
								strBuff += "Unknown";
								break;
						}
						
						itemNode.Text = strBuff;
						cdbTitleNode.Nodes.Add (itemNode);



						// Page Code
						offset = itemOffset + 1;
						bIdx = 1;
						len = 1;
						itemNode = new SsTraceItemNode(TRACE_ITEM_TYPE_FCP_DATA_INQ_VPD_PAGE_CODE, offset, len);
						
						strBuff = "Page Code = 0x" + bData[bIdx].ToString("X2") + " ";
						// The label comes from the page code byte itself, not from fc4DataFlags.
						// If the returned page differs from the flag, the data is still decoded
						// with this case's layout.
						switch (bData[bIdx])
						{
							case TRACE_FCP4_DATA_INQ_VPD_PAGE_CODE_SUPPORTED:
								strBuff += "Supported VPD Pages";
								break;
							case TRACE_FCP4_DATA_INQ_VPD_PAGE_CODE_SERIAL_NUM:
								strBuff += "Unit Serial Number";
								break;
							case TRACE_FCP4_DATA_INQ_VPD_PAGE_CODE_DEV_ID:
								strBuff += "Device Identification";
								break;
							default:
								strBuff += "Unknown";
								break;
						}
						
						itemNode.Text = strBuff;
						cdbTitleNode.Nodes.Add (itemNode);



						// Page Length
						offset = itemOffset + 2;
						bIdx = 2;
						len = 2;
						itemNode = new SsTraceItemNode(TRACE_ITEM_TYPE_FCP_DATA_INQ_VPD_PAGE_LEN, offset, len);
						
						// The page length is big-endian across bytes 2 and 3. The label joins both
						// bytes as four hex digits and vItem holds the number; for example, 0x01
						// 0x04 gives 1 * 256 + 4 = 260.
						strBuff = "Page Length = 0x" + bData[bIdx].ToString("X2") + bData[bIdx + 1].ToString("X2");
						vItem = bData[bIdx] * 256 + bData[bIdx + 1]; // shiftの方が速い・・・？

						itemNode.Text = strBuff;
						cdbTitleNode.Nodes.Add (itemNode);
						
						
						
						// データ長チェック
						if ((vItem + 4) > itemByteLen)
						{
							// The page data must fit in the captured payload after the four-byte
							// header; a page length of 3, for example, needs an itemByteLen of at
							// least 7. Returning here drops the header nodes already built,
							// because cdbTitleNode is never attached.
							return;
						}



						// VPD Page List
						offset = itemOffset + 4;
						// len takes over the page length so that vItem can be reused as the loop
						// index.
						bIdx = 4;
						len = vItem;
						itemNode = new SsTraceItemNode(TRACE_ITEM_TYPE_FCP_DATA_INQ_PAGE_0_TITLE, offset, len);
						
						strBuff = "Supported VPD Page List";
						
						itemNode.Text = strBuff;



						// Adds one child per listed page code, each a one-byte node at offset +
						// vItem. Codes without a matching constant are labelled Vendor Specific
						// here, not Unknown.
						for (vItem = 0; vItem < len; vItem++)
						{
							// item
							SsTraceItemNode vpdItemNode = new SsTraceItemNode(TRACE_ITEM_TYPE_FCP_DATA_INQ_PAGE_0_SUPP_PAGE, (offset + vItem), 1);
						
							strBuff = "Supported VPD Page Code = 0x" + bData[bIdx + vItem].ToString("X2") + " ";
							switch (bData[bIdx + vItem])
							{
								case TRACE_FCP4_DATA_INQ_VPD_PAGE_CODE_SUPPORTED:
									strBuff += "Supported VPD Pages";
									break;
								case TRACE_FCP4_DATA_INQ_VPD_PAGE_CODE_SERIAL_NUM:
									strBuff += "Unit Serial Number";
									break;
								case TRACE_FCP4_DATA_INQ_VPD_PAGE_CODE_DEV_ID:
									strBuff += "Device Identification";
									break;
								default:
									strBuff += "Vendor Specific";
									break;
							}
							
							vpdItemNode.Text = strBuff;
							itemNode.Nodes.Add (vpdItemNode);
						}
						// The list node is attached after its children are filled. A page length
						// of 0 still adds the list title, with no children.
						cdbTitleNode.Nodes.Add (itemNode);
						
						break;
					}

				// Unit serial number page: the same header as the supported-pages case, followed
				// by page-length bytes shown as text.
				case TRACE_FLAG_DATA_SCSI_INQUIRY_VPD_80:
					{
						// タイトル
						cdbTitleNode.Text = "SCSI Inquiry VPD Page (Unit Serial Number)";
						// データ長チェック
						if (itemByteLen < 4)
						{
							return;
						}



						// Pripheral Qualifier & Device Type
						offset = itemOffset + 0;
						bIdx = 0;
						len = 1;
						itemNode = new SsTraceItemNode(TRACE_ITEM_TYPE_FCP_DATA_INQ_VPD_PQ, offset, len);
						
						strBuff = "Peripheral Qualifier = 0x" + ((bData[bIdx] & 0xe0) >> 5).ToString("X") + " ";
						switch ((bData[bIdx] & 0xe0) >> 5)
						{
							case TRACE_FCP4_DATA_INQ_STD_VPD_PQ_CONNECTED:
								strBuff += "Connected";
								break;
							case TRACE_FCP4_DATA_INQ_STD_VPD_PQ_NOT_CONNECTED:
								strBuff += "Not Connected";
								break;
							case TRACE_FCP4_DATA_INQ_STD_VPD_PQ_NO_SUPPORT:
								strBuff += "No Support";
								break;
							default:
								strBuff += "Unknown";
								break;
						}
						
						itemNode.Text = strBuff;
						cdbTitleNode.Nodes.Add (itemNode);



						// Peripheral Device Type
						offset = itemOffset + 0;
						bIdx = 0;
						len = 1;
						itemNode = new SsTraceItemNode(TRACE_ITEM_TYPE_FCP_DATA_INQ_VPD_PD, offset, len);

						strBuff = "Peripheral Device Type = 0x" + (bData[bIdx] & 0x1f).ToString("X2") + " ";
						switch (bData[bIdx] & 0x1f)
						{
							case TRACE_FCP4_DATA_INQ_STD_VPD_PD_DIRECT_ACCESS:
								strBuff += "Direct-access";
								break;
							case TRACE_FCP4_DATA_INQ_STD_VPD_PD_SEQUENTIAL_ACCESS:
								strBuff += "Sequential-access";
								break;
							case TRACE_FCP4_DATA_INQ_STD_VPD_PD_MEDIUM_CHANGER:
								strBuff += "Medium changer";
								break;
							case TRACE_FCP4_DATA_INQ_STD_VPD_PD_ARRAY_CONTROLER:
								strBuff += "Array controller";
								break;
							default:
								strBuff += "Unknown";
								break;
						}
						
						itemNode.Text = strBuff;
						cdbTitleNode.Nodes.Add (itemNode);



						// Page Code
						offset = itemOffset + 1;
						bIdx = 1;
						len = 1;
						itemNode = new SsTraceItemNode(TRACE_ITEM_TYPE_FCP_DATA_INQ_VPD_PAGE_CODE, offset, len);
						
						strBuff = "Page Code = 0x" + bData[bIdx].ToString("X2") + " ";
						switch (bData[bIdx])
						{
							case TRACE_FCP4_DATA_INQ_VPD_PAGE_CODE_SUPPORTED:
								strBuff += "Supported VPD Pages";
								break;
							case TRACE_FCP4_DATA_INQ_VPD_PAGE_CODE_SERIAL_NUM:
								strBuff += "Unit Serial Number";
								break;
							case TRACE_FCP4_DATA_INQ_VPD_PAGE_CODE_DEV_ID:
								strBuff += "Device Identification";
								break;
							default:
								strBuff += "Unknown";
								break;
						}
						
						itemNode.Text = strBuff;
						cdbTitleNode.Nodes.Add (itemNode);



						// Page Length
						offset = itemOffset + 2;
						bIdx = 2;
						len = 2;
						itemNode = new SsTraceItemNode(TRACE_ITEM_TYPE_FCP_DATA_INQ_VPD_PAGE_LEN, offset, len);
						
						strBuff = "Page Length = 0x" + bData[bIdx].ToString("X2") + bData[bIdx + 1].ToString("X2");
						// Same big-endian page length as in the supported-pages case. It decides
						// how many bytes the serial number takes.
						vItem = bData[bIdx] * 256 + bData[bIdx + 1]; // shiftの方が速い・・・？

						itemNode.Text = strBuff;
						cdbTitleNode.Nodes.Add (itemNode);
						
						
						
						// データ長チェック
						if ((vItem + 4) > itemByteLen)
						{
							// The serial number must fit inside the captured payload after the
							// header, otherwise the whole decode is dropped.
							return;
						}



						// Unit Serial Number
						offset = itemOffset + 4;
						bIdx = 4;
						len = vItem;
						itemNode = new SsTraceItemNode(TRACE_ITEM_TYPE_FCP_DATA_INQ_PAGE_80_SN, offset, len);
						
						strBuff = "Unit Serial Number = ";
						// Each serial-number byte becomes one character, as with the standard
						// INQUIRY strings. With a page length of 0 the label ends at "= ".
						for (vItem = 0; vItem < len; vItem++)
						{
							strBuff = strBuff + Convert.ToChar(bData[bIdx + vItem]);
						}
						
						itemNode.Text = strBuff;
						cdbTitleNode.Nodes.Add (itemNode);
						
						break;
					}

				// Device identification page: the header is decoded as above, then only the first
				// designation descriptor is shown, from fixed positions inside a 48-byte span that
				// starts at byte 4.
				case TRACE_FLAG_DATA_SCSI_INQUIRY_VPD_83:
					{
						// タイトル
						cdbTitleNode.Text = "SCSI Inquiry VPD Page (Device Identification)";
						// データ長チェック
						if (itemByteLen < 4)
						{
							return;
						}



						// Pripheral Qualifier & Device Type
						offset = itemOffset + 0;
						bIdx = 0;
						len = 1;
						itemNode = new SsTraceItemNode(TRACE_ITEM_TYPE_FCP_DATA_INQ_VPD_PQ, offset, len);
						
						strBuff = "Peripheral Qualifier = 0x" + ((bData[bIdx] & 0xe0) >> 5).ToString("X") + " ";
						switch ((bData[bIdx] & 0xe0) >> 5)
						{
							case TRACE_FCP4_DATA_INQ_STD_VPD_PQ_CONNECTED:
								strBuff += "Connected";
								break;
							case TRACE_FCP4_DATA_INQ_STD_VPD_PQ_NOT_CONNECTED:
								strBuff += "Not Connected";
								break;
							case TRACE_FCP4_DATA_INQ_STD_VPD_PQ_NO_SUPPORT:
								strBuff += "No Support";
								break;
							default:
								strBuff += "Unknown";
								break;
						}
						
						itemNode.Text = strBuff;
						cdbTitleNode.Nodes.Add (itemNode);



						// Peripheral Device Type
						offset = itemOffset + 0;
						bIdx = 0;
						len = 1;
						itemNode = new SsTraceItemNode(TRACE_ITEM_TYPE_FCP_DATA_INQ_VPD_PD, offset, len);

						strBuff = "Peripheral Device Type = 0x" + (bData[bIdx] & 0x1f).ToString("X2") + " ";
						switch (bData[bIdx] & 0x1f)
						{
							case TRACE_FCP4_DATA_INQ_STD_VPD_PD_DIRECT_ACCESS:
								strBuff += "Direct-access";
								break;
							case TRACE_FCP4_DATA_INQ_STD_VPD_PD_SEQUENTIAL_ACCESS:
								strBuff += "Sequential-access";
								break;
							case TRACE_FCP4_DATA_INQ_STD_VPD_PD_MEDIUM_CHANGER:
								strBuff += "Medium changer";
								break;
							case TRACE_FCP4_DATA_INQ_STD_VPD_PD_ARRAY_CONTROLER:
								strBuff += "Array controller";
								break;
							default:
								strBuff += "Unknown";
								break;
						}
						
						itemNode.Text = strBuff;
						cdbTitleNode.Nodes.Add (itemNode);



						// Page Code
						offset = itemOffset + 1;
						bIdx = 1;
						len = 1;
						itemNode = new SsTraceItemNode(TRACE_ITEM_TYPE_FCP_DATA_INQ_VPD_PAGE_CODE, offset, len);
						
						strBuff = "Page Code = 0x" + bData[bIdx].ToString("X2") + " ";
						switch (bData[bIdx])
						{
							case TRACE_FCP4_DATA_INQ_VPD_PAGE_CODE_SUPPORTED:
								strBuff += "Supported VPD Pages";
								break;
							case TRACE_FCP4_DATA_INQ_VPD_PAGE_CODE_SERIAL_NUM:
								strBuff += "Unit Serial Number";
								break;
							case TRACE_FCP4_DATA_INQ_VPD_PAGE_CODE_DEV_ID:
								strBuff += "Device Identification";
								break;
							default:
								strBuff += "Unknown";
								break;
						}
						
						itemNode.Text = strBuff;
						cdbTitleNode.Nodes.Add (itemNode);



						// Page Length
						offset = itemOffset + 2;
						bIdx = 2;
						len = 2;
						itemNode = new SsTraceItemNode(TRACE_ITEM_TYPE_FCP_DATA_INQ_VPD_PAGE_LEN, offset, len);
						
						strBuff = "Page Length = 0x" + bData[bIdx].ToString("X2") + bData[bIdx + 1].ToString("X2");
						vItem = bData[bIdx] * 256 + bData[bIdx + 1]; // shiftの方が速い・・・？

						itemNode.Text = strBuff;
						cdbTitleNode.Nodes.Add (itemNode);
						
						
						
						// データ長チェック
						if ((vItem + 4) > itemByteLen)
						{
							return;
						}

						// データ長チェック
						if (vItem < 48)
						{
							// Besides fitting in the payload, the page must be at least 48 bytes
							// long, because the descriptor node below has a fixed length of 48.
							return;
						}



						// Designation
						offset = itemOffset + 4;
						bIdx = 4;
						len = 48;
						itemNode = new SsTraceItemNode(TRACE_ITEM_TYPE_FCP_DATA_INQ_PAGE_83_DDESP_TITLE, offset, len);
						
						strBuff = "Designation Descriptor";
						
						itemNode.Text = strBuff;
						cdbTitleNode.Nodes.Add (itemNode);



						// Descriptor fields become children of the descriptor node, not of
						// cdbTitleNode, and use subOffset and subOffsetLen for their buffer
						// ranges.
						int subOffset = 0;
						int subOffsetLen = 0;
						SsTraceItemNode subItemNode = null;



						// Protocol Identifier
						subOffset = itemOffset + 4;
						// Byte 4 splits into the protocol identifier in the high nibble and the
						// code set in the low nibble. Example: 0x61 gives protocol 0x6 and code
						// set 0x1.
						bIdx = 4;
						subOffsetLen = 1;
						subItemNode = new SsTraceItemNode(TRACE_ITEM_TYPE_FCP_DATA_INQ_PAGE_83_DDESP_PROTO, subOffset, subOffsetLen);
						
						strBuff = "Protocol Identifier = 0x" + ((bData[bIdx] & 0xf0) >> 4).ToString("X");
						
						subItemNode.Text = strBuff;
						itemNode.Nodes.Add (subItemNode);



						// Code Set
						subOffset = itemOffset + 4;
						bIdx = 4;
						subOffsetLen = 1;
						subItemNode = new SsTraceItemNode(TRACE_ITEM_TYPE_FCP_DATA_INQ_PAGE_83_DDESP_CODE, subOffset, subOffsetLen);
						
						byte pageCodeSet = (byte)(bData[bIdx] & 0x0f);
						strBuff = "Code Set = 0x" + pageCodeSet.ToString("X") + " ";
						// Code sets without a matching constant are labelled Reserved.
						switch (pageCodeSet)
						{
							case TRACE_FCP4_DATA_INQ_VPD_PAGE_83_CODE_SET_1:
								strBuff += "Binary";
								break;
							case TRACE_FCP4_DATA_INQ_VPD_PAGE_83_CODE_SET_2:
								strBuff += "ASCII";
								break;
							case TRACE_FCP4_DATA_INQ_VPD_PAGE_83_CODE_SET_3:
								strBuff += "UTF-8";
								break;
							default:
								strBuff += "Reserved";
								break;
						}
						
						subItemNode.Text = strBuff;
						itemNode.Nodes.Add (subItemNode);



						// PIV
						subOffset = itemOffset + 5;
						// Byte 5 holds PIV in bit 7, the association in bits 5-4 and the
						// designator type in the low nibble; byte 6 is skipped. Example: 0x93
						// gives PIV ON, association 1 and designator type 3.
						bIdx = 5;
						subOffsetLen = 1;
						subItemNode = new SsTraceItemNode(TRACE_ITEM_TYPE_FCP_DATA_INQ_PAGE_83_DDESP_PIV, subOffset, subOffsetLen);
						
						strBuff = "PIV = " + ((bData[bIdx] & 0x80) > 0 ? "ON" : "OFF");
						
						subItemNode.Text = strBuff;
						itemNode.Nodes.Add (subItemNode);



						// Association
						subOffset = itemOffset + 5;
						bIdx = 5;
						subOffsetLen = 1;
						subItemNode = new SsTraceItemNode(TRACE_ITEM_TYPE_FCP_DATA_INQ_PAGE_83_DDESP_ASSOC, subOffset, subOffsetLen);
						
						byte pageCodeAssoc = (byte)((bData[bIdx] & 0x30) >> 4);
						strBuff = "Assocation = 0x" + pageCodeAssoc.ToString("X") + " ";
						// Association values without a matching constant are labelled reserved.
						switch (pageCodeAssoc)
						{
							case TRACE_FCP4_DATA_INQ_VPD_PAGE_83_ASSO_ZERO:
								strBuff += "addressed logical unit";
								break;
							case TRACE_FCP4_DATA_INQ_VPD_PAGE_83_ASSO_ONE:
								strBuff += "target port";
								break;
							case TRACE_FCP4_DATA_INQ_VPD_PAGE_83_ASSO_TWO:
								strBuff += "SCSI target device";
								break;
							default:
								strBuff += "reserved";
								break;
						}
						
						subItemNode.Text = strBuff;
						itemNode.Nodes.Add (subItemNode);



						// Identifier Type
						subOffset = itemOffset + 5;
						bIdx = 5;
						subOffsetLen = 1;
						subItemNode = new SsTraceItemNode(TRACE_ITEM_TYPE_FCP_DATA_INQ_PAGE_83_DDESP_DTYPE, subOffset, subOffsetLen);
						
						
						byte pageCodeIden = (byte)(bData[bIdx] & 0x0f);
						strBuff = "Designator Type = 0x" + pageCodeIden.ToString("X") + " ";
						switch (pageCodeIden)
						{
							case TRACE_FCP4_DATA_INQ_VPD_PAGE_83_IDEN_ZERO:
								strBuff += "Vendor specific";
								break;
							case TRACE_FCP4_DATA_INQ_VPD_PAGE_83_IDEN_ONE:
								strBuff += "T10 vendor ID based";
								break;
							case TRACE_FCP4_DATA_INQ_VPD_PAGE_83_IDEN_TWO:
								strBuff += "EUI-64 based";
								break;
							case TRACE_FCP4_DATA_INQ_VPD_PAGE_83_IDEN_THREE:
								strBuff += "NAA";
								break;
							case TRACE_FCP4_DATA_INQ_VPD_PAGE_83_IDEN_FOUR:
								strBuff += "Relative target port identifier";
								break;
							case TRACE_FCP4_DATA_INQ_VPD_PAGE_83_IDEN_FIVE:
								strBuff += "Target port group";
								break;
							case TRACE_FCP4_DATA_INQ_VPD_PAGE_83_IDEN_SIX:
								strBuff += "Logical unit group";
								break;
							default:
								strBuff += "Reserved";
								break;
						}

						subItemNode.Text = strBuff;
						itemNode.Nodes.Add (subItemNode);



						// Designator Length
						subOffset = itemOffset + 7;
						// Byte 7 is the designator length, shown as a raw hex byte. It does not
						// change the span of the designator node below.
						bIdx = 7;
						subOffsetLen = 1;
						subItemNode = new SsTraceItemNode(TRACE_ITEM_TYPE_FCP_DATA_INQ_PAGE_83_DDESP_DLEN, subOffset, subOffsetLen);
						
						strBuff = "Designator Length = 0x";
						
						subItemNode.Text = strBuff + bData[bIdx].ToString("X2");
						itemNode.Nodes.Add (subItemNode);
						
						
						
						// Designation
						subOffset = itemOffset + 8;
						// The designator node covers bytes 8-23 as a fixed 16-byte range and
						// carries only a label; its bytes are not written into the text.
						bIdx = 8;
						subOffsetLen = 16;
						subItemNode = new SsTraceItemNode(TRACE_ITEM_TYPE_FCP_DATA_INQ_PAGE_83_DDESP_IDENTIFIER, subOffset, subOffsetLen);
						
						strBuff = "Designator (LUN WWN)";
						
						subItemNode.Text = strBuff;
						itemNode.Nodes.Add (subItemNode);

						
									
						break;
					}
				// REPORT LUNS layout: a four-byte big-endian list length, then eight-byte LUN
				// entries starting at TRACE_FCP4_DATA_RLC_REPORT_LUNS_MIN_LEN. Only a minimum
				// length is checked here, because the entry loop limits itself to the bytes that
				// were captured.
				case TRACE_FLAG_DATA_SCSI_REPORT_LUNS:
					{
						// タイトル
						cdbTitleNode.Text = "SCSI Report LUN Data";



						// データ長チェック
						if (itemByteLen < TRACE_FCP4_DATA_RLC_REPORT_LUNS_MIN_LEN)
						{
							return;
						}



						// LUN List Length
						offset = itemOffset + 0;
						bIdx = 0;
						len = 4;
						itemNode = new SsTraceItemNode(TRACE_ITEM_TYPE_FCP_DATA_RLC_LUN_LIST_LEN, offset, len);
						
						// The four bytes are combined most significant first, and the label shows
						// the result in decimal. Example: 00 00 00 10 gives 16, which is two
						// eight-byte entries.
						dwValue = (UInt32)(bData[bIdx] * 16777216 + bData[bIdx + 1] * 65536 + bData[bIdx + 2] * 256 + bData[bIdx + 3]); // shiftの方が速い・・・？
						strBuff = "LUN List Length = " + dwValue;
						
						itemNode.Text = strBuff;
						cdbTitleNode.Nodes.Add (itemNode);
						
						
						
						// LUN リスト
						if (dwValue > 0)
						{
							// Integer division drops a trailing partial entry. The entry count is
							// limited to the whole entries present in the captured itemByteLen.
							int vRemain = (int)(dwValue / 8);
							vRemain = Math.Min(vRemain, (itemByteLen - TRACE_FCP4_DATA_RLC_REPORT_LUNS_MIN_LEN) / 8);

							// Example: a list length of 24 allows three entries, but if only
							// MIN_LEN + 16 bytes were captured, 16 / 8 = 2 limits the loop to two.
							for (int listVal = 0; listVal < vRemain; listVal++)
							{
								offset = itemOffset + (TRACE_FCP4_DATA_RLC_REPORT_LUNS_MIN_LEN + listVal * 8);
								bIdx = TRACE_FCP4_DATA_RLC_REPORT_LUNS_MIN_LEN + listVal * 8;
								len = 8;
								itemNode = new SsTraceItemNode(TRACE_ITEM_TYPE_FCP_DATA_RLC_LUN_LIST_LUN, offset, len);

								strBuff = "Logical Unit Number = 0x";

								// Only the first two of each entry's eight bytes are printed,
								// while the node still spans all eight. Example: 00 05 00 00 00 00
								// 00 00 shows 0x0005.
								itemNode.Text = strBuff + bData[bIdx].ToString("X2") + bData[bIdx + 1].ToString("X2");
								cdbTitleNode.Nodes.Add (itemNode);
							}
						}
						else
						{
							// no LUN
						}

						break;

					}
				// READ CAPACITY (10) data must be exactly TRACE_FCP4_DATA_RDCAP_DATA_LEN bytes
				// long. The two fields are read from bytes 0-3 and 4-7.
				case TRACE_FLAG_DATA_SCSI_READ_CAPA_10:
					{
						// タイトル
						cdbTitleNode.Text = "SCSI Read Capacity (10) Data";



						// データ長チェック
						if (itemByteLen != TRACE_FCP4_DATA_RDCAP_DATA_LEN)
						{
							return;
						}



						// Returned Logical Block Address
						offset = itemOffset + 0;
						bIdx = 0;
						len = 4;
						itemNode = new SsTraceItemNode(TRACE_ITEM_TYPE_FCP_DATA_RDCAP_LBA, offset, len);
						
						// Bytes 0-3 are combined big-endian and printed as eight hex digits. In
						// C#'s default unchecked context, a first byte of 0x80 or more makes the
						// int sum wrap negative, and the UInt32 cast restores the same 32-bit
						// pattern; for example, FF FF FF FF shows 0xFFFFFFFF.
						dwValue = (UInt32)(bData[bIdx] * 16777216 + bData[bIdx + 1] * 65536 + bData[bIdx + 2] * 256 + bData[bIdx + 3]); // shiftの方が速い・・・？
						strBuff = "Returned Logical Block Address = 0x" + dwValue.ToString("X8");
						
						itemNode.Text = strBuff;
						cdbTitleNode.Nodes.Add (itemNode);
						
						
						
						// Logical Block Length
						offset = itemOffset + 4;
						bIdx = 4;
						len = 4;
						itemNode = new SsTraceItemNode(TRACE_ITEM_TYPE_FCP_DATA_RDCAP_LBA_LEN, offset, len);
						
						// Bytes 4-7 are combined the same way. Example: 00 00 02 00 gives
						// 0x00000200.
						dwValue2 = (UInt32)(bData[bIdx] * 16777216 + bData[bIdx + 1] * 65536 + bData[bIdx + 2] * 256 + bData[bIdx + 3]); // shiftの方が速い・・・？
						strBuff = "Logical Block Length = 0x" + dwValue2.ToString("X8");
						
						itemNode.Text = strBuff;
						cdbTitleNode.Nodes.Add (itemNode);




						break;
					}
				// A flag with no decoder still reaches the attach below, which adds a data title
				// node that has no children and no Text set by this method.
				default:
					{
						break;
					}
			}
			
			// Reached only when a case runs to its break or by default. Every length-check return
			// above skips this step, so payTitleNode gains either this one node or nothing.
			payTitleNode.Nodes.Add (cdbTitleNode);
		}

	}

} // namespace IxmeLin
