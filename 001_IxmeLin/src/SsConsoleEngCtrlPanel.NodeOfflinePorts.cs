/*
 * Implements the offline editing actions of the SAN node configuration panel. These are
 * context-menu and combo-box handlers that change adapters, IO generators, logical units, clients,
 * backends and adapter ports in m_nodeData. Each handler first passes
 * nodeConfig_sanityCheckForOfflineOp. It then takes m_nodeAccessLock and saves a clone of
 * m_nodeData in m_nodeUndoDataCopy. It resolves prevSelectedNodeListNode (and, for port
 * attributes, prevSelectedAttrListNode) to a data entity, edits that entity, and redraws the
 * affected tree nodes. Finally it releases the lock and hides the context menu that started it.
 * The port handlers check the data rate, transceiver type and protocol against one another, so a
 * port never holds a combination the checks reject.
 */
using SimSANs_v4_Common;
using ssconst = SimSANs_v4_Common.SsConst;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Net.Sockets;
using System.Windows.Forms.DataVisualization.Charting;


namespace IxmeLin
{
    public partial class SsConsoleEngCtrlPanel : System.Windows.Forms.Form
    {
        /// <summary>
        /// Shared body of the FCoE enable and disable menu items; the enable flag picks the target
        /// mode. It resolves the selected item to its node and adapter, then refuses the change if
        /// any adapter port is cabled or the mode is already set. Otherwise it flips m_isFcoe and
        /// rewrites every port's transceiver and protocol. For example, disabling FCoE on a
        /// two-port adapter sets both ports to transceiver 3 and protocol 0 and relabels the item
        /// "No".
        /// </summary>
        private void nodeConfig_enableDisableAdaptFcoe ( object sender, EventArgs e, bool enable )
        {
            // Sanity check
            if ( !nodeConfig_sanityCheckForOfflineOp ( (enable ? "enable" : "disable") + " adapter fcoe", sender, e)) { return; }

            // Update
            m_nodeAccessLock.WaitOne();
            // A snapshot is taken before any change so the edit can be undone. It is replaced even
            // when the handler later returns without changing anything.
            m_nodeUndoDataCopy = ( SsAllSanNodes ) m_nodeData.Clone();                         

            // With no remembered selection nothing is edited, and control falls through to the
            // single release at the end.
            if ( prevSelectedNodeListNode != null )
            {
                // 5001 is the tree node type this handler acts on; any other selection releases
                // the lock and does nothing.
                if ( (prevSelectedNodeListNode.m_treeNodeType == 5001) )
                {
                    // The node index and entity type together locate the node inside m_nodeData
                    // and are passed unchanged to every lookup below.
                    int wk_sanNodeIdx       = prevSelectedNodeListNode.m_sanNodeIdx;
                    int wk_sanNodeType      = prevSelectedNodeListNode.m_sanNodeEntityType;
                    // The lookup reads m_nodeData, not the undo copy, so the edits below apply to
                    // the live data while the clone keeps the earlier state.
                    SsOneNode wk_nodeEntity = nodeCommon_getNodeEntity ( wk_sanNodeIdx, wk_sanNodeType, m_nodeData );
                    // A null result means the index and type pair did not resolve. Nothing is then
                    // changed, and the lock is still released at the end.
                    if ( wk_nodeEntity != null )                       
                    {
                        // The adapter index comes from the parent tree node, not from the selected
                        // item node.
                        SsSanNodeTreeNode wk_parentTreeNode = ( SsSanNodeTreeNode ) prevSelectedNodeListNode.m_parentTreeNode;

                        // The cast throws if the parent tree node is not an SsSanNodeTreeNode, and
                        // m_parentTreeNode must not be null here.
                        int wk_itemIdx           = wk_parentTreeNode.m_itemIdx;
                        // The adapter lookup takes node index, adapter index and node type; null
                        // leaves the data untouched and falls through to the release.
                        SsOneNodeAdapt wk_adaptEntity = nodeCommon_getAdaptData ( wk_sanNodeIdx, wk_itemIdx, wk_sanNodeType, m_nodeData );

                        if ( wk_adaptEntity != null )
                        {
                            // Sanitation
                            // Don't change fcoe when cable connected
                            bool haveCableConnected = false;
                            // FCoE cannot be toggled while any port of the adapter has a cable,
                            // because the port protocol and transceiver are rewritten below.
                            for ( int i = 0; i < wk_adaptEntity.m_ports.Count; ++i )
                            {
                                // The port object itself is not inspected by this scan; only its
                                // position i goes to the cable query.
                                SsOneNodeAdaptPort aPort = ( SsOneNodeAdaptPort ) wk_adaptEntity.m_ports[i];                                
                                // Node entity type 1 is checked as device type 1, and every other
                                // entity type as 2.
                                int dev_type = wk_sanNodeType == 1 ? 1 : 2;
                                // The cable state is asked per port, keyed by node index, adapter
                                // index, port position and the device type computed above.
                                bool isConnected = sanSwConfig_isDeviceConnected(wk_sanNodeIdx, wk_itemIdx, i, dev_type);
                                if (isConnected)
                                {
                                    // One cabled port is enough to refuse the change, so the scan
                                    // stops at the first hit.
                                    haveCableConnected = true;
                                    break;
                                }
                            }

                            if (haveCableConnected)
                            {
                                // Every early return inside the locked region must release the
                                // mutex first, or the next WaitOne blocks.
                                m_nodeAccessLock.ReleaseMutex();
                                // The mutex is already released when this modal dialog opens, so
                                // other code waiting on the lock is not held while the user reads
                                // it.
                                MessageBox.Show("Unable to change FCoE setting because there're cables connected. All cables have to be disconnected prior to change FCoE. Please go to [SAN Switches] tab to disconnect cables.");
                                return;
                            }

                            // Toggling to the mode already set is rejected with a message, so the
                            // ports keep their current settings.
                            if (enable && wk_adaptEntity.m_isFcoe == 1u)
                            {
                                // At this point m_nodeUndoDataCopy has already been overwritten
                                // with an unchanged clone, so an undo after this rejection
                                // restores identical data.
                                m_nodeAccessLock.ReleaseMutex();
                                MessageBox.Show("FCoE was already enabled.");
                                return;
                            }
                            else if (!enable && wk_adaptEntity.m_isFcoe == 0u)
                            {
                                m_nodeAccessLock.ReleaseMutex();
                                MessageBox.Show("FCoE was already disabled.");
                                return;
                            }

                            // Enable/disable
                            wk_adaptEntity.m_isFcoe = (uint)(enable ? 1 : 0);
                            // Port change
                            for (int i = 0; i < wk_adaptEntity.m_ports.Count; ++i)
                            {
                                // The cast assumes every element of m_ports is an
                                // SsOneNodeAdaptPort; the same list was walked by the cable check
                                // above.
                                SsOneNodeAdaptPort port1 = (SsOneNodeAdaptPort)wk_adaptEntity.m_ports[i];                                
                                // Each port gets a transceiver matching the new mode: the FCoE
                                // value when enabling and 3 when disabling. The protocol is set to
                                // 1 for FCoE and 0 for Fibre Channel. The data rate and SFP
                                // handlers later reject settings that conflict with these values.
                                port1.m_sfpType = (uint)(wk_adaptEntity.m_isFcoe == 1u ? 33 : 3);
                                port1.m_protocol = (uint)(wk_adaptEntity.m_isFcoe == 1u ? 1 : 0);
                            }

                            // The selected tree item's label is updated in place to show the new
                            // FCoE state, without rebuilding the tree.
                            prevSelectedNodeListNode.m_itemValue = wk_adaptEntity.m_isFcoe == 1u ? "Yes" : "No";
                            // The label is rebuilt as item name, a colon and the value, so an item
                            // named X shows "X: Yes" after enabling.
                            prevSelectedNodeListNode.Text        = prevSelectedNodeListNode.m_itemName + ": " + prevSelectedNodeListNode.m_itemValue;
                        }
                    }
                }
            }

            // This is the normal exit, reached after a successful change or when any lookup or
            // selection test failed. The early returns above release the mutex themselves.
            m_nodeAccessLock.ReleaseMutex();
            // Hiding the node-list context menu closes it once its menu item has run.
            contextMenuStrip_node_nlItems.Visible = false;
        }
        /// <summary>
        /// Menu entry that enables FCoE on the selected adapter; all checks and edits live in
        /// nodeConfig_enableDisableAdaptFcoe.
        /// </summary>
        private void toolStripMenuItem_nodeOffline_adaptFcoeEnable_Click(object sender, EventArgs e)
        {
            nodeConfig_enableDisableAdaptFcoe(sender, e, true);
        }
        /// <summary>
        /// Menu entry that disables FCoE; it passes false so the shared method switches ports back
        /// to transceiver 3 and protocol 0.
        /// </summary>
        private void toolStripMenuItem_nodeOffline_adaptFcoeDisable_Click(object sender, EventArgs e)
        {
            nodeConfig_enableDisableAdaptFcoe(sender, e, false);
        }
        /// <summary>
        /// Removes the selected IO generator from its node, then renumbers the rest. It also
        /// rebuilds the sibling tree nodes so tree position, m_itemIdx and m_indexMajor agree
        /// again. For example, removing the middle entry of three leaves two generators whose
        /// labels end in [0] and [1].
        /// </summary>
        private void toolStripMenuItem_nodeOffline_removeIoGen_Click ( object sender, EventArgs e )
        {
            // Sanity check
            if ( !nodeConfig_sanityCheckForOfflineOp ( "remove io generator", sender, e ) ) { return; }

            // Update
            m_nodeAccessLock.WaitOne ();
            // The snapshot is taken only after the sanity check passes, so a refused operation
            // leaves the previous undo state in place.
            m_nodeUndoDataCopy = ( SsAllSanNodes ) m_nodeData.Clone ();

            if ( prevSelectedNodeListNode != null )
            {
                // Only a single-generator item can be removed; any other selection type skips the
                // edit but still releases the lock.
                if ( prevSelectedNodeListNode.m_treeNodeType == SANNODE_TREENODE_TYPE_NL_NODE_IOGEN_ONE )
                {
                    int wk_sanNodeIdx = prevSelectedNodeListNode.m_sanNodeIdx;
                    int wk_sanNodeEntityType = prevSelectedNodeListNode.m_sanNodeEntityType;
                    SsOneNode wk_nodeEntity = nodeCommon_getNodeEntity ( wk_sanNodeIdx, wk_sanNodeEntityType, m_nodeData );
                    if ( wk_nodeEntity != null )
                    {
                        // For generators the tree item index is the lookup key, unlike logical
                        // units and clients, which are found by the id kept in m_itemValue.
                        int wk_iogenIdx                       = prevSelectedNodeListNode.m_itemIdx;
                        SsOneNodeIoGen wk_ioGenEntity         = nodeCommon_getIoGenData ( wk_sanNodeIdx, wk_iogenIdx, wk_sanNodeEntityType, m_nodeData );
                        if ( wk_ioGenEntity != null )
                        {
                            // After removal the count field is resynced, and the remaining
                            // generators are renumbered 0..n-1 so m_indexMajor matches the list
                            // position.
                            wk_nodeEntity.m_ioGens.Remove ( wk_ioGenEntity );
                            // m_ioGenCnt is set from the list length after the removal, so the
                            // count field and the list cannot disagree.
                            wk_nodeEntity.m_ioGenCnt = ( uint ) wk_nodeEntity.m_ioGens.Count;

                            int idx_ioGen = 0;
                            for ( idx_ioGen = 0; idx_ioGen < wk_nodeEntity.m_ioGens.Count; idx_ioGen++ )
                            {
                                SsOneNodeIoGen wk_ioGenEntity0 = ( SsOneNodeIoGen ) wk_nodeEntity.m_ioGens[idx_ioGen];
                                // Example: after removing entry 1 from entries 0, 1 and 2, the
                                // survivors with indexes 0 and 2 become 0 and 1.
                                wk_ioGenEntity0.m_indexMajor = ( uint ) idx_ioGen;
                            }

                            // The entity and parent tree nodes of the removed item are reused as
                            // links for every rebuilt sibling.
                            SsSanNodeTreeNode wk_entityNode = ( SsSanNodeTreeNode ) prevSelectedNodeListNode.m_entityTreeNode;
                            SsSanNodeTreeNode wk_parentNode = ( SsSanNodeTreeNode ) prevSelectedNodeListNode.m_parentTreeNode;
                            // The sibling tree nodes are rebuilt from the list, because item
                            // indexes after the removed entry have shifted down by one.
                            wk_parentNode.Nodes.Clear ();

                            for ( int j = 0; j < wk_nodeEntity.m_ioGens.Count; j++ )
                            {
                                SsOneNodeIoGen wk_ioGenEntity0 = ( SsOneNodeIoGen ) wk_nodeEntity.m_ioGens[j];
                                // Each rebuilt node gets item index j, so the next remove on the
                                // same node looks up the current list position.
                                SsSanNodeTreeNode ioGenTreeNode = new SsSanNodeTreeNode ( "iogen", SANNODE_TREENODE_TYPE_NL_NODE_IOGEN_ONE, wk_entityNode, wk_parentNode, wk_sanNodeIdx, wk_sanNodeEntityType, j );
                                // m_itemValue holds the list position as text here, not an id.
                                ioGenTreeNode.m_itemValue = j.ToString ();                               
                                // The label uses m_indexMajor, which the renumbering above made
                                // equal to j.
                                ioGenTreeNode.Text = ioGenTreeNode.m_itemName + "[" + wk_ioGenEntity0.m_indexMajor.ToString() + "]";
                                wk_parentNode.Nodes.Add ( ioGenTreeNode );
                            }
                        }
                    }
                }
            }

            // No return occurs between WaitOne and here, so this single release balances the lock
            // on every path.
            m_nodeAccessLock.ReleaseMutex ();
            contextMenuStrip_node_nlItems.Visible = false;
        }

