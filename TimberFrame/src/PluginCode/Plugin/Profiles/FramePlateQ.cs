/*
 * Holds the settings for a contour plate with a thickness and a Create switch, and inserts it into
 * the Tekla model from polygon points. A plate that inserts successfully gets its GUID stored and
 * written as a user attribute. It is registered with PartTracker under the given zone and tagged
 * with a ZONE attribute. Insert returns null when Create is false, when insertion fails, or when
 * an exception is logged. GetThickness reports 0 for disabled plates.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;
using Tekla.Structures.Model.UI;
using TimberFrame.Framework.BaseObjects.Parts;
using TimberFrame.PluginCode.Plugin.Enums;
using TimberFrame.PluginCode.Plugin.Trackers;
using Britemex.Logger.BaseLogger.Extensions;
using Tekla.Structures;
using Tekla.Structures.Model.Operations;
using TimberFrame.Framework.BaseExtensions;

namespace TimberFrame.PluginCode.Plugin.Profiles;

public class FramePlateQ : ContourPlateQ
{
    public bool Create { get; set; } = true;
    
    public bool IsManuallyChanged { get; set; }
    
    public double Thickness { get; set; }

    public ContourPlate Insert(IEnumerable<PolyPointQ> points, Zone zone)
    {
        try
        {
            if (!Create)
            {
                return null;
            }

            // An empty profile is built from the thickness, for example Thickness 18 gives "PL18".
            // Interpolating a double follows the current culture, which is why commas are replaced
            // by dots afterwards.
            if (string.IsNullOrEmpty(Profile))
            {
                Profile = $"PL{Thickness}";
            }

            var profile = Profile.Replace(',', '.');
            
            // A manually changed plate keeps its stored Profile. Otherwise a thickness above 0.1
            // overrides it: Profile "PL12" with Thickness 15 becomes "PL15", while Thickness 0
            // keeps "PL12".
            if (IsManuallyChanged)
            {
            }
            else
            {
                if (Thickness > 0.1)
                {
                    profile = $"PL{Thickness}";
                }
            }
            
            var plate = new ContourPlate
            {
                Name = Name,
                Profile =
                {
                    ProfileString = profile.Replace(',', '.')
                },
                Material =
                {
                    MaterialString = Material
                },
                Class = Class.ToString(),
                Finish = Finish,
                Position =
                {
                    Depth = (Tekla.Structures.Model.Position.DepthEnum)Depth,
                    DepthOffset = DepthOffset,
                    Plane = (Tekla.Structures.Model.Position.PlaneEnum)Plane,
                    PlaneOffset = PlaneOffset
                },
                PartNumber =
                {
                    Prefix = "P",
                    StartNumber = 1
                },
                AssemblyNumber =
                {
                    Prefix = "PL",
                    StartNumber = 1
                }
            };

            // Contour points are added in the order the sequence yields them, each with its
            // chamfer cast to the Tekla type.
            foreach (var point in points)
            {
                var p = VectorConversions.ToPoint(point.Point);
                plate.AddContourPoint(new ContourPoint(p, (Chamfer)point.Chamfer));
            }

            // GUID, tracker registration and the ZONE attribute happen only after a successful
            // insert. A failed insert falls through and returns null.
            if (plate.Insert())
            {
                Guid = plate.Identifier.GUID.ToString();
                plate.SetUserProperty("GUID", Guid);
                
                // Each zone named in the switch maps to exactly one PartTracker call.
                switch (zone)
                {
                    case Zone.None:
                        PartTracker.SetNoZonePart(plate);
                        break;
                    case Zone.MainPart:
                        PartTracker.SetMainPart(plate);
                        break;
                    case Zone.MinThree:
                        PartTracker.AddZoneMinThreePart(plate);
                        break;
                    case Zone.MinTwo:
                        PartTracker.AddZoneMinTwoPart(plate);
                        break;
                    case Zone.MinOne:
                        PartTracker.AddZoneMinOnePart(plate);
                        break;
                    case Zone.Zero:
                        PartTracker.AddZoneZeroPart(plate);
                        break;
                    case Zone.One:
                        PartTracker.AddZoneOnePart(plate);
                        break;
                    case Zone.Two:
                        PartTracker.AddZoneTwoPart(plate);
                        break;
                    case Zone.Three:
                        PartTracker.AddZoneThreePart(plate);
                        break;
                    case Zone.Six:
                        PartTracker.AddZoneSixPart(plate);
                        break;
                }

                plate.SetUserProperty("ZONE", zone.GetUdaDescription());

                return plate;
            }
        }
        catch (Exception e)
        {
            this.LogError("Error in Insert in FramePlateQ", e);
        }

        return null;
    }

    /// <summary>
    /// A plate with Create false reports a thickness of 0, the same value returned if an exception
    /// is logged.
    /// </summary>
    public double GetThickness()
    {
        try
        {
            if (Create)
            {
                return Thickness;
            }
        }
        catch (Exception e)
        {
            this.LogError("Error in GetThickness in FramePlateQ", e);
        }
        return 0;
    }
}
