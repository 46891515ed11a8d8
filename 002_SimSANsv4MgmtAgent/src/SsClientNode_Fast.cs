/*
 * Handles console commands aimed at one simulation engine: saving engine data, starting or
 * stopping a trace, and "fast commit" edits that rewrite single lines of an engine's host_N.conf
 * or device_N.conf in place. Each handler takes the end-node access lock and finds the target
 * engine by client id in the main window's engine node list. It then checks the engine, acts, and
 * replies with m_ssAccCmndGeneric; trace requests are forwarded to the engine instead. Any
 * exception is caught in the same method, which releases the lock, logs the sender's address and
 * reason, and replies through m_ssReturnCmndErrorStatus with a per-command error code. Fast-commit
 * handlers read their arguments from the header's reserved fields, not the payload, and edit text
 * lines shaped like keyword=field|field|....
 */
using System;
using System.IO;
using System.Reflection;

using SimSANs_v4_Common;

namespace SimSANs_v4_MgmtAgent
{
    public partial class SsClientNode : SsTreeNode
    {
        ///////////////////////////////////////////////////
        // save engine 
        ///////////////////////////////////////////////////
        private void _ssProcessSaveEngRequest(SsPacket cmndHdr, byte[] buff, int offset)
        {
            MethodBase m = MethodBase.GetCurrentMethod();
            string s = "(" + m.Name + ") >> ";

            // The parsed header stays null until the payload is read. lckStatus stays false until
            // the lock call returns, so when a failure happens before the lock is taken, the catch
            // block passes false to the release call.
            SsLoadSaveEngineInfoHeader loadSaveEngInfoHdr = null;
            bool lckStatus = false;

            try
            {
                // The save request header is only parsed when the payload is at least 96 bytes;
                // shorter payloads are rejected before any buffer access.
                int payloadLen = (int)cmndHdr.m_payloadLen;
                int startPos = 0 + offset;

                if (payloadLen < 96)
                {
                    throw new Exception("wrong packet length (" + payloadLen + ")");
                }
                // The payload is read from 168 bytes past offset, and the whole payload must fit
                // in the buffer. For example, offset 0 and payloadLen 96 need a buffer of at least
                // 264 bytes, or the bounds check throws.
                startPos += 168;
                if ((startPos + payloadLen) > buff.Length)
                {
                    throw new Exception("incorrect offset value (" + startPos + "," + payloadLen + "," + buff.Length + ")");
                }

                loadSaveEngInfoHdr = new SsLoadSaveEngineInfoHeader();
                // Parsing is limited to the checked region starting at startPos and running
                // payloadLen bytes.
                loadSaveEngInfoHdr.m_getDataFromBuff(buff, startPos, payloadLen);

                m_mainWindow.m_writeLog("Received save engine request from console "
                                        + String.Format("{0,4:X}", cmndHdr.m_conClientId)
                                        + " to save engine " + String.Format("{0,4:X}", loadSaveEngInfoHdr.m_engineId),
                                        0);
                // find target engine
                uint conClntId = cmndHdr.m_conClientId;
                // Here the target engine id comes from the parsed payload; the other handlers in
                // this class take it from the header's m_engClientId instead.
                uint tgtEngClntId = loadSaveEngInfoHdr.m_engineId;

                // The lock is held across the engine lookup and all file work that follows. It is
                // released as the last step of the try block, or in the catch block on failure.
                lckStatus = m_mainWindow.m_acquireEndNodeAccessLock();
                SsTreeNode clntList = m_mainWindow.ssGetEngineNodeList();
                SsClientNode engClntTarget = null;
                // Linear scan in which the first child whose m_clientId matches wins. Each child
                // is cast to SsClientNode, so a child of another type throws InvalidCastException
                // and ends in the catch block.
                foreach (SsClientNode clnt in clntList.Nodes)
                {
                    if (clnt.m_clientId == tgtEngClntId)
                    {
                        engClntTarget = clnt;
                        break;
                    }
                }

                // Unlike the trace and fast-commit handlers, this one makes no owner check and no
                // engine state check once the engine is found.
                if (engClntTarget == null)
                {
                    throw new Exception("Unable to find requested engine");
                }

                // The relative path is resolved against the process's current directory; an engine
                // named e1 maps to .\SimSANs_Engines\e1, which must already exist.
                string engWorkDir = @".\SimSANs_Engines" + "\\" + engClntTarget.m_engName;
                DirectoryInfo engWorkDirInfo = new DirectoryInfo(engWorkDir);
                if (engWorkDirInfo.Exists == false)
                {
                    throw new Exception("Cannot locate Engine " + engClntTarget.m_engName + " in agent server");
                }

                // save vsan data
                if ((loadSaveEngInfoHdr.m_reqFlags & 8u) > 0)
                {
                    // The flag bits are tested in the order 8, 16, 512, and the branches are
                    // chained with else-if, so only the first set bit is acted on. Flags 0x18 save
                    // VSAN data only; the switch branch is skipped.
                    string configFile = engWorkDir + @"\etc\vsans.conf";
                    m_mainWindow.m_writeLog("Request saving VSAN data", 0);

                    __saveVsanData(loadSaveEngInfoHdr, engWorkDir, configFile);
                }
                // save san switch data
                else if ((loadSaveEngInfoHdr.m_reqFlags & 16u) > 0)
                {
                    // (1) config data file for switch
                    m_mainWindow.m_writeLog("Request to saving SAN Switch data", 0);
                    // The switch branch passes the etc directory, ending in a backslash, rather
                    // than a single file, together with the engine's .ned file path.
                    string switchConfDir = engWorkDir + @"\etc\";
                    // (2) ned file 
                    // engWorkDir must be "simsanv4/SimSANs_Engines/engine name"
                    string nedFile = engWorkDir + @"\SimSANs_v4.ned";

                    __saveSanSwData(loadSaveEngInfoHdr,
                                    switchConfDir,
                                    nedFile);

                }
                // save node data
                else if ((loadSaveEngInfoHdr.m_reqFlags & 512u) > 0)
                {
                    // (1) config data files for host & storage devices
                    m_mainWindow.m_writeLog("Request to saving SAN Node data", 0);
                    // The node branch gets the same etc directory and .ned path as the switch
                    // branch; only the helper called differs.
                    string nodeConfDir = engWorkDir + @"\etc\";
                    // (2) ned file 
                    // engWorkDir must be "simsanv4/SimSANs_Engines/engine name"
                    string nedFile = engWorkDir + @"\SimSANs_v4.ned";

                    __saveNodeData(loadSaveEngInfoHdr,
                                    nodeConfDir,
                                    nedFile);
                }

                // The flags are logged whatever branch ran. If none of bits 8, 16 or 512 is set,
                // nothing is saved and the command is still accepted below.
                m_mainWindow.m_writeLog("saveEngReq flags = "
                                        + loadSaveEngInfoHdr.m_reqFlags.ToString("X8"),
                                        0);

                // The acknowledgement is sent while the lock is still held, and the release comes
                // after it.
                m_ssAccCmndGeneric(cmndHdr);
                m_mainWindow.m_releaseEndNodeAccessLock(lckStatus);

            }
            catch (Exception e)
            {
                // This release covers every failure after the lock was taken, including exceptions
                // thrown inside the save helpers.
                m_mainWindow.m_releaseEndNodeAccessLock(lckStatus);
                m_mainWindow.m_writeLog("Failure to execute save engine request from "
                                        + m_ipAddr.ToString() + ":" + m_port
                                        + ", reason: " + e.Message,
                                        0);
                // Error code 10 marks save-engine failures in the reply to the console.
                m_ssReturnCmndErrorStatus(cmndHdr, e.Message, 10u);
            }
        }

