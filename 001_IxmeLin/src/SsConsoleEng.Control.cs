/*
 * Implements the VSAN editing controls of the engine control panel. Every edit handler first calls
 * vsanConfig_sanityCheckForOfflineOp, which requires the engine to be locked by this panel, the
 * configs loaded, no other saves pending, edit mode on and the engine down. Edits then change the
 * in-memory m_vsanData while holding the m_vsanAccessLock mutex, and set bit 1u of
 * m_outstdSaveFlags to mark unsaved VSAN changes. vsanConfig_checkPendingAndSetEvents compares a
 * database against the baseline m_vsanDataCopy to count changes and tag ports. Cancelling, or
 * turning the Config VSAN option off, rolls m_vsanData back to a clone of that baseline.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;
using System.Drawing;
using SimSANs_v4_Common;

namespace IxmeLin
{
    /// <summary>
    /// Summary description for SsConsoleEngCtrlPanel.
    /// </summary>
    public partial class SsConsoleEngCtrlPanel
    {
        /// <summary>
        /// Returns true only when every precondition holds: the engine is locked by this panel,
        /// VSAN data is loaded, and all three offline configs are loaded (read after
        /// button_ECP_checkPending_Click runs). It also needs no pending switch or node saves, the
        /// Config VSAN option on, no fast commit running, and the engine in STATE_DOWN. opStr is
        /// spliced into the messages, so "set domain_id" yields "...prior to set domain_id.".
        /// </summary>
        private bool vsanConfig_sanityCheckForOfflineOp(string opStr, object sender, EventArgs e)
        {
            System.Reflection.MethodBase methodInfo = System.Reflection.MethodBase.GetCurrentMethod();
            string mInfo = "(" + methodInfo.Name + ") >> ";

            // Each failed check throws, so the one catch below both shows the text and clears
            // pass. The checks run in order, so only the first failing one is reported.
            bool pass = true;
            try
            {
                if (!m_isEngLockedByMe)
                {
                    throw new Exception("Please lock engine before attempting to " + opStr + ". To lock engine, go to [Engine Control] tab and press [Lock Engine] button.");
                }
                else if (m_vsanData == null)
                {
                    throw new Exception("Please load VSAN config first.");
                }
                else
                {
                    // do a check
                    //
                    button_ECP_checkPending_Click(sender, e);
                    // Names every config that is still missing. If both the VSAN and node configs
                    // are missing, configType reads "[VSAN][SAN Nodes]".
                    if (m_isOfflineEngineAllConfigLoaded == false)
                    {
                        string configType = "";
                        if (m_isOfflineEngineVsConfLoaded == false)
                        {
                            configType += "[VSAN]";
                        }
                        if (m_isOfflineEngineSwConfLoaded == false)
                        {
                            configType += "[SAN Switches]";
                        }
                        if (m_isOfflineEngineNdConfLoaded == false)
                        {
                            configType += "[SAN Nodes]";
                        }
                        throw new Exception("Not all offline engine configuration was loaded. Need to load config for " + configType + ". Please go to [Engine Control] tab, bring engine offline, then click [Load Engine Configurations] button.");
                    }
                    else if ((m_outstdSaveFlags & 8u) > 0)
                    {
                        // The pending-save bits are tested with masks, so bit 1u, which this file
                        // sets for VSAN edits, does not block further VSAN edits.
                        throw new Exception("There're pending SAN Switch changes not yet saved. Please go to [SAN Switches] to commit/cancel the changes prior to " + opStr + ".");
                    }
                    else if ((m_outstdSaveFlags & ENG_SAVE_OUTSTD_NODE) > 0)
                    {
                        throw new Exception("There're pending SAN Node changes not yet saved. Please go to [SAN Nodes] to commit/cancel the changes prior to " + opStr + ".");
                    }
                    else if (m_isConfVsanOptionOn == false)
                    {
                        throw new Exception("Please turn on Config VSAN Option prior to " + opStr + ".");
                    }
                    else if (m_fastCommitOn == true)
                    {
                        throw new Exception("Fast commit command " + m_currFastCommitCmnd + " is in progress.");
                    }
                    else if (m_engState != (uint)ENG_STATE.STATE_DOWN)
                    {
                        throw new Exception("Engine must be brought offline before " + opStr + ". Please stop engine from [Engine Control] tab first!");
                    }
                }
            }
            catch (Exception excp)
            {
                pass = false;
                MessageBox.Show(excp.Message);
            }

            return pass;

        }

        /// <summary>
        /// Discards all in-memory VSAN edits. It resets the VSAN GUI, replaces m_vsanData with a
        /// clone of m_vsanDataCopy, reloads the list from it and clears bit 1u. Assigning a clone
        /// rather than m_vsanDataCopy itself means later edits go to a separate object, not to the
        /// baseline that vsanConfig_checkPendingAndSetEvents compares against.
        /// </summary>
        private void vsanConfig_rollbackOrigVsanData()
        {
            // The mutex is held across the whole swap, so other handlers that take
            // m_vsanAccessLock never see a half-reset database.
            m_vsanAccessLock.WaitOne();
            vsanCommon_initVsanGui();
            m_vsanData = (SsVsanDatabase)m_vsanDataCopy.Clone();
            vsanLoad_loadVsanList(m_vsanData);
            m_outstdSaveFlags &= ~(1u);
            m_vsanAccessLock.ReleaseMutex();
        }

        /// <summary>
        /// Counts the differences between vsanData and the baseline m_vsanDataCopy. It also
        /// rewrites every port's m_confChanged and clears its LEP list, so it changes its argument.
        /// If at least one change is found, it sets bit 1u and returns true; otherwise it clears
        /// the bit and returns false. A port whose owner lookup returns null aborts the count, and
        /// any error is rethrown with the method name prefixed.
        /// </summary>
        private bool vsanConfig_checkPendingAndSetEvents(SsVsanDatabase vsanData)
        {
            System.Reflection.MethodBase methodInfo = System.Reflection.MethodBase.GetCurrentMethod();
            string mInfo = "(SsConsoleEngCtrlPanel." + methodInfo.Name + ") >> ";

            bool doSave = false;

            int changes = 0;

            try
            {
                // A removed VSAN counts as one change, even if it had no ports.
                if (vsanData.m_vsanDb.Count != m_vsanDataCopy.m_vsanDb.Count)
                {
                    changes += 1;
                }

                // The loop is bounded by m_numVsans, not m_vsanDb.Count, so the counter field must
                // match the list.
                for (int i = 0; i < vsanData.m_numVsans; i++)
                {
                    SsVsan newVsan = (SsVsan)vsanData.m_vsanDb[i];

                    SsVsan vsan = vsanCommon_getVsanByVsanId(m_vsanDataCopy, (int)newVsan.m_vsanId);
                    if (vsan == null || vsan.m_isDisabled != newVsan.m_isDisabled)
                    {
                        // A VSAN missing from the original copy, or enabled or disabled since,
                        // counts as one change, even if it has no switches.
                        changes += 1;
                    }

                    for (int j = 0; j < newVsan.m_numSwitches; j++)
                    {
                        SsVsanSw newSw = (SsVsanSw)newVsan.m_switches[j];

                        // Looks the switch up by VSAN id and switch index. A null result or a
                        // differing m_domainId each adds one change; a new switch adds one change
                        // on top of its ports.
                        SsVsanSw sw = vsanCommon_getOrigVsanSwByIdx((int)newVsan.m_vsanId, (int)newSw.m_swIdx);
                        if (sw == null)
                        {
                            changes += 1;
                        }
                        else if (sw != null && sw.m_domainId != newSw.m_domainId)
                        {
                            changes += 1;
                        }

                        for (int k = 0; k < newSw.m_numMods; k++)
                        {
                            SsVsanSwMod newMod = (SsVsanSwMod)newSw.m_mods[k];
                            for (int m = 0; m < newMod.m_numPorts; m++)
                            {
                                SsVsanSwModPort newPort = (SsVsanSwModPort)newMod.m_ports[m];
                                // Resets the code first, so a value left from an earlier pass
                                // cannot survive into this classification.
                                newPort.m_confChanged = 0;

                                // The owner returned for this switch, module and port position is
                                // compared with the VSAN that holds the port in vsanData. A null
                                // owner aborts the whole check.
                                SsVsan ownedVsan = vsanCommon_getPortOrigVsanOwner((int)newSw.m_swIdx, (int)newMod.m_modIdx, (int)newPort.m_portIdx);
                                if (ownedVsan == null)
                                {
                                    throw new Exception("null vsan ownership for sw[" + newSw.m_swIdx +
                                                        "].mod[" + newMod.m_modIdx +
                                                        "].port[" + newPort.m_portIdx + "]");
                                }

                                // When the owner differs, the code depends on (owner disabled, new
                                // VSAN disabled): (0,1) gives 1, (0,0) gives 5, (1,0) gives 3 and
                                // (1,1) gives 2. When the owner is the same, (0,1) gives 1, (1,0)
                                // gives 3, and the other cases keep 0. Example: a port moved from
                                // enabled VSAN 1 into enabled VSAN 10 gets 5.
                                if (ownedVsan.m_vsanId != newVsan.m_vsanId)
                                {
                                    if (ownedVsan.m_isDisabled == 0 &&
                                        newVsan.m_isDisabled == 1)
                                    {
                                        newPort.m_confChanged = 1;
                                    }
                                    else if (ownedVsan.m_isDisabled == 0 &&
                                        newVsan.m_isDisabled == 0)
                                    {
                                        newPort.m_confChanged = 5;
                                    }
                                    else if (ownedVsan.m_isDisabled == 1 &&
                                        newVsan.m_isDisabled == 0)
                                    {
                                        newPort.m_confChanged = 3;
                                    }
                                    else if (ownedVsan.m_isDisabled == 1 &&
                                        newVsan.m_isDisabled == 1)
                                    {
                                        newPort.m_confChanged = 2;
                                    }
                                }
                                else
                                {
                                    if (ownedVsan.m_isDisabled == 0 &&
                                        newVsan.m_isDisabled == 1)
                                    {
                                        newPort.m_confChanged = 1;
                                    }
                                    else if (ownedVsan.m_isDisabled == 0 &&
                                        newVsan.m_isDisabled == 0)
                                    {
                                    }
                                    else if (ownedVsan.m_isDisabled == 1 &&
                                        newVsan.m_isDisabled == 0)
                                    {
                                        newPort.m_confChanged = 3;
                                    }
                                    else if (ownedVsan.m_isDisabled == 1 &&
                                        newVsan.m_isDisabled == 1)
                                    {
                                    }
                                }

                                // A port that is otherwise unchanged still counts when its
                                // switch's domain id changed and its VSAN is enabled. For example,
                                // moving domain 10 to 20 tags every port of that switch with 5.
                                if (newPort.m_confChanged == 0)
                                {
                                    if (sw != null)
                                    {
                                        if (sw.m_domainId != newSw.m_domainId &&
                                            newVsan.m_isDisabled == 0)
                                        {
                                            newPort.m_confChanged = 5;
                                        }
                                    }
                                }

                                // Each tagged port adds one, so moving ports 0-3 adds four changes
                                // on top of any VSAN-level or switch-level change.
                                if (newPort.m_confChanged != 0)
                                {
                                    changes++;
                                }

                                // The LEP lists are cleared for every port visited, whether
                                // changed or not.
                                newPort.m_numLeps = 0;
                                newPort.m_leps.Clear();
                            }
                        }
                    }
                }

                // Bit 1u follows the result, so a database edited back to match the baseline no
                // longer counts as pending.
                if (changes == 0)
                {
                    doSave = false;
                    m_outstdSaveFlags &= ~(1u);
                    m_writeLog("VSAN configuration is not changed", 0);
                }
                else
                {
                    doSave = true;
                    m_outstdSaveFlags |= 1u;
                    m_writeLog("VSAN configuration is changed, saving data", 0);
                }

            }
            catch (Exception excp)
            {
                // The method name is prefixed so the caller's message shows where the comparison
                // failed.
                throw new Exception(mInfo + excp.Message);
            }

            return doSave;
        }

        // VSAN related callback
        //
        private void button_vsan_commitChanges_Click(object sender, EventArgs e)
        {
            // Delegates to ssSaveEngineConfig with SAVE_VSAN_CONFIG; no precondition is checked in
            // this handler.
            ssSaveEngineConfig((uint)ENG_SAVE_TYPE.SAVE_VSAN_CONFIG);
        }

        private void button_vsan_cancelChanges_Click(object sender, EventArgs e)
        {
            // Refuses to cancel while a load or save is pending, so the rollback does not replace
            // m_vsanData underneath that request; it only logs the two flags.
            if (m_isLoadPending || m_isSavePending)
            {
                m_writeLog("Load/Save request in progress (" + m_isLoadPending + ", " + m_isSavePending + ")", 0);
                return;
            }
            m_writeLog("Rollback VSAN changes", 0);
            vsanConfig_rollbackOrigVsanData();
        }

        /// <summary>
        /// Enters VSAN edit mode. It repeats the lock, data, offline-config and pending switch/node
        /// checks of the sanity check, but not the option-on, fast-commit or engine-down checks.
        /// Any failed check returns early with the GUI unchanged.
        /// </summary>
        private void button_vsan_confOn_Click(object sender, EventArgs e)
        {
            if (!m_isEngLockedByMe)
            {
                MessageBox.Show("Please lock engine before attempting to modify VSAN config. To lock engine, go to [Engine Control] tab and press [Lock Engine] button.");
                return;
            }
            else if (m_vsanData == null)
            {
                MessageBox.Show("Please load vsan config first.");
                return;
            }
            else
            {
                // do a check
                //
                button_ECP_checkPending_Click(sender, e);
                if (m_isOfflineEngineAllConfigLoaded == false)
                {
                    string configType = "";
                    if (m_isOfflineEngineVsConfLoaded == false)
                    {
                        configType += "[VSAN]";
                    }
                    if (m_isOfflineEngineSwConfLoaded == false)
                    {
                        configType += "[SAN Switches]";
                    }
                    if (m_isOfflineEngineNdConfLoaded == false)
                    {
                        configType += "[SAN Nodes]";
                    }
                    MessageBox.Show("Not all offline engine configuration was loaded. Need to load config for " + configType + ". Please go to [Engine Control] tab, bring engine offline, then click [Load Engine Configurations] button.");
                    return;
                }
                else if ((m_outstdSaveFlags & 8u) > 0)
                {
                    MessageBox.Show("There're pending Switch changes not yet saved. Please go to [SAN Switches] to commit/cancel the changes prior to modify VSAN config.");
                    return;
                }
                else if ((m_outstdSaveFlags & ENG_SAVE_OUTSTD_NODE) > 0)
                {
                    MessageBox.Show("There're pending SAN Node changes not yet saved. Please go to [SAN Nodes] to commit/cancel the changes prior to modify VSAN config.");
                    return;
                }
            }

            // Clears the VSAN pending bit on entry without touching m_vsanData.
            m_outstdSaveFlags &= ~(1u);

            // can continue...
            button_vsan_confOn.BackColor = System.Drawing.SystemColors.Control;
            button_vsan_confOn.Enabled = false;
            // The on/off pair swaps state: the active button is greyed and disabled, and the other
            // turns yellow and enabled.
            vsanCommon_enableDisableVsanConfig(true);
            button_vsan_confOff.BackColor = Color.Yellow;
            button_vsan_confOff.Enabled = true;

            label_vsanConfOnOff.Text = "Config VSAN Option ON";
            m_isConfVsanOptionOn = true;

            // Refreshes the add/remove port and enable/disable VSAN buttons for the current
            // selection now that edit mode is on.
            vsanConfig_enableDiableCurrentConfButtons();
        }


        /// <summary>
        /// Leaving edit mode needs no checks. It clears m_isConfVsanOptionOn first, so later edits
        /// fail the sanity check, and then rolls back, losing any unsaved edits.
        /// </summary>
        private void button_vsan_confOff_Click(object sender, EventArgs e)
        {
            m_isConfVsanOptionOn = false;
            button_vsan_confOff.BackColor = SystemColors.Control;
            button_vsan_confOff.Enabled = false;
            vsanCommon_enableDisableVsanConfig(false);

            button_vsan_confOn.BackColor = Color.Yellow;
            button_vsan_confOn.Enabled = true;

            label_vsanConfOnOff.Text = "Config VSAN Option OFF";

            m_outstdSaveFlags &= ~(1u);

            vsanConfig_rollbackOrigVsanData();
        }

        /// <summary>
        /// Mirrors the checkbox state into m_forceSaveVsanConf.
        /// </summary>
        private void checkBox_vsan_forceSave_CheckedChanged(object sender, EventArgs e)
        {
            if (checkBox_vsan_forceSave.Checked)
            {
                m_forceSaveVsanConf = true;
            }
            else
            {
                m_forceSaveVsanConf = false;
            }
        }

        /// <summary>
        /// Acts only in edit mode, and a selection id above 0 counts as selected. The add/remove
        /// port buttons depend on whether the selected port's owner is the selected VSAN. If either
        /// id is 0, those two buttons keep their previous state.
        /// </summary>
        private void vsanConfig_enableDiableCurrentConfButtons()
        {
            if (m_isConfVsanOptionOn)
            {
                // enable add port and remove port if a port was already selected
                //
                if (selectedPortVsanOwner > 0 && selectedVsan > 0)
                {
                    if (selectedVsan == selectedPortVsanOwner)
                    {
                        // port is in the vsan, can only remove
                        button_vsanSw_addPort.Enabled = false;
                        button_vsanSw_removePort.Enabled = true;
                    }
                    else
                    {
                        // port is not in the vsan
                        button_vsanSw_addPort.Enabled = true;
                        button_vsanSw_removePort.Enabled = false;
                    }
                }

                // enable enableVsan and disableVsan if a vsan was selected
                //
                if (selectedVsan > 0)
                {
                    // m_vsanData must be non-null here. Every VSAN is scanned, and the one
                    // matching selectedVsan drives the buttons: m_isDisabled == 1 enables only the
                    // enable button.
                    for (int i = 0; i < m_vsanData.m_numVsans; i++)
                    {
                        SsVsan vsan = (SsVsan)m_vsanData.m_vsanDb[i];
                        if (vsan.m_vsanId == selectedVsan)
                        {
                            if (vsan.m_isDisabled == 1)
                            {
                                button_enableVsan.Enabled = true;
                                button_disableVsan.Enabled = false;
                            }
                            else
                            {
                                button_enableVsan.Enabled = false;
                                button_disableVsan.Enabled = true;
                            }
                        }
                    }
                }


            }
        }

        /// <summary>
        /// Sets the domain id of the selected switch in the selected VSAN. A failed validation
        /// breaks out silently with nothing changed, and an equal id changes nothing. A missing
        /// switch is created with that id and no modules. A new or changed id updates the display
        /// and sets bit 1u.
        /// </summary>
        private void button_vsanSw_setDomainId_Click(object sender, EventArgs e)
        {
            // sanity check, exit if fails
            if (!vsanConfig_sanityCheckForOfflineOp("set domain_id", sender, e)) return;

            System.Reflection.MethodBase methodInfo = System.Reflection.MethodBase.GetCurrentMethod();
            string mInfo = "(" + methodInfo.Name + ") >> ";


            bool lockTaken = false;
            try
            {
                m_vsanAccessLock.WaitOne();
                lockTaken = true;

                bool gotNewDomainId = false;
                // The text is parsed after the lock is taken, so non-numeric input throws into the
                // catch, which releases the mutex and shows the error.
                int newDomainId = Convert.ToInt32(textBox_vsanSw_domainId.Text);

                // selectedVsan 0 or selectedVsanSw -1 means nothing is selected. In that case
                // gotNewDomainId stays false and only the lock is released.
                if (selectedVsan != 0 &&
                    selectedVsanSw != -1 &&
                    m_vsanData != null)
                {
                    for (int i = 0; i < m_vsanData.m_vsanDb.Count; i++)
                    {
                        SsVsan vsan = (SsVsan)m_vsanData.m_vsanDb[i];
                        if (vsan.m_vsanId == selectedVsan)
                        {
                            // Find switch with the right swIdx
                            //
                            SsVsanSw vsanSw = null;
                            for (int j = 0; j < vsan.m_switches.Count; j++)
                            {
                                SsVsanSw v = (SsVsanSw)vsan.m_switches[j];
                                if (v.m_swIdx == selectedVsanSw)
                                {
                                    vsanSw = v;
                                    break;
                                }
                            }

                            // Validate DomainId
                            //
                            bool pass = vsanCommon_validateDomainId(vsan, (int)selectedVsan, selectedVsanSw, newDomainId);
                            // The break leaves the outer VSAN loop, so no other entry is tried
                            // after a rejected id.
                            if (!pass) break;

                            if (vsanSw != null)
                            {
                                // Found switch
                                int oldDomainId = (int)vsanSw.m_domainId;
                                if (oldDomainId == newDomainId)
                                {
                                    // domain_id not changed
                                    break;
                                }
                                else
                                {
                                    vsanSw.m_domainId = (uint)newDomainId;
                                    gotNewDomainId = true;
                                    break;
                                }
                            }
                            else
                            {
                                // VSAN exists, but switch doesn't within it
                                //
                                SsVsanSw newVbw = new SsVsanSw();
                                newVbw.m_domainId = (uint)newDomainId;
                                newVbw.m_mods.Clear();
                                newVbw.m_numMods = 0;
                                newVbw.m_swIdx = (uint)selectedVsanSw;

                                // if it needs to added, fill up switch mod and port count
                                //
                                SsVsanSw defaultVbw = vsanCommon_getAnyVsanSwBySwIdx(m_vsanData, (int)newVbw.m_swIdx);
                                // If no switch with this index exists in any VSAN, m_swModCnt and
                                // m_swModPortCnt keep their SsVsanSw defaults. m_swModPortCnt
                                // later bounds the port ranges in vsanConfig_addModPortsToVsan.
                                if (defaultVbw != null)
                                {
                                    newVbw.m_swModCnt = defaultVbw.m_swModCnt;
                                    newVbw.m_swModPortCnt = defaultVbw.m_swModPortCnt;
                                }
                                vsan.m_switches.Add(newVbw);
                                // m_numSwitches is bumped by hand because the loops in this file
                                // iterate the counter fields, not the list counts.
                                vsan.m_numSwitches++;
                                gotNewDomainId = true;
                                break;
                            }
                        }
                    }

                }

                if (gotNewDomainId)
                {
                    vsanCommon_changeDomainDisplay(newDomainId, (int)selectedVsan, selectedVsanSw);
                    m_outstdSaveFlags |= 1u;
                }

                m_vsanAccessLock.ReleaseMutex();
                lockTaken = false;
            }
            catch (Exception excp)
            {
                if (lockTaken)
                {
                    m_vsanAccessLock.ReleaseMutex();
                }
                MessageBox.Show("Set Domain_ID Error: " + excp.Message);
            }
        }

        private void button_vsanSwLc0_add_Click(object sender, EventArgs e)
        {
            // The eight add handlers differ only in linecard index 0-7 and source textbox. Each
            // passes the raw text, for example "0-3, 8", after the sanity check.
            if (!vsanConfig_sanityCheckForOfflineOp("lc0 add vsan port", sender, e)) return;

            vsanConfig_addModPortsToVsan(textBox_vsanSwLc0.Text, 0);
        }

        private void button_vsanSwLc1_add_Click(object sender, EventArgs e)
        {
            if (!vsanConfig_sanityCheckForOfflineOp("lc1 add vsan port", sender, e)) return;

            vsanConfig_addModPortsToVsan(textBox_vsanSwLc1.Text, 1);
        }

        private void button_vsanSwLc2_add_Click(object sender, EventArgs e)
        {
            if (!vsanConfig_sanityCheckForOfflineOp("lc2 add vsan port", sender, e)) return;

            vsanConfig_addModPortsToVsan(textBox_vsanSwLc2.Text, 2);
        }

        private void button_vsanSwLc3_add_Click(object sender, EventArgs e)
        {
            if (!vsanConfig_sanityCheckForOfflineOp("lc3 add vsan port", sender, e)) return;

            vsanConfig_addModPortsToVsan(textBox_vsanSwLc3.Text, 3);
        }

        private void button_vsanSwLc4_add_Click(object sender, EventArgs e)
        {
            if (!vsanConfig_sanityCheckForOfflineOp("lc4 add vsan port", sender, e)) return;

            vsanConfig_addModPortsToVsan(textBox_vsanSwLc4.Text, 4);
        }


        private void button_vsanSwLc5_add_Click(object sender, EventArgs e)
        {
            if (!vsanConfig_sanityCheckForOfflineOp("lc5 add vsan port", sender, e)) return;

            vsanConfig_addModPortsToVsan(textBox_vsanSwLc5.Text, 5);
        }

        private void button_vsanSwLc6_add_Click(object sender, EventArgs e)
        {
            if (!vsanConfig_sanityCheckForOfflineOp("lc6 add vsan port", sender, e)) return;

            vsanConfig_addModPortsToVsan(textBox_vsanSwLc6.Text, 6);
        }

        private void button_vsanSwLc7_add_Click(object sender, EventArgs e)
        {
            if (!vsanConfig_sanityCheckForOfflineOp("lc7 add vsan port", sender, e)) return;

            vsanConfig_addModPortsToVsan(textBox_vsanSwLc7.Text, 7);
        }


        private void button_vsanSwLc0_remove_Click(object sender, EventArgs e)
        {
            // The eight remove handlers mirror the add handlers, sending the same textbox text to
            // vsanConfig_removeModPortsFromVsan.
            if (!vsanConfig_sanityCheckForOfflineOp("lc0 delete vsan port", sender, e)) return;

            vsanConfig_removeModPortsFromVsan(textBox_vsanSwLc0.Text, 0);
        }

        private void button_vsanSwLc1_remove_Click(object sender, EventArgs e)
        {
            if (!vsanConfig_sanityCheckForOfflineOp("lc1 delete vsan port", sender, e)) return;

            vsanConfig_removeModPortsFromVsan(textBox_vsanSwLc1.Text, 1);
        }

        private void button_vsanSwLc2_remove_Click(object sender, EventArgs e)
        {
            if (!vsanConfig_sanityCheckForOfflineOp("lc2 delete vsan port", sender, e)) return;

            vsanConfig_removeModPortsFromVsan(textBox_vsanSwLc2.Text, 2);
        }

        private void button_vsanSwLc3_remove_Click(object sender, EventArgs e)
        {
            if (!vsanConfig_sanityCheckForOfflineOp("lc3 delete vsan port", sender, e)) return;

            vsanConfig_removeModPortsFromVsan(textBox_vsanSwLc3.Text, 3);
        }

        private void button_vsanSwLc4_remove_Click(object sender, EventArgs e)
        {
            if (!vsanConfig_sanityCheckForOfflineOp("lc4 delete vsan port", sender, e)) return;

            vsanConfig_removeModPortsFromVsan(textBox_vsanSwLc4.Text, 4);
        }

        private void button_vsanSwLc5_remove_Click(object sender, EventArgs e)
        {
            if (!vsanConfig_sanityCheckForOfflineOp("lc5 delete vsan port", sender, e)) return;

            vsanConfig_removeModPortsFromVsan(textBox_vsanSwLc5.Text, 5);
        }

        private void button_vsanSwLc6_remove_Click(object sender, EventArgs e)
        {
            if (!vsanConfig_sanityCheckForOfflineOp("lc6 delete vsan port", sender, e)) return;

            vsanConfig_removeModPortsFromVsan(textBox_vsanSwLc6.Text, 6);
        }

        private void button_vsanSwLc7_remove_Click(object sender, EventArgs e)
        {
            if (!vsanConfig_sanityCheckForOfflineOp("lc7 delete vsan port", sender, e)) return;

            vsanConfig_removeModPortsFromVsan(textBox_vsanSwLc7.Text, 7);
        }

        /// <summary>
        /// Adds the single port picked in the GUI. The port must be 0-63 and the linecard 0-7,
        /// matching the modIdx * 64 layout used for the port panels.
        /// </summary>
        private void button_vsanSw_addPort_Click(object sender, EventArgs e)
        {
            // sanity check, exit if fails
            if (!vsanConfig_sanityCheckForOfflineOp("add port to vsan", sender, e)) return;

            // Sanity check
            if (selectedVsanSwLcPort < 0 || selectedVsanSwLcPort >= 64)
            {
                MessageBox.Show("There was no port selected!");
                return;
            }
            if (selectedVsanSwLc < 0 || selectedVsanSwLc >= 8)
            {
                MessageBox.Show("There was no linecard selected!");
                return;
            }

            // Linecard index is 'selectedVsanSwLc'
            // Convert port# to string as 'addInputStr'
            string addInputStr = selectedVsanSwLcPort.ToString();

            // Passing the port number as a string sends it through the same range parser as typed
            // input, so port 17 becomes "17", parsed as 17-17.
            vsanConfig_addModPortsToVsan(addInputStr, selectedVsanSwLc);
        }

        private void button_vsanSw_removePort_Click(object sender, EventArgs e)
        {
            // sanity check, exit if fails
            if (!vsanConfig_sanityCheckForOfflineOp("remove port from vsan", sender, e)) return;

            // Uses the same bounds as the add handler before sending the single port to the remove
            // routine.
            if (selectedVsanSwLcPort < 0 || selectedVsanSwLcPort >= 64)
            {
                MessageBox.Show("There was no port selected!");
                return;
            }

            if (selectedVsanSwLc < 0 || selectedVsanSwLc >= 8)
            {
                MessageBox.Show("There was no linecard selected!");
                return;
            }

            // Linecard index is 'selectedVsanSwLc'
            // Convert port# to string as 'delInputStr'
            string delInputStr = selectedVsanSwLcPort.ToString();

            vsanConfig_removeModPortsFromVsan(delInputStr, selectedVsanSwLc);
        }

        /// <summary>
        /// Removes the first port whose m_portIdx matches and resyncs m_numPorts from the list. If
        /// no port matches, nothing changes, and an emptied module stays in the switch.
        /// </summary>
        private void vsanConfig_removeVsanPortByIdx(SsVsanSwMod mod, int portIdx)
        {
            for (int i = 0; i < mod.m_ports.Count; i++)
            {
                SsVsanSwModPort port = (SsVsanSwModPort)mod.m_ports[i];
                if (port.m_portIdx == portIdx)
                {
                    mod.m_ports.Remove(port);
                    mod.m_numPorts = (uint)mod.m_ports.Count;
                    break;
                }
            }
        }

        /// <summary>
        /// Moves ports on linecard modIdx of the selected switch from whatever VSAN owns them into
        /// the selected VSAN. The VSAN and switch must exist and the domain id must be 1-239. A
        /// missing module is created, copying m_isFcoe from the same module in VSAN 1. Ports
        /// already in the target are skipped, and every error releases the mutex and is shown in a
        /// message box.
        /// </summary>
        private void vsanConfig_addModPortsToVsan(string inputStr, int modIdx)
        {
            System.Reflection.MethodBase methodInfo = System.Reflection.MethodBase.GetCurrentMethod();
            string mInfo = "(" + methodInfo.Name + ") >> ";

            bool lockTaken = false;

            bool confChanged = false;
            try
            {
                // input format is 1-2,3-5
                //
                m_vsanAccessLock.WaitOne();
                lockTaken = true;

                // Get handle on VSAN we configured
                SsVsan vsan = vsanCommon_getVsanByVsanId(m_vsanData, (int)selectedVsan);
                if (vsan == null)
                {
                    throw new Exception("Unable to locate vsan " + selectedVsan);
                }

                SsVsanSw currentVsanSw = vsanCommon_getVsanSwByIdx(vsan, selectedVsanSw);
                if (currentVsanSw == null)
                {
                    throw new Exception("Unable to locate vsan " + selectedVsan + " switch[" + selectedVsanSw + "]. Please check if switch Domain_ID is set.");
                }

                // Ensure switch Domain_ID is already set
                //
                if (currentVsanSw.m_domainId <= 0 ||
                    currentVsanSw.m_domainId > 239)
                {
                    throw new Exception("Please set switch Domain_ID before adding ports.");
                }

                // Find the linecard ModIdx in the vsan
                //
                SsVsanSwMod currentVsanSwMod = vsanCommon_getVsanSwModByIdx(currentVsanSw, modIdx);
                if (currentVsanSwMod == null)
                {
                    // Find default VSAN and get existing module for IsFcoe value.
                    SsVsan defaultVsan = vsanCommon_getVsanByVsanId(m_vsanData, 1);

                    // VSAN 1 serves as the template for a new module. If it lacks this switch or
                    // module, the add fails before any module is created or port moved.
                    if (defaultVsan == null)
                        throw new Exception("Unable to locate default vsan " + 1);

                    SsVsanSw defaultVsanSw = vsanCommon_getVsanSwByIdx(defaultVsan, selectedVsanSw);
                    if (defaultVsanSw == null)
                    {
                        throw new Exception("Unable to locate vsan " + 1 + " switch[" + selectedVsanSw + "]");
                    }

                    SsVsanSwMod defaultVsanSwMod = vsanCommon_getVsanSwModByIdx(defaultVsanSw, modIdx);
                    if (defaultVsanSwMod == null)
                    {
                        throw new Exception("Unable to locate vsan " + 1 + " switch[" + selectedVsanSw + "] module[" + modIdx + "]");
                    }

                    //Create a new module
                    currentVsanSwMod = new SsVsanSwMod();
                    currentVsanSwMod.m_isFcoe = defaultVsanSwMod.m_isFcoe;
                    currentVsanSwMod.m_modIdx = (uint)modIdx;
                    currentVsanSwMod.m_numPorts = 0;
                    currentVsanSwMod.m_ports.Clear();

                    // Add module to vsan SW
                    currentVsanSw.m_mods.Add(currentVsanSwMod);
                    currentVsanSw.m_numMods = (uint)currentVsanSw.m_mods.Count;
                }

                //
                // Parse VSAN port Pool apart: PLEASE ENSURE ALL PORTS BELONG TO [CURRENT] VSAN!
                //
                string[] arraySeperatedByComma = inputStr.Split(",".ToCharArray());
                foreach (string s_comma in arraySeperatedByComma)
                {
                    string s_comma_trim = SsConst.ssRemoveWhiteSpaces(s_comma);

                    if (s_comma_trim.Length == 0) //continue if blank
                        continue;

                    string[] arraySeperatedByDash = s_comma_trim.Split("-".ToCharArray());

                    int min_port = -1;
                    int max_port = -1;

                    if (arraySeperatedByDash.Length == 1)
                    {
                        min_port = Convert.ToInt32(arraySeperatedByDash[0]);
                        max_port = min_port;
                    }

                    if (arraySeperatedByDash.Length == 2)
                    {
                        min_port = Convert.ToInt32(arraySeperatedByDash[0]);
                        max_port = Convert.ToInt32(arraySeperatedByDash[1]);
                    }

                    // The range is checked against the switch's m_swModPortCnt; an empty string
                    // means valid, and any other message aborts.
                    string errMsg = vsanCommon_validatePortRange(min_port, max_port, (int)currentVsanSw.m_swModPortCnt);
                    if (errMsg != "")
                    {
                        // invalid port range
                        //
                        throw new Exception(errMsg);
                    }

                    // Let's get port list array
                    for (int i = min_port; i < max_port + 1; i++)
                    {
                        // check if port belongs to other vsans
                        //
                        SsVsan ownedVsan = vsanCommon_getPortVsanOwner(selectedVsanSw, modIdx, i);
                        // Every port must have an owner, or the add aborts. A port already owned
                        // by the target VSAN is left as it is and does not set confChanged.
                        if (ownedVsan == null)
                        {
                            // this should not happen
                            //
                            throw new Exception("Port " + i + " doesn't belong to any VSAN.");
                        }

                        if (ownedVsan.m_vsanId != vsan.m_vsanId)
                        {
                            // find module from the owner vsan and remove this port
                            //
                            SsVsanSw ownedVsanSw = vsanCommon_getVsanSwByIdx(ownedVsan, selectedVsanSw);
                            if (ownedVsanSw == null)
                            {
                                // something is wrong
                                //
                                throw new Exception("Unable to find switch for port " + i + " from owner VSAN " + ownedVsan.m_vsanId);
                            }

                            SsVsanSwMod ownedVsanSwMod = vsanCommon_getVsanSwModByIdx(ownedVsanSw, modIdx);
                            if (ownedVsanSwMod == null)
                            {
                                // something is wrong
                                //
                                throw new Exception("Unable to find module for port " + i + " from owner VSAN " + ownedVsan.m_vsanId +
                                                    " switch[" + selectedVsanSw + "]");
                            }

                            // The port is removed from its owner's module before the new entry is
                            // added, so it never sits in two VSANs. The new port starts with an
                            // empty LEP list instead of carrying the old one.
                            vsanConfig_removeVsanPortByIdx(ownedVsanSwMod, i);

                            SsVsanSwModPort port = new SsVsanSwModPort();
                            port.m_leps.Clear();
                            port.m_numLeps = 0;
                            port.m_portIdx = (uint)i;

                            // add port to SW module
                            currentVsanSwMod.m_ports.Add(port);
                            currentVsanSwMod.m_numPorts = (uint)currentVsanSwMod.m_ports.Count;

                            confChanged = true;

                            // Turn back port color to yellow (more changes in the future)
                            int phyIdx = modIdx * 64 + i;
                            int guiIdx = vsanSwPortPhy2Gui[phyIdx];
                            Panel savePortObj = (Panel)vsanSwPortArray[guiIdx];
                            savePortObj.BackColor = Color.Yellow;
                        }
                    }
                }

                // The pending bit is set only when at least one port actually moved; re-adding
                // ports that are already in the VSAN leaves the flags alone.
                if (confChanged)
                {
                    m_outstdSaveFlags |= 1u;
                }

                m_vsanAccessLock.ReleaseMutex();
                lockTaken = false;
            }
            catch (Exception excp)
            {
                if (lockTaken)
                {
                    m_vsanAccessLock.ReleaseMutex();
                }
                MessageBox.Show("Error on Adding Linecard Ports to VSAN: " + excp.Message);
            }
        }
    }
}
