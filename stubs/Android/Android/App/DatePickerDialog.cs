// Stands in for Android.App.DatePickerDialog and TimePickerDialog with their pickers: a dialog holding a picker
// (ids datePicker, timePicker: the device types "2025-01-31" or "19:30" into it) and OK (button1), which raises
// DateSet / TimeSet with what the picker holds.
using System;
using Android.Content;
using Android.Views;
using Android.Widget;

namespace Android.App
{
    public class DatePickerDialog : AlertDialog
    {
        public DatePickerDialog(Context context, EventHandler<DateSetEventArgs> callBack, int year, int monthOfYear, int dayOfMonth) : base(context)
        {
            DatePicker = new DatePicker(context) { Id = Android.Resource.Id.DatePicker, Date = new DateTime(year, monthOfYear + 1, dayOfMonth) };
            new Builder(context, this).SetView(DatePicker).SetPositiveButton("OK", (s, e) => callBack(this, new DateSetEventArgs(DatePicker.Date)));
        }

        public DatePicker DatePicker { get; }

        public class DateSetEventArgs : EventArgs
        {
            public DateSetEventArgs(DateTime date)
            {
                Date = date;
            }

            public DateTime Date { get; }
        }
    }

    public class TimePickerDialog : AlertDialog
    {
        /// <summary>
        /// is24HourView is ignored, unlike Android, which uses it to choose a 24-hour or AM/PM
        /// clock.
        /// </summary>
        public TimePickerDialog(Context context, EventHandler<TimeSetEventArgs> callBack, int hourOfDay, int minute, bool is24HourView) : base(context)
        {
            var picker = new TimePicker(context) { Id = Android.Resource.Id.TimePicker, Time = new TimeSpan(hourOfDay, minute, 0) };
            new Builder(context, this).SetView(picker).SetPositiveButton("OK", (s, e) => callBack(this, new TimeSetEventArgs(picker.Time.Hours, picker.Time.Minutes)));
        }

        public class TimeSetEventArgs : EventArgs
        {
            public TimeSetEventArgs(int hourOfDay, int minute)
            {
                HourOfDay = hourOfDay;
                Minute = minute;
            }

            public int HourOfDay { get; }

            public int Minute { get; }
        }
    }
}

namespace Android.Widget
{
    public class DatePicker : View
    {
        public DatePicker(Context context) : base(context)
        {
        }

        public DateTime Date { get; set; }

        /// <summary>
        /// Stored only, unlike Android's DatePicker, which refuses dates before MinDate.
        /// </summary>
        public long MinDate { get; set; }
    }

    public class TimePicker : View
    {
        public TimePicker(Context context) : base(context)
        {
        }

        public TimeSpan Time { get; set; }
    }
}
