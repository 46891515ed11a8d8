using System;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace SimSANs.Tests
{
    // Runs one program window on its own UI thread, as the program's Main does, in a run folder
    // copied from stubs/agent (the agent works in its current directory).
    public sealed class UiHost<T> : IDisposable where T : Form
    {
        public T Window;

        public static string RepoRoot()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "SimSANs.sln"))) { dir = Path.GetDirectoryName(dir); }
            return dir;
        }

        public static string NewAgentFolder()
        {
            string runDir = Path.Combine(Path.GetTempPath(), "simsans_" + Guid.NewGuid().ToString("N"));
            CopyDir(Path.Combine(RepoRoot(), "stubs", "agent"), runDir);
            // the built engine stand-in goes into the sample engine's folder, as the README's start does
            foreach (string f in new[] { "SimSANs_v4.exe", "SimSANs_v4_Common.dll" })
            {
                File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, f), Path.Combine(runDir, "SimSANs_Engines", "Eng1", f));
            }
            return runDir;
        }

        // a TCP port nothing listens on, so that test runs side by side do not meet
        public static int FreePort()
        {
            System.Net.Sockets.TcpListener l = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            l.Start();
            int port = ((System.Net.IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        public static void CopyDir(string src, string dst)
        {
            Directory.CreateDirectory(dst);
            foreach (string f in Directory.GetFiles(src)) { File.Copy(f, Path.Combine(dst, Path.GetFileName(f)), true); }
            foreach (string d in Directory.GetDirectories(src)) { CopyDir(d, Path.Combine(dst, Path.GetFileName(d))); }
        }

        // All windows share one UI thread, as the forms of one program do: mono's drawing library
        // must not be entered from two threads at once.
        private static Control s_ui;

        private static Control Ui()
        {
            lock (typeof(UiHost<Form>))
            {
                if (s_ui == null)
                {
                    ManualResetEvent ready = new ManualResetEvent(false);
                    Thread t = new Thread(() =>
                    {
                        s_ui = new Control();
                        s_ui.CreateControl();
                        ready.Set();
                        Application.Run(new ApplicationContext());
                    });
                    t.SetApartmentState(ApartmentState.STA);
                    t.IsBackground = true;
                    t.Start();
                    ready.WaitOne();
                }
                return s_ui;
            }
        }

        public UiHost(Func<T> create)
        {
            UiHost<Form>.Ui().Invoke(new Action(() =>
            {
                Window = create();
                Window.Show();
            }));
        }

        public R Call<R>(Func<R> f)
        {
            R result = default(R);
            Do(() => result = f());
            return result;
        }

        // Runs the action on the UI thread. A message box that it opens and that nothing in the
        // test closes would hold the UI thread for good: it is closed and fails the test.
        public void Do(Action a)
        {
            if (!Window.InvokeRequired)
            {
                a();
                return;
            }
            Exception error = null;
            IAsyncResult done = Window.BeginInvoke(new Action(() => { try { a(); } catch (Exception e) { error = e; } }));
            string boxes = "";
            for (int t = 0; !done.AsyncWaitHandle.WaitOne(1000); t++)
            {
                if (t == 120) { throw new TimeoutException("the UI thread does not answer"); }
                if (t % 20 == 19) { boxes += CloseMessageBox(); }
            }
            if (error != null) { throw error; }
            if (boxes != "") { throw new Exception("an unexpected message box: " + boxes); }
        }

        // the text of an open message box (with a line end), closed as a user closes it; "" when none is open
        public static string CloseMessageBox()
        {
            return (string)UiHost<Form>.Ui().Invoke(new Func<string>(() =>
            {
                foreach (Form f in Application.OpenForms)
                {
                    if (f.GetType().Name == "MessageBoxForm")
                    {
                        string text = (string)f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(f);
                        f.Close();
                        return text + "\n";
                    }
                }
                return "";
            }));
        }

        public object Field(string name)
        {
            return Call(() => typeof(T).GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).GetValue(Window));
        }

        public void Click(string buttonName)
        {
            Do(() => ((Button)typeof(T).GetField(buttonName, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Window)).PerformClick());
        }

        // Waits for a condition that the program reaches on its own threads.
        public static bool WaitFor(Func<bool> cond, int ms = 20000)
        {
            for (int t = 0; t < ms; t += 100)
            {
                if (cond()) { return true; }
                Thread.Sleep(100);
            }
            return cond();
        }

        public void Dispose()
        {
            // the program's socket threads log the end of its connections into the window: they
            // get a moment first (the agent answers a line logged into a closed window with a
            // message box, on the socket's thread, that holds its node list lock)
            Thread.Sleep(1000);
            try { Do(() => Window.Close()); } catch (Exception) { }
        }
    }
}
