/*
 * Precast or cast-in-place; Precast is zero, so it is the default value.
 */
using System.ComponentModel;

namespace TimberFrame.Framework.BaseObjects.Parts
{
    public enum CastUnitType
    {
        [Description(nameof(Language.albl_precast))]
        Precast,
        [Description(nameof(Language.albl_castinplace))]
        CastInPlace
    }
}
