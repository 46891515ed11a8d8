/*
 * Edits the switch settings of a SAN fabric that a Windows Forms console shows in a tree view. The
 * Set and Delete button handlers first take the m_sanSwAccessLock mutex. They then look up the
 * selected tree item and its switch or port data through sanSwConfig_getItemNodeAndData and pass
 * control, by item type, to a setter that parses the text box and writes the switch, linecard or
 * port objects. Structural edits call sanSwCommon_reloadCurrentData, port edits redraw through
 * sanSwLoad_showSanSwPortSettings, and cabling edits also run sanSwConfig_rollbackSwMxLinkTable. A
 * handler that finishes without an exception ORs 8 into m_outstdSaveFlags, and the undo helpers
 * copy values back from a saved switch.
 */
using System;
using SimSANs_v4_Common;


namespace IxmeLin
{
    public partial class SsConsoleEngCtrlPanel : System.Windows.Forms.Form
    {
        /// <summary>
        /// Disconnects a port only when the text box names the peer it is already cabled to. The
        /// text is reduced to a dotted index and turned into a mx ID through ssGetMxIdByIdxAndType,
        /// using the entity type found in the text. A mismatch or a "No Connect" value leaves the
        /// port unchanged and shows no message. The Delete handler does not clone the fabric
        /// itself, so this method takes the snapshot.
        /// </summary>
        private void sanSwConfig_setPortDelAdjLoc(SimSANs_v4_Common.SsSanSwModPort port, String adjLocStr, SsSanSwPortNode portItemNode, SsSanSwNode swNode)
        {
            m_sanSwUndoDataCopy = (SimSANs_v4_Common.SsSanFabric)m_sanSwData.Clone();    // protect current data for undo

            int curAdjLocEntType = 0;
            int curAdjLocEntIdx = -1;
            int curAdjLocModIdx = -1;
            int curAdjLocPortIdx = -1;

            String tempAdjLoc = "";
            // UInt32.MaxValue means "no peer", the same value an unconnected port holds, so the
            // extra check below keeps unparsed text from matching an unconnected port.
            UInt32 curAdjLocMxId = UInt32.MaxValue;

            // The text is parsed the same way as in sanSwConfig_setPortNewAdjLoc, including
            // stripping the rate tags, to find the ID of the peer being removed.
            if (!adjLocStr.Contains("No Connect"))
            {
                adjLocStr = adjLocStr.Replace("FC(2G)", "").Replace("FC(4G)", "").Replace("FC(8G)", "").Replace("FCoE(10G Fibre)", "").Replace("FCoE(10G Twinax)", "");
                // The labels are tested in this order and the first match wins. Types 1, 2 and 3
                // are passed to ssGetMxIdByIdxAndType, and 3 is also the type
                // sanSwConfig_addDefaultLcPort uses for switch ports.
                if (adjLocStr.Contains("Client Host"))
                {
                    curAdjLocEntType = 1;
                    tempAdjLoc = adjLocStr.Replace("Client Host", "");
                    tempAdjLoc = tempAdjLoc.Replace('[', ' ');
                    tempAdjLoc = tempAdjLoc.Replace(']', ' ');
                    tempAdjLoc = SimSANs_v4_Common.SsConst.ssRemoveWhiteSpaces(tempAdjLoc);
                }
                else if (adjLocStr.Contains("Storage Device"))
                {
                    curAdjLocEntType = 2;
                    tempAdjLoc = adjLocStr.Replace("Storage Device", "");
                    tempAdjLoc = tempAdjLoc.Replace('[', ' ');
                    tempAdjLoc = tempAdjLoc.Replace(']', ' ');
                    tempAdjLoc = SimSANs_v4_Common.SsConst.ssRemoveWhiteSpaces(tempAdjLoc);
                }
                else if (adjLocStr.Contains("SAN Switch"))
                {
                    curAdjLocEntType = 3;
                    tempAdjLoc = adjLocStr.Replace("SAN Switch", "");
                    tempAdjLoc = tempAdjLoc.Replace('[', ' ');
                    tempAdjLoc = tempAdjLoc.Replace(']', ' ');
                    tempAdjLoc = SimSANs_v4_Common.SsConst.ssRemoveWhiteSpaces(tempAdjLoc);
                }

                if (tempAdjLoc != "" && curAdjLocEntType != 0)
                {
                    // The index must be three dot-separated integers: "1.2.3" gives entity 1,
                    // module 2, port 3. Fewer fields or a non-number throws, and the click handler
                    // reports the error in its message box.
                    String[] curAdjLocArr = tempAdjLoc.Split(".".ToCharArray());
                    curAdjLocEntIdx = System.Convert.ToInt32(curAdjLocArr[0]);
                    curAdjLocModIdx = System.Convert.ToInt32(curAdjLocArr[1]);
                    curAdjLocPortIdx = System.Convert.ToInt32(curAdjLocArr[2]);

                    curAdjLocMxId = (UInt32)SimSANs_v4_Common.SsConst.ssGetMxIdByIdxAndType(curAdjLocEntType, curAdjLocEntIdx, curAdjLocModIdx, curAdjLocPortIdx);
                }
            }

            // Only the currently cabled peer can be removed, so a different or stale value in the
            // text box does nothing.
            if (port.m_adjMxId == curAdjLocMxId && curAdjLocMxId != UInt32.MaxValue)
            {
                // Every adjacency field goes back to the unconnected value a new port gets in
                // sanSwConfig_addDefaultLcPort, and m_cablePushed returns to 0, whereas connecting
                // sets it to 1.
                port.m_adjMxId = UInt32.MaxValue;
                port.m_adjLocEntityIdx = UInt32.MaxValue;
                port.m_adjLocModuleIdx = UInt32.MaxValue;
                port.m_adjLocPortIdx = UInt32.MaxValue;
                port.m_adjType = 0;
                port.m_cablePushed = 0;

                // The link-table helper runs before the port view is redrawn, the same order used
                // when a cable is connected.
                sanSwConfig_rollbackSwMxLinkTable();
                sanSwLoad_showSanSwPortSettings(selectedSanSw, selectedSanSwLc, selectedSanSwLcPort, swNode);
            }
        }