        ///////////////////////////////////////////////////
        // start/stop trace 
        ///////////////////////////////////////////////////
        private void _ssProcessStartStopTraceRequest(SsPacket cmndHdr,
                                                    byte[] buff, int offset,
                                                    bool start)
        {
            MethodBase m = MethodBase.GetCurrentMethod();
            string s = "(" + m.Name + ") >> ";

            SsStartStopTrace startStopTrace = null;
            string opName;
            // opName only changes log text; the error code chosen in the catch block depends on
            // start directly.
            if (start)
            {
                opName = "start";
            }
            else
            {
                opName = "stop";
            }
            bool lckStatus = false;

            try
            {
                int payloadLen = (int)cmndHdr.m_payloadLen;
                int startPos = 0 + offset;
                m_mainWindow.m_writeLog("buff.length(" + buff.Length + "), offset(" + offset + "), lefLen(" + payloadLen + ")",
                                        0);
                // The minimum payload here is 32 bytes; the 168-byte start offset and the
                // fit-in-buffer check are the same as in the save handler.
                if (payloadLen < 32)
                {
                    throw new Exception("wrong packet length (" + payloadLen + ")");
                }
                startPos += 168;
                if ((startPos + payloadLen) > buff.Length)
                {
                    throw new Exception("incorrect offset value (" + startPos + "," + payloadLen + "," + buff.Length + ")");
                }

                startStopTrace = new SsStartStopTrace();
                startStopTrace.m_getDataFromBuff(buff, startPos, payloadLen);

                m_mainWindow.m_writeLog("Received " + opName + " trace request from console "
                                        + String.Format("{0,4:X}", cmndHdr.m_conClientId)
                                        + " to run engine " + String.Format("{0,4:X}", cmndHdr.m_engClientId),
                                        0);
                // find target engine
                uint conClntId = cmndHdr.m_conClientId;
                // The target engine id comes from the header, not from the parsed trace payload.
                uint tgtEngClntId = cmndHdr.m_engClientId;

                lckStatus = m_mainWindow.m_acquireEndNodeAccessLock();
                SsTreeNode clntList = m_mainWindow.ssGetEngineNodeList();
                SsClientNode engClntTarget = null;
                foreach (SsClientNode clnt in clntList.Nodes)
                {
                    if (clnt.m_clientId == tgtEngClntId)
                    {
                        engClntTarget = clnt;
                        break;
                    }
                }

                if (engClntTarget == null)
                {
                    throw new Exception("Unable to find requested engine");
                }

                // Only the console recorded as the engine's owner may start or stop its trace; any
                // other console id is refused.
                if (engClntTarget.m_engOwnerId != conClntId)
                {
                    throw new Exception("Engine was locked by other console");
                }

                // Only state 0 is refused here (the message calls it stopped); every other state,
                // including the one fast-commit handlers refuse, passes.
                if (engClntTarget.m_engState == 0)
                {
                    throw new Exception("Engine was stopped");
                }

                // The original buffer and offset are forwarded, not the parsed object. This path
                // does not call m_ssAccCmndGeneric, so no acceptance reply is sent from this
                // method on success.
                _ssForwardCmndPkt(cmndHdr, buff, offset, true);

                m_mainWindow.m_releaseEndNodeAccessLock(lckStatus);
            }
            catch (Exception e)
            {
                m_mainWindow.m_releaseEndNodeAccessLock(lckStatus);
                m_mainWindow.m_writeLog("Failure to execute " + opName + " trace request from "
                                        + m_ipAddr.ToString() + ":" + m_port
                                        + ", reason: " + e.Message,
                                        0);
                // Start failures reply with code 11, stop failures with code 12.
                if (start)
                {
                    m_ssReturnCmndErrorStatus(cmndHdr, e.Message, 11u);
                }
                else
                {
                    m_ssReturnCmndErrorStatus(cmndHdr, e.Message, 12u);
                }
            }
        }

