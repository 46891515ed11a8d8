/*
 * Drives the SAN switch tab of the console against the sample engine, with all UI access
 * marshalled through the rig's console thread. Each test calls Loaded to lock and load the
 * configuration offline, then clicks, presses and types into named controls. It checks the edits
 * in the in-memory fabric data. Tests that save call Commit, which waits for the agent to save and
 * then reload, and then read the rewritten main.ini, switch_N.conf and .ned files to check that
 * the edit reached them.
 */
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using IxmeLin;
using SimSANs_v4_Common;
using SimSANs_v4_MgmtAgent;
using Xunit;

namespace SimSANs.Tests
{
    // The console's SAN switch tab on the sample engine (one switch, one eight-port FC line card,
    // ports 0-3 cabled to the host's and the array's ports), loaded offline and saved through the agent.
    public class SanSwitchTests
    {
        /// <summary>
        /// Every wait in this class uses the same 30-second limit.
        /// </summary>
        static bool WaitFor(Func<bool> cond) { return UiHost<SsAgentMainWindow>.WaitFor(cond, 30000); }

        // locks the engine and loads its configuration offline, as the engine control tab does
        static Rig Loaded(Action<string> before = null)
        {
            Rig r = new Rig();
            // The callback gets the engine folder before the lock and load, so tests can rewrite
            // its files and the load reads the changed ones.
            if (before != null) { before(Path.Combine(r.RunDir, "SimSANs_Engines", "Eng1")); }
            r.Lock();
            r.Click("button_ECP_Load");
            // The load is finished only when the node data exists, no load is pending, and the
            // switch list shows the sample's one switch.
            Assert.True(WaitFor(() => r.P<SsAllSanNodes>("m_nodeData") != null && !r.P<bool>("m_isLoadPending") && Count(r, "treeView_sanSw_swList") == 1));
            return r;
        }

        static TreeNodeCollection Tree(Rig r, string tree) { return r.P<TreeView>(tree).Nodes; }

        /// <summary>
        /// The tree is read inside Console.Call, so the count is taken on the thread that owns the
        /// control.
        /// </summary>
        static int Count(Rig r, string tree) { return r.Console.Call(() => Tree(r, tree).Count); }

        static string[] Texts(Rig r, string tree)
        {
            return r.Console.Call(() => Tree(r, tree).Cast<TreeNode>().Select(n => n.Text).ToArray());
        }

