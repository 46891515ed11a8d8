/*
 * Builds a read-only attribute tree in treeView_node_attrList for a selected port node or IO
 * generator node, reading records out of m_nodeData. The port path looks up the adapter and port
 * records, adds a root node, then fills in the child lines. Partway through, it releases
 * m_nodeAccessLock while it queries the switch connection and matrix id. It takes the lock back
 * before writing adjacency, matrix and VSAN values into the port record and scanning
 * m_sanSwMxLinkTable. The IO generator path only reads its record, plus WWID and target lookups
 * keyed by the device WWN. Both paths finish by expanding the new root and hiding
 * panel_node_configItem.
 */
using System;

using SimSANs_v4_Common;

namespace IxmeLin
{
	partial class SsConsoleEngCtrlPanel
	{
		// Port node

		private void nodeLoad_showPortAttr(SsSanNodeTreeNode nlPortNode)
		{
			// Loop counter for the NPIV entries near the end of the method.
			int i;

			// A port node without a parent has no module index to read, so nothing is added to the
			// tree.
			if (nlPortNode.m_parentTreeNode == null)
			{
				return;
			}

			// Actually, its parent, next parent's parent hold the device and adapter/feib location
			SsSanNodeTreeNode entityParent;
			SsSanNodeTreeNode deviceParent;

			// entityParent supplies the module index (adapter for hosts, feib otherwise), while
			// deviceParent is the owning entity node and is passed as the first constructor
			// argument of every attribute node.
			entityParent = (SsSanNodeTreeNode) nlPortNode.m_parentTreeNode;
			deviceParent = (SsSanNodeTreeNode) nlPortNode.m_entityTreeNode;

			int portIdx;
			int moduleIdx;
			int entityIdx;
			int entityType;

			// Example: for host[2].adapter[0].port[3], portIdx 3 comes from this node's item
			// index, moduleIdx 0 from its parent's, and entityIdx 2 and entity type 1 from the
			// port node itself.
			portIdx = nlPortNode.m_itemIdx;
			moduleIdx = entityParent.m_itemIdx;
			entityIdx = nlPortNode.m_sanNodeIdx;
			entityType = nlPortNode.m_sanNodeEntityType;

			SsOneNodeAdapt adaptData;
			SsOneNodeAdaptPort node;

			// adaptData may be null; only the Protocol line reads it, and it falls back to
			// "Unknown". A null port record returns before anything is added to the tree.
			adaptData = nodeCommon_getAdaptData(entityIdx, moduleIdx, entityType, m_nodeData);
			node = nodeCommon_getPortData(entityIdx, moduleIdx, portIdx, entityType, m_nodeData);

			if (node == null)
			{
				return;
			}

			// Top node
			SsSanNodeTreeNode attrRoot = new SsSanNodeTreeNode("Port Attributes", SANNODE_TREENODE_TYPE_AL_PORT_ROOT, deviceParent, nlPortNode, entityIdx, entityType, portIdx, System.Drawing.Color.Blue);
			attrRoot.m_itemValue = "";
			// Example: entityType 1, entityIdx 2, moduleIdx 0, portIdx 3 gives "Port Attributes
			// for host[2].adapter[0].port[3]"; any other type gives device[..].feib[..].
			attrRoot.Text = attrRoot.m_itemName + " for " + (entityType == 1 ? "host[" : "device[") + entityIdx + "]." + (entityType == 1 ? "adapter[" : "feib[") + moduleIdx + "].port[" + portIdx + "]";

			treeView_node_attrList.Nodes.Add(attrRoot);

			SsSanNodeTreeNode cur;

			cur = null;
			cur = new SsSanNodeTreeNode("Port Status", SANNODE_TREENODE_TYPE_AL_PORT_DISABLE, deviceParent, attrRoot, entityIdx, entityType, 0);
			// m_portDisabled 1 shows Disabled; every other value shows Enabled.
			cur.m_itemValue = (node.m_portDisabled == 1 ? "Disabled" : "Enabled");
			cur.Text = cur.m_itemName + ": " + cur.m_itemValue;

			attrRoot.Nodes.Add(cur);

			// the next operation accesses the sanswmxlinktable
			m_nodeAccessLock.ReleaseMutex();


			// A port is linked with a port with Matrix
			bool linkedToDevice;
			
			// deviceType maps entity type 1 to 1 and every other type to 2, and the same value
			// drives the connection query, the matrix id lookup and the link-table match. The
			// mutex is released just above, and ReleaseMutex throws if the calling thread does not
			// own it, so this method must be entered with m_nodeAccessLock held.
			int deviceType;

			deviceType = (entityType == 1) ? 1 : 2;
			linkedToDevice = sanSwConfig_isDeviceConnected(entityIdx, moduleIdx, portIdx, deviceType);

			int mxId;

			mxId = SsConst.ssGetMxIdByIdxAndType(deviceType, entityIdx, moduleIdx, portIdx);

			// The lock is reacquired before the port record is written and the link table is read,
			// so the caller gets it back held, exactly once, as it was on entry.
			m_nodeAccessLock.WaitOne();

			// The matrix id is stored whether or not a cable is connected, so the Local Port
			// Matrix ID line always shows the freshly computed value.
			node.m_mxId = (uint) mxId;

			if (linkedToDevice)
			{
				int matrixId;

				// When connected, the cable is marked pushed and the adjacent type is forced to 3
				// (switch). When not connected, these fields keep whatever the record already
				// held.
				node.m_cablePushed = 1;
				node.m_adjType = 3;

				// Linear scan: an entry matches when its b side equals this port's entity, module,
				// port, matrix id and device type. Its a side then gives the adjacent matrix id
				// and location. The first match wins, and with no match the adjacent fields keep
				// their previous values.
				for (matrixId = 0; matrixId < m_sanSwMxLinkTable.m_mxEntries.Count; matrixId++)
				{
					SsMxLinkEntry mxEntry = (SsMxLinkEntry) m_sanSwMxLinkTable.m_mxEntries[matrixId];

					if (mxEntry.m_entityIdx_b == entityIdx
						&& mxEntry.m_moduleIdx_b == moduleIdx
						&& mxEntry.m_portIdx_b == portIdx
						&& mxEntry.m_mxId_b == mxId
						&& mxEntry.m_mxDevType_b == deviceType)
					{
						node.m_adjMxId = (uint) mxEntry.m_mxId_a;
						node.m_adjLocEntityIdx = (uint) mxEntry.m_entityIdx_a;
						node.m_adjLocModuleIdx = (uint) mxEntry.m_moduleIdx_a;
						node.m_adjLocPortIdx = (uint) mxEntry.m_portIdx_a;
						break;
					}
				}
			}

			string szAdjType;
			szAdjType = "nowhere";

			// adjType 1, 2 or 3 names a host, storage or switch port, and any other value reads
			// "nowhere". This text is used only when m_cablePushed is 1.
			switch (node.m_adjType)
			{
				case 1 :	szAdjType = "a Host Port";		break;
				case 2 :	szAdjType = "a Storage Port";	break;
				case 3 :	szAdjType = "a Switch Port";	break;
			}

			cur = new SsSanNodeTreeNode("Cable Status", SANNODE_TREENODE_TYPE_AL_PORT_CABLE, deviceParent, attrRoot, entityIdx, entityType, 0, System.Drawing.Color.DarkGreen);
			cur.m_itemValue = (node.m_cablePushed == 1 ? "Cable Connected with " + szAdjType : "Cable Unplugged");
			cur.Text = cur.m_itemName + ": " + cur.m_itemValue;

			attrRoot.Nodes.Add(cur);

			cur = new SsSanNodeTreeNode("Link Status", SANNODE_TREENODE_TYPE_AL_PORT_LINK_STS, deviceParent, attrRoot, entityIdx, entityType, 0);
			cur.m_itemValue = (node.m_linkStatus == 1 ? "Online" : "Offline");
			cur.Text = cur.m_itemName + ": " + cur.m_itemValue;

			// The mismatch warning appears only when the engine state is 1, the port is connected
			// and m_linkStatus is 2. Link status 1 shows Online and every other value shows
			// Offline.
			if (m_engNode != null && m_engNode.m_engineState == 1)
			{
				if (linkedToDevice && node.m_linkStatus == 2)
				{
					cur.m_foreColor = System.Drawing.Color.Red;
					cur.ForeColor = cur.m_foreColor;
					cur.Text += " (Adjacent port's link speed or SFP mismatch!)";
				}
			}

			attrRoot.Nodes.Add(cur);

			cur = new SsSanNodeTreeNode("Current Link Speed", SANNODE_TREENODE_TYPE_AL_PORT_DATA_RATE, deviceParent, attrRoot, entityIdx, entityType, 0);

			string linkSpeed;
			linkSpeed = "Unknown";

			// Rate codes: 1→2Gbps, 3→4Gbps, 4→8Gbps, 5→10Gbps. Code 2 and any other value show
			// Unknown here, while the configured-rate table below shows Auto Negotiation for them.
			switch (node.m_dataRate)
			{
				case 1 : linkSpeed = "2Gbps"; break;
				case 3 : linkSpeed = "4Gbps"; break;
				case 4 : linkSpeed = "8Gbps"; break;
				case 5 : linkSpeed = "10Gbps"; break;
			}

			cur.m_itemValue = linkSpeed;
			cur.Text = cur.m_itemName + ": " + cur.m_itemValue;

			attrRoot.Nodes.Add(cur);

			cur = new SsSanNodeTreeNode("Configured Link Speed", SANNODE_TREENODE_TYPE_AL_PORT_DATA_RATE_CONF, deviceParent, attrRoot, entityIdx, entityType, 0);

			linkSpeed = "Auto Negotiation";

			switch (node.m_dataRateConf)
			{
				case 1 : linkSpeed = "2Gbps"; break;
				case 3 : linkSpeed = "4Gbps"; break;
				case 4 : linkSpeed = "8Gbps"; break;
				case 5 : linkSpeed = "10Gbps"; break;
			}

			cur.m_itemValue = linkSpeed;
			cur.Text = cur.m_itemName + ": " + cur.m_itemValue;

			attrRoot.Nodes.Add(cur);

			cur = new SsSanNodeTreeNode("Current Topology", SANNODE_TREENODE_TYPE_AL_PORT_TOPO, deviceParent, attrRoot, entityIdx, entityType, 0);

			string topology;
			topology = "Unknown";

			// Only topology code 1 has a name; other codes show Unknown for the current topology
			// and Auto for the configured one.
			switch (node.m_topo)
			{
				case 1 : topology = "Point-to-Point"; break;
			}

			cur.m_itemValue = topology;
			cur.Text = cur.m_itemName + ": " + cur.m_itemValue;

			attrRoot.Nodes.Add(cur);

			cur = new SsSanNodeTreeNode("Configured Topology", SANNODE_TREENODE_TYPE_AL_PORT_TOPO_CONF, deviceParent, attrRoot, entityIdx, entityType, 0);

			topology = "Auto";

			switch (node.m_topoConf)
			{
				case 1 : topology = "Point-to-Point"; break;
			}

			cur.m_itemValue = topology;
			cur.Text = cur.m_itemName + ": " + cur.m_itemValue;

			attrRoot.Nodes.Add(cur);

			// Display the transceiver information
			cur = new SsSanNodeTreeNode("Transceiver Type", SANNODE_TREENODE_TYPE_AL_PORT_SFP, deviceParent, attrRoot, entityIdx, entityType, 0);

			string sfpType;
			sfpType = "Unknown";

			// Only the five listed transceiver codes have names; every other code, including 0,
			// shows Unknown.
			switch (node.m_sfpType)
			{
				case 17 : sfpType = "10G SFP+ Fibre"; break;
				case 33 : sfpType = "10G SFP+ Twinax"; break;
				case 3 : sfpType = "8G SFP+ Fibre"; break;
				case 2 : sfpType = "4G SFP Fibre"; break;
				case 1 : sfpType = "2G SFP Fibre"; break;
			}

			cur.m_itemValue = sfpType;
			cur.Text = cur.m_itemName + ": " + cur.m_itemValue;
			attrRoot.Nodes.Add(cur);


			cur = new SsSanNodeTreeNode("Receiver Buffer Count", SANNODE_TREENODE_TYPE_AL_PORT_RXBUF, deviceParent, attrRoot, entityIdx, entityType, 0);
			// Buffer and exchange counters are printed exactly as stored.
			cur.m_itemValue = node.m_recvBufCnt.ToString();
			cur.Text = cur.m_itemName + ": " + cur.m_itemValue;
			attrRoot.Nodes.Add(cur);

			cur = new SsSanNodeTreeNode("Exchange Allocated", SANNODE_TREENODE_TYPE_AL_PORT_EXCH_ALLOC, deviceParent, attrRoot, entityIdx, entityType, 0);
			cur.m_itemValue = node.m_exchAlloc.ToString();
			cur.Text = cur.m_itemName + ": " + cur.m_itemValue;
			attrRoot.Nodes.Add(cur);

			cur = new SsSanNodeTreeNode("Exchange Available", SANNODE_TREENODE_TYPE_AL_PORT_EXCH_FREE, deviceParent, attrRoot, entityIdx, entityType, 0);
			cur.m_itemValue = node.m_exchFree.ToString();
			cur.Text = cur.m_itemName + ": " + cur.m_itemValue;
			attrRoot.Nodes.Add(cur);


			// Find the VSAN that owns this port
			if (linkedToDevice)
			{
				// The VSAN lookup uses the adjacent location found in the link table, not this
				// port's own indices. A non-null result is written back into the port record. When
				// the port is unconnected or the lookup returns null, the stored IDs are shown
				// unchanged.
				SsVsan vsAtAdj = vsanCommon_getPortVsanOwner(
					(int) node.m_adjLocEntityIdx,
					(int) node.m_adjLocModuleIdx,
					(int) node.m_adjLocPortIdx
					);

				if (vsAtAdj != null)
				{
					node.m_vsanId = vsAtAdj.m_vsanId;
					node.m_vlanId = vsAtAdj.m_vlanId;
				}
				
			}




			cur = new SsSanNodeTreeNode("VSAN_ID", SANNODE_TREENODE_TYPE_AL_PORT_VSAN, deviceParent, attrRoot, entityIdx, entityType, 0);
			cur.m_itemValue = node.m_vsanId.ToString();
			cur.Text = cur.m_itemName + ": " + cur.m_itemValue;
			attrRoot.Nodes.Add(cur);

			cur = new SsSanNodeTreeNode("VLAN_ID", SANNODE_TREENODE_TYPE_AL_PORT_VLAN, deviceParent, attrRoot, entityIdx, entityType, 0);
			cur.m_itemValue = node.m_vlanId.ToString();
			cur.Text = cur.m_itemName + ": " + cur.m_itemValue;
			attrRoot.Nodes.Add(cur);




			string proto = "Unknown";

			// Protocol is read from the adapter record: m_isFcoe 1 gives FCoE, any other value
			// gives FC.
			if (adaptData != null)
			{
				proto = (adaptData.m_isFcoe == 1) ? "FCoE" : "FC";
			}

			cur = new SsSanNodeTreeNode("Protocol", SANNODE_TREENODE_TYPE_AL_PORT_PROTO, deviceParent, attrRoot, entityIdx, entityType, 0);
			cur.m_itemValue = proto;
			cur.Text = cur.m_itemName + ": " + cur.m_itemValue;
			attrRoot.Nodes.Add(cur);

			cur = new SsSanNodeTreeNode("FC Frame Size", SANNODE_TREENODE_TYPE_AL_PORT_FRMSIZE, deviceParent, attrRoot, entityIdx, entityType, 0);
			cur.m_itemValue = node.m_frameSize.ToString();
			cur.Text = cur.m_itemName + ": " + cur.m_itemValue;
			attrRoot.Nodes.Add(cur);

			cur = new SsSanNodeTreeNode("Ethernet MAC MTU", SANNODE_TREENODE_TYPE_AL_PORT_MACMTU, deviceParent, attrRoot, entityIdx, entityType, 0);
			cur.m_itemValue = node.m_macMtu.ToString();
			cur.Text = cur.m_itemName + ": " + cur.m_itemValue;
			attrRoot.Nodes.Add(cur);

			cur = new SsSanNodeTreeNode("Port WWN", SANNODE_TREENODE_TYPE_AL_PORT_WWPN, deviceParent, attrRoot, entityIdx, entityType, 0);
			// WWN and MAC strings are shown as stored, with no formatting.
			cur.m_itemValue = node.m_szWwpn;
			cur.Text = cur.m_itemName + ": " + cur.m_itemValue;
			attrRoot.Nodes.Add(cur);

			cur = new SsSanNodeTreeNode("Node WWN", SANNODE_TREENODE_TYPE_AL_PORT_WWNN, deviceParent, attrRoot, entityIdx, entityType, 0);
			cur.m_itemValue = node.m_szWwnn;
			cur.Text = cur.m_itemName + ": " + cur.m_itemValue;
			attrRoot.Nodes.Add(cur);

			cur = new SsSanNodeTreeNode("Fabric Port WWN", SANNODE_TREENODE_TYPE_AL_PORT_FWWPN, deviceParent, attrRoot, entityIdx, entityType, 0);
			cur.m_itemValue = node.m_szFabPortWwn;
			cur.Text = cur.m_itemName + ": " + cur.m_itemValue;
			attrRoot.Nodes.Add(cur);

			cur = new SsSanNodeTreeNode("Local MAC", SANNODE_TREENODE_TYPE_AL_PORT_LOCAL_MAC, deviceParent, attrRoot, entityIdx, entityType, 0);
			cur.m_itemValue = node.m_szBurnInMac;
			cur.Text = cur.m_itemName + ": " + cur.m_itemValue;
			attrRoot.Nodes.Add(cur);

			cur = new SsSanNodeTreeNode("LEP MAC", SANNODE_TREENODE_TYPE_AL_PORT_LEP_MAC, deviceParent, attrRoot, entityIdx, entityType, 0);
			cur.m_itemValue = node.m_szLepMac;
			cur.Text = cur.m_itemName + ": " + cur.m_itemValue;
			attrRoot.Nodes.Add(cur);

			cur = new SsSanNodeTreeNode("Local Port Matrix ID", SANNODE_TREENODE_TYPE_AL_PORT_MXID, deviceParent, attrRoot, entityIdx, entityType, 0, System.Drawing.Color.DarkGreen);
			cur.m_itemValue = node.m_mxId.ToString();
			cur.Text = cur.m_itemName + ": " + cur.m_itemValue;
			attrRoot.Nodes.Add(cur);

			cur = new SsSanNodeTreeNode("Adjacent Port Matrix ID", SANNODE_TREENODE_TYPE_AL_PORT_ADJ_MXID, deviceParent, attrRoot, entityIdx, entityType, 0, System.Drawing.Color.DarkGreen);
			// uint.MaxValue marks an absent adjacent matrix id and is shown as N/A.
			cur.m_itemValue = (node.m_adjMxId == uint.MaxValue ? "N/A" : node.m_adjMxId.ToString());
			cur.Text = cur.m_itemName + ": " + cur.m_itemValue;
			attrRoot.Nodes.Add(cur);

			cur = new SsSanNodeTreeNode("Adjacent Port Device Type", SANNODE_TREENODE_TYPE_AL_PORT_ADJ_TYPE, deviceParent, attrRoot, entityIdx, entityType, 0, System.Drawing.Color.DarkGreen);

			string devType;
			devType = "No Connect";

			// devType also serves as the prefix of the Adjacent Port Location line built below.
			switch (node.m_adjType)
			{
				case 1 : devType = "Client Host";		break;
				case 2 : devType = "Storage Device";	break;
				case 3 : devType = "SAN Switch";		break;
			}

			cur.m_itemValue = devType;
			cur.Text = cur.m_itemName + ": " + cur.m_itemValue;

			cur = new SsSanNodeTreeNode("Adjacent Port Location", SANNODE_TREENODE_TYPE_AL_PORT_ADJ_LOC, deviceParent, attrRoot, entityIdx, entityType, 0, System.Drawing.Color.DarkGreen);

			string devIdx;
			string portDevIdx;
			string configPort;

			// Example: adjacent location 0,1,4 with adjType 3 yields "SAN Switch [0].[1].[4]"; any
			// component equal to uint.MaxValue prints N/A.
			devIdx = (node.m_adjLocEntityIdx == uint.MaxValue ? "N/A" : node.m_adjLocEntityIdx.ToString());
			portDevIdx = (node.m_adjLocModuleIdx == uint.MaxValue ? "N/A" : node.m_adjLocModuleIdx.ToString());
			configPort = (node.m_adjLocPortIdx == uint.MaxValue ? "N/A" : node.m_adjLocPortIdx.ToString());


			cur.m_itemValue = devType + " [" + devIdx + "].[" + portDevIdx + "].[" + configPort + "]";
			cur.Text = cur.m_itemName + ": " + cur.m_itemValue;

			attrRoot.Nodes.Add(cur);

			// NPIV nodes
			cur = new SsSanNodeTreeNode("Number of NPIV Virtual Ports", SANNODE_TREENODE_TYPE_AL_PORT_NPIV_TITLE, deviceParent, attrRoot, entityIdx, entityType, 0);
			// The count node is filled with its NPIV children first and attached to the root only
			// after the loop, once its Text is set.
			cur.m_itemValue = node.m_npiv.Count.ToString();
			cur.ForeColor = System.Drawing.Color.Black;

			for (i = 0; i < node.m_npiv.Count; i++)
			{
				SsSanNodeTreeNode npivRoot;

				npivRoot = new SsSanNodeTreeNode("NPIV NODE", SANNODE_TREENODE_TYPE_AL_PORT_NPIV_ROOT, deviceParent, cur, entityIdx, entityType, i, System.Drawing.Color.Blue);
				SsOneNodeAdaptPortNpiv tmp = (SsOneNodeAdaptPortNpiv) node.m_npiv[i];
				npivRoot.m_itemValue = tmp.m_szWwpn;
				npivRoot.Text = "[NPIV] " + tmp.m_szWwpn + " " + tmp.m_szMac + " " + tmp.m_portId.ToString("X6") + " " + tmp.m_hostId + " " + (tmp.m_portFunc == 1 ? "T" : "I");

				cur.Nodes.Add(npivRoot);

				// Initiator port login table
				if (entityType == 2)
				{
					// Only entity type 2 gets an initiator login table under each NPIV entry; an
					// entity type other than 1 or 2 gets neither this table nor the target list.
					SsSanNodeTreeNode snsRoot = new SsSanNodeTreeNode("NPIV SNS Root Node", SANNODE_TREENODE_TYPE_AL_PORT_NPIV_SNS_ROOT, deviceParent, npivRoot, entityIdx, entityType, 0);
					snsRoot.m_itemValue = "";
					snsRoot.Text = "Initiator Port Login Table (" + tmp.m_sns.Count.ToString() + ")";

					npivRoot.Nodes.Add(snsRoot);

					for (int snsIdx = 0; snsIdx < tmp.m_sns.Count; snsIdx++)
					{
						SsSanNodeTreeNode snsAttr = new SsSanNodeTreeNode("NPIV SNS Node", SANNODE_TREENODE_TYPE_AL_PORT_NPIV_SNS_ONE, deviceParent, snsRoot, entityIdx, entityType, snsIdx, System.Drawing.Color.Blue);
						SsOneNodeAdaptPortNpivSns snsTmp = (SsOneNodeAdaptPortNpivSns) tmp.m_sns[snsIdx];
						snsAttr.m_itemValue = snsTmp.m_portId.ToString();

						string logiState;

						logiState = "LOGI_UNAVAILABLE";

						// Login states 1 to 5 have names; 0 and any other value show
						// LOGI_UNAVAILABLE.
						switch (snsTmp.m_logiState)
						{
							case 1 :	logiState = "PLOGI_PENDING" ; break;
							case 2 :	logiState = "PLOGI_COMPLETE" ; break;
							case 3 :	logiState = "PRLI_PENDING" ; break;
							case 4 :	logiState = "PRLI_COMPLETE" ; break;
							case 5 :	logiState = "LOGO_PENDING" ; break;
						}

						snsAttr.Text = snsTmp.m_szWwpn + " " + snsTmp.m_portId.ToString("X6") + " " + logiState;

						snsRoot.Nodes.Add(snsAttr);
					}
				}

				// Host NPIV targets and their LUNs
				if (entityType == 1)
				{
					// For hosts, each target is added under its NPIV entry, and that target's LUNs
					// are nested one level further down.
					for (int tgtIdx = 0; tgtIdx < tmp.m_tgt.Count; tgtIdx++)
					{
						SsSanNodeTreeNode tgtAttr = new SsSanNodeTreeNode("NPIV Tgt Node", SANNODE_TREENODE_TYPE_AL_PORT_NPIV_TGT_ONE, deviceParent, npivRoot, entityIdx, entityType, tgtIdx, System.Drawing.Color.Brown);
						SsOneNodeAdaptPortNpivTgt tgtTmp = (SsOneNodeAdaptPortNpivTgt) tmp.m_tgt[tgtIdx];
						tgtAttr.m_itemValue = tgtTmp.m_portId.ToString();
						tgtAttr.Text = "[TGT] " + tgtTmp.m_szWwpn + " " + tgtTmp.m_portId.ToString("X6") + " scsi_id(" + tgtTmp.m_scsiId + ") online(" + ((tgtTmp.m_isOnline == 1) ? "yes" : "no") + ")";

						npivRoot.Nodes.Add(tgtAttr);

						for (int lunIdx = 0; lunIdx < tgtTmp.m_lun.Count; lunIdx++)
						{
							SsSanNodeTreeNode lunAttr = new SsSanNodeTreeNode("NPIV Tgt Lun Node", SANNODE_TREENODE_TYPE_AL_PORT_NPIV_TGT_LUN_ONE, deviceParent, tgtAttr, entityIdx, entityType, lunIdx, System.Drawing.Color.DarkGreen);
							SsOneNodeAdaptPortNpivTgtLun lunTmp = (SsOneNodeAdaptPortNpivTgtLun) tgtTmp.m_lun[lunIdx];
							lunAttr.m_itemValue = tgtTmp.m_portId.ToString();
							// The LUN line prints host number, channel, SCSI id and LUN, separated
							// by colons, plus the online flag.
							lunAttr.Text = "[SDEV] a:c:s:l(" + lunTmp.m_hostNo + ":" + lunTmp.m_channel + ":" + lunTmp.m_scsiId + ":" + lunTmp.m_lun + ") online(" + ((lunTmp.m_isOnline == 1) ? "yes" : "no") + ")";

							tgtAttr.Nodes.Add(lunAttr);
						}
					}
				}
			}

			// Finally, set npiv node's name
			cur.Text = cur.m_itemName + ": " + cur.m_itemValue;
			// Added last, so the NPIV count node is always the final child of the root.
			attrRoot.Nodes.Add(cur);

			// Expand the root
			attrRoot.ExpandAll();

			// The config item panel is hidden whenever a port attribute tree is built.
			if (panel_node_configItem.Visible)
			{
				panel_node_configItem.Visible = false;
			}
		}


