/*
 * Clones a selected host or device in the offline node configuration a requested number of times,
 * and can restore the configuration from a snapshot taken just before the cloning. The clone
 * handler checks input and per-type limits, saves m_nodeData into m_nodeUndoDataCopy, and appends
 * copies with new indices, aliases and port identifiers and with their links cleared. It then
 * reloads the view and flags node data as unsaved. The undo handler swaps m_nodeData back to a
 * copy of that snapshot, and both handlers hold m_nodeAccessLock while they work. Three helpers
 * walk up from an attribute-list tree node to the port, client or backend entity it belongs to.
 */
using System;
using System.Net.Sockets;
using System.Reflection;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;
using SimSANs_v4_Common;

namespace IxmeLin
{
	public partial class SsConsoleEngCtrlPanel : System.Windows.Forms.Form
	{
		/// <summary>
		/// Any exception thrown after the sanity check, including the input errors raised here,
		/// ends in the single catch block and is shown in a message box.
		/// </summary>
		private void button_node_cloneNode_Click(object sender, System.EventArgs e)
		{
			// Check host or device is selected
			if (!nodeConfig_sanityCheckForOfflineOp("clone san node entity", sender, e))
				return;
			MethodBase myMethod = MethodInfo.GetCurrentMethod();
			String debugHeader = "(" + myMethod.Name + ") >> ";
			// isLocked records whether WaitOne returned, so the catch block releases the mutex
			// only when this handler holds it.
			bool isLocked = false;

			try
			{
				m_nodeAccessLock.WaitOne();
				isLocked = true;

				// Check input + Get input count
				if (textBox_node_cloneCnt.Text == "")
					throw new Exception("Please input Clone Count.");
				if (treeView_node_nodeList.SelectedNode == null)
					throw new Exception("Please select a san node from Node List");
				SsSanNodeTreeNode sanNodeTreeNode = (SsSanNodeTreeNode)treeView_node_nodeList.SelectedNode;
				// Only tree nodes of type 3000 are accepted as a host or device entry.
				if (sanNodeTreeNode.m_treeNodeType != 3000)
					throw new Exception("Please selecte a host or device from Node List");
				int entityType = sanNodeTreeNode.m_sanNodeEntityType;
				// Convert.ToInt32 throws on non-numeric text, so that case is reported through the
				// same message box as the other input errors.
				int cloneCnt = System.Convert.ToInt32(textBox_node_cloneCnt.Text);
				if (cloneCnt <= 0)
					throw new Exception("Invalid clone count value (" + cloneCnt + ")");
				// Counts existing nodes of type 1 and type 2; each count also becomes the index
				// given to the next clone of that type.
				int hostCnt = 0, devCnt = 0;				
				for (int i = 0; i < m_nodeData.m_nodes.Count; i++)
				{
					SsOneNode nodeEntity = (SsOneNode)m_nodeData.m_nodes[i];
					if (nodeEntity.m_nodeType == 1u)
						hostCnt++;
					else if (nodeEntity.m_nodeType == 2u)
						devCnt++;
				}
				// Type 1 is limited to 64 nodes and every other type to 4. For example, with 60
				// hosts and a clone count of 5, the total is 65, which is over 64, so the message
				// allows at most 4.
				if (entityType == 1)
				{
					if (hostCnt >= 64)
						throw new Exception("Host count (" + 64 + ") limit reached");
					if((hostCnt + cloneCnt) > 64)
						throw new Exception("Host clone count cannot exceed " + (64 - hostCnt));
				}
				else
				{
					if (devCnt >= 4)
						throw new Exception("Device count (" + 4 + ") limit reached");
					if ((devCnt + cloneCnt) > 4)
						throw new Exception("Device clone count cannot exceed " + (4 - devCnt));
				}
				
				// Found the selected node
				m_nodeUndoDataCopy = (SsAllSanNodes)m_nodeData.Clone();
				// The snapshot above is taken only after every check passes and before anything
				// changes, so undo returns to the state before this batch.
				int hitIdx = sanNodeTreeNode.m_sanNodeIdx;
				SsOneNode sanNodeEntity = nodeCommon_getNodeEntity(hitIdx, entityType, m_nodeData);
				// Confirms that the entity found by index really is the selected node before it is
				// used as the clone source.
				if (hitIdx != (int)sanNodeEntity.m_nodeIdx)
					throw new Exception("Mismatch node index (" + sanNodeEntity.m_nodeIdx + "," + hitIdx + ")");

				// Clone loop
				for (int i = 0; i < cloneCnt; i++)
				{
					// Clone
					SsOneNode newSanNodeEntity = (SsOneNode)sanNodeEntity.Clone();
					// Indices continue from the current count. With 3 hosts, two clones get
					// indices 3 and 4, because hostCnt is incremented at the end of each pass.
					newSanNodeEntity.m_nodeIdx = (uint)((entityType == 1) ? hostCnt : devCnt);

					// Update node alias
					newSanNodeEntity.m_szAlias = ((entityType == 1) ? "HOST[" : "DEVICE[") + newSanNodeEntity.m_nodeIdx.ToString() + "]";
					// The alias length is capped at 64. "HOST[3]" gives 7, and only that many
					// bytes are copied into m_alias.
					newSanNodeEntity.m_aliasLen = (uint)((newSanNodeEntity.m_szAlias.Length > 64) ?
						64 : newSanNodeEntity.m_szAlias.Length);
					byte[] alias = SsConst.ssStringToByteArray(newSanNodeEntity.m_szAlias);
					Array.Copy(alias, newSanNodeEntity.m_alias, newSanNodeEntity.m_aliasLen);

					// Update clients
					if (entityType == 2)
					{
						// Reset client info
						for (int j = 0; j < newSanNodeEntity.m_clients.Count; j++)
						{
							// For devices, each client's m_init, m_tgt and m_lun lists and their
							// counts are emptied, so the clone carries none of the source's client
							// entries.
							SsOneNodeClient clientData = (SsOneNodeClient)newSanNodeEntity.m_clients[j];
							clientData.m_init.Clear();
							clientData.m_initCnt = 0;
							clientData.m_tgt.Clear();
							clientData.m_tgtCnt = 0;
							clientData.m_lun.Clear();
							clientData.m_lunCnt = 0;
						}

						// Update sip/swip/dip
						for (int j = 0; j < newSanNodeEntity.m_scsiDevs.Count; j++)
						{
							SsOneNodeScsiDev scsiDev = (SsOneNodeScsiDev)newSanNodeEntity.m_scsiDevs[j];
							// Client attachments of each SCSI device are dropped for the same
							// reason.
							scsiDev.m_clientAtt.Clear();
							scsiDev.m_clientAttCnt = 0;

							// Builds an 8-byte identifier whose byte 5 is the new node index and
							// byte 7 is the one-based device position. Each clone and each of its
							// devices therefore gives _calcTgtDevSnAndWwid a different input.
							byte[] devMxId = new byte[8];
							devMxId[0] = 101;
							devMxId[1] = 24;
							devMxId[2] = 90;
							devMxId[3] = 4;
							devMxId[4] = 0;
							devMxId[5] = (byte)newSanNodeEntity.m_nodeIdx;
							devMxId[6] = 0;
							devMxId[7] = (byte)(j + 1);
							_calcTgtDevSnAndWwid(scsiDev, devMxId);
						}
					}
					
					// Update ioGens
					if (entityType == 1)
					{
						// For hosts, each entry in m_ioGens loses its target: the device id is set
						// to 0xFFFFFFFF and the WWN bytes and string are cleared.
						for (int j = 0; j < newSanNodeEntity.m_ioGens.Count; j++)
						{
							SsOneNodeIoGen ioGenData = (SsOneNodeIoGen)newSanNodeEntity.m_ioGens[j];
							ioGenData.m_deviceId = 0xFFFFFFFF;
							Array.Clear(ioGenData.m_deviceWwn, 0, 8);
							ioGenData.m_szDevWwn = "";
						}
					}

					// Update adapter
					for (int j = 0; j < newSanNodeEntity.m_adapters.Count; j++)
					{
						SsOneNodeAdapt adaptData = (SsOneNodeAdapt)newSanNodeEntity.m_adapters[j];

						for (int k = 0; k < adaptData.m_ports.Count; k++)
						{
							SsOneNodeAdaptPort portData = (SsOneNodeAdaptPort)adaptData.m_ports[k];

							// Reset peer port info
							portData.m_adjLocEntityIdx = 0xFFFFFFFF;
							// The adjacent fields are set to 0xFFFFFFFF and the type to 0, so the
							// cloned port is not linked to the source port's peer.
							portData.m_adjLocModuleIdx = 0xFFFFFFFF;
							portData.m_adjLocPortIdx = 0xFFFFFFFF;
							portData.m_adjMxId = 0xFFFFFFFF;
							portData.m_adjType = 0;

							// Update mxId 
							int portEntityType = (entityType == 1) ? 1 : 2;
							// The mxId is derived from the entity type, the new node index, the
							// adapter index and the port index, so it differs from the source
							// port's value.
							portData.m_mxId = (uint)SsConst.ssGetMxIdByIdxAndType(portEntityType, (int)newSanNodeEntity.m_nodeIdx, 
								(int)adaptData.m_adaptIdx, (int)portData.m_portIdx);

							// Reset cable presence
							portData.m_cablePushed = 0;
							// Cable presence, VLAN and VSAN are reset to 0 along with the peer
							// fields.
							portData.m_vlanId = 0;
							portData.m_vsanId = 0;

							// Update wwn and mac 
							nodeConfig_setPortWwnAndMac(newSanNodeEntity, adaptData, portData);
						}
					}
					
					// Update index count
					if (entityType == 1)
						hostCnt++;
					else if (entityType == 2)
						devCnt++;

					// Add cloned node to the current host node list
					m_nodeData.m_nodes.Add(newSanNodeEntity);
					// m_numNodes is kept equal to the list count after each append.
					m_nodeData.m_numNodes = (uint)m_nodeData.m_nodes.Count;
				}
				
				// The view is reloaded, then ENG_SAVE_OUTSTD_NODE is set to mark the node data as
				// not yet saved.
				nodeCommon_reloadCurrentData();
				m_outstdSaveFlags |= ENG_SAVE_OUTSTD_NODE;

				m_nodeAccessLock.ReleaseMutex();
				isLocked = false;
			}
			catch (Exception exc)
			{
				if (isLocked) m_nodeAccessLock.ReleaseMutex();
				MessageBox.Show("ERROR: Unable to clone san node (" + exc.Message + ")");
			}
		}
		
