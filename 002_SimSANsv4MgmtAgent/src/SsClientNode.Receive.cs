/*
 * Receives a client node's socket data and cuts it into whole sessions. m_waitForData clears the
 * reassembly fields and starts an asynchronous read into the node's socket buffer. Each completed
 * read runs m_onDataReceived, which holds the main window's end node lock while it appends the
 * bytes to m_dataBuff. It then parses each 40-byte header for the session length, passes every
 * complete session to m_handleSessionRecv and starts the next read. A connection reset or abort,
 * or an empty read on a connected socket, marks the node disconnected, stops its timer and
 * refreshes its tree text.
 */
using System;
using System.Reflection;
using System.Net.Sockets;
using System.Net;
using System.Windows.Forms;
using System.Drawing;
using System.Threading;
using System.IO;

using SimSANs_v4_Common;

namespace SimSANs_v4_MgmtAgent
{
    public partial class SsClientNode : SsTreeNode
    {
        /// <summary>
        /// Completion callback for each read. The state object carries the node's lookup keys and
        /// the node that started the read. The end node lock taken here is released at the end of
        /// the try block and again in each catch.
        /// </summary>
        static private void m_onDataReceived(IAsyncResult asyn)
        {
            string func = "(" + MethodInfo.GetCurrentMethod().Name + ") >> ";

            SsClientNode theClient = null;
            bool lockTaken = false;
            SsAgentMainWindow mainWindow = null;
            int bytesRead = 0;
            try
            {
                SsAysncCallbackClientNode state = (SsAysncCallbackClientNode)asyn.AsyncState;
                mainWindow = state.m_mainWindow;
                if (mainWindow == null) { throw new Exception("null mainWindow"); }
                lockTaken = mainWindow.m_acquireEndNodeAccessLock();
                if (lockTaken == false) { throw new Exception("unable to acquire endNodeListAccessLock"); }

                theClient = mainWindow.ssFindClientNode(state.m_ipAddr, state.m_phyPath, state.m_engName, state.m_nodeType, state.m_port);
                // A logged-in node is shown by the window thread, which may not have added it to
                // the tree yet, nor removed the listed node without a connection that it replaces:
                // the node that armed the receive handles it.
                if ((theClient == null) || (theClient.m_socketSession == null)) { theClient = state.m_clientNode; }
                if (theClient == null) { throw new Exception("cannot find clientNode (" + state.m_ipAddr.ToString() + ", " + state.m_nodeType + ")"); }
                if (theClient.m_socketSession == null) { throw new Exception("null socketSession"); }

                // EndReceive completes the read started by BeginReceive and returns the number of
                // bytes placed in m_socketBuffer. On a closed socket it throws
                // ObjectDisposedException, which is handled below.
                bytesRead = theClient.m_socketSession.EndReceive(asyn);
                // data arrived: the receive timeout counts again from its start
                theClient.m_dataRecvTov = 10;

                // A read of zero bytes throws into the general handler below. There bytesRead is
                // still 0, so a connected socket gets closed.
                if (bytesRead > 0)
                {
                    // The buffer grows by copying. With 30 bytes held and 50 read, a new 80-byte
                    // array gets the old 30 bytes, then the new 50 at offset 30. Old bytes are
                    // copied only when the array length matches the recorded length. After
                    // m_waitForData, m_dataBuff is null and nothing is copied.
                    byte[] tempBuff = new byte[theClient.m_dataBuffLen + bytesRead];
                    if (tempBuff == null) { throw new Exception("session temp buffer is null"); }

                    if ((theClient.m_dataBuff != null) && (theClient.m_dataBuff.Length == theClient.m_dataBuffLen)) System.Array.Copy(theClient.m_dataBuff, tempBuff, theClient.m_dataBuffLen);
                    System.Array.Copy(theClient.m_socketBuffer, 0, tempBuff, theClient.m_dataBuffLen, bytesRead);
                    theClient.m_dataBuff = tempBuff;
                    theClient.m_dataBuffLen += bytesRead;

                    if (theClient.m_dataBuffLen != theClient.m_dataBuff.Length) { throw new Exception("session buffer mismatch " + theClient.m_dataBuffLen + ", " + theClient.m_dataBuff.Length); }
                }
                else { throw new Exception("receiver buffer too small " + theClient.m_dataBuffLen); }

                // A read can end inside a session header, and can hold the end of one session and
                // the start of the next: each whole session is handed on, and what follows it is
                // kept for the next read.
                while (theClient.m_dataBuffLen >= 40)
                {
                    // A header is parsed once per session. m_isBuffNew stays false until that
                    // session is handed on, so later reads that complete it reuse
                    // m_expDataBuffLen.
                    if (theClient.m_isBuffNew)
                    {
                        // Only the first 20 of the 40 header bytes are read. The first word is the
                        // signature and the fourth is the payload length, read little-endian by
                        // BinaryReader. The other words are skipped.
                        MemoryStream theMemStream = new MemoryStream(theClient.m_dataBuff, 0, 40);
                        BinaryReader theReader = new BinaryReader(theMemStream);
                        UInt32 dataSign = theReader.ReadUInt32();
                        theReader.ReadUInt32();
                        theReader.ReadUInt32();
                        UInt32 dataLen = theReader.ReadUInt32();
                        theReader.ReadUInt32();
                        theReader.Close(); theMemStream.Close();

                        // Any length above int.MaxValue - 40 is refused before the cast, so
                        // (int)dataLen + 40 can't overflow.
                        if (dataLen > int.MaxValue - 40) { throw new Exception("session length too large " + dataLen); }
                        // Only these two signature values are accepted. Any other value goes to
                        // the general handler; since bytesRead is above zero there, it restarts
                        // reading through m_waitForData and drops the buffered bytes. The expected
                        // total includes the header: a length of 100 expects 140 bytes.
                        if ((dataSign == 1367711748u) || (dataSign == 358091328u))
                        {
                            theClient.m_expDataBuffLen = (int)dataLen + 40;
                        }
                        else { throw new Exception("unexpected data signature"); }
                        theClient.m_isBuffNew = false;
                    }

                    // The session is not yet whole, so the loop waits for more bytes while keeping
                    // the parsed header.
                    if (theClient.m_dataBuffLen < theClient.m_expDataBuffLen) { break; }
                    mainWindow.m_writeLog("done receivng session data " + theClient.m_dataBuffLen + ", " + theClient.m_expDataBuffLen + ", " + bytesRead, 0);

                    theClient.m_isBuffNew = true;
                    theClient.m_mainWindow.m_writeLog("Total received " + theClient.m_expDataBuffLen, 0);
                    // Bytes after the session are saved before the handler runs. With 200 bytes
                    // buffered and 140 expected, m_handleSessionRecv gets the array with length
                    // 140, and the 60 remaining bytes become the new buffer. That remainder is
                    // parsed as the next header once at least 40 bytes are held.
                    byte[] restBuff = new byte[theClient.m_dataBuffLen - theClient.m_expDataBuffLen];
                    System.Array.Copy(theClient.m_dataBuff, theClient.m_expDataBuffLen, restBuff, 0, restBuff.Length);
                    theClient.m_handleSessionRecv(theClient.m_dataBuff, theClient.m_expDataBuffLen);
                    theClient.m_dataBuff = restBuff;
                    theClient.m_dataBuffLen = restBuff.Length;
                }

                // Leftover bytes are the start of the next session. The read is restarted with the
                // same state and buffer instead of through m_waitForData, which would clear them.
                // With nothing left over, m_waitForData resets the fields and starts a new read.
                if (theClient.m_dataBuffLen > 0)
                {
                    theClient.m_socketSession.BeginReceive(theClient.m_socketBuffer, 0, theClient.m_socketBuffer.Length, SocketFlags.None, theClient.m_pfnCallBack, state);
                    mainWindow.m_writeLog("Continue to receive more session data " + theClient.m_expDataBuffLen + ", " + bytesRead, 0);
                }
                else { theClient.m_waitForData(); }

                mainWindow.m_releaseEndNodeAccessLock(lockTaken);
            }
            catch (ObjectDisposedException)
            {
                // The socket was closed under the read. Only the lock is released, and no new read
                // is started.
                if (mainWindow != null) { mainWindow.m_releaseEndNodeAccessLock(lockTaken); }
                System.Diagnostics.Debugger.Log(0, "1", "\nOnDataReceived: Socket has been closed\n");
            }
            catch (SocketException e)
            {
                if (theClient != null)
                {
                    // 10054 and 10053 are the Windows Sockets codes for a connection reset by the
                    // peer and a connection aborted on the local host. Only the abort case closes
                    // the socket here.
                    if ((e.ErrorCode == 10054) || (e.ErrorCode == 10053))
                    {
                        if (e.ErrorCode == 10054) { theClient.m_mainWindow.m_writeLog("Client " + theClient.m_ipAddr.ToString() + ":" + theClient.m_port + " disconnected", 0); }
                        else
                        {
                            theClient.m_mainWindow.m_writeLog("Client " + theClient.m_ipAddr.ToString() + ":" + theClient.m_port + " connection aborted", 0);
                            theClient.m_socketSession.Close();
                        }

                        // For node type 4, each node under the console node list is repopulated
                        // from this client with its engine state set to 0. A single gathered
                        // status message is logged.
                        if (theClient.m_nodeType == 4)
                        {
                            string statMsg = "";
                            SsTreeNode consoleNodeList = theClient.m_mainWindow.ssGetConsoleNodeList();
                            foreach (SsClientNode tn in consoleNodeList.Nodes)
                            {
                                theClient.m_engState = 0u;
                                _ssPopulateEngineNode(theClient, tn, ref statMsg, false);
                            }
                            if (statMsg != "") { theClient.m_mainWindow.m_writeLog("\n" + statMsg, 0); }
                        }

                        // In both cases the node is marked disconnected, its timer is stopped and
                        // its tree text is refreshed. No new read is started.
                        theClient.m_isConnected = false;
                        theClient.m_stopTimer();
                        uint cId = theClient.m_clientId;

                        if (theClient.m_nodeType == 2) 
                        { 
                            theClient.ssUpdateConNodeText();
                        }
                        else if (theClient.m_nodeType == 4) { theClient.ssUpdateEngNodeText(); }
                    }
                    else { theClient.m_mainWindow.m_writeLog("SockEx: Client " + theClient.m_ipAddr.ToString() + ":" + theClient.m_port + " " + func + e.Message, 0); }
                }
                if (mainWindow != null) { mainWindow.m_releaseEndNodeAccessLock(lockTaken); }
            }
            catch (Exception e)
            {
                if (theClient != null)
                {
                    theClient.m_mainWindow.m_writeLog("Ex: Client " + theClient.m_ipAddr.ToString() + ":" + theClient.m_port + " " + func + e.Message, 0);
                    // bytesRead is still 0 when the read returned nothing or when the failure came
                    // before EndReceive. On a connected socket this closes the connection and
                    // tears the node down as above. If data had arrived, the connection stays open
                    // and reading restarts.
                    if ((theClient.m_socketSession.Connected) && (bytesRead == 0))
                    {
                        theClient.m_socketSession.Close();
                        theClient.m_mainWindow.m_writeLog("Closed socket connection " + theClient.m_ipAddr.ToString() + ":" + theClient.m_port, 0);

                        if (theClient.m_nodeType == 4)
                        {
                            string statMsg = "";
                            SsTreeNode consoleNodeList = theClient.m_mainWindow.ssGetConsoleNodeList();
                            foreach (SsClientNode tn in consoleNodeList.Nodes)
                            {
                                theClient.m_engState = 0u;
                                _ssPopulateEngineNode(theClient, tn, ref statMsg, false);
                            }
                            if (statMsg != "") { theClient.m_mainWindow.m_writeLog("\n" + statMsg, 0); }
                        }

                        theClient.m_isConnected = false;
                        theClient.m_stopTimer();
                        uint cId = theClient.m_clientId;

                        if (theClient.m_nodeType == 2) 
                        { 
                            theClient.ssUpdateConNodeText();
                        }
                        else if (theClient.m_nodeType == 4) { theClient.ssUpdateEngNodeText(); }
                    }
                    else if (theClient.m_socketSession.Connected)
                    {
                        // a receive that can't be restarted is logged: thrown here, it would end
                        // the program and keep the end node lock
                        try { theClient.m_waitForData(); }
                        catch (Exception ex) { theClient.m_mainWindow.m_writeLog("Ex: Client " + theClient.m_ipAddr.ToString() + ":" + theClient.m_port + " " + func + ex.Message, 0); }
                    }
                }
                if (mainWindow != null) { mainWindow.m_releaseEndNodeAccessLock(lockTaken); }
            }
        }

