/*
 * Handles offline edits to the SAN node data shown in the engine control panel: removing NPIV
 * virtual ports, client initiator and target ports and client LUN assignments, setting backend
 * response ranges and distributions, and adding or deleting whole host or device nodes. Each
 * handler first calls nodeConfig_sanityCheckForOfflineOp with a description of the operation and
 * stops if it returns false. Before changing anything, the handler takes m_nodeAccessLock and
 * stores a clone of m_nodeData in m_nodeUndoDataCopy. Most handlers find their target through the
 * stored node list and attribute list selections, prevSelectedNodeListNode and
 * prevSelectedAttrListNode, and act only when both tree node types match. After an edit, the
 * attribute list or the whole tree is rebuilt from m_nodeData.
 */
using System;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;
using System.Reflection;
using System.Net.Sockets;
using System.Threading;
using SimSANs_v4_Common;


namespace IxmeLin
{
    public partial class SsConsoleEngCtrlPanel : System.Windows.Forms.Form
    {
        /// <summary>
        /// Removes the NPIV virtual port selected in the attribute list from the adapter port
        /// selected in the node list. It refuses to remove the first entry, then renumbers the host
        /// ids of the entries that remain.
        /// </summary>
        private void toolStripMenuItem_nodeOffline_removeNpiv_Click(object sender, System.EventArgs e)
        {
            // The check receives a description of the operation; when it returns false nothing has
            // been locked or changed, so the handler just returns.
            if (!nodeConfig_sanityCheckForOfflineOp("remove npiv virtual port", sender, e))
            {
                return;
            }
            // The mutex serialises access to m_nodeData; every exit path below must release it,
            // including the early return for the primary port.
            m_nodeAccessLock.WaitOne();
            // The clone is taken before any change, so the undo data reflects the node data as it
            // was before this removal.
            m_nodeUndoDataCopy = (SsAllSanNodes) m_nodeData.Clone();

            if ((null != prevSelectedNodeListNode) &&
                (null != prevSelectedAttrListNode))
            {
                // The node list entry must have tree node type 6001 and the attribute entry must
                // be the NPIV root; for any other pairing the handler only releases the lock and
                // hides the menu.
                if ((prevSelectedNodeListNode.m_treeNodeType == 6001) &&
                    (prevSelectedAttrListNode.m_treeNodeType ==
                     SANNODE_TREENODE_TYPE_AL_PORT_NPIV_ROOT))
                {
                    int     sanNodeIdx          = prevSelectedNodeListNode.m_sanNodeIdx;
                    int     sanNodeEntityType   = prevSelectedNodeListNode.m_sanNodeEntityType;
                    // The selected port's parent tree node is the adapter group, so its item index
                    // gives the adapter index, while the selected node's own item index gives the
                    // port index within that adapter.
                    SsSanNodeTreeNode prGrpNode = (SsSanNodeTreeNode) prevSelectedNodeListNode.m_parentTreeNode;
                    int     nodeAdaptIdx        = prGrpNode.m_itemIdx;
                    int     nodeAdaptPortIdx    = prevSelectedNodeListNode.m_itemIdx;

                    // The lookup runs against m_nodeData, not the undo copy, so the edits below
                    // change the live data.
                    SsOneNodeAdaptPort prPortData = nodeCommon_getPortData(sanNodeIdx, nodeAdaptIdx,
                        nodeAdaptPortIdx, sanNodeEntityType, m_nodeData);
                    if ((null != prPortData) &&
                        (prPortData.m_npiv.Count > 0))
                    {
                        // Entries are matched by WWPN string; the attribute list node's item value
                        // holds the WWPN text of the selected NPIV entry.
                        string  alSelStr     = prevSelectedAttrListNode.m_itemValue;
                        SsOneNodeAdaptPortNpiv prNpivFirst = 
                            (SsOneNodeAdaptPortNpiv) prPortData.m_npiv[0];
                        // Index 0 is the primary port. Checking it before the search means at
                        // least one entry always remains, which the renumbering below relies on
                        // when it reads m_npiv[0].
                        if (prNpivFirst.m_szWwpn == alSelStr)
                        {
                            MessageBox.Show("The first NPIV port, the primary port, must not be removed.");
                            // Released here because this return skips the release at the end of
                            // the method.
                            m_nodeAccessLock.ReleaseMutex();
                            return;
                        }

                        SsOneNodeAdaptPortNpiv       prTargetNpiv = null;
                        // Only the first entry with a matching WWPN is removed; if none matches,
                        // the list is left as is, but the count and host ids below are still
                        // recomputed.
                        for (int k = 0; k < prPortData.m_npiv.Count; k++)
                        {
                            SsOneNodeAdaptPortNpiv prNpiv = (SsOneNodeAdaptPortNpiv)
                                prPortData.m_npiv[k];
                            if (prNpiv.m_szWwpn == alSelStr)
                            {
                                prTargetNpiv = prNpiv;
                                break;
                            }
                        }
                        if (null != prTargetNpiv)
                        {
                            prPortData.m_npiv.Remove(prTargetNpiv);
                        }
                        // m_numNpiv mirrors the list length and is kept in step with m_npiv after
                        // the change.
                        prPortData.m_numNpiv = (uint) prPortData.m_npiv.Count;

                        // The first entry is read again after the removal, and host ids are made
                        // contiguous from it. Example: primary host id 20 and entries 21, 22, 23;
                        // removing 22 leaves two secondaries that become 21 and 22.
                        prNpivFirst = (SsOneNodeAdaptPortNpiv) prPortData.m_npiv[0];
                        for (int k = 1; k < prPortData.m_npiv.Count; k++)
                        {
                            SsOneNodeAdaptPortNpiv   prNpiv = (SsOneNodeAdaptPortNpiv) 
                                prPortData.m_npiv[k];
                            prNpiv.m_hostId = prNpivFirst.m_hostId + (uint) k;
                        }

                        //Reload the attribute list
                        treeView_node_attrList.Nodes.Clear();
                        // The attribute tree is rebuilt from the edited port so the removed entry
                        // disappears from the view.
                        nodeLoad_showPortAttr(prevSelectedNodeListNode);
                    }
                }
            }
            m_nodeAccessLock.ReleaseMutex();
            // The context menu is hidden whether or not a removal happened.
            contextMenuStrip_node_alItems.Visible = false;
        }

