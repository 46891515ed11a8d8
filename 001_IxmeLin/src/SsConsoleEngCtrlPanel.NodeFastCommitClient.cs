/*
 * Sends fast commit commands that change the SAN node configuration: resizing a logical unit,
 * adding a device client, assigning a client initiator or target port, and adding a host I/O
 * generator. UI handlers check the engine lock, loaded data, pending saves and any running fast
 * commit, then hold m_nodeAccessLock while an issue method packs its arguments into an SsPacket's
 * reserved fields, sets m_fastCommitOn and m_currFastCommitCmnd, and queues the packet. Completion
 * methods read those fields back, log, clear both flags, and on success update m_nodeData. The
 * handlers then disable the form and show a progress bar.
 */
namespace IxmeLin
{
    using SimSANs_v4_Common;
    using System;
    using System.Collections.Generic;
    using System.Drawing.Printing;
    using System.Threading;
    using System.Windows.Forms;
    using System.Windows.Forms.DataVisualization.Charting;

    public partial class SsConsoleEngCtrlPanel : Form
    {
        /// <summary>
        /// Commits a new capacity for the selected logical unit. Every check throws. The single
        /// catch releases m_nodeAccessLock only when lockTaken shows that this method holds it,
        /// then shows the message. A check that fails before WaitOne therefore never releases a
        /// mutex this thread does not own.
        /// </summary>
        private void nodeConfig_tgtLunCommitAttrChanges(object sender, EventArgs e)
        {
            bool lockTaken = false;
            try
            {
                if (!m_isEngLockedByMe)
                {
                    throw new Exception(
                        "Please lock engine before attempting to commit LUN attribute changes. To lock engine, go to [Engine Control] tab and press [Lock Engine] button.");
                }
                if (m_nodeData == null)
                {
                    throw new Exception("Please load SAN node config first.");
                }
                // Runs the pending-change check first, so the bit tests that follow read
                // m_outstdSaveFlags after it. As the messages show, bit 1 is VSAN, bit 8 is SAN
                // switches and bit 0x10 is SAN nodes.
                button_ECP_checkPending_Click(sender, e);
                if ((m_outstdSaveFlags & 1) > 0)
                {
                    throw new Exception(
                        "There're pending VSAN changes not yet saved. Please go to [VSAN] to commit/cancel the changes prior to commit LUN attribute changes.");
                }
                if ((m_outstdSaveFlags & 8) > 0)
                {
                    throw new Exception(
                        "There're pending SAN Switch changes not yet saved. Please go to [SAN Switches] to commit/cancel the changes prior to commit LUN attribute changes.");
                }
                if ((m_outstdSaveFlags & 0x10) > 0)
                {
                    throw new Exception(
                        "There're pending SAN Node changes not yet saved. Please go to [SAN Nodes] to commit/cancel the changes prior to commit LUN attribute changes.");
                }
                // The Config Node Option must be on. This guard order (lock, data, pending bits,
                // option, running commit) repeats in each handler.
                if (!m_isConfNodeOptionOn)
                {
                    throw new Exception(
                        "Please turn on Config Node Option prior to commit LUN attribute changes.");
                }
                // m_fastCommitOn stays true from issue until a completion method clears it, so a
                // second commit is refused here while one is outstanding. The message reports the
                // command code held in m_currFastCommitCmnd.
                if (m_fastCommitOn)
                {
                    throw new Exception("Another fast commit command " + m_currFastCommitCmnd +
                                        " is in progress.");
                }
                // From here on, lockTaken tells the catch block that it must release
                // m_nodeAccessLock.
                m_nodeAccessLock.WaitOne();
                lockTaken = true;
                if (treeView_node_nodeList.SelectedNode == null)
                {
                    throw new Exception("The logical unit is not selected.");
                }
                var selectedNodeListNode = (SsSanNodeTreeNode) treeView_node_nodeList.SelectedNode;
                // 0x1f41 is the only tree node type this command accepts, per the message a
                // logical unit. That node's m_itemValue holds the LUN index as text.
                if (selectedNodeListNode.m_treeNodeType != 0x1f41)
                {
                    throw new Exception("Please select a Logical Unit.");
                }
                int sanNodeIdx = selectedNodeListNode.m_sanNodeIdx;
                int devIdx = Convert.ToInt32(selectedNodeListNode.m_itemValue);
                // Looks up the LUN on entity type 2 of SAN node sanNodeIdx in m_nodeData. A null
                // result means the tree and the data disagree, and the command is refused.
                SsOneNodeScsiDev dev = nodeCommon_getScsiDevData(sanNodeIdx, devIdx, 2, m_nodeData);
                if (dev == null)
                {
                    throw new Exception("LUN(" + devIdx + ") not exist");
                }
                // A LUN with any entry in m_clientAtt cannot be resized.
                if (dev.m_clientAtt.Count > 0)
                {
                    throw new Exception("Unable to change attributes because LUN(" + devIdx +
                                        ") is already assigned");
                }
                if (toolStripTextBox_tgtLunCap.Text == "")
                {
                    throw new Exception("Please input capacity value");
                }
                // Convert.ToInt32 throws on non-numeric text such as "12a", and the catch shows
                // that exception's own message.
                int capVal = Convert.ToInt32(toolStripTextBox_tgtLunCap.Text);
                // Capacity must lie in 1..2048 (0x800): 2048 passes, while 0 and 2049 are refused.
                if ((capVal <= 0) || (capVal > 0x800))
                {
                    throw new Exception("Invalid capacity value, shall between 1 and 2048");
                }
                // On return m_nodeAccessLock is still held by this thread. It is released next,
                // and lockTaken is cleared right after so that a later throw cannot release it a
                // second time.
                nodeConfig_issueTgtLunAttrChangesFastCommitCmnd(sanNodeIdx, devIdx, capVal);
                m_nodeAccessLock.ReleaseMutex();
                lockTaken = false;
                // The reply is handled later by a completion method. This handler returns without
                // waiting for it.
                Enabled = false;
                var textArray1 = new string[] {
                    "Changing LUN attributes for device[",
                    sanNodeIdx.ToString(),
                    "] logical unit(",
                    devIdx.ToString(),
                    ")"
                };
                myFscmtProgBar = new SsProgressBar(string.Concat(textArray1));
                myFscmtProgBar.Show();
                isMyFscmtProgBarLoaded = true;
                Thread.Sleep(100);
            }
            catch (Exception exception)
            {
                if (lockTaken)
                {
                    m_nodeAccessLock.ReleaseMutex();
                }
                MessageBox.Show(exception.Message);
            }
        }