        ///////////////////////////////////////////////////
        // enable/disable iogen fast commit 
        ///////////////////////////////////////////////////
        private void _ssProcessEnableDisableIoGenFastCommitRequest(SsPacket cmndHdr, byte[] buff, int offset)
        {
            MethodBase m = MethodBase.GetCurrentMethod();
            string s = "(" + m.Name + ") >> ";

            // m_reserved selects host_N.conf and m_reserved_1 selects the io_gen[N] entry; buff
            // and offset are not read by this handler.
            int hostConfigIdx = (int)cmndHdr.m_reserved;
            int ioGenIdx = (int)cmndHdr.m_reserved_1;
            bool enableIoGen = false;
            // Only command code 15 means enable; any other code that reaches this method is
            // handled as disable.
            if (cmndHdr.m_cmndCode == 15)
            {
                enableIoGen = true;
            }
            string opName;
            if (enableIoGen)
            {
                opName = "enable";
            }
            else
            {
                opName = "disable";
            }
            bool lckStatus = false;

            try
            {
                int payloadLen = (int)cmndHdr.m_payloadLen;

                m_mainWindow.m_writeLog("Received " + opName + " iogen request from console "
                                        + String.Format("{0,4:X}", cmndHdr.m_conClientId),
                                        0);
                // find target engine
                uint conClntId = cmndHdr.m_conClientId;
                uint tgtEngClntId = cmndHdr.m_engClientId;

                lckStatus = m_mainWindow.m_acquireEndNodeAccessLock();
                SsTreeNode clntList = m_mainWindow.ssGetEngineNodeList();
                SsClientNode engClntTarget = null;
                foreach (SsClientNode clnt in clntList.Nodes)
                {
                    if (clnt.m_clientId == tgtEngClntId)
                    {
                        engClntTarget = clnt;
                        break;
                    }
                }

                if (engClntTarget == null)
                {
                    throw new Exception("Unable to find requested engine");
                }

                if (engClntTarget.m_engOwnerId != conClntId)
                {
                    throw new Exception("Engine was locked by other console");
                }

                // State 2 is refused (the message calls it paused); state 0 passes here, unlike in
                // the trace handler.
                if (engClntTarget.m_engState == 2)
                {
                    throw new Exception("Engine is paused");
                }


                string engWorkDir = @".\SimSANs_Engines" + "\\" + engClntTarget.m_engName;
                DirectoryInfo engWorkDirInfo = new DirectoryInfo(engWorkDir);
                if (engWorkDirInfo.Exists == false)
                {
                    throw new Exception("Cannot locate Engine " + engClntTarget.m_engName + " in agent server"); ;
                }
                // check if target file exist
                string tgtFile = engWorkDir + @"\etc\" + "host_" + hostConfigIdx.ToString() + ".conf";

                // For hostConfigIdx 3 the file is etc\host_3.conf inside the engine directory; a
                // missing file fails the request before any read.
                FileInfo tgtFileInfo = new FileInfo(tgtFile);
                if (tgtFileInfo.Exists == false)
                {
                    throw new Exception("Cannot locate file " + tgtFile);
                }

                // For ioGenIdx 2 the keyword is "io_gen[2]=". The helper returns the text after
                // the keyword and sets bRetReadKw to report whether it was found.
                string seachingKw = "io_gen" + "[" + ioGenIdx.ToString() + "]=";
                bool bRetReadKw = false;
                string valStrOldIo = SsConst.ssGetStringValueFromFileByKeyword(tgtFile, seachingKw, ref bRetReadKw);
                // The old line is rebuilt as keyword plus value and then passed as the exact text
                // to replace in the file.
                string allStrOldIo = seachingKw + valStrOldIo;
                string valStrNewIo = seachingKw;
                // An empty value is treated the same as a missing keyword and ends in the
                // exception below.
                if (bRetReadKw && (valStrOldIo != ""))
                {
                    char[] sep = { '|' };
                    string[] valStrOldIoArr = valStrOldIo.Split(sep);
                    // Fields 0 to 9 are copied, each followed by a separator, and field 10 is
                    // replaced by 1 or 0. Later fields are dropped. For example
                    // "a|b|c|d|e|f|g|h|i|j|0|k" with enable becomes
                    // "io_gen[N]=a|b|c|d|e|f|g|h|i|j|1".
                    for (int i = 0; i < valStrOldIoArr.Length; i++)
                    {
                        if ((i >= 0) && (i < 10))
                        {
                            valStrNewIo = valStrNewIo + valStrOldIoArr[i] + "|";
                        }
                        else if (i == 10)
                        {
                            valStrNewIo += enableIoGen ? "1" : "0";
                        }
                    }
                    // The file edit happens while the lock is held, so it does not overlap other
                    // handlers that take the same lock.
                    SsConst.ssModifyOneLineInFile(tgtFile, allStrOldIo, valStrNewIo);
                }
                else
                {
                    throw new Exception("Unable to locate iogen["
                                        + ioGenIdx
                                        + "] in file " + tgtFile);
                }

                m_ssAccCmndGeneric(cmndHdr);
                m_mainWindow.m_releaseEndNodeAccessLock(lckStatus);

            }
            catch (Exception e)
            {
                m_mainWindow.m_releaseEndNodeAccessLock(lckStatus);
                m_mainWindow.m_writeLog("Failure to execute " + opName + " iogen request from "
                                        + m_ipAddr.ToString() + ":" + m_port
                                        + ", reason: " + e.Message,
                                        0);
                // Enable failures reply with code 15, matching the enable command code; disable
                // failures reply with 16.
                if (enableIoGen)
                {
                    m_ssReturnCmndErrorStatus(cmndHdr, e.Message, 15u);
                }
                else
                {
                    m_ssReturnCmndErrorStatus(cmndHdr, e.Message, 16u);
                }
            }
        }

