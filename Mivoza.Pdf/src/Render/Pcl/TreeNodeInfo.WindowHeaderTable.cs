/*
 * Builds a static table that maps text keys to integer codes 0 through 222. Each key is a string
 * returned by ProcessInvoker.SelectAssistant for an integer argument; none is written as a
 * literal. BuildWindowHeader puts a fresh dictionary in the shared windowHeader field and then
 * writes one entry per line, with the values rising by one per line. Readers of the field get this
 * content only after the method has run. Each call starts over instead of adding to an earlier
 * table.
 */
namespace Mivoza.Pdf.Render.Pcl
{
	using System.Collections.Generic;

	internal partial class TreeNodeInfo : EditorTable
	{
		/// <summary>
		/// Static and parameterless, so it fills one table shared by the whole class, not one per
		/// instance. It takes no input and returns nothing. Its effects are the new windowHeader
		/// dictionary and whatever SelectAssistant does when called 223 times.
		/// </summary>
		static void BuildWindowHeader()
		{
			// A Dictionary built without a comparer uses the default string comparer, so later
			// lookups are ordinal and case-sensitive. Assigning a new instance here drops any
			// dictionary from an earlier call rather than merging into it.
			windowHeader = new Dictionary<string, int>();
			// Entries go through the indexer, not Add. A key that comes back again therefore
			// replaces its earlier value instead of throwing ArgumentException; a null key from
			// SelectAssistant would still throw ArgumentNullException. The value is fixed by the
			// line's place in this sequence, 0 here, 1 next, and so on, not by the argument, whose
			// order jumps around.
			windowHeader[ProcessInvoker.SelectAssistant(413)] = 0;
			windowHeader[ProcessInvoker.SelectAssistant(424)] = 1;
			windowHeader[ProcessInvoker.SelectAssistant(437)] = 2;
			windowHeader[ProcessInvoker.SelectAssistant(454)] = 3;
			windowHeader[ProcessInvoker.SelectAssistant(475)] = 4;
			windowHeader[ProcessInvoker.SelectAssistant(488)] = 5;
			windowHeader[ProcessInvoker.SelectAssistant(503)] = 6;
			windowHeader[ProcessInvoker.SelectAssistant(1298)] = 7;
			windowHeader[ProcessInvoker.SelectAssistant(543)] = 8;
			windowHeader[ProcessInvoker.SelectAssistant(562)] = 9;
			windowHeader[ProcessInvoker.SelectAssistant(583)] = 10;
			windowHeader[ProcessInvoker.SelectAssistant(600)] = 11;
			windowHeader[ProcessInvoker.SelectAssistant(609)] = 12;
			// Argument 620 is used again further down, for value 140. If SelectAssistant gives the
			// same string for the same argument, this 13 is overwritten there and no lookup ever
			// returns 13.
			windowHeader[ProcessInvoker.SelectAssistant(620)] = 13;
			windowHeader[ProcessInvoker.SelectAssistant(633)] = 14;
			windowHeader[ProcessInvoker.SelectAssistant(646)] = 15;
			windowHeader[ProcessInvoker.SelectAssistant(657)] = 16;
			windowHeader[ProcessInvoker.SelectAssistant(666)] = 17;
			windowHeader[ProcessInvoker.SelectAssistant(673)] = 18;
			windowHeader[ProcessInvoker.SelectAssistant(680)] = 19;
			windowHeader[ProcessInvoker.SelectAssistant(691)] = 20;
			windowHeader[ProcessInvoker.SelectAssistant(700)] = 21;
			windowHeader[ProcessInvoker.SelectAssistant(709)] = 22;
			windowHeader[ProcessInvoker.SelectAssistant(716)] = 23;
			windowHeader[ProcessInvoker.SelectAssistant(727)] = 24;
			windowHeader[ProcessInvoker.SelectAssistant(738)] = 25;
			windowHeader[ProcessInvoker.SelectAssistant(747)] = 26;
			windowHeader[ProcessInvoker.SelectAssistant(758)] = 27;
			windowHeader[ProcessInvoker.SelectAssistant(777)] = 28;
			windowHeader[ProcessInvoker.SelectAssistant(786)] = 29;
			windowHeader[ProcessInvoker.SelectAssistant(797)] = 30;
			windowHeader[ProcessInvoker.SelectAssistant(812)] = 31;
			windowHeader[ProcessInvoker.SelectAssistant(829)] = 32;
			windowHeader[ProcessInvoker.SelectAssistant(834)] = 33;
			windowHeader[ProcessInvoker.SelectAssistant(837)] = 34;
			windowHeader[ProcessInvoker.SelectAssistant(840)] = 35;
			windowHeader[ProcessInvoker.SelectAssistant(843)] = 36;
			windowHeader[ProcessInvoker.SelectAssistant(846)] = 37;
			windowHeader[ProcessInvoker.SelectAssistant(849)] = 38;
			windowHeader[ProcessInvoker.SelectAssistant(852)] = 39;
			// Small arguments such as 23 here, and 20 for value 54, sit between arguments that
			// otherwise climb by three. The value still follows line position, so this key maps to
			// 40.
			windowHeader[ProcessInvoker.SelectAssistant(23)] = 40;
			windowHeader[ProcessInvoker.SelectAssistant(855)] = 41;
			windowHeader[ProcessInvoker.SelectAssistant(858)] = 42;
			windowHeader[ProcessInvoker.SelectAssistant(861)] = 43;
			windowHeader[ProcessInvoker.SelectAssistant(864)] = 44;
			windowHeader[ProcessInvoker.SelectAssistant(867)] = 45;
			windowHeader[ProcessInvoker.SelectAssistant(870)] = 46;
			windowHeader[ProcessInvoker.SelectAssistant(873)] = 47;
			windowHeader[ProcessInvoker.SelectAssistant(876)] = 48;
			windowHeader[ProcessInvoker.SelectAssistant(879)] = 49;
			windowHeader[ProcessInvoker.SelectAssistant(882)] = 50;
			windowHeader[ProcessInvoker.SelectAssistant(885)] = 51;
			windowHeader[ProcessInvoker.SelectAssistant(888)] = 52;
			windowHeader[ProcessInvoker.SelectAssistant(891)] = 53;
			windowHeader[ProcessInvoker.SelectAssistant(20)] = 54;
			windowHeader[ProcessInvoker.SelectAssistant(894)] = 55;
			windowHeader[ProcessInvoker.SelectAssistant(897)] = 56;
			windowHeader[ProcessInvoker.SelectAssistant(900)] = 57;
			windowHeader[ProcessInvoker.SelectAssistant(903)] = 58;
			windowHeader[ProcessInvoker.SelectAssistant(906)] = 59;
			windowHeader[ProcessInvoker.SelectAssistant(929)] = 60;
			windowHeader[ProcessInvoker.SelectAssistant(948)] = 61;
			windowHeader[ProcessInvoker.SelectAssistant(973)] = 62;
			windowHeader[ProcessInvoker.SelectAssistant(996)] = 63;
			windowHeader[ProcessInvoker.SelectAssistant(1720)] = 64;
			windowHeader[ProcessInvoker.SelectAssistant(1036)] = 65;
			windowHeader[ProcessInvoker.SelectAssistant(1039)] = 66;
			windowHeader[ProcessInvoker.SelectAssistant(1042)] = 67;
			windowHeader[ProcessInvoker.SelectAssistant(1045)] = 68;
			windowHeader[ProcessInvoker.SelectAssistant(1048)] = 69;
			windowHeader[ProcessInvoker.SelectAssistant(1051)] = 70;
			windowHeader[ProcessInvoker.SelectAssistant(1054)] = 71;
			windowHeader[ProcessInvoker.SelectAssistant(1057)] = 72;
			windowHeader[ProcessInvoker.SelectAssistant(1060)] = 73;
			windowHeader[ProcessInvoker.SelectAssistant(1063)] = 74;
			windowHeader[ProcessInvoker.SelectAssistant(1066)] = 75;
			windowHeader[ProcessInvoker.SelectAssistant(1069)] = 76;
			windowHeader[ProcessInvoker.SelectAssistant(1072)] = 77;
			windowHeader[ProcessInvoker.SelectAssistant(1075)] = 78;
			windowHeader[ProcessInvoker.SelectAssistant(1078)] = 79;
			windowHeader[ProcessInvoker.SelectAssistant(1081)] = 80;
			windowHeader[ProcessInvoker.SelectAssistant(1084)] = 81;
			windowHeader[ProcessInvoker.SelectAssistant(1087)] = 82;
			windowHeader[ProcessInvoker.SelectAssistant(1090)] = 83;
			windowHeader[ProcessInvoker.SelectAssistant(1093)] = 84;
			windowHeader[ProcessInvoker.SelectAssistant(1096)] = 85;
			windowHeader[ProcessInvoker.SelectAssistant(1099)] = 86;
			windowHeader[ProcessInvoker.SelectAssistant(1102)] = 87;
			windowHeader[ProcessInvoker.SelectAssistant(1105)] = 88;
			windowHeader[ProcessInvoker.SelectAssistant(1108)] = 89;
			windowHeader[ProcessInvoker.SelectAssistant(1111)] = 90;
			windowHeader[ProcessInvoker.SelectAssistant(1114)] = 91;
			windowHeader[ProcessInvoker.SelectAssistant(1133)] = 92;
			windowHeader[ProcessInvoker.SelectAssistant(1140)] = 93;
			windowHeader[ProcessInvoker.SelectAssistant(1161)] = 94;
			// This is the first of seven writes with argument 1532, for values 95, 97, 109, 111,
			// 112, 117 and 125. If the same argument yields the same string each time, all seven
			// land on one key and only the last, 125, remains.
			windowHeader[ProcessInvoker.SelectAssistant(1532)] = 95;
			windowHeader[ProcessInvoker.SelectAssistant(7161)] = 96;
			// Second write for argument 1532. The 95 set two lines above is replaced by 97 here,
			// and later lines replace this value in turn.
			windowHeader[ProcessInvoker.SelectAssistant(1532)] = 97;
			windowHeader[ProcessInvoker.SelectAssistant(1545)] = 98;
			windowHeader[ProcessInvoker.SelectAssistant(1253)] = 99;
			windowHeader[ProcessInvoker.SelectAssistant(1574)] = 100;
			windowHeader[ProcessInvoker.SelectAssistant(1655)] = 101;
			windowHeader[ProcessInvoker.SelectAssistant(1452)] = 102;
			windowHeader[ProcessInvoker.SelectAssistant(1465)] = 103;
			windowHeader[ProcessInvoker.SelectAssistant(1742)] = 104;
			windowHeader[ProcessInvoker.SelectAssistant(1672)] = 105;
			windowHeader[ProcessInvoker.SelectAssistant(2766)] = 106;
			windowHeader[ProcessInvoker.SelectAssistant(1373)] = 107;
			windowHeader[ProcessInvoker.SelectAssistant(1974)] = 108;
			// Third write for argument 1532. Under the same condition, value 109 is replaced later
			// and is not what a lookup of this key returns once the method ends.
			windowHeader[ProcessInvoker.SelectAssistant(1532)] = 109;
			windowHeader[ProcessInvoker.SelectAssistant(2879)] = 110;
			// Fourth and fifth writes for argument 1532 come one after the other. The 111 set here
			// is replaced at once by 112 on the next line.
			windowHeader[ProcessInvoker.SelectAssistant(1532)] = 111;
			windowHeader[ProcessInvoker.SelectAssistant(1532)] = 112;
			windowHeader[ProcessInvoker.SelectAssistant(1017)] = 113;
			windowHeader[ProcessInvoker.SelectAssistant(522)] = 114;
			windowHeader[ProcessInvoker.SelectAssistant(1321)] = 115;
			windowHeader[ProcessInvoker.SelectAssistant(1599)] = 116;
			// Sixth write for argument 1532. Value 117 is still to be replaced by 125 further
			// down.
			windowHeader[ProcessInvoker.SelectAssistant(1532)] = 117;
			windowHeader[ProcessInvoker.SelectAssistant(1439)] = 118;
			windowHeader[ProcessInvoker.SelectAssistant(1907)] = 119;
			windowHeader[ProcessInvoker.SelectAssistant(1763)] = 120;
			windowHeader[ProcessInvoker.SelectAssistant(2127)] = 121;
			windowHeader[ProcessInvoker.SelectAssistant(3231)] = 122;
			windowHeader[ProcessInvoker.SelectAssistant(1400)] = 123;
			windowHeader[ProcessInvoker.SelectAssistant(2052)] = 124;
			// Last write for argument 1532, so a lookup of that key yields 125 after the method
			// returns. Values 95, 97, 109, 111, 112 and 117 then belong to no key, and code that
			// searches the dictionary by value finds nothing for them.
			windowHeader[ProcessInvoker.SelectAssistant(1532)] = 125;
			windowHeader[ProcessInvoker.SelectAssistant(3344)] = 126;
			windowHeader[ProcessInvoker.SelectAssistant(2860)] = 127;
			windowHeader[ProcessInvoker.SelectAssistant(1182)] = 128;
			windowHeader[ProcessInvoker.SelectAssistant(1203)] = 129;
			windowHeader[ProcessInvoker.SelectAssistant(1212)] = 130;
			windowHeader[ProcessInvoker.SelectAssistant(1281)] = 131;
			windowHeader[ProcessInvoker.SelectAssistant(1246)] = 132;
			windowHeader[ProcessInvoker.SelectAssistant(2232)] = 133;
			windowHeader[ProcessInvoker.SelectAssistant(1266)] = 134;
			windowHeader[ProcessInvoker.SelectAssistant(1817)] = 135;
			windowHeader[ProcessInvoker.SelectAssistant(2408)] = 136;
			windowHeader[ProcessInvoker.SelectAssistant(1925)] = 137;
			windowHeader[ProcessInvoker.SelectAssistant(1346)] = 138;
			windowHeader[ProcessInvoker.SelectAssistant(2101)] = 139;
			// Second write for argument 620. After it that key holds 140, and the 13 set earlier
			// is gone. As with 1532, this relies on SelectAssistant giving equal strings for equal
			// arguments.
			windowHeader[ProcessInvoker.SelectAssistant(620)] = 140;
			windowHeader[ProcessInvoker.SelectAssistant(2325)] = 141;
			windowHeader[ProcessInvoker.SelectAssistant(1774)] = 142;
			windowHeader[ProcessInvoker.SelectAssistant(2251)] = 143;
			windowHeader[ProcessInvoker.SelectAssistant(2168)] = 144;
			windowHeader[ProcessInvoker.SelectAssistant(2302)] = 145;
			windowHeader[ProcessInvoker.SelectAssistant(2381)] = 146;
			windowHeader[ProcessInvoker.SelectAssistant(1731)] = 147;
			windowHeader[ProcessInvoker.SelectAssistant(2122)] = 148;
			windowHeader[ProcessInvoker.SelectAssistant(1513)] = 149;
			windowHeader[ProcessInvoker.SelectAssistant(1484)] = 150;
			windowHeader[ProcessInvoker.SelectAssistant(1843)] = 151;
			windowHeader[ProcessInvoker.SelectAssistant(2078)] = 152;
			windowHeader[ProcessInvoker.SelectAssistant(1979)] = 153;
			windowHeader[ProcessInvoker.SelectAssistant(1626)] = 154;
			windowHeader[ProcessInvoker.SelectAssistant(2198)] = 155;
			windowHeader[ProcessInvoker.SelectAssistant(2153)] = 156;
			windowHeader[ProcessInvoker.SelectAssistant(2275)] = 157;
			windowHeader[ProcessInvoker.SelectAssistant(1695)] = 158;
			windowHeader[ProcessInvoker.SelectAssistant(2482)] = 159;
			windowHeader[ProcessInvoker.SelectAssistant(2427)] = 160;
			windowHeader[ProcessInvoker.SelectAssistant(2440)] = 161;
			windowHeader[ProcessInvoker.SelectAssistant(2506)] = 162;
			windowHeader[ProcessInvoker.SelectAssistant(2463)] = 163;
			windowHeader[ProcessInvoker.SelectAssistant(2495)] = 164;
			// Argument 1920 for value 165 differs from 1925, used for value 137, so these are
			// separate keys. Nearby arguments say nothing about whether the strings match, since
			// only SelectAssistant's output counts.
			windowHeader[ProcessInvoker.SelectAssistant(1920)] = 165;
			windowHeader[ProcessInvoker.SelectAssistant(2519)] = 166;
			windowHeader[ProcessInvoker.SelectAssistant(2591)] = 167;
			windowHeader[ProcessInvoker.SelectAssistant(2536)] = 168;
			windowHeader[ProcessInvoker.SelectAssistant(2549)] = 169;
			windowHeader[ProcessInvoker.SelectAssistant(2572)] = 170;
			windowHeader[ProcessInvoker.SelectAssistant(2659)] = 171;
			windowHeader[ProcessInvoker.SelectAssistant(2604)] = 172;
			windowHeader[ProcessInvoker.SelectAssistant(2617)] = 173;
			windowHeader[ProcessInvoker.SelectAssistant(2640)] = 174;
			windowHeader[ProcessInvoker.SelectAssistant(2146)] = 175;
			windowHeader[ProcessInvoker.SelectAssistant(2672)] = 176;
			windowHeader[ProcessInvoker.SelectAssistant(2740)] = 177;
			windowHeader[ProcessInvoker.SelectAssistant(2685)] = 178;
			windowHeader[ProcessInvoker.SelectAssistant(2698)] = 179;
			windowHeader[ProcessInvoker.SelectAssistant(2753)] = 180;
			windowHeader[ProcessInvoker.SelectAssistant(2721)] = 181;
			windowHeader[ProcessInvoker.SelectAssistant(2364)] = 182;
			windowHeader[ProcessInvoker.SelectAssistant(1961)] = 183;
			windowHeader[ProcessInvoker.SelectAssistant(2834)] = 184;
			windowHeader[ProcessInvoker.SelectAssistant(2779)] = 185;
			windowHeader[ProcessInvoker.SelectAssistant(2792)] = 186;
			windowHeader[ProcessInvoker.SelectAssistant(2815)] = 187;
			windowHeader[ProcessInvoker.SelectAssistant(2847)] = 188;
			windowHeader[ProcessInvoker.SelectAssistant(2187)] = 189;
			// Argument 2057 here and 2052 for value 124 are distinct arguments and give two
			// entries unless SelectAssistant returns the same string for both. In that case the
			// later write, 190, would win.
			windowHeader[ProcessInvoker.SelectAssistant(2057)] = 190;
			windowHeader[ProcessInvoker.SelectAssistant(2947)] = 191;
			windowHeader[ProcessInvoker.SelectAssistant(2892)] = 192;
			windowHeader[ProcessInvoker.SelectAssistant(2905)] = 193;
			windowHeader[ProcessInvoker.SelectAssistant(2971)] = 194;
			windowHeader[ProcessInvoker.SelectAssistant(2928)] = 195;
			windowHeader[ProcessInvoker.SelectAssistant(2960)] = 196;
			windowHeader[ProcessInvoker.SelectAssistant(2004)] = 197;
			windowHeader[ProcessInvoker.SelectAssistant(2984)] = 198;
			windowHeader[ProcessInvoker.SelectAssistant(3056)] = 199;
			windowHeader[ProcessInvoker.SelectAssistant(3001)] = 200;
			windowHeader[ProcessInvoker.SelectAssistant(3014)] = 201;
			windowHeader[ProcessInvoker.SelectAssistant(3037)] = 202;
			windowHeader[ProcessInvoker.SelectAssistant(3124)] = 203;
			windowHeader[ProcessInvoker.SelectAssistant(3069)] = 204;
			windowHeader[ProcessInvoker.SelectAssistant(3082)] = 205;
			windowHeader[ProcessInvoker.SelectAssistant(3105)] = 206;
			windowHeader[ProcessInvoker.SelectAssistant(2357)] = 207;
			windowHeader[ProcessInvoker.SelectAssistant(3137)] = 208;
			windowHeader[ProcessInvoker.SelectAssistant(3205)] = 209;
			windowHeader[ProcessInvoker.SelectAssistant(3150)] = 210;
			windowHeader[ProcessInvoker.SelectAssistant(3163)] = 211;
			windowHeader[ProcessInvoker.SelectAssistant(3218)] = 212;
			windowHeader[ProcessInvoker.SelectAssistant(3186)] = 213;
			windowHeader[ProcessInvoker.SelectAssistant(2219)] = 214;
			windowHeader[ProcessInvoker.SelectAssistant(2039)] = 215;
			windowHeader[ProcessInvoker.SelectAssistant(3299)] = 216;
			windowHeader[ProcessInvoker.SelectAssistant(3244)] = 217;
			windowHeader[ProcessInvoker.SelectAssistant(3257)] = 218;
			windowHeader[ProcessInvoker.SelectAssistant(3280)] = 219;
			windowHeader[ProcessInvoker.SelectAssistant(3312)] = 220;
			windowHeader[ProcessInvoker.SelectAssistant(2264)] = 221;
			// The highest value, 222, comes from argument 3325, making 223 writes in all. If each
			// argument maps to one string, the repeats of 1532 and 620 collapse, leaving entries
			// for 216 distinct arguments. There are fewer if different arguments produce equal
			// strings.
			windowHeader[ProcessInvoker.SelectAssistant(3325)] = 222;
		}
	}
}
