using System;

public static class GlobleHelper
{
    /// <summary>
    /// 将天数转换为时间字符串
    /// </summary>
    /// <param name="l"></param>
    /// <returns></returns>
    public static string ToTimeString(this UInt64 l)
    {
        UInt64 a=0;
        UInt64 c=0;
        UInt64 b=0;

        // A 360-day year of twelve 30-day months; the year is zero-based and month and day start
        // at 1. Day 400 gives 1年 2月 11日.
        a = l / 30 / 12;
        b = l % 360 / 30+1;
        c = l % 30+1;
        string s = a.ToString("0") + "年 " + b.ToString("0") + "月 " + c.ToString("0") + "日";
        return s;

    }
}
