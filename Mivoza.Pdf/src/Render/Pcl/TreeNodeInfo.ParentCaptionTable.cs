/*
 * Fills a static lookup table that maps strings to small integer codes. Each key is whatever
 * ProcessInvoker.SelectAssistant returns for a fixed integer argument, and each value is a literal
 * from 0 to 222, written in ascending order, one per line. BuildParentCaption takes no input and
 * returns nothing. Its only effect is to replace the shared parentCaption field with a freshly
 * built dictionary, so the entries listed here exist in that field only after the method has run.
 * Keys are written through the indexer, so a repeated key overwrites the earlier entry instead of
 * failing, which matters wherever the same argument is passed more than once.
 */
using System.Collections.Generic;

namespace Mivoza.Pdf.Render.Pcl;

internal partial class TreeNodeInfo : EditorTable
{
    /// <summary>
    /// Being private and static, this method can be called only from code inside TreeNodeInfo, in
    /// any part of the partial class. It works on class-level state that every instance shares, not
    /// on a single node, so one call sets up the table for all of them.
    /// </summary>
    private static void BuildParentCaption()
    {
        // The new dictionary is assigned before any entries are added, so a second call drops
        // whatever the old table held and starts over. The default comparer for string keys is
        // ordinal and case-sensitive, so a lookup must match a key exactly, character for
        // character, to find its code.
        parentCaption = new Dictionary<string, int>();

        // Each line calls SelectAssistant once and stores the result as a key. The number on the
        // right is a literal, not computed from the line's position, so moving a line keeps its
        // value. A null result would make the indexer throw ArgumentNullException and stop the
        // build part-way, leaving parentCaption holding only the entries written before it.
        parentCaption[ProcessInvoker.SelectAssistant(413)] = 0;
        // Argument 620 is passed again further down with the value 140. If both calls return the
        // same string, the later assignment replaces this 13, so the key ends up mapped to 140 and
        // no lookup can yield 13 for it.
        parentCaption[ProcessInvoker.SelectAssistant(424)] = 1;
        parentCaption[ProcessInvoker.SelectAssistant(437)] = 2;
        parentCaption[ProcessInvoker.SelectAssistant(454)] = 3;
        parentCaption[ProcessInvoker.SelectAssistant(475)] = 4;
        parentCaption[ProcessInvoker.SelectAssistant(488)] = 5;
        parentCaption[ProcessInvoker.SelectAssistant(503)] = 6;
        parentCaption[ProcessInvoker.SelectAssistant(1298)] = 7;
        parentCaption[ProcessInvoker.SelectAssistant(543)] = 8;
        parentCaption[ProcessInvoker.SelectAssistant(562)] = 9;
        parentCaption[ProcessInvoker.SelectAssistant(583)] = 10;
        parentCaption[ProcessInvoker.SelectAssistant(600)] = 11;
        parentCaption[ProcessInvoker.SelectAssistant(609)] = 12;
        parentCaption[ProcessInvoker.SelectAssistant(620)] = 13;
        parentCaption[ProcessInvoker.SelectAssistant(633)] = 14;
        parentCaption[ProcessInvoker.SelectAssistant(646)] = 15;
        parentCaption[ProcessInvoker.SelectAssistant(657)] = 16;
        parentCaption[ProcessInvoker.SelectAssistant(666)] = 17;
        parentCaption[ProcessInvoker.SelectAssistant(673)] = 18;
        parentCaption[ProcessInvoker.SelectAssistant(680)] = 19;
        parentCaption[ProcessInvoker.SelectAssistant(691)] = 20;
        parentCaption[ProcessInvoker.SelectAssistant(700)] = 21;
        parentCaption[ProcessInvoker.SelectAssistant(709)] = 22;
        parentCaption[ProcessInvoker.SelectAssistant(716)] = 23;
        parentCaption[ProcessInvoker.SelectAssistant(727)] = 24;
        parentCaption[ProcessInvoker.SelectAssistant(738)] = 25;
        parentCaption[ProcessInvoker.SelectAssistant(747)] = 26;
        parentCaption[ProcessInvoker.SelectAssistant(758)] = 27;
        parentCaption[ProcessInvoker.SelectAssistant(777)] = 28;
        parentCaption[ProcessInvoker.SelectAssistant(786)] = 29;
        parentCaption[ProcessInvoker.SelectAssistant(797)] = 30;
        parentCaption[ProcessInvoker.SelectAssistant(812)] = 31;
        parentCaption[ProcessInvoker.SelectAssistant(829)] = 32;
        parentCaption[ProcessInvoker.SelectAssistant(834)] = 33;
        parentCaption[ProcessInvoker.SelectAssistant(837)] = 34;
        parentCaption[ProcessInvoker.SelectAssistant(840)] = 35;
        parentCaption[ProcessInvoker.SelectAssistant(843)] = 36;
        parentCaption[ProcessInvoker.SelectAssistant(846)] = 37;
        parentCaption[ProcessInvoker.SelectAssistant(849)] = 38;
        parentCaption[ProcessInvoker.SelectAssistant(852)] = 39;
        // The arguments do not rise steadily with the values, as with 23 here between 852 and 855.
        // Each pairing is fixed only by its own line, so keep an argument and its value together
        // when editing.
        parentCaption[ProcessInvoker.SelectAssistant(23)] = 40;
        parentCaption[ProcessInvoker.SelectAssistant(855)] = 41;
        parentCaption[ProcessInvoker.SelectAssistant(858)] = 42;
        parentCaption[ProcessInvoker.SelectAssistant(861)] = 43;
        parentCaption[ProcessInvoker.SelectAssistant(864)] = 44;
        parentCaption[ProcessInvoker.SelectAssistant(867)] = 45;
        parentCaption[ProcessInvoker.SelectAssistant(870)] = 46;
        parentCaption[ProcessInvoker.SelectAssistant(873)] = 47;
        parentCaption[ProcessInvoker.SelectAssistant(876)] = 48;
        parentCaption[ProcessInvoker.SelectAssistant(879)] = 49;
        parentCaption[ProcessInvoker.SelectAssistant(882)] = 50;
        parentCaption[ProcessInvoker.SelectAssistant(885)] = 51;
        parentCaption[ProcessInvoker.SelectAssistant(888)] = 52;
        parentCaption[ProcessInvoker.SelectAssistant(891)] = 53;
        parentCaption[ProcessInvoker.SelectAssistant(20)] = 54;
        parentCaption[ProcessInvoker.SelectAssistant(894)] = 55;
        parentCaption[ProcessInvoker.SelectAssistant(897)] = 56;
        parentCaption[ProcessInvoker.SelectAssistant(900)] = 57;
        parentCaption[ProcessInvoker.SelectAssistant(903)] = 58;
        parentCaption[ProcessInvoker.SelectAssistant(906)] = 59;
        parentCaption[ProcessInvoker.SelectAssistant(929)] = 60;
        parentCaption[ProcessInvoker.SelectAssistant(948)] = 61;
        parentCaption[ProcessInvoker.SelectAssistant(973)] = 62;
        parentCaption[ProcessInvoker.SelectAssistant(996)] = 63;
        parentCaption[ProcessInvoker.SelectAssistant(1720)] = 64;
        parentCaption[ProcessInvoker.SelectAssistant(1036)] = 65;
        parentCaption[ProcessInvoker.SelectAssistant(1039)] = 66;
        parentCaption[ProcessInvoker.SelectAssistant(1042)] = 67;
        parentCaption[ProcessInvoker.SelectAssistant(1045)] = 68;
        parentCaption[ProcessInvoker.SelectAssistant(1048)] = 69;
        parentCaption[ProcessInvoker.SelectAssistant(1051)] = 70;
        parentCaption[ProcessInvoker.SelectAssistant(1054)] = 71;
        parentCaption[ProcessInvoker.SelectAssistant(1057)] = 72;
        parentCaption[ProcessInvoker.SelectAssistant(1060)] = 73;
        parentCaption[ProcessInvoker.SelectAssistant(1063)] = 74;
        parentCaption[ProcessInvoker.SelectAssistant(1066)] = 75;
        parentCaption[ProcessInvoker.SelectAssistant(1069)] = 76;
        parentCaption[ProcessInvoker.SelectAssistant(1072)] = 77;
        parentCaption[ProcessInvoker.SelectAssistant(1075)] = 78;
        parentCaption[ProcessInvoker.SelectAssistant(1078)] = 79;
        parentCaption[ProcessInvoker.SelectAssistant(1081)] = 80;
        parentCaption[ProcessInvoker.SelectAssistant(1084)] = 81;
        parentCaption[ProcessInvoker.SelectAssistant(1087)] = 82;
        parentCaption[ProcessInvoker.SelectAssistant(1090)] = 83;
        parentCaption[ProcessInvoker.SelectAssistant(1093)] = 84;
        parentCaption[ProcessInvoker.SelectAssistant(1096)] = 85;
        parentCaption[ProcessInvoker.SelectAssistant(1099)] = 86;
        parentCaption[ProcessInvoker.SelectAssistant(1102)] = 87;
        parentCaption[ProcessInvoker.SelectAssistant(1105)] = 88;
        parentCaption[ProcessInvoker.SelectAssistant(1108)] = 89;
        parentCaption[ProcessInvoker.SelectAssistant(1111)] = 90;
        parentCaption[ProcessInvoker.SelectAssistant(1114)] = 91;
        parentCaption[ProcessInvoker.SelectAssistant(1133)] = 92;
        parentCaption[ProcessInvoker.SelectAssistant(1140)] = 93;
        parentCaption[ProcessInvoker.SelectAssistant(1161)] = 94;
        // Argument 1532 is passed here for 95 and again for 97, 109, 111, 112, 117 and 125.
        // Because the indexer overwrites instead of throwing as Add would, if the calls return the
        // same string the stored value goes 95, 97, 109, 111, 112, 117 and ends at 125, the last
        // one written.
        parentCaption[ProcessInvoker.SelectAssistant(1532)] = 95;
        parentCaption[ProcessInvoker.SelectAssistant(7161)] = 96;
        // If this call repeats the key from the 95 line, it replaces 95 with 97 rather than adding
        // an entry, and the table's count does not grow.
        parentCaption[ProcessInvoker.SelectAssistant(1532)] = 97;
        parentCaption[ProcessInvoker.SelectAssistant(1545)] = 98;
        parentCaption[ProcessInvoker.SelectAssistant(1253)] = 99;
        parentCaption[ProcessInvoker.SelectAssistant(1574)] = 100;
        parentCaption[ProcessInvoker.SelectAssistant(1655)] = 101;
        parentCaption[ProcessInvoker.SelectAssistant(1452)] = 102;
        parentCaption[ProcessInvoker.SelectAssistant(1465)] = 103;
        parentCaption[ProcessInvoker.SelectAssistant(1742)] = 104;
        parentCaption[ProcessInvoker.SelectAssistant(1672)] = 105;
        parentCaption[ProcessInvoker.SelectAssistant(2766)] = 106;
        parentCaption[ProcessInvoker.SelectAssistant(1373)] = 107;
        parentCaption[ProcessInvoker.SelectAssistant(1974)] = 108;
        // From here the repeats of 1532 leave gaps. The values 109, 111, 112 and 117 are each
        // replaced by the next repeat, so whenever the calls return equal strings, a reader
        // expecting every number from 0 to 222 to map back to some key would find these missing.
        parentCaption[ProcessInvoker.SelectAssistant(1532)] = 109;
        parentCaption[ProcessInvoker.SelectAssistant(2879)] = 110;
        parentCaption[ProcessInvoker.SelectAssistant(1532)] = 111;
        parentCaption[ProcessInvoker.SelectAssistant(1532)] = 112;
        parentCaption[ProcessInvoker.SelectAssistant(1017)] = 113;
        parentCaption[ProcessInvoker.SelectAssistant(522)] = 114;
        parentCaption[ProcessInvoker.SelectAssistant(1321)] = 115;
        parentCaption[ProcessInvoker.SelectAssistant(1599)] = 116;
        parentCaption[ProcessInvoker.SelectAssistant(1532)] = 117;
        parentCaption[ProcessInvoker.SelectAssistant(1439)] = 118;
        parentCaption[ProcessInvoker.SelectAssistant(1907)] = 119;
        parentCaption[ProcessInvoker.SelectAssistant(1763)] = 120;
        parentCaption[ProcessInvoker.SelectAssistant(2127)] = 121;
        parentCaption[ProcessInvoker.SelectAssistant(3231)] = 122;
        parentCaption[ProcessInvoker.SelectAssistant(1400)] = 123;
        parentCaption[ProcessInvoker.SelectAssistant(2052)] = 124;
        // This is the last assignment with argument 1532, so when the calls return equal results,
        // 125 is the value that remains for that key.
        parentCaption[ProcessInvoker.SelectAssistant(1532)] = 125;
        parentCaption[ProcessInvoker.SelectAssistant(3344)] = 126;
        parentCaption[ProcessInvoker.SelectAssistant(2860)] = 127;
        parentCaption[ProcessInvoker.SelectAssistant(1182)] = 128;
        parentCaption[ProcessInvoker.SelectAssistant(1203)] = 129;
        parentCaption[ProcessInvoker.SelectAssistant(1212)] = 130;
        parentCaption[ProcessInvoker.SelectAssistant(1281)] = 131;
        parentCaption[ProcessInvoker.SelectAssistant(1246)] = 132;
        parentCaption[ProcessInvoker.SelectAssistant(2232)] = 133;
        parentCaption[ProcessInvoker.SelectAssistant(1266)] = 134;
        parentCaption[ProcessInvoker.SelectAssistant(1817)] = 135;
        parentCaption[ProcessInvoker.SelectAssistant(2408)] = 136;
        parentCaption[ProcessInvoker.SelectAssistant(1925)] = 137;
        parentCaption[ProcessInvoker.SelectAssistant(1346)] = 138;
        parentCaption[ProcessInvoker.SelectAssistant(2101)] = 139;
        // This second use of argument 620 comes after the one for 13, so if both calls give the
        // same string, 140 is what stays in the table.
        parentCaption[ProcessInvoker.SelectAssistant(620)] = 140;
        parentCaption[ProcessInvoker.SelectAssistant(2325)] = 141;
        parentCaption[ProcessInvoker.SelectAssistant(1774)] = 142;
        parentCaption[ProcessInvoker.SelectAssistant(2251)] = 143;
        parentCaption[ProcessInvoker.SelectAssistant(2168)] = 144;
        parentCaption[ProcessInvoker.SelectAssistant(2302)] = 145;
        parentCaption[ProcessInvoker.SelectAssistant(2381)] = 146;
        parentCaption[ProcessInvoker.SelectAssistant(1731)] = 147;
        parentCaption[ProcessInvoker.SelectAssistant(2122)] = 148;
        parentCaption[ProcessInvoker.SelectAssistant(1513)] = 149;
        parentCaption[ProcessInvoker.SelectAssistant(1484)] = 150;
        parentCaption[ProcessInvoker.SelectAssistant(1843)] = 151;
        parentCaption[ProcessInvoker.SelectAssistant(2078)] = 152;
        parentCaption[ProcessInvoker.SelectAssistant(1979)] = 153;
        parentCaption[ProcessInvoker.SelectAssistant(1626)] = 154;
        parentCaption[ProcessInvoker.SelectAssistant(2198)] = 155;
        parentCaption[ProcessInvoker.SelectAssistant(2153)] = 156;
        parentCaption[ProcessInvoker.SelectAssistant(2275)] = 157;
        parentCaption[ProcessInvoker.SelectAssistant(1695)] = 158;
        parentCaption[ProcessInvoker.SelectAssistant(2482)] = 159;
        parentCaption[ProcessInvoker.SelectAssistant(2427)] = 160;
        parentCaption[ProcessInvoker.SelectAssistant(2440)] = 161;
        parentCaption[ProcessInvoker.SelectAssistant(2506)] = 162;
        parentCaption[ProcessInvoker.SelectAssistant(2463)] = 163;
        parentCaption[ProcessInvoker.SelectAssistant(2495)] = 164;
        parentCaption[ProcessInvoker.SelectAssistant(1920)] = 165;
        parentCaption[ProcessInvoker.SelectAssistant(2519)] = 166;
        parentCaption[ProcessInvoker.SelectAssistant(2591)] = 167;
        // Values keep rising by one per line to the end, so the highest number a lookup can return
        // is 222 and the lowest is 0. An array indexed by these codes needs at least 223 slots to
        // cover them.
        parentCaption[ProcessInvoker.SelectAssistant(2536)] = 168;
        parentCaption[ProcessInvoker.SelectAssistant(2549)] = 169;
        parentCaption[ProcessInvoker.SelectAssistant(2572)] = 170;
        parentCaption[ProcessInvoker.SelectAssistant(2659)] = 171;
        parentCaption[ProcessInvoker.SelectAssistant(2604)] = 172;
        parentCaption[ProcessInvoker.SelectAssistant(2617)] = 173;
        parentCaption[ProcessInvoker.SelectAssistant(2640)] = 174;
        parentCaption[ProcessInvoker.SelectAssistant(2146)] = 175;
        parentCaption[ProcessInvoker.SelectAssistant(2672)] = 176;
        parentCaption[ProcessInvoker.SelectAssistant(2740)] = 177;
        parentCaption[ProcessInvoker.SelectAssistant(2685)] = 178;
        parentCaption[ProcessInvoker.SelectAssistant(2698)] = 179;
        parentCaption[ProcessInvoker.SelectAssistant(2753)] = 180;
        parentCaption[ProcessInvoker.SelectAssistant(2721)] = 181;
        parentCaption[ProcessInvoker.SelectAssistant(2364)] = 182;
        parentCaption[ProcessInvoker.SelectAssistant(1961)] = 183;
        parentCaption[ProcessInvoker.SelectAssistant(2834)] = 184;
        parentCaption[ProcessInvoker.SelectAssistant(2779)] = 185;
        parentCaption[ProcessInvoker.SelectAssistant(2792)] = 186;
        parentCaption[ProcessInvoker.SelectAssistant(2815)] = 187;
        parentCaption[ProcessInvoker.SelectAssistant(2847)] = 188;
        parentCaption[ProcessInvoker.SelectAssistant(2187)] = 189;
        parentCaption[ProcessInvoker.SelectAssistant(2057)] = 190;
        parentCaption[ProcessInvoker.SelectAssistant(2947)] = 191;
        parentCaption[ProcessInvoker.SelectAssistant(2892)] = 192;
        parentCaption[ProcessInvoker.SelectAssistant(2905)] = 193;
        parentCaption[ProcessInvoker.SelectAssistant(2971)] = 194;
        parentCaption[ProcessInvoker.SelectAssistant(2928)] = 195;
        parentCaption[ProcessInvoker.SelectAssistant(2960)] = 196;
        parentCaption[ProcessInvoker.SelectAssistant(2004)] = 197;
        parentCaption[ProcessInvoker.SelectAssistant(2984)] = 198;
        parentCaption[ProcessInvoker.SelectAssistant(3056)] = 199;
        parentCaption[ProcessInvoker.SelectAssistant(3001)] = 200;
        parentCaption[ProcessInvoker.SelectAssistant(3014)] = 201;
        parentCaption[ProcessInvoker.SelectAssistant(3037)] = 202;
        parentCaption[ProcessInvoker.SelectAssistant(3124)] = 203;
        parentCaption[ProcessInvoker.SelectAssistant(3069)] = 204;
        parentCaption[ProcessInvoker.SelectAssistant(3082)] = 205;
        parentCaption[ProcessInvoker.SelectAssistant(3105)] = 206;
        parentCaption[ProcessInvoker.SelectAssistant(2357)] = 207;
        parentCaption[ProcessInvoker.SelectAssistant(3137)] = 208;
        parentCaption[ProcessInvoker.SelectAssistant(3205)] = 209;
        parentCaption[ProcessInvoker.SelectAssistant(3150)] = 210;
        parentCaption[ProcessInvoker.SelectAssistant(3163)] = 211;
        parentCaption[ProcessInvoker.SelectAssistant(3218)] = 212;
        parentCaption[ProcessInvoker.SelectAssistant(3186)] = 213;
        parentCaption[ProcessInvoker.SelectAssistant(2219)] = 214;
        parentCaption[ProcessInvoker.SelectAssistant(2039)] = 215;
        parentCaption[ProcessInvoker.SelectAssistant(3299)] = 216;
        parentCaption[ProcessInvoker.SelectAssistant(3244)] = 217;
        parentCaption[ProcessInvoker.SelectAssistant(3257)] = 218;
        parentCaption[ProcessInvoker.SelectAssistant(3280)] = 219;
        parentCaption[ProcessInvoker.SelectAssistant(3312)] = 220;
        parentCaption[ProcessInvoker.SelectAssistant(2264)] = 221;
        // The last value written is 222, so 223 assignments run in all. Counting the six repeats
        // of 1532 and the one repeat of 620, the table holds at most 216 keys when those calls
        // return equal strings. A lookup for any string not produced by these calls finds no
        // entry.
        parentCaption[ProcessInvoker.SelectAssistant(3325)] = 222;
    }
}
