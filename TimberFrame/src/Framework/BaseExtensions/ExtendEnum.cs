/*
 * Maps enum members to and from text held in attributes on their fields. It reads the standard
 * Description attribute or the project's UdaDescription attribute, and uses the member name when
 * the attribute is absent. It can also look a member up from its Description text.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Britemex.Logger.BaseLogger.Extensions;

namespace TimberFrame.Framework.BaseExtensions
{
    public static class ExtendEnum
    {
        public static string GetDescriptionFromEnumValue(this Enum value)
        {
            // Looks up the field named by the value's ToString; a value with no single named
            // member, such as an undefined number or a combined flags value, makes GetField return
            // null and this line throws.
            DescriptionAttribute attribute = value.GetType()
                .GetField(value.ToString())
                .GetCustomAttributes(typeof(DescriptionAttribute), false)
                .SingleOrDefault() as DescriptionAttribute;
            return attribute == null ? value.ToString() : attribute.Description;
        }

        public static string GetUdaDescription(this Enum value)
        {
            try
            {
                Enums.UdaDescriptionAttribute? attribute = value.GetType()
                    .GetField(value.ToString())
                    .GetCustomAttributes(typeof(Enums.UdaDescriptionAttribute), false)
                    .SingleOrDefault() as Enums.UdaDescriptionAttribute;
                return attribute == null ? value.ToString() : attribute.Description;
            }
            catch (Exception ex)
            {
                // Here a failure is logged and an empty string is returned, whereas
                // GetDescriptionFromEnumValue lets the exception propagate.
                ex.LogError("Error in GetUdaDescription in ExtendEnum", ex);
            }
            return string.Empty;
		}


        public static T? GetEnumValueFromDescription<T>(this string description)
        {
            Type type = typeof(T);
            if (!type.IsEnum)
            {
                throw new ArgumentException();
            }
            // Pairs every field with each of its Description attributes and keeps the one whose
            // text matches exactly, case-sensitive; SingleOrDefault throws if two members share
            // that description.
            var field = type.GetFields()
                .SelectMany(f => f.GetCustomAttributes(typeof(DescriptionAttribute), false), (f, a) => new { Field = f, Att = a })
                .SingleOrDefault(a => ((DescriptionAttribute)a.Att).Description == description);
            // When nothing matches, default(T) is returned, which for an enum is its zero value.
            return field == null ? default(T) : (T?)field.Field.GetRawConstantValue();
        }
    }
}
