/*
 * Event handlers for a Windows Forms console that edit an in-memory model of simulated storage and
 * host nodes while offline, and undo the most recent edit. Each editing handler passes
 * `nodeConfig_sanityCheckForOfflineOp`, takes `m_nodeAccessLock`, and saves a clone of
 * `m_nodeData` into `m_nodeUndoDataCopy`. It then changes the node, adapter or port entity behind
 * the tree item remembered in `prevSelectedNodeListNode`, and refreshes that tree item's text or
 * reloads the whole view. The two undo handlers clone the saved snapshot back into `m_nodeData`
 * and rebuild the node-list or attribute-list display from it. Every exit taken after the lock is
 * acquired releases the lock before returning.
 */
using System;
using System.Collections;
using System.Windows.Forms;


namespace IxmeLin
{
    public partial class SsConsoleEngCtrlPanel : Form
    {
        /// <summary>
        /// Restores the saved snapshot and then redraws the remembered node-list tree item from the
        /// restored data, so the label matches the model again. Simple value items get their label
        /// rebuilt in place. Adapter and port count items trigger a full reload, because those
        /// changes add or remove whole subtrees. Zone items have their child entries cleared and
        /// rebuilt.
        /// </summary>
        private void toolStripMenuItem_nodeOffline_undoLastNodeItem_Click(object sender, System.EventArgs e)
        {
            // Every handler in this file starts with the same offline-operation check and does
            // nothing when it fails; the string only names the operation being attempted.
            if (false == nodeConfig_sanityCheckForOfflineOp(
                "undo node list item",
                sender,
                e
                )) { return; }
            // The mutex guards `m_nodeData` and the tree items built from it, so each path below
            // must call `ReleaseMutex` exactly once before leaving.
            m_nodeAccessLock.WaitOne();
            // The snapshot is cloned rather than assigned, so `m_nodeUndoDataCopy` stays untouched
            // and a second undo restores the same state again. When no edit has been made yet, the
            // current data stays as it is and only the display is refreshed.
            if (null != m_nodeUndoDataCopy)
            {
                m_nodeData = m_nodeUndoDataCopy.Clone()
                    as SimSANs_v4_Common.SsAllSanNodes;
            }
            if (null != prevSelectedNodeListNode)
            {
                SsSanNodeTreeNode selectedTreeNode
                    = prevSelectedNodeListNode;
                // The tree item carries the node index and entity type that locate its entity in
                // the freshly restored `m_nodeData`. A reference taken before the restore would
                // point into the discarded model.
                int nodeNum = selectedTreeNode.m_sanNodeIdx;
                int nodeEntityType = selectedTreeNode.m_sanNodeEntityType;
                SimSANs_v4_Common.SsOneNode nodeEntity = nodeCommon_getNodeEntity(
                    (int)nodeNum, nodeEntityType, m_nodeData
                    );
                // When the restored model has no entity at that index and type, nothing can be
                // redrawn, so the lock is released and the handler leaves early.
                if (null == nodeEntity)
                {
                    m_nodeAccessLock.ReleaseMutex();
                    return;
                }
                // Each branch re-reads one field from the restored entity and rewrites the label
                // in the "name: value" form that the editing handlers also use.
                switch (selectedTreeNode.m_treeNodeType)
                {
                case SANNODE_TREENODE_TYPE_NL_NODE_LOCALNAME_ONE:
                    selectedTreeNode.m_itemValue = nodeEntity.m_szAlias;
                    selectedTreeNode.Text
                        = selectedTreeNode.m_itemName + ": "
                        + selectedTreeNode.m_itemValue;
                    break;
                // Undoing a vendor change must also push the restored vendor id into every port,
                // because the vendor-set handler wrote it there as well as into the node.
                case SANNODE_TREENODE_TYPE_NL_NODE_VENDOR_ONE:
                    string szVendorName = "Unknown Vendor";
                    // Only the three vendor ids that the vendor combo box can produce are mapped
                    // back to their display names; any other id is shown as "Unknown Vendor".
                    switch (nodeEntity.m_vendorId)
                    {
                    case 6962:  // VendorId for "QLogic": 0x1B32
                        szVendorName = "QLogic";
                        break;
                    case 201:   // 0x000C9
                        szVendorName = "Emulex";
                        break;
                    case 5342624:
                        szVendorName = "SimSANs";
                        break;
                    default: break;
                    }
                    // Splits the 24-bit vendor id into three bytes, high to low. For 6962
                    // (0x1B32): 6962 / 65536 = 0, (6962 - 0) / 256 = 27 (0x1B), and 6962 - 0 -
                    // 27*256 = 50 (0x32). Any bits above the low 24 are lost when the first byte
                    // is cast.
                    byte vendor1Val
                        = (byte)(nodeEntity.m_vendorId
                        / 0x010000);
                    byte vendor2Val
                        = (byte)((nodeEntity.m_vendorId
                        - (vendor1Val
                        * 0x010000))
                        / 0x0100);
                    byte vendor3Val = (byte)(nodeEntity.m_vendorId
                        - (vendor1Val
                        * 0x010000)
                        - (vendor2Val
                        * 0x0100));
                    nodeConfig_updateVendorForAllPorts(
                        nodeEntity, vendor1Val, vendor2Val, vendor3Val
                        );
                    selectedTreeNode.m_itemValue = szVendorName;
                    selectedTreeNode.Text
                        = selectedTreeNode.m_itemName + ": "
                        + selectedTreeNode.m_itemValue;
                    break;
                // A count change rebuilds adapter or port subtrees, so a reload of the current
                // data is used instead of a label update.
                case SANNODE_TREENODE_TYPE_NL_NODE_ADAPT_CNT_ONE:
                    nodeCommon_reloadCurrentData();
                    break;
                case SANNODE_TREENODE_TYPE_NL_NODE_PORT_CNT_ONE:
                    nodeCommon_reloadCurrentData();
                    break;
                case SANNODE_TREENODE_TYPE_NL_NODE_CPU_CNT_ONE:
                    selectedTreeNode.m_itemValue
                        = nodeEntity.m_nodeCpuCnt.ToString();
                    selectedTreeNode.Text
                        = selectedTreeNode.m_itemName + ": "
                        + selectedTreeNode.m_itemValue;
                    break;
                case SANNODE_TREENODE_TYPE_NL_NODE_CPU_MODEL_ONE:
                    selectedTreeNode.m_itemValue = nodeEntity.m_szCpuModel;
                    selectedTreeNode.Text
                        = selectedTreeNode.m_itemName + ": "
                        + selectedTreeNode.m_itemValue;
                    break;
                // Handle the SsOneNodeAdapt object instead.
                case SANNODE_TREENODE_TYPE_NL_NODE_FEIB_CPU_CNT_ONE:
                    {
                        // FEIB items hang under an adapter tree node, and that parent's
                        // `m_itemIdx` is the adapter index passed to `nodeCommon_getAdaptData`.
                        // This relies on the parent really being an `SsSanNodeTreeNode`.
                        SsSanNodeTreeNode hostbusTreeNode
                            = prevSelectedNodeListNode
                            .m_parentTreeNode as SsSanNodeTreeNode;
                        int adaptIdx = hostbusTreeNode.m_itemIdx;
                        SimSANs_v4_Common.SsOneNodeAdapt nodeAdaptEntity
                           = nodeCommon_getAdaptData(
                           (int)nodeNum, (int)adaptIdx
                           , nodeEntityType
                           , m_nodeData
                           );
                        // When the adapter index does not exist in the restored model, the label
                        // is left unchanged.
                        if (null == nodeAdaptEntity) { break; }
                        selectedTreeNode.m_itemValue
                           = nodeAdaptEntity.m_adaptCpuCnt.ToString();
                        selectedTreeNode.Text
                           = selectedTreeNode.m_itemName + ": "
                           + selectedTreeNode.m_itemValue;
                    }
                    break;
                case SANNODE_TREENODE_TYPE_NL_NODE_FEIB_CPU_MODEL_ONE:
                    {
                        SsSanNodeTreeNode hostbusTreeNode
                            = prevSelectedNodeListNode
                            .m_parentTreeNode as SsSanNodeTreeNode;
                        int adaptIdx = hostbusTreeNode.m_itemIdx;
                        SimSANs_v4_Common.SsOneNodeAdapt nodeAdaptEntity
                            = nodeCommon_getAdaptData(
                            (int)nodeNum, (int)adaptIdx, nodeEntityType
                            , m_nodeData
                            );
                        if (null == nodeAdaptEntity) { break; }
                        selectedTreeNode.m_itemValue
                           = nodeAdaptEntity.m_szAdaptCpuModel;
                        selectedTreeNode.Text
                           = selectedTreeNode.m_itemName + ": "
                           + selectedTreeNode.m_itemValue;
                        break;
                    }
                case SANNODE_TREENODE_TYPE_NL_NODE_FEIB_FCOE_ONE:
                    {
                        // We need to update this from data model.
                        SsSanNodeTreeNode hostbusTreeNode
                            = prevSelectedNodeListNode
                            .m_parentTreeNode as SsSanNodeTreeNode;
                        int adaptIdx = hostbusTreeNode.m_itemIdx;
                        SimSANs_v4_Common.SsOneNodeAdapt nodeAdaptEntity
                            = nodeCommon_getAdaptData(
                            (int)nodeNum, (int)adaptIdx, nodeEntityType
                            , m_nodeData
                            );
                        if (null == nodeAdaptEntity) { break; }
                        // An `m_isFcoe` value of 1 shows "Yes", and any other value shows "No".
                        prevSelectedNodeListNode.m_itemValue
                             = (nodeAdaptEntity.m_isFcoe == 1)
                             ? "Yes" : "No";
                        prevSelectedNodeListNode.Text
                           = prevSelectedNodeListNode.m_itemName + ": "
                           + prevSelectedNodeListNode.m_itemValue;
                        break;
                    }
                // Zone items are containers. Their children are rebuilt from the restored entity's
                // list, so entries that the undo removed or brought back appear correctly.
                case SANNODE_TREENODE_TYPE_NL_NODE_IOGEN_ZONE:
                    {
                        SsSanNodeTreeNode nodeTreeNode
                            = prevSelectedNodeListNode
                            .m_entityTreeNode as SsSanNodeTreeNode;
                        SsSanNodeTreeNode zoneTreeNode = prevSelectedNodeListNode;
                        // Clearing first keeps the zone from collecting duplicate children when
                        // undo runs more than once.
                        zoneTreeNode.Nodes.Clear();
                        for (int ii = 0; ii < nodeEntity.m_ioGens.Count; ii++)
                        {
                            SimSANs_v4_Common.SsOneNodeIoGen ioGenItem
                                = (SimSANs_v4_Common.SsOneNodeIoGen)
                                nodeEntity.m_ioGens[ii];
                            // Each child records the entity tree node, the zone as its parent, the
                            // node index and type, and its own position `ii` in the entity's list.
                            // Later handlers use that position to look up the list entry.
                            SsSanNodeTreeNode treeItem = new SsSanNodeTreeNode(
                                "iogen",
                                SANNODE_TREENODE_TYPE_NL_NODE_IOGEN_ONE,
                                nodeTreeNode,
                                zoneTreeNode,
                                (int)nodeNum, nodeEntityType,
                                ii
                                );
                            // The stored value is the list position. The visible label shows the
                            // generator's `m_indexMajor` instead, so the two can differ.
                            treeItem.m_itemValue = ii.ToString();
                            treeItem.Text = treeItem.m_itemName
                                + "[" + ioGenItem.m_indexMajor.ToString()
                                + "]";
                            zoneTreeNode.Nodes.Add(treeItem);
                        }
                    }
                    break;
                case SANNODE_TREENODE_TYPE_NL_NODE_SCSI_DEV_ZONE:
                    // SCSI device zones are rebuilt only for storage-type entities; for other
                    // entity types the existing children are left alone.
                    if (SsDefsCompv4.SS_ONE_NODE_TYPE_STOR
                        == nodeEntityType)
                    {
                        SsSanNodeTreeNode nodeTreeNode
                            = prevSelectedNodeListNode
                            .m_entityTreeNode as SsSanNodeTreeNode;
                        SsSanNodeTreeNode zoneTreeNode = prevSelectedNodeListNode;
                        zoneTreeNode.Nodes.Clear();
                        // setup the tree-view entries under the zone. 
                        for (int ii = 0; ii < nodeEntity.m_scsiDevs.Count; ii++)
                        {
                            SimSANs_v4_Common.SsOneNodeScsiDev scsiItem
                                = (SimSANs_v4_Common.SsOneNodeScsiDev)
                                nodeEntity.m_scsiDevs[ii];
                            SsSanNodeTreeNode treeItem = new SsSanNodeTreeNode(
                                "LUN",
                                SANNODE_TREENODE_TYPE_NL_NODE_SCSI_DEV_ONE,
                                nodeTreeNode,
                                zoneTreeNode,
                                (int)nodeNum, nodeEntityType,
                                ii
                                );
                            // The label shows the device's OS device id. The position in the list
                            // is kept only in the constructor argument `ii`.
                            treeItem.m_itemValue = scsiItem.m_osDevId.ToString();
                            treeItem.Text = treeItem.m_itemName + "(DeviceId: "
                                + treeItem.m_itemValue + ")";
                            zoneTreeNode.Nodes.Add(treeItem);
                        }
                    }
                    break;
                case SANNODE_TREENODE_TYPE_NL_NODE_CLIENT_ZONE:
                    {
                        SsSanNodeTreeNode nodeTreeNode
                            = prevSelectedNodeListNode
                            .m_entityTreeNode as SsSanNodeTreeNode;
                        SsSanNodeTreeNode zoneTreeNode = prevSelectedNodeListNode;
                        // Client entries are rebuilt the same way as SCSI devices, with the host
                        // id as the shown value.
                        zoneTreeNode.Nodes.Clear();
                        // setup the tree-view entries under the zone. 
                        for (int ii = 0; ii < nodeEntity.m_clients.Count; ii++)
                        {
                            SimSANs_v4_Common.SsOneNodeClient clientItem
                                = (SimSANs_v4_Common.SsOneNodeClient)
                                nodeEntity.m_clients[ii];
                            SsSanNodeTreeNode treeItem = new SsSanNodeTreeNode(
                                "Client",
                                SANNODE_TREENODE_TYPE_NL_NODE_CLIENT_ONE,
                                nodeTreeNode,
                                zoneTreeNode,
                                (int)nodeNum, nodeEntityType,
                                ii
                                );
                            treeItem.m_itemValue = clientItem.m_hostId.ToString();
                            treeItem.Text = treeItem.m_itemName + "(HostId: "
                                + treeItem.m_itemValue + ")";
                            zoneTreeNode.Nodes.Add(treeItem);
                        }
                    }
                    break;
                case SANNODE_TREENODE_TYPE_NL_NODE_BACKEND_ZONE:
                    {
                        SsSanNodeTreeNode nodeTreeNode
                            = prevSelectedNodeListNode
                            .m_entityTreeNode as SsSanNodeTreeNode;
                        SsSanNodeTreeNode zoneTreeNode = prevSelectedNodeListNode;
                        // Backend children are rebuilt, and the currently active one gets marked.
                        zoneTreeNode.Nodes.Clear();
                        // setup the tree-view entries under the zone. 
                        for (int ii = 0; ii < nodeEntity.m_backends.Count; ii++)
                        {
                            SimSANs_v4_Common.SsOneNodeBackend backendItem
                                = (SimSANs_v4_Common.SsOneNodeBackend)
                                nodeEntity.m_backends[ii];
                            // Unlike the other zones, backend items take their node index and type
                            // from the entity itself rather than from the selected tree item.
                            SsSanNodeTreeNode treeItem = new SsSanNodeTreeNode(
                                "backend",
                                SANNODE_TREENODE_TYPE_NL_NODE_BACKEND_ONE,
                                nodeTreeNode,
                                zoneTreeNode,
                                (int)nodeEntity.m_nodeIdx,
                                (int)nodeEntity.m_nodeType,
                                ii
                                );
                            // The underscore-to-space replacement is written back into the model's
                            // `m_szBackendName`, not only into the label. Each rebuild therefore
                            // changes the data itself, and the zone title below uses the changed
                            // name.
                            backendItem.m_szBackendName
                                = backendItem.m_szBackendName.Replace("_", " ");
                            treeItem.m_itemValue = backendItem.m_szBackendName;
                            treeItem.Text = treeItem.m_itemName + "["
                                + ii.ToString() + "]: " + treeItem.m_itemValue;
                            zoneTreeNode.Nodes.Add(treeItem);
                            // mark the current active backend with special
                            // color/format.
                            if (ii == nodeEntity.m_backendIdx)
                            {
                                // The blue colour is also copied into `m_foreColor` on the item,
                                // which keeps a record of the colour chosen for the active entry.
                                treeItem.Text = treeItem.Text + " (Active)";
                                treeItem.ForeColor = System.Drawing.Color.Blue;
                                treeItem.m_foreColor = treeItem.ForeColor;
                            }
                        }
                        // Set the name of the current active backend
                        // in the zone tree node.
                        if (0 <= nodeEntity.m_backendIdx
                                && nodeEntity.m_backendIdx
                                < nodeEntity.m_backends.Count)
                        {
                            // The zone title names the active backend only when `m_backendIdx` is
                            // a valid position; for example, with 3 backends only indexes 0 to 2
                            // qualify. Otherwise the title keeps its previous text.
                            SimSANs_v4_Common.SsOneNodeBackend backendItem
                            = (SimSANs_v4_Common.SsOneNodeBackend)
                            nodeEntity.m_backends[(int)(nodeEntity.m_backendIdx)];
                            string szBackendName = backendItem.m_szBackendName;
                            zoneTreeNode.Text = zoneTreeNode.m_itemName + " ("
                                + szBackendName + ")";
                        }
                    }
                    break;
                default: break;
                }
            }
            // Single release point for every path that did not return early above.
            m_nodeAccessLock.ReleaseMutex();
        }

