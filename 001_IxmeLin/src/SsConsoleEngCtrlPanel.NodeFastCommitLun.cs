/*
 * Runs fast-commit configuration commands from the SAN node tree. These cover assigning a LUN to a
 * client host, scanning a host's SCSI devices, adding a LUN to a target device and changing a
 * LUN's capacity. UI handlers first check the engine lock, the loaded config, pending saves, any
 * running fast commit and the tree selection, holding m_nodeAccessLock for the selection checks.
 * The issue methods build an SsPacket, set m_fastCommitOn and m_currFastCommitCmnd, and queue the
 * packet on the server session. Complete handlers read context back from the packet's reserved
 * fields and clear the fast-commit state. On success they update m_nodeData and the tree through
 * BeginInvoke, and the scan and add paths re-enable the form by removing the progress bar.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Reflection;
using System.Windows.Forms.DataVisualization.Charting;
using SimSANs_v4_Common;

namespace IxmeLin
{
	// Engine control panel class
	public partial class SsConsoleEngCtrlPanel : Form
	{
		/// <summary>
		/// Assigns target device tgtDevId to the selected client host. All checks run before the
		/// command is issued, and any failure is shown in a message box instead of propagating.
		/// This path shows no progress bar.
		/// </summary>
		private void nodeConfig_clientHostAssignNewLunFastCommit(object sender, EventArgs e, int tgtDevId)
		{
			MethodBase mi = MethodInfo.GetCurrentMethod();
			string _funcName = "(" + mi.Name + ") >> ";

			bool holdAccessLockMyself = false;
			
			try
			{
				if (m_isEngLockedByMe == false)
				{
					throw new Exception("Please lock engine before attempting to assign target device. " + 
						"To lock engine, go to [Engine Control] tab and press [Lock Engine] button.");
				}

				if (m_nodeData == null)
				{
					throw new Exception("Please load SAN node config first.");
				}

				// check pending changes
				button_ECP_checkPending_Click(sender, e);
				
				// m_outstdSaveFlags is tested right after button_ECP_checkPending_Click. Bit 0
				// means VSAN changes, bit 3 means SAN switch changes and ENG_SAVE_OUTSTD_NODE
				// means node changes. Any set bit blocks the command.
				if ((m_outstdSaveFlags & (0x01 << 0)) > 0)
				{
					throw new Exception("There're pending VSAN changes not yet saved. Please go to [VSAN] to commit/cancel " +
						"the changes prior to assign target device.");
				}

				if ((m_outstdSaveFlags & (0x01 << 3)) > 0)
				{
					throw new Exception("There're pending SAN Switch changes not yet saved. Please go to [SAN Switches] to commit/cancel " +
						"the changes prior to assign target device.");
				}

				if ((m_outstdSaveFlags & ENG_SAVE_OUTSTD_NODE) > 0)
				{
					throw new Exception("There're pending SAN Node changes not yet saved. Please go to [SAN Nodes] to commit/cancel " +
						"the changes prior to assign target device.");
				}

				if (m_isConfNodeOptionOn == false)
				{
					throw new Exception("Please turn on Config Node Option prior to assign target device.");
				}

				// Only one fast commit may run at a time. The issue methods set this flag, and it
				// is cleared by the matching complete handler or by the issue method's catch
				// block.
				if (m_fastCommitOn == true)
				{
					throw new Exception("Another fast commit command " + m_currFastCommitCmnd + " is in progress.");
				}

				// holdAccessLockMyself records ownership of the mutex so the catch block releases
				// it only when this method actually holds it.
				m_nodeAccessLock.WaitOne();
				holdAccessLockMyself = true;

				if (treeView_node_nodeList.SelectedNode == null)
				{
					throw new Exception("No Client Host node is selected.");
				}

				SsSanNodeTreeNode selNode = (SsSanNodeTreeNode)treeView_node_nodeList.SelectedNode;

				if (selNode.m_treeNodeType != SANNODE_TREENODE_TYPE_NL_NODE_CLIENT_ONE)
				{
					throw new Exception("Please select Client Host node.");
				}

				int nodeArrayIdx = selNode.m_sanNodeIdx;

				// service host id is expected here....
				int hostId = Convert.ToInt32(selNode.m_itemValue);

				int nodeType = selNode.m_sanNodeEntityType;

				SsOneNodeClient clientData = nodeCommon_getClientData(nodeArrayIdx, hostId, nodeType, m_nodeData);

				if (clientData == null)
				{
					throw new Exception("Unable to locate client data for hostId " + hostId);
				}

				// The lookup takes the host id as input, so the returned record must carry the
				// same id before the assignment proceeds.
				if (clientData.m_hostId != hostId)
				{
					throw new Exception("Mismatch hostId " + hostId + ", " + clientData.m_hostId);
				}

				SsOneNodeScsiDev scsiDevData = nodeCommon_getScsiDevData(nodeArrayIdx, tgtDevId, nodeType,
																					m_nodeData);

				if (scsiDevData == null)
				{
					throw new Exception("Invalid target device " + tgtDevId);
				}

				// A LUN already attached to 4 client hosts is refused. A LUN with 3 attachments
				// passes this check.
				if (scsiDevData.m_clientAtt.Count >= 4)
				{
					throw new Exception("Unable to assign the same LUN(" + tgtDevId + 
						") to more than 4 client hosts.");
				}

				// The issue method is entered while m_nodeAccessLock is held, and the lock is
				// released only after it returns normally.
				nodeConfig_issueClientHostAssignNewLunFastCommitCmnd(nodeArrayIdx, hostId, tgtDevId);
				m_nodeAccessLock.ReleaseMutex();
				holdAccessLockMyself = false;
			}
			catch (Exception ex)
			{
				if (holdAccessLockMyself == true)
				{
					m_nodeAccessLock.ReleaseMutex();
				}

				MessageBox.Show(ex.Message);
			}
		}


        private void toolStripComboBox_clientHostAssignNewLun_SelectedIndexChanged(object sender, EventArgs e)
        {
            int tmpLun;

            // An empty selection stops here and leaves the context menu open.
            if (toolStripComboBox_clientHostAssignNewLun.Text == "")
            {
                MessageBox.Show("Please select a LUN from list");
                return;
            }

            contextMenuStrip_node_nlItems.Visible = false;

            // The combo box text is parsed as the target device id passed on to the assign
            // handler.
            tmpLun = Convert.ToInt32(toolStripComboBox_clientHostAssignNewLun.Text);

            nodeConfig_clientHostAssignNewLunFastCommit(sender, e, tmpLun);
        }

		/// <summary>
		/// Tears down the fast-commit progress bar, stopping its worker thread before disposing it.
		/// The form is re-enabled whether or not a bar was loaded, so calling this twice does no
		/// harm.
		/// </summary>
		private void _resetMyFscmtProgBar()
		{
			if (isMyFscmtProgBarLoaded == true && myFscmtProgBar != null)
			{
                myFscmtProgBar.m_terminateWorkerThread();

                myFscmtProgBar.Dispose();
				myFscmtProgBar = null;
				isMyFscmtProgBarLoaded = false;
			}

			this.Enabled = true;
		}


		/// <summary>
		/// Runs on the UI thread, queued by the scan completion handler through BeginInvoke. It
		/// replaces the node data with the snapshot from the reply and rebuilds the selected host's
		/// SCSI device children.
		/// </summary>
		private void nodeConfig_refreshHostScsiDevData(SsLoadSaveEngineInfoHeader loadEngHdr)
		{

			m_nodeAccessLock.WaitOne();

			// A reply with no node data or a zero size leaves m_nodeData untouched, but the
			// progress bar is still reset below.
			if (loadEngHdr.m_nodeData != null && loadEngHdr.m_nodeDataSize > 0)
			{
				m_nodeData = loadEngHdr.m_nodeData;
				// m_nodeDataCopy is re-cloned whenever m_nodeData is replaced, so both hold the
				// same content afterwards.
				m_nodeDataCopy = (SsAllSanNodes)m_nodeData.Clone();

				// The tree is rebuilt only when the previously selected node is a host's SCSI
				// device list. Other selections keep their current children.
				if (prevSelectedNodeListNode != null &&
					 prevSelectedNodeListNode.m_treeNodeType == SANNODE_TREENODE_TYPE_NL_NODE_SCSI_DEVS_ROOT &&
					 prevSelectedNodeListNode.m_sanNodeEntityType == (int)SAN_NODE_TYPE.SAN_NODE_TYPE_HOST)
				{
					prevSelectedNodeListNode.Nodes.Clear();

					SsOneNode nodeEnt = nodeCommon_getNodeEntity(prevSelectedNodeListNode.m_sanNodeIdx,
                                                                 prevSelectedNodeListNode.m_sanNodeEntityType, 
                                                                 m_nodeData);

					if (nodeEnt != null)
					{
						for (int i = 0; i < nodeEnt.m_scsiDevs.Count; i++)
						{
							SsOneNodeScsiDev scsiDevEnt = (SsOneNodeScsiDev)nodeEnt.m_scsiDevs[i];

                            SsSanNodeTreeNode scsiDevTreeNode;
							scsiDevTreeNode = new SsSanNodeTreeNode("SCSI", 
                                                    SANNODE_TREENODE_TYPE_NL_NODE_SCSI_DEV_ONE,
													(SsSanNodeTreeNode)prevSelectedNodeListNode.m_entityTreeNode,
													prevSelectedNodeListNode, (int)(nodeEnt.m_nodeIdx), (int)(nodeEnt.m_nodeType),
													i);
							// Each child shows the device's m_osDevId. For example, id 7 gives
							// text of the form name(DeviceId: 7).
							scsiDevTreeNode.m_itemValue = scsiDevEnt.m_osDevId.ToString();
                            scsiDevTreeNode.Text = scsiDevTreeNode.m_itemName + "(DeviceId: " + scsiDevTreeNode.m_itemValue + ")";
							prevSelectedNodeListNode.Nodes.Add(scsiDevTreeNode);
						}
					}
				}
			}

			// The mutex is released before the progress bar reset, so the reset never runs under
			// the node lock.
			m_nodeAccessLock.ReleaseMutex();

			_resetMyFscmtProgBar();
		}


		/// <summary>
		/// Handles the reply to a SCSI scan command. On success it hands the decoded snapshot to
		/// the UI thread; on failure it only logs and resets the progress bar.
		/// </summary>
		private void nodeConfig_completeScsiDevicesScanDevicesFastCommit(SsPacket cmnd, byte[] buff, int offset, int maxLen, string reasonStr)
		{
			// m_reserved carries the host index that the issue method stored in the outgoing
			// packet.
			int hostIdx = (int)(cmnd.m_reserved);

			if (cmnd.m_status == (uint)COMMND_STATUS.CMND_STATUS_SUCCEEDED)
			{
				m_writeLog("host[" + hostIdx + "] scan scsi device succeeded", 0);

				SsLoadSaveEngineInfoHeader loadEngHdr = new SsLoadSaveEngineInfoHeader();
				// The engine info header is decoded starting 168 bytes past offset, with the
				// usable length reduced by the same 168.
				loadEngHdr.m_getDataFromBuff(buff, offset + 168, maxLen - 168);

				_refreshHostScsiDevCallback d = new _refreshHostScsiDevCallback(this.nodeConfig_refreshHostScsiDevData);
				// BeginInvoke queues the refresh and returns at once, so the fast-commit flags
				// below are cleared before the refresh runs.
				this.BeginInvoke(d, loadEngHdr);
			}
			else
			{
				m_writeLog("host[" + hostIdx + "] scan scsi device failed, reasonStr: " + reasonStr, 0);
				_resetMyFscmtProgBar();
			}

			m_currFastCommitCmnd = (uint)0;
			m_fastCommitOn = false;
		}


		/// <summary>
		/// Builds and queues a SCSI scan command for host hostIdx. The caller must hold
		/// m_nodeAccessLock: the method releases it, sets the fast-commit state under
		/// m_ecpAccessLock, and takes it again, so the caller still owns it on return. Errors reset
		/// the fast-commit state and are rethrown as a new Exception carrying only the message.
		/// </summary>
		private void nodeConfig_issueScsiDevicesScanDevicesFastCommitCmnd(int hostIdx)
		{
			MethodBase mi = MethodInfo.GetCurrentMethod();
			string _funcName = "(SsConsoleEngCtrlPanel." + mi.Name + ") >> ";
			bool getAccessLock = false;

			try
			{
				if (m_isLoadPending == true || m_isSavePending == true)
				{
					throw new Exception("Load/Save request in progress (" + m_isLoadPending + ", " + m_isSavePending + ")");
				}

				// Unlike the add-LUN and capacity commands, the scan also refuses an engine in
				// state NONE.
				if (m_engState == (uint)SsEngineInfo.ENG_STATUS.ENG_STATUS_STOPPED ||
					 m_engState == (uint)SsEngineInfo.ENG_STATUS.ENG_STATUS_NONE)
				{
					throw new Exception("Engine is paused or offline. Please resume or start engine.");
				}

				if (m_engNode == null)
				{
					throw new Exception("Engine node is null");
				}

				if (m_engNode.m_servNode == null)
				{
					throw new Exception("Server node is null");
				}

				if (m_engNode.m_servNode.m_socketSession.Connected == false ||
					 m_engNode.m_servNode.m_isConnected == false)
				{
					throw new Exception("Server is not connected");
				}

                uint cmndId;
                uint cmndSubType;
                uint cmndType;
                cmndId = m_engNode.m_servNode.m_sessCtrl.m_getNextCmndId();
                cmndType = (uint)PACKET_TYPE.CMND_TYPE_ENG_CONF_SCSI_DEV;
                cmndSubType = (uint)CMND_ENG_CONF_SCSI_DEV_SUB_TYPE.CMND_SUB_TYPE_SCAN_DEV;

				SsPacket cmnd = new SsPacket(
					cmndId, cmndType, 
					(uint)PACKET_STATUS.PACKET_STATUS_REQUEST, cmndSubType, 
					m_engNode.m_servNode.m_localConsoleClientId, m_engNode.m_engineId, 
					(uint)COMMND_STATUS.CMND_STATUS_NONE,
					(uint)COMMND_IOSTATE.CMND_IO_STATE_TO_SERV);

				// The host index travels in m_reserved so the completion handler can report and
				// refresh the right host.
				cmnd.m_reserved = (uint)hostIdx;

				cmnd.m_payloadLen = 0;
				// The packet carries no payload, and m_setDataIntoBuff is called once all fields
				// are set.
				cmnd.m_setDataIntoBuff();

				// The node mutex is dropped before m_ecpAccessLock is taken, so this thread never
				// waits on the engine lock while holding the node lock.
				m_nodeAccessLock.ReleaseMutex();

				m_engNode.m_ecpAccessLock.WaitOne();
				m_fastCommitOn = true;
				m_currFastCommitCmnd = cmndType;
				m_engNode.m_ecpAccessLock.ReleaseMutex();

				m_nodeAccessLock.WaitOne();

				// The returned flag says whether the queue lock was taken, and the same flag is
				// passed to the release calls here and in the catch.
				getAccessLock = m_engNode.m_servNode.m_sessCtrl.m_acquireCmndQueueAccessLock();

				m_engNode.m_servNode.m_sessCtrl.m_startNewCmnd(cmnd, m_engNode.m_servNode.m_socketSession);

				m_engNode.m_servNode.m_sessCtrl.m_releaseCmndQueueAccessLock(getAccessLock);
			}
			catch (Exception ex)
			{
				// The queue lock release is attempted with whatever getAccessLock holds. If the
				// failure happened before the lock was taken, that value is false.
				if (m_engNode != null && m_engNode.m_servNode != null)
				{
					m_engNode.m_servNode.m_sessCtrl.m_releaseCmndQueueAccessLock(getAccessLock);
				}

				m_currFastCommitCmnd = 0;
				m_fastCommitOn = false;

				// Only the message survives the rethrow, and the calling UI handler shows it in a
				// message box.
				throw new Exception(ex.Message);
			}
		}

        /// <summary>
        /// Starts a SCSI scan for the host whose SCSI device list is selected. After a successful
        /// issue it disables the form and shows a progress bar, which the completion path removes
        /// through _resetMyFscmtProgBar.
        /// </summary>
        private void nodeConfig_scsiDevicesScanDevicesFastCommit(object sender, EventArgs e)
		{
			MethodBase mi = MethodInfo.GetCurrentMethod();
			string _funcName = "(" + mi.Name + ") >> ";

			bool holdAccessLockMyself = false;
			
			try
			{
				if (m_isEngLockedByMe == false)
				{
					throw new Exception("Please lock engine before attempting to scan scsi devices. " + 
						"To lock engine, go to [Engine Control] tab and press [Lock Engine] button.");
				}

				if (m_nodeData == null)
				{
					throw new Exception("Please load SAN node config first.");
				}

				// check pending changes
				button_ECP_checkPending_Click(sender, e);
				
				if ((m_outstdSaveFlags & (0x01 << 0)) > 0)
				{
					throw new Exception("There're pending VSAN changes not yet saved. Please go to [VSAN] to commit/cancel " +
						"the changes prior to scan scsi devices.");
				}

				if ((m_outstdSaveFlags & (0x01 << 3)) > 0)
				{
					throw new Exception("There're pending SAN Switch changes not yet saved. Please go to [SAN Switches] to commit/cancel " +
						"the changes prior to scan scsi devices.");
				}

				if ((m_outstdSaveFlags & ENG_SAVE_OUTSTD_NODE) > 0)
				{
					throw new Exception("There're pending SAN Node changes not yet saved. Please go to [SAN Nodes] to commit/cancel " +
						"the changes prior to scan scsi devices.");
				}

				if (m_isConfNodeOptionOn == false)
				{
					throw new Exception("Please turn on Config Node Option prior to scan scsi devices.");
				}

				if (m_fastCommitOn == true)
				{
					throw new Exception("Another fast commit command " + m_currFastCommitCmnd + " is in progress.");
				}

				m_nodeAccessLock.WaitOne();
				holdAccessLockMyself = true;

				if (treeView_node_nodeList.SelectedNode == null)
				{
					throw new Exception("SCSI device list is not selected.");
				}

				SsSanNodeTreeNode selNode = (SsSanNodeTreeNode)treeView_node_nodeList.SelectedNode;

				// The selected node must be a SCSI device list root. Its m_sanNodeIdx is used as
				// the host index.
				if (selNode.m_treeNodeType != SANNODE_TREENODE_TYPE_NL_NODE_SCSI_DEVS_ROOT)
				{
					throw new Exception("Please select SCSI Device List.");
				}

				int nodeArrayIdx = selNode.m_sanNodeIdx;

				nodeConfig_issueScsiDevicesScanDevicesFastCommitCmnd(nodeArrayIdx);
				m_nodeAccessLock.ReleaseMutex();
				holdAccessLockMyself = false;

				// The form is disabled only after the command is queued and the mutex released, so
				// a failed issue leaves the form usable.
				this.Enabled = false;
				myFscmtProgBar = new SsProgressBar("Scanning SCSI devices for host[" + nodeArrayIdx + "]");
				myFscmtProgBar.Show();
				isMyFscmtProgBarLoaded = true;
				Thread.Sleep(100);
			}
			catch (Exception ex)
			{
				if (holdAccessLockMyself == true)
				{
					m_nodeAccessLock.ReleaseMutex();
				}

				MessageBox.Show(ex.Message);
			}
		}


		private void toolStripMenuItem_scsiDevicesScanDevicesFastCommit_Click(object sender, EventArgs e)
		{
			this.nodeConfig_scsiDevicesScanDevicesFastCommit(sender, e);
		}


		/// <summary>
		/// Derives a LUN serial number and WWID from the LUN's 8-byte WWN, device id and capacity,
		/// writing into lun.m_devSn (at least 8 bytes) and lun.m_devWwid (at least 16 bytes).
		/// </summary>
		private void _calcTgtDevSnAndWwid(SsOneNodeScsiDev lun, byte[] lunWwn)
		{
			// The 8 WWN bytes are read as one 64-bit value, so the sum below is formed on the
			// whole WWN.
			ulong tgtWwn = SsConst.ssWwnToUint64(lunWwn);
			ulong lunId = (ulong)(lun.m_osDevId);
			ulong lunCap = (ulong)(lun.m_capacity);

			// The arithmetic is unchecked ulong and wraps silently. Example: lunId 1000 gives
			// 1999^3 = 7,988,005,999. That value is added to the WWN, together with the capacity
			// shifted left by 39 bits.
			ulong tgtSn = (tgtWwn + ((lunId + 999) * (lunId + 999) * (lunId + 999)) + (lunCap << 39));

			// For capacity 10 the shift term alone is 10 << 39 = 5,497,558,138,880, which is added
			// before the result is written into m_devSn.
			SsConst.ssUint64ToWwn(tgtSn, lun.m_devSn);

			for (int i = 0; i < 8; i ++)
			{
				// Only the low nibble of each byte is kept, plus 0x41, so every serial byte is a
				// letter from A to P. For example, 0x3C gives 0x0C + 0x41 = 0x4D, which is M.
				lun.m_devSn[i] = (byte)((lun.m_devSn[i] & 0x0F) + 0x41);
			}

			// The WWID is the 8 WWN bytes followed by the 8 serial letters.
			System.Array.Copy(lunWwn, 0, lun.m_devWwid, 0, 8);
			System.Array.Copy(lun.m_devSn, 0, lun.m_devWwid, 8, 8);
		}


		/// <summary>
		/// Runs on the UI thread after a successful add-LUN reply. It appends a LUN record with
		/// fixed defaults to target device devIdx and, when that device's LUN list is the previous
		/// selection, adds a matching tree child.
		/// </summary>
		private void nodeConfig_refreshDeviceTgtLunData(int devIdx, int nextTgtLunIdx, int nextDevId)
		{
			m_nodeAccessLock.WaitOne();

			SsOneNode tgtEnt = nodeCommon_getNodeEntity(devIdx, (int)SAN_NODE_TYPE.SAN_NODE_TYPE_TARGET_DEV, m_nodeData);

			if (tgtEnt != null)
			{
				SsOneNodeScsiDev newLun = new SsOneNodeScsiDev();
				newLun.m_osDevId = (uint)nextDevId;
				// Defaults for a new LUN: 512-byte blocks, device type 0, capacity 10 and no
				// client attachments.
				newLun.m_blkSize = 512;
				newLun.m_devType = 0;
				newLun.m_capacity = 10;
				newLun.m_clientAttCnt = 0;

				// The 32-byte inquiry string is copied from the last existing LUN. A device with
				// no LUNs gets the first 28 bytes of the fixed default string instead.
				if (tgtEnt.m_scsiDevs.Count > 0)
				{
					SsOneNodeScsiDev lastEnt = (SsOneNodeScsiDev)tgtEnt.m_scsiDevs[tgtEnt.m_scsiDevs.Count - 1];
					System.Array.Copy(lastEnt.m_inqStrCharArray, newLun.m_inqStrCharArray, 32);
				}
				else
				{
					String initinqStr = "FENTALIASimSANs Disk    v4.0";
					byte[] inqStrBytes = SsConst.ssStringToByteArray(initinqStr);
					System.Array.Copy(inqStrBytes, newLun.m_inqStrCharArray, 28);
				}

				// Only two bytes vary: byte 5 is devIdx and byte 7 is nextTgtLunIdx + 1. For
				// example, devIdx 2 and index 3 give 0x02 and 0x04.
				byte[] localWwn = {0x65, 0x18, 0x5a, 0x04, 0x00, (byte)devIdx, 0x00, (byte)(nextTgtLunIdx + 1) };
				_calcTgtDevSnAndWwid(newLun, localWwn);

				// The list and m_scsiDevCnt are updated together, and the copy is re-cloned so it
				// matches m_nodeData.
				tgtEnt.m_scsiDevs.Add(newLun);
				tgtEnt.m_scsiDevCnt ++;
				m_nodeDataCopy = (SsAllSanNodes)m_nodeData.Clone();

				if (prevSelectedNodeListNode != null &&
					 prevSelectedNodeListNode.m_treeNodeType == SANNODE_TREENODE_TYPE_NL_NODE_SCSI_DEVS_ROOT &&
					 prevSelectedNodeListNode.m_sanNodeEntityType == (int)SAN_NODE_TYPE.SAN_NODE_TYPE_TARGET_DEV)
				{
                    SsSanNodeTreeNode scsiDevTreeNode;
					scsiDevTreeNode = new SsSanNodeTreeNode("LUN", 
                                            SANNODE_TREENODE_TYPE_NL_NODE_SCSI_DEV_ONE,
											(SsSanNodeTreeNode)prevSelectedNodeListNode.m_entityTreeNode,
											prevSelectedNodeListNode, devIdx, (int)(tgtEnt.m_nodeType),
											nextTgtLunIdx);
					scsiDevTreeNode.m_itemValue = nextDevId.ToString();
                    scsiDevTreeNode.Text = scsiDevTreeNode.m_itemName + "(DeviceId: " + scsiDevTreeNode.m_itemValue + ")";
					prevSelectedNodeListNode.Nodes.Add(scsiDevTreeNode);

					// The LUN list is expanded only when this is the device's first LUN.
					if (tgtEnt.m_scsiDevs.Count == 1)
					{
						prevSelectedNodeListNode.Expand();
					}
				}
			}

			m_nodeAccessLock.ReleaseMutex();

			_resetMyFscmtProgBar();
		}


		/// <summary>
		/// Starts adding a LUN to the target device whose logical unit list is selected. It runs
		/// the same checks as the scan path, then shows the progress bar until the completion
		/// callback resets it.
		/// </summary>
		private void nodeConfig_logicalUnitsAddNewLunFastCommit(object sender, EventArgs e)
		{
			MethodBase mi = MethodInfo.GetCurrentMethod();
			string _funcName = "(" + mi.Name + ") >> ";

			bool holdAccessLockMyself = false;
			
			try
			{
				if (m_isEngLockedByMe == false)
				{
					throw new Exception("Please lock engine before attempting to add new LUN. " + 
						"To lock engine, go to [Engine Control] tab and press [Lock Engine] button.");
				}

				if (m_nodeData == null)
				{
					throw new Exception("Please load SAN node config first.");
				}

				// check pending changes
				button_ECP_checkPending_Click(sender, e);
				
				if ((m_outstdSaveFlags & (0x01 << 0)) > 0)
				{
					throw new Exception("There're pending VSAN changes not yet saved. Please go to [VSAN] to commit/cancel " +
						"the changes prior to add new LUN.");
				}

				if ((m_outstdSaveFlags & (0x01 << 3)) > 0)
				{
					throw new Exception("There're pending SAN Switch changes not yet saved. Please go to [SAN Switches] to commit/cancel " +
						"the changes prior to add new LUN.");
				}

				if ((m_outstdSaveFlags & ENG_SAVE_OUTSTD_NODE) > 0)
				{
					throw new Exception("There're pending SAN Node changes not yet saved. Please go to [SAN Nodes] to commit/cancel " +
						"the changes prior to add new LUN.");
				}

				if (m_isConfNodeOptionOn == false)
				{
					throw new Exception("Please turn on Config Node Option prior to add new LUN.");
				}

				if (m_fastCommitOn == true)
				{
					throw new Exception("Another fast commit command " + m_currFastCommitCmnd + " is in progress.");
				}

				m_nodeAccessLock.WaitOne();
				holdAccessLockMyself = true;

				if (treeView_node_nodeList.SelectedNode == null)
				{
					throw new Exception("Logical unit list is not selected.");
				}

				SsSanNodeTreeNode selNode = (SsSanNodeTreeNode)treeView_node_nodeList.SelectedNode;

				if (selNode.m_treeNodeType != SANNODE_TREENODE_TYPE_NL_NODE_SCSI_DEVS_ROOT)
				{
					throw new Exception("Please select Logical Unit List.");
				}

				int nodeArrayIdx = selNode.m_sanNodeIdx;

				nodeConfig_issueLogialUnitAddNewLunFastCommitCmnd(nodeArrayIdx);
				m_nodeAccessLock.ReleaseMutex();
				holdAccessLockMyself = false;

				this.Enabled = false;
				myFscmtProgBar = new SsProgressBar("Adding new LUN for device[" + nodeArrayIdx + "]");
				myFscmtProgBar.Show();
				isMyFscmtProgBarLoaded = true;
				Thread.Sleep(100);
			}
			catch (Exception ex)
			{
				if (holdAccessLockMyself == true)
				{
					m_nodeAccessLock.ReleaseMutex();
				}

				MessageBox.Show(ex.Message);
			}
		}


		private void toolStripMenuItem_logicalUnitsAddNewLun_Click(object sender, EventArgs e)
		{
			this.nodeConfig_logicalUnitsAddNewLunFastCommit(sender, e);
		}


		/// <summary>
		/// Handles the add-LUN reply. m_reserved, m_reserved_1 and m_reserved_2 carry the device
		/// index, new LUN index and new device id set by the issue method.
		/// </summary>
		private void nodeConfig_completeLogialUnitAddNewLunFastCommit(SsPacket cmnd, byte[] buff, int offset, int maxLen, string reasonStr)
		{
			int hostArrIdx = (int)(cmnd.m_reserved);
			int newLunIdx = (int)(cmnd.m_reserved_1);
			int newLunId = (int)(cmnd.m_reserved_2);

			if (cmnd.m_status == (uint)COMMND_STATUS.CMND_STATUS_SUCCEEDED)
			{
				m_writeLog("device[" + hostArrIdx + "] added new lun(" + newLunId + ")", 0);

				_refreshDeviceTgtLunCallback d = new _refreshDeviceTgtLunCallback(this.nodeConfig_refreshDeviceTgtLunData);
				// The three values are passed unchanged to the UI-thread refresh, which builds the
				// LUN locally instead of reading it from the reply buffer.
				this.BeginInvoke(d, hostArrIdx, newLunIdx, newLunId);
			}
			else
			{
				m_writeLog("device[" + hostArrIdx + "] failed to add new lun(" + newLunId + "), reasonStr: " + reasonStr, 0);
				_resetMyFscmtProgBar();
			}

			m_currFastCommitCmnd = (uint)0;
			m_fastCommitOn = false;
		}


		/// <summary>
		/// Builds and queues an add-LUN command for target device deviceIdx. The caller must hold
		/// m_nodeAccessLock, which this method releases and retakes around setting the fast-commit
		/// state, as in the scan issue path.
		/// </summary>
		private void nodeConfig_issueLogialUnitAddNewLunFastCommitCmnd(int deviceIdx)
		{
			MethodBase mi = MethodInfo.GetCurrentMethod();
			string _funcName = "(SsConsoleEngCtrlPanel." + mi.Name + ") >> ";
			bool getAccessLock = false;

			try
			{
				if (m_isLoadPending == true || m_isSavePending == true)
				{
					throw new Exception("Load/Save request in progress (" + m_isLoadPending + ", " + m_isSavePending + ")");
				}

				// Only a stopped engine is refused here. A NONE state passes this check.
				if (m_engState == (uint)SsEngineInfo.ENG_STATUS.ENG_STATUS_STOPPED)
				{
					throw new Exception("Engine is paused. Please resume or stop engine.");
				}

				if (m_engNode == null)
				{
					throw new Exception("Engine node is null");
				}

				if (m_engNode.m_servNode == null)
				{
					throw new Exception("Server node is null");
				}

				if (m_engNode.m_servNode.m_socketSession.Connected == false ||
					 m_engNode.m_servNode.m_isConnected == false)
				{
					throw new Exception("Server is not connected");
				}

                uint cmndId;
                uint cmndSubType;
                uint cmndType;
                cmndId = m_engNode.m_servNode.m_sessCtrl.m_getNextCmndId();
                cmndType = (uint)PACKET_TYPE.CMND_TYPE_ENG_CONF_LOGI_UNIT;
                cmndSubType = (uint)CMND_ENG_CONF_LOGI_UNIT_SUB_TYPE.CMND_SUB_TYPE_LU_ADD_NEW_LUN;

				SsPacket cmnd = new SsPacket(
					cmndId, cmndType, 
					(uint)PACKET_STATUS.PACKET_STATUS_REQUEST, cmndSubType, 
					m_engNode.m_servNode.m_localConsoleClientId, m_engNode.m_engineId, 
					(uint)COMMND_STATUS.CMND_STATUS_NONE,
					(uint)COMMND_IOSTATE.CMND_IO_STATE_TO_SERV);

				cmnd.m_reserved = (uint)deviceIdx;

				SsOneNode targetEnt = nodeCommon_getNodeEntity(deviceIdx, (int)(SAN_NODE_TYPE.SAN_NODE_TYPE_TARGET_DEV), m_nodeData);

				if (targetEnt == null)
				{
					throw new Exception("Unable to locate device " + deviceIdx);
				}

				int maxLunCnt = targetEnt.m_scsiDevs.Count;
				// The new device id is 1000 plus the current LUN count. For example, 3 existing
				// LUNs give id 1003 at index 3.
				int newLunId = 1000 + maxLunCnt;

				// If any existing LUN already uses the computed id, the add is refused rather than
				// searching for a free id.
				for(int i = 0; i < targetEnt.m_scsiDevs.Count; i++)
				{
					SsOneNodeScsiDev lun = (SsOneNodeScsiDev)targetEnt.m_scsiDevs[i];
					if (lun.m_osDevId == newLunId)
					{
						throw new Exception("Device ID " + newLunId + " is occupied. Unable to add new LUN.");
					}
				}

				// The index and id ride in the reserved fields so the completion handler can
				// rebuild the LUN without a payload.
				cmnd.m_reserved_1 = (uint)maxLunCnt;
				cmnd.m_reserved_2 = (uint)newLunId;   

				cmnd.m_payloadLen = 0;
				cmnd.m_setDataIntoBuff();

				m_nodeAccessLock.ReleaseMutex();

				m_engNode.m_ecpAccessLock.WaitOne();
				m_fastCommitOn = true;
				m_currFastCommitCmnd = cmndType;
				m_engNode.m_ecpAccessLock.ReleaseMutex();

				m_nodeAccessLock.WaitOne();

				getAccessLock = m_engNode.m_servNode.m_sessCtrl.m_acquireCmndQueueAccessLock();

				m_engNode.m_servNode.m_sessCtrl.m_startNewCmnd(cmnd, m_engNode.m_servNode.m_socketSession);

				m_engNode.m_servNode.m_sessCtrl.m_releaseCmndQueueAccessLock(getAccessLock);
			}
			catch (Exception ex)
			{
				if (m_engNode != null && m_engNode.m_servNode != null)
				{
					m_engNode.m_servNode.m_sessCtrl.m_releaseCmndQueueAccessLock(getAccessLock);
				}

				m_currFastCommitCmnd = 0;
				m_fastCommitOn = false;

				throw new Exception(ex.Message);
			}
		}


		// -----------------------------------------------------------------------------------
		// 
		// Logical Unit Attribute Functions....
		//
		// -----------------------------------------------------------------------------------
		private void nodeConfig_completeTgtLunAttrChangesFastCommit(SsPacket cmnd, byte[] buff, int offset, int maxLen, string reasonStr)
		{
			// The device index, LUN device id and new capacity come back in the reserved fields
			// set by the capacity issue method.
			int nodeArrIdx = (int)(cmnd.m_reserved);
			int tgtDevId = (int)(cmnd.m_reserved_1);
			int devCap = (int)(cmnd.m_reserved_2);

			if (cmnd.m_status == (uint)COMMND_STATUS.CMND_STATUS_SUCCEEDED)
			{
				m_writeLog("device[" + nodeArrIdx + "] lun(" + tgtDevId + ") changed capacity to " + devCap, 0);

				// On this path the record is updated under the node mutex directly, and only the
				// attribute list redraw is sent through BeginInvoke.
				m_nodeAccessLock.WaitOne();
				SsOneNodeScsiDev lun = nodeCommon_getScsiDevData(nodeArrIdx, tgtDevId, (int)(SAN_NODE_TYPE.SAN_NODE_TYPE_TARGET_DEV), m_nodeData);
				if (lun != null)
				{
					lun.m_capacity = (uint)devCap;
					// The copy is re-cloned only when the LUN was found, so a missing LUN leaves
					// both structures unchanged.
					m_nodeDataCopy = (SsAllSanNodes)m_nodeData.Clone();

					m_writeLog("Invoke callback to update lun attribute list", 0);
					_refreshAttrListCallback d = new _refreshAttrListCallback(this.nodeConfig_refreshAttrList);
					// The refresh is given whatever tree node is selected when the reply arrives.
					this.BeginInvoke(d, treeView_node_nodeList.SelectedNode);
				}
				m_nodeAccessLock.ReleaseMutex();
			}
			else
			{
				m_writeLog("device[" + nodeArrIdx + "] lun(" + tgtDevId + ") failed to change capacity, reasonStr: " + reasonStr, 0);
				_resetMyFscmtProgBar();
			}

			m_currFastCommitCmnd = (uint)0;
			m_fastCommitOn = false;
		}


		/// <summary>
		/// Builds and queues a capacity change for LUN deviceId on target tgtArrayIdx. The new
		/// capacity travels in m_reserved_2, and the caller must hold m_nodeAccessLock as in the
		/// other issue methods.
		/// </summary>
		private void nodeConfig_issueTgtLunAttrChangesFastCommitCmnd(int tgtArrayIdx, int deviceId, int capacity)
		{
			MethodBase mi = MethodInfo.GetCurrentMethod();
			string _funcName = "(SsConsoleEngCtrlPanel." + mi.Name + ") >> ";
			bool getAccessLock = false;

			try
			{
				if (m_isLoadPending == true || m_isSavePending == true)
				{
					throw new Exception("Load/Save request in progress (" + m_isLoadPending + ", " + m_isSavePending + ")");
				}

				if (m_engState == (uint)SsEngineInfo.ENG_STATUS.ENG_STATUS_STOPPED)
				{
					throw new Exception("Engine is paused. Please resume or stop engine.");
				}

				if (m_engNode == null)
				{
					throw new Exception("Engine node is null");
				}

				if (m_engNode.m_servNode == null)
				{
					throw new Exception("Server node is null");
				}

				if (m_engNode.m_servNode.m_socketSession.Connected == false ||
					 m_engNode.m_servNode.m_isConnected == false)
				{
					throw new Exception("Server is not connected");
				}

                uint cmndId;
                uint cmndSubType;
                uint cmndType;
                cmndId = m_engNode.m_servNode.m_sessCtrl.m_getNextCmndId();
                cmndType = (uint)PACKET_TYPE.CMND_TYPE_ENG_CONF_LUN_ATTR;
                cmndSubType = (uint)CMND_ENG_CONF_LUN_ATTR_SUB_TYPE.CMND_SUB_TYPE_LU_ATTR_SET_DEV_SIZE;

				SsPacket cmnd = new SsPacket(
					cmndId, cmndType, 
					(uint)PACKET_STATUS.PACKET_STATUS_REQUEST, cmndSubType, 
					m_engNode.m_servNode.m_localConsoleClientId, m_engNode.m_engineId, 
					(uint)COMMND_STATUS.CMND_STATUS_NONE,
					(uint)COMMND_IOSTATE.CMND_IO_STATE_TO_SERV);

				cmnd.m_reserved = (uint)tgtArrayIdx;
				cmnd.m_reserved_1 = (uint)deviceId;
				cmnd.m_reserved_2 = (uint)capacity;

				cmnd.m_payloadLen = 0;
				cmnd.m_setDataIntoBuff();

				m_nodeAccessLock.ReleaseMutex();

				m_engNode.m_ecpAccessLock.WaitOne();
				m_fastCommitOn = true;
				m_currFastCommitCmnd = cmndType;
				m_engNode.m_ecpAccessLock.ReleaseMutex();

				m_nodeAccessLock.WaitOne();

				getAccessLock = m_engNode.m_servNode.m_sessCtrl.m_acquireCmndQueueAccessLock();

				m_engNode.m_servNode.m_sessCtrl.m_startNewCmnd(cmnd, m_engNode.m_servNode.m_socketSession);

				m_engNode.m_servNode.m_sessCtrl.m_releaseCmndQueueAccessLock(getAccessLock);
			}
			catch (Exception ex)
			{
				if (m_engNode != null && m_engNode.m_servNode != null)
				{
					m_engNode.m_servNode.m_sessCtrl.m_releaseCmndQueueAccessLock(getAccessLock);
				}

				m_currFastCommitCmnd = 0;
				m_fastCommitOn = false;

				throw new Exception(ex.Message);
			}
		}

	}
}
