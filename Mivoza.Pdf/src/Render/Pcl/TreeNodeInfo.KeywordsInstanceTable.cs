/*
 * Builds a static lookup from String keys to Int32 ordinals for TreeNodeInfo.
 * BuildKeywordsInstance creates a new Dictionary<String,Int32>, stores it in the shared static
 * field keywordsInstance, and then makes 223 indexer assignments. Each key is whatever
 * ProcessInvoker.SelectAssistant returns for a numeric argument, and the values run from 0 to 222
 * in the order the lines appear. Code that reads keywordsInstance depends on this method having
 * run first. Each run replaces the field with a fresh table and does not add to the old one.
 */
using System;
using System.Collections.Generic;

namespace Mivoza.Pdf.Render.Pcl{
internal partial class TreeNodeInfo:EditorTable{


/// <summary>
/// Takes no input and returns nothing; its only effect is on the static field keywordsInstance.
/// Every value written here is a constant ordinal, so the result depends only on what
/// SelectAssistant returns for the fixed arguments below.
/// </summary>
private static void BuildKeywordsInstance(){
// A new dictionary is created on every call and assigned before any entry is added. Any reference
// to a previous table taken earlier still points at the old object. With no comparer passed,
// String keys are matched by ordinal, case-sensitive equality.
keywordsInstance = new Dictionary<String,Int32>();
// Entries are written through the indexer rather than Add. A key that is already present is
// overwritten and no exception is thrown, so the value that counts for a repeated key is the one
// from its last assignment in this method.
keywordsInstance[ProcessInvoker.SelectAssistant(413)] = 0;
// The ordinal on each line is the next number in a running count from 0. It does not come from the
// SelectAssistant argument: here the argument is 424 and the value is 1.
keywordsInstance[ProcessInvoker.SelectAssistant(424)] = 1;
keywordsInstance[ProcessInvoker.SelectAssistant(437)] = 2;
keywordsInstance[ProcessInvoker.SelectAssistant(454)] = 3;
keywordsInstance[ProcessInvoker.SelectAssistant(475)] = 4;
keywordsInstance[ProcessInvoker.SelectAssistant(488)] = 5;
keywordsInstance[ProcessInvoker.SelectAssistant(503)] = 6;
keywordsInstance[ProcessInvoker.SelectAssistant(1298)] = 7;
keywordsInstance[ProcessInvoker.SelectAssistant(543)] = 8;
keywordsInstance[ProcessInvoker.SelectAssistant(562)] = 9;
keywordsInstance[ProcessInvoker.SelectAssistant(583)] = 10;
keywordsInstance[ProcessInvoker.SelectAssistant(600)] = 11;
// The argument 620 is used again further down, where it is given 140. If SelectAssistant returns
// an equal string both times, the later line overwrites this one, the key ends at 140, and no key
// is left mapped to 12.
keywordsInstance[ProcessInvoker.SelectAssistant(609)] = 12;
keywordsInstance[ProcessInvoker.SelectAssistant(620)] = 13;
keywordsInstance[ProcessInvoker.SelectAssistant(633)] = 14;
keywordsInstance[ProcessInvoker.SelectAssistant(646)] = 15;
keywordsInstance[ProcessInvoker.SelectAssistant(657)] = 16;
keywordsInstance[ProcessInvoker.SelectAssistant(666)] = 17;
keywordsInstance[ProcessInvoker.SelectAssistant(673)] = 18;
keywordsInstance[ProcessInvoker.SelectAssistant(680)] = 19;
keywordsInstance[ProcessInvoker.SelectAssistant(691)] = 20;
keywordsInstance[ProcessInvoker.SelectAssistant(700)] = 21;
keywordsInstance[ProcessInvoker.SelectAssistant(709)] = 22;
keywordsInstance[ProcessInvoker.SelectAssistant(716)] = 23;
keywordsInstance[ProcessInvoker.SelectAssistant(727)] = 24;
keywordsInstance[ProcessInvoker.SelectAssistant(738)] = 25;
keywordsInstance[ProcessInvoker.SelectAssistant(747)] = 26;
keywordsInstance[ProcessInvoker.SelectAssistant(758)] = 27;
keywordsInstance[ProcessInvoker.SelectAssistant(777)] = 28;
keywordsInstance[ProcessInvoker.SelectAssistant(786)] = 29;
keywordsInstance[ProcessInvoker.SelectAssistant(797)] = 30;
keywordsInstance[ProcessInvoker.SelectAssistant(812)] = 31;
keywordsInstance[ProcessInvoker.SelectAssistant(829)] = 32;
// From here the arguments grow in steps of 3 (834, 837, 840 and so on) while the ordinals still
// rise by 1. Only the position of the line decides the value.
keywordsInstance[ProcessInvoker.SelectAssistant(834)] = 33;
keywordsInstance[ProcessInvoker.SelectAssistant(837)] = 34;
keywordsInstance[ProcessInvoker.SelectAssistant(840)] = 35;
keywordsInstance[ProcessInvoker.SelectAssistant(843)] = 36;
keywordsInstance[ProcessInvoker.SelectAssistant(846)] = 37;
keywordsInstance[ProcessInvoker.SelectAssistant(849)] = 38;
keywordsInstance[ProcessInvoker.SelectAssistant(852)] = 39;
// Arguments need not be in ascending order. Here 23 sits between 852 and 855 and is given 40,
// which follows 39 in the running count.
keywordsInstance[ProcessInvoker.SelectAssistant(23)] = 40;
keywordsInstance[ProcessInvoker.SelectAssistant(855)] = 41;
keywordsInstance[ProcessInvoker.SelectAssistant(858)] = 42;
keywordsInstance[ProcessInvoker.SelectAssistant(861)] = 43;
keywordsInstance[ProcessInvoker.SelectAssistant(864)] = 44;
keywordsInstance[ProcessInvoker.SelectAssistant(867)] = 45;
keywordsInstance[ProcessInvoker.SelectAssistant(870)] = 46;
keywordsInstance[ProcessInvoker.SelectAssistant(873)] = 47;
keywordsInstance[ProcessInvoker.SelectAssistant(876)] = 48;
keywordsInstance[ProcessInvoker.SelectAssistant(879)] = 49;
keywordsInstance[ProcessInvoker.SelectAssistant(882)] = 50;
keywordsInstance[ProcessInvoker.SelectAssistant(885)] = 51;
keywordsInstance[ProcessInvoker.SelectAssistant(888)] = 52;
keywordsInstance[ProcessInvoker.SelectAssistant(891)] = 53;
// The argument 20 is given 54. That ordinal is unrelated to the argument 23 above, even though the
// two arguments are close in value.
keywordsInstance[ProcessInvoker.SelectAssistant(20)] = 54;
keywordsInstance[ProcessInvoker.SelectAssistant(894)] = 55;
keywordsInstance[ProcessInvoker.SelectAssistant(897)] = 56;
keywordsInstance[ProcessInvoker.SelectAssistant(900)] = 57;
keywordsInstance[ProcessInvoker.SelectAssistant(903)] = 58;
keywordsInstance[ProcessInvoker.SelectAssistant(906)] = 59;
keywordsInstance[ProcessInvoker.SelectAssistant(929)] = 60;
keywordsInstance[ProcessInvoker.SelectAssistant(948)] = 61;
keywordsInstance[ProcessInvoker.SelectAssistant(973)] = 62;
keywordsInstance[ProcessInvoker.SelectAssistant(996)] = 63;
// The argument 1720 falls out of the surrounding 996 to 1036 range but still takes the next
// ordinal, 64.
keywordsInstance[ProcessInvoker.SelectAssistant(1720)] = 64;
keywordsInstance[ProcessInvoker.SelectAssistant(1036)] = 65;
keywordsInstance[ProcessInvoker.SelectAssistant(1039)] = 66;
keywordsInstance[ProcessInvoker.SelectAssistant(1042)] = 67;
keywordsInstance[ProcessInvoker.SelectAssistant(1045)] = 68;
keywordsInstance[ProcessInvoker.SelectAssistant(1048)] = 69;
keywordsInstance[ProcessInvoker.SelectAssistant(1051)] = 70;
keywordsInstance[ProcessInvoker.SelectAssistant(1054)] = 71;
keywordsInstance[ProcessInvoker.SelectAssistant(1057)] = 72;
keywordsInstance[ProcessInvoker.SelectAssistant(1060)] = 73;
keywordsInstance[ProcessInvoker.SelectAssistant(1063)] = 74;
keywordsInstance[ProcessInvoker.SelectAssistant(1066)] = 75;
keywordsInstance[ProcessInvoker.SelectAssistant(1069)] = 76;
keywordsInstance[ProcessInvoker.SelectAssistant(1072)] = 77;
keywordsInstance[ProcessInvoker.SelectAssistant(1075)] = 78;
keywordsInstance[ProcessInvoker.SelectAssistant(1078)] = 79;
keywordsInstance[ProcessInvoker.SelectAssistant(1081)] = 80;
keywordsInstance[ProcessInvoker.SelectAssistant(1084)] = 81;
keywordsInstance[ProcessInvoker.SelectAssistant(1087)] = 82;
keywordsInstance[ProcessInvoker.SelectAssistant(1090)] = 83;
keywordsInstance[ProcessInvoker.SelectAssistant(1093)] = 84;
keywordsInstance[ProcessInvoker.SelectAssistant(1096)] = 85;
keywordsInstance[ProcessInvoker.SelectAssistant(1099)] = 86;
keywordsInstance[ProcessInvoker.SelectAssistant(1102)] = 87;
keywordsInstance[ProcessInvoker.SelectAssistant(1105)] = 88;
keywordsInstance[ProcessInvoker.SelectAssistant(1108)] = 89;
keywordsInstance[ProcessInvoker.SelectAssistant(1111)] = 90;
keywordsInstance[ProcessInvoker.SelectAssistant(1114)] = 91;
keywordsInstance[ProcessInvoker.SelectAssistant(1133)] = 92;
keywordsInstance[ProcessInvoker.SelectAssistant(1140)] = 93;
keywordsInstance[ProcessInvoker.SelectAssistant(1161)] = 94;
// The argument 1532 first appears here with 95. It is used again for 97, 109, 111, 112, 117 and
// 125. If it yields the same string each time, the key keeps only its final value, 125, and the
// ordinals 95, 97, 109, 111, 112 and 117 end up with no key.
keywordsInstance[ProcessInvoker.SelectAssistant(1532)] = 95;
// 7161 is the largest argument in the table. It receives 96, between the first two uses of 1532.
keywordsInstance[ProcessInvoker.SelectAssistant(7161)] = 96;
// The second use of 1532 is shown here. Under the same-string condition it overwrites the 95 set
// two lines above with 97, which is itself overwritten later.
keywordsInstance[ProcessInvoker.SelectAssistant(1532)] = 97;
keywordsInstance[ProcessInvoker.SelectAssistant(1545)] = 98;
keywordsInstance[ProcessInvoker.SelectAssistant(1253)] = 99;
keywordsInstance[ProcessInvoker.SelectAssistant(1574)] = 100;
keywordsInstance[ProcessInvoker.SelectAssistant(1655)] = 101;
keywordsInstance[ProcessInvoker.SelectAssistant(1452)] = 102;
keywordsInstance[ProcessInvoker.SelectAssistant(1465)] = 103;
keywordsInstance[ProcessInvoker.SelectAssistant(1742)] = 104;
keywordsInstance[ProcessInvoker.SelectAssistant(1672)] = 105;
keywordsInstance[ProcessInvoker.SelectAssistant(2766)] = 106;
keywordsInstance[ProcessInvoker.SelectAssistant(1373)] = 107;
keywordsInstance[ProcessInvoker.SelectAssistant(1974)] = 108;
// The third use of 1532, written with 109, is again only an intermediate value if the string
// repeats.
keywordsInstance[ProcessInvoker.SelectAssistant(1532)] = 109;
keywordsInstance[ProcessInvoker.SelectAssistant(2879)] = 110;
// The values 111 and 112 both go to argument 1532 on consecutive lines. The second assignment
// replaces the first straight away.
keywordsInstance[ProcessInvoker.SelectAssistant(1532)] = 111;
keywordsInstance[ProcessInvoker.SelectAssistant(1532)] = 112;
keywordsInstance[ProcessInvoker.SelectAssistant(1017)] = 113;
keywordsInstance[ProcessInvoker.SelectAssistant(522)] = 114;
keywordsInstance[ProcessInvoker.SelectAssistant(1321)] = 115;
keywordsInstance[ProcessInvoker.SelectAssistant(1599)] = 116;
// Another assignment for argument 1532, this time writing 117.
keywordsInstance[ProcessInvoker.SelectAssistant(1532)] = 117;
keywordsInstance[ProcessInvoker.SelectAssistant(1439)] = 118;
keywordsInstance[ProcessInvoker.SelectAssistant(1907)] = 119;
keywordsInstance[ProcessInvoker.SelectAssistant(1763)] = 120;
keywordsInstance[ProcessInvoker.SelectAssistant(2127)] = 121;
keywordsInstance[ProcessInvoker.SelectAssistant(3231)] = 122;
keywordsInstance[ProcessInvoker.SelectAssistant(1400)] = 123;
keywordsInstance[ProcessInvoker.SelectAssistant(2052)] = 124;
// The last assignment for argument 1532 writes 125, the value that remains for that key once the
// method returns.
keywordsInstance[ProcessInvoker.SelectAssistant(1532)] = 125;
keywordsInstance[ProcessInvoker.SelectAssistant(3344)] = 126;
keywordsInstance[ProcessInvoker.SelectAssistant(2860)] = 127;
keywordsInstance[ProcessInvoker.SelectAssistant(1182)] = 128;
keywordsInstance[ProcessInvoker.SelectAssistant(1203)] = 129;
keywordsInstance[ProcessInvoker.SelectAssistant(1212)] = 130;
keywordsInstance[ProcessInvoker.SelectAssistant(1281)] = 131;
keywordsInstance[ProcessInvoker.SelectAssistant(1246)] = 132;
keywordsInstance[ProcessInvoker.SelectAssistant(2232)] = 133;
keywordsInstance[ProcessInvoker.SelectAssistant(1266)] = 134;
keywordsInstance[ProcessInvoker.SelectAssistant(1817)] = 135;
keywordsInstance[ProcessInvoker.SelectAssistant(2408)] = 136;
keywordsInstance[ProcessInvoker.SelectAssistant(1925)] = 137;
keywordsInstance[ProcessInvoker.SelectAssistant(1346)] = 138;
keywordsInstance[ProcessInvoker.SelectAssistant(2101)] = 139;
// The second use of argument 620, given 140. Because it comes after the earlier assignment of 12,
// this value is the one that remains if both calls return equal strings.
keywordsInstance[ProcessInvoker.SelectAssistant(620)] = 140;
keywordsInstance[ProcessInvoker.SelectAssistant(2325)] = 141;
keywordsInstance[ProcessInvoker.SelectAssistant(1774)] = 142;
keywordsInstance[ProcessInvoker.SelectAssistant(2251)] = 143;
keywordsInstance[ProcessInvoker.SelectAssistant(2168)] = 144;
keywordsInstance[ProcessInvoker.SelectAssistant(2302)] = 145;
keywordsInstance[ProcessInvoker.SelectAssistant(2381)] = 146;
keywordsInstance[ProcessInvoker.SelectAssistant(1731)] = 147;
keywordsInstance[ProcessInvoker.SelectAssistant(2122)] = 148;
keywordsInstance[ProcessInvoker.SelectAssistant(1513)] = 149;
keywordsInstance[ProcessInvoker.SelectAssistant(1484)] = 150;
keywordsInstance[ProcessInvoker.SelectAssistant(1843)] = 151;
keywordsInstance[ProcessInvoker.SelectAssistant(2078)] = 152;
keywordsInstance[ProcessInvoker.SelectAssistant(1979)] = 153;
keywordsInstance[ProcessInvoker.SelectAssistant(1626)] = 154;
keywordsInstance[ProcessInvoker.SelectAssistant(2198)] = 155;
keywordsInstance[ProcessInvoker.SelectAssistant(2153)] = 156;
keywordsInstance[ProcessInvoker.SelectAssistant(2275)] = 157;
keywordsInstance[ProcessInvoker.SelectAssistant(1695)] = 158;
keywordsInstance[ProcessInvoker.SelectAssistant(2482)] = 159;
keywordsInstance[ProcessInvoker.SelectAssistant(2427)] = 160;
keywordsInstance[ProcessInvoker.SelectAssistant(2440)] = 161;
keywordsInstance[ProcessInvoker.SelectAssistant(2506)] = 162;
keywordsInstance[ProcessInvoker.SelectAssistant(2463)] = 163;
keywordsInstance[ProcessInvoker.SelectAssistant(2495)] = 164;
keywordsInstance[ProcessInvoker.SelectAssistant(1920)] = 165;
keywordsInstance[ProcessInvoker.SelectAssistant(2519)] = 166;
keywordsInstance[ProcessInvoker.SelectAssistant(2591)] = 167;
keywordsInstance[ProcessInvoker.SelectAssistant(2536)] = 168;
keywordsInstance[ProcessInvoker.SelectAssistant(2549)] = 169;
keywordsInstance[ProcessInvoker.SelectAssistant(2572)] = 170;
keywordsInstance[ProcessInvoker.SelectAssistant(2659)] = 171;
keywordsInstance[ProcessInvoker.SelectAssistant(2604)] = 172;
keywordsInstance[ProcessInvoker.SelectAssistant(2617)] = 173;
keywordsInstance[ProcessInvoker.SelectAssistant(2640)] = 174;
keywordsInstance[ProcessInvoker.SelectAssistant(2146)] = 175;
keywordsInstance[ProcessInvoker.SelectAssistant(2672)] = 176;
keywordsInstance[ProcessInvoker.SelectAssistant(2740)] = 177;
keywordsInstance[ProcessInvoker.SelectAssistant(2685)] = 178;
keywordsInstance[ProcessInvoker.SelectAssistant(2698)] = 179;
keywordsInstance[ProcessInvoker.SelectAssistant(2753)] = 180;
keywordsInstance[ProcessInvoker.SelectAssistant(2721)] = 181;
keywordsInstance[ProcessInvoker.SelectAssistant(2364)] = 182;
keywordsInstance[ProcessInvoker.SelectAssistant(1961)] = 183;
keywordsInstance[ProcessInvoker.SelectAssistant(2834)] = 184;
keywordsInstance[ProcessInvoker.SelectAssistant(2779)] = 185;
keywordsInstance[ProcessInvoker.SelectAssistant(2792)] = 186;
keywordsInstance[ProcessInvoker.SelectAssistant(2815)] = 187;
keywordsInstance[ProcessInvoker.SelectAssistant(2847)] = 188;
keywordsInstance[ProcessInvoker.SelectAssistant(2187)] = 189;
keywordsInstance[ProcessInvoker.SelectAssistant(2057)] = 190;
keywordsInstance[ProcessInvoker.SelectAssistant(2947)] = 191;
keywordsInstance[ProcessInvoker.SelectAssistant(2892)] = 192;
keywordsInstance[ProcessInvoker.SelectAssistant(2905)] = 193;
keywordsInstance[ProcessInvoker.SelectAssistant(2971)] = 194;
keywordsInstance[ProcessInvoker.SelectAssistant(2928)] = 195;
keywordsInstance[ProcessInvoker.SelectAssistant(2960)] = 196;
keywordsInstance[ProcessInvoker.SelectAssistant(2004)] = 197;
keywordsInstance[ProcessInvoker.SelectAssistant(2984)] = 198;
keywordsInstance[ProcessInvoker.SelectAssistant(3056)] = 199;
keywordsInstance[ProcessInvoker.SelectAssistant(3001)] = 200;
keywordsInstance[ProcessInvoker.SelectAssistant(3014)] = 201;
keywordsInstance[ProcessInvoker.SelectAssistant(3037)] = 202;
keywordsInstance[ProcessInvoker.SelectAssistant(3124)] = 203;
keywordsInstance[ProcessInvoker.SelectAssistant(3069)] = 204;
keywordsInstance[ProcessInvoker.SelectAssistant(3082)] = 205;
keywordsInstance[ProcessInvoker.SelectAssistant(3105)] = 206;
keywordsInstance[ProcessInvoker.SelectAssistant(2357)] = 207;
keywordsInstance[ProcessInvoker.SelectAssistant(3137)] = 208;
keywordsInstance[ProcessInvoker.SelectAssistant(3205)] = 209;
keywordsInstance[ProcessInvoker.SelectAssistant(3150)] = 210;
keywordsInstance[ProcessInvoker.SelectAssistant(3163)] = 211;
keywordsInstance[ProcessInvoker.SelectAssistant(3218)] = 212;
keywordsInstance[ProcessInvoker.SelectAssistant(3186)] = 213;
keywordsInstance[ProcessInvoker.SelectAssistant(2219)] = 214;
keywordsInstance[ProcessInvoker.SelectAssistant(2039)] = 215;
keywordsInstance[ProcessInvoker.SelectAssistant(3299)] = 216;
keywordsInstance[ProcessInvoker.SelectAssistant(3244)] = 217;
keywordsInstance[ProcessInvoker.SelectAssistant(3257)] = 218;
keywordsInstance[ProcessInvoker.SelectAssistant(3280)] = 219;
keywordsInstance[ProcessInvoker.SelectAssistant(3312)] = 220;
keywordsInstance[ProcessInvoker.SelectAssistant(2264)] = 221;
// The final assignment writes 222, the highest ordinal. Counting the repeated arguments 1532 and
// 620, the table ends with at most 216 distinct keys when each argument maps to one fixed string.
// Distinct arguments that return equal strings would lower that count further.
keywordsInstance[ProcessInvoker.SelectAssistant(3325)] = 222;


}

}
}
