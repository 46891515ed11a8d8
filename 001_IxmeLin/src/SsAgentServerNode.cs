/*
 * Keeps the console's link to one agent server: it owns the TCP socket, joins the bytes the agent
 * sends into whole sessions, and turns the commands in them into engine child nodes, tree text and
 * colors, and completion notices for each engine's control panel. Receiving runs on socket
 * callbacks: m_waitForData starts a read, m_onDataReceived adds each read to m_dataBuff until a
 * session is complete, m_handleSessionRecv acknowledges it, and _ssProcessSessionCmnds sends each
 * packet by command code to its handler. Replies to the agent are built as SsPacket objects and
 * queued on m_sessCtrl under its command-queue lock. The engine child list is guarded by the main
 * window's agent-server-list lock, and each engine's panel reference by that engine's own mutex. A
 * one-second timer started in the constructor checks command and session timeouts and a receive
 * countdown, and a worker thread polls a flag until m_stopWorkerThread clears it.
 */
using System;
using System.Collections;
using System.Net;
using System.Net.Sockets;
using System.IO;
using System.Windows.Forms;
using System.Diagnostics;
using System.Reflection;
using System.Threading;

using SimSANs_v4_Common;

namespace IxmeLin
{
    /// <summary>
    /// Tree node for one agent server; its children in Nodes are SsEngineNode objects, and
    /// responses are matched to them by comparing each packet's m_engClientId with the child's
    /// m_engineId.
    /// </summary>
    public class SsAgentServerNode : SsTreeNode
    {
        /// <summary>
        /// Host text shown before a name is known; set to an empty string when login is rejected or
        /// the connection is lost.
        /// </summary>
        public string m_hostName = "Unknown Hostname";
        /// <summary>
        /// Filled with a reason of several lines (the agent address and port, a separator line,
        /// then the underlying message) when login is rejected or the connection is lost, just
        /// before ssUpdateMainWindowControls is called with this node.
        /// </summary>
        public string m_errMsg = "";

        /// <summary>
        /// Client id the agent assigned in its login accept; it stays zero until such an accept has
        /// been handled.
        /// </summary>
        public uint m_localConsoleClientId;

        /// <summary>
        /// Main window that supplies logging, the agent-server-list lock, engine node adding and
        /// control refreshes; every receive and timer path uses it.
        /// </summary>
        public SsConsoleMainWindow m_mainWindow;

        /// <summary>
        /// Agent address and port, used only in log and error texts here; the constructor creates
        /// the socket but does not connect it.
        /// </summary>
        public IPAddress m_ipAddr;
        public int m_port;
        /// <summary>
        /// This class only ever clears this flag, on a login reject and on a lost connection.
        /// </summary>
        public bool m_isConnected;

        public int m_engineCount;
        /// <summary>
        /// IPv4 TCP socket created by the constructor; receives, the session ACK send, the queued
        /// replies and the session-timeout check all use it.
        /// </summary>
        public Socket m_socketSession;
        /// <summary>
        /// Landing area of 1,048,576 bytes for every BeginReceive; each completed read is copied
        /// out into m_dataBuff at once, so the next read can reuse it.
        /// </summary>
        public byte[] m_socketBuffer;
        /// <summary>
        /// True while no session header has been parsed for the data being assembled;
        /// m_onDataReceived reads a header only when it is true, and the timer takes false to mean
        /// a session is partly received.
        /// </summary>
        public bool m_isBuffNew = true;
        /// <summary>
        /// Countdown in timer ticks of one second before a partly received session is given up; set
        /// back to 10 by each completed read and by m_waitForData.
        /// </summary>
        public int m_dataRecvTov = 10;
        /// <summary>
        /// Full byte length of the session being assembled: the header's length field plus
        /// SS_SESSION_FIX_SIZE.
        /// </summary>
        public int m_expDataBuffLen;
        /// <summary>
        /// Count of valid bytes in m_dataBuff; m_onDataReceived keeps it equal to m_dataBuff.Length
        /// and throws if they ever differ.
        /// </summary>
        public int m_dataBuffLen;
        /// <summary>
        /// Bytes received but not yet handed to m_handleSessionRecv; null after m_waitForData until
        /// the next read completes.
        /// </summary>
        public byte[] m_dataBuff;
        /// <summary>
        /// Delegate for m_onDataReceived, passed to every BeginReceive with this node as the state
        /// object.
        /// </summary>
        public AsyncCallback m_pfnCallBack;

        //
        // for session control
        //
        public SsSessionControl m_sessCtrl;

        public System.Drawing.Color m_origForeColor =
            System.Drawing.Color.Black;

        /// <summary>
        /// Thread created and started by the constructor to run m_workerThread; m_stopWorkerThread
        /// joins it.
        /// </summary>
        public Thread m_workerThreadHandle;
        /// <summary>
        /// Loop flag of the worker thread: set to true by the thread when it starts, cleared by
        /// m_stopWorkerThread to make it leave its loop.
        /// </summary>
        bool m_workerThreadActive;

        /// <summary>
        /// Body of the worker thread: logs its start, sets the active flag, then wakes every 100 ms
        /// only to check whether the flag has been cleared, and logs its exit. An interrupt ends it
        /// quietly; any other exception is logged with the method it came from.
        /// </summary>
        private static void m_workerThread(Object myObj)
        {
            SsAgentServerNode agentServerNodeObj = (SsAgentServerNode)myObj;
            try
            {
                agentServerNodeObj.m_mainWindow.m_writeLog(
                   "worker thread for " +
                    agentServerNodeObj.m_ipAddr.ToString() + ":" +
                    agentServerNodeObj.m_port + " started ...",
                   0);
                agentServerNodeObj.m_workerThreadActive = true;
                // Nothing is done on each pass; a cleared flag is noticed within about 100 ms.
                while (true)
                {
                    if (agentServerNodeObj.m_workerThreadActive == false)
                    {
                        break;
                    }
                    Thread.Sleep(100);
                }
                agentServerNodeObj.m_mainWindow.m_writeLog(
                   "worker thread for " +
                    agentServerNodeObj.m_ipAddr.ToString() + ":" +
                    agentServerNodeObj.m_port + " exiting ...",
                   0);
            }
            catch (System.Threading.ThreadInterruptedException)
            {
                // not an error
            }
            catch (Exception e)
            {
                agentServerNodeObj.m_mainWindow.m_writeLog(
                    e.TargetSite + " : " + e.Message,
                    0);
            }
        }

        /// <summary>
        /// Clears the loop flag and blocks the caller in Join until the worker thread has left its
        /// loop and written its exit log line. A failure, such as a handle that was never set, is
        /// shown in a message box instead of being thrown.
        /// </summary>
        public void m_stopWorkerThread()
        {
            try
            {
                m_workerThreadActive = false;
                m_workerThreadHandle.Join();
            }
            catch (Exception e)
            {
                System.Windows.Forms.MessageBox.Show(
                    "[STOP_WORKER] " + e.Message);
            }
        }

        /// <summary>
        /// Signatures matching the panel's ssNotifyCmndComplete and ssNotifyDataCmndComplete, so
        /// those calls can be queued through BeginInvoke with their arguments packed into an object
        /// array.
        /// </summary>
        private delegate void _ssNotifyCmndCompleteCallback(SsPacket cmnd, String reasonStr);
        private delegate void _ssNotifyDataCmndCompleteCallback(SsPacket cmnd, byte[] buff, int offset, int maxLen, String reasonStr);

        /// <summary>
        /// Hands a finished engine-control command and its reason text, empty on success, to the
        /// engine's control panel if one is set. The engine's m_ecpAccessLock is held while the
        /// panel reference is read and the call is queued, so code that clears m_engCtrlPanel under
        /// the same mutex cannot do so between the null check and BeginInvoke; since BeginInvoke
        /// does not wait, the mutex is not held while the panel handles the call.
        /// </summary>
        private void _ssNotifyEngCtrlCmndReturn(
            SsPacket cmnd,
            String reasonStr,
            SsEngineNode engNode)
        {
            // Prefix for rethrown messages: an error "x" leaves this method as
            // "(_ssNotifyEngCtrlCmndReturn) >> x", and each caller that rewraps it adds its own
            // prefix in front, giving a trail of method names.
            MethodBase m = MethodInfo.GetCurrentMethod();
            String m_cName = "(" + m.Name + ") >> ";
            // Records whether the mutex was taken, so the catch block releases it only when
            // WaitOne had returned.
            bool engAccLk = false;
            try
            {
                engNode.m_ecpAccessLock.WaitOne();
                engAccLk = true;
                if (engNode.m_engCtrlPanel != null)
                {
                    // the panel's controls are only touched on the panel's own thread
                    engNode.m_engCtrlPanel.BeginInvoke(
                        new _ssNotifyCmndCompleteCallback(engNode.m_engCtrlPanel.ssNotifyCmndComplete),
                        new object[] { cmnd, reasonStr });
                }
                engNode.m_ecpAccessLock.ReleaseMutex();
                engAccLk = false;
            }
            catch (Exception e)
            {
                if (engAccLk == true)
                {
                    engNode.m_ecpAccessLock.ReleaseMutex();
                }
                // Only the message survives the rewrap; the original exception type is replaced by
                // Exception.
                throw new Exception(m_cName + e.Message);
            }
        }

        /// <summary>
        /// Like _ssNotifyEngCtrlCmndReturn, but for commands that return data: the receive buffer,
        /// the packet's start offset in it and the bytes left from there to the end of the session
        /// are passed on so the panel can read the payload itself. The array is handed over by
        /// reference, and BeginInvoke returns before the panel runs.
        /// </summary>
        private void _ssNotifyEngDataCmndReturn(
            SsPacket cmnd,
            byte[] buff,
            int offset,
            int maxLen,
            String reasonStr,
            SsEngineNode engNode)
        {
            MethodBase m = MethodInfo.GetCurrentMethod();
            String m_cName = "(" + m.Name + ") >> ";
            bool engAccLk = false;
            try
            {
                engNode.m_ecpAccessLock.WaitOne();
                engAccLk = true;
                if (engNode.m_engCtrlPanel != null)
                {
                    engNode.m_engCtrlPanel.BeginInvoke(
                        new _ssNotifyDataCmndCompleteCallback(engNode.m_engCtrlPanel.ssNotifyDataCmndComplete),
                        new object[] { cmnd, buff, offset, maxLen, reasonStr });
                }
                engNode.m_ecpAccessLock.ReleaseMutex();
                engAccLk = false;
            }
            catch (Exception e)
            {
                if (engAccLk == true)
                {
                    engNode.m_ecpAccessLock.ReleaseMutex();
                }
                throw new Exception(m_cName + e.Message);
            }
        }

        /// <summary>
        /// Tells the panel of each engine whose command timed out. engCtrlRespQueue holds the
        /// SsPacket objects that m_detectCmndTimeout collected; each is matched to the first child
        /// whose m_engineId equals the packet's m_engClientId, and packets with no matching child
        /// are passed over. The walk over Nodes runs under the main window's agent-server-list
        /// lock.
        /// </summary>
        private void m_cleanupEngCtrlTimeoutCmnds(ArrayList engCtrlRespQueue)
        {
            MethodBase m = MethodInfo.GetCurrentMethod();
            String m_cName = "(" + m.Name + ") >> ";
            bool res = false;
            try
            {
                // The result of the acquire is handed to the release call on both the normal and
                // the failure path.
                res = m_mainWindow.m_acquireAgentServerListAccessLock();
                for (int i = 0; i < engCtrlRespQueue.Count; i++)
                {
                    SsPacket respCmnd = (SsPacket)engCtrlRespQueue[i];
                    bool respCmndAcc = false;
                    foreach (SsEngineNode engNode in Nodes)
                    {
                        if (respCmnd.m_engClientId == engNode.m_engineId)
                        {
                            // Every timed-out packet reaches the panel with the same fixed reason
                            // text, whatever the command was.
                            _ssNotifyEngCtrlCmndReturn(
                                respCmnd,
                                "Command timed out",
                                engNode);
                            respCmndAcc = true;
                            break;
                        }
                    }
                }
                m_mainWindow.m_releaseAgentServerListAccessLock(res);
            }
            catch (Exception e)
            {
                m_mainWindow.m_releaseAgentServerListAccessLock(res);
                throw new Exception(m_cName + e.Message);
            }
        }

        /// <summary>
        /// Periodic callback, once a second for each node, run by System.Threading.Timer on a
        /// thread-pool thread. It first lets m_sessCtrl find timed-out commands and sessions under
        /// the command-queue lock, then, with that lock released, notifies panels of the timed-out
        /// commands, and finally steps the receive countdown. Errors go to the debugger output, not
        /// the log, and the command-queue lock is released if still held.
        /// </summary>
        private static void m_timer(Object data)
        {
            MethodBase m = MethodInfo.GetCurrentMethod();
            String m_cName = "(" + m.Name + ") >> ";
            SsAgentServerNode agentObj = null;
            bool cmndQueAcc = false;
            try
            {
                // Filled by m_detectCmndTimeout with the commands that timed out; when it stays
                // empty the cleanup step below does nothing.
                ArrayList engCtrlRespQueue = new ArrayList();
                agentObj = (SsAgentServerNode)data;
                cmndQueAcc = agentObj.m_sessCtrl.m_acquireCmndQueueAccessLock();
                if (cmndQueAcc == true)
                {
                    String logMessage = "";
                    // Both detectors append to the same logMessage, so one log entry covers
                    // everything found on this tick.
                    agentObj.m_sessCtrl.m_detectCmndTimeout(ref logMessage, engCtrlRespQueue);
                    agentObj.m_sessCtrl.m_detectSessTimeout(
                        agentObj.m_socketSession,
                        ref logMessage);
                    if (logMessage != "")
                    {
                        agentObj.m_mainWindow.m_writeLog(logMessage, 0);
                    }
                }
                // cmndQueAcc is cleared right after the release, so if a later step throws, the
                // catch block hands false to the release call instead of releasing a second time.
                agentObj.m_sessCtrl.m_releaseCmndQueueAccessLock(cmndQueAcc);
                cmndQueAcc = false;

                // Runs only after the command-queue lock is released, so while notifying it holds
                // only the server-list lock and each engine's mutex in turn.
                agentObj.m_cleanupEngCtrlTimeoutCmnds(engCtrlRespQueue);

                //
                // detect receiving timeout
                //
                if (agentObj.m_dataRecvTov > 0)
                {
                    // With the value set to 10 on each read, ten ticks bring it to 0 and the
                    // eleventh tick takes the else branch, so about eleven seconds pass without
                    // data before a timeout is reported.
                    agentObj.m_dataRecvTov--;
                }
                else
                {
                    // Acts only when a session header has been parsed but its body is incomplete;
                    // with no partial session the count stays at 0 and this test is repeated every
                    // second.
                    if (agentObj.m_isBuffNew == false)
                    {
                        agentObj.m_mainWindow.m_writeLog(
                            agentObj.m_ipAddr.ToString() + ":" + agentObj.m_port +
                            " receiver timeout detected",
                            0);
                        // Marks the buffer as new so later ticks do not report the same timeout;
                        // m_waitForData then drops the bytes held, sets the countdown back to 10
                        // and issues a receive.
                        agentObj.m_isBuffNew = true;

                        //
                        // issue another receive call
                        //
                        agentObj.m_waitForData();
                    }
                }
            }
            catch (Exception e)
            {
                Debugger.Log(0, "1", "\n" + m_cName + e.Message + "\n");
                // agentObj is still null only when the failure came before or during the cast of
                // the state object, and then there is no command-queue lock to release.
                if (agentObj != null)
                {
                    agentObj.m_sessCtrl.m_releaseCmndQueueAccessLock(cmndQueAcc);
                }
            }
        }

