/*
 * Builds a static lookup table that turns strings into small integer codes. Each entry pairs the
 * string returned by ProcessInvoker.SelectAssistant for a listed argument with a number from 0 to
 * 222, in the order the lines appear. BuildLogLength does all the work in one pass: it puts a
 * fresh Dictionary into the logLength field, then writes 223 assignments through the indexer. Each
 * call discards the previous table rather than adding to it, so the table's contents depend only
 * on the last call.
 */
using System.Collections.Generic;

namespace Mivoza.Pdf.Render.Pcl
{
    internal partial class TreeNodeInfo : EditorTable
    {
        /// <summary>
        /// Takes no inputs and returns nothing; its only effect is on logLength. Every key comes
        /// from calling ProcessInvoker.SelectAssistant with an integer literal, and every value is
        /// a literal that rises by one per line. A reader therefore maps a string back to the
        /// position of the line that stored it. For example, the string for argument 413 is stored
        /// with 0, and the string for argument 3325 is stored with 222.
        /// </summary>
        private static void BuildLogLength()
        {
            // The new Dictionary is created before any entry is written, so entries from an
            // earlier call never carry over into the new table. No comparer is passed, so keys are
            // matched with the default string equality, which is ordinal and case-sensitive. A
            // lookup string must match the returned text exactly, character for character.
            logLength = new Dictionary<string, int>();
            // The indexer setter is used rather than Add, so writing a key that is already present
            // overwrites its value instead of throwing; a repeated key never stops the build. The
            // table keeps the strings these calls returned when the method ran. If a call returned
            // null, the setter would throw ArgumentNullException and leave logLength holding only
            // the entries written before that line.
            logLength[ProcessInvoker.SelectAssistant(413)] = 0;
            logLength[ProcessInvoker.SelectAssistant(424)] = 1;
            logLength[ProcessInvoker.SelectAssistant(437)] = 2;
            logLength[ProcessInvoker.SelectAssistant(454)] = 3;
            logLength[ProcessInvoker.SelectAssistant(475)] = 4;
            logLength[ProcessInvoker.SelectAssistant(488)] = 5;
            logLength[ProcessInvoker.SelectAssistant(503)] = 6;
            logLength[ProcessInvoker.SelectAssistant(1298)] = 7;
            logLength[ProcessInvoker.SelectAssistant(543)] = 8;
            logLength[ProcessInvoker.SelectAssistant(562)] = 9;
            logLength[ProcessInvoker.SelectAssistant(583)] = 10;
            logLength[ProcessInvoker.SelectAssistant(600)] = 11;
            logLength[ProcessInvoker.SelectAssistant(609)] = 12;
            logLength[ProcessInvoker.SelectAssistant(620)] = 13;
            logLength[ProcessInvoker.SelectAssistant(633)] = 14;
            logLength[ProcessInvoker.SelectAssistant(646)] = 15;
            logLength[ProcessInvoker.SelectAssistant(657)] = 16;
            logLength[ProcessInvoker.SelectAssistant(666)] = 17;
            logLength[ProcessInvoker.SelectAssistant(673)] = 18;
            logLength[ProcessInvoker.SelectAssistant(680)] = 19;
            logLength[ProcessInvoker.SelectAssistant(691)] = 20;
            logLength[ProcessInvoker.SelectAssistant(700)] = 21;
            logLength[ProcessInvoker.SelectAssistant(709)] = 22;
            logLength[ProcessInvoker.SelectAssistant(716)] = 23;
            logLength[ProcessInvoker.SelectAssistant(727)] = 24;
            logLength[ProcessInvoker.SelectAssistant(738)] = 25;
            logLength[ProcessInvoker.SelectAssistant(747)] = 26;
            logLength[ProcessInvoker.SelectAssistant(758)] = 27;
            logLength[ProcessInvoker.SelectAssistant(777)] = 28;
            logLength[ProcessInvoker.SelectAssistant(786)] = 29;
            logLength[ProcessInvoker.SelectAssistant(797)] = 30;
            logLength[ProcessInvoker.SelectAssistant(812)] = 31;
            logLength[ProcessInvoker.SelectAssistant(829)] = 32;
            logLength[ProcessInvoker.SelectAssistant(834)] = 33;
            logLength[ProcessInvoker.SelectAssistant(837)] = 34;
            logLength[ProcessInvoker.SelectAssistant(840)] = 35;
            logLength[ProcessInvoker.SelectAssistant(843)] = 36;
            logLength[ProcessInvoker.SelectAssistant(846)] = 37;
            logLength[ProcessInvoker.SelectAssistant(849)] = 38;
            logLength[ProcessInvoker.SelectAssistant(852)] = 39;
            // The stored number depends only on the line's place in the sequence, not on the
            // argument's size. Argument 23 here yields 40, and argument 20 a few lines below
            // yields 54, even though both arguments are far smaller than their neighbours.
            logLength[ProcessInvoker.SelectAssistant(23)] = 40;
            logLength[ProcessInvoker.SelectAssistant(855)] = 41;
            logLength[ProcessInvoker.SelectAssistant(858)] = 42;
            logLength[ProcessInvoker.SelectAssistant(861)] = 43;
            logLength[ProcessInvoker.SelectAssistant(864)] = 44;
            logLength[ProcessInvoker.SelectAssistant(867)] = 45;
            logLength[ProcessInvoker.SelectAssistant(870)] = 46;
            logLength[ProcessInvoker.SelectAssistant(873)] = 47;
            logLength[ProcessInvoker.SelectAssistant(876)] = 48;
            logLength[ProcessInvoker.SelectAssistant(879)] = 49;
            logLength[ProcessInvoker.SelectAssistant(882)] = 50;
            logLength[ProcessInvoker.SelectAssistant(885)] = 51;
            logLength[ProcessInvoker.SelectAssistant(888)] = 52;
            logLength[ProcessInvoker.SelectAssistant(891)] = 53;
            logLength[ProcessInvoker.SelectAssistant(20)] = 54;
            logLength[ProcessInvoker.SelectAssistant(894)] = 55;
            logLength[ProcessInvoker.SelectAssistant(897)] = 56;
            logLength[ProcessInvoker.SelectAssistant(900)] = 57;
            logLength[ProcessInvoker.SelectAssistant(903)] = 58;
            logLength[ProcessInvoker.SelectAssistant(906)] = 59;
            logLength[ProcessInvoker.SelectAssistant(929)] = 60;
            logLength[ProcessInvoker.SelectAssistant(948)] = 61;
            logLength[ProcessInvoker.SelectAssistant(973)] = 62;
            logLength[ProcessInvoker.SelectAssistant(996)] = 63;
            logLength[ProcessInvoker.SelectAssistant(1720)] = 64;
            logLength[ProcessInvoker.SelectAssistant(1036)] = 65;
            logLength[ProcessInvoker.SelectAssistant(1039)] = 66;
            logLength[ProcessInvoker.SelectAssistant(1042)] = 67;
            logLength[ProcessInvoker.SelectAssistant(1045)] = 68;
            logLength[ProcessInvoker.SelectAssistant(1048)] = 69;
            logLength[ProcessInvoker.SelectAssistant(1051)] = 70;
            logLength[ProcessInvoker.SelectAssistant(1054)] = 71;
            logLength[ProcessInvoker.SelectAssistant(1057)] = 72;
            logLength[ProcessInvoker.SelectAssistant(1060)] = 73;
            logLength[ProcessInvoker.SelectAssistant(1063)] = 74;
            logLength[ProcessInvoker.SelectAssistant(1066)] = 75;
            logLength[ProcessInvoker.SelectAssistant(1069)] = 76;
            logLength[ProcessInvoker.SelectAssistant(1072)] = 77;
            logLength[ProcessInvoker.SelectAssistant(1075)] = 78;
            logLength[ProcessInvoker.SelectAssistant(1078)] = 79;
            logLength[ProcessInvoker.SelectAssistant(1081)] = 80;
            logLength[ProcessInvoker.SelectAssistant(1084)] = 81;
            logLength[ProcessInvoker.SelectAssistant(1087)] = 82;
            logLength[ProcessInvoker.SelectAssistant(1090)] = 83;
            logLength[ProcessInvoker.SelectAssistant(1093)] = 84;
            logLength[ProcessInvoker.SelectAssistant(1096)] = 85;
            logLength[ProcessInvoker.SelectAssistant(1099)] = 86;
            logLength[ProcessInvoker.SelectAssistant(1102)] = 87;
            logLength[ProcessInvoker.SelectAssistant(1105)] = 88;
            logLength[ProcessInvoker.SelectAssistant(1108)] = 89;
            logLength[ProcessInvoker.SelectAssistant(1111)] = 90;
            logLength[ProcessInvoker.SelectAssistant(1114)] = 91;
            logLength[ProcessInvoker.SelectAssistant(1133)] = 92;
            logLength[ProcessInvoker.SelectAssistant(1140)] = 93;
            logLength[ProcessInvoker.SelectAssistant(1161)] = 94;
            // Argument 1532 is passed here for 95 and again for 97, 109, 111, 112, 117 and 125.
            // The assignments run top to bottom, and each one replaces the last if the calls
            // return equal strings. In that case the key holds 125 once the method finishes, and
            // 95, 97, 109, 111, 112 and 117 are not stored under any key.
            logLength[ProcessInvoker.SelectAssistant(1532)] = 95;
            logLength[ProcessInvoker.SelectAssistant(7161)] = 96;
            // This is the second of the seven lines that pass 1532. Under equal strings it
            // replaces the 95 written two lines above, and it is itself replaced further down.
            logLength[ProcessInvoker.SelectAssistant(1532)] = 97;
            logLength[ProcessInvoker.SelectAssistant(1545)] = 98;
            logLength[ProcessInvoker.SelectAssistant(1253)] = 99;
            logLength[ProcessInvoker.SelectAssistant(1574)] = 100;
            logLength[ProcessInvoker.SelectAssistant(1655)] = 101;
            logLength[ProcessInvoker.SelectAssistant(1452)] = 102;
            logLength[ProcessInvoker.SelectAssistant(1465)] = 103;
            logLength[ProcessInvoker.SelectAssistant(1742)] = 104;
            logLength[ProcessInvoker.SelectAssistant(1672)] = 105;
            // Argument 2766 lies far outside the run of nearby arguments but still gets the next
            // number in sequence, 106. This shows again that the value is set by line order alone.
            logLength[ProcessInvoker.SelectAssistant(2766)] = 106;
            logLength[ProcessInvoker.SelectAssistant(1373)] = 107;
            logLength[ProcessInvoker.SelectAssistant(1974)] = 108;
            logLength[ProcessInvoker.SelectAssistant(1532)] = 109;
            logLength[ProcessInvoker.SelectAssistant(2879)] = 110;
            logLength[ProcessInvoker.SelectAssistant(1532)] = 111;
            logLength[ProcessInvoker.SelectAssistant(1532)] = 112;
            logLength[ProcessInvoker.SelectAssistant(1017)] = 113;
            logLength[ProcessInvoker.SelectAssistant(522)] = 114;
            logLength[ProcessInvoker.SelectAssistant(1321)] = 115;
            logLength[ProcessInvoker.SelectAssistant(1599)] = 116;
            logLength[ProcessInvoker.SelectAssistant(1532)] = 117;
            logLength[ProcessInvoker.SelectAssistant(1439)] = 118;
            logLength[ProcessInvoker.SelectAssistant(1907)] = 119;
            logLength[ProcessInvoker.SelectAssistant(1763)] = 120;
            logLength[ProcessInvoker.SelectAssistant(2127)] = 121;
            logLength[ProcessInvoker.SelectAssistant(3231)] = 122;
            logLength[ProcessInvoker.SelectAssistant(1400)] = 123;
            logLength[ProcessInvoker.SelectAssistant(2052)] = 124;
            logLength[ProcessInvoker.SelectAssistant(1532)] = 125;
            logLength[ProcessInvoker.SelectAssistant(3344)] = 126;
            logLength[ProcessInvoker.SelectAssistant(2860)] = 127;
            logLength[ProcessInvoker.SelectAssistant(1182)] = 128;
            logLength[ProcessInvoker.SelectAssistant(1203)] = 129;
            logLength[ProcessInvoker.SelectAssistant(1212)] = 130;
            logLength[ProcessInvoker.SelectAssistant(1281)] = 131;
            logLength[ProcessInvoker.SelectAssistant(1246)] = 132;
            logLength[ProcessInvoker.SelectAssistant(2232)] = 133;
            logLength[ProcessInvoker.SelectAssistant(1266)] = 134;
            logLength[ProcessInvoker.SelectAssistant(1817)] = 135;
            logLength[ProcessInvoker.SelectAssistant(2408)] = 136;
            logLength[ProcessInvoker.SelectAssistant(1925)] = 137;
            logLength[ProcessInvoker.SelectAssistant(1346)] = 138;
            logLength[ProcessInvoker.SelectAssistant(2101)] = 139;
            // Argument 620 was already used for 13 near the top of the method. If both calls
            // return the same string, this later line wins, so that key ends up mapped to 140 and
            // no key is left mapped to 13.
            logLength[ProcessInvoker.SelectAssistant(620)] = 140;
            logLength[ProcessInvoker.SelectAssistant(2325)] = 141;
            logLength[ProcessInvoker.SelectAssistant(1774)] = 142;
            logLength[ProcessInvoker.SelectAssistant(2251)] = 143;
            logLength[ProcessInvoker.SelectAssistant(2168)] = 144;
            logLength[ProcessInvoker.SelectAssistant(2302)] = 145;
            logLength[ProcessInvoker.SelectAssistant(2381)] = 146;
            logLength[ProcessInvoker.SelectAssistant(1731)] = 147;
            logLength[ProcessInvoker.SelectAssistant(2122)] = 148;
            logLength[ProcessInvoker.SelectAssistant(1513)] = 149;
            logLength[ProcessInvoker.SelectAssistant(1484)] = 150;
            logLength[ProcessInvoker.SelectAssistant(1843)] = 151;
            logLength[ProcessInvoker.SelectAssistant(2078)] = 152;
            logLength[ProcessInvoker.SelectAssistant(1979)] = 153;
            logLength[ProcessInvoker.SelectAssistant(1626)] = 154;
            logLength[ProcessInvoker.SelectAssistant(2198)] = 155;
            logLength[ProcessInvoker.SelectAssistant(2153)] = 156;
            logLength[ProcessInvoker.SelectAssistant(2275)] = 157;
            logLength[ProcessInvoker.SelectAssistant(1695)] = 158;
            logLength[ProcessInvoker.SelectAssistant(2482)] = 159;
            logLength[ProcessInvoker.SelectAssistant(2427)] = 160;
            logLength[ProcessInvoker.SelectAssistant(2440)] = 161;
            logLength[ProcessInvoker.SelectAssistant(2506)] = 162;
            logLength[ProcessInvoker.SelectAssistant(2463)] = 163;
            logLength[ProcessInvoker.SelectAssistant(2495)] = 164;
            logLength[ProcessInvoker.SelectAssistant(1920)] = 165;
            logLength[ProcessInvoker.SelectAssistant(2519)] = 166;
            logLength[ProcessInvoker.SelectAssistant(2591)] = 167;
            logLength[ProcessInvoker.SelectAssistant(2536)] = 168;
            logLength[ProcessInvoker.SelectAssistant(2549)] = 169;
            logLength[ProcessInvoker.SelectAssistant(2572)] = 170;
            logLength[ProcessInvoker.SelectAssistant(2659)] = 171;
            logLength[ProcessInvoker.SelectAssistant(2604)] = 172;
            logLength[ProcessInvoker.SelectAssistant(2617)] = 173;
            logLength[ProcessInvoker.SelectAssistant(2640)] = 174;
            logLength[ProcessInvoker.SelectAssistant(2146)] = 175;
            logLength[ProcessInvoker.SelectAssistant(2672)] = 176;
            logLength[ProcessInvoker.SelectAssistant(2740)] = 177;
            logLength[ProcessInvoker.SelectAssistant(2685)] = 178;
            logLength[ProcessInvoker.SelectAssistant(2698)] = 179;
            logLength[ProcessInvoker.SelectAssistant(2753)] = 180;
            logLength[ProcessInvoker.SelectAssistant(2721)] = 181;
            logLength[ProcessInvoker.SelectAssistant(2364)] = 182;
            logLength[ProcessInvoker.SelectAssistant(1961)] = 183;
            logLength[ProcessInvoker.SelectAssistant(2834)] = 184;
            logLength[ProcessInvoker.SelectAssistant(2779)] = 185;
            logLength[ProcessInvoker.SelectAssistant(2792)] = 186;
            logLength[ProcessInvoker.SelectAssistant(2815)] = 187;
            logLength[ProcessInvoker.SelectAssistant(2847)] = 188;
            // Arguments in this part are not in rising order, as 2187 and then 2057 show, while
            // the values still climb by one. Reordering these lines would change which number each
            // string receives.
            logLength[ProcessInvoker.SelectAssistant(2187)] = 189;
            logLength[ProcessInvoker.SelectAssistant(2057)] = 190;
            logLength[ProcessInvoker.SelectAssistant(2947)] = 191;
            logLength[ProcessInvoker.SelectAssistant(2892)] = 192;
            logLength[ProcessInvoker.SelectAssistant(2905)] = 193;
            logLength[ProcessInvoker.SelectAssistant(2971)] = 194;
            logLength[ProcessInvoker.SelectAssistant(2928)] = 195;
            logLength[ProcessInvoker.SelectAssistant(2960)] = 196;
            logLength[ProcessInvoker.SelectAssistant(2004)] = 197;
            logLength[ProcessInvoker.SelectAssistant(2984)] = 198;
            logLength[ProcessInvoker.SelectAssistant(3056)] = 199;
            logLength[ProcessInvoker.SelectAssistant(3001)] = 200;
            logLength[ProcessInvoker.SelectAssistant(3014)] = 201;
            logLength[ProcessInvoker.SelectAssistant(3037)] = 202;
            logLength[ProcessInvoker.SelectAssistant(3124)] = 203;
            logLength[ProcessInvoker.SelectAssistant(3069)] = 204;
            logLength[ProcessInvoker.SelectAssistant(3082)] = 205;
            logLength[ProcessInvoker.SelectAssistant(3105)] = 206;
            logLength[ProcessInvoker.SelectAssistant(2357)] = 207;
            logLength[ProcessInvoker.SelectAssistant(3137)] = 208;
            logLength[ProcessInvoker.SelectAssistant(3205)] = 209;
            logLength[ProcessInvoker.SelectAssistant(3150)] = 210;
            logLength[ProcessInvoker.SelectAssistant(3163)] = 211;
            logLength[ProcessInvoker.SelectAssistant(3218)] = 212;
            logLength[ProcessInvoker.SelectAssistant(3186)] = 213;
            logLength[ProcessInvoker.SelectAssistant(2219)] = 214;
            logLength[ProcessInvoker.SelectAssistant(2039)] = 215;
            logLength[ProcessInvoker.SelectAssistant(3299)] = 216;
            logLength[ProcessInvoker.SelectAssistant(3244)] = 217;
            logLength[ProcessInvoker.SelectAssistant(3257)] = 218;
            logLength[ProcessInvoker.SelectAssistant(3280)] = 219;
            logLength[ProcessInvoker.SelectAssistant(3312)] = 220;
            logLength[ProcessInvoker.SelectAssistant(2264)] = 221;
            // This is the last and highest value, 222. The method adds no default or fallback
            // entry, so a string absent from this list has no number in the table. The table ends
            // with at most 223 entries. If distinct arguments return distinct strings and repeated
            // arguments return matching ones, it holds 216: the seven uses of 1532 collapse to one
            // key and the two uses of 620 collapse to one.
            logLength[ProcessInvoker.SelectAssistant(3325)] = 222;
        }
    }
}
