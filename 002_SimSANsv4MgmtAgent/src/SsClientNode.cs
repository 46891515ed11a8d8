   /*
    * Tracks one console or engine client of the management agent as a tree node, handling its
    * login, engine lock and engine unlock requests. Each handler decodes the payload that follows
    * the packet header, checks it, and reads or changes the shared console and engine lists while
    * holding the main window's end-node lock. It then answers with an acceptance packet, or with
    * an error-status packet from its catch block, which is queued through the session control
    * while holding that object's command-queue lock. A node starts as a temporary type S node and
    * only becomes a console (C) or engine (E) node, with a client id, on its first login. A static
    * timer callback separately polls command, session and receiver timeouts for the node.
    */
   using System;
using System.Windows.Forms;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using SimSANs_v4_Common;

namespace SimSANs_v4_MgmtAgent
{
  public partial class SsClientNode : SsTreeNode
  {
    private const string STR_ENG_IN_STATR = "Engine being launched";
    private const int NODE_TYPE_ENG = SsConst.NODE_TYPE_ENGINE;

    // Network connection status
    public SsAgentMainWindow    m_mainWindow;
    public IPAddress            m_ipAddr;
    public uint                 m_clientId;
    public int                  m_port;
    public Boolean              m_isConnected;
    public Socket               m_socketSession;
    public byte[]               m_socketBuffer;
    public int                  m_expDataBuffLen;
    public int                  m_dataBuffLen;
    public byte[]               m_dataBuff;
    public AsyncCallback        m_pfnCallBack;
    public SsSessionControl     m_sessCtrl;
    // Engine runtime status
    public uint                 m_engState;

    /// <summary>
    /// Client id of the console that holds the lock on this engine; 0 means no owner and is shown
    /// as "----" in the node text.
    /// </summary>
    public uint                 m_engOwnerId;

    // Timer status
    private System.Threading.Timer m_timerHandle;

    /// <summary>
    /// Runs on a thread-pool timer with the node as its state object. Under the command-queue lock
    /// it collects command and session timeout messages into one log line. Then it counts
    /// m_dataRecvTov down by one per tick; once the count is 0 and m_isBuffNew is false, it logs a
    /// receiver timeout and restarts the receive through m_waitForData. Example: with m_dataRecvTov
    /// at 2, two ticks bring it to 0 and the third tick does the m_isBuffNew check.
    /// </summary>
    private static void m_timer(object data)
    {
      System.Reflection.MethodBase currMethod = System.Reflection.MethodInfo.GetCurrentMethod();
      string currMethodName = "(" + currMethod.Name + ") >> ";

      SsClientNode node = null;
      bool isLockAcquired = false;
      try
      {
        node = (SsClientNode)data;
        // The acquire result is handed to every later release call, on both the normal and the
        // failure path, so release always learns whether the lock was taken; the timeout checks
        // run only when it was.
        isLockAcquired = node.m_sessCtrl.m_acquireCmndQueueAccessLock();
        if (true == isLockAcquired)
        {
          string timeoutMsg = "";
          // Both detectors append to timeoutMsg by reference; if it is still empty afterwards,
          // nothing timed out and nothing is logged.
          node.m_sessCtrl.m_detectCmndTimeout(ref timeoutMsg, null);
          node.m_sessCtrl.m_detectSessTimeout(node.m_socketSession, ref timeoutMsg);
          if (timeoutMsg != "")
          {
            // The id is right-aligned in four hex columns, so client id 26 prints as "  1A".
            node.m_mainWindow.m_writeLog("\nNode[" + string.Format("{0,4:X}", node.m_clientId) +
                                         "]: " + timeoutMsg);
          }
        }
        node.m_sessCtrl.m_releaseCmndQueueAccessLock(isLockAcquired);
        // Cleared here so that, if a later step throws, the catch block does not release the lock
        // a second time.
        isLockAcquired = false;

        if (node.m_dataRecvTov > 0)
        {
          node.m_dataRecvTov--;
        }
        // If buffer hasn't been updated since last timeout event
        // and if timed out, cancel the receive event
        else if (false == node.m_isBuffNew)
        {
          node.m_mainWindow.m_writeLog(node.m_ipAddr.ToString() + ":" + node.m_port +
                                       " receiver timeout detected");
          // Marking the buffer as new before restarting the receive means the next expired
          // countdown does not report the same timeout again unless the flag is cleared in
          // between.
          node.m_isBuffNew = true;
          node.m_waitForData();
        }
      }
      catch (Exception ex)
      {
        // Any failure goes to the debug output with this method's name prefixed; it is not
        // rethrown, because it would escape the thread-pool timer callback.
        System.Diagnostics.Debugger.Log(0, "1", "\n" + currMethodName + ex.Message + "\n");
        // node stays null if the state object could not be cast, and then there is no session
        // control to release.
        if (node != null)
        {
          node.m_sessCtrl.m_releaseCmndQueueAccessLock(isLockAcquired);
        }
      }
    } // End of m_timer

    /// <summary>
    /// Can be called repeatedly: the handle is disposed once and then set to null, so later calls
    /// find no timer and do nothing.
    /// </summary>
    public void m_stopTimer()
    {

      if (m_timerHandle != null)
      {
        m_mainWindow.m_writeLog("Timer stopped for " + m_ipAddr.ToString() + ":" +  m_port);
        m_timerHandle.Dispose();
        m_timerHandle = null;
      }
    } //  End of m_stopTimer

    /// <summary>
    /// Parameterless delegate types matching the two text-update methods, so each method can
    /// re-queue itself on the tree's thread.
    /// </summary>
    private delegate void ssUpdateEngNodeTextCallback();
    private delegate void ssUpdateConNodeTextCallback();

