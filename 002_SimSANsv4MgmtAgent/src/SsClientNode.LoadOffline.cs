/*
 * Handles the agent's side of offline engine configuration: one method answers a console's request
 * to load an engine's stored configuration, and helpers write VSAN and SAN switch settings back to
 * the engine's files on disk. The load path parses an engine info header from the received packet
 * and finds the engine node by client id while holding the end-node lock. It refuses engines in
 * state 1, fills a response header through the load helpers chosen by request flag bits, and
 * queues the reply under the command-queue lock. The save helpers turn in-memory fabric objects
 * into vsans.conf, main.ini, one switch_N.conf per switch, and the connectivity block of a NED
 * file. Failures in the helpers are rethrown with the method name prefixed; the request handler
 * answers its failures with an error status.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.Net.Sockets;
using System.IO;
using System.Reflection;

using SimSANs_v4_Common;

namespace SimSANs_v4_MgmtAgent
{
    public partial class SsClientNode : SsTreeNode
    {
        /// <summary>
        /// Answers a load-offline-engine command: cmndHdr is the already parsed command header, and
        /// buff/offset are the received bytes, with the engine info header 168 bytes past offset.
        /// Any exception from validation, lookup, a load helper or queuing is turned into an error
        /// reply after both locks are released.
        /// </summary>
        private void _ssProcessLoadEngOfflineRequest( SsPacket cmndHdr, Byte[] buff, int offset )
        {
            MethodBase med = MethodInfo.GetCurrentMethod();
            string medName = "(" + med.Name + ") >> ";

            // The lock flags start false and are passed back to each release call, so the catch
            // block hands over exactly what was acquired before the failure.
            SsLoadSaveEngineInfoHeader      engInfoHdr = null;
            bool                            isEndNodeLocked = false;
            bool                            isCmndQueLocked = false;
            int                             leftSize;

            try
            {
                // m_payloadLen counts the command and engine header bytes together; anything under
                // 96 is rejected before parsing.
                int                             payloadLen = (int)cmndHdr.m_payloadLen; // including command and engine header
                int                             engInfoHdrOffset = offset + 168;

                if ( payloadLen < 96 )
                {
                    throw new Exception("wrong packet length (" + payloadLen + ")");
                }

                // Bounds check before parsing: for example, offset 0 and payload 200 need at least
                // 0 + 168 + 200 = 368 bytes in buff.
                if ( engInfoHdrOffset + payloadLen > buff.Length )
                {
                    throw new Exception("incorrect offset value (" + engInfoHdrOffset + "," + payloadLen + "," + buff.Length + ")");
                }

                engInfoHdr = new SsLoadSaveEngineInfoHeader();
                // The header is filled from the bytes starting at the engine header offset,
                // limited to payloadLen.
                engInfoHdr.m_getDataFromBuff( buff, engInfoHdrOffset, payloadLen );

                m_mainWindow.m_writeLog("Received load engine offline request from console " +
                                        String.Format("{0,4:X}", cmndHdr.m_conClientId) +
                                        " to load engine " + String.Format("{0,4:X}", engInfoHdr.m_engineId),
                                        0);

                uint                            reqConClientId = cmndHdr.m_conClientId;
                uint                            reqEngineId = engInfoHdr.m_engineId;
                
                // The end-node lock is held from the engine search through the file reads and
                // reply queuing, so the engine list and node fields are used under one lock; both
                // exit paths release it.
                isEndNodeLocked = m_mainWindow.m_acquireEndNodeAccessLock();

                SsTreeNode engineNodeList = m_mainWindow.ssGetEngineNodeList();
                SsClientNode reqEngineNode = null;
                // Linear search of the engine list by client id: the first node whose m_clientId
                // equals the requested engine id wins, and every child is cast to SsClientNode.
                foreach (SsClientNode node in engineNodeList.Nodes)
                {
                    if (node.m_clientId == reqEngineId)
                    {
                        reqEngineNode = node;
                        break;
                    }
                }

                // An unknown engine id fails the whole request.
                if (reqEngineNode == null)
                {
                    throw new Exception("Unable to find requested engine");
                }
                // An engine in state 1 is refused; offline config is read only for engines in any
                // other state.
                if (reqEngineNode.m_engState == 1)
                {
                    throw new Exception("Unable to load offline config for online engine");
                }

                // The path is relative to the process working directory: engine name eng1 gives
                // .\SimSANs_Engines\eng1, which all load helpers receive.
                string                      engDirName = ".\\SimSANs_Engines\\" + reqEngineNode.m_engName;
                DirectoryInfo               engDirInfo = new DirectoryInfo(engDirName);
                if (engDirInfo.Exists == false)
                {
                    throw new Exception("Cannot locate Engine " + reqEngineNode.m_engName  + " in agent server");
                }

                // The reply reuses the request's command id, code, client ids and source, with 2u
                // and 5u passed as fixed values in the third and fourth positions.
                SsPacket              resp = new SsPacket( cmndHdr.m_cmndId, 
                                                              cmndHdr.m_cmndCode, 
                                                              2u,
                                                              5u,
                                                              cmndHdr.m_conClientId, 
                                                              cmndHdr.m_engClientId, 
                                                              0,
                                                              cmndHdr.m_cmndSrc );
                
                
                int                         respPayloadLen = 0;
                // leftSize is the room after the first 168 bytes of the transmit buffer, the same
                // offset at which the engine header was read in the request; serialization updates
                // it by reference.
                leftSize = resp.m_xmitBuff.Length - 168;

                // The reply header echoes the engine id and name, sets m_isEngOnlineData to 0 and
                // the direction field to 2; the load helpers then attach whichever sections were
                // requested.
                SsLoadSaveEngineInfoHeader  respHdr = new SsLoadSaveEngineInfoHeader();
                respHdr.m_engineId = engInfoHdr.m_engineId;
                respHdr.m_isEngOnlineData = 0;
                respHdr.m_engCmdDir = 2;
                respHdr.m_szEngName = engInfoHdr.m_szEngName;

                // Flag bits select sections independently: 8 for VSAN data, 16 for switch data and
                // 512 for node data. For example, m_reqFlags 24 loads VSAN and switch data but no
                // node data, and flags with none of these bits send back a header with no sections
                // added.
                if ( (engInfoHdr.m_reqFlags & 8 ) > 0 )
                {
                    m_mainWindow.m_writeLog("*** request to load VSAN data ***", 0);
                    string                  vsanConfFileName = engDirName + "\\etc\\vsans.conf";
                    FileInfo                vsanConfFile = new FileInfo(vsanConfFileName);
                    // A missing vsans.conf aborts the whole request before any reply is built, so
                    // no partial reply goes out.
                    if (vsanConfFile.Exists == false)
                    {
                        throw new Exception("Cannot locate vsans.conf file for Engine " + reqEngineNode.m_engName + " in agent server");
                    }
                    // The helper receives the engine directory and the vsans.conf path that were
                    // checked just above.
                    __loadVsanData(respHdr, engDirName, vsanConfFileName);
                }

                if ( (engInfoHdr.m_reqFlags & 16) > 0 )
                {
                    m_mainWindow.m_writeLog("*** request to load SAN switch data ***", 0);
                    __loadSanSwData(respHdr, engDirName, reqEngineNode);
                }

                if ((engInfoHdr.m_reqFlags & 512) > 0)
                {
                    m_mainWindow.m_writeLog("*** request to load SAN node data ***", 0);
                    __loadSanNodeData(respHdr, engDirName, reqEngineNode);
                }

                // The engine header is serialized first so its length is known before the packet
                // header, which carries m_payloadLen, is written by resp.m_setDataIntoBuff.
                respPayloadLen = respHdr.m_setDataIntoBuff( ref resp.m_xmitBuff, ref resp.m_xmitBuffLen, ref leftSize );
                resp.m_status = 0;
                resp.m_reason = 0;
                resp.m_payloadLen = (uint)respPayloadLen;
                resp.m_setDataIntoBuff();

                // The reply is queued only if the command-queue lock was obtained. Otherwise
                // nothing is sent, and the method still finishes normally and releases both locks.
                isCmndQueLocked = m_sessCtrl.m_acquireCmndQueueAccessLock();
                if (isCmndQueLocked == true)
                {
                    m_sessCtrl.m_startNewCmnd( resp, m_socketSession );
                    m_mainWindow.m_writeLog("ACC command " + cmndHdr.m_cmndCode, 0);
                }
                m_sessCtrl.m_releaseCmndQueueAccessLock(isCmndQueLocked);

                // Locks are released in reverse order of acquisition: queue lock first, then the
                // end-node lock.
                m_mainWindow.m_releaseEndNodeAccessLock(isEndNodeLocked);
            }
            catch (Exception excp)
            {
                // These releases run with whatever flags were set before the failure, so a lock
                // not yet acquired is released with false.
                m_sessCtrl.m_releaseCmndQueueAccessLock(isCmndQueLocked);
                m_mainWindow.m_releaseEndNodeAccessLock(isEndNodeLocked);
                m_mainWindow.m_writeLog("Failure to execute load offline engine request from " + m_ipAddr.ToString() + ":" + m_port + ", reason: " + excp.Message, 0);
                // The exception message goes back to the requesting console with error code 9.
                m_ssReturnCmndErrorStatus( cmndHdr, excp.Message, 9 );
            }
        }

        /// <summary>
        /// Scans the VSAN list and returns the first VSAN whose m_vsanIdx equals idx, or null when
        /// none matches; list position plays no part.
        /// </summary>
        private SsVsan __getVsanByIdx( SsVsanDatabase vsanDb, int idx )
        {
            SsVsan                                  targetVsan = null;
            SsVsan                                  tmpVsan;

            for (int i = 0; i < vsanDb.m_vsanDb.Count; i++)
            {
                tmpVsan = (SsVsan)vsanDb.m_vsanDb[i];
                if (tmpVsan.m_vsanIdx == idx)
                {
                    return tmpVsan;
                }
            }

            return targetVsan;
        }

        /// <summary>
        /// Rewrites vsans.conf from saveEngReq.m_vsanData, deleting any existing file and creating
        /// it anew. VSANs are written in index order 0 to m_numVsans-1, looked up by m_vsanIdx
        /// rather than by list position, so the indices must form a gapless run; a missing index
        /// aborts with an exception.
        /// </summary>
        private void __saveVsanData(SsLoadSaveEngineInfoHeader saveEngReq, string engDirName, string vsanConfFileName)
        {
            MethodBase med = MethodInfo.GetCurrentMethod();
            string medName = "(" + med.Name + ") >> ";

            StreamWriter        vsanConfFileStStream = null;
            bool                vsanConfFileOpen = false;

            try
            {
                SsVsanDatabase      vsanDb = saveEngReq.m_vsanData;
                if (vsanDb == null)
                {
                    throw new Exception("null vsan data");
                }

                // m_numVsans, not the list count, drives the loop and the vsan_cnt value written
                // below.
                int                     numVsans = (int)vsanDb.m_numVsans;
                FileInfo                vsanConfFile = new FileInfo(vsanConfFileName);
                if (vsanConfFile.Exists == true)
                {
                    vsanConfFile.Delete();
                }

                vsanConfFileStStream = vsanConfFile.CreateText();
                vsanConfFileOpen = true;

                //************
                // write data
                //************
                vsanConfFileStStream.WriteLine("#####################################################");
                vsanConfFileStStream.WriteLine("# VSAN/VLAN settings for the whole fabric           #");
                vsanConfFileStStream.WriteLine("# Note: vsan[vsan_cnt-1] must always be VSAN/VLAN 1 #");
                vsanConfFileStStream.WriteLine("#####################################################");
                vsanConfFileStStream.WriteLine("vsan_cnt=" + numVsans);

                for (int i = 0; i < numVsans; i++)
                {
                    SsVsan          vsan = __getVsanByIdx(vsanDb, i);
                    if (vsan == null)
                    {
                        throw new Exception("Unable to locate vsan idx " + i);
                    }

                    vsanConfFileStStream.WriteLine();
                    vsanConfFileStStream.WriteLine();
                    vsanConfFileStStream.WriteLine("#==================== VSAN[" + i + "] ====================");
                    vsanConfFileStStream.WriteLine("vsan[" + i + "].idx=" + i);
                    vsanConfFileStStream.WriteLine("vsan[" + i + "].vsanId=" + vsan.m_vsanId);
                    vsanConfFileStStream.WriteLine("vsan[" + i + "].vlanId=" + vsan.m_vlanId);
                    vsanConfFileStStream.WriteLine("vsan[" + i + "].disabled=" + vsan.m_isDisabled);

                    // Each member switch gets a domainId line keyed by its own m_swIdx, followed
                    // by one line per module that has ports.
                    for (int j = 0; j < vsan.m_switches.Count; j++)
                    {
                        SsVsanSw    vsanSw = (SsVsanSw)vsan.m_switches[j];
                        vsanConfFileStStream.WriteLine("#----- member switch sw[" + vsanSw.m_swIdx + "] -----");
                        vsanConfFileStStream.WriteLine("vsan[" + i + "].sw[" + vsanSw.m_swIdx + "].domainId=" + vsanSw.m_domainId);

                        for (int k = 0; k < vsanSw.m_mods.Count; k++)
                        {
                            SsVsanSwMod m = (SsVsanSwMod)vsanSw.m_mods[k];
                            // Modules with no ports produce no line at all.
                            if (m.m_ports.Count > 0)
                            {
                                // Compresses port indices into runs; a port extends the run only
                                // if it is exactly one more than the previous, so list order
                                // matters. Trace for 0,1,2,5,7,8: 1 and 2 extend, 5 breaks giving
                                // 0-2,5, 7 breaks giving 0-2,5-5,7, and 8 is last and extends,
                                // giving 0-2,5-5,7-8. A single port yields just its index.
                                string portString = "";
                                SsVsanSwModPort p = (SsVsanSwModPort)m.m_ports[0];
                                int crtPort = (int)p.m_portIdx;
                                portString += crtPort;

                                for (int l = 1; l < m.m_ports.Count; l++)
                                {
                                    SsVsanSwModPort nextPort = (SsVsanSwModPort)m.m_ports[l];
                                    if (nextPort.m_portIdx == crtPort + 1)
                                    {
                                        crtPort = (int)nextPort.m_portIdx;
                                        // A run that reaches the last port is closed here, since
                                        // no later port will close it.
                                        if (l == m.m_ports.Count - 1)
                                        {
                                            portString += "-";
                                            portString += crtPort;
                                        }
                                    }
                                    else
                                    {
                                        // A break closes the current run with -end and starts a
                                        // new one after a comma.
                                        portString += "-";
                                        portString += crtPort;
                                        portString += ",";
                                        crtPort = (int)nextPort.m_portIdx;
                                        portString += crtPort;
                                    }
                                }

                                vsanConfFileStStream.WriteLine("vsan[" + i + "].sw[" + vsanSw.m_swIdx + "].mod[" + m.m_modIdx + "]=" + portString);
                            }
                        }
                    }
                }

                // Closing flushes the writer; clearing the flag keeps the catch block from closing
                // it again.
                vsanConfFileStStream.Close();
                vsanConfFileOpen = false;
            }
            catch (Exception excp)
            {
                // On failure, the writer is closed if still open and the error is rethrown with
                // the method name prefixed, for the caller to report.
                if (vsanConfFileStStream != null)
                {
                    if (vsanConfFileOpen == true)
                    {
                        vsanConfFileStStream.Close();
                    }
                }
                throw new Exception(medName + excp.Message);
            }
        }

        /// <summary>
        /// Writes saveEngReq.m_switchData into sanSwConfDir: regenerates the switch section of
        /// main.ini, rewrites one switch_N.conf per switch, and replaces the connectivity block in
        /// nedFileName. sanSwConfDir is joined to file names by plain concatenation, so it needs a
        /// trailing separator. main.ini is written only after every switch file, and the NED file
        /// last.
        /// </summary>
        private void __saveSanSwData(SsLoadSaveEngineInfoHeader saveEngReq, string sanSwConfDir, string nedFileName)
        {
            MethodBase med = MethodInfo.GetCurrentMethod();
            string medName = "(" + med.Name + ") >> ";

            StreamWriter        switchConfFileStStream = null;
            bool                switchConfFileOpen = false;

            try
            {
                // Collects one connection line per cabled port across all switches; it becomes the
                // new contents of the NED connectivity block.
                string                  simConnStr = "";
                string                  mainIniName = sanSwConfDir + "main.ini";

                StringBuilder           sb = new StringBuilder();
                string[]                allLns = System.IO.File.ReadAllLines(mainIniName);
                const string            limitStr = "SimSANs.sw[";
                const string            numSwitchStr = "SimSANs.numSwitches";
                const string            tagLine = "#----- Switch count, module count, port count, and domains -----";

                // Keeps every main.ini line except old switch lines, the tag line and the switch
                // count, so re-saving replaces them instead of piling up duplicates; the
                // regenerated block is appended after the tag at the end of the file.
                foreach (string line in allLns)
                {
                    if (! line.Contains(limitStr) && ! line.Contains(tagLine) && ! line.Contains(numSwitchStr) )
                    {
                        sb.Append(line + "\r\n");
                    }
                }
                sb.Append(tagLine + "\r\n");

                //*******************
                // save switch data
                //*******************
                SsSanFabric                 fabric = saveEngReq.m_switchData;
                if (fabric == null)
                {
                    throw new Exception("null san switch data");
                }

                // The switch count is the list size, and list entry i is written as sw[i] in
                // main.ini and as switch_i.conf.
                int                         numSw = fabric.m_switches.Count;
                sb.Append("SimSANs.numSwitches = " + numSw + "\r\n");

                for (int i = 0; i < numSw; i++)
                {
                    SsSanSw             sw = (SsSanSw)fabric.m_switches[i];
                    sb.Append("SimSANs.sw[" + i + "].numModules = " + sw.m_swModCnt + "\r\n");
                    sb.Append("SimSANs.sw[" + i + "].numPortsPerModule = " + sw.m_swModPortCnt + "\r\n");

                    // Each switch file is deleted and recreated; for example, switch 2 with
                    // directory conf\ gives conf\switch_2.conf.
                    string                  swConfFileName = sanSwConfDir + "switch_" + i.ToString() + ".conf";
                    FileInfo                swConfFile = new FileInfo(swConfFileName);
                    if (swConfFile.Exists == true)
                    {
                        swConfFile.Delete();
                    }
                    switchConfFileStStream = swConfFile.CreateText();
                    switchConfFileOpen = true;

                    //************
                    // write data
                    //************
                    switchConfFileStStream.WriteLine("switch_index=" + i.ToString());
                    switchConfFileStStream.WriteLine("switch_name=" + sw.m_szAlias);
                    switchConfFileStStream.WriteLine("switch_datactr=");
                    switchConfFileStStream.WriteLine("switch_cpu=");
                    switchConfFileStStream.WriteLine("switch_cpu_cnt=");
                    switchConfFileStStream.WriteLine("#*************************************************");
                    switchConfFileStStream.WriteLine("#DO NOT modify wwn and fcfmac, they are generated");
                    switchConfFileStStream.WriteLine("#values by the combination of vendor and addrbase");
                    switchConfFileStStream.WriteLine("#*************************************************");
                    switchConfFileStStream.WriteLine("wwn=" + sw.m_szSwWwn);
                    switchConfFileStStream.WriteLine("fcfmac=" + sw.m_szSwMac);
                    // Vendor and address base are written as six lowercase hex digits, so 0x1A2B
                    // becomes 001a2b.
                    switchConfFileStStream.WriteLine("vendor=" + sw.m_vendorId.ToString("x6"));
                    switchConfFileStStream.WriteLine("addrbase=" + sw.m_addrBase.ToString("x6"));
                    switchConfFileStStream.WriteLine("r_a_tov=" + sw.m_ratov.ToString());
                    switchConfFileStStream.WriteLine("e_d_tov=" + sw.m_edtov.ToString());
                    switchConfFileStStream.WriteLine("linecard_cpu=");
                    switchConfFileStStream.WriteLine("linecard_cpu_cnt=");
                    switchConfFileStStream.WriteLine("");
                    switchConfFileStStream.WriteLine("");
                    switchConfFileStStream.WriteLine("########################################################################################");
                    switchConfFileStStream.WriteLine("# Physical Port Settings                                                               #");
                    switchConfFileStStream.WriteLine("#--------------------------------------------------------------------------------------#");
                    switchConfFileStStream.WriteLine("# - WWPN     : World Wide Port Name                                                    #");
                    switchConfFileStStream.WriteLine("# - WWNN     : World Wide Node Name                                                    #");
                    switchConfFileStStream.WriteLine("# - MAC      : MAC Address                                                             #");
                    switchConfFileStStream.WriteLine("# - NumLEP   : Max Number of Link-end Ports / Logical Physical Ports Supported         #");
                    switchConfFileStStream.WriteLine("#            : (for FCoE only, currently support only 1 LEP)                           #");
                    switchConfFileStStream.WriteLine("# - PtMode   : Port Mode (1 - node, 2 - fabric, 3 - isl, 4 - node proxy)               #");
                    switchConfFileStStream.WriteLine("# - RxBuffCnt: Receiver Buffer Count                                                   #");
                    switchConfFileStStream.WriteLine("# - FwRscCnt : Firmware Resource Count                                                 #");
                    switchConfFileStStream.WriteLine("# - SFP      : SFP type (2G - 1, 4G - 2, SFP+ 8G - 3, SPF+ 10G - 17, SFP+ Twinax - 33) #");
                    switchConfFileStStream.WriteLine("# - ConnMode : Connection Mode (1 - P2P, 2 - Auto)                                     #");
                    switchConfFileStStream.WriteLine("# - DtRate   : Data Rate (1 - 2G, 2 - Auto, 3 - 4G, 4 - 8G, 5 - 10G)                   #");
                    switchConfFileStStream.WriteLine("# - FrmSize  : Frame Payload Size                                                      #");
                    switchConfFileStStream.WriteLine("# - MTU      : MAC Frame MTU (default 2500 baby jumbo)                                 #");
                    switchConfFileStStream.WriteLine("# - Enable   : Initial port state (1 - enable, 0 or \"-\" - disable)                     #");
                    switchConfFileStStream.WriteLine("########################################################################################");

                    for (int j = 0; j < sw.m_mods.Count; j++)
                    {
                        SsSanSwMod  mod = (SsSanSwMod)sw.m_mods[j];
                        // Each module adds a linecard type line to main.ini: fcoe when m_isFcoe is
                        // 1, fc for any other value.
                        sb.Append("SimSANs.sw[" + i + "].linecard[" + j + "].type = " + (mod.m_isFcoe == 1 ? "\"fcoe\"" : "\"fc\"") + "\r\n");

                        for (int k = 0; k < mod.m_ports.Count; k++)
                        {
                            SsSanSwModPort      port = (SsSanSwModPort)mod.m_ports[k];
                            // Builds the pipe-separated port line in the column order of the
                            // header written above. WWNN is always -, and Enable is inverted from
                            // m_portDisabled, so 1 becomes 0 and any other value becomes 1.
                            string              confLn = "linecard[" + j + "].port[" + k + "]=";

                            confLn += port.m_szFxWwn + "|";
                            confLn += "-|";
                            confLn += port.m_szFxMac + "|";
                            confLn += port.m_numLeps + "|";
                            confLn += port.m_portType + "|";
                            confLn += port.m_recvBufCnt + "|";
                            confLn += port.m_exchAlloc + "|";
                            confLn += port.m_sfpType + "|";
                            confLn += port.m_topoConf + "|";
                            confLn += port.m_dataRateConf + "|";
                            confLn += port.m_frameSize + "|";
                            confLn += port.m_macMtu + "|";
                            confLn += (port.m_portDisabled == 1 ? "0" : "1");

                            // A port counts as cabled only when both its own and its neighbour's m
                            // ids differ from uint.MaxValue. For example, m_mxId 4, m_adjMxId 9
                            // and adjacent type 1 on port 3 of module 0 of switch 1 give
                            // m[4].mlink <--> m[9].mlink; followed by //sw[1][0][3] <-->
                            // host[...].
                            if (port.m_mxId != uint.MaxValue && port.m_adjMxId != uint.MaxValue)
                            {
                                string                      adjEntType = "unknown_entity";
                                string                      modAndPortStr = "sw[" + i + "][" + j + "][" + k + "] <--> ";
                                // Adjacent type 1 maps to host, 2 to dev, 3 to sw; any other value
                                // keeps unknown_entity.
                                switch ( port.m_adjType )
                                {
                                    case 1:
                                        adjEntType = "host";
                                        break;

                                    case 2:
                                        adjEntType = "dev";
                                        break;

                                    case 3:
                                        adjEntType = "sw";
                                        break;
                                }
                                // Connection lines end with \n only, unlike the \r\n lines built
                                // for main.ini.
                                simConnStr = simConnStr +
                                             "        m[" + port.m_mxId + "].mlink <--> m[" + port.m_adjMxId + "].mlink;        //" 
                                             + modAndPortStr + adjEntType + "[" + port.m_adjLocEntityIdx + "][" + port.m_adjLocModuleIdx + "][" + port.m_adjLocPortIdx + "]\n";
                            }

                            switchConfFileStStream.WriteLine(confLn);
                        }



                    }
                    switchConfFileStStream.WriteLine();
                    switchConfFileStStream.WriteLine();
                    switchConfFileStStream.WriteLine("###############################");
                    switchConfFileStStream.WriteLine("# LEP (Link-end Port) Setting #");
                    switchConfFileStStream.WriteLine("# (Currently not available)   #");
                    switchConfFileStStream.WriteLine("###############################");
                    // The writer is closed and set to null for each switch, so the catch block
                    // never closes a stream from an earlier switch.
                    switchConfFileStStream.Close();
                    switchConfFileOpen = false;
                    switchConfFileStStream = null;
                }

                // main.ini is rewritten in one call, after every switch file has been written.
                System.IO.File.WriteAllText(mainIniName, sb.ToString());

                // The link block is rewritten also when no port is cabled any more, so pulled
                // cables do not come back from the old block.
                if (simConnStr != "" || File.Exists(nedFileName))
                {
                    // Copies the NED file line by line: lines between the start and end markers
                    // are dropped, the start marker is kept and followed by simConnStr, and the
                    // end marker is kept. If the end marker never appears, every line after the
                    // start marker is dropped.
                    StringBuilder       sb4MgmtNedFile = new StringBuilder();
                    string[]            allLns4MgmtNedNile = System.IO.File.ReadAllLines(nedFileName);
                    const string        conToken = "//DO NOT DELETE THIS LINE: Matrix Switch Port Connectivity Start";
                    const string        conEndToken = "//DO NOT DELETE THIS LINE: Matrix Switch Port Connectivity End";
                    bool                isWrimmingLines = false;
                    foreach (string line in allLns4MgmtNedNile)
                    {
                        if ( line.Contains(conEndToken) )
                        {
                            sb4MgmtNedFile.Append(line + "\n");
                            isWrimmingLines = false;
                        }
                        else if ( line.Contains(conToken) )
                        {
                            sb4MgmtNedFile.Append(line + "\n");
                            sb4MgmtNedFile.Append(simConnStr);
                            isWrimmingLines = true;
                        }
                        else if ( isWrimmingLines == false )
                        {
                            sb4MgmtNedFile.Append(line + "\n");
                        }
                    }

                    // All lines are rejoined with \n, whatever line endings the file had before.
                    System.IO.File.WriteAllText(nedFileName, sb4MgmtNedFile.ToString());
                }
            }
            catch (Exception excp)
            {
                // Closes the writer of the switch file in progress when the failure hit, then
                // rethrows with the method name prefixed; switch files finished earlier stay
                // rewritten.
                if (switchConfFileStStream != null)
                {
                    if (switchConfFileOpen == true)
                    {
                        switchConfFileStStream.Close();
                    }
                }
                throw new Exception(medName + excp.Message);
            }
        }
    }
}
