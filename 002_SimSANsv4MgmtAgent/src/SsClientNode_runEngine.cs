/*
 * Carries a console's run request to an engine and the engine's reply, and launches the engine
 * process when needed. _ssProcessRunEngineRequest checks and parses the payload, then verifies the
 * console and its ownership of the engine under the end-node lock. It then branches on the
 * engine's state. For state 0 it locates the engine executable and its start batch file, refuses
 * if a matching process is already running, starts the batch file, and throws STR_ENG_IN_STATR,
 * which its catch block answers with _ssAccRunEngine after a wait. For any other state it forwards
 * the request through _ssForwardRunEngRequest. _ssProcessRunEngineResponseFromEng runs on the
 * engine's node to record the running state and relay the outcome to the console.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

using SimSANs_v4_Common;

namespace SimSANs_v4_MgmtAgent
{
    public partial class SsClientNode : SsTreeNode
    {
        /// <summary>
        /// Sends an ACC reply for the run command on this node's own session, with NO_ERROR, reason
        /// 0 and no payload. runEngReq is not read here. Its caller invokes it from inside a catch
        /// block, so any exception thrown here leaves _ssProcessRunEngineRequest.
        /// </summary>
        private void _ssAccRunEngine(SsPacket srcCmnd, SsCmndStartStopEngine runEngReq)
        {
            MethodBase currMethodInfo = MethodBase.GetCurrentMethod();
            string failedMethod = currMethodInfo.Name;
            string funcName = "(" + failedMethod + ") >> ";

            bool lockTaken = false;

            try
            {
                UInt32 cmndId = srcCmnd.m_cmndId;
                UInt32 srcConnType = srcCmnd.m_connType;
                UInt32 conNodeId = srcCmnd.m_conClientId;
                UInt32 engNodeId = srcCmnd.m_engClientId;
                UInt32 cmndCode = srcCmnd.m_cmndCode;
                UInt32 cmndType = SsPacketDefs.ACC;
                UInt32 cmndSrc = srcCmnd.m_cmndSrc;
                UInt32 connType = 0;
                UInt32 reason = 0;

                // The reply's connection type is derived from the incoming one: 2 maps to 5, and
                // any other value, for example 3, throws before a packet is built or a lock is
                // taken.
                switch (srcConnType)
                {
                    case 2:
                        connType = 5;
                        break;
                    default:
                        throw new Exception("Unexpected connection type " + srcConnType);
                }

                // at this point, the user is allowed to request engine run
                SsPacket pktStartEngRunReqAcc = new SsPacket(cmndId, cmndCode, cmndType, connType, conNodeId, engNodeId, reason, cmndSrc);
                pktStartEngRunReqAcc.m_status = SsPacketDefs.NO_ERROR;
                pktStartEngRunReqAcc.m_reason = 0;
                pktStartEngRunReqAcc.m_payloadLen = 0;
                // m_payloadLen is set to 0 first, so the serialized packet is header only.
                pktStartEngRunReqAcc.m_setDataIntoBuff();

                lockTaken = m_sessCtrl.m_acquireCmndQueueAccessLock();
                if (lockTaken == true)
                {
                    // forward this packet to console
                    m_sessCtrl.m_startNewCmnd(pktStartEngRunReqAcc, m_socketSession);
                    m_mainWindow.m_writeLog("ACC run engine request from " + m_ipAddr.ToString() + ":" + m_port, 0);
                }
                m_sessCtrl.m_releaseCmndQueueAccessLock(lockTaken);

            }
            catch (Exception exp)
            {
                m_sessCtrl.m_releaseCmndQueueAccessLock(lockTaken);
                throw new Exception(funcName + exp.Message);
            }
        }
        /// <summary>
        /// Reports whether any running process named SimSANs_v4 was started from exactly this
        /// executable. With no such processes the loop never runs and the result is false.
        /// </summary>
        private bool _isEngineProcessRunning(string engFileNameFullPath)
        {
            // get running process for simsans
            Process[] procs = Process.GetProcessesByName("SimSANs_v4");

            // count engine based on file name
            int cntEng = 0;
            string fileFullPath;
            foreach (Process proc in procs)
            {
                // Module 0 is the process's main module, whose file path is compared in upper case
                // on both sides. Letter case therefore does not matter, but a copy of the program
                // in another folder is not counted.
                fileFullPath = proc.Modules[0].FileName;
                if (fileFullPath.ToUpper() == engFileNameFullPath.ToUpper())
                {
                    ++cntEng;
                }
            }

            // Any count of one or more means running; the exact count is not used.
            if (cntEng >= 1)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Uses the same packet construction as the pause forwarding: a new REQ packet reusing the
        /// incoming ids, literal connection type 6 and reason 15, and the run payload after the
        /// header. The packet is queued on the engine's session under that session's command-queue
        /// lock. Errors are rethrown with this method's name prefixed.
        /// </summary>
        private void _ssForwardRunEngRequest(SsPacket srcCmnd, SsCmndStartStopEngine runEngReq, SsClientNode myEngNode)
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

                SsPacket pktStartEngRunReq = new SsPacket(cmndId, cmndCode, cmndType, connType, conNodeId, engNodeId, reason, cmndSrc);
                int payloadOffset = SsPacketDefs.CMND_HDR_BASIC_SIZE_BYTE;
                int writableBytes = pktStartEngRunReq.m_xmitBuff.Length - payloadOffset;
                // The returned payload byte count sets m_payloadLen and extends m_xmitBuffLen past
                // the header.
                payloadSize = (uint)runEngReq.m_setDataIntoBuff(ref pktStartEngRunReq.m_xmitBuff, ref payloadOffset, ref writableBytes);
                pktStartEngRunReq.m_payloadLen = (uint)payloadSize;
                pktStartEngRunReq.m_xmitBuffLen += (int)payloadSize;
                pktStartEngRunReq.m_setDataIntoBuff();

                lockTaken = myEngNode.m_sessCtrl.m_acquireCmndQueueAccessLock();
                if (lockTaken == true)
                {
                    // forward this packet to engine
                    myEngNode.m_sessCtrl.m_startNewCmnd(pktStartEngRunReq, myEngNode.m_socketSession);
                    m_mainWindow.m_writeLog("Forward run engine request to " + myEngNode.m_ipAddr.ToString() + ":" + myEngNode.m_port, 0);
                }
                myEngNode.m_sessCtrl.m_releaseCmndQueueAccessLock(lockTaken);
            }
            catch (Exception exp)
            {
                myEngNode.m_sessCtrl.m_releaseCmndQueueAccessLock(lockTaken);
                throw new Exception(funcName + exp.Message);
            }
        }
        /// <summary>
        /// Runs on a console's node. Unlike pause and stop, a run request for an engine in state 0
        /// starts the engine process on this machine instead of being forwarded.
        /// </summary>
        private void _ssProcessRunEngineRequest(SsPacket cmndHdr, byte[] buff, int offset)
        {
            MethodBase currMethodInfo = MethodBase.GetCurrentMethod();
            string failedMethod = currMethodInfo.Name;
            string funcName = "(" + failedMethod + ") >> ";
            SsCmndStartStopEngine runEngReq = null;
            bool lockTaken = false;

            try
            {
                int payloadLen = (int)cmndHdr.m_payloadLen;
                int payloadOffset = offset + SsPacketDefs.CMND_HDR_BASIC_SIZE_BYTE;

                // make sure we received correct number of bytes
                if (payloadLen < SsPacketDefs.CMND_START_STOP_ENG_SIZE_BYTE)
                {
                    throw new Exception("wrong packet length (" + payloadLen + ")");
                }

                // make sure we fetch a complete packet from its buffer */
                if ((payloadOffset + payloadLen) > buff.Length)
                {
                    // Same bounds rule as the pause request: offset plus header plus payload must
                    // fit inside buff.
                    throw new Exception("incorrect offset value (" + payloadOffset + "," + payloadLen + "," + buff.Length + ")");
                }

                runEngReq = new SsCmndStartStopEngine();
                runEngReq.m_getDataFromBuff(buff, payloadOffset, payloadLen);
                m_mainWindow.m_writeLog("Received run engine request from console " + String.Format("{0,4:X}", cmndHdr.m_conClientId) + " to run engine " + String.Format("{0,4:X}", runEngReq.m_engineId), 0);

                // identify engine
                UInt32 conClientId = cmndHdr.m_conClientId;
                UInt32 engClientId = runEngReq.m_engineId;
                // Only this session's own console may make the request.
                if (conClientId != m_clientId)
                {
                    throw new Exception("Console " + String.Format("{0,4:X}", conClientId) + " does not match session console " + String.Format("{0,4:X}", m_clientId));
                }
                // The end-node lock covers the lookup and the launch steps below. Any throw before
                // the release, including the deliberate one after launching, skips that release
                // and relies on the catch block.
                lockTaken = m_mainWindow.m_acquireEndNodeAccessLock();
                SsTreeNode engList = m_mainWindow.ssGetEngineNodeList();
                SsClientNode e = null;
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
                        // State 0 takes the launch path; every other state is forwarded to the
                        // engine unchanged.
                        if (e.m_engState == 0)
                        {
                            // candidate engine was found, start launching configuration
                            string engFilePath = ".\\SimSANs_Engines\\" + e.m_engName + "\\SimSANs_v4.exe";
                            FileInfo engFile = new FileInfo(engFilePath);
                            if (engFile.Exists == false)
                            {
                                throw new Exception("Cannot find engine file " + engFilePath);
                            }

                            // also make sure start batch file exist
                            string batFile = ".\\Start_" + e.m_engName + ".bat";
                            FileInfo engBat = new FileInfo(batFile);
                            if (engBat.Exists == false)
                            {
                                throw new Exception("Cannot launch file " + batFile);
                            }

                            // see if the engine is running already
                            if (_isEngineProcessRunning(engFile.FullName) == true)
                            {
                                throw new Exception("Engine (" + engFilePath + ") was launched by other party");
                            }

                            /* prepare to launch simsans engine */
                            m_mainWindow.m_writeLog("Launching Engine (" + engFilePath + ")", 0);
                            // The batch file, not the executable, is what gets started. The
                            // process handle is not kept or waited on, and no exit event is
                            // requested.
                            Process engProcess = new Process();
                            engProcess.EnableRaisingEvents = false;
                            engProcess.StartInfo.FileName = batFile;
                            engProcess.Start();

                            // This throw marks the launch, not a failure: the catch block
                            // recognizes the exact STR_ENG_IN_STATR message and answers with an
                            // accept. It also skips the normal end-node release, which the catch
                            // performs instead.
                            throw new Exception(STR_ENG_IN_STATR);
                        }
                        else
                        {
                            // mgmt-agt concluded that engine is running, but we still forward request
                            _ssForwardRunEngRequest(cmndHdr, runEngReq, e);
                        }
                    }
                }
                m_mainWindow.m_releaseEndNodeAccessLock(lockTaken);
            }
            catch (Exception exp)
            {
                // Released before the wait below, so the end-node lock is not held during the
                // sleep.
                m_mainWindow.m_releaseEndNodeAccessLock(lockTaken);

                // if the engine is being launched, accept the request after a short wait
                if (exp.Message == STR_ENG_IN_STATR)
                {
                    // The accept is sent after a fixed 3000 ms wait on the handling thread,
                    // without checking whether the engine process came up.
                    Thread.Sleep(3000);
                    // Parsing comes before the launch, so runEngReq is normally set by the time
                    // this path is taken.
                    if (runEngReq != null)
                    {
                        _ssAccRunEngine(cmndHdr, runEngReq);
                    }
                }
                else
                {
                    // Every other failure becomes a log line and an error reply carrying the run
                    // command constant.
                    m_mainWindow.m_writeLog("Failure to execute engine run request from " + m_ipAddr.ToString() + ":" + m_port + ", reason: " + exp.Message, 0);
                    m_ssReturnCmndErrorStatus(cmndHdr, exp.Message, SsPacketDefs.RUN_ENG);
                }
            }
        }
        /// <summary>
        /// Runs on the engine's node for the engine's answer to a forwarded run. It mirrors the
        /// pause response handling, except that success sets ENGINE_STATE_RUNNING and the console
        /// updates are sent while the engine is in that state. Failures are only logged.
        /// </summary>
        private void _ssProcessRunEngineResponseFromEng(SsPacket cmndHdr, byte[] buff, int offset, string errMsg)
        {
            MethodBase currMethodInfo = MethodBase.GetCurrentMethod();
            string failedMethod = currMethodInfo.Name;
            string funcName = "(" + failedMethod + ") >> ";

            bool lockTaken = false;

            try
            {
                m_mainWindow.m_writeLog("Received run engine response from engine " + String.Format("{0,4:X}", cmndHdr.m_engClientId) + " to get back to console " + String.Format("{0,4:X}", cmndHdr.m_conClientId), 0);

                // identify engine
                UInt32 conClientId = cmndHdr.m_conClientId ;
                UInt32 engClientId = cmndHdr.m_engClientId;
                // The header's engine id must name this node, and this node must be an engine.
                if ((m_nodeType != NODE_TYPE_ENG) || (m_clientId != engClientId))
                {
                    throw new Exception("RUN_ENG response came to wrong node: nodeType " + m_nodeType + ", clientId " + m_clientId + ", engClientId " + engClientId);
                }

                lockTaken = m_mainWindow.m_acquireEndNodeAccessLock();
                if (cmndHdr.m_status == SsPacketDefs.NO_ERROR)
                {
                    m_engState = SsCmndGetClientInfoResp.ENGINE_STATE_RUNNING;
                }

                string engUpdatePktStr = "";

                SsTreeNode searchBase = m_mainWindow.ssGetConsoleNodeList();
                SsClientNode n = null;
                // In one pass, finds the first matching console and, while the engine counts as
                // running, sends the engine's details to every listed console node.
                foreach (SsClientNode node in searchBase.Nodes)
                {
                    if (n == null)
                    {
                        if (node.m_clientId == conClientId)
                        {
                            n = node;
                        }
                    }
                    if (m_engState == SsCmndGetClientInfoResp.ENGINE_STATE_RUNNING)
                    {
                        _ssPopulateEngineNode(this, node, ref engUpdatePktStr, false);
                    }
                }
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
                        // The console must still own this engine when the response arrives.
                        if (m_engOwnerId != conClientId)
                        {
                            throw new Exception("Engine was locked by other console " + String.Format("{0,4:X}", m_engOwnerId));
                        }
                        else
                        {
                            // Success is relayed as a generic accept; otherwise the engine's error
                            // text and the header's reason go back.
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
                m_mainWindow.m_writeLog("Failure to process run engine response from " + m_ipAddr.ToString() + ":" + m_port + ", reason: " + exp.Message, 0);
            }
        }
    }
}
