/*
 * Fills a static table that maps strings to integer positions. Each statement calls
 * ProcessInvoker.SelectAssistant with an integer argument and stores the returned string as a key,
 * paired with a position that rises by one per statement from 0 to 222. The dictionary is created
 * fresh at the start, so the table holds only what this one pass writes, and the writes run
 * strictly in source order. Every store uses the indexer rather than Add, so a key that comes back
 * a second time does not throw; its later position replaces the earlier one. The method returns
 * nothing, and its only effect is on the messagePosition field.
 */
using System.Collections.Generic;

namespace Mivoza.Pdf.Render.Pcl
{
	partial class TreeNodeInfo: EditorTable
	{
		/// <summary>
		/// The method is static and parameterless, so it works on the shared messagePosition field
		/// rather than on any instance. Calling it again discards the table built before and builds
		/// an equal one, as long as SelectAssistant gives the same strings on each call. Code that
		/// kept a reference to the old dictionary still sees the old object.
		/// </summary>
		static void BuildMessagePosition()
		{
			// The new dictionary uses the default string comparer, which is ordinal and
			// case-sensitive. A lookup must therefore match a returned string exactly, letter case
			// included.
			messagePosition = new Dictionary<string, int>();
			// Each store hashes the string that SelectAssistant returns. A null return would make
			// the indexer throw ArgumentNullException. Because the field is already assigned, the
			// table would then stay filled only up to the failing statement. Only the values on
			// the right are in order; the arguments are not.
			messagePosition[ProcessInvoker.SelectAssistant(413)] = 0;
			messagePosition[ProcessInvoker.SelectAssistant(424)] = 1;
			messagePosition[ProcessInvoker.SelectAssistant(437)] = 2;
			messagePosition[ProcessInvoker.SelectAssistant(454)] = 3;
			messagePosition[ProcessInvoker.SelectAssistant(475)] = 4;
			messagePosition[ProcessInvoker.SelectAssistant(488)] = 5;
			messagePosition[ProcessInvoker.SelectAssistant(503)] = 6;
			// The argument here, 1298, breaks the rising run of arguments around it. This does not
			// matter to the mapping, because a lookup depends only on the string each argument
			// yields and the literal value written with it.
			messagePosition[ProcessInvoker.SelectAssistant(1298)] = 7;
			messagePosition[ProcessInvoker.SelectAssistant(543)] = 8;
			messagePosition[ProcessInvoker.SelectAssistant(562)] = 9;
			messagePosition[ProcessInvoker.SelectAssistant(583)] = 10;
			messagePosition[ProcessInvoker.SelectAssistant(600)] = 11;
			messagePosition[ProcessInvoker.SelectAssistant(609)] = 12;
			// Argument 620 is passed again for position 140. If SelectAssistant returns the same
			// string for the same argument, this entry ends up mapped to 140 and position 13 is
			// never returned by a lookup.
			messagePosition[ProcessInvoker.SelectAssistant(620)] = 13;
			messagePosition[ProcessInvoker.SelectAssistant(633)] = 14;
			messagePosition[ProcessInvoker.SelectAssistant(646)] = 15;
			messagePosition[ProcessInvoker.SelectAssistant(657)] = 16;
			messagePosition[ProcessInvoker.SelectAssistant(666)] = 17;
			messagePosition[ProcessInvoker.SelectAssistant(673)] = 18;
			messagePosition[ProcessInvoker.SelectAssistant(680)] = 19;
			messagePosition[ProcessInvoker.SelectAssistant(691)] = 20;
			messagePosition[ProcessInvoker.SelectAssistant(700)] = 21;
			messagePosition[ProcessInvoker.SelectAssistant(709)] = 22;
			messagePosition[ProcessInvoker.SelectAssistant(716)] = 23;
			messagePosition[ProcessInvoker.SelectAssistant(727)] = 24;
			messagePosition[ProcessInvoker.SelectAssistant(738)] = 25;
			messagePosition[ProcessInvoker.SelectAssistant(747)] = 26;
			messagePosition[ProcessInvoker.SelectAssistant(758)] = 27;
			messagePosition[ProcessInvoker.SelectAssistant(777)] = 28;
			messagePosition[ProcessInvoker.SelectAssistant(786)] = 29;
			messagePosition[ProcessInvoker.SelectAssistant(797)] = 30;
			messagePosition[ProcessInvoker.SelectAssistant(812)] = 31;
			messagePosition[ProcessInvoker.SelectAssistant(829)] = 32;
			// From position 33 to 39, the arguments step by 3: 834 maps to 33, 837 to 34, and so
			// on up to 852 at 39. The same stride continues after the interruption at 40, with 855
			// at 41.
			messagePosition[ProcessInvoker.SelectAssistant(834)] = 33;
			messagePosition[ProcessInvoker.SelectAssistant(837)] = 34;
			messagePosition[ProcessInvoker.SelectAssistant(840)] = 35;
			messagePosition[ProcessInvoker.SelectAssistant(843)] = 36;
			messagePosition[ProcessInvoker.SelectAssistant(846)] = 37;
			messagePosition[ProcessInvoker.SelectAssistant(849)] = 38;
			messagePosition[ProcessInvoker.SelectAssistant(852)] = 39;
			// Small arguments such as 23 here, and 20 at position 54, sit among much larger ones.
			// The table is unaffected as long as their strings differ from the other keys. If two
			// different arguments yielded the same string, the later statement would win, just as
			// for a repeated argument.
			messagePosition[ProcessInvoker.SelectAssistant(23)] = 40;
			messagePosition[ProcessInvoker.SelectAssistant(855)] = 41;
			messagePosition[ProcessInvoker.SelectAssistant(858)] = 42;
			messagePosition[ProcessInvoker.SelectAssistant(861)] = 43;
			messagePosition[ProcessInvoker.SelectAssistant(864)] = 44;
			messagePosition[ProcessInvoker.SelectAssistant(867)] = 45;
			messagePosition[ProcessInvoker.SelectAssistant(870)] = 46;
			messagePosition[ProcessInvoker.SelectAssistant(873)] = 47;
			messagePosition[ProcessInvoker.SelectAssistant(876)] = 48;
			messagePosition[ProcessInvoker.SelectAssistant(879)] = 49;
			messagePosition[ProcessInvoker.SelectAssistant(882)] = 50;
			messagePosition[ProcessInvoker.SelectAssistant(885)] = 51;
			messagePosition[ProcessInvoker.SelectAssistant(888)] = 52;
			messagePosition[ProcessInvoker.SelectAssistant(891)] = 53;
			messagePosition[ProcessInvoker.SelectAssistant(20)] = 54;
			messagePosition[ProcessInvoker.SelectAssistant(894)] = 55;
			messagePosition[ProcessInvoker.SelectAssistant(897)] = 56;
			messagePosition[ProcessInvoker.SelectAssistant(900)] = 57;
			messagePosition[ProcessInvoker.SelectAssistant(903)] = 58;
			messagePosition[ProcessInvoker.SelectAssistant(906)] = 59;
			messagePosition[ProcessInvoker.SelectAssistant(929)] = 60;
			messagePosition[ProcessInvoker.SelectAssistant(948)] = 61;
			messagePosition[ProcessInvoker.SelectAssistant(973)] = 62;
			messagePosition[ProcessInvoker.SelectAssistant(996)] = 63;
			messagePosition[ProcessInvoker.SelectAssistant(1720)] = 64;
			// From position 65 to 91, the arguments step by 3, so the argument 1036 + 3 × k lands
			// on position 65 + k. For example, 1060 is k = 8 and maps to 73.
			messagePosition[ProcessInvoker.SelectAssistant(1036)] = 65;
			messagePosition[ProcessInvoker.SelectAssistant(1039)] = 66;
			messagePosition[ProcessInvoker.SelectAssistant(1042)] = 67;
			messagePosition[ProcessInvoker.SelectAssistant(1045)] = 68;
			messagePosition[ProcessInvoker.SelectAssistant(1048)] = 69;
			messagePosition[ProcessInvoker.SelectAssistant(1051)] = 70;
			messagePosition[ProcessInvoker.SelectAssistant(1054)] = 71;
			messagePosition[ProcessInvoker.SelectAssistant(1057)] = 72;
			messagePosition[ProcessInvoker.SelectAssistant(1060)] = 73;
			messagePosition[ProcessInvoker.SelectAssistant(1063)] = 74;
			messagePosition[ProcessInvoker.SelectAssistant(1066)] = 75;
			messagePosition[ProcessInvoker.SelectAssistant(1069)] = 76;
			messagePosition[ProcessInvoker.SelectAssistant(1072)] = 77;
			messagePosition[ProcessInvoker.SelectAssistant(1075)] = 78;
			messagePosition[ProcessInvoker.SelectAssistant(1078)] = 79;
			messagePosition[ProcessInvoker.SelectAssistant(1081)] = 80;
			messagePosition[ProcessInvoker.SelectAssistant(1084)] = 81;
			messagePosition[ProcessInvoker.SelectAssistant(1087)] = 82;
			messagePosition[ProcessInvoker.SelectAssistant(1090)] = 83;
			messagePosition[ProcessInvoker.SelectAssistant(1093)] = 84;
			messagePosition[ProcessInvoker.SelectAssistant(1096)] = 85;
			messagePosition[ProcessInvoker.SelectAssistant(1099)] = 86;
			messagePosition[ProcessInvoker.SelectAssistant(1102)] = 87;
			messagePosition[ProcessInvoker.SelectAssistant(1105)] = 88;
			messagePosition[ProcessInvoker.SelectAssistant(1108)] = 89;
			messagePosition[ProcessInvoker.SelectAssistant(1111)] = 90;
			messagePosition[ProcessInvoker.SelectAssistant(1114)] = 91;
			messagePosition[ProcessInvoker.SelectAssistant(1133)] = 92;
			messagePosition[ProcessInvoker.SelectAssistant(1140)] = 93;
			messagePosition[ProcessInvoker.SelectAssistant(1161)] = 94;
			// Argument 1532 appears seven times, for positions 95, 97, 109, 111, 112, 117 and 125.
			// If SelectAssistant returns the same string each time, each later write replaces the
			// one before. The key then ends mapped to 125, and a lookup for it never returns any
			// of the other six positions.
			messagePosition[ProcessInvoker.SelectAssistant(1532)] = 95;
			messagePosition[ProcessInvoker.SelectAssistant(7161)] = 96;
			// This is the second of the seven writes with 1532. Its value of 97 holds only until
			// the write for 109 further down.
			messagePosition[ProcessInvoker.SelectAssistant(1532)] = 97;
			messagePosition[ProcessInvoker.SelectAssistant(1545)] = 98;
			messagePosition[ProcessInvoker.SelectAssistant(1253)] = 99;
			messagePosition[ProcessInvoker.SelectAssistant(1574)] = 100;
			messagePosition[ProcessInvoker.SelectAssistant(1655)] = 101;
			messagePosition[ProcessInvoker.SelectAssistant(1452)] = 102;
			messagePosition[ProcessInvoker.SelectAssistant(1465)] = 103;
			messagePosition[ProcessInvoker.SelectAssistant(1742)] = 104;
			messagePosition[ProcessInvoker.SelectAssistant(1672)] = 105;
			messagePosition[ProcessInvoker.SelectAssistant(2766)] = 106;
			messagePosition[ProcessInvoker.SelectAssistant(1373)] = 107;
			messagePosition[ProcessInvoker.SelectAssistant(1974)] = 108;
			messagePosition[ProcessInvoker.SelectAssistant(1532)] = 109;
			messagePosition[ProcessInvoker.SelectAssistant(2879)] = 110;
			messagePosition[ProcessInvoker.SelectAssistant(1532)] = 111;
			messagePosition[ProcessInvoker.SelectAssistant(1532)] = 112;
			messagePosition[ProcessInvoker.SelectAssistant(1017)] = 113;
			messagePosition[ProcessInvoker.SelectAssistant(522)] = 114;
			messagePosition[ProcessInvoker.SelectAssistant(1321)] = 115;
			messagePosition[ProcessInvoker.SelectAssistant(1599)] = 116;
			messagePosition[ProcessInvoker.SelectAssistant(1532)] = 117;
			messagePosition[ProcessInvoker.SelectAssistant(1439)] = 118;
			messagePosition[ProcessInvoker.SelectAssistant(1907)] = 119;
			messagePosition[ProcessInvoker.SelectAssistant(1763)] = 120;
			messagePosition[ProcessInvoker.SelectAssistant(2127)] = 121;
			messagePosition[ProcessInvoker.SelectAssistant(3231)] = 122;
			messagePosition[ProcessInvoker.SelectAssistant(1400)] = 123;
			messagePosition[ProcessInvoker.SelectAssistant(2052)] = 124;
			// This is the last of the seven writes with argument 1532, so 125 is the value a
			// lookup for that string returns, provided the string is the same each time. Moving
			// any earlier 1532 line below this one would change that result to the moved line's
			// value.
			messagePosition[ProcessInvoker.SelectAssistant(1532)] = 125;
			messagePosition[ProcessInvoker.SelectAssistant(3344)] = 126;
			messagePosition[ProcessInvoker.SelectAssistant(2860)] = 127;
			messagePosition[ProcessInvoker.SelectAssistant(1182)] = 128;
			messagePosition[ProcessInvoker.SelectAssistant(1203)] = 129;
			messagePosition[ProcessInvoker.SelectAssistant(1212)] = 130;
			messagePosition[ProcessInvoker.SelectAssistant(1281)] = 131;
			messagePosition[ProcessInvoker.SelectAssistant(1246)] = 132;
			messagePosition[ProcessInvoker.SelectAssistant(2232)] = 133;
			messagePosition[ProcessInvoker.SelectAssistant(1266)] = 134;
			messagePosition[ProcessInvoker.SelectAssistant(1817)] = 135;
			messagePosition[ProcessInvoker.SelectAssistant(2408)] = 136;
			messagePosition[ProcessInvoker.SelectAssistant(1925)] = 137;
			messagePosition[ProcessInvoker.SelectAssistant(1346)] = 138;
			messagePosition[ProcessInvoker.SelectAssistant(2101)] = 139;
			// This second write with argument 620 replaces position 13 from earlier in the method.
			// Removing this line would bring position 13 back for that key.
			messagePosition[ProcessInvoker.SelectAssistant(620)] = 140;
			// Positions carry on from 141 after the overriding write for 620 above. That write
			// does not shift any later value, because each value is written as a literal rather
			// than counted.
			messagePosition[ProcessInvoker.SelectAssistant(2325)] = 141;
			messagePosition[ProcessInvoker.SelectAssistant(1774)] = 142;
			messagePosition[ProcessInvoker.SelectAssistant(2251)] = 143;
			messagePosition[ProcessInvoker.SelectAssistant(2168)] = 144;
			messagePosition[ProcessInvoker.SelectAssistant(2302)] = 145;
			messagePosition[ProcessInvoker.SelectAssistant(2381)] = 146;
			messagePosition[ProcessInvoker.SelectAssistant(1731)] = 147;
			messagePosition[ProcessInvoker.SelectAssistant(2122)] = 148;
			messagePosition[ProcessInvoker.SelectAssistant(1513)] = 149;
			messagePosition[ProcessInvoker.SelectAssistant(1484)] = 150;
			messagePosition[ProcessInvoker.SelectAssistant(1843)] = 151;
			messagePosition[ProcessInvoker.SelectAssistant(2078)] = 152;
			messagePosition[ProcessInvoker.SelectAssistant(1979)] = 153;
			messagePosition[ProcessInvoker.SelectAssistant(1626)] = 154;
			messagePosition[ProcessInvoker.SelectAssistant(2198)] = 155;
			messagePosition[ProcessInvoker.SelectAssistant(2153)] = 156;
			messagePosition[ProcessInvoker.SelectAssistant(2275)] = 157;
			messagePosition[ProcessInvoker.SelectAssistant(1695)] = 158;
			messagePosition[ProcessInvoker.SelectAssistant(2482)] = 159;
			messagePosition[ProcessInvoker.SelectAssistant(2427)] = 160;
			messagePosition[ProcessInvoker.SelectAssistant(2440)] = 161;
			messagePosition[ProcessInvoker.SelectAssistant(2506)] = 162;
			messagePosition[ProcessInvoker.SelectAssistant(2463)] = 163;
			messagePosition[ProcessInvoker.SelectAssistant(2495)] = 164;
			messagePosition[ProcessInvoker.SelectAssistant(1920)] = 165;
			messagePosition[ProcessInvoker.SelectAssistant(2519)] = 166;
			messagePosition[ProcessInvoker.SelectAssistant(2591)] = 167;
			messagePosition[ProcessInvoker.SelectAssistant(2536)] = 168;
			messagePosition[ProcessInvoker.SelectAssistant(2549)] = 169;
			messagePosition[ProcessInvoker.SelectAssistant(2572)] = 170;
			messagePosition[ProcessInvoker.SelectAssistant(2659)] = 171;
			messagePosition[ProcessInvoker.SelectAssistant(2604)] = 172;
			messagePosition[ProcessInvoker.SelectAssistant(2617)] = 173;
			messagePosition[ProcessInvoker.SelectAssistant(2640)] = 174;
			messagePosition[ProcessInvoker.SelectAssistant(2146)] = 175;
			messagePosition[ProcessInvoker.SelectAssistant(2672)] = 176;
			messagePosition[ProcessInvoker.SelectAssistant(2740)] = 177;
			messagePosition[ProcessInvoker.SelectAssistant(2685)] = 178;
			messagePosition[ProcessInvoker.SelectAssistant(2698)] = 179;
			messagePosition[ProcessInvoker.SelectAssistant(2753)] = 180;
			messagePosition[ProcessInvoker.SelectAssistant(2721)] = 181;
			messagePosition[ProcessInvoker.SelectAssistant(2364)] = 182;
			messagePosition[ProcessInvoker.SelectAssistant(1961)] = 183;
			// The written values keep rising by one per statement with no gaps. A value is
			// reachable by lookup only if no later statement writes the same key again.
			messagePosition[ProcessInvoker.SelectAssistant(2834)] = 184;
			messagePosition[ProcessInvoker.SelectAssistant(2779)] = 185;
			messagePosition[ProcessInvoker.SelectAssistant(2792)] = 186;
			messagePosition[ProcessInvoker.SelectAssistant(2815)] = 187;
			messagePosition[ProcessInvoker.SelectAssistant(2847)] = 188;
			messagePosition[ProcessInvoker.SelectAssistant(2187)] = 189;
			messagePosition[ProcessInvoker.SelectAssistant(2057)] = 190;
			messagePosition[ProcessInvoker.SelectAssistant(2947)] = 191;
			messagePosition[ProcessInvoker.SelectAssistant(2892)] = 192;
			messagePosition[ProcessInvoker.SelectAssistant(2905)] = 193;
			messagePosition[ProcessInvoker.SelectAssistant(2971)] = 194;
			messagePosition[ProcessInvoker.SelectAssistant(2928)] = 195;
			messagePosition[ProcessInvoker.SelectAssistant(2960)] = 196;
			messagePosition[ProcessInvoker.SelectAssistant(2004)] = 197;
			messagePosition[ProcessInvoker.SelectAssistant(2984)] = 198;
			messagePosition[ProcessInvoker.SelectAssistant(3056)] = 199;
			messagePosition[ProcessInvoker.SelectAssistant(3001)] = 200;
			messagePosition[ProcessInvoker.SelectAssistant(3014)] = 201;
			messagePosition[ProcessInvoker.SelectAssistant(3037)] = 202;
			messagePosition[ProcessInvoker.SelectAssistant(3124)] = 203;
			messagePosition[ProcessInvoker.SelectAssistant(3069)] = 204;
			messagePosition[ProcessInvoker.SelectAssistant(3082)] = 205;
			messagePosition[ProcessInvoker.SelectAssistant(3105)] = 206;
			messagePosition[ProcessInvoker.SelectAssistant(2357)] = 207;
			messagePosition[ProcessInvoker.SelectAssistant(3137)] = 208;
			messagePosition[ProcessInvoker.SelectAssistant(3205)] = 209;
			messagePosition[ProcessInvoker.SelectAssistant(3150)] = 210;
			messagePosition[ProcessInvoker.SelectAssistant(3163)] = 211;
			messagePosition[ProcessInvoker.SelectAssistant(3218)] = 212;
			messagePosition[ProcessInvoker.SelectAssistant(3186)] = 213;
			messagePosition[ProcessInvoker.SelectAssistant(2219)] = 214;
			messagePosition[ProcessInvoker.SelectAssistant(2039)] = 215;
			messagePosition[ProcessInvoker.SelectAssistant(3299)] = 216;
			messagePosition[ProcessInvoker.SelectAssistant(3244)] = 217;
			messagePosition[ProcessInvoker.SelectAssistant(3257)] = 218;
			messagePosition[ProcessInvoker.SelectAssistant(3280)] = 219;
			messagePosition[ProcessInvoker.SelectAssistant(3312)] = 220;
			messagePosition[ProcessInvoker.SelectAssistant(2264)] = 221;
			// The last write is position 222. There are 223 statements; taking away the one repeat
			// of 620 and the six repeats of 1532 leaves at most 216 keys when each argument gives
			// the same string every time. The entry count is therefore smaller than the highest
			// position plus one.
			messagePosition[ProcessInvoker.SelectAssistant(3325)] = 222;
		}
	}
}