        /// <summary>
        /// Starts reading a fresh session. The state records this node's lookup keys and the node
        /// itself, which m_onDataReceived falls back to when the lookup fails. The reassembly
        /// fields are cleared, so any partial session is dropped. Nothing happens without a socket,
        /// and a SocketException is rethrown with the method name prefixed.
        /// </summary>
        public void m_waitForData()
        {
            string func = "(" + MethodInfo.GetCurrentMethod().Name + ") >> ";

            try
            {
                if (m_socketSession != null)
                {
                    SsAysncCallbackClientNode theState = new SsAysncCallbackClientNode(m_mainWindow, m_ipAddr, m_phyPath, m_engName, m_nodeType, m_port, this);
                    m_dataBuff = null; m_dataBuffLen = 0; m_expDataBuffLen = 0;
                    m_isBuffNew = true; m_dataRecvTov = 10;
                    m_socketSession.BeginReceive(m_socketBuffer, 0, m_socketBuffer.Length, SocketFlags.None, m_pfnCallBack, theState);
                }
            }
            catch (SocketException e) { throw new Exception(func + e.Message); }
        }

        /// <summary>
        /// Creates the node's receive resources. These are a 1048576-byte socket buffer that limits
        /// the size of each single read, the completion delegate bound to the static
        /// m_onDataReceived, and a session controller. It also creates a timer that calls m_timer
        /// with this node at once and then every 1000 ms. Any failure is rethrown with the method
        /// name prefixed.
        /// </summary>
        private void _ssAllocMem()
        {
            MethodBase methodName = MethodInfo.GetCurrentMethod();
            string func = "(SsClientNode." + methodName.Name + ") >> ";

            try
            {
                m_socketBuffer = new byte[1048576];
                if (m_socketBuffer == null) { throw new Exception("cannot allocate socket buffer"); }
                m_pfnCallBack = new AsyncCallback(m_onDataReceived);
                if (m_pfnCallBack == null) { throw new Exception("cannot create receiver callback"); }
                m_sessCtrl = new SsSessionControl();
                if (m_sessCtrl == null) { throw new Exception("cannot create session controller"); }
                m_timerHandle = new System.Threading.Timer(new TimerCallback(m_timer), this, 0, 1000);
            }
            catch (Exception e) { throw new Exception(func + e.Message); }
        }

