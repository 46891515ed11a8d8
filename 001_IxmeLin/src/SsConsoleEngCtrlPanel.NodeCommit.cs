/*
 * Handles the SAN node side of the engine control panel form. It detects whether the working node
 * configuration differs from its snapshot m_nodeDataCopy, turns the node config mode on and off,
 * and sends single-item "fast commit" commands to the engine. nodeConfig_checkPendingAndSetEvents
 * compares the node tree field by field and sets or clears the ENG_SAVE_OUTSTD_NODE bit in
 * m_outstdSaveFlags. Each fast commit has three stages: a UI handler validates state and holds
 * m_nodeAccessLock, an issue method builds an SsPacket and starts it on the server session, and a
 * completion handler updates m_nodeData, re-clones the snapshot and queues a list refresh.
 * m_fastCommitOn and m_currFastCommitCmnd mark a fast commit as in flight, and the completion or a
 * failed issue clears them.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;
using SimSANs_v4_Common;

namespace IxmeLin
{
    public partial class SsConsoleEngCtrlPanel : Form
    {
        #region ControlNodePanel_Methods
        //
        // control node panel methods
        //
        bool nodeConfig_checkPendingAndSetEvents(SsAllSanNodes nodeData)
        {
            // Returns true when nodeData differs from m_nodeDataCopy in any compared field, and
            // sets the outstanding-save bit to match. The first mismatch throws a sentinel
            // exception that the catch below turns into "pending", so the walk stops at the first
            // difference. Only the listed fields are compared, so a change in any other field of
            // these records is not reported as pending.
            MethodBase mb = MethodInfo.GetCurrentMethod();

            // Prefix added only to errors that are not the mismatch sentinel, so a caller can tell
            // which method raised them.
            string localMsg = "(SsConsoleEngCtrlPanel." + mb.Name + ") >> ";

            bool bPending = false;
            int i, ret = 0;

            // Sentinel message. The catch block matches on this exact text to tell a detected
            // change from a real failure.
            string action = "Info: action needed";

            try
            {
                //
                // if the two list doesn't match, we detected there's change
                //

                if (nodeData.m_nodes.Count != m_nodeDataCopy.m_nodes.Count)
                {
                    // A different node count counts as a change. It also keeps the index loop
                    // below from reading past the end of m_nodeDataCopy.m_nodes.
                    throw new Exception(action);
                }

                // Nodes are compared by position, not by identity. The same nodes in a different
                // order are reported as a change.
                for (i = 0; i < nodeData.m_nodes.Count; i++)
                {
                    SsOneNode aNode = (SsOneNode)nodeData.m_nodes[i];
                    SsOneNode aNode_ = (SsOneNode)m_nodeDataCopy.m_nodes[i];

                    // Each list count is checked before its loop further down. Once the counts are
                    // equal, the shared index j, k or m is valid in both the live and the snapshot
                    // lists.
                    if (aNode.m_adapters.Count != aNode_.m_adapters.Count)
                    {
                        throw new Exception(action);
                    }

                    if (aNode.m_szAlias != aNode_.m_szAlias)
                    {
                        throw new Exception(action);
                    }

                    if (aNode.m_clients.Count != aNode_.m_clients.Count)
                    {
                        throw new Exception(action);
                    }

                    if (aNode.m_szCpuModel != aNode_.m_szCpuModel)
                    {
                        throw new Exception(action);
                    }

                    if (aNode.m_ioGens.Count != aNode_.m_ioGens.Count)
                    {
                        throw new Exception(action);
                    }

                    if (aNode.m_nodeCpuCnt != aNode_.m_nodeCpuCnt)
                    {
                        throw new Exception(action);
                    }

                    if (aNode.m_nodeType != aNode_.m_nodeType)
                    {
                        throw new Exception(action);
                    }

                    if (aNode.m_scsiDevs.Count != aNode_.m_scsiDevs.Count)
                    {
                        throw new Exception(action);
                    }

                    if (aNode.m_scsiQueDepth != aNode_.m_scsiQueDepth)
                    {
                        throw new Exception(action);
                    }

                    if (aNode.m_scsiTov != aNode_.m_scsiTov)
                    {
                        throw new Exception(action);
                    }

                    if (aNode.m_vendorId != aNode_.m_vendorId)
                    {
                        throw new Exception(action);
                    }

                    //
                    // node adapters
                    //

                    for (int j = 0; j < aNode.m_adapters.Count; j++)
                    {
                        // Compares each adapter with the snapshot adapter at the same index. The
                        // port lists are walked only after their counts are known to be equal.
                        SsOneNodeAdapt nodeAdapt = (SsOneNodeAdapt)aNode.m_adapters[j];
                        SsOneNodeAdapt nodeAdapt_ = (SsOneNodeAdapt)aNode_.m_adapters[j];

                        if (nodeAdapt.m_adaptCpuCnt != nodeAdapt_.m_adaptCpuCnt)
                        {
                            throw new Exception(action);
                        }

                        if (nodeAdapt.m_szAdaptCpuModel != nodeAdapt_.m_szAdaptCpuModel)
                        {
                            throw new Exception(action);
                        }

                        if (nodeAdapt.m_isFcoe != nodeAdapt_.m_isFcoe)
                        {
                            throw new Exception(action);
                        }

                        if (nodeAdapt.m_ports.Count != nodeAdapt_.m_ports.Count)
                        {
                            throw new Exception(action);
                        }

                        //
                        // node adapter port
                        //

                        for (int k = 0; k < nodeAdapt.m_ports.Count; k++)
                        {
                            // Port settings are compared one by one. The NPIV list is then walked
                            // by position, which is safe because its count was checked just above.
                            SsOneNodeAdaptPort port = (SsOneNodeAdaptPort)nodeAdapt.m_ports[k];
                            SsOneNodeAdaptPort port_ = (SsOneNodeAdaptPort)nodeAdapt_.m_ports[k];

                            if (port.m_dataRateConf != port_.m_dataRateConf)
                            {
                                throw new Exception(action);
                            }

                            if (port.m_exchAlloc != port_.m_exchAlloc)
                            {
                                throw new Exception(action);
                            }

                            if (port.m_npiv.Count != port_.m_npiv.Count)
                            {
                                throw new Exception(action);
                            }

                            if (port.m_portDisabled != port_.m_portDisabled)
                            {
                                throw new Exception(action);
                            }

                            if (port.m_recvBufCnt != port_.m_recvBufCnt)
                            {
                                throw new Exception(action);
                            }

                            if (port.m_sfpType != port_.m_sfpType)
                            {
                                throw new Exception(action);
                            }

                            if (port.m_topoConf != port_.m_topoConf)
                            {
                                throw new Exception(action);
                            }
                            
                            //
                            // npiv for node adapter port
                            //

                            for (int m = 0; m < port.m_npiv.Count; m++)
                            {
                                // Each NPIV entry must match on WWPN, symbolic name and host id.
                                // Entries with the same contents in a different order still count
                                // as a change.
                                SsOneNodeAdaptPortNpiv npiv = (SsOneNodeAdaptPortNpiv)port.m_npiv[m];
                                SsOneNodeAdaptPortNpiv npiv_ = (SsOneNodeAdaptPortNpiv)port_.m_npiv[m];

                                if (npiv.m_szWwpn != npiv_.m_szWwpn)
                                {
                                    throw new Exception(action);
                                }

                                if (npiv.m_szSymName != npiv_.m_szSymName)
                                {
                                    throw new Exception(action);
                                }

                                if (npiv.m_hostId != npiv_.m_hostId)
                                {
                                    throw new Exception(action);
                                }
                            }
                        }
                    }

                    //
                    // io generators
                    //

                    for (int j = 0; j < aNode.m_ioGens.Count; j++)
                    {
                        // m_isEnabled is among the compared IO generator fields. That is why the
                        // fast commit completion re-clones the snapshot after it changes this
                        // flag; otherwise the toggle would show up as a pending save.
                        SsOneNodeIoGen iogen = (SsOneNodeIoGen)aNode.m_ioGens[j];
                        SsOneNodeIoGen iogen_ = (SsOneNodeIoGen)aNode_.m_ioGens[j];

                        if (iogen.m_szDevWwn != iogen_.m_szDevWwn)
                        {
                            throw new Exception(action);
                        }

                        if (iogen.m_isEnabled != iogen_.m_isEnabled)
                        {
                            throw new Exception(action);
                        }

                        if (iogen.m_maxOutstdIos != iogen_.m_maxOutstdIos)
                        {
                            throw new Exception(action);
                        }

                        if (iogen.m_readRatio != iogen_.m_readRatio)
                        {
                            throw new Exception(action);
                        }

                        if (iogen.m_reqSize != iogen_.m_reqSize)
                        {
                            throw new Exception(action);
                        }

                        if (iogen.m_reqSizeUnit != iogen_.m_reqSizeUnit)
                        {
                            throw new Exception(action);
                        }

                        if (iogen.m_seqRatio != iogen_.m_seqRatio)
                        {
                            throw new Exception(action);
                        }
                    }

                    //
                    // scsidevice
                    //

                    for (int j = 0; j < aNode.m_scsiDevs.Count; j++)
                    {
                        // SCSI devices are compared on capacity, OS device id and WWID. Then their
                        // client attachment lists are compared by host id and LUN at each
                        // position.
                        SsOneNodeScsiDev scsiDev = (SsOneNodeScsiDev)aNode.m_scsiDevs[j];
                        SsOneNodeScsiDev scsiDev_ = (SsOneNodeScsiDev)aNode_.m_scsiDevs[j];

                        if (scsiDev.m_capacity != scsiDev_.m_capacity)
                        {
                            throw new Exception(action);
                        }

                        if (scsiDev.m_clientAtt.Count != scsiDev_.m_clientAtt.Count)
                        {
                            throw new Exception(action);
                        }

                        if (scsiDev.m_osDevId != scsiDev_.m_osDevId)
                        {
                            throw new Exception(action);
                        }

                        if (scsiDev.m_szDevWwid != scsiDev_.m_szDevWwid)
                        {
                            throw new Exception(action);
                        }

                        // scsi device client attachement list
                        for (int k = 0; k < scsiDev.m_clientAtt.Count; k++)
                        {
                            // Attachments are compared by position, so the numbering given by the
                            // LUN assignment completion (the list count at insert time) has to
                            // match in both copies.
                            SsOneNodeScsiDevClientAtt dvAtt = (SsOneNodeScsiDevClientAtt)scsiDev.m_clientAtt[k];
                            SsOneNodeScsiDevClientAtt dvAtt_ = (SsOneNodeScsiDevClientAtt)scsiDev_.m_clientAtt[k];

                            if (dvAtt.m_hostId != dvAtt_.m_hostId)
                            {
                                throw new Exception(action);
                            }

                            if (dvAtt.m_lun != dvAtt_.m_lun)
                            {
                                throw new Exception(action);
                            }
                        }
                    }

                    //
                    // clients
                    //

                    for (int j = 0; j < aNode.m_clients.Count; j++)
                    {
                        // Host id and the sizes of the initiator, target and LUN lists are checked
                        // first. Only then are the three lists walked entry by entry.
                        SsOneNodeClient client = (SsOneNodeClient)aNode.m_clients[j];
                        SsOneNodeClient client_ = (SsOneNodeClient)aNode_.m_clients[j];

                        if (client.m_hostId != client_.m_hostId)
                        {
                            throw new Exception(action);
                        }

                        if (client.m_init.Count != client_.m_init.Count)
                        {
                            throw new Exception(action);
                        }

                        if (client.m_lun.Count != client_.m_lun.Count)
                        {
                            throw new Exception(action);
                        }

                        if (client.m_tgt.Count != client_.m_tgt.Count)
                        {
                            throw new Exception(action);
                        }

                        // clients init port list
                        for (int k = 0; k < client.m_init.Count; k++)
                        {
                            // Initiator and target ports are compared only by WWPN.
                            SsOneNodeClientPort init = (SsOneNodeClientPort)client.m_init[k];
                            SsOneNodeClientPort init_ = (SsOneNodeClientPort)client_.m_init[k];

                            if (init.m_szWwpn != init_.m_szWwpn)
                            {
                                throw new Exception(action);
                            }
                        }

                        // clients target port list
                        for (int k = 0; k < client.m_tgt.Count; k++)
                        {
                            SsOneNodeClientPort tgt = (SsOneNodeClientPort)client.m_tgt[k];
                            SsOneNodeClientPort tgt_ = (SsOneNodeClientPort)client_.m_tgt[k];

                            if (tgt.m_szWwpn != tgt_.m_szWwpn)
                            {
                                throw new Exception(action);
                            }
                        }

                        // clients lun list
                        for (int k = 0; k < client.m_lun.Count; k++)
                        {
                            // Each client LUN entry must map the same client LUN number to the
                            // same device id as in the snapshot.
                            SsOneNodeClientLun lun = (SsOneNodeClientLun)client.m_lun[k];
                            SsOneNodeClientLun lun_ = (SsOneNodeClientLun)client_.m_lun[k];

                            if (lun.m_clientLun != lun_.m_clientLun)
                            {
                                throw new Exception(action);
                            }

                            if (lun.m_deviceId != lun_.m_deviceId)
                            {
                                throw new Exception(action);
                            }
                        }
                    }

                    //
                    // backend
                    //

                    if (aNode.m_backendIdx != aNode_.m_backendIdx)
                    {
                        throw new Exception(action);
                    }

                    // Like the other lists, the backend counts are compared before the loop.
                    if (aNode.m_backends.Count != aNode_.m_backends.Count)
                    {
                        throw new Exception(action);
                    }

                    // Backends are compared on the low, high and distribution values of both the
                    // sequential and random ranges.
                    for (int j = 0; j < aNode.m_backends.Count; j++)
                    {
                        SsOneNodeBackend be = (SsOneNodeBackend)aNode.m_backends[j];
                        SsOneNodeBackend be_ = (SsOneNodeBackend)aNode_.m_backends[j];

                        if (be.m_seqRangeHi != be_.m_seqRangeHi)
                        {
                            throw new Exception(action);
                        }

                        if (be.m_seqRangeLo != be_.m_seqRangeLo)
                        {
                            throw new Exception(action);
                        }

                        if (be.m_seqDist != be_.m_seqDist)
                        {
                            throw new Exception(action);
                        }

                        if (be.m_rndRangeHi != be_.m_rndRangeHi)
                        {
                            throw new Exception(action);
                        }

                        if (be.m_rndRangeLo != be_.m_rndRangeLo)
                        {
                            throw new Exception(action);
                        }

                        if (be.m_rndDist != be_.m_rndDist)
                        {
                            throw new Exception(action);
                        }
                    }
                }

                // no change
                if (ret == 0)
                {
                    // The walk finished without throwing, so every compared field matched and no
                    // node save is outstanding.
                    bPending = false;
                }
                else
                {
                    bPending = true;
                }
            }
            catch (Exception excp)
            {
                // Only the sentinel text means "changed". Any other exception, such as a failed
                // cast of a list element, is rethrown with localMsg in front, and the flags below
                // are then left untouched.
                if(excp.Message == action)
                {
                    bPending = true;
                }
                else
                {
                    //
                    // anything else need to notify
                    //
                    throw new Exception(localMsg + excp.Message);
                }
            }

            // Sets or clears only the ENG_SAVE_OUTSTD_NODE bit. The pending bits for other tabs in
            // m_outstdSaveFlags are kept as they are, and the result is also written to the log.
            if (bPending)
            {
                // needs to save
                m_outstdSaveFlags = m_outstdSaveFlags | SsConsoleEngCtrlPanel.ENG_SAVE_OUTSTD_NODE;

                m_writeLog("SAN Node configuration is changed. Saving is required.", 0);
            }
            else
            {
                // no change needed to save
                m_outstdSaveFlags = m_outstdSaveFlags & ~SsConsoleEngCtrlPanel.ENG_SAVE_OUTSTD_NODE;

                m_writeLog("SAN Node configuration is not changed", 0);
            }

            // Callers get the same answer that was just recorded in m_outstdSaveFlags.
            return bPending;
        }

        private void checkBox_node_forceSaving_CheckedChanged(object sender, EventArgs e)
        {
            // m_forceSaveNodeConf always mirrors the check box state.
            if (checkBox_node_forceSaving.Checked)
            {
                m_forceSaveNodeConf = true;
            }
            else
            {
                m_forceSaveNodeConf = false;
            }
        }

        private void button_node_commitChanges_Click(object sender, EventArgs e)
        {
            // Asks the shared save routine to save only the node part, selected by the
            // ENG_SAVE_OUTSTD_NODE bit.
            ssSaveEngineConfig(SsConsoleEngCtrlPanel.ENG_SAVE_OUTSTD_NODE);
        }

        private void button_node_cancelChanges_Click(object sender, EventArgs e)
        {
            //
            // rollback to original
            //

            nodeConfig_rollbackOrigNodeData();
        }

        private void button_node_confOn_Click(object sender, EventArgs e)
        {
            // Node config mode can be switched on only while this console holds the engine lock
            // and a node configuration has been loaded. Otherwise a message is shown and nothing
            // changes.
            if (m_isEngLockedByMe == false)
            {
                MessageBox.Show("Please lock engine before attempting to modify SAN node config. To lock engine, go to [Engine Control] tab and press [Lock Engine] button.");

                return;
            }

            if (m_nodeData == null)
            {
                MessageBox.Show("Please load SAN node config first.");

                return;
            }

            // check pending first
            button_ECP_checkPending_Click(sender, e);

            // check if there's outstanding save operation in other tab
            if ((m_outstdSaveFlags & 1) > 0)
            {
                // After the pending check, bit 1 of m_outstdSaveFlags is reported as unsaved VSAN
                // changes and bit 8 as unsaved SAN switch changes. Either one blocks turning on
                // node config. Pending node changes do not block it here.
                MessageBox.Show("There're pending VSAN changes not yet saved. Please go to [VSAN] to commit/cancel the changes prior to modify SAN Node config.");

                return;
            }

            if ((m_outstdSaveFlags & 8) > 0)
            {
                MessageBox.Show("There're pending SAN Switch changes not yet saved. Please go to [SAN Switches] to commit/cancel the changes prior to modify SAN Node config.");

                return;
            }

            // Swaps which of the On and Off buttons is active and highlighted, and enables the
            // node config controls.
            button_node_confOn.BackColor = System.Drawing.SystemColors.Control;
            button_node_confOn.Enabled = false;

            nodeCommon_enableDisableSanNodeConfig(true);

            button_node_confOff.BackColor = Color.Yellow;
            button_node_confOff.Enabled = true;

            label_node_confOnOff.Text = "Config Node Option ON";

            // Set before the selected items are redrawn below, so the detail views are rebuilt
            // with the option already on.
            m_isConfNodeOptionOn = true;

            // Under the node lock, the currently selected items in both trees are re-selected so
            // their detail attributes are rebuilt with config mode on.
            m_nodeAccessLock.WaitOne();

            //
            // if there's selected tree node, we need to reconstruct detail attributes
            //

            if (treeView_node_nodeList.SelectedNode != null)
            {
                nodeConfig_nodeOrAttrListItemSelected((SsSanNodeTreeNode)treeView_node_nodeList.SelectedNode);
            }

            if (treeView_node_attrList.SelectedNode != null)
            {
                nodeConfig_nodeOrAttrListItemSelected((SsSanNodeTreeNode)treeView_node_attrList.SelectedNode);
            }

            m_nodeAccessLock.ReleaseMutex();
        }

        private void button_node_confOff_Click(object sender, EventArgs e)
        {
            // Clears the option flag first, then reverses the button and control state set by
            // button_node_confOn_Click. The config item panel is hidden if it is visible.
            m_isConfNodeOptionOn = false;

            button_node_confOff.BackColor = System.Drawing.SystemColors.Control;
            button_node_confOff.Enabled = false;
            nodeCommon_enableDisableSanNodeConfig(false);
            button_node_confOn.BackColor = Color.Yellow;
            button_node_confOn.Enabled = true;

            label_node_confOnOff.Text = "Config Node Option OFF";

            if(panel_node_configItem.Visible)
            {
                panel_node_configItem.Visible = false;
            }
        }

        private void button_node_closeConfigPanel_Click(object sender, EventArgs e)
        {
            // Only hides the panel. No configuration data is changed.
            panel_node_configItem.Visible = false;
        }

        private void nodeConfig_refreshAttrList(SsSanNodeTreeNode nlTreeNode)
        {
            // Rebuilds the attribute tree for the given node-list item under m_nodeAccessLock.
            // With a null item the attribute list is left as is. The progress bar is reset in both
            // cases, after the lock is released.
            m_nodeAccessLock.WaitOne();

            if (nlTreeNode != null)
            {
                treeView_node_attrList.Nodes.Clear();
                nodeLoad_showNodeListItemAttr(nlTreeNode);
            }

            m_nodeAccessLock.ReleaseMutex();

            _resetMyFscmtProgBar();
        }

        //
        // iogen
        //

        // server completed the command
        private void nodeConfig_completeIoGenEnableDisableFastCommit(SsPacket cmnd, byte[] buff, int offset, int maxLen, string reasonStr)
        {
            // Completion for the IO generator enable/disable fast commit. The host and IO
            // generator indexes come back in the reserved fields that the issue method filled.
            int hostIdx = (int)cmnd.m_reserved;
            int ioGenIdx = (int)cmnd.m_reserved_1;

            // Command code 0x0f is logged and applied as Enable, and any other code as Disable.
            string action = (cmnd.m_cmndCode == 0x0f) ? "Enable" : "Disable";


            // A zero status means the engine applied the change, so the local copy is updated to
            // match. On failure only the reason is logged and m_nodeData is left unchanged.
            if (cmnd.m_status == 0)
            {
                SsOneNodeIoGen nodeIoGen;

                m_writeLog(action + " host[" + hostIdx + "] iogen[" + ioGenIdx + "] succeeded", 0);

                //
                // set iogen enable diable, enable would be selecte by default
                //

                m_nodeAccessLock.WaitOne();

                // The lookup result is checked for null below. If the IO generator is not found,
                // neither the data nor the snapshot is touched.
                nodeIoGen = nodeCommon_getIoGenData(hostIdx, ioGenIdx, 1, m_nodeData);

                if (nodeIoGen != null)
                {
                    // Mirrors the engine's new state: 1 for the enable code, 0 otherwise.
                    // m_nodeDataCopy is then re-cloned, so the pending check does not treat this
                    // already-applied change as an unsaved one.
                    nodeIoGen.m_isEnabled = (cmnd.m_cmndCode == 0x0f) ? Convert.ToUInt32(1) : Convert.ToUInt32(0);

                    //
                    // since this is done as fast commit, synchronize privacy copy agian
                    //

                    m_nodeDataCopy = (SsAllSanNodes)m_nodeData.Clone();

                    //
                    // refresh selected node item
                    //
                    m_writeLog("Invoke callback to update iogen attribute list", 0);

                    // BeginInvoke queues nodeConfig_refreshAttrList on the form's UI thread and
                    // returns at once. The refresh takes m_nodeAccessLock itself, so it can redraw
                    // only after this handler releases the lock.
                    _refreshAttrListCallback callback = new _refreshAttrListCallback(nodeConfig_refreshAttrList);

                    // callback
                    this.BeginInvoke(callback, new object[] { treeView_node_nodeList.SelectedNode });
                }

                m_nodeAccessLock.ReleaseMutex();
            }
            else
            {
                m_writeLog(action + " host[" + hostIdx + "] iogen[" + ioGenIdx + "] failed, reasonStr: " + reasonStr, 0);
            }

            // reset fast commit state
            m_currFastCommitCmnd = 0;
            // Cleared on success and on failure alike, so a finished fast commit always frees the
            // slot that nodeConfig_ioGenEnableDisableFastCommit checks before starting another
            // one.
            m_fastCommitOn = false;
        }

        // fast commit enable-disable command
        private void nodeConfig_issueIoGenEnableDisableFastCommitCmnd(int hostIdx, int ioGenIdx, bool enable)
        {
            // Builds and starts the enable or disable IO generator command. The caller must
            // already own m_nodeAccessLock, because the method releases that mutex and takes it
            // again. It does not wait for the engine; the result arrives through
            // nodeConfig_completeIoGenEnableDisableFastCommit.
            MethodBase mb = MethodInfo.GetCurrentMethod();
            string localMsg = "(SsConsoleEngCtrlPanel." + mb.Name + ") >> ";

            bool hasCmndQueueLock = false;

            try
            {
                // The command is refused while a load or save request is outstanding, while
                // m_engState is 2, or when the engine or server node is missing or disconnected.
                // Each case throws before any lock or fast commit flag is touched.
                if (m_isLoadPending || m_isSavePending)
                {
                    throw new Exception("Load/Save request in progress (" + m_isLoadPending + ", " + m_isSavePending + ")");
                }

                if (m_engState == 2)
                {
                    throw new Exception("Engine is paused. Please resume or stop engine.");
                }

                if (m_engNode == null)
                {
                    throw new Exception("Engine node is null");
                }

                if (m_engNode.m_servNode == null)
                {
                    throw new Exception("Server node is null");
                }

                if (m_engNode.m_servNode.m_socketSession.Connected == false || m_engNode.m_servNode.m_isConnected == false)
                {
                    throw new Exception("Server is not connected");
                }

                // get next command id
                uint nextCmndId = m_engNode.m_servNode.m_sessCtrl.m_getNextCmndId();

                // The enable flag only selects the command code. hostIdx and ioGenIdx travel in
                // the reserved header fields.
                uint cmndCode = enable ? SsConst.CMND_CODE_FAST_COMMIT_ENABLE_IOGEN : SsConst.CMND_CODE_FAST_COMMIT_DISABLE_IOGEN;

                uint cmndType = 2;

                //
                SsPacket pkt = new SsPacket(nextCmndId,
                                        cmndCode,
                                        1,
                                        cmndType,
                                        m_engNode.m_servNode.m_localConsoleClientId,
                                        m_engNode.m_engineId,   // dest is engine
                                        15,
                                        1);

                // The completion handler reads these two fields back as hostIdx and ioGenIdx. The
                // field order must stay in step with it.
                pkt.m_reserved = (uint)hostIdx;
                pkt.m_reserved_1 = (uint)ioGenIdx;

                // A zero payload length means the whole request is carried in the packet header.
                pkt.m_payloadLen = 0;

                pkt.m_setDataIntoBuff();

                //
                // START OF SEMAPHORE PROTECTED BLOCK
                // ACQUIRE SEMAPHORE
                //
                m_nodeAccessLock.ReleaseMutex();

                // The node lock is released before m_ecpAccessLock is taken, so this path never
                // holds both at once. The fast commit flags are set before the command is started,
                // which means a fast completion cannot clear them and then have them set again
                // afterwards.
                m_engNode.m_ecpAccessLock.WaitOne();
                m_fastCommitOn = true;
                m_currFastCommitCmnd = cmndCode;
                m_engNode.m_ecpAccessLock.ReleaseMutex();

                // The node lock is taken back, so the caller still owns it on return and its own
                // release stays balanced.
                m_nodeAccessLock.WaitOne();
                // register to command queue
                hasCmndQueueLock = m_engNode.m_servNode.m_sessCtrl.m_acquireCmndQueueAccessLock();

                // Starts the command on the session while the command queue lock is held.
                // Completion is then handled asynchronously by the session.
                m_engNode.m_servNode.m_sessCtrl.m_startNewCmnd(pkt, m_engNode.m_servNode.m_socketSession);

                //
                // END OF SEMAPHORE PROTECTED BLOCK
                // RELEASE SEMAPHORE
                //
                m_engNode.m_servNode.m_sessCtrl.m_releaseCmndQueueAccessLock(hasCmndQueueLock);
            }
            catch (Exception excp)
            {
                // hasCmndQueueLock tells the release call whether the queue lock was actually
                // taken before the failure.
                if (m_engNode != null && m_engNode.m_servNode != null)
                {
                    m_engNode.m_servNode.m_sessCtrl.m_releaseCmndQueueAccessLock(hasCmndQueueLock);
                }

                // Clears the in-flight state that may already have been set, so a failed issue
                // does not block later fast commits.
                m_currFastCommitCmnd = 0;
                m_fastCommitOn = false;

                // Rethrown with the bare message. The UI caller shows this text in a message box.
                throw new Exception(excp.Message);
            }
        }

        private void nodeConfig_ioGenEnableDisableFastCommit(bool enable, object sender, EventArgs e)
        {
            // UI entry point for enabling or disabling the selected IO generator. Every failure,
            // whether a validation error or an issue error, ends up in one message box. hasNlock
            // records whether m_nodeAccessLock is owned, so the catch releases it only when it was
            // taken.
            MethodBase mb = MethodInfo.GetCurrentMethod();
            string localMsg = "(" + mb.Name + ") >> ";

            bool hasNlock = false;

            try
            {
                #region validate
                // Checks that need no node lock run first: engine lock, loaded data, pending saves
                // in any tab, config mode and an idle fast commit slot.
                if (m_isEngLockedByMe == false)
                {
                    throw new Exception("Please lock engine before attempting to enable/disable IO Generator. To lock engine, go to [Engine Control] tab and press [Lock Engine] button.");
                }

                if (m_nodeData == null)
                {
                    throw new Exception("Please load SAN node config first.");
                }

                // check pending first
                button_ECP_checkPending_Click(sender, e);

                // check if there's outstanding save operation in other tab
                if ((m_outstdSaveFlags & 1) > 0)
                {
                    throw new Exception("There're pending VSAN changes not yet saved. Please go to [VSAN] to commit/cancel the changes prior to enable/disable IO Generator.");
                }

                if ((m_outstdSaveFlags & 8) > 0)
                {
                    throw new Exception("There're pending SAN Switch changes not yet saved. Please go to [SAN Switches] to commit/cancel the changes prior to enable/disable IO Generator.");
                }

                // Unlike turning on config mode, this path also refuses when node changes are
                // pending. The completion re-clones the snapshot, which would otherwise absorb
                // those unsaved edits.
                if ((m_outstdSaveFlags & SsConsoleEngCtrlPanel.ENG_SAVE_OUTSTD_NODE) > 0)
                {
                    throw new Exception("There're pending SAN Node changes not yet saved. Please go to [SAN Nodes] to commit/cancel the changes prior to enable/disable IO Generator.");
                }

                if (m_isConfNodeOptionOn == false)
                {
                    throw new Exception("Please turn on Config Node Option prior to enable/disable IO Generator.");
                }

                // At most one fast commit may be in flight. The message includes the code of the
                // command that is still running.
                if (m_fastCommitOn == true)
                {
                    throw new Exception("Another fast commit command " + m_currFastCommitCmnd + " is in progress.");
                }
                #endregion // validate

                // The lock is held from selecting the tree node until the command is issued, so
                // the indexes read from the tree stay consistent with m_nodeData.
                m_nodeAccessLock.WaitOne();

                hasNlock = true;

                // The selection must be an IO generator item in the node list. Any other selection
                // is rejected with a message.
                if (treeView_node_nodeList.SelectedNode == null)
                {
                    throw new Exception("No IO Generator node is selected.");
                }

                SsSanNodeTreeNode treeNode = (SsSanNodeTreeNode)treeView_node_nodeList.SelectedNode;

                if (treeNode.m_treeNodeType != SsConsoleEngCtrlPanel.SANNODE_TREENODE_TYPE_NL_NODE_IOGEN_ONE)
                {
                    throw new Exception("Please select IO Generator node.");
                }

                int hostIdx, ioGenIdx, sanNodeEntityType;

                // The indexes and entity type stored on the tree node locate the IO generator
                // record in m_nodeData.
                hostIdx = treeNode.m_sanNodeIdx;
                ioGenIdx = treeNode.m_itemIdx;
                sanNodeEntityType = treeNode.m_sanNodeEntityType;

                // grab iogen data

                SsOneNodeIoGen iogen = nodeCommon_getIoGenData(hostIdx, ioGenIdx, sanNodeEntityType, m_nodeData);

                // Asking for the state the IO generator already has is rejected, so no command is
                // sent for a change that would do nothing.
                if (enable == true && iogen.m_isEnabled == 1)
                {
                    throw new Exception("IO Generator already enabled.");
                }

                if (enable == false && iogen.m_isEnabled == 0)
                {
                    throw new Exception("IO Generator already disabled.");
                }

                //
                // issue fast commit command, completion would be handled by completion() call back
                //
                nodeConfig_issueIoGenEnableDisableFastCommitCmnd(hostIdx, ioGenIdx, enable);

                // The issue call returns with the node lock owned again, so it is released here
                // and the flag cleared to match.
                m_nodeAccessLock.ReleaseMutex();

                hasNlock = false;
            }
            catch (Exception excp)
            {
                // Releases the mutex only if this thread took it, so ReleaseMutex is not called on
                // a mutex this thread does not own.
                if (hasNlock)
                {
                    m_nodeAccessLock.ReleaseMutex();
                }

                MessageBox.Show(excp.Message);
            }
        }

        private void toolStripMenuItem_ioGenEnable_Click(object sender, EventArgs e)
        {
            // Both menu items share one handler, which differs only in the enable argument.
            nodeConfig_ioGenEnableDisableFastCommit(true, sender, e);
        }

        private void toolStripMenuItem_ioGenDisable_Click(object sender, EventArgs e)
        {
            nodeConfig_ioGenEnableDisableFastCommit(false, sender, e);
        }

        //
        // client host assign new lun fast commit
        //

        // server completed the command
        private void nodeConfig_completeClientHostAssignNewLunFastCommit(SsPacket cmnd, byte[] buff, int offset, int maxLen, string reasonStr)
        {
            // Completion for assigning a LUN to a client host. The device index, host id and
            // target device id come from the three reserved fields set by
            // nodeConfig_issueClientHostAssignNewLunFastCommitCmnd.
            int devIdx = (int)cmnd.m_reserved;
            int hostId = (int)cmnd.m_reserved_1;
            int tgtDevId = (int)cmnd.m_reserved_2;

            if (cmnd.m_status == 0)
            {
                //
                // 1, create new device attachment element
                // 2, put new device attachment element into scsi device
                // 3, put cloned device id info into target client lun info
                //

                bool bExist;
                SsOneNodeScsiDev scsiDev;
                int i;
                SsOneNodeScsiDevClientAtt scsiDevClientAtt, newScsiDevClientAtt;
                SsOneNodeClient client;
                SsOneNodeClientLun newClientLun;

                // On success the SCSI device is given a client attachment and the client is given
                // a LUN entry. This happens only if the host is not already attached to that
                // device.
                m_writeLog("Assign LUN(" + tgtDevId + " to device[" + devIdx + "] client(" + hostId + ") succeeded", 0);

                m_nodeAccessLock.WaitOne();

                //
                // check if target device has already assigned
                //

                bExist = false;

                // If the SCSI device is not found, nothing is changed, the snapshot is not
                // re-cloned and no refresh is queued, but the fast commit state is still cleared
                // below.
                scsiDev = nodeCommon_getScsiDevData(devIdx, tgtDevId, 2, m_nodeData);

                if (scsiDev != null)
                {
                    // Stops at the first attachment with the same host id, so a repeated
                    // completion does not add a duplicate attachment.
                    for (i = 0; i < scsiDev.m_clientAtt.Count; i++)
                    {
                        scsiDevClientAtt = (SsOneNodeScsiDevClientAtt)scsiDev.m_clientAtt[i];

                        if (scsiDevClientAtt.m_hostId == hostId)
                        {
                            bExist = true;
                            break;
                        }
                    }

                    // An existing attachment is only logged. Neither the client LUN list nor the
                    // snapshot is changed in that case.
                    if (bExist)
                    {
                        m_writeLog("LUN(" + tgtDevId + ") was already assigned to client(" + hostId + ")", 0);
                    }
                    else
                    {
                        //
                        // no, create new client attachment element
                        //

                        newScsiDevClientAtt = new SsOneNodeScsiDevClientAtt();

                        newScsiDevClientAtt.m_connectId = 0xffffffff;

                        newScsiDevClientAtt.m_hostId = (uint)hostId;

                        newScsiDevClientAtt.m_isAssigned = Convert.ToUInt32(1);

                        // The new LUN number is the attachment count before the insert. A device
                        // with two attachments gives LUN 2 to the third one.
                        newScsiDevClientAtt.m_lun = (uint)scsiDev.m_clientAtt.Count;

                        scsiDev.m_clientAtt.Add(newScsiDevClientAtt);

                        // m_clientAttCnt is kept equal to the list length after the add.
                        scsiDev.m_clientAttCnt = (uint)scsiDev.m_clientAtt.Count;

                        //
                        // get client lun structure and fill in
                        //

                        client = nodeCommon_getClientData(devIdx, hostId, 2, m_nodeData);

                        // The client's LUN entry is added only if the client record is found. The
                        // device attachment above stays in place either way.
                        if (client != null)
                        {
                            newClientLun = new SsOneNodeClientLun();

                            // Client LUN numbers are assigned the same way, as the count before
                            // the insert. For example, a client with LUNs 0 and 1 gets LUN 2 for
                            // tgtDevId. m_lunCnt is then updated to the new count.
                            newClientLun.m_clientLun = (uint)client.m_lun.Count;
                            newClientLun.m_deviceId = (uint)tgtDevId;

                            client.m_lun.Add(newClientLun);

                            client.m_lunCnt = (uint)client.m_lun.Count;
                        }

                        //
                        // since this is done as fast commit, synchronize privacy copy agian
                        //

                        m_nodeDataCopy = (SsAllSanNodes)m_nodeData.Clone();

                        //
                        // refresh selected node item
                        //

                        m_writeLog("Invoke callback to update client assignment list", 0);

                        // After the snapshot is re-cloned, the attribute list of the selected node
                        // is refreshed asynchronously on the UI thread, as in the IO generator
                        // completion.
                        _refreshAttrListCallback callback = new _refreshAttrListCallback(nodeConfig_refreshAttrList);

                        // callback
                        this.BeginInvoke(callback, new object[] { treeView_node_nodeList.SelectedNode });
                    }
                }

                // Released only in the success branch, because only that branch took the lock.
                m_nodeAccessLock.ReleaseMutex();
            }
            else
            {
                m_writeLog("Assign LUN(" + tgtDevId + " to device[" + devIdx + "] client(" + hostId + ") failed, reasonStr: " + reasonStr, 0);
            }

            // reset fast commit state
            m_currFastCommitCmnd = 0;
            // Cleared whatever the status was, so the next fast commit is not blocked by this one.
            m_fastCommitOn = false;
        }

        // fast commit client-host-assign command
        private void nodeConfig_issueClientHostAssignNewLunFastCommitCmnd(int tgtArrayIdx, int hostId, int tgtDevId)
        {
            // Builds and starts the assign-new-LUN command. It needs the same caller state as the
            // IO generator issue method, including ownership of m_nodeAccessLock, because it
            // releases that mutex and takes it again. The result is applied later by
            // nodeConfig_completeClientHostAssignNewLunFastCommit.
            MethodBase mb = MethodInfo.GetCurrentMethod();
            string localMsg = "(SsConsoleEngCtrlPanel." + mb.Name + ") >> ";

            bool hasCmndQueueLock = false;

            try
            {
                if (m_isLoadPending || m_isSavePending)
                {
                    throw new Exception("Load/Save request in progress (" + m_isLoadPending + ", " + m_isSavePending + ")");
                }

                if (m_engState == 2)
                {
                    throw new Exception("Engine is paused. Please resume or stop engine.");
                }

                if (m_engNode == null)
                {
                    throw new Exception("Engine node is null");
                }

                if (m_engNode.m_servNode == null)
                {
                    throw new Exception("Server node is null");
                }

                if (m_engNode.m_servNode.m_socketSession.Connected == false || m_engNode.m_servNode.m_isConnected == false)
                {
                    throw new Exception("Server is not connected");
                }

                // get next command id
                uint nextCmndId = m_engNode.m_servNode.m_sessCtrl.m_getNextCmndId();

                uint cmndCode = 17;

                uint cmndType = 2;

                //
                SsPacket pkt = new SsPacket(nextCmndId,
                                        cmndCode,
                                        1,
                                        cmndType,
                                        m_engNode.m_servNode.m_localConsoleClientId,
                                        m_engNode.m_engineId,   // dest is engine
                                        15,
                                        1);

                // The completion handler reads the target array index back as devIdx, along with
                // hostId and tgtDevId, from these three reserved fields.
                pkt.m_reserved = (uint)tgtArrayIdx;
                pkt.m_reserved_1 = (uint)hostId;
                pkt.m_reserved_2 = (uint)tgtDevId;

                pkt.m_payloadLen = 0;

                pkt.m_setDataIntoBuff();

                //
                // START OF SEMAPHORE PROTECTED BLOCK
                // ACQUIRE SEMAPHORE
                //
                m_nodeAccessLock.ReleaseMutex();

                // Same order as the IO generator path: the node lock is let go, the fast commit
                // flags are set under the engine lock before the command starts, and then the node
                // lock is taken back.
                m_engNode.m_ecpAccessLock.WaitOne();
                m_fastCommitOn = true;
                m_currFastCommitCmnd = cmndCode;
                m_engNode.m_ecpAccessLock.ReleaseMutex();

                m_nodeAccessLock.WaitOne();
                // register to command queue
                hasCmndQueueLock = m_engNode.m_servNode.m_sessCtrl.m_acquireCmndQueueAccessLock();

                m_engNode.m_servNode.m_sessCtrl.m_startNewCmnd(pkt, m_engNode.m_servNode.m_socketSession);

                //
                // END OF SEMAPHORE PROTECTED BLOCK
                // RELEASE SEMAPHORE
                //
                m_engNode.m_servNode.m_sessCtrl.m_releaseCmndQueueAccessLock(hasCmndQueueLock);
            }
            catch (Exception excp)
            {
                // On any failure the queue lock is handed back according to hasCmndQueueLock and
                // the in-flight state is cleared before the message is rethrown.
                if (m_engNode != null && m_engNode.m_servNode != null)
                {
                    m_engNode.m_servNode.m_sessCtrl.m_releaseCmndQueueAccessLock(hasCmndQueueLock);
                }

                m_currFastCommitCmnd = 0;
                m_fastCommitOn = false;

                // Rethrown with only the original message, for the caller to report.
                throw new Exception(excp.Message);
            }
        }

        #endregion
    }
}