        /// <summary>
        /// Handles the Delete button. It touches the data only after
        /// sanSwConfig_sanityCheckForOfflineOp passes, then works under m_sanSwAccessLock and
        /// chooses one of two delete actions by item type.
        /// </summary>
        private void button_sanSw_delItem_Click(object sender, EventArgs e)
        {
            if (!sanSwConfig_sanityCheckForOfflineOp("delete item", sender, e))
            {
                return;
            }

            System.Reflection.MethodBase mb = System.Reflection.MethodBase.GetCurrentMethod();
            String curProfName = "(" + mb.Name + ") >> ";

            // lockObtained records whether this thread holds the mutex. The catch block therefore
            // releases it only when WaitOne has returned and ReleaseMutex has not yet run, since
            // releasing a mutex the thread does not own throws.
            bool lockObtained = false;
            try
            {
                m_sanSwAccessLock.WaitOne();
                lockObtained = true;

                SimSANs_v4_Common.SsSanSw curSan = null;
                SimSANs_v4_Common.SsSanSwModPort curPort = null;
                SsSanSwNode swItemNode = null;
                SsSanSwPortNode portItemNode = null;

                int itemType = sanSwConfig_getItemNodeAndData(ref curSan, ref curPort, ref swItemNode, ref portItemNode);

                // For a port item, the switch node comes from the tree's current selection rather
                // than from the lookup above, and it must be of type 1 or the operation is
                // refused. The port setters receive it for redrawing.
                if (curPort != null) // is port
                {
                    if (treeView_sanSw_swList.SelectedNode != null)
                    {
                        swItemNode = (SsSanSwNode)treeView_sanSw_swList.SelectedNode;
                        if (swItemNode.m_nodeType != 1)
                        {
                            swItemNode = null;
                        }
                    }
                    if (swItemNode == null)
                    {
                        throw new Exception("No switch node was selected");
                    }
                }

                // Only adjacency and FCoE-linecard items can be deleted. Any other type passes
                // through without a change but still sets the save flag below.
                switch (itemType)
                {
                    case SANSW_NODE_TYPE_PORT_ADJ_LOC:
                        {
                            sanSwConfig_validatePortItem(portItemNode.m_itemName, curPort, portItemNode);
                            sanSwConfig_setPortDelAdjLoc(curPort, textBox_sanSw_itemValue.Text, portItemNode, swItemNode);
                        }
                        break;
                    case SANSW_NODE_TYPE_SW_FCOE_LC:
                        {
                            sanSwConfig_validateSwItem(swItemNode.m_itemName, curSan, swItemNode);
                            // The text box holds a hex mask. sanSwConfig_addDelFcoeBits is called
                            // with false, and the string it returns replaces the text box
                            // contents.
                            String newFcoeBitsStr = sanSwConfig_addDelFcoeBits(false, SimSANs_v4_Common.SsConst.ssHexStringToUint(textBox_sanSw_itemValue.Text));
                            textBox_sanSw_itemValue.Text = newFcoeBitsStr;
                        }
                        break;
                }

                // Reached only when nothing above threw; 8 is ORed in, so any other pending bits
                // stay set.
                m_outstdSaveFlags |= 8;

                m_sanSwAccessLock.ReleaseMutex();
                lockObtained = false;
            }
            catch (Exception ex)
            {
                if (lockObtained)
                {
                    m_sanSwAccessLock.ReleaseMutex();
                }
                // The catch block does not touch the data, so fields a setter wrote before it
                // threw stay written.
                System.Windows.Forms.MessageBox.Show("ERROR: SAN Switch Del Item (" + ex.Message + ")");
            }
        }

        /// <summary>
        /// Sets the switch alias from the text box and is refused while m_engState is non-zero. The
        /// alias is kept both as a byte buffer with a length and as the string m_szAlias rebuilt
        /// from that buffer, which the tree node shows.
        /// </summary>
        private void sanSwConfig_setAlias(SimSANs_v4_Common.SsSanSw sw, String aliasName, SsSanSwNode swItemNode)
        {
            if (m_engState != 0)
            {
                throw new Exception("Unable to set " + swItemNode.m_itemName + " for online engine. Please stop engine from [Engine Control] tab first!");
            }

            // m_aliasLen is capped at 64, so at most 64 bytes are copied into m_alias.
            sw.m_aliasLen = (aliasName.Length > 64 ? (UInt32)64 : (UInt32)aliasName.Length);
            if (sw.m_aliasLen > 0)
            {
                Byte[] temp = SimSANs_v4_Common.SsConst.ssStringToByteArray(aliasName);
                Array.Copy(temp, sw.m_alias, sw.m_aliasLen);
                // m_szAlias is rebuilt from only the first m_aliasLen bytes, so older bytes past
                // that length do not appear in it.
                sw.m_szAlias = SimSANs_v4_Common.SsConst.ssByteArrayToString(sw.m_alias, (int)sw.m_aliasLen);
            }
            else
            {
                // An empty alias clears the whole 64-byte buffer instead of copying.
                Array.Clear(sw.m_alias, 0, 64);
                sw.m_szAlias = "";
            }

            swItemNode.m_itemValue = sw.m_szAlias;
            swItemNode.Text = swItemNode.m_itemName + ": " + swItemNode.m_itemValue;
        }

