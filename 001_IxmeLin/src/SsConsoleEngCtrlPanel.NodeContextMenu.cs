/*
 * Sets up the offline-node context menu for the tree node that was clicked. Each call first
 * disables every offline menu item and empties every combo box and text box. It then looks up the
 * node's entity, adapter port, client and backend data in m_nodeData and, when it exists, in
 * m_nodeUndoDataCopy. A single switch on the tree-node type enables the items for that node and
 * fills their choices. Where both the current and undo objects are found and one field differs,
 * the switch also enables a node-level or attribute-level undo item.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;

namespace IxmeLin
{
    /**
         * @class SsConsoleEngCtrlPanel 
         * @brief  Windows form class to support SAN configuration in ssv4console
         */
    public partial class SsConsoleEngCtrlPanel : Form
    {
        /// <summary>
        /// The result is only the Enabled, Items and Text state of the form's menu controls. The
        /// node passed in supplies the SAN node index, the entity type and the tree-node type, and
        /// these pick the items and choices. When m_nodeUndoDataCopy is null, no undo item is
        /// enabled, because every undo comparison below needs a non-null undo object and those
        /// lookups are skipped without the copy.
        /// </summary>
        private void nodeConfig_setOfflineConfigContextMenu(SsSanNodeTreeNode nlAlNode)
        {
            //// toolStripMenuItem_SAN_tree_globalAttr

            this.toolStripMenuItem_nodeOffline_entityAlias.Enabled = false;
            this.toolStripTextBox_nodeOffline_entityAlias.Text = "";
            this.toolStripMenuItem_nodeOffline_entityAlias_set.Enabled = false;


            //// toolStripMenuItem_SAN_tree_managedAdaptorAttr

            this.toolStripMenuItem_nodeOffline_adaptVendor.Enabled = false;
            // Items and Text are reset together, because Text can still hold a value picked or
            // typed earlier even after the list is emptied.
            this.toolStripComboBox_nodeOffline_adaptVendor.Items.Clear();
            this.toolStripComboBox_nodeOffline_adaptVendor.Text = "";

            this.toolStripMenuItem_nodeOffline_adaptCnt.Enabled = false;
            this.toolStripComboBox_nodeOffline_adaptCnt.Items.Clear();
            this.toolStripComboBox_nodeOffline_adaptCnt.Text = "";

            this.toolStripMenuItem_nodeOffline_adaptPortCnt.Enabled = false;
            this.toolStripComboBox_nodeOffline_adaptPortCnt.Items.Clear();
            this.toolStripComboBox_nodeOffline_adaptPortCnt.Text = "";

            this.toolStripMenuItem_nodeOffline_entityCpuCnt.Enabled = false;
            this.toolStripComboBox_nodeOffline_entityCpuCnt.Items.Clear();
            this.toolStripComboBox_nodeOffline_entityCpuCnt.Text = "";

            this.toolStripMenuItem_nodeOffline_entityCpuModel.Enabled = false;
            this.toolStripComboBox_nodeOffline_entityCpuModel.Items.Clear();
            this.toolStripComboBox_nodeOffline_entityCpuModel.Text = "";

            // The FCoE parent item and both of its sub-items start disabled. Case 5001 later turns
            // on the parent and at most one of the two sub-items.
            this.toolStripMenuItem_nodeOffline_adaptFcoe.Enabled = false;
            this.toolStripMenuItem_nodeOffline_adaptFcoeEnable.Enabled = false;
            this.toolStripMenuItem_nodeOffline_adaptFcoeDisable.Enabled = false;

            this.toolStripMenuItem_nodeOffline_feibCpuCnt.Enabled = false;
            this.toolStripComboBox_nodeOffline_feibCpuCnt.Items.Clear();
            this.toolStripComboBox_nodeOffline_feibCpuCnt.Text = "";

            this.toolStripMenuItem_nodeOffline_feibCpuModel.Enabled = false;
            this.toolStripComboBox_nodeOffline_feibCpuModel.Items.Clear();
            this.toolStripComboBox_nodeOffline_feibCpuModel.Text = "";

            // The remove actions have no list of choices, so they are only toggled here.
            this.toolStripMenuItem_nodeOffline_removeIoGen.Enabled = false;
            this.toolStripMenuItem_nodeOffline_removeTgtLun.Enabled = false;
            this.toolStripMenuItem_nodeOffline_removeClient.Enabled = false;

            this.toolStripMenuItem_nodeOffline_setBackendActive.Enabled = false;

            this.toolStripMenuItem_nodeOffline_dataRate.Enabled = false;
            this.toolStripComboBox_nodeOffline_dataRate.Items.Clear();
            this.toolStripComboBox_nodeOffline_dataRate.Text = "";

            this.toolStripMenuItem_nodeOffline_topo.Enabled = false;

            this.toolStripMenuItem_nodeOffline_rxBuf.Enabled = false;
            this.toolStripComboBox_nodeOffline_rxBuf.Items.Clear();
            this.toolStripComboBox_nodeOffline_rxBuf.Text = "";

            this.toolStripMenuItem_nodeOffline_exchCnt.Enabled = false;
            this.toolStripComboBox_nodeOffline_exchCnt.Items.Clear();
            this.toolStripComboBox_nodeOffline_exchCnt.Text = "";

            this.toolStripMenuItem_nodeOffline_sfp.Enabled = false;
            this.toolStripComboBox_nodeOffline_sfp.Items.Clear();
            this.toolStripComboBox_nodeOffline_sfp.Text = "";

            // Add and remove NPIV are enabled by different tree-node types, 10049 and the NPIV
            // root constant. Since only one case runs, at most one of them is on after the switch.
            this.toolStripMenuItem_nodeOffline_addNpiv.Enabled = false;
            this.toolStripMenuItem_nodeOffline_removeNpiv.Enabled = false;

            this.toolStripMenuItem_nodeOffline_removeClientInit.Enabled = false;
            this.toolStripMenuItem_nodeOffline_removeClientTgt.Enabled = false;
            this.toolStripMenuItem_nodeOffline_removeClientLun.Enabled = false;


            //// toolStripMenuItem_SAN_tree_managedTargetAttr

            this.toolStripMenuItem_nodeOffline_backendDist.Enabled = false;
            // The backend response value is entered in a text box, so only its Text is cleared.
            // The distribution choices sit in a combo box and are cleared like the others.
            this.toolStripMenuItem_nodeOffline_backendResp.Enabled = false;
            this.toolStripMenuItem_nodeOffline_setBackendResp.Enabled = false;
            this.toolStripTextBox_nodeOffline_backendResp.Text = "";
            this.toolStripComboBox_nodeOffline_backendDist.Items.Clear();
            this.toolStripComboBox_nodeOffline_backendDist.Text = "";


            //// toolStripMenuItem_SAN_tree_undoItem

            this.toolStripMenuItem_nodeOffline_undoLastNodeItem.Enabled = false;
            this.toolStripMenuItem_nodeOffline_undoLastAttrItem.Enabled = false;


            // The explicit casts expect m_entityTreeNode and m_parentTreeNode to hold
            // SsSanNodeTreeNode instances, or null. Any other type would throw
            // InvalidCastException before the menu is set up.
            SsSanNodeTreeNode thisNode = (SsSanNodeTreeNode)nlAlNode.m_entityTreeNode;
            int sanNodeIdx = nlAlNode.m_sanNodeIdx;
            int sanNodeEntityType = nlAlNode.m_sanNodeEntityType;
            int itemIdx = nlAlNode.m_itemIdx;
            string itemName = nlAlNode.m_itemName;
            string itemValue = nlAlNode.m_itemValue;

            // Only cases 5001 to 5003 use parentNode. Its m_itemIdx is passed to
            // nodeCommon_getAdaptData as the adapter index within the SAN node.
            SsSanNodeTreeNode parentNode = (SsSanNodeTreeNode)nlAlNode.m_parentTreeNode;

            SimSANs_v4_Common.SsOneNode oneSanNode = null;
            SimSANs_v4_Common.SsOneNode undoOneSanNode = null;

            // The current and undo lookups use the same index and entity type, so both objects
            // describe the same node. Without an undo copy, undoOneSanNode stays null and no
            // node-level undo check can pass.
            oneSanNode = this.nodeCommon_getNodeEntity(sanNodeIdx, sanNodeEntityType, this.m_nodeData);

            if (this.m_nodeUndoDataCopy != null)
            {
                undoOneSanNode = this.nodeCommon_getNodeEntity(sanNodeIdx, sanNodeEntityType, this.m_nodeUndoDataCopy);
            }

            SimSANs_v4_Common.SsOneNodeAdaptPort oneAlAdaptPort = null;
            SimSANs_v4_Common.SsOneNodeAdaptPort undoOneAlAdaptPort = null;
            SimSANs_v4_Common.SsOneNodeClient oneAlClient = null;
            SimSANs_v4_Common.SsOneNodeClient undoOneAlClient = null;
            SimSANs_v4_Common.SsOneNodeBackend oneNlBackend = null;
            SimSANs_v4_Common.SsOneNodeBackend undoOneNlBackend = null;

            // All three kinds of entity are fetched in both data sets on every call, whatever the
            // node type. Each case uses only the pair it needs and checks both members for null
            // before comparing them.
            oneAlAdaptPort = this._getEntityAdaptPortByAttrListNode(nlAlNode, this.m_nodeData);
            if (this.m_nodeUndoDataCopy != null)
            {
                undoOneAlAdaptPort = this._getEntityAdaptPortByAttrListNode(nlAlNode, this.m_nodeUndoDataCopy);
            }

            oneAlClient = this._getEntityClientByAttrListNode(nlAlNode, this.m_nodeData);
            if (this.m_nodeUndoDataCopy != null)
            {
                undoOneAlClient = this._getEntityClientByAttrListNode(nlAlNode, this.m_nodeUndoDataCopy);
            }

            oneNlBackend = this._getEntityBackendByAttrListNode(nlAlNode, this.m_nodeData);
            if (this.m_nodeUndoDataCopy != null)
            {
                undoOneNlBackend = this._getEntityBackendByAttrListNode(nlAlNode, this.m_nodeUndoDataCopy);
            }

            // Exactly one case runs per call. Undo checks compare a single field, or a list count,
            // between the current object and the undo object. Any difference means the current
            // data no longer matches the undo copy, so the matching undo item is enabled.
            switch ((nlAlNode.m_treeNodeType))
            {

                // Type 10013 offers receive-buffer counts as strings, doubling from 2 to 64 for
                // six choices. If m_recvBufCnt is 8 in the current data and 16 in the undo copy,
                // the attribute undo item is enabled.
                case 10013:

                    this.toolStripMenuItem_nodeOffline_rxBuf.Enabled = true;
                    this.toolStripComboBox_nodeOffline_rxBuf.Items.Add("2");
                    this.toolStripComboBox_nodeOffline_rxBuf.Items.Add("4");
                    this.toolStripComboBox_nodeOffline_rxBuf.Items.Add("8");
                    this.toolStripComboBox_nodeOffline_rxBuf.Items.Add("16");
                    this.toolStripComboBox_nodeOffline_rxBuf.Items.Add("32");
                    this.toolStripComboBox_nodeOffline_rxBuf.Items.Add("64");

                    if (undoOneAlAdaptPort != null && oneAlAdaptPort != null)
                    {
                        if (undoOneAlAdaptPort.m_recvBufCnt != oneAlAdaptPort.m_recvBufCnt)
                        {
                            this.toolStripMenuItem_nodeOffline_undoLastAttrItem.Enabled = true;
                        }
                    }

                    break;

                // Exchange allocation offers four doubling values, 64 to 512. The undo check
                // compares m_exchAlloc on the adapter port.
                case SANNODE_TREENODE_TYPE_AL_PORT_EXCH_ALLOC:

                    this.toolStripMenuItem_nodeOffline_exchCnt.Enabled = true;
                    this.toolStripComboBox_nodeOffline_exchCnt.Items.Add("64");
                    this.toolStripComboBox_nodeOffline_exchCnt.Items.Add("128");
                    this.toolStripComboBox_nodeOffline_exchCnt.Items.Add("256");
                    this.toolStripComboBox_nodeOffline_exchCnt.Items.Add("512");

                    if (undoOneAlAdaptPort != null && oneAlAdaptPort != null)
                    {
                        if (undoOneAlAdaptPort.m_exchAlloc != oneAlAdaptPort.m_exchAlloc)
                        {
                            this.toolStripMenuItem_nodeOffline_undoLastAttrItem.Enabled = true;
                        }
                    }

                    break;

                case 10036:

                    // The five data-rate choices are display strings, the last being "Auto
                    // Negotiation". The undo check compares the stored m_dataRateConf values, not
                    // the combo text.
                    this.toolStripMenuItem_nodeOffline_dataRate.Enabled = true;
                    this.toolStripComboBox_nodeOffline_dataRate.Items.Add("2Gbps");
                    this.toolStripComboBox_nodeOffline_dataRate.Items.Add("4Gbps");
                    this.toolStripComboBox_nodeOffline_dataRate.Items.Add("8Gbps");
                    this.toolStripComboBox_nodeOffline_dataRate.Items.Add("10Gbps");
                    this.toolStripComboBox_nodeOffline_dataRate.Items.Add("Auto Negotiation");

                    if (undoOneAlAdaptPort != null && oneAlAdaptPort != null)
                    {
                        if (undoOneAlAdaptPort.m_dataRateConf != oneAlAdaptPort.m_dataRateConf)
                        {
                            this.toolStripMenuItem_nodeOffline_undoLastAttrItem.Enabled = true;
                        }
                    }

                    break;

                case 10039:

                    // Five SFP choices are offered. The undo check compares m_sfpType between the
                    // current and undo adapter ports.
                    this.toolStripMenuItem_nodeOffline_sfp.Enabled = true;
                    this.toolStripComboBox_nodeOffline_sfp.Items.Add("2G SFP for FC");
                    this.toolStripComboBox_nodeOffline_sfp.Items.Add("4G SFP for FC");
                    this.toolStripComboBox_nodeOffline_sfp.Items.Add("8G SFP+ for FC");
                    this.toolStripComboBox_nodeOffline_sfp.Items.Add("10G SFP+ Fibre for FCoE");
                    this.toolStripComboBox_nodeOffline_sfp.Items.Add("10G SFP+ Twinax for FCoE");

                    if (undoOneAlAdaptPort != null && oneAlAdaptPort != null)
                    {
                        if (undoOneAlAdaptPort.m_sfpType != oneAlAdaptPort.m_sfpType)
                        {
                            this.toolStripMenuItem_nodeOffline_undoLastAttrItem.Enabled = true;
                        }
                    }

                    break;

                case 10049:

                    // Only adding is offered here. Undo compares m_numNpiv, so after one add (for
                    // example 2 now against 1 in the copy) the attribute undo item is enabled.
                    this.toolStripMenuItem_nodeOffline_addNpiv.Enabled = true;

                    if (undoOneAlAdaptPort != null && oneAlAdaptPort != null)
                    {
                        if (undoOneAlAdaptPort.m_numNpiv != oneAlAdaptPort.m_numNpiv)
                        {
                            this.toolStripMenuItem_nodeOffline_undoLastAttrItem.Enabled = true;
                        }
                    }

                    break;

                case SANNODE_TREENODE_TYPE_AL_PORT_NPIV_ROOT:
                    // NPIV root nodes enable removal only, with no undo comparison.
                    this.toolStripMenuItem_nodeOffline_removeNpiv.Enabled = true;
                    break;


                case SANNODE_TREENODE_TYPE_NL_NODE_CLIENT_ONE:
                    // Single-client nodes enable client removal without any undo check.
                    this.toolStripMenuItem_nodeOffline_removeClient.Enabled = true;
                    break;

                case 41000:

                    // Cases 41000, 42000 and 43000 compare only the lengths of m_init, m_tgt and
                    // m_lun. A change that keeps the count the same, such as swapping one entry
                    // for another, leaves the undo item disabled.
                    if (oneAlClient != null && undoOneAlClient != null)
                    {
                        if (oneAlClient.m_init.Count != undoOneAlClient.m_init.Count)
                        {
                            this.toolStripMenuItem_nodeOffline_undoLastAttrItem.Enabled = true;
                        }
                    }

                    break;

                case 41001:
                    // Types 41001, the CLIENT_TGT_ONE constant and 43001 each enable removal of
                    // one initiator, target or LUN entry, and they make no undo comparison.
                    this.toolStripMenuItem_nodeOffline_removeClientInit.Enabled = true;
                    break;

                case 42000:

                    if (oneAlClient != null && undoOneAlClient != null)
                    {
                        if (oneAlClient.m_tgt.Count != undoOneAlClient.m_tgt.Count)
                        {
                            this.toolStripMenuItem_nodeOffline_undoLastAttrItem.Enabled = true;
                        }
                    }

                    break;

                case SANNODE_TREENODE_TYPE_AL_CLIENT_TGT_ONE:
                    this.toolStripMenuItem_nodeOffline_removeClientTgt.Enabled = true;
                    break;

                case 43000:

                    if (oneAlClient != null && undoOneAlClient != null)
                    {
                        if (oneAlClient.m_lun.Count != undoOneAlClient.m_lun.Count)
                        {
                            this.toolStripMenuItem_nodeOffline_undoLastAttrItem.Enabled = true;
                        }
                    }

                    break;

                case 43001:
                    this.toolStripMenuItem_nodeOffline_removeClientLun.Enabled = true;
                    break;

                case SANNODE_TREENODE_TYPE_NL_NODE_IOGEN_ONE:
                    this.toolStripMenuItem_nodeOffline_removeIoGen.Enabled = true;
                    break;


                case 7000:

                    // Types 7000 and 9000 compare the node-level counters m_ioGenCnt and
                    // m_clientCnt. Because these fields are on SsOneNode, they enable the
                    // node-level undo item, not the attribute one.
                    if (undoOneSanNode != null && oneSanNode != null)
                    {
                        if (undoOneSanNode.m_ioGenCnt != oneSanNode.m_ioGenCnt)
                        {
                            this.toolStripMenuItem_nodeOffline_undoLastNodeItem.Enabled = true;
                        }
                    }

                    break;

                case 9000:

                    if (undoOneSanNode != null && oneSanNode != null)
                    {
                        if (undoOneSanNode.m_clientCnt != oneSanNode.m_clientCnt)
                        {
                            this.toolStripMenuItem_nodeOffline_undoLastNodeItem.Enabled = true;
                        }
                    }

                    break;


                case 8000:

                    // Types 8000 and 8001 act only when sanNodeEntityType is 2. For any other
                    // entity type, the early break leaves every item in its reset state.
                    if (sanNodeEntityType != 2)
                        break;

                    if (undoOneSanNode != null && oneSanNode != null)
                    {
                        if (undoOneSanNode.m_scsiDevCnt != oneSanNode.m_scsiDevCnt)
                        {
                            this.toolStripMenuItem_nodeOffline_undoLastNodeItem.Enabled = true;
                        }
                    }

                    break;

                case 8001:

                    if (sanNodeEntityType != 2)
                        break;

                    this.toolStripMenuItem_nodeOffline_removeTgtLun.Enabled = true;
                    break;

                //////////////////////////////////////////////////////////////////////////////////
                // for leaf nodes of SAN nodes : entity nodes
                //
                case 3001:

                    // The alias text box is pre-filled with the tree node's m_itemValue, so the
                    // user edits the current value instead of starting from empty. The undo check
                    // compares m_szAlias.
                    this.toolStripMenuItem_nodeOffline_entityAlias.Enabled = true;
                    this.toolStripTextBox_nodeOffline_entityAlias.Text = nlAlNode.m_itemValue;
                    this.toolStripMenuItem_nodeOffline_entityAlias_set.Enabled = true;

                    if (undoOneSanNode != null && oneSanNode != null)
                    {
                        if (undoOneSanNode.m_szAlias != oneSanNode.m_szAlias)
                        {
                            this.toolStripMenuItem_nodeOffline_undoLastNodeItem.Enabled = true;
                        }
                    }

                    break;


                case 3002:

                    // Three fixed vendor strings are offered. The undo check compares m_vendorId
                    // between the current and undo nodes.
                    this.toolStripMenuItem_nodeOffline_adaptVendor.Enabled = true;
                    this.toolStripComboBox_nodeOffline_adaptVendor.Items.Add("QLogic");
                    this.toolStripComboBox_nodeOffline_adaptVendor.Items.Add("Emulex");
                    this.toolStripComboBox_nodeOffline_adaptVendor.Items.Add("BraveNor");

                    if (undoOneSanNode != null && oneSanNode != null)
                    {
                        if (undoOneSanNode.m_vendorId != oneSanNode.m_vendorId)
                        {
                            this.toolStripMenuItem_nodeOffline_undoLastNodeItem.Enabled = true;
                        }
                    }

                    break;

                case 3003:

                    this.toolStripMenuItem_nodeOffline_adaptCnt.Enabled = true;

                    // The upper bound of the adapter count depends on entity type. Type 2 gets "1"
                    // to "16", and every other type gets "1" to "4". The undo check compares
                    // m_adapters.Count, the length of the adapter list, not a separate counter.
                    if (sanNodeEntityType == 2)
                    {
                        for (int i = 1; i <= 16; i++)
                            this.toolStripComboBox_nodeOffline_adaptCnt.Items.Add(i.ToString());
                    }
                    else
                    {
                        for (int i = 1; i <= 4; i++)
                            this.toolStripComboBox_nodeOffline_adaptCnt.Items.Add(i.ToString());
                    }

                    if (undoOneSanNode != null && oneSanNode != null)
                    {
                        if (undoOneSanNode.m_adapters.Count != oneSanNode.m_adapters.Count)
                        {
                            this.toolStripMenuItem_nodeOffline_undoLastNodeItem.Enabled = true;
                        }
                    }

                    break;

                case 3004:

                    this.toolStripMenuItem_nodeOffline_adaptPortCnt.Enabled = true;

                    // Entity type 2 gets even port counts, i*2 for i from 1 to 4, which gives 2,
                    // 4, 6 and 8. Type 1 gets "1" followed by 2 and 4. Any other entity type
                    // enables the item with an empty list.
                    if (sanNodeEntityType == 2)
                    {
                        for (int i = 1; i <= 4; i++)
                            this.toolStripComboBox_nodeOffline_adaptPortCnt.Items.Add((i * 2).ToString());
                    }
                    else if (sanNodeEntityType == 1)
                    {
                        this.toolStripComboBox_nodeOffline_adaptPortCnt.Items.Add("1");
                        for (int i = 1; i <= 2; i++)
                            this.toolStripComboBox_nodeOffline_adaptPortCnt.Items.Add((i * 2).ToString());
                    }

                    if (undoOneSanNode != null && oneSanNode != null)
                    {
                        if (undoOneSanNode.m_adaptPortCnt != oneSanNode.m_adaptPortCnt)
                        {
                            this.toolStripMenuItem_nodeOffline_undoLastNodeItem.Enabled = true;
                        }
                    }

                    break;


                case 3005:

                    // Five doubling CPU counts are offered, from 1 to 16. The undo check compares
                    // m_nodeCpuCnt.
                    this.toolStripMenuItem_nodeOffline_entityCpuCnt.Enabled = true;
                    this.toolStripComboBox_nodeOffline_entityCpuCnt.Items.Add("1");
                    this.toolStripComboBox_nodeOffline_entityCpuCnt.Items.Add("2");
                    this.toolStripComboBox_nodeOffline_entityCpuCnt.Items.Add("4");
                    this.toolStripComboBox_nodeOffline_entityCpuCnt.Items.Add("8");
                    this.toolStripComboBox_nodeOffline_entityCpuCnt.Items.Add("16");


                    if (undoOneSanNode != null && oneSanNode != null)
                    {
                        if (undoOneSanNode.m_nodeCpuCnt != oneSanNode.m_nodeCpuCnt)
                        {
                            this.toolStripMenuItem_nodeOffline_undoLastNodeItem.Enabled = true;
                        }
                    }


                    break;


                case 3006:

                    // Three fixed CPU model strings are offered. The undo check compares
                    // m_szCpuModel on the node.
                    this.toolStripMenuItem_nodeOffline_entityCpuModel.Enabled = true;
                    this.toolStripComboBox_nodeOffline_entityCpuModel.Items.Add("XEON_E5462");
                    this.toolStripComboBox_nodeOffline_entityCpuModel.Items.Add("XEON_E5405");
                    this.toolStripComboBox_nodeOffline_entityCpuModel.Items.Add("Pentium_D_925");

                    if (undoOneSanNode != null && oneSanNode != null)
                    {
                        if (undoOneSanNode.m_szCpuModel != oneSanNode.m_szCpuModel)
                        {
                            this.toolStripMenuItem_nodeOffline_undoLastNodeItem.Enabled = true;
                        }
                    }

                    break;


                case 5001:

                    // The adapter is found through the parent tree node's m_itemIdx. Only the
                    // toggle opposite to its current state is enabled: m_isFcoe equal to 1 enables
                    // Disable, and any other value enables Enable. If no adapter is returned, the
                    // parent item stays enabled but neither sub-item is.
                    this.toolStripMenuItem_nodeOffline_adaptFcoe.Enabled = true;

                    if (oneSanNode != null)
                    {
                        SsConsoleEngCtrlPanel.SsSanNodeTreeNode adaptTreeNode = parentNode;
                        int adaptTreeNodeItemIdx = adaptTreeNode.m_itemIdx;

                        SimSANs_v4_Common.SsOneNodeAdapt thisOneSanNodeAdapt = nodeCommon_getAdaptData(
                            sanNodeIdx, adaptTreeNodeItemIdx, sanNodeEntityType, this.m_nodeData);

                        if (thisOneSanNodeAdapt != null)
                        {
                            if (thisOneSanNodeAdapt.m_isFcoe == 1)
                            {
                                this.toolStripMenuItem_nodeOffline_adaptFcoeDisable.Enabled = true;
                            }
                            else
                            {
                                this.toolStripMenuItem_nodeOffline_adaptFcoeEnable.Enabled = true;
                            }
                        }
                    }

                    // For the undo check, the adapter is looked up again in both data sets. The
                    // block above runs even without an undo copy, so it cannot supply the pair.
                    if (undoOneSanNode != null && oneSanNode != null)
                    {
                        SsConsoleEngCtrlPanel.SsSanNodeTreeNode adaptTreeNode = parentNode;
                        int adaptTreeNodeItemIdx = adaptTreeNode.m_itemIdx;

                        SimSANs_v4_Common.SsOneNodeAdapt undoThisOneSanNodeAdapt = nodeCommon_getAdaptData(
                            sanNodeIdx, adaptTreeNodeItemIdx, sanNodeEntityType, this.m_nodeUndoDataCopy);

                        SimSANs_v4_Common.SsOneNodeAdapt thisOneSanNodeAdapt = nodeCommon_getAdaptData(
                            sanNodeIdx, adaptTreeNodeItemIdx, sanNodeEntityType, this.m_nodeData);

                        if (undoThisOneSanNodeAdapt != null && thisOneSanNodeAdapt != null)
                        {
                            if (undoThisOneSanNodeAdapt.m_isFcoe != thisOneSanNodeAdapt.m_isFcoe)
                            {
                                this.toolStripMenuItem_nodeOffline_undoLastNodeItem.Enabled = true;
                            }
                        }
                    }

                    break;


                case 5002:

                    // Types 5002 and 5003 apply only to nodes whose m_nodeType equals
                    // AL_FEIB_NODE. Other node types break here and keep the reset state.
                    if (oneSanNode.m_nodeType != (uint)SimSANs_v4_Common.SsOneNode.OneNodeTypes.AL_FEIB_NODE)
                        break;

                    // The FEIB CPU counts stop at 8, one choice fewer than the entity CPU list.
                    // The undo check compares m_adaptCpuCnt on the adapter chosen through the
                    // parent's m_itemIdx, as in the FCoE case.
                    this.toolStripMenuItem_nodeOffline_feibCpuCnt.Enabled = true;
                    this.toolStripComboBox_nodeOffline_feibCpuCnt.Items.Add("1");
                    this.toolStripComboBox_nodeOffline_feibCpuCnt.Items.Add("2");
                    this.toolStripComboBox_nodeOffline_feibCpuCnt.Items.Add("4");
                    this.toolStripComboBox_nodeOffline_feibCpuCnt.Items.Add("8");

                    if (undoOneSanNode != null && oneSanNode != null)
                    {
                        SsConsoleEngCtrlPanel.SsSanNodeTreeNode adaptTreeNode = parentNode;
                        int adaptTreeNodeItemIdx = adaptTreeNode.m_itemIdx;

                        SimSANs_v4_Common.SsOneNodeAdapt undoThisOneSanNodeAdapt = nodeCommon_getAdaptData(
                            sanNodeIdx, adaptTreeNodeItemIdx, sanNodeEntityType, this.m_nodeUndoDataCopy);

                        SimSANs_v4_Common.SsOneNodeAdapt thisOneSanNodeAdapt = nodeCommon_getAdaptData(
                            sanNodeIdx, adaptTreeNodeItemIdx, sanNodeEntityType, this.m_nodeData);

                        if (undoThisOneSanNodeAdapt != null && thisOneSanNodeAdapt != null)
                        {
                            if (undoThisOneSanNodeAdapt.m_adaptCpuCnt != thisOneSanNodeAdapt.m_adaptCpuCnt)
                            {
                                this.toolStripMenuItem_nodeOffline_undoLastNodeItem.Enabled = true;
                            }
                        }
                    }


                    break;


                case 5003:

                    if (oneSanNode.m_nodeType != (uint)SimSANs_v4_Common.SsOneNode.OneNodeTypes.AL_FEIB_NODE)
                        break;

                    // The same three model strings as the entity CPU model are offered. The undo
                    // check compares the adapter's m_szAdaptCpuModel.
                    this.toolStripMenuItem_nodeOffline_feibCpuModel.Enabled = true;
                    this.toolStripComboBox_nodeOffline_feibCpuModel.Items.Add("XEON_E5462");
                    this.toolStripComboBox_nodeOffline_feibCpuModel.Items.Add("XEON_E5405");
                    this.toolStripComboBox_nodeOffline_feibCpuModel.Items.Add("Pentium_D_925");

                    if (undoOneSanNode != null && oneSanNode != null)
                    {
                        SsConsoleEngCtrlPanel.SsSanNodeTreeNode adaptTreeNode = parentNode;
                        int adaptTreeNodeItemIdx = adaptTreeNode.m_itemIdx;

                        SimSANs_v4_Common.SsOneNodeAdapt undoThisOneSanNodeAdapt = nodeCommon_getAdaptData(
                            sanNodeIdx, adaptTreeNodeItemIdx, sanNodeEntityType, this.m_nodeUndoDataCopy);

                        SimSANs_v4_Common.SsOneNodeAdapt thisOneSanNodeAdapt = nodeCommon_getAdaptData(
                            sanNodeIdx, adaptTreeNodeItemIdx, sanNodeEntityType, this.m_nodeData);


                        if (undoThisOneSanNodeAdapt != null && thisOneSanNodeAdapt != null)
                        {
                            if (undoThisOneSanNodeAdapt.m_szAdaptCpuModel != thisOneSanNodeAdapt.m_szAdaptCpuModel)
                            {
                                this.toolStripMenuItem_nodeOffline_undoLastNodeItem.Enabled = true;
                            }
                        }
                    }


                    break;


                //////////////////////////////////////////////////////////////////////////////////
                // leaf nodes for target SAN nodes : storage nodes
                //

                case 9500:

                    // Node-level undo is enabled when the backend list changes length or when
                    // m_backendIdx alone differs. So either adding or removing a backend, or
                    // changing only the index, is enough.
                    if (undoOneSanNode != null && oneSanNode != null)
                    {
                        if (undoOneSanNode.m_backends.Count != oneSanNode.m_backends.Count ||
                            undoOneSanNode.m_backendIdx != oneSanNode.m_backendIdx)
                        {
                            this.toolStripMenuItem_nodeOffline_undoLastNodeItem.Enabled = true;
                        }
                    }

                    break;

                case 9501:

                    // Type 9501 enables only setBackendActive, with no undo comparison.
                    this.toolStripMenuItem_nodeOffline_setBackendActive.Enabled = true;
                    break;


                case 62001:
                case 62002:
                case 62004:
                case 62005:
                    // These four types share the response items. The text box stays empty from the
                    // reset instead of being pre-filled, unlike the alias case.
                    this.toolStripMenuItem_nodeOffline_backendResp.Enabled = true;
                    this.toolStripMenuItem_nodeOffline_setBackendResp.Enabled = true;
                    break;

                case 62003:
                case 62006:
                    // Types 62003 and 62006 both fill the distribution combo with the same two
                    // choices.
                    this.toolStripMenuItem_nodeOffline_backendDist.Enabled = true;
                    this.toolStripComboBox_nodeOffline_backendDist.Items.Add("Stable");
                    this.toolStripComboBox_nodeOffline_backendDist.Items.Add("Shaky");
                    break;

                case 62000:

                    // Six backend fields are compared: the high and low bounds and the
                    // distribution for the sequential set and for the random set. A difference in
                    // any one of them, such as m_rndRangeHi alone, enables the attribute undo
                    // item.
                    if (oneNlBackend != null && undoOneNlBackend != null)
                    {
                        if (oneNlBackend.m_seqRangeHi != undoOneNlBackend.m_seqRangeHi ||
                            oneNlBackend.m_seqRangeLo != undoOneNlBackend.m_seqRangeLo ||
                            oneNlBackend.m_seqDist != undoOneNlBackend.m_seqDist ||
                            oneNlBackend.m_rndRangeHi != undoOneNlBackend.m_rndRangeHi ||
                            oneNlBackend.m_rndRangeLo != undoOneNlBackend.m_rndRangeLo ||
                            oneNlBackend.m_rndDist != undoOneNlBackend.m_rndDist)
                        {
                            this.toolStripMenuItem_nodeOffline_undoLastAttrItem.Enabled = true;
                        }
                    }
                    break;

                // Tree-node types not listed keep the reset state, with every item disabled and
                // every list empty.
                default:
                    break;
            }
        }
    }
}
