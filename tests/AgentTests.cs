/*
 * Starts the management agent window in its own run folder and checks that it lists the sample
 * engine, that it opens and closes its listening port, and that it keeps serving a console when
 * its window thread is busy or when a relay splits and joins the bytes it passes on. StartAgent
 * sets the process's current directory before it builds the window. StartListeningAgent builds on
 * StartAgent by typing a port and clicking start. The last test puts Pump on both sides of a
 * loopback relay, so every byte between console and agent passes through it.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using IxmeLin;
using SimSANs_v4_Common;
using SimSANs_v4_MgmtAgent;
using Xunit;

namespace SimSANs.Tests
{
    public class AgentTests
    {
        public static UiHost<SsAgentMainWindow> StartAgent(string runDir)
        {
            // Environment.CurrentDirectory is shared by the whole process, so the window built
            // next reads and writes its files in runDir. Agents started at the same time in
            // different folders would all see whichever folder was set last.
            Environment.CurrentDirectory = runDir;
            return new UiHost<SsAgentMainWindow>(() => new SsAgentMainWindow());
        }

        public static UiHost<SsAgentMainWindow> StartListeningAgent(string runDir, int port)
        {
            UiHost<SsAgentMainWindow> agent = StartAgent(runDir);
            // The port is written into the box before the click, so listening uses this port and
            // not whatever the box held.
            agent.Do(() => ((TextBox)agent.Field("textBoxServerPort")).Text = port.ToString());
            agent.Click("buttonStartListen");
            return agent;
        }

        private static bool CanConnect(int port)
        {
            // A refused connection raises SocketException and counts as closed. The client is
            // disposed at once because only the connect matters.
            try { using (TcpClient c = new TcpClient("127.0.0.1", port)) { return true; } }
            catch (SocketException) { return false; }
        }

        [Fact]
        public void AgentListsSampleEngineAndOpensAndClosesItsPort()
        {
            string runDir = UiHost<SsAgentMainWindow>.NewAgentFolder();
            int port = UiHost<SsAgentMainWindow>.FreePort();
            // a first start: the engine folder is scanned and listed when there is no end node list yet
            File.Delete(Path.Combine(runDir, "EndNodeList"));
            using (UiHost<SsAgentMainWindow> agent = StartAgent(runDir))
            {
                // Only Eng1 is expected, so an extra or missing engine in the folder fails the
                // test.
                string[] engines = agent.Call(() => agent.Window.ssGetEngineNodeList().Nodes.Cast<SsClientNode>().Select(n => n.m_engName).ToArray());
                Assert.Equal(new[] { "Eng1" }, engines);
                // The rewritten list must hold the engine's entry, matched by its name and the 4
                // that follows it between bars.
                Assert.Contains("|Eng1|4|", File.ReadAllText(Path.Combine(runDir, "EndNodeList")));

                agent.Do(() => ((TextBox)agent.Field("textBoxServerPort")).Text = port.ToString());
                agent.Click("buttonStartListen");
                Assert.True(CanConnect(port));
                agent.Click("buttonStopListen");
                // After stop, a fresh connect must be refused, which shows that the listener
                // socket was closed and not just left unanswered.
                Assert.False(CanConnect(port));
            }
        }

        [Fact]
        public void ConsoleThatLogsInWhileTheWindowIsBusyHasItsLockAnswered()
        {
            // the window thread (a long log) stays busy for longer than the login waits to show the node
            using (Rig r = new Rig(5000))
            {
                // The check below reads the panel's own flag, so it passes only once the lock has
                // been answered.
                r.Lock();
                Assert.True(r.P<bool>("m_isEngLockedByMe"));
            }
        }

        [Fact]
        public void EngineThatLogsInWhileTheWindowIsBusyGoesOnline()
        {
            using (Rig r = new Rig())
            {
                r.Lock();
                // the launched engine logs in while the window thread can't yet replace the listed
                // engine node with it
                r.Console.Do(() => { r.Click("button_ECP_Run"); Thread.Sleep(8000); });
                Assert.True(UiHost<SsAgentMainWindow>.WaitFor(() => r.Eng.m_engineState == SsConst.ENGINE_STATE_ONLINE, 30000));
            }
        }

        // Passes a connection on as a slow link may: the last 20 bytes of what comes are held
        // until more comes or 300 ms pass, so a short session's header comes in two parts and the
        // end of one session comes with the start of the next.
        private static void Pump(Socket from, Socket to)
        {
            byte[] held = new byte[0];
            byte[] buff = new byte[1 << 20];
            try
            {
                while (true)
                {
                    // Poll takes microseconds, so 300000 is the 300 ms wait. When nothing arrives
                    // in that time, the held tail is sent on its own.
                    if (!from.Poll(300000, SelectMode.SelectRead))
                    {
                        to.Send(held);
                        held = new byte[0];
                        continue;
                    }
                    int n = from.Receive(buff);
                    // A read of zero bytes means the sender has shut down its side, and that ends
                    // the relay in this direction.
                    if (n == 0) { break; }
                    // The held tail goes first so that byte order is kept, then up to 20 bytes are
                    // held back again. For example, 5 held bytes and 30 new ones make 35: 15 are
                    // sent now and 20 are held.
                    byte[] all = held.Concat(buff.Take(n)).ToArray();
                    int keep = Math.Min(20, all.Length);
                    to.Send(all, all.Length - keep, SocketFlags.None);
                    held = all.Skip(all.Length - keep).ToArray();
                }
            }
            catch (Exception) { }
            // Socket errors are caught above, so the onward socket is closed however the loop
            // ends.
            to.Close();
        }

        [Fact]
        public void ConsoleAndAgentTalkOverALinkThatSplitsAndJoinsSessions()
        {
            string runDir = UiHost<SsAgentMainWindow>.NewAgentFolder();
            int port = UiHost<SsAgentMainWindow>.FreePort();
            // Port 0 lets the system pick a free port. The console is later pointed at that port
            // instead of at the agent.
            TcpListener link = new TcpListener(IPAddress.Loopback, 0);
            link.Start();
            new Thread(() =>
            {
                // Only one console connection is relayed. After accepting it, the relay opens a
                // matching connection to the agent and runs one pump in each direction.
                Socket console = link.AcceptSocket();
                Socket agent = new TcpClient("127.0.0.1", port).Client;
                new Thread(() => Pump(console, agent)) { IsBackground = true }.Start();
                Pump(agent, console);
            }) { IsBackground = true }.Start();
            using (UiHost<SsAgentMainWindow> agent = StartListeningAgent(runDir, port))
            using (UiHost<SsConsoleMainWindow> console = ConsoleTests.StartConsole(((IPEndPoint)link.LocalEndpoint).Port))
            {
                // Waits until the console lists the one engine reached through the relay.
                Assert.True(UiHost<SsAgentMainWindow>.WaitFor(() => ConsoleTests.Engines(console).Length == 1));
                SsEngineNode eng = ConsoleTests.Engines(console)[0];
                console.Do(() => console.Window.ssOpenEngCtrlPanel(eng));
                // The lock request and its answer both cross the relay, so the flag below turns
                // true only if the split and joined sessions were read correctly.
                console.Do(() => ((Button)Rig.Get(eng.m_engCtrlPanel, "button_ECP_Lock")).PerformClick());
                Assert.True(UiHost<SsAgentMainWindow>.WaitFor(() => console.Call(() => (bool)Rig.Get(eng.m_engCtrlPanel, "m_isEngLockedByMe"))));
            }
            link.Stop();
        }
    }
}
