using System;
using System.Globalization;

namespace GroupOffice.Util
{
    public static class TimeUtil
    {
        /// <summary>
        /// 서버 시간 문자열 (yyyy-MM-ddTHH:mm:ss...) 을 프로필 날짜 (yyyy-MM-dd) 로
        /// </summary>
        public static string ConvertProfileTime(string time)
        {
            DateTime date;
            if (time != null && DateTime.TryParse(time, CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
            {
                return date.ToString("yyyy-MM-dd");
            }
            return time;
        }
    }
}
