/*
 * Applies user-entered setting changes to each selected timber frame component and saves them to
 * the Tekla model. For each matching component, Create serialises the view model to a JObject and
 * applies the filtered RandomParts changes first, then the path-addressed single tokens. It then
 * deserialises the result back into a MainWindowViewModel, stores it and modifies the component.
 * The token collections are held by reference, so whatever they contain when Create runs is
 * applied. A single CommitChanges after the loop saves all components together.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using TimberFrame.DashboardCode.TokenCreators.Models;
using TimberFrame.PluginCode.Plugin.ViewModels;
using Tekla.Structures.Model;
using Tekla.Structures.Model.UI;
using Britemex.Logger.BaseLogger.Extensions;
using Britemex.Logger.Windows.MessageWindows.Models;
using TimberFrame.Framework.BaseFramework.ExternalDatabase;

namespace TimberFrame.DashboardCode.TokenCreators
{
    public class TokenCreator
    {
        private readonly ObservableCollection<FrameToken> _tokens;
        private readonly ObservableCollection<RandomToken> _randomTokens;

        public TokenCreator(ObservableCollection<FrameToken> tokens, ObservableCollection<RandomToken> randomTokens)
        {
            _tokens = tokens;
            _randomTokens = randomTokens;
        }

        public void Create()
        {
            try
            {
                var components = new List<Component>();

                var modelObjectEnumerator = new ModelObjectSelector().GetSelectedObjects();

                while (modelObjectEnumerator.MoveNext())
                {
                    if (modelObjectEnumerator?.Current is Component component)
                    {
                        if (component.Name.Equals("Britemex_Timber_Frame"))
                        {
                            components.Add(component);
                        }
                    }
                }

                // An empty selection shows a message window rather than an error, and nothing is
                // changed.
                if (!components.Any())
                {
                    this.LogMessageWindow(new MessageWindowInput()
                    {
                        Title = "Geen plugins geselecteerd",
                        Message = "Selecteer met de component knop aan de plugins die bijgewerkt moeten worden. "
                    });
                    return;
                }

                foreach (var component in components)
                {
                    var viewModel = component.GetViewModel();
                    var jsonSerializerSettings = new JsonSerializer()
                    {
                        ConstructorHandling =  ConstructorHandling.AllowNonPublicDefaultConstructor
                    };
                    var jObject = JObject.FromObject(viewModel, jsonSerializerSettings);
                    // Random tokens run first, so a single token aimed at the same path overrides
                    // the value a random token wrote.
                    UpdateRandomTokens(jObject);
                    UpdateSingleTokens(jObject);
                    var updatedModel = jObject.ToObject<MainWindowViewModel>();
                    component.AppendLineToDatabase(updatedModel);
                    component.Modify();
                }

                // An exception in the loop jumps straight to the catch, so later components are
                // skipped and this commit is not reached.
                var model = new Model();
                model.CommitChanges();
            }
            catch (Exception _exception)
            {
                this.LogError("Error in Create in TokenCreator", _exception);
            }
        }

        /// <summary>
        /// If General.RandomParts is missing, the null token makes the Parent access throw. That is
        /// logged here, and the single tokens still run afterwards.
        /// </summary>
        private void UpdateRandomTokens(JObject jObject)
        {
            try
            {
                var token = jObject.SelectToken("General.RandomParts");

                if (token.Parent is JProperty property)
                {
                    if (property.Value.Type == JTokenType.Array)
                    {
                        var jArray = (JArray)property.Value;

                        // Every random token is tested against every entry. Several tokens can
                        // therefore hit the same entry, and the last one in the list wins for a
                        // shared ChangeProperty.
                        foreach (var randomToken in _randomTokens)
                        {
                            foreach (JObject jObject1 in jArray)
                            {
                                // The match is an ordinal substring test on the property's text,
                                // so a FilterValue of 60 matches both 600 and 1600.
                                if (jObject1[randomToken.FilterProperty] != null &&
                                    jObject1[randomToken.FilterProperty]!.ToString()
                                        .Contains(randomToken.FilterValue))
                                {
                                    // Assigning through the indexer adds ChangeProperty when the
                                    // entry lacks it, and Value is always stored as a string.
                                    jObject1[randomToken.ChangeProperty] = randomToken.Value;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception _exception)
            {
                this.LogError("Error in UpdateRandomTokens in TokenCreator", _exception);
            }
        }

        /// <summary>
        /// Writes each token's Value at its Attribute path. Tokens with an empty Value or Attribute
        /// are skipped, so blank entries change nothing.
        /// </summary>
        private void UpdateSingleTokens(JObject jObject)
        {
            try
            {
                foreach (var frameToken in _tokens)
                {
                    if (string.IsNullOrEmpty(frameToken.Value))
                    {
                        continue;
                    }
                    if (string.IsNullOrEmpty(frameToken.Attribute))
                    {
                        continue;
                    }

                    // Attribute is a Json.NET path such as General.Frame.Name or
                    // General.Frame.SplitDistances[2].
                    var token = jObject.SelectToken(frameToken.Attribute);
                    if (token != null)
                    {
                        if (token.Parent is JProperty property)
                        {
                            // An array is replaced whole by the numbers parsed from Value; for
                            // example, 3*600 1200 becomes [600, 600, 600, 1200].
                            if (property.Value.Type == JTokenType.Array)
                            {
                                property.Value = new JArray(GetDistanceListFromString(frameToken.Value));
                            }
                            else if (property.Value.Type == JTokenType.String)
                            {
                                // Every non-array value, whatever its JSON type, is replaced by
                                // the raw text of Value.
                                property.Value = frameToken.Value;
                            }
                            else if (property.Value.Type == JTokenType.Integer)
                            {
                                property.Value = frameToken.Value;
                            }
                            else if (property.Value.Type == JTokenType.Float)
                            {
                                property.Value = frameToken.Value;
                            }
                            else
                            {
                                property.Value = frameToken.Value;
                            }
                        }

                        // When the path ends in an index, the token sits inside an array, and the
                        // element at the last bracketed index is replaced by the text.
                        if (token.Parent is JArray parentArray)
                        {
                            var index = GetLastIndex(frameToken.Attribute);
                            // An index at or beyond the array's length is ignored, so this never
                            // grows the array.
                            if (index < parentArray.Count)
                            {
                                parentArray[index] = frameToken.Value;
                            }
                        }
                    }
                    else
                    {
                        // An unknown path is logged and the remaining tokens are still processed.
                        this.LogError($"Token {frameToken.Attribute} doesn't exist in the JSON. Check the naming.", null);
                    }
                }
            }
            catch (Exception _exception)
            {
                this.LogError("Error in UpdateSingleTokens in TokenCreator", _exception);
            }
        }

        /// <summary>
        /// Returns the last bracketed integer in attribute, or 0 when there is none. For A[1].B[3]
        /// the split gives A, 1, .B, 3 and an empty tail; positions 1 and 3 hold the bracket
        /// contents, so 3 is returned.
        /// </summary>
        private int GetLastIndex(string attribute)
        {
            try
            {
                var result = attribute.Split('[', ']');
                var intList = new List<int>();
                for (var i = 1; i < result.Length; i += 2)
                {
                    if (int.TryParse(result[i], out var index))
                    {
                        intList.Add(index);
                    }
                }
                if (intList.Any())
                {
                    return intList.Last();
                }
            }
            catch (Exception _exception)
            {
                this.LogError("Error in GetLastIndex in TokenCreator", _exception);
            }
            return 0;
        }

        /// <summary>
        /// Parses space-separated distances, where n*v repeats v n times. Pieces that fail to parse
        /// are dropped without notice, and an empty input returns an empty list.
        /// </summary>
        private List<double> GetDistanceListFromString(string attributeChangeValue)
        {
            var distanceList = new List<double>();
            try
            {
                // Commas become dots and parsing uses the invariant culture, so both separators
                // are read as decimal separators on any machine.
                var fixedString = attributeChangeValue.Replace(',', '.');

                if (!string.IsNullOrEmpty(fixedString))
                {
                    // Only single spaces separate values; a double space gives an empty piece,
                    // which fails to parse and is skipped.
                    var values = fixedString.Split(' ');

                    // Example: 2*600 1200,5 becomes [600, 600, 1200.5] after the comma
                    // replacement.
                    foreach (var value in values)
                    {
                        if (value.Contains("*"))
                        {
                            var aantalValue = value.Split('*');

                            if (aantalValue.Length == 2)
                            {
                                // A zero or negative count adds nothing, and so does a count
                                // paired with a value that cannot be parsed.
                                if (int.TryParse(aantalValue[0], out var aantal))
                                {
                                    for (var j = 0; j < aantal; j++)
                                    {
                                        if (double.TryParse(aantalValue[1], NumberStyles.Float, CultureInfo.InvariantCulture, out var parsedValue))
                                        {
                                            distanceList.Add(parsedValue);
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            if (double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out var parsedValue))
                            {
                                distanceList.Add(parsedValue);
                            }
                        }
                    }

                    return distanceList;
                }
            }
            catch (Exception _exception)
            {
                this.LogError("Error in GetDistanceListFromString in TokenCreator", _exception);
            }
            return new List<double>();
        }
    }
}