        /// <summary>
        /// Sets the switch vendor by name and derives identity bytes from the vendor ID. The ID's
        /// three low bytes go into WWN bytes 2 to 4 and MAC bytes 0 to 2, the string forms are
        /// rebuilt, and every port is updated through sanSwConfig_updateVendorForAllPorts. The
        /// switch's WWN and MAC tree children are then relabelled, and the method is refused while
        /// the engine is online.
        /// </summary>
        private void sanSwConfig_setVendor(SimSANs_v4_Common.SsSanSw sw, String vendorName, SsSanSwNode swItemNode)
        {
            if (m_engState != 0)
            {
                throw new Exception("Unable to set " + swItemNode.m_itemName + " for online engine. Please stop engine from [Engine Control] tab first!");
            }

            // A name outside the four cases keeps this default ID and the display name "SimSANs".
            UInt32 newVendorId = 0x005185A0;   // 5342624
            String szVendorName = "SimSANs";            

            switch (vendorName)
            {
                case "Cisco":
                    newVendorId = 0x00000D94;   // 3564
                    szVendorName = vendorName;
                    break;
                case "Brocade":
                    newVendorId = 0x00006069;   // 24681
                    szVendorName = vendorName;
                    break;
                case "QLogic":
                    newVendorId = 0x0000C0DD;   // 49373
                    szVendorName = vendorName;
                    break;
                case "SimSANs":
                    newVendorId = 0x005185A0;   // 5342624
                    szVendorName = vendorName;
                    break;
            }

            sw.m_vendorId = newVendorId;
            // The ID is split into its three low bytes, high to low: 0x00006069 gives 0x00, 0x60
            // and 0x69, and 0x005185A0 gives 0x51, 0x85 and 0xA0. The subtractions remove the
            // higher bytes before each shift.
            Byte sw_eui3 = (Byte)(sw.m_vendorId >> 16);
            Byte sw_eui2 = (Byte)((sw.m_vendorId - (UInt32)sw_eui3 * 65536) >> 8);
            Byte sw_eui1 = (Byte)(sw.m_vendorId - (UInt32)sw_eui3 * 65536 - (UInt32)sw_eui2 * 256);

            sw.m_swWwn[2] = sw_eui3;
            sw.m_swWwn[3] = sw_eui2;
            sw.m_swWwn[4] = sw_eui1;
            sw.m_swMac[0] = sw_eui3;
            sw.m_swMac[1] = sw_eui2;
            sw.m_swMac[2] = sw_eui1;            

            sw.m_szSwWwn = SimSANs_v4_Common.SsConst.ssWwnToString(sw.m_swWwn);
            sw.m_szSwMac = SimSANs_v4_Common.SsConst.ssMacToString(sw.m_swMac);
            sanSwConfig_updateVendorForAllPorts(sw, sw_eui3, sw_eui2, sw_eui1);

            swItemNode.m_itemValue = szVendorName;
            swItemNode.Text = swItemNode.m_itemName + ": " + swItemNode.m_itemValue;

            // Also update sw wwn item and sw mac item
            foreach (SsSanSwNode node in treeView_sanSw_swList.Nodes)
            {
                // Only the top-level node for this switch index is relabelled, and the break after
                // it ends the search at the first match.
                if (node.m_sanSwIdx != sw.m_swIdx)
                {
                    continue;
                }

                foreach (SsSanSwNode child in node.Nodes)
                {
                    // Type 40 children show the WWN string; only their Text is changed, and
                    // m_itemValue is left as it was.
                    if (child.m_nodeType == 40)
                    {
                        child.Text = child.m_itemName + ": " + sw.m_szSwWwn;
                    }
                    else if (child.m_nodeType == SANSW_NODE_TYPE_SW_FCF_MAC)
                    {
                        child.Text = child.m_itemName + ": " + sw.m_szSwMac;
                    }
                }
                break;
            }
        }

        /// <summary>
        /// Builds one port with default settings and appends it to the linecard, keeping
        /// lc.m_numPorts equal to the list count. It is used both when a card is added and when the
        /// port count per card grows, so every new port starts from the same defaults.
        /// </summary>
        private void sanSwConfig_addDefaultLcPort(SimSANs_v4_Common.SsSanSw sw, SimSANs_v4_Common.SsSanSwMod lc, int portIdx)
        {
            SimSANs_v4_Common.SsSanSwModPort newPort = new SimSANs_v4_Common.SsSanSwModPort();

            newPort.m_portIdx = (UInt32)portIdx;
            newPort.m_numLeps = 1;

            // port info	
            newPort.m_linkStatus = 0;
            newPort.m_dataRate = 0;
            newPort.m_topo = 0;
            newPort.m_bbCredit = 0;
            // FCoE cards get protocol 1 and FC cards get 0, the same rule sanSwConfig_setFcoeBits
            // applies to existing ports.
            newPort.m_protocol = (lc.m_isFcoe == 1 ? (UInt32)1 : (UInt32)0);

            newPort.m_vsanId = 1;
            newPort.m_vlanId = 1;

            // login info
            newPort.m_numLogins = 0;  // counter only since param is static, so hold 0 is fine
            newPort.m_setPortEvent = 0;  // output scheduling flag only, so hold 0 is fine
                                         // adj port param, now re-used for agent
            Array.Clear(newPort.m_adjWwn, 0, 8);
            Array.Clear(newPort.m_adjMac, 0, 8);

            // Switch WWN and SPIx WWNx for binding
            Array.Copy(sw.m_swWwn, newPort.m_fxWwn, 8);
            // The port WWN is the switch WWN with byte 1 set to the port index plus 100 and byte 7
            // set to the module index plus 100. Port 5 on module 2 gives 105 and 102, and with at
            // most 64 ports and 8 cards these stay within a byte (163 and 107 at most).
            newPort.m_fxWwn[1] = (Byte)((UInt32)portIdx + 100);
            newPort.m_fxWwn[7] = (Byte)(lc.m_modIdx + 100);


            // Switch MAC and SPIx MACx for binding
            Array.Copy(sw.m_swMac, newPort.m_fxMac, 8);
            // tempVal numbers ports from 1, 64 per module: module 2 port 5 gives 2*64+5+1 = 134.
            // Its bits above the low 8 go into the low nibble of MAC byte 4, keeping that byte's
            // high nibble, and its low 8 bits become byte 5. Module 7 port 63 gives 512, so byte 4
            // gets low nibble 2 and byte 5 becomes 0.
            UInt32 tempVal = (UInt32)(lc.m_modIdx * 64 + (UInt32)portIdx + 1);
            newPort.m_fxMac[4] = (Byte)((newPort.m_fxMac[4] & 0xF0) + ((tempVal / 256) & 0x0F));
            newPort.m_fxMac[5] = (Byte)(tempVal % 256);

            newPort.m_szFxWwn = SimSANs_v4_Common.SsConst.ssWwnToString(newPort.m_fxWwn);
            newPort.m_szFxMac = SimSANs_v4_Common.SsConst.ssMacToString(newPort.m_fxMac);

            // adj stuffs
            newPort.m_mxId = (UInt32)SsConst.ssGetMxIdByIdxAndType(3, (int)sw.m_swIdx, (int)lc.m_modIdx, portIdx);
            // UInt32.MaxValue in every adjacency field, with type 0, means no cable;
            // sanSwConfig_setPortDelAdjLoc restores exactly these values.
            newPort.m_adjMxId = UInt32.MaxValue;
            newPort.m_adjLocEntityIdx = UInt32.MaxValue;
            newPort.m_adjLocModuleIdx = UInt32.MaxValue;
            newPort.m_adjLocPortIdx = UInt32.MaxValue;
            newPort.m_adjType = 0;

            // for current cable connect op
            newPort.m_cablePushed = 0;

            // Configured data rate 2 and topology 2 are the values the setters below store for
            // "Auto Negotiation" and for anything other than "Point-to-Point".
            newPort.m_portType = 2;
            newPort.m_dataRateConf = 2;
            newPort.m_topoConf = 2;
            // Type 33 is what sanSwConfig_setPortSfp stores for "10G SFP+ Twinax for FCoE" and 3
            // is what it stores for "8G SFP+ for FC", so each card type starts with a matching
            // transceiver.
            newPort.m_sfpType = ((lc.m_isFcoe == 1) ? (UInt32)33 : (UInt32)3);
            newPort.m_recvBufCnt = 12;
            newPort.m_exchAlloc = 512;
            // The free exchange count starts equal to the allocation.
            newPort.m_exchFree = newPort.m_exchAlloc;
            newPort.m_frameSize = 2112;
            newPort.m_macMtu = 2500;
            newPort.m_portDisabled = 0;

            lc.m_ports.Add(newPort);
            lc.m_numPorts = (UInt32)lc.m_ports.Count;
        }