    /*
     * This method is called when engState or engOwner is changed.
     */
    public void ssUpdateEngNodeText()
    {
      // Called from socket and timer threads: the tree is only written on its own thread
      if ((this.TreeView != null) && this.TreeView.InvokeRequired)
      {
        // BeginInvoke queues the same method on the UI thread and returns at once; the text is
        // changed when that queued call runs. A node not attached to any tree is updated directly.
        this.TreeView.BeginInvoke(new ssUpdateEngNodeTextCallback(ssUpdateEngNodeText));
        return;
      }
      string strEngOwnerId = "----";
      if (this.m_engOwnerId != 0)
      {
        // Left-aligned hex in four columns, so owner id 26 prints as "1A  ".
        strEngOwnerId = string.Format("{0,-4:X}", this.m_engOwnerId);
      }
      if (this.m_isConnected)
      {
        // Layout: status mark ("o" connected, "x" not), the name padded to 32 columns, the client
        // id, a colon, the owner id, eight spaces and the physical path. The "D" specifier has no
        // effect on a string argument, so only the -32 alignment applies. For example, name "eng1"
        // with port 5000 fills the first field with "eng1(local:5000)" followed by 16 spaces.
        this.Text = "o  " +
                    string.Format("{0,-32:D}", (this.m_engName + "(local:" + m_port + ")")) +
                    string.Format("{0,-4:X}", this.m_clientId) + ":" +
                    strEngOwnerId +
                    "        " + this.m_phyPath;
        this.ForeColor = System.Drawing.Color.Blue;
      }
      else
      {
        this.Text = "x  " +
                    string.Format("{0,-32:D}", this.m_engName) +
                    string.Format("{0,-4:X}", this.m_clientId) + ":" +
                    strEngOwnerId +
                    "        " + this.m_phyPath;
        this.ForeColor = System.Drawing.Color.Black;
      }
    }

    // Shows a console node as disconnected
    public void ssUpdateConNodeText()
    {
      if ((this.TreeView != null) && this.TreeView.InvokeRequired)
      {
        this.TreeView.BeginInvoke(new ssUpdateConNodeTextCallback(ssUpdateConNodeText));
        return;
      }
      // Unlike the engine text, the console id uses "X4", which pads with zeros: id 26 shows as
      // "001A".
      this.Text = "x  " + string.Format("{0,-32:D}", m_ipAddr.ToString()) + m_clientId.ToString("X4") + "        " + m_phyPath;
      this.ForeColor = System.Drawing.Color.Black;
    }

    /// <summary>
    /// Builds a FAILURE reply to a request, with the caller's reason code and the error text
    /// serialized as the payload. It reuses the request's command id, code, client ids and source,
    /// so the reply can be matched to the request. The reply direction mirrors the request: C2A and
    /// C2E go back as A2C, and E2A and E2C go back as A2E. Any other type throws. The callers
    /// invoke this from their catch blocks, so an exception thrown here leaves those handlers.
    /// </summary>
    private void m_ssReturnCmndErrorStatus(SsPacket srcCmnd, string errMsg, uint reason)
    {
      System.Reflection.MethodBase currMethod = System.Reflection.MethodInfo.GetCurrentMethod();
      string currMethodName = "(" + currMethod.Name + ") >> ";

      bool isLockAcquired = false;
      try
      {
        uint cmndId = srcCmnd.m_cmndId;
        SsCmndErrorStatus cmndErrStatus = new SsCmndErrorStatus(errMsg);
        uint connType = srcCmnd.m_connType;
        uint dstNodeType = 0;
        switch (connType)
        {
          case (uint)SsCmdConnType.CMND_CONN_TYPE_C2A:
            dstNodeType = (uint)SsCmdConnType.CMND_CONN_TYPE_A2C;
            break;
          case (uint)SsCmdConnType.CMND_CONN_TYPE_E2A:
            dstNodeType = (uint)SsCmdConnType.CMND_CONN_TYPE_A2E;
            break;
          case (uint)SsCmdConnType.CMND_CONN_TYPE_E2C:
            dstNodeType = (uint)SsCmdConnType.CMND_CONN_TYPE_A2E;
            break;
          case (uint)SsCmdConnType.CMND_CONN_TYPE_C2E:
            dstNodeType = (uint)SsCmdConnType.CMND_CONN_TYPE_A2C;
            break;
          default:
            throw new Exception("Unexpected connection type " + connType);
        }
         
        SsPacket newCmndHdr = new SsPacket(cmndId, srcCmnd.m_cmndCode,
                                           (uint)SsCmdPktType.CMND_PKT_TYPE_ACC,
                                           dstNodeType,
                                           srcCmnd.m_conClientId,  
                                           srcCmnd.m_engClientId,
                                           0,
                                           srcCmnd.m_cmndSrc);
        // The payload is written just after the header area; destLen is the space left in the
        // transmit buffer and copyLen is the number of bytes written, which is added to both the
        // payload length and the total transmit length.
        int destOffset = (int)SsCmdBuffSize.SS_PACKET_XMIT_DATA_OFFSET;
        int destLen = newCmndHdr.m_xmitBuff.Length - destOffset;
        int copyLen = cmndErrStatus.m_setDataIntoBuff(ref newCmndHdr.m_xmitBuff,
                                                      ref destOffset, ref destLen);
        // In every packet builder here, status, reason and lengths are assigned before
        // m_setDataIntoBuff is called on the packet.
        newCmndHdr.m_status = (uint)SsCmdCompStatus.CMND_COMP_STATUS_FAILURE;
        newCmndHdr.m_reason = reason;
        newCmndHdr.m_payloadLen = (uint)copyLen;
        newCmndHdr.m_xmitBuffLen += copyLen;
        newCmndHdr.m_setDataIntoBuff();
        isLockAcquired = m_sessCtrl.m_acquireCmndQueueAccessLock();
        if (true == isLockAcquired)
        {
          // The reply is queued only when the command-queue lock was obtained; otherwise it is
          // dropped without a log entry.
          m_sessCtrl.m_startNewCmnd(newCmndHdr, m_socketSession);
          m_mainWindow.m_writeLog("Returning error status");
        }
        m_sessCtrl.m_releaseCmndQueueAccessLock(isLockAcquired);
      }
      catch (Exception ex)
      {
        // The rethrow prefixes this method's name, so nested failures read as a chain such as
        // "(outer) >> (inner) >> message".
        m_sessCtrl.m_releaseCmndQueueAccessLock(isLockAcquired);
        throw new Exception(currMethodName + ex.Message);
      }
    }

