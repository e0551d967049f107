/*
 * Language codes numbered by position: it is 0, en 3 and by 32. Inserting or reordering a member
 * changes the number of every member after it.
 */
namespace VelbeVik.Services.Utilities
{
    public enum Languages
    {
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
        id,
        hi,
        ru,
        cn,
        ko,
        kr,
        sv,
        no,
        nn,
        nb,
        kz,
        kk,
        by,
        /// <summary>
        /// Aliases take their target's value, so English, En and EN all equal en (3); ToString on 3
        /// may give any of these names.
        /// </summary>
        English = en,
        Italian = it,
        Chinese = zh,
        Hindi = hi,
        Russian = ru,
        En = en,
        EN = en,
        Cn = cn,
        CN = cn,
        KO = ko,
        KR = kr,
        Sv = sv,
        RU = ru,
        NO = no,
        NN = nn,
        NB = nb,
        KZ = kz,
        KK = kk,
        BY = by
    }
}
