/*
 * Collects per-host and per-device I/O counters from an engine, shows rates for a selected tree
 * node and keeps a rolling IOPS chart. ioStatsIssueCollectDataCmnd sends the collect command, and
 * ioStatsCompleteCollectData parses the reply and hands it through BeginInvoke to ioStatsLoadData
 * on the form's thread. ioStatsLoadData moves the current snapshot into m_lastDevIoStatsData and
 * stores the new one. It then either rebuilds the tree or refreshes the text boxes, and finally
 * appends one chart point per host and device. Every rate is the difference between the two
 * snapshots divided by the sim time between them, so the first load measures from each host's
 * start time. The snapshots, the selected node and the chart lists are shared under
 * m_nodeAccessLock.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Reflection;
using System.Windows.Forms;

using SimSANs_v4_Common;

// for Chart
using System.Windows.Forms.DataVisualization.Charting;

namespace IxmeLin
{
    public partial class SsConsoleEngCtrlPanel : System.Windows.Forms.Form
    {
        #region xyPlot_color

        /// <summary>
        /// Appends one IOPS entry per host and per active device to the chart lists, then hands the
        /// measured values from the current snapshot to the update calls further down. The first
        /// pass runs even without a snapshot, so each load adds a fresh entry to every list. Each
        /// list is capped at 40 entries by dropping the oldest, so the chart shows at most the last
        /// 40 loads.
        /// </summary>
        private void xyPlot_loadOneTimeDataForHostAndDev()
        {
            int     i, j;
            SsXyPlotHostEntry       hostEntry;
            int                     iopEntryCnt;
            SsXyPlotIopsEntry       iopsEntry;

            SsXyPlotActiveDevEntry  adEntry;
            int                     iopEntryCntBeforeThisIter;
            int                     k;
            SsXyPlotIopsEntry       newIopsEntry;

            int                     entityIdx;

            ulong   hostReadIops;
            ulong   hostWriteIops;

            ulong   startSimTimeUs;
            ulong   currSimTimeUs;
            ulong   lastBlockCollectionEndSimTimeUs;
            ulong   simTimeDiffUs;


            SsGetDevIoStatsEntityHdr currHostIoStats;
            SsGetDevIoStatsEntityHdr lastHostIoStats;

            int                 devIdx;
            ulong   devReadIops;
            ulong   devWriteIops;
            ulong   deltaTotalReadCnt;
            ulong   deltaTotalWriteCnt;
            ulong   totalReadCntLastDev;
            ulong   totalWriteCntLastDev;
            SsGetDevIoStatsEntry            currScsiDevStats, lastScsiDevStats;

            ulong   hostIopsInOneBlock;
            ulong   devIopsInOneBlock;

            for (i = 0; i < m_xyPlotHostList.Count ; i++)
            {
                hostEntry = (SsXyPlotHostEntry) m_xyPlotHostList[i];
                // This is the host list length before this load's entry is added. Each device list
                // is padded up to this length, so a device first seen later still lines up with
                // the host's timeline.
                iopEntryCnt = hostEntry.m_hostIopsList.Count;

                iopsEntry = new SsXyPlotIopsEntry();
                hostEntry.m_hostIopsList.Add(iopsEntry);
                // Once a new entry makes the count 41, the oldest is removed, so the list slides
                // forward one load at a time.
                if( hostEntry.m_hostIopsList.Count > 40 )
                {
                    hostEntry.m_hostIopsList.RemoveAt(0);
                }

                for(j = 0; j < hostEntry.m_activeDevList.Count; j++)
                {
                    adEntry = (SsXyPlotActiveDevEntry) hostEntry.m_activeDevList[j];

                    iopEntryCntBeforeThisIter = adEntry.m_devIopsList.Count;
                    // Example: the host list held 3 entries and a device seen for the first time
                    // holds 0. Three blank entries are added here, and with the add below the
                    // device list ends at 4, matching the host's 4.
                    for (k = iopEntryCntBeforeThisIter; k < iopEntryCnt; k++)
                    {
                        newIopsEntry = new SsXyPlotIopsEntry();
                        adEntry.m_devIopsList.Add(newIopsEntry);
                    }

                    // Padding only grows a list, so a device list that is already longer than the
                    // host's count stays that way and is only logged.
                    if (adEntry.m_devIopsList.Count != iopEntryCnt)
                    {
                        m_writeLog("Mismatch iopsEntryCnt: " + adEntry.m_devIopsList.Count + "," + iopEntryCnt
                            + " for host[" + i + "] scsi("+adEntry.m_scsiId+")"
                            , 0 );
                    }

                    // This is the device's entry for the current load, added after padding so its
                    // position matches the host entry added above.
                    newIopsEntry = new SsXyPlotIopsEntry();
                    adEntry.m_devIopsList.Add(newIopsEntry);
                    if (adEntry.m_devIopsList.Count > 40)
                    {
                        adEntry.m_devIopsList.RemoveAt(0);
                    }

                }

            }

            // With no snapshot yet, only the blank entries are added and the redraw still runs.
            if( m_currDevIoStatsData != null )
            {
                for (entityIdx = 0; entityIdx < m_currDevIoStatsData.m_entities.Count; entityIdx++)
                {
                    hostReadIops = 0;
                    hostWriteIops = 0;

                    startSimTimeUs = 0;
                    currSimTimeUs = 0;
                    lastBlockCollectionEndSimTimeUs = 0;
                    simTimeDiffUs = 0;


                    currHostIoStats = (SsGetDevIoStatsEntityHdr) m_currDevIoStatsData.m_entities[entityIdx];

                    currSimTimeUs = currHostIoStats.m_currSimTimeUs;
                    startSimTimeUs = currHostIoStats.m_startSimTimeUs;
                    // This is the previous snapshot's host at the same position. Its current sim
                    // time marks the end of the last interval.
                    lastHostIoStats = ioStatsGetLastEntityData(entityIdx);
                    if (lastHostIoStats != null)
                    {
                        lastBlockCollectionEndSimTimeUs = lastHostIoStats.m_currSimTimeUs;
                    }
                    else
                    {
                        // With no earlier snapshot, the interval runs from the host's start time,
                        // and the device baselines below stay 0, so the whole run so far is
                        // measured.
                        lastBlockCollectionEndSimTimeUs = startSimTimeUs;
                    }
                    // This is a ulong subtraction, so the current sim time is expected to be at or
                    // after the earlier end time.
                    simTimeDiffUs = currSimTimeUs - lastBlockCollectionEndSimTimeUs;

                    for (devIdx = 0; devIdx < currHostIoStats.m_scsiDevs.Count; devIdx++)
                    {
                        devReadIops = 0;
                        devWriteIops = 0;

                        deltaTotalReadCnt = 0;
                        deltaTotalWriteCnt = 0;
                        totalReadCntLastDev = 0;
                        totalWriteCntLastDev = 0;

                        currScsiDevStats = (SsGetDevIoStatsEntry)currHostIoStats.m_scsiDevs[devIdx];
                        totalReadCntLastDev = currScsiDevStats.m_totalReadCnt;
                        totalWriteCntLastDev = currScsiDevStats.m_totalWriteCnt;

                        deltaTotalReadCnt = 0;
                        deltaTotalReadCnt = 0;

                        // The earlier device is matched by its m_index, not by list position. With
                        // no match the baseline stays 0 and the whole cumulative count is taken as
                        // this interval's.
                        lastScsiDevStats = ioStatsGetLastDeviceData(entityIdx, (int)currScsiDevStats.m_index );
                        if (lastScsiDevStats != null)
                        {
                            deltaTotalReadCnt = lastScsiDevStats.m_totalReadCnt;
                            deltaTotalWriteCnt = lastScsiDevStats.m_totalWriteCnt;
                        }

                        deltaTotalReadCnt = totalReadCntLastDev - deltaTotalReadCnt;
                        deltaTotalWriteCnt = totalWriteCntLastDev - deltaTotalWriteCnt;

                        // The host sums the count differences of its devices, not their rates. The
                        // host rate is computed once from this sum after the loop.
                        hostReadIops += deltaTotalReadCnt;
                        hostWriteIops += deltaTotalWriteCnt;

                        devIopsInOneBlock = 0;
                        if (simTimeDiffUs > 0)
                        {
                            // This turns a microsecond interval into a per-second rate. Example:
                            // 500 reads and 250 writes over 250000 us give 750 * 1000000 / 250000
                            // = 3000. A zero interval skips the update call.
                            devIopsInOneBlock = ((deltaTotalReadCnt + deltaTotalWriteCnt)
                                                    * 1000 * 1000) / simTimeDiffUs;
                            xyPlot_updateScsiDevIopsEntry(entityIdx, currScsiDevStats.m_deviceId, (uint)devIopsInOneBlock);
                        }

                    }

                    hostIopsInOneBlock = 0;
                    if (simTimeDiffUs > 0)
                    {
                        // This is the same formula over the summed counts of all the host's
                        // devices. Example: devices with 300 and 450 ops over 250000 us give 750 *
                        // 1000000 / 250000 = 3000.
                        hostIopsInOneBlock = ((hostReadIops + hostWriteIops) * 1000 * 1000) / simTimeDiffUs;
                        xyPlot_updateHostIopsEntry(entityIdx, (uint)hostIopsInOneBlock);
                    }

                }
            }

            // Shows the newly added entries for whichever node is currently selected.
            xyPlot_redrawIopsByNodeSelected();
        }

        /// <summary>
        /// Plots into series 0 the device list of the host whose m_hostIdx matches and whose device
        /// has the given m_scsiId. There is one point per load, with x starting at 1. It returns at
        /// the first matching host whether or not the device is found, and with no match the chart
        /// is left untouched.
        /// </summary>
        private void xyPlot_redrawScsiDevIops(int hostIdx, uint scsiId)
        {
            int     i, j;
            SsXyPlotIopsEntry       iopsEntry;

            for (i = 0; i < m_xyPlotHostList.Count; i++)
            {
                SsXyPlotHostEntry hostEntry = (SsXyPlotHostEntry) m_xyPlotHostList[i];
                if (hostEntry.m_hostIdx == hostIdx)
                {
                    for (j = 0; j < hostEntry.m_activeDevList.Count; j++)
                    {
                        SsXyPlotActiveDevEntry adEntry = (SsXyPlotActiveDevEntry) hostEntry.m_activeDevList[j];
                        if (adEntry.m_scsiId == scsiId)
                        {
                            chart1.Series[0].Points.Clear();
                            j = 0;
                            for (j = 0; j < adEntry.m_devIopsList.Count; j++)
                            {
                                iopsEntry = (SsXyPlotIopsEntry)adEntry.m_devIopsList[j];
                                // x runs from 1 to the count, and the oldest entries are removed
                                // from the front, so the newest load sits at the right end.
                                chart1.Series[0].Points.AddXY(j+1, iopsEntry.m_iops);
                            }

                            chart1.ResetAutoValues();
                            // After the loop j equals the number of points. The x-axis maximum is
                            // only raised here, never lowered.
                            if( chart1.ChartAreas["ChartArea1"].AxisX.Maximum < j )
                            {
                                chart1.ChartAreas["ChartArea1"].AxisX.Maximum = j;
                            }
                            chart1.Invalidate();

                            return;
                        }
                    }

                    // A matching host without the device ends the search without redrawing.
                    return;
                }
            }
        }

        /// <summary>
        /// Plots into series 0 the host list of the first entry whose m_hostIdx matches, with x
        /// starting at 1. Nothing changes when no host matches.
        /// </summary>
        private void xyPlot_redrawHostIops(int hostIdx)
        {
            int     i;
            SsXyPlotIopsEntry       iopsEntry;
            for (i = 0; i < m_xyPlotHostList.Count; i++)
            {
                SsXyPlotHostEntry hostEntry = (SsXyPlotHostEntry) m_xyPlotHostList[i];
                if (hostEntry.m_hostIdx == hostIdx)
                {
                    chart1.Series[0].Points.Clear();
                    i = 0;
                    for (i = 0; i < hostEntry.m_hostIopsList.Count; i++)
                    {
                        iopsEntry = (SsXyPlotIopsEntry)hostEntry.m_hostIopsList[i];
                        chart1.Series[0].Points.AddXY(i+1, iopsEntry.m_iops);
                    }

                    chart1.ResetAutoValues();
                    // i now holds the point count, and as in the device redraw the axis maximum
                    // only grows.
                    if (chart1.ChartAreas["ChartArea1"].AxisX.Maximum < i)
                    {
                        chart1.ChartAreas["ChartArea1"].AxisX.Maximum = i;
                    }
                    chart1.Invalidate();

                    return;
                }
            }
        }

        
        /// <summary>
        /// Sets the chart title and plots the list for the selected tree node. Type 1 is treated as
        /// a host keyed by its m_index. Type 2 is treated as a device whose host comes from its
        /// parent node and whose list is found by m_deviceId. A device node without a type-1
        /// parent, or any other type, leaves the title and points as they were. With no selection
        /// only the title changes.
        /// </summary>
        private void xyPlot_redrawIopsByNodeSelected()
        {
            int     hostIdx;
            uint    scsiId;
            SsDevIoStatsNode hostNode;

            if (m_selectedDevIoStatsNode != null)
            {
                if (m_selectedDevIoStatsNode.m_ioStatsNodeType == 1)
                {
                    hostIdx = (int)m_selectedDevIoStatsNode.m_index;
                    chart1.Titles["Title1"].Text = "IOPS for host[" + hostIdx + "]";
                    xyPlot_redrawHostIops(hostIdx);
                }
                else if (m_selectedDevIoStatsNode.m_ioStatsNodeType == 2)
                {
                    hostNode = m_selectedDevIoStatsNode.m_parentNode;
                    if (hostNode != null &&
                        hostNode.m_ioStatsNodeType == 1 )
                    {
                        hostIdx = (int)hostNode.m_index;
                        scsiId = m_selectedDevIoStatsNode.m_deviceId;
                        chart1.Titles["Title1"].Text
                            = "IOPS for host[" + hostIdx + "] scsi device(" + scsiId + ")";
                        xyPlot_redrawScsiDevIops(hostIdx, scsiId);
                    }
                }
            }
            else
            {
                chart1.Titles["Title1"].Text = "IOPS (???)";
            }
        }

        /// <summary>
        /// Only hides the plot panel; the lists still get an entry on every load.
        /// </summary>
        private void button_node_closeXyPlot_Click(object sender, System.EventArgs e)
        {
            panel_node_xyPlot.Visible = false;
        }

        #endregion

        /// <summary>
        /// Shows the plot panel; the chart itself is filled on each load or node selection.
        /// </summary>
        private void button_node_ioStats_openXyPlot_Click(object sender, System.EventArgs e)
        {
            if( panel_node_xyPlot.Visible == false )
            {
                panel_node_xyPlot.Visible = true;
            }

        }

        /// <summary>
        /// Completion handler for the collect command. For manual loads it re-enables the load
        /// button. It logs a failed status and stops, or otherwise parses the payload and queues
        /// ioStatsLoadData on the form's thread. A successful reply with an empty payload is logged
        /// but loads nothing.
        /// </summary>
        private void ioStatsCompleteCollectData(
              SsPacket  cmnd
            , byte[]    buff
            , int       offset
            , int       maxLen
            , string    reasonStr
        )
        {
            // The button disabled when the command was issued is re-enabled here only for manual
            // loads.
            if (m_isIoStatsAutoRefreshOn == false)
            {
                button_node_ioStats_load.Enabled = true;
            }

            // A non-zero status ends here, before any buffer is read, and the earlier snapshots
            // stay in place.
            if (cmnd.m_status != 0)
            {
                m_writeLog("Failed to collect ioStats ("
                            + reasonStr + ")"
                            , 0);
                return;
            }
            else
            {
                m_writeLog("Collect ioStats completed, payload "
                            + cmnd.m_payloadLen
                            , 0);
            }

            if (cmnd.m_payloadLen > 0)
            {
                SsGetDevIoStatsHdr collectIoStatsHdr = new SsGetDevIoStatsHdr();
                // The payload is read from 168 bytes past offset, with the available length
                // reduced by the same amount.
                collectIoStatsHdr.m_getDataFromBuff(
                              buff
                            , offset + 168
                            , maxLen - 168
                            );

                m_writeLog("Invoke callback to load ioStats data"
                            , 0);


                // BeginInvoke queues the load on the form's thread and returns at once, so the
                // tree, text boxes and chart are changed from that thread.
                _collectIoStatsCallback callback = new _collectIoStatsCallback(this.ioStatsLoadData);
                this.BeginInvoke(callback, new object[] { collectIoStatsHdr });

            }
        }

        /// <summary>
        /// Returns true when the tree no longer fits the new snapshot. That is the case with no
        /// earlier snapshot, a different host count, a different device count for any host, or a
        /// different m_deviceId at any device position. Counters are not compared, so false only
        /// means the layout is the same. m_currDevIoStatsData must be set before the call.
        /// </summary>
        private bool ioStatsIsListRefreshNeeded()
        {
            // m_nodeAccessLock should be locked
            bool    isRefreshNeeded = false;

            int                         entityIdx;
            SsGetDevIoStatsEntityHdr    currHost, lastHost;
            int                         devIdx;
            SsGetDevIoStatsEntry        currDev, lastDev;

            if (m_lastDevIoStatsData == null)
            {
                return true;
            }

            // All counts are checked before any id is compared, so the position-by-position loop
            // below never indexes past the shorter device list.
            if (m_currDevIoStatsData.m_entities.Count != m_lastDevIoStatsData.m_entities.Count)
            {
                return true;
            }

            for (entityIdx = 0; entityIdx < m_currDevIoStatsData.m_entities.Count; entityIdx++)
            {
                currHost = (SsGetDevIoStatsEntityHdr)m_currDevIoStatsData.m_entities[entityIdx];
                lastHost = (SsGetDevIoStatsEntityHdr)m_lastDevIoStatsData.m_entities[entityIdx];

                if (currHost.m_scsiDevs.Count != lastHost.m_scsiDevs.Count)
                {
                    return true;
                }
            }

            // At this point both snapshots have the same shape, so devices are compared pairwise
            // by position.
            for (entityIdx = 0; entityIdx < m_currDevIoStatsData.m_entities.Count; entityIdx++)
            {
                currHost = (SsGetDevIoStatsEntityHdr)m_currDevIoStatsData.m_entities[entityIdx];
                lastHost = (SsGetDevIoStatsEntityHdr)m_lastDevIoStatsData.m_entities[entityIdx];
                for (devIdx = 0; devIdx < currHost.m_scsiDevs.Count; devIdx++)
                {
                    currDev = (SsGetDevIoStatsEntry)currHost.m_scsiDevs[devIdx];
                    lastDev = (SsGetDevIoStatsEntry)lastHost.m_scsiDevs[devIdx];

                    if (currDev.m_deviceId != lastDev.m_deviceId)
                    {
                        return true;
                    }
                }
            }

            return isRefreshNeeded;
        }

        /// <summary>
        /// Finds the SCSI device of a type-2 node whose WWN equals the given one, comparing both as
        /// 64-bit values made by SsConst.ssWwnToUint64. On the first match it sets devEntityIdx to
        /// the node's m_nodeIdx and tgtDevId to the device's m_osDevId, and returns true. With no
        /// node data or no match it returns false and leaves both refs unchanged.
        /// </summary>
        private bool ioStatsGetTargetDeviceIndexAndLunId(
              ref int devEntityIdx
            , ref int tgtDevId
            , byte[] tgtLunWwn
            )
        {
            //m_nodeAccessLock should be locked
            bool        isFound = false;

            ulong       tgtLunWwnUint64 = SsConst.ssWwnToUint64(tgtLunWwn);
            ulong       devWwidUint64;

            SsOneNode       devNode;
            SsOneNodeScsiDev    devNodeScsiDev;

            byte[]          wwidBuff = new byte[8];

            int             i, j;

            if (m_nodeData != null)
            {
                for (i = 0; i < m_nodeData.m_nodes.Count; i++)
                {
                    devNode = (SsOneNode)m_nodeData.m_nodes[i];
                    if (devNode.m_nodeType == 2)
                    {
                        for (j = 0; j < devNode.m_scsiDevs.Count; j++)
                        {
                            devNodeScsiDev = (SsOneNodeScsiDev)devNode.m_scsiDevs[j];

                            // Array.Copy throws if m_devWwid has fewer than 8 bytes. Longer ids
                            // are compared on their first 8 bytes only.
                            Array.Copy(devNodeScsiDev.m_devWwid, wwidBuff, 8);

                            devWwidUint64 = SsConst.ssWwnToUint64(wwidBuff);
                            if (devWwidUint64 == tgtLunWwnUint64)
                            {
                                isFound = true;
                                // The search ends at the first match, so a WWN that appears twice
                                // resolves to the earliest node in m_nodes.
                                devEntityIdx = (int)devNode.m_nodeIdx;
                                tgtDevId = (int) devNodeScsiDev.m_osDevId;
                                return isFound;
                            }
                        }
                    }
                }
            }

            return isFound;
        }

        /// <summary>
        /// Builds one host node per snapshot entity and one child per device, and registers each
        /// with xyPlot_checkAndAddHost and xyPlot_checkAndAddHostScsiDev. It only appends, so
        /// ioStatsLoadData clears the tree first through ioStatsCleanGui.
        /// </summary>
        private void ioStatsLoadTreeNodeList()
        {
            // m_nodeAccessLock should be locked
            int     entityIdx;
            int     deviceIdx;

            SsDevIoStatsNode        ioStatsEntityNode;
            SsDevIoStatsNode        ioStatsDeviceNode;
            SsGetDevIoStatsEntityHdr    currIoStatsEntity;
            SsGetDevIoStatsEntry    currIoStatsDevice;



            for (entityIdx = 0; entityIdx < m_currDevIoStatsData.m_entities.Count; entityIdx++)
            {
                currIoStatsEntity
                    = (SsGetDevIoStatsEntityHdr)m_currDevIoStatsData.m_entities[entityIdx];
                ioStatsEntityNode = new SsDevIoStatsNode(
                                              (uint)entityIdx
                                            , uint.MaxValue
                                            , (uint)1
                                            , (uint)1
                                            , null
                                            );
                ioStatsEntityNode.Text = "host[" + entityIdx + "]";
                treeView_node_ioStats.Nodes.Add(ioStatsEntityNode);

                xyPlot_checkAndAddHost(entityIdx);

                for (deviceIdx = 0; deviceIdx < currIoStatsEntity.m_scsiDevs.Count; deviceIdx++)
                {
                    currIoStatsDevice
                        = (SsGetDevIoStatsEntry)currIoStatsEntity.m_scsiDevs[deviceIdx];

                      int   scsiDevIdx = (int)currIoStatsDevice.m_index;
                      int   scsiId = (int)currIoStatsDevice.m_deviceId;

                      int   tgtDevEntityIdx = -1;
                      int   tgtDevId = -1;
                      bool  isFoundTgtDev;

                      // Looks up the device's WWN among the engine's nodes. The refs keep -1 on a
                      // miss, but only a found result is shown.
                      isFoundTgtDev = ioStatsGetTargetDeviceIndexAndLunId(ref tgtDevEntityIdx, ref tgtDevId, currIoStatsDevice.m_deviceWwn);

                    ioStatsDeviceNode = new SsDevIoStatsNode(
                                              (uint)scsiDevIdx
                                            , (uint)scsiId
                                            , (uint)1
                                            , (uint)2
                                            , ioStatsEntityNode
                                            );
                    ioStatsDeviceNode.Text = "scsi(" + scsiId + ")";
                    // Example label for a found target: scsi(3) / dev[1]_lun(0).
                    if (isFoundTgtDev != false )
                    {
                        ioStatsDeviceNode.Text += " / dev["
                                                + tgtDevEntityIdx + "]_lun("
                                                + tgtDevId + ")";
                    }

                    ioStatsEntityNode.Nodes.Add(ioStatsDeviceNode);

                    xyPlot_checkAndAddHostScsiDev(entityIdx, (uint)scsiId);
                }
            }

            // Expanding the tree shows every device without a click.
            treeView_node_ioStats.ExpandAll();
        }

        /// <summary>
        /// Returns the previous snapshot's device that has the given m_index inside the host at
        /// position entityIdx. It returns null when there is no previous snapshot, the position is
        /// out of range, or no device carries that index, and callers then use 0 as the earlier
        /// counters.
        /// </summary>
        private SsGetDevIoStatsEntry ioStatsGetLastDeviceData(int entityIdx, int deviceIdx)
        {
            SsGetDevIoStatsEntry   lastDevice = null;

            int       i;

            if (m_lastDevIoStatsData == null)
            {
                return null;
            }

            for ( i = 0; i < m_lastDevIoStatsData.m_entities.Count; i++ )
            {
                if (entityIdx == i)
                {
                    SsGetDevIoStatsEntityHdr lastEntity
                        = (SsGetDevIoStatsEntityHdr)m_lastDevIoStatsData.m_entities[i];
                    for (int j = 0; j < lastEntity.m_scsiDevs.Count; j++)
                    {
                        SsGetDevIoStatsEntry lastDev
                            = (SsGetDevIoStatsEntry)lastEntity.m_scsiDevs[j];
                        if (lastDev.m_index == deviceIdx)
                        {
                            return lastDev;
                        }
                    }

                    // Only the host at entityIdx is searched, so a miss there ends the search.
                    break;
                }
            }

            return lastDevice;
        }

        /// <summary>
        /// Returns the previous snapshot's host at position entityIdx. It returns null when there
        /// is no previous snapshot or the position is past its end, and callers then measure from
        /// the host's start time.
        /// </summary>
        private SsGetDevIoStatsEntityHdr ioStatsGetLastEntityData(int entityIdx)
        {
            SsGetDevIoStatsEntityHdr   lastEntity = null;
            int     i;

            if (m_lastDevIoStatsData == null)
            {
                return null;
            }

            for (i = 0; i < m_lastDevIoStatsData.m_entities.Count; i++)
            {
                if (entityIdx == i)
                {
                    SsGetDevIoStatsEntityHdr foundLastEnt
                        = (SsGetDevIoStatsEntityHdr)m_lastDevIoStatsData.m_entities[i];

                    return foundLastEnt;
                }
            }

            return lastEntity;
        }

        /// <summary>
        /// Fills the IOPS, throughput, response and sim time boxes for the selected node and the
        /// read, write or all choice. Over the selected device, or all of a host's devices, it sums
        /// the difference between current and previous counters and divides by the sim time between
        /// the two snapshots. Each failure is thrown and caught at the end, so the boxes stay
        /// empty.
        /// </summary>
        private void ioStatsLoadPerfData()
        {
            System.Reflection.MethodBase currMethod = System.Reflection.MethodInfo.GetCurrentMethod();
            string codePosStr = "(" + currMethod.Name + ") >> ";

            try
            {
                // The boxes are cleared first so any early exit below leaves them empty rather
                // than showing old values.
                textBox_node_ioStats_iops.Text = "";
                textBox_node_ioStats_resp.Text = "";
                textBox_node_ioStats_simtime.Text = "";
                textBox_node_ioStats_thruput.Text = "";

                if (m_currDevIoStatsData == null
                        || m_selectedDevIoStatsNode == null
                    )
                {
                    throw new Exception("null ioStats data or ioStats node not selected");
                }


                int selectedEntityIdx = -1;
                int selectedDeviceIdx = -1;

                bool isAnyDeviceIdx = false;

                // A host node selects all of its devices. A device node selects one device,
                // matched by m_index, under its parent host.
                if (m_selectedDevIoStatsNode.m_ioStatsNodeType == 1)
                {
                    selectedEntityIdx = (int)m_selectedDevIoStatsNode.m_index;
                    isAnyDeviceIdx = true;
                }
                else if (m_selectedDevIoStatsNode.m_ioStatsNodeType == 2)
                {
                    SsDevIoStatsNode hostNode = m_selectedDevIoStatsNode.m_parentNode;
                    // Without a type-1 parent the entity index stays -1, and the range check below
                    // rejects it.
                    if (hostNode != null && hostNode.m_ioStatsNodeType == 1)
                    {
                        selectedEntityIdx = (int)hostNode.m_index;
                    }
                    
                    selectedDeviceIdx = (int) m_selectedDevIoStatsNode.m_index;
                }
                else
                {
                    throw new Exception("invalid ioStates node type "
                                    + m_selectedDevIoStatsNode.m_ioStatsNodeType);
                }

                if (selectedEntityIdx < 0 || selectedEntityIdx >= m_currDevIoStatsData.m_entities.Count)
                {
                    throw new Exception("invalid entityIdx " + selectedEntityIdx);
                }

                // 0 means all I/O and is the fallback when neither read nor write is checked.
                int     ioType = 0;
                if ( radioButton_node_ioStats_readIo.Checked )
                {
                    ioType = 1;
                }
                else if (radioButton_node_ioStats_writeIo.Checked)
                {
                    ioType = 2;
                }

                ulong   totalReadCnt = 0;
                ulong   totalReadBlk = 0;
                ulong   totalReadRsp = 0;
                ulong   totalWriteCnt = 0;
                ulong   totalWriteBlk = 0;
                ulong   totalWriteRsp = 0;

                ulong   startSimTimeUs = 0;
                ulong   currSimTimeUs = 0;
                ulong   lastBlockCollectionEndSimTimeUs = 0;
                ulong   simTimeDiffUs = 0;
                
                int i;
                // Only the entity at the selected position is read, and the loop breaks right
                // after it.
                for (i = 0; i < m_currDevIoStatsData.m_entities.Count; i++) 
                {
                    if (i == selectedEntityIdx)
                    {
                        SsGetDevIoStatsEntityHdr ent
                            = (SsGetDevIoStatsEntityHdr) m_currDevIoStatsData.m_entities[i];
                        currSimTimeUs = ent.m_currSimTimeUs;
                        startSimTimeUs = ent.m_startSimTimeUs;
                        SsGetDevIoStatsEntityHdr lastEnt
                            = ioStatsGetLastEntityData(i);
                        if (lastEnt != null )
                        {
                            lastBlockCollectionEndSimTimeUs = lastEnt.m_currSimTimeUs;
                        }
                        else
                        {
                            lastBlockCollectionEndSimTimeUs = startSimTimeUs;
                        }

                        for (int j = 0; j < ent.m_scsiDevs.Count; j++)
                        {
                            SsGetDevIoStatsEntry dev = (SsGetDevIoStatsEntry)ent.m_scsiDevs[j];
                            if ( isAnyDeviceIdx || dev.m_index == selectedDeviceIdx ) 
                            {
                                ulong   deltaTotalReadCnt = dev.m_totalReadCnt;
                                ulong   deltaTotalReadBlk = dev.m_totalReadBlk;
                                ulong   deltaTotalReadRsp = dev.m_totalReadRsp;
                                ulong   deltaTotalWriteCnt = dev.m_totalWriteCnt;
                                ulong   deltaTotalWriteBlk = dev.m_totalWriteBlk;
                                ulong   deltaTotalWriteRsp = dev.m_totalWriteRsp;

                                ulong   totalReadCntLastDev = 0;
                                ulong   totalReadBlkLastDev = 0;
                                ulong   totalReadRspLastDev = 0;
                                ulong   totalWriteCntLastDev = 0;
                                ulong   totalWriteBlkLastDev = 0;
                                ulong   totalWriteRspLastDev = 0;
                                SsGetDevIoStatsEntry lastDev = ioStatsGetLastDeviceData(
                                                                    i
                                                                  , (int)dev.m_index
                                                                  );
                                if (lastDev != null )
                                {
                                    totalReadCntLastDev = lastDev.m_totalReadCnt;
                                    totalReadBlkLastDev = lastDev.m_totalReadBlk;
                                    totalReadRspLastDev = lastDev.m_totalReadRsp;
                                    totalWriteCntLastDev = lastDev.m_totalWriteCnt;
                                    totalWriteBlkLastDev = lastDev.m_totalWriteBlk;
                                    totalWriteRspLastDev = lastDev.m_totalWriteRsp;
                                }

                                // Each sum adds this device's growth since the previous snapshot.
                                // With no earlier entry the whole cumulative value is added.
                                totalReadCnt += ( deltaTotalReadCnt - totalReadCntLastDev );
                                totalReadBlk += ( deltaTotalReadBlk - totalReadBlkLastDev );
                                totalReadRsp += ( deltaTotalReadRsp - totalReadRspLastDev );
                                totalWriteCnt += ( deltaTotalWriteCnt - totalWriteCntLastDev );
                                totalWriteBlk += ( deltaTotalWriteBlk - totalWriteBlkLastDev );
                                totalWriteRsp += ( deltaTotalWriteRsp - totalWriteRspLastDev );

                                // A device node matches a single m_index, so the scan stops once
                                // that device is added.
                                if (isAnyDeviceIdx == false && dev.m_index == selectedDeviceIdx)
                                {
                                    break;
                                }
                            }
                        }

                        break;
                    }
                }
                
                // Zero I/O in the interval ends here with the boxes empty, and so does a selected
                // device index that was not found.
                if ( totalReadCnt + totalWriteCnt == 0 )
                {
                    throw new Exception("io count is zero");
                }

                // The shown sim time is the current absolute time in seconds, rounded to 6 places,
                // not the interval length.
                double     calrTimeSec = ((double)currSimTimeUs) / (1000000.0);
                    calrTimeSec = Math.Round(calrTimeSec, 6);

                // This is the interval since the earlier snapshot, or since the start time when
                // there is none.
                simTimeDiffUs = currSimTimeUs - lastBlockCollectionEndSimTimeUs;

                ulong   iops = 0;
                double  thruput = 0;
                double  response = 0;
                ulong   intervalIo = 0;
                ulong   intervalBlk = 0;

                switch (ioType)
                {
                    case 0:
                        intervalIo = totalReadCnt + totalWriteCnt;
                        intervalBlk = totalReadBlk + totalWriteBlk;

                        if (simTimeDiffUs > 0)
                        {
                            // Example: 1200 ops over 400000 us give 1200 * 1000000 / 400000 = 3000
                            // IOPS, using integer division.
                            iops = (intervalIo * 1000 * 1000) / simTimeDiffUs;
                            // Blocks are counted as 512 bytes and the result is in units of
                            // 1048576 bytes per second. Example: 2048 blocks over 1000000 us give
                            // 2048 * 512 * 1000000 / (1000000 * 1048576) = 1.0.
                            thruput = ((double)( intervalBlk * 512 * 1000 * 1000 )) / ((double)(simTimeDiffUs * 1024 * 1024));
                        }

                        if (intervalIo > 0)
                        {
                            // The summed response values are divided by the op count times 1000.
                            // Example: 5000000 over 1000 ops gives 5.0.
                            response = ((double)(totalReadRsp + totalWriteRsp)) / (double)(intervalIo*1000);
                        }
                        
                        break;

                    // The read-only and write-only cases use the same formulas on one side's
                    // counters.
                    case 1:
                        intervalIo = totalReadCnt;
                        intervalBlk = totalReadBlk;
                        if (simTimeDiffUs > 0)
                        {
                            iops = (intervalIo * 1000 * 1000) / simTimeDiffUs;
                            thruput = ((double)(intervalBlk * 512 * 1000 * 1000))/ ((double)(simTimeDiffUs*1024*1024));
                        }
                        if (intervalIo > 0)
                        {
                            response = ((double)totalReadRsp) / (double)(intervalIo * 1000);
                        }

                        break;

                    case 2:
                        intervalIo = totalWriteCnt;
                        intervalBlk = totalWriteBlk;
                        if (simTimeDiffUs > 0)
                        {
                            iops = (intervalIo * 1000 * 1000) / simTimeDiffUs;
                            thruput = ((double)(intervalBlk * 512 * 1000 * 1000))/ ((double)(simTimeDiffUs*1024*1024));
                        }
                        if (intervalIo > 0)
                        {
                            response = ((double)totalWriteRsp) / (double)(intervalIo * 1000);
                        }

                        break;

                    default:
                        break;
                }
                // Response is rounded to 6 places and throughput to 3 before display.
                response = Math.Round(response, 6);
                thruput = Math.Round(thruput, 3);

                    textBox_node_ioStats_iops.Text = Convert.ToString(iops);
                    textBox_node_ioStats_thruput.Text = Convert.ToString(thruput);
                    textBox_node_ioStats_resp.Text = Convert.ToString(response);
                    textBox_node_ioStats_simtime.Text = Convert.ToString(calrTimeSec);

            }
            catch (Exception exc)
            {
                // Errors are logged only while an online engine configuration is loaded; otherwise
                // they leave no trace.
                if (m_isEngConfLoaded && m_isOfflineEngineAllConfigLoaded == false)
                {
                    m_writeLog(codePosStr + exc.Message,
                        0);
                }
            }
        }

        /// <summary>
        /// Takes a newly parsed snapshot on the form's thread. Under m_nodeAccessLock it moves the
        /// current snapshot to m_lastDevIoStatsData, so later rates are measured against the data
        /// it replaced. A layout change rebuilds the tree, which drops the selection, so the boxes
        /// stay empty until a node is picked. Otherwise the selected node's values are refreshed,
        /// and the chart lists get their entry either way.
        /// </summary>
        private void ioStatsLoadData(SsGetDevIoStatsHdr collectIoStatsHdr)
        {
            // The same mutex is taken by the load button and the tree handlers, so none of them
            // runs in between the swap and the redraw.
            m_nodeAccessLock.WaitOne();

            m_lastDevIoStatsData = m_currDevIoStatsData;
            m_currDevIoStatsData = collectIoStatsHdr;

            bool isRefreshNeeded = ioStatsIsListRefreshNeeded();

            if (isRefreshNeeded == true)
            {
                // Setting the radio buttons in ioStatsCleanGui can raise their CheckedChanged
                // handlers, which call ioStatsLoadPerfData while the old selection is still set.
                ioStatsCleanGui();
                ioStatsLoadTreeNodeList();
            }
            else
            {
                if (m_selectedDevIoStatsNode != null)
                {
                    ioStatsLoadPerfData();
                }
            }

            // This runs after the rebuild, whose calls to xyPlot_checkAndAddHost and
            // xyPlot_checkAndAddHostScsiDev come first.
            xyPlot_loadOneTimeDataForHostAndDev();

            m_nodeAccessLock.ReleaseMutex();
        }

        /// <summary>
        /// Empties the tree, resets the choice to all I/O, clears the boxes and drops the
        /// selection. It does not touch the chart or its lists.
        /// </summary>
        private void ioStatsCleanGui()
        {
            treeView_node_ioStats.Nodes.Clear();

            radioButton_node_ioStats_allIo.Checked = true;
            radioButton_node_ioStats_readIo.Checked = false;
            radioButton_node_ioStats_writeIo.Checked = false;

            textBox_node_ioStats_iops.Text = "";
            textBox_node_ioStats_resp.Text = "";
            textBox_node_ioStats_simtime.Text = "";
            textBox_node_ioStats_thruput.Text = "";

            // The selected node left the tree with it
            m_selectedDevIoStatsNode = null;
        }

        /// <summary>
        /// Sends the collect command once it has checked four things. This console must hold the
        /// engine lock, the engine state must be neither 0 nor 2, an online configuration must be
        /// loaded, and the server session must be connected. The load button is disabled first.
        /// ioStatsCompleteCollectData re-enables it for manual loads, and so does the failure path
        /// here. In manual mode a failure is rethrown, and under auto refresh it is only logged.
        /// </summary>
        private void ioStatsIssueCollectDataCmnd()
        {
            System.Reflection.MethodBase currMethod = System.Reflection.MethodInfo.GetCurrentMethod();
            string codePosStr = "(SsConsoleEngCtrlPanel." + currMethod.Name + ") >> ";

            bool isCmndQAccessed = false;

            ioStatsEnableLoadButton(false);

            try
            {
                if (m_isEngLockedByMe == false)
                {
                    throw new Exception("Engine is not locked. Please go to [Engine Control] tab and click [Lock Engine] button.");
                }

                if (m_engState == 0 || m_engState == 2)
                {
                    throw new Exception("Engine is either offline or paused. Please go to [Engine Control] tab and click [Run Engine] button.");
                }

                // An offline configuration being loaded counts as not loaded for this command.
                if( m_isEngConfLoaded == false
                    || m_isOfflineEngineAllConfigLoaded != false )
                {
                    throw new Exception("Online engine configuration is not loaded. Please go to [Engine Control] tab and click button [Load Enigne Configurations].");
                }

                if (m_engNode == null)
                {
                    throw new Exception("Engine node is null");
                }

                if (m_engNode.m_servNode == null)
                {
                    throw new Exception("Server node is null");
                }

                if (m_engNode.m_servNode.m_socketSession.Connected == false
                    || m_engNode.m_servNode.m_isConnected == false )
                {
                    throw new Exception("Server is not connected");
                }

                // Each command takes a new id from the session control; the other header values
                // are passed as they stand.
                uint    cmndId = m_engNode.m_servNode.m_sessCtrl.m_getNextCmndId();
                uint    cmndCode = 14;
                uint    qualifier = 1;
                uint    srcId = m_engNode.m_servNode.m_localConsoleClientId;
                uint    destId = m_engNode.m_engineId;
                uint    payloadType = 1;
                uint    findFirstMissing = 1;

                SsPacket    cmnd = new SsPacket(
                      cmndId
                    , cmndCode
                    , qualifier
                    , payloadType
                    , srcId
                    , destId
                    , 15
                    , findFirstMissing
                    );

                // The request carries no payload, and the length is set before m_setDataIntoBuff
                // runs.
                cmnd.m_payloadLen = 0;
                cmnd.m_setDataIntoBuff();


                // The command queue lock is held only around m_startNewCmnd, and its result is
                // handed back on release.
                isCmndQAccessed = m_engNode.m_servNode.m_sessCtrl.m_acquireCmndQueueAccessLock();

                m_engNode.m_servNode.m_sessCtrl.m_startNewCmnd(cmnd, m_engNode.m_servNode.m_socketSession);

                m_engNode.m_servNode.m_sessCtrl.m_releaseCmndQueueAccessLock(isCmndQAccessed);

            }
            catch (Exception exc)
            {
                // Release is called with the flag on every failure, including ones raised before
                // the lock was tried, while the flag is still false.
                if (m_engNode != null && m_engNode.m_servNode != null)
                {
                    m_engNode.m_servNode.m_sessCtrl.m_releaseCmndQueueAccessLock(isCmndQAccessed);
                }

                if(m_isIoStatsAutoRefreshOn == false )
                {
                    ioStatsEnableLoadButton(true);
                }

                if (m_isIoStatsAutoRefreshOn != false )
                {
                    m_writeLog(codePosStr + exc.Message, 0);
                }
                else
                {
                    // Only the message is kept, and button_node_ioStats_load_Click shows it in a
                    // message box.
                    throw new Exception(exc.Message);
                }
            }
        }

        /// <summary>
        /// The auto refresh issues the collection from the worker thread: the load button is set on
        /// the panel's own thread.
        /// </summary>
        private void ioStatsEnableLoadButton(bool isEnabled)
        {
            // BeginInvoke returns without waiting, so the button can change after this call has
            // returned.
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new _enableIoStatsLoadCallback(ioStatsEnableLoadButton), isEnabled);
            }
            else
            {
                button_node_ioStats_load.Enabled = isEnabled;
            }
        }

        /// <summary>
        /// Manual load: issues the command while holding m_nodeAccessLock, so it never overlaps
        /// ioStatsLoadData or the tree handlers. On any failure it releases the lock if held,
        /// re-enables the button, logs the message and shows it.
        /// </summary>
        private void button_node_ioStats_load_Click(object sender, System.EventArgs e)
        {
            System.Reflection.MethodBase currMethod = System.Reflection.MethodInfo.GetCurrentMethod();
            string codePosStr = "(" + currMethod.Name + ") >> ";
            bool isMutexAccessed = false;

            try
            {
                m_nodeAccessLock.WaitOne();
                // The flag records that the mutex is held, so the catch block releases it only in
                // that case.
                isMutexAccessed = true;

                ioStatsIssueCollectDataCmnd();

                m_nodeAccessLock.ReleaseMutex();
                isMutexAccessed = false;
            }
            catch (Exception exc)
            {
                if (isMutexAccessed != false)
                {
                    m_nodeAccessLock.ReleaseMutex();

                }
                button_node_ioStats_load.Enabled = true;

                m_writeLog(codePosStr + exc.Message, 0 );
                MessageBox.Show(exc.Message);
            }

        }

        private void treeView_node_ioStats_NodeMouseClick(object sender, System.Windows.Forms.TreeNodeMouseClickEventArgs e)
        {
            // Clicking the node that is already selected does nothing, so its data is not
            // reloaded. The tree's own selection can be on the node before the click (a tree
            // selects its first node when it gets the focus), so the panel's selection is compared.
            if (m_selectedDevIoStatsNode != null && m_selectedDevIoStatsNode == e.Node)
            {
                return;
            }

            // The previous node gets the tree's normal colors and a regular font back.
            if (m_selectedDevIoStatsNode != null)
            {
                m_selectedDevIoStatsNode.ForeColor = SystemColors.WindowText;
                m_selectedDevIoStatsNode.BackColor = SystemColors.Window;
                m_selectedDevIoStatsNode.NodeFont = new System.Drawing.Font("Courier New"
                    , 8.25f
                    , System.Drawing.FontStyle.Regular
                    , System.Drawing.GraphicsUnit.Point
                    , ((byte)(0)));
            }

            // The tree's own selection is moved to the clicked node, so the KeyUp handler, which
            // reads SelectedNode, starts from the same node.
            treeView_node_ioStats.SelectedNode = e.Node;

            if (e.Node == null)
            {
                return;
            }

                // Every node built in ioStatsLoadTreeNodeList is an SsDevIoStatsNode, so the cast
                // holds for this tree's nodes.
                SsDevIoStatsNode ioNode = (SsDevIoStatsNode)e.Node;

                m_selectedDevIoStatsNode = ioNode;

                // Blue on yellow in bold italic marks the selected node.
                ioNode.ForeColor = System.Drawing.Color.Blue;
                ioNode.BackColor = System.Drawing.Color.Yellow;
                ioNode.NodeFont = new System.Drawing.Font("Courier New"
                    , 8.25f
                    , System.Drawing.FontStyle.Italic | System.Drawing.FontStyle.Bold
                    , System.Drawing.GraphicsUnit.Point
                    , ((byte)(0)));

                // Values and chart are read under the same lock that ioStatsLoadData uses to swap
                // snapshots.
                m_nodeAccessLock.WaitOne();

                ioStatsLoadPerfData();
                xyPlot_redrawIopsByNodeSelected();

                m_nodeAccessLock.ReleaseMutex();
        }

        /// <summary>
        /// When any key is released, the tree's current selection becomes the selected node. Unlike
        /// the mouse handler, it does not skip a node that is already selected, so every key
        /// release reloads the values and redraws the chart.
        /// </summary>
        private void treeView_node_ioStats_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
        {

            if (treeView_node_ioStats.SelectedNode == null)
            {
                return;
            }

            if (m_selectedDevIoStatsNode != null)
            {
                m_selectedDevIoStatsNode.ForeColor = SystemColors.WindowText;
                m_selectedDevIoStatsNode.BackColor = SystemColors.Window;
                m_selectedDevIoStatsNode.NodeFont = new System.Drawing.Font("Courier New"
                    , 8.25f
                    , System.Drawing.FontStyle.Regular
                    , System.Drawing.GraphicsUnit.Point
                    , ((byte)(0)));
            }

                    SsDevIoStatsNode ioNode = (SsDevIoStatsNode)treeView_node_ioStats.SelectedNode;
                    m_selectedDevIoStatsNode = ioNode;

                    ioNode.ForeColor = System.Drawing.Color.Blue;
                    ioNode.BackColor = System.Drawing.Color.Yellow;
                    ioNode.NodeFont = new System.Drawing.Font("Courier New"
                        , 8.25f
                        , System.Drawing.FontStyle.Italic | System.Drawing.FontStyle.Bold
                        , System.Drawing.GraphicsUnit.Point
                        , ((byte)(0)));

                    m_nodeAccessLock.WaitOne();

                    ioStatsLoadPerfData();
                    xyPlot_redrawIopsByNodeSelected();

                    m_nodeAccessLock.ReleaseMutex();
        }

        /// <summary>
        /// Moving from one radio button to another raises CheckedChanged on both, so the values are
        /// computed once for each.
        /// </summary>
        private void radioButton_node_ioStats_readIo_CheckedChanged(object sender, System.EventArgs e)
        {
            ioStatsLoadPerfData();
        }

        private void radioButton_node_ioStats_writeIo_CheckedChanged(object sender, System.EventArgs e)
        {
            ioStatsLoadPerfData();
        }

        private void radioButton_node_ioStats_allIo_CheckedChanged(object sender, System.EventArgs e)
        {
            ioStatsLoadPerfData();
        }
    }
}
