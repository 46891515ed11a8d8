/*
 * Drives the management agent's engine control panel through its VSAN editor and its name-server
 * page by clicking buttons and filling text boxes named after the window's private fields, and
 * reads results back from fields such as m_vsanData and from the VSAN tree. Each test works in a
 * new Rig and first loads the engine, with Load, before any edit. VSAN edits follow one order:
 * configuration is turned on, items are selected and changed, then Commit saves and waits for the
 * reload. Results are checked both in the saved vsans.conf and in the tree rebuilt from it. Port
 * ownership is read per port of line card 0 through Owner.
 */
using System;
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
    public class VsanTests
    {
        /// <summary>
        /// The program loads and reloads on its own threads, so conditions are polled every 100 ms
        /// for up to 30 seconds instead of the 20-second default.
        /// </summary>
        static bool WaitFor(Func<bool> cond) { return UiHost<SsAgentMainWindow>.WaitFor(cond, 30000); }

        /// <summary>
        /// Eng1 is the sample engine folder of the run folder, so its etc holds the configuration
        /// that a load reads and a commit writes.
        /// </summary>
        static string Conf(Rig r, string name) { return Path.Combine(r.RunDir, "SimSANs_Engines", "Eng1", "etc", name); }

        // a VSAN database written before the load: VSAN 2 owns ports 0-1, VSAN 3 ports 2-3 of line card 0
        static void LoadWithThreeVsans(Rig r)
        {
            // Written before Load so that the load reads it. VSAN 1 gets no switch entry and ends
            // up owning the ports 4-7 that no other VSAN lists.
            File.WriteAllText(Conf(r, "vsans.conf"), "vsan_cnt=3\nvsan[0].idx=0\nvsan[0].vsanId=2\nvsan[0].vlanId=20\nvsan[0].sw[0].domainId=2\nvsan[0].sw[0].mod[0]=0-1\n"
                + "vsan[1].idx=1\nvsan[1].vsanId=3\nvsan[1].vlanId=30\nvsan[1].sw[0].domainId=3\nvsan[1].sw[0].mod[0]=2-3\nvsan[2].idx=2\nvsan[2].vsanId=1\nvsan[2].vlanId=1\n");
            Load(r);
            // Later edits need the VSAN configuration turned on.
            r.Click("button_vsan_confOn");
        }

        static void Load(Rig r)
        {
            r.Lock();
            r.Click("button_ECP_Load");
            // Both conditions are needed: the node data appears before the load has fully ended.
            Assert.True(WaitFor(() => r.P<SsAllSanNodes>("m_nodeData") != null && !r.P<bool>("m_isLoadPending")));
        }

        // texts of the VSAN tree, depth first
        static string[] Tree(Rig r)
        {
            TreeView t = r.P<TreeView>("treeView_vsan");
            // Flattens three levels: VSAN items, their children (the VLAN and switch lines), and
            // the switch children (the LC lines). The tree belongs to the console's UI thread, so
            // it is read there.
            return r.Console.Call(() => t.Nodes.Cast<TreeNode>().SelectMany(v => new[] { v }.Concat(v.Nodes.Cast<TreeNode>()
                .SelectMany(s => new[] { s }.Concat(s.Nodes.Cast<TreeNode>())))).Select(n => n.Text).ToArray());
        }

        // selects the VSAN tree item of VSAN vsanId (and of switch 0 if sw)
        static void Select(Rig r, uint vsanId, bool sw)
        {
            TreeView t = r.P<TreeView>("treeView_vsan");
            r.Console.Do(() =>
            {
                SsVsanNode v = t.Nodes.Cast<SsVsanNode>().First(n => n.m_vsanId == vsanId);
                // First throws when the VSAN or its switch item is missing, which fails the test.
                t.SelectedNode = sw ? v.Nodes.Cast<SsVsanNode>().First(n => n.m_nodeType == SsVsanNode.VsanNodeTypes.SWITCH) : v;
            });
        }

        // commit, then the reload that follows the save
        static void Commit(Rig r)
        {
            SsVsanDatabase before = r.P<SsVsanDatabase>("m_vsanData");
            r.Click("button_vsan_commitChanges");
            // The reload puts in a new database object, so a changed reference together with no
            // pending load marks the end of the reload.
            Assert.True(WaitFor(() => r.P<SsVsanDatabase>("m_vsanData") != before && !r.P<bool>("m_isLoadPending")));
        }

        static uint Owner(Rig r, int port)
        {
            SsVsanDatabase db = r.P<SsVsanDatabase>("m_vsanData");
            // Single throws when no VSAN or more than one owns the port, so every call also checks
            // that ownership is exclusive.
            return r.Console.Call(() => db.m_vsanDb.Cast<SsVsan>().Single(v => v.m_switches.Cast<SsVsanSw>().Any(s => s.m_mods.Cast<SsVsanSwMod>()
                .Any(m => m.m_modIdx == 0 && m.m_ports.Cast<SsVsanSwModPort>().Any(p => p.m_portIdx == port)))).m_vsanId);
        }

        [Fact]
        public void VsansAreEditedSavedToVsansConfAndLoadedAgain()
        {
            using (Rig r = new Rig())
            {
                Load(r);
                // After a plain load, only default VSAN 1 exists, owning all eight ports of line
                // card 0.
                Assert.Equal(new[] { "o VSAN[0] 1", "VLAN: 1", "switch[0] Domain_ID: 1", "LC[0]: 0-7" }, Tree(r));

                r.Click("button_vsan_confOn");
                foreach (string[] ids in new[] { new[] { "10", "100" }, new[] { "20", "200" } })
                {
                    r.Text("textBox_vsanId", ids[0]);
                    r.Text("textBox_vlanId", ids[1]);
                    // Each added VSAN is answered with a message that points to the commit button.
                    Assert.Contains("[Commit VSAN Changes]", r.Press("button_addNewVsan"));
                }
                Commit(r);
                // New VSANs come before VSAN 1 and have no Domain_ID until a switch is set.
                Assert.Equal(new[] { "o VSAN[0] 10", "VLAN: 100", "switch[0] Domain_ID: not set", "o VSAN[1] 20", "VLAN: 200", "switch[0] Domain_ID: not set",
                    "o VSAN[2] 1", "VLAN: 1", "switch[0] Domain_ID: 1", "LC[0]: 0-7" }, Tree(r));

                // a switch joins VSAN 10 with its Domain_ID, then line card 0 ports move in
                r.Click("button_vsan_confOn");
                Select(r, 10, true);
                r.Text("textBox_vsanSw_domainId", "5");
                r.Click("button_vsanSw_setDomainId");
                r.Text("textBox_vsanSwLc0", "0-3,5");
                r.Click("button_vsanSwLc0_add");
                Commit(r);
                string conf = File.ReadAllText(Conf(r, "vsans.conf"));
                Assert.Contains("vsan[0].sw[0].domainId=5", conf);
                Assert.Contains("vsan[0].sw[0].mod[0]=0-3,5", conf);
                Assert.Contains("switch[0] Domain_ID: 5", Tree(r));
                Assert.Contains("LC[0]: 0-3,5", Tree(r));
                // Worked example: VSAN 10 takes 0-3 and 5 from VSAN 1, which keeps 4, 6 and 7.
                Assert.Contains("LC[0]: 4,6-7", Tree(r));

                // an empty VSAN is disabled, then removed: each alone is a change to save
                r.Click("button_vsan_confOn");
                Select(r, 20, false);
                r.Click("button_disableVsan");
                Commit(r);
                Assert.Contains("vsan[1].disabled=1", File.ReadAllText(Conf(r, "vsans.conf")));
                Assert.Contains("x VSAN[1] 20", Tree(r));
                r.Click("button_vsan_confOn");
                Select(r, 20, false);
                Assert.Contains("[Turn ON]", r.Press("button_removeVsan"));
                r.Click("button_vsan_confOn");
                Commit(r);
                Assert.Contains("vsan_cnt=2", File.ReadAllText(Conf(r, "vsans.conf")));
                // No tree item for VSAN 20 is left.
                Assert.DoesNotContain(Tree(r), t => t.EndsWith("] 20"));

                // cancel gives back the VSANs as loaded
                r.Click("button_vsan_confOn");
                Select(r, 10, true);
                r.Text("textBox_vsanSwLc0", "0-3");
                r.Click("button_vsanSwLc0_remove");
                // Removing from VSAN 10 hands port 0 back to VSAN 1 in memory, before any commit.
                Assert.Equal(1u, Owner(r, 0));
                r.Click("button_vsan_cancelChanges");
                // Cancel restores the database as last loaded, so port 0 is owned by VSAN 10
                // again.
                Assert.Equal(10u, Owner(r, 0));
                Assert.Contains("LC[0]: 0-3,5", Tree(r));
            }
        }

        [Fact]
        public void WrongVsanEntriesAreAnsweredWithAMessage()
        {
            using (Rig r = new Rig())
            {
                LoadWithThreeVsans(r);
                // Each row holds a VSAN ID, a VLAN ID and the expected answer. The duplicates
                // clash with VSAN 2 and VLAN 20 loaded above.
                string[][] ids = {
                    new[] { "1", "5", "VSAN ID 1 is reserved" }, new[] { "5", "1", "VLAN ID 1 is reserved" },
                    new[] { "4095", "5", "VSAN ID shall be [2, 4094]" }, new[] { "5", "0", "VLAN ID shall be [2, 4094]" },
                    new[] { "2", "50", "duplicate VSAN ID 2" }, new[] { "50", "20", "duplicate VLAN ID 20" } };
                foreach (string[] t in ids)
                {
                    r.Text("textBox_vsanId", t[0]);
                    r.Text("textBox_vlanId", t[1]);
                    Assert.Contains(t[2], r.Press("button_addNewVsan"));
                }

                Select(r, 2, true);
                r.Text("textBox_vsanSw_domainId", "240");
                // 240 is one past the highest allowed Domain_ID.
                Assert.Contains("Domain_ID shall be [1, 239]", r.Press("button_vsanSw_setDomainId"));

                // port lists of line card 0 (8 ports) and a line card the switch does not have
                string[][] ports = {
                    new[] { "9", "Invalid low port index 9, ports shall be [0, 7]" }, new[] { "3-8", "Invalid high port index 8" },
                    new[] { "5-3", "Invalid low/high port index pair (5,3)" }, new[] { "1-2-3", "Invalid low port index -1" } };
                foreach (string[] t in ports)
                {
                    r.Text("textBox_vsanSwLc0", t[0]);
                    Assert.Contains(t[1], r.Press("button_vsanSwLc0_add"));
                }
                r.Text("textBox_vsanSwLc1", "0");
                // The loaded switch has no line card 1, so the answer names module[1].
                Assert.Contains("module[1]", r.Press("button_vsanSwLc1_add"));
                // spaces and empty pieces are passed over
                r.Text("textBox_vsanSwLc0", " 4 , 6 - 7 ,");
                r.Click("button_vsanSwLc0_add");
                // Worked example: loaded owners 2,2,3,3,1,1,1,1; adding 4 and 6-7 to VSAN 2 gives
                // 2,2,3,3,2,1,2,2, and port 5 stays with VSAN 1.
                Assert.Equal(new uint[] { 2, 2, 3, 3, 2, 1, 2, 2 }, Enumerable.Range(0, 8).Select(p => Owner(r, p)).ToArray());
            }
        }

        [Fact]
        public void PortsChangeOwnerOnlyThroughTheirVsan()
        {
            using (Rig r = new Rig())
            {
                LoadWithThreeVsans(r);
                Select(r, 2, true);
                // adding takes a port from the VSAN that owns it
                r.Text("textBox_vsanSwLc0", "2");
                r.Click("button_vsanSwLc0_add");
                // Port 2 moves from VSAN 3 to VSAN 2.
                Assert.Equal(2u, Owner(r, 2));
                // removing hands back to VSAN 1 only the ports the selected VSAN owns
                r.Text("textBox_vsanSwLc0", "0-5");
                r.Click("button_vsanSwLc0_remove");
                // Before this, owners of ports 0-5 are 2,2,2,3,1,1. Ports 0-2 go back to VSAN 1,
                // while port 3 stays with VSAN 3 because VSAN 2 does not own it.
                Assert.Equal(new uint[] { 1, 1, 1, 3, 1, 1 }, Enumerable.Range(0, 6).Select(p => Owner(r, p)).ToArray());

                // a port picked on the port panel: owned by another VSAN it can only be added
                Panel port3 = (Panel)r.P<System.Collections.ArrayList>("vsanSwPortArray")[r.P<int[]>("vsanSwPortPhy2Gui")[3]];
                MethodInfo portClick = typeof(SsConsoleEngCtrlPanel).GetMethod("vsanLoad_vsanSwPortPanel_MouseClick", BindingFlags.NonPublic | BindingFlags.Instance);
                // The private click handler is called directly on the UI thread with a left click,
                // as a mouse click would call it.
                r.Console.Do(() => portClick.Invoke(r.Panel, new object[] { port3, new MouseEventArgs(MouseButtons.Left, 1, 1, 1, 0) }));
                // Port 3 belongs to VSAN 3, so only adding is offered to the selected VSAN 2.
                Assert.True(r.Console.Call(() => r.P<Button>("button_vsanSw_addPort").Enabled && !r.P<Button>("button_vsanSw_removePort").Enabled));
                r.Click("button_vsanSw_addPort");
                Assert.Equal(2u, Owner(r, 3));

                // the default VSAN gets ports back, it cannot give any away
                Select(r, 1, true);
                r.Text("textBox_vsanSwLc0", "4");
                Assert.Contains("Cannot remove ports from VSAN 1", r.Press("button_vsanSwLc0_remove"));
                // The refusal leaves port 4 with VSAN 1.
                Assert.Equal(1u, Owner(r, 4));
            }
        }

        [Fact]
        public void NameServerListsTheChosenVsanAndTheDefaultZoneItsMembers()
        {
            using (Rig r = new Rig())
            {
                // Appends one name-server record that the later checks find under VSAN 2 / VLAN 20
                // with address 050200.
                File.AppendAllText(Path.Combine(r.RunDir, "SimSANs_Engines", "Eng1", "sns.txt"),
                    "2|20|0|5|1|050200|0|2|8|21:00:00:00:5A:00:00:01|20:00:00:00:5A:00:00:00|20:00:51:85:A0:01:00:00|51:85:A0:01:00:02|host0_adapter0_port1\n");
                TreeView zones = r.P<TreeView>("treeView_zone_zoneSetList");
                TreeView members = r.P<TreeView>("treeView_zone_zoneMem");
                MethodInfo keyUp = typeof(SsConsoleEngCtrlPanel).GetMethod("treeView_zone_zoneSetList_KeyUp", BindingFlags.NonPublic | BindingFlags.Instance);
                // Selects the default zone, then calls the private key-up handler, as a key press
                // in the zone tree would, so that the member list is filled.
                Action defaultZone = () => r.Console.Do(() =>
                {
                    zones.SelectedNode = zones.Nodes["node_zone_defaultZoneSet"].Nodes["node_zone_defaultZone"];
                    keyUp.Invoke(r.Panel, new object[] { zones, new KeyEventArgs(Keys.Down) });
                });
                defaultZone();
                // Before any refresh, the member list holds only a placeholder line.
                Assert.StartsWith("No name server data", r.Console.Call(() => members.Nodes[0].Text));

                r.Lock();
                // A refresh is refused until the engine runs.
                Assert.Contains("Engine is offline or paused", r.Press("button_sns_refresh"));
                r.Click("button_ECP_Run");
                Assert.True(WaitFor(() => r.P<uint>("m_engState") == SsConst.ENGINE_STATE_ONLINE));
                r.Click("button_sns_refresh");
                ComboBox vsans = r.P<ComboBox>("comboBox_sns_vsanList");
                DataGridView grid = r.P<DataGridView>("dataGridView_sns_nodeList");
                // The combo box and the grid are filled on other threads, so both counts are
                // polled on the UI thread.
                Assert.True(WaitFor(() => r.Console.Call(() => vsans.Items.Count == 2 && grid.Rows.Count == 2)));
                r.Console.Do(() => vsans.SelectedIndex = 1);
                Assert.Equal("Selected VSAN 2 / VLAN 20 (Number of Fabric Devices: 1)", r.Console.Call(() => r.P<Label>("label_sns_vsanVlanSelected").Text));
                // The first seven cells of the remaining row, taken from the appended record.
                Assert.Equal(new object[] { 0, 0u, 5u, 1u, "050200", "PHY", "Init" }, r.Console.Call(() => Enumerable.Range(0, 7).Select(c => grid[c, 0].Value).ToArray()));
                Assert.Equal(1, r.Console.Call(() => grid.Rows.Count));

                defaultZone();
                // After the refresh, the default zone groups its members by VSAN, with a count for
                // each.
                Assert.Equal(new[] { "VSAN 1 / VLAN 1 (Number of Members: 2)", "VSAN 2 / VLAN 20 (Number of Members: 1)" },
                    r.Console.Call(() => members.Nodes.Cast<TreeNode>().Select(n => n.Text).ToArray()));
                Assert.StartsWith("21:00:00:00:5A:00:00:01 050200 Init PHY", r.Console.Call(() => members.Nodes[1].Nodes[0].Text));
                r.Console.Do(() =>
                {
                    zones.SelectedNode = zones.Nodes["node_zone_defaultZoneSet"];
                    keyUp.Invoke(r.Panel, new object[] { zones, new KeyEventArgs(Keys.Up) });
                });
                // Selecting the zone set node itself empties the member tree.
                Assert.Equal(0, r.Console.Call(() => members.Nodes.Count));
            }
        }
    }
}
