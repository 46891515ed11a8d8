/*
 * Builds the description of every simulated SAN node for one engine from the files in its etc
 * folder. main.ini supplies the host and device counts and the per-node adapter, port and CPU
 * counts. Each host_N.conf or device_N.conf supplies names, port settings, NPIV entries, IO
 * generators, LUNs, clients and backends. Hosts are loaded before devices because a device's
 * client entries look up initiator ports in the same SsAllSanNodes collection. Out-of-range values
 * mostly fall back to defaults. Missing files, zero counts, ids rejected by the validators and
 * unsuitable transceiver types abort the load with an exception.
 */
using System;
using System.Windows.Forms;
using System.Xml.Schema;
using System.Net.Sockets;
using System.Resources;
using System.Reflection;
using System.IO;

using SimSANs_v4_Common;

namespace SimSANs_v4_MgmtAgent
{
	public partial class SsClientNode : SsTreeNode
	{
		/// <summary>
		/// Fills loadEngRsp.m_nodeData from the configuration files under engDirName. myEngNode is
		/// read only for its engine name, which appears in the missing-file messages. Nothing is
		/// returned: the caller sees results through loadEngRsp and failures through the rethrown
		/// exception.
		/// </summary>
		private void __loadSanNodeData(SsLoadSaveEngineInfoHeader loadEngRsp, string engDirName, SsClientNode myEngNode)
		{
            // The current method's name is captured by reflection so the catch block can prefix
            // every failure message, giving text such as "(__loadSanNodeData) >>
            // host[2].numAdapters = zero".
            System.Reflection.MethodBase thisMethod = System.Reflection.MethodInfo.GetCurrentMethod();
            string funcName = "(" + thisMethod.Name + ") >> ";

            try
            {
                // Every per-node count (hosts, devices, adapters, ports, CPUs, FCoE flags) comes
                // from this one main.ini. The per-node .conf files read later hold only
                // attributes.
                string cmnFile = engDirName + @"\etc\main.ini";
                string keyword = "SimSANs.numHosts=";
                // A count of zero is accepted and means no nodes of that kind are loaded; the loop
                // below simply does not run.
                int numHosts = SsConst.ssGetIntValueFromFileByKeyword(cmnFile, keyword);
                keyword = "SimSANs.numDevices=";
                int numDevices = SsConst.ssGetIntValueFromFileByKeyword(cmnFile, keyword);

                // validate
                if ((numHosts < 0) || (numDevices < 0))
                {
                    // Negative counts are rejected before m_nodeData is replaced, so this failure
                    // leaves whatever the response object held before.
                    throw new Exception("Invalid numHosts (" + numHosts + ") or numDevices (" + numDevices + ")");
                }

                // instantiate node data
                loadEngRsp.m_nodeData = new SsAllSanNodes();

                // get host data
                for (int nodeIdx = 0; nodeIdx < numHosts; ++nodeIdx)
                {
                    // At most 64 hosts are read. A larger numHosts is cut off without an error,
                    // and m_numNodes later counts only the nodes actually added.
                    if (nodeIdx >= 64)
                    {
                        break;
                    }

                    // Host files are named by zero-based index, for example host_0.conf through
                    // host_3.conf for numHosts = 4. Every index below the cap must have its file.
                    string fileName = engDirName + @"\etc\host_" + nodeIdx.ToString() + ".conf";
                    FileInfo fi = new FileInfo(fileName);
                    if (!fi.Exists)
                    {
                        // The engine name is included so the message identifies which engine's
                        // folder lacks the file.
                        throw new Exception("Cannot locate " + fileName + " file for Engine " + myEngNode.m_engName + " in agent server");
                    }

                    // Node type 1 is used for hosts here and 2 for devices in the second loop; the
                    // same value is passed again to ssGetMxIdByIdxAndType for each port.
                    SsOneNode thisNode = new SsOneNode();
                    thisNode.m_nodeType = 1;
                    thisNode.m_nodeIdx = (uint)nodeIdx;
                    // Adapter, port and CPU counts come from main.ini through helpers that take
                    // true in this loop and false in the device loop. A zero from any of them
                    // aborts the load.
                    thisNode.m_adaptCnt = (uint)__getNodeAdaptCnt (nodeIdx, cmnFile, true);
                    if (thisNode.m_adaptCnt == 0)
                    {
                        throw new Exception ("host[" + nodeIdx + "].numAdapters = zero");
                    }
                    thisNode.m_adaptPortCnt = (uint)__getNodeAdaptPortCnt(nodeIdx, cmnFile, true);
                    if (thisNode.m_adaptPortCnt == 0)
                    {
                        throw new Exception("host[" + nodeIdx + "].numPortsPerAdapter = zero");
                    }
                    // The log line is written before the CPU and file-level attributes are read,
                    // so the counts appear in the log even when a later check throws.
                    m_mainWindow.m_writeLog("host[" + nodeIdx + "]: numAdapters = " + thisNode.m_adaptCnt + ", numPortPerAdapter = " + thisNode.m_adaptPortCnt, 0);

                    // Power state and CPU id start at zero; only the CPU count is configured, and
                    // it must be nonzero.
                    thisNode.m_isPowerOn = 0;
                    thisNode.m_nodeCpuId = 0;
                    thisNode.m_nodeCpuCnt = (uint)__getNodeCpuCnt(nodeIdx, cmnFile, true);
                    if (thisNode.m_nodeCpuCnt == 0)
                    {
                        throw new Exception("host[" + nodeIdx + "].cpuCnt = zero");
                    }
                    // An empty host_cpu value falls back to a fixed default model name rather than
                    // failing.
                    bool isConfigured = false;
                    keyword = "host_cpu=";
                    string hostCpu = SsConst.ssGetStringValueFromFileByKeyword(fileName, keyword, ref isConfigured);
                    if (hostCpu.Length <= 0)
                    {
                        hostCpu = "XEON_E5405";
                    }
                    // The model name is cut to 32 bytes. A 40-character name keeps its first 32
                    // bytes, and m_nodeCpuModelLen records how many bytes of m_cpuModel are
                    // meaningful.
                    thisNode.m_nodeCpuModelLen = (uint)(hostCpu.Length > 32 ? 32 : hostCpu.Length);
                    System.Array.Copy(SsConst.ssStringToByteArray(hostCpu), thisNode.m_cpuModel, thisNode.m_nodeCpuModelLen);
                    keyword = "adapter_vendor=";
                    isConfigured = false;
                    string adaptVendorId = SsConst.ssGetStringValueFromFileByKeyword(fileName, keyword, ref isConfigured);
                    // An empty adapter_vendor gives the built-in default. Otherwise the text is
                    // parsed as hexadecimal, so "1A2B" yields 0x1A2B, and non-hex text makes
                    // Convert throw a FormatException that ends in the outer catch.
                    if (adaptVendorId.Length == 0)
                    {
                        thisNode.m_vendorId = 0x5185A0;
                    }
                    else
                    {
                        thisNode.m_vendorId = (uint)Convert.ToInt32(adaptVendorId, 16);
                    }
                    keyword = "host_name=";
                    // Only the returned string is used here; an empty host_name becomes "N/A".
                    string hostName = SsConst.ssGetStringValueFromFileByKeyword(fileName, keyword, ref isConfigured);
                    if (hostName.Length <= 0)
                    {
                        hostName = "N/A";
                    }
                    // The alias is cut to 64 bytes, and m_aliasLen holds the copied length. The
                    // scratch buffer is reused later for NPIV symbolic names.
                    thisNode.m_aliasLen = (uint)(hostName.Length > 64 ? 64 : hostName.Length);
                    byte[] scratch = SsConst.ssStringToByteArray(hostName);
                    System.Array.Copy (scratch, thisNode.m_alias, thisNode.m_aliasLen);

                    // Hosts carry no SCSI LUNs of their own, so the count is zero. LUNs are filled
                    // only in the device loop.
                    thisNode.m_scsiDevCnt = 0;

                    keyword = "scsi_cmnd_tov=";
                    // A zero timeout falls back to 10 seconds' worth of the configured unit, as
                    // stored; a zero queue depth below falls back to 32.
                    thisNode.m_scsiTov = (uint)SsConst.ssGetIntValueFromFileByKeyword(fileName, keyword);
                    if (thisNode.m_scsiTov <= 0)
                    {
                        thisNode.m_scsiTov = 10;
                    }

                    keyword = "scsi_queue_depth=";
                    thisNode.m_scsiQueDepth = (uint)SsConst.ssGetIntValueFromFileByKeyword(fileName, keyword);
                    if (thisNode.m_scsiQueDepth <= 0)
                    {
                        thisNode.m_scsiQueDepth = 32;
                    }

                    keyword = "iogen_cnt=";
                    // iogen_cnt is stored here and read again after the adapters are built, where
                    // it drives the io_gen loop. Both reads use the same key and file.
                    thisNode.m_ioGenCnt = (uint)SsConst.ssGetIntValueFromFileByKeyword(fileName, keyword);
                    thisNode.m_clientCnt = 0;

                    // Adapters beyond four are not built. Because of the count check after this
                    // loop, a host configured with more adapters ends in a mismatch exception: six
                    // configured gives four built, and 6 != 4 throws.
                    for (int adaptIdx = 0; adaptIdx < thisNode.m_adaptCnt; adaptIdx++)
                    {
                        if (adaptIdx >= 4)
                        {
                            break;
                        }
                        SsOneNodeAdapt thisAdapt = new SsOneNodeAdapt();
                        thisAdapt.m_adaptIdx = (uint)adaptIdx;
                        // The FCoE flag comes from main.ini per node and adapter. It later selects
                        // the port protocol and both the default and the allowed transceiver
                        // types.
                        thisAdapt.m_isFcoe = __checkNodeAdaptFcoe(nodeIdx, adaptIdx, cmnFile, true);
                        thisAdapt.m_adaptCpuId = 0;
                        thisAdapt.m_adaptCpuCnt = 0;
                        // Host adapters have no CPU of their own, so the CPU fields are zeroed and
                        // the 32-byte model buffer is cleared. Device adapters fill these in.
                        thisAdapt.m_adaptCpuModelLen = 0;
                        Array.Clear(thisAdapt.m_adaptCpuModel, 0, 32);
                        
                        // Ports per adapter are capped at four for hosts. As with adapters, the
                        // later count check turns a larger numPortsPerAdapter into an exception,
                        // for example 8 configured against 4 built.
                        for (int portIdx = 0; portIdx < thisNode.m_adaptPortCnt; portIdx++)
                        {
                            if (portIdx >= 4)
                            {
                                break;
                            }
                            SsOneNodeAdaptPort thisPort = new SsOneNodeAdaptPort();
                            thisPort.m_portIdx = (uint)portIdx;
                            // Runtime link state (status, rate, topology, credit, VSAN, VLAN,
                            // event flag) starts at zero. Only the configured counterparts are
                            // taken from the file below.
                            thisPort.m_numLeps = 1;
                            thisPort.m_linkStatus = 0;
                            thisPort.m_dataRate = 0;
                            thisPort.m_topo = 0;
                            thisPort.m_bbCredit = 0;
                            // The protocol mirrors the adapter: 1 when m_isFcoe is 1, otherwise 0.
                            thisPort.m_protocol = thisAdapt.m_isFcoe == 1 ? 1u : 0u;
                            thisPort.m_vsanId = 0;
                            thisPort.m_vlanId = 0;
                            thisPort.m_setPortEvent = 0;
                            Array.Clear(thisPort.m_fabPortWwn, 0, 8);
                            Array.Clear(thisPort.m_lepMac, 0, 8);

                            uint nodeType = 1;
                            // m_mxId is derived from the node type and the node, adapter and port
                            // indices by the shared helper, so it depends on these indices being
                            // final at this point.
                            thisPort.m_mxId = (uint)SsConst.ssGetMxIdByIdxAndType((int)nodeType, (int)thisNode.m_nodeIdx, (int)thisAdapt.m_adaptIdx, (int)thisPort.m_portIdx);
                            // The adjacency fields start at uint.MaxValue instead of 0, because 0
                            // is a valid entity, module and port index in these loops.
                            thisPort.m_adjMxId = uint.MaxValue;
                            thisPort.m_adjLocEntityIdx = uint.MaxValue;
                            thisPort.m_adjLocModuleIdx = uint.MaxValue;
                            thisPort.m_adjLocPortIdx = uint.MaxValue;
                            thisPort.m_adjType = 0;
                            thisPort.m_cablePushed = 0;
                            // Each port has an optional line keyed by adapter and port index, such
                            // as adapter[1].port[2]=. isConfigured reports whether the key was
                            // present.
                            keyword = "adapter[" + adaptIdx.ToString() + "].port[" + portIdx.ToString() + "]=";
                            isConfigured = false;
                            string portConfig = SsConst.ssGetStringValueFromFileByKeyword(fileName, keyword, ref isConfigured);

                            // Defaults are set before parsing, so any field that is absent, '-',
                            // or out of range keeps them: configured rate 2, topology 2,
                            // transceiver 33 for FCoE or 3 for FC, 12 receive buffers, 512
                            // exchanges, 2048-byte frames, MTU 2500, and the port disabled.
                            thisPort.m_dataRateConf = 2;
                            thisPort.m_topoConf = 2;
                            thisPort.m_sfpType = (uint)(thisAdapt.m_isFcoe == 1 ? 33 : 3);
                            thisPort.m_recvBufCnt = 12;
                            thisPort.m_exchAlloc = 512;
                            thisPort.m_exchFree = thisPort.m_exchAlloc;
                            thisPort.m_frameSize = 2048;
                            thisPort.m_macMtu = 2500;
                            thisPort.m_portDisabled = 1;

                            if (isConfigured)
                            {
                                // The line is a pipe-separated list read by position: 0 fills
                                // m_wwpn, 1 m_wwnn, 2 triggers the MAC derivation, 5 receive
                                // buffers, 6 exchanges, 7 transceiver, 8 topology, 9 data rate, 10
                                // frame size, 11 MTU, 12 enable flag. Positions 3, 4 and beyond 12
                                // are parsed but not stored.
                                string[] attrs = portConfig.Split("|".ToCharArray());
                                for (int attrIdx = 0; attrIdx < attrs.Length; attrIdx++)
                                {
                                    // A '-' placeholder skips its field, except at position 2,
                                    // which runs the MAC derivation whenever that field exists.
                                    if ((attrs[attrIdx] == "-") && (attrIdx != 2))
                                    {
                                        continue;
                                    }
                                    uint val = 0;
                                    // Positions 2 and up are numeric. Any text there other than
                                    // '-' must parse as an integer, or Convert.ToInt32 throws and
                                    // the load aborts through the outer catch.
                                    if ((attrIdx >= 2) && (attrs[attrIdx] != "-"))
                                    {
                                        val = (uint)Convert.ToInt32(attrs[attrIdx]);
                                    }
                                    switch (attrIdx)
                                    {
                                        case 0:
                                            // A WWN is accepted only when it is exactly 23
                                            // characters long; any other length leaves m_wwpn as
                                            // it was.
                                            if (attrs[attrIdx].Length == 23)
                                            {
                                                SsConst.ssStr2Wwn(SsConst.ssStringToByteArray(attrs[attrIdx]), thisPort.m_wwpn);
                                            }
                                            break;
                                        case 1:
                                            // The same 23-character rule applies to the node WWN.
                                            if (attrs[attrIdx].Length == 23)
                                            {
                                                SsConst.ssStr2Wwn(SsConst.ssStringToByteArray(attrs[attrIdx]), thisPort.m_wwnn);
                                            }
                                            break;
                                        case 2:
                                            // Position 2 depends on positions 0 and 1 having been
                                            // handled earlier in this same loop, since it reads
                                            // m_wwpn. Bytes 2 to 7 of m_wwpn are copied, then
                                            // bytes 3 to 5 are overwritten, so only m_wwpn[2..4]
                                            // survive. For host 5, adapter 1, port 2 the MAC ends
                                            // 0x25, 0x01, 0x02 (32 + 5 = 37).
                                            System.Array.Copy(thisPort.m_wwpn, 2, thisPort.m_burnInMac, 0, 6);
                                            thisPort.m_burnInMac[3] = (byte)(32 + nodeIdx);
                                            thisPort.m_burnInMac[4] = (byte)adaptIdx;
                                            thisPort.m_burnInMac[5] = (byte)portIdx;
                                            break;
                                        case 5:
                                            // Zero keeps the default receive buffer count of 12.
                                            if (val > 0)
                                            {
                                                thisPort.m_recvBufCnt = val;
                                            }
                                            break;
                                        case 6:
                                            // A positive value replaces the allocation; the free
                                            // count is assigned the same parsed value.
                                            if (val > 0)
                                            {
                                                thisPort.m_exchAlloc = val;
                                            }
                                            thisPort.m_exchFree = val;
                                            break;
                                        case 7:
                                            // Values 1 to 33 replace the default, then the
                                            // resulting type is checked against the adapter: FCoE
                                            // ports accept only 17 or 33, and FC ports only 1, 2
                                            // or 3. An FC port given 17 passes the range test but
                                            // throws here, while 40 is ignored and the default 3
                                            // passes.
                                            if ((val >= 1) && (val <= 33))
                                            {
                                                thisPort.m_sfpType = val;
                                            }
                                            if (thisAdapt.m_isFcoe == 1)
                                            {
                                                if ((thisPort.m_sfpType != 17) && (thisPort.m_sfpType != 33))
                                                {
                                                    throw new Exception("Incorrect transceiver type for FCoE port host[" + thisNode.m_nodeIdx + "].adapter[" + thisAdapt.m_adaptIdx + "].port[" + thisPort.m_portIdx + "]");
                                                }
                                            }
                                            else
                                            {
                                                if ((thisPort.m_sfpType != 1) &&
                                                    (thisPort.m_sfpType != 2) &&
                                                    (thisPort.m_sfpType != 3))
                                                {
                                                    throw new Exception("Incorrect transceiver type for FC port host[" + thisNode.m_nodeIdx + "].adapter[" + thisAdapt.m_adaptIdx + "].port[" + thisPort.m_portIdx + "]");
                                                }
                                            }
                                            break;
                                        case 8:
                                            // Only topology 1 or 2 is taken; anything else keeps
                                            // 2.
                                            if ((val == 2) || (val == 1))
                                            {
                                                thisPort.m_topoConf = val;
                                            }
                                            break;
                                        case 9:
                                            // A data rate of 1 to 5 is taken; 0 or 6 keeps the
                                            // default 2.
                                            if ((val >= 1) && (val <= 5))
                                            {
                                                thisPort.m_dataRateConf = val;
                                            }
                                            break;
                                        case 10:
                                            // Frame sizes below 2048 are ignored, so the size can
                                            // only be raised from its default.
                                            if (val >= 2048)
                                            {
                                                thisPort.m_frameSize = val;
                                            }
                                            break;
                                        case 11:
                                            // The MTU follows the same rule with a floor of 2500.
                                            if (val >= 2500)
                                            {
                                                thisPort.m_macMtu = val;
                                            }
                                            break;
                                        case 12:
                                            // Only the value 1 enables the port. Any other value,
                                            // or a line without position 12, leaves the port
                                            // disabled.
                                            if (val == 1)
                                            {
                                                thisPort.m_portDisabled = 0;
                                            }
                                            break;
                                    }
                                }
                            }

                            // Up to 64 NPIV slots are probed per port by key, such as
                            // adapter[0].port[1].lep[0].npiv[5]=. Missing and empty slots are
                            // skipped, so entries are packed into m_npiv in slot order, and a list
                            // position need not equal its slot number.
                            for (int npivIdx = 0; npivIdx < 64; npivIdx++)
                            {
                                keyword = "adapter[" + adaptIdx.ToString() + "].port[" + portIdx.ToString() + "].lep[0].npiv[" + npivIdx.ToString() + "]=";
                                isConfigured = false;
                                portConfig = SsConst.ssGetStringValueFromFileByKeyword(fileName, keyword, ref isConfigured);
                                // An empty string covers both a missing key and an empty value, so
                                // neither adds an entry.
                                if (portConfig == "")
                                {
                                    continue;
                                }
                                if (isConfigured)
                                {
                                    // Runtime NPIV state (online flag, port id, name-server and
                                    // target counts, MAC) starts cleared; only the fields below
                                    // come from the file.
                                    SsOneNodeAdaptPortNpiv thisNpiv = new SsOneNodeAdaptPortNpiv();
                                    thisNpiv.m_isOnline = 0;
                                    thisNpiv.m_portId = 0;
                                    thisNpiv.m_snsCnt = 0;
                                    thisNpiv.m_tgtCnt = 0;
                                    Array.Clear(thisNpiv.m_mac, 0, 8);
                                    if ((isConfigured) && (portConfig != ""))
                                    {
                                        // NPIV fields by position: 0 fills m_wwpn when it is 23
                                        // characters long, 3 is m_portFunc, 4 the symbolic name,
                                        // and 8 the host id; other positions are ignored. Unlike
                                        // the port line, '-' is not skipped here, so a '-' at
                                        // position 3 or 8 makes Convert.ToInt32 throw.
                                        string[] attrs = portConfig.Split("|".ToCharArray());
                                        for (int attrIdx = 0; attrIdx < attrs.Length; attrIdx++)
                                        {
                                            switch (attrIdx)
                                            {
                                                case 0:
                                                    if (attrs[attrIdx].Length == 23)
                                                    {
                                                        SsConst.ssStr2Wwn(SsConst.ssStringToByteArray(attrs[attrIdx]), thisNpiv.m_wwpn);
                                                    }
                                                    break;
                                                case 3:
                                                    thisNpiv.m_portFunc = (uint)Convert.ToInt32(attrs[attrIdx]);
                                                    break;
                                                case 4:
                                                    thisNpiv.m_symNameLen = 0;
                                                    if (attrs[attrIdx].Length > 0)
                                                    {
                                                        // The symbolic name is cut to 64 bytes, with its
                                                        // length kept in m_symNameLen; an empty field leaves
                                                        // the length at 0.
                                                        thisNpiv.m_symNameLen = (uint)(attrs[attrIdx].Length > 64
                                                            ? 64 : attrs[attrIdx].Length);
                                                        scratch = SsConst.ssStringToByteArray(attrs[attrIdx]);
                                                        System.Array.Copy(scratch, thisNpiv.m_symName, thisNpiv.m_symNameLen);
                                                    }
                                                    break;
                                                case 8:
                                                    thisNpiv.m_hostId = (uint)Convert.ToInt32(attrs[attrIdx]);
                                                    // When this check runs, thisPort.m_npiv holds only
                                                    // entries from earlier slots of the same port,
                                                    // because this entry is appended after its fields
                                                    // are parsed.
                                                    bool isHostIdValid = __validateNpivHostId(npivIdx, (int)thisNpiv.m_hostId, thisPort);
                                                    if (!isHostIdValid)
                                                    {
                                                        throw new Exception("Found duplicate host id " + thisNpiv.m_hostId + " for host[" + nodeIdx + "] adapter[" + adaptIdx + "].port[" + portIdx + "].lep[0].npiv[" + npivIdx + "]");
                                                    }
                                                    break;
                                            }
                                        }
                                    }
                                    // m_numNpiv is refreshed after each append, so it equals the
                                    // list length at every step.
                                    thisPort.m_npiv.Add(thisNpiv);
                                    thisPort.m_numNpiv = (uint)thisPort.m_npiv.Count;
                                }
                            }
                            // The finished port is appended to its adapter, and m_numPorts is kept
                            // equal to the list length.
                            thisAdapt.m_ports.Add(thisPort);
                            thisAdapt.m_numPorts = (uint)thisAdapt.m_ports.Count;
                        }
                        // With the four-port cap above, this throws only when numPortsPerAdapter
                        // exceeds four.
                        if ((uint)thisNode.m_adaptPortCnt != thisAdapt.m_ports.Count)
                        {
                            throw new Exception("Mismatch port count for host[" + thisNode.m_nodeIdx + "].adapter[" + thisAdapt.m_adaptIdx + "]: " + thisNode.m_adaptPortCnt + ", " + thisAdapt.m_ports.Count);
                        }
                        thisNode.m_adapters.Add(thisAdapt);
                    }
                    // Likewise this throws only when more than four adapters were configured for
                    // the host.
                    if ((uint)thisNode.m_adaptCnt != thisNode.m_adapters.Count)
                    {
                        throw new Exception("Mismatch adapter count for host[" + thisNode.m_nodeIdx + "]: " + thisNode.m_adaptCnt + ", " + thisNode.m_adapters.Count);
                    }

                    // iogen_cnt is read again. Each io_gen[n] line from 0 to count-1 that exists
                    // and is nonempty becomes one generator, so m_ioGenCnt can exceed
                    // m_ioGens.Count when lines are missing.
                    keyword = "iogen_cnt=";
                    thisNode.m_ioGenCnt = (uint)SsConst.ssGetIntValueFromFileByKeyword(fileName, keyword);
                    if (thisNode.m_ioGenCnt > 0)
                    {
                        for (int genCnt = 0; genCnt < (int)thisNode.m_ioGenCnt; ++genCnt)
                        {
                            keyword = "io_gen[" + genCnt.ToString() + "]=";
                            isConfigured = false;
                            string ioGen = SsConst.ssGetStringValueFromFileByKeyword(fileName, keyword, ref isConfigured);
                            if ((isConfigured) && (ioGen != ""))
                            {
                                SsOneNodeIoGen thisIoGen = new SsOneNodeIoGen();
                                // m_indexMajor records the line number n, so gaps in the numbering
                                // survive in the indices even though the list is packed.
                                // m_deviceId starts at uint.MaxValue.
                                thisIoGen.m_indexMajor = (uint)genCnt;
                                thisIoGen.m_indexMinor = 0;
                                thisIoGen.m_deviceId = uint.MaxValue;

                                // Generator fields by position: 0 device WWN (23 characters), 1
                                // max sector, 2 start sector, 3 outstanding IOs, 4 request size, 5
                                // size unit, 6 sequential ratio, 7 read ratio, 8 burst length, 9
                                // burst delay, 10 enable flag. '-' is not skipped here, so every
                                // numeric field that is present must parse.
                                string[] attrs = ioGen.Split("|".ToCharArray());
                                for (int attrIdx = 0; attrIdx < attrs.Length; attrIdx++)
                                {
                                    switch (attrIdx)
                                    {
                                        case 0:
                                            if (attrs[attrIdx].Length == 23)
                                            {
                                                SsConst.ssStr2Wwn(SsConst.ssStringToByteArray(attrs[attrIdx]), thisIoGen.m_deviceWwn);
                                            }
                                            break;
                                        case 1:
                                            thisIoGen.m_maxSector = (uint)Convert.ToInt32(attrs[attrIdx]);
                                            break;
                                        case 2:
                                            thisIoGen.m_startSector = (uint)Convert.ToInt32(attrs[attrIdx]);
                                            break;
                                        case 3:
                                            thisIoGen.m_maxOutstdIos = (uint)Convert.ToInt32(attrs[attrIdx]);
                                            // Zero outstanding IOs becomes 1; a zero request size
                                            // below likewise becomes 1.
                                            if (thisIoGen.m_maxOutstdIos <= 0)
                                            {
                                                thisIoGen.m_maxOutstdIos = 1;
                                            }
                                            break;
                                        case 4:
                                            thisIoGen.m_reqSize = (uint)Convert.ToInt32(attrs[attrIdx]);
                                            if (thisIoGen.m_reqSize <= 0)
                                            {
                                                thisIoGen.m_reqSize = 1;
                                            }
                                            break;
                                        case 5:
                                            thisIoGen.m_reqSizeUnit = (uint)Convert.ToInt32(attrs[attrIdx]);
                                            // Only units 1, 2 and 3 are kept; any other value,
                                            // such as 0 or 7, becomes 2.
                                            if ((thisIoGen.m_reqSizeUnit != 1)
                                                 &&
                                                (thisIoGen.m_reqSizeUnit != 2)
                                                 &&
                                                (thisIoGen.m_reqSizeUnit != 3))
                                            {
                                                thisIoGen.m_reqSizeUnit = 2;
                                            }
                                            break;
                                        case 6:
                                            thisIoGen.m_seqRatio = (uint)Convert.ToInt32(attrs[attrIdx]);
                                            // Both ratios are limited to 0..100, with different
                                            // fallbacks. A sequential ratio above 100 resets to 0,
                                            // while a read ratio above 100 resets to 100, so a
                                            // read ratio of 150 becomes 100.
                                            if ((thisIoGen.m_seqRatio < 0) || (thisIoGen.m_seqRatio > 100))
                                            {
                                                thisIoGen.m_seqRatio = 0;
                                            }
                                            break;
                                        case 7:
                                            thisIoGen.m_readRatio = (uint)Convert.ToInt32(attrs[attrIdx]);
                                            if ((thisIoGen.m_readRatio < 0) || (thisIoGen.m_readRatio > 100))
                                            {
                                                thisIoGen.m_readRatio = 100;
                                            }
                                            break;
                                        case 8:
                                            thisIoGen.m_burstLen = (uint)Convert.ToInt32(attrs[attrIdx]);
                                            break;
                                        case 9:
                                            thisIoGen.m_burstDelay = (uint)Convert.ToInt32(attrs[attrIdx]);
                                            break;
                                        case 10:
                                            thisIoGen.m_isEnabled = (uint)Convert.ToInt32(attrs[attrIdx]);
                                            break;
                                    }
                                }
                                // A generator is added even when some of its positions are absent,
                                // so those fields keep whatever SsOneNodeIoGen starts with.
                                thisNode.m_ioGens.Add(thisIoGen);
                            }
                        }
                    }
                    // The finished host joins m_nodeData here, before any device is parsed. Device
                    // client entries later pass this collection when they resolve initiator WWNs.
                    loadEngRsp.m_nodeData.m_nodes.Add(thisNode);
                }

                // get device data
                for (int nodeIdx = 0; nodeIdx < numDevices; ++nodeIdx)
                {
                    // At most four devices are read. Extra devices are dropped without an error,
                    // as hosts beyond 64 are.
                    if (nodeIdx >= 4)
                    {
                        break;
                    }

                    string fileName = engDirName + @"\etc\device_" + nodeIdx.ToString() + ".conf";
                    FileInfo fi = new FileInfo(fileName);
                    if (!fi.Exists)
                    {
                        throw new Exception("Cannot locate " + fileName + " file for Engine " + myEngNode.m_engName + " in agent server");
                    }

                    // Devices use node type 2. Their adapter count from main.ini is the number of
                    // FEIBs; the loops below cap FEIBs at 16 and ports at 8.
                    SsOneNode thisNode = new SsOneNode();
                    thisNode.m_nodeType = 2;
                    thisNode.m_nodeIdx = (uint)nodeIdx;
                    thisNode.m_adaptCnt = (uint)__getNodeAdaptCnt(nodeIdx, cmnFile, false);
                    if (thisNode.m_adaptCnt == 0)
                    {
                        throw new Exception("dev[" + nodeIdx + "].numFEIBs = zero");
                    }
                    thisNode.m_adaptPortCnt = (uint)__getNodeAdaptPortCnt(nodeIdx, cmnFile, false);
                    if (thisNode.m_adaptPortCnt == 0)
                    {
                        throw new Exception("dev[" + nodeIdx + "].numPortsPerFEIB = zero");
                    }

                    thisNode.m_isPowerOn = 0;
                    thisNode.m_nodeCpuId = 0;
                    // As for hosts, the device CPU count must be nonzero, and an empty device_cpu
                    // falls back to the default model name truncated to 32 bytes.
                    thisNode.m_nodeCpuCnt = (uint)__getNodeCpuCnt(nodeIdx, cmnFile, false);
                    if (thisNode.m_nodeCpuCnt == 0)
                    {
                        throw new Exception("dev[" + nodeIdx + "].arrayCpuCnt = zero");
                    }
                    bool isConfigured = false;
                    keyword = "device_cpu=";
                    string hostCpu = SsConst.ssGetStringValueFromFileByKeyword(fileName, keyword, ref isConfigured);
                    if (hostCpu.Length <= 0)
                    {
                        hostCpu = "XEON_E5405";
                    }
                    thisNode.m_nodeCpuModelLen = (uint)(hostCpu.Length > 32 ? 32 : hostCpu.Length);
                    System.Array.Copy(SsConst.ssStringToByteArray(hostCpu), thisNode.m_cpuModel, thisNode.m_nodeCpuModelLen);
                    keyword = "adapter_vendor=";
                    isConfigured = false;
                    string adaptVendorId = SsConst.ssGetStringValueFromFileByKeyword(fileName, keyword, ref isConfigured);
                    if (adaptVendorId.Length == 0)
                    {
                        // The vendor id follows the same hex-or-default rule as for hosts.
                        thisNode.m_vendorId = 0x5185A0;
                    }
                    else
                    {
                        thisNode.m_vendorId = (uint)Convert.ToInt32(adaptVendorId, 16);
                    }

                    keyword = "device_name=";
                    // An empty device_name becomes "N/A", and the alias is cut to 64 bytes.
                    string deviceName = SsConst.ssGetStringValueFromFileByKeyword(fileName, keyword, ref isConfigured);
                    if (deviceName.Length <= 0)
                    {
                        deviceName = "N/A";
                    }
                    thisNode.m_aliasLen = (uint)(deviceName.Length > 64 ? 64 : deviceName.Length);
                    byte[] scratch = SsConst.ssStringToByteArray(deviceName);
                    System.Array.Copy(scratch, thisNode.m_alias, thisNode.m_aliasLen);

                    // device_lun_cnt and device_client_cnt are stored now and read again after the
                    // ports are built, where they drive the LUN and client loops.
                    keyword = "device_lun_cnt=";
                    thisNode.m_scsiDevCnt = (uint)SsConst.ssGetIntValueFromFileByKeyword(fileName, keyword);

                    // Devices carry no SCSI timeout, queue depth or IO generators, so these fields
                    // stay zero.
                    thisNode.m_scsiQueDepth = 0;
                    thisNode.m_scsiTov = 0;

                    thisNode.m_ioGenCnt = 0;

                    keyword = "device_client_cnt=";
                    thisNode.m_clientCnt = (uint)SsConst.ssGetIntValueFromFileByKeyword(fileName, keyword);

                    for (int adaptIdx = 0; adaptIdx < thisNode.m_adaptCnt; adaptIdx++)
                    {
                        // FEIBs beyond 16 are not built, and the count check after the loop turns
                        // such a configuration into an exception.
                        if (adaptIdx >= 16)
                        {
                            break;
                        }
                        SsOneNodeAdapt thisAdapt = new SsOneNodeAdapt();
                        thisAdapt.m_adaptIdx = (uint)adaptIdx;
                        thisAdapt.m_isFcoe = __checkNodeAdaptFcoe(nodeIdx, adaptIdx, cmnFile, false);
                        thisAdapt.m_adaptCpuId = 0;
                        // Unlike a host adapter, each FEIB needs its own nonzero CPU count from
                        // main.ini and a CPU model from feib[n].feib_cpu=. The model defaults like
                        // the node CPU and is truncated to 32 bytes.
                        thisAdapt.m_adaptCpuCnt = (uint)__getNodeAdaptCpuCnt(nodeIdx, adaptIdx, cmnFile, false);
                        if (thisAdapt.m_adaptCpuCnt == 0)
                        {
                            throw new Exception("dev[" + nodeIdx + "].feib[" + adaptIdx + "].drvCpuCnt = zero");
                        }
                        isConfigured = false;
                        keyword = "feib[" + adaptIdx + "].feib_cpu=";
                        hostCpu = SsConst.ssGetStringValueFromFileByKeyword(fileName, keyword, ref isConfigured);
                        if (hostCpu.Length <= 0)
                        {
                            hostCpu = "XEON_E5405";
                        }
                        thisAdapt.m_adaptCpuModelLen = (uint)(hostCpu.Length > 32 ? 32 : hostCpu.Length);
                        System.Array.Copy(SsConst.ssStringToByteArray(hostCpu), thisAdapt.m_adaptCpuModel, thisAdapt.m_adaptCpuModelLen);

                        for (int portIdx = 0; portIdx < thisNode.m_adaptPortCnt; portIdx++)
                        {
                            // Ports per FEIB are capped at eight; a larger configured count ends
                            // in the port mismatch exception below.
                            if (portIdx >= 8)
                            {
                                break;
                            }
                            SsOneNodeAdaptPort thisPort = new SsOneNodeAdaptPort();
                            thisPort.m_portIdx = (uint)portIdx;
                            thisPort.m_numLeps = 1;
                            thisPort.m_linkStatus = 0;
                            thisPort.m_dataRate = 0;
                            thisPort.m_topo = 0;
                            thisPort.m_bbCredit = 0;
                            thisPort.m_protocol = thisAdapt.m_isFcoe == 1 ? 1u : 0u;
                            thisPort.m_vsanId = 0;
                            thisPort.m_vlanId = 0;
                            thisPort.m_setPortEvent = 0;
                            Array.Clear(thisPort.m_fabPortWwn, 0, 8);
                            Array.Clear(thisPort.m_lepMac, 0, 8);

                            // Port setup mirrors the host loop, with node type 2 passed to the id
                            // helper.
                            uint nodeType = 2;
                            thisPort.m_mxId = (uint)SsConst.ssGetMxIdByIdxAndType((int)nodeType, (int)thisNode.m_nodeIdx, (int)thisAdapt.m_adaptIdx, (int)thisPort.m_portIdx);
                            thisPort.m_adjMxId = uint.MaxValue;
                            thisPort.m_adjLocEntityIdx = uint.MaxValue;
                            thisPort.m_adjLocModuleIdx = uint.MaxValue;
                            thisPort.m_adjLocPortIdx = uint.MaxValue;
                            thisPort.m_adjType = 0;
                            thisPort.m_cablePushed = 0;

                            // Device port lines use the key feib[n].port[m]= with the same
                            // defaults and field layout as host ports.
                            keyword = "feib[" + adaptIdx.ToString() + "].port[" + portIdx.ToString() + "]=";
                            isConfigured = false;
                            string portConfig = SsConst.ssGetStringValueFromFileByKeyword(fileName, keyword, ref isConfigured);

                            thisPort.m_dataRateConf = 2;
                            thisPort.m_topoConf = 2;
                            thisPort.m_sfpType = (uint)(thisAdapt.m_isFcoe == 1 ? 33 : 3);
                            thisPort.m_recvBufCnt = 12;
                            thisPort.m_exchAlloc = 512;
                            thisPort.m_exchFree = thisPort.m_exchAlloc;
                            thisPort.m_frameSize = 2048;
                            thisPort.m_macMtu = 2500;
                            thisPort.m_portDisabled = 1;

                            if (isConfigured)
                            {
                                string[] attrs = portConfig.Split("|".ToCharArray());
                                for (int attrIdx = 0; attrIdx < attrs.Length; attrIdx++)
                                {
                                    if ((attrs[attrIdx] == "-") && (attrIdx != 2))
                                    {
                                        continue;
                                    }
                                    uint val = 0;
                                    if ((attrIdx >= 2) && (attrs[attrIdx] != "-"))
                                    {
                                        val = (uint)Convert.ToInt32(attrs[attrIdx]);
                                    }
                                    switch (attrIdx)
                                    {
                                        case 0:
                                            if (attrs[attrIdx].Length == 23)
                                            {
                                                SsConst.ssStr2Wwn(SsConst.ssStringToByteArray(attrs[attrIdx]), thisPort.m_wwpn);
                                            }
                                            break;
                                        case 1:
                                            if (attrs[attrIdx].Length == 23)
                                            {
                                                SsConst.ssStr2Wwn(SsConst.ssStringToByteArray(attrs[attrIdx]), thisPort.m_wwnn);
                                            }
                                            break;
                                        case 2:
                                            // Device MACs shift the first four m_wwpn bytes left
                                            // by one hex digit, so each of MAC bytes 0 to 2 joins
                                            // the low nibble of one byte with the high nibble of
                                            // the next. With m_wwpn starting 0x21 0x43 0x65 0x87,
                                            // the MAC begins 0x14, 0x36, 0x58. Bytes 3 to 5 then
                                            // hold 80 + device index, the FEIB index and the port
                                            // index.
                                            thisPort.m_burnInMac[0] = (byte)((thisPort.m_wwpn[0] << 4) | (thisPort.m_wwpn[1] >> 4));
                                            thisPort.m_burnInMac[1] = (byte)((thisPort.m_wwpn[1] << 4) | (thisPort.m_wwpn[2] >> 4));
                                            thisPort.m_burnInMac[2] = (byte)((thisPort.m_wwpn[2] << 4) | (thisPort.m_wwpn[3] >> 4));
                                            thisPort.m_burnInMac[3] = (byte)(80 + nodeIdx);
                                            thisPort.m_burnInMac[4] = (byte)adaptIdx;
                                            thisPort.m_burnInMac[5] = (byte)portIdx;
                                            break;
                                        case 5:
                                            if (val > 0)
                                            {
                                                thisPort.m_recvBufCnt = val;
                                            }
                                            break;
                                        case 6:
                                            if (val > 0)
                                            {
                                                thisPort.m_exchAlloc = val;
                                            }
                                            thisPort.m_exchFree = val;
                                            break;
                                        case 7:
                                            // The transceiver rules are the same as for host
                                            // ports, checked against this FEIB's FCoE flag.
                                            if ((val >= 1) && (val <= 33))
                                            {
                                                thisPort.m_sfpType = val;
                                            }
                                            if (thisAdapt.m_isFcoe == 1)
                                            {
                                                if ((thisPort.m_sfpType != 17) && (thisPort.m_sfpType != 33))
                                                {
                                                    throw new Exception("Incorrect transceiver type for FCoE port dev[" + thisNode.m_nodeIdx + "].feib[" + thisAdapt.m_adaptIdx + "].port[" + thisPort.m_portIdx + "]");
                                                }
                                            }
                                            else
                                            {
                                                if ((thisPort.m_sfpType != 1) &&
                                                    (thisPort.m_sfpType != 2) &&
                                                    (thisPort.m_sfpType != 3))
                                                {
                                                    throw new Exception("Incorrect transceiver type for FC port dev[" + thisNode.m_nodeIdx + "].feib[" + thisAdapt.m_adaptIdx + "].port[" + thisPort.m_portIdx + "]");
                                                }
                                            }
                                            break;
                                        case 8:
                                            if ((val == 2) || (val == 1))
                                            {
                                                thisPort.m_topoConf = val;
                                            }
                                            break;
                                        case 9:
                                            if ((val >= 1) && (val <= 5))
                                            {
                                                thisPort.m_dataRateConf = val;
                                            }
                                            break;
                                        case 10:
                                            if (val >= 2048)
                                            {
                                                thisPort.m_frameSize = val;
                                            }
                                            break;
                                        case 11:
                                            if (val >= 2500)
                                            {
                                                thisPort.m_macMtu = val;
                                            }
                                            break;
                                        case 12:
                                            if (val == 1)
                                            {
                                                thisPort.m_portDisabled = 0;
                                            }
                                            break;
                                    }
                                }
                            }

                            // Device NPIV slots use feib[n].port[m].lep[0].npiv[k]=, with the same
                            // field layout and the same host-id check as host ports.
                            for (int npivIdx = 0; npivIdx < 64; npivIdx++)
                            {
                                keyword = "feib[" + adaptIdx.ToString() + "].port[" + portIdx.ToString() + "].lep[0].npiv[" + npivIdx.ToString() + "]=";
                                isConfigured = false;
                                portConfig = SsConst.ssGetStringValueFromFileByKeyword(fileName, keyword, ref isConfigured);
                                if (portConfig == "")
                                {
                                    continue;
                                }
                                if (isConfigured)
                                {
                                    SsOneNodeAdaptPortNpiv thisNpiv = new SsOneNodeAdaptPortNpiv();
                                    thisNpiv.m_isOnline = 0;
                                    thisNpiv.m_portId = 0;
                                    thisNpiv.m_snsCnt = 0;
                                    thisNpiv.m_tgtCnt = 0;
                                    Array.Clear(thisNpiv.m_mac, 0, 8);
                                    if ((isConfigured) && (portConfig != ""))
                                    {
                                        string[] attrs = portConfig.Split("|".ToCharArray());
                                        for (int attrIdx = 0; attrIdx < attrs.Length; attrIdx++)
                                        {
                                            switch (attrIdx)
                                            {
                                                case 0:
                                                    if (attrs[attrIdx].Length == 23)
                                                    {
                                                        SsConst.ssStr2Wwn(SsConst.ssStringToByteArray(attrs[attrIdx]), thisNpiv.m_wwpn);
                                                    }
                                                    break;
                                                case 3:
                                                    thisNpiv.m_portFunc = (uint)Convert.ToInt32(attrs[attrIdx]);
                                                    break;
                                                case 4:
                                                    thisNpiv.m_symNameLen = 0;
                                                    if (attrs[attrIdx].Length > 0)
                                                    {
                                                        thisNpiv.m_symNameLen = (uint)(attrs[attrIdx].Length > 64
                                                            ? 64 : attrs[attrIdx].Length);
                                                        scratch = SsConst.ssStringToByteArray(attrs[attrIdx]);
                                                        System.Array.Copy(scratch, thisNpiv.m_symName, thisNpiv.m_symNameLen);
                                                    }
                                                    break;
                                                case 8:
                                                    thisNpiv.m_hostId = (uint)Convert.ToInt32(attrs[attrIdx]);
                                                    bool isHostIdValid = __validateNpivHostId(npivIdx, (int)thisNpiv.m_hostId, thisPort);
                                                    if (!isHostIdValid)
                                                    {
                                                        throw new Exception("Found duplicate host id " + thisNpiv.m_hostId + " for dev[" + nodeIdx + "] feib[" + adaptIdx + "].port[" + portIdx + "].lep[0].npiv[" + npivIdx + "]");
                                                    }
                                                    break;
                                            }
                                        }
                                    }
                                    thisPort.m_npiv.Add(thisNpiv);
                                    thisPort.m_numNpiv = (uint)thisPort.m_npiv.Count;
                                }
                            }
                            thisAdapt.m_ports.Add(thisPort);
                            thisAdapt.m_numPorts = (uint)thisAdapt.m_ports.Count;
                        }
                        // With the eight-port cap, this throws only when numPortsPerFEIB exceeds
                        // eight.
                        if ((uint)thisNode.m_adaptPortCnt != thisAdapt.m_ports.Count)
                        {
                            throw new Exception("Mismatch port count for dev[" + thisNode.m_nodeIdx + "].feib[" + thisAdapt.m_adaptIdx + "]: " + thisNode.m_adaptPortCnt + ", " + thisAdapt.m_ports.Count);
                        }
                        thisNode.m_adapters.Add(thisAdapt);
                    }
                    // This throws only when more than 16 FEIBs were configured.
                    if ((uint)thisNode.m_adaptCnt != thisNode.m_adapters.Count)
                    {
                        throw new Exception("Mismatch feib count for dev[" + thisNode.m_nodeIdx + "]: " + thisNode.m_adaptCnt + ", " + thisNode.m_adapters.Count);
                    }

                    // Each lun[n]= line that exists and is nonempty yields one SCSI device unless
                    // its WWN is malformed. m_scsiDevCnt therefore keeps the file's count, while
                    // m_scsiDevs may hold fewer entries.
                    keyword = "device_lun_cnt=";
                    thisNode.m_scsiDevCnt = (uint)SsConst.ssGetIntValueFromFileByKeyword(fileName, keyword);
                    if (thisNode.m_scsiDevCnt > 0)
                    {
                        for (int lunCnt = 0; lunCnt < (int)thisNode.m_scsiDevCnt; ++lunCnt)
                        {
                            keyword = "lun[" + lunCnt.ToString() + "]=";
                            isConfigured = false;
                            string ioGen = SsConst.ssGetStringValueFromFileByKeyword(fileName, keyword, ref isConfigured);
                            if ((isConfigured) && (ioGen != ""))
                            {
                                // badData drops the LUN only after all its fields are parsed. The
                                // other fields, including the duplicate-id, capacity and inquiry
                                // checks, still run and can still throw.
                                bool badData = false;
                                byte[] scsiWwn = new byte[8];
                                ulong scsiWwnInt = 0;
                                SsOneNodeScsiDev thisScsiLun = new SsOneNodeScsiDev();
                                thisScsiLun.m_devType = 0;

                                // LUN fields by position: 0 WWN, 1 OS device id, 3 capacity, 12 a
                                // 28-character inquiry string. '-' skips a field, and other
                                // positions are ignored.
                                string[] attrs = ioGen.Split("|".ToCharArray());
                                for (int attrIdx = 0; attrIdx < attrs.Length; attrIdx++)
                                {
                                    if (attrs[attrIdx] == "-")
                                    {
                                        continue;
                                    }
                                    switch (attrIdx)
                                    {
                                        case 0:
                                            // A 23-character WWN is kept both as bytes and as a
                                            // 64-bit integer for the serial calculation; any other
                                            // length marks the LUN as bad.
                                            if (attrs[attrIdx].Length == 23)
                                            {
                                                SsConst.ssStr2Wwn(SsConst.ssStringToByteArray(attrs[attrIdx]), scsiWwn);
                                                scsiWwnInt = SsConst.ssWwnToUint64(scsiWwn);
                                            }
                                            else
                                            {
                                                badData = true;
                                            }
                                            break;
                                        case 1:
                                            thisScsiLun.m_osDevId = (uint)Convert.ToInt32(attrs[attrIdx]);
                                            // When this check runs, thisNode.m_scsiDevs holds only
                                            // LUNs from earlier lines of this device.
                                            bool isLunIdValid = __validateLunDevId(thisScsiLun.m_osDevId, thisNode);
                                            if (!isLunIdValid)
                                            {
                                                throw new Exception("Found duplicate deviceId " + thisScsiLun.m_osDevId + " for dev[" + nodeIdx + "] lun[" + lunCnt + "]");
                                            }
                                            break;
                                        case 3:
                                            thisScsiLun.m_capacity = (uint)Convert.ToInt32(attrs[attrIdx]);
                                            // A zero capacity aborts the load.
                                            if (thisScsiLun.m_capacity <= 0)
                                            {
                                                throw new Exception ("Invalid capacity value " + thisScsiLun.m_capacity + " for dev[" + nodeIdx + "] lun[" + lunCnt + "]");
                                            }
                                            // Position 3 must follow position 0, because the
                                            // serial uses the WWN integer, which stays 0 if the
                                            // WWN was skipped. The serial value is WWN + (id +
                                            // 999)^3 + (capacity << 39). For id 1 and capacity 2,
                                            // that adds 1,000,000,000 and 1,099,511,627,776 to the
                                            // WWN value.
                                            ulong nodeId = thisScsiLun.m_osDevId;
                                            ulong itospBias = thisScsiLun.m_capacity;
                                            ulong devNum = scsiWwnInt + ((nodeId + 999) * (nodeId + 999) * (nodeId + 999))
                                                + (itospBias << 39);
                                            SsConst.ssUint64ToWwn(devNum, thisScsiLun.m_devSn);
                                            // Each of the eight serial bytes is replaced by its
                                            // low four bits plus 0x41, giving a letter from A to
                                            // P; for example 0x3C becomes 0x4D, 'M'.
                                            for (int chIdx = 0; chIdx < 8; chIdx++)
                                            {
                                                thisScsiLun.m_devSn[chIdx] = (byte)((thisScsiLun.m_devSn[chIdx] & 0xf) + 0x41);
                                            }
                                            // The WWID is the eight WWN bytes followed by the
                                            // eight letter bytes of the serial.
                                            Array.Copy(scsiWwn, 0, thisScsiLun.m_devWwid, 0, 8);
                                            Array.Copy(thisScsiLun.m_devSn, 0, thisScsiLun.m_devWwid, 8, 8);
                                            break;
                                        case 12:
                                            // The inquiry string must be exactly 28 characters;
                                            // any other length aborts the load.
                                            if (attrs[attrIdx].Length == 28)
                                            {
                                                byte[] inqStr = SsConst.ssStringToByteArray(attrs[attrIdx]);
                                                Array.Copy(inqStr, thisScsiLun.m_inqStrCharArray, 28);
                                            }
                                            else
                                            {
                                                throw new Exception("Invalid inquiry string for dev[" + nodeIdx + "] lun[" + lunCnt + "]");
                                            }
                                            break;
                                    }
                                }
                                // Only LUNs with a well-formed WWN are stored. This happens before
                                // the client loop, which looks up LUNs by device id in m_scsiDevs.
                                if (!badData)
                                {
                                    thisNode.m_scsiDevs.Add(thisScsiLun);
                                }
                            }
                        }
                    }

                    // Clients are parsed after this device's ports and LUNs exist, because target
                    // WWNs are resolved against thisNode and LUN ids against thisNode.m_scsiDevs.
                    keyword = "device_client_cnt=";
                    thisNode.m_clientCnt = (uint)SsConst.ssGetIntValueFromFileByKeyword(fileName, keyword);
                    if (thisNode.m_clientCnt > 0)
                    {
                        for (int lunCnt = 0; lunCnt < (int)thisNode.m_clientCnt; ++lunCnt)
                        {
                            keyword = "client[" + lunCnt.ToString() + "]=";
                            isConfigured = false;
                            string clientDevs = SsConst.ssGetStringValueFromFileByKeyword(fileName, keyword, ref isConfigured);
                            if ((isConfigured) && (clientDevs != ""))
                            {
                                SsOneNodeClient thisScsiClient = new SsOneNodeClient();
                                byte[] scsiWwn = new byte[8];
                                // Client fields by position: 0 host id, 1 to 4 initiator WWNs, 5
                                // to 8 target WWNs, and 9 onward device ids of the LUNs to expose.
                                // '-' skips any field.
                                string[] attrs = clientDevs.Split("|".ToCharArray());
                                // clientLun numbers the LUNs as this client sees them, counting
                                // from 0 in attach order.
                                uint clientLun = 0;
                                for (int attrIdx = 0; attrIdx < attrs.Length; attrIdx++)
                                {
                                    if (attrs[attrIdx] == "-")
                                    {
                                        continue;
                                    }
                                    switch (attrIdx)
                                    {
                                        case 0:
                                            thisScsiClient.m_hostId = (uint)Convert.ToInt32(attrs[attrIdx]);
                                            // The host id is checked against clients already
                                            // stored on thisNode; this client is appended only
                                            // after all its fields are parsed.
                                            bool isHostIdValid = __validateClientHostId(thisScsiClient.m_hostId, thisNode);
                                            if (!isHostIdValid)
                                            {
                                                throw new Exception("Found duplicate hostId " + thisScsiClient.m_hostId + " for dev[" + nodeIdx + "] client[" + lunCnt + "]");
                                            }
                                            break;
                                        case 1:
                                        case 2:
                                        case 3:
                                        case 4:
                                            // Initiator WWNs are parsed without a length check
                                            // into a shared 8-byte buffer. They are handed over
                                            // with the whole node collection, which at this point
                                            // holds every loaded host and the earlier devices.
                                            SsConst.ssStr2Wwn (SsConst.ssStringToByteArray (attrs[attrIdx]), scsiWwn);
                                            __addInitPortToTgtClient(scsiWwn, thisScsiClient, loadEngRsp.m_nodeData);
                                            break;
                                        case 5:
                                        case 6:
                                        case 7:
                                        case 8:
                                            // Target WWNs are resolved against this device only.
                                            SsConst.ssStr2Wwn (SsConst.ssStringToByteArray (attrs[attrIdx]), scsiWwn);
                                            __addTgtPortToTgtClient(scsiWwn, thisScsiClient, thisNode);
                                            break;
                                    }
                                    // Positions from 9 up are LUN device ids. Ids with no matching
                                    // LUN in thisNode.m_scsiDevs, and ids already attached to this
                                    // client, are skipped without using a client LUN number. For
                                    // fields 4|7|4|9 with LUNs 4 and 9 defined, 4 gets client LUN
                                    // 0, 7 and the second 4 are skipped, and 9 gets client LUN 1.
                                    if (attrIdx >= 9)
                                    {
                                        uint osDevId = (uint)System.Convert.ToInt32(attrs[attrIdx]);
                                        bool isLunAttached = false;
                                        SsOneNodeScsiDev attachedScsiDev = null;
                                        for (int l = 0; l < thisNode.m_scsiDevs.Count; ++l)
                                        {
                                            SsOneNodeScsiDev osDev = (SsOneNodeScsiDev)thisNode.m_scsiDevs[l];
                                            if (osDev.m_osDevId == osDevId)
                                            {
                                                isLunAttached = true;
                                                attachedScsiDev = osDev;
                                                break;
                                            }
                                        }
                                        if (isLunAttached)
                                        {
                                            bool isLunAlreadyAttached = false;
                                            for (int l = 0; l < thisScsiClient.m_lun.Count; ++l)
                                            {
                                                SsOneNodeClientLun osDevCl = (SsOneNodeClientLun)thisScsiClient.m_lun[l];
                                                if (osDevCl.m_deviceId == osDevId)
                                                {
                                                    isLunAlreadyAttached = true;
                                                    break;
                                                }
                                            }
                                            if (!isLunAlreadyAttached)
                                            {
                                                SsOneNodeClientLun thisScsiClientLun = new SsOneNodeClientLun();
                                                thisScsiClientLun.m_deviceId = osDevId;
                                                thisScsiClientLun.m_clientLun = clientLun;
                                                thisScsiClient.m_lun.Add(thisScsiClientLun);
                                                thisScsiClient.m_lunCnt = (uint)thisScsiClient.m_lun.Count;
                                                // Besides recording the LUN on the client, the host
                                                // id and client LUN number are passed with the
                                                // target LUN, so both sides carry the mapping.
                                                __addClientAttToTgtLun((int)thisScsiClient.m_hostId, attachedScsiDev, (int)clientLun);
                                                clientLun += 1;
                                            }
                                        }
                                    }
                                }
                                // A client is kept even when none of its LUN ids matched, as long
                                // as its line was present and nonempty.
                                thisNode.m_clients.Add(thisScsiClient);
                            }
                        }
                    }
                    keyword = "backend_selected=";
                    // backend_selected picks one of the backend lines. Once backend_type_cnt is
                    // read, an index at or beyond the count resets to 0: selected 3 with 2
                    // backends gives 0, and with no backends the index is 0.
                    thisNode.m_backendIdx = (uint)SsConst.ssGetIntValueFromFileByKeyword(fileName, keyword);
                    if (thisNode.m_backendIdx < 0)
                    {
                        thisNode.m_backendIdx = 0;
                    }

                    keyword = "backend_type_cnt=";
                    thisNode.m_backendCnt = (uint)SsConst.ssGetIntValueFromFileByKeyword(fileName, keyword);
                    if ((thisNode.m_backendIdx < 0) || (thisNode.m_backendIdx >= thisNode.m_backendCnt))
                    {
                        thisNode.m_backendIdx = 0;
                    }
                    if (thisNode.m_backendCnt > 0)
                    {
                        // Each backend[n]= line that exists and is nonempty becomes one backend.
                        // Fields: 0 name up to 32 bytes, 1 and 2 sequential range low and high, 3
                        // sequential distribution, 4 and 5 random range low and high, 6 random
                        // distribution. '-' skips a field.
                        for (int lunCnt = 0; lunCnt < (int)thisNode.m_backendCnt; ++lunCnt)
                        {
                            keyword = "backend[" + lunCnt.ToString() + "]=";
                            isConfigured = false;
                            string backend = SsConst.ssGetStringValueFromFileByKeyword(fileName, keyword, ref isConfigured);
                            if ((isConfigured) && (backend != ""))
                            {
                                SsOneNodeBackend thisBackend = new SsOneNodeBackend();
                                string[] attrs = backend.Split("|".ToCharArray());
                                for (int attrIdx = 0; attrIdx < attrs.Length; attrIdx++)
                                {
                                   if (attrs[attrIdx] == "-")
                                    {
                                        continue;
                                    }
                                    switch (attrIdx)
                                    {
                                        case 0:
                                            thisBackend.m_backendNameLen = (uint)(attrs[attrIdx].Length > 32 ? 32 : attrs[attrIdx].Length);
                                            Array.Copy(SsConst.ssStringToByteArray(attrs[attrIdx]), thisBackend.m_backendName, thisBackend.m_backendNameLen);
                                            break;
                                        case 1:
                                            // The ranges are parsed as unsigned, so a negative
                                            // value makes Convert.ToUInt32 throw an
                                            // OverflowException that aborts the load.
                                            thisBackend.m_seqRangeLo = (UInt32)Convert.ToUInt32(attrs[attrIdx]);
                                            break;
                                        case 2:
                                            thisBackend.m_seqRangeHi = (UInt32)Convert.ToUInt32(attrs[attrIdx]);
                                            break;
                                        case 3:
                                            // A distribution of "n" gives 1, and any other text
                                            // gives 2; the random distribution at position 6
                                            // follows the same rule.
                                            if (attrs[attrIdx] == "n")
                                            {
                                                thisBackend.m_seqDist = 1;
                                            }
                                            else
                                            {
                                                thisBackend.m_seqDist = 2;
                                            }
                                            break;
                                        case 4:
                                            thisBackend.m_rndRangeLo = (UInt32)Convert.ToUInt32(attrs[attrIdx]);
                                            break;
                                        case 5:
                                            thisBackend.m_rndRangeHi = (UInt32)Convert.ToUInt32(attrs[attrIdx]);
                                            break;
                                        case 6:
                                            if (attrs[attrIdx] == "n")
                                            {
                                                thisBackend.m_rndDist = 1;
                                            }
                                            else
                                            {
                                                thisBackend.m_rndDist = 2;
                                            }
                                            break;
                                    }
                                }
                                thisNode.m_backends.Add(thisBackend);
                            }
                        }
                    }
                    // Devices are appended after all hosts, so the node list is ordered hosts
                    // first, then devices, each by index.
                    loadEngRsp.m_nodeData.m_nodes.Add(thisNode);
                }
                // m_numNodes is set only after both loops finish, so an exception leaves it unset
                // for the partly built list.
                loadEngRsp.m_nodeData.m_numNodes = (uint)loadEngRsp.m_nodeData.m_nodes.Count;
            }

            catch (Exception ex1)
            {
                // Every failure inside the try, including library parse errors, is rethrown as a
                // plain Exception with funcName prepended. The original exception type, stack
                // trace and inner exception are not carried along.
                throw new Exception(funcName + ex1.Message);
            }
		}
	}
}
