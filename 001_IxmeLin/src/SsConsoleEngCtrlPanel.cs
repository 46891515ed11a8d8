/*
 * Runs the analyzer trace tab of the engine control panel and the polling behind it. A timer
 * callback counts two countdowns down, each under its own mutex. A worker thread polling every 100
 * ms sends a collect-trace or I/O statistics command whenever a countdown is at zero and its
 * feature is on. UI handlers keep the selected entity type and entity, adapter and port indices
 * under m_traceAccessLock, and send start/stop and load/save-selection commands through the server
 * session's command queue. traceCommon_saveWiresharkK12 appends trace entries to m_k12text as K12
 * text, which the save button writes to a file once tracing stops.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Threading;
using System.IO;
using System.Reflection;
using SimSANs_v4_Common;

namespace IxmeLin
{
    public partial class SsConsoleEngCtrlPanel : Form
    {
        /// <summary>
        /// Disposes the timer handler and clears the field, so a second call finds null and does
        /// nothing, not even writing the log line again.
        /// </summary>
        private void m_stopTimer()
        {
            if (m_timerHandler != null)
            {
                m_timerHandler.Dispose();
                m_timerHandler = null;
                m_writeLog("Timer stopped", 0);
            }
        }

        /// <summary>
        /// Timer callback that advances both polling countdowns. Each one is decremented under its
        /// own mutex; once it is at zero or below, the next tick reloads it from its frequency.
        /// With m_traceFrequency 5 the counter goes 5, 4, 3, 2, 1, 0 and back to 5. So
        /// m_workerThread only sees the zero between the tick that sets it and the next tick,
        /// unless the worker fires first and reloads the counter itself. The data argument is not
        /// read.
        /// </summary>
        private void m_timer(Object data)
        {
            MethodBase methodName = MethodBase.GetCurrentMethod();
            String exMsg = "(" + methodName.Name + ") >> ";

            try
            {       
                // The trace countdown shares m_traceAccessLock with m_workerThread and the UI
                // handlers, and the I/O statistics countdown shares m_nodeAccessLock. Taking them
                // one at a time, never nested, keeps this callback from holding one mutex while
                // waiting for the other.
                m_traceAccessLock.WaitOne();
                if (m_currFreqCnt <= 0)
                {
                    m_currFreqCnt = m_traceFrequency;
                }
                else
                {
                    m_currFreqCnt--;
                }
                m_traceAccessLock.ReleaseMutex();

                m_nodeAccessLock.WaitOne();
                if (m_currIoStatsFreqCnt <= 0)
                {
                    m_currIoStatsFreqCnt = m_ioStatsFrequency;
                }
                else
                {
                    m_currIoStatsFreqCnt--;
                }
                m_nodeAccessLock.ReleaseMutex();
            }
            catch (Exception e)
            {
                // Any failure is rethrown with the method name prepended to the message.
                throw new Exception(exMsg + e.Message);
            }
        }

        /// <summary>
        /// Background loop that turns the countdowns into commands. Every 100 ms it takes the trace
        /// mutex, sends a collect-trace command if tracing is on and the countdown is at zero or
        /// below, and reloads that countdown. It then does the same for I/O statistics under the
        /// node mutex. It exits when m_stopWorkerThread clears m_workerThreadActive, or when the
        /// thread is interrupted.
        /// </summary>
        private void m_workerThread(Object myObj)
        {
            MethodBase methodName = MethodBase.GetCurrentMethod();
            String exMsg = "(" + methodName.Name + ") >> ";
            // These flags record which mutex this thread holds at any moment, so the catch blocks
            // release only what it owns; ReleaseMutex on a mutex the thread does not own throws.
            bool isTraceLock = false;
            bool isNodeLock = false;

            try
            {
                m_writeLog("Worker thread started ...", 0);
    
                // Set here, on the worker's own thread, so the flag is true once the loop starts;
                // m_stopWorkerThread only signals a stop while it is true.
                m_workerThreadActive = true;
                while (true)
                {
                    if (!m_workerThreadActive)
                    {
                        break;
                    }

                    m_traceAccessLock.WaitOne();
                    isTraceLock = true;
                    // Reloading right after sending makes the next command wait a full countdown.
                    // traceCommon_issueCollectTraceCmnd logs its own failures instead of throwing,
                    // so the reload happens even when the send is refused.
                    if (((m_currFreqCnt <= 0) && (m_traceTurnedOn == true)))
                    {
                        traceCommon_issueCollectTraceCmnd();
                        m_currFreqCnt = m_traceFrequency;
                    }
                    m_traceAccessLock.ReleaseMutex();
                    isTraceLock = false;

                    m_nodeAccessLock.WaitOne();
                    isNodeLock = true;
                    if (((m_currIoStatsFreqCnt <= 0) && (m_isIoStatsAutoRefreshOn == true)))
                    {
                        ioStatsIssueCollectDataCmnd();
                        m_currIoStatsFreqCnt = m_ioStatsFrequency;
                    }
                    m_nodeAccessLock.ReleaseMutex();
                    isNodeLock = false;

                    // The 100 ms sleep bounds how long a cleared m_workerThreadActive or a
                    // countdown reaching zero goes unnoticed, and it is where an interrupt usually
                    // lands.
                    Thread.Sleep(100);
                }
                m_writeLog("Worker thread exiting ...", 0);
            }
            catch (ThreadInterruptedException )
            {
                if (isTraceLock == true)
                {
                    m_traceAccessLock.ReleaseMutex();
                }
                if (isNodeLock == true)
                {
                    m_nodeAccessLock.ReleaseMutex();
                }
                m_writeLog("Engine worker thread interrupted ...", 0);
            }
            catch (Exception e)
            {
                if (isTraceLock == true)
                {
                    m_traceAccessLock.ReleaseMutex();
                }
                if (isNodeLock == true)
                {
                    m_nodeAccessLock.ReleaseMutex();
                }
                throw new Exception(exMsg + e.Message);
            }
        }

        /// <summary>
        /// Asks the worker loop to stop, then blocks the caller in Join until the loop exits, which
        /// takes up to one 100 ms sleep plus any command being sent. If the worker handle is null
        /// or the flag is already cleared, nothing is done.
        /// </summary>
        private void m_stopWorkerThread()
        {
            MethodBase methodName = MethodBase.GetCurrentMethod();
            String exMsg = "(" + methodName.Name + ") >> ";

            try
            {
                if ((m_workerThreadActive == true) && (m_workerThreadHandle != null))
                {
                    m_workerThreadActive = false;
                    m_workerThreadHandle.Join();
                }
            }
            catch (Exception e)
            {
                throw new Exception(exMsg + e.Message);
            }
        }

        /// <summary>
        /// Clears the trace port selection and both combo boxes, but only while tracing is off;
        /// during a trace the selection the engine was started with stays in place.
        /// </summary>
        private void ___button_trace_refresh_Click(object sender, EventArgs e)
        {
            m_traceAccessLock.WaitOne();
            if (m_traceTurnedOn == false)
            {
                m_selectedTraceEntityType = 0;
                m_selectedTraceEntityIdx = -1;
                m_selectedTraceAdaptIdx = -1;
                m_selectedTracePortIdx = -1;
                comboBox_trace_entityType.Text = "";
                comboBox_trace_port.Text = "";
                comboBox_trace_port.Items.Clear();
            }
            m_traceAccessLock.ReleaseMutex();
        }

        /// <summary>
        /// Runs on the UI thread through BeginInvoke from
        /// traceCommon_completeLoadSavePortSelection. After a load, with tracing off and all three
        /// indices non-negative, it shows the loaded selection in the combo boxes. Entity, adapter
        /// and port indices must be below 64, 4 and 4 for a host, below 4, 16 and 8 for a storage
        /// device, and below 4, 8 and 64 for a switch. An out-of-range or unknown selection leaves
        /// the text as it was.
        /// </summary>
        private void traceCommon_refreshTracePortSelection(Boolean isLoad)
        {
            m_traceAccessLock.WaitOne();
            if ((isLoad == true) && (m_traceTurnedOn == false) && (m_selectedTraceEntityIdx >= 0) && (m_selectedTraceAdaptIdx >= 0) && (m_selectedTracePortIdx >= 0))
            {
                if ((m_selectedTraceEntityType == 1) || (m_selectedTraceEntityType == 2) || (m_selectedTraceEntityType == 3))
                {
                    if ((m_selectedTraceEntityType == 1) && (m_selectedTraceEntityIdx < 64) && (m_selectedTraceAdaptIdx < 4) && (m_selectedTracePortIdx < 4))
                    {
                        comboBox_trace_entityType.Text = "Client Host";
                        comboBox_trace_port.Text = "host[" + m_selectedTraceEntityIdx + "].adapter[" + m_selectedTraceAdaptIdx + "].port[" + m_selectedTracePortIdx + "]";
                    }
                    else if ((m_selectedTraceEntityType == 2) && (m_selectedTraceEntityIdx < 4) && (m_selectedTraceAdaptIdx < 16) && (m_selectedTracePortIdx < 8))
                    {
                        comboBox_trace_entityType.Text = "Storage Device";
                        comboBox_trace_port.Text = "dev[" + m_selectedTraceEntityIdx + "].feib[" + m_selectedTraceAdaptIdx + "].port[" + m_selectedTracePortIdx + "]";
                    }
                    else if ((m_selectedTraceEntityType == 3) && (m_selectedTraceEntityIdx < 4) && (m_selectedTraceAdaptIdx < 8) && (m_selectedTracePortIdx < 64))
                    {
                        comboBox_trace_entityType.Text = "SAN Switch";
                        comboBox_trace_port.Text = "sw[" + m_selectedTraceEntityIdx + "].linecard[" + m_selectedTraceAdaptIdx + "].port[" + m_selectedTracePortIdx + "]";
                    }
                }
            }
            // Reached for saves and for rejected loads as well, so the lock-out begun in
            // traceCommon_loadSavePortSelection always ends here after a successful reply.
            button_trace_save.Enabled = true;
            button_trace_load.Enabled = true;
            comboBox_trace_entityType.Enabled = true;
            comboBox_trace_port.Enabled = true;
            m_traceAccessLock.ReleaseMutex();
        }

        /// <summary>
        /// Handles the reply to a load or save selection command. It reads the load flag and the
        /// four selection values back from the reserved fields that
        /// traceCommon_issueLoadSavePortSelectionCmnd fills. A -1 index sent as 4294967295 comes
        /// back as -1 through the int casts. The selection fields are overwritten before the status
        /// is checked and before the trace mutex is taken. On status 0 the display refresh is
        /// posted to the UI thread; otherwise the failure is logged with reasonStr and the controls
        /// are re-enabled here.
        /// </summary>
        private void traceCommon_completeLoadSavePortSelection(SsPacket cmnd, byte[] buff, int offset, int maxLen, String reasonStr)
        {
            Boolean isLoad = (cmnd.m_reserved == 1) ? true : false;
            m_selectedTraceEntityIdx = (int)cmnd.m_reserved_1;
            m_selectedTraceAdaptIdx = (int)cmnd.m_reserved_2;
            m_selectedTracePortIdx = (int)cmnd.m_reserved_3;
            m_selectedTraceEntityType = (int)cmnd.m_reserved_4;
            string lsStr = isLoad ? "load" : "save";

            if (cmnd.m_status == 0)
            {
                m_writeLog(lsStr + " trace port selection succeeded", 0);
                
                m_traceAccessLock.WaitOne();
                // BeginInvoke queues the refresh without waiting, so holding the trace mutex
                // around it does not block on the UI thread; the refresh takes the mutex itself
                // once it runs.
                _refreshTracePortSelection d = new _refreshTracePortSelection(traceCommon_refreshTracePortSelection);
                BeginInvoke(d, isLoad);
                m_traceAccessLock.ReleaseMutex();
            }
            else
            {
                m_writeLog(lsStr + " trace port selection failed, reasonStr: " + reasonStr, 0);

                m_traceAccessLock.WaitOne();
                button_trace_save.Enabled = true;
                button_trace_load.Enabled = true;
                comboBox_trace_entityType.Enabled = true;
                comboBox_trace_port.Enabled = true;
                m_traceAccessLock.ReleaseMutex();
            }
        }

        /// <summary>
        /// Builds and queues the command that asks the engine to load or save the trace port
        /// selection, with no payload. It refuses while a load or save is marked pending, while
        /// m_engState is 0, or when the engine node, server node or connection is missing. In each
        /// case it throws, so traceCommon_loadSavePortSelection can show the message.
        /// </summary>
        private void traceCommon_issueLoadSavePortSelectionCmnd(Boolean isLoad, int entityIdx, int adaptIdx, int portIdx, int entityType)
        {
            MethodBase methodName = MethodBase.GetCurrentMethod();
            String exMsg = "(SsConsoleEngCtrlPanel." + methodName.Name + ") >> ";
            bool isCmndQueueLock = false;

            try
            {
                if ((m_isLoadPending == true) || (m_isSavePending == true))
                {
                    throw new Exception("Load/Save request in progress (" + m_isLoadPending + ", " + m_isSavePending + ")");
                }

                if (m_engState == 0)
                {
                    throw new Exception("Engine is offlined. Please start engine.");
                }

                if (m_engNode == null)
                {
                    throw new Exception("Engine node is null");
                }
                if (m_engNode.m_servNode == null)
                {
                    throw new Exception("Server node is null");
                }
                // Both the socket's Connected state and the session's own m_isConnected flag must
                // be true before a command is queued.
                if ((m_engNode.m_servNode.m_socketSession.Connected == false) || (m_engNode.m_servNode.m_isConnected == false))
                {
                    throw new Exception("Server is not connected");
                }
                uint cmndId = m_engNode.m_servNode.m_sessCtrl.m_getNextCmndId();
                uint destNodeType = 27;
                uint destNodeId = 1;
                SsPacket cmd = new SsPacket(cmndId, destNodeType, 1, destNodeId, m_engNode.m_servNode.m_localConsoleClientId, m_engNode.m_engineId, 15, 1);
                // The load flag and selection travel in the reserved header fields, which the
                // reply handler reads back; negative indices wrap through the uint casts, so -1
                // becomes 4294967295.
                cmd.m_reserved = (isLoad == true) ? 1u : 0u;
                cmd.m_reserved_1 = (uint)entityIdx;
                cmd.m_reserved_2 = (uint)adaptIdx;
                cmd.m_reserved_3 = (uint)portIdx;
                cmd.m_reserved_4 = (uint)entityType;
                cmd.m_payloadLen = 0;
                // Serialises the header into the transmit buffer; it follows every field
                // assignment so the zero payload length and reserved values are included.
                cmd.m_setDataIntoBuff();

                // The flag returned by acquisition is what both this path and the catch block hand
                // to the release call; it stays false when an exception comes before acquisition.
                isCmndQueueLock = m_engNode.m_servNode.m_sessCtrl.m_acquireCmndQueueAccessLock();
                m_engNode.m_servNode.m_sessCtrl.m_startNewCmnd(cmd, m_engNode.m_servNode.m_socketSession);
                m_engNode.m_servNode.m_sessCtrl.m_releaseCmndQueueAccessLock(isCmndQueueLock);
            }
            catch (Exception e)
            {
                if ((m_engNode != null) && (m_engNode.m_servNode != null))
                {
                    m_engNode.m_servNode.m_sessCtrl.m_releaseCmndQueueAccessLock(isCmndQueueLock);
                }
                // Only the message of the original exception is kept when rethrowing.
                throw new Exception(e.Message);
            }
        }

        /// <summary>
        /// Shared body of the load and save buttons. The four selection controls are disabled
        /// first, so the request cannot be repeated while it is in flight. On success they stay
        /// disabled until the reply handler re-enables them; on any failure they are re-enabled
        /// here after the message box. Both operations need the engine locked by this console and
        /// no fast commit running.
        /// </summary>
        private void traceCommon_loadSavePortSelection(Boolean isLoad)
        {
            MethodBase methodName = MethodBase.GetCurrentMethod();
            String exMsg = "(SsConsoleEngCtrlPanel." + methodName.Name + ") >> ";
            bool isLockOn = false;

            button_trace_save.Enabled = false;
            button_trace_load.Enabled = false;
            comboBox_trace_entityType.Enabled = false;
            comboBox_trace_port.Enabled = false;

            string lsStr = isLoad ? "load" : "save";

            try
            {
                if (m_isEngLockedByMe == false)
                {
                    throw new Exception("Please lock engine before attempting to " + lsStr + " port selection. To lock engine, go to [Engine Control] tab and press [Lock Engine] button.");
                }
                else if (m_fastCommitOn == true)
                {
                    throw new Exception("Another fast commit command " + m_currFastCommitCmnd + " is in progress.");
                }


                m_traceAccessLock.WaitOne();
                isLockOn = true;

                // Loading is refused while tracing, since the reply would replace the selection
                // the running trace uses. A save needs type 1, 2 or 3 and three non-negative
                // indices. A load goes ahead with whatever partial selection exists, as the reply
                // overwrites it.
                if ((isLoad == true) && (m_traceTurnedOn == true))
                {
                    throw new Exception("Please stop trace before loading port selection");
                }
                if ((m_selectedTraceEntityIdx < 0) || (m_selectedTraceAdaptIdx < 0) || (m_selectedTracePortIdx < 0) || ((m_selectedTraceEntityType != 1) && (m_selectedTraceEntityType != 2) && (m_selectedTraceEntityType != 3)))
                {
                    if (isLoad == false)
                    {
                        throw new Exception("Please select an entity and a port.");
                    }
                }

                // The command is queued while the trace mutex is still held, so the selection sent
                // cannot change between the checks and the send.
                traceCommon_issueLoadSavePortSelectionCmnd(isLoad, m_selectedTraceEntityIdx, m_selectedTraceAdaptIdx, m_selectedTracePortIdx, m_selectedTraceEntityType);
                m_traceAccessLock.ReleaseMutex();
                isLockOn = false;
            }
            catch (Exception e)
            {
                if (isLockOn)
                {
                    m_traceAccessLock.ReleaseMutex();
                }
                MessageBox.Show(e.Message);

                button_trace_save.Enabled = true;
                button_trace_load.Enabled = true;
                comboBox_trace_entityType.Enabled = true;
                comboBox_trace_port.Enabled = true;
            }
        }
               
        private void button_trace_load_Click(object sender, EventArgs e)
        {
            traceCommon_loadSavePortSelection(true);
        }

        private void button_trace_save_Click(object sender, EventArgs e)
        {
            traceCommon_loadSavePortSelection(false);
        }

        /// <summary>
        /// Records the entity type chosen in the combo box: 1 for a client host, 2 for a storage
        /// device, 3 for a SAN switch, 0 otherwise. It then refills the port list from the cached
        /// topology, and does nothing while tracing is on. The trace mutex is held throughout, and
        /// the switch or node mutex is taken inside it, always in that order.
        /// </summary>
        private void comboBox_trace_entityType_SelectedIndexChanged(object sender, EventArgs e)
        {
            m_traceAccessLock.WaitOne();
            if (m_traceTurnedOn == false)
            {
                comboBox_trace_port.Text = "";
                comboBox_trace_port.Items.Clear();

                switch (comboBox_trace_entityType.Text)
                {
                    case "Client Host": m_selectedTraceEntityType = 1; break;
                    case "Storage Device": m_selectedTraceEntityType = 2; break;
                    case "SAN Switch": m_selectedTraceEntityType = 3; break;
                    default: m_selectedTraceEntityType = 0; break;
                }

                // Switch ports are named by the list positions of switch, linecard and port,
                // giving entries such as sw[0].linecard[2].port[5].
                if (m_selectedTraceEntityType == 3)
                {
                    m_sanSwAccessLock.WaitOne();
                    if (m_sanSwData != null)
                    {
                        for (int swIdx = 0; swIdx < m_sanSwData.m_switches.Count; swIdx++)
                        {
                            SsSanSw currSw = (SsSanSw)m_sanSwData.m_switches[swIdx];
                            for (int modIdx = 0; modIdx < currSw.m_mods.Count; modIdx++)
                            {
                                SsSanSwMod currMod = (SsSanSwMod)currSw.m_mods[modIdx];
                                for (int portIdx = 0; portIdx < currMod.m_ports.Count; portIdx++)
                                {
                                    SsSanSwModPort currPort = (SsSanSwModPort)currMod.m_ports[portIdx];
                                    String portStr = "sw[" + swIdx + "].linecard[" + modIdx + "].port[" + portIdx + "]";
                                    comboBox_trace_port.Items.Add(portStr);
                                }
                            }
                        }
                    }
                    m_sanSwAccessLock.ReleaseMutex();
                }

                // Host entries come from nodes whose m_nodeType is 1 and use the node's own
                // m_nodeIdx rather than its list position, while adapter and port numbers are list
                // positions.
                if (m_selectedTraceEntityType == 1)
                {
                    m_nodeAccessLock.WaitOne();
                    if (m_nodeData != null)
                    {
                        for (int nodeIdx = 0; nodeIdx < m_nodeData.m_nodes.Count; nodeIdx++)
                        {
                            SsOneNode currNode = (SsOneNode)m_nodeData.m_nodes[nodeIdx];
                            if (currNode.m_nodeType == 1)
                            {
                                for (int adaptIdx = 0; adaptIdx < currNode.m_adapters.Count; adaptIdx++)
                                {
                                    SsOneNodeAdapt currAdapt = (SsOneNodeAdapt)currNode.m_adapters[adaptIdx];
                                    for (int portIdx = 0; portIdx < currAdapt.m_ports.Count; portIdx++)
                                    {
                                        SsOneNodeAdaptPort currPort = (SsOneNodeAdaptPort)currAdapt.m_ports[portIdx];
                                        String portStr = "host[" + currNode.m_nodeIdx + "].adapter[" + adaptIdx + "].port[" + portIdx + "]";
                                        comboBox_trace_port.Items.Add(portStr);
                                    }
                                }
                            }
                        }
                    }
                    m_nodeAccessLock.ReleaseMutex();
                }

                // Storage devices are the nodes with m_nodeType 2, named
                // dev[...].feib[...].port[...] in the same way.
                if (m_selectedTraceEntityType == 2)
                {
                    m_nodeAccessLock.WaitOne();
                    if (m_nodeData != null)
                    {
                        for (int nodeIdx = 0; nodeIdx < m_nodeData.m_nodes.Count; nodeIdx++)
                        {
                            SsOneNode currNode = (SsOneNode)m_nodeData.m_nodes[nodeIdx];
                            if (currNode.m_nodeType == 2)
                            {
                                for (int adaptIdx = 0; adaptIdx < currNode.m_adapters.Count; adaptIdx++)
                                {
                                    SsOneNodeAdapt currAdapt = (SsOneNodeAdapt)currNode.m_adapters[adaptIdx];
                                    for (int portIdx = 0; portIdx < currAdapt.m_ports.Count; portIdx++)
                                    {
                                        SsOneNodeAdaptPort currPort = (SsOneNodeAdaptPort)currAdapt.m_ports[portIdx];
                                        String portStr = "dev[" + currNode.m_nodeIdx + "].feib[" + adaptIdx + "].port[" + portIdx + "]";
                                        comboBox_trace_port.Items.Add(portStr);
                                    }
                                }
                            }
                        }
                    }
                    m_nodeAccessLock.ReleaseMutex();
                }
            }
            m_traceAccessLock.ReleaseMutex();
        }

        /// <summary>
        /// Parses the chosen port string back into the three selection indices. The text must carry
        /// the keyword of the selected type, so an entry for another type is ignored. Keywords are
        /// stripped, brackets become spaces and whitespace is removed: "sw[1].linecard[3].port[12]"
        /// becomes "[1].[3].[12]", then " 1 . 3 . 12 ", then "1.3.12". Splitting on dots gives 1, 3
        /// and 12.
        /// </summary>
        private void comboBox_trace_port_SelectedIndexChanged(object sender, EventArgs e)
        {
            bool isProceed = false;

            if ((m_selectedTraceEntityType == 1) && (comboBox_trace_port.Text.Contains("host") == true))
            {
                isProceed = true;
            }

            if ((m_selectedTraceEntityType == 2) && (comboBox_trace_port.Text.Contains("dev") == true))
            {
                isProceed = true;
            }

            if ((m_selectedTraceEntityType == 3) && (comboBox_trace_port.Text.Contains("sw") == true))
            {
                isProceed = true;
            }

            if (isProceed == false)
            {
                return;
            }


            String tmpStr = comboBox_trace_port.Text;
            tmpStr = tmpStr.Replace("host", "");
            tmpStr = tmpStr.Replace("adapter", "");
            tmpStr = tmpStr.Replace("dev", "");
            tmpStr = tmpStr.Replace("feib", "");
            tmpStr = tmpStr.Replace("sw", "");
            tmpStr = tmpStr.Replace("linecard", "");
            tmpStr = tmpStr.Replace("port", "");
            tmpStr = tmpStr.Replace('[', ' ');
            tmpStr = tmpStr.Replace(']', ' ');
            tmpStr = SsConst.ssRemoveWhiteSpaces(tmpStr);

            m_traceAccessLock.WaitOne();
            {
                // Indices are reset first, so text that strips to nothing leaves no port selected,
                // which button_trace_startStop_Click rejects.
                m_selectedTraceEntityIdx = -1;
                m_selectedTraceAdaptIdx = -1;
                m_selectedTracePortIdx = -1;
                if(tmpStr != "")
                {
                    string[] tmpArr = tmpStr.Split(".".ToCharArray());
                    m_selectedTraceEntityIdx = Convert.ToInt32(tmpArr[0]);
                    m_selectedTraceAdaptIdx = Convert.ToInt32(tmpArr[1]);
                    m_selectedTracePortIdx = Convert.ToInt32(tmpArr[2]);
                }
            }
            m_traceAccessLock.ReleaseMutex();
        }

        /// <summary>
        /// Sets the enabled state of the entity, port, load and start/stop controls in one step;
        /// the save button is not touched. Callers that already hold m_traceAccessLock pass
        /// holdLockPriorCall true, so the mutex is neither taken nor released here. With shutTrace
        /// true the button returns to "Start" and m_traceTurnedOn is cleared, the pairing
        /// button_trace_startStop_Click treats as a stopped trace.
        /// </summary>
        private void traceCommon_enableDisableControls(Boolean holdLockPriorCall, Boolean enable, Boolean shutTrace)
        {
            if (holdLockPriorCall == false)
            {
                m_traceAccessLock.WaitOne();
            }
            comboBox_trace_entityType.Enabled = enable;
            comboBox_trace_port.Enabled = enable;
            button_trace_load.Enabled = enable;

            button_trace_startStop.Enabled = enable;
            // Yellow marks the start/stop button as usable; when disabled it returns to the
            // default control colour.
            if (button_trace_startStop.Enabled == true)
            {
                button_trace_startStop.BackColor = Color.Yellow;
            }
            else
            {
                button_trace_startStop.BackColor = SystemColors.Control;
            }

            if (shutTrace == true)
            {
                button_trace_startStop.Text = "Start";
                m_traceTurnedOn = false;
            }
            if (holdLockPriorCall == false)
            { 
                m_traceAccessLock.ReleaseMutex();
            }
        }

        /// <summary>
        /// Queues a payload-free collect-trace command. It is called from m_workerThread with the
        /// trace mutex held, and needs the engine locked by this console and m_engState neither 0
        /// nor 2. Any failure, including the connection checks, is written to the log rather than
        /// thrown, so the worker loop keeps running and tries again at the next countdown.
        /// </summary>
        private void traceCommon_issueCollectTraceCmnd()
        {
            MethodBase methodName = MethodBase.GetCurrentMethod();
            String exMsg = "(SsConsoleEngCtrlPanel." + methodName.Name + ") >> ";
            bool isCmndQueueLock = false;


            try
            {
                 if (m_isEngLockedByMe == false)
                {
                    throw new Exception("Engine is not locked. Please go to [Engine Control] tab and click [Lock Engine] button.");
                }
                else if ((m_engState == 0) || (m_engState == 2))
                {
                    throw new Exception("Engine is either offline or paused. Please go to [Engine Control] tab and clock [Run Engine] button.");
                }

                if (m_engNode == null)
                {
                    throw new Exception("Engine node is null");
                }
                if (m_engNode.m_servNode == null)
                {
                    throw new Exception("Server node is null");
                }
                if ((m_engNode.m_servNode.m_socketSession.Connected == false) || (m_engNode.m_servNode.m_isConnected == false))
                {
                    throw new Exception("Server is not connected");
                }
                
                uint cmndId = m_engNode.m_servNode.m_sessCtrl.m_getNextCmndId();
                uint destNodeType = 13;
                uint destNodeId = 1;
                SsPacket cmd = new SsPacket(cmndId, destNodeType, 1, destNodeId, m_engNode.m_servNode.m_localConsoleClientId, m_engNode.m_engineId, 15, 1);
                cmd.m_payloadLen = 0;
                cmd.m_setDataIntoBuff();

                isCmndQueueLock = m_engNode.m_servNode.m_sessCtrl.m_acquireCmndQueueAccessLock();
                m_engNode.m_servNode.m_sessCtrl.m_startNewCmnd(cmd, m_engNode.m_servNode.m_socketSession);
                m_engNode.m_servNode.m_sessCtrl.m_releaseCmndQueueAccessLock(isCmndQueueLock);
            }
            catch (Exception e)
            {
                if ((m_engNode != null) && (m_engNode.m_servNode != null))
                {
                    m_engNode.m_servNode.m_sessCtrl.m_releaseCmndQueueAccessLock(isCmndQueueLock);
                }
                m_writeLog(exMsg + e.Message, 0);
            }
        }

        /// <summary>
        /// Starts or stops the analyzer trace on the selected port. The operation comes from
        /// m_traceTurnedOn and the button text together: on with "Stop" means stop, off with
        /// "Start" means start, and any mismatch is refused. Before sending, the frequency is read,
        /// the countdown reset, a full selection required and the trace controls disabled.
        /// m_traceTurnedOn and the button text are not changed here, and the controls stay disabled
        /// after the send. Errors show a message box after the locks are released.
        /// </summary>
        private void button_trace_startStop_Click(object sender, EventArgs e)
        {
            MethodBase methodName = MethodBase.GetCurrentMethod();
            String exMsg = "(SsConsoleEngCtrlPanel." + methodName.Name + ") >> ";
            bool isLockOn = false;
            bool isCmndQueueLock = false;

            try
            {
 
                if (m_isEngLockedByMe == false)
                {
                    throw new Exception("Please lock engine before attempting to turn on/off trace. To lock engine, go to [Engine Control] tab and press [Lock Engine] button.");
                }
                else if ((m_engState == 0) || (m_engState == 2))
                {
                    throw new Exception("Unable to turn on trace for offline or paused engine. To start engine, go to [Engine Control] tab and pre [Run Engine] button.");
                }

                if (m_engNode == null)
                {
                    throw new Exception("Engine node is null");
                }
                if (m_engNode.m_servNode == null)
                {
                    throw new Exception("Server node is null");
                }
                if ((m_engNode.m_servNode.m_socketSession.Connected == false) || (m_engNode.m_servNode.m_isConnected == false))
                {
                    throw new Exception("Server is not connected");
                }


                m_traceAccessLock.WaitOne();
                isLockOn = true;
                bool isTraceStart = true;
                if (m_traceTurnedOn && (button_trace_startStop.Text == "Stop"))
                {
                    isTraceStart = false;
                    m_writeLog("Turning off analyzer trace ...", 0);
                }
                else if (!m_traceTurnedOn && (button_trace_startStop.Text == "Start"))
                {
                    m_writeLog("Turning on analyzer trace ...", 0);
                }
                else
                {
                    throw new Exception("Unable to identify trace start/stop operation type");
                }
                int startStopVal = isTraceStart ? 1 : 0;
                if (m_traceTurnedOn == true)
                {
                    if (isTraceStart == true)
                    {
                        throw new Exception("Trace was already turned on");
                    }
                }
                else
                {
                    if (isTraceStart == false)
                    {
                        throw new Exception("Trace was already turned off");
                    }
                }

                // A non-numeric entry makes Convert.ToInt32 throw, ending in the message box; zero
                // or a negative count is replaced by 5 in both the field and the text box.
                m_traceFrequency = Convert.ToInt32(textBox_trace_frequence.Text);
                if (m_traceFrequency <= 0)
                {
                    textBox_trace_frequence.Text = "5";
                    m_traceFrequency = 5;
                }
                // Resetting the countdown makes the first collect command follow a full countdown
                // after the start.
                m_currFreqCnt = m_traceFrequency;

                if ((m_selectedTraceEntityType == 0) || (m_selectedTraceEntityIdx == -1) || (m_selectedTraceAdaptIdx == -1) || (m_selectedTracePortIdx == -1))
                {
                    throw new Exception("Please select Entity Type and Port");
                }

                traceCommon_enableDisableControls(true, false, false);

                // A new start discards the previous trace tree and K12 text, so a saved file holds
                // only the latest run.
                if (isTraceStart == true)
                {
                    treeView_trace_entry.Nodes.Clear();
                    m_k12text = "";
                }

                SsStartStopTrace startStopTrace = new SsStartStopTrace(startStopVal, m_selectedTraceEntityType, m_selectedTraceEntityIdx, m_selectedTraceAdaptIdx, m_selectedTracePortIdx);

                uint cmndId = m_engNode.m_servNode.m_sessCtrl.m_getNextCmndId();
                uint destNodeType = (uint)((isTraceStart == true) ? SsConst.CMND_CODE_START_TRACE: SsConst.CMND_CODE_STOP_TRACE);
                uint destNodeId = 1;
                SsPacket cmd = new SsPacket(cmndId, destNodeType, 1, destNodeId, m_engNode.m_servNode.m_localConsoleClientId, m_engNode.m_engineId, 15, 1);

                // The payload starts after the first 168 bytes of the transmit buffer and may use
                // the rest of it. The SsStartStopTrace writer returns how many bytes it wrote,
                // which becomes the payload length and extends m_xmitBuffLen.
                int reservedLen = 168;
                int maxPayloadBuffLen = cmd.m_xmitBuff.Length - reservedLen;
                int payloadBuffLen = startStopTrace.m_setDataIntoBuff(ref cmd.m_xmitBuff, ref reservedLen, ref maxPayloadBuffLen);
                cmd.m_payloadLen = (uint)payloadBuffLen;
                cmd.m_xmitBuffLen += (int)(payloadBuffLen);

                // Called after the payload length is set, so the header written into the buffer
                // carries it.
                cmd.m_setDataIntoBuff();

                isCmndQueueLock = m_engNode.m_servNode.m_sessCtrl.m_acquireCmndQueueAccessLock();
                m_engNode.m_servNode.m_sessCtrl.m_startNewCmnd(cmd, m_engNode.m_servNode.m_socketSession);
                m_engNode.m_servNode.m_sessCtrl.m_releaseCmndQueueAccessLock(isCmndQueueLock);

                m_traceAccessLock.ReleaseMutex();
                isLockOn = false;
            }
            catch (Exception ex)
            {
                if ((m_engNode != null) && (m_engNode.m_servNode != null))
                {
                    m_engNode.m_servNode.m_sessCtrl.m_releaseCmndQueueAccessLock(isCmndQueueLock);
                }
                if (isLockOn == true)
                {
                    m_traceAccessLock.ReleaseMutex();
                }
                MessageBox.Show(exMsg + ex.Message);
            }
        }


        /// <summary>
        /// Computes a table-driven CRC over the whole array. The register starts at all ones; for
        /// each byte it shifts right by 8 and is XORed with the CRCTable entry indexed by its low 8
        /// bits XORed with the byte. It is inverted at the end. Because &amp; binds tighter than ^
        /// in C#, the index is (crc &amp; 0xff) ^ byte. The result bytes are most significant
        /// first, so 0x11223344 returns 11, 22, 33, 44, and an empty array gives four zero bytes.
        /// </summary>
        public static byte[] crc32Calculate(byte[] Value)
        {
            UInt32 iCRC32 = 0xffffffff;

            for (int i = 0; i < Value.Length; i++)
            {
                iCRC32 = (iCRC32 >> 8) ^ CRCTable[iCRC32 & 0xff ^ Value[i]];
            }
            iCRC32 ^= 0xffffffff;
            byte[] CheckSum = new byte[4];
            CheckSum[0] = (byte)(iCRC32 >> 24);
            CheckSum[1] = (byte)(iCRC32 >> 16);
            CheckSum[2] = (byte)(iCRC32 >> 8);
            CheckSum[3] = (byte)(iCRC32);
            return CheckSum;
        }


        /// <summary>
        /// Writes the collected K12 text to a file chosen by the user, refusing when nothing has
        /// been collected or while tracing is on. The write holds m_traceAccessLock so the text is
        /// read as a whole, and the byte count passed is the character count of m_k12text.
        /// </summary>
        private void button_trace_saveWireshark_Click(object sender, EventArgs e)
        {
            if (m_k12text == "")
            {
                MessageBox.Show("No trace collected. Nothing to save.");
                return;
            }

            if (m_traceTurnedOn == true)
            {
                MessageBox.Show("Unable to trace while analyzer is turned on. Please stop analyzer first.");
                return;
            }

            Stream myStream;
            SaveFileDialog saveFileDialog = new SaveFileDialog();

            saveFileDialog.Filter = "Wireshark K12 txt files (*.txt)|*.txt";
            saveFileDialog.FilterIndex = 2;
            saveFileDialog.RestoreDirectory = true;

            if (saveFileDialog.ShowDialog() == DialogResult.OK)
            {
                if ((myStream = saveFileDialog.OpenFile()) != null)
                {
                    m_traceAccessLock.WaitOne();
                    myStream.Write(SsConst.ssStringToByteArray(m_k12text), 0, m_k12text.Length);
                    m_traceAccessLock.ReleaseMutex();
                    myStream.Close();
                }
            }
        }

        /// <summary>
        /// Appends one trace entry to m_k12text: a separator line, a timestamp line ending in
        /// ETHER, then "|0   " and each printed byte as "|" plus two hex digits, closed by "|" and
        /// a blank line. For protocols 1 and 2 a CRC is first recomputed over part of the frame and
        /// stored back into traceEntry.m_traceBuff, changing it in place. Protocol 3 is printed as
        /// captured, and any other value gets the header lines with no bytes.
        /// </summary>
        private void traceCommon_saveWiresharkK12(SsTraceEntry traceEntry)
        {
            m_k12text = m_k12text + "+---------+---------------+----------+" + "\r\n";

            // The raw time is split by repeated division by 1000. For example, 3723004005006 ns
            // leaves 6 ns, then 3723004005 leaves 5 us, then 3723004 leaves 4 ms, giving 3723 s.
            // It is printed as 01:02:03,004,005,006; hours are not wrapped.
            UInt64 totalNs = traceEntry.m_rawTimeNs;
            UInt64 totalNs_nsec = totalNs % 1000;
            totalNs = totalNs / 1000;
            UInt64 totalNs_usec = totalNs % 1000;
            totalNs = totalNs / 1000;
            UInt64 totalNs_msec = totalNs % 1000;
            totalNs = totalNs / 1000;
            // For example, 3723 s is printed as 01:02:03.
            UInt64 totalNs_sec = totalNs;
            UInt64 totalNs_sec_s = totalNs_sec % 60;
            UInt64 totalNs_sec_min = totalNs_sec / 60; 
            UInt64 totalNs_min = totalNs_sec_min % 60;
            UInt64 totalNs_hr = totalNs_sec_min / 60;

            m_k12text = m_k12text + totalNs_hr.ToString("D2") + ":" + totalNs_min.ToString("D2") + ":" + totalNs_sec_s.ToString("D2") + "," + totalNs_msec.ToString("D3") + "," + totalNs_usec.ToString("D3") + "," + totalNs_nsec.ToString("D3");
            m_k12text = m_k12text + "   ETHER" + "\r\n";
            m_k12text = m_k12text + "|0   ";


            // For protocol 2 the CRC covers bytes 32 up to m_actualLen - 8 and is stored in the
            // four bytes that follow. For example, m_actualLen 100 gives a CRC over bytes 32 to
            // 91, written to 92 to 95, and all 100 bytes are then printed. When m_actualLen - 8 is
            // 32 or less, the CRC step is skipped but the bytes are still printed.
            if (traceEntry.m_proto == 2)
            {
                int fcOffset = 32;
                int actualLen = (int)traceEntry.m_actualLen - 8;
                int crcOffset = actualLen;
                if (fcOffset < actualLen)
                {
                    byte[] tmpArr = new byte[actualLen - fcOffset];
                    Array.Copy(traceEntry.m_traceBuff, fcOffset, tmpArr, 0, actualLen - fcOffset);
                    byte[] crcArr = crc32Calculate(tmpArr);
                    // crcArr is most significant first, so storing crcArr[3] first puts 0x11223344
                    // into the buffer as 44, 33, 22, 11.
                    traceEntry.m_traceBuff[crcOffset] = crcArr[3];
                    traceEntry.m_traceBuff[crcOffset + 1] = crcArr[2];
                    traceEntry.m_traceBuff[crcOffset + 2] = crcArr[1];
                    traceEntry.m_traceBuff[crcOffset + 3] = crcArr[0];
                }

                for (int i = 0; i < (int)(traceEntry.m_actualLen); i++)
                {
                    m_k12text = m_k12text + "|" + traceEntry.m_traceBuff[i].ToString("x2");
                }
            }
            else if (traceEntry.m_proto == 1)
            {
                int fcOffset = 4;
                int actualLen = (int)traceEntry.m_actualLen - 8;
                int crcOffset = actualLen;
                if (fcOffset < actualLen)
                {
                    byte[] tmpArr = new byte[actualLen - fcOffset];
                    Array.Copy(traceEntry.m_traceBuff, fcOffset, tmpArr, 0, actualLen - fcOffset);
                    byte[] crcArr = crc32Calculate(tmpArr);
                    traceEntry.m_traceBuff[crcOffset] = crcArr[3];
                    traceEntry.m_traceBuff[crcOffset + 1] = crcArr[2];
                    traceEntry.m_traceBuff[crcOffset + 2] = crcArr[1];
                    traceEntry.m_traceBuff[crcOffset + 3] = crcArr[0];
                }

                for (int i = 0; i < 32; i++)
                {
                    m_k12text = m_k12text + "|" + fakeFcoeHdr[i].ToString("x2");
                }

                // This loop runs whether or not the CRC was recomputed, printing from byte 4
                // through the last CRC byte.
                for (int i = fcOffset; i < (crcOffset + 4); i++)
                {
                    m_k12text = m_k12text + "|" + traceEntry.m_traceBuff[i].ToString("x2");
                }

                for (int i = 0; i < 4; i++)
                {
                    m_k12text = m_k12text + "|" + fakeFcoeEof[i].ToString("x2");
                }
            }
            else if (traceEntry.m_proto == 3)
            {
                // Protocol 3 bytes are printed exactly as captured, with no CRC work.
                for (int i = 0; i < (int)(traceEntry.m_actualLen); i++)
                {
                    m_k12text = m_k12text + "|" + traceEntry.m_traceBuff[i].ToString("x2");
                }
            }
            // The closing "|" ends the byte row, and the empty line separates this entry from the
            // next separator line.
            m_k12text = m_k12text + "|" + "\r\n";
            m_k12text = m_k12text + "\r\n";
        }
    }
}
