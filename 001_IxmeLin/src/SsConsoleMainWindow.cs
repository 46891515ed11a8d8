/*
 * Keeps the console's tree of agent server connections and their engines, with a message log below
 * it. Connecting parses the IP and port, opens the socket within 5 seconds, adds the agent node to
 * the tree and only then queues the login request. Disconnecting closes that agent's engine
 * control panels, stops its timer and worker thread, closes the socket, empties its command queue
 * and removes the node. Other threads reach the form through m_writeLog and the public ss...
 * methods, which pass the UI work to the form's thread by BeginInvoke. Three kinds of mutex guard
 * shared state: the agent server list lock for the tree, the log lock for the log text, and each
 * engine's lock for its control panel reference.
 */
using System;
using System.Collections;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Reflection;
using SimSANs_v4_Common;

namespace IxmeLin
{
    /// <summary>
    /// Base of the agent server nodes and engine nodes in the console's tree
    /// </summary>
    public class SsTreeNode : TreeNode
    {
        public const int AGENT_SERVER_NODE = SsConst.NODE_TYPE_AGENT_SERVER;

        /// <summary>
        /// Set only by the typed constructor; the parameterless one leaves it 0.
        /// </summary>
        public int m_nodeType;  // node type

        public SsTreeNode() : base()
        {
        }

        public SsTreeNode(int type) : base()
        {
            m_nodeType = type;
        }
    }

    /// <summary>
    /// One engine populated by an agent server; a child of its SsAgentServerNode
    /// </summary>
    public class SsEngineNode : SsTreeNode
    {
        /// <summary>
        /// Only the offline state is named here; m_engineState below is kept as a plain uint, not
        /// as this enum.
        /// </summary>
        public enum SsEngineStateTypes : uint
        {
            OFFLINE = SsConst.ENGINE_STATE_OFFLINE
        }

        /// <summary>
        /// Back-reference to the parent agent node, used to check that agent's connection before a
        /// panel is opened and to find the agent when an engine is selected.
        /// </summary>
        public SsAgentServerNode m_servNode;
        public String m_engName;
        public String m_owner;          // "ip:port" of the console holding the lock
        public String m_engPhyPath;
        public uint m_engineId;
        public uint m_engineState;      // 0 offline, 1 running, 2 paused

        // guards m_engCtrlPanel; held while the panel is notified
        public Mutex m_ecpAccessLock = new Mutex(false);
        /// <summary>
        /// Read and written only while m_ecpAccessLock is held; the panel itself is created, shown
        /// and closed outside the lock.
        /// </summary>
        public SsConsoleEngCtrlPanel m_engCtrlPanel;   // null when no panel is open

        /// <summary>
        /// The node type is always the engine type; all other values are stored as given, without
        /// checks.
        /// </summary>
        public SsEngineNode(SsAgentServerNode servNode, String engName, String owner,
            String phyPath, uint engineId, uint engineState) : base(SsConst.NODE_TYPE_ENGINE)
        {
            m_servNode = servNode;
            m_engName = engName;
            m_owner = owner;
            m_engPhyPath = phyPath;
            m_engineId = engineId;
            m_engineState = engineState;
        }
    }

    /// <summary>
    /// Main console form; the agent nodes are the top level of treeViewAgentList and their engines
    /// are its second level.
    /// </summary>
    public class SsConsoleMainWindow : System.Windows.Forms.Form
    {
        // the console's own folder, its identity at the agents
        private String m_consolePhyPath = Application.StartupPath + "\\";

        // mutex for agent server list locking (re-entrant)
        private Mutex m_agentServerListAccessLock = new Mutex(false);

        // logging box and lock
        private String m_logMessage = "";
        /// <summary>
        /// Guards m_logMessage, m_logToShow and m_isLogShowCleared, which m_writeLog and _ssShowLog
        /// share across threads.
        /// </summary>
        private Mutex m_logAccessLock = new Mutex(false);

        /// <summary>
        /// Set by FormClosing; from then on neither m_writeLog nor a queued _ssShowLog touches the
        /// message box.
        /// </summary>
        private bool m_isClosing = false;

        /// <summary>
        /// Signatures used to queue the private methods on the form's thread by BeginInvoke.
        /// </summary>
        private delegate void _ssAddEngineNodeCallback(SsAgentServerNode servNode, SsEngineNode engNode);
        private delegate void _ssUpdateMainWindowControlsCallback(SsAgentServerNode servNode);

        //
        // ==================== FUNCTIONS ============================
        //

