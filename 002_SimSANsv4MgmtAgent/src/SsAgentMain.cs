/*
 * Starts the agent's main window only if no other process is running the same executable file.
 * Processes with this one's process name are compared by the path of their first module, and a
 * second match stops start-up with an error box. Otherwise the message loop runs the main window
 * until it closes. Any exception that escapes start-up is shown as the failing method's name and
 * its message.
 */
using System;
using System.Windows.Forms;
using System.Diagnostics;

using SimSANs_v4_Common;

namespace SimSANs_v4_MgmtAgent
{
    static class SsAgentMain
    {
        [STAThread]
        static void Main()
        {
            try
            {
                string currProcName = Process.GetCurrentProcess().ProcessName;
                Process currProc = Process.GetCurrentProcess();
                String currProgName = currProc.Modules[0].FileName;

                Process[] processes = Process.GetProcessesByName(currProcName);
                int cntNumOfInst = 0;
                foreach (Process aProcess in processes)
                {
                    String aProgName;
                    // Reading another process's modules can throw, for example when there is no
                    // access to it. Such processes are skipped rather than counted.
                    try
                    {
                        aProgName = aProcess.Modules[0].FileName;
                    }
                    catch (Exception)
                    {
                        continue;
                    }
                    if (aProgName == currProgName)
                    {
                        cntNumOfInst++;
                    }
                }

                // The count includes this process itself, so 2 means one other copy. Copies run
                // from a different path aren't counted.
                if (cntNumOfInst >= 2)
                {
                    MessageBox.Show("An instance of program [" + currProgName +
                                      "] is already running!",
                                        "Error Starting " + currProcName,
                                            MessageBoxButtons.OK,
                                                MessageBoxIcon.Error);
                    return;
                }

                //
                // Otherwise we can go ahead and create the application
                // objects and run the message loop.
                //
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);
                Application.Run(new SsAgentMainWindow());
            }
            catch (Exception err)
            {
                MessageBox.Show(err.TargetSite.Name + " : " + err.Message);
            }
        }
    }
}
