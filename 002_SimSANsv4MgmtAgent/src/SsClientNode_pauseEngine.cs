/*
 * Handles a console's request to pause an engine and the engine's reply.
 * _ssProcessPauseEngineRequest runs on the console's node: it bounds-checks and parses the payload
 * and confirms the sender is this session's console. Under the main window's end-node lock it then
 * finds the engine by id, checks that this console owns it and that its state is not 0, and passes
 * it to _ssForwardPauseEngRequest, which rebuilds the command as a REQ packet and queues it on the
 * engine's session. _ssProcessPauseEngineResponse later runs on the engine's node, marks the
 * engine paused on success, pushes its details to console nodes and relays the outcome to the
 * requesting console.
 */
using System;
using System.Net.Sockets;
using System.Reflection;
using System.Windows.Forms;

using SimSANs_v4_Common;

namespace SimSANs_v4_MgmtAgent
{
    public partial class SsClientNode : SsTreeNode
    {
        /// <summary>
        /// Builds a fresh REQ packet that keeps the incoming command's id, code, source and console
        /// and engine ids, appends the parsed pause payload after the header, and queues it on the
        /// target engine's session. Connection type 6 and reason 15 are written as literals. The
        /// caller holds the end-node lock, so the engine's command-queue lock is taken inside it.
        /// Any failure is rethrown with this method's name prefixed, and the caller turns it into
        /// an error reply.
        /// </summary>
        private void _ssForwardPauseEngRequest(SsPacket srcCmnd, SsCmndStartStopEngine pauseEngReq, SsClientNode myEngNode)
        {
            MethodBase currMethodInfo = MethodBase.GetCurrentMethod();
            string failedMethod = currMethodInfo.Name;
            string funcName = "(" + failedMethod + ") >> ";

            bool lockTaken = false;

            try
            {
                UInt32 cmndId = srcCmnd.m_cmndId;
                UInt32 conNodeId = srcCmnd.m_conClientId;
                UInt32 engNodeId = srcCmnd.m_engClientId;
                UInt32 cmndCode = srcCmnd.m_cmndCode;
                UInt32 cmndType = SsPacketDefs.REQ;
                UInt32 cmndSrc = srcCmnd.m_cmndSrc;
                UInt32 connType = 6;
                UInt32 reason = 15;
                uint payloadSize = 0;

                SsPacket pktPauseEngReq = new SsPacket(cmndId, cmndCode, cmndType, connType, conNodeId, engNodeId, reason, cmndSrc);
                int payloadOffset = SsPacketDefs.CMND_HDR_BASIC_SIZE_BYTE;
                // Payload room is whatever the transmit buffer holds past the header; for
                // instance, were the buffer 1024 bytes and the header 32, 992 would remain.
                int writableBytes = pktPauseEngReq.m_xmitBuff.Length - payloadOffset;
                // The serializer writes at payloadOffset inside the packet's own buffer and
                // returns the byte count. That count becomes both the payload length and the
                // growth of m_xmitBuffLen.
                payloadSize = (uint)pauseEngReq.m_setDataIntoBuff(ref pktPauseEngReq.m_xmitBuff, ref payloadOffset, ref writableBytes);
                pktPauseEngReq.m_payloadLen = (uint)payloadSize;
                pktPauseEngReq.m_xmitBuffLen += (int)payloadSize;
                // Runs only after both length fields carry the payload size, so what it serializes
                // from the packet reflects the final sizes.
                pktPauseEngReq.m_setDataIntoBuff();

                // The acquire call reports whether the queue lock was obtained, and the packet is
                // queued only in that case. The same flag is passed to both release calls.
                lockTaken = myEngNode.m_sessCtrl.m_acquireCmndQueueAccessLock();
                if (lockTaken == true)
                {
                    // forward this packet to engine
                    myEngNode.m_sessCtrl.m_startNewCmnd(pktPauseEngReq, myEngNode.m_socketSession);
                    m_mainWindow.m_writeLog("Forward pause engine request to " + myEngNode.m_ipAddr.ToString() + ":" + myEngNode.m_port, 0);
                }
                myEngNode.m_sessCtrl.m_releaseCmndQueueAccessLock(lockTaken);
            }
            catch (Exception exp)
            {
                // lockTaken is still false if the failure came while building the packet, and true
                // if queuing itself threw.
                myEngNode.m_sessCtrl.m_releaseCmndQueueAccessLock(lockTaken);
                throw new Exception(funcName + exp.Message);
            }
        }
        /// <summary>
        /// Runs on a console's node for an incoming pause command. A malformed payload, a console
        /// mismatch, an unknown or foreign-owned engine, and an engine in state 0 are all caught
        /// here and answered with a log line plus an error reply to this console.
        /// </summary>
        private void _ssProcessPauseEngineRequest(SsPacket cmndHdr, byte[] buff, int offset)
        {
            MethodBase currMethodInfo = MethodBase.GetCurrentMethod();
            string failedMethod = currMethodInfo.Name;
            string funcName = "(" + failedMethod + ") >> ";
            SsCmndStartStopEngine pauseEngReq = null;
            bool lockTaken = false;

            try
            {
                int payloadLen = (int)cmndHdr.m_payloadLen;
                // The payload starts right after the basic header of the command that begins at
                // offset in buff.
                int payloadOffset = offset + SsPacketDefs.CMND_HDR_BASIC_SIZE_BYTE;

                // make sure we received correct number of bytes
                if (payloadLen < SsPacketDefs.CMND_START_STOP_ENG_SIZE_BYTE)
                {
                    // Only a payload that is too short is rejected; a longer one passes, and the
                    // parser is given the full length.
                    throw new Exception("wrong packet length (" + payloadLen + ")");
                }

                // make sure we fetch a complete packet from its buffer */
                if ((payloadOffset + payloadLen) > buff.Length)
                {
                    // Example: with offset 10, a header of 20 bytes and a payload of 40, buff must
                    // hold at least 70 bytes; anything shorter lands here.
                    throw new Exception("incorrect offset value (" + payloadOffset + "," + payloadLen + "," + buff.Length + ")");
                }

                pauseEngReq = new SsCmndStartStopEngine();
                pauseEngReq.m_getDataFromBuff(buff, payloadOffset, payloadLen);
                m_mainWindow.m_writeLog("Received pause engine request from console " + String.Format("{0,4:X}", cmndHdr.m_conClientId) + " to run engine " + String.Format("{0,4:X}", pauseEngReq.m_engineId), 0);

                // identify engine
                UInt32 conClientId = cmndHdr.m_conClientId;
                UInt32 engClientId = pauseEngReq.m_engineId;
                // A console may only issue this for itself: the console id in the header must
                // equal the id of the session this node represents.
                if (conClientId != m_clientId)
                {
                    throw new Exception("Console " + String.Format("{0,4:X}", conClientId) + " does not match session console " + String.Format("{0,4:X}", m_clientId));
                }
                // The engine list and engine fields are read under the end-node lock from here on.
                // Every throw in this span skips the release below, which is why the catch block
                // releases too.
                lockTaken = m_mainWindow.m_acquireEndNodeAccessLock();
                SsTreeNode engList = m_mainWindow.ssGetEngineNodeList();
                SsClientNode e = null;
                // Linear search by client id; the first match wins, and null means no engine with
                // that id is listed.
                foreach (SsClientNode node in engList.Nodes)
                {
                    if (node.m_clientId == engClientId)
                    {
                        e = node;
                        break;
                    }
                }
                if (e == null)
                {
                    throw new Exception("Unable to find requested engine");
                }
                else
                {
                    if (e.m_engOwnerId != conClientId)
                    {
                        throw new Exception("Engine was locked by other console");
                    }
                    else
                    {
                        // An engine in state 0 is refused. Any other state, including one already
                        // paused, is forwarded and left to the engine to judge.
                        if (e.m_engState == 0)
                        {
                            throw new Exception("Cannot pause offlined engine");
                        }
                        else
                        {
                            _ssForwardPauseEngRequest(cmndHdr, pauseEngReq, e);
                        }
                    }
                }
                m_mainWindow.m_releaseEndNodeAccessLock(lockTaken);
            }
            catch (Exception exp)
            {
                // Releases according to lockTaken, which is false if the failure came before the
                // end-node lock was taken.
                m_mainWindow.m_releaseEndNodeAccessLock(lockTaken);
                m_mainWindow.m_writeLog("Failure to execute engine pause request from " + m_ipAddr.ToString() + ":" + m_port + ", reason: " + exp.Message, 0);
                // The error reply goes back on this console's session, carrying the exception text
                // and the pause command constant.
                m_ssReturnCmndErrorStatus(cmndHdr, exp.Message, SsPacketDefs.PAUSE_ENG);
            }
        }
        /// <summary>
        /// Runs on the engine's node when the engine answers a forwarded pause. errMsg is used only
        /// when the status is not NO_ERROR. Failures here are only logged, so in that case the
        /// console receives nothing from this method.
        /// </summary>
        private void _ssProcessPauseEngineResponse(SsPacket cmndHdr, byte[] buff, int offset, string errMsg)
        {
            MethodBase currMethodInfo = MethodBase.GetCurrentMethod();
            string failedMethod = currMethodInfo.Name;
            string funcName = "(" + failedMethod + ") >> ";

            bool lockTaken = false;

            try
            {
                m_mainWindow.m_writeLog("Received pause engine response from engine " + String.Format("{0,4:X}", cmndHdr.m_engClientId) + " to get back to console " + String.Format("{0,4:X}", cmndHdr.m_conClientId), 0);

                // identify engine
                UInt32 conClientId = cmndHdr.m_conClientId;
                UInt32 engClientId = cmndHdr.m_engClientId;
                // Rejects a response that arrives on a console node, or on an engine node whose id
                // differs from the header's engine id.
                if ((m_nodeType != NODE_TYPE_ENG) || (m_clientId != engClientId))
                {
                    throw new Exception("PAUSE_ENG response came to wrong node: nodeType " + m_nodeType + ", clientId " + m_clientId + ", engClientId " + engClientId);
                }

                lockTaken = m_mainWindow.m_acquireEndNodeAccessLock();
                // The engine state changes only on success; a failed pause leaves m_engState as it
                // was.
                if (cmndHdr.m_status == SsPacketDefs.NO_ERROR)
                {
                    m_engState = SsCmndGetClientInfoResp.ENGINE_STATE_PAUSED;
                }

                string engUpdatePktStr = "";

                SsTreeNode searchBase = m_mainWindow.ssGetConsoleNodeList();
                SsClientNode n = null;
                // One pass does two jobs: it remembers the first console whose id matches the
                // requester, and while the engine is in the paused state it calls
                // _ssPopulateEngineNode for every listed console node. Because the test reads
                // m_engState, an engine that was already paused still triggers these updates on an
                // error response.
                foreach (SsClientNode node in searchBase.Nodes)
                {
                    if (n == null)
                    {
                        if (node.m_clientId == conClientId)
                        {
                            n = node;
                        }
                    }
                    if (m_engState == SsCmndGetClientInfoResp.ENGINE_STATE_PAUSED)
                    {
                        _ssPopulateEngineNode(this, node, ref engUpdatePktStr, false);
                    }
                }
                // engUpdatePktStr is passed by reference to _ssPopulateEngineNode and is logged
                // only if it came back non-empty.
                if (engUpdatePktStr != "")
                {
                    m_mainWindow.m_writeLog("\n" + engUpdatePktStr, 0);
                }
                if (n == null)
                {
                    throw new Exception("Unable to find requesting console");
                }
                else
                {
                    if (n.m_isConnected == false)
                    {
                        throw new Exception("Console " + String.Format("{0,4:X}", conClientId) + " is not connected");
                    }
                    else
                    {
                        // Ownership is checked against this engine node's current owner at
                        // response time, not the owner seen when the request arrived.
                        if (m_engOwnerId != conClientId)
                        {
                            throw new Exception("Engine was locked by other console " + String.Format("{0,4:X}", m_engOwnerId));
                        }
                        else
                        {
                            // The reply goes out on the console's own node: either a generic
                            // accept built from this response header, or an error carrying the
                            // engine's text and the header's reason.
                            if (cmndHdr.m_status == SsPacketDefs.NO_ERROR)
                            {
                                n.m_ssAccCmndGeneric(cmndHdr);
                            }
                            else
                            {
                                n.m_ssReturnCmndErrorStatus(cmndHdr, errMsg, cmndHdr.m_reason);
                            }
                        }
                    }
                }
                m_mainWindow.m_releaseEndNodeAccessLock(lockTaken);
            }
            catch (Exception exp)
            {
                m_mainWindow.m_releaseEndNodeAccessLock(lockTaken);
                m_mainWindow.m_writeLog("Failure to process pause engine response from " + m_ipAddr.ToString() + ":" + m_port + ", reason: " + exp.Message, 0);
            }
        }
    }
}