        /// <summary>
        /// Removes a logical unit from an entity-type-2 node by its OS device id and resyncs
        /// m_scsiDevCnt. It then rebuilds the sibling LUN items with the remaining device ids
        /// written back into m_itemValue, so the next removal can find its target.
        /// </summary>
        private void toolStripMenuItem_nodeOffline_removeTgtLun_Click(object sender, EventArgs e)
        {
            // Sanity check
            if ( !nodeConfig_sanityCheckForOfflineOp ( "remove logical unit", sender, e ) ) { return; }

            // Update
            m_nodeAccessLock.WaitOne ();
            // The snapshot is taken before the selection is validated, so a non-matching selection
            // still refreshes the undo copy.
            m_nodeUndoDataCopy = ( SsAllSanNodes ) m_nodeData.Clone ();

            if ( prevSelectedNodeListNode != null )
            {
                // Only entity type 2 nodes carry logical units; other selections are ignored.
                if ( prevSelectedNodeListNode.m_treeNodeType == SANNODE_TREENODE_TYPE_NL_NODE_SCSI_DEV_ONE && prevSelectedNodeListNode.m_sanNodeEntityType == 2 )
                {
                    int wk_sanNodeIdx = prevSelectedNodeListNode.m_sanNodeIdx;
                    int wk_sanNodeEntityType = prevSelectedNodeListNode.m_sanNodeEntityType;
                    SsOneNode wk_nodeEntity = nodeCommon_getNodeEntity ( wk_sanNodeIdx, wk_sanNodeEntityType, m_nodeData );
                    if ( wk_nodeEntity != null )
                    {
                        // For logical units, the item is found by the OS device id stored in
                        // m_itemValue, not by the item index. Convert.ToInt32 throws on a
                        // non-numeric value.
                        int wk_itemIdx     = System.Convert.ToInt32 ( prevSelectedNodeListNode.m_itemValue );
                        // The device id goes into the parameter the other lookups use for an item
                        // index; null means no logical unit has that id.
                        SsOneNodeScsiDev wk_scsiDevEntity     = nodeCommon_getScsiDevData ( wk_sanNodeIdx, wk_itemIdx, wk_sanNodeEntityType, m_nodeData );
                        if ( wk_scsiDevEntity != null )
                        {
                            wk_nodeEntity.m_scsiDevs.Remove( wk_scsiDevEntity );
                            // The count field is reset from the list so it tracks the removal.
                            wk_nodeEntity.m_scsiDevCnt = (uint)wk_nodeEntity.m_scsiDevs.Count;

                            SsSanNodeTreeNode wk_entityNode = ( SsSanNodeTreeNode ) prevSelectedNodeListNode.m_entityTreeNode;
                            SsSanNodeTreeNode wk_parentNode = ( SsSanNodeTreeNode ) prevSelectedNodeListNode.m_parentTreeNode;
                            // Clearing the parent removes the selected tree node too;
                            // prevSelectedNodeListNode keeps referring to that detached node.
                            wk_parentNode.Nodes.Clear ();

                            for ( int j = 0; j < wk_nodeEntity.m_scsiDevs.Count; j++ )
                            {
                                SsOneNodeScsiDev wk_scsiDevEntity0 = ( SsOneNodeScsiDev ) wk_nodeEntity.m_scsiDevs[j];
                                // Example: if devices with ids 7 and 9 remain, they become items 0
                                // and 1 with values "7" and "9".
                                SsSanNodeTreeNode itow_ioGenTreeNode = new SsSanNodeTreeNode ( "LUN", SANNODE_TREENODE_TYPE_NL_NODE_SCSI_DEV_ONE, wk_entityNode, wk_parentNode, wk_sanNodeIdx, wk_sanNodeEntityType, j );
                                itow_ioGenTreeNode.m_itemValue = wk_scsiDevEntity0.m_osDevId.ToString();
                                // The label shows the device id in parentheses after the item
                                // name.
                                itow_ioGenTreeNode.Text = itow_ioGenTreeNode.m_itemName + "(DeviceId: " + itow_ioGenTreeNode.m_itemValue + ")";
                                wk_parentNode.Nodes.Add ( itow_ioGenTreeNode );                                
                            }
                        }
                    }
                }
            }

            // Like the other removal handlers, this has one release point because no return sits
            // inside the locked region.
            m_nodeAccessLock.ReleaseMutex ();
            contextMenuStrip_node_nlItems.Visible = false;
        }
        /// <summary>
        /// Removes a client from an entity-type-2 node by host id and keeps m_clientCnt equal to
        /// the list length. It then rebuilds the sibling client items with their host ids stored as
        /// text, so later removals can look them up again.
        /// </summary>
        private void toolStripMenuItem_nodeOffline_removeClient_Click(object sender, EventArgs e)
        {
            // Sanity check
            if ( !nodeConfig_sanityCheckForOfflineOp ( "remove client", sender, e ) ) { return; }

            // Update
            m_nodeAccessLock.WaitOne ();
            m_nodeUndoDataCopy = ( SsAllSanNodes ) m_nodeData.Clone ();

            if ( prevSelectedNodeListNode != null )
            {
                if ( prevSelectedNodeListNode.m_treeNodeType == SANNODE_TREENODE_TYPE_NL_NODE_CLIENT_ONE && prevSelectedNodeListNode.m_sanNodeEntityType == 2 )
                {
                    int wk_sanNodeIdx = prevSelectedNodeListNode.m_sanNodeIdx;
                    int wk_sanNodeEntityType = prevSelectedNodeListNode.m_sanNodeEntityType;
                    SsOneNode wk_nodeEntity = nodeCommon_getNodeEntity ( wk_sanNodeIdx, wk_sanNodeEntityType, m_nodeData );
                    if ( wk_nodeEntity != null )
                    {
                        // Clients are found by the host id stored in m_itemValue, which the
                        // rebuild below writes back.
                        int wk_itemIdx      = System.Convert.ToInt32 ( prevSelectedNodeListNode.m_itemValue );
                        // The host id is passed where the other lookups take an item index; null
                        // leaves the clients unchanged.
                        SsOneNodeClient wk_clientEntity = nodeCommon_getClientData ( wk_sanNodeIdx, wk_itemIdx, wk_sanNodeEntityType, m_nodeData );
                        if ( wk_clientEntity != null )
                        {
                            wk_nodeEntity.m_clients.Remove( wk_clientEntity );
                            // The count field follows the list after the removal.
                            wk_nodeEntity.m_clientCnt = (uint)wk_nodeEntity.m_clients.Count;

                            SsSanNodeTreeNode wk_entityNode = ( SsSanNodeTreeNode ) prevSelectedNodeListNode.m_entityTreeNode;
                            SsSanNodeTreeNode wk_parentNode = ( SsSanNodeTreeNode ) prevSelectedNodeListNode.m_parentTreeNode;
                            // All client items under the parent are dropped here and recreated
                            // from the list below.
                            wk_parentNode.Nodes.Clear ();

                            for ( int j = 0; j < wk_nodeEntity.m_clients.Count; j++ )
                            {
                                SsOneNodeClient wk_clientEntity0 = ( SsOneNodeClient ) wk_nodeEntity.m_clients[j];
                                SsSanNodeTreeNode itow_clientTreeNode = new SsSanNodeTreeNode ( "Client", SANNODE_TREENODE_TYPE_NL_NODE_CLIENT_ONE, wk_entityNode, wk_parentNode, wk_sanNodeIdx, wk_sanNodeEntityType, j );
                                // Writing the host id back keeps the Convert.ToInt32 lookup at the
                                // top of this handler working for the rebuilt items.
                                itow_clientTreeNode.m_itemValue = wk_clientEntity0.m_hostId.ToString();
                                // The label shows the host id in parentheses after the item name.
                                itow_clientTreeNode.Text = itow_clientTreeNode.m_itemName + "(HostId: " + itow_clientTreeNode.m_itemValue + ")";
                                wk_parentNode.Nodes.Add ( itow_clientTreeNode );     
                            }
                        }
                    }
                }
            }

            // The single release balances the WaitOne above on every path.
            m_nodeAccessLock.ReleaseMutex ();
            contextMenuStrip_node_nlItems.Visible = false;
        }
        /// <summary>
        /// Marks the selected backend as the node's active one by storing its list position in
        /// m_backendIdx. It then rebuilds the backend items, with the active one suffixed and
        /// colored, and renames the parent tree node after the active backend.
        /// </summary>
        private void toolStripMenuItem_nodeOffline_setBackendActive_Click ( object sender, EventArgs e )
        {
            // Sanity check
            if ( !nodeConfig_sanityCheckForOfflineOp ( "set active backend", sender, e ) ) { return; }

            // Update
            m_nodeAccessLock.WaitOne ();
            m_nodeUndoDataCopy = ( SsAllSanNodes ) m_nodeData.Clone ();

            if ( prevSelectedNodeListNode != null )
            {
                if ( prevSelectedNodeListNode.m_treeNodeType == SANNODE_TREENODE_TYPE_NL_NODE_BACKEND_ONE && prevSelectedNodeListNode.m_sanNodeEntityType == 2 )
                {
                    int wk_sanNodeIdx = prevSelectedNodeListNode.m_sanNodeIdx;
                    int wk_sanNodeEntityType = prevSelectedNodeListNode.m_sanNodeEntityType;
                    SsOneNode wk_nodeEntity = nodeCommon_getNodeEntity ( wk_sanNodeIdx, wk_sanNodeEntityType, m_nodeData );
                    if ( wk_nodeEntity != null )
                    {
                        // Backends are picked by tree position, and the same position becomes the
                        // stored active index.
                        int wk_itemIdx              = prevSelectedNodeListNode.m_itemIdx;
                        SsOneNodeBackend wk_backendEntity     = nodeCommon_getBackendData ( wk_sanNodeIdx, wk_itemIdx, wk_sanNodeEntityType, m_nodeData );
                        if ( wk_backendEntity != null )
                        {
                            // Only the active index changes; the list of backends itself is not
                            // modified.
                            wk_nodeEntity.m_backendIdx = (uint)wk_itemIdx;

                            SsSanNodeTreeNode wk_entityNode = ( SsSanNodeTreeNode ) prevSelectedNodeListNode.m_entityTreeNode;
                            SsSanNodeTreeNode wk_parentNode = ( SsSanNodeTreeNode ) prevSelectedNodeListNode.m_parentTreeNode;
                            // All backend items are recreated so the active marker moves from the
                            // old entry to the new one.
                            wk_parentNode.Nodes.Clear ();

                            for ( int j = 0; j < wk_nodeEntity.m_backends.Count; j++ )
                            {
                                SsOneNodeBackend wk_backendEntity0 = ( SsOneNodeBackend ) wk_nodeEntity.m_backends[j];
                                // Unlike the other rebuilds, the node index and type for new items
                                // come from the entity's m_nodeIdx and m_nodeType, not from the
                                // selected tree node.
                                SsSanNodeTreeNode itow_backendTreeNode = new SsSanNodeTreeNode ( "backend", SANNODE_TREENODE_TYPE_NL_NODE_BACKEND_ONE, wk_entityNode, wk_parentNode, (int)wk_nodeEntity.m_nodeIdx, (int)wk_nodeEntity.m_nodeType, j );

                                // Underscores in backend names are replaced with spaces in the
                                // data itself, not only in the tree label.
                                wk_backendEntity0.m_szBackendName = wk_backendEntity0.m_szBackendName.Replace("_", " ");


                                // Example: a backend at position 1 named "Ctrl_2" is stored as
                                // "Ctrl 2" and shown as the item name followed by "[1]: Ctrl 2".
                                itow_backendTreeNode.m_itemValue = wk_backendEntity0.m_szBackendName;
                                itow_backendTreeNode.Text        = itow_backendTreeNode.m_itemName + "[" + j.ToString() + "]" + ": " + itow_backendTreeNode.m_itemValue;
                                wk_parentNode.Nodes.Add ( itow_backendTreeNode ); 

                                // The active backend is marked with a suffix and blue text.
                                // m_foreColor keeps the color so it can be restored later.
                                if ( j == wk_nodeEntity.m_backendIdx )
                                {
                                    // j matches the stored active position only once, so exactly
                                    // one item gets the suffix and the blue color.
                                    itow_backendTreeNode.Text += " (Active)";
                                    itow_backendTreeNode.ForeColor = Color.Blue;
                                    itow_backendTreeNode.m_foreColor = itow_backendTreeNode.ForeColor;
                                }
                            }

                            //
                            // Storage node tree node name [STORAGE 0] (Ctrl-1) or [STORAGE 0] (Ctrl-2)
                            //
                            if ( wk_nodeEntity.m_backendIdx >= 0 && wk_nodeEntity.m_backendIdx < wk_nodeEntity.m_backends.Count )
                            {
                                // The active backend is read back from the list by the stored
                                // index, after the name rewrite above.
                                SsOneNodeBackend wk_backendEntity0 = ( SsOneNodeBackend ) wk_nodeEntity.m_backends[( int ) wk_nodeEntity.m_backendIdx]; 
                                string szActiveCtrl = wk_backendEntity0.m_szBackendName;
                                // The parent label becomes its item name followed by the active
                                // backend's name in parentheses.
                                wk_parentNode.Text = wk_parentNode.m_itemName + " (" + szActiveCtrl + ")";
                            }
                        }
                    }
                }
            }

            // One release covers every path because nothing inside the lock returns early.
            m_nodeAccessLock.ReleaseMutex ();
            contextMenuStrip_node_nlItems.Visible = false;
        }
        