        /// <summary>
        /// Menu entry for the same operation. All validation lives in
        /// nodeConfig_tgtLunCommitAttrChanges.
        /// </summary>
        private void toolStripMenuItem_tgtLunCommitAttrChanges_Click(
            object sender, EventArgs e)
        {
            nodeConfig_tgtLunCommitAttrChanges(sender, e);
        }

        /// <summary>
        /// Runs on the form's thread, queued by BeginInvoke from the add-new-client completion. It
        /// mirrors the committed client into m_nodeData: a new SsOneNodeClient with host ID
        /// nextHostId and zero init, target and LUN counts, after which m_clientCnt is recomputed
        /// from the list. Example: with three existing clients, nextClientIdx is 3 and nextHostId
        /// is 2003.
        /// </summary>
        private void nodeConfig_refreshDeviceClientList(int devIdx, int nextClientIdx, int nextHostId)
        {
            m_nodeAccessLock.WaitOne();
            SsOneNode entity = nodeCommon_getNodeEntity(devIdx, 2, m_nodeData);
            // A null entity skips every update, but the lock is still released and the progress
            // bar still reset below.
            if (entity != null)
            {
                var item = new SsOneNodeClient();
                item.m_hostId = (uint) nextHostId;
                item.m_initCnt = 0;
                item.m_tgtCnt = 0;
                item.m_lunCnt = 0;
                entity.m_clients.Add(item);
                entity.m_clientCnt = (uint) entity.m_clients.Count;
                // Re-snapshots m_nodeData into m_nodeDataCopy so that both include the new client.
                m_nodeDataCopy = (SsAllSanNodes) m_nodeData.Clone();
                // The tree is patched only if the remembered node is a client host list (0x2328)
                // on entity type 2. Otherwise m_nodeData changes but no tree node is added.
                if ((prevSelectedNodeListNode != null) &&
                    (prevSelectedNodeListNode.m_treeNodeType == 0x2328) &&
                    (prevSelectedNodeListNode.m_sanNodeEntityType == 2))
                {
                    // The child gets type 0x2329, the type nodeConfig_clientHostAddPort requires.
                    // Its m_itemValue holds the host ID that this handler later parses back to
                    // find the client, and its text ends like "(HostId: 2003)".
                    var node2 = new SsSanNodeTreeNode("Client", 0x2329,
                        (SsSanNodeTreeNode) prevSelectedNodeListNode.m_entityTreeNode,
                        prevSelectedNodeListNode, devIdx, (int) entity.m_nodeType,
                        nextClientIdx);
                    node2.m_itemValue = nextHostId.ToString();
                    node2.Text = node2.m_itemName + "(HostId: " + node2.m_itemValue + ")";
                    prevSelectedNodeListNode.Nodes.Add(node2);
                    // Expands the list only when the first client appears. A list that already has
                    // clients keeps its expand state.
                    if (entity.m_clients.Count == 1)
                    {
                        prevSelectedNodeListNode.Expand();
                    }
                }
            }
            m_nodeAccessLock.ReleaseMutex();
            _resetMyFscmtProgBar();
        }