    /// <summary>
    /// Sends a SUCCESS acceptance with no payload for a request that came from an engine or a
    /// console. Both E2A and C2A are answered as A2C. The reserved fields and the name field of the
    /// request are copied into the reply.
    /// </summary>
    private void m_ssAccCmndGeneric(SsPacket srcCmnd)
    {
      System.Reflection.MethodBase currMethod = System.Reflection.MethodInfo.GetCurrentMethod();
      string currMethodName = "(" + currMethod.Name + ") >> ";

      bool isLockAcquired = false;
      try
      {
        uint cmndId = srcCmnd.m_cmndId;
        uint cmndCode = srcCmnd.m_cmndCode;
        uint connType = srcCmnd.m_connType;
        uint dstNodeType = 0;
        switch (connType)
        {
          case (uint)SsCmdConnType.CMND_CONN_TYPE_E2A:
            dstNodeType = (uint)SsCmdConnType.CMND_CONN_TYPE_A2C;
            break;
          case (uint)SsCmdConnType.CMND_CONN_TYPE_C2A:
            dstNodeType = (uint)SsCmdConnType.CMND_CONN_TYPE_A2C;
            break;
          default:
            throw new Exception("Unexpected connection type " + connType);
        }
         
        SsPacket newCmndHdr = new SsPacket(cmndId, srcCmnd.m_cmndCode,
                                           (uint)SsCmdPktType.CMND_PKT_TYPE_ACC,
                                           dstNodeType,
                                           srcCmnd.m_conClientId,  
                                           srcCmnd.m_engClientId,
                                           0,
                                           srcCmnd.m_cmndSrc);
        newCmndHdr.m_status = (uint)SsCmdCompStatus.CMND_COMP_STATUS_SUCCESS;
        newCmndHdr.m_reason = 0;
        newCmndHdr.m_payloadLen = 0;
        // Copying dummy fields
        newCmndHdr.m_reserved = srcCmnd.m_reserved;
        newCmndHdr.m_reserved_1 = srcCmnd.m_reserved_1;
        newCmndHdr.m_reserved_2 = srcCmnd.m_reserved_2;
        newCmndHdr.m_reserved_3 = srcCmnd.m_reserved_3;
        newCmndHdr.m_reserved_4 = srcCmnd.m_reserved_4;
        newCmndHdr.m_reserved_5 = srcCmnd.m_reserved_5;
        newCmndHdr.m_reserved_6 = srcCmnd.m_reserved_6;
        newCmndHdr.m_reserved_7 = srcCmnd.m_reserved_7;
        newCmndHdr.m_reserved_8 = srcCmnd.m_reserved_8;
        newCmndHdr.m_reserved_9 = srcCmnd.m_reserved_9;
        newCmndHdr.m_reserved_10 = srcCmnd.m_reserved_10;
        // Fixed lengths of 8, 8 and 64 elements; Array.Copy throws if either array is shorter, and
        // the catch block wraps that exception.
        Array.Copy(srcCmnd.m_reserved_11, newCmndHdr.m_reserved_11, 8);
        Array.Copy(srcCmnd.m_reserved_12, newCmndHdr.m_reserved_12, 8);
        Array.Copy(srcCmnd.m_dummyName, newCmndHdr.m_dummyName, 64);
        newCmndHdr.m_setDataIntoBuff();
        isLockAcquired = m_sessCtrl.m_acquireCmndQueueAccessLock();
        if (true == isLockAcquired)
        {
          m_sessCtrl.m_startNewCmnd(newCmndHdr, m_socketSession);
          m_mainWindow.m_writeLog("ACC command " + cmndCode);

        }
        m_sessCtrl.m_releaseCmndQueueAccessLock(isLockAcquired);
      }
      catch (Exception ex)
      {
        m_sessCtrl.m_releaseCmndQueueAccessLock(isLockAcquired);
        throw new Exception(currMethodName + ex.Message);
      }
    }

    /// <summary>
    /// Accepts a login with an empty SUCCESS reply: a console request (C2A) goes back as A2C and an
    /// engine request (E2A) as A2E.
    /// </summary>
    private void _ssAccClientLogin(SsPacket srcCmnd, SsCmndClientLogin logiReq)
    {

      System.Reflection.MethodBase currMethod = System.Reflection.MethodInfo.GetCurrentMethod();
      string currMethodName = "(" + currMethod.Name + ") >> ";

      bool isLockAcquired = false;
      try
      {
        uint cmndId = srcCmnd.m_cmndId;
        uint connType = srcCmnd.m_connType;
        uint dstNodeType = 0;
        switch (connType)
        {
          case (uint)SsCmdConnType.CMND_CONN_TYPE_C2A:
            dstNodeType = (uint)SsCmdConnType.CMND_CONN_TYPE_A2C;
            break;
          case (uint)SsCmdConnType.CMND_CONN_TYPE_E2A:
            dstNodeType = (uint)SsCmdConnType.CMND_CONN_TYPE_A2E;
            break;
          default:
            throw new Exception("Unexpected connection type " + connType);
        }
         
        SsPacket newCmndHdr = new SsPacket(cmndId, srcCmnd.m_cmndCode,
                                           (uint)SsCmdPktType.CMND_PKT_TYPE_ACC,
                                           dstNodeType,
                                           srcCmnd.m_conClientId,  
                                           srcCmnd.m_engClientId,
                                           0,
                                           srcCmnd.m_cmndSrc);
        // By this point the login handler has set the node type and client id, so the newly
        // assigned id goes into the console or engine id slot of the reply. That is how the client
        // learns its id.
        if (m_nodeType == (int)SsConnNodeType.CONN_NODE_TYPE_C)
        {
          newCmndHdr.m_conClientId = m_clientId;
        }
        else if (m_nodeType == (int)SsConnNodeType.CONN_NODE_TYPE_E)
        {
          newCmndHdr.m_engClientId = m_clientId;
        }
        newCmndHdr.m_status = (uint)SsCmdCompStatus.CMND_COMP_STATUS_SUCCESS;
        newCmndHdr.m_reason = 0;
        newCmndHdr.m_payloadLen = 0;
        newCmndHdr.m_setDataIntoBuff();

        isLockAcquired = m_sessCtrl.m_acquireCmndQueueAccessLock();
        if (true == isLockAcquired)
        {

          m_sessCtrl.m_startNewCmnd(newCmndHdr, m_socketSession);

          m_mainWindow.m_writeLog("ACC login request from " + m_ipAddr.ToString() + ":" + m_port);

        }
        m_sessCtrl.m_releaseCmndQueueAccessLock(isLockAcquired);
      }
      catch (Exception ex)
      {
        m_sessCtrl.m_releaseCmndQueueAccessLock(isLockAcquired);
        throw new Exception(currMethodName + ex.Message);
      }
    }

