/*
 * Maps the game's Locale values to the language codes each consumer expects and to per-language
 * legal document addresses. It also sets the text culture and number formatting for a chosen
 * locale. LoadStrings and ReloadStrings apply the format options, the culture and the cached
 * format strings in that order; ReloadStrings also clears the glyph buffer. The bounty and time
 * helpers keep the last value and its formatted text in static fields, which LoadCachedStrings
 * invalidates, so repeated calls with an unchanged value skip formatting.
 */
using System;
using System.Text;

namespace sydaro.ui
{
    public class LocaleUtilities
    {
        /// <summary>
        /// Values 1 to 5 are the only locales the device language can match. LOCALE_JAPANESE shares
        /// 6 with LOCALE_COUNT, so LOCALE_COUNT maps like Japanese everywhere below. LOCALE_SN and
        /// LOCALE_LOCALIZATION share -1 and fall to the default branches.
        /// </summary>
        public enum Locale
        {
            LOCALE_NONE = 0,
            LOCALE_ENGLISH = 1,
            LOCALE_FRENCH = 2,
            LOCALE_GERMAN = 3,
            LOCALE_ITALIAN = 4,
            LOCALE_SPANISH = 5,

            LOCALE_COUNT = 6,
            LOCALE_LAST = LOCALE_SPANISH,

            LOCALE_JAPANESE = LOCALE_COUNT,
            LOCALE_CHINESE = 7,
            LOCALE_KOREAN = 8,

            // locales of other builds of the game, which no option of this one takes
            LOCALE_SN = -1,
            LOCALE_LOCALIZATION = -1
        }

        /// <summary>
        /// Key of the cached bounty text; LoadCachedStrings sets it to -1.
        /// </summary>
        private static int s_BountyValue = -1;
        private static string s_BountyString;
        private static string s_BountyFormatString;
        private static string s_TimeFormatString;
        private static string s_TimeString;
        /// <summary>
        /// Seconds behind s_TimeString; LoadCachedStrings sets it to -1 so the next GetTimeString
        /// call formats anew.
        /// </summary>
        private static float s_TimeValue;

        /// <summary>
        /// Compares the device culture's two-letter language name with GetLocaleCode for
        /// LOCALE_ENGLISH up to LOCALE_LAST only. A French device gives LOCALE_FRENCH. Japanese,
        /// Chinese and Korean, numbered above LOCALE_LAST, are never matched here and yield
        /// defaultLocal like any other language.
        /// </summary>
        public static LocaleUtilities.Locale GetDeviceLanguage(LocaleUtilities.Locale defaultLocal)
        {
            String localeCode = System.Globalization.CultureInfo.CurrentCulture.TwoLetterISOLanguageName;

            for (LocaleUtilities.Locale locale = LocaleUtilities.Locale.LOCALE_ENGLISH;
             locale < LocaleUtilities.Locale.LOCALE_LAST + 1; ++locale)
            {
                if (GetLocaleCode(locale) == localeCode)
                    return locale;
            }

            return defaultLocal;
        }

        /// <summary>
        /// Gives the culture name used by AssignCulture and GetDeviceLanguage. Any locale without a
        /// case, including LOCALE_NONE and the -1 values, gives "undefined".
        /// </summary>
        public static string GetLocaleCode(LocaleUtilities.Locale locale)
        {
            String result = null;
            switch (locale)
            {
                case LocaleUtilities.Locale.LOCALE_ENGLISH:
                    {
                        result = "en";
                    }
                    break;

                case LocaleUtilities.Locale.LOCALE_FRENCH:
                    {
                        result = "fr";
                    }
                    break;

                case LocaleUtilities.Locale.LOCALE_GERMAN:
                    {
                        result = "de";
                    }
                    break;

                case LocaleUtilities.Locale.LOCALE_ITALIAN:
                    {
                        result = "it";
                    }
                    break;

                case LocaleUtilities.Locale.LOCALE_JAPANESE:
                    {
                        result = "ja";
                    }
                    break;

                case LocaleUtilities.Locale.LOCALE_SPANISH:
                    {
                        result = "es";
                    }
                    break;

                case LocaleUtilities.Locale.LOCALE_CHINESE:
                    {
                        result = "zh-Hans";	// Simplified Chinese
                    }
                    break;

                case LocaleUtilities.Locale.LOCALE_KOREAN:
                    {
                        result = "ko";
                    }
                    break;

                default:
                    {
                        result = "undefined";
                    }
                    break;
            }

            return result;
        }

