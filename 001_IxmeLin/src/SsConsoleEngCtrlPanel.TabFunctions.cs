/*
 * Backs three tabs of the engine control panel form: highlighting in the trace detail tree, the
 * name server tab, and lookups plus GUI resets for the node tab. The name server flow is a round
 * trip. The refresh click disables the tab and queues a collect command with the engine through
 * the server session. snsLoad_completeCollectSnsData then parses the reply into m_snsData and uses
 * BeginInvoke to run snsLoad_showSnsData, which fills the VSAN list and the grid. The
 * prevSelected* fields remember which tree node was last restyled so its look can be undone on the
 * next selection. The node lookups scan SsAllSanNodes linearly and return null when nothing
 * matches.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Net.Sockets;


using System.IO.Compression;

using System.Reflection;

using System.Diagnostics;

using SimSANs_v4_Common;


namespace IxmeLin
{
	public partial class SsConsoleEngCtrlPanel : System.Windows.Forms.Form
	{
        #region Trace Tab Functions
        /// <summary>
        /// Runs on key up, so arrow-key moves in the detail tree also move the highlight. The last
        /// highlighted node gets its normal look back, then the new selection is drawn bold italic,
        /// blue on yellow. If an entry is also selected in treeView_trace_entry, the matching hex
        /// and ASCII bytes are highlighted too.
        /// </summary>
        private void treeView_trace_detail_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            // With no selection, the method returns early and the previous highlight stays as it
            // is.
            if (treeView_trace_detail.SelectedNode == null) return;

            if (prevSelectedTraceItemNode != null)
            {
                prevSelectedTraceItemNode.ForeColor = System.Drawing.SystemColors.WindowText;
                prevSelectedTraceItemNode.BackColor = Color.FromArgb(192, 192, 255);
                prevSelectedTraceItemNode.NodeFont = new Font("Courier New", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((System.Byte)(0)));
            }
            // This cast assumes every node in the detail tree is an SsTraceItemNode; any other
            // node type throws InvalidCastException.
            SsTraceItemNode selTraceItemNode = (SsTraceItemNode)treeView_trace_detail.SelectedNode;
            // The node is remembered before it is restyled, so the next key press can restore it.
            prevSelectedTraceItemNode = selTraceItemNode;
            selTraceItemNode.ForeColor = Color.Blue;
            selTraceItemNode.BackColor = Color.Yellow;
            selTraceItemNode.NodeFont = new Font("Courier New", 8.25F, FontStyle.Bold | FontStyle.Italic, GraphicsUnit.Point, ((System.Byte)(0))); ;

            // A null SelectedNode casts to null and skips the hex highlighting.
            SsTraceEntryNode selTraceEntryNode = (SsTraceEntryNode)treeView_trace_entry.SelectedNode;
            if (selTraceEntryNode != null)
            {
                this.traceCommon_highLightHexAscii(selTraceEntryNode, selTraceItemNode);
            }
        }
        #endregion

        #region Name Server Tab Functions
        /// <summary>
        /// Resets the tab's controls to an empty state but leaves m_snsData in place.
        /// </summary>
        void snsCommon_initSnsGui()
        {
            comboBox_sns_vsanList.Items.Clear();
            label_sns_vsanVlanSelected.Text = "No VSAN selected";
            button_sns_refresh.Enabled = true;
            dataGridView_sns_nodeList.Rows.Clear();
            
        }

        /// <summary>
        /// The three controls are toggled together so the user cannot pick a VSAN or refresh while
        /// a request is outstanding.
        /// </summary>
        void snsCommon_enableDisableControls(bool enable)
        {
            comboBox_sns_vsanList.Enabled = enable;
            button_sns_refresh.Enabled = enable;
            dataGridView_sns_nodeList.Enabled = enable;
        }

        /// <summary>
        /// Each check throws with its own message, and the exception text reaches the user through
        /// button_sns_refresh_Click. Once the command is queued, the method returns without waiting
        /// for a reply.
        /// </summary>
        void snsCommon_issueCollectSnsDataCmnd()
        {
            MethodBase me = MethodInfo.GetCurrentMethod();
            string logStr = "(SsConsoleEngCtrlPanel." + me.Name + ") >> ";
            bool acqLock = false;

            try
            {
                // The order of the checks matters: m_engNode is tested before its m_servNode, and
                // m_servNode before its socket, so each dereference is guarded by the check before
                // it.
                if (!m_isEngLockedByMe)
                {
                    throw new Exception("Engine is not locked");
                }

                // Engine states 0 and 2 are both rejected with the same offline-or-paused message.
                if (m_engState == 0 || m_engState == 2)
                {
                    throw new Exception("Engine is offline or paused. Please launch engine.");
                }

                if (m_engNode == null)
                {
                    throw new Exception("Engine node is null");
                }

                if (m_engNode.m_servNode == null)
                {
                    throw new Exception("Server node is null");
                }

                // The command goes ahead only when both the socket and the server node's own flag
                // report a connection.
                if (!m_engNode.m_servNode.m_socketSession.Connected || !m_engNode.m_servNode.m_isConnected)
                {
                    throw new Exception("Server is not connected");
                }

                // The session controller hands out the command id, so each request gets the next
                // id in its sequence.
                uint cmndId = m_engNode.m_servNode.m_sessCtrl.m_getNextCmndId();
                uint cmndContext = 26;
                uint cmndMode = 1;
                // The numeric header fields are fixed literals passed to the SsPacket constructor
                // as they are.
                SsPacket cmnd = new SsPacket(cmndId, cmndContext, 1, cmndMode,
                    m_engNode.m_servNode.m_localConsoleClientId, m_engNode.m_engineId,
                    15,
                    1);
                // The request carries only a header. m_payloadLen must be set before
                // m_setDataIntoBuff writes the fields into the packet buffer.
                cmnd.m_payloadLen = 0;
                cmnd.m_setDataIntoBuff();

                // Push it into commands queue
                acqLock = m_engNode.m_servNode.m_sessCtrl.m_acquireCmndQueueAccessLock();
                // m_startNewCmnd runs between acquire and release, so access to the command queue
                // is serialized with other holders of that lock.
                m_engNode.m_servNode.m_sessCtrl.m_startNewCmnd(cmnd, m_engNode.m_servNode.m_socketSession);
                m_engNode.m_servNode.m_sessCtrl.m_releaseCmndQueueAccessLock(acqLock);
            }
            catch (Exception excp)
            {
                // The null guards keep the catch block from throwing a NullReferenceException of
                // its own. acqLock stays false if the failure happened before the lock was taken.
                if (m_engNode != null && m_engNode.m_servNode != null)
                    m_engNode.m_servNode.m_sessCtrl.m_releaseCmndQueueAccessLock(acqLock);
                // Callers receive a new exception that carries only the original message.
                throw new Exception(excp.Message);
            }
        }

        /// <summary>
        /// The controls are disabled before sending so a second click cannot queue another request.
        /// On success they stay disabled until the completion path re-enables them; on failure they
        /// are re-enabled here.
        /// </summary>
        void button_sns_refresh_Click(object sender, System.EventArgs e)
        {
            MethodBase me = MethodInfo.GetCurrentMethod();
            string logStr = "(" + me.Name + ") >> ";
            try
            {
                snsCommon_enableDisableControls(false);
                snsCommon_issueCollectSnsDataCmnd();
            }
            catch (Exception excp)
            {
                MessageBox.Show("Unable to send request to get name server database. Reason:" + excp.Message);
                snsCommon_enableDisableControls(true);
            }
        }

        /// <summary>
        /// Completion handler for the collect request. A nonzero status is logged, shown to the
        /// user, and re-enables the controls. A good reply with payload is parsed and handed to the
        /// UI through BeginInvoke.
        /// </summary>
        void snsLoad_completeCollectSnsData(SsPacket cmnd, byte[] buff, int offset, int maxLen, string reasonStr)
        {
            if (cmnd.m_status != 0)
            {
                this.m_writeLog("Failed to collect sns data (" + reasonStr + ")", 0);
                MessageBox.Show("Failed to collect sns data (" + reasonStr + ")");
                snsCommon_enableDisableControls(true);
                return;
            }
            else
            {
                this.m_writeLog("Collect sns data completed, payload " + cmnd.m_payloadLen, 0);
            }
            // With an empty payload, the controls are turned back on here, since
            // snsLoad_showSnsData is not called.
            if (cmnd.m_payloadLen > 0)
            {
                SsAllVsanNameServ snsData = new SsAllVsanNameServ();
                // Parsing skips a fixed 168 bytes past offset and shrinks the length by the same
                // amount. For example, offset 0 with maxLen 1000 starts at byte 168 with 832 bytes
                // available.
                int dataOffset = offset + 168;
                snsData.m_getDataFromBuff(buff, dataOffset, maxLen - 168);
                // m_snsData is stored before BeginInvoke so that snsLoad_showSnsData reads the new
                // data.
                this.m_snsData = snsData;
                this.m_writeLog("Invoke callback to load sns data", 0);
                // BeginInvoke posts the delegate to the form's thread and returns without waiting,
                // so all grid and combo changes happen on the UI thread.
                this.BeginInvoke(new _collectSnsDataCallback(snsLoad_showSnsData));
            }
            else
            {
                snsCommon_enableDisableControls(true);
            }
        }

        /// <summary>
        /// Clears the grid, then finds the first VSAN whose id equals the combo text and writes one
        /// row per entry. Duplicate VSAN ids after the first are never shown.
        /// </summary>
        void snsLoad_showSelectedVsanSnsTable()
        {
            dataGridView_sns_nodeList.Rows.Clear();

            // With no data or an empty combo text, the grid stays empty and the label keeps its
            // old text.
            if (m_snsData != null && comboBox_sns_vsanList.Text != "")
            {
                // Combo text that is not an integer throws FormatException here.
                int selectedVsan = Convert.ToInt32(comboBox_sns_vsanList.Text);

                for (int i = 0; i < m_snsData.m_vsans.Count; i++)
                {
                    SsOneVsanSns oneSns = (SsOneVsanSns)m_snsData.m_vsans[i];
                    if (oneSns.m_vsanId == selectedVsan)
                    {
                        label_sns_vsanVlanSelected.Text = "Selected VSAN " + oneSns.m_vsanId + " / VLAN " + oneSns.m_vlanId + " (Number of Fabric Devices: " + oneSns.m_sns.Count + ")";

                        for (int j = 0; j < oneSns.m_sns.Count; j++)
                        {
                            SsOneSnsEntry oneSnsEntry = (SsOneSnsEntry)oneSns.m_sns[j];
                            // Each row is inserted empty at position j and its cells are then set
                            // by column index, so the grid needs at least 13 columns.
                            dataGridView_sns_nodeList.Rows.Insert(j, new Object[] { });
                            // Column 0 shows the zero-based row position, not a value from the
                            // entry.
                            dataGridView_sns_nodeList[0, j].Value = j;
                            dataGridView_sns_nodeList[1, j].Value = oneSnsEntry.m_swIdx;
                            dataGridView_sns_nodeList[2, j].Value = oneSnsEntry.m_domain;
                            dataGridView_sns_nodeList[3, j].Value = oneSnsEntry.m_phyPort;
                            // Formatted as six upper-case hex digits; for example, 0xAB becomes
                            // "0000AB" and 0x010203 becomes "010203".
                            dataGridView_sns_nodeList[4, j].Value = oneSnsEntry.m_portId.ToString("X6");
                            // Only the value 1 shows NPIV; any other value shows PHY.
                            dataGridView_sns_nodeList[5, j].Value = ((oneSnsEntry.m_isNpiv == 1) ? "NPIV" : "PHY");
                            // Only the value 1 shows Tgt; any other value shows Init.
                            dataGridView_sns_nodeList[6, j].Value = ((oneSnsEntry.m_func == 1) ? "Tgt" : "Init");
                            // Every row shows FCP, whatever the entry holds.
                            dataGridView_sns_nodeList[7, j].Value = "FCP";
                            dataGridView_sns_nodeList[8, j].Value = oneSnsEntry.m_szWwpn;
                            dataGridView_sns_nodeList[9, j].Value = oneSnsEntry.m_szWwnn;
                            dataGridView_sns_nodeList[10, j].Value = oneSnsEntry.m_szMac;
                            dataGridView_sns_nodeList[11, j].Value = oneSnsEntry.m_szFabWwn;
                            dataGridView_sns_nodeList[12, j].Value = oneSnsEntry.m_szSymName;
                        }
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Runs on the UI thread after a successful collect. The tab is re-enabled and then
        /// cleared. Refresh and the combo stay off while the list is rebuilt and are switched back
        /// on at the end, including when there are no VSANs.
        /// </summary>
        void snsLoad_showSnsData()
        {
            this.snsCommon_enableDisableControls(true);
            snsCommon_initSnsGui();
            button_sns_refresh.Enabled = false;
            comboBox_sns_vsanList.Enabled = false;

            if (m_snsData != null && m_snsData.m_vsans.Count > 0)
            {
                for (int i = 0; i < m_snsData.m_vsans.Count; i++)
                {
                    SsOneVsanSns oneSns = (SsOneVsanSns)m_snsData.m_vsans[i];
                    comboBox_sns_vsanList.Items.Add(oneSns.m_vsanId.ToString());

                    // The first VSAN becomes the combo text, so the table below opens on that
                    // VSAN.
                    if (i == 0)
                    {
                        comboBox_sns_vsanList.Text = oneSns.m_vsanId.ToString();
                    }
                }
                snsLoad_showSelectedVsanSnsTable();
            }
            comboBox_sns_vsanList.Enabled = true;
            button_sns_refresh.Enabled = true;
        }

        /// <summary>
        /// Redraws the grid for the chosen VSAN, with refresh and the combo disabled during the
        /// redraw.
        /// </summary>
        private void comboBox_sns_vsanList_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            button_sns_refresh.Enabled = false;
            comboBox_sns_vsanList.Enabled = false;
            snsLoad_showSelectedVsanSnsTable();
            comboBox_sns_vsanList.Enabled = true;
            button_sns_refresh.Enabled = true;
        }
        #endregion

        #region Node Tab Functions
        /// <summary>
        /// The two root nodes are created and added to the tree only once. Every call clears their
        /// children, so a reload starts from two empty roots.
        /// </summary>
        void nodeCommon_initAndResetRootNodes()
        {
            if (m_nodeListHostRoot == null)
            {
                m_nodeListHostRoot = new SsSanNodeTreeNode("Client Hosts",
                    1000, null, null, -1, 1,
                    0);
                m_nodeListHostRoot.Text = m_nodeListHostRoot.m_itemName;
                treeView_node_nodeList.Nodes.Add(m_nodeListHostRoot);
            }
            m_nodeListHostRoot.Nodes.Clear();

            if (m_nodeListDevRoot == null)
            {
                m_nodeListDevRoot = new SsSanNodeTreeNode("Storage Devices",
                    2000, null, null, -1, 2,
                    0);
                m_nodeListDevRoot.Text = m_nodeListDevRoot.m_itemName;
                treeView_node_nodeList.Nodes.Add(m_nodeListDevRoot);
            }
            m_nodeListDevRoot.Nodes.Clear();
        }

        /// <summary>
        /// Switches the node config controls as a group. The power on and power off buttons are
        /// disabled in either case, and the add-node combo text is always cleared. Enabling also
        /// empties the count fields, the value field and the options list.
        /// </summary>
        void nodeCommon_enableDisableSanNodeConfig(bool enable)
        {
            button_node_addNode.Enabled = enable;
            button_node_cloneNode.Enabled = enable;
            button_node_delNode.Enabled = enable;
            button_node_undo.Enabled = enable;
            button_node_powerOff.Enabled = false;
            button_node_powerOn.Enabled = false;
            textBox_node_cloneCnt.Enabled = enable;
            textBox_node_adaptCnt.Enabled = enable;
            textBox_node_adaptPortCnt.Enabled = enable;

            comboBox_node_addNode.Enabled = enable;
            comboBox_node_addNode.Text = "";

            textBox_node_itemValue.Enabled = enable;
            listBox_node_itemOptions.Enabled = enable;
            button_node_addItem.Enabled = enable;
            button_node_delItem.Enabled = enable;
            button_node_setItem.Enabled = enable;
            button_node_undoItem.Enabled = enable;

            button_node_commitChanges.Enabled = (enable);
            button_node_cancelChanges.Enabled = (enable);

            if (enable)
            {
                this.textBox_node_adaptCnt.Text = "";
                this.textBox_node_adaptPortCnt.Text = "";
                this.textBox_node_cloneCnt.Text = "";
                this.textBox_node_itemValue.Text = "";
                this.listBox_node_itemOptions.Items.Clear();
            }
        }

        /// <summary>
        /// Brings the node tab back to its idle state. Both trees are emptied, the last highlighted
        /// nodes get their own colors back and are forgotten, the selection is reset to -1 and 0,
        /// and config mode is switched off.
        /// </summary>
        void nodeCommon_initSanNodeGui()
        {
            nodeCommon_initAndResetRootNodes();

            //First remove children of the current node
            treeView_node_attrList.Nodes.Clear();

            if (prevSelectedNodeListNode != null)
            {
                //Set the color char color same as of the parent
                prevSelectedNodeListNode.ForeColor = prevSelectedNodeListNode.m_foreColor;
                //Reset the back color
                prevSelectedNodeListNode.BackColor = SystemColors.Window;
                prevSelectedNodeListNode.NodeFont = new Font("Courier New", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((System.Byte)(0)));
            }

            if (prevSelectedAttrListNode != null)
            {
                //Set the color char color same as of the parent
                prevSelectedAttrListNode.ForeColor = prevSelectedAttrListNode.m_foreColor;
                //Reset the back color
                prevSelectedAttrListNode.BackColor = SystemColors.Window;
                prevSelectedAttrListNode.NodeFont = new Font("Courier New", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((System.Byte)(0)));
            }
            prevSelectedNodeListNode = null;
            prevSelectedAttrListNode = null;

            selectedNodeEntity = -1;
            selectedNodeEntityType = 0;
            label_node_selectedNode.Text = "Selected Node:";
            textBox_node_itemName.Text = "";
            // Only bit 16 is cleared; for example, flags 0x13 become 0x03.
            m_outstdSaveFlags &= (~16u);
            m_isConfNodeOptionOn = false;
            button_node_confOff.BackColor = SystemColors.Control;
            button_node_confOff.Enabled = false;
            nodeCommon_enableDisableSanNodeConfig(false);
            // In the idle state the Config On button is shown yellow and enabled, and Config Off
            // is disabled.
            button_node_confOn.BackColor = Color.Yellow;
            button_node_confOn.Enabled = true;
            label_node_confOnOff.Text = "Config Node Option OFF";
        }

        /// <summary>
        /// Resets the GUI first so nodeLoad_loadSanNodeList fills empty roots, then hides the item
        /// config panel if it is showing.
        /// </summary>
        void nodeCommon_reloadCurrentData()
        {
            // Load nodes related configuration
            nodeCommon_initSanNodeGui();
            nodeLoad_loadSanNodeList(m_nodeData);

            if (panel_node_configItem.Visible == true)
            {
                panel_node_configItem.Visible = false;
            }
        }

        /// <summary>
        /// Returns the first node whose index and type both match, or null. A null nodeData throws
        /// NullReferenceException.
        /// </summary>
        SsOneNode nodeCommon_getNodeEntity(int nodeIdx, int entityType, SsAllSanNodes nodeData)
        {
            for (int i = 0; i < nodeData.m_nodes.Count; i++)
            {
                SsOneNode node = (SsOneNode)nodeData.m_nodes[i];
                if (node.m_nodeIdx == nodeIdx && node.m_nodeType == entityType)
                {
                    return node;
                }
            }
            return null;
        }

        /// <summary>
        /// Adapter and port are picked by position. An index out of range breaks the scan and
        /// returns null, even if a later node has the same index and type; for example, adaptIdx 2
        /// on a node with two adapters gives null.
        /// </summary>
        SsOneNodeAdaptPort nodeCommon_getPortData(int nodeIdx, int adaptIdx, int portIdx, int entityType, SsAllSanNodes nodeData)
        {
            for (int i = 0; i < nodeData.m_nodes.Count; i++)
            {
                SsOneNode node = (SsOneNode)nodeData.m_nodes[i];
                if (node.m_nodeIdx == nodeIdx && node.m_nodeType == entityType)
                {
                    if (adaptIdx < 0 || adaptIdx >= node.m_adapters.Count) break;

                    SsOneNodeAdapt adapt = (SsOneNodeAdapt)node.m_adapters[adaptIdx];
                    if (portIdx < 0 || portIdx >= adapt.m_ports.Count) break;

                    SsOneNodeAdaptPort port = (SsOneNodeAdaptPort)adapt.m_ports[portIdx];
                    return port;
                }
            }
            return null;
        }

        /// <summary>
        /// Same search as the port lookup, stopping at the adapter; an out-of-range position gives
        /// null.
        /// </summary>
        SsOneNodeAdapt nodeCommon_getAdaptData(int nodeIdx, int adaptIdx, int entityType, SsAllSanNodes nodeData)
        {
            for (int i = 0; i < nodeData.m_nodes.Count; i++)
            {
                SsOneNode node = (SsOneNode)nodeData.m_nodes[i];
                if (node.m_nodeIdx == nodeIdx && node.m_nodeType == entityType)
                {
                    if (adaptIdx < 0 || adaptIdx >= node.m_adapters.Count) break;

                    SsOneNodeAdapt adapt = (SsOneNodeAdapt)node.m_adapters[adaptIdx];
                    return adapt;
                }
            }
            return null;
        }

        /// <summary>
        /// Picks the I/O generator by position in the first matching node; an out-of-range position
        /// gives null.
        /// </summary>
        SsOneNodeIoGen nodeCommon_getIoGenData(int nodeIdx, int ioGenIdx, int entityType, SsAllSanNodes nodeData)
        {
            for (int i = 0; i < nodeData.m_nodes.Count; i++)
            {
                SsOneNode node = (SsOneNode)nodeData.m_nodes[i];
                if (node.m_nodeIdx == nodeIdx && node.m_nodeType == entityType)
                {
                    if (ioGenIdx < 0 || ioGenIdx >= node.m_ioGens.Count) break;

                    SsOneNodeIoGen ioGen = (SsOneNodeIoGen)node.m_ioGens[ioGenIdx];
                    return ioGen;
                }
            }
            return null;
        }

        /// <summary>
        /// Picks the backend by position in the first matching node; an out-of-range position gives
        /// null.
        /// </summary>
        SsOneNodeBackend nodeCommon_getBackendData(int nodeIdx, int backendIdx, int entityType, SsAllSanNodes nodeData)
        {
            for (int i = 0; i < nodeData.m_nodes.Count; i++)
            {
                SsOneNode node = (SsOneNode)nodeData.m_nodes[i];
                if (node.m_nodeIdx == nodeIdx && node.m_nodeType == entityType)
                {
                    if (backendIdx < 0 || backendIdx >= node.m_backends.Count) break;

                    SsOneNodeBackend backend = (SsOneNodeBackend)node.m_backends[backendIdx];
                    return backend;
                }
            }
            return null;
        }

        /// <summary>
        /// Clients are matched by m_hostId, not by position. If the node exists but no client has
        /// that id, the scan stops and returns null.
        /// </summary>
        SsOneNodeClient nodeCommon_getClientData(int nodeIdx, int hostId, int entityType, SsAllSanNodes nodeData)
        {
            for (int i = 0; i < nodeData.m_nodes.Count; i++)
            {
                SsOneNode node = (SsOneNode)nodeData.m_nodes[i];
                if (node.m_nodeIdx == nodeIdx && node.m_nodeType == entityType)
                {
                    for (int j = 0; j < node.m_clients.Count; j++)
                    {
                        SsOneNodeClient client = (SsOneNodeClient)node.m_clients[j];
                        if (client.m_hostId == hostId)
                        {
                            return client;
                        }
                    }
                    break;
                }
            }

            return null;
        }

        /// <summary>
        /// Devices are matched by m_osDevId within the first matching node; if none matches, the
        /// result is null.
        /// </summary>
        SsOneNodeScsiDev nodeCommon_getScsiDevData(int nodeIdx, int osDevId, int entityType, SsAllSanNodes nodeData)
        {
            for (int i = 0; i < nodeData.m_nodes.Count; i++)
            {
                SsOneNode node = (SsOneNode)nodeData.m_nodes[i];
                if (node.m_nodeIdx == nodeIdx && node.m_nodeType == entityType)
                {
                    for (int j = 0; j < node.m_scsiDevs.Count; j++)
                    {
                        SsOneNodeScsiDev scsiDev = (SsOneNodeScsiDev)node.m_scsiDevs[j];
                        if (scsiDev.m_osDevId == osDevId)
                        {
                            return scsiDev;
                        }
                    }
                    break;
                }
            }

            return null;
        }

        /// <summary>
        /// Only nodes of type 2 are searched. The first 8 bytes of each device's m_devWwid are
        /// formatted with SsConst.ssWwnToString and compared as exact strings with wwnStr. On the
        /// first match, 16 bytes are copied into wwid, so both arrays need at least 16 bytes.
        /// </summary>
        bool nodeCommon_getDevWwidByWwn(string wwnStr, byte[] wwid, SsAllSanNodes nodeData)
        {
            for (int i = 0; i < nodeData.m_nodes.Count; i++)
            {
                SsOneNode node = (SsOneNode)nodeData.m_nodes[i];
                if (node.m_nodeType == 2)
                {
                    for (int j = 0; j < node.m_scsiDevs.Count; j++)
                    {
                        SsOneNodeScsiDev scsiDev = (SsOneNodeScsiDev)node.m_scsiDevs[j];
                        byte[] wwnn_nm = new byte[8];

                        Array.Copy(scsiDev.m_devWwid, 0, wwnn_nm, 0, 8);
                        string wwnn_nm_str = SsConst.ssWwnToString(wwnn_nm);
                        if (wwnn_nm_str == wwnStr)
                        {
                            Array.Copy(scsiDev.m_devWwid, wwid, 16);
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Uses the same match as nodeCommon_getDevWwidByWwn but returns the device and writes the
        /// owning node index to nodeIdx. nodeIdx is left unchanged when nothing matches.
        /// </summary>
        SsOneNodeScsiDev nodeCommon_getTgtDevByWwn(string wwnStr, SsAllSanNodes nodeData, ref int nodeIdx)
        {
            for (int i = 0; i < nodeData.m_nodes.Count; i++)
            {
                SsOneNode node = (SsOneNode)nodeData.m_nodes[i];
                if (node.m_nodeType == 2)
                {
                    for (int j = 0; j < node.m_scsiDevs.Count; j++)
                    {
                        SsOneNodeScsiDev scsiDev = (SsOneNodeScsiDev)node.m_scsiDevs[j];
                        byte[] wwnn_nm = new byte[8];

                        Array.Copy(scsiDev.m_devWwid, 0, wwnn_nm, 0, 8);
                        string wwnn_nm_str = SsConst.ssWwnToString(wwnn_nm);
                        if (wwnn_nm_str == wwnStr)
                        {
                            nodeIdx = (int)node.m_nodeIdx;
                            return scsiDev;
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// The LUN is the count of attachments for hostId met before the target device, walking
        /// devices and their attachments in order, and every matching attachment adds one. For
        /// example, with devices 5 and 9 attached to host 3 and device 7 not attached, devId 9
        /// gives 1. devId 7 gives -1 because device 7 has no attachment for host 3.
        /// </summary>
        int nodeCommon_getLunByClientAtt(int hostId, int devId, SsOneNode devNode)
        {
            int lun = 0;
            for (int j = 0; j < devNode.m_scsiDevs.Count; j++)
            {
                SsOneNodeScsiDev tgtDev = (SsOneNodeScsiDev)devNode.m_scsiDevs[j];
                for (int k = 0; k < tgtDev.m_clientAtt.Count; k++)
                {
                    SsOneNodeScsiDevClientAtt clientAtt = (SsOneNodeScsiDevClientAtt)tgtDev.m_clientAtt[k];
                    if (clientAtt.m_hostId == hostId)
                    {
                        if (devId == tgtDev.m_osDevId)
                            return lun;

                        lun++;
                    }
                }
            }
            return -1;
        }
        
        #endregion
    }


}
