/*
 * Builds the read-only attribute tree shown for whichever SAN node is picked in the node list, and
 * passes list selections on to the configuration handlers. A mouse click or key release on the
 * node list restores the look of the previous selection and highlights the new one. It then calls
 * nodeLoad_sanNodeSelected, which, while holding m_nodeAccessLock, clears the detail widgets and
 * attribute tree, records the selected entity and dispatches by tree node type to a show method.
 * Each show method shown here looks up the owning host or device entity and one data record in
 * m_nodeData, and returns silently if either is missing. Otherwise it adds one root node to
 * treeView_node_attrList with a child per attribute, expands it and hides panel_node_configItem.
 * Selecting an entry in the attribute list takes the same lock but only refreshes the item editor
 * fields and context menu.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Reflection;

using SimSANs_v4_Common;

namespace IxmeLin
{
	public partial class SsConsoleEngCtrlPanel : Form
	{
		#region // SAN node functions
		/// <summary>
		/// Shows a host-side SCSI device. The list node supplies the host index in m_sanNodeIdx and
		/// the SCSI device number as text in m_itemValue. The result is a root node with fixed
		/// attribute children plus a "Multi-Path Aliases" group holding one child per alias.
		/// </summary>
		private void nodeLoad_showHostScsiDevAttr ( SsSanNodeTreeNode nlScsiDevNode )
		{
		// Every attribute node built below receives this node-list entry as its entity tree node,
		// so attribute nodes can refer back to the entity they describe.
		SsSanNodeTreeNode pScsiDevTreeNode = (SsSanNodeTreeNode)nlScsiDevNode.m_entityTreeNode ;
		int hostId = (int)nlScsiDevNode.m_sanNodeIdx ;
		// m_itemValue is a string, so Convert.ToInt32 turns null into 0 and throws FormatException
		// on non-numeric text; nodeLoad_sanNodeSelected catches and logs that exception.
		int scsiDevId = Convert.ToInt32(nlScsiDevNode.m_itemValue) ;
		int sanNodeType = (int)nlScsiDevNode.m_sanNodeEntityType ;

			// get host
		SsOneNode hostEntity = nodeCommon_getNodeEntity(hostId, sanNodeType, m_nodeData) ;
			// With no entity, nothing is added and the attribute tree stays empty, because the
			// caller cleared it beforehand.
			if ( hostEntity == null )
				return ;

		SsOneNodeScsiDev scsiDevData = nodeCommon_getScsiDevData(hostId, scsiDevId, sanNodeType, m_nodeData) ;
			// A missing device record also adds nothing; in that case panel_node_configItem keeps
			// its current visibility.
			if ( scsiDevData != null )
			{
			// The root hangs under the node-list entry as parent, with item index 0. For host 3,
			// device 5 the text reads "SCSI Device Attributes for host[3] scsi_device(5)".
			SsSanNodeTreeNode nlScdsiDevAtt = new SsSanNodeTreeNode("SCSI Device Attributes", SANNODE_TREENODE_TYPE_AL_SCSIDEV_ROOT, pScsiDevTreeNode, nlScsiDevNode, hostId, sanNodeType, 0);
				nlScdsiDevAtt.m_itemValue = "" ;
				nlScdsiDevAtt.Text = nlScdsiDevAtt.m_itemName + " for host["+hostId.ToString()+"] scsi_device("+scsiDevId.ToString()+")" ;
				treeView_node_attrList.Nodes.Add(nlScdsiDevAtt) ;

			// One variable is reused for every child; each new node is added to the root before
			// the variable is reassigned, so no node is lost.
			SsSanNodeTreeNode nlScdsiDevAttList = null ;

				nlScdsiDevAttList = new SsSanNodeTreeNode("OS Device ID", SANNODE_TREENODE_TYPE_AL_SCSIDEV_DEVID, pScsiDevTreeNode, nlScdsiDevAtt, hostId, sanNodeType, 0) ;
				nlScdsiDevAttList.m_itemValue = scsiDevData.m_osDevId.ToString() ;
				nlScdsiDevAttList.Text = nlScdsiDevAttList.m_itemName+": "+nlScdsiDevAttList.m_itemValue ;
				nlScdsiDevAtt.Nodes.Add(nlScdsiDevAttList) ;

				nlScdsiDevAttList = new SsSanNodeTreeNode("Block Size", SANNODE_TREENODE_TYPE_AL_SCSIDEV_BLKSZ, pScsiDevTreeNode, nlScdsiDevAtt, hostId, sanNodeType, 0) ;
				// The block size is the fixed text "512" and is not read from scsiDevData.
				nlScdsiDevAttList.m_itemValue = "512" ;
				nlScdsiDevAttList.Text = nlScdsiDevAttList.m_itemName+": "+nlScdsiDevAttList.m_itemValue+" Byte" ;
				nlScdsiDevAtt.Nodes.Add(nlScdsiDevAttList) ;

				nlScdsiDevAttList = new SsSanNodeTreeNode("Device Type", SANNODE_TREENODE_TYPE_AL_SCSIDEV_TYPE, pScsiDevTreeNode, nlScdsiDevAtt, hostId, sanNodeType, 0) ;
				nlScdsiDevAttList.m_itemValue = scsiDevData.m_devType.ToString() ;
				// The displayed text always says "Direct access block device" whatever m_devType
				// holds; only m_itemValue carries the numeric type.
				nlScdsiDevAttList.Text = nlScdsiDevAttList.m_itemName+": Direct access block device" ;
				nlScdsiDevAtt.Nodes.Add(nlScdsiDevAttList) ;

				nlScdsiDevAttList = new SsSanNodeTreeNode("Capacity", SANNODE_TREENODE_TYPE_AL_SCSIDEV_CAP, pScsiDevTreeNode, nlScdsiDevAtt, hostId, sanNodeType, 0) ;
				nlScdsiDevAttList.m_itemValue = scsiDevData.m_capacity.ToString() ;
				nlScdsiDevAttList.Text = nlScdsiDevAttList.m_itemName+": "+nlScdsiDevAttList.m_itemValue+" GB" ;
				nlScdsiDevAtt.Nodes.Add(nlScdsiDevAttList) ;

				nlScdsiDevAttList = new SsSanNodeTreeNode("WWID", SANNODE_TREENODE_TYPE_AL_SCSIDEV_WWID, pScsiDevTreeNode, nlScdsiDevAtt, hostId, sanNodeType, 0) ;
				// Exactly 16 bytes of m_devWwid are formatted into the WWID text.
				nlScdsiDevAttList.m_itemValue = SsConst.ssDigiByteArrayToString(scsiDevData.m_devWwid, 16) ;
				nlScdsiDevAttList.Text = nlScdsiDevAttList.m_itemName+": "+nlScdsiDevAttList.m_itemValue ;
				nlScdsiDevAtt.Nodes.Add(nlScdsiDevAttList) ;

				nlScdsiDevAttList = new SsSanNodeTreeNode("INQUIRY String", SANNODE_TREENODE_TYPE_AL_SCSIDEV_INQSTR, pScsiDevTreeNode, nlScdsiDevAtt, hostId, sanNodeType, 0) ;
				// The INQUIRY bytes are formatted with a length of 28
				// and underscores shown as spaces.
				nlScdsiDevAttList.m_itemValue = SsConst.ssByteArrayToString(scsiDevData.m_inqStrCharArray, 28).Replace("_", " ") ;
				nlScdsiDevAttList.Text = nlScdsiDevAttList.m_itemName+": "+nlScdsiDevAttList.m_itemValue ;
				nlScdsiDevAtt.Nodes.Add(nlScdsiDevAttList) ;

				nlScdsiDevAttList = new SsSanNodeTreeNode("Current Active Alias", SANNODE_TREENODE_TYPE_AL_SCSIDEV_CURR_ALIAS, pScsiDevTreeNode, nlScdsiDevAtt, hostId, sanNodeType, 0) ;
				nlScdsiDevAttList.m_itemValue = scsiDevData.m_currActiveAlias.ToString() ;
				nlScdsiDevAttList.Text = nlScdsiDevAttList.m_itemName+": "+nlScdsiDevAttList.m_itemValue ;
				nlScdsiDevAtt.Nodes.Add(nlScdsiDevAttList) ;

			// The chained assignment keeps the group node in nlScdsiDevAttListRoot while
			// nlScdsiDevAttList is reused inside the loop, so each alias is added under the group.
			// With two aliases the group reads "Multi-Path Aliases: 2".
			SsSanNodeTreeNode nlScdsiDevAttListRoot = nlScdsiDevAttList = new SsSanNodeTreeNode("Multi-Path Aliases", SANNODE_TREENODE_TYPE_AL_SCSIDEV_ALIAS_ROOT, pScsiDevTreeNode, nlScdsiDevAtt, hostId, sanNodeType, 0) ;
				nlScdsiDevAttList.m_itemValue = scsiDevData.m_lunAlias.Count.ToString() ;
				nlScdsiDevAttList.Text = nlScdsiDevAttList.m_itemName+": "+nlScdsiDevAttList.m_itemValue ;
				nlScdsiDevAtt.Nodes.Add(nlScdsiDevAttList) ;

				for ( int nAlias = 0 ; nAlias < scsiDevData.m_lunAlias.Count; nAlias++ )
				{
				// Each list element is cast to SsOneNodeScsiDevLunAlias. An element of another
				// type throws InvalidCastException, which the caller logs.
				SsOneNodeScsiDevLunAlias oneAlias = (SsOneNodeScsiDevLunAlias)scsiDevData.m_lunAlias[nAlias] ;

					// The item index comes from the alias's own m_aliasIdx, not from its position
					// in the list.
					nlScdsiDevAttList = new SsSanNodeTreeNode("SCSI Device Alias", SANNODE_TREENODE_TYPE_AL_SCSIDEV_ALIAS_ONE, pScsiDevTreeNode, nlScdsiDevAttListRoot, hostId, sanNodeType, (int)oneAlias.m_aliasIdx) ;
				// Any state outside 0 to 3 keeps the text "unknown".
				string sDevState = "unknown";
					switch ( oneAlias.m_devState )
					{
						case 0	: sDevState = "offline" ;		break ;
						case 1	: sDevState = "created" ;		break ;
						case 2	: sDevState = "online" ;		break ;
						case 3	: sDevState = "scanning" ;		break ;
					}
					// For alias 1 at host 2, channel 0, id 1, lun 4, state 2, 0 pending and depth
					// 32 the text is "mp_alias[1] a:c:s:l(2:0:1:4) state(online) pending(0)
					// queue_depth(32)". Alias nodes get no m_itemValue.
					nlScdsiDevAttList.Text = "mp_alias["+oneAlias.m_aliasIdx.ToString()+"] a:c:s:l("+oneAlias.m_hostNo.ToString()+":"+oneAlias.m_channel.ToString()+":"+oneAlias.m_scsiId.ToString()+":"+oneAlias.m_lun.ToString()+") " +
											"state("+sDevState+") pending("+oneAlias.m_outstdCnt.ToString()+") queue_depth("+oneAlias.m_queDepth.ToString()+")" ;
					nlScdsiDevAttListRoot.Nodes.Add(nlScdsiDevAttList) ;
				}

				// Expanding the whole subtree shows every attribute and alias without extra
				// clicks.
				nlScdsiDevAtt.ExpandAll() ;

				// Hides the configuration panel once attributes are shown; the config handler
				// called afterwards in nodeLoad_sanNodeSelected decides what to show next.
				if ( panel_node_configItem.Visible == true )
					panel_node_configItem.Visible = false ;
			}
		}

		/// <summary>
		/// Shows a device-side logical unit. The list node supplies the device index and, as text,
		/// the LUN number. The layout matches the host SCSI view, except that the root is blue and
		/// the group lists client host connections instead of aliases.
		/// </summary>
		private void nodeLoad_showDevTgtLunAttr ( SsSanNodeTreeNode nlTgtLunNode )
		{
		SsSanNodeTreeNode pTgtLunTreeNode = (SsSanNodeTreeNode)nlTgtLunNode.m_entityTreeNode ;
		int devId = (int)nlTgtLunNode.m_sanNodeIdx ;
		int tgtLunId = Convert.ToInt32(nlTgtLunNode.m_itemValue) ;
		int sanNodeType = (int)nlTgtLunNode.m_sanNodeEntityType ;

			// get device
		SsOneNode devEntity = nodeCommon_getNodeEntity(devId, sanNodeType, m_nodeData) ;
			if ( devEntity == null )
				return ;

		SsOneNodeScsiDev tgtLunData = nodeCommon_getScsiDevData(devId, tgtLunId, sanNodeType, m_nodeData) ;
			if ( tgtLunData != null )
			{
			// This constructor overload takes a colour, so the root is drawn in blue.
			SsSanNodeTreeNode nlScsiDevAtt = new SsSanNodeTreeNode("Logical Unit Attributes", SANNODE_TREENODE_TYPE_AL_TGTLUN_ROOT, pTgtLunTreeNode, nlTgtLunNode, devId, sanNodeType, 0, Color.Blue) ;
				nlScsiDevAtt.m_itemValue = "" ;
				nlScsiDevAtt.Text = nlScsiDevAtt.m_itemName + " for device["+devId.ToString()+"] lun("+tgtLunId.ToString()+")" ;
				treeView_node_attrList.Nodes.Add(nlScsiDevAtt) ;

			SsSanNodeTreeNode nlScsiDevAttList = null ;

				nlScsiDevAttList = new SsSanNodeTreeNode("Device ID", SANNODE_TREENODE_TYPE_AL_TGTLUN_DEVID, pTgtLunTreeNode, nlScsiDevAtt, devId, sanNodeType, 0) ;
				nlScsiDevAttList.m_itemValue = tgtLunData.m_osDevId.ToString() ;
				nlScsiDevAttList.Text = nlScsiDevAttList.m_itemName+": "+nlScsiDevAttList.m_itemValue ;
				nlScsiDevAtt.Nodes.Add(nlScsiDevAttList) ;

				nlScsiDevAttList = new SsSanNodeTreeNode("Block Size", SANNODE_TREENODE_TYPE_AL_TGTLUN_BLKSZ, pTgtLunTreeNode, nlScsiDevAtt, devId, sanNodeType, 0) ;
				// As on the host side, the block size is the fixed text "512".
				nlScsiDevAttList.m_itemValue = "512" ;
				nlScsiDevAttList.Text = nlScsiDevAttList.m_itemName+": "+nlScsiDevAttList.m_itemValue+" Byte" ;
				nlScsiDevAtt.Nodes.Add(nlScsiDevAttList) ;

				nlScsiDevAttList = new SsSanNodeTreeNode("Device Type", SANNODE_TREENODE_TYPE_AL_TGTLUN_TYPE, pTgtLunTreeNode, nlScsiDevAtt, devId, sanNodeType, 0) ;
				nlScsiDevAttList.m_itemValue = tgtLunData.m_devType.ToString() ;
				// The text is the same fixed device-type wording whatever m_devType holds.
				nlScsiDevAttList.Text = nlScsiDevAttList.m_itemName+": Direct access block device" ;
				nlScsiDevAtt.Nodes.Add(nlScsiDevAttList) ;

				nlScsiDevAttList = new SsSanNodeTreeNode("Capacity", SANNODE_TREENODE_TYPE_AL_TGTLUN_CAP, pTgtLunTreeNode, nlScsiDevAtt, devId, sanNodeType, 0) ;
				nlScsiDevAttList.m_itemValue = tgtLunData.m_capacity.ToString() ;
				nlScsiDevAttList.Text = nlScsiDevAttList.m_itemName+": "+nlScsiDevAttList.m_itemValue+" GB" ;
				nlScsiDevAtt.Nodes.Add(nlScsiDevAttList) ;

				nlScsiDevAttList = new SsSanNodeTreeNode("WWID", SANNODE_TREENODE_TYPE_AL_TGTLUN_WWID, pTgtLunTreeNode, nlScsiDevAtt, devId, sanNodeType, 0) ;
				nlScsiDevAttList.m_itemValue = SsConst.ssDigiByteArrayToString(tgtLunData.m_devWwid, 16) ;
				nlScsiDevAttList.Text = nlScsiDevAttList.m_itemName+": "+nlScsiDevAttList.m_itemValue ;
				nlScsiDevAtt.Nodes.Add(nlScsiDevAttList) ;

				nlScsiDevAttList = new SsSanNodeTreeNode("INQUIRY String", SANNODE_TREENODE_TYPE_AL_TGTLUN_INQSTR, pTgtLunTreeNode, nlScsiDevAtt, devId, sanNodeType, 0) ;
				nlScsiDevAttList.m_itemValue = SsConst.ssByteArrayToString(tgtLunData.m_inqStrCharArray, 28).Replace("_", " ") ;
				nlScsiDevAttList.Text = nlScsiDevAttList.m_itemName+": "+nlScsiDevAttList.m_itemValue ;
				nlScsiDevAtt.Nodes.Add(nlScsiDevAttList) ;

			// The group node stays in nlScsiDevAttListRoot while the loop reuses nlScsiDevAttList
			// for each connection child.
			SsSanNodeTreeNode nlScsiDevAttListRoot = nlScsiDevAttList = new SsSanNodeTreeNode("Client Host Connections", SANNODE_TREENODE_TYPE_AL_TGTLUN_ATT_ROOT, pTgtLunTreeNode, nlScsiDevAtt, devId, sanNodeType, 0) ;
				nlScsiDevAttList.m_itemValue = tgtLunData.m_clientAtt.Count.ToString() ;
				nlScsiDevAttList.Text = nlScsiDevAttList.m_itemName+": "+nlScsiDevAttList.m_itemValue ;
				nlScsiDevAtt.Nodes.Add(nlScsiDevAttList) ;

				for ( int nAtt = 0 ; nAtt < tgtLunData.m_clientAtt.Count; nAtt++ )
				{
				// Elements of m_clientAtt are cast to SsOneNodeScsiDevClientAtt; a different
				// element type throws and is logged by the caller.
				SsOneNodeScsiDevClientAtt oneAtt = (SsOneNodeScsiDevClientAtt)tgtLunData.m_clientAtt[nAtt] ;

					// Connection nodes take their list position nAtt as item index.
					nlScsiDevAttList = new SsSanNodeTreeNode("Host Connection", SANNODE_TREENODE_TYPE_AL_TGTLUN_ATT_ONE, pTgtLunTreeNode, nlScsiDevAttListRoot, devId, sanNodeType, nAtt) ;
					// A connect id of 0xffffffff shows as not connected and any other value as
					// connected. Host 4, LUN 0, id 0xffffffff gives "Client(4) LUN[0]
					// Connected(no)".
					nlScsiDevAttList.Text = "Client("+oneAtt.m_hostId.ToString()+") LUN["+oneAtt.m_lun.ToString()+"] Connected("+((oneAtt.m_connectId != 0xffffffff) ? "yes" : "no")+")" ;
					nlScsiDevAttListRoot.Nodes.Add(nlScsiDevAttList) ;
				}

				nlScsiDevAtt.ExpandAll() ;

				if ( panel_node_configItem.Visible == true )
					panel_node_configItem.Visible = false ;
			}
		}

		/// <summary>
		/// Shows a client host defined on a device. The list node gives the entity index and, as
		/// text, the client number. The result is a host id child and three groups: initiator
		/// ports, target ports and assigned LUNs.
		/// </summary>
		private void nodeLoad_showDevClientAttr ( SsSanNodeTreeNode nlClientNode )
		{
		SsSanNodeTreeNode pClientTreeNode = (SsSanNodeTreeNode)nlClientNode.m_entityTreeNode ;
		int hostId = (int)nlClientNode.m_sanNodeIdx ;
		// Parsed with Convert.ToInt32 like the other numeric item values; bad text throws into the
		// caller's handler.
		int hostOsId = Convert.ToInt32(nlClientNode.m_itemValue) ;
		int sanNodeType = (int)nlClientNode.m_sanNodeEntityType ;

			// get host
		SsOneNode hostEntity = nodeCommon_getNodeEntity(hostId, sanNodeType, m_nodeData) ;
			if ( hostEntity == null )
				return ;

		SsOneNodeClient hostClientData = nodeCommon_getClientData(hostId, hostOsId, sanNodeType, m_nodeData) ;
			if ( hostClientData != null )
			{
			SsSanNodeTreeNode nlClientAtt = new SsSanNodeTreeNode("Client Host Attributes", SANNODE_TREENODE_TYPE_AL_CLIENT_ROOT, pClientTreeNode, nlClientNode, hostId, sanNodeType, 0, Color.Blue) ;
				nlClientAtt.m_itemValue = "" ;
				// With entity index 1 and client 7 the root reads "Client Host Attributes for
				// device[1] client(7)".
				nlClientAtt.Text = nlClientAtt.m_itemName + " for device["+hostId.ToString()+"] client("+hostOsId.ToString()+")" ;
				treeView_node_attrList.Nodes.Add(nlClientAtt) ;

			SsSanNodeTreeNode nlClientAttList = null ;

				nlClientAttList = new SsSanNodeTreeNode("Host ID", SANNODE_TREENODE_TYPE_AL_CLIENT_HOSTID, pClientTreeNode, nlClientAtt, hostId, sanNodeType, 0) ;
				nlClientAttList.m_itemValue = hostClientData.m_hostId.ToString() ;
				nlClientAttList.Text = nlClientAttList.m_itemName+": "+nlClientAttList.m_itemValue ;
				nlClientAtt.Nodes.Add(nlClientAttList) ;

			SsSanNodeTreeNode nlClientAttListRoot = null ;
				// nlClientAttListRoot is reassigned to each new group before that group's loop, so
				// the items of each loop land under their own group.
				nlClientAttList = nlClientAttListRoot = new SsSanNodeTreeNode("Client Initiator Ports", SANNODE_TREENODE_TYPE_AL_CLIENT_INIT_ROOT, pClientTreeNode, nlClientAtt, hostId, sanNodeType, 0) ;
				nlClientAttList.m_itemValue = hostClientData.m_init.Count.ToString() ;
				nlClientAttList.Text = nlClientAttList.m_itemName+": "+nlClientAttList.m_itemValue ;
				nlClientAtt.Nodes.Add(nlClientAttList) ;

				for ( int nInit = 0 ; nInit < hostClientData.m_init.Count; nInit++ )
				{
				SsSanNodeTreeNode nlClientAttListItem = new SsSanNodeTreeNode("Initiator Port", SANNODE_TREENODE_TYPE_AL_CLIENT_INIT_ONE, pClientTreeNode, nlClientAttListRoot, hostId, sanNodeType, nInit) ;
				SsOneNodeClientPort initPort = (SsOneNodeClientPort)hostClientData.m_init[nInit] ;
					// The port's WWPN string becomes the item value, and the text also starts with
					// it.
					nlClientAttListItem.m_itemValue = initPort.m_szWwpn ;
					// Each reserved field equal to 0xffffffff is shown as "?". Values 0,
					// 0xffffffff and 1 give "<wwpn>  host[0].adapter[?].port[1]".
					nlClientAttListItem.Text = initPort.m_szWwpn + "  host["+(initPort.m_reserved != 0xffffffff ? initPort.m_reserved.ToString() : "?")+"].adapter["+(initPort.m_reserved_1 != 0xffffffff ? initPort.m_reserved_1.ToString() : "?")+"].port["+(initPort.m_reserved_2 != 0xffffffff ? initPort.m_reserved_2.ToString() : "?")+"]" ;
					nlClientAttListRoot.Nodes.Add(nlClientAttListItem) ;
				}

				// Second group: target ports, with the count as item value.
				nlClientAttList = nlClientAttListRoot = new SsSanNodeTreeNode("Target Ports", SANNODE_TREENODE_TYPE_AL_CLIENT_TGT_ROOT, pClientTreeNode, nlClientAtt, hostId, sanNodeType, 0) ;
				nlClientAttList.m_itemValue = hostClientData.m_tgt.Count.ToString() ;
				nlClientAttList.Text = nlClientAttList.m_itemName+": "+nlClientAttList.m_itemValue ;
				nlClientAtt.Nodes.Add(nlClientAttList) ;

				for ( int nTgt = 0 ; nTgt < hostClientData.m_tgt.Count; nTgt++ )
				{
				SsSanNodeTreeNode nlClientAttListItem = new SsSanNodeTreeNode("Target Port", SANNODE_TREENODE_TYPE_AL_CLIENT_TGT_ONE, pClientTreeNode, nlClientAttListRoot, hostId, sanNodeType, nTgt) ;
				SsOneNodeClientPort tgtPort = (SsOneNodeClientPort)hostClientData.m_tgt[nTgt] ;
					nlClientAttListItem.m_itemValue = tgtPort.m_szWwpn ;
					// Target ports use the same "?" rule, labelled device, feib and port.
					nlClientAttListItem.Text = tgtPort.m_szWwpn + "  device["+(tgtPort.m_reserved != 0xffffffff ? tgtPort.m_reserved.ToString() : "?")+"].feib["+(tgtPort.m_reserved_1 != 0xffffffff ? tgtPort.m_reserved_1.ToString() : "?")+"].port["+(tgtPort.m_reserved_2 != 0xffffffff ? tgtPort.m_reserved_2.ToString() : "?")+"]" ;
					nlClientAttListRoot.Nodes.Add(nlClientAttListItem) ;
				}

				// Third group: LUNs assigned to this client.
				nlClientAttList = nlClientAttListRoot = new SsSanNodeTreeNode("LUNs Assigned", SANNODE_TREENODE_TYPE_AL_CLIENT_LUN_ROOT, pClientTreeNode, nlClientAtt, hostId, sanNodeType, 0) ;
				nlClientAttList.m_itemValue = hostClientData.m_lun.Count.ToString() ;
				nlClientAttList.Text = nlClientAttList.m_itemName+": "+nlClientAttList.m_itemValue ;
				nlClientAtt.Nodes.Add(nlClientAttList) ;

				for ( int nLun = 0 ; nLun < hostClientData.m_lun.Count; nLun++ )
				{
				SsSanNodeTreeNode nlClientAttListItem = new SsSanNodeTreeNode("LUN", SANNODE_TREENODE_TYPE_AL_CLIENT_LUN_ONE, pClientTreeNode, nlClientAttListRoot, hostId, sanNodeType, nLun) ;
				SsOneNodeClientLun clientLun = (SsOneNodeClientLun)hostClientData.m_lun[nLun] ;
					// The item value holds the device id, while the text shows the client-side LUN
					// number. Client LUN 3 on device 2 reads "LUN[3] Device(2)".
					nlClientAttListItem.m_itemValue = clientLun.m_deviceId.ToString() ;
					nlClientAttListItem.Text = nlClientAttListItem.m_itemName + "[" + clientLun.m_clientLun.ToString() + "] Device("+clientLun.m_deviceId.ToString()+")" ;
					nlClientAttListRoot.Nodes.Add(nlClientAttListItem) ;
				}

				nlClientAtt.ExpandAll() ;

				if ( panel_node_configItem.Visible == true )
					panel_node_configItem.Visible = false ;
			}
		}

		/// <summary>
		/// Shows a backend of a device. Unlike the other views, the backend index comes from
		/// m_itemIdx, so no text is parsed. The backend index is also the root's item index.
		/// </summary>
		private void nodeLoad_showDevBackendAttr ( SsSanNodeTreeNode nlBackendNode )
		{
		SsSanNodeTreeNode pBackendTreeNode = (SsSanNodeTreeNode)nlBackendNode.m_entityTreeNode ;
		int deviceId = (int)nlBackendNode.m_sanNodeIdx ;
		int backendId = (int)nlBackendNode.m_itemIdx ;
		int sanNodeType = (int)nlBackendNode.m_sanNodeEntityType ;

			// get device
		SsOneNode devEntity = nodeCommon_getNodeEntity(deviceId, sanNodeType, m_nodeData) ;
			if ( devEntity == null )
				return ;

		SsOneNodeBackend backendData = nodeCommon_getBackendData(deviceId, backendId, sanNodeType, m_nodeData) ;
			if ( backendData != null )
			{
			SsSanNodeTreeNode nlBackendAtt = new SsSanNodeTreeNode("Backend Storage Attributes", SANNODE_TREENODE_TYPE_AL_BACKEND_ROOT, pBackendTreeNode, nlBackendNode, deviceId, sanNodeType, backendId, Color.Blue) ;
				nlBackendAtt.m_itemValue = "" ;
				nlBackendAtt.Text = nlBackendAtt.m_itemName + " for device["+deviceId.ToString()+"] backend["+backendId.ToString()+"]" ;
				treeView_node_attrList.Nodes.Add(nlBackendAtt) ;

			SsSanNodeTreeNode nlBackendAttList = null ;

				// The response-time range bounds are shown as raw numbers; the units appear only
				// in the labels.
				nlBackendAttList = new SsSanNodeTreeNode("Sequential IO response time range start (micro-seconds)", SANNODE_TREENODE_TYPE_AL_BACKEND_SEQLO, pBackendTreeNode, nlBackendAtt, deviceId, sanNodeType, 0) ;
				nlBackendAttList.m_itemValue = backendData.m_seqRangeLo.ToString() ;
				nlBackendAttList.Text = nlBackendAttList.m_itemName+": "+nlBackendAttList.m_itemValue ;
				nlBackendAtt.Nodes.Add(nlBackendAttList) ;

				nlBackendAttList = new SsSanNodeTreeNode("Sequential IO response time range end (micro-seconds)", SANNODE_TREENODE_TYPE_AL_BACKEND_SEQHI, pBackendTreeNode, nlBackendAtt, deviceId, sanNodeType, 0) ;
				nlBackendAttList.m_itemValue = backendData.m_seqRangeHi.ToString() ;
				nlBackendAttList.Text = nlBackendAttList.m_itemName+": "+nlBackendAttList.m_itemValue ;
				nlBackendAtt.Nodes.Add(nlBackendAttList) ;

				nlBackendAttList = new SsSanNodeTreeNode("Sequential IO response time distribution", SANNODE_TREENODE_TYPE_AL_BACKEND_SEQ_DIST, pBackendTreeNode, nlBackendAtt, deviceId, sanNodeType, 0) ;
				// Any distribution value other than SsConst.DATA_DISTRI_STABLE is shown as
				// "Shaky".
				nlBackendAttList.m_itemValue = ((backendData.m_seqDist == SsConst.DATA_DISTRI_STABLE) ? "Stable" : "Shaky") ;
				nlBackendAttList.Text = nlBackendAttList.m_itemName+": "+nlBackendAttList.m_itemValue ;
				nlBackendAtt.Nodes.Add(nlBackendAttList) ;

				nlBackendAttList = new SsSanNodeTreeNode("Random IO response time range start (micro-seconds)", SANNODE_TREENODE_TYPE_AL_BACKEND_RNDLO, pBackendTreeNode, nlBackendAtt, deviceId, sanNodeType, 0) ;
				nlBackendAttList.m_itemValue = backendData.m_rndRangeLo.ToString() ;
				nlBackendAttList.Text = nlBackendAttList.m_itemName+": "+nlBackendAttList.m_itemValue ;
				nlBackendAtt.Nodes.Add(nlBackendAttList) ;

				nlBackendAttList = new SsSanNodeTreeNode("Random IO response time range end (micro-seconds)", SANNODE_TREENODE_TYPE_AL_BACKEND_RNDHI, pBackendTreeNode, nlBackendAtt, deviceId, sanNodeType, 0) ;
				nlBackendAttList.m_itemValue = backendData.m_rndRangeHi.ToString() ;
				nlBackendAttList.Text = nlBackendAttList.m_itemName+": "+nlBackendAttList.m_itemValue ;
				nlBackendAtt.Nodes.Add(nlBackendAttList) ;

				nlBackendAttList = new SsSanNodeTreeNode("Random IO response time distribution", SANNODE_TREENODE_TYPE_AL_BACKEND_RND_DIST, pBackendTreeNode, nlBackendAtt, deviceId, sanNodeType, 0) ;
				// The random IO distribution follows the same two-way rule as the sequential one.
				nlBackendAttList.m_itemValue = ((backendData.m_rndDist == SsConst.DATA_DISTRI_STABLE) ? "Stable" : "Shaky") ;
				nlBackendAttList.Text = nlBackendAttList.m_itemName+": "+nlBackendAttList.m_itemValue ;
				nlBackendAtt.Nodes.Add(nlBackendAttList) ;

				// Expands the backend root so all six values are visible.
				nlBackendAtt.ExpandAll() ;

				if ( panel_node_configItem.Visible == true )
					panel_node_configItem.Visible = false ;
			}
		}

		/// <summary>
		/// Picks the attribute view by the list node's tree node type; any type not listed adds
		/// nothing. SCSI device nodes split by entity type: host nodes use the host view, and every
		/// other entity type uses the device LUN view.
		/// </summary>
		private void nodeLoad_showNodeListItemAttr ( SsSanNodeTreeNode nlNode )
		{
			switch ( nlNode.m_treeNodeType )
			{
				case SANNODE_TREENODE_TYPE_DT_PORT		: nodeLoad_showPortAttr(nlNode) ;							break ;
				case SANNODE_TREENODE_TYPE_DT_IOGEN		: nodeLoad_showIoGenAttr(nlNode) ;							break ;
				case SANNODE_TREENODE_TYPE_DT_SCSIDEV	:
						if ( nlNode.m_sanNodeEntityType == SsConst.SS_NODE_TYPE_HOST )
							nodeLoad_showHostScsiDevAttr(nlNode) ;
						else
							nodeLoad_showDevTgtLunAttr(nlNode) ;
				break ;
				case SANNODE_TREENODE_TYPE_DT_CLIENT	: nodeLoad_showDevClientAttr(nlNode) ;						break ;
				case SANNODE_TREENODE_TYPE_DT_BACKEND	: nodeLoad_showDevBackendAttr(nlNode) ;						break ;
			}
		}

		/// <summary>
		/// Handles a new selection in the node list. Under m_nodeAccessLock it clears the editor
		/// widgets and attribute tree, records the selected entity, builds the attributes and then
		/// calls the config and context-menu handlers in that order. Any exception is logged and
		/// swallowed, and the lock is released first if it was held.
		/// </summary>
		private void nodeLoad_sanNodeSelected ( SsSanNodeTreeNode theNode )
		{
		MethodBase m = System.Reflection.MethodInfo.GetCurrentMethod() ;
		string sMethod = "(" + m.Name + ") " + ">> " ;

		// Tracks whether the mutex is held, so the catch block releases it only after WaitOne
		// succeeded.
		bool bAccessLockOwn = false;

			// load miscellaneous information
			try
			{
				m_nodeAccessLock.WaitOne() ;
				bAccessLockOwn = true ;

				// Reset first, so a node without an entity index (m_sanNodeIdx below 0) leaves no
				// entity selected.
				selectedNodeEntity = -1 ;
				selectedNodeEntityType = SsConst.SS_NODE_TYPE_NULL ;

				textBox_node_adaptCnt.Clear() ;
				textBox_node_adaptPortCnt.Clear() ;
				textBox_node_cloneCnt.Clear() ;
				textBox_node_itemName.Clear() ;
				textBox_node_itemValue.Clear() ;
				listBox_node_itemOptions.Items.Clear() ;
				label_node_selectedNode.Text = "Selected Node:" ;

				treeView_node_attrList.Nodes.Clear() ;
				// Expands the picked list node so its children become visible.
				theNode.Expand();

				if ( theNode.m_sanNodeIdx >= 0 )
				{
					selectedNodeEntity = theNode.m_sanNodeIdx ;
					selectedNodeEntityType = theNode.m_sanNodeEntityType ;
					// A host entity with index 2 shows "Selected Node: host[2]"; any other entity
					// type is labelled as a device.
					label_node_selectedNode.Text = "Selected Node: " + (selectedNodeEntityType == SsConst.SS_NODE_TYPE_HOST ? "host[" : "device[") + selectedNodeEntity.ToString() + "]" ;
				}

				// The attribute tree is built before the config handlers run, so the handlers see
				// the new attribute nodes and the panel state set by the show methods.
				nodeLoad_showNodeListItemAttr(theNode) ;
				nodeConfig_nodeOrAttrListItemSelected(theNode) ;
				nodeConfig_nodeListShowContextMenu(theNode) ;

				m_nodeAccessLock.ReleaseMutex();
				bAccessLockOwn = false ;
			}
			catch ( Exception ex )
			{
				if ( bAccessLockOwn == true )
					m_nodeAccessLock.ReleaseMutex();

				// The message is prefixed with the method name, such as
				// "(nodeLoad_sanNodeSelected) >> " followed by the exception text.
				m_writeLog(sMethod + ex.Message, SsConst.SS_LOGAREA_UIENG) ;
			}
		}

		/// <summary>
		/// Handles a selection in the attribute list. Under the same lock it clears only the item
		/// editor fields and leaves both trees and the selected entity unchanged, then refreshes
		/// the editor and the attribute-list context menu.
		/// </summary>
		private void nodeLoad_sanNodeAttrSelected ( SsSanNodeTreeNode theNode )
		{
		MethodBase m = System.Reflection.MethodInfo.GetCurrentMethod() ;
		string sMethod = "(" + m.Name + ") " + ">> " ;

		bool bAccessLockOwn = false;

			try
			{
				m_nodeAccessLock.WaitOne() ;
				bAccessLockOwn = true ;

				textBox_node_itemName.Clear() ;
				textBox_node_itemValue.Clear() ;
				listBox_node_itemOptions.Items.Clear() ;

				nodeConfig_nodeOrAttrListItemSelected(theNode) ;
				nodeConfig_attrListShowContextMenu(theNode) ;

				m_nodeAccessLock.ReleaseMutex();
				bAccessLockOwn = false ;
			}
			catch ( Exception ex )
			{
				if ( bAccessLockOwn == true )
					m_nodeAccessLock.ReleaseMutex();

				m_writeLog(sMethod + ex.Message, SsConst.SS_LOGAREA_UIENG) ;
			}
		}

		// button function
		private void button_node_loadConfig_Click ( object sender, EventArgs e )
		{
			// Delegates to the load button handler with the same sender and arguments.
			button_ECP_Load_Click(sender, e) ;
			return ;
		}

		// tree view function
		private void treeView_node_nodeList_NodeMouseClick ( object sender, TreeNodeMouseClickEventArgs e )
		{
			// Restores the previous highlight: the node's stored m_foreColor, the window
			// background and regular Courier New 8.25pt.
			if ( prevSelectedNodeListNode != null )
			{
				prevSelectedNodeListNode.ForeColor = prevSelectedNodeListNode.m_foreColor;
				prevSelectedNodeListNode.BackColor = SystemColors.Window ;
				prevSelectedNodeListNode.NodeFont = new Font("Courier New", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
			}

			// The tree's selection is set even when the click hit no node.
			treeView_node_nodeList.SelectedNode = e.Node ;
			if ( e.Node == null )
				return ;

		TreeNode theNode = e.Node ;
		// Assumes every entry in the node list is an SsSanNodeTreeNode; another node type throws
		// here, outside any handler.
		SsSanNodeTreeNode myNode = (SsSanNodeTreeNode)theNode ;
			
		// Remembered so the next click or key release can undo this highlight.
		prevSelectedNodeListNode = myNode;

			myNode.ForeColor = Color.Blue;
			myNode.BackColor = Color.Yellow ;
			// Highlights the selection in blue bold italic on yellow before loading its
			// attributes.
			myNode.NodeFont = new Font("Courier New", 8.25F, (FontStyle.Bold | FontStyle.Italic), GraphicsUnit.Point, ((byte)(0))) ;
			nodeLoad_sanNodeSelected(myNode) ;
		}

		/// <summary>
		/// Runs on every key release while a node is selected, including keys that do not move the
		/// selection, so the same node can be reloaded.
		/// </summary>
		private void treeView_node_nodeList_KeyUp ( object sender, KeyEventArgs e )
		{
			if ( treeView_node_nodeList.SelectedNode == null )
				return ;

			if ( prevSelectedNodeListNode != null )
			{
				prevSelectedNodeListNode.ForeColor = prevSelectedNodeListNode.m_foreColor;
				prevSelectedNodeListNode.BackColor = SystemColors.Window ;
				prevSelectedNodeListNode.NodeFont = new Font("Courier New", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
			}

		// Uses the tree's current selection, which keyboard navigation has already moved, instead
		// of event data.
		SsSanNodeTreeNode myNode = (SsSanNodeTreeNode)treeView_node_nodeList.SelectedNode ;

			prevSelectedNodeListNode = myNode ;

			myNode.ForeColor = Color.Blue;
			myNode.BackColor = Color.Yellow ;
			myNode.NodeFont = new Font("Courier New", 8.25F, (FontStyle.Bold | FontStyle.Italic), GraphicsUnit.Point, ((byte)(0))) ;
			nodeLoad_sanNodeSelected(myNode) ;
		}
		#endregion
	}
}
