/*
 * Validates and normalizes the options of a time-span property editor inside the attribute
 * constructor, which throws on any invalid argument. Hours per day must lie in 1–24 and the unit
 * must be a defined TimeSpanUnit. The minimum and maximum are parsed from text expressions using
 * that day length, and the input format is reduced to a lowercase, pipe-separated list of units.
 * CreateTimeSpanConverter then passes part of the stored options to a TimeSpanConverter.
 */
using VELTETOR.Utils;
using VELTETOR.Utils.Converters;
using System;
using System.Text;

namespace VELTETOR.Enterprise.BusinessModelling.Attributes
{
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public sealed class TimeSpanEditorOptionsAttribute : Attribute
    {
        public const string DefaultInputFormat = "d|h|m";
        public const string DefaultMaxValue = "10000000d";
        public const string DefaultMinValue = "0h";
        public const int DefaultNumberOfHoursInOneDay = 24;
        public const TimeSpanUnit DefaultTimeSpanUnit = TimeSpanUnit._1_Hour;
        public const string DefaultEmptyNotNullValue = "0h";
        public const bool UseCeilingToFullDayForTimeEditorDefaultValue = false;

        public TimeSpan MaxValue { get; }
        public TimeSpan MinValue { get; }
        public int NumberOfHoursInOneDay { get; }
        public TimeSpanUnit TimeSpanUnit { get; }
        public string EmptyNotNullvalue { get; }
        public string InputFormat { get; }
        public bool UseCeilingToFullDayForTimeEditor { get; }

        public TimeSpanEditorOptionsAttribute(
            int numberOfHoursInOneDay = DefaultNumberOfHoursInOneDay,
            TimeSpanUnit timeSpanUnit = DefaultTimeSpanUnit,
            string maxValue = DefaultMaxValue,
            string minValue = DefaultMinValue,
            string inputFormat = DefaultInputFormat,
            string emptyNotNullValue = DefaultEmptyNotNullValue,
            bool useCeilingToFullDayForTimeEditor = UseCeilingToFullDayForTimeEditorDefaultValue)
        {
            // Accepts 1 through 24 only: a shorter day such as 8 hours is allowed, while 0 or 25
            // throws.
            if (numberOfHoursInOneDay <= 0 || numberOfHoursInOneDay > DefaultNumberOfHoursInOneDay)
            {
                throw new ArgumentOutOfRangeException($"Parameter '{nameof(numberOfHoursInOneDay)}' must be within range 1-24. Parameter value: {numberOfHoursInOneDay}");
            }
            // Only the units TimeSpanUnit defines are accepted.
            if (!Enum.IsDefined(typeof(TimeSpanUnit), timeSpanUnit))
            {
                throw new ArgumentException($"TimeSpan unit '{timeSpanUnit}' is not supported!");
            }

            UseCeilingToFullDayForTimeEditor = useCeilingToFullDayForTimeEditor;
            TimeSpanUnit = timeSpanUnit;

            // A maxValue that TrimToNull turns into null falls back to DefaultMaxValue. In either
            // case the expression is parsed with the same hours-per-day value.
            maxValue = maxValue.TrimToNull();
            if (maxValue == null)
            {
                MaxValue = TimeSpanUtils.FromTimeSpanExpression(DefaultMaxValue, numberOfHoursInOneDay);
            }
            else
            {
                MaxValue = TimeSpanUtils.FromTimeSpanExpression(maxValue, numberOfHoursInOneDay);
            }

            // Same fallback for the minimum, using DefaultMinValue.
            minValue = minValue.TrimToNull();
            if (minValue == null)
            {
                MinValue = TimeSpanUtils.FromTimeSpanExpression(DefaultMinValue, numberOfHoursInOneDay);
            }
            else
            {
                MinValue = TimeSpanUtils.FromTimeSpanExpression(minValue, numberOfHoursInOneDay);
            }

            // There is no default here: a null or blank format throws instead of falling back.
            inputFormat = inputFormat.TrimToNull();
            if (inputFormat == null)
            {
                throw new ArgumentException($"Argument '{nameof(inputFormat)}' cannot be NULL!");
            }
            if (inputFormat != DefaultInputFormat) //kontrola pokud do konfigurace vstoupila jina hodnota, kvuli pripadne konfigurovane mezere, pismenkam nebo opacne konfiguraci
            {
                // Rebuilds the format from its unit letters in lowercase, dropping spaces and
                // pipes and putting one pipe between units. For example, 'D | H' becomes 'd|h' and
                // 'dhms' becomes 'd|h|ms'.
                var sb = new StringBuilder();
                var inputFormatLowerCase = inputFormat.ToLowerInvariant();
                int timeUnitCount = 0;

                for (int i = 0; i < inputFormatLowerCase.Length; i++)
                {
                    var c = inputFormatLowerCase[i];
                    switch (c)
                    {
                        case ' ':
                            //ignor
                            break;
                        case '|':
                            //ignor
                            break;
                        case 'd':
                        case 'h':
                        case 's':
                            timeUnitCount++;
                            if (sb.Length > 0)
                            {
                                sb.Append('|');
                            }
                            sb.Append(c);
                            break;
                        // An 'm' followed at once by 's' is read as the unit 'ms', and the 's' is
                        // consumed. 'm s' with a space gives two units, 'm|s'.
                        case 'm':
                            timeUnitCount++;
                            if (sb.Length > 0)
                            {
                                sb.Append('|');
                            }
                            sb.Append(c);
                            if (inputFormatLowerCase.Length > i + 1 &&
                                inputFormatLowerCase[i + 1] == 's')
                            {
                                sb.Append('s');
                                i++;
                            }
                            break;
                        // Any other character, digits included, rejects the whole format.
                        default:
                            throw new ArgumentException($"Argument '{nameof(inputFormat)}' contains invalid characters ({c}). Valid: d, h, m, s, ms, |");
                    }
                }

                // Catches formats made only of spaces and pipes, such as '| |', which pass the
                // blank check but name no unit.
                if (timeUnitCount == 0)
                {
                    throw new ArgumentException($"Argument '{nameof(inputFormat)}' does not contain time character (d, h, m, s)!");
                }

                // Order and repeats are kept, so 'hd' stays 'h|d' and 'dd' becomes 'd|d'.
                inputFormat = sb.ToString();
            }

            InputFormat = inputFormat;
            NumberOfHoursInOneDay = numberOfHoursInOneDay;
            // The empty value is stored as passed, without trimming or parsing.
            EmptyNotNullvalue = emptyNotNullValue;
        }

        /// <summary>
        /// The converter receives only the day length, empty value and unit; the input format and
        /// the min and max limits stay on this attribute.
        /// </summary>
        public TimeSpanConverter CreateTimeSpanConverter(bool isNullable)
        {
            return new TimeSpanConverter(isNullable, NumberOfHoursInOneDay, EmptyNotNullvalue, TimeSpanUnit);
        }
    }
}
