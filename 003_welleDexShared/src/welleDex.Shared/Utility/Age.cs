using System;

namespace welleDex.Shared.Utility
{
    // Whole years between two dates, and the whole months left after them
    public class Age
    {
        public int Years { get; }
        public int Months { get; }

        public Age(DateTime from, DateTime to)
        {
            int months = (to.Year - from.Year) * 12 + to.Month - from.Month;
            if (to.Day < from.Day)
                months--;
            if (months < 0)
                months = 0;
            Years = months / 12;
            Months = months % 12;
        }
    }
}