        /// <summary>
        /// Handles the reply to command 0x15. Reading the reserved fields back as set at issue:
        /// m_reserved is the device index, rootTreeNodeIdx holds the client count at issue time
        /// (the new client's index), and nextClientIdx holds the new host ID.
        /// </summary>
        private void nodeConfig_completeClientHostsAddNewClientFastCommit(
            SsPacket cmnd, byte[] buff, int offset, int maxLen, string reasonStr)
        {
            int devIdx = (int) cmnd.m_reserved;
            int rootTreeNodeIdx = (int) cmnd.m_reserved_1;
            int nextClientIdx = (int) cmnd.m_reserved_2;
            if (cmnd.m_status == 0)
            {
                // The logged "client(n)" value is therefore the host ID, for example 2003.
                m_writeLog(
                    "device[" + devIdx +
                    "] added new client(" + nextClientIdx + ")",
                    0);
                // BeginInvoke queues the refresh on the form's thread and returns at once. The
                // fast commit flags below may thus be cleared before the data and tree are
                // updated.
                var method = new _refreshDeviceClientListCallback(
                    nodeConfig_refreshDeviceClientList);
                // This order matches nodeConfig_refreshDeviceClientList(devIdx, nextClientIdx,
                // nextHostId): client index second, host ID third.
                var args = new object[] {devIdx, rootTreeNodeIdx, nextClientIdx};
                BeginInvoke(method, args);
            }
            else
            {
                m_writeLog(
                    "device[" + devIdx + "] failed to add new client(" + nextClientIdx +
                    "), reasonStr: " + reasonStr, 0);
                _resetMyFscmtProgBar();
            }
            // Both paths clear the fast commit state, which lets the next handler's m_fastCommitOn
            // check pass.
            m_currFastCommitCmnd = 0;
            m_fastCommitOn = false;
        }

        /// <summary>
        /// Builds and queues command 0x15 for device devIdx. The caller must hold m_nodeAccessLock,
        /// because this method releases and re-acquires it. On any exception it rethrows only the
        /// message and leaves the node lock for the caller to release.
        /// </summary>
        private void nodeConfig_issueClientHostsAddNewClientFastCommitCmnd(int devIdx)
        {
            bool lockTaken = false;
            try
            {
                uint num;
                // A pending load or save, or engine state 2 (reported as paused), refuses the
                // command before a command ID is taken.
                if (m_isLoadPending || m_isSavePending)
                {
                    throw new Exception(
                        "Load/Save request in progress (" + m_isLoadPending + ", " +
                        m_isSavePending + ")");
                }
                if (m_engState == 2)
                {
                    throw new Exception(
                        "Engine is paused. Please resume or stop engine.");
                }
                if (m_engNode == null)
                {
                    throw new Exception("Engine node is null");
                }
                if (m_engNode.m_servNode == null)
                {
                    throw new Exception("Server node is null");
                }
                // Both the socket and the server node's own connected flag must report connected.
                if (!m_engNode.m_servNode.m_socketSession.Connected ||
                    !m_engNode.m_servNode.m_isConnected)
                {
                    throw new Exception("Server is not connected");
                }
                num = m_engNode.m_servNode.m_sessCtrl.m_getNextCmndId();
                // 0x15 is the command code. It is also stored in m_currFastCommitCmnd and shown
                // when another commit is refused.
                var snd = (uint) 0x15;
                uint endpointType = 2;
                var cmd = new SsPacket(num, snd, 1,
                    endpointType,
                    m_engNode.m_servNode.m_localConsoleClientId,
                    m_engNode.m_engineId, 15, 1);
                cmd.m_reserved = (uint) devIdx;
                SsOneNode entity = nodeCommon_getNodeEntity(devIdx, 2, m_nodeData);
                if (entity == null)
                {
                    throw new Exception(
                        "Unable to locate device " + devIdx);
                }
                // The new host ID is 2000 plus the current client count, and the count itself
                // becomes the new client's index. Example: clients with host IDs 2000 and 2001
                // give a count of 2 and host ID 2002.
                int clientsCnt = entity.m_clients.Count;
                int hostId = 2000 + clientsCnt;
                // Checks for a collision. If the clients hold host IDs 2000 and 2002, the count is
                // 2 and 2002 is already taken, so the add is refused rather than creating a
                // duplicate host ID.
                for (int idx = 0; idx < entity.m_clients.Count; idx++)
                {
                    var tmpClient =
                        (SsOneNodeClient) entity.m_clients[idx];
                    if (tmpClient.m_hostId == hostId)
                    {
                        throw new Exception(
                            "Host ID " + hostId +
                            " is occupied. Unable to add new client.");
                    }
                }
                // All arguments travel in reserved fields with a zero-length payload, and
                // m_setDataIntoBuff is called once they are all set. The completion reads the same
                // fields back from the returned packet.
                cmd.m_reserved_1 = (uint) clientsCnt;
                cmd.m_reserved_2 = (uint) hostId;
                cmd.m_payloadLen = 0;
                cmd.m_setDataIntoBuff();
                // The node lock is released before m_ecpAccessLock is taken, so this thread never
                // holds both at once.
                m_nodeAccessLock.ReleaseMutex();
                m_engNode.m_ecpAccessLock.WaitOne();
                // The flags are set before the packet is queued, so they are already set by the
                // time the reply handler clears them.
                m_fastCommitOn = true;
                m_currFastCommitCmnd = snd;
                m_engNode.m_ecpAccessLock.ReleaseMutex();
                // Re-acquires the node lock: the caller releases it after this method returns, so
                // it must be held again.
                m_nodeAccessLock.WaitOne();
                // Here lockTaken records the command queue lock, not the node lock, and it is
                // handed to every release call, including the one in the catch.
                lockTaken =
                    m_engNode.m_servNode.m_sessCtrl.m_acquireCmndQueueAccessLock();
                m_engNode.m_servNode.m_sessCtrl.m_startNewCmnd(cmd,
                    m_engNode.m_servNode.m_socketSession);
                m_engNode.m_servNode.m_sessCtrl.m_releaseCmndQueueAccessLock(
                    lockTaken);
            }
            catch (Exception exception)
            {
                // The queue lock release runs whenever the session exists. If the failure came
                // before acquisition, lockTaken is false.
                if ((m_engNode != null) && (m_engNode.m_servNode != null))
                {
                    m_engNode.m_servNode.m_sessCtrl.m_releaseCmndQueueAccessLock(
                        lockTaken);
                }

                // Clearing the flags undoes a partial issue so that the next fast commit is not
                // refused.
                m_currFastCommitCmnd = 0;
                m_fastCommitOn = false;
                // Only the message survives. The calling handler shows it in a message box and
                // releases the node lock it still holds.
                throw new Exception(exception.Message);
            }
        }

