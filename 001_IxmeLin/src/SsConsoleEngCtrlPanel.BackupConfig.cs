/*
 * Lets the engine control panel save, list and select engine backup configs, and highlights the
 * default zone set or default zone in the zone tree as the user moves through it with the
 * keyboard. Each button handler disables its button, checks a fixed chain of preconditions, builds
 * an SsPacket request and hands it to the session controller while holding the command queue lock.
 * The matching _ssComplete method checks the finished command's status, logs the outcome and
 * re-enables the button. For the list request, the parsed reply reaches the combo box through
 * BeginInvoke. Any failed precondition instead releases the lock, re-enables the button, logs the
 * message and shows it.
 */
using System;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Drawing;
using SimSANs_v4_Common;

namespace IxmeLin
{
    public partial class SsConsoleEngCtrlPanel : System.Windows.Forms.Form
    {
        /// <summary>
        /// Keeps at most one highlighted node in prevSelectedZoneNode, so each key release first
        /// undoes the last highlight and then decides whether the new selection gets one.
        /// </summary>
        private void treeView_zone_zoneSetList_KeyUp(object sender, KeyEventArgs e)
        {
            // With no selection nothing changes, not even the previous highlight.
            if (treeView_zone_zoneSetList.SelectedNode == null) return;

            // restore the preivously highlighted zone member
            if (prevSelectedZoneNode != null)
            {
                // Resets the old node to the normal window colour and regular 8.25pt Courier New
                // before anything else is highlighted.
                prevSelectedZoneNode.BackColor = System.Drawing.SystemColors.Window;
                prevSelectedZoneNode.NodeFont = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            }

            TreeNode curSelectedNode = treeView_zone_zoneSetList.SelectedNode;
            // The match is on the node's Name key, not its displayed text.
            if (treeView_zone_zoneSetList.SelectedNode.Name == "node_zone_defaultZoneSet")
            {
                // highlight the default zone set

                curSelectedNode.BackColor = System.Drawing.Color.Yellow;
                curSelectedNode.NodeFont = new System.Drawing.Font("Courier New", 8.25F, ((System.Drawing.FontStyle)((System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Italic))), System.Drawing.GraphicsUnit.Point, ((byte)(0)));
                // Remembered so the next key release can undo this highlight.
                prevSelectedZoneNode = curSelectedNode;

                // clear "zone members" tree
                treeView_zone_zoneMem.Nodes.Clear();
            }
            else if (treeView_zone_zoneSetList.SelectedNode.Name == "node_zone_defaultZone")
            {
                // highlight the default zone

                curSelectedNode.BackColor = System.Drawing.Color.Yellow;
                curSelectedNode.NodeFont = new System.Drawing.Font("Courier New", 8.25F, ((System.Drawing.FontStyle)((System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Italic))), System.Drawing.GraphicsUnit.Point, ((byte)(0)));
                prevSelectedZoneNode = curSelectedNode;

                // For the default zone, zoning_listDefaultZoneMembers is called rather than
                // clearing the members tree as the default zone set branch does.
                zoning_listDefaultZoneMembers();
            }
            else
            {
                // always clear the default zone highlight
                prevSelectedZoneNode = null;
            }
        }