        /// <summary>
        /// Builds a node without a socket. m_socketSession stays null, so m_waitForData does
        /// nothing and the node is not marked connected.
        /// </summary>
        public SsClientNode(IPAddress ipAddr, string phyPath, int type, string engName, uint clientId, SsAgentMainWindow mainWindow) : base(type)
        {
            m_mainWindow = mainWindow;
            m_ipAddr = ipAddr;
            m_phyPath = phyPath;
            m_engName = engName;
            m_clientId = clientId;
            _ssAllocMem();
        }

        /// <summary>
        /// Builds a node around the given socket and marks it connected. Reading starts only when
        /// m_waitForData is called.
        /// </summary>
        public SsClientNode(IPAddress ipAddr, int port, Socket sock, int type, SsAgentMainWindow mainWindow) : base(type)
        {
            m_mainWindow = mainWindow;
            m_ipAddr = ipAddr;
            m_port = port;
            m_socketSession = sock;
            m_isConnected = true;
            _ssAllocMem();
        }

        public string m_phyPath = "";
        public string m_engName = "";
        /// <summary>
        /// True when the next 40 buffered bytes are a session header that still needs parsing.
        /// </summary>
        public bool m_isBuffNew = true;
        /// <summary>
        /// Reset to 10 whenever data arrives or a read is started.
        /// </summary>
        public int m_dataRecvTov = 10;
        public string m_engOwner = "";
    }
}
