/*
 * Saves user preferences and app state in Plugin.Settings' cross-platform store, with one static
 * property per value under its own fixed key string. Nothing is cached: each get reads the store
 * and each set writes at once, so a value saved anywhere is seen by the next read elsewhere. Enum
 * settings are stored as JSON number text and HistoricalAlcohols as a JSON array, both parsed on
 * every read. The rest are stored as plain ints, bools, doubles, strings or DateTime. App,
 * AppStart and Common read several of these when choosing the first screen, the language, the
 * limits and the colours.
 */
using Velbezo.Core.Model;
using Velbezo.Data.Enums;
using Newtonsoft.Json;
using Plugin.Settings;
using Plugin.Settings.Abstractions;
using System;
using System.Collections.Generic;

namespace Velbezo.Core
{
    public static class SettingsService
    {
        /// <summary>
        /// Fetched on every access instead of being kept, so each property uses whatever store
        /// CrossSettings.Current gives at that moment.
        /// </summary>
        private static ISettings AppSettings
        {
            get
            {
                return CrossSettings.Current;
            }
        }

        /// <summary>
        /// Key of IsAppInitialized, declared here apart from its property. Keys must stay
        /// unchanged, or values saved under the old key are no longer found.
        /// </summary>
        private static readonly string IS_APP_INITIALIZED = "097d6947-2149-4932-97c8-84b845d0f5ba";

        /// <summary>
        /// Key of SelectedLimit, also declared apart from its property.
        /// </summary>
        private static readonly string SELECTED_LIMIT = "0bd50430-9af7-4c3d-b872-a94a8db0997b";

        #region Night mode

        private static readonly string IS_NIGHT_MODE = "248dcdc1-2b6e-4000-8e17-933c5af81bb8";

        /// <summary>
        /// Reads false until a value is saved.
        /// </summary>
        public static bool IsNightMode
        {
            get
            {
                return AppSettings.GetValueOrDefault(IS_NIGHT_MODE, false);
            }
            set
            {
                AppSettings.AddOrUpdateValue(IS_NIGHT_MODE, value);
            }
        }

        #endregion

        private static readonly string SEX = "43e2dd7d-b3fc-48da-9262-eb6c3339e891";

        #region Sex

        public static Sex Sex
        {
            get
            {
                // Enums are stored as JSON text; the default is Male's numeric value as text, which
                // Newtonsoft reads into the enum.
                return JsonConvert.DeserializeObject<Sex>(AppSettings.GetValueOrDefault(SEX, ((int)Sex.Male).ToString()));
            }
            // Newtonsoft writes an enum as its number by default, so the saved text is what the
            // getter parses back.
            set
            {
                AppSettings.AddOrUpdateValue(SEX, JsonConvert.SerializeObject(value));
            }
        }

        #endregion

        #region Age

        private static readonly string AGE = "fc2f46fa-73b7-44cd-8c91-7f41910a5c6f";

        public static int Age
        {
            get
            {
                // Reads 0 until saved; no range is enforced here, so any int the caller passes is
                // kept.
                return AppSettings.GetValueOrDefault(AGE, 0);
            }
            set
            {
                AppSettings.AddOrUpdateValue(AGE, value);
            }
        }

        #endregion

        #region HeightCm

        private static readonly string HEIGHT_CM = "ff20d9a9-9493-4f98-8739-7e16bc5abbb2";

        /// <summary>
        /// Metric height. It and the HeightFt/HeightIn pair are saved separately and nothing here
        /// keeps them in step, so the caller converts with Common.ConvertCmToFtIn or
        /// ConvertFtInToCm and writes both.
        /// </summary>
        public static int HeightCm
        {
            get
            {
                return AppSettings.GetValueOrDefault(HEIGHT_CM, 0);
            }
            set
            {
                AppSettings.AddOrUpdateValue(HEIGHT_CM, value);
            }
        }

        #endregion

        #region HeightFt

        private static readonly string HEIGHT_FT = "5a4e2acf-f1c4-4a8e-bbef-35faaa0c598f";

