/*
 * Turns a section length into an ordered list of stanchion distances. The section is divided into
 * whole leading widths, and each width gets a Middle stanchion at its centre and an EndLine at its
 * end, with the split line offset added between widths. Sections shorter than one width get a
 * single stanchion. A leftover shorter than minWidth is absorbed by dropping one width, while a
 * larger leftover may get one extra Middle stanchion.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TimberFrame.PluginCode.Plugin.Creators.StanchionCalculators.Models;
using TimberFrame.PluginCode.Plugin.Creators.StanchionCreators.StanchionByPlateCreators.Enums;
using Britemex.Logger.BaseLogger.Extensions;

namespace TimberFrame.PluginCode.Plugin.Creators.StanchionCalculators
{
    /// <summary>
    /// Calculates the distances for the stanchions
    /// </summary>
    public class StanchionCalculator
    {
        private readonly double _leadingWidth;
        private readonly double _totalSectionLength;
        private readonly double _minWidth;
        private readonly double _splitLineOffset;

        /// <summary>
        /// Arguments are taken in the order total section length, leading width, minimum remainder
        /// width and split line offset.
        /// </summary>
        public StanchionCalculator(double total, double width, double minWidth, double offset)
        {
            _totalSectionLength = total;
            _leadingWidth = width;
            _minWidth = minWidth;
            _splitLineOffset = offset;
        }

        public List<StanchionDistance> Create()
        {
            var distances = new List<StanchionDistance>();
            try
            {
                // Counts the whole widths that fit, e.g. 3000 / 1200 floors to 2. A zero width
                // makes the quotient infinite, Convert.ToInt32 throws, and the catch returns an
                // empty list.
                var number = Math.Floor(_totalSectionLength / _leadingWidth);
                var intNumber = Convert.ToInt32(number);
                var intWidth = intNumber * _leadingWidth;
                // A section shorter than one width gets one Middle stanchion: at a quarter width
                // if the section is under half a width, otherwise at half a width. For example,
                // width 1200 with length 500 gives 300, and length 800 gives 600.
                if (_totalSectionLength < _leadingWidth)
                {
                    if (_totalSectionLength < _leadingWidth * 0.5)
                    {
                        distances.Add(new StanchionDistance()
                        {
                            Distance = _leadingWidth * 0.25,
                            StanchionPosition = StanchionPosition.Middle
                        });
                    }
                    else
                    {
                        distances.Add(new StanchionDistance()
                        {
                            Distance = _leadingWidth * 0.5,
                            StanchionPosition = StanchionPosition.Middle
                        });
                    }

                    return distances;
                }

                var remainingWidth = _totalSectionLength - intWidth;
                // When the leftover is narrower than minWidth, one whole width is dropped and the
                // run closes with an EndLine half a width past the last pair.
                if (remainingWidth < _minWidth)
                {
                    intNumber -= 1;
                    if (intNumber > 0)
                    {
                        // Each pass adds a Middle and then an EndLine. The first pair sits at w/2
                        // and w + offset/2, and later pairs step from the previous EndLine by w/2
                        // + offset and w + offset.
                        for (int i = 0; i < intNumber; i++)
                        {
                            if (i == 0)
                            {
                                distances.Add(new StanchionDistance()
                                {
                                    Distance = _leadingWidth * 0.5,
                                    StanchionPosition = StanchionPosition.Middle
                                });
                                distances.Add(new StanchionDistance()
                                {
                                    Distance = _leadingWidth + _splitLineOffset * 0.5,
                                    StanchionPosition = StanchionPosition.EndLine
                                });
                            }
                            else
                            {
                                var lastUnitWidth = distances.Last().Distance;
                                distances.Add(new StanchionDistance()
                                {
                                    Distance = lastUnitWidth + (_leadingWidth * 0.5 + _splitLineOffset),
                                    StanchionPosition = StanchionPosition.Middle
                                });
                                distances.Add(new StanchionDistance()
                                {
                                    Distance = lastUnitWidth + (_leadingWidth + _splitLineOffset),
                                    StanchionPosition = StanchionPosition.EndLine
                                });
                            }
                        }

                        // Example: length 2500, width 1200, minWidth 300 and offset 20 leave 100,
                        // which is under 300. One pair goes at 600 and 1210, and the closing
                        // EndLine at 1830.
                        var lastWidth = distances.Last().Distance;
                        distances.Add(new StanchionDistance()
                        {
                            Distance = lastWidth + (_leadingWidth * 0.5 + _splitLineOffset),
                            StanchionPosition = StanchionPosition.EndLine
                        });
                    }
                    else
                    {
                        // When no whole width remains, for example when the length equals the
                        // width exactly, only one EndLine is produced, at half the width plus half
                        // the offset.
                        distances.Add(new StanchionDistance()
                        {
                            Distance = _leadingWidth * 0.5 + _splitLineOffset * 0.5,
                            StanchionPosition = StanchionPosition.EndLine
                        });
                    }
                }
                else
                {
                    // Example: length 3000, width 1200, minWidth 300 and offset 20 leave 600, so
                    // two pairs give 600, 1210, 1830 and 2430.
                    for (int i = 0; i < intNumber; i++)
                    {
                        if (i == 0)
                        {
                            distances.Add(new StanchionDistance()
                            {
                                Distance = _leadingWidth * 0.5,
                                StanchionPosition = StanchionPosition.Middle
                            });
                            distances.Add(new StanchionDistance()
                            {
                                Distance = _leadingWidth + _splitLineOffset * 0.5,
                                StanchionPosition = StanchionPosition.EndLine
                            });
                        }
                        else
                        {
                            var lastUnitWidth = distances.Last().Distance;
                            distances.Add(new StanchionDistance()
                            {
                                Distance = lastUnitWidth + (_leadingWidth * 0.5 + _splitLineOffset),
                                StanchionPosition = StanchionPosition.Middle
                            });
                            distances.Add(new StanchionDistance()
                            {
                                Distance = lastUnitWidth + (_leadingWidth + _splitLineOffset),
                                StanchionPosition = StanchionPosition.EndLine
                            });
                        }
                    }

                    if (distances.Any())
                    {
                        var currentWidth = distances.Last().Distance;
                        var leftWidth = _totalSectionLength - currentWidth;
                        // An extra Middle stanchion is added only when more than a fixed 600
                        // remains past the last EndLine. In the example above 570 remains, so none
                        // is added.
                        if (leftWidth > 600)
                        {
                            distances.Add(new StanchionDistance()
                            {
                                Distance = currentWidth + (_leadingWidth * 0.5 + _splitLineOffset),
                                StanchionPosition = StanchionPosition.Middle
                            });
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // On error the distances built so far are still returned.
                this.LogError("Error in Create in StanchionCalculator", ex);
            }

            return distances;
        }
    }
}