        /// <summary>
        /// Removes one initiator port, matched by WWPN, from the client selected in the node list,
        /// and keeps the client's initiator count equal to the list length.
        /// </summary>
        private void toolStripMenuItem_nodeOffline_removeClientInit_Click(object sender, System.EventArgs e)
        {
            if (!nodeConfig_sanityCheckForOfflineOp("remove client initiator port", sender, e))
            {
                return;
            }
            m_nodeAccessLock.WaitOne();
            m_nodeUndoDataCopy = (SsAllSanNodes) m_nodeData.Clone();

            if ((null != prevSelectedNodeListNode) &&
                (null != prevSelectedAttrListNode))
            {
                // Acts only when a single client is selected in the node list and a single
                // initiator entry is selected in the attribute list.
                if ((prevSelectedNodeListNode.m_treeNodeType == 
                     SANNODE_TREENODE_TYPE_NL_NODE_CLIENT_ONE) &&
                    (prevSelectedAttrListNode.m_treeNodeType ==
                     SANNODE_TREENODE_TYPE_AL_CLIENT_INIT_ONE))
                {
                    int     sanNodeIdx          = prevSelectedNodeListNode.m_sanNodeIdx;
                    int     sanNodeEntityType   = prevSelectedNodeListNode.m_sanNodeEntityType;
                    // The client id is parsed from the node's item value text and, together with
                    // the SAN node index and entity type, locates the client record in m_nodeData.
                    int     clientId            = Convert.ToInt32(prevSelectedNodeListNode.m_itemValue);

                    SsOneNodeClient      prOneClient = nodeCommon_getClientData(
                                                sanNodeIdx, clientId, sanNodeEntityType, m_nodeData);
                    if ((null != prOneClient) &&
                        (prOneClient.m_init.Count > 0))
                    {
                        string  alSelStr     = prevSelectedAttrListNode.m_itemValue;
                        SsOneNodeClientPort          prTarget = null;
                        // The linear search stops at the first matching WWPN, so if WWPNs are
                        // duplicated, one click removes only the earliest one.
                        for (int k = 0; k < prOneClient.m_init.Count; k++)
                        {
                            SsOneNodeClientPort      prWorker = 
                                    (SsOneNodeClientPort) prOneClient.m_init[k];
                            if (prWorker.m_szWwpn == alSelStr)
                            {
                                prTarget = prWorker;
                                break;
                            }
                        }
                        if (null != prTarget)
                        {
                            prOneClient.m_init.Remove(prTarget);
                        }
                        // m_initCnt is recomputed from the list even when nothing matched.
                        prOneClient.m_initCnt = (uint) prOneClient.m_init.Count;

                        //Reload the attribute list
                        treeView_node_attrList.Nodes.Clear();
                        // The client attribute view is rebuilt from m_nodeData so that it shows
                        // the shortened initiator list.
                        nodeLoad_showDevClientAttr(prevSelectedNodeListNode);
                    }
                }
            }
            m_nodeAccessLock.ReleaseMutex();
            contextMenuStrip_node_alItems.Visible = false;
        }