        /// <summary>
        /// Periodic timer driving m_timer; created in the constructor and disposed by m_stopTimer.
        /// </summary>
        private System.Threading.Timer m_timerHandle;
        /// <summary>
        /// Stops the periodic checks: logs, disposes the timer and clears the field, so a second
        /// call finds null and does nothing. Dispose does not wait, so a tick already running on
        /// another thread can still finish after this returns.
        /// </summary>
        public void m_stopTimer()
        {
            if (m_timerHandle != null)
            {
                m_mainWindow.m_writeLog(
                    "Timer stopped for " + m_ipAddr.ToString() + ":" +
                        m_port,
                    0);
                m_timerHandle.Dispose();
                m_timerHandle = null;
            }
        }

        /// <summary>
        /// Queues an error response to srcCmnd: same command id and code, marked as a response,
        /// with the connection type turned into its acknowledgement form and both client ids and
        /// the command source copied over. The error text is written as an SsCmndErrorStatus
        /// payload, and the status is SS_CMND_ERR with the given reason. The packet is queued only
        /// if the command-queue lock is obtained; otherwise nothing is sent and nothing is logged.
        /// </summary>
        private void m_ssReturnCmndErrorStatus(
            SsPacket srcCmnd,
            String errMsg,
            uint reason)
        {
            MethodBase m = MethodInfo.GetCurrentMethod();
            String m_cName = "(" + m.Name + ") >> ";
            bool res = false;
            try
            {
                uint cmndId = srcCmnd.m_cmndId;
                SsCmndErrorStatus cmndErrSts = new SsCmndErrorStatus(errMsg);
                uint connType = srcCmnd.m_connType;
                uint connTypeRtn = 0;
                // Only the engine and console connection types have an acknowledgement form; any
                // other type throws here before a packet is built, and the caller gets the
                // rewrapped message.
                switch (connType)
                {
                    case SsPacket.SS_CONNECT_ENGINE:
                        connTypeRtn = SsPacket.SS_CONNECT_ENGINE_ACK;
                        break;
                    case SsPacket.SS_CONNECT_CONSOLE:
                        connTypeRtn = SsPacket.SS_CONNECT_CONSOLE_ACK;
                        break;
                    default:
                        throw new Exception("Unexpected connection type " + connType);
                }
                SsPacket accPkt = new SsPacket(cmndId, srcCmnd.m_cmndCode, SsPacket.SS_CMND_RESPONSE,
                    connTypeRtn, srcCmnd.m_conClientId, srcCmnd.m_engClientId, 0,
                    srcCmnd.m_cmndSrc);
                // The error status is written from this fixed offset in m_xmitBuff, and buffLim is
                // the room left after it, e.g. a transmit buffer of 1,000 bytes leaves 832; both
                // are passed by reference, so m_setDataIntoBuff may update them.
                int buffOff = 168;
                int buffLim = accPkt.m_xmitBuff.Length - buffOff;
                int cmndErrStsLen = cmndErrSts.m_setDataIntoBuff(
                    ref accPkt.m_xmitBuff,
                    ref buffOff,
                    ref buffLim);
                accPkt.m_status = SsPacket.SS_CMND_ERR;
                accPkt.m_reason = reason;
                // The returned length becomes the payload length and is added to the packet's
                // transmit length, so the bytes handed to the session include the error text.
                accPkt.m_payloadLen = (uint)(cmndErrStsLen);
                accPkt.m_xmitBuffLen += cmndErrStsLen;

                // Called only once status, reason and both lengths have been set above.
                accPkt.m_setDataIntoBuff();
                res = m_sessCtrl.m_acquireCmndQueueAccessLock();
                if (res == true)
                {
                    // m_startNewCmnd is given the agent socket along with the finished packet, and
                    // the log line follows only when it returns.
                    m_sessCtrl.m_startNewCmnd(
                        accPkt,
                        m_socketSession);
                    m_mainWindow.m_writeLog("Returning error status", 0);
                }
                m_sessCtrl.m_releaseCmndQueueAccessLock(res);
            }
            catch (Exception e)
            {
                m_sessCtrl.m_releaseCmndQueueAccessLock(res);
                throw new Exception(m_cName + e.Message);
            }
        }

        /// <summary>
        /// Queues a plain success response to srcCmnd with no payload. Besides id, code, client ids
        /// and command source, it copies every reserved field and the m_reserved_11, m_reserved_12
        /// and m_dummyName arrays, so the reply carries the request's values in those fields. An
        /// unknown connection type fails it the same way as m_ssReturnCmndErrorStatus, and it
        /// likewise sends nothing when the command-queue lock is not obtained.
        /// </summary>
        private void m_ssAccCmndGeneric(SsPacket srcCmnd)
        {
            MethodBase m = MethodInfo.GetCurrentMethod();
            String m_cName = "(" + m.Name + ") >> ";
            bool res = false;
            try
            {
                uint cmndId = srcCmnd.m_cmndId;
                uint cmndCode = srcCmnd.m_cmndCode;
                uint connType = srcCmnd.m_connType;
                uint connTypeRtn = 0;
                switch (connType)
                {
                    case SsPacket.SS_CONNECT_ENGINE:
                        connTypeRtn = SsPacket.SS_CONNECT_ENGINE_ACK;
                        break;
                    case SsPacket.SS_CONNECT_CONSOLE:
                        connTypeRtn = SsPacket.SS_CONNECT_CONSOLE_ACK;
                        break;
                    default:
                        throw new Exception("Unexpected connection type " + connType);
                }

                SsPacket accPkt = new SsPacket(cmndId, srcCmnd.m_cmndCode, SsPacket.SS_CMND_RESPONSE,
                    connTypeRtn,
                    srcCmnd.m_conClientId,
                    srcCmnd.m_engClientId,
                    0,
                    srcCmnd.m_cmndSrc);
                accPkt.m_status = SsPacket.SS_CMND_OK;
                accPkt.m_reason = 0;
                accPkt.m_payloadLen = 0;
                accPkt.m_reserved = srcCmnd.m_reserved;
                accPkt.m_reserved_1 = srcCmnd.m_reserved_1;
                accPkt.m_reserved_2 = srcCmnd.m_reserved_2;
                accPkt.m_reserved_3 = srcCmnd.m_reserved_3;
                accPkt.m_reserved_4 = srcCmnd.m_reserved_4;
                accPkt.m_reserved_5 = srcCmnd.m_reserved_5;
                accPkt.m_reserved_6 = srcCmnd.m_reserved_6;
                accPkt.m_reserved_7 = srcCmnd.m_reserved_7;
                accPkt.m_reserved_8 = srcCmnd.m_reserved_8;
                accPkt.m_reserved_9 = srcCmnd.m_reserved_9;
                accPkt.m_reserved_10 = srcCmnd.m_reserved_10;
                // Array.Copy copies exactly the SIZE_OF_ count, so both packets' arrays must be at
                // least that long; otherwise an ArgumentException is thrown and rewrapped.
                Array.Copy(srcCmnd.m_reserved_11,
                    accPkt.m_reserved_11, SsPacket.SIZE_OF_RESERVED_11);
                Array.Copy(srcCmnd.m_reserved_12,
                    accPkt.m_reserved_12, SsPacket.SIZE_OF_RESERVED_12);
                Array.Copy(srcCmnd.m_dummyName,
                    accPkt.m_dummyName, SsPacket.SIZE_OF_DUMMY_NAME);

                accPkt.m_setDataIntoBuff();

                res = m_sessCtrl.m_acquireCmndQueueAccessLock();
                if (res == true)
                {
                    m_sessCtrl.m_startNewCmnd(
                        accPkt,
                        m_socketSession);
                    // The command code in this log line is printed in decimal.
                    m_mainWindow.m_writeLog(
                        "ACC command " + cmndCode,
                        0);
                }
                m_sessCtrl.m_releaseCmndQueueAccessLock(res);
            }
            catch (Exception e)
            {
                m_sessCtrl.m_releaseCmndQueueAccessLock(res);
                throw new Exception(m_cName + e.Message);
            }
        }

        /// <summary>
        /// Handles the agent's answer to a login. A reject stores the agent's error text in
        /// m_errMsg, clears the host name and connected flag, and asks the main window to refresh
        /// this node; an accept only records the console client id carried in the response.
        /// </summary>
        private void _ssProcessLoginResp(
           SsPacket respCmnd,
           byte[] buff,
           int offset,
           int maxLen)
        {
            MethodBase m = MethodInfo.GetCurrentMethod();
            String m_cName = "(" + m.Name + ") >> ";
            try
            {
                if (respCmnd.m_status != SsPacket.SS_CMND_OK)
                {
                    m_mainWindow.m_writeLog(
                        "Received login reject from agent",
                        0);

                    String errMsg = "";
                    // The error text is read only when the payload is at least SIZE_OF_ERR_MSG
                    // bytes; a shorter reject leaves errMsg empty, so m_errMsg ends with the
                    // separator line.
                    if (respCmnd.m_payloadLen >= SsCmndErrorStatus.SIZE_OF_ERR_MSG)
                    {
                        // offset is where this packet starts and maxLen counts bytes from there to
                        // the end of the session, so both move past the fixed packet header to
                        // reach the payload: with a header of H bytes, offset o and maxLen n
                        // become o + H and n − H.
                        int ubuffOffset = offset +
                            SsPacket.SS_PACKET_FIX_SIZE;
                        int ubuffMaxLen = maxLen -
                            SsPacket.SS_PACKET_FIX_SIZE;
                        SsCmndErrorStatus cmndErrSts =
                            new SsCmndErrorStatus();
                        cmndErrSts.m_getDataFromBuff(buff, ubuffOffset,
                            ubuffMaxLen);
                        errMsg = cmndErrSts.m_errMsg;
                    }

                    m_hostName = "";
                    m_isConnected = false;
                    m_errMsg = "Received login rejection from agent server " +
                        m_ipAddr.ToString() + ":" + m_port +
                        "\n----- reason explanation -----\n" +
                        errMsg;
                    m_mainWindow.ssUpdateMainWindowControls(this);
                }
                else
                {
                    // The client id is kept from the response packet's m_conClientId field.
                    m_localConsoleClientId = respCmnd.m_conClientId;
                    // {0,-8:X} prints the id in hex left-aligned in eight columns, e.g. 26 shows
                    // as "1A" followed by six spaces.
                    m_mainWindow.m_writeLog(
                        "Received login acc from agent, obtained clientId " +
                        String.Format("{0,-8:X}", m_localConsoleClientId),
                        0);
                }
            }
            catch (Exception e)
            {
                throw new Exception(m_cName + e.Message);
            }
        }

        /// <summary>
        /// Public entry for updating an engine node, used by the lost-connection path in
        /// m_onDataReceived; it adds only its own prefix to any error text.
        /// </summary>
        public void ssUpdateEngineNode(
            String owner,
            String phyPath,
            uint engineState,
            SsEngineNode engNode,
            bool isNewNode)
        {
            MethodBase m = MethodInfo.GetCurrentMethod();
            String m_cName = "(" + m.Name + ") >> ";
            try
            {
                _ssUpdateEngineNode(owner, phyPath, engineState, engNode, isNewNode);
            }
            catch (Exception e)
            {
                throw new Exception(m_cName + e.Message);
            }
        }

        /// <summary>
        /// Delegates for posting _ssSetEngNodeText to the tree view's thread and
        /// ssNotifyEngineStateChange to the engine panel's thread.
        /// </summary>
        private delegate void _ssSetEngNodeTextCallback(SsEngineNode engNode, uint engineState, String owner);
        private delegate void _ssNotifyEngineStateChangeCallback();

        /// <summary>
        /// Builds an engine's tree line and sets its color. The owner shown in the text is the
        /// stored m_owner, while the color test uses the owner argument; every state other than
        /// SS_ENGINE_OFFLINE is labeled ONLINE. Errors are logged rather than thrown.
        /// </summary>
        private void _ssSetEngNodeText(SsEngineNode engNode, uint engineState, String owner)
        {
            MethodBase m = MethodInfo.GetCurrentMethod();
            String m_cName = "(" + m.Name + ") >> ";
            try
            {
                // For id 47, state offline, m_owner "a" and name "e1", the text is "2F" plus six
                // spaces, "OFFLINE   " (both state labels are ten characters), "OWNER(a)" padded
                // with spaces to 32 characters, then "e1".
                engNode.Text =
                    String.Format("{0,-8:X}", engNode.m_engineId) +
                    ((engineState == SsPacket.SS_ENGINE_OFFLINE) ? "OFFLINE   " : 
                    "ONLINE    ") +
                    String.Format("{0,-32:D}", "OWNER("+ engNode.m_owner +")") +
                    engNode.m_engName;

                // Running or paused engines turn green, and blue when the owner argument equals
                // the text of this console's local end of the agent socket; an empty owner, as the
                // lost-connection path passes, never matches.
                if ((engineState == SsPacket.SS_ENGINE_RUNNING) || 
                    (engineState == SsPacket.SS_ENGINE_PAUSED))
                {
                    engNode.ForeColor = System.Drawing.Color.Green;
                    String aOwner = m_socketSession.LocalEndPoint.ToString();
                    if (owner == aOwner)
                    {
                        engNode.ForeColor = System.Drawing.Color.Blue;
                    }
                }
                else if (engineState == SsPacket.SS_ENGINE_OFFLINE)
                {
                    engNode.ForeColor = System.Drawing.Color.Black;
                }
            }
            catch (Exception e)
            {
                m_mainWindow.m_writeLog(m_cName + e.Message, 0);
            }
        }

