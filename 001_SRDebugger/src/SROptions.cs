using System;

/// <summary>
/// One shared instance is exposed through Current and is created when the type is first used.
/// </summary>
public class SROptions
{
    private static readonly SROptions _current = new SROptions();
    public event SROptionsPropertyChanged PropertyChanged;

    public static SROptions Current
    {
        get { return _current; }
    }

    /// <summary>
    /// Does nothing when no handler is subscribed.
    /// </summary>
    public void OnPropertyChanged(string propertyName)
    {
        if (PropertyChanged != null)
        {
            PropertyChanged(this, propertyName);
        }
    }

    /// <summary>
    /// Sets the range of a numeric property in the options screen.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class NumberRangeAttribute : Attribute
    {
        public readonly double Max;
        public readonly double Min;

        /// <summary>
        /// Values are stored as given, and a min greater than max is not rejected here.
        /// </summary>
        public NumberRangeAttribute(double min, double max)
        {
            Min = min;
            Max = max;
        }
    }

    /// <summary>
    /// Sets the increment of a numeric property in the options screen.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class IncrementAttribute : Attribute
    {
        public readonly double Increment;

        /// <summary>
        /// Zero and negative increments are stored as given.
        /// </summary>
        public IncrementAttribute(double increment)
        {
            Increment = increment;
        }
    }

    /// <summary>
    /// Sets the sort priority of a property in the options screen. Higher priority (or higher precedence) properties are sorted earlier in the options screen.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Method)]
    public sealed class SortAttribute : Attribute
    {
        public readonly int SortPriority;

        public SortAttribute(int priority)
        {
            SortPriority = priority;
        }
    }

    /// <summary>
    /// Sets the display name of a property in the options screen. Property names are used by default.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Method)]
    public sealed class DisplayNameAttribute : Attribute
    {
        public readonly string Name;

        /// <summary>
        /// The name is stored as given, including null.
        /// </summary>
        public DisplayNameAttribute(string name)
        {
            Name = name;
        }
    }
}
