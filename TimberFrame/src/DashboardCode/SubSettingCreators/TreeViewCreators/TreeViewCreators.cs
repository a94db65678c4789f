/*
 * Turns one section of a serialised view model into a tree of TreeViewViewModel nodes for display.
 * Each creator selects a section by JSON path, puts it under a fresh expanded root node with a
 * header, and walks it recursively with AddNode. An object adds one node per kept property, with
 * the property's value below it. A plain value becomes a leaf labelled with its text, and an array
 * becomes one flat node per element. The creators differ only in path, header and property filter:
 * TreeCreator takes path and header from its caller and also needs an include match, while the
 * other two have them fixed.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using TimberFrame.DashboardCode.SubSettingCreators.Models;

namespace TimberFrame.DashboardCode.SubSettingCreators.TreeViewCreators
{
    /// <summary>
    /// Keeps a property only if its lower-cased name is absent from the exclude list and present in
    /// the include list. Because the include list holds only name, just name properties get
    /// through.
    /// </summary>
    public class TreeCreator
    {
        private readonly JObject _jObject;
        private readonly string _baseName;
        private readonly string _header;
        private readonly List<string> _excludeList;
        private readonly List<string> _includeList;

        /// <summary>
        /// baseName is a SelectToken path into jObject, such as General.Frame, and header is the
        /// label of the root node.
        /// </summary>
        public TreeCreator(JObject jObject, string baseName,string header)
        {
            _jObject = jObject;
            _baseName = baseName;
            _header = header;
            // Entries are lower case because property names are lower-cased before the lookup, so
            // matching ignores case.
            _excludeList = new List<string>
            {
                "guid",
                "negativeend",
                "positiveend",
                "height",
                "splitdistances",
                "splitlayers",
                "usemanualchanges",
                "thickness",
                "negativereference",
                "positivereference",
                "objecttypedata",
                "fitnegativeend",
                "fitpositiveend",
                "profile",
                "class",
                "material",
                "finish",
                "depth",
                "depthoffset",
                "plane",
                "planeoffset",
                "rotation",
                "rotationoffset",
                "partprefix",
                "partnumber",
                "assemblyprefix",
                "assemblynumber",
                "castunittype",
                "selectedphase",
                "pourside"
            };
            // This list is checked after the exclude list, so a name that appears in both lists is
            // dropped.
            _includeList = new List<string>
            {
                "name"
            };
        }

        public TreeViewViewModel Create()
        {
            // A path that matches nothing gives null, which AddNode ignores, so the result is a
            // root node with no children.
            var token = _jObject.SelectToken(_baseName);
            var treeViewViewModel = new TreeViewViewModel(_header, null)
            {
                IsExpanded = true
            };
            AddNode(token, treeViewViewModel);
            return treeViewViewModel;
        }

        /// <summary>
        /// Adds nodes for token below inTreeNode. It recurses only through object properties; array
        /// elements are added but not descended into.
        /// </summary>
        private void AddNode(JToken? token, TreeViewViewModel inTreeNode)
        {
            if (token is null)
            {
                return;
            }

            if (token is JValue)
            {
                // The leaf label is the value's text. For example, a Name of W1 gives a node Name
                // with one child W1.
                var childNode = new TreeViewViewModel(token.ToString(), token);
                inTreeNode.Items.Add(childNode);
            }
            else if (token is JObject jObject)
            {
                foreach (var property in jObject.Properties())
                {
                    if (_excludeList.Contains(property.Name.ToLower()))
                    {
                        continue;
                    }
                    if (!_includeList.Contains(property.Name.ToLower()))
                    {
                        continue;
                    }
                    // The node keeps the JProperty itself rather than its value, so both the name
                    // and the value can be read from it.
                    var childNode = new TreeViewViewModel(property.Name, property);
                    inTreeNode.Items.Add(childNode);
                    AddNode(property.Value, childNode);
                }
            }
            else if (token is JArray jArray)
            {
                for (int i = 0; i < jArray.Count; i++)
                {
                    // Each element must be an object for this lookup. An element without a Group
                    // property gives a label such as "2 - " with nothing after the dash.
                    var groupToken = jArray[i]["Group"];
                    // Elements 0 and 1 with Group A and B get the labels "0 - A" and "1 - B".
                    var childNode = new TreeViewViewModel($"{i} - {groupToken}", jArray[i]);
                    inTreeNode.Items.Add(childNode);
                }
            }
        }
    }

    /// <summary>
    /// Runs the same walk as TreeCreator over General.Frame under the header Frame, but has no
    /// include list, so every property not excluded is shown, including nested objects.
    /// </summary>
    public class FrameTreeCreator
    {
        private readonly JObject _jObject;
        private readonly List<string> _excludeList;

        public FrameTreeCreator(JObject jObject)
        {
            _jObject = jObject;

            _excludeList = new List<string>
            {
                "guid",
                "negativeend",
                "positiveend",
                "height",
                "splitdistances",
                "splitlayers",
                "usemanualchanges",
                "thickness",
                "negativereference",
                "positivereference",
                "objecttypedata",
                "fitnegativeend",
                "fitpositiveend",
                "profile",
                "class",
                "material",
                "finish",
                "depth",
                "depthoffset",
                "plane",
                "planeoffset",
                "rotation",
                "rotationoffset",
                "partprefix",
                "partnumber",
                "assemblyprefix",
                "assemblynumber",
                "castunittype",
                "selectedphase",
                "pourside"
            };
        }

        public TreeViewViewModel Create()
        {
            var token = _jObject.SelectToken("General.Frame");
            var treeViewViewModel = new TreeViewViewModel("Frame", null)
            {
                IsExpanded = true
            };
            AddNode(token, treeViewViewModel);
            return treeViewViewModel;
        }

        /// <summary>
        /// Differs from TreeCreator's walk only in leaving out the include check.
        /// </summary>
        private void AddNode(JToken? token, TreeViewViewModel inTreeNode)
        {
            if (token is null)
            {
                return;
            }

            if (token is JValue)
            {
                var childNode = new TreeViewViewModel(token.ToString(), token);
                inTreeNode.Items.Add(childNode);
            }
            else if (token is JObject jObject)
            {
                foreach (var property in jObject.Properties())
                {
                    if (_excludeList.Contains(property.Name.ToLower()))
                    {
                        continue;
                    }
                    var childNode = new TreeViewViewModel(property.Name, property);
                    inTreeNode.Items.Add(childNode);
                    AddNode(property.Value, childNode);
                }
            }
            else if (token is JArray jArray)
            {
                for (int i = 0; i < jArray.Count; i++)
                {
                    var groupToken = jArray[i]["Group"];
                    var childNode = new TreeViewViewModel($"{i} - {groupToken}", jArray[i]);
                    inTreeNode.Items.Add(childNode);
                }
            }
        }
    }

    /// <summary>
    /// Walks General.Openings under the header Openingen. Its exclude list also drops name, so
    /// openings appear without their name properties.
    /// </summary>
    public class OpeningTreeCreator
    {
        private readonly JObject _jObject;
        private readonly List<string> _excludeList;

        public OpeningTreeCreator(JObject jObject)
        {
            _jObject = jObject;
            _excludeList = new List<string>
            {
                "guid",
                "negativeend",
                "positiveend",
                "height",
                "name",
                "splitdistances",
                "splitlayers",
                "usemanualchanges",
                "thickness",
                "negativereference",
                "positivereference",
                "objecttypedata",
                "fitnegativeend",
                "fitpositiveend",
                "profile",
                "class",
                "material",
                "finish",
                "depth",
                "depthoffset",
                "plane",
                "planeoffset",
                "rotation",
                "rotationoffset",
                "partprefix",
                "partnumber",
                "assemblyprefix",
                "assemblynumber",
                "castunittype",
                "selectedphase",
                "pourside"
            };
        }

        public TreeViewViewModel Create()
        {
            // If General.Openings is an array, the root gets one node per opening, labelled by
            // index and Group, with no properties below it.
            var token = _jObject.SelectToken("General.Openings");
            var treeViewViewModel = new TreeViewViewModel("Openingen", null)
            {
                IsExpanded = true
            };
            AddNode(token, treeViewViewModel);
            return treeViewViewModel;
        }

        private void AddNode(JToken? token, TreeViewViewModel inTreeNode)
        {
            if (token is null)
            {
                return;
            }

            if (token is JValue)
            {
                var childNode = new TreeViewViewModel(token.ToString(), token);
                inTreeNode.Items.Add(childNode);
            }
            else if (token is JObject jObject)
            {
                foreach (var property in jObject.Properties())
                {
                    if (_excludeList.Contains(property.Name.ToLower()))
                    {
                        continue;
                    }
                    var childNode = new TreeViewViewModel(property.Name, property);
                    inTreeNode.Items.Add(childNode);
                    AddNode(property.Value, childNode);
                }
            }
            else if (token is JArray jArray)
            {
                for (int i = 0; i < jArray.Count; i++)
                {
                    var groupToken = jArray[i]["Group"];
                    var childNode = new TreeViewViewModel($"{i} - {groupToken}", jArray[i]);
                    inTreeNode.Items.Add(childNode);
                }
            }
        }
    }
}
