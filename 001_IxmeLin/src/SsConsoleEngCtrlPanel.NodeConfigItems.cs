/*
 * Prepares the node-configuration context menus and the item panel from the in-memory SAN node
 * data held in m_nodeData. The node-list menu handler first disables and empties every IO
 * generator, SCSI, client-host and target-LUN menu control. It then switches on the clicked tree
 * node's type code and enables and fills only the controls for that type, walking m_nodeData to
 * list LUNs, initiator ports and target ports. Both the node-list and attribute-list handlers end
 * by passing the tree node to nodeConfig_setOfflineConfigContextMenu. The rollback method rebuilds
 * the GUI and replaces m_nodeData with a Clone of m_nodeDataCopy while holding m_nodeAccessLock.
 */
using System;
using System.Windows.Forms;
using SimSANs_v4_Common;
namespace IxmeLin
{
    public partial class SsConsoleEngCtrlPanel : Form
    {
        // Hardware node config panel related codes
        #region NodeConfig_new_Developed_Codes
        #region Path_node_list_NodeController
        private void nodeConfig_nodeListShowContextMenu(SsSanNodeTreeNode nlNode)
        {
            // Every control the switch below can turn on is first reset to disabled, with empty
            // text and no items. The same menu is reused for each right-click, so without this
            // reset the enabled state from an earlier node would carry over. The Items.Add calls
            // below would also pile duplicate entries onto the lists from earlier clicks.
            toolStripMenuItem_iOGeneratorAddNewOne.Enabled = false;
            toolStripMenuItem_ioGeneratorRoot.Enabled = false;
            toolStripMenuItem_ioGenEnable.Enabled = false;
            toolStripMenuItem_ioGenDisable.Enabled = false;
            toolStripMenuItem_ioGenCommitAttrChanges.Enabled = false;
            toolStripMenuItem_ioGenAttrTgtLun.Enabled = false;
            toolStripMenuItem_ioGenAttrOutstd.Enabled = false;
            toolStripMenuItem_ioGenAttrReqSize.Enabled = false;
            toolStripMenuItem_ioGenAttrReqUnit.Enabled = false;
            toolStripMenuItem_ioGenAttrRdRatio.Enabled = false;
            toolStripMenuItem_ioGenAttrSeqRatio.Enabled = false;
            toolStripComboBox_ioGenAttrTgtLun.Items.Clear();
            toolStripComboBox_ioGenAttrReqUnit.Items.Clear();
            toolStripComboBox_ioGenAttrRdRatio.Items.Clear();
            toolStripComboBox_ioGenAttrSeqRatio.Items.Clear();
            toolStripComboBox_ioGenAttrTgtLun.Text = "";
            toolStripTextBox_ioGenAttrOutstd.Text = "";
            toolStripTextBox_ioGenAttrReqSize.Text = "";
            toolStripComboBox_ioGenAttrReqUnit.Text = "";
            toolStripComboBox_ioGenAttrRdRatio.Text = "";
            toolStripComboBox_ioGenAttrSeqRatio.Text = "";
            toolStripMenuItem_scsiDevicesScanDevicesFastCommit.Enabled = false;
            toolStripMenuItem_scsiQueueDepth.Enabled = false;
            toolStripComboBox_scsiQueDepth.Text = "";
            toolStripComboBox_scsiQueDepth.Items.Clear();
            toolStripMenuItem_clientHostsAddNewClient.Enabled = false;
            toolStripMenuItem_clientHostRoot.Enabled = false;
            toolStripMenuItem_clientHostAddInit.Enabled = false;
            toolStripMenuItem_clientHostAddTgt.Enabled = false;
            toolStripMenuItem_clientHostAssignNewLun.Enabled = false;
            toolStripComboBox_clientHostAddInit.Text = "";
            toolStripComboBox_clientHostAddInit.Items.Clear();
            toolStripComboBox_clientHostAddTgt.Text = "";
            toolStripComboBox_clientHostAddTgt.Items.Clear();
            toolStripComboBox_clientHostAssignNewLun.Text = "";
            toolStripComboBox_clientHostAssignNewLun.Items.Clear();
            toolStripMenuItem_logicalUnitsAddNewLun.Enabled = false;
            toolStripMenuItem_tgtLunRoot.Enabled = false;
            toolStripMenuItem_tgtLunCommitAttrChanges.Enabled = false;
            toolStripMenuItem_tgtLunBlockSize.Enabled = false;
            toolStripMenuItem_tgtLunCap.Enabled = false;
            toolStripMenuItem_tgtLunDevType.Enabled = false;
            toolStripMenuItem_tgtLunInqStr.Enabled = false;
            toolStripTextBox_tgtLunCap.Text = "";

            // treeNode is used only for its m_sanNodeEntityType in cases 8000, 8001 and 9000. The
            // index and type values passed to the nodeCommon_ lookups come from nlNode itself.
            SsSanNodeTreeNode treeNode = (SsSanNodeTreeNode)nlNode.m_entityTreeNode;
            int curNodeIdx = nlNode.m_sanNodeIdx;
            int curItemIdx = nlNode.m_itemIdx;
            int curNodeType = nlNode.m_sanNodeEntityType;
            SsOneNodeIoGen tmpIoGen = null;
            string reqSizeValStr = "";
            ulong tgtWwnUint64;
            bool isFoundYet;
            int tmpI;
            SsOneNode tmpNode;
            int tmpSIdx;
            SsOneNodeScsiDev tmpScsiDev;
            byte[] tmpdevWwn = new byte[8];
            ulong tmpUint64;
            string wwnTextStr;
            SsOneNode tmpChkDevNode;
            SsOneNode tmpChkClient;
            SsOneNode tmpChkOwnNode;
            int tmpAllDevIdx;
            bool isLinkedAlready;
            SsOneNodeScsiDev tmpChkdLU;
            int tmpChkIdx;
            SsOneNodeScsiDevClientAtt tmpChkdClient;
            string tmpAvailableLU;
            int tmpAllHostIdx;
            SsOneNode tmpHostNode;
            int tmpAllHostFeibIdx;
            SsOneNodeAdapt tmpFeib;
            int tmpAllHostFeibPortIdx;
            SsOneNodeAdaptPort tmpFeibPort;
            int tmpAllHostFeibPortNpivIdx;
            SsOneNodeAdaptPortNpiv tmpFeibPortNpiv;
            ulong tmpFeibPortNpivUint64;
            bool isInitPortAdded;
            int tmpClientInitPortIdx;
            SsOneNodeClientPort tmpClientInitPort;
            ulong tmpClientInitPortUint64;
            string tmpAvailableInitStr;
            int tmpAllDevNodeIdx;
            SsOneNode tmpDevNode;
            int tmpAllDevNodeFeibIdx;
            SsOneNodeAdapt tmpDevNodeFeib;
            int tmpAllDevNodeFeibPortIdx;
            SsOneNodeAdaptPort tmpDevNodeFeibPort;
            int tmpAllDevNodeFeibPortNpivIdx;
            SsOneNodeAdaptPortNpiv tmpDevNodeFeibPortNpiv;
            ulong tmpDevNodeFeibPortNpivUint64;
            bool isTargetCommitted;
            int tmpClientTgtPortIdx;
            SsOneNodeClientPort tmpClientTgtPort;
            ulong tmpClientTgtPortUint64;
            string tmpAvailableTgtStr;

            // A tree-node type code with no case here falls to default and leaves every control in
            // the reset state. Each break in any case still reaches the offline-menu call after
            // the switch.
            switch (nlNode.m_treeNodeType)
            {
                // Type 7000 enables only the add-new IO generator item and needs no node data
                // lookup.
                case 7000:
                    toolStripMenuItem_iOGeneratorAddNewOne.Enabled = true;
                    break;
                case SANNODE_TREENODE_TYPE_NL_NODE_IOGEN_ONE:
                    tmpIoGen = nodeCommon_getIoGenData(curNodeIdx,
                        curItemIdx, curNodeType, m_nodeData);
                    // If the generator cannot be found in m_nodeData, all of its items stay
                    // disabled.
                    if (tmpIoGen == null) { break; }
                    toolStripMenuItem_ioGeneratorRoot.Enabled = true;
                    // Only the action that changes the current state is offered: an enabled
                    // generator gets Disable and any other m_isEnabled value gets Enable.
                    if (tmpIoGen.m_isEnabled == SsConst.SANNODE_IOGEN_IS_ENABLED_TRUE)
                    {
                        toolStripMenuItem_ioGenDisable.Enabled = true;
                    }
                    else
                    {
                        toolStripMenuItem_ioGenEnable.Enabled = true;
                    }
                    toolStripMenuItem_ioGenCommitAttrChanges.Enabled = true;
                    toolStripMenuItem_ioGenAttrTgtLun.Enabled = true;
                    toolStripMenuItem_ioGenAttrOutstd.Enabled = true;
                    toolStripMenuItem_ioGenAttrReqSize.Enabled = true;
                    toolStripMenuItem_ioGenAttrReqUnit.Enabled = true;
                    toolStripMenuItem_ioGenAttrRdRatio.Enabled = true;
                    toolStripMenuItem_ioGenAttrSeqRatio.Enabled = true;
                    toolStripComboBox_ioGenAttrTgtLun.Text = "";
                    toolStripTextBox_ioGenAttrOutstd.Text = tmpIoGen.m_maxOutstdIos.ToString();
                    toolStripTextBox_ioGenAttrReqSize.Text = tmpIoGen.m_reqSize.ToString();
                    reqSizeValStr = "";
                    // A unit value outside the three listed constants leaves the unit box empty
                    // rather than showing a wrong unit.
                    switch (tmpIoGen.m_reqSizeUnit)
                    {
                        case SsConst.SS_REQ_SIZE_UNIT_BYTE: reqSizeValStr = "Byte"; break;
                        case SsConst.SS_REQ_SIZE_UNIT_KBYTE: reqSizeValStr = "KByte"; break;
                        case SsConst.SS_REQ_SIZE_UNIT_MBYTE: reqSizeValStr = "MByte"; break;
                    }
                    toolStripComboBox_ioGenAttrReqUnit.Text = reqSizeValStr;
                    toolStripComboBox_ioGenAttrRdRatio.Text = tmpIoGen.m_readRatio.ToString();
                    toolStripComboBox_ioGenAttrSeqRatio.Text = tmpIoGen.m_seqRatio.ToString();

                    // The text fields already show the stored values, and these lists only supply
                    // the choices. The read and sequential ratio choices run from 0 to 100 in
                    // steps of 10.
                    toolStripComboBox_ioGenAttrReqUnit.Items.Add("Byte");
                    toolStripComboBox_ioGenAttrReqUnit.Items.Add("KByte");
                    toolStripComboBox_ioGenAttrReqUnit.Items.Add("MByte");
                    toolStripComboBox_ioGenAttrRdRatio.Items.Add("0");
                    toolStripComboBox_ioGenAttrRdRatio.Items.Add("10");
                    toolStripComboBox_ioGenAttrRdRatio.Items.Add("20");
                    toolStripComboBox_ioGenAttrRdRatio.Items.Add("30");
                    toolStripComboBox_ioGenAttrRdRatio.Items.Add("40");
                    toolStripComboBox_ioGenAttrRdRatio.Items.Add("50");
                    toolStripComboBox_ioGenAttrRdRatio.Items.Add("60");
                    toolStripComboBox_ioGenAttrRdRatio.Items.Add("70");
                    toolStripComboBox_ioGenAttrRdRatio.Items.Add("80");
                    toolStripComboBox_ioGenAttrRdRatio.Items.Add("90");
                    toolStripComboBox_ioGenAttrRdRatio.Items.Add("100");
                    toolStripComboBox_ioGenAttrSeqRatio.Items.Add("0");
                    toolStripComboBox_ioGenAttrSeqRatio.Items.Add("10");
                    toolStripComboBox_ioGenAttrSeqRatio.Items.Add("20");
                    toolStripComboBox_ioGenAttrSeqRatio.Items.Add("30");
                    toolStripComboBox_ioGenAttrSeqRatio.Items.Add("40");
                    toolStripComboBox_ioGenAttrSeqRatio.Items.Add("50");
                    toolStripComboBox_ioGenAttrSeqRatio.Items.Add("60");
                    toolStripComboBox_ioGenAttrSeqRatio.Items.Add("70");
                    toolStripComboBox_ioGenAttrSeqRatio.Items.Add("80");
                    toolStripComboBox_ioGenAttrSeqRatio.Items.Add("90");
                    toolStripComboBox_ioGenAttrSeqRatio.Items.Add("100");

                    // The generator's stored device WWN is turned into a ulong once, so each LUN
                    // below can be matched by a single integer compare.
                    tgtWwnUint64 = SsConst.ssWwnToUint64(tmpIoGen.m_deviceWwn);
                    // The first LUN listed becomes the default text, and a LUN whose WWN equals
                    // the generator's replaces it. For example, with device LUNs A, B and C and a
                    // generator pointing at B, the text goes to A, then to B. If nothing matches,
                    // A stays shown. With no device LUNs at all, the text stays empty.
                    isFoundYet = true;
                    for (tmpI = 0; tmpI < m_nodeData.m_nodes.Count; tmpI++)
                    {
                        tmpNode = (SsOneNode)m_nodeData.m_nodes[tmpI];
                        if (tmpNode.m_nodeType != SsConst.SANNODE_TYPE_DEVICE) { continue; }
                        for (tmpSIdx = 0; tmpSIdx < tmpNode.m_scsiDevs.Count; tmpSIdx++)
                        {
                            tmpScsiDev = (SsOneNodeScsiDev)tmpNode.m_scsiDevs[tmpSIdx];
                            // The first 8 bytes of m_devWwid are copied into the shared 8-byte
                            // buffer before conversion. Array.Copy throws if m_devWwid is shorter
                            // than 8 bytes.
                            Array.Copy(tmpScsiDev.m_devWwid, tmpdevWwn, 8);
                            tmpUint64 = SsConst.ssWwnToUint64(tmpdevWwn);
                            // Entries read as device[node index]:LUN(OS device id). The list holds
                            // every LUN of every device node, in node order and then LUN order.
                            wwnTextStr = "device[" + tmpNode.m_nodeIdx + "]:LUN("
                            + tmpScsiDev.m_osDevId + ")";
                            if (isFoundYet == true)
                            {
                                toolStripComboBox_ioGenAttrTgtLun.Text = wwnTextStr;
                                isFoundYet = false;
                            }
                            if (tgtWwnUint64 == tmpUint64)
                            {
                                toolStripComboBox_ioGenAttrTgtLun.Text = wwnTextStr;
                            }
                            toolStripComboBox_ioGenAttrTgtLun.Items.Add(wwnTextStr);
                        }
                    }
                    break;
                // Type 3008 offers queue depths in powers of two from 1 to 256. The text is left
                // empty because no current depth is read here.
                case 3008:
                    toolStripMenuItem_scsiQueueDepth.Enabled = true;
                    toolStripComboBox_scsiQueDepth.Items.Add("1");
                    toolStripComboBox_scsiQueDepth.Items.Add("2");
                    toolStripComboBox_scsiQueDepth.Items.Add("4");
                    toolStripComboBox_scsiQueDepth.Items.Add("8");
                    toolStripComboBox_scsiQueDepth.Items.Add("16");
                    toolStripComboBox_scsiQueDepth.Items.Add("32");
                    toolStripComboBox_scsiQueDepth.Items.Add("64");
                    toolStripComboBox_scsiQueDepth.Items.Add("128");
                    toolStripComboBox_scsiQueDepth.Items.Add("256");
                    break;
                // Type 8000 enables a different single item depending on the entity type of the
                // owning tree node. A client gets the fast scan-and-commit item and a device gets
                // add-new-LUN. Any other entity type, or a node that cannot be found, gets
                // nothing.
                case 8000:
                    if (treeNode.m_sanNodeEntityType == SsConst.SANNODE_TYPE_CLIENT)
                    {
                        tmpChkClient = nodeCommon_getNodeEntity(curNodeIdx, curNodeType,
                            m_nodeData);
                        if (tmpChkClient == null) { break; }
                        toolStripMenuItem_scsiDevicesScanDevicesFastCommit.Enabled = true;
                    }
                    else if (treeNode.m_sanNodeEntityType == SsConst.SANNODE_TYPE_DEVICE)
                    {
                        tmpChkDevNode = nodeCommon_getNodeEntity(curNodeIdx, curNodeType,
                            m_nodeData);
                        if (tmpChkDevNode == null) { break; }
                        toolStripMenuItem_logicalUnitsAddNewLun.Enabled = true;
                    }
                    break;
                case 8001:
                    // Type 8001 applies only under device nodes.
                    if (treeNode.m_sanNodeEntityType != SsConst.SANNODE_TYPE_DEVICE) { break; }
                    tmpChkDevNode = nodeCommon_getNodeEntity(curNodeIdx, curNodeType,
                        m_nodeData);
                    if (tmpChkDevNode == null) { break; }
                    // m_itemValue holds the LUN's index as text. Convert.ToInt32 throws on
                    // non-numeric text and returns 0 for a null string.
                    int tmpDevIdx = Convert.ToInt32(nlNode.m_itemValue);
                    SsOneNodeScsiDev tmpDevObj = nodeCommon_getScsiDevData(curNodeIdx, tmpDevIdx,
                        curNodeType, m_nodeData);
                    if (tmpDevObj == null) { break; }
                    toolStripMenuItem_tgtLunRoot.Enabled = true;
                    // The LUN root is always enabled here. Capacity and commit are offered only
                    // while no client is attached to the LUN: a single entry in m_clientAtt stops
                    // the case before those two items.
                    if (tmpDevObj.m_clientAtt.Count > 0) { break; }
                    toolStripMenuItem_tgtLunCap.Enabled = true;
                    toolStripMenuItem_tgtLunCommitAttrChanges.Enabled = true;
                    break;
                case 9001:
                    // For type 9001, m_itemValue is the client host's index. It is used both to
                    // look up the client and to compare against m_hostId in the LUN attachments
                    // below.
                    int tmpClientHostIdx = Convert.ToInt32(nlNode.m_itemValue);
                    SsOneNodeClient tmpClientObj = nodeCommon_getClientData(curNodeIdx,
                        tmpClientHostIdx, curNodeType, m_nodeData);
                    if (tmpClientObj == null) { break; }
                    toolStripMenuItem_clientHostRoot.Enabled = true;
                    toolStripMenuItem_clientHostAddInit.Enabled = true;
                    toolStripMenuItem_clientHostAddTgt.Enabled = true;
                    toolStripMenuItem_clientHostAssignNewLun.Enabled = true;

                    // The assign-LUN list gets each LUN of the current node that has no attachment
                    // whose m_hostId equals this client's index. For example, with LUNs whose OS
                    // ids are 0, 1 and 2, and LUN 1 already attached to this host, the list holds
                    // "0" and "2".
                    tmpChkOwnNode = nodeCommon_getNodeEntity(curNodeIdx, curNodeType,
                        m_nodeData);
                    for (tmpAllDevIdx = 0; tmpAllDevIdx < tmpChkOwnNode.m_scsiDevs.Count;
                        tmpAllDevIdx++)
                    {
                        isLinkedAlready = false;
                        tmpChkdLU = (SsOneNodeScsiDev)tmpChkOwnNode.m_scsiDevs[tmpAllDevIdx];
                        for (tmpChkIdx = 0; tmpChkIdx < tmpChkdLU.m_clientAtt.Count; tmpChkIdx++)
                        {
                            tmpChkdClient = (SsOneNodeScsiDevClientAtt)tmpChkdLU.m_clientAtt[tmpChkIdx];
                            if (tmpChkdClient.m_hostId == tmpClientHostIdx)
                            {
                                isLinkedAlready = true;
                                break;
                            }
                        }
                        if (isLinkedAlready == true) { continue; }
                        tmpAvailableLU = tmpChkdLU.m_osDevId.ToString();
                        toolStripComboBox_clientHostAssignNewLun.Items.Add(tmpAvailableLU);
                    }

                    // Search All Client Init Ports
                    for (tmpAllHostIdx = 0; tmpAllHostIdx < m_nodeData.m_nodes.Count;
                        tmpAllHostIdx++)
                    {
                        tmpHostNode = (SsOneNode)m_nodeData.m_nodes[tmpAllHostIdx];
                        if (tmpHostNode.m_nodeType != SsConst.SANNODE_TYPE_CLIENT) { continue; }
                        for (tmpAllHostFeibIdx = 0; tmpAllHostFeibIdx < tmpHostNode.m_adapters.Count;
                            tmpAllHostFeibIdx++)
                        {
                            tmpFeib = (SsOneNodeAdapt)tmpHostNode.m_adapters[tmpAllHostFeibIdx];
                            for (tmpAllHostFeibPortIdx = 0; tmpAllHostFeibPortIdx < tmpFeib.m_ports.Count;
                                tmpAllHostFeibPortIdx++)
                            {
                                tmpFeibPort = (SsOneNodeAdaptPort)tmpFeib.m_ports[tmpAllHostFeibPortIdx];
                                for (tmpAllHostFeibPortNpivIdx = 0; tmpAllHostFeibPortNpivIdx < tmpFeibPort.m_npiv.Count;
                                    tmpAllHostFeibPortNpivIdx++)
                                {
                                    tmpFeibPortNpiv = (SsOneNodeAdaptPortNpiv)tmpFeibPort.m_npiv[tmpAllHostFeibPortNpivIdx];
                                    tmpFeibPortNpivUint64 = SsConst.ssWwnToUint64(tmpFeibPortNpiv.m_wwpn);
                                    isInitPortAdded = false;
                                    for (tmpClientInitPortIdx = 0; tmpClientInitPortIdx < tmpClientObj.m_init.Count;
                                        tmpClientInitPortIdx++)
                                    {
                                        tmpClientInitPort = (SsOneNodeClientPort)tmpClientObj.m_init[tmpClientInitPortIdx];
                                        tmpClientInitPortUint64 = SsConst.ssWwnToUint64(tmpClientInitPort.m_wwpn);
                                        // WWPNs are compared as ulong values from ssWwnToUint64,
                                        // so two byte arrays with the same 8-byte value count as a
                                        // match.
                                        if (tmpFeibPortNpivUint64 == tmpClientInitPortUint64)
                                        {
                                            isInitPortAdded = true;
                                            break;
                                        }
                                    }
                                    if (isInitPortAdded == true) { continue; }

                                    // Entries read as host[n].adapter[a].port[p] followed by the
                                    // WWPN string.
                                    tmpAvailableInitStr = "host["
                                        + tmpHostNode.m_nodeIdx + "].adapter["
                                        + tmpFeib.m_adaptIdx + "].port["
                                        + tmpFeibPort.m_portIdx + "] "
                                        + SsConst.ssWwnToString(tmpFeibPortNpiv.m_wwpn);
                                    toolStripComboBox_clientHostAddInit.Items.Add(tmpAvailableInitStr);
                                }
                            }
                        }
                    }

                    // Search All Device-host Target Ports
                    for (tmpAllDevNodeIdx = 0; tmpAllDevNodeIdx < m_nodeData.m_nodes.Count;
                       tmpAllDevNodeIdx++)
                    {
                        tmpDevNode = (SsOneNode)m_nodeData.m_nodes[tmpAllDevNodeIdx];
                        if (tmpDevNode.m_nodeType != SsConst.SANNODE_TYPE_DEVICE) { continue; }
                        if (tmpDevNode.m_nodeIdx != curNodeIdx) { continue; }
                        for (tmpAllDevNodeFeibIdx = 0; tmpAllDevNodeFeibIdx < tmpDevNode.m_adapters.Count;
                            tmpAllDevNodeFeibIdx++)
                        {
                            tmpDevNodeFeib = (SsOneNodeAdapt)tmpDevNode.m_adapters[tmpAllDevNodeFeibIdx];
                            for (tmpAllDevNodeFeibPortIdx = 0; tmpAllDevNodeFeibPortIdx < tmpDevNodeFeib.m_ports.Count;
                                tmpAllDevNodeFeibPortIdx++)
                            {
                                tmpDevNodeFeibPort = (SsOneNodeAdaptPort)tmpDevNodeFeib.m_ports[tmpAllDevNodeFeibPortIdx];
                                for (tmpAllDevNodeFeibPortNpivIdx = 0; tmpAllDevNodeFeibPortNpivIdx < tmpDevNodeFeibPort.m_npiv.Count;
                                    tmpAllDevNodeFeibPortNpivIdx++)
                                {
                                    tmpDevNodeFeibPortNpiv = (SsOneNodeAdaptPortNpiv)tmpDevNodeFeibPort.m_npiv[tmpAllDevNodeFeibPortNpivIdx];
                                    tmpDevNodeFeibPortNpivUint64 = SsConst.ssWwnToUint64(tmpDevNodeFeibPortNpiv.m_wwpn);
                                    isTargetCommitted = false;
                                    for (tmpClientTgtPortIdx = 0; tmpClientTgtPortIdx < tmpClientObj.m_tgt.Count;
                                        tmpClientTgtPortIdx++)
                                    {
                                        tmpClientTgtPort = (SsOneNodeClientPort)tmpClientObj.m_tgt[tmpClientTgtPortIdx];
                                        tmpClientTgtPortUint64 = SsConst.ssWwnToUint64(tmpClientTgtPort.m_wwpn);
                                        if (tmpDevNodeFeibPortNpivUint64 == tmpClientTgtPortUint64)
                                        {
                                            isTargetCommitted = true;
                                            break;
                                        }
                                    }
                                    if (isTargetCommitted == true) { continue; }
                                    // Entries read as device[n].feib[a].port[p] followed by the
                                    // WWPN string.
                                    tmpAvailableTgtStr = "device["
                                        + tmpDevNode.m_nodeIdx + "].feib["
                                        + tmpDevNodeFeib.m_adaptIdx + "].port["
                                        + tmpDevNodeFeibPort.m_portIdx + "] "
                                        + SsConst.ssWwnToString(tmpDevNodeFeibPortNpiv.m_wwpn);
                                    toolStripComboBox_clientHostAddTgt.Items.Add(tmpAvailableTgtStr);
                                }
                            }
                        }
                        // This break ends the node loop after the first device node whose index
                        // matches, so later nodes with the same index add nothing.
                        break;
                    }
                    break;
                case 9000:
                    // Type 9000 enables add-new-client only under a device node that can be found
                    // in m_nodeData.
                    if (treeNode.m_sanNodeEntityType != SsConst.SANNODE_TYPE_DEVICE) { break; }
                    tmpChkDevNode = nodeCommon_getNodeEntity(curNodeIdx, curNodeType,
                        m_nodeData);
                    if (tmpChkDevNode == null) { break; }
                    toolStripMenuItem_clientHostsAddNewClient.Enabled = true;
                    break;
                default:
                    break;
            }
            // Called after every case, including cases that stopped early. It receives the same
            // tree node, so it can still change the items set above.
            nodeConfig_setOfflineConfigContextMenu(nlNode);
        }

