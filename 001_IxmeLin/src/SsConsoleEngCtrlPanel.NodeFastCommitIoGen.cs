/*
 * Runs three fast-commit operations on SAN node config from the console form: adding an io
 * generator to a host, changing an io generator's attributes, and changing a host's SCSI queue
 * depth. It also has helpers that keep per-host and per-device IOPS lists for the XY plot. Each
 * operation starts in a UI handler that checks engine lock, unsaved changes, the Config Node
 * Option and the tree selection while holding m_nodeAccessLock. An issue method then builds an
 * SsPacket with its parameters in reserved fields, sets m_fastCommitOn and m_currFastCommitCmnd
 * under the engine ECP lock, and submits the packet through the session command queue. The
 * matching completion handler reads the same reserved fields back, updates m_nodeData and its
 * clone m_nodeDataCopy, queues UI refresh work with BeginInvoke and clears the fast-commit state.
 * Each entry handler refuses to start while m_fastCommitOn is set, so the shown paths keep at most
 * one fast commit in flight.
 */
using System;
using System.Net.Sockets;
using System.Collections;
using System.Reflection;
using System.Threading;
using System.Drawing;
using System.Diagnostics;
using System.Windows.Forms;

using System.Windows.Forms.DataVisualization.Charting;

using SimSANs_v4_Common;

namespace IxmeLin
{
    public partial class SsConsoleEngCtrlPanel : Form
    {
        /// <summary>
        /// Its text supplies the queue depth sent by the queue-depth fast commit. Changing its
        /// selection starts that commit at once through
        /// toolStripComboBox_scsiQueDepth_SelectedIndexChanged.
        /// </summary>
        private ToolStripComboBox toolStripComboBox_scsiQueDepth;

