/*
 * Builds a static lookup from strings to small integers. BuildNextFont assigns a new
 * Dictionary<string, int> to nextFont, then makes 223 indexer assignments. Each assignment pairs a
 * key returned at run time by ProcessInvoker.SelectAssistant, called with an integer argument,
 * with a literal value; the values run from 0 through 222 in source order. Because the keys come
 * from that call, none of the key text appears in this file. Entries written here are present in
 * nextFont once BuildNextFont returns, and every further call replaces the whole dictionary
 * instead of adding to it.
 */
using System.Collections.Generic;


namespace Mivoza.Pdf.Render.Pcl
{
#pragma warning disable

internal partial class TreeNodeInfo : EditorTable
{
 /// <summary>
 /// Takes no input and returns nothing; its only effect is on nextFont. The empty dictionary is
 /// stored before any entry is added, and the SelectAssistant calls run strictly top to bottom. So
 /// if one of those calls throws, nextFont is left holding the partly filled dictionary with every
 /// entry above the failing line.
 /// </summary>
 static void BuildNextFont()
    {
        // With no comparer passed, string keys use the default equality comparer, which is ordinal
        // and case-sensitive, so keys differing only in letter case stay separate entries. No
        // capacity is given, so the dictionary resizes itself as the assignments fill it.
        nextFont = new Dictionary<string, int>();
        // Every line uses the indexer setter rather than Add. It inserts a missing key and
        // silently overwrites an existing one, so a repeated key never throws and the last
        // assignment wins. A null key returned by SelectAssistant would throw
        // ArgumentNullException at that line.
        nextFont[ProcessInvoker.SelectAssistant(413)] = 0;
		nextFont[ProcessInvoker.SelectAssistant(424)] = 1;
		nextFont[ProcessInvoker.SelectAssistant(437)] = 2;
		nextFont[ProcessInvoker.SelectAssistant(454)] = 3;
		nextFont[ProcessInvoker.SelectAssistant(475)] = 4;
		nextFont[ProcessInvoker.SelectAssistant(488)] = 5;
		nextFont[ProcessInvoker.SelectAssistant(503)] = 6;
		nextFont[ProcessInvoker.SelectAssistant(1298)] = 7;
		nextFont[ProcessInvoker.SelectAssistant(543)] = 8;
		nextFont[ProcessInvoker.SelectAssistant(562)] = 9;
		nextFont[ProcessInvoker.SelectAssistant(583)] = 10;
		nextFont[ProcessInvoker.SelectAssistant(600)] = 11;
		// The argument 620 is used again for value 140 further down. If both calls return equal
		// strings, this value 13 is overwritten, and lookups of that key give 140.
		nextFont[ProcessInvoker.SelectAssistant(609)] = 12;
		nextFont[ProcessInvoker.SelectAssistant(620)] = 13;
		nextFont[ProcessInvoker.SelectAssistant(633)] = 14;
		nextFont[ProcessInvoker.SelectAssistant(646)] = 15;
		nextFont[ProcessInvoker.SelectAssistant(657)] = 16;
		nextFont[ProcessInvoker.SelectAssistant(666)] = 17;
		nextFont[ProcessInvoker.SelectAssistant(673)] = 18;
		nextFont[ProcessInvoker.SelectAssistant(680)] = 19;
		nextFont[ProcessInvoker.SelectAssistant(691)] = 20;
		nextFont[ProcessInvoker.SelectAssistant(700)] = 21;
		nextFont[ProcessInvoker.SelectAssistant(709)] = 22;
		nextFont[ProcessInvoker.SelectAssistant(716)] = 23;
		nextFont[ProcessInvoker.SelectAssistant(727)] = 24;
		nextFont[ProcessInvoker.SelectAssistant(738)] = 25;
		nextFont[ProcessInvoker.SelectAssistant(747)] = 26;
		nextFont[ProcessInvoker.SelectAssistant(758)] = 27;
		nextFont[ProcessInvoker.SelectAssistant(777)] = 28;
		nextFont[ProcessInvoker.SelectAssistant(786)] = 29;
		nextFont[ProcessInvoker.SelectAssistant(797)] = 30;
		nextFont[ProcessInvoker.SelectAssistant(812)] = 31;
		nextFont[ProcessInvoker.SelectAssistant(829)] = 32;
		nextFont[ProcessInvoker.SelectAssistant(834)] = 33;
		nextFont[ProcessInvoker.SelectAssistant(837)] = 34;
		nextFont[ProcessInvoker.SelectAssistant(840)] = 35;
		nextFont[ProcessInvoker.SelectAssistant(843)] = 36;
		nextFont[ProcessInvoker.SelectAssistant(846)] = 37;
		nextFont[ProcessInvoker.SelectAssistant(849)] = 38;
		nextFont[ProcessInvoker.SelectAssistant(852)] = 39;
		// The stored number comes only from the literal on the right, never from the
		// SelectAssistant argument. That is why small arguments such as 23 here and 20 for value
		// 54 can sit among much larger ones without changing the 0-to-222 sequence.
		nextFont[ProcessInvoker.SelectAssistant(23)] = 40;
		nextFont[ProcessInvoker.SelectAssistant(855)] = 41;
		nextFont[ProcessInvoker.SelectAssistant(858)] = 42;
		nextFont[ProcessInvoker.SelectAssistant(861)] = 43;
		nextFont[ProcessInvoker.SelectAssistant(864)] = 44;
		nextFont[ProcessInvoker.SelectAssistant(867)] = 45;
		nextFont[ProcessInvoker.SelectAssistant(870)] = 46;
		nextFont[ProcessInvoker.SelectAssistant(873)] = 47;
		nextFont[ProcessInvoker.SelectAssistant(876)] = 48;
		nextFont[ProcessInvoker.SelectAssistant(879)] = 49;
		nextFont[ProcessInvoker.SelectAssistant(882)] = 50;
		nextFont[ProcessInvoker.SelectAssistant(885)] = 51;
		nextFont[ProcessInvoker.SelectAssistant(888)] = 52;
		nextFont[ProcessInvoker.SelectAssistant(891)] = 53;
		nextFont[ProcessInvoker.SelectAssistant(20)] = 54;
		nextFont[ProcessInvoker.SelectAssistant(894)] = 55;
		nextFont[ProcessInvoker.SelectAssistant(897)] = 56;
		nextFont[ProcessInvoker.SelectAssistant(900)] = 57;
		nextFont[ProcessInvoker.SelectAssistant(903)] = 58;
		nextFont[ProcessInvoker.SelectAssistant(906)] = 59;
		nextFont[ProcessInvoker.SelectAssistant(929)] = 60;
		nextFont[ProcessInvoker.SelectAssistant(948)] = 61;
		nextFont[ProcessInvoker.SelectAssistant(973)] = 62;
		nextFont[ProcessInvoker.SelectAssistant(996)] = 63;
		nextFont[ProcessInvoker.SelectAssistant(1720)] = 64;
		nextFont[ProcessInvoker.SelectAssistant(1036)] = 65;
		nextFont[ProcessInvoker.SelectAssistant(1039)] = 66;
		nextFont[ProcessInvoker.SelectAssistant(1042)] = 67;
		nextFont[ProcessInvoker.SelectAssistant(1045)] = 68;
		nextFont[ProcessInvoker.SelectAssistant(1048)] = 69;
		nextFont[ProcessInvoker.SelectAssistant(1051)] = 70;
		nextFont[ProcessInvoker.SelectAssistant(1054)] = 71;
		nextFont[ProcessInvoker.SelectAssistant(1057)] = 72;
		nextFont[ProcessInvoker.SelectAssistant(1060)] = 73;
		nextFont[ProcessInvoker.SelectAssistant(1063)] = 74;
		nextFont[ProcessInvoker.SelectAssistant(1066)] = 75;
		nextFont[ProcessInvoker.SelectAssistant(1069)] = 76;
		nextFont[ProcessInvoker.SelectAssistant(1072)] = 77;
		nextFont[ProcessInvoker.SelectAssistant(1075)] = 78;
		nextFont[ProcessInvoker.SelectAssistant(1078)] = 79;
		nextFont[ProcessInvoker.SelectAssistant(1081)] = 80;
		nextFont[ProcessInvoker.SelectAssistant(1084)] = 81;
		nextFont[ProcessInvoker.SelectAssistant(1087)] = 82;
		nextFont[ProcessInvoker.SelectAssistant(1090)] = 83;
		nextFont[ProcessInvoker.SelectAssistant(1093)] = 84;
		nextFont[ProcessInvoker.SelectAssistant(1096)] = 85;
		nextFont[ProcessInvoker.SelectAssistant(1099)] = 86;
		nextFont[ProcessInvoker.SelectAssistant(1102)] = 87;
		nextFont[ProcessInvoker.SelectAssistant(1105)] = 88;
		nextFont[ProcessInvoker.SelectAssistant(1108)] = 89;
		nextFont[ProcessInvoker.SelectAssistant(1111)] = 90;
		nextFont[ProcessInvoker.SelectAssistant(1114)] = 91;
		nextFont[ProcessInvoker.SelectAssistant(1133)] = 92;
		nextFont[ProcessInvoker.SelectAssistant(1140)] = 93;
		nextFont[ProcessInvoker.SelectAssistant(1161)] = 94;
		// This is the first of seven assignments made with argument 1532, for values 95, 97, 109,
		// 111, 112, 117 and 125. If those calls return the same string, each one replaces the
		// previous value. That key then ends mapped to 125, and no lookup ever returns 95, 97,
		// 109, 111, 112 or 117.
		nextFont[ProcessInvoker.SelectAssistant(1532)] = 95;
		nextFont[ProcessInvoker.SelectAssistant(7161)] = 96;
		// This is the second use of 1532; with equal keys it replaces 95 with 97, and the next one
		// at value 109 replaces it again.
		nextFont[ProcessInvoker.SelectAssistant(1532)] = 97;
		nextFont[ProcessInvoker.SelectAssistant(1545)] = 98;
		nextFont[ProcessInvoker.SelectAssistant(1253)] = 99;
		nextFont[ProcessInvoker.SelectAssistant(1574)] = 100;
		nextFont[ProcessInvoker.SelectAssistant(1655)] = 101;
		nextFont[ProcessInvoker.SelectAssistant(1452)] = 102;
		nextFont[ProcessInvoker.SelectAssistant(1465)] = 103;
		nextFont[ProcessInvoker.SelectAssistant(1742)] = 104;
		nextFont[ProcessInvoker.SelectAssistant(1672)] = 105;
		nextFont[ProcessInvoker.SelectAssistant(2766)] = 106;
		nextFont[ProcessInvoker.SelectAssistant(1373)] = 107;
		nextFont[ProcessInvoker.SelectAssistant(1974)] = 108;
		nextFont[ProcessInvoker.SelectAssistant(1532)] = 109;
		nextFont[ProcessInvoker.SelectAssistant(2879)] = 110;
		nextFont[ProcessInvoker.SelectAssistant(1532)] = 111;
		// These are two consecutive assignments with argument 1532. With equal keys, 111 is
		// written and at once replaced by 112, so neither survives past the final 1532 assignment
		// at value 125.
		nextFont[ProcessInvoker.SelectAssistant(1532)] = 112;
		nextFont[ProcessInvoker.SelectAssistant(1017)] = 113;
		nextFont[ProcessInvoker.SelectAssistant(522)] = 114;
		nextFont[ProcessInvoker.SelectAssistant(1321)] = 115;
		nextFont[ProcessInvoker.SelectAssistant(1599)] = 116;
		nextFont[ProcessInvoker.SelectAssistant(1532)] = 117;
		nextFont[ProcessInvoker.SelectAssistant(1439)] = 118;
		nextFont[ProcessInvoker.SelectAssistant(1907)] = 119;
		nextFont[ProcessInvoker.SelectAssistant(1763)] = 120;
		nextFont[ProcessInvoker.SelectAssistant(2127)] = 121;
		nextFont[ProcessInvoker.SelectAssistant(3231)] = 122;
		nextFont[ProcessInvoker.SelectAssistant(1400)] = 123;
		nextFont[ProcessInvoker.SelectAssistant(2052)] = 124;
		// This is the last assignment made with argument 1532. If the seven calls agree, this line
		// alone decides that key's final value, 125. Moving any earlier 1532 line below it would
		// change what lookups return.
		nextFont[ProcessInvoker.SelectAssistant(1532)] = 125;
		nextFont[ProcessInvoker.SelectAssistant(3344)] = 126;
		nextFont[ProcessInvoker.SelectAssistant(2860)] = 127;
		nextFont[ProcessInvoker.SelectAssistant(1182)] = 128;
		nextFont[ProcessInvoker.SelectAssistant(1203)] = 129;
		nextFont[ProcessInvoker.SelectAssistant(1212)] = 130;
		nextFont[ProcessInvoker.SelectAssistant(1281)] = 131;
		nextFont[ProcessInvoker.SelectAssistant(1246)] = 132;
		nextFont[ProcessInvoker.SelectAssistant(2232)] = 133;
		nextFont[ProcessInvoker.SelectAssistant(1266)] = 134;
		nextFont[ProcessInvoker.SelectAssistant(1817)] = 135;
		nextFont[ProcessInvoker.SelectAssistant(2408)] = 136;
		nextFont[ProcessInvoker.SelectAssistant(1925)] = 137;
		nextFont[ProcessInvoker.SelectAssistant(1346)] = 138;
		nextFont[ProcessInvoker.SelectAssistant(2101)] = 139;
		// This is the second assignment with argument 620, after value 13 near the top. With equal
		// keys it replaces 13 with 140. Reordering these two lines would reverse which value
		// remains.
		nextFont[ProcessInvoker.SelectAssistant(620)] = 140;
		nextFont[ProcessInvoker.SelectAssistant(2325)] = 141;
		nextFont[ProcessInvoker.SelectAssistant(1774)] = 142;
		nextFont[ProcessInvoker.SelectAssistant(2251)] = 143;
		nextFont[ProcessInvoker.SelectAssistant(2168)] = 144;
		nextFont[ProcessInvoker.SelectAssistant(2302)] = 145;
		nextFont[ProcessInvoker.SelectAssistant(2381)] = 146;
		nextFont[ProcessInvoker.SelectAssistant(1731)] = 147;
		nextFont[ProcessInvoker.SelectAssistant(2122)] = 148;
		nextFont[ProcessInvoker.SelectAssistant(1513)] = 149;
		nextFont[ProcessInvoker.SelectAssistant(1484)] = 150;
		nextFont[ProcessInvoker.SelectAssistant(1843)] = 151;
		nextFont[ProcessInvoker.SelectAssistant(2078)] = 152;
		nextFont[ProcessInvoker.SelectAssistant(1979)] = 153;
		nextFont[ProcessInvoker.SelectAssistant(1626)] = 154;
		nextFont[ProcessInvoker.SelectAssistant(2198)] = 155;
		nextFont[ProcessInvoker.SelectAssistant(2153)] = 156;
		nextFont[ProcessInvoker.SelectAssistant(2275)] = 157;
		nextFont[ProcessInvoker.SelectAssistant(1695)] = 158;
		nextFont[ProcessInvoker.SelectAssistant(2482)] = 159;
		nextFont[ProcessInvoker.SelectAssistant(2427)] = 160;
		nextFont[ProcessInvoker.SelectAssistant(2440)] = 161;
		nextFont[ProcessInvoker.SelectAssistant(2506)] = 162;
		nextFont[ProcessInvoker.SelectAssistant(2463)] = 163;
		nextFont[ProcessInvoker.SelectAssistant(2495)] = 164;
		nextFont[ProcessInvoker.SelectAssistant(1920)] = 165;
		nextFont[ProcessInvoker.SelectAssistant(2519)] = 166;
		nextFont[ProcessInvoker.SelectAssistant(2591)] = 167;
		nextFont[ProcessInvoker.SelectAssistant(2536)] = 168;
		nextFont[ProcessInvoker.SelectAssistant(2549)] = 169;
		nextFont[ProcessInvoker.SelectAssistant(2572)] = 170;
		nextFont[ProcessInvoker.SelectAssistant(2659)] = 171;
		nextFont[ProcessInvoker.SelectAssistant(2604)] = 172;
		nextFont[ProcessInvoker.SelectAssistant(2617)] = 173;
		nextFont[ProcessInvoker.SelectAssistant(2640)] = 174;
		// The values keep rising by one per line with no gaps. A reader of nextFont can therefore
		// treat a value as the position of its line in this list, counting from zero, for every
		// key that was not overwritten later.
		nextFont[ProcessInvoker.SelectAssistant(2146)] = 175;
		nextFont[ProcessInvoker.SelectAssistant(2672)] = 176;
		nextFont[ProcessInvoker.SelectAssistant(2740)] = 177;
		nextFont[ProcessInvoker.SelectAssistant(2685)] = 178;
		nextFont[ProcessInvoker.SelectAssistant(2698)] = 179;
		nextFont[ProcessInvoker.SelectAssistant(2753)] = 180;
		nextFont[ProcessInvoker.SelectAssistant(2721)] = 181;
		nextFont[ProcessInvoker.SelectAssistant(2364)] = 182;
		nextFont[ProcessInvoker.SelectAssistant(1961)] = 183;
		nextFont[ProcessInvoker.SelectAssistant(2834)] = 184;
		nextFont[ProcessInvoker.SelectAssistant(2779)] = 185;
		nextFont[ProcessInvoker.SelectAssistant(2792)] = 186;
		nextFont[ProcessInvoker.SelectAssistant(2815)] = 187;
		nextFont[ProcessInvoker.SelectAssistant(2847)] = 188;
		nextFont[ProcessInvoker.SelectAssistant(2187)] = 189;
		nextFont[ProcessInvoker.SelectAssistant(2057)] = 190;
		nextFont[ProcessInvoker.SelectAssistant(2947)] = 191;
		nextFont[ProcessInvoker.SelectAssistant(2892)] = 192;
		nextFont[ProcessInvoker.SelectAssistant(2905)] = 193;
		nextFont[ProcessInvoker.SelectAssistant(2971)] = 194;
		nextFont[ProcessInvoker.SelectAssistant(2928)] = 195;
		nextFont[ProcessInvoker.SelectAssistant(2960)] = 196;
		nextFont[ProcessInvoker.SelectAssistant(2004)] = 197;
		nextFont[ProcessInvoker.SelectAssistant(2984)] = 198;
		nextFont[ProcessInvoker.SelectAssistant(3056)] = 199;
		nextFont[ProcessInvoker.SelectAssistant(3001)] = 200;
		nextFont[ProcessInvoker.SelectAssistant(3014)] = 201;
		nextFont[ProcessInvoker.SelectAssistant(3037)] = 202;
		nextFont[ProcessInvoker.SelectAssistant(3124)] = 203;
		nextFont[ProcessInvoker.SelectAssistant(3069)] = 204;
		nextFont[ProcessInvoker.SelectAssistant(3082)] = 205;
		nextFont[ProcessInvoker.SelectAssistant(3105)] = 206;
		nextFont[ProcessInvoker.SelectAssistant(2357)] = 207;
		nextFont[ProcessInvoker.SelectAssistant(3137)] = 208;
		nextFont[ProcessInvoker.SelectAssistant(3205)] = 209;
		nextFont[ProcessInvoker.SelectAssistant(3150)] = 210;
		nextFont[ProcessInvoker.SelectAssistant(3163)] = 211;
		nextFont[ProcessInvoker.SelectAssistant(3218)] = 212;
		nextFont[ProcessInvoker.SelectAssistant(3186)] = 213;
		nextFont[ProcessInvoker.SelectAssistant(2219)] = 214;
		nextFont[ProcessInvoker.SelectAssistant(2039)] = 215;
		nextFont[ProcessInvoker.SelectAssistant(3299)] = 216;
		nextFont[ProcessInvoker.SelectAssistant(3244)] = 217;
		nextFont[ProcessInvoker.SelectAssistant(3257)] = 218;
		nextFont[ProcessInvoker.SelectAssistant(3280)] = 219;
		nextFont[ProcessInvoker.SelectAssistant(3312)] = 220;
		nextFont[ProcessInvoker.SelectAssistant(2264)] = 221;
		// This is the highest value stored. Because values are literals rather than computed from
		// position, inserting or removing a line leaves the other numbers unchanged. A new entry
		// needs its number chosen by hand, and nothing here checks that number against the
		// existing ones.
		nextFont[ProcessInvoker.SelectAssistant(3325)] = 222;
	}
}

#pragma warning restore
}