        /// <summary>
        /// Follows the same flow as initiator removal, applied to the client's target port list
        /// m_tgt and its count m_tgtCnt.
        /// </summary>
        private void toolStripMenuItem_nodeOffline_removeClientTgt_Click(object sender, System.EventArgs e)
        {
            if (!nodeConfig_sanityCheckForOfflineOp("remove client target port", sender, e))
            {
                return;
            }
            m_nodeAccessLock.WaitOne();
            m_nodeUndoDataCopy = (SsAllSanNodes) m_nodeData.Clone();

            if ((null != prevSelectedNodeListNode) &&
                (null != prevSelectedAttrListNode))
            {
                // Requires a single client in the node list and a single target entry in the
                // attribute list.
                if ((prevSelectedNodeListNode.m_treeNodeType == 
                     SANNODE_TREENODE_TYPE_NL_NODE_CLIENT_ONE) &&
                    (prevSelectedAttrListNode.m_treeNodeType ==
                     SANNODE_TREENODE_TYPE_AL_CLIENT_TGT_ONE))
                {
                    int     sanNodeIdx          = prevSelectedNodeListNode.m_sanNodeIdx;
                    int     sanNodeEntityType   = prevSelectedNodeListNode.m_sanNodeEntityType;
                    int     clientId            = Convert.ToInt32(prevSelectedNodeListNode.m_itemValue);

                    SsOneNodeClient      prOneClient = nodeCommon_getClientData(
                                                sanNodeIdx, clientId, sanNodeEntityType, m_nodeData);
                    if ((null != prOneClient) &&
                        (prOneClient.m_tgt.Count > 0))
                    {
                        string  alSelStr     = prevSelectedAttrListNode.m_itemValue;
                        SsOneNodeClientPort          prTarget = null;
                        for (int k = 0; k < prOneClient.m_tgt.Count; k++)
                        {
                            SsOneNodeClientPort      prWorker = 
                                    (SsOneNodeClientPort) prOneClient.m_tgt[k];
                            // WWPN strings are compared with ==, which in C# is an ordinal,
                            // case-sensitive comparison.
                            if (prWorker.m_szWwpn == alSelStr)
                            {
                                prTarget = prWorker;
                                break;
                            }
                        }
                        if (null != prTarget)
                        {
                            prOneClient.m_tgt.Remove(prTarget);
                        }
                        // The target count is kept equal to the list length after the removal.
                        prOneClient.m_tgtCnt = (uint) prOneClient.m_tgt.Count;

                        //Reload the attribute list
                        treeView_node_attrList.Nodes.Clear();
                        nodeLoad_showDevClientAttr(prevSelectedNodeListNode);
                    }
                }
            }
            m_nodeAccessLock.ReleaseMutex();
            contextMenuStrip_node_alItems.Visible = false;
        }

