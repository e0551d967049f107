/*
 * Builds a static lookup table that maps strings to small integers for TreeNodeInfo. Each key is
 * the string returned by ProcessInvoker.SelectAssistant for one integer argument, and each value
 * is the entry's position in the sequence, counting up from 0 to 222. BuildRootVersion takes no
 * input and returns nothing; its only effect is to assign a new dictionary to the static
 * rootVersion field and fill it. Code that reads rootVersion gets entries only after this method
 * has run. Calling it again discards the earlier table and rebuilds the same one.
 */
using System.Collections.Generic;

namespace Mivoza.Pdf.Render.Pcl
{
    internal partial class TreeNodeInfo : EditorTable
    {
        /// <summary>
        /// Fills the table with one indexer assignment per statement, in a fixed order. Because
        /// each value is written as a literal that rises by one from statement to statement, a
        /// key's number comes from where its statement sits in the sequence. The argument passed to
        /// SelectAssistant has no bearing on it. The method keeps no state of its own besides
        /// rootVersion, and it caches nothing between runs, so every run calls SelectAssistant once
        /// per statement, 223 times in all.
        /// </summary>
        private static void BuildRootVersion()
        {
            // A fresh Dictionary replaces whatever rootVersion held before, so entries from an
            // earlier run never carry over. With no comparer passed, keys use default string
            // equality, which is ordinal and case-sensitive. Two strings that differ only in
            // letter case become separate keys. No capacity is given, so the dictionary grows as
            // entries are added.
            rootVersion = new Dictionary<string, int>();
            // Every entry uses the indexer rather than Add. If a later statement produces a key
            // equal to an earlier one, the later value silently replaces the earlier one and no
            // exception is thrown. If SelectAssistant ever returned null, the Dictionary indexer
            // would throw ArgumentNullException and leave the table partly filled.
            rootVersion[ProcessInvoker.SelectAssistant(413)] = 0;
            rootVersion[ProcessInvoker.SelectAssistant(424)] = 1;
            rootVersion[ProcessInvoker.SelectAssistant(437)] = 2;
            rootVersion[ProcessInvoker.SelectAssistant(454)] = 3;
            rootVersion[ProcessInvoker.SelectAssistant(475)] = 4;
            rootVersion[ProcessInvoker.SelectAssistant(488)] = 5;
            rootVersion[ProcessInvoker.SelectAssistant(503)] = 6;
            // The arguments do not rise in step with the values. Here the argument jumps outside
            // the nearby run, yet the value is still 7, one more than the statement before. A
            // lookup result therefore cannot be worked out from the argument. Only the statement's
            // position decides it.
            rootVersion[ProcessInvoker.SelectAssistant(1298)] = 7;
            rootVersion[ProcessInvoker.SelectAssistant(543)] = 8;
            rootVersion[ProcessInvoker.SelectAssistant(562)] = 9;
            rootVersion[ProcessInvoker.SelectAssistant(583)] = 10;
            rootVersion[ProcessInvoker.SelectAssistant(600)] = 11;
            rootVersion[ProcessInvoker.SelectAssistant(609)] = 12;
            rootVersion[ProcessInvoker.SelectAssistant(620)] = 13;
            rootVersion[ProcessInvoker.SelectAssistant(633)] = 14;
            rootVersion[ProcessInvoker.SelectAssistant(646)] = 15;
            rootVersion[ProcessInvoker.SelectAssistant(657)] = 16;
            rootVersion[ProcessInvoker.SelectAssistant(666)] = 17;
            rootVersion[ProcessInvoker.SelectAssistant(673)] = 18;
            rootVersion[ProcessInvoker.SelectAssistant(680)] = 19;
            rootVersion[ProcessInvoker.SelectAssistant(691)] = 20;
            rootVersion[ProcessInvoker.SelectAssistant(700)] = 21;
            rootVersion[ProcessInvoker.SelectAssistant(709)] = 22;
            rootVersion[ProcessInvoker.SelectAssistant(716)] = 23;
            rootVersion[ProcessInvoker.SelectAssistant(727)] = 24;
            rootVersion[ProcessInvoker.SelectAssistant(738)] = 25;
            rootVersion[ProcessInvoker.SelectAssistant(747)] = 26;
            rootVersion[ProcessInvoker.SelectAssistant(758)] = 27;
            rootVersion[ProcessInvoker.SelectAssistant(777)] = 28;
            rootVersion[ProcessInvoker.SelectAssistant(786)] = 29;
            rootVersion[ProcessInvoker.SelectAssistant(797)] = 30;
            rootVersion[ProcessInvoker.SelectAssistant(812)] = 31;
            rootVersion[ProcessInvoker.SelectAssistant(829)] = 32;
            // From about here the arguments rise by 3 for a stretch, for example 834, 837 and 840
            // mapping to 33, 34 and 35. The values still follow position alone. Inserting a new
            // statement anywhere in the middle would shift every later number by one. Adding new
            // entries after the last statement keeps all existing numbers unchanged.
            rootVersion[ProcessInvoker.SelectAssistant(834)] = 33;
            rootVersion[ProcessInvoker.SelectAssistant(837)] = 34;
            rootVersion[ProcessInvoker.SelectAssistant(840)] = 35;
            rootVersion[ProcessInvoker.SelectAssistant(843)] = 36;
            rootVersion[ProcessInvoker.SelectAssistant(846)] = 37;
            rootVersion[ProcessInvoker.SelectAssistant(849)] = 38;
            rootVersion[ProcessInvoker.SelectAssistant(852)] = 39;
            // The argument 23 breaks the run of larger arguments around it, but the value is still
            // 40, following 39 from the previous statement. This shows again that the mapped
            // number tracks the statement's position and not the argument. The same holds for
            // argument 20, which maps to 54 further down.
            rootVersion[ProcessInvoker.SelectAssistant(23)] = 40;
            rootVersion[ProcessInvoker.SelectAssistant(855)] = 41;
            rootVersion[ProcessInvoker.SelectAssistant(858)] = 42;
            rootVersion[ProcessInvoker.SelectAssistant(861)] = 43;
            rootVersion[ProcessInvoker.SelectAssistant(864)] = 44;
            rootVersion[ProcessInvoker.SelectAssistant(867)] = 45;
            rootVersion[ProcessInvoker.SelectAssistant(870)] = 46;
            rootVersion[ProcessInvoker.SelectAssistant(873)] = 47;
            rootVersion[ProcessInvoker.SelectAssistant(876)] = 48;
            rootVersion[ProcessInvoker.SelectAssistant(879)] = 49;
            rootVersion[ProcessInvoker.SelectAssistant(882)] = 50;
            rootVersion[ProcessInvoker.SelectAssistant(885)] = 51;
            rootVersion[ProcessInvoker.SelectAssistant(888)] = 52;
            rootVersion[ProcessInvoker.SelectAssistant(891)] = 53;
            rootVersion[ProcessInvoker.SelectAssistant(20)] = 54;
            rootVersion[ProcessInvoker.SelectAssistant(894)] = 55;
            rootVersion[ProcessInvoker.SelectAssistant(897)] = 56;
            rootVersion[ProcessInvoker.SelectAssistant(900)] = 57;
            rootVersion[ProcessInvoker.SelectAssistant(903)] = 58;
            rootVersion[ProcessInvoker.SelectAssistant(906)] = 59;
            rootVersion[ProcessInvoker.SelectAssistant(929)] = 60;
            rootVersion[ProcessInvoker.SelectAssistant(948)] = 61;
            rootVersion[ProcessInvoker.SelectAssistant(973)] = 62;
            rootVersion[ProcessInvoker.SelectAssistant(996)] = 63;
            // An argument well outside the neighbouring range still gets the next value in
            // sequence, here 64. After it the arguments return to a run that rises by 3, from 1036
            // to 1114. The values over that run go from 65 to 91.
            rootVersion[ProcessInvoker.SelectAssistant(1720)] = 64;
            rootVersion[ProcessInvoker.SelectAssistant(1036)] = 65;
            rootVersion[ProcessInvoker.SelectAssistant(1039)] = 66;
            rootVersion[ProcessInvoker.SelectAssistant(1042)] = 67;
            rootVersion[ProcessInvoker.SelectAssistant(1045)] = 68;
            rootVersion[ProcessInvoker.SelectAssistant(1048)] = 69;
            rootVersion[ProcessInvoker.SelectAssistant(1051)] = 70;
            rootVersion[ProcessInvoker.SelectAssistant(1054)] = 71;
            rootVersion[ProcessInvoker.SelectAssistant(1057)] = 72;
            rootVersion[ProcessInvoker.SelectAssistant(1060)] = 73;
            rootVersion[ProcessInvoker.SelectAssistant(1063)] = 74;
            rootVersion[ProcessInvoker.SelectAssistant(1066)] = 75;
            rootVersion[ProcessInvoker.SelectAssistant(1069)] = 76;
            rootVersion[ProcessInvoker.SelectAssistant(1072)] = 77;
            rootVersion[ProcessInvoker.SelectAssistant(1075)] = 78;
            rootVersion[ProcessInvoker.SelectAssistant(1078)] = 79;
            rootVersion[ProcessInvoker.SelectAssistant(1081)] = 80;
            rootVersion[ProcessInvoker.SelectAssistant(1084)] = 81;
            rootVersion[ProcessInvoker.SelectAssistant(1087)] = 82;
            rootVersion[ProcessInvoker.SelectAssistant(1090)] = 83;
            rootVersion[ProcessInvoker.SelectAssistant(1093)] = 84;
            rootVersion[ProcessInvoker.SelectAssistant(1096)] = 85;
            rootVersion[ProcessInvoker.SelectAssistant(1099)] = 86;
            rootVersion[ProcessInvoker.SelectAssistant(1102)] = 87;
            rootVersion[ProcessInvoker.SelectAssistant(1105)] = 88;
            rootVersion[ProcessInvoker.SelectAssistant(1108)] = 89;
            rootVersion[ProcessInvoker.SelectAssistant(1111)] = 90;
            rootVersion[ProcessInvoker.SelectAssistant(1114)] = 91;
            rootVersion[ProcessInvoker.SelectAssistant(1133)] = 92;
            rootVersion[ProcessInvoker.SelectAssistant(1140)] = 93;
            rootVersion[ProcessInvoker.SelectAssistant(1161)] = 94;
            // From this point the arguments lose any simple order, and some arguments occur more
            // than once. Argument 1532 is passed here with value 95, and again with 97, 109, 111,
            // 112, 117 and 125. Because the indexer overwrites, a lookup of the string from 1532
            // returns 125, the value from its last assignment.
            rootVersion[ProcessInvoker.SelectAssistant(1532)] = 95;
            rootVersion[ProcessInvoker.SelectAssistant(7161)] = 96;
            rootVersion[ProcessInvoker.SelectAssistant(1532)] = 97;
            rootVersion[ProcessInvoker.SelectAssistant(1545)] = 98;
            rootVersion[ProcessInvoker.SelectAssistant(1253)] = 99;
            rootVersion[ProcessInvoker.SelectAssistant(1574)] = 100;
            rootVersion[ProcessInvoker.SelectAssistant(1655)] = 101;
            rootVersion[ProcessInvoker.SelectAssistant(1452)] = 102;
            rootVersion[ProcessInvoker.SelectAssistant(1465)] = 103;
            rootVersion[ProcessInvoker.SelectAssistant(1742)] = 104;
            rootVersion[ProcessInvoker.SelectAssistant(1672)] = 105;
            rootVersion[ProcessInvoker.SelectAssistant(2766)] = 106;
            rootVersion[ProcessInvoker.SelectAssistant(1373)] = 107;
            rootVersion[ProcessInvoker.SelectAssistant(1974)] = 108;
            rootVersion[ProcessInvoker.SelectAssistant(1532)] = 109;
            rootVersion[ProcessInvoker.SelectAssistant(2879)] = 110;
            rootVersion[ProcessInvoker.SelectAssistant(1532)] = 111;
            rootVersion[ProcessInvoker.SelectAssistant(1532)] = 112;
            rootVersion[ProcessInvoker.SelectAssistant(1017)] = 113;
            rootVersion[ProcessInvoker.SelectAssistant(522)] = 114;
            rootVersion[ProcessInvoker.SelectAssistant(1321)] = 115;
            rootVersion[ProcessInvoker.SelectAssistant(1599)] = 116;
            rootVersion[ProcessInvoker.SelectAssistant(1532)] = 117;
            rootVersion[ProcessInvoker.SelectAssistant(1439)] = 118;
            rootVersion[ProcessInvoker.SelectAssistant(1907)] = 119;
            rootVersion[ProcessInvoker.SelectAssistant(1763)] = 120;
            rootVersion[ProcessInvoker.SelectAssistant(2127)] = 121;
            rootVersion[ProcessInvoker.SelectAssistant(3231)] = 122;
            rootVersion[ProcessInvoker.SelectAssistant(1400)] = 123;
            rootVersion[ProcessInvoker.SelectAssistant(2052)] = 124;
            rootVersion[ProcessInvoker.SelectAssistant(1532)] = 125;
            rootVersion[ProcessInvoker.SelectAssistant(3344)] = 126;
            rootVersion[ProcessInvoker.SelectAssistant(2860)] = 127;
            rootVersion[ProcessInvoker.SelectAssistant(1182)] = 128;
            rootVersion[ProcessInvoker.SelectAssistant(1203)] = 129;
            rootVersion[ProcessInvoker.SelectAssistant(1212)] = 130;
            rootVersion[ProcessInvoker.SelectAssistant(1281)] = 131;
            rootVersion[ProcessInvoker.SelectAssistant(1246)] = 132;
            rootVersion[ProcessInvoker.SelectAssistant(2232)] = 133;
            rootVersion[ProcessInvoker.SelectAssistant(1266)] = 134;
            rootVersion[ProcessInvoker.SelectAssistant(1817)] = 135;
            rootVersion[ProcessInvoker.SelectAssistant(2408)] = 136;
            rootVersion[ProcessInvoker.SelectAssistant(1925)] = 137;
            rootVersion[ProcessInvoker.SelectAssistant(1346)] = 138;
            rootVersion[ProcessInvoker.SelectAssistant(2101)] = 139;
            // Argument 620 was already used earlier with value 13. This assignment replaces that
            // value, so after the method finishes, the string from 620 maps to 140. Any code that
            // depended on the earlier value would see 140 instead.
            rootVersion[ProcessInvoker.SelectAssistant(620)] = 140;
            rootVersion[ProcessInvoker.SelectAssistant(2325)] = 141;
            rootVersion[ProcessInvoker.SelectAssistant(1774)] = 142;
            rootVersion[ProcessInvoker.SelectAssistant(2251)] = 143;
            rootVersion[ProcessInvoker.SelectAssistant(2168)] = 144;
            rootVersion[ProcessInvoker.SelectAssistant(2302)] = 145;
            rootVersion[ProcessInvoker.SelectAssistant(2381)] = 146;
            rootVersion[ProcessInvoker.SelectAssistant(1731)] = 147;
            rootVersion[ProcessInvoker.SelectAssistant(2122)] = 148;
            rootVersion[ProcessInvoker.SelectAssistant(1513)] = 149;
            rootVersion[ProcessInvoker.SelectAssistant(1484)] = 150;
            rootVersion[ProcessInvoker.SelectAssistant(1843)] = 151;
            rootVersion[ProcessInvoker.SelectAssistant(2078)] = 152;
            rootVersion[ProcessInvoker.SelectAssistant(1979)] = 153;
            rootVersion[ProcessInvoker.SelectAssistant(1626)] = 154;
            rootVersion[ProcessInvoker.SelectAssistant(2198)] = 155;
            rootVersion[ProcessInvoker.SelectAssistant(2153)] = 156;
            rootVersion[ProcessInvoker.SelectAssistant(2275)] = 157;
            rootVersion[ProcessInvoker.SelectAssistant(1695)] = 158;
            rootVersion[ProcessInvoker.SelectAssistant(2482)] = 159;
            rootVersion[ProcessInvoker.SelectAssistant(2427)] = 160;
            rootVersion[ProcessInvoker.SelectAssistant(2440)] = 161;
            rootVersion[ProcessInvoker.SelectAssistant(2506)] = 162;
            rootVersion[ProcessInvoker.SelectAssistant(2463)] = 163;
            rootVersion[ProcessInvoker.SelectAssistant(2495)] = 164;
            rootVersion[ProcessInvoker.SelectAssistant(1920)] = 165;
            rootVersion[ProcessInvoker.SelectAssistant(2519)] = 166;
            rootVersion[ProcessInvoker.SelectAssistant(2591)] = 167;
            rootVersion[ProcessInvoker.SelectAssistant(2536)] = 168;
            rootVersion[ProcessInvoker.SelectAssistant(2549)] = 169;
            rootVersion[ProcessInvoker.SelectAssistant(2572)] = 170;
            rootVersion[ProcessInvoker.SelectAssistant(2659)] = 171;
            rootVersion[ProcessInvoker.SelectAssistant(2604)] = 172;
            rootVersion[ProcessInvoker.SelectAssistant(2617)] = 173;
            rootVersion[ProcessInvoker.SelectAssistant(2640)] = 174;
            rootVersion[ProcessInvoker.SelectAssistant(2146)] = 175;
            rootVersion[ProcessInvoker.SelectAssistant(2672)] = 176;
            rootVersion[ProcessInvoker.SelectAssistant(2740)] = 177;
            rootVersion[ProcessInvoker.SelectAssistant(2685)] = 178;
            rootVersion[ProcessInvoker.SelectAssistant(2698)] = 179;
            rootVersion[ProcessInvoker.SelectAssistant(2753)] = 180;
            rootVersion[ProcessInvoker.SelectAssistant(2721)] = 181;
            // The values keep rising by exactly one per statement, whatever the argument. For
            // example, arguments 2364, 1961 and 2834 map to 182, 183 and 184. Reordering any two
            // statements would swap the numbers their keys map to.
            rootVersion[ProcessInvoker.SelectAssistant(2364)] = 182;
            rootVersion[ProcessInvoker.SelectAssistant(1961)] = 183;
            rootVersion[ProcessInvoker.SelectAssistant(2834)] = 184;
            rootVersion[ProcessInvoker.SelectAssistant(2779)] = 185;
            rootVersion[ProcessInvoker.SelectAssistant(2792)] = 186;
            rootVersion[ProcessInvoker.SelectAssistant(2815)] = 187;
            rootVersion[ProcessInvoker.SelectAssistant(2847)] = 188;
            rootVersion[ProcessInvoker.SelectAssistant(2187)] = 189;
            rootVersion[ProcessInvoker.SelectAssistant(2057)] = 190;
            rootVersion[ProcessInvoker.SelectAssistant(2947)] = 191;
            rootVersion[ProcessInvoker.SelectAssistant(2892)] = 192;
            rootVersion[ProcessInvoker.SelectAssistant(2905)] = 193;
            rootVersion[ProcessInvoker.SelectAssistant(2971)] = 194;
            rootVersion[ProcessInvoker.SelectAssistant(2928)] = 195;
            rootVersion[ProcessInvoker.SelectAssistant(2960)] = 196;
            rootVersion[ProcessInvoker.SelectAssistant(2004)] = 197;
            rootVersion[ProcessInvoker.SelectAssistant(2984)] = 198;
            rootVersion[ProcessInvoker.SelectAssistant(3056)] = 199;
            rootVersion[ProcessInvoker.SelectAssistant(3001)] = 200;
            rootVersion[ProcessInvoker.SelectAssistant(3014)] = 201;
            rootVersion[ProcessInvoker.SelectAssistant(3037)] = 202;
            rootVersion[ProcessInvoker.SelectAssistant(3124)] = 203;
            rootVersion[ProcessInvoker.SelectAssistant(3069)] = 204;
            rootVersion[ProcessInvoker.SelectAssistant(3082)] = 205;
            rootVersion[ProcessInvoker.SelectAssistant(3105)] = 206;
            rootVersion[ProcessInvoker.SelectAssistant(2357)] = 207;
            rootVersion[ProcessInvoker.SelectAssistant(3137)] = 208;
            rootVersion[ProcessInvoker.SelectAssistant(3205)] = 209;
            rootVersion[ProcessInvoker.SelectAssistant(3150)] = 210;
            rootVersion[ProcessInvoker.SelectAssistant(3163)] = 211;
            rootVersion[ProcessInvoker.SelectAssistant(3218)] = 212;
            rootVersion[ProcessInvoker.SelectAssistant(3186)] = 213;
            rootVersion[ProcessInvoker.SelectAssistant(2219)] = 214;
            rootVersion[ProcessInvoker.SelectAssistant(2039)] = 215;
            rootVersion[ProcessInvoker.SelectAssistant(3299)] = 216;
            rootVersion[ProcessInvoker.SelectAssistant(3244)] = 217;
            rootVersion[ProcessInvoker.SelectAssistant(3257)] = 218;
            rootVersion[ProcessInvoker.SelectAssistant(3280)] = 219;
            rootVersion[ProcessInvoker.SelectAssistant(3312)] = 220;
            rootVersion[ProcessInvoker.SelectAssistant(2264)] = 221;
            // This last assignment gives the highest value, 222, and completes the table. There
            // are 223 assignments, but a repeated argument adds no new key. With 1532 passed seven
            // times and 620 twice, the table holds at most 216 entries. So rootVersion.Count
            // cannot stand in for the highest value plus one, and a number such as 13 or 95 is
            // never returned by a lookup.
            rootVersion[ProcessInvoker.SelectAssistant(3325)] = 222;
        }
    }
}
