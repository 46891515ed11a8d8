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
            // Environment.CurrentDirectory is process-wide, so it is set before the window is
            // built, and a later start in the same process moves it for every window.
            Environment.CurrentDirectory = runDir;
            return new UiHost<SsAgentMainWindow>(() => new SsAgentMainWindow());
        }

        public static UiHost<SsAgentMainWindow> StartListeningAgent(string runDir, int port)
        {
            UiHost<SsAgentMainWindow> agent = StartAgent(runDir);
            agent.Do(() => ((TextBox)agent.Field("textBoxServerPort")).Text = port.ToString());
            agent.Click("buttonStartListen");
            return agent;
        }

        private static bool CanConnect(int port)
        {
            // A refused connection surfaces as a SocketException and gives false. The using block
            // closes a client that did connect.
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
                // Once stopped, the same port refuses connections again.
                Assert.False(CanConnect(port));
            }
        }

        [Fact]
        public void ConsoleThatLogsInWhileTheWindowIsBusyHasItsLockAnswered()
        {
            // the window thread (a long log) stays busy for longer than the login waits to show the node
            using (Rig r = new Rig(5000))
            {
                r.Lock();
                Assert.True(r.P<bool>("m_isEngLockedByMe"));
            }
        }
    }
}
