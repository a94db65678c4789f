/*
 * Produces one chain of stanchion dimensions for an assembly's front view and adds it to the
 * dimensioning plane held by the DimensionModel. Create sorts the assembly's secondary parts by
 * their TQ_DIM_NAME user attribute into stanchions and, when the setting asks for the top side, a
 * top track. Each stanchion gives one point, shifted toward a face by half its HEIGHT, projected
 * onto a base plane, ordered, and turned into linked segments that become dimensions. Coordinates
 * are read in whichever work plane is current when Create runs.
 */
using System.Collections.Generic;
using System.Linq;
using Tekla.BIM.Geometry;
using Tekla.Common.Geometry;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;
using Tekla.Structures.ObjectDimensioningModel;
using TimberDimensions.DimensioningCode.FrontViewDimensions.Models;
using TimberFrame.DashboardCode.DrawingControls.Models;
using TimberFrame.Framework.BaseExtensions;
using TimberFrame.Framework.BaseExtensions.Collectors;
using Britemex.Logger.BaseLogger.Extensions;

namespace TimberDimensions.DimensioningCode.FrontViewDimensions
{
    public class FrontViewDimension
    {
        private readonly DimensionModel _dimensionModel;
        private readonly UnitVector3 _directionX;
        public FrontViewDimension(DimensionModel dimensionModel)
        {
            _dimensionModel = dimensionModel;
            // set standard directions
            _directionX = UnitVector3.UnitX;
        }

        public void Create()
        {
            try
            {
                var parts = _dimensionModel.Assembly.GetSecondaries().Cast<Part>().ToList();
                var stanchionList = new List<Part>();
                var plateList = new List<Part>();
                Beam topTrack = null;
                foreach (var part in parts)
                {
                    var udaDimName = part.GetUserAttributeProperty<string>("TQ_DIM_NAME");
                    // A substring match, so every STA_ name handled below qualifies, as does any
                    // other name containing STA.
                    if (udaDimName.Contains("STA"))
                    {
                        stanchionList.Add(part);
                    }

                    // The top track is only looked for when stanchions are dimensioned from the
                    // top; if several beams are named TOP_TRACK, the last one seen wins.
                    if (_dimensionModel.Setting.StanchionSide == StanchionSide.Top)
                    {
                        if (part.GetUserAttributeProperty<string>("TQ_DIM_NAME").Equals("TOP_TRACK"))
                        {
                            if (part is Beam beam)
                            {
                                topTrack = beam; 
                            }
                        }
                    }
                }

                if (_dimensionModel.MainPart is Beam mainPart)
                {
                    // Defaults to the bottom: points go onto a plane with Y normal through the
                    // main part's start, and dimensions are placed toward negative Y. When the top
                    // side is chosen and a top track beam was found, the plane moves to the
                    // track's start and the direction flips to positive Y; without a track it
                    // stays at the bottom.
                    var projectionDirection = new Vector2(0,-1);
                    var basePlane = new Plane3(UnitVector3.UnitY, mainPart.StartPoint.ToVector3());
                    if (_dimensionModel.Setting.StanchionSide == StanchionSide.Top && topTrack != null)
                    {
                        basePlane = new Plane3(UnitVector3.UnitY, topTrack.StartPoint.ToVector3());
                        projectionDirection = new Vector2(0,1);
                        
                    }
                    // stanchions
                    var stanchionPositionList = new List<Vector3>();
                    foreach (var stanchion in stanchionList)
                    {
                        var centerLinePoints = stanchion.GetCenterLine(false).Cast<Point>().ToVector3List();
                        // Uses the first centre-line point, with half the HEIGHT attribute as the
                        // offset. The name picks the direction along X: STA_START, STA_CENTER and
                        // STA_OPENING_RIGHT move toward negative X, STA_END and STA_OPENING_LEFT
                        // toward positive X, and any other STA name is not shifted. For example, a
                        // start point at x 1000 with HEIGHT 45 and STA_START ends at x 977.5.
                        var stanchionPoint = centerLinePoints[0];
                        var width = stanchion.GetAttributeProperty<double>("HEIGHT") * 0.5;
                        var udaDimName = stanchion.GetUserAttributeProperty<string>("TQ_DIM_NAME");
                            if (udaDimName.Equals("STA_START"))
                            {
                                stanchionPoint += width * -_directionX;
                            }
                            if (udaDimName.Equals("STA_END"))
                            {
                                stanchionPoint += width * _directionX;
                            }
                            if (udaDimName.Equals("STA_CENTER"))
                            {
                                stanchionPoint += width * -_directionX;
                            }
                            if (udaDimName.Equals("STA_OPENING_RIGHT"))
                            {
                                stanchionPoint += width * -_directionX;
                            }
                            if (udaDimName.Equals("STA_OPENING_LEFT"))
                            {
                                stanchionPoint += width * _directionX;
                            }
                        stanchionPositionList.Add(stanchionPoint);
                    }
                    // Projection sets each point's Y to the base plane's, so all dimension points
                    // sit on the chosen side before SortPoints orders them with the main part's
                    // start as reference.
                    stanchionPositionList = stanchionPositionList.Select(s => DistancePlane3.ClosestPointTo(basePlane, s)).ToList();
                    stanchionPositionList = stanchionPositionList.SortPoints(mainPart.StartPoint.ToVector3());
                  
                    var dimensionGroup = new DimensionGroup(projectionDirection);
                    var stanchionDimensionSet = new DimensionSet()
                    {
                         PresentationAttributes = _dimensionModel.Setting.StanchionDimLineName
                    };
                    // Each linked segment becomes one dimension from its negative to its positive
                    // end, all in a single set drawn with the configured dimension line name.
                    foreach (var segment in stanchionPositionList.ToLinkedSegmentList())
                    {
                        stanchionDimensionSet.Dimensions.Add(new Dimension(new DimensionPoint(segment.NegativeEnd),
                                                                           new DimensionPoint(segment.PositiveEnd)));
                    }
                    dimensionGroup.DimensionSets.Add(stanchionDimensionSet);
                    // The group goes into the shared DimensioningPlane, which the calling plugin
                    // then adds to the model it returns.
                    _dimensionModel.DimensioningPlane.DimensionsInPlane.Add(dimensionGroup);

                }
                else
                {
                    // Nothing is added when the main part is not a beam; the case is logged
                    // without an exception.
                    this.LogError("Mainpart is not a beam. Dimension could nog be made in Create in  FrontViewDimension", null);
                    return;
                }


            }
            catch (System.Exception exc)
            {
                this.LogError("Error in Create in FrontViewDimension", exc);
            }

        }
    }
}
