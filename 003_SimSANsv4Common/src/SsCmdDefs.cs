namespace SimSANs_v4_Common
{
    /// <summary>
    /// The agent's names for the packet header values; each one is the SsConst value of the same meaning.
    /// </summary>
    public static class SsPacketDefs
    {
        public const uint REQ = SsConst.FLAGS_REQUEST;
        public const uint ACC = SsConst.FLAGS_RESPONSE;
        public const uint NO_ERROR = SsConst.STATUS_GOOD;

        public const int CMND_HDR_BASIC_SIZE_BYTE = SsConst.SIZE_PKT_HDR;
        public const int CMND_START_STOP_ENG_SIZE_BYTE = SsConst.SIZE_HDR_START_STOP_ENG;
        public const int CMND_ERR_STATUS_MIN_SIZE_BYTE = SsConst.SIZE_CMND_ERR_HDR;

        public const uint RUN_ENG = SsConst.STS_REASON_UNABLE_START_ENG;
        public const uint PAUSE_ENG = SsConst.STS_REASON_UNABLE_PAUSE_ENG;
        public const uint STOP_ENG = SsConst.STS_REASON_UNABLE_STOP_ENG;
    }

    public enum SsCmdConnType : uint
    {
        CMND_CONN_TYPE_C2E = SsConst.CONN_TYPE_CON2ENG,
        CMND_CONN_TYPE_C2A = SsConst.CONN_TYPE_CON2AGENT,
        CMND_CONN_TYPE_E2C = SsConst.CONN_TYPE_ENG2CON,
        CMND_CONN_TYPE_E2A = SsConst.CONN_TYPE_ENG2AGENT,
        CMND_CONN_TYPE_A2C = SsConst.CONN_TYPE_AGENT2CON,
        CMND_CONN_TYPE_A2E = SsConst.CONN_TYPE_AGENT2ENG
    }

    public enum SsConnNodeType
    {
        CONN_NODE_TYPE_C = SsConst.NODE_TYPE_CONSOLE,
        CONN_NODE_TYPE_E = SsConst.NODE_TYPE_ENGINE,
        CONN_NODE_TYPE_S = SsConst.NODE_TYPE_TEMP
    }

    public enum SsCmdPktType : uint
    {
        CMND_PKT_TYPE_REQ = SsConst.FLAGS_REQUEST,
        CMND_PKT_TYPE_ACC = SsConst.FLAGS_RESPONSE
    }

    public enum SsCmdCompStatus : uint
    {
        CMND_COMP_STATUS_SUCCESS = SsConst.STATUS_GOOD,
        CMND_COMP_STATUS_FAILURE = SsConst.STATUS_FAIL
    }

    public enum SsCmdCmpltReasn : uint
    {
        CMND_COMP_REASON_CLIENT_LOGIN = SsConst.STS_REASON_UNABLE_DO_LOGIN,
        CMND_COMP_REASON_LOCK_ENG = SsConst.STS_REASON_UNABLE_LOCK_ENG,
        CMND_COMP_REASON_UNlOCK_ENG = SsConst.STS_REASON_UNABLE_UNLOCK_ENG
    }

    public enum SsCmdSize
    {
        SS_PACKET_HEADER_SIZE = SsConst.SIZE_PKT_HDR,
        SS_CMND_CLIENTLOGIN_SIZE = SsConst.SIZE_HDR_CLIENT_LOGIN,
        SS_CMND_LOCK_ENG_SIZE = SsConst.SIZE_HDR_LOCK_ENG,
        SS_CMND_UNLOCK_ENG_SIZE = SsConst.SIZE_HDR_UNLOCK_ENG
    }

    public enum SsCmdBuffSize
    {
        SS_PACKET_XMIT_DATA_OFFSET = SsConst.SIZE_PKT_HDR
    }

    public enum SsClientType : uint
    {
        CMND_CLIENT_TYPE_CLIENT = SsConst.CLIENT_TYPE_CONSOLE,
        CMND_CLIENT_TYPE_ENGINE = SsConst.CLIENT_TYPE_ENGINE
    }

    public enum SsEngState : uint
    {
        ENG_STATE_ON = SsConst.ENGINE_STATE_ONLINE,
        ENG_STATE_OFF = SsConst.ENGINE_STATE_PAUSED
    }

    public static class SsCmndGetClientInfoResp
    {
        public const uint ENGINE_STATE_RUNNING = SsConst.ENGINE_STATE_ONLINE;
        public const uint ENGINE_STATE_PAUSED = SsConst.ENGINE_STATE_PAUSED;
    }

    public enum SsCmdRequestCode : uint
    {
        CMND_CODE_POPULATE_ENG = SsConst.CMND_CODE_POPULATE_ENG
    }

    public enum SsCmdRqstSrc : uint
    {
        CMND_SRC_GUI = SsConst.CMND_SOURCE_AGENT
    }

    public static class SsEnums
    {
        // SsOneNode.m_nodeType: the agent loads hosts as 1
        public enum sanNodeType : uint
        {
            Server = 1
        }
    }
}
