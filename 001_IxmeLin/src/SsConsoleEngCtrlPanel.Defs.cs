/*
 * Maps SsConst values onto the enum and constant names the engine control panel tests against. It
 * also numbers the tree rows of the node configuration, SAN switch and trace detail views, so that
 * one int says which field a row shows. It declares the delegates for work run on the UI thread,
 * and all panel state. The constructor creates five mutexes and the port lookup arrays, builds the
 * designer controls, keeps the button colours, sets up eight line cards and the VSAN port panels,
 * and hooks Load. Load starts a one-second timer and queues the worker thread start back onto the
 * UI thread.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using SimSANs_v4_Common;

namespace IxmeLin
{
    //--------------------------------
    // Enums and constant holders used by the engine control panel.
    // Where SsConst already holds a value under another name, the member is that SsConst value.
    //--------------------------------

    /// <summary>
    /// Node kinds of SsOneNode.m_nodeType / SsSanNodeTreeNode.m_sanNodeEntityType (1 host, 2 storage).
    /// </summary>
    public static class SsDefsCompv4
    {
        /// <summary>
        /// Because this const is built from another const, its value is fixed into this assembly at
        /// compile time, so a change to SsConst.ENTITY_TYPE_HOST reaches the panel only after a
        /// rebuild.
        /// </summary>
        public const uint SS_ONE_NODE_TYPE_HOST = SsConst.ENTITY_TYPE_HOST;
        /// <summary>
        /// Holds the same SsConst value as SsNodeType.DEVICE,
        /// SAN_NODE_TYPE.SAN_NODE_TYPE_TARGET_DEV and eSsTraceEntityType.SS_TRACE_ENTITY_TYPE_DEV,
        /// so once all are cast to one type, a storage node tests equal under any of these names.
        /// </summary>
        public const uint SS_ONE_NODE_TYPE_STOR = SsConst.ENTITY_TYPE_DEV;
    }

    /// <summary>
    /// Engine states as the panel compares them with m_engState (0 offline, 1 running, 2 paused).
    /// </summary>
    public static class SsEngineInfo
    {
        /// <summary>
        /// The uint base lets a member be cast straight to the type of m_engState. A C# enum never
        /// compares with a uint without an explicit cast, as in m_engState ==
        /// (uint)ENG_STATUS.ENG_STATUS_NONE.
        /// </summary>
        public enum ENG_STATUS : uint
        {
            /// <summary>
            /// Equals ENG_STATE.STATE_DOWN and the starting value of m_engState, so a panel that
            /// has not yet heard from the engine already reads as ENG_STATUS_NONE.
            /// </summary>
            ENG_STATUS_NONE    = SsConst.ENGINE_STATE_OFFLINE,
            /// <summary>
            /// Holds the paused state value, so a test against ENG_STATUS_STOPPED is true while the
            /// engine is paused (2). No member of this enum stands for running (1).
            /// </summary>
            ENG_STATUS_STOPPED = SsConst.ENGINE_STATE_PAUSED
        }
    }

    /// <summary>
    /// A second holder for the offline value. STATE_DOWN and
    /// SsEngineInfo.ENG_STATUS.ENG_STATUS_NONE can be swapped for each other once both are cast to
    /// uint.
    /// </summary>
    public enum ENG_STATE : uint
    {
        STATE_DOWN = SsConst.ENGINE_STATE_OFFLINE
    }

    /// <summary>
    /// Outstanding-save bits of m_outstdSaveFlags, as switched on by ssSaveEngineConfig
    /// (0x1 VSAN, 0x8 SAN switch, ENG_SAVE_OUTSTD_NODE 0x10 node).
    /// </summary>
    public enum ENG_SAVE_TYPE : uint
    {
        /// <summary>
        /// A single bit, so it can be set with |= and tested with &amp; next to the 0x8 and 0x10
        /// bits without touching them. With VSAN and node saves outstanding, m_outstdSaveFlags is
        /// 0x1 | 0x10 = 0x11, and (0x11 &amp; 0x1) != 0 still reports the VSAN save.
        /// </summary>
        SAVE_VSAN_CONFIG = 0x1
    }

    /// <summary>
    /// Log severities. m_writeLog ignores the severity; every other caller passes 0.
    /// </summary>
    public static class SsApp
    {
        public static class SsAppCommon
        {
            public enum LogLevelTypes
            {
                /// <summary>
                /// Has the int value 0, which fits the int severity parameter of _writeLogCallback
                /// after a cast.
                /// </summary>
                GENERAL = 0
            }
        }
    }

    /// <summary>
    /// Like LogLevelTypes.GENERAL, this type has one member with value 0, which is also the default
    /// of any eLogDestType field or local left unset.
    /// </summary>
    public enum eLogDestType
    {
        LOG_BOTH = 0
    }

    public static class StatusType
    {
        /// <summary>
        /// A plain int constant rather than an enum member, so it can be passed or compared as an
        /// int with no cast.
        /// </summary>
        public const int ERROR = 1;
    }

    //--------------------------------
    // SsPacket slot values of the fast commit requests:
    //   new SsPacket(cmndId, PACKET_TYPE (cmndCode), PACKET_STATUS (flags), *_SUB_TYPE (connType),
    //                conClientId, engClientId, COMMND_STATUS.CMND_STATUS_NONE (timeout),
    //                COMMND_IOSTATE (cmndSrc))
    // Each member carries the value the agent expects in that slot.
    //--------------------------------
    public enum PACKET_TYPE : uint
    {
        /// <summary>
        /// Worked request for a SCSI device scan: new SsPacket(cmndId, CMND_TYPE_ENG_CONF_SCSI_DEV,
        /// PACKET_STATUS_REQUEST, CMND_SUB_TYPE_SCAN_DEV, conClientId, engClientId,
        /// CMND_STATUS_NONE, CMND_IO_STATE_TO_SERV). Each member lands in the slot that the layout
        /// above names for its holder.
        /// </summary>
        CMND_TYPE_ENG_CONF_SCSI_DEV  = SsConst.CMND_CODE_FAST_COMMIT_SCAN_SDEV,
        CMND_TYPE_ENG_CONF_LOGI_UNIT = SsConst.CMND_CODE_FAST_COMMIT_LU_ADD_NEW_LUN,
        CMND_TYPE_ENG_CONF_LUN_ATTR  = SsConst.CMND_CODE_FAST_COMMIT_LU_CHANGE_ATTR
    }

    public enum PACKET_STATUS : uint
    {
        /// <summary>
        /// The only member, so every request built from this holder carries the same flags value.
        /// </summary>
        PACKET_STATUS_REQUEST = SsConst.FLAGS_REQUEST
    }

    // The agent forwards a SCSI device scan to the engine only as console-to-engine.
    public enum CMND_ENG_CONF_SCSI_DEV_SUB_TYPE : uint
    {
        CMND_SUB_TYPE_SCAN_DEV = SsConst.CONN_TYPE_CON2ENG
    }

    // Adding a LUN and changing LUN attributes are processed by the agent first (console-to-agent).
    public enum CMND_ENG_CONF_LOGI_UNIT_SUB_TYPE : uint
    {
        CMND_SUB_TYPE_LU_ADD_NEW_LUN = SsConst.CONN_TYPE_CON2AGENT
    }

    public enum CMND_ENG_CONF_LUN_ATTR_SUB_TYPE : uint
    {
        /// <summary>
        /// Holds the same value as CMND_ENG_CONF_LOGI_UNIT_SUB_TYPE.CMND_SUB_TYPE_LU_ADD_NEW_LUN.
        /// The connType slot alone cannot tell an added LUN from a size change; only the cmndCode
        /// slot does.
        /// </summary>
        CMND_SUB_TYPE_LU_ATTR_SET_DEV_SIZE = SsConst.CONN_TYPE_CON2AGENT
    }

    // CMND_STATUS_NONE fills the timeout slot of a request, so it is the default command timeout.
    public enum COMMND_STATUS : uint
    {
        /// <summary>
        /// Holds the same SsConst.STATUS_GOOD as SANSW_STATUS_TYPE.SANSW_STATUS_SUCCESS, so a good
        /// status tests equal under either name once cast to uint.
        /// </summary>
        CMND_STATUS_SUCCEEDED = SsConst.STATUS_GOOD,
        CMND_STATUS_NONE      = SsConst.DEF_CMND_TIMEOUT
    }

    public enum COMMND_IOSTATE : uint
    {
        /// <summary>
        /// The cmndSrc slot value, which marks the engine control panel as the source of each fast
        /// commit request.
        /// </summary>
        CMND_IO_STATE_TO_SERV = SsConst.CMND_SOURCE_ENGCTRL
    }

    public enum SAN_NODE_TYPE
    {
        /// <summary>
        /// Unlike SsNodeType and the trace holders, this enum keeps the default int base. Comparing
        /// it with a uint field such as SsOneNode.m_nodeType needs a cast on one side. The values
        /// are the same host and storage constants.
        /// </summary>
        SAN_NODE_TYPE_HOST       = SsConst.ENTITY_TYPE_HOST,
        SAN_NODE_TYPE_TARGET_DEV = SsConst.ENTITY_TYPE_DEV
    }

    // Entity kinds of SsOneNode.m_nodeType and of a port's adjacent device (m_adjType).
    public enum SsNodeType : uint
    {
        NONE   = SsConst.ENTITY_TYPE_NONE,
        /// <summary>
        /// SW below carries the host entity value. A port whose m_adjType equals SsNodeType.SW
        /// therefore faces a host. A switch in a trace entry is shown by
        /// eSsTraceEntityType.SS_TRACE_ENTITY_TYPE_SW (3), a different value.
        /// </summary>
        DEVICE = SsConst.ENTITY_TYPE_DEV,
        // the server (host): its ports get the HOST symbolic names and host mx ids
        SW     = SsConst.ENTITY_TYPE_HOST
    }

    public enum SANSW_STATUS_TYPE : uint
    {
        SANSW_STATUS_SUCCESS = SsConst.STATUS_GOOD
    }

    // SsTraceEntry.m_proto
    public enum eSsTraceProtoType : uint
    {
        /// <summary>
        /// FCoE frames travel in Ethernet with ethertype 0x8906 and FIP frames with 0x8914. Only
        /// those two protocols have the Ethernet, 802.1Q, FCoE and FIP item types of the 6000 range
        /// to show; a native FC trace has no Ethernet header.
        /// </summary>
        SS_TRACE_PROTO_TYPE_FC   = SsConst.TRACE_PROTO_FC,
        SS_TRACE_PROTO_TYPE_FCOE = SsConst.TRACE_PROTO_FCOE,
        SS_TRACE_PROTO_TYPE_FIP  = SsConst.TRACE_PROTO_FIP
    }

    // SsTraceEntry.m_entityType (1 host, 2 storage, 3 switch)
    public enum eSsTraceEntityType : uint
    {
        SS_TRACE_ENTITY_TYPE_HOST = SsConst.ENTITY_TYPE_HOST,
        SS_TRACE_ENTITY_TYPE_DEV  = SsConst.ENTITY_TYPE_DEV,
        /// <summary>
        /// The only trace entity with no counterpart in SsNodeType, whose SW member holds the host
        /// value instead.
        /// </summary>
        SS_TRACE_ENTITY_TYPE_SW   = SsConst.ENTITY_TYPE_SW
    }

    // SsTraceEntry.m_taskCode / m_fc4DataFlags
    public enum FC4_CMND_TYPE : uint
    {
        /// <summary>
        /// ELS_RJT and ELS_ACC are link service replies, and CT_ACC and CT_RJT are name server
        /// replies. For these four, the code alone does not say which request they answer.
        /// </summary>
        FC4_CMND_ELS_RJT                    = SsConst.TRACE_CMND_CODE_ELS_RJT,
        FC4_CMND_ELS_ACC                    = SsConst.TRACE_CMND_CODE_ELS_ACC,
        FC4_CMND_PLOGI                      = SsConst.TRACE_CMND_CODE_PLOGI,
        /// <summary>
        /// PLOGI, FLOGI and FDISC share one login payload layout, the one whose rows are the
        /// 2100-2161 item types.
        /// </summary>
        FC4_CMND_FLOGI                      = SsConst.TRACE_CMND_CODE_FLOGI,
        FC4_CMND_LOGO                       = SsConst.TRACE_CMND_CODE_LOGO,
        FC4_CMND_PRLI                       = SsConst.TRACE_CMND_CODE_PRLI,
        FC4_CMND_FDISC                      = SsConst.TRACE_CMND_CODE_FDISC,
        FC4_CMND_SCR                        = SsConst.TRACE_CMND_CODE_SCR,
        /// <summary>
        /// RFT_ID, RFF_ID, RSPN_ID, GPN_FT and GID_FF are name server requests carried behind a CT
        /// header. They match the 3000-3033 item types.
        /// </summary>
        FC4_CMND_RFT_ID                     = SsConst.TRACE_CMND_CODE_RFT_ID,
        FC4_CMND_RFF_ID                     = SsConst.TRACE_CMND_CODE_RFF_ID,
        FC4_CMND_RSPN_ID                    = SsConst.TRACE_CMND_CODE_RSPN_ID,
        FC4_CMND_GPN_FT                     = SsConst.TRACE_CMND_CODE_GPN_FT,
        FC4_CMND_GID_FF                     = SsConst.TRACE_CMND_CODE_GID_FF,
        FC4_CMND_CT_ACC                     = SsConst.TRACE_CMND_CODE_CT_ACC,
        FC4_CMND_CT_RJT                     = SsConst.TRACE_CMND_CODE_CT_RJT,
        /// <summary>
        /// CMND, XFER_RDY, DATA and RSP are the four FCP information units of a SCSI exchange. A
        /// read runs CMND, DATA, RSP; a write runs CMND, XFER_RDY, DATA, RSP.
        /// </summary>
        FC4_CMND_FCP_CMND                   = SsConst.TRACE_CMND_CODE_FCP_CMND,
        FC4_CMND_XFER_RDY                   = SsConst.TRACE_CMND_CODE_FCP_XFER_RDY,
        FC4_CMND_FCP_DATA                   = SsConst.TRACE_CMND_CODE_FCP_DATA,
        FC4_CMND_FCP_RSP                    = SsConst.TRACE_CMND_CODE_FCP_RSP,
        /// <summary>
        /// These six share their SsConst values with the TRACE_FLAG_DATA_SCSI_* constants of the
        /// panel class, so one m_fc4DataFlags value matches both names. This value says which SCSI
        /// command the data of an FCP_DATA frame answers, since the data frame itself carries no
        /// opcode.
        /// </summary>
        FC4_CMND_INQ_STD                    = SsConst.TRACE_CMND_CODE_INQ_STD,
        FC4_CMND_INQ_PAGE_0                 = SsConst.TRACE_CMND_CODE_INQ_PAGE_0,
        FC4_CMND_INQ_PAGE_80                = SsConst.TRACE_CMND_CODE_INQ_PAGE_80,
        FC4_CMND_INQ_PAGE_83                = SsConst.TRACE_CMND_CODE_INQ_PAGE_83,
        FC4_CMND_RPT_LUNS                   = SsConst.TRACE_CMND_CODE_RPT_LUNS,
        FC4_CMND_READ_CAP                   = SsConst.TRACE_CMND_CODE_RD_CAP,
        /// <summary>
        /// The FIP_* codes go with an m_proto of FIP; CVL is Clear Virtual Links.
        /// </summary>
        FC4_CMND_FIP_DISCOVERY_SOLICITATION = SsConst.TRACE_CMND_CODE_FIP_DISC_SOL,
        FC4_CMND_FIP_DISCOVERY_ADVERTISEMENT= SsConst.TRACE_CMND_CODE_FIP_DISC_ADV,
        FC4_CMND_FIP_KEEP_ALIVE             = SsConst.TRACE_CMND_CODE_FIP_KEEP_ALIVE,
        FC4_CMND_FIP_CVL                    = SsConst.TRACE_CMND_CODE_FIP_CLR_VLINK,
        FC4_CMND_FIP_VLAN_DISCOVERY         = SsConst.TRACE_CMND_CODE_FIP_VLAN_DISC,
        FC4_CMND_FIP_VLAN_NOTIFICATION      = SsConst.TRACE_CMND_CODE_FIP_VLAN_NOTIFY
    }

    public partial class SsConsoleEngCtrlPanel : Form
    {
        //--------------------------------
        // SsSanNodeTreeNode types (node configuration tab)
        //   NL = node list tree, AL = attribute list tree, DT = display type of a node list item
        //--------------------------------
        // Node list items
        public const int SANNODE_TREENODE_TYPE_NL_NODE_LOCALNAME_ONE      = 3001;
        /// <summary>
        /// Node list values are grouped by thousands: 3001-3006 single node fields, 4000 adapters,
        /// 5001-5003 FEIB fields, 7000 IO generators, 8000 SCSI devices, 9000 clients and 9500
        /// backend. Each list _ROOT ends in 000 or 500, and its _ONE items are root + 1, e.g. 7000
        /// and 7001.
        /// </summary>
        public const int SANNODE_TREENODE_TYPE_NL_NODE_VENDOR_ONE         = 3002;
        public const int SANNODE_TREENODE_TYPE_NL_NODE_ADAPT_CNT_ONE      = 3003;
        public const int SANNODE_TREENODE_TYPE_NL_NODE_PORT_CNT_ONE       = 3004;
        public const int SANNODE_TREENODE_TYPE_NL_NODE_CPU_CNT_ONE        = 3005;
        public const int SANNODE_TREENODE_TYPE_NL_NODE_CPU_MODEL_ONE      = 3006;
        public const int SANNODE_TREENODE_TYPE_NL_NODE_ADAPTS_ROOT        = 4000;
        public const int SANNODE_TREENODE_TYPE_NL_NODE_FEIB_FCOE_ONE      = 5001;
        public const int SANNODE_TREENODE_TYPE_NL_NODE_FEIB_CPU_CNT_ONE   = 5002;
        public const int SANNODE_TREENODE_TYPE_NL_NODE_FEIB_CPU_MODEL_ONE = 5003;
        public const int SANNODE_TREENODE_TYPE_NL_NODE_IOGENS_ROOT        = 7000;
        public const int SANNODE_TREENODE_TYPE_NL_NODE_IOGEN_ONE          = 7001;
        public const int SANNODE_TREENODE_TYPE_NL_NODE_SCSI_DEVS_ROOT     = 8000;
        public const int SANNODE_TREENODE_TYPE_NL_NODE_SCSI_DEV_ONE       = 8001;
        public const int SANNODE_TREENODE_TYPE_NL_NODE_CLIENTS_ROOT       = 9000;
        public const int SANNODE_TREENODE_TYPE_NL_NODE_CLIENT_ONE         = 9001;
        public const int SANNODE_TREENODE_TYPE_NL_NODE_BACKEND_ROOT       = 9500;
        public const int SANNODE_TREENODE_TYPE_NL_NODE_BACKEND_ONE        = 9501;
        // A "zone" is the list root item of its kind.
        public const int SANNODE_TREENODE_TYPE_NL_NODE_IOGEN_ZONE    = SANNODE_TREENODE_TYPE_NL_NODE_IOGENS_ROOT;
        /// <summary>
        /// Because these are aliases, a ZONE and its ROOT are one value. A C# switch rejects two
        /// case labels with the same constant, so a switch on item type can carry only one name of
        /// each pair.
        /// </summary>
        public const int SANNODE_TREENODE_TYPE_NL_NODE_SCSI_DEV_ZONE = SANNODE_TREENODE_TYPE_NL_NODE_SCSI_DEVS_ROOT;
        public const int SANNODE_TREENODE_TYPE_NL_NODE_CLIENT_ZONE   = SANNODE_TREENODE_TYPE_NL_NODE_CLIENTS_ROOT;
        public const int SANNODE_TREENODE_TYPE_NL_NODE_BACKEND_ZONE  = SANNODE_TREENODE_TYPE_NL_NODE_BACKEND_ROOT;

        // Display types: the node list item whose attributes are shown
        public const int SANNODE_TREENODE_TYPE_DT_PORT    = 6001;
        /// <summary>
        /// The four display types reuse the _ONE item values, so the selected list item's own type
        /// is already its display type. Only DT_PORT has a value of its own, 6001, which no node
        /// list constant shares.
        /// </summary>
        public const int SANNODE_TREENODE_TYPE_DT_IOGEN   = SANNODE_TREENODE_TYPE_NL_NODE_IOGEN_ONE;
        public const int SANNODE_TREENODE_TYPE_DT_SCSIDEV = SANNODE_TREENODE_TYPE_NL_NODE_SCSI_DEV_ONE;
        public const int SANNODE_TREENODE_TYPE_DT_CLIENT  = SANNODE_TREENODE_TYPE_NL_NODE_CLIENT_ONE;
        public const int SANNODE_TREENODE_TYPE_DT_BACKEND = SANNODE_TREENODE_TYPE_NL_NODE_BACKEND_ONE;

        // Port attributes: 10000 + the SAN switch port node type of the same attribute
        public const int SANNODE_TREENODE_TYPE_AL_PORT_ROOT           = 10000;
        /// <summary>
        /// Worked mapping: 10025 - SANNODE_TREENODE_TYPE_AL_PORT_ROOT gives 25, which is
        /// SANSW_NODE_TYPE_PORT_ADJ_MXID. Likewise 10020 gives 20 (MACMTU) and 10039 gives 39
        /// (SFP). From 10040 up, the difference is a switch item (40) or lies outside the listed
        /// switch value space, so those rows have no port counterpart on the switch tab.
        /// </summary>
        public const int SANNODE_TREENODE_TYPE_AL_PORT_LINK_STS       = 10008;
        public const int SANNODE_TREENODE_TYPE_AL_PORT_DATA_RATE      = 10009;
        public const int SANNODE_TREENODE_TYPE_AL_PORT_FWWPN          = 10010;
        public const int SANNODE_TREENODE_TYPE_AL_PORT_LOCAL_MAC      = 10011;
        public const int SANNODE_TREENODE_TYPE_AL_PORT_RXBUF          = 10013;
        public const int SANNODE_TREENODE_TYPE_AL_PORT_EXCH_ALLOC     = 10014;
        public const int SANNODE_TREENODE_TYPE_AL_PORT_EXCH_FREE      = 10015;
        public const int SANNODE_TREENODE_TYPE_AL_PORT_PROTO          = 10016;
        public const int SANNODE_TREENODE_TYPE_AL_PORT_VSAN           = 10017;
        public const int SANNODE_TREENODE_TYPE_AL_PORT_VLAN           = 10018;
        public const int SANNODE_TREENODE_TYPE_AL_PORT_FRMSIZE        = 10019;
        public const int SANNODE_TREENODE_TYPE_AL_PORT_MACMTU         = 10020;
        public const int SANNODE_TREENODE_TYPE_AL_PORT_MXID           = 10024;
        public const int SANNODE_TREENODE_TYPE_AL_PORT_ADJ_MXID       = 10025;
        public const int SANNODE_TREENODE_TYPE_AL_PORT_ADJ_LOC        = 10026;
        public const int SANNODE_TREENODE_TYPE_AL_PORT_ADJ_TYPE       = 10027;
        public const int SANNODE_TREENODE_TYPE_AL_PORT_DISABLE        = 10030;
        public const int SANNODE_TREENODE_TYPE_AL_PORT_CABLE          = 10031;
        public const int SANNODE_TREENODE_TYPE_AL_PORT_DATA_RATE_CONF = 10036;
        public const int SANNODE_TREENODE_TYPE_AL_PORT_TOPO           = 10037;
        public const int SANNODE_TREENODE_TYPE_AL_PORT_TOPO_CONF      = 10038;
        public const int SANNODE_TREENODE_TYPE_AL_PORT_SFP            = 10039;
        public const int SANNODE_TREENODE_TYPE_AL_PORT_WWNN           = 10040;
        public const int SANNODE_TREENODE_TYPE_AL_PORT_WWPN           = 10042;
        public const int SANNODE_TREENODE_TYPE_AL_PORT_LEP_MAC        = 10043;
        public const int SANNODE_TREENODE_TYPE_AL_PORT_NPIV_TITLE     = 10049;
        public const int SANNODE_TREENODE_TYPE_AL_PORT_NPIV_ROOT      = 10050;
        public const int SANNODE_TREENODE_TYPE_AL_PORT_NPIV_SNS_ROOT  = 10051;
        public const int SANNODE_TREENODE_TYPE_AL_PORT_NPIV_SNS_ONE   = 10052;
        public const int SANNODE_TREENODE_TYPE_AL_PORT_NPIV_TGT_ONE   = 10053;
        public const int SANNODE_TREENODE_TYPE_AL_PORT_NPIV_TGT_LUN_ONE = 10054;
        public const int SANNODE_TREENODE_TYPE_AL_PORT_LINK_ENABLED   = 10060;
        public const int SANNODE_TREENODE_TYPE_AL_PORT_STATUS_CONF    = 10061;
        public const int SANNODE_TREENODE_TYPE_AL_PORT_DATA_RATE_CAP  = 10062;

        // Client host attributes
        public const int SANNODE_TREENODE_TYPE_AL_CLIENT_ROOT      = 40000;
        /// <summary>
        /// Client rows follow the same root-plus-one scheme within the 40000 block: initiators
        /// 41000/41001, targets 42000/42001 and LUNs 43000/43001.
        /// </summary>
        public const int SANNODE_TREENODE_TYPE_AL_CLIENT_HOSTID    = 40001;
        public const int SANNODE_TREENODE_TYPE_AL_CLIENT_INIT_ROOT = 41000;
        public const int SANNODE_TREENODE_TYPE_AL_CLIENT_INIT_ONE  = 41001;
        public const int SANNODE_TREENODE_TYPE_AL_CLIENT_TGT_ROOT  = 42000;
        public const int SANNODE_TREENODE_TYPE_AL_CLIENT_TGT_ONE   = 42001;
        public const int SANNODE_TREENODE_TYPE_AL_CLIENT_LUN_ROOT  = 43000;
        public const int SANNODE_TREENODE_TYPE_AL_CLIENT_LUN_ONE   = 43001;
        // Initiator/target device attributes
        public const int SANNODE_TREENODE_TYPE_AL_DEV_LINK_ENABLED = 44001;
        /// <summary>
        /// These differ from the port's LINK_ENABLED 10060 and STATUS_CONF 10061, so for the same
        /// two settings the value tells whether the row belongs to a port or to an initiator or
        /// target device.
        /// </summary>
        public const int SANNODE_TREENODE_TYPE_AL_DEV_STATUS_CONF  = 44002;

        // Backend storage attributes
        public const int SANNODE_TREENODE_TYPE_AL_BACKEND_ROOT     = 62000;
        /// <summary>
        /// LO, HI and DIST form one triple for sequential access (62001-62003) and one for random
        /// access (62004-62006). Each random value is the sequential one + 3, e.g. RNDHI 62005 =
        /// SEQHI 62002 + 3.
        /// </summary>
        public const int SANNODE_TREENODE_TYPE_AL_BACKEND_SEQLO    = 62001;
        public const int SANNODE_TREENODE_TYPE_AL_BACKEND_SEQHI    = 62002;
        public const int SANNODE_TREENODE_TYPE_AL_BACKEND_SEQ_DIST = 62003;
        public const int SANNODE_TREENODE_TYPE_AL_BACKEND_RNDLO    = 62004;
        public const int SANNODE_TREENODE_TYPE_AL_BACKEND_RNDHI    = 62005;
        public const int SANNODE_TREENODE_TYPE_AL_BACKEND_RND_DIST = 62006;

        // IO generator attributes
        public const int SANNODE_TREENODE_TYPE_AL_IOGEN_ROOT         = 70000;
        public const int SANNODE_TREENODE_TYPE_AL_IOGEN_STATE        = 70001;
        public const int SANNODE_TREENODE_TYPE_AL_IOGEN_DEVID        = 70002;
        public const int SANNODE_TREENODE_TYPE_AL_IOGEN_DEVWWID      = 70003;
        public const int SANNODE_TREENODE_TYPE_AL_IOGEN_ASSOC_TGTLUN = 70004;
        public const int SANNODE_TREENODE_TYPE_AL_IOGEN_OUTSTD       = 70005;
        public const int SANNODE_TREENODE_TYPE_AL_IOGEN_REQSZ        = 70006;
        public const int SANNODE_TREENODE_TYPE_AL_IOGEN_REQUNIT      = 70007;
        public const int SANNODE_TREENODE_TYPE_AL_IOGEN_RD_RATIO     = 70008;
        public const int SANNODE_TREENODE_TYPE_AL_IOGEN_SEQ_RATIO    = 70009;

        // SCSI device attributes (client host side)
        public const int SANNODE_TREENODE_TYPE_AL_SCSIDEV_ROOT       = 80000;
        /// <summary>
        /// Host-side SCSI device rows mirror the storage-side LUN rows field for field at a 1000
        /// offset. DEVID, BLKSZ, TYPE, CAP, WWID and INQSTR sit at root + 1 to root + 6 in both,
        /// e.g. CAP 80004 - 80000 = 4 = 81004 - 81000.
        /// </summary>
        public const int SANNODE_TREENODE_TYPE_AL_SCSIDEV_DEVID      = 80001;
        public const int SANNODE_TREENODE_TYPE_AL_SCSIDEV_BLKSZ      = 80002;
        public const int SANNODE_TREENODE_TYPE_AL_SCSIDEV_TYPE       = 80003;
        public const int SANNODE_TREENODE_TYPE_AL_SCSIDEV_CAP        = 80004;
        public const int SANNODE_TREENODE_TYPE_AL_SCSIDEV_WWID       = 80005;
        public const int SANNODE_TREENODE_TYPE_AL_SCSIDEV_INQSTR     = 80006;
        public const int SANNODE_TREENODE_TYPE_AL_SCSIDEV_CURR_ALIAS = 80007;
        /// <summary>
        /// The alias rows and the LUN attribute rows both begin at root + 10, leaving room after
        /// the six shared fields.
        /// </summary>
        public const int SANNODE_TREENODE_TYPE_AL_SCSIDEV_ALIAS_ROOT = 80010;
        public const int SANNODE_TREENODE_TYPE_AL_SCSIDEV_ALIAS_ONE  = 80011;

        // Logical unit attributes (storage device side)
        public const int SANNODE_TREENODE_TYPE_AL_TGTLUN_ROOT     = 81000;
        public const int SANNODE_TREENODE_TYPE_AL_TGTLUN_DEVID    = 81001;
        public const int SANNODE_TREENODE_TYPE_AL_TGTLUN_BLKSZ    = 81002;
        public const int SANNODE_TREENODE_TYPE_AL_TGTLUN_TYPE     = 81003;
        public const int SANNODE_TREENODE_TYPE_AL_TGTLUN_CAP      = 81004;
        public const int SANNODE_TREENODE_TYPE_AL_TGTLUN_WWID     = 81005;
        public const int SANNODE_TREENODE_TYPE_AL_TGTLUN_INQSTR   = 81006;
        public const int SANNODE_TREENODE_TYPE_AL_TGTLUN_ATT_ROOT = 81010;
        public const int SANNODE_TREENODE_TYPE_AL_TGTLUN_ATT_ONE  = 81011;

        //--------------------------------
        // SsSanSwCommonNode types (SAN switch tab); switch items and port items share one value
        // space (1-6, 33-35, 40, 41, 45 switch; 7-31, 36-39 port). The rest are members of the
        // panel class.
        //--------------------------------
        public const int SANSW_NODE_TYPE_PORT_MACMTU         = 20;
        public const int SANSW_NODE_TYPE_PORT_ADJ_MXID       = 25;
        public const int SANSW_NODE_TYPE_PORT_ADJ_LOC        = 26;
        public const int SANSW_NODE_TYPE_PORT_ADJ_TYPE       = 27;
        public const int SANSW_NODE_TYPE_PORT_LOC            = 29;
        public const int SANSW_NODE_TYPE_PORT_DISABLE        = 30;
        public const int SANSW_NODE_TYPE_PORT_CABLE          = 31;
        /// <summary>
        /// Switch item values are mixed in with the port runs: 25-31 are port, 33-35 switch, 36-39
        /// port again, and 41 and 45 switch. A single range test such as 7 &lt;= type &lt;= 39
        /// cannot separate ports from switches, so the listed sets have to be checked.
        /// </summary>
        public const int SANSW_NODE_TYPE_SW_MOD_CPU_CNT      = 33;
        public const int SANSW_NODE_TYPE_SW_VENDOR           = 34;
        public const int SANSW_NODE_TYPE_SW_ADDR_BASE        = 35;
        public const int SANSW_NODE_TYPE_PORT_DATA_RATE_CONF = 36;
        public const int SANSW_NODE_TYPE_PORT_TOPO           = 37;
        public const int SANSW_NODE_TYPE_PORT_TOPO_CONF      = 38;
        public const int SANSW_NODE_TYPE_PORT_SFP            = 39;
        public const int SANSW_NODE_TYPE_SW_FCF_MAC          = 41;
        public const int SANSW_NODE_TYPE_SW_FCOE_LC          = 45;

        //--------------------------------
        // Trace: FC4 data decoding (SCSI SPC field values and data lengths)
        //--------------------------------
        // SsTraceEntry.m_fc4DataFlags
        public const uint TRACE_FLAG_DATA_SCSI_INQUIRY_STD    = SsConst.TRACE_CMND_CODE_INQ_STD;
        /// <summary>
        /// Each flag equals the FC4_CMND_TYPE member for the same SCSI command, so either name can
        /// be compared with m_fc4DataFlags.
        /// </summary>
        public const uint TRACE_FLAG_DATA_SCSI_INQUIRY_VPD_0  = SsConst.TRACE_CMND_CODE_INQ_PAGE_0;
        public const uint TRACE_FLAG_DATA_SCSI_INQUIRY_VPD_80 = SsConst.TRACE_CMND_CODE_INQ_PAGE_80;
        public const uint TRACE_FLAG_DATA_SCSI_INQUIRY_VPD_83 = SsConst.TRACE_CMND_CODE_INQ_PAGE_83;
        public const uint TRACE_FLAG_DATA_SCSI_REPORT_LUNS    = SsConst.TRACE_CMND_CODE_RPT_LUNS;
        public const uint TRACE_FLAG_DATA_SCSI_READ_CAPA_10   = SsConst.TRACE_CMND_CODE_RD_CAP;

        /// <summary>
        /// In SPC standard INQUIRY data, the vendor id is bytes 8-15, the product id bytes 16-31
        /// and the revision bytes 32-35. 36 bytes is therefore the least data needed before all
        /// three rows can be read.
        /// </summary>
        public const int TRACE_FCP4_DATA_SCSI_INQUIRY_STD_LEN     = 36;
        /// <summary>
        /// REPORT LUNS data opens with a 4-byte LUN list length and 4 reserved bytes, then holds 8
        /// bytes per LUN. A list length of 16 means two LUNs and 24 bytes in all.
        /// </summary>
        public const int TRACE_FCP4_DATA_RLC_REPORT_LUNS_MIN_LEN  = 8;
        /// <summary>
        /// READ CAPACITY (10) returns the last LBA and the block length, 4 bytes each. Capacity is
        /// (LBA + 1) × block length, e.g. 0x1FFFFF and 512 give 0x200000 × 512 = 1 GiB.
        /// </summary>
        public const int TRACE_FCP4_DATA_RDCAP_DATA_LEN           = 8;

        // Peripheral qualifier (byte 0, bits 7-5)
        public const int TRACE_FCP4_DATA_INQ_STD_VPD_PQ_CONNECTED     = 0x0;
        /// <summary>
        /// Byte 0 splits as qualifier = b0 &gt;&gt; 5 and type = b0 &amp; 0x1F. For example, 0x7F
        /// gives qualifier 3 and type 0x1F, the reply for a LUN with no device behind it. Qualifier
        /// value 2 is reserved in SPC, so it has no constant.
        /// </summary>
        public const int TRACE_FCP4_DATA_INQ_STD_VPD_PQ_NOT_CONNECTED = 0x1;
        public const int TRACE_FCP4_DATA_INQ_STD_VPD_PQ_NO_SUPPORT    = 0x3;
        // Peripheral device type (byte 0, bits 4-0)
        public const int TRACE_FCP4_DATA_INQ_STD_VPD_PD_DIRECT_ACCESS     = 0x00;
        /// <summary>
        /// These name four device types of SPC's list: 0x00 a disk, 0x01 a tape, 0x08 a media
        /// changer and 0x0C a storage array controller.
        /// </summary>
        public const int TRACE_FCP4_DATA_INQ_STD_VPD_PD_SEQUENTIAL_ACCESS = 0x01;
        public const int TRACE_FCP4_DATA_INQ_STD_VPD_PD_MEDIUM_CHANGER    = 0x08;
        public const int TRACE_FCP4_DATA_INQ_STD_VPD_PD_ARRAY_CONTROLER   = 0x0C;
        // TPGS (byte 5, bits 5-4)
        public const int TRACE_FCP4_DATA_INQ_STD_FLAG_B5_TPGS_ZERO  = 0;
        /// <summary>
        /// TPGS is (byte5 &gt;&gt; 4) &amp; 0x3: 0 none, 1 implicit ALUA only, 2 explicit only, 3
        /// both. For example, byte 5 = 0x30 gives 3.
        /// </summary>
        public const int TRACE_FCP4_DATA_INQ_STD_FLAG_B5_TPGS_ONE   = 1;
        public const int TRACE_FCP4_DATA_INQ_STD_FLAG_B5_TPGS_TWO   = 2;
        public const int TRACE_FCP4_DATA_INQ_STD_FLAG_B5_TPGS_THREE = 3;
        // VPD page codes
        public const int TRACE_FCP4_DATA_INQ_VPD_PAGE_CODE_SUPPORTED  = 0x00;
        /// <summary>
        /// The page code is byte 1 of every VPD page. Page 0x00 lists the supported codes one byte
        /// each, so a device that lists 00 80 83 answers INQUIRY for all three pages decoded here.
        /// </summary>
        public const int TRACE_FCP4_DATA_INQ_VPD_PAGE_CODE_SERIAL_NUM = 0x80;
        public const int TRACE_FCP4_DATA_INQ_VPD_PAGE_CODE_DEV_ID     = 0x83;
        // Page 83 designation descriptor: code set, association, designator type
        public const int TRACE_FCP4_DATA_INQ_VPD_PAGE_83_CODE_SET_1 = 1;
        /// <summary>
        /// The code set is bits 3-0 of designation descriptor byte 0, with the protocol identifier
        /// in bits 7-4: 1 binary, 2 ASCII, 3 UTF-8.
        /// </summary>
        public const int TRACE_FCP4_DATA_INQ_VPD_PAGE_83_CODE_SET_2 = 2;
        public const int TRACE_FCP4_DATA_INQ_VPD_PAGE_83_CODE_SET_3 = 3;
        public const int TRACE_FCP4_DATA_INQ_VPD_PAGE_83_ASSO_ZERO  = 0;
        /// <summary>
        /// The association is bits 5-4 of descriptor byte 1: 0 the logical unit, 1 the target port,
        /// 2 the target device.
        /// </summary>
        public const int TRACE_FCP4_DATA_INQ_VPD_PAGE_83_ASSO_ONE   = 1;
        public const int TRACE_FCP4_DATA_INQ_VPD_PAGE_83_ASSO_TWO   = 2;
        public const int TRACE_FCP4_DATA_INQ_VPD_PAGE_83_IDEN_ZERO  = 0;
        /// <summary>
        /// The designator type is bits 3-0 of byte 1: 0 vendor specific, 1 T10 vendor id, 2 EUI-64,
        /// 3 NAA, 4 relative target port, 5 target port group, 6 logical unit group. For example,
        /// byte 1 = 0x03 means LU association with an NAA designator.
        /// </summary>
        public const int TRACE_FCP4_DATA_INQ_VPD_PAGE_83_IDEN_ONE   = 1;
        public const int TRACE_FCP4_DATA_INQ_VPD_PAGE_83_IDEN_TWO   = 2;
        public const int TRACE_FCP4_DATA_INQ_VPD_PAGE_83_IDEN_THREE = 3;
        public const int TRACE_FCP4_DATA_INQ_VPD_PAGE_83_IDEN_FOUR  = 4;
        public const int TRACE_FCP4_DATA_INQ_VPD_PAGE_83_IDEN_FIVE  = 5;
        public const int TRACE_FCP4_DATA_INQ_VPD_PAGE_83_IDEN_SIX   = 6;

        //--------------------------------
        // Def for SsTraceItemNode types (trace detail view). The rest are members of the panel
        // class; literals in use: 1000 FC payload, 2000 ELS command
        // code, 3000-3008 CT header, 6000/6001 Ethernet title / destination MAC.
        //--------------------------------
        public const int TRACE_ITEM_TYPE_NONE     = 0;

        // FC frame
        public const int TRACE_ITEM_TYPE_FC_TITLE = 100;
        /// <summary>
        /// The FC frame, header and F_CTL blocks each open with a _TITLE at a round hundred (100,
        /// 200, 300), and their field items count up from title + 1.
        /// </summary>
        public const int TRACE_ITEM_TYPE_FC_SOF   = 101;
        public const int TRACE_ITEM_TYPE_FC_CRC   = 102;
        public const int TRACE_ITEM_TYPE_FC_EOF   = 103;

        // FC header
        public const int TRACE_ITEM_TYPE_FC_HDR_TITLE  = 200;
        /// <summary>
        /// Items 201-211 follow the order of the 24-byte FC header: R_CTL and D_ID in word 0,
        /// CS_CTL and S_ID in word 1, TYPE in word 2, then SEQ_ID, DF_CTL, SEQ_CNT, OX_ID, RX_ID
        /// and the parameter. F_CTL, the rest of word 2, has its own 300 block.
        /// </summary>
        public const int TRACE_ITEM_TYPE_FC_HDR_RCTL   = 201;
        public const int TRACE_ITEM_TYPE_FC_HDR_DID    = 202;
        public const int TRACE_ITEM_TYPE_FC_HDR_CSCTL  = 203;
        public const int TRACE_ITEM_TYPE_FC_HDR_SID    = 204;
        public const int TRACE_ITEM_TYPE_FC_HDR_TYPE   = 205;
        public const int TRACE_ITEM_TYPE_FC_HDR_SEQID  = 206;
        public const int TRACE_ITEM_TYPE_FC_HDR_DFCTL  = 207;
        public const int TRACE_ITEM_TYPE_FC_HDR_SEQCNT = 208;
        public const int TRACE_ITEM_TYPE_FC_HDR_OXID   = 209;
        public const int TRACE_ITEM_TYPE_FC_HDR_RXID   = 210;
        public const int TRACE_ITEM_TYPE_FC_HDR_PARM   = 211;

        // FC header F_CTL bits
        public const int TRACE_ITEM_TYPE_FC_HDR_FCTL_TITLE         = 300;
        /// <summary>
        /// F_CTL is a 24-bit field. EXCH_CTX is bit 23, SEQ_CTX bit 22, FIRST/LAST/END_SEQ bits 21,
        /// 20 and 19, sequence initiative bit 16, relative offset bit 3, and FILL the fill byte
        /// count in bits 1-0. For example, 0x290000 sets bits 21, 19 and 16: first sequence, end of
        /// sequence and initiative passed.
        /// </summary>
        public const int TRACE_ITEM_TYPE_FC_HDR_FCTL_EXCH_CTX      = 301;
        public const int TRACE_ITEM_TYPE_FC_HDR_FCTL_SEQ_CTX       = 302;
        public const int TRACE_ITEM_TYPE_FC_HDR_FCTL_1ST_SEQ       = 303;
        public const int TRACE_ITEM_TYPE_FC_HDR_FCTL_LAST_SEQ      = 304;
        public const int TRACE_ITEM_TYPE_FC_HDR_FCTL_END_SEQ       = 305;
        public const int TRACE_ITEM_TYPE_FC_HDR_FCTL_XFER_SEQ_INIT = 306;
        public const int TRACE_ITEM_TYPE_FC_HDR_FCTL_ACK           = 307;
        public const int TRACE_ITEM_TYPE_FC_HDR_FCTL_ABT_SEQ_COND  = 308;
        public const int TRACE_ITEM_TYPE_FC_HDR_FCTL_REL_OFF       = 309;
        public const int TRACE_ITEM_TYPE_FC_HDR_FCTL_FILL          = 310;

        // ELS PLOGI/FLOGI/FDISC payload
        public const int TRACE_ITEM_TYPE_FC_ELS_LOGI_COMPARM_TITLE  = 2100;
        public const int TRACE_ITEM_TYPE_FC_ELS_LOGI_COMPARM_VER    = 2101;
        /// <summary>
        /// The common service parameters are the 16 bytes after the 4-byte ELS command code. The
        /// feature bits among them get the separate 2120 block of rows.
        /// </summary>
        public const int TRACE_ITEM_TYPE_FC_ELS_LOGI_COMPARM_BB     = 2102;
        public const int TRACE_ITEM_TYPE_FC_ELS_LOGI_COMPARM_BBSCN  = 2103;
        public const int TRACE_ITEM_TYPE_FC_ELS_LOGI_COMPARM_BBRECV = 2104;
        public const int TRACE_ITEM_TYPE_FC_ELS_LOGI_COMPARM_CONSEQ = 2105;
        public const int TRACE_ITEM_TYPE_FC_ELS_LOGI_COMPARM_RATOV  = 2106;
        public const int TRACE_ITEM_TYPE_FC_ELS_LOGI_COMPARM_EDTOV  = 2107;
        public const int TRACE_ITEM_TYPE_FC_ELS_LOGI_COMPARM_FEATURE_TITLE  = 2120;
        public const int TRACE_ITEM_TYPE_FC_ELS_LOGI_COMPARM_FEATURE_CIRO   = 2121;
        public const int TRACE_ITEM_TYPE_FC_ELS_LOGI_COMPARM_FEATURE_RNRO   = 2122;
        public const int TRACE_ITEM_TYPE_FC_ELS_LOGI_COMPARM_FEATURE_VVV    = 2123;
        public const int TRACE_ITEM_TYPE_FC_ELS_LOGI_COMPARM_FEATURE_NF     = 2124;
        public const int TRACE_ITEM_TYPE_FC_ELS_LOGI_COMPARM_FEATURE_BBM    = 2125;
        public const int TRACE_ITEM_TYPE_FC_ELS_LOGI_COMPARM_FEATURE_NSSB   = 2126;
        public const int TRACE_ITEM_TYPE_FC_ELS_LOGI_COMPARM_FEATURE_BRCT   = 2127;
        public const int TRACE_ITEM_TYPE_FC_ELS_LOGI_COMPARM_FEATURE_QDB    = 2128;
        public const int TRACE_ITEM_TYPE_FC_ELS_LOGI_COMPARM_FEATURE_CLCK   = 2129;
        public const int TRACE_ITEM_TYPE_FC_ELS_LOGI_COMPARM_FEATURE_RTTOV  = 2130;
        public const int TRACE_ITEM_TYPE_FC_ELS_LOGI_COMPARM_FEATURE_DHD    = 2131;
        public const int TRACE_ITEM_TYPE_FC_ELS_LOGI_COMPARM_FEATURE_SEQCNT = 2132;
        public const int TRACE_ITEM_TYPE_FC_ELS_LOGI_COMPARM_FEATURE_PAYB   = 2133;
        /// <summary>
        /// The login payload is a 4-byte command, 16 bytes of common parameters, an 8-byte port
        /// name, an 8-byte node name, four 16-byte class blocks and a 16-byte vendor version: 4 +
        /// 16 + 8 + 8 + 64 + 16 = 116 bytes.
        /// </summary>
        public const int TRACE_ITEM_TYPE_FC_ELS_LOGI_PORT_NAME     = 2140;
        public const int TRACE_ITEM_TYPE_FC_ELS_LOGI_NODE_NAME     = 2141;
        public const int TRACE_ITEM_TYPE_FC_ELS_LOGI_CLASS_1_TITLE = 2142;
        public const int TRACE_ITEM_TYPE_FC_ELS_LOGI_CLASS_2_TITLE = 2143;
        public const int TRACE_ITEM_TYPE_FC_ELS_LOGI_CLASS_3_TITLE = 2144;
        public const int TRACE_ITEM_TYPE_FC_ELS_LOGI_CLASS_4_TITLE = 2145;
        public const int TRACE_ITEM_TYPE_FC_ELS_LOGI_VEN_VER_INFO  = 2146;
        /// <summary>
        /// The C3 rows decode the class 3 block. VALIDITY is that block's valid bit; when it is
        /// clear, the other class 3 rows carry no meaning.
        /// </summary>
        public const int TRACE_ITEM_TYPE_FC_ELS_LOGI_C3_VALIDITY     = 2150;
        public const int TRACE_ITEM_TYPE_FC_ELS_LOGI_C3_SEQ_DELI     = 2151;
        public const int TRACE_ITEM_TYPE_FC_ELS_LOGI_C3_PRIORITY     = 2152;
        public const int TRACE_ITEM_TYPE_FC_ELS_LOGI_C3_PREF         = 2153;
        public const int TRACE_ITEM_TYPE_FC_ELS_LOGI_C3_DIFF_SERV    = 2154;
        public const int TRACE_ITEM_TYPE_FC_ELS_LOGI_C3_INIT_CLOCK   = 2155;
        public const int TRACE_ITEM_TYPE_FC_ELS_LOGI_C3_ERR_POLICY   = 2156;
        public const int TRACE_ITEM_TYPE_FC_ELS_LOGI_C3_CAT_SEQ      = 2157;
        public const int TRACE_ITEM_TYPE_FC_ELS_LOGI_C3_RECP_CLOCK   = 2158;
        public const int TRACE_ITEM_TYPE_FC_ELS_LOGI_C3_RECV_SIZE    = 2159;
        public const int TRACE_ITEM_TYPE_FC_ELS_LOGI_C3_CON_CURR_SEQ = 2160;
        public const int TRACE_ITEM_TYPE_FC_ELS_LOGI_C3_OPEN_SEQ     = 2161;

        // FC-GS: CT header tail and the name server requests/responses
        public const int TRACE_ITEM_TYPE_FC_GS_HDR_EXPL          = 3009;
        /// <summary>
        /// Together with the 3000-3008 rows, these finish the 16-byte CT header with the reason
        /// code explanation and the vendor specific byte of word 3. The name server payload begins
        /// at byte 16.
        /// </summary>
        public const int TRACE_ITEM_TYPE_FC_GS_HDR_VEN_SPEC      = 3010;
        /// <summary>
        /// RFT_ID, RFF_ID and RSPN_ID each begin with the 3-byte port id in their PORTID row. The
        /// FC-4 types, the feature bits or a length-prefixed symbolic name follow.
        /// </summary>
        public const int TRACE_ITEM_TYPE_FC_GS_RFTID_PORTID      = 3011;
        public const int TRACE_ITEM_TYPE_FC_GS_RFTID_FC4TYPE     = 3012;
        public const int TRACE_ITEM_TYPE_FC_GS_RFFID_PORTID      = 3013;
        public const int TRACE_ITEM_TYPE_FC_GS_RFFID_FFBITS      = 3014;
        public const int TRACE_ITEM_TYPE_FC_GS_RFFID_GSTYPE      = 3015;
        public const int TRACE_ITEM_TYPE_FC_GS_RSPNID_PORTID     = 3016;
        public const int TRACE_ITEM_TYPE_FC_GS_RSPNID_NAMELEN    = 3017;
        public const int TRACE_ITEM_TYPE_FC_GS_RSPNID_SYMNAME    = 3018;
        public const int TRACE_ITEM_TYPE_FC_GS_GPNFT_FLAGS       = 3019;
        public const int TRACE_ITEM_TYPE_FC_GS_GPNFT_DOM         = 3020;
        public const int TRACE_ITEM_TYPE_FC_GS_GPNFT_AREA        = 3021;
        public const int TRACE_ITEM_TYPE_FC_GS_GPNFT_FC4TYPE     = 3022;
        public const int TRACE_ITEM_TYPE_FC_GS_GPNFT_ENTRY_TITLE = 3023;
        /// <summary>
        /// A GPN_FT accept holds 16-byte entries: a control byte (bit 7 set on the last), a 3-byte
        /// port id, 4 reserved bytes and an 8-byte port name. 48 bytes after the CT header is three
        /// entries, the third with control 0x80.
        /// </summary>
        public const int TRACE_ITEM_TYPE_FC_GS_GPNFT_RESP_CTRL   = 3024;
        public const int TRACE_ITEM_TYPE_FC_GS_GPNFT_RESP_PID    = 3025;
        public const int TRACE_ITEM_TYPE_FC_GS_GPNFT_RESP_PNAME  = 3033;

        // FCP_RSP
        public const int TRACE_ITEM_TYPE_FCP_RSP_STS_QUAL      = 4301;
        public const int TRACE_ITEM_TYPE_FCP_RSP_SCSI_STS_CODE = 4302;
        public const int TRACE_ITEM_TYPE_FCP_RSP_RESID         = 4303;
        public const int TRACE_ITEM_TYPE_FCP_RSP_SNS_LEN       = 4304;
        public const int TRACE_ITEM_TYPE_FCP_RSP_RSP_LEN       = 4305;
        public const int TRACE_ITEM_TYPE_FCP_RSP_INFO_RSP      = 4306;
        public const int TRACE_ITEM_TYPE_FCP_RSP_INFO_SNS      = 4307;
        public const int TRACE_ITEM_TYPE_FCP_RSP_FLAGS_TITLE         = 4310;
        /// <summary>
        /// Items 4311-4318 follow the FCP_RSP flags byte from bit 7 down to bit 0. Flags 0x0A set
        /// bits 3 and 1, which are the UNDER and SNS_VALID rows.
        /// </summary>
        public const int TRACE_ITEM_TYPE_FCP_RSP_FLAGS_BIDI_RSP      = 4311;
        public const int TRACE_ITEM_TYPE_FCP_RSP_FLAGS_BIDI_RD_UNDER = 4312;
        public const int TRACE_ITEM_TYPE_FCP_RSP_FLAGS_BIDI_RD_OVER  = 4313;
        public const int TRACE_ITEM_TYPE_FCP_RSP_FLAGS_CONF          = 4314;
        public const int TRACE_ITEM_TYPE_FCP_RSP_FLAGS_UNDER         = 4315;
        public const int TRACE_ITEM_TYPE_FCP_RSP_FLAGS_OVER          = 4316;
        public const int TRACE_ITEM_TYPE_FCP_RSP_FLAGS_SNS_VALID     = 4317;
        public const int TRACE_ITEM_TYPE_FCP_RSP_FLAGS_RSP_VALID     = 4318;

        // FCP_DATA: standard INQUIRY data
        public const int TRACE_ITEM_TYPE_FCP_DATA_INQ_STD_PQ      = 4501;
        public const int TRACE_ITEM_TYPE_FCP_DATA_INQ_STD_PD      = 4502;
        public const int TRACE_ITEM_TYPE_FCP_DATA_INQ_STD_RMB     = 4503;
        public const int TRACE_ITEM_TYPE_FCP_DATA_INQ_STD_VER     = 4504;
        /// <summary>
        /// Byte 3 of standard INQUIRY holds NACA in bit 5, HISUP in bit 4 and the response data
        /// format in bits 3-0, which SPC sets to 2.
        /// </summary>
        public const int TRACE_ITEM_TYPE_FCP_DATA_INQ_STD_FLAG_B3_NACA  = 4505;
        public const int TRACE_ITEM_TYPE_FCP_DATA_INQ_STD_FLAG_B3_HISUP = 4506;
        public const int TRACE_ITEM_TYPE_FCP_DATA_INQ_STD_FLAG_B3_RSPDF = 4507;
        /// <summary>
        /// The additional length in byte 4 counts the bytes after byte 4, so the total length is
        /// value + 5. A value of 31 gives 36, which is TRACE_FCP4_DATA_SCSI_INQUIRY_STD_LEN.
        /// </summary>
        public const int TRACE_ITEM_TYPE_FCP_DATA_INQ_STD_ADD_LEN = 4508;
        /// <summary>
        /// The B567 rows cover bytes 5 to 7. Byte 5 holds SCCS, ACC, TPGS, 3PC and PROTECT; byte 6
        /// holds ENCSERV, MULTIP and ADDR16; byte 7 holds WBUS16, SYNC and CMDQUE.
        /// </summary>
        public const int TRACE_ITEM_TYPE_FCP_DATA_INQ_STD_FLAG_B567_SCCS    = 4509;
        public const int TRACE_ITEM_TYPE_FCP_DATA_INQ_STD_FLAG_B567_ACC     = 4510;
        public const int TRACE_ITEM_TYPE_FCP_DATA_INQ_STD_FLAG_B567_TPGS    = 4511;
        public const int TRACE_ITEM_TYPE_FCP_DATA_INQ_STD_FLAG_B567_3PC     = 4512;
        public const int TRACE_ITEM_TYPE_FCP_DATA_INQ_STD_FLAG_B567_PROTECT = 4513;
        public const int TRACE_ITEM_TYPE_FCP_DATA_INQ_STD_FLAG_B567_ENCSERV = 4514;
        public const int TRACE_ITEM_TYPE_FCP_DATA_INQ_STD_FLAG_B567_MULTIP  = 4515;
        public const int TRACE_ITEM_TYPE_FCP_DATA_INQ_STD_FLAG_B567_ADDR16  = 4516;
        public const int TRACE_ITEM_TYPE_FCP_DATA_INQ_STD_FLAG_B567_WBUS16  = 4517;
        public const int TRACE_ITEM_TYPE_FCP_DATA_INQ_STD_FLAG_B567_SYNC    = 4518;
        public const int TRACE_ITEM_TYPE_FCP_DATA_INQ_STD_FLAG_B567_CMDQUE  = 4519;
        /// <summary>
        /// These are ASCII fields padded on the right with spaces: 8 bytes of vendor, 16 of product
        /// and 4 of revision.
        /// </summary>
        public const int TRACE_ITEM_TYPE_FCP_DATA_INQ_STD_VENDOR_ID = 4520;
        public const int TRACE_ITEM_TYPE_FCP_DATA_INQ_STD_PROD_ID   = 4521;
        public const int TRACE_ITEM_TYPE_FCP_DATA_INQ_STD_PROD_REV  = 4522;
        // FCP_DATA: VPD pages
        public const int TRACE_ITEM_TYPE_FCP_DATA_INQ_VPD_PQ        = 4601;
        public const int TRACE_ITEM_TYPE_FCP_DATA_INQ_VPD_PD        = 4602;
        public const int TRACE_ITEM_TYPE_FCP_DATA_INQ_VPD_PAGE_CODE = 4603;
        public const int TRACE_ITEM_TYPE_FCP_DATA_INQ_VPD_PAGE_LEN  = 4604;
        public const int TRACE_ITEM_TYPE_FCP_DATA_INQ_PAGE_0_TITLE     = 4610;
        public const int TRACE_ITEM_TYPE_FCP_DATA_INQ_PAGE_0_SUPP_PAGE = 4611;
        public const int TRACE_ITEM_TYPE_FCP_DATA_INQ_PAGE_80_SN       = 4620;
        /// <summary>
        /// A page 83 descriptor is 4 header bytes plus its designator, and PIV in bit 7 of byte 1
        /// says whether PROTO is valid. For example, 01 03 00 08 followed by 8 bytes reads as
        /// binary, LU association, NAA and length 8, 12 bytes in total.
        /// </summary>
        public const int TRACE_ITEM_TYPE_FCP_DATA_INQ_PAGE_83_DDESP_TITLE      = 4630;
        public const int TRACE_ITEM_TYPE_FCP_DATA_INQ_PAGE_83_DDESP_PROTO      = 4631;
        public const int TRACE_ITEM_TYPE_FCP_DATA_INQ_PAGE_83_DDESP_CODE       = 4632;
        public const int TRACE_ITEM_TYPE_FCP_DATA_INQ_PAGE_83_DDESP_PIV        = 4633;
        public const int TRACE_ITEM_TYPE_FCP_DATA_INQ_PAGE_83_DDESP_ASSOC      = 4634;
        public const int TRACE_ITEM_TYPE_FCP_DATA_INQ_PAGE_83_DDESP_DTYPE      = 4635;
        public const int TRACE_ITEM_TYPE_FCP_DATA_INQ_PAGE_83_DDESP_DLEN       = 4636;
        public const int TRACE_ITEM_TYPE_FCP_DATA_INQ_PAGE_83_DDESP_IDENTIFIER = 4637;
        // FCP_DATA: REPORT LUNS and READ CAPACITY (10)
        public const int TRACE_ITEM_TYPE_FCP_DATA_RLC_LUN_LIST_LEN = 4701;
        public const int TRACE_ITEM_TYPE_FCP_DATA_RLC_LUN_LIST_LUN = 4702;
        public const int TRACE_ITEM_TYPE_FCP_DATA_RDCAP_LBA        = 4711;
        public const int TRACE_ITEM_TYPE_FCP_DATA_RDCAP_LBA_LEN    = 4712;

        // Ethernet, 802.1Q, FCoE and FIP
        public const int TRACE_ITEM_TYPE_ETH_HDR_SA    = 6002;
        public const int TRACE_ITEM_TYPE_ETH_HDR_TYPE  = 6003;
        public const int TRACE_ITEM_TYPE_VLAN_TITLE    = 6100;
        /// <summary>
        /// The 802.1Q tag control word splits as priority = TCI &gt;&gt; 13 and VLAN id = TCI &amp;
        /// 0xFFF. For example, 0x6064 gives priority 3 and VLAN 100.
        /// </summary>
        public const int TRACE_ITEM_TYPE_VLAN_HDR_PRI  = 6101;
        public const int TRACE_ITEM_TYPE_VLAN_HDR_ID   = 6102;
        public const int TRACE_ITEM_TYPE_VLAN_HDR_TYPE = 6103;
        public const int TRACE_ITEM_TYPE_FCOE_TITLE    = 6200;
        /// <summary>
        /// The FCoE header is a 4-bit version, reserved bits and the SOF byte, 14 bytes in all. The
        /// trailer after the FC CRC carries the EOF and 3 reserved bytes.
        /// </summary>
        public const int TRACE_ITEM_TYPE_FCOE_HDR_VER  = 6201;
        public const int TRACE_ITEM_TYPE_FCOE_HDR_SOF  = 6202;
        public const int TRACE_ITEM_TYPE_FCOE_HDR_CRC  = 6203;
        public const int TRACE_ITEM_TYPE_FCOE_HDR_EOF  = 6204;
        public const int TRACE_ITEM_TYPE_FIP_TITLE          = 6300;
        /// <summary>
        /// The FIP header holds a 4-bit version, a 2-byte protocol code, a 1-byte subcode, a 2-byte
        /// descriptor list length in 4-byte words and 2 bytes of flags. A length of 10 means 40
        /// bytes of descriptors.
        /// </summary>
        public const int TRACE_ITEM_TYPE_FIP_HDR_VER        = 6301;
        public const int TRACE_ITEM_TYPE_FIP_HDR_PROTO_CODE = 6302;
        public const int TRACE_ITEM_TYPE_FIP_HDR_SUB_CODE   = 6303;
        public const int TRACE_ITEM_TYPE_FIP_HDR_LEN_WORD   = 6304;
        public const int TRACE_ITEM_TYPE_FIP_HDR_FLAGS_TITLE      = 6310;
        /// <summary>
        /// The FIP flags are FP 0x8000, SP 0x4000, A (available for login) 0x0004, S (solicited)
        /// 0x0002 and F (sent by an FCF) 0x0001. For example, 0x8007 is a solicited FCF
        /// advertisement that offers FPMA and is available for login.
        /// </summary>
        public const int TRACE_ITEM_TYPE_FIP_HDR_FLAGS_FPMA       = 6311;
        public const int TRACE_ITEM_TYPE_FIP_HDR_FLAGS_SPMA       = 6312;
        public const int TRACE_ITEM_TYPE_FIP_HDR_FLAGS_LOGI_AVAIL = 6313;
        public const int TRACE_ITEM_TYPE_FIP_HDR_FLAGS_SOL        = 6314;
        public const int TRACE_ITEM_TYPE_FIP_HDR_FLAGS_FCF        = 6315;
        public const int TRACE_ITEM_TYPE_FIP_DESC_TITLE          = 6400;
        /// <summary>
        /// Each descriptor starts with a type byte and a length byte counted in 4-byte words. The
        /// MAC descriptor, with length 2, is 8 bytes: type, length and a 6-byte MAC. FKA_ADV_PERIOD
        /// is given in milliseconds.
        /// </summary>
        public const int TRACE_ITEM_TYPE_FIP_DESC_PRI            = 6401;
        public const int TRACE_ITEM_TYPE_FIP_DESC_MAC            = 6402;
        public const int TRACE_ITEM_TYPE_FIP_DESC_FCMAP          = 6403;
        public const int TRACE_ITEM_TYPE_FIP_DESC_NAME_ID        = 6404;
        public const int TRACE_ITEM_TYPE_FIP_DESC_VFAB_ID        = 6405;
        public const int TRACE_ITEM_TYPE_FIP_DESC_FAB_NAME       = 6406;
        public const int TRACE_ITEM_TYPE_FIP_DESC_FCOE_SIZE      = 6407;
        public const int TRACE_ITEM_TYPE_FIP_DESC_FKA_ADV_PERIOD = 6408;

        //--------------------------------
        // Delegates for calls marshalled to the UI thread with Invoke / BeginInvoke
        //--------------------------------
        private delegate void _writeLogCallback(String newMsg, int severity);
        private delegate void _loadVsanDataCallback(SsLoadSaveEngineInfoHeader loadEngHdr);
        private delegate void _loadSanSwDataCallback(SsLoadSaveEngineInfoHeader loadEngHdr);
        private delegate void _loadSanNodeDataCallback(SsLoadSaveEngineInfoHeader loadEngHdr);
        private delegate void _loadVsanDataAndSanSwDataCallback();
        private delegate void _loadBackupConfigListCallback(SsLoadBackupConfigs loadBakConfHdr);
        private delegate void _refreshAttrListCallback(SsSanNodeTreeNode nlTreeNode);
        private delegate void _refreshHostScsiDevCallback(SsLoadSaveEngineInfoHeader loadEngHdr);
        private delegate void _refreshDeviceTgtLunCallback(int devIdx, int nextTgtLunIdx, int nextDevId);
        private delegate void _refreshDeviceClientListCallback(int devIdx, int nextClientIdx, int nextHostId);
        private delegate void _refreshHostIoGenListCallback(int hostIdx, int nextIoGenIdx);
        private delegate void _refreshHostScsiQueDepthCallback(int hostIdx, int qdepth);
        private delegate void _collectSnsDataCallback();
        private delegate void _refreshTracePortSelection(Boolean isLoad);
        private delegate void _collectTraceCallback(SsCollectTrace collectTraceHdr);
        private delegate void _collectIoStatsCallback(SsGetDevIoStatsHdr collectIoStatsHdr);
        private delegate void _enableIoStatsLoadCallback(bool isEnabled);
        /// <summary>
        /// Wraps _startWorkerThread, which Load queues with BeginInvoke.
        /// </summary>
        private delegate void _startWorkerThreadCallback();

        //--------------------------------
        // Engine control and panel-wide state
        //--------------------------------
        private SsEngineNode m_engNode = null;
        private uint m_engState = SsConst.ENGINE_STATE_OFFLINE;

        /// <summary>
        /// Each Mutex below is owned by the thread that took it. WaitOne and ReleaseMutex must pair
        /// on that same thread, because ReleaseMutex throws ApplicationException on a thread that
        /// does not own it. The owner can take it again without blocking.
        /// </summary>
        private Mutex m_logAccessLock = null;
        private String m_logMessage;

        /// <summary>
        /// Kept in a field because a System.Threading.Timer with no live reference can be collected
        /// and stop firing. Its callback m_timer runs on thread pool threads, so anything that
        /// touches controls must go through Invoke or BeginInvoke.
        /// </summary>
        private System.Threading.Timer m_timerHandler = null;
        private Thread m_workerThreadHandle = null;
        private bool m_workerThreadActive = false;

        private Color m_btLockOrigBackColor;
        private Color m_btUnlockOrigBackColor;
        private Color m_btLoadOrigBackColor;
        private Color m_btRunOrigBackColor;
        private Color m_btStopOrigBackColor;
        private Color m_btPauseOrigBackColor;

        private bool m_isEngLockedByMe = false;
        private bool m_isEngConfLoaded = false;
        private bool m_forceLoadingConfig = false;
        private bool m_isLockPending = false;
        private bool m_isUnlockPending = false;
        private bool m_isLoadPending = false;
        private bool m_isSavePending = false;
        private bool m_isRunPending = false;
        private bool m_isPausePending = false;
        private bool m_isStopPending = false;
        private bool m_isOfflineEngineAllConfigLoaded = false;
        private bool m_isOfflineEngineVsConfLoaded = false;
        private bool m_isOfflineEngineSwConfLoaded = false;
        private bool m_isOfflineEngineNdConfLoaded = false;
        // Outstanding-save bits: 0x1 VSAN, 0x8 SAN switch, ENG_SAVE_OUTSTD_NODE node
        private uint m_outstdSaveFlags = 0;
        // Configuration of the pending save (SsConst.SAVE_ENG_CONF_VSAN / _SWITCH / _NODE)
        private int m_pendingConfigFlag = SsConst.SAVE_ENG_CONF_NONE;

        //--------------------------------
        // Node configuration
        //--------------------------------
        private Mutex m_nodeAccessLock = null;
        private SsAllSanNodes m_nodeData = null;
        private SsAllSanNodes m_nodeDataCopy = null;
        private SsAllSanNodes m_nodeUndoDataCopy = null;
        private SsSanNodeTreeNode m_nodeListHostRoot = null;
        private SsSanNodeTreeNode m_nodeListDevRoot = null;
        private SsSanNodeTreeNode prevSelectedNodeListNode = null;
        private SsSanNodeTreeNode prevSelectedAttrListNode = null;
        /// <summary>
        /// -1 is no valid list index, so it marks that no node is selected. selectedNodeEntityType
        /// 0 is neither the host (1) nor the storage (2) value.
        /// </summary>
        private int selectedNodeEntity = -1;
        private int selectedNodeEntityType = 0;
        private bool m_isConfNodeOptionOn = false;
        private bool m_forceSaveNodeConf = false;
        // One fast commit command at a time
        private bool m_fastCommitOn = false;
        private uint m_currFastCommitCmnd = 0;
        private SsProgressBar myFscmtProgBar = null;
        private bool isMyFscmtProgBarLoaded = false;

        //--------------------------------
        // SAN switch
        //--------------------------------
        private Mutex m_sanSwAccessLock = null;
        private SsSanFabric m_sanSwData = null;
        private SsSanFabric m_sanSwDataCopy = null;
        private SsSanFabric m_sanSwUndoDataCopy = null;
        private SsMxLinkTable m_sanSwMxLinkTable = null;
        private SsSanSwNode prevSelectedSanSwNode = null;
        private SsSanSwPortNode prevSelectedSanSwPortNode = null;
        /// <summary>
        /// The SAN switch tab keeps its switch, line card and port indices separate, each -1 until
        /// something is chosen. selectedSanSwItem starts at 0, below the lowest SANSW_NODE_TYPE
        /// value of 1.
        /// </summary>
        private int selectedSanSw = -1;
        private int selectedSanSwLc = -1;
        private int selectedSanSwLcPort = -1;
        private int selectedSanSwItem = 0;
        private bool m_isConfSanSwOptionOn = false;
        private bool m_forceSaveSanSwConf = false;
        // Port panels of the 8 line cards (8 x 64), built by sanSwLoad_initLineCard
        private ArrayList sanSwPortArray = null;
        /// <summary>
        /// Sized in the constructor to MAX_NUM_LINECARD × MAX_NUM_LC_PORTS entries; with the 8 × 64
        /// cards above, that is 512.
        /// </summary>
        private int[] sanSwPortPhy2Gui = null;
        private ArrayList sanSwLcFocusArray = null;
        private ArrayList sanSwLcTypeArray = null;

        //--------------------------------
        // VSAN
        //--------------------------------
        private Mutex m_vsanAccessLock = null;
        private SsVsanDatabase m_vsanData = null;
        private SsVsanDatabase m_vsanDataCopy = null;
        // VSAN ids start at 1; 0 means none selected
        private uint selectedVsan = 0;
        /// <summary>
        /// Starts at 0, which under the VSAN id rule above means no owning VSAN.
        /// </summary>
        private uint selectedPortVsanOwner = 0;
        private int selectedVsanSw = -1;
        private int selectedVsanSwLc = -1;
        /// <summary>
        /// The VSAN tab keeps its own switch, line card and port selection, apart from the SAN
        /// switch tab's, and all three start at -1.
        /// </summary>
        private int selectedVsanSwLcPort = -1;
        private bool m_isConfVsanOptionOn = false;
        private bool m_forceSaveVsanConf = false;
        private ArrayList vsanSwPortArray = null;
        private int[] vsanSwPortPhy2Gui = null;

        //--------------------------------
        // Zoning and SNS
        //--------------------------------
        private TreeNode prevSelectedZoneNode = null;
        private SsAllVsanNameServ m_snsData = null;

        //--------------------------------
        // Trace
        //--------------------------------
        private Mutex m_traceAccessLock = null;
        private bool m_traceTurnedOn = false;
        // Collection period in timer ticks (seconds) and its countdown
        private int m_traceFrequency;
        private int m_currFreqCnt;
        // Selected trace port; entity type 0 none, 1 host, 2 storage, 3 switch
        private int m_selectedTraceEntityType = 0;
        /// <summary>
        /// All three indices start at -1 and the entity type at 0, so no trace port counts as
        /// selected until entity, adapter and port are all set.
        /// </summary>
        private int m_selectedTraceEntityIdx = -1;
        private int m_selectedTraceAdaptIdx = -1;
        private int m_selectedTracePortIdx = -1;
        private SsTraceEntryNode prevSelectedTraceEntryNode = null;
        private SsTraceItemNode prevSelectedTraceItemNode = null;
        // Wireshark K12 text export
        private String m_k12text = "";

        // Ethernet + 802.1Q + FCoE header put in front of a traced FC frame in the K12 export:
        // destination MAC, source MAC, 802.1Q tag (priority 3, VLAN 1), FCoE ethertype, version and
        // reserved bytes, SOF (32 bytes)
        private byte[] fakeFcoeHdr = new byte[] {
            0x0E, 0xFC, 0x00, 0x00, 0x00, 0x01,
            0x0E, 0xFC, 0x00, 0x00, 0x00, 0x02,
            0x81, 0x00, 0x60, 0x01,
            0x89, 0x06,
            0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
            SsConst.FCOE_SOFi3 };
        // FCoE trailer after the CRC: EOF and three reserved bytes
        private byte[] fakeFcoeEof = new byte[] { SsConst.FCOE_EOFn, 0x00, 0x00, 0x00 };

        // Reflected CRC-32 table (polynomial 0xEDB88320) used by crc32Calculate
        private static uint[] CRCTable = new uint[] {
            0x00000000, 0x77073096, 0xEE0E612C, 0x990951BA, 0x076DC419, 0x706AF48F, 0xE963A535, 0x9E6495A3,
            0x0EDB8832, 0x79DCB8A4, 0xE0D5E91E, 0x97D2D988, 0x09B64C2B, 0x7EB17CBD, 0xE7B82D07, 0x90BF1D91,
            0x1DB71064, 0x6AB020F2, 0xF3B97148, 0x84BE41DE, 0x1ADAD47D, 0x6DDDE4EB, 0xF4D4B551, 0x83D385C7,
            0x136C9856, 0x646BA8C0, 0xFD62F97A, 0x8A65C9EC, 0x14015C4F, 0x63066CD9, 0xFA0F3D63, 0x8D080DF5,
            0x3B6E20C8, 0x4C69105E, 0xD56041E4, 0xA2677172, 0x3C03E4D1, 0x4B04D447, 0xD20D85FD, 0xA50AB56B,
            0x35B5A8FA, 0x42B2986C, 0xDBBBC9D6, 0xACBCF940, 0x32D86CE3, 0x45DF5C75, 0xDCD60DCF, 0xABD13D59,
            0x26D930AC, 0x51DE003A, 0xC8D75180, 0xBFD06116, 0x21B4F4B5, 0x56B3C423, 0xCFBA9599, 0xB8BDA50F,
            0x2802B89E, 0x5F058808, 0xC60CD9B2, 0xB10BE924, 0x2F6F7C87, 0x58684C11, 0xC1611DAB, 0xB6662D3D,
            0x76DC4190, 0x01DB7106, 0x98D220BC, 0xEFD5102A, 0x71B18589, 0x06B6B51F, 0x9FBFE4A5, 0xE8B8D433,
            0x7807C9A2, 0x0F00F934, 0x9609A88E, 0xE10E9818, 0x7F6A0DBB, 0x086D3D2D, 0x91646C97, 0xE6635C01,
            0x6B6B51F4, 0x1C6C6162, 0x856530D8, 0xF262004E, 0x6C0695ED, 0x1B01A57B, 0x8208F4C1, 0xF50FC457,
            0x65B0D9C6, 0x12B7E950, 0x8BBEB8EA, 0xFCB9887C, 0x62DD1DDF, 0x15DA2D49, 0x8CD37CF3, 0xFBD44C65,
            0x4DB26158, 0x3AB551CE, 0xA3BC0074, 0xD4BB30E2, 0x4ADFA541, 0x3DD895D7, 0xA4D1C46D, 0xD3D6F4FB,
            0x4369E96A, 0x346ED9FC, 0xAD678846, 0xDA60B8D0, 0x44042D73, 0x33031DE5, 0xAA0A4C5F, 0xDD0D7CC9,
            0x5005713C, 0x270241AA, 0xBE0B1010, 0xC90C2086, 0x5768B525, 0x206F85B3, 0xB966D409, 0xCE61E49F,
            0x5EDEF90E, 0x29D9C998, 0xB0D09822, 0xC7D7A8B4, 0x59B33D17, 0x2EB40D81, 0xB7BD5C3B, 0xC0BA6CAD,
            0xEDB88320, 0x9ABFB3B6, 0x03B6E20C, 0x74B1D29A, 0xEAD54739, 0x9DD277AF, 0x04DB2615, 0x73DC1683,
            0xE3630B12, 0x94643B84, 0x0D6D6A3E, 0x7A6A5AA8, 0xE40ECF0B, 0x9309FF9D, 0x0A00AE27, 0x7D079EB1,
            0xF00F9344, 0x8708A3D2, 0x1E01F268, 0x6906C2FE, 0xF762575D, 0x806567CB, 0x196C3671, 0x6E6B06E7,
            0xFED41B76, 0x89D32BE0, 0x10DA7A5A, 0x67DD4ACC, 0xF9B9DF6F, 0x8EBEEFF9, 0x17B7BE43, 0x60B08ED5,
            0xD6D6A3E8, 0xA1D1937E, 0x38D8C2C4, 0x4FDFF252, 0xD1BB67F1, 0xA6BC5767, 0x3FB506DD, 0x48B2364B,
            0xD80D2BDA, 0xAF0A1B4C, 0x36034AF6, 0x41047A60, 0xDF60EFC3, 0xA867DF55, 0x316E8EEF, 0x4669BE79,
            0xCB61B38C, 0xBC66831A, 0x256FD2A0, 0x5268E236, 0xCC0C7795, 0xBB0B4703, 0x220216B9, 0x5505262F,
            0xC5BA3BBE, 0xB2BD0B28, 0x2BB45A92, 0x5CB36A04, 0xC2D7FFA7, 0xB5D0CF31, 0x2CD99E8B, 0x5BDEAE1D,
            0x9B64C2B0, 0xEC63F226, 0x756AA39C, 0x026D930A, 0x9C0906A9, 0xEB0E363F, 0x72076785, 0x05005713,
            0x95BF4A82, 0xE2B87A14, 0x7BB12BAE, 0x0CB61B38, 0x92D28E9B, 0xE5D5BE0D, 0x7CDCEFB7, 0x0BDBDF21,
            0x86D3D2D4, 0xF1D4E242, 0x68DDB3F8, 0x1FDA836E, 0x81BE16CD, 0xF6B9265B, 0x6FB077E1, 0x18B74777,
            0x88085AE6, 0xFF0F6A70, 0x66063BCA, 0x11010B5C, 0x8F659EFF, 0xF862AE69, 0x616BFFD3, 0x166CCF45,
            0xA00AE278, 0xD70DD2EE, 0x4E048354, 0x3903B3C2, 0xA7672661, 0xD06016F7, 0x4969474D, 0x3E6E77DB,
            0xAED16A4A, 0xD9D65ADC, 0x40DF0B66, 0x37D83BF0, 0xA9BCAE53, 0xDEBB9EC5, 0x47B2CF7F, 0x30B5FFE9,
            0xBDBDF21C, 0xCABAC28A, 0x53B39330, 0x24B4A3A6, 0xBAD03605, 0xCDD70693, 0x54DE5729, 0x23D967BF,
            0xB3667A2E, 0xC4614AB8, 0x5D681B02, 0x2A6F2B94, 0xB40BBE37, 0xC30C8EA1, 0x5A05DF1B, 0x2D02EF8D
        };

        //--------------------------------
        // IO statistics and XY plot
        //--------------------------------
        private SsGetDevIoStatsHdr m_currDevIoStatsData = null;
        private SsGetDevIoStatsHdr m_lastDevIoStatsData = null;
        private SsDevIoStatsNode m_selectedDevIoStatsNode = null;
        private bool m_isIoStatsAutoRefreshOn = false;
        // Auto refresh period in timer ticks (seconds) and its countdown
        private int m_ioStatsFrequency;
        private int m_currIoStatsFreqCnt;
        /// <summary>
        /// Created empty by the constructor, so code that walks it meets an empty list, not null,
        /// before any host is added.
        /// </summary>
        private ArrayList m_xyPlotHostList = null;

        /// <summary>
        /// Creates the engine control panel of one engine. The locks and lists exist before the
        /// designer code runs, because handlers fired while the controls are set up use them. The
        /// timer and the worker thread are started by the Load handler, once the window handle exists,
        /// since both log through m_writeLog, which needs the handle for BeginInvoke.
        /// </summary>
        public SsConsoleEngCtrlPanel(SsEngineNode engNode)
        {
            // Fetched first so the catch can name the method. For a constructor the name is
            // ".ctor", so a failure shows as ".ctor : " followed by the original message.
            MethodBase mb = MethodBase.GetCurrentMethod();

            try
            {
                m_engNode = engNode;

                // One Mutex for each shared area: log, nodes, SAN switch, VSAN and trace.
                m_logAccessLock = new Mutex();
                m_nodeAccessLock = new Mutex();
                m_sanSwAccessLock = new Mutex();
                m_vsanAccessLock = new Mutex();
                m_traceAccessLock = new Mutex();

                m_logMessage = "";

                sanSwPortArray = new ArrayList();
                // One slot for each port of every line card, MAX_NUM_LINECARD × MAX_NUM_LC_PORTS
                // in all.
                sanSwPortPhy2Gui = new int[SsConst.MAX_NUM_LINECARD * SsConst.MAX_NUM_LC_PORTS];
                sanSwLcFocusArray = new ArrayList();
                sanSwLcTypeArray = new ArrayList();
                // The only SAN switch structure made here; the fabric data and its two copies stay
                // null.
                m_sanSwMxLinkTable = new SsMxLinkTable();

                vsanSwPortArray = new ArrayList();
                // The VSAN tab gets its own array of the same size, so its port mapping does not
                // share storage with the switch tab's.
                vsanSwPortPhy2Gui = new int[SsConst.MAX_NUM_LINECARD * SsConst.MAX_NUM_LC_PORTS];

                m_xyPlotHostList = new ArrayList();

                // The timer counts each frequency counter down from its period.
                m_traceFrequency = 5;
                // Each countdown starts full. With the timer firing every 1000 ms, the 5 here
                // gives a trace period of 5 seconds, and the 5 below gives an IO stats period of 5
                // seconds.
                m_currFreqCnt = m_traceFrequency;
                m_ioStatsFrequency = 5;
                m_currIoStatsFreqCnt = m_ioStatsFrequency;

                // Builds the controls that the colour reads and the line card loop below use.
                InitializeComponent();

                // The button colours are restored from these when a button is enabled again.
                m_btLockOrigBackColor = button_ECP_Lock.BackColor;
                // Read straight after InitializeComponent, so these hold the designer colours
                // before any other code can change them.
                m_btUnlockOrigBackColor = button_ECP_Unlock.BackColor;
                m_btLoadOrigBackColor = button_ECP_Load.BackColor;
                m_btRunOrigBackColor = button_ECP_Run.BackColor;
                m_btStopOrigBackColor = button_ECP_Stop.BackColor;
                m_btPauseOrigBackColor = button_ECP_Pause.BackColor;

                // The line cards must be set up in id order, so that sanSwLcFocusArray,
                // sanSwLcTypeArray and sanSwPortArray are indexed by the module index.
                Panel[] lineCards = new Panel[] {
                    panel_sanSw_lc0, panel_sanSw_lc1, panel_sanSw_lc2, panel_sanSw_lc3,
                    panel_sanSw_lc4, panel_sanSw_lc5, panel_sanSw_lc6, panel_sanSw_lc7 };
                // Runs lcId from 0 to 7 over the eight panels, naming them "LC0" to "LC7".
                for (int lcId = 0; lcId < lineCards.Length; lcId++)
                {
                    sanSwLoad_initLineCard(lineCards[lcId], lcId, "LC" + lcId);
                }
                // Sets up the VSAN tab's port panels once all eight switch line cards exist.
                vsanLoad_initPortPanels();

                // Subscribed here rather than in InitializeComponent. The null checks in the
                // handler stop a second run from making a second timer or worker.
                this.Load += new System.EventHandler(this.SsConsoleEngCtrlPanel_Load);
            }
            catch (Exception e)
            {
                // Callers get a plain Exception whose message is the constructor name, " : " and
                // the original message.
                throw new Exception(mb.Name + " : " + e.Message);
            }
        }

        /// <summary>
        /// Starts the 1 s timer, and the worker thread once the window is up.
        /// </summary>
        private void SsConsoleEngCtrlPanel_Load(object sender, EventArgs e)
        {
            MethodBase mb = MethodBase.GetCurrentMethod();

            try
            {
                // The timer is made only while the field is null, so a repeated Load leaves the
                // running timer alone.
                if (m_timerHandler == null)
                {
                    // A due time of 0 makes the first m_timer call right away and then one every
                    // 1000 ms, each on a thread pool thread. A call that takes longer than a
                    // second can overlap the next one.
                    m_timerHandler = new System.Threading.Timer(m_timer, null, 0, 1000);
                }

                // BeginInvoke queues _startWorkerThread on the UI thread's message loop and
                // returns at once, so the worker starts after Load and handle creation have
                // finished. m_workerThreadHandle stays null until then.
                if (m_workerThreadHandle == null)
                {
                    // Load runs while the window handle is still being made, and until that ends
                    // InvokeRequired answers false on every thread: a worker started here would
                    // write its first log line into the log box from its own thread.
                    this.BeginInvoke(new _startWorkerThreadCallback(_startWorkerThread));
                }
            }
            catch (Exception ex)
            {
                // Failures are shown in a message box rather than thrown, so the panel stays open
                // even if starting the timer failed.
                MessageBox.Show(mb.Name + " : " + ex.Message);
            }
        }

        /// <summary>
        /// Runs on the UI thread, queued by Load through BeginInvoke.
        /// </summary>
        private void _startWorkerThread()
        {
            // A background thread, so a panel closed before the worker marked itself active does
            // not keep the process alive.
            m_workerThreadHandle = new Thread(m_workerThread);
            m_workerThreadHandle.IsBackground = true;
            m_workerThreadHandle.Start();
        }
    }
}