        /// <summary>
        /// Restores the saved snapshot like the node-list undo. It then redraws the attribute panel
        /// when an attribute item is selected, choosing the port, device-client or backend view
        /// from that item's type.
        /// </summary>
        private void toolStripMenuItem_nodeOffline_undoLastAttrItem_Click(
            object sender,
            System.EventArgs e
            )
        {
            if (false == nodeConfig_sanityCheckForOfflineOp(
                "undo attr list item",
                sender,
                e
                )) { return; }
            m_nodeAccessLock.WaitOne();
            if (null != m_nodeUndoDataCopy)
            {
                m_nodeData = m_nodeUndoDataCopy.Clone()
                    as SimSANs_v4_Common.SsAllSanNodes;
            }
            // Update the GUI tree nodes using the current data from
            // data model.
            if (null != prevSelectedNodeListNode)
            {
                SsSanNodeTreeNode selectedTreeNode
                    = prevSelectedNodeListNode;
                int nodeNum = selectedTreeNode.m_sanNodeIdx;
                int nodeEntityType = selectedTreeNode.m_sanNodeEntityType;
                // The node entity is looked up only to confirm that the selected node still exists
                // in the restored model. The attribute views are rebuilt from
                // `prevSelectedNodeListNode`, not from this reference.
                SimSANs_v4_Common.SsOneNode nodeEntity = nodeCommon_getNodeEntity(
                    (int)nodeNum, nodeEntityType, m_nodeData
                    );
                if (null == nodeEntity)
                {
                    m_nodeAccessLock.ReleaseMutex();
                    return;
                }
                // Without an attribute-list selection there is no attribute view to refresh, so
                // only the data is restored.
                if (null != prevSelectedAttrListNode) 
                {
                    selectedTreeNode = prevSelectedAttrListNode;
                    // Attribute item types are grouped by the view that displays them, and the
                    // whole panel is cleared and rebuilt rather than patched item by item.
                    switch (selectedTreeNode.m_treeNodeType)
                    {
                    // Actually these nodes belong to the port GUI tree,
                    // when refresh port GUI tree, we need to alter
                    // the attribute panel as well.
                    case SANNODE_TREENODE_TYPE_AL_PORT_LINK_ENABLED:
                    case SANNODE_TREENODE_TYPE_AL_PORT_STATUS_CONF:
                    case SANNODE_TREENODE_TYPE_AL_PORT_DATA_RATE_CONF:
                    case SANNODE_TREENODE_TYPE_AL_PORT_DATA_RATE_CAP:
                    case SANNODE_TREENODE_TYPE_AL_PORT_RXBUF:
                    case SANNODE_TREENODE_TYPE_AL_PORT_EXCH_ALLOC:
                    case SANNODE_TREENODE_TYPE_AL_PORT_SFP:
                    case SANNODE_TREENODE_TYPE_AL_PORT_NPIV_TITLE:
                        // If user is viewing port attribute view
                        // refresh display.
                        this.treeView_node_attrList.Nodes.Clear();
                        // The port attribute view is regenerated for the node-list item that was
                        // selected when the attributes were shown.
                        nodeLoad_showPortAttr(prevSelectedNodeListNode);
                        break;
                    // Actually these nodes belong to the initiator/target-
                    // device GUI tree, when refresh those GUI trees, we need to
                    // alter the attribute panel as well.
                    case SANNODE_TREENODE_TYPE_AL_DEV_LINK_ENABLED:
                    case SANNODE_TREENODE_TYPE_AL_DEV_STATUS_CONF:
                    case SANNODE_TREENODE_TYPE_AL_CLIENT_INIT_ROOT:
                    case SANNODE_TREENODE_TYPE_AL_CLIENT_TGT_ROOT:
                    // The tree node type value 43000 is handled the same way as the device and
                    // client attribute types listed above it.
                    case 43000:
                        // If user is viewing the device attribute view
                        // refresh the display.
                        this.treeView_node_attrList.Nodes.Clear();
                        nodeLoad_showDevClientAttr(prevSelectedNodeListNode);
                        break;
                    // The tree node type value 62000 is the only type that routes to the backend
                    // attribute view.
                    case 62000:
                        // If user is viewing the backend attribute view
                        // refresh the display.
                        this.treeView_node_attrList.Nodes.Clear();
                        nodeLoad_showDevBackendAttr(prevSelectedNodeListNode);
                        break;
                    default: break;
                    }
                }
            }
            // Other attribute types, or an empty selection, fall through to here with the data
            // restored but the panel left as it was.
            m_nodeAccessLock.ReleaseMutex();
        }