        /////////////////////////////////////////////////////
        // modify device_x.conf  
        // assign new lun to one existing client
        /////////////////////////////////////////////////////
        private void _ssProcessClientHostAssignNewLunFastCommitRequest(SsPacket cmndHdr, byte[] buff, int offset)
        {
            MethodBase m = MethodBase.GetCurrentMethod();
            string s = "(" + m.Name + ") >> ";
            // The arguments come from the header: m_reserved picks device_N.conf, m_reserved_1 is
            // the client index to match, and m_reserved_2 is the LUN index appended to that
            // client's line.
            int hostConfigIdx = (int)cmndHdr.m_reserved;
            int clientIdx = (int)cmndHdr.m_reserved_1;
            int newLunIdx = (int)cmndHdr.m_reserved_2;
            string opName = "assign new lun";
            bool lckStatus = false;

            try
            {
                int payloadLen = (int)cmndHdr.m_payloadLen;

                m_mainWindow.m_writeLog("Received " + opName + " request from console "
                                        + String.Format("{0,4:X}", cmndHdr.m_conClientId),
                                        0);
                // find target engine
                uint conClntId = cmndHdr.m_conClientId;
                uint tgtEngClntId = cmndHdr.m_engClientId;

                lckStatus = m_mainWindow.m_acquireEndNodeAccessLock();
                SsTreeNode clntList = m_mainWindow.ssGetEngineNodeList();
                SsClientNode engClntTarget = null;
                foreach (SsClientNode clnt in clntList.Nodes)
                {
                    if (clnt.m_clientId == tgtEngClntId)
                    {
                        engClntTarget = clnt;
                        break;
                    }
                }

                if (engClntTarget == null)
                {
                    throw new Exception("Unable to find requested engine");
                }

                if (engClntTarget.m_engOwnerId != conClntId)
                {
                    throw new Exception("Engine was locked by other console");
                }

                if (engClntTarget.m_engState == 2)
                {
                    throw new Exception("Engine is paused");
                }


                string engWorkDir = @".\SimSANs_Engines" + "\\" + engClntTarget.m_engName;
                DirectoryInfo engWorkDirInfo = new DirectoryInfo(engWorkDir);
                if (engWorkDirInfo.Exists == false)
                {
                    throw new Exception("Cannot locate Engine " + engClntTarget.m_engName + " in agent server"); ;
                }
                // check if target file exist
                string tgtFile = engWorkDir + @"\etc\" + "device_" + hostConfigIdx.ToString() + ".conf";

                FileInfo tgtFileInfo = new FileInfo(tgtFile);
                if (tgtFileInfo.Exists == false)
                {
                    throw new Exception("Cannot locate file " + tgtFile);
                }

                // search for "device_client_cnt="
                bool todoAction = false;
                string seachingKw = "device_client_cnt=";
                bool bRetReadKw = false;
                // The count is read first and bounds the scan. A value Convert.ToInt32 cannot
                // parse throws FormatException, which the catch block reports with code 17.
                string numStrWithKeyword = SsConst.ssGetStringValueFromFileByKeyword(tgtFile, seachingKw, ref bRetReadKw);
                int numCount = Convert.ToInt32(numStrWithKeyword);
                // Scans client[0] through client[count-1]; entries that are missing or empty are
                // skipped.
                for (int i = 0; i < numCount; i++)
                {
                    seachingKw = "client[" + i.ToString() + "]=";
                    bRetReadKw = false;
                    string valStrOld = SsConst.ssGetStringValueFromFileByKeyword(tgtFile, seachingKw, ref bRetReadKw);
                    string allStrOld = seachingKw + valStrOld;
                    string valStrNew = seachingKw;
                    if (bRetReadKw && (valStrOld != ""))
                    {
                        char[] sep = { '|' };
                        string[] valStrOldArr = valStrOld.Split(sep);
                        // An entry needs at least nine fields. Entries written by the
                        // add-new-client handler have exactly nine: a leading value plus eight "-"
                        // placeholders.
                        if (valStrOldArr.Length >= 9)
                        {
                            // The first field is compared with clientIdx; in entries written by
                            // the add-new-client handler, that field holds its m_reserved_2 value.
                            int currIdx = Convert.ToInt32(valStrOldArr[0]);
                            if (currIdx == clientIdx)
                            {
                                // The new index is appended to the whole existing line.
                                // "client[0]=3|-|-|-|-|-|-|-|-" with newLunIdx 5 becomes
                                // "client[0]=3|-|-|-|-|-|-|-|-|5".
                                valStrNew = allStrOld + "|" + newLunIdx.ToString();
                                SsConst.ssModifyOneLineInFile(tgtFile, allStrOld, valStrNew);

                                todoAction = true;
                                // Only the first matching client line is changed; later lines with
                                // the same first field stay as they are.
                                break;
                            }
                        }
                    }
                }
                // If no line matched, whether because the count was 0 or the client was absent,
                // the request fails with code 17.
                if (todoAction == false)
                {
                    throw new Exception("Unable to locate client(" + clientIdx + ") in file " + tgtFile);
                }


                m_ssAccCmndGeneric(cmndHdr);
                m_mainWindow.m_releaseEndNodeAccessLock(lckStatus);

            }
            catch (Exception e)
            {
                m_mainWindow.m_releaseEndNodeAccessLock(lckStatus);
                m_mainWindow.m_writeLog("Failure to execute " + opName + " request from "
                                        + m_ipAddr.ToString() + ":" + m_port
                                        + ", reason: " + e.Message,
                                        0);
                m_ssReturnCmndErrorStatus(cmndHdr, e.Message, 17u);
            }
        }

