/*
 * Turns the results of trace commands into form state and readable trace lines. Start and stop
 * completions set the start/stop button and m_traceTurnedOn from the returned status. A collect
 * completion parses the payload into an SsCollectTrace and queues traceCommon_loadTraceData on the
 * form's thread with BeginInvoke. That loader holds m_traceAccessLock while it formats each FC,
 * FIP or FCoE entry into a one-line summary, passes the entry to traceCommon_saveWiresharkK12 and
 * appends an SsTraceEntryNode to treeView_trace_entry. The remaining helpers each decode one Fibre
 * Channel field (SOF, CRC, EOF, R_CTL, D_ID, CS_CTL, S_ID or TYPE) from a byte range into a label.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;
using SimSANs_v4_Common;

namespace IxmeLin {
    public partial class SsConsoleEngCtrlPanel : Form {

        /// <summary>
        /// Completion handler for a trace-start command. The outcome is decided by cmnd.m_status
        /// alone, and reasonStr only feeds the failure log line.
        /// </summary>
        private void traceCommon_completeTraceStart(SsPacket cmnd, byte[] buff, int offset, int maxLen, String reasonStr)
        {
            if (cmnd.m_status == (uint)SANSW_STATUS_TYPE.SANSW_STATUS_SUCCESS)
            {
                m_writeLog("Analyzer trace is started successfully", (int)eLogDestType.LOG_BOTH);

                // The button is re-enabled explicitly after the shared control update, which
                // leaves it as the control for stopping the running trace.
                traceCommon_enableDisableControls(false, false, false);
                button_trace_startStop.Text = "Stop";
                button_trace_startStop.Enabled = true;
                button_trace_startStop.BackColor = Color.Yellow;
                // m_traceTurnedOn is set only on success, so a failed start leaves its previous
                // value unchanged.
                m_traceTurnedOn = true;
            }
            else
            {
                m_writeLog("Analyzer trace was unable to start, reasonStr: " + reasonStr, (int)eLogDestType.LOG_BOTH);
                // A failed start leaves the button text, colour and m_traceTurnedOn as they were.
                // Only the shared controls are reset, with a different flag combination from the
                // success path.
                traceCommon_enableDisableControls(false, true, true);
            }

            return;
        }

        /// <summary>
        /// Completion handler for a trace-stop command; as with start, only cmnd.m_status decides
        /// the branch.
        /// </summary>
        private void traceCommon_completeTraceStop(SsPacket cmnd, byte[] buff, int offset, int maxLen, String reasonStr)
        {
            if (cmnd.m_status == (uint)SANSW_STATUS_TYPE.SANSW_STATUS_SUCCESS)
            {
                m_writeLog("Analyzer trace is stopped successfully", (int)eLogDestType.LOG_BOTH);

                // Success puts the panel into the idle state: controls set with (false, true,
                // false), the button labelled Start and m_traceTurnedOn cleared.
                traceCommon_enableDisableControls(false, true, false);
                button_trace_startStop.Text = "Start";
                button_trace_startStop.Enabled = true;
                button_trace_startStop.BackColor = Color.Yellow;
                m_traceTurnedOn = false;
            }
            else
            {
                // A failed stop treats the trace as still running, so the steps below reapply
                // exactly the control state, label, colour and flag that a successful start sets.
                m_writeLog("Analyzer trace was unable to stop, reasonStr: " + reasonStr, (int)eLogDestType.LOG_BOTH);

                traceCommon_enableDisableControls(false, false, false);
                button_trace_startStop.Text = "Stop";
                button_trace_startStop.Enabled = true;
                button_trace_startStop.BackColor = Color.Yellow;
                m_traceTurnedOn = true;
            }

            return;
        }

        /// <summary>
        /// Builds the bracketed FC4 summary appended to each tree line from two independent codes.
        /// m_taskCode names the command, and m_fc4DataFlags adds a detail after a comma. Both are
        /// matched against FC4_CMND_TYPE values, but the switches cover different sets. ELS and CT
        /// accept/reject and the FIP codes are recognised only as task codes, while INQ, RPT_LUNS
        /// and READ_CAP are recognised only as flags. Unmatched codes add nothing, so results range
        /// from "FC4()" to "FC4(FCP_CMND, INQ_STD)". An unknown task code with a known flag gives
        /// "FC4(, INQ_STD)".
        /// </summary>
        private String traceCommon_fetchFc4CmndAndFlags(SsTraceEntry traceEntry)
        {
            String tmpStr = "FC4(";

            // An unrecognised task code leaves just "FC4(" at this point, and the flag switch
            // below still runs.
            switch (traceEntry.m_taskCode)
            {
                case ((uint)FC4_CMND_TYPE.FC4_CMND_FLOGI):
                    tmpStr += "FLOGI";
                    break;
                case ((uint)FC4_CMND_TYPE.FC4_CMND_FDISC):
                    tmpStr += "FDISC";
                    break;
                case ((uint)FC4_CMND_TYPE.FC4_CMND_PLOGI):
                    tmpStr += "PLOGI";
                    break;
                case ((uint)FC4_CMND_TYPE.FC4_CMND_PRLI):
                    tmpStr += "PRLI";
                    break;
                case ((uint)FC4_CMND_TYPE.FC4_CMND_LOGO):
                    tmpStr += "LOGO";
                    break;
                case ((uint)FC4_CMND_TYPE.FC4_CMND_SCR):
                    tmpStr += "SCR";
                    break;
                case ((uint)FC4_CMND_TYPE.FC4_CMND_ELS_ACC):
                    tmpStr += "ELS_ACC";
                    break;
                case ((uint)FC4_CMND_TYPE.FC4_CMND_ELS_RJT):
                    tmpStr += "ELS_RJT";
                    break;
                case ((uint)FC4_CMND_TYPE.FC4_CMND_RFT_ID):
                    tmpStr += "RFT_ID";
                    break;
                case ((uint)FC4_CMND_TYPE.FC4_CMND_RFF_ID):
                    tmpStr += "RFF_ID";
                    break;
                case ((uint)FC4_CMND_TYPE.FC4_CMND_RSPN_ID):
                    tmpStr += "RSPN_ID";
                    break;
                case ((uint)FC4_CMND_TYPE.FC4_CMND_GPN_FT):
                    tmpStr += "GPN_FT";
                    break;
                case ((uint)FC4_CMND_TYPE.FC4_CMND_GID_FF):
                    tmpStr += "GID_FF";
                    break;
                case ((uint)FC4_CMND_TYPE.FC4_CMND_CT_ACC):
                    tmpStr += "CT_ACC";
                    break;
                case ((uint)FC4_CMND_TYPE.FC4_CMND_CT_RJT):
                    tmpStr += "CT_RJT";
                    break;
                case ((uint)FC4_CMND_TYPE.FC4_CMND_FCP_CMND):
                    tmpStr += "FCP_CMND";
                    break;
                case ((uint)FC4_CMND_TYPE.FC4_CMND_XFER_RDY):
                    tmpStr += "XFER_RDY";
                    break;
                case ((uint)FC4_CMND_TYPE.FC4_CMND_FCP_DATA):
                    tmpStr += "FCP_DATA";
                    break;
                case ((uint)FC4_CMND_TYPE.FC4_CMND_FCP_RSP):
                    tmpStr += "FCP_RSP";
                    break;
                case ((uint)FC4_CMND_TYPE.FC4_CMND_FIP_DISCOVERY_SOLICITATION):
                    tmpStr += "FIP Discovery Solicitation";
                    break;
                case ((uint)FC4_CMND_TYPE.FC4_CMND_FIP_DISCOVERY_ADVERTISEMENT):
                    tmpStr += "FIP Discovery Advertisement";
                    break;
                case ((uint)FC4_CMND_TYPE.FC4_CMND_FIP_KEEP_ALIVE):
                    tmpStr += "FIP Keep-Alive";
                    break;
                case ((uint)FC4_CMND_TYPE.FC4_CMND_FIP_CVL):
                    tmpStr += "FIP Clear Virtual Link";
                    break;
                case ((uint)FC4_CMND_TYPE.FC4_CMND_FIP_VLAN_NOTIFICATION):
                    tmpStr += "FIP VLAN Notification";
                    break;
                case ((uint)FC4_CMND_TYPE.FC4_CMND_FIP_VLAN_DISCOVERY):
                    tmpStr += "FIP VLAN Discovery";
                    break;
                default:
                    break;
            }

            // The flag is compared with the same command constants as the task code, so it is
            // shown only when it equals one of these values exactly. Any other value falls to the
            // default and adds nothing.
            switch (traceEntry.m_fc4DataFlags)
            {
                case ((uint)FC4_CMND_TYPE.FC4_CMND_FLOGI):
                    tmpStr += ", FLOGI";
                    break;
                case ((uint)FC4_CMND_TYPE.FC4_CMND_FDISC):
                    tmpStr += ", FDISC";
                    break;
                case ((uint)FC4_CMND_TYPE.FC4_CMND_PLOGI):
                    tmpStr += ", PLOGI";
                    break;
                case ((uint)FC4_CMND_TYPE.FC4_CMND_PRLI):
                    tmpStr += ", PRLI";
                    break;
                case ((uint)FC4_CMND_TYPE.FC4_CMND_LOGO):
                    tmpStr += ", LOGO";
                    break;
                case ((uint)FC4_CMND_TYPE.FC4_CMND_SCR):
                    tmpStr += ", SCR";
                    break;
                case ((uint)FC4_CMND_TYPE.FC4_CMND_RFT_ID):
                    tmpStr += ", RFT_ID";
                    break;
                case ((uint)FC4_CMND_TYPE.FC4_CMND_RFF_ID):
                    tmpStr += ", RFF_ID";
                    break;
                case ((uint)FC4_CMND_TYPE.FC4_CMND_RSPN_ID):
                    tmpStr += ", RSPN_ID";
                    break;
                case ((uint)FC4_CMND_TYPE.FC4_CMND_GPN_FT):
                    tmpStr += ", GPN_FT";
                    break;
                case ((uint)FC4_CMND_TYPE.FC4_CMND_GID_FF):
                    tmpStr += ", GID_FF";
                    break;
                case ((uint)FC4_CMND_TYPE.FC4_CMND_FCP_CMND):
                    tmpStr += ", FCP_CMND";
                    break;
                case ((uint)FC4_CMND_TYPE.FC4_CMND_XFER_RDY):
                    tmpStr += ", XFER_RDY";
                    break;
                case ((uint)FC4_CMND_TYPE.FC4_CMND_FCP_DATA):
                    tmpStr += ", FCP_DATA";
                    break;
                case ((uint)FC4_CMND_TYPE.FC4_CMND_FCP_RSP):
                    tmpStr += ", FCP_RSP";
                    break;
                case ((uint)FC4_CMND_TYPE.FC4_CMND_INQ_STD):
                    tmpStr += ", INQ_STD";
                    break;
                case ((uint)FC4_CMND_TYPE.FC4_CMND_INQ_PAGE_0):
                    tmpStr += ", INQ_PAGE_0";
                    break;
                case ((uint)FC4_CMND_TYPE.FC4_CMND_INQ_PAGE_80):
                    tmpStr += ", INQ_PAGE_80";
                    break;
                case ((uint)FC4_CMND_TYPE.FC4_CMND_INQ_PAGE_83):
                    tmpStr += ", INQ_PAGE_83";
                    break;
                case ((uint)FC4_CMND_TYPE.FC4_CMND_RPT_LUNS):
                    tmpStr += ", RPT_LUNS";
                    break;
                case ((uint)FC4_CMND_TYPE.FC4_CMND_READ_CAP):
                    tmpStr += ", READ_CAP";
                    break;
                default:
                    break;
            }

            // The closing parenthesis is always appended, even when neither switch matched.
            tmpStr += ")";

            return (tmpStr);
        }

        /// <summary>
        /// Appends one tree node per displayable entry and is queued by
        /// traceCommon_completeCollectTrace through BeginInvoke, so it runs on the form's thread.
        /// Existing nodes in treeView_trace_entry are not removed here, so nodes from successive
        /// collections accumulate.
        /// </summary>
        private void traceCommon_loadTraceData(SsCollectTrace collectTraceHdr)
        {
            SsTraceEntry traceEntry;

            // m_traceAccessLock is held for the whole loop, including each
            // traceCommon_saveWiresharkK12 call, and is released once after it. The continue
            // statements stay inside the loop, so skipped entries still reach the release.
            m_traceAccessLock.WaitOne();

            // Entries are visited in m_entries order, so tree nodes appear in the order they were
            // collected.
            for (int entryIdx = 0; entryIdx < collectTraceHdr.m_entries.Count; entryIdx++ )
            {
                String              tmpStr;
                String              entityStr;
                UInt64              curVal;
                UInt64              ns, usec, msec, sec, secRem, min, hour;
                String              timeStr;

                traceEntry = (SsTraceEntry) collectTraceHdr.m_entries[entryIdx];

                /*
                 * Get name of our entity
                 */

                entityStr = "";

                // An entity type other than the three known values leaves the prefix empty, so the
                // label is just the index triple, e.g. "(0.1.2)".
                if (traceEntry.m_entityType == (uint)eSsTraceEntityType.SS_TRACE_ENTITY_TYPE_HOST)
                {
                    entityStr += "host";
                }
                else if (traceEntry.m_entityType == (uint)eSsTraceEntityType.SS_TRACE_ENTITY_TYPE_DEV)
                {
                    entityStr += "dev";
                }
                else if (traceEntry.m_entityType == (uint)eSsTraceEntityType.SS_TRACE_ENTITY_TYPE_SW)
                {
                    entityStr += "sw";
                }

                // Prints m_entityIdx, m_adaptIdx and m_portIdx in that order, in decimal without
                // padding, e.g. "host(0.1.2)".
                entityStr += "(" + traceEntry.m_entityIdx + "." + traceEntry.m_adaptIdx + "." + traceEntry.m_portIdx + ")";

                // m_rawTimeNs is split by repeated division. Three steps of 1000 give ns, usec and
                // msec, then two steps of 60 give seconds and minutes. For 3723004005006 ns this
                // gives ns 6, usec 5, msec 4 and 3723 s, which become secRem 3, min 2 and hour 1.
                curVal = traceEntry.m_rawTimeNs;
                ns = curVal % 1000;
                curVal /= 1000;
                usec = curVal % 1000;
                curVal /= 1000;
                msec = curVal % 1000;
                curVal /= 1000;
                // From here sec serves as the running quotient, and secRem keeps the seconds
                // within the minute.
                sec = curVal;
                secRem = sec % 60;
                sec /= 60;
                min = sec % 60;
                sec /= 60;
                // Hours are not wrapped at 24, so a large timestamp simply gives a longer hour
                // field.
                hour = sec;

                // The example above prints as "01:02:03:004_005_006". D2 and D3 set minimum widths
                // only, so an hour of 100 or more prints three or more digits.
                timeStr = hour.ToString("D2") + ":" + min.ToString("D2") + ":" +
                          secRem.ToString("D2") + ":" + msec.ToString("D3") + "_" +
                          usec.ToString("D3") + "_" + ns.ToString("D3");

                // Only FC, FIP and FCoE entries are handled. Entries with any other m_proto get no
                // node and are not passed to traceCommon_saveWiresharkK12.
                if (traceEntry.m_proto == (uint)eSsTraceProtoType.SS_TRACE_PROTO_TYPE_FC)
                {
                    // Entries whose captured length is below 36 bytes are dropped without
                    // a log line or a tree node, so the tree can hold fewer nodes than the
                    // collected entry count and trace ids can show gaps. (m_traceBuff itself always
                    // holds 192 bytes.)
                    if (traceEntry.m_actualLen < 36)
                    {
                        continue;
                    }

                    // The save call comes after the length check, so entries dropped as too short
                    // are neither saved nor shown.
                    traceCommon_saveWiresharkK12(traceEntry);

                    byte[] frmHeader = new byte[24];

                    // The 24-byte frame header is copied from offset 4, so the first four bytes of
                    // the buffer (the SOF word) are skipped; frmHeader[0] is R_CTL, [1..3] D_ID,
                    // [4] CS_CTL, [5..7] S_ID, [8] TYPE, [16..17] OX_ID and [18..19] RX_ID.
                    Array.Copy(traceEntry.m_traceBuff, 4, frmHeader, 0, 24);

                    // Each line starts "[id] [time] entity", with m_traceId padded to four decimal
                    // digits, e.g. "[0042]".
                    tmpStr = "";
                    tmpStr += "[" + traceEntry.m_traceId.ToString("D4") + "] [" + timeStr + "] ";
                    tmpStr += entityStr;
                    tmpStr += " ";
                    tmpStr += "FC ";
                    // Header bytes are printed as two uppercase hex digits each. D_ID and S_ID
                    // join their bytes with dashes, e.g. D_ID(01-0A-FF), the same form
                    // traceCommon_getDidString returns. OX_ID and RX_ID join their two bytes with
                    // no separator, e.g. OX_ID(12AB).
                    tmpStr += "R_CTL(" + frmHeader[0].ToString("X2") + ") ";
                    tmpStr += "D_ID(" + frmHeader[1].ToString("X2") +
                             "-" + frmHeader[2].ToString("X2") +
                             "-" + frmHeader[3].ToString("X2") + ") ";
                     tmpStr += "S_ID(" + frmHeader[5].ToString("X2") +
                              "-" + frmHeader[6].ToString("X2") +
                              "-" + frmHeader[7].ToString("X2") + ") ";
                    tmpStr += "TYPE(" + frmHeader[8].ToString("X2") + ") ";
                    tmpStr += "OX_ID(" + frmHeader[16].ToString("X2") +
                              frmHeader[17].ToString("X2") + ") ";
                    tmpStr += "RX_ID(" + frmHeader[18].ToString("X2") +
                              frmHeader[19].ToString("X2") + ") ";
                    // The FC4 text comes from the entry's m_taskCode and m_fc4DataFlags, not from
                    // the frame bytes.
                    tmpStr += traceCommon_fetchFc4CmndAndFlags(traceEntry);

                    // SsTraceEntryNode is built around the entry itself, and only its Text is
                    // assigned here.
                    SsTraceEntryNode newNode = new SsTraceEntryNode(traceEntry);

                    newNode.Text = tmpStr;

                    treeView_trace_entry.Nodes.Add(newNode);
                }
                else if (traceEntry.m_proto == (uint)eSsTraceProtoType.SS_TRACE_PROTO_TYPE_FIP)
                {
                    // The 28-byte minimum equals what this branch copies: 18 bytes whose first
                    // twelve hold the MAC addresses shown below, then the 10-byte FIP header.
                    if (traceEntry.m_actualLen < 28)
                    {
                        continue;
                    }

                    traceCommon_saveWiresharkK12(traceEntry);

                    byte[] msgHdr = new byte[18];

                    Array.Copy(traceEntry.m_traceBuff, 0, msgHdr, 0, 18);

                    byte[] fipHdr = new byte[10];

                    Array.Copy(traceEntry.m_traceBuff, 18, fipHdr, 0, 10);

                    // The descriptor list length is big-endian in fipHdr bytes 6 and 7 (buffer
                    // offsets 24 and 25) and counts four-byte words. For example, bytes 0x00 0x07
                    // give 7, which is shown as FIPListLen[28].
                    UInt32 fipDescriptorLen = ((UInt32)fipHdr[6] << 8) +
                                              ((UInt32)fipHdr[7]);

                    tmpStr = "";
                    tmpStr += "[" + traceEntry.m_traceId.ToString("D4") + "] [" + timeStr + "] ";
                    tmpStr += entityStr;
                    tmpStr += " ";
                    tmpStr += "FIP" +
                              "  ";
                    // DA is buffer bytes 0..5 and SA is bytes 6..11, each printed as
                    // colon-separated hex; bytes 12..17 are not printed.
                    tmpStr += "DA[" + msgHdr[0].ToString("X2") + ":" +
                                      msgHdr[1].ToString("X2") + ":" +
                                      msgHdr[2].ToString("X2") + ":" +
                                      msgHdr[3].ToString("X2") + ":" +
                                      msgHdr[4].ToString("X2") + ":" +
                                      msgHdr[5].ToString("X2") + "] ";
                    tmpStr += "SA[" + msgHdr[6].ToString("X2") + ":" +
                                      msgHdr[7].ToString("X2") + ":" +
                                      msgHdr[8].ToString("X2") + ":" +
                                      msgHdr[9].ToString("X2") + ":" +
                                      msgHdr[10].ToString("X2") + ":" +
                                      msgHdr[11].ToString("X2") + "] ";
                    tmpStr += "FIPListLen[" + (fipDescriptorLen * 4) + "] ";
                     tmpStr += traceCommon_fetchFc4CmndAndFlags(traceEntry);

                    SsTraceEntryNode newNode = new SsTraceEntryNode(traceEntry);

                    newNode.Text = tmpStr;

                    treeView_trace_entry.Nodes.Add(newNode);
                }
                else if (traceEntry.m_proto == (uint)eSsTraceProtoType.SS_TRACE_PROTO_TYPE_FCOE)
                {
                    // The check admits entries of 32 bytes or more. The copies below read 64 bytes
                    // (18 plus 46) from m_traceBuff, so the buffer must be at least that long
                    // whatever m_actualLen says.
                    if (traceEntry.m_actualLen < 32)
                    {
                        continue;
                    }

                    traceCommon_saveWiresharkK12(traceEntry);

                    byte[] msgHdr = new byte[18];

                    Array.Copy(traceEntry.m_traceBuff, 0, msgHdr, 0, 18);

                    byte[] fcoeHdr = new byte[46];

                    Array.Copy(traceEntry.m_traceBuff, 18, fcoeHdr, 0, 46);

                    // FCoE lines use the same DA/SA layout as FIP lines but have no length field.
                    // The FC4 text again comes from the entry's codes.
                    tmpStr = "";
                    tmpStr += "[" + traceEntry.m_traceId.ToString("D4") + "] [" + timeStr + "] ";
                    tmpStr += entityStr;
                    tmpStr += " ";
                    tmpStr += "FCoE" + " ";
                    tmpStr += "DA[" + msgHdr[0].ToString("X2") + ":" +
                                      msgHdr[1].ToString("X2") + ":" +
                                      msgHdr[2].ToString("X2") + ":" +
                                      msgHdr[3].ToString("X2") + ":" +
                                      msgHdr[4].ToString("X2") + ":" +
                                      msgHdr[5].ToString("X2") + "] ";
                    tmpStr += "SA[" + msgHdr[6].ToString("X2") + ":" +
                                      msgHdr[7].ToString("X2") + ":" +
                                      msgHdr[8].ToString("X2") + ":" +
                                      msgHdr[9].ToString("X2") + ":" +
                                      msgHdr[10].ToString("X2") + ":" +
                                      msgHdr[11].ToString("X2") + "] ";
                     tmpStr += traceCommon_fetchFc4CmndAndFlags(traceEntry);

                    SsTraceEntryNode newNode = new SsTraceEntryNode(traceEntry);

                    newNode.Text = tmpStr;

                    treeView_trace_entry.Nodes.Add(newNode);
                }
            }

            m_traceAccessLock.ReleaseMutex();

            return;
        }

        /// <summary>
        /// Completion handler for the collect-trace command, given the response buffer. On failure
        /// it only logs. On success with a non-zero m_payloadLen it parses the data and hands it to
        /// the form's thread. A zero payload logs success and loads nothing.
        /// </summary>
        private void traceCommon_completeCollectTrace(SsPacket cmnd, byte[] buff, int offset, int maxLen, String reasonStr)
        {
            if (cmnd.m_status == (uint)SANSW_STATUS_TYPE.SANSW_STATUS_SUCCESS)
            {
                m_writeLog("Collect trace completed, payload " + cmnd.m_payloadLen, (int)eLogDestType.LOG_BOTH);
            }
            else
            {
                m_writeLog("Failed to collect trace (" + reasonStr + ")", (int)eLogDestType.LOG_BOTH);
                // Returning here means a failed collect never reaches traceCommon_loadTraceData,
                // so the tree is left as it was.
                return;
            }

            if (cmnd.m_payloadLen > 0)
            {
                SsCollectTrace getCollectTrace;

                /*
                 * Read all of the payload into a local buffer
                 */

                getCollectTrace = new SsCollectTrace();

                // Parsing starts 168 bytes past offset and is given maxLen minus the same 168 as
                // its length. What SsCollectTrace extracts from that range is decided by
                // m_getDataFromBuff.
                getCollectTrace.m_getDataFromBuff(buff, offset + 168,
                                                  maxLen - 168);

                m_writeLog("Invoke callback to load trace data", (int)eLogDestType.LOG_BOTH);

                // traceCommon_loadTraceData fits _collectTraceCallback. BeginInvoke queues it on
                // the thread that owns this form and returns at once, so the tree is filled after
                // this handler has returned.
                _collectTraceCallback       LoadTraceDataCall = new _collectTraceCallback(traceCommon_loadTraceData);
                Object[]                    ArgsArray = new Object[1];

                // The single argument is wrapped in an object array, whose element count must
                // match the callback's one parameter.
                ArgsArray[0] = (Object) getCollectTrace;

                this.BeginInvoke(LoadTraceDataCall, ArgsArray);
            }

            return;
        }

        /// <summary>
        /// Reads a four-byte SOF field at offset and names it by its third byte; the other three
        /// bytes are read only to consume the field. MemoryStream throws ArgumentException for a
        /// range that runs past buff, and ReadByte throws EndOfStreamException if size is under 4.
        /// Example: bytes xx xx 56 xx give the class 3 first-frame label.
        /// </summary>
        private String traceCommon_getSofString(byte[] buff, int offset, int size)
        {
            String                      tmpStr = "";
            MemoryStream                memStrm = new MemoryStream(buff, offset, size);
            BinaryReader                binRdr = new BinaryReader(memStrm);
            byte                        byte1, byte2, byte4;
            byte                        sofChar;

            byte1 = binRdr.ReadByte();
            byte2 = binRdr.ReadByte();
            sofChar = binRdr.ReadByte();
            byte4 = binRdr.ReadByte();

            // In this table 0x5x marks first frames and 0x3x non-first frames, with low digit 5 or
            // 6 giving class 2 or 3. 0x58 is the class F case.
            switch(sofChar)
            {
                case 0x55:
                    tmpStr = "SOFi2 : Class 2 First Frame of Sequence";
                    break;
                case 0x35:
                    tmpStr = "SOFn2 : Class 2 Non-First Frame of Sequence";
                    break;
                case 0x56:
                    tmpStr = "SOFi3 : Class 3 First Frame of Sequence";
                    break;
                case 0x36:
                    tmpStr = "SOFn3 : Class 3 Non-First Frame of Sequence";
                    break;
                case 0x58:
                    tmpStr = "SOFf  : Class F Frame of Sequence";
                    break;
                default:
                    tmpStr = "Unrecognized SOF";
                    break;
            }

            binRdr.Close();
            memStrm.Close();

            return(tmpStr);
        }

        /// <summary>
        /// Formats four bytes in buffer order as one hex number, so 12 34 AB CD becomes
        /// "0x1234ABCD". No CRC is computed or checked here.
        /// </summary>
        private String traceCommon_getCrcString(byte[] buff, int offset, int size)
        {
            String                      tmpStr = "";
            MemoryStream                memStrm = new MemoryStream(buff, offset, size);
            BinaryReader                binRdr = new BinaryReader(memStrm);
            byte                        byte1, byte2, byte3, byte4;

            byte1 = binRdr.ReadByte();
            byte2 = binRdr.ReadByte();
            byte3 = binRdr.ReadByte();
            byte4 = binRdr.ReadByte();

            tmpStr = "0x" + byte1.ToString("X2") + byte2.ToString("X2") +
                     byte3.ToString("X2") + byte4.ToString("X2");

            binRdr.Close();
            memStrm.Close();

            return(tmpStr);
        }

        /// <summary>
        /// Decodes a four-byte EOF field in two stages. The third byte is checked first for EOFt
        /// (0x75) and EOFa (0xF5). Only when it matches neither does the second byte pick EOFn
        /// (0x95) or EOFni (0x8A). The third byte takes precedence, so bytes xx 95 75 xx give EOFt,
        /// not EOFn.
        /// </summary>
        private String traceCommon_getEofString(byte[] buff, int offset, int size)
        {
            String                      tmpStr = "";
            MemoryStream                memStrm = new MemoryStream(buff, offset, size);
            BinaryReader                binRdr = new BinaryReader(memStrm);
            byte                        byte1, byte2, byte3, byte4;

            byte1 = binRdr.ReadByte();
            byte2 = binRdr.ReadByte();
            byte3 = binRdr.ReadByte();
            byte4 = binRdr.ReadByte();

            switch(byte3)
            {
                case 0x75:
                    tmpStr = "EOFt  : Normal End of Frame, Sequence Termination";
                    break;
                case 0xF5:
                    tmpStr = "EOFa  : Error End of Frame, Frame Corrupted";
                    break;
                default:
                    if (byte2 == 0x95)
                    {
                        tmpStr = "EOFn  : Normal End of Frame";
                    }
                    else if (byte2 == 0x8A)
                    {
                        tmpStr = "EOFni : Error End of Frame, Frame Invalid";
                    }
                    else
                    {
                        tmpStr = "Unrecognized EOF";
                    }
                    break;
            }

            binRdr.Close();
            memStrm.Close();

            return(tmpStr);
        }

        /// <summary>
        /// Names the first byte at offset as an R_CTL value; size must be at least 1. The high hex
        /// digit selects the group (0x0 device data, 0x2 ELS, 0x3 FC-4 link data, 0x8 BLS) and the
        /// low digit the category. Only the listed codes are named, so values such as 0x20, 0x24 or
        /// 0x83 give "Unrecognized R_CTL".
        /// </summary>
        private String traceCommon_getRctlString(byte[] buff, int offset, int size)
        {
            String                      tmpStr = "";
            MemoryStream                memStrm = new MemoryStream(buff, offset, size);
            BinaryReader                binRdr = new BinaryReader(memStrm);
            byte                        tmpByte;

            tmpByte = binRdr.ReadByte();

            switch(tmpByte)
            {
                case 0x00:
                    tmpStr = "Device Data: Uncategorized Info";
                    break;
                case 0x01:
                    tmpStr = "Device Data: Solicited Data";
                    break;
                case 0x02:
                    tmpStr = "Device Data: Unsolicited Control";
                    break;
                case 0x03:
                    tmpStr = "Device Data: Solicited Control";
                    break;
                case 0x04:
                    tmpStr = "Device Data: Unsolicited Data";
                    break;
                case 0x05:
                    tmpStr = "Device Data: Data Descriptor";
                    break;
                case 0x06:
                    tmpStr = "Device Data: Unsolicited Command";
                    break;
                case 0x07:
                    tmpStr = "Device Data: Command Status";
                    break;
                case 0x21:
                    tmpStr = "ELS: Solicited Data";
                    break;
                case 0x22:
                    tmpStr = "ELS: Request";
                    break;
                case 0x23:
                    tmpStr = "ELS: Response";
                    break;
                case 0x30:
                    tmpStr = "FC-4 Link Data: Uncategorized Info";
                    break;
                case 0x31:
                    tmpStr = "FC-4 Link Data: Solicited Data";
                    break;
                case 0x32:
                    tmpStr = "FC-4 Link Data: Unsolicited Control";
                    break;
                case 0x33:
                    tmpStr = "FC-4 Link Data: Solicited Control";
                    break;
                case 0x34:
                    tmpStr = "FC-4 Link Data: Unsolicited Data";
                    break;
                case 0x35:
                    tmpStr = "FC-4 Link Data: Data Descriptor";
                    break;
                case 0x36:
                    tmpStr = "FC-4 Link Data: Unsolicited Command";
                    break;
                case 0x37:
                    tmpStr = "FC-4 Link Data: Command Status";
                    break;
                case 0x80:
                    tmpStr = "BLS: No Operation";
                    break;
                case 0x81:
                    tmpStr = "BLS: Abort Sequence";
                    break;
                case 0x82:
                    tmpStr = "BLS: Remove Connection";
                    break;
                case 0x84:
                    tmpStr = "BLS: Basic Accept";
                    break;
                case 0x85:
                    tmpStr = "BLS: Basic Reject";
                    break;
                case 0x86:
                    tmpStr = "BLS: Dedicated Connection Preempted";
                    break;
                default:
                    tmpStr = "Unrecognized R_CTL";
                    break;
            }

            binRdr.Close();
            memStrm.Close();

            return(tmpStr);
        }

        /// <summary>
        /// Reads three bytes and joins them as dash-separated hex, e.g. 01 0A FF gives "01-0A-FF",
        /// the form traceCommon_loadTraceData uses for D_ID. size must be at least 3.
        /// </summary>
        private String traceCommon_getDidString(byte[] buff, int offset, int size)
        {
            String                      tmpStr = "";
            MemoryStream                memStrm = new MemoryStream(buff, offset, size);
            BinaryReader                binRdr = new BinaryReader(memStrm);
            byte                        byte1, byte2, byte3;

            byte1 = binRdr.ReadByte();
            byte2 = binRdr.ReadByte();
            byte3 = binRdr.ReadByte();

            tmpStr = byte1.ToString("X2") + "-" + byte2.ToString("X2") +
                     "-" + byte3.ToString("X2");

            binRdr.Close();
            memStrm.Close();

            return(tmpStr);
        }

        /// <summary>
        /// Returns the single byte at offset as "0x" plus two uppercase hex digits, e.g. 0x0C gives
        /// "0x0C".
        /// </summary>
        private String traceCommon_getCsCtlString(byte[] buff, int offset, int size)
        {
            String                      tmpStr = "";
            MemoryStream                memStrm = new MemoryStream(buff, offset, size);
            BinaryReader                binRdr = new BinaryReader(memStrm);
            byte                        tmpByte;

            tmpByte = binRdr.ReadByte();

            tmpStr = "0x" + tmpByte.ToString("X2");

            binRdr.Close();
            memStrm.Close();

            return(tmpStr);
        }

        /// <summary>
        /// Uses the same three-byte dash format as traceCommon_getDidString, applied to whatever
        /// S_ID range the caller passes.
        /// </summary>
        private String traceCommon_getSidString(byte[] buff, int offset, int size)
        {
            String                      tmpStr = "";
            MemoryStream                memStrm = new MemoryStream(buff, offset, size);
            BinaryReader                binRdr = new BinaryReader(memStrm);
            byte                        byte1, byte2, byte3;

            byte1 = binRdr.ReadByte();
            byte2 = binRdr.ReadByte();
            byte3 = binRdr.ReadByte();

            tmpStr = byte1.ToString("X2") + "-" + byte2.ToString("X2") +
                     "-" + byte3.ToString("X2");

            binRdr.Close();
            memStrm.Close();

            return(tmpStr);
        }

        /// <summary>
        /// Maps a TYPE byte to a protocol name. Only the ten listed codes are named, e.g. 0x08
        /// gives "SCSI FCP" and 0x20 gives "FC-CT"; every other value gives "Unrecognized Type".
        /// traceCommon_loadTraceData prints this same byte only as hex.
        /// </summary>
        private String traceCommon_getTypeString(byte[] buff, int offset, int size)
        {
            String                      tmpStr = "";
            MemoryStream                memStrm = new MemoryStream(buff, offset, size);
            BinaryReader                binRdr = new BinaryReader(memStrm);
            byte                        tmpByte;

            tmpByte = binRdr.ReadByte();

            switch(tmpByte)
            {
                case 0x00:
                    tmpStr = "BLS";
                    break;
                case 0x01:
                    tmpStr = "ELS";
                    break;
                case 0x05:
                    tmpStr = "IPFC";
                    break;
                case 0x08:
                    tmpStr = "SCSI FCP";
                    break;
                case 0x14:
                    tmpStr = "FC-SATA";
                    break;
                case 0x20:
                    tmpStr = "FC-CT";
                    break;
                case 0x22:
                    tmpStr = "FC-ILS";
                    break;
                case 0x25:
                    tmpStr = "FC-IFR";
                    break;
                case 0x58:
                    tmpStr = "FC-VI";
                    break;
                case 0x60:
                    tmpStr = "FC-VA";
                    break;
                default:
                    tmpStr = "Unrecognized Type";
                    break;
            }

            binRdr.Close();
            memStrm.Close();

            return(tmpStr);
        }

    }
}