        /// <summary>
        /// Changes how many linecards a switch has, accepting 1 to 8 and refusing while the engine
        /// is online. New cards take their FCoE flag from the switch's current mask and get
        /// m_swModPortCnt default ports each, while shrinking keeps the first cards and drops the
        /// rest. A non-numeric value throws from Convert.ToInt32.
        /// </summary>
        private void sanSwConfig_setLcCnt(SimSANs_v4_Common.SsSanSw sw, String lcCntStr, SsSanSwNode swItemNode)
        {
            if (m_engState != 0)
            {
                throw new Exception("Unable to set " + swItemNode.m_itemName + " for online engine. Please stop engine from [Engine Control] tab first!");
            }
            int newVal = System.Convert.ToInt32(lcCntStr);
            if (newVal <= 0 || newVal > 8)
            {
                throw new Exception("Invalid linecard count, valid range [1,8]");
            }

            int oldCnt = sw.m_mods.Count;

            if (newVal > oldCnt)
            {
                // The mask is read once, before any card is added, and card i tests bit i of it.
                UInt32 fcoeBits = sanSwCommon_getLcFcoeBits(sw);
                for (int i = oldCnt; i < newVal; i++)
                {
                    SimSANs_v4_Common.SsSanSwMod newLc = new SimSANs_v4_Common.SsSanSwMod();
                    newLc.m_modIdx = (UInt32)i;
                    // m_numPorts is set here in advance; sanSwConfig_addDefaultLcPort resets it to
                    // the list count after each port it adds.
                    newLc.m_numPorts = sw.m_swModPortCnt;

                    newLc.m_isFcoe = (sanSwCommon_isFoceBitSet(i, fcoeBits) ? (UInt32)1 : (UInt32)0);
                    m_writeLog("New LC: sw[" + sw.m_swIdx + "].lc[" + i + "].fcoe=" + newLc.m_isFcoe, 0);

                    for (int j = 0; j < sw.m_swModPortCnt; j++)
                    {
                        sanSwConfig_addDefaultLcPort(sw, newLc, j);
                    }
                    // A card is appended only after its ports exist, and cards are added in index
                    // order, so m_modIdx matches each card's list position.
                    sw.m_mods.Add(newLc);
                }
            }
            else if (newVal < oldCnt)
            {
                // Shrinking copies cards 0 to newVal-1 as clones into a new list that replaces
                // m_mods; going from 4 to 2 keeps cards 0 and 1.
                System.Collections.ArrayList newArr = new System.Collections.ArrayList();

                for (int i = 0; i < newVal; i++)
                {
                    SimSANs_v4_Common.SsSanSwMod lcOld = (SimSANs_v4_Common.SsSanSwMod)(sw.m_mods[i]);
                    SimSANs_v4_Common.SsSanSwMod lcNew = (SimSANs_v4_Common.SsSanSwMod)lcOld.Clone();
                    newArr.Add(lcNew);
                }

                sw.m_mods = newArr;
            }

            // m_swModCnt follows the list, and the reload runs only when the count really changed,
            // so entering the current count just relabels the node.
            sw.m_swModCnt = (UInt32)sw.m_mods.Count;

            if (sw.m_swModCnt != oldCnt)
            {
                sanSwCommon_reloadCurrentData();
            }

            swItemNode.m_itemValue = lcCntStr;
            swItemNode.Text = swItemNode.m_itemName + ": " + swItemNode.m_itemValue;
        }