        /// <summary>
        /// Removes a LUN assignment from the selected client, renumbers the client's remaining
        /// LUNs, and then copies the new numbers into that client's attachments on the node's SCSI
        /// devices.
        /// </summary>
        private void toolStripMenuItem_nodeOffline_removeClientLun_Click(object sender, System.EventArgs e)
        {
            if (!nodeConfig_sanityCheckForOfflineOp("remove client lun assignment", sender, e))
            {
                return;
            }
            m_nodeAccessLock.WaitOne();
            m_nodeUndoDataCopy = (SsAllSanNodes) m_nodeData.Clone();

            if ((null != prevSelectedNodeListNode) &&
                (null != prevSelectedAttrListNode))
            {
                if ((prevSelectedNodeListNode.m_treeNodeType == 
                     SANNODE_TREENODE_TYPE_NL_NODE_CLIENT_ONE) &&
                    (prevSelectedAttrListNode.m_treeNodeType ==
                     SANNODE_TREENODE_TYPE_AL_CLIENT_LUN_ONE))
                {
                    int     sanNodeIdx          = prevSelectedNodeListNode.m_sanNodeIdx;
                    int     sanNodeEntityType   = prevSelectedNodeListNode.m_sanNodeEntityType;
                    int     clientId            = Convert.ToInt32(prevSelectedNodeListNode.m_itemValue);

                    SsOneNodeClient      prOneClient = nodeCommon_getClientData(
                                                sanNodeIdx, clientId, sanNodeEntityType, m_nodeData);
                    if ((null != prOneClient) &&
                        (prOneClient.m_lun.Count > 0))
                    {
                        // The selected LUN entry is identified by device id, parsed from the
                        // attribute node's item value, not by its position or LUN number.
                        int     alSelUint32  = Convert.ToInt32(prevSelectedAttrListNode.m_itemValue);
                        SsOneNodeClientLun           prTarget = null;
                        for (int k = 0; k < prOneClient.m_lun.Count; k++)
                        {
                            SsOneNodeClientLun       prWorker = 
                                    (SsOneNodeClientLun) prOneClient.m_lun[k];
                            if (prWorker.m_deviceId == alSelUint32)
                            {
                                prTarget = prWorker;
                                break;
                            }
                        }
                        if (null != prTarget)
                        {
                            prOneClient.m_lun.Remove(prTarget);
                        }
                        // The count is refreshed before renumbering; the renumbering loops then
                        // see only the remaining entries.
                        prOneClient.m_lunCnt = (uint) prOneClient.m_lun.Count;

                        //Re-adjust prOneClient.m_lun.m_clientLun
                        {
                            //Re-adjust the lun bitmap
                            for (int k = 0; k < prOneClient.m_lun.Count; k++)
                            {
                                // Client LUN numbers are reassigned by list position so that they
                                // run from 0 with no gaps. Example: devices 10, 11, 12 held LUNs
                                // 0, 1, 2; removing device 11 leaves device 10 at LUN 0 and device
                                // 12 at LUN 1.
                                SsOneNodeClientLun       prWorker = 
                                    (SsOneNodeClientLun) prOneClient.m_lun[k];
                                prWorker.m_clientLun = (uint)k;
                            }

                            //Re-adjust the scsi_dev setting
                            SsOneNode     prOneNode = nodeCommon_getNodeEntity(
                                                sanNodeIdx, sanNodeEntityType, m_nodeData);

                            // Every SCSI device of the node is scanned. For the attachment whose
                            // host id equals this client's, the attachment LUN is set to the
                            // renumbered client LUN with the same device id. In the example above,
                            // the attachment on device 12 gets LUN 1.
                            for (int j = 0; j < prOneNode.m_scsiDevs.Count; j++)
                            {
                                SsOneNodeScsiDev prOneScsi = (SsOneNodeScsiDev)
                                                            prOneNode.m_scsiDevs[j];
                                for (int s = 0; s < prOneScsi.m_clientAtt.Count; s++)
                                {
                                    SsOneNodeScsiDevClientAtt    prClientAtt =
                                        (SsOneNodeScsiDevClientAtt) prOneScsi.m_clientAtt[s];
                                    // Because of the break below, only the first attachment with
                                    // this client's host id is updated on each SCSI device. A
                                    // device with no matching client LUN, such as the removed
                                    // device 11 in the example, keeps its old attachment LUN.
                                    if (prClientAtt.m_hostId == prOneClient.m_hostId)
                                    {
                                        for (int k = 0; k < prOneClient.m_lun.Count; k++)
                                        {
                                            SsOneNodeClientLun       prWorker = 
                                                (SsOneNodeClientLun) prOneClient.m_lun[k];
                                            if (prWorker.m_deviceId == prOneScsi.m_osDevId)
                                            {
                                                prClientAtt.m_lun = prWorker.m_clientLun;
                                                break;
                                            }
                                        }
                                        break;
                                    }
                                }
                            }
                        }

                        //Reload the attribute list
                        treeView_node_attrList.Nodes.Clear();
                        // The attribute list is rebuilt from the updated client so it shows the
                        // new LUN numbering.
                        nodeLoad_showDevClientAttr(prevSelectedNodeListNode);
                    }
                }
            }
            m_nodeAccessLock.ReleaseMutex();
            contextMenuStrip_node_alItems.Visible = false;
        }

