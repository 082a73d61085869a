// Stand-in for Outlook's object model (Microsoft.Office.Interop.Outlook) and Office's ribbon
// interfaces (Microsoft.Office.Core), which are not served here. Outlook is the host: this only
// lets the add-in's code run. Save() prints every field set on the appointment to standard output.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Microsoft.Office.Core
{
    public interface IRibbonExtensibility
    {
        string GetCustomUI(string RibbonID);
    }

    public interface IRibbonUI
    {
        void Invalidate();
    }

    public interface IRibbonControl
    {
        string Id { get; }
        object Context { get; }
        string Tag { get; }
    }
}

namespace Microsoft.Office.Interop.Outlook
{
    public enum OlItemType { olMailItem = 0, olAppointmentItem = 1 }
    public enum OlMeetingStatus { olNonMeeting = 0, olMeeting = 1 }
    public enum OlRecurrenceType { olRecursDaily = 0, olRecursWeekly = 1, olRecursMonthly = 2, olRecursMonthNth = 3 }

    [Flags]
    public enum OlDaysOfWeek
    {
        olSunday = 1, olMonday = 2, olTuesday = 4, olWednesday = 8, olThursday = 16, olFriday = 32, olSaturday = 64
    }

    public class Application
    {
        public TimeZones TimeZones { get; } = new TimeZones();

        public object CreateItem(OlItemType itemType)
        {
            // Only appointments are made in this stub. Outlook's CreateItem also returns mail and
            // other item types.
            if (itemType != OlItemType.olAppointmentItem) throw new NotSupportedException(itemType.ToString());
            return new AppointmentItem();
        }
    }

    public class TimeZones
    {
        public TimeZone this[string id] => new TimeZone { ID = id };
    }

    public class TimeZone
    {
        public string ID { get; set; }
    }

    /// <summary>Records what is set on it; only the fields given a value are printed.</summary>
    public abstract class RecordedItem
    {
        protected readonly Dictionary<string, object> fields = new Dictionary<string, object>();

        protected T Get<T>(string name) => fields.TryGetValue(name, out var value) ? (T)value : default(T);
        protected void Set(string name, object value) => fields[name] = value;

        protected IEnumerable<string> Lines() => fields.Select(f => $"{f.Key}: {(f.Value is TimeZone zone ? zone.ID : Convert.ToString(f.Value, CultureInfo.InvariantCulture))}");
    }

    public class RecurrencePattern : RecordedItem
    {
        public OlRecurrenceType RecurrenceType { get => Get<OlRecurrenceType>(nameof(RecurrenceType)); set => Set(nameof(RecurrenceType), value); }
        public OlDaysOfWeek DayOfWeekMask { get => Get<OlDaysOfWeek>(nameof(DayOfWeekMask)); set => Set(nameof(DayOfWeekMask), value); }
        public int DayOfMonth { get => Get<int>(nameof(DayOfMonth)); set => Set(nameof(DayOfMonth), value); }
        public int Instance { get => Get<int>(nameof(Instance)); set => Set(nameof(Instance), value); }
        public int Interval { get => Get<int>(nameof(Interval)); set => Set(nameof(Interval), value); }
        public DateTime PatternEndDate { get => Get<DateTime>(nameof(PatternEndDate)); set => Set(nameof(PatternEndDate), value); }

        internal IEnumerable<string> Print() => Lines().Select(line => "Recurrence." + line);
    }

    public class AppointmentItem : RecordedItem
    {
        private RecurrencePattern recurrence;

        public string Subject { get => Get<string>(nameof(Subject)); set => Set(nameof(Subject), value); }
        public DateTime Start { get => Get<DateTime>(nameof(Start)); set => Set(nameof(Start), value); }
        public TimeZone StartTimeZone { get => Get<TimeZone>(nameof(StartTimeZone)); set => Set(nameof(StartTimeZone), value); }
        public TimeZone EndTimeZone { get => Get<TimeZone>(nameof(EndTimeZone)); set => Set(nameof(EndTimeZone), value); }
        public int Duration { get => Get<int>(nameof(Duration)); set => Set(nameof(Duration), value); }
        public OlMeetingStatus MeetingStatus { get => Get<OlMeetingStatus>(nameof(MeetingStatus)); set => Set(nameof(MeetingStatus), value); }
        public string Body { get => Get<string>(nameof(Body)); set => Set(nameof(Body), value); }
        public string Location { get => Get<string>(nameof(Location)); set => Set(nameof(Location), value); }

        /// <summary>
        /// Only creates the pattern in this stub. In Outlook, calling GetRecurrencePattern also
        /// makes the appointment recurring.
        /// </summary>
        public RecurrencePattern GetRecurrencePattern() => recurrence ?? (recurrence = new RecurrencePattern());

        public void Save()
        {
            Console.WriteLine("Outlook: appointment saved");
            foreach (var line in Lines().Concat(recurrence?.Print() ?? Enumerable.Empty<string>()))
                Console.WriteLine("  " + line);
        }

        /// <summary>
        /// Prints one line and ignores modal. Outlook opens the appointment in an inspector window.
        /// </summary>
        public void Display(bool modal) => Console.WriteLine("Outlook: appointment displayed");
    }
}