        /////////////////////////////////////////////////////
        // modify device_x.conf  
        // add new lun to exported lun list
        /////////////////////////////////////////////////////
        private void _ssProcessLogicalUnitAddNewLunFastCommitRequest(SsPacket cmndHdr, byte[] buff, int offset)
        {
            MethodBase m = MethodBase.GetCurrentMethod();
            string s = "(" + m.Name + ") >> ";
            // m_reserved picks device_N.conf, m_reserved_1 is the index of the new lun[N] entry,
            // and m_reserved_2 goes into field 1 of that entry.
            int hostConfigIdx = (int)cmndHdr.m_reserved;
            int newLunAssignedIdx = (int)cmndHdr.m_reserved_1;
            int newLunDevId = (int)cmndHdr.m_reserved_2;
            string opName = "lu add new lun";
            bool lckStatus = false;

            try
            {
                int payloadLen = (int)cmndHdr.m_payloadLen;

                m_mainWindow.m_writeLog("Received " + opName + " request from console "
                                        + String.Format("{0,4:X}", cmndHdr.m_conClientId),
                                        0);
                // find target engine
                uint conClntId = cmndHdr.m_conClientId;
                uint tgtEngClntId = cmndHdr.m_engClientId;

                lckStatus = m_mainWindow.m_acquireEndNodeAccessLock();
                SsTreeNode clntList = m_mainWindow.ssGetEngineNodeList();
                SsClientNode engClntTarget = null;
                foreach (SsClientNode clnt in clntList.Nodes)
                {
                    if (clnt.m_clientId == tgtEngClntId)
                    {
                        engClntTarget = clnt;
                        break;
                    }
                }

                if (engClntTarget == null)
                {
                    throw new Exception("Unable to find requested engine");
                }

                if (engClntTarget.m_engOwnerId != conClntId)
                {
                    throw new Exception("Engine was locked by other console");
                }

                if (engClntTarget.m_engState == 2)
                {
                    throw new Exception("Engine is paused");
                }

                string engWorkDir = @".\SimSANs_Engines" + "\\" + engClntTarget.m_engName;
                DirectoryInfo engWorkDirInfo = new DirectoryInfo(engWorkDir);
                if (engWorkDirInfo.Exists == false)
                {
                    throw new Exception("Cannot locate Engine " + engClntTarget.m_engName + " in agent server"); ;
                }
                // check if target file exist
                string tgtFile = engWorkDir + @"\etc\" + "device_" + hostConfigIdx.ToString() + ".conf";

                FileInfo tgtFileInfo = new FileInfo(tgtFile);
                if (tgtFileInfo.Exists == false)
                {
                    throw new Exception("Cannot locate file " + tgtFile);
                }

                string seachingKw, seachingKwNext;

                // search for "device_lun_cnt="
                bool bRetReadKw = false;
                seachingKw = "device_lun_cnt=";
                string numStrWithKeyword = SsConst.ssGetStringValueFromFileByKeyword(tgtFile, seachingKw, ref bRetReadKw);
                // If the count keyword is not found, this block is skipped, the file is left as it
                // was, and the command is still accepted.
                if (bRetReadKw == true)
                {
                    int numLuNum = Convert.ToInt32(numStrWithKeyword);
                    // The new entry has 13 fields. For hostConfigIdx 2 and newLunAssignedIdx 0,
                    // field 0 ends in ":00:02:00:01", since both indexes are written as two hex
                    // digits and the second is incremented by one. Field 1 is newLunDevId. Field 3
                    // is the value the capacity-change handler rewrites.
                    string newLunValStr = "lun["
                                            + newLunAssignedIdx.ToString()
                                            + "]=65:18:5A:04:00:"
                                            + hostConfigIdx.ToString("X2")
                                            + ":00:"
                                            + (newLunAssignedIdx + 1).ToString("X2")
                                            + "|"
                                            + newLunDevId.ToString()
                                            + "|512|10|0|0|4|50|91|0|0|2"
                                            + "|FENTALIASimSANs_Disk____v4.0";
                    // With a count of 0 the new line is anchored on the count line itself, because
                    // there is no earlier lun entry to anchor on.
                    if (numLuNum == 0)
                    {
                        SsConst.ssAddOneLineInFile(tgtFile, seachingKw, newLunValStr);
                    }
                    else
                    {
                        // Otherwise the line is anchored on lun[N-1]=. This relies on an entry
                        // with index one less than newLunAssignedIdx already being in the file.
                        seachingKwNext = "lun[" + (newLunAssignedIdx - 1).ToString() + "]=";
                        SsConst.ssAddOneLineInFile(tgtFile, seachingKwNext, newLunValStr);
                    }
                    string modFrom, modTo;
                    // The count line is matched as exact text and bumped by one; for example
                    // device_lun_cnt=3 becomes device_lun_cnt=4.
                    modFrom = "device_lun_cnt=" + numLuNum.ToString();
                    modTo = "device_lun_cnt=" + (numLuNum + 1).ToString();
                    SsConst.ssModifyOneLineInFile(tgtFile,
                                                    modFrom,
                                                    modTo);
                }

                m_ssAccCmndGeneric(cmndHdr);
                m_mainWindow.m_releaseEndNodeAccessLock(lckStatus);

            }
            catch (Exception e)
            {
                m_mainWindow.m_releaseEndNodeAccessLock(lckStatus);
                m_mainWindow.m_writeLog("Failure to execute " + opName + " request from "
                                        + m_ipAddr.ToString() + ":" + m_port
                                        + ", reason: " + e.Message,
                                        0);
                // Failures of this handler reply with code 19.
                m_ssReturnCmndErrorStatus(cmndHdr, e.Message, 19u);
            }
        }

