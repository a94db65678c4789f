/*
 * Holds an assembly's name, prefix and number, plus two attribute collections: the attributes to
 * apply and the ones removed. GetDefault fills these with fixed values and eight string
 * attributes, while GetDefaultEmpty sets only the two empty collections.
 */
using System.Collections.ObjectModel;
using TimberFrame.PanelCode.SubWindows.UdaWindows.Models;

namespace TimberFrame.PluginCode.Plugin.Creators.AssemblyPropertyCreators.Models {
    public class AssemblyProperty
    {
        public string AssemblyName { get; set; }
        public string AssemblyPrefix { get; set; }
        public int AssemblyNumber { get; set; }
        /// <summary>
        /// ObservableCollection raises change notifications, so UI bound to these lists sees
        /// additions and removals.
        /// </summary>
        public ObservableCollection<UserDefinedAttribute> UserDefinedAttributes { get; set; }
        public ObservableCollection<UserDefinedAttribute> RemovedUserDefinedAttributes { get; set; }

        public static AssemblyProperty GetDefault() {
            // The removed-attribute collection starts empty rather than null, like the attribute
            // list.
            return new AssemblyProperty {
                AssemblyName = "GEVELELEMENT",
                AssemblyPrefix = "W",
                AssemblyNumber = 1,
                UserDefinedAttributes = new ObservableCollection<UserDefinedAttribute>() {
                    new UserDefinedAttribute {
                        // There are eight string attributes, one for each pairing of INSIDE or
                        // OUTSIDE with TOP, LEFT, BOTTOM and RIGHT, each with an empty value.
                        Name = "INSIDE_TOP",
                        Type = UdaType.String,
                        Value = ""
                    },
                    new UserDefinedAttribute {
                        Name = "INSIDE_LEFT",
                        Type = UdaType.String,
                        Value = ""
                    },
                    new UserDefinedAttribute {
                        Name = "INSIDE_BOTTOM",
                        Type = UdaType.String,
                        Value = ""
                    },
                    new UserDefinedAttribute {
                        Name = "INSIDE_RIGHT",
                        Type = UdaType.String,
                        Value = ""
                    },
                    new UserDefinedAttribute {
                        Name = "OUTSIDE_TOP",
                        Type = UdaType.String,
                        Value = ""
                    },
                    new UserDefinedAttribute {
                        Name = "OUTSIDE_LEFT",
                        Type = UdaType.String,
                        Value = ""
                    },
                    new UserDefinedAttribute {
                        Name = "OUTSIDE_BOTTOM",
                        Type = UdaType.String,
                        Value = ""
                    },
                    new UserDefinedAttribute {
                        Name = "OUTSIDE_RIGHT",
                        Type = UdaType.String,
                        Value = ""
                    }
                },
                RemovedUserDefinedAttributes = new ObservableCollection<UserDefinedAttribute>()
            };
        }

        /// <summary>
        /// Leaves the name and prefix null and the number 0, but creates both collections empty, so
        /// callers can add to them or enumerate them without a null check.
        /// </summary>
        public static AssemblyProperty GetDefaultEmpty() {
            return new AssemblyProperty {
                UserDefinedAttributes = new ObservableCollection<UserDefinedAttribute>(),
                RemovedUserDefinedAttributes = new ObservableCollection<UserDefinedAttribute>()
            };
        }
    }
}
