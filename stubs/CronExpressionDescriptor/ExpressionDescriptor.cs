// Stand-in for CronExpressionDescriptor.ExpressionDescriptor (cron expression → English text):
// describes 5-field cron expressions "minute hour day-of-month month day-of-week".
// Each field may be "*" ("?" too for the day fields), a value, a range "a-b", a step "*/n",
// "a/n" or "a-b/n", or a comma list of values and ranges. Months and week days may be given
// by number or by three-letter name (JAN, MON); week day 0 and 7 are Sunday.
// Examples: "0 6 * * *" → "At 06:00 AM"; "*/15 * * * *" → "Every 15 minutes";
// "0 8 * * 1-5" → "At 08:00 AM, Monday through Friday".
// Anything else (other field counts, L/W/#, steps inside lists) throws FormatException.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace CronExpressionDescriptor
{
    public static class ExpressionDescriptor
    {
        static readonly string[] MonthNames = CultureInfo.InvariantCulture.DateTimeFormat.MonthNames;
        static readonly string[] DayNames = CultureInfo.InvariantCulture.DateTimeFormat.DayNames;

        /// <summary>
        /// The stub has only this overload, while the real library also has one taking an Options
        /// argument for locale and 24-hour time.
        /// </summary>
        public static string GetDescription(string expression)
        {
            var fields = (expression ?? "").Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            // The stub accepts exactly five fields, unlike the real library, which also accepts
            // six- and seven-field expressions with seconds and year.
            if (fields.Length != 5)
                throw new FormatException($"Expected a cron expression of 5 fields, got \"{expression}\".");

            var minute = Parse(fields[0], 0, 59, null, false);
            var hour = Parse(fields[1], 0, 23, null, false);
            var dom = Parse(fields[2], 1, 31, null, true);
            var month = Parse(fields[3], 1, 12, MonthNames, false);
            var dow = Parse(fields[4], 0, 7, DayNames, true);

            var parts = new List<string> { Time(minute, hour) };
            if (!IsEvery(dom))
                parts.Add(DayOfMonth(dom));
            if (!IsEvery(dow))
                parts.Add(DayOfWeek(dow, !IsEvery(dom)));
            if (!IsEvery(month))
                parts.Add(Month(month));

            var text = string.Join(", ", parts.Where(p => p.Length > 0));
            return char.ToUpperInvariant(text[0]) + text.Substring(1);
        }

        // One comma-separated element of a field: "*", "v", "a-b", each optionally "/step".
        sealed class Item
        {
            public bool Any;
            public bool IsRange;
            public int Start, End, Step;
            public bool Plain => !Any && !IsRange && Step == 0;
        }

        static List<Item> Parse(string field, int min, int max, string[] names, bool allowQuestionMark)
        {
            var items = new List<Item>();
            foreach (var part in field.Split(','))
            {
                var item = new Item();
                var slash = part.Split('/');
                if (slash.Length > 2)
                    throw Bad(field);
                if (slash.Length == 2)
                {
                    if (!int.TryParse(slash[1], NumberStyles.None, CultureInfo.InvariantCulture, out item.Step) || item.Step < 1)
                        throw Bad(field);
                    if (item.Step == 1)
                        item.Step = 0;
                }
                var range = slash[0];
                if (range == "*" || (allowQuestionMark && range == "?"))
                {
                    item.Any = true;
                    item.Start = min;
                    item.End = max;
                }
                else
                {
                    var bounds = range.Split('-');
                    if (bounds.Length > 2)
                        throw Bad(field);
                    item.Start = Value(bounds[0], min, max, names, field);
                    item.IsRange = bounds.Length == 2;
                    item.End = item.IsRange ? Value(bounds[1], min, max, names, field) : item.Start;
                }
                items.Add(item);
            }
            if (items.Count > 1 && items.Any(i => i.Any || i.Step != 0))
                throw Bad(field);
            return items;
        }

        static int Value(string text, int min, int max, string[] names, string field)
        {
            if (!int.TryParse(text, NumberStyles.None, CultureInfo.InvariantCulture, out var value))
            {
                var index = names == null ? -1 : Array.FindIndex(names,
                    n => n.Length >= 3 && string.Equals(n.Substring(0, 3), text, StringComparison.OrdinalIgnoreCase));
                // Month names are 1-based in cron, week-day names 0-based (SUN = 0).
                value = index < 0 ? -1 : names == MonthNames ? index + 1 : index;
            }
            if (value < min || value > max)
                throw Bad(field);
            return value;
        }

        static FormatException Bad(string field) =>
            new FormatException($"Unsupported or invalid cron field \"{field}\".");

        static bool IsEvery(List<Item> f) => f.Count == 1 && f[0].Any && f[0].Step == 0;

        static bool AllPlain(List<Item> f) => f.All(i => i.Plain);

        static string TimeOfDay(int hour, int minute) =>
            $"{(hour % 12 == 0 ? 12 : hour % 12):00}:{minute:00} {(hour < 12 ? "AM" : "PM")}";

        static string Join(IEnumerable<string> items)
        {
            var list = items.ToList();
            return list.Count == 1 ? list[0] : string.Join(", ", list.Take(list.Count - 1)) + " and " + list[list.Count - 1];
        }

        static string Plural(int n, string unit) => n == 1 ? $"1 {unit}" : $"{n} {unit}s";

        static string Time(List<Item> minute, List<Item> hour)
        {
            // Fixed times of day: every combination of the listed hours and minutes.
            if (AllPlain(minute) && AllPlain(hour))
                return "at " + Join(hour.SelectMany(h => minute.Select(m => TimeOfDay(h.Start, m.Start))));

            var m = minute[0];
            string minutes;
            if (minute.Count > 1)
                minutes = $"at {Join(minute.Select(i => i.IsRange ? $"{i.Start} through {i.End}" : $"{i.Start}"))} minutes past the hour";
            else if (m.Any)
                minutes = m.Step == 0 ? "every minute" : $"every {m.Step} minutes";
            else if (m.IsRange)
                minutes = (m.Step == 0 ? "" : $"every {m.Step} minutes, ") + $"minutes {m.Start} through {m.End} past the hour";
            else if (m.Step != 0)
                minutes = $"every {m.Step} minutes, starting at {Plural(m.Start, "minute")} past the hour";
            else
                minutes = $"at {Plural(m.Start, "minute")} past the hour";

            var h = hour[0];
            string hours;
            if (hour.Count > 1)
                hours = "at " + Join(hour.Select(i => i.IsRange ? $"between {TimeOfDay(i.Start, 0)} and {TimeOfDay(i.End, 59)}" : TimeOfDay(i.Start, 0)));
            else if (h.Any)
                hours = h.Step == 0 ? "" : $"every {h.Step} hours";
            else if (h.IsRange || h.Step == 0)
                hours = (h.Step == 0 ? "" : $"every {h.Step} hours, ") + $"between {TimeOfDay(h.Start, 0)} and {TimeOfDay(h.End, 59)}";
            else
                hours = $"every {h.Step} hours, starting at {TimeOfDay(h.Start, 0)}";

            return hours.Length == 0 ? minutes : minutes + ", " + hours;
        }

        static string DayOfMonth(List<Item> dom)
        {
            var d = dom[0];
            if (dom.Count > 1)
                return $"on day {Join(dom.Select(i => i.IsRange ? $"{i.Start} through {i.End}" : $"{i.Start}"))} of the month";
            if (d.Any)
                return $"every {d.Step} days";
            var step = d.Step == 0 ? "" : $"every {d.Step} days, ";
            if (d.IsRange)
                return step + $"between day {d.Start} and {d.End} of the month";
            return d.Step == 0 ? $"on day {d.Start} of the month" : step + $"starting on day {d.Start} of the month";
        }

        // Cron runs when either day field matches, hence "or" when both are restricted.
        static string DayOfWeek(List<Item> dow, bool afterDayOfMonth)
        {
            string Day(int n) => DayNames[n % 7];
            var d = dow[0];
            if (dow.Count == 1 && d.Any)
                return $"every {d.Step} days of the week";
            string text;
            if (dow.Count == 1 && d.IsRange)
                text = (d.Step == 0 ? "" : $"every {d.Step} days of the week, ") + $"{Day(d.Start)} through {Day(d.End)}";
            else if (dow.Count == 1 && d.Step != 0)
                text = $"every {d.Step} days of the week, starting on {Day(d.Start)}";
            else
                return (afterDayOfMonth ? "or on " : "only on ")
                       + Join(dow.Select(i => i.IsRange ? $"{Day(i.Start)} through {Day(i.End)}" : Day(i.Start)));
            return afterDayOfMonth ? "or " + text : text;
        }

        static string Month(List<Item> month)
        {
            string Name(int n) => MonthNames[n - 1];
            var m = month[0];
            if (month.Count > 1)
                return "only in " + Join(month.Select(i => i.IsRange ? $"{Name(i.Start)} through {Name(i.End)}" : Name(i.Start)));
            if (m.Any)
                return $"every {m.Step} months";
            var step = m.Step == 0 ? "" : $"every {m.Step} months, ";
            if (m.IsRange)
                return step + $"{Name(m.Start)} through {Name(m.End)}";
            return m.Step == 0 ? $"only in {Name(m.Start)}" : step + $"starting in {Name(m.Start)}";
        }
    }
}
