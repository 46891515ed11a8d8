/*
 * Holds the VSAN configuration handlers, button-state helpers, logging and engine-notification
 * code of the engine control panel form. The VSAN handlers validate and change the in-memory VSAN
 * database m_vsanData only while holding m_vsanAccessLock, and each successful change sets bit 0
 * of m_outstdSaveFlags. Ports taken from a VSAN, or from a removed VSAN, are handed back to the
 * default VSAN 1 on the same switch and module index. Engine-state notifications drive the Lock,
 * Unlock, Load, Run, Stop and Pause buttons through the _ssEnableButton helpers. Command
 * completions are routed by command code to the matching completion routine, with or without a
 * data buffer.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Net.Sockets;
using System.Reflection;

using SimSANs_v4_Common;


namespace IxmeLin
{
    public partial class SsConsoleEngCtrlPanel : Form
    {
        //
        // ButtonActions and Callback routines
        //

        private void vsanConfig_removeModPortsFromVsan(String inputStr, int modIdx)
        {
            // Moves the ports listed in inputStr on module modIdx of the selected switch from the
            // selected VSAN to the default VSAN 1, and paints their panels Aquamarine. inputStr is
            // a comma-separated list of single ports or from-to ranges; for example "3, 5-7" moves
            // ports 3, 5, 6 and 7. Every failure ends as a message box; nothing is thrown to the
            // caller.
            MethodBase currentMethod = MethodBase.GetCurrentMethod();
            string currentMethodName = currentMethod.Name;
            String heading = "(" + currentMethodName + ") >> ";
            // isMutexLocked records whether this call holds m_vsanAccessLock, so the catch block
            // releases it only when it was taken; releasing a Mutex that the thread does not own
            // throws.
            bool isMutexLocked = false;
            bool isPortsRemoved = false;

            try
            {
                // Everything up to the ReleaseMutex at the end of the try block runs while holding
                // this lock, and that includes the GUI panel updates.
                m_vsanAccessLock.WaitOne();
                isMutexLocked = true;

                SsVsan vsanTemp;
                // Logs each VSAN's m_vsanIdx at severity 0 before any change; the loop only reads.
                for (int i = 0; i < m_vsanData.m_vsanDb.Count; i++)
                {
                    vsanTemp = (SsVsan)m_vsanData.m_vsanDb[i];
                    m_writeLog("VSAN index " + vsanTemp.m_vsanIdx, 0);
                }

                SsVsan targetVsan;
                // selectedVsan is a VSAN id, not a list position, and a null result is reported as
                // not found.
                targetVsan = this.vsanCommon_getVsanByVsanId(m_vsanData, (int)this.selectedVsan);
                if (targetVsan == null)
                {
                    throw new Exception("Unable to locate vsan " + this.selectedVsan);
                }

                // VSAN 1 is the default VSAN that receives the removed ports, so it cannot give
                // ports away itself.
                if (targetVsan.m_vsanId == 1)
                {
                    throw new Exception("Cannot remove ports from VSAN 1, the default VSAN.");
                }

                // get my vsan sw
                SsVsanSw targetVsanSw = this.vsanCommon_getVsanSwByIdx(targetVsan, selectedVsanSw);
                if (targetVsanSw == null)
                {
                    throw new Exception("Unable to locate vsan " + this.selectedVsan + " switch[" + this.selectedVsanSw + "]");
                }

                SsVsanSwMod targetVsanMod, defVsanMod;
                // get my vsan mod
                targetVsanMod = this.vsanCommon_getVsanSwModByIdx(targetVsanSw, modIdx);
                if (targetVsanMod == null)
                {
                    throw new Exception("Unable to locate vsan " + this.selectedVsan + " switch[" + this.selectedVsanSw + "] module[" + modIdx + "]");
                }

                // get default vsan
                SsVsan defVsan;
                // The default VSAN's switch and module are looked up with the same selectedVsanSw
                // and modIdx as the target. A moved port therefore keeps its switch, module and
                // port number and only changes VSAN.
                defVsan = this.vsanCommon_getVsanByVsanId(m_vsanData, 1);
                if (defVsan == null)
                {
                    throw new Exception("Unable to locate default vsan " + 1);
                }

                // get default vsan sw
                SsVsanSw defVsanSw = this.vsanCommon_getVsanSwByIdx(defVsan, selectedVsanSw);
                if (defVsanSw == null)
                {
                    throw new Exception("Unable to locate vsan " + 1 + " switch[" + this.selectedVsanSw + "]");
                }

                // get default vsan mod
                defVsanMod = this.vsanCommon_getVsanSwModByIdx(defVsanSw, modIdx);
                if (defVsanMod == null)
                {
                    throw new Exception("Unable to locate vsan " + 1 + " switch[" + this.selectedVsanSw + "] module[" + modIdx + "]");
                }

                // process inputString
                foreach (String rangeToken in inputStr.Split(",".ToCharArray()))
                {
                    // Whitespace is stripped from each comma-separated token, and empty tokens,
                    // such as the one after a trailing comma, are skipped.
                    String orgToken = SsConst.ssRemoveWhiteSpaces(rangeToken);
                    if (orgToken.Length == 0)
                    {
                        continue;
                    }

                    // convert to numbers
                    String[] fromToStr;
                    int fromNum, toNum;
                    // "5-7" gives 5 and 7, and "4" gives 4 and 4. Any other number of parts leaves
                    // both values at -1, and vsanCommon_validatePortRange decides about them.
                    // Convert.ToInt32 throws on non-numeric text, which ends the call through the
                    // catch block.
                    fromToStr = orgToken.Split("-".ToCharArray());
                    fromNum = toNum = -1;
                    if (fromToStr.Length == 1)
                    {
                        fromNum = Convert.ToInt32(fromToStr[0]);
                        toNum = fromNum;
                    }
                    if (fromToStr.Length == 2)
                    {
                        fromNum = Convert.ToInt32(fromToStr[0]);
                        toNum = Convert.ToInt32(fromToStr[1]);
                    }

                    // sanity check for validity of port numbers
                    String errStr = vsanCommon_validatePortRange(fromNum, toNum, (int)targetVsanSw.m_swModPortCnt);
                    if (errStr != "")
                    {
                        throw new Exception(errStr);
                    }

                    //
                    // from here no error is expected, and we'll make changes to cfg
                    //
                    for (int portIdx = fromNum; portIdx < toNum + 1; portIdx++)
                    {
                        //check who owns this port
                        SsVsan portOwner;
                        // Each port from fromNum to toNum inclusive is checked. A port with no
                        // owner stops the whole call. A port owned by a different VSAN is skipped
                        // silently, so a range may cover ports of several VSANs and move only
                        // those of the target.
                        portOwner = vsanCommon_getPortVsanOwner(selectedVsanSw, modIdx, portIdx);
                        if (portOwner == null)
                        {
                            throw new Exception("Port " + portIdx + " doesn't belong to any VSAN.");
                        }

                        if (portOwner.m_vsanId != targetVsan.m_vsanId)
                        {
                            // this port doesn't belong to targetVsan
                            continue;
                        }

                        // remove port
                        vsanConfig_removeVsanPortByIdx(targetVsanMod, portIdx);

                        // add port
                        SsVsanSwModPort newPort;
                        // The port goes to the default module as a new entry with no LEPs,
                        // appended at the end of m_ports, and m_numPorts is kept equal to the list
                        // count.
                        newPort = new SsVsanSwModPort();
                        newPort.m_leps.Clear();
                        newPort.m_numLeps = 0;
                        newPort.m_portIdx = (uint)portIdx;
                        defVsanMod.m_ports.Add(newPort);
                        defVsanMod.m_numPorts = (uint)defVsanMod.m_ports.Count;

                        // to notify outer environment of change
                        isPortsRemoved = true;

                        // map correct idx to vsan sw port
                        // m_vsanSwPortArray[i*64+j]: i: moduleIdx, j: portIdx
                        int recalcPortIdx = modIdx * 64 + portIdx;
                        //
                        int correctVsanSwPortArrayIdx = this.vsanSwPortPhy2Gui[recalcPortIdx];

                        //update the backColor to AQUAMARINE
                        Panel aSwPort = (Panel)this.vsanSwPortArray[correctVsanSwPortArrayIdx];
                        // The physical index modIdx*64+portIdx is translated through
                        // vsanSwPortPhy2Gui to find the panel in vsanSwPortArray. For example,
                        // module 2 and port 5 give 133 before mapping.
                        aSwPort.BackColor = System.Drawing.Color.Aquamarine; // Aquamarine
                    }
                }

                if (isPortsRemoved)
                {
                    // Bit 0 of m_outstdSaveFlags is set only if at least one port moved. A list
                    // that matches only ports of other VSANs leaves the flags unchanged.
                    m_outstdSaveFlags |= 0x1;
                }

                // exit critical section
                m_vsanAccessLock.ReleaseMutex();
                // The flag is cleared right after the release, so an exception cannot cause the
                // catch block to release a second time.
                isMutexLocked = false;
            }
            catch (Exception exc)
            {
                // make sure to exit critical section
                if (isMutexLocked)
                {
                    m_vsanAccessLock.ReleaseMutex();
                }
                MessageBox.Show("Error on Removing Linecard Ports from VSAN: " + exc.Message);
            }
        }


        /// <summary>
        /// Marks the selected VSAN as disabled in m_vsanData, prefixes its tree node with "x" and
        /// swaps the enable and disable buttons. Any refusal is shown as a message box.
        /// </summary>
        private void button_disableVsan_Click(object sender, EventArgs e)
        {
            // The offline-operation check runs before the lock is taken; when it returns false the
            // handler ends without touching data or the lock.
            if (vsanConfig_sanityCheckForOfflineOp("disable vsan", sender, e) == false)
            {
                return;
            }

            MethodBase currentMethod = MethodBase.GetCurrentMethod();
            string currentMethodName = currentMethod.Name;
            String heading = "(" + currentMethodName + ") >> ";
            bool isMutexLocked = false;
            bool isVsanChanged = false;

            try
            {
                m_vsanAccessLock.WaitOne();
                isMutexLocked = true;

                // get Vsan
                SsVsan targetVsan;
                targetVsan = this.vsanCommon_getVsanByVsanId(m_vsanData, (int)this.selectedVsan);
                if (targetVsan == null)
                {
                    throw new Exception("Unable to locate vsan " + this.selectedVsan);
                }

                // get vsan node
                SsVsanNode branchNode = this.vsanCommon_getVsanNodeByVsanId((int)this.selectedVsan);
                // The tree node is looked up by the same VSAN id. A missing node stops the handler
                // before m_isDisabled changes.
                if (branchNode == null)
                {
                    throw new Exception("Node for VSAN " + this.selectedVsan + " not selected!");
                }

                // m_isDisabled holds 1 for disabled and 0 for enabled. Disabling an already
                // disabled VSAN throws, so the data, the GUI and the save flag stay as they were.
                if (targetVsan.m_isDisabled == 1)
                {
                    throw new Exception("VSAN " + targetVsan.m_vsanId + " already disabled!");
                }

                // change targetVsan's status
                targetVsan.m_isDisabled = 1;
                // change My GUI appearance
                branchNode.Text = "x VSAN[" + targetVsan.m_vsanIdx + "] " + targetVsan.m_vsanId;
                // After this only the opposite action is available: Disable is greyed out and
                // Enable is offered.
                button_disableVsan.Enabled = false;
                button_enableVsan.Enabled = true;

                // to notify outer environment of change
                isVsanChanged = true;

                if (isVsanChanged)
                {
                    // Sets bit 0 of m_outstdSaveFlags to record that m_vsanData changed.
                    m_outstdSaveFlags |= 0x1;
                }


                // exit critical section
                m_vsanAccessLock.ReleaseMutex();
                isMutexLocked = false;
            }
            catch (Exception exc)
            {
                // make sure to exit critical section
                if (isMutexLocked)
                {
                    m_vsanAccessLock.ReleaseMutex();
                }
                MessageBox.Show("Error on Disabling VSAN: " + exc.Message);
            }

        }

        /// <summary>
        /// Does the reverse of button_disableVsan_Click. It sets m_isDisabled to 0, gives the tree
        /// node the "o" prefix and offers only Disable afterwards.
        /// </summary>
        private void button_enableVsan_Click(object sender, EventArgs e)
        {
            if (vsanConfig_sanityCheckForOfflineOp("enable vsan", sender, e) == false)
            {
                return;
            }

            MethodBase currentMethod = MethodBase.GetCurrentMethod();
            string currentMethodName = currentMethod.Name;
            String heading = "(" + currentMethodName + ") >> ";
            bool isMutexLocked = false;
            bool isVsanChanged = false;

            try
            {
                m_vsanAccessLock.WaitOne();
                isMutexLocked = true;

                // get Vsan
                SsVsan targetVsan;
                targetVsan = this.vsanCommon_getVsanByVsanId(m_vsanData, (int)this.selectedVsan);
                if (targetVsan == null)
                {
                    throw new Exception("Unable to locate vsan " + this.selectedVsan);
                }

                // get vsan node
                SsVsanNode branchNode = this.vsanCommon_getVsanNodeByVsanId((int)this.selectedVsan);
                if (branchNode == null)
                {
                    throw new Exception("Node for VSAN " + this.selectedVsan + " not selected!");
                }

                // Enabling a VSAN that is already enabled throws before any change, so no flag is
                // set.
                if (targetVsan.m_isDisabled == 0)
                {
                    throw new Exception("VSAN " + targetVsan.m_vsanId + " already enabled!");
                }

                // change targetVsan's status
                targetVsan.m_isDisabled = 0;
                // change My GUI appearance
                branchNode.Text = "o VSAN[" + targetVsan.m_vsanIdx + "] " + targetVsan.m_vsanId;
                button_disableVsan.Enabled = true;
                button_enableVsan.Enabled = false;

                // to notify outer environment of change
                isVsanChanged = true;

                if (isVsanChanged)
                {
                    m_outstdSaveFlags |= 0x1;
                }

                // exit critical section
                m_vsanAccessLock.ReleaseMutex();
                isMutexLocked = false;
            }
            catch (Exception exc)
            {
                // make sure to exit critical section
                if (isMutexLocked)
                {
                    m_vsanAccessLock.ReleaseMutex();
                }
                MessageBox.Show("Error on Enabling VSAN: " + exc.Message);
            }
        }

        /// <summary>
        /// Removes the selected VSAN from m_vsanData. First every one of its ports is handed to the
        /// default VSAN 1, then the remaining VSAN indexes are closed up and the VSAN list is
        /// reloaded. VSAN 1 itself cannot be removed.
        /// </summary>
        private void button_removeVsan_Click(object sender, EventArgs e)
        {
            if (vsanConfig_sanityCheckForOfflineOp("remove vsan", sender, e) == false)
            {
                return;
            }

            MethodBase currentMethod = MethodBase.GetCurrentMethod();
            string currentMethodName = currentMethod.Name;
            String heading = "(" + currentMethodName + ") >> ";
            bool isMutexLocked = false;
            bool isVsanChanged = false;

            try
            {
                m_vsanAccessLock.WaitOne();
                isMutexLocked = true;

                // get Vsan
                SsVsan targetVsan;
                targetVsan = this.vsanCommon_getVsanByVsanId(m_vsanData, (int)this.selectedVsan);
                if (targetVsan == null)
                {
                    throw new Exception("Unable to locate vsan " + this.selectedVsan);
                }

                if (targetVsan.m_vsanId == 1)
                {
                    throw new Exception("Cannot remove VSAN 1, the default VSAN!");
                }

                // vsanCommon_initVsanGui runs under the lock, after the VSAN 1 check and before
                // any data is changed.
                vsanCommon_initVsanGui();


                // Before removing port, reset ports
                // get default vsan
                SsVsan defVsan;
                // VSAN 1 must exist because it receives every port of the removed VSAN.
                defVsan = this.vsanCommon_getVsanByVsanId(m_vsanData, 1);
                if (defVsan == null)
                {
                    throw new Exception("Unable to locate default vsan " + 1);
                }
                //
                // Walk thru switches
                //
                for (int tVsanSwIdx = 0; tVsanSwIdx < targetVsan.m_switches.Count; tVsanSwIdx++)
                {
                    // get my vsan sw
                    SsVsanSw targetVsanSw = (SsVsanSw)targetVsan.m_switches[tVsanSwIdx];

                    // get default vsan sw
                    SsVsanSw defVsanSw = this.vsanCommon_getVsanSwByIdx(defVsan, (int)targetVsanSw.m_swIdx);
                    // Each switch of the target is matched in the default VSAN by its m_swIdx, and
                    // each module by its m_modIdx, not by list position. A missing match throws
                    // partway through the walk.
                    if (defVsanSw == null)
                    {
                        throw new Exception("Unable to locate vsan " + 1 + " switch[" + targetVsanSw.m_swIdx + "]");
                    }

                    //
                    // Walk thru mods
                    //
                    for (int tVsanModIdx = 0; tVsanModIdx < targetVsanSw.m_mods.Count; tVsanModIdx++)
                    {
                        // get my vsan mod
                        SsVsanSwMod targetVsanMod = (SsVsanSwMod)targetVsanSw.m_mods[tVsanModIdx];

                        // get default vsan mod
                        SsVsanSwMod defVsanMod = this.vsanCommon_getVsanSwModByIdx(defVsanSw, (int)targetVsanMod.m_modIdx);
                        if (defVsanMod == null)
                        {
                            throw new Exception("Unable to locate vsan " + 1 + " switch[" + targetVsanSw.m_swIdx +
                                                "] module[" + targetVsanMod.m_modIdx + "]");
                        }
                        //
                        // Walk thru ports
                        //
                        for (int portIdx = 0; portIdx < targetVsanMod.m_ports.Count; portIdx++)
                        {
                            //
                            // from here no error is expected, and we'll make changes to cfg
                            //
                            SsVsanSwModPort targetPort = (SsVsanSwModPort)targetVsanMod.m_ports[portIdx];

                            // add port
                            SsVsanSwModPort newPort;
                            // Each port of the target module is copied by m_portIdx into the
                            // matching default module as a new port with no LEPs. The target's own
                            // lists are left as they are, because the whole SsVsan is dropped from
                            // the database below.
                            newPort = new SsVsanSwModPort();
                            newPort.m_leps.Clear();
                            newPort.m_numLeps = 0;
                            newPort.m_portIdx = (uint)targetPort.m_portIdx;
                            defVsanMod.m_ports.Add(newPort);
                            defVsanMod.m_numPorts = (uint)defVsanMod.m_ports.Count;
                        }
                    }
                }

                // m_vsanIdx values are kept contiguous. With indexes 0, 1, 2 and 3, removing index
                // 1 turns 2 into 1 and 3 into 2, while 0 stays as it is.
                int removedVsanIdx = (int)targetVsan.m_vsanIdx;
                m_vsanData.m_vsanDb.Remove(targetVsan);
                m_vsanData.m_numVsans = (UInt32)m_vsanData.m_vsanDb.Count;
                //
                for (int vsanIdx = 0; vsanIdx < m_vsanData.m_vsanDb.Count; vsanIdx++)
                {
                    SsVsan visitVsan = (SsVsan)m_vsanData.m_vsanDb[vsanIdx];
                    this.m_writeLog("thisVsan idx " + visitVsan.m_vsanIdx + ", removed vsan idx " + removedVsanIdx,0);
                    // Only VSANs above the removed index shift down. The list is walked after the
                    // Remove, so the removed VSAN itself is never visited.
                    if (visitVsan.m_vsanIdx > removedVsanIdx)
                    {
                        visitVsan.m_vsanIdx--;
                    }
                }


                // Reload VSAN list
                vsanLoad_loadVsanList(m_vsanData);


                // to notify outer environment of change
                isVsanChanged = true;

                if (isVsanChanged)
                {
                    m_outstdSaveFlags |= 0x1;
                }


                // exit critical section
                m_vsanAccessLock.ReleaseMutex();
                isMutexLocked = false;

                // This message is shown after the lock is released, so the modal box does not
                // block other users of m_vsanAccessLock.
                MessageBox.Show("Please click [Turn ON] button to enable config VSAN option, then click [Commit VSAN Changes] button to remove the VSAN from engine configuration file.");
            }
            catch (Exception exc)
            {
                // make sure to exit critical section
                if (isMutexLocked)
                {
                    m_vsanAccessLock.ReleaseMutex();
                }
                MessageBox.Show("Error on Removing VSAN: " + exc.Message);
            }
        }

        /// <summary>
        /// Creates a new VSAN from the ids typed in textBox_vsanId and textBox_vlanId and appends
        /// it to m_vsanData. It has no switches yet, and it takes over the default VSAN's
        /// m_vsanIdx.
        /// </summary>
        private void button_addNewVsan_Click(object sender, EventArgs e)
        {
            if (vsanConfig_sanityCheckForOfflineOp("add new vsan", sender, e) == false)
            {
                return;
            }

            MethodBase currentMethod = MethodBase.GetCurrentMethod();
            string currentMethodName = currentMethod.Name;
            String heading = "(" + currentMethodName + ") >> ";
            bool isMutexLocked = false;
            bool isVsanChanged = false;

            try
            {
                // Both ids are parsed before the lock is taken. Non-numeric text throws here while
                // isMutexLocked is still false, so the catch block only shows the message.
                int targetVsanId = Convert.ToInt32(textBox_vsanId.Text);
                int targetVlanId = Convert.ToInt32(textBox_vlanId.Text);

                m_vsanAccessLock.WaitOne();
                isMutexLocked = true;

                /* Valid VSAN Id and VLAN Id */
                if (vsanCommon_validateVsanVlanId(m_vsanData, targetVsanId, targetVlanId))
                {
                    // This block runs only when vsanCommon_validateVsanVlanId returns true.
                    // Otherwise nothing is added, no flag is set and no message box is shown by
                    // this handler.
                    SsVsan defaultVsan = vsanCommon_getVsanByVsanId(m_vsanData, 1);
                    if (defaultVsan == null)
                    {
                        throw new Exception("Unable to locate default VSAN 1");
                    }

                    // create new vsan
                    SsVsan newVsan = new SsVsan();
                    // default number of switches supported by engine 
                    newVsan.m_engSwCnt = defaultVsan.m_engSwCnt;
                    // The new VSAN starts enabled and has no switches; only m_engSwCnt is copied
                    // from the default VSAN.
                    newVsan.m_isDisabled = 0;
                    newVsan.m_numSwitches = 0;
                    newVsan.m_switches.Clear();
                    newVsan.m_vsanId = (uint)targetVsanId;
                    newVsan.m_vlanId = (uint)targetVlanId;

                    // take over the default vsan's index and move the default one up
                    newVsan.m_vsanIdx = defaultVsan.m_vsanIdx;
                    // The new VSAN is placed just before the default one. For example, if VSAN 1
                    // had index 3, the new VSAN gets 3 and VSAN 1 moves to 4.
                    defaultVsan.m_vsanIdx++;

                    // add vsan
                    m_vsanData.m_vsanDb.Add(newVsan);
                    // The new VSAN is appended to the end of m_vsanDb, so list order and m_vsanIdx
                    // order can differ.
                    m_vsanData.m_numVsans = (uint)m_vsanData.m_vsanDb.Count;

                    // to notify outer environment of change
                    isVsanChanged = true;
                }

                if (isVsanChanged)
                {
                    m_outstdSaveFlags |= 0x1;
                }


                // exit critical section
                m_vsanAccessLock.ReleaseMutex();
                isMutexLocked = false;

                if (isVsanChanged)
                {
                    // This message appears only when a VSAN was actually added, and only after the
                    // lock is released.
                    MessageBox.Show("Please click [Commit VSAN Changes] button to refresh VSAN list.");
                }
            }
            catch (Exception exc)
            {
                // make sure to exit critical section
                if (isMutexLocked)
                {
                    m_vsanAccessLock.ReleaseMutex();
                }
                MessageBox.Show("Error on Adding New VSAN: " + exc.Message);
            }
        }


        //
        // Logics
        //
        private void _ssEnableButtonLock(bool enable)
        {
            // Enabling makes the button clickable and paints it yellow. Disabling first restores
            // the colour kept in m_btLockOrigBackColor and then greys the button out. The Unlock,
            // Load, Run, Stop and Pause helpers below follow the same pattern, each with its own
            // saved colour.
            if (enable)
            {
                this.button_ECP_Lock.Enabled = true;
                this.button_ECP_Lock.BackColor = System.Drawing.Color.Yellow;
            }
            else
            {
                this.button_ECP_Lock.BackColor = m_btLockOrigBackColor;
                this.button_ECP_Lock.Enabled = false;
            }
        }
        private void _ssEnableButtonUnock(bool enable)
        {
            if (enable)
            {
                this.button_ECP_Unlock.Enabled = true;
                this.button_ECP_Unlock.BackColor = System.Drawing.Color.Yellow;
            }
            else
            {
                this.button_ECP_Unlock.BackColor = m_btUnlockOrigBackColor;
                this.button_ECP_Unlock.Enabled = false;
            }
        }
        private void _ssEnableButtonLoad(bool enable)
        {
            if (enable)
            {
                this.button_ECP_Load.Enabled = true;
                this.button_ECP_Load.BackColor = System.Drawing.Color.Yellow;
            }
            else
            {
                this.button_ECP_Load.BackColor = m_btLoadOrigBackColor;
                this.button_ECP_Load.Enabled = false;
            }
        }
        private void _ssEnableButtonSave(bool enable)
        {

        }
        private void _ssEnableButtonRun(bool enable)
        {
            if (enable)
            {
                this.button_ECP_Run.Enabled = true;
                this.button_ECP_Run.BackColor = System.Drawing.Color.Yellow;
            }
            else
            {
                this.button_ECP_Run.BackColor = m_btRunOrigBackColor;
                this.button_ECP_Run.Enabled = false;
            }
        }
        private void _ssEnableButtonStop(bool enable)
        {
            if (enable)
            {
                this.button_ECP_Stop.Enabled = true;
                this.button_ECP_Stop.BackColor = System.Drawing.Color.Yellow;
            }
            else
            {
                this.button_ECP_Stop.BackColor = m_btStopOrigBackColor;
                this.button_ECP_Stop.Enabled = false;
            }
        }
        private void _ssEnableButtonPause(bool enable)
        {
            if (enable)
            {
                this.button_ECP_Pause.Enabled = true;
                this.button_ECP_Pause.BackColor = System.Drawing.Color.Yellow;
            }
            else
            {
                this.button_ECP_Pause.BackColor = m_btPauseOrigBackColor;
                this.button_ECP_Pause.Enabled = false;
            }
        }


        /// <summary>
        /// Writes one time-stamped line, newest first, into both the m_logMessage string and
        /// richTextBox_ECP_Messages while holding m_logAccessLock. It must run on the form's
        /// thread, because it touches the control directly; m_writeLog arranges that.
        /// </summary>
        private void _writeLog(String newMsg, int severity)
        {
            bool isMutexLocked = false;
            try
            {
                m_logAccessLock.WaitOne();
                isMutexLocked = true;
                // Once the kept text reaches 102400 characters, both the string and the box are
                // emptied before the new line is added, so the log restarts instead of growing
                // without bound.
                if (m_logMessage.Length >= 102400)
                {
                    m_logMessage = "";
                    this.richTextBox_ECP_Messages.Clear();
                }
                // The timestamp uses DateTime.Now.ToString(), so its format follows the current
                // culture.
                String ownerString = "[" + DateTime.Now.ToString() + "] ";
                String addedString = ownerString + newMsg + "\n";
                // Prepending keeps m_logMessage in the same newest-first order as the box.
                m_logMessage = addedString + this.m_logMessage;
                // Only the new line is put in, at the top of the box: setting the whole text of a
                // long box takes seconds.
                this.richTextBox_ECP_Messages.Select(0, 0);
                this.richTextBox_ECP_Messages.SelectedText = addedString;
                this.richTextBox_ECP_Messages.Refresh();
                m_logAccessLock.ReleaseMutex();
                isMutexLocked = false;
            }
            catch (Exception exc)
            {
                // make sure to exit critical section
                if (isMutexLocked)
                {
                    m_logAccessLock.ReleaseMutex();
                }
                // A failure is shown as a message box, not logged, because logging is what failed.
                MessageBox.Show("ECP LOG Exception: " + exc.Message);
            }

        }
        /// <summary>
        /// Can be called from any thread. From another thread the write is queued on the form's
        /// thread with BeginInvoke and this method returns before the line appears. On the form's
        /// thread the write happens at once.
        /// </summary>
        public void m_writeLog(String newMsg, int severity)
        {
            if (this.InvokeRequired)
            {
                _writeLogCallback writeLogCb = new _writeLogCallback(_writeLog);
                this.BeginInvoke(writeLogCb, newMsg, severity);
            }
            else
            {
                this._writeLog(newMsg, severity);
            }
        }

        //
        // GUI handling logics
        //
        private void _ssSetGuiEngineStateText(UInt32 engState)
        {
            // Engine state 0 is Offline, 1 is Running and 2 is Paused, and any other value changes
            // nothing. Offline and Paused both switch off ioStats auto-refresh and re-enable the
            // manual load button. Only Offline also calls traceCommon_enableDisableControls.
            switch (engState)
            {
                case 0: // Offline
                    this.textBox_ECP_engState.Text = "Offline";

                    this.traceCommon_enableDisableControls(false, true, true);

                    // Turn off the ioStats auto-refresh
                    this.checkBox_node_ioStats_autoRefresh.Checked = false;
                    m_isIoStatsAutoRefreshOn = false;
                    this.button_node_ioStats_load.Enabled = true;
                    break;

                case 1: // Running
                    this.textBox_ECP_engState.Text = "Online/Running";
                    break;

                case 2: // Paused
                    this.textBox_ECP_engState.Text = "Online/Paused";

                    // Turn off the ioStats auto-refresh
                    this.checkBox_node_ioStats_autoRefresh.Checked = false;
                    m_isIoStatsAutoRefreshOn = false;
                    this.button_node_ioStats_load.Enabled = true;
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Sets the Run, Stop and Pause buttons from the engine state. Offline allows Run only,
        /// Running allows Stop and Pause, and Paused allows Run and Stop. An unknown state leaves
        /// the buttons as they are.
        /// </summary>
        private void _ssSetGuiEngineButtons(UInt32 engState)
        {
            switch (engState)
            {
                case 0: // Offline
                    _ssEnableButtonRun(true);
                    _ssEnableButtonStop(false);
                    _ssEnableButtonPause(false);
                    break;

                case 1: // Running
                    _ssEnableButtonRun(false);
                    _ssEnableButtonStop(true);
                    _ssEnableButtonPause(true);
                    break;

                case 2: // Paused
                    _ssEnableButtonRun(true);
                    _ssEnableButtonStop(true);
                    _ssEnableButtonPause(false);
                    break;
                default:
                    break;
            }
        }


        /// <summary>
        /// Brings the owner box, the lock flags and the engine buttons in line with m_engNode.
        /// There are three cases: connection lost, engine locked by another console, and engine
        /// locked by this console. Errors are only written to the log.
        /// </summary>
        public void ssNotifyEngineStateChange()
        {
            MethodBase currentMethod = MethodBase.GetCurrentMethod();
            string currentMethodName = currentMethod.Name;
            String heading = "(SsConsoleEngCtrlPanel." + currentMethodName + ") >> ";
            try
            {
                // Either a closed socket or a cleared m_isConnected counts as lost. In that case
                // every pending-command flag is reset and Lock, Unlock and Load are disabled.
                if ((m_engNode.m_servNode.m_socketSession.Connected == false) || (m_engNode.m_servNode.m_isConnected == false))
                {
                    this.textBox_ECP_owner.Text = "None";
                    m_isEngLockedByMe = false;

                    this.traceCommon_enableDisableControls(false, true, true);

                    this._ssEnableButtonLock(false);
                    this._ssEnableButtonUnock(false);
                    this._ssEnableButtonLoad(false);
                    this._ssEnableButtonSave(false);

                    m_isLockPending = false;
                    m_isUnlockPending = false;
                    m_isRunPending = false;
                    m_isPausePending = false;
                    m_isStopPending = false;

                    // The throw skips the Load enabling at the end of the try block, so Load stays
                    // disabled while the connection is down; the catch block only logs the message
                    // with the method heading.
                    throw new Exception("Lost connection to engine.");
                }

                // The owner is matched against this console's local endpoint of the socket, in its
                // address:port text form. Any other string means another console owns the engine.
                String myIpPort = m_engNode.m_servNode.m_socketSession.LocalEndPoint.ToString();
                if (m_engNode.m_owner != myIpPort)
                {
                    this.m_writeLog("Engine was locked by other console[" + m_engNode.m_owner + "]", 0);

                    this.textBox_ECP_owner.Text = m_engNode.m_owner;
                    m_isEngLockedByMe = false;

                    this.traceCommon_enableDisableControls(false, true, true);

                    // Lock is offered so this console can request the engine. Run, Stop and Pause
                    // stay disabled whatever the engine state, because only the owner may drive
                    // the engine.
                    this._ssEnableButtonLock(true);
                    this._ssEnableButtonUnock(false);
                    this._ssSetGuiEngineStateText(m_engNode.m_engineState);
                    m_engState = m_engNode.m_engineState;
                    this._ssEnableButtonRun(false);
                    this._ssEnableButtonStop(false);
                    this._ssEnableButtonPause(false);
                    this._ssEnableButtonSave(false);
                }
                else
                {
                    this.m_writeLog("Engine was locked by local console[" + m_engNode.m_owner + "]", 0);

                    this.textBox_ECP_owner.Text = m_engNode.m_owner;
                    m_isEngLockedByMe = true;

                    this._ssEnableButtonLock(false);
                    this._ssEnableButtonUnock(true);
                    this._ssSetGuiEngineStateText(m_engNode.m_engineState);
                    m_engState = m_engNode.m_engineState;
                    _ssSetGuiEngineButtons(m_engState);

                    // Save is offered only when the engine is Offline (state 0) and
                    // m_isEngConfLoaded is true.
                    if ((m_engState == 0) && (m_isEngConfLoaded == true))
                    {
                        _ssEnableButtonSave(true);
                    }
                    else
                    {
                        _ssEnableButtonSave(false);
                    }
                }
                // Load is enabled in both connected cases, whoever owns the engine.
                this._ssEnableButtonLoad(true);
            }
            catch (Exception exc)
            {
                this.m_writeLog(heading + exc.Message, 0);
            }
        }


        /// <summary>
        /// Routes a finished command to its completion routine by m_cmndCode. This is the variant
        /// without a data buffer, so each routine receives null with offset and length 0. Codes 8
        /// and 9 share _ssCompleteLoadEng and differ only in its first argument, and codes 15 and
        /// 16 share one routine.
        /// </summary>
        public void ssNotifyCmndComplete(SsPacket cmnd, String reasonStr)
        {
            switch (cmnd.m_cmndCode)
            {
                case 3:
                    this._ssCompleteEngLock(cmnd, reasonStr);
                    break;
                case 4:
                    this._ssCompleteEngUnock(cmnd, reasonStr);
                    break;
                case 5:
                    this._ssCompleteEngStart(cmnd, reasonStr);
                    break;
                case 6:
                    this._ssCompleteEngPause(cmnd, reasonStr);
                    break;
                case 7:
                    this._ssCompleteEngStop(cmnd, reasonStr);
                    break;
                case 8:
                    this._ssCompleteLoadEng(true, cmnd, null, 0, 0, reasonStr);
                    break;
                case 9:
                    this._ssCompleteLoadEng(false, cmnd, null, 0, 0, reasonStr);
                    break;
                case 10:
                    this._ssCompleteSaveEng(false, cmnd, null, 0, 0, reasonStr);
                    break;
                case 11:
                    this.traceCommon_completeTraceStart(cmnd, null, 0, 0, reasonStr);
                    break;
                case 12:
                    this.traceCommon_completeTraceStop(cmnd, null, 0, 0, reasonStr);
                    break;
                case 13:
                    this.traceCommon_completeCollectTrace(cmnd, null, 0, 0, reasonStr);
                    break;
                case 14:
                    this.ioStatsCompleteCollectData(cmnd, null, 0, 0, reasonStr);
                    break;
                // Codes 15 and 16 fall through to the same completion routine.
                case 15:
                case 16:
                    this.nodeConfig_completeIoGenEnableDisableFastCommit(cmnd, null, 0, 0, reasonStr);
                    break;
                case 17:
                    this.nodeConfig_completeClientHostAssignNewLunFastCommit(cmnd, null, 0, 0, reasonStr);
                    break;
                case 18:
                    this.nodeConfig_completeScsiDevicesScanDevicesFastCommit(cmnd, null, 0, 0, reasonStr);
                    break;
                case 19:
                    this.nodeConfig_completeLogialUnitAddNewLunFastCommit(cmnd, null, 0, 0, reasonStr);
                    break;
                case 20:
                    this.nodeConfig_completeTgtLunAttrChangesFastCommit(cmnd, null, 0, 0, reasonStr);
                    break;
                case 21:
                    this.nodeConfig_completeClientHostsAddNewClientFastCommit(cmnd, null, 0, 0, reasonStr);
                    break;
                case 22:
                    this.nodeConfig_completeClientHostAddPortFastCommit(cmnd, null, 0, 0, reasonStr);
                    break;
                case 23:
                    this.nodeConfig_completeHostAddNewIoGenFastCommit(cmnd, null, 0, 0, reasonStr);
                    break;
                case 24:
                    this.nodeConfig_completeIoGenAttrChangesFastCommit(cmnd, null, 0, 0, reasonStr);
                    break;
                case 25:
                    this.nodeConfig_completeHostChangeQueDepthFastCommit(cmnd, null, 0, 0, reasonStr);
                    break;
                case 26:
                    this.snsLoad_completeCollectSnsData(cmnd, null, 0, 0, reasonStr);
                    break;
                case 27:
                    this.traceCommon_completeLoadSavePortSelection(cmnd, null, 0, 0, reasonStr);
                    break;
                case 30:
                    this._ssCompleteSaveBackupConfig(cmnd, null, 0, 0, reasonStr);
                    break;
                case 28:
                    this._ssCompleteLoadBackupConfigs(cmnd, null, 0, 0, reasonStr);
                    break;
                case 29:
                    this._ssCompleteUseSelectedBackupConfig(cmnd, null, 0, 0, reasonStr);
                    break;
                default:
                    // An unrecognised code is only logged; no completion routine is called.
                    this.m_writeLog("ssNotifyCmndComplete: Unknown command return for " + cmnd.m_cmndCode, 0);
                    break;
            }
        }
        /// <summary>
        /// Same routing as ssNotifyCmndComplete, but passes the received buffer, offset and maxLen
        /// through. It has no cases for codes 3 to 7, 11 and 12, so those codes are logged as
        /// unknown here.
        /// </summary>
        public void ssNotifyDataCmndComplete(SsPacket cmnd, Byte[] buff, int offset, int maxLen, String reasonStr)
        {
            switch (cmnd.m_cmndCode)
            {
                case 8:
                    this._ssCompleteLoadEng(true, cmnd, buff, offset, maxLen, reasonStr);
                    break;
                case 9:
                    this._ssCompleteLoadEng(false, cmnd, buff, offset, maxLen, reasonStr);
                    break;
                case 10:
                    this._ssCompleteSaveEng(false, cmnd, buff, offset, maxLen, reasonStr);
                    break;
                case 13:
                    this.traceCommon_completeCollectTrace(cmnd, buff, offset, maxLen, reasonStr);
                    break;
                case 14:
                    this.ioStatsCompleteCollectData(cmnd, buff, offset, maxLen, reasonStr);
                    break;
                case 15:
                case 16:
                    this.nodeConfig_completeIoGenEnableDisableFastCommit(cmnd, buff, offset, maxLen, reasonStr);
                    break;
                case 17:
                    this.nodeConfig_completeClientHostAssignNewLunFastCommit(cmnd, buff, offset, maxLen, reasonStr);
                    break;
                case 18:
                    this.nodeConfig_completeScsiDevicesScanDevicesFastCommit(cmnd, buff, offset, maxLen, reasonStr);
                    break;
                case 19:
                    this.nodeConfig_completeLogialUnitAddNewLunFastCommit(cmnd, buff, offset, maxLen, reasonStr);
                    break;
                case 20:
                    this.nodeConfig_completeTgtLunAttrChangesFastCommit(cmnd, buff, offset, maxLen, reasonStr);
                    break;
                case 21:
                    this.nodeConfig_completeClientHostsAddNewClientFastCommit(cmnd, buff, offset, maxLen, reasonStr);
                    break;
                case 22:
                    this.nodeConfig_completeClientHostAddPortFastCommit(cmnd, buff, offset, maxLen, reasonStr);
                    break;
                case 23:
                    this.nodeConfig_completeHostAddNewIoGenFastCommit(cmnd, buff, offset, maxLen, reasonStr);
                    break;
                case 24:
                    this.nodeConfig_completeIoGenAttrChangesFastCommit(cmnd, buff, offset, maxLen, reasonStr);
                    break;
                case 25:
                    this.nodeConfig_completeHostChangeQueDepthFastCommit(cmnd, buff, offset, maxLen, reasonStr);
                    break;
                case 26:
                    this.snsLoad_completeCollectSnsData(cmnd, buff, offset, maxLen, reasonStr);
                    break;
                case 27:
                    this.traceCommon_completeLoadSavePortSelection(cmnd, buff, offset, maxLen, reasonStr);
                    break;
                case 30:
                    this._ssCompleteSaveBackupConfig(cmnd, buff, offset, maxLen, reasonStr);
                    break;
                case 28:
                    this._ssCompleteLoadBackupConfigs(cmnd, buff, offset, maxLen, reasonStr);
                    break;
                case 29:
                    this._ssCompleteUseSelectedBackupConfig(cmnd, buff, offset, maxLen, reasonStr);
                    break;
                default:
                    this.m_writeLog("ssNotifyDataCmndComplete: Unknown command return for " + cmnd.m_cmndCode, 0);
                    break;
            }
        }

        /// <summary>
        /// Empties a VSAN database in place. It clears each port's LEPs, each module's ports, each
        /// switch's modules and each VSAN's switches, zeroes their counts, marks each VSAN disabled
        /// and finally empties m_vsanDb. The objects are changed rather than replaced, so any other
        /// reference to them sees them emptied.
        /// </summary>
        private void __testDestroyVsanData(SsVsanDatabase vsanData)
        {
            SsVsan testVsan;
            SsVsanSw testVsanSw;
            SsVsanSwMod testVsanSwMod;
            SsVsanSwModPort testVsanSwModPort;

            for (int i = 0; i < vsanData.m_vsanDb.Count; i++)
            {
                testVsan = (SsVsan)vsanData.m_vsanDb[i];
                for (int j = 0; j < testVsan.m_switches.Count; j++)
                {
                    testVsanSw = (SsVsanSw)testVsan.m_switches[j];
                    for (int k = 0; k < testVsanSw.m_mods.Count; k++)
                    {
                        testVsanSwMod = (SsVsanSwMod)testVsanSw.m_mods[k];
                        for (int l = 0; l < testVsanSwMod.m_ports.Count; l++)
                        {
                            testVsanSwModPort = (SsVsanSwModPort)testVsanSwMod.m_ports[l];
                            testVsanSwModPort.m_numLeps = 0;
                            testVsanSwModPort.m_leps.Clear();
                        }
                        // The port entries were already cleared in the loop above before the list
                        // itself is emptied.
                        testVsanSwMod.m_ports.Clear();
                        testVsanSwMod.m_numPorts = 0;
                        testVsanSwMod.m_isFcoe = 0;
                    }
                    testVsanSw.m_mods.Clear();
                    testVsanSw.m_domainId = 0;
                    testVsanSw.m_numMods = 0;
                }
                testVsan.m_switches.Clear();
                testVsan.m_vsanId = 0;
                testVsan.m_vlanId = 0;
                testVsan.m_engSwCnt = 0;
                testVsan.m_numSwitches = 0;
                testVsan.m_isDisabled = 1;
            }
            // The VSAN list is emptied only after every VSAN in it has been cleared and marked
            // disabled.
            vsanData.m_vsanDb.Clear();
            vsanData.m_numVsans = 0;
            this.m_writeLog("Test Destroying original vsan data, using the copied one!", 0);
        }

    }
}