        #region ---- log function ----
        // write a new message to log box; called from socket, timer and worker threads too
        public void m_writeLog(String newMsg, int severity)
        {
            // Tells the catch block whether the log lock is still held, so it is released once and
            // only by its owner.
            bool isLogLockAcquired = false;

            try
            {
                m_logAccessLock.WaitOne();
                isLogLockAcquired = true;

                // Once the kept text reaches SsConst.SIZE_MAX_LOG characters it starts again empty
                // instead of being trimmed.
                if (m_logMessage.Length >= SsConst.SIZE_MAX_LOG)
                {
                    m_logMessage = "";
                    // the box is emptied with it, and lines not shown yet are dropped with it
                    m_logToShow = "";
                    m_isLogShowCleared = true;
                }
                String preFix = "[" + DateTime.Now.ToString() + "] ";
                String logMessage = preFix + newMsg + "\n";
                // New lines go on top: with "[t1] a\n" kept, logging "b" gives "[t2] b\n[t1] a\n",
                // newest first.
                m_logMessage = logMessage + m_logMessage;
                m_logToShow = logMessage + m_logToShow;

                // Released before the box is touched, so other threads can keep logging while the
                // box is redrawn.
                m_logAccessLock.ReleaseMutex();
                isLogLockAcquired = false;

                // the box is only written on its own thread, once for all the lines logged
                // while a refresh is queued
                if (this.InvokeRequired)
                {
                    // At most one refresh is queued at a time; lines logged before it runs gather
                    // in m_logToShow and are all shown by that one call.
                    if (!m_isLogShowPending)
                    {
                        m_isLogShowPending = true;
                        this.BeginInvoke(new _ssShowLogCallback(_ssShowLog));
                    }
                }
                else if (m_isClosing == false)
                {
                    // On the form's own thread the lines are shown at once, unless the form is
                    // closing.
                    _ssShowLog();
                }
            }
            catch (Exception)
            {
                // never throw: callers log from their catch blocks
                if (isLogLockAcquired)
                {
                    m_logAccessLock.ReleaseMutex();
                }
            }
        }

        // lines logged and not shown yet (newest first), and whether the box is to be emptied
        // first; both are kept under the log lock, as is the reset of the pending refresh
        private String m_logToShow = "";
        private bool m_isLogShowCleared = false;
        private bool m_isLogShowPending = false;

        private delegate void _ssShowLogCallback();

        /// <summary>
        /// Takes the pending lines and the clear flag and resets them under the log lock, then
        /// writes to the box outside it, so a slow redraw does not hold up logging threads.
        /// </summary>
        private void _ssShowLog()
        {
            m_logAccessLock.WaitOne();
            String logToShow = m_logToShow;
            bool isLogShowCleared = m_isLogShowCleared;
            m_logToShow = "";
            m_isLogShowCleared = false;
            m_isLogShowPending = false;
            m_logAccessLock.ReleaseMutex();

            // Lines taken after closing has begun are dropped, not shown.
            if (m_isClosing == true)
            {
                return;
            }
            if (isLogShowCleared)
            {
                // Set when m_writeLog restarted the log past its size limit, so the box is emptied
                // before the new lines go in.
                richTextBoxMessages.Clear();
            }
            // Only the new lines are put in, at the top of the box: setting the whole text of a
            // long box takes seconds. The lines below move down and are drawn again.
            richTextBoxMessages.Select(0, 0);
            richTextBoxMessages.SelectedText = logToShow;
            richTextBoxMessages.Invalidate();
        }
        #endregion

        #region ---- lock & unlock functions ----
        // acquire agent server list access lock; return true if succeed; return false if failed
        public bool m_acquireAgentServerListAccessLock()
        {
            // A Mutex is re-entrant for its owning thread, so a thread already holding the lock
            // gets true again, but each true result needs its own release.
            bool isListLockAcquired = false;
            try
            {
                m_agentServerListAccessLock.WaitOne();
                isListLockAcquired = true;
            }
            catch (Exception e)
            {
                m_writeLog(e.TargetSite + " : failed to acquire agent server list lock", 0);
            }
            return isListLockAcquired;
        }

        // release agent server list access lock
        public void m_releaseAgentServerListAccessLock(bool holdLock)
        {
            // Takes the acquire result, so callers can call it unconditionally, also from their
            // catch blocks.
            if (holdLock)
            {
                m_agentServerListAccessLock.ReleaseMutex();
            }
        }
        #endregion

