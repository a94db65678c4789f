/*
 * Two contracts: a view model exposing a mutable list of object mappers plus a no-argument
 * Validate step, and a component pairing a catalog ComponentItem with a setting string.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Tekla.Structures.Catalogs;
using TimberDimensions.Framework.BaseExtensions.Enums;
using TimberDimensions.Framework.BaseMappers;

namespace TimberDimensions.Framework.BaseFramework.Interfaces
{
    public interface IBritemexViewModel
    {
        List<ObjectMapperQ> Mappers { get; set; }
        void Validate();
    }

    public interface IBritemexCustomComponent
    {
        ComponentItem Component { get; set; }
        string Setting { get; set;}

    }
}