    /// <summary>
    /// Sends one console a POPULATE_ENG request that describes one engine: its name, owner,
    /// physical path, client id and state. The command id comes from the console's own session
    /// control, and the packet is queued on the console's socket, not on this node's. A console
    /// that is not connected is skipped with a note in the log text.
    /// </summary>
    private static void _ssPopulateEngineNode(SsClientNode engineNode,
                                              SsClientNode consoleNode,
                                              ref string logMsg,
                                              bool isConLogin)
    {
      System.Reflection.MethodBase currMethod = System.Reflection.MethodInfo.GetCurrentMethod();
      string currMethodName = "(" + currMethod.Name + ") >> ";
      bool isLockAcquired = false;

      logMsg += "Populating engine : ";
      try
      {
        // logMsg collects text across calls so the caller can write a single log entry. Example:
        // engine 0x1A and console 3 append "(  1A) to console (   3)".
        if (true == consoleNode.m_isConnected)
        {
          logMsg += "(" + string.Format("{0,4:X}", engineNode.m_clientId) +
                                  ") to console (" + string.Format("{0,4:X}", consoleNode.m_clientId) + ")\n";
          uint cmndId = consoleNode.m_sessCtrl.m_getNextCmndId();
          //
          // Populate the newly connected console with engines. This has to be
          // the first command being send to console to make sure the existing
          // engines are populated prior to the new engine is populated. 
          //
          SsCmndPopulateEngine popEngCmnd = new SsCmndPopulateEngine(engineNode.m_engName,
                                                                     engineNode.m_engOwner,
                                                                     engineNode.m_phyPath,
                                                                     engineNode.m_clientId,
                                                                     engineNode.m_engState);
          SsPacket newCmndHdr = new SsPacket(cmndId, 
                                             (uint)SsCmdRequestCode.CMND_CODE_POPULATE_ENG,
                                             (uint)SsCmdPktType.CMND_PKT_TYPE_REQ,
                                             (uint)SsCmdConnType.CMND_CONN_TYPE_A2C, 
                                             consoleNode.m_clientId,
                                             engineNode.m_clientId, 15,
                                             (uint)SsCmdRqstSrc.CMND_SRC_GUI);
          int destOffset = (int)SsCmdBuffSize.SS_PACKET_XMIT_DATA_OFFSET;
          int destLen = newCmndHdr.m_xmitBuff.Length - destOffset;
          int copyLen = popEngCmnd.m_setDataIntoBuff(ref newCmndHdr.m_xmitBuff,
                                                     ref destOffset, ref destLen);
          newCmndHdr.m_payloadLen = (uint)copyLen;
          newCmndHdr.m_xmitBuffLen += copyLen;
          newCmndHdr.m_setDataIntoBuff();
          isLockAcquired = consoleNode.m_sessCtrl.m_acquireCmndQueueAccessLock();
          if (true == isLockAcquired)
          {
            consoleNode.m_sessCtrl.m_startNewCmnd(newCmndHdr,
                                                  consoleNode.m_socketSession);
          }
          consoleNode.m_sessCtrl.m_releaseCmndQueueAccessLock(isLockAcquired);
        }
        else
        {
          consoleNode.m_sessCtrl.m_releaseCmndQueueAccessLock(isLockAcquired);
          logMsg += "console not connected\n";
        }
      }
      catch (Exception ex)
      {
        throw new Exception(currMethodName + ex.Message);
      }
    }