        /// <summary>
        /// The button stays disabled from here until either the catch block below or
        /// _ssCompleteSaveBackupConfig re-enables it, which blocks repeat requests while one is
        /// outstanding.
        /// </summary>
        private void button_ECP_saveBacupConfig_Click(object sender, EventArgs e)
        {
            // MethodBase.GetCurrentMethod().DeclaringType - type name of the declared method
            MethodBase currMethod = MethodBase.GetCurrentMethod();
            // Builds a prefix such as "(SsConsoleEngCtrlPanel.button_ECP_saveBacupConfig_Click) >>
            // " for the log line written in the catch block.
            String logPrefix = "(" + MethodBase.GetCurrentMethod().DeclaringType.Name + "." + currMethod.Name + ") >> ";
            // Starts false so the catch block can pass it to the release call even when the
            // exception comes before the lock was taken.
            bool hasLock = false;

            button_ECP_saveBacupConfig.Enabled = false;
            try
            {
                // check if there's a pending data refresh
                if (m_isLoadPending || m_isSavePending)
                    throw new Exception("Load/Save request in progress (" + m_isLoadPending + ", " + m_isSavePending + ")");

                // check to see if there are unsaved changes
                if (m_outstdSaveFlags > 0)
                    throw new Exception("There're changes (VSAN/Switch/Node) made not yet saved.");

                // check to see if the engine is locked
                if (!m_isEngLockedByMe)
                    throw new Exception("Engine is not locked. Please go to [Engine Control] tab and click [Lock Engine] button.");

                // The null checks come before any use of m_engNode.m_servNode, so the later checks
                // can dereference these fields.
                if (m_engNode == null)
                    throw new Exception("Engine node is null");

                if (m_engNode.m_servNode == null)
                    throw new Exception("Server node is null");

                // Both the socket's own Connected state and the server node's m_isConnected flag
                // must be true.
                if (!m_engNode.m_servNode.m_socketSession.Connected || !m_engNode.m_servNode.m_isConnected)
                    throw new Exception("Server is not connected");

                // Any state other than OFFLINE is rejected.
                if (m_engNode.m_engineState != (uint)SsEngineNode.SsEngineStateTypes.OFFLINE)
                    throw new Exception("Only offline engine can save backup config");

                if (textBox_ECP_saveBackupConfig.Text == "")
                    throw new Exception("Please type in the backup config name");

                // The character count serves both as the length sent in m_reserved_10 and as the
                // number of bytes copied into m_dummyName.
                int nameLen = textBox_ECP_saveBackupConfig.Text.Length;

                // construct a packet to request engine save a backup config
                uint newCmndId = m_engNode.m_servNode.m_sessCtrl.m_getNextCmndId();
                uint cmndType = (uint)SsPacket.SsPacketTypes.ENG_SAVE_BACKUP_CONFIG;
                uint flagType = (uint)SsPacket.SsFlagTypes.REQUEST;
                // The request carries the next command id from the session controller, the
                // console-to-agent connection type, this console's client id and the target engine
                // id.
                SsPacket req = new SsPacket(
                    newCmndId,
                    cmndType,
                    flagType,
                    SsConst.CONN_TYPE_CON2AGENT,
                    m_engNode.m_servNode.m_localConsoleClientId,
                    m_engNode.m_engineId,
                    15,
                    1);

                // The name travels in the header fields, m_reserved_10 for its length and
                // m_dummyName for its bytes, which is why m_payloadLen is set to zero.
                req.m_reserved_10 = (uint)nameLen;
                // If the converted byte array or m_dummyName is shorter than nameLen, Array.Copy
                // throws ArgumentException, which the catch block reports like any failed check.
                System.Array.Copy(SsConst.ssStringToByteArray(textBox_ECP_saveBackupConfig.Text), req.m_dummyName, nameLen);

                req.m_payloadLen = 0;
                // Called only after every field above is assigned.
                req.m_setDataIntoBuff();

                // The result is stored so the catch block can release exactly what was acquired.
                hasLock = m_engNode.m_servNode.m_sessCtrl.m_acquireCmndQueueAccessLock();

                // add it to the command queue
                m_engNode.m_servNode.m_sessCtrl.m_startNewCmnd(req, m_engNode.m_servNode.m_socketSession);

                // On success the button stays disabled; re-enabling is left to the completion
                // handler.
                m_engNode.m_servNode.m_sessCtrl.m_releaseCmndQueueAccessLock(hasLock);
            }

            // handle any exceptions and report to user
            catch (Exception err)
            {
                // Skips the release when the engine or server node is missing, because then there
                // is no session controller to call.
                if (m_engNode != null && m_engNode.m_servNode != null)
                    m_engNode.m_servNode.m_sessCtrl.m_releaseCmndQueueAccessLock(hasLock);

                // Re-enabled here because no request was queued, so no completion will arrive to
                // do it.
                button_ECP_saveBacupConfig.Enabled = true;
                m_writeLog(logPrefix + err.Message, (int)SsApp.SsAppCommon.LogLevelTypes.GENERAL);
                MessageBox.Show(err.Message);
            }
        }
        /// <summary>
        /// Re-enables the save button whatever the status is, then logs either success or the given
        /// reason.
        /// </summary>
        private void _ssCompleteSaveBackupConfig(
                SimSANs_v4_Common.SsPacket cmnd,
                byte[] buff,
                int offset,
                int maxLen,
                String reasonStr)
        {
            button_ECP_saveBacupConfig.Enabled = true;
            if (cmnd.m_status == (uint)SsPacket.SsStatusTypes.SUCCESS)
            {
                m_writeLog(
                    "engine backup config is saved", 
                    (int)SsApp.SsAppCommon.LogLevelTypes.GENERAL);
            }
            else
            {
                m_writeLog(
                    "Failed to save engine backup config (" + 
                        reasonStr + ")", 
                        (int)SsApp.SsAppCommon.LogLevelTypes.GENERAL);
                return;
            }
        }

