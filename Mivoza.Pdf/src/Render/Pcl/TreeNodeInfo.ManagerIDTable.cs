/*
 * Builds a fixed lookup table in the static managerID dictionary, mapping strings returned by
 * ProcessInvoker.SelectAssistant to integer codes from 0 to 222. BuildManagerID creates a fresh
 * dictionary and then makes 223 indexer assignments, each pairing the string for one numeric
 * argument with a literal code. The codes run in line order, so each code is simply its line's
 * position in the sequence. Entries are written through the indexer rather than Add, so a string
 * produced more than once keeps the code of its last assignment instead of raising an error. Each
 * call replaces the whole table.
 */
using System.Collections.Generic;

namespace Mivoza.Pdf.Render.Pcl
{
	internal partial class TreeNodeInfo : EditorTable
	{
		/// <summary>
		/// The method has no branching or validation and returns nothing. Its only effect is on
		/// managerID, which belongs to the type rather than to any instance, because a static
		/// method assigns it without an object.
		/// </summary>
		private static void BuildManagerID()
		{
			// A Dictionary<string, int> created with no comparer argument compares keys by
			// ordinal, case-sensitive string equality, so a lookup must match the returned string
			// exactly. Assigning a new instance discards whatever the field held before, so a
			// second call starts from empty rather than merging into the old table.
			managerID = new Dictionary<string, int>();
			// Each line stores the string for one argument as the key and that line's position as
			// the value; here the string for 413 gets 0, and on the next line the string for 424
			// gets 1. If SelectAssistant returned null, the Dictionary indexer would throw
			// ArgumentNullException, and every later entry would be left unwritten.
			managerID[ProcessInvoker.SelectAssistant(413)] = 0;
			managerID[ProcessInvoker.SelectAssistant(424)] = 1;
			// The argument 620 is used again later with code 140. Because the indexer overwrites,
			// the string for 620 finishes with 140, and once the method completes no key holds
			// code 13.
			managerID[ProcessInvoker.SelectAssistant(437)] = 2;
			managerID[ProcessInvoker.SelectAssistant(454)] = 3;
			managerID[ProcessInvoker.SelectAssistant(475)] = 4;
			managerID[ProcessInvoker.SelectAssistant(488)] = 5;
			managerID[ProcessInvoker.SelectAssistant(503)] = 6;
			// The arguments do not rise in step with the codes. Here 1298 sits between 503 and
			// 543, so a code follows from this line order alone, never from the size of the
			// argument.
			managerID[ProcessInvoker.SelectAssistant(1298)] = 7;
			managerID[ProcessInvoker.SelectAssistant(543)] = 8;
			managerID[ProcessInvoker.SelectAssistant(562)] = 9;
			managerID[ProcessInvoker.SelectAssistant(583)] = 10;
			managerID[ProcessInvoker.SelectAssistant(600)] = 11;
			managerID[ProcessInvoker.SelectAssistant(609)] = 12;
			managerID[ProcessInvoker.SelectAssistant(620)] = 13;
			managerID[ProcessInvoker.SelectAssistant(633)] = 14;
			managerID[ProcessInvoker.SelectAssistant(646)] = 15;
			managerID[ProcessInvoker.SelectAssistant(657)] = 16;
			managerID[ProcessInvoker.SelectAssistant(666)] = 17;
			managerID[ProcessInvoker.SelectAssistant(673)] = 18;
			managerID[ProcessInvoker.SelectAssistant(680)] = 19;
			managerID[ProcessInvoker.SelectAssistant(691)] = 20;
			managerID[ProcessInvoker.SelectAssistant(700)] = 21;
			managerID[ProcessInvoker.SelectAssistant(709)] = 22;
			managerID[ProcessInvoker.SelectAssistant(716)] = 23;
			managerID[ProcessInvoker.SelectAssistant(727)] = 24;
			managerID[ProcessInvoker.SelectAssistant(738)] = 25;
			managerID[ProcessInvoker.SelectAssistant(747)] = 26;
			managerID[ProcessInvoker.SelectAssistant(758)] = 27;
			managerID[ProcessInvoker.SelectAssistant(777)] = 28;
			managerID[ProcessInvoker.SelectAssistant(786)] = 29;
			managerID[ProcessInvoker.SelectAssistant(797)] = 30;
			managerID[ProcessInvoker.SelectAssistant(812)] = 31;
			managerID[ProcessInvoker.SelectAssistant(829)] = 32;
			// Codes 33 to 39 come from arguments 834 to 852 in steps of 3. The run is broken by 23
			// at code 40 and resumes with 855 at code 41.
			managerID[ProcessInvoker.SelectAssistant(834)] = 33;
			managerID[ProcessInvoker.SelectAssistant(837)] = 34;
			managerID[ProcessInvoker.SelectAssistant(840)] = 35;
			managerID[ProcessInvoker.SelectAssistant(843)] = 36;
			managerID[ProcessInvoker.SelectAssistant(846)] = 37;
			managerID[ProcessInvoker.SelectAssistant(849)] = 38;
			managerID[ProcessInvoker.SelectAssistant(852)] = 39;
			managerID[ProcessInvoker.SelectAssistant(23)] = 40;
			managerID[ProcessInvoker.SelectAssistant(855)] = 41;
			managerID[ProcessInvoker.SelectAssistant(858)] = 42;
			managerID[ProcessInvoker.SelectAssistant(861)] = 43;
			managerID[ProcessInvoker.SelectAssistant(864)] = 44;
			managerID[ProcessInvoker.SelectAssistant(867)] = 45;
			managerID[ProcessInvoker.SelectAssistant(870)] = 46;
			managerID[ProcessInvoker.SelectAssistant(873)] = 47;
			managerID[ProcessInvoker.SelectAssistant(876)] = 48;
			managerID[ProcessInvoker.SelectAssistant(879)] = 49;
			managerID[ProcessInvoker.SelectAssistant(882)] = 50;
			managerID[ProcessInvoker.SelectAssistant(885)] = 51;
			managerID[ProcessInvoker.SelectAssistant(888)] = 52;
			managerID[ProcessInvoker.SelectAssistant(891)] = 53;
			// The argument 20 interrupts the run of arguments spaced by 3 and still simply
			// receives its positional code, 54.
			managerID[ProcessInvoker.SelectAssistant(20)] = 54;
			managerID[ProcessInvoker.SelectAssistant(894)] = 55;
			managerID[ProcessInvoker.SelectAssistant(897)] = 56;
			managerID[ProcessInvoker.SelectAssistant(900)] = 57;
			managerID[ProcessInvoker.SelectAssistant(903)] = 58;
			managerID[ProcessInvoker.SelectAssistant(906)] = 59;
			managerID[ProcessInvoker.SelectAssistant(929)] = 60;
			managerID[ProcessInvoker.SelectAssistant(948)] = 61;
			managerID[ProcessInvoker.SelectAssistant(973)] = 62;
			managerID[ProcessInvoker.SelectAssistant(996)] = 63;
			managerID[ProcessInvoker.SelectAssistant(1720)] = 64;
			// From 1036 to 1114 the arguments step by 3 while the codes step by 1, so within this
			// run code = 65 + (argument − 1036) / 3. For example, 1069 gives 65 + 33 / 3 = 76, and
			// 1114 gives 65 + 78 / 3 = 91.
			managerID[ProcessInvoker.SelectAssistant(1036)] = 65;
			managerID[ProcessInvoker.SelectAssistant(1039)] = 66;
			managerID[ProcessInvoker.SelectAssistant(1042)] = 67;
			managerID[ProcessInvoker.SelectAssistant(1045)] = 68;
			managerID[ProcessInvoker.SelectAssistant(1048)] = 69;
			managerID[ProcessInvoker.SelectAssistant(1051)] = 70;
			managerID[ProcessInvoker.SelectAssistant(1054)] = 71;
			managerID[ProcessInvoker.SelectAssistant(1057)] = 72;
			managerID[ProcessInvoker.SelectAssistant(1060)] = 73;
			managerID[ProcessInvoker.SelectAssistant(1063)] = 74;
			managerID[ProcessInvoker.SelectAssistant(1066)] = 75;
			managerID[ProcessInvoker.SelectAssistant(1069)] = 76;
			managerID[ProcessInvoker.SelectAssistant(1072)] = 77;
			managerID[ProcessInvoker.SelectAssistant(1075)] = 78;
			managerID[ProcessInvoker.SelectAssistant(1078)] = 79;
			managerID[ProcessInvoker.SelectAssistant(1081)] = 80;
			managerID[ProcessInvoker.SelectAssistant(1084)] = 81;
			managerID[ProcessInvoker.SelectAssistant(1087)] = 82;
			managerID[ProcessInvoker.SelectAssistant(1090)] = 83;
			managerID[ProcessInvoker.SelectAssistant(1093)] = 84;
			managerID[ProcessInvoker.SelectAssistant(1096)] = 85;
			managerID[ProcessInvoker.SelectAssistant(1099)] = 86;
			managerID[ProcessInvoker.SelectAssistant(1102)] = 87;
			managerID[ProcessInvoker.SelectAssistant(1105)] = 88;
			managerID[ProcessInvoker.SelectAssistant(1108)] = 89;
			managerID[ProcessInvoker.SelectAssistant(1111)] = 90;
			managerID[ProcessInvoker.SelectAssistant(1114)] = 91;
			// After code 91 the regular spacing ends and the arguments jump about, so from here on
			// each code must be read off its own line.
			managerID[ProcessInvoker.SelectAssistant(1133)] = 92;
			managerID[ProcessInvoker.SelectAssistant(1140)] = 93;
			managerID[ProcessInvoker.SelectAssistant(1161)] = 94;
			// This is the first of seven uses of argument 1532, at codes 95, 97, 109, 111, 112,
			// 117 and 125. Each later assignment replaces the value set before, so only 125
			// survives for that string, and codes 95, 97, 109, 111, 112 and 117 end up with no
			// key.
			managerID[ProcessInvoker.SelectAssistant(1532)] = 95;
			managerID[ProcessInvoker.SelectAssistant(7161)] = 96;
			// This rewrites the 1532 entry from 95 to 97. The first of these codes is gone as soon
			// as this line runs.
			managerID[ProcessInvoker.SelectAssistant(1532)] = 97;
			managerID[ProcessInvoker.SelectAssistant(1545)] = 98;
			managerID[ProcessInvoker.SelectAssistant(1253)] = 99;
			managerID[ProcessInvoker.SelectAssistant(1574)] = 100;
			managerID[ProcessInvoker.SelectAssistant(1655)] = 101;
			managerID[ProcessInvoker.SelectAssistant(1452)] = 102;
			managerID[ProcessInvoker.SelectAssistant(1465)] = 103;
			managerID[ProcessInvoker.SelectAssistant(1742)] = 104;
			managerID[ProcessInvoker.SelectAssistant(1672)] = 105;
			managerID[ProcessInvoker.SelectAssistant(2766)] = 106;
			managerID[ProcessInvoker.SelectAssistant(1373)] = 107;
			managerID[ProcessInvoker.SelectAssistant(1974)] = 108;
			// Line order matters only where a key repeats, because the last assignment of a string
			// wins. Moving a 1532 or 620 line past its later twin changes which code survives.
			managerID[ProcessInvoker.SelectAssistant(1532)] = 109;
			managerID[ProcessInvoker.SelectAssistant(2879)] = 110;
			managerID[ProcessInvoker.SelectAssistant(1532)] = 111;
			managerID[ProcessInvoker.SelectAssistant(1532)] = 112;
			managerID[ProcessInvoker.SelectAssistant(1017)] = 113;
			managerID[ProcessInvoker.SelectAssistant(522)] = 114;
			managerID[ProcessInvoker.SelectAssistant(1321)] = 115;
			managerID[ProcessInvoker.SelectAssistant(1599)] = 116;
			managerID[ProcessInvoker.SelectAssistant(1532)] = 117;
			managerID[ProcessInvoker.SelectAssistant(1439)] = 118;
			managerID[ProcessInvoker.SelectAssistant(1907)] = 119;
			managerID[ProcessInvoker.SelectAssistant(1763)] = 120;
			managerID[ProcessInvoker.SelectAssistant(2127)] = 121;
			managerID[ProcessInvoker.SelectAssistant(3231)] = 122;
			managerID[ProcessInvoker.SelectAssistant(1400)] = 123;
			managerID[ProcessInvoker.SelectAssistant(2052)] = 124;
			// This is the last use of 1532, so after it the string stays mapped to 125. Only 216
			// distinct arguments appear across the 223 assignments, so the finished table holds at
			// most 216 entries.
			managerID[ProcessInvoker.SelectAssistant(1532)] = 125;
			managerID[ProcessInvoker.SelectAssistant(3344)] = 126;
			managerID[ProcessInvoker.SelectAssistant(2860)] = 127;
			managerID[ProcessInvoker.SelectAssistant(1182)] = 128;
			managerID[ProcessInvoker.SelectAssistant(1203)] = 129;
			managerID[ProcessInvoker.SelectAssistant(1212)] = 130;
			managerID[ProcessInvoker.SelectAssistant(1281)] = 131;
			managerID[ProcessInvoker.SelectAssistant(1246)] = 132;
			managerID[ProcessInvoker.SelectAssistant(2232)] = 133;
			managerID[ProcessInvoker.SelectAssistant(1266)] = 134;
			managerID[ProcessInvoker.SelectAssistant(1817)] = 135;
			managerID[ProcessInvoker.SelectAssistant(2408)] = 136;
			managerID[ProcessInvoker.SelectAssistant(1925)] = 137;
			managerID[ProcessInvoker.SelectAssistant(1346)] = 138;
			managerID[ProcessInvoker.SelectAssistant(2101)] = 139;
			// This is the second use of 620, and it overwrites the 13 set earlier, so a lookup of
			// that string returns 140.
			managerID[ProcessInvoker.SelectAssistant(620)] = 140;
			managerID[ProcessInvoker.SelectAssistant(2325)] = 141;
			managerID[ProcessInvoker.SelectAssistant(1774)] = 142;
			managerID[ProcessInvoker.SelectAssistant(2251)] = 143;
			managerID[ProcessInvoker.SelectAssistant(2168)] = 144;
			managerID[ProcessInvoker.SelectAssistant(2302)] = 145;
			managerID[ProcessInvoker.SelectAssistant(2381)] = 146;
			managerID[ProcessInvoker.SelectAssistant(1731)] = 147;
			managerID[ProcessInvoker.SelectAssistant(2122)] = 148;
			managerID[ProcessInvoker.SelectAssistant(1513)] = 149;
			managerID[ProcessInvoker.SelectAssistant(1484)] = 150;
			managerID[ProcessInvoker.SelectAssistant(1843)] = 151;
			managerID[ProcessInvoker.SelectAssistant(2078)] = 152;
			managerID[ProcessInvoker.SelectAssistant(1979)] = 153;
			managerID[ProcessInvoker.SelectAssistant(1626)] = 154;
			managerID[ProcessInvoker.SelectAssistant(2198)] = 155;
			managerID[ProcessInvoker.SelectAssistant(2153)] = 156;
			managerID[ProcessInvoker.SelectAssistant(2275)] = 157;
			managerID[ProcessInvoker.SelectAssistant(1695)] = 158;
			managerID[ProcessInvoker.SelectAssistant(2482)] = 159;
			managerID[ProcessInvoker.SelectAssistant(2427)] = 160;
			managerID[ProcessInvoker.SelectAssistant(2440)] = 161;
			managerID[ProcessInvoker.SelectAssistant(2506)] = 162;
			managerID[ProcessInvoker.SelectAssistant(2463)] = 163;
			managerID[ProcessInvoker.SelectAssistant(2495)] = 164;
			managerID[ProcessInvoker.SelectAssistant(1920)] = 165;
			managerID[ProcessInvoker.SelectAssistant(2519)] = 166;
			managerID[ProcessInvoker.SelectAssistant(2591)] = 167;
			managerID[ProcessInvoker.SelectAssistant(2536)] = 168;
			managerID[ProcessInvoker.SelectAssistant(2549)] = 169;
			managerID[ProcessInvoker.SelectAssistant(2572)] = 170;
			managerID[ProcessInvoker.SelectAssistant(2659)] = 171;
			managerID[ProcessInvoker.SelectAssistant(2604)] = 172;
			managerID[ProcessInvoker.SelectAssistant(2617)] = 173;
			managerID[ProcessInvoker.SelectAssistant(2640)] = 174;
			managerID[ProcessInvoker.SelectAssistant(2146)] = 175;
			managerID[ProcessInvoker.SelectAssistant(2672)] = 176;
			managerID[ProcessInvoker.SelectAssistant(2740)] = 177;
			managerID[ProcessInvoker.SelectAssistant(2685)] = 178;
			managerID[ProcessInvoker.SelectAssistant(2698)] = 179;
			managerID[ProcessInvoker.SelectAssistant(2753)] = 180;
			managerID[ProcessInvoker.SelectAssistant(2721)] = 181;
			managerID[ProcessInvoker.SelectAssistant(2364)] = 182;
			managerID[ProcessInvoker.SelectAssistant(1961)] = 183;
			managerID[ProcessInvoker.SelectAssistant(2834)] = 184;
			managerID[ProcessInvoker.SelectAssistant(2779)] = 185;
			managerID[ProcessInvoker.SelectAssistant(2792)] = 186;
			managerID[ProcessInvoker.SelectAssistant(2815)] = 187;
			managerID[ProcessInvoker.SelectAssistant(2847)] = 188;
			// Every value from here on is a literal rather than a derived number. Inserting a line
			// means renumbering each later code by hand to keep the codes contiguous.
			managerID[ProcessInvoker.SelectAssistant(2187)] = 189;
			managerID[ProcessInvoker.SelectAssistant(2057)] = 190;
			managerID[ProcessInvoker.SelectAssistant(2947)] = 191;
			managerID[ProcessInvoker.SelectAssistant(2892)] = 192;
			managerID[ProcessInvoker.SelectAssistant(2905)] = 193;
			managerID[ProcessInvoker.SelectAssistant(2971)] = 194;
			managerID[ProcessInvoker.SelectAssistant(2928)] = 195;
			managerID[ProcessInvoker.SelectAssistant(2960)] = 196;
			managerID[ProcessInvoker.SelectAssistant(2004)] = 197;
			managerID[ProcessInvoker.SelectAssistant(2984)] = 198;
			managerID[ProcessInvoker.SelectAssistant(3056)] = 199;
			managerID[ProcessInvoker.SelectAssistant(3001)] = 200;
			managerID[ProcessInvoker.SelectAssistant(3014)] = 201;
			managerID[ProcessInvoker.SelectAssistant(3037)] = 202;
			managerID[ProcessInvoker.SelectAssistant(3124)] = 203;
			managerID[ProcessInvoker.SelectAssistant(3069)] = 204;
			managerID[ProcessInvoker.SelectAssistant(3082)] = 205;
			managerID[ProcessInvoker.SelectAssistant(3105)] = 206;
			managerID[ProcessInvoker.SelectAssistant(2357)] = 207;
			managerID[ProcessInvoker.SelectAssistant(3137)] = 208;
			managerID[ProcessInvoker.SelectAssistant(3205)] = 209;
			managerID[ProcessInvoker.SelectAssistant(3150)] = 210;
			managerID[ProcessInvoker.SelectAssistant(3163)] = 211;
			managerID[ProcessInvoker.SelectAssistant(3218)] = 212;
			managerID[ProcessInvoker.SelectAssistant(3186)] = 213;
			managerID[ProcessInvoker.SelectAssistant(2219)] = 214;
			managerID[ProcessInvoker.SelectAssistant(2039)] = 215;
			managerID[ProcessInvoker.SelectAssistant(3299)] = 216;
			managerID[ProcessInvoker.SelectAssistant(3244)] = 217;
			managerID[ProcessInvoker.SelectAssistant(3257)] = 218;
			managerID[ProcessInvoker.SelectAssistant(3280)] = 219;
			managerID[ProcessInvoker.SelectAssistant(3312)] = 220;
			managerID[ProcessInvoker.SelectAssistant(2264)] = 221;
			// This stores 222, the highest code, so every value in the table lies between 0 and
			// 222 inclusive. The method adds no fallback for absent strings: reading managerID by
			// indexer with a string not stored here throws KeyNotFoundException, whereas
			// TryGetValue returns false.
			managerID[ProcessInvoker.SelectAssistant(3325)] = 222;
		}
	}
}
