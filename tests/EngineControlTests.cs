/*
 * Drives engine control from a locked console panel through the shared Rig: lock, run, pause, stop
 * and unlock; offline load; backup save and restore; and a VSAN save that reaches the running
 * engine. Each step is a button click, followed by a poll of the engine node's state or owner, the
 * panel's fields, or the panel log. The second console in the last test uses its own UiHost and
 * thread. It reaches the same engine through the same agent port, so ownership seen by one console
 * can be checked from the other.
 */
using System;
using System.IO;
using System.Windows.Forms;
using IxmeLin;
using SimSANs_v4_Common;
using SimSANs_v4_MgmtAgent;
using Xunit;

namespace SimSANs.Tests
{
    public class EngineControlTests
    {
        /// <summary>
        /// Every wait in this class allows up to 30000 ms, and each result is asserted true.
        /// </summary>
        static bool WaitFor(Func<bool> cond) { return UiHost<SsAgentMainWindow>.WaitFor(cond, 30000); }

        [Fact]
        public void LockRunPauseStopAndUnlockFollowTheEngine()
        {
            using (Rig r = new Rig())
            {
                r.Lock();
                // The owner reported for a locked engine is this console's socket local endpoint,
                // compared as text.
                Assert.Equal(r.Console.Call(() => r.Eng.m_servNode.m_socketSession.LocalEndPoint.ToString()), r.Eng.m_owner);
                // Run on the offline engine launches it through Start_Eng1.bat; it logs in and runs
                r.Click("button_ECP_Run");
                // The engine node's state and the panel log are checked separately, and both must
                // show the change.
                Assert.True(WaitFor(() => r.Eng.m_engineState == SsConst.ENGINE_STATE_ONLINE));
                Assert.True(r.WaitLog("Engine is started"));
                r.Click("button_ECP_Pause");
                Assert.True(WaitFor(() => r.Eng.m_engineState == SsConst.ENGINE_STATE_PAUSED));
                Assert.True(r.WaitLog("Engine is paused"));
                r.Click("button_ECP_Stop");
                Assert.True(WaitFor(() => r.Eng.m_engineState == SsConst.ENGINE_STATE_OFFLINE));
                Assert.True(r.WaitLog("Engine is stopped"));
                Assert.True(WaitFor(() => r.Console.Call(() => r.P<TextBox>("textBox_ECP_engState").Text) == "Offline"));
                r.Click("button_ECP_Unlock");
                // Unlock is confirmed by the owner text going back to the zero endpoint form, not
                // by any button state.
                Assert.True(WaitFor(() => r.Eng.m_owner == "000.000.000.000:00000"));
            }
        }

        [Fact]
        public void LoadOfflineAndBackupConfigurations()
        {
            using (Rig r = new Rig())
            {
                r.Lock();
                r.Click("button_ECP_Load");
                // Both conditions are polled together, so the counts below are read only after the
                // whole load has finished.
                Assert.True(WaitFor(() => r.P<SsAllSanNodes>("m_nodeData") != null && !r.P<bool>("m_isLoadPending")));
                Assert.Single(r.P<SsVsanDatabase>("m_vsanData").m_vsanDb);
                Assert.Single(r.P<SsSanFabric>("m_sanSwData").m_switches);
                Assert.Equal(2, r.P<SsAllSanNodes>("m_nodeData").m_nodes.Count);

                r.Text("textBox_ECP_saveBackupConfig", "bk1");
                r.Click("button_ECP_saveBacupConfig");
                Assert.True(r.WaitLog("engine backup config is saved"));
                // a name that is taken is refused by the agent
                r.Click("button_ECP_saveBacupConfig");
                // A second save under the same name gets the agent's refusal in the log instead of
                // a second backup.
                Assert.True(r.WaitLog("already exists"));

                r.Click("button_ECP_refreshBackupConfigList");
                ComboBox list = r.P<ComboBox>("comboBox_ECP_backupConfigList");
                // The backup list is refilled from the agent asynchronously, so the wait polls the
                // combo's items on the console thread.
                Assert.True(WaitFor(() => r.Console.Call(() => list.Items.Contains("bk1"))));

                // Restoring is checked by content. vsans.conf is saved, then overwritten with a
                // zero VSAN count, and after bk1 is selected it must equal the saved text again.
                string vsans = Path.Combine(r.RunDir, "SimSANs_Engines", "Eng1", "etc", "vsans.conf");
                string saved = File.ReadAllText(vsans);
                File.WriteAllText(vsans, "vsan_cnt=0\n");
                r.Text("comboBox_ECP_backupConfigList", "bk1");
                r.Click("button_ECP_useSelectedBackupConfig");
                Assert.True(r.WaitLog("engine backup config is selected"));
                Assert.Equal(saved, File.ReadAllText(vsans));
            }
        }