        /// <summary>
        /// Applies the data rate chosen in the port attribute combo box to the selected port, after
        /// checking it against the port's transceiver and protocol. On success it redraws the port
        /// attributes. Empty or unknown text is rejected before the lock is taken, so no undo copy
        /// is made in that case.
        /// </summary>
        private void toolStripComboBox_nodeOffline_dataRate_SelectedIndexChanged ( object sender, EventArgs e )
        {
            // Sanity check
            if ( !nodeConfig_sanityCheckForOfflineOp ( "set port data rate", sender, e ) ) { return; }
            
            string wk_dataRateValue = toolStripComboBox_nodeOffline_dataRate.Text;
            // Empty combo text means no rate was chosen; nothing is locked or changed.
            if ( wk_dataRateValue == "" )
            {
                MessageBox.Show ( "Please select a data rate");
                return;
            }

            uint dataRate_uint = 0;
            // Combo text is mapped to the stored data rate codes: 2G=1, Auto=2, 4G=3, 8G=4, 10G=5.
            // Zero means unrecognized and is rejected.
            switch ( wk_dataRateValue )
            {
                case "2Gbps":
                    dataRate_uint = 1;
                    break;
                case "4Gbps":
                    dataRate_uint = 3;
                    break;
                case "8Gbps":
                    dataRate_uint = 4;
                    break;
                case "Auto Negotiation":
                    dataRate_uint = 2;
                    break;
                case "10Gbps":
                    dataRate_uint = 5;
                    break;
                default:
                    break;
            }

            // Unknown combo text leaves the switch with dataRate_uint still 0 and is refused here.
            if ( dataRate_uint == 0 )
            {
                MessageBox.Show ( "Invalid data rate value (" + dataRate_uint + ")");
                return;
            }

            // The lock and snapshot come only after the text has been validated.
            m_nodeAccessLock.WaitOne();
            m_nodeUndoDataCopy = ( SsAllSanNodes ) m_nodeData.Clone();

            // do change here
            if ( prevSelectedNodeListNode != null )
            {
                // The node-list selection must be of type 6001 and an attribute item must also be
                // selected; otherwise the port stays unchanged.
                if ( prevSelectedNodeListNode.m_treeNodeType == 6001 && prevSelectedAttrListNode != null )
                {
                    if ( prevSelectedAttrListNode.m_treeNodeType == SANNODE_TREENODE_TYPE_AL_PORT_DATA_RATE_CONF )
                    {
                        //
                        // Change the attribute data
                        //
                        SsOneNodeAdaptPort wk_entityPort = _getEntityAdaptPortByAttrListNode ( prevSelectedAttrListNode, m_nodeData );
                        // The port is resolved from the attribute tree node, not from the
                        // node-list selection; null skips the edit.
                        if ( wk_entityPort != null )
                        {
                            bool invalidSetting = false;
                            // Worked case: choosing 8Gbps (4) on a port with transceiver 2 fails
                            // here, while Auto (2) on the same port passes because no case tests
                            // it.
                            uint sfp_type = wk_entityPort.m_sfpType;
                            // The data rate must be supported by the current transceiver. 2G needs
                            // SFP 1, 2 or 3; 4G needs 2 or 3; 8G needs 3; 10G needs 17 or 33. Auto
                            // (2) passes any transceiver.
                            switch (dataRate_uint)
                            {
                                case 1:
                                    if (sfp_type != 1 && sfp_type != 2 && sfp_type != 3)
                                    {
                                        invalidSetting = true;
                                    }
                                    break;
                                case 3:
                                    if (sfp_type != 2 && sfp_type != 3)
                                    {
                                        invalidSetting = true;
                                    }
                                    break;
                                case 4:
                                    if (sfp_type != 3)
                                    {
                                        invalidSetting = true;
                                    }
                                    break;
                                case 5:
                                    if (sfp_type != 17 && sfp_type != 33)
                                    {
                                        invalidSetting = true;
                                    }
                                    break;
                            }

                            if ( invalidSetting )
                            {
                                MessageBox.Show ( "Datarate setting conflicts with SFP transceiver type!" );
                                // Each rejection releases the mutex before returning. The undo
                                // copy already holds an unchanged clone, so the port keeps its old
                                // rate.
                                m_nodeAccessLock.ReleaseMutex ();
                                return;
                            }

                            // Conflicting protocol types that would never work.
                            invalidSetting = false;
                            // Protocol 0 allows rates 1–4. Protocol 1 allows only 10G (5) or Auto
                            // (2).
                            if ( wk_entityPort.m_protocol == 0 && 
                                 dataRate_uint != 1 && 
                                 dataRate_uint != 3 && 
                                 dataRate_uint != 4 && 
                                 dataRate_uint != 2 )
                            {
                                // Example: protocol 0 with 10Gbps (5) lands here even when a
                                // transceiver of 17 let the first check pass.
                                invalidSetting = true;
                            }
                            else if ( wk_entityPort.m_protocol == 1 &&
                                      dataRate_uint != 5 &&
                                      dataRate_uint != 2 )
                            {
                                // Ports whose protocol is neither 0 nor 1 skip both tests and
                                // accept any rate that passed the transceiver check.
                                invalidSetting = true;
                            }

                            if ( invalidSetting )
                            {
                                MessageBox.Show ( "Datarate setting conflicts with protocol type!" );
                                m_nodeAccessLock.ReleaseMutex ();
                                return;
                            }

                            // The rate is stored only after both checks pass, so a rejected choice
                            // never reaches m_dataRateConf.
                            wk_entityPort.m_dataRateConf = dataRate_uint;

                            // Recreate port attributes
                            treeView_node_attrList.Nodes.Clear();
                            // The attribute tree is cleared and rebuilt from the node-list
                            // selection so the new value appears.
                            nodeLoad_showPortAttr ( prevSelectedNodeListNode );                        
                        }
                    }
                }
            }

            m_nodeAccessLock.ReleaseMutex();
            // Port attribute handlers hide the attribute-list context menu rather than the
            // node-list one.
            contextMenuStrip_node_alItems.Visible = false;
        }
        /// <summary>
        /// Sets the port's receive buffer count from the combo text. Unlike the data rate and
        /// transceiver, it is not checked against any other port field.
        /// </summary>
        private void toolStripComboBox_nodeOffline_rxBuf_SelectedIndexChanged ( object sender, EventArgs e )
        {
            // Sanity check
            if ( !nodeConfig_sanityCheckForOfflineOp ( "set port receiver buffer count", sender, e ) ) { return; }
                        
            string wk_rxbufValue = toolStripComboBox_nodeOffline_rxBuf.Text;
            if ( wk_rxbufValue == "" )
            {
                MessageBox.Show ( "Please select a receiver buffer count" );
                return;
            }

            // Convert.ToInt32 throws on non-numeric text; the valid range is 1..64.
            int rxbuf_int = System.Convert.ToInt32 ( wk_rxbufValue );
            // Example: "64" passes, while "0" or "65" is refused before the lock is taken.
            if ( rxbuf_int <= 0 || rxbuf_int > 64 )
            {
                MessageBox.Show ( "Invalid receiver buffer count (" + rxbuf_int + ")" );
                return;
            }

            m_nodeAccessLock.WaitOne();
            m_nodeUndoDataCopy = ( SsAllSanNodes ) m_nodeData.Clone();

            // do change here
            if ( prevSelectedNodeListNode != null )
            {
                // The same two-level selection test as the data rate handler decides whether a
                // port is edited.
                if ( prevSelectedNodeListNode.m_treeNodeType == 6001 && prevSelectedAttrListNode != null )
                {
                    if ( prevSelectedAttrListNode.m_treeNodeType == SANNODE_TREENODE_TYPE_AL_PORT_RXBUF )
                    {
                        //
                        // Change the attribute data
                        //
                        SsOneNodeAdaptPort wk_entityPort = _getEntityAdaptPortByAttrListNode ( prevSelectedAttrListNode, m_nodeData );
                        if ( wk_entityPort != null )
                        {
                            // The range check above guarantees a value from 1 to 64, so the cast
                            // to uint keeps it unchanged.
                            wk_entityPort.m_recvBufCnt = ( uint ) rxbuf_int;

                            // Recreate port attributes
                            treeView_node_attrList.Nodes.Clear ();
                            // Redrawing the attribute tree shows the new buffer count.
                            nodeLoad_showPortAttr ( prevSelectedNodeListNode );
                        }
                    }
                }
            }

            m_nodeAccessLock.ReleaseMutex();
            contextMenuStrip_node_alItems.Visible = false;  
        }
        /// <summary>
        /// Sets the port's exchange allocation from the combo text after a range check; no other
        /// port field is consulted.
        /// </summary>
        private void toolStripComboBox_nodeOffline_exchCnt_SelectedIndexChanged ( object sender, EventArgs e )
        {
            // Sanity check
            if ( !nodeConfig_sanityCheckForOfflineOp ( "set port exchange count", sender, e ) ) { return; }

            string wk_exchValue = toolStripComboBox_nodeOffline_exchCnt.Text;
            if ( wk_exchValue == "" )
            {
                MessageBox.Show ( "Please select a exchange count" );
                return;
            }

            // The valid exchange count range is 1..512; non-numeric text throws in
            // Convert.ToInt32.
            int exch_int = System.Convert.ToInt32 ( wk_exchValue );
            // Example: "512" is accepted, "513" or "0" is refused without touching the data.
            if ( exch_int <= 0 || exch_int > 512 )
            {
                MessageBox.Show ( "Invalid exchange count (" + exch_int + ")" );
                return;
            }

            m_nodeAccessLock.WaitOne();
            m_nodeUndoDataCopy = ( SsAllSanNodes ) m_nodeData.Clone();

            // do change here
            if ( prevSelectedNodeListNode != null )
            {
                if ( prevSelectedNodeListNode.m_treeNodeType == 6001 && prevSelectedAttrListNode != null )
                {
                    if ( prevSelectedAttrListNode.m_treeNodeType == SANNODE_TREENODE_TYPE_AL_PORT_EXCH_ALLOC )
                    {
                        //
                        // Change the attribute data
                        //
                        SsOneNodeAdaptPort wk_entityPort = _getEntityAdaptPortByAttrListNode ( prevSelectedAttrListNode, m_nodeData );
                        if ( wk_entityPort != null )
                        {
                            // The value is already known to be 1 to 512, so the uint cast keeps it
                            // as is.
                            wk_entityPort.m_exchAlloc = ( uint ) exch_int;

                            // Recreate port attributes
                            treeView_node_attrList.Nodes.Clear ();
                            // The attribute tree is rebuilt so the new exchange count is shown.
                            nodeLoad_showPortAttr ( prevSelectedNodeListNode );
                        }
                    }
                }
            }

            m_nodeAccessLock.ReleaseMutex();
            contextMenuStrip_node_alItems.Visible = false;
        }
        /// <summary>
        /// Changes the selected port's transceiver type. The new type must fit both the port's
        /// configured data rate and its protocol, so the rule enforced by the data rate handler
        /// still holds after a transceiver change.
        /// </summary>
        private void toolStripComboBox_nodeOffline_sfp_SelectedIndexChanged ( object sender, EventArgs e )
        {
            // Sanity check
            if ( !nodeConfig_sanityCheckForOfflineOp ( "set port sfp transceiver", sender, e ) ) { return; }

            string wk_sfpValue = toolStripComboBox_nodeOffline_sfp.Text;
            if ( wk_sfpValue == "" )
            {
                MessageBox.Show ( "Please select a sfp type" );
                return;
            }

            // Combo text is turned into a transceiver code. Any text not listed keeps the code at
            // 0 and is refused below.
            uint sfp_uint = 0;
            // Transceiver codes: 1, 2 and 3 are the FC types, and 17 and 33 are the 10G FCoE
            // types. Zero means unrecognized.
            switch ( wk_sfpValue )
            {
                case "2G SFP for FC":
                    sfp_uint = 1;
                    break;
                case "4G SFP for FC":
                    sfp_uint = 2;
                    break;
                case "8G SFP+ for FC":
                    sfp_uint = 3;
                    break;
                case "10G SFP+ Fibre for FCoE":
                    sfp_uint = 17;
                    break;
                case "10G SFP+ Twinax for FCoE":
                    sfp_uint = 33;
                    break;
                default:
                    break;
            }

            if ( sfp_uint == 0 )
            {
                MessageBox.Show ( "Invalid sfp type value (" + sfp_uint + ")" );
                return;
            }

            // The lock and undo snapshot come only after the text maps to a known code.
            m_nodeAccessLock.WaitOne();
            m_nodeUndoDataCopy = ( SsAllSanNodes ) m_nodeData.Clone();

            // do change here
            if ( prevSelectedNodeListNode != null )
            {
                if ( prevSelectedNodeListNode.m_treeNodeType == 6001 && prevSelectedAttrListNode != null )
                {
                    if ( prevSelectedAttrListNode.m_treeNodeType == SANNODE_TREENODE_TYPE_AL_PORT_SFP )
                    {
                        //
                        // Change the attribute data
                        //
                        SsOneNodeAdaptPort wk_entityPort = _getEntityAdaptPortByAttrListNode ( prevSelectedAttrListNode, m_nodeData );
                        if ( wk_entityPort != null )
                        {      
                            bool invalidSetting = false;
                            // The port's configured rate is what the new transceiver is checked
                            // against.
                            uint dataRate = wk_entityPort.m_dataRateConf;
                            // This is the reverse check of the data rate handler: the new
                            // transceiver must support the port's current rate. Auto (2) fits
                            // every transceiver.
                            switch ( sfp_uint )
                            {
                                // Worked case: moving a port set to 8Gbps (4) to the 4G
                                // transceiver (2) fails, because type 2 accepts only rates 1, 3
                                // and Auto.
                                case 1:
                                    if (dataRate != 1 &&
                                        dataRate != 2)
                                    {
                                        invalidSetting = true;
                                    }
                                    break;
                                case 2:
                                    if (dataRate != 1 &&
                                        dataRate != 3 &&
                                        dataRate != 2)
                                    {
                                        invalidSetting = true;
                                    }
                                    break;
                                case 3:
                                    if (dataRate != 1 &&
                                        dataRate != 3 &&
                                        dataRate != 4 &&
                                        dataRate != 2)
                                    {
                                        invalidSetting = true;
                                    }
                                    break;
                                case 17:
                                case 33:
                                    if (dataRate != 5 &&
                                        dataRate != 2)
                                    {
                                        invalidSetting = true;
                                    }
                                    break;
                                default:
                                    break;
                            }

                            if ( invalidSetting )
                            {
                                MessageBox.Show ( "SFP transceiver type conflicts with datarate setting!" );
                                // The mutex is released before returning, and the transceiver
                                // field is left as it was.
                                m_nodeAccessLock.ReleaseMutex ();
                                return;
                            }

                            // Conflicting protocol types that would never work.
                            invalidSetting = false;
                            // Protocol 0 accepts only FC transceivers (1–3), and protocol 1
                            // accepts only FCoE transceivers (17, 33).
                            if (wk_entityPort.m_protocol == 0 &&
                                 sfp_uint != 1 &&
                                 sfp_uint != 2 &&
                                 sfp_uint != 3)
                            {
                                // Example: choosing the 10G Fibre code 17 for a protocol 0 port
                                // lands here.
                                invalidSetting = true;
                            }
                            else if (wk_entityPort.m_protocol == 1 &&
                                      sfp_uint != 17 &&
                                      sfp_uint != 33)
                            {
                                invalidSetting = true;
                            }

                            if ( invalidSetting )
                            {
                                MessageBox.Show ( "SFP setting conflicts with protocol type!" );
                                m_nodeAccessLock.ReleaseMutex ();
                                return;
                            }

                            // The code is stored only after both the rate and protocol checks
                            // pass.
                            wk_entityPort.m_sfpType = sfp_uint;

                            // Recreate port attributes
                            treeView_node_attrList.Nodes.Clear ();
                            // The attribute tree is rebuilt so the new transceiver is shown.
                            nodeLoad_showPortAttr ( prevSelectedNodeListNode );
                        }
                    }
                }
            }

            m_nodeAccessLock.ReleaseMutex();
            contextMenuStrip_node_alItems.Visible = false;
        }
   