        /// <summary>
        /// Same precondition chain as the save handler, minus the name check; the reply is handled
        /// by _ssCompleteLoadBackupConfigs.
        /// </summary>
        private void button_ECP_refreshBackupConfigList_Click(object sender, EventArgs e)
        {
            // MethodBase.GetCurrentMethod().DeclaringType - type name of the declared method
            MethodBase currMethod = MethodBase.GetCurrentMethod();
            String logPrefix = "(" + MethodBase.GetCurrentMethod().DeclaringType.Name + "." + currMethod.Name + ") >> ";
            bool hasLock = false;

            button_ECP_refreshBackupConfigList.Enabled = false;
            try
            {
                // check if there's a pending data refresh
                if (m_isLoadPending || m_isSavePending)
                    throw new Exception("Load/Save request in progress (" + m_isLoadPending + ", " + m_isSavePending + ")");

                // check to see if there are unsaved changes
                if (m_outstdSaveFlags > 0)
                    throw new Exception("There're changes (VSAN/Switch/Node) made not yet saved.");

                // check to see if the engine is locked
                if (!m_isEngLockedByMe)
                    throw new Exception("Engine is not locked. Please go to [Engine Control] tab and click [Lock Engine] button.");

                if (m_engNode == null)
                    throw new Exception("Engine node is null");

                if (m_engNode.m_servNode == null)
                    throw new Exception("Server node is null");

                if (!m_engNode.m_servNode.m_socketSession.Connected || !m_engNode.m_servNode.m_isConnected)
                    throw new Exception("Server is not connected");

                if (m_engNode.m_engineState != (uint)SsEngineNode.SsEngineStateTypes.OFFLINE)
                    throw new Exception("Only offline engine can save backup config");

                // construct a packet to request the engine's backup config list
                uint newCmndId = m_engNode.m_servNode.m_sessCtrl.m_getNextCmndId();
                // Unlike the save and use requests, no name is placed in the header.
                uint cmndType = (uint)SsPacket.SsPacketTypes.ENG_LOAD_BACKUP_CONFIG_LIST;
                uint flagType = (uint)SsPacket.SsFlagTypes.REQUEST;
                SsPacket req = new SsPacket(
                    newCmndId,
                    cmndType,
                    flagType,
                    SsConst.CONN_TYPE_CON2AGENT,
                    m_engNode.m_servNode.m_localConsoleClientId,
                    m_engNode.m_engineId,
                    15,
                    1);

                req.m_payloadLen = 0;
                req.m_setDataIntoBuff();

                // Taken only after the packet is fully built, so the lock is held just for
                // queuing.
                hasLock = m_engNode.m_servNode.m_sessCtrl.m_acquireCmndQueueAccessLock();

                // add it to the command queue
                m_engNode.m_servNode.m_sessCtrl.m_startNewCmnd(req, m_engNode.m_servNode.m_socketSession);

                // The refresh button stays disabled until the list reply is handled.
                m_engNode.m_servNode.m_sessCtrl.m_releaseCmndQueueAccessLock(hasLock);
            }

            // handle any exceptions and report to user
            catch (Exception err)
            {
                if (m_engNode != null && m_engNode.m_servNode != null)
                    m_engNode.m_servNode.m_sessCtrl.m_releaseCmndQueueAccessLock(hasLock);

                button_ECP_refreshBackupConfigList.Enabled = true;
                m_writeLog(logPrefix + err.Message, (int)SsApp.SsAppCommon.LogLevelTypes.GENERAL);
                MessageBox.Show(err.Message);
            }
        }
        /// <summary>
        /// On success the button is re-enabled either in the empty-payload branch or by
        /// _ssLoadBackupConfigList after the combo box is filled.
        /// </summary>
        private void _ssCompleteLoadBackupConfigs(
                SimSANs_v4_Common.SsPacket cmnd,
                byte[] buff,
                int offset,
                int maxLen,
                String reasonStr)
        {
            // A failed status ends the method early, so the payload below is parsed only on
            // success.
            if (cmnd.m_status == (uint)SsPacket.SsStatusTypes.SUCCESS)
            {
                m_writeLog(
                    "engine backup config list is loaded", 
                    (int)SsApp.SsAppCommon.LogLevelTypes.GENERAL);
            }
            else
            {
                // On failure the refresh button is re-enabled here; on success it is re-enabled
                // once the list is updated.
                button_ECP_refreshBackupConfigList.Enabled = true;
                m_writeLog(
                    "Failed to load backup config list (" + 
                        reasonStr + ")", 
                        (int)SsApp.SsAppCommon.LogLevelTypes.GENERAL);
                return;
            }

            // update the configuration
            if (cmnd.m_payloadLen > 0)
            {
                // Filled from the reply buffer and then passed by reference to the UI thread.
                SsLoadBackupConfigs loadBakConfHdr = new SsLoadBackupConfigs();

                // prepare the buffer
                loadBakConfHdr.m_getDataFromBuff(buff, offset + 168, maxLen - 168);

                m_writeLog(
                    "Invoke callback to load backup config list",
                    (int)SsApp.SsAppCommon.LogLevelTypes.GENERAL);

                _loadBackupConfigListCallback fa = new _loadBackupConfigListCallback(this._ssLoadBackupConfigList);
                // BeginInvoke queues the update onto the form's UI thread and returns at once
                // without waiting for the combo box to be filled.
                this.BeginInvoke(fa, new object[1] { loadBakConfHdr });
            }
            else
            {
                // no payload: no backup config
                comboBox_ECP_backupConfigList.Items.Clear();
                // A reply with zero payload means no backup configs, so the list is emptied and
                // the button is re-enabled here.
                button_ECP_refreshBackupConfigList.Enabled = true;
            }
        }
        /// <summary>
        /// Clears first so that repeated refreshes replace the entries rather than appending
        /// duplicates; entries are added in the order they appear in m_bakConfs.
        /// </summary>
        private void _ssLoadBackupConfigList(SimSANs_v4_Common.SsLoadBackupConfigs loadBakConfHdr)
        {
            comboBox_ECP_backupConfigList.Items.Clear();

            for (int i = 0; i < loadBakConfHdr.m_bakConfs.Count; i++)
            {
                // Each element is cast to SsBackConfigEntry, and only its m_szName is shown in the
                // combo box.
                SsBackConfigEntry thisEntry = (SsBackConfigEntry)loadBakConfHdr.m_bakConfs[i];
                comboBox_ECP_backupConfigList.Items.Add(thisEntry.m_szName);
            }

            // Closes the refresh cycle that started when the button was disabled in its click
            // handler.
            button_ECP_refreshBackupConfigList.Enabled = true;
        }

