/*
 * Formats a day count as a date on a calendar of 30-day months and 360-day years.
 */
using System;

public static class GlobleHelper
{
    /// <summary>
    /// 将天数转换为时间字符串
    /// </summary>
    /// <param name="days"></param>
    /// <returns></returns>
    public static string ToTimeString(this UInt64 days)
    {
        UInt64 year = days / 30 / 12;
        // Month and day are 1-based and the year is 0-based, e.g. 400 days gives year 1, month 2,
        // day 11.
        UInt64 month = days % 360 / 30+1;
        UInt64 day = days % 30+1;
        return year.ToString("0") + "年 " + month.ToString("0") + "月 " + day.ToString("0") + "日";

    }
}
