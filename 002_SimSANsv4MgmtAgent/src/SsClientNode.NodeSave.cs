/*
 * Saves the in-memory SAN node set to disk as plain-text configuration. It rewrites main.ini and
 * regenerates one host_N.conf for each type-1 node and one device_N.conf for each type-2 node.
 * __saveNodeData first drops every main.ini line that contains one of the host or device markers.
 * It keeps the other lines in their original order and appends freshly built host and device
 * sections after them. Node files are written one at a time through a single StreamWriter, each
 * closed before the next opens, and main.ini is written only after all node files succeed.
 */
using System;
using System.Text;
using System.Reflection;
using System.IO;

using SimSANs_v4_Common;

namespace SimSANs_v4_MgmtAgent
{
    public partial class SsClientNode : SsTreeNode
    {
        #region Internal Managed Functions

        /// <summary>
        /// Requires that saveEngReq.m_nodeData is non-null and that main.ini already exists in
        /// nodeConfDir. nodeConfDir is joined to file names by plain string concatenation, so it
        /// must already end with a path separator. For example, "cfg/" plus "main.ini" gives
        /// "cfg/main.ini", while "cfg" would give "cfgmain.ini".
        /// </summary>
        private void __saveNodeData(SsLoadSaveEngineInfoHeader saveEngReq,
                                       string nodeConfDir,
                                       string nedFileName)
        {
            MethodBase methodBase                   = MethodBase.GetCurrentMethod();
            // Error prefix built from the reflected method name, giving "(__saveNodeData) >> ".
            // Every exception leaving this method carries it in front of the original message.
            string     apiName                      = "(" + methodBase.Name + ") >> ";
            // The writer and its flag are declared outside the try so the catch block can close a
            // node file left open by a failure. Only one writer is ever live, and swActive is true
            // only between CreateText and Close.
            StreamWriter swNodeConf                 = null;
            bool        swActive                    = false;

            try
            {
                // 
                // Read main config file
                // 
                string szMainConfFilePath = nodeConfDir + "main.ini";
                StringBuilder szMainConfData = new StringBuilder();
                // Reading happens before the node data is checked, so a missing or unreadable
                // main.ini fails first. In that case nothing is written, even when the node data
                // is null.
                string [] mainConfLines = System.IO.File.ReadAllLines( szMainConfFilePath );
                // The six markers are matched with Contains, so any line holding them as a
                // substring is discarded. That includes per-adapter keys such as
                // SimSANs.host[0].adapter[1].type, which are all regenerated below.
                string szNodeEntry     = "SimSANs.host[";
                string szNumNodeEntry  = "SimSANs.numHosts";
                string szNodeHeader    = "#----- Host count, adapter count, port count, and cpu count -----";

                string szDevEntry      = "SimSANs.dev[";
                string szNumDevEntry   = "SimSANs.numDevices";
                string szDevHeader     = "#----- Device count, CHIP count, port count, LUN client, client count, and cpu count -----";

                foreach( string confLine in mainConfLines )
                {
                    // A line survives only if it contains none of the six markers. For example,
                    // "SimSANs.numHosts = 2" is dropped, while an unrelated "SimSANs.foo = 1" is
                    // kept in its original position.
                    if ( !confLine.Contains( szNodeEntry ) && 
                         !confLine.Contains( szNodeHeader ) &&
                         !confLine.Contains( szNumNodeEntry ) &&
                         !confLine.Contains( szDevEntry ) &&
                         !confLine.Contains( szDevHeader ) &&
                         !confLine.Contains( szNumDevEntry ) )
                    {
                        // Lines are rejoined with explicit CRLF, so main.ini uses CRLF on every
                        // platform. The node files instead use the StreamWriter's default newline.
                        szMainConfData.Append(confLine + "\r\n");
                    }
                }
                
                SsAllSanNodes sanNodes = saveEngReq.m_nodeData;

                // Check node data first
                if (sanNodes == null)
                {
                    // Thrown inside the try, so it reaches the caller as "(__saveNodeData) >> null
                    // san node data".
                    throw (new Exception("null san node data"));
                }

                // A separate counting pass is needed because the numHosts and numDevices lines
                // must be written before the per-node entries. Nodes whose type is neither 1 nor 2
                // are counted nowhere and get no file.
                int clientNodeCnt = 0;
                int deviceNodeCnt = 0;
                for (int k = 0; k < sanNodes.m_nodes.Count; k++)
                {
                    SsOneNode oneNode = (SsOneNode)sanNodes.m_nodes[k];
                    if (oneNode.m_nodeType == 1)
                    {
                        clientNodeCnt++;
                    }
                    else if (oneNode.m_nodeType == 2 )
                    {
                        deviceNodeCnt++;
                    }
                }
                
                // Update Client Node Section
                {
                    // The host section always goes after all retained lines. With no type-1 nodes
                    // it still consists of the header plus "SimSANs.numHosts = 0".
                    szMainConfData.Append(szNodeHeader + "\r\n");
                    szMainConfData.Append("SimSANs.numHosts = " + clientNodeCnt + "\r\n");
                    for (int k = 0; k < sanNodes.m_nodes.Count; k++)
                    {
                        SsOneNode oneNode = (SsOneNode)sanNodes.m_nodes[k];
                        if (oneNode.m_nodeType == 1)
                        {
                            //
                            // Generate host_NN.conf
                            //
                            szMainConfData.Append("SimSANs.host[" + oneNode.m_nodeIdx + "].numAdapters = " + oneNode.m_adaptCnt + "\r\n");
                            szMainConfData.Append("SimSANs.host[" + oneNode.m_nodeIdx + "].numPortsPerAdapter = " + oneNode.m_adaptPortCnt + "\r\n");
                            szMainConfData.Append("SimSANs.host[" + oneNode.m_nodeIdx + "].cpuCnt = " + oneNode.m_nodeCpuCnt + "\r\n");

                            // For example, nodeConfDir "cfg/" and index 3 give "cfg/host_3.conf".
                            // Two host nodes with the same index write the same path, and the
                            // later one in the list overwrites the earlier.
                            string szNodeConfPath = nodeConfDir + "host_" + oneNode.m_nodeIdx.ToString() + ".conf";

                            FileInfo nodeFile = new FileInfo(szNodeConfPath);
                            // Removing the old file first ensures the new content fully replaces
                            // it.
                            if (nodeFile.Exists) {
                                nodeFile.Delete();
                            }
                            // The flag is raised right after the file is created so the catch
                            // block knows this writer must be closed.
                            swNodeConf = nodeFile.CreateText();
                            swActive = true;
                            swNodeConf.WriteLine("host_index=" + oneNode.m_nodeIdx.ToString() );
                            swNodeConf.WriteLine("host_name=" + oneNode.m_szAlias);
                            // The data-center key is always written with an empty value.
                            swNodeConf.WriteLine("host_datactr=");
                            swNodeConf.WriteLine("host_cpu=" + oneNode.m_szCpuModel );
                            swNodeConf.WriteLine("");                                  
                            // "x6" formats as lowercase hex padded to at least six digits. For
                            // example, 0x1A2B becomes "001a2b".
                            swNodeConf.WriteLine("adapter_vendor=" + oneNode.m_vendorId.ToString("x6") );
                            swNodeConf.WriteLine("");
                            swNodeConf.WriteLine("scsi_queue_depth=" + oneNode.m_scsiQueDepth );
                            swNodeConf.WriteLine("scsi_cmnd_tov=" + oneNode.m_scsiTov);
                            swNodeConf.WriteLine("");
                            swNodeConf.WriteLine("");

                            // This banner is copied verbatim into the output as documentation. The
                            // pipe-separated port lines written below follow the column order it
                            // lists.
                            swNodeConf.WriteLine("########################################################################################");
                            swNodeConf.WriteLine("# Physical Port Settings                                                               #");
                            swNodeConf.WriteLine("#--------------------------------------------------------------------------------------#");
                            swNodeConf.WriteLine("# - WWPN     : World Wide Port Name                                                    #");
                            swNodeConf.WriteLine("# - WWNN     : World Wide Node Name                                                    #");
                            swNodeConf.WriteLine("# - MAC      : MAC Address                                                             #");
                            swNodeConf.WriteLine("# - NumLEP   : Max Number of Link-end Ports / Logical Physical Ports Supported         #");
                            swNodeConf.WriteLine("#            : (for FCoE only, currently support only 1 LEP)                           #");
                            swNodeConf.WriteLine("# - PtMode   : Port Mode (1 - node, 2 - fabric, 3 - isl, 4 - node proxy)               #");
                            swNodeConf.WriteLine("# - RxBuffCnt: Receiver Buffer Count                                                   #");
                            swNodeConf.WriteLine("# - FwRscCnt : Firmware Resource Count                                                 #");
                            swNodeConf.WriteLine("# - SFP      : SFP type (2G - 1, 4G - 2, SFP+ 8G - 3, SPF+ 10G - 17, SFP+ Twinax - 33) #");
                            swNodeConf.WriteLine("# - ConnMode : Connection Mode (1 - P2P, 2 - Auto)                                     #");
                            swNodeConf.WriteLine("# - DtRate   : Data Rate (1 - 2G, 2 - Auto, 3 - 4G, 4 - 8G, 5 - 10G)                   #");
                            swNodeConf.WriteLine("# - FrmSize  : Frame Payload Size                                                      #");
                            swNodeConf.WriteLine("# - MTU      : MAC Frame MTU (default 2500 baby jumbo)                                 #");
                            swNodeConf.WriteLine("# - Enable   : Initial port state (1 - enable, 0 or \"-\" - disable)                     #");
                            swNodeConf.WriteLine("########################################################################################");

                            for(int i = 0; i<oneNode.m_adapters.Count; i++)
                            {
                                SsOneNodeAdapt adapter = (SsOneNodeAdapt)oneNode.m_adapters[i];
                                // Writes one type entry per adapter into main.ini. Only m_isFcoe
                                // equal to 1 yields "fcoe"; any other value yields "fc".
                                szMainConfData.Append("SimSANs.host[" + oneNode.m_nodeIdx + "].adapter[" + i + "].type = " +
                                                                        ( (adapter.m_isFcoe == 0x1) ? "\"fcoe\"" : "\"fc\"" ) + "\r\n");

                                for(int j = 0; j<adapter.m_ports.Count; j++)
                                {
                                    SsOneNodeAdaptPort port = (SsOneNodeAdaptPort)adapter.m_ports[j];
                                    // Each port line holds 13 pipe-separated fields after
                                    // "adapter[i].port[j]=". MAC, NPIV and MTU are always "-", and
                                    // the port mode is always 1.
                                    string szPort = "adapter[" + i.ToString() + "].port[" + j.ToString() + "]=";
                                    szPort += port.m_szWwpn + "|";                  // WWPN
                                    szPort += port.m_szWwnn + "|";                  // WWNN
                                    szPort += "-|";                                 // MAC
                                    szPort += "-|";                                 // NPIV
                                    szPort += "1|";                                 // PtMode
                                    szPort += port.m_recvBufCnt + "|";              // RxBuffCnt      
                                    szPort += port.m_exchAlloc + "|";               // FwRscCnt  
                                    szPort += port.m_sfpType + "|";                 // SFP
                                    szPort += port.m_topoConf + "|";                // ConnMode
                                    szPort += port.m_dataRateConf + "|";            // DtRate
                                    szPort += port.m_frameSize + "|";               // FrmSize
                                    szPort += "-|";                                 // MTU
                                    // Enable is the inverse of the disabled flag. m_portDisabled
                                    // equal to 1 writes "0", and any other value writes "1".
                                    szPort += ( (port.m_portDisabled == 0x1) ? "0" : "1" ); //Enable
                                    swNodeConf.WriteLine(szPort);
                                }
                            }
                            swNodeConf.WriteLine("");
                            swNodeConf.WriteLine("");

                            swNodeConf.WriteLine("####################################################################");
                            swNodeConf.WriteLine("# Virutal Port Settings                                            #");
                            swNodeConf.WriteLine("#------------------------------------------------------------------#");
                            swNodeConf.WriteLine("# - WWPN     : World Wide Port Name                                #");
                            swNodeConf.WriteLine("# - WWNN     : World Wide Node Name                                #");
                            swNodeConf.WriteLine("# - TgtLuns  : Max number of LUNs can be assigned from each target #");
                            swNodeConf.WriteLine("# - Func     : Function: BIT_1 (2) - Initiator, BIT_0 (1) - Target #");
                            swNodeConf.WriteLine("# - SPN      : Symbolic Port Name                                  #");
                            swNodeConf.WriteLine("# - SRR      : FCP-2 Error Recovery: 0 - disabled, 1 - enabled     #");
                            swNodeConf.WriteLine("# - PortDown : Remote device port down timer                       #");
                            swNodeConf.WriteLine("# - LinkDown : HBA port link down timer                            #");
                            swNodeConf.WriteLine("# - ID       : Unique adapter id (to be used by SCSI host number)  #");
                            swNodeConf.WriteLine("####################################################################");

                            // A second pass over the same adapters and ports produces the
                            // virtual-port section. Only ports with NPIV entries produce lines,
                            // and the LEP index is always written as 0.
                            for (int i = 0; i < oneNode.m_adapters.Count; i++)
                            {
                                SsOneNodeAdapt adapter = (SsOneNodeAdapt)oneNode.m_adapters[i];
                                for (int j = 0; j < adapter.m_ports.Count; j++)
                                {
                                    SsOneNodeAdaptPort port = (SsOneNodeAdaptPort)adapter.m_ports[j];
                                    for (int n = 0; n < port.m_npiv.Count; n++)
                                    {
                                        SsOneNodeAdaptPortNpiv npiv = (SsOneNodeAdaptPortNpiv)port.m_npiv[n];
                                        string szVPort = "adapter[" + i.ToString() + "].port[" + j.ToString() + "].lep[0].npiv[" + n.ToString() + "]=";
                                        szVPort += npiv.m_szWwpn + "|";                      // VPort WWPN
                                        // The virtual WWNN is derived from the virtual WWPN bytes.
                                        // The first 8 bytes are copied and the low nibble of byte
                                        // 0 is cleared, so a first byte of 0x2A becomes 0x20.
                                        // Array.Copy throws if m_wwpn holds fewer than 8 bytes,
                                        // which aborts the whole save.
                                        byte[] nsWwnn = new byte[8];
                                        Array.Copy(npiv.m_wwpn, nsWwnn, 8);
                                        nsWwnn[0] &= 0xf0;
                                        string vportWwnn = SsConst.ssWwnToString(nsWwnn);
                                        szVPort += vportWwnn + "|";                         // VPort WWNN
                                        // Target max LUN is fixed at 256, and SRR, port-down and
                                        // link-down are fixed at 0, 60 and 60. Only the WWNs,
                                        // function, symbolic name and host id come from the NPIV
                                        // entry.
                                        szVPort += "256|";                                  // Np target max lun
                                        szVPort += npiv.m_portFunc + "|";                   // Port Function
                                        szVPort += npiv.m_szSymName + "|";                  // Symbolic Port Name
                                        szVPort += "0|60|60|";                              // SRR, Port down, link down
                                        szVPort += npiv.m_hostId;                           // Additional host ID
                                        swNodeConf.WriteLine(szVPort);
                                    }
                                }
                            }
                            swNodeConf.WriteLine("");
                            swNodeConf.WriteLine("");

                            swNodeConf.WriteLine("##############################################################");
                            swNodeConf.WriteLine("# IO Generator Settings                                      #");
                            swNodeConf.WriteLine("#------------------------------------------------------------#");
                            swNodeConf.WriteLine("# - LUWWN      : Logical Unit WWN                            #");
                            swNodeConf.WriteLine("# - MaxBlk     : Max Number of Blocks                        #");
                            swNodeConf.WriteLine("# - StartBlk   : Start Block                                 #");
                            swNodeConf.WriteLine("# - IOSize     : IO Request Size                             #");
                            swNodeConf.WriteLine("# - IOSizeUnit : IO Request Size Unit: 1 - B, 2 - KB, 3 - MB #");
                            swNodeConf.WriteLine("# - SeqRatio   : Sequential IO Percentage                    #");
                            swNodeConf.WriteLine("# - RdRatio    : Read IO Percentage                          #");
                            swNodeConf.WriteLine("# - BurstLen   : Burst Length                                #");
                            swNodeConf.WriteLine("# - BurstDly   : Burst Delay                                 #");
                            swNodeConf.WriteLine("# - Enable     : Initial State: 1 - enabled, 0 - disabled    #");
                            swNodeConf.WriteLine("##############################################################");

                            // The count line comes from the list length, so it always matches the
                            // number of io_gen lines that follow.
                            swNodeConf.WriteLine("iogen_cnt=" + oneNode.m_ioGens.Count.ToString());
                            for (int i = 0; i < oneNode.m_ioGens.Count; i++)
                            {
                                SsOneNodeIoGen ioGen = (SsOneNodeIoGen)oneNode.m_ioGens[i];
                                string szIoGen = "io_gen[" + i.ToString() + "]=";
                                // A device WWN equal to the all-zero string is written as "-". Any
                                // other value is written as stored.
                                szIoGen += (ioGen.m_szDevWwn == "00:00:00:00:00:00:00:00") ? "-|": ioGen.m_szDevWwn + "|"; // Device WWN
                                // Field order on each line is device WWN, max block 0, start block
                                // 0, max outstanding IOs, request size, size unit, sequential
                                // ratio, read ratio, burst length 1, burst delay 0 and enable, for
                                // 11 fields in total.
                                szIoGen += "0|0|"; //Max block and start block
                                szIoGen += ioGen.m_maxOutstdIos + "|";  // Max outstanding IOs
                                szIoGen += ioGen.m_reqSize + "|";  // IO Req size
                                szIoGen += ioGen.m_reqSizeUnit + "|";  // IO Req size unit (1: Bytes, 2: KB, 3: MB)                     
                                szIoGen += ioGen.m_seqRatio + "|";  // Sequential IO 
                                szIoGen += ioGen.m_readRatio + "|";  // Read IO   
                                szIoGen += "1|0|"; // Burst len and delay
                                // Only m_isEnabled equal to 1 writes "1"; any other value writes
                                // "0".
                                szIoGen += (ioGen.m_isEnabled == 0x1) ? "1" : "0"; // Enabled or not
                                swNodeConf.WriteLine(szIoGen);
                            }


                            // Closing flushes the buffered text to disk. Clearing the flag and the
                            // reference stops the catch block from closing this writer a second
                            // time.
                            swNodeConf.Close();
                            swActive = false;
                            swNodeConf = null;
                        }
                    }
                    // Update Device Node Section
                    szMainConfData.Append( szDevHeader + "\r\n" );
                    szMainConfData.Append("SimSANs.numDevices = " + deviceNodeCnt + "\r\n");

                    // A third pass over all nodes handles type-2 nodes. Each one gets its main.ini
                    // entries and a device_N.conf built the same way as the host files, with FEIB
                    // in place of adapter.
                    for (int k = 0; k < sanNodes.m_nodes.Count; k++)
                    {
                        SsOneNode oneNode = (SsOneNode)sanNodes.m_nodes[k];
                        if (oneNode.m_nodeType == 2)
                        {
                            //
                            // Generate device_NN.conf
                            //
                            szMainConfData.Append("SimSANs.dev[" + oneNode.m_nodeIdx + "].numFEIBs = " + oneNode.m_adaptCnt + "\r\n");
                            szMainConfData.Append("SimSANs.dev[" + oneNode.m_nodeIdx + "].numPortsPerFEIB = " + oneNode.m_adaptPortCnt + "\r\n");
                            szMainConfData.Append("SimSANs.dev[" + oneNode.m_nodeIdx + "].arrayCpuCnt = " + oneNode.m_nodeCpuCnt + "\r\n");

                            string szNodeConfPath = nodeConfDir + "device_" + oneNode.m_nodeIdx.ToString() + ".conf";

                            FileInfo nodeFile = new FileInfo(szNodeConfPath);
                            if (nodeFile.Exists) {
                                nodeFile.Delete();
                            }
                            swNodeConf = nodeFile.CreateText();
                            swActive = true;
                            swNodeConf.WriteLine("device_index=" + oneNode.m_nodeIdx.ToString() );
                            swNodeConf.WriteLine("device_name=" + oneNode.m_szAlias);
                            // The device header matches the host header except that it has no SCSI
                            // queue-depth or timeout lines.
                            swNodeConf.WriteLine("device_datactr=");
                            swNodeConf.WriteLine("device_cpu=" + oneNode.m_szCpuModel );
                            swNodeConf.WriteLine("");                                  
                            swNodeConf.WriteLine("adapter_vendor=" + oneNode.m_vendorId.ToString("x6") );
                            swNodeConf.WriteLine("");
                            swNodeConf.WriteLine("");

                            swNodeConf.WriteLine("########################################################################################");
                            swNodeConf.WriteLine("# Physical Port Settings                                                               #");
                            swNodeConf.WriteLine("#--------------------------------------------------------------------------------------#");
                            swNodeConf.WriteLine("# - WWPN     : World Wide Port Name                                                    #");
                            swNodeConf.WriteLine("# - WWNN     : World Wide Node Name                                                    #");
                            swNodeConf.WriteLine("# - MAC      : MAC Address                                                             #");
                            swNodeConf.WriteLine("# - NumLEP   : Max Number of Link-end Ports / Logical Physical Ports Supported         #");
                            swNodeConf.WriteLine("#            : (for FCoE only, currently support only 1 LEP)                           #");
                            swNodeConf.WriteLine("# - PtMode   : Port Mode (1 - node, 2 - fabric, 3 - isl, 4 - node proxy)               #");
                            swNodeConf.WriteLine("# - RxBuffCnt: Receiver Buffer Count                                                   #");
                            swNodeConf.WriteLine("# - FwRscCnt : Firmware Resource Count                                                 #");
                            swNodeConf.WriteLine("# - SFP      : SFP type (2G - 1, 4G - 2, SFP+ 8G - 3, SPF+ 10G - 17, SFP+ Twinax - 33) #");
                            swNodeConf.WriteLine("# - ConnMode : Connection Mode (1 - P2P, 2 - Auto)                                     #");
                            swNodeConf.WriteLine("# - DtRate   : Data Rate (1 - 2G, 2 - Auto, 3 - 4G, 4 - 8G, 5 - 10G)                   #");
                            swNodeConf.WriteLine("# - FrmSize  : Frame Payload Size                                                      #");
                            swNodeConf.WriteLine("# - MTU      : MAC Frame MTU (default 2500 baby jumbo)                                 #");
                            swNodeConf.WriteLine("# - Enable   : Initial port state (1 - enable, 0 or \"-\" - disable)                     #");
                            swNodeConf.WriteLine("########################################################################################");

                            for(int i = 0; i<oneNode.m_adapters.Count; i++)
                            {
                                SsOneNodeAdapt adapter = (SsOneNodeAdapt)oneNode.m_adapters[i];
                                // Each FEIB adds a driver CPU count and a type entry to main.ini.
                                // Within the device file, the FEIB's feib_cpu line comes directly
                                // before that FEIB's port lines.
                                szMainConfData.Append("SimSANs.dev[" + oneNode.m_nodeIdx + "].feib[" + i + "].drvCpuCnt = " + adapter.m_adaptCpuCnt + "\r\n");
                                szMainConfData.Append("SimSANs.dev[" + oneNode.m_nodeIdx + "].feib[" + i + "].type = " +
                                                                        ( (adapter.m_isFcoe == 0x1) ? "\"fcoe\"" : "\"fc\"" ) + "\r\n");

                                swNodeConf.WriteLine("feib[" + i + "].feib_cpu=" + adapter.m_szAdaptCpuModel);
                                for(int j = 0; j<adapter.m_ports.Count; j++)
                                {
                                    SsOneNodeAdaptPort port = (SsOneNodeAdaptPort)adapter.m_ports[j];
                                    // Uses the same 13-field layout as the host port lines, with a
                                    // "feib" prefix in place of "adapter".
                                    string szPort = "feib[" + i.ToString() + "].port[" + j.ToString() + "]=";
                                    szPort += port.m_szWwpn + "|";                  // WWPN
                                    szPort += port.m_szWwnn + "|";                  // WWNN
                                    szPort += "-|";                                 // MAC
                                    szPort += "-|";                                 // NPIV
                                    szPort += "1|";                                 // PtMode
                                    szPort += port.m_recvBufCnt + "|";              // RxBuffCnt      
                                    szPort += port.m_exchAlloc + "|";               // FwRscCnt  
                                    szPort += port.m_sfpType + "|";                 // SFP
                                    szPort += port.m_topoConf + "|";                // ConnMode
                                    szPort += port.m_dataRateConf + "|";            // DtRate
                                    szPort += port.m_frameSize + "|";               // FrmSize
                                    szPort += "-|";                                 // MTU
                                    szPort += ( (port.m_portDisabled == 0x1) ? "0" : "1" ); //Enable
                                    swNodeConf.WriteLine(szPort);
                                }
                            }
                            swNodeConf.WriteLine("");
                            swNodeConf.WriteLine("");

                            swNodeConf.WriteLine("####################################################################");
                            swNodeConf.WriteLine("# Virutal Port Settings                                            #");
                            swNodeConf.WriteLine("#------------------------------------------------------------------#");
                            swNodeConf.WriteLine("# - WWPN     : World Wide Port Name                                #");
                            swNodeConf.WriteLine("# - WWNN     : World Wide Node Name                                #");
                            swNodeConf.WriteLine("# - TgtLuns  : Max number of LUNs can be assigned from each target #");
                            swNodeConf.WriteLine("# - Func     : Function: BIT_1 (2) - Initiator, BIT_0 (1) - Target #");
                            swNodeConf.WriteLine("# - SPN      : Symbolic Port Name                                  #");
                            swNodeConf.WriteLine("# - SRR      : FCP-2 Error Recovery: 0 - disabled, 1 - enabled     #");
                            swNodeConf.WriteLine("# - PortDown : Remote device port down timer                       #");
                            swNodeConf.WriteLine("# - LinkDown : HBA port link down timer                            #");
                            swNodeConf.WriteLine("# - ID       : Unique adapter id (to be used by SCSI host number)  #");
                            swNodeConf.WriteLine("####################################################################");

                            for (int i = 0; i < oneNode.m_adapters.Count; i++)
                            {
                                SsOneNodeAdapt adapter = (SsOneNodeAdapt)oneNode.m_adapters[i];
                                for (int j = 0; j < adapter.m_ports.Count; j++)
                                {
                                    SsOneNodeAdaptPort port = (SsOneNodeAdaptPort)adapter.m_ports[j];
                                    for (int n = 0; n < port.m_npiv.Count; n++)
                                    {
                                        SsOneNodeAdaptPortNpiv npiv = (SsOneNodeAdaptPortNpiv)port.m_npiv[n];
                                        // Uses the same field layout and constants as the host
                                        // virtual-port lines, with a "feib" prefix.
                                        string szVPort = "feib[" + i.ToString() + "].port[" + j.ToString() + "].lep[0].npiv[" + n.ToString() + "]=";
                                        szVPort += npiv.m_szWwpn + "|";                      // VPort WWPN
                                        byte[] nsWwnn = new byte[8];
                                        Array.Copy(npiv.m_wwpn, nsWwnn, 8);
                                        // Here the virtual WWNN clears the low nibble of byte 3
                                        // rather than byte 0. For example, a fourth byte of 0x5F
                                        // becomes 0x50 while bytes 0 to 2 and 4 to 7 are kept.
                                        nsWwnn[3] &= 0xf0;
                                        string vportWwnn = SsConst.ssWwnToString(nsWwnn);
                                        szVPort += vportWwnn + "|";                         // VPort WWNN
                                        szVPort += "256|";                                  // Np target max lun
                                        szVPort += npiv.m_portFunc + "|";                   // Port Function
                                        szVPort += npiv.m_szSymName + "|";                  // Symbolic Port Name
                                        szVPort += "0|60|60|";                              // SRR, Port down, link down
                                        szVPort += npiv.m_hostId;                           // Additional host ID
                                        swNodeConf.WriteLine(szVPort);
                                    }
                                }
                            }
                            swNodeConf.WriteLine("");
                            swNodeConf.WriteLine("");

                            swNodeConf.WriteLine("#############################################");
                            swNodeConf.WriteLine("# Logical Unit Settings                     #");
                            swNodeConf.WriteLine("#-------------------------------------------#");
                            swNodeConf.WriteLine("# - LUWWN    : Logical Unit WWN             #");
                            swNodeConf.WriteLine("# - DeviceId : LUN Identifier               #");
                            swNodeConf.WriteLine("# - BlkSize  : Block Size in Byte           #");
                            swNodeConf.WriteLine("# - Capacity : LUN Capacity in GB           #");
                            swNodeConf.WriteLine("# - B0       : Standary Inquiry Data Byte-0 #");
                            swNodeConf.WriteLine("# - B1       : Standary Inquiry Data Byte-1 #");
                            swNodeConf.WriteLine("# - B2       : Standary Inquiry Data Byte-2 #");
                            swNodeConf.WriteLine("# - B3       : Standary Inquiry Data Byte-3 #");
                            swNodeConf.WriteLine("# - B4       : Standary Inquiry Data Byte-4 #");
                            swNodeConf.WriteLine("# - B5       : Standary Inquiry Data Byte-5 #");
                            swNodeConf.WriteLine("# - B6       : Standary Inquiry Data Byte-6 #");
                            swNodeConf.WriteLine("# - B7       : Standary Inquiry Data Byte-7 #");
                            swNodeConf.WriteLine("# - InqStr   : Inquiry String               #");
                            swNodeConf.WriteLine("#############################################");

                            // The count comes from the list length, matching the number of lun
                            // lines.
                            swNodeConf.WriteLine("device_lun_cnt=" + oneNode.m_scsiDevs.Count.ToString());
                            for (int i = 0; i < oneNode.m_scsiDevs.Count; i++)
                            {
                                SsOneNodeScsiDev scsiDev = (SsOneNodeScsiDev)oneNode.m_scsiDevs[i];
                                string szLun = "lun[" + i.ToString() + "]=";
                                // The LUN WWN is formatted from the first 8 bytes of m_devWwid.
                                // Array.Copy throws if fewer than 8 bytes are stored.
                                byte[] nsWwid = new byte[8];
                                Array.Copy(scsiDev.m_devWwid, nsWwid, 8);
                                string szWwid = SsConst.ssWwnToString(nsWwid);
                                szLun += szWwid + "|";                               // LUWWN
                                szLun += scsiDev.m_osDevId + "|";                    // Device Id
                                // Block size is always written as 512, whatever the device entry
                                // holds. Capacity is then written as stored.
                                szLun += "512|";                                     // Block Size Fixed to 512 Byte
                                szLun += scsiDev.m_capacity + "|";                   // Lun capacity in GB
                                // The eight standard-inquiry byte columns B0 to B7 are written as
                                // the same fixed values for every LUN. Only the trailing inquiry
                                // string comes from the device entry.
                                szLun += "0|0|4|50|91|0|0|2|";                       // An Data Disk[B0~B7] 
                                szLun += scsiDev.m_szInqStr;                         // Inquiry string
                                swNodeConf.WriteLine(szLun);
                            }
                            swNodeConf.WriteLine("");
                            swNodeConf.WriteLine("");

                            swNodeConf.WriteLine("###############################################");
                            swNodeConf.WriteLine("# Host Client Settings                        #");
                            swNodeConf.WriteLine("#---------------------------------------------#");
                            swNodeConf.WriteLine("# - HostId : Host Client Identifier           #");
                            swNodeConf.WriteLine("# - Init0  : Initiator Port 0                 #");
                            swNodeConf.WriteLine("# - Init1  : Initiator Port 1                 #");
                            swNodeConf.WriteLine("# - Init2  : Initiator Port 2                 #");
                            swNodeConf.WriteLine("# - Init3  : Initiator Port 3                 #");
                            swNodeConf.WriteLine("# - Tgt0   : Target Port 0                    #");
                            swNodeConf.WriteLine("# - Tgt1   : Target Port 1                    #");
                            swNodeConf.WriteLine("# - Tgt2   : Target Port 2                    #");
                            swNodeConf.WriteLine("# - Tgt3   : Target Port 3                    #");
                            swNodeConf.WriteLine("# - LUN0   : DeviceId of the 1st LUN assigned #");
                            swNodeConf.WriteLine("# - LUN1   : DeviceId of the 2nd LUN assigned #");
                            swNodeConf.WriteLine("# ......   : ......                           #");
                            swNodeConf.WriteLine("# - LUNn   : DeviceId of the nth LUN assigned #");
                            swNodeConf.WriteLine("###############################################");

                            // The count comes from the list length, matching the number of client
                            // lines.
                            swNodeConf.WriteLine("device_client_cnt=" + oneNode.m_clients.Count.ToString());
                            for (int i = 0; i < oneNode.m_clients.Count; i++)
                            {
                                SsOneNodeClient client = (SsOneNodeClient)oneNode.m_clients[i];
                                string szClient = "client[" + i.ToString() + "]=";
                                // Every client line has a fixed shape: host id, then exactly four
                                // initiator slots, then exactly four target slots, then zero or
                                // more LUN device ids.
                                szClient += client.m_hostId.ToString() + "|";         // Host ID   
                                for (int j = 0; j < client.m_init.Count; j++)
                                {
                                    // At most four initiators are written; any beyond the fourth
                                    // are skipped.
                                    if (j >= 4)
                                    {
                                        break;
                                    }
                                    SsOneNodeClientPort initPort = (SsOneNodeClientPort)client.m_init[j];
                                    szClient += initPort.m_szWwpn + "|";   // Initiator Port 
                                }
                                // Missing initiator slots are padded with "-|". When there are
                                // four or more initiators this loop does not run.
                                for (int j = client.m_init.Count; j < 4; j++)
                                {
                                    szClient += "-|";       // Initiator Port 
                                }

                                // Separators are written after a target only where another field
                                // follows. Slots 0 to 2 always get "|", and slot 3 gets one only
                                // if LUN ids follow, so the line never ends with a stray bar.
                                for (int j = 0; j < client.m_tgt.Count; j++)
                                {
                                    if (j >= 4)
                                    {
                                        break;
                                    }
                                    SsOneNodeClientPort tgtPort = (SsOneNodeClientPort)client.m_tgt[j];
                                    szClient += tgtPort.m_szWwpn;   // Target Port 
                                    if (j < 3)
                                    {
                                        szClient += "|";
                                    }

                                    if (j == 3 && client.m_lun.Count > 0)
                                    {
                                        szClient += "|";
                                    }
                                }
                                // Empty target slots are filled with "-" under the same separator
                                // rule. For example, host id 5, initiators A and B, target T, and
                                // LUNs 7 and 9 give "client[0]=5|A|B|-|-|T|-|-|-|7|9". With no
                                // LUNs the line ends in "-".
                                for (int j = client.m_tgt.Count; j < 4; j++)
                                {
                                    szClient += "-";       // Target Port 
                                    if (j < 3)
                                    {
                                        szClient += "|";
                                    }

                                    if (j == 3 && client.m_lun.Count > 0)
                                    {
                                        szClient += "|";
                                    }
                                }

                                // LUN device ids are joined with "|" and have no trailing
                                // separator.
                                for (int j = 0; j < client.m_lun.Count; j++)
                                {
                                    SsOneNodeClientLun lun = (SsOneNodeClientLun)client.m_lun[j];
                                    szClient += lun.m_deviceId;
                                    if (j < client.m_lun.Count - 1)
                                    {
                                        szClient += "|";
                                    }
                                }
                                swNodeConf.WriteLine(szClient);
                            }
                            swNodeConf.WriteLine("");
                            swNodeConf.WriteLine("");

                            swNodeConf.WriteLine("#########################");
                            swNodeConf.WriteLine("# Backend Storage Types #");
                            swNodeConf.WriteLine("#########################");
                            // The selected backend index is written as stored and is not checked
                            // against the number of backends.
                            swNodeConf.WriteLine("backend_selected=" + oneNode.m_backendIdx);
                            swNodeConf.WriteLine("backend_type_cnt=" + oneNode.m_backends.Count);
                            for (int i = 0; i < oneNode.m_backends.Count; i++)
                            {
                                SsOneNodeBackend backend = (SsOneNodeBackend)oneNode.m_backends[i];
                                // Each backend line holds the name, then sequential low, high and
                                // distribution, then random low, high and distribution. A
                                // distribution value of 1 writes "n", and any other value writes
                                // "u". For example, seq 0..10 with dist 1 and rnd 5..20 with dist
                                // 0 give "name|0|10|n|5|20|u".
                                string szBackend = 
                                    "backend[" + i.ToString() + "]=" + 
                                    backend.m_szBackendName + "|" + 
                                    backend.m_seqRangeLo.ToString() + "|" + 
                                    backend.m_seqRangeHi.ToString() + "|" + 
                                    ((backend.m_seqDist == 1) ? "n" : "u") + "|" +
                                    backend.m_rndRangeLo.ToString() + "|" + 
                                    backend.m_rndRangeHi.ToString() + "|" + 
                                    ((backend.m_rndDist == 1) ? "n" : "u"); 
                                swNodeConf.WriteLine(szBackend);
                            }
                            swNodeConf.WriteLine("");
                            // Closing flushes the device file. The flag and reference are reset
                            // exactly as for host files.
                            swNodeConf.Close();
                            swActive = false;
                            swNodeConf = null;
                        }
                    }
                }

                // main.ini is overwritten only after every node file has been written. If a node
                // file fails earlier, main.ini keeps its old content, but node files already
                // rewritten in this call stay on disk.
                File.WriteAllText(szMainConfFilePath, szMainConfData.ToString());
                // A completion marker goes to the main window log, and only after main.ini has
                // been written.
                m_mainWindow.m_writeLog("_____DONE_WRITE_NODE_OFFLINE____", 0);
            }
            catch (Exception e)
            {
                // Only a writer still marked active is closed. Files that were already closed are
                // left alone.
                if (swNodeConf != null)
                {
                    if (swActive)
                    {
                        swNodeConf.Close();
                    }
                }
                // Only the message is carried into the new exception, with the method-name prefix.
                // The original exception type and stack trace are not attached, so callers see a
                // plain Exception.
                throw new Exception(apiName + e.Message);
            }
        }
        #endregion
    }
}
