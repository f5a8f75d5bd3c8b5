// Stands in for DevExpress.XtraScheduler.Xml.RecurrenceInfoXmlPersistenceHelper, written from this project's callers:
// reads a recurrence rule from the XML an event keeps (one RecurrenceInfo element whose attributes are the rule's
// properties).
using System;
using System.Globalization;
using System.Xml.Linq;

namespace DevExpress.XtraScheduler.Xml
{
    public static class RecurrenceInfoXmlPersistenceHelper
    {
        public static RecurrenceInfo ObjectFromXml(string xml)
        {
            var element = XElement.Parse(xml);
            var info = new RecurrenceInfo();
            string Attr(string name) => element.Attribute(name)?.Value;
            DateTime Date(string text) => DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
            // Only these nine attributes are read here; others such as OccurrenceCount, AllDay and
            // Id keep their defaults, whereas DevExpress restores them from the XML as well.
            if (Attr("Type") is string type) info.Type = (RecurrenceType)Enum.Parse(typeof(RecurrenceType), type, true);
            if (Attr("Start") is string start) info.Start = Date(start);
            if (Attr("End") is string end) info.End = Date(end);
            if (Attr("Range") is string range) info.Range = (RecurrenceRange)Enum.Parse(typeof(RecurrenceRange), range, true);
            if (Attr("Periodicity") is string periodicity) info.Periodicity = int.Parse(periodicity, CultureInfo.InvariantCulture);
            if (Attr("WeekDays") is string weekDays) info.WeekDays = (WeekDays)Enum.Parse(typeof(WeekDays), weekDays, true);
            if (Attr("DayNumber") is string dayNumber) info.DayNumber = int.Parse(dayNumber, CultureInfo.InvariantCulture);
            if (Attr("WeekOfMonth") is string weekOfMonth) info.WeekOfMonth = (WeekOfMonth)Enum.Parse(typeof(WeekOfMonth), weekOfMonth, true);
            if (Attr("Month") is string month) info.Month = int.Parse(month, CultureInfo.InvariantCulture);
            return info;
        }

    }
}
