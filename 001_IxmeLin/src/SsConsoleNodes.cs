using System;
using System.Collections;
using System.Drawing;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using SimSANs_v4_Common;

namespace IxmeLin
{
    public partial class SsConsoleEngCtrlPanel
    {
        /// <summary>
        /// One item of the node list or attribute list tree of the SAN nodes tab. The callers set
        /// Text themselves (mostly m_itemName + ": " + m_itemValue); the constructor only shows the
        /// item name until they do. m_foreColor keeps the colour a deselected item goes back to.
        /// </summary>
        public class SsSanNodeTreeNode : TreeNode
        {
            public string m_itemName = "";
            public string m_itemValue = "";
            public int m_treeNodeType;
            // The host or device item that owns this item, and the item it hangs under. Both are
            // SsSanNodeTreeNode items; null for the two list roots.
            public TreeNode m_entityTreeNode;
            public TreeNode m_parentTreeNode;
            public int m_sanNodeIdx;
            public int m_sanNodeEntityType;
            public int m_itemIdx;
            public Color m_foreColor;

            // Set on the host or device item only
            public bool m_isPowerOn = false;
            public string m_alias = "";
            public int m_adaptCnt = 0;
            public int m_adaptPortCnt = 0;

            public SsSanNodeTreeNode(string itemName, int treeNodeType, SsSanNodeTreeNode entityTreeNode,
                SsSanNodeTreeNode parentTreeNode, int sanNodeIdx, int sanNodeEntityType, int itemIdx)
            {
                m_itemName = itemName;
                m_treeNodeType = treeNodeType;
                m_entityTreeNode = entityTreeNode;
                m_parentTreeNode = parentTreeNode;
                m_sanNodeIdx = sanNodeIdx;
                m_sanNodeEntityType = sanNodeEntityType;
                m_itemIdx = itemIdx;
                m_foreColor = SystemColors.WindowText;
                this.Text = itemName;
            }

            public SsSanNodeTreeNode(string itemName, int treeNodeType, SsSanNodeTreeNode entityTreeNode,
                SsSanNodeTreeNode parentTreeNode, int sanNodeIdx, int sanNodeEntityType, int itemIdx, Color foreColor)
                : this(itemName, treeNodeType, entityTreeNode, parentTreeNode, sanNodeIdx, sanNodeEntityType, itemIdx)
            {
                m_foreColor = foreColor;
                this.ForeColor = foreColor;
            }
        }
    }

    /// <summary>
    /// Common part of the SAN switch list items and the port settings items. m_nodeType is one
    /// value space for both trees (switch items and port items are switched on together).
    /// </summary>
    public class SsSanSwCommonNode : TreeNode
    {
        public string m_itemName = "";
        public string m_itemValue = "";
        public int m_nodeType;
        // The switch item the item belongs to, and the item it hangs under (null at the top)
        public SsSanSwNode m_sanSwNode;
        public SsSanSwCommonNode m_parentNode;

        public SsSanSwCommonNode(string itemName, int nodeType, SsSanSwNode sanSwNode, SsSanSwCommonNode parentNode)
        {
            m_itemName = itemName;
            m_nodeType = nodeType;
            m_sanSwNode = sanSwNode;
            m_parentNode = parentNode;
            this.Text = itemName;
        }
    }

    /// <summary>
    /// An item of the switch list: the switch itself (node type 1, m_sanSwNode pointing to itself)
    /// or one of its attribute items.
    /// </summary>
    public class SsSanSwNode : SsSanSwCommonNode
    {
        public int m_sanSwIdx;

        // Set on the switch item only
        public bool m_isPowerOn = false;
        public int m_edtov = 0;
        public int m_ratov = 0;
        public int m_lcCnt = 0;
        public int m_lcPortCnt = 0;
        public string m_alias = "";

        public SsSanSwNode(string itemName, int nodeType, SsSanSwNode sanSwNode, SsSanSwNode parentNode, int sanSwIdx)
            : base(itemName, nodeType, sanSwNode, parentNode)
        {
            m_sanSwIdx = sanSwIdx;
        }
    }

    /// <summary>
    /// An item of the port settings tree of the selected switch port.
    /// </summary>
    public class SsSanSwPortNode : SsSanSwCommonNode
    {
        public SsSanSwPortNode(string itemName, int nodeType, SsSanSwNode sanSwNode, SsSanSwPortNode parentNode)
            : base(itemName, nodeType, sanSwNode, parentNode)
        {
        }
    }

    /// <summary>
    /// An item of the VSAN tree: a VSAN, its VLAN id, a switch of the VSAN with its Domain_ID, or
    /// the member ports of one line card of that switch.
    /// </summary>
    public class SsVsanNode : TreeNode
    {
        public enum VsanNodeTypes
        {
            VSAN = 1,
            VLAN = 2,
            SWITCH = 3,
            LINECARD = 4
        }

        public VsanNodeTypes m_nodeType;
        public uint m_vsanId;
        // -1 where the item is above that level
        public int m_swIdx;
        public int m_modIdx;

        public SsVsanNode(string itemText, VsanNodeTypes nodeType, uint vsanId, int swIdx, int modIdx)
        {
            m_nodeType = nodeType;
            m_vsanId = vsanId;
            m_swIdx = swIdx;
            m_modIdx = modIdx;
            this.Text = itemText;
        }
    }

    /// <summary>
    /// One frame of the trace entry list; the caller sets Text to the frame summary.
    /// </summary>
    public class SsTraceEntryNode : TreeNode
    {
        public SsTraceEntry m_entry;

        public SsTraceEntryNode(SsTraceEntry entry)
        {
            m_entry = entry;
        }
    }

