using System;
using System.Linq;
using System.Windows.Forms;
using IxmeLin;
using SimSANs_v4_MgmtAgent;
using Xunit;

namespace SimSANs.Tests
{
    public class ConsoleTests
    {
        // a second console in the same test process stands for one started from another folder;
        // busyMs holds the window thread (all windows' here) right after the login is sent
        public static UiHost<SsConsoleMainWindow> StartConsole(int agentPort, string phyPath = null, int busyMs = 0)
        {
            UiHost<SsConsoleMainWindow> console = new UiHost<SsConsoleMainWindow>(() => new SsConsoleMainWindow());
            if (phyPath != null) { console.Do(() => Rig.Set(console.Window, "m_consolePhyPath", phyPath)); }
            console.Do(() => ((TextBox)console.Field("textBoxAgentPort")).Text = agentPort.ToString());
            Button connect = (Button)console.Field("buttonConnect");
            console.Do(() => { connect.PerformClick(); System.Threading.Thread.Sleep(busyMs); });
            return console;
        }

        // the engine nodes the console lists under its agent nodes
        public static SsEngineNode[] Engines(UiHost<SsConsoleMainWindow> console)
        {
            TreeView tree = (TreeView)console.Field("treeViewAgentList");
            return console.Call(() => tree.Nodes.OfType<SsAgentServerNode>().SelectMany(a => a.Nodes.OfType<SsEngineNode>()).ToArray());
        }

        [Fact]
        public void ConsoleLogsInToTheAgentAndListsItsEngine()
        {
            string runDir = UiHost<SsAgentMainWindow>.NewAgentFolder();
            int port = UiHost<SsAgentMainWindow>.FreePort();
            using (UiHost<SsAgentMainWindow> agent = AgentTests.StartListeningAgent(runDir, port))
            using (UiHost<SsConsoleMainWindow> console = StartConsole(port))
            {
                Assert.True(UiHost<SsAgentMainWindow>.WaitFor(() => Engines(console).Length == 1));
                SsEngineNode eng = Engines(console)[0];
                Assert.Equal("Eng1", eng.m_engName);
                Assert.Equal(0xE000u, eng.m_engineId);
                Assert.Equal(0u, eng.m_engineState);
                Assert.Equal(0xC000u, eng.m_servNode.m_localConsoleClientId);
                // the agent files the console under its own client id
                Assert.True(UiHost<SsAgentMainWindow>.WaitFor(() => agent.Call(() =>
                    agent.Window.ssGetConsoleNodeList().Nodes.Cast<SsClientNode>().Any(n => n.m_clientId == 0xC000u && n.m_isConnected))));
            }
        }
    }
}