		private void button_node_undo_Click(object sender, System.EventArgs e)
		{
			// Check host or device is selected
			if (!nodeConfig_sanityCheckForOfflineOp("undo san node entity change", sender, e))
				return;
			MethodBase myMethod = MethodInfo.GetCurrentMethod();
			String debugHeader = "(" + myMethod.Name + ") >> ";
			bool isLocked = false;

			try
			{
				m_nodeAccessLock.WaitOne();
				isLocked = true;

				// Restore backup node config
				m_nodeData = (SsAllSanNodes)m_nodeUndoDataCopy.Clone();
				nodeCommon_reloadCurrentData();

				m_nodeAccessLock.ReleaseMutex();
				isLocked = false;
			}
			catch (Exception exc)
			{
				if (isLocked) m_nodeAccessLock.ReleaseMutex();
				MessageBox.Show("ERROR: Unable to undo san node change (" + exc.Message + ")");
			}

		} 
		
		/*
		 * Get port entity from adapt port attribute list node
		 */
		private SsOneNodeAdaptPort _getEntityAdaptPortByAttrListNode(SsSanNodeTreeNode alPortAttrNode, SsAllSanNodes nodeData)
		{
			// Get parent entities
			SsSanNodeTreeNode portNode = (SsSanNodeTreeNode)alPortAttrNode.m_parentTreeNode;
			if (portNode == null)
				return null;
			// Expects the chain attribute node → port node → adapter node, and returns null as
			// soon as a parent is missing.
			SsSanNodeTreeNode adaptNode = (SsSanNodeTreeNode)portNode.m_parentTreeNode;
			if (adaptNode == null)
				return null;
			SsOneNodeAdaptPort portEntity = null;

			// The grandparent must have type 6001. Its m_itemIdx is passed as the port index and
			// its own parent's m_itemIdx as the adapter index.
			if (adaptNode.m_treeNodeType != 6001)
				return null;
			else
			{
				int portIdx = adaptNode.m_itemIdx;
				SsSanNodeTreeNode adaptSetNode = (SsSanNodeTreeNode)adaptNode.m_parentTreeNode;
				int adaptIdx = adaptSetNode.m_itemIdx;
				SsSanNodeTreeNode rootNode = (SsSanNodeTreeNode)adaptNode.m_entityTreeNode;
				int sanNodeIdx = adaptNode.m_sanNodeIdx;
				int entityType = adaptNode.m_sanNodeEntityType;
				portEntity = nodeCommon_getPortData(sanNodeIdx, adaptIdx, portIdx, entityType, nodeData);
			}

			return portEntity;
		}

