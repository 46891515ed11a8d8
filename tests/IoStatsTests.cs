/*
 * Exercises the console panel's I/O statistics view. RunOnline brings the engine to a running
 * state with its online configuration loaded. Select and Call invoke the panel's private handlers
 * by reflection on the console thread, and Boxes reads the four value boxes. The first two tests
 * collect from the real engine. The third builds one-host statistics messages with Collection and
 * feeds them straight into the private ioStatsLoadData, which lets the rate arithmetic be traced
 * exactly.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;
using IxmeLin;
using SimSANs_v4_Common;
using SimSANs_v4_MgmtAgent;
using Xunit;

namespace SimSANs.Tests
{
    public class IoStatsTests
    {
        static bool WaitFor(Func<bool> cond) { return UiHost<SsAgentMainWindow>.WaitFor(cond, 30000); }

        /// <summary>
        /// Private methods are found by name. A misspelt name gives a null MethodInfo, and the
        /// Invoke then throws a NullReferenceException.
        /// </summary>
        static object Call(Rig r, string method, params object[] args)
        {
            return r.Console.Call(() => r.Panel.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(r.Panel, args));
        }

        // locked, the offline configuration loaded, the engine running and its online configuration loaded
        static void RunOnline(Rig r)
        {
            r.Lock();
            r.Click("button_ECP_Load");
            Assert.True(WaitFor(() => r.P<SsAllSanNodes>("m_nodeData") != null && !r.P<bool>("m_isLoadPending")));
            r.Click("button_ECP_Run");
            Assert.True(WaitFor(() => r.Eng.m_engineState == SsConst.ENGINE_STATE_ONLINE));
            // This second Load runs with the engine online, so it is the online load whose log
            // line is awaited.
            r.Click("button_ECP_Load");
            Assert.True(r.WaitLog("Online engine config is loaded"));
        }

        // a click on a tree item; the tree has its first item selected once it has the focus
        static void Select(Rig r, params int[] path)
        {
            r.Console.Do(() =>
            {
                TreeView tv = r.P<TreeView>("treeView_node_ioStats");
                // path holds child indexes from the top: (0) is the first host and (0, 0) is its
                // first device. Aggregate descends one level for each index after the first.
                TreeNode n = path.Skip(1).Aggregate(tv.Nodes[path[0]], (p, i) => p.Nodes[i]);
                // An existing selection is left alone, and the first item is set only when nothing
                // is selected yet.
                tv.SelectedNode = tv.SelectedNode ?? tv.Nodes[0];
                // The handler gets a one-click left-button event built around the chosen node, as
                // a mouse click would deliver it.
                Call(r, "treeView_node_ioStats_NodeMouseClick", tv, new TreeNodeMouseClickEventArgs(n, MouseButtons.Left, 1, 0, 0));
            });
        }

        static string[] Boxes(Rig r)
        {
            // The result order is IOPS, throughput, response time, sim time.
            return r.Console.Call(() => new[] { "iops", "thruput", "resp", "simtime" }.Select(b => r.P<TextBox>("textBox_node_ioStats_" + b).Text).ToArray());
        }

        static void Check(Rig r, string radio)
        {
            r.Console.Do(() => r.P<RadioButton>("radioButton_node_ioStats_" + radio).Checked = true);
        }

        [Fact]
        public void LoadFromTheRunningEngineListsHostsDevicesAndLuns()
        {
            using (Rig r = new Rig())
            {
                RunOnline(r);
                r.Click("button_node_ioStats_load");
                Assert.True(r.WaitLog("Collect ioStats completed"));
                TreeView tv = r.P<TreeView>("treeView_node_ioStats");
                // The tree holds one host, and its two children are the sample's two LUNs.
                Assert.True(WaitFor(() => r.Console.Call(() => tv.Nodes.Count) == 1));
                Assert.Equal(new[] { "host[0]", "scsi(0) / dev[0]_lun(0)", "scsi(1) / dev[0]_lun(1)" },
                    r.Console.Call(() => new[] { tv.Nodes[0].Text, tv.Nodes[0].Nodes[0].Text, tv.Nodes[0].Nodes[1].Text }));
                // Load is usable again once the collection has finished.
                Assert.True(r.P<Button>("button_node_ioStats_load").Enabled);
            }
        }

        [Fact]
        public void AutoRefreshAtItsIntervalDrawsTheSelectionOnTheXyPlot()
        {
            using (Rig r = new Rig())
            {
                RunOnline(r);
                r.Click("button_node_ioStats_load");
                Assert.True(WaitFor(() => r.Console.Call(() => r.P<TreeView>("treeView_node_ioStats").Nodes.Count) == 1));
                // The first device of the first host is selected before the plot opens, so the
                // plot starts with that device.
                Select(r, 0, 0);
                r.Click("button_node_ioStats_openXyPlot");
                Assert.True(r.P<Panel>("panel_node_xyPlot").Visible);
                Chart chart = r.P<Chart>("chart1");
                // Opening the plot draws the current selection at once as a single point.
                Assert.Single(r.Console.Call(() => chart.Series[0].Points));
                Assert.Equal("IOPS for host[0] scsi device(0)", r.Console.Call(() => chart.Titles["Title1"].Text));

                // A 1 second interval gives three more points well within the 9000 ms wait.
                r.Text("textBox_node_ioStats_autoRefresh", "1");
                r.Console.Do(() => r.P<CheckBox>("checkBox_node_ioStats_autoRefresh").Checked = true);
                // While auto refresh is on, manual load is disabled; turning auto refresh off
                // enables it again.
                Assert.False(r.P<Button>("button_node_ioStats_load").Enabled);
                // three more collections in less time than the box's default of 5 s gives one
                Assert.True(UiHost<SsAgentMainWindow>.WaitFor(() => r.Console.Call(() => chart.Series[0].Points.Count) >= 4, 9000));
                // dev 0: 180 IOPS (counters are whole numbers: an interval can show a little more)
                Assert.All(r.Console.Call(() => chart.Series[0].Points.ToArray()), p => Assert.InRange(p.YValues[0], 170, 182));
                // Selecting the host alone retitles the plot without a device, and the host's
                // newest point is checked against its own range.
                Select(r, 0);
                Assert.Equal("IOPS for host[0]", r.Console.Call(() => chart.Titles["Title1"].Text));
                Assert.InRange(r.Console.Call(() => chart.Series[0].Points.Last().YValues[0]), 290, 305);

                r.Console.Do(() => r.P<CheckBox>("checkBox_node_ioStats_autoRefresh").Checked = false);
                Assert.True(r.P<Button>("button_node_ioStats_load").Enabled);
                r.Click("button_node_closeXyPlot");
                // Closing hides the plot panel; it is not removed.
                Assert.False(r.P<Panel>("panel_node_xyPlot").Visible);
            }
        }

        // one host, its devices (m_index, m_deviceId, reads, read blocks, read us, writes, write blocks, write us) at a sim time
        static SsGetDevIoStatsHdr Collection(ulong simUs, params ulong[][] devs)
        {
            // The start time is fixed at 1 s. It serves as the interval start when there is no
            // earlier collection.
            SsGetDevIoStatsEntityHdr host = new SsGetDevIoStatsEntityHdr();
            host.m_currSimTimeUs = simUs;
            host.m_startSimTimeUs = 1000000;
            foreach (ulong[] d in devs)
            {
                // d[1] goes to the entry's constructor and d[0] into m_index. d[2] to d[7] are the
                // cumulative counters, copied as they are.
                SsGetDevIoStatsEntry dev = new SsGetDevIoStatsEntry((uint)d[1]);
                dev.m_index = (uint)d[0];
                dev.m_totalReadCnt = d[2]; dev.m_totalReadBlk = d[3]; dev.m_totalReadRsp = d[4];
                dev.m_totalWriteCnt = d[5]; dev.m_totalWriteBlk = d[6]; dev.m_totalWriteRsp = d[7];
                host.m_scsiDevs.Add(dev);
            }
            SsGetDevIoStatsHdr hdr = new SsGetDevIoStatsHdr();
            hdr.m_entities.Add(host);
            return hdr;
        }

        [Fact]
        public void RatesRunOverTheIntervalSinceTheLastCollectionOrTheStartAndARefreshUpdatesTheNewestEntry()
        {
            using (Rig r = new Rig())
            {
                Chart chart = r.P<Chart>("chart1");
                // the first collection has no earlier one: its interval runs from the start time (1 s to 3 s)
                Call(r, "ioStatsLoadData", Collection(3000000,
                    new ulong[] { 0, 7, 400, 4096, 2000000, 200, 2048, 3000000 },
                    new ulong[] { 1, 9, 100, 0, 100000, 0, 0, 0 }));
                Select(r, 0);
                // Host totals from 1 s to 3 s. There are 400+200+100 = 700 I/Os, giving 350 IOPS.
                // 4096+2048 = 6144 blocks of 512 bytes over 2 s gives 1.5 MiB/s.
                // 2000000+3000000+100000 µs over 700 I/Os is 7285.714 µs, shown as 7.285714 ms.
                // The sim time is 3000000 µs, shown as 3 s.
                Assert.Equal(new[] { "350", "1.5", "7.285714", "3" }, Boxes(r));
                Check(r, "readIo");
                // Reads only: 500 reads over 2 s is 250, 4096 blocks give 1, and 2100000 µs over
                // 500 reads is 4.2 ms.
                Assert.Equal(new[] { "250", "1", "4.2", "3" }, Boxes(r));
                Check(r, "writeIo");
                // Writes only: 200 over 2 s is 100, 2048 blocks give 0.5, and 3000000 µs over 200
                // writes is 15 ms.
                Assert.Equal(new[] { "100", "0.5", "15", "3" }, Boxes(r));
                Select(r, 0, 1);
                // a device with reads but no writes in the interval shows zero writes
                Assert.Equal(new[] { "0", "0", "0", "3" }, Boxes(r));
                Check(r, "allIo");
                // Device 1, all I/O: 100 reads over 2 s is 50, there are no blocks, and 100000 µs
                // over 100 reads is 1 ms.
                Assert.Equal(new[] { "50", "0", "1", "3" }, Boxes(r));

                // the refresh shows the selected device over the 2 s since the last collection
                Call(r, "ioStatsLoadData", Collection(5000000,
                    new ulong[] { 0, 7, 400, 4096, 2000000, 200, 2048, 3000000 },
                    new ulong[] { 1, 9, 300, 0, 500000, 0, 0, 0 }));
                // Device 1 from 3 s to 5 s: 300−100 = 200 reads over 2 s is 100 IOPS.
                // (500000−100000) µs over 200 reads is 2 ms. The radio stays on all I/O.
                Assert.Equal(new[] { "100", "0", "2", "5" }, Boxes(r));
                // The device's plot holds one point per collection: 50 from the first and 100 from
                // the refresh.
                Assert.Equal(new[] { 50.0, 100.0 }, r.Console.Call(() => chart.Series[0].Points.Select(p => p.YValues[0]).ToArray()));
                Select(r, 0);
                // each collection adds one newest entry to the host's plot
                Assert.Equal(new[] { 350.0, 100.0 }, r.Console.Call(() => chart.Series[0].Points.Select(p => p.YValues[0]).ToArray()));
                // Device 0's counters did not move, so the host's 100 IOPS is device 1's alone.
                Assert.Equal("100", Boxes(r)[0]);

                // a new device rebuilds the tree, and the selection goes with the old tree
                Call(r, "ioStatsLoadData", Collection(7000000,
                    new ulong[] { 0, 7, 400, 4096, 2000000, 200, 2048, 3000000 },
                    new ulong[] { 1, 9, 500, 0, 900000, 0, 0, 0 },
                    new ulong[] { 2, 11, 0, 0, 0, 0, 0, 0 }));
                // This load keeps the same three devices, yet the selection stays empty after the
                // rebuild.
                Call(r, "ioStatsLoadData", Collection(9000000,
                    new ulong[] { 0, 7, 400, 4096, 2000000, 200, 2048, 3000000 },
                    new ulong[] { 1, 9, 700, 0, 1300000, 0, 0, 0 },
                    new ulong[] { 2, 11, 0, 0, 0, 0, 0, 0 }));
                Assert.Equal(3, r.Console.Call(() => r.P<TreeView>("treeView_node_ioStats").Nodes[0].Nodes.Count));
                // With no selection left, every box is blank.
                Assert.Equal(new[] { "", "", "", "" }, Boxes(r));
            }
        }
    }
}
