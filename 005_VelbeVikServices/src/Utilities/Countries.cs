namespace VelbeVik.Services.Utilities
{
    /// <summary>
    /// Country codes used by the app; some members are not standard ISO codes, so keep them as they
    /// are.
    /// </summary>
    public enum Countries
    {
        /// <summary>
        /// Member order sets the numeric values, so insert new codes only at the end if values are
        /// stored.
        /// </summary>
        AE,
        AR,
        AU,
        AT,
        BO,
        BA,
        BR,
        CA,
        CL,
        CN,
        CO,
        HR,
        CZ,
        CH,
        EC,
        EG,
        EV,
        EE,
        ES,
        FI,
        FR,
        DE,
        GB,
        GP,
        GR,
        GT,
        HO,
        HU,
        IN,
        ID,
        IE,
        IT,
        JA,
        JP,
        KO,
        KR,
        LV,
        LT,
        MY,
        MX,
        NL,
        NZ,
        NO,
        PA,
        PY,
        PE,
        PH,
        PL,
        PT,
        RU,
        RS,
        SE,
        SG,
        TH,
        TR,
        TT,
        TW,
        UR,
        US,
        VN,
        ZA
    }
}