		/*
		 * Get client entity from client attribute list client
		 */
		private SsOneNodeClient _getEntityClientByAttrListNode(SsSanNodeTreeNode alClientAttrNode, SsAllSanNodes nodeData)
		{
			// Validate param
			if ((alClientAttrNode.m_treeNodeType != SANNODE_TREENODE_TYPE_AL_CLIENT_INIT_ROOT) &&
				(alClientAttrNode.m_treeNodeType != SANNODE_TREENODE_TYPE_AL_CLIENT_TGT_ROOT) &&
				(alClientAttrNode.m_treeNodeType != SANNODE_TREENODE_TYPE_AL_CLIENT_LUN_ROOT))
				return null;

			// Get parent entities
			SsSanNodeTreeNode clientNode = (SsSanNodeTreeNode)alClientAttrNode.m_parentTreeNode;
			// Only the three client root types pass the check above. The parent is the client
			// node, and its parent must be a single-client entry.
			if (clientNode == null)
				return null;
			SsSanNodeTreeNode sanNode = (SsSanNodeTreeNode)clientNode.m_parentTreeNode;
			if (sanNode == null)
				return null;
			SsOneNodeClient clientEntity = null;

			if (sanNode.m_treeNodeType != SANNODE_TREENODE_TYPE_NL_NODE_CLIENT_ONE)
				return null;
			else
			{
				// The client index is parsed from m_itemValue. A non-numeric value throws here and
				// is not caught inside this helper.
				int clientIdx = System.Convert.ToInt32(sanNode.m_itemValue);
				int sanNodeIdx = sanNode.m_sanNodeIdx;
				int entityType = sanNode.m_sanNodeEntityType;
				clientEntity = nodeCommon_getClientData(sanNodeIdx, clientIdx, entityType, nodeData);
			}

			return clientEntity;
		}