        /// <summary>
        /// Sets one of the four backend response range bounds (sequential or random, low or high)
        /// from the toolbar text box. Negative values are rejected, and so are bounds that would
        /// pass their partner bound.
        /// </summary>
        private void toolStripMenuItem_nodeOffline_setBackendResp_Click(object sender, System.EventArgs e)
        {
            if (!nodeConfig_sanityCheckForOfflineOp("set backend resp range value", sender, e))
            {
                return;
            }
            System.Reflection.MethodBase prMethod = System.Reflection.MethodInfo.GetCurrentMethod();
            string  logMsgPrefix = "(SsConsoleEngCtrlPanel." + prMethod.Name + ") >> ";
            bool    isHoldLock   = false;

            try
            {
                // Parse errors from Convert.ToInt32, such as non-numeric text or a value outside
                // the int range, are caught below and shown before any lock is taken.
                int     valInt32 = Convert.ToInt32(toolStripTextBox_nodeOffline_backendResp.Text);
                if (valInt32 < 0)
                {
                    // Rejecting negatives here means the later casts to uint keep the value that
                    // was entered.
                    throw new System.Exception("Range value must be positive value.");
                }
                //Lock
                m_nodeAccessLock.WaitOne();
                // isHoldLock tells the catch block whether the mutex is owned. Releasing a Mutex
                // the thread does not own throws, so the flag must follow every acquire and
                // release.
                isHoldLock = true;
                m_nodeUndoDataCopy = (SsAllSanNodes) m_nodeData.Clone();

                if ((null != prevSelectedNodeListNode) &&
                    (null != prevSelectedAttrListNode))
                {
                    if ((prevSelectedNodeListNode.m_treeNodeType == 
                        SANNODE_TREENODE_TYPE_NL_NODE_BACKEND_ONE) &&
                        ((prevSelectedAttrListNode.m_treeNodeType ==
                        SANNODE_TREENODE_TYPE_AL_BACKEND_SEQHI) ||
                        (prevSelectedAttrListNode.m_treeNodeType ==
                        SANNODE_TREENODE_TYPE_AL_BACKEND_SEQLO) ||
                        (prevSelectedAttrListNode.m_treeNodeType ==
                        SANNODE_TREENODE_TYPE_AL_BACKEND_RNDHI) ||
                        (prevSelectedAttrListNode.m_treeNodeType ==
                        SANNODE_TREENODE_TYPE_AL_BACKEND_RNDLO)))
                    {
                        // The backend record to edit is found from the attribute list node, not
                        // from the node list selection.
                        SsOneNodeBackend  prData = _getEntityBackendByAttrListNode(
                            prevSelectedAttrListNode, m_nodeData);
                        if (null != prData)
                        {
                            switch (prevSelectedAttrListNode.m_treeNodeType)
                            {
                            case SANNODE_TREENODE_TYPE_AL_BACKEND_SEQHI:
                                {
                                    // Each bound is checked against its partner, so lo <= hi still
                                    // holds after an edit. Example: with m_seqRangeLo at 100,
                                    // entering 50 for the high bound throws and leaves
                                    // m_seqRangeHi unchanged, while entering 150 is stored.
                                    if (valInt32 < prData.m_seqRangeLo)
                                    {
                                        throw new System.Exception(
                                            "seqRangeEnd must >= seqRangeStart");
                                    }
                                    prData.m_seqRangeHi = (uint) valInt32;
                                }
                                break;
                            case SANNODE_TREENODE_TYPE_AL_BACKEND_SEQLO:
                                {
                                    if (valInt32 > prData.m_seqRangeHi)
                                    {
                                        throw new System.Exception(
                                            "seqRangeStart must <= seqRangeEnd");
                                    }
                                    prData.m_seqRangeLo = (uint) valInt32;
                                }
                                break;
                            case SANNODE_TREENODE_TYPE_AL_BACKEND_RNDHI:
                                {
                                    if (valInt32 < prData.m_rndRangeLo)
                                    {
                                        throw new System.Exception(
                                            "rndRangeEnd must >= rndRangeStart");
                                    }
                                    prData.m_rndRangeHi = (uint) valInt32;
                                }
                                break;
                            case SANNODE_TREENODE_TYPE_AL_BACKEND_RNDLO:
                                {
                                    if (valInt32 > prData.m_rndRangeHi)
                                    {
                                        throw new System.Exception(
                                            "rndRangeStart must <= rndRangeEnd");
                                    }
                                    prData.m_rndRangeLo = (uint) valInt32;
                                }
                                break;
                            // The outer condition admits only the four range types, so this branch
                            // is not reached.
                            default:
                                break;
                            }
                            //Reload the attribute list
                            treeView_node_attrList.Nodes.Clear();
                            nodeLoad_showDevBackendAttr(prevSelectedNodeListNode);
                       }
                    }
                }
                // On the normal path the mutex is released and the flag cleared, so the catch
                // block cannot release it a second time.
                m_nodeAccessLock.ReleaseMutex();
                isHoldLock = false;
            }
            catch (System.Exception ex)
            {
                // Exceptions thrown while the lock is held, including the range checks, release it
                // here before the message is shown.
                if (isHoldLock)
                {
                    m_nodeAccessLock.ReleaseMutex();
                }
                MessageBox.Show(ex.Message);
            }
            contextMenuStrip_node_alItems.Visible = false;
        }

        /// <summary>
        /// Sets the sequential or random response distribution of the selected backend from the
        /// combo box, where Stable maps to 1 and Shaky to 2.
        /// </summary>
        private void toolStripComboBox_nodeOffline_backendDist_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            if (!nodeConfig_sanityCheckForOfflineOp("set backend resp dist value", sender, e))
            {
                return;
            }
            string  valStr = toolStripComboBox_nodeOffline_backendDist.Text;
            // The text is checked before locking, so typed text other than the two list entries is
            // rejected without touching the data.
            if ((valStr != "Stable") &&
                (valStr != "Shaky"))
            {
                MessageBox.Show("Please select a distribution type from the list");
                return;
            }
            uint    valUint32 = valStr == "Stable" ? 
                (uint) 1 : 
                (uint) 2;

            m_nodeAccessLock.WaitOne();
            m_nodeUndoDataCopy = (SsAllSanNodes) m_nodeData.Clone();

