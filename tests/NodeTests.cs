/*
 * Drives the console's engine control panel through private handlers and fields reached by name.
 * Each action helper returns the text r.Act gives back, which the tests expect to be empty on
 * success and the panel's message otherwise. Results are checked in three places: the node and
 * attribute trees, the .conf and main.ini files under SimSANs_Engines/Eng1/etc in the run folder,
 * and the panel log. Helpers must be used in a user's order. Pick comes first, so that the menu or
 * button then acts on that item. Offline edits need LoadOffline and the config option on, and fast
 * commits need Run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using IxmeLin;
using SimSANs_v4_Common;
using SimSANs_v4_MgmtAgent;
using Xunit;
using P = IxmeLin.SsConsoleEngCtrlPanel;
using N = IxmeLin.SsConsoleEngCtrlPanel.SsSanNodeTreeNode;

namespace SimSANs.Tests
{
    // The SAN Nodes tab: the node list, offline edits from its context menus, commit and the
    // online fast commits, driven on the panel's thread as a user drives them.
    public class NodeTests
    {
        /// <summary>
        /// NL and AL name the panel's two tree fields: the node list, and the attribute list filled
        /// for the item picked in it.
        /// </summary>
        const string NL = "treeView_node_nodeList";
        const string AL = "treeView_node_attrList";
        /// <summary>
        /// Values matched against m_sanNodeEntityType: HOST for host nodes, DEV for storage device
        /// nodes.
        /// </summary>
        const int HOST = 1, DEV = 2;

        /// <summary>
        /// Every wait here allows up to 30000 ms.
        /// </summary>
        static bool WaitFor(Func<bool> cond) { return UiHost<SsAgentMainWindow>.WaitFor(cond, 30000); }

        /// <summary>
        /// Depth first, each item before its children. The foreach casts every item to N, so any
        /// other TreeNode type in the tree throws InvalidCastException.
        /// </summary>
        static IEnumerable<N> All(TreeNodeCollection nodes)
        {
            foreach (N n in nodes)
            {
                yield return n;
                foreach (N c in All(n.Nodes)) { yield return c; }
            }
        }

        // an item of the tree of this type, entity type and item index (-1: any) or value
        static Func<N, bool> Is(int type, int entity, int idx = -1, string value = null)
        {
            // A negative idx or a null value drops that condition. Used with First, Is(t, e)
            // therefore picks the first item of that type and entity anywhere in the tree.
            return n => n.m_treeNodeType == type && n.m_sanNodeEntityType == entity
                && (idx < 0 || n.m_itemIdx == idx) && (value == null || n.m_itemValue == value);
        }

        static string Texts(Rig r, string tree)
        {
            TreeView t = r.P<TreeView>(tree);
            // All item texts in tree order are read on the console thread and joined by newlines,
            // so Contains can match any single item's text.
            return r.Console.Call(() => string.Join("\n", All(t.Nodes).Select(n => n.Text)));
        }

        static string Conf(Rig r, string file)
        {
            // Files are read directly from disk, off the console thread, as the agent last wrote
            // them.
            return File.ReadAllText(Path.Combine(r.RunDir, "SimSANs_Engines", "Eng1", "etc", file));
        }

        static void AddToConf(Rig r, string file, string after, string lines)
        {
            string path = Path.Combine(r.RunDir, "SimSANs_Engines", "Eng1", "etc", file);
            // Replace changes every occurrence of after, not only the first. The edit must happen
            // before the load that is meant to read it.
            File.WriteAllText(path, File.ReadAllText(path).Replace(after, lines));
        }

        // a click on a tree item as the tree's NodeMouseClick handler gets it
        static string Pick(Rig r, string tree, Func<N, bool> pick)
        {
            TreeView t = r.P<TreeView>(tree);
            // The item is found on the console thread. First throws when nothing matches, so the
            // test fails at the pick itself.
            N n = r.Console.Call(() => All(t.Nodes).First(pick));
            // The handler name is the tree field name plus _NodeMouseClick, so tree must be NL or
            // AL.
            MethodInfo h = typeof(P).GetMethod(tree + "_NodeMouseClick", BindingFlags.NonPublic | BindingFlags.Instance);
            // The item is passed to the handler as a one-click right-button event.
            return r.Act(() => h.Invoke(r.Panel, new object[] { t, new TreeNodeMouseClickEventArgs(n, MouseButtons.Right, 1, 0, 0) }));
        }

        // a panel button pressed on its tab
        static string Press(Rig r, string button)
        {
            Button b = r.P<Button>(button);
            return r.Act(() =>
            {
                // Every TabPage among the button's ancestors is made the selected tab, outer and
                // inner alike. PerformClick does nothing on a button that cannot be selected, and
                // one on a hidden tab page cannot.
                for (Control c = b.Parent; c != null; c = c.Parent)
                {
                    if (c is TabPage) { ((TabControl)c.Parent).SelectedTab = (TabPage)c; }
                }
                b.PerformClick();
            });
        }

        static string Menu(Rig r, string item)
        {
            ToolStripMenuItem m = r.P<ToolStripMenuItem>(item);
            // The click goes to the menu item directly; its menu is never opened.
            return r.Act(() => m.PerformClick());
        }

        static bool MenuOn(Rig r, string item)
        {
            ToolStripMenuItem m = r.P<ToolStripMenuItem>(item);
            // Reads the item's Enabled on the console thread, as the last Pick left it.
            return r.Console.Call(() => m.Enabled);
        }

        // an entry picked from a context menu's drop-down list
        static string Choose(Rig r, string combo, string value)
        {
            ToolStripComboBox c = r.P<ToolStripComboBox>(combo);
            // Setting SelectedIndex raises the combo's selection-changed handler, and that handler
            // makes the edit or the commit. IndexOf gives -1 for a value not in the list.
            return r.Act(() => c.SelectedIndex = c.Items.IndexOf(value));
        }

        static void Type(Rig r, string box, string text)
        {
            object b = Rig.Get(r.Panel, box);
            // The box is found by field name and its Text is set by reflection. Text boxes,
            // tool-strip text boxes and combo boxes all take the same path.
            r.Console.Do(() => b.GetType().GetProperty("Text").SetValue(b, text));
        }

        static void LoadOffline(Rig r)
        {
            // Locking comes first because the panel refuses the config option on an unlocked
            // engine.
            r.Lock();
            r.Click("button_ECP_Load");
            Assert.True(WaitFor(() => r.P<SsAllSanNodes>("m_nodeData") != null && !r.P<bool>("m_isLoadPending")));
        }

        static void Run(Rig r)
        {
            LoadOffline(r);
            r.Click("button_ECP_Run");
            Assert.True(WaitFor(() => r.Eng.m_engineState == SsConst.ENGINE_STATE_ONLINE));
            // Run also turns the config option on and expects no message from it.
            Assert.Equal("", Press(r, "button_node_confOn"));
        }

        // commit, then the reload the save brings
        static void Commit(Rig r)
        {
            // Counts completed node loads in the log, so the reload after this commit can be told
            // apart from earlier ones.
            Func<int> loads = () => r.Log.Split('\n').Count(l => l.Contains("Loading SAN Node Data returned"));
            int before = loads();
            Assert.Equal("", Press(r, "button_node_commitChanges"));
            Assert.True(r.WaitLog("engine config is saved"));
            // The save brings a reload. Waiting for the count to rise with no load pending means
            // the tree and files reflect the commit before any assert reads them.
            Assert.True(WaitFor(() => loads() > before && !r.P<bool>("m_isLoadPending")));
        }

        // a fast commit and its completion, after which the panel takes input again
        static void Fast(Rig r, Func<string> act)
        {
            // The action must give no message. Files and trees are read only after the flag clears
            // and the panel is enabled again.
            Assert.Equal("", act());
            Assert.True(WaitFor(() => !r.P<bool>("m_fastCommitOn") && r.Console.Call(() => r.Panel.Enabled)));
        }

        static void StopAndLoadOffline(Rig r)
        {
            r.Click("button_ECP_Stop");
            // The engine must be offline first, or the Load below would not be an offline load.
            Assert.True(WaitFor(() => r.Eng.m_engineState == SsConst.ENGINE_STATE_OFFLINE));
            Func<int> loads = () => r.Log.Split('\n').Count(l => l.Contains("Loading SAN Node Data returned"));
            int before = loads();
            r.Click("button_ECP_Load");
            // The count rising means the asserts that follow see a load made after the stop, not
            // the one from before Run.
            Assert.True(WaitFor(() => loads() > before && !r.P<bool>("m_isLoadPending")));
        }

        [Fact]
        public void LoadShowsTheNodesAndAClickedItemShowsItsAttributes()
        {
            using (Rig r = new Rig())
            {
                // Inserts one I/O generator into the sample host file before loading. Its last
                // field is the enable flag, 1 here, which the list shows as State: Enabled.
                AddToConf(r, "host_0.conf", "iogen_cnt=0", "iogen_cnt=1\nio_gen[0]=60:00:00:00:5A:00:00:01|0|0|8|4|2|30|70|1|0|1");
                LoadOffline(r);
                string list = Texts(r, NL);
                foreach (string s in new[] { "host[0]", "adapter[0]", "Port: port[1]", "iogen[0]", "device[0]", "feib[0]", "FEIB CPU Count: 1",
                    "LUN(DeviceId: 1)", "Client(HostId: 0)", "Backend Storage (RAID5)", "backend[1]: SSD" })
                {
                    Assert.Contains(s, list);
                }

                // Picking an item in the node list refills the attribute list, which Texts then
                // reads.
                Pick(r, NL, Is(6001, HOST, 1));
                string attrs = Texts(r, AL);
                Assert.Contains("Port Attributes for host[0].adapter[0].port[1]", attrs);
                Assert.Contains("Port WWN: 21:00:00:00:5A:00:00:01", attrs);
                Assert.Contains("Cable Status: Cable Connected with a Switch Port", attrs);
                Assert.Contains("[NPIV] 21:00:00:00:5A:00:00:01", attrs);

                // LUN items are matched by item value, the device id as text, instead of by index.
                Pick(r, NL, Is(P.SANNODE_TREENODE_TYPE_NL_NODE_SCSI_DEV_ONE, DEV, -1, "1"));
                attrs = Texts(r, AL);
                Assert.Contains("Logical Unit Attributes for device[0] lun(1)", attrs);
                Assert.Contains("Capacity: 10 GB", attrs);
                Assert.Contains("Client Host Connections: 1", attrs);

                Pick(r, NL, Is(P.SANNODE_TREENODE_TYPE_NL_NODE_CLIENT_ONE, DEV));
                attrs = Texts(r, AL);
                Assert.Contains("21:00:00:00:5A:00:00:01  host[0].adapter[0].port[1]", attrs);
                Assert.Contains("50:00:00:00:5A:00:00:00  device[0].feib[0].port[0]", attrs);
                Assert.Contains("LUN[1] Device(1)", attrs);

                Pick(r, NL, Is(P.SANNODE_TREENODE_TYPE_NL_NODE_BACKEND_ONE, DEV, 1));
                attrs = Texts(r, AL);
                Assert.Contains("Backend Storage Attributes for device[0] backend[1]", attrs);
                Assert.Contains("Sequential IO response time range end (micro-seconds): 40", attrs);

                // The generator attributes are the fields inserted above as the list shows them;
                // the unit 2 in that line reads as KByte.
                Pick(r, NL, Is(P.SANNODE_TREENODE_TYPE_NL_NODE_IOGEN_ONE, HOST, 0));
                attrs = Texts(r, AL);
                Assert.Contains("State: Enabled", attrs);
                Assert.Contains("Associated Target LUN: device[0] LUN(DeviceID: 1)", attrs);
                Assert.Contains("Max Outstanding IOs: 8", attrs);
                Assert.Contains("IO Request Size Unit: KByte", attrs);
                Assert.Contains("Read IO Ratio: 70%", attrs);
            }
        }

        [Fact]
        public void OfflineNodeEditsAreCommittedToTheNodeFilesAndLoadBack()
        {
            using (Rig r = new Rig())
            {
                LoadOffline(r);
                Assert.Equal("", Press(r, "button_node_confOn"));
                // Neither power button is enabled while the engine is offline in config mode.
                Assert.False(r.Console.Call(() => r.P<Button>("button_node_powerOn").Enabled || r.P<Button>("button_node_powerOff").Enabled));

                // Each edit picks its item first, so the menu acts on that host. The alias is
                // typed into the menu's box before its Set item is clicked.
                Pick(r, NL, Is(P.SANNODE_TREENODE_TYPE_NL_NODE_LOCALNAME_ONE, HOST));
                Type(r, "toolStripTextBox_nodeOffline_entityAlias", "web1");
                Assert.Equal("", Menu(r, "toolStripMenuItem_nodeOffline_entityAlias_set"));
                Pick(r, NL, Is(P.SANNODE_TREENODE_TYPE_NL_NODE_VENDOR_ONE, HOST));
                Assert.Equal("", Choose(r, "toolStripComboBox_nodeOffline_adaptVendor", "QLogic"));
                Pick(r, NL, Is(P.SANNODE_TREENODE_TYPE_NL_NODE_CPU_MODEL_ONE, HOST));
                Assert.Equal("", Choose(r, "toolStripComboBox_nodeOffline_entityCpuModel", "Pentium_D_925"));
                Pick(r, NL, Is(P.SANNODE_TREENODE_TYPE_NL_NODE_CPU_CNT_ONE, DEV));
                Assert.Equal("", Choose(r, "toolStripComboBox_nodeOffline_entityCpuCnt", "4"));
                Pick(r, NL, Is(P.SANNODE_TREENODE_TYPE_NL_NODE_FEIB_CPU_CNT_ONE, DEV));
                Assert.Equal("", Choose(r, "toolStripComboBox_nodeOffline_feibCpuCnt", "2"));
                Pick(r, NL, Is(P.SANNODE_TREENODE_TYPE_NL_NODE_FEIB_CPU_MODEL_ONE, DEV));
                Assert.Equal("", Choose(r, "toolStripComboBox_nodeOffline_feibCpuModel", "XEON_E5462"));
                // count changes rebuild the list and leave the config option off
                Pick(r, NL, Is(P.SANNODE_TREENODE_TYPE_NL_NODE_PORT_CNT_ONE, HOST));
                Assert.Equal("", Choose(r, "toolStripComboBox_nodeOffline_adaptPortCnt", "4"));
                // The option is pressed again after each count change; without it, later edits
                // would be refused.
                Assert.Equal("", Press(r, "button_node_confOn"));
                Pick(r, NL, Is(P.SANNODE_TREENODE_TYPE_NL_NODE_ADAPT_CNT_ONE, DEV));
                Assert.Equal("", Choose(r, "toolStripComboBox_nodeOffline_adaptCnt", "2"));
                Assert.Equal("", Press(r, "button_node_confOn"));
                // Nothing reaches the files until Commit, and the asserts below read what the save
                // wrote.
                Commit(r);

                string host = Conf(r, "host_0.conf"), dev = Conf(r, "device_0.conf"), ini = Conf(r, "main.ini");
                Assert.Contains("host_name=web1", host);
                Assert.Contains("adapter_vendor=001b32", host);
                Assert.Contains("host_cpu=Pentium_D_925", host);
                // port[3] exists only because the host's port count rose to 4.
                Assert.Contains("adapter[0].port[3].lep[0].npiv[0]=21:00:00:1B:32:00:03:04|", host);
                Assert.Contains("feib[0].feib_cpu=XEON_E5462", dev);
                // feib[1] exists only because the device's adapter count became 2.
                Assert.Contains("feib[1].port[1]=", dev);
                // Some settings land in main.ini and others in the node's own .conf file, so both
                // files are checked.
                Assert.Contains("SimSANs.host[0].numPortsPerAdapter = 4", ini);
                Assert.Contains("SimSANs.dev[0].arrayCpuCnt = 4", ini);
                Assert.Contains("SimSANs.dev[0].numFEIBs = 2", ini);
                Assert.Contains("SimSANs.dev[0].feib[0].drvCpuCnt = 2", ini);

                string list = Texts(r, NL);
                foreach (string s in new[] { "Alias: web1", "HBA Vendor: QLogic", "CPU Model: Pentium_D_925", "Adapter Port Count: 4", "CPU Count: 4", "FEIB Count: 2", "FEIB CPU Model: XEON_E5462" })
                {
                    Assert.Contains(s, list);
                }
            }
        }

        [Fact]
        public void OfflinePortClientBackendAndIoGenEditsAreCommittedAndLoadBack()
        {
            using (Rig r = new Rig())
            {
                // Two generators differ in their fourth field, 4 and 8. Removing generator 0
                // renumbers the other to io_gen[0], which is why 8 appears there after the commit.
                AddToConf(r, "host_0.conf", "iogen_cnt=0", "iogen_cnt=2\nio_gen[0]=-|0|0|4|512|1|20|60|1|0|0\nio_gen[1]=-|0|0|8|512|1|20|60|1|0|0");
                LoadOffline(r);
                Assert.Equal("", Press(r, "button_node_confOn"));

                // A port attribute is edited in three steps: pick the port in the node list, pick
                // the attribute in the attribute list, then choose in its menu.
                Pick(r, NL, Is(6001, DEV, 0));
                Pick(r, AL, Is(P.SANNODE_TREENODE_TYPE_AL_PORT_DATA_RATE_CONF, DEV));
                Assert.Equal("", Choose(r, "toolStripComboBox_nodeOffline_dataRate", "4Gbps"));
                Pick(r, AL, Is(P.SANNODE_TREENODE_TYPE_AL_PORT_SFP, DEV));
                Assert.Equal("", Choose(r, "toolStripComboBox_nodeOffline_sfp", "4G SFP for FC"));
                Pick(r, NL, Is(6001, HOST, 1));
                Pick(r, AL, Is(P.SANNODE_TREENODE_TYPE_AL_PORT_RXBUF, HOST));
                Assert.Equal("", Choose(r, "toolStripComboBox_nodeOffline_rxBuf", "32"));
                Pick(r, AL, Is(P.SANNODE_TREENODE_TYPE_AL_PORT_EXCH_ALLOC, HOST));
                Assert.Equal("", Choose(r, "toolStripComboBox_nodeOffline_exchCnt", "256"));
                // Each add names the next NPIV number after the primary, NPIV1 then NPIV2, and
                // reports that name. Removing index 2 leaves npiv[1] only.
                for (int i = 1; i <= 2; i++)
                {
                    Pick(r, AL, Is(P.SANNODE_TREENODE_TYPE_AL_PORT_NPIV_TITLE, HOST));
                    Assert.Equal("Adding NPIV Port(HOST0_ADAPTER0_PORT1_LEP0_NPIV" + i + ")\n", Menu(r, "toolStripMenuItem_nodeOffline_addNpiv"));
                }
                Pick(r, AL, Is(P.SANNODE_TREENODE_TYPE_AL_PORT_NPIV_ROOT, HOST, 2));
                Assert.Equal("", Menu(r, "toolStripMenuItem_nodeOffline_removeNpiv"));

                Pick(r, NL, Is(P.SANNODE_TREENODE_TYPE_NL_NODE_CLIENT_ONE, DEV));
                // Client members are picked by their index in the attribute list before each
                // remove.
                Pick(r, AL, Is(P.SANNODE_TREENODE_TYPE_AL_CLIENT_INIT_ONE, DEV, 1));
                Assert.Equal("", Menu(r, "toolStripMenuItem_nodeOffline_removeClientInit"));
                Pick(r, AL, Is(P.SANNODE_TREENODE_TYPE_AL_CLIENT_TGT_ONE, DEV, 0));
                Assert.Equal("", Menu(r, "toolStripMenuItem_nodeOffline_removeClientTgt"));
                Pick(r, AL, Is(P.SANNODE_TREENODE_TYPE_AL_CLIENT_LUN_ONE, DEV, 0));
                Assert.Equal("", Menu(r, "toolStripMenuItem_nodeOffline_removeClientLun"));

                Pick(r, NL, Is(P.SANNODE_TREENODE_TYPE_NL_NODE_BACKEND_ONE, DEV, 1));
                Assert.Equal("", Menu(r, "toolStripMenuItem_nodeOffline_setBackendActive"));
                Pick(r, NL, Is(P.SANNODE_TREENODE_TYPE_NL_NODE_BACKEND_ONE, DEV, 1));
                Pick(r, AL, Is(P.SANNODE_TREENODE_TYPE_AL_BACKEND_SEQHI, DEV));
                // 55 replaces the sequential range end, shown as 40 for this backend before the
                // edit. In the backend line of the file it is the third field.
                Type(r, "toolStripTextBox_nodeOffline_backendResp", "55");
                Assert.Equal("", Menu(r, "toolStripMenuItem_nodeOffline_setBackendResp"));
                Pick(r, AL, Is(P.SANNODE_TREENODE_TYPE_AL_BACKEND_RND_DIST, DEV));
                Assert.Equal("", Choose(r, "toolStripComboBox_nodeOffline_backendDist", "Shaky"));

                Pick(r, NL, Is(P.SANNODE_TREENODE_TYPE_NL_NODE_IOGEN_ONE, HOST, 0));
                Assert.Equal("", Menu(r, "toolStripMenuItem_nodeOffline_removeIoGen"));
                Pick(r, NL, Is(P.SANNODE_TREENODE_TYPE_NL_NODE_SCSI_DEV_ONE, DEV, -1, "0"));
                Assert.Equal("", Menu(r, "toolStripMenuItem_nodeOffline_removeTgtLun"));
                Commit(r);

                string host = Conf(r, "host_0.conf"), dev = Conf(r, "device_0.conf");
                // The host port line ends with the chosen receive buffer count 32 and exchange
                // count 256.
                Assert.Contains("adapter[0].port[1]=21:00:00:00:5A:00:00:01|20:00:00:00:5A:00:00:00|-|-|1|32|256|3|", host);
                Assert.Contains("adapter[0].port[1].lep[0].npiv[1]=21:10:00:00:5A:00:00:01|", host);
                Assert.DoesNotContain("npiv[2]", host);
                Assert.Contains("iogen_cnt=1", host);
                Assert.Contains("io_gen[0]=-|0|0|8|", host);
                Assert.Contains("feib[0].port[0]=50:00:00:00:5A:00:00:00|50:00:00:00:5A:00:00:FF|-|-|1|12|512|2|2|3|", dev);
                Assert.Contains("client[0]=0|21:00:00:00:5A:00:00:00|-|-|-|50:00:00:00:5A:00:00:01|-|-|-|1", dev);
                Assert.Contains("backend_selected=1", dev);
                // backend[1] is the one set active, as backend_selected=1 shows.
                Assert.Contains("backend[1]=SSD|20|55|n|50|90|u", dev);
                Assert.Contains("device_lun_cnt=1", dev);

                string list = Texts(r, NL);
                Assert.Contains("backend[1]: SSD (Active)", list);
                Assert.DoesNotContain("LUN(DeviceId: 0)", list);
                // Exactly one generator is left in the reloaded list.
                Assert.Equal(1, r.Console.Call(() => All(r.P<TreeView>(NL).Nodes).Count(Is(P.SANNODE_TREENODE_TYPE_NL_NODE_IOGEN_ONE, HOST))));
            }
        }

        [Fact]
        public void NodesAreAddedClonedAndDeletedAndFcoeSetOnTheirAdapters()
        {
            using (Rig r = new Rig())
            {
                LoadOffline(r);
                Assert.Equal("", Press(r, "button_node_confOn"));
                // Add Node reads the adapter count, the port count and the node type from the
                // panel's boxes. This host, with two adapters of two ports, becomes host[1].
                Type(r, "textBox_node_adaptCnt", "2");
                Type(r, "textBox_node_adaptPortCnt", "2");
                Type(r, "comboBox_node_addNode", "Host");
                Assert.Equal("", Press(r, "button_node_addNode"));
                // The option is pressed again after each add, clone and delete before the next
                // edit.
                Assert.Equal("", Press(r, "button_node_confOn"));
                Type(r, "textBox_node_adaptCnt", "1");
                Type(r, "textBox_node_adaptPortCnt", "2");
                Type(r, "comboBox_node_addNode", "Device");
                Assert.Equal("", Press(r, "button_node_addNode"));
                Assert.Equal("", Press(r, "button_node_confOn"));

                for (int a = 0; a <= 1; a++)
                {
                    // Host 1's FCoE items are told apart by their parent item's index, first
                    // adapter 0 and then adapter 1.
                    Pick(r, NL, n => n.m_treeNodeType == P.SANNODE_TREENODE_TYPE_NL_NODE_FEIB_FCOE_ONE && n.m_sanNodeIdx == 1 && n.m_sanNodeEntityType == HOST
                        && ((N)n.m_parentTreeNode).m_itemIdx == a);
                    Assert.Equal("", Menu(r, "toolStripMenuItem_nodeOffline_adaptFcoeEnable"));
                }
                // FCoE is turned off again on adapter 1, which leaves fcoe on adapter 0 only, as
                // main.ini shows.
                Pick(r, NL, n => n.m_treeNodeType == P.SANNODE_TREENODE_TYPE_NL_NODE_FEIB_FCOE_ONE && n.m_sanNodeIdx == 1 && n.m_sanNodeEntityType == HOST
                    && ((N)n.m_parentTreeNode).m_itemIdx == 1);
                Assert.Equal("", Menu(r, "toolStripMenuItem_nodeOffline_adaptFcoeDisable"));

                // The type-3000 item of host 1 is picked before Clone, so two clones of host 1
                // become hosts 2 and 3, each with adapter 0 as fcoe.
                Pick(r, NL, n => n.m_treeNodeType == 3000 && n.m_sanNodeEntityType == HOST && n.m_sanNodeIdx == 1);
                Type(r, "textBox_node_cloneCnt", "2");
                Assert.Equal("", Press(r, "button_node_cloneNode"));
                Assert.Equal("", Press(r, "button_node_confOn"));
                // Deleting index 2 moves the clone at index 3 down to 2, and it keeps its name
                // HOST[3]. So numHosts is 3, host_2.conf names HOST[3], and the list has no
                // host[3].
                Pick(r, NL, n => n.m_treeNodeType == 3000 && n.m_sanNodeEntityType == HOST && n.m_sanNodeIdx == 2);
                Assert.Equal("", Press(r, "button_node_delNode"));
                Assert.Equal("", Press(r, "button_node_confOn"));
                Commit(r);

                string ini = Conf(r, "main.ini");
                Assert.Contains("SimSANs.numHosts = 3", ini);
                Assert.Contains("SimSANs.host[1].adapter[0].type = \"fcoe\"", ini);
                Assert.Contains("SimSANs.host[1].adapter[1].type = \"fc\"", ini);
                Assert.Contains("SimSANs.host[2].adapter[0].type = \"fcoe\"", ini);
                Assert.Contains("SimSANs.numDevices = 2", ini);
                Assert.Contains("host_name=HOST[3]", Conf(r, "host_2.conf"));
                Assert.Contains("adapter[0].port[1]=21:01:51:85:A0:00:01:04|20:01:51:85:A0:00:01:04|-|-|1|12|512|33|", Conf(r, "host_1.conf"));
                Assert.Contains("device_name=DEVICE[1]", Conf(r, "device_1.conf"));

                string list = Texts(r, NL);
                Assert.Contains("host[2]", list);
                Assert.DoesNotContain("host[3]", list);
                Assert.Contains("device[1]", list);
                Assert.Contains("Alias: HOST[3]", list);
            }
        }

        [Fact]
        public void UndoAndCancelGiveBackTheNodeData()
        {
            using (Rig r = new Rig())
            {
                LoadOffline(r);
                Assert.Equal("", Press(r, "button_node_confOn"));
                Func<N, bool> cpu = Is(P.SANNODE_TREENODE_TYPE_NL_NODE_CPU_CNT_ONE, HOST);
                Pick(r, NL, cpu);
                // Undo is off before any change on this item and on after one. The undo brings the
                // CPU count back from 8 to the loaded 1.
                Assert.False(MenuOn(r, "toolStripMenuItem_nodeOffline_undoLastNodeItem"));
                Assert.Equal("", Choose(r, "toolStripComboBox_nodeOffline_entityCpuCnt", "8"));
                Pick(r, NL, cpu);
                Assert.True(MenuOn(r, "toolStripMenuItem_nodeOffline_undoLastNodeItem"));
                Assert.Equal("", Menu(r, "toolStripMenuItem_nodeOffline_undoLastNodeItem"));
                Assert.Contains("CPU Count: 1", Texts(r, NL));

                // a removed client comes back from its list's undo
                Pick(r, NL, Is(P.SANNODE_TREENODE_TYPE_NL_NODE_CLIENT_ONE, DEV));
                Assert.Equal("", Menu(r, "toolStripMenuItem_nodeOffline_removeClient"));
                Assert.DoesNotContain("Client(HostId: 0)", Texts(r, NL));
                // The removed client's item is gone, so its undo is reached from the clients root.
                Pick(r, NL, Is(P.SANNODE_TREENODE_TYPE_NL_NODE_CLIENTS_ROOT, DEV));
                Assert.Equal("", Menu(r, "toolStripMenuItem_nodeOffline_undoLastNodeItem"));
                Assert.Contains("Client(HostId: 0)", Texts(r, NL));

                // an attribute undo redraws the attribute shown
                Pick(r, NL, Is(6001, HOST, 0));
                Pick(r, AL, Is(P.SANNODE_TREENODE_TYPE_AL_PORT_RXBUF, HOST));
                Assert.Equal("", Choose(r, "toolStripComboBox_nodeOffline_rxBuf", "64"));
                Assert.Contains("Receiver Buffer Count: 64", Texts(r, AL));
                Pick(r, AL, Is(P.SANNODE_TREENODE_TYPE_AL_PORT_RXBUF, HOST));
                Assert.True(MenuOn(r, "toolStripMenuItem_nodeOffline_undoLastAttrItem"));
                Assert.Equal("", Menu(r, "toolStripMenuItem_nodeOffline_undoLastAttrItem"));
                // 12 is the buffer count as loaded, before the change to 64.
                Assert.Contains("Receiver Buffer Count: 12", Texts(r, AL));

                // the Undo button takes back the last change
                Pick(r, NL, Is(P.SANNODE_TREENODE_TYPE_NL_NODE_LOCALNAME_ONE, DEV));
                Type(r, "toolStripTextBox_nodeOffline_entityAlias", "tmp");
                Assert.Equal("", Menu(r, "toolStripMenuItem_nodeOffline_entityAlias_set"));
                Assert.Contains("Alias: tmp", Texts(r, NL));
                Assert.Equal("", Press(r, "button_node_undo"));
                // array0 is the device alias as loaded.
                Assert.Contains("Alias: array0", Texts(r, NL));

                // Cancel goes back to the data as loaded, so nothing is left to save
                Assert.Equal("", Press(r, "button_node_confOn"));
                Pick(r, NL, Is(P.SANNODE_TREENODE_TYPE_NL_NODE_CPU_MODEL_ONE, DEV));
                Assert.Equal("", Choose(r, "toolStripComboBox_nodeOffline_entityCpuModel", "Pentium_D_925"));
                Pick(r, NL, Is(6001, DEV, 1));
                Pick(r, AL, Is(P.SANNODE_TREENODE_TYPE_AL_PORT_EXCH_ALLOC, DEV));
                Assert.Equal("", Choose(r, "toolStripComboBox_nodeOffline_exchCnt", "64"));
                Assert.Equal("", Press(r, "button_node_cancelChanges"));
                // Cancel puts back the loaded CPU model, XEON_E5405, and the option is turned on
                // again before the commit is tried.
                Assert.Contains("CPU Model: XEON_E5405", Texts(r, NL));
                Assert.Equal("", Press(r, "button_node_confOn"));
                // No node save is outstanding: the ENG_SAVE_OUTSTD_NODE bit of m_outstdSaveFlags
                // is clear, so the commit logs a skip instead of saving.
                Assert.Equal(0u, r.P<uint>("m_outstdSaveFlags") & P.ENG_SAVE_OUTSTD_NODE);
                Assert.Equal("", Press(r, "button_node_commitChanges"));
                Assert.True(r.WaitLog("Skip request to save engine san node data!"));
            }
        }

        [Fact]
        public void HostFastCommitsChangeTheEngineFilesAndTheTree()
        {
            using (Rig r = new Rig())
            {
                Run(r);
                Pick(r, NL, Is(P.SANNODE_TREENODE_TYPE_NL_NODE_IOGENS_ROOT, HOST));
                // With the engine running, adding a generator is a fast commit. The host file gets
                // the default generator line at once, without Commit.
                Fast(r, () => Menu(r, "toolStripMenuItem_iOGeneratorAddNewOne"));
                Assert.Contains("iogen_cnt=1\nio_gen[0]=-|0|0|4|512|1|20|60|1|0|0\n", Conf(r, "host_0.conf"));
                Assert.Contains("iogen[0]", Texts(r, NL));

                Func<N, bool> iogen = Is(P.SANNODE_TREENODE_TYPE_NL_NODE_IOGEN_ONE, HOST, 0);
                Pick(r, NL, iogen);
                // Enable and disable change only the last field of the generator line, to 1 and
                // back to 0.
                Fast(r, () => Menu(r, "toolStripMenuItem_ioGenEnable"));
                Assert.Contains("io_gen[0]=-|0|0|4|512|1|20|60|1|0|1\n", Conf(r, "host_0.conf"));
                // The attribute list is redrawn after the answer arrives, so it is polled rather
                // than read once.
                Assert.True(WaitFor(() => Texts(r, AL).Contains("State: Enabled")));
                Pick(r, NL, iogen);
                Fast(r, () => Menu(r, "toolStripMenuItem_ioGenDisable"));
                Assert.Contains("io_gen[0]=-|0|0|4|512|1|20|60|1|0|0\n", Conf(r, "host_0.conf"));

                Pick(r, NL, iogen);
                // The attribute choices are staged in the menu's boxes and sent together by the
                // one Commit Attr Changes fast commit.
                Assert.Equal("", Choose(r, "toolStripComboBox_ioGenAttrTgtLun", "device[0]:LUN(1)"));
                Type(r, "toolStripTextBox_ioGenAttrOutstd", "8");
                Type(r, "toolStripTextBox_ioGenAttrReqSize", "4");
                Assert.Equal("", Choose(r, "toolStripComboBox_ioGenAttrReqUnit", "KByte"));
                Assert.Equal("", Choose(r, "toolStripComboBox_ioGenAttrRdRatio", "70"));
                Assert.Equal("", Choose(r, "toolStripComboBox_ioGenAttrSeqRatio", "30"));
                Fast(r, () => Menu(r, "toolStripMenuItem_ioGenCommitAttrChanges"));
                // the file's fields, in the loader's order: LU WWN, sectors, outstanding, size, unit, seq %, read %
                Assert.Contains("io_gen[0]=60:00:00:00:5A:00:00:01|0|0|8|4|2|30|70|1|0|0\n", Conf(r, "host_0.conf"));
                Assert.Contains("Max Outstanding IOs: 8", Texts(r, AL));

                Pick(r, NL, Is(3008, HOST));
                // After the type-3008 item of the host is picked, choosing a queue depth is itself
                // the fast commit.
                Fast(r, () => Choose(r, "toolStripComboBox_scsiQueDepth", "64"));
                Assert.Contains("scsi_queue_depth=64\n", Conf(r, "host_0.conf"));
                Assert.Contains("SCSI Device Queue Depth: 64", Texts(r, NL));

                Pick(r, NL, Is(P.SANNODE_TREENODE_TYPE_NL_NODE_SCSI_DEVS_ROOT, HOST));
                Fast(r, () => Menu(r, "toolStripMenuItem_scsiDevicesScanDevicesFastCommit"));
                // The scan changes no file, so its outcome is checked only through the log.
                Assert.True(r.WaitLog("host[0] scan scsi device succeeded"));

                // the agent passed each change on to the running engine
                string agentLog = r.Agent.Call(() => ((Control)r.Agent.Field("richTextBoxMessages")).Text);
                Assert.DoesNotContain("Failure to forward", agentLog);
                Assert.Equal(SsConst.ENGINE_STATE_ONLINE, r.Eng.m_engineState);

                // The later offline load reads the files the fast commits wrote, so the values
                // persist once the engine has stopped.
                StopAndLoadOffline(r);
                Assert.Contains("SCSI Device Queue Depth: 64", Texts(r, NL));
                Pick(r, NL, iogen);
                Assert.Contains("Read IO Ratio: 70%", Texts(r, AL));
                Assert.Contains("Associated Target LUN: device[0] LUN(DeviceID: 1)", Texts(r, AL));
            }
        }

        [Fact]
        public void StorageFastCommitsChangeTheEngineFilesAndLoadBackOffline()
        {
            using (Rig r = new Rig())
            {
                Run(r);
                Pick(r, NL, Is(P.SANNODE_TREENODE_TYPE_NL_NODE_SCSI_DEVS_ROOT, DEV));
                Fast(r, () => Menu(r, "toolStripMenuItem_logicalUnitsAddNewLun"));
                // The new LUN gets device id 1002 as lun[2], and the count becomes 3.
                Assert.Contains("device_lun_cnt=3\n", Conf(r, "device_0.conf"));
                Assert.Contains("lun[2]=65:18:5A:04:00:00:00:03|1002|512|10|0|0|4|50|91|0|0|2|FENTALIASimSANs_Disk____v4.0\n", Conf(r, "device_0.conf"));
                Func<N, bool> lun = Is(P.SANNODE_TREENODE_TYPE_NL_NODE_SCSI_DEV_ONE, DEV, -1, "1002");
                Assert.Contains("LUN(DeviceId: 1002)", Texts(r, NL));

                Pick(r, NL, lun);
                Type(r, "toolStripTextBox_tgtLunCap", "4096");
                // 4096 is over the 2048 limit, so the panel answers with a message instead of
                // sending a fast commit; 20 then passes.
                Assert.Equal("Invalid capacity value, shall between 1 and 2048\n", Menu(r, "toolStripMenuItem_tgtLunCommitAttrChanges"));
                Type(r, "toolStripTextBox_tgtLunCap", "20");
                Fast(r, () => Menu(r, "toolStripMenuItem_tgtLunCommitAttrChanges"));
                Assert.Contains("|1002|512|20|", Conf(r, "device_0.conf"));
                Assert.True(WaitFor(() => Texts(r, AL).Contains("Capacity: 20 GB")));

                Pick(r, NL, Is(P.SANNODE_TREENODE_TYPE_NL_NODE_CLIENTS_ROOT, DEV));
                Fast(r, () => Menu(r, "toolStripMenuItem_clientHostsAddNewClient"));
                Assert.Contains("device_client_cnt=2\n", Conf(r, "device_0.conf"));
                // The new client gets id 2001, with every other field empty.
                Assert.Contains("client[1]=2001|-|-|-|-|-|-|-|-\n", Conf(r, "device_0.conf"));
                Func<N, bool> client = Is(P.SANNODE_TREENODE_TYPE_NL_NODE_CLIENT_ONE, DEV, -1, "2001");
                // a request the agent cannot carry out leaves the panel usable
                AddToConf(r, "device_0.conf", "client[1]=2001|", "client[1]=2002|");
                Pick(r, NL, client);
                // Fast is used even for the failing request, because the panel must clear
                // m_fastCommitOn and re-enable itself on failure too.
                Fast(r, () => Choose(r, "toolStripComboBox_clientHostAddInit", "host[0].adapter[0].port[1] 21:00:00:00:5A:00:00:01"));
                Assert.True(r.WaitLog("failed, reasonStr: Unable to locate client(2001)"));
                AddToConf(r, "device_0.conf", "client[1]=2002|", "client[1]=2001|");
                Pick(r, NL, client);
                Fast(r, () => Choose(r, "toolStripComboBox_clientHostAddInit", "host[0].adapter[0].port[1] 21:00:00:00:5A:00:00:01"));
                Assert.True(WaitFor(() => Texts(r, AL).Contains("21:00:00:00:5A:00:00:01  host[0].adapter[0].port[1]")));
                Pick(r, NL, client);
                Fast(r, () => Choose(r, "toolStripComboBox_clientHostAddTgt", "device[0].feib[0].port[0] 50:00:00:00:5A:00:00:00"));
                Assert.True(WaitFor(() => Texts(r, AL).Contains("50:00:00:00:5A:00:00:00  device[0].feib[0].port[0]")));
                Pick(r, NL, client);
                Fast(r, () => Choose(r, "toolStripComboBox_clientHostAssignNewLun", "1002"));
                // The initiator, the target and LUN 1002 each come from their own fast commit, and
                // the client line then holds all three.
                Assert.Contains("client[1]=2001|21:00:00:00:5A:00:00:01|-|-|-|50:00:00:00:5A:00:00:00|-|-|-|1002\n", Conf(r, "device_0.conf"));
                Assert.True(WaitFor(() => Texts(r, AL).Contains("LUN[0] Device(1002)")));

                // an assigned LUN keeps its attributes
                Pick(r, NL, lun);
                Assert.True(MenuOn(r, "toolStripMenuItem_tgtLunRoot"));
                Assert.False(MenuOn(r, "toolStripMenuItem_tgtLunCommitAttrChanges"));

                // the next offline load reads what the fast commits wrote
                StopAndLoadOffline(r);
                Pick(r, NL, lun);
                Assert.Contains("Capacity: 20 GB", Texts(r, AL));
                // Underscores in the file's INQUIRY field show as spaces in the attribute text.
                Assert.Contains("INQUIRY String: FENTALIASimSANs Disk    v4.0", Texts(r, AL));
                Pick(r, NL, client);
                string attrs = Texts(r, AL);
                Assert.Contains("21:00:00:00:5A:00:00:01  host[0].adapter[0].port[1]", attrs);
                Assert.Contains("50:00:00:00:5A:00:00:00  device[0].feib[0].port[0]", attrs);
                Assert.Contains("LUN[0] Device(1002)", attrs);
            }
        }

        [Fact]
        public void OfflineEditsAreRefusedUntilTheirChecksPass()
        {
            using (Rig r = new Rig())
            {
                // Before a lock, even turning the config option on is refused.
                Assert.Equal("Please lock engine before attempting to modify SAN node config. To lock engine, go to [Engine Control] tab and press [Lock Engine] button.\n",
                    Press(r, "button_node_confOn"));
                LoadOffline(r);
                Func<N, bool> alias = Is(P.SANNODE_TREENODE_TYPE_NL_NODE_LOCALNAME_ONE, HOST);
                Pick(r, NL, alias);
                Type(r, "toolStripTextBox_nodeOffline_entityAlias", "web1");
                // After lock and load the option is still off, and the alias edit checks it first.
                Assert.Equal("Please turn on Config Node Option prior to set entity alias name.\n", Menu(r, "toolStripMenuItem_nodeOffline_entityAlias_set"));
                Assert.Equal("", Press(r, "button_node_confOn"));
                Pick(r, NL, alias);
                Type(r, "toolStripTextBox_nodeOffline_entityAlias", "");
                Assert.Equal("Please input an Alias name\n", Menu(r, "toolStripMenuItem_nodeOffline_entityAlias_set"));

                // FCoE is not changed on an adapter with cables
                Pick(r, NL, Is(P.SANNODE_TREENODE_TYPE_NL_NODE_FEIB_FCOE_ONE, HOST));
                Assert.StartsWith("Unable to change FCoE setting because there're cables connected.", Menu(r, "toolStripMenuItem_nodeOffline_adaptFcoeEnable"));

                // data rate, SFP and protocol agree with each other
                Pick(r, NL, Is(6001, HOST, 0));
                Pick(r, AL, Is(P.SANNODE_TREENODE_TYPE_AL_PORT_DATA_RATE_CONF, HOST));
                // 10Gbps conflicts with the port's current SFP, while 8Gbps passes. A 2G SFP then
                // conflicts with that new rate. After Auto Negotiation the FCoE SFP passes the
                // rate check but fails on protocol.
                Assert.Equal("Datarate setting conflicts with SFP transceiver type!\n", Choose(r, "toolStripComboBox_nodeOffline_dataRate", "10Gbps"));
                Pick(r, AL, Is(P.SANNODE_TREENODE_TYPE_AL_PORT_DATA_RATE_CONF, HOST));
                Assert.Equal("", Choose(r, "toolStripComboBox_nodeOffline_dataRate", "8Gbps"));
                Pick(r, AL, Is(P.SANNODE_TREENODE_TYPE_AL_PORT_SFP, HOST));
                Assert.Equal("SFP transceiver type conflicts with datarate setting!\n", Choose(r, "toolStripComboBox_nodeOffline_sfp", "2G SFP for FC"));
                Pick(r, AL, Is(P.SANNODE_TREENODE_TYPE_AL_PORT_DATA_RATE_CONF, HOST));
                Assert.Equal("", Choose(r, "toolStripComboBox_nodeOffline_dataRate", "Auto Negotiation"));
                Pick(r, AL, Is(P.SANNODE_TREENODE_TYPE_AL_PORT_SFP, HOST));
                Assert.Equal("SFP setting conflicts with protocol type!\n", Choose(r, "toolStripComboBox_nodeOffline_sfp", "10G SFP+ Fibre for FCoE"));
                // A refused choice leaves the transceiver as it was.
                Assert.Contains("Transceiver Type: 8G SFP+ Fibre", Texts(r, AL));

                Pick(r, AL, Is(P.SANNODE_TREENODE_TYPE_AL_PORT_NPIV_ROOT, HOST, 0));
                Assert.Equal("The first NPIV port, the primary port, must not be removed.\n", Menu(r, "toolStripMenuItem_nodeOffline_removeNpiv"));

                Pick(r, NL, Is(P.SANNODE_TREENODE_TYPE_NL_NODE_BACKEND_ONE, DEV, 0));
                Pick(r, AL, Is(P.SANNODE_TREENODE_TYPE_AL_BACKEND_SEQLO, DEV));
                // 201 as the sequential start is above this backend's range end, so it is refused
                // and the start stays 100.
                Type(r, "toolStripTextBox_nodeOffline_backendResp", "201");
                Assert.Equal("seqRangeStart must <= seqRangeEnd\n", Menu(r, "toolStripMenuItem_nodeOffline_setBackendResp"));
                Assert.Contains("Sequential IO response time range start (micro-seconds): 100", Texts(r, AL));

                // a running engine takes no offline edits
                r.Click("button_ECP_Run");
                // Both the engine node and the panel's m_engState (1) must show running before the
                // offline edit is tried.
                Assert.True(WaitFor(() => r.Eng.m_engineState == SsConst.ENGINE_STATE_ONLINE && r.P<uint>("m_engState") == 1));
                Pick(r, NL, alias);
                Type(r, "toolStripTextBox_nodeOffline_entityAlias", "web1");
                Assert.Equal("Engine must be brought offline before set entity alias name. Please stop engine from [Engine Control] tab first!\n",
                    Menu(r, "toolStripMenuItem_nodeOffline_entityAlias_set"));
                // The alias keeps its loaded value.
                Assert.Contains("Alias: host0", Texts(r, NL));
            }
        }

        [Fact]
        public void NodeAndPortCountsKeepTheirLimits()
        {
            using (Rig r = new Rig())
            {
                LoadOffline(r);
                Assert.Equal("", Press(r, "button_node_confOn"));
                Type(r, "textBox_node_adaptCnt", "5");
                Type(r, "textBox_node_adaptPortCnt", "2");
                Type(r, "comboBox_node_addNode", "Host");
                // Host limits are 1 to 4 adapters and 1 to 4 ports, and 5 adapters is outside
                // them.
                Assert.Equal("ERROR: Unable to add new san node (Invalid Adapter Count(5) or Adapter Port Count(2) for Host. Adapter Count range[1,4], Adapter Port Count range[1,4])\n",
                    Press(r, "button_node_addNode"));
                Type(r, "textBox_node_adaptCnt", "16");
                Type(r, "textBox_node_adaptPortCnt", "9");
                Type(r, "comboBox_node_addNode", "Device");
                // Device limits are 1 to 16 adapters and 1 to 8 ports. 16 adapters is allowed, but
                // 9 ports is not.
                Assert.Equal("ERROR: Unable to add new san node (Invalid Adapter Count(16) or Adapter Port Count(9) for Device. Adapter Count range[1,16], Adapter Port Count range[1,8])\n",
                    Press(r, "button_node_addNode"));

                // at most four storage devices
                Pick(r, NL, n => n.m_treeNodeType == 3000 && n.m_sanNodeEntityType == DEV);
                Type(r, "textBox_node_cloneCnt", "4");
                // From one device, 4 clones would make 5, which is over the limit.
                Assert.Equal("ERROR: Unable to clone san node (Device clone count cannot exceed 3)\n", Press(r, "button_node_cloneNode"));
                Type(r, "textBox_node_cloneCnt", "3");
                // 3 clones make four devices, so the add after it hits the device limit.
                Assert.Equal("", Press(r, "button_node_cloneNode"));
                Assert.Equal("", Press(r, "button_node_confOn"));
                Type(r, "textBox_node_adaptCnt", "1");
                Type(r, "textBox_node_adaptPortCnt", "2");
                Type(r, "comboBox_node_addNode", "Device");
                Assert.Equal("ERROR: Unable to add new san node (Device count (4) limit reached)\n", Press(r, "button_node_addNode"));
                // Five nodes: host[0] and four devices.
                Assert.Equal(5, r.P<SsAllSanNodes>("m_nodeData").m_nodes.Count);

                // at most ten NPIV ports on a port
                Pick(r, NL, Is(6001, HOST, 0));
                // Nine adds after the primary make ten NPIV ports, and the next add is refused.
                for (int i = 1; i < 10; i++)
                {
                    Pick(r, AL, Is(P.SANNODE_TREENODE_TYPE_AL_PORT_NPIV_TITLE, HOST));
                    Assert.StartsWith("Adding NPIV Port", Menu(r, "toolStripMenuItem_nodeOffline_addNpiv"));
                }
                Pick(r, AL, Is(P.SANNODE_TREENODE_TYPE_AL_PORT_NPIV_TITLE, HOST));
                Assert.Equal("Exceeded max NPIV port count.\n", Menu(r, "toolStripMenuItem_nodeOffline_addNpiv"));
                Assert.Contains("Number of NPIV Virtual Ports: 10", Texts(r, AL));
            }
        }

        [Fact]
        public void FastCommitsAreRefusedWhilePausedOrLockedByAnotherConsole()
        {
            using (Rig r = new Rig())
            using (UiHost<SsConsoleMainWindow> other = ConsoleTests.StartConsole(r.Port, "/other/console\\"))
            {
                Assert.True(WaitFor(() => ConsoleTests.Engines(other).Length == 1));
                SsEngineNode otherEng = ConsoleTests.Engines(other)[0];
                other.Do(() => other.Window.ssOpenEngCtrlPanel(otherEng));
                P otherPanel = otherEng.m_engCtrlPanel;
                Run(r);
                // The other panel's log is read on its own console's thread.
                Func<string> otherLog = () => other.Call(() => (string)Rig.Get(otherPanel, "m_logMessage"));

                // the other console's menus refuse, and so does the agent if a request comes
                Assert.True(WaitFor(() => otherEng.m_owner == r.Eng.m_owner));
                MethodInfo qdepth = typeof(P).GetMethod("nodeConfig_hostChangeScsiQueDepth", BindingFlags.NonPublic | BindingFlags.Instance);
                // The other panel's own handler refuses at once, because that console does not
                // hold the lock.
                string box = r.Act(() => qdepth.Invoke(otherPanel, new object[] { null, EventArgs.Empty }));
                Assert.StartsWith("Please lock engine before attempting to change scsi queue depth.", box);
                // The fast-commit sender is called directly to get past the panel's own check, so
                // that the agent's refusal can be seen. Mutex ownership belongs to a thread, so
                // WaitOne and ReleaseMutex stay inside one Do on the other console's thread.
                Mutex nodeLock = (Mutex)Rig.Get(otherPanel, "m_nodeAccessLock");
                other.Do(() =>
                {
                    ((ToolStripComboBox)Rig.Get(otherPanel, "toolStripComboBox_scsiQueDepth")).Text = "64";
                    nodeLock.WaitOne();
                    typeof(P).GetMethod("nodeConfig_issueHostChangeScsiQueDepthFastCommitCmnd", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(otherPanel, new object[] { 0 });
                    nodeLock.ReleaseMutex();
                });
                Assert.True(WaitFor(() => otherLog().Contains("host[0] failed to change scsi queue depth, reasonStr: Engine was locked by other console")));
                // The refused request leaves the file's queue depth at 32.
                Assert.Contains("scsi_queue_depth=32\n", Conf(r, "host_0.conf"));

                // a paused engine takes no fast commits
                r.Click("button_ECP_Pause");
                // The panel shows paused as m_engState 2.
                Assert.True(WaitFor(() => r.Eng.m_engineState == SsConst.ENGINE_STATE_PAUSED && r.P<uint>("m_engState") == 2));
                Pick(r, NL, Is(3008, HOST));
                Assert.Equal("Engine is paused. Please resume or stop engine.\n", Choose(r, "toolStripComboBox_scsiQueDepth", "64"));
                Pick(r, NL, Is(P.SANNODE_TREENODE_TYPE_NL_NODE_IOGENS_ROOT, HOST));
                Assert.Equal("Engine is paused. Please resume or stop engine.\n", Menu(r, "toolStripMenuItem_iOGeneratorAddNewOne"));
                Pick(r, NL, Is(P.SANNODE_TREENODE_TYPE_NL_NODE_SCSI_DEVS_ROOT, DEV));
                Assert.Equal("Engine is paused. Please resume or stop engine.\n", Menu(r, "toolStripMenuItem_logicalUnitsAddNewLun"));
                Pick(r, NL, Is(P.SANNODE_TREENODE_TYPE_NL_NODE_SCSI_DEVS_ROOT, HOST));
                // The scan's message differs because it also refuses an offline engine.
                Assert.Equal("Engine is paused or offline. Please resume or start engine.\n", Menu(r, "toolStripMenuItem_scsiDevicesScanDevicesFastCommit"));
                Assert.Contains("scsi_queue_depth=32\n", Conf(r, "host_0.conf"));
                Assert.Contains("iogen_cnt=0\n", Conf(r, "host_0.conf"));
                Assert.Contains("device_lun_cnt=2\n", Conf(r, "device_0.conf"));
                // None of the refusals leaves a fast commit marked as running.
                Assert.False(r.P<bool>("m_fastCommitOn"));
            }
        }
    }
}