        /// <summary>
        /// Adds a client to the device whose client host list (tree node type 0x2328) is selected.
        /// It uses the same guards and lock handling as the LUN handler, and the actual host ID is
        /// chosen in the issue method.
        /// </summary>
        private void nodeConfig_clientHostsAddNewClient(object sender, EventArgs e)
        {
            bool lockTaken = false;
            try
            {
                if (!m_isEngLockedByMe)
                {
                    throw new Exception(
                        "Please lock engine before attempting to add new client. To lock engine, go to [Engine Control] tab and press [Lock Engine] button.");
                }
                if (m_nodeData == null)
                {
                    throw new Exception("Please load SAN node config first.");
                }
                button_ECP_checkPending_Click(sender, e);
                if ((m_outstdSaveFlags & 1) > 0)
                {
                    throw new Exception(
                        "There're pending VSAN changes not yet saved. Please go to [VSAN] to commit/cancel the changes prior to add new client.");
                }
                if ((m_outstdSaveFlags & 8) > 0)
                {
                    throw new Exception(
                        "There're pending SAN Switch changes not yet saved. Please go to [SAN Switches] to commit/cancel the changes prior to add new client.");
                }
                if ((m_outstdSaveFlags & 0x10) > 0)
                {
                    throw new Exception(
                        "There're pending SAN Node changes not yet saved. Please go to [SAN Nodes] to commit/cancel the changes prior to add new client.");
                }
                if (!m_isConfNodeOptionOn)
                {
                    throw new Exception(
                        "Please turn on Config Node Option prior to add new client.");
                }
                if (m_fastCommitOn)
                {
                    throw new Exception("Another fast commit command " + m_currFastCommitCmnd +
                                        " is in progress.");
                }
                m_nodeAccessLock.WaitOne();
                lockTaken = true;
                if (treeView_node_nodeList.SelectedNode == null)
                {
                    throw new Exception("Client host list is not selected.");
                }
                var selectedNodeListNode = (SsSanNodeTreeNode) treeView_node_nodeList.SelectedNode;
                if (selectedNodeListNode.m_treeNodeType != 0x2328)
                {
                    throw new Exception("Please select Client Host List.");
                }
                int sanNodeIdx = selectedNodeListNode.m_sanNodeIdx;
                nodeConfig_issueClientHostsAddNewClientFastCommitCmnd(sanNodeIdx);
                m_nodeAccessLock.ReleaseMutex();
                lockTaken = false;
                Enabled = false;
                myFscmtProgBar = new SsProgressBar("Adding new client for device[" +
                                                   sanNodeIdx.ToString() + "]");
                myFscmtProgBar.Show();
                isMyFscmtProgBarLoaded = true;
                Thread.Sleep(100);
            }
            catch (Exception exception1)
            {
                if (lockTaken)
                {
                    m_nodeAccessLock.ReleaseMutex();
                }
                MessageBox.Show(exception1.Message);
            }
        }

        private void toolStripMenuItem_clientHostsAddNewClient_Click(object sender,
            EventArgs e)
        {
            nodeConfig_clientHostsAddNewClient(sender, e);
        }

