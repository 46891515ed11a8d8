using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using IxmeLin;
using SimSANs_v4_MgmtAgent;

namespace SimSANs.Tests
{
    // The agent (listening, on the sample folder) and a console connected to it with the sample
    // engine's control panel open, as a user gets them from the programs' starts.
    public sealed class Rig : IDisposable
    {
        public string RunDir = UiHost<SsAgentMainWindow>.NewAgentFolder();
        public int Port = UiHost<SsAgentMainWindow>.FreePort();
        public UiHost<SsAgentMainWindow> Agent;
        public UiHost<SsConsoleMainWindow> Console;
        public SsEngineNode Eng;
        public SsConsoleEngCtrlPanel Panel;

        public Rig(int agentBusyMs = 0)
        {
            string bat = Path.Combine(RunDir, "Start_Eng1.bat");
            File.WriteAllText(bat, File.ReadAllText(bat).Replace(" 10028", " " + Port));
            Agent = AgentTests.StartListeningAgent(RunDir, Port);
            Console = ConsoleTests.StartConsole(Port, null, agentBusyMs);
            UiHost<SsAgentMainWindow>.WaitFor(() => ConsoleTests.Engines(Console).Length == 1);
            Eng = ConsoleTests.Engines(Console)[0];
            Console.Do(() => Console.Window.ssOpenEngCtrlPanel(Eng));
            Panel = Eng.m_engCtrlPanel;
        }

        public static object Get(object o, string name)
        {
            return o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).GetValue(o);
        }

        public static void Set(object o, string name, object value)
        {
            o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).SetValue(o, value);
        }

        // a panel member read on the panel's thread
        public T P<T>(string name)
        {
            return Console.Call(() => (T)Get(Panel, name));
        }

        // clicks a panel button as a user does: on its tab
        public void Click(string button)
        {
            Console.Do(() =>
            {
                Button b = (Button)Get(Panel, button);
                for (Control c = b.Parent; c != null; c = c.Parent)
                {
                    if (c is TabPage) { ((TabControl)c.Parent).SelectedTab = (TabPage)c; }
                }
                b.PerformClick();
            });
        }

        // a user action on the panel's thread; returns the texts of the message boxes it showed,
        // closed as a user closes them
        public string Act(Action a)
        {
            bool done = false;
            string boxes = "";
            Console.Window.BeginInvoke(new Action(() => { try { a(); } finally { done = true; } }));
            UiHost<SsAgentMainWindow>.WaitFor(() =>
            {
                boxes += UiHost<Form>.CloseMessageBox();
                return done;
            }, 30000);
            return boxes;
        }

        // clicks a panel button as Click does, without waiting on a message box its handler shows
        public string Press(string button)
        {
            return Act(() => Click(button));
        }

        public void Text(string control, string text)
        {
            Console.Do(() => ((Control)Get(Panel, control)).Text = text);
        }

        public string Log
        {
            get { return P<string>("m_logMessage"); }
        }

        public bool WaitLog(string text)
        {
            return UiHost<SsAgentMainWindow>.WaitFor(() => Log.Contains(text));
        }

        // locks the engine for this console
        public void Lock()
        {
            Click("button_ECP_Lock");
            // the owner notification can come before the lock's completion
            UiHost<SsAgentMainWindow>.WaitFor(() => P<bool>("m_isEngLockedByMe") && !P<bool>("m_isLockPending"));
        }

        public void Dispose()
        {
            // closing the client sockets lets a running engine stand-in leave
            try { Agent.Click("buttonStopListen"); } catch (Exception) { }
            Console.Dispose();
            Agent.Dispose();
        }
    }
}
