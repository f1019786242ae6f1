namespace SyriFen.Telephony
{

    /// <summary>
    /// Why a call is in its status: the failure reason, or how an idle or offered call came about.
    /// </summary>
    public enum LineStatusDetail
    {
        None,
        NONE = None,
        IncomingExternal,
        NormalClearing,
        CASetup,
        BUSY,
        GENERAL_FAILURE,
        INVALID_ADDRESS,
        NO_ANSWER,
        NETWORK_CONGESTION,
        BAD_TRUNK,
        RING_TIMEOUT,
        OUT_OF_SERVICE,
        CALL_CONSULTED,
        AGENT_FORCED_AVAILABLE,
        SITE_MONITORED,
        SITE_OPEN,
        SCREEN_MONITOR,
        AC_FAIL,
        AG_ACC_UPDATE,
        CALL_HAO,
        DISCONNECT_THIS,
        RETRANSFER_ABORTED,
        StatLnedAcdTermIntrcom,
        StatLnedAcdTermAgentHelp
    }
}