        /// <summary>
        /// Applies a new owner and state to an engine node and refreshes its display. A new node is
        /// handed to the main window to be added under this agent; for an existing node owner and
        /// state are changed in place. The tree text is then set on the tree's thread, and the
        /// engine's panel, if set, is told the state changed while the engine's mutex is held.
        /// </summary>
        private void _ssUpdateEngineNode(
            String owner,
            String phyPath,
            uint engineState,
            SsEngineNode engNode,
            bool isNewNode)
        {
            MethodBase m = MethodInfo.GetCurrentMethod();
            String m_cName = "(" + m.Name + ") >> ";
            bool res = false;
            try
            {
                if (isNewNode)
                {
                    m_mainWindow.ssAddEngineNode(this, engNode);
                }
                else
                {
                    // An empty owner is stored as the all-zero address text, the same placeholder
                    // _ssUpdateEngine gives a new node.
                    String c_owner = owner;
                    if (c_owner == "")
                    {
                        c_owner = "000.000.000.000:00000";
                    }
                    if(c_owner != engNode.m_owner)
                    {
                        engNode.m_owner = c_owner;
                    }
                    // Only the offline, running and paused states are stored; any other value
                    // keeps the old m_engineState, though the tree text below still uses the
                    // incoming value.
                    if (engineState != engNode.m_engineState)
                    {
                        bool okayState = false;
                        if ((engineState == SsPacket.SS_ENGINE_OFFLINE) ||
                            (engineState == SsPacket.SS_ENGINE_RUNNING) ||
                            (engineState == SsPacket.SS_ENGINE_PAUSED) )
                        {
                            okayState = true;
                        }
                        if (okayState == true)
                        {
                            engNode.m_engineState = engineState;
                        }
                    }
                }

                // the tree view is only written on its own thread
                if ((this.TreeView != null) && this.TreeView.InvokeRequired)
                {
                    // BeginInvoke queues the text update and returns at once, so the line may
                    // change after this method has returned and let go of its locks.
                    this.TreeView.BeginInvoke(new _ssSetEngNodeTextCallback(_ssSetEngNodeText), new object[] { engNode, engineState, owner });
                }
                else
                {
                    // Taken when the node is not yet in a tree view, or when the caller already
                    // runs on the tree's thread.
                    _ssSetEngNodeText(engNode, engineState, owner);
                }
                // Held only while posting the notice; the panel's handler runs later on its own
                // thread without this mutex.
                engNode.m_ecpAccessLock.WaitOne();
                res = true;
                if (engNode.m_engCtrlPanel != null)
                {
                    engNode.m_engCtrlPanel.BeginInvoke(new _ssNotifyEngineStateChangeCallback(engNode.m_engCtrlPanel.ssNotifyEngineStateChange));
                }
                engNode.m_ecpAccessLock.ReleaseMutex();
                res = false;
            }
            catch (Exception e)
            {
                if (res == true)
                {
                    engNode.m_ecpAccessLock.ReleaseMutex();
                }
                throw new Exception(m_cName + e.Message);
            }
        }

        /// <summary>
        /// Finds or creates the child node for the engine a populate command described, then
        /// updates it. The search and update run under the main window's agent-server-list lock,
        /// and nothing happens when that lock is not obtained. Failures are logged here and not
        /// thrown, so the caller goes on to acknowledge the populate even when the update failed.
        /// </summary>
        private void _ssUpdateEngine(
            String engName,
            String owner,
            String phyPath,
            uint engineId,
            uint engineState)
        {
            MethodBase m = MethodInfo.GetCurrentMethod();
            String m_cName = "(" + m.Name + ") >> ";
            bool res = false;
            try
            {
                res = m_mainWindow.m_acquireAgentServerListAccessLock();
                if (res == true)
                {
                    SsEngineNode engNode = null;
                    foreach (SsEngineNode node in Nodes)
                    {
                        // An engine id of 0 never matches an existing child, so each populate with
                        // id 0 adds another node.
                        if ((node.m_engineId == engineId) && (engineId != 0))
                        {
                            engNode = node;
                            break;
                        }
                    }

                    if (engNode == null)
                    {
                        String c_owner = owner;
                        if (c_owner == "")
                        {
                            c_owner = "000.000.000.000:00000";
                        }
                        // The new node already carries name, owner, path, id and state; passing
                        // true then makes _ssUpdateEngineNode add it through the main window and
                        // set its text.
                        engNode = new SsEngineNode(
                            this,
                            engName,
                            c_owner,
                            phyPath, engineId, engineState);
                        _ssUpdateEngineNode(
                            owner, phyPath, engineState,
                            engNode, true);
                    }
                    else
                    {
                        _ssUpdateEngineNode(
                            owner, phyPath, engineState,
                            engNode, false);
                    }
                }
                m_mainWindow.m_releaseAgentServerListAccessLock(res);
            }
            catch (Exception e)
            {
                m_mainWindow.m_releaseAgentServerListAccessLock(res);

                m_mainWindow.m_writeLog(
                        "Unable to update engine (" + engName + ", " +
                        String.Format("{0,4:X}", engineId) + "), reason: " +
                        e.Message,
                        0);
            }
        }

        /// <summary>
        /// Handles an engine-populate command pushed by the agent: it checks that the payload is at
        /// least one engine header long and that it starts inside the buffer, decodes an
        /// SsCmndPopulateEngine from the bytes after the fixed packet header, logs it, updates the
        /// engine node and sends a success response. Any failure along the way is logged and
        /// answered with an error response whose reason is SS_CMND_BAD_CMND_SIZE, whatever the
        /// cause; if that response itself fails, its exception reaches the dispatcher.
        /// </summary>
        private void _ssProcessEnginePopulate(
            byte[] buff,
            int offset,
            SsPacket cmndHdr)
        {
            MethodBase m = MethodInfo.GetCurrentMethod();
            String m_cName = "(" + m.Name + ") >> ";
            try
            {
                int cmndLen = (int)cmndHdr.m_payloadLen;
                int ubuffOffset = offset + SsPacket.SS_PACKET_FIX_SIZE;
                // A payload shorter than the engine header goes to the else branch and is answered
                // with an error.
                if (cmndLen >= SsCmndPopulateEngine.SsEngHdrSize)
                {
                    // Stops the decode from starting past the received bytes, e.g. a start of
                    // 5,000 in a 4,096-byte buffer throws here with both numbers in the message.
                    if (ubuffOffset >= buff.Length)
                    {
                        throw new Exception("incorrect offset value (" +
                            ubuffOffset + "," + buff.Length + ")");
                    }
                    SsCmndPopulateEngine cmndObj =
                        new SsCmndPopulateEngine();
                    // The payload length from the packet header is the length handed to the
                    // decode.
                    cmndObj.m_getDataFromBuff(
                        buff, ubuffOffset, cmndLen);
                    uint engineId = cmndObj.m_engineId;
                    uint engineState = cmndObj.m_engineState;
                    String engName = cmndObj.m_engNameStr;
                    String owner = cmndObj.m_ownerStr;
                    String phyPath = cmndObj.m_phyPathStr;
                    m_mainWindow.m_writeLog(
                        "Received populated engine (ID:" +
                            String.Format("{0,4:X}", engineId) +
                            ", STATE:" + engineState +
                            ", NAME:" + engName +
                            ", OWNER:" + owner +
                            ")",
                        0);

                    _ssUpdateEngine(
                        engName, owner, phyPath, engineId, engineState);

                    // acknowledgement
                    m_ssAccCmndGeneric(
                        cmndHdr);
                }
                else
                {
                    throw new Exception("wrong packet length (" + cmndLen + ")");
                }
            }
            catch (Exception e)
            {
                m_mainWindow.m_writeLog(
                    "Unable to accept engine population from " +
                        m_ipAddr.ToString() + ":" + m_port + ", reason: " +
                        e.Message,
                    0);

                m_ssReturnCmndErrorStatus(
                    cmndHdr,
                    e.Message,
                    SsPacket.SS_CMND_BAD_CMND_SIZE);
            }
        }

        /// <summary>
        /// Handles the agent's answer to a lock-engine request. The reason stays empty on an
        /// accept; on a reject it is the agent's error text if the payload holds one. The first
        /// child whose id equals the packet's engine client id gets the packet through
        /// _ssNotifyEngCtrlCmndReturn, and with no such child the answer is only logged.
        /// </summary>
        private void _ssProcessLockEngResp(
            SsPacket respCmnd,
            byte[] buff,
            int offset,
            int maxLen)
        {
            MethodBase m = MethodInfo.GetCurrentMethod();
            String m_cName = "(" + m.Name + ") >> ";
            try
            {
                String reasonStr = "";
                if (respCmnd.m_status != SsPacket.SS_CMND_OK)
                {
                    m_mainWindow.m_writeLog(
                        "Received lock engine reject from agent",
                        0);
                    if (respCmnd.m_payloadLen >= SsCmndErrorStatus.SIZE_OF_ERR_MSG)
                    {
                        int ubuffOffset = offset +
                            SsPacket.SS_PACKET_FIX_SIZE;
                        int ubuffMaxLen = maxLen -
                            SsPacket.SS_PACKET_FIX_SIZE;
                        SsCmndErrorStatus cmndErrSts =
                            new SsCmndErrorStatus();
                        cmndErrSts.m_getDataFromBuff(buff,
                            ubuffOffset, ubuffMaxLen);
                        reasonStr = cmndErrSts.m_errMsg;
                    }
                }
                else
                {
                    m_mainWindow.m_writeLog(
                        "Received lock engine acc from agent",
                        0);
                }

                // Stops at the first match, so if two children shared an id only the first would
                // be told.
                foreach (SsEngineNode engNode in Nodes)
                {
                    if (respCmnd.m_engClientId == engNode.m_engineId)
                    {
                        _ssNotifyEngCtrlCmndReturn(
                            respCmnd,
                            reasonStr,
                            engNode);
                        break;
                    }
                }
            }
            catch (Exception e)
            {
                throw new Exception(m_cName + e.Message);
            }
        }

        /// <summary>
        /// Handles the answer to an unlock-engine request the same way as the lock answer: log
        /// accept or reject, take the agent's error text from a long enough reject payload, and
        /// notify the matching engine's panel without passing any payload bytes.
        /// </summary>
        private void _ssProcessUnockEngResp(
            SsPacket respCmnd,
            byte[] buff,
            int offset,
            int maxLen)
        {
            MethodBase m = MethodInfo.GetCurrentMethod();
            String m_cName = "(" + m.Name + ") >> ";
            try
            {
                String reasonStr = "";
                if (respCmnd.m_status != SsPacket.SS_CMND_OK)
                {
                    m_mainWindow.m_writeLog(
                        "Received unlock engine reject from agent",
                        0);
                    // A reject whose payload is shorter than SIZE_OF_ERR_MSG reaches the panel
                    // with an empty reason, as an accept does; the packet itself, with its
                    // m_status, is passed along too.
                    if (respCmnd.m_payloadLen >= SsCmndErrorStatus.SIZE_OF_ERR_MSG)
                    {
                        int ubuffOffset = offset +
                            SsPacket.SS_PACKET_FIX_SIZE;
                        int ubuffMaxLen = maxLen -
                            SsPacket.SS_PACKET_FIX_SIZE;
                        SsCmndErrorStatus cmndErrSts =
                            new SsCmndErrorStatus();
                        cmndErrSts.m_getDataFromBuff(buff,
                            ubuffOffset,
                            ubuffMaxLen);
                        reasonStr = cmndErrSts.m_errMsg;
                    }
                }
                else
                {
                    m_mainWindow.m_writeLog(
                        "Received unlock engine acc from agent",
                        0);
                }

                foreach (SsEngineNode engNode in Nodes)
                {
                    if (respCmnd.m_engClientId == engNode.m_engineId)
                    {
                        _ssNotifyEngCtrlCmndReturn(
                            respCmnd,
                            reasonStr,
                            engNode);
                        break;
                    }
                }
            }
            catch (Exception e)
            {
                throw new Exception(m_cName + e.Message);
            }
        }

        /// <summary>
        /// Handles the answer to a run-engine request: it logs accept or reject, takes the agent's
        /// error text from a reject payload of at least SIZE_OF_ERR_MSG bytes, and sends the packet
        /// and reason to the first child whose id matches the packet's engine client id.
        /// </summary>
        private void _ssProcessRunEngResp(
            SsPacket respCmnd,
            byte[] buff,
            int offset,
            int maxLen)
        {
            MethodBase m = MethodInfo.GetCurrentMethod();
            String m_cName = "(" + m.Name + ") >> ";
            try
            {
                String reasonStr = "";
                if (respCmnd.m_status != SsPacket.SS_CMND_OK)
                {
                    m_mainWindow.m_writeLog(
                        "Received run engine reject from agent",
                        0);
                    if (respCmnd.m_payloadLen >= SsCmndErrorStatus.SIZE_OF_ERR_MSG)
                    {
                        int ubuffOffset = offset +
                            SsPacket.SS_PACKET_FIX_SIZE;
                        int ubuffMaxLen = maxLen -
                            SsPacket.SS_PACKET_FIX_SIZE;
                        SsCmndErrorStatus cmndErrSts =
                            new SsCmndErrorStatus();
                        cmndErrSts.m_getDataFromBuff(buff,
                            ubuffOffset,
                            ubuffMaxLen);
                        reasonStr = cmndErrSts.m_errMsg;
                    }
                }
                else
                {
                    m_mainWindow.m_writeLog(
                        "Received run engine acc from agent",
                        0);
                }

                // The state change itself is not applied here; only the panel is notified, and
                // tree text follows from later populate commands.
                foreach (SsEngineNode engNode in Nodes)
                {
                    if (respCmnd.m_engClientId == engNode.m_engineId)
                    {
                        _ssNotifyEngCtrlCmndReturn(
                            respCmnd,
                            reasonStr,
                            engNode);
                        break;
                    }
                }
            }
            catch (Exception e)
            {
                throw new Exception(m_cName + e.Message);
            }
        }

