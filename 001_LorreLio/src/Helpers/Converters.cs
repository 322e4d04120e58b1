using System;
using System.Globalization;
using Xamarin.Forms;

namespace LorreLio.Helpers
{
    /// <summary>
    /// Shows an element only for items of one report group ("Inventory", "Compliance", "Utility"
    /// or "Key"); a group that is none of the last three counts as "Inventory".
    /// </summary>
    public abstract class ReportGroupVisibility : IValueConverter
    {
        readonly string group;

        protected ReportGroupVisibility(string group) => this.group = group;

        public static string GroupOf(object value)
        {
            foreach (var known in new[] { "Compliance", "Utility", "Key" })
                if (string.Equals(value as string, known, StringComparison.OrdinalIgnoreCase))
                    return known;
            return "Inventory";
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => GroupOf(value) == group;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }

    public class GeneralInventoryReportVisibility : ReportGroupVisibility { public GeneralInventoryReportVisibility() : base("Inventory") { } }
    public class ComplianceInventoryReportVisibility : ReportGroupVisibility { public ComplianceInventoryReportVisibility() : base("Compliance") { } }
    public class UtilityInventoryReportVisibility : ReportGroupVisibility { public UtilityInventoryReportVisibility() : base("Utility") { } }
    public class KeyInventoryReportVisibility : ReportGroupVisibility { public KeyInventoryReportVisibility() : base("Key") { } }

    /// <summary>
    /// Turns a group name into the prompt of the notes box: Utility notes hold the meter reading,
    /// Key notes the number of keys. Any other text passes through unchanged.
    /// </summary>
    public class NotesTextConverter : IValueConverter
    {
        public static string Prompt(object group)
        {
            switch (ReportGroupVisibility.GroupOf(group))
            {
                case "Utility": return "Meter reading";
                case "Key": return "Number of keys";
                default: return "Notes";
            }
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var text = value as string;
            return text != null && string.Equals(text, ReportGroupVisibility.GroupOf(text), StringComparison.OrdinalIgnoreCase) ? Prompt(text) : value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }

    /// <summary>
    /// Utility and Key notes are numbers, so those groups get the numeric keyboard. Bound to a
    /// text property (a placeholder), it gives the notes prompt instead.
    /// </summary>
    public class GroupKeyboardType : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (targetType == typeof(string))
                return NotesTextConverter.Prompt(value);
            var group = ReportGroupVisibility.GroupOf(value);
            return group == "Utility" || group == "Key" ? Keyboard.Numeric : Keyboard.Default;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }

    /// <summary>
    /// Shows the cleanliness row of a previous inspection only when one was recorded.
    /// </summary>
    public class CleanlinessPreviousInspectionVisibility : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => !string.IsNullOrWhiteSpace(value as string);

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }

    /// <summary>
    /// A report date as "05 Mar 2024".
    /// </summary>
    public class DateConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value is DateTime date ? date.ToString("dd MMM yyyy", culture) : value;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }

    /// <summary>
    /// A charge as text and back: no charge shows an empty box (so the placeholder shows), and
    /// text that is not a number counts as no charge.
    /// </summary>
    public class ChargeValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var charge = System.Convert.ToDouble(value ?? 0d, culture);
            return charge == 0 ? "" : charge.ToString("0.00", culture);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            => double.TryParse(value as string, NumberStyles.Number, culture, out var charge) ? charge : 0d;
    }

    public class InverseBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => !(value is bool b && b);

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => !(value is bool b && b);
    }
}
