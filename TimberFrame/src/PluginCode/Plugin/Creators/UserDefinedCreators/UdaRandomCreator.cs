/*
 * Writes user-defined attribute values onto a Tekla model object after removing another set of
 * attributes through UdaRemover. The first constructor takes both collections from an IRandomQ. It
 * fills any missing one with a default and stores it back on that object, so creator and source
 * share the same instances. The second constructor takes the collections directly. Create runs
 * removal first, then writing, and both steps log failures instead of throwing.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using Tekla.Structures.Model;
using TimberFrame.PanelCode.SubWindows.UdaWindows.Models;
using TimberFrame.PluginCode.Plugin.Creators.RandomCreators.Interfaces;
using Britemex.Logger.BaseLogger.Extensions;

namespace TimberFrame.PluginCode.Plugin.Creators.UserDefinedCreators;

public class UdaRandomCreator
{
    private readonly ModelObject _modelObject;
    private readonly ObservableCollection<UserDefinedAttribute> _attributes;
    private ObservableCollection<UserDefinedAttribute> _removedAttributes;

    public UdaRandomCreator(IRandomQ randomBeam, ModelObject modelObject)
    {
        _modelObject = modelObject;
        
        // A missing list is seeded with IFC_ENTITY as the integer 5 and assigned back to
        // randomBeam, so later edits to its list are seen through _attributes.
        if (randomBeam.UserDefinedAttributes == null)
        {
            randomBeam.UserDefinedAttributes = new ObservableCollection<UserDefinedAttribute>
            {
                new()
                {
                    Name = "IFC_ENTITY",
                    Type = UdaType.Int,
                    Value = "5"
                }
            };
        }

        if (randomBeam.RemovedUserDefinedAttributes == null)
        {
            randomBeam.RemovedUserDefinedAttributes = new ObservableCollection<UserDefinedAttribute>();
        }

        _attributes = randomBeam.UserDefinedAttributes;
        _removedAttributes = randomBeam.RemovedUserDefinedAttributes;
    }

    public UdaRandomCreator(ObservableCollection<UserDefinedAttribute> uda, ObservableCollection<UserDefinedAttribute> removedUda, ModelObject modelObject)
    {
        _attributes = uda;
        _removedAttributes = removedUda;
        _modelObject = modelObject;
    }
    
    public void Create()
    {
        try
        {
            // Writing comes after removal, so for a name present in both lists, WriteAttributes
            // sets the value last.
            _removedAttributes = new UdaRemover(_modelObject, _removedAttributes).Create();
            WriteAttributes(_attributes);
        }
        catch (Exception e)
        {
            this.LogError("Error in Create in UdaRandomCreator", e);
        }
    }
    
    private void WriteAttributes(ObservableCollection<UserDefinedAttribute> attributes)
    {
        try
        {
            // With no model object, nothing is written and no error is logged.
            if (_modelObject == null)
            {
                return;
            }

            foreach (var att in attributes)
            {
                if (att.Type == UdaType.String)
                {
                    _modelObject.SetUserProperty(att.Name, att.Value);
                }

                if (att.Type == UdaType.Int)
                {
                    if (int.TryParse(att.Value, out var intVal))
                    {
                        // A parsed zero is written as int.MinValue: "0" gives int.MinValue, "5"
                        // gives 5, and unparsable text such as "abc" is skipped.
                        if (intVal == 0)
                        {
                            _modelObject.SetUserProperty(att.Name, int.MinValue);
                        }
                        else
                        {
                            _modelObject.SetUserProperty(att.Name, intVal);
                        }
                    }
                }

                if (att.Type == UdaType.Double)
                {
                    // The text must parse in the current culture and also, with commas turned into
                    // dots, in the invariant culture. Only the second result dv is used, so "2,5"
                    // becomes "2.5" and is written as 2.5.
                    if (double.TryParse(att.Value, out var doubleVal)
                        && double.TryParse(att.Value.Replace(',', '.'), NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out var dv))
                    {
                        
                        // Values within 0.01 of zero, such as 0.004, are written as int.MinValue
                        // cast to double.
                        if (Math.Abs(dv) < 0.01)
                        {
                            _modelObject.SetUserProperty(att.Name, (double)int.MinValue);
                        }
                        else
                        {
                            _modelObject.SetUserProperty(att.Name, dv);
                        }
                    }
                }
            }
        }
        catch (Exception e)
        {
            this.LogError("Error in WriteAttributes in UdaRandomCreator", e);
        }
    }
}