        /////////////////////////////////////////////////////
        // modify device_x.conf  
        // target lun attribute changes
        /////////////////////////////////////////////////////
        private void _ssProcessTgtLunAttrChangesFastCommitRequest(SsPacket cmndHdr, byte[] buff, int offset)
        {
            MethodBase m = MethodBase.GetCurrentMethod();
            string s = "(" + m.Name + ") >> ";
            // m_reserved picks device_N.conf, m_reserved_1 is matched against field 1 of each lun
            // entry, and m_reserved_2 replaces field 3.
            int hostConfigIdx = (int)cmndHdr.m_reserved;
            int tgtLunIndex = (int)cmndHdr.m_reserved_1;
            int newCapacityGb = (int)cmndHdr.m_reserved_2;
            string opName = "lu capacity change";
            bool lckStatus = false;

            try
            {
                int payloadLen = (int)cmndHdr.m_payloadLen;

                m_mainWindow.m_writeLog("Received " + opName + " request from console "
                                        + String.Format("{0,4:X}", cmndHdr.m_conClientId),
                                        0);
                // find target engine
                uint conClntId = cmndHdr.m_conClientId;
                uint tgtEngClntId = cmndHdr.m_engClientId;

                lckStatus = m_mainWindow.m_acquireEndNodeAccessLock();
                SsTreeNode clntList = m_mainWindow.ssGetEngineNodeList();
                SsClientNode engClntTarget = null;
                foreach (SsClientNode clnt in clntList.Nodes)
                {
                    if (clnt.m_clientId == tgtEngClntId)
                    {
                        engClntTarget = clnt;
                        break;
                    }
                }

                if (engClntTarget == null)
                {
                    throw new Exception("Unable to find requested engine");
                }

                if (engClntTarget.m_engOwnerId != conClntId)
                {
                    throw new Exception("Engine was locked by other console");
                }

                if (engClntTarget.m_engState == 2)
                {
                    throw new Exception("Engine is paused");
                }


                string engWorkDir = @".\SimSANs_Engines" + "\\" + engClntTarget.m_engName;
                DirectoryInfo engWorkDirInfo = new DirectoryInfo(engWorkDir);
                if (engWorkDirInfo.Exists == false)
                {
                    throw new Exception("Cannot locate Engine " + engClntTarget.m_engName + " in agent server"); ;
                }
                // check if target file exist
                string tgtFile = engWorkDir + @"\etc\" + "device_" + hostConfigIdx.ToString() + ".conf";

                FileInfo tgtFileInfo = new FileInfo(tgtFile);
                if (tgtFileInfo.Exists == false)
                {
                    throw new Exception("Cannot locate file " + tgtFile);
                }

                // search for "device_lun_cnt="
                bool todoAction = false;
                string seachingKw = "device_lun_cnt=";
                bool bRetReadKw = false;
                string numStrWithKeyword = SsConst.ssGetStringValueFromFileByKeyword(tgtFile, seachingKw, ref bRetReadKw);
                // A count that Convert.ToInt32 cannot parse throws, and the failure is reported
                // with code 20; a count of 0 skips the loop and leads to the not-found exception.
                int numCount = Convert.ToInt32(numStrWithKeyword);
                // Scans lun[0] through lun[count-1], skipping entries that are missing or empty.
                for (int i = 0; i < numCount; i++)
                {
                    seachingKw = "lun[" + i.ToString() + "]=";
                    bRetReadKw = false;
                    string valStrOld = SsConst.ssGetStringValueFromFileByKeyword(tgtFile, seachingKw, ref bRetReadKw);
                    string allStrOld = seachingKw + valStrOld;
                    string valStrNew = seachingKw;
                    if (bRetReadKw && (valStrOld != ""))
                    {
                        char[] sep = { '|' };
                        string[] valStrOldArr = valStrOld.Split(sep);
                        // Entries need at least 13 fields; those written by the LU add handler
                        // have exactly 13.
                        if (valStrOldArr.Length >= 13)
                        {
                            // Field 1 is compared, which in entries from the LU add handler holds
                            // the m_reserved_2 value sent with that request.
                            int currLunIdx = Convert.ToInt32(valStrOldArr[1]);
                            if (currLunIdx == tgtLunIndex)
                            {
                                // The entry is rebuilt from fields 0 to 12, with field 3 replaced
                                // and no separator after field 12; any fields past 12 are dropped.
                                // For example "...|7|512|10|0|..." with newCapacityGb 20 becomes
                                // "...|7|512|20|0|...".
                                for (int j = 0; j < 13; j++)
                                {
                                    if (j == 3)
                                    {
                                        valStrNew = valStrNew + newCapacityGb.ToString() + "|";
                                    }
                                    else if (j == 12)
                                    {
                                        valStrNew = valStrNew + valStrOldArr[j];
                                    }
                                    else
                                    {
                                        valStrNew = valStrNew + valStrOldArr[j] + "|";
                                    }
                                }
                                SsConst.ssModifyOneLineInFile(tgtFile, allStrOld, valStrNew);

                                todoAction = true;
                                // Only the first matching lun line is rewritten.
                                break;
                            }
                        }
                    }
                }
                if (todoAction == false)
                {
                    throw new Exception("Unable to locate device[" + hostConfigIdx + "] lun(" + tgtLunIndex + ") in file " + tgtFile);
                }


                m_ssAccCmndGeneric(cmndHdr);
                m_mainWindow.m_releaseEndNodeAccessLock(lckStatus);

            }
            catch (Exception e)
            {
                m_mainWindow.m_releaseEndNodeAccessLock(lckStatus);
                m_mainWindow.m_writeLog("Failure to execute " + opName + " request from "
                                        + m_ipAddr.ToString() + ":" + m_port
                                        + ", reason: " + e.Message,
                                        0);
                // Failures of this handler reply with code 20.
                m_ssReturnCmndErrorStatus(cmndHdr, e.Message, 20u);
            }
        }