    /// <summary>
    /// Login flow: validate and decode the payload, check the client type, and then, under the
    /// end-node lock, do the following. Turn a temporary node into a console or engine node.
    /// Enforce the connection limits. Reuse the id of a duplicate or request a new one. Set the
    /// node text, send the acceptance, mark the node connected and add it to the tree. Save it if
    /// it is new. Finally, exchange engine listings with the consoles. Any exception releases the
    /// lock, is logged, and is answered with a CLIENT_LOGIN error status.
    /// </summary>
    private void _ssProcessClientLogin(Byte[] buff, int offset, SsPacket cmndHdr)
    {
      bool isLockAcquired = false;

      try
      {
        int payloadLen = (int)cmndHdr.m_payloadLen;
        // The payload starts right after the fixed-size packet header that begins at offset.
        int newOffset = offset + (int)SsCmdSize.SS_PACKET_HEADER_SIZE;

        if (payloadLen < (int)SsCmdSize.SS_CMND_CLIENTLOGIN_SIZE)
        {
          throw new Exception("wrong packet length (" + payloadLen + ")");

        }
        else if (newOffset >= buff.Length)
        {
          throw new Exception("incorrect offset value (" + newOffset + "," + buff.Length + ")");
        }

        SsCmndClientLogin logiReq = new SsCmndClientLogin();
        logiReq.m_getDataFromBuff(buff, newOffset, payloadLen);

        // Only the value 1 requests pause on launch; any other value means run.
        Boolean isPauseOnLaunch = (logiReq.m_isPauseOnLaunch == 1) ? true : false;

        // Check the node type
        int cltType = (int)logiReq.m_clientType;
        if ((cltType != (int)SsClientType.CMND_CLIENT_TYPE_CLIENT) &&
            (cltType != (int)SsClientType.CMND_CLIENT_TYPE_ENGINE))
        {
          throw new Exception("incorrect client type " + cltType);
        }

        // This flag is to distinguish a console login vs an engine login
        int isConLogin   = (cltType == (int)SsClientType.CMND_CLIENT_TYPE_CLIENT) ? 1 : 0;
         

        m_mainWindow.m_writeLog("Received login request from " +
                                ((isConLogin == 1)? "Console" : "Engine") + " " +
                                m_ipAddr.ToString() + ":" + m_port +
                                ", physical full path[" + logiReq.m_phyPathStr + "]");

        Boolean isTempNode = false;
        // This lock guards the console and engine lists that every node reads and changes. If it
        // is not obtained, the whole block below is skipped and no reply of any kind is sent.
        isLockAcquired = m_mainWindow.m_acquireEndNodeAccessLock();

        if (true == isLockAcquired)
        {
          // Remove the temporary node if this is the first login request
          if (this.m_nodeType == (int)SsConnNodeType.CONN_NODE_TYPE_S)
          {
            isTempNode = true;
            m_mainWindow.ssRemoveTempNode(this);
            m_phyPath = logiReq.m_phyPathStr;
            m_engName = logiReq.m_engNameStr;
            m_nodeType =  (isConLogin == 1) ?
                          (int)SsConnNodeType.CONN_NODE_TYPE_C : (int)SsConnNodeType.CONN_NODE_TYPE_E;
          }

          if (m_nodeType == (int)SsConnNodeType.CONN_NODE_TYPE_C)
          {
            //
            // Limit concurrent console connections to 4
            //
            TreeNode conNodeList = m_mainWindow.ssGetConsoleNodeList();
            // The count is checked on each step of the scan. With four consoles already connected,
            // the scan throws on the fourth one; with three, it finishes and this login becomes
            // the fourth. This node is not counted, because it is not marked connected until
            // later.
            int cnt = 0;
            foreach (SsClientNode curConNode in conNodeList.Nodes)
            {
              if (((int)SsConnNodeType.CONN_NODE_TYPE_C == curConNode.m_nodeType) &&
                   (true == curConNode.m_isConnected))
              {
                cnt++;
              }
              if (cnt >= 4)
              {
                throw new Exception("Unable to accept login request because console login limit is reached");
              }
            }
          }
          else if (m_nodeType == (int)SsConnNodeType.CONN_NODE_TYPE_E)
          {
            //
            // Limit concurrent engine connections to 2
            //
            TreeNode engNodeList = m_mainWindow.ssGetEngineNodeList();
            // The same scan for engines: two connected engines reject the login, and one lets it
            // through.
            int cnt = 0;
            foreach (SsClientNode curEngNode in engNodeList.Nodes)
            {
              if (((int)SsConnNodeType.CONN_NODE_TYPE_E == curEngNode.m_nodeType) &&
                   (true == curEngNode.m_isConnected))
              {
                cnt++;
              }
              if (cnt >= 2)
              {
                throw new Exception("Unable to accept login request because engine login limit is reached");
              }
            }
          }

          //
          // Search duplicates by physical path. 
          // The logic is, if duplicates are there and it is in used then reject
          // the login by not sending an ack. If it is not in used, cleanup them.
          //
          Boolean m_isDupFound = false;
          if (m_nodeType == (int)SsConnNodeType.CONN_NODE_TYPE_C)
          {
            m_isDupFound = m_mainWindow.ssConsoleRemoveDupButKeepCritical(m_ipAddr,
                                                                           m_phyPath, 
                                                                           ref m_clientId);
          }
          else if (m_nodeType == (int)SsConnNodeType.CONN_NODE_TYPE_E)
          {
            m_isDupFound = m_mainWindow.ssEngineRemoveDupButKeepCritical(m_engName, m_phyPath, 
                                                                         ref m_clientId,
                                                                         ref m_engOwner,
                                                                         ref m_engOwnerId);
          }
          if (false == m_isDupFound)
          {
            // An id of 0 means the allocation failed; the login is then answered with an error
            // status.
            m_clientId = m_mainWindow.ssRequestClientId(m_nodeType);
            if (0 == m_clientId)
            {
              throw new Exception("failed to request client id"); 
            }
          }

          // Console text: the IP address and port padded to 32 columns, then the id as four
          // zero-padded hex digits and the physical path.
          if (m_nodeType == (int)SsConnNodeType.CONN_NODE_TYPE_C)
          {
            this.Text = "o  " +
                        string.Format("{0,-32:D}", (m_ipAddr.ToString() + ":" + m_port.ToString())) +
                        m_clientId.ToString("X4") + "        " +  m_phyPath;
            this.ForeColor = System.Drawing.Color.Blue;
          }
          else if (m_nodeType == (int)SsConnNodeType.CONN_NODE_TYPE_E)
          {
            // When the node is populated to the console GUI, include the
            // lock-owner id in the text
            // Display hyphens if this object is not locked by anyone.
            string strEngOwnerId = "----";
            if (this.m_engOwnerId != 0)
            {
              strEngOwnerId = string.Format("{0,-4:X}", this.m_engOwnerId);
            }

            this.Text = "o  " +
                        string.Format("{0,-32:D}", (this.m_engName + "(local:" + m_port + ")")) + 
                        string.Format("{0,-4:X}", this.m_clientId) + ":" +
                        strEngOwnerId +
                        "        " + this.m_phyPath;
            this.ForeColor = System.Drawing.Color.Blue;
          }

          // The acceptance is queued before m_isConnected is set and before the node is added to
          // the tree, and it carries the id chosen above.
          _ssAccClientLogin(cmndHdr, logiReq);
          m_isConnected = true;
          //
          // Populate the client node into Management Agent GUI tree
          //
          m_mainWindow.ssAddNode(1 == isConLogin ? true : false, this);
          // Only first-time nodes with no duplicate are saved, so a client that logs in again from
          // a known path is not written a second time.
          if (true == isTempNode && false == m_isDupFound)
          {
            // Save the node into a file to reload next time
            m_mainWindow.ssSaveEndNodeIntoFile(this);
          }

          //
          // Populate new client to exiting clients and exiting clients to the newly logged
          // in client.
          //
          string logMsg = "";
          TreeNode engineNodeList;
          // A new console gets one populate request for every node in the engine list; engines are
          // not filtered by connection state, so disconnected ones are listed too.
          if (m_nodeType == (int)SsConnNodeType.CONN_NODE_TYPE_C)
          {
            // Populate existing engines to the new console
            engineNodeList = m_mainWindow.ssGetEngineNodeList();
            foreach (SsClientNode engNode in engineNodeList.Nodes)
            {
              _ssPopulateEngineNode(engNode, this, ref logMsg, true);
            }
          }
          else if (m_nodeType == (int)SsConnNodeType.CONN_NODE_TYPE_E)
          {
            // Populate the new engine node to all consoles

            TreeNode consoleNodeList = m_mainWindow.ssGetConsoleNodeList();
            foreach (SsClientNode conNode in consoleNodeList.Nodes)
            {
              // The engine state is ON, or OFF when pause-on-launch was requested. It is set
              // inside the loop, so with no console nodes in the list the state is left unchanged.
              m_engState = (uint)SsEngState.ENG_STATE_ON;
              if (isPauseOnLaunch)
              {
                m_engState = (uint)SsEngState.ENG_STATE_OFF;
              }
              _ssPopulateEngineNode(this, conNode, ref logMsg, false);
            }
          }
          if (logMsg != "")
          {
            m_mainWindow.m_writeLog("\n" + logMsg);
          }
        }
        // This release covers the normal path; the catch block releases instead when something
        // throws.
        m_mainWindow.m_releaseEndNodeAccessLock(isLockAcquired);
      }
      catch (Exception ex)
      {
        m_mainWindow.m_releaseEndNodeAccessLock(isLockAcquired);
        m_mainWindow.m_writeLog("Login failure from " + m_ipAddr.ToString() +
                                ":"+ m_port + ", reason: " + ex.Message);
        // The error reply can throw on its own (for example on an unexpected connection type), and
        // that exception leaves this method.
        m_ssReturnCmndErrorStatus(cmndHdr, ex.Message, 
                                  (uint)SsCmdCmpltReasn.CMND_COMP_REASON_CLIENT_LOGIN);
      }
    }