        /// <summary>
        /// Handles the answer to a pause-engine request in the same way as the run answer: log,
        /// extract the reason from a reject, and notify the matching engine's panel through
        /// _ssNotifyEngCtrlCmndReturn.
        /// </summary>
        private void _ssProcessPauseEngResp(
            SsPacket respCmnd,
            byte[] buff,
            int offset,
            int maxLen)
        {
            MethodBase m = MethodInfo.GetCurrentMethod();
            String m_cName = "(" + m.Name + ") >> ";
            try
            {
                String reasonStr = "";
                if (respCmnd.m_status != SsPacket.SS_CMND_OK)
                {
                    m_mainWindow.m_writeLog(
                        "Received pause engine reject from agent",
                        0);
                    if (respCmnd.m_payloadLen >= SsCmndErrorStatus.SIZE_OF_ERR_MSG)
                    {
                        int ubuffOffset = offset +
                            SsPacket.SS_PACKET_FIX_SIZE;
                        int ubuffMaxLen = maxLen -
                            SsPacket.SS_PACKET_FIX_SIZE;
                        SsCmndErrorStatus cmndErrSts =
                            new SsCmndErrorStatus();
                        cmndErrSts.m_getDataFromBuff(buff,
                            ubuffOffset,
                            ubuffMaxLen);
                        reasonStr = cmndErrSts.m_errMsg;
                    }
                }
                else
                {
                    m_mainWindow.m_writeLog(
                        "Received pause engine acc from agent",
                        0);
                }

                // With no child matching the engine client id, for example after that engine's
                // node is gone, the answer is only logged.
                foreach (SsEngineNode engNode in Nodes)
                {
                    if (respCmnd.m_engClientId == engNode.m_engineId)
                    {
                        _ssNotifyEngCtrlCmndReturn(
                            respCmnd,
                            reasonStr,
                            engNode);
                        break;
                    }
                }
            }
            catch (Exception e)
            {
                throw new Exception(m_cName + e.Message);
            }
        }

        /// <summary>
        /// Handles the answer to a stop-engine request: accept or reject is logged, a reject's
        /// error text becomes the reason, and the first matching engine's panel gets packet and
        /// reason without payload bytes.
        /// </summary>
        private void _ssProcessStopEngResp(
            SsPacket respCmnd,
            byte[] buff,
            int offset,
            int maxLen)
        {
            MethodBase m = MethodInfo.GetCurrentMethod();
            String m_cName = "(" + m.Name + ") >> ";
            try
            {
                String reasonStr = "";
                if (respCmnd.m_status != SsPacket.SS_CMND_OK)
                {
                    m_mainWindow.m_writeLog(
                        "Received stop engine reject from agent",
                        0);
                    if (respCmnd.m_payloadLen >= SsCmndErrorStatus.SIZE_OF_ERR_MSG)
                    {
                        int ubuffOffset = offset +
                            SsPacket.SS_PACKET_FIX_SIZE;
                        int ubuffMaxLen = maxLen -
                            SsPacket.SS_PACKET_FIX_SIZE;
                        SsCmndErrorStatus cmndErrSts =
                            new SsCmndErrorStatus();
                        cmndErrSts.m_getDataFromBuff(buff,
                            ubuffOffset,
                            ubuffMaxLen);
                        reasonStr = cmndErrSts.m_errMsg;
                    }
                }
                else
                {
                    m_mainWindow.m_writeLog(
                        "Received stop engine acc from agent",
                        0);
                }

                foreach (SsEngineNode engNode in Nodes)
                {
                    if (respCmnd.m_engClientId == engNode.m_engineId)
                    {
                        _ssNotifyEngCtrlCmndReturn(
                            respCmnd,
                            reasonStr,
                            engNode);
                        break;
                    }
                }
            }
            catch (Exception e)
            {
                throw new Exception(m_cName + e.Message);
            }
        }

        /// <summary>
        /// Handles the answer to a load-engine request; the dispatcher sends both the online and
        /// the offline load codes here, and the log text names the online case for both. It
        /// notifies through _ssNotifyEngDataCmndReturn, passing the buffer, the packet's start
        /// offset and the bytes left in the session, so the panel can read any data that came back.
        /// </summary>
        private void _ssProcessLoadEngResp(
            SsPacket respCmnd,
            byte[] buff,
            int offset,
            int maxLen)
        {
            MethodBase m = MethodInfo.GetCurrentMethod();
            String m_cName = "(" + m.Name + ") >> ";
            try
            {
                String reasonStr = "";
                if (respCmnd.m_status != SsPacket.SS_CMND_OK)
                {
                    m_mainWindow.m_writeLog(
                        "Received load engine (online) reject from agent",
                        0);
                    if (respCmnd.m_payloadLen >= SsCmndErrorStatus.SIZE_OF_ERR_MSG)
                    {
                        int ubuffOffset = offset +
                            SsPacket.SS_PACKET_FIX_SIZE;
                        int ubuffMaxLen = maxLen -
                            SsPacket.SS_PACKET_FIX_SIZE;
                        SsCmndErrorStatus cmndErrSts =
                            new SsCmndErrorStatus();
                        cmndErrSts.m_getDataFromBuff(buff,
                            ubuffOffset,
                            ubuffMaxLen);
                        reasonStr = cmndErrSts.m_errMsg;
                    }
                }
                else
                {
                    m_mainWindow.m_writeLog(
                        "Received load engine (online) acc from agent",
                        0);
                }

                foreach (SsEngineNode engNode in Nodes)
                {
                    if (respCmnd.m_engClientId == engNode.m_engineId)
                    {
                        // offset and maxLen are passed unchanged, still counting from the start of
                        // the packet, not of its payload.
                        _ssNotifyEngDataCmndReturn(
                            respCmnd,
                            buff,
                            offset,
                            maxLen,
                            reasonStr,
                            engNode);
                        break;
                    }
                }
            }
            catch (Exception e)
            {
                throw new Exception(m_cName + e.Message);
            }
        }

        /// <summary>
        /// Handles the answer to a save-online-config request. Like the load answer, it hands the
        /// panel the buffer, packet offset and bytes left in the session, so returned configuration
        /// data can be read from there; the reason text is filled only for a reject with a long
        /// enough payload.
        /// </summary>
        private void _ssProcessSaveEngResp(
            SsPacket respCmnd,
            byte[] buff,
            int offset,
            int maxLen)
        {
            MethodBase m = MethodInfo.GetCurrentMethod();
            String m_cName = "(" + m.Name + ") >> ";
            try
            {
                String reasonStr = "";
                if (respCmnd.m_status != SsPacket.SS_CMND_OK)
                {
                    m_mainWindow.m_writeLog(
                        "Received save engine rejection from agent",
                        0);
                    if (respCmnd.m_payloadLen >= SsCmndErrorStatus.SIZE_OF_ERR_MSG)
                    {
                        int ubuffOffset = offset +
                            SsPacket.SS_PACKET_FIX_SIZE;
                        int ubuffMaxLen = maxLen -
                            SsPacket.SS_PACKET_FIX_SIZE;
                        SsCmndErrorStatus cmndErrSts =
                            new SsCmndErrorStatus();
                        cmndErrSts.m_getDataFromBuff(buff,
                            ubuffOffset,
                            ubuffMaxLen);
                        reasonStr = cmndErrSts.m_errMsg;
                    }
                }
                else
                {
                    m_mainWindow.m_writeLog(
                        "Received save engine acc from agent",
                        0);
                }

                // The buffer passed is the whole assembled session array, which m_onDataReceived
                // replaces but does not overwrite after this returns.
                foreach (SsEngineNode engNode in Nodes)
                {
                    if (respCmnd.m_engClientId == engNode.m_engineId)
                    {
                        _ssNotifyEngDataCmndReturn(
                            respCmnd,
                            buff,
                            offset,
                            maxLen,
                            reasonStr,
                            engNode);
                        break;
                    }
                }
            }
            catch (Exception e)
            {
                throw new Exception(m_cName + e.Message);
            }
        }

        /// <summary>
        /// Handles the answer to a start-trace or stop-trace request; the two share this handler
        /// and differ only in the text logged. The panel is notified without payload bytes.
        /// </summary>
        private void _ssProcessStartStopTraceResp(
            SsPacket respCmnd,
            byte[] buff,
            int offset,
            int maxLen)
        {
            MethodBase m = MethodInfo.GetCurrentMethod();
            String m_cName = "(" + m.Name + ") >> ";
            try
            {
                String reasonStr = "";
                uint cmndCode = respCmnd.m_cmndCode;

                // Only START_TRACE counts as start; STOP_TRACE, the other code routed here, yields
                // "stop trace".
                bool cmndOfStart = (cmndCode ==
                    SsPacket.SSAPI_COMMAND_START_TRACE) ? true : false;

                String descStr = (cmndOfStart == true) ?
                                "start trace" : "stop trace";
                if (respCmnd.m_status != SsPacket.SS_CMND_OK)
                {
                    m_mainWindow.m_writeLog(
                        "Received " + descStr + " rejection",
                        0);
                    if (respCmnd.m_payloadLen >= SsCmndErrorStatus.SIZE_OF_ERR_MSG)
                    {
                        int ubuffOffset = offset +
                            SsPacket.SS_PACKET_FIX_SIZE;
                        int ubuffMaxLen = maxLen -
                            SsPacket.SS_PACKET_FIX_SIZE;
                        SsCmndErrorStatus cmndErrSts =
                            new SsCmndErrorStatus();
                        cmndErrSts.m_getDataFromBuff(buff,
                            ubuffOffset,
                            ubuffMaxLen);
                        reasonStr = cmndErrSts.m_errMsg;
                    }
                }
                else
                {
                    m_mainWindow.m_writeLog(
                        "Received " + descStr + " acc from engine",
                        0);
                }

                foreach (SsEngineNode engNode in Nodes)
                {
                    if (respCmnd.m_engClientId == engNode.m_engineId)
                    {
                        _ssNotifyEngCtrlCmndReturn(
                            respCmnd,
                            reasonStr,
                            engNode);
                        break;
                    }
                }
            }
            catch (Exception e)
            {
                throw new Exception(m_cName + e.Message);
            }
        }

        /// <summary>
        /// Handles the answer to a collect-trace request and passes the buffer, packet offset and
        /// remaining session bytes to the matching engine's panel, which reads the collected trace
        /// from there.
        /// </summary>
        private void _ssProcessCollectTraceResp(
            SsPacket respCmnd,
            byte[] buff,
            int offset,
            int maxLen)
        {
            MethodBase m = MethodInfo.GetCurrentMethod();
            String m_cName = "(" + m.Name + ") >> ";
            try
            {
                String reasonStr = "";
                if (respCmnd.m_status != SsPacket.SS_CMND_OK)
                {
                    m_mainWindow.m_writeLog(
                        "Received collect trace rejection",
                        0);
                    if (respCmnd.m_payloadLen >= SsCmndErrorStatus.SIZE_OF_ERR_MSG)
                    {
                        int ubuffOffset = offset +
                            SsPacket.SS_PACKET_FIX_SIZE;
                        int ubuffMaxLen = maxLen -
                            SsPacket.SS_PACKET_FIX_SIZE;
                        SsCmndErrorStatus cmndErrSts =
                            new SsCmndErrorStatus();
                        cmndErrSts.m_getDataFromBuff(buff,
                            ubuffOffset,
                            ubuffMaxLen);
                        reasonStr = cmndErrSts.m_errMsg;
                    }
                }
                else
                {
                    m_mainWindow.m_writeLog(
                        "Received collect trace acc",
                        0);
                }

                foreach (SsEngineNode engNode in Nodes)
                {
                    if (respCmnd.m_engClientId == engNode.m_engineId)
                    {
                        _ssNotifyEngDataCmndReturn(
                            respCmnd,
                            buff,
                            offset,
                            maxLen,
                            reasonStr,
                            engNode);
                        break;
                    }
                }
            }
            catch (Exception e)
            {
                throw new Exception(m_cName + e.Message);
            }
        }

        /// <summary>
        /// Handles the answer to a collect-ioStats request in the same way as collect trace, giving
        /// the panel access to the returned bytes through _ssNotifyEngDataCmndReturn.
        /// </summary>
        private void _ssProcessCollectIoStatsResp(
            SsPacket respCmnd,
            byte[] buff,
            int offset,
            int maxLen)
        {
            MethodBase m = MethodInfo.GetCurrentMethod();
            String m_cName = "(" + m.Name + ") >> ";
            try
            {
                String reasonStr = "";
                if (respCmnd.m_status != SsPacket.SS_CMND_OK)
                {
                    m_mainWindow.m_writeLog(
                        "Received collect ioStats rejection",
                        0);
                    if (respCmnd.m_payloadLen >= SsCmndErrorStatus.SIZE_OF_ERR_MSG)
                    {
                        int ubuffOffset = offset +
                            SsPacket.SS_PACKET_FIX_SIZE;
                        int ubuffMaxLen = maxLen -
                            SsPacket.SS_PACKET_FIX_SIZE;
                        SsCmndErrorStatus cmndErrSts =
                            new SsCmndErrorStatus();
                        cmndErrSts.m_getDataFromBuff(buff,
                            ubuffOffset,
                            ubuffMaxLen);
                        reasonStr = cmndErrSts.m_errMsg;
                    }
                }
                else
                {
                    m_mainWindow.m_writeLog(
                        "Received collect ioStats acc",
                        0);
                }

                foreach (SsEngineNode engNode in Nodes)
                {
                    if (respCmnd.m_engClientId == engNode.m_engineId)
                    {
                        _ssNotifyEngDataCmndReturn(
                            respCmnd,
                            buff,
                            offset,
                            maxLen,
                            reasonStr,
                            engNode);
                        break;
                    }
                }
            }
            catch (Exception e)
            {
                throw new Exception(m_cName + e.Message);
            }
        }

        /// <summary>
        /// Handles the answer to enabling or disabling a single io generator; both codes come here
        /// and the logged text is chosen by code. The matching engine's panel gets packet and
        /// reason only.
        /// </summary>
        private void _ssProcessEnableDisableIoGenFastCommitResp(
            SsPacket respCmnd,
            byte[] buff,
            int offset,
            int maxLen)
        {
            MethodBase m = MethodInfo.GetCurrentMethod();
            String m_cName = "(" + m.Name + ") >> ";
            try
            {
                String reasonStr = "";
                uint cmndCode = respCmnd.m_cmndCode;
                // ENABLE_SINGLE_IOGEN picks "enable iogen"; DISABLE_SINGLE_IOGEN, the other code
                // routed here, picks "disable iogen".
                bool cmndEnable = (cmndCode ==
                    SsPacket.SSAPI_COMMAND_ENABLE_SINGLE_IOGEN) ? true : false;
                String descStr = (cmndEnable == true) ?
                                "enable iogen" : "disable iogen";
                if (respCmnd.m_status != SsPacket.SS_CMND_OK)
                {
                    m_mainWindow.m_writeLog(
                        "Received " + descStr + " rejection",
                        0);
                    if (respCmnd.m_payloadLen >= SsCmndErrorStatus.SIZE_OF_ERR_MSG)
                    {
                        int ubuffOffset = offset +
                            SsPacket.SS_PACKET_FIX_SIZE;
                        int ubuffMaxLen = maxLen -
                            SsPacket.SS_PACKET_FIX_SIZE;
                        SsCmndErrorStatus cmndErrSts =
                            new SsCmndErrorStatus();
                        cmndErrSts.m_getDataFromBuff(buff,
                            ubuffOffset,
                            ubuffMaxLen);
                        reasonStr = cmndErrSts.m_errMsg;
                    }
                }
                else
                {
                    m_mainWindow.m_writeLog(
                        "Received " + descStr + " acc from engine",
                        0);
                }

                foreach (SsEngineNode engNode in Nodes)
                {
                    if (respCmnd.m_engClientId == engNode.m_engineId)
                    {
                        _ssNotifyEngCtrlCmndReturn(
                            respCmnd,
                            reasonStr,
                            engNode);
                        break;
                    }
                }
            }
            catch (Exception e)
            {
                throw new Exception(m_cName + e.Message);
            }
        }