        public static int HeightFt
        {
            get
            {
                return AppSettings.GetValueOrDefault(HEIGHT_FT, 0);
            }
            set
            {
                AppSettings.AddOrUpdateValue(HEIGHT_FT, value);
            }
        }

        #endregion

        #region HeightIn

        private static readonly string HEIGHT_IN = "cca47d3a-efe7-4795-bd6c-79108c2d6bac";

        /// <summary>
        /// Inches are stored on their own and are not limited to 0–11 here.
        /// </summary>
        public static int HeightIn
        {
            get
            {
                return AppSettings.GetValueOrDefault(HEIGHT_IN, 0);
            }
            set
            {
                AppSettings.AddOrUpdateValue(HEIGHT_IN, value);
            }
        }

        #endregion

        #region WeightKg

        private static readonly string WEIGHT_KG = "6db65b31-58d4-4097-8ccd-d8a24ef7f0fa";

        /// <summary>
        /// Weight in kg and weight in lb are two separate saved ints, like the height pair; both
        /// read 0 until set.
        /// </summary>
        public static int WeightKg
        {
            get
            {
                return AppSettings.GetValueOrDefault(WEIGHT_KG, 0);
            }
            set
            {
                AppSettings.AddOrUpdateValue(WEIGHT_KG, value);
            }
        }

        #endregion

        #region WeightLb

        private static readonly string WEIGHT_LB = "ed6d5133-77f1-4432-9411-a66684a37447";

        /// <summary>
        /// Converting 160 lb with Common.ConvertLbToKg gives 73 kg, which converts back to 161 lb,
        /// so writing each from the other can drift by a pound.
        /// </summary>
        public static int WeightLb
        {
            get
            {
                return AppSettings.GetValueOrDefault(WEIGHT_LB, 0);
            }
            set
            {
                AppSettings.AddOrUpdateValue(WEIGHT_LB, value);
            }
        }

        #endregion

        private static readonly string IS_DISABLED_ADS = "4508f0c0-b209-4193-b99b-19b21995335a";

        /// <summary>
        /// Reads false until a value is saved.
        /// </summary>
        public static bool IsDisabledAds
        {
            get
            {
                return AppSettings.GetValueOrDefault(IS_DISABLED_ADS, false);
            }
            set
            {
                AppSettings.AddOrUpdateValue(IS_DISABLED_ADS, value);
            }
        }

        #region IsAppInitialized

        /// <summary>
        /// AppStart reads this on each start; while it is false, the app routes to the privacy
        /// screen.
        /// </summary>
        public static bool IsAppInitialized
        {
            get
            {
                return AppSettings.GetValueOrDefault(IS_APP_INITIALIZED, false);
            }
            set
            {
                AppSettings.AddOrUpdateValue(IS_APP_INITIALIZED, value);
            }
        }

        #endregion

        #region SelectedCountryId

        private static readonly string SELECTED_COUNTRY = "bc861f84-fd96-4fd8-8f41-cf7728e1bc79";

        /// <summary>
        /// An int id that reads 0 until saved; what the id refers to is decided by the caller.
        /// </summary>
        public static int SelectedCountryId
        {
            get
            {
                return AppSettings.GetValueOrDefault(SELECTED_COUNTRY, 0);
            }
            set
            {
                AppSettings.AddOrUpdateValue(SELECTED_COUNTRY, value);
            }
        }

        #endregion

        #region HeightUnit

        private static readonly string HEIGHT_UNIT = "ec2fc9ee-e3df-49b5-84e7-4cd2dee72a62";

        /// <summary>
        /// Stored as JSON number text like Sex; the default is Cm's number, so a fresh install
        /// reads Cm.
        /// </summary>
        public static Unit HeightUnit
        {
            get
            {
                return JsonConvert.DeserializeObject<Unit>(AppSettings.GetValueOrDefault(HEIGHT_UNIT, ((int)Unit.Cm).ToString()));
            }
            set
            {
                AppSettings.AddOrUpdateValue(HEIGHT_UNIT, JsonConvert.SerializeObject(value));
            }
        }