            if ((null != prevSelectedNodeListNode) &&
                (null != prevSelectedAttrListNode))
            {
                if ((prevSelectedNodeListNode.m_treeNodeType == 
                    SANNODE_TREENODE_TYPE_NL_NODE_BACKEND_ONE) &&
                    ((prevSelectedAttrListNode.m_treeNodeType ==
                    SANNODE_TREENODE_TYPE_AL_BACKEND_SEQ_DIST) ||
                    (prevSelectedAttrListNode.m_treeNodeType ==
                    SANNODE_TREENODE_TYPE_AL_BACKEND_RND_DIST)))
                {
                    SsOneNodeBackend  prData = _getEntityBackendByAttrListNode(
                        prevSelectedAttrListNode, m_nodeData);
                    if (null != prData)
                    {
                        // The attribute entry's type decides whether the sequential or the random
                        // distribution receives the value.
                        switch (prevSelectedAttrListNode.m_treeNodeType)
                        {
                        case SANNODE_TREENODE_TYPE_AL_BACKEND_SEQ_DIST:
                            {
                                prData.m_seqDist = valUint32;
                            }
                            break;
                        case SANNODE_TREENODE_TYPE_AL_BACKEND_RND_DIST:
                            {
                                prData.m_rndDist = valUint32;
                            }
                            break;
                        default:
                            break;
                        }
                        //Reload the attribute list
                        treeView_node_attrList.Nodes.Clear();
                        // The backend attribute view is rebuilt so that it shows the new
                        // distribution.
                        nodeLoad_showDevBackendAttr(prevSelectedNodeListNode);
                    }
                }
            }
            m_nodeAccessLock.ReleaseMutex();
            contextMenuStrip_node_alItems.Visible = false;
        }

