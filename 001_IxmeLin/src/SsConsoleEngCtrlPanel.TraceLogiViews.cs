/*
 * Decodes a Fibre Channel login-style payload (FLOGI, FDISC, PLOGI or an LS_ACC answering one)
 * from a trace entry into a tree of labelled detail nodes, and drives the trace views so that
 * picking an entry or a detail node shows it. Each detail node records an absolute byte offset and
 * length within the entry's trace buffer, and traceCommon_highLightHexAscii later uses exactly
 * those two values to select the matching characters in the hex and ASCII boxes. The entry-tree
 * click and key handlers restyle the newly selected entry, remember it in
 * prevSelectedTraceEntryNode and pass it to traceCommon_loadTraceItems. The detail-tree click
 * handler keeps prevSelectedTraceItemNode the same way and highlights bytes only while an entry is
 * selected.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using SimSANs_v4_Common;

namespace IxmeLin {
	public partial class SsConsoleEngCtrlPanel : Form {

//--------------//
//-- TRC only --//
		private void traceCommon_loadLogiItemNodes(SsTraceItemNode payTitleNode, SsTraceEntry traceEntry) {

			// Offset and length stored on each top-level node; they are absolute positions in
			// m_traceBuff (bOffs is added in), which is what the highlighter compares against its
			// loop index.
			int		brOffs		= 0;
			int		brBytes		= 0;
			SsTraceItemNode
					itemNode	= null;

			// The title node's own offset and length mark where the payload sits in the entry's
			// trace buffer.
			int		bOffs		= payTitleNode.m_itemOffset;
			int		bLen		= payTitleNode.m_itemByteLen;
			byte[]	bBuff		= traceEntry.m_traceBuff;
			uint	cmdCode		= (uint)traceEntry.m_taskCode;
			uint	dataType	= (uint)traceEntry.m_fc4DataFlags;

			// Copying the payload lets every read below use payload-relative indices (0 = command
			// byte). Reads reach payload byte 83, so a payload shorter than 84 bytes throws
			// IndexOutOfRangeException partway through, leaving the nodes added so far in the
			// tree.
			byte[] buffPayHead = new byte[bLen];
			Array.Copy(bBuff, bOffs, buffPayHead, 0, bLen);

			int buffOffs = 0;

//--- <1>
			brOffs = bOffs;
			buffOffs = 0;
			brBytes = 1;
			// Command node covers only the first payload byte.
			itemNode = new SsTraceItemNode(2000, brOffs, brBytes);

			string cmdTitle = "";
			// The title comes from the entry's task code, not from the payload byte. For 0x02 the
			// fc4 data flags choose which request is being answered, e.g. cmdCode 0x02 with
			// dataType 0x03 gives "LS_ACC (PLOGI)". Any other code leaves the title empty.
			switch (cmdCode) {
				case 0x02: {
					cmdTitle = "LS_ACC (";
					if (dataType == 0x04) {
						cmdTitle += "FLOGI)";
					} else if (dataType == 0x51) {
						cmdTitle += "FDISC)";
					} else if (dataType == 0x03) {
						cmdTitle += "PLOGI)";
					} else {
						cmdTitle += "Unknown)";
					}
				} break;
				case 0x51: cmdTitle = "FDISC"; break;
				case 0x04: cmdTitle = "FLOGI"; break;
				case 0x03: cmdTitle = "PLOGI"; break;
			}

			// The hex value shown is payload byte 0, so the number and the title can disagree when
			// the buffer and the task code differ.
			itemNode.Text = "Command Code = 0x" + buffPayHead[buffOffs].ToString("X2") + " " + cmdTitle;
			payTitleNode.Nodes.Add(itemNode);

//--- <2> 
			brOffs = (bOffs + 4);
			// Common Service Parameters span payload bytes 4..19. Their child nodes hang on this
			// itemNode, not on payTitleNode.
			brBytes = 16;
			buffOffs = 4;
			itemNode = new SsTraceItemNode(TRACE_ITEM_TYPE_FC_ELS_LOGI_COMPARM_TITLE, brOffs, brBytes);
			itemNode.Text = "Common Service Parameters";
			payTitleNode.Nodes.Add(itemNode);

			// The bck* pair holds each child's offset and length, so brOffs keeps the parent's
			// start and children can be placed relative to it.
			SsTraceItemNode cmnParmNode = null;
			int bckBrOffs = 0;
			int bckBrBytes = 0;

//--- <2-1>
			bckBrOffs = brOffs;
			bckBrBytes = 2;
			buffOffs = 4;
			cmnParmNode = new SsTraceItemNode(TRACE_ITEM_TYPE_FC_ELS_LOGI_COMPARM_VER, bckBrOffs, bckBrBytes);
			// The two bytes are printed side by side, e.g. 0x20 and 0x20 give "0x2020".
			cmnParmNode.Text = "Version = 0x" + buffPayHead[buffOffs].ToString("X2") + buffPayHead[buffOffs + 1].ToString("X2");
			itemNode.Nodes.Add(cmnParmNode);

//--- <2-2>
			bckBrOffs = brOffs + 2;
			bckBrBytes = 2;
			buffOffs = 6;
			cmnParmNode = new SsTraceItemNode(TRACE_ITEM_TYPE_FC_ELS_LOGI_COMPARM_BB, bckBrOffs, bckBrBytes);
			cmnParmNode.Text = "BB Credit = 0x" + buffPayHead[buffOffs].ToString("X2") + buffPayHead[buffOffs + 1].ToString("X2");
			itemNode.Nodes.Add(cmnParmNode);

//--- <2-3> 
			bckBrOffs = brOffs + 4;
			bckBrBytes = 2;
			buffOffs = 8;
			cmnParmNode = new SsTraceItemNode(TRACE_ITEM_TYPE_FC_ELS_LOGI_COMPARM_FEATURE_TITLE, bckBrOffs, bckBrBytes);
			cmnParmNode.Text = "Common Features = 0x" + buffPayHead[buffOffs].ToString("X2") + buffPayHead[buffOffs + 1].ToString("X2");
			itemNode.Nodes.Add(cmnParmNode);

			SsTraceItemNode cmnFeatNode = null;
			// Bytes 8 and 9 go into the top 16 bits and the low 16 stay zero, so masks 0xFF000000
			// test byte 8 and 0x00FF0000 test byte 9. For example, bytes 0x88 0x00 give
			// 0x88000000, with bits 0x80000000 and 0x08000000 set.
			uint cmnFeatBits = ((uint)buffPayHead[buffOffs + 0]) * 0x1000000 + ((uint)buffPayHead[buffOffs + 1]) * 0x10000;
			string cmnFeatType;

//--- <2-3-1>
			cmnFeatNode = new SsTraceItemNode(TRACE_ITEM_TYPE_FC_ELS_LOGI_COMPARM_FEATURE_CIRO, bckBrOffs, bckBrBytes);
			cmnFeatType = "";
			// One bit, three labels: the meaning shown depends on the command and, for LS_ACC, on
			// the request it answers.
			if ((cmdCode == 0x04) || (cmdCode == 0x51)) {
				cmnFeatType = "Multiple N_Port_ID Support = ";
			} else if ((cmdCode == 0x03) || ((cmdCode == 0x02) && (dataType == 0x03))) {
				cmnFeatType = "Continuously Increasing RO = ";
			} else {
				cmnFeatType = "Clean Address = ";
			}

			cmnFeatNode.Text = cmnFeatType + ((cmnFeatBits & 0x80000000) > 0 ? "ON" : "OFF");
			cmnParmNode.Nodes.Add(cmnFeatNode);
//--- <2-3-2>
			cmnFeatNode = new SsTraceItemNode(TRACE_ITEM_TYPE_FC_ELS_LOGI_COMPARM_FEATURE_RNRO, bckBrOffs, bckBrBytes);
			cmnFeatType = "";
			if ((cmdCode == 0x03) || ((cmdCode == 0x02) && (dataType == 0x03))) {
				cmnFeatType = "Random Relative Offset = ";
			} else {
				cmnFeatType = "Virtual Fabric Bit = ";
			}
			cmnFeatNode.Text = cmnFeatType + ((cmnFeatBits & 0x40000000) > 0 ? "ON" : "OFF");
			cmnParmNode.Nodes.Add(cmnFeatNode);
//--- <2-3-3>
			cmnFeatNode = new SsTraceItemNode(TRACE_ITEM_TYPE_FC_ELS_LOGI_COMPARM_FEATURE_VVV, bckBrOffs, bckBrBytes);
			cmnFeatType = "";
			if ((cmdCode == 0x03) || (cmdCode == 0x04) || (cmdCode == 0x51) || ((cmdCode == 0x02) && (dataType == 0x03))) {
				cmnFeatType = "Valid Vendor Version Level = ";
			} else {
				cmnFeatType = "Multiple N_Port_ID Assignment = ";
			}
			cmnFeatNode.Text = cmnFeatType + ((cmnFeatBits & 0x20000000) > 0 ? "ON" : "OFF");
			cmnParmNode.Nodes.Add(cmnFeatNode);
//--- <2-3-4>
			cmnFeatNode = new SsTraceItemNode(TRACE_ITEM_TYPE_FC_ELS_LOGI_COMPARM_FEATURE_NF, bckBrOffs, bckBrBytes);
			cmnFeatType = "N_Port/F_Port = ";
			cmnFeatNode.Text = cmnFeatType + ((cmnFeatBits & 0x10000000) > 0 ? "F_Port" : "N_Port");
			cmnParmNode.Nodes.Add(cmnFeatNode);
//--- <2-3-5>
			cmnFeatNode = new SsTraceItemNode(TRACE_ITEM_TYPE_FC_ELS_LOGI_COMPARM_FEATURE_BBM, bckBrOffs, bckBrBytes);
			cmnFeatType = "";
			if ((cmdCode == 0x03) || (cmdCode == 0x04) || (cmdCode == 0x51) || ((cmdCode == 0x02) && (dataType == 0x03))) {
				cmnFeatType = "BB_Credit Management = ";
			} else {
				cmnFeatType = "Name Server Session Started = ";
			}
			cmnFeatNode.Text = cmnFeatType + ((cmnFeatBits & 0x08000000) > 0 ? "ON" : "OFF");
			cmnParmNode.Nodes.Add(cmnFeatNode);
//--- <2-3-6>
			cmnFeatNode = new SsTraceItemNode(TRACE_ITEM_TYPE_FC_ELS_LOGI_COMPARM_FEATURE_NSSB, bckBrOffs, bckBrBytes);
			cmnFeatType = "";
			// cmdCode 0x02 alone is enough here, so every LS_ACC gets the E_D_TOV label whatever
			// dataType is.
			if ((cmdCode == 0x03) || (cmdCode == 0x02)) {
				cmnFeatType = "E_D_TOV Resolution = ";
			} else {
				cmnFeatType = "Name Server Session Begin = ";
			}
			cmnFeatNode.Text = cmnFeatType + ((cmnFeatBits & 0x04000000) > 0 ? "ON" : "OFF");
			cmnParmNode.Nodes.Add(cmnFeatNode);
//--- <2-3-7>
			cmnFeatNode = new SsTraceItemNode(TRACE_ITEM_TYPE_FC_ELS_LOGI_COMPARM_FEATURE_BRCT, bckBrOffs, bckBrBytes);
			cmnFeatType = "";
			// Only an LS_ACC to FLOGI or FDISC gets a label. For every other case the label stays
			// empty and the node built above is never added.
			if (cmdCode == 0x02) {
				if ((dataType == 0x04) || (dataType == 0x51)) {
					cmnFeatType = "Broadcast Supported by Fabric = ";
				}
			}
			if (cmnFeatType != "") {
				cmnFeatNode.Text = cmnFeatType + ((cmnFeatBits & 0x01000000) > 0 ? "ON" : "OFF");
				cmnParmNode.Nodes.Add(cmnFeatNode);
			}
//--- <2-3-8>
			cmnFeatNode = new SsTraceItemNode(TRACE_ITEM_TYPE_FC_ELS_LOGI_COMPARM_FEATURE_QDB, bckBrOffs, bckBrBytes);
			cmnFeatType = "Query Data Buffer Conditions = ";
			cmnFeatNode.Text = cmnFeatType + ((cmnFeatBits & 0x00400000) > 0 ? "ON" : "OFF");
			cmnParmNode.Nodes.Add(cmnFeatNode);
//--- <2-3-9>
			cmnFeatNode = new SsTraceItemNode(TRACE_ITEM_TYPE_FC_ELS_LOGI_COMPARM_FEATURE_CLCK, bckBrOffs, bckBrBytes);
			cmnFeatType = "Clock Synchronization Primitive Capable = ";
			cmnFeatNode.Text = cmnFeatType + ((cmnFeatBits & 0x00100000) > 0 ? "ON" : "OFF");
			cmnParmNode.Nodes.Add(cmnFeatNode);
//--- <2-3-10>
			cmnFeatNode = new SsTraceItemNode(TRACE_ITEM_TYPE_FC_ELS_LOGI_COMPARM_FEATURE_RTTOV, bckBrOffs, bckBrBytes);
			cmnFeatType = "R_T_TOV Value = ";
			cmnFeatNode.Text = cmnFeatType + ((cmnFeatBits & 0x00080000) > 0 ? "ON" : "OFF");
			cmnParmNode.Nodes.Add(cmnFeatNode);
//--- <2-3-11>
			cmnFeatNode = new SsTraceItemNode(TRACE_ITEM_TYPE_FC_ELS_LOGI_COMPARM_FEATURE_DHD, bckBrOffs, bckBrBytes);
			cmnFeatType = "Dynamic Half Duplex Supported = ";
			cmnFeatNode.Text = cmnFeatType + ((cmnFeatBits & 0x00040000) > 0 ? "ON" : "OFF");
			cmnParmNode.Nodes.Add(cmnFeatNode);
//--- <2-3-12>
			cmnFeatNode = new SsTraceItemNode(TRACE_ITEM_TYPE_FC_ELS_LOGI_COMPARM_FEATURE_SEQCNT, bckBrOffs, bckBrBytes);
			// SEQ_CNT is shown only for PLOGI and its LS_ACC; otherwise the label stays empty and
			// the node is dropped.
			cmnFeatType = "";
			if ((cmdCode == 0x03) || ((cmdCode == 0x02) && (dataType == 0x03))) {
				cmnFeatType = "SEQ_CNT = ";
			}
			if (cmnFeatType != "") {
				cmnFeatNode.Text = cmnFeatType + ((cmnFeatBits & 0x00020000) > 0 ? "ON" : "OFF");
				cmnParmNode.Nodes.Add(cmnFeatNode);
			}
//--- <2-3-13>
			cmnFeatNode = new SsTraceItemNode(TRACE_ITEM_TYPE_FC_ELS_LOGI_COMPARM_FEATURE_PAYB, bckBrOffs, bckBrBytes);
			cmnFeatType = "Payload Bit = ";
			cmnFeatNode.Text = cmnFeatType + ((cmnFeatBits & 0x00010000) > 0 ? "ON" : "OFF");
			cmnParmNode.Nodes.Add(cmnFeatNode);

//--- <2-4>
			bckBrOffs = brOffs + 6;
			bckBrBytes = 1;
			buffOffs = 10;
			cmnParmNode = new SsTraceItemNode(TRACE_ITEM_TYPE_FC_ELS_LOGI_COMPARM_BBSCN, bckBrOffs, bckBrBytes);
			// BB_SC_N is the upper nibble of byte 10, printed as one hex digit. For example, byte
			// 0x38 gives "0x3".
			byte bbScN = (byte)((buffPayHead[buffOffs] & 0xF0) >> 4);
			cmnParmNode.Text = "BB_SC_N = 0x" + bbScN.ToString("X");
			itemNode.Nodes.Add(cmnParmNode);

//--- <2-5>
			bckBrOffs = brOffs + 6;
			bckBrBytes = 2;
			buffOffs = 10;
			cmnParmNode = new SsTraceItemNode(TRACE_ITEM_TYPE_FC_ELS_LOGI_COMPARM_BBRECV, bckBrOffs, bckBrBytes);
			// The receive size joins the lower nibble of byte 10 with byte 11. For example, 0x08
			// and 0x40 give "0x" + "8" + "40" = "0x840".
			byte recvBbH = (byte)((buffPayHead[buffOffs] & 0x0F));
			byte recvBbL = buffPayHead[buffOffs + 1];
			cmnParmNode.Text = "BB Recv Data Size = 0x" + recvBbH.ToString("X") + recvBbL.ToString("X2");
			itemNode.Nodes.Add(cmnParmNode);

//--- <2-6>
			bckBrOffs = brOffs + 8;
			bckBrBytes = 2;
			buffOffs = 12;
			// Only byte 13 is read and the high part is forced to 0, so the text always starts
			// "0x00". For example, byte 13 = 0xFF shows "0x00FF".
			if ((cmdCode == 0x03) || ((cmdCode == 0x02) && (dataType == 0x03))) {
				cmnParmNode = new SsTraceItemNode(TRACE_ITEM_TYPE_FC_ELS_LOGI_COMPARM_CONSEQ, bckBrOffs, bckBrBytes);
				recvBbH = 0;
				recvBbL = buffPayHead[buffOffs + 1];
				cmnParmNode.Text = "Nx_Port Total Concurrent Sequences = 0x" + recvBbH.ToString("X2") + recvBbL.ToString("X2");
				itemNode.Nodes.Add(cmnParmNode);
			}

//--- <2-7>
			bckBrOffs = brOffs + 10;
			bckBrBytes = 2;
			buffOffs = 14;
			// Bytes 14..15 are read in full here, printed high byte first.
			if ((cmdCode == 0x03) || ((cmdCode == 0x02) && (dataType == 0x03))) {
				cmnParmNode = new SsTraceItemNode(TRACE_ITEM_TYPE_FC_ELS_LOGI_COMPARM_CONSEQ, bckBrOffs, bckBrBytes);
				recvBbH = buffPayHead[buffOffs];
				recvBbL = buffPayHead[buffOffs + 1];
				cmnParmNode.Text = "Relative Offset by Info Cat = 0x" + recvBbH.ToString("X2") + recvBbL.ToString("X2");
				itemNode.Nodes.Add(cmnParmNode);
			}

//--- <2-8>
			bckBrOffs = brOffs + 8;
			bckBrBytes = 4;
			buffOffs = 12;
			// R_A_TOV reads payload bytes 12..15, the same bytes as the two PLOGI-only fields
			// above. The conditions never hold together, so each payload shows one reading of
			// those bytes.
			if (cmdCode == 0x02) {
				if ((dataType == 0x04) || (dataType == 0x51)) {
					cmnParmNode = new SsTraceItemNode(TRACE_ITEM_TYPE_FC_ELS_LOGI_COMPARM_RATOV, bckBrOffs, bckBrBytes);
					byte rApH = buffPayHead[buffOffs];
					byte rApL = buffPayHead[buffOffs + 1];
					byte rApExH = buffPayHead[buffOffs + 2];
					byte rApExL = buffPayHead[buffOffs + 3];
					cmnParmNode.Text = "R_A_TOV = 0x" + rApH.ToString("X2") + rApL.ToString("X2") + rApExH.ToString("X2") + rApExL.ToString("X2");
					itemNode.Nodes.Add(cmnParmNode);
				}
			}

//--- <2-9>
			bckBrOffs = brOffs + 12;
			bckBrBytes = 4;
			buffOffs = 16;
			// E_D_TOV (bytes 16..19) is shown for PLOGI and for any LS_ACC, but not for FLOGI or
			// FDISC requests.
			if ((cmdCode == 0x03) || (cmdCode == 0x02)) {
				cmnParmNode = new SsTraceItemNode(TRACE_ITEM_TYPE_FC_ELS_LOGI_COMPARM_EDTOV, bckBrOffs, bckBrBytes);
				recvBbH = buffPayHead[buffOffs];
				recvBbL = buffPayHead[buffOffs + 1];
				byte recvBbExH = buffPayHead[buffOffs + 2];
				byte recvBbExL = buffPayHead[buffOffs + 3];
				cmnParmNode.Text = "E_D_TOV = 0x" + recvBbH.ToString("X2") + recvBbL.ToString("X2") + recvBbExH.ToString("X2") + recvBbExL.ToString("X2");
				itemNode.Nodes.Add(cmnParmNode);
			}

//--- <3> Port Name
			brOffs = (bOffs + 20);
			buffOffs = 20;
			brBytes = 8;
			itemNode = new SsTraceItemNode(TRACE_ITEM_TYPE_FC_ELS_LOGI_PORT_NAME, brOffs, brBytes);
			byte[] portWwnB = new byte[8];
			// Port name is payload bytes 20..27, passed as an 8-byte array to
			// SsConst.ssWwnToString.
			Array.Copy(buffPayHead, buffOffs, portWwnB, 0, 8);
			itemNode.Text = "Port Name = " + SsConst.ssWwnToString(portWwnB);
			payTitleNode.Nodes.Add(itemNode);

//--- <4> WWN
			brOffs = (bOffs + 28);
			buffOffs = 28;
			brBytes = 8;
			itemNode = new SsTraceItemNode(TRACE_ITEM_TYPE_FC_ELS_LOGI_NODE_NAME, brOffs, brBytes);
			// portWwnB is refilled with bytes 28..35; the port-name text is already built, so
			// overwriting it does not change that node.
			Array.Copy(buffPayHead, buffOffs, portWwnB, 0, 8);
			itemNode.Text = "Node/Fabric Name = " + SsConst.ssWwnToString(portWwnB);
			payTitleNode.Nodes.Add(itemNode);

//--- <5>
			brOffs = (bOffs + 36);
			buffOffs = 36;
			brBytes = 16;
			// The Class 1 and Class 2 nodes are labels covering 16 bytes each; nothing inside them
			// is decoded.
			itemNode = new SsTraceItemNode(TRACE_ITEM_TYPE_FC_ELS_LOGI_CLASS_1_TITLE, brOffs, brBytes);
			itemNode.Text = "Class 1 Service Parameters (Not Supported)";
			payTitleNode.Nodes.Add(itemNode);

//--- <6>
			brOffs = (bOffs + 52);
			buffOffs = 52;
			brBytes = 16;
			itemNode = new SsTraceItemNode(TRACE_ITEM_TYPE_FC_ELS_LOGI_CLASS_2_TITLE, brOffs, brBytes);
			itemNode.Text = "Class 2 Service Parameters (Not Supported)";
			payTitleNode.Nodes.Add(itemNode);

//--- <7>
			brOffs = (bOffs + 68);
			buffOffs = 68;
			brBytes = 16;
			itemNode = new SsTraceItemNode(TRACE_ITEM_TYPE_FC_ELS_LOGI_CLASS_3_TITLE, brOffs, brBytes);
			itemNode.Text = "Class 3 Service Parameters";
			payTitleNode.Nodes.Add(itemNode);

			// Service options (bytes 68..71) and the next word (bytes 72..75) are assembled
			// big-endian. For example, 0x80 0x00 0x00 0x00 gives 0x80000000, which sets Class
			// Validity.
			uint class3SvcOpt = ((uint)buffPayHead[buffOffs + 0]) * 0x1000000 + ((uint)buffPayHead[buffOffs + 1]) * 0x10000
								+ ((uint)buffPayHead[buffOffs + 2]) * 0x100 + ((uint)buffPayHead[buffOffs + 3]);
			uint class3InitCrtl = ((uint)buffPayHead[buffOffs + 4]) * 0x1000000 + ((uint)buffPayHead[buffOffs + 5]) * 0x10000
								+ ((uint)buffPayHead[buffOffs + 6]) * 0x100 + ((uint)buffPayHead[buffOffs + 7]);
			// These eight bytes run to payload byte 83, the furthest index read anywhere in this
			// method.
			byte class3RecpCtl0 = buffPayHead[buffOffs + 8];
			byte class3RecpCtl1 = buffPayHead[buffOffs + 9];
			byte class3RecpCtl2 = buffPayHead[buffOffs + 10];
			byte class3RecpCtl3 = buffPayHead[buffOffs + 11];
			byte class3RecpCtl4 = buffPayHead[buffOffs + 12];
			byte class3RecpCtl5 = buffPayHead[buffOffs + 13];
			byte class3RecpCtl6 = buffPayHead[buffOffs + 14];
			byte class3RecpCtl7 = buffPayHead[buffOffs + 15];

			bckBrOffs = (bOffs + 68);
			bckBrBytes = 1;
//--- <7-1> Validity
			cmnParmNode = new SsTraceItemNode(TRACE_ITEM_TYPE_FC_ELS_LOGI_C3_VALIDITY, bckBrOffs, bckBrBytes);
			cmnFeatType = "Class Validity = ";
			cmnParmNode.Text = cmnFeatType + ((class3SvcOpt & 0x80000000u) > 0u ? "Supported" : "Not Supported");
			itemNode.Nodes.Add(cmnParmNode);
//--- <7-2> Seq Delivery
			bckBrOffs = (bOffs + 68);
			bckBrBytes = 2;
			// The test uses cmdCode or dataType alone, so any entry whose task code or data flags
			// is 0x04 or 0x51 shows Sequential Delivery.
			if ((cmdCode == 0x04) || (cmdCode == 0x51) || (dataType == 0x04) || (dataType == 0x51)) {
				cmnParmNode = new SsTraceItemNode(TRACE_ITEM_TYPE_FC_ELS_LOGI_C3_SEQ_DELI, bckBrOffs, bckBrBytes);
				cmnFeatType = "(SERV OPTS) Sequential Delivery = ";
				cmnParmNode.Text = cmnFeatType + ((class3SvcOpt & 0x08000000u) > 0u ? "ON" : "OFF");
				itemNode.Nodes.Add(cmnParmNode);
			}
//--- <7-3> Priority/Preemption
			cmnParmNode = new SsTraceItemNode(TRACE_ITEM_TYPE_FC_ELS_LOGI_C3_PRIORITY, bckBrOffs, bckBrBytes);
			cmnFeatType = "(SERV OPTS) Priority/Preemption = ";
			cmnParmNode.Text = cmnFeatType + ((class3SvcOpt & 0x00800000u) > 0u ? "ON" : "OFF");
			itemNode.Nodes.Add(cmnParmNode);
//--- <7-4> Preference
			cmnParmNode = new SsTraceItemNode(TRACE_ITEM_TYPE_FC_ELS_LOGI_C3_PREF, bckBrOffs, bckBrBytes);
			cmnFeatType = "(SERV OPTS) Preference = ";
			cmnParmNode.Text = cmnFeatType + ((class3SvcOpt & 0x00400000u) > 0u ? "ON" : "OFF");
			itemNode.Nodes.Add(cmnParmNode);
//--- <7-5> DifferSys
			cmnParmNode = new SsTraceItemNode(TRACE_ITEM_TYPE_FC_ELS_LOGI_C3_DIFF_SERV, bckBrOffs, bckBrBytes);
			cmnFeatType = "(SERV OPTS) DiffServ QoS = ";
			cmnParmNode.Text = cmnFeatType + ((class3SvcOpt & 0x00200000u) > 0u ? "ON" : "OFF");
			itemNode.Nodes.Add(cmnParmNode);
//--- <7-6> FC_clock_Sync
			bckBrOffs = (bOffs + 68 + 2);
			bckBrBytes = 2;
			cmnParmNode = new SsTraceItemNode(TRACE_ITEM_TYPE_FC_ELS_LOGI_C3_INIT_CLOCK, bckBrOffs, bckBrBytes);
			cmnFeatType = "(INIT CTRL) Clock Sync ELS = ";
			cmnParmNode.Text = cmnFeatType + ((class3SvcOpt & 0x00000010u) > 0u ? "ON" : "OFF");
			itemNode.Nodes.Add(cmnParmNode);
//--- <8-1> Error Policy
			bckBrOffs = (bOffs + 68 + 4);
			bckBrBytes = 2;
			if ((cmdCode == 0x03) || ((cmdCode == 0x02) && (dataType == 0x03))) {
				cmnParmNode = new SsTraceItemNode(TRACE_ITEM_TYPE_FC_ELS_LOGI_C3_ERR_POLICY, bckBrOffs, bckBrBytes);
				cmnFeatType = "(RECP CTRL) Error Policy Support = ";
				bool isPolicyA = ((class3InitCrtl & 0x10000000u) > 0u ? true : false);
				bool isPolicyB = ((class3InitCrtl & 0x08000000u) > 0u ? true : false);
				if ((isPolicyA == false) && (isPolicyB == false)) {
					cmnFeatType += "Only Discard";
				} else if ((isPolicyA == true) && (isPolicyB == false)) {
					cmnFeatType += "Both Discard and Process";
				} else {
					cmnFeatType += "Reserved";
				}
				cmnParmNode.Text = cmnFeatType;
				itemNode.Nodes.Add(cmnParmNode);
			}
//--- <8-2> Category
			bckBrOffs = (bOffs + 68 + 4);
			bckBrBytes = 2;
			if ((cmdCode == 0x03) || ((cmdCode == 0x02) && (dataType == 0x03))) {
				cmnParmNode = new SsTraceItemNode(TRACE_ITEM_TYPE_FC_ELS_LOGI_C3_CAT_SEQ, bckBrOffs, bckBrBytes);
				cmnFeatType = "(RECP CTRL) Categories per Sequence = ";
				// The two low bits of byte 72 form a code: 00 gives "1", 01 gives "2", 11 gives
				// "More Than 2", 10 gives "Reserved". For example, byte 72 = 0x03 gives "More Than
				// 2".
				bool catSeq1 = ((class3InitCrtl & 0x02000000u) > 0u ? true : false);
				bool catSeq0 = ((class3InitCrtl & 0x01000000u) > 0u ? true : false);
				if ((catSeq1 == false) && (catSeq0 == false)) {
					cmnFeatType += "1";
				} else if ((catSeq1 == false) && (catSeq0 == true)) {
					cmnFeatType += "2";
				} else if ((catSeq1 == true) && (catSeq0 == true)) {
					cmnFeatType += "More Than 2";
				} else {
					cmnFeatType += "Reserved";
				}
				cmnParmNode.Text = cmnFeatType;
				itemNode.Nodes.Add(cmnParmNode);
			}
//--- <8-3> FC_Rec_clock_Sync
			bckBrOffs = (bOffs + 68 + 4);
			bckBrBytes = 2;
			cmnParmNode = new SsTraceItemNode(TRACE_ITEM_TYPE_FC_ELS_LOGI_C3_RECP_CLOCK, bckBrOffs, bckBrBytes);
			cmnFeatType = "(RECP CTRL) Clock Sync ELS = ";
			// Mask 0x00080000 tests bit 3 of byte 73, inside the highlighted bytes 72..73.
			cmnParmNode.Text = cmnFeatType + ((class3InitCrtl & 0x00080000u) > 0u ? "ON" : "OFF");
			itemNode.Nodes.Add(cmnParmNode);
//--- <9>
			bckBrOffs = (bOffs + 68 + 6);
			bckBrBytes = 2;
			if ((cmdCode == 0x03) || ((cmdCode == 0x02) && (dataType == 0x03))) {
				cmnParmNode = new SsTraceItemNode(TRACE_ITEM_TYPE_FC_ELS_LOGI_C3_RECV_SIZE, bckBrOffs, bckBrBytes);
				// buffOffs is still 68, so this joins the low nibble of byte 74 with byte 75. For
				// example, 0x08 and 0x00 give "0x800".
				byte recvSizeH = (byte)(buffPayHead[buffOffs + 6] & 0x0F);
				byte recvSizeL = buffPayHead[buffOffs + 7];
				cmnParmNode.Text = "Recv Data Field Size = 0x" + recvSizeH.ToString("X") + recvSizeL.ToString("X2");
				itemNode.Nodes.Add(cmnParmNode);
			}

//--- <10>
			bckBrOffs = (bOffs + 68 + 9);
			bckBrBytes = 1;
			if ((cmdCode == 0x03) || ((cmdCode == 0x02) && (dataType == 0x03))) {
				cmnParmNode = new SsTraceItemNode(TRACE_ITEM_TYPE_FC_ELS_LOGI_C3_CON_CURR_SEQ, bckBrOffs, bckBrBytes);
				// Byte 77, the single byte highlighted at 68 + 9.
				cmnParmNode.Text = "Concurrent Sequences = 0x" + buffPayHead[buffOffs + 9].ToString("X2"); 
				itemNode.Nodes.Add(cmnParmNode);
			}

//--- <11>
			bckBrOffs = (bOffs + 68 + 13);
			bckBrBytes = 1;
			if ((cmdCode == 0x03) || ((cmdCode == 0x02) && (dataType == 0x03))) {
				cmnParmNode = new SsTraceItemNode(TRACE_ITEM_TYPE_FC_ELS_LOGI_C3_OPEN_SEQ, bckBrOffs, bckBrBytes);
				// Byte 81, the single byte highlighted at 68 + 13.
				cmnParmNode.Text = "Open Sequences per Exchange = 0x" + buffPayHead[buffOffs + 13].ToString("X2"); 
				itemNode.Nodes.Add(cmnParmNode);
			}
//--- <13>
			brOffs = (bOffs + 84);
			buffOffs = 84;
			brBytes = 16;
			// The Class 4 and Vendor Version nodes are labels only; bytes 84..115 are never read,
			// so the payload length needs to cover them only for highlighting.
			itemNode = new SsTraceItemNode(TRACE_ITEM_TYPE_FC_ELS_LOGI_CLASS_4_TITLE, brOffs, brBytes);
			itemNode.Text = "Class 4 Service Parameters (Not Supported)";
			payTitleNode.Nodes.Add(itemNode);

//--- <14> Vendor Version
			brOffs = (bOffs + 100);
			buffOffs = 100;
			brBytes = 16;
			itemNode = new SsTraceItemNode(TRACE_ITEM_TYPE_FC_ELS_LOGI_VEN_VER_INFO, brOffs, brBytes);
			itemNode.Text = "Vendor Version Info";
			payTitleNode.Nodes.Add(itemNode);
		}

//--------------//
//-- TRC only --//
		private void treeView_trace_entry_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e) {

			// Clicking the entry whose detail is already shown returns at once, so the detail tree
			// is not rebuilt for it. (Under mono the clicked node is already the selected one when
			// this event comes, so the selection cannot tell.)
			if (object.ReferenceEquals(prevSelectedTraceEntryNode, e.Node)) return;

			// Before the new selection is styled, the earlier entry is put back to the entry
			// tree's normal look (light yellow, regular font).
			if (prevSelectedTraceEntryNode != null) {
				prevSelectedTraceEntryNode.ForeColor = SystemColors.WindowText;
				prevSelectedTraceEntryNode.BackColor = Color.FromArgb(255, 255, 192);
				prevSelectedTraceEntryNode.NodeFont = new Font("Courier New", 8.25f, FontStyle.Regular, GraphicsUnit.Point, ((System.Byte)(0)));
			}

			// Selection is set explicitly. A null node returns after the old entry was restored,
			// and prevSelectedTraceEntryNode still points to it.
			treeView_trace_entry.SelectedNode = e.Node;
			if(e.Node == null) return;

			// Every node in the entry tree must be an SsTraceEntryNode; any other node type makes
			// this cast throw InvalidCastException.
			SsTraceEntryNode selectedNode = (SsTraceEntryNode)e.Node;
			prevSelectedTraceEntryNode = selectedNode;

			selectedNode.ForeColor = Color.Blue;
			selectedNode.BackColor = Color.Yellow;
			selectedNode.NodeFont
				= new Font("Courier New", 8.25f, FontStyle.Bold | FontStyle.Italic, GraphicsUnit.Point, ((System.Byte)(0)));

			// The detail tree is rebuilt only after the new entry is remembered and styled.
			traceCommon_loadTraceItems(selectedNode);
		}

//--------------//
//-- TRC only --//
		private void treeView_trace_entry_KeyUp(object sender, KeyEventArgs e) {

			// Any key release with a selection reaches here, including keys that leave the
			// selection unchanged. There is no same-node check as in the click handler, so the
			// detail tree is rebuilt each time; when the node is unchanged it is restored and
			// restyled in turn and ends up styled as selected.
			if(treeView_trace_entry.SelectedNode == null) return;

			if (prevSelectedTraceEntryNode != null) {
				prevSelectedTraceEntryNode.ForeColor = SystemColors.WindowText;
				prevSelectedTraceEntryNode.BackColor = Color.FromArgb(255, 255, 192);
				prevSelectedTraceEntryNode.NodeFont = new Font("Courier New", 8.25f, FontStyle.Regular, GraphicsUnit.Point, ((System.Byte)(0)));
			}

			SsTraceEntryNode selectedNode = (SsTraceEntryNode)treeView_trace_entry.SelectedNode;
			prevSelectedTraceEntryNode = selectedNode;

			selectedNode.ForeColor = Color.Blue;
			selectedNode.BackColor = Color.Yellow;
			selectedNode.NodeFont
				= new Font("Courier New", 8.25f, FontStyle.Bold | FontStyle.Italic, GraphicsUnit.Point, ((System.Byte)(0)));

			traceCommon_loadTraceItems(selectedNode);
		}

//--------------//
//-- TRC only --//
		private void traceCommon_highLightHexAscii(SsTraceEntryNode entryNode, SsTraceItemNode itemNode) {

			// Painting all text light green clears any earlier yellow highlight before the new
			// range is chosen.
			richTextBox_trace_hex.SelectAll();
			richTextBox_trace_ascii.SelectAll();

			richTextBox_trace_hex.SelectionBackColor = Color.FromArgb(192, 255, 192);
			richTextBox_trace_ascii.SelectionBackColor = Color.FromArgb(192, 255, 192);

			richTextBox_trace_hex.DeselectAll();
			richTextBox_trace_ascii.DeselectAll();

			// The item offset is absolute in m_traceBuff, the same space as the loop index i,
			// because the node builders add the payload start.
			int itemStOffs = itemNode.m_itemOffset;
			int itemBytes = itemNode.m_itemByteLen;

			int asciiStOffs = 0;
			int asciiLen = 0;

			int asciiDispPos = 0;
			int hexStOffs = 0;

			int hexLen = 0;
			int hexDispPos = 0;

			bool isHiLiteStarted = false;
			int itemTraced = 0;

//--- Read from the header
			SsTraceEntry traceEntry = entryNode.m_entry;
			// The loop redoes the dump layout byte by byte: two hex digits per byte, one space
			// between bytes, two spaces after every 4th byte, and a newline after every 16th. The
			// ASCII box has one character per byte plus the newline. The counted positions match
			// the boxes only if their text uses this same layout.
			string addrRow = "0000";
			string hexRow = "";
			string asciiRow = "";
			for (int i = 0; i < traceEntry.m_actualLen; i++) {
				// Highlighting starts when byte i is the item's first byte; the current display
				// positions become the selection starts.
				if (itemStOffs == i) {
					isHiLiteStarted = true;
					asciiStOffs = asciiDispPos;
					hexStOffs = hexDispPos;
				}
				// The end check runs before byte i is counted, so exactly itemBytes bytes are
				// covered. A zero-length item starts and stops on the same byte and selects
				// nothing. An offset at or past m_actualLen never starts, so selections stay at
				// (0, 0).
				if (itemBytes == itemTraced) {
					isHiLiteStarted = false;
					itemTraced = 0;
				}

				byte buffEach = traceEntry.m_traceBuff[i];
				hexRow += buffEach.ToString("X2");
				// Bytes outside printable ASCII 0x20..0x7E show as '.', one character each, so
				// ASCII positions stay one per byte.
				if ((buffEach >= 0x20) && (buffEach <= 0x7E)) {
					asciiRow += Convert.ToChar(buffEach);
				} else {
					asciiRow += ".";
				}

				if (isHiLiteStarted == true) {
					asciiLen++;
					hexLen += 2;
				}

				asciiDispPos += 1;
				hexDispPos += 2;

				if (isHiLiteStarted == true) itemTraced++;

				// At a row end the newline counts toward the selection without the remaining-bytes
				// check, so an item ending on a row's 16th byte also selects that newline.
				if (((i + 1) % 16) == 0) {
					addrRow += ("\n" + (i + 1).ToString("X4"));
					hexRow += "\n";
					asciiRow += "\n";

					if (isHiLiteStarted == true) {
						asciiLen++;
						hexLen++;
					}

					asciiDispPos += 1;
					hexDispPos += 1;

				} else if (((i + 1) % 4) == 0) {
					hexRow += "  ";

					// The separator after a byte is added to the selection only while item bytes
					// remain, so the highlight stops at the last hex digit. For an item at offset
					// 4 with length 2, hexStOffs is 13 and hexLen is 2 + 1 + 2 = 5, which covers
					// "XX XX".
					if (isHiLiteStarted == true && itemTraced < itemBytes) {
						hexLen += 2;
					}

					hexDispPos += 2;
				} else {
					hexRow += " ";

					if (isHiLiteStarted == true && itemTraced < itemBytes) {
						hexLen += 1;
					}

					hexDispPos += 1;
				}
			}

			// Selecting the counted ranges and painting them yellow leaves the rest of the text in
			// the light green set above.
			richTextBox_trace_hex.Select(hexStOffs, hexLen);
			richTextBox_trace_hex.SelectionBackColor = Color.Yellow;

			richTextBox_trace_ascii.Select(asciiStOffs, asciiLen);
			richTextBox_trace_ascii.SelectionBackColor = Color.Yellow;
		}

//--------------//
//-- TRC only --//
		private void treeView_trace_detail_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e) {

			// Clicking the detail node that is already highlighted returns at once, so its bytes
			// are not recomputed.
			if (object.ReferenceEquals(prevSelectedTraceItemNode, e.Node)) return;

			if (prevSelectedTraceItemNode != null) {
				prevSelectedTraceItemNode.ForeColor = SystemColors.WindowText;
				// The earlier detail node goes back to the detail tree's normal look (light blue,
				// regular font).
				prevSelectedTraceItemNode.BackColor = Color.FromArgb(192, 192, 255);
				prevSelectedTraceItemNode.NodeFont = new Font("Courier New", 8.25f, FontStyle.Regular, GraphicsUnit.Point, ((System.Byte)(0)));
			}

			treeView_trace_detail.SelectedNode = e.Node;
			if(e.Node == null) return;

			// Every node in the detail tree must be an SsTraceItemNode, because its offset and
			// length feed the highlighter.
			SsTraceItemNode selectedNode = (SsTraceItemNode)e.Node;
			prevSelectedTraceItemNode = selectedNode;

			selectedNode.ForeColor = Color.Blue;
			selectedNode.BackColor = Color.Yellow;
			selectedNode.NodeFont
				= new Font("Courier New", 8.25f, FontStyle.Bold | FontStyle.Italic, GraphicsUnit.Point, ((System.Byte)(0)));

			// The bytes come from the entry currently selected in the entry tree. With no selected
			// entry the item is styled but nothing is highlighted.
			SsTraceEntryNode entryNode = (SsTraceEntryNode)treeView_trace_entry.SelectedNode;
			if (entryNode != null) {
				traceCommon_highLightHexAscii(entryNode, selectedNode);
			}
		}
	} // end of SsConsoleEngCtrlPanel
}
