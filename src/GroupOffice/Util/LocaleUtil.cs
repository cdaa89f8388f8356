/*
 * Maps the current UI culture to the language code sent at login. Checks run in a fixed order
 * (Korean, Japanese, Simplified Chinese, Traditional Chinese, Vietnamese), and any other culture
 * falls back to "en".
 */
using System.Globalization;

namespace GroupOffice.Util
{
    public static class LocaleUtil
    {
        /// <summary>
        /// 로그인 시 서버에 전달할 언어 (ko, ja, zh_CN, zh_TW, vi, en)
        /// </summary>
        public static string GetLocaleStringToLogin()
        {
            string culture = CultureInfo.CurrentUICulture.Name;
            if (isLocaleKorean(culture)) return "ko";
            if (isLocaleJapnese(culture)) return "ja";
            if (isLocaleSimplifiedChinese(culture)) return "zh_CN";
            if (isLocaleTraditionalChinese(culture)) return "zh_TW";
            if (isLocaleVietnamese(culture)) return "vi";
            return "en";
        }

        public static bool isLocaleKorean(string culture)
        {
            // Prefix test, so both "ko" and "ko-KR" match. Null returns false.
            return culture != null && culture.StartsWith("ko");
        }

        public static bool isLocaleJapnese(string culture)
        {
            return culture != null && culture.StartsWith("ja");
        }

        public static bool isLocaleSimplifiedChinese(string culture)
        {
            // Exact names only, so "zh-Hans-HK" or a bare "zh" match neither Chinese test and fall
            // through to "en".
            return culture == "zh-CN" || culture == "zh-SG" || culture == "zh-CHS" || culture == "zh-Hans";
        }

        public static bool isLocaleTraditionalChinese(string culture)
        {
            return culture == "zh-TW" || culture == "zh-HK" || culture == "zh-MO" || culture == "zh-CHT" || culture == "zh-Hant";
        }

        public static bool isLocaleVietnamese(string culture)
        {
            return culture != null && culture.StartsWith("vi");
        }
    }
}