        #endregion

        #region WeightUnit

        private static readonly string WEIGHT_UNIT = "65482f33-1975-427a-9b27-c78558ce8bee";

        /// <summary>
        /// Same scheme as HeightUnit, defaulting to Kg.
        /// </summary>
        public static Unit WeightUnit
        {
            get
            {
                return JsonConvert.DeserializeObject<Unit>(AppSettings.GetValueOrDefault(WEIGHT_UNIT, ((int)Unit.Kg).ToString()));
            }
            set
            {
                AppSettings.AddOrUpdateValue(WEIGHT_UNIT, JsonConvert.SerializeObject(value));
            }
        }

        #endregion

        #region AlcoholUnit

        private static readonly string ALCOHOL_UNIT = "0666083d-65c6-40bb-b2c9-c611be01760d";

        /// <summary>
        /// Same scheme again, defaulting to Metric.
        /// </summary>
        public static AlcoholUnit AlcoholUnit
        {
            get
            {
                return JsonConvert.DeserializeObject<AlcoholUnit>(AppSettings.GetValueOrDefault(ALCOHOL_UNIT, ((int)AlcoholUnit.Metric).ToString()));
            }
            set
            {
                AppSettings.AddOrUpdateValue(ALCOHOL_UNIT, JsonConvert.SerializeObject(value));
            }
        }

        #endregion

        #region SelectedLimit

        /// <summary>
        /// Reads 0.0 until set. Common.GetProgressColor then shows red for every value, since it
        /// treats a zero limit as exceeded.
        /// </summary>
        public static double SelectedLimit
        {
            get
            {
                return AppSettings.GetValueOrDefault(SELECTED_LIMIT, 0.0);
            }
            set
            {
                AppSettings.AddOrUpdateValue(SELECTED_LIMIT, value);
            }
        }

        #endregion

        // during drink calculator view appeared count

        private static readonly string DURING_DRINK_CALCULATOR_VIEW_APPEARED_COUNT = "333e179b-8154-42f4-9040-a506ad8b0bb7";

        /// <summary>
        /// A plain stored counter starting at 0. Nothing here increments it, so callers read, add
        /// and write back in two separate store calls.
        /// </summary>
        public static int DuringDrinkCalculatorViewAppearedCount
        {
            get
            {
                return AppSettings.GetValueOrDefault(DURING_DRINK_CALCULATOR_VIEW_APPEARED_COUNT, 0);
            }
            set
            {
                AppSettings.AddOrUpdateValue(DURING_DRINK_CALCULATOR_VIEW_APPEARED_COUNT, value);
            }
        }

        // after drink calculator view appeared count

        private static readonly string AFTER_DRINK_CALCULATOR_VIEW_APPEARED_COUNT = "191a9997-8d92-4a4a-8ffa-f13cdc66e36f";

        /// <summary>
        /// Same read-add-write counter scheme as the during-drink count, with its own key.
        /// </summary>
        public static int AfterDrinkCalculatorViewAppearedCount
        {
            get
            {
                return AppSettings.GetValueOrDefault(AFTER_DRINK_CALCULATOR_VIEW_APPEARED_COUNT, 0);
            }
            set
            {
                AppSettings.AddOrUpdateValue(AFTER_DRINK_CALCULATOR_VIEW_APPEARED_COUNT, value);
            }
        }

        #region LastInterstitialDisplayDate

        private static readonly string LAST_INTERSTITIAL_DISPLAY_DATE = "9b9c1eb7-15cc-4f9f-b233-3f1f945600f5";

        /// <summary>
        /// Reads DateTime.MinValue until first saved, which is earlier than any real time, so any
        /// elapsed-time check against it sees a very large gap.
        /// </summary>
        public static DateTime LastInterstitialDisplayDate
        {
            get
            {
                return AppSettings.GetValueOrDefault(LAST_INTERSTITIAL_DISPLAY_DATE, DateTime.MinValue);
            }
            set
            {
                AppSettings.AddOrUpdateValue(LAST_INTERSTITIAL_DISPLAY_DATE, value);
            }
        }

