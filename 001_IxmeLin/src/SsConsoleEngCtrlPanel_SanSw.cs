/*
 * Shows and handles the SAN switch port part of the console form. A click on one of 512 port
 * panels (8 line cards of 64) is turned into a line card and a port. That choice is stored in
 * selectedSanSwLc and selectedSanSwLcPort, and the port-settings tree is filled from that port's
 * data in m_sanSwData. Picking a node in that tree, by mouse or by key, highlights it and passes
 * it to the config code while m_sanSwAccessLock is held. Reset and init helpers return the grid,
 * labels and config buttons to the empty state, and index helpers fetch switches, line cards and
 * ports from the live data or from its undo copy.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Xml.Linq;

using SimSANs_v4_Common;

namespace IxmeLin
{
    public partial class SsConsoleEngCtrlPanel : System.Windows.Forms.Form
    {
        /// <summary>
        /// Rebuilds the port-settings tree for one port, one row per attribute, with text "name:
        /// value". The port is found by list position in m_sanSwData, but the line card used for
        /// the Protocol row is found by matching m_swIdx and m_modIdx, so the two lookups are
        /// independent. If no port is found, the method returns without clearing the tree, and any
        /// earlier rows stay shown.
        /// </summary>
        private void sanSwLoad_showSanSwPortSettings(int swIdx, int lcIdx, int portIdx, SsSanSwNode swNode)
        {
            SsSanSwModPort p = null;
            SsSanSwMod l = null;
            // Stays "Unknown" when no line card matches, so the Protocol row then shows Unknown
            // rather than FC or FCoE.
            string fcoeStr = "Unknown";

            p = sanSwCommon_getSanSwPortByIdx(swIdx, lcIdx, portIdx);
            l = sanSwCommon_getSanSwModByIdx(swIdx, lcIdx);
            if (l != null)
            {
                // Only an m_isFcoe value of 1 means FCoE; any other value shows FC.
                fcoeStr = (l.m_isFcoe == 1) ? "FCoE" : "FC";
            }

            if (p != null)
            {
                // Cleared only once a port was found. Each row below passes null as the last
                // constructor argument, which makes it a top-level row, unlike the login rows,
                // which pass their root node.
                treeView_sanSw_portSettings.Nodes.Clear();
                SsSanSwPortNode tNode = null;

                // Location
                tNode = new SsSanSwPortNode("Port Location", SANSW_NODE_TYPE_PORT_LOC, swNode, null);
                // Example: swIdx 1, lcIdx 2, portIdx 5 gives "switch[1].linecard[2].port[5]".
                tNode.m_itemValue = "switch[" + swIdx + "].linecard[" + lcIdx + "].port[" + portIdx + "]";
                tNode.ForeColor = System.Drawing.Color.Blue;
                tNode.Text = tNode.m_itemName + ": " + tNode.m_itemValue;
                treeView_sanSw_portSettings.Nodes.Add(tNode);

                // Port Status
                tNode = new SsSanSwPortNode("Port Status", SANSW_NODE_TYPE_PORT_DISABLE, swNode, null);
                // Only the value 1 reads as Disabled; any other value, including 0, shows as
                // Enabled.
                tNode.m_itemValue = (p.m_portDisabled == 1) ? "Disabled" : "Enabled";
                tNode.Text = tNode.m_itemName + ": " + tNode.m_itemValue;
                treeView_sanSw_portSettings.Nodes.Add(tNode);

                // Port Type
                tNode = new SsSanSwPortNode("Port Type", 7, swNode, null);
                string portType = "Unknown";
                // Codes outside 1 to 4 keep the "Unknown" text; the cases are listed out of
                // numeric order, but each one maps a single code.
                switch ((int)p.m_portType)
                {
                    case 2:
                        portType = "F_Port";
                        break;

                    case 3:
                        portType = "E_Port";
                        break;

                    case 1:
                        portType = "N_Port";
                        break;

                    case 4:
                        portType = "NP_Port";
                        break;

                    default:
                        break;
                }
                tNode.m_itemValue = portType;
                tNode.Text = tNode.m_itemName + ": " + tNode.m_itemValue;
                treeView_sanSw_portSettings.Nodes.Add(tNode);

                // Cable Status
                string adjOwner = "nowhere";
                // m_adjType is mapped here only to word the cable sentence; the same field is
                // mapped again, with different wording, for the Adjacent Port Device Type row
                // further down.
                switch ((int)p.m_adjType)
                {
                    case 1:
                        adjOwner = "a Host Port";
                        break;

                    case 2:
                        adjOwner = "a Storage Port";
                        break;

                    case 3:
                        adjOwner = "a Switch Port";
                        break;

                    default:
                        adjOwner = "nowhere";
                        break;
                }
                tNode = new SsSanSwPortNode("Cable Status", SANSW_NODE_TYPE_PORT_CABLE, swNode, null);
                // The adjacent owner is named only when m_cablePushed is 1. For example, cable 1
                // with adjType 3 gives "Cable Connected with a Switch Port", while cable 0 gives
                // "Cable Unplugged" whatever adjType holds.
                tNode.m_itemValue = (p.m_cablePushed == 1) ? "Cable Connected with " + adjOwner : "Cable Unplugged";
                tNode.ForeColor = System.Drawing.Color.DarkGreen;
                tNode.Text = tNode.m_itemName + ": " + tNode.m_itemValue;
                treeView_sanSw_portSettings.Nodes.Add(tNode);

                // Link Status
                tNode = new SsSanSwPortNode("Link Status", 8, swNode, null);
                tNode.m_itemValue = (p.m_linkStatus == 1) ? "Online" : "Offline";
                tNode.Text = tNode.m_itemName + ": " + tNode.m_itemValue;
                treeView_sanSw_portSettings.Nodes.Add(tNode);

                // Current Link Speed
                tNode = new SsSanSwPortNode("Current Link Speed", 9, swNode, null);
                string lkSpeed = "Unknown";
                // Codes 1, 3, 4 and 5 map to speeds; every other code, 0 and 2 included, falls to
                // the default and shows "Unknown".
                switch ((int)p.m_dataRate)
                {
                    case 1:
                        lkSpeed = "2Gbps";
                        break;

                    case 3:
                        lkSpeed = "4Gbps";
                        break;

                    case 4:
                        lkSpeed = "8Gbps";
                        break;

                    case 5:
                        lkSpeed = "10Gbps";
                        break;

                    default:
                        lkSpeed = "Unknown";
                        break;
                }
                tNode.m_itemValue = lkSpeed;
                tNode.Text = tNode.m_itemName + ": " + tNode.m_itemValue;
                treeView_sanSw_portSettings.Nodes.Add(tNode);

                // Configured Link Speed
                tNode = new SsSanSwPortNode("Configured Link Speed", SANSW_NODE_TYPE_PORT_DATA_RATE_CONF, swNode, null);
                lkSpeed = "Auto Negotiation";
                // Uses the same code table as the current speed, but the default reads "Auto
                // Negotiation", so an unlisted configured rate shows as auto rather than unknown.
                switch ((int)p.m_dataRateConf)
                {
                    case 1:
                        lkSpeed = "2Gbps";
                        break;

                    case 3:
                        lkSpeed = "4Gbps";
                        break;

                    case 4:
                        lkSpeed = "8Gbps";
                        break;

                    case 5:
                        lkSpeed = "10Gbps";
                        break;

                    default:
                        lkSpeed = "Auto Negotiation";
                        break;
                }
                tNode.m_itemValue = lkSpeed;
                tNode.Text = tNode.m_itemName + ": " + tNode.m_itemValue;
                treeView_sanSw_portSettings.Nodes.Add(tNode);

                // Current Topology
                tNode = new SsSanSwPortNode("Current Topology", SANSW_NODE_TYPE_PORT_TOPO, swNode, null);
                string topology = "Unknown";
                // Only code 1 is named. For the current topology every other code shows "Unknown",
                // while the configured topology below maps the same codes to "Auto".
                switch ((int)p.m_topo)
                {
                    case 1:
                        topology = "Point-to-Point";
                        break;

                    default:
                        topology = "Unknown";
                        break;
                }
                tNode.m_itemValue = topology;
                tNode.Text = tNode.m_itemName + ": " + tNode.m_itemValue;
                treeView_sanSw_portSettings.Nodes.Add(tNode);

                // Configured Topology
                tNode = new SsSanSwPortNode("Configured Topology", SANSW_NODE_TYPE_PORT_TOPO_CONF, swNode, null);
                topology = "Auto";
                switch ((int)p.m_topoConf)
                {
                    case 1:
                        topology = "Point-to-Point";
                        break;

                    default:
                        topology = "Auto";
                        break;
                }
                tNode.m_itemValue = topology;
                tNode.Text = tNode.m_itemName + ": " + tNode.m_itemValue;
                treeView_sanSw_portSettings.Nodes.Add(tNode);

                // SFP Type
                tNode = new SsSanSwPortNode("Transceiver Type", SANSW_NODE_TYPE_PORT_SFP, swNode, null);
                string sfpType = "Unknown";
                // Codes are matched exactly: 17 and 33 each name a 10G transceiver, and 1, 2 and 3
                // name slower ones; any other code shows "Unknown".
                switch ((int)p.m_sfpType)
                {
                    case 17:
                        sfpType = "10G SFP+ Fibre";
                        break;

                    case 33:
                        sfpType = "10G SFP+ Twinax";
                        break;

                    case 3:
                        sfpType = "8G SFP+ Fibre";
                        break;

                    case 2:
                        sfpType = "4G SFP Fibre";
                        break;

                    case 1:
                        sfpType = "2G SFP Fibre";
                        break;

                    default:
                        sfpType = "Unknown";
                        break;
                }
                tNode.m_itemValue = sfpType;
                tNode.Text = tNode.m_itemName + ": " + tNode.m_itemValue;
                treeView_sanSw_portSettings.Nodes.Add(tNode);

                // Receive Buffer Count
                tNode = new SsSanSwPortNode("Receiver Buffer Count", SANSW_NODE_TYPE_PORT_RXBUF, swNode, null);
                // The counters from here on are printed with plain ToString, with no sentinel
                // check, unlike the matrix and location rows further down.
                tNode.m_itemValue = p.m_recvBufCnt.ToString();
                tNode.Text = tNode.m_itemName + ": " + tNode.m_itemValue;
                treeView_sanSw_portSettings.Nodes.Add(tNode);

                // Exchange Allocated
                tNode = new SsSanSwPortNode("Exchange Allocated", SANSW_NODE_TYPE_PORT_EXCH_ALLOC, swNode, null);
                tNode.m_itemValue = p.m_exchAlloc.ToString();
                tNode.Text = tNode.m_itemName + ": " + tNode.m_itemValue;
                treeView_sanSw_portSettings.Nodes.Add(tNode);

                // Exchange Available
                tNode = new SsSanSwPortNode("Exchange Available", SANSW_NODE_TYPE_PORT_EXCH_FREE, swNode, null);
                tNode.m_itemValue = p.m_exchFree.ToString();
                tNode.Text = tNode.m_itemName + ": " + tNode.m_itemValue;
                treeView_sanSw_portSettings.Nodes.Add(tNode);

                // vsanId
                tNode = new SsSanSwPortNode("VSAN_ID", SANSW_NODE_TYPE_PORT_VSAN, swNode, null);
                tNode.m_itemValue = p.m_vsanId.ToString();
                tNode.Text = tNode.m_itemName + ": " + tNode.m_itemValue;
                treeView_sanSw_portSettings.Nodes.Add(tNode);

                // vlanId
                tNode = new SsSanSwPortNode("VLAN_ID", SANSW_NODE_TYPE_PORT_VLAN, swNode, null);
                tNode.m_itemValue = p.m_vlanId.ToString();
                tNode.Text = tNode.m_itemName + ": " + tNode.m_itemValue;
                treeView_sanSw_portSettings.Nodes.Add(tNode);

                // protocol
                tNode = new SsSanSwPortNode("Protocol", 16, swNode, null);
                // Uses the line-card protocol worked out at the top of the method, not a field of
                // the port.
                tNode.m_itemValue = fcoeStr;
                tNode.Text = tNode.m_itemName + ": " + tNode.m_itemValue;
                treeView_sanSw_portSettings.Nodes.Add(tNode);

                // FC Frame Size
                tNode = new SsSanSwPortNode("FC Frame Size", SANSW_NODE_TYPE_PORT_FRMSIZE, swNode, null);
                tNode.m_itemValue = p.m_frameSize.ToString();
                tNode.Text = tNode.m_itemName + ": " + tNode.m_itemValue;
                treeView_sanSw_portSettings.Nodes.Add(tNode);

                // MAC MTU
                tNode = new SsSanSwPortNode("Ethernet MAC MTU", SANSW_NODE_TYPE_PORT_MACMTU, swNode, null);
                tNode.m_itemValue = p.m_macMtu.ToString();
                tNode.Text = tNode.m_itemName + ": " + tNode.m_itemValue;
                treeView_sanSw_portSettings.Nodes.Add(tNode);

                // FX WWN
                tNode = new SsSanSwPortNode("Fabric Port WWN", 10, swNode, null);
                // The WWN and MAC strings are shown as stored; a null string just leaves the value
                // blank after concatenation.
                tNode.m_itemValue = p.m_szFxWwn;
                tNode.Text = tNode.m_itemName + ": " + tNode.m_itemValue;
                treeView_sanSw_portSettings.Nodes.Add(tNode);

                // FX MAC
                tNode = new SsSanSwPortNode("Fabric Port MAC", SANSW_NODE_TYPE_PORT_MAC, swNode, null);
                tNode.m_itemValue = p.m_szFxMac;
                tNode.Text = tNode.m_itemName + ": " + tNode.m_itemValue;
                treeView_sanSw_portSettings.Nodes.Add(tNode);

                // Local Port Matrix ID
                tNode = new SsSanSwPortNode("Local Port Matrix ID", SANSW_NODE_TYPE_PORT_MXID, swNode, null);
                tNode.m_itemValue = p.m_mxId.ToString();
                tNode.ForeColor = System.Drawing.Color.DarkGreen;
                tNode.Text = tNode.m_itemName + ": " + tNode.m_itemValue;
                treeView_sanSw_portSettings.Nodes.Add(tNode);

                // Adjacent Port Matrix ID
                tNode = new SsSanSwPortNode("Adjacent Port Matrix ID", SANSW_NODE_TYPE_PORT_ADJ_MXID, swNode, null);
                // uint.MaxValue marks a missing adjacent port and shows as "N/A"; any other value,
                // 0 included, is printed as a number.
                tNode.m_itemValue = (p.m_adjMxId == uint.MaxValue) ? "N/A" : p.m_adjMxId.ToString();
                tNode.ForeColor = System.Drawing.Color.DarkGreen;
                tNode.Text = tNode.m_itemName + ": " + tNode.m_itemValue;
                treeView_sanSw_portSettings.Nodes.Add(tNode);

                // Adjacent Port Device Type
                tNode = new SsSanSwPortNode("Adjacent Port Device Type", SANSW_NODE_TYPE_PORT_ADJ_TYPE, swNode, null);
                string connInfo = "No Connect";
                // Uses the same adjType codes as the cable row, but unmatched values keep "No
                // Connect", and this text also starts the location row below.
                switch ((int)p.m_adjType)
                {
                    case 1:
                        connInfo = "Client Host";
                        break;

                    case 2:
                        connInfo = "Storage Device";
                        break;

                    case 3:
                        connInfo = "SAN Switch";
                        break;

                    default:
                        break;
                }
                tNode.m_itemValue = connInfo;
                tNode.ForeColor = System.Drawing.Color.DarkGreen;
                tNode.Text = tNode.m_itemName + ": " + tNode.m_itemValue;
                treeView_sanSw_portSettings.Nodes.Add(tNode);

                // Adjacent Port Location
                tNode = new SsSanSwPortNode("Adjacent Port Location", SANSW_NODE_TYPE_PORT_ADJ_LOC, swNode, null);
                // Each part is checked against uint.MaxValue on its own. For example, adjType 3
                // with indices 2, 0 and 5 shows "SAN Switch [2].[0].[5]", and a port with no
                // connection whose three indices all hold the sentinel shows "No Connect
                // [N/A].[N/A].[N/A]".
                string adjLocationEntityIdx = (p.m_adjLocEntityIdx == uint.MaxValue) ? "N/A" : p.m_adjLocEntityIdx.ToString();
                string adjLocationModIdx = (p.m_adjLocModuleIdx == uint.MaxValue) ? "N/A" : p.m_adjLocModuleIdx.ToString();
                string adjLocationPortIdx = (p.m_adjLocPortIdx == uint.MaxValue) ? "N/A" : p.m_adjLocPortIdx.ToString();
                tNode.m_itemValue = connInfo + " [" + adjLocationEntityIdx + "].[" + adjLocationModIdx + "].[" + adjLocationPortIdx + "]";
                tNode.ForeColor = System.Drawing.Color.DarkGreen;
                tNode.Text = tNode.m_itemName + ": " + tNode.m_itemValue;
                treeView_sanSw_portSettings.Nodes.Add(tNode);

                // Logged in Node List
                tNode = new SsSanSwPortNode("Number of Logged in devices", SANSW_NODE_TYPE_PORT_LOGI_ROOT, swNode, null);
                // The root row carries the login count, and each login becomes a child row whose
                // parent argument is this root.
                tNode.m_itemValue = p.m_logins.Count.ToString();
                tNode.ForeColor = System.Drawing.Color.Black;
                int loginCount = p.m_logins.Count;
                for (int i = 0; i < loginCount; i++)
                {
                    SsSanSwPortNode pNode = new SsSanSwPortNode("LOGI NODE", SANSW_NODE_TYPE_PORT_LOGI, swNode, tNode);
                    SsSanSwModPortLogin ssLogin = (SsSanSwModPortLogin)p.m_logins[i];
                    // The port ID is printed as six upper-case hex digits, zero padded; for
                    // example, 0x10200 becomes "010200". WWPN, MAC and ID are separated by single
                    // spaces.
                    pNode.Text = ssLogin.m_szWwpn + " " + ssLogin.m_szMac + " " + ssLogin.m_portId.ToString("X6");
                    tNode.Nodes.Add(pNode);
                }
                tNode.Text = tNode.m_itemName + ": " + tNode.m_itemValue;
                treeView_sanSw_portSettings.Nodes.Add(tNode);
                // Expanded after being added to the tree so that every login child shows without a
                // click.
                tNode.ExpandAll();

                // When a port is selected while adding/deleting/setting an item, hide ths config item panel
                if (panel_sanSw_configItem.Visible)
                {
                    panel_sanSw_configItem.Visible = false;
                }
            }
            return;
        }

        /// <summary>
        /// Runs under m_sanSwAccessLock and compares the sender with each panel in sanSwPortArray
        /// to find its GUI index. The old line-card and port selection, the focus markers and the
        /// settings tree are cleared first, so clicking a gray panel leaves nothing selected.
        /// Errors, including the two thrown checks, are only logged, and mutexOwnership makes sure
        /// the lock is released on both paths.
        /// </summary>
        private void ssSanSwPortPanel_MouseClick(object sender, EventArgs e)
        {
            System.Reflection.MethodBase med = System.Reflection.MethodBase.GetCurrentMethod();
            string medIdentifier = "(" + med.Name + ") >> ";
            bool mutexOwnership = false;

            int portIdx = 0;

            try
            {
                m_sanSwAccessLock.WaitOne();
                mutexOwnership = true;

                // selectedSanSw is -1 after sanSwCommon_initSanSwGui until a switch is picked;
                // this throw skips all the GUI changes below.
                if (selectedSanSw == -1)
                {
                    throw new Exception("No switch node is selected");
                }

                SsSanSwNode selSwNode = (SsSanSwNode)treeView_sanSw_swList.SelectedNode;
                // Only node type 1 is accepted here; any other selected node in the switch tree
                // aborts before the selection is cleared.
                if (selSwNode.m_nodeType != 1)
                {
                    throw new Exception("The selected node is not a switch node");
                }

                selectedSanSwLc = -1;
                selectedSanSwLcPort = -1;
                for (int i = 0; i < 8; i++)
                {
                    Label lsw = (Label)sanSwLcFocusArray[i];
                    lsw.Visible = false;
                }
                label_sanSw_selectedLineCard.Text = "LC:";
                label_sanSw_selectedPort.Text = "Port:";
                treeView_sanSw_portSettings.Nodes.Clear();

                // The loop stops at the first panel that matches the sender.
                for (int i = 0; i < 512; i++)
                {
                    Panel p = (Panel)sanSwPortArray[i];
                    if (p == (Panel)sender)
                    {
                        // Gray is the colour sanSwCommon_resetSanSwPortArrayGui gives every panel,
                        // so a gray port is treated as not selectable and the cleared selection
                        // stays.
                        if (p.BackColor == System.Drawing.Color.Gray)
                        {
                            break;
                        }
                        else
                        {
                            // The marker for the panel's line card is moved 3 pixels right and
                            // down from the panel's corner. With one marker label per line card,
                            // each card shows at most one marker.
                            int focusPanelX = p.Location.X + 3;
                            int focusPanelY = p.Location.Y + 3;
                            // The line card comes from the GUI index, at 64 panels per card; for
                            // example, panel 130 is on line card 2.
                            int focusPanelLcIdx = (int)(i / 64);

                            Label focusLabel = (Label)sanSwLcFocusArray[focusPanelLcIdx];
                            focusLabel.Location = new System.Drawing.Point(focusPanelX, focusPanelY);
                            focusLabel.Visible = true;

                            // The port number comes from the physical index instead. If
                            // sanSwPortPhy2Gui[200] holds 130, portIdx is 200 and the port is 200
                            // % 64 = 8, so the grid position and the port number need not line up.
                            portIdx = sanSwCommon_getSanSwPhyPortIdxByGuiIdx(i);
                            selectedSanSwLc = focusPanelLcIdx;
                            selectedSanSwLcPort = ((int)(portIdx % 64));

                            label_sanSw_selectedLineCard.Text = "LC:" + selectedSanSwLc;
                            label_sanSw_selectedPort.Text = "Port:" + selectedSanSwLcPort;

                            // Called while the lock is still held; the config buttons are then
                            // refreshed for the newly selected port.
                            sanSwLoad_showSanSwPortSettings(selectedSanSw, selectedSanSwLc, selectedSanSwLcPort, selSwNode);
                            sanSwConfig_enableDisableCurrentConfButtons();

                            break;
                        }
                    }
                }

                // The flag is cleared right after the release so the catch block does not release
                // the mutex a second time.
                m_sanSwAccessLock.ReleaseMutex();
                mutexOwnership = false;

            }
            catch (Exception exception)
            {
                // Releases only if the try block got past WaitOne and had not yet released the
                // mutex.
                if (mutexOwnership)
                {
                    m_sanSwAccessLock.ReleaseMutex();
                }
                m_writeLog(medIdentifier + exception.Message, StatusType.ERROR);
            }
            return;
        }

        /// <summary>
        /// Records the node type as selectedSanSwItem, clears the item name, value and option list,
        /// hides the config panel, and then hands the node to sanSwConfig_swOrPortItemSelected, all
        /// under m_sanSwAccessLock. Exceptions are logged with the method name as a prefix.
        /// </summary>
        private void sanSwLoad_swPortNodeSelected(SsSanSwPortNode theNode)
        {
            System.Reflection.MethodBase med = System.Reflection.MethodBase.GetCurrentMethod();
            string medIdentifier = "(" + med.Name + ") >> ";
            bool mutexOwnership = false;

            int nodeType = theNode.m_nodeType;
            try
            {
                m_sanSwAccessLock.WaitOne();
                mutexOwnership = true;

                selectedSanSwItem = theNode.m_nodeType;

                textBox_sanSw_itemName.Clear();
                textBox_sanSw_itemValue.Clear();
                listBox_sanSw_itemOptions.Items.Clear();

                if (panel_sanSw_configItem.Visible)
                {
                    panel_sanSw_configItem.Visible = false;
                }

                sanSwConfig_swOrPortItemSelected(theNode);

                m_sanSwAccessLock.ReleaseMutex();
                mutexOwnership = false;
            }
            catch (Exception exception)
            {
                if (mutexOwnership)
                {
                    m_sanSwAccessLock.ReleaseMutex();
                }

                m_writeLog(medIdentifier + exception.Message, StatusType.ERROR);
            }

            return;
        }

        /// <summary>
        /// Clicking the node that is already selected does nothing, so its selection handling is
        /// not run again. Otherwise the old node's highlight is removed before the new one is
        /// applied.
        /// </summary>
        private void treeView_sanSw_portSettings_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            if (treeView_sanSw_portSettings.SelectedNode != null)
            {
                if (treeView_sanSw_portSettings.SelectedNode == e.Node)
                {
                    return;
                }
            }

            if (prevSelectedSanSwPortNode != null)
            {
                // Restores the default colours and a regular 8.25 pt Courier New font on the last
                // highlighted node; this has to run before prevSelectedSanSwPortNode is
                // overwritten.
                prevSelectedSanSwPortNode.ForeColor = System.Drawing.SystemColors.WindowText;
                prevSelectedSanSwPortNode.BackColor = System.Drawing.SystemColors.Window;
                prevSelectedSanSwPortNode.NodeFont = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            }

            treeView_sanSw_portSettings.SelectedNode = e.Node;
            // A null node returns after the old highlight is already gone, leaving no node
            // highlighted.
            if (e.Node == null)
            {
                return;
            }

            // The cast relies on tree nodes being SsSanSwPortNode, which is the type
            // sanSwLoad_showSanSwPortSettings adds.
            SsSanSwPortNode selectedNode = (SsSanSwPortNode)e.Node;
            prevSelectedSanSwPortNode = selectedNode;
            // Blue on yellow in bold italic marks the current item; the KeyUp handler applies the
            // same style.
            selectedNode.ForeColor = System.Drawing.Color.Blue;
            selectedNode.BackColor = System.Drawing.Color.Yellow;
            selectedNode.NodeFont = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((byte)(0)));

            sanSwLoad_swPortNodeSelected(selectedNode);
            return;
        }

        /// <summary>
        /// Mirrors the mouse handler for the keyboard, restyling whatever node the tree has
        /// selected when a key is released. There is no same-node check here, so any key release
        /// runs sanSwLoad_swPortNodeSelected again for the current node.
        /// </summary>
        private void treeView_sanSw_portSettings_KeyUp(object sender, KeyEventArgs e)
        {
            if (treeView_sanSw_portSettings.SelectedNode == null)
            {
                return;
            }

            if (prevSelectedSanSwPortNode != null)
            {
                prevSelectedSanSwPortNode.ForeColor = System.Drawing.SystemColors.WindowText;
                prevSelectedSanSwPortNode.BackColor = System.Drawing.SystemColors.Window;
                prevSelectedSanSwPortNode.NodeFont = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            }

            SsSanSwPortNode selectedNode = (SsSanSwPortNode)treeView_sanSw_portSettings.SelectedNode;
            prevSelectedSanSwPortNode = selectedNode;
            selectedNode.ForeColor = System.Drawing.Color.Blue;
            selectedNode.BackColor = System.Drawing.Color.Yellow;
            selectedNode.NodeFont = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((byte)(0)));

            sanSwLoad_swPortNodeSelected(selectedNode);
            return;
        }

        /// <summary>
        /// One flag drives the switch, port and item editing controls together. Enabling also
        /// clears the count fields, the item value and the option list so no earlier input carries
        /// over, while disabling leaves their text in place.
        /// </summary>
        private void sanSwCommon_enableDisableSanSwConfig(bool enable)
        {
            button_sanSw_addSw.Enabled = enable;
            button_sanSw_cloneSw.Enabled = enable;
            button_sanSw_delSw.Enabled = enable;
            button_sanSw_undoSwOp.Enabled = enable;

            // power off/on - always disable
            button_sanSw_powerOff.Enabled = false;
            button_sanSw_powerOn.Enabled = false;

            textBox_sanSw_cloneCnt.Enabled = enable;
            textBox_sanSw_lcCnt.Enabled = enable;
            textBox_sanSw_lcPortCnt.Enabled = enable;

            button_sanSw_enablePort.Enabled = enable;
            button_sanSw_disablePort.Enabled = enable;
            button_sanSw_cablePull.Enabled = enable;
            button_sanSw_undoPortEnableAndCable.Enabled = enable;

            textBox_sanSw_itemValue.Enabled = enable;
            listBox_sanSw_itemOptions.Enabled = enable;
            button_sanSw_addItem.Enabled = enable;
            button_sanSw_delItem.Enabled = enable;
            button_sanSw_setItem.Enabled = enable;
            button_sanSw_undoItem.Enabled = enable;

            button_sanSw_commitChanges.Enabled = enable;
            button_sanSw_cancelChanges.Enabled = enable;

            if (enable)
            {
                textBox_sanSw_lcCnt.Text = "";
                textBox_sanSw_lcPortCnt.Text = "";
                textBox_sanSw_cloneCnt.Text = "";
                textBox_sanSw_itemValue.Text = "";
                listBox_sanSw_itemOptions.Items.Clear();
            }

            return;
        }

        /// <summary>
        /// Returns the port grid to its empty look: all 8 focus markers hidden, all 512 panels
        /// gray, and all 8 line-card labels reading "Empty" in white on gray. It also clears the
        /// line-card and port selection and the settings tree, but leaves selectedSanSw unchanged.
        /// </summary>
        private void sanSwCommon_resetSanSwPortArrayGui()
        {
            for (int i = 0; i < 8; i++)
            {
                Label swPanel = (Label)sanSwLcFocusArray[i];
                swPanel.Visible = false;
            }

            for (int i = 0; i < 512; i++)
            {
                Panel swPanel = (Panel)sanSwPortArray[i];
                swPanel.BackColor = System.Drawing.Color.Gray;
            }

            for (int i = 0; i < 8; i++)
            {
                Label panel = (Label)sanSwLcTypeArray[i];
                panel.ForeColor = System.Drawing.Color.White;
                panel.BackColor = System.Drawing.Color.Gray;
                panel.Text = "Empty";
            }
                
            label_sanSw_selectedSwitch.Text = "SW:";
            label_sanSw_selectedLineCard.Text = "LC:";
            label_sanSw_selectedPort.Text = "Port:";

            selectedSanSwLc = -1;
            selectedSanSwLcPort = -1;

            treeView_sanSw_portSettings.Nodes.Clear();
            textBox_sanSw_itemName.Text = "";
            textBox_sanSw_itemValue.Text = "";
            listBox_sanSw_itemOptions.Items.Clear();

            return;
        }

        /// <summary>
        /// Resets the whole SAN switch page to its start state with config mode off. Both trees are
        /// emptied, the selection indices go back to -1 (and the item to 0), the highlight
        /// references are dropped and the grid is reset. Of the two config-mode buttons, only
        /// confOn is left enabled, and it is shown in yellow.
        /// </summary>
        private void sanSwCommon_initSanSwGui()
        {
            treeView_sanSw_swList.Nodes.Clear();
            treeView_sanSw_portSettings.Nodes.Clear();
            prevSelectedSanSwNode = null;
            prevSelectedSanSwPortNode = null;

            selectedSanSw = -1;
            selectedSanSwLc = -1;
            selectedSanSwLcPort = -1;
            selectedSanSwItem = 0;
            label_sanSw_selectedSw.Text = "Selected Switch:";
            label_sanSw_selectedSwitch.Text = "SW:";
            label_sanSw_selectedLineCard.Text = "LC:";
            label_sanSw_selectedPort.Text = "Port:";
            textBox_sanSw_itemName.Text = "";

            sanSwCommon_resetSanSwPortArrayGui();

            // Clears bit 0x8 of m_outstdSaveFlags and keeps the others; for example, 0xC becomes
            // 0x4.
            m_outstdSaveFlags = m_outstdSaveFlags & ~0x8u;

            m_isConfSanSwOptionOn = false;
            button_sanSw_confOff.BackColor = System.Drawing.SystemColors.Control;
            button_sanSw_confOff.Enabled = false;
            sanSwCommon_enableDisableSanSwConfig(false);
            button_sanSw_confOn.BackColor = System.Drawing.Color.Yellow;
            button_sanSw_confOn.Enabled = true;
            label_sanSw_confOnOff.Text = "Config SAN Switch Option OFF";
            return;
        }

        /// <summary>
        /// Indexes by list position at each level and returns null as soon as an index is at or
        /// past the count of its list.
        /// </summary>
        private SsSanSwModPort sanSwCommon_getSanSwPortByIdx(int swIdx, int lcIdx, int portIdx)
        {
            SsSanSwModPort retPort = null;
            if (swIdx >= m_sanSwData.m_switches.Count)
            {
                return null;
            }

            SsSanSw sw = (SsSanSw)m_sanSwData.m_switches[swIdx];
            if (lcIdx >= sw.m_mods.Count)
            {
                return null;
            }

            SsSanSwMod lcMod = (SsSanSwMod)sw.m_mods[lcIdx];
            if (portIdx >= lcMod.m_ports.Count)
            {
                return null;
            }

            retPort = (SsSanSwModPort)lcMod.m_ports[portIdx];
            return retPort;
        }

        /// <summary>
        /// Unlike the port lookup, this matches the stored m_swIdx and m_modIdx fields rather than
        /// list positions, and returns the first line card that matches; it returns null when no
        /// switch or card matches.
        /// </summary>
        private SsSanSwMod sanSwCommon_getSanSwModByIdx(int swIdx, int lcIdx)
        {
            SsSanSwMod retMod = null;
            int swCount = m_sanSwData.m_switches.Count;
            for (int i = 0; i < swCount; i++)
            {
                SsSanSw sw = (SsSanSw)m_sanSwData.m_switches[i];
                if (sw.m_swIdx == swIdx)
                {
                    int lcCount = sw.m_mods.Count;
                    for (int j = 0; j < lcCount; j++)
                    {
                        SsSanSwMod lc = (SsSanSwMod)sw.m_mods[j];
                        if (lc.m_modIdx == lcIdx)
                        {
                            return lc;
                        }
                    }
                }
            }
            return retMod;
        }

        /// <summary>
        /// Returns null when selectedSanSw is -1 or past the end of m_switches.
        /// </summary>
        private SsSanSw sanSwCommon_getSelectedSw()
        {
            SsSanSw retSw = null;
            if ((selectedSanSw >= 0) && (selectedSanSw < m_sanSwData.m_switches.Count))
            {
                retSw = (SsSanSw)m_sanSwData.m_switches[selectedSanSw];
            }
            return retSw;
        }

        /// <summary>
        /// Reverse lookup of sanSwPortPhy2Gui: returns the first physical index whose entry equals
        /// guiIdx. When no entry matches it returns 0, the same value as a match at physical index
        /// 0.
        /// </summary>
        private int sanSwCommon_getSanSwPhyPortIdxByGuiIdx(int guiIdx)
        {
            int retIdx = 0;

            for (int i = 0; i < 512; i++)
            {
                int guiIdx2 = sanSwPortPhy2Gui[i];
                if (guiIdx == guiIdx2)
                {
                    return i;
                }
            }

            return retIdx;
        }

        /// <summary>
        /// Builds on the selected switch; returns null if either the switch or selectedSanSwLc is
        /// out of range.
        /// </summary>
        private SsSanSwMod sanSwCommon_getSelectedSwLc()
        {
            SsSanSwMod retSwMod = null;
            SsSanSw sel = sanSwCommon_getSelectedSw();
            if (sel != null)
            {
                int lcCnt = sel.m_mods.Count;
                if ((selectedSanSwLc >= 0) && (selectedSanSwLc < lcCnt))
                {
                    retSwMod = (SsSanSwMod)sel.m_mods[selectedSanSwLc];
                }
            }
            return retSwMod;
        }

        /// <summary>
        /// Returns null when the switch, line card or port selection is out of range.
        /// </summary>
        private SsSanSwModPort sanSwCommon_getSelectedSwLcPort()
        {
            SsSanSwModPort retSwModPort = null;
            SsSanSwMod mod = sanSwCommon_getSelectedSwLc();
            if (mod != null)
            {
                int portCnt = mod.m_ports.Count;
                if ((selectedSanSwLcPort >= 0) && (selectedSanSwLcPort < portCnt))
                {
                    retSwModPort = (SsSanSwModPort)mod.m_ports[selectedSanSwLcPort];
                }
            }
            return retSwModPort;
        }

        /// <summary>
        /// Uses the same bounds checks as the live-data getters but reads m_sanSwUndoDataCopy, and
        /// returns null when there is no undo copy.
        /// </summary>
        private SsSanSw sanSwCommon_getSwUndoCopyByIdx(int swIdx)
        {
            SsSanSw retSw = null;
            if (m_sanSwUndoDataCopy != null)
            {
                if ((swIdx >= 0) && (swIdx < m_sanSwUndoDataCopy.m_switches.Count))
                {
                    retSw = (SsSanSw)m_sanSwUndoDataCopy.m_switches[swIdx];
                }
            }
            return retSw;
        }

        private SsSanSwMod sanSwCommon_getSwModUndoCopyByIdx(int swIdx, int lcIdx)
        {
            SsSanSwMod retMod = null;
            SsSanSw sw = sanSwCommon_getSwUndoCopyByIdx(swIdx);
            if (sw != null)
            {
                if ((lcIdx >= 0) && (lcIdx < sw.m_mods.Count))
                {
                    retMod = (SsSanSwMod)sw.m_mods[lcIdx];
                }
            }
            return retMod;
        }

        /// <summary>
        /// Walks switch, line card and port in the undo copy by position; a missing level at any
        /// step gives null.
        /// </summary>
        private SsSanSwModPort sanSwCommon_getSwModPortUndoCopyByIdx(int swIdx, int lcIdx, int portIdx)
        {
            SsSanSwModPort retPort = null;
            SsSanSwMod lcMod = sanSwCommon_getSwModUndoCopyByIdx(swIdx, lcIdx);
            if (lcMod != null)
            {
                if ((portIdx >= 0) && (portIdx < lcMod.m_ports.Count))
                {
                    retPort = (SsSanSwModPort)lcMod.m_ports[portIdx];
                }
            }
            return retPort;
        }

        /// <summary>
        /// The order matters. sanSwCommon_initSanSwGui empties the trees and turns config mode off
        /// before the switch list is reloaded from m_sanSwData; then the mx link table is rolled
        /// back and the config panel hidden.
        /// </summary>
        private void sanSwCommon_reloadCurrentData()
        {
            sanSwCommon_initSanSwGui();
            sanSwLoad_loadSanSwList(m_sanSwData);

            sanSwConfig_rollbackSwMxLinkTable();

            // Hide Auxiliary Config GUIs
            if (panel_sanSw_configItem.Visible)
            {
                panel_sanSw_configItem.Visible = false;
            }
        }

        /// <summary>
        /// Builds a digit string with one character per line card, highest index first, so line
        /// card 0 is the rightmost character. The leading "0" keeps the string non-empty when the
        /// switch has no line cards. Example: three cards where only cards 0 and 2 are FCoE give
        /// "0101", which is then passed to SsConst.ssHexStringToUint.
        /// </summary>
        private uint sanSwCommon_getLcFcoeBits(SsSanSw sw)
        {
            uint retFcoeBits = 0;
            string strBits = "0";
            int lastLc = sw.m_mods.Count - 1;

            for (int i = lastLc; i >= 0; i--)
            {
                SsSanSwMod cardMod = (SsSanSwMod)sw.m_mods[i];
                if (cardMod.m_isFcoe == 1)
                {
                    strBits += "1";
                }
                else
                {
                    strBits += "0";
                }
            }

            retFcoeBits = SsConst.ssHexStringToUint(strBits);
            return retFcoeBits;
        }
    }
}
