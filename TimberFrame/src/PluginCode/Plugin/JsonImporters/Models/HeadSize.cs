/*
 * Holds a width and height pair whose equality allows a 0.01 tolerance on each dimension, and
 * prints as "width*height".
 */
using System;
using Britemex.Logger.BaseLogger.Extensions;

namespace TimberFrame.PluginCode.Plugin.JsonImporters.Models;

public class HeadSize
{
    public double Width { get; set; }
    public double Height { get; set; }

    public double GetWidth()
    {
        return Width;
    }
    
    public double GetHeight()
    {
        return Height;
    }

    /// <summary>
    /// Null or a non-HeadSize object gives false. For example, 38.005 by 120 equals 38 by 120, but
    /// 38.02 by 120 does not.
    /// </summary>
    public override bool Equals(object? obj)
    {
        try
        {
            if (obj is HeadSize headSize)
            {
                if (Math.Abs(headSize.Width - Width) < 0.01 && Math.Abs(headSize.Height - Height) < 0.01)
                {
                    return true;
                }
            }
        }
        catch (Exception e)
        {
            this.LogError("Error in Equals in HeadSize", e);
        }

        return false;
    }

    /// <summary>
    /// A constant hash puts every instance in one bucket, which stays consistent with the
    /// tolerance-based Equals, where nearly equal values would otherwise hash differently.
    /// </summary>
    public override int GetHashCode()
    {
        return 0;
    }

    public override string ToString()
    {
        return $"{Width}*{Height}";
    }
}