        #endregion

        #region SelectedAlcohols

        private static readonly string SELECTED_ALCOHOLS = "294e8114-fcec-4b10-8e43-8b42b9a164fa";

        /// <summary>
        /// Kept as raw text with an empty default. Unlike HistoricalAlcohols, no JSON handling
        /// happens here, so the caller owns the format.
        /// </summary>
        public static string SelectedAlcohols
        {
            get
            {
                return AppSettings.GetValueOrDefault(SELECTED_ALCOHOLS, string.Empty);
            }
            set
            {
                AppSettings.AddOrUpdateValue(SELECTED_ALCOHOLS, value);
            }
        }

        #endregion

        #region Results

        private static readonly string RESULTS = "3ac43283-820f-4000-9d39-7316975cb902";

        /// <summary>
        /// Also raw text, empty until set; the caller encodes and decodes it.
        /// </summary>
        public static string Results
        {
            get
            {
                return AppSettings.GetValueOrDefault(RESULTS, string.Empty);
            }
            set
            {
                AppSettings.AddOrUpdateValue(RESULTS, value);
            }
        }

        #endregion

        #region HistoricalAlcohols

        private static readonly string HISTORICAL_ALCOHOLS = "e3b8045f-574a-4d26-ba35-74c94f17549d";

        /// <summary>
        /// Stored as JSON text; nothing stored gives an empty list.
        /// </summary>
        public static List<AlcoholModel> HistoricalAlcohols
        {
            // Parsed afresh on every read, so changing the returned list saves nothing until the
            // list is assigned back.
            get
            {
                return JsonConvert.DeserializeObject<List<AlcoholModel>>(AppSettings.GetValueOrDefault(HISTORICAL_ALCOHOLS, "[]"));
            }
            // Assigning null stores the text null, and later reads then return null instead of an
            // empty list.
            set
            {
                AppSettings.AddOrUpdateValue(HISTORICAL_ALCOHOLS, JsonConvert.SerializeObject(value));
            }
        }

        #endregion

        private static readonly string IS_ENGLISH_LANGUAGE = "97ad7ef6-b1e5-4661-9827-742b81658d66";

        /// <summary>
        /// Read by App at startup to force en-GB text and by Common.GetLimits to load English
        /// limits.
        /// </summary>
        public static bool IsEnglishLanguage
        {
            get
            {
                return AppSettings.GetValueOrDefault(IS_ENGLISH_LANGUAGE, false);
            }
            set
            {
                AppSettings.AddOrUpdateValue(IS_ENGLISH_LANGUAGE, value);
            }
        }

        private static readonly string DEFAULT_LANGUAGE = "63ad5e00-191d-46d7-b52f-35e564065d56";

        /// <summary>
        /// Empty until set. Common.GetLimits uses it only when it is in its language list, so empty
        /// or unlisted codes give English limits.
        /// </summary>
        public static string DefaultLanguage
        {
            get
            {
                return AppSettings.GetValueOrDefault(DEFAULT_LANGUAGE, string.Empty);
            }
            set
            {
                AppSettings.AddOrUpdateValue(DEFAULT_LANGUAGE, value);
            }
        }

        // manage alcohols view appeared count

        private static readonly string MANAGE_ALCOHOLS_VIEW_APPEARED_COUNT = "896a8594-0d98-4a25-9a7d-fd295a02d77a";

        /// <summary>
        /// Another read-add-write counter with its own key, starting at 0.
        /// </summary>
        public static int ManageAlcoholsViewAppearedCount
        {
            get
            {
                return AppSettings.GetValueOrDefault(MANAGE_ALCOHOLS_VIEW_APPEARED_COUNT, 0);
            }
            set
            {
                AppSettings.AddOrUpdateValue(MANAGE_ALCOHOLS_VIEW_APPEARED_COUNT, value);
            }
        }
    }
}