        /// <summary>
        /// Handles the reply to command 0x16. m_reserved and m_reserved_1 carry the SAN node index
        /// and host ID used to find the client, m_reserved_2 is 1 for an initiator port, and
        /// m_reserved_11 holds the 8-byte WWPN.
        /// </summary>
        private void nodeConfig_completeClientHostAddPortFastCommit(
            SsPacket cmnd, byte[] buff, int offset, int maxLen, string reasonStr)
        {
            int devIdx = (int) cmnd.m_reserved;
            int hostIdx = (int) cmnd.m_reserved_1;
            bool isInit = cmnd.m_reserved_2 == 1;
            // the port's location, packed by the issue method as entity, adapter, port
            int tgtArrayIdx = (int) cmnd.m_reserved_3;
            int adapterIdx = (int) cmnd.m_reserved_4;
            int portIdx = (int) cmnd.m_reserved_5;
            var wwpn = new byte[8];
            Array.Copy(cmnd.m_reserved_11, wwpn, 8);
            if (cmnd.m_status == 0)
            {
                m_writeLog(
                    "Assign " + (isInit ? "init" : "tgt") + " port to device[" + devIdx +
                    "] client(" + hostIdx + ") succeeded", 0);
                // On success the client's port list in m_nodeData is updated here under
                // m_nodeAccessLock. The client and I/O generator completions instead defer their
                // data changes to BeginInvoke.
                m_nodeAccessLock.WaitOne();
                SsOneNodeClient client = nodeCommon_getClientData(devIdx, hostIdx, 2,
                    m_nodeData);
                if (client != null)
                {
                    // The new port gets m_portId uint.MaxValue and keeps its entity, adapter and
                    // port location in its reserved fields. The WWPN is stored both as bytes and
                    // as text.
                    var item = new SsOneNodeClientPort();
                    item.m_portId = uint.MaxValue;
                    item.m_reserved = (uint) tgtArrayIdx;
                    item.m_reserved_1 = (uint) adapterIdx;
                    item.m_reserved_2 = (uint) portIdx;
                    Array.Copy(wwpn, item.m_wwpn, 8);
                    item.m_szWwpn = SsConst.ssWwnToString(wwpn);
                    // isInit picks the list, and the matching count is recomputed from that list's
                    // size.
                    if (isInit)
                    {
                        client.m_init.Add(item);
                        client.m_initCnt = (uint) client.m_init.Count;
                    }
                    else
                    {
                        client.m_tgt.Add(item);
                        client.m_tgtCnt = (uint) client.m_tgt.Count;
                    }
                    m_nodeDataCopy = (SsAllSanNodes) m_nodeData.Clone();
                }
                // The refresh is queued even when the client was not found. The lock is released
                // only after queuing, which BeginInvoke does without waiting.
                m_writeLog("Invoke callback to update client port list", 0);
                var method = new _refreshAttrListCallback(nodeConfig_refreshAttrList);
                var args = new object[] {treeView_node_nodeList.SelectedNode};
                BeginInvoke(method, args);
                m_nodeAccessLock.ReleaseMutex();
            }
            else
            {
                m_writeLog(
                    "Assign " + (isInit ? "init" : "tgt") + " port to device[" + devIdx +
                    "] client(" + hostIdx + ") failed, reasonStr: " + reasonStr, 0);
                // Only the failure path calls _resetMyFscmtProgBar here.
                _resetMyFscmtProgBar();
            }
            m_currFastCommitCmnd = 0;
            m_fastCommitOn = false;
        }

        /// <summary>
        /// Builds and queues command 0x16. tgtArrayIdx receives the caller's SAN node index and
        /// hostId the client's host ID, followed by the port location and WWPN. m_nodeAccessLock
        /// must be held on entry and is held again on return, as in the add-new-client issue
        /// method.
        /// </summary>
        private void nodeConfig_issueClientHostAddPortFastCommitCmnd(
            int tgtArrayIdx, int hostId, bool isInit, byte[] wwpn, int entityIdx,
            int adaptIdx, int portIdx)
        {
            bool lockTaken = false;
            try
            {
                uint num;
                if (m_isLoadPending || m_isSavePending)
                {
                    throw new Exception(
                        "Load/Save request in progress (" + m_isLoadPending + ", " +
                        m_isSavePending + ")");
                }
                if (m_engState == 2)
                {
                    throw new Exception(
                        "Engine is paused. Please resume or stop engine.");
                }
                if (m_engNode == null)
                {
                    throw new Exception("Engine node is null");
                }
                if (m_engNode.m_servNode == null)
                {
                    throw new Exception("Server node is null");
                }
                if (!m_engNode.m_servNode.m_socketSession.Connected ||
                    !m_engNode.m_servNode.m_isConnected)
                {
                    throw new Exception("Server is not connected");
                }
                num = m_engNode.m_servNode.m_sessCtrl.m_getNextCmndId();
                var snd = (uint) 0x16;
                uint endpointType = 2;
                var cmd = new SsPacket(num, snd, 1,
                    endpointType,
                    m_engNode.m_servNode.m_localConsoleClientId,
                    m_engNode.m_engineId, 15, 1);
                // This field layout is the contract with the completion method: m_reserved to
                // m_reserved_2 identify the client and direction, m_reserved_3 to m_reserved_5
                // give the port location, and m_reserved_11 holds the WWPN.
                cmd.m_reserved = (uint) tgtArrayIdx;
                cmd.m_reserved_1 = (uint) hostId;
                cmd.m_reserved_2 = (uint) (isInit
                    ? 1
                    : 0);
                cmd.m_reserved_3 = (uint) entityIdx;
                cmd.m_reserved_4 = (uint) adaptIdx;
                cmd.m_reserved_5 = (uint) portIdx;
                // Copies exactly 8 bytes, so wwpn and m_reserved_11 must each hold at least 8.
                Array.Copy(wwpn, cmd.m_reserved_11, 8);
                cmd.m_payloadLen = 0;
                cmd.m_setDataIntoBuff();
                m_nodeAccessLock.ReleaseMutex();
                m_engNode.m_ecpAccessLock.WaitOne();
                m_fastCommitOn = true;
                m_currFastCommitCmnd = snd;
                m_engNode.m_ecpAccessLock.ReleaseMutex();
                m_nodeAccessLock.WaitOne();
                lockTaken =
                    m_engNode.m_servNode.m_sessCtrl.m_acquireCmndQueueAccessLock();
                m_engNode.m_servNode.m_sessCtrl.m_startNewCmnd(cmd,
                    m_engNode.m_servNode.m_socketSession);
                m_engNode.m_servNode.m_sessCtrl.m_releaseCmndQueueAccessLock(
                    lockTaken);
            }
            catch (Exception exception)
            {
                if ((m_engNode != null) && (m_engNode.m_servNode != null))
                {
                    m_engNode.m_servNode.m_sessCtrl.m_releaseCmndQueueAccessLock(
                        lockTaken);
                }

                m_currFastCommitCmnd = 0;
                m_fastCommitOn = false;
                throw new Exception(exception.Message);
            }
        }

