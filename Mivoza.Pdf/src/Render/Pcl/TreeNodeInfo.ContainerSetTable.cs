/*
 * Builds a static lookup table that turns strings into small integer codes from 0 to 222, filled
 * once per call to BuildContainerSet and stored in the shared static field containerSet. Every key
 * string is produced at build time by ProcessInvoker.SelectAssistant from an integer argument, so
 * the key text appears nowhere in this method. Most codes are reachable through two different
 * keys, so either string resolves to the same number. Lookups against containerSet see these
 * entries only after BuildContainerSet has run, so it has to be called before anything reads that
 * field.
 */
namespace Mivoza.Pdf.Render.Pcl
{
    internal partial class TreeNodeInfo : EditorTable
    {
        /// <summary>
        /// Takes no input and returns nothing. Its whole result is the side effect on the static
        /// containerSet field. Each call creates a brand new dictionary and assigns it to the field
        /// before adding any entries. A second call therefore replaces the reference rather than
        /// adding to the old table, and code still holding the previous reference keeps seeing the
        /// previous contents. The entries are written in ascending order of code, which is the
        /// easiest way to find a code's keys: search for "= n" and read the one or two lines
        /// carrying it.
        /// </summary>
        private static void BuildContainerSet()
        {
            // Built with no comparer, so keys are matched with the default string equality, which
            // is ordinal and case-sensitive. Two keys that differ only in letter case or in accent
            // form are separate entries. No initial capacity is given, so the dictionary grows as
            // entries arrive. Once built, a reader that indexes containerSet with a string not
            // added below gets a KeyNotFoundException, while TryGetValue returns false and leaves
            // the out value at 0. A caller that wants to tell a missing key from code 0 has to
            // check that return value, not the number.
            containerSet = new System.Collections.Generic.Dictionary<string, int>();
            // Code 0 has a single key, unlike most codes that follow it. The dictionary indexer
            // throws ArgumentNullException for a null key, so if SelectAssistant returned null for
            // any argument used in this method, the build would stop at that line. The field would
            // then keep a partly filled table.
            containerSet[ProcessInvoker.SelectAssistant(413)] = 0;
            // From here on the entries usually come in pairs: two lines with different
            // SelectAssistant arguments give the same code. For example, looking up the string
            // from SelectAssistant(9638) or the string from SelectAssistant(424) yields 1 either
            // way. Callers can therefore accept either form without first normalising it to one
            // spelling.
            containerSet[ProcessInvoker.SelectAssistant(9638)] = 1;
            containerSet[ProcessInvoker.SelectAssistant(424)] = 1;
            // Entries are written through the indexer rather than with Add. If a string compares
            // equal to a key already stored, its value is replaced instead of an exception being
            // thrown, so the last assignment for any key decides what a lookup returns. When
            // editing this list, check a new key against the existing ones, because a clash
            // changes an earlier code without warning.
            containerSet[ProcessInvoker.SelectAssistant(9643)] = 2;
            containerSet[ProcessInvoker.SelectAssistant(437)] = 2;
            containerSet[ProcessInvoker.SelectAssistant(9648)] = 3;
            containerSet[ProcessInvoker.SelectAssistant(454)] = 3;
            containerSet[ProcessInvoker.SelectAssistant(9657)] = 4;
            containerSet[ProcessInvoker.SelectAssistant(475)] = 4;
            containerSet[ProcessInvoker.SelectAssistant(9662)] = 5;
            containerSet[ProcessInvoker.SelectAssistant(488)] = 5;
            // The pairing pattern continues in the same way. In each pair the first line passes
            // the larger argument and the second the smaller one, and both lines carry the same
            // code. Here code 6 comes from SelectAssistant(9667) and SelectAssistant(503).
            containerSet[ProcessInvoker.SelectAssistant(9667)] = 6;
            containerSet[ProcessInvoker.SelectAssistant(503)] = 6;
            containerSet[ProcessInvoker.SelectAssistant(9672)] = 7;
            containerSet[ProcessInvoker.SelectAssistant(1298)] = 7;
            containerSet[ProcessInvoker.SelectAssistant(9681)] = 8;
            containerSet[ProcessInvoker.SelectAssistant(543)] = 8;
            containerSet[ProcessInvoker.SelectAssistant(9690)] = 9;
            containerSet[ProcessInvoker.SelectAssistant(562)] = 9;
            containerSet[ProcessInvoker.SelectAssistant(9699)] = 10;
            containerSet[ProcessInvoker.SelectAssistant(583)] = 10;
            containerSet[ProcessInvoker.SelectAssistant(9706)] = 11;
            containerSet[ProcessInvoker.SelectAssistant(600)] = 11;
            containerSet[ProcessInvoker.SelectAssistant(9713)] = 12;
            containerSet[ProcessInvoker.SelectAssistant(609)] = 12;
            containerSet[ProcessInvoker.SelectAssistant(9720)] = 13;
            containerSet[ProcessInvoker.SelectAssistant(620)] = 13;
            containerSet[ProcessInvoker.SelectAssistant(9727)] = 14;
            containerSet[ProcessInvoker.SelectAssistant(633)] = 14;
            containerSet[ProcessInvoker.SelectAssistant(9734)] = 15;
            containerSet[ProcessInvoker.SelectAssistant(646)] = 15;
            containerSet[ProcessInvoker.SelectAssistant(9741)] = 16;
            containerSet[ProcessInvoker.SelectAssistant(657)] = 16;
            // Code 17 follows the same two-key layout: either the string from
            // SelectAssistant(9750) or the one from SelectAssistant(666) returns 17. The arguments
            // on the first line of each pair rise as the codes rise, although the step between
            // neighbouring pairs is not always the same.
            containerSet[ProcessInvoker.SelectAssistant(9750)] = 17;
            containerSet[ProcessInvoker.SelectAssistant(666)] = 17;
            containerSet[ProcessInvoker.SelectAssistant(9757)] = 18;
            containerSet[ProcessInvoker.SelectAssistant(673)] = 18;
            containerSet[ProcessInvoker.SelectAssistant(9764)] = 19;
            containerSet[ProcessInvoker.SelectAssistant(680)] = 19;
            containerSet[ProcessInvoker.SelectAssistant(9771)] = 20;
            containerSet[ProcessInvoker.SelectAssistant(691)] = 20;
            containerSet[ProcessInvoker.SelectAssistant(9778)] = 21;
            containerSet[ProcessInvoker.SelectAssistant(700)] = 21;
            containerSet[ProcessInvoker.SelectAssistant(9785)] = 22;
            containerSet[ProcessInvoker.SelectAssistant(709)] = 22;
            containerSet[ProcessInvoker.SelectAssistant(9792)] = 23;
            containerSet[ProcessInvoker.SelectAssistant(716)] = 23;
            containerSet[ProcessInvoker.SelectAssistant(9799)] = 24;
            containerSet[ProcessInvoker.SelectAssistant(727)] = 24;
            containerSet[ProcessInvoker.SelectAssistant(9806)] = 25;
            containerSet[ProcessInvoker.SelectAssistant(738)] = 25;
            containerSet[ProcessInvoker.SelectAssistant(9813)] = 26;
            containerSet[ProcessInvoker.SelectAssistant(747)] = 26;
            containerSet[ProcessInvoker.SelectAssistant(9820)] = 27;
            containerSet[ProcessInvoker.SelectAssistant(758)] = 27;
            containerSet[ProcessInvoker.SelectAssistant(9827)] = 28;
            containerSet[ProcessInvoker.SelectAssistant(777)] = 28;
            containerSet[ProcessInvoker.SelectAssistant(9834)] = 29;
            containerSet[ProcessInvoker.SelectAssistant(786)] = 29;
            containerSet[ProcessInvoker.SelectAssistant(9839)] = 30;
            containerSet[ProcessInvoker.SelectAssistant(797)] = 30;
            containerSet[ProcessInvoker.SelectAssistant(9844)] = 31;
            containerSet[ProcessInvoker.SelectAssistant(812)] = 31;
            containerSet[ProcessInvoker.SelectAssistant(9849)] = 32;
            containerSet[ProcessInvoker.SelectAssistant(829)] = 32;
            containerSet[ProcessInvoker.SelectAssistant(9854)] = 33;
            containerSet[ProcessInvoker.SelectAssistant(834)] = 33;
            containerSet[ProcessInvoker.SelectAssistant(9861)] = 34;
            containerSet[ProcessInvoker.SelectAssistant(837)] = 34;
            containerSet[ProcessInvoker.SelectAssistant(9868)] = 35;
            containerSet[ProcessInvoker.SelectAssistant(840)] = 35;
            containerSet[ProcessInvoker.SelectAssistant(9875)] = 36;
            containerSet[ProcessInvoker.SelectAssistant(843)] = 36;
            containerSet[ProcessInvoker.SelectAssistant(9882)] = 37;
            containerSet[ProcessInvoker.SelectAssistant(846)] = 37;
            containerSet[ProcessInvoker.SelectAssistant(9889)] = 38;
            containerSet[ProcessInvoker.SelectAssistant(849)] = 38;
            containerSet[ProcessInvoker.SelectAssistant(9896)] = 39;
            containerSet[ProcessInvoker.SelectAssistant(852)] = 39;
            // The second key for code 40 comes from SelectAssistant(23), a much smaller argument
            // than its neighbours. The position of an argument says nothing about the code it
            // receives; only the number on the right-hand side of the assignment sets the code.
            // Lookup by the string from SelectAssistant(9903) or from SelectAssistant(23) returns
            // 40.
            containerSet[ProcessInvoker.SelectAssistant(9903)] = 40;
            containerSet[ProcessInvoker.SelectAssistant(23)] = 40;
            containerSet[ProcessInvoker.SelectAssistant(9910)] = 41;
            containerSet[ProcessInvoker.SelectAssistant(855)] = 41;
            containerSet[ProcessInvoker.SelectAssistant(9917)] = 42;
            containerSet[ProcessInvoker.SelectAssistant(858)] = 42;
            containerSet[ProcessInvoker.SelectAssistant(9924)] = 43;
            containerSet[ProcessInvoker.SelectAssistant(861)] = 43;
            containerSet[ProcessInvoker.SelectAssistant(9931)] = 44;
            containerSet[ProcessInvoker.SelectAssistant(864)] = 44;
            containerSet[ProcessInvoker.SelectAssistant(9938)] = 45;
            containerSet[ProcessInvoker.SelectAssistant(867)] = 45;
            containerSet[ProcessInvoker.SelectAssistant(9945)] = 46;
            containerSet[ProcessInvoker.SelectAssistant(870)] = 46;
            containerSet[ProcessInvoker.SelectAssistant(9952)] = 47;
            containerSet[ProcessInvoker.SelectAssistant(873)] = 47;
            containerSet[ProcessInvoker.SelectAssistant(9959)] = 48;
            containerSet[ProcessInvoker.SelectAssistant(876)] = 48;
            containerSet[ProcessInvoker.SelectAssistant(9966)] = 49;
            containerSet[ProcessInvoker.SelectAssistant(879)] = 49;
            containerSet[ProcessInvoker.SelectAssistant(9973)] = 50;
            containerSet[ProcessInvoker.SelectAssistant(882)] = 50;
            containerSet[ProcessInvoker.SelectAssistant(9980)] = 51;
            containerSet[ProcessInvoker.SelectAssistant(885)] = 51;
            containerSet[ProcessInvoker.SelectAssistant(9987)] = 52;
            containerSet[ProcessInvoker.SelectAssistant(888)] = 52;
            containerSet[ProcessInvoker.SelectAssistant(9994)] = 53;
            containerSet[ProcessInvoker.SelectAssistant(891)] = 53;
            // Code 54 likewise takes one key from a small argument, SelectAssistant(20), alongside
            // SelectAssistant(10001). Reordering these lines changes nothing as long as no two of
            // them produce equal strings, because each assignment targets its own key.
            containerSet[ProcessInvoker.SelectAssistant(10001)] = 54;
            containerSet[ProcessInvoker.SelectAssistant(20)] = 54;
            containerSet[ProcessInvoker.SelectAssistant(10008)] = 55;
            containerSet[ProcessInvoker.SelectAssistant(894)] = 55;
            containerSet[ProcessInvoker.SelectAssistant(10015)] = 56;
            containerSet[ProcessInvoker.SelectAssistant(897)] = 56;
            containerSet[ProcessInvoker.SelectAssistant(10022)] = 57;
            containerSet[ProcessInvoker.SelectAssistant(900)] = 57;
            containerSet[ProcessInvoker.SelectAssistant(10029)] = 58;
            containerSet[ProcessInvoker.SelectAssistant(903)] = 58;
            containerSet[ProcessInvoker.SelectAssistant(10036)] = 59;
            containerSet[ProcessInvoker.SelectAssistant(906)] = 59;
            containerSet[ProcessInvoker.SelectAssistant(10043)] = 60;
            containerSet[ProcessInvoker.SelectAssistant(929)] = 60;
            containerSet[ProcessInvoker.SelectAssistant(10050)] = 61;
            containerSet[ProcessInvoker.SelectAssistant(948)] = 61;
            containerSet[ProcessInvoker.SelectAssistant(10057)] = 62;
            containerSet[ProcessInvoker.SelectAssistant(973)] = 62;
            containerSet[ProcessInvoker.SelectAssistant(10064)] = 63;
            containerSet[ProcessInvoker.SelectAssistant(996)] = 63;
            // Code 64 pairs SelectAssistant(10071) with SelectAssistant(1720). As elsewhere, the
            // two strings are distinct keys and are only tied together by sharing the value 64.
            // Changing the code on one line and not the other splits the pair, so that one
            // spelling returns a different number from the other.
            containerSet[ProcessInvoker.SelectAssistant(10071)] = 64;
            containerSet[ProcessInvoker.SelectAssistant(1720)] = 64;
            containerSet[ProcessInvoker.SelectAssistant(10078)] = 65;
            containerSet[ProcessInvoker.SelectAssistant(1036)] = 65;
            containerSet[ProcessInvoker.SelectAssistant(10085)] = 66;
            containerSet[ProcessInvoker.SelectAssistant(1039)] = 66;
            containerSet[ProcessInvoker.SelectAssistant(10092)] = 67;
            containerSet[ProcessInvoker.SelectAssistant(1042)] = 67;
            containerSet[ProcessInvoker.SelectAssistant(10099)] = 68;
            containerSet[ProcessInvoker.SelectAssistant(1045)] = 68;
            containerSet[ProcessInvoker.SelectAssistant(10106)] = 69;
            containerSet[ProcessInvoker.SelectAssistant(1048)] = 69;
            containerSet[ProcessInvoker.SelectAssistant(10113)] = 70;
            containerSet[ProcessInvoker.SelectAssistant(1051)] = 70;
            containerSet[ProcessInvoker.SelectAssistant(10120)] = 71;
            containerSet[ProcessInvoker.SelectAssistant(1054)] = 71;
            containerSet[ProcessInvoker.SelectAssistant(10127)] = 72;
            containerSet[ProcessInvoker.SelectAssistant(1057)] = 72;
            containerSet[ProcessInvoker.SelectAssistant(10134)] = 73;
            containerSet[ProcessInvoker.SelectAssistant(1060)] = 73;
            containerSet[ProcessInvoker.SelectAssistant(10141)] = 74;
            containerSet[ProcessInvoker.SelectAssistant(1063)] = 74;
            containerSet[ProcessInvoker.SelectAssistant(10148)] = 75;
            containerSet[ProcessInvoker.SelectAssistant(1066)] = 75;
            containerSet[ProcessInvoker.SelectAssistant(10155)] = 76;
            containerSet[ProcessInvoker.SelectAssistant(1069)] = 76;
            containerSet[ProcessInvoker.SelectAssistant(10162)] = 77;
            containerSet[ProcessInvoker.SelectAssistant(1072)] = 77;
            containerSet[ProcessInvoker.SelectAssistant(10169)] = 78;
            containerSet[ProcessInvoker.SelectAssistant(1075)] = 78;
            containerSet[ProcessInvoker.SelectAssistant(10176)] = 79;
            containerSet[ProcessInvoker.SelectAssistant(1078)] = 79;
            containerSet[ProcessInvoker.SelectAssistant(10183)] = 80;
            containerSet[ProcessInvoker.SelectAssistant(1081)] = 80;
            containerSet[ProcessInvoker.SelectAssistant(10192)] = 81;
            containerSet[ProcessInvoker.SelectAssistant(1084)] = 81;
            containerSet[ProcessInvoker.SelectAssistant(10199)] = 82;
            containerSet[ProcessInvoker.SelectAssistant(1087)] = 82;
            containerSet[ProcessInvoker.SelectAssistant(10208)] = 83;
            containerSet[ProcessInvoker.SelectAssistant(1090)] = 83;
            containerSet[ProcessInvoker.SelectAssistant(10215)] = 84;
            containerSet[ProcessInvoker.SelectAssistant(1093)] = 84;
            containerSet[ProcessInvoker.SelectAssistant(10222)] = 85;
            containerSet[ProcessInvoker.SelectAssistant(1096)] = 85;
            containerSet[ProcessInvoker.SelectAssistant(10229)] = 86;
            containerSet[ProcessInvoker.SelectAssistant(1099)] = 86;
            containerSet[ProcessInvoker.SelectAssistant(10236)] = 87;
            containerSet[ProcessInvoker.SelectAssistant(1102)] = 87;
            containerSet[ProcessInvoker.SelectAssistant(10243)] = 88;
            containerSet[ProcessInvoker.SelectAssistant(1105)] = 88;
            containerSet[ProcessInvoker.SelectAssistant(10250)] = 89;
            containerSet[ProcessInvoker.SelectAssistant(1108)] = 89;
            containerSet[ProcessInvoker.SelectAssistant(10257)] = 90;
            containerSet[ProcessInvoker.SelectAssistant(1111)] = 90;
            containerSet[ProcessInvoker.SelectAssistant(10264)] = 91;
            containerSet[ProcessInvoker.SelectAssistant(1114)] = 91;
            containerSet[ProcessInvoker.SelectAssistant(10271)] = 92;
            containerSet[ProcessInvoker.SelectAssistant(1133)] = 92;
            containerSet[ProcessInvoker.SelectAssistant(10278)] = 93;
            containerSet[ProcessInvoker.SelectAssistant(1140)] = 93;
            containerSet[ProcessInvoker.SelectAssistant(10285)] = 94;
            containerSet[ProcessInvoker.SelectAssistant(1161)] = 94;
            // Code 95 is given a single key. From this point up to code 127, several codes are
            // reachable through one string only, so a caller has just one spelling that produces
            // them.
            containerSet[ProcessInvoker.SelectAssistant(1532)] = 95;
            // Codes 96 to 109 go back to the two-key layout. For example, SelectAssistant(10294)
            // and SelectAssistant(7161) both yield 96.
            containerSet[ProcessInvoker.SelectAssistant(10294)] = 96;
            containerSet[ProcessInvoker.SelectAssistant(7161)] = 96;
            containerSet[ProcessInvoker.SelectAssistant(10301)] = 97;
            containerSet[ProcessInvoker.SelectAssistant(1532)] = 97;
            containerSet[ProcessInvoker.SelectAssistant(10308)] = 98;
            containerSet[ProcessInvoker.SelectAssistant(1545)] = 98;
            containerSet[ProcessInvoker.SelectAssistant(10315)] = 99;
            containerSet[ProcessInvoker.SelectAssistant(1253)] = 99;
            containerSet[ProcessInvoker.SelectAssistant(10322)] = 100;
            containerSet[ProcessInvoker.SelectAssistant(1574)] = 100;
            containerSet[ProcessInvoker.SelectAssistant(10329)] = 101;
            containerSet[ProcessInvoker.SelectAssistant(1655)] = 101;
            containerSet[ProcessInvoker.SelectAssistant(10336)] = 102;
            containerSet[ProcessInvoker.SelectAssistant(1452)] = 102;
            containerSet[ProcessInvoker.SelectAssistant(10345)] = 103;
            containerSet[ProcessInvoker.SelectAssistant(1465)] = 103;
            containerSet[ProcessInvoker.SelectAssistant(10352)] = 104;
            containerSet[ProcessInvoker.SelectAssistant(1742)] = 104;
            containerSet[ProcessInvoker.SelectAssistant(10361)] = 105;
            containerSet[ProcessInvoker.SelectAssistant(1672)] = 105;
            containerSet[ProcessInvoker.SelectAssistant(10368)] = 106;
            containerSet[ProcessInvoker.SelectAssistant(2766)] = 106;
            containerSet[ProcessInvoker.SelectAssistant(10375)] = 107;
            containerSet[ProcessInvoker.SelectAssistant(1373)] = 107;
            containerSet[ProcessInvoker.SelectAssistant(10382)] = 108;
            containerSet[ProcessInvoker.SelectAssistant(1974)] = 108;
            containerSet[ProcessInvoker.SelectAssistant(10389)] = 109;
            containerSet[ProcessInvoker.SelectAssistant(1532)] = 109;
            // From code 110 up to 127, each line assigns its own code, one key per code. A lookup
            // can reach these codes only through the single string given on each line.
            containerSet[ProcessInvoker.SelectAssistant(2879)] = 110;
            containerSet[ProcessInvoker.SelectAssistant(1532)] = 111;
            containerSet[ProcessInvoker.SelectAssistant(1532)] = 112;
            // Codes 113 to 116 each take one key: SelectAssistant(1017) gives 113,
            // SelectAssistant(522) gives 114, SelectAssistant(1321) gives 115 and
            // SelectAssistant(1599) gives 116.
            containerSet[ProcessInvoker.SelectAssistant(1017)] = 113;
            containerSet[ProcessInvoker.SelectAssistant(522)] = 114;
            containerSet[ProcessInvoker.SelectAssistant(1321)] = 115;
            containerSet[ProcessInvoker.SelectAssistant(1599)] = 116;
            containerSet[ProcessInvoker.SelectAssistant(1532)] = 117;
            containerSet[ProcessInvoker.SelectAssistant(1439)] = 118;
            containerSet[ProcessInvoker.SelectAssistant(1907)] = 119;
            containerSet[ProcessInvoker.SelectAssistant(1763)] = 120;
            containerSet[ProcessInvoker.SelectAssistant(2127)] = 121;
            containerSet[ProcessInvoker.SelectAssistant(3231)] = 122;
            containerSet[ProcessInvoker.SelectAssistant(1400)] = 123;
            containerSet[ProcessInvoker.SelectAssistant(2052)] = 124;
            containerSet[ProcessInvoker.SelectAssistant(1532)] = 125;
            // Code 127 is the last of the single-key run. After it, the numbering skips one value.
            containerSet[ProcessInvoker.SelectAssistant(3344)] = 126;
            containerSet[ProcessInvoker.SelectAssistant(2860)] = 127;
            // No line in this method assigns 128, so no lookup in the table built here returns it.
            // From 129 the two-key layout resumes and runs with few breaks up to 221. In each pair
            // the first argument rises in steps of nine from SelectAssistant(10396), and the
            // second line uses a smaller argument.
            containerSet[ProcessInvoker.SelectAssistant(10396)] = 129;
            containerSet[ProcessInvoker.SelectAssistant(1182)] = 129;
            containerSet[ProcessInvoker.SelectAssistant(10405)] = 130;
            containerSet[ProcessInvoker.SelectAssistant(1203)] = 130;
            containerSet[ProcessInvoker.SelectAssistant(10414)] = 131;
            containerSet[ProcessInvoker.SelectAssistant(1212)] = 131;
            containerSet[ProcessInvoker.SelectAssistant(10423)] = 132;
            containerSet[ProcessInvoker.SelectAssistant(1281)] = 132;
            containerSet[ProcessInvoker.SelectAssistant(10432)] = 133;
            containerSet[ProcessInvoker.SelectAssistant(1246)] = 133;
            containerSet[ProcessInvoker.SelectAssistant(10441)] = 134;
            containerSet[ProcessInvoker.SelectAssistant(2232)] = 134;
            containerSet[ProcessInvoker.SelectAssistant(10450)] = 135;
            containerSet[ProcessInvoker.SelectAssistant(1266)] = 135;
            containerSet[ProcessInvoker.SelectAssistant(10459)] = 136;
            containerSet[ProcessInvoker.SelectAssistant(1817)] = 136;
            containerSet[ProcessInvoker.SelectAssistant(10468)] = 137;
            containerSet[ProcessInvoker.SelectAssistant(2408)] = 137;
            containerSet[ProcessInvoker.SelectAssistant(10477)] = 138;
            containerSet[ProcessInvoker.SelectAssistant(1925)] = 138;
            containerSet[ProcessInvoker.SelectAssistant(10486)] = 139;
            containerSet[ProcessInvoker.SelectAssistant(1346)] = 139;
            containerSet[ProcessInvoker.SelectAssistant(10495)] = 140;
            containerSet[ProcessInvoker.SelectAssistant(2101)] = 140;
            containerSet[ProcessInvoker.SelectAssistant(10504)] = 141;
            // Code 141 pairs SelectAssistant(10504) with SelectAssistant(620). Whatever a lookup
            // of a given string returns depends only on the last line that wrote that string, not
            // on the first.
            containerSet[ProcessInvoker.SelectAssistant(620)] = 141;
            containerSet[ProcessInvoker.SelectAssistant(10513)] = 142;
            containerSet[ProcessInvoker.SelectAssistant(2325)] = 142;
            containerSet[ProcessInvoker.SelectAssistant(10522)] = 143;
            containerSet[ProcessInvoker.SelectAssistant(1774)] = 143;
            containerSet[ProcessInvoker.SelectAssistant(10531)] = 144;
            containerSet[ProcessInvoker.SelectAssistant(2251)] = 144;
            containerSet[ProcessInvoker.SelectAssistant(10540)] = 145;
            containerSet[ProcessInvoker.SelectAssistant(2168)] = 145;
            containerSet[ProcessInvoker.SelectAssistant(10549)] = 146;
            containerSet[ProcessInvoker.SelectAssistant(2302)] = 146;
            containerSet[ProcessInvoker.SelectAssistant(10558)] = 147;
            containerSet[ProcessInvoker.SelectAssistant(2381)] = 147;
            containerSet[ProcessInvoker.SelectAssistant(10567)] = 148;
            containerSet[ProcessInvoker.SelectAssistant(1731)] = 148;
            containerSet[ProcessInvoker.SelectAssistant(10576)] = 149;
            containerSet[ProcessInvoker.SelectAssistant(2122)] = 149;
            containerSet[ProcessInvoker.SelectAssistant(10585)] = 150;
            containerSet[ProcessInvoker.SelectAssistant(1513)] = 150;
            containerSet[ProcessInvoker.SelectAssistant(10594)] = 151;
            containerSet[ProcessInvoker.SelectAssistant(1484)] = 151;
            containerSet[ProcessInvoker.SelectAssistant(10603)] = 152;
            containerSet[ProcessInvoker.SelectAssistant(1843)] = 152;
            containerSet[ProcessInvoker.SelectAssistant(10612)] = 153;
            containerSet[ProcessInvoker.SelectAssistant(2078)] = 153;
            containerSet[ProcessInvoker.SelectAssistant(10621)] = 154;
            containerSet[ProcessInvoker.SelectAssistant(1979)] = 154;
            containerSet[ProcessInvoker.SelectAssistant(10630)] = 155;
            containerSet[ProcessInvoker.SelectAssistant(1626)] = 155;
            containerSet[ProcessInvoker.SelectAssistant(10639)] = 156;
            containerSet[ProcessInvoker.SelectAssistant(2198)] = 156;
            containerSet[ProcessInvoker.SelectAssistant(10648)] = 157;
            containerSet[ProcessInvoker.SelectAssistant(2153)] = 157;
            containerSet[ProcessInvoker.SelectAssistant(10657)] = 158;
            containerSet[ProcessInvoker.SelectAssistant(2275)] = 158;
            containerSet[ProcessInvoker.SelectAssistant(10666)] = 159;
            containerSet[ProcessInvoker.SelectAssistant(1695)] = 159;
            containerSet[ProcessInvoker.SelectAssistant(10675)] = 160;
            containerSet[ProcessInvoker.SelectAssistant(2482)] = 160;
            // Code 161 pairs SelectAssistant(10693) with SelectAssistant(2440). The first argument
            // here moves on by eighteen from the previous pair rather than nine, but nothing in
            // this method depends on that spacing; only the code on the right-hand side matters.
            containerSet[ProcessInvoker.SelectAssistant(10693)] = 161;
            containerSet[ProcessInvoker.SelectAssistant(2440)] = 161;
            containerSet[ProcessInvoker.SelectAssistant(10702)] = 162;
            containerSet[ProcessInvoker.SelectAssistant(2506)] = 162;
            containerSet[ProcessInvoker.SelectAssistant(10711)] = 163;
            containerSet[ProcessInvoker.SelectAssistant(2463)] = 163;
            containerSet[ProcessInvoker.SelectAssistant(10720)] = 164;
            containerSet[ProcessInvoker.SelectAssistant(2495)] = 164;
            containerSet[ProcessInvoker.SelectAssistant(10729)] = 165;
            containerSet[ProcessInvoker.SelectAssistant(1920)] = 165;
            containerSet[ProcessInvoker.SelectAssistant(10738)] = 166;
            containerSet[ProcessInvoker.SelectAssistant(2519)] = 166;
            containerSet[ProcessInvoker.SelectAssistant(10747)] = 167;
            containerSet[ProcessInvoker.SelectAssistant(2591)] = 167;
            containerSet[ProcessInvoker.SelectAssistant(10756)] = 168;
            containerSet[ProcessInvoker.SelectAssistant(2536)] = 168;
            containerSet[ProcessInvoker.SelectAssistant(10765)] = 169;
            containerSet[ProcessInvoker.SelectAssistant(2549)] = 169;
            containerSet[ProcessInvoker.SelectAssistant(10774)] = 170;
            containerSet[ProcessInvoker.SelectAssistant(2572)] = 170;
            containerSet[ProcessInvoker.SelectAssistant(10783)] = 171;
            containerSet[ProcessInvoker.SelectAssistant(2659)] = 171;
            containerSet[ProcessInvoker.SelectAssistant(10792)] = 172;
            containerSet[ProcessInvoker.SelectAssistant(2604)] = 172;
            containerSet[ProcessInvoker.SelectAssistant(10801)] = 173;
            containerSet[ProcessInvoker.SelectAssistant(2617)] = 173;
            containerSet[ProcessInvoker.SelectAssistant(10810)] = 174;
            containerSet[ProcessInvoker.SelectAssistant(2640)] = 174;
            containerSet[ProcessInvoker.SelectAssistant(10819)] = 175;
            containerSet[ProcessInvoker.SelectAssistant(2146)] = 175;
            containerSet[ProcessInvoker.SelectAssistant(10828)] = 176;
            containerSet[ProcessInvoker.SelectAssistant(2672)] = 176;
            containerSet[ProcessInvoker.SelectAssistant(10837)] = 177;
            containerSet[ProcessInvoker.SelectAssistant(2740)] = 177;
            containerSet[ProcessInvoker.SelectAssistant(10846)] = 178;
            containerSet[ProcessInvoker.SelectAssistant(2685)] = 178;
            containerSet[ProcessInvoker.SelectAssistant(10855)] = 179;
            containerSet[ProcessInvoker.SelectAssistant(2698)] = 179;
            containerSet[ProcessInvoker.SelectAssistant(10864)] = 180;
            containerSet[ProcessInvoker.SelectAssistant(2753)] = 180;
            containerSet[ProcessInvoker.SelectAssistant(10873)] = 181;
            containerSet[ProcessInvoker.SelectAssistant(2721)] = 181;
            containerSet[ProcessInvoker.SelectAssistant(10882)] = 182;
            containerSet[ProcessInvoker.SelectAssistant(2364)] = 182;
            containerSet[ProcessInvoker.SelectAssistant(10891)] = 183;
            containerSet[ProcessInvoker.SelectAssistant(1961)] = 183;
            containerSet[ProcessInvoker.SelectAssistant(10900)] = 184;
            containerSet[ProcessInvoker.SelectAssistant(2834)] = 184;
            containerSet[ProcessInvoker.SelectAssistant(10909)] = 185;
            containerSet[ProcessInvoker.SelectAssistant(2779)] = 185;
            containerSet[ProcessInvoker.SelectAssistant(10918)] = 186;
            containerSet[ProcessInvoker.SelectAssistant(2792)] = 186;
            containerSet[ProcessInvoker.SelectAssistant(10927)] = 187;
            containerSet[ProcessInvoker.SelectAssistant(2815)] = 187;
            containerSet[ProcessInvoker.SelectAssistant(10936)] = 188;
            containerSet[ProcessInvoker.SelectAssistant(2847)] = 188;
            // Codes 189 and 190 keep the same pairing. For example, SelectAssistant(10945) and
            // SelectAssistant(2187) both lead to 189.
            containerSet[ProcessInvoker.SelectAssistant(10945)] = 189;
            containerSet[ProcessInvoker.SelectAssistant(2187)] = 189;
            containerSet[ProcessInvoker.SelectAssistant(10954)] = 190;
            containerSet[ProcessInvoker.SelectAssistant(2057)] = 190;
            containerSet[ProcessInvoker.SelectAssistant(10963)] = 191;
            containerSet[ProcessInvoker.SelectAssistant(2947)] = 191;
            containerSet[ProcessInvoker.SelectAssistant(10972)] = 192;
            containerSet[ProcessInvoker.SelectAssistant(2892)] = 192;
            containerSet[ProcessInvoker.SelectAssistant(10981)] = 193;
            containerSet[ProcessInvoker.SelectAssistant(2905)] = 193;
            containerSet[ProcessInvoker.SelectAssistant(10990)] = 194;
            containerSet[ProcessInvoker.SelectAssistant(2971)] = 194;
            containerSet[ProcessInvoker.SelectAssistant(10999)] = 195;
            containerSet[ProcessInvoker.SelectAssistant(2928)] = 195;
            containerSet[ProcessInvoker.SelectAssistant(11008)] = 196;
            containerSet[ProcessInvoker.SelectAssistant(2960)] = 196;
            containerSet[ProcessInvoker.SelectAssistant(11017)] = 197;
            containerSet[ProcessInvoker.SelectAssistant(2004)] = 197;
            containerSet[ProcessInvoker.SelectAssistant(11026)] = 198;
            containerSet[ProcessInvoker.SelectAssistant(2984)] = 198;
            containerSet[ProcessInvoker.SelectAssistant(11035)] = 199;
            containerSet[ProcessInvoker.SelectAssistant(3056)] = 199;
            containerSet[ProcessInvoker.SelectAssistant(11044)] = 200;
            containerSet[ProcessInvoker.SelectAssistant(3001)] = 200;
            containerSet[ProcessInvoker.SelectAssistant(11053)] = 201;
            containerSet[ProcessInvoker.SelectAssistant(3014)] = 201;
            containerSet[ProcessInvoker.SelectAssistant(11062)] = 202;
            containerSet[ProcessInvoker.SelectAssistant(3037)] = 202;
            containerSet[ProcessInvoker.SelectAssistant(11071)] = 203;
            containerSet[ProcessInvoker.SelectAssistant(3124)] = 203;
            containerSet[ProcessInvoker.SelectAssistant(11080)] = 204;
            containerSet[ProcessInvoker.SelectAssistant(3069)] = 204;
            containerSet[ProcessInvoker.SelectAssistant(11089)] = 205;
            containerSet[ProcessInvoker.SelectAssistant(3082)] = 205;
            containerSet[ProcessInvoker.SelectAssistant(11098)] = 206;
            containerSet[ProcessInvoker.SelectAssistant(3105)] = 206;
            // Code 207 breaks the pairing and is reachable through a single key,
            // SelectAssistant(2357). The next line resumes pairs at 208.
            containerSet[ProcessInvoker.SelectAssistant(2357)] = 207;
            containerSet[ProcessInvoker.SelectAssistant(11107)] = 208;
            containerSet[ProcessInvoker.SelectAssistant(3137)] = 208;
            containerSet[ProcessInvoker.SelectAssistant(11116)] = 209;
            containerSet[ProcessInvoker.SelectAssistant(3205)] = 209;
            containerSet[ProcessInvoker.SelectAssistant(11125)] = 210;
            containerSet[ProcessInvoker.SelectAssistant(3150)] = 210;
            containerSet[ProcessInvoker.SelectAssistant(11134)] = 211;
            containerSet[ProcessInvoker.SelectAssistant(3163)] = 211;
            containerSet[ProcessInvoker.SelectAssistant(11143)] = 212;
            containerSet[ProcessInvoker.SelectAssistant(3218)] = 212;
            containerSet[ProcessInvoker.SelectAssistant(11152)] = 213;
            containerSet[ProcessInvoker.SelectAssistant(3186)] = 213;
            containerSet[ProcessInvoker.SelectAssistant(11161)] = 214;
            containerSet[ProcessInvoker.SelectAssistant(2219)] = 214;
            containerSet[ProcessInvoker.SelectAssistant(11170)] = 215;
            containerSet[ProcessInvoker.SelectAssistant(2039)] = 215;
            containerSet[ProcessInvoker.SelectAssistant(11179)] = 216;
            containerSet[ProcessInvoker.SelectAssistant(3299)] = 216;
            containerSet[ProcessInvoker.SelectAssistant(11188)] = 217;
            containerSet[ProcessInvoker.SelectAssistant(3244)] = 217;
            containerSet[ProcessInvoker.SelectAssistant(11197)] = 218;
            containerSet[ProcessInvoker.SelectAssistant(3257)] = 218;
            containerSet[ProcessInvoker.SelectAssistant(11206)] = 219;
            containerSet[ProcessInvoker.SelectAssistant(3280)] = 219;
            // Code 220 pairs SelectAssistant(11215) with SelectAssistant(3312), and code 221 pairs
            // SelectAssistant(11224) with SelectAssistant(2264). These are the last paired
            // entries.
            containerSet[ProcessInvoker.SelectAssistant(11215)] = 220;
            containerSet[ProcessInvoker.SelectAssistant(3312)] = 220;
            containerSet[ProcessInvoker.SelectAssistant(11224)] = 221;
            containerSet[ProcessInvoker.SelectAssistant(2264)] = 221;
            // The final entry gives the highest code in the table, 222, through a single key. When
            // this line completes, containerSet holds the finished table and BuildContainerSet
            // returns with no further processing. Any code that needs a value above 222 or the
            // value 128 will not find it here.
            containerSet[ProcessInvoker.SelectAssistant(3325)] = 222;
        }
    }
}
