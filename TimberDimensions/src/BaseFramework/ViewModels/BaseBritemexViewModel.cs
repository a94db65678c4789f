/*
 * Abstract base for view models that adds default-value checks and an overridable Validate hook.
 */
using System.Collections.Generic;
using Fusion;
using Newtonsoft.Json;
using TimberDimensions.Framework.BaseFramework.Interfaces;
using TimberDimensions.Framework.BaseMappers;

namespace TimberDimensions.Framework.BaseFramework.ViewModels;

/// <summary>
/// Opt-in serialization means Newtonsoft writes only the members marked JsonProperty.
/// </summary>
[JsonObject(MemberSerialization.OptIn)]
public abstract class BaseBritemexViewModel : ViewModel, IBritemexViewModel
{
    public abstract List<ObjectMapperQ> Mappers { get; set; }
    
    #region Helper Methods

    public bool IsDefaultValue(int value)
    {
        // Both zero and int.MinValue count as unset.
        return value == 0 || value == int.MinValue;
    }
    public bool IsDefaultValue(double value)
    {
        // The check uses a tolerance: 0.005 counts as default and 0.02 does not; values within
        // 0.001 of int.MinValue also count.
        return System.Math.Abs(value) < 0.01 || System.Math.Abs(value - int.MinValue) < 0.001;
    }
    public bool IsDefaultValue(string value)
    {
        return string.IsNullOrEmpty(value);
    }

    /// <summary>
    /// For collections only null is default, so an empty list is not.
    /// </summary>
    public bool IsDefaultValue<T>(IEnumerable<T>? inputList) where T : new()
    {
        return inputList == null;
    }
    public bool IsDefaultValue<T>(T? inputObject) where T : new()
    {
        return inputObject == null;
    }

    #endregion
    
    /// <summary>
    /// Does nothing unless a subclass overrides it.
    /// </summary>
    public virtual void Validate()
    {
    }
}
