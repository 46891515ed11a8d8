/*
 * Handles a console's stop request for an engine and the engine's answer.
 * _ssProcessStopEngineRequest validates and parses the payload, then checks under the end-node
 * lock that the engine exists and that this console owns it. If the engine's state is already 0 it
 * accepts at once; otherwise it forwards a REQ packet built by _ssForwardStopEngRequest to the
 * engine's session. _ssProcessStopEngineResponse runs on the engine's node, sets the state to 0 on
 * success, refreshes the console nodes and relays the result to the requesting console.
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
        /// Wraps the parsed stop payload in a new REQ packet that reuses the incoming command's
        /// ids, code and source, with connection type 6 and reason 15 as literals, and queues it on
        /// the engine's session. It is called with the end-node lock held, and errors come back
        /// with this method's name prepended.
        /// </summary>
        private void _ssForwardStopEngRequest(SsPacket srcCmnd, SsCmndStartStopEngine stopEngReq, SsClientNode myEngNode)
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

                SsPacket pktStopEngReq = new SsPacket(cmndId, cmndCode, cmndType, connType, conNodeId, engNodeId, reason, cmndSrc);
                int payloadOffset = SsPacketDefs.CMND_HDR_BASIC_SIZE_BYTE;
                int writableBytes = pktStopEngReq.m_xmitBuff.Length - payloadOffset;
                // Writes the payload into the packet's own buffer right after the header and
                // returns its size in bytes.
                payloadSize = (uint)stopEngReq.m_setDataIntoBuff(ref pktStopEngReq.m_xmitBuff, ref payloadOffset, ref writableBytes);
                pktStopEngReq.m_payloadLen = (uint)payloadSize;
                pktStopEngReq.m_xmitBuffLen += (int)payloadSize;
                pktStopEngReq.m_setDataIntoBuff();

                // The packet is queued only if the engine's command-queue lock was obtained, and
                // the same flag decides the release.
                lockTaken = myEngNode.m_sessCtrl.m_acquireCmndQueueAccessLock();
                if (lockTaken == true)
                {
                    // forward this packet to engine
                    myEngNode.m_sessCtrl.m_startNewCmnd(pktStopEngReq, myEngNode.m_socketSession);
                    m_mainWindow.m_writeLog("Forward stop engine request to " + myEngNode.m_ipAddr.ToString() + ":" + myEngNode.m_port, 0);
                }
                myEngNode.m_sessCtrl.m_releaseCmndQueueAccessLock(lockTaken);
            }
            catch (Exception exp)
            {
                // lockTaken is still false when the failure came from building the packet.
                myEngNode.m_sessCtrl.m_releaseCmndQueueAccessLock(lockTaken);
                throw new Exception(funcName + exp.Message);
            }
        }
        /// <summary>
        /// Runs on a console's node. Malformed input, a mismatched console, an unknown engine, or
        /// one owned by another console all end in an error reply carrying the stop command
        /// constant.
        /// </summary>
        private void _ssProcessStopEngineRequest(SsPacket cmndHdr, byte[] buff, int offset)
        {
            MethodBase currMethodInfo = MethodBase.GetCurrentMethod();
            string failedMethod = currMethodInfo.Name;
            string funcName = "(" + failedMethod + ") >> ";
            SsCmndStartStopEngine stopEngReq = null;
            bool lockTaken = false;

            try
            {
                int payloadLen = (int)cmndHdr.m_payloadLen;
                int payloadOffset = offset + SsPacketDefs.CMND_HDR_BASIC_SIZE_BYTE;

                // make sure we received correct number of bytes
                if (payloadLen < SsPacketDefs.CMND_START_STOP_ENG_SIZE_BYTE)
                {
                    // Shorter payloads are rejected before anything is parsed; longer ones are
                    // accepted.
                    throw new Exception("wrong packet length (" + payloadLen + ")");
                }

                // make sure we fetch a complete packet from its buffer */
                if ((payloadOffset + payloadLen) > buff.Length)
                {
                    throw new Exception("incorrect offset value (" + payloadOffset + "," + payloadLen + "," + buff.Length + ")");
                }

                stopEngReq = new SsCmndStartStopEngine();
                stopEngReq.m_getDataFromBuff(buff, payloadOffset, payloadLen);
                m_mainWindow.m_writeLog("Received stop engine request from console " + String.Format("{0,4:X}", cmndHdr.m_conClientId) + " to run engine " + String.Format("{0,4:X}", stopEngReq.m_engineId), 0);

                // identify engine
                UInt32 conClientId = cmndHdr.m_conClientId ;
                UInt32 engClientId = stopEngReq.m_engineId;
                // A console can only stop engines on its own behalf: the header's console id must
                // be this session's id.
                if (conClientId != m_clientId)
                {
                    throw new Exception("Console " + String.Format("{0,4:X}", conClientId) + " does not match session console " + String.Format("{0,4:X}", m_clientId));
                }
                // Held across the engine lookup and the accept or forward below. The catch block
                // releases it when a throw skips the normal release.
                lockTaken = m_mainWindow.m_acquireEndNodeAccessLock();
                SsTreeNode engList = m_mainWindow.ssGetEngineNodeList();
                SsClientNode e = null;
                // Takes the first engine whose client id matches; e stays null if none does.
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
                        // Stopping an engine in state 0 succeeds without contacting it: the accept
                        // goes straight back on this console's session.
                        if (e.m_engState == 0)
                        {
                            m_mainWindow.m_writeLog("Engine was already stopped", 0);
                            m_ssAccCmndGeneric(cmndHdr);
                        }
                        else
                        {
                            // In any other state the request is forwarded, and the console's reply
                            // waits for the engine's response.
                            _ssForwardStopEngRequest(cmndHdr, stopEngReq, e);
                        }
                    }
                }
                m_mainWindow.m_releaseEndNodeAccessLock(lockTaken);
            }
            catch (Exception exp)
            {
                m_mainWindow.m_releaseEndNodeAccessLock(lockTaken);
                m_mainWindow.m_writeLog("Failure to execute engine stop request from " + m_ipAddr.ToString() + ":" + m_port + ", reason: " + exp.Message, 0);
                m_ssReturnCmndErrorStatus(cmndHdr, exp.Message, SsPacketDefs.STOP_ENG);
            }
        }
        /// <summary>
        /// Runs on the engine's node when the engine answers a forwarded stop; errMsg is used only
        /// for a status other than NO_ERROR. Failures are only logged, so in that case the console
        /// gets no reply from this method.
        /// </summary>
        private void _ssProcessStopEngineResponse(SsPacket cmndHdr, byte[] buff, int offset, string errMsg)
        {
            MethodBase currMethodInfo = MethodBase.GetCurrentMethod();
            string failedMethod = currMethodInfo.Name;
            string funcName = "(" + failedMethod + ") >> ";

            bool lockTaken = false;

            try
            {
                m_mainWindow.m_writeLog("Received stop engine response from engine " + String.Format("{0,4:X}", cmndHdr.m_engClientId) + " to get back to console " + String.Format("{0,4:X}", cmndHdr.m_conClientId), 0);

                // identify engine
                UInt32 conClientId = cmndHdr.m_conClientId;
                UInt32 engClientId = cmndHdr.m_engClientId;
                if ((m_nodeType != NODE_TYPE_ENG) || (m_clientId != engClientId))
                {
                    throw new Exception("STOP_ENG response came to wrong node: nodeType " + m_nodeType + ", clientId " + m_clientId + ", engClientId " + engClientId);
                }

                lockTaken = m_mainWindow.m_acquireEndNodeAccessLock();
                // The state drops to 0 only on success; an error response keeps the old state.
                if (cmndHdr.m_status == SsPacketDefs.NO_ERROR)
                {
                    m_engState = 0;
                }

                string engUpdatePktStr = "";

                SsTreeNode searchBase = m_mainWindow.ssGetConsoleNodeList();
                SsClientNode n = null;
                // In a single pass, picks the first console matching the requester and, whenever
                // the engine's state is 0, calls _ssPopulateEngineNode for each console node. This
                // also happens on an error response if the engine was already in state 0.
                foreach (SsClientNode node in searchBase.Nodes)
                {
                    if (n == null)
                    {
                        if (node.m_clientId == conClientId)
                        {
                            n = node;
                        }
                    }
                    if (m_engState == 0)
                    {
                        _ssPopulateEngineNode(this, node, ref engUpdatePktStr, false);
                    }
                }
                if (engUpdatePktStr != "")
                {
                    m_mainWindow.m_writeLog("\n" + engUpdatePktStr, 0);
                }
                // The console lookup is checked only after the updates have been sent.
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
                        // Ownership is checked against this engine node's owner at response time.
                        if (m_engOwnerId != conClientId)
                        {
                            throw new Exception("Engine was locked by other console " + String.Format("{0,4:X}", m_engOwnerId));
                        }
                        else
                        {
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
                m_mainWindow.m_writeLog("Failure to process stop engine response from " + m_ipAddr.ToString() + ":" + m_port + ", reason: " + exp.Message, 0);
            }
        }
    }
}