        /// <summary>
        /// Assigns the port chosen in the init or target combo box to the selected client (tree
        /// node type 0x2329). The combo text is parsed into a port location and WWPN before
        /// anything is sent.
        /// </summary>
        private void nodeConfig_clientHostAddPort(
            object sender, EventArgs e, bool isInit)
        {
            bool lockTaken = false;
            try
            {
                string str2;
                string[] strArray;
                if (!m_isEngLockedByMe)
                {
                    throw new Exception(
                        "Please lock engine before attempting to add client init/tgt port. To lock engine, go to [Engine Control] tab and press [Lock Engine] button.");
                }
                if (m_nodeData == null)
                {
                    throw new Exception("Please load SAN node config first.");
                }
                button_ECP_checkPending_Click(sender, e);
                if ((m_outstdSaveFlags & 1) > 0)
                {
                    throw new Exception(
                        "There're pending VSAN changes not yet saved. Please go to [VSAN] to commit/cancel the changes prior to add client init/tgt port.");
                }
                if ((m_outstdSaveFlags & 8) > 0)
                {
                    throw new Exception(
                        "There're pending SAN Switch changes not yet saved. Please go to [SAN Switches] to commit/cancel the changes prior to add client init/tgt port.");
                }
                if ((m_outstdSaveFlags & 0x10) > 0)
                {
                    throw new Exception(
                        "There're pending SAN Node changes not yet saved. Please go to [SAN Nodes] to commit/cancel the changes prior to add client init/tgt port.");
                }
                if (!m_isConfNodeOptionOn)
                {
                    throw new Exception(
                        "Please turn on Config Node Option prior to add client init/tgt port.");
                }
                if (m_fastCommitOn)
                {
                    throw new Exception("Another fast commit command " + m_currFastCommitCmnd +
                                        " is in progress.");
                }
                m_nodeAccessLock.WaitOne();
                lockTaken = true;
                if (treeView_node_nodeList.SelectedNode == null)
                {
                    throw new Exception("The client is not selected.");
                }
                var selectedNodeListNode = (SsSanNodeTreeNode) treeView_node_nodeList.SelectedNode;
                if (selectedNodeListNode.m_treeNodeType != 0x2329)
                {
                    throw new Exception("Please select a client.");
                }
                int sanNodeIdx = selectedNodeListNode.m_sanNodeIdx;
                // The client tree node stores its host ID as text in m_itemValue, as written by
                // nodeConfig_refreshDeviceClientList.
                int hostId = Convert.ToInt32(selectedNodeListNode.m_itemValue);
                SsOneNodeClient client = nodeCommon_getClientData(sanNodeIdx, hostId,
                    2, m_nodeData);
                if (client == null)
                {
                    throw new Exception("Client(" + hostId + ") not exist");
                }
                // isInit picks which combo box supplies the text.
                string text = isInit
                    ? toolStripComboBox_clientHostAddInit.Text
                    : toolStripComboBox_clientHostAddTgt.Text;
                char[] separator = " ".ToCharArray();
                // The text splits on single spaces: token 0 is the bracketed port location and
                // token 1 the WWPN. Any further tokens are ignored.
                string[] strArray2 = text.Split(separator);
                if (strArray2.Length < 2)
                {
                    throw new Exception("Invalid port string (" + text + ")");
                }
                string str3 = strArray2[1];
                // The WWPN text must be exactly 23 (0x17) characters before it is converted into 8
                // bytes.
                if (str3.Length != 0x17)
                {
                    throw new Exception("Invalid wwpn(" + str3 + ")");
                }
                var wwpn = new byte[8];
                SsConst.ssStr2Wwn(SsConst.ssStringToByteArray(str3), wwpn);
                string str4 = strArray2[0];
                // Both bracket kinds become spaces, so the location splits into alternating labels
                // and numbers. Example: "x[3]y[1]z[0]" becomes "x 3 y 1 z 0 ", which splits into
                // seven tokens whose positions 1, 3 and 5 give entity 3, adapter 1 and port 0.
                str2 = str4.Replace('[', ' ');
                str4 = str2;
                str2 = str4.Replace(']', ' ');
                separator = " ".ToCharArray();
                strArray = str2.Split(separator);
                // At least six tokens are required. Adjacent brackets or doubled spaces yield
                // empty tokens that shift the positions, and a non-numeric token then makes
                // Convert.ToInt32 throw.
                if (strArray.Length < 6)
                {
                    throw new Exception("Invalid port location string (" + str2 + ")");
                }
                int entityIdx = Convert.ToInt32(strArray[1]);
                int adaptIdx = Convert.ToInt32(strArray[3]);
                int portIdx = Convert.ToInt32(strArray[5]);
                nodeConfig_issueClientHostAddPortFastCommitCmnd(sanNodeIdx, hostId,
                    isInit, wwpn, entityIdx, adaptIdx, portIdx);
                m_nodeAccessLock.ReleaseMutex();
                lockTaken = false;
                Enabled = false;
                var textArray1 = new string[] {
                    "Adding ", isInit
                        ? "initiator"
                        : "target", " for device[", sanNodeIdx.ToString(), "] client(",
                    hostId.ToString(), ")"
                };
                myFscmtProgBar = new SsProgressBar(string.Concat(textArray1));
                myFscmtProgBar.Show();
                isMyFscmtProgBarLoaded = true;
                Thread.Sleep(100);
            }
            catch (Exception exception1)
            {
                if (lockTaken)
                {
                    m_nodeAccessLock.ReleaseMutex();
                }
                MessageBox.Show(exception1.Message);
            }
        }

