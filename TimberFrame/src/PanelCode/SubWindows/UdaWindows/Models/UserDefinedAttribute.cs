/*
 * A named attribute with a type and a string value, where equality is decided by name alone,
 * ignoring case. Collection operations such as Contains and Remove therefore match an attribute by
 * name, whatever its type or value. The constant hash code keeps hashing consistent with that
 * rule.
 */
using System;
using Britemex.Logger.BaseLogger.Extensions;

namespace TimberFrame.PanelCode.SubWindows.UdaWindows.Models
{
    public class UserDefinedAttribute
    {
        public string Name { get; set; }
        public UdaType Type { get; set; }

        public string Value { get; set; }

        /// <summary>
        /// Equal when both names are non-empty and match ignoring case; Type and Value play no
        /// part. An attribute with an empty name equals only itself.
        /// </summary>
        public override bool Equals(object obj)
        {
            try
            {
                if (ReferenceEquals(this, obj))
                {
                    return true;
                }

                var attribute = obj as UserDefinedAttribute;
                if (attribute != null)
                {
                    if (string.IsNullOrEmpty(Name))
                    {
                        return false;
                    }

                    if (string.IsNullOrEmpty(attribute.Name))
                    {
                        return false;
                    }

                    if (Name.ToLower().Equals(attribute.Name.ToLower()))
                    {
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception during the comparison is logged, and the attributes are then
                // treated as not equal.
                this.LogError("Error in Equals in UserDefinedAttribute", ex);
            }

            return false;
        }

        /// <summary>
        /// Every instance returns the same value, so two attributes that are equal by name always
        /// share a hash code.
        /// </summary>
        public override int GetHashCode()
        {
            return 0;
        }
    }
}