        /// <summary>
        /// Sets the alias of the node behind the selected local-name item from the tool strip text
        /// box. It updates the string form, the stored length and the byte array, then relabels the
        /// tree item.
        /// </summary>
        private void toolStripMenuItem_nodeOffline_entityAlias_set_Click(
            object sender,
            System.EventArgs e
            )
        {
            if (false == nodeConfig_sanityCheckForOfflineOp(
                "set entity alias name",
                sender,
                e
                )) { return; }
            // An empty alias is rejected before the lock is taken, so no snapshot is saved for it.
            if ("" == this.toolStripTextBox_nodeOffline_entityAlias.Text)
            {
                MessageBox.Show("Please input an Alias name");
                return;
            }
            m_nodeAccessLock.WaitOne();
            // The undo snapshot is taken before the selection is checked, so even when the
            // selected item is not a local-name item the earlier snapshot is replaced.
            m_nodeUndoDataCopy = m_nodeData.Clone()
                as SimSANs_v4_Common.SsAllSanNodes;
            string szIdxText
                = this.toolStripTextBox_nodeOffline_entityAlias.Text;
            int entityAliasLen = szIdxText.Length;
            // The byte length is capped at 64. For an 80-character entry, `m_aliasLen` becomes 64
            // and only 64 bytes are copied, while `m_szAlias` keeps all 80 characters.
            entityAliasLen = entityAliasLen > 64 ? 64 : entityAliasLen;
            byte[] entityAliasByteArray
                = SimSANs_v4_Common.SsConst.ssStringToByteArray(szIdxText);
            if (null != prevSelectedNodeListNode)
            {
                // The alias is applied only when the remembered node-list item is a local-name
                // item; otherwise the handler just releases the lock.
                if (SANNODE_TREENODE_TYPE_NL_NODE_LOCALNAME_ONE
                    == prevSelectedNodeListNode.m_treeNodeType)
                {
                    int nodeNum
                        = prevSelectedNodeListNode.m_sanNodeIdx;
                    int nodeEntityType
                        = prevSelectedNodeListNode.m_sanNodeEntityType;
                    SimSANs_v4_Common.SsOneNode nodeEntity
                        = nodeCommon_getNodeEntity(
                        (int)nodeNum, nodeEntityType, m_nodeData
                        );
                    if (null != nodeEntity)
                    {
                        nodeEntity.m_szAlias = szIdxText;
                        nodeEntity.m_aliasLen = (UInt32)entityAliasLen;
                        // Only the first `entityAliasLen` bytes of the converted text overwrite
                        // `m_alias`. Bytes past that point keep whatever they held before, and
                        // `m_aliasLen` tells readers how many are valid.
                        Array.Copy(entityAliasByteArray,
                            nodeEntity.m_alias, entityAliasLen);
                        prevSelectedNodeListNode.m_itemValue
                            = nodeEntity.m_szAlias;
                        prevSelectedNodeListNode.Text
                            = prevSelectedNodeListNode.m_itemName + ": "
                            + prevSelectedNodeListNode.m_itemValue;
                    }
                }
            }
            m_nodeAccessLock.ReleaseMutex();
        }

