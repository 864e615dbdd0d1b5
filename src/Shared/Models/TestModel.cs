/*
 * Groups small holders: a string key paired with a calculation result, a color paired with a cost
 * status, and a dictionary from string keys to lists of strings.
 */
using Shared.Models.Calculator;
using System.Collections.Generic;
using System.Drawing;

namespace Shared.Models
{
    public class StringCostAnswerPair
    {
        public string Key { get; set; }
        public CalculateResultType Value { get; set; }

        /// <summary>
        /// Lets a pair be created empty and filled later through the Key and Value setters.
        /// </summary>
        public StringCostAnswerPair()
        {
        }

        public StringCostAnswerPair(string key, CalculateResultType value)
        {
            Key = key;
            Value = value;
        }
    }

    public class TestModel
    {
        public Color Color { get; set; }

        public CostStatus CostStatus { get; set; }
    }

    public class ValidateError
    {
        public IDictionary<string, IList<string>> Validate { get; set; }
    }
}
