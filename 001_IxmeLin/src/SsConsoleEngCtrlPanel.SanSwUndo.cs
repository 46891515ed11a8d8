/*
 * Handles the SAN switch tab of this form. It covers undoing single switch or port items, pulling
 * a cable, enabling or disabling a port, adding, deleting and cloning switches, undoing the last
 * switch operation, and committing or cancelling changes. All of these work on the shared fabric
 * in m_sanSwData and on the selection fields selectedSanSw, selectedSanSwLc and
 * selectedSanSwLcPort. Before each add, delete, clone, cable pull, enable or disable, the fabric
 * is cloned into m_sanSwUndoDataCopy; the whole-fabric undo restores that copy, while item undos
 * read per-switch or per-port backups fetched by index. Each button handler except commit and
 * cancel runs the offline sanity check first, then does its work while holding the
 * m_sanSwAccessLock mutex, releasing it either on the normal path or in the catch block. Handlers
 * that change the fabric OR the value 8 into m_outstdSaveFlags, the same value commit passes to
 * ssSaveEngineConfig.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Net.Sockets;
using System.Reflection;

using SimSANs_v4_Common;

namespace IxmeLin
{
    public partial class SsConsoleEngCtrlPanel : Form
    {

        /// <summary>
        /// Restores the data rate from the port's undo copy only when the two values differ, so an
        /// undo with nothing changed skips the redraw. The redraw uses the selection fields rather
        /// than the port argument, so the caller must pass the port that is currently selected.
        /// </summary>
        private void sanSwConfig_undoPortDataRate(SsSanSwModPort port, SsSanSwModPort portCopy, SsSanSwPortNode portItemNode, SsSanSwNode swNode)
        {
            if (port.m_dataRateConf != portCopy.m_dataRateConf)
            {
                port.m_dataRateConf = portCopy.m_dataRateConf;
                sanSwLoad_showSanSwPortSettings(selectedSanSw, selectedSanSwLc, selectedSanSwLcPort, swNode);
            }
        }

        /// <summary>
        /// Restores the topology setting from the port's undo copy. As with the data rate, the
        /// settings view is redrawn only when a value actually changes, and the redraw shows the
        /// selected port.
        /// </summary>
        private void sanSwConfig_undoPortTopo(SsSanSwModPort port, SsSanSwModPort portCopy, SsSanSwPortNode portItemNode, SsSanSwNode swNode)
        {
            if (port.m_topoConf != portCopy.m_topoConf)
            {
                port.m_topoConf = portCopy.m_topoConf;
                sanSwLoad_showSanSwPortSettings(selectedSanSw, selectedSanSwLc, selectedSanSwLcPort, swNode);
            }
        }

        /// <summary>
        /// The SFP type can only be restored while m_engState is 0. The check runs before the
        /// comparison, so even an undo that would change nothing fails while the engine is in any
        /// other state; the exception reaches the caller's catch.
        /// </summary>
        private void sanSwConfig_undoPortSfp(SsSanSwModPort port, SsSanSwModPort portCopy, SsSanSwPortNode portItemNode, SsSanSwNode swNode)
        {
            if (m_engState != 0)
            {
                throw new Exception("Unable to undo " + portItemNode.m_itemName + " for online engine. Please stop engine from [Engine Control] tab first!");
            }

            if (port.m_sfpType != portCopy.m_sfpType)
            {
                port.m_sfpType = portCopy.m_sfpType;
                sanSwLoad_showSanSwPortSettings(selectedSanSw, selectedSanSwLc, selectedSanSwLcPort, swNode);
            }
        }

        /// <summary>
        /// Restores the receive buffer count from the undo copy. The redraw is skipped when the
        /// value already matches.
        /// </summary>
        private void sanSwConfig_undoPortRxBuffCnt(SsSanSwModPort port, SsSanSwModPort portCopy, SsSanSwPortNode portItemNode, SsSanSwNode swNode)
        {
            if (port.m_recvBufCnt != portCopy.m_recvBufCnt)
            {
                port.m_recvBufCnt = portCopy.m_recvBufCnt;
                sanSwLoad_showSanSwPortSettings(selectedSanSw, selectedSanSwLc, selectedSanSwLcPort, swNode);
            }
        }

        /// <summary>
        /// Restores the exchange allocation count from the undo copy. The redraw is skipped when
        /// the value already matches.
        /// </summary>
        private void sanSwConfig_undoPortExchAllocCnt(SsSanSwModPort port, SsSanSwModPort portCopy, SsSanSwPortNode portItemNode, SsSanSwNode swNode)
        {
            if (port.m_exchAlloc != portCopy.m_exchAlloc)
            {
                port.m_exchAlloc = portCopy.m_exchAlloc;
                sanSwLoad_showSanSwPortSettings(selectedSanSw, selectedSanSwLc, selectedSanSwLcPort, swNode);
            }
        }

        /// <summary>
        /// Only a difference in m_adjMxId triggers the restore. When it differs, all of the
        /// adjacency fields and the cable flag are copied back together, keeping them consistent
        /// with each other.
        /// </summary>
        private void sanSwConfig_undoPortAdjLoc(SsSanSwModPort port, SsSanSwModPort portCopy, SsSanSwPortNode portItemNode, SsSanSwNode swNode)
        {
            if (port.m_adjMxId != portCopy.m_adjMxId)
            {
                port.m_adjMxId = portCopy.m_adjMxId;
                port.m_adjLocEntityIdx = portCopy.m_adjLocEntityIdx;
                port.m_adjLocModuleIdx = portCopy.m_adjLocModuleIdx;
                port.m_adjLocPortIdx = portCopy.m_adjLocPortIdx;
                port.m_adjType = portCopy.m_adjType;
                port.m_cablePushed = portCopy.m_cablePushed;

                // The link table is rolled back after the port's adjacency fields are restored and
                // before the settings view is redrawn.
                sanSwConfig_rollbackSwMxLinkTable();
                sanSwLoad_showSanSwPortSettings(selectedSanSw, selectedSanSwLc, selectedSanSwLcPort, swNode);
            }
        }

        /// <summary>
        /// sanSwConfig_getItemNodeAndData returns the selected item code and fills sw or port (plus
        /// their tree nodes). The matching backup is fetched and its index is checked, and then the
        /// code is dispatched to a validate-and-undo pair. Any exception raised along the way ends
        /// up in one catch that releases the mutex and shows the message.
        /// </summary>
        private void button_sanSw_undoItem_Click(object sender, EventArgs e)
        {
            if (!sanSwConfig_sanityCheckForOfflineOp("undo item", sender, e))
            {
                return;
            }
            MethodBase currentMethod = System.Reflection.MethodInfo.GetCurrentMethod();
            string methodHeader = "(" + currentMethod.Name + ") >> ";
            // Records whether this handler holds the mutex, so the catch block releases it only
            // when WaitOne has actually returned.
            bool lockByMe = false;

            try
            {
                // Blocks until no other handler holds the SAN switch lock, so the fabric is not
                // changed while another handler is part-way through.
                m_sanSwAccessLock.WaitOne();
                lockByMe = true;
                {
                    SsSanSw sw = null;
                    SsSanSwModPort port = null;
                    SsSanSwNode swNode = null;
                    SsSanSwPortNode portItemNode = null;
                    // Which of sw, port, swNode and portItemNode end up non-null depends on the
                    // kind of item that is selected. The returned code chooses the case below.
                    int currentSelectMenuItem = sanSwConfig_getItemNodeAndData(ref sw, ref port, ref swNode, ref portItemNode);

                    SsSanSw swCopy = null;
                    SsSanSwModPort portCopy = null;
                    // A switch item takes priority. The port branch runs only when sw is null.
                    if (sw != null)
                    {
                        // The switch backup is looked up by the selected switch index. A null
                        // result or a different m_swIdx means the backup does not describe this
                        // switch, so the undo is refused.
                        swCopy = sanSwCommon_getSwUndoCopyByIdx(selectedSanSw);
                        if (swCopy == null)
                        {
                            throw new Exception("Unable to locate switch data backup");
                        }
                        if (sw.m_swIdx != swCopy.m_swIdx)
                        {
                            throw new Exception("Mismatch switch index " + sw.m_swIdx + ", " + swCopy.m_swIdx);
                        }
                    }
                    else if (port != null)
                    {
                        // The port backup is keyed by switch, line card and port index. The
                        // m_portIdx comparison guards against a backup that belongs to another
                        // port.
                        portCopy = sanSwCommon_getSwModPortUndoCopyByIdx(selectedSanSw, selectedSanSwLc, selectedSanSwLcPort);
                        if (portCopy == null)
                        {
                            throw new Exception("Unable to locate port data backup");
                        }
                        if (port.m_portIdx != portCopy.m_portIdx)
                        {
                            throw new Exception("Mismatch port index " + port.m_portIdx + ", " + portCopy.m_portIdx);
                        }
                        // For a port item, the switch node is taken again from the tree. Only a
                        // node whose m_nodeType is 1 is accepted, and port undos need it for the
                        // settings redraw.
                        if (treeView_sanSw_swList.SelectedNode != null)
                        {
                            swNode = (SsSanSwNode)treeView_sanSw_swList.SelectedNode;
                            if (swNode.m_nodeType != 1)
                            {
                                swNode = null;
                            }
                        }
                        if (swNode == null)
                        {
                            throw new Exception("No switch node was selected");
                        }
                    }

                    // Each case validates the item against its node before calling the helper.
                    // Switch-item cases use swNode and sw, and port-item cases use portItemNode,
                    // port and portCopy. A code with no case throws.
                    switch (currentSelectMenuItem)
                    {
                        case 2:
                            sanSwConfig_validateSwItem(swNode.m_itemName, sw, swNode);
                            sanSwConfig_undoAlias(sw, swCopy, swNode);
                            break;
                        case 5:
                        case 6:
                        case 45:
                            sanSwConfig_validateSwItem(swNode.m_itemName, sw, swNode);
                            // Cases 5, 6 and 45 do not use a per-item backup; they restore the
                            // whole fabric snapshot. If no snapshot has been taken yet, only a
                            // message box is shown, and the mutex is still released on the normal
                            // path.
                            if (m_sanSwUndoDataCopy != null)
                            {
                                // The snapshot is cloned rather than assigned, so it stays
                                // untouched and can be restored again.
                                m_sanSwData = (SsSanFabric)m_sanSwUndoDataCopy.Clone();
                                sanSwCommon_reloadCurrentData();
                            }
                            else
                            {
                                MessageBox.Show("Unable to undo " + swNode.m_itemName);
                            }
                            break;
                        case 13:
                            sanSwConfig_validatePortItem(portItemNode.m_itemName, port, portItemNode);
                            sanSwConfig_undoPortRxBuffCnt(port, portCopy, portItemNode, swNode);
                            break;
                        case SANSW_NODE_TYPE_PORT_EXCH_ALLOC:
                            sanSwConfig_validatePortItem(portItemNode.m_itemName, port, portItemNode);
                            sanSwConfig_undoPortExchAllocCnt(port, portCopy, portItemNode, swNode);
                            break;
                        case 34:
                            sanSwConfig_validateSwItem(swNode.m_itemName, sw, swNode);
                            sanSwConfig_undoVendor(sw, swCopy, swNode);
                            break;
                        case 36:
                            sanSwConfig_validatePortItem(portItemNode.m_itemName, port, portItemNode);
                            sanSwConfig_undoPortDataRate(port, portCopy, portItemNode, swNode);
                            break;
                        case 38:
                            sanSwConfig_validatePortItem(portItemNode.m_itemName, port, portItemNode);
                            sanSwConfig_undoPortTopo(port, portCopy, portItemNode, swNode);
                            break;
                        case 39:
                            sanSwConfig_validatePortItem(portItemNode.m_itemName, port, portItemNode);
                            sanSwConfig_undoPortSfp(port, portCopy, portItemNode, swNode);
                            break;
                        case 26:
                            sanSwConfig_validatePortItem(portItemNode.m_itemName, port, portItemNode);
                            sanSwConfig_undoPortAdjLoc(port, portCopy, portItemNode, swNode);
                            break;
                        default:
                            // The exception is caught below, which releases the mutex and reports
                            // the unknown code.
                            throw new Exception("Unknown node type (" + currentSelectMenuItem + ") selected");
                    }
                }
                // The flag is cleared right after the release, so a later exception cannot release
                // the mutex a second time.
                m_sanSwAccessLock.ReleaseMutex();
                lockByMe = false;

            }
            catch (Exception exc)
            {
                // Releases only if WaitOne succeeded; if the exception came from WaitOne itself,
                // nothing is released.
                if (lockByMe)
                {
                    m_sanSwAccessLock.ReleaseMutex();
                }
                MessageBox.Show("ERROR: SAN Switch Set Item (" + exc.Message + ")");
            }
        }

        /// <summary>
        /// Copies the chosen option into the item value box under the SAN switch lock. A selected
        /// item that is not a string makes the cast throw, and the catch then reports it.
        /// </summary>
        private void listBox_sanSw_itemOptions_SelectedIndexChanged(object sender, EventArgs e)
        {
            MethodBase currentMethod = System.Reflection.MethodInfo.GetCurrentMethod();
            string methodHeader = "(" + currentMethod.Name + ") >> ";
            bool lockByMe = false;

            try
            {
                m_sanSwAccessLock.WaitOne();
                lockByMe = true;
                {
                    // When the item name is exactly "FCoE LC Installed", choosing an option leaves
                    // the value box unchanged.
                    if (textBox_sanSw_itemName.Text != "FCoE LC Installed")
                    {
                        textBox_sanSw_itemValue.Text = (string)listBox_sanSw_itemOptions.SelectedItem;
                    }


                }
                m_sanSwAccessLock.ReleaseMutex();
                lockByMe = false;

            }
            catch (Exception exc)
            {
                if (lockByMe)
                {
                    m_sanSwAccessLock.ReleaseMutex();
                }
                MessageBox.Show("ERROR: SAN Switch Set Item (" + exc.Message + ")");
            }
        }

        /// <summary>
        /// Restores the selected port's enable flag, cable flag, adjacency indexes, peer type and
        /// peer WWN and MAC from its undo copy, without first comparing the current values. Unlike
        /// the other port handlers, it takes no fabric snapshot and does not set m_outstdSaveFlags.
        /// </summary>
        private void button_sanSw_undoPortEnableAndCable_Click(object sender, EventArgs e)
        {
            if (!sanSwConfig_sanityCheckForOfflineOp("undo port enable and cable", sender, e))
            {
                return;
            }
            MethodBase currentMethod = System.Reflection.MethodInfo.GetCurrentMethod();
            string methodHeader = "(" + currentMethod.Name + ") >> ";
            bool lockByMe = false;

            try
            {
                m_sanSwAccessLock.WaitOne();
                lockByMe = true;
                {
                    // -1 in any of the three selection fields means that level has nothing
                    // selected, so the port cannot be resolved.
                    if (selectedSanSw == -1 || selectedSanSwLc == -1 || selectedSanSwLcPort == -1)
                    {
                        throw new Exception("No SAN switch port selected (" + selectedSanSw + ", " + selectedSanSwLc + ", " + selectedSanSwLcPort + ")");
                    }
                    SsSanSwModPort port = sanSwCommon_getSanSwPortByIdx(selectedSanSw, selectedSanSwLc, selectedSanSwLcPort);
                    if (port == null)
                    {
                        throw new Exception("Unable to locate port (" + selectedSanSw + ", " + selectedSanSwLc + ", " + selectedSanSwLcPort + ")");
                    }
                    SsSanSwNode swNode = null;
                    // Only a node whose m_nodeType is 1 is accepted; the settings redraw at the
                    // end needs it.
                    if (treeView_sanSw_swList.SelectedNode != null)
                    {
                        swNode = (SsSanSwNode)treeView_sanSw_swList.SelectedNode;
                        if (swNode.m_nodeType != 1)
                        {
                            swNode = null;
                        }
                    }
                    if (swNode == null)
                    {
                        throw new Exception("No switch node was selected");
                    }
                    SsSanSwModPort portCopy = sanSwCommon_getSwModPortUndoCopyByIdx(selectedSanSw, selectedSanSwLc, selectedSanSwLcPort);
                    if (portCopy == null)
                    {
                        throw new Exception("Unable to locate port data backup");
                    }

                    // Each line card gets a block of 64 GUI slots, the upper LCP limit that the
                    // add-switch handler allows. For example, line card 2, port 5 gives 2*64+5 =
                    // 133, which sanSwPortPhy2Gui maps to the index of the port's panel in
                    // sanSwPortArray.
                    int guiPortId = selectedSanSwLc * 64 + selectedSanSwLcPort;
                    int physicalPortId = sanSwPortPhy2Gui[guiPortId];

                    // The cast throws if that array entry is not a Panel, and the catch then
                    // reports the error.
                    Panel portPanel = (Panel)sanSwPortArray[physicalPortId];

                    port.m_portDisabled = portCopy.m_portDisabled;
                    port.m_cablePushed = portCopy.m_cablePushed;

                    port.m_adjLocEntityIdx = portCopy.m_adjLocEntityIdx;
                    port.m_adjLocModuleIdx = portCopy.m_adjLocModuleIdx;
                    port.m_adjLocPortIdx = portCopy.m_adjLocPortIdx;

                    port.m_adjMxId = portCopy.m_adjMxId;
                    port.m_adjType = portCopy.m_adjType;

                    // Exactly 8 bytes are copied for both the WWN and the MAC. Array.Copy throws
                    // if either array holds fewer than 8 elements.
                    Array.Copy(portCopy.m_adjWwn, port.m_adjWwn, 8);
                    Array.Copy(portCopy.m_adjMac, port.m_adjMac, 8);

                    // The display strings are rebuilt from the restored bytes, so text and bytes
                    // agree.
                    port.m_szAdjWwn = SsConst.ssWwnToString(port.m_adjWwn);
                    port.m_szAdjMac = SsConst.ssMacToString(port.m_adjMac);

                    // The port data is restored before the link table is rolled back and the panel
                    // and settings are redrawn.
                    sanSwConfig_rollbackSwMxLinkTable();
                    sanSwCommon_showPortPanel(portPanel, port);
                    sanSwLoad_showSanSwPortSettings(selectedSanSw, selectedSanSwLc, selectedSanSwLcPort, swNode);
                }
                m_sanSwAccessLock.ReleaseMutex();
                lockByMe = false;

            }
            catch (Exception exc)
            {
                if (lockByMe)
                {
                    m_sanSwAccessLock.ReleaseMutex();
                }
                MessageBox.Show("ERROR: Unable to do undo port link (" + exc.Message + ")");
            }
        }

        /// <summary>
        /// Disconnects the selected port. The fabric is snapshotted for undo first, and the cable
        /// fields are cleared only when m_cablePushed is 1.
        /// </summary>
        private void button_sanSw_cablePull_Click(object sender, EventArgs e)
        {
            if (!sanSwConfig_sanityCheckForOfflineOp("cable pull", sender, e))
            {
                return;
            }
            MethodBase currentMethod = System.Reflection.MethodInfo.GetCurrentMethod();
            string methodHeader = "(" + currentMethod.Name + ") >> ";
            bool lockByMe = false;

            try
            {
                m_sanSwAccessLock.WaitOne();
                lockByMe = true;
                {
                    if (selectedSanSw == -1 || selectedSanSwLc == -1 || selectedSanSwLcPort == -1)
                    {
                        throw new Exception("No SAN switch port selected (" + selectedSanSw + ", " + selectedSanSwLc + ", " + selectedSanSwLcPort + ")");
                    }
                    SsSanSwModPort port = sanSwCommon_getSanSwPortByIdx(selectedSanSw, selectedSanSwLc, selectedSanSwLcPort);
                    if (port == null)
                    {
                        throw new Exception("Unable to locate port (" + selectedSanSw + ", " + selectedSanSwLc + ", " + selectedSanSwLcPort + ")");
                    }
                    SsSanSwNode swNode = null;
                    if (treeView_sanSw_swList.SelectedNode != null)
                    {
                        swNode = (SsSanSwNode)treeView_sanSw_swList.SelectedNode;
                        if (swNode.m_nodeType != 1)
                        {
                            swNode = null;
                        }
                    }
                    if (swNode == null)
                    {
                        throw new Exception("No switch node was selected");
                    }

                    // The same line-card-times-64 mapping as above locates the port's panel.
                    int guiPortId = selectedSanSwLc * 64 + selectedSanSwLcPort;
                    int physicalPortId = sanSwPortPhy2Gui[guiPortId];

                    Panel portPanel = (Panel)sanSwPortArray[physicalPortId];

                    // The snapshot is taken before the cable check, so even a pull on a port with
                    // no cable replaces the previous undo state.
                    m_sanSwUndoDataCopy = (SsSanFabric)m_sanSwData.Clone();
                    if (port.m_cablePushed == 1)
                    {
                        port.m_cablePushed = 0;
                        // uint.MaxValue in the adjacency indexes and matrix id marks a port with
                        // no peer; the clone handler resets ports the same way.
                        port.m_adjMxId = uint.MaxValue;
                        port.m_adjLocEntityIdx = uint.MaxValue;
                        port.m_adjLocModuleIdx = uint.MaxValue;
                        port.m_adjLocPortIdx = uint.MaxValue;
                        port.m_adjType = 0;

                        // The peer WWN and MAC bytes are zeroed and their strings emptied, so no
                        // stale peer identity remains.
                        Array.Clear(port.m_adjWwn, 0, 8);
                        Array.Clear(port.m_adjMac, 0, 8);

                        port.m_szAdjMac = "";
                        port.m_szAdjWwn = "";

                        sanSwConfig_rollbackSwMxLinkTable();
                        sanSwCommon_showPortPanel(portPanel, port);
                        sanSwLoad_showSanSwPortSettings(selectedSanSw, selectedSanSwLc, selectedSanSwLcPort, swNode);
                    }
                    // The save flag is set whether or not a cable was actually present.
                    m_outstdSaveFlags |= 8;
                }
                m_sanSwAccessLock.ReleaseMutex();
                lockByMe = false;

            }
            catch (Exception exc)
            {
                if (lockByMe)
                {
                    m_sanSwAccessLock.ReleaseMutex();
                }
                MessageBox.Show("ERROR: Unable to do cable pull (" + exc.Message + ")");
            }
        }

        /// <summary>
        /// Enables the selected port. The fabric is snapshotted for undo first, and the port is
        /// changed and redrawn only when m_portDisabled is exactly 1.
        /// </summary>
        private void button_sanSw_enablePort_Click(object sender, EventArgs e)
        {
            if (!sanSwConfig_sanityCheckForOfflineOp("enable port", sender, e))
            {
                return;
            }
            MethodBase currentMethod = System.Reflection.MethodInfo.GetCurrentMethod();
            string methodHeader = "(" + currentMethod.Name + ") >> ";
            bool lockByMe = false;

            try
            {
                m_sanSwAccessLock.WaitOne();
                lockByMe = true;
                {
                    if (selectedSanSw == -1 || selectedSanSwLc == -1 || selectedSanSwLcPort == -1)
                    {
                        throw new Exception("No SAN switch port selected (" + selectedSanSw + ", " + selectedSanSwLc + ", " + selectedSanSwLcPort + ")");
                    }
                    SsSanSwModPort port = sanSwCommon_getSanSwPortByIdx(selectedSanSw, selectedSanSwLc, selectedSanSwLcPort);
                    if (port == null)
                    {
                        throw new Exception("Unable to locate port (" + selectedSanSw + ", " + selectedSanSwLc + ", " + selectedSanSwLcPort + ")");
                    }

                    SsSanSwNode swNode = null;
                    if (treeView_sanSw_swList.SelectedNode != null)
                    {
                        swNode = (SsSanSwNode)treeView_sanSw_swList.SelectedNode;
                        if (swNode.m_nodeType != 1)
                        {
                            swNode = null;
                        }
                    }
                    if (swNode == null)
                    {
                        throw new Exception("No switch node was selected");
                    }

                    int guiPortId = selectedSanSwLc * 64 + selectedSanSwLcPort;
                    int physicalPortId = sanSwPortPhy2Gui[guiPortId];

                    Panel portPanel = (Panel)sanSwPortArray[physicalPortId];

                    // The snapshot and the save flag happen even when the port is already enabled.
                    m_sanSwUndoDataCopy = (SsSanFabric)m_sanSwData.Clone();
                    if (port.m_portDisabled == 1)
                    {
                        port.m_portDisabled = 0;

                        sanSwCommon_showPortPanel(portPanel, port);
                        sanSwLoad_showSanSwPortSettings(selectedSanSw, selectedSanSwLc, selectedSanSwLcPort, swNode);
                    }

                    m_outstdSaveFlags |= 8;
                }
                m_sanSwAccessLock.ReleaseMutex();
                lockByMe = false;
            }
            catch (Exception exc)
            {
                if (lockByMe)
                {
                    m_sanSwAccessLock.ReleaseMutex();
                }
                MessageBox.Show("ERROR: Unable to enable port (" + exc.Message + ")");
            }
        }

        /// <summary>
        /// Disables the selected port. It mirrors the enable handler: only m_portDisabled equal to
        /// 0 is changed to 1.
        /// </summary>
        private void button_sanSw_disablePort_Click(object sender, EventArgs e)
        {
            if (!sanSwConfig_sanityCheckForOfflineOp("disable port", sender, e))
            {
                return;
            }
            MethodBase currentMethod = System.Reflection.MethodInfo.GetCurrentMethod();
            string methodHeader = "(" + currentMethod.Name + ") >> ";
            bool lockByMe = false;

            try
            {
                m_sanSwAccessLock.WaitOne();
                lockByMe = true;
                {
                    if (selectedSanSw == -1 || selectedSanSwLc == -1 || selectedSanSwLcPort == -1)
                    {
                        throw new Exception("No SAN switch port selected (" + selectedSanSw + ", " + selectedSanSwLc + ", " + selectedSanSwLcPort + ")");
                    }
                    SsSanSwModPort port = sanSwCommon_getSanSwPortByIdx(selectedSanSw, selectedSanSwLc, selectedSanSwLcPort);
                    if (port == null)
                    {
                        throw new Exception("Unable to locate port (" + selectedSanSw + ", " + selectedSanSwLc + ", " + selectedSanSwLcPort + ")");
                    }
                    SsSanSwNode swNode = null;
                    if (treeView_sanSw_swList.SelectedNode != null)
                    {
                        swNode = (SsSanSwNode)treeView_sanSw_swList.SelectedNode;
                        if (swNode.m_nodeType != 1)
                        {
                            swNode = null;
                        }
                    }
                    if (swNode == null)
                    {
                        throw new Exception("No switch node was selected");
                    }

                    int guiPortId = selectedSanSwLc * 64 + selectedSanSwLcPort;
                    int physicalPortId = sanSwPortPhy2Gui[guiPortId];

                    Panel portPanel = (Panel)sanSwPortArray[physicalPortId];

                    // The snapshot and the save flag happen even when the port is already
                    // disabled.
                    m_sanSwUndoDataCopy = (SsSanFabric)m_sanSwData.Clone();
                    if (port.m_portDisabled == 0)
                    {
                        port.m_portDisabled = 1;

                        sanSwCommon_showPortPanel(portPanel, port);
                        sanSwLoad_showSanSwPortSettings(selectedSanSw, selectedSanSwLc, selectedSanSwLcPort, swNode);
                    }
                    m_outstdSaveFlags |= 8;
                }
                m_sanSwAccessLock.ReleaseMutex();
                lockByMe = false;

            }
            catch (Exception exc)
            {
                if (lockByMe)
                {
                    m_sanSwAccessLock.ReleaseMutex();
                }
                MessageBox.Show("ERROR: Unable to disable port (" + exc.Message + ")");
            }
        }

        /// <summary>
        /// Builds a new switch from the line card and port counts in the text boxes and appends it
        /// with the next free index. Its alias, address base, WWN, MAC and default ports are all
        /// generated here.
        /// </summary>
        private void button_sanSw_addSw_Click(object sender, EventArgs e)
        {
            if (!sanSwConfig_sanityCheckForOfflineOp("add switch", sender, e))
            {
                return;
            }
            MethodBase currentMethod = System.Reflection.MethodInfo.GetCurrentMethod();
            string methodHeader = "(" + currentMethod.Name + ") >> ";
            bool lockByMe = false;

            try
            {
                m_sanSwAccessLock.WaitOne();
                lockByMe = true;
                {
                    if (m_engState != 0)
                    {
                        throw new Exception("Unable to add switch for online engine. Please stop engine from [Engine Control] tab first!");
                    }
                    // This handler caps the switch count at 4, a fixed value; the clone handler
                    // checks against SsConst.MAX_SWITCH_CNT instead.
                    if (m_sanSwData.m_switches.Count >= 4)
                    {
                        throw new Exception("Switch count (" + 4 + ") limit reached");
                    }
                    if (textBox_sanSw_lcCnt.Text == "" || textBox_sanSw_lcPortCnt.Text == "")
                    {
                        throw new Exception("Require LC Count and LCP Count");
                    }
                    // Convert.ToInt32 throws on text that is not a number, and the catch reports
                    // it. Valid ranges are 1..8 line cards and 1..64 ports per card.
                    int lcCnt = Convert.ToInt32(textBox_sanSw_lcCnt.Text);
                    int lcpCnt = Convert.ToInt32(textBox_sanSw_lcPortCnt.Text);
                    if (lcCnt <= 0 || lcCnt > 8 || lcpCnt <= 0 || lcpCnt > 64)
                    {
                        throw new Exception("Invalid LC Count(" + lcCnt + ") or LCP Count(" + lcpCnt + "). LC range [1,8], LCP range [1,64].");
                    }
                    // The snapshot is taken only after all checks pass, so a rejected request
                    // leaves the previous undo state in place.
                    m_sanSwUndoDataCopy = (SsSanFabric)m_sanSwData.Clone();
                    SsSanSw sw = new SsSanSw();
                    // Using the current count as the new index keeps switch indexes contiguous
                    // from 0.
                    sw.m_swIdx = (uint)m_sanSwData.m_switches.Count;
                    sw.m_szAlias = "SWITCH[" + sw.m_swIdx + "]";
                    // The alias length is capped at 64 bytes before the copy into m_alias; for
                    // example, SWITCH[3] has 9 characters.
                    sw.m_aliasLen = (uint)(sw.m_szAlias.Length > 64 ? 64 : sw.m_szAlias.Length);
                    byte[] namebytes = SsConst.ssStringToByteArray(sw.m_szAlias);
                    Array.Copy(namebytes, sw.m_alias, sw.m_aliasLen);

                    sw.m_addrBase = sanSwCommon_assignNewAddrBase();
                    sw.m_edtov = 2000;
                    sw.m_isPowerOn = 0;
                    sw.m_ratov = 10000;
                    sw.m_swModCnt = (uint)lcCnt;
                    sw.m_swModPortCnt = (uint)lcpCnt;

                    sw.m_vendorId = (uint)0x5185A0;
                    // The vendor id is split into three bytes, high to low, by dividing by 65536
                    // and 256 and subtracting the higher parts.
                    byte vid0 = (byte)(sw.m_vendorId / 65536);
                    byte vid1 = (byte)((sw.m_vendorId - vid0 * 65536) / 256);
                    byte vid2 = (byte)(sw.m_vendorId - vid0 * 65536 - vid1 * 256);

                    // The address base is split the same way. For a value below 0x1000000 such as
                    // 0x010203, hgh1, hgh2 and hgh3 come out as 0x01, 0x02 and 0x03.
                    byte hgh1 = (byte)(sw.m_addrBase / 65536);
                    byte hgh2 = (byte)((sw.m_addrBase - hgh1 * 65536) / 256);
                    byte hgh3 = (byte)(sw.m_addrBase - hgh1 * 65536 - hgh2 * 256);
                    // WWN layout: byte 0 is 0x20, byte 1 is 0, bytes 2..4 are the vendor bytes,
                    // and bytes 5..7 are the address base bytes.
                    sw.m_swWwn[0] = 0x20;
                    sw.m_swWwn[1] = (byte)0;
                    sw.m_swWwn[2] = vid0;
                    sw.m_swWwn[3] = vid1;
                    sw.m_swWwn[4] = vid2;
                    sw.m_swWwn[5] = hgh1;
                    sw.m_swWwn[6] = hgh2;
                    sw.m_swWwn[7] = hgh3;

                    // The MAC uses the same six bytes without the WWN prefix: the vendor bytes
                    // first, then the address base bytes.
                    sw.m_swMac[0] = vid0;
                    sw.m_swMac[1] = vid1;
                    sw.m_swMac[2] = vid2;
                    sw.m_swMac[3] = hgh1;
                    sw.m_swMac[4] = hgh2;
                    sw.m_swMac[5] = hgh3;

                    sw.m_szSwWwn = SsConst.ssWwnToString(sw.m_swWwn);
                    sw.m_szSwMac = SsConst.ssMacToString(sw.m_swMac);

                    // Every line card gets lcpCnt ports created by sanSwConfig_addDefaultLcPort.
                    // Each module is added to the switch only after its ports are built.
                    for (int lcIdx = 0; lcIdx < lcCnt; lcIdx++)
                    {
                        SsSanSwMod mod = new SsSanSwMod();
                        mod.m_isFcoe = 0;
                        mod.m_modIdx = (uint)lcIdx;
                        mod.m_numPorts = (uint)lcpCnt;
                        for (int lcpIdx = 0; lcpIdx < lcpCnt; lcpIdx++)
                        {
                            SsSanSwModPort port = new SsSanSwModPort();
                            sanSwConfig_addDefaultLcPort(sw, mod, lcpIdx);
                        }
                        sw.m_mods.Add(mod);
                    }

                    // The count field is recomputed from the list after the append, so the two
                    // cannot disagree.
                    m_sanSwData.m_switches.Add(sw);
                    m_sanSwData.m_numSanSwitches = (uint)(m_sanSwData.m_switches.Count);

                    // Reloads the views from m_sanSwData, so the new switch appears in the tree.
                    sanSwCommon_reloadCurrentData();

                    m_outstdSaveFlags |= 8;
                }
                m_sanSwAccessLock.ReleaseMutex();
                lockByMe = false;

            }
            catch (Exception exc)
            {
                if (lockByMe)
                {
                    m_sanSwAccessLock.ReleaseMutex();
                }
                MessageBox.Show("ERROR: Unable to add new switch (" + exc.Message + ")");
            }
        }

        /// <summary>
        /// Removes the selected switch by building a new fabric. The new fabric holds clones of
        /// every other switch, and the switches after the removed one are renumbered down by one.
        /// </summary>
        private void button_sanSw_delSw_Click(object sender, EventArgs e)
        {
            if (!sanSwConfig_sanityCheckForOfflineOp("delete switch", sender, e))
            {
                return;
            }

            MethodBase currentMethod = System.Reflection.MethodInfo.GetCurrentMethod();
            string methodHeader = "(" + currentMethod.Name + ") >> ";
            bool lockByMe = false;

            try
            {
                m_sanSwAccessLock.WaitOne();
                lockByMe = true;
                {
                    if (m_engState != 0)
                    {
                        throw new Exception("Unable to delete switch for online engine. Please stop engine from [Engine Control] tab first!");
                    }
                    if (treeView_sanSw_swList.SelectedNode == null)
                    {
                        throw new Exception("Please select a switch from Switch List");
                    }
                    SsSanSwNode swNode = (SsSanSwNode)treeView_sanSw_swList.SelectedNode;
                    // Only a node whose m_nodeType is 1 can be deleted.
                    if (swNode.m_nodeType != 1)
                    {
                        throw new Exception("Please selecte a switch node from Switch List");
                    }

                    // The old fabric is snapshotted before being replaced, so the whole-fabric
                    // undo can bring the deleted switch back.
                    m_sanSwUndoDataCopy = (SsSanFabric)m_sanSwData.Clone();
                    int delSwId = swNode.m_sanSwIdx;

                    // Only the switch list and its count are carried into the new fabric; any
                    // other SsSanFabric fields keep the values a new instance starts with.
                    SsSanFabric newSwFabric = new SsSanFabric();
                    for (int swIdx = 0; swIdx < m_sanSwData.m_switches.Count; swIdx++)
                    {
                        if (swIdx != delSwId)
                        {
                            SsSanSw sw = (SsSanSw)m_sanSwData.m_switches[swIdx];
                            SsSanSw newsw = (SsSanSw)sw.Clone();
                            // For example, deleting switch 1 of 0..3 keeps 0 unchanged and moves
                            // old 2 to 1 and old 3 to 2, leaving the indexes contiguous.
                            if (swIdx > delSwId)
                            {
                                sanSwConfig_setSwIdx(newsw, swIdx - 1);
                            }
                            newSwFabric.m_switches.Add(newsw);
                        }
                    }
                    newSwFabric.m_numSanSwitches = (uint)(newSwFabric.m_switches.Count);
                    // The working fabric is swapped in only after the new one is complete, so a
                    // failure part-way leaves m_sanSwData untouched.
                    m_sanSwData = newSwFabric;
                    sanSwCommon_reloadCurrentData();

                    m_outstdSaveFlags |= 8;
                }
                m_sanSwAccessLock.ReleaseMutex();
                lockByMe = false;

            }
            catch (Exception exc)
            {
                if (lockByMe)
                {
                    m_sanSwAccessLock.ReleaseMutex();
                }
                MessageBox.Show("ERROR: Unable to delete switch (" + exc.Message + ")");
            }

        }

        /// <summary>
        /// Gives a switch a new index and its ports the matrix ids of that index, which the saved
        /// links name.
        /// </summary>
        private void sanSwConfig_setSwIdx(SsSanSw sw, int swIdx)
        {
            sw.m_swIdx = (uint)swIdx;
            // Only each port's own m_mxId is recomputed; adjacency fields on this or other
            // switches that still hold the old ids are not changed here.
            foreach (SsSanSwMod lc in sw.m_mods)
            {
                foreach (SsSanSwModPort port in lc.m_ports)
                {
                    port.m_mxId = (uint)SsConst.ssGetMxIdByIdxAndType(SsConst.ENTITY_TYPE_SW, swIdx, (int)lc.m_modIdx, (int)port.m_portIdx);
                }
            }
        }

        /// <summary>
        /// Appends cloneCnt copies of the selected switch with new indexes, aliases and address
        /// bases. The copies keep the line cards and port settings but no cables.
        /// </summary>
        private void button_sanSw_cloneSw_Click(object sender, EventArgs e)
        {
            if (!sanSwConfig_sanityCheckForOfflineOp("clone switch", sender, e))
            {
                return;
            }
            bool lockByMe = false;

            try
            {
                m_sanSwAccessLock.WaitOne();
                lockByMe = true;
                {
                    if (m_engState != 0)
                    {
                        throw new Exception("Unable to clone switch for online engine. Please stop engine from [Engine Control] tab first!");
                    }
                    if (textBox_sanSw_cloneCnt.Text == "")
                    {
                        throw new Exception("Please input Clone Count.");
                    }
                    if (treeView_sanSw_swList.SelectedNode == null)
                    {
                        throw new Exception("Please select a switch from Switch List");
                    }
                    SsSanSwNode swNode = (SsSanSwNode)treeView_sanSw_swList.SelectedNode;
                    if (swNode.m_nodeType != 1)
                    {
                        throw new Exception("Please selecte a switch node from Switch List");
                    }
                    // Convert.ToInt32 throws on text that is not a number. Zero and negative
                    // counts are rejected separately.
                    int cloneCnt = Convert.ToInt32(textBox_sanSw_cloneCnt.Text);
                    if (cloneCnt <= 0)
                    {
                        throw new Exception("Invalid clone count value (" + cloneCnt + ")");
                    }
                    int swCnt = m_sanSwData.m_switches.Count;
                    if (swCnt >= SsConst.MAX_SWITCH_CNT)
                    {
                        throw new Exception("Switch count (" + SsConst.MAX_SWITCH_CNT + ") limit reached");
                    }
                    // For example, with two switches present the allowed clone count is at most
                    // SsConst.MAX_SWITCH_CNT minus 2.
                    if ((swCnt + cloneCnt) > SsConst.MAX_SWITCH_CNT)
                    {
                        throw new Exception("Switch clone count cannot exceed " + (SsConst.MAX_SWITCH_CNT - swCnt));
                    }

                    // The snapshot is taken only after validation, so a rejected clone leaves the
                    // previous undo state in place.
                    m_sanSwUndoDataCopy = (SsSanFabric)m_sanSwData.Clone();
                    // The list is indexed by the node's switch index, which throws if the index is
                    // out of range. The comparison then ensures that the list position and the
                    // stored m_swIdx agree before copying.
                    SsSanSw sw = (SsSanSw)m_sanSwData.m_switches[swNode.m_sanSwIdx];
                    if (swNode.m_sanSwIdx != (int)sw.m_swIdx)
                    {
                        throw new Exception("Mismatch switch index (" + sw.m_swIdx + "," + swNode.m_sanSwIdx + ")");
                    }

                    // Every copy is cloned from the source switch, not from the previous copy.
                    // Because each is appended before the next is made, m_switches.Count gives
                    // sequential new indexes.
                    for (int i = 0; i < cloneCnt; i++)
                    {
                        SsSanSw newSw = (SsSanSw)sw.Clone();
                        sanSwConfig_setSwIdx(newSw, m_sanSwData.m_switches.Count);
                        newSw.m_szAlias = "SWITCH[" + newSw.m_swIdx + "]";
                        newSw.m_aliasLen = (uint)(newSw.m_szAlias.Length > 64 ? 64 : newSw.m_szAlias.Length);
                        Array.Copy(SsConst.ssStringToByteArray(newSw.m_szAlias), newSw.m_alias, newSw.m_aliasLen);

                        // The address base takes WWN bytes 5..7 and MAC bytes 3..5; the vendor
                        // bytes stay those of the source switch.
                        newSw.m_addrBase = sanSwCommon_assignNewAddrBase();
                        // For example, an address base of 0x0A0B0C writes 0x0A, 0x0B and 0x0C into
                        // WWN bytes 5..7 and MAC bytes 3..5.
                        newSw.m_swWwn[5] = newSw.m_swMac[3] = (byte)(newSw.m_addrBase >> 16);
                        newSw.m_swWwn[6] = newSw.m_swMac[4] = (byte)(newSw.m_addrBase >> 8);
                        newSw.m_swWwn[7] = newSw.m_swMac[5] = (byte)newSw.m_addrBase;
                        newSw.m_szSwWwn = SsConst.ssWwnToString(newSw.m_swWwn);
                        newSw.m_szSwMac = SsConst.ssMacToString(newSw.m_swMac);

                        foreach (SsSanSwMod lc in newSw.m_mods)
                        {
                            foreach (SsSanSwModPort port in lc.m_ports)
                            {
                                // Reset peer port info and cable presence
                                port.m_adjLocEntityIdx = uint.MaxValue;
                                port.m_adjLocModuleIdx = uint.MaxValue;
                                port.m_adjLocPortIdx = uint.MaxValue;
                                port.m_adjMxId = uint.MaxValue;
                                port.m_adjType = 0;
                                port.m_cablePushed = 0;

                                // Port WWN bytes 5..6 and the MAC bytes above the port number
                                // follow the new address base, as in sanSwConfig_addDefaultLcPort
                                port.m_fxWwn[5] = newSw.m_swWwn[5];
                                port.m_fxWwn[6] = newSw.m_swWwn[6];
                                port.m_fxMac[3] = newSw.m_swMac[3];
                                // The high nibble comes from the switch MAC byte 4 and the low
                                // nibble is kept from the port. For example, a switch byte of 0x3C
                                // with a port byte of 0x27 gives 0x30 + 0x07 = 0x37.
                                port.m_fxMac[4] = (byte)((newSw.m_swMac[4] & 0xF0) + (port.m_fxMac[4] & 0x0F));
                                port.m_szFxWwn = SsConst.ssWwnToString(port.m_fxWwn);
                                port.m_szFxMac = SsConst.ssMacToString(port.m_fxMac);
                            }
                        }

                        // The count field is refreshed after each append, so it stays correct even
                        // if a later iteration throws.
                        m_sanSwData.m_switches.Add(newSw);
                        m_sanSwData.m_numSanSwitches = (uint)(m_sanSwData.m_switches.Count);
                    }

                    sanSwCommon_reloadCurrentData();
                    m_outstdSaveFlags |= 8;
                }
                m_sanSwAccessLock.ReleaseMutex();
                lockByMe = false;
            }
            catch (Exception exc)
            {
                if (lockByMe)
                {
                    m_sanSwAccessLock.ReleaseMutex();
                }
                MessageBox.Show("ERROR: Unable to clone switch (" + exc.Message + ")");
            }
        }

        /// <summary>
        /// Restores the switches as they were before the last add, clone, delete or item change.
        /// </summary>
        private void button_sanSw_undoSwOp_Click(object sender, EventArgs e)
        {
            if (!sanSwConfig_sanityCheckForOfflineOp("undo switch operation", sender, e))
            {
                return;
            }
            bool lockByMe = false;

            try
            {
                m_sanSwAccessLock.WaitOne();
                lockByMe = true;

                // Restore backup switch config
                m_sanSwData = (SsSanFabric)m_sanSwUndoDataCopy.Clone();
                // A null snapshot makes the Clone call throw, and the catch reports it. The
                // snapshot itself is not changed, so repeating this undo restores the same state
                // again, and m_outstdSaveFlags is not touched.
                sanSwCommon_reloadCurrentData();

                m_sanSwAccessLock.ReleaseMutex();
                lockByMe = false;
            }
            catch (Exception exc)
            {
                if (lockByMe)
                {
                    m_sanSwAccessLock.ReleaseMutex();
                }
                MessageBox.Show("ERROR: Unable to undo switch operation (" + exc.Message + ")");
            }
        }

        private void button_sanSw_commitChanges_Click(object sender, EventArgs e)
        {
            // Passes the same value 8 that the editing handlers OR into m_outstdSaveFlags. No SAN
            // switch lock or offline check is taken here.
            ssSaveEngineConfig(8);
        }

        private void button_sanSw_cancelChanges_Click(object sender, EventArgs e)
        {
            // The rollback is refused while a load or save is pending; the refusal is logged, and
            // the log call includes both flags.
            if (m_isLoadPending || m_isSavePending)
            {
                m_writeLog("Load/Save request in progress (" + m_isLoadPending + ", " + m_isSavePending + ")", 0);
                return;
            }
            m_writeLog("Rollback SAN switch changes", 0);
            // Replaces the edits with the original switch data through
            // sanSwConfig_rollbackOrigSwData, without taking the SAN switch lock in this handler.
            sanSwConfig_rollbackOrigSwData();
        }
    }
}
