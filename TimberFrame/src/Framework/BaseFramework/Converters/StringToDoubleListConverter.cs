/*
 * Two-way converter between a list of doubles and a short text form in which a run of neighbouring
 * equal values is written as count*value. For example, [2.5, 2.5, 2.5, 3] is shown as "3*2.5 3 ",
 * and that text reads back as the same list. Both directions use the current culture's decimal
 * separator, and ConvertBack drops any token it can't parse.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows.Data;

namespace TimberFrame.Framework.BaseFramework.Converters
{
    public class StringToDoubleListConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Any value other than a List<double> or null makes this cast throw.
            List<double> inputList = (List<double>)value;
            if (inputList != null)
            {
                List<Dictionary<double, List<double>>> sortedValues = new List<Dictionary<double, List<double>>>();
                Dictionary<double, List<double>> temp = new Dictionary<double, List<double>>();

                for (int i = 0; i < inputList.Count; ++i)
                {
                    double current = inputList[i];
                    int nextIndex = i + 1;
                    // The last element is compared with itself, so it always joins the open group,
                    // which is flushed after the loop.
                    if (nextIndex >= inputList.Count) nextIndex = i;
                    double next = inputList[nextIndex];

                    // Values within 0.01 of their neighbour share a group, but the dictionary keys
                    // on the exact value, so [1.0, 1.005] gives two keys and prints as "1 1.005 ".
                    if (Math.Abs(current - next) < 0.01)
                    {
                        if (temp.ContainsKey(current))
                        {
                            temp[current].Add(current);
                        }
                        else
                        {
                            temp.Add(current, new List<double>() { current });
                        }
                    }
                    else
                    {
                        if (temp.ContainsKey(current))
                        {
                            temp[current].Add(current);
                        }
                        else
                        {
                            temp.Add(current, new List<double>() { current });
                        }
                        // A differing neighbour closes the group, so equal values that aren't
                        // adjacent stay apart: [1, 2, 1] prints as "1 2 1 ".
                        sortedValues.Add(temp);
                        temp = new Dictionary<double, List<double>>();
                    }
                }
                if (temp.Any())
                {
                    sortedValues.Add(temp);
                }

                var resultString = new StringBuilder();

                foreach (var item in sortedValues.SelectMany(total => total))
                {
                    if (item.Value.Count > 1)
                    {
                        resultString.Append(item.Value.Count);
                        resultString.Append("*");
                        resultString.Append(item.Key);
                        // Every entry, the last included, is followed by a space, so the result
                        // always ends with one.
                        resultString.Append(" ");
                    }
                    else
                    {
                        resultString.Append(item.Key);
                        resultString.Append(" ");
                    }
                }

                return resultString.ToString();
            }

            return string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            List<double> result = new List<double>();
            // Every dot and comma becomes the current culture's decimal separator before parsing,
            // so "2.5" and "2,5" both read as 2.5.
            string input = ((string)value)?.Replace(",", ".").Replace(".", CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);

            if (!string.IsNullOrEmpty(input))
            {
                // Splitting on single spaces leaves empty tokens for trailing or doubled spaces;
                // these fail to parse and are skipped.
                string[] strValues = input.Split(' ');

                foreach (string s in strValues)
                {
                    if (s.Contains("*"))
                    {
                        string[] multiplicator = s.Split('*');
                        if (multiplicator.Length == 2)
                        {
                            // A count that isn't an integer drops the whole token, and a count of
                            // zero or less adds nothing.
                            if (int.TryParse(multiplicator[0], out int n))
                            {
                                for (int j = 0; j < n; ++j)
                                {
                                    if (double.TryParse(multiplicator[1], out double v))
                                    {
                                        result.Add(v);
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        if (double.TryParse(s, out double v))
                        {
                            result.Add(v);
                        }
                    }
                }

                return result;
            }

            return new List<double>();
        }
    }
}