        /// <summary>
        /// Handles the answer to assigning a new device to a host; descStr only shapes the log
        /// texts, and the matching engine's panel is notified with packet and reason.
        /// </summary>
        private void _ssProcessClientHostAssignNewLunFastCommitResp(
            SsPacket respCmnd,
            byte[] buff,
            int offset,
            int maxLen)
        {
            MethodBase m = MethodInfo.GetCurrentMethod();
            String m_cName = "(" + m.Name + ") >> ";
            try
            {
                String reasonStr = "";
                uint cmndCode = respCmnd.m_cmndCode;
                String descStr = "assign new device";
                if (respCmnd.m_status != SsPacket.SS_CMND_OK)
                {
                    m_mainWindow.m_writeLog(
                        "Received " + descStr + " rejection",
                        0);
                    if (respCmnd.m_payloadLen >= SsCmndErrorStatus.SIZE_OF_ERR_MSG)
                    {
                        int ubuffOffset = offset +
                            SsPacket.SS_PACKET_FIX_SIZE;
                        int ubuffMaxLen = maxLen -
                            SsPacket.SS_PACKET_FIX_SIZE;
                        SsCmndErrorStatus cmndErrSts =
                            new SsCmndErrorStatus();
                        cmndErrSts.m_getDataFromBuff(buff,
                            ubuffOffset,
                            ubuffMaxLen);
                        reasonStr = cmndErrSts.m_errMsg;
                    }
                }
                else
                {
                    m_mainWindow.m_writeLog(
                        "Received " + descStr + " acc from engine",
                        0);
                }

                foreach (SsEngineNode engNode in Nodes)
                {
                    if (respCmnd.m_engClientId == engNode.m_engineId)
                    {
                        _ssNotifyEngCtrlCmndReturn(
                            respCmnd,
                            reasonStr,
                            engNode);
                        break;
                    }
                }
            }
            catch (Exception e)
            {
                throw new Exception(m_cName + e.Message);
            }
        }

        /// <summary>
        /// Handles the answer to a SCSI device scan; unlike most host commands it uses
        /// _ssNotifyEngDataCmndReturn, so the panel also gets the buffer, packet offset and
        /// remaining session bytes to read the scan result.
        /// </summary>
        private void _ssProcessHostScanScsiDeviceResp(
            SsPacket respCmnd,
            byte[] buff,
            int offset,
            int maxLen)
        {
            MethodBase m = MethodInfo.GetCurrentMethod();
            String m_cName = "(" + m.Name + ") >> ";
            try
            {
                String reasonStr = "";
                uint cmndCode = respCmnd.m_cmndCode;
                String descStr = "scan scsi device";
                if (respCmnd.m_status != SsPacket.SS_CMND_OK)
                {
                    m_mainWindow.m_writeLog(
                        "Received " + descStr + " rejection",
                        0);
                    if (respCmnd.m_payloadLen >= SsCmndErrorStatus.SIZE_OF_ERR_MSG)
                    {
                        int ubuffOffset = offset +
                            SsPacket.SS_PACKET_FIX_SIZE;
                        int ubuffMaxLen = maxLen -
                            SsPacket.SS_PACKET_FIX_SIZE;
                        SsCmndErrorStatus cmndErrSts =
                            new SsCmndErrorStatus();
                        cmndErrSts.m_getDataFromBuff(buff,
                            ubuffOffset,
                            ubuffMaxLen);
                        reasonStr = cmndErrSts.m_errMsg;
                    }
                }
                else
                {
                    m_mainWindow.m_writeLog(
                        "Received " + descStr + " acc from engine",
                        0);
                }

                foreach (SsEngineNode engNode in Nodes)
                {
                    if (respCmnd.m_engClientId == engNode.m_engineId)
                    {
                        _ssNotifyEngDataCmndReturn(
                            respCmnd,
                            buff,
                            offset,
                            maxLen,
                            reasonStr,
                            engNode);
                        break;
                    }
                }
            }
            catch (Exception e)
            {
                throw new Exception(m_cName + e.Message);
            }
        }

        /// <summary>
        /// Handles the answer to adding a new LUN to a logical unit: logs with descStr, takes the
        /// agent's error text from a reject, and notifies the first matching engine's panel without
        /// payload bytes.
        /// </summary>
        private void _ssProcessLogicalUnitAddNewLunFastCommitResp(
            SsPacket respCmnd,
            byte[] buff,
            int offset,
            int maxLen)
        {
            MethodBase m = MethodInfo.GetCurrentMethod();
            String m_cName = "(" + m.Name + ") >> ";
            try
            {
                String reasonStr = "";
                uint cmndCode = respCmnd.m_cmndCode;
                String descStr = "logical unit add new lun";
                if (respCmnd.m_status != SsPacket.SS_CMND_OK)
                {
                    m_mainWindow.m_writeLog(
                        "Received " + descStr + " rejection",
                        0);
                    if (respCmnd.m_payloadLen >= SsCmndErrorStatus.SIZE_OF_ERR_MSG)
                    {
                        int ubuffOffset = offset +
                            SsPacket.SS_PACKET_FIX_SIZE;
                        int ubuffMaxLen = maxLen -
                            SsPacket.SS_PACKET_FIX_SIZE;
                        SsCmndErrorStatus cmndErrSts =
                            new SsCmndErrorStatus();
                        cmndErrSts.m_getDataFromBuff(buff,
                            ubuffOffset,
                            ubuffMaxLen);
                        reasonStr = cmndErrSts.m_errMsg;
                    }
                }
                else
                {
                    m_mainWindow.m_writeLog(
                        "Received " + descStr + " acc from engine",
                        0);
                }

                foreach (SsEngineNode engNode in Nodes)
                {
                    if (respCmnd.m_engClientId == engNode.m_engineId)
                    {
                        _ssNotifyEngCtrlCmndReturn(
                            respCmnd,
                            reasonStr,
                            engNode);
                        break;
                    }
                }
            }
            catch (Exception e)
            {
                throw new Exception(m_cName + e.Message);
            }
        }

        /// <summary>
        /// Handles the answer to a target LUN attribute change; its log text calls it a logical
        /// unit capacity change. The matching engine's panel gets packet and reason.
        /// </summary>
        private void _ssProcessTgtLunAttrChangesFastCommitResp(
            SsPacket respCmnd,
            byte[] buff,
            int offset,
            int maxLen)
        {
            MethodBase m = MethodInfo.GetCurrentMethod();
            String m_cName = "(" + m.Name + ") >> ";
            try
            {
                String reasonStr = "";
                uint cmndCode = respCmnd.m_cmndCode;
                String descStr = "logical unit capacity change";
                if (respCmnd.m_status != SsPacket.SS_CMND_OK)
                {
                    m_mainWindow.m_writeLog(
                        "Received " + descStr + " rejection",
                        0);
                    if (respCmnd.m_payloadLen >= SsCmndErrorStatus.SIZE_OF_ERR_MSG)
                    {
                        int ubuffOffset = offset +
                            SsPacket.SS_PACKET_FIX_SIZE;
                        int ubuffMaxLen = maxLen -
                            SsPacket.SS_PACKET_FIX_SIZE;
                        SsCmndErrorStatus cmndErrSts =
                            new SsCmndErrorStatus();
                        cmndErrSts.m_getDataFromBuff(buff,
                            ubuffOffset,
                            ubuffMaxLen);
                        reasonStr = cmndErrSts.m_errMsg;
                    }
                }
                else
                {
                    m_mainWindow.m_writeLog(
                        "Received " + descStr + " acc from engine",
                        0);
                }

                foreach (SsEngineNode engNode in Nodes)
                {
                    if (respCmnd.m_engClientId == engNode.m_engineId)
                    {
                        _ssNotifyEngCtrlCmndReturn(
                            respCmnd,
                            reasonStr,
                            engNode);
                        break;
                    }
                }
            }
            catch (Exception e)
            {
                throw new Exception(m_cName + e.Message);
            }
        }

        /// <summary>
        /// Handles the answer to adding a new client host, following the same log, reason and
        /// notify steps as the other host commands that return no data.
        /// </summary>
        private void _ssProcessClientHostsAddNewClientFastCommitResp(
            SsPacket respCmnd,
            byte[] buff,
            int offset,
            int maxLen)
        {
            MethodBase m = MethodInfo.GetCurrentMethod();
            String m_cName = "(" + m.Name + ") >> ";
            try
            {
                String reasonStr = "";
                uint cmndCode = respCmnd.m_cmndCode;
                String descStr = "add new client";
                if (respCmnd.m_status != SsPacket.SS_CMND_OK)
                {
                    m_mainWindow.m_writeLog(
                        "Received " + descStr + " rejection",
                        0);
                    if (respCmnd.m_payloadLen >= SsCmndErrorStatus.SIZE_OF_ERR_MSG)
                    {
                        int ubuffOffset = offset +
                            SsPacket.SS_PACKET_FIX_SIZE;
                        int ubuffMaxLen = maxLen -
                            SsPacket.SS_PACKET_FIX_SIZE;
                        SsCmndErrorStatus cmndErrSts =
                            new SsCmndErrorStatus();
                        cmndErrSts.m_getDataFromBuff(buff,
                            ubuffOffset,
                            ubuffMaxLen);
                        reasonStr = cmndErrSts.m_errMsg;
                    }
                }
                else
                {
                    m_mainWindow.m_writeLog(
                        "Received " + descStr + " acc from engine",
                        0);
                }

                foreach (SsEngineNode engNode in Nodes)
                {
                    if (respCmnd.m_engClientId == engNode.m_engineId)
                    {
                        _ssNotifyEngCtrlCmndReturn(
                            respCmnd,
                            reasonStr,
                            engNode);
                        break;
                    }
                }
            }
            catch (Exception e)
            {
                throw new Exception(m_cName + e.Message);
            }
        }

        /// <summary>
        /// Handles the answer to adding a port to a client host; the reason is empty unless a
        /// reject carries at least SIZE_OF_ERR_MSG payload bytes.
        /// </summary>
        private void _ssProcessClientHostAddPortFastCommitResp(
            SsPacket respCmnd,
            byte[] buff,
            int offset,
            int maxLen)
        {
            MethodBase m = MethodInfo.GetCurrentMethod();
            String m_cName = "(" + m.Name + ") >> ";
            try
            {
                String reasonStr = "";
                uint cmndCode = respCmnd.m_cmndCode;
                String descStr = "client add port";
                if (respCmnd.m_status != SsPacket.SS_CMND_OK)
                {
                    m_mainWindow.m_writeLog(
                        "Received " + descStr + " rejection",
                        0);
                    if (respCmnd.m_payloadLen >= SsCmndErrorStatus.SIZE_OF_ERR_MSG)
                    {
                        int ubuffOffset = offset +
                            SsPacket.SS_PACKET_FIX_SIZE;
                        int ubuffMaxLen = maxLen -
                            SsPacket.SS_PACKET_FIX_SIZE;
                        SsCmndErrorStatus cmndErrSts =
                            new SsCmndErrorStatus();
                        cmndErrSts.m_getDataFromBuff(buff,
                            ubuffOffset,
                            ubuffMaxLen);
                        reasonStr = cmndErrSts.m_errMsg;
                    }
                }
                else
                {
                    m_mainWindow.m_writeLog(
                        "Received " + descStr + " acc from engine",
                        0);
                }

                foreach (SsEngineNode engNode in Nodes)
                {
                    if (respCmnd.m_engClientId == engNode.m_engineId)
                    {
                        _ssNotifyEngCtrlCmndReturn(
                            respCmnd,
                            reasonStr,
                            engNode);
                        break;
                    }
                }
            }
            catch (Exception e)
            {
                throw new Exception(m_cName + e.Message);
            }
        }

        /// <summary>
        /// Handles the answer to adding a new io generator to a host, notifying the first child
        /// whose id equals the packet's engine client id.
        /// </summary>
        private void _ssProcessHostAddNewIoGenFastCommitResp(
            SsPacket respCmnd,
            byte[] buff,
            int offset,
            int maxLen)
        {
            MethodBase m = MethodInfo.GetCurrentMethod();
            String m_cName = "(" + m.Name + ") >> ";
            try
            {
                String reasonStr = "";
                uint cmndCode = respCmnd.m_cmndCode;
                String descStr = "add new io generator";
                if (respCmnd.m_status != SsPacket.SS_CMND_OK)
                {
                    m_mainWindow.m_writeLog(
                        "Received " + descStr + " rejection",
                        0);
                    if (respCmnd.m_payloadLen >= SsCmndErrorStatus.SIZE_OF_ERR_MSG)
                    {
                        int ubuffOffset = offset +
                            SsPacket.SS_PACKET_FIX_SIZE;
                        int ubuffMaxLen = maxLen -
                            SsPacket.SS_PACKET_FIX_SIZE;
                        SsCmndErrorStatus cmndErrSts =
                            new SsCmndErrorStatus();
                        cmndErrSts.m_getDataFromBuff(buff,
                            ubuffOffset,
                            ubuffMaxLen);
                        reasonStr = cmndErrSts.m_errMsg;
                    }
                }
                else
                {
                    m_mainWindow.m_writeLog(
                        "Received " + descStr + " acc from engine",
                        0);
                }

                foreach (SsEngineNode engNode in Nodes)
                {
                    if (respCmnd.m_engClientId == engNode.m_engineId)
                    {
                        _ssNotifyEngCtrlCmndReturn(
                            respCmnd,
                            reasonStr,
                            engNode);
                        break;
                    }
                }
            }
            catch (Exception e)
            {
                throw new Exception(m_cName + e.Message);
            }
        }