        #endregion Path_node_list_NodeController

        #region Path_node_attr_NodeController
        /// <summary>
        /// The attribute-list menu has no type-specific setup of its own and only applies the
        /// offline configuration menu.
        /// </summary>
        void nodeConfig_attrListShowContextMenu(SsSanNodeTreeNode alNode)
        {
            nodeConfig_setOfflineConfigContextMenu(alNode);
        }
        #endregion Path_node_attr_NodeController

        #region Selecting_Config_Items
        private void nodeConfig_adjustItemConfControlsByType(SsSanNodeTreeNode itemTreeNode)
        {
        }

        private bool nodeConfig_isItemConfAllowed(SsSanNodeTreeNode itemTreeNode)
        {
            bool ret = false;
            switch (itemTreeNode.m_treeNodeType)
            {
                case 3001:
                case 3002:
                case 3003:
                case 3004:
                case 3005:
                case 3006:
                case 3007:
                case 5001:
                case 5002:
                case 5003:
                    if (m_isEngLockedByMe == true && m_engState == SsConst.SS_ENG_STATE_IDLE)
                    {
                        ret = true;
                    }
                    else
                    {
                        ret = false;
                    }
                    break;
                case 10013:
                case SANNODE_TREENODE_TYPE_AL_PORT_EXCH_ALLOC:
                case 10036:
                case 10038:
                case 10039:
                    if (m_isEngLockedByMe == true && m_engState == SsConst.SS_ENG_STATE_IDLE)
                    {
                        ret = true;
                    }
                    else
                    {
                        ret = false;
                    }
                    break;
                case 10049:
                case SANNODE_TREENODE_TYPE_AL_PORT_NPIV_ROOT:
                    if (m_isEngLockedByMe == true && m_engState == SsConst.SS_ENG_STATE_IDLE)
                    {
                        ret = true;
                    }
                    else
                    {
                        ret = false;
                    }
                    break;
                case 10037:
                    ret = false;
                    break;
                case SANNODE_TREENODE_TYPE_NL_NODE_IOGEN_ONE:
                case 8001:
                case 9001:
                case 41001:
                case 42001:
                case 43001:
                    if (m_isEngLockedByMe == true && m_engState == SsConst.SS_ENG_STATE_IDLE)
                    {
                        ret = true;
                    }
                    else
                    {
                        ret = false;
                    }
                    break;
                default:
                    ret = false;
                    break;
            }
            ret = false;
            return ret;
        }