        #region ---- agent server and engine nodes ----
        /// <summary>
        /// Runs on the tree's thread; the list lock keeps the engine list still while it is checked
        /// and added to.
        /// </summary>
        private void _ssAddEngineNode(SsAgentServerNode servNode, SsEngineNode engNode)
        {
            MethodBase mb = MethodBase.GetCurrentMethod();
            bool res = false;
            try
            {
                res = m_acquireAgentServerListAccessLock();
                if (res == true)
                {
                    // the add is queued, so the same engine may have been queued twice;
                    // nor is a disconnected agent given new engines
                    bool isDupNode = false;
                    // Every child is cast to SsEngineNode; any other child type would throw and
                    // the catch below would log it.
                    foreach (SsEngineNode node in servNode.Nodes)
                    {
                        if (node.m_engineId == engNode.m_engineId)
                        {
                            isDupNode = true;
                            break;
                        }
                    }
                    // A removed agent node has no TreeView, so engines still queued for a
                    // disconnected agent are dropped here.
                    if ((isDupNode == false) && (servNode.TreeView != null))
                    {
                        servNode.Nodes.Add(engNode);
                        servNode.m_engineCount = servNode.Nodes.Count;
                        servNode.Expand();
                        // The id is hex, right-aligned in 4 characters: id 26 shows as "  1A".
                        m_writeLog("Added engine " + engNode.m_engName + " (" +
                            String.Format("{0,4:X}", engNode.m_engineId) + ") of agent server " +
                            servNode.m_ipAddr.ToString() + ":" + servNode.m_port, 0);
                    }
                }
                // Released before the node text is redrawn; res is cleared so the catch does not
                // release the lock a second time.
                m_releaseAgentServerListAccessLock(res);
                res = false;

                // the login acc has set the client id by now
                _ssUpdateAgentNodeText(servNode);
            }
            catch (Exception e)
            {
                m_releaseAgentServerListAccessLock(res);
                m_writeLog(mb.Name + " : " + e.Message, 0);
            }
        }

        // Public function (thread-safe) to add an engine node under its agent server node;
        // called in the socket thread while it holds the agent server list lock
        public void ssAddEngineNode(SsAgentServerNode servNode, SsEngineNode engNode)
        {
            MethodBase mb = MethodBase.GetCurrentMethod();
            try
            {
                // BeginInvoke, not Invoke: the calling socket thread holds the list lock that
                // _ssAddEngineNode waits for, so waiting on the UI thread here would leave each
                // thread waiting for the other.
                if (treeViewAgentList.InvokeRequired)
                {
                    _ssAddEngineNodeCallback cb = new _ssAddEngineNodeCallback(_ssAddEngineNode);
                    treeViewAgentList.BeginInvoke(cb, new object[] { servNode, engNode });
                }
                else
                {
                    _ssAddEngineNode(servNode, engNode);
                }
            }
            catch (Exception e)
            {
                m_writeLog(mb.Name + " : " + e.Message, 0);
            }
        }

        private void _ssUpdateAgentNodeText(SsAgentServerNode servNode)
        {
            // NOTE: text is {...0,3}{ip:port|0,32}{clientId|0,8}{hostName}
            servNode.Text = (servNode.m_isConnected ? "o  " : "x  ") +
                String.Format("{0,-32}", servNode.m_ipAddr.ToString() + ":" + servNode.m_port) +
                String.Format("{0,-8:X}", servNode.m_localConsoleClientId) +
                servNode.m_hostName;
            // A lost agent goes back to its original color, and its error text is kept as the
            // node's tooltip.
            servNode.ForeColor = servNode.m_isConnected ? Color.Blue : servNode.m_origForeColor;
            servNode.ToolTipText = servNode.m_errMsg;
        }

        private void _ssUpdateButtons()
        {
            // Only top-level nodes are counted, so each connected agent uses one of the allowed
            // slots.
            buttonConnect.Enabled =
                (treeViewAgentList.Nodes.Count < SsConst.CONSOLE_MAX_NUM_AGENT_CONNECT);

            TreeNode selNode = treeViewAgentList.SelectedNode;
            buttonDisconnect.Enabled = (selNode is SsAgentServerNode) || (selNode is SsEngineNode);
            // Disconnect works on an agent or on any of its engines; opening a panel needs an
            // engine whose agent is still connected.
            buttonOpenEngCtrlPanel.Enabled = (selNode is SsEngineNode) &&
                ((SsEngineNode)selNode).m_servNode.m_isConnected;
        }

        private void _ssUpdateMainWindowControls(SsAgentServerNode servNode)
        {
            MethodBase mb = MethodBase.GetCurrentMethod();
            try
            {
                // A disconnected node's error message is written to the log once here, when the
                // change reaches the form.
                if (servNode.m_isConnected == false)
                {
                    // no more session ticks on a lost or rejected connection
                    servNode.m_stopTimer();
                    m_writeLog(servNode.m_errMsg, 0);
                }
                _ssUpdateAgentNodeText(servNode);
                _ssUpdateButtons();
            }
            catch (Exception e)
            {
                m_writeLog(mb.Name + " : " + e.Message, 0);
            }
        }