        /// <summary>
        /// Changes the number of ports per linecard on every card of the switch, accepting 1 to 64
        /// and refusing while the engine is online. The old count is taken from m_swModPortCnt, not
        /// from each card's list length.
        /// </summary>
        private void sanSwConfig_setLcPortCnt(SimSANs_v4_Common.SsSanSw sw, String lcPortCntStr, SsSanSwNode swItemNode)
        {
            if (m_engState != 0)
            {
                throw new Exception("Unable to set " + swItemNode.m_itemName + " for online engine. Please stop engine from [Engine Control] tab first!");
            }
            int newVal = System.Convert.ToInt32(lcPortCntStr);
            if (newVal <= 0 || newVal > 64)
            {
                throw new Exception("Invalid linecard port count, valid range [1,64]");
            }

            int oldCnt = (int)sw.m_swModPortCnt;

            if (newVal > oldCnt)
            {
                for (int j = 0; j < sw.m_mods.Count; j++)
                {
                    SimSANs_v4_Common.SsSanSwMod lc = (SimSANs_v4_Common.SsSanSwMod)(sw.m_mods[j]);
                    // Each card gets ports oldCnt to newVal-1 with default settings; growing from
                    // 8 to 12 adds ports 8, 9, 10 and 11 to every card.
                    for (int i = oldCnt; i < newVal; i++)
                    {
                        sanSwConfig_addDefaultLcPort(sw, lc, i);
                    }
                    lc.m_numPorts = (UInt32)lc.m_ports.Count;
                }
            }
            else if (newVal < oldCnt)
            {
                for (int j = 0; j < sw.m_mods.Count; j++)
                {
                    SimSANs_v4_Common.SsSanSwMod lcOld = (SimSANs_v4_Common.SsSanSwMod)(sw.m_mods[j]);
                    System.Collections.ArrayList newArr = new System.Collections.ArrayList();
                    // Shrinking clones the first newVal ports of each card into a new list, which
                    // requires every card to hold at least newVal ports.
                    for (int i = 0; i < newVal; i++)
                    {
                        SimSANs_v4_Common.SsSanSwModPort portOld = (SimSANs_v4_Common.SsSanSwModPort)(lcOld.m_ports[i]);
                        SimSANs_v4_Common.SsSanSwModPort portNew = (SimSANs_v4_Common.SsSanSwModPort)portOld.Clone();
                        newArr.Add(portNew);
                    }
                    lcOld.m_ports = newArr;
                    lcOld.m_numPorts = (UInt32)lcOld.m_ports.Count;
                }
            }

            // The switch-wide count is stored as given, and the reload below runs only when it
            // differs from the old one.
            sw.m_swModPortCnt = (UInt32)newVal;

            if (sw.m_swModPortCnt != oldCnt)
            {
                sanSwCommon_reloadCurrentData();
            }

            swItemNode.m_itemValue = lcPortCntStr;
            swItemNode.Text = swItemNode.m_itemName + ": " + swItemNode.m_itemValue;
        }

        /// <summary>
        /// Applies a hex FCoE mask to the switch's linecards and is refused while the engine is
        /// online. If the parsed mask equals the one derived from the cards now, only the node
        /// label changes. Otherwise card i's m_isFcoe follows bit i as tested by
        /// sanSwCommon_isFoceBitSet, its ports follow, and the data is reloaded.
        /// </summary>
        private void sanSwConfig_setFcoeBits(SimSANs_v4_Common.SsSanSw sw, String fcoeBitsStr, SsSanSwNode swItemNode)
        {
            if (m_engState != 0)
            {
                throw new Exception("Unable to set " + swItemNode.m_itemName + " for online engine. Please stop engine from [Engine Control] tab first!");
            }

            // validation check: change of fcoe bits can take effect only when no online engine;
            // so no need to verify whether target is rw protected
            UInt32 olderFcoeBits = sanSwCommon_getLcFcoeBits(sw);
            UInt32 newFcoeBits = SsConst.ssHexStringToUint(fcoeBitsStr);

            // The parsed value is logged as eight hex digits, while the node below keeps the text
            // exactly as typed.
            m_writeLog("Set fcoeBits string=" + newFcoeBits.ToString("X8"), 0);

            if (olderFcoeBits != newFcoeBits)
            {
                for (int i = 0; i < sw.m_mods.Count; i++)
                {
                    SimSANs_v4_Common.SsSanSwMod lc = (SimSANs_v4_Common.SsSanSwMod)(sw.m_mods[i]);

                    // A card whose bit is clear is set to FC, so every card gets an explicit 0 or
                    // 1.
                    if (sanSwCommon_isFoceBitSet(i, newFcoeBits))
                    {
                        lc.m_isFcoe = 1;
                    }
                    else
                    {
                        lc.m_isFcoe = 0;
                    }

                    for (int j = 0; j < lc.m_ports.Count; j++)
                    {
                        SimSANs_v4_Common.SsSanSwModPort port = (SimSANs_v4_Common.SsSanSwModPort)lc.m_ports[j];
                        // Every existing port's protocol is reset to match its card's new FCoE
                        // flag. A port whose card changed type also gets that type's default
                        // transceiver, as a new port does, since the load refuses an FC
                        // transceiver on an FCoE card and the other way round.
                        if (port.m_protocol != lc.m_isFcoe)
                        {
                            port.m_sfpType = ((lc.m_isFcoe == 1) ? (UInt32)33 : (UInt32)3);
                        }
                        port.m_protocol = (lc.m_isFcoe == 1 ? (UInt32)1 : (UInt32)0);
                    }
                }
                sanSwCommon_reloadCurrentData();
            }
            // The node label is updated even when the mask did not change.
            swItemNode.m_itemValue = fcoeBitsStr;
            swItemNode.Text = swItemNode.m_itemName + ": " + swItemNode.m_itemValue;
        }