    /// <summary>
    /// Handles a console's reply to a populate request; only the reply's status field decides which
    /// message is logged.
    /// </summary>
    private void _ssProcessEnginePopulateResp(SsPacket respCmnd, 
                                              Byte[] buff, int offset, int maxLen)
    {
      System.Reflection.MethodBase currMethod = System.Reflection.MethodInfo.GetCurrentMethod();
      string currMethodName = "(" + currMethod.Name + ") >> ";
      try
      {
        if ((uint)SsCmdCompStatus.CMND_COMP_STATUS_SUCCESS == respCmnd.m_status)
        {
          m_mainWindow.m_writeLog("Console accepted the populated engine");
        }
        else
        {
          m_mainWindow.m_writeLog("Console rejected the populated engine");
        }
      }
      catch (Exception ex)
      {
        throw new Exception(currMethodName + ex.Message);
      }
    }

    /// <summary>
    /// Accepts a lock request with an empty SUCCESS reply. Only console requests (C2A) are allowed,
    /// and they are answered as A2C.
    /// </summary>
    private void _ssAccLockEngine(SsPacket srcCmnd, SsCmndLockEngine lockEngReq)
    {
      System.Reflection.MethodBase currMethod = System.Reflection.MethodInfo.GetCurrentMethod();
      string currMethodName = "(" + currMethod.Name + ") >> ";

      bool isLockAcquired = false;
      try
      {
        uint cmndId = srcCmnd.m_cmndId;
        uint connType = srcCmnd.m_connType;
        uint dstNodeType = 0;
        switch (connType)
        {
          case (uint)SsCmdConnType.CMND_CONN_TYPE_C2A:
            dstNodeType = (uint)SsCmdConnType.CMND_CONN_TYPE_A2C;
            break;
          default:
            throw new Exception("Unexpected connection type " + connType);
        }
         
        SsPacket newCmndHdr = new SsPacket(cmndId, srcCmnd.m_cmndCode,
                                           (uint)SsCmdPktType.CMND_PKT_TYPE_ACC,
                                           dstNodeType,
                                           srcCmnd.m_conClientId,  
                                           srcCmnd.m_engClientId,
                                           0,
                                           srcCmnd.m_cmndSrc);
        newCmndHdr.m_status = (uint)SsCmdCompStatus.CMND_COMP_STATUS_SUCCESS;
        newCmndHdr.m_reason = 0;
        newCmndHdr.m_payloadLen = 0;
        newCmndHdr.m_setDataIntoBuff();

        isLockAcquired = m_sessCtrl.m_acquireCmndQueueAccessLock();
        if (true == isLockAcquired)
        {

          m_sessCtrl.m_startNewCmnd(newCmndHdr, m_socketSession);
          m_mainWindow.m_writeLog("ACC lock engine request from " +
                                  m_ipAddr.ToString() + ":" + m_port);

        }
        m_sessCtrl.m_releaseCmndQueueAccessLock(isLockAcquired);
      }
      catch (Exception ex)
      {
        m_sessCtrl.m_releaseCmndQueueAccessLock(isLockAcquired);
        throw new Exception(currMethodName + ex.Message);
      }
    }

