/*
 * Builds dimension manipulators for a window opening in global coordinates. A width line and a
 * height line start at the contour's centroid. Each line gets two extra dimensions, with no change
 * handler, showing the frame play at its ends. A third dimension measures the top level from the
 * plane through the first global input point. Editing width or height writes the rounded value
 * onto the opening, and editing the top level adds it back onto the main part's bottom level; each
 * of these edits updates the plugin. Without a contour nothing is created.
 */
using System;
using System.Linq;
using TimberFrame.Framework.BaseExtensions;
using TimberFrame.PluginCode.DirectModification.Base;
using TimberFrame.PluginCode.Plugin.Creators.OpeningCreators.Enums;
using TimberFrame.PluginCode.Plugin.Creators.OpeningCreators.Models;
using TimberFrame.PluginCode.Plugin.Trackers;
using Tekla.BIM.DirectManipulation.Services.Manipulators;
using Tekla.BIM.Geometry;
using Tekla.Common.Geometry;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;
using Britemex.Logger.BaseLogger.Extensions;

namespace TimberFrame.PluginCode.DirectModification.Manipulators.OpeningManipulators
{
    public class WindowManipulator : Manipulator
    {
        #region---> Constructors

        /// <inheritdoc />
        public WindowManipulator(ViewModelSetup input, Opening opening) : base(null)
        {
            _input = input;
            _opening = opening;
        }

        #endregion

        #region---> Methods

        /// <inheritdoc />
        protected override void OnInitialize()
        {
            try
            {
                if (_opening.Contour is null) return;
                var globalContour = _opening.Contour.Select(s => _input.MatrixToGlobal.Transform(s)).ToList();
                // The centroid anchors both the width and height lines; the Play list is then
                // padded with zeros up to four entries because indices 0, 1 and 3 are read below.
                var centerPoint = globalContour.GetCentroid();

                while (_opening.WindowFrame.Play.Count < 4) _opening.WindowFrame.Play.Add(0);

                CreateHeightSegment(centerPoint);
                CreateWidthSegment(centerPoint);
                CreateTopLevelDimension();
            }
            catch (Exception error)
            {
                this.LogError("Error in OnInitialize in WindowManipulator", error);
            }
        }

        private void CreateWidthSegment(Vector3 centerPoint)
        {
            try
            {
                // Runs from the centroid along X for half the width (a 1200 wide window gives
                // 600), then is moved 200 along Z so the width dimension sits apart from the
                // height line.
                var initialXDirectionLine = new Segment3(centerPoint, _input.AxisX, _opening.Width * 0.5);
                initialXDirectionLine = initialXDirectionLine.Translate(200 * _input.AxisZ);
                var mainDimensionManipulator = ManipulatorFactory.CreateDimensionManipulator(
                    ManipulatorManager,
                    null,
                    initialXDirectionLine,
                    -_input.AxisY
                );
                mainDimensionManipulator.MeasureChanged += WidthDimensionChanged;

                // The line is resized by Play[0] and Play[1]; the gap between the original
                // negative end and the resized one becomes its own dimension showing that play.
                var playNegativeEnd =
                    initialXDirectionLine.ResizeFromBothSides(_opening.WindowFrame.Play[0], _opening.WindowFrame.Play[1]);

                var negativeSection = new Segment3(initialXDirectionLine.NegativeEnd, playNegativeEnd.NegativeEnd);
                ManipulatorFactory.CreateDimensionManipulator(
                    ManipulatorManager,
                    null,
                    negativeSection,
                    -_input.AxisY
                );

                // The same resize is computed again, and only its positive end is used for the
                // dimension on the other side.
                var playPositiveEnd =
                    initialXDirectionLine.ResizeFromBothSides(_opening.WindowFrame.Play[0], _opening.WindowFrame.Play[1]);

                var positiveSection = new Segment3(initialXDirectionLine.PositiveEnd, playPositiveEnd.PositiveEnd);
                ManipulatorFactory.CreateDimensionManipulator(
                    ManipulatorManager,
                    null,
                    positiveSection,
                    -_input.AxisY
                );
            }
            catch (Exception error)
            {
                this.LogError("Error in CreateWidthSegment in WindowManipulator", error);
            }
        }

