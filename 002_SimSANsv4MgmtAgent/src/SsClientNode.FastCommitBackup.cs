/*
 * Handles console requests that edit an engine's configuration files in place, and requests that
 * save or list backup copies of those files. Each handler reads its arguments from fields of the
 * request header and takes the end-node access lock. It then finds the target engine among the
 * main window's engine nodes by m_engClientId and refuses the request unless the sending console
 * (m_conClientId) owns that engine. The work itself happens on files under
 * .\SimSANs_Engines\<engine name> or .\BackupConfigs\<engine name>, both resolved against the
 * process working directory. On an exception the lock is released, the failure is logged and an
 * error status carrying a handler-specific code is returned.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Windows.Forms;
using System.Reflection;
using SimSANs_v4_Common;

namespace SimSANs_v4_MgmtAgent
{
    public partial class SsClientNode : SsTreeNode
    {
        /// <summary>
        /// Writes the WWN from the request into one free slot of one client line in the engine's
        /// device_&lt;port&gt;.conf. device_client_cnt gives how many client[i]= lines to scan. The
        /// first line whose leading field equals the requested port index is rebuilt field by field
        /// and written back, and the scan stops there.
        /// </summary>
        private void _ssProcessClientHostAddPortFastCommitRequest(SsPacket cmndHdr, byte[] buff, int offset)
        {
            MethodBase MB = MethodBase.GetCurrentMethod();
            String crMsg = "(" + MB.Name + ") >> ";
            int apiPort = ((int)(cmndHdr.m_reserved));
            int apiPortIndex = ((int)(cmndHdr.m_reserved_1));
            // Only the exact value 1 selects the first slot group (fields 1 to 4); any other value
            // selects the second group (fields 5 to 8).
            bool apiPortUseInit = ((cmndHdr.m_reserved_2 == 1u) ? (true) : (false));
            int apiPortIsFiber = ((int)(cmndHdr.m_reserved_3));
            int apiPortTcpPort = ((int)(cmndHdr.m_reserved_5));
            byte[] apiPortWwn = new byte[8];
            // Only the first 8 bytes of m_reserved_11 are used. This copy sits before the try
            // block, so an exception it throws is not handled by this method's catch.
            Array.Copy(cmndHdr.m_reserved_11, apiPortWwn, 8);
            String cmndMsgStr = "add init/tgt port to client";
            // Stays false until the lock call returns, so the catch passes the correct flag even
            // when the failure happens before the lock is taken.
            bool taken = false;
            try
            {
                int payloadLen = ((int)(cmndHdr.m_payloadLen));
                m_mainWindow.m_writeLog("Received " + cmndMsgStr
                        + " request from console "
                        + String.Format("{0,4:X}", (cmndHdr.m_conClientId)), 0);
                uint conClientId = cmndHdr.m_conClientId;
                uint engClientId = cmndHdr.m_engClientId;
                // Every path after this point, success or exception, hands this flag back to
                // m_releaseEndNodeAccessLock.
                taken = m_mainWindow.m_acquireEndNodeAccessLock();
                SsTreeNode engineNodeList = m_mainWindow.ssGetEngineNodeList();
                SsClientNode nodeFound = null;
                // Linear search by client id where the first match wins; the foreach casts every
                // child of the engine list to SsClientNode.
                foreach (SsClientNode nodeChk in engineNodeList.Nodes)
                {
                    if (nodeChk.m_clientId == engClientId)
                    {
                        nodeFound = nodeChk;
                        break;
                    }
                }
                if (nodeFound == null)
                {
                    throw new Exception("Unable to find requested engine");
                }
                else
                {
                    // A console may change only an engine whose m_engOwnerId is its own client id.
                    if (nodeFound.m_engOwnerId != conClientId)
                    {
                        throw new Exception("Engine was locked by other console");
                    }
                }
                // A request is refused with "Engine is paused" when m_engState equals 2.
                if (nodeFound.m_engState == 2u)
                {
                    throw new Exception("Engine is paused");
                }
                String engFolder = ".\\SimSANs_Engines\\"
                        + nodeFound.m_engName;
                DirectoryInfo engInfo = new DirectoryInfo(engFolder);
                if (!engInfo.Exists)
                {
                    throw new Exception("Cannot locate Engine " + nodeFound.m_engName
                            + " in agent server");
                }
                // The port number from the request picks the file, e.g. apiPort 3 gives
                // etc\device_3.conf inside the engine folder.
                String fileNameSrc = engFolder + "\\etc\\device_" + apiPort.ToString() + ".conf";
                FileInfo fileInfoSrc = new FileInfo(fileNameSrc);
                if (!fileInfoSrc.Exists)
                {
                    throw new Exception("Cannot locate file " + fileNameSrc);
                }
                bool engItemFound = false;
                String keyword = "device_client_cnt=";
                bool foundTag = false;
                String deviceConfCntStr = SsConst.ssGetStringValueFromFileByKeyword(fileNameSrc, keyword, ref foundTag);
                // Convert.ToInt32 throws on non-numeric text; that exception reaches the catch and
                // is reported as a failure.
                int deviceConfCnt = Convert.ToInt32(deviceConfCntStr);
                for (int ii = 0; ii < deviceConfCnt; ii++)
                {
                    keyword = "client[" + ii.ToString() + "]=";
                    foundTag = false;
                    String oldData = SsConst.ssGetStringValueFromFileByKeyword(fileNameSrc, keyword, ref foundTag);
                    String toChgLine = keyword + oldData;
                    String newData = keyword;
                    // Lines that are missing or have an empty value are skipped, as are lines with
                    // fewer than 9 '|' fields.
                    if ((foundTag != false) && (oldData != ""))
                    {
                        String[] oldDataArr = oldData.Split('|');
                        if (oldDataArr.Length >= 9)
                        {
                            // Field 0 holds the port index that the request's m_reserved_1 is
                            // matched against.
                            int port = Convert.ToInt32(oldDataArr[0]);
                            if (port == apiPortIndex)
                            {
                                // Guarantees at most one '-' slot is replaced, even when several
                                // slots in the chosen group are free.
                                bool updatedWwn = false;
                                for (int jj = 0; jj < oldDataArr.Length; jj++)
                                {
                                    // Fields 1 to 4 always get a trailing '|', since a line with
                                    // at least 9 fields always has more fields after them.
                                    if ((jj >= 1) && (jj <= 4))
                                    {
                                        // Example: "3|-|-|-|-|-|-|-|-" with apiPortIndex 3 and the
                                        // first group selected becomes "3|<wwn>|-|-|-|-|-|-|-",
                                        // with only field 1 replaced.
                                        if ((oldDataArr[jj] == "-") && (apiPortUseInit != false) && (updatedWwn == false))
                                        {
                                            newData += SsConst.ssWwnToString(apiPortWwn) + "|";
                                            updatedWwn = true;
                                        }
                                        else
                                        {
                                            newData += oldDataArr[jj] + "|";
                                        }
                                    }
                                    else if ((jj >= 5) && (jj <= 8))
                                    {
                                        // Same rule for the second group, but the separator is
                                        // added only when the field is not the last one, so the
                                        // rebuilt line keeps the original field count.
                                        if ((oldDataArr[jj] == "-") && (apiPortUseInit == false) && (updatedWwn == false))
                                        {
                                            newData += SsConst.ssWwnToString(apiPortWwn);
                                            updatedWwn = true;
                                            if (jj != (oldDataArr.Length - 1))
                                            {
                                                newData += "|";
                                            }
                                        }
                                        else
                                        {
                                            newData += oldDataArr[jj];
                                            if (jj != (oldDataArr.Length - 1))
                                            {
                                                newData += "|";
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Field 0 and any fields past index 8 are copied
                                        // unchanged.
                                        newData += oldDataArr[jj];
                                        if (jj != (oldDataArr.Length - 1))
                                        {
                                            newData += "|";
                                        }
                                    }
                                }
                                // The old line text and the rebuilt text are passed to
                                // ssModifyOneLineInFile. If the chosen group had no '-' slot, the
                                // line is rewritten with identical content and still counts as
                                // found.
                                SsConst.ssModifyOneLineInFile(fileNameSrc, toChgLine, newData);
                                engItemFound = true;
                                break;
                            }
                        }
                    }
                }
                // Reached when no client line carried the requested port index, including when
                // device_client_cnt is 0.
                if (engItemFound == false)
                {
                    throw new Exception("Unable to locate client("
                            + apiPortIndex + ") in file " + fileNameSrc);
                }
                // The acknowledgement is sent while the lock is still held and the file change is
                // already written.
                m_ssAccCmndGeneric(cmndHdr);
                m_mainWindow.m_releaseEndNodeAccessLock(taken);
            }
            catch (Exception ex)
            {
                m_mainWindow.m_releaseEndNodeAccessLock(taken);
                m_mainWindow.m_writeLog("Failure to execute " + cmndMsgStr
                        + " request from " + m_ipAddr.ToString() + ":"
                        + m_port + ", reason: " + ex.Message, 0);
                // Each handler passes its own code (22 here) along with the exception message.
                m_ssReturnCmndErrorStatus(cmndHdr, ex.Message, 22u);
            }
        }

        /// <summary>
        /// Adds a new io_gen[ioGenId] line with default values to host_&lt;hostId&gt;.conf and
        /// raises iogen_cnt by one.
        /// </summary>
        private void _ssProcessHostAddNewIoGenFastCommitRequest(SsPacket cmndHdr, byte[] buff, int offset)
        {
            MethodBase MB = MethodBase.GetCurrentMethod();
            String crMsg = "(" + MB.Name + ") >> ";
            int hostId = ((int)(cmndHdr.m_reserved));
            int ioGenId = ((int)(cmndHdr.m_reserved_1));
            String cmndMsgStr = "add new io generator";
            bool taken = false;
            try
            {
                int payloadLen = ((int)(cmndHdr.m_payloadLen));
                m_mainWindow.m_writeLog("Received " + cmndMsgStr
                        + " request from console "
                        + String.Format("{0,4:X}", (cmndHdr.m_conClientId)), 0);
                uint conClientId = cmndHdr.m_conClientId;
                uint engClientId = cmndHdr.m_engClientId;
                taken = m_mainWindow.m_acquireEndNodeAccessLock();
                SsTreeNode engineNodeList = m_mainWindow.ssGetEngineNodeList();
                SsClientNode nodeFound = null;
                foreach (SsClientNode nodeChk in engineNodeList.Nodes)
                {
                    if (nodeChk.m_clientId == engClientId)
                    {
                        nodeFound = nodeChk;
                        break;
                    }
                }
                if (nodeFound == null)
                {
                    throw new Exception("Unable to find requested engine");
                }
                else
                {
                    if (nodeFound.m_engOwnerId != conClientId)
                    {
                        throw new Exception("Engine was locked by other console");
                    }
                }
                if (nodeFound.m_engState == 2u)
                {
                    throw new Exception("Engine is paused");
                }
                String engFolder = ".\\SimSANs_Engines\\"
                        + nodeFound.m_engName;
                DirectoryInfo engInfo = new DirectoryInfo(engFolder);
                if (!engInfo.Exists)
                {
                    throw new Exception("Cannot locate Engine " + nodeFound.m_engName
                            + " in agent server");
                }
                String fileNameSrc = engFolder + "\\etc\\host_" + hostId.ToString() + ".conf";
                FileInfo fileInfoSrc = new FileInfo(fileNameSrc);
                if (!fileInfoSrc.Exists)
                {
                    throw new Exception("Cannot locate file " + fileNameSrc);
                }
                String keyword = "iogen_cnt=";
                bool foundTag = false;
                String iogenCntStr = SsConst.ssGetStringValueFromFileByKeyword(fileNameSrc, keyword, ref foundTag);
                // If iogen_cnt is not in the file, nothing is written, yet the command is still
                // acknowledged below.
                if (foundTag != false)
                {
                    int iogenCnt = Convert.ToInt32(iogenCntStr);
                    // New entries always start with '-' in field 0 and the fixed default fields
                    // shown.
                    String toInserLine = "io_gen[" + ioGenId.ToString() + "]=-|0|0|4|512|1|20|60|1|0|0";
                    // With no entries yet, the new line is anchored on the iogen_cnt= line itself;
                    // otherwise it is anchored on the entry just before ioGenId.
                    if (iogenCnt == 0)
                    {
                        SsConst.ssAddOneLineInFile(fileNameSrc, keyword, toInserLine);
                    }
                    else
                    {
                        // Example: iogen_cnt=2 and ioGenId 2 anchor on "io_gen[1]=", so the new
                        // line follows the last existing entry only when ids are numbered
                        // consecutively.
                        String tagLook = "io_gen[" + (ioGenId - 1).ToString() + "]=";
                        SsConst.ssAddOneLineInFile(fileNameSrc, tagLook, toInserLine);
                    }
                    // The exact text "iogen_cnt=N" is built to be replaced by "iogen_cnt=N+1",
                    // e.g. "iogen_cnt=2" becomes "iogen_cnt=3".
                    String keywordLook = "iogen_cnt=" + iogenCnt.ToString();
                    String keywordLook2 = "iogen_cnt=" + (iogenCnt + 1).ToString();
                    SsConst.ssModifyOneLineInFile(fileNameSrc, keywordLook, keywordLook2);
                }
                m_ssAccCmndGeneric(cmndHdr);
                m_mainWindow.m_releaseEndNodeAccessLock(taken);
            }
            catch (Exception ex)
            {
                m_mainWindow.m_releaseEndNodeAccessLock(taken);
                m_mainWindow.m_writeLog("Failure to execute " + cmndMsgStr
                        + " request from " + m_ipAddr.ToString() + ":"
                        + m_port + ", reason: " + ex.Message, 0);
                // Error code 23 identifies this handler's failures.
                m_ssReturnCmndErrorStatus(cmndHdr, ex.Message, 23u);
            }
        }

        /// <summary>
        /// Rewrites the io_gen[ioGenId] line in host_&lt;hostId&gt;.conf. Field 0 and fields 3 to 7
        /// are replaced with values carried in the request header, and the other fields are kept.
        /// </summary>
        private void _ssProcessIoGenAttrChangesFastCommitRequest(SsPacket cmndHdr, byte[] buff, int offset)
        {
            MethodBase MB = MethodBase.GetCurrentMethod();
            String crMsg = "(" + MB.Name + ") >> ";
            int hostId = ((int)(cmndHdr.m_reserved));
            int ioGenId = ((int)(cmndHdr.m_reserved_1));
            // Header fields 4 to 8 carry the new values; note that ioBase is written to field 6
            // and span to field 7.
            int blkSize = ((int)(cmndHdr.m_reserved_4));
            int qDepth = ((int)(cmndHdr.m_reserved_5));
            int ioSize = ((int)(cmndHdr.m_reserved_6));
            int span = ((int)(cmndHdr.m_reserved_7));
            int ioBase = ((int)(cmndHdr.m_reserved_8));
            byte[] portWwn = new byte[8];
            byte[] devWwn = new byte[8];
            // Only the first 8 bytes of each reserved array are copied; this happens before the
            // try block.
            Array.Copy(cmndHdr.m_reserved_11, portWwn, 8);
            Array.Copy(cmndHdr.m_reserved_12, devWwn, 8);
            String cmndMsgStr = "io generator attribute change";
            bool taken = false;
            try
            {
                int payloadLen = ((int)(cmndHdr.m_payloadLen));
                m_mainWindow.m_writeLog("Received " + cmndMsgStr
                        + " request from console "
                        + String.Format("{0,4:X}", (cmndHdr.m_conClientId)), 0);
                uint conClientId = cmndHdr.m_conClientId;
                uint engClientId = cmndHdr.m_engClientId;
                taken = m_mainWindow.m_acquireEndNodeAccessLock();
                SsTreeNode engineNodeList = m_mainWindow.ssGetEngineNodeList();
                SsClientNode nodeFound = null;
                foreach (SsClientNode nodeChk in engineNodeList.Nodes)
                {
                    if (nodeChk.m_clientId == engClientId)
                    {
                        nodeFound = nodeChk;
                        break;
                    }
                }
                if (nodeFound == null)
                {
                    throw new Exception("Unable to find requested engine");
                }
                else
                {
                    if (nodeFound.m_engOwnerId != conClientId)
                    {
                        throw new Exception("Engine was locked by other console");
                    }
                }
                if (nodeFound.m_engState == 2u)
                {
                    throw new Exception("Engine is paused");
                }
                String engFolder = ".\\SimSANs_Engines\\"
                        + nodeFound.m_engName;
                DirectoryInfo engInfo = new DirectoryInfo(engFolder);
                if (!engInfo.Exists)
                {
                    throw new Exception("Cannot locate Engine " + nodeFound.m_engName
                            + " in agent server");
                }
                String fileNameSrc = engFolder + "\\etc\\host_" + hostId.ToString() + ".conf";
                FileInfo fileInfoSrc = new FileInfo(fileNameSrc);
                if (!fileInfoSrc.Exists)
                {
                    throw new Exception("Cannot locate file " + fileNameSrc);
                }
                String keyword = "io_gen[" + ioGenId.ToString() + "]=";
                bool foundTag = false;
                // The whole value after "io_gen[n]=" is read so that the exact old line can be
                // matched for replacement.
                String ioGenData = SsConst.ssGetStringValueFromFileByKeyword(fileNameSrc, keyword, ref foundTag);
                String toChgLine = keyword + ioGenData;
                String newIoGenData = keyword;
                if ((foundTag != false) && (ioGenData != ""))
                {
                    String[] ioGenDataArr = ioGenData.Split('|');
                    // Example: old "-|0|0|4|512|1|20|60|1|0|0" with blkSize 8, qDepth 16, ioSize
                    // 1024, ioBase 0 and span 100 becomes "<portWwn>|0|0|8|16|1024|0|100|1|0|0".
                    for (int ind = 0; ind < ioGenDataArr.Length; ind++)
                    {
                        switch (ind)
                        {
                            // Cases 0 to 7 append their own '|' and use continue, which skips the
                            // separator step after the switch.
                            case 0:
                                newIoGenData += SsConst.ssWwnToString(portWwn) + "|";
                                continue;
                            case 1:
                                newIoGenData += ioGenDataArr[ind] + "|";
                                continue;
                            case 2:
                                newIoGenData += ioGenDataArr[ind] + "|";
                                continue;
                            case 3:
                                newIoGenData += (blkSize).ToString() + "|";
                                continue;
                            case 4:
                                newIoGenData += (qDepth).ToString() + "|";
                                continue;
                            case 5:
                                newIoGenData += (ioSize).ToString() + "|";
                                continue;
                            case 6:
                                newIoGenData += (ioBase).ToString() + "|";
                                continue;
                            case 7:
                                newIoGenData += (span).ToString() + "|";
                                continue;
                            // Cases 8 to 10 copy the old field and break out of the switch, so the
                            // shared separator step below decides whether a '|' follows.
                            case 8:
                                newIoGenData += ioGenDataArr[ind];
                                break;
                            case 9:
                                newIoGenData += ioGenDataArr[ind];
                                break;
                            case 10:
                                newIoGenData += ioGenDataArr[ind];
                                break;
                            // Fields past index 10 are dropped from the rebuilt line.
                            default:
                                continue;
                        }
                        // Adds '|' after fields 8 and 9 only. A line with exactly 9 or 10 fields
                        // therefore ends with a trailing '|'.
                        if (ind != 10)
                        {
                            newIoGenData += "|";
                        }
                    }
                    // Logs the old and new field text before the file is changed.
                    m_mainWindow.m_writeLog("ioGenData(" + ioGenData + ") newIoGenData(" + newIoGenData, 0);
                    SsConst.ssModifyOneLineInFile(fileNameSrc, toChgLine, newIoGenData);
                }
                else
                {
                    // Reached when the entry is missing or has an empty value; the file is left
                    // untouched.
                    throw new Exception("Unable to locate iogen["
                            + ioGenId + "] in file " + fileNameSrc);
                }
                m_ssAccCmndGeneric(cmndHdr);
                m_mainWindow.m_releaseEndNodeAccessLock(taken);
            }
            catch (Exception ex)
            {
                m_mainWindow.m_releaseEndNodeAccessLock(taken);
                m_mainWindow.m_writeLog("Failure to execute " + cmndMsgStr
                        + " request from " + m_ipAddr.ToString() + ":"
                        + m_port + ", reason: " + ex.Message, 0);
                m_ssReturnCmndErrorStatus(cmndHdr, ex.Message, 24u);
            }
        }

        /// <summary>
        /// Replaces the value of scsi_queue_depth= in host_&lt;hostId&gt;.conf with the depth from
        /// m_reserved_1.
        /// </summary>
        private void _ssProcessHostChangeQueDepthFastCommitRequest(SsPacket cmndHdr, byte[] buff, int offset)
        {
            MethodBase MB = MethodBase.GetCurrentMethod();
            String crMsg = "(" + MB.Name + ") >> ";
            int hostId = ((int)(cmndHdr.m_reserved));
            int qdepth = ((int)(cmndHdr.m_reserved_1));
            String cmndMsgStr = "host change qdepth";
            bool taken = false;
            try
            {
                int payloadLen = ((int)(cmndHdr.m_payloadLen));
                m_mainWindow.m_writeLog("Received " + cmndMsgStr
                        + " request from console "
                        + String.Format("{0,4:X}", (cmndHdr.m_conClientId)), 0);
                uint conClientId = cmndHdr.m_conClientId;
                uint engClientId = cmndHdr.m_engClientId;
                taken = m_mainWindow.m_acquireEndNodeAccessLock();
                SsTreeNode engineNodeList = m_mainWindow.ssGetEngineNodeList();
                SsClientNode nodeFound = null;
                foreach (SsClientNode nodeChk in engineNodeList.Nodes)
                {
                    if (nodeChk.m_clientId == engClientId)
                    {
                        nodeFound = nodeChk;
                        break;
                    }
                }
                if (nodeFound == null)
                {
                    throw new Exception("Unable to find requested engine");
                }
                else
                {
                    if (nodeFound.m_engOwnerId != conClientId)
                    {
                        throw new Exception("Engine was locked by other console");
                    }
                }
                if (nodeFound.m_engState == 2u)
                {
                    throw new Exception("Engine is paused");
                }
                String engFolder = ".\\SimSANs_Engines\\"
                        + nodeFound.m_engName;
                DirectoryInfo engInfo = new DirectoryInfo(engFolder);
                if (!engInfo.Exists)
                {
                    throw new Exception("Cannot locate Engine " + nodeFound.m_engName
                            + " in agent server");
                }
                String fileNameSrc = engFolder + "\\etc\\host_" + hostId.ToString() + ".conf";
                FileInfo fileInfoSrc = new FileInfo(fileNameSrc);
                if (!fileInfoSrc.Exists)
                {
                    throw new Exception("Cannot locate file " + fileNameSrc);
                }
                String keyword = "scsi_queue_depth=";
                bool foundTag = false;
                String oldQd = SsConst.ssGetStringValueFromFileByKeyword(fileNameSrc, keyword, ref foundTag);
                // A file without the key is left unchanged, and the command is still acknowledged.
                if (foundTag != false)
                {
                    String toChgLine = keyword + oldQd;
                    // Example: "scsi_queue_depth=32" with qdepth 64 becomes "scsi_queue_depth=64".
                    String newQd = keyword + qdepth.ToString();
                    SsConst.ssModifyOneLineInFile(fileNameSrc, toChgLine, newQd);
                }
                m_ssAccCmndGeneric(cmndHdr);
                m_mainWindow.m_releaseEndNodeAccessLock(taken);
            }
            catch (Exception ex)
            {
                m_mainWindow.m_releaseEndNodeAccessLock(taken);
                m_mainWindow.m_writeLog("Failure to execute " + cmndMsgStr
                        + " request from " + m_ipAddr.ToString() + ":"
                        + m_port + ", reason: " + ex.Message, 0);
                m_ssReturnCmndErrorStatus(cmndHdr, ex.Message, 25u);
            }
        }

        /// <summary>
        /// Copies an engine's etc files and its top-level .ned and .ini files into a new folder
        /// .\BackupConfigs\&lt;engine name&gt;\&lt;backup name&gt;. The backup name comes from the
        /// request header.
        /// </summary>
        private void _ssProcessSaveBackupConfigRequest(SsPacket cmndHdr, byte[] buff, int offset)
        {
            MethodBase MB = MethodBase.GetCurrentMethod();
            String crMsg = "(" + MB.Name + ") >> ";
            // The name's length is taken from m_reserved_10 and its bytes from m_dummyName. A zero
            // or negative length leaves the name empty, and an empty name is rejected further
            // down.
            int nameLen = (int)(cmndHdr.m_reserved_10);
            String backupCfgName = "";
            if (nameLen > 0)
            {
                backupCfgName = SsConst.ssByteArrayToString(cmndHdr.m_dummyName, nameLen);
            }
            String cmndMsgStr = "save backup config";
            bool ownerLocked = false;
            try
            {
                int payloadLen = ((int)(cmndHdr.m_payloadLen));
                m_mainWindow.m_writeLog("Received " + cmndMsgStr + " request from console "
                                        + String.Format("{0,4:X}", (cmndHdr.m_conClientId)), 0);
                uint conClientId = cmndHdr.m_conClientId;
                uint engClientId = cmndHdr.m_engClientId;
                // This handler checks ownership but, unlike the edit handlers, does not refuse an
                // engine whose m_engState is 2.
                ownerLocked = m_mainWindow.m_acquireEndNodeAccessLock();
                SsTreeNode engineNodeList = m_mainWindow.ssGetEngineNodeList();
                SsClientNode nodeFound = null;
                foreach (SsClientNode nodeChk in engineNodeList.Nodes)
                {
                    if (nodeChk.m_clientId == engClientId)
                    {
                        nodeFound = nodeChk;
                        break;
                    }
                }
                if (nodeFound == null)
                {
                    throw new Exception("Unable to find requested engine");
                }
                else
                {
                    if(nodeFound.m_engOwnerId != conClientId)
                    {
                        throw new Exception("Engine was locked by other console");
                    }
                }
                String engFolder = ".\\SimSANs_Engines\\" + nodeFound.m_engName;
                DirectoryInfo engInfo = new DirectoryInfo(engFolder);
                if (!engInfo.Exists)
                {
                    throw new Exception("Cannot locate Engine " + nodeFound.m_engName + " in agent server");
                }
                String fullEtcDir = engFolder + "\\etc";
                if (!Directory.Exists(fullEtcDir))
                {
                    throw new Exception("Unable to locate etc directory");
                }
                // An engine folder without SimSANs_v4.exe is refused, even when its etc folder
                // exists.
                String fullExeFile = engFolder + "\\SimSANs_v4.exe";
                if (!File.Exists(fullExeFile))
                {
                    throw new Exception("Engine (" + engFolder + ") folder seems empty");
                }
                // The backup root is created before the name is validated, so even a request
                // rejected for its name can leave this folder behind.
                String fullBackupRootDir = ".\\BackupConfigs";
                if (!Directory.Exists(fullBackupRootDir))
                {
                    Directory.CreateDirectory(fullBackupRootDir);
                }
                if (backupCfgName == "")
                {
                    throw new Exception("Invalid backup config name");
                }
                String fullBackupEngDir = fullBackupRootDir + "\\" + nodeFound.m_engName;
                String fullBackupThisDir = fullBackupEngDir
                                         + "\\" + backupCfgName;    // must not exist yet
                // The engine's backup folder is resolved to an absolute path ending in one
                // separator, so the containment test below works on whole path segments.
                String backupEngBase = Path.GetFullPath(fullBackupEngDir)
                                           .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar)
                                       + Path.DirectorySeparatorChar;
                // Rejects names that resolve outside the engine's backup folder. For example,
                // "..\x" resolves beside it, and "." resolves to the base without its trailing
                // separator, so both fail StartsWith.
                if (!Path.GetFullPath(fullBackupThisDir).StartsWith(backupEngBase, StringComparison.OrdinalIgnoreCase))
                {
                    throw new Exception("Invalid backup config name");
                }
                // An existing backup of the same name is never overwritten.
                if (Directory.Exists(fullBackupThisDir))
                {
                    throw new Exception("backup config folder [" + fullBackupThisDir + "] already exists");
                }
                // The folder is created before any copy. An exception part-way through leaves it
                // in place, and a later request with the same name is then refused by the check
                // above.
                Directory.CreateDirectory(fullBackupThisDir);
                // copy files under etc folder to backup config folder/etc folder
                String backupEtcDir = fullBackupThisDir + "\\etc";
                Directory.CreateDirectory(backupEtcDir);
                // Directory.GetFiles without a search option lists only the files directly in etc;
                // subfolders are not copied.
                String[] filesInEtc = Directory.GetFiles(fullEtcDir);
                foreach (String etcFileName in filesInEtc)
                {
                    String etcFile = Path.GetFileName(etcFileName);
                    String etcDestFile = Path.Combine(backupEtcDir, etcFile);
                    // Overwrite is allowed, although the destination folder was just created and
                    // starts out empty.
                    File.Copy(etcFileName,etcDestFile, true);
                }
                // copy ned files under engine folder
                String[] nedFiles = Directory.GetFiles(engFolder, "*.ned");
                foreach (String srcNedFile in nedFiles)
                {
                    String nedFile = Path.GetFileName(srcNedFile);
                    String nedDestFile = Path.Combine(fullBackupThisDir, nedFile);
                    File.Copy(srcNedFile, nedDestFile, true);
                }
                // copy ini files under engine folder
                String[] iniFiles = Directory.GetFiles(engFolder, "*.ini");
                foreach(String srcIniFile in iniFiles)
                {
                    String iniFile = Path.GetFileName(srcIniFile);
                    String iniDestFile = Path.Combine(fullBackupThisDir, iniFile);
                    File.Copy(srcIniFile, iniDestFile, true);
                }

                // The acknowledgement goes out only after every copy has succeeded.
                m_ssAccCmndGeneric(cmndHdr);
                m_mainWindow.m_releaseEndNodeAccessLock(ownerLocked);
            }
            catch (Exception ex)
            {
                m_mainWindow.m_releaseEndNodeAccessLock(ownerLocked);
                m_mainWindow.m_writeLog("Failure to execute " + cmndMsgStr
                        + " request from " + m_ipAddr.ToString() + ":"
                        + m_port + ", reason: " + ex.Message, 0);
                m_ssReturnCmndErrorStatus(cmndHdr, ex.Message, 30u);
            }
        }

        /// <summary>
        /// Replies with the names of the backup folders stored under .\BackupConfigs\&lt;engine
        /// name&gt;. The reply is a new packet that carries the serialized list, instead of the
        /// generic acknowledgement.
        /// </summary>
        private void _ssProcessLoadBackupConfigListRequest(SsPacket cmndHdr, byte[] buff, int offset)
        {
            MethodBase MB = MethodBase.GetCurrentMethod();
            String crMsg = "(" + MB.Name + ") >> ";
            String cmndMsgStr = "load backup config list";
            // Both flags start false so the catch can release whichever locks were actually taken.
            bool ownerLocked = false, cmndQLocked = false;
            try
            {
                int payloadLen = ((int)(cmndHdr.m_payloadLen));
                m_mainWindow.m_writeLog("Received " + cmndMsgStr + " request from console "
                                        + String.Format("{0,4:X}", (cmndHdr.m_conClientId)), 0);
                uint conClientId = cmndHdr.m_conClientId;
                uint engClientId = cmndHdr.m_engClientId;
                ownerLocked = m_mainWindow.m_acquireEndNodeAccessLock();
                SsTreeNode engineNodeList = m_mainWindow.ssGetEngineNodeList();
                SsClientNode nodeFound = null;
                foreach (SsClientNode nodeChk in engineNodeList.Nodes)
                {
                    if (nodeChk.m_clientId == engClientId)
                    {
                        nodeFound = nodeChk;
                        break;
                    }
                }
                if (nodeFound == null)
                {
                    throw new Exception("Unable to find requested engine");
                }
                else
                {
                    if (nodeFound.m_engOwnerId != conClientId)
                    {
                        throw new Exception("Engine was locked by other console");
                    }
                }
                String engFolder = ".\\SimSANs_Engines\\" + nodeFound.m_engName;
                DirectoryInfo engInfo = new DirectoryInfo(engFolder);
                if (!engInfo.Exists)
                {
                    throw new Exception("Cannot locate Engine " + nodeFound.m_engName + " in agent server");
                }
                // The reply reuses the request's command id, code, client ids and source, with the
                // other constructor values passed exactly as shown.
                SsPacket cmndHdrAdd = new SsPacket(
                    cmndHdr.m_cmndId,
                    cmndHdr.m_cmndCode,
                    2u,
                    5u,
                    cmndHdr.m_conClientId,
                    cmndHdr.m_engClientId,
                    (uint)0,
                    cmndHdr.m_cmndSrc);
                int tmpLen = 0;
                // The capacity handed to the serializer is the transmit buffer length less 168
                // bytes.
                int leftSize = ((int)(cmndHdrAdd.m_xmitBuff.Length)) - 168;
                SsLoadBackupConfigs loadBackupConfigs = new SsLoadBackupConfigs();
                // find config folders under backup root directory
                String backupRootDir = ".\\BackupConfigs";
                // Unlike the save handler, this one does not create a missing root folder; it
                // reports it as a failure.
                if (!Directory.Exists(backupRootDir))
                {
                    throw new Exception("Missing BackupConfigs root folder");
                }
                // find engine folder under backup root folder (check folder name with engine name)
                String backupEngDir = backupRootDir + "\\" + nodeFound.m_engName;
                if (!Directory.Exists(backupEngDir))
                {
                    throw new Exception("Missing BackupConfigs engine folder for Engine("
                                        + nodeFound.m_engName + ")");
                }
                int configCount = 0;
                // Each subfolder becomes one entry, in the order Directory.GetDirectories returns
                // them; files in this folder are ignored.
                String[] cfgDirs = Directory.GetDirectories(backupEngDir);
                foreach (String cfgDir in cfgDirs)
                {
                    String configName = Path.GetFileName(cfgDir);
                    SsBackConfigEntry bakCfg = new SsBackConfigEntry();
                    // Names longer than 64 characters are cut to 64, and only that many elements
                    // of the converted bytes are copied into m_name.
                    bakCfg.m_nameLen = (uint)((configName.Length > 64) ?
                        64 : configName.Length);
                    Array.Copy(SsConst.ssStringToByteArray(configName),
                               bakCfg.m_name, (long)bakCfg.m_nameLen);
                    loadBackupConfigs.m_bakConfs.Add(bakCfg);
                    configCount++;
                }
                loadBackupConfigs.m_bakConfCnt = (uint)(configCount);
                // Each entry is counted as 72 bytes, e.g. 3 backup folders give m_bakConfCnt 3 and
                // m_payloadSize 216.
                loadBackupConfigs.m_payloadSize = (uint)(configCount * 72);
                // The serializer writes the list into the reply buffer, updating its length and
                // remaining space. Its return value becomes the payload length.
                tmpLen = loadBackupConfigs.m_setDataIntoBuff(ref cmndHdrAdd.m_xmitBuff,
                                                             ref cmndHdrAdd.m_xmitBuffLen, ref leftSize);
                cmndHdrAdd.m_status = 0;
                cmndHdrAdd.m_reason = 0;
                cmndHdrAdd.m_payloadLen = (uint)(tmpLen);
                // The header is written into the buffer only after m_payloadLen has been set, so
                // the serialized header carries the final payload size.
                cmndHdrAdd.m_setDataIntoBuff();
                // The reply is queued only when the command-queue lock is obtained; otherwise no
                // reply is sent and no error is returned.
                cmndQLocked = m_sessCtrl.m_acquireCmndQueueAccessLock();
                if (cmndQLocked == true)
                {
                    m_sessCtrl.m_startNewCmnd(cmndHdrAdd, m_socketSession);
                    m_mainWindow.m_writeLog("ACC command " + cmndHdr.m_cmndCode, 0);
                }
                // The queue lock is released before the end-node lock, and the catch keeps that
                // same order.
                m_sessCtrl.m_releaseCmndQueueAccessLock(cmndQLocked);
                m_mainWindow.m_releaseEndNodeAccessLock(ownerLocked);
            }
            catch (Exception ex)
            {
                m_sessCtrl.m_releaseCmndQueueAccessLock(cmndQLocked);
                m_mainWindow.m_releaseEndNodeAccessLock(ownerLocked);
                m_mainWindow.m_writeLog("Failure to execute " + cmndMsgStr
                        + " request from " + m_ipAddr.ToString() + ":"
                        + m_port + ", reason: " + ex.Message, 0);
                // Error code 28 identifies this handler's failures; any exception from the folder
                // scan or the serialization ends here.
                m_ssReturnCmndErrorStatus(cmndHdr, ex.Message, 28u);
            }
        }
    }
}
