/*
 * Backs the SAN switch configuration screen of the engine control form: it decides which tree
 * items may be edited, sets up the edit panel for each item type, turns the edit mode on and off,
 * and handles the Add Item button for per-module bit masks. Edits are gated on engine lock,
 * offline state, loaded offline configs and the absence of other pending saves, and shared switch
 * data is read and changed under m_sanSwAccessLock, with m_nodeAccessLock taken inside it when
 * node ports are listed. The mx-link table mirrors each switch port's adjacency. It can be rebuilt
 * from the switch data, and m_sanSwDataCopy holds a snapshot that a rollback clones back into
 * m_sanSwData. Pending switch edits are tracked by bit 0x8 of m_outstdSaveFlags, which Add Item
 * sets and rollback clears.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;
using SimSANs_v4_Common;


namespace IxmeLin
{
    /// <summary>
    /// Summary description for SsConsoleEngCtrlPanel.
    /// </summary>
    public partial class SsConsoleEngCtrlPanel : System.Windows.Forms.Form
    {
        /// <summary>
        /// Tests the flag for module lcIdx in a mask that gives each module the low bit of its own
        /// hex digit, so module n maps to bit 4*n; for example lcIdx 3 tests 0x00001000 and lcIdx 7
        /// tests 0x10000000. Any index outside 0 to 7 returns false. sanSwConfig_addDelFcoeBits
        /// uses the same layout.
        /// </summary>
        private bool sanSwCommon_isFoceBitSet(int lcIdx, uint fcoeBits)
        {
            bool isBitSet = false;
            // One case per module rather than a shift, so only indices 0 to 7 can ever report a
            // set bit.
            switch (lcIdx)
            {
                case 0:
                    if ((fcoeBits & 0x00000001u) > 0)
                    {
                        isBitSet = true;
                    }
                    break;
                case 1:
                    if ((fcoeBits & 0x00000010u) > 0)
                    {
                        isBitSet = true;
                    }
                    break;
                case 2:
                    if ((fcoeBits & 0x00000100u) > 0)
                    {
                        isBitSet = true;
                    }
                    break;
                case 3:
                    if ((fcoeBits & 0x00001000u) > 0)
                    {
                        isBitSet = true;
                    }
                    break;
                case 4:
                    if ((fcoeBits & 0x00010000u) > 0)
                    {
                        isBitSet = true;
                    }
                    break;
                case 5:
                    if ((fcoeBits & 0x00100000u) > 0)
                    {
                        isBitSet = true;
                    }
                    break;
                case 6:
                    if ((fcoeBits & 0x01000000u) > 0)
                    {
                        isBitSet = true;
                    }
                    break;
                case 7:
                    if ((fcoeBits & 0x10000000u) > 0)
                    {
                        isBitSet = true;
                    }
                    break;
                default:
                    break;
            }
            return isBitSet;
        }


        /// <summary>
        /// Colors a port panel from the port's state. The checks run in order and each later match
        /// overrides the earlier color, so a disabled port is always LightGray, and an unplugged
        /// cable shows Aquamarine even when m_linkStatus is 1.
        /// </summary>
        private void sanSwCommon_showPortPanel(Panel thisPort, SsSanSwModPort port)
        {
            thisPort.BackColor = Color.Aquamarine;
            // Link status 1 is shown in yellow only if neither later check overrides it.
            if (port.m_linkStatus == 1)
            {
                thisPort.BackColor = Color.Yellow;
            }

            // A port with no cable pushed falls back to the default color whatever its link
            // status.
            if (port.m_cablePushed == 0)
            {
                thisPort.BackColor = Color.Aquamarine;
            }

            // Disabled wins over every other state because it is checked last.
            if (port.m_portDisabled == 1)
            {
                thisPort.BackColor = Color.LightGray;
            }

        }



        // One generator serves every draw: generators created in the same clock tick repeat each
        // other's numbers, and a retry after a duplicate would draw it again.
        private System.Random m_sanSwAddrBaseRand = new System.Random();

        /// <summary>
        /// Random.Next excludes its upper bound, so the draw lies in 0x010100 to 0xEFEEFF; the
        /// caller then masks off the low 12 bits.
        /// </summary>
        private int sanSwCommon_genNewAddrBase()
        {
            int newNum = m_sanSwAddrBaseRand.Next(0x010100, 0xEFEF00);
            return newNum;
        }


        /// <summary>
        /// Draws a fresh switch address base that no loaded switch already uses. Each candidate is
        /// masked to a multiple of 0x1000 (for example 0x3A5C7E becomes 0x3A5000), so bases fall
        /// between 0x010000 and 0xEFE000 inclusive. The candidate is compared with every switch's
        /// m_addrBase and redrawn on a match.
        /// </summary>
        private uint sanSwCommon_assignNewAddrBase()
        {
            uint addrBase = 0;
            int num = sanSwCommon_genNewAddrBase();
            // Clearing the low 12 bits leaves room for per-port addresses under the base; the
            // duplicate test below runs on the masked value.
            num &= 0xFFF000;  // Last 12 bits must be 0 in addrBase
            int i = 0;
            // Read once, so a switch added during the loop is not compared.
            int numSwitches = m_sanSwData.m_switches.Count;
            // Allows numSwitches+1 attempts. With zero switches the inner loop never runs and the
            // first masked draw is accepted at once.
            for (i=0; i < (numSwitches+1); i++)
            {
                bool isDup = false;
                int j=0;
                for (j=0; j < numSwitches; j++)
                {
                    SsSanSw sw = (SsSanSw)m_sanSwData.m_switches[j];
                    if (sw.m_addrBase == num)
                    {
                        isDup = true;
                        break;
                    }

                }

                // Stops at the first candidate that matched no switch; if every attempt matched,
                // the loop ends and the last drawn value is returned.
                if (!isDup)
                {
                    break;
                }
                else
                {
                    // Redraws from the shared generator and re-applies the same mask before the
                    // next comparison pass.
                    num = sanSwCommon_genNewAddrBase();
                    num &= 0xFFF000;  // Last 12 bits must be 0 in addrBase
                }
            }

            addrBase = (uint)num;
            return addrBase;

        }


        /// <summary>
        /// Reads from the saved snapshot m_sanSwDataCopy, not the live m_sanSwData. Returns null
        /// when there is no snapshot or the index is negative or past the end, so callers must
        /// check for null.
        /// </summary>
        private SsSanSw sanSwCommon_getSwCopyByIdx(int swIdx)
        {
            SsSanSw sw = null;
            if ((m_sanSwDataCopy != null) && (swIdx >= 0) && (swIdx < m_sanSwDataCopy.m_switches.Count))
            {
                sw = (SsSanSw)m_sanSwDataCopy.m_switches[swIdx];
            }
            return sw;
        }


        /// <summary>
        /// Chains the switch lookup, so a missing snapshot, a bad switch index or a bad module
        /// index all yield null in the same way.
        /// </summary>
        private SsSanSwMod sanSwCommon_getSwModCopyByIdx(int swIdx, int lcIdx)
        {
            SsSanSwMod sw_mod = null;
            SsSanSw sw = sanSwCommon_getSwCopyByIdx(swIdx);
            if ((sw != null) && (lcIdx >= 0) && (lcIdx < sw.m_mods.Count))
            {
                sw_mod = (SsSanSwMod)sw.m_mods[lcIdx];
            }
            return sw_mod;
        }


        /// <summary>
        /// Third level of the snapshot lookup; null at any level, or a port index out of range,
        /// gives null.
        /// </summary>
        private SsSanSwModPort sanSwCommon_getSwModPortCopyByIdx(int swIdx, int lcIdx, int portIdx)
        {
            SsSanSwModPort port = null;
            SsSanSwMod sw_mod = sanSwCommon_getSwModCopyByIdx(swIdx, lcIdx);
            if ((sw_mod != null) && (portIdx >= 0) && (portIdx < sw_mod.m_ports.Count))
            {
                port = (SsSanSwModPort)sw_mod.m_ports[portIdx];
            }
            return port;
        }






        //////////////////////////////////////////////////////////////////////////
        // Functions that read and write data from/to correct textBox fields
        //
        private bool sanSwConfig_sanityCheckForOfflineOp(string opStr, object sender, System.EventArgs e)
        {

            // Method name for trace text, built the same way as in the click handler below.
            System.Reflection.MethodBase m = System.Reflection.MethodBase.GetCurrentMethod();
            string trcStr = "(" + m.Name + ") >> ";

            // Starts true; the first failed check throws, and the single catch shows its message
            // and returns false, so the user sees only one reason per attempt.
            bool ret = true;
            try
            {

                // Each check below names opStr in its message, so the same gate serves any offline
                // operation.
                if (!m_isEngLockedByMe)
                {
                    throw new Exception("Please lock engine before attempting to " + opStr
                        + ". To lock engine, go to [Engine Control] tab and press [Lock Engine] button.");
                }

                if (m_sanSwData == null)
                {
                    throw new Exception("Please load SAN switch config first.");
                }

                // Runs the pending-check handler with the same sender and arguments before the
                // loaded flags below are read.
                this.button_ECP_checkPending_Click(sender, e);

                // The detail string lists only the config kinds still missing; for example, with
                // VSAN loaded and the other two not, it reads "[SAN Switches][SAN Nodes]".
                if (!m_isOfflineEngineAllConfigLoaded)
                {
                    string err = "";
                    if (!m_isOfflineEngineVsConfLoaded)
                    {
                        err += "[VSAN]";
                    }
                    if (!m_isOfflineEngineSwConfLoaded)
                    {
                        err += "[SAN Switches]";
                    }
                    if (!m_isOfflineEngineNdConfLoaded)
                    {
                        err += "[SAN Nodes]";
                    }

                    throw new Exception("Not all offline engine configuration was loaded. Need to load config for " + err
                        + ". Please go to [Engine Control] tab, bring engine offline, then click [Load Engine Configurations] button.");

                }

                // Bit 0x1 of m_outstdSaveFlags marks unsaved VSAN edits and ENG_SAVE_OUTSTD_NODE
                // marks unsaved node edits; either one blocks switch operations until it is
                // committed or cancelled.
                if ((m_outstdSaveFlags & 0x00000001u) > 0)
                {
                    throw new Exception("There're pending VSAN changes not yet saved. Please go to [VSAN] "
                        + "to commit/cancel the changes prior to " + opStr + ".");
                }

                if ((m_outstdSaveFlags & ENG_SAVE_OUTSTD_NODE) > 0)
                {
                    throw new Exception("There're pending SAN Node changes not yet saved. Please go to [SAN Nodes] "
                        + "to commit/cancel the changes prior to " + opStr + ".");
                }

                // Unlike the Config On handler, this gate also requires the option to be on, no
                // fast commit running and m_engState equal to 0.
                if (m_isConfSanSwOptionOn == false)
                {
                    throw new Exception("Please turn on Config SAN Switch Option prior to " + opStr + ".");
                }

                if (m_fastCommitOn == true)
                {
                    throw new Exception("Fast commit command " + m_currFastCommitCmnd + " is in progress.");
                }


                if (m_engState != 0)
                {
                    throw new Exception("Engine must be brought offline before " + opStr + ". Please stop engine from [Engine Control] tab first!");
                }

            }
            catch (Exception ex)
            {
                ret = false;
                string errStr = ex.Message;
                MessageBox.Show(errStr);
            }

            return ret;
        }






        /// <summary>
        /// Decides from the node's type code whether the selected tree item may be edited now. Most
        /// editable types need the engine locked by this client and m_engState at 0. Types 13, 14,
        /// 26, 36 and 38 need only the lock. Types 3, 4, 35 and 37 and any unlisted type are never
        /// editable.
        /// </summary>
        private bool sanSwConfig_isItemConfAllowed(SsSanSwCommonNode itemNode)
        {
            bool isOK = false;

            switch (itemNode.m_nodeType)
            {
                case 2:
                case 5:
                case 6:
                case 34:
                // C# requires case labels to be distinct, so this constant differs from every
                // numeric label in the switch.
                case SANSW_NODE_TYPE_SW_FCOE_LC:

                    if ((m_isEngLockedByMe == true) && (m_engState == 0))
                    {
                        isOK = true;
                    }
                    else
                    {
                        isOK = false;
                    }

                    break;

                // These types are read-only here even when the engine is locked and offline.
                case 3:
                case 4:
                case 35:
                case 37:

                    isOK = false;
                    break;

                case 13:
                case 14:

                    if (m_isEngLockedByMe == true)
                    {
                        isOK = true;
                    }
                    else
                    {
                        isOK = false;
                    }


                    break;


                case 26:
                case 36:
                case 38:

                    if (m_isEngLockedByMe == true)
                    {
                        isOK = true;
                    }
                    else
                    {
                        isOK = false;
                    }

                    break;

                case 39:

                    if ((m_isEngLockedByMe == true) && (m_engState == 0))
                    {
                        isOK = true;
                    }
                    else
                    {
                        isOK = false;
                    }



                    break;

                default:
                    {
                        isOK = false;
                        break;
                    }
            }

            return isOK;

        }



        private void sanSwConfig_enableDisableItemConfControls(bool enableInput, bool enableAdd, bool enableDel,
            bool enableSet, bool enableUndo, bool enableOpt)
        {

            this.textBox_sanSw_itemValue.ReadOnly = !enableInput;


            this.button_sanSw_addItem.Enabled = enableAdd;
            this.button_sanSw_delItem.Enabled = enableDel;
            this.button_sanSw_setItem.Enabled = enableSet;
            this.button_sanSw_undoItem.Enabled = enableUndo;

            
            this.listBox_sanSw_itemOptions.Enabled = enableOpt;
        }


        /// <summary>
        /// Sets the edit panel for the selected item's type: which of the value box, the Add,
        /// Delete, Set and Undo buttons and the option list are usable, and what the list offers.
        /// Typed-in values get an editable box with no list. Fixed choices get a read-only box and
        /// a filled list. The per-module mask type alone enables Add and Delete.
        /// </summary>
        private void sanSwConfig_adjustItemConfControlsByType(SsSanSwCommonNode itemNode)
        {
            // Cleared first so options from the previously selected item never remain; types that
            // add nothing leave the list empty.
            this.listBox_sanSw_itemOptions.Items.Clear();
                        
            // Each case passes its flags to sanSwConfig_enableDisableItemConfControls in the order
            // input, add, delete, set, undo, option list.
            switch (itemNode.m_nodeType)
            {
                case 2:
                case 5:
                case 6:

                    this.sanSwConfig_enableDisableItemConfControls(true, false, false, true, true, false);

                    break;

                case 34:

                    this.sanSwConfig_enableDisableItemConfControls(false, false, false, true, true, true);

                    // Four fixed vendor choices; the value box is read-only, so the value can only
                    // be picked from this list.
                    this.listBox_sanSw_itemOptions.Items.Add("Cisco");
                    this.listBox_sanSw_itemOptions.Items.Add("Brocade");
                    this.listBox_sanSw_itemOptions.Items.Add("QLogic");
                    this.listBox_sanSw_itemOptions.Items.Add("SimSANs");

                    break;

                // The list runs from LC-7 down to LC-0. sanSwConfig_addDelFcoeBits maps each label
                // to the bit that sanSwCommon_isFoceBitSet tests for that module.
                case SANSW_NODE_TYPE_SW_FCOE_LC:

                    this.sanSwConfig_enableDisableItemConfControls(false, true, true, true, true, true);

                    this.listBox_sanSw_itemOptions.Items.Add("LC-7");
                    this.listBox_sanSw_itemOptions.Items.Add("LC-6");
                    this.listBox_sanSw_itemOptions.Items.Add("LC-5");
                    this.listBox_sanSw_itemOptions.Items.Add("LC-4");
                    this.listBox_sanSw_itemOptions.Items.Add("LC-3");
                    this.listBox_sanSw_itemOptions.Items.Add("LC-2");
                    this.listBox_sanSw_itemOptions.Items.Add("LC-1");
                    this.listBox_sanSw_itemOptions.Items.Add("LC-0");

                    break;


                // No call here, so the buttons and value box keep whatever state the previous item
                // left; only the options list has been cleared.
                case 3:
                case 4:
                case 37:

                    break;

                case 35:

                    this.sanSwConfig_enableDisableItemConfControls(true, false, false, true, true, false);

                    break;





                case 13:
                case 14:

                    this.sanSwConfig_enableDisableItemConfControls(true, false, false, true, true, false);

                    break;

                case 36:

                    this.sanSwConfig_enableDisableItemConfControls(false, false, false, true, true, true);

                    this.listBox_sanSw_itemOptions.Items.Add("2Gbps");
                    this.listBox_sanSw_itemOptions.Items.Add("4Gbps");
                    this.listBox_sanSw_itemOptions.Items.Add("8Gbps");
                    this.listBox_sanSw_itemOptions.Items.Add("10Gbps");
                    this.listBox_sanSw_itemOptions.Items.Add("Auto Negotiation");

                    break;

                case 38:

                    this.sanSwConfig_enableDisableItemConfControls(false, false, false, true, true, true);

                    this.listBox_sanSw_itemOptions.Items.Add("Point-to-Point");
                    this.listBox_sanSw_itemOptions.Items.Add("Auto Sense");

                    break;

                case 39:

                    this.sanSwConfig_enableDisableItemConfControls(false, false, false, true, true, true);

                    this.listBox_sanSw_itemOptions.Items.Add("2G SFP for FC");
                    this.listBox_sanSw_itemOptions.Items.Add("4G SFP for FC");
                    this.listBox_sanSw_itemOptions.Items.Add("8G SFP+ for FC");
                    this.listBox_sanSw_itemOptions.Items.Add("10G SFP+ Fibre for FCoE");
                    this.listBox_sanSw_itemOptions.Items.Add("10G SFP+ Twinax for FCoE");

                    break;

                // The list content depends on the selected port's link state, so it is built from
                // the current switch, module and port selection instead of a fixed set.
                case 26:

                    this.sanSwConfig_enableDisableItemConfControls(false, false, false, true, true, true);

                    // This call may override the Delete, Set and option-list flags just set,
                    // depending on whether the port already has a link.
                    this.sanSwConfig_showPortMxLinkOrFreeList(selectedSanSw, selectedSanSwLc, selectedSanSwLcPort);
                    
                    break;

                default:
                    break;
            }
        }


        /// <summary>
        /// Shows the edit panel only when edit mode is on and the item's type is editable now. The
        /// item name and value are copied into the panel's boxes even when the panel ends up
        /// hidden. Controls are adjusted only for a visible panel.
        /// </summary>
        private void sanSwConfig_swOrPortItemSelected(SsSanSwCommonNode itemNode)
        {
            if (m_isConfSanSwOptionOn == true)
            {
                this.panel_sanSw_configItem.Visible = sanSwConfig_isItemConfAllowed(itemNode);

                this.textBox_sanSw_itemName.Text = itemNode.m_itemName;
                this.textBox_sanSw_itemValue.Text = itemNode.m_itemValue;

                // Returns before the controls are adjusted, so a hidden panel keeps its old button
                // states until it is shown again.
                if (!this.panel_sanSw_configItem.Visible)
                {
                    return;
                }


                this.sanSwConfig_adjustItemConfControlsByType(itemNode);
            }

        }



        /// <summary>
        /// Re-runs the selection logic for both trees after edit mode changes. If each tree has a
        /// selection, the port tree runs last, so its item decides the panel's final state.
        /// </summary>
        private void sanSwConfig_enableDisableCurrentConfButtons()
        {
            if (m_isConfSanSwOptionOn == true)
            {

                // SelectedNode is cast to SsSanSwCommonNode, so every node placed in these trees
                // must derive from that type or the cast throws.
                if (this.treeView_sanSw_swList.SelectedNode != null)
                {
                    this.sanSwConfig_swOrPortItemSelected((SsSanSwCommonNode)(this.treeView_sanSw_swList.SelectedNode));
                }

                if (this.treeView_sanSw_portSettings.SelectedNode != null)
                {
                    this.sanSwConfig_swOrPortItemSelected((SsSanSwCommonNode)(this.treeView_sanSw_portSettings.SelectedNode));
                }
            }
            else
            {
                if (this.panel_sanSw_configItem.Visible == true)
                {
                    this.panel_sanSw_configItem.Visible = false;
                }
            }
        }


        private void button_sanSw_closeConfigPanel_Click(object sender, System.EventArgs e)
        {
            this.panel_sanSw_configItem.Visible = false;
        }



        /// <summary>
        /// Turns on switch edit mode after a shorter form of the offline gate: engine lock, loaded
        /// switch data, all offline configs loaded, and no pending VSAN or node saves. Unlike
        /// sanSwConfig_sanityCheckForOfflineOp, it does not test m_engState or fast commit here;
        /// those are left to sanSwConfig_isItemConfAllowed and the per-operation gate.
        /// </summary>
        private void button_sanSw_confOn_Click(object sender, System.EventArgs e)
        {
            if (!m_isEngLockedByMe)
            {
                MessageBox.Show("Please lock engine before attempting to modify SAN switch config. To lock engine, go to [Engine Control] tab and press [Lock Engine] button.");
                return;
            }

            if (m_sanSwData == null)
            {
                MessageBox.Show("Please load SAN switch config first.");
                return;
            }

            // Runs the pending-check handler first, so the loaded flags read below are taken after
            // it has run.
            this.button_ECP_checkPending_Click(sender, e);

            if (!m_isOfflineEngineAllConfigLoaded)
            {
                string err = "";
                if (!m_isOfflineEngineVsConfLoaded)
                {
                    err += "[VSAN]";
                }
                if (!m_isOfflineEngineSwConfLoaded)
                {
                    err += "[SAN Switches]";
                }
                if (!m_isOfflineEngineNdConfLoaded)
                {
                    err += "[SAN Nodes]";
                }

                MessageBox.Show("Not all offline engine configuration was loaded. Need to load config for " + err
                    + ". Please go to [Engine Control] tab, bring engine offline, then click [Load Engine Configurations] button.");

                return;
            }

            if ((m_outstdSaveFlags & 0x00000001u) > 0)
            {
                MessageBox.Show("There're pending VSAN changes not yet saved. Please go to [VSAN] "
                    + "to commit/cancel the changes prior to modify Switch config.");
                return;
            }

            if ((m_outstdSaveFlags & ENG_SAVE_OUTSTD_NODE) > 0)
            {
                MessageBox.Show("There're pending SAN Node changes not yet saved. Please go to [SAN Nodes] "
                    + "to commit/cancel the changes prior to modify Switch config.");
                return;
            }



            this.button_sanSw_confOn.BackColor = SystemColors.Control;
            this.button_sanSw_confOn.Enabled = false;
            sanSwCommon_enableDisableSanSwConfig(true);
            
            this.button_sanSw_confOff.BackColor = Color.Yellow;
            this.button_sanSw_confOff.Enabled = true;
            this.label_sanSw_confOnOff.Text = "Config SAN Switch Option ON";

            // Must be set before the refresh below, because sanSwConfig_swOrPortItemSelected does
            // nothing while the flag is false.
            m_isConfSanSwOptionOn = true;

            // The refresh is done under the switch lock because it can reach
            // sanSwConfig_showPortMxLinkOrFreeList, which lets go of this lock and takes it back
            // around node access.
            m_sanSwAccessLock.WaitOne();
            this.sanSwConfig_enableDisableCurrentConfButtons();
            m_sanSwAccessLock.ReleaseMutex();

        }



        /// <summary>
        /// Turns edit mode off and hides the edit panel. The flag is cleared first, so a selection
        /// change that runs while the buttons are updated can no longer open the panel.
        /// </summary>
        private void button_sanSw_confOff_Click(object sender, System.EventArgs e)
        {
            m_isConfSanSwOptionOn = false;

            this.button_sanSw_confOff.BackColor = SystemColors.Control;
            this.button_sanSw_confOff.Enabled = false;
            sanSwCommon_enableDisableSanSwConfig(false);

            this.button_sanSw_confOn.BackColor = Color.Yellow;
            this.button_sanSw_confOn.Enabled = true;
            this.label_sanSw_confOnOff.Text = "Config SAN Switch Option OFF";


            if (this.panel_sanSw_configItem.Visible == true)
            {
                this.panel_sanSw_configItem.Visible = false;
            }

        }

























        /// <summary>
        /// Scans the mx-link table for an entry whose far side (the _b fields) matches the given
        /// entity, module, port and device type. Entries with m_mxId_b of -1 never count. The scan
        /// runs under m_sanSwAccessLock. A .NET Mutex is recursive for its owning thread, so this
        /// also works when the caller already holds it.
        /// </summary>
        private bool sanSwConfig_isDeviceConnected(int entityIdx, int modIdx, int portIdx, int mxType)
        {
            bool isConn = false;

            m_sanSwAccessLock.WaitOne();

            int i = 0;
            for (i = 0; i < m_sanSwMxLinkTable.m_mxEntries.Count; i++)
            {
                SsMxLinkEntry entry = (SsMxLinkEntry)m_sanSwMxLinkTable.m_mxEntries[i];
                if ((entry.m_entityIdx_b == entityIdx) &&
                    (entry.m_moduleIdx_b == modIdx) &&
                    (entry.m_portIdx_b == portIdx) &&
                    (entry.m_mxId_b != -1) &&
                    (entry.m_mxDevType_b == mxType))
                {
                    isConn = true;
                    break;
                }
            }

            m_sanSwAccessLock.ReleaseMutex();

            return isConn;


        }


        /// <summary>
        /// Appends one label per unlinked port of a uniform entity, trying every module and port
        /// index below modCnt and portCnt. For example, entity 2, module 0, port 3 with mxType 2
        /// gives "Storage Device [2].[0].[3]". The list is appended to, not cleared, so callers can
        /// combine several entities.
        /// </summary>
        private void sanSwConfig_swMxAddFreeList(int entityIdx, int modCnt, int portCnt, int mxType, ArrayList myList)
        {
            int thisMod = 0;
            for (thisMod = 0; thisMod < modCnt; thisMod++)
            {
                int thisPort = 0;
                for (thisPort = 0; thisPort < portCnt; thisPort++)
                {
                    // Takes and releases the switch lock once per port, so a large entity means
                    // many separate lock cycles.
                    bool isConn = this.sanSwConfig_isDeviceConnected(entityIdx, thisMod, thisPort, mxType);

                    if (isConn == false)
                    {
                        string thisStr = "[" + entityIdx.ToString() + "].[" + thisMod + "].[" + thisPort + "]";

                        if (mxType == 1)
                        {
                            thisStr = "Client Host " + thisStr;
                        }
                        else if (mxType == 2)
                        {
                            thisStr = "Storage Device " + thisStr;
                        }
                        else
                        {
                            thisStr = "Unknown Entity " + thisStr;
                        }

                        myList.Add(thisStr);
                    }


                }


            }

        }

        /// <summary>
        /// For the selected switch port, enables Delete when it already has a link (m_adjMxId not
        /// 0xFFFFFFFF). Otherwise it enables Set and fills the option list with every node adapter
        /// port that no table entry links to. Each entry reads node.adapter.port plus a transceiver
        /// label; for example, an unlinked client host port with m_sfpType 3 reads "Client Host
        /// [4].[1].[0]  FC(8G)".
        /// </summary>
        private void sanSwConfig_showPortMxLinkOrFreeList(int swIdx, int lcIdx, int portIdx)
        {
            // Reads the live switch data through sanSwCommon_getSanSwPortByIdx; an unknown port
            // leaves the controls as the caller set them.
            SsSanSwModPort thisPort = this.sanSwCommon_getSanSwPortByIdx(swIdx, lcIdx, portIdx);

            if (thisPort == null)
            {
                return;
            }


            // A linked port returns here with the option list left empty, so the only allowed
            // action is deleting the link.
            if (thisPort.m_adjMxId != 0xFFFFFFFF)
            {

                this.button_sanSw_delItem.Enabled = true;
                this.button_sanSw_setItem.Enabled = false;
                this.listBox_sanSw_itemOptions.Enabled = false;
                return;
            }
            else
            {
                this.button_sanSw_delItem.Enabled = false;
                this.button_sanSw_setItem.Enabled = true;
                this.listBox_sanSw_itemOptions.Enabled = true;
            }


            // Gives up the switch lock held by the caller while the node lock is taken, and takes
            // it back at the end so the caller's own ReleaseMutex still balances.
            m_sanSwAccessLock.ReleaseMutex();

            // Labels are gathered into a temporary list while the node lock is held and added to
            // the list box only afterwards.
            ArrayList allFreeList = new ArrayList();
            allFreeList.Clear();

            // Add free node ports
            if (m_nodeData != null)
            {
                m_nodeAccessLock.WaitOne();

                int nodeIdx = 0;
                for (nodeIdx = 0; nodeIdx < m_nodeData.m_nodes.Count; nodeIdx++)
                {
                    SsOneNode thisNode = (SsOneNode)m_nodeData.m_nodes[nodeIdx];

                    int addpIdx = 0;
                    for (addpIdx = 0; addpIdx < thisNode.m_adapters.Count; addpIdx++)
                    {
                        SsOneNodeAdapt thisAdp = (SsOneNodeAdapt)thisNode.m_adapters[addpIdx];

                        int portBase = 0;
                        for (portBase = 0; portBase < thisAdp.m_ports.Count; portBase++)
                        {
                            SsOneNodeAdaptPort thisAdpPort = (SsOneNodeAdaptPort)thisAdp.m_ports[portBase];

                            // The node's type code serves as the device type in the match, so a
                            // port counts as taken only if the table entry has the same type
                            // recorded.
                            bool isConn = this.sanSwConfig_isDeviceConnected(
                                (int)(thisNode.m_nodeIdx),
                                addpIdx,
                                portBase,
                                (int)(thisNode.m_nodeType));


                            if (isConn == false)
                            {
                                uint xcvrType = thisAdpPort.m_sfpType;
                                string xcvrTypeStr = "(Unknown Transceiver)";
                                // Unlisted transceiver codes keep the "(Unknown Transceiver)" text
                                // rather than being left out.
                                switch (xcvrType)
                                {
                                    case 17:
                                        xcvrTypeStr = "FCoE(10G Fibre)";
                                        break;
                                    case 33:
                                        xcvrTypeStr = "FCoE(10G Twinax)";
                                        break;
                                    case 1:
                                        xcvrTypeStr = "FC(2G)";
                                        break;
                                    case 2:
                                        xcvrTypeStr = "FC(4G)";
                                        break;
                                    case 3:
                                        xcvrTypeStr = "FC(8G)";
                                        break;
                                    default:
                                        break;
                                }

                                string thisStr = "[" + thisNode.m_nodeIdx.ToString() + "].[" + addpIdx + "].[" + portBase + "]  " + xcvrTypeStr;

                                if (thisNode.m_nodeType == 1)
                                {
                                    thisStr = "Client Host " + thisStr;
                                }
                                else if (thisNode.m_nodeType == 2)
                                {
                                    thisStr = "Storage Device " + thisStr;
                                }
                                else
                                {
                                    thisStr = "Unknown Entity " + thisStr;
                                }

                                allFreeList.Add(thisStr);
                            }

                        }
                    }
                }

                m_nodeAccessLock.ReleaseMutex();
            }


            // Restores the switch lock the caller expects to still hold when this returns.
            m_sanSwAccessLock.WaitOne();


            int i = 0;
            for (i = 0; i < allFreeList.Count; i++)
            {
                string thisStr = (string)allFreeList[i];
                this.listBox_sanSw_itemOptions.Items.Add(thisStr);
            }

        }

        /// <summary>
        /// Copies one switch port's current adjacency fields into the first table entry whose near
        /// side (_a fields) is that port. Indices are checked only against the upper bound, so
        /// callers must pass non-negative values. An index past the end, or no matching entry,
        /// changes nothing.
        /// </summary>
        private void sanSwConfig_updateOneMxLink(int swIdx, int lcIdx, int portIdx)
        {

            if (swIdx >= m_sanSwData.m_switches.Count)
            {
                return;
            }

            SsSanSw thisSw = (SsSanSw)m_sanSwData.m_switches[swIdx];
            if (lcIdx >= thisSw.m_mods.Count)
            {
                return;
            }

            SsSanSwMod thisLc = (SsSanSwMod)thisSw.m_mods[lcIdx];
            if (portIdx >= thisLc.m_ports.Count)
            {
                return;
            }

            SsSanSwModPort thisPort = (SsSanSwModPort)thisLc.m_ports[portIdx];

            // Find that entry in switch mxLink table, update it
            int i = 0;
            for (i = 0; i < m_sanSwMxLinkTable.m_mxEntries.Count; i++)
            {
                SsMxLinkEntry entry = (SsMxLinkEntry)m_sanSwMxLinkTable.m_mxEntries[i];

                // Only the far side is rewritten; the near-side fields, including m_mxId_a and the
                // device type, keep their earlier values.
                if ((entry.m_entityIdx_a == swIdx) && (entry.m_moduleIdx_a == lcIdx)
                    && (entry.m_portIdx_a == portIdx))
                {
                    entry.m_entityIdx_b = (int)(thisPort.m_adjLocEntityIdx);
                    entry.m_moduleIdx_b = (int)(thisPort.m_adjLocModuleIdx);
                    entry.m_portIdx_b = (int)(thisPort.m_adjLocPortIdx);
                    entry.m_mxId_b = (int)(thisPort.m_adjMxId);
                    entry.m_mxDevType_b = (int)(thisPort.m_adjType);

                    break;
                }
            }
        }


        /// <summary>
        /// Rebuilds the mx-link table from scratch out of m_sanSwData: one entry per port, in
        /// switch, module, port order. For example, two switches with one 8-port module each give
        /// 16 entries. The near side always gets device type 3, and the far side copies the port's
        /// adjacency.
        /// </summary>
        private void sanSwConfig_rollbackSwMxLinkTable()
        {
            // Cleared first, so stale entries for ports that no longer exist cannot survive;
            // whatever ordering or entries other code relied on are replaced.
            m_sanSwMxLinkTable.m_mxEntries.Clear();
            for (int swIdx = 0; swIdx < m_sanSwData.m_switches.Count; swIdx++)
            {
                SsSanSw thisSw = (SsSanSw)m_sanSwData.m_switches[swIdx];

                for (int lcIdx = 0; lcIdx < thisSw.m_mods.Count; lcIdx++)
                {
                    SsSanSwMod thisLc = (SsSanSwMod)thisSw.m_mods[lcIdx];

                    for (int portIdx = 0; portIdx < thisLc.m_ports.Count; portIdx++)
                    {

                        SsSanSwModPort thisPort = (SsSanSwModPort)thisLc.m_ports[portIdx];

                        SsMxLinkEntry newEntry = new SsMxLinkEntry();
                        newEntry.m_entityIdx_a = (int)(swIdx);
                        newEntry.m_moduleIdx_a = (int)(lcIdx);
                        newEntry.m_portIdx_a = (int)(portIdx);
                        newEntry.m_mxId_a = (int)(thisPort.m_mxId);
                        newEntry.m_mxDevType_a = 3;
                        newEntry.m_entityIdx_b = (int)(thisPort.m_adjLocEntityIdx);
                        newEntry.m_moduleIdx_b = (int)(thisPort.m_adjLocModuleIdx);
                        newEntry.m_portIdx_b = (int)(thisPort.m_adjLocPortIdx);
                        newEntry.m_mxId_b = (int)(thisPort.m_adjMxId);
                        newEntry.m_mxDevType_b = (int)(thisPort.m_adjType);

                        m_sanSwMxLinkTable.m_mxEntries.Add(newEntry);
                    }
                }
            }
        }



        /// <summary>
        /// Throws away unsaved switch edits. The GUI is reset, a clone of the snapshot becomes the
        /// live data and is reloaded into the list, the pending-switch bit 0x8 is cleared, and the
        /// mx-link table is rebuilt. All of this happens under one hold of m_sanSwAccessLock.
        /// </summary>
        private void sanSwConfig_rollbackOrigSwData()
        {
            m_sanSwAccessLock.WaitOne();

            this.sanSwCommon_initSanSwGui();

            // Recover from copied sw data
            this.m_sanSwData = (SsSanFabric)((SsSanFabric)(m_sanSwDataCopy.Clone()));
            sanSwLoad_loadSanSwList(this.m_sanSwData);

            // Undo SAN switch outstanding if any
            this.m_outstdSaveFlags = this.m_outstdSaveFlags & ~(0x00000008u);

            // Undo SW MX LINK TABLE
            this.sanSwConfig_rollbackSwMxLinkTable();

            m_sanSwAccessLock.ReleaseMutex();

        }






        /// <summary>
        /// Works out which item is being edited and returns its node type code. A selection in the
        /// port tree takes priority over the switch tree. Only the ref arguments for the winning
        /// side are filled, and the others keep the caller's values. If neither tree has a
        /// selection, the result is 0 and nothing is assigned.
        /// </summary>
        private int sanSwConfig_getItemNodeAndData(ref SsSanSw sw, ref SsSanSwModPort port, ref SsSanSwNode swItemNode, ref SsSanSwPortNode portItemNode)
        {
            int nodeType = 0;

            // Check node type

            if (this.treeView_sanSw_portSettings.SelectedNode != null)
            {
                // The cast throws InvalidCastException if the selected node is not an
                // SsSanSwPortNode, so this tree must hold only nodes of that type.
                portItemNode = (SsSanSwPortNode)(this.treeView_sanSw_portSettings.SelectedNode);
                if (portItemNode == null)
                {
                    throw new Exception("No port node selected");

                }

                nodeType = portItemNode.m_nodeType;

                // Port data comes from the current switch, module and port selection, not from the
                // tree node itself.
                port = this.sanSwCommon_getSelectedSwLcPort();
                if (port == null)
                {
                    throw new Exception("Unable to locate port data");

                }
            }
            else if (this.treeView_sanSw_swList.SelectedNode != null)
            {
                swItemNode = (SsSanSwNode)(this.treeView_sanSw_swList.SelectedNode);
                if (swItemNode == null)
                {
                    throw new Exception("No switch node selected");

                }

                nodeType = swItemNode.m_nodeType;


                sw = this.sanSwCommon_getSelectedSw();
                if (sw == null)
                {
                    throw new Exception("Unable to locate switch data");

                }
            }

            return nodeType;
        }


        /// <summary>
        /// Confirms that the name shown in the edit panel still matches the item about to be
        /// changed and that both the data and the node were found; any mismatch throws, and the
        /// caller reports it in its catch.
        /// </summary>
        private void sanSwConfig_validateSwItem(string itemName, SsSanSw sw, SsSanSwNode swItemNode)
        {
            if ((textBox_sanSw_itemName.Text != itemName) || (sw == null) || (swItemNode == null))
            {
                throw new Exception("Unable to set switch " + itemName);
            }

        }

        /// <summary>
        /// Same guard for port items; its message also says "switch", so both cases read alike to
        /// the user.
        /// </summary>
        private void sanSwConfig_validatePortItem(string itemName, SsSanSwModPort port, SsSanSwPortNode portItemNode)
        {
            if ((textBox_sanSw_itemName.Text != itemName) || (port == null) || (portItemNode == null))
            {
                throw new Exception("Unable to set switch " + itemName);
            }

        }

        /// <summary>
        /// Writes three vendor bytes into every port of every module on the switch: bytes 2 to 4 of
        /// the WWN and bytes 0 to 2 of the MAC. The string forms are then regenerated so the
        /// display fields match the byte arrays. Both arrays must be long enough for these indices.
        /// </summary>
        private void sanSwConfig_updateVendorForAllPorts(SsSanSw sw, byte ven1, byte ven2, byte ven3)
        {
            for (int lcIdk = 0; lcIdk < sw.m_mods.Count; lcIdk++)
            {
                SsSanSwMod lc = (SsSanSwMod)sw.m_mods[lcIdk];

                for (int portIdx = 0; portIdx < lc.m_ports.Count; portIdx++)
                {
                    SsSanSwModPort thisPort = (SsSanSwModPort)(lc.m_ports[portIdx]);

                    thisPort.m_fxWwn[2] = ven1;
                    thisPort.m_fxWwn[3] = ven2;
                    thisPort.m_fxWwn[4] = ven3;

                    thisPort.m_fxMac[0] = ven1;
                    thisPort.m_fxMac[1] = ven2;
                    thisPort.m_fxMac[2] = ven3;

                    // Without regenerating these strings, m_szFxWwn and m_szFxMac would keep
                    // showing the old vendor bytes.
                    thisPort.m_szFxWwn = SsConst.ssWwnToString(thisPort.m_fxWwn);
                    thisPort.m_szFxMac = SsConst.ssMacToString(thisPort.m_fxMac);

                }

            }
        }


        /// <summary>
        /// Sets or clears the mask bit for the module chosen in the option list and returns the
        /// result as eight uppercase hex digits. Each label LC-n maps to bit 4*n, as in
        /// sanSwCommon_isFoceBitSet. For example, adding LC-2 to 0x00000001 gives "00000101", and
        /// removing LC-1 from 0x00000011 gives "00000001".
        /// </summary>
        private string sanSwConfig_addDelFcoeBits(bool isAdd, uint fcoeBits)
        {
            uint bits = fcoeBits;

            // With nothing selected, SelectedItem is null and a string switch on null matches no
            // case, so the input mask comes back unchanged.
            switch ((string)(this.listBox_sanSw_itemOptions.SelectedItem))
            {
                case "LC-0":

                    if (isAdd == true)
                    {
                        bits |= 0x00000001u;
                    }
                    else
                    {
                        bits &= ~(0x00000001u);
                    }

                    break;

                case "LC-1":

                    if (isAdd == true)
                    {
                        bits |= 0x00000010u;
                    }
                    else
                    {
                        bits &= ~(0x00000010u);
                    }

                    break;

                case "LC-2":

                    if (isAdd == true)
                    {
                        bits |= 0x00000100u;
                    }
                    else
                    {
                        bits &= ~(0x00000100u);
                    }

                    break;

                    
                case "LC-3":

                    if (isAdd == true)
                    {
                        bits |= 0x00001000u;
                    }
                    else
                    {
                        bits &= ~(0x00001000u);
                    }

                    break;


                case "LC-4":

                    if (isAdd == true)
                    {
                        bits |= 0x00010000u;
                    }
                    else
                    {
                        bits &= ~(0x00010000u);
                    }

                    break;


                case "LC-5":

                    if (isAdd == true)
                    {
                        bits |= 0x00100000u;
                    }
                    else
                    {
                        bits &= ~(0x00100000u);
                    }

                    break;

                case "LC-6":

                    if (isAdd == true)
                    {
                        bits |= 0x01000000u;
                    }
                    else
                    {
                        bits &= ~(0x01000000u);
                    }

                    break;


                case "LC-7":

                    if (isAdd == true)
                    {
                        bits |= 0x10000000u;
                    }
                    else
                    {
                        bits &= ~(0x10000000u);
                    }

                    break;

                default:
                    break;
            }

            // The "X8" format always pads to eight digits, so the text box value keeps a fixed
            // width.
            string outStr = bits.ToString("X8");
            return outStr;
        }





        /// <summary>
        /// Handles Add Item. After the offline gate passes, it resolves the selected item under the
        /// switch lock. For a per-module mask item, it sets the chosen module's bit in the value
        /// text box. Only the text box changes here; the switch data itself is not written by this
        /// method.
        /// </summary>
        private void button_sanSw_addItem_Click(object sender, System.EventArgs e)
        {


            // The gate shows its own message box on failure, so a failed check simply returns.
            if (!this.sanSwConfig_sanityCheckForOfflineOp("add item", sender, e))
            {
                return;
            }


            System.Reflection.MethodBase m = System.Reflection.MethodBase.GetCurrentMethod();
            string trcStr = "(" + m.Name + ") >> ";

            // Tracks whether this method still owns the mutex, so the catch releases it exactly
            // once whether the exception came before or after the lock was taken.
            bool isLocked = false;
            try
            {
                this.m_sanSwAccessLock.WaitOne();
                isLocked = true;

                SsSanSw sw = null;
                SsSanSwModPort port = null;
                SsSanSwNode swItemNode = null;
                SsSanSwPortNode portItemNode = null;

                // The returned value is the node type code from the selected tree item, not a
                // transceiver type, despite the variable's name.
                int xcvrType = this.sanSwConfig_getItemNodeAndData(ref sw, ref port, ref swItemNode, ref portItemNode);

                switch (xcvrType)
                {
                    case SANSW_NODE_TYPE_SW_FCOE_LC:
                        {
                            // Passes the node's own name as the expected name, so this fails if
                            // the panel's name box no longer shows the selected node.
                            this.sanSwConfig_validateSwItem(swItemNode.m_itemName, sw, swItemNode);

                            // Parses the current text box value as hex; for example, "00000001"
                            // with LC-2 selected becomes "00000101".
                            string newValueStr = this.sanSwConfig_addDelFcoeBits(true, SsConst.ssHexStringToUint(textBox_sanSw_itemValue.Text));
                            textBox_sanSw_itemValue.Text = newValueStr;

                            break;
                        }

                        

                    // Other node types fall through without changing anything, yet the pending
                    // flag below is still set.
                    default:
                        {
                            break;
                        }
                }


                // Mark outstanding SAN switch change
                this.m_outstdSaveFlags = this.m_outstdSaveFlags | 0x00000008u;



                this.m_sanSwAccessLock.ReleaseMutex();
                isLocked = false;
            }
            catch (Exception ex)
            {
                // Only released if still owned; an exception from the gate-free part before
                // WaitOne returned leaves nothing to release.
                if (isLocked == true)
                {
                    this.m_sanSwAccessLock.ReleaseMutex();
                }


                // Any failure, including the validation throws above, is reported in one message
                // box with the exception text inside the brackets.
                string errStr = "ERROR: SAN Switch Add Item (" + ex.Message + ")";
                MessageBox.Show(errStr);
            }

        }
    }
}