        /// <summary>
        /// Maps the chosen vendor name to its numeric id, stores it in the node, and spreads its
        /// three bytes to every port. Then the vendor tree item is relabelled.
        /// </summary>
        private void toolStripComboBox_nodeOffline_adaptVendor_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            if (false == nodeConfig_sanityCheckForOfflineOp(
                "set hba or feib vendor",
                sender,
                e
                )) { return; }
            m_nodeAccessLock.WaitOne();
            m_nodeUndoDataCopy = m_nodeData.Clone()
                as SimSANs_v4_Common.SsAllSanNodes;
            string szIdxText
                = this.toolStripComboBox_nodeOffline_adaptVendor.Text;
            // Any text that matches none of the cases keeps this initial value, which equals the
            // third option's id.
            int vendorId = 5342624;
            // The ids here are the same three that the node-list undo maps back to names, so a
            // vendor set here is shown by its name after an undo.
            switch (szIdxText)
            {
                case "QLogic":  // VendorId in hexical: 0x1B32
                    vendorId = 6962;
                    break;
                case "Emulex":  // 0x000000C9
                    vendorId = 201;
                    break;
                case "SimSANs": // 0x005185A0
                    vendorId = 5342624;
                    break;
                default: break;
            }
            if (null != prevSelectedNodeListNode)
            {
                // The vendor is changed only when the remembered item is the node's vendor item.
                // For any other selection only the snapshot is refreshed.
                if (SANNODE_TREENODE_TYPE_NL_NODE_VENDOR_ONE
                    == prevSelectedNodeListNode.m_treeNodeType)
                {
                    int nodeNum
                        = prevSelectedNodeListNode.m_sanNodeIdx;
                    int nodeEntityType
                        = prevSelectedNodeListNode.m_sanNodeEntityType;
                    SimSANs_v4_Common.SsOneNode nodeEntity
                        = nodeCommon_getNodeEntity(
                        (int)nodeNum, nodeEntityType, m_nodeData
                        );
                    if (null != nodeEntity)
                    {
                        nodeEntity.m_vendorId
                            = (UInt32)vendorId;
                        // The same byte split as in the undo handler, written with decimal
                        // divisors. For 201 (0xC9) it gives 0, 0 and 201.
                        byte vendor1Val
                            = (byte)(nodeEntity.m_vendorId
                            / 65536);   //0x010000
                        byte vendor2Val
                            = (byte)((nodeEntity.m_vendorId
                            - (vendor1Val
                            * 65536))   //0x010000
                            / 256); //0x0100
                        byte vendor3Val = (byte)(nodeEntity.m_vendorId
                            - (vendor1Val
                            * 65536)
                            - (vendor2Val
                            * 256)); //0x0100
                        // The ports are updated together with the node so that the node and its
                        // ports report the same vendor.
                        nodeConfig_updateVendorForAllPorts(
                            nodeEntity, vendor1Val, vendor2Val, vendor3Val
                            );
                        // The label shows the combo box text exactly as selected, not a name
                        // derived from the id.
                        prevSelectedNodeListNode.m_itemValue
                            = szIdxText;
                        prevSelectedNodeListNode.Text
                            = prevSelectedNodeListNode.m_itemName + ": "
                            + prevSelectedNodeListNode.m_itemValue;
                    }
                }
            }
            m_nodeAccessLock.ReleaseMutex();
            // Hides the node-list context menu that hosts this combo box, once the choice has been
            // applied or ignored.
            this.contextMenuStrip_node_nlItems.Visible = false;
        }