        /// <summary>
        /// Sets a port's configured data rate from its display text, with no online-engine check,
        /// unlike the transceiver setter. Unrecognised text maps to 2, the same as "Auto
        /// Negotiation", and the port view is redrawn only when the stored value changes.
        /// </summary>
        private void sanSwConfig_setPortDataRate(SimSANs_v4_Common.SsSanSwModPort port, String dataRateStr, SsSanSwPortNode portItemNode, SsSanSwNode swNode)
        {
            m_writeLog("Set Port Data Rate", 0);
            UInt32 newDataRate = 2;

            switch (dataRateStr)
            {
                case "2Gbps":
                    newDataRate = 1;
                    break;
                case "4Gbps":
                    newDataRate = 3;
                    break;
                case "8Gbps":
                    newDataRate = 4;
                    break;
                case "10Gbps":
                    newDataRate = 5;
                    break;
                case "Auto Negotiation":
                default:
                    newDataRate = 2;
                    break;
            }

            if (newDataRate != port.m_dataRateConf)
            {
                port.m_dataRateConf = newDataRate;
                sanSwLoad_showSanSwPortSettings(selectedSanSw, selectedSanSwLc, selectedSanSwLcPort, swNode);
            }
        }

        private void sanSwConfig_setPortTopo(SimSANs_v4_Common.SsSanSwModPort port, String topoStr, SsSanSwPortNode portItemNode, SsSanSwNode swNode)
        {
            UInt32 newTopo = 2;

            // Only the exact text "Point-to-Point" gives topology 1; every other string, including
            // an empty one, gives 2.
            if (topoStr == "Point-to-Point")
            {
                newTopo = 1;
            }

            if (newTopo != port.m_topoConf)
            {
                port.m_topoConf = newTopo;
                sanSwLoad_showSanSwPortSettings(selectedSanSw, selectedSanSwLc, selectedSanSwLcPort, swNode);
            }
        }

        /// <summary>
        /// Sets the port's transceiver type from its display text and is refused while the engine
        /// is online. Text outside the five cases maps to 0, which is stored whenever it differs
        /// from the current type.
        /// </summary>
        private void sanSwConfig_setPortSfp(SimSANs_v4_Common.SsSanSwModPort port, String sfpStr, SsSanSwPortNode portItemNode, SsSanSwNode swNode)
        {
            if (m_engState != 0)
            {
                throw new Exception("Unable to set " + portItemNode.m_itemName + " for online engine. Please stop engine from [Engine Control] tab first!");
            }

            UInt32 newSfpType = 0;

            switch (sfpStr)
            {
                case "2G SFP for FC":
                    newSfpType = 1;
                    break;
                case "4G SFP for FC":
                    newSfpType = 2;
                    break;
                case "8G SFP+ for FC":
                    newSfpType = 3;
                    break;
                case "10G SFP+ Fibre for FCoE":
                    newSfpType = 17;
                    break;
                case "10G SFP+ Twinax for FCoE":
                    newSfpType = 33;
                    break;
            }

            if (newSfpType != port.m_sfpType)
            {
                port.m_sfpType = newSfpType;
                sanSwLoad_showSanSwPortSettings(selectedSanSw, selectedSanSwLc, selectedSanSwLcPort, swNode);
            }
        }

        private void sanSwConfig_setPortRxBuffCnt(SimSANs_v4_Common.SsSanSwModPort port, String rxBuffCntStr, SsSanSwPortNode portItemNode, SsSanSwNode swNode)
        {
            // A value of 0 is ignored without a message. Text that is not a non-negative integer
            // throws from Convert.ToUInt32, and the click handler reports it.
            UInt32 newRxBuffCnt = System.Convert.ToUInt32(rxBuffCntStr);
            if (newRxBuffCnt >= 1 && newRxBuffCnt != port.m_recvBufCnt)
            {
                port.m_recvBufCnt = newRxBuffCnt;
                sanSwLoad_showSanSwPortSettings(selectedSanSw, selectedSanSwLc, selectedSanSwLcPort, swNode);
            }
        }

        private void sanSwConfig_setPortExchAllocCnt(SimSANs_v4_Common.SsSanSwModPort port, String exchCntStr, SsSanSwPortNode portItemNode, SsSanSwNode swNode)
        {
            // Follows the same rule as the receive buffer count; only the allocation is written,
            // and m_exchFree is left unchanged.
            UInt32 newExchAllocCnt = System.Convert.ToUInt32(exchCntStr);
            if (newExchAllocCnt >= 1 && newExchAllocCnt != port.m_exchAlloc)
            {
                port.m_exchAlloc = newExchAllocCnt;
                sanSwLoad_showSanSwPortSettings(selectedSanSw, selectedSanSwLc, selectedSanSwLcPort, swNode);
            }
        }

