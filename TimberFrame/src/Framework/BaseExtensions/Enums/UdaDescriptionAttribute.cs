/*
 * Attribute that carries a description string, set in the constructor and later readable or
 * replaceable through Description.
 */
using System;

namespace TimberFrame.Framework.BaseExtensions.Enums;

public class UdaDescriptionAttribute : Attribute
{
    public string Description { get; set; }

    public UdaDescriptionAttribute(string description)
    {
        Description = description;
    }
}