        /// <summary>
        /// Adds one NPIV virtual port to the selected adapter port. It clones the first NPIV entry
        /// and gives the copy a new WWPN, host id and symbolic name, then renumbers all host ids
        /// and redraws the port attributes. A port can hold at most 10 entries.
        /// </summary>
        private void toolStripMenuItem_nodeOffline_addNpiv_Click(object sender, EventArgs e)
        {
            // Sanity check
            if ( !nodeConfig_sanityCheckForOfflineOp ( "add new npiv virtual port", sender, e ) ) { return; }

            m_nodeAccessLock.WaitOne ();
            m_nodeUndoDataCopy = ( SsAllSanNodes ) m_nodeData.Clone ();

            if ( prevSelectedNodeListNode != null )
            {
                if ( prevSelectedNodeListNode.m_treeNodeType == 6001 && prevSelectedAttrListNode != null )
                {
                    if ( prevSelectedAttrListNode.m_treeNodeType == SANNODE_TREENODE_TYPE_AL_PORT_NPIV_TITLE )
                    {
                        int wk_sanNodeIdx                          = prevSelectedNodeListNode.m_sanNodeIdx;
                        int wk_sanNodeEntityType                   = prevSelectedNodeListNode.m_sanNodeEntityType;

                        // The adapter index is taken from the node-list parent, like the FCoE
                        // handler, and is used only in the symbolic name.
                        SsSanNodeTreeNode wk_parentTreeNode        = ( SsSanNodeTreeNode ) prevSelectedNodeListNode.m_parentTreeNode;
                        int wk_itemIdx                             = wk_parentTreeNode.m_itemIdx; // adapter index

                        // The port itself is resolved from the selected NPIV title attribute node.
                        SsOneNodeAdaptPort wk_entityPort            = _getEntityAdaptPortByAttrListNode ( prevSelectedAttrListNode, m_nodeData );
                        if ( wk_entityPort != null )
                        {
                            // All ports have a default NPIV virtual port (see constructor); without it there is nothing to copy from.
                            if ( wk_entityPort.m_npiv.Count >= 1 )
                            {
                                // The count is capped at 10, so the ordinal reaches at most 9 and
                                // still fits in the nibble shifted by 4.
                                if ( wk_entityPort.m_npiv.Count >= 10 )
                                {
                                    MessageBox.Show ( "Exceeded max NPIV port count." );
                                    m_nodeAccessLock.ReleaseMutex ();
                                    return;
                                }

                                // Create the WWPN of the new NPIV
                                int npiv_port_cnt = wk_entityPort.m_npiv.Count;
                                // The port's own WWPN is copied into a new array, so the edits
                                // below touch only the new entry's address.
                                byte[] wk_wwpn = new byte[8];
                                System.Array.Copy ( wk_entityPort.m_wwpn, wk_wwpn, 8 );

                                // Worked example for entity type 2, node 3, with one existing
                                // entry: byte 4 becomes (1 << 4) | 3 = 0x13. For other types, two
                                // existing entries add 0x20 to byte 1.
                                if ( wk_sanNodeEntityType == 2 )
                                    wk_wwpn[4] = ( byte ) ( ( npiv_port_cnt << 4 ) | ( ( byte ) wk_sanNodeIdx ) );
                                else
                                    wk_wwpn[1] += ( byte )(npiv_port_cnt << 4);

                                // The derived WWPN is also kept in text form for m_szWwpn.
                                string wk_szWwn = ssconst.ssWwnToString ( wk_wwpn );

                                // Create the new NPIV port based on the port[0]. Only host id, wwpn and name are different. Rest are the same.
                                
                                SsOneNodeAdaptPortNpiv wk_npivPort = ( SsOneNodeAdaptPortNpiv ) wk_entityPort.m_npiv[0];                                
                                // The clone gives the new entry every other field of entry 0, as
                                // the comment above states.
                                SsOneNodeAdaptPortNpiv npivItem = ( SsOneNodeAdaptPortNpiv ) wk_npivPort.Clone();
                                // This host id is provisional; the loop below reassigns every
                                // entry after the add.
                                npivItem.m_hostId = (uint)( wk_npivPort.m_hostId + wk_entityPort.m_npiv.Count );
                                // Array.Copy writes 8 bytes into the clone's existing m_wwpn,
                                // which therefore needs room for at least 8 bytes.
                                System.Array.Copy ( wk_wwpn, npivItem.m_wwpn, 8 );
                                npivItem.m_szWwpn = wk_szWwn;

                                // Symbolic name
                                if (wk_sanNodeEntityType == 1)
                                {
                                    // The NPIV suffix uses the count before the add, so it equals
                                    // the new entry's index in the list.
                                    npivItem.m_szSymName = "HOST" + wk_sanNodeIdx + "_ADAPTER" + wk_itemIdx + "_PORT" + wk_entityPort.m_portIdx + "_LEP0_NPIV" + wk_entityPort.m_npiv.Count;
                                }
                                else if (wk_sanNodeEntityType == 2)
                                {
                                    // Example: device 0, index 1, port 2 with three existing
                                    // entries gives DEV0_FEIB1_PORT2_LEP0_NPIV3.
                                    npivItem.m_szSymName = "DEV" + wk_sanNodeIdx + "_FEIB" + wk_itemIdx + "_PORT" + wk_entityPort.m_portIdx + "_LEP0_NPIV" + wk_entityPort.m_npiv.Count;
                                }
                                // For entity types other than 1 and 2 neither branch runs, and the
                                // clone keeps entry 0's symbolic name.
                                MessageBox.Show ( "Adding NPIV Port(" + npivItem.m_szSymName + ")" );
                                // The symbolic name length is clamped to 64, so at most 64 bytes
                                // are copied into m_symName.
                                npivItem.m_symNameLen = (uint)npivItem.m_szSymName.Length > 64 ? 64 : (uint)npivItem.m_szSymName.Length;
                                // Only m_symNameLen bytes of the converted name are copied into
                                // the clone's m_symName.
                                System.Array.Copy(ssconst.ssStringToByteArray(npivItem.m_szSymName), npivItem.m_symName, npivItem.m_symNameLen);

                                wk_entityPort.m_npiv.Add ( npivItem );
                                // m_numNpiv is set from the list length right after the add.
                                wk_entityPort.m_numNpiv = (uint)wk_entityPort.m_npiv.Count;

                                // Entry 0 is read again as the base for renumbering; it is the
                                // entry the clone was taken from.
                                wk_npivPort = ( SsOneNodeAdaptPortNpiv ) wk_entityPort.m_npiv[0];
                                // Host ids are renumbered consecutively from entry 0: entry i gets
                                // entry 0's host id plus i. This keeps the ids gap-free whatever
                                // values the cloned entries carried.
                                for ( int i = 1; i < wk_entityPort.m_npiv.Count; i++ )
                                {
                                    SsOneNodeAdaptPortNpiv wk_npivPort_1 = ( SsOneNodeAdaptPortNpiv ) wk_entityPort.m_npiv[i];
                                    // Example: a base host id of 100 with four entries gives 100,
                                    // 101, 102 and 103.
                                    wk_npivPort_1.m_hostId = wk_npivPort.m_hostId + (uint)i;
                                }

                                // Recreate tree node
                                treeView_node_attrList.Nodes.Clear ();
                                // The attribute tree is rebuilt so the new NPIV entry appears
                                // under the port.
                                nodeLoad_showPortAttr ( prevSelectedNodeListNode );
                            }
                        }
                    }
                }
            }

            // Release for the normal path; the only early return, at the count limit, releases on
            // its own.
            m_nodeAccessLock.ReleaseMutex ();
            contextMenuStrip_node_alItems.Visible = false;
        }
    }
}