        /// <summary>
        /// Cables a port to the peer named in the text box, or disconnects it for "No Connect". The
        /// rate tag is stripped, the entity label picks type 1, 2 or 3, and the dotted index
        /// becomes the peer's mx ID. The port is rewritten only when that ID differs from its
        /// current one.
        /// </summary>
        private void sanSwConfig_setPortNewAdjLoc(SimSANs_v4_Common.SsSanSwModPort port, String adjLocStr, SsSanSwPortNode portItemNode, SsSanSwNode swNode)
        {
            int newAdjLocEntType = 0;
            int newAdjLocEntIdx = -1;
            int newAdjLocModIdx = -1;
            int newAdjLocPortIdx = -1;

            String tempAdjLoc = "";
            UInt32 newAdjLocMxId = UInt32.MaxValue;

            if (!adjLocStr.Contains("No Connect"))
            {
                // Rate tags are removed first, so only the label and the bracketed index remain;
                // "SAN Switch [1.2.3] FC(8G)" loses its "FC(8G)".
                if (adjLocStr.Contains("FC(2G)"))
                {
                    adjLocStr = adjLocStr.Replace("FC(2G)", "");
                }
                if (adjLocStr.Contains("FC(4G)"))
                {
                    adjLocStr = adjLocStr.Replace("FC(4G)", "");
                }
                if (adjLocStr.Contains("FC(8G)"))
                {
                    adjLocStr = adjLocStr.Replace("FC(8G)", "");
                }
                if (adjLocStr.Contains("FCoE(10G Fibre)"))
                {
                    adjLocStr = adjLocStr.Replace("FCoE(10G Fibre)", "");
                }
                if (adjLocStr.Contains("FCoE(10G Twinax)"))
                {
                    adjLocStr = adjLocStr.Replace("FCoE(10G Twinax)", "");
                }

                if (adjLocStr.Contains("Client Host"))
                {
                    newAdjLocEntType = 1;
                    tempAdjLoc = adjLocStr.Replace("Client Host", "");
                    tempAdjLoc = tempAdjLoc.Replace('[', ' ');
                    tempAdjLoc = tempAdjLoc.Replace(']', ' ');
                    tempAdjLoc = SimSANs_v4_Common.SsConst.ssRemoveWhiteSpaces(tempAdjLoc);
                }
                else if (adjLocStr.Contains("Storage Device"))
                {
                    newAdjLocEntType = 2;
                    tempAdjLoc = adjLocStr.Replace("Storage Device", "");
                    tempAdjLoc = tempAdjLoc.Replace('[', ' ');
                    tempAdjLoc = tempAdjLoc.Replace(']', ' ');
                    tempAdjLoc = SimSANs_v4_Common.SsConst.ssRemoveWhiteSpaces(tempAdjLoc);
                }
                else if (adjLocStr.Contains("SAN Switch"))
                {
                    newAdjLocEntType = 3;
                    tempAdjLoc = adjLocStr.Replace("SAN Switch", "");
                    tempAdjLoc = tempAdjLoc.Replace('[', ' ');
                    tempAdjLoc = tempAdjLoc.Replace(']', ' ');
                    tempAdjLoc = SimSANs_v4_Common.SsConst.ssRemoveWhiteSpaces(tempAdjLoc);
                }

                if (tempAdjLoc != "" && newAdjLocEntType != 0)
                {
                    String[] curAdjLocArr = tempAdjLoc.Split(".".ToCharArray());
                    newAdjLocEntIdx = System.Convert.ToInt32(curAdjLocArr[0]);
                    newAdjLocModIdx = System.Convert.ToInt32(curAdjLocArr[1]);
                    newAdjLocPortIdx = System.Convert.ToInt32(curAdjLocArr[2]);

                    newAdjLocMxId = (UInt32)SimSANs_v4_Common.SsConst.ssGetMxIdByIdxAndType(newAdjLocEntType, newAdjLocEntIdx, newAdjLocModIdx, newAdjLocPortIdx);
                }
            }

            // For "No Connect" the ID stays UInt32.MaxValue and the indices stay -1. In the
            // default unchecked context -1 cast to UInt32 is 4294967295, which is UInt32.MaxValue,
            // so the port gets the unconnected values except that m_cablePushed is still set to 1.
            if (port.m_adjMxId != newAdjLocMxId)
            {
                port.m_adjMxId = newAdjLocMxId;
                port.m_adjLocEntityIdx = (UInt32)newAdjLocEntIdx;
                port.m_adjLocModuleIdx = (UInt32)newAdjLocModIdx;
                port.m_adjLocPortIdx = (UInt32)newAdjLocPortIdx;
                port.m_adjType = (UInt32)newAdjLocEntType;
                // m_cablePushed is 1 after any change made here and 0 after
                // sanSwConfig_setPortDelAdjLoc.
                port.m_cablePushed = 1;

                // Refresh pages
                sanSwConfig_rollbackSwMxLinkTable();

                sanSwLoad_showSanSwPortSettings(selectedSanSw, selectedSanSwLc, selectedSanSwLcPort, swNode);
            }
        }