        /// <summary>
        /// When the configuration option is on, the item name and value are copied into the text
        /// boxes even if the panel ends up hidden. Control adjustment runs only when the panel is
        /// visible.
        /// </summary>
        private void nodeConfig_nodeOrAttrListItemSelected(SsSanNodeTreeNode itemTreeNode)
        {
            if (m_isConfNodeOptionOn == true)
            {
                panel_node_configItem.Visible = nodeConfig_isItemConfAllowed(itemTreeNode);
                textBox_node_itemName.Text = itemTreeNode.m_itemName;
                textBox_node_itemValue.Text = itemTreeNode.m_itemValue;
                if (panel_node_configItem.Visible == false) { return; }
                nodeConfig_adjustItemConfControlsByType(itemTreeNode);
            } // end - if
            else
            {
                // With the option off, the panel is hidden, and the check skips setting Visible
                // when it is already false.
                if (panel_node_configItem.Visible == true)
                {
                    panel_node_configItem.Visible = false;
                }
            } // end - else if
        }
        #endregion Selecting_Config_Items

        #region Setting_And_Save_Config_Items
        /// <summary>
        /// m_nodeAccessLock is held for the whole swap, so readers that take the same lock never
        /// see the GUI and m_nodeData out of step. The GUI is reset before m_nodeData is replaced
        /// with a Clone of m_nodeDataCopy. The list is then reloaded from that clone.
        /// </summary>
        private void nodeConfig_rollbackOrigNodeData()
        {
            m_nodeAccessLock.WaitOne();
            nodeCommon_initSanNodeGui();
            m_nodeData = (SsAllSanNodes)m_nodeDataCopy.Clone();
            nodeLoad_loadSanNodeList(m_nodeData);
            // Only the rollback bit is cleared, and other pending save flags are kept. For
            // example, flags holding the rollback bit and one other bit end with just the other
            // bit set.
            m_outstdSaveFlags = m_outstdSaveFlags & ~SsConst.SS_ENG_SAVECFG_OUTSTD_ROLLBACK;
            m_nodeAccessLock.ReleaseMutex();
        }
        #endregion Setting_And_Save_Config_Items

        #endregion NodeConfig_new_Developed_Codes


    }
}