		/*
		 * Get backend entity from backend attribute list attribute
		 */
		private SsOneNodeBackend _getEntityBackendByAttrListNode(SsSanNodeTreeNode alBackendAttrNode, SsAllSanNodes nodeData)
		{
			// Validate param
			if ((alBackendAttrNode.m_treeNodeType != SANNODE_TREENODE_TYPE_AL_BACKEND_SEQHI) &&
				(alBackendAttrNode.m_treeNodeType != SANNODE_TREENODE_TYPE_AL_BACKEND_SEQLO) &&
				(alBackendAttrNode.m_treeNodeType != SANNODE_TREENODE_TYPE_AL_BACKEND_SEQ_DIST) &&
				(alBackendAttrNode.m_treeNodeType != SANNODE_TREENODE_TYPE_AL_BACKEND_RNDHI) &&
				(alBackendAttrNode.m_treeNodeType != SANNODE_TREENODE_TYPE_AL_BACKEND_RNDLO) &&
				(alBackendAttrNode.m_treeNodeType != SANNODE_TREENODE_TYPE_AL_BACKEND_RND_DIST) &&
				(alBackendAttrNode.m_treeNodeType != SANNODE_TREENODE_TYPE_AL_BACKEND_ROOT))
				return null;

			// Get parent entities
			SsSanNodeTreeNode backendNode = null;
			// A backend root node is used directly as the backend node, while its attribute
			// children step up one level first, so both reach the same grandparent check.
			if (alBackendAttrNode.m_treeNodeType == SANNODE_TREENODE_TYPE_AL_BACKEND_ROOT)
				backendNode = alBackendAttrNode;
			else
				backendNode = (SsSanNodeTreeNode)alBackendAttrNode.m_parentTreeNode;
			if (backendNode == null)
				return null;
			SsSanNodeTreeNode sanNode = (SsSanNodeTreeNode)backendNode.m_parentTreeNode;
			if (sanNode == null)
				return null;
			SsOneNodeBackend backendEntity = null;

			if (sanNode.m_treeNodeType != SANNODE_TREENODE_TYPE_NL_NODE_BACKEND_ONE)
				return null;
			else
			{
				// The backend index comes from m_itemIdx, whereas the client helper parses
				// m_itemValue.
				int backendIdx = sanNode.m_itemIdx;
				int sanNodeIdx = sanNode.m_sanNodeIdx;
				int entityType = sanNode.m_sanNodeEntityType;
				backendEntity = nodeCommon_getBackendData(sanNodeIdx, backendIdx, entityType, nodeData);
			}

			return backendEntity;
		}

	}
}
