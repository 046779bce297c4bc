// Stand-in for plain types of the debug-console store asset that the app's SRDebugger interfaces name
// (trigger position, bug report, pinnable option, system-information entry).
using System.Collections.Generic;
using SRDebugger.Services;

namespace SRDebugger
{
    public enum PinAlignment { TopLeft, TopRight, BottomLeft, BottomRight }

    public class BugReport
    {
        public List<ConsoleEntry> ConsoleLog;
        public string Email;
        public string UserDescription;
        public Dictionary<string, Dictionary<string, object>> SystemInformation;
        public byte[] ScreenshotData;
    }
}

namespace SRDebugger.Internal
{
    public class OptionDefinition
    {
        public string Name { get; private set; }
        public string Category { get; private set; }
        public int SortPriority { get; private set; }

        public OptionDefinition(string name, string category, int sortPriority)
        {
            Name = name; Category = category; SortPriority = sortPriority;
        }
    }

    public class InfoEntry
    {
        public string Title { get; private set; }
        public object Value { get; private set; }
        public bool IsPrivate { get; private set; }

        public static InfoEntry Create(string title, object value, bool isPrivate = false)
        {
            return new InfoEntry { Title = title, Value = value, IsPrivate = isPrivate };
        }
    }
}
