/*
 * Spells a decimal amount in Polish words (FullSpell) or English words (FullEnSpell), followed by
 * the cents as NN/100. Both format the absolute value into space-separated three-digit groups and
 * walk them from the lowest. Each group is built from hundreds, tens and units table entries plus
 * a group word, then inserted at the front, so the highest group ends up first. The group-word
 * tables cover four groups, that is, values below one trillion.
 */
using System;
using System.Text;

namespace TORRITIX
{
    public class NumToSpell
    {
        /// <summary>
        /// Indexed directly by a value from 0 to 19. Entry 0 is empty, so a zero part adds no word.
        /// </summary>
        public static string[] NumDictionary1 = new string[] {"", "jeden","dwa","trzy","cztery","pięć","sześć","siedem","osiem","dziewięć","dziesięć","jedenaście", "dwanaście", "trzynaście","czternaście","piętnaście","szesnaście", "siedemnaście", "osiemnaście", "dziewiętnaście"};
        /// <summary>
        /// Indexed by the tens digit. Entries 0 and 1 are empty because 10 to 19 come whole from
        /// NumDictionary1.
        /// </summary>
        public static string[] NumDictionary2 = new string[] { "", "", "dwadzieścia", "trzydzieści", "czterdzieści", "pięćdziesiąt", "sześćdziesiąt", "siedemdziesiąt", "osiemdziesiąt", "dziewięćdziesiąt"};
        public static string[] NumDictionary3 = new string[] { "", "sto", "dwieście", "trzysta", "czterysta", "pięćset", "sześćset", "siedemset", "osiemset", "dziewięćset" };
        /// <summary>
        /// Indexed by group*3 + form: +0 for a lone one, +1 for endings 2 to 4, +2 for all
        /// others; group 0 has no word.
        /// </summary>
        public static string[] MianDictionary = new string[] { "", "", "", "tysiąc", "tysiące", "tysięcy", "milion", "miliony", "milionów", "miliard", "miliardy", "miliardów" };

        public static string[] NumEDictionary1 = new string[] { "", "one", "two", "three", "four", "five", "six", "seven", "eight", "nine", "ten", "eleven", "twelve", "thirteen", "fourteen", "fifteen", "sixteen", "seventeen", "eighteen", "nineteen" };
        public static string[] NumEDictionary2 = new string[] { "", "", "twenty", "thirty", "forty", "fifty", "sixty", "seventy", "eighty", "ninety" };
        public static string[] NumEDictionary3 = new string[] { "", "one hundred", "two hundred", "three hundred", "four hundred", "five hundred", "six hundred", "seven hundred", "eight hundred", "nine hundred" };
        /// <summary>
        /// Every form of a group holds the same word, so the Polish index arithmetic works
        /// unchanged.
        /// </summary>
        public static string[] MianEDictionary = new string[] { "", "", "", "thousand", "thousand", "thousand", "million", "million", "million", "billion", "billion", "billion" };



        public static string FullSpell(decimal value)
        {
            // Literal spaces in the format stay even where no digit fills a #, so small values
            // produce empty leading pieces after the split.
            string diverted_value = Math.Abs(value).ToString("### ### ### ##0.00", System.Globalization.CultureInfo.InvariantCulture);
            string integer_part = diverted_value.Substring(0, diverted_value.IndexOf("."));
            string fraction_part = diverted_value.Substring(diverted_value.IndexOf(".") + 1);
            string[] split_value = integer_part.Split(new Char[] { ' ' });
            string sign_value;
            // The sign comes from the original value, since the digits were taken from its
            // absolute value.
            if (value < 0)
                sign_value = "minus";
            else
                sign_value = "";
            StringBuilder spell_value = new StringBuilder();
            for (int i = 0; i < split_value.Length; i++)
            {
                // Empty pieces from the split and all-zero groups are skipped.
                if (split_value[split_value.Length - 1 - i].Trim('0') != string.Empty)
                {
                    // Worked example: group "234" at i = 1 gives bir = 34, cut to 4; iki = 3 and
                    // uc = 2. Since bir is between 2 and 4, miat = 3 + 1 = 4, producing "dwieście
                    // trzydzieści cztery tysiące". Group "12" at i = 1 keeps bir = 12 with iki = 1
                    // (an empty tens word), reaching miat = 5, "tysięcy". Group "1" at i = 2
                    // leaves miat = 6, "milion".
                    string temp_val = split_value[split_value.Length - 1 - i].PadLeft(3, '0');
                    int bir = Int32.Parse(temp_val.Substring(1, 2));
                    if (bir > 19)
                        bir = Int32.Parse(temp_val.Substring(2, 1));
                    int iki = Int32.Parse(temp_val.Substring(1, 1));
                    int uc = Int32.Parse(temp_val.Substring(0, 1));
                    int miat = i * 3;
                    if (bir > 1 && bir < 5)
                        miat++;
                    else if (bir >= 5 || iki > 0 || uc > 0)
                        miat += 2;
                    // Empty table entries still emit their separating spaces, so the result can
                    // contain runs of spaces.
                    spell_value.Insert(0, string.Format("{0} {1} {2} {3} ", NumDictionary3[uc], NumDictionary2[iki], NumDictionary1[bir], MianDictionary[miat]));
                }
            }
            // The fraction keeps its two formatted digits, so 12.5 ends in "50/100".
            spell_value.AppendFormat(" {0}/100", fraction_part);
            // For non-negative values the empty sign still leaves a leading space.
            return string.Format("{0} {1}", sign_value, spell_value.ToString());
        }
        public static string FullEnSpell(decimal value)
        {
            // As in FullSpell, the invariant culture gives the '.' the split looks for.
            string diverted_value = Math.Abs(value).ToString("### ### ### ##0.00", System.Globalization.CultureInfo.InvariantCulture);
            string integer_part = diverted_value.Substring(0, diverted_value.IndexOf("."));
            string fraction_part = diverted_value.Substring(diverted_value.IndexOf(".") + 1);
            string[] split_value = integer_part.Split(new Char[] { ' ' });
            string sign_value;
            if (value < 0)
                sign_value = "minus";
            else
                sign_value = "";
            StringBuilder spell_value = new StringBuilder();
            for (int i = 0; i < split_value.Length; i++)
            {
                if (split_value[split_value.Length - 1 - i].Trim('0') != string.Empty)
                {
                    string temp_val = split_value[split_value.Length - 1 - i].PadLeft(3, '0');
                    int bir = Int32.Parse(temp_val.Substring(1, 2));
                    if (bir > 19)
                        bir = Int32.Parse(temp_val.Substring(2, 1));
                    int iki = Int32.Parse(temp_val.Substring(1, 1));
                    int uc = Int32.Parse(temp_val.Substring(0, 1));
                    int miat = i * 3;
                    if (bir > 1 && bir < 5)
                        miat++;
                    else if (bir >= 5 || iki > 0 || uc > 0)
                        miat += 2;
                    // English groups get no "and" and no hyphen, so 21 is spelled "twenty one".
                    spell_value.Insert(0, string.Format(" {0} {1} {2} {3} ", NumEDictionary3[uc], NumEDictionary2[iki], NumEDictionary1[bir], MianEDictionary[miat]));
                }
            }
            // Unlike FullSpell, the sign is inserted without a separating space, so a non-negative
            // value adds nothing at the front.
            spell_value.Insert(0, sign_value);
            spell_value.AppendFormat(" {0}/100", fraction_part);

            return spell_value.ToString();
        }
        
    }
}