        [Fact]
        public void SavedConfigurationReachesTheRunningEngineAndLoadsOnline()
        {
            using (Rig r = new Rig())
            {
                r.Lock();
                r.Click("button_ECP_Load");
                Assert.True(WaitFor(() => r.P<SsAllSanNodes>("m_nodeData") != null && !r.P<bool>("m_isLoadPending")));
                r.Click("button_ECP_Run");
                Assert.True(WaitFor(() => r.Eng.m_engineState == SsConst.ENGINE_STATE_ONLINE));

                // the VSAN tab's save goes to the agent's files and a copy on to the engine; the
                // reload that follows is an online load, answered by the engine with that copy
                r.Click("button_vsan_confOn");
                // The checkbox is set on the console thread, and the commit is issued with no VSAN
                // edits made beforehand.
                r.Console.Do(() => r.P<CheckBox>("checkBox_vsan_forceSave").Checked = true);
                r.Click("button_vsan_commitChanges");
                Assert.True(r.WaitLog("engine config is saved"));
                Assert.True(r.WaitLog("Online engine config is loaded"));
                // One VSAN in the reloaded data shows that the engine's online answer carried the
                // saved copy.
                Assert.True(WaitFor(() => r.P<SsVsanDatabase>("m_vsanData") != null && r.P<SsVsanDatabase>("m_vsanData").m_vsanDb.Count == 1));
            }
        }

        [Fact]
        public void OnlyTheLockHolderRunsTheEngineAndOtherConsolesSeeTheOwner()
        {
            using (Rig r = new Rig())
            using (UiHost<SsConsoleMainWindow> other = ConsoleTests.StartConsole(r.Port, "/other/console\\"))
            {
                Assert.True(WaitFor(() => ConsoleTests.Engines(other).Length == 1));
                SsEngineNode otherEng = ConsoleTests.Engines(other)[0];
                // The second console opens its own control panel for the same engine, so two
                // panels watch one engine.
                other.Do(() => other.Window.ssOpenEngCtrlPanel(otherEng));
                SsConsoleEngCtrlPanel otherPanel = otherEng.m_engCtrlPanel;

                r.Lock();
                Assert.True(WaitFor(() => otherEng.m_owner == r.Eng.m_owner));
                // The other panel learns who the owner is but does not count itself as the lock
                // holder.
                Assert.False(other.Call(() => (bool)Rig.Get(otherPanel, "m_isEngLockedByMe")));

                // the agent refuses a run from the other console, and says why in its log
                other.Do(() => otherPanel.GetType().GetMethod("button_ECP_Run_Click", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(otherPanel, new object[] { null, EventArgs.Empty }));
                Assert.True(WaitFor(() => other.Call(() => (string)Rig.Get(otherPanel, "m_logMessage")).Contains("Unable to start engine, reason: Engine was locked by other console")));
                // The other console's view of the engine stays offline after the refusal.
                Assert.Equal(SsConst.ENGINE_STATE_OFFLINE, otherEng.m_engineState);
            }
        }
    }
}
