/*
 * Declares three enumerations, an operating mode, an operating state and a receive-state code,
 * with no behavior of their own.
 */
namespace SELNOVIA.Controller.MMC100
{
    /// <summary>
    /// IDLE is pinned to 0 here and in opStates, so an unassigned field of either type reads as
    /// IDLE.
    /// </summary>
    public enum opMode
    {
        IDLE = 0,
        DISCOVERY,
        NORMAL
    }

    public enum opStates
    {
        IDLE = 0,
        DISCOVERY,
        QUERY,
        INACTIVE,
        ACTIVE
    }

    /// <summary>
    /// Values run from 0 in declaration order, so inserting a member renumbers every later one.
    /// </summary>
    public enum rxState
    {
        NXX,
        ACC,
        AMX,
        ANR,
        CER,
        DAT,
        DBD,
        DEC,
        EAD,
        ENC,
        END,
        EPL,
        ERA,
        ERR,
        EST,
        EXC,
        FBK,
        FMR,
        HLP,
        HOM,
        JAC,
        JOG,
        LST,
        MOT,
        MPL,
        MSA,
        MSR,
        MVA,
        MVR,
        PGM,
        PGS,
        PID,
        POS,
        REZ,
        RST,
        RUN,
        SAV,
        STA,
        STP,
        SYN,
        TLN,
        TLP,
        TRA,
        VEL,
        VER,
        VMX,
        WST,
        WSY,
        WTM,
        ZRO,
        ZZZ
    };
}