        private void CreateHeightSegment(Vector3 centerPoint)
        {
            try
            {
                // Runs from the centroid along Z for half the height; no offset is applied, so it
                // starts at the same point as the width line did before its shift.
                var initialZDirectionLine = new Segment3(centerPoint, _input.AxisZ, _opening.Height * 0.5);
                var mainDimensionManipulator = ManipulatorFactory.CreateDimensionManipulator(
                    ManipulatorManager,
                    null,
                    initialZDirectionLine,
                    -_input.AxisY
                );
                mainDimensionManipulator.MeasureChanged += HeightDimensionChanged;

                // The height play uses Play[0] and Play[3], while the width uses Play[0] and
                // Play[1].
                var playNegativeEnd =
                    initialZDirectionLine.ResizeFromBothSides(_opening.WindowFrame.Play[0], _opening.WindowFrame.Play[3]);

                var negativeSection = new Segment3(initialZDirectionLine.NegativeEnd, playNegativeEnd.NegativeEnd);
                ManipulatorFactory.CreateDimensionManipulator(
                    ManipulatorManager,
                    null,
                    negativeSection,
                    -_input.AxisY
                );

                var playPositiveEnd =
                    initialZDirectionLine.ResizeFromBothSides(_opening.WindowFrame.Play[0], _opening.WindowFrame.Play[3]);

                var positiveSection = new Segment3(initialZDirectionLine.PositiveEnd, playPositiveEnd.PositiveEnd);
                ManipulatorFactory.CreateDimensionManipulator(
                    ManipulatorManager,
                    null,
                    positiveSection,
                    -_input.AxisY
                );
            }
            catch (Exception error)
            {
                this.LogError("Error in CreateHeightSegment in WindowManipulator", error);
            }
        }

        private void CreateTopLevelDimension()
        {
            try
            {
                // Projecting the first contour point onto this Z-normal plane through the first
                // input point gives the base point of the top-level dimension.
                var topLevelPlane = new Plane3(_input.AxisZ, _input.GlobalPoints[0]);
                var globalContour = _opening.Contour.Select(s => _input.MatrixToGlobal.Transform(s)).ToList();
                var projectedPoint = topLevelPlane.ClosestPointTo(globalContour[0]);

                var dimension = _opening.TopLevel;
                // Without a main part, no top-level dimension is created.
                var mainPart = PartTracker.GetMainPart();
                if (mainPart != null)
                {
                    var globalZ = mainPart.GetAttributeProperty<double>("BOTTOM_LEVEL_GLOBAL_UNFORMATTED").Round(0);
                    // A reading within 0.01 of double.MinValue is treated as no bottom level and
                    // replaced by 0.
                    if (Math.Abs(globalZ - double.MinValue) < 0.01) globalZ = 0;

                    // Shown length is the distance between TopLevel and the rounded bottom level,
                    // e.g. a TopLevel of 2100 over a bottom of 300 draws 1800.
                    if (_opening.TopLevel > globalZ) dimension = _opening.TopLevel - globalZ;
                    if (_opening.TopLevel < globalZ) dimension = globalZ - _opening.TopLevel;

                    var topVector = projectedPoint + (dimension * _input.AxisZ);
                    var topLevelSegment = new Segment3(projectedPoint, topVector);
                    var handle =
                        ManipulatorFactory.CreateDimensionManipulator(
                            ManipulatorManager,
                            null,
                            topLevelSegment,
                            -_input.AxisY
                        );

                    // The edited length is rounded and the bottom level added back, so TopLevel
                    // stays an absolute level: a dimension of 1800 over a bottom of 300 stores
                    // 2100.
                    handle.MeasureChanged += dim => {
                        _opening.TopLevel = dim.Dimension.Round(0) + globalZ;
                        _input.UpdatePlugin();
                    };
                }
            }
            catch (Exception error)
            {
                this.LogError("Error in CreateTopLevelDimension in WindowManipulator", error);
            }
        }

        /// <summary>
        /// Stores the measured length rounded to whole units as the new height, e.g. 1199.6 becomes
        /// 1200, then updates the plugin; errors go to the host's logger.
        /// </summary>
        private void HeightDimensionChanged(DimensionManipulatorBase obj)
        {
            try
            {
                _opening.Height = obj.Dimension.Round(0);
                _input.UpdatePlugin();
            }
            catch (Exception error)
            {
                _input.Host.LogError("Error in HeightDimensionChanged in OpeningManipulator", error);
            }
        }

        /// <summary>
        /// Same pattern as the height handler, writing the rounded measured length into Width.
        /// </summary>
        private void WidthDimensionChanged(DimensionManipulatorBase obj)
        {
            try
            {
                _opening.Width = obj.Dimension.Round(0);
                _input.UpdatePlugin();
            }
            catch (Exception error)
            {
                _input.Host.LogError("Error in WidthDimensionChanged in OpeningManipulator", error);
            }
        }

        #endregion

        #region---> Properties

        private readonly ViewModelSetup _input;

        private readonly Opening _opening;

        #endregion
    }
}
