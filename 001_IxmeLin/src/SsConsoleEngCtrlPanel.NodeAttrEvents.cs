/*
 * Handles selection in the SAN node attribute tree and derives port identifiers for simulated SAN
 * nodes. The mouse and key handlers share prevSelectedAttrListNode: each restores the previously
 * highlighted node's style, highlights the new node, then passes it to
 * nodeLoad_sanNodeAttrSelected. The nodeConfig_* helpers split a node's 24-bit m_vendorId into
 * three bytes and place them into each port's burn-in MAC, WWPN and WWNN, with a layout that
 * depends on whether the node is a DEVICE or a SW. NPIV entries under a port get WWPNs derived
 * from the port WWPN plus their list index, and host ids from the port's position.
 * nodeConfig_sanityCheckForOfflineOp gates offline edits on lock, load, save and engine state.
 */
using System;
using System.Threading;
using System.Diagnostics;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;
using SimSANs_v4_Common;

namespace IxmeLin
{
	public partial class SsConsoleEngCtrlPanel : Form
	{
		#region Event Handlers
		/// <summary>
		/// Restores the style of the last highlighted node before changing the selection, so at
		/// most one node shows the blue-on-yellow bold italic look at a time.
		/// </summary>
		private void treeView_node_attrList_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
		{
			if (this.prevSelectedAttrListNode != null)
			{
				// m_foreColor holds the node's own text color, so restoring from it undoes the
				// blue highlight without losing a per-node color.
				this.prevSelectedAttrListNode.ForeColor = this.prevSelectedAttrListNode.m_foreColor;
				this.prevSelectedAttrListNode.BackColor = SystemColors.Window;
				this.prevSelectedAttrListNode.NodeFont = new Font("Courier New", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
			}

			this.treeView_node_attrList.SelectedNode = e.Node;

			if (e.Node == null)
			{
				return;
			}

			// Every node in this tree must be an SsSanNodeTreeNode, or this cast throws.
			SsSanNodeTreeNode node = (SsSanNodeTreeNode)e.Node;
			// Remembered here so the next click or key press can undo this highlight.
			this.prevSelectedAttrListNode = node;
			node.ForeColor = Color.Blue;
			node.BackColor = Color.Yellow;
			node.NodeFont = new Font("Courier New", 8.25F, FontStyle.Bold | FontStyle.Italic, GraphicsUnit.Point, ((byte)(0)));

			this.nodeLoad_sanNodeAttrSelected(node);
		}

		/// <summary>
		/// Keyboard counterpart of the click handler: after arrow keys move the selection, it
		/// applies the same restore, highlight and load steps to the tree's SelectedNode.
		/// </summary>
		private void treeView_node_attrList_KeyUp(object sender, KeyEventArgs e)
        {
			// With no selection there is nothing to highlight, and the previous highlight is left
			// as it is.
			if (this.treeView_node_attrList.SelectedNode == null)
			{
				return;
			}

			if (this.prevSelectedAttrListNode != null)
			{
				this.prevSelectedAttrListNode.ForeColor = this.prevSelectedAttrListNode.m_foreColor;
				this.prevSelectedAttrListNode.BackColor = SystemColors.Window;
				this.prevSelectedAttrListNode.NodeFont = new Font("Courier New", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
			}

			SsSanNodeTreeNode node = (SsSanNodeTreeNode)this.treeView_node_attrList.SelectedNode;
			this.prevSelectedAttrListNode = node;
			node.ForeColor = Color.Blue;
			node.BackColor = Color.Yellow;
			node.NodeFont = new Font("Courier New", 8.25F, FontStyle.Bold | FontStyle.Italic, GraphicsUnit.Point, ((byte)(0)));

			this.nodeLoad_sanNodeAttrSelected(node);
		}
		#endregion Event Handlers

		#region Recompute (Subs)

		/// <summary>
		/// Rebuilds an existing port's MAC, WWPN and WWNN from the node's vendor id and its node,
		/// adapter and port indices. It then rewrites every NPIV entry's MAC, symbolic name and
		/// WWPN so they match the new port WWPN.
		/// </summary>
		private void nodeConfig_setPortWwnAndMac(SsOneNode entity, SsOneNodeAdapt adapt, SsOneNodeAdaptPort port)
		{
			// Splits the vendor id into three bytes; for example, 0x123456 gives ven1 = 0x12, ven2
			// = 0x34 and ven3 = 0x56. The byte casts drop any bits above 24.
			byte ven1 = (byte)(entity.m_vendorId / 0x00010000); // / 65536;
			byte ven2 = (byte)((entity.m_vendorId - ven1 * 0x00010000) / 0x00000100); //  / 256;
			byte ven3 = (byte)(entity.m_vendorId - ven1 * 0x00010000 - ven2 * 0x00000100); //   % 256

			port.m_burnInMac[0] = ven1;
			port.m_burnInMac[1] = ven2;
			port.m_burnInMac[2] = ven3;

			// These bytes are the SW layout. The DEVICE branch below overwrites bytes 2 to 4, and
			// for any other node type only these vendor bytes change.
			port.m_wwpn[2] = ven1;
			port.m_wwpn[3] = ven2;
			port.m_wwpn[4] = ven3;

			port.m_wwnn[2] = ven1;
			port.m_wwnn[3] = ven2;
			port.m_wwnn[4] = ven3;

			if (entity.m_nodeType == (uint)SsNodeType.DEVICE)
			{
				// Shifts the vendor bytes by one nibble behind the 0x5 high nibble. With vendor
				// 0x123456 the WWPN becomes 51:23:45:61 followed by the node, adapter and port
				// index bytes and 04. The byte casts discard the bits shifted out.
				port.m_wwpn[0] = (byte)(0x50 | (ven1 >> 4));
				port.m_wwpn[1] = (byte)((ven1 << 4) | (ven2 >> 4));
				port.m_wwpn[2] = (byte)((ven2 << 4) | (ven3 >> 4));
				port.m_wwpn[3] = (byte)((ven3 << 4) | 0x01);
				port.m_wwpn[4] = (byte)(entity.m_nodeIdx);
				port.m_wwpn[5] = (byte)(adapt.m_adaptIdx);
				port.m_wwpn[6] = (byte)(port.m_portIdx);
				port.m_wwpn[7] = 0x04;

				port.m_wwnn[0] = (byte)(0x50 | (ven1 >> 4));
				port.m_wwnn[1] = (byte)((ven1 << 4) | (ven2 >> 4));
				port.m_wwnn[2] = (byte)((ven2 << 4) | (ven3 >> 4));
				// The WWNN matches the WWPN except that the low nibble of byte 3 is 0 rather than
				// 1.
				port.m_wwnn[3] = (byte)((ven3 << 4));
				port.m_wwnn[4] = (byte)(entity.m_nodeIdx);
				port.m_wwnn[5] = (byte)(adapt.m_adaptIdx);
				port.m_wwnn[6] = (byte)(port.m_portIdx);
				port.m_wwnn[7] = 0x04;

				port.m_burnInMac[3] = (byte)(0x50 + entity.m_nodeIdx);
				port.m_burnInMac[4] = (byte)(adapt.m_adaptIdx);
				port.m_burnInMac[5] = (byte)(port.m_portIdx);
			}
			else if (entity.m_nodeType == (uint)SsNodeType.SW)
			{
				// A switch keeps the vendor bytes in positions 2 to 4 and puts the node index in
				// byte 1. The WWPN starts with 0x21 and the WWNN with 0x20.
				port.m_wwpn[0] = 0x21;
				port.m_wwpn[1] = (byte)(entity.m_nodeIdx);
				port.m_wwpn[5] = (byte)(adapt.m_adaptIdx);
				port.m_wwpn[6] = (byte)(port.m_portIdx);
				port.m_wwpn[7] = 0x04;

				port.m_wwnn[0] = 0x20;
				port.m_wwnn[1] = (byte)(entity.m_nodeIdx);
				port.m_wwnn[5] = (byte)(adapt.m_adaptIdx);
				port.m_wwnn[6] = (byte)(port.m_portIdx);
				port.m_wwnn[7] = 0x04;

				port.m_burnInMac[3] = (byte)(0x20 + entity.m_nodeIdx);
				port.m_burnInMac[4] = (byte)(adapt.m_adaptIdx);
				port.m_burnInMac[5] = (byte)(port.m_portIdx);
			}

			// The string forms are refreshed after the byte arrays, because the port's m_sz*
			// fields are separate copies and would otherwise stay stale.
			port.m_szBurnInMac = SsConst.ssMacToString(port.m_burnInMac);
			port.m_szWwpn = SsConst.ssWwnToString(port.m_wwpn);
			port.m_szWwnn = SsConst.ssWwnToString(port.m_wwnn);

			// re-generate NPIV entries
			for (int idx = 0; idx < port.m_npiv.Count; idx++)
			{
				SsOneNodeAdaptPortNpiv npiv = (SsOneNodeAdaptPortNpiv)port.m_npiv[idx];

				// NPIV MACs and port ids are reset to zero, so any previously assigned values are
				// lost on recompute.
				npiv.m_szMac = "00:00:00:00:00:00";
				npiv.m_portId = 0x00000000;
				SsConst.ssStr2Mac(SsConst.ssStringToByteArray(npiv.m_szMac), npiv.m_mac);

				if (entity.m_nodeType == (uint)SsNodeType.SW)
				{
					npiv.m_szSymName = "HOST" + entity.m_nodeIdx + "_ADAPTER" + adapt.m_adaptIdx +
						"_PORT" + port.m_portIdx + "_LEP0_NPIV" + idx;
				}
				else if (entity.m_nodeType == (uint)SsNodeType.DEVICE)
				{
					npiv.m_szSymName = "DEV" + entity.m_nodeIdx + "_FEIB" + adapt.m_adaptIdx +
						"_PORT" + port.m_portIdx + "_LEP0_NPIV" + idx;
				}

				// The symbolic name is capped at 64 bytes when copied into m_symName, and
				// m_symNameLen records the copied length.
				npiv.m_symNameLen = (uint)(npiv.m_szSymName.Length > 64 ? 64 : npiv.m_szSymName.Length);
				Array.Copy(SsConst.ssStringToByteArray(npiv.m_szSymName), 0, npiv.m_symName, 0, npiv.m_symNameLen);

				// recompute wwpn
				int szNpivIdx = idx;
				// Works on a copy so the port's own WWPN is not changed while NPIV variants are
				// derived from it.
				byte[] wwpn0 = new byte[8];
				Array.Copy(port.m_wwpn, wwpn0, 8);
				if (entity.m_nodeType == (uint)SsNodeType.DEVICE)
				{
					// DEVICE NPIVs put the NPIV index in the high nibble and the node index in the
					// low nibble of byte 4; for example, index 2 on node 3 gives 0x23.
					wwpn0[4] = (byte)((szNpivIdx << 4) | ((byte)(entity.m_nodeIdx)));
				}
				else
				{
					// For other node types the NPIV index is added to byte 1 in steps of 0x10; for
					// example, node 5 with index 1 gives 0x15. Byte arithmetic wraps on overflow.
					wwpn0[1] = (byte)(wwpn0[1] + (szNpivIdx << 4));
				}

				string sz = SsConst.ssWwnToString(wwpn0);
				Array.Copy(wwpn0, npiv.m_wwpn, 8);
				npiv.m_szWwpn = sz;
			}
		}

		/// <summary>
		/// Assigns host ids by flattening each adapter and port pair into a port number and scaling
		/// it by 10. Each NPIV then takes the next id after its port's base.
		/// </summary>
		private void nodeConfig_reArrangeAllPortHostNo(SsOneNode entity)
		{
			// The stride uses the node's configured ports per adapter, not each adapter's actual
			// port count.
			int NPorts = (int)entity.m_adaptPortCnt;

			for (int aIdx = 0; aIdx < entity.m_adapters.Count; aIdx++)
			{
				SsOneNodeAdapt adapt = (SsOneNodeAdapt)entity.m_adapters[aIdx];

				for (int pIdx = 0; pIdx < adapt.m_ports.Count; pIdx++)
				{
					SsOneNodeAdaptPort port = (SsOneNodeAdaptPort)adapt.m_ports[pIdx];
					int port_id = aIdx * NPorts + pIdx;
					// For example, with 4 ports per adapter, adapter 1 and port 2 give port_id 6
					// and hostNo 70, so that port's NPIVs get 70, 71 and so on.
					int hostNo = (port_id + 1) * 10;

					for (int npivIdx = 0; npivIdx < port.m_npiv.Count; npivIdx++)
					{
						SsOneNodeAdaptPortNpiv npiv = (SsOneNodeAdaptPortNpiv)port.m_npiv[npivIdx];
						npiv.m_hostId = (uint)(hostNo + npivIdx);
					}
				}
			}
		}

		/// <summary>
		/// Creates a port with default settings and IDs for the given index, gives it one root
		/// NPIV, and appends it to the adapter. The caller chooses portIdx, which is not checked
		/// against existing ports.
		/// </summary>
		private void nodeConfig_addDefaultAdaptPort(SsOneNode entity, SsOneNodeAdapt adapt, int portIdx)
		{
			SsOneNodeAdaptPort port = new SsOneNodeAdaptPort();

			port.m_portIdx = (uint)portIdx;
			port.m_numLeps = 1;
			port.m_linkStatus = 0;
			port.m_dataRate = 0;
			port.m_topo = 0;
			port.m_bbCredit = 0;
			// The adapter's FCoE flag selects protocol 1 and SFP type 33 when set, and protocol 0
			// and SFP type 3 otherwise.
			port.m_protocol = (uint)((adapt.m_isFcoe == 1U) ? 1 : 0);
			port.m_vsanId = 0;
			port.m_vlanId = 0;
			port.m_setPortEvent = 0;

			Array.Clear(port.m_fabPortWwn, 0, 8);
			Array.Clear(port.m_lepMac, 0, 8);

			int nodeType = (int)entity.m_nodeType;
			// ssGetMxIdByIdxAndType receives type 1 for switch nodes and type 2 for everything
			// else.
			int portType = (nodeType == (int)SsNodeType.SW) ? 1 : 2;
			port.m_mxId = (uint)SsConst.ssGetMxIdByIdxAndType(portType, (int)entity.m_nodeIdx, (int)adapt.m_adaptIdx, portIdx);

			port.m_adjMxId = 0xffffffff;
			port.m_adjLocEntityIdx = 0xffffffff;
			port.m_adjLocModuleIdx = 0xffffffff;
			port.m_adjLocPortIdx = 0xffffffff;
			port.m_adjType = (uint)SsNodeType.NONE;
			port.m_cablePushed = 0;
			port.m_dataRateConf = 2;
			port.m_topoConf = 2;
			port.m_sfpType = (uint)((adapt.m_isFcoe == 1U) ? 33 : 3);
			port.m_recvBufCnt = 12;
			port.m_exchAlloc = 512;
			// A new port starts with all exchanges free.
			port.m_exchFree = port.m_exchAlloc;
			port.m_frameSize = 2048;
			port.m_macMtu = 2500;
			port.m_portDisabled = 0;
			port.m_numNpiv = 0;
			// The list is cleared so the root NPIV added below gets index 0.
			port.m_npiv.Clear();

			// All node adapter ports burn-in MAC and WWPN/WWNN
			byte ven1 = (byte)(entity.m_vendorId / 0x00010000); // / 65536;
			byte ven2 = (byte)((entity.m_vendorId - ven1 * 0x00010000) / 0x00000100); //  / 256;
			byte ven3 = (byte)(entity.m_vendorId - ven1 * 0x00010000 - ven2 * 0x00000100); //   % 256

			port.m_burnInMac[0] = ven1;
			port.m_burnInMac[1] = ven2;
			port.m_burnInMac[2] = ven3;

			port.m_wwpn[2] = ven1;
			port.m_wwpn[3] = ven2;
			port.m_wwpn[4] = ven3;

			port.m_wwnn[2] = ven1;
			port.m_wwnn[3] = ven2;
			port.m_wwnn[4] = ven3;

			if (entity.m_nodeType == (uint)SsNodeType.DEVICE)
			{
				port.m_wwpn[0] = (byte)(0x50 | (ven1 >> 4));
				port.m_wwpn[1] = (byte)((ven1 << 4) | (ven2 >> 4));
				port.m_wwpn[2] = (byte)((ven2 << 4) | (ven3 >> 4));
				port.m_wwpn[3] = (byte)((ven3 << 4) | 0x01);
				port.m_wwpn[4] = (byte)(entity.m_nodeIdx);
				port.m_wwpn[5] = (byte)(adapt.m_adaptIdx);
				port.m_wwpn[6] = (byte)(port.m_portIdx);
				port.m_wwpn[7] = 0x04;

				port.m_wwnn[0] = (byte)(0x50 | (ven1 >> 4));
				port.m_wwnn[1] = (byte)((ven1 << 4) | (ven2 >> 4));
				port.m_wwnn[2] = (byte)((ven2 << 4) | (ven3 >> 4));
				port.m_wwnn[3] = (byte)((ven3 << 4));
				port.m_wwnn[4] = (byte)(entity.m_nodeIdx);
				port.m_wwnn[5] = (byte)(adapt.m_adaptIdx);
				port.m_wwnn[6] = (byte)(port.m_portIdx);
				port.m_wwnn[7] = 0x04;

				port.m_burnInMac[3] = (byte)(0x50 + entity.m_nodeIdx);
				port.m_burnInMac[4] = (byte)(adapt.m_adaptIdx);
				port.m_burnInMac[5] = (byte)(portIdx);
			}
			else if (entity.m_nodeType == (uint)SsNodeType.SW)
			{
				port.m_wwpn[0] = 0x21;
				port.m_wwpn[1] = (byte)(entity.m_nodeIdx);
				port.m_wwpn[5] = (byte)(adapt.m_adaptIdx);
				port.m_wwpn[6] = (byte)(portIdx);
				port.m_wwpn[7] = 0x04;

				port.m_wwnn[0] = 0x20;
				port.m_wwnn[1] = (byte)(entity.m_nodeIdx);
				port.m_wwnn[5] = (byte)(adapt.m_adaptIdx);
				port.m_wwnn[6] = (byte)(portIdx);
				port.m_wwnn[7] = 0x04;

				port.m_burnInMac[3] = (byte)(0x20 + entity.m_nodeIdx);
				port.m_burnInMac[4] = (byte)(adapt.m_adaptIdx);
				port.m_burnInMac[5] = (byte)(portIdx);
			}

			port.m_szBurnInMac = SsConst.ssMacToString(port.m_burnInMac);
			port.m_szWwpn = SsConst.ssWwnToString(port.m_wwpn);
			port.m_szWwnn = SsConst.ssWwnToString(port.m_wwnn);

			// add NPIV 0 (root)
			SsOneNodeAdaptPortNpiv npiv = new SsOneNodeAdaptPortNpiv();
			// The root NPIV starts offline with host id 0xffffffff;
			// nodeConfig_reArrangeAllPortHostNo later replaces it with a position-based id.
			npiv.m_hostId = 0xffffffff;
			npiv.m_isOnline = 0;
			npiv.m_portFunc = (uint)((entity.m_nodeType == (uint)SsNodeType.SW) ? 2 : 1);

			// The root NPIV reuses the port WWPN unchanged, unlike the index-offset WWPNs that
			// nodeConfig_setPortWwnAndMac derives.
			Array.Copy(port.m_wwpn, npiv.m_wwpn, 8);
			npiv.m_szWwpn = port.m_szWwpn;

			if (entity.m_nodeType == (uint)SsNodeType.SW)
			{
				npiv.m_szSymName = "HOST" + entity.m_nodeIdx + "_ADAPTER" + adapt.m_adaptIdx +
					"_PORT" + port.m_portIdx + "_LEP0_NPIV" + (port.m_npiv.Count);
			}
			else if (entity.m_nodeType == (uint)SsNodeType.DEVICE)
			{
				npiv.m_szSymName = "DEV" + entity.m_nodeIdx + "_FEIB" + adapt.m_adaptIdx +
					"_PORT" + port.m_portIdx + "_LEP0_NPIV" + (port.m_npiv.Count);
			}

			npiv.m_symNameLen = (uint)(npiv.m_szSymName.Length > 64 ? 64 : npiv.m_szSymName.Length);
			Array.Copy(SsConst.ssStringToByteArray(npiv.m_szSymName), 0, npiv.m_symName, 0, npiv.m_symNameLen);

			npiv.m_szMac = "00:00:00:00:00:00";
			npiv.m_portId = 0x00000000;
			SsConst.ssStr2Mac(SsConst.ssStringToByteArray(npiv.m_szMac), npiv.m_mac);

			port.m_npiv.Add(npiv);
			// m_numNpiv and m_numPorts mirror the list counts and are set right after each Add so
			// the two stay in step.
			port.m_numNpiv = (uint)port.m_npiv.Count;

			// add port to adapt
			adapt.m_ports.Add(port);
			adapt.m_numPorts = (uint)adapt.m_ports.Count;
		}

		/// <summary>
		/// Writes new vendor bytes into existing ports and their NPIVs while keeping the node,
		/// adapter and port index bytes. For SW nodes only bytes 2 to 4 change, so the index bytes
		/// in bytes 0, 1 and 5 to 7 keep their values.
		/// </summary>
		private void nodeConfig_updateVendorForAllPorts(SsOneNode entity, byte ven1, byte ven2, byte ven3)
		{
			// For all port, update MAC and WWPN, WWNN
			for (int aIdx = 0; aIdx < entity.m_adapters.Count; aIdx++)
			{
				SsOneNodeAdapt adapt = (SsOneNodeAdapt)entity.m_adapters[aIdx];

				for (int pIdx = 0; pIdx < adapt.m_ports.Count; pIdx++)
				{
					SsOneNodeAdaptPort port = (SsOneNodeAdaptPort)adapt.m_ports[pIdx];

					port.m_burnInMac[0] = ven1;
					port.m_burnInMac[1] = ven2;
					port.m_burnInMac[2] = ven3;

					port.m_wwpn[2] = ven1;
					port.m_wwpn[3] = ven2;
					port.m_wwpn[4] = ven3;

					port.m_wwnn[2] = ven1;
					port.m_wwnn[3] = ven2;
					port.m_wwnn[4] = ven3;

					// The DEVICE layout is rebuilt for bytes 0 to 4 only; bytes 5 to 7 keep their
					// existing adapter, port and suffix values.
					if (entity.m_nodeType == (uint)SsNodeType.DEVICE)
					{
						port.m_wwpn[0] = (byte)(0x50 | (ven1 >> 4));
						port.m_wwpn[1] = (byte)((ven1 << 4) | (ven2 >> 4));
						port.m_wwpn[2] = (byte)((ven2 << 4) | (ven3 >> 4));
						port.m_wwpn[3] = (byte)((ven3 << 4) | 0x01);
						port.m_wwpn[4] = (byte)(entity.m_nodeIdx);

						port.m_wwnn[0] = (byte)(0x50 | (ven1 >> 4));
						port.m_wwnn[1] = (byte)((ven1 << 4) | (ven2 >> 4));
						port.m_wwnn[2] = (byte)((ven2 << 4) | (ven3 >> 4));
						port.m_wwnn[3] = (byte)((ven3 << 4));
						port.m_wwnn[4] = (byte)(entity.m_nodeIdx);
					}

					port.m_szBurnInMac = SsConst.ssMacToString(port.m_burnInMac);
					port.m_szWwpn = SsConst.ssWwnToString(port.m_wwpn);
					port.m_szWwnn = SsConst.ssWwnToString(port.m_wwnn);

					for (int npivIdx = 0; npivIdx < port.m_npiv.Count; npivIdx++)
					{
						SsOneNodeAdaptPortNpiv npiv = (SsOneNodeAdaptPortNpiv)port.m_npiv[npivIdx];

						// For non-DEVICE nodes the NPIV WWPN gets the raw vendor bytes in
						// positions 2 to 4, and its other bytes are kept.
						npiv.m_wwpn[2] = ven1;
						npiv.m_wwpn[3] = ven2;
						npiv.m_wwpn[4] = ven3;
						if (entity.m_nodeType == (uint)SsNodeType.DEVICE)
						{
							byte szNpivIdx = (byte)(npivIdx);

							// Keeps the high nibble of the existing byte 0 and replaces only its
							// low nibble with the high nibble of ven1.
							npiv.m_wwpn[0] = (byte)((npiv.m_wwpn[0] & 0xf0) | (ven1 >> 4));
							npiv.m_wwpn[1] = (byte)((ven1 << 4) | (ven2 >> 4));
							npiv.m_wwpn[2] = (byte)((ven2 << 4) | (ven3 >> 4));
							npiv.m_wwpn[3] = (byte)((ven3 << 4) | 0x01);
							// Rebuilds the NPIV index and node index nibbles the same way
							// nodeConfig_setPortWwnAndMac does.
							npiv.m_wwpn[4] = (byte)((szNpivIdx << 4) | ((byte)(entity.m_nodeIdx)));
						}

						npiv.m_szWwpn = SsConst.ssWwnToString(npiv.m_wwpn);
					}
				}
			}
		}

		/// <summary>
		/// Runs the preconditions for an offline config change in order and stops at the first one
		/// that fails. The failure message is shown in a message box and the method returns false;
		/// true means every check passed. opStr is placed into the messages.
		/// </summary>
		private bool nodeConfig_sanityCheckForOfflineOp(String opStr, Object sender, EventArgs e)
		{
			MethodBase m = MethodBase.GetCurrentMethod();
			String szFunc = "(" + m.Name + ") >> ";
			bool ret = true;

			try
			{
				if (!this.m_isEngLockedByMe)
				{
					throw new Exception("Please lock engine before attempting to " + opStr +
						". To lock engine, go to [Engine Control] tab and press [Lock Engine] button.");
				}

				if (this.m_nodeData == null)
				{
					throw new Exception("Please load SAN node config first.");
				}

				// Verify offline engine config
				button_ECP_checkPending_Click(sender, e);
				if (this.m_isOfflineEngineAllConfigLoaded == false)
				{
					// Lists each configuration part that is not loaded, so the message names all
					// missing parts at once.
					String szPoints = "";
					if (this.m_isOfflineEngineVsConfLoaded == false)
					{
						szPoints += "[VSAN]";
					}

					if (this.m_isOfflineEngineSwConfLoaded == false)
					{
						szPoints += "[SAN Switches]";
					}

					if (this.m_isOfflineEngineNdConfLoaded == false)
					{
						szPoints += "[SAN Nodes]";
					}

					throw new Exception("Not all offline engine configuration was loaded. "
						+ "Need to load config for " + szPoints + ". "
						+ "Please go to [Engine Control] tab, bring engine offline, then click [Load Engine Configurations] button.");
				}

				// Bit 1 of m_outstdSaveFlags marks unsaved VSAN changes and bit 8 marks unsaved
				// SAN switch changes; other bits are not checked here.
				if ((this.m_outstdSaveFlags & 1u) > 0)
				{
					throw new Exception("There're pending VSAN changes not yet saved. "
						+ "Please go to [VSAN] to commit/cancel the changes prior to " + opStr + ".");
				}

				if ((this.m_outstdSaveFlags & 8u) > 0)
				{
					throw new Exception("There're pending SAN Switch changes not yet saved. "
						+ "Please go to [SAN Switches] to commit/cancel the changes prior to " + opStr + ".");
				}

				// Check config node option
				if (!this.m_isConfNodeOptionOn)
				{
					throw new Exception("Please turn on Config Node Option prior to " + opStr + ".");
				}

				// Check fast commit state
				if (this.m_fastCommitOn)
				{
					throw new Exception("Fast commit command " + this.m_currFastCommitCmnd + " is in progress.");
				}

				// Make sure engine is offline
				if (this.m_engState != 0)
				{
					throw new Exception("Engine must be brought offline before " + opStr + ". Please stop engine from [Engine Control] tab first!");
				}
			}
			catch (Exception ex)
			{
				ret = false;
				System.Windows.Forms.MessageBox.Show(ex.Message);
			}

			return ret;
		}
		#endregion Regular Methods
	}
}