        // Public function (thread-safe): called in the socket thread when a login is
        // rejected or the connection is lost
        public void ssUpdateMainWindowControls(SsAgentServerNode servNode)
        {
            MethodBase mb = MethodBase.GetCurrentMethod();
            try
            {
                // Queued on the form's thread without waiting, so the socket thread goes on at
                // once.
                if (this.InvokeRequired)
                {
                    _ssUpdateMainWindowControlsCallback cb =
                        new _ssUpdateMainWindowControlsCallback(_ssUpdateMainWindowControls);
                    this.BeginInvoke(cb, new object[] { servNode });
                }
                else
                {
                    _ssUpdateMainWindowControls(servNode);
                }
            }
            catch (Exception e)
            {
                m_writeLog(mb.Name + " : " + e.Message, 0);
            }
        }

        // queue the console login on the agent server's session
        private void _ssSendLoginRequest(SsAgentServerNode servNode)
        {
            MethodBase mb = MethodBase.GetCurrentMethod();
            bool hasLock = false;
            try
            {
                // The console's own folder path goes into the login command, together with the
                // console client type.
                SsCmndClientLogin logiReq = new SsCmndClientLogin(m_consolePhyPath);
                logiReq.m_clientType = SsConst.CLIENT_TYPE_CONSOLE;

                SsPacket req = new SsPacket(servNode.m_sessCtrl.m_getNextCmndId(),
                    SsPacket.SSAPI_COMMAND_LOGIN,
                    SsConst.FLAGS_REQUEST,
                    SsConst.CONN_TYPE_CON2AGENT,
                    0,
                    0,
                    SsConst.DEF_CMND_TIMEOUT,
                    SsConst.CMND_SOURCE_CONSOLE_MAIN);

                // The payload is written after the 168-byte header
                int currOffset = SsPacket.SS_PACKET_FIX_SIZE;
                // Room left in the transmit buffer after the fixed header, passed so the payload
                // cannot be written past the buffer's end.
                int maxLeftLen = req.m_xmitBuff.Length - currOffset;
                int ccmndLen = logiReq.m_setDataIntoBuff(ref req.m_xmitBuff, ref currOffset, ref maxLeftLen);

                // The payload length and the grown buffer length are set before
                // req.m_setDataIntoBuff() is called last.
                req.m_payloadLen = (uint)ccmndLen;
                req.m_xmitBuffLen += ccmndLen;
                req.m_setDataIntoBuff();

                // The command is started only while the session's command queue lock is held.
                hasLock = servNode.m_sessCtrl.m_acquireCmndQueueAccessLock();
                if (hasLock == true)
                {
                    servNode.m_sessCtrl.m_startNewCmnd(req, servNode.m_socketSession);
                }
                servNode.m_sessCtrl.m_releaseCmndQueueAccessLock(hasLock);
                hasLock = false;

                m_writeLog("Login request sent to agent server " + servNode.m_ipAddr.ToString() +
                    ":" + servNode.m_port + ", physical full path[" + m_consolePhyPath + "]", 0);
            }
            catch (Exception e)
            {
                servNode.m_sessCtrl.m_releaseCmndQueueAccessLock(hasLock);
                // Rethrown with this method's name in front, so buttonConnect_Click's catch logs
                // it and disconnects the agent.
                throw new Exception(mb.Name + " : " + e.Message);
            }
        }

        // close the agent server's engine control panels, stop and remove it
        private void ssDisconnectAgentServer(SsAgentServerNode servNode)
        {
            MethodBase mb = MethodBase.GetCurrentMethod();
            bool res = false;
            bool hasLock = false;
            try
            {
                // Each panel reference is read under its engine's lock, but the panel is closed
                // outside that lock.
                foreach (SsEngineNode engNode in servNode.Nodes)
                {
                    SsConsoleEngCtrlPanel engCtrlPanel = null;
                    engNode.m_ecpAccessLock.WaitOne();
                    engCtrlPanel = engNode.m_engCtrlPanel;
                    engNode.m_ecpAccessLock.ReleaseMutex();
                    if (engCtrlPanel != null)
                    {
                        engCtrlPanel.Close();
                    }
                }

                // The node is marked disconnected first, so a panel opened from now on is refused.
                servNode.m_isConnected = false;
                // the timer first: it works on the socket
                servNode.m_stopTimer();
                servNode.m_stopWorkerThread();
                // no Shutdown: the pending receive ends with the socket disposed
                servNode.m_socketSession.Close();

                // The queue is emptied only after the timer, the worker thread and the socket have
                // been stopped.
                hasLock = servNode.m_sessCtrl.m_acquireCmndQueueAccessLock();
                servNode.m_sessCtrl.m_cleanupCmndQueue();
                servNode.m_sessCtrl.m_releaseCmndQueueAccessLock(hasLock);
                hasLock = false;

                res = m_acquireAgentServerListAccessLock();
                if (res == true)
                {
                    // Removing the node sets its TreeView to null, which makes _ssAddEngineNode
                    // drop engines still queued for this agent.
                    treeViewAgentList.Nodes.Remove(servNode);
                }
                m_releaseAgentServerListAccessLock(res);
                res = false;

                m_writeLog("Disconnected from agent server " + servNode.m_ipAddr.ToString() +
                    ":" + servNode.m_port, 0);
            }
            catch (Exception e)
            {
                servNode.m_sessCtrl.m_releaseCmndQueueAccessLock(hasLock);
                m_releaseAgentServerListAccessLock(res);
                m_writeLog(mb.Name + " : " + e.Message, 0);
            }
            // Buttons are updated whether or not the disconnect succeeded.
            _ssUpdateButtons();
        }

