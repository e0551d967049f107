/*
 * Builds a static lookup table that turns each string produced by ProcessInvoker.SelectAssistant
 * for a fixed integer argument into a small integer code. BuildUriEnabled allocates a new
 * Dictionary and fills it with a long run of indexer assignments whose values count upward from 0
 * to 222 in written order. A string's code therefore comes from where its statement sits, never
 * from the argument passed to SelectAssistant. Lookups against the finished table match only exact
 * text, and where two statements produce equal strings only the later code survives.
 */
using System.Collections.Generic;
namespace Mivoza.Pdf.Render.Pcl
{
    internal partial class TreeNodeInfo : EditorTable
    {
        /// <summary>
        /// Takes no input and returns nothing; its only effect is storing a newly built table in
        /// the static uriEnabled field. Each call rebuilds all 223 assignments from scratch, so
        /// calling it twice gives the same contents as calling it once, provided SelectAssistant
        /// returns the same strings both times.
        /// </summary>
        static void BuildUriEnabled()
        {   
            // A fresh instance replaces the previous one, so entries from an earlier call never
            // mix with these. No comparer is passed, so keys compare by ordinal, case-sensitive
            // string equality, and a null key would make the indexer throw ArgumentNullException.
            uriEnabled = new Dictionary<string, int>();
            // Indexer assignment is used rather than Add. Add throws when the key is already
            // present, while the indexer replaces the stored value, so a repeated key cannot make
            // this method fail. The value is the running position of the statement, starting at 0
            // here and rising by one each line.
            uriEnabled[ProcessInvoker.SelectAssistant(413)] = 0;
            uriEnabled[ProcessInvoker.SelectAssistant(424)] = 1;
            uriEnabled[ProcessInvoker.SelectAssistant(437)] = 2;
            uriEnabled[ProcessInvoker.SelectAssistant(454)] = 3;
            uriEnabled[ProcessInvoker.SelectAssistant(475)] = 4;
            uriEnabled[ProcessInvoker.SelectAssistant(488)] = 5;
            uriEnabled[ProcessInvoker.SelectAssistant(503)] = 6;
            // Arguments need not rise along with the codes. 1298 sits between 503 and 543 yet
            // still receives 7, because statement order alone fixes the value.
            uriEnabled[ProcessInvoker.SelectAssistant(1298)] = 7;
            uriEnabled[ProcessInvoker.SelectAssistant(543)] = 8;
            uriEnabled[ProcessInvoker.SelectAssistant(562)] = 9;
            uriEnabled[ProcessInvoker.SelectAssistant(583)] = 10;
            uriEnabled[ProcessInvoker.SelectAssistant(600)] = 11;
            uriEnabled[ProcessInvoker.SelectAssistant(609)] = 12;
            uriEnabled[ProcessInvoker.SelectAssistant(620)] = 13;
            uriEnabled[ProcessInvoker.SelectAssistant(633)] = 14;
            uriEnabled[ProcessInvoker.SelectAssistant(646)] = 15;
            uriEnabled[ProcessInvoker.SelectAssistant(657)] = 16;
            uriEnabled[ProcessInvoker.SelectAssistant(666)] = 17;
            uriEnabled[ProcessInvoker.SelectAssistant(673)] = 18;
            uriEnabled[ProcessInvoker.SelectAssistant(680)] = 19;
            uriEnabled[ProcessInvoker.SelectAssistant(691)] = 20;
            uriEnabled[ProcessInvoker.SelectAssistant(700)] = 21;
            uriEnabled[ProcessInvoker.SelectAssistant(709)] = 22;
            uriEnabled[ProcessInvoker.SelectAssistant(716)] = 23;
            uriEnabled[ProcessInvoker.SelectAssistant(727)] = 24;
            uriEnabled[ProcessInvoker.SelectAssistant(738)] = 25;
            uriEnabled[ProcessInvoker.SelectAssistant(747)] = 26;
            uriEnabled[ProcessInvoker.SelectAssistant(758)] = 27;
            uriEnabled[ProcessInvoker.SelectAssistant(777)] = 28;
            uriEnabled[ProcessInvoker.SelectAssistant(786)] = 29;
            // Codes rise by exactly one per statement with no gaps in the written values. To add a
            // key without disturbing others, append it after the final entry with the next number.
            // Inserting it mid-run and renumbering would change the code that every following key
            // maps to.
            uriEnabled[ProcessInvoker.SelectAssistant(797)] = 30;
            uriEnabled[ProcessInvoker.SelectAssistant(812)] = 31;
            uriEnabled[ProcessInvoker.SelectAssistant(829)] = 32;
            uriEnabled[ProcessInvoker.SelectAssistant(834)] = 33;
            uriEnabled[ProcessInvoker.SelectAssistant(837)] = 34;
            uriEnabled[ProcessInvoker.SelectAssistant(840)] = 35;
            uriEnabled[ProcessInvoker.SelectAssistant(843)] = 36;
            uriEnabled[ProcessInvoker.SelectAssistant(846)] = 37;
            uriEnabled[ProcessInvoker.SelectAssistant(849)] = 38;
            uriEnabled[ProcessInvoker.SelectAssistant(852)] = 39;
            // Small arguments such as 23 here, and 20 at code 54, are handled exactly like the
            // large ones. Only the string SelectAssistant returns becomes the key, so the size of
            // the argument plays no part in how the entry is found.
            uriEnabled[ProcessInvoker.SelectAssistant(23)] = 40;
            uriEnabled[ProcessInvoker.SelectAssistant(855)] = 41;
            uriEnabled[ProcessInvoker.SelectAssistant(858)] = 42;
            uriEnabled[ProcessInvoker.SelectAssistant(861)] = 43;
            uriEnabled[ProcessInvoker.SelectAssistant(864)] = 44;
            uriEnabled[ProcessInvoker.SelectAssistant(867)] = 45;
            uriEnabled[ProcessInvoker.SelectAssistant(870)] = 46;
            uriEnabled[ProcessInvoker.SelectAssistant(873)] = 47;
            uriEnabled[ProcessInvoker.SelectAssistant(876)] = 48;
            uriEnabled[ProcessInvoker.SelectAssistant(879)] = 49;
            uriEnabled[ProcessInvoker.SelectAssistant(882)] = 50;
            uriEnabled[ProcessInvoker.SelectAssistant(885)] = 51;
            uriEnabled[ProcessInvoker.SelectAssistant(888)] = 52;
            uriEnabled[ProcessInvoker.SelectAssistant(891)] = 53;
            uriEnabled[ProcessInvoker.SelectAssistant(20)] = 54;
            uriEnabled[ProcessInvoker.SelectAssistant(894)] = 55;
            uriEnabled[ProcessInvoker.SelectAssistant(897)] = 56;
            uriEnabled[ProcessInvoker.SelectAssistant(900)] = 57;
            uriEnabled[ProcessInvoker.SelectAssistant(903)] = 58;
            uriEnabled[ProcessInvoker.SelectAssistant(906)] = 59;
            uriEnabled[ProcessInvoker.SelectAssistant(929)] = 60;
            uriEnabled[ProcessInvoker.SelectAssistant(948)] = 61;
            uriEnabled[ProcessInvoker.SelectAssistant(973)] = 62;
            uriEnabled[ProcessInvoker.SelectAssistant(996)] = 63;
            uriEnabled[ProcessInvoker.SelectAssistant(1720)] = 64;
            uriEnabled[ProcessInvoker.SelectAssistant(1036)] = 65;
            uriEnabled[ProcessInvoker.SelectAssistant(1039)] = 66;
            uriEnabled[ProcessInvoker.SelectAssistant(1042)] = 67;
            uriEnabled[ProcessInvoker.SelectAssistant(1045)] = 68;
            uriEnabled[ProcessInvoker.SelectAssistant(1048)] = 69;
            uriEnabled[ProcessInvoker.SelectAssistant(1051)] = 70;
            uriEnabled[ProcessInvoker.SelectAssistant(1054)] = 71;
            uriEnabled[ProcessInvoker.SelectAssistant(1057)] = 72;
            uriEnabled[ProcessInvoker.SelectAssistant(1060)] = 73;
            uriEnabled[ProcessInvoker.SelectAssistant(1063)] = 74;
            uriEnabled[ProcessInvoker.SelectAssistant(1066)] = 75;
            uriEnabled[ProcessInvoker.SelectAssistant(1069)] = 76;
            uriEnabled[ProcessInvoker.SelectAssistant(1072)] = 77;
            uriEnabled[ProcessInvoker.SelectAssistant(1075)] = 78;
            uriEnabled[ProcessInvoker.SelectAssistant(1078)] = 79;
            uriEnabled[ProcessInvoker.SelectAssistant(1081)] = 80;
            uriEnabled[ProcessInvoker.SelectAssistant(1084)] = 81;
            uriEnabled[ProcessInvoker.SelectAssistant(1087)] = 82;
            uriEnabled[ProcessInvoker.SelectAssistant(1090)] = 83;
            uriEnabled[ProcessInvoker.SelectAssistant(1093)] = 84;
            uriEnabled[ProcessInvoker.SelectAssistant(1096)] = 85;
            uriEnabled[ProcessInvoker.SelectAssistant(1099)] = 86;
            uriEnabled[ProcessInvoker.SelectAssistant(1102)] = 87;
            uriEnabled[ProcessInvoker.SelectAssistant(1105)] = 88;
            uriEnabled[ProcessInvoker.SelectAssistant(1108)] = 89;
            uriEnabled[ProcessInvoker.SelectAssistant(1111)] = 90;
            uriEnabled[ProcessInvoker.SelectAssistant(1114)] = 91;
            uriEnabled[ProcessInvoker.SelectAssistant(1133)] = 92;
            uriEnabled[ProcessInvoker.SelectAssistant(1140)] = 93;
            uriEnabled[ProcessInvoker.SelectAssistant(1161)] = 94;
            // Argument 1532 first appears here with code 95 and is passed again for codes 97, 109,
            // 111, 112, 117 and 125. If equal arguments yield equal strings, each later assignment
            // replaces the earlier one. The key holds 95 after this line, 97 two statements later,
            // and 125 once the run ends. That would leave codes 95, 97, 109, 111, 112 and 117 with
            // no key mapping to them.
            uriEnabled[ProcessInvoker.SelectAssistant(1532)] = 95;
            uriEnabled[ProcessInvoker.SelectAssistant(7161)] = 96;
            uriEnabled[ProcessInvoker.SelectAssistant(1532)] = 97;
            uriEnabled[ProcessInvoker.SelectAssistant(1545)] = 98;
            uriEnabled[ProcessInvoker.SelectAssistant(1253)] = 99;
            uriEnabled[ProcessInvoker.SelectAssistant(1574)] = 100;
            uriEnabled[ProcessInvoker.SelectAssistant(1655)] = 101;
            uriEnabled[ProcessInvoker.SelectAssistant(1452)] = 102;
            uriEnabled[ProcessInvoker.SelectAssistant(1465)] = 103;
            uriEnabled[ProcessInvoker.SelectAssistant(1742)] = 104;
            uriEnabled[ProcessInvoker.SelectAssistant(1672)] = 105;
            uriEnabled[ProcessInvoker.SelectAssistant(2766)] = 106;
            uriEnabled[ProcessInvoker.SelectAssistant(1373)] = 107;
            uriEnabled[ProcessInvoker.SelectAssistant(1974)] = 108;
            uriEnabled[ProcessInvoker.SelectAssistant(1532)] = 109;
            uriEnabled[ProcessInvoker.SelectAssistant(2879)] = 110;
            uriEnabled[ProcessInvoker.SelectAssistant(1532)] = 111;
            uriEnabled[ProcessInvoker.SelectAssistant(1532)] = 112;
            uriEnabled[ProcessInvoker.SelectAssistant(1017)] = 113;
            uriEnabled[ProcessInvoker.SelectAssistant(522)] = 114;
            uriEnabled[ProcessInvoker.SelectAssistant(1321)] = 115;
            uriEnabled[ProcessInvoker.SelectAssistant(1599)] = 116;
            uriEnabled[ProcessInvoker.SelectAssistant(1532)] = 117;
            uriEnabled[ProcessInvoker.SelectAssistant(1439)] = 118;
            uriEnabled[ProcessInvoker.SelectAssistant(1907)] = 119;
            uriEnabled[ProcessInvoker.SelectAssistant(1763)] = 120;
            uriEnabled[ProcessInvoker.SelectAssistant(2127)] = 121;
            uriEnabled[ProcessInvoker.SelectAssistant(3231)] = 122;
            uriEnabled[ProcessInvoker.SelectAssistant(1400)] = 123;
            uriEnabled[ProcessInvoker.SelectAssistant(2052)] = 124;
            uriEnabled[ProcessInvoker.SelectAssistant(1532)] = 125;
            uriEnabled[ProcessInvoker.SelectAssistant(3344)] = 126;
            uriEnabled[ProcessInvoker.SelectAssistant(2860)] = 127;
            // From this entry on the codes exceed 127, so they no longer fit a signed byte and
            // would wrap if narrowed to sbyte. Every code up to 222 still fits an unsigned byte.
            uriEnabled[ProcessInvoker.SelectAssistant(1182)] = 128;
            uriEnabled[ProcessInvoker.SelectAssistant(1203)] = 129;
            uriEnabled[ProcessInvoker.SelectAssistant(1212)] = 130;
            uriEnabled[ProcessInvoker.SelectAssistant(1281)] = 131;
            uriEnabled[ProcessInvoker.SelectAssistant(1246)] = 132;
            uriEnabled[ProcessInvoker.SelectAssistant(2232)] = 133;
            uriEnabled[ProcessInvoker.SelectAssistant(1266)] = 134;
            uriEnabled[ProcessInvoker.SelectAssistant(1817)] = 135;
            uriEnabled[ProcessInvoker.SelectAssistant(2408)] = 136;
            uriEnabled[ProcessInvoker.SelectAssistant(1925)] = 137;
            uriEnabled[ProcessInvoker.SelectAssistant(1346)] = 138;
            uriEnabled[ProcessInvoker.SelectAssistant(2101)] = 139;
            // Argument 620 was already passed for code 13. Under the same condition as the
            // repeated 1532 calls, this assignment moves that key to 140, and 13 is no longer
            // reachable by lookup.
            uriEnabled[ProcessInvoker.SelectAssistant(620)] = 140;
            uriEnabled[ProcessInvoker.SelectAssistant(2325)] = 141;
            uriEnabled[ProcessInvoker.SelectAssistant(1774)] = 142;
            uriEnabled[ProcessInvoker.SelectAssistant(2251)] = 143;
            uriEnabled[ProcessInvoker.SelectAssistant(2168)] = 144;
            uriEnabled[ProcessInvoker.SelectAssistant(2302)] = 145;
            uriEnabled[ProcessInvoker.SelectAssistant(2381)] = 146;
            uriEnabled[ProcessInvoker.SelectAssistant(1731)] = 147;
            uriEnabled[ProcessInvoker.SelectAssistant(2122)] = 148;
            uriEnabled[ProcessInvoker.SelectAssistant(1513)] = 149;
            uriEnabled[ProcessInvoker.SelectAssistant(1484)] = 150;
            uriEnabled[ProcessInvoker.SelectAssistant(1843)] = 151;
            uriEnabled[ProcessInvoker.SelectAssistant(2078)] = 152;
            uriEnabled[ProcessInvoker.SelectAssistant(1979)] = 153;
            uriEnabled[ProcessInvoker.SelectAssistant(1626)] = 154;
            uriEnabled[ProcessInvoker.SelectAssistant(2198)] = 155;
            uriEnabled[ProcessInvoker.SelectAssistant(2153)] = 156;
            uriEnabled[ProcessInvoker.SelectAssistant(2275)] = 157;
            uriEnabled[ProcessInvoker.SelectAssistant(1695)] = 158;
            uriEnabled[ProcessInvoker.SelectAssistant(2482)] = 159;
            uriEnabled[ProcessInvoker.SelectAssistant(2427)] = 160;
            uriEnabled[ProcessInvoker.SelectAssistant(2440)] = 161;
            uriEnabled[ProcessInvoker.SelectAssistant(2506)] = 162;
            uriEnabled[ProcessInvoker.SelectAssistant(2463)] = 163;
            uriEnabled[ProcessInvoker.SelectAssistant(2495)] = 164;
            uriEnabled[ProcessInvoker.SelectAssistant(1920)] = 165;
            uriEnabled[ProcessInvoker.SelectAssistant(2519)] = 166;
            uriEnabled[ProcessInvoker.SelectAssistant(2591)] = 167;
            uriEnabled[ProcessInvoker.SelectAssistant(2536)] = 168;
            uriEnabled[ProcessInvoker.SelectAssistant(2549)] = 169;
            uriEnabled[ProcessInvoker.SelectAssistant(2572)] = 170;
            uriEnabled[ProcessInvoker.SelectAssistant(2659)] = 171;
            uriEnabled[ProcessInvoker.SelectAssistant(2604)] = 172;
            uriEnabled[ProcessInvoker.SelectAssistant(2617)] = 173;
            uriEnabled[ProcessInvoker.SelectAssistant(2640)] = 174;
            uriEnabled[ProcessInvoker.SelectAssistant(2146)] = 175;
            uriEnabled[ProcessInvoker.SelectAssistant(2672)] = 176;
            uriEnabled[ProcessInvoker.SelectAssistant(2740)] = 177;
            uriEnabled[ProcessInvoker.SelectAssistant(2685)] = 178;
            uriEnabled[ProcessInvoker.SelectAssistant(2698)] = 179;
            uriEnabled[ProcessInvoker.SelectAssistant(2753)] = 180;
            uriEnabled[ProcessInvoker.SelectAssistant(2721)] = 181;
            uriEnabled[ProcessInvoker.SelectAssistant(2364)] = 182;
            uriEnabled[ProcessInvoker.SelectAssistant(1961)] = 183;
            uriEnabled[ProcessInvoker.SelectAssistant(2834)] = 184;
            uriEnabled[ProcessInvoker.SelectAssistant(2779)] = 185;
            uriEnabled[ProcessInvoker.SelectAssistant(2792)] = 186;
            uriEnabled[ProcessInvoker.SelectAssistant(2815)] = 187;
            uriEnabled[ProcessInvoker.SelectAssistant(2847)] = 188;
            uriEnabled[ProcessInvoker.SelectAssistant(2187)] = 189;
            uriEnabled[ProcessInvoker.SelectAssistant(2057)] = 190;
            uriEnabled[ProcessInvoker.SelectAssistant(2947)] = 191;
            uriEnabled[ProcessInvoker.SelectAssistant(2892)] = 192;
            uriEnabled[ProcessInvoker.SelectAssistant(2905)] = 193;
            uriEnabled[ProcessInvoker.SelectAssistant(2971)] = 194;
            uriEnabled[ProcessInvoker.SelectAssistant(2928)] = 195;
            uriEnabled[ProcessInvoker.SelectAssistant(2960)] = 196;
            uriEnabled[ProcessInvoker.SelectAssistant(2004)] = 197;
            uriEnabled[ProcessInvoker.SelectAssistant(2984)] = 198;
            uriEnabled[ProcessInvoker.SelectAssistant(3056)] = 199;
            uriEnabled[ProcessInvoker.SelectAssistant(3001)] = 200;
            uriEnabled[ProcessInvoker.SelectAssistant(3014)] = 201;
            uriEnabled[ProcessInvoker.SelectAssistant(3037)] = 202;
            uriEnabled[ProcessInvoker.SelectAssistant(3124)] = 203;
            uriEnabled[ProcessInvoker.SelectAssistant(3069)] = 204;
            uriEnabled[ProcessInvoker.SelectAssistant(3082)] = 205;
            uriEnabled[ProcessInvoker.SelectAssistant(3105)] = 206;
            uriEnabled[ProcessInvoker.SelectAssistant(2357)] = 207;
            uriEnabled[ProcessInvoker.SelectAssistant(3137)] = 208;
            uriEnabled[ProcessInvoker.SelectAssistant(3205)] = 209;
            uriEnabled[ProcessInvoker.SelectAssistant(3150)] = 210;
            uriEnabled[ProcessInvoker.SelectAssistant(3163)] = 211;
            uriEnabled[ProcessInvoker.SelectAssistant(3218)] = 212;
            uriEnabled[ProcessInvoker.SelectAssistant(3186)] = 213;
            uriEnabled[ProcessInvoker.SelectAssistant(2219)] = 214;
            uriEnabled[ProcessInvoker.SelectAssistant(2039)] = 215;
            uriEnabled[ProcessInvoker.SelectAssistant(3299)] = 216;
            uriEnabled[ProcessInvoker.SelectAssistant(3244)] = 217;
            uriEnabled[ProcessInvoker.SelectAssistant(3257)] = 218;
            uriEnabled[ProcessInvoker.SelectAssistant(3280)] = 219;
            uriEnabled[ProcessInvoker.SelectAssistant(3312)] = 220;
            uriEnabled[ProcessInvoker.SelectAssistant(2264)] = 221;
            // Final entry, giving the largest code, 222. An array indexed by these codes needs a
            // length of 223. The dictionary's Count is at most 223 and drops by one for every
            // assignment whose key equals an earlier one.
            uriEnabled[ProcessInvoker.SelectAssistant(3325)] = 222;
        }
    }
}