        /// <summary>
        /// Validates the requested node type and adapter sizes, then appends a new host or device
        /// node with default settings and the requested number of default ports on each adapter.
        /// </summary>
        private void button_node_addNode_Click(object sender, EventArgs e)
        {
            if (!nodeConfig_sanityCheckForOfflineOp("add san node entity", sender, e))
            {
                return;
            }
            System.Reflection.MethodBase prMethod = System.Reflection.MethodInfo.GetCurrentMethod();
            string  logMsgPrefix = "(" + prMethod.Name + ") >> ";
            bool    isHoldLock   = false;

            try
            {
                // The lock is taken before validation, so every throw below passes through the
                // catch with isHoldLock set and is released there.
                m_nodeAccessLock.WaitOne();
                isHoldLock = true;

                // Empty fields are rejected first; non-numeric counts make Convert.ToInt32 throw,
                // and the same catch reports that.
                if ((textBox_node_adaptCnt.Text == "") ||
                    (textBox_node_adaptPortCnt.Text == "") ||
                    (comboBox_node_addNode.Text == ""))
                {
                    throw new System.Exception("Please input Adapter Count, Adapter Port Count, and choose Node Type.");
                }
                string  nodeType     = comboBox_node_addNode.Text;
                int     adaptCnt     = Convert.ToInt32(textBox_node_adaptCnt.Text);
                int     adaptPortCnt = Convert.ToInt32(textBox_node_adaptPortCnt.Text);
                if ((nodeType != "Host") &&
                    (nodeType != "Device"))
                {
                    throw new System.Exception("Invalid SAN Node type. Please choose either Host or Device");
                }
                // Host maps to type code 1 and Device to 2, the same values the counting loop
                // tests on m_nodeType.
                int     existNodeTypeVal = (nodeType == "Host") ? 1 : 2;

                int     hostCnt     = 0;
                int     deviceCnt   = 0;
                // Existing nodes are counted per type. The counts serve both for the limit check
                // and as the index of the new node.
                for (int i = 0; i < m_nodeData.m_nodes.Count; i++)
                {
                    SsOneNode prNode = (SsOneNode)m_nodeData.m_nodes[i];
                    if (prNode.m_nodeType == 1)
                    {
                        hostCnt++;
                    }
                    else if (prNode.m_nodeType == 2)
                    {
                        deviceCnt++;
                    }
                }

#region    // Sanity Check
                //Only 64 hosts and 4 devices allowed
                if (existNodeTypeVal == 1)
                {
                    // Hosts accept 1 to 4 adapters with 1 to 4 ports each; devices accept 1 to 16
                    // adapters with 1 to 8 ports each.
                    if ((adaptCnt <= 0) || (adaptCnt > 4) ||
                        (adaptPortCnt <= 0) || (adaptPortCnt > 4))
                    {
                        throw new System.Exception(
                        "Invalid Adapter Count(" + adaptCnt + ") or Adapter Port Count(" +
                        adaptPortCnt + ") for Host. Adapter Count range[1," +
                        4 + "], Adapter Port Count range[1," +
                        4 + "]");
                    }
                    if (hostCnt >= 64)
                    {
                        throw new System.Exception(
                            "Host count (" + 
                            64 + ") limit reached");
                    }
                }
                else
                {
                    if ((adaptCnt <= 0) || (adaptCnt > 16) ||
                        (adaptPortCnt <= 0) || (adaptPortCnt > 8))
                    {
                        throw new System.Exception(
                            "Invalid Adapter Count(" + adaptCnt + ") or Adapter Port Count(" +
                            adaptPortCnt + ") for Device. Adapter Count range[1," +
                            16 + "], Adapter Port Count range[1," +
                            8 + "]");
                    }
                    if (deviceCnt >= 4)
                    {
                        throw new System.Exception(
                            "Device count (" + 
                            4 + ") limit reached");
                    }
                }
#endregion  // Sanity Check

                //Add a new san node entity
                m_nodeUndoDataCopy = (SsAllSanNodes) m_nodeData.Clone();
                // The undo snapshot above is taken only after validation has passed, so a rejected
                // request leaves the earlier undo data in place.
                SsOneNode prOneNode = new SsOneNode();
                prOneNode.m_nodeType        = (uint) existNodeTypeVal;
                // The new node's index is the count of existing nodes of its type. Example: with
                // three hosts present, the new host gets index 3 and alias HOST[3].
                prOneNode.m_nodeIdx         = (uint)((existNodeTypeVal == 1)? hostCnt: deviceCnt);
                prOneNode.m_szAlias         = ((existNodeTypeVal == 1)? "HOST[": "DEVICE[") + prOneNode.m_nodeIdx.ToString() + "]";
                // The stored alias length is capped at 64, and only that many bytes are copied
                // into m_alias.
                prOneNode.m_aliasLen        = (uint)((prOneNode.m_szAlias.Length > 64)? 64: prOneNode.m_szAlias.Length);
                byte[]  val2GByteArr        = SsConst.ssStringToByteArray(prOneNode.m_szAlias);
                Array.Copy(val2GByteArr, prOneNode.m_alias, prOneNode.m_aliasLen);
                prOneNode.m_clientCnt       = 0;
                prOneNode.m_clients.Clear();
                prOneNode.m_szCpuModel      = "XEON_E5462";
                prOneNode.m_nodeCpuModelLen = (uint) prOneNode.m_szCpuModel.Length;
                val2GByteArr                = SsConst.ssStringToByteArray(prOneNode.m_szCpuModel);
                Array.Copy(val2GByteArr, prOneNode.m_cpuModel, prOneNode.m_nodeCpuModelLen);
                prOneNode.m_nodeCpuCnt      = 2;
                prOneNode.m_nodeCpuId       = 0;
                prOneNode.m_ioGenCnt        = 0;
                prOneNode.m_ioGens.Clear();
                prOneNode.m_isPowerOn       = 0;
                prOneNode.m_scsiDevCnt      = 0;
                prOneNode.m_scsiDevs.Clear();
                prOneNode.m_scsiQueDepth    = 32;
                prOneNode.m_scsiTov         = 10;
                prOneNode.m_vendorId        = 0x5185A0;
                prOneNode.m_adaptPortCnt    = (uint)adaptPortCnt;
                prOneNode.m_adapters.Clear();
                for (int j = 0; j < adaptCnt; j++)
                {
                    SsOneNodeAdapt prNewAdapt = new SsOneNodeAdapt();
                    // Only device adapters get their own CPU count, id and model here; host
                    // adapters keep whatever a new SsOneNodeAdapt holds.
                    if (existNodeTypeVal == 2)
                    {
                        prNewAdapt.m_adaptCpuCnt            = 2;
                        prNewAdapt.m_adaptCpuId             = 0;
                        prNewAdapt.m_szAdaptCpuModel        = "XEON_E5405";
                        prNewAdapt.m_adaptCpuModelLen       = (uint) prNewAdapt.m_szAdaptCpuModel.Length;
                        val2GByteArr                        = SsConst.ssStringToByteArray(prNewAdapt.m_szAdaptCpuModel);
                        Array.Copy(val2GByteArr, prNewAdapt.m_adaptCpuModel, prNewAdapt.m_adaptCpuModelLen);
                    }
                    prNewAdapt.m_adaptIdx   = (uint)j;
                    prNewAdapt.m_isFcoe     = 0;
                    prNewAdapt.m_numPorts   = 0;
                    prNewAdapt.m_ports.Clear();
                    for (int k = 0; k < adaptPortCnt; k++)
                    {
                        // Called once for each requested port index k, after the adapter's port
                        // list has been cleared and m_numPorts set to zero.
                        nodeConfig_addDefaultAdaptPort(prOneNode, prNewAdapt, k);
                    }
                    prOneNode.m_adapters.Add(prNewAdapt);
                }
                prOneNode.m_adaptCnt = (uint) prOneNode.m_adapters.Count;
                // Runs once, after all adapters and their ports have been built for the new node.
                nodeConfig_reArrangeAllPortHostNo(prOneNode);

                m_nodeData.m_nodes.Add(prOneNode);
                // The stored node count is kept equal to the list length after the append.
                m_nodeData.m_numNodes = (uint) m_nodeData.m_nodes.Count;

                //Reload tree node
                nodeCommon_reloadCurrentData();
                // ENG_SAVE_OUTSTD_NODE is OR-ed in, so any other flags already set in
                // m_outstdSaveFlags remain.
                m_outstdSaveFlags |= ENG_SAVE_OUTSTD_NODE;

                m_nodeAccessLock.ReleaseMutex();
                isHoldLock = false;
           }
            catch (System.Exception ex)
            {
                if (isHoldLock)
                {
                    m_nodeAccessLock.ReleaseMutex();
                }
                MessageBox.Show("ERROR: Unable to add new san node (" + ex.Message + ")");
            }
        }