    /// <summary>
    /// Locks an engine for the requesting console. It finds the requester among the connected
    /// consoles and the engine by id. It then refuses the request if another live console already
    /// holds the lock. Otherwise it records the new owner, updates every console, and sends the
    /// acceptance. Failures are logged and answered with a LOCK_ENG error status.
    /// </summary>
    private void _ssProcessLockEngineRequest(SsPacket cmndHdr, Byte[] buff, int offset)
    {
      System.Reflection.MethodBase currMethod = System.Reflection.MethodInfo.GetCurrentMethod();
      string currMethodName = "(" + currMethod.Name + ") >> ";

      bool isLockAcquired = false;

      try
      {
        int payloadLen = (int)cmndHdr.m_payloadLen;
        int newOffset = offset + (int)SsCmdSize.SS_PACKET_HEADER_SIZE;

        // The payload must be at least the lock-request size and must end inside the buffer.
        // Example: with a 100-byte buffer, a payload of 64 bytes at offset 40 ends at 104, so the
        // request is rejected.
        if (payloadLen < (int)SsCmdSize.SS_CMND_LOCK_ENG_SIZE)
        {
          throw new Exception("wrong packet length (" + payloadLen + ")");
        }
        else if (newOffset + payloadLen > buff.Length)
        {
          throw new Exception("incorrect offset value (" + newOffset + "," + 
                              payloadLen + "," + buff.Length + ")");
        }

        SsCmndLockEngine lockEngReq = new SsCmndLockEngine();
        lockEngReq.m_getDataFromBuff(buff, newOffset, payloadLen);

        m_mainWindow.m_writeLog("Received request from console " + 
                                lockEngReq.m_ownerStr + " to lock engine " +
                                string.Format("{0,4:X}", lockEngReq.m_engineId));

        // Validate request data
        uint conId = m_clientId;
        uint engId = lockEngReq.m_engineId;
        string ownerStr = m_socketSession.RemoteEndPoint.ToString();

        // Find the requested engine object
        isLockAcquired = m_mainWindow.m_acquireEndNodeAccessLock();

        Boolean isConFound = false;
        TreeNode consoleNodeList = m_mainWindow.ssGetConsoleNodeList();
        SsClientNode consoleNode = null;
        // The requesting console must be both present and connected.
        foreach (SsClientNode tmpNode in consoleNodeList.Nodes)
        {
          if ((tmpNode.m_clientId == conId) && (tmpNode.m_isConnected == true))
          {
            isConFound = true;
            consoleNode = tmpNode;
            break;
          }
        }

        if (false == isConFound)
        {
          throw new Exception("Unable to locate console " + string.Format("{0,4:X}", conId));
        }

        Boolean isEngFound = false;
        TreeNode engineNodeList = m_mainWindow.ssGetEngineNodeList();
        SsClientNode engineNode = null;
        // The engine is matched by id alone, whatever its connection state.
        foreach (SsClientNode tmpNode in engineNodeList.Nodes)
        {
          if (tmpNode.m_clientId == engId)
          {
            isEngFound = true;
            engineNode = tmpNode;
            break;
          }
        }

        if (false == isEngFound)
        {
          throw new Exception("Unable to locate engine " + string.Format("{0,4:X}", engId));
        }

        // An existing lock counts only if its owner string equals the remote endpoint of a
        // connected console whose socket is still connected. A lock left by a console that has
        // gone away is simply taken over. The console that already holds the lock passes, because
        // its endpoint equals ownerStr.
        Boolean isPrevLockValid = false;

        foreach (SsClientNode tmpNode in consoleNodeList.Nodes)
        {
          if ((tmpNode.m_isConnected == true) && 
                (true == tmpNode.m_socketSession.Connected) && 
                 (tmpNode.m_socketSession.RemoteEndPoint.ToString() == engineNode.m_engOwner))
          {
            isPrevLockValid = true;
            break;
          }
        }
        if ((isPrevLockValid == true) && 
             (engineNode.m_engOwner != ownerStr)) 
        {
          throw new Exception("Engine " + string.Format("{0,4:X}", engId) + 
                              " is locked by " + engineNode.m_engOwner);
        }

        // Update the engine node
        engineNode.m_engOwner = ownerStr;
        engineNode.m_engOwnerId = consoleNode.m_clientId ;
        engineNode.ssUpdateEngNodeText();

        // Notify all connected consoles
        string logMsg = "";
        // Every console in the list, including the requester, gets the updated engine listing;
        // consoles that are not connected are skipped inside the populate call.
        foreach (SsClientNode conNode in consoleNodeList.Nodes)
        {
          _ssPopulateEngineNode(engineNode, conNode, ref logMsg, false); 
        }
       
        // Send command accomplishment to Engine
        _ssAccLockEngine(cmndHdr, lockEngReq);
        m_mainWindow.m_releaseEndNodeAccessLock(isLockAcquired);
      }
      catch (Exception ex)
      {
        m_mainWindow.m_releaseEndNodeAccessLock(isLockAcquired);
        m_mainWindow.m_writeLog("Failure to lock engine from " + m_ipAddr.ToString() +
                                ":" + m_port + ", reason: " + ex.Message);
        m_ssReturnCmndErrorStatus(cmndHdr, ex.Message,
                                              (uint)SsCmdCmpltReasn.CMND_COMP_REASON_LOCK_ENG);
      }
    } // End of _ssProcessLockEngineRequest