        /// <summary>
        /// Changes how many adapters (HBAs on hosts, FEIBs on storage) a node has. It grows the
        /// list by cloning adapter 0, shrinks it by keeping the first entries, then renumbers port
        /// host numbers and reloads the view when the count changed.
        /// </summary>
        private void toolStripComboBox_nodeOffline_adaptCnt_SelectedIndexChanged(
            object sender,
            System.EventArgs e
            )
        {
            if (false == nodeConfig_sanityCheckForOfflineOp(
                "set hba or feib count",
                sender,
                e
                )) { return; }
            m_nodeAccessLock.WaitOne();
            // The snapshot is saved before the entered count is validated, so a rejected count
            // still replaces the earlier undo state.
            m_nodeUndoDataCopy = m_nodeData.Clone()
                as SimSANs_v4_Common.SsAllSanNodes;
            if (null != prevSelectedNodeListNode)
            {
                if (SANNODE_TREENODE_TYPE_NL_NODE_ADAPT_CNT_ONE
                    == prevSelectedNodeListNode.m_treeNodeType)
                {
                    int nodeNum
                        = prevSelectedNodeListNode.m_sanNodeIdx;
                    int nodeEntityType
                        = prevSelectedNodeListNode.m_sanNodeEntityType;
                    SimSANs_v4_Common.SsOneNode nodeEntity
                        = nodeCommon_getNodeEntity(
                        (int)nodeNum, nodeEntityType, m_nodeData
                        );
                    if (null != nodeEntity)
                    {
                        // The old count comes from the actual list size rather than from
                        // `m_adaptCnt`, so the add and trim loops work against what is really
                        // stored.
                        int oldVal = (int)nodeEntity.m_adapters.Count;
                        // The combo box text is parsed as a decimal integer.
                        int newVal
                            = Convert.ToInt32(
                            this.toolStripComboBox_nodeOffline_adaptCnt
                            .Text
                            );
                        // Sanity check on input, we want:
                        // 0 < newVal <= MAX Adapt
                        if (SsDefsCompv4.SS_ONE_NODE_TYPE_STOR
                            == nodeEntity.m_nodeType)
                        {
                            // Storage nodes accept 1 to 16 adapters. A rejected value releases the
                            // lock and leaves the model as it was.
                            if (0 >= newVal
                                || 16
                                < newVal)
                            {
                                MessageBox.Show(
                                    "Invalid FEIB count"
                                    + ", valid range [1,"
                                    + 16
                                    + "]"
                                    );
                                m_nodeAccessLock.ReleaseMutex();
                                return;
                            }
                        }
                        else if (SsDefsCompv4.SS_ONE_NODE_TYPE_HOST
                            == nodeEntity.m_nodeType)
                        {
                            // Host nodes accept 1 to 4 adapters. Node types other than storage and
                            // host skip range checking altogether.
                            if (0 >= newVal
                                || 4
                                < newVal)
                            {
                                MessageBox.Show(
                                    "Invalid HBA count"
                                    + ", valid range [1,"
                                    + 4
                                    + "]"
                                    );
                                m_nodeAccessLock.ReleaseMutex();
                                return;
                            }
                        }
                        // Add or Delete one or multiple adapts.
                        if (newVal > oldVal)
                        {
                            // Adapter 0 serves as the template for every new adapter, so new
                            // adapters copy its settings except the fields reset below.
                            SimSANs_v4_Common.SsOneNodeAdapt defaultAdapt
                                = nodeEntity.m_adapters[0]
                                as SimSANs_v4_Common.SsOneNodeAdapt;
                            // Adds adapters at positions `oldVal` to `newVal - 1`; going from 2 to
                            // 4 creates adapters with indexes 2 and 3.
                            for (int ii = oldVal; ii < newVal; ii++)
                            {
                                SimSANs_v4_Common.SsOneNodeAdapt newAdapt
                                    = defaultAdapt.Clone()
                                    as SimSANs_v4_Common.SsOneNodeAdapt;
                                // Each clone gets its own index and starts as non-FCoE with no
                                // ports, so none of the template's port objects are shared with
                                // it.
                                newAdapt.m_adaptIdx = (UInt32)ii;
                                newAdapt.m_isFcoe = 0;
                                newAdapt.m_numPorts = 0;
                                newAdapt.m_ports.Clear();
                                // Add default port for backend2 use.
                                for (int jj = 0; jj < defaultAdapt.m_ports.Count;
                                        jj++)
                                {
                                    // The new adapter receives as many default ports as adapter 0
                                    // has, numbered from 0. This keeps the per-adapter port count
                                    // uniform.
                                    nodeConfig_addDefaultAdaptPort(
                                        nodeEntity,
                                        newAdapt,
                                        jj);
                                }
                                nodeEntity.m_adapters.Add(
                                    newAdapt as SimSANs_v4_Common.SsOneNodeAdapt
                                    );
                            }
                        }
                        else if (newVal < oldVal)
                        {
                            ArrayList arrayList
                                = new ArrayList();
                            // Trimming builds a new list from clones of the first `newVal`
                            // adapters. Adapters at `newVal` and above are dropped, and the kept
                            // ones are copies rather than the old objects.
                            for (int ii = 0; ii < newVal; ii++)
                            {
                                SimSANs_v4_Common.SsOneNodeAdapt currAdapt
                                    = nodeEntity.m_adapters[ii]
                                    as SimSANs_v4_Common.SsOneNodeAdapt;
                                SimSANs_v4_Common.SsOneNodeAdapt newAdapt
                                    = currAdapt.Clone()
                                    as SimSANs_v4_Common.SsOneNodeAdapt;
                                arrayList.Add(
                                    newAdapt as SimSANs_v4_Common.SsOneNodeAdapt
                                    );
                            }
                            nodeEntity.m_adapters = arrayList;
                        }
                        nodeEntity.m_adaptCnt.ToString();
                        // `m_adaptCnt` is set from the resulting list size, so it matches the list
                        // whether the count grew, shrank or stayed the same.
                        nodeEntity.m_adaptCnt
                            = (UInt32)nodeEntity.m_adapters.Count;
                        // Port host numbers are recomputed across all adapters after the list
                        // changes, because adapter positions may have shifted or new ports were
                        // added.
                        nodeConfig_reArrangeAllPortHostNo(
                            nodeEntity);
                        // A full reload runs only when the count really changed; choosing the same
                        // value leaves the tree as it is.
                        if ((UInt32)nodeEntity.m_adaptCnt != oldVal)
                        {
                            nodeCommon_reloadCurrentData();
                        }
                    }
                }
            }
            m_nodeAccessLock.ReleaseMutex();
            this.contextMenuStrip_node_nlItems.Visible = false;
        }

