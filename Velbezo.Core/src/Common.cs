/*
 * Static helpers that load the drink limits and the alcohol catalogue from bundled JSON, pick a
 * progress colour against the saved limit, and convert between metric and imperial units. Both
 * loaders catch every exception and return an empty list instead, so callers never see a parse
 * failure. The conversions use Math.Round, which by default sends halves to the even neighbour,
 * and then cast to int.
 */
using Velbezo.Core.Model;
using Velbezo.Data;
using Velbezo.Data.Entity;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Velbezo.Core
{
    public class Common
    {
        /// <summary>
        /// Language codes for which a limits_ file is looked up; any other saved language falls
        /// back to English.
        /// </summary>
        private static readonly List<string> availableLanguages = new List<string>() { "cs", "de", "en", "es", "fr", "hi", "in", "ja", "ko", "pl", "pt", "ru", "sk", "tr", "vi" };

        public static List<LimitModel> GetLimits()
        {
            try
            {   
                // For example, DefaultLanguage "pl" with the English flag off picks limits_pl,
                // while an empty or unlisted code picks limits_en.
                var languageCode = (SettingsService.IsEnglishLanguage || !availableLanguages.Contains(SettingsService.DefaultLanguage)) ? "en" : SettingsService.DefaultLanguage;
                var json = DataManager.GetJsonData($"limits_" + languageCode);

                if(string.IsNullOrEmpty(json))
                {
                    json = DataManager.GetJsonData($"limits_en");
                }

                var limits = JsonConvert.DeserializeObject<List<LimitModel>>(json);

                // Ids are numbered 1, 2, 3 in the JSON's order before sorting, so after ordering
                // by name they need not run in sequence.
                int id = 1;
                limits.ForEach(x => x.Id = id++);

                return limits.OrderBy(x => x.Name).ToList();
            }
            catch
            {
                return new List<LimitModel>();
            }
        }

        public static List<AlcoholTypeEntity> GetAlcoholTypes()
        {
            try
            {
                var json = DataManager.GetJsonData("alcohols");

                return JsonConvert.DeserializeObject<List<AlcoholTypeEntity>>(json).OrderBy(x => x.Name).ToList();
            }
            catch
            {
                return new List<AlcoholTypeEntity>();
            }
        }

        public static System.Drawing.Color GetProgressColor(double value)
        {
            // With a limit of 4, a value of 5 is red, 3 is orange (above 2) and 2 is green; a
            // limit of 0 makes any value red.
            if (SettingsService.SelectedLimit == 0 || value > SettingsService.SelectedLimit)
            {
                return Constants.COLOR_LIGHT_RED;
            }
            else if (value <= SettingsService.SelectedLimit && value > SettingsService.SelectedLimit / 2)
            {
                return Constants.COLOR_LIGHT_ORANGE;
            }
            else
            {
                return Constants.COLOR_LIGHT_GREEN;
            }
        }

        public static int ConvertFtInToCm(int ft, int @in)
        {
            return (int)Math.Round(ft * 30.48 + @in * 2.54);
        }

        public static int ConvertMlToOzUs(double ml)
        {
            return (int)Math.Round(ml * 0.03381);
        }

        public static int ConvertMlToOzUk(double ml)
        {
            return (int)Math.Round(ml * 0.03519);
        }

        public static int ConvertMlToCl(double ml)
        {
            // Halves round to even: 25 ml gives 2 cl, but 35 ml gives 4 cl.
            return (int)Math.Round(ml / 10.0);
        }
        public static int ConvertOzUsToMl(double oz)
        {
            return (int)Math.Round(oz * 29.57);
        }

        public static int ConvertClToMl(double cl)
        {
            return (int)Math.Round(cl / 0.1);
        }

        public static int ConvertOzUkToMl(double oz)
        {
            return (int)Math.Round(oz * 28.41);
        }

        public static KeyValuePair<int, int> ConvertCmToFtIn(double value)
        {
            // Each step truncates instead of rounding: 180 cm gives 5 ft (5.9 truncated), 5 ft is
            // 152 cm, and (180 - 152) * 0.39 = 10.92 gives 10 in.
            var ft = (int)(value * 0.0328084);
            var feetInCm = (int)(ft * 30.48);
            var @in = (int)((value - feetInCm) * 0.39);

            return new KeyValuePair<int, int>(ft, @in);
        }

        public static int ConvertLbToKg(double lb)
        {
            return (int)Math.Round(lb * 0.45359237);
        }

        public static int ConvertKgToLb(double kg)
        {
            return (int)Math.Round(kg * 2.20462);
        }
    }
}