    /// <summary>
    /// One decoded field of a traced frame. Offset and length locate the field in the frame
    /// buffer for the hex/ASCII highlight; the caller sets Text.
    /// </summary>
    public class SsTraceItemNode : TreeNode
    {
        public int m_itemOffset;
        public int m_itemByteLen;

        public SsTraceItemNode(int itemType, int itemOffset, int itemByteLen)
        {
            m_itemOffset = itemOffset;
            m_itemByteLen = itemByteLen;
        }
    }

    /// <summary>
    /// An item of the IO statistics tree: a host (type 1, m_index = host index, no device id) or
    /// one of its SCSI devices (type 2, m_index = device index, m_deviceId = SCSI id, parent =
    /// the host item).
    /// </summary>
    public class SsDevIoStatsNode : TreeNode
    {
        public uint m_index;
        public uint m_deviceId;
        public uint m_ioStatsNodeType;
        public SsDevIoStatsNode m_parentNode;

        public SsDevIoStatsNode(uint index, uint deviceId, uint ioStatsState, uint ioStatsNodeType, SsDevIoStatsNode parentNode)
        {
            m_index = index;
            m_deviceId = deviceId;
            m_ioStatsNodeType = ioStatsNodeType;
            m_parentNode = parentNode;
        }
    }

    /// <summary>
    /// IOPS history of one host for the XY plot, with the devices seen under it.
    /// </summary>
    public class SsXyPlotHostEntry
    {
        public int m_hostIdx;
        public ArrayList m_activeDevList = new ArrayList();    // SsXyPlotActiveDevEntry
        public ArrayList m_hostIopsList = new ArrayList();     // SsXyPlotIopsEntry

        public SsXyPlotHostEntry(int hostIdx)
        {
            m_hostIdx = hostIdx;
        }
    }

    /// <summary>
    /// IOPS history of one SCSI device of a host for the XY plot.
    /// </summary>
    public class SsXyPlotActiveDevEntry
    {
        public uint m_scsiId;
        public ArrayList m_devIopsList = new ArrayList();      // SsXyPlotIopsEntry

        public SsXyPlotActiveDevEntry(uint scsiId)
        {
            m_scsiId = scsiId;
        }
    }

    /// <summary>
    /// One plotted sample.
    /// </summary>
    public class SsXyPlotIopsEntry
    {
        public uint m_iops = 0;

        public SsXyPlotIopsEntry()
        {
        }
    }

    /// <summary>
    /// Small window shown while a fast commit is outstanding: the title of the command and a bar
    /// that keeps moving until the completion path calls m_terminateWorkerThread() and Dispose().
    /// The bar is moved by a worker thread, which reaches the controls through BeginInvoke only.
    /// </summary>
    public class SsProgressBar : Form
    {
        private Label m_titleLabel;
        private ProgressBar m_progressBar;
        private Thread m_workerThreadHandle = null;
        private bool m_workerThreadActive = false;

        private delegate void _stepProgressCallback();

        public SsProgressBar(string title)
        {
            MethodBase mb = MethodBase.GetCurrentMethod();

            try
            {
                m_titleLabel = new Label();
                m_progressBar = new ProgressBar();
                this.SuspendLayout();

                m_titleLabel.AutoSize = false;
                m_titleLabel.Location = new Point(12, 12);
                m_titleLabel.Size = new Size(396, 32);
                m_titleLabel.TextAlign = ContentAlignment.MiddleLeft;
                m_titleLabel.Text = title;

                m_progressBar.Location = new Point(12, 52);
                m_progressBar.Size = new Size(396, 20);
                m_progressBar.Minimum = 0;
                m_progressBar.Maximum = 100;
                m_progressBar.Step = 5;
                m_progressBar.Style = ProgressBarStyle.Continuous;

                this.ClientSize = new Size(420, 86);
                this.Controls.Add(m_titleLabel);
                this.Controls.Add(m_progressBar);
                this.FormBorderStyle = FormBorderStyle.FixedDialog;
                this.ControlBox = false;
                this.MaximizeBox = false;
                this.MinimizeBox = false;
                this.ShowInTaskbar = false;
                this.StartPosition = FormStartPosition.CenterScreen;
                this.TopMost = true;
                this.Text = "Please wait";
                this.ResumeLayout(false);

                // Until Show() creates the window handle the worker skips its updates.
                m_workerThreadActive = true;
                m_workerThreadHandle = new Thread(m_workerThread);
                m_workerThreadHandle.IsBackground = true;
                m_workerThreadHandle.Start();
            }
            catch (Exception e)
            {
                throw new Exception(mb.Name + " : " + e.Message);
            }
        }

        private void m_workerThread()
        {
            while (m_workerThreadActive)
            {
                Thread.Sleep(100);
                try
                {
                    if (m_workerThreadActive && this.IsHandleCreated && !this.IsDisposed)
                    {
                        this.BeginInvoke(new _stepProgressCallback(_stepProgress));
                    }
                }
                catch (Exception)
                {
                    // the window went away between the check and the call
                    m_workerThreadActive = false;
                }
            }
        }

        private void _stepProgress()
        {
            if (this.IsDisposed || !m_workerThreadActive)
            {
                return;
            }

            // wrap around so the bar keeps moving however long the command takes
            if (m_progressBar.Value >= m_progressBar.Maximum)
            {
                m_progressBar.Value = m_progressBar.Minimum;
            }
            else
            {
                m_progressBar.PerformStep();
            }
        }

        /// <summary>
        /// Stops the worker thread and waits for it, so no update is queued after the window is
        /// disposed.
        /// </summary>
        public void m_terminateWorkerThread()
        {
            m_workerThreadActive = false;
            if (m_workerThreadHandle != null)
            {
                m_workerThreadHandle.Join();
                m_workerThreadHandle = null;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                m_terminateWorkerThread();
            }
            base.Dispose(disposing);
        }
    }
}