        /// <summary>
        /// Sets the number of ports on every adapter of the node to the same value. It adds default
        /// ports or keeps the first ports, then records the new count, renumbers host numbers and
        /// reloads the view when the count changed.
        /// </summary>
        private void toolStripComboBox_nodeOffline_adaptPortCnt_SelectedIndexChanged(
            object sender,
            System.EventArgs e
            )
        {
            if (false == nodeConfig_sanityCheckForOfflineOp(
                "set hba or feib port count",
                sender,
                e
                )) { return; }
            m_nodeAccessLock.WaitOne();
            m_nodeUndoDataCopy = m_nodeData.Clone()
                as SimSANs_v4_Common.SsAllSanNodes;
            if (null != prevSelectedNodeListNode)
            {
                if (SANNODE_TREENODE_TYPE_NL_NODE_PORT_CNT_ONE
                    == prevSelectedNodeListNode.m_treeNodeType)
                {
                    int nodeNum
                        = prevSelectedNodeListNode.m_sanNodeIdx;
                    int nodeEntityType
                        = prevSelectedNodeListNode.m_sanNodeEntityType;
                    SimSANs_v4_Common.SsOneNode nodeEntity
                        = nodeCommon_getNodeEntity(
                        (int)nodeNum, nodeEntityType, m_nodeData
                        );
                    if (null != nodeEntity)
                    {
                        // The old count is taken from the node-level `m_adaptPortCnt`, and the
                        // loops below assume each adapter currently holds that many ports.
                        int oldVal = (int)nodeEntity.m_adaptPortCnt;
                        int newVal
                            = Convert.ToInt32(
                            this.toolStripComboBox_nodeOffline_adaptPortCnt
                            .Text
                            );
                        // Sanity check on input, we want:
                        // 0 < newVal <= MAX AdaptPort
                        if (SsDefsCompv4.SS_ONE_NODE_TYPE_STOR
                            == nodeEntity.m_nodeType)
                        {
                            // Storage adapters accept 1 to 8 ports. An out-of-range value releases
                            // the lock and returns without changing anything.
                            if (0 >= newVal
                                || 8
                                < newVal)
                            {
                                MessageBox.Show(
                                    "Invalid FEIB port count"
                                    + ", valid range [1,"
                                    + 8
                                    + "]"
                                    );
                                m_nodeAccessLock.ReleaseMutex();
                                return;
                            }
                        }
                        else if (SsDefsCompv4.SS_ONE_NODE_TYPE_HOST
                            == nodeEntity.m_nodeType)
                        {
                            // Host adapters accept 1 to 4 ports. Other node types are not
                            // range-checked.
                            if (0 >= newVal
                                || 4
                                < newVal)
                            {
                                MessageBox.Show(
                                    "Invalid HBA port count"
                                    + ", valid range [1,"
                                    + 4
                                    + "]"
                                    );
                                m_nodeAccessLock.ReleaseMutex();
                                return;
                            }
                        }
                        // Add or Delete one or multiple adapt ports.
                        if (newVal > oldVal)
                        {
                            // Every adapter of the node grows by the same amount, so all adapters
                            // end up with `newVal` ports.
                            for (int hbaNo = 0; hbaNo < nodeEntity.m_adapters.Count; hbaNo++)
                            {
                                SimSANs_v4_Common.SsOneNodeAdapt hba
                                    = nodeEntity.m_adapters[hbaNo]
                                    as SimSANs_v4_Common.SsOneNodeAdapt;
                                // Ports `oldVal` to `newVal - 1` are added; going from 1 to 3
                                // ports adds ports 1 and 2 on each adapter.
                                for (int ii = oldVal; ii < newVal; ii++)
                                {
                                    nodeConfig_addDefaultAdaptPort(
                                        nodeEntity,
                                        hba,
                                        ii
                                        );
                                }
                                // `m_numPorts` is synced to the actual list size after the
                                // additions.
                                hba.m_numPorts = (UInt32)hba.m_ports.Count;
                            }
                        }
                        else if (newVal < oldVal)
                        {
                            // Redo the hba list.
                            for (int hbaNo = 0; hbaNo < nodeEntity.m_adapters.Count; hbaNo++)
                            {
                                SimSANs_v4_Common.SsOneNodeAdapt hba
                                    = nodeEntity.m_adapters[hbaNo]
                                    as SimSANs_v4_Common.SsOneNodeAdapt;
                                // Each adapter's port list is replaced by a new list holding its
                                // first `newVal` entries; later ports are dropped.
                                ArrayList arrayList
                                    = new ArrayList();
                                for (int portNo = 0; portNo < newVal; portNo++)
                                {
                                    SimSANs_v4_Common.SsOneNodeAdaptPort currPort
                                        = hba.m_ports[portNo]
                                        as SimSANs_v4_Common.SsOneNodeAdaptPort;
                                    SimSANs_v4_Common.SsOneNodeAdaptPort newPort
                                        = currPort.Clone()
                                        as SimSANs_v4_Common.SsOneNodeAdaptPort;
                                    arrayList.Add(
                                        currPort as SimSANs_v4_Common.SsOneNodeAdaptPort
                                        );
                                }
                                // The adapter's port list and its `m_numPorts` are updated
                                // together, so they stay equal after a trim.
                                hba.m_ports = arrayList;
                                hba.m_numPorts = (UInt32)hba.m_ports.Count;
                            }
                        }
                        // The node-level count records the requested value, which the next change
                        // uses as its old value.
                        nodeEntity.m_adaptPortCnt = (UInt32)newVal;
                        nodeConfig_reArrangeAllPortHostNo(
                            nodeEntity);
                        // As with adapters, the tree is reloaded only when the port count actually
                        // changed.
                        if ((UInt32)nodeEntity.m_adaptPortCnt != oldVal)
                        {
                            nodeCommon_reloadCurrentData();
                        }
                    }
                }
            }
            m_nodeAccessLock.ReleaseMutex();
            this.contextMenuStrip_node_nlItems.Visible = false;
        }

