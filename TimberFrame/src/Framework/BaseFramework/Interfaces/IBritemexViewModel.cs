/*
 * View model contract: a Validate step and a settable list of ObjectMapperQ mappers.
 */
using TimberFrame.Framework.BaseMappers;
using System.Collections.Generic;

namespace TimberFrame.Framework.BaseFramework.Interfaces
{
    public interface IBritemexViewModel
    {
        void Validate();
        List<ObjectMapperQ> Mappers { get; set; }
    }
}
