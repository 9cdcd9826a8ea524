/*
 * Builds a display list: results are sorted by date, and each calendar day is preceded by a
 * ResultDateModel header.
 */
using Velbezo.Core.Model;
using Velbezo.Data.Entity;
using Velbezo.Data.Enums;
using MvvmCross;
using MvvmCross.Localization;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Velbezo.Core
{
    public class Helpers
    {
        public static List<ResultModel> GetDateAndValueModels(List<ResultValueModel> resultValueModels)
        {
            // Sorting into a new list leaves the caller's list in its original order.
            resultValueModels = resultValueModels.OrderBy(x => x.Date).ToList();

            var resultModels = new List<ResultModel>();
            // Starting at DateTime.MinValue makes the first result open a new day, so the list
            // begins with a header.
            var tempDate = DateTime.MinValue;
            foreach (var result in resultValueModels)
            {
                if (tempDate.Date != result.Date.Date)
                {
                    tempDate = result.Date;   
                    // Day and month are padded to two digits, so day 5 of month 3 gives "05.03."
                    // followed by the year.
                    resultModels.Add(new ResultDateModel(string.Format("{0:00}.{1:00}.{2}", tempDate.Day, tempDate.Month, tempDate.Year)));
                    resultModels.Add(result);
                }
                else
                {
                    resultModels.Add(result);
                }
            }

            return resultModels;
        }
    }
}
