/*
 * Abstract base for view models serialized with opt-in JSON, so only members explicitly marked for
 * serialization are written. It supplies IsDefaultValue overloads that treat zero, int.MinValue,
 * empty strings and null as unset, an empty Validate hook that subclasses may override, and
 * requires each subclass to provide its Mappers list.
 */
using Fusion;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using TimberFrame.Framework.BaseFramework.Interfaces;
using TimberFrame.Framework.BaseMappers;

namespace TimberFrame.Framework.BaseFramework.ViewModels
{
    [JsonObject(MemberSerialization.OptIn)]
    public abstract class BaseBritemexViewModel : ViewModel, IBritemexViewModel
    {
        public bool IsDefaultValue(int value)
        {
            return value == 0 || value == int.MinValue;
        }

        public bool IsDefaultValue(double value)
        {
            // Tolerance checks: 0.005 and -2147483648.0005 both count as default, while 0.02 does
            // not.
            return Math.Abs(value) < 0.01 || Math.Abs(value - int.MinValue) < 0.001;
        }

        public bool IsDefaultValue(string value)
        {
            return string.IsNullOrEmpty(value);
           
        }

        public bool IsDefaultValue<T>(IEnumerable<T> inputList) where T : new()
        {
            // Only null counts as default; an empty list does not.
            return inputList == null;
        }

        public bool IsDefaultValue<T>(T inputObject) where T : new()
        {
            return inputObject == null;
        }

        public virtual void Validate()
        {
        }

        public abstract List<ObjectMapperQ> Mappers { get; set; }
        
    }

 
}
