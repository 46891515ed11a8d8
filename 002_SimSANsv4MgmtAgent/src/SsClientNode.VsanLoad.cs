/*
 * Relays command packets from a client node to an engine or console node, and builds VSAN, switch
 * address-base and MxID data from an engine's main.ini and vsan.conf files. Loading runs through
 * __loadVsanData, which reads values by keyword and calls the ID, Domain_ID, port-range and
 * port-ownership checks in a fixed order while it nests VSAN, switch, module and port entries.
 * Most helpers rewrap a failure in a new exception prefixed with their own method name, so
 * messages gather a chain of names as they rise. Several search helpers leave nested loops by
 * throwing and then swallowing their own exception. A static random generator, guarded by a lock,
 * is shared by all instances to pick switch address bases, and forwarding holds the main window's
 * end-node lock while it searches the node lists.
 */
using System;
using SimSANs_v4_Common;
using System.Net.Sockets;
using System.Windows.Forms;

namespace SimSANs_v4_MgmtAgent
{
    public partial class SsClientNode: SsTreeNode
    {
        /// <summary>
        /// Shared by every SsClientNode instance; System.Random is not thread-safe, so
        /// __genNewAddrBase draws from it only inside a lock on this object.
        /// </summary>
        private static readonly System.Random s_addrBaseRand = new System.Random();

        //==========================================
        //-- Internal/Private Methods      --
        //==========================================
        private void _ssForwardCmndPkt(SsPacket cmndHdr, byte[] buff, int offset, bool rtnErrNeeded)
        {
            // Relays a command packet to the engine (connType 1, matched by m_engClientId) or the
            // console (connType 3, matched by m_conClientId) named in its header; any other
            // connType does nothing. Failures are logged and, when rtnErrNeeded is set, sent back
            // to the sender as an error status instead of being thrown. The method name fetched
            // here only prefixes that error text.
            System.Reflection.MethodBase m = System.Reflection.MethodBase.GetCurrentMethod();
            String methodName = "(" + m.Name + ") >> ";
            // Holds whatever m_acquireEndNodeAccessLock returned, so the catch block hands the
            // same value back to the release call; it is still false if the failure comes before
            // any lock attempt.
            bool isLocked = false;

            try
            {
                UInt32      conClientId;
                UInt32      engClientId;
                UInt32      connType;
                UInt32      payloadLen;
                UInt32      flags;
                int         remainingBuffSize;

                conClientId = cmndHdr.m_conClientId;
                engClientId = cmndHdr.m_engClientId;
                connType = cmndHdr.m_connType;
                payloadLen = (UInt32)cmndHdr.m_payloadLen;
                flags = cmndHdr.m_flags;

                // The buffer past offset must hold the payload plus 168 further bytes. Example: a
                // 1000-byte buffer at offset 800 leaves 200; a payloadLen of 40 needs 208, so this
                // throws before any lookup or lock.
                remainingBuffSize = (int)buff.Length - offset;
                if (remainingBuffSize < (payloadLen + 168))
                {
                    throw new System.Exception("Incorrect buffer size (" +
                                                remainingBuffSize + ", " +
                                                offset + ", " +
                                                payloadLen + ")"
                                              );
                }

                if (cmndHdr.m_connType == 1)
                {
                    // The lock is held from the search of the engine list through forwarding; the
                    // success path releases it after forwarding, and any throw below is released
                    // in the catch block instead.
                    isLocked = m_mainWindow.m_acquireEndNodeAccessLock();
                    // find engine
                    SsTreeNode engNodeList = m_mainWindow.ssGetEngineNodeList();
                    SsClientNode clientEngNode = null;
                    // foreach casts every child of the list node to SsClientNode, and the first
                    // node with a matching client ID wins.
                    foreach (SsClientNode engNode in engNodeList.Nodes)
                    {
                        if (engNode.m_clientId == engClientId)
                        {
                            clientEngNode = engNode;
                            break;
                        }
                    }

                    if (clientEngNode == null)
                    {
                        throw new System.Exception("Unable to find requested engine");
                    }
                    // An engine whose m_engState is 0 is refused; any other state lets the packet
                    // through.
                    if (clientEngNode.m_engState == 0)
                    {
                        throw new System.Exception("Engine is offline");
                    }

                    // forward the packet
                    _ssCopyAndForwardCmnd(cmndHdr, buff, offset, clientEngNode);
                    // Reached only when _ssCopyAndForwardCmnd returns normally; if it throws, the
                    // catch block does the release.
                    m_mainWindow.m_releaseEndNodeAccessLock(isLocked);
                }
                else if (cmndHdr.m_connType == 3)
                {
                    isLocked = m_mainWindow.m_acquireEndNodeAccessLock();
                    // find console
                    SsTreeNode conNodeList = m_mainWindow.ssGetConsoleNodeList();
                    SsClientNode clientConNode = null;
                    foreach (SsClientNode conNode in conNodeList.Nodes)
                    {
                        if (conNode.m_clientId == conClientId)
                        {
                            clientConNode = conNode;
                            break;
                        }
                    }

                    if (clientConNode == null)
                    {
                        throw new System.Exception("Unable to find requested console");
                    }
                    // Consoles are checked by their connection flag rather than by m_engState.
                    if (clientConNode.m_isConnected == false)
                    {
                        throw new System.Exception("Console isn't connected");
                    }

                    // forward the packet
                    _ssCopyAndForwardCmnd(cmndHdr, buff, offset, clientConNode);
                    m_mainWindow.m_releaseEndNodeAccessLock(isLocked);
                }
            }
            catch (System.Exception e)
            {
                // Runs for failures in either branch and for the buffer-size check, which throws
                // before any lock is taken.
                m_mainWindow.m_releaseEndNodeAccessLock(isLocked);
                m_mainWindow.m_writeLog("Failure to forward cmnd(" + 
                                        cmndHdr.m_cmndCode + ") from " + 
                                        m_ipAddr.ToString() + ":" + 
                                        m_port.ToString() +
                                        ", reason: " +
                                        e.Message,
                                        0);

                // The error text sent back has the form "<From Agent: (_ssForwardCmndPkt) >>
                // reason>", so the sender sees which method failed.
                if (rtnErrNeeded == true)
                {
                    m_ssReturnCmndErrorStatus(cmndHdr, "<From Agent: " + methodName + e.Message + ">",
                                              8u);
                }
            }
        }