        // open the engine's control panel, one per engine
        public void ssOpenEngCtrlPanel(SsEngineNode engNode)
        {
            MethodBase mb = MethodBase.GetCurrentMethod();
            bool engAccLk = false;
            try
            {
                // Both the node's own flag and the socket's Connected state must hold, or the
                // panel is refused with a message box.
                if ((engNode.m_servNode.m_isConnected == false) ||
                    (engNode.m_servNode.m_socketSession.Connected == false))
                {
                    throw new Exception("Agent server " + engNode.m_servNode.m_ipAddr.ToString() +
                        ":" + engNode.m_servNode.m_port + " is not connected");
                }

                engNode.m_ecpAccessLock.WaitOne();
                engAccLk = true;
                SsConsoleEngCtrlPanel engCtrlPanel = engNode.m_engCtrlPanel;
                engNode.m_ecpAccessLock.ReleaseMutex();
                engAccLk = false;

                // One panel per engine: an open one is brought to the front instead of opening a
                // second.
                if (engCtrlPanel != null)
                {
                    engCtrlPanel.Activate();
                    return;
                }

                engCtrlPanel = new SsConsoleEngCtrlPanel(engNode);
                engCtrlPanel.Show();

                engNode.m_ecpAccessLock.WaitOne();
                engAccLk = true;
                // The reference is stored and the panel told the current engine state in the same
                // locked step, so the panel starts from the state held at that moment.
                engNode.m_engCtrlPanel = engCtrlPanel;
                // the agent server node notifies changes only
                engCtrlPanel.ssNotifyEngineStateChange();
                engNode.m_ecpAccessLock.ReleaseMutex();
                engAccLk = false;
            }
            catch (Exception e)
            {
                if (engAccLk == true)
                {
                    engNode.m_ecpAccessLock.ReleaseMutex();
                }
                // Failures here are shown in a message box, not written to the log.
                MessageBox.Show(mb.Name + " : " + e.Message);
            }
        }
        #endregion

