// Stand-in for the Independentsoft.Exchange EWS client library together with the Exchange / Office 365
// server it talks to: no network, everything happens in-process on disk under the folder named by the
// environment variable EWS_STORE (see MailboxStore.cs). This file: recurrence patterns and ranges,
// each written to the item file as one readable line, e.g.
// "Recurrence: Weekly interval=1 days=Monday,Wednesday; EndDate 2024-01-01..2024-03-01".

using System;
using System.Collections.Generic;

namespace Independentsoft.Exchange
{
    public class Recurrence
    {
        public RecurrencePattern Pattern { get; set; }
        public RecurrenceRange Range { get; set; }
        public override string ToString()
        {
            return (Pattern == null ? "(no pattern)" : Pattern.ToString()) + "; " + (Range == null ? "(no range)" : Range.ToString());
        }
    }

    public class TaskRecurrence : Recurrence { }

    public abstract class RecurrencePattern
    {
        internal static string Days(IList<DayOfWeek> days)
        {
            List<string> names = new List<string>();
            if (days != null) foreach (DayOfWeek d in days) names.Add(d.ToString());
            return names.Count == 0 ? "(none)" : string.Join(",", names);
        }
    }

    public class DailyRecurrencePattern : RecurrencePattern
    {
        public DailyRecurrencePattern(int interval) { Interval = interval; }
        public int Interval { get; set; }
        public override string ToString() { return "Daily interval=" + Interval; }
    }

    public class WeeklyRecurrencePattern : RecurrencePattern
    {
        public WeeklyRecurrencePattern(int interval, IList<DayOfWeek> daysOfWeek)
        {
            Interval = interval;
            DaysOfWeek = daysOfWeek ?? new List<DayOfWeek>();
        }
        public int Interval { get; set; }
        public IList<DayOfWeek> DaysOfWeek { get; set; }
        public override string ToString() { return "Weekly interval=" + Interval + " days=" + Days(DaysOfWeek); }
    }

    public class AbsoluteMonthlyRecurrencePattern : RecurrencePattern
    {
        public AbsoluteMonthlyRecurrencePattern(int interval, int dayOfMonth) { Interval = interval; DayOfMonth = dayOfMonth; }
        public int Interval { get; set; }
        public int DayOfMonth { get; set; }
        public override string ToString() { return "AbsoluteMonthly interval=" + Interval + " dayOfMonth=" + DayOfMonth; }
    }

    public class RelativeMonthlyRecurrencePattern : RecurrencePattern
    {
        public RelativeMonthlyRecurrencePattern(int interval, IList<DayOfWeek> daysOfWeek, DayOfWeekIndex dayOfWeekIndex)
        {
            Interval = interval;
            DaysOfWeek = daysOfWeek ?? new List<DayOfWeek>();
            DayOfWeekIndex = dayOfWeekIndex;
        }
        public int Interval { get; set; }
        public IList<DayOfWeek> DaysOfWeek { get; set; }
        public DayOfWeekIndex DayOfWeekIndex { get; set; }
        public override string ToString() { return "RelativeMonthly interval=" + Interval + " days=" + Days(DaysOfWeek) + " index=" + DayOfWeekIndex; }
    }

    public class AbsoluteYearlyRecurrencePattern : RecurrencePattern
    {
        public AbsoluteYearlyRecurrencePattern(Month month, int dayOfMonth) { Month = month; DayOfMonth = dayOfMonth; }
        public Month Month { get; set; }
        public int DayOfMonth { get; set; }
        public override string ToString() { return "AbsoluteYearly month=" + Month + " dayOfMonth=" + DayOfMonth; }
    }

    public class RelativeYearlyRecurrencePattern : RecurrencePattern
    {
        public RelativeYearlyRecurrencePattern(Month month, IList<DayOfWeek> daysOfWeek, DayOfWeekIndex dayOfWeekIndex)
        {
            Month = month;
            DaysOfWeek = daysOfWeek ?? new List<DayOfWeek>();
            DayOfWeekIndex = dayOfWeekIndex;
        }
        public Month Month { get; set; }
        public IList<DayOfWeek> DaysOfWeek { get; set; }
        public DayOfWeekIndex DayOfWeekIndex { get; set; }
        public override string ToString() { return "RelativeYearly month=" + Month + " days=" + Days(DaysOfWeek) + " index=" + DayOfWeekIndex; }
    }

    public abstract class RecurrenceRange
    {
        protected RecurrenceRange(DateTime startDate) { StartDate = startDate; }
        public DateTime StartDate { get; set; }
    }

    public class NoEndRecurrenceRange : RecurrenceRange
    {
        public NoEndRecurrenceRange(DateTime startDate) : base(startDate) { }
        public override string ToString() { return "NoEnd from " + ItemText.Format(StartDate); }
    }

    public class NumberedRecurrenceRange : RecurrenceRange
    {
        public NumberedRecurrenceRange(DateTime startDate, int numberOfOccurrences) : base(startDate) { NumberOfOccurrences = numberOfOccurrences; }
        public int NumberOfOccurrences { get; set; }
        public override string ToString() { return "Numbered from " + ItemText.Format(StartDate) + " count=" + NumberOfOccurrences; }
    }

    public class EndDateRecurrenceRange : RecurrenceRange
    {
        public EndDateRecurrenceRange(DateTime startDate, DateTime endDate) : base(startDate) { EndDate = endDate; }
        public DateTime EndDate { get; set; }
        public override string ToString() { return "EndDate " + ItemText.Format(StartDate) + ".." + ItemText.Format(EndDate); }
    }
}