        private bool _validateVsanVlanId(SsVsanDatabase vsanDb, int vsanId, int vlanId)
        {
            // Checks a non-default VSAN/VLAN pair against the reserved ID 1, the range 2..4094 and
            // every entry already in vsanDb. It returns true when all checks pass and otherwise
            // throws, e.g. "(_validateVsanVlanId) >> Found duplicate VLAN ID 20".
            System.Reflection.MethodBase m = System.Reflection.MethodBase.GetCurrentMethod();
            String methodName = "(" + m.Name + ") >> ";
            bool isSane = false;

            try
            {
                // The reserved-ID tests come before the range tests, so ID 1 reports the
                // reservation while 0 or 4095 report the range.
                if (vsanId == 1)
                {
                    throw new System.Exception("VSAN ID 1 is reserved for default VSAN");
                }
                if (vlanId == 1)
                {
                    throw new System.Exception("VLAN ID 1 is reserved for default VLAN");
                }
                if (vsanId < 2 || vsanId > 4094)
                {
                    throw new System.Exception("VSAN ID shall be [2, 4094]");
                }
                if (vlanId < 2 || vlanId > 4094)
                {
                    throw new System.Exception("VLAN ID shall be [2, 4094]");
                }
                if (vsanDb == null)
                {
                    throw new System.Exception("VSAN table not exist");
                }

                // Both IDs are compared with each existing entry, so a pair is refused if either
                // its VSAN ID or its VLAN ID is already used, even by two different entries.
                for (int i = 0; i < vsanDb.m_vsanDb.Count; i++)
                {
                    SsVsan tmpVsan = (SsVsan)vsanDb.m_vsanDb[i];
                    if (tmpVsan.m_vsanId == vsanId)
                    {
                        throw new System.Exception("Found duplicate VSAN ID " + vsanId);
                    }
                    if (tmpVsan.m_vlanId == vlanId)
                    {
                        throw new System.Exception("Found duplicate VLAN ID " + vlanId);
                    }
                }
                isSane = true;
            }
            catch (System.Exception e)
            {
                // Rewrapping keeps only the message, now prefixed with this method's name; the
                // original exception type and stack trace are dropped.
                throw new System.Exception(methodName + e.Message);
            }

            return isSane;
        }

        private bool _validateDomainId(SsVsan vsan, int vsanIdx, int swIdx, int domainId)
        {
            // Accepts a Domain_ID in 1..239 that no switch already added to this vsan uses,
            // returning true or throwing; vsanIdx and swIdx only label the message. The switch
            // being checked is not yet in vsan.m_switches, so it cannot match itself, and the same
            // Domain_ID may appear in other VSANs.
            System.Reflection.MethodBase m = System.Reflection.MethodBase.GetCurrentMethod();
            String methodName = "(" + m.Name + ") >> ";
            bool isSane = false;

            try
            {
                if (domainId < 1 || domainId > 239) 
                {
                    throw new System.Exception("Invalid Domain_ID " + domainId +
                                                " for VSAN[" + vsanIdx + "].SW[" + swIdx + "]");
                }

                for (int i = 0; i < vsan.m_switches.Count; i++)
                {
                    SsVsanSw vsanSwEntry = (SsVsanSw)vsan.m_switches[i];
                    if (vsanSwEntry.m_domainId == domainId )
                    {
                        throw new System.Exception("Found duplicate Domain_ID " + domainId +
                                                    " for VSAN[" + vsanIdx + "].SW[" + swIdx + "]");
                    }
                }

                isSane = true;
            }
            catch (System.Exception e)
            {
                throw new System.Exception(methodName + e.Message);
            }

            return isSane;
        }

        private bool _validatePortRange(int loPortIdx, int hiPortIdx, int swModPortCnt,
                                        int vsanIdx, int swIdx, int modIdx)
        {
            // Returns true when both indexes lie in 0..swModPortCnt-1 and lo <= hi. Each of those
            // failures returns false instead of throwing, so the caller skips just that range.
            // With 16 ports, "3-7" passes, while "12-20" and "9-4" return false.
            System.Reflection.MethodBase m = System.Reflection.MethodBase.GetCurrentMethod();
            String methodName = "(" + m.Name + ") >> ";
            bool isSane = false;
            // Marks the expected validation failures, which the catch block swallows; any other
            // exception is rewrapped and rethrown.
            bool hasNoSwPort = false;

            try
            {
                if (loPortIdx < 0 || loPortIdx >= swModPortCnt)
                {
                    hasNoSwPort = true;
                    throw new System.Exception("Invalid low port index " + loPortIdx +
                                                " for VSAN[" + vsanIdx + "].SW[" + swIdx + "].LC[" + modIdx + "]");
                }

                if (hiPortIdx < 0 || hiPortIdx >= swModPortCnt)
                {
                    hasNoSwPort = true;
                    throw new System.Exception("Invalid high port index " + hiPortIdx +
                                                " for VSAN[" + vsanIdx + "].SW[" + swIdx + "].LC[" + modIdx + "]");
                }

                if (loPortIdx > hiPortIdx)
                {
                    hasNoSwPort = true;
                    throw new System.Exception("Invalid low/high port index pair(" + 
                                                loPortIdx + "," + hiPortIdx + ") for VSAN[" + vsanIdx + 
                                                "].SW[" + swIdx + "].LC[" + modIdx + "]");
                }

                isSane = true;
            }
            catch (System.Exception e)
            {
                // Invalid ranges end here with isSane still false, which becomes the return value.
                if (hasNoSwPort == false)
                {
                    throw new System.Exception(methodName + e.Message);
                }
            }


            return isSane;
        }