        /// <summary>
        /// Same table as GetLocaleCode, except that Chinese uses an underscore in place of the
        /// hyphen.
        /// </summary>
        public static string GetAutologLocaleCode(LocaleUtilities.Locale locale)
        {
            String result = null;
            switch (locale)
            {
                case LocaleUtilities.Locale.LOCALE_ENGLISH:
                    {
                        result = "en";
                    }
                    break;

                case LocaleUtilities.Locale.LOCALE_FRENCH:
                    {
                        result = "fr";
                    }
                    break;

                case LocaleUtilities.Locale.LOCALE_GERMAN:
                    {
                        result = "de";
                    }
                    break;

                case LocaleUtilities.Locale.LOCALE_ITALIAN:
                    {
                        result = "it";
                    }
                    break;

                case LocaleUtilities.Locale.LOCALE_JAPANESE:
                    {
                        result = "ja";
                    }
                    break;

                case LocaleUtilities.Locale.LOCALE_SPANISH:
                    {
                        result = "es";
                    }
                    break;

                case LocaleUtilities.Locale.LOCALE_CHINESE:
                    {
                        result = "zh_Hans";	// Simplified Chinese
                    }
                    break;

                case LocaleUtilities.Locale.LOCALE_KOREAN:
                    {
                        result = "ko";
                    }
                    break;

                default:
                    {
                        result = "undefined";
                    }
                    break;
            }

            return result;
        }

        /// <summary>
        /// Same table, except that the three Asian locales add a region part: "ja_jp", "zh_cn" and
        /// "ko_kr".
        /// </summary>
        public static string GetBlazeLocaleCode(LocaleUtilities.Locale locale)
        {
            String result = null;
            switch (locale)
            {
                case LocaleUtilities.Locale.LOCALE_ENGLISH:
                    {
                        result = "en";
                    }
                    break;

                case LocaleUtilities.Locale.LOCALE_FRENCH:
                    {
                        result = "fr";
                    }
                    break;

                case LocaleUtilities.Locale.LOCALE_GERMAN:
                    {
                        result = "de";
                    }
                    break;

                case LocaleUtilities.Locale.LOCALE_ITALIAN:
                    {
                        result = "it";
                    }
                    break;

                case LocaleUtilities.Locale.LOCALE_JAPANESE:
                    {
                        result = "ja_jp";
                    }
                    break;

                case LocaleUtilities.Locale.LOCALE_SPANISH:
                    {
                        result = "es";
                    }
                    break;

                case LocaleUtilities.Locale.LOCALE_CHINESE:
                    {
                        result = "zh_cn";
                    }
                    break;

                case LocaleUtilities.Locale.LOCALE_KOREAN:
                    {
                        result = "ko_kr";
                    }
                    break;

                default:
                    {
                        result = "undefined";
                    }
                    break;
            }

            return result;
        }

        /// <summary>
        /// Reloads the bounty format through TextManager and sets both cache keys to -1, so the
        /// next bounty and time requests are formatted fresh. An empty lookup result falls back to
        /// the plain number format "{0:n}". The time format is fixed and not looked up.
        /// </summary>
        private static void LoadCachedStrings()
        {
            s_BountyValue = -1;

            s_BountyFormatString = cynovik.TextManager.GetInstance().GetString("BOUNTY_FORMAT");
            if (s_BountyFormatString == "")
            {
                s_BountyFormatString = "{0:n}";
            }

            s_TimeFormatString = "{0:0s2}";
            s_TimeValue = -1.0f;
        }

        public static void AssignCulture(LocaleUtilities.Locale locale)
        {
            // Set the app's current culture.
            cynovik.TextManager.Culture = new System.Globalization.CultureInfo(GetLocaleCode(locale));
        }

        /// <summary>
        /// Format options and culture are set before LoadCachedStrings, so its text lookup runs
        /// after the culture change.
        /// </summary>
        public static void LoadStrings(Locale locale)
        {
            SetFormatOptions(locale);
            AssignCulture(locale);
            LoadCachedStrings();
        }