        #region ---- WinForm event handlers ----
        private void buttonConnect_Click(object sender, System.EventArgs e)
        {
            SsAgentServerNode servNode = null;
            bool res = false;
            try
            {
                // IPAddress.Parse and Convert.ToInt32 below throw on bad text, and the catch shows
                // that as the error.
                if ((textBoxAgentIp.Text == "") || (textBoxAgentPort.Text == ""))
                {
                    throw new Exception("Invalid agent server IP or TCP port");
                }
                IPAddress ipAddr = IPAddress.Parse(textBoxAgentIp.Text.Trim());
                int port = Convert.ToInt32(textBoxAgentPort.Text.Trim());

                res = m_acquireAgentServerListAccessLock();
                if (res == true)
                {
                    // A throw here leaves the list lock held; the catch releases it because res is
                    // still true.
                    if (treeViewAgentList.Nodes.Count >= SsConst.CONSOLE_MAX_NUM_AGENT_CONNECT)
                    {
                        throw new Exception("No more than " + SsConst.CONSOLE_MAX_NUM_AGENT_CONNECT +
                            " agent servers can be connected");
                    }
                    foreach (SsAgentServerNode node in treeViewAgentList.Nodes)
                    {
                        // An agent at the same IP address and port cannot be added twice.
                        if (node.m_ipAddr.Equals(ipAddr) && (node.m_port == port))
                        {
                            throw new Exception("Agent server " + ipAddr.ToString() + ":" + port +
                                " is already in the list");
                        }
                    }
                }
                m_releaseAgentServerListAccessLock(res);
                res = false;

                // From here on a failure also disconnects this node, closing its socket and
                // stopping its thread.
                servNode = new SsAgentServerNode(ipAddr, port, this);
                // a missed stop must not keep the process alive
                servNode.m_workerThreadHandle.IsBackground = true;

                IAsyncResult connResult = servNode.m_socketSession.BeginConnect(
                    new IPEndPoint(ipAddr, port), null, null);
                // Waits at most 5000 ms; on timeout EndConnect is never called and the catch
                // closes the socket instead.
                if (connResult.AsyncWaitHandle.WaitOne(5000) == false)
                {
                    throw new Exception("Timed out connecting to agent server " +
                        ipAddr.ToString() + ":" + port);
                }
                // Throws if the connect failed, for instance when it was refused.
                servNode.m_socketSession.EndConnect(connResult);

                servNode.m_isConnected = true;
                try
                {
                    // A failed reverse lookup leaves the IP text as the host name.
                    servNode.m_hostName = Dns.GetHostEntry(ipAddr).HostName;
                }
                catch (Exception)
                {
                    servNode.m_hostName = ipAddr.ToString();
                }
                servNode.m_errMsg = "";

                res = m_acquireAgentServerListAccessLock();
                if (res == true)
                {
                    // The node is in the tree before the login is queued, because engines reported
                    // for an agent that is not in the tree are dropped.
                    treeViewAgentList.Nodes.Add(servNode);
                    _ssUpdateAgentNodeText(servNode);
                }
                m_releaseAgentServerListAccessLock(res);
                res = false;
                m_writeLog("Connected to agent server " + ipAddr.ToString() + ":" + port +
                    " (" + servNode.m_hostName + ")", 0);

                servNode.m_waitForData();
                _ssSendLoginRequest(servNode);

                treeViewAgentList.SelectedNode = servNode;
                _ssUpdateButtons();
            }
            catch (Exception exp)
            {
                // res is true here only if the throw came while the list lock was held.
                m_releaseAgentServerListAccessLock(res);
                m_writeLog(exp.TargetSite.Name + " : " + exp.Message, 0);
                if (servNode != null)
                {
                    // let the new worker thread start before it is stopped
                    servNode.m_workerThreadHandle.Join(200);
                    ssDisconnectAgentServer(servNode);
                }
                MessageBox.Show(exp.TargetSite.Name + " : " + exp.Message);
            }
        }

        /// <summary>
        /// For an engine, returns its agent; for no selection or another node type, returns null.
        /// </summary>
        private SsAgentServerNode _ssGetSelectedAgentServerNode()
        {
            TreeNode selNode = treeViewAgentList.SelectedNode;
            if (selNode is SsEngineNode)
            {
                return ((SsEngineNode)selNode).m_servNode;
            }
            return (selNode as SsAgentServerNode);
        }

        private void buttonDisconnect_Click(object sender, System.EventArgs e)
        {
            SsAgentServerNode servNode = _ssGetSelectedAgentServerNode();
            if (servNode != null)
            {
                ssDisconnectAgentServer(servNode);
            }
        }

        private void buttonOpenEngCtrlPanel_Click(object sender, System.EventArgs e)
        {
            SsEngineNode engNode = treeViewAgentList.SelectedNode as SsEngineNode;
            if (engNode != null)
            {
                ssOpenEngCtrlPanel(engNode);
            }
        }

        private void treeViewAgentList_NodeMouseDoubleClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            if (e.Node is SsEngineNode)
            {
                ssOpenEngCtrlPanel((SsEngineNode)e.Node);
            }
            else if (e.Node is SsAgentServerNode)
            {
                SsAgentServerNode servNode = (SsAgentServerNode)e.Node;
                // A double-click on a disconnected agent with a stored error shows that error.
                if ((servNode.m_isConnected == false) && (servNode.m_errMsg != ""))
                {
                    MessageBox.Show(servNode.m_errMsg);
                }
            }
        }

        private void treeViewAgentList_AfterSelect(object sender, TreeViewEventArgs e)
        {
            _ssUpdateButtons();
        }

        private void SsConsoleMainWindow_FormClosing(object sender, FormClosingEventArgs e)
        {
            m_isClosing = true;
            // Copied first, because each disconnect removes its node from the collection being
            // walked.
            ArrayList servNodes = new ArrayList(treeViewAgentList.Nodes);
            foreach (SsAgentServerNode servNode in servNodes)
            {
                ssDisconnectAgentServer(servNode);
            }
        }
        #endregion