        /// <summary>
        /// Deletes the node chosen in the node list. It rebuilds the node collection from clones,
        /// leaves out the chosen node, and shifts down the indexes of later nodes of the same type.
        /// </summary>
        private void button_node_delNode_Click(object sender, EventArgs e)
        {
            if (!nodeConfig_sanityCheckForOfflineOp("delete san node entity", sender, e))
            {
                return;
            }
            System.Reflection.MethodBase prMethod = System.Reflection.MethodInfo.GetCurrentMethod();
            string  logMsgPrefix = "(" + prMethod.Name + ") >> ";
            bool    isHoldLock   = false;

            try
            {
                m_nodeAccessLock.WaitOne();
                isHoldLock = true;

                // This handler reads the tree view's current selection directly.
                if (null == treeView_node_nodeList.SelectedNode)
                {
                    throw new System.Exception("Please select a san node from Node List");
                }
                // This local hides the form field of the same name within this method, so the rest
                // of the handler works on the current selection.
                SsSanNodeTreeNode prevSelectedNodeListNode = (SsSanNodeTreeNode) 
                    treeView_node_nodeList.SelectedNode;
                // Only node list entries of tree node type 3000 are accepted; any other type
                // raises an error that the catch shows.
                if (prevSelectedNodeListNode.m_treeNodeType != 3000)
                {
                    throw new System.Exception(
                        "Please selecte a host or device from Node List");
                }
                // m_sanNodeEntityType is compared with m_nodeType below, so it must use the same
                // type codes as the node records.
                int     existNodeTypeVal = prevSelectedNodeListNode.m_sanNodeEntityType;

                //Save undo data
                m_nodeUndoDataCopy = (SsAllSanNodes) m_nodeData.Clone();

                //Remove a entity
                int     nodeDevIdx = prevSelectedNodeListNode.m_itemIdx;
                // A new collection is filled with clones and then swapped in as a whole, instead
                // of removing from the current list in place.
                SsAllSanNodes allNodesData = new SsAllSanNodes();
                allNodesData.m_nodes.Clear();
                allNodesData.m_numNodes = 0;
                int     deviceEntityIdx = -1;
                for (int i = 0; i < m_nodeData.m_nodes.Count; i++)
                {
                    SsOneNode prNode    = (SsOneNode) m_nodeData.m_nodes[i];
                    SsOneNode prNewOne  = null;
                    // Nodes of the other type are copied unchanged and do not advance the ordinal.
                    if (prNode.m_nodeType != existNodeTypeVal)
                    {
                        prNewOne = (SsOneNode) prNode.Clone();
                        allNodesData.m_nodes.Add(prNewOne);
                        continue;
                    }
                    //Ensure that it's the right entity has been selected
                    deviceEntityIdx += 1;
                    if (deviceEntityIdx == nodeDevIdx)
                    {
                        //skip intended node entity
                        continue;
                    }
                    prNewOne = (SsOneNode) prNode.Clone();
                    // Later nodes of the same type move down one index. Example: devices at
                    // ordinals 0, 1, 2 with item index 1 selected; device 0 keeps index 0, device
                    // 1 is dropped and device 2 is stored with index 1.
                    if (deviceEntityIdx > nodeDevIdx)
                    {
                        prNewOne.m_nodeIdx  = (uint)(deviceEntityIdx - 1);
                    }
                    allNodesData.m_nodes.Add(prNewOne);
                }
                allNodesData.m_numNodes = (uint) allNodesData.m_nodes.Count;;

                // m_nodeData now refers to the rebuilt collection, whose m_numNodes was set just
                // above to match its length.
                m_nodeData = allNodesData;

                // The trees are reloaded from the new data while the lock is still held.
                nodeCommon_reloadCurrentData();
                m_outstdSaveFlags |= ENG_SAVE_OUTSTD_NODE;

                m_nodeAccessLock.ReleaseMutex();
                isHoldLock = false;
            }
            catch (System.Exception ex)
            {
                if (isHoldLock)
                {
                    m_nodeAccessLock.ReleaseMutex();
                }
                MessageBox.Show("ERROR: Unable to delete san node (" + ex.Message + ")");
            }
        }
    }
}