    /// <summary>
    /// Accepts an unlock request with an empty SUCCESS reply. Only console requests (C2A) are
    /// allowed, and they are answered as A2C.
    /// </summary>
    private void _ssAccUnlockEngine(SsPacket srcCmnd, SsCmndUnlockEngine unlockEngReq)
    {
      System.Reflection.MethodBase currMethod = System.Reflection.MethodInfo.GetCurrentMethod();
      string currMethodName = "(" + currMethod.Name + ") >> ";

      bool isLockAcquired = false;
      try
      {
        uint cmndId = srcCmnd.m_cmndId;
        uint connType = srcCmnd.m_connType;
        uint dstNodeType = 0;
        switch (connType)
        {
          case (uint)SsCmdConnType.CMND_CONN_TYPE_C2A:
            dstNodeType = (uint)SsCmdConnType.CMND_CONN_TYPE_A2C;
            break;
          default:
            throw new Exception("Unexpected connection type " + connType);
        }
         
        SsPacket newCmndHdr = new SsPacket(cmndId, srcCmnd.m_cmndCode,
                                           (uint)SsCmdPktType.CMND_PKT_TYPE_ACC,
                                           dstNodeType,
                                           srcCmnd.m_conClientId,  
                                           srcCmnd.m_engClientId,
                                           0,
                                           srcCmnd.m_cmndSrc);
        newCmndHdr.m_status = (uint)SsCmdCompStatus.CMND_COMP_STATUS_SUCCESS;
        newCmndHdr.m_reason = 0;
        newCmndHdr.m_payloadLen = 0;
        newCmndHdr.m_setDataIntoBuff();

        isLockAcquired = m_sessCtrl.m_acquireCmndQueueAccessLock();
        if (true == isLockAcquired)
        {

          m_sessCtrl.m_startNewCmnd(newCmndHdr, m_socketSession);
          m_mainWindow.m_writeLog("ACC unlock engine request from " +
                                  m_ipAddr.ToString() + ":" + m_port);

        }
        m_sessCtrl.m_releaseCmndQueueAccessLock(isLockAcquired);
      }
      catch (Exception ex)
      {
        m_sessCtrl.m_releaseCmndQueueAccessLock(isLockAcquired);
        throw new Exception(currMethodName + ex.Message);
      }
    }

    /// <summary>
    /// Releases an engine lock. It finds the engine by id and the requesting console by this node's
    /// id. The owner is cleared only when that console's current remote endpoint equals the stored
    /// owner. In every path that does not throw, it then sends the engine listing to all consoles
    /// and replies with SUCCESS. Failures are logged and answered with an UNLOCK_ENG error status.
    /// </summary>
    private void _ssProcessUnlockEngineRequest(SsPacket cmndHdr, Byte[] buff, int offset)
    {
      System.Reflection.MethodBase currMethod = System.Reflection.MethodInfo.GetCurrentMethod();
      string currMethodName = "(" + currMethod.Name + ") >> ";

      bool isLockAcquired = false;

      try
      {
        int payloadLen = (int)cmndHdr.m_payloadLen;
        int newOffset = offset + (int)SsCmdSize.SS_PACKET_HEADER_SIZE;

        if (payloadLen < (int)SsCmdSize.SS_CMND_UNLOCK_ENG_SIZE)
        {
          throw new Exception("wrong packet length (" + payloadLen + ")");
        }
        else if (newOffset + payloadLen > buff.Length)
        {
          throw new Exception("incorrect offset value (" + newOffset + "," + 
                              payloadLen + "," + buff.Length + ")");
        }

        SsCmndUnlockEngine unlockEngReq = new SsCmndUnlockEngine();
        unlockEngReq.m_getDataFromBuff(buff, newOffset, payloadLen);

        // The log shows the console id carried in the payload, but ownership is checked against
        // this node's own id.
        m_mainWindow.m_writeLog("Received request from console " +
                                string.Format("{0,4:X}", unlockEngReq.m_consoleId) +
                                " to unlock engine " +
                                string.Format("{0,4:X}", unlockEngReq.m_engineId));
        // Validate request data
        uint conId = m_clientId;
        uint engId = unlockEngReq.m_engineId;

        // Find the requested engine object
        isLockAcquired = m_mainWindow.m_acquireEndNodeAccessLock();

        Boolean isEngFound = false;
        TreeNode engineNodeList = m_mainWindow.ssGetEngineNodeList();
        SsClientNode engineNode = null;
        foreach (SsClientNode tmpNode in engineNodeList.Nodes)
        {
          if (tmpNode.m_clientId == engId)
          {
            isEngFound = true;
            engineNode = tmpNode;
            break;
          }
        }

        TreeNode consoleNodeList = m_mainWindow.ssGetConsoleNodeList();
        // If no engine has the requested id, ownership is not touched.
        if (true == isEngFound)
        {
          foreach (SsClientNode tmpNode in consoleNodeList.Nodes)
          {
            // The console is matched by id only. Its endpoint is read only while its socket is
            // connected; otherwise an empty string is compared with the owner.
            if (tmpNode.m_clientId == conId)
            {
              string curRemoteEp = "";
              if (tmpNode.m_socketSession.Connected)
              {
                curRemoteEp = tmpNode.m_socketSession.RemoteEndPoint.ToString();
              }
              // A console that is not the owner leaves the lock unchanged, and the request still
              // ends in a SUCCESS reply.
              if (curRemoteEp != engineNode.m_engOwner)
              {
                // Currently, only the locking agent can issue unlock request;
                // continue without causing more problems for agent.
                break;
              }
              // Update the engine node
              engineNode.m_engOwner = "";
              engineNode.m_engOwnerId = 0;
              engineNode.ssUpdateEngNodeText();
              break;
            }
          }
        }

        {
          // Notify all connected consoles
          string logMsg = "";
          foreach (SsClientNode conNode in consoleNodeList.Nodes)
          {
            _ssPopulateEngineNode(engineNode, conNode, ref logMsg, false); 
          }
        }

        // Reply to the console
        _ssAccUnlockEngine(cmndHdr, unlockEngReq);
        m_mainWindow.m_releaseEndNodeAccessLock(isLockAcquired);

      }
      catch (Exception ex)
      {
        m_mainWindow.m_releaseEndNodeAccessLock(isLockAcquired);
        m_mainWindow.m_writeLog("Failure to unlock engine from " +
                                m_ipAddr.ToString() + ":" + m_port +
                                ", reason: " + ex.Message);
        m_ssReturnCmndErrorStatus(cmndHdr, ex.Message, 
                                              (uint)SsCmdCmpltReasn.CMND_COMP_REASON_UNlOCK_ENG);
      }
    } // End of _ssProcessUnlockEngineRequest
  } // End of class SsClientNode
} // End of namespace SimSANs_v4_MgmtAgent