        /// <summary>
        /// Handles the answer to an io generator attribute change; the logged text uses descStr and
        /// the panel gets packet and reason only.
        /// </summary>
        private void _ssProcessIoGenAttrChangesFastCommitResp(
            SsPacket respCmnd,
            byte[] buff,
            int offset,
            int maxLen)
        {
            MethodBase m = MethodInfo.GetCurrentMethod();
            String m_cName = "(" + m.Name + ") >> ";
            try
            {
                String reasonStr = "";
                uint cmndCode = respCmnd.m_cmndCode;
                String descStr = "io generator attribute change";
                if (respCmnd.m_status != SsPacket.SS_CMND_OK)
                {
                    m_mainWindow.m_writeLog(
                        "Received " + descStr + " rejection",
                        0);
                    if (respCmnd.m_payloadLen >= SsCmndErrorStatus.SIZE_OF_ERR_MSG)
                    {
                        int ubuffOffset = offset +
                            SsPacket.SS_PACKET_FIX_SIZE;
                        int ubuffMaxLen = maxLen -
                            SsPacket.SS_PACKET_FIX_SIZE;
                        SsCmndErrorStatus cmndErrSts =
                            new SsCmndErrorStatus();
                        cmndErrSts.m_getDataFromBuff(buff,
                            ubuffOffset,
                            ubuffMaxLen);
                        reasonStr = cmndErrSts.m_errMsg;
                    }
                }
                else
                {
                    m_mainWindow.m_writeLog(
                        "Received " + descStr + " acc from engine",
                        0);
                }

                foreach (SsEngineNode engNode in Nodes)
                {
                    if (respCmnd.m_engClientId == engNode.m_engineId)
                    {
                        _ssNotifyEngCtrlCmndReturn(
                            respCmnd,
                            reasonStr,
                            engNode);
                        break;
                    }
                }
            }
            catch (Exception e)
            {
                throw new Exception(m_cName + e.Message);
            }
        }

        /// <summary>
        /// Handles the answer to a host queue-depth change, with the same reject text extraction
        /// and panel notice as the other host commands.
        /// </summary>
        private void _ssProcessHostChangeQueDepthFastCommitResp(
            SsPacket respCmnd,
            byte[] buff,
            int offset,
            int maxLen)
        {
            MethodBase m = MethodInfo.GetCurrentMethod();
            String m_cName = "(" + m.Name + ") >> ";
            try
            {
                String reasonStr = "";
                uint cmndCode = respCmnd.m_cmndCode;
                String descStr = "host change qdepth";
                if (respCmnd.m_status != SsPacket.SS_CMND_OK)
                {
                    m_mainWindow.m_writeLog(
                        "Received " + descStr + " rejection",
                        0);
                    if (respCmnd.m_payloadLen >= SsCmndErrorStatus.SIZE_OF_ERR_MSG)
                    {
                        int ubuffOffset = offset +
                            SsPacket.SS_PACKET_FIX_SIZE;
                        int ubuffMaxLen = maxLen -
                            SsPacket.SS_PACKET_FIX_SIZE;
                        SsCmndErrorStatus cmndErrSts =
                            new SsCmndErrorStatus();
                        cmndErrSts.m_getDataFromBuff(buff,
                            ubuffOffset,
                            ubuffMaxLen);
                        reasonStr = cmndErrSts.m_errMsg;
                    }
                }
                else
                {
                    m_mainWindow.m_writeLog(
                        "Received " + descStr + " acc from engine",
                        0);
                }

                foreach (SsEngineNode engNode in Nodes)
                {
                    if (respCmnd.m_engClientId == engNode.m_engineId)
                    {
                        _ssNotifyEngCtrlCmndReturn(
                            respCmnd,
                            reasonStr,
                            engNode);
                        break;
                    }
                }
            }
            catch (Exception e)
            {
                throw new Exception(m_cName + e.Message);
            }
        }

        /// <summary>
        /// Handles the answer to a get-SNS request; the panel receives the buffer, packet offset
        /// and remaining session bytes so it can read the returned SNS data.
        /// </summary>
        private void _ssProcessGetSnsResp(
            SsPacket respCmnd,
            byte[] buff,
            int offset,
            int maxLen)
        {
            MethodBase m = MethodInfo.GetCurrentMethod();
            String m_cName = "(" + m.Name + ") >> ";
            try
            {
                String reasonStr = "";
                if (respCmnd.m_status != SsPacket.SS_CMND_OK)
                {
                    m_mainWindow.m_writeLog(
                        "Received collect sns data rejection",
                        0);
                    if (respCmnd.m_payloadLen >= SsCmndErrorStatus.SIZE_OF_ERR_MSG)
                    {
                        int ubuffOffset = offset +
                            SsPacket.SS_PACKET_FIX_SIZE;
                        int ubuffMaxLen = maxLen -
                            SsPacket.SS_PACKET_FIX_SIZE;
                        SsCmndErrorStatus cmndErrSts =
                            new SsCmndErrorStatus();
                        cmndErrSts.m_getDataFromBuff(buff,
                            ubuffOffset,
                            ubuffMaxLen);
                        reasonStr = cmndErrSts.m_errMsg;
                    }
                }
                else
                {
                    m_mainWindow.m_writeLog(
                        "Received collect sns data acc",
                        0);
                }

                foreach (SsEngineNode engNode in Nodes)
                {
                    if (respCmnd.m_engClientId == engNode.m_engineId)
                    {
                        _ssNotifyEngDataCmndReturn(
                            respCmnd,
                            buff,
                            offset,
                            maxLen,
                            reasonStr,
                            engNode);
                        break;
                    }
                }
            }
            catch (Exception e)
            {
                throw new Exception(m_cName + e.Message);
            }
        }

        /// <summary>
        /// Handles the answer to a load or save trace port request; one code covers both
        /// directions, and the panel is given the buffer, packet offset and remaining bytes for any
        /// returned data.
        /// </summary>
        private void _ssProcessLoadSaveTracePortResp(
            SsPacket respCmnd,
            byte[] buff,
            int offset,
            int maxLen)
        {
            MethodBase m = MethodInfo.GetCurrentMethod();
            String m_cName = "(" + m.Name + ") >> ";
            try
            {
                String reasonStr = "";
                if (respCmnd.m_status != SsPacket.SS_CMND_OK)
                {
                    m_mainWindow.m_writeLog(
                        "Received load/save trace port rejection",
                        0);
                    if (respCmnd.m_payloadLen >= SsCmndErrorStatus.SIZE_OF_ERR_MSG)
                    {
                        int ubuffOffset = offset +
                            SsPacket.SS_PACKET_FIX_SIZE;
                        int ubuffMaxLen = maxLen -
                            SsPacket.SS_PACKET_FIX_SIZE;
                        SsCmndErrorStatus cmndErrSts =
                            new SsCmndErrorStatus();
                        cmndErrSts.m_getDataFromBuff(buff,
                            ubuffOffset,
                            ubuffMaxLen);
                        reasonStr = cmndErrSts.m_errMsg;
                    }
                }
                else
                {
                    m_mainWindow.m_writeLog(
                        "Received load/save trace port acc",
                        0);
                }

                foreach (SsEngineNode engNode in Nodes)
                {
                    if (respCmnd.m_engClientId == engNode.m_engineId)
                    {
                        _ssNotifyEngDataCmndReturn(
                            respCmnd,
                            buff,
                            offset,
                            maxLen,
                            reasonStr,
                            engNode);
                        break;
                    }
                }
            }
            catch (Exception e)
            {
                throw new Exception(m_cName + e.Message);
            }
        }

        /// <summary>
        /// Handles the answer to a save-backup-config request, passing the returned bytes to the
        /// matching engine's panel through _ssNotifyEngDataCmndReturn.
        /// </summary>
        private void _ssProcessSaveBackupConfigResp(
            SsPacket respCmnd,
            byte[] buff,
            int offset,
            int maxLen)
        {
            MethodBase m = MethodInfo.GetCurrentMethod();
            String m_cName = "(" + m.Name + ") >> ";
            try
            {
                String reasonStr = "";
                if (respCmnd.m_status != SsPacket.SS_CMND_OK)
                {
                    m_mainWindow.m_writeLog(
                        "Received save backup config rejection",
                        0);
                    if (respCmnd.m_payloadLen >= SsCmndErrorStatus.SIZE_OF_ERR_MSG)
                    {
                        int ubuffOffset = offset +
                            SsPacket.SS_PACKET_FIX_SIZE;
                        int ubuffMaxLen = maxLen -
                            SsPacket.SS_PACKET_FIX_SIZE;
                        SsCmndErrorStatus cmndErrSts =
                            new SsCmndErrorStatus();
                        cmndErrSts.m_getDataFromBuff(buff,
                            ubuffOffset,
                            ubuffMaxLen);
                        reasonStr = cmndErrSts.m_errMsg;
                    }
                }
                else
                {
                    m_mainWindow.m_writeLog(
                        "Received save backup config acc",
                        0);
                }

                foreach (SsEngineNode engNode in Nodes)
                {
                    if (respCmnd.m_engClientId == engNode.m_engineId)
                    {
                        _ssNotifyEngDataCmndReturn(
                            respCmnd,
                            buff,
                            offset,
                            maxLen,
                            reasonStr,
                            engNode);
                        break;
                    }
                }
            }
            catch (Exception e)
            {
                throw new Exception(m_cName + e.Message);
            }
        }

        /// <summary>
        /// Handles the answer to a request for the list of backup configurations; the list itself
        /// stays in the buffer, and the panel reads it from the packet offset and remaining length
        /// it is given.
        /// </summary>
        private void _ssProcessLoadBackupConfigListResp(
            SsPacket respCmnd,
            byte[] buff,
            int offset,
            int maxLen)
        {
            MethodBase m = MethodInfo.GetCurrentMethod();
            String m_cName = "(" + m.Name + ") >> ";
            try
            {
                String reasonStr = "";
                if (respCmnd.m_status != SsPacket.SS_CMND_OK)
                {
                    m_mainWindow.m_writeLog(
                        "Received load backup config list rejection",
                        0);
                    if (respCmnd.m_payloadLen >= SsCmndErrorStatus.SIZE_OF_ERR_MSG)
                    {
                        int ubuffOffset = offset +
                            SsPacket.SS_PACKET_FIX_SIZE;
                        int ubuffMaxLen = maxLen -
                            SsPacket.SS_PACKET_FIX_SIZE;
                        SsCmndErrorStatus cmndErrSts =
                            new SsCmndErrorStatus();
                        cmndErrSts.m_getDataFromBuff(buff,
                            ubuffOffset,
                            ubuffMaxLen);
                        reasonStr = cmndErrSts.m_errMsg;
                    }
                }
                else
                {
                    m_mainWindow.m_writeLog(
                        "Received load backup config list acc",
                        0);
                }

                foreach (SsEngineNode engNode in Nodes)
                {
                    if (respCmnd.m_engClientId == engNode.m_engineId)
                    {
                        _ssNotifyEngDataCmndReturn(
                            respCmnd,
                            buff,
                            offset,
                            maxLen,
                            reasonStr,
                            engNode);
                        break;
                    }
                }
            }
            catch (Exception e)
            {
                throw new Exception(m_cName + e.Message);
            }
        }

        /// <summary>
        /// Handles the answer to a use-backup-config request; its log texts call it select backup
        /// config, and the panel is handed the buffer, packet offset and remaining bytes.
        /// </summary>
        private void _ssProcessUseSelectedBackupConfigResp(
            SsPacket respCmnd,
            byte[] buff,
            int offset,
            int maxLen)
        {
            MethodBase m = MethodInfo.GetCurrentMethod();
            String m_cName = "(" + m.Name + ") >> ";
            try
            {
                String reasonStr = "";
                if (respCmnd.m_status != SsPacket.SS_CMND_OK)
                {
                    m_mainWindow.m_writeLog(
                        "Received select backup config rejection",
                        0);
                    if (respCmnd.m_payloadLen >= SsCmndErrorStatus.SIZE_OF_ERR_MSG)
                    {
                        int ubuffOffset = offset +
                            SsPacket.SS_PACKET_FIX_SIZE;
                        int ubuffMaxLen = maxLen -
                            SsPacket.SS_PACKET_FIX_SIZE;
                        SsCmndErrorStatus cmndErrSts =
                            new SsCmndErrorStatus();
                        cmndErrSts.m_getDataFromBuff(buff,
                            ubuffOffset,
                            ubuffMaxLen);
                        reasonStr = cmndErrSts.m_errMsg;
                    }
                }
                else
                {
                    m_mainWindow.m_writeLog(
                        "Received select backup config acc",
                        0);
                }

                foreach (SsEngineNode engNode in Nodes)
                {
                    if (respCmnd.m_engClientId == engNode.m_engineId)
                    {
                        _ssNotifyEngDataCmndReturn(
                            respCmnd,
                            buff,
                            offset,
                            maxLen,
                            reasonStr,
                            engNode);
                        break;
                    }
                }
            }
            catch (Exception e)
            {
                throw new Exception(m_cName + e.Message);
            }
        }

