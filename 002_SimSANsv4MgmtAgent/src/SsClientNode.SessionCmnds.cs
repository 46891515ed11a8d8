/*
 * Handles the management agent's receive side for one client connection. m_handleSessionRecv
 * splits a receive buffer into sessions, answers each new session with an ACK on m_socketSession
 * and hands its commands to _ssProcessSessionCmnds; an incoming ACK instead lets m_sessCtrl close
 * the active session and start the next queued one. _ssProcessSessionCmnds parses each command
 * header and dispatches on command code, request or response flag and connection type, either to
 * local handlers or to forwarding, and then reports the command to m_sessCtrl. One local handler,
 * _ssProcessUseSelectedBackupConfigRequest, copies a stored backup configuration into an engine's
 * folder while holding the main window's end-node lock. Errors in the session and command walks
 * are rethrown upward with method-name prefixes, whereas the backup-config handler answers its own
 * errors to the console.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using SimSANs_v4_Common;
using System.Windows.Forms;

namespace SimSANs_v4_MgmtAgent
{
    public partial class SsClientNode : SsTreeNode
    {
        /// <summary>
        /// Restores a named backup configuration into an engine's folder on the agent. After
        /// checking that the requesting console owns the engine, it copies every file from the
        /// backup's etc folder into the engine's etc folder, and the backup's top-level .ned and
        /// .ini files into the engine folder, overwriting files of the same name. Every failure is
        /// caught here and answered with error status 29 rather than thrown, so one bad request
        /// does not stop the remaining commands in the session.
        /// </summary>
        private void _ssProcessUseSelectedBackupConfigRequest(SsPacket cmndHdr, byte[] buff, int offset)
        {
            System.Reflection.MethodBase mbase = System.Reflection.MethodBase.GetCurrentMethod();
            string incallMesg = "(" + mbase.Name + ") >> ";

            // The name length and the name bytes both come from the parsed command header, not
            // from the payload. A length of zero or less leaves configName empty, and that is
            // rejected further down, only after the engine checks have passed.
            int nameLen = (int)cmndHdr.m_reserved_10;
            string configName = "";
            if (nameLen > 0)
            {
                configName = SsConst.ssByteArrayToString(cmndHdr.m_dummyName, nameLen);
            }

            string cmndName = "use selected backup config";
            // Holds what m_acquireEndNodeAccessLock returned, so the same value reaches
            // m_releaseEndNodeAccessLock on both the success and failure paths. It starts false,
            // so a throw before the lock is taken still releases with false.
            bool doSigManOnExit = false;

            try
            {
                UInt32 payloadLen = cmndHdr.m_payloadLen;
                // The console id is written as hex, right-aligned in four characters: 26 logs as "
                // 1A" and 0x12345 logs as "12345".
                m_mainWindow.m_writeLog("Received " + cmndName + " request from console "
                    + String.Format("{0,4:X}", cmndHdr.m_conClientId), 0);

                // verify this engine can be controlled by this console
                UInt32 conId = cmndHdr.m_conClientId;
                UInt32 engId = cmndHdr.m_engClientId;

                // The lock is taken before the engine list is read and held through all folder
                // checks and file copies, so the engine's ownership and files are examined and
                // changed under the same lock.
                doSigManOnExit = m_mainWindow.m_acquireEndNodeAccessLock();

                // Despite its name, conNode ends up holding the engine node whose m_clientId
                // matches the engine id in the header. The first match wins and the search stops
                // there.
                SsTreeNode engListNode = m_mainWindow.ssGetEngineNodeList();
                SsClientNode conNode = null;
                foreach (SsClientNode engNode in engListNode.Nodes)
                {
                    if (engNode.m_clientId == engId)
                    {
                        conNode = engNode;
                        break;
                    }
                }

                if (conNode == null)
                {
                    throw new Exception("Unable to find requested engine");
                }

                // Only the console recorded as the engine's owner may restore a config into it.
                // Any other console id fails here with the "locked by other console" message.
                if (conNode.m_engOwnerId != conId)
                {
                    throw new Exception("Engine was locked by other console");
                }

                // find engine folder
                string agentDir = ".\\SimSANs_Engines\\" + conNode.m_engName;
                // Paths are relative to the process's current directory, so the engine folder is
                // looked up under SimSANs_Engines wherever the agent's working directory is.
                DirectoryInfo engFoler = new DirectoryInfo(agentDir);
                if (engFoler.Exists == false)
                {
                    throw new Exception("Cannot locate Engine " + conNode.m_engName + " in agent server");
                }

                string agentEtcPath = agentDir + "\\etc";
                if (Directory.Exists(agentEtcPath) == false)
                {
                    throw new Exception("Unable to locate etc directory");
                }

                // confirm engine existence
                string engName = agentDir + "\\SimSANs_v4.exe";
                // The engine folder counts as populated only if SimSANs_v4.exe is inside it; the
                // etc folder was already required above.
                if (File.Exists(engName) == false)
                {
                    throw new Exception("Engine (" + agentDir + ") folder seems empty");
                }

                // validate backup config folder
                string backupConfigDir = ".\\BackupConfigs";
                // The BackupConfigs root is resolved against the current directory as well,
                // alongside SimSANs_Engines.
                if (Directory.Exists(backupConfigDir) == false)
                {
                    throw new Exception("Missing BackupConfigs root folder");
                }

                if (configName == "")
                {
                    throw new Exception("Invalid backup config name");
                }

                // Backups are grouped per engine as BackupConfigs\<engine>\<config>, so a config
                // name is only looked up under the owning engine's folder.
                string engNameInConfigDir = backupConfigDir + "\\" + conNode.m_engName;
                string backupConfigPath = engNameInConfigDir + "\\" + configName;
                // The trailing separator is trimmed and then re-added so the root always ends in
                // exactly one separator. Without it, a sibling folder whose name merely starts
                // with the engine name, such as "E1x" for engine "E1", would pass the prefix test.
                string engConfigRoot = Path.GetFullPath(engNameInConfigDir).TrimEnd(Path.DirectorySeparatorChar)
                    + Path.DirectorySeparatorChar;
                // GetFullPath resolves ".." segments in the console-supplied name, so the prefix
                // test judges where the path really lands. With engine "E1", the name "..\E2\cfg"
                // resolves under BackupConfigs\E2 and is rejected, while "cfg" resolves under
                // BackupConfigs\E1\ and passes. The name "." resolves to the engine folder itself,
                // which lacks the trailing separator, so it is rejected too.
                string fullBackupConfigPath = Path.GetFullPath(backupConfigPath);
                if (fullBackupConfigPath.StartsWith(engConfigRoot, StringComparison.OrdinalIgnoreCase) == false)
                {
                    throw new Exception("Invalid backup config name");
                }

                // The relative path checked here names the same folder whose full form passed the
                // prefix test above.
                if (Directory.Exists(backupConfigPath) == false)
                {
                    throw new Exception("backup config folder [" + backupConfigPath + "] not exists");
                }

                // copy *etc files to agent/Engine/etc folder
                string backupConfigEtcPath = backupConfigPath + "\\etc";
                if (Directory.Exists(backupConfigEtcPath) == false)
                {
                    throw new Exception("backup config etc folder [" + backupConfigEtcPath + "] not exists");
                }

                // Only files directly inside the backup's etc folder are copied; subfolders are
                // not walked. An empty etc folder copies nothing and still counts as success.
                string[] cfgEtcFiles = Directory.GetFiles(backupConfigEtcPath);
                foreach (var from in cfgEtcFiles)
                {
                    string fileName = Path.GetFileName(from);
                    string to = Path.Combine(agentEtcPath, fileName);
                    // Overwrite is on, so same-named engine files are replaced, while files in the
                    // engine's etc folder that the backup lacks stay as they are; the result is a
                    // merge, not a replacement. If a copy fails partway, the files already copied
                    // stay replaced and the request is reported as failed.
                    File.Copy(from, to, true);
                }

                // copy other backup config files
                string[] neds = Directory.GetFiles(backupConfigPath, "*.ned");
                // The .ned files come from the backup config's own top level and land in the
                // engine folder, not in its etc folder.
                foreach (var from in neds)
                {
                    string fileName = Path.GetFileName(from);
                    string to = Path.Combine(agentDir, fileName);
                    File.Copy(from, to, true);
                }

                // The .ini files follow the same rule as the .ned files and are copied with
                // overwrite into the engine folder.
                string[] inis = Directory.GetFiles(backupConfigPath, "*.ini");
                foreach (var from in inis)
                {
                    string fileName = Path.GetFileName(from);
                    string to = Path.Combine(agentDir, fileName);
                    File.Copy(from, to, true);
                }

                // Reached only when every check and every copy has succeeded. Any throw before
                // this point skips it and goes to the catch instead.
                m_ssAccCmndGeneric(cmndHdr);
                // Released before returning on success; the catch below covers every other exit.
                m_mainWindow.m_releaseEndNodeAccessLock(doSigManOnExit);

                return;
            }
            catch (Exception ex)
            {
                // Releases the lock taken at the start with the same flag, so the lock is freed
                // whichever check failed.
                m_mainWindow.m_releaseEndNodeAccessLock(doSigManOnExit);
                m_mainWindow.m_writeLog("Failure to execute " + cmndName + " request from " +
                    m_ipAddr.ToString() + ":" + m_port + ", reason: " + ex.Message, 0);
                // The exception text goes back with status 29, so the console sees messages such
                // as "Engine was locked by other console" or "Invalid backup config name".
                m_ssReturnCmndErrorStatus(cmndHdr, ex.Message, 29);
            }
        }

        /// <summary>
        /// Walks the commands packed inside one session and dispatches each by command code,
        /// request or response flag and connection type. The offset points at the session's start,
        /// and the commands begin 40 bytes later. After each command, whether it was handled,
        /// forwarded, logged as invalid or unknown, its header is given to
        /// m_sessCtrl.m_compOstdCmnd. Any exception dumps the current command header and is
        /// rethrown with this method's name prepended, which ends processing of the session's
        /// remaining commands.
        /// </summary>
        private void _ssProcessSessionCmnds(byte[] buff, int offset, SsSession sessHdr)
        {
            System.Reflection.MethodBase mbase = System.Reflection.MethodBase.GetCurrentMethod();
            // Prefix for rethrown messages: a failure "bad len" surfaces from here as
            // "(_ssProcessSessionCmnds) >> bad len".
            string incallMesg = "(" + mbase.Name + ") >> ";

            SsPacket cmndHdr = null;

            // Both counts come from the session header. The loop stops at whichever runs out
            // first, or earlier when the buffer-end check trips.
            int cmndCnt = (int)sessHdr.m_cmndCnt;
            int allCmndLen = (int)sessHdr.m_allPktLen;

            // Skips the 40-byte session header, the same minimum that m_handleSessionRecv requires
            // before it parses a session.
            int curCmndOffset = offset + 40; 

            try
            {
                // process all incoming session commands
                while (allCmndLen > 0)
                {
                    // Reset at the top of each pass, so the catch dumps bytes only when a header
                    // object exists for the current command.
                    cmndHdr = null;

                    // cmndCnt drops by one each pass, so the loop ends after the announced number
                    // of commands even if length remains in allCmndLen.
                    if (cmndCnt == 0)
                    {
                        break;
                    }

                    // Fewer than 168 remaining bytes cannot hold a command header, so the rest of
                    // the session is dropped without an error.
                    if (allCmndLen < 168)
                    {
                        break;
                    }

                    // Stops when a session length claims more bytes than the receive buffer
                    // actually holds and the offset has reached the buffer's end.
                    if (curCmndOffset >= buff.Length)
                    {
                        break;
                    }

                    // m_getDataFromBuff is given the bytes remaining in the session, and its
                    // return value is the length used to step to the next command.
                    cmndHdr = new SsPacket();

                    // parse command header
                    int cmndLen = cmndHdr.m_getDataFromBuff(buff, curCmndOffset, allCmndLen);

                    // Error message on command response
                    String errMesg = "";
                    // An error text is read only for a response (flag 0x0002) with status 1 and a
                    // non-empty payload. Otherwise errMesg stays empty, and the run, pause and
                    // stop response handlers receive "".
                    if ((cmndHdr.m_flags & 0x0002) > 0 &&
                        cmndHdr.m_status == 0x0001 && cmndHdr.m_payloadLen > 0)
                    {
                        // extract error message
                        int errPktOfst = curCmndOffset + 168;
                        // restLen is what is left of the whole session after this header, not this
                        // command's payload length. With 500 bytes left, 332 bytes are offered to
                        // _ssGetErrMsgFromRespPkt.
                        int restLen = allCmndLen - 168;
                        errMesg = _ssGetErrMsgFromRespPkt(buff, errPktOfst, restLen, cmndHdr);
                        m_mainWindow.m_writeLog("Received error message : " + errMesg, 0);
                    }

                    // Each case checks the flag bits and m_connType. Cases handled in this agent
                    // accept requests with flag 0x0001 and connType 0x0002. Pass-through cases
                    // forward requests with connType 0x0001 using true, and responses with flag
                    // 0x0002 and connType 0x0003 using false.
                    switch (cmndHdr.m_cmndCode)
                    {
                        // Login is passed on with no flag or connection-type check.
                        case SsConst.ssCmd_login:
                            {
                                _ssProcessClientLogin(buff, curCmndOffset, cmndHdr);
                            }
                            break;
                        case SsConst.ssCmd_engine_populate:
                            {
                                // Only responses are handled; a populate request is dropped
                                // without even an invalid-command log.
                                if ((cmndHdr.m_flags & 0x0002) > 0)
                                {
                                    _ssProcessEnginePopulateResp(cmndHdr, buff, curCmndOffset, allCmndLen);
                                }
                            }
                            break;
                        case SsConst.ssCmd_lock_engine:
                            {
                                // Lock and unlock accept only requests with connType 0x0002. Any
                                // other combination is dropped without a log, unlike most of the
                                // cases further down.
                                if ((cmndHdr.m_flags & 0x0001) > 0 && cmndHdr.m_connType == 0x0002)
                                {
                                    _ssProcessLockEngineRequest(cmndHdr, buff, curCmndOffset);
                                }
                            }
                            break;
                        case SsConst.ssCmd_unlock_engine:
                            {
                                if ((cmndHdr.m_flags & 0x0001) > 0 && cmndHdr.m_connType == 0x0002)
                                {
                                    _ssProcessUnlockEngineRequest(cmndHdr, buff, curCmndOffset);
                                }
                            }
                            break;
                        case SsConst.ssCmd_run_eng:
                            {
                                if ((cmndHdr.m_flags & 0x0001) > 0 && cmndHdr.m_connType == 0x0002)
                                {
                                    _ssProcessRunEngineRequest(cmndHdr, buff, curCmndOffset);
                                }
                                else if ((cmndHdr.m_flags & 0x0002) > 0 && cmndHdr.m_connType == 0x0004)
                                {
                                    // Run responses arrive with connType 0x0004 and carry the
                                    // error text extracted above; pause and stop below follow the
                                    // same pattern, and other combinations are ignored without
                                    // logging.
                                    _ssProcessRunEngineResponseFromEng(cmndHdr, buff, curCmndOffset, errMesg);
                                }
                            }
                            break;
                        case SsConst.ssCmd_pause_eng:
                            {
                                if ((cmndHdr.m_flags & 0x0001) > 0 && cmndHdr.m_connType == 0x0002)
                                {
                                    _ssProcessPauseEngineRequest(cmndHdr, buff, curCmndOffset);
                                }
                                else if ((cmndHdr.m_flags & 0x0002) > 0 && cmndHdr.m_connType == 0x0004)
                                {
                                    _ssProcessPauseEngineResponse(cmndHdr, buff, curCmndOffset, errMesg);
                                }
                            }
                            break;
                        case SsConst.ssCmd_stop_eng:
                            {
                                if ((cmndHdr.m_flags & 0x0001) > 0 && cmndHdr.m_connType == 0x0002)
                                {
                                    _ssProcessStopEngineRequest(cmndHdr, buff, curCmndOffset);
                                }
                                else if ((cmndHdr.m_flags & 0x0002) > 0 && cmndHdr.m_connType == 0x0004)
                                {
                                    _ssProcessStopEngineResponse(cmndHdr, buff, curCmndOffset, errMesg);
                                }
                            }
                            break;
                        case SsConst.ssCmd_load_eng:
                            {
                                if ((cmndHdr.m_flags & 0x0001) > 0 && 
                                    cmndHdr.m_connType == 0x0001)
                                {
                                    // In every pass-through case the forwarding flag is true on
                                    // the request path and false on the response path.
                                    _ssForwardCmndPkt(cmndHdr, buff, curCmndOffset, true);
                                }
                                else if ((cmndHdr.m_flags & 0x0002) > 0 &&
                                    cmndHdr.m_connType == 0x0003)
                                {
                                    _ssForwardCmndPkt(cmndHdr, buff, curCmndOffset, false);
                                }
                                else
                                {
                                    // A mismatched flag and connection-type pair is logged as
                                    // numbers and otherwise dropped, but the command still reaches
                                    // m_compOstdCmnd below.
                                    m_mainWindow.m_writeLog("Invalid command (" +
                                        cmndHdr.m_flags + ", " + cmndHdr.m_connType + ", " +
                                        cmndHdr.m_cmndCode + ")", 0);
                                }
                            }
                            break;
                        case SsConst.ssCmd_load_eng_offline:
                            {
                                if ((cmndHdr.m_flags & 0x0001) > 0 && 
                                    cmndHdr.m_connType == 0x0002)
                                {
                                    // Offline load is the one load variant handled in this agent
                                    // instead of being forwarded.
                                    _ssProcessLoadEngOfflineRequest(cmndHdr, buff, curCmndOffset);
                                }
                                else
                                {
                                    m_mainWindow.m_writeLog("Invalid command (" +
                                        cmndHdr.m_flags + ", " + cmndHdr.m_connType + ", " +
                                        cmndHdr.m_cmndCode + ")", 0);
                                }
                            }
                            break;
                        case SsConst.ssCmd_save_eng:
                            {
                                if ((cmndHdr.m_flags & 0x0001) > 0 &&
                                    cmndHdr.m_connType == 0x0002)
                                {
                                    // The save request is handled here first. The same header is
                                    // then relabeled with connType 0x0001 and forwarded, and the
                                    // relabeled header is also what m_compOstdCmnd receives
                                    // afterwards.
                                    _ssProcessSaveEngRequest(cmndHdr, buff, curCmndOffset);

                                    cmndHdr.m_connType = 0x0001;
                                    _ssForwardCmndPkt(cmndHdr, buff, curCmndOffset, false);
                                }
                                else
                                {
                                    m_mainWindow.m_writeLog("Invalid command (" +
                                        cmndHdr.m_flags + ", " + cmndHdr.m_connType + ", " +
                                        cmndHdr.m_cmndCode + ")", 0);
                                }
                            }
                            break;
                        case SsConst.ssCmd_trace:
                            {
                                // Unlike most agent-handled requests, start trace is accepted with
                                // connType 0x0001, and the engine's response with connType 0x0003
                                // is forwarded back.
                                if ((cmndHdr.m_flags & 0x0001) > 0 && cmndHdr.m_connType == 0x0001)
                                {
                                    // command from console
                                    m_mainWindow.m_writeLog("Received start trace command", 0);
                                    _ssProcessStartStopTraceRequest(cmndHdr, buff, curCmndOffset, true);
                                }
                                else if ((cmndHdr.m_flags & 0x0002) > 0 && cmndHdr.m_connType == 0x0003)
                                {
                                    // response from engine
                                    _ssForwardCmndPkt(cmndHdr, buff, curCmndOffset, false);
                                }
                                else
                                {
                                    m_mainWindow.m_writeLog("Invalid command (" +
                                        cmndHdr.m_flags + ", " + cmndHdr.m_connType + ", " +
                                        cmndHdr.m_cmndCode + ")", 0);
                                }
                            }
                            break;
                        case SsConst.ssCmd_stop_trace:
                            {
                                if ((cmndHdr.m_flags & 0x0001) > 0 && cmndHdr.m_connType == 0x0001)
                                {
                                    // command from console
                                    m_mainWindow.m_writeLog("Received stop trace command", 0);
                                    _ssProcessStartStopTraceRequest(cmndHdr, buff, curCmndOffset, false);
                                }
                                else if ((cmndHdr.m_flags & 0x0002) > 0 && cmndHdr.m_connType == 0x0003)
                                {
                                    // response from engine
                                    _ssForwardCmndPkt(cmndHdr, buff, curCmndOffset, false);
                                }
                                else
                                {
                                    m_mainWindow.m_writeLog("Invalid command (" +
                                        cmndHdr.m_flags + ", " + cmndHdr.m_connType + ", " +
                                        cmndHdr.m_cmndCode + ")", 0);
                                }
                            }
                            break;
                        case SsConst.CMND_CODE_COLLECT_TRACE:
                            {
                                if ((cmndHdr.m_flags & 0x0001) > 0 && cmndHdr.m_connType == 0x0001)
                                {
                                    _ssForwardCmndPkt(cmndHdr, buff, curCmndOffset, true);
                                }
                                else if ((cmndHdr.m_flags & 0x0002) > 0 && cmndHdr.m_connType == 0x0003)
                                {
                                    _ssForwardCmndPkt(cmndHdr, buff, curCmndOffset, false);
                                }
                                else
                                {
                                    m_mainWindow.m_writeLog("Invalid command (" +
                                        cmndHdr.m_flags + ", " + cmndHdr.m_connType + ", " +
                                        cmndHdr.m_cmndCode + ")", 0);
                                }
                            }
                            break;
                        case SsConst.CMND_CODE_GET_DEV_IOSTATS:
                            {
                                if ((cmndHdr.m_flags & 0x0001) > 0 && cmndHdr.m_connType == 0x0001)
                                {
                                    _ssForwardCmndPkt(cmndHdr, buff, curCmndOffset, true);
                                }
                                else if ((cmndHdr.m_flags & 0x0002) > 0 && cmndHdr.m_connType == 0x0003)
                                {
                                    _ssForwardCmndPkt(cmndHdr, buff, curCmndOffset, false);
                                }
                                else
                                {
                                    m_mainWindow.m_writeLog("Invalid command (" +
                                        cmndHdr.m_flags + ", " + cmndHdr.m_connType + ", " +
                                        cmndHdr.m_cmndCode + ")", 0);
                                }
                            }
                            break;
                        // Both fast-commit iogen codes take the same path and the same handler.
                        case SsConst.CMND_CODE_FAST_COMMIT_ENABLE_IOGEN:
                        case SsConst.CMND_CODE_FAST_COMMIT_DISABLE_IOGEN:
                            {
                                // This and the fast-commit cases through the host queue-depth
                                // change share one pattern: apply the change locally, then set
                                // connType to 0x0001 and forward with false, so m_compOstdCmnd
                                // later sees the rewritten type.
                                if ((cmndHdr.m_flags & 0x0001) > 0 &&
                                    cmndHdr.m_connType == 0x0002)
                                {
                                    m_mainWindow.m_writeLog("Received enable/disable iogen fast commit command", 0);
                                    _ssProcessEnableDisableIoGenFastCommitRequest(cmndHdr, buff, curCmndOffset);

                                    // send to engine too
                                    cmndHdr.m_connType = 0x0001;
                                    _ssForwardCmndPkt(cmndHdr, buff, curCmndOffset, false);
                                }
                                else
                                {
                                    m_mainWindow.m_writeLog("Invalid command (" +
                                        cmndHdr.m_flags + ", " + cmndHdr.m_connType + ", " +
                                        cmndHdr.m_cmndCode + ")", 0);
                                }
                            }
                            break;
                        case SsConst.ssCmd_fc_newLun:
                            {
                                if ((cmndHdr.m_flags & 0x0001) > 0 &&
                                    cmndHdr.m_connType == 0x0002)
                                {
                                    m_mainWindow.m_writeLog("Received assign new lun fast commit command", 0);
                                    _ssProcessClientHostAssignNewLunFastCommitRequest(cmndHdr, buff, curCmndOffset);

                                    // send to engine too
                                    cmndHdr.m_connType = 0x0001;
                                    _ssForwardCmndPkt(cmndHdr, buff, curCmndOffset, false);
                                }
                                else
                                {
                                    m_mainWindow.m_writeLog("Invalid command (" +
                                        cmndHdr.m_flags + ", " + cmndHdr.m_connType + ", " +
                                        cmndHdr.m_cmndCode + ")", 0);
                                }
                            }
                            break;
                        case SsConst.CMND_CODE_FAST_COMMIT_SCAN_SDEV:
                            {
                                if ((cmndHdr.m_flags & 0x0001) > 0 &&
                                    cmndHdr.m_connType == 0x0001)
                                {
                                    _ssForwardCmndPkt(cmndHdr, buff, curCmndOffset, true);
                                }
                                else if ((cmndHdr.m_flags & 0x0002) > 0 &&
                                    cmndHdr.m_connType == 0x0003)
                                {
                                    _ssForwardCmndPkt(cmndHdr, buff,
                                        curCmndOffset, false);
                                }
                                else
                                {
                                    m_mainWindow.m_writeLog("Invalid command (" +
                                        cmndHdr.m_flags + ", " + cmndHdr.m_connType + ", " +
                                        cmndHdr.m_cmndCode + ")", 0);
                                }
                            }
                            break;
                        case SsConst.ssCmd_fc_luAdd:
                            {
                                if ((cmndHdr.m_flags & 0x0001) > 0 &&
                                    cmndHdr.m_connType == 0x0002)
                                {
                                    m_mainWindow.m_writeLog("Received lu add new lun fast commit command", 0);
                                    _ssProcessLogicalUnitAddNewLunFastCommitRequest(cmndHdr, buff, curCmndOffset);

                                    // send to engine too
                                    cmndHdr.m_connType = 0x0001;
                                    _ssForwardCmndPkt(cmndHdr, buff, curCmndOffset, false);
                                }
                                else
                                {
                                    m_mainWindow.m_writeLog("Invalid command (" +
                                        cmndHdr.m_flags + ", " + cmndHdr.m_connType + ", " +
                                        cmndHdr.m_cmndCode + ")", 0);
                                }
                            }
                            break;
                        case SsConst.ssCmd_fc_luAttrChange:
                            {
                                if ((cmndHdr.m_flags & 0x0001) > 0 &&
                                    cmndHdr.m_connType == 0x0002)
                                {
                                    m_mainWindow.m_writeLog("Received lu attr change fast commit command", 0);
                                    _ssProcessTgtLunAttrChangesFastCommitRequest(cmndHdr, buff, curCmndOffset);

                                    // send to engine too
                                    cmndHdr.m_connType = 0x0001;
                                    _ssForwardCmndPkt(cmndHdr, buff, curCmndOffset, false);
                                }
                                else
                                {
                                    m_mainWindow.m_writeLog("Invalid command (" +
                                        cmndHdr.m_flags + ", " + cmndHdr.m_connType + ", " +
                                        cmndHdr.m_cmndCode + ")", 0);
                                }
                            }
                            break;
                        case SsConst.ssCmd_fc_luhosaNew:
                            {
                                if ((cmndHdr.m_flags & 0x0001) > 0 &&
                                    cmndHdr.m_connType == 0x0002)
                                {
                                    m_mainWindow.m_writeLog("Received add new client fast commit command", 0);
                                    _ssProcessClientHostsAddNewClientFastCommitRequest(cmndHdr, buff, curCmndOffset);

                                    // send to engine too
                                    cmndHdr.m_connType = 0x0001;
                                    _ssForwardCmndPkt(cmndHdr, buff, curCmndOffset, false);
                                }
                                else
                                {
                                    m_mainWindow.m_writeLog("Invalid command (" +
                                        cmndHdr.m_flags + ", " + cmndHdr.m_connType + ", " +
                                        cmndHdr.m_cmndCode + ")", 0);
                                }
                            }
                            break;
                        case SsConst.ssCmd_fc_luhosaAddPort:
                            {
                                if ((cmndHdr.m_flags & 0x0001) > 0 &&
                                    cmndHdr.m_connType == 0x0002)
                                {
                                    m_mainWindow.m_writeLog("Received client add port fast commit command", 0);
                                    _ssProcessClientHostAddPortFastCommitRequest(cmndHdr, buff, curCmndOffset);

                                    // send to engine too
                                    cmndHdr.m_connType = 0x0001;
                                    _ssForwardCmndPkt(cmndHdr, buff, curCmndOffset, false);
                                }
                                else
                                {
                                    m_mainWindow.m_writeLog("Invalid command (" +
                                        cmndHdr.m_flags + ", " + cmndHdr.m_connType + ", " +
                                        cmndHdr.m_cmndCode + ")", 0);
                                }
                            }
                            break;
                        case SsConst.ssCmd_hs_newIogen:
                            {
                                if ((cmndHdr.m_flags & 0x0001) > 0 && cmndHdr.m_connType == 0x0002)
                                {
                                    m_mainWindow.m_writeLog("Received add new io generator fast commit command", 0);
                                    _ssProcessHostAddNewIoGenFastCommitRequest(cmndHdr, buff, curCmndOffset);

                                    // send to engine too
                                    cmndHdr.m_connType = 0x0001;
                                    _ssForwardCmndPkt(cmndHdr, buff, curCmndOffset, false);
                                }
                                else
                                {
                                    m_mainWindow.m_writeLog("Invalid command (" +
                                        cmndHdr.m_flags + ", " + cmndHdr.m_connType + ", " +
                                        cmndHdr.m_cmndCode + ")", 0);
                                }
                            }
                            break;
                        case SsConst.ssCmd_iogen_attrChange:
                            {
                                if ((cmndHdr.m_flags & 0x0001) > 0 &&
                                    cmndHdr.m_connType == 0x0002)
                                {
                                    m_mainWindow.m_writeLog("Received iogen attr change fast commit command", 0);
                                    _ssProcessIoGenAttrChangesFastCommitRequest(cmndHdr, buff, curCmndOffset);

                                    // send to engine too
                                    cmndHdr.m_connType = 0x0001;
                                    _ssForwardCmndPkt(cmndHdr, buff, curCmndOffset, false);
                                }
                                else
                                {
                                    m_mainWindow.m_writeLog("Invalid command (" +
                                        cmndHdr.m_flags + ", " + cmndHdr.m_connType + ", " +
                                        cmndHdr.m_cmndCode + ")", 0);
                                }
                            }
                            break;
                        case SsConst.ssCmd_hs_chQdepth:
                            {
                                if ((cmndHdr.m_flags & 0x0001) > 0 &&
                                    cmndHdr.m_connType == 0x0002)
                                {
                                    m_mainWindow.m_writeLog("Received host change qdepth fast commit command", 0);
                                    _ssProcessHostChangeQueDepthFastCommitRequest(cmndHdr, buff, curCmndOffset);

                                    // send to engine too
                                    cmndHdr.m_connType = 0x0001;
                                    _ssForwardCmndPkt(cmndHdr, buff, curCmndOffset, false);
                                }
                                else
                                {
                                    m_mainWindow.m_writeLog("Invalid command (" +
                                        cmndHdr.m_flags + ", " + cmndHdr.m_connType + ", " +
                                        cmndHdr.m_cmndCode + ")", 0);
                                }
                            }
                            break;

                        case SsConst.CMND_CODE_GET_SNS:
                            {
                                if ((cmndHdr.m_flags & 0x0001) > 0 && cmndHdr.m_connType == 0x0001)
                                {
                                    _ssForwardCmndPkt(cmndHdr, buff, curCmndOffset, true);
                                }
                                else if ((cmndHdr.m_flags & 0x0002) > 0 && cmndHdr.m_connType == 0x0003)
                                {
                                    _ssForwardCmndPkt(cmndHdr, buff, curCmndOffset, false);
                                }
                                else
                                {
                                    m_mainWindow.m_writeLog("Invalid command (" +
                                        cmndHdr.m_flags + ", " + cmndHdr.m_connType + ", " +
                                        cmndHdr.m_cmndCode + ")", 0);
                                }
                            }
                            break;
                        case SsConst.CMND_CODE_LOAD_SAVE_TRACE_PORT_SELECTION:
                            {
                                if ((cmndHdr.m_flags & 0x0001) > 0 &&
                                    cmndHdr.m_connType == 0x0001)
                                {
                                    _ssForwardCmndPkt(cmndHdr, buff, curCmndOffset, true);
                                }
                                else if ((cmndHdr.m_flags & 0x0002) > 0 &&
                                    cmndHdr.m_connType == 0x0003)
                                {
                                    _ssForwardCmndPkt(cmndHdr, buff, curCmndOffset, false);
                                }
                                else
                                {
                                    m_mainWindow.m_writeLog("Invalid command (" +
                                        cmndHdr.m_flags + ", " + cmndHdr.m_connType + ", " +
                                        cmndHdr.m_cmndCode + ")", 0);
                                }
                            }
                            break;
                        // The three backup-config commands are handled only in this agent and are
                        // never forwarded.
                        case SsConst.ssCmd_saveBackupConfig:
                            {
                                if ((cmndHdr.m_flags & 0x0001) > 0 && cmndHdr.m_connType == 0x0002)
                                {
                                    // command from console
                                    m_mainWindow.m_writeLog("Received save backup config command", 0);
                                    _ssProcessSaveBackupConfigRequest(cmndHdr, buff, curCmndOffset);
                                }
                                else
                                {
                                    m_mainWindow.m_writeLog("Invalid command (" +
                                        cmndHdr.m_flags + ", " + cmndHdr.m_connType + ", " +
                                        cmndHdr.m_cmndCode + ")", 0);
                                }
                            }
                            break;
                        case SsConst.ssCmd_loadBackupConfigList:
                            {
                                if ((cmndHdr.m_flags & 0x0001) > 0 && cmndHdr.m_connType == 0x0002)
                                {
                                    // command from console
                                    m_mainWindow.m_writeLog("Received load backup config list command", 0);
                                    _ssProcessLoadBackupConfigListRequest(cmndHdr, buff, curCmndOffset);
                                }
                                else
                                {
                                    m_mainWindow.m_writeLog("Invalid command (" +
                                        cmndHdr.m_flags + ", " + cmndHdr.m_connType + ", " +
                                        cmndHdr.m_cmndCode + ")", 0);
                                }
                            }
                            break;
                        case SsConst.ssCmd_useSelectedBackupConfig:
                            {
                                if ((cmndHdr.m_flags & 0x0001) > 0 && cmndHdr.m_connType == 0x0002)
                                {
                                    // command from console
                                    m_mainWindow.m_writeLog("Received select backup config command", 0);
                                    // Errors inside this handler are answered to the console and
                                    // not rethrown, so the loop continues with the next command.
                                    _ssProcessUseSelectedBackupConfigRequest(cmndHdr, buff, curCmndOffset);
                                }
                                else
                                {
                                    m_mainWindow.m_writeLog("Invalid command (" +
                                        cmndHdr.m_flags + ", " + cmndHdr.m_connType + ", " +
                                        cmndHdr.m_cmndCode + ")", 0);
                                }
                            }
                            break;

                        // An unknown code is logged, but it still reaches m_compOstdCmnd and is
                        // skipped by its parsed length.
                        default:
                            {
                                m_mainWindow.m_writeLog("Unknown command "+cmndHdr.m_cmndCode, 0);
                            }
                            break;
                    }

                    // complete outstanding command
                    String sigErrorMessage = "";
                    // Every parsed command ends up here after whatever its case did, so m_sessCtrl
                    // sees even invalid or unknown commands. A non-empty message from it is only
                    // logged.
                    m_sessCtrl.m_compOstdCmnd(cmndHdr, ref sigErrorMessage);
                    if (sigErrorMessage != "")
                    {
                        m_mainWindow.m_writeLog(sigErrorMessage, 0);
                    }

                    // Advancing by cmndLen keeps curCmndOffset on the next command. Two 200-byte
                    // commands in a session at offset 0 start at 40 and 240, while allCmndLen goes
                    // 400, 200, 0.
                    curCmndOffset += cmndLen;
                    allCmndLen -= cmndLen;
                    cmndCnt--;
                }
            }
            catch (Exception ex)
            {
                if (cmndHdr != null)
                {
                    String dumpStr = "";
                    // Dumps 168 bytes from the start of the failing command, because curCmndOffset
                    // is advanced only after a command completes.
                    SsConst.ssDumpBuffer(buff, curCmndOffset, 168, ref dumpStr);
                    m_mainWindow.m_writeLog("***** error on packet content *****\n"+dumpStr, 0);
                }
                // The caller wraps the message again, so it ends up as "(m_handleSessionRecv) >>
                // (_ssProcessSessionCmnds) >> ...".
                throw new Exception(incallMesg + ex.Message);
            }
        }

        // handle recv buffer as a list of sessions
        private void m_handleSessionRecv(byte[] buff, int recvLen)
        {
            // Splits one receive buffer into consecutive sessions, each starting with a 40-byte
            // header whose signature marks it as a new session or an acknowledgment. New sessions
            // are acknowledged on the socket before their commands are processed. Acknowledgments
            // end the active session in m_sessCtrl and start the next queued one. Any error,
            // including an unknown signature, stops the walk and is rethrown with this method's
            // name prepended.
            System.Reflection.MethodBase mbase = System.Reflection.MethodBase.GetCurrentMethod();
            string incallMesg = "(" + mbase.Name + ") >> ";
            // Tracks whether the command-queue lock is held, so the catch can release it. It is
            // true only between acquiring the lock and the reset just after releasing it.
            bool doSigManOnExit = false;

            int allSessLen = recvLen;
            // buffOfst and allSessLen move together, so buffOfst plus allSessLen always equals
            // recvLen.
            int buffOfst = 0;
            int sessCnt = 0;

            try
            {
                // A trailing fragment shorter than a session header is silently ignored; the
                // receive hands on whole sessions and keeps what follows them for the next read.
                while (allSessLen >= 40)
                {
                    SsSession ssSessHdr = new SsSession();
                    // buffOfst moves by this returned length, so the next session is parsed
                    // directly after it.
                    int sessLen = ssSessHdr.m_getDataFromBuff(buff, buffOfst, allSessLen);
                    // Only the two signatures are accepted. Anything else throws, leaving sessions
                    // already handled from this buffer in effect and the rest unread.
                    if (ssSessHdr.m_signature != 1367711748u &&
                        ssSessHdr.m_signature != 358091328u)
                    {
                        throw new Exception("none-SimSANs session["+sessCnt+"] received, recvLen "+
                            recvLen);
                    }

                    String ssSessMsg = "";

                    // ssSessMsg is always empty here, so the log line ends with a bare newline.
                    m_mainWindow.m_writeLog("Received a session, size(" + sessLen +
                        "), cnt(" + sessCnt + "), cmndCnt(" + ssSessHdr.m_cmndCnt + ")\n" +
                        ssSessMsg, 0);

                    if (ssSessHdr.m_signature == 358091328u)
                    {
                        // received Ack e.g. session completion
                        m_mainWindow.m_writeLog("Session ACK received", 0);

                        // The session state changes only if the queue lock was obtained. Otherwise
                        // the ACK is logged and the active session is left as it is; the release
                        // is called with the same flag either way.
                        doSigManOnExit = m_sessCtrl.m_acquireCmndQueueAccessLock();
                        if (doSigManOnExit)
                        {
                            m_sessCtrl.m_resetActiveSession(ssSessHdr.m_sessId);
                            m_sessCtrl.m_startNextSession(m_socketSession);
                        }
                        m_sessCtrl.m_releaseCmndQueueAccessLock(doSigManOnExit);
                        // Cleared after release so the catch does not release the lock a second
                        // time.
                        doSigManOnExit = false;
                    }
                    else if (ssSessHdr.m_signature == 1367711748u)
                    {
                        // received new session and return Ack immediately

                        SsSession ssSessAck = new SsSession();
                        // The ACK echoes the session id and carries no commands: count, total
                        // length and timeout are all zero.
                        ssSessAck.m_signature = 358091328u;
                        ssSessAck.m_sessId = ssSessHdr.m_sessId;
                        ssSessAck.m_cmndCnt = 0;
                        ssSessAck.m_allPktLen = 0;
                        ssSessAck.m_timeout = 0;

                        m_mainWindow.m_writeLog("Returning ACK", 0);
                        ssSessAck.m_setDataIntoBuff();
                        // The ACK goes out before any command in the session runs, so the peer is
                        // acknowledged even if processing then throws.
                        m_socketSession.Send(ssSessAck.m_xmitBuffAll, ssSessAck.m_xmitBuffLenAll,
                            SocketFlags.None);
                        // Blocks this receive path for 200 ms before the commands are processed.
                        System.Threading.Thread.Sleep(200);

                        // Passes the session's start offset; _ssProcessSessionCmnds adds the
                        // 40-byte header itself.
                        _ssProcessSessionCmnds(buff, buffOfst, ssSessHdr);
                    }

                    // Moves to the next session; the loop then needs at least 40 more bytes to
                    // continue.
                    buffOfst += sessLen;
                    allSessLen -= sessLen;
                    sessCnt++;
                }
            }
            catch (Exception ex)
            {
                // Releases with whatever the flag holds, which is true only if
                // m_resetActiveSession or m_startNextSession threw while the lock was held.
                m_sessCtrl.m_releaseCmndQueueAccessLock(doSigManOnExit);
                throw new Exception(incallMesg + ex.Message);
            }
        }
    }
}