		// Io gen node

		private void nodeLoad_showIoGenAttr(SsSanNodeTreeNode nlIoGenNode)
		{
			SsSanNodeTreeNode deviceParent;
			// Here m_itemIdx is the IO generator index, and the entity tree node becomes
			// deviceParent for every attribute node.
			deviceParent = (SsSanNodeTreeNode) nlIoGenNode.m_entityTreeNode;

			int entityIdx;
			int portIdx;
			int entityType;

			entityIdx = nlIoGenNode.m_sanNodeIdx;
			portIdx = nlIoGenNode.m_itemIdx;
			entityType = nlIoGenNode.m_sanNodeEntityType;

			SsOneNodeIoGen node;

			// A null record returns before anything is added to the tree.
			node = nodeCommon_getIoGenData(entityIdx, portIdx, entityType, m_nodeData);
			if (node == null)
			{
				return;
			}

			// Top node
			SsSanNodeTreeNode attrRoot = new SsSanNodeTreeNode("IO Generator Attributes", SANNODE_TREENODE_TYPE_AL_IOGEN_ROOT, deviceParent, nlIoGenNode, entityIdx, entityType, portIdx, System.Drawing.Color.Blue);
			attrRoot.m_itemValue = "";
			// The title always says host[..], whatever the entity type.
			attrRoot.Text = attrRoot.m_itemName + " for host[" + entityIdx + "] iogen[" + portIdx + "]";

			treeView_node_attrList.Nodes.Add(attrRoot);

			SsSanNodeTreeNode cur;

			cur = null;

			cur = new SsSanNodeTreeNode("State", SANNODE_TREENODE_TYPE_AL_IOGEN_STATE, deviceParent, attrRoot, entityIdx, entityType, 0, System.Drawing.Color.Red);
			// m_itemValue keeps the raw flag while Text shows Enabled or Disabled. The node is red
			// by default and switches to dark green when the flag is 1.
			cur.m_itemValue = node.m_isEnabled.ToString();
			cur.Text = cur.m_itemName + ": " + (node.m_isEnabled == 1 ? "Enabled" : "Disabled");

			if (node.m_isEnabled == 1)
			{
				cur.ForeColor = System.Drawing.Color.DarkGreen;
			}

			attrRoot.Nodes.Add(cur);

			cur = new SsSanNodeTreeNode("OS Device ID", SANNODE_TREENODE_TYPE_AL_IOGEN_DEVID, deviceParent, attrRoot, entityIdx, entityType, 0);
			cur.m_itemValue = node.m_deviceId.ToString();
			// uint.MaxValue means no OS device id and is shown as N/A; m_itemValue still holds the
			// raw number.
			cur.Text = cur.m_itemName + ": " + (node.m_deviceId == uint.MaxValue ? "N/A" : cur.m_itemValue);
			attrRoot.Nodes.Add(cur);

			// Device WWID
			byte[] devWwidAry;
			bool hasAssoc;


			// The 16-byte buffer is filled by the WWN lookup, and its contents are formatted with
			// ssDigiByteArrayToString only when the lookup returns true.
			devWwidAry = new Byte[16];
			hasAssoc = nodeCommon_getDevWwidByWwn(node.m_szDevWwn, devWwidAry, m_nodeData);

			cur = new SsSanNodeTreeNode("Device WWID", SANNODE_TREENODE_TYPE_AL_IOGEN_DEVWWID, deviceParent, attrRoot, entityIdx, entityType, 0);
			cur.m_itemValue = (hasAssoc ? SsConst.ssDigiByteArrayToString(devWwidAry, 16) : "No device associated");
			cur.Text = cur.m_itemName + ": " + cur.m_itemValue;
			attrRoot.Nodes.Add(cur);




			int devId;
			SsOneNodeScsiDev tgtDev;

			// devId starts at -1 and is passed by ref; it is printed only when a target device
			// comes back non-null.
			devId = -1;
			tgtDev = nodeCommon_getTgtDevByWwn(node.m_szDevWwn, m_nodeData, ref devId);


			cur = new SsSanNodeTreeNode("Associated Target LUN", SANNODE_TREENODE_TYPE_AL_IOGEN_ASSOC_TGTLUN, deviceParent, attrRoot, entityIdx, entityType, 0);
			cur.m_itemValue = (tgtDev == null ? "No device associated" : "device[" + devId + "] LUN(DeviceID: " + tgtDev.m_osDevId + ")");
			cur.Text = cur.m_itemName + ": " + cur.m_itemValue;
			attrRoot.Nodes.Add(cur);




			cur = new SsSanNodeTreeNode("Max Outstanding IOs", SANNODE_TREENODE_TYPE_AL_IOGEN_OUTSTD, deviceParent, attrRoot, entityIdx, entityType, 0);
			cur.m_itemValue = node.m_maxOutstdIos.ToString();
			cur.Text = cur.m_itemName + ": " + cur.m_itemValue;
			attrRoot.Nodes.Add(cur);

			cur = new SsSanNodeTreeNode("IO Request Size", SANNODE_TREENODE_TYPE_AL_IOGEN_REQSZ, deviceParent, attrRoot, entityIdx, entityType, 0);
			cur.m_itemValue = node.m_reqSize.ToString();
			cur.Text = cur.m_itemName + ": " + cur.m_itemValue;
			attrRoot.Nodes.Add(cur);

			cur = new SsSanNodeTreeNode("IO Request Size Unit", SANNODE_TREENODE_TYPE_AL_IOGEN_REQUNIT, deviceParent, attrRoot, entityIdx, entityType, 0);

			string tmp;
			tmp = "Byte";
			// Unit code 2 is KByte, 3 is MByte, and any other code displays Byte; m_itemValue
			// keeps the raw code.
			if (node.m_reqSizeUnit == 2)
			{
				tmp = "KByte";
			}
			else if (node.m_reqSizeUnit == 3)
			{
				tmp = "MByte";
			}

			cur.m_itemValue = node.m_reqSizeUnit.ToString();
			cur.Text = cur.m_itemName + ": " + tmp;
			attrRoot.Nodes.Add(cur);

			cur = new SsSanNodeTreeNode("Read IO Ratio", SANNODE_TREENODE_TYPE_AL_IOGEN_RD_RATIO, deviceParent, attrRoot, entityIdx, entityType, 0);
			cur.m_itemValue = node.m_readRatio.ToString();
			// Ratios are printed as stored with a percent sign appended; no range check is
			// applied.
			cur.Text = cur.m_itemName + ": " + cur.m_itemValue + "%";
			attrRoot.Nodes.Add(cur);

			cur = new SsSanNodeTreeNode("Sequential Ratio", SANNODE_TREENODE_TYPE_AL_IOGEN_SEQ_RATIO, deviceParent, attrRoot, entityIdx, entityType, 0);
			cur.m_itemValue = node.m_seqRatio.ToString();
			cur.Text = cur.m_itemName + ": " + cur.m_itemValue + "%";
			attrRoot.Nodes.Add(cur);

			// Expand the root
			attrRoot.ExpandAll();

			// As with ports, the config item panel is hidden once the attribute tree is shown.
			if (panel_node_configItem.Visible)
			{
				panel_node_configItem.Visible = false;
			}
		}
	}
}