        /////////////////////////////////////////////////////
        // modify device_x.conf  
        // add new client to one existing host configuration
        /////////////////////////////////////////////////////
        private void _ssProcessClientHostsAddNewClientFastCommitRequest(SsPacket cmndHdr, byte[] buff, int offset)
        {
            MethodBase m = MethodBase.GetCurrentMethod();
            string s = "(" + m.Name + ") >> ";
            int hostConfigIdx = (int)cmndHdr.m_reserved;
            int clientIdx = (int)cmndHdr.m_reserved_1;
            // m_reserved picks device_N.conf, m_reserved_1 is the index of the new client[N]
            // entry, and m_reserved_2 becomes the entry's first field.
            int hostCfgNewClientPgId = (int)cmndHdr.m_reserved_2;
            string opName = "add new client";
            bool lckStatus = false;

            try
            {
                int payloadLen = (int)cmndHdr.m_payloadLen;

                m_mainWindow.m_writeLog("Received " + opName + " request from console "
                                        + String.Format("{0,4:X}", cmndHdr.m_conClientId),
                                        0);
                // find target engine
                uint conClntId = cmndHdr.m_conClientId;
                uint tgtEngClntId = cmndHdr.m_engClientId;

                lckStatus = m_mainWindow.m_acquireEndNodeAccessLock();
                SsTreeNode clntList = m_mainWindow.ssGetEngineNodeList();
                SsClientNode engClntTarget = null;
                foreach (SsClientNode clnt in clntList.Nodes)
                {
                    if (clnt.m_clientId == tgtEngClntId)
                    {
                        engClntTarget = clnt;
                        break;
                    }
                }

                if (engClntTarget == null)
                {
                    throw new Exception("Unable to find requested engine");
                }

                if (engClntTarget.m_engOwnerId != conClntId)
                {
                    throw new Exception("Engine was locked by other console");
                }

                if (engClntTarget.m_engState == 2)
                {
                    throw new Exception("Engine is paused");
                }


                string engWorkDir = @".\SimSANs_Engines" + "\\" + engClntTarget.m_engName;
                DirectoryInfo engWorkDirInfo = new DirectoryInfo(engWorkDir);
                if (engWorkDirInfo.Exists == false)
                {
                    throw new Exception("Cannot locate Engine " + engClntTarget.m_engName + " in agent server"); ;
                }
                // check if target file exist
                string tgtFile = engWorkDir + @"\etc\" + "device_" + hostConfigIdx.ToString() + ".conf";

                FileInfo tgtFileInfo = new FileInfo(tgtFile);
                if (tgtFileInfo.Exists == false)
                {
                    throw new Exception("Cannot locate file " + tgtFile);
                }

                string seachingKw, seachingKwNext;

                // search for "device_client_cnt="
                bool bRetReadKw = false;
                seachingKw = "device_client_cnt=";
                string numStrWithKeyword = SsConst.ssGetStringValueFromFileByKeyword(tgtFile, seachingKw, ref bRetReadKw);
                if (bRetReadKw == true)
                {
                    int numCount = Convert.ToInt32(numStrWithKeyword);
                    // For clientIdx 1 and a value of 4 the line is "client[1]=4|-|-|-|-|-|-|-|-".
                    // That is nine fields, which meets the minimum the assign-new-LUN handler
                    // checks for.
                    string clientValStr = "client["
                                            + clientIdx.ToString()
                                            + "]="
                                            + hostCfgNewClientPgId.ToString()
                                            + "|-|-|-|-|-|-|-|-";
                    // With no existing clients the new line is anchored on the count line.
                    if (numCount == 0)
                    {
                        SsConst.ssAddOneLineInFile(tgtFile, seachingKw, clientValStr);
                    }
                    else
                    {
                        // Otherwise the new line is anchored on client[N-1]=, so an entry with
                        // index one less than clientIdx must already be in the file.
                        seachingKwNext = "client[" + (clientIdx - 1).ToString() + "]=";
                        SsConst.ssAddOneLineInFile(tgtFile, seachingKwNext, clientValStr);
                    }
                    string modFrom, modTo;
                    // The count line is matched as exact text and bumped by one; for example
                    // device_client_cnt=0 becomes device_client_cnt=1.
                    modFrom = "device_client_cnt=" + numCount.ToString();
                    modTo = "device_client_cnt=" + (numCount + 1).ToString();
                    SsConst.ssModifyOneLineInFile(tgtFile,
                                                    modFrom,
                                                    modTo);
                }

                m_ssAccCmndGeneric(cmndHdr);
                m_mainWindow.m_releaseEndNodeAccessLock(lckStatus);

            }
            catch (Exception e)
            {
                m_mainWindow.m_releaseEndNodeAccessLock(lckStatus);
                m_mainWindow.m_writeLog("Failure to execute " + opName + " request from "
                                        + m_ipAddr.ToString() + ":" + m_port
                                        + ", reason: " + e.Message,
                                        0);
                // Failures of this handler reply with code 21.
                m_ssReturnCmndErrorStatus(cmndHdr, e.Message, 21u);
            }
        }
    }
}
