/*
 * Drives the trace tab of the console's engine control panel in two ways. The first two tests take
 * a Rig whose engine has been locked, loaded and run, choose ports through the combo boxes, and
 * read the panel's fields, views and log. The remaining tests build SsTraceEntry objects byte by
 * byte with Hex, Entry and Fc and hand them to a panel that has no engine. They call its private
 * loaders through reflection with Invoke and search the resulting detail tree by text prefix with
 * Find and Children.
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
    // The trace tab: port selection, start/stop, collect and the frame views through the agent and
    // the engine stand-in (its trace.txt), then the decoders' rules on frames built here.
    public class TraceTests
    {
        /// <summary>
        /// Every wait in this class allows 30 s for the engine's answers.
        /// </summary>
        static bool WaitFor(Func<bool> cond) { return UiHost<SsAgentMainWindow>.WaitFor(cond, 30000); }

        // a rig whose engine runs, locked by the console, with its configuration loaded
        static Rig RunningEngine()
        {
            Rig r = new Rig();
            r.Lock();
            r.Click("button_ECP_Load");
            // Load counts as done once node data has arrived and no load is pending. Only then is
            // Run clicked, so the engine runs with its configuration in place.
            Assert.True(WaitFor(() => r.P<SsAllSanNodes>("m_nodeData") != null && !r.P<bool>("m_isLoadPending")));
            r.Click("button_ECP_Run");
            // Port selection and collection both go to the engine, so these tests need it online.
            Assert.True(WaitFor(() => r.Eng.m_engineState == SsConst.ENGINE_STATE_ONLINE));
            return r;
        }

        // picks an entity type and a port from the lists, as a user does
        static void SelectPort(Rig r, int type, string port)
        {
            ComboBox types = r.P<ComboBox>("comboBox_trace_entityType");
            ComboBox ports = r.P<ComboBox>("comboBox_trace_port");
            r.Console.Do(() => types.SelectedIndex = type);
            // The port is looked up by text after the type is set, because the port list depends
            // on the type: host ports for index 0 and device ports for index 1 in the test below.
            // An unknown name gives index -1.
            r.Console.Do(() => ports.SelectedIndex = ports.Items.IndexOf(port));
        }

        static int[] Selection(Rig r)
        {
            // The order is entity type, entity index, adapter index, port index. For example,
            // dev[0].feib[0].port[1] with type box index 1 gives {2, 0, 0, 1}, so the stored type
            // is one more than the combo index.
            return new[] { r.P<int>("m_selectedTraceEntityType"), r.P<int>("m_selectedTraceEntityIdx"), r.P<int>("m_selectedTraceAdaptIdx"), r.P<int>("m_selectedTracePortIdx") };
        }

        static object Invoke(object o, string method, params object[] args)
        {
            // Only non-public instance methods are searched. A public or static name gives a null
            // MethodInfo, and the call then throws NullReferenceException.
            return o.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(o, args);
        }

        // a click on a tree node as mono gives it: the node is selected before the click event
        static void ClickNode(SsConsoleEngCtrlPanel p, string tree, TreeNode n)
        {
            TreeView t = (TreeView)Rig.Get(p, tree);
            t.SelectedNode = n;
            // The handler is found by the tree's field name plus _NodeMouseClick, so a tree whose
            // handler is named differently cannot be clicked this way.
            Invoke(p, tree + "_NodeMouseClick", t, new TreeNodeMouseClickEventArgs(n, MouseButtons.Left, 1, 0, 0));
        }

        // the first node of the tree (depth first) whose text starts with the given text
        static SsTraceItemNode Find(TreeNodeCollection nodes, string text)
        {
            // A node is checked before its children, so a matching parent hides a matching child.
            // Only the text prefix is compared, so "FC Payload" also matches "FC Payload (FC-ELS
            // ACC)". Null comes back when nothing matches, and the cast throws if the first match
            // is not an SsTraceItemNode.
            foreach (TreeNode n in nodes)
            {
                if (n.Text.StartsWith(text)) { return (SsTraceItemNode)n; }
                SsTraceItemNode c = Find(n.Nodes, text);
                if (c != null) { return c; }
            }
            return null;
        }

        [Fact]
        public void PortSelectionTravelsToTheEngineAndBack()
        {
            using (Rig r = RunningEngine())
            {
                ComboBox ports = r.P<ComboBox>("comboBox_trace_port");
                SelectPort(r, 0, "host[0].adapter[0].port[1]");
                // With host type 0 selected, the port list holds just the two host ports.
                Assert.Equal(new[] { "host[0].adapter[0].port[0]", "host[0].adapter[0].port[1]" }, r.Console.Call(() => ports.Items.Cast<string>().ToArray()));
                SelectPort(r, 1, "dev[0].feib[0].port[1]");
                Assert.Equal(new[] { 2, 0, 0, 1 }, Selection(r));
                // Save sends the current selection to the engine, and its success is read from the
                // log.
                r.Click("button_trace_save");
                Assert.True(r.WaitLog("save trace port selection succeeded"));

                // another port is picked, then the engine's selection is loaded back
                SelectPort(r, 0, "host[0].adapter[0].port[0]");
                // The local selection changes at once, before anything is loaded back.
                Assert.Equal(new[] { 1, 0, 0, 0 }, Selection(r));
                r.Click("button_trace_load");
                Assert.True(r.WaitLog("load trace port selection succeeded"));
                // Load is done when the port box shows the engine's saved port again. The type box
                // and the stored indices must then follow it.
                Assert.True(WaitFor(() => r.Console.Call(() => ports.Text) == "dev[0].feib[0].port[1]"));
                Assert.Equal("Storage Device", r.Console.Call(() => r.P<ComboBox>("comboBox_trace_entityType").Text));
                Assert.Equal(new[] { 2, 0, 0, 1 }, Selection(r));
                // Both buttons must be enabled after the round trip, ready for another one.
                Assert.True(r.Console.Call(() => r.P<Button>("button_trace_load").Enabled && r.P<Button>("button_trace_save").Enabled));
            }
        }

        [Fact]
        public void TraceCollectsDecodesExportsAndStops()
        {
            using (Rig r = RunningEngine())
            {
                Button startStop = r.P<Button>("button_trace_startStop");
                TreeView entries = r.P<TreeView>("treeView_trace_entry");
                SelectPort(r, 0, "host[0].adapter[0].port[0]");

                // the trace collects at the frequency in its box
                r.Text("textBox_trace_frequence", "1");
                r.Click("button_trace_startStop");
                // One button both starts and stops the trace, and its text shows which the next
                // click does.
                Assert.True(WaitFor(() => r.Console.Call(() => startStop.Text) == "Stop"));
                Assert.True(r.WaitLog("Analyzer trace is started successfully"));
                // Collection runs until the entry list holds 50 frames.
                Assert.True(WaitFor(() => r.Console.Call(() => entries.Nodes.Count) == 50));
                r.Click("button_trace_startStop");
                Assert.True(WaitFor(() => r.Console.Call(() => startStop.Text) == "Start"));

                // Indices 13, 39 and 47 are fixed positions in the collected list, so they hold
                // only while the engine returns the same frames in the same order.
                string[] texts = r.Console.Call(() => entries.Nodes.Cast<TreeNode>().Select(n => n.Text).ToArray());
                Assert.Matches(@"^\[0001\] \[\d\d:\d\d:\d\d:\d{3}_\d{3}_\d{3}\] host\(0\.0\.0\) FC R_CTL\(22\) D_ID\(FF-FF-FE\) S_ID\(00-00-00\) TYPE\(01\) OX_ID\(0001\) RX_ID\(FFFF\) FC4\(FLOGI\)$", texts[0]);
                Assert.EndsWith("FC4(CT_ACC, GPN_FT)", texts[13]);
                Assert.Contains("FIP  DA[01:10:18:01:00:02] SA[02:00:5A:00:00:00] FIPListLen[20] FC4(FIP VLAN Discovery)", texts[39]);
                Assert.Contains("FCoE DA[0E:FC:00:01:01:00] SA[02:00:5A:00:00:FE] FC4(FCP_DATA, INQ_STD)", texts[47]);

                // the INQUIRY data frame: its tree, its bytes, and a field's bytes highlighted
                SsConsoleEngCtrlPanel p = r.Panel;
                TreeView detail = r.P<TreeView>("treeView_trace_detail");
                RichTextBox hex = r.P<RichTextBox>("richTextBox_trace_hex");
                RichTextBox ascii = r.P<RichTextBox>("richTextBox_trace_ascii");
                r.Console.Do(() => ClickNode(p, "treeView_trace_entry", entries.Nodes[23]));
                Assert.Equal("Fibre Channel Frame (captured 72 of 72 bytes)", r.Console.Call(() => detail.Nodes[0].Text));
                // The hex view puts two spaces between groups of four bytes and starts a new line
                // every 16 bytes.
                Assert.StartsWith("BC B5 56 56  01 01 01 00  00 01 03 00  08 88 00 08\n", r.Console.Call(() => hex.Text));
                Assert.Equal("0000\n0010\n0020\n0030\n0040", r.Console.Call(() => r.P<RichTextBox>("richTextBox_trace_index").Text));
                // Selecting a field node highlights the same bytes in both the hex and the ASCII
                // views: here the 8 bytes of the vendor ID.
                r.Console.Do(() => ClickNode(p, "treeView_trace_detail", Find(detail.Nodes, "T10 Vendor ID = SIMSANS_")));
                Assert.Equal("53 49 4D 53  41 4E 53 5F", r.Console.Call(() => hex.SelectedText));
                Assert.Equal("SIMSANS_", r.Console.Call(() => ascii.SelectedText));
                r.Console.Do(() => ClickNode(p, "treeView_trace_detail", Find(detail.Nodes, "FC Header")));
                // The FC header is 24 bytes starting at offset 4. It takes the last 12 bytes of
                // row one and the first 12 of row two, so the selection spans the line break.
                Assert.Equal("01 01 01 00  00 01 03 00  08 88 00 08\n18 00 00 00  00 0C 80 0C  00 00 00 00", r.Console.Call(() => hex.SelectedText));

                // saved as Wireshark K12 text through the save dialog: one record per frame
                string file = Path.Combine(r.RunDir, "trace.k12.txt");
                // The click is posted rather than waited for, which leaves this thread free to
                // find and fill the dialog that the click opens.
                r.Console.Window.BeginInvoke(new Action(() => r.P<Button>("button_trace_saveWireshark").PerformClick()));
                Form dialog = null;
                // The dialog is found among the open forms by its type name, and the assignment
                // inside the lambda keeps it for the next step.
                Assert.True(WaitFor(() => (dialog = r.Console.Call(() => Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "DialogForm"))) != null));
                r.Console.Do(() =>
                {
                    // The form's owner field holds the FileDialog. Its private name box and save
                    // button are set and clicked through reflection, as a user would type a name
                    // and press Save.
                    object save = Rig.Get(dialog, "owner");
                    FieldInfo name = typeof(FileDialog).GetField("fileNameComboBox", BindingFlags.NonPublic | BindingFlags.Instance);
                    ((ComboBox)name.GetValue(save)).Text = file;
                    ((Button)typeof(FileDialog).GetField("openSaveButton", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(save)).PerformClick();
                });
                // The file counts as written once its text equals the panel's m_k12text, so the
                // export writes that text unchanged.
                Assert.True(WaitFor(() => File.Exists(file) && File.ReadAllText(file) == r.P<string>("m_k12text")));
                // Splitting on the record separator leaves an empty piece before the first record,
                // so 50 frames give 51 pieces and the first piece is skipped.
                string[] records = File.ReadAllText(file).Split(new[] { "+---------+---------------+----------+\r\n" }, StringSplitOptions.None);
                Assert.Equal(51, records.Length);
                Assert.All(records.Skip(1), rec => Assert.Matches(@"^\d\d:\d\d:\d\d,\d{3},\d{3},\d{3}   ETHER\r\n\|0   (\|[0-9a-f]{2})+\|\r\n\r\n$", rec));
            }
        }

        // ---- the decoders' rules, on frames built here, in a panel of no engine ----

        static byte[] Hex(string hex)
        {
            hex = hex.Replace(" ", "");
            // Spaces are removed so bytes can be grouped freely in the literals. An odd number of
            // digits loses its last digit, because length / 2 rounds down.
            return Enumerable.Range(0, hex.Length / 2).Select(i => Convert.ToByte(hex.Substring(2 * i, 2), 16)).ToArray();
        }

        static SsTraceEntry Entry(uint proto, uint task, uint flags, string hex)
        {
            SsTraceEntry e = new SsTraceEntry();
            byte[] b = Hex(hex);
            // The bytes go to the start of the entry's buffer, and Array.Copy throws if there are
            // more bytes than the buffer holds.
            Array.Copy(b, e.m_traceBuff, b.Length);
            e.m_proto = proto;
            e.m_taskCode = task;
            e.m_fc4DataFlags = flags;
            // Captured and original lengths are equal, so every built frame reads as fully
            // captured, for example "52 of 52 bytes".
            e.m_actualLen = e.m_origLen = (uint)b.Length;
            return e;
        }

        // an FC frame: SOFi3, header, payload, CRC, EOFt
        static SsTraceEntry Fc(uint task, uint flags, string header, string payload)
        {
            // The CRC word is given here, not computed, so decoders show it as written. A 24-byte
            // header with a 16-byte payload gives 4 + 24 + 16 + 4 + 4 = 52 bytes.
            return Entry(SsConst.TRACE_PROTO_FC, task, flags, "BCB55656" + header + payload + "01020304" + "BC957575");
        }

        /// <summary>
        /// Ready-made 24-byte FC headers. The payload title follows the task code even under an
        /// unrelated header, as with ElsReq in the FCP_CMND case below.
        /// </summary>
        const string ElsReq = "22 010300 00 010100 01 290000 01 00 0000 0010 FFFF 00000000";
        const string ElsRsp = "23 010100 00 010300 01 990000 02 00 0000 0010 8010 00000000";
        const string FcpRsp = "01 010100 00 010300 08 880008 02 00 0000 0011 8011 00000000";

        static UiHost<SsConsoleEngCtrlPanel> Panel()
        {
            // A panel built with null has no engine behind it, and the tests below use only its
            // decoders.
            return new UiHost<SsConsoleEngCtrlPanel>(() => new SsConsoleEngCtrlPanel(null));
        }

        // decodes the entry as a selected entry does; the detail tree's nodes
        static TreeNodeCollection Decode(UiHost<SsConsoleEngCtrlPanel> p, SsTraceEntry e)
        {
            // The entry is wrapped in an entry node, as the entry tree holds it, and the private
            // loader fills the detail tree, which is then read back in a Call.
            p.Do(() => Invoke(p.Window, "traceCommon_loadTraceItems", new SsTraceEntryNode(e)));
            return p.Call(() => ((TreeView)Rig.Get(p.Window, "treeView_trace_detail")).Nodes);
        }

        static string[] Children(UiHost<SsConsoleEngCtrlPanel> p, TreeNodeCollection nodes, string title)
        {
            // Find gives null when no node starts with the title, so a missing title fails with an
            // exception rather than an empty array.
            return p.Call(() => Find(nodes, title).Nodes.Cast<TreeNode>().Select(n => n.Text).ToArray());
        }

        [Fact]
        public void FcHeaderFieldsAndFctlBitsSitAtTheirOffsets()
        {
            using (UiHost<SsConsoleEngCtrlPanel> p = Panel())
            {
                // F_CTL: responder, recipient, end of sequence, ACK_0, abort condition 0x30, relative
                // offset, 3 fill bytes
                TreeNodeCollection t = Decode(p, Fc(SsConst.TRACE_CMND_CODE_LOGO, 0, "22 FFFFFE 05 010100 01 C8303B 07 00 0001 1234 5678 9ABCDEF0", "05000000 00010100 210000005A000000"));
                p.Do(() =>
                {
                    // Offsets count the 4 SOF bytes. R_CTL is at 4, D_ID at 5 to 7, CS_CTL at 8,
                    // S_ID at 9 to 11, TYPE at 12, F_CTL at 13 to 15, OX_ID at 20, Parameter at
                    // 24, the payload at 28 for 16 bytes, CRC at 44 and EOF at 48.
                    Assert.Equal("Fibre Channel Frame (captured 52 of 52 bytes)", t[0].Text);
                    SsTraceItemNode n = Find(t, "D_ID = FF-FF-FE");
                    Assert.Equal(new[] { 5, 3 }, new[] { n.m_itemOffset, n.m_itemByteLen });
                    n = Find(t, "S_ID = 01-01-00");
                    Assert.Equal(new[] { 9, 3 }, new[] { n.m_itemOffset, n.m_itemByteLen });
                    Assert.NotNull(Find(t, "CS_CTL = 0x05"));
                    Assert.Equal(new[] { 13, 3 }, new[] { Find(t, "F_CTL = 0xC8303B").m_itemOffset, Find(t, "F_CTL = 0xC8303B").m_itemByteLen });
                    Assert.Equal(new[] { "Exchange Context = Responder", "Sequence Context = Recipient", "First Sequence = False", "Last Sequence = False",
                        "End Sequence = True", "Xfer Sequence Initiative = False", "ACK Form = ACK_0 required", "Abort Sequence Condition = 0x30",
                        "Relative Offset Present = ON", "Fill Bytes = 3 bytes of fill" }, Find(t, "F_CTL").Nodes.Cast<TreeNode>().Select(c => c.Text).ToArray());
                    Assert.Equal(20, Find(t, "OX_ID = 0x1234").m_itemOffset);
                    Assert.Equal(24, Find(t, "Parameter = 0x9ABCDEF0").m_itemOffset);
                    n = Find(t, "FC Payload (FC-ELS LOGO: Logout)");
                    Assert.Equal(new[] { 28, 16 }, new[] { n.m_itemOffset, n.m_itemByteLen });
                    // The N_PORT name is the payload's last 8 bytes, shown as colon-separated hex.
                    Assert.NotNull(Find(t, "N_PORT_Name = 21:00:00:00:5A:00:00:00"));
                    Assert.Equal(44, Find(t, "CRC = 0x01020304").m_itemOffset);
                    Assert.Equal(48, Find(t, "EOF = EOFt").m_itemOffset);
                });
            }
        }

        [Fact]
        public void DataFlagsPickTheFcpDataAndAcceptDecoders()
        {
            using (UiHost<SsConsoleEngCtrlPanel> p = Panel())
            {
                // the same eight bytes as READ CAPACITY data and as a REPORT LUNS list
                TreeNodeCollection t = Decode(p, Fc(SsConst.TRACE_CMND_CODE_FCP_DATA, SsConst.TRACE_CMND_CODE_RD_CAP, FcpRsp, "013FFFFF00000200"));
                // The first 4 bytes give the last block address and the next 4 the block length,
                // 0x200 = 512.
                Assert.Equal(new[] { "Returned Logical Block Address = 0x013FFFFF", "Logical Block Length = 0x00000200" }, Children(p, t, "SCSI Read Capacity (10) Data"));
                t = Decode(p, Fc(SsConst.TRACE_CMND_CODE_FCP_DATA, SsConst.TRACE_CMND_CODE_RPT_LUNS, FcpRsp, "00000008 00000000 0003000000000000"));
                Assert.Equal(new[] { "LUN List Length = 8", "Logical Unit Number = 0x0003" }, Children(p, t, "SCSI Report LUN Data"));
                // a list longer than the captured data shows the entries that were captured
                t = Decode(p, Fc(SsConst.TRACE_CMND_CODE_FCP_DATA, SsConst.TRACE_CMND_CODE_RPT_LUNS, FcpRsp, "00000010 00000000 0003000000000000"));
                // The length field says 16 bytes, or two entries, but only one 8-byte entry
                // follows, so only LUN 3 is shown.
                Assert.Equal(new[] { "LUN List Length = 16", "Logical Unit Number = 0x0003" }, Children(p, t, "SCSI Report LUN Data"));
                // The 36-byte INQUIRY data is 8 header bytes, an 8-byte vendor ID, a 16-byte
                // product ID and 4 more bytes.
                t = Decode(p, Fc(SsConst.TRACE_CMND_CODE_FCP_DATA, SsConst.TRACE_CMND_CODE_INQ_STD, FcpRsp, "000005121F000002 53494D53414E535F 5649525455414C5F4449534B5F5F5F5F 30303031"));
                Assert.Contains("Product ID = VIRTUAL_DISK____", Children(p, t, "SCSI Inquiry Data"));

                // an accept is decoded as the answer to the request named by the flags
                t = Decode(p, Fc(SsConst.TRACE_CMND_CODE_ELS_ACC, SsConst.TRACE_CMND_CODE_LOGO, ElsRsp, "02000000"));
                // The title comes from the task code, and the request named by the flags is added
                // in brackets after LS_ACC.
                Assert.Equal(new[] { "Command Code = 0x02 LS_ACC(LOGO)" }, Children(p, t, "FC Payload (FC-ELS ACC)"));
                t = Decode(p, Fc(SsConst.TRACE_CMND_CODE_ELS_ACC, SsConst.TRACE_CMND_CODE_PRLI, ElsRsp, "02100014 08002100000000000000000000000012"));
                Assert.Contains("Target Function = ON", Children(p, t, "PRLI Service Parameter Page"));
                t = Decode(p, Fc(SsConst.TRACE_CMND_CODE_ELS_RJT, SsConst.TRACE_CMND_CODE_SCR, ElsRsp, "01000000 00091E00"));
                // A reject is named the same way, and its reason code and explanation come from
                // the second and third bytes of the second word.
                Assert.Equal(new[] { "Command Code = 0x01 LS_RJT(SCR)", "Reason Code = 0x09", "Reason Code Explanation= 0x1E" }, Children(p, t, "FC Payload (FC-ELS RJT)"));
                t = Decode(p, Fc(SsConst.TRACE_CMND_CODE_CT_ACC, SsConst.TRACE_CMND_CODE_GID_FF, ElsRsp, "01000000FC020000 80020000 00000000 00010100 80010300"));
                // After the 16-byte CT header, each 4-byte entry is a control byte followed by a
                // 3-byte port ID. Control 0x80 marks the last entry, so entry 2 ends the list.
                Assert.Equal(new[] { "Control = 0x80 Last", "Port ID = 01-03-00" }, Children(p, t, "Accept GID_FF Entry 2"));
                Assert.Contains("Command/Response Code = 0x8002 CT_ACC (GID_FF)", Children(p, t, "FC Payload (FC-GS CT_ACC)"));
            }
        }

        [Fact]
        public void FramesTooShortForTheirTypeShowNoFields()
        {
            using (UiHost<SsConsoleEngCtrlPanel> p = Panel())
            {
                // FCP_CMND needs 32 bytes, XFER_RDY 12, INQUIRY data 36 and RFT_ID 52: one short each
                TreeNodeCollection t = Decode(p, Fc(SsConst.TRACE_CMND_CODE_FCP_CMND, 0, ElsReq, "0000000000000000 00000002 120000002400000000000000"));
                Assert.Empty(Children(p, t, "FC Payload (FCP_CMND IU)"));
                t = Decode(p, Fc(SsConst.TRACE_CMND_CODE_FCP_XFER_RDY, 0, ElsRsp, "00000000 00000200"));
                Assert.Empty(Children(p, t, "FC Payload (FCP_XFER_RDY IU)"));
                // Only the last byte is missing compared with the full INQUIRY data above: 35
                // bytes, and the payload shows no fields.
                t = Decode(p, Fc(SsConst.TRACE_CMND_CODE_FCP_DATA, SsConst.TRACE_CMND_CODE_INQ_STD, FcpRsp, "000005121F000002 53494D53414E535F 5649525455414C5F4449534B5F5F5F5F 303030"));
                Assert.Empty(Children(p, t, "FC Payload (FCP_DATA IU)"));
                // new string('0', 62) adds 31 zero bytes after the 20 written ones, making 51
                // payload bytes.
                t = Decode(p, Fc(SsConst.TRACE_CMND_CODE_RFT_ID, 0, ElsReq, "01000000FC020000 02170000 00000000 00010100" + new string('0', 62)));
                Assert.Empty(Children(p, t, "FC Payload (FC-GS RFT_ID"));
                // a login payload cut short stops the decode: no tree, a line in the log
                t = Decode(p, Fc(SsConst.TRACE_CMND_CODE_PLOGI, 0, ElsReq, "03000000 2020000A88000800" + new string('0', 120)));
                // The decode stops with no tree at all, and the log line carries the loader's
                // name.
                Assert.Equal(0, p.Call(() => t.Count));
                Assert.Contains("(traceCommon_loadTraceItems) >> ", p.Call(() => (string)Rig.Get(p.Window, "m_logMessage")));

                // the entry list leaves out frames shorter than an FC header and its framing
                SsCollectTrace collect = new SsCollectTrace();
                // This entry is 4 SOF bytes and 20 header bytes with no CRC or EOF, so it is too
                // short to be listed.
                collect.m_entries.Add(Entry(SsConst.TRACE_PROTO_FC, 0, 0, "BCB55656 22FFFFFE0000000001290000010000000001FFFF"));
                collect.m_entries.Add(Fc(SsConst.TRACE_CMND_CODE_SCR, 0, ElsReq, "6200000000000003"));
                p.Do(() => Invoke(p.Window, "traceCommon_loadTraceData", collect));
                // Only the complete SCR frame is listed.
                Assert.Equal(1, p.Call(() => ((TreeView)Rig.Get(p.Window, "treeView_trace_entry")).Nodes.Count));
            }
        }

        [Fact]
        public void FcoeAndFipHeadersDecodeBehindTheVlanTag()
        {
            using (UiHost<SsConsoleEngCtrlPanel> p = Panel())
            {
                // FCoE: MACs, 802.1Q tag (priority 3, VLAN 300), version, SOFi3, FC header, payload,
                // CRC, EOFn
                TreeNodeCollection t = Decode(p, Entry(SsConst.TRACE_PROTO_FCOE, SsConst.TRACE_CMND_CODE_ELS_ACC, SsConst.TRACE_CMND_CODE_SCR,
                    "0EFC00010100 02005A0000FE 8100 612C 8906 00000000000000000000000000 2E" + ElsRsp + "02000000 0A0B0C0D 41000000"));
                // Tag 0x612C holds the priority in its top 3 bits (0x612C >> 13 = 3) and the VLAN
                // ID in its low 12 bits (0x12C = 300).
                Assert.Equal(new[] { "Priority = (3) Excellent Effort", "ID = 300", "Type = 0x8906 FCoE - Fibre Channel over Ethernet" }, Children(p, t, "802.1Q Virtual LAN"));
                p.Do(() =>
                {
                    // Two 6-byte MACs, the 4-byte tag and the 2-byte type take 18 bytes, and the
                    // 13 bytes after them run to offset 30. SOF is at 31, the header at 32 to 55,
                    // the payload at 56 for 4 bytes, the CRC at 60 and the EOF at 64.
                    Assert.Equal(31, Find(t, "SOF = SOFi3").m_itemOffset);
                    Assert.Equal(32, Find(t, "FC Header").m_itemOffset);
                    Assert.Equal(new[] { 56, 4 }, new[] { Find(t, "FC Payload (FC-ELS ACC)").m_itemOffset, Find(t, "FC Payload").m_itemByteLen });
                    Assert.Equal(60, Find(t, "CRC = 0x0A0B0C0D").m_itemOffset);
                    Assert.Equal(64, Find(t, "EOF = EOFn").m_itemOffset);
                    Assert.NotNull(Find(t, "Command Code = 0x02 LS_ACC(SCR)"));
                });

                // FIP advertisement: flags, then descriptors by their word lengths; a descriptor of
                // length 0 ends the list
                t = Decode(p, Entry(SsConst.TRACE_PROTO_FIP, SsConst.TRACE_CMND_CODE_FIP_DISC_ADV, 0,
                    "02005A000000 02005A0000FE 8100 6001 8914 1000 0001 0002 0007 8005 01010080 0202 02005A0000FE 0C02000000001F40 0500 0000"));
                Assert.Equal(new[] { "Version = 1", "Protocol Code = 0x0001 Discovery", "Sub Code = 0x02 Advertisement", "Descriptor List Length (words) = 7", "Flags = 0x8005" },
                    p.Call(() => Find(t, "FIP").Nodes.Cast<TreeNode>().Take(5).Select(n => n.Text).ToArray()));
                Assert.Equal(new[] { "FPMA Support = true", "SPMA Support = false", "Available for Login = true", "Solicited = false", "FCF = true" }, Children(p, t, "Flags = 0x8005"));
                // Each descriptor starts with a type byte and a length byte counted in 4-byte
                // words. 01 01 covers 4 bytes, 02 02 and 0C 02 cover 8 each, and 05 00 has length
                // 0, so it is listed and then the walk stops.
                Assert.Equal(new[] { "Descriptor (Priority)", "Descriptor (MAC Address)", "Descriptor (FKA_ADV_Period)", "Descriptor (Fabric)" },
                    p.Call(() => Find(t, "FIP").Nodes.Cast<TreeNode>().Skip(5).Select(n => n.Text).ToArray()));
                // 0x1F40 = 8000.
                Assert.Equal(new[] { "FKA_ADV_Period = 8000" }, Children(p, t, "Descriptor (FKA_ADV_Period)"));
            }
        }

        [Fact]
        public void K12TextOfKnownFrames()
        {
            using (UiHost<SsConsoleEngCtrlPanel> p = Panel())
            {
                // an FC frame goes out behind an Ethernet, 802.1Q and FCoE header, with its CRC
                // computed again (least significant byte first) and an EOFn
                SsTraceEntry fc = Fc(SsConst.TRACE_CMND_CODE_ELS_ACC, SsConst.TRACE_CMND_CODE_SCR, "23 010100 00 FFFFFD 01 990000 03 00 0000 0003 8003 00000000", "02000000");
                // 3723004005006 ns is 3723 s (1 h 2 min 3 s) plus 4 ms, 5 µs and 6 ns, shown as
                // 01:02:03,004,005,006. The FIP entry keeps its default time and shows all zeros.
                fc.m_rawTimeNs = 3723004005006;
                // a FIP frame goes out as it is
                SsTraceEntry fip = Entry(SsConst.TRACE_PROTO_FIP, SsConst.TRACE_CMND_CODE_FIP_KEEP_ALIVE, 0, "02005A0000FE 02005A000000 8100 6001 8914 1000 0003 0001 0002 0000 0202 02005A000000");
                string k12 = p.Call(() =>
                {
                    // Both calls add to m_k12text, so the second record follows the first in one
                    // string.
                    Invoke(p.Window, "traceCommon_saveWiresharkK12", fc);
                    Invoke(p.Window, "traceCommon_saveWiresharkK12", fip);
                    return (string)Rig.Get(p.Window, "m_k12text");
                });
                // In the FC record, the SOF word and the given 01020304 CRC are gone: byte 2e
                // comes before the header, the computed CRC bytes follow the payload, and EOFn is
                // written as 41 00 00 00. The FIP record repeats its input bytes in lower case.
                Assert.Equal("+---------+---------------+----------+\r\n01:02:03,004,005,006   ETHER\r\n|0   " +
                    "|0e|fc|00|00|00|01|0e|fc|00|00|00|02|81|00|60|01|89|06|00|00|00|00|00|00|00|00|00|00|00|00|00|2e" +
                    "|23|01|01|00|00|ff|ff|fd|01|99|00|00|03|00|00|00|00|03|80|03|00|00|00|00|02|00|00|00|36|b5|6b|7b|41|00|00|00|\r\n\r\n" +
                    "+---------+---------------+----------+\r\n00:00:00,000,000,000   ETHER\r\n|0   " +
                    "|02|00|5a|00|00|fe|02|00|5a|00|00|00|81|00|60|01|89|14|10|00|00|03|00|01|00|02|00|00|02|02|02|00|5a|00|00|00|\r\n\r\n", k12);
            }
        }
    }
}