        /// <summary>
        /// Re-enables the use button whatever the status is, then logs either success or the given
        /// reason.
        /// </summary>
        private void _ssCompleteUseSelectedBackupConfig(
            SimSANs_v4_Common.SsPacket cmnd,
            byte[] buff,
            int offset,
            int maxLen,
            String reasonStr)
        {
            button_ECP_useSelectedBackupConfig.Enabled = true;
            if (cmnd.m_status == (uint)SsPacket.SsStatusTypes.SUCCESS)
            {
                m_writeLog(
                    "engine backup config is selected",
                    (int)SsApp.SsAppCommon.LogLevelTypes.GENERAL);
            }
            else
            {
                m_writeLog(
                    "Failed to select engine backup config (" +
                        reasonStr + ")",
                        (int)SsApp.SsAppCommon.LogLevelTypes.GENERAL);
                return;
            }
        }
        /// <summary>
        /// Same flow as the save handler, but the name comes from the combo box text and the packet
        /// type is ENG_USE_SELECTED_BACKUP_CONFIG.
        /// </summary>
        private void button_ECP_useSelectedBackupConfig_Click(object sender, EventArgs e)
        {
            // MethodBase.GetCurrentMethod().DeclaringType - type name of the declared method
            MethodBase currMethod = MethodBase.GetCurrentMethod();
            String logPrefix = "(" + MethodBase.GetCurrentMethod().DeclaringType.Name + "." + currMethod.Name + ") >> ";
            bool hasLock = false;

            button_ECP_useSelectedBackupConfig.Enabled = false;
            try
            {
                // check if there's a pending data refresh
                if (m_isLoadPending || m_isSavePending)
                    throw new Exception("Load/Save request in progress (" + m_isLoadPending + ", " + m_isSavePending + ")");

                // check to see if there are unsaved changes
                if (m_outstdSaveFlags > 0)
                    throw new Exception("There're changes (VSAN/Switch/Node) made not yet saved.");

                // check to see if the engine is locked
                if (!m_isEngLockedByMe)
                    throw new Exception("Engine is not locked. Please go to [Engine Control] tab and click [Lock Engine] button.");

                if (m_engNode == null)
                    throw new Exception("Engine node is null");

                if (m_engNode.m_servNode == null)
                    throw new Exception("Server node is null");

                if (!m_engNode.m_servNode.m_socketSession.Connected || !m_engNode.m_servNode.m_isConnected)
                    throw new Exception("Server is not connected");

                if (m_engNode.m_engineState != (uint)SsEngineNode.SsEngineStateTypes.OFFLINE)
                    throw new Exception("Only offline engine can save backup config");
                
                // An empty combo box text is rejected before any packet is built.
                if (comboBox_ECP_backupConfigList.Text == "")
                    throw new Exception("Please select a config name from the list");

                // As in the save handler, this length is used both for m_reserved_10 and for the
                // byte copy into m_dummyName.
                int nameLen = comboBox_ECP_backupConfigList.Text.Length;

                // construct a packet to request engine use the selected backup config
                uint newCmndId = m_engNode.m_servNode.m_sessCtrl.m_getNextCmndId();
                uint cmndType = (uint)SsPacket.SsPacketTypes.ENG_USE_SELECTED_BACKUP_CONFIG;
                uint flagType = (uint)SsPacket.SsFlagTypes.REQUEST;
                SsPacket req = new SsPacket(
                    newCmndId,
                    cmndType,
                    flagType,
                    SsConst.CONN_TYPE_CON2AGENT,
                    m_engNode.m_servNode.m_localConsoleClientId,
                    m_engNode.m_engineId,
                    15,
                    1);

                // If the converted name or m_dummyName is shorter than nameLen, the copy on the
                // next line throws and the catch block reports it.
                req.m_reserved_10 = (uint)nameLen;
                System.Array.Copy(SsConst.ssStringToByteArray(comboBox_ECP_backupConfigList.Text), req.m_dummyName, nameLen);

                req.m_payloadLen = 0;
                req.m_setDataIntoBuff();

                hasLock = m_engNode.m_servNode.m_sessCtrl.m_acquireCmndQueueAccessLock();

                // add it to the command queue
                m_engNode.m_servNode.m_sessCtrl.m_startNewCmnd(req, m_engNode.m_servNode.m_socketSession);

                // The use button stays disabled until _ssCompleteUseSelectedBackupConfig runs.
                m_engNode.m_servNode.m_sessCtrl.m_releaseCmndQueueAccessLock(hasLock);
            }

            // handle any exceptions and report to user
            catch (Exception err)
            {
                // The same guarded release as in the other handlers, so a failure before the lock
                // was acquired passes hasLock as false.
                if (m_engNode != null && m_engNode.m_servNode != null)
                    m_engNode.m_servNode.m_sessCtrl.m_releaseCmndQueueAccessLock(hasLock);

                button_ECP_useSelectedBackupConfig.Enabled = true;
                m_writeLog(logPrefix + err.Message, (int)SsApp.SsAppCommon.LogLevelTypes.GENERAL);
                MessageBox.Show(err.Message);
            }
        }

        /// <summary>
        /// When disposing is true, the components container is disposed before the base form; when
        /// it is false, only the base class is called.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
