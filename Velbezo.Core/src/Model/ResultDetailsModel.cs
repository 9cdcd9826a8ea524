/*
 * Groups result rows with a grams-of-alcohol figure and the largest Value among the rows.
 */
using System.Collections.Generic;
using System.Linq;

namespace Velbezo.Core.Model
{
    public class ResultDetailsModel
    {
        public List<ResultModel> Results { get; set; }
        public double GramsOfAlcohol { get; set; }
        public double MaxBacValue { get; set; }

        public ResultDetailsModel(List<ResultModel> results, double gramsOfAlcohol = 0)
        {
            Results = results;
            GramsOfAlcohol = gramsOfAlcohol;
            // An empty list gives 0, because Max would throw on an empty sequence; a null list
            // throws here.
            MaxBacValue = results.Count > 0 ? results.Max(x => x.Value) : 0;
        }

    }
}
