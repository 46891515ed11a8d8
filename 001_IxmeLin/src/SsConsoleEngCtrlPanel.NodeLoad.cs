/*
 * Turns loaded SAN node data into the host and device branches of the node-list tree view.
 * nodeLoad_loadSanNodeData takes the node mutex, resets the node GUI, stores the new data with a
 * clone, clears the undo copy and then calls nodeLoad_loadSanNodeList. That method builds one
 * subtree per node: detail items, adapters with their ports, SCSI devices, then IO generators for
 * hosts or clients and backends for devices. Each subtree is attached to the host root or the
 * device root. While walking ports, if switch config, the mx link table and VSAN data are all
 * loaded, it also writes link, neighbour and VSAN/VLAN values back into the port objects.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Threading;
using System.Runtime.InteropServices;

using System.Collections;
using System.Collections.Generic;

using SimSANs_v4_Common;
using System.Windows.Forms.DataVisualization.Charting;

namespace IxmeLin
{
	public partial class SsConsoleEngCtrlPanel : Form
	{
		#region "Node data load"
		// Load SAN Node List
		private void nodeLoad_loadSanNodeList(SsAllSanNodes nodeData)
		{
			int nodeIdx;
			SsOneNode oneNode;
			bool isHostNode;
			string nodeTypeStr;
			// These four variables are the tree depths: the node item, its detail and list items,
			// the items under each list, and the adapter details and ports.
			SsSanNodeTreeNode nodeEleNode, nodeSubNode, nodeSubSubNode, nodeSubSubSubNode;
			SsOneNodeAdapt oneNodeAdapt;
			int adaptIdx, nodeAdaptPortIdx;
			SsOneNodeAdaptPort oneNodeAdaptPort;
			int mxId;
			bool isConnected;
			SsMxLinkEntry mxLink;
			int mxLinkEntryIdx;
			int mxDevType;
			SsVsan vsan;

			int nodeScsiIdx;
			SsOneNodeScsiDev oneNodeScsiDev;

			int nodeIoGenIdx;
			SsOneNodeIoGen oneNodeIoGen;

			int nodeClientIdx;
			SsOneNodeClient oneNodeClient;

			int nodeBackendIdx;
			SsOneNodeBackend oneNodeBackend;
			string strBackendName;

			// Both roots must exist before loading. If either is missing, the method throws before
			// any item is added.
			if (m_nodeListHostRoot == null || m_nodeListDevRoot == null) {
				throw new Exception("host root or device root is null");
			}

			for (nodeIdx=0; nodeIdx<nodeData.m_nodes.Count; nodeIdx++) {
				oneNode = (SsOneNode)nodeData.m_nodes[nodeIdx];
				// Only node type 1 counts as a host, and every other value is shown as a device.
				// For example, m_nodeType 2 gives "DEVICE" and the device root.
				isHostNode = (oneNode.m_nodeType == 1);
				nodeTypeStr = isHostNode ? "HOST" : "DEVICE";
				// The top-level item gets null in the argument where all its descendants get
				// nodeEleNode, and the next line points m_entityTreeNode at the item itself.
				nodeEleNode = new SsSanNodeTreeNode(nodeTypeStr, 3000, null, (isHostNode ? m_nodeListHostRoot : m_nodeListDevRoot), (int)oneNode.m_nodeIdx, (int)oneNode.m_nodeType, (int)oneNode.m_nodeIdx, Color.Blue);
				nodeEleNode.m_entityTreeNode = nodeEleNode;
				nodeEleNode.m_isPowerOn = (oneNode.m_isPowerOn == 1);
				nodeEleNode.m_adaptCnt = (int)oneNode.m_adaptCnt;
				nodeEleNode.m_adaptPortCnt = (int)oneNode.m_adaptPortCnt;
				// The alias is stored as bytes plus a length, so the length decides how much of
				// the array becomes text.
				nodeEleNode.m_alias = SsConst.ssByteArrayToString(oneNode.m_alias, (int)oneNode.m_aliasLen);

				#region "Dump Basic Detail Data on the Node into Node Tree"
				m_writeLog("Adding SAN Node " + nodeIdx + ", " + (isHostNode ? "host" : "device") + "(" + nodeEleNode.m_alias + ")", 0);
				// The "o " or "x " prefix marks power state, so a powered-off host reads "x
				// host[n]".
				if (nodeEleNode.m_isPowerOn) {
					nodeEleNode.Text = "o " + (isHostNode ? "host[" : "device[") + nodeEleNode.m_sanNodeIdx + "]";
				} else {
					nodeEleNode.Text = "x " + (isHostNode ? "host[" : "device[") + nodeEleNode.m_sanNodeIdx + "]";
				}

				// nodeSubNode is reused for every detail item. This is safe because each item is
				// added to nodeEleNode before the variable is reassigned.
				nodeSubNode = null;
				// Alias of Host/Device
				nodeSubNode = new SsSanNodeTreeNode("Alias", 3001, nodeEleNode, nodeEleNode, (int)oneNode.m_nodeIdx, (int)oneNode.m_nodeType, 0);
				nodeSubNode.m_itemValue = nodeEleNode.m_alias;
				nodeSubNode.Text = nodeSubNode.m_itemName + ": " + nodeSubNode.m_itemValue;
				nodeEleNode.Nodes.Add(nodeSubNode);
				// Vendor Id
				nodeSubNode = new SsSanNodeTreeNode(isHostNode ? "HBA Vendor" : "FEIB Vendor", 3002, nodeEleNode, nodeEleNode, (int)oneNode.m_nodeIdx, (int)oneNode.m_nodeType, 0);
				// Any vendor id other than the two listed keeps this default name.
				string vendorName = "BraveNor";
				switch (oneNode.m_vendorId) {
					case 201: vendorName = "Emulex"; break;
					case 6962: vendorName = "QLogic"; break;
				}
				nodeSubNode.m_itemValue = vendorName;
				nodeSubNode.Text = nodeSubNode.m_itemName + ": " + nodeSubNode.m_itemValue;
				nodeEleNode.Nodes.Add(nodeSubNode);

				// Adapter Count
				nodeSubNode = new SsSanNodeTreeNode(isHostNode ? "Adapter Count" : "FEIB Count", 3003, nodeEleNode, nodeEleNode, (int)oneNode.m_nodeIdx, (int)oneNode.m_nodeType, 0);
				// The shown count comes from m_adaptCnt, while the adapter loop below walks
				// m_adapters.Count, so the two are read from separate fields.
				nodeSubNode.m_itemValue = oneNode.m_adaptCnt.ToString();
				nodeSubNode.Text = nodeSubNode.m_itemName + ": " + nodeSubNode.m_itemValue;
				nodeEleNode.Nodes.Add(nodeSubNode);
				// Adapter Port Count
				nodeSubNode = new SsSanNodeTreeNode(isHostNode ? "Adapter Port Count" : "FEIB Port Count", 3004, nodeEleNode, nodeEleNode, (int)oneNode.m_nodeIdx, (int)oneNode.m_nodeType, 0);
				nodeSubNode.m_itemValue = oneNode.m_adaptPortCnt.ToString();
				nodeSubNode.Text = nodeSubNode.m_itemName + ": " + nodeSubNode.m_itemValue;
				nodeEleNode.Nodes.Add(nodeSubNode);
				// CPU Count
				nodeSubNode = new SsSanNodeTreeNode("CPU Count", 3005, nodeEleNode, nodeEleNode, (int)oneNode.m_nodeIdx, (int)oneNode.m_nodeType, 0);
				nodeSubNode.m_itemValue = oneNode.m_nodeCpuCnt.ToString();
				nodeSubNode.Text = nodeSubNode.m_itemName + ": " + nodeSubNode.m_itemValue;
				nodeEleNode.Nodes.Add(nodeSubNode);
				// CPU Model
				nodeSubNode = new SsSanNodeTreeNode("CPU Model", 3006, nodeEleNode, nodeEleNode, (int)oneNode.m_nodeIdx, (int)oneNode.m_nodeType, 0);
				nodeSubNode.m_itemValue = SsConst.ssByteArrayToString(oneNode.m_cpuModel, (int)oneNode.m_nodeCpuModelLen);
				nodeSubNode.Text = nodeSubNode.m_itemName + ": " + nodeSubNode.m_itemValue;
				nodeEleNode.Nodes.Add(nodeSubNode);
				// SCSI Command Timeout value (Host only)
				if (isHostNode) {
					nodeSubNode = new SsSanNodeTreeNode("SCSI Command Timeout Value", 3007, nodeEleNode, nodeEleNode, (int)oneNode.m_nodeIdx, (int)oneNode.m_nodeType, 0);
					nodeSubNode.m_itemValue = oneNode.m_scsiTov.ToString();
					nodeSubNode.Text = nodeSubNode.m_itemName + ": " + nodeSubNode.m_itemValue;
					nodeEleNode.Nodes.Add(nodeSubNode);
				}
				// SCSI Que Command Depth (Host only)
				if (isHostNode) {
					nodeSubNode = new SsSanNodeTreeNode("SCSI Device Queue Depth", 3008, nodeEleNode, nodeEleNode, (int)oneNode.m_nodeIdx, (int)oneNode.m_nodeType, 0);
					nodeSubNode.m_itemValue = oneNode.m_scsiQueDepth.ToString();
					nodeSubNode.Text = nodeSubNode.m_itemName + ": " + nodeSubNode.m_itemValue;
					nodeEleNode.Nodes.Add(nodeSubNode);
				}
				#endregion "Dump Basic Detail Data on the Node into Node Tree"

				#region "Dump Adapter List of the Node into Node Tree"
				// nodeSubNode keeps this list root for the whole adapter loop, where it serves as
				// the parent of each adapter item.
				nodeSubNode = new SsSanNodeTreeNode(isHostNode ? "Adapter List" : "FEIB List", SANNODE_TREENODE_TYPE_NL_NODE_ADAPTS_ROOT, nodeEleNode, nodeEleNode, (int)oneNode.m_nodeIdx, (int)oneNode.m_nodeType, 0);
				nodeSubNode.m_itemValue = "";
				nodeSubNode.Text = nodeSubNode.m_itemName;
				nodeEleNode.Nodes.Add(nodeSubNode);
				// adaptIdx is the position in m_adapters. It is used both as the item index and as
				// the module index in the mx lookups below.
				for (adaptIdx = 0; adaptIdx < oneNode.m_adapters.Count; adaptIdx++) {
					oneNodeAdapt = (SsOneNodeAdapt)oneNode.m_adapters[adaptIdx];

					nodeSubSubNode = new SsSanNodeTreeNode(isHostNode ? "adapter" : "feib", 5000, nodeEleNode, nodeSubNode, (int)oneNode.m_nodeIdx, (int)oneNode.m_nodeType, adaptIdx, Color.Blue);
					nodeSubSubNode.m_itemValue = "";
					nodeSubSubNode.Text = nodeSubSubNode.m_itemName + "[" + adaptIdx.ToString() + "]";
					nodeSubNode.Nodes.Add(nodeSubSubNode);

					nodeSubSubSubNode = null;
					// FCoE CNA Support
					nodeSubSubSubNode = new SsSanNodeTreeNode("FCoE CNA Support", 5001, nodeEleNode, nodeSubSubNode, (int)oneNode.m_nodeIdx, (int)oneNode.m_nodeType, 0);
					nodeSubSubSubNode.m_itemValue = (oneNodeAdapt.m_isFcoe == 1) ? "Yes" : "No";
					nodeSubSubSubNode.Text = nodeSubSubSubNode.m_itemName + ": " + nodeSubSubSubNode.m_itemValue;
					nodeSubSubNode.Nodes.Add(nodeSubSubSubNode);
					// Number of CPUs on the FEIB
					if (isHostNode == false) {
						nodeSubSubSubNode = new SsSanNodeTreeNode("FEIB CPU Count", 5002, nodeEleNode, nodeSubSubNode, (int)oneNode.m_nodeIdx, (int)oneNode.m_nodeType, 0);
						nodeSubSubSubNode.m_itemValue = oneNodeAdapt.m_adaptCpuCnt.ToString();
						nodeSubSubSubNode.Text = nodeSubSubSubNode.m_itemName + ": " + nodeSubSubSubNode.m_itemValue;
						nodeSubSubNode.Nodes.Add(nodeSubSubSubNode);
					}
					// CPU Model on the FEIB
					if (isHostNode == false) {
						nodeSubSubSubNode = new SsSanNodeTreeNode("FEIB CPU Model", 5003, nodeEleNode, nodeSubSubNode, (int)oneNode.m_nodeIdx, (int)oneNode.m_nodeType, 0);
						nodeSubSubSubNode.m_itemValue = SsConst.ssByteArrayToString(oneNodeAdapt.m_adaptCpuModel, (int)oneNodeAdapt.m_adaptCpuModelLen);
						nodeSubSubSubNode.Text = nodeSubSubSubNode.m_itemName + ": " + nodeSubSubSubNode.m_itemValue;
						nodeSubSubNode.Nodes.Add(nodeSubSubSubNode);
					}

					#region "Dump All the Ports of the Adapter into Node Tree"
					for (nodeAdaptPortIdx = 0; nodeAdaptPortIdx < oneNodeAdapt.m_ports.Count; nodeAdaptPortIdx++) {
						oneNodeAdaptPort = (SsOneNodeAdaptPort)oneNodeAdapt.m_ports[nodeAdaptPortIdx];

						// Ports hang directly under their adapter item. Port 0 reads "Port:
						// port[0]".
						nodeSubSubSubNode = new SsSanNodeTreeNode("port", 6001, nodeEleNode, nodeSubSubNode, (int)oneNode.m_nodeIdx, (int)oneNode.m_nodeType, nodeAdaptPortIdx, Color.Blue);
						nodeSubSubSubNode.m_itemValue = "";
						nodeSubSubSubNode.Text = "Port: " + nodeSubSubSubNode.m_itemName + "[" + nodeAdaptPortIdx.ToString() + "]";
						nodeSubSubNode.Nodes.Add(nodeSubSubSubNode);

						// The link merge runs only when all three switch datasets are loaded.
						// Otherwise the port objects keep the values they arrived with.
						if (m_sanSwData != null && m_sanSwMxLinkTable != null && m_vsanData != null) {
							#region "combine with info from SW Config Data"
							// The mx device type mirrors isHostNode: 1 for a host and 2 for a
							// device.
							mxDevType = (oneNode.m_nodeType == 1) ? 1 : 2;
							isConnected = sanSwConfig_isDeviceConnected((int)oneNode.m_nodeIdx, adaptIdx, nodeAdaptPortIdx, mxDevType);
							// mxId is derived from the type and the node, adapter and port
							// indexes. It is stored on the port even when the port is not
							// connected.
							mxId = SsConst.ssGetMxIdByIdxAndType(mxDevType, (int)oneNode.m_nodeIdx, adaptIdx, nodeAdaptPortIdx);
							oneNodeAdaptPort.m_mxId = (uint)mxId;
							if (isConnected) {
								oneNodeAdaptPort.m_cablePushed = 1;
								oneNodeAdaptPort.m_adjType = 3;
								// The loop looks for the link whose b side matches this port's
								// node, adapter, port, mxId and type, and takes its a side as the
								// neighbour. The first match wins. If nothing matches, the
								// neighbour fields keep their prior values and the VSAN lookup
								// uses those.
								for (mxLinkEntryIdx = 0; mxLinkEntryIdx < m_sanSwMxLinkTable.m_mxEntries.Count; mxLinkEntryIdx++) {
									mxLink = (SsMxLinkEntry)m_sanSwMxLinkTable.m_mxEntries[mxLinkEntryIdx];
									if (mxLink.m_entityIdx_b == (long)oneNode.m_nodeIdx && mxLink.m_moduleIdx_b == adaptIdx && mxLink.m_portIdx_b == nodeAdaptPortIdx
										&& mxLink.m_mxId_b == mxId && mxLink.m_mxDevType_b == mxDevType
									) {
										oneNodeAdaptPort.m_adjMxId = (uint)mxLink.m_mxId_a;
										oneNodeAdaptPort.m_adjLocEntityIdx = (uint)mxLink.m_entityIdx_a;
										oneNodeAdaptPort.m_adjLocModuleIdx = (uint)mxLink.m_moduleIdx_a;
										oneNodeAdaptPort.m_adjLocPortIdx = (uint)mxLink.m_portIdx_a;
										break;
									}
								}
								// The VSAN owner is looked up by the neighbour's location, not by
								// this port. When no owner is found, m_vsanId and m_vlanId are
								// left unchanged.
								vsan = vsanCommon_getPortVsanOwner((int)oneNodeAdaptPort.m_adjLocEntityIdx, (int)oneNodeAdaptPort.m_adjLocModuleIdx, (int)oneNodeAdaptPort.m_adjLocPortIdx);
								if (vsan != null) {
									oneNodeAdaptPort.m_vsanId = vsan.m_vsanId;
									oneNodeAdaptPort.m_vlanId = vsan.m_vlanId;
								}
							}
							#endregion "combine with info from SW Config Data"
						}
					}
					#endregion "Dump All the Ports of the Adapter into Node Tree"
				}
				#endregion "Dump Adapter List of the Node into Node Tree"

				#region "Dump SCSI Storage Device List of the Node into Node Tree"
				// Both node types get this list; only the labels differ between hosts and devices.
				nodeSubNode = new SsSanNodeTreeNode(isHostNode ? "SCSI Device List" : "Logical Unit List", SANNODE_TREENODE_TYPE_NL_NODE_SCSI_DEVS_ROOT, nodeEleNode, nodeEleNode, (int)oneNode.m_nodeIdx, (int)oneNode.m_nodeType, 0);
				nodeSubNode.m_itemValue = "";
				nodeSubNode.Text = nodeSubNode.m_itemName;
				nodeEleNode.Nodes.Add(nodeSubNode);

				for (nodeScsiIdx = 0; nodeScsiIdx < oneNode.m_scsiDevs.Count; nodeScsiIdx++) {
					oneNodeScsiDev = (SsOneNodeScsiDev)oneNode.m_scsiDevs[nodeScsiIdx];
					nodeSubSubNode = new SsSanNodeTreeNode(isHostNode ? "SCSI" : "LUN", SANNODE_TREENODE_TYPE_NL_NODE_SCSI_DEV_ONE, nodeEleNode, nodeSubNode, (int)oneNode.m_nodeIdx, (int)oneNode.m_nodeType, nodeScsiIdx);
					// The item shows the OS device id rather than the list position, so m_osDevId
					// 5 reads "SCSI(DeviceId: 5)".
					nodeSubSubNode.m_itemValue = oneNodeScsiDev.m_osDevId.ToString();
					nodeSubSubNode.Text = nodeSubSubNode.m_itemName + "(DeviceId: " + nodeSubSubNode.m_itemValue + ")";
					nodeSubNode.Nodes.Add(nodeSubSubNode);
				}
				#endregion "Dump SCSI Storage Device List of the Node into Node Tree"

				#region "Add IOGEN List of a Host Node into Node Tree"
				if (isHostNode) {
					nodeSubNode = new SsSanNodeTreeNode("IO Generator List", SANNODE_TREENODE_TYPE_NL_NODE_IOGENS_ROOT, nodeEleNode, nodeEleNode, (int)oneNode.m_nodeIdx, (int)oneNode.m_nodeType, 0);
					nodeSubNode.m_itemValue = "";
					nodeSubNode.Text = nodeSubNode.m_itemName;
					nodeEleNode.Nodes.Add(nodeSubNode);

					for (nodeIoGenIdx = 0; nodeIoGenIdx < oneNode.m_ioGens.Count; nodeIoGenIdx++) {
						oneNodeIoGen = (SsOneNodeIoGen)oneNode.m_ioGens[nodeIoGenIdx];
						nodeSubSubNode = new SsSanNodeTreeNode("iogen", SANNODE_TREENODE_TYPE_NL_NODE_IOGEN_ONE, nodeEleNode, nodeSubNode, (int)oneNode.m_nodeIdx, (int)oneNode.m_nodeType, nodeIoGenIdx);
						// m_itemValue holds the list position, while the text shows m_indexMajor.
						// Position 0 with m_indexMajor 3 is stored as "0" but reads "iogen[3]".
						nodeSubSubNode.m_itemValue = nodeIoGenIdx.ToString();
						nodeSubSubNode.Text = nodeSubSubNode.m_itemName + "[" + oneNodeIoGen.m_indexMajor.ToString() + "]";
						nodeSubNode.Nodes.Add(nodeSubSubNode);
					}
				}
				#endregion "Add IOGEN List of a Host Node into Node Tree"

				#region "Add Client List of a Device Node into Node Tree"
				if (isHostNode == false) {
					nodeSubNode = new SsSanNodeTreeNode("Client Host List", SANNODE_TREENODE_TYPE_NL_NODE_CLIENTS_ROOT, nodeEleNode, nodeEleNode, (int)oneNode.m_nodeIdx, (int)oneNode.m_nodeType, 0);
					nodeSubNode.m_itemValue = "";
					nodeSubNode.Text = nodeSubNode.m_itemName;
					nodeEleNode.Nodes.Add(nodeSubNode);

					for (nodeClientIdx = 0; nodeClientIdx < oneNode.m_clients.Count; nodeClientIdx++) {
						oneNodeClient = (SsOneNodeClient)oneNode.m_clients[nodeClientIdx];
						nodeSubSubNode = new SsSanNodeTreeNode("Client", SANNODE_TREENODE_TYPE_NL_NODE_CLIENT_ONE, nodeEleNode, nodeSubNode, (int)oneNode.m_nodeIdx, (int)oneNode.m_nodeType, nodeClientIdx);
						// Each client item shows the host id of that client, for example
						// "Client(HostId: 4)".
						nodeSubSubNode.m_itemValue = oneNodeClient.m_hostId.ToString();
						nodeSubSubNode.Text = nodeSubSubNode.m_itemName + "(HostId: " + nodeSubSubNode.m_itemValue + ")";
						nodeSubNode.Nodes.Add(nodeSubSubNode);
					}
				}
				#endregion "Add Client List of a Device Node into Node Tree"

				#region "Add Backend Storage of a Device Node into Node Tree"
				if (isHostNode == false) {
					nodeSubNode = new SsSanNodeTreeNode("Backend Storage", SANNODE_TREENODE_TYPE_NL_NODE_BACKEND_ROOT, nodeEleNode, nodeEleNode, (int)oneNode.m_nodeIdx, (int)oneNode.m_nodeType, 0);
					nodeSubNode.m_itemValue = "";
					nodeSubNode.Text = nodeSubNode.m_itemName;
					nodeEleNode.Nodes.Add(nodeSubNode);

					for (nodeBackendIdx = 0; nodeBackendIdx < oneNode.m_backends.Count; nodeBackendIdx++) {
						oneNodeBackend = (SsOneNodeBackend)oneNode.m_backends[nodeBackendIdx];
						nodeSubSubNode = new SsSanNodeTreeNode("backend", SANNODE_TREENODE_TYPE_NL_NODE_BACKEND_ONE, nodeEleNode, nodeSubNode, (int)oneNode.m_nodeIdx, (int)oneNode.m_nodeType, nodeBackendIdx);
						// The underscore replacement is written back into the backend object
						// itself, so the data passed in is changed, not only its display.
						oneNodeBackend.m_szBackendName = oneNodeBackend.m_szBackendName.Replace("_", " ");
						nodeSubSubNode.m_itemValue = oneNodeBackend.m_szBackendName;
						nodeSubSubNode.Text = nodeSubSubNode.m_itemName + "[" + nodeBackendIdx + "]: " + nodeSubSubNode.m_itemValue;
						nodeSubNode.Nodes.Add(nodeSubSubNode);
						// The backend at m_backendIdx is marked active. Its blue colour is also
						// kept in m_foreColor, next to ForeColor.
						if (nodeBackendIdx == (long)oneNode.m_backendIdx) {
							nodeSubSubNode.Text += " (Active)";
							nodeSubSubNode.ForeColor = Color.Blue;
							nodeSubSubNode.m_foreColor = nodeSubSubNode.ForeColor;
						}
					}
					// Update the backend node text
					if (oneNode.m_backendIdx >= 0 && oneNode.m_backendIdx < oneNode.m_backends.Count) {
						oneNodeBackend = (SsOneNodeBackend)oneNode.m_backends[(int)oneNode.m_backendIdx];
						strBackendName = oneNodeBackend.m_szBackendName;
						// This uses the name after the underscores were replaced, so "my_disk"
						// shows as "Backend Storage (my disk)".
						nodeSubNode.Text = nodeSubNode.m_itemName + " (" + strBackendName + ")";
					}
				}
				#endregion "Add Backend Storage of a Device Node into Node Tree"

				// The subtree is attached to its root only after it is fully built.
				if (isHostNode) {
					m_nodeListHostRoot.Nodes.Add(nodeEleNode);
				} else {
					m_nodeListDevRoot.Nodes.Add(nodeEleNode);
				}
			}
		}
		// Load SAN Node Data 
		private void nodeLoad_loadSanNodeData(SsLoadSaveEngineInfoHeader loadEngHdr)
		{
			m_writeLog("Loading SAN Node Data returned", 0);
			#region "Node Data Gui Initalization"
			// The mutex guards the node data fields set below. The finally block releases it even
			// when list loading throws, for example on a missing root.
			m_nodeAccessLock.WaitOne();
			try
			{
				m_outstdSaveFlags &= uint.MaxValue;
				// The node GUI is initialised before the list is loaded into it.
				nodeCommon_initSanNodeGui();
				m_nodeData = loadEngHdr.m_nodeData;
				// The clone is taken before nodeLoad_loadSanNodeList, which then writes port link
				// fields and backend names into m_nodeData.
				m_nodeDataCopy = (SsAllSanNodes)m_nodeData.Clone();
				// Clearing the undo copy means no undo state from before this load carries over.
				m_nodeUndoDataCopy = null;
				nodeLoad_loadSanNodeList(m_nodeData);
			}
			finally
			{
				m_nodeAccessLock.ReleaseMutex();
			}
			#endregion "Node Data Gui Initalization"
		}
		#endregion "Node data load"

	}	//class
}	//ns
