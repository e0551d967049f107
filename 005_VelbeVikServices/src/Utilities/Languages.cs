namespace VelbeVik.Services.Utilities
{
    /// <summary>
    /// Language codes; regional variants join language and region in one token.
    /// </summary>
    public enum Languages
    {
        /// <summary>
        /// Values follow declaration order, so add new codes at the end if numeric values are
        /// stored.
        /// </summary>
        it,
        enin,
        zh,
        en,
        engp,
        itch,
        frch,
        dech,
        fr,
        es,
        pt,
        esme,
        ptbr,
        enid,
        enus,
        de,
        th,
        tt,
        ensg,
        enca,
        id
    }
}
