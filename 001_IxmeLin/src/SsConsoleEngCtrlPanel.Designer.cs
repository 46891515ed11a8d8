namespace IxmeLin
{
    public partial class SsConsoleEngCtrlPanel : System.Windows.Forms.Form
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Windows.Forms.TreeNode treeNode1 = new System.Windows.Forms.TreeNode("Default Zone");
            System.Windows.Forms.TreeNode treeNode2 = new System.Windows.Forms.TreeNode("Default Zone Set", new System.Windows.Forms.TreeNode[] {
            treeNode1});
            this.tabControlEngCtrlPanel = new System.Windows.Forms.TabControl();
            this.tabPage_ECP = new System.Windows.Forms.TabPage();
            this.groupBox_ECP_engState = new System.Windows.Forms.GroupBox();
            this.textBox_ECP_engState = new System.Windows.Forms.TextBox();
            this.groupBox_ECP_owner = new System.Windows.Forms.GroupBox();
            this.textBox_ECP_owner = new System.Windows.Forms.TextBox();
            this.groupBox_ECP_engCtrl = new System.Windows.Forms.GroupBox();
            this.button_ECP_Lock = new System.Windows.Forms.Button();
            this.button_ECP_Unlock = new System.Windows.Forms.Button();
            this.button_ECP_Load = new System.Windows.Forms.Button();
            this.button_ECP_Run = new System.Windows.Forms.Button();
            this.button_ECP_Pause = new System.Windows.Forms.Button();
            this.button_ECP_Stop = new System.Windows.Forms.Button();
            this.button_ECP_checkPending = new System.Windows.Forms.Button();
            this.groupBox_ECP_backupConfig = new System.Windows.Forms.GroupBox();
            this.comboBox_ECP_backupConfigList = new System.Windows.Forms.ComboBox();
            this.button_ECP_refreshBackupConfigList = new System.Windows.Forms.Button();
            this.button_ECP_useSelectedBackupConfig = new System.Windows.Forms.Button();
            this.textBox_ECP_saveBackupConfig = new System.Windows.Forms.TextBox();
            this.button_ECP_saveBacupConfig = new System.Windows.Forms.Button();
            this.groupBox_ECP_messages = new System.Windows.Forms.GroupBox();
            this.richTextBox_ECP_Messages = new System.Windows.Forms.RichTextBox();
            this.tabPage_node = new System.Windows.Forms.TabPage();
            this.groupBox_node_nodeList = new System.Windows.Forms.GroupBox();
            this.treeView_node_nodeList = new System.Windows.Forms.TreeView();
            this.groupBox_node_attrList = new System.Windows.Forms.GroupBox();
            this.treeView_node_attrList = new System.Windows.Forms.TreeView();
            this.button_node_loadConfig = new System.Windows.Forms.Button();
            this.label_node_selectedNode = new System.Windows.Forms.Label();
            this.groupBox_node_conf = new System.Windows.Forms.GroupBox();
            this.button_node_confOn = new System.Windows.Forms.Button();
            this.button_node_confOff = new System.Windows.Forms.Button();
            this.label_node_confOnOff = new System.Windows.Forms.Label();
            this.groupBox_node_addNode = new System.Windows.Forms.GroupBox();
            this.comboBox_node_addNode = new System.Windows.Forms.ComboBox();
            this.textBox_node_adaptCnt = new System.Windows.Forms.TextBox();
            this.textBox_node_adaptPortCnt = new System.Windows.Forms.TextBox();
            this.button_node_addNode = new System.Windows.Forms.Button();
            this.groupBox_node_nodeOp = new System.Windows.Forms.GroupBox();
            this.textBox_node_cloneCnt = new System.Windows.Forms.TextBox();
            this.button_node_cloneNode = new System.Windows.Forms.Button();
            this.button_node_delNode = new System.Windows.Forms.Button();
            this.button_node_undo = new System.Windows.Forms.Button();
            this.button_node_powerOn = new System.Windows.Forms.Button();
            this.button_node_powerOff = new System.Windows.Forms.Button();
            this.groupBox_node_commit = new System.Windows.Forms.GroupBox();
            this.button_node_commitChanges = new System.Windows.Forms.Button();
            this.button_node_cancelChanges = new System.Windows.Forms.Button();
            this.checkBox_node_forceSaving = new System.Windows.Forms.CheckBox();
            this.panel_node_configItem = new System.Windows.Forms.Panel();
            this.textBox_node_itemName = new System.Windows.Forms.TextBox();
            this.textBox_node_itemValue = new System.Windows.Forms.TextBox();
            this.listBox_node_itemOptions = new System.Windows.Forms.ListBox();
            this.button_node_addItem = new System.Windows.Forms.Button();
            this.button_node_delItem = new System.Windows.Forms.Button();
            this.button_node_setItem = new System.Windows.Forms.Button();
            this.button_node_undoItem = new System.Windows.Forms.Button();
            this.button_node_closeConfigPanel = new System.Windows.Forms.Button();
            this.tabPage_sanSw = new System.Windows.Forms.TabPage();
            this.groupBox_sanSw_swList = new System.Windows.Forms.GroupBox();
            this.treeView_sanSw_swList = new System.Windows.Forms.TreeView();
            this.groupBox_sanSw_portSettings = new System.Windows.Forms.GroupBox();
            this.treeView_sanSw_portSettings = new System.Windows.Forms.TreeView();
            this.groupBox_sanSw_lineCards = new System.Windows.Forms.GroupBox();
            this.label_sanSw_selectedSwitch = new System.Windows.Forms.Label();
            this.label_sanSw_selectedLineCard = new System.Windows.Forms.Label();
            this.label_sanSw_selectedPort = new System.Windows.Forms.Label();
            this.panel_sanSw_lc0 = new System.Windows.Forms.Panel();
            this.panel_sanSw_lc1 = new System.Windows.Forms.Panel();
            this.panel_sanSw_lc2 = new System.Windows.Forms.Panel();
            this.panel_sanSw_lc3 = new System.Windows.Forms.Panel();
            this.panel_sanSw_lc4 = new System.Windows.Forms.Panel();
            this.panel_sanSw_lc5 = new System.Windows.Forms.Panel();
            this.panel_sanSw_lc6 = new System.Windows.Forms.Panel();
            this.panel_sanSw_lc7 = new System.Windows.Forms.Panel();
            this.groupBox_sanSw_portOp = new System.Windows.Forms.GroupBox();
            this.button_sanSw_enablePort = new System.Windows.Forms.Button();
            this.button_sanSw_disablePort = new System.Windows.Forms.Button();
            this.button_sanSw_cablePull = new System.Windows.Forms.Button();
            this.button_sanSw_undoPortEnableAndCable = new System.Windows.Forms.Button();
            this.panel_sanSw_configItem = new System.Windows.Forms.Panel();
            this.textBox_sanSw_itemName = new System.Windows.Forms.TextBox();
            this.textBox_sanSw_itemValue = new System.Windows.Forms.TextBox();
            this.listBox_sanSw_itemOptions = new System.Windows.Forms.ListBox();
            this.button_sanSw_addItem = new System.Windows.Forms.Button();
            this.button_sanSw_delItem = new System.Windows.Forms.Button();
            this.button_sanSw_setItem = new System.Windows.Forms.Button();
            this.button_sanSw_undoItem = new System.Windows.Forms.Button();
            this.button_sanSw_closeConfigPanel = new System.Windows.Forms.Button();
            this.button_sanSw_loadConfig = new System.Windows.Forms.Button();
            this.label_sanSw_selectedSw = new System.Windows.Forms.Label();
            this.groupBox_sanSw_conf = new System.Windows.Forms.GroupBox();
            this.button_sanSw_confOn = new System.Windows.Forms.Button();
            this.button_sanSw_confOff = new System.Windows.Forms.Button();
            this.label_sanSw_confOnOff = new System.Windows.Forms.Label();
            this.groupBox_sanSw_addSw = new System.Windows.Forms.GroupBox();
            this.textBox_sanSw_lcCnt = new System.Windows.Forms.TextBox();
            this.textBox_sanSw_lcPortCnt = new System.Windows.Forms.TextBox();
            this.button_sanSw_addSw = new System.Windows.Forms.Button();
            this.groupBox_sanSw_swOp = new System.Windows.Forms.GroupBox();
            this.textBox_sanSw_cloneCnt = new System.Windows.Forms.TextBox();
            this.button_sanSw_cloneSw = new System.Windows.Forms.Button();
            this.button_sanSw_delSw = new System.Windows.Forms.Button();
            this.button_sanSw_undoSwOp = new System.Windows.Forms.Button();
            this.button_sanSw_powerOn = new System.Windows.Forms.Button();
            this.button_sanSw_powerOff = new System.Windows.Forms.Button();
            this.groupBox_sanSw_commit = new System.Windows.Forms.GroupBox();
            this.button_sanSw_commitChanges = new System.Windows.Forms.Button();
            this.button_sanSw_cancelChanges = new System.Windows.Forms.Button();
            this.tabPage_vsan = new System.Windows.Forms.TabPage();
            this.groupBox_vsan_list = new System.Windows.Forms.GroupBox();
            this.treeView_vsan = new System.Windows.Forms.TreeView();
            this.groupBox_vsan_addVsan = new System.Windows.Forms.GroupBox();
            this.textBox_vsanId = new System.Windows.Forms.TextBox();
            this.textBox_vlanId = new System.Windows.Forms.TextBox();
            this.button_addNewVsan = new System.Windows.Forms.Button();
            this.button_removeVsan = new System.Windows.Forms.Button();
            this.button_enableVsan = new System.Windows.Forms.Button();
            this.button_disableVsan = new System.Windows.Forms.Button();
            this.groupBox_vsan_lineCards = new System.Windows.Forms.GroupBox();
            this.panel_vsanSw_lc0 = new System.Windows.Forms.Panel();
            this.textBox_vsanSwLc0 = new System.Windows.Forms.TextBox();
            this.button_vsanSwLc0_add = new System.Windows.Forms.Button();
            this.button_vsanSwLc0_remove = new System.Windows.Forms.Button();
            this.panel_vsanSw_lc1 = new System.Windows.Forms.Panel();
            this.textBox_vsanSwLc1 = new System.Windows.Forms.TextBox();
            this.button_vsanSwLc1_add = new System.Windows.Forms.Button();
            this.button_vsanSwLc1_remove = new System.Windows.Forms.Button();
            this.panel_vsanSw_lc2 = new System.Windows.Forms.Panel();
            this.textBox_vsanSwLc2 = new System.Windows.Forms.TextBox();
            this.button_vsanSwLc2_add = new System.Windows.Forms.Button();
            this.button_vsanSwLc2_remove = new System.Windows.Forms.Button();
            this.panel_vsanSw_lc3 = new System.Windows.Forms.Panel();
            this.textBox_vsanSwLc3 = new System.Windows.Forms.TextBox();
            this.button_vsanSwLc3_add = new System.Windows.Forms.Button();
            this.button_vsanSwLc3_remove = new System.Windows.Forms.Button();
            this.panel_vsanSw_lc4 = new System.Windows.Forms.Panel();
            this.textBox_vsanSwLc4 = new System.Windows.Forms.TextBox();
            this.button_vsanSwLc4_add = new System.Windows.Forms.Button();
            this.button_vsanSwLc4_remove = new System.Windows.Forms.Button();
            this.panel_vsanSw_lc5 = new System.Windows.Forms.Panel();
            this.textBox_vsanSwLc5 = new System.Windows.Forms.TextBox();
            this.button_vsanSwLc5_add = new System.Windows.Forms.Button();
            this.button_vsanSwLc5_remove = new System.Windows.Forms.Button();
            this.panel_vsanSw_lc6 = new System.Windows.Forms.Panel();
            this.textBox_vsanSwLc6 = new System.Windows.Forms.TextBox();
            this.button_vsanSwLc6_add = new System.Windows.Forms.Button();
            this.button_vsanSwLc6_remove = new System.Windows.Forms.Button();
            this.panel_vsanSw_lc7 = new System.Windows.Forms.Panel();
            this.textBox_vsanSwLc7 = new System.Windows.Forms.TextBox();
            this.button_vsanSwLc7_add = new System.Windows.Forms.Button();
            this.button_vsanSwLc7_remove = new System.Windows.Forms.Button();
            this.groupBox_vsanSw_port = new System.Windows.Forms.GroupBox();
            this.button_vsanSw_addPort = new System.Windows.Forms.Button();
            this.button_vsanSw_removePort = new System.Windows.Forms.Button();
            this.textBox_vsanSw_domainId = new System.Windows.Forms.TextBox();
            this.button_vsanSw_setDomainId = new System.Windows.Forms.Button();
            this.button_load_engVsan = new System.Windows.Forms.Button();
            this.groupBox_vsan_conf = new System.Windows.Forms.GroupBox();
            this.button_vsan_confOn = new System.Windows.Forms.Button();
            this.button_vsan_confOff = new System.Windows.Forms.Button();
            this.label_vsanConfOnOff = new System.Windows.Forms.Label();
            this.checkBox_vsan_forceSave = new System.Windows.Forms.CheckBox();
            this.groupBox_vsan_commit = new System.Windows.Forms.GroupBox();
            this.button_vsan_commitChanges = new System.Windows.Forms.Button();
            this.button_vsan_cancelChanges = new System.Windows.Forms.Button();
            this.tabPage_zoning = new System.Windows.Forms.TabPage();
            this.groupBox_zone_zoneSetList = new System.Windows.Forms.GroupBox();
            this.treeView_zone_zoneSetList = new System.Windows.Forms.TreeView();
            this.groupBox_zone_zoneMem = new System.Windows.Forms.GroupBox();
            this.treeView_zone_zoneMem = new System.Windows.Forms.TreeView();
            this.tabPage_sns = new System.Windows.Forms.TabPage();
            this.groupBox_sns_vsan = new System.Windows.Forms.GroupBox();
            this.comboBox_sns_vsanList = new System.Windows.Forms.ComboBox();
            this.button_sns_refresh = new System.Windows.Forms.Button();
            this.label_sns_vsanVlanSelected = new System.Windows.Forms.Label();
            this.dataGridView_sns_nodeList = new System.Windows.Forms.DataGridView();
            this.column_sns_idx = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.column_sns_switch = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.column_sns_domain = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.column_sns_phyPort = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.column_sns_portId = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.column_sns_npivPhy = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.column_sns_tgtInit = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.column_sns_fc4 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.column_sns_wwpn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.column_sns_wwnn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.column_sns_mac = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.column_sns_fabWwn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.column_sns_symName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.tabPage_trace = new System.Windows.Forms.TabPage();
            this.groupBox_trace_ctrl = new System.Windows.Forms.GroupBox();
            this.comboBox_trace_entityType = new System.Windows.Forms.ComboBox();
            this.comboBox_trace_port = new System.Windows.Forms.ComboBox();
            this.textBox_trace_frequence = new System.Windows.Forms.TextBox();
            this.button_trace_startStop = new System.Windows.Forms.Button();
            this.button_trace_load = new System.Windows.Forms.Button();
            this.button_trace_save = new System.Windows.Forms.Button();
            this.button_trace_saveWireshark = new System.Windows.Forms.Button();
            this.groupBox_trace_entry = new System.Windows.Forms.GroupBox();
            this.treeView_trace_entry = new System.Windows.Forms.TreeView();
            this.groupBox_trace_detail = new System.Windows.Forms.GroupBox();
            this.treeView_trace_detail = new System.Windows.Forms.TreeView();
            this.groupBox_trace_data = new System.Windows.Forms.GroupBox();
            this.richTextBox_trace_index = new System.Windows.Forms.RichTextBox();
            this.richTextBox_trace_hex = new System.Windows.Forms.RichTextBox();
            this.richTextBox_trace_ascii = new System.Windows.Forms.RichTextBox();
            this.tabPage_ioStats = new System.Windows.Forms.TabPage();
            this.groupBox_node_ioStats = new System.Windows.Forms.GroupBox();
            this.treeView_node_ioStats = new System.Windows.Forms.TreeView();
            this.groupBox_node_ioStats_ctrl = new System.Windows.Forms.GroupBox();
            this.button_node_ioStats_load = new System.Windows.Forms.Button();
            this.textBox_node_ioStats_autoRefresh = new System.Windows.Forms.TextBox();
            this.checkBox_node_ioStats_autoRefresh = new System.Windows.Forms.CheckBox();
            this.button_node_ioStats_openXyPlot = new System.Windows.Forms.Button();
            this.groupBox_node_ioStats_ioType = new System.Windows.Forms.GroupBox();
            this.radioButton_node_ioStats_allIo = new System.Windows.Forms.RadioButton();
            this.radioButton_node_ioStats_readIo = new System.Windows.Forms.RadioButton();
            this.radioButton_node_ioStats_writeIo = new System.Windows.Forms.RadioButton();
            this.groupBox_node_ioStats_iops = new System.Windows.Forms.GroupBox();
            this.textBox_node_ioStats_iops = new System.Windows.Forms.TextBox();
            this.groupBox_node_ioStats_thruput = new System.Windows.Forms.GroupBox();
            this.textBox_node_ioStats_thruput = new System.Windows.Forms.TextBox();
            this.groupBox_node_ioStats_resp = new System.Windows.Forms.GroupBox();
            this.textBox_node_ioStats_resp = new System.Windows.Forms.TextBox();
            this.groupBox_node_ioStats_simtime = new System.Windows.Forms.GroupBox();
            this.textBox_node_ioStats_simtime = new System.Windows.Forms.TextBox();
            this.panel_node_xyPlot = new System.Windows.Forms.Panel();
            System.Windows.Forms.DataVisualization.Charting.ChartArea chartArea1 = new System.Windows.Forms.DataVisualization.Charting.ChartArea();
            System.Windows.Forms.DataVisualization.Charting.Series series1 = new System.Windows.Forms.DataVisualization.Charting.Series();
            System.Windows.Forms.DataVisualization.Charting.Title title1 = new System.Windows.Forms.DataVisualization.Charting.Title();
            this.chart1 = new System.Windows.Forms.DataVisualization.Charting.Chart();
            this.button_node_closeXyPlot = new System.Windows.Forms.Button();
            this.contextMenuStrip_node_nlItems = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.contextMenuStrip_node_alItems = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.toolStripMenuItem_iOGeneratorAddNewOne = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem_ioGeneratorRoot = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem_ioGenEnable = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem_ioGenDisable = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem_ioGenAttrTgtLun = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripComboBox_ioGenAttrTgtLun = new System.Windows.Forms.ToolStripComboBox();
            this.toolStripMenuItem_ioGenAttrOutstd = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripTextBox_ioGenAttrOutstd = new System.Windows.Forms.ToolStripTextBox();
            this.toolStripMenuItem_ioGenAttrReqSize = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripTextBox_ioGenAttrReqSize = new System.Windows.Forms.ToolStripTextBox();
            this.toolStripMenuItem_ioGenAttrReqUnit = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripComboBox_ioGenAttrReqUnit = new System.Windows.Forms.ToolStripComboBox();
            this.toolStripMenuItem_ioGenAttrRdRatio = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripComboBox_ioGenAttrRdRatio = new System.Windows.Forms.ToolStripComboBox();
            this.toolStripMenuItem_ioGenAttrSeqRatio = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripComboBox_ioGenAttrSeqRatio = new System.Windows.Forms.ToolStripComboBox();
            this.toolStripMenuItem_ioGenCommitAttrChanges = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem_scsiDevicesScanDevicesFastCommit = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem_scsiQueueDepth = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripComboBox_scsiQueDepth = new System.Windows.Forms.ToolStripComboBox();
            this.toolStripMenuItem_logicalUnitsAddNewLun = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem_tgtLunRoot = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem_tgtLunCap = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripTextBox_tgtLunCap = new System.Windows.Forms.ToolStripTextBox();
            this.toolStripMenuItem_tgtLunBlockSize = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem_tgtLunDevType = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem_tgtLunInqStr = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem_tgtLunCommitAttrChanges = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem_clientHostsAddNewClient = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem_clientHostRoot = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem_clientHostAddInit = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripComboBox_clientHostAddInit = new System.Windows.Forms.ToolStripComboBox();
            this.toolStripMenuItem_clientHostAddTgt = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripComboBox_clientHostAddTgt = new System.Windows.Forms.ToolStripComboBox();
            this.toolStripMenuItem_clientHostAssignNewLun = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripComboBox_clientHostAssignNewLun = new System.Windows.Forms.ToolStripComboBox();
            this.toolStripMenuItem_nodeOffline_entityAlias = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripTextBox_nodeOffline_entityAlias = new System.Windows.Forms.ToolStripTextBox();
            this.toolStripMenuItem_nodeOffline_entityAlias_set = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem_nodeOffline_adaptVendor = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripComboBox_nodeOffline_adaptVendor = new System.Windows.Forms.ToolStripComboBox();
            this.toolStripMenuItem_nodeOffline_adaptCnt = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripComboBox_nodeOffline_adaptCnt = new System.Windows.Forms.ToolStripComboBox();
            this.toolStripMenuItem_nodeOffline_adaptPortCnt = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripComboBox_nodeOffline_adaptPortCnt = new System.Windows.Forms.ToolStripComboBox();
            this.toolStripMenuItem_nodeOffline_entityCpuCnt = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripComboBox_nodeOffline_entityCpuCnt = new System.Windows.Forms.ToolStripComboBox();
            this.toolStripMenuItem_nodeOffline_entityCpuModel = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripComboBox_nodeOffline_entityCpuModel = new System.Windows.Forms.ToolStripComboBox();
            this.toolStripMenuItem_nodeOffline_adaptFcoe = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem_nodeOffline_adaptFcoeEnable = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem_nodeOffline_adaptFcoeDisable = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem_nodeOffline_feibCpuCnt = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripComboBox_nodeOffline_feibCpuCnt = new System.Windows.Forms.ToolStripComboBox();
            this.toolStripMenuItem_nodeOffline_feibCpuModel = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripComboBox_nodeOffline_feibCpuModel = new System.Windows.Forms.ToolStripComboBox();
            this.toolStripMenuItem_nodeOffline_removeIoGen = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem_nodeOffline_removeTgtLun = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem_nodeOffline_removeClient = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem_nodeOffline_setBackendActive = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem_nodeOffline_undoLastNodeItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem_nodeOffline_dataRate = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripComboBox_nodeOffline_dataRate = new System.Windows.Forms.ToolStripComboBox();
            this.toolStripMenuItem_nodeOffline_topo = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem_nodeOffline_rxBuf = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripComboBox_nodeOffline_rxBuf = new System.Windows.Forms.ToolStripComboBox();
            this.toolStripMenuItem_nodeOffline_exchCnt = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripComboBox_nodeOffline_exchCnt = new System.Windows.Forms.ToolStripComboBox();
            this.toolStripMenuItem_nodeOffline_sfp = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripComboBox_nodeOffline_sfp = new System.Windows.Forms.ToolStripComboBox();
            this.toolStripMenuItem_nodeOffline_addNpiv = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem_nodeOffline_removeNpiv = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem_nodeOffline_removeClientInit = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem_nodeOffline_removeClientTgt = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem_nodeOffline_removeClientLun = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem_nodeOffline_backendDist = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripComboBox_nodeOffline_backendDist = new System.Windows.Forms.ToolStripComboBox();
            this.toolStripMenuItem_nodeOffline_backendResp = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripTextBox_nodeOffline_backendResp = new System.Windows.Forms.ToolStripTextBox();
            this.toolStripMenuItem_nodeOffline_setBackendResp = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem_nodeOffline_undoLastAttrItem = new System.Windows.Forms.ToolStripMenuItem();
            this.tabControlEngCtrlPanel.SuspendLayout();
            this.tabPage_ECP.SuspendLayout();
            this.groupBox_ECP_engState.SuspendLayout();
            this.groupBox_ECP_owner.SuspendLayout();
            this.groupBox_ECP_engCtrl.SuspendLayout();
            this.groupBox_ECP_backupConfig.SuspendLayout();
            this.groupBox_ECP_messages.SuspendLayout();
            this.tabPage_node.SuspendLayout();
            this.groupBox_node_nodeList.SuspendLayout();
            this.groupBox_node_attrList.SuspendLayout();
            this.groupBox_node_conf.SuspendLayout();
            this.groupBox_node_addNode.SuspendLayout();
            this.groupBox_node_nodeOp.SuspendLayout();
            this.groupBox_node_commit.SuspendLayout();
            this.panel_node_configItem.SuspendLayout();
            this.tabPage_sanSw.SuspendLayout();
            this.groupBox_sanSw_swList.SuspendLayout();
            this.groupBox_sanSw_portSettings.SuspendLayout();
            this.groupBox_sanSw_lineCards.SuspendLayout();
            this.panel_sanSw_lc0.SuspendLayout();
            this.panel_sanSw_lc1.SuspendLayout();
            this.panel_sanSw_lc2.SuspendLayout();
            this.panel_sanSw_lc3.SuspendLayout();
            this.panel_sanSw_lc4.SuspendLayout();
            this.panel_sanSw_lc5.SuspendLayout();
            this.panel_sanSw_lc6.SuspendLayout();
            this.panel_sanSw_lc7.SuspendLayout();
            this.groupBox_sanSw_portOp.SuspendLayout();
            this.panel_sanSw_configItem.SuspendLayout();
            this.groupBox_sanSw_conf.SuspendLayout();
            this.groupBox_sanSw_addSw.SuspendLayout();
            this.groupBox_sanSw_swOp.SuspendLayout();
            this.groupBox_sanSw_commit.SuspendLayout();
            this.tabPage_vsan.SuspendLayout();
            this.groupBox_vsan_list.SuspendLayout();
            this.groupBox_vsan_addVsan.SuspendLayout();
            this.groupBox_vsan_lineCards.SuspendLayout();
            this.panel_vsanSw_lc0.SuspendLayout();
            this.panel_vsanSw_lc1.SuspendLayout();
            this.panel_vsanSw_lc2.SuspendLayout();
            this.panel_vsanSw_lc3.SuspendLayout();
            this.panel_vsanSw_lc4.SuspendLayout();
            this.panel_vsanSw_lc5.SuspendLayout();
            this.panel_vsanSw_lc6.SuspendLayout();
            this.panel_vsanSw_lc7.SuspendLayout();
            this.groupBox_vsanSw_port.SuspendLayout();
            this.groupBox_vsan_conf.SuspendLayout();
            this.groupBox_vsan_commit.SuspendLayout();
            this.tabPage_zoning.SuspendLayout();
            this.groupBox_zone_zoneSetList.SuspendLayout();
            this.groupBox_zone_zoneMem.SuspendLayout();
            this.tabPage_sns.SuspendLayout();
            this.groupBox_sns_vsan.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView_sns_nodeList)).BeginInit();
            this.tabPage_trace.SuspendLayout();
            this.groupBox_trace_ctrl.SuspendLayout();
            this.groupBox_trace_entry.SuspendLayout();
            this.groupBox_trace_detail.SuspendLayout();
            this.groupBox_trace_data.SuspendLayout();
            this.tabPage_ioStats.SuspendLayout();
            this.groupBox_node_ioStats.SuspendLayout();
            this.groupBox_node_ioStats_ctrl.SuspendLayout();
            this.groupBox_node_ioStats_ioType.SuspendLayout();
            this.groupBox_node_ioStats_iops.SuspendLayout();
            this.groupBox_node_ioStats_thruput.SuspendLayout();
            this.groupBox_node_ioStats_resp.SuspendLayout();
            this.groupBox_node_ioStats_simtime.SuspendLayout();
            this.panel_node_xyPlot.SuspendLayout();
            this.contextMenuStrip_node_nlItems.SuspendLayout();
            this.contextMenuStrip_node_alItems.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.chart1)).BeginInit();
            this.SuspendLayout();
            // 
            // tabControlEngCtrlPanel
            // 
            this.tabControlEngCtrlPanel.Controls.Add(this.tabPage_ECP);
            this.tabControlEngCtrlPanel.Controls.Add(this.tabPage_node);
            this.tabControlEngCtrlPanel.Controls.Add(this.tabPage_sanSw);
            this.tabControlEngCtrlPanel.Controls.Add(this.tabPage_vsan);
            this.tabControlEngCtrlPanel.Controls.Add(this.tabPage_zoning);
            this.tabControlEngCtrlPanel.Controls.Add(this.tabPage_sns);
            this.tabControlEngCtrlPanel.Controls.Add(this.tabPage_trace);
            this.tabControlEngCtrlPanel.Controls.Add(this.tabPage_ioStats);
            this.tabControlEngCtrlPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControlEngCtrlPanel.Location = new System.Drawing.Point(0, 0);
            this.tabControlEngCtrlPanel.Name = "tabControlEngCtrlPanel";
            this.tabControlEngCtrlPanel.SelectedIndex = 0;
            this.tabControlEngCtrlPanel.Size = new System.Drawing.Size(1200, 800);
            this.tabControlEngCtrlPanel.TabIndex = 0;
            this.tabControlEngCtrlPanel.SelectedIndexChanged += new System.EventHandler(this.tabControlEngCtrlPanel_SelectedIndexChanged);
            // 
            // tabPage_ECP
            // 
            this.tabPage_ECP.Controls.Add(this.groupBox_ECP_engState);
            this.tabPage_ECP.Controls.Add(this.groupBox_ECP_owner);
            this.tabPage_ECP.Controls.Add(this.groupBox_ECP_engCtrl);
            this.tabPage_ECP.Controls.Add(this.groupBox_ECP_backupConfig);
            this.tabPage_ECP.Controls.Add(this.groupBox_ECP_messages);
            this.tabPage_ECP.Location = new System.Drawing.Point(4, 22);
            this.tabPage_ECP.Name = "tabPage_ECP";
            this.tabPage_ECP.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage_ECP.Size = new System.Drawing.Size(1192, 774);
            this.tabPage_ECP.TabIndex = 1;
            this.tabPage_ECP.Text = "Engine Control";
            this.tabPage_ECP.UseVisualStyleBackColor = true;
            // 
            // groupBox_ECP_engState
            // 
            this.groupBox_ECP_engState.Controls.Add(this.textBox_ECP_engState);
            this.groupBox_ECP_engState.Location = new System.Drawing.Point(8, 8);
            this.groupBox_ECP_engState.Name = "groupBox_ECP_engState";
            this.groupBox_ECP_engState.Size = new System.Drawing.Size(250, 52);
            this.groupBox_ECP_engState.TabIndex = 2;
            this.groupBox_ECP_engState.TabStop = false;
            this.groupBox_ECP_engState.Text = "Engine State";
            // 
            // textBox_ECP_engState
            // 
            this.textBox_ECP_engState.Location = new System.Drawing.Point(10, 20);
            this.textBox_ECP_engState.Name = "textBox_ECP_engState";
            this.textBox_ECP_engState.ReadOnly = true;
            this.textBox_ECP_engState.Size = new System.Drawing.Size(228, 20);
            this.textBox_ECP_engState.TabIndex = 3;
            // 
            // groupBox_ECP_owner
            // 
            this.groupBox_ECP_owner.Controls.Add(this.textBox_ECP_owner);
            this.groupBox_ECP_owner.Location = new System.Drawing.Point(266, 8);
            this.groupBox_ECP_owner.Name = "groupBox_ECP_owner";
            this.groupBox_ECP_owner.Size = new System.Drawing.Size(250, 52);
            this.groupBox_ECP_owner.TabIndex = 4;
            this.groupBox_ECP_owner.TabStop = false;
            this.groupBox_ECP_owner.Text = "Engine Owner";
            // 
            // textBox_ECP_owner
            // 
            this.textBox_ECP_owner.Location = new System.Drawing.Point(10, 20);
            this.textBox_ECP_owner.Name = "textBox_ECP_owner";
            this.textBox_ECP_owner.ReadOnly = true;
            this.textBox_ECP_owner.Size = new System.Drawing.Size(228, 20);
            this.textBox_ECP_owner.TabIndex = 5;
            // 
            // groupBox_ECP_engCtrl
            // 
            this.groupBox_ECP_engCtrl.Controls.Add(this.button_ECP_Lock);
            this.groupBox_ECP_engCtrl.Controls.Add(this.button_ECP_Unlock);
            this.groupBox_ECP_engCtrl.Controls.Add(this.button_ECP_Load);
            this.groupBox_ECP_engCtrl.Controls.Add(this.button_ECP_Run);
            this.groupBox_ECP_engCtrl.Controls.Add(this.button_ECP_Pause);
            this.groupBox_ECP_engCtrl.Controls.Add(this.button_ECP_Stop);
            this.groupBox_ECP_engCtrl.Controls.Add(this.button_ECP_checkPending);
            this.groupBox_ECP_engCtrl.Location = new System.Drawing.Point(8, 68);
            this.groupBox_ECP_engCtrl.Name = "groupBox_ECP_engCtrl";
            this.groupBox_ECP_engCtrl.Size = new System.Drawing.Size(1176, 56);
            this.groupBox_ECP_engCtrl.TabIndex = 6;
            this.groupBox_ECP_engCtrl.TabStop = false;
            this.groupBox_ECP_engCtrl.Text = "Engine Control";
            // 
            // button_ECP_Lock
            // 
            this.button_ECP_Lock.BackColor = System.Drawing.SystemColors.Control;
            this.button_ECP_Lock.Location = new System.Drawing.Point(10, 19);
            this.button_ECP_Lock.Name = "button_ECP_Lock";
            this.button_ECP_Lock.Size = new System.Drawing.Size(120, 25);
            this.button_ECP_Lock.TabIndex = 7;
            this.button_ECP_Lock.Text = "Lock Engine";
            this.button_ECP_Lock.UseVisualStyleBackColor = false;
            this.button_ECP_Lock.Click += new System.EventHandler(this.button_ECP_Lock_Click);
            // 
            // button_ECP_Unlock
            // 
            this.button_ECP_Unlock.BackColor = System.Drawing.SystemColors.Control;
            this.button_ECP_Unlock.Location = new System.Drawing.Point(136, 19);
            this.button_ECP_Unlock.Name = "button_ECP_Unlock";
            this.button_ECP_Unlock.Size = new System.Drawing.Size(120, 25);
            this.button_ECP_Unlock.TabIndex = 8;
            this.button_ECP_Unlock.Text = "Unlock Engine";
            this.button_ECP_Unlock.UseVisualStyleBackColor = false;
            this.button_ECP_Unlock.Click += new System.EventHandler(this.button_ECP_Unlock_Click);
            // 
            // button_ECP_Load
            // 
            this.button_ECP_Load.BackColor = System.Drawing.SystemColors.Control;
            this.button_ECP_Load.Location = new System.Drawing.Point(262, 19);
            this.button_ECP_Load.Name = "button_ECP_Load";
            this.button_ECP_Load.Size = new System.Drawing.Size(180, 25);
            this.button_ECP_Load.TabIndex = 9;
            this.button_ECP_Load.Text = "Load Engine Configurations";
            this.button_ECP_Load.UseVisualStyleBackColor = false;
            this.button_ECP_Load.Click += new System.EventHandler(this.button_ECP_Load_Click);
            // 
            // button_ECP_Run
            // 
            this.button_ECP_Run.BackColor = System.Drawing.SystemColors.Control;
            this.button_ECP_Run.Location = new System.Drawing.Point(448, 19);
            this.button_ECP_Run.Name = "button_ECP_Run";
            this.button_ECP_Run.Size = new System.Drawing.Size(120, 25);
            this.button_ECP_Run.TabIndex = 10;
            this.button_ECP_Run.Text = "Run Engine";
            this.button_ECP_Run.UseVisualStyleBackColor = false;
            this.button_ECP_Run.Click += new System.EventHandler(this.button_ECP_Run_Click);
            // 
            // button_ECP_Pause
            // 
            this.button_ECP_Pause.BackColor = System.Drawing.SystemColors.Control;
            this.button_ECP_Pause.Location = new System.Drawing.Point(574, 19);
            this.button_ECP_Pause.Name = "button_ECP_Pause";
            this.button_ECP_Pause.Size = new System.Drawing.Size(120, 25);
            this.button_ECP_Pause.TabIndex = 11;
            this.button_ECP_Pause.Text = "Pause Engine";
            this.button_ECP_Pause.UseVisualStyleBackColor = false;
            this.button_ECP_Pause.Click += new System.EventHandler(this.button_ECP_Pause_Click);
            // 
            // button_ECP_Stop
            // 
            this.button_ECP_Stop.BackColor = System.Drawing.SystemColors.Control;
            this.button_ECP_Stop.Location = new System.Drawing.Point(700, 19);
            this.button_ECP_Stop.Name = "button_ECP_Stop";
            this.button_ECP_Stop.Size = new System.Drawing.Size(120, 25);
            this.button_ECP_Stop.TabIndex = 12;
            this.button_ECP_Stop.Text = "Stop Engine";
            this.button_ECP_Stop.UseVisualStyleBackColor = false;
            this.button_ECP_Stop.Click += new System.EventHandler(this.button_ECP_Stop_Click);
            // 
            // button_ECP_checkPending
            // 
            this.button_ECP_checkPending.Location = new System.Drawing.Point(826, 19);
            this.button_ECP_checkPending.Name = "button_ECP_checkPending";
            this.button_ECP_checkPending.Size = new System.Drawing.Size(180, 25);
            this.button_ECP_checkPending.TabIndex = 13;
            this.button_ECP_checkPending.Text = "Check Pending Changes";
            this.button_ECP_checkPending.Click += new System.EventHandler(this.button_ECP_checkPending_Click);
            // 
            // groupBox_ECP_backupConfig
            // 
            this.groupBox_ECP_backupConfig.Controls.Add(this.comboBox_ECP_backupConfigList);
            this.groupBox_ECP_backupConfig.Controls.Add(this.button_ECP_refreshBackupConfigList);
            this.groupBox_ECP_backupConfig.Controls.Add(this.button_ECP_useSelectedBackupConfig);
            this.groupBox_ECP_backupConfig.Controls.Add(this.textBox_ECP_saveBackupConfig);
            this.groupBox_ECP_backupConfig.Controls.Add(this.button_ECP_saveBacupConfig);
            this.groupBox_ECP_backupConfig.Location = new System.Drawing.Point(8, 132);
            this.groupBox_ECP_backupConfig.Name = "groupBox_ECP_backupConfig";
            this.groupBox_ECP_backupConfig.Size = new System.Drawing.Size(1176, 84);
            this.groupBox_ECP_backupConfig.TabIndex = 14;
            this.groupBox_ECP_backupConfig.TabStop = false;
            this.groupBox_ECP_backupConfig.Text = "Backup Configurations";
            // 
            // comboBox_ECP_backupConfigList
            // 
            this.comboBox_ECP_backupConfigList.FormattingEnabled = true;
            this.comboBox_ECP_backupConfigList.Location = new System.Drawing.Point(10, 21);
            this.comboBox_ECP_backupConfigList.Name = "comboBox_ECP_backupConfigList";
            this.comboBox_ECP_backupConfigList.Size = new System.Drawing.Size(400, 21);
            this.comboBox_ECP_backupConfigList.TabIndex = 15;
            // 
            // button_ECP_refreshBackupConfigList
            // 
            this.button_ECP_refreshBackupConfigList.Location = new System.Drawing.Point(416, 19);
            this.button_ECP_refreshBackupConfigList.Name = "button_ECP_refreshBackupConfigList";
            this.button_ECP_refreshBackupConfigList.Size = new System.Drawing.Size(190, 25);
            this.button_ECP_refreshBackupConfigList.TabIndex = 16;
            this.button_ECP_refreshBackupConfigList.Text = "Refresh Backup Config List";
            this.button_ECP_refreshBackupConfigList.Click += new System.EventHandler(this.button_ECP_refreshBackupConfigList_Click);
            // 
            // button_ECP_useSelectedBackupConfig
            // 
            this.button_ECP_useSelectedBackupConfig.Location = new System.Drawing.Point(612, 19);
            this.button_ECP_useSelectedBackupConfig.Name = "button_ECP_useSelectedBackupConfig";
            this.button_ECP_useSelectedBackupConfig.Size = new System.Drawing.Size(190, 25);
            this.button_ECP_useSelectedBackupConfig.TabIndex = 17;
            this.button_ECP_useSelectedBackupConfig.Text = "Use Selected Backup Config";
            this.button_ECP_useSelectedBackupConfig.Click += new System.EventHandler(this.button_ECP_useSelectedBackupConfig_Click);
            // 
            // textBox_ECP_saveBackupConfig
            // 
            this.textBox_ECP_saveBackupConfig.Location = new System.Drawing.Point(10, 52);
            this.textBox_ECP_saveBackupConfig.Name = "textBox_ECP_saveBackupConfig";
            this.textBox_ECP_saveBackupConfig.Size = new System.Drawing.Size(400, 20);
            this.textBox_ECP_saveBackupConfig.TabIndex = 18;
            // 
            // button_ECP_saveBacupConfig
            // 
            this.button_ECP_saveBacupConfig.Location = new System.Drawing.Point(416, 49);
            this.button_ECP_saveBacupConfig.Name = "button_ECP_saveBacupConfig";
            this.button_ECP_saveBacupConfig.Size = new System.Drawing.Size(190, 25);
            this.button_ECP_saveBacupConfig.TabIndex = 19;
            this.button_ECP_saveBacupConfig.Text = "Save Backup Config";
            this.button_ECP_saveBacupConfig.Click += new System.EventHandler(this.button_ECP_saveBacupConfig_Click);
            // 
            // groupBox_ECP_messages
            // 
            this.groupBox_ECP_messages.Controls.Add(this.richTextBox_ECP_Messages);
            this.groupBox_ECP_messages.Location = new System.Drawing.Point(8, 224);
            this.groupBox_ECP_messages.Name = "groupBox_ECP_messages";
            this.groupBox_ECP_messages.Size = new System.Drawing.Size(1176, 540);
            this.groupBox_ECP_messages.TabIndex = 20;
            this.groupBox_ECP_messages.TabStop = false;
            this.groupBox_ECP_messages.Text = "Messages";
            // 
            // richTextBox_ECP_Messages
            // 
            this.richTextBox_ECP_Messages.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.richTextBox_ECP_Messages.ForeColor = System.Drawing.Color.Navy;
            this.richTextBox_ECP_Messages.Location = new System.Drawing.Point(8, 20);
            this.richTextBox_ECP_Messages.Name = "richTextBox_ECP_Messages";
            this.richTextBox_ECP_Messages.ReadOnly = true;
            this.richTextBox_ECP_Messages.Size = new System.Drawing.Size(1160, 512);
            this.richTextBox_ECP_Messages.TabIndex = 21;
            this.richTextBox_ECP_Messages.Text = "";
            // 
            // tabPage_node
            // 
            this.tabPage_node.Controls.Add(this.groupBox_node_nodeList);
            this.tabPage_node.Controls.Add(this.groupBox_node_attrList);
            this.tabPage_node.Controls.Add(this.button_node_loadConfig);
            this.tabPage_node.Controls.Add(this.label_node_selectedNode);
            this.tabPage_node.Controls.Add(this.groupBox_node_conf);
            this.tabPage_node.Controls.Add(this.groupBox_node_addNode);
            this.tabPage_node.Controls.Add(this.groupBox_node_nodeOp);
            this.tabPage_node.Controls.Add(this.groupBox_node_commit);
            this.tabPage_node.Controls.Add(this.panel_node_configItem);
            this.tabPage_node.Location = new System.Drawing.Point(4, 22);
            this.tabPage_node.Name = "tabPage_node";
            this.tabPage_node.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage_node.Size = new System.Drawing.Size(1192, 774);
            this.tabPage_node.TabIndex = 22;
            this.tabPage_node.Text = "SAN Nodes";
            this.tabPage_node.UseVisualStyleBackColor = true;
            // 
            // groupBox_node_nodeList
            // 
            this.groupBox_node_nodeList.Controls.Add(this.treeView_node_nodeList);
            this.groupBox_node_nodeList.Location = new System.Drawing.Point(8, 8);
            this.groupBox_node_nodeList.Name = "groupBox_node_nodeList";
            this.groupBox_node_nodeList.Size = new System.Drawing.Size(360, 756);
            this.groupBox_node_nodeList.TabIndex = 23;
            this.groupBox_node_nodeList.TabStop = false;
            this.groupBox_node_nodeList.Text = "SAN Node List";
            // 
            // treeView_node_nodeList
            // 
            this.treeView_node_nodeList.ContextMenuStrip = this.contextMenuStrip_node_nlItems;
            this.treeView_node_nodeList.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.treeView_node_nodeList.Location = new System.Drawing.Point(8, 20);
            this.treeView_node_nodeList.Name = "treeView_node_nodeList";
            this.treeView_node_nodeList.Size = new System.Drawing.Size(344, 728);
            this.treeView_node_nodeList.TabIndex = 24;
            this.treeView_node_nodeList.NodeMouseClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.treeView_node_nodeList_NodeMouseClick);
            this.treeView_node_nodeList.KeyUp += new System.Windows.Forms.KeyEventHandler(this.treeView_node_nodeList_KeyUp);
            // 
            // groupBox_node_attrList
            // 
            this.groupBox_node_attrList.Controls.Add(this.treeView_node_attrList);
            this.groupBox_node_attrList.Location = new System.Drawing.Point(376, 8);
            this.groupBox_node_attrList.Name = "groupBox_node_attrList";
            this.groupBox_node_attrList.Size = new System.Drawing.Size(420, 756);
            this.groupBox_node_attrList.TabIndex = 25;
            this.groupBox_node_attrList.TabStop = false;
            this.groupBox_node_attrList.Text = "SAN Node Attributes";
            // 
            // treeView_node_attrList
            // 
            this.treeView_node_attrList.ContextMenuStrip = this.contextMenuStrip_node_alItems;
            this.treeView_node_attrList.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.treeView_node_attrList.Location = new System.Drawing.Point(8, 20);
            this.treeView_node_attrList.Name = "treeView_node_attrList";
            this.treeView_node_attrList.Size = new System.Drawing.Size(404, 728);
            this.treeView_node_attrList.TabIndex = 26;
            this.treeView_node_attrList.NodeMouseClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.treeView_node_attrList_NodeMouseClick);
            this.treeView_node_attrList.KeyUp += new System.Windows.Forms.KeyEventHandler(this.treeView_node_attrList_KeyUp);
            // 
            // button_node_loadConfig
            // 
            this.button_node_loadConfig.Location = new System.Drawing.Point(804, 12);
            this.button_node_loadConfig.Name = "button_node_loadConfig";
            this.button_node_loadConfig.Size = new System.Drawing.Size(180, 25);
            this.button_node_loadConfig.TabIndex = 27;
            this.button_node_loadConfig.Text = "Load SAN Node Config";
            this.button_node_loadConfig.Click += new System.EventHandler(this.button_node_loadConfig_Click);
            // 
            // label_node_selectedNode
            // 
            this.label_node_selectedNode.Location = new System.Drawing.Point(804, 46);
            this.label_node_selectedNode.Name = "label_node_selectedNode";
            this.label_node_selectedNode.Size = new System.Drawing.Size(380, 18);
            this.label_node_selectedNode.TabIndex = 28;
            this.label_node_selectedNode.Text = "Selected Node:";
            // 
            // groupBox_node_conf
            // 
            this.groupBox_node_conf.Controls.Add(this.button_node_confOn);
            this.groupBox_node_conf.Controls.Add(this.button_node_confOff);
            this.groupBox_node_conf.Controls.Add(this.label_node_confOnOff);
            this.groupBox_node_conf.Location = new System.Drawing.Point(804, 66);
            this.groupBox_node_conf.Name = "groupBox_node_conf";
            this.groupBox_node_conf.Size = new System.Drawing.Size(380, 80);
            this.groupBox_node_conf.TabIndex = 29;
            this.groupBox_node_conf.TabStop = false;
            this.groupBox_node_conf.Text = "Config Node Option";
            // 
            // button_node_confOn
            // 
            this.button_node_confOn.BackColor = System.Drawing.Color.Yellow;
            this.button_node_confOn.Location = new System.Drawing.Point(10, 19);
            this.button_node_confOn.Name = "button_node_confOn";
            this.button_node_confOn.Size = new System.Drawing.Size(100, 25);
            this.button_node_confOn.TabIndex = 30;
            this.button_node_confOn.Text = "Turn ON";
            this.button_node_confOn.UseVisualStyleBackColor = false;
            this.button_node_confOn.Click += new System.EventHandler(this.button_node_confOn_Click);
            // 
            // button_node_confOff
            // 
            this.button_node_confOff.BackColor = System.Drawing.SystemColors.Control;
            this.button_node_confOff.Enabled = false;
            this.button_node_confOff.Location = new System.Drawing.Point(116, 19);
            this.button_node_confOff.Name = "button_node_confOff";
            this.button_node_confOff.Size = new System.Drawing.Size(100, 25);
            this.button_node_confOff.TabIndex = 31;
            this.button_node_confOff.Text = "Turn OFF";
            this.button_node_confOff.UseVisualStyleBackColor = false;
            this.button_node_confOff.Click += new System.EventHandler(this.button_node_confOff_Click);
            // 
            // label_node_confOnOff
            // 
            this.label_node_confOnOff.Location = new System.Drawing.Point(10, 52);
            this.label_node_confOnOff.Name = "label_node_confOnOff";
            this.label_node_confOnOff.Size = new System.Drawing.Size(360, 18);
            this.label_node_confOnOff.TabIndex = 32;
            this.label_node_confOnOff.Text = "Config Node Option OFF";
            // 
            // groupBox_node_addNode
            // 
            this.groupBox_node_addNode.Controls.Add(this.comboBox_node_addNode);
            this.groupBox_node_addNode.Controls.Add(this.textBox_node_adaptCnt);
            this.groupBox_node_addNode.Controls.Add(this.textBox_node_adaptPortCnt);
            this.groupBox_node_addNode.Controls.Add(this.button_node_addNode);
            this.groupBox_node_addNode.Location = new System.Drawing.Point(804, 152);
            this.groupBox_node_addNode.Name = "groupBox_node_addNode";
            this.groupBox_node_addNode.Size = new System.Drawing.Size(380, 56);
            this.groupBox_node_addNode.TabIndex = 33;
            this.groupBox_node_addNode.TabStop = false;
            this.groupBox_node_addNode.Text = "Add Node (type, adapter count, ports per adapter)";
            // 
            // comboBox_node_addNode
            // 
            this.comboBox_node_addNode.Enabled = false;
            this.comboBox_node_addNode.FormattingEnabled = true;
            this.comboBox_node_addNode.Items.AddRange(new object[] {
            "Host",
            "Device"});
            this.comboBox_node_addNode.Location = new System.Drawing.Point(10, 21);
            this.comboBox_node_addNode.Name = "comboBox_node_addNode";
            this.comboBox_node_addNode.Size = new System.Drawing.Size(100, 21);
            this.comboBox_node_addNode.TabIndex = 34;
            // 
            // textBox_node_adaptCnt
            // 
            this.textBox_node_adaptCnt.Enabled = false;
            this.textBox_node_adaptCnt.Location = new System.Drawing.Point(116, 21);
            this.textBox_node_adaptCnt.Name = "textBox_node_adaptCnt";
            this.textBox_node_adaptCnt.Size = new System.Drawing.Size(60, 20);
            this.textBox_node_adaptCnt.TabIndex = 35;
            // 
            // textBox_node_adaptPortCnt
            // 
            this.textBox_node_adaptPortCnt.Enabled = false;
            this.textBox_node_adaptPortCnt.Location = new System.Drawing.Point(182, 21);
            this.textBox_node_adaptPortCnt.Name = "textBox_node_adaptPortCnt";
            this.textBox_node_adaptPortCnt.Size = new System.Drawing.Size(60, 20);
            this.textBox_node_adaptPortCnt.TabIndex = 36;
            // 
            // button_node_addNode
            // 
            this.button_node_addNode.Enabled = false;
            this.button_node_addNode.Location = new System.Drawing.Point(248, 19);
            this.button_node_addNode.Name = "button_node_addNode";
            this.button_node_addNode.Size = new System.Drawing.Size(120, 25);
            this.button_node_addNode.TabIndex = 37;
            this.button_node_addNode.Text = "Add Node";
            this.button_node_addNode.Click += new System.EventHandler(this.button_node_addNode_Click);
            // 
            // groupBox_node_nodeOp
            // 
            this.groupBox_node_nodeOp.Controls.Add(this.textBox_node_cloneCnt);
            this.groupBox_node_nodeOp.Controls.Add(this.button_node_cloneNode);
            this.groupBox_node_nodeOp.Controls.Add(this.button_node_delNode);
            this.groupBox_node_nodeOp.Controls.Add(this.button_node_undo);
            this.groupBox_node_nodeOp.Controls.Add(this.button_node_powerOn);
            this.groupBox_node_nodeOp.Controls.Add(this.button_node_powerOff);
            this.groupBox_node_nodeOp.Location = new System.Drawing.Point(804, 214);
            this.groupBox_node_nodeOp.Name = "groupBox_node_nodeOp";
            this.groupBox_node_nodeOp.Size = new System.Drawing.Size(380, 86);
            this.groupBox_node_nodeOp.TabIndex = 38;
            this.groupBox_node_nodeOp.TabStop = false;
            this.groupBox_node_nodeOp.Text = "Node Operations (clone count)";
            // 
            // textBox_node_cloneCnt
            // 
            this.textBox_node_cloneCnt.Enabled = false;
            this.textBox_node_cloneCnt.Location = new System.Drawing.Point(10, 21);
            this.textBox_node_cloneCnt.Name = "textBox_node_cloneCnt";
            this.textBox_node_cloneCnt.Size = new System.Drawing.Size(60, 20);
            this.textBox_node_cloneCnt.TabIndex = 39;
            // 
            // button_node_cloneNode
            // 
            this.button_node_cloneNode.Enabled = false;
            this.button_node_cloneNode.Location = new System.Drawing.Point(76, 19);
            this.button_node_cloneNode.Name = "button_node_cloneNode";
            this.button_node_cloneNode.Size = new System.Drawing.Size(94, 25);
            this.button_node_cloneNode.TabIndex = 40;
            this.button_node_cloneNode.Text = "Clone Node";
            this.button_node_cloneNode.Click += new System.EventHandler(this.button_node_cloneNode_Click);
            // 
            // button_node_delNode
            // 
            this.button_node_delNode.Enabled = false;
            this.button_node_delNode.Location = new System.Drawing.Point(176, 19);
            this.button_node_delNode.Name = "button_node_delNode";
            this.button_node_delNode.Size = new System.Drawing.Size(94, 25);
            this.button_node_delNode.TabIndex = 41;
            this.button_node_delNode.Text = "Delete Node";
            this.button_node_delNode.Click += new System.EventHandler(this.button_node_delNode_Click);
            // 
            // button_node_undo
            // 
            this.button_node_undo.Enabled = false;
            this.button_node_undo.Location = new System.Drawing.Point(276, 19);
            this.button_node_undo.Name = "button_node_undo";
            this.button_node_undo.Size = new System.Drawing.Size(94, 25);
            this.button_node_undo.TabIndex = 42;
            this.button_node_undo.Text = "Undo";
            this.button_node_undo.Click += new System.EventHandler(this.button_node_undo_Click);
            // 
            // button_node_powerOn
            // 
            this.button_node_powerOn.Enabled = false;
            this.button_node_powerOn.Location = new System.Drawing.Point(76, 51);
            this.button_node_powerOn.Name = "button_node_powerOn";
            this.button_node_powerOn.Size = new System.Drawing.Size(94, 25);
            this.button_node_powerOn.TabIndex = 43;
            this.button_node_powerOn.Text = "Power On";
            // 
            // button_node_powerOff
            // 
            this.button_node_powerOff.Enabled = false;
            this.button_node_powerOff.Location = new System.Drawing.Point(176, 51);
            this.button_node_powerOff.Name = "button_node_powerOff";
            this.button_node_powerOff.Size = new System.Drawing.Size(94, 25);
            this.button_node_powerOff.TabIndex = 44;
            this.button_node_powerOff.Text = "Power Off";
            // 
            // groupBox_node_commit
            // 
            this.groupBox_node_commit.Controls.Add(this.button_node_commitChanges);
            this.groupBox_node_commit.Controls.Add(this.button_node_cancelChanges);
            this.groupBox_node_commit.Controls.Add(this.checkBox_node_forceSaving);
            this.groupBox_node_commit.Location = new System.Drawing.Point(804, 306);
            this.groupBox_node_commit.Name = "groupBox_node_commit";
            this.groupBox_node_commit.Size = new System.Drawing.Size(380, 80);
            this.groupBox_node_commit.TabIndex = 45;
            this.groupBox_node_commit.TabStop = false;
            this.groupBox_node_commit.Text = "Commit";
            // 
            // button_node_commitChanges
            // 
            this.button_node_commitChanges.Enabled = false;
            this.button_node_commitChanges.Location = new System.Drawing.Point(10, 19);
            this.button_node_commitChanges.Name = "button_node_commitChanges";
            this.button_node_commitChanges.Size = new System.Drawing.Size(175, 25);
            this.button_node_commitChanges.TabIndex = 46;
            this.button_node_commitChanges.Text = "Commit Node Changes";
            this.button_node_commitChanges.Click += new System.EventHandler(this.button_node_commitChanges_Click);
            // 
            // button_node_cancelChanges
            // 
            this.button_node_cancelChanges.Enabled = false;
            this.button_node_cancelChanges.Location = new System.Drawing.Point(193, 19);
            this.button_node_cancelChanges.Name = "button_node_cancelChanges";
            this.button_node_cancelChanges.Size = new System.Drawing.Size(175, 25);
            this.button_node_cancelChanges.TabIndex = 47;
            this.button_node_cancelChanges.Text = "Cancel Node Changes";
            this.button_node_cancelChanges.Click += new System.EventHandler(this.button_node_cancelChanges_Click);
            // 
            // checkBox_node_forceSaving
            // 
            this.checkBox_node_forceSaving.Location = new System.Drawing.Point(10, 52);
            this.checkBox_node_forceSaving.Name = "checkBox_node_forceSaving";
            this.checkBox_node_forceSaving.Size = new System.Drawing.Size(200, 20);
            this.checkBox_node_forceSaving.TabIndex = 48;
            this.checkBox_node_forceSaving.Text = "Force Saving";
            this.checkBox_node_forceSaving.UseVisualStyleBackColor = true;
            this.checkBox_node_forceSaving.CheckedChanged += new System.EventHandler(this.checkBox_node_forceSaving_CheckedChanged);
            // 
            // panel_node_configItem
            // 
            this.panel_node_configItem.Controls.Add(this.textBox_node_itemName);
            this.panel_node_configItem.Controls.Add(this.textBox_node_itemValue);
            this.panel_node_configItem.Controls.Add(this.listBox_node_itemOptions);
            this.panel_node_configItem.Controls.Add(this.button_node_addItem);
            this.panel_node_configItem.Controls.Add(this.button_node_delItem);
            this.panel_node_configItem.Controls.Add(this.button_node_setItem);
            this.panel_node_configItem.Controls.Add(this.button_node_undoItem);
            this.panel_node_configItem.Controls.Add(this.button_node_closeConfigPanel);
            this.panel_node_configItem.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel_node_configItem.Location = new System.Drawing.Point(804, 394);
            this.panel_node_configItem.Name = "panel_node_configItem";
            this.panel_node_configItem.Size = new System.Drawing.Size(380, 212);
            this.panel_node_configItem.TabIndex = 49;
            this.panel_node_configItem.Visible = false;
            // 
            // textBox_node_itemName
            // 
            this.textBox_node_itemName.Location = new System.Drawing.Point(8, 8);
            this.textBox_node_itemName.Name = "textBox_node_itemName";
            this.textBox_node_itemName.ReadOnly = true;
            this.textBox_node_itemName.Size = new System.Drawing.Size(362, 20);
            this.textBox_node_itemName.TabIndex = 50;
            // 
            // textBox_node_itemValue
            // 
            this.textBox_node_itemValue.Enabled = false;
            this.textBox_node_itemValue.Location = new System.Drawing.Point(8, 34);
            this.textBox_node_itemValue.Name = "textBox_node_itemValue";
            this.textBox_node_itemValue.Size = new System.Drawing.Size(362, 20);
            this.textBox_node_itemValue.TabIndex = 51;
            // 
            // listBox_node_itemOptions
            // 
            this.listBox_node_itemOptions.Enabled = false;
            this.listBox_node_itemOptions.FormattingEnabled = true;
            this.listBox_node_itemOptions.Location = new System.Drawing.Point(8, 60);
            this.listBox_node_itemOptions.Name = "listBox_node_itemOptions";
            this.listBox_node_itemOptions.Size = new System.Drawing.Size(362, 82);
            this.listBox_node_itemOptions.TabIndex = 52;
            // 
            // button_node_addItem
            // 
            this.button_node_addItem.Enabled = false;
            this.button_node_addItem.Location = new System.Drawing.Point(8, 148);
            this.button_node_addItem.Name = "button_node_addItem";
            this.button_node_addItem.Size = new System.Drawing.Size(84, 25);
            this.button_node_addItem.TabIndex = 53;
            this.button_node_addItem.Text = "Add";
            // 
            // button_node_delItem
            // 
            this.button_node_delItem.Enabled = false;
            this.button_node_delItem.Location = new System.Drawing.Point(100, 148);
            this.button_node_delItem.Name = "button_node_delItem";
            this.button_node_delItem.Size = new System.Drawing.Size(84, 25);
            this.button_node_delItem.TabIndex = 54;
            this.button_node_delItem.Text = "Delete";
            // 
            // button_node_setItem
            // 
            this.button_node_setItem.Enabled = false;
            this.button_node_setItem.Location = new System.Drawing.Point(192, 148);
            this.button_node_setItem.Name = "button_node_setItem";
            this.button_node_setItem.Size = new System.Drawing.Size(84, 25);
            this.button_node_setItem.TabIndex = 55;
            this.button_node_setItem.Text = "Set";
            // 
            // button_node_undoItem
            // 
            this.button_node_undoItem.Enabled = false;
            this.button_node_undoItem.Location = new System.Drawing.Point(284, 148);
            this.button_node_undoItem.Name = "button_node_undoItem";
            this.button_node_undoItem.Size = new System.Drawing.Size(84, 25);
            this.button_node_undoItem.TabIndex = 56;
            this.button_node_undoItem.Text = "Undo";
            // 
            // button_node_closeConfigPanel
            // 
            this.button_node_closeConfigPanel.Location = new System.Drawing.Point(284, 178);
            this.button_node_closeConfigPanel.Name = "button_node_closeConfigPanel";
            this.button_node_closeConfigPanel.Size = new System.Drawing.Size(84, 25);
            this.button_node_closeConfigPanel.TabIndex = 57;
            this.button_node_closeConfigPanel.Text = "Close";
            this.button_node_closeConfigPanel.Click += new System.EventHandler(this.button_node_closeConfigPanel_Click);
            // 
            // tabPage_sanSw
            // 
            this.tabPage_sanSw.Controls.Add(this.groupBox_sanSw_swList);
            this.tabPage_sanSw.Controls.Add(this.groupBox_sanSw_portSettings);
            this.tabPage_sanSw.Controls.Add(this.groupBox_sanSw_lineCards);
            this.tabPage_sanSw.Controls.Add(this.groupBox_sanSw_portOp);
            this.tabPage_sanSw.Controls.Add(this.panel_sanSw_configItem);
            this.tabPage_sanSw.Controls.Add(this.button_sanSw_loadConfig);
            this.tabPage_sanSw.Controls.Add(this.label_sanSw_selectedSw);
            this.tabPage_sanSw.Controls.Add(this.groupBox_sanSw_conf);
            this.tabPage_sanSw.Controls.Add(this.groupBox_sanSw_addSw);
            this.tabPage_sanSw.Controls.Add(this.groupBox_sanSw_swOp);
            this.tabPage_sanSw.Controls.Add(this.groupBox_sanSw_commit);
            this.tabPage_sanSw.Location = new System.Drawing.Point(4, 22);
            this.tabPage_sanSw.Name = "tabPage_sanSw";
            this.tabPage_sanSw.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage_sanSw.Size = new System.Drawing.Size(1192, 774);
            this.tabPage_sanSw.TabIndex = 58;
            this.tabPage_sanSw.Text = "SAN Switches";
            this.tabPage_sanSw.UseVisualStyleBackColor = true;
            // 
            // groupBox_sanSw_swList
            // 
            this.groupBox_sanSw_swList.Controls.Add(this.treeView_sanSw_swList);
            this.groupBox_sanSw_swList.Location = new System.Drawing.Point(8, 8);
            this.groupBox_sanSw_swList.Name = "groupBox_sanSw_swList";
            this.groupBox_sanSw_swList.Size = new System.Drawing.Size(300, 360);
            this.groupBox_sanSw_swList.TabIndex = 59;
            this.groupBox_sanSw_swList.TabStop = false;
            this.groupBox_sanSw_swList.Text = "SAN Switch List";
            // 
            // treeView_sanSw_swList
            // 
            this.treeView_sanSw_swList.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.treeView_sanSw_swList.Location = new System.Drawing.Point(8, 20);
            this.treeView_sanSw_swList.Name = "treeView_sanSw_swList";
            this.treeView_sanSw_swList.Size = new System.Drawing.Size(284, 332);
            this.treeView_sanSw_swList.TabIndex = 60;
            this.treeView_sanSw_swList.NodeMouseClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.treeView_sanSw_swList_NodeMouseClick);
            this.treeView_sanSw_swList.KeyUp += new System.Windows.Forms.KeyEventHandler(this.treeView_sanSw_swList_KeyUp);
            // 
            // groupBox_sanSw_portSettings
            // 
            this.groupBox_sanSw_portSettings.Controls.Add(this.treeView_sanSw_portSettings);
            this.groupBox_sanSw_portSettings.Location = new System.Drawing.Point(8, 376);
            this.groupBox_sanSw_portSettings.Name = "groupBox_sanSw_portSettings";
            this.groupBox_sanSw_portSettings.Size = new System.Drawing.Size(300, 388);
            this.groupBox_sanSw_portSettings.TabIndex = 61;
            this.groupBox_sanSw_portSettings.TabStop = false;
            this.groupBox_sanSw_portSettings.Text = "Port Settings";
            // 
            // treeView_sanSw_portSettings
            // 
            this.treeView_sanSw_portSettings.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.treeView_sanSw_portSettings.Location = new System.Drawing.Point(8, 20);
            this.treeView_sanSw_portSettings.Name = "treeView_sanSw_portSettings";
            this.treeView_sanSw_portSettings.Size = new System.Drawing.Size(284, 360);
            this.treeView_sanSw_portSettings.TabIndex = 62;
            this.treeView_sanSw_portSettings.NodeMouseClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.treeView_sanSw_portSettings_NodeMouseClick);
            this.treeView_sanSw_portSettings.KeyUp += new System.Windows.Forms.KeyEventHandler(this.treeView_sanSw_portSettings_KeyUp);
            // 
            // groupBox_sanSw_lineCards
            // 
            this.groupBox_sanSw_lineCards.Controls.Add(this.label_sanSw_selectedSwitch);
            this.groupBox_sanSw_lineCards.Controls.Add(this.label_sanSw_selectedLineCard);
            this.groupBox_sanSw_lineCards.Controls.Add(this.label_sanSw_selectedPort);
            this.groupBox_sanSw_lineCards.Controls.Add(this.panel_sanSw_lc0);
            this.groupBox_sanSw_lineCards.Controls.Add(this.panel_sanSw_lc1);
            this.groupBox_sanSw_lineCards.Controls.Add(this.panel_sanSw_lc2);
            this.groupBox_sanSw_lineCards.Controls.Add(this.panel_sanSw_lc3);
            this.groupBox_sanSw_lineCards.Controls.Add(this.panel_sanSw_lc4);
            this.groupBox_sanSw_lineCards.Controls.Add(this.panel_sanSw_lc5);
            this.groupBox_sanSw_lineCards.Controls.Add(this.panel_sanSw_lc6);
            this.groupBox_sanSw_lineCards.Controls.Add(this.panel_sanSw_lc7);
            this.groupBox_sanSw_lineCards.Location = new System.Drawing.Point(316, 8);
            this.groupBox_sanSw_lineCards.Name = "groupBox_sanSw_lineCards";
            this.groupBox_sanSw_lineCards.Size = new System.Drawing.Size(676, 420);
            this.groupBox_sanSw_lineCards.TabIndex = 63;
            this.groupBox_sanSw_lineCards.TabStop = false;
            this.groupBox_sanSw_lineCards.Text = "Line Cards";
            // 
            // label_sanSw_selectedSwitch
            // 
            this.label_sanSw_selectedSwitch.Location = new System.Drawing.Point(8, 18);
            this.label_sanSw_selectedSwitch.Name = "label_sanSw_selectedSwitch";
            this.label_sanSw_selectedSwitch.Size = new System.Drawing.Size(100, 18);
            this.label_sanSw_selectedSwitch.TabIndex = 64;
            this.label_sanSw_selectedSwitch.Text = "SW:";
            // 
            // label_sanSw_selectedLineCard
            // 
            this.label_sanSw_selectedLineCard.Location = new System.Drawing.Point(114, 18);
            this.label_sanSw_selectedLineCard.Name = "label_sanSw_selectedLineCard";
            this.label_sanSw_selectedLineCard.Size = new System.Drawing.Size(100, 18);
            this.label_sanSw_selectedLineCard.TabIndex = 65;
            this.label_sanSw_selectedLineCard.Text = "LC:";
            // 
            // label_sanSw_selectedPort
            // 
            this.label_sanSw_selectedPort.Location = new System.Drawing.Point(220, 18);
            this.label_sanSw_selectedPort.Name = "label_sanSw_selectedPort";
            this.label_sanSw_selectedPort.Size = new System.Drawing.Size(100, 18);
            this.label_sanSw_selectedPort.TabIndex = 66;
            this.label_sanSw_selectedPort.Text = "Port:";
            // 
            // panel_sanSw_lc0
            // 
            this.panel_sanSw_lc0.BackColor = System.Drawing.Color.DimGray;
            this.panel_sanSw_lc0.Location = new System.Drawing.Point(8, 40);
            this.panel_sanSw_lc0.Name = "panel_sanSw_lc0";
            this.panel_sanSw_lc0.Size = new System.Drawing.Size(660, 43);
            this.panel_sanSw_lc0.TabIndex = 67;
            // 
            // panel_sanSw_lc1
            // 
            this.panel_sanSw_lc1.BackColor = System.Drawing.Color.DimGray;
            this.panel_sanSw_lc1.Location = new System.Drawing.Point(8, 87);
            this.panel_sanSw_lc1.Name = "panel_sanSw_lc1";
            this.panel_sanSw_lc1.Size = new System.Drawing.Size(660, 43);
            this.panel_sanSw_lc1.TabIndex = 68;
            // 
            // panel_sanSw_lc2
            // 
            this.panel_sanSw_lc2.BackColor = System.Drawing.Color.DimGray;
            this.panel_sanSw_lc2.Location = new System.Drawing.Point(8, 134);
            this.panel_sanSw_lc2.Name = "panel_sanSw_lc2";
            this.panel_sanSw_lc2.Size = new System.Drawing.Size(660, 43);
            this.panel_sanSw_lc2.TabIndex = 69;
            // 
            // panel_sanSw_lc3
            // 
            this.panel_sanSw_lc3.BackColor = System.Drawing.Color.DimGray;
            this.panel_sanSw_lc3.Location = new System.Drawing.Point(8, 181);
            this.panel_sanSw_lc3.Name = "panel_sanSw_lc3";
            this.panel_sanSw_lc3.Size = new System.Drawing.Size(660, 43);
            this.panel_sanSw_lc3.TabIndex = 70;
            // 
            // panel_sanSw_lc4
            // 
            this.panel_sanSw_lc4.BackColor = System.Drawing.Color.DimGray;
            this.panel_sanSw_lc4.Location = new System.Drawing.Point(8, 228);
            this.panel_sanSw_lc4.Name = "panel_sanSw_lc4";
            this.panel_sanSw_lc4.Size = new System.Drawing.Size(660, 43);
            this.panel_sanSw_lc4.TabIndex = 71;
            // 
            // panel_sanSw_lc5
            // 
            this.panel_sanSw_lc5.BackColor = System.Drawing.Color.DimGray;
            this.panel_sanSw_lc5.Location = new System.Drawing.Point(8, 275);
            this.panel_sanSw_lc5.Name = "panel_sanSw_lc5";
            this.panel_sanSw_lc5.Size = new System.Drawing.Size(660, 43);
            this.panel_sanSw_lc5.TabIndex = 72;
            // 
            // panel_sanSw_lc6
            // 
            this.panel_sanSw_lc6.BackColor = System.Drawing.Color.DimGray;
            this.panel_sanSw_lc6.Location = new System.Drawing.Point(8, 322);
            this.panel_sanSw_lc6.Name = "panel_sanSw_lc6";
            this.panel_sanSw_lc6.Size = new System.Drawing.Size(660, 43);
            this.panel_sanSw_lc6.TabIndex = 73;
            // 
            // panel_sanSw_lc7
            // 
            this.panel_sanSw_lc7.BackColor = System.Drawing.Color.DimGray;
            this.panel_sanSw_lc7.Location = new System.Drawing.Point(8, 369);
            this.panel_sanSw_lc7.Name = "panel_sanSw_lc7";
            this.panel_sanSw_lc7.Size = new System.Drawing.Size(660, 43);
            this.panel_sanSw_lc7.TabIndex = 74;
            // 
            // groupBox_sanSw_portOp
            // 
            this.groupBox_sanSw_portOp.Controls.Add(this.button_sanSw_enablePort);
            this.groupBox_sanSw_portOp.Controls.Add(this.button_sanSw_disablePort);
            this.groupBox_sanSw_portOp.Controls.Add(this.button_sanSw_cablePull);
            this.groupBox_sanSw_portOp.Controls.Add(this.button_sanSw_undoPortEnableAndCable);
            this.groupBox_sanSw_portOp.Location = new System.Drawing.Point(316, 436);
            this.groupBox_sanSw_portOp.Name = "groupBox_sanSw_portOp";
            this.groupBox_sanSw_portOp.Size = new System.Drawing.Size(676, 56);
            this.groupBox_sanSw_portOp.TabIndex = 75;
            this.groupBox_sanSw_portOp.TabStop = false;
            this.groupBox_sanSw_portOp.Text = "Port Operations";
            // 
            // button_sanSw_enablePort
            // 
            this.button_sanSw_enablePort.Enabled = false;
            this.button_sanSw_enablePort.Location = new System.Drawing.Point(8, 19);
            this.button_sanSw_enablePort.Name = "button_sanSw_enablePort";
            this.button_sanSw_enablePort.Size = new System.Drawing.Size(150, 25);
            this.button_sanSw_enablePort.TabIndex = 76;
            this.button_sanSw_enablePort.Text = "Enable Port";
            this.button_sanSw_enablePort.Click += new System.EventHandler(this.button_sanSw_enablePort_Click);
            // 
            // button_sanSw_disablePort
            // 
            this.button_sanSw_disablePort.Enabled = false;
            this.button_sanSw_disablePort.Location = new System.Drawing.Point(164, 19);
            this.button_sanSw_disablePort.Name = "button_sanSw_disablePort";
            this.button_sanSw_disablePort.Size = new System.Drawing.Size(150, 25);
            this.button_sanSw_disablePort.TabIndex = 77;
            this.button_sanSw_disablePort.Text = "Disable Port";
            this.button_sanSw_disablePort.Click += new System.EventHandler(this.button_sanSw_disablePort_Click);
            // 
            // button_sanSw_cablePull
            // 
            this.button_sanSw_cablePull.Enabled = false;
            this.button_sanSw_cablePull.Location = new System.Drawing.Point(320, 19);
            this.button_sanSw_cablePull.Name = "button_sanSw_cablePull";
            this.button_sanSw_cablePull.Size = new System.Drawing.Size(150, 25);
            this.button_sanSw_cablePull.TabIndex = 78;
            this.button_sanSw_cablePull.Text = "Cable Pull";
            this.button_sanSw_cablePull.Click += new System.EventHandler(this.button_sanSw_cablePull_Click);
            // 
            // button_sanSw_undoPortEnableAndCable
            // 
            this.button_sanSw_undoPortEnableAndCable.Enabled = false;
            this.button_sanSw_undoPortEnableAndCable.Location = new System.Drawing.Point(476, 19);
            this.button_sanSw_undoPortEnableAndCable.Name = "button_sanSw_undoPortEnableAndCable";
            this.button_sanSw_undoPortEnableAndCable.Size = new System.Drawing.Size(190, 25);
            this.button_sanSw_undoPortEnableAndCable.TabIndex = 79;
            this.button_sanSw_undoPortEnableAndCable.Text = "Undo Port Changes";
            this.button_sanSw_undoPortEnableAndCable.Click += new System.EventHandler(this.button_sanSw_undoPortEnableAndCable_Click);
            // 
            // panel_sanSw_configItem
            // 
            this.panel_sanSw_configItem.Controls.Add(this.textBox_sanSw_itemName);
            this.panel_sanSw_configItem.Controls.Add(this.textBox_sanSw_itemValue);
            this.panel_sanSw_configItem.Controls.Add(this.listBox_sanSw_itemOptions);
            this.panel_sanSw_configItem.Controls.Add(this.button_sanSw_addItem);
            this.panel_sanSw_configItem.Controls.Add(this.button_sanSw_delItem);
            this.panel_sanSw_configItem.Controls.Add(this.button_sanSw_setItem);
            this.panel_sanSw_configItem.Controls.Add(this.button_sanSw_undoItem);
            this.panel_sanSw_configItem.Controls.Add(this.button_sanSw_closeConfigPanel);
            this.panel_sanSw_configItem.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel_sanSw_configItem.Location = new System.Drawing.Point(316, 500);
            this.panel_sanSw_configItem.Name = "panel_sanSw_configItem";
            this.panel_sanSw_configItem.Size = new System.Drawing.Size(676, 150);
            this.panel_sanSw_configItem.TabIndex = 80;
            this.panel_sanSw_configItem.Visible = false;
            // 
            // textBox_sanSw_itemName
            // 
            this.textBox_sanSw_itemName.Location = new System.Drawing.Point(8, 8);
            this.textBox_sanSw_itemName.Name = "textBox_sanSw_itemName";
            this.textBox_sanSw_itemName.ReadOnly = true;
            this.textBox_sanSw_itemName.Size = new System.Drawing.Size(320, 20);
            this.textBox_sanSw_itemName.TabIndex = 81;
            // 
            // textBox_sanSw_itemValue
            // 
            this.textBox_sanSw_itemValue.Enabled = false;
            this.textBox_sanSw_itemValue.Location = new System.Drawing.Point(8, 34);
            this.textBox_sanSw_itemValue.Name = "textBox_sanSw_itemValue";
            this.textBox_sanSw_itemValue.Size = new System.Drawing.Size(320, 20);
            this.textBox_sanSw_itemValue.TabIndex = 82;
            // 
            // listBox_sanSw_itemOptions
            // 
            this.listBox_sanSw_itemOptions.Enabled = false;
            this.listBox_sanSw_itemOptions.FormattingEnabled = true;
            this.listBox_sanSw_itemOptions.Location = new System.Drawing.Point(336, 8);
            this.listBox_sanSw_itemOptions.Name = "listBox_sanSw_itemOptions";
            this.listBox_sanSw_itemOptions.Size = new System.Drawing.Size(330, 134);
            this.listBox_sanSw_itemOptions.TabIndex = 83;
            this.listBox_sanSw_itemOptions.SelectedIndexChanged += new System.EventHandler(this.listBox_sanSw_itemOptions_SelectedIndexChanged);
            // 
            // button_sanSw_addItem
            // 
            this.button_sanSw_addItem.Enabled = false;
            this.button_sanSw_addItem.Location = new System.Drawing.Point(8, 62);
            this.button_sanSw_addItem.Name = "button_sanSw_addItem";
            this.button_sanSw_addItem.Size = new System.Drawing.Size(76, 25);
            this.button_sanSw_addItem.TabIndex = 84;
            this.button_sanSw_addItem.Text = "Add";
            this.button_sanSw_addItem.Click += new System.EventHandler(this.button_sanSw_addItem_Click);
            // 
            // button_sanSw_delItem
            // 
            this.button_sanSw_delItem.Enabled = false;
            this.button_sanSw_delItem.Location = new System.Drawing.Point(90, 62);
            this.button_sanSw_delItem.Name = "button_sanSw_delItem";
            this.button_sanSw_delItem.Size = new System.Drawing.Size(76, 25);
            this.button_sanSw_delItem.TabIndex = 85;
            this.button_sanSw_delItem.Text = "Delete";
            this.button_sanSw_delItem.Click += new System.EventHandler(this.button_sanSw_delItem_Click);
            // 
            // button_sanSw_setItem
            // 
            this.button_sanSw_setItem.Enabled = false;
            this.button_sanSw_setItem.Location = new System.Drawing.Point(172, 62);
            this.button_sanSw_setItem.Name = "button_sanSw_setItem";
            this.button_sanSw_setItem.Size = new System.Drawing.Size(76, 25);
            this.button_sanSw_setItem.TabIndex = 86;
            this.button_sanSw_setItem.Text = "Set";
            this.button_sanSw_setItem.Click += new System.EventHandler(this.button_sanSw_setItem_Click);
            // 
            // button_sanSw_undoItem
            // 
            this.button_sanSw_undoItem.Enabled = false;
            this.button_sanSw_undoItem.Location = new System.Drawing.Point(254, 62);
            this.button_sanSw_undoItem.Name = "button_sanSw_undoItem";
            this.button_sanSw_undoItem.Size = new System.Drawing.Size(76, 25);
            this.button_sanSw_undoItem.TabIndex = 87;
            this.button_sanSw_undoItem.Text = "Undo";
            this.button_sanSw_undoItem.Click += new System.EventHandler(this.button_sanSw_undoItem_Click);
            // 
            // button_sanSw_closeConfigPanel
            // 
            this.button_sanSw_closeConfigPanel.Location = new System.Drawing.Point(254, 114);
            this.button_sanSw_closeConfigPanel.Name = "button_sanSw_closeConfigPanel";
            this.button_sanSw_closeConfigPanel.Size = new System.Drawing.Size(76, 25);
            this.button_sanSw_closeConfigPanel.TabIndex = 88;
            this.button_sanSw_closeConfigPanel.Text = "Close";
            this.button_sanSw_closeConfigPanel.Click += new System.EventHandler(this.button_sanSw_closeConfigPanel_Click);
            // 
            // button_sanSw_loadConfig
            // 
            this.button_sanSw_loadConfig.Location = new System.Drawing.Point(1000, 12);
            this.button_sanSw_loadConfig.Name = "button_sanSw_loadConfig";
            this.button_sanSw_loadConfig.Size = new System.Drawing.Size(184, 25);
            this.button_sanSw_loadConfig.TabIndex = 89;
            this.button_sanSw_loadConfig.Text = "Load SAN Switch Config";
            this.button_sanSw_loadConfig.Click += new System.EventHandler(this.button_sanSw_loadConfig_Click);
            // 
            // label_sanSw_selectedSw
            // 
            this.label_sanSw_selectedSw.Location = new System.Drawing.Point(1000, 46);
            this.label_sanSw_selectedSw.Name = "label_sanSw_selectedSw";
            this.label_sanSw_selectedSw.Size = new System.Drawing.Size(184, 18);
            this.label_sanSw_selectedSw.TabIndex = 90;
            this.label_sanSw_selectedSw.Text = "Selected Switch:";
            // 
            // groupBox_sanSw_conf
            // 
            this.groupBox_sanSw_conf.Controls.Add(this.button_sanSw_confOn);
            this.groupBox_sanSw_conf.Controls.Add(this.button_sanSw_confOff);
            this.groupBox_sanSw_conf.Controls.Add(this.label_sanSw_confOnOff);
            this.groupBox_sanSw_conf.Location = new System.Drawing.Point(1000, 66);
            this.groupBox_sanSw_conf.Name = "groupBox_sanSw_conf";
            this.groupBox_sanSw_conf.Size = new System.Drawing.Size(184, 80);
            this.groupBox_sanSw_conf.TabIndex = 91;
            this.groupBox_sanSw_conf.TabStop = false;
            this.groupBox_sanSw_conf.Text = "Config SAN Switch Option";
            // 
            // button_sanSw_confOn
            // 
            this.button_sanSw_confOn.BackColor = System.Drawing.Color.Yellow;
            this.button_sanSw_confOn.Location = new System.Drawing.Point(8, 19);
            this.button_sanSw_confOn.Name = "button_sanSw_confOn";
            this.button_sanSw_confOn.Size = new System.Drawing.Size(80, 25);
            this.button_sanSw_confOn.TabIndex = 92;
            this.button_sanSw_confOn.Text = "Turn ON";
            this.button_sanSw_confOn.UseVisualStyleBackColor = false;
            this.button_sanSw_confOn.Click += new System.EventHandler(this.button_sanSw_confOn_Click);
            // 
            // button_sanSw_confOff
            // 
            this.button_sanSw_confOff.BackColor = System.Drawing.SystemColors.Control;
            this.button_sanSw_confOff.Enabled = false;
            this.button_sanSw_confOff.Location = new System.Drawing.Point(96, 19);
            this.button_sanSw_confOff.Name = "button_sanSw_confOff";
            this.button_sanSw_confOff.Size = new System.Drawing.Size(80, 25);
            this.button_sanSw_confOff.TabIndex = 93;
            this.button_sanSw_confOff.Text = "Turn OFF";
            this.button_sanSw_confOff.UseVisualStyleBackColor = false;
            this.button_sanSw_confOff.Click += new System.EventHandler(this.button_sanSw_confOff_Click);
            // 
            // label_sanSw_confOnOff
            // 
            this.label_sanSw_confOnOff.Location = new System.Drawing.Point(8, 52);
            this.label_sanSw_confOnOff.Name = "label_sanSw_confOnOff";
            this.label_sanSw_confOnOff.Size = new System.Drawing.Size(170, 18);
            this.label_sanSw_confOnOff.TabIndex = 94;
            this.label_sanSw_confOnOff.Text = "Config SAN Switch Option OFF";
            // 
            // groupBox_sanSw_addSw
            // 
            this.groupBox_sanSw_addSw.Controls.Add(this.textBox_sanSw_lcCnt);
            this.groupBox_sanSw_addSw.Controls.Add(this.textBox_sanSw_lcPortCnt);
            this.groupBox_sanSw_addSw.Controls.Add(this.button_sanSw_addSw);
            this.groupBox_sanSw_addSw.Location = new System.Drawing.Point(1000, 152);
            this.groupBox_sanSw_addSw.Name = "groupBox_sanSw_addSw";
            this.groupBox_sanSw_addSw.Size = new System.Drawing.Size(184, 80);
            this.groupBox_sanSw_addSw.TabIndex = 95;
            this.groupBox_sanSw_addSw.TabStop = false;
            this.groupBox_sanSw_addSw.Text = "Add Switch (LC count, LC ports)";
            // 
            // textBox_sanSw_lcCnt
            // 
            this.textBox_sanSw_lcCnt.Enabled = false;
            this.textBox_sanSw_lcCnt.Location = new System.Drawing.Point(8, 21);
            this.textBox_sanSw_lcCnt.Name = "textBox_sanSw_lcCnt";
            this.textBox_sanSw_lcCnt.Size = new System.Drawing.Size(80, 20);
            this.textBox_sanSw_lcCnt.TabIndex = 96;
            // 
            // textBox_sanSw_lcPortCnt
            // 
            this.textBox_sanSw_lcPortCnt.Enabled = false;
            this.textBox_sanSw_lcPortCnt.Location = new System.Drawing.Point(96, 21);
            this.textBox_sanSw_lcPortCnt.Name = "textBox_sanSw_lcPortCnt";
            this.textBox_sanSw_lcPortCnt.Size = new System.Drawing.Size(80, 20);
            this.textBox_sanSw_lcPortCnt.TabIndex = 97;
            // 
            // button_sanSw_addSw
            // 
            this.button_sanSw_addSw.Enabled = false;
            this.button_sanSw_addSw.Location = new System.Drawing.Point(8, 47);
            this.button_sanSw_addSw.Name = "button_sanSw_addSw";
            this.button_sanSw_addSw.Size = new System.Drawing.Size(168, 25);
            this.button_sanSw_addSw.TabIndex = 98;
            this.button_sanSw_addSw.Text = "Add Switch";
            this.button_sanSw_addSw.Click += new System.EventHandler(this.button_sanSw_addSw_Click);
            // 
            // groupBox_sanSw_swOp
            // 
            this.groupBox_sanSw_swOp.Controls.Add(this.textBox_sanSw_cloneCnt);
            this.groupBox_sanSw_swOp.Controls.Add(this.button_sanSw_cloneSw);
            this.groupBox_sanSw_swOp.Controls.Add(this.button_sanSw_delSw);
            this.groupBox_sanSw_swOp.Controls.Add(this.button_sanSw_undoSwOp);
            this.groupBox_sanSw_swOp.Controls.Add(this.button_sanSw_powerOn);
            this.groupBox_sanSw_swOp.Controls.Add(this.button_sanSw_powerOff);
            this.groupBox_sanSw_swOp.Location = new System.Drawing.Point(1000, 238);
            this.groupBox_sanSw_swOp.Name = "groupBox_sanSw_swOp";
            this.groupBox_sanSw_swOp.Size = new System.Drawing.Size(184, 142);
            this.groupBox_sanSw_swOp.TabIndex = 99;
            this.groupBox_sanSw_swOp.TabStop = false;
            this.groupBox_sanSw_swOp.Text = "Switch Operations (clone count)";
            // 
            // textBox_sanSw_cloneCnt
            // 
            this.textBox_sanSw_cloneCnt.Enabled = false;
            this.textBox_sanSw_cloneCnt.Location = new System.Drawing.Point(8, 21);
            this.textBox_sanSw_cloneCnt.Name = "textBox_sanSw_cloneCnt";
            this.textBox_sanSw_cloneCnt.Size = new System.Drawing.Size(60, 20);
            this.textBox_sanSw_cloneCnt.TabIndex = 100;
            // 
            // button_sanSw_cloneSw
            // 
            this.button_sanSw_cloneSw.Enabled = false;
            this.button_sanSw_cloneSw.Location = new System.Drawing.Point(74, 19);
            this.button_sanSw_cloneSw.Name = "button_sanSw_cloneSw";
            this.button_sanSw_cloneSw.Size = new System.Drawing.Size(102, 25);
            this.button_sanSw_cloneSw.TabIndex = 101;
            this.button_sanSw_cloneSw.Text = "Clone Switch";
            this.button_sanSw_cloneSw.Click += new System.EventHandler(this.button_sanSw_cloneSw_Click);
            // 
            // button_sanSw_delSw
            // 
            this.button_sanSw_delSw.Enabled = false;
            this.button_sanSw_delSw.Location = new System.Drawing.Point(8, 49);
            this.button_sanSw_delSw.Name = "button_sanSw_delSw";
            this.button_sanSw_delSw.Size = new System.Drawing.Size(168, 25);
            this.button_sanSw_delSw.TabIndex = 102;
            this.button_sanSw_delSw.Text = "Delete Switch";
            this.button_sanSw_delSw.Click += new System.EventHandler(this.button_sanSw_delSw_Click);
            // 
            // button_sanSw_undoSwOp
            // 
            this.button_sanSw_undoSwOp.Enabled = false;
            this.button_sanSw_undoSwOp.Location = new System.Drawing.Point(8, 79);
            this.button_sanSw_undoSwOp.Name = "button_sanSw_undoSwOp";
            this.button_sanSw_undoSwOp.Size = new System.Drawing.Size(168, 25);
            this.button_sanSw_undoSwOp.TabIndex = 103;
            this.button_sanSw_undoSwOp.Text = "Undo Switch Operation";
            this.button_sanSw_undoSwOp.Click += new System.EventHandler(this.button_sanSw_undoSwOp_Click);
            // 
            // button_sanSw_powerOn
            // 
            this.button_sanSw_powerOn.Enabled = false;
            this.button_sanSw_powerOn.Location = new System.Drawing.Point(8, 109);
            this.button_sanSw_powerOn.Name = "button_sanSw_powerOn";
            this.button_sanSw_powerOn.Size = new System.Drawing.Size(80, 25);
            this.button_sanSw_powerOn.TabIndex = 104;
            this.button_sanSw_powerOn.Text = "Power On";
            // 
            // button_sanSw_powerOff
            // 
            this.button_sanSw_powerOff.Enabled = false;
            this.button_sanSw_powerOff.Location = new System.Drawing.Point(96, 109);
            this.button_sanSw_powerOff.Name = "button_sanSw_powerOff";
            this.button_sanSw_powerOff.Size = new System.Drawing.Size(80, 25);
            this.button_sanSw_powerOff.TabIndex = 105;
            this.button_sanSw_powerOff.Text = "Power Off";
            // 
            // groupBox_sanSw_commit
            // 
            this.groupBox_sanSw_commit.Controls.Add(this.button_sanSw_commitChanges);
            this.groupBox_sanSw_commit.Controls.Add(this.button_sanSw_cancelChanges);
            this.groupBox_sanSw_commit.Location = new System.Drawing.Point(1000, 386);
            this.groupBox_sanSw_commit.Name = "groupBox_sanSw_commit";
            this.groupBox_sanSw_commit.Size = new System.Drawing.Size(184, 86);
            this.groupBox_sanSw_commit.TabIndex = 106;
            this.groupBox_sanSw_commit.TabStop = false;
            this.groupBox_sanSw_commit.Text = "Commit";
            // 
            // button_sanSw_commitChanges
            // 
            this.button_sanSw_commitChanges.Enabled = false;
            this.button_sanSw_commitChanges.Location = new System.Drawing.Point(8, 19);
            this.button_sanSw_commitChanges.Name = "button_sanSw_commitChanges";
            this.button_sanSw_commitChanges.Size = new System.Drawing.Size(168, 25);
            this.button_sanSw_commitChanges.TabIndex = 107;
            this.button_sanSw_commitChanges.Text = "Commit Switch Changes";
            this.button_sanSw_commitChanges.Click += new System.EventHandler(this.button_sanSw_commitChanges_Click);
            // 
            // button_sanSw_cancelChanges
            // 
            this.button_sanSw_cancelChanges.Enabled = false;
            this.button_sanSw_cancelChanges.Location = new System.Drawing.Point(8, 51);
            this.button_sanSw_cancelChanges.Name = "button_sanSw_cancelChanges";
            this.button_sanSw_cancelChanges.Size = new System.Drawing.Size(168, 25);
            this.button_sanSw_cancelChanges.TabIndex = 108;
            this.button_sanSw_cancelChanges.Text = "Cancel Switch Changes";
            this.button_sanSw_cancelChanges.Click += new System.EventHandler(this.button_sanSw_cancelChanges_Click);
            // 
            // tabPage_vsan
            // 
            this.tabPage_vsan.Controls.Add(this.groupBox_vsan_list);
            this.tabPage_vsan.Controls.Add(this.groupBox_vsan_addVsan);
            this.tabPage_vsan.Controls.Add(this.groupBox_vsan_lineCards);
            this.tabPage_vsan.Controls.Add(this.groupBox_vsanSw_port);
            this.tabPage_vsan.Controls.Add(this.button_load_engVsan);
            this.tabPage_vsan.Controls.Add(this.groupBox_vsan_conf);
            this.tabPage_vsan.Controls.Add(this.groupBox_vsan_commit);
            this.tabPage_vsan.Location = new System.Drawing.Point(4, 22);
            this.tabPage_vsan.Name = "tabPage_vsan";
            this.tabPage_vsan.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage_vsan.Size = new System.Drawing.Size(1192, 774);
            this.tabPage_vsan.TabIndex = 109;
            this.tabPage_vsan.Text = "VSAN";
            this.tabPage_vsan.UseVisualStyleBackColor = true;
            // 
            // groupBox_vsan_list
            // 
            this.groupBox_vsan_list.Controls.Add(this.treeView_vsan);
            this.groupBox_vsan_list.Location = new System.Drawing.Point(8, 8);
            this.groupBox_vsan_list.Name = "groupBox_vsan_list";
            this.groupBox_vsan_list.Size = new System.Drawing.Size(300, 600);
            this.groupBox_vsan_list.TabIndex = 110;
            this.groupBox_vsan_list.TabStop = false;
            this.groupBox_vsan_list.Text = "VSAN List";
            // 
            // treeView_vsan
            // 
            this.treeView_vsan.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.treeView_vsan.Location = new System.Drawing.Point(8, 20);
            this.treeView_vsan.Name = "treeView_vsan";
            this.treeView_vsan.Size = new System.Drawing.Size(284, 572);
            this.treeView_vsan.TabIndex = 111;
            this.treeView_vsan.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeView_vsan_AfterSelect);
            // 
            // groupBox_vsan_addVsan
            // 
            this.groupBox_vsan_addVsan.Controls.Add(this.textBox_vsanId);
            this.groupBox_vsan_addVsan.Controls.Add(this.textBox_vlanId);
            this.groupBox_vsan_addVsan.Controls.Add(this.button_addNewVsan);
            this.groupBox_vsan_addVsan.Controls.Add(this.button_removeVsan);
            this.groupBox_vsan_addVsan.Controls.Add(this.button_enableVsan);
            this.groupBox_vsan_addVsan.Controls.Add(this.button_disableVsan);
            this.groupBox_vsan_addVsan.Location = new System.Drawing.Point(8, 616);
            this.groupBox_vsan_addVsan.Name = "groupBox_vsan_addVsan";
            this.groupBox_vsan_addVsan.Size = new System.Drawing.Size(300, 148);
            this.groupBox_vsan_addVsan.TabIndex = 112;
            this.groupBox_vsan_addVsan.TabStop = false;
            this.groupBox_vsan_addVsan.Text = "Add / Remove VSAN (VSAN ID, VLAN ID)";
            // 
            // textBox_vsanId
            // 
            this.textBox_vsanId.Location = new System.Drawing.Point(8, 21);
            this.textBox_vsanId.Name = "textBox_vsanId";
            this.textBox_vsanId.Size = new System.Drawing.Size(80, 20);
            this.textBox_vsanId.TabIndex = 113;
            // 
            // textBox_vlanId
            // 
            this.textBox_vlanId.Location = new System.Drawing.Point(94, 21);
            this.textBox_vlanId.Name = "textBox_vlanId";
            this.textBox_vlanId.Size = new System.Drawing.Size(80, 20);
            this.textBox_vlanId.TabIndex = 114;
            // 
            // button_addNewVsan
            // 
            this.button_addNewVsan.Location = new System.Drawing.Point(180, 19);
            this.button_addNewVsan.Name = "button_addNewVsan";
            this.button_addNewVsan.Size = new System.Drawing.Size(112, 25);
            this.button_addNewVsan.TabIndex = 115;
            this.button_addNewVsan.Text = "Add VSAN";
            this.button_addNewVsan.Click += new System.EventHandler(this.button_addNewVsan_Click);
            // 
            // button_removeVsan
            // 
            this.button_removeVsan.Location = new System.Drawing.Point(180, 49);
            this.button_removeVsan.Name = "button_removeVsan";
            this.button_removeVsan.Size = new System.Drawing.Size(112, 25);
            this.button_removeVsan.TabIndex = 116;
            this.button_removeVsan.Text = "Remove VSAN";
            this.button_removeVsan.Click += new System.EventHandler(this.button_removeVsan_Click);
            // 
            // button_enableVsan
            // 
            this.button_enableVsan.Enabled = false;
            this.button_enableVsan.Location = new System.Drawing.Point(8, 79);
            this.button_enableVsan.Name = "button_enableVsan";
            this.button_enableVsan.Size = new System.Drawing.Size(140, 25);
            this.button_enableVsan.TabIndex = 117;
            this.button_enableVsan.Text = "Enable VSAN";
            this.button_enableVsan.Click += new System.EventHandler(this.button_enableVsan_Click);
            // 
            // button_disableVsan
            // 
            this.button_disableVsan.Enabled = false;
            this.button_disableVsan.Location = new System.Drawing.Point(152, 79);
            this.button_disableVsan.Name = "button_disableVsan";
            this.button_disableVsan.Size = new System.Drawing.Size(140, 25);
            this.button_disableVsan.TabIndex = 118;
            this.button_disableVsan.Text = "Disable VSAN";
            this.button_disableVsan.Click += new System.EventHandler(this.button_disableVsan_Click);
            // 
            // groupBox_vsan_lineCards
            // 
            this.groupBox_vsan_lineCards.Controls.Add(this.panel_vsanSw_lc0);
            this.groupBox_vsan_lineCards.Controls.Add(this.textBox_vsanSwLc0);
            this.groupBox_vsan_lineCards.Controls.Add(this.button_vsanSwLc0_add);
            this.groupBox_vsan_lineCards.Controls.Add(this.button_vsanSwLc0_remove);
            this.groupBox_vsan_lineCards.Controls.Add(this.panel_vsanSw_lc1);
            this.groupBox_vsan_lineCards.Controls.Add(this.textBox_vsanSwLc1);
            this.groupBox_vsan_lineCards.Controls.Add(this.button_vsanSwLc1_add);
            this.groupBox_vsan_lineCards.Controls.Add(this.button_vsanSwLc1_remove);
            this.groupBox_vsan_lineCards.Controls.Add(this.panel_vsanSw_lc2);
            this.groupBox_vsan_lineCards.Controls.Add(this.textBox_vsanSwLc2);
            this.groupBox_vsan_lineCards.Controls.Add(this.button_vsanSwLc2_add);
            this.groupBox_vsan_lineCards.Controls.Add(this.button_vsanSwLc2_remove);
            this.groupBox_vsan_lineCards.Controls.Add(this.panel_vsanSw_lc3);
            this.groupBox_vsan_lineCards.Controls.Add(this.textBox_vsanSwLc3);
            this.groupBox_vsan_lineCards.Controls.Add(this.button_vsanSwLc3_add);
            this.groupBox_vsan_lineCards.Controls.Add(this.button_vsanSwLc3_remove);
            this.groupBox_vsan_lineCards.Controls.Add(this.panel_vsanSw_lc4);
            this.groupBox_vsan_lineCards.Controls.Add(this.textBox_vsanSwLc4);
            this.groupBox_vsan_lineCards.Controls.Add(this.button_vsanSwLc4_add);
            this.groupBox_vsan_lineCards.Controls.Add(this.button_vsanSwLc4_remove);
            this.groupBox_vsan_lineCards.Controls.Add(this.panel_vsanSw_lc5);
            this.groupBox_vsan_lineCards.Controls.Add(this.textBox_vsanSwLc5);
            this.groupBox_vsan_lineCards.Controls.Add(this.button_vsanSwLc5_add);
            this.groupBox_vsan_lineCards.Controls.Add(this.button_vsanSwLc5_remove);
            this.groupBox_vsan_lineCards.Controls.Add(this.panel_vsanSw_lc6);
            this.groupBox_vsan_lineCards.Controls.Add(this.textBox_vsanSwLc6);
            this.groupBox_vsan_lineCards.Controls.Add(this.button_vsanSwLc6_add);
            this.groupBox_vsan_lineCards.Controls.Add(this.button_vsanSwLc6_remove);
            this.groupBox_vsan_lineCards.Controls.Add(this.panel_vsanSw_lc7);
            this.groupBox_vsan_lineCards.Controls.Add(this.textBox_vsanSwLc7);
            this.groupBox_vsan_lineCards.Controls.Add(this.button_vsanSwLc7_add);
            this.groupBox_vsan_lineCards.Controls.Add(this.button_vsanSwLc7_remove);
            this.groupBox_vsan_lineCards.Location = new System.Drawing.Point(316, 8);
            this.groupBox_vsan_lineCards.Name = "groupBox_vsan_lineCards";
            this.groupBox_vsan_lineCards.Size = new System.Drawing.Size(868, 404);
            this.groupBox_vsan_lineCards.TabIndex = 119;
            this.groupBox_vsan_lineCards.TabStop = false;
            this.groupBox_vsan_lineCards.Text = "Switch Line Cards (ports, e.g. 0-15)";
            // 
            // panel_vsanSw_lc0
            // 
            this.panel_vsanSw_lc0.BackColor = System.Drawing.Color.DimGray;
            this.panel_vsanSw_lc0.Location = new System.Drawing.Point(8, 20);
            this.panel_vsanSw_lc0.Name = "panel_vsanSw_lc0";
            this.panel_vsanSw_lc0.Size = new System.Drawing.Size(660, 43);
            this.panel_vsanSw_lc0.TabIndex = 120;
            // 
            // textBox_vsanSwLc0
            // 
            this.textBox_vsanSwLc0.Location = new System.Drawing.Point(674, 31);
            this.textBox_vsanSwLc0.Name = "textBox_vsanSwLc0";
            this.textBox_vsanSwLc0.Size = new System.Drawing.Size(70, 20);
            this.textBox_vsanSwLc0.TabIndex = 121;
            // 
            // button_vsanSwLc0_add
            // 
            this.button_vsanSwLc0_add.Location = new System.Drawing.Point(750, 29);
            this.button_vsanSwLc0_add.Name = "button_vsanSwLc0_add";
            this.button_vsanSwLc0_add.Size = new System.Drawing.Size(50, 25);
            this.button_vsanSwLc0_add.TabIndex = 122;
            this.button_vsanSwLc0_add.Text = "Add";
            this.button_vsanSwLc0_add.Click += new System.EventHandler(this.button_vsanSwLc0_add_Click);
            // 
            // button_vsanSwLc0_remove
            // 
            this.button_vsanSwLc0_remove.Location = new System.Drawing.Point(806, 29);
            this.button_vsanSwLc0_remove.Name = "button_vsanSwLc0_remove";
            this.button_vsanSwLc0_remove.Size = new System.Drawing.Size(56, 25);
            this.button_vsanSwLc0_remove.TabIndex = 123;
            this.button_vsanSwLc0_remove.Text = "Remove";
            this.button_vsanSwLc0_remove.Click += new System.EventHandler(this.button_vsanSwLc0_remove_Click);
            // 
            // panel_vsanSw_lc1
            // 
            this.panel_vsanSw_lc1.BackColor = System.Drawing.Color.DimGray;
            this.panel_vsanSw_lc1.Location = new System.Drawing.Point(8, 67);
            this.panel_vsanSw_lc1.Name = "panel_vsanSw_lc1";
            this.panel_vsanSw_lc1.Size = new System.Drawing.Size(660, 43);
            this.panel_vsanSw_lc1.TabIndex = 124;
            // 
            // textBox_vsanSwLc1
            // 
            this.textBox_vsanSwLc1.Location = new System.Drawing.Point(674, 78);
            this.textBox_vsanSwLc1.Name = "textBox_vsanSwLc1";
            this.textBox_vsanSwLc1.Size = new System.Drawing.Size(70, 20);
            this.textBox_vsanSwLc1.TabIndex = 125;
            // 
            // button_vsanSwLc1_add
            // 
            this.button_vsanSwLc1_add.Location = new System.Drawing.Point(750, 76);
            this.button_vsanSwLc1_add.Name = "button_vsanSwLc1_add";
            this.button_vsanSwLc1_add.Size = new System.Drawing.Size(50, 25);
            this.button_vsanSwLc1_add.TabIndex = 126;
            this.button_vsanSwLc1_add.Text = "Add";
            this.button_vsanSwLc1_add.Click += new System.EventHandler(this.button_vsanSwLc1_add_Click);
            // 
            // button_vsanSwLc1_remove
            // 
            this.button_vsanSwLc1_remove.Location = new System.Drawing.Point(806, 76);
            this.button_vsanSwLc1_remove.Name = "button_vsanSwLc1_remove";
            this.button_vsanSwLc1_remove.Size = new System.Drawing.Size(56, 25);
            this.button_vsanSwLc1_remove.TabIndex = 127;
            this.button_vsanSwLc1_remove.Text = "Remove";
            this.button_vsanSwLc1_remove.Click += new System.EventHandler(this.button_vsanSwLc1_remove_Click);
            // 
            // panel_vsanSw_lc2
            // 
            this.panel_vsanSw_lc2.BackColor = System.Drawing.Color.DimGray;
            this.panel_vsanSw_lc2.Location = new System.Drawing.Point(8, 114);
            this.panel_vsanSw_lc2.Name = "panel_vsanSw_lc2";
            this.panel_vsanSw_lc2.Size = new System.Drawing.Size(660, 43);
            this.panel_vsanSw_lc2.TabIndex = 128;
            // 
            // textBox_vsanSwLc2
            // 
            this.textBox_vsanSwLc2.Location = new System.Drawing.Point(674, 125);
            this.textBox_vsanSwLc2.Name = "textBox_vsanSwLc2";
            this.textBox_vsanSwLc2.Size = new System.Drawing.Size(70, 20);
            this.textBox_vsanSwLc2.TabIndex = 129;
            // 
            // button_vsanSwLc2_add
            // 
            this.button_vsanSwLc2_add.Location = new System.Drawing.Point(750, 123);
            this.button_vsanSwLc2_add.Name = "button_vsanSwLc2_add";
            this.button_vsanSwLc2_add.Size = new System.Drawing.Size(50, 25);
            this.button_vsanSwLc2_add.TabIndex = 130;
            this.button_vsanSwLc2_add.Text = "Add";
            this.button_vsanSwLc2_add.Click += new System.EventHandler(this.button_vsanSwLc2_add_Click);
            // 
            // button_vsanSwLc2_remove
            // 
            this.button_vsanSwLc2_remove.Location = new System.Drawing.Point(806, 123);
            this.button_vsanSwLc2_remove.Name = "button_vsanSwLc2_remove";
            this.button_vsanSwLc2_remove.Size = new System.Drawing.Size(56, 25);
            this.button_vsanSwLc2_remove.TabIndex = 131;
            this.button_vsanSwLc2_remove.Text = "Remove";
            this.button_vsanSwLc2_remove.Click += new System.EventHandler(this.button_vsanSwLc2_remove_Click);
            // 
            // panel_vsanSw_lc3
            // 
            this.panel_vsanSw_lc3.BackColor = System.Drawing.Color.DimGray;
            this.panel_vsanSw_lc3.Location = new System.Drawing.Point(8, 161);
            this.panel_vsanSw_lc3.Name = "panel_vsanSw_lc3";
            this.panel_vsanSw_lc3.Size = new System.Drawing.Size(660, 43);
            this.panel_vsanSw_lc3.TabIndex = 132;
            // 
            // textBox_vsanSwLc3
            // 
            this.textBox_vsanSwLc3.Location = new System.Drawing.Point(674, 172);
            this.textBox_vsanSwLc3.Name = "textBox_vsanSwLc3";
            this.textBox_vsanSwLc3.Size = new System.Drawing.Size(70, 20);
            this.textBox_vsanSwLc3.TabIndex = 133;
            // 
            // button_vsanSwLc3_add
            // 
            this.button_vsanSwLc3_add.Location = new System.Drawing.Point(750, 170);
            this.button_vsanSwLc3_add.Name = "button_vsanSwLc3_add";
            this.button_vsanSwLc3_add.Size = new System.Drawing.Size(50, 25);
            this.button_vsanSwLc3_add.TabIndex = 134;
            this.button_vsanSwLc3_add.Text = "Add";
            this.button_vsanSwLc3_add.Click += new System.EventHandler(this.button_vsanSwLc3_add_Click);
            // 
            // button_vsanSwLc3_remove
            // 
            this.button_vsanSwLc3_remove.Location = new System.Drawing.Point(806, 170);
            this.button_vsanSwLc3_remove.Name = "button_vsanSwLc3_remove";
            this.button_vsanSwLc3_remove.Size = new System.Drawing.Size(56, 25);
            this.button_vsanSwLc3_remove.TabIndex = 135;
            this.button_vsanSwLc3_remove.Text = "Remove";
            this.button_vsanSwLc3_remove.Click += new System.EventHandler(this.button_vsanSwLc3_remove_Click);
            // 
            // panel_vsanSw_lc4
            // 
            this.panel_vsanSw_lc4.BackColor = System.Drawing.Color.DimGray;
            this.panel_vsanSw_lc4.Location = new System.Drawing.Point(8, 208);
            this.panel_vsanSw_lc4.Name = "panel_vsanSw_lc4";
            this.panel_vsanSw_lc4.Size = new System.Drawing.Size(660, 43);
            this.panel_vsanSw_lc4.TabIndex = 136;
            // 
            // textBox_vsanSwLc4
            // 
            this.textBox_vsanSwLc4.Location = new System.Drawing.Point(674, 219);
            this.textBox_vsanSwLc4.Name = "textBox_vsanSwLc4";
            this.textBox_vsanSwLc4.Size = new System.Drawing.Size(70, 20);
            this.textBox_vsanSwLc4.TabIndex = 137;
            // 
            // button_vsanSwLc4_add
            // 
            this.button_vsanSwLc4_add.Location = new System.Drawing.Point(750, 217);
            this.button_vsanSwLc4_add.Name = "button_vsanSwLc4_add";
            this.button_vsanSwLc4_add.Size = new System.Drawing.Size(50, 25);
            this.button_vsanSwLc4_add.TabIndex = 138;
            this.button_vsanSwLc4_add.Text = "Add";
            this.button_vsanSwLc4_add.Click += new System.EventHandler(this.button_vsanSwLc4_add_Click);
            // 
            // button_vsanSwLc4_remove
            // 
            this.button_vsanSwLc4_remove.Location = new System.Drawing.Point(806, 217);
            this.button_vsanSwLc4_remove.Name = "button_vsanSwLc4_remove";
            this.button_vsanSwLc4_remove.Size = new System.Drawing.Size(56, 25);
            this.button_vsanSwLc4_remove.TabIndex = 139;
            this.button_vsanSwLc4_remove.Text = "Remove";
            this.button_vsanSwLc4_remove.Click += new System.EventHandler(this.button_vsanSwLc4_remove_Click);
            // 
            // panel_vsanSw_lc5
            // 
            this.panel_vsanSw_lc5.BackColor = System.Drawing.Color.DimGray;
            this.panel_vsanSw_lc5.Location = new System.Drawing.Point(8, 255);
            this.panel_vsanSw_lc5.Name = "panel_vsanSw_lc5";
            this.panel_vsanSw_lc5.Size = new System.Drawing.Size(660, 43);
            this.panel_vsanSw_lc5.TabIndex = 140;
            // 
            // textBox_vsanSwLc5
            // 
            this.textBox_vsanSwLc5.Location = new System.Drawing.Point(674, 266);
            this.textBox_vsanSwLc5.Name = "textBox_vsanSwLc5";
            this.textBox_vsanSwLc5.Size = new System.Drawing.Size(70, 20);
            this.textBox_vsanSwLc5.TabIndex = 141;
            // 
            // button_vsanSwLc5_add
            // 
            this.button_vsanSwLc5_add.Location = new System.Drawing.Point(750, 264);
            this.button_vsanSwLc5_add.Name = "button_vsanSwLc5_add";
            this.button_vsanSwLc5_add.Size = new System.Drawing.Size(50, 25);
            this.button_vsanSwLc5_add.TabIndex = 142;
            this.button_vsanSwLc5_add.Text = "Add";
            this.button_vsanSwLc5_add.Click += new System.EventHandler(this.button_vsanSwLc5_add_Click);
            // 
            // button_vsanSwLc5_remove
            // 
            this.button_vsanSwLc5_remove.Location = new System.Drawing.Point(806, 264);
            this.button_vsanSwLc5_remove.Name = "button_vsanSwLc5_remove";
            this.button_vsanSwLc5_remove.Size = new System.Drawing.Size(56, 25);
            this.button_vsanSwLc5_remove.TabIndex = 143;
            this.button_vsanSwLc5_remove.Text = "Remove";
            this.button_vsanSwLc5_remove.Click += new System.EventHandler(this.button_vsanSwLc5_remove_Click);
            // 
            // panel_vsanSw_lc6
            // 
            this.panel_vsanSw_lc6.BackColor = System.Drawing.Color.DimGray;
            this.panel_vsanSw_lc6.Location = new System.Drawing.Point(8, 302);
            this.panel_vsanSw_lc6.Name = "panel_vsanSw_lc6";
            this.panel_vsanSw_lc6.Size = new System.Drawing.Size(660, 43);
            this.panel_vsanSw_lc6.TabIndex = 144;
            // 
            // textBox_vsanSwLc6
            // 
            this.textBox_vsanSwLc6.Location = new System.Drawing.Point(674, 313);
            this.textBox_vsanSwLc6.Name = "textBox_vsanSwLc6";
            this.textBox_vsanSwLc6.Size = new System.Drawing.Size(70, 20);
            this.textBox_vsanSwLc6.TabIndex = 145;
            // 
            // button_vsanSwLc6_add
            // 
            this.button_vsanSwLc6_add.Location = new System.Drawing.Point(750, 311);
            this.button_vsanSwLc6_add.Name = "button_vsanSwLc6_add";
            this.button_vsanSwLc6_add.Size = new System.Drawing.Size(50, 25);
            this.button_vsanSwLc6_add.TabIndex = 146;
            this.button_vsanSwLc6_add.Text = "Add";
            this.button_vsanSwLc6_add.Click += new System.EventHandler(this.button_vsanSwLc6_add_Click);
            // 
            // button_vsanSwLc6_remove
            // 
            this.button_vsanSwLc6_remove.Location = new System.Drawing.Point(806, 311);
            this.button_vsanSwLc6_remove.Name = "button_vsanSwLc6_remove";
            this.button_vsanSwLc6_remove.Size = new System.Drawing.Size(56, 25);
            this.button_vsanSwLc6_remove.TabIndex = 147;
            this.button_vsanSwLc6_remove.Text = "Remove";
            this.button_vsanSwLc6_remove.Click += new System.EventHandler(this.button_vsanSwLc6_remove_Click);
            // 
            // panel_vsanSw_lc7
            // 
            this.panel_vsanSw_lc7.BackColor = System.Drawing.Color.DimGray;
            this.panel_vsanSw_lc7.Location = new System.Drawing.Point(8, 349);
            this.panel_vsanSw_lc7.Name = "panel_vsanSw_lc7";
            this.panel_vsanSw_lc7.Size = new System.Drawing.Size(660, 43);
            this.panel_vsanSw_lc7.TabIndex = 148;
            // 
            // textBox_vsanSwLc7
            // 
            this.textBox_vsanSwLc7.Location = new System.Drawing.Point(674, 360);
            this.textBox_vsanSwLc7.Name = "textBox_vsanSwLc7";
            this.textBox_vsanSwLc7.Size = new System.Drawing.Size(70, 20);
            this.textBox_vsanSwLc7.TabIndex = 149;
            // 
            // button_vsanSwLc7_add
            // 
            this.button_vsanSwLc7_add.Location = new System.Drawing.Point(750, 358);
            this.button_vsanSwLc7_add.Name = "button_vsanSwLc7_add";
            this.button_vsanSwLc7_add.Size = new System.Drawing.Size(50, 25);
            this.button_vsanSwLc7_add.TabIndex = 150;
            this.button_vsanSwLc7_add.Text = "Add";
            this.button_vsanSwLc7_add.Click += new System.EventHandler(this.button_vsanSwLc7_add_Click);
            // 
            // button_vsanSwLc7_remove
            // 
            this.button_vsanSwLc7_remove.Location = new System.Drawing.Point(806, 358);
            this.button_vsanSwLc7_remove.Name = "button_vsanSwLc7_remove";
            this.button_vsanSwLc7_remove.Size = new System.Drawing.Size(56, 25);
            this.button_vsanSwLc7_remove.TabIndex = 151;
            this.button_vsanSwLc7_remove.Text = "Remove";
            this.button_vsanSwLc7_remove.Click += new System.EventHandler(this.button_vsanSwLc7_remove_Click);
            // 
            // groupBox_vsanSw_port
            // 
            this.groupBox_vsanSw_port.Controls.Add(this.button_vsanSw_addPort);
            this.groupBox_vsanSw_port.Controls.Add(this.button_vsanSw_removePort);
            this.groupBox_vsanSw_port.Controls.Add(this.textBox_vsanSw_domainId);
            this.groupBox_vsanSw_port.Controls.Add(this.button_vsanSw_setDomainId);
            this.groupBox_vsanSw_port.Location = new System.Drawing.Point(316, 420);
            this.groupBox_vsanSw_port.Name = "groupBox_vsanSw_port";
            this.groupBox_vsanSw_port.Size = new System.Drawing.Size(430, 86);
            this.groupBox_vsanSw_port.TabIndex = 152;
            this.groupBox_vsanSw_port.TabStop = false;
            this.groupBox_vsanSw_port.Text = "Selected Port / Domain ID";
            // 
            // button_vsanSw_addPort
            // 
            this.button_vsanSw_addPort.Enabled = false;
            this.button_vsanSw_addPort.Location = new System.Drawing.Point(8, 19);
            this.button_vsanSw_addPort.Name = "button_vsanSw_addPort";
            this.button_vsanSw_addPort.Size = new System.Drawing.Size(160, 25);
            this.button_vsanSw_addPort.TabIndex = 153;
            this.button_vsanSw_addPort.Text = "Add Port to VSAN";
            this.button_vsanSw_addPort.Click += new System.EventHandler(this.button_vsanSw_addPort_Click);
            // 
            // button_vsanSw_removePort
            // 
            this.button_vsanSw_removePort.Enabled = false;
            this.button_vsanSw_removePort.Location = new System.Drawing.Point(174, 19);
            this.button_vsanSw_removePort.Name = "button_vsanSw_removePort";
            this.button_vsanSw_removePort.Size = new System.Drawing.Size(160, 25);
            this.button_vsanSw_removePort.TabIndex = 154;
            this.button_vsanSw_removePort.Text = "Remove Port from VSAN";
            this.button_vsanSw_removePort.Click += new System.EventHandler(this.button_vsanSw_removePort_Click);
            // 
            // textBox_vsanSw_domainId
            // 
            this.textBox_vsanSw_domainId.Location = new System.Drawing.Point(8, 53);
            this.textBox_vsanSw_domainId.Name = "textBox_vsanSw_domainId";
            this.textBox_vsanSw_domainId.Size = new System.Drawing.Size(80, 20);
            this.textBox_vsanSw_domainId.TabIndex = 155;
            // 
            // button_vsanSw_setDomainId
            // 
            this.button_vsanSw_setDomainId.Location = new System.Drawing.Point(94, 51);
            this.button_vsanSw_setDomainId.Name = "button_vsanSw_setDomainId";
            this.button_vsanSw_setDomainId.Size = new System.Drawing.Size(130, 25);
            this.button_vsanSw_setDomainId.TabIndex = 156;
            this.button_vsanSw_setDomainId.Text = "Set Domain ID";
            this.button_vsanSw_setDomainId.Click += new System.EventHandler(this.button_vsanSw_setDomainId_Click);
            // 
            // button_load_engVsan
            // 
            this.button_load_engVsan.Location = new System.Drawing.Point(316, 514);
            this.button_load_engVsan.Name = "button_load_engVsan";
            this.button_load_engVsan.Size = new System.Drawing.Size(200, 25);
            this.button_load_engVsan.TabIndex = 157;
            this.button_load_engVsan.Text = "Load VSAN Config";
            this.button_load_engVsan.Click += new System.EventHandler(this.button_ECP_Load_Click);
            // 
            // groupBox_vsan_conf
            // 
            this.groupBox_vsan_conf.Controls.Add(this.button_vsan_confOn);
            this.groupBox_vsan_conf.Controls.Add(this.button_vsan_confOff);
            this.groupBox_vsan_conf.Controls.Add(this.label_vsanConfOnOff);
            this.groupBox_vsan_conf.Controls.Add(this.checkBox_vsan_forceSave);
            this.groupBox_vsan_conf.Location = new System.Drawing.Point(754, 420);
            this.groupBox_vsan_conf.Name = "groupBox_vsan_conf";
            this.groupBox_vsan_conf.Size = new System.Drawing.Size(430, 86);
            this.groupBox_vsan_conf.TabIndex = 158;
            this.groupBox_vsan_conf.TabStop = false;
            this.groupBox_vsan_conf.Text = "Config VSAN Option";
            // 
            // button_vsan_confOn
            // 
            this.button_vsan_confOn.BackColor = System.Drawing.Color.Yellow;
            this.button_vsan_confOn.Location = new System.Drawing.Point(8, 19);
            this.button_vsan_confOn.Name = "button_vsan_confOn";
            this.button_vsan_confOn.Size = new System.Drawing.Size(90, 25);
            this.button_vsan_confOn.TabIndex = 159;
            this.button_vsan_confOn.Text = "Turn ON";
            this.button_vsan_confOn.UseVisualStyleBackColor = false;
            this.button_vsan_confOn.Click += new System.EventHandler(this.button_vsan_confOn_Click);
            // 
            // button_vsan_confOff
            // 
            this.button_vsan_confOff.BackColor = System.Drawing.SystemColors.Control;
            this.button_vsan_confOff.Enabled = false;
            this.button_vsan_confOff.Location = new System.Drawing.Point(104, 19);
            this.button_vsan_confOff.Name = "button_vsan_confOff";
            this.button_vsan_confOff.Size = new System.Drawing.Size(90, 25);
            this.button_vsan_confOff.TabIndex = 160;
            this.button_vsan_confOff.Text = "Turn OFF";
            this.button_vsan_confOff.UseVisualStyleBackColor = false;
            this.button_vsan_confOff.Click += new System.EventHandler(this.button_vsan_confOff_Click);
            // 
            // label_vsanConfOnOff
            // 
            this.label_vsanConfOnOff.Location = new System.Drawing.Point(200, 24);
            this.label_vsanConfOnOff.Name = "label_vsanConfOnOff";
            this.label_vsanConfOnOff.Size = new System.Drawing.Size(220, 18);
            this.label_vsanConfOnOff.TabIndex = 161;
            this.label_vsanConfOnOff.Text = "Config VSAN Option OFF";
            // 
            // checkBox_vsan_forceSave
            // 
            this.checkBox_vsan_forceSave.Location = new System.Drawing.Point(8, 54);
            this.checkBox_vsan_forceSave.Name = "checkBox_vsan_forceSave";
            this.checkBox_vsan_forceSave.Size = new System.Drawing.Size(200, 20);
            this.checkBox_vsan_forceSave.TabIndex = 162;
            this.checkBox_vsan_forceSave.Text = "Force Saving";
            this.checkBox_vsan_forceSave.UseVisualStyleBackColor = true;
            this.checkBox_vsan_forceSave.CheckedChanged += new System.EventHandler(this.checkBox_vsan_forceSave_CheckedChanged);
            // 
            // groupBox_vsan_commit
            // 
            this.groupBox_vsan_commit.Controls.Add(this.button_vsan_commitChanges);
            this.groupBox_vsan_commit.Controls.Add(this.button_vsan_cancelChanges);
            this.groupBox_vsan_commit.Location = new System.Drawing.Point(754, 512);
            this.groupBox_vsan_commit.Name = "groupBox_vsan_commit";
            this.groupBox_vsan_commit.Size = new System.Drawing.Size(430, 56);
            this.groupBox_vsan_commit.TabIndex = 163;
            this.groupBox_vsan_commit.TabStop = false;
            this.groupBox_vsan_commit.Text = "Commit";
            // 
            // button_vsan_commitChanges
            // 
            this.button_vsan_commitChanges.Location = new System.Drawing.Point(8, 19);
            this.button_vsan_commitChanges.Name = "button_vsan_commitChanges";
            this.button_vsan_commitChanges.Size = new System.Drawing.Size(203, 25);
            this.button_vsan_commitChanges.TabIndex = 164;
            this.button_vsan_commitChanges.Text = "Commit VSAN Changes";
            this.button_vsan_commitChanges.Click += new System.EventHandler(this.button_vsan_commitChanges_Click);
            // 
            // button_vsan_cancelChanges
            // 
            this.button_vsan_cancelChanges.Location = new System.Drawing.Point(219, 19);
            this.button_vsan_cancelChanges.Name = "button_vsan_cancelChanges";
            this.button_vsan_cancelChanges.Size = new System.Drawing.Size(203, 25);
            this.button_vsan_cancelChanges.TabIndex = 165;
            this.button_vsan_cancelChanges.Text = "Cancel VSAN Changes";
            this.button_vsan_cancelChanges.Click += new System.EventHandler(this.button_vsan_cancelChanges_Click);
            // 
            // tabPage_zoning
            // 
            this.tabPage_zoning.Controls.Add(this.groupBox_zone_zoneSetList);
            this.tabPage_zoning.Controls.Add(this.groupBox_zone_zoneMem);
            this.tabPage_zoning.Location = new System.Drawing.Point(4, 22);
            this.tabPage_zoning.Name = "tabPage_zoning";
            this.tabPage_zoning.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage_zoning.Size = new System.Drawing.Size(1192, 774);
            this.tabPage_zoning.TabIndex = 166;
            this.tabPage_zoning.Text = "Zoning";
            this.tabPage_zoning.UseVisualStyleBackColor = true;
            // 
            // groupBox_zone_zoneSetList
            // 
            this.groupBox_zone_zoneSetList.Controls.Add(this.treeView_zone_zoneSetList);
            this.groupBox_zone_zoneSetList.Location = new System.Drawing.Point(8, 8);
            this.groupBox_zone_zoneSetList.Name = "groupBox_zone_zoneSetList";
            this.groupBox_zone_zoneSetList.Size = new System.Drawing.Size(580, 756);
            this.groupBox_zone_zoneSetList.TabIndex = 167;
            this.groupBox_zone_zoneSetList.TabStop = false;
            this.groupBox_zone_zoneSetList.Text = "Zone Sets";
            // 
            // treeView_zone_zoneSetList
            // 
            this.treeView_zone_zoneSetList.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.treeView_zone_zoneSetList.Location = new System.Drawing.Point(8, 20);
            this.treeView_zone_zoneSetList.Name = "treeView_zone_zoneSetList";
            treeNode1.Name = "node_zone_defaultZone";
            treeNode1.Text = "Default Zone";
            treeNode2.Name = "node_zone_defaultZoneSet";
            treeNode2.Text = "Default Zone Set";
            this.treeView_zone_zoneSetList.Nodes.AddRange(new System.Windows.Forms.TreeNode[] {
            treeNode2});
            this.treeView_zone_zoneSetList.Size = new System.Drawing.Size(564, 728);
            this.treeView_zone_zoneSetList.TabIndex = 168;
            this.treeView_zone_zoneSetList.KeyUp += new System.Windows.Forms.KeyEventHandler(this.treeView_zone_zoneSetList_KeyUp);
            // 
            // groupBox_zone_zoneMem
            // 
            this.groupBox_zone_zoneMem.Controls.Add(this.treeView_zone_zoneMem);
            this.groupBox_zone_zoneMem.Location = new System.Drawing.Point(596, 8);
            this.groupBox_zone_zoneMem.Name = "groupBox_zone_zoneMem";
            this.groupBox_zone_zoneMem.Size = new System.Drawing.Size(588, 756);
            this.groupBox_zone_zoneMem.TabIndex = 169;
            this.groupBox_zone_zoneMem.TabStop = false;
            this.groupBox_zone_zoneMem.Text = "Zone Members";
            // 
            // treeView_zone_zoneMem
            // 
            this.treeView_zone_zoneMem.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.treeView_zone_zoneMem.Location = new System.Drawing.Point(8, 20);
            this.treeView_zone_zoneMem.Name = "treeView_zone_zoneMem";
            this.treeView_zone_zoneMem.Size = new System.Drawing.Size(572, 728);
            this.treeView_zone_zoneMem.TabIndex = 170;
            // 
            // tabPage_sns
            // 
            this.tabPage_sns.Controls.Add(this.groupBox_sns_vsan);
            this.tabPage_sns.Controls.Add(this.dataGridView_sns_nodeList);
            this.tabPage_sns.Location = new System.Drawing.Point(4, 22);
            this.tabPage_sns.Name = "tabPage_sns";
            this.tabPage_sns.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage_sns.Size = new System.Drawing.Size(1192, 774);
            this.tabPage_sns.TabIndex = 171;
            this.tabPage_sns.Text = "Name Server";
            this.tabPage_sns.UseVisualStyleBackColor = true;
            // 
            // groupBox_sns_vsan
            // 
            this.groupBox_sns_vsan.Controls.Add(this.comboBox_sns_vsanList);
            this.groupBox_sns_vsan.Controls.Add(this.button_sns_refresh);
            this.groupBox_sns_vsan.Controls.Add(this.label_sns_vsanVlanSelected);
            this.groupBox_sns_vsan.Location = new System.Drawing.Point(8, 8);
            this.groupBox_sns_vsan.Name = "groupBox_sns_vsan";
            this.groupBox_sns_vsan.Size = new System.Drawing.Size(1176, 52);
            this.groupBox_sns_vsan.TabIndex = 172;
            this.groupBox_sns_vsan.TabStop = false;
            this.groupBox_sns_vsan.Text = "VSAN";
            // 
            // comboBox_sns_vsanList
            // 
            this.comboBox_sns_vsanList.FormattingEnabled = true;
            this.comboBox_sns_vsanList.Location = new System.Drawing.Point(8, 21);
            this.comboBox_sns_vsanList.Name = "comboBox_sns_vsanList";
            this.comboBox_sns_vsanList.Size = new System.Drawing.Size(120, 21);
            this.comboBox_sns_vsanList.TabIndex = 173;
            this.comboBox_sns_vsanList.SelectedIndexChanged += new System.EventHandler(this.comboBox_sns_vsanList_SelectedIndexChanged);
            // 
            // button_sns_refresh
            // 
            this.button_sns_refresh.Location = new System.Drawing.Point(136, 19);
            this.button_sns_refresh.Name = "button_sns_refresh";
            this.button_sns_refresh.Size = new System.Drawing.Size(120, 25);
            this.button_sns_refresh.TabIndex = 174;
            this.button_sns_refresh.Text = "Refresh";
            this.button_sns_refresh.Click += new System.EventHandler(this.button_sns_refresh_Click);
            // 
            // label_sns_vsanVlanSelected
            // 
            this.label_sns_vsanVlanSelected.Location = new System.Drawing.Point(264, 24);
            this.label_sns_vsanVlanSelected.Name = "label_sns_vsanVlanSelected";
            this.label_sns_vsanVlanSelected.Size = new System.Drawing.Size(900, 18);
            this.label_sns_vsanVlanSelected.TabIndex = 175;
            this.label_sns_vsanVlanSelected.Text = "No VSAN selected";
            // 
            // dataGridView_sns_nodeList
            // 
            this.dataGridView_sns_nodeList.AllowUserToAddRows = false;
            this.dataGridView_sns_nodeList.AllowUserToDeleteRows = false;
            this.dataGridView_sns_nodeList.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView_sns_nodeList.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.column_sns_idx,
            this.column_sns_switch,
            this.column_sns_domain,
            this.column_sns_phyPort,
            this.column_sns_portId,
            this.column_sns_npivPhy,
            this.column_sns_tgtInit,
            this.column_sns_fc4,
            this.column_sns_wwpn,
            this.column_sns_wwnn,
            this.column_sns_mac,
            this.column_sns_fabWwn,
            this.column_sns_symName});
            this.dataGridView_sns_nodeList.Location = new System.Drawing.Point(8, 68);
            this.dataGridView_sns_nodeList.Name = "dataGridView_sns_nodeList";
            this.dataGridView_sns_nodeList.ReadOnly = true;
            this.dataGridView_sns_nodeList.RowHeadersVisible = false;
            this.dataGridView_sns_nodeList.Size = new System.Drawing.Size(1176, 696);
            this.dataGridView_sns_nodeList.TabIndex = 176;
            // 
            // column_sns_idx
            // 
            this.column_sns_idx.HeaderText = "Index";
            this.column_sns_idx.Name = "column_sns_idx";
            this.column_sns_idx.ReadOnly = true;
            // 
            // column_sns_switch
            // 
            this.column_sns_switch.HeaderText = "Switch";
            this.column_sns_switch.Name = "column_sns_switch";
            this.column_sns_switch.ReadOnly = true;
            // 
            // column_sns_domain
            // 
            this.column_sns_domain.HeaderText = "Domain";
            this.column_sns_domain.Name = "column_sns_domain";
            this.column_sns_domain.ReadOnly = true;
            // 
            // column_sns_phyPort
            // 
            this.column_sns_phyPort.HeaderText = "Phys Port";
            this.column_sns_phyPort.Name = "column_sns_phyPort";
            this.column_sns_phyPort.ReadOnly = true;
            // 
            // column_sns_portId
            // 
            this.column_sns_portId.HeaderText = "Port ID";
            this.column_sns_portId.Name = "column_sns_portId";
            this.column_sns_portId.ReadOnly = true;
            // 
            // column_sns_npivPhy
            // 
            this.column_sns_npivPhy.HeaderText = "NPIV/PHY";
            this.column_sns_npivPhy.Name = "column_sns_npivPhy";
            this.column_sns_npivPhy.ReadOnly = true;
            // 
            // column_sns_tgtInit
            // 
            this.column_sns_tgtInit.HeaderText = "Tgt/Init";
            this.column_sns_tgtInit.Name = "column_sns_tgtInit";
            this.column_sns_tgtInit.ReadOnly = true;
            // 
            // column_sns_fc4
            // 
            this.column_sns_fc4.HeaderText = "FC4";
            this.column_sns_fc4.Name = "column_sns_fc4";
            this.column_sns_fc4.ReadOnly = true;
            // 
            // column_sns_wwpn
            // 
            this.column_sns_wwpn.HeaderText = "WWPN";
            this.column_sns_wwpn.Name = "column_sns_wwpn";
            this.column_sns_wwpn.ReadOnly = true;
            // 
            // column_sns_wwnn
            // 
            this.column_sns_wwnn.HeaderText = "WWNN";
            this.column_sns_wwnn.Name = "column_sns_wwnn";
            this.column_sns_wwnn.ReadOnly = true;
            // 
            // column_sns_mac
            // 
            this.column_sns_mac.HeaderText = "MAC";
            this.column_sns_mac.Name = "column_sns_mac";
            this.column_sns_mac.ReadOnly = true;
            // 
            // column_sns_fabWwn
            // 
            this.column_sns_fabWwn.HeaderText = "Fabric WWN";
            this.column_sns_fabWwn.Name = "column_sns_fabWwn";
            this.column_sns_fabWwn.ReadOnly = true;
            // 
            // column_sns_symName
            // 
            this.column_sns_symName.HeaderText = "Symbolic Name";
            this.column_sns_symName.Name = "column_sns_symName";
            this.column_sns_symName.ReadOnly = true;
            // 
            // tabPage_trace
            // 
            this.tabPage_trace.Controls.Add(this.groupBox_trace_ctrl);
            this.tabPage_trace.Controls.Add(this.groupBox_trace_entry);
            this.tabPage_trace.Controls.Add(this.groupBox_trace_detail);
            this.tabPage_trace.Controls.Add(this.groupBox_trace_data);
            this.tabPage_trace.Location = new System.Drawing.Point(4, 22);
            this.tabPage_trace.Name = "tabPage_trace";
            this.tabPage_trace.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage_trace.Size = new System.Drawing.Size(1192, 774);
            this.tabPage_trace.TabIndex = 177;
            this.tabPage_trace.Text = "Trace";
            this.tabPage_trace.UseVisualStyleBackColor = true;
            // 
            // groupBox_trace_ctrl
            // 
            this.groupBox_trace_ctrl.Controls.Add(this.comboBox_trace_entityType);
            this.groupBox_trace_ctrl.Controls.Add(this.comboBox_trace_port);
            this.groupBox_trace_ctrl.Controls.Add(this.textBox_trace_frequence);
            this.groupBox_trace_ctrl.Controls.Add(this.button_trace_startStop);
            this.groupBox_trace_ctrl.Controls.Add(this.button_trace_load);
            this.groupBox_trace_ctrl.Controls.Add(this.button_trace_save);
            this.groupBox_trace_ctrl.Controls.Add(this.button_trace_saveWireshark);
            this.groupBox_trace_ctrl.Location = new System.Drawing.Point(8, 8);
            this.groupBox_trace_ctrl.Name = "groupBox_trace_ctrl";
            this.groupBox_trace_ctrl.Size = new System.Drawing.Size(1176, 56);
            this.groupBox_trace_ctrl.TabIndex = 178;
            this.groupBox_trace_ctrl.TabStop = false;
            this.groupBox_trace_ctrl.Text = "Trace Control (entity type, port, collect frequency)";
            // 
            // comboBox_trace_entityType
            // 
            this.comboBox_trace_entityType.FormattingEnabled = true;
            this.comboBox_trace_entityType.Items.AddRange(new object[] {
            "Client Host",
            "Storage Device",
            "SAN Switch"});
            this.comboBox_trace_entityType.Location = new System.Drawing.Point(8, 21);
            this.comboBox_trace_entityType.Name = "comboBox_trace_entityType";
            this.comboBox_trace_entityType.Size = new System.Drawing.Size(140, 21);
            this.comboBox_trace_entityType.TabIndex = 179;
            this.comboBox_trace_entityType.SelectedIndexChanged += new System.EventHandler(this.comboBox_trace_entityType_SelectedIndexChanged);
            // 
            // comboBox_trace_port
            // 
            this.comboBox_trace_port.FormattingEnabled = true;
            this.comboBox_trace_port.Location = new System.Drawing.Point(156, 21);
            this.comboBox_trace_port.Name = "comboBox_trace_port";
            this.comboBox_trace_port.Size = new System.Drawing.Size(300, 21);
            this.comboBox_trace_port.TabIndex = 180;
            this.comboBox_trace_port.SelectedIndexChanged += new System.EventHandler(this.comboBox_trace_port_SelectedIndexChanged);
            // 
            // textBox_trace_frequence
            // 
            this.textBox_trace_frequence.Location = new System.Drawing.Point(464, 21);
            this.textBox_trace_frequence.Name = "textBox_trace_frequence";
            this.textBox_trace_frequence.Size = new System.Drawing.Size(50, 20);
            this.textBox_trace_frequence.TabIndex = 181;
            this.textBox_trace_frequence.Text = "5";
            // 
            // button_trace_startStop
            // 
            this.button_trace_startStop.BackColor = System.Drawing.SystemColors.Control;
            this.button_trace_startStop.Location = new System.Drawing.Point(522, 19);
            this.button_trace_startStop.Name = "button_trace_startStop";
            this.button_trace_startStop.Size = new System.Drawing.Size(100, 25);
            this.button_trace_startStop.TabIndex = 182;
            this.button_trace_startStop.Text = "Start";
            this.button_trace_startStop.UseVisualStyleBackColor = false;
            this.button_trace_startStop.Click += new System.EventHandler(this.button_trace_startStop_Click);
            // 
            // button_trace_load
            // 
            this.button_trace_load.Location = new System.Drawing.Point(628, 19);
            this.button_trace_load.Name = "button_trace_load";
            this.button_trace_load.Size = new System.Drawing.Size(100, 25);
            this.button_trace_load.TabIndex = 183;
            this.button_trace_load.Text = "Load";
            this.button_trace_load.Click += new System.EventHandler(this.button_trace_load_Click);
            // 
            // button_trace_save
            // 
            this.button_trace_save.Location = new System.Drawing.Point(734, 19);
            this.button_trace_save.Name = "button_trace_save";
            this.button_trace_save.Size = new System.Drawing.Size(100, 25);
            this.button_trace_save.TabIndex = 184;
            this.button_trace_save.Text = "Save";
            this.button_trace_save.Click += new System.EventHandler(this.button_trace_save_Click);
            // 
            // button_trace_saveWireshark
            // 
            this.button_trace_saveWireshark.Location = new System.Drawing.Point(840, 19);
            this.button_trace_saveWireshark.Name = "button_trace_saveWireshark";
            this.button_trace_saveWireshark.Size = new System.Drawing.Size(160, 25);
            this.button_trace_saveWireshark.TabIndex = 185;
            this.button_trace_saveWireshark.Text = "Save for Wireshark";
            this.button_trace_saveWireshark.Click += new System.EventHandler(this.button_trace_saveWireshark_Click);
            // 
            // groupBox_trace_entry
            // 
            this.groupBox_trace_entry.Controls.Add(this.treeView_trace_entry);
            this.groupBox_trace_entry.Location = new System.Drawing.Point(8, 72);
            this.groupBox_trace_entry.Name = "groupBox_trace_entry";
            this.groupBox_trace_entry.Size = new System.Drawing.Size(580, 400);
            this.groupBox_trace_entry.TabIndex = 186;
            this.groupBox_trace_entry.TabStop = false;
            this.groupBox_trace_entry.Text = "Trace Entries";
            // 
            // treeView_trace_entry
            // 
            this.treeView_trace_entry.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.treeView_trace_entry.Location = new System.Drawing.Point(8, 20);
            this.treeView_trace_entry.Name = "treeView_trace_entry";
            this.treeView_trace_entry.Size = new System.Drawing.Size(564, 372);
            this.treeView_trace_entry.TabIndex = 187;
            this.treeView_trace_entry.NodeMouseClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.treeView_trace_entry_NodeMouseClick);
            this.treeView_trace_entry.KeyUp += new System.Windows.Forms.KeyEventHandler(this.treeView_trace_entry_KeyUp);
            // 
            // groupBox_trace_detail
            // 
            this.groupBox_trace_detail.Controls.Add(this.treeView_trace_detail);
            this.groupBox_trace_detail.Location = new System.Drawing.Point(596, 72);
            this.groupBox_trace_detail.Name = "groupBox_trace_detail";
            this.groupBox_trace_detail.Size = new System.Drawing.Size(588, 400);
            this.groupBox_trace_detail.TabIndex = 188;
            this.groupBox_trace_detail.TabStop = false;
            this.groupBox_trace_detail.Text = "Frame Detail";
            // 
            // treeView_trace_detail
            // 
            this.treeView_trace_detail.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.treeView_trace_detail.Location = new System.Drawing.Point(8, 20);
            this.treeView_trace_detail.Name = "treeView_trace_detail";
            this.treeView_trace_detail.Size = new System.Drawing.Size(572, 372);
            this.treeView_trace_detail.TabIndex = 189;
            this.treeView_trace_detail.NodeMouseClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.treeView_trace_detail_NodeMouseClick);
            this.treeView_trace_detail.KeyUp += new System.Windows.Forms.KeyEventHandler(this.treeView_trace_detail_KeyUp);
            // 
            // groupBox_trace_data
            // 
            this.groupBox_trace_data.Controls.Add(this.richTextBox_trace_index);
            this.groupBox_trace_data.Controls.Add(this.richTextBox_trace_hex);
            this.groupBox_trace_data.Controls.Add(this.richTextBox_trace_ascii);
            this.groupBox_trace_data.Location = new System.Drawing.Point(8, 480);
            this.groupBox_trace_data.Name = "groupBox_trace_data";
            this.groupBox_trace_data.Size = new System.Drawing.Size(1176, 284);
            this.groupBox_trace_data.TabIndex = 190;
            this.groupBox_trace_data.TabStop = false;
            this.groupBox_trace_data.Text = "Frame Data";
            // 
            // richTextBox_trace_index
            // 
            this.richTextBox_trace_index.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.richTextBox_trace_index.Location = new System.Drawing.Point(8, 20);
            this.richTextBox_trace_index.Name = "richTextBox_trace_index";
            this.richTextBox_trace_index.ReadOnly = true;
            this.richTextBox_trace_index.Size = new System.Drawing.Size(60, 256);
            this.richTextBox_trace_index.TabIndex = 191;
            this.richTextBox_trace_index.Text = "";
            this.richTextBox_trace_index.WordWrap = false;
            // 
            // richTextBox_trace_hex
            // 
            this.richTextBox_trace_hex.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.richTextBox_trace_hex.HideSelection = false;
            this.richTextBox_trace_hex.Location = new System.Drawing.Point(74, 20);
            this.richTextBox_trace_hex.Name = "richTextBox_trace_hex";
            this.richTextBox_trace_hex.ReadOnly = true;
            this.richTextBox_trace_hex.Size = new System.Drawing.Size(420, 256);
            this.richTextBox_trace_hex.TabIndex = 192;
            this.richTextBox_trace_hex.Text = "";
            this.richTextBox_trace_hex.WordWrap = false;
            // 
            // richTextBox_trace_ascii
            // 
            this.richTextBox_trace_ascii.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.richTextBox_trace_ascii.HideSelection = false;
            this.richTextBox_trace_ascii.Location = new System.Drawing.Point(500, 20);
            this.richTextBox_trace_ascii.Name = "richTextBox_trace_ascii";
            this.richTextBox_trace_ascii.ReadOnly = true;
            this.richTextBox_trace_ascii.Size = new System.Drawing.Size(180, 256);
            this.richTextBox_trace_ascii.TabIndex = 193;
            this.richTextBox_trace_ascii.Text = "";
            this.richTextBox_trace_ascii.WordWrap = false;
            // 
            // tabPage_ioStats
            // 
            this.tabPage_ioStats.Controls.Add(this.groupBox_node_ioStats);
            this.tabPage_ioStats.Controls.Add(this.groupBox_node_ioStats_ctrl);
            this.tabPage_ioStats.Controls.Add(this.groupBox_node_ioStats_ioType);
            this.tabPage_ioStats.Controls.Add(this.groupBox_node_ioStats_iops);
            this.tabPage_ioStats.Controls.Add(this.groupBox_node_ioStats_thruput);
            this.tabPage_ioStats.Controls.Add(this.groupBox_node_ioStats_resp);
            this.tabPage_ioStats.Controls.Add(this.groupBox_node_ioStats_simtime);
            this.tabPage_ioStats.Controls.Add(this.panel_node_xyPlot);
            this.tabPage_ioStats.Location = new System.Drawing.Point(4, 22);
            this.tabPage_ioStats.Name = "tabPage_ioStats";
            this.tabPage_ioStats.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage_ioStats.Size = new System.Drawing.Size(1192, 774);
            this.tabPage_ioStats.TabIndex = 194;
            this.tabPage_ioStats.Text = "IO Statistics";
            this.tabPage_ioStats.UseVisualStyleBackColor = true;
            // 
            // groupBox_node_ioStats
            // 
            this.groupBox_node_ioStats.Controls.Add(this.treeView_node_ioStats);
            this.groupBox_node_ioStats.Location = new System.Drawing.Point(8, 8);
            this.groupBox_node_ioStats.Name = "groupBox_node_ioStats";
            this.groupBox_node_ioStats.Size = new System.Drawing.Size(360, 756);
            this.groupBox_node_ioStats.TabIndex = 195;
            this.groupBox_node_ioStats.TabStop = false;
            this.groupBox_node_ioStats.Text = "Hosts and SCSI Devices";
            // 
            // treeView_node_ioStats
            // 
            this.treeView_node_ioStats.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.treeView_node_ioStats.Location = new System.Drawing.Point(8, 20);
            this.treeView_node_ioStats.Name = "treeView_node_ioStats";
            this.treeView_node_ioStats.Size = new System.Drawing.Size(344, 728);
            this.treeView_node_ioStats.TabIndex = 196;
            this.treeView_node_ioStats.NodeMouseClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.treeView_node_ioStats_NodeMouseClick);
            this.treeView_node_ioStats.KeyUp += new System.Windows.Forms.KeyEventHandler(this.treeView_node_ioStats_KeyUp);
            // 
            // groupBox_node_ioStats_ctrl
            // 
            this.groupBox_node_ioStats_ctrl.Controls.Add(this.button_node_ioStats_load);
            this.groupBox_node_ioStats_ctrl.Controls.Add(this.textBox_node_ioStats_autoRefresh);
            this.groupBox_node_ioStats_ctrl.Controls.Add(this.checkBox_node_ioStats_autoRefresh);
            this.groupBox_node_ioStats_ctrl.Controls.Add(this.button_node_ioStats_openXyPlot);
            this.groupBox_node_ioStats_ctrl.Location = new System.Drawing.Point(376, 8);
            this.groupBox_node_ioStats_ctrl.Name = "groupBox_node_ioStats_ctrl";
            this.groupBox_node_ioStats_ctrl.Size = new System.Drawing.Size(500, 56);
            this.groupBox_node_ioStats_ctrl.TabIndex = 197;
            this.groupBox_node_ioStats_ctrl.TabStop = false;
            this.groupBox_node_ioStats_ctrl.Text = "Collect IO Statistics (auto refresh period)";
            // 
            // button_node_ioStats_load
            // 
            this.button_node_ioStats_load.Location = new System.Drawing.Point(8, 19);
            this.button_node_ioStats_load.Name = "button_node_ioStats_load";
            this.button_node_ioStats_load.Size = new System.Drawing.Size(150, 25);
            this.button_node_ioStats_load.TabIndex = 198;
            this.button_node_ioStats_load.Text = "Load IO Statistics";
            this.button_node_ioStats_load.Click += new System.EventHandler(this.button_node_ioStats_load_Click);
            // 
            // textBox_node_ioStats_autoRefresh
            // 
            this.textBox_node_ioStats_autoRefresh.Location = new System.Drawing.Point(166, 21);
            this.textBox_node_ioStats_autoRefresh.Name = "textBox_node_ioStats_autoRefresh";
            this.textBox_node_ioStats_autoRefresh.Size = new System.Drawing.Size(50, 20);
            this.textBox_node_ioStats_autoRefresh.TabIndex = 199;
            this.textBox_node_ioStats_autoRefresh.Text = "5";
            // 
            // checkBox_node_ioStats_autoRefresh
            // 
            this.checkBox_node_ioStats_autoRefresh.Location = new System.Drawing.Point(224, 21);
            this.checkBox_node_ioStats_autoRefresh.Name = "checkBox_node_ioStats_autoRefresh";
            this.checkBox_node_ioStats_autoRefresh.Size = new System.Drawing.Size(110, 20);
            this.checkBox_node_ioStats_autoRefresh.TabIndex = 200;
            this.checkBox_node_ioStats_autoRefresh.Text = "Auto Refresh";
            this.checkBox_node_ioStats_autoRefresh.UseVisualStyleBackColor = true;
            this.checkBox_node_ioStats_autoRefresh.CheckedChanged += new System.EventHandler(this.checkBox_node_ioStats_autoRefresh_CheckedChanged);
            // 
            // button_node_ioStats_openXyPlot
            // 
            this.button_node_ioStats_openXyPlot.Location = new System.Drawing.Point(340, 19);
            this.button_node_ioStats_openXyPlot.Name = "button_node_ioStats_openXyPlot";
            this.button_node_ioStats_openXyPlot.Size = new System.Drawing.Size(150, 25);
            this.button_node_ioStats_openXyPlot.TabIndex = 201;
            this.button_node_ioStats_openXyPlot.Text = "Open XY Plot";
            this.button_node_ioStats_openXyPlot.Click += new System.EventHandler(this.button_node_ioStats_openXyPlot_Click);
            // 
            // groupBox_node_ioStats_ioType
            // 
            this.groupBox_node_ioStats_ioType.Controls.Add(this.radioButton_node_ioStats_allIo);
            this.groupBox_node_ioStats_ioType.Controls.Add(this.radioButton_node_ioStats_readIo);
            this.groupBox_node_ioStats_ioType.Controls.Add(this.radioButton_node_ioStats_writeIo);
            this.groupBox_node_ioStats_ioType.Location = new System.Drawing.Point(376, 72);
            this.groupBox_node_ioStats_ioType.Name = "groupBox_node_ioStats_ioType";
            this.groupBox_node_ioStats_ioType.Size = new System.Drawing.Size(500, 50);
            this.groupBox_node_ioStats_ioType.TabIndex = 202;
            this.groupBox_node_ioStats_ioType.TabStop = false;
            this.groupBox_node_ioStats_ioType.Text = "IO Type";
            // 
            // radioButton_node_ioStats_allIo
            // 
            this.radioButton_node_ioStats_allIo.Checked = true;
            this.radioButton_node_ioStats_allIo.Location = new System.Drawing.Point(8, 20);
            this.radioButton_node_ioStats_allIo.Name = "radioButton_node_ioStats_allIo";
            this.radioButton_node_ioStats_allIo.Size = new System.Drawing.Size(100, 20);
            this.radioButton_node_ioStats_allIo.TabIndex = 203;
            this.radioButton_node_ioStats_allIo.TabStop = true;
            this.radioButton_node_ioStats_allIo.Text = "All IO";
            this.radioButton_node_ioStats_allIo.UseVisualStyleBackColor = true;
            this.radioButton_node_ioStats_allIo.CheckedChanged += new System.EventHandler(this.radioButton_node_ioStats_allIo_CheckedChanged);
            // 
            // radioButton_node_ioStats_readIo
            // 
            this.radioButton_node_ioStats_readIo.Location = new System.Drawing.Point(114, 20);
            this.radioButton_node_ioStats_readIo.Name = "radioButton_node_ioStats_readIo";
            this.radioButton_node_ioStats_readIo.Size = new System.Drawing.Size(100, 20);
            this.radioButton_node_ioStats_readIo.TabIndex = 204;
            this.radioButton_node_ioStats_readIo.Text = "Read IO";
            this.radioButton_node_ioStats_readIo.UseVisualStyleBackColor = true;
            this.radioButton_node_ioStats_readIo.CheckedChanged += new System.EventHandler(this.radioButton_node_ioStats_readIo_CheckedChanged);
            // 
            // radioButton_node_ioStats_writeIo
            // 
            this.radioButton_node_ioStats_writeIo.Location = new System.Drawing.Point(220, 20);
            this.radioButton_node_ioStats_writeIo.Name = "radioButton_node_ioStats_writeIo";
            this.radioButton_node_ioStats_writeIo.Size = new System.Drawing.Size(100, 20);
            this.radioButton_node_ioStats_writeIo.TabIndex = 205;
            this.radioButton_node_ioStats_writeIo.Text = "Write IO";
            this.radioButton_node_ioStats_writeIo.UseVisualStyleBackColor = true;
            this.radioButton_node_ioStats_writeIo.CheckedChanged += new System.EventHandler(this.radioButton_node_ioStats_writeIo_CheckedChanged);
            // 
            // groupBox_node_ioStats_iops
            // 
            this.groupBox_node_ioStats_iops.Controls.Add(this.textBox_node_ioStats_iops);
            this.groupBox_node_ioStats_iops.Location = new System.Drawing.Point(376, 130);
            this.groupBox_node_ioStats_iops.Name = "groupBox_node_ioStats_iops";
            this.groupBox_node_ioStats_iops.Size = new System.Drawing.Size(120, 50);
            this.groupBox_node_ioStats_iops.TabIndex = 206;
            this.groupBox_node_ioStats_iops.TabStop = false;
            this.groupBox_node_ioStats_iops.Text = "IOPS";
            // 
            // textBox_node_ioStats_iops
            // 
            this.textBox_node_ioStats_iops.Location = new System.Drawing.Point(8, 20);
            this.textBox_node_ioStats_iops.Name = "textBox_node_ioStats_iops";
            this.textBox_node_ioStats_iops.ReadOnly = true;
            this.textBox_node_ioStats_iops.Size = new System.Drawing.Size(104, 20);
            this.textBox_node_ioStats_iops.TabIndex = 207;
            // 
            // groupBox_node_ioStats_thruput
            // 
            this.groupBox_node_ioStats_thruput.Controls.Add(this.textBox_node_ioStats_thruput);
            this.groupBox_node_ioStats_thruput.Location = new System.Drawing.Point(504, 130);
            this.groupBox_node_ioStats_thruput.Name = "groupBox_node_ioStats_thruput";
            this.groupBox_node_ioStats_thruput.Size = new System.Drawing.Size(120, 50);
            this.groupBox_node_ioStats_thruput.TabIndex = 208;
            this.groupBox_node_ioStats_thruput.TabStop = false;
            this.groupBox_node_ioStats_thruput.Text = "Throughput (MB/s)";
            // 
            // textBox_node_ioStats_thruput
            // 
            this.textBox_node_ioStats_thruput.Location = new System.Drawing.Point(8, 20);
            this.textBox_node_ioStats_thruput.Name = "textBox_node_ioStats_thruput";
            this.textBox_node_ioStats_thruput.ReadOnly = true;
            this.textBox_node_ioStats_thruput.Size = new System.Drawing.Size(104, 20);
            this.textBox_node_ioStats_thruput.TabIndex = 209;
            // 
            // groupBox_node_ioStats_resp
            // 
            this.groupBox_node_ioStats_resp.Controls.Add(this.textBox_node_ioStats_resp);
            this.groupBox_node_ioStats_resp.Location = new System.Drawing.Point(632, 130);
            this.groupBox_node_ioStats_resp.Name = "groupBox_node_ioStats_resp";
            this.groupBox_node_ioStats_resp.Size = new System.Drawing.Size(120, 50);
            this.groupBox_node_ioStats_resp.TabIndex = 210;
            this.groupBox_node_ioStats_resp.TabStop = false;
            this.groupBox_node_ioStats_resp.Text = "Response (ms)";
            // 
            // textBox_node_ioStats_resp
            // 
            this.textBox_node_ioStats_resp.Location = new System.Drawing.Point(8, 20);
            this.textBox_node_ioStats_resp.Name = "textBox_node_ioStats_resp";
            this.textBox_node_ioStats_resp.ReadOnly = true;
            this.textBox_node_ioStats_resp.Size = new System.Drawing.Size(104, 20);
            this.textBox_node_ioStats_resp.TabIndex = 211;
            // 
            // groupBox_node_ioStats_simtime
            // 
            this.groupBox_node_ioStats_simtime.Controls.Add(this.textBox_node_ioStats_simtime);
            this.groupBox_node_ioStats_simtime.Location = new System.Drawing.Point(760, 130);
            this.groupBox_node_ioStats_simtime.Name = "groupBox_node_ioStats_simtime";
            this.groupBox_node_ioStats_simtime.Size = new System.Drawing.Size(120, 50);
            this.groupBox_node_ioStats_simtime.TabIndex = 212;
            this.groupBox_node_ioStats_simtime.TabStop = false;
            this.groupBox_node_ioStats_simtime.Text = "Sim Time (s)";
            // 
            // textBox_node_ioStats_simtime
            // 
            this.textBox_node_ioStats_simtime.Location = new System.Drawing.Point(8, 20);
            this.textBox_node_ioStats_simtime.Name = "textBox_node_ioStats_simtime";
            this.textBox_node_ioStats_simtime.ReadOnly = true;
            this.textBox_node_ioStats_simtime.Size = new System.Drawing.Size(104, 20);
            this.textBox_node_ioStats_simtime.TabIndex = 213;
            // 
            // panel_node_xyPlot
            // 
            this.panel_node_xyPlot.Controls.Add(this.chart1);
            this.panel_node_xyPlot.Controls.Add(this.button_node_closeXyPlot);
            this.panel_node_xyPlot.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel_node_xyPlot.Location = new System.Drawing.Point(376, 188);
            this.panel_node_xyPlot.Name = "panel_node_xyPlot";
            this.panel_node_xyPlot.Size = new System.Drawing.Size(808, 576);
            this.panel_node_xyPlot.TabIndex = 214;
            this.panel_node_xyPlot.Visible = false;
            // 
            // chart1
            // 
            chartArea1.Name = "ChartArea1";
            this.chart1.ChartAreas.Add(chartArea1);
            this.chart1.Location = new System.Drawing.Point(4, 4);
            this.chart1.Name = "chart1";
            this.chart1.Size = new System.Drawing.Size(798, 534);
            series1.ChartArea = "ChartArea1";
            series1.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line;
            series1.Name = "Series1";
            this.chart1.Series.Add(series1);
            this.chart1.TabIndex = 215;
            title1.Name = "Title1";
            title1.Text = "IOPS";
            this.chart1.Titles.Add(title1);
            // 
            // button_node_closeXyPlot
            // 
            this.button_node_closeXyPlot.Location = new System.Drawing.Point(4, 544);
            this.button_node_closeXyPlot.Name = "button_node_closeXyPlot";
            this.button_node_closeXyPlot.Size = new System.Drawing.Size(100, 25);
            this.button_node_closeXyPlot.TabIndex = 216;
            this.button_node_closeXyPlot.Text = "Close";
            this.button_node_closeXyPlot.Click += new System.EventHandler(this.button_node_closeXyPlot_Click);
            // 
            // contextMenuStrip_node_nlItems
            // 
            this.contextMenuStrip_node_nlItems.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItem_iOGeneratorAddNewOne,
            this.toolStripMenuItem_ioGeneratorRoot,
            this.toolStripMenuItem_scsiDevicesScanDevicesFastCommit,
            this.toolStripMenuItem_scsiQueueDepth,
            this.toolStripMenuItem_logicalUnitsAddNewLun,
            this.toolStripMenuItem_tgtLunRoot,
            this.toolStripMenuItem_clientHostsAddNewClient,
            this.toolStripMenuItem_clientHostRoot,
            this.toolStripMenuItem_nodeOffline_entityAlias,
            this.toolStripMenuItem_nodeOffline_adaptVendor,
            this.toolStripMenuItem_nodeOffline_adaptCnt,
            this.toolStripMenuItem_nodeOffline_adaptPortCnt,
            this.toolStripMenuItem_nodeOffline_entityCpuCnt,
            this.toolStripMenuItem_nodeOffline_entityCpuModel,
            this.toolStripMenuItem_nodeOffline_adaptFcoe,
            this.toolStripMenuItem_nodeOffline_feibCpuCnt,
            this.toolStripMenuItem_nodeOffline_feibCpuModel,
            this.toolStripMenuItem_nodeOffline_removeIoGen,
            this.toolStripMenuItem_nodeOffline_removeTgtLun,
            this.toolStripMenuItem_nodeOffline_removeClient,
            this.toolStripMenuItem_nodeOffline_setBackendActive,
            this.toolStripMenuItem_nodeOffline_undoLastNodeItem});
            this.contextMenuStrip_node_nlItems.Name = "contextMenuStrip_node_nlItems";
            this.contextMenuStrip_node_nlItems.Size = new System.Drawing.Size(261, 488);
            // 
            // contextMenuStrip_node_alItems
            // 
            this.contextMenuStrip_node_alItems.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItem_nodeOffline_dataRate,
            this.toolStripMenuItem_nodeOffline_topo,
            this.toolStripMenuItem_nodeOffline_rxBuf,
            this.toolStripMenuItem_nodeOffline_exchCnt,
            this.toolStripMenuItem_nodeOffline_sfp,
            this.toolStripMenuItem_nodeOffline_addNpiv,
            this.toolStripMenuItem_nodeOffline_removeNpiv,
            this.toolStripMenuItem_nodeOffline_removeClientInit,
            this.toolStripMenuItem_nodeOffline_removeClientTgt,
            this.toolStripMenuItem_nodeOffline_removeClientLun,
            this.toolStripMenuItem_nodeOffline_backendDist,
            this.toolStripMenuItem_nodeOffline_backendResp,
            this.toolStripMenuItem_nodeOffline_undoLastAttrItem});
            this.contextMenuStrip_node_alItems.Name = "contextMenuStrip_node_alItems";
            this.contextMenuStrip_node_alItems.Size = new System.Drawing.Size(241, 290);
            // 
            // toolStripMenuItem_iOGeneratorAddNewOne
            // 
            this.toolStripMenuItem_iOGeneratorAddNewOne.Name = "toolStripMenuItem_iOGeneratorAddNewOne";
            this.toolStripMenuItem_iOGeneratorAddNewOne.Size = new System.Drawing.Size(260, 22);
            this.toolStripMenuItem_iOGeneratorAddNewOne.Text = "Add New IO Generator";
            this.toolStripMenuItem_iOGeneratorAddNewOne.Click += new System.EventHandler(this.toolStripMenuItem_iOGeneratorAddNewOne_Click);
            // 
            // toolStripMenuItem_ioGeneratorRoot
            // 
            this.toolStripMenuItem_ioGeneratorRoot.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItem_ioGenEnable,
            this.toolStripMenuItem_ioGenDisable,
            this.toolStripMenuItem_ioGenAttrTgtLun,
            this.toolStripMenuItem_ioGenAttrOutstd,
            this.toolStripMenuItem_ioGenAttrReqSize,
            this.toolStripMenuItem_ioGenAttrReqUnit,
            this.toolStripMenuItem_ioGenAttrRdRatio,
            this.toolStripMenuItem_ioGenAttrSeqRatio,
            this.toolStripMenuItem_ioGenCommitAttrChanges});
            this.toolStripMenuItem_ioGeneratorRoot.Name = "toolStripMenuItem_ioGeneratorRoot";
            this.toolStripMenuItem_ioGeneratorRoot.Size = new System.Drawing.Size(260, 22);
            this.toolStripMenuItem_ioGeneratorRoot.Text = "IO Generator";
            // 
            // toolStripMenuItem_ioGenEnable
            // 
            this.toolStripMenuItem_ioGenEnable.Name = "toolStripMenuItem_ioGenEnable";
            this.toolStripMenuItem_ioGenEnable.Size = new System.Drawing.Size(230, 22);
            this.toolStripMenuItem_ioGenEnable.Text = "Enable";
            this.toolStripMenuItem_ioGenEnable.Click += new System.EventHandler(this.toolStripMenuItem_ioGenEnable_Click);
            // 
            // toolStripMenuItem_ioGenDisable
            // 
            this.toolStripMenuItem_ioGenDisable.Name = "toolStripMenuItem_ioGenDisable";
            this.toolStripMenuItem_ioGenDisable.Size = new System.Drawing.Size(230, 22);
            this.toolStripMenuItem_ioGenDisable.Text = "Disable";
            this.toolStripMenuItem_ioGenDisable.Click += new System.EventHandler(this.toolStripMenuItem_ioGenDisable_Click);
            // 
            // toolStripMenuItem_ioGenAttrTgtLun
            // 
            this.toolStripMenuItem_ioGenAttrTgtLun.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripComboBox_ioGenAttrTgtLun});
            this.toolStripMenuItem_ioGenAttrTgtLun.Name = "toolStripMenuItem_ioGenAttrTgtLun";
            this.toolStripMenuItem_ioGenAttrTgtLun.Size = new System.Drawing.Size(230, 22);
            this.toolStripMenuItem_ioGenAttrTgtLun.Text = "Target LUN";
            // 
            // toolStripComboBox_ioGenAttrTgtLun
            // 
            this.toolStripComboBox_ioGenAttrTgtLun.Name = "toolStripComboBox_ioGenAttrTgtLun";
            this.toolStripComboBox_ioGenAttrTgtLun.Size = new System.Drawing.Size(160, 23);
            // 
            // toolStripMenuItem_ioGenAttrOutstd
            // 
            this.toolStripMenuItem_ioGenAttrOutstd.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripTextBox_ioGenAttrOutstd});
            this.toolStripMenuItem_ioGenAttrOutstd.Name = "toolStripMenuItem_ioGenAttrOutstd";
            this.toolStripMenuItem_ioGenAttrOutstd.Size = new System.Drawing.Size(230, 22);
            this.toolStripMenuItem_ioGenAttrOutstd.Text = "Max Outstanding IOs";
            // 
            // toolStripTextBox_ioGenAttrOutstd
            // 
            this.toolStripTextBox_ioGenAttrOutstd.Name = "toolStripTextBox_ioGenAttrOutstd";
            this.toolStripTextBox_ioGenAttrOutstd.Size = new System.Drawing.Size(160, 23);
            // 
            // toolStripMenuItem_ioGenAttrReqSize
            // 
            this.toolStripMenuItem_ioGenAttrReqSize.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripTextBox_ioGenAttrReqSize});
            this.toolStripMenuItem_ioGenAttrReqSize.Name = "toolStripMenuItem_ioGenAttrReqSize";
            this.toolStripMenuItem_ioGenAttrReqSize.Size = new System.Drawing.Size(230, 22);
            this.toolStripMenuItem_ioGenAttrReqSize.Text = "Request Size";
            // 
            // toolStripTextBox_ioGenAttrReqSize
            // 
            this.toolStripTextBox_ioGenAttrReqSize.Name = "toolStripTextBox_ioGenAttrReqSize";
            this.toolStripTextBox_ioGenAttrReqSize.Size = new System.Drawing.Size(160, 23);
            // 
            // toolStripMenuItem_ioGenAttrReqUnit
            // 
            this.toolStripMenuItem_ioGenAttrReqUnit.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripComboBox_ioGenAttrReqUnit});
            this.toolStripMenuItem_ioGenAttrReqUnit.Name = "toolStripMenuItem_ioGenAttrReqUnit";
            this.toolStripMenuItem_ioGenAttrReqUnit.Size = new System.Drawing.Size(230, 22);
            this.toolStripMenuItem_ioGenAttrReqUnit.Text = "Request Size Unit";
            // 
            // toolStripComboBox_ioGenAttrReqUnit
            // 
            this.toolStripComboBox_ioGenAttrReqUnit.Name = "toolStripComboBox_ioGenAttrReqUnit";
            this.toolStripComboBox_ioGenAttrReqUnit.Size = new System.Drawing.Size(160, 23);
            // 
            // toolStripMenuItem_ioGenAttrRdRatio
            // 
            this.toolStripMenuItem_ioGenAttrRdRatio.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripComboBox_ioGenAttrRdRatio});
            this.toolStripMenuItem_ioGenAttrRdRatio.Name = "toolStripMenuItem_ioGenAttrRdRatio";
            this.toolStripMenuItem_ioGenAttrRdRatio.Size = new System.Drawing.Size(230, 22);
            this.toolStripMenuItem_ioGenAttrRdRatio.Text = "Read Ratio (%)";
            // 
            // toolStripComboBox_ioGenAttrRdRatio
            // 
            this.toolStripComboBox_ioGenAttrRdRatio.Name = "toolStripComboBox_ioGenAttrRdRatio";
            this.toolStripComboBox_ioGenAttrRdRatio.Size = new System.Drawing.Size(160, 23);
            // 
            // toolStripMenuItem_ioGenAttrSeqRatio
            // 
            this.toolStripMenuItem_ioGenAttrSeqRatio.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripComboBox_ioGenAttrSeqRatio});
            this.toolStripMenuItem_ioGenAttrSeqRatio.Name = "toolStripMenuItem_ioGenAttrSeqRatio";
            this.toolStripMenuItem_ioGenAttrSeqRatio.Size = new System.Drawing.Size(230, 22);
            this.toolStripMenuItem_ioGenAttrSeqRatio.Text = "Sequential Ratio (%)";
            // 
            // toolStripComboBox_ioGenAttrSeqRatio
            // 
            this.toolStripComboBox_ioGenAttrSeqRatio.Name = "toolStripComboBox_ioGenAttrSeqRatio";
            this.toolStripComboBox_ioGenAttrSeqRatio.Size = new System.Drawing.Size(160, 23);
            // 
            // toolStripMenuItem_ioGenCommitAttrChanges
            // 
            this.toolStripMenuItem_ioGenCommitAttrChanges.Name = "toolStripMenuItem_ioGenCommitAttrChanges";
            this.toolStripMenuItem_ioGenCommitAttrChanges.Size = new System.Drawing.Size(230, 22);
            this.toolStripMenuItem_ioGenCommitAttrChanges.Text = "Commit Attribute Changes";
            this.toolStripMenuItem_ioGenCommitAttrChanges.Click += new System.EventHandler(this.toolStripMenuItem_ioGenCommitAttrChanges_Click);
            // 
            // toolStripMenuItem_scsiDevicesScanDevicesFastCommit
            // 
            this.toolStripMenuItem_scsiDevicesScanDevicesFastCommit.Name = "toolStripMenuItem_scsiDevicesScanDevicesFastCommit";
            this.toolStripMenuItem_scsiDevicesScanDevicesFastCommit.Size = new System.Drawing.Size(260, 22);
            this.toolStripMenuItem_scsiDevicesScanDevicesFastCommit.Text = "Scan SCSI Devices (Fast Commit)";
            this.toolStripMenuItem_scsiDevicesScanDevicesFastCommit.Click += new System.EventHandler(this.toolStripMenuItem_scsiDevicesScanDevicesFastCommit_Click);
            // 
            // toolStripMenuItem_scsiQueueDepth
            // 
            this.toolStripMenuItem_scsiQueueDepth.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripComboBox_scsiQueDepth});
            this.toolStripMenuItem_scsiQueueDepth.Name = "toolStripMenuItem_scsiQueueDepth";
            this.toolStripMenuItem_scsiQueueDepth.Size = new System.Drawing.Size(260, 22);
            this.toolStripMenuItem_scsiQueueDepth.Text = "SCSI Queue Depth";
            // 
            // toolStripComboBox_scsiQueDepth
            // 
            this.toolStripComboBox_scsiQueDepth.Name = "toolStripComboBox_scsiQueDepth";
            this.toolStripComboBox_scsiQueDepth.Size = new System.Drawing.Size(160, 23);
            this.toolStripComboBox_scsiQueDepth.SelectedIndexChanged += new System.EventHandler(this.toolStripComboBox_scsiQueDepth_SelectedIndexChanged);
            // 
            // toolStripMenuItem_logicalUnitsAddNewLun
            // 
            this.toolStripMenuItem_logicalUnitsAddNewLun.Name = "toolStripMenuItem_logicalUnitsAddNewLun";
            this.toolStripMenuItem_logicalUnitsAddNewLun.Size = new System.Drawing.Size(260, 22);
            this.toolStripMenuItem_logicalUnitsAddNewLun.Text = "Add New LUN";
            this.toolStripMenuItem_logicalUnitsAddNewLun.Click += new System.EventHandler(this.toolStripMenuItem_logicalUnitsAddNewLun_Click);
            // 
            // toolStripMenuItem_tgtLunRoot
            // 
            this.toolStripMenuItem_tgtLunRoot.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItem_tgtLunCap,
            this.toolStripMenuItem_tgtLunBlockSize,
            this.toolStripMenuItem_tgtLunDevType,
            this.toolStripMenuItem_tgtLunInqStr,
            this.toolStripMenuItem_tgtLunCommitAttrChanges});
            this.toolStripMenuItem_tgtLunRoot.Name = "toolStripMenuItem_tgtLunRoot";
            this.toolStripMenuItem_tgtLunRoot.Size = new System.Drawing.Size(260, 22);
            this.toolStripMenuItem_tgtLunRoot.Text = "Target LUN";
            // 
            // toolStripMenuItem_tgtLunCap
            // 
            this.toolStripMenuItem_tgtLunCap.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripTextBox_tgtLunCap});
            this.toolStripMenuItem_tgtLunCap.Name = "toolStripMenuItem_tgtLunCap";
            this.toolStripMenuItem_tgtLunCap.Size = new System.Drawing.Size(230, 22);
            this.toolStripMenuItem_tgtLunCap.Text = "Capacity";
            // 
            // toolStripTextBox_tgtLunCap
            // 
            this.toolStripTextBox_tgtLunCap.Name = "toolStripTextBox_tgtLunCap";
            this.toolStripTextBox_tgtLunCap.Size = new System.Drawing.Size(160, 23);
            // 
            // toolStripMenuItem_tgtLunBlockSize
            // 
            this.toolStripMenuItem_tgtLunBlockSize.Name = "toolStripMenuItem_tgtLunBlockSize";
            this.toolStripMenuItem_tgtLunBlockSize.Size = new System.Drawing.Size(230, 22);
            this.toolStripMenuItem_tgtLunBlockSize.Text = "Block Size";
            // 
            // toolStripMenuItem_tgtLunDevType
            // 
            this.toolStripMenuItem_tgtLunDevType.Name = "toolStripMenuItem_tgtLunDevType";
            this.toolStripMenuItem_tgtLunDevType.Size = new System.Drawing.Size(230, 22);
            this.toolStripMenuItem_tgtLunDevType.Text = "Device Type";
            // 
            // toolStripMenuItem_tgtLunInqStr
            // 
            this.toolStripMenuItem_tgtLunInqStr.Name = "toolStripMenuItem_tgtLunInqStr";
            this.toolStripMenuItem_tgtLunInqStr.Size = new System.Drawing.Size(230, 22);
            this.toolStripMenuItem_tgtLunInqStr.Text = "Inquiry String";
            // 
            // toolStripMenuItem_tgtLunCommitAttrChanges
            // 
            this.toolStripMenuItem_tgtLunCommitAttrChanges.Name = "toolStripMenuItem_tgtLunCommitAttrChanges";
            this.toolStripMenuItem_tgtLunCommitAttrChanges.Size = new System.Drawing.Size(230, 22);
            this.toolStripMenuItem_tgtLunCommitAttrChanges.Text = "Commit Attribute Changes";
            this.toolStripMenuItem_tgtLunCommitAttrChanges.Click += new System.EventHandler(this.toolStripMenuItem_tgtLunCommitAttrChanges_Click);
            // 
            // toolStripMenuItem_clientHostsAddNewClient
            // 
            this.toolStripMenuItem_clientHostsAddNewClient.Name = "toolStripMenuItem_clientHostsAddNewClient";
            this.toolStripMenuItem_clientHostsAddNewClient.Size = new System.Drawing.Size(260, 22);
            this.toolStripMenuItem_clientHostsAddNewClient.Text = "Add New Client Host";
            this.toolStripMenuItem_clientHostsAddNewClient.Click += new System.EventHandler(this.toolStripMenuItem_clientHostsAddNewClient_Click);
            // 
            // toolStripMenuItem_clientHostRoot
            // 
            this.toolStripMenuItem_clientHostRoot.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItem_clientHostAddInit,
            this.toolStripMenuItem_clientHostAddTgt,
            this.toolStripMenuItem_clientHostAssignNewLun});
            this.toolStripMenuItem_clientHostRoot.Name = "toolStripMenuItem_clientHostRoot";
            this.toolStripMenuItem_clientHostRoot.Size = new System.Drawing.Size(260, 22);
            this.toolStripMenuItem_clientHostRoot.Text = "Client Host";
            // 
            // toolStripMenuItem_clientHostAddInit
            // 
            this.toolStripMenuItem_clientHostAddInit.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripComboBox_clientHostAddInit});
            this.toolStripMenuItem_clientHostAddInit.Name = "toolStripMenuItem_clientHostAddInit";
            this.toolStripMenuItem_clientHostAddInit.Size = new System.Drawing.Size(230, 22);
            this.toolStripMenuItem_clientHostAddInit.Text = "Add Initiator";
            // 
            // toolStripComboBox_clientHostAddInit
            // 
            this.toolStripComboBox_clientHostAddInit.Name = "toolStripComboBox_clientHostAddInit";
            this.toolStripComboBox_clientHostAddInit.Size = new System.Drawing.Size(160, 23);
            this.toolStripComboBox_clientHostAddInit.SelectedIndexChanged += new System.EventHandler(this.toolStripComboBox_clientHostAddInit_SelectedIndexChanged);
            // 
            // toolStripMenuItem_clientHostAddTgt
            // 
            this.toolStripMenuItem_clientHostAddTgt.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripComboBox_clientHostAddTgt});
            this.toolStripMenuItem_clientHostAddTgt.Name = "toolStripMenuItem_clientHostAddTgt";
            this.toolStripMenuItem_clientHostAddTgt.Size = new System.Drawing.Size(230, 22);
            this.toolStripMenuItem_clientHostAddTgt.Text = "Add Target";
            // 
            // toolStripComboBox_clientHostAddTgt
            // 
            this.toolStripComboBox_clientHostAddTgt.Name = "toolStripComboBox_clientHostAddTgt";
            this.toolStripComboBox_clientHostAddTgt.Size = new System.Drawing.Size(160, 23);
            this.toolStripComboBox_clientHostAddTgt.SelectedIndexChanged += new System.EventHandler(this.toolStripComboBox_clientHostAddTgt_SelectedIndexChanged);
            // 
            // toolStripMenuItem_clientHostAssignNewLun
            // 
            this.toolStripMenuItem_clientHostAssignNewLun.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripComboBox_clientHostAssignNewLun});
            this.toolStripMenuItem_clientHostAssignNewLun.Name = "toolStripMenuItem_clientHostAssignNewLun";
            this.toolStripMenuItem_clientHostAssignNewLun.Size = new System.Drawing.Size(230, 22);
            this.toolStripMenuItem_clientHostAssignNewLun.Text = "Assign New LUN";
            // 
            // toolStripComboBox_clientHostAssignNewLun
            // 
            this.toolStripComboBox_clientHostAssignNewLun.Name = "toolStripComboBox_clientHostAssignNewLun";
            this.toolStripComboBox_clientHostAssignNewLun.Size = new System.Drawing.Size(160, 23);
            this.toolStripComboBox_clientHostAssignNewLun.SelectedIndexChanged += new System.EventHandler(this.toolStripComboBox_clientHostAssignNewLun_SelectedIndexChanged);
            // 
            // toolStripMenuItem_nodeOffline_entityAlias
            // 
            this.toolStripMenuItem_nodeOffline_entityAlias.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripTextBox_nodeOffline_entityAlias,
            this.toolStripMenuItem_nodeOffline_entityAlias_set});
            this.toolStripMenuItem_nodeOffline_entityAlias.Name = "toolStripMenuItem_nodeOffline_entityAlias";
            this.toolStripMenuItem_nodeOffline_entityAlias.Size = new System.Drawing.Size(260, 22);
            this.toolStripMenuItem_nodeOffline_entityAlias.Text = "Alias";
            // 
            // toolStripTextBox_nodeOffline_entityAlias
            // 
            this.toolStripTextBox_nodeOffline_entityAlias.Name = "toolStripTextBox_nodeOffline_entityAlias";
            this.toolStripTextBox_nodeOffline_entityAlias.Size = new System.Drawing.Size(160, 23);
            // 
            // toolStripMenuItem_nodeOffline_entityAlias_set
            // 
            this.toolStripMenuItem_nodeOffline_entityAlias_set.Name = "toolStripMenuItem_nodeOffline_entityAlias_set";
            this.toolStripMenuItem_nodeOffline_entityAlias_set.Size = new System.Drawing.Size(230, 22);
            this.toolStripMenuItem_nodeOffline_entityAlias_set.Text = "Set Alias";
            this.toolStripMenuItem_nodeOffline_entityAlias_set.Click += new System.EventHandler(this.toolStripMenuItem_nodeOffline_entityAlias_set_Click);
            // 
            // toolStripMenuItem_nodeOffline_adaptVendor
            // 
            this.toolStripMenuItem_nodeOffline_adaptVendor.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripComboBox_nodeOffline_adaptVendor});
            this.toolStripMenuItem_nodeOffline_adaptVendor.Name = "toolStripMenuItem_nodeOffline_adaptVendor";
            this.toolStripMenuItem_nodeOffline_adaptVendor.Size = new System.Drawing.Size(260, 22);
            this.toolStripMenuItem_nodeOffline_adaptVendor.Text = "Adapter Vendor";
            // 
            // toolStripComboBox_nodeOffline_adaptVendor
            // 
            this.toolStripComboBox_nodeOffline_adaptVendor.Name = "toolStripComboBox_nodeOffline_adaptVendor";
            this.toolStripComboBox_nodeOffline_adaptVendor.Size = new System.Drawing.Size(160, 23);
            this.toolStripComboBox_nodeOffline_adaptVendor.SelectedIndexChanged += new System.EventHandler(this.toolStripComboBox_nodeOffline_adaptVendor_SelectedIndexChanged);
            // 
            // toolStripMenuItem_nodeOffline_adaptCnt
            // 
            this.toolStripMenuItem_nodeOffline_adaptCnt.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripComboBox_nodeOffline_adaptCnt});
            this.toolStripMenuItem_nodeOffline_adaptCnt.Name = "toolStripMenuItem_nodeOffline_adaptCnt";
            this.toolStripMenuItem_nodeOffline_adaptCnt.Size = new System.Drawing.Size(260, 22);
            this.toolStripMenuItem_nodeOffline_adaptCnt.Text = "Adapter Count";
            // 
            // toolStripComboBox_nodeOffline_adaptCnt
            // 
            this.toolStripComboBox_nodeOffline_adaptCnt.Name = "toolStripComboBox_nodeOffline_adaptCnt";
            this.toolStripComboBox_nodeOffline_adaptCnt.Size = new System.Drawing.Size(160, 23);
            this.toolStripComboBox_nodeOffline_adaptCnt.SelectedIndexChanged += new System.EventHandler(this.toolStripComboBox_nodeOffline_adaptCnt_SelectedIndexChanged);
            // 
            // toolStripMenuItem_nodeOffline_adaptPortCnt
            // 
            this.toolStripMenuItem_nodeOffline_adaptPortCnt.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripComboBox_nodeOffline_adaptPortCnt});
            this.toolStripMenuItem_nodeOffline_adaptPortCnt.Name = "toolStripMenuItem_nodeOffline_adaptPortCnt";
            this.toolStripMenuItem_nodeOffline_adaptPortCnt.Size = new System.Drawing.Size(260, 22);
            this.toolStripMenuItem_nodeOffline_adaptPortCnt.Text = "Adapter Port Count";
            // 
            // toolStripComboBox_nodeOffline_adaptPortCnt
            // 
            this.toolStripComboBox_nodeOffline_adaptPortCnt.Name = "toolStripComboBox_nodeOffline_adaptPortCnt";
            this.toolStripComboBox_nodeOffline_adaptPortCnt.Size = new System.Drawing.Size(160, 23);
            this.toolStripComboBox_nodeOffline_adaptPortCnt.SelectedIndexChanged += new System.EventHandler(this.toolStripComboBox_nodeOffline_adaptPortCnt_SelectedIndexChanged);
            // 
            // toolStripMenuItem_nodeOffline_entityCpuCnt
            // 
            this.toolStripMenuItem_nodeOffline_entityCpuCnt.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripComboBox_nodeOffline_entityCpuCnt});
            this.toolStripMenuItem_nodeOffline_entityCpuCnt.Name = "toolStripMenuItem_nodeOffline_entityCpuCnt";
            this.toolStripMenuItem_nodeOffline_entityCpuCnt.Size = new System.Drawing.Size(260, 22);
            this.toolStripMenuItem_nodeOffline_entityCpuCnt.Text = "CPU Count";
            // 
            // toolStripComboBox_nodeOffline_entityCpuCnt
            // 
            this.toolStripComboBox_nodeOffline_entityCpuCnt.Name = "toolStripComboBox_nodeOffline_entityCpuCnt";
            this.toolStripComboBox_nodeOffline_entityCpuCnt.Size = new System.Drawing.Size(160, 23);
            this.toolStripComboBox_nodeOffline_entityCpuCnt.SelectedIndexChanged += new System.EventHandler(this.toolStripComboBox_nodeOffline_entityCpuCnt_SelectedIndexChanged);
            // 
            // toolStripMenuItem_nodeOffline_entityCpuModel
            // 
            this.toolStripMenuItem_nodeOffline_entityCpuModel.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripComboBox_nodeOffline_entityCpuModel});
            this.toolStripMenuItem_nodeOffline_entityCpuModel.Name = "toolStripMenuItem_nodeOffline_entityCpuModel";
            this.toolStripMenuItem_nodeOffline_entityCpuModel.Size = new System.Drawing.Size(260, 22);
            this.toolStripMenuItem_nodeOffline_entityCpuModel.Text = "CPU Model";
            // 
            // toolStripComboBox_nodeOffline_entityCpuModel
            // 
            this.toolStripComboBox_nodeOffline_entityCpuModel.Name = "toolStripComboBox_nodeOffline_entityCpuModel";
            this.toolStripComboBox_nodeOffline_entityCpuModel.Size = new System.Drawing.Size(160, 23);
            this.toolStripComboBox_nodeOffline_entityCpuModel.SelectedIndexChanged += new System.EventHandler(this.toolStripComboBox_nodeOffline_entityCpuModel_SelectedIndexChanged);
            // 
            // toolStripMenuItem_nodeOffline_adaptFcoe
            // 
            this.toolStripMenuItem_nodeOffline_adaptFcoe.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItem_nodeOffline_adaptFcoeEnable,
            this.toolStripMenuItem_nodeOffline_adaptFcoeDisable});
            this.toolStripMenuItem_nodeOffline_adaptFcoe.Name = "toolStripMenuItem_nodeOffline_adaptFcoe";
            this.toolStripMenuItem_nodeOffline_adaptFcoe.Size = new System.Drawing.Size(260, 22);
            this.toolStripMenuItem_nodeOffline_adaptFcoe.Text = "FCoE";
            // 
            // toolStripMenuItem_nodeOffline_adaptFcoeEnable
            // 
            this.toolStripMenuItem_nodeOffline_adaptFcoeEnable.Name = "toolStripMenuItem_nodeOffline_adaptFcoeEnable";
            this.toolStripMenuItem_nodeOffline_adaptFcoeEnable.Size = new System.Drawing.Size(230, 22);
            this.toolStripMenuItem_nodeOffline_adaptFcoeEnable.Text = "Enable";
            this.toolStripMenuItem_nodeOffline_adaptFcoeEnable.Click += new System.EventHandler(this.toolStripMenuItem_nodeOffline_adaptFcoeEnable_Click);
            // 
            // toolStripMenuItem_nodeOffline_adaptFcoeDisable
            // 
            this.toolStripMenuItem_nodeOffline_adaptFcoeDisable.Name = "toolStripMenuItem_nodeOffline_adaptFcoeDisable";
            this.toolStripMenuItem_nodeOffline_adaptFcoeDisable.Size = new System.Drawing.Size(230, 22);
            this.toolStripMenuItem_nodeOffline_adaptFcoeDisable.Text = "Disable";
            this.toolStripMenuItem_nodeOffline_adaptFcoeDisable.Click += new System.EventHandler(this.toolStripMenuItem_nodeOffline_adaptFcoeDisable_Click);
            // 
            // toolStripMenuItem_nodeOffline_feibCpuCnt
            // 
            this.toolStripMenuItem_nodeOffline_feibCpuCnt.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripComboBox_nodeOffline_feibCpuCnt});
            this.toolStripMenuItem_nodeOffline_feibCpuCnt.Name = "toolStripMenuItem_nodeOffline_feibCpuCnt";
            this.toolStripMenuItem_nodeOffline_feibCpuCnt.Size = new System.Drawing.Size(260, 22);
            this.toolStripMenuItem_nodeOffline_feibCpuCnt.Text = "FEIB CPU Count";
            // 
            // toolStripComboBox_nodeOffline_feibCpuCnt
            // 
            this.toolStripComboBox_nodeOffline_feibCpuCnt.Name = "toolStripComboBox_nodeOffline_feibCpuCnt";
            this.toolStripComboBox_nodeOffline_feibCpuCnt.Size = new System.Drawing.Size(160, 23);
            this.toolStripComboBox_nodeOffline_feibCpuCnt.SelectedIndexChanged += new System.EventHandler(this.toolStripComboBox_nodeOffline_feibCpuCnt_SelectedIndexChanged);
            // 
            // toolStripMenuItem_nodeOffline_feibCpuModel
            // 
            this.toolStripMenuItem_nodeOffline_feibCpuModel.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripComboBox_nodeOffline_feibCpuModel});
            this.toolStripMenuItem_nodeOffline_feibCpuModel.Name = "toolStripMenuItem_nodeOffline_feibCpuModel";
            this.toolStripMenuItem_nodeOffline_feibCpuModel.Size = new System.Drawing.Size(260, 22);
            this.toolStripMenuItem_nodeOffline_feibCpuModel.Text = "FEIB CPU Model";
            // 
            // toolStripComboBox_nodeOffline_feibCpuModel
            // 
            this.toolStripComboBox_nodeOffline_feibCpuModel.Name = "toolStripComboBox_nodeOffline_feibCpuModel";
            this.toolStripComboBox_nodeOffline_feibCpuModel.Size = new System.Drawing.Size(160, 23);
            this.toolStripComboBox_nodeOffline_feibCpuModel.SelectedIndexChanged += new System.EventHandler(this.toolStripComboBox_nodeOffline_feibCpuModel_SelectedIndexChanged);
            // 
            // toolStripMenuItem_nodeOffline_removeIoGen
            // 
            this.toolStripMenuItem_nodeOffline_removeIoGen.Name = "toolStripMenuItem_nodeOffline_removeIoGen";
            this.toolStripMenuItem_nodeOffline_removeIoGen.Size = new System.Drawing.Size(260, 22);
            this.toolStripMenuItem_nodeOffline_removeIoGen.Text = "Remove IO Generator";
            this.toolStripMenuItem_nodeOffline_removeIoGen.Click += new System.EventHandler(this.toolStripMenuItem_nodeOffline_removeIoGen_Click);
            // 
            // toolStripMenuItem_nodeOffline_removeTgtLun
            // 
            this.toolStripMenuItem_nodeOffline_removeTgtLun.Name = "toolStripMenuItem_nodeOffline_removeTgtLun";
            this.toolStripMenuItem_nodeOffline_removeTgtLun.Size = new System.Drawing.Size(260, 22);
            this.toolStripMenuItem_nodeOffline_removeTgtLun.Text = "Remove Target LUN";
            this.toolStripMenuItem_nodeOffline_removeTgtLun.Click += new System.EventHandler(this.toolStripMenuItem_nodeOffline_removeTgtLun_Click);
            // 
            // toolStripMenuItem_nodeOffline_removeClient
            // 
            this.toolStripMenuItem_nodeOffline_removeClient.Name = "toolStripMenuItem_nodeOffline_removeClient";
            this.toolStripMenuItem_nodeOffline_removeClient.Size = new System.Drawing.Size(260, 22);
            this.toolStripMenuItem_nodeOffline_removeClient.Text = "Remove Client Host";
            this.toolStripMenuItem_nodeOffline_removeClient.Click += new System.EventHandler(this.toolStripMenuItem_nodeOffline_removeClient_Click);
            // 
            // toolStripMenuItem_nodeOffline_setBackendActive
            // 
            this.toolStripMenuItem_nodeOffline_setBackendActive.Name = "toolStripMenuItem_nodeOffline_setBackendActive";
            this.toolStripMenuItem_nodeOffline_setBackendActive.Size = new System.Drawing.Size(260, 22);
            this.toolStripMenuItem_nodeOffline_setBackendActive.Text = "Set Backend Active";
            this.toolStripMenuItem_nodeOffline_setBackendActive.Click += new System.EventHandler(this.toolStripMenuItem_nodeOffline_setBackendActive_Click);
            // 
            // toolStripMenuItem_nodeOffline_undoLastNodeItem
            // 
            this.toolStripMenuItem_nodeOffline_undoLastNodeItem.Name = "toolStripMenuItem_nodeOffline_undoLastNodeItem";
            this.toolStripMenuItem_nodeOffline_undoLastNodeItem.Size = new System.Drawing.Size(260, 22);
            this.toolStripMenuItem_nodeOffline_undoLastNodeItem.Text = "Undo Last Node Change";
            this.toolStripMenuItem_nodeOffline_undoLastNodeItem.Click += new System.EventHandler(this.toolStripMenuItem_nodeOffline_undoLastNodeItem_Click);
            // 
            // toolStripMenuItem_nodeOffline_dataRate
            // 
            this.toolStripMenuItem_nodeOffline_dataRate.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripComboBox_nodeOffline_dataRate});
            this.toolStripMenuItem_nodeOffline_dataRate.Name = "toolStripMenuItem_nodeOffline_dataRate";
            this.toolStripMenuItem_nodeOffline_dataRate.Size = new System.Drawing.Size(240, 22);
            this.toolStripMenuItem_nodeOffline_dataRate.Text = "Data Rate";
            // 
            // toolStripComboBox_nodeOffline_dataRate
            // 
            this.toolStripComboBox_nodeOffline_dataRate.Name = "toolStripComboBox_nodeOffline_dataRate";
            this.toolStripComboBox_nodeOffline_dataRate.Size = new System.Drawing.Size(160, 23);
            this.toolStripComboBox_nodeOffline_dataRate.SelectedIndexChanged += new System.EventHandler(this.toolStripComboBox_nodeOffline_dataRate_SelectedIndexChanged);
            // 
            // toolStripMenuItem_nodeOffline_topo
            // 
            this.toolStripMenuItem_nodeOffline_topo.Name = "toolStripMenuItem_nodeOffline_topo";
            this.toolStripMenuItem_nodeOffline_topo.Size = new System.Drawing.Size(240, 22);
            this.toolStripMenuItem_nodeOffline_topo.Text = "Topology";
            // 
            // toolStripMenuItem_nodeOffline_rxBuf
            // 
            this.toolStripMenuItem_nodeOffline_rxBuf.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripComboBox_nodeOffline_rxBuf});
            this.toolStripMenuItem_nodeOffline_rxBuf.Name = "toolStripMenuItem_nodeOffline_rxBuf";
            this.toolStripMenuItem_nodeOffline_rxBuf.Size = new System.Drawing.Size(240, 22);
            this.toolStripMenuItem_nodeOffline_rxBuf.Text = "Rx Buffers";
            // 
            // toolStripComboBox_nodeOffline_rxBuf
            // 
            this.toolStripComboBox_nodeOffline_rxBuf.Name = "toolStripComboBox_nodeOffline_rxBuf";
            this.toolStripComboBox_nodeOffline_rxBuf.Size = new System.Drawing.Size(160, 23);
            this.toolStripComboBox_nodeOffline_rxBuf.SelectedIndexChanged += new System.EventHandler(this.toolStripComboBox_nodeOffline_rxBuf_SelectedIndexChanged);
            // 
            // toolStripMenuItem_nodeOffline_exchCnt
            // 
            this.toolStripMenuItem_nodeOffline_exchCnt.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripComboBox_nodeOffline_exchCnt});
            this.toolStripMenuItem_nodeOffline_exchCnt.Name = "toolStripMenuItem_nodeOffline_exchCnt";
            this.toolStripMenuItem_nodeOffline_exchCnt.Size = new System.Drawing.Size(240, 22);
            this.toolStripMenuItem_nodeOffline_exchCnt.Text = "Exchange Count";
            // 
            // toolStripComboBox_nodeOffline_exchCnt
            // 
            this.toolStripComboBox_nodeOffline_exchCnt.Name = "toolStripComboBox_nodeOffline_exchCnt";
            this.toolStripComboBox_nodeOffline_exchCnt.Size = new System.Drawing.Size(160, 23);
            this.toolStripComboBox_nodeOffline_exchCnt.SelectedIndexChanged += new System.EventHandler(this.toolStripComboBox_nodeOffline_exchCnt_SelectedIndexChanged);
            // 
            // toolStripMenuItem_nodeOffline_sfp
            // 
            this.toolStripMenuItem_nodeOffline_sfp.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripComboBox_nodeOffline_sfp});
            this.toolStripMenuItem_nodeOffline_sfp.Name = "toolStripMenuItem_nodeOffline_sfp";
            this.toolStripMenuItem_nodeOffline_sfp.Size = new System.Drawing.Size(240, 22);
            this.toolStripMenuItem_nodeOffline_sfp.Text = "SFP";
            // 
            // toolStripComboBox_nodeOffline_sfp
            // 
            this.toolStripComboBox_nodeOffline_sfp.Name = "toolStripComboBox_nodeOffline_sfp";
            this.toolStripComboBox_nodeOffline_sfp.Size = new System.Drawing.Size(160, 23);
            this.toolStripComboBox_nodeOffline_sfp.SelectedIndexChanged += new System.EventHandler(this.toolStripComboBox_nodeOffline_sfp_SelectedIndexChanged);
            // 
            // toolStripMenuItem_nodeOffline_addNpiv
            // 
            this.toolStripMenuItem_nodeOffline_addNpiv.Name = "toolStripMenuItem_nodeOffline_addNpiv";
            this.toolStripMenuItem_nodeOffline_addNpiv.Size = new System.Drawing.Size(240, 22);
            this.toolStripMenuItem_nodeOffline_addNpiv.Text = "Add NPIV Port";
            this.toolStripMenuItem_nodeOffline_addNpiv.Click += new System.EventHandler(this.toolStripMenuItem_nodeOffline_addNpiv_Click);
            // 
            // toolStripMenuItem_nodeOffline_removeNpiv
            // 
            this.toolStripMenuItem_nodeOffline_removeNpiv.Name = "toolStripMenuItem_nodeOffline_removeNpiv";
            this.toolStripMenuItem_nodeOffline_removeNpiv.Size = new System.Drawing.Size(240, 22);
            this.toolStripMenuItem_nodeOffline_removeNpiv.Text = "Remove NPIV Port";
            this.toolStripMenuItem_nodeOffline_removeNpiv.Click += new System.EventHandler(this.toolStripMenuItem_nodeOffline_removeNpiv_Click);
            // 
            // toolStripMenuItem_nodeOffline_removeClientInit
            // 
            this.toolStripMenuItem_nodeOffline_removeClientInit.Name = "toolStripMenuItem_nodeOffline_removeClientInit";
            this.toolStripMenuItem_nodeOffline_removeClientInit.Size = new System.Drawing.Size(240, 22);
            this.toolStripMenuItem_nodeOffline_removeClientInit.Text = "Remove Client Initiator";
            this.toolStripMenuItem_nodeOffline_removeClientInit.Click += new System.EventHandler(this.toolStripMenuItem_nodeOffline_removeClientInit_Click);
            // 
            // toolStripMenuItem_nodeOffline_removeClientTgt
            // 
            this.toolStripMenuItem_nodeOffline_removeClientTgt.Name = "toolStripMenuItem_nodeOffline_removeClientTgt";
            this.toolStripMenuItem_nodeOffline_removeClientTgt.Size = new System.Drawing.Size(240, 22);
            this.toolStripMenuItem_nodeOffline_removeClientTgt.Text = "Remove Client Target";
            this.toolStripMenuItem_nodeOffline_removeClientTgt.Click += new System.EventHandler(this.toolStripMenuItem_nodeOffline_removeClientTgt_Click);
            // 
            // toolStripMenuItem_nodeOffline_removeClientLun
            // 
            this.toolStripMenuItem_nodeOffline_removeClientLun.Name = "toolStripMenuItem_nodeOffline_removeClientLun";
            this.toolStripMenuItem_nodeOffline_removeClientLun.Size = new System.Drawing.Size(240, 22);
            this.toolStripMenuItem_nodeOffline_removeClientLun.Text = "Remove Client LUN";
            this.toolStripMenuItem_nodeOffline_removeClientLun.Click += new System.EventHandler(this.toolStripMenuItem_nodeOffline_removeClientLun_Click);
            // 
            // toolStripMenuItem_nodeOffline_backendDist
            // 
            this.toolStripMenuItem_nodeOffline_backendDist.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripComboBox_nodeOffline_backendDist});
            this.toolStripMenuItem_nodeOffline_backendDist.Name = "toolStripMenuItem_nodeOffline_backendDist";
            this.toolStripMenuItem_nodeOffline_backendDist.Size = new System.Drawing.Size(240, 22);
            this.toolStripMenuItem_nodeOffline_backendDist.Text = "Backend Data Distribution";
            // 
            // toolStripComboBox_nodeOffline_backendDist
            // 
            this.toolStripComboBox_nodeOffline_backendDist.Name = "toolStripComboBox_nodeOffline_backendDist";
            this.toolStripComboBox_nodeOffline_backendDist.Size = new System.Drawing.Size(160, 23);
            this.toolStripComboBox_nodeOffline_backendDist.SelectedIndexChanged += new System.EventHandler(this.toolStripComboBox_nodeOffline_backendDist_SelectedIndexChanged);
            // 
            // toolStripMenuItem_nodeOffline_backendResp
            // 
            this.toolStripMenuItem_nodeOffline_backendResp.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripTextBox_nodeOffline_backendResp,
            this.toolStripMenuItem_nodeOffline_setBackendResp});
            this.toolStripMenuItem_nodeOffline_backendResp.Name = "toolStripMenuItem_nodeOffline_backendResp";
            this.toolStripMenuItem_nodeOffline_backendResp.Size = new System.Drawing.Size(240, 22);
            this.toolStripMenuItem_nodeOffline_backendResp.Text = "Backend Response Time";
            // 
            // toolStripTextBox_nodeOffline_backendResp
            // 
            this.toolStripTextBox_nodeOffline_backendResp.Name = "toolStripTextBox_nodeOffline_backendResp";
            this.toolStripTextBox_nodeOffline_backendResp.Size = new System.Drawing.Size(160, 23);
            // 
            // toolStripMenuItem_nodeOffline_setBackendResp
            // 
            this.toolStripMenuItem_nodeOffline_setBackendResp.Name = "toolStripMenuItem_nodeOffline_setBackendResp";
            this.toolStripMenuItem_nodeOffline_setBackendResp.Size = new System.Drawing.Size(230, 22);
            this.toolStripMenuItem_nodeOffline_setBackendResp.Text = "Set Response Time";
            this.toolStripMenuItem_nodeOffline_setBackendResp.Click += new System.EventHandler(this.toolStripMenuItem_nodeOffline_setBackendResp_Click);
            // 
            // toolStripMenuItem_nodeOffline_undoLastAttrItem
            // 
            this.toolStripMenuItem_nodeOffline_undoLastAttrItem.Name = "toolStripMenuItem_nodeOffline_undoLastAttrItem";
            this.toolStripMenuItem_nodeOffline_undoLastAttrItem.Size = new System.Drawing.Size(240, 22);
            this.toolStripMenuItem_nodeOffline_undoLastAttrItem.Text = "Undo Last Attribute Change";
            this.toolStripMenuItem_nodeOffline_undoLastAttrItem.Click += new System.EventHandler(this.toolStripMenuItem_nodeOffline_undoLastAttrItem_Click);
            // 
            // SsConsoleEngCtrlPanel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1200, 800);
            this.Controls.Add(this.tabControlEngCtrlPanel);
            this.Name = "SsConsoleEngCtrlPanel";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "SimSANs v4.0 Engine Control Panel";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.SsConsoleEngCtrlPanel_FormClosing);
            this.tabControlEngCtrlPanel.ResumeLayout(false);
            this.tabPage_ECP.ResumeLayout(false);
            this.groupBox_ECP_engState.ResumeLayout(false);
            this.groupBox_ECP_engState.PerformLayout();
            this.groupBox_ECP_owner.ResumeLayout(false);
            this.groupBox_ECP_owner.PerformLayout();
            this.groupBox_ECP_engCtrl.ResumeLayout(false);
            this.groupBox_ECP_backupConfig.ResumeLayout(false);
            this.groupBox_ECP_backupConfig.PerformLayout();
            this.groupBox_ECP_messages.ResumeLayout(false);
            this.tabPage_node.ResumeLayout(false);
            this.tabPage_node.PerformLayout();
            this.groupBox_node_nodeList.ResumeLayout(false);
            this.groupBox_node_attrList.ResumeLayout(false);
            this.groupBox_node_conf.ResumeLayout(false);
            this.groupBox_node_conf.PerformLayout();
            this.groupBox_node_addNode.ResumeLayout(false);
            this.groupBox_node_addNode.PerformLayout();
            this.groupBox_node_nodeOp.ResumeLayout(false);
            this.groupBox_node_nodeOp.PerformLayout();
            this.groupBox_node_commit.ResumeLayout(false);
            this.groupBox_node_commit.PerformLayout();
            this.panel_node_configItem.ResumeLayout(false);
            this.panel_node_configItem.PerformLayout();
            this.tabPage_sanSw.ResumeLayout(false);
            this.tabPage_sanSw.PerformLayout();
            this.groupBox_sanSw_swList.ResumeLayout(false);
            this.groupBox_sanSw_portSettings.ResumeLayout(false);
            this.groupBox_sanSw_lineCards.ResumeLayout(false);
            this.groupBox_sanSw_lineCards.PerformLayout();
            this.panel_sanSw_lc0.ResumeLayout(false);
            this.panel_sanSw_lc1.ResumeLayout(false);
            this.panel_sanSw_lc2.ResumeLayout(false);
            this.panel_sanSw_lc3.ResumeLayout(false);
            this.panel_sanSw_lc4.ResumeLayout(false);
            this.panel_sanSw_lc5.ResumeLayout(false);
            this.panel_sanSw_lc6.ResumeLayout(false);
            this.panel_sanSw_lc7.ResumeLayout(false);
            this.groupBox_sanSw_portOp.ResumeLayout(false);
            this.panel_sanSw_configItem.ResumeLayout(false);
            this.panel_sanSw_configItem.PerformLayout();
            this.groupBox_sanSw_conf.ResumeLayout(false);
            this.groupBox_sanSw_conf.PerformLayout();
            this.groupBox_sanSw_addSw.ResumeLayout(false);
            this.groupBox_sanSw_addSw.PerformLayout();
            this.groupBox_sanSw_swOp.ResumeLayout(false);
            this.groupBox_sanSw_swOp.PerformLayout();
            this.groupBox_sanSw_commit.ResumeLayout(false);
            this.tabPage_vsan.ResumeLayout(false);
            this.groupBox_vsan_list.ResumeLayout(false);
            this.groupBox_vsan_addVsan.ResumeLayout(false);
            this.groupBox_vsan_addVsan.PerformLayout();
            this.groupBox_vsan_lineCards.ResumeLayout(false);
            this.groupBox_vsan_lineCards.PerformLayout();
            this.panel_vsanSw_lc0.ResumeLayout(false);
            this.panel_vsanSw_lc1.ResumeLayout(false);
            this.panel_vsanSw_lc2.ResumeLayout(false);
            this.panel_vsanSw_lc3.ResumeLayout(false);
            this.panel_vsanSw_lc4.ResumeLayout(false);
            this.panel_vsanSw_lc5.ResumeLayout(false);
            this.panel_vsanSw_lc6.ResumeLayout(false);
            this.panel_vsanSw_lc7.ResumeLayout(false);
            this.groupBox_vsanSw_port.ResumeLayout(false);
            this.groupBox_vsanSw_port.PerformLayout();
            this.groupBox_vsan_conf.ResumeLayout(false);
            this.groupBox_vsan_conf.PerformLayout();
            this.groupBox_vsan_commit.ResumeLayout(false);
            this.tabPage_zoning.ResumeLayout(false);
            this.groupBox_zone_zoneSetList.ResumeLayout(false);
            this.groupBox_zone_zoneMem.ResumeLayout(false);
            this.tabPage_sns.ResumeLayout(false);
            this.groupBox_sns_vsan.ResumeLayout(false);
            this.groupBox_sns_vsan.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView_sns_nodeList)).EndInit();
            this.tabPage_trace.ResumeLayout(false);
            this.groupBox_trace_ctrl.ResumeLayout(false);
            this.groupBox_trace_ctrl.PerformLayout();
            this.groupBox_trace_entry.ResumeLayout(false);
            this.groupBox_trace_detail.ResumeLayout(false);
            this.groupBox_trace_data.ResumeLayout(false);
            this.tabPage_ioStats.ResumeLayout(false);
            this.groupBox_node_ioStats.ResumeLayout(false);
            this.groupBox_node_ioStats_ctrl.ResumeLayout(false);
            this.groupBox_node_ioStats_ctrl.PerformLayout();
            this.groupBox_node_ioStats_ioType.ResumeLayout(false);
            this.groupBox_node_ioStats_ioType.PerformLayout();
            this.groupBox_node_ioStats_iops.ResumeLayout(false);
            this.groupBox_node_ioStats_iops.PerformLayout();
            this.groupBox_node_ioStats_thruput.ResumeLayout(false);
            this.groupBox_node_ioStats_thruput.PerformLayout();
            this.groupBox_node_ioStats_resp.ResumeLayout(false);
            this.groupBox_node_ioStats_resp.PerformLayout();
            this.groupBox_node_ioStats_simtime.ResumeLayout(false);
            this.groupBox_node_ioStats_simtime.PerformLayout();
            this.panel_node_xyPlot.ResumeLayout(false);
            this.contextMenuStrip_node_nlItems.ResumeLayout(false);
            this.contextMenuStrip_node_alItems.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.chart1)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.TabControl tabControlEngCtrlPanel;
        private System.Windows.Forms.TabPage tabPage_ECP;
        private System.Windows.Forms.GroupBox groupBox_ECP_engState;
        private System.Windows.Forms.TextBox textBox_ECP_engState;
        private System.Windows.Forms.GroupBox groupBox_ECP_owner;
        private System.Windows.Forms.TextBox textBox_ECP_owner;
        private System.Windows.Forms.GroupBox groupBox_ECP_engCtrl;
        private System.Windows.Forms.Button button_ECP_Lock;
        private System.Windows.Forms.Button button_ECP_Unlock;
        private System.Windows.Forms.Button button_ECP_Load;
        private System.Windows.Forms.Button button_ECP_Run;
        private System.Windows.Forms.Button button_ECP_Pause;
        private System.Windows.Forms.Button button_ECP_Stop;
        private System.Windows.Forms.Button button_ECP_checkPending;
        private System.Windows.Forms.GroupBox groupBox_ECP_backupConfig;
        private System.Windows.Forms.ComboBox comboBox_ECP_backupConfigList;
        private System.Windows.Forms.Button button_ECP_refreshBackupConfigList;
        private System.Windows.Forms.Button button_ECP_useSelectedBackupConfig;
        private System.Windows.Forms.TextBox textBox_ECP_saveBackupConfig;
        private System.Windows.Forms.Button button_ECP_saveBacupConfig;
        private System.Windows.Forms.GroupBox groupBox_ECP_messages;
        private System.Windows.Forms.RichTextBox richTextBox_ECP_Messages;
        private System.Windows.Forms.TabPage tabPage_node;
        private System.Windows.Forms.GroupBox groupBox_node_nodeList;
        private System.Windows.Forms.TreeView treeView_node_nodeList;
        private System.Windows.Forms.GroupBox groupBox_node_attrList;
        private System.Windows.Forms.TreeView treeView_node_attrList;
        private System.Windows.Forms.Button button_node_loadConfig;
        private System.Windows.Forms.Label label_node_selectedNode;
        private System.Windows.Forms.GroupBox groupBox_node_conf;
        private System.Windows.Forms.Button button_node_confOn;
        private System.Windows.Forms.Button button_node_confOff;
        private System.Windows.Forms.Label label_node_confOnOff;
        private System.Windows.Forms.GroupBox groupBox_node_addNode;
        private System.Windows.Forms.ComboBox comboBox_node_addNode;
        private System.Windows.Forms.TextBox textBox_node_adaptCnt;
        private System.Windows.Forms.TextBox textBox_node_adaptPortCnt;
        private System.Windows.Forms.Button button_node_addNode;
        private System.Windows.Forms.GroupBox groupBox_node_nodeOp;
        private System.Windows.Forms.TextBox textBox_node_cloneCnt;
        private System.Windows.Forms.Button button_node_cloneNode;
        private System.Windows.Forms.Button button_node_delNode;
        private System.Windows.Forms.Button button_node_undo;
        private System.Windows.Forms.Button button_node_powerOn;
        private System.Windows.Forms.Button button_node_powerOff;
        private System.Windows.Forms.GroupBox groupBox_node_commit;
        private System.Windows.Forms.Button button_node_commitChanges;
        private System.Windows.Forms.Button button_node_cancelChanges;
        private System.Windows.Forms.CheckBox checkBox_node_forceSaving;
        private System.Windows.Forms.Panel panel_node_configItem;
        private System.Windows.Forms.TextBox textBox_node_itemName;
        private System.Windows.Forms.TextBox textBox_node_itemValue;
        private System.Windows.Forms.ListBox listBox_node_itemOptions;
        private System.Windows.Forms.Button button_node_addItem;
        private System.Windows.Forms.Button button_node_delItem;
        private System.Windows.Forms.Button button_node_setItem;
        private System.Windows.Forms.Button button_node_undoItem;
        private System.Windows.Forms.Button button_node_closeConfigPanel;
        private System.Windows.Forms.TabPage tabPage_sanSw;
        private System.Windows.Forms.GroupBox groupBox_sanSw_swList;
        private System.Windows.Forms.TreeView treeView_sanSw_swList;
        private System.Windows.Forms.GroupBox groupBox_sanSw_portSettings;
        private System.Windows.Forms.TreeView treeView_sanSw_portSettings;
        private System.Windows.Forms.GroupBox groupBox_sanSw_lineCards;
        private System.Windows.Forms.Label label_sanSw_selectedSwitch;
        private System.Windows.Forms.Label label_sanSw_selectedLineCard;
        private System.Windows.Forms.Label label_sanSw_selectedPort;
        private System.Windows.Forms.Panel panel_sanSw_lc0;
        private System.Windows.Forms.Panel panel_sanSw_lc1;
        private System.Windows.Forms.Panel panel_sanSw_lc2;
        private System.Windows.Forms.Panel panel_sanSw_lc3;
        private System.Windows.Forms.Panel panel_sanSw_lc4;
        private System.Windows.Forms.Panel panel_sanSw_lc5;
        private System.Windows.Forms.Panel panel_sanSw_lc6;
        private System.Windows.Forms.Panel panel_sanSw_lc7;
        private System.Windows.Forms.GroupBox groupBox_sanSw_portOp;
        private System.Windows.Forms.Button button_sanSw_enablePort;
        private System.Windows.Forms.Button button_sanSw_disablePort;
        private System.Windows.Forms.Button button_sanSw_cablePull;
        private System.Windows.Forms.Button button_sanSw_undoPortEnableAndCable;
        private System.Windows.Forms.Panel panel_sanSw_configItem;
        private System.Windows.Forms.TextBox textBox_sanSw_itemName;
        private System.Windows.Forms.TextBox textBox_sanSw_itemValue;
        private System.Windows.Forms.ListBox listBox_sanSw_itemOptions;
        private System.Windows.Forms.Button button_sanSw_addItem;
        private System.Windows.Forms.Button button_sanSw_delItem;
        private System.Windows.Forms.Button button_sanSw_setItem;
        private System.Windows.Forms.Button button_sanSw_undoItem;
        private System.Windows.Forms.Button button_sanSw_closeConfigPanel;
        private System.Windows.Forms.Button button_sanSw_loadConfig;
        private System.Windows.Forms.Label label_sanSw_selectedSw;
        private System.Windows.Forms.GroupBox groupBox_sanSw_conf;
        private System.Windows.Forms.Button button_sanSw_confOn;
        private System.Windows.Forms.Button button_sanSw_confOff;
        private System.Windows.Forms.Label label_sanSw_confOnOff;
        private System.Windows.Forms.GroupBox groupBox_sanSw_addSw;
        private System.Windows.Forms.TextBox textBox_sanSw_lcCnt;
        private System.Windows.Forms.TextBox textBox_sanSw_lcPortCnt;
        private System.Windows.Forms.Button button_sanSw_addSw;
        private System.Windows.Forms.GroupBox groupBox_sanSw_swOp;
        private System.Windows.Forms.TextBox textBox_sanSw_cloneCnt;
        private System.Windows.Forms.Button button_sanSw_cloneSw;
        private System.Windows.Forms.Button button_sanSw_delSw;
        private System.Windows.Forms.Button button_sanSw_undoSwOp;
        private System.Windows.Forms.Button button_sanSw_powerOn;
        private System.Windows.Forms.Button button_sanSw_powerOff;
        private System.Windows.Forms.GroupBox groupBox_sanSw_commit;
        private System.Windows.Forms.Button button_sanSw_commitChanges;
        private System.Windows.Forms.Button button_sanSw_cancelChanges;
        private System.Windows.Forms.TabPage tabPage_vsan;
        private System.Windows.Forms.GroupBox groupBox_vsan_list;
        private System.Windows.Forms.TreeView treeView_vsan;
        private System.Windows.Forms.GroupBox groupBox_vsan_addVsan;
        private System.Windows.Forms.TextBox textBox_vsanId;
        private System.Windows.Forms.TextBox textBox_vlanId;
        private System.Windows.Forms.Button button_addNewVsan;
        private System.Windows.Forms.Button button_removeVsan;
        private System.Windows.Forms.Button button_enableVsan;
        private System.Windows.Forms.Button button_disableVsan;
        private System.Windows.Forms.GroupBox groupBox_vsan_lineCards;
        private System.Windows.Forms.Panel panel_vsanSw_lc0;
        private System.Windows.Forms.TextBox textBox_vsanSwLc0;
        private System.Windows.Forms.Button button_vsanSwLc0_add;
        private System.Windows.Forms.Button button_vsanSwLc0_remove;
        private System.Windows.Forms.Panel panel_vsanSw_lc1;
        private System.Windows.Forms.TextBox textBox_vsanSwLc1;
        private System.Windows.Forms.Button button_vsanSwLc1_add;
        private System.Windows.Forms.Button button_vsanSwLc1_remove;
        private System.Windows.Forms.Panel panel_vsanSw_lc2;
        private System.Windows.Forms.TextBox textBox_vsanSwLc2;
        private System.Windows.Forms.Button button_vsanSwLc2_add;
        private System.Windows.Forms.Button button_vsanSwLc2_remove;
        private System.Windows.Forms.Panel panel_vsanSw_lc3;
        private System.Windows.Forms.TextBox textBox_vsanSwLc3;
        private System.Windows.Forms.Button button_vsanSwLc3_add;
        private System.Windows.Forms.Button button_vsanSwLc3_remove;
        private System.Windows.Forms.Panel panel_vsanSw_lc4;
        private System.Windows.Forms.TextBox textBox_vsanSwLc4;
        private System.Windows.Forms.Button button_vsanSwLc4_add;
        private System.Windows.Forms.Button button_vsanSwLc4_remove;
        private System.Windows.Forms.Panel panel_vsanSw_lc5;
        private System.Windows.Forms.TextBox textBox_vsanSwLc5;
        private System.Windows.Forms.Button button_vsanSwLc5_add;
        private System.Windows.Forms.Button button_vsanSwLc5_remove;
        private System.Windows.Forms.Panel panel_vsanSw_lc6;
        private System.Windows.Forms.TextBox textBox_vsanSwLc6;
        private System.Windows.Forms.Button button_vsanSwLc6_add;
        private System.Windows.Forms.Button button_vsanSwLc6_remove;
        private System.Windows.Forms.Panel panel_vsanSw_lc7;
        private System.Windows.Forms.TextBox textBox_vsanSwLc7;
        private System.Windows.Forms.Button button_vsanSwLc7_add;
        private System.Windows.Forms.Button button_vsanSwLc7_remove;
        private System.Windows.Forms.GroupBox groupBox_vsanSw_port;
        private System.Windows.Forms.Button button_vsanSw_addPort;
        private System.Windows.Forms.Button button_vsanSw_removePort;
        private System.Windows.Forms.TextBox textBox_vsanSw_domainId;
        private System.Windows.Forms.Button button_vsanSw_setDomainId;
        private System.Windows.Forms.Button button_load_engVsan;
        private System.Windows.Forms.GroupBox groupBox_vsan_conf;
        private System.Windows.Forms.Button button_vsan_confOn;
        private System.Windows.Forms.Button button_vsan_confOff;
        private System.Windows.Forms.Label label_vsanConfOnOff;
        private System.Windows.Forms.CheckBox checkBox_vsan_forceSave;
        private System.Windows.Forms.GroupBox groupBox_vsan_commit;
        private System.Windows.Forms.Button button_vsan_commitChanges;
        private System.Windows.Forms.Button button_vsan_cancelChanges;
        private System.Windows.Forms.TabPage tabPage_zoning;
        private System.Windows.Forms.GroupBox groupBox_zone_zoneSetList;
        private System.Windows.Forms.TreeView treeView_zone_zoneSetList;
        private System.Windows.Forms.GroupBox groupBox_zone_zoneMem;
        private System.Windows.Forms.TreeView treeView_zone_zoneMem;
        private System.Windows.Forms.TabPage tabPage_sns;
        private System.Windows.Forms.GroupBox groupBox_sns_vsan;
        private System.Windows.Forms.ComboBox comboBox_sns_vsanList;
        private System.Windows.Forms.Button button_sns_refresh;
        private System.Windows.Forms.Label label_sns_vsanVlanSelected;
        private System.Windows.Forms.DataGridView dataGridView_sns_nodeList;
        private System.Windows.Forms.DataGridViewTextBoxColumn column_sns_idx;
        private System.Windows.Forms.DataGridViewTextBoxColumn column_sns_switch;
        private System.Windows.Forms.DataGridViewTextBoxColumn column_sns_domain;
        private System.Windows.Forms.DataGridViewTextBoxColumn column_sns_phyPort;
        private System.Windows.Forms.DataGridViewTextBoxColumn column_sns_portId;
        private System.Windows.Forms.DataGridViewTextBoxColumn column_sns_npivPhy;
        private System.Windows.Forms.DataGridViewTextBoxColumn column_sns_tgtInit;
        private System.Windows.Forms.DataGridViewTextBoxColumn column_sns_fc4;
        private System.Windows.Forms.DataGridViewTextBoxColumn column_sns_wwpn;
        private System.Windows.Forms.DataGridViewTextBoxColumn column_sns_wwnn;
        private System.Windows.Forms.DataGridViewTextBoxColumn column_sns_mac;
        private System.Windows.Forms.DataGridViewTextBoxColumn column_sns_fabWwn;
        private System.Windows.Forms.DataGridViewTextBoxColumn column_sns_symName;
        private System.Windows.Forms.TabPage tabPage_trace;
        private System.Windows.Forms.GroupBox groupBox_trace_ctrl;
        private System.Windows.Forms.ComboBox comboBox_trace_entityType;
        private System.Windows.Forms.ComboBox comboBox_trace_port;
        private System.Windows.Forms.TextBox textBox_trace_frequence;
        private System.Windows.Forms.Button button_trace_startStop;
        private System.Windows.Forms.Button button_trace_load;
        private System.Windows.Forms.Button button_trace_save;
        private System.Windows.Forms.Button button_trace_saveWireshark;
        private System.Windows.Forms.GroupBox groupBox_trace_entry;
        private System.Windows.Forms.TreeView treeView_trace_entry;
        private System.Windows.Forms.GroupBox groupBox_trace_detail;
        private System.Windows.Forms.TreeView treeView_trace_detail;
        private System.Windows.Forms.GroupBox groupBox_trace_data;
        private System.Windows.Forms.RichTextBox richTextBox_trace_index;
        private System.Windows.Forms.RichTextBox richTextBox_trace_hex;
        private System.Windows.Forms.RichTextBox richTextBox_trace_ascii;
        private System.Windows.Forms.TabPage tabPage_ioStats;
        private System.Windows.Forms.GroupBox groupBox_node_ioStats;
        private System.Windows.Forms.TreeView treeView_node_ioStats;
        private System.Windows.Forms.GroupBox groupBox_node_ioStats_ctrl;
        private System.Windows.Forms.Button button_node_ioStats_load;
        private System.Windows.Forms.TextBox textBox_node_ioStats_autoRefresh;
        private System.Windows.Forms.CheckBox checkBox_node_ioStats_autoRefresh;
        private System.Windows.Forms.Button button_node_ioStats_openXyPlot;
        private System.Windows.Forms.GroupBox groupBox_node_ioStats_ioType;
        private System.Windows.Forms.RadioButton radioButton_node_ioStats_allIo;
        private System.Windows.Forms.RadioButton radioButton_node_ioStats_readIo;
        private System.Windows.Forms.RadioButton radioButton_node_ioStats_writeIo;
        private System.Windows.Forms.GroupBox groupBox_node_ioStats_iops;
        private System.Windows.Forms.TextBox textBox_node_ioStats_iops;
        private System.Windows.Forms.GroupBox groupBox_node_ioStats_thruput;
        private System.Windows.Forms.TextBox textBox_node_ioStats_thruput;
        private System.Windows.Forms.GroupBox groupBox_node_ioStats_resp;
        private System.Windows.Forms.TextBox textBox_node_ioStats_resp;
        private System.Windows.Forms.GroupBox groupBox_node_ioStats_simtime;
        private System.Windows.Forms.TextBox textBox_node_ioStats_simtime;
        private System.Windows.Forms.Panel panel_node_xyPlot;
        private System.Windows.Forms.DataVisualization.Charting.Chart chart1;
        private System.Windows.Forms.Button button_node_closeXyPlot;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip_node_nlItems;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip_node_alItems;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem_iOGeneratorAddNewOne;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem_ioGeneratorRoot;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem_ioGenEnable;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem_ioGenDisable;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem_ioGenAttrTgtLun;
        private System.Windows.Forms.ToolStripComboBox toolStripComboBox_ioGenAttrTgtLun;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem_ioGenAttrOutstd;
        private System.Windows.Forms.ToolStripTextBox toolStripTextBox_ioGenAttrOutstd;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem_ioGenAttrReqSize;
        private System.Windows.Forms.ToolStripTextBox toolStripTextBox_ioGenAttrReqSize;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem_ioGenAttrReqUnit;
        private System.Windows.Forms.ToolStripComboBox toolStripComboBox_ioGenAttrReqUnit;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem_ioGenAttrRdRatio;
        private System.Windows.Forms.ToolStripComboBox toolStripComboBox_ioGenAttrRdRatio;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem_ioGenAttrSeqRatio;
        private System.Windows.Forms.ToolStripComboBox toolStripComboBox_ioGenAttrSeqRatio;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem_ioGenCommitAttrChanges;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem_scsiDevicesScanDevicesFastCommit;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem_scsiQueueDepth;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem_logicalUnitsAddNewLun;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem_tgtLunRoot;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem_tgtLunCap;
        private System.Windows.Forms.ToolStripTextBox toolStripTextBox_tgtLunCap;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem_tgtLunBlockSize;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem_tgtLunDevType;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem_tgtLunInqStr;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem_tgtLunCommitAttrChanges;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem_clientHostsAddNewClient;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem_clientHostRoot;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem_clientHostAddInit;
        private System.Windows.Forms.ToolStripComboBox toolStripComboBox_clientHostAddInit;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem_clientHostAddTgt;
        private System.Windows.Forms.ToolStripComboBox toolStripComboBox_clientHostAddTgt;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem_clientHostAssignNewLun;
        private System.Windows.Forms.ToolStripComboBox toolStripComboBox_clientHostAssignNewLun;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem_nodeOffline_entityAlias;
        private System.Windows.Forms.ToolStripTextBox toolStripTextBox_nodeOffline_entityAlias;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem_nodeOffline_entityAlias_set;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem_nodeOffline_adaptVendor;
        private System.Windows.Forms.ToolStripComboBox toolStripComboBox_nodeOffline_adaptVendor;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem_nodeOffline_adaptCnt;
        private System.Windows.Forms.ToolStripComboBox toolStripComboBox_nodeOffline_adaptCnt;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem_nodeOffline_adaptPortCnt;
        private System.Windows.Forms.ToolStripComboBox toolStripComboBox_nodeOffline_adaptPortCnt;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem_nodeOffline_entityCpuCnt;
        private System.Windows.Forms.ToolStripComboBox toolStripComboBox_nodeOffline_entityCpuCnt;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem_nodeOffline_entityCpuModel;
        private System.Windows.Forms.ToolStripComboBox toolStripComboBox_nodeOffline_entityCpuModel;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem_nodeOffline_adaptFcoe;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem_nodeOffline_adaptFcoeEnable;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem_nodeOffline_adaptFcoeDisable;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem_nodeOffline_feibCpuCnt;
        private System.Windows.Forms.ToolStripComboBox toolStripComboBox_nodeOffline_feibCpuCnt;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem_nodeOffline_feibCpuModel;
        private System.Windows.Forms.ToolStripComboBox toolStripComboBox_nodeOffline_feibCpuModel;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem_nodeOffline_removeIoGen;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem_nodeOffline_removeTgtLun;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem_nodeOffline_removeClient;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem_nodeOffline_setBackendActive;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem_nodeOffline_undoLastNodeItem;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem_nodeOffline_dataRate;
        private System.Windows.Forms.ToolStripComboBox toolStripComboBox_nodeOffline_dataRate;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem_nodeOffline_topo;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem_nodeOffline_rxBuf;
        private System.Windows.Forms.ToolStripComboBox toolStripComboBox_nodeOffline_rxBuf;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem_nodeOffline_exchCnt;
        private System.Windows.Forms.ToolStripComboBox toolStripComboBox_nodeOffline_exchCnt;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem_nodeOffline_sfp;
        private System.Windows.Forms.ToolStripComboBox toolStripComboBox_nodeOffline_sfp;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem_nodeOffline_addNpiv;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem_nodeOffline_removeNpiv;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem_nodeOffline_removeClientInit;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem_nodeOffline_removeClientTgt;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem_nodeOffline_removeClientLun;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem_nodeOffline_backendDist;
        private System.Windows.Forms.ToolStripComboBox toolStripComboBox_nodeOffline_backendDist;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem_nodeOffline_backendResp;
        private System.Windows.Forms.ToolStripTextBox toolStripTextBox_nodeOffline_backendResp;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem_nodeOffline_setBackendResp;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem_nodeOffline_undoLastAttrItem;
    }
}
