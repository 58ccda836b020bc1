/*
 * Converts loose option values into typed ones and works out date ranges for the connector. It
 * covers nullable date and number parsing, letter column labels to numbers and back, reading
 * string, list, bool and int values from an options dictionary, resolving relative start and end
 * keywords against today, rebuilding a range from a count and unit, and URL and Base64 text
 * coding. The option readers feed the date helpers: the dictionary overloads of
 * AffectTodayIfEmpty, AffectTodayIfEmptyEnd and MoveDateRange read their inputs through GetOption
 * and pass them to the string overloads, which hold the logic. Every method here is static and
 * keeps no state.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace PririTia.belveVia
{
    internal partial class Connector {

        /// <summary>
        /// Null stays null instead of becoming an empty string, so callers can still tell a missing
        /// value from an empty one.
        /// </summary>
        internal static string ToString(object o) {
            if (o == null) return null;
            return o.ToString();
        }

        /// <summary>
        /// A boxed DateTime is returned unchanged. Anything else is turned into text and read by
        /// DateTime.TryParse under the current culture, so the same text can give different dates
        /// on machines with different settings. Unreadable input gives null rather than an
        /// exception.
        /// </summary>
        internal static DateTime? ToDateTime(object o) {
            if (o == null) return null;
            if (o.GetType() == typeof(DateTime)) return (DateTime)o;
            if (DateTime.TryParse(o.ToString(), out DateTime dt)) return dt;
            return null;
        }

        /// <summary>
        /// The text must match format exactly and is read with the invariant culture, so with
        /// "yyyy-MM-dd" a value with a one-digit month fails and gives null.
        /// </summary>
        internal static DateTime? ToDateTime(string s, string format) {
            if (s == null) return null;
            if (DateTime.TryParseExact(s, format, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime dt)) return dt;
            return null;
        }

        /// <summary>
        /// Only an exact double or decimal skips the text path. An int, float or long is turned
        /// into text and parsed with the current culture, which still works for plain digits. Null
        /// and unparsable values give null.
        /// </summary>
        internal static double? ToDouble(object o) {
            if (o == null) return null;
            if (o.GetType() == typeof(double)) return (double)o;
            if (o.GetType() == typeof(decimal)) return Convert.ToDouble(o);
            if (double.TryParse(o.ToString(), out double d)) return d;
            return null;
        }

        /// <summary>
        /// Uses the current culture and the default number styles, so thousands separators and an
        /// exponent are accepted but a currency sign is not.
        /// </summary>
        internal static double? ToDouble(string s) {
            if (s == null) return null;
            if (double.TryParse(s, out double d)) return d;
            return null;
        }

        /// <summary>
        /// NumberStyles.Any lets the text carry a currency symbol, thousands separators,
        /// parentheses for negatives and an exponent, all read through the given format info.
        /// </summary>
        internal static double? ToDouble(string s, NumberFormatInfo nf) {
            if (s == null) return null;
            if (double.TryParse(s, NumberStyles.Any, nf, out double d)) return d;
            return null;
        }

        /// <summary>
        /// Zero-based form of the column number: "A" gives 0 and "AB" gives 27. A label longer than
        /// three letters makes the number 0, so the index comes out as -1.
        /// </summary>
        internal static int ColumnLettersToIndex(string letters) {
            return ColumnLettersToNumber(letters) - 1;
        }

        /// <summary>
        /// Reads the label as base 26 with digits 1 to 26 and no zero digit: each letter adds its
        /// alphabet position times 26 to the power of its distance from the right end. "AB" gives 1
        /// × 26 + 2 = 28, and "ZZ" gives 26 × 26 + 26 = 702. Labels longer than three letters
        /// return 0. The length check runs after ToUpper, so a null label throws instead of
        /// returning 0.
        /// </summary>
        internal static int ColumnLettersToNumber(string letters) {
            int colnum = 0;
            string upper = letters.ToUpper();
            if (letters.Length > 3) return 0;
            for (int i = upper.Length - 1; i >= 0; i--)
            {
                char c = upper[i];
                // Subtracting 64 makes 'A' (65) count 1 and 'Z' (90) count 26.
                int digit = c - 64;
                colnum += digit * (int)(Math.Pow(26, upper.Length - (i + 1)));
            }
            return colnum;
        }

        /// <summary>
        /// Zero-based counterpart of NumberToLetters: index 0 gives "A" and 27 gives "AB".
        /// </summary>
        internal static string IndexToLetters(int index) {
            return NumberToLetters(index + 1);
        }

        /// <summary>
        /// Inverse of ColumnLettersToNumber. Zero or a negative number gives an empty string,
        /// because the loop never runs.
        /// </summary>
        internal static string NumberToLetters(int columnNumber) {
            string letter = string.Empty;
            decimal number = (decimal)columnNumber;
            while (number > 0)
            {
                // Subtracting 1 before the remainder makes 26 map to 'Z' instead of wrapping to a
                // zero digit. For 28: 27 % 26 = 1 gives 'B', then number becomes (28 - 2) / 26 =
                // 1, which gives 'A', so the result is "AB". For 26: the remainder 25 gives 'Z'
                // and number becomes 0.
                decimal modulo = (number - 1) % 26;
                char c = (char)(modulo + 65);
                letter = c + letter;
                // Removing the digit just written before dividing keeps the decimal division
                // exact, so number reaches exactly 0 and the loop ends.
                number = (number - (modulo + 1)) / 26;
            }
            return letter;
        }

        /// <summary>
        /// Text counts as numeric only when it parses under nf with NumberStyles.Any and does not
        /// look like a code with leading zeros.
        /// </summary>
        internal static bool IsNumeric(string s, NumberFormatInfo nf) {
            if (string.IsNullOrEmpty(s)) return false;
            double d;
            bool isNumeric = double.TryParse(s, NumberStyles.Any, nf, out d);
            // A leading zero on a value of at least 1 marks the text as not numeric, so "007"
            // stays text while "0" and "0.5" stay numeric. A failed parse leaves d at 0, so this
            // test never turns a failure into a success.
            if (s[0] == '0' && d >= 1d) return false;
            return isNumeric;
        }

        internal static string AffectTodayIfEmpty(Dictionary<string, object> options, string format) {
            // start and startList are read with the plain GetOption, so a DateTime stored there
            // becomes text through its own ToString. Only the default value is formatted with
            // format.
            string start = Connector.GetOption(options, aeCore.g[99]);
            string startList = Connector.GetOption(options, aeCore.g[100]);
            string startFormat = Connector.GetOption(options, aeCore.g[101], format);
            // The default is read from the g[101] option first, and from g[102] only when the
            // first is missing or empty.
            if (string.IsNullOrEmpty(startFormat)) startFormat = Connector.GetOption(options, aeCore.g[102], format);
            return AffectTodayIfEmpty(start, startList, startFormat, format);
        }

        /// <summary>
        /// Precedence is fixed: an explicit start wins, then a relative keyword in startList
        /// resolved against today, then startDefault. A non-empty startList that matches no keyword
        /// returns an empty string without looking at startDefault, because the default branch is
        /// only the else of the startList test.
        /// </summary>
        internal static string AffectTodayIfEmpty(string start, string startList, string startDefault, string format) {
            if (!string.IsNullOrEmpty(start)) return start;
            if (!string.IsNullOrEmpty(startList)) {
                // DateTime.Today has no time part, so every result here is a midnight date
                // formatted with format.
                DateTime dt = DateTime.Today;
                if (startList.Equals(aeCore.g[103])) return dt.ToString(format);

                if (startList.Equals(aeCore.g[104])) {
                    dt = dt.AddDays(-1);
                    return dt.ToString(format);
                }
                if (startList.Equals(aeCore.g[105])) {
                    // DayOfWeek counts Sunday as 0, so subtracting it lands on this week's Sunday.
                    // On a Wednesday (3) it goes back three days; on a Sunday it stays on today.
                    int daysToAdd = 0 - (int)dt.DayOfWeek;
                    dt = dt.AddDays(daysToAdd);
                    return dt.ToString(format);
                }
                if (startList.Equals(aeCore.g[106])) {
                    // Start of a Monday-based week: 1 minus the day number goes back to Monday,
                    // for example -2 on a Wednesday. On a Sunday the value is +1, which would be
                    // tomorrow, so 7 is taken off and the result is the Monday six days back.
                    int daysToAdd = 1 - (int)dt.DayOfWeek;
                    if (daysToAdd > 0) daysToAdd -= 7;
                    dt = dt.AddDays(daysToAdd);
                    return dt.ToString(format);
                }
                // This branch and the later quarter and year branches match by ordinal prefix, so
                // longer keywords that begin with the same text also take them. The order of the
                // checks decides which branch wins.
                if (startList.StartsWith(aeCore.g[107], StringComparison.Ordinal)) {
                    // Going back Day - 1 days reaches the first of the month: on the 15th it goes
                    // back 14 days.
                    int daysToAdd = 1 - dt.Day;
                    dt = dt.AddDays(daysToAdd);
                    return dt.ToString(format);
                }
                if (startList.StartsWith(aeCore.g[108], StringComparison.Ordinal)) {
                    // Quarters are calendar quarters starting in January. Months 1 to 3 map to the
                    // first of January, 4 to 6 to the first of April, 7 to 9 to the first of July
                    // and the rest to the first of October, all in the current year.
                    int month = dt.Month;
                    if (month < 4) {
                        dt = new DateTime(dt.Year, 1, 1);
                        return dt.ToString(format);
                    }
                    if (month < 7) {
                        dt = new DateTime(dt.Year, 4, 1);
                        return dt.ToString(format);
                    }
                    if (month < 10) {
                        dt = new DateTime(dt.Year, 7, 1);
                        return dt.ToString(format);
                    }
                    dt = new DateTime(dt.Year, 10, 1);
                    return dt.ToString(format);
                }
                if (startList.StartsWith(aeCore.g[109], StringComparison.Ordinal)) {
                    dt = new DateTime(dt.Year, 1, 1);
                    return dt.ToString(format);
                }
                if (startList.Equals(aeCore.g[110])) {
                    // This week's Sunday moved back another 7 days gives the Sunday that began the
                    // previous week.
                    int daysToAdd = 0 - (int)dt.DayOfWeek;
                    dt = dt.AddDays(daysToAdd - 7);
                    return dt.ToString(format);
                }
                if (startList.Equals(aeCore.g[111])) {
                    // The Monday of this week, found as in the Monday branch above, minus 7 days.
                    int daysToAdd = 1 - (int)dt.DayOfWeek;
                    if (daysToAdd > 0) daysToAdd -= 7;
                    dt = dt.AddDays(daysToAdd - 7);
                    return dt.ToString(format);
                }
                if (startList.Equals(aeCore.g[112])) {
                    // Moving to day 1 first means AddMonths(-1) never has to clamp the day, so the
                    // result is always the first of the previous month. In January the year also
                    // drops by one.
                    int daysToAdd = 1 - dt.Day;
                    dt = dt.AddDays(daysToAdd);
                    dt = dt.AddMonths(-1);
                    return dt.ToString(format);
                }
                if (startList.StartsWith(aeCore.g[113], StringComparison.Ordinal)) {
                    // Only the first-quarter case changes the year, since the quarter before
                    // January to March lies in the previous year.
                    int month = dt.Month;
                    if (month < 4) {
                        // Jan - Mar. Last quarter: Oct - Dec
                        dt = new DateTime(dt.Year - 1, 10, 1);
                        return dt.ToString(format);
                    }
                    if (month < 7) {
                        // Apr - Jun. Last quarter: Jan - Mar
                        dt = new DateTime(dt.Year, 1, 1);
                        return dt.ToString(format);
                    }
                    if (month < 10) {
                        // Jul - Sep. Last quarter: Apr - Jun
                        dt = new DateTime(dt.Year, 4, 1);
                        return dt.ToString(format);
                    }
                    // Oct - Dec. Last quarter: Jul - Sep
                    dt = new DateTime(dt.Year, 7, 1);
                    return dt.ToString(format);
                }
                if (startList.StartsWith(aeCore.g[114], StringComparison.Ordinal)) {
                    // First of January of the previous year.
                    dt = new DateTime(dt.Year - 1, 1, 1);
                    return dt.ToString(format);
                }
            }
            else if (!string.IsNullOrEmpty(startDefault))
            {
                // Reached only when startList is empty.
                return startDefault;
            }
            // An empty string means no start was resolved. RunQuery reports a start that does not
            // parse as an error.
            return string.Empty;
        }

        /// <summary>
        /// Mirror of the start reader for the end options. g[117] and g[118] are read as text, and
        /// the default comes from g[119], or from g[120] when that is empty.
        /// </summary>
        internal static string AffectTodayIfEmptyEnd(Dictionary<string, object> options, string format) {
            string end = Connector.GetOption(options, aeCore.g[117]);
            string endList = Connector.GetOption(options, aeCore.g[118]);
            string endFormat = Connector.GetOption(options, aeCore.g[119], format);
            if (string.IsNullOrEmpty(endFormat)) endFormat = Connector.GetOption(options, aeCore.g[120], format);
            return AffectTodayIfEmptyEnd(end, endList, endFormat, format);
        }

        /// <summary>
        /// Same precedence and fall-through as the start version. Each keyword resolves to the last
        /// day of the span whose first day AffectTodayIfEmpty gives for it, so together the two
        /// form a closed range.
        /// </summary>
        internal static string AffectTodayIfEmptyEnd(string end, string endList, string endDefault, string format) {
            if (!string.IsNullOrEmpty(end)) return end;
            if (!string.IsNullOrEmpty(endList)) {
                DateTime dt = DateTime.Today;
                if (endList.Equals(aeCore.g[103])) return dt.ToString(format);

                if (endList.Equals(aeCore.g[104])) {
                    dt = dt.AddDays(-1);
                    return dt.ToString(format);
                }
                if (endList.Equals(aeCore.g[105])) {
                    // Saturday closes the Sunday-based week: 6 minus the day number adds 3 days on
                    // a Wednesday and 0 on a Saturday.
                    int daysToAdd = 6 - (int)dt.DayOfWeek;
                    if (daysToAdd < 0) daysToAdd += 7;
                    dt = dt.AddDays(daysToAdd);
                    return dt.ToString(format);
                }
                if (endList.Equals(aeCore.g[106])) {
                    // Sunday closes the Monday-based week: on a Wednesday, -3 plus 7 gives +4. On
                    // a Sunday the value is 0 and today is returned.
                    int daysToAdd = 0 - (int)dt.DayOfWeek;
                    if (daysToAdd < 0) daysToAdd += 7;
                    dt = dt.AddDays(daysToAdd);
                    return dt.ToString(format);
                }
                if (endList.StartsWith(aeCore.g[107], StringComparison.Ordinal)) {
                    // First of the month, plus one month, minus one day gives the month's last day
                    // whatever its length, including February in leap years.
                    dt = new DateTime(dt.Year, dt.Month, 1);
                    dt = dt.AddMonths(1);
                    dt = dt.AddDays(-1);
                    return dt.ToString(format);
                }
                if (endList.StartsWith(aeCore.g[108], StringComparison.Ordinal)) {
                    int month = dt.Month;
                    if (month < 4) {
                        // Quarter ends are fixed month-days: 31 March, 30 June, 30 September and
                        // 31 December of the current year.
                        dt = new DateTime(dt.Year, 3, 31);
                        return dt.ToString(format);
                    }
                    if (month < 7) {
                        dt = new DateTime(dt.Year, 6, 30);
                        return dt.ToString(format);
                    }
                    if (month < 10) {
                        dt = new DateTime(dt.Year, 9, 30);
                        return dt.ToString(format);
                    }
                    dt = new DateTime(dt.Year, 12, 31);
                    return dt.ToString(format);
                }
                if (endList.StartsWith(aeCore.g[109], StringComparison.Ordinal)) {
                    dt = new DateTime(dt.Year, 12, 31);
                    return dt.ToString(format);
                }
                if (endList.Equals(aeCore.g[110])) {
                    // The Saturday before this week's Sunday: going back the day number plus one
                    // is 4 days on a Wednesday and 1 day on a Sunday.
                    int daysToAdd = (int)dt.DayOfWeek - 0;
                    daysToAdd += 1;
                    dt = dt.AddDays(-daysToAdd);
                    return dt.ToString(format);
                }
                if (endList.Equals(aeCore.g[111])) {
                    // Goes back to the most recent Sunday, which closes last Monday-based week. On
                    // a Sunday this goes back a whole week, as today still belongs to this week.
                    int daysToAdd = (int)dt.DayOfWeek - 0;
                    if (daysToAdd == 0) daysToAdd = 7;
                    dt = dt.AddDays(-daysToAdd);
                    return dt.ToString(format);
                }
                if (endList.Equals(aeCore.g[112])) {
                    // The day before the first of this month is the last day of the previous
                    // month.
                    dt = new DateTime(dt.Year, dt.Month, 1);
                    dt = dt.AddDays(-1);
                    return dt.ToString(format);
                }
                if (endList.StartsWith(aeCore.g[113], StringComparison.Ordinal)) {
                    int month = dt.Month;
                    if (month < 4) {
                        // Jan - Mar. Last quarter: Oct - Dec
                        dt = new DateTime(dt.Year - 1, 12, 31);
                        return dt.ToString(format);
                    }
                    if (month < 7) {
                        // Apr - Jun. Last quarter: Jan - Mar
                        dt = new DateTime(dt.Year, 3, 31);
                        return dt.ToString(format);
                    }
                    if (month < 10) {
                        // Jul - Sep. Last quarter: Apr - Jun
                        dt = new DateTime(dt.Year, 6, 30);
                        return dt.ToString(format);
                    }
                    // Oct - Dec. Last quarter: Jul - Sep
                    dt = new DateTime(dt.Year, 9, 30);
                    return dt.ToString(format);
                }
                if (endList.StartsWith(aeCore.g[114], StringComparison.Ordinal)) {
                    // 31 December of the previous year.
                    dt = new DateTime(dt.Year - 1, 12, 31);
                    return dt.ToString(format);
                }
            }
            else if (!string.IsNullOrEmpty(endDefault))
            {
                // Reached only when endList is empty.
                return endDefault;
            }
            return string.Empty;
        }

        /// <summary>
        /// Reads the count from the g[124] option and the unit from g[125]. start and end are
        /// passed by ref and changed in place.
        /// </summary>
        internal static void MoveDateRange(Dictionary<string, object> options, ref string start, ref string end, string format) {
            string moveCount = Connector.GetOption(options, aeCore.g[124]);
            string moveUnit = Connector.GetOption(options, aeCore.g[125]);
            MoveDateRange(moveCount, moveUnit, ref start, ref end, format);
        }

        /// <summary>
        /// Rebuilds one end of the range from the other. When start is set, end becomes start plus
        /// count units minus a day. When only end is set, start is worked out backwards. A
        /// non-integer count changes nothing, and an unknown unit leaves both values as they were.
        /// </summary>
        internal static void MoveDateRange(string moveCount, string moveUnit, ref string start, ref string end, string format) {
            // A missing format falls back to yyyy-MM-dd.
            if (string.IsNullOrEmpty(format)) format = "yyyy-MM-dd";
            try {
                // Work is done only when format holds all three date parts and each non-empty date
                // has exactly the format's length. Dates are then read by fixed position: 4
                // characters for the year and 2 each for month and day.
                if (format.Contains(aeCore.g[121]) && format.Contains(aeCore.g[122]) && format.Contains(aeCore.g[123]) &&
                    (start.Length == 0 || format.Length == start.Length) &&
                    (end.Length == 0 || format.Length == end.Length)) {
                    int i = 0, y, m, d, yearPos, monthPos, dayPos;
                    // The positions of the year, month and day parts in format tell where to cut
                    // each date string.
                    yearPos = format.IndexOf(aeCore.g[410]);
                    monthPos = format.IndexOf(aeCore.g[411]);
                    dayPos = format.IndexOf(aeCore.g[412]);
                    if (int.TryParse(moveCount, out i)) {
                        if (!string.IsNullOrEmpty(start)) {
                            // A part that does not parse leaves its variable at 0, and new
                            // DateTime then throws. The empty catch below leaves start and end
                            // untouched, because they are assigned only after the new value is
                            // built.
                            int.TryParse(start.Substring(yearPos, 4), out y);
                            int.TryParse(start.Substring(monthPos, 2), out m);
                            int.TryParse(start.Substring(dayPos, 2), out d);
                            DateTime dt = new DateTime(y, m, d);
                            if (moveUnit == aeCore.g[126]) {
                                // Counts include the start day: a count of 7 from a Monday ends on
                                // the following Sunday.
                                end = dt.AddDays(i - 1).ToString(format);
                            } else if (moveUnit == aeCore.g[127]) {
                                end = dt.AddDays(i*7 - 1).ToString(format);
                            } else if (moveUnit == aeCore.g[128]) {
                                // From the 1st with count 1 the end is the month's last day; from
                                // the 15th it is the 14th of the next month.
                                end = dt.AddMonths(i).AddDays(-1).ToString(format);
                            } else if (moveUnit == aeCore.g[129]) {
                                // The end is the last day of the quarter reached after stepping
                                // count - 1 quarters forward from the start's own quarter,
                                // whatever day of that quarter start falls on. A start in May
                                // (second quarter) with count 3 steps to the third and then the
                                // fourth quarter, ending on 31 December. Count 4 wraps to the
                                // first quarter and 31 March of the next year. Counts of 1 or less
                                // keep the start's quarter.
                                int yy = dt.Year;
                                int mm = dt.Month;
                                int qq = 0;
                                if (mm < 4) qq = 1;
                                else if (mm < 7) qq = 2;
                                else if (mm < 10) qq = 3;
                                else qq = 4;
                                for (int cont = 2; cont <= i; cont++) {
                                    qq++;
                                    if (qq > 4) {
                                        qq = 1;
                                        yy++;
                                    }
                                }

                                // Q1: Jan-Mar: 31st of March
                                // Q2: Apr-Jun: 30th of June
                                // Q3: Jul-Sep: 30th of September
                                // Q4: Oct-Dec: 31st of December
                                if (qq == 1) end = new DateTime(yy, 3, 31).ToString(format);
                                else if (qq == 2) end = new DateTime(yy, 6, 30).ToString(format);
                                else if (qq == 3) end = new DateTime(yy, 9, 30).ToString(format);
                                else end = new DateTime(yy, 12, 31).ToString(format);
                            } else if (moveUnit == aeCore.g[130]) {
                                // Adds the year count to the start, then takes off one day.
                                end = dt.AddYears(i).AddDays(-1).ToString(format);
                            }
                        }
                        else if (!string.IsNullOrEmpty(end)) {
                            int.TryParse(end.Substring(yearPos, 4), out y);
                            int.TryParse(end.Substring(monthPos, 2), out m);
                            int.TryParse(end.Substring(dayPos, 2), out d);
                            DateTime dt = new DateTime(y, m, d);
                            if (moveUnit == aeCore.g[126]) {
                                // Backwards by days, counting the end day: a count of 7 ending on
                                // a Sunday starts on the Monday before.
                                start = dt.AddDays(-(i - 1)).ToString(format);
                            } else if (moveUnit == aeCore.g[127]) {
                                start = dt.AddDays(-(i*7) + 1).ToString(format);
                            } else if (moveUnit == aeCore.g[128]) {
                                // One day is added before the months are taken off, so an end on
                                // the last day of a month with count 1 gives the first of that
                                // same month.
                                start = dt.AddDays(1).AddMonths(-i).ToString(format);
                            } else if (moveUnit == aeCore.g[129]) {
                                // Mirror of the forward quarter case. The start is the first day
                                // of the quarter reached after stepping count - 1 quarters back
                                // from the end's quarter, wrapping from the first quarter to the
                                // fourth quarter of the previous year.
                                int yy = dt.Year;
                                int mm = dt.Month;
                                int qq = 0;
                                if (mm < 4) qq = 1;
                                else if (mm < 7) qq = 2;
                                else if (mm < 10) qq = 3;
                                else qq = 4;
                                for (int cont = 2; cont <= i; cont++) {
                                    qq--;
                                    if (qq < 1) {
                                        qq = 4;
                                        yy--;
                                    }
                                }

                                if (qq == 1) start = new DateTime(yy, 1, 1).ToString(format);
                                else if (qq == 2) start = new DateTime(yy, 4, 1).ToString(format);
                                else if (qq == 3) start = new DateTime(yy, 7, 1).ToString(format);
                                else start = new DateTime(yy, 10, 1).ToString(format);
                            } else if (moveUnit == aeCore.g[130]) {
                                start = dt.AddDays(1).AddYears(-i).ToString(format);
                            }
                        }
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Fixed yyyy-MM-dd variant used by RunQuery. When lastYear is set, it first moves every
        /// non-empty date back one year. Then, when moveCount is an integer, it rebuilds the other
        /// end as the format-aware overload does. Because the shift comes first, the rebuilt end is
        /// worked out from the shifted start.
        /// </summary>
        internal static void MoveDateRange(ref string start, ref string end, bool lastYear, string moveCount, string moveUnit) {
            string format = "yyyy-MM-dd";
            int yearPos = format.IndexOf(aeCore.g[410]);
            int monthPos = format.IndexOf(aeCore.g[411]);
            int dayPos = format.IndexOf(aeCore.g[412]);
            try {
                // Move fixed
                if ((start.Length == 0 || format.Length == start.Length) &&
                    (end.Length == 0 || format.Length == end.Length)) {

                    int y, m, d;

                    if (!string.IsNullOrEmpty(start)) {
                        int.TryParse(start.Substring(yearPos, 4), out y);
                        int.TryParse(start.Substring(monthPos, 2), out m);
                        int.TryParse(start.Substring(dayPos, 2), out d);
                        DateTime dt = new DateTime(y, m, d);
                        // AddYears(-1) turns 29 February into 28 February.
                        if (lastYear) {
                            dt = dt.AddYears(-1);
                            start = dt.ToString(format);
                        }
                    }

                    // If the end fails to parse here, the start has already been shifted and
                    // written back, and the catch keeps that partial change.
                    if (!string.IsNullOrEmpty(end)) {
                        int.TryParse(end.Substring(yearPos, 4), out y);
                        int.TryParse(end.Substring(monthPos, 2), out m);
                        int.TryParse(end.Substring(dayPos, 2), out d);
                        DateTime dt = new DateTime(y, m, d);
                        if (lastYear) {
                            dt = dt.AddYears(-1);
                            end = dt.ToString(format);
                        }
                    }

                    // Move Dynamic
                    int i = 0;
                    // A missing or non-integer count stops here and keeps the year shift.
                    if (!int.TryParse(moveCount, out i)) return;
                    if (!string.IsNullOrEmpty(start)) {
                        int.TryParse(start.Substring(yearPos, 4), out y);
                        int.TryParse(start.Substring(monthPos, 2), out m);
                        int.TryParse(start.Substring(dayPos, 2), out d);
                        DateTime dt = new DateTime(y, m, d);
                        if (moveUnit == aeCore.g[126]) {
                            end = dt.AddDays(i - 1).ToString(format);
                        } else if (moveUnit == aeCore.g[127]) {
                            end = dt.AddDays(i*7 - 1).ToString(format);
                        } else if (moveUnit == aeCore.g[128]) {
                            end = dt.AddMonths(i).AddDays(-1).ToString(format);
                        } else if (moveUnit == aeCore.g[129]) {
                            int yy = dt.Year;
                            int mm = dt.Month;
                            int qq = 0;
                            if (mm < 4) qq = 1;
                            else if (mm < 7) qq = 2;
                            else if (mm < 10) qq = 3;
                            else qq = 4;
                            for (int cont = 2; cont <= i; cont++) {
                                qq++;
                                if (qq > 4) {
                                    qq = 1;
                                    yy++;
                                }
                            }
                            // Q1: Jan-Mar: 31st of March
                            // Q2: Apr-Jun: 30th of June
                            // Q3: Jul-Sep: 30th of September
                            // Q4: Oct-Dec: 31st of December
                            if (qq == 1) end = new DateTime(yy, 3, 31).ToString(format);
                            else if (qq == 2) end = new DateTime(yy, 6, 30).ToString(format);
                            else if (qq == 3) end = new DateTime(yy, 9, 30).ToString(format);
                            else end = new DateTime(yy, 12, 31).ToString(format);
                        } else if (moveUnit == aeCore.g[130]) {
                            end = dt.AddYears(i).AddDays(-1).ToString(format);
                        }
                    }
                    else if (!string.IsNullOrEmpty(end)) {
                        int.TryParse(end.Substring(yearPos, 4), out y);
                        int.TryParse(end.Substring(monthPos, 2), out m);
                        int.TryParse(end.Substring(dayPos, 2), out d);
                        DateTime dt = new DateTime(y, m, d);
                        if (moveUnit == aeCore.g[126]) {
                            start = dt.AddDays(-(i - 1)).ToString(format);
                        } else if (moveUnit == aeCore.g[127]) {
                            start = dt.AddDays(-(i*7) + 1).ToString(format);
                        } else if (moveUnit == aeCore.g[128]) {
                            start = dt.AddDays(1).AddMonths(-i).ToString(format);
                        } else if (moveUnit == aeCore.g[129]) {
                            int yy = dt.Year;
                            int mm = dt.Month;
                            int qq = 0;
                            if (mm < 4) qq = 1;
                            else if (mm < 7) qq = 2;
                            else if (mm < 10) qq = 3;
                            else qq = 4;
                            for (int cont = 2; cont <= i; cont++) {
                                qq--;
                                if (qq < 1) {
                                    qq = 4;
                                    yy--;
                                }
                            }
                            if (qq == 1) start = new DateTime(yy, 1, 1).ToString(format);
                            else if (qq == 2) start = new DateTime(yy, 4, 1).ToString(format);
                            else if (qq == 3) start = new DateTime(yy, 7, 1).ToString(format);
                            else start = new DateTime(yy, 10, 1).ToString(format);
                        } else if (moveUnit == aeCore.g[130]) {
                            start = dt.AddDays(1).AddYears(-i).ToString(format);
                        }
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Never returns null: a missing key or a null value gives an empty string. A string comes
        /// back as is, and a List&lt;string&gt; gives its first item, or an empty string when the
        /// list is empty. Any other type, a DateTime included, goes through ToString under the
        /// current culture. Types are matched exactly, so other collections yield their type name.
        /// </summary>
        internal static string GetOption(Dictionary<string, object> options, string name) {
            if (options.ContainsKey(name) && options[name] != null) {
                object o = options[name];
                if (o.GetType() == typeof(string)) {
                    return (string)o;
                } else if (o.GetType() == typeof(List<string>)) {
                    if (((List<string>)o).Count > 0) return ((List<string>)o)[0];
                    return string.Empty;
                } else {
                    return o.ToString();
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Same as GetOption, except that a DateTime value is formatted with format.
        /// </summary>
        internal static string GetOption(Dictionary<string, object> options, string name, string format) {
            if (options.ContainsKey(name) && options[name] != null) {
                object o = options[name];
                if (o.GetType() == typeof(string)) {
                    return (string)o;
                } else if (o.GetType() == typeof(List<string>)) {
                    if (((List<string>)o).Count > 0) return ((List<string>)o)[0];
                    return string.Empty;
                } else if (o.GetType() == typeof(DateTime)) {
                    return ((DateTime)o).ToString(format);
                } else {
                    return o.ToString();
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Never returns null. A string is wrapped in a new one-item list, but a stored
        /// List&lt;string&gt; is returned as the same instance, so changes made by the caller also
        /// change the options dictionary.
        /// </summary>
        internal static List<string> GetOptions(Dictionary<string, object> options, string name) {
            if (options.ContainsKey(name) && options[name] != null) {
                object o = options[name];
                if (o.GetType() == typeof(string)) {
                    return new List<string>() { (string)o };
                } else if (o.GetType() == typeof(List<string>)) {
                    return (List<string>)o;
                } else {
                    return new List<string>() { o.ToString() };
                }
            }
            return new List<string>();
        }

        /// <summary>
        /// Presence alone decides: an empty string or an empty list still counts as existing.
        /// </summary>
        internal static bool OptionExists(Dictionary<string, object> options, string name) {
            if (options.ContainsKey(name) && options[name] != null) {
                return true;
            }
            return false;
        }

        /// <summary>
        /// True only for an option equal to the true keyword, ignoring case. The value is read as
        /// GetOption reads it, so a list gives its first item.
        /// </summary>
        internal static bool GetBoolValue(Dictionary<string, object> options, string name) {
            if (options.ContainsKey(name) && options[name] != null) {
                if (GetOption(options, name).Equals(aeCore.g[98], StringComparison.InvariantCultureIgnoreCase)) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns 0 for a missing, null or unparsable value, so 0 cannot be told apart from
        /// absent. A list gives the first item that parses, skipping earlier items that do not. A
        /// boxed int is returned directly; any other type, such as a double, gives 0.
        /// </summary>
        internal static int GetIntValue(Dictionary<string, object> options, string name) {
            if (options.ContainsKey(name) && options[name] != null) {
                object o = options[name];
                if (o.GetType() == typeof(string)) {
                    if (int.TryParse((string)o, out int v)) return v;
                    return 0;
                } else if (o.GetType() == typeof(List<string>)) {
                    foreach (string s in (List<string>)o) {
                        if (int.TryParse(s, out int v)) return v;
                    }
                    return 0;
                } else if (o.GetType() == typeof(int)) {
                    return (int)o;
                }
            }
            return 0;
        }

        /// <summary>
        /// Returns false only when the expiry parses and lies in the future, or is now. A missing
        /// or unreadable value counts as expired.
        /// </summary>
        internal static bool Ae9bXX(string expiry) {
            if (!string.IsNullOrEmpty(expiry)) {
                try {
                    DateTime dt = DateTime.MinValue;
                    dt = DateTime.ParseExact(expiry, aeCore.g[81], CultureInfo.InvariantCulture);
                    if (dt >= DateTime.Now) {
                        return false;
                    }
                }
                catch { }
            }
            return true;
        }

        /// <summary>
        /// The key is inserted into the g[82] pattern by string.Format as is, so regex characters
        /// in it, such as '.', keep their pattern meaning. The result is the named group g[83] of
        /// the first match, or an empty string when nothing matches.
        /// </summary>
        internal static string GetRegexValue(string key, string text) {

            var matches = System.Text.RegularExpressions.Regex.Match(text, string.Format(aeCore.g[82], key));
            return matches.Success ? matches.Groups[aeCore.g[83]].Value : string.Empty;
        }

        /// <summary>
        /// Expects the decoder to return two rows, names in row 0 and values in row 1, and returns
        /// the value under the first name equal to key. Any other shape, or no such name, gives
        /// null. A null value cell in the matching column throws through ToString.
        /// </summary>
        internal static string GetJsonValue(string key, string json) {
            JsonDecoder decoder = new JsonDecoder();
            object[,] values = decoder.JsonDecode(json, string.Empty, key);
            if (values != null && values.GetLength(0) == 2) {
                for (int i = 0; i < values.GetLength(1); i++) {
                    if (values[0, i].ToString() == key) return values[1, i].ToString();
                }
            }
            return null;
        }

        /// <summary>
        /// Returns column 0 of every decoded row, starting with row 0, or null when there are fewer
        /// than two rows. Null cells stay null in the list.
        /// </summary>
        internal static List<string> GetColumn(string key, string json) {
            JsonDecoder decoder = new JsonDecoder();
            object[,] values = decoder.JsonDecode(json, key);
            List<string> column = new List<string>();
            if (values != null && values.GetLength(0) > 1) {
                for (int i = 0; i < values.GetLength(0); i++) {
                    column.Add(values[i, 0]?.ToString());
                }
                return column;
            }
            return null;
        }

        /// <summary>
        /// URL-safe Base64 of the UTF-8 bytes: '+' and '/' become '-' and '_' and the '=' padding
        /// is cut, so a one-byte input gives two characters instead of four.
        /// </summary>
        internal static string EncodeData(string data) {
            byte[] bytes = Encoding.UTF8.GetBytes(data);
            return System.Convert.ToBase64String(bytes)
                     .Replace('+', '-')
                     .Replace('/', '_')
                     .TrimEnd('=');
        }

        internal static string UrlEncode(string value) {
            return UrlEncode(value, false);
        }

        /// <summary>
        /// Null or empty gives an empty string. Uri.EscapeDataString escapes every character
        /// outside the unreserved set, spaces included, and the optional replacement then runs on
        /// the escaped text.
        /// </summary>
        internal static string UrlEncode(string value, bool spaceAsPlus) {
            if (string.IsNullOrEmpty(value)) {
                return string.Empty;
            }
            value = Uri.EscapeDataString(value);
            if (spaceAsPlus) {
                value = value.Replace(aeCore.g[84], aeCore.g[58]);
            }
            return value;
        }

        /// <summary>
        /// ASCII characters are written as one raw byte. Wider characters are encoded with e; a
        /// %XX escape adds its byte directly.
        /// </summary>
        internal static void WriteCharBytes(System.Collections.IList buf, char ch, System.Text.Encoding e) {
            // Characters above 127 are encoded with e and can add several bytes: é becomes two
            // bytes under UTF-8.
            if (ch > 127) {
                foreach (byte b in e.GetBytes(new char[] { ch }))
                    buf.Add(b);
            }
            else
                buf.Add((byte)ch);
        }

        /// <summary>
        /// Reads length characters from offset as one hexadecimal number, four bits per digit: "1F"
        /// gives 1 × 16 + 15 = 31. Any character that is not a hex digit, including anything above
        /// 127, gives -1. The caller must keep offset + length within the string.
        /// </summary>
        internal static int GetInt(string str, int offset, int length) {
            int n = 0;
            for (int end = length + offset, i = offset; i < end; i++) {
                char c = str[i];
                if (c > 127)
                    return -1;
                int digit = GetHexValue((byte)c);
                if (digit == -1)
                    return -1;
                n = (n << 4) + digit;
            }
            return n;
        }

        /// <summary>
        /// Accepts digits and both letter cases, so "a" and "A" both give 10. Anything else gives
        /// -1.
        /// </summary>
        internal static int GetHexValue(byte b) {
            char c = (char)b;
            if (c >= '0' && c <= '9')
                return c - '0';
            if (c >= 'a' && c <= 'f')
                return c - 'a' + 10;
            if (c >= 'A' && c <= 'F')
                return c - 'A' + 10;
            return -1;
        }

        internal static string UrlDecode(string str) {
            return UrlDecode(str, System.Text.Encoding.UTF8);
        }

        /// <summary>
        /// Null stays null, and text without '%' or '+' is returned as is. Otherwise every
        /// character is turned into bytes and the whole buffer is decoded once with e, so escapes
        /// such as %C3%A9 that spell one multi-byte character come back as that single character. A
        /// null encoding falls back to UTF-8.
        /// </summary>
        internal static string UrlDecode(string s, System.Text.Encoding e) {
            if (s == null)
                return null;
            if (s.IndexOf('%') < 0 && s.IndexOf('+') < 0)
                return s;

            if (e == null)
                e = System.Text.Encoding.UTF8;

            long length = s.Length;
            System.Collections.ArrayList bytes = new System.Collections.ArrayList();
            int xchar;
            char ch;
            byte[] buffer;

            for (int i = 0; i < length; i++) {
                ch = s[i];
                // A '%' is read as an escape only when at least two characters follow it and the
                // next one is not another '%'. Otherwise it is written as a literal character, and
                // the following character is examined on the next pass.
                if ((ch == '%') && (i + 2 < length) && (s[i + 1] != '%')) {
                    // A %u escape needs four hex digits after the 'u' and gives one 16-bit
                    // character, which is then encoded with e. When the digits are not hex, only
                    // the '%' is written and the loop goes on with the 'u'.
                    if (s[i + 1] == 'u' && i + 5 < length) {
                        xchar = GetInt(s, i + 2, 4);
                        if (xchar != -1) {
                            WriteCharBytes(bytes, (char)xchar, e);
                            i += 5;
                        }
                        else
                            WriteCharBytes(bytes, '%', e);
                    } else if ((xchar = GetInt(s, i + 1, 2)) != -1) {
                        bytes.Add((byte)xchar);
                        i += 2;
                    }
                    else {
                        WriteCharBytes(bytes, '%', e);
                    }
                }
                else if (ch == '+')
                    WriteCharBytes(bytes, ' ', e);
                else
                    WriteCharBytes(bytes, ch, e);
            }

            buffer = (byte[])bytes.ToArray(typeof(byte));
            bytes = null;
            // With UTF-8, bytes that do not form a valid sequence, such as a lone %FF, come out as
            // the replacement character instead of raising an error.
            return e.GetString(buffer);
        }

    }

}