        /// <summary>
        /// Sets the node's CPU count from the combo box and relabels the CPU count item. It
        /// requires that item to be selected and the count to be positive.
        /// </summary>
        private void toolStripComboBox_nodeOffline_entityCpuCnt_SelectedIndexChanged(
            object sender,
            System.EventArgs e
            )
        {
            if (false == nodeConfig_sanityCheckForOfflineOp(
                "set host or storage cpu count",
                sender,
                e
                )) { return; }
            m_nodeAccessLock.WaitOne();
            m_nodeUndoDataCopy = m_nodeData.Clone()
                as SimSANs_v4_Common.SsAllSanNodes;
            // Type and selection are checked together. For any other selection the handler only
            // refreshes the snapshot and closes the menu.
            if (null != prevSelectedNodeListNode
                && SANNODE_TREENODE_TYPE_NL_NODE_CPU_CNT_ONE
                == prevSelectedNodeListNode.m_treeNodeType)
            {
                int nodeNum
                    = prevSelectedNodeListNode.m_sanNodeIdx;
                int nodeEntityType
                    = prevSelectedNodeListNode.m_sanNodeEntityType;
                int iCpuCnt = Convert.ToInt32(
                    this.toolStripComboBox_nodeOffline_entityCpuCnt.Text);
                // Zero and negative counts are rejected. There is no upper limit here, and the
                // value is stored as `UInt32` below.
                if (iCpuCnt <= 0)
                {
                    MessageBox.Show(
                        "Invalid CPU Count " + iCpuCnt);
                    m_nodeAccessLock.ReleaseMutex();
                    return;
                }
                SimSANs_v4_Common.SsOneNode nodeEntity = nodeCommon_getNodeEntity(
                    (int)nodeNum, nodeEntityType, m_nodeData
                    );
                if (null != nodeEntity)
                {
                    // The label shows the parsed integer, so input such as "08" is displayed as
                    // "8".
                    nodeEntity.m_nodeCpuCnt
                        = (UInt32)iCpuCnt;
                    prevSelectedNodeListNode.m_itemValue
                        = iCpuCnt.ToString();
                    prevSelectedNodeListNode.Text
                        = prevSelectedNodeListNode.m_itemName + ": "
                        + prevSelectedNodeListNode.m_itemValue;
                }
            }
            m_nodeAccessLock.ReleaseMutex();
            this.contextMenuStrip_node_nlItems.Visible = false;
        }

        /// <summary>
        /// Sets the node's CPU model to one of three accepted names, storing the string, its length
        /// and its bytes in the entity.
        /// </summary>
        private void toolStripComboBox_nodeOffline_entityCpuModel_SelectedIndexChanged(
            object sender,
            System.EventArgs e
            )
        {
            if (false == nodeConfig_sanityCheckForOfflineOp(
                "set host or storage cpu model",
                sender,
                e
                )) { return; }
            m_nodeAccessLock.WaitOne();
            m_nodeUndoDataCopy = m_nodeData.Clone()
                as SimSANs_v4_Common.SsAllSanNodes;
            if (null != prevSelectedNodeListNode
                && SANNODE_TREENODE_TYPE_NL_NODE_CPU_MODEL_ONE
                == prevSelectedNodeListNode.m_treeNodeType)
            {
                int nodeNum
                    = prevSelectedNodeListNode.m_sanNodeIdx;
                int nodeEntityType
                    = prevSelectedNodeListNode.m_sanNodeEntityType;
                string szCpuModel
                    = this.toolStripComboBox_nodeOffline_entityCpuModel.Text;
                // Only these three model names are accepted. Any other text is reported and the
                // handler returns with the lock released.
                switch (szCpuModel)
                {
                    case "XEON_E5462":
                    case "XEON_E5405":
                    case "Pentium_D_925":
                        break;
                    default:
                        MessageBox.Show(
                            "Invalid CPU module (" + szCpuModel + ")");
                        m_nodeAccessLock.ReleaseMutex();
                        return;
                }
                SimSANs_v4_Common.SsOneNode nodeEntity = nodeCommon_getNodeEntity(
                    (int)nodeNum, nodeEntityType, m_nodeData
                    );
                if (null != nodeEntity)
                {
                    // The stored length is the character count of the accepted name, and the copy
                    // below uses it as the byte count.
                    nodeEntity.m_nodeCpuModelLen
                        = (UInt32)szCpuModel.Length;
                    nodeEntity.m_szCpuModel = szCpuModel;
                    // The converted bytes overwrite the start of `m_cpuModel`. Bytes beyond the
                    // new length are left as they were, and the stored length marks where the
                    // valid part ends.
                    Array.Copy(
                        SimSANs_v4_Common.SsConst.ssStringToByteArray(szCpuModel),
                        nodeEntity.m_cpuModel,
                        nodeEntity.m_nodeCpuModelLen
                        );
                    prevSelectedNodeListNode.m_itemValue = szCpuModel;
                    prevSelectedNodeListNode.Text
                        = prevSelectedNodeListNode.m_itemName + ": "
                        + prevSelectedNodeListNode.m_itemValue;
                }
            }
            m_nodeAccessLock.ReleaseMutex();
            this.contextMenuStrip_node_nlItems.Visible = false;
        }

