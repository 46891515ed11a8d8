using System;
using System.Collections;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using SimSANs_v4_Common;

namespace IxmeLin
{
    public partial class SsConsoleEngCtrlPanel
    {
        //
        // VSAN load
        //

        /// <summary>
        /// Load VSAN data returned by the engine (queued on the UI thread by _ssCompleteLoadEng).
        /// Twin of sanSwLoad_loadSanSwData / nodeLoad_loadSanNodeData: the GUI is reset, the data
        /// replaced, a copy kept for pending checks and rollback, and the VSAN tree rebuilt, all
        /// under m_vsanAccessLock.
        /// </summary>
        private void vsanLoad_loadVsanData(SsLoadSaveEngineInfoHeader loadEngHdr)
        {
            MethodBase mb = MethodBase.GetCurrentMethod();
            bool lockTaken = false;

            try
            {
                m_writeLog("Loading VSAN Data returned", 0);

                m_vsanAccessLock.WaitOne();
                lockTaken = true;

                // Only the VSAN bit of the outstanding saves is cleared.
                m_outstdSaveFlags &= ~(1u);
                vsanCommon_initVsanGui();

                m_vsanData = loadEngHdr.m_vsanData;

                // keep a copy of the loaded data for pending checks and rollback
                m_vsanDataCopy = (SsVsanDatabase)m_vsanData.Clone();

                vsanLoad_loadVsanList(m_vsanData);

                m_vsanAccessLock.ReleaseMutex();
                lockTaken = false;
            }
            catch (Exception e)
            {
                if (lockTaken)
                {
                    m_vsanAccessLock.ReleaseMutex();
                }
                m_writeLog(mb.Name + " : " + e.Message, 0);
            }
        }

        /// <summary>
        /// Fills treeView_vsan: one item per VSAN ("o"/"x" = enabled/disabled, as the enable and
        /// disable handlers write it), with its VLAN id and every switch of the engine. A switch
        /// that is not in the VSAN shows "Domain_ID: not set"; selecting it and setting a
        /// Domain_ID adds it. Under a member switch, one item per line card lists its member ports.
        /// </summary>
        private void vsanLoad_loadVsanList(SsVsanDatabase vsanData)
        {
            treeView_vsan.Nodes.Clear();

            // The VSANs are shown in index order (the order of vsans.conf, default VSAN last).
            ArrayList vsanList = new ArrayList();
            // Every switch any VSAN knows of (the default VSAN holds all of them), in index order
            ArrayList swIdxList = new ArrayList();
            for (int i = 0; i < vsanData.m_vsanDb.Count; i++)
            {
                SsVsan vsan = (SsVsan)vsanData.m_vsanDb[i];
                int pos = 0;
                while ((pos < vsanList.Count) && (((SsVsan)vsanList[pos]).m_vsanIdx <= vsan.m_vsanIdx))
                {
                    pos++;
                }
                vsanList.Insert(pos, vsan);
                for (int j = 0; j < vsan.m_switches.Count; j++)
                {
                    int swIdx = (int)((SsVsanSw)vsan.m_switches[j]).m_swIdx;
                    if (!swIdxList.Contains(swIdx))
                    {
                        pos = 0;
                        while ((pos < swIdxList.Count) && ((int)swIdxList[pos] < swIdx))
                        {
                            pos++;
                        }
                        swIdxList.Insert(pos, swIdx);
                    }
                }
            }

            for (int i = 0; i < vsanList.Count; i++)
            {
                SsVsan vsan = (SsVsan)vsanList[i];
                m_writeLog("Adding VSAN " + vsan.m_vsanId + " (VLAN " + vsan.m_vlanId + ")", 0);

                SsVsanNode vsanNode = new SsVsanNode(vsanLoad_getVsanText(vsan), SsVsanNode.VsanNodeTypes.VSAN, vsan.m_vsanId, -1, -1);

                SsVsanNode vlanNode = new SsVsanNode("VLAN: " + vsan.m_vlanId, SsVsanNode.VsanNodeTypes.VLAN, vsan.m_vsanId, -1, -1);
                vsanNode.Nodes.Add(vlanNode);

                for (int j = 0; j < swIdxList.Count; j++)
                {
                    int swIdx = (int)swIdxList[j];
                    SsVsanSw vsanSw = vsanCommon_getVsanSwByIdx(vsan, swIdx);
                    SsVsanNode swNode = new SsVsanNode(vsanLoad_getVsanSwText(swIdx, vsanSw), SsVsanNode.VsanNodeTypes.SWITCH, vsan.m_vsanId, swIdx, -1);
                    vsanNode.Nodes.Add(swNode);
                }

                treeView_vsan.Nodes.Add(vsanNode);
                vsanNode.Expand();
            }

            // line card items and their port lists
            vsanLoad_refreshVsanTree();
        }

        private string vsanLoad_getVsanText(SsVsan vsan)
        {
            return ((vsan.m_isDisabled == 1) ? "x" : "o") + " VSAN[" + vsan.m_vsanIdx + "] " + vsan.m_vsanId;
        }

        private string vsanLoad_getVsanSwText(int swIdx, SsVsanSw vsanSw)
        {
            return "switch[" + swIdx + "] Domain_ID: " + ((vsanSw == null) ? "not set" : vsanSw.m_domainId.ToString());
        }

