/*
 * Clears a list of user-defined attributes on a model object by writing the empty value for each
 * attribute type: an empty string, int.MinValue, or the same number as a double. Create then
 * returns a new empty collection instead of the one it was given.
 */
using System;
using Tekla.Structures.Model;
using TimberFrame.PanelCode.SubWindows.UdaWindows.Models;
using Britemex.Logger.BaseLogger.Extensions;

namespace TimberFrame.PluginCode.Plugin.Creators.UserDefinedCreators;

public class UdaRemover
{
    private readonly ModelObject _part;
    private readonly System.Collections.ObjectModel.ObservableCollection<UserDefinedAttribute> _attributes;

    public UdaRemover(ModelObject part, System.Collections.ObjectModel.ObservableCollection<UserDefinedAttribute> attributes)
    {
        _part = part;
        _attributes = attributes;
    }

    public System.Collections.ObjectModel.ObservableCollection<UserDefinedAttribute> Create()
    {
        try
        {
            // Attributes of any other type are left unchanged; an exception stops the loop, so the
            // attributes after it keep their values.
            foreach (var item in _attributes)
            {
                if (item.Type == UdaType.String)
                {
                    _part.SetUserProperty(item.Name, string.Empty);
                }

                if (item.Type == UdaType.Int)
                {
                    _part.SetUserProperty(item.Name, int.MinValue);
                }

                if (item.Type == UdaType.Double)
                {
                    // This double equals int.MinValue, the same empty value that is written for
                    // integers.
                    _part.SetUserProperty(item.Name, -2147483648d);
                }
            }
        }
        catch (Exception e)
        {
            this.LogError("Error in Create in UdaRemover", e);
        }

        return new System.Collections.ObjectModel.ObservableCollection<UserDefinedAttribute>();
    }
}
