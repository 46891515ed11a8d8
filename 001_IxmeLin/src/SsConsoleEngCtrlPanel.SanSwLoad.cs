/*
 * Builds and drives the SAN switch page of the engineer control panel, and also switches node IO
 * stats auto refresh on and off. sanSwLoad_initLineCard lays out one line card's 64 port panels
 * and labels, filling sanSwPortArray, sanSwLcTypeArray and the sanSwPortPhy2Gui map.
 * sanSwLoad_showSanSwGraph later reads those to paint a switch's modules and ports.
 * sanSwLoad_loadSanSwData swaps in loaded fabric data and lists each switch as a tree of nodes.
 * Tree clicks and key releases highlight a node and pass it to sanSwLoad_swListNodeSelected.
 * m_nodeAccessLock guards the auto refresh fields and m_sanSwAccessLock guards the switch data.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Reflection;
using SimSANs_v4_Common;

namespace IxmeLin
{
  public partial class SsConsoleEngCtrlPanel : Form
  {
    /// <summary>
    /// Checking validates the period and refuses to start while the load button is disabled; it
    /// then disables that button and sets the period, counter and flag together under
    /// m_nodeAccessLock. Unchecking clears the flag under the same lock and re-enables the button.
    /// </summary>
    private void checkBox_node_ioStats_autoRefresh_CheckedChanged(object sender, EventArgs e)
    {
      if (checkBox_node_ioStats_autoRefresh.Checked)
      {
        int frequency;
        // Text that is not an integer becomes 0 and is rejected below, e.g. "abc" gives "Invalid
        // auto refresh timer value 0".
        if (!int.TryParse(textBox_node_ioStats_autoRefresh.Text, out frequency)) { frequency = 0; }

        if (frequency <= 0)
        {
          MessageBox.Show("Invalid auto refresh timer value " + frequency);
          // Unchecking here raises this handler again, which then runs the else branch.
          checkBox_node_ioStats_autoRefresh.Checked = false;
          return;
        }

        // A disabled load button is read as a refresh already running; this handler disables it
        // itself while auto refresh is on.
        if (!button_node_ioStats_load.Enabled)
        {
          MessageBox.Show("A refresh in progress");
          checkBox_node_ioStats_autoRefresh.Checked = false;
          return;
        }

        button_node_ioStats_load.Enabled = false;
        m_nodeAccessLock.WaitOne();
        m_ioStatsFrequency = frequency;
        m_currIoStatsFreqCnt = m_ioStatsFrequency;
        m_isIoStatsAutoRefreshOn = true;
        m_nodeAccessLock.ReleaseMutex();

      }
      else
      {
        m_nodeAccessLock.WaitOne();
        m_isIoStatsAutoRefreshOn = false;
        m_nodeAccessLock.ReleaseMutex();
        button_node_ioStats_load.Enabled = true;

      }
    }

    #region SAN SW Engineer Control Panel UI Generation
    //add port number to line card panel
    private void sanSwLoad_addPortNumLabel(Panel lineCard, String text, int x, int y)
    {
      // Adds a gray, auto sized label with bold white Courier text at the given point on the line
      // card panel.
      Label portLabel = new Label();
      portLabel.BackColor = System.Drawing.Color.Gray;
      portLabel.BorderStyle = BorderStyle.None;
      portLabel.ForeColor = System.Drawing.Color.White;
      portLabel.Font = new Font("Courier New", 9.75f, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
      portLabel.Text = "" + text;
      portLabel.Location = new Point(x, y);
      portLabel.AutoSize = true;
      lineCard.Controls.Add(portLabel);
    }

    /// <summary>
    /// Create specific line card and add it to the panel
    /// </summary>
    private void sanSwLoad_initLineCard(Panel lineCard, int lcId, String lcLabel)
    {
      //check the module range if it's beyond the allowed range
      if (lcId < 0 || lcId >= 8)
      {
        // An lcId outside 0..7 adds nothing, so sanSwLcFocusArray and sanSwLcTypeArray grow only
        // for valid calls and their indices follow call order.
        return;
      }

      //create control that focuses on selected panel
      //show this panel when a port on the panel is selected
      Label focusPanel = new Label();
      // A hidden 9x9 black marker at the right edge of the card, stored in sanSwLcFocusArray in
      // call order.
      lineCard.Controls.Add(focusPanel);
      focusPanel.BackColor = System.Drawing.Color.Black;
      focusPanel.BorderStyle = BorderStyle.FixedSingle;
      focusPanel.Location = new Point(645, 15);
      focusPanel.Size = new System.Drawing.Size(9, 9);
      focusPanel.Visible = false;
      sanSwLcFocusArray.Add(focusPanel);

      // lcPhyId is the running GUI index handed to each port as it is added, starting at lcId*64;
      // e.g. lcId 1 uses GUI ids 64..127. These match positions in sanSwPortArray only when cards
      // are initialised in order 0, 1, 2... into an empty list.
      int lcPhyId = lcId * 64;

      //upper ports
      int startOffset = 75;   //starting panel x-location

      int pY = 5; //panel y-location
      int pX = 0; //panel x-location temp
      int pY1 = 0;    //port number y-location temp
      int i;

      //bank of ports
      //create individual port panels
      for (i = 0; i < 64; i++)
      {
        // The upper row holds the even ports 0, 2, ..., 62, which makes 32 panels; the lower loop
        // takes the odd ones.
        if (i % 2 == 0)
        {
          //FC port
          Panel sanSwLcPort = new Panel();
          sanSwLcPort.MouseClick += new System.Windows.Forms.MouseEventHandler(ssSanSwPortPanel_MouseClick);
          lineCard.Controls.Add(sanSwLcPort);

          // Every fourth column adds a 4 pixel gap between groups. For example, port 0 gives x=79,
          // port 2 gives 95, port 8 (column 4) gives 83+64=147, and port 62 (column 31, after 8
          // gaps) gives 107+496=603.
          if (((i / 2) % 4) == 0)
          {
            startOffset += 4;
          }
          
          pX = startOffset + ((i / 2) * (15 + 1));
          pY1 = pY;

          sanSwLcPort.Location = new Point(pX, pY1);
          sanSwLcPort.Size = new System.Drawing.Size(15, 15);
          sanSwLcPort.BackColor = System.Drawing.Color.Gray;
          sanSwLcPort.BorderStyle = BorderStyle.FixedSingle;

          int phyId = lcId * 64 + i;
          sanSwPortArray.Add(sanSwLcPort);
          // Maps physical id lcId*64+i to the GUI index. For card 0, ports 0, 2 and 62 map to 0, 1
          // and 31, and the odd ports 1 and 63 later map to 32 and 63, matching each panel's place
          // in sanSwPortArray.
          sanSwPortPhy2Gui[phyId] = lcPhyId++;
        }
      }

      //lower ports
      startOffset = 75;
      // The lower row sits 18 pixels below the upper one, with the same columns.
      pY = 23;
      pX = 0;
      pY1 = 0;    //port number y-location temp

      //bank of ports
      //create individual port panels
      for (i = 0; i < 64; i++)
      {
        if (i % 2 != 0)
        {
          //FC port
          Panel sanSwLcPort = new Panel();
          sanSwLcPort.MouseClick += new System.Windows.Forms.MouseEventHandler(ssSanSwPortPanel_MouseClick);
          lineCard.Controls.Add(sanSwLcPort);

          // For odd i, (i-1)/2 gives the same column 0..31 as the upper row, so port 1 sits under
          // port 0 and port 63 under port 62.
          if ((((i - 1) / 2) % 4) == 0)
          {
            startOffset += 4;
          }
          
          pX = startOffset + (((i - 1) / 2) * (15 + 1));
          pY1 = pY;

          sanSwLcPort.Location = new Point(pX, pY1);
          sanSwLcPort.Size = new System.Drawing.Size(15, 15);
          sanSwLcPort.BackColor = System.Drawing.Color.Gray;
          sanSwLcPort.BorderStyle = BorderStyle.FixedSingle;

          int phyId = lcId * 64 + i;
          sanSwPortArray.Add(sanSwLcPort);
          sanSwPortPhy2Gui[phyId] = lcPhyId++;
        }
      }

      //add display name
      Label nameLbl = new Label();
      nameLbl.BackColor = System.Drawing.Color.Gray;
      nameLbl.BorderStyle = BorderStyle.None;
      nameLbl.ForeColor = System.Drawing.Color.White;
      nameLbl.Font = new Font("Courier New", 9.75f, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
      nameLbl.Text = "" + lcLabel;
      nameLbl.Location = new Point(3, 4);
      nameLbl.AutoSize = true;
      lineCard.Controls.Add(nameLbl);

      // The type label starts as "Empty". Its place in sanSwLcTypeArray is the index
      // sanSwLoad_showSanSwGraph looks up by module index.
      Label lcTypeLbl = new Label();
      lcTypeLbl.BackColor = System.Drawing.Color.Gray;
      lcTypeLbl.BorderStyle = BorderStyle.None;
      lcTypeLbl.ForeColor = System.Drawing.Color.White;
      lcTypeLbl.Font = new Font("Courier New", 9.75f, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
      lcTypeLbl.Text = "Empty";
      lcTypeLbl.Location = new Point(3, 20);
      lcTypeLbl.AutoSize = true;
      sanSwLcTypeArray.Add(lcTypeLbl);
      lineCard.Controls.Add(lcTypeLbl);

      //add port number to the line card
      sanSwLoad_addPortNumLabel(lineCard, " 0", 56, 5);
      sanSwLoad_addPortNumLabel(lineCard, " 1", 56, 23);
      sanSwLoad_addPortNumLabel(lineCard, "62", 619, 5);
      sanSwLoad_addPortNumLabel(lineCard, "63", 619, 23);
    }

    /// <summary>
    /// Display registered SAN SW loaded from saved data
    /// One switch simulator only,  
    /// </summary>
    /// <param name="sanSwData"></param>
    private void sanSwLoad_loadSanSwList(SsSanFabric sanSwData)
    {
      // Each switch becomes a root node with one child per setting. The list position i, not
      // sw.m_swIdx, is passed as each node's switch index. The root text starts with "o" when
      // powered on and "x" otherwise.
      for (int i = 0; i < sanSwData.m_switches.Count; i++)
      {
        SsSanSw sw = (SsSanSw)sanSwData.m_switches[i];
        SsSanSwNode swNode = new SsSanSwNode("SWITCH", 1, null, null, i);
        m_writeLog("Adding SAN Switch " + i, 0);
        swNode.m_sanSwNode = swNode;
        // Only the value 1 counts as powered on; any other value shows as off.
        swNode.m_isPowerOn = (sw.m_isPowerOn == 1 ? true : false);
        swNode.m_edtov = (int)sw.m_edtov;
        swNode.m_ratov = (int)sw.m_ratov;
        swNode.m_lcCnt = (int)sw.m_swModCnt;
        swNode.m_lcPortCnt = (int)sw.m_swModPortCnt;
        swNode.m_alias = SsConst.ssByteArrayToString(sw.m_alias, (int)sw.m_aliasLen);
        if (swNode.m_isPowerOn) { swNode.Text = "o switch[" + swNode.m_sanSwIdx + "]"; }
        else { swNode.Text = "x switch[" + swNode.m_sanSwIdx + "]"; }

        SsSanSwNode node_alias = new SsSanSwNode("Alias", 2, swNode, swNode, i);
        node_alias.Text = "Alias: " + swNode.m_alias;
        node_alias.m_itemValue = swNode.m_alias;
        swNode.Nodes.Add(node_alias);

        SsSanSwNode node_vendorId = new SsSanSwNode("Vendor", SANSW_NODE_TYPE_SW_VENDOR, swNode, swNode, i);
        String vendorName = "";
        // Any vendor id not in this switch is shown as "SimSANs".
        switch (sw.m_vendorId)
        {
          case 24681:
            vendorName = "Brocade";
            break;
          case 3564:
            vendorName = "Cisco";
            break;
          case 49373:
            vendorName = "QLogic";
            break;
          default:
            vendorName = "SimSANs";
            break;
        }
        node_vendorId.m_itemValue = vendorName;
        node_vendorId.Text = node_vendorId.m_itemName + ": " + node_vendorId.m_itemValue;
        swNode.Nodes.Add(node_vendorId);

        SsSanSwNode node_addrBase = new SsSanSwNode("Address Base", SANSW_NODE_TYPE_SW_ADDR_BASE, swNode, swNode, i);
        // X6 gives six uppercase hex digits, zero padded, e.g. 0x10A00 shows as "010A00".
        node_addrBase.m_itemValue = sw.m_addrBase.ToString("X6");
        node_addrBase.Text = "Address Base: " + sw.m_addrBase.ToString("X6");
        swNode.Nodes.Add(node_addrBase);

        SsSanSwNode node_wwn = new SsSanSwNode("WWN", 40, swNode, swNode, i);
        node_wwn.m_itemValue = SsConst.ssWwnToString(sw.m_swWwn);
        node_wwn.Text = "WWN: " + SsConst.ssWwnToString(sw.m_swWwn);
        swNode.Nodes.Add(node_wwn);

        SsSanSwNode node_fcf_mac = new SsSanSwNode("FCF MAC", SANSW_NODE_TYPE_SW_FCF_MAC, swNode, swNode, i);
        node_fcf_mac.m_itemValue = SsConst.ssMacToString(sw.m_swMac);
        node_fcf_mac.Text = "FCF MAC: " + SsConst.ssMacToString(sw.m_swMac);
        swNode.Nodes.Add(node_fcf_mac);

        SsSanSwNode node_edtov = new SsSanSwNode("E_D_TOV", 3, swNode, swNode, i);
        node_edtov.m_itemValue = sw.m_edtov.ToString();
        node_edtov.Text = "E_D_TOV: " + sw.m_edtov.ToString();
        swNode.Nodes.Add(node_edtov);

        SsSanSwNode node_ratov = new SsSanSwNode("R_A_TOV", 4, swNode, swNode, i);
        node_ratov.m_itemValue = sw.m_ratov.ToString();
        node_ratov.Text = "R_A_TOV: " + sw.m_ratov.ToString();
        swNode.Nodes.Add(node_ratov);

        SsSanSwNode node_lcCnt = new SsSanSwNode("Linecard Count", 5, swNode, swNode, i);
        node_lcCnt.m_itemValue = "" + sw.m_swModCnt;
        node_lcCnt.Text = "Linecard Count: " + sw.m_swModCnt;
        swNode.Nodes.Add(node_lcCnt);

        SsSanSwNode node_lcPortCnt = new SsSanSwNode("Linecard Port Count", 6, swNode, swNode, i);
        node_lcPortCnt.m_itemValue = "" + sw.m_swModPortCnt;
        node_lcPortCnt.Text = "Linecard Port Count: " + sw.m_swModPortCnt;
        swNode.Nodes.Add(node_lcPortCnt);

        /*
         * Config node is not designed to contain the FCoE LC designations 
         * so show it as a string of 1 or 0 with the left most array element
         * as MSB ie, "11000000" means that LCs 7 and 6 are FCoE LCs, the
         * remaining LCs here are FC LCs
         */

        String fcoeBits = "";
        // Builds an 8 character string from index 7 down to 0, taken by position in m_mods.
        // Positions past the module count are "0". For example, 3 modules with only index 2 FCoE
        // gives "00000100".
        for (int j = 7; j >= 0; j--)
        {
          SsSanSwMod module = null;
          if (j >= sw.m_mods.Count)
          {
            //empty module placeholder, value = 0
            fcoeBits += "0";
            continue;
          }
          
          module = (SsSanSwMod) sw.m_mods[j];
          if (module.m_isFcoe == 1) 
          {
            fcoeBits += "1";
          }
          else
          {
            fcoeBits += "0";
          }
        }


        SsSanSwNode node_fcoe_lc = new SsSanSwNode("FCoE LC Installed", SANSW_NODE_TYPE_SW_FCOE_LC, swNode, swNode, i);
        if (fcoeBits == "") { fcoeBits = "None"; }
        node_fcoe_lc.Text = "FCoE LC Installed: " + fcoeBits;
        node_fcoe_lc.m_itemValue = fcoeBits;
        m_writeLog("FCoE LC hex: " + SsConst.ssHexStringToUint(fcoeBits).ToString("X8"), 0);
        swNode.Nodes.Add(node_fcoe_lc);

        // The root is added to the tree only after all its children are attached.
        treeView_sanSw_swList.Nodes.Add(swNode);
      }
    }

    /// <summary>
    /// Load registered SAN SW data from saved data
    /// </summary> 
    /// <param name="loadEngHdr"></param>
    private void sanSwLoad_loadSanSwData(SsLoadSaveEngineInfoHeader loadEngHdr)
    {
      m_writeLog("Loading SAN Switch Data returned", 0);

      // The whole reload runs under m_sanSwAccessLock, which sanSwLoad_swListNodeSelected also
      // takes, so a selection cannot interleave with a half-replaced data set.
      m_sanSwAccessLock.WaitOne();
      // The mask clears only the bit worth 8 in m_outstdSaveFlags and keeps every other bit.
      m_outstdSaveFlags &= 0xFFFFFFF7;       //clear out outstanding saves after loading
      sanSwCommon_initSanSwGui();

      //load loaded Sans sw data
      m_sanSwData = loadEngHdr.m_switchData;

      //load the sw's MxLink table from the main mx link table
      sanSwConfig_rollbackSwMxLinkTable();      
      m_writeLog("SAN Switch MxLinkTable size: " + m_sanSwMxLinkTable.m_mxEntries.Count, 0);

      //keep a copy of these for edit purpose
      m_sanSwDataCopy = (SsSanFabric)m_sanSwData.Clone();

      //clear out previous undo copy
      m_sanSwUndoDataCopy = null;

      //list switches in the switch list box
      sanSwLoad_loadSanSwList(m_sanSwData);

      m_sanSwAccessLock.ReleaseMutex();
    }


    private void button_sanSw_loadConfig_Click(object sender, EventArgs e)
    {
      // Reuses the panel's general load handler, passing the sender and arguments through.
      button_ECP_Load_Click(sender, e);
    }

    #endregion

    #region SAN SW Engineer Control Panel UI GRAPHIC
    /// <summary>
    /// Associated with visual portion of SAN SW config panel
    /// </summary>
    /// <param name="swIdx"></param>
    private void sanSwLoad_showSanSwGraph(int swIdx)
    {
      // Matches on the switch's m_swIdx rather than list position, paints only the first match,
      // then stops. If no switch matches, nothing is painted.
      for (int i = 0; i < m_sanSwData.m_switches.Count; i++)
      {
        //1. get switch by index
        SsSanSw sw = (SsSanSw)m_sanSwData.m_switches[i];
        if (sw.m_swIdx == swIdx)
        {
          //expand mod list
          for (int j = 0; j < sw.m_mods.Count; j++)
          {
            SsSanSwMod mod = (SsSanSwMod)sw.m_mods[j];

            // The label is picked by the module's m_modIdx, so that index must refer to a line
            // card already built by sanSwLoad_initLineCard. FCoE modules show "FCoE" on the active
            // caption colour, and others show "FC" on yellow.
            Label lcTypeLbl = (Label)sanSwLcTypeArray[(int)mod.m_modIdx];
            if (mod.m_isFcoe == 1) 
            {
              lcTypeLbl.ForeColor = System.Drawing.Color.Black;
              lcTypeLbl.BackColor = System.Drawing.SystemColors.GradientActiveCaption; 
              lcTypeLbl.Text = "FCoE";
            }
            else
            {
              lcTypeLbl.ForeColor = System.Drawing.Color.Black;
              lcTypeLbl.BackColor = System.Drawing.Color.Yellow;
              lcTypeLbl.Text = "FC";
            }

            for (int k = 0; k < mod.m_ports.Count; k++)
            {
              SsSanSwModPort port = (SsSanSwModPort) mod.m_ports[k];
              // Example: module 1, port 3 gives physical id 67, which sanSwPortPhy2Gui maps to 97,
              // the second odd port panel of card 1.
              int phyId = (int)mod.m_modIdx * 64 + (int)port.m_portIdx;
              int guiId = sanSwPortPhy2Gui[phyId];
              Panel panel = (Panel)sanSwPortArray[guiId];
              sanSwCommon_showPortPanel(panel, port);
            }
          }
          break;
        }
      }
    }
    #endregion

    /// <summary>
    /// Under m_sanSwAccessLock, clears the selection fields and edit controls, then branches on
    /// node type. A type 1 root node selects the switch, hides the config item panel and paints its
    /// graph. Any other node records its type as the selected item, takes the switch index from a
    /// type 1 parent and is handed to sanSwConfig_swOrPortItemSelected. Button states are refreshed
    /// last.
    /// </summary>
    private void sanSwLoad_swListNodeSelected(SsSanSwNode theNode)
    {
      MethodBase mb = MethodInfo.GetCurrentMethod();
      String methodName = "(" + mb.Name + ") >> ";
      int nodeType = theNode.m_nodeType;
      // Records whether this thread holds the mutex, so the catch releases it only when owned;
      // releasing a Mutex not held throws ApplicationException.
      bool aquireFlg = false;
      try
      {
        m_sanSwAccessLock.WaitOne();
        aquireFlg = true;

        //clear previous value
        selectedSanSw = -1;
        selectedSanSwLc = -1;
        selectedSanSwLcPort = -1;
        selectedSanSwItem = 0;

        textBox_sanSw_lcCnt.Clear();
        textBox_sanSw_lcPortCnt.Clear();
        textBox_sanSw_cloneCnt.Clear();
        textBox_sanSw_itemName.Clear();
        textBox_sanSw_itemValue.Clear();
        listBox_sanSw_itemOptions.Items.Clear();

        label_sanSw_selectedSw.Text = "Selected Switch:";
        label_sanSw_selectedSwitch.Text = "SW:";
        label_sanSw_selectedLineCard.Text = "LC:";
        label_sanSw_selectedPort.Text = "Port:";

        treeView_sanSw_portSettings.Nodes.Clear();

        switch (nodeType)
        { 
          case 1:   //sanswitch
            //clear lc/port panel
            sanSwCommon_resetSanSwPortArrayGui();

            //show all the children
            theNode.ExpandAll();

            selectedSanSw = theNode.m_sanSwIdx;

            label_sanSw_selectedSw.Text = "Selected Switch: switch[" + selectedSanSw + "]";
            label_sanSw_selectedSwitch.Text = "SW:" + selectedSanSw;

            if (panel_sanSw_configItem.Visible) { panel_sanSw_configItem.Visible = false; }

            //show the sw info in the Gig
            sanSwLoad_showSanSwGraph(theNode.m_sanSwIdx);
            break;
          default:
            // Only a child whose parent is a switch root selects that switch; a node with no
            // parent or another parent type leaves selectedSanSw at -1.
            sanSwCommon_resetSanSwPortArrayGui();
            selectedSanSwItem = nodeType;
            if (theNode.m_parentNode != null)
            {
              if (theNode.m_parentNode.m_nodeType == 1)
              {
                SsSanSwNode sw = (SsSanSwNode)theNode.m_parentNode;
                selectedSanSw = sw.m_sanSwIdx;
                label_sanSw_selectedSw.Text = "Selected Switch: switch[" + selectedSanSw + "]";
                label_sanSw_selectedSwitch.Text = "SW:" + selectedSanSw;
              }
            }

            sanSwConfig_swOrPortItemSelected(theNode);
            break;
        }

        //after each selction enable/disable appropriate controls
        sanSwConfig_enableDisableCurrentConfButtons();

        m_sanSwAccessLock.ReleaseMutex();
        aquireFlg = false;
      }
      catch (Exception e)
      {
        // The exception is logged with the method name and not rethrown, so the caller carries on.
        if (aquireFlg)
        {
          //clean up mutext 
          m_sanSwAccessLock.ReleaseMutex(); 
        }
        m_writeLog(methodName + e.Message, 0); 
      }
    }

    /// <summary>
    /// Override the MouseClick on the sanSwData treeview 
    /// to maintain the node highlight of each selected node
    /// without them being unselected on the Hideflag = false
    /// </summary>
    private void treeView_sanSw_swList_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
    {
      // Clicking the already highlighted node does nothing, which keeps its highlight and avoids
      // re-running the selection logic. The tree itself selects its first node when it takes the
      // focus, so its SelectedNode does not tell whether the click was handled.
      if (prevSelectedSanSwNode != null)
        if (prevSelectedSanSwNode == e.Node)
          return; 

      //clear existing selections
      if (prevSelectedSanSwNode != null)
      {
        // Returns the previous node to the normal window colours and a regular font.
        prevSelectedSanSwNode.ForeColor = SystemColors.WindowText;
        prevSelectedSanSwNode.BackColor = SystemColors.Window;
        prevSelectedSanSwNode.NodeFont = new Font("Courier New", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
      }

      //update treeView_nodelist's selected node
      treeView_sanSw_swList.SelectedNode = e.Node;
            
      if (e.Node == null) { return; }

      SsSanSwNode theNode = (SsSanSwNode)e.Node;
      // Kept so the next click or key release can undo this highlight and spot a repeat click.
      prevSelectedSanSwNode = theNode;

      theNode.ForeColor = System.Drawing.Color.Blue;
      theNode.BackColor = System.Drawing.Color.Yellow;
      theNode.NodeFont = new Font("Courier New", 8.25F, FontStyle.Bold | FontStyle.Italic, GraphicsUnit.Point, ((byte)(0)));

      sanSwLoad_swListNodeSelected(theNode);

      return;
    }

    /// <summary>
    /// Applies the tree's own current selection after a key press, such as arrow navigation, with
    /// the same highlight and selection steps as a click. There is no same-node check here, so a
    /// key release re-runs the selection even when the node is unchanged.
    /// </summary>
    private void treeView_sanSw_swList_KeyUp(object sender, KeyEventArgs e)
    {
      //if no node is currently selected then skip this operation
      if (treeView_sanSw_swList.SelectedNode == null) { return; }

      //clear existing selections
      if (prevSelectedSanSwNode != null)
      {
        prevSelectedSanSwNode.ForeColor = SystemColors.WindowText;
        prevSelectedSanSwNode.BackColor = SystemColors.Window;
        prevSelectedSanSwNode.NodeFont = new Font("Courier New", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
      }

      SsSanSwNode theNode = (SsSanSwNode)treeView_sanSw_swList.SelectedNode;
      prevSelectedSanSwNode = theNode;

      theNode.ForeColor = System.Drawing.Color.Blue;
      theNode.BackColor = System.Drawing.Color.Yellow;
      theNode.NodeFont = new Font("Courier New", 8.25F, FontStyle.Bold | FontStyle.Italic, GraphicsUnit.Point, ((byte)(0)));

      sanSwLoad_swListNodeSelected(theNode);
    }
  }
}
