/*
 * Builds the switch part of an engine load response from the engine's configuration files, and
 * also holds lookup, validation and attach helpers for node, LUN and client data. __loadSanSwData
 * first fills a matrix id table from main.ini, then a matrix link table from the .ned file, which
 * needs that id table. It then builds each switch, linecard and port from main.ini and the
 * switch_N.conf files, wiring each port to its linked peer through the two tables. Some switch
 * conf lines are rewritten in place when the address base is missing or the stored WWN or MAC
 * differs from the derived one. Errors are rethrown with the method name prefixed, so nested
 * failures read as a chain.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Diagnostics;
using System.Reflection;
using SimSANs_v4_Common;

namespace SimSANs_v4_MgmtAgent {
    // Management Client Node
    public partial class SsClientNode : SsTreeNode {
        // Get matrix id table entry by index
        private SsMxIdEntry __getMxIdEntryByIdx(SsMxIdTable mxIdTable, int entityIdx, int modIdx, int portIdx, int devType)
        {
            // Linear scan that returns the first entry matching all four indexes, or null when
            // none match; duplicates after the first are never seen.
            SsMxIdEntry mxIdEntry = null;
            for (int i = 0; i < mxIdTable.m_mxEntries.Count; i++) {
                SsMxIdEntry entry = (SsMxIdEntry)(mxIdTable.m_mxEntries[i]);
                if ((entry.m_entityIdx == entityIdx) &&
                    (entry.m_moduleIdx == modIdx) &&
                    (entry.m_portIdx == portIdx) &&
                    (entry.m_mxDevType == devType)) {
                    return entry;
                }
            }
            return mxIdEntry;
        }
        // Collect mx link data from engine ned file
        private void __collectMxLinkData(SsMxIdTable mxIdTable, SsMxLinkTable mxLinkTable, string nedFileName)
        {
            // The name of the running method is prefixed to any rethrown message, so a failure
            // here reaches the caller as "(__collectMxLinkData) >> <original message>".
            MethodBase mtdBase = MethodInfo.GetCurrentMethod();
            string methodFuncName = "(" + mtdBase.Name + ") >> ";
            StreamReader fileStreamReader = null;
            // Tracks whether the reader still needs closing, so the catch block closes it only
            // when it was opened and not already closed.
            bool isFileOpen = false;
            try {
                fileStreamReader = File.OpenText(nedFileName);
                isFileOpen = true;
                string lineStr = null;
                bool reachMxSwPortConnSection = false;
                bool doneMxSwPortConnSection = false;
                while ((lineStr = fileStreamReader.ReadLine()) != null) {
                    // Whitespace is stripped before any comparison, so the section markers match
                    // however they are spaced in the file.
                    string engLine = SsConst.ssRemoveWhiteSpaces(lineStr);
                    // Lines are only parsed between the start and end markers; the start marker
                    // line itself is skipped by the continue.
                    if (engLine == "//DONOTDELETETHISLINE:MatrixSwitchPortConnectivityStart")
                    {
                        reachMxSwPortConnSection = true;
                        continue;
                    }
                    else if (engLine == "//DONOTDELETETHISLINE:MatrixSwitchPortConnectivityEnd")
                    {
                        doneMxSwPortConnSection = true;
                    }
                    // Once both markers have been seen, the rest of the file is ignored; a file
                    // with no start marker produces no link entries and no error.
                    if (reachMxSwPortConnSection == true &&
                        doneMxSwPortConnSection == true) {
                        break;
                    }
                    if (reachMxSwPortConnSection == true &&
                        doneMxSwPortConnSection == false) {
                        // Counters are reset per line, so each connection line yields at most one
                        // link, built from its first two mlink ids.
                        int mlink_count = 0;
                        int mxId0 = -1;
                        int mxId1 = -1;
                        // Splitting on the characters of "//" cuts at every '/', so only the text
                        // before the first slash on the line, such as a trailing comment, is
                        // parsed.
                        string[] subStr1 = engLine.Split(("//").ToCharArray());
                        string mlinkConn = subStr1[0];
                        // This splits on each of the characters '<', '-' and '>' separately, so
                        // "a.mlink[3]<-->b.mlink[9]" gives "a.mlink[3]", three empty pieces and
                        // "b.mlink[9]"; the empty pieces fail the mlink test.
                        string[] subStr2 = mlinkConn.Split(("<-->").ToCharArray());
                        foreach (string oneMatrixStr in subStr2) {
                            if (oneMatrixStr.Contains(".mlink")) {
                                mlink_count++;
                                // Turning ']' into '[' and splitting on '[' makes the first
                                // bracketed value element 1: "a.mlink[3]" becomes "a.mlink[3[" and
                                // then ["a.mlink", "3", ""]. If a piece has an earlier bracket,
                                // that earlier value is the one taken.
                                string oneMatrixStr1 = oneMatrixStr.Replace(']', '[');
                                string[] subStr3 = oneMatrixStr1.Split(("[").ToCharArray());
                                string mxIdStr = subStr3[1];
                                if (mlink_count == 1)
                                {
                                    // A non-numeric id makes Convert.ToInt32 throw, which aborts
                                    // the whole collection through the catch below.
                                    mxId0 = Convert.ToInt32(mxIdStr);
                                }
                                else if (mlink_count == 2)
                                {
                                    mxId1 = Convert.ToInt32(mxIdStr);
                                }
                            }
                            // Stops scanning pieces once the second id is found; later pieces on
                            // the line are ignored.
                            if (mlink_count >= 2) {
                                break;
                            }
                        }
                        // A link entry is added only when both ends were parsed. The -1 sentinel
                        // works because parsed ids are never compared against it beyond this
                        // check.
                        if (mxId0 != -1 && mxId1 != -1) {
                            SsMxLinkEntry mxLinkEntry = new SsMxLinkEntry();
                            mxLinkEntry.m_mxId_a = mxId0;
                            mxLinkEntry.m_mxId_b = mxId1;
                            // Locations come from the id table, so it has to be filled before this
                            // method runs. An id missing from the table leaves that side's
                            // location fields at their constructor defaults.
                            SsMxIdEntry mxIdEntry0 = __getMxIdEntry(mxIdTable, mxId0);
                            SsMxIdEntry mxIdEntry1 = __getMxIdEntry(mxIdTable, mxId1);
                            if (mxIdEntry0 != null) {
                                mxLinkEntry.m_entityIdx_a = mxIdEntry0.m_entityIdx;
                                mxLinkEntry.m_moduleIdx_a = mxIdEntry0.m_moduleIdx;
                                mxLinkEntry.m_portIdx_a = mxIdEntry0.m_portIdx;
                                mxLinkEntry.m_mxDevType_a = mxIdEntry0.m_mxDevType;
                            }
                            if (mxIdEntry1 != null) {
                                mxLinkEntry.m_entityIdx_b = mxIdEntry1.m_entityIdx;
                                mxLinkEntry.m_moduleIdx_b = mxIdEntry1.m_moduleIdx;
                                mxLinkEntry.m_portIdx_b = mxIdEntry1.m_portIdx;
                                mxLinkEntry.m_mxDevType_b = mxIdEntry1.m_mxDevType;
                            }
                            mxLinkTable.m_mxEntries.Add(mxLinkEntry);
                            // The count field is kept in step with the list after every add.
                            mxLinkTable.m_numEntries = mxLinkTable.m_mxEntries.Count;
                        }
                    }// if ((reachMxSwPortConnSection == true)
                }// while ((lineStr = fileStreamReader.ReadLine()) != null)
                fileStreamReader.Close();
                isFileOpen = false;
            }
            catch(Exception ex) {
                // The reader is closed before rethrowing so the file handle is not left open; the
                // message is wrapped with the method-name prefix.
                if (fileStreamReader != null) {
                    if (isFileOpen == true) {
                        fileStreamReader.Close();
                    }
                }
                throw new System.Exception(methodFuncName + ex.Message);
            }
        }
        // Get matrix link entry
        private SsMxLinkEntry __getMxLinkEntry(SsMxLinkTable mxLinkTable, int mxId, ref bool is_a)
        {
            // Returns the first link whose a or b id matches, checking a before b within each
            // entry. The ref flag tells the caller which side matched and is left untouched when
            // nothing is found.
            SsMxLinkEntry mxLinkEntry = null;
            for (int i = 0; i < mxLinkTable.m_mxEntries.Count; i++) {
                SsMxLinkEntry entry = (SsMxLinkEntry)(mxLinkTable.m_mxEntries[i]);
                if (entry.m_mxId_a == mxId) {
                    is_a = true;
                    return entry;
                }
                else if (entry.m_mxId_b == mxId) {
                    is_a = false;
                    return entry;
                }
            }
            return mxLinkEntry;
        }
        // Load Switch Data
        private void __loadSanSwData(SsLoadSaveEngineInfoHeader loadEngRsp,
            string engDirName, SsClientNode myEngNode)
        {
            // Same prefixing scheme as the link collector, so nested errors read
            // "(__loadSanSwData) >> (__collectMxLinkData) >> ...".
            MethodBase mtdBase = MethodInfo.GetCurrentMethod();
            string methodFuncName = "(" + mtdBase.Name + ") >> ";
            try {
                // Paths are built by plain concatenation with backslashes, so engDirName is
                // expected without a trailing separator.
                string mainIniFileName = engDirName + @"\etc\main.ini";
                string keyword = "SimSANs.numSwitches=";
                int numSws = SsConst.ssGetIntValueFromFileByKeyword(mainIniFileName, keyword);
                // A fresh fabric replaces any switch data already on the response. __getAddrBase
                // below receives this fabric as it fills, so each switch sees the switches built
                // before it.
                loadEngRsp.m_switchData = new SsSanFabric();
                string nedFileName = engDirName + @"\SimSANs_v4.ned";
                SsMxIdTable mxIdTable = new SsMxIdTable();
                // Order matters: the id table must exist before link collection, and both tables
                // must be complete before the port loop looks up adjacency.
                __collectMxIdData(mxIdTable, mainIniFileName);
                SsMxLinkTable mxLinkTable = new SsMxLinkTable();
                __collectMxLinkData(mxIdTable, mxLinkTable, nedFileName);
                for (int sw_i = 0; sw_i < numSws; sw_i++) {
                    // Only switch indexes 0 to 3 are built. With numSwitches=6, switches 4 and 5
                    // are skipped silently, unlike the module and port caps below, which end in a
                    // count mismatch error.
                    if (sw_i >= 4) {
                        break;  // For current implementation of MUX, we only support 4 switches
                    }
                    string swConfFileName = engDirName + @"\etc\switch_" + sw_i.ToString() + ".conf";
                    FileInfo swConfFileInfo = new FileInfo(swConfFileName);
                    // A missing switch_N.conf for any switch within the range fails the whole
                    // load.
                    if (swConfFileInfo.Exists == false) {
                        throw new System.Exception("Cannot locate " + swConfFileName + " file for Engine " +
                            myEngNode.m_engName + " in agent server");
                    }
                    SsSanSw sw = new SsSanSw();
                    sw.m_swIdx = (uint)sw_i;
                    sw.m_swModCnt = (uint)__getSwModCnt(sw_i, mainIniFileName);
                    // A zero module or port count, including a key absent from main.ini, is
                    // treated as fatal.
                    if (sw.m_swModCnt == 0) {
                        throw new System.Exception("sw[" + sw_i + "].numModules = zero");
                    }
                    sw.m_swModPortCnt = (uint)__getSwModPortCnt(sw_i, mainIniFileName);
                    if (sw.m_swModPortCnt == 0) {
                        throw new System.Exception("sw[" + sw_i + "].numPortsPerModule = zero");
                    }
                    keyword = "e_d_tov=";
                    sw.m_edtov = (uint)SsConst.ssGetIntValueFromFileByKeyword(swConfFileName, keyword);
                    // A zero read, whether the key is absent or set to 0, falls back to the fixed
                    // defaults here and for r_a_tov.
                    if (sw.m_edtov == 0) {
                        sw.m_edtov = 2000;
                    }
                    keyword = "r_a_tov=";
                    sw.m_ratov = (uint)SsConst.ssGetIntValueFromFileByKeyword(swConfFileName, keyword);
                    if (sw.m_ratov == 0) {
                        sw.m_ratov = 10000;
                    }
                    sw.m_isPowerOn = 0;     // Reset power on status for all switches to let sw_core module handshake with sw_mgmt
                    keyword = "switch_cpu=";
                    sw.m_swCpuId = (uint)SsConst.ssGetIntValueFromFileByKeyword(swConfFileName, keyword);
                    keyword = "switch_cpu_cnt=";
                    sw.m_swCpuCnt = (uint)SsConst.ssGetIntValueFromFileByKeyword(swConfFileName, keyword);
                    // CPU counts of zero fall back to 1. The CPU ids themselves have no fallback
                    // and may stay 0.
                    if (sw.m_swCpuCnt == 0)
                    {
                        sw.m_swCpuCnt = 1;
                    }
                    keyword = "linecard_cpu=";
                    sw.m_swModCpuId = (uint)SsConst.ssGetIntValueFromFileByKeyword(swConfFileName, keyword);
                    keyword = "linecard_cpu_cnt=";
                    sw.m_swModCpuCnt = (uint)SsConst.ssGetIntValueFromFileByKeyword(swConfFileName, keyword);
                    if (sw.m_swModCpuCnt == 0)
                    {
                        sw.m_swModCpuCnt = 1;
                    }
                    keyword = "vendor=";
                    bool existFlag = false;
                    string vendorStr = SsConst.ssGetStringValueFromFileByKeyword(swConfFileName, keyword, ref existFlag);
                    // The vendor value is read as hex, so "1A2B3C" gives 0x1A2B3C. An empty value
                    // uses the built-in default id.
                    if (vendorStr.Length == 0) {
                        sw.m_vendorId = 5342624;
                    }
                    else {
                        sw.m_vendorId = (uint)(Convert.ToInt32(vendorStr, 16));
                    }
                    keyword = "addrbase=";
                    string addrbaseStr = SsConst.ssGetStringValueFromFileByKeyword(swConfFileName, keyword, ref existFlag);
                    // An empty addrbase means __getAddrBase picks a value, which is then written
                    // back to the conf file so later loads read the same base.
                    bool forceOneNodeAddrBase = ((addrbaseStr.Length == 0) ? true : false);
                    sw.m_addrBase = __getAddrBase(addrbaseStr, loadEngRsp.m_switchData);
                    // Zero is treated as failure to obtain an address base and aborts the load.
                    if (sw.m_addrBase == 0) {
                        throw new System.Exception("Unable to get addr base for sw[" + sw_i + "]");
                    }
                    if (forceOneNodeAddrBase == true)
                    {
                        // The base is written as six lowercase hex digits, for example 0x0A0B0C
                        // becomes "addrbase=0a0b0c".
                        SsConst.ssModifyOneLineInFile(swConfFileName, keyword, keyword + 
                            sw.m_addrBase.ToString("x6"));
                    }
                    // Splits the low 24 bits into three bytes, most significant first. For a
                    // vendor id of 0x123456 this gives 0x12, 0x34, 0x56. The byte casts drop
                    // anything above 24 bits.
                    byte vendorByte0 = (byte)(sw.m_vendorId / (256 * 256));
                    byte vendorByte1 = (byte)((sw.m_vendorId - vendorByte0 * (256 * 256)) / 256);
                    byte vendorByte2 = (byte)(sw.m_vendorId - vendorByte0 * (256 * 256) - vendorByte1 * 256);
                    byte addrByte0 = (byte)(sw.m_addrBase / (256 * 256));
                    byte addrByte1 = (byte)((sw.m_addrBase - addrByte0 * (256 * 256)) / 256);
                    byte addrByte2 = (byte)(sw.m_addrBase - addrByte0 * (256 * 256) - addrByte1 * 256);
                    // The switch WWN is 0x20, 0x00, three vendor bytes and three address bytes;
                    // the MAC uses the same six bytes without the two-byte prefix.
                    sw.m_swWwn[0] = 0x20;
                    sw.m_swWwn[1] = 0x00;
                    sw.m_swWwn[2] = vendorByte0;
                    sw.m_swWwn[3] = vendorByte1;
                    sw.m_swWwn[4] = vendorByte2;
                    sw.m_swWwn[5] = addrByte0;
                    sw.m_swWwn[6] = addrByte1;
                    sw.m_swWwn[7] = addrByte2;
                    sw.m_swMac[0] = vendorByte0;
                    sw.m_swMac[1] = vendorByte1;
                    sw.m_swMac[2] = vendorByte2;
                    sw.m_swMac[3] = addrByte0;
                    sw.m_swMac[4] = addrByte1;
                    sw.m_swMac[5] = addrByte2;
                    string swWWN = SsConst.ssWwnToString(sw.m_swWwn);
                    string swMac = SsConst.ssMacToString(sw.m_swMac);
                    keyword = "wwn=";
                    string swWwnStr = SsConst.ssGetStringValueFromFileByKeyword(swConfFileName, keyword, ref existFlag);
                    // An existing wwn= line that differs from the derived WWN is rewritten to
                    // match. A missing or empty line is left alone and not added.
                    if ((!((swWwnStr.Length == 0) ? true : false)) && (swWwnStr != swWWN)) {
                        SsConst.ssModifyOneLineInFile(swConfFileName, keyword + swWwnStr, keyword + swWWN);
                    }
                    keyword = "fcfmac=";
                    string fcfMacStr = SsConst.ssGetStringValueFromFileByKeyword(swConfFileName, keyword, ref existFlag);
                    // fcfmac= is kept in step with the derived MAC under the same rule as wwn=.
                    if ((!((fcfMacStr.Length == 0) ? true : false)) && (fcfMacStr != swMac)) {
                        SsConst.ssModifyOneLineInFile(swConfFileName, keyword + fcfMacStr, keyword + swMac);
                    }
                    keyword = "switch_name=";
                    string aliasStr = SsConst.ssGetStringValueFromFileByKeyword(swConfFileName, keyword, ref existFlag);
                    if (aliasStr.Length <= 0) {
                        aliasStr = "N/A";
                    }
                    // The alias length is capped at 64 bytes. Array.Copy then needs the converted
                    // byte array to hold at least that many bytes.
                    sw.m_aliasLen = (uint)((aliasStr.Length > 64) ? (64) : (aliasStr.Length));
                    byte[] aliasByte = SsConst.ssStringToByteArray(aliasStr);
                    Array.Copy(aliasByte, sw.m_alias, sw.m_aliasLen);
                    for (int mod_i = 0; mod_i < sw.m_swModCnt; mod_i++) {
                        // Only linecards 0 to 7 are built. A larger numModules leaves fewer
                        // modules than configured, and the check after this loop then throws a
                        // count mismatch.
                        if (mod_i >= 8) {
                            break;  // We only support sub-modules on one switch
                        }
                        SsSanSwMod mod = new SsSanSwMod();
                        mod.m_modIdx = (uint)mod_i;
                        mod.m_isFcoe = __checkSwModFcoe(sw_i, mod_i, mainIniFileName);
                        for (int port_i = 0; port_i < sw.m_swModPortCnt; port_i++) {
                            // Only ports 0 to 63 are built. With numPortsPerModule=80, 64 ports
                            // are created and the mismatch check below throws.
                            if (port_i >= 64) {
                                break;  // We only support number of ports on a module
                            }
                            SsSanSwModPort port = new SsSanSwModPort();
                            port.m_portIdx = (uint)port_i;
                            port.m_numLeps = 1;
                            port.m_linkStatus = 0;
                            port.m_dataRate = 0;
                            port.m_topo = 0;
                            port.m_bbCredit = 0;
                            // Ports on an FCoE module get protocol 1 and all others get 0; the
                            // same flag picks the default SFP type further down.
                            port.m_protocol = (uint)((mod.m_isFcoe == 1) ? (1) : (0));
                            port.m_vsanId = 0;
                            port.m_vlanId = 0;
                            // VSAN and VLAN ids stay 0 when no VSAN data was loaded. Otherwise the
                            // owner lookup's result is used directly, so it has to return an
                            // object for every port.
                            if (loadEngRsp.m_vsanData != null) {
                                SsVsan vsan = __getVsanOwnerByPortIdx(loadEngRsp.m_vsanData, sw_i, mod_i, port_i);
                                port.m_vsanId = vsan.m_vsanId;
                                port.m_vlanId = vsan.m_vlanId;
                            }
                            port.m_numLogins = 0;   // Initial value
                            port.m_setPortEvent = 0;  // Default link passes physical layer at beginning
                            Array.Clear(port.m_adjWwn, 0, 8);
                            Array.Clear(port.m_adjMac, 0, 8);
                            // Both copies take 8 bytes, so the switch and port WWN and MAC arrays
                            // must each hold at least 8 bytes.
                            Array.Copy(sw.m_swWwn, port.m_fxWwn, 8);
                            // Port WWNs differ from the switch WWN only in byte 1, set to port
                            // index + 100, and byte 7, set to module index + 100. For linecard 2,
                            // port 5, that is 105 and 102.
                            port.m_fxWwn[1] = (byte)(port_i + 100); // port wwn
                            port.m_fxWwn[7] = (byte)(mod_i + 100);  // module wwn
                            Array.Copy(sw.m_swMac, port.m_fxMac, 8);
                            // The port's MAC suffix is a 1-based running port number: module 2,
                            // port 5 gives 2*64+5+1 = 134, so byte 4 keeps its high nibble plus 0
                            // and byte 5 becomes 134. The largest value, module 7 and port 63,
                            // gives 512, which puts 2 in byte 4's low nibble and 0 in byte 5.
                            uint portMacLow = (uint)(mod_i * 64 + port_i + 1);
                            port.m_fxMac[4] = (byte)((((port.m_fxMac[4] & 0xF0)
                                + ((portMacLow / 256) & 0x0F))));
                            port.m_fxMac[5] = (byte)((portMacLow % 256));
                            // uint.MaxValue marks the matrix id and adjacency fields as unset;
                            // they stay that way unless a matrix entry and a link are found.
                            port.m_mxId = uint.MaxValue;
                            port.m_adjMxId = uint.MaxValue;
                            port.m_adjLocEntityIdx = uint.MaxValue;
                            port.m_adjLocModuleIdx = uint.MaxValue;
                            port.m_adjLocPortIdx = uint.MaxValue;
                            port.m_adjType = 0;
                            // The port's own matrix entry is looked up by switch, module and port
                            // index with device type 3.
                            SsMxIdEntry idEntry = __getMxIdEntryByIdx(mxIdTable, sw_i, mod_i, port_i, 
                                3);
                            port.m_cablePushed = 0;
                            // With an id entry but no link, the port keeps its own matrix id but
                            // no adjacency, and m_cablePushed stays 0.
                            if (idEntry != null)
                            {
                                port.m_mxId = (uint)(idEntry.m_mxId);
                                bool is_a = true;
                                SsMxLinkEntry linkEntry = __getMxLinkEntry(mxLinkTable, idEntry.m_mxId, ref is_a);
                                if (linkEntry != null)
                                {
                                    // The peer is the opposite side of the link: when this port
                                    // matched side a, the adjacency fields come from side b, and
                                    // the reverse.
                                    if (is_a == true)
                                    {
                                        port.m_adjMxId = (uint)(linkEntry.m_mxId_b);
                                        port.m_adjLocEntityIdx = (uint)(linkEntry.m_entityIdx_b);
                                        port.m_adjLocModuleIdx = (uint)(linkEntry.m_moduleIdx_b);
                                        port.m_adjLocPortIdx = (uint)(linkEntry.m_portIdx_b);
                                        port.m_adjType = (uint)(linkEntry.m_mxDevType_b);
                                    }
                                    else
                                    {
                                        port.m_adjMxId = (uint)(linkEntry.m_mxId_a);
                                        port.m_adjLocEntityIdx = (uint)(linkEntry.m_entityIdx_a);
                                        port.m_adjLocModuleIdx = (uint)(linkEntry.m_moduleIdx_a);
                                        port.m_adjLocPortIdx = (uint)(linkEntry.m_portIdx_a);
                                        port.m_adjType = (uint)(linkEntry.m_mxDevType_a);
                                    }
                                    port.m_cablePushed = 1;
                                }
                            }

                            // Per-port overrides come from a line such as
                            // "linecard[0].port[3]=..."; existFlag is reset so a previous port's
                            // result is not reused.
                            keyword = "linecard[" + mod_i + "].port[" + port_i + "]=";
                            existFlag = false;
                            string engPortStr = SsConst.ssGetStringValueFromFileByKeyword(swConfFileName, keyword, ref existFlag);
                            // These defaults apply when the line is absent or a field is "-".
                            // Ports start disabled and are enabled only by field 12.
                            port.m_portType = 2;            // Default for F port
                            port.m_dataRateConf = 2;        // Default for 2G
                            port.m_topoConf = 2;            // Default for N port
                            port.m_sfpType = (uint)((mod.m_isFcoe == 1) ? (33) : (3));
                            port.m_recvBufCnt = 12;        // Default BB credit count
                            port.m_exchAlloc = 512;
                            port.m_exchFree = port.m_exchAlloc;
                            port.m_frameSize = 2112;
                            port.m_macMtu = 2500;
                            port.m_portDisabled = 1;
                            if (existFlag == true)
                            {
                                // Fields are '|' separated and positional. Fields 0 to 3 and
                                // anything after 12 are ignored, and "-" keeps the default. For
                                // "x|x|x|x|3|16|-" the port type becomes 3, the receive buffer
                                // count 16, and the exchange values keep 512.
                                string[] engPortArray = engPortStr.Split(('|'));
                                for (int p_i = 0; p_i < engPortArray.Length; p_i++)
                                {
                                    string portAttrStr = engPortArray[p_i];
                                    if (portAttrStr != "-")
                                    {
                                        if (p_i > 3)
                                        {
                                            // Every used field must be an integer; text makes
                                            // Convert.ToInt32 throw and fails the load. Negative
                                            // values become large unsigned values after the cast.
                                            uint portAttr = (uint)(Convert.ToInt32(engPortArray[p_i]));
                                            switch (p_i)
                                            {
                                                case 4:     // port type
                                                    // Port types outside 1 to 4 are ignored and leave
                                                    // the default of 2.
                                                    if ((portAttr >= 1) && (portAttr <= 4))
                                                    {
                                                        port.m_portType = portAttr;
                                                    }
                                                    break;
                                                case 5:     // BB credit
                                                    if (portAttr > 0)
                                                    {
                                                        port.m_recvBufCnt = portAttr;
                                                    }
                                                    break;
                                                case 6:     // Exch alloc
                                                    if (portAttr > 0) {
                                                        port.m_exchAlloc = portAttr;
                                                    }
                                                    port.m_exchFree = portAttr;
                                                    break;
                                                case 7:     // SFP module type
                                                    {
                                                        // Values from 1 to 33 replace the default, and the
                                                        // resulting type is then checked against the module
                                                        // kind. FCoE modules need 17 or 33 and FC modules
                                                        // need 1, 2 or 3; anything else aborts the load.
                                                        // Defaults never reach this check unless field 7 is
                                                        // present.
                                                        if (portAttr >= 1 &&
                                                            portAttr <= 33) {
                                                            port.m_sfpType = portAttr;
                                                        }
                                                        if (mod.m_isFcoe == 1) {
                                                            if (port.m_sfpType == 17 ||
                                                                port.m_sfpType == 33) {
                                                                ;
                                                            }
                                                            else {
                                                                throw new System.Exception("Incorrect transceiver type for FCoE port sw[" +
                                                                    sw.m_swIdx + "].linecard[" + mod.m_modIdx + "].port[" + port.m_portIdx + "]");
                                                            }
                                                        }
                                                        else if (port.m_sfpType == 1 ||
                                                            port.m_sfpType == 2 ||
                                                            port.m_sfpType == 3)
                                                        {
                                                            ;
                                                        }
                                                        else {
                                                            throw new System.Exception("Incorrect transceiver type for FC port sw[" +
                                                                sw.m_swIdx + "].linecard[" + mod.m_modIdx + "].port[" + port.m_portIdx + "]");
                                                        }
                                                    }
                                                    break;
                                                case 8:     // port topo config
                                                    {
                                                        // Only topology values 1 and 2 are accepted; any
                                                        // other value keeps the current setting.
                                                        if (portAttr == 2 || portAttr == 1)
                                                        {
                                                            port.m_topoConf = portAttr;
                                                        }
                                                    }
                                                    break;
                                                case 9:     // port data rate config
                                                    {
                                                        // Data rate values outside 1 to 5 are ignored.
                                                        if (portAttr >= 1 && portAttr <= 5)
                                                        {
                                                            port.m_dataRateConf = portAttr;
                                                        }
                                                    }
                                                    break;
                                                case 10:    // Frame size
                                                    {
                                                        // Frame sizes below 2048 and MTUs below 2500 are
                                                        // ignored, so these settings can only be raised
                                                        // above their defaults.
                                                        if (portAttr >= 2048) {
                                                            port.m_frameSize = portAttr;
                                                        }
                                                    }
                                                    break;
                                                case 11:    // MAC MTU size
                                                    {
                                                        if (portAttr >= 2500) {
                                                            port.m_macMtu = portAttr;
                                                        }
                                                    }
                                                    break;
                                                case 12:    // port disable flag
                                                    {
                                                        // Only the value 1 enables the port; any other value
                                                        // leaves it disabled.
                                                        if (portAttr == 1)
                                                        {
                                                            port.m_portDisabled = 0;
                                                        }
                                                    }
                                                    break;
                                                default:
                                                    break;
                                            }
                                        }
                                    }
                                }
                            }
                            mod.m_ports.Add(port);
                            mod.m_numPorts = (uint)(mod.m_ports.Count);
                        }
                        // Any gap between the configured per-module port count and the ports
                        // built, which in practice comes from the 64-port cap, is reported with
                        // both numbers.
                        if (sw.m_swModPortCnt != mod.m_ports.Count) {
                            throw new System.Exception("Mismatch port count for switch[" + sw.m_swIdx + "].linecard[" +
                                mod.m_modIdx + "]: " + sw.m_swModPortCnt + ", " + mod.m_ports.Count);
                        }
                        sw.m_mods.Add(mod);
                    }
                    // The same check for linecards catches counts beyond the 8-module cap.
                    if (sw.m_swModCnt != sw.m_mods.Count) {
                        throw new System.Exception("Mismatch linecard count for switch[" + sw.m_swIdx + "]: " +
                            sw.m_swModCnt + ", " + sw.m_mods.Count);
                    }
                    // A switch is added only after all its modules and ports were built and
                    // checked, so a failure leaves no partial switch in the fabric.
                    loadEngRsp.m_switchData.m_switches.Add(sw);
                }
            }
            catch(Exception ex) {
                throw new System.Exception(methodFuncName + ex.Message);
            }
        }

        // Get node adapter count
        private int __getNodeAdaptCnt(int nodeIdx, string mainIniFileName, bool isHost)
        {
            // Reads the per-node key first, for example "SimSANs.dev[2].numFEIBs=". A zero result,
            // whether the key is absent or set to 0, falls back to the node wildcard key.
            int nodeAdaptCnt = 0;
            string keyword = 
                ((isHost==true)?("SimSANs.host["):("SimSANs.dev["))
                + nodeIdx.ToString() + 
                ((isHost==true)?("].numAdapters="):("].numFEIBs="));            
            nodeAdaptCnt = SsConst.ssGetIntValueFromFileByKeyword(mainIniFileName, keyword);
            if (nodeAdaptCnt == 0) {
                keyword = 
                    ((isHost==true)?("SimSANs.host[*].numAdapters="):("SimSANs.dev[*].numFEIBs="));
                nodeAdaptCnt = SsConst.ssGetIntValueFromFileByKeyword(mainIniFileName, keyword);
            }
            return nodeAdaptCnt;
        }
        // Get node adapter port count
        private int __getNodeAdaptPortCnt(int nodeIdx, string mainIniFileName, bool isHost)
        {
            // Same two-step lookup as the adapter count: the node-specific key, then its wildcard
            // form when the result is zero.
            int nodeAdaptPortCnt = 0;
            string keyword = 
                ((isHost==true)?("SimSANs.host["):("SimSANs.dev["))
                + nodeIdx.ToString() + 
                ((isHost==true)?("].numPortsPerAdapter="):("].numPortsPerFEIB="));
            nodeAdaptPortCnt = SsConst.ssGetIntValueFromFileByKeyword(mainIniFileName, keyword);
            if (nodeAdaptPortCnt == 0) {
                keyword = 
                    ((isHost==true)?("SimSANs.host[*].numPortsPerModule="):("SimSANs.dev[*].numPortsPerFEIB="));
                nodeAdaptPortCnt = SsConst.ssGetIntValueFromFileByKeyword(mainIniFileName, keyword);
            }
            return nodeAdaptPortCnt;
        }
        // Get node cpu count
        private int __getNodeCpuCnt(int nodeIdx, string mainIniFileName, bool isHost)
        {
            // Hosts read cpuCnt and devices read arrayCpuCnt. Each tries the node-specific key
            // before the wildcard key, and returns 0 if both are zero.
            int nodeCpuCnt = 0;
            string keyword = 
                ((isHost==true)?("SimSANs.host["):("SimSANs.dev["))
                + nodeIdx.ToString() + 
                ((isHost==true)?("].cpuCnt="):("].arrayCpuCnt="));
            nodeCpuCnt = SsConst.ssGetIntValueFromFileByKeyword(mainIniFileName, keyword);
            if (nodeCpuCnt == 0) {
                keyword = 
                    ((isHost==true)?("SimSANs.host[*].cpuCnt="):("SimSANs.dev[*].arrayCpuCnt="));
                nodeCpuCnt = SsConst.ssGetIntValueFromFileByKeyword(mainIniFileName, keyword);
            }
            return nodeCpuCnt;
        }
        // Get node adapter driver cpu count
        private int __getNodeAdaptCpuCnt(int nodeIdx, int adaptIdx, string mainIniFileName, bool isHost)
        {
            // Hosts always report 0 driver CPUs; only devices are looked up.
            if (isHost == true) {
                return 0;
            }
            // Four keys are tried from most to least specific: node and adapter, node with any
            // adapter, any node with this adapter, then both wildcards. The first nonzero value
            // wins. For node 2, adapter 1 that is dev[2].feib[1], dev[2].feib[*], dev[*].feib[1],
            // dev[*].feib[*].
            int nodeAdaptCpuCnt = 0;
            string keyword = "SimSANs.dev[" + nodeIdx.ToString() + "].feib[" + adaptIdx.ToString() + "].drvCpuCnt=";
            nodeAdaptCpuCnt = SsConst.ssGetIntValueFromFileByKeyword(mainIniFileName, keyword);
            if (nodeAdaptCpuCnt == 0) {
                keyword = "SimSANs.dev[" + nodeIdx.ToString() + "].feib[*].drvCpuCnt=";
                nodeAdaptCpuCnt = SsConst.ssGetIntValueFromFileByKeyword(mainIniFileName, keyword);
                if (nodeAdaptCpuCnt == 0) {
                    keyword = "SimSANs.dev[*].feib[" + adaptIdx.ToString() + "].drvCpuCnt=";
                    nodeAdaptCpuCnt = SsConst.ssGetIntValueFromFileByKeyword(mainIniFileName, keyword);
                    if (nodeAdaptCpuCnt == 0) {
                        keyword = "SimSANs.dev[*].feib[*].drvCpuCnt=";
                        nodeAdaptCpuCnt = SsConst.ssGetIntValueFromFileByKeyword(mainIniFileName, keyword);
                    }
                }
            }
            return nodeAdaptCpuCnt;
        }
        // Check node adapter FCoE flag
        private uint __checkNodeAdaptFcoe(int nodeIdx, int adaptIdx, string mainIniFileName, bool isHost)
        {
            // The same four keys are tried, but the search stops as soon as a key exists, not only
            // when it contains "fcoe". So "SimSANs.dev[2].feib[0].type=fc" returns 0 without
            // consulting the wildcard keys.
            uint nodeAdaptFcoe = 0;
            bool existFlag = false;
            string keyword = (isHost == false) ?
                "SimSANs.dev[" + nodeIdx + "].feib[" + adaptIdx + "].type=" :
                "SimSANs.host[" + nodeIdx + "].adapter[" + adaptIdx + "].type=";
            string typeStr = SsConst.ssGetStringValueFromFileByKeyword(mainIniFileName, keyword, ref existFlag);
            // Matching is a case-sensitive substring test, so any type text containing "fcoe"
            // counts.
            if (typeStr.Contains("fcoe")) {
                nodeAdaptFcoe = 1;
            }
            if (existFlag == false && nodeAdaptFcoe == 0) {
                keyword = (isHost == false) ?
                    "SimSANs.dev[" + nodeIdx + "].feib[*].type=" :
                    "SimSANs.host[" + nodeIdx + "].adapter[*].type=";
                typeStr = SsConst.ssGetStringValueFromFileByKeyword(mainIniFileName, keyword, ref existFlag);
                if (typeStr.Contains("fcoe")) {
                    nodeAdaptFcoe = 1;
                }
            }
            if (existFlag == false && nodeAdaptFcoe == 0) {
                keyword = (isHost == false) ?
                    "SimSANs.dev[*].feib[" + adaptIdx + "].type=" :
                    "SimSANs.host[*].adapter[" + adaptIdx + "].type=";
                typeStr = SsConst.ssGetStringValueFromFileByKeyword(mainIniFileName, keyword, ref existFlag);
                if (typeStr.Contains("fcoe")) {
                    nodeAdaptFcoe = 1;
                }
            }
            if (existFlag == false && nodeAdaptFcoe == 0) {
                keyword = (isHost == false) ?
                    "SimSANs.dev[*].feib[*].type=" :
                    "SimSANs.host[*].adapter[*].type=";
                typeStr = SsConst.ssGetStringValueFromFileByKeyword(mainIniFileName, keyword, ref existFlag);
                if (typeStr.Contains("fcoe")) {
                    nodeAdaptFcoe = 1;
                }
            }
            return nodeAdaptFcoe;
        }
        // Validate host id for HBA. Make sure there are no duplicate host ids on one HBA
        private bool __validateNpivHostId(int vpIdx, int hostId, SsOneNodeAdaptPort port)
        {
            // Returns false as soon as any existing NPIV entry on the port already uses this host
            // id; an empty list always passes.
            bool success = true;
            for (int i = 0; i < port.m_npiv.Count; i++) {
                SsOneNodeAdaptPortNpiv exOne = (SsOneNodeAdaptPortNpiv)(port.m_npiv[i]);
                if (exOne.m_hostId == hostId) {
                    return false;
                }
            }
            return success;
        }
        // Validate lun id for target
        private bool __validateLunDevId(uint devId, SsOneNode node)
        {
            // Returns false when any SCSI device already on the node has the same OS device id;
            // the scan is linear over all devices.
            bool success = true;
            for (int i = 0; i < node.m_scsiDevs.Count; i++) {
                SsOneNodeScsiDev exOne = (SsOneNodeScsiDev)(node.m_scsiDevs[i]);
                if (exOne.m_osDevId == devId) {
                    return false;
                }
            }
            return success;
        }
        // Add one client attachment to target lun
        private void __addClientAttToTgtLun(int hostId, SsOneNodeScsiDev lun, int lun_i)
        {
            // Adding is idempotent per host: if the host already has an attachment on this LUN,
            // nothing changes, including its recorded LUN number.
            int i = 0;
            for (i = 0; i < lun.m_clientAtt.Count; i++) {
                SsOneNodeScsiDevClientAtt exOne = (SsOneNodeScsiDevClientAtt)(lun.m_clientAtt[i]);
                if (exOne.m_hostId == hostId) {
                    return;
                }
            }
            SsOneNodeScsiDevClientAtt clientAtt = new SsOneNodeScsiDevClientAtt();
            clientAtt.m_hostId = (uint)hostId;
            // New attachments start with no connection (uint.MaxValue), marked assigned, and carry
            // lun_i as the LUN number seen by that host.
            clientAtt.m_connectId = uint.MaxValue;
            clientAtt.m_isAssigned = 1;
            clientAtt.m_lun = (uint)lun_i;
            lun.m_clientAtt.Add(clientAtt);
            // The count field is refreshed after each add to match the list.
            lun.m_clientAttCnt = (uint)(lun.m_clientAtt.Count);
        }
        // Validate client host id for node
        private bool __validateClientHostId(uint hostId, SsOneNode node)
        {
            // Returns false when any client on the node already has this host id.
            bool success = true;
            for (int i = 0; i < node.m_clients.Count; i++) {
                SsOneNodeClient exOne = (SsOneNodeClient)(node.m_clients[i]);
                if (exOne.m_hostId == hostId) {
                    return false;
                }
            }
            return success;
        }
        // Add init port to target client
        private void __addInitPortToTgtClient(byte[] wwn, SsOneNodeClient client, SsAllSanNodes nodeData)
        {
            // Duplicates are detected by comparing formatted WWN strings, so a WWN already in the
            // client's initiator list is not added again.
            string wwnStr = SsConst.ssWwnToString(wwn);
            for (int i = 0; i < client.m_init.Count; i++) {
                SsOneNodeClientPort exOne = (SsOneNodeClientPort)(client.m_init[i]);
                string exWwnStr = SsConst.ssWwnToString(exOne.m_wwpn);
                if (exWwnStr == wwnStr) {
                    return;
                }
            }
            SsOneNodeClientPort clientPort = new SsOneNodeClientPort();
            clientPort.m_portId = 0;
            // Copies 8 bytes, so the caller's wwn array must hold at least 8.
            Array.Copy(wwn, clientPort.m_wwpn, 8);
            int loc_0 = -1;
            int loc_1 = -1;
            int loc_2 = -1;
            // The initiator's location indexes are looked up by WWPN. Any index still at -1 after
            // the lookup is stored as uint.MaxValue to mark it unknown.
            __getInitPortLocByWwpn(wwn, ref loc_0, ref loc_1, ref loc_2, nodeData);
            if (loc_0 != -1) {
                clientPort.m_reserved = (uint)loc_0;
            }
            else {
                clientPort.m_reserved = uint.MaxValue;
            }
            if (loc_1 != -1) {
                clientPort.m_reserved_1 = (uint)loc_1;
            }
            else {
                clientPort.m_reserved_1 = uint.MaxValue;
            }
            if (loc_2 != -1) {
                clientPort.m_reserved_2 = (uint)loc_2;
            }
            else {
                clientPort.m_reserved_2 = uint.MaxValue;
            }
            // The count field is refreshed after the add to match the list.
            client.m_init.Add(clientPort);
            client.m_initCnt = (uint)(client.m_init.Count);
        }
    }
}
