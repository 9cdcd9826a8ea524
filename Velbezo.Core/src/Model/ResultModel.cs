/*
 * Row types for a result list. ResultDateModel is a header row that carries only date text.
 * ResultValueModel is a timed reading with a formatted value, a colour and a progress percentage
 * that is set later from a supplied maximum.
 */
using System;
using System.Drawing;

namespace Velbezo.Core.Model
{
    public class ResultModel
    {
        public bool IsDateVisible { get; set; }
        public string DateText { get; set; }
        public string TimeText { get; set; }
        public string ValueText { get; set; }
        public DateTime Date { get; set; }
        public double Value { get; set; }
        public double Progress { get; set; }
        public Color ProgressColor { get; set; }
        
    }

    public class ResultDateModel : ResultModel
    {
        public ResultDateModel(string dateText)
        {
            IsDateVisible = true;
            DateText = dateText;
            // A header row gets -1 as its Value instead of a reading.
            Value = -1;
        }
    }


    public class ResultValueModel : ResultModel
    {
       

        public ResultValueModel(DateTime date, double value)
        {
            Date = date;
            TimeText = date.ToShortTimeString();
            Value = value;
            // For example 0.456 gives "0.46"; a decimal comma from the culture is replaced with a
            // period.
            ValueText = value.ToString("0.00").Replace(",", ".");
            ProgressColor = Common.GetProgressColor(Value);
        }

        public void SetProgress(double maxBacValue)
        {
            // Scales the value against the maximum, so 0.3 with a maximum of 0.6 gives 50. A
            // maximum of 0 yields infinity or NaN, because double division does not throw.
            Progress = (Value / maxBacValue) * 100;
        }
    }
}