        /// <summary>
        /// Choosing an entry in the initiator combo commits at once. The target combo below does
        /// the same with isInit false.
        /// </summary>
        private void toolStripComboBox_clientHostAddInit_SelectedIndexChanged(
            object sender, EventArgs e)
        {
            nodeConfig_clientHostAddPort(sender, e, true);
        }

        private void toolStripComboBox_clientHostAddTgt_SelectedIndexChanged(
            object sender, EventArgs e)
        {
            nodeConfig_clientHostAddPort(sender, e, false);
        }

        /// <summary>
        /// Runs on the form's thread, queued by the add-I/O-generator completion. It adds a
        /// disabled generator to host hostIdx (entity type 1) with index nextIoGenIdx and fixed
        /// defaults: burst length 1, 4 outstanding I/Os, read ratio 60, sequential ratio 20 (0x14),
        /// and request size 512 (0x200) with unit 1. The device ID is uint.MaxValue and the device
        /// WWN is zeroed.
        /// </summary>
        private void nodeConfig_refreshHostIoGenList(int hostIdx, int nextIoGenIdx)
        {
            m_nodeAccessLock.WaitOne();
            SsOneNode entity = nodeCommon_getNodeEntity(hostIdx, 1, m_nodeData);
            if (entity != null)
            {
                var item = new SsOneNodeIoGen();
                item.m_burstDelay = 0;
                item.m_burstLen = 1;
                item.m_deviceId = uint.MaxValue;
                Array.Clear(item.m_deviceWwn, 0, 8);
                item.m_indexMajor = (uint) nextIoGenIdx;
                item.m_indexMinor = 0;
                item.m_isEnabled = 0;
                item.m_maxOutstdIos = 4;
                item.m_maxSector = 0;
                item.m_startSector = 0;
                item.m_readRatio = 60;
                item.m_reqSize = 0x200;
                item.m_reqSizeUnit = 1;
                item.m_seqRatio = 0x14;
                item.m_szDevWwn = "";
                entity.m_ioGens.Add(item);
                entity.m_ioGenCnt = (uint) entity.m_ioGens.Count;
                m_nodeDataCopy = (SsAllSanNodes) m_nodeData.Clone();
                // As for clients, the tree gains a child of type 0x1b59 only if the remembered
                // node is type 0x1b58 on entity type 1. The child's text is its item name followed
                // by the index, for example "[2]".
                if ((prevSelectedNodeListNode != null) &&
                    (prevSelectedNodeListNode.m_treeNodeType == 0x1b58) &&
                    (prevSelectedNodeListNode.m_sanNodeEntityType == 1))
                {
                    var node2 = new SsSanNodeTreeNode("iogen", 0x1b59,
                        (SsSanNodeTreeNode) prevSelectedNodeListNode.m_entityTreeNode,
                        prevSelectedNodeListNode, hostIdx, (int) entity.m_nodeType,
                        nextIoGenIdx);
                    node2.m_itemValue = "";
                    node2.Text = node2.m_itemName + "[" + nextIoGenIdx.ToString() + "]";
                    prevSelectedNodeListNode.Nodes.Add(node2);
                    if (entity.m_ioGens.Count == 1)
                    {
                        prevSelectedNodeListNode.Expand();
                    }
                }
            }
            m_nodeAccessLock.ReleaseMutex();
            _resetMyFscmtProgBar();
        }