        #region ---- WinForm ----
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.TextBox textBoxAgentIp;
        private System.Windows.Forms.TextBox textBoxAgentPort;
        private System.Windows.Forms.Label labelAgentIp;
        private System.Windows.Forms.Label labelAgentPort;
        private System.Windows.Forms.Button buttonConnect;
        private System.Windows.Forms.Button buttonDisconnect;
        private System.Windows.Forms.Button buttonOpenEngCtrlPanel;
        private System.Windows.Forms.GroupBox groupBoxAgentList;
        private System.Windows.Forms.TreeView treeViewAgentList;
        private System.Windows.Forms.GroupBox groupBoxMessages;
        private System.Windows.Forms.RichTextBox richTextBoxMessages;

        public SsConsoleMainWindow()
        {
            InitializeComponent();
            // ****** Cusutoming code ******

            _ssUpdateButtons();

            // Written from the constructor, on the form's own thread, so these lines go straight
            // into the box.
            m_writeLog("Console physical path [" + m_consolePhyPath + "]", 0);
            m_writeLog("----- Initiation done -----", 0);
            m_writeLog("", 0);
        }

        private void InitializeComponent()
        {
            this.textBoxAgentIp = new System.Windows.Forms.TextBox();
            this.textBoxAgentPort = new System.Windows.Forms.TextBox();
            this.labelAgentIp = new System.Windows.Forms.Label();
            this.labelAgentPort = new System.Windows.Forms.Label();
            this.buttonConnect = new System.Windows.Forms.Button();
            this.buttonDisconnect = new System.Windows.Forms.Button();
            this.buttonOpenEngCtrlPanel = new System.Windows.Forms.Button();
            this.groupBoxAgentList = new System.Windows.Forms.GroupBox();
            this.treeViewAgentList = new System.Windows.Forms.TreeView();
            this.groupBoxMessages = new System.Windows.Forms.GroupBox();
            this.richTextBoxMessages = new System.Windows.Forms.RichTextBox();
            this.groupBoxAgentList.SuspendLayout();
            this.groupBoxMessages.SuspendLayout();
            this.SuspendLayout();
            // 
            // textBoxAgentIp
            // 
            this.textBoxAgentIp.Location = new System.Drawing.Point(74, 15);
            this.textBoxAgentIp.Name = "textBoxAgentIp";
            this.textBoxAgentIp.Size = new System.Drawing.Size(120, 20);
            this.textBoxAgentIp.TabIndex = 1;
            this.textBoxAgentIp.Text = "127.0.0.1";
            // 
            // textBoxAgentPort
            // 
            this.textBoxAgentPort.Location = new System.Drawing.Point(273, 15);
            this.textBoxAgentPort.Name = "textBoxAgentPort";
            this.textBoxAgentPort.Size = new System.Drawing.Size(59, 20);
            this.textBoxAgentPort.TabIndex = 3;
            this.textBoxAgentPort.Text = "10028";
            // 
            // labelAgentIp
            // 
            this.labelAgentIp.Location = new System.Drawing.Point(12, 18);
            this.labelAgentIp.Name = "labelAgentIp";
            this.labelAgentIp.Size = new System.Drawing.Size(56, 16);
            this.labelAgentIp.TabIndex = 0;
            this.labelAgentIp.Text = "Agent IP";
            // 
            // labelAgentPort
            // 
            this.labelAgentPort.Location = new System.Drawing.Point(210, 18);
            this.labelAgentPort.Name = "labelAgentPort";
            this.labelAgentPort.Size = new System.Drawing.Size(57, 16);
            this.labelAgentPort.TabIndex = 2;
            this.labelAgentPort.Text = "TCP Port";
            // 
            // buttonConnect
            // 
            this.buttonConnect.BackColor = System.Drawing.SystemColors.Control;
            this.buttonConnect.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.buttonConnect.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold);
            this.buttonConnect.ForeColor = System.Drawing.Color.Black;
            this.buttonConnect.Location = new System.Drawing.Point(366, 13);
            this.buttonConnect.Name = "buttonConnect";
            this.buttonConnect.Size = new System.Drawing.Size(136, 22);
            this.buttonConnect.TabIndex = 4;
            this.buttonConnect.Text = "Connect Agent";
            this.buttonConnect.UseVisualStyleBackColor = false;
            this.buttonConnect.Click += new System.EventHandler(this.buttonConnect_Click);
            // 
            // buttonDisconnect
            // 
            this.buttonDisconnect.BackColor = System.Drawing.SystemColors.Control;
            this.buttonDisconnect.Enabled = false;
            this.buttonDisconnect.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.buttonDisconnect.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold);
            this.buttonDisconnect.ForeColor = System.Drawing.Color.Black;
            this.buttonDisconnect.Location = new System.Drawing.Point(508, 13);
            this.buttonDisconnect.Name = "buttonDisconnect";
            this.buttonDisconnect.Size = new System.Drawing.Size(135, 22);
            this.buttonDisconnect.TabIndex = 5;
            this.buttonDisconnect.Text = "Disconnect Agent";
            this.buttonDisconnect.UseVisualStyleBackColor = false;
            this.buttonDisconnect.Click += new System.EventHandler(this.buttonDisconnect_Click);
            // 
            // buttonOpenEngCtrlPanel
            // 
            this.buttonOpenEngCtrlPanel.BackColor = System.Drawing.SystemColors.Control;
            this.buttonOpenEngCtrlPanel.Enabled = false;
            this.buttonOpenEngCtrlPanel.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.buttonOpenEngCtrlPanel.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold);
            this.buttonOpenEngCtrlPanel.ForeColor = System.Drawing.Color.Black;
            this.buttonOpenEngCtrlPanel.Location = new System.Drawing.Point(649, 13);
            this.buttonOpenEngCtrlPanel.Name = "buttonOpenEngCtrlPanel";
            this.buttonOpenEngCtrlPanel.Size = new System.Drawing.Size(200, 22);
            this.buttonOpenEngCtrlPanel.TabIndex = 6;
            this.buttonOpenEngCtrlPanel.Text = "Open Engine Control Panel";
            this.buttonOpenEngCtrlPanel.UseVisualStyleBackColor = false;
            this.buttonOpenEngCtrlPanel.Click += new System.EventHandler(this.buttonOpenEngCtrlPanel_Click);
            // 
            // groupBoxAgentList
            // 
            this.groupBoxAgentList.Controls.Add(this.treeViewAgentList);
            this.groupBoxAgentList.Location = new System.Drawing.Point(15, 49);
            this.groupBoxAgentList.Name = "groupBoxAgentList";
            this.groupBoxAgentList.Size = new System.Drawing.Size(1115, 366);
            this.groupBoxAgentList.TabIndex = 7;
            this.groupBoxAgentList.TabStop = false;
            this.groupBoxAgentList.Text = "Agent Servers and Engines (double-click an engine to open its control panel)";
            // 
            // treeViewAgentList
            // 
            this.treeViewAgentList.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.treeViewAgentList.HideSelection = false;
            this.treeViewAgentList.Location = new System.Drawing.Point(7, 19);
            this.treeViewAgentList.Name = "treeViewAgentList";
            this.treeViewAgentList.ShowNodeToolTips = true;
            this.treeViewAgentList.Size = new System.Drawing.Size(1102, 341);
            this.treeViewAgentList.TabIndex = 0;
            this.treeViewAgentList.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeViewAgentList_AfterSelect);
            this.treeViewAgentList.NodeMouseDoubleClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.treeViewAgentList_NodeMouseDoubleClick);
            // 
            // groupBoxMessages
            // 
            this.groupBoxMessages.Controls.Add(this.richTextBoxMessages);
            this.groupBoxMessages.Location = new System.Drawing.Point(15, 421);
            this.groupBoxMessages.Name = "groupBoxMessages";
            this.groupBoxMessages.Size = new System.Drawing.Size(1115, 320);
            this.groupBoxMessages.TabIndex = 8;
            this.groupBoxMessages.TabStop = false;
            this.groupBoxMessages.Text = "Messages";
            // 
            // richTextBoxMessages
            // 
            this.richTextBoxMessages.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.richTextBoxMessages.ForeColor = System.Drawing.Color.Navy;
            this.richTextBoxMessages.Location = new System.Drawing.Point(6, 19);
            this.richTextBoxMessages.Name = "richTextBoxMessages";
            this.richTextBoxMessages.Size = new System.Drawing.Size(1103, 295);
            this.richTextBoxMessages.TabIndex = 0;
            this.richTextBoxMessages.Text = "";
            // 
            // SsConsoleMainWindow
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1142, 753);
            this.Controls.Add(this.groupBoxMessages);
            this.Controls.Add(this.groupBoxAgentList);
            this.Controls.Add(this.buttonOpenEngCtrlPanel);
            this.Controls.Add(this.buttonDisconnect);
            this.Controls.Add(this.buttonConnect);
            this.Controls.Add(this.textBoxAgentIp);
            this.Controls.Add(this.textBoxAgentPort);
            this.Controls.Add(this.labelAgentIp);
            this.Controls.Add(this.labelAgentPort);
            this.Name = "SsConsoleMainWindow";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "SimSANs v4.0 Console";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.SsConsoleMainWindow_FormClosing);
            this.groupBoxAgentList.ResumeLayout(false);
            this.groupBoxMessages.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Disposes the designer's components container, if any, before the base form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        // WinForm END ******
        #endregion
    }// class SsConsoleMainWindow
}
