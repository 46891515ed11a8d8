using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using SimSANs_v4_MgmtAgent;
using Xunit;

namespace SimSANs.Tests
{
    public class EngineStandInTests
    {
        // Starts the sample engine's Start_Eng1.bat, pointed at the test's agent port.
        public static Process LaunchEngine(string runDir, int port)
        {
            string bat = Path.Combine(runDir, "Start_Eng1.bat");
            File.WriteAllText(bat, File.ReadAllText(bat).Replace(" 10028", " " + port));
            ProcessStartInfo psi = new ProcessStartInfo("/bin/sh", "\"" + bat + "\"");
            psi.UseShellExecute = false;
            return Process.Start(psi);
        }

        public static UiHost<SsAgentMainWindow> StartListeningAgent(string runDir, int port)
        {
            UiHost<SsAgentMainWindow> agent = AgentTests.StartAgent(runDir);
            agent.Do(() => ((TextBox)agent.Field("textBoxServerPort")).Text = port.ToString());
            agent.Click("buttonStartListen");
            return agent;
        }

        [Fact]
        public void EngineLogsInAsTheSampleEnginesNode()
        {
            string runDir = UiHost<SsAgentMainWindow>.NewAgentFolder();
            int port = UiHost<SsAgentMainWindow>.FreePort();
            using (UiHost<SsAgentMainWindow> agent = StartListeningAgent(runDir, port))
            {
                uint sampleId = agent.Call(() => agent.Window.ssGetEngineNodeList().Nodes.Cast<SsClientNode>().Single().m_clientId);
                Process engine = LaunchEngine(runDir, port);
                try
                {
                    Func<SsClientNode[]> engines = () => agent.Call(() => agent.Window.ssGetEngineNodeList().Nodes.Cast<SsClientNode>().ToArray());
                    Assert.True(UiHost<SsAgentMainWindow>.WaitFor(() => engines().Any(n => n.m_isConnected)));
                    SsClientNode node = engines().Single();
                    Assert.Equal("Eng1", node.m_engName);
                    Assert.Equal(sampleId, node.m_clientId);
                    Assert.Equal(new DirectoryInfo(Path.Combine(runDir, "SimSANs_Engines")).FullName + "\\", node.m_phyPath);
                    Assert.True(node.m_socketSession.Connected);
                }
                finally
                {
                    if (!engine.HasExited) { engine.Kill(); }
                }
            }
        }
    }
}
