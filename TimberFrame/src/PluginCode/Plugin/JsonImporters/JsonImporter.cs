/*
 * Builds a fixed JsonData of width and height pairs for inside and outside frame members entirely
 * in code. No JSON text or file is read. Create runs LoadData inside a try block that logs any
 * exception.
 */
using System;
using System.Collections.Generic;
using TimberFrame.PluginCode.Plugin.JsonImporters.Models;
using Britemex.Logger.BaseLogger.Extensions;

namespace TimberFrame.PluginCode.Plugin.JsonImporters;

public class JsonImporter
{
    public JsonImporter()
    {
        
    }

    public void Create()
    {
        try
        {
            var jsonData = LoadData();
        }
        catch (Exception e)
        {
            this.LogError("Error in Create in JsonImporter", e);
        }
    }

    private JsonData LoadData()
    {
        // The lists hold 7, 7, 3 and 3 entries. InsideFrameTopBottom repeats 38 by 120 three times
        // and 44 by 95 twice. Because HeadSize.Equals compares within 0.01, those repeats count as
        // equal.
        var data = new JsonData
        {
            InsideFrameStanchions = new List<HeadSize>
            {
                new()
                {
                    // Width comes first and Height second, so this entry prints through ToString
                    // as "38*120".
                    Width = 38,
                    Height = 120
                },
                new()
                {
                    Width = 44,
                    Height = 44
                },
                new()
                {
                    Width = 44,
                    Height = 70
                },
                new()
                {
                    Width = 44,
                    Height = 95
                },
                new()
                {
                    Width = 58,
                    Height = 120
                },
                new()
                {
                    Width = 70,
                    Height = 95
                },
                new()
                {
                    Width = 70,
                    Height = 120
                }
            },
            InsideFrameTopBottom = new List<HeadSize>
            {
                new()
                {
                    Width = 38,
                    Height = 120
                },
                new()
                {
                    Width = 44,
                    Height = 44
                },
                new()
                {
                    Width = 44,
                    Height = 70
                },
                new()
                {
                    Width = 44,
                    Height = 95
                },
                new()
                {
                    Width = 38,
                    Height = 120
                },
                new()
                {
                    Width = 44,
                    Height = 95
                },
                new()
                {
                    Width = 38,
                    Height = 120
                }
            },
            OutsideFrameStanchions = new List<HeadSize>
            {
                new()
                {
                    // Both outside lists use width 38 with heights 140, 184 and 235. They hold
                    // equal values but separate HeadSize instances.
                    Width = 38,
                    Height = 140
                },
                new()
                {
                    Width = 38,
                    Height = 184
                },
                new()
                {
                    Width = 38,
                    Height = 235
                }
            },
            OutsideFrameTopBottom = new List<HeadSize>
            {
                new()
                {
                    Width = 38,
                    Height = 140
                },
                new()
                {
                    Width = 38,
                    Height = 184
                },
                new()
                {
                    Width = 38,
                    Height = 235
                }
            }
        };

        // Each call builds new lists, so callers never share or mutate one another's data.
        return data;
    }
}