        private bool _isPortAlreadyOwned(SsVsanDatabase vsanDb, int swIdx, int modIdx, int portIdx,
                                         ref int vsanOwner)
        {
            // Walks every VSAN, its switch entries for swIdx, their module entries for modIdx and
            // their ports, looking for portIdx. On a hit it stores the owning VSAN ID in vsanOwner
            // and throws to leave all four loops at once; the catch swallows that exception
            // because isOwned is set, and true is returned. vsanOwner is left untouched when no
            // owner exists.
            System.Reflection.MethodBase m = System.Reflection.MethodBase.GetCurrentMethod();
            String methodName = "(" + m.Name + ") >> ";
            bool isOwned = false;

            try
            {
                for (int i = 0; i < vsanDb.m_vsanDb.Count; i++)
                {
                    SsVsan vsanEntry = (SsVsan)vsanDb.m_vsanDb[i];
                    for (int j = 0; j < vsanEntry.m_switches.Count; j++)
                    {
                        SsVsanSw vsanSwEntry = (SsVsanSw)vsanEntry.m_switches[j];
                        if (vsanSwEntry.m_swIdx == swIdx)
                        {
                            for (int k = 0; k < vsanSwEntry.m_mods.Count; k++)
                            {
                                SsVsanSwMod vsanSwModEntry = (SsVsanSwMod)vsanSwEntry.m_mods[k];
                                if (vsanSwModEntry.m_modIdx == modIdx)
                                {
                                    for (int p = 0; p < vsanSwModEntry.m_ports.Count; p++)
                                    {
                                        SsVsanSwModPort vsanSwModPortEntry = (SsVsanSwModPort)vsanSwModEntry.m_ports[p];
                                        if (vsanSwModPortEntry.m_portIdx == portIdx)
                                        {
                                            isOwned = true;
                                            vsanOwner = (int)vsanEntry.m_vsanId;
                                            // Used only as a multi-level break out of the nested
                                            // loops; see the catch block.
                                            throw new System.Exception("Port Already Owned");
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (System.Exception e)
            {
                // Real failures, such as an InvalidCastException from a list entry of the wrong
                // type or a null vsanDb, are rethrown with the method-name prefix.
                if (isOwned == false)
                {
                    throw new System.Exception(methodName + e.Message);
                }
            }

            return isOwned;
        }

        private SsVsan __getVsanOwnerByPortIdx(SsVsanDatabase vsanDb, int swIdx, int modIdx, int portIdx)
        {
            // Same search as _isPortAlreadyOwned, but returns the owning SsVsan object itself, or
            // null when no VSAN lists the port; the first owner in database order wins.
            System.Reflection.MethodBase m = System.Reflection.MethodBase.GetCurrentMethod();
            String methodName = "(" + m.Name + ") >> ";
            SsVsan returnOwner = null;
            bool foundOwner = false;

            try
            {
                for (int i = 0; i < vsanDb.m_vsanDb.Count; i++)
                {
                    SsVsan vsanEntry = (SsVsan)vsanDb.m_vsanDb[i];
                    for (int j = 0; j < vsanEntry.m_switches.Count; j++)
                    {
                        SsVsanSw vsanSwEntry = (SsVsanSw)vsanEntry.m_switches[j];
                        if (vsanSwEntry.m_swIdx == swIdx)
                        {
                            for (int k = 0; k < vsanSwEntry.m_mods.Count; k++)
                            {
                                SsVsanSwMod vsanSwModEntry = (SsVsanSwMod)vsanSwEntry.m_mods[k];
                                if (vsanSwModEntry.m_modIdx == modIdx)
                                {
                                    for (int p = 0; p < vsanSwModEntry.m_ports.Count; p++)
                                    {
                                        SsVsanSwModPort vsanSwModPortEntry = (SsVsanSwModPort)vsanSwModEntry.m_ports[p];
                                        if (vsanSwModPortEntry.m_portIdx == portIdx)
                                        {
                                            foundOwner = true;
                                            returnOwner = vsanEntry;
                                            // Thrown only to exit the nested loops; the catch
                                            // below swallows it because foundOwner is set.
                                            throw new System.Exception("VSAN Owner Found");
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (System.Exception e)
            {
                if (foundOwner == false)
                {
                    throw new System.Exception(methodName + e.Message);
                }
            }

            return returnOwner;
        }

        private void __loadVsanData(SsLoadSaveEngineInfoHeader loadEngRsp,
                                     String engDirName,
                                     String vsanConfFileName)
        {
            // Builds loadEngRsp.m_vsanData from vsan.conf, taking switch, module and port counts
            // and line-card types from main.ini under engDirName. Entry i is read through keys
            // such as "vsan[2].vsanId=", validated, filled with switches, modules and ports, then
            // appended to the database. Any helper failure or bad number aborts the whole load
            // with a chained message such as "(__loadVsanData) >> (_validateVsanVlanId) >> Found
            // duplicate VSAN ID 5". The database is replaced before the loop, so a failed load
            // leaves a partly filled one.
            System.Reflection.MethodBase m = System.Reflection.MethodBase.GetCurrentMethod();
            String methodName = "(" + m.Name + ") >> ";

            try
            {
                // get switch count from main.ini
                int swCnt= 8;
                String mainIniFile = engDirName + "\\etc\\main.ini";
                String keyword = "SimSANs.numSwitches=";
                // The value read here replaces the 8 above and is passed to every SsVsan
                // constructor as the engine's switch count.
                swCnt = SsConst.ssGetIntValueFromFileByKeyword(mainIniFile, keyword);

                //-- read VSAN number count from vsan.conf
                keyword = "vsan_cnt=";
                int vsanCnt = SsConst.ssGetIntValueFromFileByKeyword(vsanConfFileName, keyword);
                loadEngRsp.m_vsanData = new SsVsanDatabase();

                for (int i = 0; i < vsanCnt; i++)
                {
                    bool isDefaultVsan = false;
                    // No more than 4094 entries are read, whatever vsan_cnt says.
                    if (i >= 4094)
                    {
                        break;
                    }

                    //-- read VSAN idx 
                    keyword = "vsan[" + i + "].idx=";
                    int vsanIdx = SsConst.ssGetIntValueFromFileByKeyword(vsanConfFileName, keyword);
                    //-- read VSAN ID
                    keyword = "vsan[" + i + "].vsanId=";
                    int vsanId = SsConst.ssGetIntValueFromFileByKeyword(vsanConfFileName, keyword);
                    //-- read VLAN ID
                    keyword = "vsan[" + i + "].vlanId=";
                    int vlanId = SsConst.ssGetIntValueFromFileByKeyword(vsanConfFileName, keyword);
                    //-- read VSAN Disabled
                    keyword = "vsan[" + i + "].disabled=";
                    int vsanDisabled = SsConst.ssGetIntValueFromFileByKeyword(vsanConfFileName, keyword);

                    // Entry vsanCnt-1 must be VSAN 1/VLAN 1 or the load fails. Because it is
                    // processed last, the default VSAN receives only the ports that earlier VSANs
                    // did not claim.
                    if (i == (vsanCnt-1))
                    {
                        //-- last one must be default VSAN/VLAN 
                        isDefaultVsan = true;
                        if (vsanId != 1 || vlanId != 1)
                        {
                            throw new System.Exception("The last VSAN/VLAN must be default VSAN/VLAN 1");
                        }
                    }
                    else
                    {
                        // A non-default pair that fails a check throws out of the whole load
                        // rather than just skipping this entry.
                        if (_validateVsanVlanId(loadEngRsp.m_vsanData, vsanId, vlanId) == false)
                        {
                            continue;
                        }
                    }

                    //-- put into data structure, but no switch/module port idx setup yet
                    SsVsan vsanEntry = new SsVsan((UInt32)vsanId, (UInt32)vlanId, (UInt32)vsanDisabled, (UInt32)swCnt);
                    vsanEntry.m_vsanIdx = (UInt32)vsanIdx;

                    // Only switch indexes 0..3 are loaded, because the >= 4 test stops the loop
                    // before the 239 limit can matter.
                    for (int swIndex = 0; swIndex < vsanEntry.m_engSwCnt; swIndex++)
                    {
                        if (swIndex >= 239 || swIndex >= 4)
                        {
                            break;
                        }

                        int domainId;
                        if (isDefaultVsan)
                        {
                            // The default VSAN gets Domain_IDs by switch index without reading the
                            // file, e.g. sw[2] gets 3, so they cannot repeat within it.
                            domainId = swIndex + 1;
                        }
                        else
                        {
                            //-- read Sw[x] Domain_ID
                            keyword = "vsan[" + i + "].sw[" + swIndex + "].domainId=";
                            domainId = SsConst.ssGetIntValueFromFileByKeyword(vsanConfFileName, keyword);
                            if (domainId == 0)
                            {
                                //-- no need to load this VSAN's switch
                                //-- vsan.conf may be "old style" without Sw[].DomainId entry
                                continue;
                            }
                        }
                        // An out-of-range or duplicate Domain_ID throws and aborts the load.
                        if (_validateDomainId(vsanEntry, i, swIndex, domainId) == false)
                        {
                            continue;
                        }

                        //-- have to get engine's total #Mod and #PortPerMod values from main.ini
                        int swModCnt;
                        int swModPortCnt;
                        keyword = "SimSANs.sw[" + swIndex + "].numModules=";
                        // The per-switch key is tried first, then the "sw[*]" wildcard; a
                        // per-switch value of 0 also falls back, the same rule as __getSwModCnt
                        // and __getSwModPortCnt.
                        swModCnt = SsConst.ssGetIntValueFromFileByKeyword(mainIniFile, keyword);
                        if (swModCnt == 0)
                        {
                            // try general definition
                            keyword = "SimSANs.sw[*].numModules=";
                            swModCnt = SsConst.ssGetIntValueFromFileByKeyword(mainIniFile, keyword);
                        }
                        keyword = "SimSANs.sw[" + swIndex + "].numPortsPerModule=";
                        swModPortCnt = SsConst.ssGetIntValueFromFileByKeyword(mainIniFile, keyword);
                        if (swModPortCnt == 0)
                        {
                            // try general definition
                            keyword = "SimSANs.sw[*].numPortsPerModule=";
                            swModPortCnt = SsConst.ssGetIntValueFromFileByKeyword(mainIniFile, keyword);
                        }

                        //-- put into data structure per-Switch level
                        SsVsanSw vsanSwEntry = new SsVsanSw();
                        vsanSwEntry.m_domainId = (UInt32)domainId;
                        vsanSwEntry.m_swIdx = (UInt32)swIndex;
                        vsanSwEntry.m_swModCnt = (UInt32)swModCnt;
                        vsanSwEntry.m_swModPortCnt = (UInt32)swModPortCnt;

                        //-- for each switch, scan module 
                        for (int modIndex = 0; modIndex < vsanSwEntry.m_swModCnt; modIndex++)
                        {
                            // Only module indexes 0..7 are considered, whatever count main.ini
                            // gives.
                            if (modIndex >= 8)
                            {
                                break;
                            }

                            bool isFound = false;
                            string idxRange;
                            if(isDefaultVsan)
                            {
                                // The default VSAN claims every port of the module, e.g. "0-15"
                                // for 16 ports; ports that earlier VSANs already own are skipped
                                // below.
                                idxRange = "0-" + (vsanSwEntry.m_swModPortCnt - 1);
                            }
                            else
                            {
                                //-- now, read VSAN's switch module portIndex range or porIndex list
                                keyword = "vsan[" + i + "].sw[" + swIndex + "].mod[" + modIndex + "]=";
                                idxRange = SsConst.ssGetStringValueFromFileByKeyword(vsanConfFileName, keyword, ref isFound);
                                if (idxRange == "")
                                {
                                    // this module isn't defined
                                    continue;
                                }
                            }
                            SsVsanSwMod vsanSwModEntry = new SsVsanSwMod();
                            vsanSwModEntry.m_modIdx = (UInt32)modIndex;

                            //-- check if this swIdx/modPortIdx comes from a FCoE switch/lineCard
                            vsanSwModEntry.m_isFcoe = 0;
                            // Line-card type lookup order is this switch and this card, this
                            // switch and any card, any switch and this card, then the full
                            // wildcard. It stops at the first key found, and the module is flagged
                            // when that value contains "fcoe" (case-sensitive), the same rule as
                            // __checkSwModFcoe.
                            isFound = false;
                            keyword = "SimSANs.sw[" + swIndex + "].linecard[" + modIndex + "].type=";
                            String tstMod = SsConst.ssGetStringValueFromFileByKeyword(mainIniFile, keyword, ref isFound);
                            if (tstMod.Contains("fcoe"))
                            {
                                vsanSwModEntry.m_isFcoe = 1;
                            }
                            if (isFound == false && vsanSwModEntry.m_isFcoe == 0)
                            {
                                keyword = "SimSANs.sw[" + swIndex + "].linecard[*].type=";
                                tstMod = SsConst.ssGetStringValueFromFileByKeyword(mainIniFile, keyword, ref isFound);
                                if (tstMod.Contains("fcoe"))
                                {
                                    vsanSwModEntry.m_isFcoe = 1;
                                }
                                if (isFound == false && vsanSwModEntry.m_isFcoe == 0)
                                {
                                    keyword = "SimSANs.sw[*].linecard[" + modIndex + "].type=";
                                    tstMod = SsConst.ssGetStringValueFromFileByKeyword(mainIniFile, keyword, ref isFound);
                                    if (tstMod.Contains("fcoe"))
                                    {
                                        vsanSwModEntry.m_isFcoe = 1;
                                    }
                                    if (isFound == false && vsanSwModEntry.m_isFcoe == 0)
                                    {
                                        keyword = "SimSANs.sw[*].linecard[*].type=";
                                        tstMod = SsConst.ssGetStringValueFromFileByKeyword(mainIniFile, keyword, ref isFound);
                                        if (tstMod.Contains("fcoe"))
                                        {
                                            vsanSwModEntry.m_isFcoe = 1;
                                        }
                                    }
                                }
                            }

                            //-- idxRange can be "1-3", "2"; portList can be "4,5,7", or "1,3-8", or "1-3,5,7,9-12"
                            String[] splitVals = idxRange.Split(",".ToCharArray());
                            //-- may have multiple ranges under one VSAN's Sw[]/Mod[], like "1-3,5,7-9"
                            //-- split "1-3,5,7-9" into 3 sub-strings: "1-3" "5" "7-9"
                            foreach (String splitVal in splitVals)
                            {
                                // A piece that is empty after whitespace removal is skipped.
                                String modVal = SsConst.ssRemoveWhiteSpaces(splitVal);
                                if (modVal.Length == 0)
                                {
                                    continue;       // no long valid...
                                }

                                // "7-9" gives lo 7 and hi 9, and "5" gives lo = hi = 5. Any other
                                // shape, such as "1-2-3", leaves both at -1, which
                                // _validatePortRange rejects, so the piece is skipped. Non-numeric
                                // text such as "a-3" makes Convert.ToInt32 throw, aborting the
                                // load.
                                String[] rangeVals = modVal.Split("-".ToCharArray());
                                int lo = -1;
                                int hi = -1;

                                //-- handle single index
                                if (rangeVals.Length == 1)
                                {
                                    lo = Convert.ToInt32(rangeVals[0]);
                                    hi = lo;
                                }
                                //-- handle low/high index range
                                if (rangeVals.Length == 2)
                                {
                                    lo = Convert.ToInt32(rangeVals[0]);
                                    hi = Convert.ToInt32(rangeVals[1]);
                                }

                                // An invalid range drops only this piece; other pieces of the same
                                // module still load.
                                if (_validatePortRange(lo, hi, (int)vsanSwEntry.m_swModPortCnt, i, swIndex, modIndex) == false)
                                {
                                    continue;
                                }

                                for (int portIndex = lo; portIndex < (hi + 1); portIndex++)
                                {
                                    // Port indexes of 64 and above are dropped even when they lie
                                    // inside the module's port count.
                                    if (portIndex >= 64)
                                    {
                                        break;
                                    }

                                    int vsanOwnerId = 0;
                                    // Only VSANs already in the database are searched; the VSAN
                                    // being built is appended after its switches are complete, so
                                    // its own earlier ports are not part of this check.
                                    if (_isPortAlreadyOwned(loadEngRsp.m_vsanData, swIndex, modIndex, portIndex, ref vsanOwnerId))
                                    {
                                        continue;
                                    }

                                    SsVsanSwModPort vsanSwModPortEntry = new SsVsanSwModPort();
                                    vsanSwModPortEntry.m_numLeps = 0;
                                    vsanSwModPortEntry.m_portIdx = (UInt32)portIndex;
                                    vsanSwModEntry.m_ports.Add(vsanSwModPortEntry);
                                }
                            }

                            // A module is added even when none of its ports survived, e.g. when
                            // every port was already owned.
                            vsanSwEntry.m_mods.Add(vsanSwModEntry);
                        }

                        vsanEntry.m_switches.Add(vsanSwEntry);
                    }

                    //-- insert current VSAN into VSAN database
                    loadEngRsp.m_vsanData.m_vsanDb.Add(vsanEntry);
                }
            }
            catch (System.Exception e)
            {
                // Every failure inside the load, including FormatException from a bad number,
                // arrives here and is rethrown with this method's name prefixed.
                throw (new System.Exception(methodName + e.Message));
            }
        }

        private int __getSwModCnt(int swIdx, String mainIniFileName)
        {
            //-- have to get engine's total #Mod values from main.ini
            int ret = 0;
            // Returns the module count for switch swIdx from the per-switch key, or from the
            // "sw[*]" wildcard when the first lookup gives 0, so an explicit 0 also falls back.
            String keyword = "SimSANs.sw[" + swIdx.ToString() + "].numModules=";
            ret = SsConst.ssGetIntValueFromFileByKeyword(mainIniFileName, keyword);
            if (ret == 0)
            {
                // try general definition
                keyword = "SimSANs.sw[*].numModules=";
                ret = SsConst.ssGetIntValueFromFileByKeyword(mainIniFileName, keyword);
            }

            return ret;
        }


        private int __getSwModPortCnt(int swIdx, String mainIniFileName)
        {
            //-- have to get engine's total #PortPerMod values from main.ini
            int ret = 0;
            // Same fallback rule as __getSwModCnt, applied to the ports-per-module keys.
            String keyword = "SimSANs.sw[" + swIdx.ToString() + "].numPortsPerModule=";
            ret = SsConst.ssGetIntValueFromFileByKeyword(mainIniFileName, keyword);
            if (ret == 0)
            {
                // try general definition
                keyword = "SimSANs.sw[*].numPortsPerModule=";
                ret = SsConst.ssGetIntValueFromFileByKeyword(mainIniFileName, keyword);
            }

            return ret;
        }

        private int __genNewAddrBase()
        {
            // Random.Next excludes its upper bound, so results fall in 0x10100..0xEFEEFF; the lock
            // serialises access to the shared generator.
            int ret;
            lock (s_addrBaseRand)
            {
                ret = s_addrBaseRand.Next(0x10100, 0xEFEF00);
            }
            return ret;
        }

        private UInt32 __getAddrBase(String addrBaseStr, SsSanFabric swData)
        {
            // Takes a hex base from addrBaseStr, or a random one when it is empty, clears the low
            // 12 bits, then makes up to 10 passes comparing it with every switch's m_addrBase in
            // swData, drawing a fresh random candidate after each conflict. Example: "1A2B3C"
            // parses to 0x1A2B3C and masks to 0x1A2000.
            UInt32 ret = 0;
            int tstAddr;
            if (addrBaseStr == "")
            {
                tstAddr = __genNewAddrBase();
            }
            else
            {
                // Convert.ToInt32 with base 16 throws on non-hex text; there is no catch here, so
                // the caller receives that exception.
                tstAddr = Convert.ToInt32(addrBaseStr, 16);
            }
            // Clearing the low 12 bits turns 0x123456 into 0x123000; random candidates therefore
            // fall between 0x010000 and 0xEFE000.
            tstAddr &= 0xFFF000;

            int maxLoop = 10;
            for (int i = 0; i < maxLoop; i++)
            {
                bool foundConflict = false;
                // Conflicts are exact matches of the masked candidate against each stored base.
                for (int j= 0; j < swData.m_switches.Count; j++)
                {
                    SsSanSw s = (SsSanSw)swData.m_switches[j];
                    if (s.m_addrBase == tstAddr)
                    {
                        foundConflict = true;
                        break;
                    }
                }
                if (foundConflict == false)
                {
                    break;
                }
                if (i == maxLoop)
                {
                    tstAddr = 0;
                    break;
                }
                else
                {
                    tstAddr = __genNewAddrBase();
                    tstAddr &= 0xFFF000;
                }
            }

            ret = (UInt32)tstAddr;
            return ret;
        }

        private UInt32 __checkSwModFcoe(int swIdx, int modIdx, string mainIniFileName)
        {
            // Returns 1 when the module's line-card type contains "fcoe", otherwise 0. The four
            // lookups run from most to least specific and stop at the first key found, so a
            // non-fcoe value for this exact switch and card overrides any wildcard.
            UInt32 ret = 0;
            bool isFound = false;
            string tstKey;
            tstKey = "SimSANs.sw[" + swIdx + "].linecard[" + modIdx + "].type=";
            string tstMod = SsConst.ssGetStringValueFromFileByKeyword(mainIniFileName, tstKey, ref isFound);
            if (tstMod.Contains("fcoe"))
            {
                ret = 1;
            }
            if (isFound == false && ret == 0)
            {
                tstKey = "SimSANs.sw[" + swIdx + "].linecard[*].type=";
                tstMod = SsConst.ssGetStringValueFromFileByKeyword(mainIniFileName, tstKey, ref isFound);
                if (tstMod.Contains("fcoe"))
                {
                    ret = 1;
                }
                if (isFound == false && ret == 0)
                {
                    tstKey = "SimSANs.sw[*].linecard[" + modIdx + "].type=";
                    tstMod = SsConst.ssGetStringValueFromFileByKeyword(mainIniFileName, tstKey, ref isFound);
                    if (tstMod.Contains("fcoe"))
                    {
                        ret = 1;
                    }
                    if (isFound == false && ret == 0)
                    {
                        tstKey = "SimSANs.sw[*].linecard[*].type=";
                        tstMod = SsConst.ssGetStringValueFromFileByKeyword(mainIniFileName, tstKey, ref isFound);
                        if (tstMod.Contains("fcoe"))
                        {
                            ret = 1;
                        }
                    }
                }
            }

            return ret;
        }


        private void __getCntFromMainIni(String mainIniFileName, int entityDevType, int entityIdx,
                                         ref int moduleCnt, ref int modulePortCnt)
        {
            // Fills moduleCnt and modulePortCnt for a host (1), device (2) or switch (3) at
            // entityIdx, trying the specific key and then the "[*]" wildcard. Unlike the integer
            // helpers it falls back only when a key is absent, so an explicit 0 is kept. A count
            // missing at both levels throws, and so does non-numeric text in Convert.ToInt32; both
            // are rethrown with the method-name prefix.
            System.Reflection.MethodBase m = System.Reflection.MethodBase.GetCurrentMethod();
            String methodName = "(" + m.Name + ") >> ";

            try
            {
                bool isFound = false;
                String keyword = "Unknown Key";
                String keyword1 = "Unknown Key1";
                String keyword2 = "Unknown Key2";
                String keyword3 = "Unknown Key3";

                switch (entityDevType)
                {
                    case 1:
                        keyword = "SimSANs.host[" + entityIdx.ToString() + "].numAdapters=";
                        keyword2 = "SimSANs.host[" + entityIdx.ToString() + "].numPortsPerAdapter=";
                        keyword1 = "SimSANs.host[*].numAdapters=";
                        keyword3 = "SimSANs.host[*].numPortsPerAdapter=";
                        break;
                    case 2:
                        keyword = "SimSANs.dev[" + entityIdx.ToString() + "].numFEIBs=";
                        keyword2 = "SimSANs.dev[" + entityIdx.ToString() + "].numPortsPerFEIB=";
                        keyword1 = "SimSANs.dev[*].numFEIBs=";
                        keyword3 = "SimSANs.dev[*].numPortsPerFEIB=";
                        break;
                    case 3:
                        keyword = "SimSANs.sw[" + entityIdx.ToString() + "].numModules=";
                        keyword2 = "SimSANs.sw[" + entityIdx.ToString() + "].numPortsPerModule=";
                        keyword1 = "SimSANs.sw[*].numModules=";
                        keyword3 = "SimSANs.sw[*].numPortsPerModule=";
                        break;
                    // Any other entityDevType keeps the placeholder keys, so both lookups miss
                    // unless the file holds such keys, and the module-count exception follows.
                    default:
                        break;
                }

                //-- first, get module count
                String retVal = SsConst.ssGetStringValueFromFileByKeyword(mainIniFileName, keyword, ref isFound);
                if (isFound == false)
                {
                    //-- try general case
                    retVal = SsConst.ssGetStringValueFromFileByKeyword(mainIniFileName, keyword1, ref isFound);
                }
                if (isFound == false)
                {
                    throw new System.Exception("main.ini: unable to find module count for entity (" + 
                                                entityDevType + ", " + entityIdx + ")");
                }
                moduleCnt = Convert.ToInt32(retVal);

                //-- second, get module-port count
                isFound = false;
                retVal = SsConst.ssGetStringValueFromFileByKeyword(mainIniFileName, keyword2, ref isFound);
                if (isFound == false)
                {
                    //-- try general case
                    retVal = SsConst.ssGetStringValueFromFileByKeyword(mainIniFileName, keyword3, ref isFound);
                }
                if (isFound == false)
                {
                    throw new System.Exception("main.ini: unable to find module port count for entity (" +
                                                 entityDevType + ", " + entityIdx + ")");
                }
                modulePortCnt = Convert.ToInt32(retVal);
            }
            catch (System.Exception e)
            {
                throw (new System.Exception(methodName + e.Message));
            }

        }
        private void __collectMxIdData(SsMxIdTable mxIdTable, String mainIniFileName)
        {
            // Appends one SsMxIdEntry per port of every host, then every device, then every switch
            // counted in main.ini, keyed by ssGetMxIdByIdxAndType with the same type code 1/2/3
            // that picks the keys. A host with 2 adapters of 2 ports yields entries (0,0), (0,1),
            // (1,0), (1,1). The table is not cleared first; m_numEntries is kept equal to the list
            // count after each add, and a failure partway leaves the entries already added.
            System.Reflection.MethodBase m = System.Reflection.MethodBase.GetCurrentMethod();
            String methodName = "(" + m.Name + ") >> ";

            try
            {
                int hostCnt = SsConst.ssGetIntValueFromFileByKeyword(mainIniFileName, "SimSANs.numHosts=");
                int devCnt  = SsConst.ssGetIntValueFromFileByKeyword(mainIniFileName, "SimSANs.numDevices=");
                int swCnt   = SsConst.ssGetIntValueFromFileByKeyword(mainIniFileName, "SimSANs.numSwitches=");

                //-- add host MxID
                for (int i = 0; i < hostCnt; i++)
                {
                    int modCnt = 0;
                    int modPortCnt = 0;
                    __getCntFromMainIni(mainIniFileName, 
                                        1, 
                                        i, ref modCnt, ref modPortCnt);
                    // Each entity's counts are logged before its entries are added, so the log
                    // shows the last entity reached when a later lookup fails.
                    m_mainWindow.m_writeLog("host[" + i +
                                                "] moduleCnt=" + modCnt + 
                                                ", modulePortCnt=" + modPortCnt, 
                                                0);


                    for (int modIdx = 0; modIdx < modCnt; modIdx++)
                    {
                        for (int modPortIdx = 0; modPortIdx < modPortCnt; modPortIdx++)
                        {
                            SsMxIdEntry mxIdEntry = new SsMxIdEntry();
                            mxIdEntry.m_mxId = SsConst.ssGetMxIdByIdxAndType(1, i, modIdx, modPortIdx);
                            mxIdEntry.m_mxDevType = 1;
                            mxIdEntry.m_entityIdx = i;
                            mxIdEntry.m_moduleIdx = modIdx;
                            mxIdEntry.m_portIdx = modPortIdx;
                            mxIdTable.m_mxEntries.Add(mxIdEntry);
                            mxIdTable.m_numEntries = mxIdTable.m_mxEntries.Count;
                        }
                    }
                }
                //-- add dev MxID
                for (int i = 0; i < devCnt; i++)
                {
                    int modCnt = 0;
                    int modPortCnt = 0;
                    __getCntFromMainIni(mainIniFileName,
                                        2,
                                        i, ref modCnt, ref modPortCnt);
                    m_mainWindow.m_writeLog("dev[" + i +
                                                     "] moduleCnt=" + modCnt +
                                                     ", modulePortCnt=" + modPortCnt,
                                                     0);

                    for (int modIdx = 0; modIdx < modCnt; modIdx++)
                    {
                        for (int modPortIdx = 0; modPortIdx < modPortCnt; modPortIdx++)
                        {
                            SsMxIdEntry mxIdEntry = new SsMxIdEntry();
                            mxIdEntry.m_mxId = SsConst.ssGetMxIdByIdxAndType(2, i, modIdx, modPortIdx);
                            mxIdEntry.m_mxDevType = 2;
                            mxIdEntry.m_entityIdx = i;
                            mxIdEntry.m_moduleIdx = modIdx;
                            mxIdEntry.m_portIdx = modPortIdx;
                            mxIdTable.m_mxEntries.Add(mxIdEntry);
                            mxIdTable.m_numEntries = mxIdTable.m_mxEntries.Count;
                        }
                    }
                }
                //-- add sw MxID
                for (int i = 0; i < swCnt; i++)
                {
                    int modCnt = 0;
                    int modPortCnt = 0;
                    __getCntFromMainIni(mainIniFileName,
                                        3,
                                        i, ref modCnt, ref modPortCnt);
                    m_mainWindow.m_writeLog("sw[" + i +
                                                     "] moduleCnt=" + modCnt +
                                                     ", modulePortCnt=" + modPortCnt,
                                                     0);

                    for (int modIdx = 0; modIdx < modCnt; modIdx++)
                    {
                        for (int modPortIdx = 0; modPortIdx < modPortCnt; modPortIdx++)
                        {
                            SsMxIdEntry mxIdEntry = new SsMxIdEntry();
                            mxIdEntry.m_mxId = SsConst.ssGetMxIdByIdxAndType(3, i, modIdx, modPortIdx);
                            mxIdEntry.m_mxDevType = 3;
                            mxIdEntry.m_entityIdx = i;
                            mxIdEntry.m_moduleIdx = modIdx;
                            mxIdEntry.m_portIdx = modPortIdx;
                            mxIdTable.m_mxEntries.Add(mxIdEntry);
                            mxIdTable.m_numEntries = mxIdTable.m_mxEntries.Count;
                        }
                    }
                }
            }
            catch (System.Exception e)
            {
                throw (new System.Exception(methodName + e.Message));
            }
        }

        private SsMxIdEntry __getMxIdEntry(SsMxIdTable mxIdTable, int mxId)
        {
            // Linear scan returning the first entry whose m_mxId matches, or null when none does
            // or the table is empty.
            SsMxIdEntry ret = null;

            for (int i = 0; i < mxIdTable.m_mxEntries.Count; i++)
            {
                SsMxIdEntry tst = (SsMxIdEntry)mxIdTable.m_mxEntries[i];
                if (tst.m_mxId == mxId)
                {
                    return tst;
                }
            }

            return ret;
        }
    }
}
