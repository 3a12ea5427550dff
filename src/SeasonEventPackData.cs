using UnityEngine;
using System;

public class SeasonEventPackData
{
    public bool enabled;
    public int packageIndex;
    public DateTime startDate;
    public DateTime endDate;

    /// <summary>
    /// Expects "enable,packageIndex,MM-DD,MM-DD"; fewer fields or a malformed date throw, while bad
    /// enable or index values parse as 0.
    /// </summary>
    public SeasonEventPackData(string optionData)
    {
        string[] d = optionData.Split(',');
        int enable = 0;

        int.TryParse(d[0], out enable);
        enabled = enable == 1;

        int.TryParse(d[1], out packageIndex);

        int startDateMonth = int.Parse(d[2].Split('-')[0]);
        int startDateDay = int.Parse(d[2].Split('-')[1]);

        int endDateMonth = int.Parse(d[3].Split('-')[0]);
        int endDateDay = int.Parse(d[3].Split('-')[1]);

        startDate = new DateTime(DateTime.Now.Year, startDateMonth, startDateDay);
        // End date is made exclusive by adding a day, so an end of 12-31 runs through that whole
        // day.
        endDate = new DateTime(DateTime.Now.Year, endDateMonth, endDateDay).AddDays(1);

        // A range crossing New Year, such as 12-20 to 01-05, moves the start into the last year while
        // today is still before its end, else the end into the next year.
        if (endDate < startDate)
        {
            if (DateTime.Now < endDate)
            {
                startDate = startDate.AddYears(-1);
            }
            else
            {
                endDate = endDate.AddYears(1);
            }
        }
    }
}