        /// <summary>
        /// Sets the CPU count of one FEIB adapter on a storage node. The adapter is identified by
        /// the selected item's parent tree node.
        /// </summary>
        private void toolStripComboBox_nodeOffline_feibCpuCnt_SelectedIndexChanged(
            object sender,
            System.EventArgs e
            )
        {
            if (false == nodeConfig_sanityCheckForOfflineOp(
                "set storage feib cpu count",
                sender,
                e
                )) { return; }
            m_nodeAccessLock.WaitOne();
            m_nodeUndoDataCopy = m_nodeData.Clone()
                as SimSANs_v4_Common.SsAllSanNodes;
            // Besides the item type, the entity type must be storage, because only storage nodes
            // carry FEIB CPU settings.
            if (null != prevSelectedNodeListNode
                && SANNODE_TREENODE_TYPE_NL_NODE_FEIB_CPU_CNT_ONE
                == prevSelectedNodeListNode.m_treeNodeType
                && SsDefsCompv4.SS_ONE_NODE_TYPE_STOR
                == prevSelectedNodeListNode.m_sanNodeEntityType)
            {
                int nodeNum
                    = prevSelectedNodeListNode.m_sanNodeIdx;
                int nodeEntityType
                    = prevSelectedNodeListNode.m_sanNodeEntityType;
                int adaptCpuCnt = Convert.ToInt32(
                    this.toolStripComboBox_nodeOffline_feibCpuCnt.Text);
                // Like the node CPU count, only positive values are accepted and no upper limit is
                // applied.
                if (adaptCpuCnt <= 0)
                {
                    MessageBox.Show(
                        "Invalid CPU Count " + adaptCpuCnt);
                    m_nodeAccessLock.ReleaseMutex();
                    return;
                }
                SimSANs_v4_Common.SsOneNode nodeEntity = nodeCommon_getNodeEntity(
                    (int)nodeNum, nodeEntityType, m_nodeData
                    );
                if (null != nodeEntity)
                {
                    // The parent tree node's `m_itemIdx` gives the adapter index used to look up
                    // the adapter in `m_nodeData`.
                    SsSanNodeTreeNode hostbusTreeNode
                        = prevSelectedNodeListNode
                        .m_parentTreeNode as SsSanNodeTreeNode;
                    int adaptIdx = hostbusTreeNode.m_itemIdx;
                    SimSANs_v4_Common.SsOneNodeAdapt nodeAdaptEntity
                        = nodeCommon_getAdaptData(
                        (int)nodeNum, (int)adaptIdx, nodeEntityType
                        , m_nodeData
                        );
                    // When no adapter exists at that index, the model and label are left
                    // unchanged.
                    if (null != nodeAdaptEntity)
                    {
                        nodeAdaptEntity.m_adaptCpuCnt
                            = (UInt32)adaptCpuCnt;
                        prevSelectedNodeListNode.m_itemValue
                            = adaptCpuCnt.ToString();
                        prevSelectedNodeListNode.Text
                            = prevSelectedNodeListNode.m_itemName + ": "
                            + prevSelectedNodeListNode.m_itemValue;
                    }
                }
            }
            m_nodeAccessLock.ReleaseMutex();
            this.contextMenuStrip_node_nlItems.Visible = false;
        }

        /// <summary>
        /// Sets one FEIB adapter's CPU model on a storage node, using the same three accepted names
        /// and the same string, length and byte layout as the node-level CPU model.
        /// </summary>
        private void toolStripComboBox_nodeOffline_feibCpuModel_SelectedIndexChanged(
            object sender,
            System.EventArgs e
            )
        {
            if (false == nodeConfig_sanityCheckForOfflineOp(
                "set storage feib cpu model",
                sender,
                e
                )) { return; }
            m_nodeAccessLock.WaitOne();
            m_nodeUndoDataCopy = m_nodeData.Clone()
                as SimSANs_v4_Common.SsAllSanNodes;
            if (null != prevSelectedNodeListNode
                && SANNODE_TREENODE_TYPE_NL_NODE_FEIB_CPU_MODEL_ONE
                == prevSelectedNodeListNode.m_treeNodeType
                && SsDefsCompv4.SS_ONE_NODE_TYPE_STOR
                == prevSelectedNodeListNode.m_sanNodeEntityType)
            {
                int nodeNum
                    = prevSelectedNodeListNode.m_sanNodeIdx;
                int nodeEntityType
                    = prevSelectedNodeListNode.m_sanNodeEntityType;
                string szAdaptCpuModel
                    = this.toolStripComboBox_nodeOffline_feibCpuModel.Text;
                // This list must stay in step with the node-level CPU model handler, because both
                // fields accept the same names.
                switch (szAdaptCpuModel)
                {
                    case "XEON_E5462":
                    case "XEON_E5405":
                    case "Pentium_D_925":
                        break;
                    default:
                        MessageBox.Show(
                            "Invalid FEIB CPU module (" + szAdaptCpuModel + ")");
                        m_nodeAccessLock.ReleaseMutex();
                        return;
                }
                SimSANs_v4_Common.SsOneNode nodeEntity = nodeCommon_getNodeEntity(
                    (int)nodeNum, nodeEntityType, m_nodeData
                    );
                if (null != nodeEntity)
                {
                    SsSanNodeTreeNode hostbusTreeNode
                        = prevSelectedNodeListNode
                        .m_parentTreeNode as SsSanNodeTreeNode;
                    int adaptIdx = hostbusTreeNode.m_itemIdx;
                    SimSANs_v4_Common.SsOneNodeAdapt nodeAdaptEntity
                        = nodeCommon_getAdaptData(
                        (int)nodeNum, (int)adaptIdx, nodeEntityType
                        , m_nodeData
                        );
                    if (null != nodeAdaptEntity)
                    {
                        // The length is set before the copy because the copy uses it as the number
                        // of bytes to write into `m_adaptCpuModel`.
                        nodeAdaptEntity.m_adaptCpuModelLen
                            = (UInt32)szAdaptCpuModel.Length;
                        nodeAdaptEntity.m_szAdaptCpuModel = szAdaptCpuModel;
                        Array.Copy(
                            SimSANs_v4_Common.SsConst.ssStringToByteArray(
                            szAdaptCpuModel),
                            nodeAdaptEntity.m_adaptCpuModel,
                            nodeAdaptEntity.m_adaptCpuModelLen
                            );
                        prevSelectedNodeListNode.m_itemValue = szAdaptCpuModel;
                        prevSelectedNodeListNode.Text
                            = prevSelectedNodeListNode.m_itemName + ": "
                            + prevSelectedNodeListNode.m_itemValue;
                    }
                }
            }
            // The lock is released before the context menu is hidden, so the UI change is made
            // outside the guarded section.
            m_nodeAccessLock.ReleaseMutex();
            this.contextMenuStrip_node_nlItems.Visible = false;
        } 
    }
}
