namespace Build.Common.Enums
{
    /// <summary>
    /// Implicit numbering applies here too: a new chip model goes at the end so existing numeric
    /// values keep their meaning.
    /// </summary>
    public enum ChipName
    {
        MPC48,
        MPC96,
        MPC481,
        MPC482,
        MPC2482,
        MPC961,
        MPC962,
        MPC2962,
        ENZ541,
        ENZ801,
        DefaultChip,
        Trans1,
        Trans2,
        Single1,
        UmpBfH1,
        UmpBfH2,
        UmpLsH0,
        PlateCoupling16Plus,
        PlateLNTA16,
        PlateCoupling4Plus,
        LNTA4Plus,
        PlateCoupling48,
        PlateLNTA48,
        PlateCapture88,
        SA4Plus,
        NiNtaChip,
        LnlbChipCovalent,
        FippChipCovalent,
        C2,
        C3,
        C4,
        C5,
        D2,
        D3,
        D4,
        D5,
        PRO_EA,
        PRO_KB,
        PRO_M2,
        PRO_CJ,
        SCREEN_N,
        SCREEN_HP,
        SCREEN_EA,
        XT8,
        SensorChipEastNano,
        SensorChipNorthNano
    }
}
