/*
 * Numbers media file formats; aliases such as PDF, PowerPoint and Ar reuse the values of Pdf, Ppt
 * and Usdz.
 */
namespace DRAVEVIO.DRASALIN.CommunicationModel.Enum
{
    public enum MediaType
    {
        /// <summary>
        /// Unknown (0) is the default for types not listed.
        /// </summary>
        Unknown = 0,
        Pdf = 1,
        Html = 2,
        Ppt = 3,
        Mp4 = 4,
        Mov = 5,
        Avi = 6,
        Xls = 7,
        Doc = 8,
        Txt = 9,
        Usdz = 10,
        PDF = Pdf,
        HTML = Html,
        AVI = Avi,
        PowerPoint = Ppt,
        Excel = Xls,
        Word = Doc,
        TextFile = Txt,
        ArFile = Usdz,
        Ar = Usdz,
        /// <summary>
        /// Values continue at 11 after the aliases; Video (14) is separate from Mp4, Mov and Avi.
        /// </summary>
        N = 11,
        Rtf = 12,
        Urz = 13,
        Video = 14
    }
}
