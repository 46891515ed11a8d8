/*
 * Runs a Windows Forms management agent. It keeps console and engine end nodes in a tree view,
 * saves them to a pipe-separated list file, accepts TCP clients and shows a log with the newest
 * line first. At start-up the constructor fills the two visible roots from the list file and from
 * the subfolders of the local engine folder, and appends any newly found engines to the file.
 * Start Listening binds a socket and arms an accept callback that re-arms itself; each accepted
 * connection becomes a temporary node that is told to wait for data. A named mutex guards the end
 * node list and a second one guards the log text, and tree and log box changes made off the UI
 * thread are queued through BeginInvoke.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.IO;
using System.Reflection;
using SimSANs_v4_Common;

namespace SimSANs_v4_MgmtAgent
{
    /// <summary>
    /// Contains all end nodes with two root tree nodes for system ROOT session
    /// </summary>
    public class SsTreeNode : TreeNode
    {
        /// <summary>
        /// Set once by the constructor. The window's three roots are built with 1, 3 and 6, and
        /// _ssCloseClientSockets prints this value when closing a root's sockets fails.
        /// </summary>
        public int m_nodeType;  // node type (root nodes only)

        public SsTreeNode(int type) : base()
        {
            m_nodeType = type;
        }
    }

    /// <summary>
    /// A container of an aync callback client node for mutli-threading
    /// </summary>
    public class SsAysncCallbackClientNode
    {
        /// <summary>
        /// These fields hold the same keys that ssFindClientNode searches on (address, path, engine
        /// name, node type, port), plus the node itself.
        /// </summary>
        public SsAgentMainWindow m_mainWindow;
        public IPAddress m_ipAddr;
        public string m_phyPath = "";
        public string m_engName = "";
        public int m_nodeType;
        public int m_port;
        public SsClientNode m_clientNode;

        /// <summary>
        /// Construct a SsAysncCallbackClientNode 
        /// </summary>
        /// <param name="mainWindow">Main window</param>
        /// <param name="ipAddr">Client IP</param>
        /// <param name="phyPath">Client directory</param>
        /// <param name="engName">Client engine name</param>
        /// <param name="nodeType">Client node type</param>
        /// <param name="port">Client TCP port</param>
        /// <param name="clientNode">Client node that armed the receive</param>
        public SsAysncCallbackClientNode(SsAgentMainWindow mainWindow, IPAddress ipAddr, String phyPath, String engName, int nodeType, int port, SsClientNode clientNode)
        {
            // Stores the arguments as given, with no checks; a null string passed in replaces the
            // empty-string default.
            m_mainWindow = mainWindow;
            m_ipAddr = ipAddr;
            m_phyPath = phyPath;
            m_engName = engName;
            m_nodeType = nodeType;
            m_port = port;
            m_clientNode = clientNode;
        }
    }

    /// <summary>
    /// Owns the node roots, the end node list file, the listening socket and the log. Its public
    /// methods are the entry points used by client nodes and login handling to find, add, remove
    /// and save nodes and to write log lines.
    /// </summary>
    public class SsAgentMainWindow : System.Windows.Forms.Form
    {
        // consts
        private int m_maxSockConnections = 64;

        // For TreeView display
        private SsTreeNode m_consoleRootNode = new SsTreeNode(1);
        /// <summary>
        /// Root for engine nodes (type 4); console nodes (type 2) go under m_consoleRootNode.
        /// ssLoadRootNodes adds both of these roots to the tree view.
        /// </summary>
        private SsTreeNode m_engineRootNode = new SsTreeNode(3);
        /// <summary>
        /// Holds the temporary type 7 node made for each accepted connection. ssLoadRootNodes does
        /// not add this root to the tree view, so its nodes are kept but not shown.
        /// ssFindClientNode matches them by address and port rather than by path.
        /// </summary>
        private SsTreeNode m_tempRootNode = new SsTreeNode(6);

        // Client socket for listening
        private Socket m_mainSocket;

        // Console cliend client Id
        private uint m_nextConsoleClientId = 49152u;

        // Engine cliend client Id
        private uint m_nextEngineClientId = 57344u;

        // physical end node list file
        private String m_endNodeListFile = "EndNodeList";

        // mutex for endNode list locking
        private static Mutex m_endNodeListAccessLock = new Mutex(false, "End Node List Access Lock");

        // logging box and lock
        private String m_logMessage = "";
        /// <summary>
        /// Named mutex taken by m_writeLog and _ssShowLog around m_logMessage, m_logToShow and the
        /// two flags. Because it is named, any other process on the machine that opens the same
        /// name shares it.
        /// </summary>
        private static Mutex m_logAccessLock = new Mutex(false, "Main Window Log Access Lock");

        //
        // ==================== FUNCTIONS ============================
        //

        #region ---- log function ----
        // write a new message to log box
        public void m_writeLog(String newMsg, int severity)
        {
            // Tracks ownership so the catch releases the mutex only if WaitOne had succeeded.
            bool isLogLockAcquired = false;

            try
            {
                // Waits with no timeout, so a thread that never releases this mutex blocks all
                // further logging.
                m_logAccessLock.WaitOne();
                isLogLockAcquired = true;

                // The full text is reset once it reaches 102400 characters, before the new line is
                // added, so after a reset m_logMessage holds only the newest line.
                if (m_logMessage.Length >= 102400)
                {
                    m_logMessage = "";
                    // the box is emptied with it, and lines not shown yet are dropped with it
                    m_logToShow = "";
                    m_isLogShowCleared = true;
                }
                // Each line becomes "[local time] message" plus a newline; DateTime.ToString
                // formats the time in the current culture.
                String preFix = "[" + DateTime.Now.ToString() + "] ";
                String logMessage = preFix + newMsg + "\n";
                // Both strings are prepended so they stay newest first, which matches the insert
                // at position 0 in _ssShowLog.
                m_logMessage = logMessage + m_logMessage;
                m_logToShow = logMessage + m_logToShow;
                // Socket and timer threads log too; the box is only written on its own thread,
                // once for all the lines logged while a refresh is queued.
                if (this.InvokeRequired)
                {
                    // m_isLogShowPending lets many background calls share one queued refresh.
                    // _ssShowLog clears the flag under this same lock, so a line logged after it
                    // takes the batch queues a fresh refresh.
                    if (!m_isLogShowPending)
                    {
                        m_isLogShowPending = true;
                        this.BeginInvoke(new _ssShowLogCallback(_ssShowLog));
                    }
                }
                else
                {
                    // On the UI thread the box is updated at once while the log mutex is still
                    // held. A mutex can be re-entered by its owning thread, so the WaitOne inside
                    // _ssShowLog does not block.
                    _ssShowLog();
                }

                // Released on the normal path before returning; the catch covers the failure path.
                m_logAccessLock.ReleaseMutex();
                isLogLockAcquired = false;
            }
            catch (Exception e)
            {
                // On an exception the lock is released before the message box so later log calls
                // do not block; the line that failed is not kept.
                if (isLogLockAcquired)
                {
                    m_logAccessLock.ReleaseMutex();
                }
                MessageBox.Show("LOG Exception: " + e.Message);
            }
        }

        // lines logged and not shown yet (newest first), and whether the box is to be emptied
        // first; both are kept under the log lock
        private String m_logToShow = "";
        /// <summary>
        /// Set when the 102400-character limit empties the text, so the next refresh clears the box
        /// before inserting.
        /// </summary>
        private bool m_isLogShowCleared = false;
        /// <summary>
        /// True from the moment a BeginInvoke of _ssShowLog is queued until it runs.
        /// </summary>
        private bool m_isLogShowPending = false;

        /// <summary>
        /// Delegate used to queue _ssShowLog to the UI thread.
        /// </summary>
        private delegate void _ssShowLogCallback();

        /// <summary>
        /// Runs on the UI thread. It takes the pending text and flags and resets them under the log
        /// lock, then works on the box outside the lock so logging threads are not held up while
        /// the box is drawn.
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

            if (isLogShowCleared)
            {
                // Done before the insert so the box drops its old lines together with
                // m_logMessage.
                richTextBoxMessages.Clear();
            }
            // Only the new lines are put in, at the top of the box: setting the whole text of a
            // long box takes seconds. The lines below move down and are drawn again.
            richTextBoxMessages.Select(0, 0);
            // Replacing the empty selection at the start inserts the whole pending batch, already
            // newest first, above the older lines.
            richTextBoxMessages.SelectedText = logToShow;
            richTextBoxMessages.Invalidate();
        }

        /// <summary>
        /// Logs with severity 0.
        /// </summary>
        public void m_writeLog(String newMsg)
        {
            m_writeLog(newMsg, 0);
        }
        #endregion

        #region ---- lock & unlock functions ----
        // acquire endNode access lock; return true if succeed; return false if failed
        public bool m_acquireEndNodeAccessLock()
        {
            // Blocks on the named end node mutex with no timeout. A failure is logged and false is
            // returned; callers pass the result to m_releaseEndNodeAccessLock so the mutex is
            // released only when it was obtained.
            bool isEndNodeLockAcquired = false;
            try
            {
                m_endNodeListAccessLock.WaitOne();
                isEndNodeLockAcquired = true;
            }
            catch (Exception e)
            {
                m_writeLog(e.TargetSite + " : failed to acquire endNodeList lock", 0);
            }
            return isEndNodeLockAcquired;
        }

        // release endNode access lock
        public void m_releaseEndNodeAccessLock(bool holdLock)
        {
            // Calling ReleaseMutex without owning the mutex throws, so the flag guards the
            // release.
            if (holdLock)
            {
                m_endNodeListAccessLock.ReleaseMutex();
            }
        }
        #endregion

        #region ---- remove/find/get client node ----

        // remove the duplicated end node for re-authentication session
        // Rule: (ipAddr && phyPath) are the unique identifier
        //       This matches the local known endNodeList
        public bool ssConsoleRemoveDupButKeepCritical(IPAddress ipAddr, String phyPath, ref uint clientId)
        {
            // Matches on address text plus physical path and handles only the first match. That
            // node's client id is handed back through clientId, its timer is stopped and it is
            // removed from the tree. If nothing matches, clientId keeps the caller's value and
            // false is returned.
            bool found = false;

            foreach (SsClientNode endNode in m_consoleRootNode.Nodes)
            {
                // The ToString forms are compared, so two IPAddress instances with the same value
                // match.
                if (endNode.m_ipAddr.ToString() == ipAddr.ToString() &&
                    endNode.m_phyPath == phyPath)
                {
                    found = true;
                    clientId = endNode.m_clientId;
                    endNode.m_stopTimer();
                    // The break right after removal ends the foreach, so the collection's
                    // enumerator is not used again after the collection changes.
                    ssRemoveNode(m_consoleRootNode, endNode);
                    break;
                }
            }//foreach

            return found;
        }// ssConsoleRemoveDupButKeepCritical

        // remove the duplicated end node for re-authentication session
        // Rule: (engName && phyPath) are the unique identifier
        //       This matches the local known endNodeList
        public bool ssEngineRemoveDupButKeepCritical(String engName, String phyPath, ref uint clientId, 
            ref String engOwner, ref uint engOwnerId)
        {
            // Engine nodes are keyed on engine name plus physical path, not address. Besides the
            // client id, this also hands back the engine owner and owner id of the removed node;
            // the ref values are unchanged when nothing matches.
            bool found = false;

            foreach (SsClientNode endNode in m_engineRootNode.Nodes)
            {
                if (endNode.m_engName == engName && 
                    endNode.m_phyPath == phyPath)
                {
                    found = true;
                    clientId = endNode.m_clientId;
                    engOwner = endNode.m_engOwner;
                    engOwnerId = endNode.m_engOwnerId;
                    endNode.m_stopTimer();
                    ssRemoveNode(m_engineRootNode, endNode);
                    break;
                }
            }//foreach

            return found;
        }// ssEngineRemoveDupButKeepCritical(

        // check duplication for a new console client
        public bool _ssIsConsoleDup(IPAddress ipAddr, String phyPath)
        {
            // Uses the same key as ssConsoleRemoveDupButKeepCritical (address text and path) but
            // only reports whether a match exists.
            bool found = false;

            foreach (SsClientNode endNode in m_consoleRootNode.Nodes)
            {
                if (endNode.m_ipAddr.ToString() == ipAddr.ToString() &&
                    endNode.m_phyPath == phyPath)
                {
                    found = true;
                    break;
                }
            }

            return found;
        }

        // check duplication for a new engine client
        public bool _ssIsEngineDup(String engName, String phyPath)
        {
            // Uses the same key as ssEngineRemoveDupButKeepCritical (engine name and path) and
            // only reports a match.
            bool found = false;

            foreach (SsClientNode endNode in m_engineRootNode.Nodes)
            {
                if (endNode.m_engName == engName &&
                    endNode.m_phyPath == phyPath)
                {
                    found = true;
                    break;
                }
            }

            return found;
        }
        // find the client node from client tree view
        public SsClientNode ssFindClientNode(IPAddress ipAddr, String phyPath, String engName, int nodeType, int port)
        {
            SsClientNode found = null;

            if (nodeType == 2)
            {
                foreach (SsClientNode node in m_consoleRootNode.Nodes)
                {
                    if (node.m_ipAddr.ToString() == ipAddr.ToString() &&
                        node.m_phyPath == phyPath)
                    {
                        found = node;
                        break;
                    }
                }//foreach
            }
            else if (nodeType == 4)
            {
                foreach (SsClientNode node in m_engineRootNode.Nodes)
                {
                    if (node.m_engName == engName &&
                        node.m_phyPath == phyPath)
                    {
                        found = node;
                        break;
                    }
                }//foreach
            }
            else if (nodeType == 7)
            {
                foreach (SsClientNode node in m_tempRootNode.Nodes)
                {
                    if (node.m_ipAddr.ToString() == ipAddr.ToString() &&
                        node.m_port == port)
                    {
                        found = node;
                        break;
                    }
                }
            }

            return found;
        } // ssFindClientNode


        /// <summary>
        /// Returns the live root itself, not a snapshot, so callers see nodes added or removed
        /// later; the catch in ssOnClientConnect walks its Nodes.
        /// </summary>
        public SsTreeNode ssGetConsoleNodeList()
        {
            return m_consoleRootNode;
        }

        /// <summary>
        /// Returns the live engine root in the same way.
        /// </summary>
        public SsTreeNode ssGetEngineNodeList()
        {
            return m_engineRootNode;
        }

        #endregion

        #region ---- add new end node ----


        /// <summary>
        /// The two delegates match _ssAddNode and _ssRemoveNode so those methods can be queued to
        /// the UI thread with BeginInvoke.
        /// </summary>
        private delegate void ssAddNodeCallback(bool isConsole, SsClientNode clientNode);
        private delegate void ssRemoveNodeCallback(TreeNode rootNode, SsClientNode clientNode);

        // get unused consoleClientId
        private uint _ssGetConsoleClientId(int type)
        {
            // Type 2 draws from the console counter and any other type from the engine counter.
            // Each call post-increments, so console ids go 49152, 49153 and on, while engine ids
            // start at 57344.
            uint clientId = 0;

            if (type == 2)
            {
                clientId = m_nextConsoleClientId++;
            }
            else
            {
                clientId = m_nextEngineClientId++;
            }

            return clientId;
        }// _ssGetConsoleClientId

        // create an agent node for client (Engine/Console), and add it to either consoleRootNode or engineRootNode
        private void _ssAddNewEndNode(IPAddress ipAddr, String phyPath, int type, String engName, String localEngDirFullPath)
        {
            // check for validity
            bool dup = false;
            // Only types 2 and 4 are accepted; any other type shows a message box and adds
            // nothing.
            if (type == 2)
            {
                dup = _ssIsConsoleDup(ipAddr, phyPath);
            }
            else if (type == 4)
            {
                dup = _ssIsEngineDup(engName, phyPath);
            }
            else
            {
                MessageBox.Show(@"Only support Console or Engine end node!");
                return;
            }

            // A duplicate is skipped without a message, so a repeated file line, or a folder that
            // is already listed in the file, yields one node.
            if (dup)
            {
                return;
            }

            // get clientId
            uint newClientId = _ssGetConsoleClientId(type);
            // Both counters start above zero, so this branch is reached only after a uint counter
            // wraps round.
            if (newClientId == 0)
            {
                MessageBox.Show(@"No available clientId for end node type " + type);
                return;
            }

            // check if engine root directory exist (only applicable for engine)
            // NOTE: LOADING REMOTE Engine is disabled
            if (type == 4)
            {
                // Engines are loaded only when their recorded path equals the local engine folder
                // path as an exact string, trailing backslash included; any difference in case or
                // separators counts as non-local.
                if (phyPath != localEngDirFullPath)
                {
                    m_writeLog("Skip loading non-local engine[" + phyPath + engName + "]", 0);
                    return;
                }

                // The path and name are joined directly. This works because phyPath equals
                // localEngDirFullPath at this point, and that path ends in a backslash.
                String engRootFullPath = phyPath + engName;
                DirectoryInfo dirInfo = new DirectoryInfo(engRootFullPath);
                if (!dirInfo.Exists)
                {
                    m_writeLog(@"Engine directory (" + engRootFullPath + @") does not exist!", 0);
                    return;
                }
            }

            // create new endNode and add it to the console tree
            SsClientNode newEndNode = new SsClientNode(ipAddr, phyPath, type, engName, newClientId, this);

            if (type == 2)
            {
                // NOTE: text in endNode must have {...0,4}{...|0,32}{...|0,4}{...|0,8} total length=4+32+4+8=48
                newEndNode.Text = "x  " + String.Format("{0,-32:D}", ipAddr.ToString()) + newClientId.ToString("X4") + "        " + phyPath;

                // display it
                m_consoleRootNode.Nodes.Add(newEndNode);
                // The root is expanded so the new child is visible.
                m_consoleRootNode.ExpandAll();
            }
            else
            {
                // Engine text is built by the node itself, unlike console text, which is built
                // here.
                newEndNode.ssUpdateEngNodeText();

                // display it
                m_engineRootNode.Nodes.Add(newEndNode);
                m_engineRootNode.ExpandAll();
            }

            // log message
            m_writeLog(@"Added end node: [" + ipAddr.ToString() + @"] [" + engName + @"] [" + type + @"] [" + newClientId.ToString("X4") +
                @"] [" + phyPath + @"]", 0);
        }

        /// <summary>
        /// Does no duplicate check; the caller decides that. It must run on the UI thread, reached
        /// either directly or through ssAddNode.
        /// </summary>
        private void _ssAddNode(bool isConsole, SsClientNode clientNode)
        {
            if (isConsole)
            {
                m_consoleRootNode.Nodes.Add(clientNode);
                m_consoleRootNode.ExpandAll();
            }
            else // Engine node
            {
                m_engineRootNode.Nodes.Add(clientNode);
                m_engineRootNode.ExpandAll();
            }

        }// _ssAddNode

        // Pulic function (thread-safe) to add a node into root node
        public void ssAddNode(bool isConsole, SsClientNode clientNode)
        {
            // this function is called in login thread
            if (this.InvokeRequired)
            {
                ssAddNodeCallback cb = new ssAddNodeCallback(_ssAddNode);
                // BeginInvoke queues the add on the UI thread. Later lookups in the tree find the
                // node once it is added, so the add is waited for, but only for a while: the UI
                // thread may itself be waiting for the end node lock that this thread holds.
                IAsyncResult added = this.BeginInvoke(cb, 
                    new object[] {isConsole, clientNode});
                // After 2000 ms the wait ends whether or not the add has run. The queued add still
                // happens later, so a lookup made in between can miss the node.
                added.AsyncWaitHandle.WaitOne(2000);
            }
            else
            {
                // On the UI thread the node is added at once.
                _ssAddNode(isConsole, clientNode);
            }
        }// ssAddNode

        /// <summary>
        /// Must run on the UI thread; it is reached through ssRemoveNode.
        /// </summary>
        private void _ssRemoveNode(TreeNode rootNode, SsClientNode clientNode)
        {
            rootNode.Nodes.Remove(clientNode);
        }// _ssRemoveNode

        // Removes a node from the tree on the tree's own thread; a login thread waits for it as it
        // waits for the add
        private void ssRemoveNode(TreeNode rootNode, SsClientNode clientNode)
        {
            if (this.InvokeRequired)
            {
                IAsyncResult removed = this.BeginInvoke(new ssRemoveNodeCallback(_ssRemoveNode),
                    new object[] {rootNode, clientNode});
                // Uses the same 2000 ms limit as ssAddNode. The callers break out of their foreach
                // right after this returns, so they do not depend on whether the removal has run
                // yet.
                removed.AsyncWaitHandle.WaitOne(2000);
            }
            else
            {
                _ssRemoveNode(rootNode, clientNode);
            }
        }// ssRemoveNode

        // Public function to remove the temp node
        public void ssRemoveTempNode(SsClientNode clientNode)
        {
            // Removes the node directly, without queuing it to the UI thread; the temporary root
            // is not part of the tree view.
            m_tempRootNode.Nodes.Remove(clientNode);
        }// ssRemoveNode

        // Public function to request consoleClientId for an endNode
        public uint ssRequestClientId(int nodeType)
        {
            // Shares the counters with nodes loaded from the file, so ids handed out here and
            // there do not repeat within a counter until it wraps.
            return _ssGetConsoleClientId(nodeType);
        }// ssRequestClientId

        


        #endregion

        #region ---- Initialization : load end node list, listen on TCP port ----
        // setup tree view root nodes
        private void ssLoadRootNodes()
        {
            // These labels are shown for the two roots; the temporary root gets no text.
            m_consoleRootNode.Text = @"Consoles";
            m_engineRootNode.Text = @"Engines";

            // Only these two roots are put into the tree view; the console root is added first, so
            // it appears on top.
            treeViewEndNodeList.Nodes.Add(m_consoleRootNode);
            treeViewEndNodeList.Nodes.Add(m_engineRootNode);
        }// ssLoadRootNodes

        // Load endNodeList from file
        private void ssLoadEndNodeListFromFile(DirectoryInfo engDirInfo)
        {
            // A trailing backslash is added so this string matches engine paths built as
            // Parent.FullName plus a backslash, as well as those saved in the file.
            String localEngDirFullPath = engDirInfo.FullName + @"\";
            bool isMutexLocked = false;
            StreamReader rdr = null;
            bool rdrOpened = false;
            StreamWriter wr = null;
            bool wrOpened = false;

            try
            {
                // The end node mutex is held for the whole load, including the file appends made
                // through ssSaveEndNodeIntoFile.
                m_endNodeListAccessLock.WaitOne();
                isMutexLocked = true;

                // The file name is relative, so the file is looked up in the process's current
                // directory.
                FileInfo fileInfo = new FileInfo(m_endNodeListFile);
                if (fileInfo.Exists)
                {
                    // Each line is "address|engine name|type|path" and becomes a node through
                    // _ssAddNewEndNode, which applies the duplicate, type and local-engine checks.
                    rdr = fileInfo.OpenText();
                    rdrOpened = true;
                    String line;
                    while ((line = rdr.ReadLine()) != null)
                    {
                        // ipAddr | engName | type(num) | phyPath
                        String[] lineData = new String[4];
                        char[] delimiterChar = {'|'};
                        // Only lines with exactly four fields are used, so a blank line or a name
                        // or path containing '|' is skipped. A bad address or type number throws
                        // instead, and the catch below ends the whole load with later lines
                        // unread.
                        lineData = line.Split(delimiterChar);
                        int numOfField = lineData.Length;
                        if (numOfField == 4)
                        {
                            IPAddress ipAddr = IPAddress.Parse(lineData[0]);
                            String engName = lineData[1];
                            int type = Convert.ToInt32(lineData[2]);
                            String phyPath = lineData[3];

                            _ssAddNewEndNode(ipAddr, phyPath, type, engName, localEngDirFullPath);
                        }
                    }
                    rdr.Close();
                    rdrOpened = false;
                }
                else // file does not exist
                {
                    // Creates an empty list file so later reads and appends find it.
                    wr = fileInfo.CreateText();
                    wrOpened = true;
                    wr.Close();
                    wrOpened = false;
                }

                // load any new engine onto the list
                DirectoryInfo[] engineDirs = engDirInfo.GetDirectories();
                // Each subfolder of the engine folder is treated as an engine named after the
                // folder, with the folder's parent path plus a backslash as its path.
                foreach (DirectoryInfo engineDir in engineDirs)
                {
                    // dirInfo.Name returns the last subdirectory name, dirInfo.FullName returns the full str
                    String engName = engineDir.Name;
                    String engPhyPath = engineDir.Parent.FullName + "\\";
                    bool isDup = _ssIsEngineDup(engName, engPhyPath);
                    if (!isDup)
                    {
                        IPAddress ip = IPAddress.Parse(@"127.0.0.1");
                        // Engines found on disk are recorded with the loopback address.
                        _ssAddNewEndNode(ip, engPhyPath, 4, engName, localEngDirFullPath);

                        // save the new engine back to file
                        if (m_engineRootNode != null)
                        {
                            // The node is looked up again because _ssAddNewEndNode returns nothing
                            // and may have skipped it, for example when the path differs from the
                            // local one. Only a node that was actually added is saved.
                            foreach (SsClientNode node in m_engineRootNode.Nodes)
                            {
                                if (node.m_engName == engName && node.m_phyPath == engPhyPath)
                                {
                                    // ssSaveEndNodeIntoFile skips the write itself when the same
                                    // line is already in the file.
                                    ssSaveEndNodeIntoFile(node);
                                    m_writeLog("Saved local engine[" + engPhyPath + engName + "] to end node list", 0);
                                    break;
                                }
                            }
                        }
                    }
                }//foreach

                // Released on the success path; the catch releases it on failure.
                m_endNodeListAccessLock.ReleaseMutex();
                isMutexLocked = false;
            }
            catch (Exception e)
            {
                // The flags make sure only a reader or writer that is still open gets closed here,
                // and the mutex is released only if it is held.
                if (rdrOpened)
                {
                    rdr.Close();
                }
                if (wrOpened)
                {
                    wr.Close();
                }
                if (isMutexLocked)
                {
                    m_endNodeListAccessLock.ReleaseMutex();
                }
                MessageBox.Show(e.TargetSite.Name + @" : " + e.Message);
            }
        }// ssLoadEndNodeListFromFile

        // write endNode into endNodeLIst
        public void ssSaveEndNodeIntoFile(SsClientNode clientNode)
        {
            StreamWriter wr = null;
            bool wrOpened = false;
            StreamReader rdr = null;
            bool rdrOpened = false;

            // Takes no lock of its own; ssLoadEndNodeListFromFile calls it while holding the end
            // node mutex.
            try
            {
                bool isConsole = (clientNode.m_nodeType == 2);
                String strToWrite = (isConsole ? clientNode.m_ipAddr.ToString() : "127.0.0.1") + @"|" + 
                    (isConsole ? "-" : clientNode.m_engName) + @"|" +    
                                    clientNode.m_nodeType + @"|" + 
                                    clientNode.m_phyPath;

                FileInfo fileInfo = new FileInfo(m_endNodeListFile);
                // avoid writing repetition
                if (fileInfo.Exists)
                {
                    // The whole file is scanned for an exact line match, so saving the same node
                    // twice writes one line. A line that differs only in case or spacing counts as
                    // new.
                    bool duplicated = false;
                    rdr = fileInfo.OpenText();
                    rdrOpened = true;
                    string line;
                    while ((line = rdr.ReadLine()) != null)
                    {
                        if (line == strToWrite)
                        {
                            duplicated = true;
                            break;
                        }
                    }
                    rdr.Close();
                    rdrOpened = false;
                    if (duplicated)
                    {
                        return;
                    }
                }

                // write it to a new line
                if (fileInfo.Exists)
                {
                    // An existing file is appended to; otherwise a new file is created.
                    wr = fileInfo.AppendText();
                    wrOpened = true;
                }
                else
                {
                    wr = fileInfo.CreateText();
                    wrOpened = true;
                }

                wr.WriteLine(strToWrite);
                wr.Close();
                wrOpened = false;
            }
            catch (Exception e)
            {
                // Closes whichever stream is still open before showing the error, so the file is
                // not left open.
                if (rdrOpened)
                {
                    rdr.Close();
                }
                if (wrOpened)
                {
                    wr.Close();
                }
                MessageBox.Show(e.TargetSite.Name + @" : " + e.Message);
            }
        } // ssSaveEndNodeIntoFile

        #endregion

        #region ---- Socket operation: accept, receive, close ----

        // Create a new agent node for temporary purpose
        private SsClientNode _ssLoadClientNodeOnConnect(Socket clientSock, IPAddress clientIpAddr, 
            int clientPort)
        {
            // The temporary node is built with type 7 and owns the accepted socket.
            SsClientNode tempClientNode = new SsClientNode(clientIpAddr, clientPort, clientSock,
                7, this);

            // Added directly to the hidden temporary root, under the end node lock that
            // ssOnClientConnect takes.
            m_tempRootNode.Nodes.Add(tempClientNode);

            return tempClientNode;
        } // _ssLoadClientNodeOnConnect

        // callback function for a client connection
        // Rules:
        //      1. Users also send logIn requests. A valid logIn may change its node status.
        //         However, a prior nodeState is not given. So nodeState-change-on-network-disconnect
        //         must be handled in user request processing function.
        private void ssOnClientConnect(IAsyncResult asyn)
        {
            // The method name is used as a prefix for the failure log below.
            MethodBase mb = MethodBase.GetCurrentMethod();
            String strStackTrace = "(" + mb.Name + @") >> ";
            bool isMutexLocked = false;
            bool waitAsyncAccept = false;
            SsClientNode clientNode = null;

            try
            {
                // 1. create a SsClientNode for this new con
                Socket clientSock = m_mainSocket.EndAccept(asyn);
                // RemoteEndPoint of an accepted TCP socket is an IPEndPoint, so the cast holds.
                IPEndPoint clientEndp = (IPEndPoint)clientSock.RemoteEndPoint;
                IPAddress clientIpAddr = IPAddress.Parse(clientEndp.Address.ToString());
                int clientPort = clientEndp.Port;

                m_writeLog(@"Client connected: " + clientIpAddr.ToString() + @":" + clientPort, 0);

                // The lock is held only while the temporary node is added, not while data is
                // awaited.
                m_endNodeListAccessLock.WaitOne();
                isMutexLocked = true;

                clientNode = _ssLoadClientNodeOnConnect(clientSock, clientIpAddr, clientPort);

                m_endNodeListAccessLock.ReleaseMutex();
                isMutexLocked = false;

                // asynchronously wait for data
                clientNode.m_waitForData();
                // If m_waitForData throws, this flag is still false and the catch re-arms the
                // accept, so one failing client does not stop listening. Once the flag is set, the
                // catch leaves accepting alone.
                waitAsyncAccept = true;
                // Re-arming after each connection keeps one accept pending at a time.
                m_mainSocket.BeginAccept(new AsyncCallback(ssOnClientConnect), null);
            }
            catch (ObjectDisposedException)
            {
                // Closing the listening socket in buttonStopListen_Click completes the pending
                // accept with this exception. Nothing re-arms the accept here, which ends the
                // accept loop.
                System.Diagnostics.Debugger.Log(0, "1", "\n OnClientConnection: Socket has been closed\n");
            }
            catch (Exception e)
            {
                // When the node was created, the failure is logged, its socket is closed, its
                // timer is stopped and its text is refreshed to show it as disconnected.
                if (clientNode != null)
                {
                    clientNode.m_mainWindow.m_writeLog(strStackTrace + e.Message + @" : Client " +
                        clientNode.m_ipAddr.ToString() + @":" + clientNode.m_port + @" connection aborted", 0);
                    clientNode.m_socketSession.Close();

                    // Disconnecting network can casue an engine down
                    if (clientNode.m_nodeType == 4)
                    {
                        String sendMsg = "";
                        SsTreeNode rootNode = clientNode.m_mainWindow.ssGetConsoleNodeList();
                        foreach (Object node in rootNode.Nodes)
                        {
                            SsClientNode consoleNode = (SsClientNode)node;
                            clientNode.m_engState = 0;
                        }
                     //   NOTE: disable the broad caste message for the engine down case
                     // ext-api 1.0 does not treat engine disconnection as an error
                        if (sendMsg != "")
                        {
                            clientNode.m_mainWindow.m_writeLog("\n" + sendMsg, 0);
                        }
                    }

                    // update current LOGIN/root node status and update text of 
                    clientNode.m_isConnected = false;
                    // The timer is stopped once the node is marked as not connected.
                    clientNode.m_stopTimer();
                    uint clientId = clientNode.m_clientId;
                    // Console and engine nodes rebuild their text in different ways; a temporary
                    // node gets no text update.
                    if (clientNode.m_nodeType == 2)
                    {
                        clientNode.ssUpdateConNodeText();
                    }
                    else if (clientNode.m_nodeType == 4)
                    {
                        clientNode.ssUpdateEngNodeText();
                    }
                }

                // Releases the mutex only if the failure happened while the temporary node was
                // being added.
                if (isMutexLocked)
                {
                    m_endNodeListAccessLock.ReleaseMutex();
                }

                // The accept is re-armed only if the normal path had not already done so.
                if (!waitAsyncAccept)
                {
                    m_mainSocket.BeginAccept(new AsyncCallback(ssOnClientConnect), null);
                }
            }
        } // ssOnClientConnection


        // Start listening
        private void buttonStartListen_Click(object sender, System.EventArgs e)
        {
            // Records whether the mutex is held so the catch can release it.
            bool isEndNodelLockAcquired = false;
            try
            {
                // Taking and releasing the mutex at once makes the handler wait until no other
                // holder, such as a load or a stop pass, is busy.
                m_endNodeListAccessLock.WaitOne();
                isEndNodelLockAcquired = true;
                m_endNodeListAccessLock.ReleaseMutex();
                isEndNodelLockAcquired = false;

                // An empty port box raises an exception that ends in the message box below.
                if (textBoxServerPort.Text == "")
                {
                    throw new Exception(@"Invalid TCP port number");
                }
                String serverPortStr = textBoxServerPort.Text;
                // Convert.ToInt32 throws on text that is not a number; a number outside 0 to 65535
                // makes the IPEndPoint constructor throw. Both cases are reported through the
                // catch.
                int serverPortNum = Convert.ToInt32(serverPortStr);

                // the socket used to listen for incoming connection requests
                m_mainSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                // IPAddress.Any binds all local IPv4 interfaces. A new socket is made on each
                // start, since stopping closes the old one.
                IPEndPoint ipEndPoint = new IPEndPoint(IPAddress.Any, serverPortNum);
                m_mainSocket.Bind(ipEndPoint);

                // start listening
                m_mainSocket.Listen(m_maxSockConnections);

                // asyn callback for accept()
                m_mainSocket.BeginAccept(new AsyncCallback(ssOnClientConnect), null);

                // The buttons are toggled only after binding, listening and arming have all
                // succeeded.
                buttonStartListen.Enabled = false;
                buttonStopListen.Enabled = true;
            }
            catch (Exception exp)
            {
                if (isEndNodelLockAcquired)
                {
                    m_endNodeListAccessLock.ReleaseMutex();
                }
                MessageBox.Show(exp.TargetSite.Name + @" : " + exp.Message);
            }
        }// buttonStartListen_Click


        // close client sockets in a give rootNode children
        private void _ssCloseClientSockets(SsTreeNode rootNode)
        {
            // One try covers the whole loop, so an exception on one node leaves the nodes after it
            // open.
            try
            {
                foreach (SsClientNode node in rootNode.Nodes)
                {
                    // Nodes without a socket are skipped.
                    if (node.m_socketSession != null)
                    {
                        m_writeLog(@"Closing client socket " +
                            node.m_ipAddr.ToString() + @":" + node.m_port +
                            @", type " + node.m_nodeType, 0);
                        node.m_socketSession.Close();
                        // update node status and text
                        node.m_isConnected = false;
                        node.m_stopTimer();
                        uint clientId = node.m_clientId;
                        // Every closed node gets engine state 0, whatever its type.
                        node.m_engState = 0;
                        if (node.m_nodeType == 2)
                        {
                            // Uses the same text layout as _ssAddNewEndNode, drawn in black.
                            node.Text = @"x  " + String.Format("{0,-32:D}", node.m_ipAddr.ToString()) + clientId.ToString("X4") + @"        " + node.m_phyPath;
                            node.ForeColor = Color.Black;
                        }
                        else if (node.m_nodeType == 4)
                        {
                            node.ssUpdateEngNodeText();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // The failure is logged with the root's m_nodeType, so the log shows which of the
                // three roots was being closed.
                m_writeLog(e.TargetSite.Name + @" : " + e.Message + @" type(" + rootNode.m_nodeType + @")", 0);
            }
        }// _ssCloseClientSockets


        // close TCP listening socket and client sockets
        private void buttonStopListen_Click(object sender, System.EventArgs e)
        {
            bool isEndNodelLockAcquired = false;
            try
            {
                // Holding the lock while closing keeps the accept callback from adding a temporary
                // node partway through the loops.
                m_endNodeListAccessLock.WaitOne();
                isEndNodelLockAcquired = true;

                if (m_mainSocket != null)
                {
                    // Closing the socket makes the pending accept callback fail with
                    // ObjectDisposedException, which ends the accept loop.
                    m_mainSocket.Close();
                }
                // All three roots are closed, including the hidden temporary one.
                _ssCloseClientSockets(m_consoleRootNode);
                _ssCloseClientSockets(m_engineRootNode);
                _ssCloseClientSockets(m_tempRootNode);

                m_endNodeListAccessLock.ReleaseMutex();
                isEndNodelLockAcquired = false;

                // The buttons are toggled only after every step above has succeeded.
                buttonStartListen.Enabled = true;
                buttonStopListen.Enabled = false;
            }
            catch (Exception exp)
            {
                if (isEndNodelLockAcquired)
                {
                    m_endNodeListAccessLock.ReleaseMutex();
                }
                MessageBox.Show(exp.TargetSite.Name + @" : " + exp.Message);
            }
        }// button
        #endregion

        #region ---- WinForm ----
        // return the first IP address of the local host
        private String _ssGetLocalHostIp()
        {
            // use standard C# routine to get ip
            String ipAddrStr = Dns.GetHostName();
            // Resolves the machine's own host name and keeps only the first entry of the address
            // list.
            IPHostEntry localHost = Dns.GetHostByName(ipAddrStr);
            String localIp = "";
            
            // search for the valid ip
            if (localHost == null)
            {
                return localIp;
            }

            // Only the first address is used. An empty list gives an empty string, which the
            // constructor treats as failure.
            foreach (IPAddress addr in localHost.AddressList)
            {
                localIp = addr.ToString();
                return localIp;
            }

            return localIp;
            
        }// _ssGetLocalHostIp


        /// <summary>
        /// Container that Dispose releases.
        /// </summary>
        private System.ComponentModel.IContainer components;

        private System.Windows.Forms.TextBox textBoxServerIp;
        private System.Windows.Forms.TextBox textBoxServerPort;
        private System.Windows.Forms.Label labelServerIp;
        private System.Windows.Forms.Label labelServerPort;
        private System.Windows.Forms.Button buttonStopListen;
        private System.Windows.Forms.Button buttonStartListen;
        private System.Windows.Forms.GroupBox groupBoxEndNodeList;
        private System.Windows.Forms.TreeView treeViewEndNodeList;
        private System.Windows.Forms.GroupBox groupBoxMessages;
        private System.Windows.Forms.RichTextBox richTextBoxMessages;

        /// <summary>
        /// Runs on the UI thread, so log calls made here update the box directly. If no local
        /// address is found, it returns after the message box, which skips building the roots and
        /// loading the list.
        /// </summary>
        public SsAgentMainWindow()
        {
            InitializeComponent();
            // ****** Cusutoming code ******

            // init. IP address
            textBoxServerIp.Text = _ssGetLocalHostIp();
            if (textBoxServerIp.Text == @"")
            {
                MessageBox.Show(@"Unable to get local host IP");
                return;
            }

            // prepare GUI
            ssLoadRootNodes();

            // load exist end node if exists
            DirectoryInfo engDirInfo = new DirectoryInfo(@".\SimSANs_Engines");
            // The engine folder is relative, so it resolves against the current directory.
            m_writeLog(@"Local engine directory [" + engDirInfo.FullName + @"\]", 0);
            // Loads the file and the engine folder; errors are shown by the loader rather than
            // passed back here.
            ssLoadEndNodeListFromFile(engDirInfo);
            treeViewEndNodeList.ExpandAll();

            m_writeLog(@"----- Initiation done -----", 0);
            // Adds an empty line after the initiation line.
            m_writeLog(@"", 0);
        }

        /// <summary>
        /// Lays out the form: a read-only address box, a port box that defaults to 10028, the start
        /// and stop buttons with stop disabled at first, and the node tree and message box in
        /// monospaced fonts so the fixed-width node text columns line up. It also hooks the two
        /// button handlers.
        /// </summary>
        private void InitializeComponent()
        {
            this.textBoxServerIp = new System.Windows.Forms.TextBox();
            this.textBoxServerPort = new System.Windows.Forms.TextBox();
            this.labelServerIp = new System.Windows.Forms.Label();
            this.labelServerPort = new System.Windows.Forms.Label();
            this.buttonStopListen = new System.Windows.Forms.Button();
            this.buttonStartListen = new System.Windows.Forms.Button();
            this.groupBoxEndNodeList = new System.Windows.Forms.GroupBox();
            this.treeViewEndNodeList = new System.Windows.Forms.TreeView();
            this.groupBoxMessages = new System.Windows.Forms.GroupBox();
            this.richTextBoxMessages = new System.Windows.Forms.RichTextBox();
            this.groupBoxEndNodeList.SuspendLayout();
            this.groupBoxMessages.SuspendLayout();
            this.SuspendLayout();
            // 
            // textBoxServerIp
            // 
            this.textBoxServerIp.Location = new System.Drawing.Point(74, 15);
            this.textBoxServerIp.Name = "textBoxServerIp";
            this.textBoxServerIp.ReadOnly = true;
            this.textBoxServerIp.Size = new System.Drawing.Size(120, 20);
            this.textBoxServerIp.TabIndex = 16;
            this.textBoxServerIp.Text = "127.0.0.1";
            // 
            // textBoxServerPort
            // 
            this.textBoxServerPort.Location = new System.Drawing.Point(273, 15);
            this.textBoxServerPort.Name = "textBoxServerPort";
            this.textBoxServerPort.Size = new System.Drawing.Size(59, 20);
            this.textBoxServerPort.TabIndex = 13;
            this.textBoxServerPort.Text = "10028";
            // 
            // labelServerIp
            // 
            this.labelServerIp.Location = new System.Drawing.Point(12, 18);
            this.labelServerIp.Name = "labelServerIp";
            this.labelServerIp.Size = new System.Drawing.Size(56, 16);
            this.labelServerIp.TabIndex = 15;
            this.labelServerIp.Text = "Server IP";
            // 
            // labelServerPort
            // 
            this.labelServerPort.Location = new System.Drawing.Point(210, 18);
            this.labelServerPort.Name = "labelServerPort";
            this.labelServerPort.Size = new System.Drawing.Size(57, 16);
            this.labelServerPort.TabIndex = 14;
            this.labelServerPort.Text = "TCP Port";
            // 
            // buttonStopListen
            // 
            this.buttonStopListen.BackColor = System.Drawing.SystemColors.Control;
            this.buttonStopListen.Enabled = false;
            this.buttonStopListen.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.buttonStopListen.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold);
            this.buttonStopListen.ForeColor = System.Drawing.Color.Black;
            this.buttonStopListen.Location = new System.Drawing.Point(508, 13);
            this.buttonStopListen.Name = "buttonStopListen";
            this.buttonStopListen.Size = new System.Drawing.Size(135, 22);
            this.buttonStopListen.TabIndex = 18;
            this.buttonStopListen.Text = "Stop Listening";
            this.buttonStopListen.UseVisualStyleBackColor = false;
            this.buttonStopListen.Click += new System.EventHandler(this.buttonStopListen_Click);
            // 
            // buttonStartListen
            // 
            this.buttonStartListen.BackColor = System.Drawing.SystemColors.Control;
            this.buttonStartListen.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.buttonStartListen.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold);
            this.buttonStartListen.ForeColor = System.Drawing.Color.Black;
            this.buttonStartListen.Location = new System.Drawing.Point(366, 13);
            this.buttonStartListen.Name = "buttonStartListen";
            this.buttonStartListen.Size = new System.Drawing.Size(136, 22);
            this.buttonStartListen.TabIndex = 17;
            this.buttonStartListen.Text = "Start Listening";
            this.buttonStartListen.UseVisualStyleBackColor = false;
            this.buttonStartListen.Click += new System.EventHandler(this.buttonStartListen_Click);
            // 
            // groupBoxEndNodeList
            // 
            this.groupBoxEndNodeList.Controls.Add(this.treeViewEndNodeList);
            this.groupBoxEndNodeList.Location = new System.Drawing.Point(15, 49);
            this.groupBoxEndNodeList.Name = "groupBoxEndNodeList";
            this.groupBoxEndNodeList.Size = new System.Drawing.Size(1115, 366);
            this.groupBoxEndNodeList.TabIndex = 19;
            this.groupBoxEndNodeList.TabStop = false;
            this.groupBoxEndNodeList.Text = "End Node List (Login Sessions)";
            // 
            // treeViewEndNodeList
            // 
            this.treeViewEndNodeList.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.treeViewEndNodeList.Location = new System.Drawing.Point(7, 19);
            this.treeViewEndNodeList.Name = "treeViewEndNodeList";
            this.treeViewEndNodeList.Size = new System.Drawing.Size(1102, 341);
            this.treeViewEndNodeList.TabIndex = 0;
            // 
            // groupBoxMessages
            // 
            this.groupBoxMessages.Controls.Add(this.richTextBoxMessages);
            this.groupBoxMessages.Location = new System.Drawing.Point(15, 421);
            this.groupBoxMessages.Name = "groupBoxMessages";
            this.groupBoxMessages.Size = new System.Drawing.Size(1115, 320);
            this.groupBoxMessages.TabIndex = 22;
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
            // SsAgentMainWindow
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1142, 753);
            this.Controls.Add(this.groupBoxMessages);
            this.Controls.Add(this.groupBoxEndNodeList);
            this.Controls.Add(this.buttonStopListen);
            this.Controls.Add(this.buttonStartListen);
            this.Controls.Add(this.textBoxServerIp);
            this.Controls.Add(this.textBoxServerPort);
            this.Controls.Add(this.labelServerIp);
            this.Controls.Add(this.labelServerPort);
            this.Name = "SsAgentMainWindow";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "SimSANs v4.0 Agent";
            this.groupBoxEndNodeList.ResumeLayout(false);
            this.groupBoxMessages.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Disposes the component container when called with disposing true, then lets the form
        /// dispose its controls.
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


    }// class SsAgentMainWindow
}
