/*
 * Two helpers for command handling: one pulls the error text out of an error-status response
 * payload, and the other copies a received command into a new packet and queues it on another
 * node's session.
 */
using System;
using System.Net.Sockets;
using System.Reflection;

using SimSANs_v4_Common;

namespace SimSANs_v4_MgmtAgent
{
    public partial class SsClientNode : SsTreeNode
    {
        /// <summary>
        /// Never throws: any failed check or parse error is returned as the message itself,
        /// prefixed with this method's name. The checks require the payload and maxLen to reach the
        /// minimum error-status size, non-zero buffer and string lengths, a string no longer than
        /// its buffer, and maxLen covering the minimum plus the buffer length. For example, with a
        /// 40-byte message buffer, maxLen must be at least CMND_ERR_STATUS_MIN_SIZE_BYTE plus 40.
        /// </summary>
        private string _ssGetErrMsgFromRespPkt(byte[] buff, int offset, int maxLen, SsPacket cmndHdr)
        {
            MethodBase currMethodInfo = MethodBase.GetCurrentMethod();
            string failedMethod = currMethodInfo.Name;
            string funcName = "(" + failedMethod + ") >> ";
            string errMsg = "";

            try
            {
                if (cmndHdr.m_payloadLen < SsPacketDefs.CMND_ERR_STATUS_MIN_SIZE_BYTE)
                {
                    throw new Exception("Invalid cmnd payload size " + cmndHdr.m_payloadLen);
                }

                if (maxLen < SsPacketDefs.CMND_ERR_STATUS_MIN_SIZE_BYTE)
                {
                    throw new Exception("Invalid buffer length " + maxLen);
                }

                SsCmndErrorStatus errResp = new SsCmndErrorStatus();
                // Parsing happens before the length checks below, so those checks work on the
                // values it read from buff.
                errResp.m_getDataFromBuff(buff, offset, maxLen);
                if ((errResp.m_errMsgBufLen == 0) || (errResp.m_errMsgStrLen == 0))
                {
                    throw new Exception("Empty error message (" + errResp.m_errMsgBufLen + ", " + errResp.m_errMsgStrLen + ")");
                }
                if (errResp.m_errMsgStrLen > errResp.m_errMsgBufLen)
                {
                    throw new Exception("Invalid error message size (" + errResp.m_errMsgBufLen + ", " + errResp.m_errMsgStrLen + ")");
                }
                if (maxLen < (SsPacketDefs.CMND_ERR_STATUS_MIN_SIZE_BYTE + errResp.m_errMsgBufLen))
                {
                    throw new Exception("Invalid buffer length (" + maxLen + ", " + errResp.m_errMsgBufLen + ")");
                }

                errMsg = errResp.m_errMsg;
            }
            catch (Exception exp)
            {
                errMsg = funcName + exp.Message;
            }

            return errMsg;
        }
        private void _ssCopyAndForwardCmnd(SsPacket srcPkt, byte[] buff, int offset, SsClientNode xmitNode)
        {
            MethodBase currMethodInfo = MethodBase.GetCurrentMethod();
            string failedMethod = currMethodInfo.Name;
            string funcName = "(" + failedMethod + ") >> ";
            bool lockTaken = false;

            try
            {
                // forward packet
                SsPacket pktFwdCopyResp = new SsPacket();
                // The payload is read from just past the header of the command at offset, and
                // m_setFwdBuff builds the outgoing buffer from srcPkt and that data.
                pktFwdCopyResp.m_setFwdBuff(srcPkt, buff, (offset + SsPacketDefs.CMND_HDR_BASIC_SIZE_BYTE));
                // The packet is queued only if xmitNode's command-queue lock was obtained. On
                // failure, the catch releases according to the flag as it stood and rethrows with
                // this method's name.
                lockTaken = xmitNode.m_sessCtrl.m_acquireCmndQueueAccessLock();
                if (lockTaken == true)
                {
                    xmitNode.m_sessCtrl.m_startNewCmnd(pktFwdCopyResp, xmitNode.m_socketSession);
                    m_mainWindow.m_writeLog("Forward command to " + xmitNode.m_ipAddr.ToString() + ":" + xmitNode.m_port, 0);
                }
                xmitNode.m_sessCtrl.m_releaseCmndQueueAccessLock(lockTaken);
            }
            catch (Exception exp)
            {
                xmitNode.m_sessCtrl.m_releaseCmndQueueAccessLock(lockTaken);
                throw new Exception(funcName + exp.Message);
            }
        }
    }
}