        /// <summary>
        /// Port list of a module in the input format of the line card boxes, e.g. "0-3,5,7-9".
        /// </summary>
        private string vsanLoad_getModPortListText(SsVsanSwMod vsanSwMod)
        {
            // the port indexes in order
            ArrayList ports = new ArrayList();
            for (int i = 0; i < vsanSwMod.m_ports.Count; i++)
            {
                int portIdx = (int)((SsVsanSwModPort)vsanSwMod.m_ports[i]).m_portIdx;
                int pos = 0;
                while ((pos < ports.Count) && ((int)ports[pos] <= portIdx))
                {
                    pos++;
                }
                ports.Insert(pos, portIdx);
            }

            string portList = "";
            int k = 0;
            while (k < ports.Count)
            {
                int first = (int)ports[k];
                int last = first;
                while (k + 1 < ports.Count && (int)ports[k + 1] <= last + 1)
                {
                    k++;
                    last = (int)ports[k];
                }
                k++;

                if (portList.Length > 0)
                {
                    portList += ",";
                }
                portList += (first == last) ? first.ToString() : (first + "-" + last);
            }

            return (portList.Length > 0) ? portList : "none";
        }

        /// <summary>
        /// Brings the texts of the VSAN tree up to the data: state, Domain_IDs and the member ports
        /// of each line card. Port moves and new line cards are made by the add/remove handlers,
        /// which only recolour the port panels, so the tree is refreshed on the next selection.
        /// </summary>
        private void vsanLoad_refreshVsanTree()
        {
            if (m_vsanData == null)
            {
                return;
            }

            for (int i = 0; i < treeView_vsan.Nodes.Count; i++)
            {
                SsVsanNode vsanNode = treeView_vsan.Nodes[i] as SsVsanNode;
                if (vsanNode == null)
                {
                    continue;
                }

                SsVsan vsan = vsanCommon_getVsanByVsanId(m_vsanData, (int)vsanNode.m_vsanId);
                if (vsan == null)
                {
                    continue;
                }
                vsanNode.Text = vsanLoad_getVsanText(vsan);

                for (int j = 0; j < vsanNode.Nodes.Count; j++)
                {
                    SsVsanNode swNode = vsanNode.Nodes[j] as SsVsanNode;
                    if (swNode == null || swNode.m_nodeType != SsVsanNode.VsanNodeTypes.SWITCH)
                    {
                        continue;
                    }

                    SsVsanSw vsanSw = vsanCommon_getVsanSwByIdx(vsan, swNode.m_swIdx);
                    swNode.Text = vsanLoad_getVsanSwText(swNode.m_swIdx, vsanSw);
                    if (vsanSw == null)
                    {
                        continue;
                    }

                    for (int k = 0; k < vsanSw.m_mods.Count; k++)
                    {
                        SsVsanSwMod vsanSwMod = (SsVsanSwMod)vsanSw.m_mods[k];
                        string lcText = "LC[" + vsanSwMod.m_modIdx + "]: " + vsanLoad_getModPortListText(vsanSwMod);

                        SsVsanNode lcNode = null;
                        for (int m = 0; m < swNode.Nodes.Count; m++)
                        {
                            SsVsanNode n = swNode.Nodes[m] as SsVsanNode;
                            if (n != null && n.m_modIdx == (int)vsanSwMod.m_modIdx)
                            {
                                lcNode = n;
                                break;
                            }
                        }

                        if (lcNode == null)
                        {
                            lcNode = new SsVsanNode(lcText, SsVsanNode.VsanNodeTypes.LINECARD, vsan.m_vsanId, swNode.m_swIdx, (int)vsanSwMod.m_modIdx);
                            swNode.Nodes.Add(lcNode);
                        }
                        else
                        {
                            lcNode.Text = lcText;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds the port panels of the 8 VSAN line cards once (called by the constructor), with
        /// the layout of sanSwLoad_initLineCard: even ports on the upper row, odd ports on the lower
        /// row. vsanSwPortArray holds the 8 x 64 panels and vsanSwPortPhy2Gui maps module*64+port
        /// to the panel index.
        /// </summary>
        private void vsanLoad_initPortPanels()
        {
            Panel[] lineCards = new Panel[] {
                panel_vsanSw_lc0, panel_vsanSw_lc1, panel_vsanSw_lc2, panel_vsanSw_lc3,
                panel_vsanSw_lc4, panel_vsanSw_lc5, panel_vsanSw_lc6, panel_vsanSw_lc7 };

            // same port size and spacing as the SAN switch line cards
            const int portSize = 15;

            for (int lcId = 0; lcId < lineCards.Length; lcId++)
            {
                Panel lineCard = lineCards[lcId];
                int guiIdx = lcId * 64;

                // upper row (even ports), then lower row (odd ports)
                for (int row = 0; row < 2; row++)
                {
                    int startOffset = 75;
                    for (int i = row; i < 64; i += 2)
                    {
                        int column = i / 2;
                        if ((column % 4) == 0)
                        {
                            startOffset += 4;
                        }

                        Panel vsanSwLcPort = new Panel();
                        vsanSwLcPort.MouseClick += new MouseEventHandler(vsanLoad_vsanSwPortPanel_MouseClick);
                        vsanSwLcPort.Location = new Point(startOffset + column * (portSize + 1), (row == 0) ? 5 : 23);
                        vsanSwLcPort.Size = new Size(portSize, portSize);
                        vsanSwLcPort.BackColor = Color.Gray;
                        vsanSwLcPort.BorderStyle = BorderStyle.FixedSingle;
                        lineCard.Controls.Add(vsanSwLcPort);

                        vsanSwPortArray.Add(vsanSwLcPort);
                        vsanSwPortPhy2Gui[lcId * 64 + i] = guiIdx++;
                    }
                }

                Label nameLbl = new Label();
                nameLbl.BackColor = Color.Gray;
                nameLbl.BorderStyle = BorderStyle.None;
                nameLbl.ForeColor = Color.White;
                nameLbl.Font = new Font("Courier New", 9.75f, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
                nameLbl.Text = "LC" + lcId;
                nameLbl.Location = new Point(3, 4);
                nameLbl.AutoSize = true;
                lineCard.Controls.Add(nameLbl);

                sanSwLoad_addPortNumLabel(lineCard, " 0", 56, 5);
                sanSwLoad_addPortNumLabel(lineCard, " 1", 56, 23);
                sanSwLoad_addPortNumLabel(lineCard, "62", 619, 5);
                sanSwLoad_addPortNumLabel(lineCard, "63", 619, 23);
            }
        }

        /// <summary>
        /// Colours the port panels of switch swIdx by owner: yellow = member of the selected VSAN,
        /// aquamarine = default VSAN 1, light steel blue = another VSAN, gray = no such port (the
        /// add and remove handlers use the same yellow and aquamarine).
        /// </summary>
        private void vsanLoad_showVsanSwGraph(int swIdx)
        {
            vsanCommon_resetVsanSwPortArrayGui();

            if (m_vsanData == null || swIdx < 0)
            {
                return;
            }

            for (int i = 0; i < m_vsanData.m_vsanDb.Count; i++)
            {
                SsVsan vsan = (SsVsan)m_vsanData.m_vsanDb[i];
                SsVsanSw vsanSw = vsanCommon_getVsanSwByIdx(vsan, swIdx);
                if (vsanSw == null)
                {
                    continue;
                }

                for (int j = 0; j < vsanSw.m_mods.Count; j++)
                {
                    SsVsanSwMod vsanSwMod = (SsVsanSwMod)vsanSw.m_mods[j];
                    for (int k = 0; k < vsanSwMod.m_ports.Count; k++)
                    {
                        SsVsanSwModPort port = (SsVsanSwModPort)vsanSwMod.m_ports[k];
                        int phyIdx = (int)vsanSwMod.m_modIdx * 64 + (int)port.m_portIdx;
                        Panel panel = (Panel)vsanSwPortArray[vsanSwPortPhy2Gui[phyIdx]];
                        if (vsan.m_vsanId == selectedVsan)
                        {
                            panel.BackColor = Color.Yellow;
                        }
                        else if (vsan.m_vsanId == 1)
                        {
                            panel.BackColor = Color.Aquamarine;
                        }
                        else
                        {
                            panel.BackColor = Color.LightSteelBlue;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A click on a port panel of the selected VSAN switch selects that port and its owner
        /// VSAN; [Add Port] then moves it into the selected VSAN, [Remove Port] hands a member port
        /// back to VSAN 1. A gray panel (no port) only clears the port selection.
        /// </summary>
        private void vsanLoad_vsanSwPortPanel_MouseClick(object sender, MouseEventArgs e)
        {
            MethodBase mb = MethodBase.GetCurrentMethod();
            bool lockTaken = false;

            try
            {
                m_vsanAccessLock.WaitOne();
                lockTaken = true;

                if (selectedVsan == 0 || selectedVsanSw == -1)
                {
                    throw new Exception("No VSAN switch is selected");
                }

                // previous port marker off
                if (selectedVsanSwLc >= 0 && selectedVsanSwLcPort >= 0)
                {
                    Panel prev = (Panel)vsanSwPortArray[vsanSwPortPhy2Gui[selectedVsanSwLc * 64 + selectedVsanSwLcPort]];
                    prev.BorderStyle = BorderStyle.FixedSingle;
                }
                selectedVsanSwLc = -1;
                selectedVsanSwLcPort = -1;
                selectedPortVsanOwner = 0;

                int guiIdx = vsanSwPortArray.IndexOf(sender);
                Panel p = (Panel)sender;
                if (guiIdx >= 0 && p.BackColor != Color.Gray)
                {
                    int phyIdx = Array.IndexOf(vsanSwPortPhy2Gui, guiIdx);
                    selectedVsanSwLc = phyIdx / 64;
                    selectedVsanSwLcPort = phyIdx % 64;
                    p.BorderStyle = BorderStyle.Fixed3D;

                    SsVsan owner = vsanCommon_getPortVsanOwner(selectedVsanSw, selectedVsanSwLc, selectedVsanSwLcPort);
                    if (owner != null)
                    {
                        selectedPortVsanOwner = owner.m_vsanId;
                    }

                    m_writeLog("VSAN " + selectedVsan + ": selected switch[" + selectedVsanSw + "] LC[" + selectedVsanSwLc
                        + "] port[" + selectedVsanSwLcPort + "], owned by VSAN " + selectedPortVsanOwner, 0);
                }

                vsanLoad_refreshVsanTree();
                vsanCommon_refreshConfButtons();

                m_vsanAccessLock.ReleaseMutex();
                lockTaken = false;
            }
            catch (Exception ex)
            {
                if (lockTaken)
                {
                    m_vsanAccessLock.ReleaseMutex();
                }
                m_writeLog(mb.Name + " : " + ex.Message, 0);
            }
        }

        /// <summary>
        /// Selection in the VSAN tree: a VSAN (or its VLAN item) selects the VSAN only; a switch or
        /// line card item also selects the switch (and line card), shows its Domain_ID and colours
        /// its ports. A port is then picked on the port panels.
        /// </summary>
        private void treeView_vsan_AfterSelect(object sender, TreeViewEventArgs e)
        {
            MethodBase mb = MethodBase.GetCurrentMethod();
            bool lockTaken = false;

            SsVsanNode theNode = e.Node as SsVsanNode;
            if (theNode == null)
            {
                return;
            }

            try
            {
                m_vsanAccessLock.WaitOne();
                lockTaken = true;

                vsanLoad_refreshVsanTree();

                selectedVsan = theNode.m_vsanId;
                selectedVsanSw = -1;
                selectedVsanSwLc = -1;
                selectedVsanSwLcPort = -1;
                selectedPortVsanOwner = 0;
                textBox_vsanSw_domainId.Text = "";

                switch (theNode.m_nodeType)
                {
                    case SsVsanNode.VsanNodeTypes.SWITCH:
                    case SsVsanNode.VsanNodeTypes.LINECARD:
                        selectedVsanSw = theNode.m_swIdx;
                        if (theNode.m_nodeType == SsVsanNode.VsanNodeTypes.LINECARD)
                        {
                            selectedVsanSwLc = theNode.m_modIdx;
                        }

                        SsVsanSw vsanSw = vsanCommon_getVsanSwByIdx(vsanCommon_getVsanByVsanId(m_vsanData, (int)selectedVsan), selectedVsanSw);
                        if (vsanSw != null)
                        {
                            textBox_vsanSw_domainId.Text = vsanSw.m_domainId.ToString();
                        }
                        vsanLoad_showVsanSwGraph(selectedVsanSw);
                        break;

                    default:
                        vsanCommon_resetVsanSwPortArrayGui();
                        break;
                }

                vsanCommon_refreshConfButtons();

                m_vsanAccessLock.ReleaseMutex();
                lockTaken = false;
            }
            catch (Exception ex)
            {
                if (lockTaken)
                {
                    m_vsanAccessLock.ReleaseMutex();
                }
                m_writeLog(mb.Name + " : " + ex.Message, 0);
            }
        }

        //
        // VSAN common
        //

        /// <summary>
        /// Resets the VSAN tab to its start-up state with the config option off (twin of
        /// sanSwCommon_initSanSwGui). Only the VSAN bit of the outstanding saves is cleared.
        /// </summary>
        private void vsanCommon_initVsanGui()
        {
            treeView_vsan.Nodes.Clear();

            selectedVsan = 0;
            selectedPortVsanOwner = 0;
            selectedVsanSw = -1;
            selectedVsanSwLc = -1;
            selectedVsanSwLcPort = -1;
            textBox_vsanSw_domainId.Text = "";

            vsanCommon_resetVsanSwPortArrayGui();

            m_outstdSaveFlags &= ~(1u);

            m_isConfVsanOptionOn = false;
            button_vsan_confOff.BackColor = SystemColors.Control;
            button_vsan_confOff.Enabled = false;
            vsanCommon_enableDisableVsanConfig(false);
            button_vsan_confOn.BackColor = Color.Yellow;
            button_vsan_confOn.Enabled = true;
            label_vsanConfOnOff.Text = "Config VSAN Option OFF";
        }

        /// <summary>
        /// All port panels gray (no port) and unmarked.
        /// </summary>
        private void vsanCommon_resetVsanSwPortArrayGui()
        {
            for (int i = 0; i < vsanSwPortArray.Count; i++)
            {
                Panel p = (Panel)vsanSwPortArray[i];
                p.BackColor = Color.Gray;
                p.BorderStyle = BorderStyle.FixedSingle;
            }
        }

        /// <summary>
        /// Enables or disables the VSAN editing controls together. The buttons that depend on the
        /// selection (add/remove port, enable/disable VSAN) are left off here; with the option on,
        /// vsanConfig_enableDiableCurrentConfButtons turns the right ones on. Inputs are cleared
        /// when enabling.
        /// </summary>
        private void vsanCommon_enableDisableVsanConfig(bool enable)
        {
            button_addNewVsan.Enabled = enable;
            button_removeVsan.Enabled = enable;
            textBox_vsanId.Enabled = enable;
            textBox_vlanId.Enabled = enable;

            button_enableVsan.Enabled = false;
            button_disableVsan.Enabled = false;
            button_vsanSw_addPort.Enabled = false;
            button_vsanSw_removePort.Enabled = false;

            textBox_vsanSw_domainId.Enabled = enable;
            button_vsanSw_setDomainId.Enabled = enable;

            TextBox[] lcTexts = new TextBox[] {
                textBox_vsanSwLc0, textBox_vsanSwLc1, textBox_vsanSwLc2, textBox_vsanSwLc3,
                textBox_vsanSwLc4, textBox_vsanSwLc5, textBox_vsanSwLc6, textBox_vsanSwLc7 };
            Button[] lcButtons = new Button[] {
                button_vsanSwLc0_add, button_vsanSwLc0_remove, button_vsanSwLc1_add, button_vsanSwLc1_remove,
                button_vsanSwLc2_add, button_vsanSwLc2_remove, button_vsanSwLc3_add, button_vsanSwLc3_remove,
                button_vsanSwLc4_add, button_vsanSwLc4_remove, button_vsanSwLc5_add, button_vsanSwLc5_remove,
                button_vsanSwLc6_add, button_vsanSwLc6_remove, button_vsanSwLc7_add, button_vsanSwLc7_remove };
            for (int i = 0; i < lcTexts.Length; i++)
            {
                lcTexts[i].Enabled = enable;
                if (enable)
                {
                    lcTexts[i].Text = "";
                }
            }
            for (int i = 0; i < lcButtons.Length; i++)
            {
                lcButtons[i].Enabled = enable;
            }

            button_vsan_commitChanges.Enabled = enable;
            button_vsan_cancelChanges.Enabled = enable;

            if (enable)
            {
                textBox_vsanId.Text = "";
                textBox_vlanId.Text = "";
            }
        }

        /// <summary>
        /// After a selection change: with the config option on, the selection-dependent buttons are
        /// recomputed from the new selection.
        /// </summary>
        private void vsanCommon_refreshConfButtons()
        {
            if (m_isConfVsanOptionOn)
            {
                button_enableVsan.Enabled = false;
                button_disableVsan.Enabled = false;
                button_vsanSw_addPort.Enabled = false;
                button_vsanSw_removePort.Enabled = false;
                vsanConfig_enableDiableCurrentConfButtons();
            }
        }

        /// <summary>
        /// Returns the VSAN with the given id, or null (also when there is no data).
        /// </summary>
        private SsVsan vsanCommon_getVsanByVsanId(SsVsanDatabase vsanData, int vsanId)
        {
            if (vsanData == null)
            {
                return null;
            }

            for (int i = 0; i < vsanData.m_vsanDb.Count; i++)
            {
                SsVsan vsan = (SsVsan)vsanData.m_vsanDb[i];
                if (vsan.m_vsanId == (uint)vsanId)
                {
                    return vsan;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the switch of the VSAN with the given switch index, or null.
        /// </summary>
        private SsVsanSw vsanCommon_getVsanSwByIdx(SsVsan vsan, int swIdx)
        {
            if (vsan == null)
            {
                return null;
            }

            for (int i = 0; i < vsan.m_switches.Count; i++)
            {
                SsVsanSw vsanSw = (SsVsanSw)vsan.m_switches[i];
                if (vsanSw.m_swIdx == (uint)swIdx)
                {
                    return vsanSw;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the module (line card) of the VSAN switch with the given index, or null.
        /// </summary>
        private SsVsanSwMod vsanCommon_getVsanSwModByIdx(SsVsanSw vsanSw, int modIdx)
        {
            if (vsanSw == null)
            {
                return null;
            }

            for (int i = 0; i < vsanSw.m_mods.Count; i++)
            {
                SsVsanSwMod vsanSwMod = (SsVsanSwMod)vsanSw.m_mods[i];
                if (vsanSwMod.m_modIdx == (uint)modIdx)
                {
                    return vsanSwMod;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the first switch with this index in any VSAN (its module and port counts are
        /// those of the engine switch), or null.
        /// </summary>
        private SsVsanSw vsanCommon_getAnyVsanSwBySwIdx(SsVsanDatabase vsanData, int swIdx)
        {
            if (vsanData == null)
            {
                return null;
            }

            for (int i = 0; i < vsanData.m_vsanDb.Count; i++)
            {
                SsVsanSw vsanSw = vsanCommon_getVsanSwByIdx((SsVsan)vsanData.m_vsanDb[i], swIdx);
                if (vsanSw != null)
                {
                    return vsanSw;
                }
            }
            return null;
        }

        /// <summary>
        /// The switch as it was when the VSAN data was loaded (from m_vsanDataCopy), or null.
        /// </summary>
        private SsVsanSw vsanCommon_getOrigVsanSwByIdx(int vsanId, int swIdx)
        {
            return vsanCommon_getVsanSwByIdx(vsanCommon_getVsanByVsanId(m_vsanDataCopy, vsanId), swIdx);
        }

        /// <summary>
        /// The VSAN that owns port portIdx of line card modIdx of switch swIdx in the current data
        /// (a port belongs to one VSAN only), or null.
        /// </summary>
        private SsVsan vsanCommon_getPortVsanOwner(int swIdx, int modIdx, int portIdx)
        {
            return _vsanCommon_getPortOwner(m_vsanData, swIdx, modIdx, portIdx);
        }

        /// <summary>
        /// Same as vsanCommon_getPortVsanOwner, in the data as loaded (m_vsanDataCopy).
        /// </summary>
        private SsVsan vsanCommon_getPortOrigVsanOwner(int swIdx, int modIdx, int portIdx)
        {
            return _vsanCommon_getPortOwner(m_vsanDataCopy, swIdx, modIdx, portIdx);
        }

        private SsVsan _vsanCommon_getPortOwner(SsVsanDatabase vsanData, int swIdx, int modIdx, int portIdx)
        {
            if (vsanData == null)
            {
                return null;
            }

            for (int i = 0; i < vsanData.m_vsanDb.Count; i++)
            {
                SsVsan vsan = (SsVsan)vsanData.m_vsanDb[i];
                SsVsanSwMod vsanSwMod = vsanCommon_getVsanSwModByIdx(vsanCommon_getVsanSwByIdx(vsan, swIdx), modIdx);
                if (vsanSwMod == null)
                {
                    continue;
                }

                for (int j = 0; j < vsanSwMod.m_ports.Count; j++)
                {
                    if (((SsVsanSwModPort)vsanSwMod.m_ports[j]).m_portIdx == (uint)portIdx)
                    {
                        return vsan;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// The VSAN item of treeView_vsan for this VSAN id, or null.
        /// </summary>
        private SsVsanNode vsanCommon_getVsanNodeByVsanId(int vsanId)
        {
            for (int i = 0; i < treeView_vsan.Nodes.Count; i++)
            {
                SsVsanNode vsanNode = treeView_vsan.Nodes[i] as SsVsanNode;
                if (vsanNode != null &&
                    vsanNode.m_nodeType == SsVsanNode.VsanNodeTypes.VSAN &&
                    vsanNode.m_vsanId == (uint)vsanId)
                {
                    return vsanNode;
                }
            }
            return null;
        }

        /// <summary>
        /// A Domain_ID must be in [1, 239] and not used by another switch of the same VSAN (the
        /// agent refuses the file otherwise). Re-entering the switch's own Domain_ID passes. A
        /// failure throws with the reason, which the caller shows.
        /// </summary>
        private bool vsanCommon_validateDomainId(SsVsan vsan, int vsanId, int vsanSwIdx, int newDomainId)
        {
            MethodBase mb = MethodBase.GetCurrentMethod();

            try
            {
                if (newDomainId < 1 || newDomainId > 239)
                {
                    throw new Exception("Invalid Domain_ID " + newDomainId + " for VSAN " + vsanId + " switch[" + vsanSwIdx
                        + "], Domain_ID shall be [1, 239]");
                }

                for (int i = 0; i < vsan.m_switches.Count; i++)
                {
                    SsVsanSw vsanSw = (SsVsanSw)vsan.m_switches[i];
                    if (vsanSw.m_swIdx != (uint)vsanSwIdx && vsanSw.m_domainId == (uint)newDomainId)
                    {
                        throw new Exception("Domain_ID " + newDomainId + " is already used by switch[" + vsanSw.m_swIdx
                            + "] of VSAN " + vsanId);
                    }
                }
            }
            catch (Exception e)
            {
                throw new Exception(mb.Name + " : " + e.Message);
            }

            return true;
        }

        /// <summary>
        /// Shows a new Domain_ID on the switch item of the VSAN tree (the item of a switch that was
        /// "not set" so far now shows it too).
        /// </summary>
        private void vsanCommon_changeDomainDisplay(int newDomainId, int vsanId, int vsanSwIdx)
        {
            SsVsanNode vsanNode = vsanCommon_getVsanNodeByVsanId(vsanId);
            if (vsanNode == null)
            {
                return;
            }

            for (int i = 0; i < vsanNode.Nodes.Count; i++)
            {
                SsVsanNode swNode = vsanNode.Nodes[i] as SsVsanNode;
                if (swNode != null &&
                    swNode.m_nodeType == SsVsanNode.VsanNodeTypes.SWITCH &&
                    swNode.m_swIdx == vsanSwIdx)
                {
                    swNode.Text = "switch[" + vsanSwIdx + "] Domain_ID: " + newDomainId;
                    break;
                }
            }

            if (selectedVsan == (uint)vsanId && selectedVsanSw == vsanSwIdx)
            {
                textBox_vsanSw_domainId.Text = newDomainId.ToString();
            }
        }

        /// <summary>
        /// Checks a port range of a line card with modPortCnt ports (indexes 0 to modPortCnt-1),
        /// as the agent does. Returns "" when valid, otherwise the reason.
        /// </summary>
        private string vsanCommon_validatePortRange(int fromPort, int toPort, int modPortCnt)
        {
            if (fromPort < 0 || fromPort >= modPortCnt)
            {
                return "Invalid low port index " + fromPort + ", ports shall be [0, " + (modPortCnt - 1) + "]";
            }

            if (toPort < 0 || toPort >= modPortCnt)
            {
                return "Invalid high port index " + toPort + ", ports shall be [0, " + (modPortCnt - 1) + "]";
            }

            if (fromPort > toPort)
            {
                return "Invalid low/high port index pair (" + fromPort + "," + toPort + ")";
            }

            return "";
        }

        /// <summary>
        /// The agent's rules for a new VSAN: VSAN ID and VLAN ID 1 are reserved for the default
        /// VSAN, both shall be in [2, 4094], and neither may already be used by a VSAN. A failure
        /// throws with the reason, which the caller shows.
        /// </summary>
        private bool vsanCommon_validateVsanVlanId(SsVsanDatabase vsanData, int vsanId, int vlanId)
        {
            MethodBase mb = MethodBase.GetCurrentMethod();

            try
            {
                if (vsanId == 1)
                {
                    throw new Exception("VSAN ID 1 is reserved for default VSAN");
                }
                if (vlanId == 1)
                {
                    throw new Exception("VLAN ID 1 is reserved for default VLAN");
                }
                if (vsanId < 2 || vsanId > 4094)
                {
                    throw new Exception("VSAN ID shall be [2, 4094]");
                }
                if (vlanId < 2 || vlanId > 4094)
                {
                    throw new Exception("VLAN ID shall be [2, 4094]");
                }
                if (vsanData == null)
                {
                    throw new Exception("VSAN table not exist");
                }

                for (int i = 0; i < vsanData.m_vsanDb.Count; i++)
                {
                    SsVsan vsan = (SsVsan)vsanData.m_vsanDb[i];
                    if (vsan.m_vsanId == (uint)vsanId)
                    {
                        throw new Exception("Found duplicate VSAN ID " + vsanId);
                    }
                    if (vsan.m_vlanId == (uint)vlanId)
                    {
                        throw new Exception("Found duplicate VLAN ID " + vlanId);
                    }
                }
            }
            catch (Exception e)
            {
                throw new Exception(mb.Name + " : " + e.Message);
            }

            return true;
        }

        //
        // Zoning
        //

        /// <summary>
        /// Lists the members of the default zone. The console has no zone sets, so every device
        /// registered with the name server is in the default zone of its VSAN; the list comes from
        /// the SNS data loaded on the [SNS] tab.
        /// </summary>
        private void zoning_listDefaultZoneMembers()
        {
            treeView_zone_zoneMem.Nodes.Clear();

            if (m_snsData == null || m_snsData.m_vsans.Count == 0)
            {
                treeView_zone_zoneMem.Nodes.Add(new TreeNode("No name server data. Please load it from the [SNS] tab first."));
                return;
            }

            for (int i = 0; i < m_snsData.m_vsans.Count; i++)
            {
                SsOneVsanSns oneSns = (SsOneVsanSns)m_snsData.m_vsans[i];
                TreeNode vsanNode = new TreeNode("VSAN " + oneSns.m_vsanId + " / VLAN " + oneSns.m_vlanId
                    + " (Number of Members: " + oneSns.m_sns.Count + ")");

                for (int j = 0; j < oneSns.m_sns.Count; j++)
                {
                    SsOneSnsEntry oneSnsEntry = (SsOneSnsEntry)oneSns.m_sns[j];
                    string memText = oneSnsEntry.m_szWwpn + " " + oneSnsEntry.m_portId.ToString("X6")
                        + " " + ((oneSnsEntry.m_func == 1) ? "Tgt" : "Init")
                        + " " + ((oneSnsEntry.m_isNpiv == 1) ? "NPIV" : "PHY");
                    if (oneSnsEntry.m_szSymName != "")
                    {
                        memText += " " + oneSnsEntry.m_szSymName;
                    }
                    vsanNode.Nodes.Add(new TreeNode(memText));
                }

                treeView_zone_zoneMem.Nodes.Add(vsanNode);
            }

            treeView_zone_zoneMem.ExpandAll();
        }

        //
        // Pending checks
        //

        /// <summary>
        /// Compares the switch data to save with the data as loaded (m_sanSwDataCopy, by list
        /// position) and marks every changed port with m_setPortEvent = 1 (0 otherwise). Twin of
        /// vsanConfig_checkPendingAndSetEvents: the SAN switch bit 0x8 of m_outstdSaveFlags is set
        /// or cleared by the result, and the result tells whether to save.
        /// </summary>
        private bool sanSwConfig_checkPendingAndSetEvents(SsSanFabric sanSwData)
        {
            MethodBase mb = MethodBase.GetCurrentMethod();
            string mInfo = "(SsConsoleEngCtrlPanel." + mb.Name + ") >> ";

            bool doSave = false;
            int changes = 0;

            try
            {
                // a switch was added or deleted
                if (m_sanSwDataCopy == null || sanSwData.m_switches.Count != m_sanSwDataCopy.m_switches.Count)
                {
                    changes++;
                }

                for (int i = 0; i < sanSwData.m_switches.Count; i++)
                {
                    SsSanSw sw = (SsSanSw)sanSwData.m_switches[i];
                    SsSanSw swCopy = sanSwCommon_getSwCopyByIdx(i);

                    if (swCopy == null ||
                        sw.m_aliasLen != swCopy.m_aliasLen ||
                        SsConst.ssByteArrayToString(sw.m_alias, (int)sw.m_aliasLen) != SsConst.ssByteArrayToString(swCopy.m_alias, (int)swCopy.m_aliasLen) ||
                        sw.m_vendorId != swCopy.m_vendorId ||
                        sw.m_addrBase != swCopy.m_addrBase ||
                        sw.m_edtov != swCopy.m_edtov ||
                        sw.m_ratov != swCopy.m_ratov ||
                        sw.m_isPowerOn != swCopy.m_isPowerOn ||
                        sw.m_swModCnt != swCopy.m_swModCnt ||
                        sw.m_swModPortCnt != swCopy.m_swModPortCnt ||
                        sw.m_mods.Count != swCopy.m_mods.Count)
                    {
                        changes++;
                    }

                    for (int j = 0; j < sw.m_mods.Count; j++)
                    {
                        SsSanSwMod mod = (SsSanSwMod)sw.m_mods[j];
                        SsSanSwMod modCopy = (swCopy == null) ? null : sanSwCommon_getSwModCopyByIdx(i, j);

                        if (modCopy != null &&
                            (mod.m_isFcoe != modCopy.m_isFcoe || mod.m_ports.Count != modCopy.m_ports.Count))
                        {
                            changes++;
                        }

                        for (int k = 0; k < mod.m_ports.Count; k++)
                        {
                            SsSanSwModPort port = (SsSanSwModPort)mod.m_ports[k];
                            SsSanSwModPort portCopy = (modCopy == null) ? null : sanSwCommon_getSwModPortCopyByIdx(i, j, k);

                            port.m_setPortEvent = 0;
                            if (portCopy == null ||
                                port.m_portDisabled != portCopy.m_portDisabled ||
                                port.m_cablePushed != portCopy.m_cablePushed ||
                                port.m_dataRateConf != portCopy.m_dataRateConf ||
                                port.m_topoConf != portCopy.m_topoConf ||
                                port.m_sfpType != portCopy.m_sfpType ||
                                port.m_recvBufCnt != portCopy.m_recvBufCnt ||
                                port.m_exchAlloc != portCopy.m_exchAlloc ||
                                port.m_protocol != portCopy.m_protocol ||
                                port.m_adjMxId != portCopy.m_adjMxId ||
                                port.m_adjLocEntityIdx != portCopy.m_adjLocEntityIdx ||
                                port.m_adjLocModuleIdx != portCopy.m_adjLocModuleIdx ||
                                port.m_adjLocPortIdx != portCopy.m_adjLocPortIdx ||
                                port.m_adjType != portCopy.m_adjType)
                            {
                                port.m_setPortEvent = 1;
                                changes++;
                            }
                        }
                    }
                }

                if (changes == 0)
                {
                    doSave = false;
                    m_outstdSaveFlags &= ~(8u);
                    m_writeLog("SAN Switch configuration is not changed", 0);
                }
                else
                {
                    doSave = true;
                    m_outstdSaveFlags |= 8u;
                    m_writeLog("SAN Switch configuration is changed, saving data", 0);
                }
            }
            catch (Exception excp)
            {
                throw new Exception(mInfo + excp.Message);
            }

            return doSave;
        }

        /// <summary>
        /// [Check Pending], also run by every offline edit check before it tests the flags: the
        /// offline-config-loaded flags are brought in line with the data held, and the VSAN, SAN
        /// switch and SAN node pending bits of m_outstdSaveFlags are recomputed by comparing copies
        /// of the current data with the data as loaded (the compare routines mark their copy, so the
        /// live data is not touched). Nothing is recomputed while a load or save is in flight.
        /// </summary>
        private void button_ECP_checkPending_Click(object sender, EventArgs e)
        {
            MethodBase mb = MethodBase.GetCurrentMethod();

            if (m_vsanData == null)
            {
                m_isOfflineEngineVsConfLoaded = false;
            }
            if (m_sanSwData == null)
            {
                m_isOfflineEngineSwConfLoaded = false;
            }
            if (m_nodeData == null)
            {
                m_isOfflineEngineNdConfLoaded = false;
            }
            m_isOfflineEngineAllConfigLoaded = m_isOfflineEngineVsConfLoaded && m_isOfflineEngineSwConfLoaded && m_isOfflineEngineNdConfLoaded;

            if (m_isLoadPending || m_isSavePending)
            {
                m_writeLog("Load/Save request in progress (" + m_isLoadPending + ", " + m_isSavePending + "), pending changes not checked", 0);
            }
            else
            {
                if (m_vsanData != null && m_vsanDataCopy != null)
                {
                    bool lockTaken = false;
                    try
                    {
                        m_vsanAccessLock.WaitOne();
                        lockTaken = true;
                        SsVsanDatabase vsanData = (SsVsanDatabase)m_vsanData.Clone();
                        m_vsanAccessLock.ReleaseMutex();
                        lockTaken = false;
                        vsanConfig_checkPendingAndSetEvents(vsanData);
                    }
                    catch (Exception ex)
                    {
                        if (lockTaken)
                        {
                            m_vsanAccessLock.ReleaseMutex();
                        }
                        m_writeLog(mb.Name + " : " + ex.Message, 0);
                    }
                }

                if (m_sanSwData != null && m_sanSwDataCopy != null)
                {
                    bool lockTaken = false;
                    try
                    {
                        m_sanSwAccessLock.WaitOne();
                        lockTaken = true;
                        SsSanFabric sanSwData = (SsSanFabric)m_sanSwData.Clone();
                        m_sanSwAccessLock.ReleaseMutex();
                        lockTaken = false;
                        sanSwConfig_checkPendingAndSetEvents(sanSwData);
                    }
                    catch (Exception ex)
                    {
                        if (lockTaken)
                        {
                            m_sanSwAccessLock.ReleaseMutex();
                        }
                        m_writeLog(mb.Name + " : " + ex.Message, 0);
                    }
                }

                if (m_nodeData != null && m_nodeDataCopy != null)
                {
                    bool lockTaken = false;
                    try
                    {
                        m_nodeAccessLock.WaitOne();
                        lockTaken = true;
                        SsAllSanNodes nodeData = (SsAllSanNodes)m_nodeData.Clone();
                        m_nodeAccessLock.ReleaseMutex();
                        lockTaken = false;
                        nodeConfig_checkPendingAndSetEvents(nodeData);
                    }
                    catch (Exception ex)
                    {
                        if (lockTaken)
                        {
                            m_nodeAccessLock.ReleaseMutex();
                        }
                        m_writeLog(mb.Name + " : " + ex.Message, 0);
                    }
                }
            }

            m_writeLog("Offline engine config loaded: VSAN " + m_isOfflineEngineVsConfLoaded
                + ", SAN Switches " + m_isOfflineEngineSwConfLoaded
                + ", SAN Nodes " + m_isOfflineEngineNdConfLoaded
                + "; outstanding saves " + m_outstdSaveFlags.ToString("X8"), 0);
        }
    }
}