        /// <summary>
        /// Handles the reply to command 0x17. m_reserved is the host index, and m_reserved_1 is the
        /// generator count at issue time, which becomes the new generator's index.
        /// </summary>
        private void nodeConfig_completeHostAddNewIoGenFastCommit(
            SsPacket cmnd, byte[] buff, int offset, int maxLen, string reasonStr)
        {
            int hostIdx = (int) cmnd.m_reserved;
            int nextIoGenIdx = (int) cmnd.m_reserved_1;
            if (cmnd.m_status == 0)
            {
                m_writeLog(
                    "host[" + hostIdx + "] added new iogen(" + nextIoGenIdx + ")", 0);
                var method = new _refreshHostIoGenListCallback(
                    nodeConfig_refreshHostIoGenList);
                var args = new object[] {hostIdx, nextIoGenIdx};
                BeginInvoke(method, args);
            }
            else
            {
                m_writeLog(
                    "host[" + hostIdx + "] failed to add new iogen(" + nextIoGenIdx +
                    "), reasonStr: " + reasonStr, 0);
                _resetMyFscmtProgBar();
            }
            m_currFastCommitCmnd = 0;
            m_fastCommitOn = false;
        }

        /// <summary>
        /// Builds and queues command 0x17 for host hostIdx, with the same lock and flag handling as
        /// the other issue methods. Unlike the client case there is no duplicate check: the new
        /// index is simply the current generator count, for example 2 for a host that has two.
        /// </summary>
        private void nodeConfig_issueHostAddNewIoGeneratorFastCommitCmnd(int hostIdx)
        {
            bool lockTaken = false;
            try
            {
                uint num;
                if (m_isLoadPending || m_isSavePending)
                {
                    throw new Exception(
                        "Load/Save request in progress (" + m_isLoadPending + ", " +
                        m_isSavePending + ")");
                }
                if (m_engState == 2)
                {
                    throw new Exception(
                        "Engine is paused. Please resume or stop engine.");
                }
                if (m_engNode == null)
                {
                    throw new Exception("Engine node is null");
                }
                if (m_engNode.m_servNode == null)
                {
                    throw new Exception("Server node is null");
                }
                if (!m_engNode.m_servNode.m_socketSession.Connected ||
                    !m_engNode.m_servNode.m_isConnected)
                {
                    throw new Exception("Server is not connected");
                }
                num = m_engNode.m_servNode.m_sessCtrl.m_getNextCmndId();
                var snd = (uint) 0x17;
                uint endpointType = 2;
                var cmd = new SsPacket(num, snd, 1,
                    endpointType,
                    m_engNode.m_servNode.m_localConsoleClientId,
                    m_engNode.m_engineId, 15, 1);
                cmd.m_reserved = (uint) hostIdx;
                SsOneNode entity = nodeCommon_getNodeEntity(hostIdx, 1, m_nodeData);
                if (entity == null)
                {
                    throw new Exception(
                        "Unable to locate host " + hostIdx);
                }
                int ioGensCnt = entity.m_ioGens.Count;
                cmd.m_reserved_1 = (uint) ioGensCnt;
                cmd.m_payloadLen = 0;
                cmd.m_setDataIntoBuff();
                m_nodeAccessLock.ReleaseMutex();
                m_engNode.m_ecpAccessLock.WaitOne();
                m_fastCommitOn = true;
                m_currFastCommitCmnd = snd;
                m_engNode.m_ecpAccessLock.ReleaseMutex();
                m_nodeAccessLock.WaitOne();
                lockTaken =
                    m_engNode.m_servNode.m_sessCtrl.m_acquireCmndQueueAccessLock();
                m_engNode.m_servNode.m_sessCtrl.m_startNewCmnd(cmd,
                    m_engNode.m_servNode.m_socketSession);
                m_engNode.m_servNode.m_sessCtrl.m_releaseCmndQueueAccessLock(
                    lockTaken);
            }
            catch (Exception exception)
            {
                if ((m_engNode != null) && (m_engNode.m_servNode != null))
                {
                    m_engNode.m_servNode.m_sessCtrl.m_releaseCmndQueueAccessLock(
                        lockTaken);
                }

                m_currFastCommitCmnd = 0;
                m_fastCommitOn = false;
                throw new Exception(exception.Message);
            }
        }
    }
}
