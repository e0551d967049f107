/*
 * Builds the string-to-number table held in the static dataAvailable field of TreeNodeInfo. The
 * single method, BuildDataAvailable, creates a new Dictionary and fills it with a fixed sequence
 * of 223 indexer assignments. Each key is the string that ProcessInvoker.SelectAssistant returns
 * for an integer argument, and each value is the next number in line, from 0 up to 222. Because
 * every entry goes through the indexer, the order of the lines decides which number a key keeps
 * when two keys compare equal. Code reading dataAvailable sees this table only after the method
 * has run.
 */
using System.Collections.Generic;

namespace Mivoza.Pdf.Render.Pcl
{
    internal partial class TreeNodeInfo : EditorTable
    {

        /// <summary>
        /// Replaces the table rather than adding to it. Every call allocates a new dictionary and
        /// repeats all 223 SelectAssistant calls, so nothing put into the previous dictionary is
        /// carried over. The method takes no input and returns nothing. Its whole effect is the new
        /// reference stored in dataAvailable.
        /// </summary>
        private static void BuildDataAvailable()
        {
            // The new dictionary is stored in the field before it is filled, so the field already
            // points at the empty table while the assignments below run. No comparer is passed, so
            // keys match by the default ordinal, case-sensitive string equality. A null key
            // returned by SelectAssistant would make the indexer throw ArgumentNullException.
            dataAvailable = new Dictionary<string, int>();
            // Values follow line order. The first key gets 0, and each later line gets one more
            // than the line above it, ending at 222. The numbers are written out explicitly, so
            // moving a line only changes which entry wins on equal keys. A new key can take 223
            // without renumbering any existing line.
            dataAvailable[ProcessInvoker.SelectAssistant(413)] = 0;
            dataAvailable[ProcessInvoker.SelectAssistant(424)] = 1;
            dataAvailable[ProcessInvoker.SelectAssistant(437)] = 2;
            dataAvailable[ProcessInvoker.SelectAssistant(454)] = 3;
            dataAvailable[ProcessInvoker.SelectAssistant(475)] = 4;
            dataAvailable[ProcessInvoker.SelectAssistant(488)] = 5;
            dataAvailable[ProcessInvoker.SelectAssistant(503)] = 6;
            dataAvailable[ProcessInvoker.SelectAssistant(1298)] = 7;
            dataAvailable[ProcessInvoker.SelectAssistant(543)] = 8;
            dataAvailable[ProcessInvoker.SelectAssistant(562)] = 9;
            dataAvailable[ProcessInvoker.SelectAssistant(583)] = 10;
            dataAvailable[ProcessInvoker.SelectAssistant(600)] = 11;
            dataAvailable[ProcessInvoker.SelectAssistant(609)] = 12;
            dataAvailable[ProcessInvoker.SelectAssistant(620)] = 13;
            dataAvailable[ProcessInvoker.SelectAssistant(633)] = 14;
            dataAvailable[ProcessInvoker.SelectAssistant(646)] = 15;
            dataAvailable[ProcessInvoker.SelectAssistant(657)] = 16;
            dataAvailable[ProcessInvoker.SelectAssistant(666)] = 17;
            dataAvailable[ProcessInvoker.SelectAssistant(673)] = 18;
            dataAvailable[ProcessInvoker.SelectAssistant(680)] = 19;
            dataAvailable[ProcessInvoker.SelectAssistant(691)] = 20;
            dataAvailable[ProcessInvoker.SelectAssistant(700)] = 21;
            dataAvailable[ProcessInvoker.SelectAssistant(709)] = 22;
            dataAvailable[ProcessInvoker.SelectAssistant(716)] = 23;
            dataAvailable[ProcessInvoker.SelectAssistant(727)] = 24;
            dataAvailable[ProcessInvoker.SelectAssistant(738)] = 25;
            dataAvailable[ProcessInvoker.SelectAssistant(747)] = 26;
            dataAvailable[ProcessInvoker.SelectAssistant(758)] = 27;
            dataAvailable[ProcessInvoker.SelectAssistant(777)] = 28;
            dataAvailable[ProcessInvoker.SelectAssistant(786)] = 29;
            dataAvailable[ProcessInvoker.SelectAssistant(797)] = 30;
            dataAvailable[ProcessInvoker.SelectAssistant(812)] = 31;
            dataAvailable[ProcessInvoker.SelectAssistant(829)] = 32;
            dataAvailable[ProcessInvoker.SelectAssistant(834)] = 33;
            dataAvailable[ProcessInvoker.SelectAssistant(837)] = 34;
            dataAvailable[ProcessInvoker.SelectAssistant(840)] = 35;
            dataAvailable[ProcessInvoker.SelectAssistant(843)] = 36;
            dataAvailable[ProcessInvoker.SelectAssistant(846)] = 37;
            dataAvailable[ProcessInvoker.SelectAssistant(849)] = 38;
            dataAvailable[ProcessInvoker.SelectAssistant(852)] = 39;
            // The arguments are not sorted: 23 here and 20 further down sit among arguments in the
            // 800s. The argument therefore says nothing about the number a key receives; only the
            // line's position in this sequence does.
            dataAvailable[ProcessInvoker.SelectAssistant(23)] = 40;
            dataAvailable[ProcessInvoker.SelectAssistant(855)] = 41;
            dataAvailable[ProcessInvoker.SelectAssistant(858)] = 42;
            dataAvailable[ProcessInvoker.SelectAssistant(861)] = 43;
            dataAvailable[ProcessInvoker.SelectAssistant(864)] = 44;
            dataAvailable[ProcessInvoker.SelectAssistant(867)] = 45;
            dataAvailable[ProcessInvoker.SelectAssistant(870)] = 46;
            dataAvailable[ProcessInvoker.SelectAssistant(873)] = 47;
            dataAvailable[ProcessInvoker.SelectAssistant(876)] = 48;
            dataAvailable[ProcessInvoker.SelectAssistant(879)] = 49;
            dataAvailable[ProcessInvoker.SelectAssistant(882)] = 50;
            dataAvailable[ProcessInvoker.SelectAssistant(885)] = 51;
            dataAvailable[ProcessInvoker.SelectAssistant(888)] = 52;
            dataAvailable[ProcessInvoker.SelectAssistant(891)] = 53;
            // No argument is range-checked before it reaches SelectAssistant. If any call throws,
            // the exception leaves this method part way through. In that case dataAvailable still
            // points at the new dictionary, holding only the entries written so far.
            dataAvailable[ProcessInvoker.SelectAssistant(20)] = 54;
            dataAvailable[ProcessInvoker.SelectAssistant(894)] = 55;
            dataAvailable[ProcessInvoker.SelectAssistant(897)] = 56;
            dataAvailable[ProcessInvoker.SelectAssistant(900)] = 57;
            dataAvailable[ProcessInvoker.SelectAssistant(903)] = 58;
            dataAvailable[ProcessInvoker.SelectAssistant(906)] = 59;
            dataAvailable[ProcessInvoker.SelectAssistant(929)] = 60;
            dataAvailable[ProcessInvoker.SelectAssistant(948)] = 61;
            dataAvailable[ProcessInvoker.SelectAssistant(973)] = 62;
            dataAvailable[ProcessInvoker.SelectAssistant(996)] = 63;
            dataAvailable[ProcessInvoker.SelectAssistant(1720)] = 64;
            dataAvailable[ProcessInvoker.SelectAssistant(1036)] = 65;
            dataAvailable[ProcessInvoker.SelectAssistant(1039)] = 66;
            dataAvailable[ProcessInvoker.SelectAssistant(1042)] = 67;
            dataAvailable[ProcessInvoker.SelectAssistant(1045)] = 68;
            dataAvailable[ProcessInvoker.SelectAssistant(1048)] = 69;
            dataAvailable[ProcessInvoker.SelectAssistant(1051)] = 70;
            dataAvailable[ProcessInvoker.SelectAssistant(1054)] = 71;
            dataAvailable[ProcessInvoker.SelectAssistant(1057)] = 72;
            dataAvailable[ProcessInvoker.SelectAssistant(1060)] = 73;
            dataAvailable[ProcessInvoker.SelectAssistant(1063)] = 74;
            dataAvailable[ProcessInvoker.SelectAssistant(1066)] = 75;
            dataAvailable[ProcessInvoker.SelectAssistant(1069)] = 76;
            dataAvailable[ProcessInvoker.SelectAssistant(1072)] = 77;
            dataAvailable[ProcessInvoker.SelectAssistant(1075)] = 78;
            dataAvailable[ProcessInvoker.SelectAssistant(1078)] = 79;
            dataAvailable[ProcessInvoker.SelectAssistant(1081)] = 80;
            dataAvailable[ProcessInvoker.SelectAssistant(1084)] = 81;
            dataAvailable[ProcessInvoker.SelectAssistant(1087)] = 82;
            dataAvailable[ProcessInvoker.SelectAssistant(1090)] = 83;
            dataAvailable[ProcessInvoker.SelectAssistant(1093)] = 84;
            dataAvailable[ProcessInvoker.SelectAssistant(1096)] = 85;
            dataAvailable[ProcessInvoker.SelectAssistant(1099)] = 86;
            dataAvailable[ProcessInvoker.SelectAssistant(1102)] = 87;
            dataAvailable[ProcessInvoker.SelectAssistant(1105)] = 88;
            dataAvailable[ProcessInvoker.SelectAssistant(1108)] = 89;
            dataAvailable[ProcessInvoker.SelectAssistant(1111)] = 90;
            dataAvailable[ProcessInvoker.SelectAssistant(1114)] = 91;
            dataAvailable[ProcessInvoker.SelectAssistant(1133)] = 92;
            dataAvailable[ProcessInvoker.SelectAssistant(1140)] = 93;
            dataAvailable[ProcessInvoker.SelectAssistant(1161)] = 94;
            // The argument 1532 is passed here and again for values 97, 109, 111, 112, 117 and
            // 125. When those calls return equal strings, each later indexer assignment replaces
            // the earlier value instead of adding a key, and unlike Dictionary.Add it does not
            // throw. Traced: after this line the key maps to 95, after the next 1532 line to 97,
            // and after the last one to 125. In that case the dictionary ends with fewer than 223
            // entries.
            dataAvailable[ProcessInvoker.SelectAssistant(1532)] = 95;
            dataAvailable[ProcessInvoker.SelectAssistant(7161)] = 96;
            dataAvailable[ProcessInvoker.SelectAssistant(1532)] = 97;
            dataAvailable[ProcessInvoker.SelectAssistant(1545)] = 98;
            dataAvailable[ProcessInvoker.SelectAssistant(1253)] = 99;
            dataAvailable[ProcessInvoker.SelectAssistant(1574)] = 100;
            dataAvailable[ProcessInvoker.SelectAssistant(1655)] = 101;
            dataAvailable[ProcessInvoker.SelectAssistant(1452)] = 102;
            dataAvailable[ProcessInvoker.SelectAssistant(1465)] = 103;
            dataAvailable[ProcessInvoker.SelectAssistant(1742)] = 104;
            dataAvailable[ProcessInvoker.SelectAssistant(1672)] = 105;
            dataAvailable[ProcessInvoker.SelectAssistant(2766)] = 106;
            dataAvailable[ProcessInvoker.SelectAssistant(1373)] = 107;
            dataAvailable[ProcessInvoker.SelectAssistant(1974)] = 108;
            // This is the third use of 1532. Under the same overwrite, this line moves the key
            // from 97 to 109, and the next two 1532 lines move it to 111 and then 112.
            dataAvailable[ProcessInvoker.SelectAssistant(1532)] = 109;
            dataAvailable[ProcessInvoker.SelectAssistant(2879)] = 110;
            dataAvailable[ProcessInvoker.SelectAssistant(1532)] = 111;
            dataAvailable[ProcessInvoker.SelectAssistant(1532)] = 112;
            dataAvailable[ProcessInvoker.SelectAssistant(1017)] = 113;
            dataAvailable[ProcessInvoker.SelectAssistant(522)] = 114;
            dataAvailable[ProcessInvoker.SelectAssistant(1321)] = 115;
            dataAvailable[ProcessInvoker.SelectAssistant(1599)] = 116;
            dataAvailable[ProcessInvoker.SelectAssistant(1532)] = 117;
            dataAvailable[ProcessInvoker.SelectAssistant(1439)] = 118;
            dataAvailable[ProcessInvoker.SelectAssistant(1907)] = 119;
            dataAvailable[ProcessInvoker.SelectAssistant(1763)] = 120;
            dataAvailable[ProcessInvoker.SelectAssistant(2127)] = 121;
            dataAvailable[ProcessInvoker.SelectAssistant(3231)] = 122;
            dataAvailable[ProcessInvoker.SelectAssistant(1400)] = 123;
            dataAvailable[ProcessInvoker.SelectAssistant(2052)] = 124;
            // This is the last line passing 1532. When the calls return equal strings, 125 is the
            // number the key keeps once the method finishes, and 95, 97, 109, 111, 112 and 117 are
            // no longer stored under it.
            dataAvailable[ProcessInvoker.SelectAssistant(1532)] = 125;
            dataAvailable[ProcessInvoker.SelectAssistant(3344)] = 126;
            dataAvailable[ProcessInvoker.SelectAssistant(2860)] = 127;
            dataAvailable[ProcessInvoker.SelectAssistant(1182)] = 128;
            dataAvailable[ProcessInvoker.SelectAssistant(1203)] = 129;
            dataAvailable[ProcessInvoker.SelectAssistant(1212)] = 130;
            dataAvailable[ProcessInvoker.SelectAssistant(1281)] = 131;
            dataAvailable[ProcessInvoker.SelectAssistant(1246)] = 132;
            dataAvailable[ProcessInvoker.SelectAssistant(2232)] = 133;
            dataAvailable[ProcessInvoker.SelectAssistant(1266)] = 134;
            dataAvailable[ProcessInvoker.SelectAssistant(1817)] = 135;
            dataAvailable[ProcessInvoker.SelectAssistant(2408)] = 136;
            dataAvailable[ProcessInvoker.SelectAssistant(1925)] = 137;
            dataAvailable[ProcessInvoker.SelectAssistant(1346)] = 138;
            dataAvailable[ProcessInvoker.SelectAssistant(2101)] = 139;
            // The argument 620 was already passed for value 13. On equal strings the indexer
            // overwrites here, so the key maps to 140 after the method finishes, and 13 is left
            // with no key pointing to it.
            dataAvailable[ProcessInvoker.SelectAssistant(620)] = 140;
            dataAvailable[ProcessInvoker.SelectAssistant(2325)] = 141;
            dataAvailable[ProcessInvoker.SelectAssistant(1774)] = 142;
            dataAvailable[ProcessInvoker.SelectAssistant(2251)] = 143;
            dataAvailable[ProcessInvoker.SelectAssistant(2168)] = 144;
            dataAvailable[ProcessInvoker.SelectAssistant(2302)] = 145;
            dataAvailable[ProcessInvoker.SelectAssistant(2381)] = 146;
            dataAvailable[ProcessInvoker.SelectAssistant(1731)] = 147;
            dataAvailable[ProcessInvoker.SelectAssistant(2122)] = 148;
            dataAvailable[ProcessInvoker.SelectAssistant(1513)] = 149;
            dataAvailable[ProcessInvoker.SelectAssistant(1484)] = 150;
            dataAvailable[ProcessInvoker.SelectAssistant(1843)] = 151;
            dataAvailable[ProcessInvoker.SelectAssistant(2078)] = 152;
            dataAvailable[ProcessInvoker.SelectAssistant(1979)] = 153;
            dataAvailable[ProcessInvoker.SelectAssistant(1626)] = 154;
            dataAvailable[ProcessInvoker.SelectAssistant(2198)] = 155;
            dataAvailable[ProcessInvoker.SelectAssistant(2153)] = 156;
            dataAvailable[ProcessInvoker.SelectAssistant(2275)] = 157;
            dataAvailable[ProcessInvoker.SelectAssistant(1695)] = 158;
            dataAvailable[ProcessInvoker.SelectAssistant(2482)] = 159;
            dataAvailable[ProcessInvoker.SelectAssistant(2427)] = 160;
            dataAvailable[ProcessInvoker.SelectAssistant(2440)] = 161;
            dataAvailable[ProcessInvoker.SelectAssistant(2506)] = 162;
            dataAvailable[ProcessInvoker.SelectAssistant(2463)] = 163;
            dataAvailable[ProcessInvoker.SelectAssistant(2495)] = 164;
            dataAvailable[ProcessInvoker.SelectAssistant(1920)] = 165;
            dataAvailable[ProcessInvoker.SelectAssistant(2519)] = 166;
            dataAvailable[ProcessInvoker.SelectAssistant(2591)] = 167;
            dataAvailable[ProcessInvoker.SelectAssistant(2536)] = 168;
            dataAvailable[ProcessInvoker.SelectAssistant(2549)] = 169;
            dataAvailable[ProcessInvoker.SelectAssistant(2572)] = 170;
            dataAvailable[ProcessInvoker.SelectAssistant(2659)] = 171;
            dataAvailable[ProcessInvoker.SelectAssistant(2604)] = 172;
            dataAvailable[ProcessInvoker.SelectAssistant(2617)] = 173;
            dataAvailable[ProcessInvoker.SelectAssistant(2640)] = 174;
            dataAvailable[ProcessInvoker.SelectAssistant(2146)] = 175;
            dataAvailable[ProcessInvoker.SelectAssistant(2672)] = 176;
            dataAvailable[ProcessInvoker.SelectAssistant(2740)] = 177;
            dataAvailable[ProcessInvoker.SelectAssistant(2685)] = 178;
            dataAvailable[ProcessInvoker.SelectAssistant(2698)] = 179;
            dataAvailable[ProcessInvoker.SelectAssistant(2753)] = 180;
            dataAvailable[ProcessInvoker.SelectAssistant(2721)] = 181;
            dataAvailable[ProcessInvoker.SelectAssistant(2364)] = 182;
            // From here to the end the pattern stays the same: one SelectAssistant call per line,
            // no check for repeated keys, and a value not used by any other line. Two lines affect
            // each other only through equal keys, where the lower line wins.
            dataAvailable[ProcessInvoker.SelectAssistant(1961)] = 183;
            dataAvailable[ProcessInvoker.SelectAssistant(2834)] = 184;
            dataAvailable[ProcessInvoker.SelectAssistant(2779)] = 185;
            dataAvailable[ProcessInvoker.SelectAssistant(2792)] = 186;
            dataAvailable[ProcessInvoker.SelectAssistant(2815)] = 187;
            dataAvailable[ProcessInvoker.SelectAssistant(2847)] = 188;
            dataAvailable[ProcessInvoker.SelectAssistant(2187)] = 189;
            dataAvailable[ProcessInvoker.SelectAssistant(2057)] = 190;
            dataAvailable[ProcessInvoker.SelectAssistant(2947)] = 191;
            dataAvailable[ProcessInvoker.SelectAssistant(2892)] = 192;
            dataAvailable[ProcessInvoker.SelectAssistant(2905)] = 193;
            dataAvailable[ProcessInvoker.SelectAssistant(2971)] = 194;
            dataAvailable[ProcessInvoker.SelectAssistant(2928)] = 195;
            dataAvailable[ProcessInvoker.SelectAssistant(2960)] = 196;
            dataAvailable[ProcessInvoker.SelectAssistant(2004)] = 197;
            dataAvailable[ProcessInvoker.SelectAssistant(2984)] = 198;
            dataAvailable[ProcessInvoker.SelectAssistant(3056)] = 199;
            dataAvailable[ProcessInvoker.SelectAssistant(3001)] = 200;
            dataAvailable[ProcessInvoker.SelectAssistant(3014)] = 201;
            dataAvailable[ProcessInvoker.SelectAssistant(3037)] = 202;
            dataAvailable[ProcessInvoker.SelectAssistant(3124)] = 203;
            dataAvailable[ProcessInvoker.SelectAssistant(3069)] = 204;
            dataAvailable[ProcessInvoker.SelectAssistant(3082)] = 205;
            dataAvailable[ProcessInvoker.SelectAssistant(3105)] = 206;
            dataAvailable[ProcessInvoker.SelectAssistant(2357)] = 207;
            dataAvailable[ProcessInvoker.SelectAssistant(3137)] = 208;
            dataAvailable[ProcessInvoker.SelectAssistant(3205)] = 209;
            dataAvailable[ProcessInvoker.SelectAssistant(3150)] = 210;
            dataAvailable[ProcessInvoker.SelectAssistant(3163)] = 211;
            dataAvailable[ProcessInvoker.SelectAssistant(3218)] = 212;
            dataAvailable[ProcessInvoker.SelectAssistant(3186)] = 213;
            dataAvailable[ProcessInvoker.SelectAssistant(2219)] = 214;
            dataAvailable[ProcessInvoker.SelectAssistant(2039)] = 215;
            dataAvailable[ProcessInvoker.SelectAssistant(3299)] = 216;
            dataAvailable[ProcessInvoker.SelectAssistant(3244)] = 217;
            dataAvailable[ProcessInvoker.SelectAssistant(3257)] = 218;
            dataAvailable[ProcessInvoker.SelectAssistant(3280)] = 219;
            dataAvailable[ProcessInvoker.SelectAssistant(3312)] = 220;
            dataAvailable[ProcessInvoker.SelectAssistant(2264)] = 221;
            // This is the last assignment, giving the largest stored number, 222. If repeated keys
            // have been overwritten, Count is below 223, and some numbers between 0 and 222, such
            // as 13 or 95, appear under no key.
            dataAvailable[ProcessInvoker.SelectAssistant(3325)] = 222;
        }
    }
}
