/*
 * Static clock whose Now, UtcNow and Today come from replaceable delegates. Set replaces Now and
 * derives the other two from it, so all three agree, and ResetToDefault restores the system clock.
 * The delegates are static, so a Set call affects every caller in the process until the next
 * reset.
 */
using System;

namespace VELTETOR.Utils
{
    public static class DateTimeProvider
    {
        private static readonly Func<DateTime> _defaultNow = () => DateTime.Now;
        private static readonly Func<DateTime> _defaultUtcNow = () => DateTime.UtcNow;
        private static readonly Func<DateTime> _defaultToday = () => DateTime.Today;

        private static Func<DateTime> _dateTimeNowFunc = _defaultNow;
        private static Func<DateTime> _dateTimeUtcNowFunc = _defaultUtcNow;
        private static Func<DateTime> _dateTimeTodayFunc = _defaultToday;

        public static DateTime Now => _dateTimeNowFunc.Invoke();

        public static DateTime UtcNow => _dateTimeUtcNowFunc.Invoke();

        public static DateTime Today => _dateTimeTodayFunc.Invoke();
        
        public static void Set(Func<DateTime> dateTimeNowFunc)
        {
            ArgumentNullException.ThrowIfNull(dateTimeNowFunc, nameof(dateTimeNowFunc));
            
            _dateTimeNowFunc = dateTimeNowFunc;
            // The lambda reads the field on each call, so it follows later Set calls.
            // ToUniversalTime treats an Unspecified kind as local time.
            _dateTimeUtcNowFunc = () => _dateTimeNowFunc().ToUniversalTime();
            _dateTimeTodayFunc = () => _dateTimeNowFunc().Date;
        }
        
        public static void ResetToDefault()
        {
            _dateTimeNowFunc = _defaultNow;
            _dateTimeUtcNowFunc = _defaultUtcNow;
            _dateTimeTodayFunc = _defaultToday;
        }
    }
}