        /// <summary>
        /// Walks the packets inside one data session, dispatches each by command code and then
        /// passes it to m_sessCtrl.m_compOstdCmnd. offset is where the session header starts in
        /// buff; the packets follow the fixed header. Handler failures are rewrapped and abort the
        /// rest of the session.
        /// </summary>
        private void _ssProcessSessionCmnds(
            byte[] buff,
            int offset,
            SsSession sessHdr)
        {
            MethodBase m = MethodInfo.GetCurrentMethod();
            String m_cName = "(" + m.Name + ") >> ";
            try
            {
                // Counts from the session header: commands still to read and bytes still to read;
                // each pass takes one command and its length off them.
                int totCmndNum = (int)sessHdr.m_cmndCnt;
                int totBuffRem = (int)sessHdr.m_allPktLen;
                int ibuffOffset = offset + SsSession.SS_SESSION_FIX_SIZE;
                // Stops at whichever comes first: the command count reaching 0, fewer bytes left
                // than a fixed packet header, or the offset running off the buffer. Example: a
                // header of 2 commands and 300 bytes whose packets decode to 120 and 180 bytes
                // ends after the second pass with both counts at 0.
                while (totBuffRem > 0)
                {
                    if (totCmndNum == 0)
                    {
                        break;
                    }
                    if (totBuffRem < SsPacket.SS_PACKET_FIX_SIZE)
                    {
                        break;
                    }
                    if (ibuffOffset >= buff.Length)
                    {
                        break;
                    }
                    SsPacket cmnd = new SsPacket();
                    // Returns the packet's length, which moves the offset and shrinks the
                    // remaining count at the bottom of the loop; totBuffRem is given as its limit.
                    int cmndLen = cmnd.m_getDataFromBuff(
                        buff,
                        ibuffOffset,
                        totBuffRem);
                    switch (cmnd.m_cmndCode)
                    {
                        case SsPacket.SSAPI_COMMAND_LOGIN:
                            // Only packets flagged as responses are handled; a request with this
                            // code skips the handler but still goes to the completion step below.
                            if ((cmnd.m_flags &
                                SsPacket.SS_CMND_TYPE_RESPONSE) > 0)
                            {
                                // The handlers receive the packet's own start offset and
                                // totBuffRem, the bytes left from this packet to the end of the
                                // session, not just this packet's length.
                                _ssProcessLoginResp(cmnd,
                                    buff,
                                    ibuffOffset,
                                    totBuffRem);
                            }
                            break;
                        // Engine populate is handled whatever its flags say, and
                        // _ssProcessEnginePopulate sends its own success or error response.
                        case SsPacket.SSAPI_COMMAND_ENGINE_POPULATE:
                            _ssProcessEnginePopulate(
                                buff,
                                ibuffOffset,
                                cmnd);
                            break;
                        case SsPacket.SSAPI_COMMAND_LOCK:
                            if ((cmnd.m_flags &
                                SsPacket.SS_CMND_TYPE_RESPONSE) > 0)
                            {
                                _ssProcessLockEngResp(cmnd,
                                    buff,
                                    ibuffOffset,
                                    totBuffRem);
                            }
                            break;
                        case SsPacket.SSAPI_COMMAND_UNLOCK:
                            if ((cmnd.m_flags &
                                SsPacket.SS_CMND_TYPE_RESPONSE) > 0)
                            {
                                _ssProcessUnockEngResp(cmnd,
                                    buff,
                                    ibuffOffset,
                                    totBuffRem);
                            }
                            break;
                        case SsPacket.SSAPI_COMMAND_RUN:
                            if ((cmnd.m_flags &
                                SsPacket.SS_CMND_TYPE_RESPONSE) > 0)
                            {
                                _ssProcessRunEngResp(cmnd,
                                    buff,
                                    ibuffOffset,
                                    totBuffRem);
                            }
                            break;
                        case SsPacket.SSAPI_COMMAND_PAUSE:
                            if ((cmnd.m_flags &
                                SsPacket.SS_CMND_TYPE_RESPONSE) > 0)
                            {
                                _ssProcessPauseEngResp(cmnd,
                                    buff,
                                    ibuffOffset,
                                    totBuffRem);
                            }
                            break;
                        case SsPacket.SSAPI_COMMAND_STOP:
                            if ((cmnd.m_flags &
                                SsPacket.SS_CMND_TYPE_RESPONSE) > 0)
                            {
                                _ssProcessStopEngResp(cmnd,
                                    buff,
                                    ibuffOffset,
                                    totBuffRem);
                            }
                            break;
                        // The online and offline load codes share _ssProcessLoadEngResp.
                        case SsPacket.SSAPI_COMMAND_LOAD_ONLINE:
                            if ((cmnd.m_flags &
                                SsPacket.SS_CMND_TYPE_RESPONSE) > 0)
                            {
                                _ssProcessLoadEngResp(cmnd,
                                    buff,
                                    ibuffOffset,
                                    totBuffRem);
                            }
                            break;
                        case SsPacket.SSAPI_COMMAND_LOAD_OFFLINE:
                            if ((cmnd.m_flags &
                                SsPacket.SS_CMND_TYPE_RESPONSE) > 0)
                            {
                                _ssProcessLoadEngResp(cmnd,
                                    buff,
                                    ibuffOffset,
                                    totBuffRem);
                            }
                            break;
                        case SsPacket.SSAPI_COMMAND_SAVE_ONLINE_CONFIG:
                            if ((cmnd.m_flags &
                                SsPacket.SS_CMND_TYPE_RESPONSE) > 0)
                            {
                                _ssProcessSaveEngResp(cmnd,
                                    buff,
                                    ibuffOffset,
                                    totBuffRem);
                            }
                            break;
                        // Start and stop trace share one handler, which tells them apart by code.
                        case SsPacket.SSAPI_COMMAND_START_TRACE:
                        case SsPacket.SSAPI_COMMAND_STOP_TRACE:
                            if ((cmnd.m_flags &
                                SsPacket.SS_CMND_TYPE_RESPONSE) > 0)
                            {
                                _ssProcessStartStopTraceResp(cmnd,
                                    buff,
                                    ibuffOffset,
                                    totBuffRem);
                            }
                            break;
                        case SsPacket.SSAPI_COMMAND_COLLECT_TRACE:
                            if ((cmnd.m_flags &
                                SsPacket.SS_CMND_TYPE_RESPONSE) > 0)
                            {
                                _ssProcessCollectTraceResp(cmnd,
                                    buff,
                                    ibuffOffset,
                                    totBuffRem);
                            }
                            break;
                        case SsPacket.SSAPI_COMMAND_COLLECT_IOSTATS:
                            if ((cmnd.m_flags &
                                SsPacket.SS_CMND_TYPE_RESPONSE) > 0)
                            {
                                _ssProcessCollectIoStatsResp(cmnd,
                                    buff,
                                    ibuffOffset,
                                    totBuffRem);
                            }
                            break;
                        // Enable and disable share one handler, which picks its log text by code.
                        case SsPacket.SSAPI_COMMAND_ENABLE_SINGLE_IOGEN:
                        case SsPacket.SSAPI_COMMAND_DISABLE_SINGLE_IOGEN:
                            if ((cmnd.m_flags &
                                SsPacket.SS_CMND_TYPE_RESPONSE) > 0)
                            {
                                _ssProcessEnableDisableIoGenFastCommitResp(
                                    cmnd, buff, ibuffOffset, totBuffRem);
                            }
                            break;
                        case SsPacket.SSAPI_COMMAND_HOST_ASSIGN_NEWLUN:
                            if ((cmnd.m_flags &
                                SsPacket.SS_CMND_TYPE_RESPONSE) > 0)
                            {
                                _ssProcessClientHostAssignNewLunFastCommitResp(
                                    cmnd, buff, ibuffOffset, totBuffRem);
                            }
                            break;
                        case SsPacket.SSAPI_COMMAND_HOST_SCAN_SCSI:
                            if ((cmnd.m_flags &
                                SsPacket.SS_CMND_TYPE_RESPONSE) > 0)
                            {
                                _ssProcessHostScanScsiDeviceResp(cmnd,
                                    buff, ibuffOffset, totBuffRem);
                            }
                            break;
                        case SsPacket.SSAPI_COMMAND_LU_ADD_NEWLUN:
                            if ((cmnd.m_flags &
                                SsPacket.SS_CMND_TYPE_RESPONSE) > 0)
                            {
                                _ssProcessLogicalUnitAddNewLunFastCommitResp(
                                    cmnd, buff, ibuffOffset, totBuffRem);
                            }
                            break;
                        case SsPacket.SSAPI_COMMAND_TGTLUN_ATTR_CHANGE:
                            if ((cmnd.m_flags &
                                SsPacket.SS_CMND_TYPE_RESPONSE) > 0)
                            {
                                _ssProcessTgtLunAttrChangesFastCommitResp(
                                    cmnd, buff, ibuffOffset, totBuffRem);
                            }
                            break;
                        case SsPacket.SSAPI_COMMAND_HOSTS_ADDNEWCLIENT:
                            if ((cmnd.m_flags &
                                SsPacket.SS_CMND_TYPE_RESPONSE) > 0)
                            {
                                _ssProcessClientHostsAddNewClientFastCommitResp(
                                    cmnd, buff, ibuffOffset, totBuffRem);
                            }
                            break;
                        case SsPacket.SSAPI_COMMAND_HOST_ADDNEWPORT:
                            if ((cmnd.m_flags &
                                SsPacket.SS_CMND_TYPE_RESPONSE) > 0)
                            {
                                _ssProcessClientHostAddPortFastCommitResp(
                                    cmnd, buff, ibuffOffset, totBuffRem);
                            }
                            break;
                        case SsPacket.SSAPI_COMMAND_IOGEN_ADDNEW:
                            if ((cmnd.m_flags &
                                SsPacket.SS_CMND_TYPE_RESPONSE) > 0)
                            {
                                _ssProcessHostAddNewIoGenFastCommitResp(
                                    cmnd, buff, ibuffOffset, totBuffRem);
                            }
                            break;
                        case SsPacket.SSAPI_COMMAND_IOGEN_ATTR_CHANGES:
                            if ((cmnd.m_flags &
                                SsPacket.SS_CMND_TYPE_RESPONSE) > 0)
                            {
                                _ssProcessIoGenAttrChangesFastCommitResp(
                                    cmnd, buff, ibuffOffset, totBuffRem);
                            }
                            break;
                        case SsPacket.SSAPI_COMMAND_HOST_CHANGEQDEPTH:
                            if ((cmnd.m_flags &
                                SsPacket.SS_CMND_TYPE_RESPONSE) > 0)
                            {
                                _ssProcessHostChangeQueDepthFastCommitResp(
                                    cmnd, buff, ibuffOffset, totBuffRem);
                            }
                            break;
                        case SsPacket.SSAPI_COMMAND_GET_SNS:
                            if ((cmnd.m_flags &
                                SsPacket.SS_CMND_TYPE_RESPONSE) > 0)
                            {
                                _ssProcessGetSnsResp(
                                    cmnd, buff, ibuffOffset, totBuffRem);
                            }
                            break;
                        case SsPacket.SSAPI_COMMAND_LOAD_SAVE_TRACE_PORT:
                            if ((cmnd.m_flags &
                                SsPacket.SS_CMND_TYPE_RESPONSE) > 0)
                            {
                                _ssProcessLoadSaveTracePortResp(
                                    cmnd, buff, ibuffOffset, totBuffRem);
                            }
                            break;
                        case SsPacket.SSAPI_COMMAND_SAVE_BACKUP_CONFIG:
                            if ((cmnd.m_flags &
                                SsPacket.SS_CMND_TYPE_RESPONSE) > 0)
                            {
                                _ssProcessSaveBackupConfigResp(
                                    cmnd, buff, ibuffOffset, totBuffRem);
                            }
                            break;
                        case SsPacket.SSAPI_COMMAND_LOAD_BACKUP_CONFIG_LIST:
                            if ((cmnd.m_flags &
                                SsPacket.SS_CMND_TYPE_RESPONSE) > 0)
                            {
                                _ssProcessLoadBackupConfigListResp(
                                    cmnd, buff, ibuffOffset, totBuffRem);
                            }
                            break;
                        case SsPacket.SSAPI_COMMAND_USE_BACKUP_CONFIG:
                            if ((cmnd.m_flags &
                                SsPacket.SS_CMND_TYPE_RESPONSE) > 0)
                            {
                                _ssProcessUseSelectedBackupConfigResp(
                                    cmnd, buff, ibuffOffset, totBuffRem);
                            }
                            break;
                        // An unknown code is logged in decimal and then still goes to the
                        // completion step below.
                        default:
                            m_mainWindow.m_writeLog(
                                "Unknown command " + cmnd.m_cmndCode,
                                0);
                            break;
                    }

                    String logMessage = "";
                    // Every parsed packet, handled or not, is passed to m_compOstdCmnd, and
                    // whatever text that call returns is logged.
                    m_sessCtrl.m_compOstdCmnd(cmnd, ref logMessage);
                    if (logMessage != "")
                    {
                        m_mainWindow.m_writeLog(logMessage, 0);
                    }

                    // Even if a packet reports length 0 and the offset stays put, the loop still
                    // ends because totCmndNum falls by one each pass.
                    ibuffOffset += cmndLen;
                    totBuffRem = totBuffRem - cmndLen;
                    totCmndNum = totCmndNum - 1;
                }
            }
            catch (Exception e)
            {
                throw new Exception(m_cName + e.Message);
            }
        }

        /// <summary>
        /// Parses the sessions found in the first recvLen bytes of buff. Each session header must
        /// carry SIGNATURE or SIGNATURE_ACK, or the whole call fails. An ACK from the agent resets
        /// the active session in m_sessCtrl and starts the next queued one; a data session is
        /// answered with an ACK first and then its commands are run. m_onDataReceived passes
        /// exactly one assembled session, though the loop would walk several placed back to back.
        /// </summary>
        private void m_handleSessionRecv(byte[] buff, int recvLen)
        {
            MethodBase m = MethodInfo.GetCurrentMethod();
            String m_cName = "(" + m.Name + ") >> ";
            bool cmndQueAcc = false;

            int rlen = recvLen;

            int buffOffset = 0;
            int sessCnt = 0;
            try
            {
                while (rlen >= SsSession.SS_SESSION_FIX_SIZE)
                {
                    SsSession sessHdr = new SsSession();
                    // The returned size is both the step to the next session and the size shown in
                    // the log.
                    int sessHdrSize = sessHdr.m_getDataFromBuff(
                        buff,
                        buffOffset,
                        rlen);

                    // Any other signature aborts the whole call; the rewrapped exception reaches
                    // m_onDataReceived, which logs it and restarts receiving with empty buffers.
                    if ((sessHdr.m_signature != SsSession.SIGNATURE) &&
                        (sessHdr.m_signature != SsSession.SIGNATURE_ACK))
                    {
                        throw new Exception("none-SimSANs session[" +
                            sessCnt + "] received");
                    }

                    String logMessage = "";
                    m_mainWindow.m_writeLog(
                        "Received a session, size(" + sessHdrSize + "), " +
                        "cnt(" + sessCnt + "), cmndCnt(" + sessHdr.m_cmndCnt +
                        ")\n" + logMessage,
                        0);

                    // Commands inside an ACK session, if any, are not run.
                    if (sessHdr.m_signature == SsSession.SIGNATURE_ACK)
                    {
                        m_mainWindow.m_writeLog("Session ACK received", 0);
                        // The command-queue lock covers both resetting the active session and
                        // starting the next, so the timer's timeout checks, which take the same
                        // lock, cannot run in between.
                        cmndQueAcc = m_sessCtrl.m_acquireCmndQueueAccessLock();
                        if (cmndQueAcc == true)
                        {
                            m_sessCtrl.m_resetActiveSession(sessHdr.m_sessId);
                            m_sessCtrl.m_startNextSession(
                                m_socketSession);
                        }
                        m_sessCtrl.m_releaseCmndQueueAccessLock(cmndQueAcc);
                        cmndQueAcc = false;
                    }

                    // A data session is acknowledged before any of its commands are dispatched.
                    if (sessHdr.m_signature == SsSession.SIGNATURE)
                    {
                        // The ACK repeats the session id with zero command count, length and
                        // timeout, so it carries no commands.
                        SsSession ackHdr = new SsSession();
                        ackHdr.m_signature = SsSession.SIGNATURE_ACK;
                        ackHdr.m_sessId = sessHdr.m_sessId;
                        ackHdr.m_cmndCnt = 0;
                        ackHdr.m_allPktLen = 0;
                        ackHdr.m_timeout = 0;
                        m_mainWindow.m_writeLog("Returning ACK", 0);
                        ackHdr.m_setDataIntoBuff();

                        // A blocking send on the receive callback's thread; a socket error here is
                        // rewrapped by the catch below as a plain Exception, so m_onDataReceived
                        // takes its general path, not its lost-connection path.
                        m_socketSession.Send(
                            ackHdr.m_xmitBuffAll,
                            ackHdr.m_xmitBuffLenAll,
                            SocketFlags.None);
                        // This receive thread pauses 200 ms after the ACK; no further read is
                        // issued until this whole call has returned.
                        Thread.Sleep(200);

                        _ssProcessSessionCmnds(
                            buff,
                            buffOffset,
                            sessHdr);
                    }

                    // Steps past the whole session, ACK or data, e.g. from offset 0 to 512 after a
                    // 512-byte session, leaving recvLen minus 512 bytes for the loop test.
                    buffOffset = buffOffset + sessHdrSize;
                    rlen = rlen - sessHdrSize;
                    sessCnt++;
                } // while size
            }
            catch (Exception e)
            {
                // cmndQueAcc is true here only when the exception came after the lock was taken in
                // the ACK branch and before its release.
                m_sessCtrl.m_releaseCmndQueueAccessLock(cmndQueAcc);
                throw new Exception(m_cName + e.Message);
            }
        }

