/*
 * Drives the engine control panel's exchanges with a server. Click handlers and helper methods
 * check the panel's pending flags and the connection, then build an SsPacket whose payload is
 * serialized 168 bytes into its transmit buffer. The packet is queued on the server node's session
 * control while its command-queue lock is held. The _ssComplete methods take a reply packet, clear
 * the matching pending flag and set button states from the reply status; for loads they also post
 * the parsed engine sections to the form's UI thread through BeginInvoke. Load and save share one
 * guard on m_isLoadPending and m_isSavePending, and lock, unlock, run, pause and stop share a
 * guard on five pending flags. A successful VSAN, switch or node save triggers a reload of all
 * three sections, and here every reset of those GUIs and every clone of their data happens while
 * holding that section's own mutex.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Diagnostics;

using System.Net.Sockets;

using SimSANs_v4_Common;

namespace IxmeLin
{
    public partial class SsConsoleEngCtrlPanel : System.Windows.Forms.Form
    {
        /// <summary>
        /// Rebuilds destData as a deep copy of srcData, four levels down: each VSAN, its switches,
        /// their modules and the modules' ports are cloned one at a time. Each clone's lists are
        /// passed through m_cleanupArrayLists before the loop below appends a clone of each source
        /// child. Anything already in destData is dropped first. An entry of an unexpected type
        /// fails its cast with InvalidCastException, which is not caught here.
        /// </summary>
        private void __copyVsanData(SsVsanDatabase srcData, SsVsanDatabase destData)
        {
            destData.m_vsanDb.Clear();

            for (int i = 0; i < srcData.m_vsanDb.Count; ++i)
            {
                SsVsan sVsan = (SsVsan)srcData.m_vsanDb[i];
                SsVsan dVsan = (SsVsan)sVsan.Clone();

                dVsan.m_cleanupArrayLists();

                for (int j = 0; j < sVsan.m_switches.Count; ++j)
                {
                    SsVsanSw sVsw = (SsVsanSw)sVsan.m_switches[j];
                    SsVsanSw dVsw = (SsVsanSw)sVsw.Clone();

                    dVsw.m_cleanupArrayLists();

                    for (int k = 0; k < sVsw.m_mods.Count; ++k)
                    {
                        SsVsanSwMod sMod = (SsVsanSwMod)sVsw.m_mods[k];
                        SsVsanSwMod dMod = (SsVsanSwMod)sMod.Clone();

                        dMod.m_cleanupArrayLists();

                        for (int l = 0; l < sMod.m_ports.Count; ++l)
                        {
                            SsVsanSwModPort sPort = (SsVsanSwModPort)sMod.m_ports[l];
                            SsVsanSwModPort dPort = (SsVsanSwModPort)sPort.Clone();

                            // Ports are the deepest level, so their lists are cleaned up and
                            // nothing is added back.
                            dPort.m_cleanupArrayLists();

                            dMod.m_ports.Add(dPort);
                        }

                        dVsw.m_mods.Add(dMod);
                    }

                    dVsan.m_switches.Add(dVsw);
                }

                destData.m_vsanDb.Add(dVsan);
            }
        }

        /// <summary>
        /// Handles the reply to a load request built by ssBuildLoadEngPacket. The engine info is
        /// read from offset + 168, the position at which the request builders serialize their
        /// payload, and maxLen is reduced by the same 168. Each section the reply carries is posted
        /// to the UI thread for loading, and the offline per-section and all-config flags are
        /// updated from what this reply contained.
        /// </summary>
        private void _ssCompleteLoadEng(bool isOnlineEng, SsPacket cmnd, byte[] buff, int offset, int maxLen, string reasonStr)
        {
            // Cleared before the status check, so a failed load still lets the Load button,
            // ssLoadVsanAndSanSwAndNodeData and ssSaveEngineConfig send again, since all three
            // refuse while a load is pending.
            this.m_isLoadPending = false;
            this._ssEnableButtonLoad(true);

            // Status 0 is the only success. Any other value marks the config as not loaded and
            // returns before the payload is parsed, so a failure reply never changes the section
            // flags below.
            if (cmnd.m_status == 0)
            {
                this.m_isEngConfLoaded = true;
                if (isOnlineEng)
                {
                    this.m_writeLog("Online engine config is loaded, payload " + cmnd.m_payloadLen, 0);
                }
                else
                {
                    this.m_writeLog("Offline engine config is loaded, payload " + cmnd.m_payloadLen, 0);
                }

            }
            else
            {
                this.m_isEngConfLoaded = false;

                if (isOnlineEng)
                {
                    this.m_writeLog("Failed to load online engine config (" + reasonStr + ")", 0);
                    return;
                }
                
                this.m_writeLog("Failed to load offline engine config (" + reasonStr + ")", 0);
                return;

            }

            // Upon successful load, payload (cmnd.payloadLen) carries the engine info
            this.m_writeLog("*** buff length[" + buff.Length + "], offset[" + offset + "], maxLeftLen["
                    + maxLen + "] ***", 0);

            SsLoadSaveEngineInfoHeader engInfo = new SsLoadSaveEngineInfoHeader();

            // m_getDataFromBuff fills the header and whichever VSAN, switch and node sections the
            // reply holds. A section left null, or with size 0, is skipped below.
            engInfo.m_getDataFromBuff(buff, offset + 168, maxLen - 168);
            String outStr = "";
			outStr += "\n========== Load Online Engine Data ==========\n\n";
			
			outStr += "Engine_ID: " + string.Format("{0,4:X}", engInfo.m_engineId) + "\n";
            outStr += "VSAN Data Size: " + engInfo.m_vsanDataSize + "\n";
            outStr += "Switch Data Size: " + engInfo.m_switchDataSize + "\n";
            outStr += "Node Data Size: " + engInfo.m_nodeDataSize + "\n";
            outStr += "----------\n";

            // BeginInvoke posts vsanLoad_loadVsanData to the form's UI thread and returns at once.
            // The section loads therefore run later, in the order they were queued, after this
            // method has set the flags below.
            if ((engInfo.m_vsanData != null) && (engInfo.m_vsanDataSize > 0)) {
                this.m_writeLog("Invoke callback to load vsan data", 0);
                this.BeginInvoke(new _loadVsanDataCallback(this.vsanLoad_loadVsanData), new object[] { engInfo });
                // An offline load marks the VSAN section as loaded and an online load clears the
                // mark. When the reply has no VSAN section, the mark keeps whatever an earlier
                // reply left in it.
                if (isOnlineEng == false)
                {
                    this.m_isOfflineEngineVsConfLoaded = true;
                }
                else
                {
                    this.m_isOfflineEngineVsConfLoaded = false;
                }
            }

            if ((engInfo.m_switchData != null) && (engInfo.m_switchDataSize > 0)) {
                this.m_writeLog("Invoke callback to load san switch data", 0);
                // The switch loader is queued after the VSAN loader, so on the UI thread it runs
                // second.
                this.BeginInvoke(new _loadSanSwDataCallback(this.sanSwLoad_loadSanSwData), new object[] { engInfo });
                if (isOnlineEng == false)
                {
                    // Same rule as the VSAN mark: offline sets it, online clears it, and an absent
                    // section leaves it unchanged.
                    this.m_isOfflineEngineSwConfLoaded = true;
                }
                else
                {
                    this.m_isOfflineEngineSwConfLoaded = false;
                }
            }

            if ((engInfo.m_nodeData != null) && (engInfo.m_nodeDataSize > 0)) {
                this.m_writeLog("Invoke callback to load san node data", 0);
                // The node loader is queued last of the three.
                this.BeginInvoke(new _loadSanNodeDataCallback(this.nodeLoad_loadSanNodeData), new object[] { engInfo });
                if (isOnlineEng == false)
                {
                    this.m_isOfflineEngineNdConfLoaded = true;
                }
                else
                {
                    this.m_isOfflineEngineNdConfLoaded = false;
                }
            }

            // All-config is true only for an offline load whose three section marks are all set.
            // For example, an offline reply with VSAN and switch data but no node data still
            // counts as complete if an earlier offline reply set the node mark. Any online reply
            // sets it to false.
            if (isOnlineEng == false && this.m_isOfflineEngineVsConfLoaded == true
                && this.m_isOfflineEngineSwConfLoaded == true
                && this.m_isOfflineEngineNdConfLoaded == true)
            {
                this.m_isOfflineEngineAllConfigLoaded = true;
            }
            else
            {
                this.m_isOfflineEngineAllConfigLoaded = false;
            }

            // Logs all five section sizes, including zone and SNS data, although this method
            // queues loaders only for VSAN, switch and node data.
            this.m_writeLog("***** load engine data (" + engInfo.m_vsanDataSize + "," + engInfo.m_switchDataSize + ","
                    + engInfo.m_nodeDataSize + "," + engInfo.m_zoneDataSize + "," + engInfo.m_snsDataSize + ")", 0);
        }

        /// <summary>
        /// Handles the reply to a save sent by ssSaveEngineConfig. m_pendingConfigFlag, recorded
        /// when the save was sent, tells which section went out. On success the panel requests its
        /// VSAN, switch and node data again; on failure it tells the user to reload.
        /// </summary>
        private void _ssCompleteSaveEng(bool isOnlineEng, SsPacket cmnd, byte[] buff, int offset, int maxLen, string reasonStr)
        {
            // Cleared first because ssLoadVsanAndSanSwAndNodeData, queued below, refuses to run
            // while a save is pending.
            this.m_isSavePending = false;
            this._ssEnableButtonSave(true);

            if (cmnd.m_status == 0)
            {
                this.m_writeLog("engine config is saved, payload " + cmnd.m_payloadLen, 0);
            }
            else
            {
                // Zero matches none of the section values tested below.
                this.m_pendingConfigFlag = 0;
                MessageBox.Show("Unable to save engine configuration, reason: " + reasonStr
                      + ", Please reload engine data.");
                this.m_writeLog("Failed to save engine config (" + reasonStr + ")", 0);
                return;
            }

            // 1, 2 and 7 are the confFlag values that ssSaveEngineConfig records for VSAN, switch
            // and node saves. The reload runs through BeginInvoke on the UI thread after this
            // handler returns, when m_isSavePending is already false. It still stops with only a
            // log entry if bits remain in m_outstdSaveFlags and m_forceLoadingConfig is not set.
            if (this.m_pendingConfigFlag == 1 || this.m_pendingConfigFlag == 2
                  || this.m_pendingConfigFlag == 7)
            {
                this.m_writeLog("Invoke callback to update vsan, san switch, and san node data", 0);
                this.BeginInvoke(new _loadVsanDataAndSanSwDataCallback(this.ssLoadVsanAndSanSwAndNodeData), null);
            }
            else
            {
                this.m_writeLog("Unable to save ???", 0);
            }
        }

        /// <summary>
        /// Handles the reply to a run request. On success only Pause and Stop stay enabled; on
        /// failure Run is offered again and Pause and Stop are disabled.
        /// </summary>
        private void _ssCompleteEngStart(SsPacket cmnd, string reasonStr)
        {
            if (cmnd.m_status == 0)
            {
                this.m_writeLog("Engine is started", 0);
                this._ssEnableButtonRun(false);
                this._ssEnableButtonPause(true);
                this._ssEnableButtonStop(true);
            }
            else
            {
                this.m_writeLog("Unable to start engine, reason: " + reasonStr, 0);
                this._ssEnableButtonRun(true);
                this._ssEnableButtonPause(false);
                this._ssEnableButtonStop(false);
            }

            // Cleared after the buttons are set, whatever the status, so that
            // _ssSendEngCtrlRequest accepts the next control request.
            this.m_isRunPending = false;
        }

        /// <summary>
        /// Handles the reply to a pause request. Success leaves Run and Stop enabled. Failure keeps
        /// the running layout: Pause and Stop enabled, Run disabled.
        /// </summary>
        private void _ssCompleteEngPause(SsPacket cmnd, string reasonStr)
        {
            if (cmnd.m_status == 0)
            {
                this.m_writeLog("Engine is paused", 0);
                this._ssEnableButtonRun(true);
                this._ssEnableButtonPause(false);
                this._ssEnableButtonStop(true);
            }
            else
            {
                this.m_writeLog("Unable to pause engine, reason: " + reasonStr, 0);
                this._ssEnableButtonRun(false);
                this._ssEnableButtonPause(true);
                this._ssEnableButtonStop(true);
            }

            this.m_isPausePending = false;
        }

        /// <summary>
        /// Handles the reply to a stop request. Success leaves only Run enabled; failure restores
        /// the running layout with Pause and Stop.
        /// </summary>
        private void _ssCompleteEngStop(SsPacket cmnd, string reasonStr)
        {
            if (cmnd.m_status == 0)
            {
                this.m_writeLog("Engine is stopped", 0);
                this._ssEnableButtonRun(true);
                this._ssEnableButtonPause(false);
                this._ssEnableButtonStop(false);
            }
            else
            {
                this.m_writeLog("Unable to stop engine, reason: " + reasonStr, 0);
                this._ssEnableButtonRun(false);
                this._ssEnableButtonPause(true);
                this._ssEnableButtonStop(true);
            }

            this.m_isStopPending = false;
        }

        /// <summary>
        /// Handles the reply to an unlock request and keeps m_isEngLockedByMe in step with the Lock
        /// and Unlock buttons. Success shows Lock and clears ownership; failure keeps Unlock
        /// available and ownership set.
        /// </summary>
        private void _ssCompleteEngUnock(SsPacket cmnd, string reasonStr)
        {
            if (cmnd.m_status == 0)
            {
                this.m_writeLog("Engine is unlocked", 0);
                this._ssEnableButtonLock(true);
                this._ssEnableButtonUnock(false);
                this.m_isEngLockedByMe = false;
                // Called with the same arguments on lock failure. Those are the two paths that end
                // with this console not holding the lock.
                this.traceCommon_enableDisableControls(false, true, true);
            }
            else
            {
                this.m_writeLog("Unable to unlock engine, reason: " + reasonStr, 0);
                this._ssEnableButtonLock(false);
                this._ssEnableButtonUnock(true);
                this.m_isEngLockedByMe = true;
            }

            this.m_isUnlockPending = false;
        }

        /// <summary>
        /// Handles the reply to a lock request and mirrors the unlock handler. The
        /// m_isEngLockedByMe value set here is what _ssProcessEngConfDataReturn checks before
        /// enabling Save.
        /// </summary>
        private void _ssCompleteEngLock(SsPacket cmnd, string reasonStr)
        {
            if (cmnd.m_status == 0)
            {
                this.m_writeLog("Engine is locked", 0);
                this._ssEnableButtonLock(false);
                this._ssEnableButtonUnock(true);
                this.m_isEngLockedByMe = true;
            }
            else
            {
                this.m_writeLog("Unable to lock engine, reason: " + reasonStr, 0);
                this._ssEnableButtonLock(true);
                this._ssEnableButtonUnock(false);
                this.m_isEngLockedByMe = false;
                this.traceCommon_enableDisableControls(false, true, true);
            }

            this.m_isLockPending = false;
        }

        private void tabControlEngCtrlPanel_SelectedIndexChanged(object sender, System.EventArgs e)
        {
        }

        /// <summary>
        /// Tears down the panel when the form closes. The timer and worker thread are stopped, then
        /// the engine node's m_engCtrlPanel reference to this panel is cleared under the node's
        /// m_ecpAccessLock mutex. Errors are shown in a message box, and the close itself is not
        /// cancelled.
        /// </summary>
        private void SsConsoleEngCtrlPanel_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
        {
            // Records whether this thread holds m_ecpAccessLock, so the catch block releases the
            // mutex only when it was acquired. ReleaseMutex on a mutex the thread does not own
            // throws ApplicationException.
            bool accLock = false;

            try
            {
                // If either stop call throws, the mutex was never taken and the engine node keeps
                // its reference to this panel.
                this.m_stopTimer();
                this.m_stopWorkerThread();

                if (this.m_engNode != null)
                {
                    this.m_engNode.m_ecpAccessLock.WaitOne();
                    accLock = true;
                    this.m_engNode.m_engCtrlPanel = null;
                    this.m_engNode.m_ecpAccessLock.ReleaseMutex();
                    accLock = false;
                }
            }
            catch (Exception ee)
            {
                if (accLock == true && this.m_engNode != null)
                {
                    this.m_engNode.m_ecpAccessLock.ReleaseMutex();
                }
                MessageBox.Show("Error occurred when closing engine control panel: " + ee.Message);
            }
        }

        /// <summary>
        /// Marks the engine config loaded and re-enables Load. Save is enabled here only when
        /// m_engState is 0 and this console holds the engine lock.
        /// </summary>
        private void _ssProcessEngConfDataReturn()
        {
            bool isLoaded = true;

            if (isLoaded)
            {
                this.m_isEngConfLoaded = true;
                this._ssEnableButtonLoad(true);
                if (this.m_engState == 0 && this.m_isEngLockedByMe)
                {
                    this._ssEnableButtonSave(true);
                }
            }
            else
            {
                this._ssEnableButtonLoad(true);
            }
        }

        /// <summary>
        /// Builds a load request for engNode on servNode. flags selects sections by bit: 0x0001 is
        /// VSAN, 0x0002 switch, 0x0040 node, 0x0010 zone and 0x0020 SNS, and 0 requests all of
        /// them. For example, 0x0043 requests VSAN, switch and node data and leaves zone and SNS at
        /// 0. Any exception is rethrown as a plain Exception whose message starts with the method
        /// name.
        /// </summary>
        private SsPacket ssBuildLoadEngPacket(SsEngineNode engNode, SsAgentServerNode servNode, uint flags)
        {
            // mbStr prefixes rethrown and logged messages with the method name, read through
            // reflection.
            System.Reflection.MethodBase mb = System.Reflection.MethodInfo.GetCurrentMethod();
            String mbStr = "(SsConsoleEngCtrlPanel." + mb.Name + ") >> ";

            SsPacket inPack = null;

            try
            {
                // Create packet
                uint cmndId = servNode.m_sessCtrl.m_getNextCmndId();
                SsLoadSaveEngineInfoHeader engInfo = null;

                if (flags == 0)
                {
                    // With flags 0, all five section arguments after the leading 1 are set.
                    // Otherwise they start at 0 and the bit tests below turn on each requested
                    // section.
                    engInfo = new SsLoadSaveEngineInfoHeader(engNode.m_engName, engNode.m_engineId, 1, 1, 1, 1, 1, 1);
                }
                else
                {
                    engInfo = new SsLoadSaveEngineInfoHeader(engNode.m_engName, engNode.m_engineId, 1, 0, 0, 0, 0, 0);
                    if ((flags & 0x0001) > 0) engInfo.m_reqVsanData = 1;
                    if ((flags & 0x0002) > 0) engInfo.m_reqSwitchData = 1;
                    if ((flags & 0x0040) > 0) engInfo.m_reqNodeData = 1;
                    if ((flags & 0x0010) > 0) engInfo.m_reqZoneData = 1;
                    if ((flags & 0x0020) > 0) engInfo.m_reqSnsData = 1;
                }

                // Command 8 with request type 1 is the default. An engine whose m_engineState is 0
                // gets command 9 with request type 2 instead.
                uint cmnd = 8;
                uint reqType = 1;
                if (engNode.m_engineState == 0)
                {
                    cmnd = 9;
                    reqType = 2;
                }
                
                // The trailing constants 1, 15 and 1 are the same in every request builder here;
                // only the command id, command and request type vary.
                inPack = new SsPacket(cmndId,
                           cmnd,
                           1,
                           reqType,
                           servNode.m_localConsoleClientId,
                           engNode.m_engineId,
                           15,
                           1);
                // The payload is serialized from byte 168 of the transmit buffer. currOffset and
                // maxLeftLen are passed by ref to m_setDataIntoBuff, which returns the payload
                // length.
                int currOffset = 168;
                int maxLeftLen = inPack.m_xmitBuff.Length - currOffset;
                int ccmndLen = engInfo.m_setDataIntoBuff(ref inPack.m_xmitBuff, ref currOffset, ref maxLeftLen);

                // The length goes into m_payloadLen and is added to m_xmitBuffLen before the
                // packet's own m_setDataIntoBuff runs, so that call sees the final lengths.
                inPack.m_payloadLen = (uint)ccmndLen;
                inPack.m_xmitBuffLen += ccmndLen;
                inPack.m_setDataIntoBuff();
            }
            catch (Exception e)
            {
                throw new System.Exception(mbStr + e.Message);
            }

            return inPack;
        }

        /// <summary>
        /// Requests VSAN, switch and node data (flags 0x0043) and resets those three GUIs while the
        /// reply is awaited. _ssCompleteSaveEng queues it after a successful save. It runs the same
        /// checks as button_ECP_Load_Click but reports failures only to the log, with no message
        /// box.
        /// </summary>
        private void ssLoadVsanAndSanSwAndNodeData()
        {
            System.Reflection.MethodBase mb = System.Reflection.MethodInfo.GetCurrentMethod();
            String mbStr = "(SsConsoleEngCtrlPanel." + mb.Name + ") >> ";

            bool cmndQLock = false;

            try
            {
                // A pending load or save disables Load and aborts. _ssCompleteLoadEng and
                // _ssCompleteSaveEng clear these flags and re-enable their buttons.
                if (this.m_isLoadPending || this.m_isSavePending)
                {
                    this._ssEnableButtonLoad(false);
                    throw new System.Exception("Load/Save request in progress (" + this.m_isLoadPending + ", "
                          + this.m_isSavePending + ")");
                }

                // Unsaved edits block the request unless m_forceLoadingConfig is set, because the
                // GUI resets below follow the request.
                if (this.m_outstdSaveFlags > 0 && this.m_forceLoadingConfig == false)
                {
                    throw new System.Exception("There're changes made not yet saved. Please save changes or check [Force Loading Config].");
                }

                if (this.m_engNode == null)
                {
                    throw new System.Exception("Engine node is null");
                }

                if (this.m_engNode.m_servNode == null)
                {
                    throw new System.Exception("Server node is null");
                }

                // Both the socket and the server node's own m_isConnected flag must report a
                // connection.
                if (this.m_engNode.m_servNode.m_socketSession.Connected == false || this.m_engNode.m_servNode.m_isConnected == false)
                {
                    throw new System.Exception("Server is not connected");
                }

                this.m_writeLog("Request to load VSAN and SAN Switch data", 0);

                // The three bits add up to 0x0043: switch, VSAN and node.
                uint loadFlags = 0;
                loadFlags |= 0x0002;
                loadFlags |= 0x0001;
                loadFlags |= 0x0040;

                SsPacket cmnd = this.ssBuildLoadEngPacket(this.m_engNode, this.m_engNode.m_servNode, loadFlags);
                // The session control's command-queue lock is held only around m_startNewCmnd. The
                // value returned by the acquire call is handed back to the release call.
                cmndQLock = this.m_engNode.m_servNode.m_sessCtrl.m_acquireCmndQueueAccessLock();
                this.m_engNode.m_servNode.m_sessCtrl.m_startNewCmnd(cmnd, this.m_engNode.m_servNode.m_socketSession);
                this.m_engNode.m_servNode.m_sessCtrl.m_releaseCmndQueueAccessLock(cmndQLock);

                // The loadFlags == 0 test mirrors ssBuildLoadEngPacket, where 0 means every
                // section. Here the flags are fixed at 0x0043, so all three GUIs are reset, each
                // under its own mutex.
                if (loadFlags == 0 || (loadFlags & 0x0001) > 0)
                {
                    this.m_vsanAccessLock.WaitOne();
                    this.vsanCommon_initVsanGui();
                    this.m_vsanAccessLock.ReleaseMutex();
                }

                if (loadFlags == 0 || (loadFlags & 0x0002) > 0)
                {
                    this.m_sanSwAccessLock.WaitOne();
                    this.sanSwCommon_initSanSwGui();
                    this.m_sanSwAccessLock.ReleaseMutex();
                }

                if (loadFlags == 0 || (loadFlags & 0x0040) > 0)
                {
                    this.m_nodeAccessLock.WaitOne();
                    this.nodeCommon_initSanNodeGui();
                    this.m_nodeAccessLock.ReleaseMutex();
                }

                // Set only after the request is queued, so an exception above leaves the panel
                // free to retry. m_outstdSaveFlags is cleared at the same point, so no
                // unsaved-change bits survive a queued load.
                this.m_isLoadPending = true;
                this.m_outstdSaveFlags = 0;

                this._ssEnableButtonLoad(false);
            }
            catch (Exception e)
            {
                // cmndQLock is still false if the failure came before the queue lock was taken; it
                // is passed as it stands.
                if (this.m_engNode != null && this.m_engNode.m_servNode != null)
                {
                    this.m_engNode.m_servNode.m_sessCtrl.m_releaseCmndQueueAccessLock(cmndQLock);
                }

                this.m_writeLog(mbStr + e.Message, 0);
            }
        }

        /// <summary>
        /// Load handler shared by several buttons: the sender's name picks the sections to request.
        /// A sender that is not a Button, or a Button with another name, leaves loadFlags at 0.
        /// That requests every section and resets all three GUIs. Errors are logged and also shown
        /// in a message box.
        /// </summary>
        private void button_ECP_Load_Click(object sender, System.EventArgs e)
        {
            System.Reflection.MethodBase mb = System.Reflection.MethodInfo.GetCurrentMethod();
            String mbStr = "(SsConsoleEngCtrlPanel." + mb.Name + ") >> ";

            bool cmndQLock = false;

            try
            {
                // A disabled backup-config button is treated as a backup copy in progress, which
                // blocks loading.
                if (this.button_ECP_useSelectedBackupConfig.Enabled == false)
                {
                    throw new System.Exception("Backup config is being copied. Please wait.");
                }

                // Compares the short name of the runtime type, so only senders whose class is
                // named exactly Button are cast; any other sender keeps btn null.
                Type senderClass = sender.GetType();
                Button btn = null;
                if (senderClass.Name == "Button")
                {
                    btn = (Button)sender;
                }

                if (this.m_isLoadPending || this.m_isSavePending)
                {
                    this._ssEnableButtonLoad(false);
                    throw new System.Exception("Load/Save request in progress (" + this.m_isLoadPending + ", "
                          + this.m_isSavePending + ")");
                }

                if (this.m_outstdSaveFlags > 0 && this.m_forceLoadingConfig == false)
                {
                    throw new System.Exception("There're changes made not yet saved. Please save changes or check [Force Loading Config].");
                }

                if (this.m_engNode == null)
                {
                    throw new System.Exception("Engine node is null");
                }

                if (this.m_engNode.m_servNode == null)
                {
                    throw new System.Exception("Server node is null");
                }

                if (this.m_engNode.m_servNode.m_socketSession.Connected == false || this.m_engNode.m_servNode.m_isConnected == false)
                {
                    throw new System.Exception("Server is not connected");
                }

                uint loadFlags = 0;
                // The VSAN button and the switch button both request VSAN plus switch data,
                // 0x0003, so either one resets both GUIs.
                if (btn != null && btn.Name == "button_load_engVsan")
                {
                    this.m_writeLog("Request to load VSAN data along with SAN switch data", 0);
                    loadFlags |= 0x0001;
                    loadFlags |= 0x0002;
                }
                else if (btn != null && btn.Name == "button_sanSw_loadConfig")
                {
                    this.m_writeLog("Request to load SAN switch data along with VSAN data", 0);
                    loadFlags |= 0x0002;
                    loadFlags |= 0x0001;
                }
                else if (btn != null && btn.Name == "button_node_loadConfig")
                {
                    // Node data is requested together with VSAN or switch data only when that data
                    // is not held locally. For example, m_vsanData null and m_sanSwData set gives
                    // 0x0041, so the VSAN and node GUIs are reset and the switch GUI is kept.
                    this.m_writeLog("Request to load SAN node data", 0);
                    loadFlags |= 0x0040;

                    if (this.m_vsanData == null)
                    {
                        loadFlags |= 0x0001;
                    }

                    if (this.m_sanSwData == null)
                    {
                        loadFlags |= 0x0002;
                    }
                }

                // The guards and sequence from here on match ssLoadVsanAndSanSwAndNodeData: queue
                // under the command-queue lock, reset the requested GUIs, then mark the load
                // pending.
                SsPacket cmnd = this.ssBuildLoadEngPacket(this.m_engNode, this.m_engNode.m_servNode, loadFlags);
                cmndQLock = this.m_engNode.m_servNode.m_sessCtrl.m_acquireCmndQueueAccessLock();
                this.m_engNode.m_servNode.m_sessCtrl.m_startNewCmnd(cmnd, this.m_engNode.m_servNode.m_socketSession);
                this.m_engNode.m_servNode.m_sessCtrl.m_releaseCmndQueueAccessLock(cmndQLock);

                if (loadFlags == 0 || (loadFlags & 0x0001) > 0)
                {
                    this.m_vsanAccessLock.WaitOne();
                    this.vsanCommon_initVsanGui();
                    this.m_vsanAccessLock.ReleaseMutex();
                }

                if (loadFlags == 0 || (loadFlags & 0x0002) > 0)
                {
                    this.m_sanSwAccessLock.WaitOne();
                    this.sanSwCommon_initSanSwGui();
                    this.m_sanSwAccessLock.ReleaseMutex();
                }

                if (loadFlags == 0 || (loadFlags & 0x0040) > 0)
                {
                    this.m_nodeAccessLock.WaitOne();
                    this.nodeCommon_initSanNodeGui();
                    this.m_nodeAccessLock.ReleaseMutex();
                }

                this.m_isLoadPending = true;
                this.m_outstdSaveFlags = 0;

                this._ssEnableButtonLoad(false);
            }
            catch (Exception ee)
            {
                if (this.m_engNode != null && this.m_engNode.m_servNode != null)
                {
                    this.m_engNode.m_servNode.m_sessCtrl.m_releaseCmndQueueAccessLock(cmndQLock);
                }

                this.m_writeLog(mbStr + ee.Message, 0);
                MessageBox.Show(ee.Message);
            }
        }

        /// <summary>
        /// Builds a save request, command 10 with request type 2, carrying one section. confFlag 1,
        /// 2 and 7 attach myData as VSAN, switch or node data, and myData must be of that type or
        /// the cast fails and is rethrown with the method prefix. Values 5 and 6 set their section
        /// flag without attaching data. The header's leading argument is 3 here, where load
        /// requests pass 1.
        /// </summary>
        private SsPacket ssBuildSaveEngPacket(SsEngineNode engNode, SsAgentServerNode servNode, int confFlag, SsBaseObject myData)
        {
            System.Reflection.MethodBase mb = System.Reflection.MethodInfo.GetCurrentMethod();
            String mbStr = "(SsConsoleEngCtrlPanel." + mb.Name + ") >> ";

            SsPacket inPack = null;

            try
            {
                // Create packet
                uint cmndId = servNode.m_sessCtrl.m_getNextCmndId();
                SsLoadSaveEngineInfoHeader engInfo = null;

                switch (confFlag)
                {
                    case 1:
                        engInfo = new SsLoadSaveEngineInfoHeader(engNode.m_engName, engNode.m_engineId, 3, 1, 0, 0, 0, 0);
                        engInfo.m_vsanData = (SsVsanDatabase)myData;
                        break;
                    case 2:
                        engInfo = new SsLoadSaveEngineInfoHeader(engNode.m_engName, engNode.m_engineId, 3, 0, 1, 0, 0, 0);
                        engInfo.m_switchData = (SsSanFabric)myData;
                        break;
                    case 7:
                        engInfo = new SsLoadSaveEngineInfoHeader(engNode.m_engName, engNode.m_engineId, 3, 0, 0, 1, 0, 0);
                        engInfo.m_nodeData = (SsAllSanNodes)myData;
                        break;
                    case 5:
                        engInfo = new SsLoadSaveEngineInfoHeader(engNode.m_engName, engNode.m_engineId, 3, 0, 0, 0, 1, 0);
                        break;
                    case 6:
                        engInfo = new SsLoadSaveEngineInfoHeader(engNode.m_engName, engNode.m_engineId, 3, 0, 0, 0, 0, 1);
                        break;
                    default:
                        // Any confFlag other than 1, 2, 5, 6 or 7 ends packet building here.
                        throw new System.Exception("Unknown save type " + confFlag);
                }

                uint cmnd = 10;
                uint reqType = 2;
                
                inPack = new SsPacket(cmndId,
                           cmnd,
                           1,
                           reqType,
                           servNode.m_localConsoleClientId,
                           engNode.m_engineId,
                           15,
                           1);
                // The payload layout matches the load builder: serialization from byte 168, with
                // lengths recorded before the packet's m_setDataIntoBuff.
                int currOffset = 168;
                int maxLeftLen = inPack.m_xmitBuff.Length - currOffset;
                int ccmndLen = engInfo.m_setDataIntoBuff(ref inPack.m_xmitBuff, ref currOffset, ref maxLeftLen);

                inPack.m_payloadLen = (uint)ccmndLen;
                inPack.m_xmitBuffLen += ccmndLen;
                inPack.m_setDataIntoBuff();
            }
            catch (Exception e)
            {
                throw new System.Exception(mbStr + e.Message);
            }

            return inPack;
        }

        /// <summary>
        /// Saves one section named by outstdFlag, which is a bit of m_outstdSaveFlags. 1 saves VSAN
        /// data as confFlag 1, 8 saves switch data as confFlag 2, and ENG_SAVE_OUTSTD_NODE saves
        /// node data as confFlag 7. The section is cloned under its mutex, checked for pending
        /// changes and sent, and m_pendingConfigFlag keeps confFlag for _ssCompleteSaveEng. The bit
        /// is cleared and Save disabled at the end, even when the save was skipped or failed.
        /// </summary>
        private void ssSaveEngineConfig(uint outstdFlag)
        {
            System.Reflection.MethodBase mb = System.Reflection.MethodInfo.GetCurrentMethod();
            String mbStr = "(SsConsoleEngCtrlPanel." + mb.Name + ") >> ";

            bool cmndQLock = false;
            bool saveDataFlag = false;

            try
            {
                // Shares the load/save guard, so a save cannot start while a load reply is
                // outstanding.
                if (this.m_isLoadPending || this.m_isSavePending)
                {
                    this._ssEnableButtonSave(false);
                    throw new System.Exception("Load/Save request in progress (" + this.m_isLoadPending + ", "
                          + this.m_isSavePending + ")");
                }

                if (this.m_engNode == null)
                {
                    throw new System.Exception("Engine node is null");
                }

                if (this.m_engNode.m_servNode == null)
                {
                    throw new System.Exception("Server node is null");
                }

                if (this.m_engNode.m_servNode.m_socketSession.Connected == false || this.m_engNode.m_servNode.m_isConnected == false)
                {
                    throw new System.Exception("Server is not connected");
                }

                // An engine state of 2, or a pending pause, blocks saving. The message box appears
                // before the exception reaches the log in the catch block.
                if (this.m_engNode.m_engineState == 2 || this.m_isPausePending == true)
                {
                    MessageBox.Show("Unable to save engine config when engine is paused! Please run engine (click [Run Engine) or stop engine (click [Stop Engine]) before attempting to save engine config.");
                    throw new System.Exception("Unable to save engine config when engine is paused");
                }

                int confFlag = 0;
                SsBaseObject myData = null;

                switch (outstdFlag)
                {
                    case 1:
                        confFlag = 1;
                        // The clone is taken while holding m_vsanAccessLock; the pending check and
                        // the packet below work on the clone, not on m_vsanData.
                        this.m_vsanAccessLock.WaitOne();
                        myData = (SsBaseObject)this.m_vsanData.Clone();
                        this.m_vsanAccessLock.ReleaseMutex();
                        // vsanConfig_checkPendingAndSetEvents reports whether there is anything to
                        // save. False skips the save unless m_forceSaveVsanConf is set, and a skip
                        // ends in the catch block with only a log entry.
                        saveDataFlag = vsanConfig_checkPendingAndSetEvents((SsVsanDatabase)myData);
                        if (saveDataFlag == false && this.m_forceSaveVsanConf == true)
                        {
                            this.m_writeLog("VSAN configuration is not changed but force saving data", 0);
                            saveDataFlag = true;
                        }

                        if (saveDataFlag == false)
                        {
                            throw new System.Exception("Skip request to save engine vsan data!");
                        }

                        this.m_writeLog("Request to save VSAN data only", 0);

                        // After a save is decided, all three GUIs are reset, the saved section
                        // first. The reload that _ssCompleteSaveEng queues on success then
                        // requests all three sections again.
                        this.m_vsanAccessLock.WaitOne();
                        this.vsanCommon_initVsanGui();
                        this.m_vsanAccessLock.ReleaseMutex();

                        this.m_sanSwAccessLock.WaitOne();
                        this.sanSwCommon_initSanSwGui();
                        this.m_sanSwAccessLock.ReleaseMutex();

                        this.m_nodeAccessLock.WaitOne();
                        this.nodeCommon_initSanNodeGui();
                        this.m_nodeAccessLock.ReleaseMutex();

                        break;

                    case 8:
                        // Switch edits are tracked by bit 8 but sent as confFlag 2, the value that
                        // _ssCompleteSaveEng tests for.
                        confFlag = 2;
                        // Same pattern as the VSAN case: clone under m_sanSwAccessLock, check the
                        // clone, and honour m_forceSaveSanSwConf.
                        this.m_sanSwAccessLock.WaitOne();
                        myData = (SsBaseObject)this.m_sanSwData.Clone();
                        this.m_sanSwAccessLock.ReleaseMutex();
                        saveDataFlag = sanSwConfig_checkPendingAndSetEvents((SsSanFabric)myData);
                        if (saveDataFlag == false && this.m_forceSaveSanSwConf == true)
                        {
                            this.m_writeLog("SAN Switch configuration is not changed but force saving data", 0);
                            saveDataFlag = true;
                        }

                        if (saveDataFlag == false)
                        {
                            throw new System.Exception("Skip request to save engine san switch data!");
                        }

                        this.m_writeLog("Request to save SAN Switch data only", 0);

                        this.m_sanSwAccessLock.WaitOne();
                        this.sanSwCommon_initSanSwGui();
                        this.m_sanSwAccessLock.ReleaseMutex();

                        this.m_vsanAccessLock.WaitOne();
                        this.vsanCommon_initVsanGui();
                        this.m_vsanAccessLock.ReleaseMutex();

                        this.m_nodeAccessLock.WaitOne();
                        this.nodeCommon_initSanNodeGui();
                        this.m_nodeAccessLock.ReleaseMutex();

                        break;

                    case ENG_SAVE_OUTSTD_NODE:
                        // Node data is sent as confFlag 7 and cloned under m_nodeAccessLock, with
                        // m_forceSaveNodeConf as its override.
                        confFlag = 7;
                        this.m_nodeAccessLock.WaitOne();
                        myData = (SsAllSanNodes)this.m_nodeData.Clone();
                        this.m_nodeAccessLock.ReleaseMutex();
                        saveDataFlag = nodeConfig_checkPendingAndSetEvents((SsAllSanNodes)myData);
                        if (saveDataFlag == false && this.m_forceSaveNodeConf == true)
                        {
                            this.m_writeLog("SAN Node configuration is not changed but force saving data", 0);
                            saveDataFlag = true;
                        }

                        if (saveDataFlag == false)
                        {
                            throw new System.Exception("Skip request to save engine san node data!");
                        }

                        this.m_writeLog("Request to save SAN node data only", 0);

                        this.m_nodeAccessLock.WaitOne();
                        this.nodeCommon_initSanNodeGui();
                        this.m_nodeAccessLock.ReleaseMutex();

                        this.m_sanSwAccessLock.WaitOne();
                        this.sanSwCommon_initSanSwGui();
                        this.m_sanSwAccessLock.ReleaseMutex();

                        this.m_vsanAccessLock.WaitOne();
                        this.vsanCommon_initVsanGui();
                        this.m_vsanAccessLock.ReleaseMutex();

                        break;

                    default:
                        throw new System.Exception("Unknown outstdFlag " + outstdFlag);
                }

                // myData is the clone taken above, and ssBuildSaveEngPacket casts it according to
                // confFlag.
                SsPacket cmnd = ssBuildSaveEngPacket(this.m_engNode, this.m_engNode.m_servNode, confFlag, myData);
                cmndQLock = this.m_engNode.m_servNode.m_sessCtrl.m_acquireCmndQueueAccessLock();
                this.m_engNode.m_servNode.m_sessCtrl.m_startNewCmnd(cmnd, this.m_engNode.m_servNode.m_socketSession);
                this.m_engNode.m_servNode.m_sessCtrl.m_releaseCmndQueueAccessLock(cmndQLock);

                // Both are set only after queuing succeeds. _ssCompleteSaveEng reads
                // m_pendingConfigFlag to decide whether to reload.
                this.m_isSavePending = true;
                this.m_pendingConfigFlag = confFlag;
            }
            catch (Exception e)
            {
                if (this.m_engNode != null && this.m_engNode.m_servNode != null)
                {
                    this.m_engNode.m_servNode.m_sessCtrl.m_releaseCmndQueueAccessLock(cmndQLock);
                }

                this.m_writeLog(mbStr + e.Message, 0);
            }

            // Runs after the try block whatever happened, so the bit is cleared even for a skipped
            // or failed save. For example, flags 0x00000009 with outstdFlag 8 leave 0x00000001,
            // logged as 00000001.
            this.m_outstdSaveFlags &= (~outstdFlag);
            this.m_writeLog("Current outstdSaveFlags = " + this.m_outstdSaveFlags.ToString("X8"), 0);
            this._ssEnableButtonSave(false);
        }

        /// <summary>
        /// Builds a lock request, command 3 with request type 2. Its payload names this console by
        /// the socket's local endpoint string, in address:port form, and names the engine by its
        /// id.
        /// </summary>
        private SsPacket ssBuildLockEngPacket(SsEngineNode engNode, SsAgentServerNode servNode)
        {
            System.Reflection.MethodBase mb = System.Reflection.MethodInfo.GetCurrentMethod();
            String mbStr = "(SsConsoleEngCtrlPanel." + mb.Name + ") >> ";

            SsPacket inPack = null;

            try
            {
                // Create packet
                uint cmndId = servNode.m_sessCtrl.m_getNextCmndId();
                SsCmndLockEngine lockEng = new SsCmndLockEngine(servNode.m_socketSession.LocalEndPoint.ToString(), engNode.m_engineId);

                uint cmnd = 3;
                uint reqType = 2;

                inPack = new SsPacket(cmndId,
                           cmnd,
                           1,
                           reqType,
                           servNode.m_localConsoleClientId,
                           engNode.m_engineId,
                           15,
                           1);
                int currOffset = 168;
                int maxLeftLen = inPack.m_xmitBuff.Length - currOffset;
                int ccmndLen = lockEng.m_setDataIntoBuff(ref inPack.m_xmitBuff, ref currOffset, ref maxLeftLen);

                inPack.m_payloadLen = (uint)ccmndLen;
                inPack.m_xmitBuffLen += ccmndLen;
                inPack.m_setDataIntoBuff();
            }
            catch (Exception e)
            {
                throw new System.Exception(mbStr + e.Message);
            }

            return inPack;
        }

        /// <summary>
        /// Builds an unlock request (command 4, request type 2) for the engine and this console.
        /// </summary>
        private SsPacket ssBuildUnlockEngPacket(SsEngineNode engNode, SsAgentServerNode servNode)
        {
            System.Reflection.MethodBase mb = System.Reflection.MethodInfo.GetCurrentMethod();
            String mbStr = "(SsConsoleEngCtrlPanel." + mb.Name + ") >> ";

            SsPacket inPack = null;

            try
            {
                uint cmndId = servNode.m_sessCtrl.m_getNextCmndId();
                // The unlock payload identifies the console by m_localConsoleClientId, where the
                // lock payload used the socket's local endpoint.
                SsCmndUnlockEngine unlockEng = new SsCmndUnlockEngine(engNode.m_engineId, servNode.m_localConsoleClientId);

                inPack = new SsPacket(cmndId,
                           SsPacket.SSAPI_COMMAND_UNLOCK,
                           1,
                           2,
                           servNode.m_localConsoleClientId,
                           engNode.m_engineId,
                           15,
                           1);
                int currOffset = 168;
                int maxLeftLen = inPack.m_xmitBuff.Length - currOffset;
                int ccmndLen = unlockEng.m_setDataIntoBuff(ref inPack.m_xmitBuff, ref currOffset, ref maxLeftLen);

                inPack.m_payloadLen = (uint)ccmndLen;
                inPack.m_xmitBuffLen += ccmndLen;
                inPack.m_setDataIntoBuff();
            }
            catch (Exception e)
            {
                throw new System.Exception(mbStr + e.Message);
            }

            return inPack;
        }

        /// <summary>
        /// Builds a run, pause or stop request (command 5, 6 or 7, request type 2) for the engine.
        /// </summary>
        private SsPacket ssBuildStartStopEngPacket(SsEngineNode engNode, SsAgentServerNode servNode, uint cmnd)
        {
            System.Reflection.MethodBase mb = System.Reflection.MethodInfo.GetCurrentMethod();
            String mbStr = "(SsConsoleEngCtrlPanel." + mb.Name + ") >> ";

            SsPacket inPack = null;

            try
            {
                uint cmndId = servNode.m_sessCtrl.m_getNextCmndId();
                // The payload carries only the engine id; cmnd alone tells run, pause and stop
                // apart.
                SsCmndStartStopEngine startStopEng = new SsCmndStartStopEngine(engNode.m_engineId);

                inPack = new SsPacket(cmndId,
                           cmnd,
                           1,
                           2,
                           servNode.m_localConsoleClientId,
                           engNode.m_engineId,
                           15,
                           1);
                int currOffset = 168;
                int maxLeftLen = inPack.m_xmitBuff.Length - currOffset;
                int ccmndLen = startStopEng.m_setDataIntoBuff(ref inPack.m_xmitBuff, ref currOffset, ref maxLeftLen);

                inPack.m_payloadLen = (uint)ccmndLen;
                inPack.m_xmitBuffLen += ccmndLen;
                inPack.m_setDataIntoBuff();
            }
            catch (Exception e)
            {
                throw new System.Exception(mbStr + e.Message);
            }

            return inPack;
        }

        /// <summary>
        /// Sends one lock, unlock, run, pause or stop request; its reply comes back through
        /// ssNotifyCmndComplete to the matching _ssCompleteEng handler. Returns false when nothing
        /// was sent.
        /// </summary>
        private bool _ssSendEngCtrlRequest(uint cmnd)
        {
            System.Reflection.MethodBase mb = System.Reflection.MethodInfo.GetCurrentMethod();
            String mbStr = "(SsConsoleEngCtrlPanel." + mb.Name + ") >> ";

            bool cmndQLock = false;

            try
            {
                // Any of the five pending flags blocks a new request, so at most one lock, unlock,
                // run, pause or stop is outstanding. The _ssComplete handlers clear these flags.
                if (this.m_isLockPending || this.m_isUnlockPending || this.m_isRunPending ||
                    this.m_isPausePending || this.m_isStopPending)
                {
                    throw new System.Exception("Engine control request in progress");
                }

                if (this.m_engNode == null)
                {
                    throw new System.Exception("Engine node is null");
                }

                if (this.m_engNode.m_servNode == null)
                {
                    throw new System.Exception("Server node is null");
                }

                if (this.m_engNode.m_servNode.m_socketSession.Connected == false || this.m_engNode.m_servNode.m_isConnected == false)
                {
                    throw new System.Exception("Server is not connected");
                }

                SsPacket pkt = null;
                // Lock and unlock have their own builders. Every other value is passed on as the
                // command code of a start/stop packet, so callers must pass the run, pause or stop
                // constant.
                if (cmnd == SsPacket.SSAPI_COMMAND_LOCK)
                {
                    pkt = this.ssBuildLockEngPacket(this.m_engNode, this.m_engNode.m_servNode);
                }
                else if (cmnd == SsPacket.SSAPI_COMMAND_UNLOCK)
                {
                    pkt = this.ssBuildUnlockEngPacket(this.m_engNode, this.m_engNode.m_servNode);
                }
                else
                {
                    pkt = this.ssBuildStartStopEngPacket(this.m_engNode, this.m_engNode.m_servNode, cmnd);
                }
                // The command-queue lock is held only around m_startNewCmnd, as in the load and
                // save paths.
                cmndQLock = this.m_engNode.m_servNode.m_sessCtrl.m_acquireCmndQueueAccessLock();
                this.m_engNode.m_servNode.m_sessCtrl.m_startNewCmnd(pkt, this.m_engNode.m_servNode.m_socketSession);
                this.m_engNode.m_servNode.m_sessCtrl.m_releaseCmndQueueAccessLock(cmndQLock);
                return true;
            }
            catch (Exception ee)
            {
                // cmndQLock is still false when the failure came from the guards or from packet
                // building.
                if (this.m_engNode != null && this.m_engNode.m_servNode != null)
                {
                    this.m_engNode.m_servNode.m_sessCtrl.m_releaseCmndQueueAccessLock(cmndQLock);
                }

                this.m_writeLog(mbStr + ee.Message, 0);
                MessageBox.Show(ee.Message);
                return false;
            }
        }

        /// <summary>
        /// The pending flag and button change happen only when the request was queued.
        /// _ssCompleteEngLock later clears the flag and sets both lock buttons from the reply.
        /// </summary>
        private void button_ECP_Lock_Click(object sender, System.EventArgs e)
        {
            if (this._ssSendEngCtrlRequest(SsPacket.SSAPI_COMMAND_LOCK))
            {
                this.m_isLockPending = true;
                this._ssEnableButtonLock(false);
            }
        }

        /// <summary>
        /// Same pattern for unlock; _ssCompleteEngUnock clears m_isUnlockPending.
        /// </summary>
        private void button_ECP_Unlock_Click(object sender, System.EventArgs e)
        {
            if (this._ssSendEngCtrlRequest(SsPacket.SSAPI_COMMAND_UNLOCK))
            {
                this.m_isUnlockPending = true;
                this._ssEnableButtonUnock(false);
            }
        }

        /// <summary>
        /// Run is disabled until _ssCompleteEngStart sets the run, pause and stop buttons from the
        /// reply.
        /// </summary>
        private void button_ECP_Run_Click(object sender, System.EventArgs e)
        {
            if (this._ssSendEngCtrlRequest(SsPacket.SSAPI_COMMAND_RUN))
            {
                this.m_isRunPending = true;
                this._ssEnableButtonRun(false);
            }
        }

        /// <summary>
        /// Pause stays disabled until the reply. While m_isPausePending is set, ssSaveEngineConfig
        /// also refuses to save.
        /// </summary>
        private void button_ECP_Pause_Click(object sender, System.EventArgs e)
        {
            if (this._ssSendEngCtrlRequest(SsPacket.SSAPI_COMMAND_PAUSE))
            {
                this.m_isPausePending = true;
                this._ssEnableButtonPause(false);
            }
        }

        /// <summary>
        /// Stop is disabled until _ssCompleteEngStop sets the buttons from the reply.
        /// </summary>
        private void button_ECP_Stop_Click(object sender, System.EventArgs e)
        {
            if (this._ssSendEngCtrlRequest(SsPacket.SSAPI_COMMAND_STOP))
            {
                this.m_isStopPending = true;
                this._ssEnableButtonStop(false);
            }
        }
    }
}