        /// <summary>
        /// Same steps as LoadStrings for a locale switch at run time, and it also empties the glyph
        /// buffer so no glyphs cached for the previous language remain.
        /// </summary>
        public static void ReloadStrings(Locale locale)
        {
            SetFormatOptions(locale);
            AssignCulture(locale);
            LoadCachedStrings();
            cynovik.SpriteGraphics.GetSpriteGraphics().GetGlyphBuffer().ClearAllGlyphs();
        }

        /// <summary>
        /// Each legal address helper covers the same eight locales and differs only in the language
        /// segment of the path. With no default branch, any other locale gives null.
        /// </summary>
        public static string GetTermsOfServiceURL(Locale locale)
        {
            String url = null;
            switch (locale)
            {
                case LocaleUtilities.Locale.LOCALE_ENGLISH:
                    {
                        url = "http://legal.example/legalapp/WEBTERMS/US/en/PC/";
                    }
                    break;

                case LocaleUtilities.Locale.LOCALE_FRENCH:
                    {
                        url = "http://legal.example/legalapp/WEBTERMS/US/fr/PC/";
                    }
                    break;

                case LocaleUtilities.Locale.LOCALE_GERMAN:
                    {
                        url = "http://legal.example/legalapp/WEBTERMS/US/de/PC/";
                    }
                    break;

                case LocaleUtilities.Locale.LOCALE_ITALIAN:
                    {
                        url = "http://legal.example/legalapp/WEBTERMS/US/it/PC/";
                    }
                    break;

                case LocaleUtilities.Locale.LOCALE_JAPANESE:
                    {
                        url = "http://legal.example/legalapp/WEBTERMS/US/ja/PC/";
                    }
                    break;

                case LocaleUtilities.Locale.LOCALE_SPANISH:
                    {
                        url = "http://legal.example/legalapp/WEBTERMS/US/es/PC/";
                    }
                    break;

                case LocaleUtilities.Locale.LOCALE_CHINESE:
                    {
                        url = "http://legal.example/legalapp/WEBTERMS/US/sc/PC/";
                    }
                    break;

                case LocaleUtilities.Locale.LOCALE_KOREAN:
                    {
                        url = "http://legal.example/legalapp/WEBTERMS/US/ko/PC/";
                    }
                    break;

            }

            return url;
        }

        /// <summary>
        /// Covers the same eight locales as the terms address; any other locale gives null.
        /// </summary>
        public static string GetEULAURL(Locale locale)
        {
            String url = null;
            switch (locale)
            {
                case LocaleUtilities.Locale.LOCALE_ENGLISH:
                    {
                        url = "http://legal.example/legalapp/mobileeula/US/en/GM/";
                    }
                    break;

                case LocaleUtilities.Locale.LOCALE_FRENCH:
                    {
                        url = "http://legal.example/legalapp/mobileeula/US/fr/GM/";
                    }
                    break;

                case LocaleUtilities.Locale.LOCALE_GERMAN:
                    {
                        url = "http://legal.example/legalapp/mobileeula/US/de/GM/";
                    }
                    break;

                case LocaleUtilities.Locale.LOCALE_ITALIAN:
                    {
                        url = "http://legal.example/legalapp/mobileeula/US/it/GM/";
                    }
                    break;

                case LocaleUtilities.Locale.LOCALE_JAPANESE:
                    {
                        url = "http://legal.example/legalapp/mobileeula/US/ja/GM/";
                    }
                    break;

                case LocaleUtilities.Locale.LOCALE_SPANISH:
                    {
                        url = "http://legal.example/legalapp/mobileeula/US/es/GM/";
                    }
                    break;

                case LocaleUtilities.Locale.LOCALE_CHINESE:
                    {
                        url = "http://legal.example/legalapp/mobileeula/US/sc/GM/";
                    }
                    break;

                case LocaleUtilities.Locale.LOCALE_KOREAN:
                    {
                        url = "http://legal.example/legalapp/mobileeula/US/ko/GM/";
                    }
                    break;

            }

            return url;
        }