        // a mouse click on a tree node or a port panel, raised as the control raises it
        static void Raise(Rig r, Control c, string on, EventArgs e)
        {
            // Finds the control's non-public instance method by name and invokes it on the console
            // thread, so the control's own click handling runs as if the user had clicked.
            r.Console.Do(() => c.GetType().GetMethod(on, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(c, new object[] { e }));
        }

        static void ClickNode(Rig r, string tree, TreeNode node)
        {
            // The event carries a single left click at 0,0 on the given node.
            Raise(r, r.P<TreeView>(tree), "OnNodeMouseClick", new TreeNodeMouseClickEventArgs(node, MouseButtons.Left, 1, 0, 0));
        }

        static void SelectSw(Rig r, int sw)
        {
            // The switch's top-level node is fetched on the console thread and then clicked like
            // any other node.
            ClickNode(r, "treeView_sanSw_swList", r.Console.Call(() => Tree(r, "treeView_sanSw_swList")[sw]));
        }

        static void SelectSwItem(Rig r, int sw, string item)
        {
            // Picks a child of the switch node by its item name rather than its text, so the test
            // does not depend on the value shown beside the name.
            ClickNode(r, "treeView_sanSw_swList", r.Console.Call(() => Tree(r, "treeView_sanSw_swList")[sw].Nodes.Cast<SsSanSwNode>().First(n => n.m_itemName == item)));
        }

        static void SelectPortItem(Rig r, string item)
        {
            ClickNode(r, "treeView_sanSw_portSettings", r.Console.Call(() => Tree(r, "treeView_sanSw_portSettings").Cast<SsSanSwPortNode>().First(n => n.m_itemName == item)));
        }

        static Panel Port(Rig r, int lc, int port)
        {
            // The physical-to-GUI map gives every line card 64 slots, so line card 0 port 7 is
            // entry 7 and line card 1 port 3 is entry 67; the value found there indexes the port
            // panel list.
            return (Panel)r.P<ArrayList>("sanSwPortArray")[r.P<int[]>("sanSwPortPhy2Gui")[lc * 64 + port]];
        }

        static void ClickPort(Rig r, int lc, int port)
        {
            // The click lands at 2,2 inside the panel.
            Raise(r, Port(r, lc, port), "OnMouseClick", new MouseEventArgs(MouseButtons.Left, 1, 2, 2, 0));
        }

        static Color PortColor(Rig r, int lc, int port)
        {
            Panel p = Port(r, lc, port);
            // The panel is found first and its colour is read on the console thread.
            return r.Console.Call(() => p.BackColor);
        }

        static ListBox Options(Rig r) { return r.P<ListBox>("listBox_sanSw_itemOptions"); }

        // picks the option that starts with the value, or types the value, and presses Set
        static void Set(Rig r, string value)
        {
            r.Console.Do(() =>
            {
                // The first option that starts with the value wins. "Client Host [0].[0].[0]"
                // picks the option that adds the transceiver name after the host address, and
                // "4Gbps" picks the option that starts with that speed.
                string opt = Options(r).Items.Cast<string>().FirstOrDefault(s => s.StartsWith(value));
                // A matching option is selected. Otherwise the value goes into the free-text box,
                // which the count items use.
                if (opt != null) { Options(r).SelectedItem = opt; }
                else { r.P<TextBox>("textBox_sanSw_itemValue").Text = value; }
            });
            // Press returns the text the press brings up, and the error cases in the last test
            // read their messages from it. An empty result means the set is taken as valid.
            Assert.Equal("", r.Press("button_sanSw_setItem"));
        }

        static SsSanSw Sw(Rig r, int sw) { return (SsSanSw)r.P<SsSanFabric>("m_sanSwData").m_switches[sw]; }

        static SsSanSwModPort PortData(Rig r, int sw, int lc, int port)
        {
            // Reads switch, line card and port straight from the fabric data, so the asserts see
            // what the tab changed, not what it draws.
            return (SsSanSwModPort)((SsSanSwMod)Sw(r, sw).m_mods[lc]).m_ports[port];
        }

        // commits and waits for the reload from the agent's files that follows a save
        static void Commit(Rig r, int switches)
        {
            // The reference is kept so the wait can tell when the reload has put a new fabric
            // object in place.
            SsSanFabric before = r.P<SsSanFabric>("m_sanSwData");
            r.Click("button_sanSw_commitChanges");
            Assert.True(r.WaitLog("engine config is saved"));
            // A new object alone is not enough: the load must also be finished and the tree must
            // show the expected switch count.
            Assert.True(WaitFor(() => r.P<SsSanFabric>("m_sanSwData") != before && !r.P<bool>("m_isLoadPending") && Count(r, "treeView_sanSw_swList") == switches));
        }

        static string Etc(Rig r, string file) { return File.ReadAllText(Path.Combine(r.RunDir, "SimSANs_Engines", "Eng1", "etc", file)); }

        /// <summary>
        /// The .ned file sits in the engine folder, beside etc rather than inside it.
        /// </summary>
        static string Ned(Rig r) { return File.ReadAllText(Path.Combine(r.RunDir, "SimSANs_Engines", "Eng1", "SimSANs_v4.ned")); }

        [Fact]
        public void LoadShowsSwitchesLineCardsPortsAndPortSettings()
        {
            using (Rig r = Loaded())
            {
                // The sample has one switch, shown as "x switch[0]".
                Assert.Equal(new[] { "x switch[0]" }, Texts(r, "treeView_sanSw_swList"));
                // the list selects its first node when it takes the focus; the click still draws it
                r.Console.Do(() =>
                {
                    TabPage tab = (TabPage)r.P<Control>("tabPage_sanSw");
                    ((TabControl)tab.Parent).SelectedTab = tab;
                    // The node is selected first. The click that follows then fills the switch
                    // view even though the focus change has already selected it.
                    r.P<TreeView>("treeView_sanSw_swList").SelectedNode = Tree(r, "treeView_sanSw_swList")[0];
                });
                SelectSw(r, 0);
                Assert.Equal("SW:0", r.Console.Call(() => r.P<Label>("label_sanSw_selectedSwitch").Text));
                Assert.Equal("FC", r.Console.Call(() => ((Label)r.P<ArrayList>("sanSwLcTypeArray")[0]).Text));
                Assert.Equal("Empty", r.Console.Call(() => ((Label)r.P<ArrayList>("sanSwLcTypeArray")[1]).Text));
                // Port 7 lies on the eight-port card and is drawn Aquamarine. Port 8 lies beyond
                // the card's port count and is drawn Gray.
                Assert.Equal(Color.Aquamarine, PortColor(r, 0, 7));
                Assert.Equal(Color.Gray, PortColor(r, 0, 8));

                // Port 2 is cabled to the array, so its settings name a storage port and storage
                // device 0.0.0. The local matrix id is 1538, so port 0 of this card is 1536.
                ClickPort(r, 0, 2);
                Assert.Equal("Port:2", r.Console.Call(() => r.P<Label>("label_sanSw_selectedPort").Text));
                string[] settings = Texts(r, "treeView_sanSw_portSettings");
                foreach (string s in new[] { "Port Status: Enabled", "Cable Status: Cable Connected with a Storage Port",
                    "Configured Link Speed: Auto Negotiation", "Configured Topology: Auto", "Transceiver Type: 8G SFP+ Fibre",
                    "Receiver Buffer Count: 12", "Exchange Allocated: 512", "VSAN_ID: 1", "Protocol: FC",
                    "Local Port Matrix ID: 1538", "Adjacent Port Matrix ID: 1024", "Adjacent Port Device Type: Storage Device",
                    "Adjacent Port Location: Storage Device [0].[0].[0]", "Number of Logged in devices: 0" })
                {
                    Assert.Contains(s, settings);
                }
            }
        }

        [Fact]
        public void SwitchItemEditsAndItemUndoAreSavedAndReloaded()
        {
            using (Rig r = Loaded())
            {
                SelectSw(r, 0);
                r.Click("button_sanSw_confOn");
                SelectSwItem(r, 0, "Alias");
                Set(r, "tmp");
                // Item undo restores the alias held before "tmp", as the next assert checks.
                r.Click("button_sanSw_undoItem");
                Assert.Equal("sw0", Sw(r, 0).m_szAlias);
                Set(r, "core1");
                SelectSwItem(r, 0, "Vendor");
                Set(r, "Brocade");
                // The switch WWN keeps its value after the vendor is set.
                Assert.Equal("20:00:00:60:69:01:00:00", Sw(r, 0).m_szSwWwn);
                // a count change redraws the list with the configuration option off
                SelectSwItem(r, 0, "Linecard Count");
                // After a count change the configuration option is off, so the switch is selected
                // again and confOn is clicked again before the next item can be edited.
                Set(r, "2");
                SelectSw(r, 0);
                r.Click("button_sanSw_confOn");
                SelectSwItem(r, 0, "Linecard Port Count");
                Set(r, "16");
                SelectSw(r, 0);
                r.Click("button_sanSw_confOn");
                SelectSwItem(r, 0, "FCoE LC Installed");
                r.Console.Do(() => Options(r).SelectedItem = "LC-1");
                r.Click("button_sanSw_addItem");
                // Adding LC-1 fills the value box with the value to set; the test checks that
                // value before pressing Set.
                Assert.Equal("00000010", r.Console.Call(() => r.P<TextBox>("textBox_sanSw_itemValue").Text));
                r.Click("button_sanSw_setItem");
                SelectSw(r, 0);
                // After a new switch click, line card 1 is drawn as FCoE.
                Assert.Equal("FCoE", r.Console.Call(() => ((Label)r.P<ArrayList>("sanSwLcTypeArray")[1]).Text));
                r.Click("button_sanSw_confOn");

                Commit(r, 1);
                string ini = Etc(r, "main.ini");
                // The counts and the card type go into main.ini. The alias, vendor and per-port
                // lines go into the switch's own conf file.
                Assert.Contains("SimSANs.sw[0].numModules = 2", ini);
                Assert.Contains("SimSANs.sw[0].numPortsPerModule = 16", ini);
                Assert.Contains("SimSANs.sw[0].linecard[1].type = \"fcoe\"", ini);
                string conf = Etc(r, "switch_0.conf");
                Assert.Contains("switch_name=core1", conf);
                Assert.Contains("vendor=006069", conf);
                // the FCoE card's ports get an FCoE transceiver, which the load requires
                Assert.Contains("linecard[1].port[15]=20:73:00:60:69:01:00:65|-|00:60:69:01:00:50|1|2|12|512|33|", conf);

                // Read after the reload, so this is the data the load built from the saved files.
                SsSanSw sw = Sw(r, 0);
                Assert.Equal("core1", sw.m_szAlias);
                Assert.Equal(0x6069u, sw.m_vendorId);
                Assert.Equal(2, sw.m_mods.Count);
                Assert.Equal(16, ((SsSanSwMod)sw.m_mods[0]).m_ports.Count);
                Assert.Equal(1u, ((SsSanSwMod)sw.m_mods[1]).m_isFcoe);
                // Port 0 still has its cable to the peer with matrix id 0 after the line card
                // changes.
                Assert.Equal(0u, PortData(r, 0, 0, 0).m_adjMxId);
            }
        }

        [Fact]
        public void PortItemEditsCablingAndItemUndoAreSavedAndReloaded()
        {
            // the host's adapter is an FCoE one with twinax transceivers, as the cabling list names them
            using (Rig r = Loaded(eng =>
            {
                // The edits run before the lock and load, so the loaded host already has the FCoE
                // adapter.
                string ini = Path.Combine(eng, "etc", "main.ini"), host = Path.Combine(eng, "etc", "host_0.conf");
                File.WriteAllText(ini, File.ReadAllText(ini).Replace("adapter[0].type = \"fc\"", "adapter[0].type = \"fcoe\""));
                // The host port field changes from 3 to 33. A switch port set to transceiver 33 is
                // the one on an FCoE card in the previous test.
                File.WriteAllText(host, File.ReadAllText(host).Replace("|512|3|", "|512|33|"));
            }))
            {
                SelectSw(r, 0);
                r.Click("button_sanSw_confOn");
                ClickPort(r, 0, 4);
                SelectPortItem(r, "Configured Link Speed");
                // Each Set works on port 4, the last port clicked, until port 0 is clicked below.
                Set(r, "4Gbps");
                SelectPortItem(r, "Configured Topology");
                Set(r, "Point-to-Point");
                SelectPortItem(r, "Transceiver Type");
                Set(r, "4G SFP for FC");
                SelectPortItem(r, "Receiver Buffer Count");
                Set(r, "24");
                SelectPortItem(r, "Exchange Allocated");
                Set(r, "1024");
                SelectPortItem(r, "Exchange Allocated");
                // The second set to 2048 is what the undo below takes back. Undo goes back one
                // set, to 1024, not to the loaded value.
                Set(r, "2048");
                SelectPortItem(r, "Exchange Allocated");
                r.Click("button_sanSw_undoItem");
                Assert.Equal(1024u, PortData(r, 0, 0, 4).m_exchAlloc);

                // the host port on port 0 is uncabled there and cabled to port 4
                ClickPort(r, 0, 0);
                SelectPortItem(r, "Adjacent Port Location");
                // Delete on the adjacent port item pulls port 0's cable, so the host port is free
                // to be offered on port 4.
                r.Click("button_sanSw_delItem");
                Assert.Equal(0u, PortData(r, 0, 0, 0).m_cablePushed);
                ClickPort(r, 0, 4);
                SelectPortItem(r, "Adjacent Port Location");
                // Only the freed host port is offered, and its option names the transceiver type.
                Assert.Equal(new[] { "Client Host [0].[0].[0]  FCoE(10G Twinax)" }, r.Console.Call(() => Options(r).Items.Cast<string>().ToArray()));
                Set(r, "Client Host [0].[0].[0]");
                Assert.Contains("Cable Status: Cable Connected with a Host Port", Texts(r, "treeView_sanSw_portSettings"));

                Commit(r, 1);
                // The port line holds the new buffer count 24, exchange 1024 and, as its last
                // field, 1 for the cable.
                Assert.Contains("linecard[0].port[4]=20:68:51:85:A0:01:00:64|-|51:85:A0:01:00:05|1|2|24|1024|2|1|3|2112|2500|1", Etc(r, "switch_0.conf"));
                string ned = Ned(r);
                // Port 4 has matrix id 1536 + 4 = 1540, now linked to m[0]. Port 0's id 1536 is
                // gone from the .ned because its cable was deleted.
                Assert.Contains("m[1540].mlink <--> m[0].mlink;", ned);
                Assert.DoesNotContain("m[1536]", ned);
                SsSanSwModPort port = PortData(r, 0, 0, 4);
                // Read after the reload, in the order speed, topology, transceiver, buffers,
                // exchange, adjacent id, adjacent type, cable.
                Assert.Equal(new uint[] { 3, 1, 2, 24, 1024, 0, 1, 1 }, new[] { port.m_dataRateConf, port.m_topoConf, port.m_sfpType,
                    port.m_recvBufCnt, port.m_exchAlloc, port.m_adjMxId, port.m_adjType, port.m_cablePushed });
                Assert.Equal(0u, PortData(r, 0, 0, 0).m_cablePushed);
            }
        }

        [Fact]
        public void PortEnableDisableCablePullAndTheirUndoAreSavedAndReloaded()
        {
            using (Rig r = Loaded())
            {
                SelectSw(r, 0);
                r.Click("button_sanSw_confOn");
                ClickPort(r, 0, 5);
                // Disabling redraws the port LightGray, and enabling redraws it Aquamarine. The
                // second disable is the state that gets saved.
                r.Click("button_sanSw_disablePort");
                Assert.Equal(Color.LightGray, PortColor(r, 0, 5));
                r.Click("button_sanSw_enablePort");
                Assert.Equal(Color.Aquamarine, PortColor(r, 0, 5));
                r.Click("button_sanSw_disablePort");

                ClickPort(r, 0, 1);
                r.Click("button_sanSw_cablePull");
                Assert.Contains("Cable Status: Cable Unplugged", Texts(r, "treeView_sanSw_portSettings"));
                // This undo restores both the adjacent matrix id and the cable flag of the pulled
                // port.
                r.Click("button_sanSw_undoPortEnableAndCable");
                Assert.Equal(1u, PortData(r, 0, 0, 1).m_adjMxId);
                Assert.Equal(1u, PortData(r, 0, 0, 1).m_cablePushed);
                // with every cable pulled the saved link block is empty
                foreach (int p in new[] { 0, 1, 2, 3 })
                {
                    // Ports 0 to 3 are the cabled ones, so pulling each leaves no link in the
                    // .ned.
                    ClickPort(r, 0, p);
                    r.Click("button_sanSw_cablePull");
                }

                Commit(r, 1);
                // Port 5's line ends in 0 for the cable. The reloaded data below shows the port
                // disabled.
                Assert.Contains("linecard[0].port[5]=20:69:51:85:A0:01:00:64|-|51:85:A0:01:00:06|1|2|12|512|3|2|2|2112|2500|0", Etc(r, "switch_0.conf"));
                Assert.DoesNotContain(".mlink", Ned(r));
                Assert.Equal(1u, PortData(r, 0, 0, 5).m_portDisabled);
                // The check covers all eight ports of the card, not only the four that were
                // pulled.
                Assert.All(Enumerable.Range(0, 8), p => Assert.Equal(0u, PortData(r, 0, 0, p).m_cablePushed));
            }
        }

        [Fact]
        public void AddCloneDeleteUndoAndCancelSwitches()
        {
            using (Rig r = Loaded())
            {
                SelectSw(r, 0);
                r.Click("button_sanSw_confOn");
                r.Text("textBox_sanSw_lcCnt", "2");
                r.Text("textBox_sanSw_lcPortCnt", "16");
                // Adding a switch takes its line card and port counts from the two boxes and
                // appends it at the next index.
                r.Click("button_sanSw_addSw");
                Assert.Equal(new[] { "x switch[0]", "x switch[1]" }, Texts(r, "treeView_sanSw_swList"));
                // A new switch's alias is made from its index, here SWITCH[1].
                Assert.Equal("SWITCH[1]", Sw(r, 1).m_szAlias);
                Assert.Equal(16, ((SsSanSwMod)Sw(r, 1).m_mods[1]).m_ports.Count);

                SelectSw(r, 0);
                r.Click("button_sanSw_confOn");
                r.Text("textBox_sanSw_cloneCnt", "2");
                // Two copies of switch 0 go to indexes 2 and 3, after the added switch.
                r.Click("button_sanSw_cloneSw");
                Assert.Equal(4, Texts(r, "treeView_sanSw_swList").Length);
                SsSanSw clone = Sw(r, 3);
                Assert.Equal("SWITCH[3]", clone.m_szAlias);
                Assert.Equal("sw0", Sw(r, 0).m_szAlias);
                // the copies keep the settings but no cables, and take their own index and address base
                SsSanSwModPort port = PortData(r, 3, 0, 0);
                // uint.MaxValue as adjacent matrix id is how a copied port shows it has no cable.
                Assert.Equal(uint.MaxValue, port.m_adjMxId);
                // The matrix id is computed for the copy's own index 3, not taken from switch 0.
                Assert.Equal((uint)SsConst.ssGetMxIdByIdxAndType(3, 3, 0, 0), port.m_mxId);
                Assert.Equal("20:00:51:85:A0:", clone.m_szSwWwn.Substring(0, 15));
                // Characters 15 to 19 of the switch WWN recur in each port WWN, so the copy's
                // ports follow its own base.
                Assert.Equal(clone.m_szSwWwn.Substring(15, 5), port.m_szFxWwn.Substring(15, 5));

                SelectSw(r, 0);
                r.Click("button_sanSw_confOn");
                // One undo takes back the whole clone of two switches and leaves the added switch.
                // Cancel then drops every uncommitted change and leaves only the loaded switch.
                r.Click("button_sanSw_undoSwOp");
                Assert.Equal(2, Texts(r, "treeView_sanSw_swList").Length);
                r.Click("button_sanSw_confOn");
                r.Click("button_sanSw_cancelChanges");
                Assert.Single(Texts(r, "treeView_sanSw_swList"));

                r.Click("button_sanSw_confOn");
                r.Text("textBox_sanSw_lcCnt", "1");
                r.Text("textBox_sanSw_lcPortCnt", "4");
                r.Click("button_sanSw_addSw");
                SelectSw(r, 1);
                r.Click("button_sanSw_confOn");
                r.Text("textBox_sanSw_cloneCnt", "1");
                r.Click("button_sanSw_cloneSw");
                // The address base of the copy at index 2 is kept to check that the delete below
                // moves it to index 1 unchanged.
                uint addrBase = Sw(r, 2).m_addrBase;
                SelectSw(r, 1);
                r.Click("button_sanSw_confOn");
                // Deleting switch 1 moves the copy from index 2 to 1 with the same address base.
                // Its matrix ids are recomputed for index 1.
                r.Click("button_sanSw_delSw");
                // the switch after the deleted one moves down, with the matrix ids of its new index
                Assert.Equal(addrBase, Sw(r, 1).m_addrBase);
                Assert.Equal((uint)SsConst.ssGetMxIdByIdxAndType(3, 1, 0, 3), PortData(r, 1, 0, 3).m_mxId);
                r.Click("button_sanSw_confOn");

                Commit(r, 2);
                string ini = Etc(r, "main.ini");
                Assert.Contains("SimSANs.numSwitches = 2", ini);
                Assert.Contains("SimSANs.sw[1].numPortsPerModule = 4", ini);
                // The conf file writes the address base as six lower-case hex digits.
                Assert.Contains("addrbase=" + addrBase.ToString("x6"), Etc(r, "switch_1.conf"));
                Assert.Equal(addrBase, Sw(r, 1).m_addrBase);
                Assert.Equal(4, ((SsSanSwMod)Sw(r, 1).m_mods[0]).m_ports.Count);
            }
        }

        [Fact]
        public void CountLimitsCablingToAPortInUseAndAddressBases()
        {
            // the switch load takes the port count from the wildcard key when there is no per-switch one
            using (Rig r = Loaded(eng => File.WriteAllText(Path.Combine(eng, "etc", "main.ini"),
                File.ReadAllText(Path.Combine(eng, "etc", "main.ini")).Replace("SimSANs.sw[0].numPortsPerModule", "SimSANs.sw[*].numPortsPerModule"))))
            {
                // With only the wildcard key, the card still has the sample's eight ports.
                Assert.Equal(8, ((SsSanSwMod)Sw(r, 0).m_mods[0]).m_ports.Count);
                SelectSw(r, 0);
                r.Click("button_sanSw_confOn");

                // a port whose peer port is cabled elsewhere is not offered; a cabled port offers only Delete
                ClickPort(r, 0, 4);
                SelectPortItem(r, "Adjacent Port Location");
                // No host or array port is offered to port 4, yet Set stays enabled. On a cabled
                // port like 3, only Delete is enabled.
                Assert.Empty(r.Console.Call(() => Options(r).Items.Cast<string>().ToArray()));
                Assert.True(r.Console.Call(() => r.P<Button>("button_sanSw_setItem").Enabled));
                ClickPort(r, 0, 3);
                SelectPortItem(r, "Adjacent Port Location");
                Assert.False(r.Console.Call(() => r.P<Button>("button_sanSw_setItem").Enabled));
                Assert.True(r.Console.Call(() => r.P<Button>("button_sanSw_delItem").Enabled));

                SelectSwItem(r, 0, "Linecard Count");
                r.Text("textBox_sanSw_itemValue", "9");
                // The line card count must be 1 to 8 and the port count 1 to 64, which matches the
                // 64 slots per card in the port map.
                Assert.Contains("Invalid linecard count, valid range [1,8]", r.Press("button_sanSw_setItem"));
                SelectSwItem(r, 0, "Linecard Port Count");
                r.Text("textBox_sanSw_itemValue", "65");
                Assert.Contains("Invalid linecard port count, valid range [1,64]", r.Press("button_sanSw_setItem"));
                r.Text("textBox_sanSw_lcCnt", "8");
                r.Text("textBox_sanSw_lcPortCnt", "0");
                // Add checks both boxes, so a port count of 0 fails and the switch list keeps its
                // one switch.
                Assert.Contains("LC range [1,8], LCP range [1,64]", r.Press("button_sanSw_addSw"));
                Assert.Single(r.P<SsSanFabric>("m_sanSwData").m_switches);

                SelectSw(r, 0);
                r.Text("textBox_sanSw_cloneCnt", "4");
                // With one switch and a limit of four, at most three copies fit.
                Assert.Contains("Switch clone count cannot exceed 3", r.Press("button_sanSw_cloneSw"));
                r.Text("textBox_sanSw_cloneCnt", "3");
                r.Click("button_sanSw_cloneSw");
                r.Click("button_sanSw_confOn");
                r.Text("textBox_sanSw_lcCnt", "1");
                r.Text("textBox_sanSw_lcPortCnt", "1");
                // The fourth switch reached the limit, so even the smallest add is refused.
                Assert.Contains("Switch count (4) limit reached", r.Press("button_sanSw_addSw"));

                // every switch gets its own address base on a 4096 boundary
                uint[] bases = r.P<SsSanFabric>("m_sanSwData").m_switches.Cast<SsSanSw>().Select(s => s.m_addrBase).ToArray();
                // Four distinct values, each nonzero with its low 12 bits clear, so each base is a
                // different multiple of 4096.
                Assert.Equal(4, bases.Distinct().Count());
                Assert.All(bases, b => Assert.True(b != 0 && (b & 0xFFFu) == 0));
            }
        }
    }
}
