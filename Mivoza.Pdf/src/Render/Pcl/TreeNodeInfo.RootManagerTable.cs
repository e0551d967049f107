/*
 * Fills a static table that maps string keys to integer codes, where each key is the string
 * returned by ProcessInvoker.SelectAssistant for an integer argument. BuildRootManager creates a
 * new Dictionary, stores it in the rootManager field shared across the TreeNodeInfo partial class,
 * and then makes one indexer assignment per entry. The field holds the complete table only once
 * the method has returned. Most codes are assigned from two SelectAssistant calls and some from
 * one, and the codes run from 0 to 94 and then from 129 to 222. The indexer replaces a value
 * rather than rejecting an existing key, so for any repeated key the last assignment decides its
 * code.
 */
using System.Collections.Generic;

namespace Mivoza.Pdf.Render.Pcl
{
    internal partial class TreeNodeInfo : EditorTable
    {

		/// <summary>
		/// Builds the name-to-code lookup table.
		/// </summary>
		private static void BuildRootManager()
		{
			// A new Dictionary is created on every call and written to the shared static field, so
			// calling the method again discards the previous table and reruns every assignment
			// below. The dictionary uses the default string comparer, which matches keys ordinally
			// and case-sensitively. A null key returned by SelectAssistant would make the indexer
			// throw ArgumentNullException.
			rootManager = new Dictionary<string, int>();
			// The integer passed to SelectAssistant only selects the key string; the stored code
			// is the integer on the right. For example, the key returned for 413 maps to 0.
			// Assigning through the indexer adds a new key or overwrites an existing one, and
			// unlike Add it never throws on a repeat.
			rootManager[ProcessInvoker.SelectAssistant(413)] = 0;
			rootManager[ProcessInvoker.SelectAssistant(424)] = 1;
			// Two different arguments can map to the same code, as 7170 and 437 both do to 2, so
			// two distinct keys look up one code. A code with a single assignment, such as 3
			// below, can be reached through only that one key.
			rootManager[ProcessInvoker.SelectAssistant(7170)] = 2;
			rootManager[ProcessInvoker.SelectAssistant(437)] = 2;
			rootManager[ProcessInvoker.SelectAssistant(454)] = 3;
			rootManager[ProcessInvoker.SelectAssistant(7189)] = 4;
			rootManager[ProcessInvoker.SelectAssistant(475)] = 4;
			rootManager[ProcessInvoker.SelectAssistant(488)] = 5;
			rootManager[ProcessInvoker.SelectAssistant(503)] = 6;
			rootManager[ProcessInvoker.SelectAssistant(7212)] = 7;
			rootManager[ProcessInvoker.SelectAssistant(1298)] = 7;
			rootManager[ProcessInvoker.SelectAssistant(543)] = 8;
			rootManager[ProcessInvoker.SelectAssistant(562)] = 9;
			rootManager[ProcessInvoker.SelectAssistant(7229)] = 10;
			rootManager[ProcessInvoker.SelectAssistant(583)] = 10;
			rootManager[ProcessInvoker.SelectAssistant(600)] = 11;
			rootManager[ProcessInvoker.SelectAssistant(609)] = 12;
			rootManager[ProcessInvoker.SelectAssistant(2346)] = 13;
			// Code 13 gets keys from 2346 and 620, but 620 is used again later for code 141. If
			// both calls return the same string, the key from 620 does not keep this value, and
			// only the key from 2346 still yields 13.
			rootManager[ProcessInvoker.SelectAssistant(620)] = 13;
			rootManager[ProcessInvoker.SelectAssistant(633)] = 14;
			rootManager[ProcessInvoker.SelectAssistant(646)] = 15;
			// Codes 16 through 31 each get one key, assigned in rising order. Lookups by key do
			// not depend on the order of insertion, so the order of these lines matters only where
			// a key repeats.
			rootManager[ProcessInvoker.SelectAssistant(657)] = 16;
			rootManager[ProcessInvoker.SelectAssistant(666)] = 17;
			rootManager[ProcessInvoker.SelectAssistant(673)] = 18;
			rootManager[ProcessInvoker.SelectAssistant(680)] = 19;
			rootManager[ProcessInvoker.SelectAssistant(691)] = 20;
			rootManager[ProcessInvoker.SelectAssistant(700)] = 21;
			rootManager[ProcessInvoker.SelectAssistant(709)] = 22;
			rootManager[ProcessInvoker.SelectAssistant(716)] = 23;
			rootManager[ProcessInvoker.SelectAssistant(727)] = 24;
			rootManager[ProcessInvoker.SelectAssistant(738)] = 25;
			rootManager[ProcessInvoker.SelectAssistant(747)] = 26;
			rootManager[ProcessInvoker.SelectAssistant(758)] = 27;
			rootManager[ProcessInvoker.SelectAssistant(777)] = 28;
			rootManager[ProcessInvoker.SelectAssistant(786)] = 29;
			rootManager[ProcessInvoker.SelectAssistant(797)] = 30;
			rootManager[ProcessInvoker.SelectAssistant(812)] = 31;
			// Codes 32 through 58 are each assigned twice, first from an argument in the 7000s and
			// then from a smaller one. Both keys return the same code, so looking up either one
			// gives the same result.
			rootManager[ProcessInvoker.SelectAssistant(7254)] = 32;
			rootManager[ProcessInvoker.SelectAssistant(829)] = 32;
			rootManager[ProcessInvoker.SelectAssistant(7273)] = 33;
			rootManager[ProcessInvoker.SelectAssistant(834)] = 33;
			rootManager[ProcessInvoker.SelectAssistant(7284)] = 34;
			rootManager[ProcessInvoker.SelectAssistant(837)] = 34;
			rootManager[ProcessInvoker.SelectAssistant(7293)] = 35;
			rootManager[ProcessInvoker.SelectAssistant(840)] = 35;
			rootManager[ProcessInvoker.SelectAssistant(7300)] = 36;
			rootManager[ProcessInvoker.SelectAssistant(843)] = 36;
			rootManager[ProcessInvoker.SelectAssistant(7311)] = 37;
			rootManager[ProcessInvoker.SelectAssistant(846)] = 37;
			rootManager[ProcessInvoker.SelectAssistant(7326)] = 38;
			rootManager[ProcessInvoker.SelectAssistant(849)] = 38;
			rootManager[ProcessInvoker.SelectAssistant(7333)] = 39;
			rootManager[ProcessInvoker.SelectAssistant(852)] = 39;
			rootManager[ProcessInvoker.SelectAssistant(7344)] = 40;
			rootManager[ProcessInvoker.SelectAssistant(23)] = 40;
			rootManager[ProcessInvoker.SelectAssistant(7351)] = 41;
			rootManager[ProcessInvoker.SelectAssistant(855)] = 41;
			rootManager[ProcessInvoker.SelectAssistant(7360)] = 42;
			rootManager[ProcessInvoker.SelectAssistant(858)] = 42;
			rootManager[ProcessInvoker.SelectAssistant(7373)] = 43;
			rootManager[ProcessInvoker.SelectAssistant(861)] = 43;
			rootManager[ProcessInvoker.SelectAssistant(7384)] = 44;
			rootManager[ProcessInvoker.SelectAssistant(864)] = 44;
			rootManager[ProcessInvoker.SelectAssistant(7397)] = 45;
			rootManager[ProcessInvoker.SelectAssistant(867)] = 45;
			rootManager[ProcessInvoker.SelectAssistant(7402)] = 46;
			rootManager[ProcessInvoker.SelectAssistant(870)] = 46;
			rootManager[ProcessInvoker.SelectAssistant(7407)] = 47;
			rootManager[ProcessInvoker.SelectAssistant(873)] = 47;
			rootManager[ProcessInvoker.SelectAssistant(7422)] = 48;
			rootManager[ProcessInvoker.SelectAssistant(876)] = 48;
			rootManager[ProcessInvoker.SelectAssistant(7427)] = 49;
			rootManager[ProcessInvoker.SelectAssistant(879)] = 49;
			rootManager[ProcessInvoker.SelectAssistant(7438)] = 50;
			rootManager[ProcessInvoker.SelectAssistant(882)] = 50;
			rootManager[ProcessInvoker.SelectAssistant(7445)] = 51;
			rootManager[ProcessInvoker.SelectAssistant(885)] = 51;
			rootManager[ProcessInvoker.SelectAssistant(7456)] = 52;
			rootManager[ProcessInvoker.SelectAssistant(888)] = 52;
			rootManager[ProcessInvoker.SelectAssistant(7463)] = 53;
			rootManager[ProcessInvoker.SelectAssistant(891)] = 53;
			rootManager[ProcessInvoker.SelectAssistant(7478)] = 54;
			rootManager[ProcessInvoker.SelectAssistant(20)] = 54;
			rootManager[ProcessInvoker.SelectAssistant(7491)] = 55;
			rootManager[ProcessInvoker.SelectAssistant(894)] = 55;
			rootManager[ProcessInvoker.SelectAssistant(7502)] = 56;
			rootManager[ProcessInvoker.SelectAssistant(897)] = 56;
			rootManager[ProcessInvoker.SelectAssistant(7507)] = 57;
			rootManager[ProcessInvoker.SelectAssistant(900)] = 57;
			rootManager[ProcessInvoker.SelectAssistant(7514)] = 58;
			rootManager[ProcessInvoker.SelectAssistant(903)] = 58;
			// Code 59 has only one key, and so do 61 and 63 below. A maintainer adding entries
			// therefore cannot assume that every code has two keys.
			rootManager[ProcessInvoker.SelectAssistant(906)] = 59;
			rootManager[ProcessInvoker.SelectAssistant(7523)] = 60;
			rootManager[ProcessInvoker.SelectAssistant(929)] = 60;
			rootManager[ProcessInvoker.SelectAssistant(948)] = 61;
			rootManager[ProcessInvoker.SelectAssistant(7542)] = 62;
			rootManager[ProcessInvoker.SelectAssistant(973)] = 62;
			rootManager[ProcessInvoker.SelectAssistant(996)] = 63;
			rootManager[ProcessInvoker.SelectAssistant(7569)] = 64;
			rootManager[ProcessInvoker.SelectAssistant(1720)] = 64;
			rootManager[ProcessInvoker.SelectAssistant(7588)] = 65;
			rootManager[ProcessInvoker.SelectAssistant(1036)] = 65;
			rootManager[ProcessInvoker.SelectAssistant(7599)] = 66;
			rootManager[ProcessInvoker.SelectAssistant(1039)] = 66;
			rootManager[ProcessInvoker.SelectAssistant(7608)] = 67;
			rootManager[ProcessInvoker.SelectAssistant(1042)] = 67;
			rootManager[ProcessInvoker.SelectAssistant(7615)] = 68;
			rootManager[ProcessInvoker.SelectAssistant(1045)] = 68;
			rootManager[ProcessInvoker.SelectAssistant(7626)] = 69;
			rootManager[ProcessInvoker.SelectAssistant(1048)] = 69;
			rootManager[ProcessInvoker.SelectAssistant(7641)] = 70;
			rootManager[ProcessInvoker.SelectAssistant(1051)] = 70;
			rootManager[ProcessInvoker.SelectAssistant(7648)] = 71;
			rootManager[ProcessInvoker.SelectAssistant(1054)] = 71;
			rootManager[ProcessInvoker.SelectAssistant(7659)] = 72;
			rootManager[ProcessInvoker.SelectAssistant(1057)] = 72;
			rootManager[ProcessInvoker.SelectAssistant(7666)] = 73;
			rootManager[ProcessInvoker.SelectAssistant(1060)] = 73;
			rootManager[ProcessInvoker.SelectAssistant(7675)] = 74;
			rootManager[ProcessInvoker.SelectAssistant(1063)] = 74;
			rootManager[ProcessInvoker.SelectAssistant(7684)] = 75;
			rootManager[ProcessInvoker.SelectAssistant(1066)] = 75;
			rootManager[ProcessInvoker.SelectAssistant(7695)] = 76;
			rootManager[ProcessInvoker.SelectAssistant(1069)] = 76;
			// The argument 2122 supplies a key for 77 here and is passed again later for 149. If
			// SelectAssistant returns equal strings for equal arguments, that later assignment
			// overwrites this one, and the key ends up mapping to 149. Code 77 then stays
			// reachable only through the key from 1072.
			rootManager[ProcessInvoker.SelectAssistant(2122)] = 77;
			rootManager[ProcessInvoker.SelectAssistant(1072)] = 77;
			rootManager[ProcessInvoker.SelectAssistant(7708)] = 78;
			rootManager[ProcessInvoker.SelectAssistant(1075)] = 78;
			rootManager[ProcessInvoker.SelectAssistant(7713)] = 79;
			rootManager[ProcessInvoker.SelectAssistant(1078)] = 79;
			rootManager[ProcessInvoker.SelectAssistant(7728)] = 80;
			rootManager[ProcessInvoker.SelectAssistant(1081)] = 80;
			rootManager[ProcessInvoker.SelectAssistant(7733)] = 81;
			rootManager[ProcessInvoker.SelectAssistant(1084)] = 81;
			rootManager[ProcessInvoker.SelectAssistant(7744)] = 82;
			rootManager[ProcessInvoker.SelectAssistant(1087)] = 82;
			rootManager[ProcessInvoker.SelectAssistant(7751)] = 83;
			rootManager[ProcessInvoker.SelectAssistant(1090)] = 83;
			rootManager[ProcessInvoker.SelectAssistant(7762)] = 84;
			rootManager[ProcessInvoker.SelectAssistant(1093)] = 84;
			rootManager[ProcessInvoker.SelectAssistant(7769)] = 85;
			rootManager[ProcessInvoker.SelectAssistant(1096)] = 85;
			rootManager[ProcessInvoker.SelectAssistant(7784)] = 86;
			rootManager[ProcessInvoker.SelectAssistant(1099)] = 86;
			rootManager[ProcessInvoker.SelectAssistant(7797)] = 87;
			rootManager[ProcessInvoker.SelectAssistant(1102)] = 87;
			rootManager[ProcessInvoker.SelectAssistant(7808)] = 88;
			rootManager[ProcessInvoker.SelectAssistant(1105)] = 88;
			rootManager[ProcessInvoker.SelectAssistant(7813)] = 89;
			rootManager[ProcessInvoker.SelectAssistant(1108)] = 89;
			rootManager[ProcessInvoker.SelectAssistant(7820)] = 90;
			rootManager[ProcessInvoker.SelectAssistant(1111)] = 90;
			// Codes 91 through 93 have one key each. Code 94, just below, has two and is the
			// highest code in the first block.
			rootManager[ProcessInvoker.SelectAssistant(1114)] = 91;
			rootManager[ProcessInvoker.SelectAssistant(1133)] = 92;
			rootManager[ProcessInvoker.SelectAssistant(1140)] = 93;
			rootManager[ProcessInvoker.SelectAssistant(7829)] = 94;
			rootManager[ProcessInvoker.SelectAssistant(1161)] = 94;
			// The codes jump from 94 to 129 here. No assignment in this method stores a value from
			// 95 through 128, so no lookup in this table can yield a code in that range.
			rootManager[ProcessInvoker.SelectAssistant(7844)] = 129;
			rootManager[ProcessInvoker.SelectAssistant(1182)] = 129;
			rootManager[ProcessInvoker.SelectAssistant(7861)] = 130;
			rootManager[ProcessInvoker.SelectAssistant(1203)] = 130;
			rootManager[ProcessInvoker.SelectAssistant(7874)] = 131;
			rootManager[ProcessInvoker.SelectAssistant(1212)] = 131;
			rootManager[ProcessInvoker.SelectAssistant(1229)] = 132;
			rootManager[ProcessInvoker.SelectAssistant(1281)] = 132;
			rootManager[ProcessInvoker.SelectAssistant(7893)] = 133;
			rootManager[ProcessInvoker.SelectAssistant(1246)] = 133;
			rootManager[ProcessInvoker.SelectAssistant(1253)] = 134;
			rootManager[ProcessInvoker.SelectAssistant(2232)] = 134;
			rootManager[ProcessInvoker.SelectAssistant(7910)] = 135;
			rootManager[ProcessInvoker.SelectAssistant(1266)] = 135;
			rootManager[ProcessInvoker.SelectAssistant(7919)] = 136;
			rootManager[ProcessInvoker.SelectAssistant(1817)] = 136;
			rootManager[ProcessInvoker.SelectAssistant(7934)] = 137;
			rootManager[ProcessInvoker.SelectAssistant(2408)] = 137;
			rootManager[ProcessInvoker.SelectAssistant(7945)] = 138;
			rootManager[ProcessInvoker.SelectAssistant(1925)] = 138;
			rootManager[ProcessInvoker.SelectAssistant(7956)] = 139;
			rootManager[ProcessInvoker.SelectAssistant(1346)] = 139;
			rootManager[ProcessInvoker.SelectAssistant(7975)] = 140;
			rootManager[ProcessInvoker.SelectAssistant(2101)] = 140;
			rootManager[ProcessInvoker.SelectAssistant(7994)] = 141;
			// The argument 620 was already used for code 13. Under the same condition on
			// SelectAssistant, this assignment replaces that entry, so the key from 620 maps to
			// 141.
			rootManager[ProcessInvoker.SelectAssistant(620)] = 141;
			rootManager[ProcessInvoker.SelectAssistant(8009)] = 142;
			rootManager[ProcessInvoker.SelectAssistant(2325)] = 142;
			rootManager[ProcessInvoker.SelectAssistant(8030)] = 143;
			rootManager[ProcessInvoker.SelectAssistant(1774)] = 143;
			// Codes 144 and 145 each have a single key, unlike most codes in this second block,
			// which pair a higher argument with a lower one.
			rootManager[ProcessInvoker.SelectAssistant(2251)] = 144;
			rootManager[ProcessInvoker.SelectAssistant(2168)] = 145;
			rootManager[ProcessInvoker.SelectAssistant(8049)] = 146;
			rootManager[ProcessInvoker.SelectAssistant(2302)] = 146;
			rootManager[ProcessInvoker.SelectAssistant(8062)] = 147;
			rootManager[ProcessInvoker.SelectAssistant(2381)] = 147;
			// The argument 2364 is used here for 148 and again further down for 183. When both
			// calls yield the same key, the later indexer assignment wins, leaving code 148 with
			// only the key from 1731.
			rootManager[ProcessInvoker.SelectAssistant(2364)] = 148;
			rootManager[ProcessInvoker.SelectAssistant(1731)] = 148;
			rootManager[ProcessInvoker.SelectAssistant(8087)] = 149;
			// This is the second use of 2122. It runs after the assignment for 77, so 149 is the
			// value that key keeps.
			rootManager[ProcessInvoker.SelectAssistant(2122)] = 149;
			rootManager[ProcessInvoker.SelectAssistant(8112)] = 150;
			rootManager[ProcessInvoker.SelectAssistant(1513)] = 150;
			rootManager[ProcessInvoker.SelectAssistant(1532)] = 151;
			rootManager[ProcessInvoker.SelectAssistant(1484)] = 151;
			rootManager[ProcessInvoker.SelectAssistant(2219)] = 152;
			rootManager[ProcessInvoker.SelectAssistant(1843)] = 152;
			rootManager[ProcessInvoker.SelectAssistant(8135)] = 153;
			rootManager[ProcessInvoker.SelectAssistant(2078)] = 153;
			rootManager[ProcessInvoker.SelectAssistant(8152)] = 154;
			rootManager[ProcessInvoker.SelectAssistant(1979)] = 154;
			rootManager[ProcessInvoker.SelectAssistant(8175)] = 155;
			rootManager[ProcessInvoker.SelectAssistant(1626)] = 155;
			rootManager[ProcessInvoker.SelectAssistant(1655)] = 156;
			rootManager[ProcessInvoker.SelectAssistant(2198)] = 156;
			rootManager[ProcessInvoker.SelectAssistant(8198)] = 157;
			rootManager[ProcessInvoker.SelectAssistant(2153)] = 157;
			rootManager[ProcessInvoker.SelectAssistant(8221)] = 158;
			rootManager[ProcessInvoker.SelectAssistant(2275)] = 158;
			rootManager[ProcessInvoker.SelectAssistant(8246)] = 159;
			rootManager[ProcessInvoker.SelectAssistant(1695)] = 159;
			rootManager[ProcessInvoker.SelectAssistant(8275)] = 160;
			rootManager[ProcessInvoker.SelectAssistant(2482)] = 160;
			rootManager[ProcessInvoker.SelectAssistant(8286)] = 161;
			rootManager[ProcessInvoker.SelectAssistant(2427)] = 161;
			rootManager[ProcessInvoker.SelectAssistant(8303)] = 162;
			rootManager[ProcessInvoker.SelectAssistant(2440)] = 162;
			rootManager[ProcessInvoker.SelectAssistant(8320)] = 163;
			rootManager[ProcessInvoker.SelectAssistant(2506)] = 163;
			rootManager[ProcessInvoker.SelectAssistant(8343)] = 164;
			rootManager[ProcessInvoker.SelectAssistant(2463)] = 164;
			rootManager[ProcessInvoker.SelectAssistant(8372)] = 165;
			rootManager[ProcessInvoker.SelectAssistant(2495)] = 165;
			rootManager[ProcessInvoker.SelectAssistant(8393)] = 166;
			rootManager[ProcessInvoker.SelectAssistant(1920)] = 166;
			rootManager[ProcessInvoker.SelectAssistant(8410)] = 167;
			rootManager[ProcessInvoker.SelectAssistant(2519)] = 167;
			rootManager[ProcessInvoker.SelectAssistant(8435)] = 168;
			rootManager[ProcessInvoker.SelectAssistant(2591)] = 168;
			rootManager[ProcessInvoker.SelectAssistant(8446)] = 169;
			rootManager[ProcessInvoker.SelectAssistant(2536)] = 169;
			rootManager[ProcessInvoker.SelectAssistant(8475)] = 170;
			rootManager[ProcessInvoker.SelectAssistant(2549)] = 170;
			rootManager[ProcessInvoker.SelectAssistant(8504)] = 171;
			rootManager[ProcessInvoker.SelectAssistant(2572)] = 171;
			rootManager[ProcessInvoker.SelectAssistant(8523)] = 172;
			rootManager[ProcessInvoker.SelectAssistant(2659)] = 172;
			rootManager[ProcessInvoker.SelectAssistant(8548)] = 173;
			rootManager[ProcessInvoker.SelectAssistant(2604)] = 173;
			rootManager[ProcessInvoker.SelectAssistant(8573)] = 174;
			rootManager[ProcessInvoker.SelectAssistant(2617)] = 174;
			rootManager[ProcessInvoker.SelectAssistant(8588)] = 175;
			rootManager[ProcessInvoker.SelectAssistant(2640)] = 175;
			rootManager[ProcessInvoker.SelectAssistant(8609)] = 176;
			rootManager[ProcessInvoker.SelectAssistant(2146)] = 176;
			rootManager[ProcessInvoker.SelectAssistant(8620)] = 177;
			rootManager[ProcessInvoker.SelectAssistant(2672)] = 177;
			rootManager[ProcessInvoker.SelectAssistant(8637)] = 178;
			rootManager[ProcessInvoker.SelectAssistant(2740)] = 178;
			rootManager[ProcessInvoker.SelectAssistant(8664)] = 179;
			rootManager[ProcessInvoker.SelectAssistant(2685)] = 179;
			rootManager[ProcessInvoker.SelectAssistant(8693)] = 180;
			rootManager[ProcessInvoker.SelectAssistant(2698)] = 180;
			rootManager[ProcessInvoker.SelectAssistant(8722)] = 181;
			rootManager[ProcessInvoker.SelectAssistant(2753)] = 181;
			rootManager[ProcessInvoker.SelectAssistant(8737)] = 182;
			rootManager[ProcessInvoker.SelectAssistant(2721)] = 182;
			rootManager[ProcessInvoker.SelectAssistant(8752)] = 183;
			// This is the second use of 2364: its key now maps to 183, replacing the 148 set
			// earlier.
			rootManager[ProcessInvoker.SelectAssistant(2364)] = 183;
			// The argument 2101 was assigned to 140 earlier and is now assigned to 184. The key
			// therefore keeps 184, and code 140 is reachable only through the key from 7975.
			rootManager[ProcessInvoker.SelectAssistant(2101)] = 184;
			rootManager[ProcessInvoker.SelectAssistant(1961)] = 184;
			rootManager[ProcessInvoker.SelectAssistant(8767)] = 185;
			rootManager[ProcessInvoker.SelectAssistant(2834)] = 185;
			rootManager[ProcessInvoker.SelectAssistant(8788)] = 186;
			rootManager[ProcessInvoker.SelectAssistant(2779)] = 186;
			rootManager[ProcessInvoker.SelectAssistant(8807)] = 187;
			rootManager[ProcessInvoker.SelectAssistant(2792)] = 187;
			rootManager[ProcessInvoker.SelectAssistant(8832)] = 188;
			rootManager[ProcessInvoker.SelectAssistant(2815)] = 188;
			rootManager[ProcessInvoker.SelectAssistant(8857)] = 189;
			rootManager[ProcessInvoker.SelectAssistant(2847)] = 189;
			rootManager[ProcessInvoker.SelectAssistant(8878)] = 190;
			rootManager[ProcessInvoker.SelectAssistant(2187)] = 190;
			rootManager[ProcessInvoker.SelectAssistant(8905)] = 191;
			rootManager[ProcessInvoker.SelectAssistant(2057)] = 191;
			rootManager[ProcessInvoker.SelectAssistant(8930)] = 192;
			rootManager[ProcessInvoker.SelectAssistant(2947)] = 192;
			rootManager[ProcessInvoker.SelectAssistant(8945)] = 193;
			rootManager[ProcessInvoker.SelectAssistant(2892)] = 193;
			rootManager[ProcessInvoker.SelectAssistant(8964)] = 194;
			rootManager[ProcessInvoker.SelectAssistant(2905)] = 194;
			rootManager[ProcessInvoker.SelectAssistant(8989)] = 195;
			rootManager[ProcessInvoker.SelectAssistant(2971)] = 195;
			rootManager[ProcessInvoker.SelectAssistant(9016)] = 196;
			rootManager[ProcessInvoker.SelectAssistant(2928)] = 196;
			rootManager[ProcessInvoker.SelectAssistant(9043)] = 197;
			rootManager[ProcessInvoker.SelectAssistant(2960)] = 197;
			rootManager[ProcessInvoker.SelectAssistant(9062)] = 198;
			rootManager[ProcessInvoker.SelectAssistant(2004)] = 198;
			rootManager[ProcessInvoker.SelectAssistant(9085)] = 199;
			rootManager[ProcessInvoker.SelectAssistant(2984)] = 199;
			rootManager[ProcessInvoker.SelectAssistant(9108)] = 200;
			rootManager[ProcessInvoker.SelectAssistant(3056)] = 200;
			rootManager[ProcessInvoker.SelectAssistant(9131)] = 201;
			rootManager[ProcessInvoker.SelectAssistant(3001)] = 201;
			rootManager[ProcessInvoker.SelectAssistant(9158)] = 202;
			rootManager[ProcessInvoker.SelectAssistant(3014)] = 202;
			rootManager[ProcessInvoker.SelectAssistant(9185)] = 203;
			rootManager[ProcessInvoker.SelectAssistant(3037)] = 203;
			rootManager[ProcessInvoker.SelectAssistant(9212)] = 204;
			rootManager[ProcessInvoker.SelectAssistant(3124)] = 204;
			rootManager[ProcessInvoker.SelectAssistant(9235)] = 205;
			rootManager[ProcessInvoker.SelectAssistant(3069)] = 205;
			rootManager[ProcessInvoker.SelectAssistant(9260)] = 206;
			rootManager[ProcessInvoker.SelectAssistant(3082)] = 206;
			rootManager[ProcessInvoker.SelectAssistant(9283)] = 207;
			rootManager[ProcessInvoker.SelectAssistant(3105)] = 207;
			// Code 208 has a single key, the only code from 146 to 222 assigned just once.
			rootManager[ProcessInvoker.SelectAssistant(2357)] = 208;
			rootManager[ProcessInvoker.SelectAssistant(9298)] = 209;
			rootManager[ProcessInvoker.SelectAssistant(3137)] = 209;
			rootManager[ProcessInvoker.SelectAssistant(9319)] = 210;
			rootManager[ProcessInvoker.SelectAssistant(3205)] = 210;
			rootManager[ProcessInvoker.SelectAssistant(9336)] = 211;
			rootManager[ProcessInvoker.SelectAssistant(3150)] = 211;
			rootManager[ProcessInvoker.SelectAssistant(9357)] = 212;
			rootManager[ProcessInvoker.SelectAssistant(3163)] = 212;
			rootManager[ProcessInvoker.SelectAssistant(9378)] = 213;
			rootManager[ProcessInvoker.SelectAssistant(3218)] = 213;
			rootManager[ProcessInvoker.SelectAssistant(9399)] = 214;
			rootManager[ProcessInvoker.SelectAssistant(3186)] = 214;
			rootManager[ProcessInvoker.SelectAssistant(9424)] = 215;
			// The argument 2219 first supplied a key for 152; this later assignment moves that key
			// to 215. Code 152 is left with only the key from 1843.
			rootManager[ProcessInvoker.SelectAssistant(2219)] = 215;
			rootManager[ProcessInvoker.SelectAssistant(9449)] = 216;
			rootManager[ProcessInvoker.SelectAssistant(2039)] = 216;
			rootManager[ProcessInvoker.SelectAssistant(9474)] = 217;
			rootManager[ProcessInvoker.SelectAssistant(3299)] = 217;
			rootManager[ProcessInvoker.SelectAssistant(9503)] = 218;
			rootManager[ProcessInvoker.SelectAssistant(3244)] = 218;
			rootManager[ProcessInvoker.SelectAssistant(9532)] = 219;
			rootManager[ProcessInvoker.SelectAssistant(3257)] = 219;
			rootManager[ProcessInvoker.SelectAssistant(9561)] = 220;
			rootManager[ProcessInvoker.SelectAssistant(3280)] = 220;
			rootManager[ProcessInvoker.SelectAssistant(9586)] = 221;
			rootManager[ProcessInvoker.SelectAssistant(3312)] = 221;
			// Code 222 is the last and highest code assigned. After this pair the method returns,
			// and rootManager holds the finished table with no code above 222.
			rootManager[ProcessInvoker.SelectAssistant(9613)] = 222;
			rootManager[ProcessInvoker.SelectAssistant(2264)] = 222;
		}
    }
}