        /// <summary>
        /// Covers the same eight locales again; any other locale gives null.
        /// </summary>
        public static string GetPrivacyPolicyURL(Locale locale)
        {
            String url = null;
            switch (locale)
            {
                case LocaleUtilities.Locale.LOCALE_ENGLISH:
                    {
                        url = "http://legal.example/legalapp/WEBPRIVACY/US/en/PC/";
                    }
                    break;

                case LocaleUtilities.Locale.LOCALE_FRENCH:
                    {
                        url = "http://legal.example/legalapp/WEBPRIVACY/US/fr/PC/";
                    }
                    break;

                case LocaleUtilities.Locale.LOCALE_GERMAN:
                    {
                        url = "http://legal.example/legalapp/WEBPRIVACY/US/de/PC/";
                    }
                    break;

                case LocaleUtilities.Locale.LOCALE_ITALIAN:
                    {
                        url = "http://legal.example/legalapp/WEBPRIVACY/US/it/PC/";
                    }
                    break;

                case LocaleUtilities.Locale.LOCALE_JAPANESE:
                    {
                        url = "http://legal.example/legalapp/WEBPRIVACY/US/ja/PC/";
                    }
                    break;

                case LocaleUtilities.Locale.LOCALE_SPANISH:
                    {
                        url = "http://legal.example/legalapp/WEBPRIVACY/US/es/PC/";
                    }
                    break;

                case LocaleUtilities.Locale.LOCALE_CHINESE:
                    {
                        url = "http://legal.example/legalapp/WEBPRIVACY/US/sc/PC/";
                    }
                    break;

                case LocaleUtilities.Locale.LOCALE_KOREAN:
                    {
                        url = "http://legal.example/legalapp/WEBPRIVACY/US/ko/PC/";
                    }
                    break;

            }

            return url;
        }

        /// <summary>
        /// Formats only when the value differs from the last call: GetBountyString(1500) twice
        /// formats once and returns the same string the second time.
        /// </summary>
        public static string GetBountyString(int bountyValue)
        {
            if (bountyValue != s_BountyValue)
            {
                s_BountyString = cynovik.Format_.Format(s_BountyFormatString, bountyValue);
                s_BountyValue = bountyValue;
            }

            return s_BountyString;
        }

        /// <summary>
        /// Values within 0.01 s of the cached one reuse its text. With 12.003 cached, a request for
        /// 12.008 differs by 0.005 and returns the string for 12.003, while 12.02 is formatted
        /// anew.
        /// </summary>
        public static string GetTimeString(float seconds)
        {
            if (Math.Abs(seconds - s_TimeValue) >= 0.01)
            {
                s_TimeString = cynovik.Format_.Format(s_TimeFormatString, new cynovik.Format_.Timespan(seconds));
                s_TimeValue = seconds;
            }

            return s_TimeString;
        }

        /// <summary>
        /// Builds new format options and installs them as the global default for every later
        /// Format_ call. Locales without a case keep the options' defaults.
        /// </summary>
        private static void SetFormatOptions(Locale locale)
        {
            cynovik.Format_.FormatOptions formatOptions = new cynovik.Format_.FormatOptions();

            switch (locale)
            {
                case LocaleUtilities.Locale.LOCALE_FRENCH:
                    {
                        // French uses comma decimals, digits grouped by three with a no-break
                        // space, and '.' between seconds and milliseconds.
                        formatOptions.secondMillisecondSeparator = '.';
                        formatOptions.decimalSeparator = ',';
                        formatOptions.groupSeparator = new string('\u00A0', 1); // No-break space
                        formatOptions.groupSize = 3;
                    }
                    break;

                // German, Italian and Spanish group digits by three with '.' and use ',' for
                // decimals.
                case LocaleUtilities.Locale.LOCALE_GERMAN:
                case LocaleUtilities.Locale.LOCALE_ITALIAN:
                case LocaleUtilities.Locale.LOCALE_SPANISH:
                    {
                        formatOptions.secondMillisecondSeparator = '.';
                        formatOptions.decimalSeparator = ',';
                        formatOptions.groupSeparator = ".";
                        formatOptions.groupSize = 3;
                    }
                    break;
            }

            cynovik.Format_.FormatOptions.Default = formatOptions;
        }
    }
}
