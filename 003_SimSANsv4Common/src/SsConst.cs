/*
 * Holds the numeric constants shared by the console, engine and agent code, plus static helpers
 * that work on those values. The constants include bit masks, node and connection types, command,
 * status and reason codes, packet header sizes, SAN database limits, port and link codes, and
 * Fibre Channel, FCoE, FIP and SCSI codes. The helpers map an entity, module and port index to one
 * flat MX id, convert WWNs and MACs between bytes, integers and text, and read or edit keyword
 * lines in text files. They also build hex dumps and grow a transmit buffer. The class keeps no
 * fields between calls; every member is a const or a static method.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;

namespace SimSANs_v4_Common
{
	public class SsConst {
    // CONSTANTS
    public const uint BIT_0  = (0x1   << 0 );
    /// <summary>
    /// Each BIT_n equals 1 shifted left by n, so BIT_4 is 16 (0x10); masks such as
    /// SS_ENG_SAVECFG_OUTSTD_ROLLBACK are built from these.
    /// </summary>
    public const uint BIT_1  = (0x1   << 1 );
    public const uint BIT_2  = (0x1   << 2 );
    public const uint BIT_3  = (0x1   << 3 );

    public const uint BIT_4  = (0x1   << 4 );
    public const uint BIT_5  = (0x1   << 5 );
    public const uint BIT_6  = (0x1   << 6 );
    public const uint BIT_7  = (0x1   << 7 );

    public const uint BIT_8  = (0x1   << 8 );
    public const uint BIT_9  = (0x1   << 9 );
    public const uint BIT_10 = (0x1   << 10);
    public const uint BIT_11 = (0x1   << 11);

    public const uint BIT_12 = (0x1   << 12);
    public const uint BIT_13 = (0x1   << 13);
    public const uint BIT_14 = (0x1   << 14);
    public const uint BIT_15 = (0x1   << 15);

    public const uint BIT_16 = (0x1   << 16);
    public const uint BIT_17 = (0x1   << 17);
    public const uint BIT_18 = (0x1   << 18);
    public const uint BIT_19 = (0x1   << 19);

    public const uint BIT_20 = (0x1   << 20);
    public const uint BIT_21 = (0x1   << 21);
    public const uint BIT_22 = (0x1   << 22);
    public const uint BIT_23 = (0x1   << 23);

    public const uint BIT_24 = (0x1   << 24);
    public const uint BIT_25 = (0x1   << 25);
    public const uint BIT_26 = (0x1   << 26);
    public const uint BIT_27 = (0x1   << 27);

    public const uint BIT_28 = (0x1   << 28);
    public const uint BIT_29 = (0x1   << 29);
    public const uint BIT_30 = (0x1   << 30);
    /// <summary>
    /// The u suffix is needed here: 0x1 &lt;&lt; 31 as an int constant is the negative value
    /// -2147483648, and a negative constant cannot be assigned to a uint const, so the class would
    /// not compile.
    /// </summary>
    public const uint BIT_31 = (0x1u  << 31);

    // MAX Remote Loging Interface
    public const int AGENT_MAX_NUM_CONSOLE_LOGI  = (4         ); // Max remote Console allowed to Login
    /// <summary>
    /// Plain counts of remote connections, not bit masks.
    /// </summary>
    public const int AGENT_MAX_NUM_ENGINE_LOGI   = (2         ); // Max remote Engine allowed to Login
    public const int CONSOLE_MAX_NUM_AGENT_CONNECT = (4       ); // Max Agent allowed to Connect
    // MAX Remote Loging Interface

    // Cliet node Type
    public const int NODE_TYPE_NONE        = (0);
    /// <summary>
    /// Node types are consecutive integers from 0 to 7, with 0 meaning no type, so a node type fits
    /// a single comparison or a switch.
    /// </summary>
    public const int NODE_TYPE_CONSOLE_ROOT= (1);
    public const int NODE_TYPE_CONSOLE     = (2);
    public const int NODE_TYPE_ENGINE_ROOT = (3);
    public const int NODE_TYPE_ENGINE      = (4);
    public const int NODE_TYPE_AGENT_SERVER= (5);
    public const int NODE_TYPE_TEMP_ROOT   = (6);
    public const int NODE_TYPE_TEMP        = (7);
    // Cliet node Type

    // Size related
    public const int SIZE_BYTE_256   = ( 256 );
    /// <summary>
    /// These byte counts are the building blocks for the header sizes further down, which are
    /// written as sums or differences of them.
    /// </summary>
    public const int SIZE_BYTE_128   = ( 128 );
    public const int SIZE_BYTE_64    = (  64 );
    public const int SIZE_BYTE_32    = (  32 );
    public const int SIZE_BYTE_28    = (  28 );
    public const int SIZE_BYTE_16    = (  16 );
    public const int SIZE_BYTE_8     = (   8 );


    public const int SIZE_SOCK_BUFF = ( 1048576 ); // 1MB
    public const int SIZE_MAX_LOG = (102400); // 100KB

    public const int SIZE_MAX_ENGINE_NAME_BYTE = SIZE_BYTE_64;
    /// <summary>
    /// 63 characters of text out of the 64-byte field.
    /// </summary>
    public const int SIZE_MAX_ENGINE_NAME_STR  = SIZE_MAX_ENGINE_NAME_BYTE - 1;

    public const int SIZE_MAX_HOST_NAME_BYTE = SIZE_BYTE_64;
    /// <summary>
    /// Same split as the engine name: 64 bytes for the field, 63 for the text.
    /// </summary>
    public const int SIZE_MAX_HOST_NAME_STR  = SIZE_MAX_HOST_NAME_BYTE - 1;

    public const int SIZE_MAX_NAME_CHR = SIZE_BYTE_64;
    // Size related

    // Engine State
    public const uint ENGINE_STATE_OFFLINE = 0;
    public const uint ENGINE_STATE_ONLINE  = 1;
    public const uint ENGINE_STATE_PAUSED  = 2;
    /// <summary>
    /// SS_ENG_STATE_IDLE aliases ENGINE_STATE_OFFLINE, so both are 0 and cannot both appear as case
    /// labels in one switch.
    /// </summary>
    public const uint SS_ENG_STATE_IDLE    = ENGINE_STATE_OFFLINE;
    // Engine State

    // Engine control panel
    public const uint SS_ENG_SAVECFG_OUTSTD_ROLLBACK = BIT_4; // outstanding node config save
    public const int  SS_LOGAREA_UIENG = 0;                   // log severity of the panel

    /// <summary>
    /// These refer to the ENTITY_TYPE constants declared further down; C# allows a const to use a
    /// later const in the same class as long as there is no cycle. SANNODE_TYPE_CLIENT and
    /// SS_NODE_TYPE_HOST are therefore both 1, and SANNODE_TYPE_DEVICE is 2.
    /// </summary>
    public const int  SANNODE_TYPE_CLIENT = ENTITY_TYPE_HOST;
    public const int  SANNODE_TYPE_DEVICE = ENTITY_TYPE_DEV;
    public const int  SS_NODE_TYPE_NULL   = ENTITY_TYPE_NONE;
    public const int  SS_NODE_TYPE_HOST   = ENTITY_TYPE_HOST;

    public const uint SANNODE_IOGEN_IS_ENABLED_TRUE = (uint)E_SS_YES_NO.ssYes;
    public const uint DATA_DISTRI_STABLE = 1;                 // 2 is shaky

    /// <summary>
    /// Unit codes start at 1, so a zero unit matches none of them.
    /// </summary>
    public const uint SS_REQ_SIZE_UNIT_BYTE  = 1;
    public const uint SS_REQ_SIZE_UNIT_KBYTE = 2;
    public const uint SS_REQ_SIZE_UNIT_MBYTE = 3;
    // Engine control panel

    // Linecard
    public const int MAX_NUM_LINECARD  = 8;
    public const int MAX_NUM_LC_PORTS  = 64;
    // Linecard

    // Signatures
    public const uint SS_SESS_SIG     = 0x5185A004;
    public const uint SS_SESS_ACK_SIG = 0x15580A40;

    /// <summary>
    /// The invalid marker depends on the kind of id. A session, command or client id of 0 is
    /// invalid. For devices, connections and hosts, 0 is an ordinary value and the marker is
    /// uint.MaxValue (4294967295).
    /// </summary>
    public const uint INVALID_SESS_ID   = 0;
    public const uint INVALID_CMND_ID   = 0;
    public const uint INVALID_CLIENT_ID = 0;

    /// <summary>
    /// 0xffff is the largest ushort, 65535.
    /// </summary>
    public const ushort INVALID_LUN = 0xffff;

    public const uint INVALID_DEVICE_ID  = uint.MaxValue;
    public const uint INVALID_CONNECT_ID = uint.MaxValue;

    public const uint INVALID_HOST_ID = uint.MaxValue;

    // Engine Command Direction
    public const uint ENG_CMD_DIR_NONE		= 0;
	public const uint ENG_CMD_DIR_IN_REQ	= 1;
	public const uint ENG_CMD_DIR_IN_RESP	= 2;
	public const uint ENG_CMD_DIR_OUT_REQ	= 3;
	public const uint ENG_CMD_DIR_OUT_RESP	= 4;
	// Engine Command Direction
	
	// Engine Configuration Type
	public const uint LOAD_ENG_CONF_ALL	    = 0x0;
	/// <summary>
	/// The LOAD codes are single bits (0x1, 0x2, 0x10, 0x20, 0x40), so several can be combined with
	/// OR; LOAD_ENG_CONF_ALL is 0 and sets no bit.
	/// </summary>
	public const uint LOAD_ENG_CONF_VSAN	= 0x1;
	public const uint LOAD_ENG_CONF_SWITCH	= 0x2;
	public const uint LOAD_ENG_CONF_ZONE	= 0x10;
	public const uint LOAD_ENG_CONF_SNS	    = 0x20;
	public const uint LOAD_ENG_CONF_NODE	= 0x40;
	
	/// <summary>
	/// Unlike the LOAD codes, the SAVE codes are plain ordinals (0, 1, 2, 5, 6, 7), so they cannot
	/// be ORed together; SAVE_ENG_CONF_ZONE | SAVE_ENG_CONF_NODE would give 7, the same as NODE
	/// alone.
	/// </summary>
	public const int SAVE_ENG_CONF_NONE		= 0;
	public const int SAVE_ENG_CONF_VSAN		= 1;
	public const int SAVE_ENG_CONF_SWITCH	= 2;
	public const int SAVE_ENG_CONF_ZONE		= 5;
	public const int SAVE_ENG_CONF_SNS		= 6;
	public const int SAVE_ENG_CONF_NODE		= 7;
	// Engine Configuration Type

	// Packet Headers & Sizes
	public const int SIZE_SESS_HDR	= (SIZE_BYTE_32 + SIZE_BYTE_8);

	/// <summary>
	/// 128 + 32 + 8 = 168 bytes, against 40 for the session header just above.
	/// </summary>
	public const int SIZE_PKT_HDR	= (SIZE_BYTE_128 + SIZE_BYTE_32 + SIZE_BYTE_8);
	public const int SIZE_CMND_ERR_HDR	= (SIZE_BYTE_32);
	
	public const int SIZE_HDR_CLIENT_LOGIN		= (SIZE_BYTE_32 + SIZE_BYTE_16);
	
	public const int SIZE_HDR_POPULATE_ENG	= (SIZE_BYTE_32 + SIZE_BYTE_16);
	public const int SIZE_HDR_LOCK_ENG	    = (SIZE_BYTE_32);
	public const int SIZE_HDR_UNLOCK_ENG	= (SIZE_BYTE_32);

	public const int SIZE_HDR_START_STOP_ENG	= (SIZE_BYTE_16 + SIZE_BYTE_8);

	/// <summary>
	/// Three 32-byte blocks, 96 bytes.
	/// </summary>
	public const int SIZE_HDR_LOAD_SAVE_ENGINE_INFO = (SIZE_BYTE_32*3);
	
	public const int SIZE_HDR_ENGINE_MXLINK_INFO = (SIZE_BYTE_32);
	public const int SIZE_HDR_SWITCH_MXLINK_INFO = (SIZE_BYTE_32);
	/// <summary>
	/// Twelve 8-byte units, 96 bytes.
	/// </summary>
	public const int SIZE_PKT_MXLINK_ENTRY       = (SIZE_BYTE_8*12);
	public const int SIZE_PKT_VSAN_SW_MOD_PORT_LEP_NVP    = (SIZE_BYTE_8*5); //4+4+32
	
	public const int SIZE_HDR_VSAN_SW_MOD_PORT_LEP  = (SIZE_BYTE_32 + SIZE_BYTE_16);	
	public const int SIZE_HDR_VSAN_SW_MOD_PORT      = (SIZE_BYTE_32 + SIZE_BYTE_16); 
	public const int SIZE_HDR_VSAN_SW_MOD           = (SIZE_BYTE_32);
	public const int SIZE_HDR_VSAN_SW               = (SIZE_BYTE_32 + SIZE_BYTE_16 + SIZE_BYTE_8 );
	/// <summary>
	/// 64 + 8 = 72 bytes; VSAN_SIZE below is another name for this value, and VSAN_DATABASE_SIZE
	/// (24) is another name for SIZE_HDR_VSANDB.
	/// </summary>
	public const int SIZE_HDR_VSAN                  = (SIZE_BYTE_64 + SIZE_BYTE_8 );
	
	public const int SIZE_HDR_VSANDB		        = (SIZE_BYTE_16 + SIZE_BYTE_8 );
	public const int VSAN_SIZE                      = SIZE_HDR_VSAN;
	public const int VSAN_DATABASE_SIZE             = SIZE_HDR_VSANDB;
	public const int SS_WWN_SIZE                    = SIZE_BYTE_8;
	public const int SIZE_PKT_VSAN_SNS              =    0;
	public const int SIZE_HDR_VSAN_ZS               =    0;

	public const int SIZE_HDR_SAN_FABRIC		    = (SIZE_BYTE_16 + SIZE_BYTE_8 );
	
	/// <summary>
	/// 128 + 64 + 8 = 200 bytes.
	/// </summary>
	public const int SIZE_HDR_SAN_SW			= (SIZE_BYTE_128 + SIZE_BYTE_64 + SIZE_BYTE_8);
	public const int SIZE_HDR_SAN_SW_MOD		= (SIZE_BYTE_32);
	/// <summary>
	/// 128 + 64 + 16 = 208 bytes.
	/// </summary>
	public const int SIZE_HDR_SAN_SW_MOD_PORT  	= (SIZE_BYTE_128 + SIZE_BYTE_64 + SIZE_BYTE_16);
	
	public const int SIZE_HDR_SAN_SW_MOD_PORT_LOGI = (SIZE_BYTE_32 + SIZE_BYTE_8);
	
	public const int SIZE_HDR_START_STOP_TRACE   = (SIZE_BYTE_16 + SIZE_BYTE_16);
	public const int SIZE_HDR_COLLECT_TRACE      = (SIZE_BYTE_16);
	
	public const int SIZE_TRACE_ENTRY_HDR 	     = (SIZE_BYTE_64 + SIZE_BYTE_16);
	public const int SIZE_TRACE_BUFF_MAX         = (SIZE_BYTE_128 + SIZE_BYTE_64);
	/// <summary>
	/// A trace entry is its 80-byte header (64 + 16) plus a 192-byte buffer (128 + 64), 272 bytes
	/// in all.
	/// </summary>
	public const int SIZE_PKT_TRACE_ENTRY 	     = (SIZE_TRACE_ENTRY_HDR + SIZE_TRACE_BUFF_MAX);
	
	
	public const int SIZE_HDR_ALL_NODES = (SIZE_BYTE_16 + SIZE_BYTE_8);
	/// <summary>
	/// 256 - 32 = 224 bytes.
	/// </summary>
	public const int SIZE_HDR_ONE_NODE = (SIZE_BYTE_256-SIZE_BYTE_32);
	public const int SIZE_HDR_ONE_NODE_ADAPT = (SIZE_BYTE_64 + SIZE_BYTE_16 + SIZE_BYTE_8);
	/// <summary>
	/// 128 + 64 + 16 + 8 = 216 bytes.
	/// </summary>
	public const int SIZE_HDR_ONE_NODE_ADAPT_PORT = (SIZE_BYTE_128 + SIZE_BYTE_64 + SIZE_BYTE_16 + SIZE_BYTE_8);
	
	public const int SIZE_HDR_ONE_NODE_ADAPT_PORT_NPIV = (SIZE_BYTE_128 + SIZE_BYTE_16);
	public const int SIZE_HDR_ONE_NODE_ADAPT_PORT_NPIV_TGT = (SIZE_BYTE_32 + SIZE_BYTE_16);
	public const int SIZE_HDR_ONE_NODE_ADAPT_PORT_NPIV_TGT_LUN = (SIZE_BYTE_32 + SIZE_BYTE_8);
	public const int SIZE_HDR_ONE_NODE_ADAPT_PORT_NPIV_SNS = (SIZE_BYTE_32 + SIZE_BYTE_8);

	/// <summary>
	/// 128 - 8 = 120 bytes; the alias header below is 64 - 8 = 56 bytes.
	/// </summary>
	public const int SIZE_HDR_ONE_NODE_SDEV = (SIZE_BYTE_128 - SIZE_BYTE_8);
	public const int SIZE_HDR_ONE_NODE_SDEV_ALIAS = (SIZE_BYTE_64 - SIZE_BYTE_8);
	public const int SIZE_HDR_ONE_NODE_SDEV_CATT = (SIZE_BYTE_32);	
	
	/// <summary>
	/// 128 - 16 - 8 = 104 bytes.
	/// </summary>
	public const int SIZE_HDR_ONE_NODE_IOGEN     = (SIZE_BYTE_128 - SIZE_BYTE_16 - SIZE_BYTE_8);
	public const int SIZE_HDR_ONE_NODE_CLIENT    = (SIZE_BYTE_32 + SIZE_BYTE_8);
	public const int SIZE_HDR_ONE_NODE_CLIENT_LUNASS = (SIZE_BYTE_16 + SIZE_BYTE_8);
	public const int SIZE_HDR_ONE_NODE_CLIENT_PORT = (SIZE_BYTE_16 + SIZE_BYTE_8);
	/// <summary>
	/// 32 + 32 + 16 + 16 = 96 bytes.
	/// </summary>
	public const int SIZE_HDR_ONE_NODE_BACKEND  = (SIZE_BYTE_32 + SIZE_BYTE_32 + SIZE_BYTE_16 + SIZE_BYTE_16);

	/// <summary>
	/// 32 - 16 = 16 bytes.
	/// </summary>
	public const int SIZE_HDR_ALL_SNS = (SIZE_BYTE_32 - SIZE_BYTE_16);
	public const int SIZE_HDR_ONE_VSAN_SNS = (SIZE_BYTE_32);
	/// <summary>
	/// 128 + 32 = 160 bytes per SNS entry.
	/// </summary>
	public const int SIZE_PKT_ONE_SNS_ENTRY = (SIZE_BYTE_128 + SIZE_BYTE_32);

	public const int SIZE_HDR_GET_DEV_IOSTATS = (SIZE_BYTE_16);
	public const int SIZE_HDR_GET_DEV_IOSTATS_ENTITY  = (SIZE_BYTE_32);
	/// <summary>
	/// 128 - 32 = 96 bytes per statistics entry.
	/// </summary>
	public const int SIZE_PKT_GET_DEV_IOSTATS_ENTRY = (SIZE_BYTE_128 - SIZE_BYTE_32);
	
	public const int SIZE_HDR_LOAD_BAKCONF  = (SIZE_BYTE_16);
	/// <summary>
	/// 64 + 8 = 72 bytes per backup-configuration entry.
	/// </summary>
	public const int SIZE_PKT_BAKCONF_ENTRY  = ((SIZE_BYTE_64 + SIZE_BYTE_8));
	
	// Packet Headers & Sizes
	
	// Request Flags used in CMD_CMND_VSAN_SNS
	public const uint REQ_FLAG_SINGLE_SW   = 0x1;
	/// <summary>
	/// Each request flag is a distinct single bit, so they combine with OR; for example
	/// REQ_FLAG_VSAN | REQ_FLAG_SNS is 0x108.
	/// </summary>
	public const uint REQ_FLAG_SINGLE_HOST = 0x2;
	public const uint REQ_FLAG_SINGLE_DEV  = 0x4;
	public const uint REQ_FLAG_VSAN	       = 0x8;
	public const uint REQ_FLAG_SWITCH	   = 0x10;
	public const uint REQ_FLAG_ZONING	   = 0x80;
	public const uint REQ_FLAG_SNS		   = 0x100;
	public const uint REQ_FLAG_NODE	   	   = 0x200;
	// Request Flags used in CMD_CMND_VSAN_SNS
	
	// Usage status
	public const int CMND_QUE_STATE_NONE = 0;
	/// <summary>
	/// Queue states are ordinals 0 to 2, not bits.
	/// </summary>
	public const int CMND_QUE_STATE_PEND = 1;
	public const int CMND_QUE_STATE_OSTD = 2;
	// Usage status

	// Command Codes
    public const uint CMND_CODE_NONE					= 0;
	/// <summary>
	/// Command codes run consecutively from 1 to 30. CMND_CODE_NONE is 0, and CMND_CODE_DUMMY sits
	/// apart at 0xff.
	/// </summary>
	public const uint CMND_CODE_CLIENT_LOGIN			= 1;
	public const uint CMND_CODE_POPULATE_ENG			= 2;
	public const uint CMND_CODE_LOCK_ENG				= 3;
	public const uint CMND_CODE_UNLOCK_ENG				= 4;
	
	public const uint CMND_CODE_START_ENG				= 5;
	public const uint CMND_CODE_PAUSE_ENG				= 6;
	public const uint CMND_CODE_STOP_ENG				= 7;

	public const uint CMND_CODE_LOAD_ENG_ONLINE			= 8;
	public const uint CMND_CODE_LOAD_ENG_OFFLINE		= 9;
	public const uint CMND_CODE_SAVE_ENG				= 10;
	
	public const uint CMND_CODE_START_TRACE				= 11;
	public const uint CMND_CODE_STOP_TRACE				= 12;
	public const uint CMND_CODE_COLLECT_TRACE			= 13;
	
	public const uint CMND_CODE_GET_DEV_IOSTATS			= 14;
	
	public const uint CMND_CODE_FAST_COMMIT_ENABLE_IOGEN		  = 15;
	public const uint CMND_CODE_FAST_COMMIT_DISABLE_IOGEN		  = 16;
	public const uint CMND_CODE_FAST_COMMIT_ASSIGN_NEW_DEV	      = 17;
	public const uint CMND_CODE_FAST_COMMIT_SCAN_SDEV	          = 18;
	public const uint CMND_CODE_FAST_COMMIT_LU_ADD_NEW_LUN		  = 19;
	public const uint CMND_CODE_FAST_COMMIT_LU_CHANGE_ATTR	      = 20;
	public const uint CMND_CODE_FAST_COMMIT_TGT_ADD_NEW_CLIENT	  = 21;
	public const uint CMND_CODE_FAST_COMMIT_CLIENT_ADD_PORT       = 22;
	public const uint CMND_CODE_FAST_COMMIT_HOST_ADD_NEW_IOGEN	  = 23;
	public const uint CMND_CODE_FAST_COMMIT_IOGEN_CHANGE_ATTR	  = 24;
	public const uint CMND_CODE_FAST_COMMIT_HOST_CHANGE_QDEPTH    = 25;
	
	public const uint CMND_CODE_GET_SNS				    = 26;
	
	public const uint CMND_CODE_LOAD_SAVE_TRACE_PORT_SELECTION  = 27;
	
	public const uint CMND_CODE_BAKCONF_LOAD_LIST			    = 28;
	public const uint CMND_CODE_BAKCONF_USE_IT				    = 29;
	public const uint CMND_CODE_BAKCONF_SAVE_IT				    = 30;	
	
	public const uint CMND_CODE_DUMMY					= 0xff;
	// Command Codes
	// The agent's names for the command codes above
	public const uint ssCmd_login = CMND_CODE_CLIENT_LOGIN;
	public const uint ssCmd_engine_populate = CMND_CODE_POPULATE_ENG;
	public const uint ssCmd_lock_engine = CMND_CODE_LOCK_ENG;
	public const uint ssCmd_unlock_engine = CMND_CODE_UNLOCK_ENG;
	public const uint ssCmd_run_eng = CMND_CODE_START_ENG;
	public const uint ssCmd_pause_eng = CMND_CODE_PAUSE_ENG;
	public const uint ssCmd_stop_eng = CMND_CODE_STOP_ENG;
	public const uint ssCmd_load_eng = CMND_CODE_LOAD_ENG_ONLINE;
	public const uint ssCmd_load_eng_offline = CMND_CODE_LOAD_ENG_OFFLINE;
	public const uint ssCmd_save_eng = CMND_CODE_SAVE_ENG;
	public const uint ssCmd_trace = CMND_CODE_START_TRACE;
	public const uint ssCmd_stop_trace = CMND_CODE_STOP_TRACE;
	public const uint ssCmd_fc_newLun = CMND_CODE_FAST_COMMIT_ASSIGN_NEW_DEV;
	public const uint ssCmd_fc_luAdd = CMND_CODE_FAST_COMMIT_LU_ADD_NEW_LUN;
	public const uint ssCmd_fc_luAttrChange = CMND_CODE_FAST_COMMIT_LU_CHANGE_ATTR;
	public const uint ssCmd_fc_luhosaNew = CMND_CODE_FAST_COMMIT_TGT_ADD_NEW_CLIENT;
	public const uint ssCmd_fc_luhosaAddPort = CMND_CODE_FAST_COMMIT_CLIENT_ADD_PORT;
	public const uint ssCmd_hs_newIogen = CMND_CODE_FAST_COMMIT_HOST_ADD_NEW_IOGEN;
	public const uint ssCmd_iogen_attrChange = CMND_CODE_FAST_COMMIT_IOGEN_CHANGE_ATTR;
	public const uint ssCmd_hs_chQdepth = CMND_CODE_FAST_COMMIT_HOST_CHANGE_QDEPTH;
	public const uint ssCmd_loadBackupConfigList = CMND_CODE_BAKCONF_LOAD_LIST;
	public const uint ssCmd_useSelectedBackupConfig = CMND_CODE_BAKCONF_USE_IT;
	public const uint ssCmd_saveBackupConfig = CMND_CODE_BAKCONF_SAVE_IT;
	
	// Status
	public const uint STATUS_GOOD					    = 0x0;
	/// <summary>
	/// A status is either good (0) or fail (1); the reason codes below give the detail.
	/// </summary>
	public const uint STATUS_FAIL					    = 0x1;
	// Status
	
	// Reason Code
	public const uint STS_REASON_NONE			            =  0;
	/// <summary>
	/// From 9 to 30, and for 1 and 3 to 7, a reason code has the same number as the command it
	/// reports on. For example, CMND_CODE_GET_SNS and STS_REASON_UNABLE_GET_SNS are both 26. Reason
	/// 2 (timeout) and reason 8 (forwarding) do not line up with commands 2 and 8.
	/// </summary>
	public const uint STS_REASON_UNABLE_DO_LOGIN			=  1;
	public const uint STS_REASON_TIMEOUT					=  2;
	
	public const uint STS_REASON_UNABLE_LOCK_ENG 		    =  3;
	public const uint STS_REASON_UNABLE_UNLOCK_ENG 		    =  4;
	
	public const uint STS_REASON_UNABLE_START_ENG 	        =  5;
	public const uint STS_REASON_UNABLE_PAUSE_ENG 	        =  6;
	public const uint STS_REASON_UNABLE_STOP_ENG 		    =  7;
	
	public const uint STS_REASON_UNABLE_FWD_CMND 		    =  8;
	
	public const uint STS_REASON_UNABLE_LOAD_ENG 		    =  9;
	public const uint STS_REASON_UNABLE_SAVE_ENG 		    =  10;
	
	public const uint STS_REASON_UNABLE_START_TRACE         =  11;
	public const uint STS_REASON_UNABLE_STOP_TRACE          =  12;
	public const uint STS_REASON_UNABLE_COLLECT_TRACE       =  13;
	
	public const uint STS_REASON_UNABLE_GET_DEV_IOSTATS     =  14;
	
	public const uint STS_REASON_UNABLE_FAST_COMMIT_ENABLE_IOGEN      =  15;
	public const uint STS_REASON_UNABLE_FAST_COMMIT_DISABLE_IOGEN     =  16;
	public const uint STS_REASON_UNABLE_FAST_COMMIT_ASSIGN_NEW_DEV    =  17;
	public const uint STS_REASON_UNABLE_FAST_COMMIT_SCAN_SDEV         =  18;
	public const uint STS_REASON_UNABLE_FAST_COMMIT_LU_ADD_NEW_LUN    =  19;
	public const uint STS_REASON_UNABLE_FAST_COMMIT_LU_CHANGE_ATTR    =  20;
	public const uint STS_REASON_UNABLE_FAST_COMMIT_TGT_ADD_NEW_CLIENT=  21;
	public const uint STS_REASON_UNABLE_FAST_COMMIT_CLIENT_ADD_PORT   =  22;
	public const uint STS_REASON_UNABLE_FAST_COMMIT_HOST_ADD_NEW_IOGEN=  23;
	public const uint STS_REASON_UNABLE_FAST_COMMIT_IOGEN_CHANGE_ATTR =  24;
	public const uint STS_REASON_UNABLE_FAST_COMMIT_HOST_CHANGE_QDEPTH=  25;
	
	public const uint STS_REASON_UNABLE_GET_SNS             =  26;
	
	public const uint STS_REASON_UNABLE_LOAD_SAVE_TRACE_PORT_SELECTION=  27;
	
	public const uint STS_REASON_UNABLE_BAKCONF_LOAD_LIST   =  28;
	public const uint STS_REASON_UNABLE_BAKCONF_USE_IT      =  29;
	public const uint STS_REASON_UNABLE_BAKCONF_SAVE_IT     =  30;
	
	// Reason Code
	
	// Flags
	public const uint FLAGS_NONE						= 0;
	/// <summary>
	/// The request, response and forward flags are distinct bits, so one flags word can carry more
	/// than one of them.
	/// </summary>
	public const uint FLAGS_REQUEST					    = 0x1;
	public const uint FLAGS_RESPONSE					= 0x2;
	public const uint FLAGS_FORWARD					    = 0x4;
	// Flags
	
	// Connection Types
	public const uint CONN_TYPE_NONE					= 0;
	/// <summary>
	/// Connection types name both ends, so CON2ENG (1) and ENG2CON (3) are different values for the
	/// two directions.
	/// </summary>
	public const uint CONN_TYPE_CON2ENG				    = 1;
	public const uint CONN_TYPE_CON2AGENT				= 2;
	public const uint CONN_TYPE_ENG2CON				    = 3;
	public const uint CONN_TYPE_ENG2AGENT				= 4;
	public const uint CONN_TYPE_AGENT2CON				= 5;
	public const uint CONN_TYPE_AGENT2ENG				= 6;
	
	// Client Types
	public const uint CLIENT_TYPE_NONE				    = 0;
	/// <summary>
	/// Client types use 1 for console and 2 for engine, a different numbering from the NODE_TYPE
	/// values above.
	/// </summary>
	public const uint CLIENT_TYPE_CONSOLE				= 1;
	public const uint CLIENT_TYPE_ENGINE				= 2;
	
	// Time Out
	public const uint DEF_CMND_TIMEOUT				    = 15;
	/// <summary>
	/// The command timeout default (15) is larger than the session timeout default (10); units are
	/// not given by this code.
	/// </summary>
	public const uint DEF_SESS_TIMEOUT				    = 10;

    // Command Source
    public const uint CMND_SOURCE_NONE = 0;
    /// <summary>
    /// Command sources are ordinals 0 to 4.
    /// </summary>
    public const uint CMND_SOURCE_ENGCTRL = 1;
    public const uint CMND_SOURCE_CONSOLE_MAIN = 2;
    public const uint CMND_SOURCE_AGENT = 3;
    public const uint CMND_SOURCE_ENGINE = 4;

    // SAN data base max limits
	public const int MAX_NUM_VPORT               = 64;
    public const int MAX_NUM_LEP                 = 16;
	public const int MAX_NUM_VSAN                = 4096;
	/// <summary>
	/// 256 - 16 - 1 = 239 switches per VSAN.
	/// </summary>
	public const int MAX_NUM_VSAN_SW             = (256 - 16 - 1);
	public const int MAX_NUM_SW					 = 4;
	public const int MAX_NUM_SW_MOD				 = 8;
	public const int MAX_NUM_SW_MOD_PORT		 = 64;
	public const int MAX_NUM_SW_PORT_LEP         = 16;
    public const int MAX_NUM_SW_PORT_LEP_VP      = 64;
	public const int MAX_HOST_CNT				 = 64;
	/// <summary>
	/// Devices, switches and MAX_NUM_SW are each capped at 4.
	/// </summary>
	public const int MAX_DEVICE_CNT				 = 4;
	public const int MAX_SWITCH_CNT				 = 4;
	
	public const int MAX_NUM_HOST_HBA            = 4;
	public const int MAX_NUM_HOST_HBA_PORT       = 4;
	
	/// <summary>
	/// A device has up to 16 front-end modules with 8 ports each, 128 port slots per device.
	/// </summary>
	public const int MAX_NUM_DEV_FEIB            = 16;
	public const int MAX_NUM_DEV_FEIB_PORT       = 8;
	
	public const int MAX_NUM_VSAN_SW_MOD_AREA    = 32;
	// SAN data base max limits
	
	// Port up down events
    public const uint EV_PORT_NONE  = 0;
    /// <summary>
    /// Port and link events are ordinals from 0 to 8.
    /// </summary>
    public const uint EV_PORT_DOWN  = 1; 
    public const uint EV_PORT_DOWN_TRY= 2;
    public const uint EV_PORT_UP    = 3;
    public const uint EV_PORT_UP_TRY= 4;
    public const uint EV_PORT_RESET = 5;
    public const uint EV_LINK_RESET = 6;
    public const uint EV_LINK_DOWN  = 7;
    public const uint EV_LINK_UP    = 8;

    /// <summary>
    /// VEN_ID_SIMS_SW and VEN_ID_SIMS_HBA below share the same value, so a vendor id alone does not
    /// say whether it came from a switch or an HBA.
    /// </summary>
    public const uint VEN_ID_CSCO_SW = 0xDEC; // Cisco
    public const uint VEN_ID_BRCD_SW = 0x6069; // Brocade
    public const uint VEN_ID_QLGC_SW = 0xC0DD;
    public const uint VEN_ID_SIMS_SW = 0x5185A0; // SIM's

    public const uint VEN_ID_QLGC_HBA = 0x1B32;
    public const uint VEN_ID_ELEX_HBA = 0xC9; // EMULEX
    public const uint VEN_ID_SIMS_HBA = 0x5185A0; // SIM's


    public const uint PORT_TYPE_UNKNOWN = 0;
    public const uint PORT_TYPE_NODE    = 1;
    public const uint PORT_TYPE_FABRIC  = 2;
    public const uint PORT_TYPE_ISL     = 3;
    public const uint PORT_TYPE_NODE_PROXY= 4;

    public const uint SFP_TYPE_NONE    = 0;
    /// <summary>
    /// SFP type codes are not contiguous (0 to 3, then 17 and 33), so they cannot index a small
    /// array.
    /// </summary>
    public const uint SFP_TYPE_2G      = 1;
    public const uint SFP_TYPE_4G      = 2;
    public const uint SFP_TYPE_8G_SFP_PLUS = 3;
    public const uint SFP_TYPE_10G_SFP_PLUS  = 17;
    public const uint SFP_TYPE_10G_SFP_TWINAX= 33;
	
    public const uint TOPO_UNKNOWN = 0;
    public const uint TOPO_P2P     = 1;
    public const uint TOPO_AUTO    = 2;

    public const uint DATA_RATE_NONE   = 0;
    public const uint DATA_RATE_2G     = 1;
    /// <summary>
    /// DATA_RATE_AUTO (2) sits between 2G (1) and 4G (3), so comparing these values numerically
    /// does not order them by speed.
    /// </summary>
    public const uint DATA_RATE_AUTO   = 2;
    public const uint DATA_RATE_4G     = 3;
    public const uint DATA_RATE_8G     = 4;
    public const uint DATA_RATE_10G    = 5;

    public const uint LINK_STS_UNKNOWN = 0;
    /// <summary>
    /// Link status 0 is unknown, so an unset field never reads as online or offline.
    /// </summary>
    public const uint LINK_STS_ONLINE  = 1;
    public const uint LINK_STS_OFFLINE = 2;

    public const uint PORT_PROTO_FC    = 0;
    public const uint PORT_PROTO_FCOE  = 1;
	// Port up down events

	public const int MX_LINK_TYPE_NONE	 = 0;
	/// <summary>
	/// The MX link types use the same numbers as the SW link types and ENTITY_TYPE values below: 1
	/// for host, 2 for device, 3 for switch or ISL.
	/// </summary>
	public const int MX_LINK_TYPE_HOST	 = 1;
	public const int MX_LINK_TYPE_DEV	 = 2;
	public const int MX_LINK_TYPE_SW	 = 3;
	
	/// <summary>
	/// uint.MaxValue, the same sentinel as INVALID_DEVICE_ID.
	/// </summary>
	public const uint INVALID_MX_ID = uint.MaxValue;
	
	public const int SW_LINK_TYPE_NONE	 = 0;
	public const int SW_LINK_TYPE_HOST	 = 1;
	public const int SW_LINK_TYPE_DEV	 = 2;
	public const int SW_LINK_TYPE_ISL	 = 3;
	
	public const int ENTITY_TYPE_NONE    = 0;
	public const int ENTITY_TYPE_HOST    = 1;
	public const int ENTITY_TYPE_DEV     = 2;
	public const int ENTITY_TYPE_SW	     = 3;
	
	/// <summary>
	/// Index sentinel, uint.MaxValue (4294967295).
	/// </summary>
	public const uint INVALID_INDEX = uint.MaxValue;
	
	public const int NPORT_FUNC_UNKNOWN    = 0;
	/// <summary>
	/// N-port function codes are ordinals 0 to 2.
	/// </summary>
	public const int NPORT_FUNC_TGT        = 1;
	public const int NPORT_FUNC_INIT       = 2;
	
	// FCOE Sofs and Eofs
	public const byte FCOE_SOFf	    = 0x28;
	/// <summary>
	/// Single-byte start-of-frame and end-of-frame codes for FCoE frames, kept as byte constants.
	/// </summary>
	public const byte FCOE_SOFi2	= 0x2d;
    public const byte FCOE_SOFn2	= 0x35;
	public const byte FCOE_SOFi3	= 0x2e;
    public const byte FCOE_SOFn3	= 0x36;

	public const byte FCOE_EOFn	    = 0x41;
	public const byte FCOE_EOFt	    = 0x42;
	public const byte FCOE_EOFni	= 0x49;
    public const byte FCOE_EOFa	    = 0x50;

    public const int LOGI_UNAVAILABLE  = 0;
    /// <summary>
    /// Login states are ordinals 0 to 5, running from unavailable through PLOGI and PRLI to logout
    /// pending.
    /// </summary>
    public const int PLOGI_PENDING     = 1;
    public const int PLOGI_COMPLETE    = 2;
    public const int PRLI_PENDING      = 3;
    public const int PRLI_COMPLETE     = 4;
    public const int LOGO_PENDING      = 5;
	
	// Protocol
    public const uint TRACE_PROTO_NONE		     = 0;
    /// <summary>
    /// Trace protocol ordinals; TRACE_PROTO_NONE is 0.
    /// </summary>
    public const uint TRACE_PROTO_FC			 = 0x1;
	public const uint TRACE_PROTO_FCOE			 = 0x2;
    public const uint TRACE_PROTO_FIP			 = 0x3;

    public const uint TRACE_CMND_CODE_NONE                  = 0x0;
    /// <summary>
    /// The trace command codes for all protocols share one uint space, and the groups use separate
    /// ranges so they do not collide. ELS codes are small values up to 0x62. CT requests are 0x112
    /// to 0x21F, and CT replies are 0x8001 and 0x8002. FIP codes are 0x10001 to 0x40002, SCSI
    /// inquiry-style codes 0xFFFF0001 to 0xFFFF0006, and FCP phases 0xFFFFFF01 to 0xFFFFFF07.
    /// </summary>
    public const uint TRACE_CMND_CODE_FLOGI                 = 0x4;
    public const uint TRACE_CMND_CODE_PLOGI                 = 0x3;
    public const uint TRACE_CMND_CODE_PRLI                  = 0x20;
    public const uint TRACE_CMND_CODE_ELS_ACC               = 0x2;
    public const uint TRACE_CMND_CODE_ELS_RJT               = 0x1;
    public const uint TRACE_CMND_CODE_FDISC                 = 0x51;
    public const uint TRACE_CMND_CODE_LOGO                  = 0x5;

    public const uint TRACE_CMND_CODE_SCR                   = 0x62;
    public const uint TRACE_CMND_CODE_RFT_ID                = 0x217;
    public const uint TRACE_CMND_CODE_RFF_ID                = 0x21F;
    public const uint TRACE_CMND_CODE_RNN_ID                = 0x213;
    public const uint TRACE_CMND_CODE_RSPN_ID               = 0x218;

    public const uint TRACE_CMND_CODE_GID_FT                = 0x171;
    public const uint TRACE_CMND_CODE_GPN_FT                = 0x172;
    public const uint TRACE_CMND_CODE_GID_PT                = 0x1A1;

    public const uint TRACE_CMND_CODE_GPN_ID                = 0x112;
    public const uint TRACE_CMND_CODE_GNN_ID                = 0x113;
    public const uint TRACE_CMND_CODE_GFF_ID                = 0x11F;
    public const uint TRACE_CMND_CODE_GID_FF                = 0x1F1;

    public const uint TRACE_CMND_CODE_CT_ACC                = 0x8002;
    public const uint TRACE_CMND_CODE_CT_RJT                = 0x8001;

    /// <summary>
    /// The FCP codes put their low byte under an all-ones prefix, 0xFFFFFF00 plus 1 to 7.
    /// </summary>
    public const uint TRACE_CMND_CODE_FCP_CMND              = 0xFFFFFF06;
    public const uint TRACE_CMND_CODE_FCP_XFER_RDY          = 0xFFFFFF05;
    public const uint TRACE_CMND_CODE_FCP_DATA              = 0xFFFFFF01;
    public const uint TRACE_CMND_CODE_FCP_RSP               = 0xFFFFFF07;
    public const uint TRACE_CMND_CODE_FCP_CONF              = 0xFFFFFF03;

    public const uint TRACE_CMND_CODE_INQ_STD               = 0xFFFF0001;
    public const uint TRACE_CMND_CODE_INQ_PAGE_0            = 0xFFFF0002;
    public const uint TRACE_CMND_CODE_INQ_PAGE_80           = 0xFFFF0003;
    public const uint TRACE_CMND_CODE_INQ_PAGE_83           = 0xFFFF0004;
    public const uint TRACE_CMND_CODE_RPT_LUNS              = 0xFFFF0005;
    public const uint TRACE_CMND_CODE_RD_CAP                = 0xFFFF0006;

    public const uint TRACE_CMND_CODE_FIP_DISC_SOL          = 0x10001;
    public const uint TRACE_CMND_CODE_FIP_DISC_ADV          = 0x10002;
    public const uint TRACE_CMND_CODE_FIP_LS_REQ            = 0x20001;
    public const uint TRACE_CMND_CODE_FIP_LS_RLY            = 0x20002;
    public const uint TRACE_CMND_CODE_FIP_KEEP_ALIVE        = 0x30001;
    public const uint TRACE_CMND_CODE_FIP_CLR_VLINK         = 0x30002;
    public const uint TRACE_CMND_CODE_FIP_VLAN_DISC         = 0x40001;
    public const uint TRACE_CMND_CODE_FIP_VLAN_NOTIFY       = 0x40002;

    // Common Command DescriptionBlock(CDB) OpCodes namespace

    /// <summary>
    /// // CDB OpCodes is all command set. 
    /// </summary>
    public const byte TEST_UNIT_READY     = 0x00;
    /// <summary>
    /// Some opcodes share a value: REASSIGN_BLOCKS and INIT_ELEMENT_STATUS are both 0x07, SEEK_10
    /// and POSITION_TO_ELEMENT are both 0x2B, and PRE_FETCH and READ_POSITION are both 0x34. A byte
    /// switch cannot use both names of a pair as case labels.
    /// </summary>
    public const byte REZERO_UNIT         = 0x01;
    public const byte REQUEST_SENSE       = 0x03;
    public const byte FORMAT_UNIT         = 0x04;
    public const byte READ_BLOCK_LIMITS   = 0x05;
    public const byte REASSIGN_BLOCKS     = 0x07;
    public const byte INIT_ELEMENT_STATUS = 0x07;
    public const byte READ_6              = 0x08;
    public const byte WRITE_6             = 0x0A;
    public const byte SEEK_6              = 0x0B;
    public const byte READ_REVERSE        = 0x0F;
    public const byte WRITE_FILEMARKS     = 0x10;
    public const byte SPACE               = 0x11;
    public const byte INQUIRY             = 0x12;
    public const byte RECOVER_BUFFERED_DATA = 0x14;
    public const byte MODE_SELECT         = 0x15;
    public const byte RESERVE             = 0x16;
    public const byte RELEASE             = 0x17;
    public const byte COPY                = 0x18;
    public const byte ERASE               = 0x19;
    public const byte MODE_SENSE          = 0x1A;
    public const byte START_STOP          = 0x1B;
    public const byte RECEIVE_DIAGNOSTIC  = 0x1C;
    public const byte SEND_DIAGNOSTIC     = 0x1D;
    public const byte ALLOW_MEDIUM_REMOVAL= 0x1E;
    public const byte SET_WINDOW          = 0x24;
    public const byte READ_CAPACITY       = 0x25;
    public const byte READ_10             = 0x28;
    public const byte WRITE_10            = 0x2A;
    public const byte SEEK_10             = 0x2B;
    public const byte POSITION_TO_ELEMENT = 0x2B;
    public const byte WRITE_VERIFY        = 0x2E;
    public const byte VERIFY              = 0x2F;
    public const byte SEARCH_HIGH         = 0x30;
    public const byte SEARCH_EQUAL        = 0x31;
    public const byte SEARCH_LOW          = 0x32;
    public const byte SET_LIMITS          = 0x33;
    public const byte PRE_FETCH           = 0x34;
    public const byte READ_POSITION       = 0x34;
    public const byte SYNCHRONIZE_CACHE   = 0x35;
    public const byte LOCK_UNLOCK_CACHE   = 0x36;
    public const byte READ_DEFECT_DATA    = 0x37;
    public const byte MEDIUM_SCAN         = 0x38;
    public const byte COMPARE             = 0x39;
    public const byte COPY_VERIFY         = 0x3A;
    public const byte WRITE_BUFFER        = 0x3B;
    public const byte READ_BUFFER         = 0x3C;
    public const byte UPDATE_BLOCK        = 0x3D;
    public const byte READ_LONG           = 0x3E;
    public const byte WRITE_LONG          = 0x3F;
    public const byte CHANGE_DEFINITION   = 0x40;
    public const byte WRITE_SAME          = 0x41;
    public const byte READ_TOC            = 0x43;
    public const byte LOG_SELECT          = 0x4C;
    public const byte LOG_SENSE           = 0x4D;
    public const byte MODE_SELECT_10      = 0x55;
    public const byte RESERVE_10          = 0x56;
    public const byte RELEASE_10          = 0x57;
    public const byte MODE_SENSE_10       = 0x5A;
    public const byte PERSIST_RESERVE_IN  = 0x5E;
    public const byte PERSIST_RESERVE_OUT = 0x5F;
    public const byte REPORT_LUNS         = 0xA0;
    public const byte MOVE_MEDIUM         = 0xA5;
    public const byte EXCHANGE_MEDIUM     = 0xA6;
    public const byte READ_12             = 0xA8;
    public const byte WRITE_12            = 0xAA;
    public const byte WRITE_VERIFY_12     = 0xAE;
    public const byte SEARCH_HIGH_12      = 0xB0;
    public const byte SEARCH_EQUAL_12     = 0xB1;
    public const byte SEARCH_LOW_12       = 0xB2;
    /// <summary>
    /// READ_ELEMENT_STATUS (0xB8) comes before SEND_VOLUME_TAG (0xB6), and the 16-byte commands
    /// follow 0xEA, so this list is not sorted by value.
    /// </summary>
    public const byte READ_ELEMENT_STATUS = 0xB8;
    public const byte SEND_VOLUME_TAG     = 0xB6;
    public const byte WRITE_LONG_2        = 0xEA;
    public const byte READ_16             = 0x88;
    public const byte WRITE_16            = 0x8A;
    public const byte VERIFY_16           = 0x8F;
    public const byte READ_CAPACITY_16    = 0x9E;

    /// <summary>
    /// Get mDevTyp based on Module & device index.
    /// </summary>
    static public int ssGetMxIdByIdxAndType(int devType, int entityIdx, int modIdx, int portIdx) {
        // Builds one flat id for a port from its entity type, entity index, module index and port
        // index, laying hosts first, then devices, then switches. Within each kind the id is
        // entity × (modules × ports) + module × ports + port. A devType other than host, device or
        // switch leaves devId at INVALID_DEVICE_ID.
        uint devId = SsConst.INVALID_DEVICE_ID;

        switch (devType) {
        case SsConst.ENTITY_TYPE_HOST:
            // Each host spans 4 HBAs × 4 ports = 16 ids; host 2, HBA 1, port 3 gives 2×16 + 1×4 +
            // 3 = 39.
            devId = (uint)(entityIdx*SsConst.MAX_NUM_HOST_HBA*SsConst.MAX_NUM_HOST_HBA_PORT + modIdx*SsConst.MAX_NUM_HOST_HBA_PORT + portIdx);
            break;
        case SsConst.ENTITY_TYPE_DEV: // There are 1024 Host MX devices defined before dev MX devices
            // Each device spans 16 × 8 = 128 ids after the 64 × 16 = 1024 host ids; device 1,
            // module 2, port 3 gives 128 + 16 + 3 + 1024 = 1171.
            devId = (uint)(entityIdx*SsConst.MAX_NUM_DEV_FEIB*SsConst.MAX_NUM_DEV_FEIB_PORT + modIdx*SsConst.MAX_NUM_DEV_FEIB_PORT + portIdx + SsConst.MAX_HOST_CNT*SsConst.MAX_NUM_HOST_HBA*SsConst.MAX_NUM_HOST_HBA_PORT);
            break;
        case SsConst.ENTITY_TYPE_SW: // There are 1024 Host and 512 Dev MX devices defined before Sw ones
            // Each switch spans 8 × 64 = 512 ids after 1024 host and 4 × 128 = 512 device ids;
            // switch 0, module 0, port 0 is 1536.
            devId = (uint)(entityIdx*SsConst.MAX_NUM_SW_MOD*SsConst.MAX_NUM_SW_MOD_PORT + modIdx*SsConst.MAX_NUM_SW_MOD_PORT + portIdx + SsConst.MAX_HOST_CNT*SsConst.MAX_NUM_HOST_HBA*SsConst.MAX_NUM_HOST_HBA_PORT + SsConst.MAX_DEVICE_CNT*SsConst.MAX_NUM_DEV_FEIB*SsConst.MAX_NUM_DEV_FEIB_PORT);
            break;
        }

        // For an unknown type, uint.MaxValue cast to int becomes -1 under C#'s default unchecked
        // conversion, so callers see -1 rather than a large positive number.
        return (int)devId;
    }

    /// <summary>
    /// Reads the first eight bytes as a big-endian 64-bit value: wwn[0] becomes the top byte, and
    /// any bytes past index 7 are ignored. For example, 10 00 00 00 00 00 00 01 gives
    /// 0x1000000000000001.
    /// </summary>
    static public ulong ssWwnToUint64(byte[] wwn) {

        return (((ulong)wwn[0] << 56) | ((ulong)wwn[1] << 48) | ((ulong)wwn[2] << 40) | ((ulong)wwn[3] << 32) | ((ulong)wwn[4] << 24) | ((ulong)wwn[5] << 16) | ((ulong)wwn[6] << 8) | (ulong)wwn[7]);
    }

    /// <summary>
    /// The inverse of ssWwnToUint64: it writes the top byte of inm into wwn[0] and the lowest into
    /// wwn[7], filling the caller's array in place, which needs at least eight elements.
    /// </summary>
    static public void ssUint64ToWwn(ulong inm, byte[] wwn) {

        wwn[0] = (byte)((inm >> 56) & 0xff);
        wwn[1] = (byte)((inm >> 48) & 0xff);
        wwn[2] = (byte)((inm >> 40) & 0xff);
        wwn[3] = (byte)((inm >> 32) & 0xff);
        wwn[4] = (byte)((inm >> 24) & 0xff);
        wwn[5] = (byte)((inm >> 16) & 0xff);
        wwn[6] = (byte)((inm >> 8) & 0xff);
        wwn[7] = (byte)(inm&0xff);
    }

    static public uint ssHexStringToUint(string hexString) {

        // NumberStyles.HexNumber takes bare hex digits with optional surrounding white space but
        // no 0x prefix, so "1F" gives 31. Non-hex text throws FormatException, and more than eight
        // significant digits throw OverflowException.
        uint uintValue = uint.Parse(hexString, System.Globalization.NumberStyles.HexNumber);
 
        return uintValue;
    }

    /// <summary>
    /// Rewrites the whole file with origLine replaced by newLine on each qualifying line. A line
    /// qualifies if it contains origLine and its first character is not '#', ';', a space or a tab,
    /// so comments and indented lines keep their text.
    /// </summary>
    static public void ssModifyOneLineInFile(string fileName, string origLine, string newLine) {

        var sb = new System.Text.StringBuilder();	// stringbuilder is a strings that can be modified
        string endChange;

        string[] lines = System.IO.File.ReadAllLines(fileName);
        foreach (var line in lines) {
            // Contains is tested first, so line[0] is only read for lines that contain origLine.
            if (line.Contains(origLine) && (line[0] != '#') && (line[0] != ';') && (line[0] != ' ') && (line[0] != '\t')) {
                // string.Replace changes every occurrence within the line, not just the first.
                endChange = line.Replace(origLine, newLine);
                sb.Append(endChange + "\n");
            } else {
                sb.Append(line + "\n");
            }
        }
        // Lines are rejoined with "\n" after each one, so the file always ends with a newline and
        // any CRLF line endings become LF.
        System.IO.File.WriteAllText(fileName, sb.ToString());
    }

    /// <summary>
    /// Copies every line and, after each qualifying line that contains lastLine, inserts newLine.
    /// The first-character rules are the same as in ssModifyOneLineInFile. If several lines
    /// qualify, newLine is inserted once after each of them, and if none do, the file is rewritten
    /// unchanged apart from line endings.
    /// </summary>
    static public void ssAddOneLineInFile(string fileName, string lastLine, string newLine) {

        var sb = new System.Text.StringBuilder();	// stringbuilder is a strings that can be modified

        string[] lines = System.IO.File.ReadAllLines(fileName);
        foreach (var line in lines) {
            if (line.Contains(lastLine) && (line[0] != '#') && (line[0] != ';') && (line[0] != ' ') && (line[0] != '\t')) {
                sb.Append(line + "\n");
                sb.Append(newLine + "\n");
            } else {
                sb.Append(line + "\n");
            }
        }
        System.IO.File.WriteAllText(fileName, sb.ToString());
    }

    /// <summary>
    /// Returns the text after key on the first matching line, or "" if no line matches. findStr is
    /// set to true only on a match and is otherwise left as the caller set it, so callers must
    /// initialise it to false. Errors are rethrown as a plain Exception whose message is prefixed
    /// with this method's name.
    /// </summary>
    static public string ssGetStringValueFromFileByKeyword(string fileName, string key, ref bool findStr) {

        System.Reflection.MethodBase ssGetStringValueFromFileByKeyword = System.Reflection.MethodBase.GetCurrentMethod();
        string mForHeader = "("+ssGetStringValueFromFileByKeyword.Name+") >> ";
        bool mFdOpen = false;

        System.IO.StreamReader file = null;
        string mStr = "";

        try {
            file = System.IO.File.OpenText(fileName);
            mFdOpen = true;

            string line;
            while ((line = file.ReadLine()) != null) {
                // Empty lines and lines whose first character is '#' are skipped before any
                // matching.
                if (line.Length == 0) continue;
                if (line.Length > 0 && line[0] == '#') continue;

                // All white space is removed before matching, so "speed = 8" and "speed=8" both
                // match key "speed=".
                string processed = ssRemoveWhiteSpaces(line);
                if (processed.Contains(key)) {
                    // The value is taken as everything after the first key.Length characters,
                    // which is the text after the key when the key starts the line. With "speed=8"
                    // and key "speed=", this gives "8".
                    mStr = processed.Substring(key.Length, processed.Length-key.Length);
                    findStr = true;
                    break;
                }
            }
            // The flag is cleared after a normal Close so the catch block does not close the
            // reader a second time.
            file.Close();
            mFdOpen = false;
        } catch (System.Exception deb) {
            // Any failure, including a missing file, closes an open reader and is rewrapped as
            // System.Exception, so the original exception type is lost and only the message
            // remains.
            if (file != null && mFdOpen == true) file.Close();
            throw new System.Exception(mForHeader + deb.Message);
        }
        return mStr;
    }

    static public int ssGetIntValueFromFileByKeyword(string fileName, string key) {
            
        System.Reflection.MethodBase ssGetIntValueFromFileByKeyword = System.Reflection.MethodBase.GetCurrentMethod();
        string mForHeader = "(" + ssGetIntValueFromFileByKeyword.Name + ") >> ";

        int mInt = 0;

        try {
            bool findStr = false;
            string mStr = ssGetStringValueFromFileByKeyword(fileName, key, ref findStr);
            // An absent key or empty value returns 0, the same as a stored 0. A non-numeric value
            // makes Convert.ToInt32 throw, and the message then carries this method's prefix in
            // front of the inner one.
            if (mStr != "") mInt = System.Convert.ToInt32(mStr);
        } catch (System.Exception deb) {
            throw new System.Exception(mForHeader + deb.Message);
        }
        return mInt;
    }
    
    static public string ssRemoveWhiteSpaces(string srcStr) {
        // \s+ matches runs of any white space, including inside the text, so "a b\tc" becomes
        // "abc", not just a trimmed string.
        return Regex.Replace(srcStr, @"\s+", "");
   }

   // Convert byte buffer to a actual size string based on the byte count
   static public string ssByteArrayToString(byte[] byArray, int actualSize) {
        // Decodes the first actualSize bytes as UTF-8 into a char array of exactly actualSize
        // slots. Multi-byte sequences yield fewer chars than bytes, and the unused slots stay
        // '\0', so the returned string is always actualSize long. Zero bytes in the buffer also
        // come out as '\0' characters rather than ending the string.
        char[] chars = new char[actualSize];
        System.Text.Decoder deco = System.Text.Encoding.UTF8.GetDecoder();
        deco.GetChars(byArray, 0, actualSize, chars, 0);
        string str = new string(chars);
        return str;
    }

    static public byte[] ssStringToByteArray(string str) {
        System.Text.ASCIIEncoding enco = new System.Text.ASCIIEncoding();
        // ASCIIEncoding replaces any character above 0x7F with '?' (0x3F), so one byte is produced
        // per char.
        return enco.GetBytes(str);
    }

    /// <summary>
    /// Replaces myStr with a hex dump of size bytes starting at b[offset]: a column header and a
    /// dashed rule, then 16 two-digit uppercase values per row separated by two spaces.
    /// </summary>
    static public void ssDumpBuffer(byte[] b, int offset, uint size, ref string myStr) {

        System.Reflection.MethodBase ssDumpBuffer = System.Reflection.MethodBase.GetCurrentMethod();
        string mForHeader = "(" + ssDumpBuffer.Name + ") >> ";

        try {
            myStr  = " 0   1   2   3   4   5   6   7   8   9  Ah  Bh  Ch  Dh  Eh  Fh\n";
            myStr += "--------------------------------------------------------------\n";
            uint i = 0;
            while (i<size) {
                byte c = b[i+offset];
                myStr += c.ToString("X2");
                i++;
                // The check comes after i++, so every 16th byte ends its row with "\n" instead of
                // the separator.
                if ( i%16 == 0 ) {
                    myStr += "\n";
                } else {
                    myStr += "  ";
                }
            }
            // With size 20, the last row holds 4 bytes followed by a separator, and this adds the
            // closing newline. With size 16 or 0 nothing is added here.
            if ( i%16 != 0 ) myStr += "\n";
        } catch (System.Exception deb) {
           // Indexing past the end of b, when offset + size exceeds its length, surfaces here as
           // an Exception prefixed with this method's name.
           throw new System.Exception(mForHeader + deb.Message);
        }
    }


	/// <summary>
	/// Makes sure destBuff can take srcStmSize bytes at offset, growing it if needed. On return,
	/// maxCopyCnt equals destBuff.Length - offset. Callers pass the buffer, offset and count by ref
	/// and copy the data themselves afterwards.
	/// </summary>
	static public void m_checkAndResizeXmitBuff(int srcStmSize, ref byte[] destBuff, ref int offset, ref int maxCopyCnt) {

        System.Reflection.MethodBase m_checkAndResizeXmitBuff = System.Reflection.MethodBase.GetCurrentMethod();
        string mForHeader = "("+m_checkAndResizeXmitBuff.Name+") >> ";

		try {
            // A negative offset always throws; a negative count is treated as 0.
            if (offset < 0) {
                throw new System.Exception("Incorrect buffer offset: " + destBuff.Length + ", " + offset);
            } else if (maxCopyCnt < 0) {  // MUST be called with max copy count
                maxCopyCnt = 0;
            }

            // If offset is past the end, the buffer is first grown to offset + maxCopyCnt so that
            // offset lies inside it.
            if (offset > destBuff.Length) {               // Resize to current offset +
                System.Array.Resize(ref destBuff, offset + maxCopyCnt);      // Copy Count to enable copying outside the call
            }

            // The free space after offset must equal maxCopyCnt exactly; any other mismatch is
            // rejected rather than corrected.
            if (maxCopyCnt != (destBuff.Length - offset)) {
                throw new System.Exception("Incorrect buffer params: " + destBuff.Length + ", " + offset + ", " + maxCopyCnt);
            }

            // No resize is needed when the data already fits, and destBuff is left as the same
            // array.
            if (srcStmSize <= maxCopyCnt) {
                return;
            }

            // The buffer grows by the shortfall only. With length 100, offset 60, count 40 and
            // source 70, the new length is 130 and maxCopyCnt becomes 70. Array.Resize copies the
            // existing contents into the new array.
            int tempValue = destBuff.Length + (srcStmSize - maxCopyCnt);
			System.Array.Resize(ref destBuff, tempValue);
			maxCopyCnt = destBuff.Length - offset;
		} catch (System.Exception deb) {
		   throw new System.Exception(mForHeader + deb.Message);
		}
	}

    /// <summary>
    /// Formats the first size bytes as uppercase two-digit hex joined by '-', so {0x0A, 0xFF} gives
    /// "0A-FF"; a size of 0 gives "".
    /// </summary>
    static public string ssDigiByteArrayToString(byte[] wwid, int size) {
        string name = "";

        for (int idx = 0; idx < size; idx++) {
            if (idx == (size - 1)) name += wwid[idx].ToString("X2");
            else name += wwid[idx].ToString("X2") + "-";
        }
        return name;
    }

    /// <summary>
    /// Formats the first eight bytes as uppercase hex separated by ':', for example
    /// "10:00:00:00:00:00:00:01"; an array shorter than eight returns "" and extra bytes are
    /// ignored.
    /// </summary>
    static public string ssWwnToString(byte[] wwn) {
        string name = "";

        if (wwn.Length < 8)
            return name;

        for (int idx = 0; idx <= 7; idx++) {
            if (idx == 7) name += wwn[idx].ToString("X2");
            else name += wwn[idx].ToString("X2") + ":";
        }
        return name;
    }

    /// <summary>
    /// Same as ssWwnToString but for six bytes, giving "AA:BB:CC:DD:EE:FF" style text; an array
    /// shorter than six returns "".
    /// </summary>
    static public string ssMacToString(byte[] mac) {
        string name = "";

        if (mac.Length < 6)
            return name;

        for (int idx = 0; idx <= 5; idx++) {
            if (idx == 5) name += mac[idx].ToString("X2");
            else name += mac[idx].ToString("X2") + ":";
        }
        return name;
    }

    /// <summary>
    /// Parses ASCII hex text into eight WWN bytes, two characters per byte, high digit first,
    /// skipping ':' separators. Parsing stops once eight bytes are filled, so anything after them
    /// is not read.
    /// </summary>
    static public void ssStr2Wwn(byte[] portNameStr, byte[] wwn) {
        int idx1 = 0;
        for (int idx2 = 0; idx2 < 8;) {
            byte nibble = portNameStr[idx1++];
            if (nibble >= '0' && nibble <= '9') {
                nibble -= Convert.ToByte('0');
            } else if (nibble >= 'a' && nibble <= 'f') {
                // 'a' is 97, so subtracting 87 maps 'a'..'f' to 10..15.
                nibble -= 87;
            } else if (nibble >= 'A' && nibble <= 'F') {
                // 'A' is 65, so subtracting 55 maps 'A'..'F' to 10..15.
                nibble -= 55;
            } else if (nibble == ':') {
                // A ':' in the first position of a pair is consumed without producing a byte, so
                // "10:00" reads '1','0', skips ':', then reads '0','0'.
                continue;
            }

            byte byte2 = portNameStr[idx1++];
            if (byte2 >= '0' && byte2 <= '9') {
                byte2 -= Convert.ToByte('0');
            } else if (byte2 >= 'a' && byte2 <= 'f') {
                byte2 -= 87;
            } else if (byte2 >= 'A' && byte2 <= 'F') {
                byte2 -= 55;
            } else if (byte2 == ':') {
                continue;
            }
            // The high digit is shifted four bits, so '1' and '0' give 0x10; idx2 advances only
            // when a byte is stored.
            wwn[idx2++] = Convert.ToByte(((nibble << 4) | byte2));
        }

    }

    /// <summary>
    /// Runs the same scan as ssStr2Wwn without storing anything. It returns false at the first
    /// character that is neither a hex digit nor ':', and true once eight hex pairs have been read.
    /// </summary>
    static public bool ssValidateWwnStr(byte[] portNameStrByArr) {

        bool isValidStr = true;

        int idx1 = 0;
        for (int idx2 = 0; idx2 < 8;) {
            byte nibble = portNameStrByArr[idx1++];
            if (nibble >= '0' && nibble <= '9') {
                nibble -= Convert.ToByte('0');
            } else if (nibble >= 'a' && nibble <= 'f') {
                nibble -= 87;
            } else if (nibble >= 'A' && nibble <= 'F') {
                nibble -= 55;
            } else if (nibble == ':') {
                continue;
            } else {
                // The first bad character ends the scan at once, so later text is never examined.
                isValidStr = false;
                break;
            }

           byte byte2 = portNameStrByArr[idx1++];
            if (byte2 >= '0' && byte2 <= '9') {
                byte2 -= Convert.ToByte('0');
            } else if (byte2 >= 'a' && byte2 <= 'f') {
                byte2 -= 87;
            } else if (byte2 >= 'A' && byte2 <= 'F') {
                byte2 -= 55;
            } else if (byte2 == ':') {
                continue;
            } else {
                isValidStr = false;
                break;
            }
        }
        return isValidStr;
    }

    /// <summary>
    /// Same parsing as ssStr2Wwn, producing six MAC bytes; "0a:1B:..." gives 0x0A, 0x1B and so on.
    /// </summary>
    static public void ssStr2Mac(byte[] macStr, byte[] mac) {
        int idx1 = 0;
        for (int idx2 = 0; idx2 < 6;) {
            byte nibble = macStr[idx1++];
            if (nibble >= '0' && nibble <= '9') {
                nibble -= Convert.ToByte('0');
            } else if (nibble >= 'a' && nibble <= 'f') {
                nibble -= 87;
            } else if (nibble >= 'A' && nibble <= 'F') {
                nibble -= 55;
            } else if (nibble == ':') {
                continue;
            }

            byte byte2 = macStr[idx1++];
            if (byte2 >= '0' && byte2 <= '9') {
                byte2 -= Convert.ToByte('0');
            } else if (byte2 >= 'a' && byte2 <= 'f') {
                byte2 -= 87;
            } else if (byte2 >= 'A' && byte2 <= 'F') {
                byte2 -= 55;
            } else if (byte2 == ':') {
                continue;
            }
            mac[idx2++] = Convert.ToByte(((nibble << 4) | byte2));
        }

    }
}
}