        /// <summary>
        /// Handles the Set button. After the offline check it takes m_sanSwAccessLock, snapshots
        /// the whole fabric before any change, and dispatches by item type to one setter. Switch
        /// items are validated by sanSwConfig_validateSwItem and port items by
        /// sanSwConfig_validatePortItem before their setter runs.
        /// </summary>
        private void button_sanSw_setItem_Click(object sender, EventArgs e)
        {
            if (!sanSwConfig_sanityCheckForOfflineOp("set item", sender, e))
            {
                return;
            }

            System.Reflection.MethodBase mb = System.Reflection.MethodBase.GetCurrentMethod();
            String curProfName = "(" + mb.Name + ") >> ";

            bool lockObtained = false;
            try
            {
                m_sanSwAccessLock.WaitOne();
                lockObtained = true;

                m_sanSwUndoDataCopy = (SimSANs_v4_Common.SsSanFabric)m_sanSwData.Clone();    // protect current data for undo

                SimSANs_v4_Common.SsSanSw curSan = null;
                SimSANs_v4_Common.SsSanSwModPort curPort = null;
                SsSanSwNode swItemNode = null;
                SsSanSwPortNode portItemNode = null;

                int itemType = sanSwConfig_getItemNodeAndData(ref curSan, ref curPort, ref swItemNode, ref portItemNode);

                // As in the Delete handler, a port item needs a selected tree node of type 1,
                // which the port setters receive for redrawing.
                if (curPort != null) // is port
                {
                    if (treeView_sanSw_swList.SelectedNode != null)
                    {
                        swItemNode = (SsSanSwNode)treeView_sanSw_swList.SelectedNode;
                        if (swItemNode.m_nodeType != 1)
                        {
                            swItemNode = null;
                        }
                    }
                    if (swItemNode == null)
                    {
                        throw new Exception("No switch node was selected");
                    }
                }

                // The called setters show what each numeric case edits: alias (2), linecard count
                // (5), ports per card (6), vendor (34), receive buffers (13), data rate (36),
                // topology (38) and transceiver (39).
                switch (itemType)
                {
                    case 2:
                        {
                            sanSwConfig_validateSwItem(swItemNode.m_itemName, curSan, swItemNode);
                            sanSwConfig_setAlias(curSan, textBox_sanSw_itemValue.Text, swItemNode);
                        }
                        break;
                    case 5:
                        {
                            sanSwConfig_validateSwItem(swItemNode.m_itemName, curSan, swItemNode);
                            sanSwConfig_setLcCnt(curSan, textBox_sanSw_itemValue.Text, swItemNode);
                        }
                        break;
                    case 6:
                        {
                            sanSwConfig_validateSwItem(swItemNode.m_itemName, curSan, swItemNode);
                            sanSwConfig_setLcPortCnt(curSan, textBox_sanSw_itemValue.Text, swItemNode);
                        }
                        break;
                    case 34:
                        {
                            sanSwConfig_validateSwItem(swItemNode.m_itemName, curSan, swItemNode);
                            sanSwConfig_setVendor(curSan, textBox_sanSw_itemValue.Text, swItemNode);
                        }
                        break;
                    case SANSW_NODE_TYPE_SW_FCOE_LC:
                        {
                            sanSwConfig_validateSwItem(swItemNode.m_itemName, curSan, swItemNode);
                            sanSwConfig_setFcoeBits(curSan, textBox_sanSw_itemValue.Text, swItemNode);
                        }
                        break;

                    case 13:
                        {
                            sanSwConfig_validatePortItem(portItemNode.m_itemName, curPort, portItemNode);
                            sanSwConfig_setPortRxBuffCnt(curPort, textBox_sanSw_itemValue.Text, portItemNode, swItemNode);
                        }
                        break;
                    case SANSW_NODE_TYPE_PORT_EXCH_ALLOC:
                        {
                            sanSwConfig_validatePortItem(portItemNode.m_itemName, curPort, portItemNode);
                            sanSwConfig_setPortExchAllocCnt(curPort, textBox_sanSw_itemValue.Text, portItemNode, swItemNode);
                        }
                        break;
                    case 36:
                        {
                            sanSwConfig_validatePortItem(portItemNode.m_itemName, curPort, portItemNode);
                            sanSwConfig_setPortDataRate(curPort, textBox_sanSw_itemValue.Text, portItemNode, swItemNode);
                        }
                        break;
                    case 38:
                        {
                            sanSwConfig_validatePortItem(portItemNode.m_itemName, curPort, portItemNode);
                            sanSwConfig_setPortTopo(curPort, textBox_sanSw_itemValue.Text, portItemNode, swItemNode);
                        }
                        break;
                    case 39:
                        {
                            sanSwConfig_validatePortItem(portItemNode.m_itemName, curPort, portItemNode);
                            sanSwConfig_setPortSfp(curPort, textBox_sanSw_itemValue.Text, portItemNode, swItemNode);
                        }
                        break;
                    case SANSW_NODE_TYPE_PORT_ADJ_LOC:
                        {
                            sanSwConfig_validatePortItem(portItemNode.m_itemName, curPort, portItemNode);
                            sanSwConfig_setPortNewAdjLoc(curPort, textBox_sanSw_itemValue.Text, portItemNode, swItemNode);
                        }
                        break;
                    default:
                        // Any other type throws, so the save flag is not set and the message box
                        // shows the type number.
                        throw new Exception("Unknown node type (" + itemType + ") selected");
                }

                // Reached only after a setter returned, so a refused or failed edit leaves the
                // flags unchanged.
                m_outstdSaveFlags |= 8;

                m_sanSwAccessLock.ReleaseMutex();
                lockObtained = false;

            }
            catch (Exception ex)
            {
                if (lockObtained)
                {
                    m_sanSwAccessLock.ReleaseMutex();
                }
                System.Windows.Forms.MessageBox.Show("ERROR: SAN Switch Set Item (" + ex.Message + ")");
            }
        }

        /// <summary>
        /// Copies the alias length and bytes from a saved switch back into sw, then refreshes both
        /// the tree node and the text box. Unlike sanSwConfig_setAlias, it has no online-engine
        /// check.
        /// </summary>
        private void sanSwConfig_undoAlias(SimSANs_v4_Common.SsSanSw sw, SimSANs_v4_Common.SsSanSw swCopy, SsSanSwNode swItemNode)
        {
            sw.m_aliasLen = swCopy.m_aliasLen;
            if (sw.m_aliasLen > 0)
            {
                Array.Copy(swCopy.m_alias, sw.m_alias, sw.m_aliasLen);
                sw.m_szAlias = SimSANs_v4_Common.SsConst.ssByteArrayToString(sw.m_alias, (int)sw.m_aliasLen);
            }
            else
            {
                Array.Clear(sw.m_alias, 0, 64);
                sw.m_szAlias = "";
            }

            swItemNode.m_itemValue = sw.m_szAlias;
            swItemNode.Text = swItemNode.m_itemName + ": " + swItemNode.m_itemValue;
            textBox_sanSw_itemValue.Text = sw.m_szAlias;
        }

        /// <summary>
        /// Restores the vendor by turning the copy's ID back into a name and reapplying it through
        /// sanSwConfig_setVendor. The WWN, MAC, ports and tree labels are therefore all recomputed,
        /// and setVendor's online-engine check applies here too.
        /// </summary>
        private void sanSwConfig_undoVendor(SimSANs_v4_Common.SsSanSw sw, SimSANs_v4_Common.SsSanSw swCopy, SsSanSwNode swItemNode)
        {
            UInt32 vendId = swCopy.m_vendorId;
            String vendName = "Unknown Vendor";

            // The cases are the decimal forms of the IDs sanSwConfig_setVendor assigns. Any other
            // ID leaves "Unknown Vendor", which setVendor handles like any unrecognised name by
            // applying its default ID.
            switch (vendId)
            {
                case 3564:
                    vendName = "Cisco";
                    break;
                case 24681:
                    vendName = "Brocade";
                    break;
                case 49373:
                    vendName = "QLogic";
                    break;
                case 5342624:
                    vendName = "SimSANs";
                    break;
            }

            sanSwConfig_setVendor(sw, vendName, swItemNode);
            textBox_sanSw_itemValue.Text = vendName;
        }
    };
}
