using System;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Windows.Forms;
using SimSANs_v4_MgmtAgent;
using Xunit;

namespace SimSANs.Tests
{
    public class AgentTests
    {
        public static UiHost<SsAgentMainWindow> StartAgent(string runDir)
        {
            Environment.CurrentDirectory = runDir;
            return new UiHost<SsAgentMainWindow>(() => new SsAgentMainWindow());
        }

        private static bool CanConnect(int port)
        {
            try { using (TcpClient c = new TcpClient("127.0.0.1", port)) { return true; } }
            catch (SocketException) { return false; }
        }

        [Fact]
        public void AgentListsSampleEngineAndOpensAndClosesItsPort()
        {
            string runDir = UiHost<SsAgentMainWindow>.NewAgentFolder();
            int port = UiHost<SsAgentMainWindow>.FreePort();
            using (UiHost<SsAgentMainWindow> agent = StartAgent(runDir))
            {
                string[] engines = agent.Call(() => agent.Window.ssGetEngineNodeList().Nodes.Cast<SsClientNode>().Select(n => n.m_engName).ToArray());
                Assert.Equal(new[] { "Eng1" }, engines);
                Assert.Contains("|Eng1|4|", File.ReadAllText(Path.Combine(runDir, "EndNodeList")));

                agent.Do(() => ((TextBox)agent.Field("textBoxServerPort")).Text = port.ToString());
                agent.Click("buttonStartListen");
                Assert.True(CanConnect(port));
                agent.Click("buttonStopListen");
                Assert.False(CanConnect(port));
            }
        }
    }
}