        //
        // Events
        //-----------------------------------------------------------------------------
        // add iogenerator
        //
        private void nodeConfig_hostAddIoGenerator(object sender, EventArgs e)
        {
            // Adds an io generator to a host. The request is refused with a message box unless the
            // engine is locked by this console, node data is loaded, no VSAN, switch or node
            // changes are unsaved, Config Node Option is on and no fast commit is running. The
            // selected tree node must be a host's io generator list root, and its host index is
            // what gets sent.
            MethodBase callerPtr = System.Reflection.MethodBase.GetCurrentMethod();

            String logStr = "(" + callerPtr.Name + ") >> ";

            // Records whether this method holds m_nodeAccessLock, so the catch releases the mutex
            // only when it was taken here. ReleaseMutex on a mutex the thread does not own throws.
            bool isAccessLocked = false;

            try
            {
                if (m_isEngLockedByMe == false)
                {
                    throw new Exception("Please lock engine before attempting to add new io generator. To lock engine, go to [Engine Control] tab and press [Lock Engine] button.");
                }

                if (m_nodeData == null)
                {
                    throw new Exception("Please load SAN node config first.");
                }

                //
                // Will need to turn on config node option and un-select fast commit
                button_ECP_checkPending_Click(sender, e);

                // Each bit of m_outstdSaveFlags stands for one kind of unsaved change: going by
                // the messages, 0x1 is VSAN, 0x8 is switches and 0x10 is nodes. The tests run in
                // that order, so a value of 0x18 is reported as pending switch changes.
                if ((m_outstdSaveFlags & 0x00000001) > 0)
                {
                    throw new Exception("There're pending VSAN changes not yet saved. Please go to [VSAN] to commit/cancel the changes prior to add new generator.");
                }

                if ((m_outstdSaveFlags & 0x00000008) > 0)
                {
                    throw new Exception("There're pending SAN Switch changes not yet saved. Please go to [SAN Switches] to commit/cancel the changes prior to add new generator.");
                }

                if ((m_outstdSaveFlags & 0x00000010) > 0)
                {
                    throw new Exception("There're pending SAN Node changes not yet saved. Please go to [SAN Nodes] to commit/cancel the changes prior to add new generator.");
                }

                if (m_isConfNodeOptionOn == false)
                {
                    throw new Exception("Please turn on Config Node Option prior to add new generator.");
                }

                // Only the issue methods set m_fastCommitOn. Completion handlers and issue
                // failures clear it, so this test blocks a second fast commit until the first
                // reply has been handled.
                if (m_fastCommitOn == true)
                {
                    throw new Exception("Another fast commit command " + m_currFastCommitCmnd + " is in progress.");
                }

                //
                // Get which host's iogen list is selected
                m_nodeAccessLock.WaitOne();
                // Set right after WaitOne, so any throw from here on, including one from the issue
                // call, makes the catch release the mutex.
                isAccessLocked = true;

                //
                TreeNode selNode = null;

                if (treeView_node_nodeList.SelectedNode == null)
                {
                    throw new Exception("IO Generator List is not selected.");
                }

                selNode = treeView_node_nodeList.SelectedNode;

                // Assumes every node in treeView_node_nodeList is an SsSanNodeTreeNode. A plain
                // TreeNode would raise InvalidCastException, which the catch shows as a message.
                SsSanNodeTreeNode selSanNode = (SsSanNodeTreeNode)selNode;

                if (selSanNode.m_treeNodeType != SANNODE_TREENODE_TYPE_NL_NODE_IOGENS_ROOT)
                {
                    throw new Exception("Please select IO Generator List.");
                }

                // On the generator list root, m_sanNodeIdx is the owning host's index.
                int hostIdx = selSanNode.m_sanNodeIdx;

                //
                // Prepare & send fast commit command
                nodeConfig_issueHostAddNewIoGeneratorFastCommitCmnd(hostIdx);

                // The issue call returns with m_nodeAccessLock held again, so this one release
                // balances the WaitOne above. It comes before the progress window is shown.
                m_nodeAccessLock.ReleaseMutex();
                isAccessLocked = false;

                //
                // Block console panel and show progress window
                this.Enabled = false;

                // The form is already disabled at this point. On a failed command the completion
                // handler calls _resetMyFscmtProgBar.
                myFscmtProgBar = new SsProgressBar("Adding new io generator for host[" + hostIdx + "]");
                myFscmtProgBar.Show();
                isMyFscmtProgBarLoaded = true;

                System.Threading.Thread.Sleep(100);
            }
            catch (Exception ex)
            {
                if (isAccessLocked == true)
                {
                    m_nodeAccessLock.ReleaseMutex();
                }
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Lets the menu item start the same add-generator routine.
        /// </summary>
        private void toolStripMenuItem_iOGeneratorAddNewOne_Click(object sender, EventArgs e)
        {
            nodeConfig_hostAddIoGenerator(sender, e);
        }

        //-----------------------------------------------------------------------------
        // commit iogen attribute changes
        //
        private void nodeConfig_completeIoGenAttrChangesFastCommit(SsPacket cmnd, Byte[] buff, int offset, int maxLen, string reasonStr)
        {
            // Completes the attribute-change commit from the returned packet. It reads the slots
            // the issue method filled: 0 is the host, 1 the generator, 2 and 3 the target ids, 4
            // to 8 the attributes, and 11 and 12 the WWN and serial. Slot changes must be made in
            // both methods.
            int hostIdx = (int)cmnd.m_reserved;
            int ioGenIdx = (int)cmnd.m_reserved_1;

            int lunTgtArrayIdx = (int)cmnd.m_reserved_2;
            int lunTgtDevId = (int)cmnd.m_reserved_3;

            int outstd = (int)cmnd.m_reserved_4;
            int reqSize = (int)cmnd.m_reserved_5;
            int reqSizeUnit = (int)cmnd.m_reserved_6;
            int readRatio = (int)cmnd.m_reserved_7;
            int seqRatio = (int)cmnd.m_reserved_8;

            // Only 8 bytes are taken from each reserved array, matching the 8 bytes copied in when
            // the command was built.
            Byte[] lunWwn = new Byte[8];
            Byte[] lunSn = new Byte[8];

            Array.Copy(cmnd.m_reserved_11, lunWwn, 8);
            Array.Copy(cmnd.m_reserved_12, lunSn, 8);

            // A status of 0 means success. Any other status only logs reasonStr and resets the
            // progress window, leaving m_nodeData unchanged.
            if (cmnd.m_status == 0)
            {
                m_writeLog("host[" + hostIdx + "] iogen[" + ioGenIdx + "] changed attributes", 0);

                //
                // Update current SanNodes attribute
                m_nodeAccessLock.WaitOne();

                // If the host or generator is not in m_nodeData, nothing is updated. The lock is
                // still released and the fast-commit state still cleared.
                SimSANs_v4_Common.SsOneNodeIoGen thisGen = nodeCommon_getIoGenData(hostIdx, ioGenIdx, 1, m_nodeData);
                if (thisGen != null)
                {
                    //
                    // Locate device id with the wwn received here
                    Array.Copy(lunWwn, thisGen.m_deviceWwn, 8);
                    // The received WWN is turned into a 64-bit value so it can be compared by
                    // value with each device's WWN.
                    UInt64 devWwn = SimSANs_v4_Common.SsConst.ssWwnToUint64(lunWwn);
                    // Stays 0xffffffff when no SCSI device on this host has a matching WWN. The
                    // WWN bytes are still stored.
                    thisGen.m_deviceId = 0xffffffff;

                    SimSANs_v4_Common.SsOneNode thisNode = nodeCommon_getNodeEntity(hostIdx, 1, m_nodeData);
                    if (thisNode != null)
                    {
                        //
                        // Find scsi device with matching wwwn
                        for (int i = 0; i < thisNode.m_scsiDevs.Count; i++)
                        {
                            SimSANs_v4_Common.SsOneNodeScsiDev thisScsiDev = (SimSANs_v4_Common.SsOneNodeScsiDev)thisNode.m_scsiDevs[i];

                            Byte[] thisWwn = new Byte[8];
                            // Only the first 8 bytes of m_devWwid are compared. The commit handler
                            // put those same 8 bytes into the packet, so a match recovers the
                            // LUN's OS device id on this host.
                            Array.Copy(thisScsiDev.m_devWwid, 0, thisWwn, 0, 8);
                            UInt64 thisDevWwn = SimSANs_v4_Common.SsConst.ssWwnToUint64(thisWwn);

                            if (devWwn == thisDevWwn)
                            {
                                thisGen.m_deviceId = thisScsiDev.m_osDevId;
                                break;
                            }
                        }
                    }

                    // Attribute values are stored exactly as sent, cast to uint; no range checks
                    // happen here.
                    thisGen.m_maxOutstdIos = (uint)outstd;
                    thisGen.m_readRatio = (uint)readRatio;
                    thisGen.m_reqSize = (uint)reqSize;
                    thisGen.m_reqSizeUnit = (uint)reqSizeUnit;
                    thisGen.m_seqRatio = (uint)seqRatio;
                    // Rebuilt from the bytes just copied, so the text form of the WWN agrees with
                    // m_deviceWwn.
                    thisGen.m_szDevWwn = SimSANs_v4_Common.SsConst.ssWwnToString(thisGen.m_deviceWwn);

                    //
                    // Refresh data copy
                    m_nodeDataCopy = (SimSANs_v4_Common.SsAllSanNodes)m_nodeData.Clone();

                    //
                    // Need to update ui in the main thread, so invoking a callback to do so
                    m_writeLog("Invoke callback to update lun attribute list", 0);
                    // The refresh is queued rather than called, because this handler may run off
                    // the UI thread. The node data and its copy are already updated when the
                    // queued call runs.
                    _refreshAttrListCallback refreshAttrInvoker = new _refreshAttrListCallback(this.nodeConfig_refreshAttrList);
                    // SelectedNode is read here, when the reply is handled, not when the queued
                    // refresh runs.
                    this.BeginInvoke(refreshAttrInvoker, new object[] { treeView_node_nodeList.SelectedNode });
                }

                // Released whether or not the generator was found.
                m_nodeAccessLock.ReleaseMutex();
            }
            else
            {
                m_writeLog("host[" + hostIdx + "] iogen[" + ioGenIdx + "] failed to change attributes, reasonStr: " + reasonStr, 0);
                _resetMyFscmtProgBar();
            }

            // Cleared on success and on failure, so a new fast commit may start as soon as this
            // reply is processed.
            m_currFastCommitCmnd = 0;
            m_fastCommitOn = false;
        }

        /// <summary>
        /// Builds and submits the attribute-change packet, and the caller must hold
        /// m_nodeAccessLock. It throws if a load or save is pending, the engine is paused, or the
        /// engine node, server node or connection is missing. On any failure it clears the
        /// fast-commit state and rethrows.
        /// </summary>
        private void nodeConfig_issueIoGenAttrChangesFastCommitCmnd(int hostIdx, int ioGenIdx,
            int lunTgtArrayIdx, int lunTgtDevId, Byte[] lunWwn, Byte[] lunSn,
            int outstd, int reqSize, int reqSizeUnit, int readRatio, int seqRatio)
        {
            MethodBase callerPtr = System.Reflection.MethodBase.GetCurrentMethod();

            const String myName = "SsConsoleEngCtrlPanel";
            String logStr = "(" + myName + "." + callerPtr.Name + ") >> ";

            // Holds the result of acquiring the session's command queue lock. It is passed to
            // m_releaseCmndQueueAccessLock on both the normal path and the catch path.
            bool isCmndQueLocked = false;

            try
            {
                //
                // Validate 
                //
                if (m_isLoadPending || m_isSavePending)
                {
                    throw new Exception("Load/Save request in progress (" + m_isLoadPending + ", " + m_isSavePending + ")");
                }

                // Per the message, engine state 2 is the paused state.
                if (m_engState == 2)
                {
                    throw new Exception("Engine is paused. Please resume or stop engine.");
                }

                if (m_engNode == null)
                {
                    throw new System.Exception("Engine node is null");
                }

                if (m_engNode.m_servNode == null)
                {
                    throw new System.Exception("Server node is null");
                }

                // The socket and the server node's own connected flag must both report connected.
                if ((m_engNode.m_servNode.m_socketSession.Connected != true) ||
                        (m_engNode.m_servNode.m_isConnected != true))
                {
                    throw new Exception("Server is not connected");
                }

                //
                // Prepare key variables
                UInt32 cmndId = m_engNode.m_servNode.m_sessCtrl.m_getNextCmndId();
                // Code 24 names this command. It is also stored in m_currFastCommitCmnd, which the
                // busy message shows.
                UInt32 cmndCode = 24;
                UInt32 cmndToSubmit = 2;

                // The packet carries a fresh command id from the session, this console's client id
                // and the engine id; the other constructor arguments are fixed.
                SimSANs_v4_Common.SsPacket cmnd = new SimSANs_v4_Common.SsPacket(
                        cmndId,
                        cmndCode,
                        1,
                        cmndToSubmit,
                        m_engNode.m_servNode.m_localConsoleClientId,
                        m_engNode.m_engineId,
                        15,
                        1);
                        
                //
                // Add params
                cmnd.m_reserved = (UInt32)hostIdx;
                // Parameters travel in the reserved fields.
                // nodeConfig_completeIoGenAttrChangesFastCommit reads the same fields back.
                cmnd.m_reserved_1 = (UInt32)ioGenIdx;
                cmnd.m_reserved_2 = (UInt32)lunTgtArrayIdx;
                cmnd.m_reserved_3 = (UInt32)lunTgtDevId;
                cmnd.m_reserved_4 = (UInt32)outstd;
                cmnd.m_reserved_5 = (UInt32)reqSize;
                cmnd.m_reserved_6 = (UInt32)reqSizeUnit;
                cmnd.m_reserved_7 = (UInt32)readRatio;
                cmnd.m_reserved_8 = (UInt32)seqRatio;

                // Copies exactly 8 bytes each, so lunWwn, lunSn and the packet's reserved arrays
                // must each hold at least 8 bytes.
                Array.Copy(lunWwn, cmnd.m_reserved_11, 8);
                Array.Copy(lunSn, cmnd.m_reserved_12, 8);

                // No payload is carried; everything is in header fields, which m_setDataIntoBuff
                // writes into the packet buffer.
                cmnd.m_payloadLen = 0;
                cmnd.m_setDataIntoBuff();

                // Drops the caller's node lock while the ECP lock sets the fast-commit state, then
                // takes it back before submitting. This thread never holds both locks at once, and
                // the caller's single ReleaseMutex still balances.
                m_nodeAccessLock.ReleaseMutex();

                //
                // Set node state
                m_engNode.m_ecpAccessLock.WaitOne();

                // Set before the command is submitted, so a fast reply that clears the flag cannot
                // be undone by this assignment afterwards.
                m_fastCommitOn = true;
                m_currFastCommitCmnd = cmndCode;

                m_engNode.m_ecpAccessLock.ReleaseMutex();

                m_nodeAccessLock.WaitOne();

                //
                // Submit new command
                isCmndQueLocked = m_engNode.m_servNode.m_sessCtrl.m_acquireCmndQueueAccessLock();
                // The command is started while the session's command queue lock is held.
                m_engNode.m_servNode.m_sessCtrl.m_startNewCmnd(cmnd, m_engNode.m_servNode.m_socketSession);
                m_engNode.m_servNode.m_sessCtrl.m_releaseCmndQueueAccessLock(isCmndQueLocked);
            }
            catch (Exception ex)
            {
                // Only checks that the engine and server nodes exist. The release receives the
                // recorded acquire result, which is false when the queue lock was never taken.
                if ((m_engNode != null) && (m_engNode.m_servNode != null))
                {
                    m_engNode.m_servNode.m_sessCtrl.m_releaseCmndQueueAccessLock(isCmndQueLocked);
                }

                m_currFastCommitCmnd = 0;
                m_fastCommitOn = false;

                // Rethrown as a plain Exception with just the message, which the UI handler shows.
                // The original type and stack trace are lost.
                throw new System.Exception(ex.Message);
            }
        }
        
        //-----------------------------------------------------------------------------
        //
        // Commit io generator level attribute changes
        //
        private void nodeConfig_ioGenCommitAttrChanges(object sender, EventArgs e)
        {
            // Sends changed attributes for one io generator. It runs the same engine,
            // pending-change, option and busy checks as the add routine. The selected node must be
            // a single generator that is disabled, and every attribute input must be filled in.
            MethodBase callerPtr = System.Reflection.MethodBase.GetCurrentMethod();

            String logStr = "(" + callerPtr.Name + ") >> ";

            bool isAccessLocked = false;

            try
            {
                if (m_isEngLockedByMe == false)
                {
                    throw new Exception("Please lock engine before attempting to commit iogen attribute changes. To lock engine, go to [Engine Control] tab and press [Lock Engine] button.");
                }

                if (m_nodeData == null)
                {
                    throw new Exception("Please load SAN node config first.");
                }

                //
                // Will need to turn on config node option and un-select fast commit
                button_ECP_checkPending_Click(sender, e);

                if ((m_outstdSaveFlags & 0x00000001) > 0)
                {
                    throw new Exception("There're pending VSAN changes not yet saved. Please go to [VSAN] to commit/cancel the changes prior to commit iogen attribute changes.");
                }

                if ((m_outstdSaveFlags & 0x00000008) > 0)
                {
                    throw new Exception("There're pending SAN Switch changes not yet saved. Please go to [SAN Switches] to commit/cancel the changes prior to commit iogen attribute changes.");
                }

                if ((m_outstdSaveFlags & 0x00000010) > 0)
                {
                    throw new Exception("There're pending SAN Node changes not yet saved. Please go to [SAN Nodes] to commit/cancel the changes prior to commit iogen attribute changes.");
                }

                if (m_isConfNodeOptionOn == false)
                {
                    throw new Exception("Please turn on Config Node Option prior to commit iogen attribute changes.");
                }

                if (m_fastCommitOn == true)
                {
                    throw new Exception("Another fast commit command " + m_currFastCommitCmnd + " is in progress.");
                }

                //
                // Get which host's disk list is selected
                m_nodeAccessLock.WaitOne();
                isAccessLocked = true;

                //
                TreeNode selNode = null;

                if (treeView_node_nodeList.SelectedNode == null)
                {
                    throw new Exception("The io generator is not selected.");
                }

                selNode = treeView_node_nodeList.SelectedNode;

                SsSanNodeTreeNode selSanNode = (SsSanNodeTreeNode)selNode;

                // A single generator node stores its host in m_sanNodeIdx and its generator index
                // in m_itemIdx.
                if (selSanNode.m_treeNodeType != SANNODE_TREENODE_TYPE_NL_NODE_IOGEN_ONE)
                {
                    throw new Exception("Please select a io generator.");
                }

                int hostIdx = selSanNode.m_sanNodeIdx;
                int ioGenIdx = selSanNode.m_itemIdx;

                //
                // Validate iogen data
                SimSANs_v4_Common.SsOneNodeIoGen thisGen = nodeCommon_getIoGenData(hostIdx, ioGenIdx, 1, m_nodeData);
                if (thisGen == null)
                {
                    throw new Exception("iogen[" + ioGenIdx + "] not exist");
                }

                // Attributes can change only while the generator is disabled; an m_isEnabled of 1
                // is refused.
                if (thisGen.m_isEnabled == 1)
                {
                    throw new Exception("Please disable io generator prior to change attributes");
                }

                // These checks catch only empty inputs. Non-numeric text makes Convert.ToInt32
                // throw further down, and that message is shown by the catch.
                if (toolStripComboBox_ioGenAttrTgtLun.Text == "")
                {
                    throw new Exception("Please select Target LUN");
                }
                
                if (toolStripTextBox_ioGenAttrOutstd.Text == "")
                {
                    throw new Exception("Please input Max Outstanding IOs value");
                }

                if (toolStripTextBox_ioGenAttrReqSize.Text == "")
                {
                    throw new Exception("Please input IO Request Size");
                }

                if (toolStripComboBox_ioGenAttrReqUnit.Text == "")
                {
                    throw new Exception("Please select IO Request Size Unit");
                }

                if (toolStripComboBox_ioGenAttrRdRatio.Text == "")
                {
                    throw new Exception("Please select Read IO Ratio");
                }

                if (toolStripComboBox_ioGenAttrSeqRatio.Text == "")
                {
                    throw new Exception("Please select Sequential Ratio");
                }

                // Get lun id from target lun
                string tgtLun = toolStripComboBox_ioGenAttrTgtLun.Text;
                // Brackets and parentheses become spaces and colons are removed, then the text is
                // split on single spaces. For example, "D[3]:L(5)" becomes "D 3 L 5 ", which
                // splits into D, 3, L, 5 and an empty token, giving device 3 and LUN 5.
                tgtLun = tgtLun.Replace('[', ' ');
                tgtLun = tgtLun.Replace(']', ' ');
                tgtLun = tgtLun.Replace('(', ' ');
                tgtLun = tgtLun.Replace(')', ' ');
                tgtLun = tgtLun.Replace(":", "");

                string[] tgtLuns = tgtLun.Split(" ".ToCharArray());
                // Token 1 is taken as the device id and token 3 as the LUN id, so at least four
                // tokens are needed.
                if (tgtLuns.Length < 4)
                {
                    throw new System.Exception("Invalid target lun");
                }

                int tgtDevId = System.Convert.ToInt32(tgtLuns[1]);
                int tgtLunId = System.Convert.ToInt32(tgtLuns[3]);

                //
                // Locate lun wwn and serial number
                Byte[] lunWwn = new Byte[8];
                Byte[] lunSn = new Byte[8];

                int tgtIoGenOutstd = System.Convert.ToInt32(toolStripTextBox_ioGenAttrOutstd.Text);
                int tgtIoGenReqSize = System.Convert.ToInt32(toolStripTextBox_ioGenAttrReqSize.Text);

                // "KByte" maps to unit 2 and "MByte" to unit 3. Any other unit text, including a
                // unit not listed, maps to 1.
                string tgtIoGenReqUnitStr = "1";
                if (toolStripComboBox_ioGenAttrReqUnit.Text == "KByte")
                {
                    tgtIoGenReqUnitStr = "2";
                }
                else if (toolStripComboBox_ioGenAttrReqUnit.Text == "MByte")
                {
                    tgtIoGenReqUnitStr = "3";
                }
                int tgtIoGenReqUnit = System.Convert.ToInt32(tgtIoGenReqUnitStr);
                
                // The read and sequential ratios are parsed straight from the combo text and sent
                // without a range check.
                int tgtIoGenRdRatio = System.Convert.ToInt32(toolStripComboBox_ioGenAttrRdRatio.Text);
                int tgtIoGenSeqRatio = System.Convert.ToInt32(toolStripComboBox_ioGenAttrSeqRatio.Text);
                
                bool foundLun = false;

                // Finds the node of type 2 whose m_nodeIdx equals the device id, then its SCSI
                // device whose m_osDevId equals the LUN id. The first match wins.
                for (int hx = 0; hx < m_nodeData.m_nodes.Count; hx++)
                {
                    SimSANs_v4_Common.SsOneNode th = (SimSANs_v4_Common.SsOneNode)m_nodeData.m_nodes[hx];
                    if (th.m_nodeType == 2)
                    {
                        if (th.m_nodeIdx == tgtDevId)
                        {
                            for (int lx = 0; lx < th.m_scsiDevs.Count; lx++)
                            {
                                SimSANs_v4_Common.SsOneNodeScsiDev td = (SimSANs_v4_Common.SsOneNodeScsiDev)th.m_scsiDevs[lx];
                                if (td.m_osDevId == tgtLunId)
                                {
                                    // m_devWwid is split into two halves: bytes 0 to 7 give the
                                    // WWN and bytes 8 to 15 the serial. It must therefore hold at
                                    // least 16 bytes.
                                    Array.Copy(td.m_devWwid, 0, lunWwn, 0, 8);
                                    Array.Copy(td.m_devWwid, 8, lunSn, 0, 8);

                                    foundLun = true;

                                    break;
                                }
                            }

                            // Stops the outer node loop once the inner loop has found the LUN.
                            if (foundLun == true)
                            {
                                break;
                            }
                        }
                    }
                }
                
                // If no matching LUN is found, nothing is sent and the form stays enabled.
                if (foundLun != true)
                {
                    throw new Exception("Unable to locate device[" + tgtDevId + "] LUN(" + tgtLunId + ")");
                }

                //
                // Prepare & send fast commit command
                nodeConfig_issueIoGenAttrChangesFastCommitCmnd(hostIdx, ioGenIdx,
                    tgtDevId, tgtLunId, lunWwn, lunSn,
                    tgtIoGenOutstd, tgtIoGenReqSize, tgtIoGenReqUnit,
                    tgtIoGenRdRatio, tgtIoGenSeqRatio);

                // As in the add routine, the issue method has retaken the node lock, so this
                // release balances the earlier WaitOne.
                m_nodeAccessLock.ReleaseMutex();
                isAccessLocked = false;

                //
                // Block console panel and show progress window
                this.Enabled = false;

                // The form is disabled above and stays that way while this window is up. A failed
                // reply resets the window through _resetMyFscmtProgBar.
                myFscmtProgBar = new SsProgressBar("Changing iogen attributes for host[" + hostIdx + "] iogen[" + ioGenIdx + "]");
                myFscmtProgBar.Show();
                isMyFscmtProgBarLoaded = true;

                System.Threading.Thread.Sleep(100);
            }
            catch (Exception ex)
            {
                if (isAccessLocked == true)
                {
                    m_nodeAccessLock.ReleaseMutex();
                }
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Lets the menu item start the same attribute commit routine.
        /// </summary>
        private void toolStripMenuItem_ioGenCommitAttrChanges_Click(object sender, EventArgs e)
        {
            nodeConfig_ioGenCommitAttrChanges(sender, e);
        }

        //------------------------------------------------------------------------------------
        //
        // Complete host change queue depth command
        //
        private void nodeConfig_refreshHostScsiQueDepth(int hostIdx, int qdepth)
        {
            // Runs on the UI thread through BeginInvoke after a successful queue-depth reply. It
            // stores the depth in the host's node data, refreshes m_nodeDataCopy and updates the
            // last selected tree label, all under m_nodeAccessLock. The progress window is then
            // closed.
            m_nodeAccessLock.WaitOne();

            SimSANs_v4_Common.SsOneNode th = nodeCommon_getNodeEntity(hostIdx, 1, m_nodeData);
            if (th != null)
            {
                th.m_scsiQueDepth = (uint)qdepth;

                //
                // Refresh data copy
                m_nodeDataCopy = (SimSANs_v4_Common.SsAllSanNodes)m_nodeData.Clone();

                // Only relabels the previously selected node when it is a queue-depth item (type
                // 3008) with entity type 1. For a depth of 64, its text becomes m_itemName
                // followed by ": 64".
                if (prevSelectedNodeListNode != null)
                {
                    if ((prevSelectedNodeListNode.m_treeNodeType == 3008) &&
                        (prevSelectedNodeListNode.m_sanNodeEntityType == 1))
                    {
                        prevSelectedNodeListNode.m_itemValue = qdepth.ToString();
                        prevSelectedNodeListNode.Text = prevSelectedNodeListNode.m_itemName + ": " + prevSelectedNodeListNode.m_itemValue;
                    }
                }
            }

            m_nodeAccessLock.ReleaseMutex();
            // Called after the lock is released. Every successful queue-depth reply reaches this
            // reset, including when the host was not found.
            _resetMyFscmtProgBar();
        }

        private void nodeConfig_completeHostChangeQueDepthFastCommit(SsPacket cmnd, Byte[] buff, int offset, int maxLen, string reasonStr)
        {
            // Reads the host from reserved and the depth from reserved_1, the slots the
            // queue-depth issue method filled.
            int hostIdx = (int)cmnd.m_reserved;
            int qdepth = (int)cmnd.m_reserved_1;
            
            if (cmnd.m_status == 0)
            {
                m_writeLog("host[" + hostIdx + "] changed scsi queue depth", 0);

                //
                // Need to update ui in the main thread, so invoking a callback to do so
                _refreshHostScsiQueDepthCallback refreshInvoker = new _refreshHostScsiQueDepthCallback(this.nodeConfig_refreshHostScsiQueDepth);
                // On success the data update, tree relabel and progress reset are all left to
                // nodeConfig_refreshHostScsiQueDepth on the UI thread.
                this.BeginInvoke(refreshInvoker, new object[] { hostIdx, qdepth });
            }
            else
            {
                m_writeLog("host[" + hostIdx + "] failed to change scsi queue depth, reasonStr: " + reasonStr, 0);
                _resetMyFscmtProgBar();
            }

            // Cleared before the queued refresh runs, so another fast commit can start while the
            // UI update is still pending.
            m_currFastCommitCmnd = 0;
            m_fastCommitOn = false;
        }

        //----------------------------------------------------------------------------------------
        // Issue fast commit command
        private void nodeConfig_issueHostChangeScsiQueDepthFastCommitCmnd(int hostIdx)
        {
            // Builds and submits the queue-depth packet for one host, and the caller must hold
            // m_nodeAccessLock. It runs the same load, save, engine and connection checks as the
            // attribute issue method. The depth comes from the combo text, and any failure clears
            // the fast-commit state and rethrows.
            System.Reflection.MethodBase callerPtr = System.Reflection.MethodBase.GetCurrentMethod();

            const String myName = "SsConsoleEngCtrlPanel";
            String logStr = "(" + myName + "." + callerPtr.Name + ") >> ";

            bool isCmndQueLocked = false;

            try
            {
                //
                // Validate 
                //
                if (m_isLoadPending || m_isSavePending)
                {
                    throw new Exception("Load/Save request in progress (" + m_isLoadPending + ", " + m_isSavePending + ")");
                }

                if (m_engState == 2)
                {
                    throw new Exception("Engine is paused. Please resume or stop engine.");
                }

                if (m_engNode == null)
                {
                    throw new System.Exception("Engine node is null");
                }

                if (m_engNode.m_servNode == null)
                {
                    throw new System.Exception("Server node is null");
                }

                if ((m_engNode.m_servNode.m_socketSession.Connected != true) ||
                        (m_engNode.m_servNode.m_isConnected != true))
                {
                    throw new Exception("Server is not connected");
                }

                //
                // Get queue depth
                int queDepth = 32;

                if (toolStripComboBox_scsiQueDepth.Text == "")
                {
                    throw new Exception("Please select a queue depth value");
                }

                // Clamped to the range 1 to 256. For example, "0" is sent as 1, "512" as 256 and
                // "64" unchanged. Non-numeric text throws before any packet is built.
                queDepth = System.Convert.ToInt32(toolStripComboBox_scsiQueDepth.Text);
                if (queDepth <= 0)
                {
                    queDepth = 1;
                }
                if (queDepth > 256)
                {
                    queDepth = 256;
                }

                //
                // Prepare key variables
                UInt32 cmndId = m_engNode.m_servNode.m_sessCtrl.m_getNextCmndId();
                // Code 25 names this command and is stored in m_currFastCommitCmnd.
                UInt32 cmndCode = 25;
                UInt32 cmndToSubmit = 2;

                SimSANs_v4_Common.SsPacket cmnd = new SimSANs_v4_Common.SsPacket(
                        cmndId,
                        cmndCode,
                        1,
                        cmndToSubmit,
                        m_engNode.m_servNode.m_localConsoleClientId,
                        m_engNode.m_engineId,
                        15,
                        1);
                        
                //
                // Add params
                cmnd.m_reserved = (UInt32)hostIdx;
                // The host goes in reserved and the clamped depth in reserved_1, matching
                // nodeConfig_completeHostChangeQueDepthFastCommit.
                cmnd.m_reserved_1 = (UInt32)queDepth;
                
                cmnd.m_payloadLen = 0;
                cmnd.m_setDataIntoBuff();

                // The same lock handoff as in the attribute issue method: the node lock is
                // dropped, the ECP lock sets the state, and the node lock is retaken before
                // submission.
                m_nodeAccessLock.ReleaseMutex();

                //
                // Set node state
                m_engNode.m_ecpAccessLock.WaitOne();

                m_fastCommitOn = true;
                m_currFastCommitCmnd = cmndCode;

                m_engNode.m_ecpAccessLock.ReleaseMutex();

                m_nodeAccessLock.WaitOne();

                //
                // Submit new command
                isCmndQueLocked = m_engNode.m_servNode.m_sessCtrl.m_acquireCmndQueueAccessLock();
                m_engNode.m_servNode.m_sessCtrl.m_startNewCmnd(cmnd, m_engNode.m_servNode.m_socketSession);
                m_engNode.m_servNode.m_sessCtrl.m_releaseCmndQueueAccessLock(isCmndQueLocked);
            }
            catch (Exception ex)
            {
                if ((m_engNode != null) && (m_engNode.m_servNode != null))
                {
                    m_engNode.m_servNode.m_sessCtrl.m_releaseCmndQueueAccessLock(isCmndQueLocked);
                }

                m_currFastCommitCmnd = 0;
                m_fastCommitOn = false;

                throw new System.Exception(ex.Message);
            }
        }
        
        /// <summary>
        /// Sends a new SCSI queue depth for the host of the selected queue-depth item. It first
        /// applies the engine, pending-change, option and busy checks. Every refusal is shown as a
        /// message box, and nothing is sent.
        /// </summary>
        private void nodeConfig_hostChangeScsiQueDepth(object sender, EventArgs e)
        {
            MethodBase callerPtr = System.Reflection.MethodBase.GetCurrentMethod();

            String logStr = "(" + callerPtr.Name + ") >> ";

            bool isAccessLocked = false;

            try
            {
                if (m_isEngLockedByMe == false)
                {
                    throw new Exception("Please lock engine before attempting to change scsi queue depth. To lock engine, go to [Engine Control] tab and press [Lock Engine] button.");
                }

                if (m_nodeData == null)
                {
                    throw new Exception("Please load SAN node config first.");
                }

                //
                // Will need to turn on config node option and un-select fast commit
                button_ECP_checkPending_Click(sender, e);

                if ((m_outstdSaveFlags & 0x00000001) > 0)
                {
                    throw new Exception("There're pending VSAN changes not yet saved. Please go to [VSAN] to commit/cancel the changes prior to change scsi queue depth.");
                }

                if ((m_outstdSaveFlags & 0x00000008) > 0)
                {
                    throw new Exception("There're pending SAN Switch changes not yet saved. Please go to [SAN Switches] to commit/cancel the changes prior to change scsi queue depth.");
                }

                if ((m_outstdSaveFlags & 0x00000010) > 0)
                {
                    throw new Exception("There're pending SAN Node changes not yet saved. Please go to [SAN Nodes] to commit/cancel the changes prior to change scsi queue depth.");
                }

                if (m_isConfNodeOptionOn == false)
                {
                    throw new Exception("Please turn on Config Node Option prior to change scsi queue depth.");
                }

                if (m_fastCommitOn == true)
                {
                    throw new Exception("Another fast commit command " + m_currFastCommitCmnd + " is in progress.");
                }

                //
                // Get which host's disk list is selected
                m_nodeAccessLock.WaitOne();
                isAccessLocked = true;

                //
                TreeNode selNode = null;

                if (treeView_node_nodeList.SelectedNode == null)
                {
                    throw new Exception("SCSI Queue Depth is not selected.");
                }

                selNode = treeView_node_nodeList.SelectedNode;

                SsSanNodeTreeNode selSanNode = (SsSanNodeTreeNode)selNode;

                // 3008 is the tree node type of a host's queue-depth attribute item.
                if (selSanNode.m_treeNodeType != 3008)  //SANNODE_TREENODE_TYPE_NL_NODE_ATTR_QDEPTH
                {
                    throw new Exception("Please select SCSI Queue Depth.");
                }

                // Only the host index is read from the selection. The depth value is read by the
                // issue method from toolStripComboBox_scsiQueDepth.
                int hostIdx = selSanNode.m_sanNodeIdx;

                //
                // Prepare & send fast commit command
                nodeConfig_issueHostChangeScsiQueDepthFastCommitCmnd(hostIdx);

                m_nodeAccessLock.ReleaseMutex();
                isAccessLocked = false;

                //
                // Block console panel and show progress window
                this.Enabled = false;

                myFscmtProgBar = new SsProgressBar("Change scsi queue depth for host[" + hostIdx + "]");
                myFscmtProgBar.Show();
                isMyFscmtProgBarLoaded = true;

                System.Threading.Thread.Sleep(100);
            }
            catch (Exception ex)
            {
                if (isAccessLocked == true)
                {
                    m_nodeAccessLock.ReleaseMutex();
                }
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Every selection change starts the queue-depth commit, and the checks in
        /// nodeConfig_hostChangeScsiQueDepth decide whether a packet is sent.
        /// </summary>
        private void toolStripComboBox_scsiQueDepth_SelectedIndexChanged(object sender, EventArgs e)
        {
            nodeConfig_hostChangeScsiQueDepth(sender, e);
        }

        //
        // Utilities
        //
        private void xyPlot_checkAndAddHost(int hostIdx)
        {
            // Linear scan by host index, so a host already in m_xyPlotHostList is never added
            // twice.
            for (int i = 0; i < m_xyPlotHostList.Count; i++)
            {
                SsXyPlotHostEntry theHostEntry = (SsXyPlotHostEntry)m_xyPlotHostList[i];
                if (theHostEntry.m_hostIdx == hostIdx)
                {
                    return;
                }
            }

            //
            // Cannot find it, add this host to list
            SsXyPlotHostEntry newHostEntry = new SsXyPlotHostEntry(hostIdx);
            m_xyPlotHostList.Add(newHostEntry);
        }

        /// <summary>
        /// Adds a device only under a host already in the list. If the host is missing, nothing
        /// happens, so xyPlot_checkAndAddHost has to run first. A device already listed is left as
        /// is.
        /// </summary>
        private void xyPlot_checkAndAddHostScsiDev(int hostIdx, UInt32 scsiId)
        {
            for (int i = 0; i < m_xyPlotHostList.Count; i++)
            {
                SsXyPlotHostEntry theHostEntry = (SsXyPlotHostEntry)m_xyPlotHostList[i];
                if (theHostEntry.m_hostIdx == hostIdx)
                {
                    for (int j = 0; j < theHostEntry.m_activeDevList.Count; j++)
                    {
                        SsXyPlotActiveDevEntry thisEntry = (SsXyPlotActiveDevEntry)theHostEntry.m_activeDevList[j];
                        if (thisEntry.m_scsiId == scsiId)
                        {
                            //Already exist, return
                            return;
                        }
                    }

                    //
                    // Cannot find it, add this device under the host
                    SsXyPlotActiveDevEntry newEntry = new SsXyPlotActiveDevEntry(scsiId);
                    theHostEntry.m_activeDevList.Add(newEntry);
                    return;
                }
            }
        }

        /// <summary>
        /// Overwrites the IOPS value of the host's newest (last) entry and does not append. An
        /// empty list or an unknown host leaves everything unchanged.
        /// </summary>
        private void xyPlot_updateHostIopsEntry(int hostIdx, UInt32 iops)
        {
            for (int i = 0; i < m_xyPlotHostList.Count; i++)
            {
                SsXyPlotHostEntry theHostEntry = (SsXyPlotHostEntry)m_xyPlotHostList[i];
                if (theHostEntry.m_hostIdx == hostIdx)
                {
                    //
                    // Found it, update the latest iops entry
                    if (theHostEntry.m_hostIopsList.Count > 0)
                    {
                        int cnt = theHostEntry.m_hostIopsList.Count - 1;
                        SsXyPlotIopsEntry thisEntry = (SsXyPlotIopsEntry)theHostEntry.m_hostIopsList[cnt];
                        thisEntry.m_iops = iops;
                    }

                    return;
                }
            }
        }

        /// <summary>
        /// Overwrites the newest IOPS entry of one device under one host. An unknown host, unknown
        /// device or empty list is a no-op.
        /// </summary>
        private void xyPlot_updateScsiDevIopsEntry(int hostIdx, UInt32 scsiId, UInt32 iops)
        {
            for (int i = 0; i < m_xyPlotHostList.Count; i++)
            {
                SsXyPlotHostEntry theHostEntry = (SsXyPlotHostEntry)m_xyPlotHostList[i];
                if (theHostEntry.m_hostIdx == hostIdx)
                {
                    for (int j = 0; j < theHostEntry.m_activeDevList.Count; j++)
                    {
                        SsXyPlotActiveDevEntry thisEntry = (SsXyPlotActiveDevEntry)theHostEntry.m_activeDevList[j];
                        if (thisEntry.m_scsiId == scsiId)
                        {
                            //
                            // Found it, update iops entry
                            if (thisEntry.m_devIopsList.Count > 0)
                            {
                                int cnt = thisEntry.m_devIopsList.Count - 1;
                                SsXyPlotIopsEntry theIopsEntry = (SsXyPlotIopsEntry)thisEntry.m_devIopsList[cnt];
                                theIopsEntry.m_iops = iops;
                            }

                            return;
                        }
                    }

                    return;
                }
            }
        }
    }
}