        /// <summary>
        /// Completion callback for every BeginReceive on the agent socket. It adds the new bytes to
        /// m_dataBuff, reads a session header once enough bytes are present, and when a whole
        /// session has arrived hands it to m_handleSessionRecv, keeping any bytes after it for the
        /// next session. It then issues the next read: directly when bytes must be kept, or through
        /// m_waitForData when nothing is left. A socket error marks the connection lost and ends
        /// receiving; other errors are logged and receiving restarts with empty buffers.
        /// </summary>
        private static void m_onDataReceived(IAsyncResult asyn)
        {
            MethodBase m = MethodInfo.GetCurrentMethod();
            String m_cName = "(" + m.Name + ") >> ";
            SsAgentServerNode agentObj = null;
            SsConsoleMainWindow mainWindow = null;
            int iRx = 0;
            try
            {
                iRx = 0;
                agentObj = (SsAgentServerNode)asyn.AsyncState;
                mainWindow = agentObj.m_mainWindow;

                if (mainWindow == null)
                {
                    throw new Exception("null mainWindow");
                }
                if (agentObj.m_socketSession == null)
                {
                    throw new Exception("null sockSession");
                }

                // EndReceive gives the number of bytes this read placed at the start of
                // m_socketBuffer.
                iRx = (int)agentObj.m_socketSession.EndReceive(asyn);
                if (iRx == 0)
                {
                    // zero bytes: the agent closed the connection
                    throw new SocketException((int)SocketError.ConnectionReset);
                }
                // data arrived: the receive timeout counts again from its start
                agentObj.m_dataRecvTov = 10;

                if (iRx > 0)
                {
                    // Grows the held data by copying into a new array, old bytes first and the new
                    // read after them: 300 bytes held and a read of 200 give a 500-byte array with
                    // the new bytes at 300 to 499.
                    byte[] tmpBuff = new byte[agentObj.m_dataBuffLen + iRx];
                    if (tmpBuff == null)
                    {
                        throw new Exception("session temp buffer is null");
                    }
                    // Old bytes are copied only when the held array and its count agree; after
                    // m_waitForData m_dataBuff is null, so only the new bytes are copied.
                    if (agentObj.m_dataBuff != null &&
                        agentObj.m_dataBuff.Length == agentObj.m_dataBuffLen)
                    {
                        Array.Copy(
                            agentObj.m_dataBuff,
                            tmpBuff,
                            agentObj.m_dataBuffLen);
                    }
                    Array.Copy(
                        agentObj.m_socketBuffer,
                        0,
                        tmpBuff,
                        agentObj.m_dataBuffLen,
                        iRx);
                    agentObj.m_dataBuff = tmpBuff;
                    agentObj.m_dataBuffLen = agentObj.m_dataBuffLen + iRx;

                    // Checks that the count equals the array length, which the copy test above
                    // relies on at the next read.
                    if (agentObj.m_dataBuffLen != agentObj.m_dataBuff.Length)
                    {
                        throw new Exception("session buffer mismatch " +
                            agentObj.m_dataBuffLen + ", " + tmpBuff.Length);
                    }
                }

                // A read can end inside a session header, and can hold the end of one session
                // and the start of the next: each whole session is handed on, and what follows
                // it is kept for the next read.
                while (agentObj.m_dataBuffLen >= SsSession.SS_SESSION_FIX_SIZE)
                {
                    // The header is parsed once per session; while m_isBuffNew is false the loop
                    // only waits for the rest of the body to arrive.
                    if (agentObj.m_isBuffNew == true)
                    {
                        // BinaryReader reads little-endian 32-bit fields from the first
                        // SS_SESSION_FIX_SIZE bytes; only the signature and the length field are
                        // used below.
                        MemoryStream ms = new MemoryStream(
                            agentObj.m_dataBuff, 0, SsSession.SS_SESSION_FIX_SIZE);
                        BinaryReader br = new BinaryReader(ms);
                        // normal data
                        uint signature = br.ReadUInt32();
                        uint seqNum = br.ReadUInt32();
                        uint cmndCnt = br.ReadUInt32();
                        uint cmndLen = br.ReadUInt32();
                        uint timeout = br.ReadUInt32();
                        br.Close();
                        ms.Close();

                        // Rejects a length that would overflow the int sum below, so for example a
                        // field of 0xFFFFFFFF throws instead of wrapping to a negative total.
                        if (cmndLen > int.MaxValue - SsSession.SS_SESSION_FIX_SIZE)
                        {
                            throw new Exception("session length too large " + cmndLen);
                        }
                        // Data sessions and ACKs both take their length from this field, and the
                        // expected total adds the fixed header: a length of 400 with a header of H
                        // bytes gives 400 + H.
                        if ((signature == SsSession.SIGNATURE) ||
                            (signature == SsSession.SIGNATURE_ACK))
                        {
                            agentObj.m_expDataBuffLen = (int)cmndLen +
                                SsSession.SS_SESSION_FIX_SIZE;
                        }
                        else
                        {
                            // An unknown signature goes to the general catch, which logs it and
                            // calls m_waitForData, dropping all bytes held.
                            throw new Exception("unexpected data signature");
                        }
                        agentObj.m_isBuffNew = false;
                    }

                    // The session is not complete yet: the bytes and the parsed length are kept
                    // and the next read adds to them.
                    if (agentObj.m_dataBuffLen < agentObj.m_expDataBuffLen)
                    {
                        break;
                    }
                    mainWindow.m_writeLog("done receivng session data " +
                        agentObj.m_dataBuffLen + ", " +
                        agentObj.m_expDataBuffLen + ", " +
                        iRx,
                        0);

                    // ready for a new buff
                    agentObj.m_isBuffNew = true;
                    agentObj.m_mainWindow.m_writeLog("Total received " + agentObj.m_expDataBuffLen, 0);
                    // Bytes beyond this session, e.g. 1,500 held with 1,000 expected leave 500,
                    // which begin the next session and are tested on the next pass of the loop.
                    byte[] restBuff = new byte[agentObj.m_dataBuffLen - agentObj.m_expDataBuffLen];
                    Array.Copy(
                        agentObj.m_dataBuff,
                        agentObj.m_expDataBuffLen,
                        restBuff,
                        0,
                        restBuff.Length);
                    // Given the whole array with a length limit, so only this session's bytes are
                    // parsed. The leftover is installed only after this returns; if it throws, the
                    // general catch resets all buffers and the leftover is lost.
                    agentObj.m_handleSessionRecv(
                        agentObj.m_dataBuff,
                        agentObj.m_expDataBuffLen);
                    agentObj.m_dataBuff = restBuff;
                    agentObj.m_dataBuffLen = restBuff.Length;
                }

                // Leftover bytes must be kept, so BeginReceive is called directly instead of
                // m_waitForData, which would clear them; m_isBuffNew and m_expDataBuffLen keep
                // their values for the partial session.
                if (agentObj.m_dataBuffLen > 0)
                {
                    agentObj.m_socketSession.BeginReceive(
                        agentObj.m_socketBuffer, 0, agentObj.m_socketBuffer.Length,
                        SocketFlags.None, agentObj.m_pfnCallBack, agentObj);
                    mainWindow.m_writeLog(
                        "Continue to receive more session data " +
                        agentObj.m_expDataBuffLen + ", " + iRx,
                        0);
                }
                else
                {
                    // Nothing is held, so m_waitForData resets the assembly state and the
                    // countdown and issues the next read.
                    agentObj.m_waitForData();
                }
            }
            catch (ObjectDisposedException)
            {
                // Raised when the socket has been closed while a read was pending; no new read is
                // issued, so receiving ends for this node.
                Debugger.Log(0, "1", "\nOnDataReceived: Socket has been closed\n");
            }
            catch (SocketException se)
            {
                // Reached on the zero-byte read and on socket errors from EndReceive or
                // BeginReceive in this method. Every child engine is shown offline with no owner,
                // the host name and connected flag are cleared, and the error text is set before
                // the main window refreshes this node; no new read is issued.
                if (agentObj != null)
                {
                    agentObj.m_mainWindow.m_writeLog(
                        "Lost connection to agent server " +
                        agentObj.m_ipAddr.ToString() + ":" + agentObj.m_port,
                        0);
                }
                if (agentObj != null)
                {
                    bool res = agentObj.m_mainWindow.
                        m_acquireAgentServerListAccessLock();
                    if (res == true)
                    {
                        // Under the server-list lock each child goes through ssUpdateEngineNode
                        // with SS_ENGINE_OFFLINE and an empty owner, which is stored as the
                        // all-zero placeholder.
                        foreach (SsEngineNode engNode in agentObj.Nodes)
                        {
                            agentObj.ssUpdateEngineNode(
                                "",
                                engNode.m_engPhyPath,
                                SsPacket.SS_ENGINE_OFFLINE,
                                engNode,
                                false);
                        }
                    }
                    agentObj.m_mainWindow.m_releaseAgentServerListAccessLock(res);
                    agentObj.m_hostName = "";
                    agentObj.m_isConnected = false;
                    agentObj.m_errMsg = "Lost connection to agent server " +
                        agentObj.m_ipAddr.ToString() + ":" + agentObj.m_port +
                        "\n----- reason explanation -----\n" +
                        se.Message;
                    agentObj.m_mainWindow.ssUpdateMainWindowControls(agentObj);
                }
            }
            catch (Exception e)
            {
                // Other errors, such as a bad signature or a failure while handling a session, are
                // logged with the agent address, then receiving restarts from empty buffers, so
                // any bytes held are dropped.
                mainWindow.m_writeLog("Ex: Agent " + 
                    agentObj.m_ipAddr.ToString() + ":" + agentObj.m_port +
                    " " +m_cName + e.Message,
                    0);
                agentObj.m_waitForData();
            }
        }

        /// <summary>
        /// Starts a fresh read: drops any partly assembled session, marks the buffer new, sets the
        /// countdown back to ten ticks and calls BeginReceive into m_socketBuffer with
        /// m_onDataReceived as the callback and this node as the state. A SocketException is shown
        /// in a message box; other exceptions reach the caller.
        /// </summary>
        public void m_waitForData()
        {
            try
            {
                m_dataBuff = null;
                m_dataBuffLen = 0;
                m_expDataBuffLen = 0;
                m_isBuffNew = true;
                m_dataRecvTov = 10;
                m_socketSession.BeginReceive(
                    m_socketBuffer,
                    0,
                    m_socketBuffer.Length,
                    SocketFlags.None,
                    m_pfnCallBack,
                    this);
            }
            catch (SocketException e)
            {
                MessageBox.Show("Warning: Agent server " +
                    m_ipAddr.ToString() + ":" + m_port + " closed ... " +
                    e.Message);
            }
        }

        /// <summary>
        /// Sets up the node without connecting it: an IPv4 TCP socket, a receive buffer, the
        /// receive callback and a session controller. It then starts the one-second timer, whose
        /// first tick runs at once, and the worker thread, so both run before any connection or
        /// read exists. Any failure is rethrown with the name of the method where it was raised.
        /// </summary>
        public SsAgentServerNode(IPAddress ipAddr, int port,
            SsConsoleMainWindow mainWindow)
        {
            try
            {
                m_mainWindow = mainWindow;
                m_nodeType = SsTreeNode.AGENT_SERVER_NODE;
                m_ipAddr = ipAddr;
                m_port = port;
                m_socketSession = new Socket(AddressFamily.InterNetwork,
                   SocketType.Stream,
                   ProtocolType.Tcp);
                if (m_socketSession == null)
                {
                    throw new Exception("cannot create socket");
                }
                // 1024 * 1024 = 1,048,576 bytes; one read returns at most this many, and longer
                // sessions are joined across reads in m_onDataReceived.
                m_socketBuffer = new byte[1024 * 1024];
                if (m_socketBuffer == null)
                {
                    throw new Exception("cannot allocate socket buffer");
                }
                m_pfnCallBack = new AsyncCallback(m_onDataReceived);
                if (m_pfnCallBack == null)
                {
                    throw new Exception("cannot create receiver callback");
                }
                m_sessCtrl = new SsSessionControl();
                if(m_sessCtrl == null)
                {
                    throw new Exception("cannot create session controller");
                }

                // start a periodic timer for session control, each node has
                // its own timer
                m_timerHandle = new System.Threading.Timer(
                   new TimerCallback(m_timer),
                   this,
                   0,
                   1000);


                // for now, each node has its own worker thread
                m_workerThreadHandle = new Thread(
                    new ThreadStart(() =>
                    {
                        // m_workerThread is static and takes the node as its argument, so the
                        // lambda passes this.
                        m_workerThread(this);
                    }));
                m_workerThreadHandle.Start();
            }
            catch (Exception e)
            {
                // TargetSite names the method that threw, e.g. "(SsAgentServerNode..ctor) >>
                // message" for a throw from this constructor itself.
                throw new Exception(
                    "(SsAgentServerNode." + e.TargetSite.Name + ") >> " +
                    e.Message);
            }
        }
    }
}
