// STAND-IN: this program takes the place of the SAN simulator engine (SimSANs_v4.exe), a whole
// simulator that is not part of this project. It logs in to the agent as an engine and answers the
// requests the agent forwards, from what the console saved to it and from the plain data files in
// its engine folder (trace.txt, iostats.txt, sns.txt); it simulates nothing.
using System;
using System.Collections;
using System.IO;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using SimSANs_v4_Common;

namespace SimSANs_v4_StandIn
{
    static class SsEngineStandInMain
    {
        // Start_<engine>.bat hands over the agent's address and TCP port
        static int Main(string[] args)
        {
            try
            {
                if (args.Length < 2)
                {
                    throw new Exception("usage: SimSANs_v4.exe <agent address> <agent TCP port>");
                }
                new SsEngineStandIn(args[0], Convert.ToInt32(args[1])).ssRun();
                return 0;
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e.Message);
                return 1;
            }
        }
    }

    public class SsEngineStandIn
    {
        private String m_agentAddr;
        private int m_agentPort;
        private String m_engName;
        private String m_engDir;
        private String m_phyPath;
        private Socket m_socketSession;
        private SsSessionControl m_sessCtrl = new SsSessionControl();
        private System.Threading.Timer m_timerHandle;
        private uint m_engClientId;
        private volatile bool m_isStopped;
        private bool m_isStopPending;

        // what the console saved to this engine
        private SsVsanDatabase m_vsanData;
        private SsSanFabric m_switchData;
        private SsAllSanNodes m_nodeData;
        private uint[] m_tracePortSel = new uint[4];

        // running state: simulated time only advances while running
        private bool m_isRunning = true;
        private DateTime m_runSince = DateTime.Now;
        private double m_simSecs;
        private SsStartStopTrace m_trace;
        private int m_traceSent;

        public SsEngineStandIn(String agentAddr, int agentPort)
        {
            m_agentAddr = agentAddr;
            m_agentPort = agentPort;
            // the engine's folder name, and the agent's path of the engines' folder (its working directory)
            m_engDir = AppDomain.CurrentDomain.BaseDirectory;
            m_engName = Path.GetFileName(m_engDir.TrimEnd('/', '\\'));
            m_phyPath = new DirectoryInfo(@".\SimSANs_Engines").FullName + @"\";
        }

        public void ssRun()
        {
            m_socketSession = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            m_socketSession.Connect(m_agentAddr, m_agentPort);
            m_timerHandle = new System.Threading.Timer(new TimerCallback(_ssTimer), null, 1000, 1000);

            SsCmndClientLogin logiReq = new SsCmndClientLogin(m_phyPath);
            logiReq.m_clientType = SsConst.CLIENT_TYPE_ENGINE;
            logiReq.m_engNameStr = m_engName;
            SsPacket logiPkt = new SsPacket(m_sessCtrl.m_getNextCmndId(), SsConst.CMND_CODE_CLIENT_LOGIN,
                SsConst.FLAGS_REQUEST, SsConst.CONN_TYPE_ENG2AGENT, 0, 0, SsConst.DEF_CMND_TIMEOUT, SsConst.CMND_SOURCE_ENGINE);
            _ssSetPayload(logiPkt, logiReq.m_setDataIntoBuff);
            _ssSend(logiPkt);

            while (!m_isStopped)
            {
                byte[] sessBuff = _ssReadSession();
                if (sessBuff == null)
                {
                    break;
                }
                _ssHandleSession(sessBuff);
            }
            m_timerHandle.Dispose();
            m_socketSession.Close();
        }

        private delegate int _setDataCallback(ref byte[] byBuffer, ref int buffOffset, ref int maxLen);

        private static void _ssSetPayload(SsPacket pkt, _setDataCallback setData)
        {
            int currOffset = SsConst.SIZE_PKT_HDR;
            int maxLeftLen = pkt.m_xmitBuff.Length - currOffset;
            int payloadLen = setData(ref pkt.m_xmitBuff, ref currOffset, ref maxLeftLen);
            pkt.m_payloadLen = (uint)payloadLen;
            pkt.m_xmitBuffLen += payloadLen;
            pkt.m_setDataIntoBuff();
        }

        private void _ssSend(SsPacket pkt)
        {
            bool isLocked = m_sessCtrl.m_acquireCmndQueueAccessLock();
            try
            {
                m_sessCtrl.m_startNewCmnd(pkt, m_socketSession);
            }
            finally
            {
                m_sessCtrl.m_releaseCmndQueueAccessLock(isLocked);
            }
        }

        private void _ssTimer(object data)
        {
            bool isLocked = false;
            try
            {
                String logMsg = "";
                isLocked = m_sessCtrl.m_acquireCmndQueueAccessLock();
                m_sessCtrl.m_detectCmndTimeout(ref logMsg, null);
                m_sessCtrl.m_detectSessTimeout(m_socketSession, ref logMsg);
                if (logMsg != "")
                {
                    Console.WriteLine(logMsg);
                }
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("(" + MethodBase.GetCurrentMethod().Name + ") >> " + e.Message);
            }
            m_sessCtrl.m_releaseCmndQueueAccessLock(isLocked);
        }

        // one whole session (header and commands), or null once the agent closed the connection
        private byte[] _ssReadSession()
        {
            byte[] hdr = _ssReadExact(new byte[SsConst.SIZE_SESS_HDR], 0);
            if (hdr == null)
            {
                return null;
            }
            uint allPktLen = BitConverter.ToUInt32(hdr, 12);
            byte[] buff = new byte[SsConst.SIZE_SESS_HDR + allPktLen];
            Array.Copy(hdr, buff, hdr.Length);
            return _ssReadExact(buff, hdr.Length);
        }

        private byte[] _ssReadExact(byte[] buff, int offset)
        {
            while (offset < buff.Length)
            {
                int rcvd = m_socketSession.Receive(buff, offset, buff.Length - offset, SocketFlags.None);
                if (rcvd == 0)
                {
                    return null;
                }
                offset += rcvd;
            }
            return buff;
        }

        private void _ssHandleSession(byte[] buff)
        {
            SsSession sessHdr = new SsSession();
            sessHdr.m_getDataFromBuff(buff, 0, buff.Length);
            if (sessHdr.m_signature == SsConst.SS_SESS_ACK_SIG)
            {
                bool isLocked = m_sessCtrl.m_acquireCmndQueueAccessLock();
                m_sessCtrl.m_resetActiveSession(sessHdr.m_sessId);
                m_sessCtrl.m_startNextSession(m_socketSession);
                m_sessCtrl.m_releaseCmndQueueAccessLock(isLocked);
                // a successful stop was answered: leave once the agent took the answer
                if (m_isStopPending && m_sessCtrl.m_getActiveSession() == null)
                {
                    m_isStopped = true;
                }
                return;
            }
            if (sessHdr.m_signature != SsConst.SS_SESS_SIG)
            {
                throw new Exception("Unexpected session signature " + sessHdr.m_signature.ToString("X8"));
            }

            // every data session is acknowledged at once, as the agent and the console do
            SsSession sessAck = sessHdr.m_buildSessAck();
            sessAck.m_setDataIntoBuff();
            bool holdLock = m_sessCtrl.m_acquireCmndQueueAccessLock();
            m_socketSession.Send(sessAck.m_xmitBuffAll, sessAck.m_xmitBuffLenAll, SocketFlags.None);
            m_sessCtrl.m_releaseCmndQueueAccessLock(holdLock);
            Thread.Sleep(200);

            int offset = SsConst.SIZE_SESS_HDR;
            for (uint i = 0; i < sessHdr.m_cmndCnt; i++)
            {
                SsPacket cmnd = new SsPacket();
                int cmndLen = cmnd.m_getDataFromBuff(buff, offset, buff.Length - offset);
                try
                {
                    _ssProcessCmnd(cmnd, buff, offset + SsConst.SIZE_PKT_HDR);
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine(e.Message);
                    if ((cmnd.m_flags & SsConst.FLAGS_REQUEST) > 0)
                    {
                        _ssReturnError(cmnd, e.Message);
                    }
                }
                offset += cmndLen;
            }
        }

        private void _ssProcessCmnd(SsPacket cmnd, byte[] buff, int payloadOffset)
        {
            String logMsg = "";
            m_sessCtrl.m_compOstdCmnd(cmnd, ref logMsg);
            if ((cmnd.m_flags & SsConst.FLAGS_RESPONSE) > 0)
            {
                if (cmnd.m_cmndCode == SsConst.CMND_CODE_CLIENT_LOGIN)
                {
                    if (cmnd.m_status != SsConst.STATUS_GOOD)
                    {
                        throw new Exception("Login rejected by the agent");
                    }
                    m_engClientId = cmnd.m_engClientId;
                    Console.WriteLine("Engine " + m_engName + " logged in as " + m_engClientId.ToString("X4"));
                }
                return;
            }

            int payloadLen = (int)cmnd.m_payloadLen;
            switch (cmnd.m_cmndCode)
            {
                case SsConst.CMND_CODE_START_ENG:
                case SsConst.CMND_CODE_PAUSE_ENG:
                case SsConst.CMND_CODE_STOP_ENG:
                    _ssRunPauseStop(cmnd);
                    break;
                case SsConst.CMND_CODE_START_TRACE:
                case SsConst.CMND_CODE_STOP_TRACE:
                    {
                        SsStartStopTrace trace = new SsStartStopTrace();
                        trace.m_getDataFromBuff(buff, payloadOffset, payloadLen);
                        m_trace = (cmnd.m_cmndCode == SsConst.CMND_CODE_START_TRACE) ? trace : null;
                        m_traceSent = 0;
                        _ssReply(cmnd, null);
                    }
                    break;
                case SsConst.CMND_CODE_COLLECT_TRACE:
                    _ssReply(cmnd, _ssCollectTrace().m_setDataIntoBuff);
                    break;
                case SsConst.CMND_CODE_GET_DEV_IOSTATS:
                    _ssReply(cmnd, _ssGetIoStats().m_setDataIntoBuff);
                    break;
                case SsConst.CMND_CODE_GET_SNS:
                    _ssReply(cmnd, _ssGetSns().m_setDataIntoBuff);
                    break;
                case SsConst.CMND_CODE_LOAD_SAVE_TRACE_PORT_SELECTION:
                    // m_reserved: 1 load, 0 save; m_reserved_1..4: entity, adapter, port, entity type
                    if (cmnd.m_reserved == 1)
                    {
                        cmnd.m_reserved_1 = m_tracePortSel[0];
                        cmnd.m_reserved_2 = m_tracePortSel[1];
                        cmnd.m_reserved_3 = m_tracePortSel[2];
                        cmnd.m_reserved_4 = m_tracePortSel[3];
                    }
                    else
                    {
                        m_tracePortSel = new uint[] { cmnd.m_reserved_1, cmnd.m_reserved_2, cmnd.m_reserved_3, cmnd.m_reserved_4 };
                    }
                    _ssReply(cmnd, null);
                    break;
                case SsConst.CMND_CODE_LOAD_ENG_ONLINE:
                case SsConst.CMND_CODE_FAST_COMMIT_SCAN_SDEV:
                    {
                        SsLoadSaveEngineInfoHeader engInfo = new SsLoadSaveEngineInfoHeader(m_engName, m_engClientId, SsConst.ENG_CMD_DIR_IN_RESP);
                        engInfo.m_isEngOnlineData = 1;
                        uint reqFlags = SsConst.REQ_FLAG_NODE;
                        if (cmnd.m_cmndCode == SsConst.CMND_CODE_LOAD_ENG_ONLINE)
                        {
                            SsLoadSaveEngineInfoHeader req = new SsLoadSaveEngineInfoHeader();
                            req.m_getDataFromBuff(buff, payloadOffset, payloadLen);
                            reqFlags = req.m_reqFlags;
                        }
                        engInfo.m_vsanData = ((reqFlags & SsConst.REQ_FLAG_VSAN) > 0) ? m_vsanData : null;
                        engInfo.m_switchData = ((reqFlags & SsConst.REQ_FLAG_SWITCH) > 0) ? m_switchData : null;
                        engInfo.m_nodeData = ((reqFlags & SsConst.REQ_FLAG_NODE) > 0) ? m_nodeData : null;
                        _ssReply(cmnd, engInfo.m_setDataIntoBuff);
                    }
                    break;
                case SsConst.CMND_CODE_SAVE_ENG:
                    {
                        // the agent forwards a copy of each save after writing the files
                        SsLoadSaveEngineInfoHeader saved = new SsLoadSaveEngineInfoHeader();
                        saved.m_getDataFromBuff(buff, payloadOffset, payloadLen);
                        if (saved.m_vsanData != null) { m_vsanData = saved.m_vsanData; }
                        if (saved.m_switchData != null) { m_switchData = saved.m_switchData; }
                        if (saved.m_nodeData != null) { m_nodeData = saved.m_nodeData; }
                    }
                    break;
                default:
                    // the fast commits are carried out by the agent on the files; their copies need no answer
                    if (cmnd.m_cmndCode < SsConst.CMND_CODE_FAST_COMMIT_ENABLE_IOGEN ||
                        cmnd.m_cmndCode > SsConst.CMND_CODE_FAST_COMMIT_HOST_CHANGE_QDEPTH)
                    {
                        throw new Exception("Unsupported command " + cmnd.m_cmndCode);
                    }
                    break;
            }
        }

        private void _ssRunPauseStop(SsPacket cmnd)
        {
            if (cmnd.m_cmndCode == SsConst.CMND_CODE_PAUSE_ENG && m_isRunning == false)
            {
                throw new Exception("Engine " + m_engName + " is already paused");
            }
            m_simSecs = _ssSimSecs();
            m_runSince = DateTime.Now;
            m_isRunning = (cmnd.m_cmndCode == SsConst.CMND_CODE_START_ENG);
            _ssReply(cmnd, null);
            m_isStopPending = (cmnd.m_cmndCode == SsConst.CMND_CODE_STOP_ENG);
        }

        private double _ssSimSecs()
        {
            return m_simSecs + (m_isRunning ? (DateTime.Now - m_runSince).TotalSeconds : 0);
        }

        // answer to a request: same ids, code and reserved fields; run/pause/stop go back to the
        // agent, forwarded copies to the console
        private void _ssReply(SsPacket req, _setDataCallback setData)
        {
            SsPacket resp = _ssBuildReply(req);
            resp.m_status = SsConst.STATUS_GOOD;
            if (setData != null)
            {
                _ssSetPayload(resp, setData);
            }
            else
            {
                resp.m_setDataIntoBuff();
            }
            _ssSend(resp);
        }

        private void _ssReturnError(SsPacket req, String errMsg)
        {
            SsPacket resp = _ssBuildReply(req);
            resp.m_status = SsConst.STATUS_FAIL;
            resp.m_reason = req.m_cmndCode;
            SsCmndErrorStatus errStatus = new SsCmndErrorStatus(errMsg);
            _ssSetPayload(resp, errStatus.m_setDataIntoBuff);
            _ssSend(resp);
        }

        private SsPacket _ssBuildReply(SsPacket req)
        {
            uint connType = (req.m_connType == SsConst.CONN_TYPE_AGENT2ENG) ? SsConst.CONN_TYPE_ENG2AGENT : SsConst.CONN_TYPE_ENG2CON;
            SsPacket resp = new SsPacket(req.m_cmndId, req.m_cmndCode, SsConst.FLAGS_RESPONSE, connType,
                req.m_conClientId, req.m_engClientId, 0, req.m_cmndSrc);
            resp.m_reserved = req.m_reserved;
            resp.m_reserved_1 = req.m_reserved_1;
            resp.m_reserved_2 = req.m_reserved_2;
            resp.m_reserved_3 = req.m_reserved_3;
            resp.m_reserved_4 = req.m_reserved_4;
            resp.m_reserved_5 = req.m_reserved_5;
            resp.m_reserved_6 = req.m_reserved_6;
            resp.m_reserved_7 = req.m_reserved_7;
            resp.m_reserved_8 = req.m_reserved_8;
            resp.m_reserved_9 = req.m_reserved_9;
            resp.m_reserved_10 = req.m_reserved_10;
            Array.Copy(req.m_reserved_11, resp.m_reserved_11, 8);
            Array.Copy(req.m_reserved_12, resp.m_reserved_12, 8);
            Array.Copy(req.m_dummyName, resp.m_dummyName, 64);
            return resp;
        }

        // the fields of one line of a data file, or null for comments and blank lines
        private ArrayList _ssReadDataFile(String fileName)
        {
            ArrayList lines = new ArrayList();
            String path = Path.Combine(m_engDir, fileName);
            if (File.Exists(path))
            {
                foreach (String line in File.ReadAllLines(path))
                {
                    String trimmed = line.Trim();
                    if (trimmed.Length > 0 && trimmed[0] != '#')
                    {
                        lines.Add(trimmed.Split('|'));
                    }
                }
            }
            return lines;
        }

        private static byte[] _ssWwn(String wwnStr)
        {
            byte[] wwn = new byte[SsConst.SS_WWN_SIZE];
            SsConst.ssStr2Wwn(SsConst.ssStringToByteArray(wwnStr), wwn);
            return wwn;
        }

        // trace.txt: entityType|entityIdx|adaptIdx|portIdx|proto|isTx|taskCode|fc4DataFlags|frame in hex;
        // the frames of the traced port, each sent once per trace start
        private SsCollectTrace _ssCollectTrace()
        {
            SsCollectTrace collect = new SsCollectTrace();
            if (m_trace == null)
            {
                return collect;
            }
            int lineIdx = 0;
            foreach (String[] f in _ssReadDataFile("trace.txt"))
            {
                if (Convert.ToUInt32(f[0]) != m_trace.m_entityType || Convert.ToUInt32(f[1]) != m_trace.m_entityIdx ||
                    Convert.ToUInt32(f[2]) != m_trace.m_adaptIdx || Convert.ToUInt32(f[3]) != m_trace.m_portIdx)
                {
                    continue;
                }
                if (lineIdx++ < m_traceSent)
                {
                    continue;
                }
                String hex = SsConst.ssRemoveWhiteSpaces(f[8]);
                SsTraceEntry entry = new SsTraceEntry();
                for (int i = 0; i < hex.Length / 2 && i < entry.m_traceBuff.Length; i++)
                {
                    entry.m_traceBuff[i] = Convert.ToByte(hex.Substring(2 * i, 2), 16);
                }
                entry.m_entityType = m_trace.m_entityType;
                entry.m_entityIdx = m_trace.m_entityIdx;
                entry.m_adaptIdx = m_trace.m_adaptIdx;
                entry.m_portIdx = m_trace.m_portIdx;
                entry.m_proto = Convert.ToUInt32(f[4]);
                entry.m_isTx = Convert.ToUInt32(f[5]);
                entry.m_taskCode = Convert.ToUInt32(f[6]);
                entry.m_fc4DataFlags = Convert.ToUInt32(f[7], 16);
                entry.m_actualLen = (uint)Math.Min(hex.Length / 2, entry.m_traceBuff.Length);
                entry.m_origLen = (uint)(hex.Length / 2);
                entry.m_traceId = (uint)lineIdx;
                entry.m_rawTimeNs = (ulong)(_ssSimSecs() * 1e9);
                collect.m_entries.Add(entry);
            }
            m_traceSent = lineIdx;
            return collect;
        }

        // iostats.txt: a line "entity" starts the next host (in host index order); each following
        // "index|deviceId|device WWN|reads/s|blocks/read|us/read|writes/s|blocks/write|us/write"
        // line is one of its SCSI devices. The counters are the rates over the simulated (running) time.
        private SsGetDevIoStatsHdr _ssGetIoStats()
        {
            SsGetDevIoStatsHdr ioStats = new SsGetDevIoStatsHdr();
            double simSecs = Math.Max(0, _ssSimSecs());
            SsGetDevIoStatsEntityHdr entity = null;
            foreach (String[] f in _ssReadDataFile("iostats.txt"))
            {
                if (f[0] == "entity")
                {
                    entity = new SsGetDevIoStatsEntityHdr();
                    entity.m_currSimTimeUs = (UInt64)(simSecs * 1e6);
                    ioStats.m_entities.Add(entity);
                    continue;
                }
                SsGetDevIoStatsEntry dev = new SsGetDevIoStatsEntry(Convert.ToUInt32(f[1]));
                dev.m_index = Convert.ToUInt32(f[0]);
                dev.m_deviceWwn = _ssWwn(f[2]);
                dev.m_totalReadCnt = (UInt64)(Convert.ToDouble(f[3]) * simSecs);
                dev.m_totalReadBlk = dev.m_totalReadCnt * Convert.ToUInt64(f[4]);
                dev.m_totalReadRsp = dev.m_totalReadCnt * Convert.ToUInt64(f[5]);
                dev.m_totalWriteCnt = (UInt64)(Convert.ToDouble(f[6]) * simSecs);
                dev.m_totalWriteBlk = dev.m_totalWriteCnt * Convert.ToUInt64(f[7]);
                dev.m_totalWriteRsp = dev.m_totalWriteCnt * Convert.ToUInt64(f[8]);
                entity.m_scsiDevs.Add(dev);
            }
            return ioStats;
        }

        // sns.txt: vsanId|vlanId|swIdx|domain|phyPort|portId(hex)|isNpiv|func|fc4|WWPN|WWNN|fabric WWN|MAC|symbolic name
        private SsAllVsanNameServ _ssGetSns()
        {
            SsAllVsanNameServ allSns = new SsAllVsanNameServ();
            foreach (String[] f in _ssReadDataFile("sns.txt"))
            {
                SsOneVsanSns vsanSns = null;
                foreach (SsOneVsanSns v in allSns.m_vsans)
                {
                    if (v.m_vsanId == Convert.ToUInt32(f[0]))
                    {
                        vsanSns = v;
                    }
                }
                if (vsanSns == null)
                {
                    vsanSns = new SsOneVsanSns();
                    vsanSns.m_vsanId = Convert.ToUInt32(f[0]);
                    vsanSns.m_vlanId = Convert.ToUInt32(f[1]);
                    allSns.m_vsans.Add(vsanSns);
                }
                SsOneSnsEntry sns = new SsOneSnsEntry();
                sns.m_swIdx = Convert.ToUInt32(f[2]);
                sns.m_domain = Convert.ToUInt32(f[3]);
                sns.m_phyPort = Convert.ToUInt32(f[4]);
                sns.m_portId = Convert.ToUInt32(f[5], 16);
                sns.m_isNpiv = Convert.ToUInt32(f[6]);
                sns.m_func = Convert.ToUInt32(f[7]);
                sns.m_fc4 = Convert.ToUInt32(f[8]);
                sns.m_wwpn = _ssWwn(f[9]);
                sns.m_wwnn = _ssWwn(f[10]);
                sns.m_fabWwn = _ssWwn(f[11]);
                SsConst.ssStr2Mac(SsConst.ssStringToByteArray(f[12]), sns.m_mac);
                byte[] symName = SsConst.ssStringToByteArray(f[13]);
                sns.m_symNameLen = (uint)Math.Min(symName.Length, sns.m_symName.Length);
                Array.Copy(symName, sns.m_symName, sns.m_symNameLen);
                vsanSns.m_sns.Add(sns);
            }
            return allSns;
        }
    }
}
