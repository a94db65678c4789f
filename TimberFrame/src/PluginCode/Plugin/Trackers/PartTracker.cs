/*
 * Collects the model parts a timber frame plugin run creates, sorts them into numbered zones and
 * side lists, and later turns them into one Tekla assembly. All of this is held in static fields
 * shared by the whole process. Creators register parts through the Add and Set methods.
 * MakeAssembly then picks a main part, writes a ZONE user property on each valid part and adds it
 * to the main part's assembly, fills the assembly name, numbering and information attributes
 * including an interpolated Rc value, and commits. SetPhase, UpdateAssembly and
 * GetAllPartsForCutting later walk the same lists; Clear has to run first in each run, because
 * several methods add to or read lists without creating them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Tekla.Structures.Model;
using Tekla.Structures.Model.UI;
using Tekla.Structures.Geometry3d;
using TimberFrame.PluginCode.Plugin.Enums;
using TimberFrame.PluginCode.Plugin.Models;
using TimberFrame.PluginCode.PluginSetup;
using TimberFrame.PluginCode.Plugin.Creators.AssemblyPropertyCreators;
using TimberFrame.PluginCode.Plugin.Creators.InformationCreators.Models;
using Britemex.Logger.BaseLogger.Extensions;
using TimberFrame.Framework.BaseExtensions;
using Math = System.Math;

namespace TimberFrame.PluginCode.Plugin.Trackers
{

    /// <summary>
    /// Holds static state only, so one run's parts stay visible to every caller until Clear
    /// replaces the lists. Getters hand out the live lists, not copies, so changes a caller makes
    /// to them show up here too.
    /// </summary>
    public static class PartTracker
    {
        /// <summary>
        /// The part the assembly is built around. It is set directly by SetMainPart or chosen in
        /// MakeAssembly, and reset to null by Clear.
        /// </summary>
        private static Tekla.Structures.Model.Part _mainPart;
        /// <summary>
        /// Kept apart from the zone lists and not touched by Clear, so it survives between runs
        /// until SetBottomPart replaces it.
        /// </summary>
        private static Tekla.Structures.Model.Beam _bottomPart;
        private static Tekla.Structures.Model.Beam _secondBottomPart;
        /// <summary>
        /// One list per zone. The number in each name matches the ZONE user property MakeAssembly
        /// writes, from -3 to 6; zones four and five have no list, and _zoneNoneParts gets
        /// int.MinValue.
        /// </summary>
        private static List<Part> _zoneMinThreeParts;
        private static List<Part> _zoneMinTwoParts;
        private static List<Part> _zoneMinOneParts;
        private static List<Part> _zoneZeroParts;
        private static List<Part> _zoneOneParts;
        private static List<Part> _zoneTwoParts;
        private static List<Part> _zoneThreeParts;
        private static List<Part> _zoneSixParts;
        private static List<Part> _zoneNoneParts;
        /// <summary>
        /// Zone one parts that are contour plates, filled by AddZoneOnePart alongside
        /// _zoneOneParts. It is created only by Clear or by a caller through the public setter.
        /// </summary>
        public static List<ContourPlate> _platesZoneOne { get; set; }
        /// <summary>
        /// Parts that belong to no zone. MakeAssembly uses the first one as main part when no zone
        /// zero part exists, but does not add the others to the assembly or give them a ZONE value.
        /// </summary>
        private static List<Part> _randomParts;
        /// <summary>
        /// Plate groups indexed by position. AddOutsidePlateWithIndex pads the outer list with
        /// empty groups, so a higher index can be used before lower ones.
        /// </summary>
        public static List<List<ContourPlate>> _outsideContourPlates { get; set; }
        public static List<List<ContourPlate>> _insideContourPlates { get; set; }
        /// <summary>
        /// Filled by AddNailLine and added to the assembly only by UpdateAssembly, not by
        /// MakeAssembly.
        /// </summary>
        private static List<Part> _nailLines;
        public static List<Beam> _stanchionParts { get; set; }
        private static List<Part> _bottomTracks;

        /// <summary>
        /// Replaces every list with a new empty one and drops the main part, so lists handed out
        /// earlier keep their old content. _bottomPart and _secondBottomPart are left as they are.
        /// </summary>
        public static void Clear()
        {
            _zoneMinThreeParts = new List<Part>();
            _zoneMinTwoParts = new List<Part>();
            _zoneMinOneParts = new List<Part>();
            _zoneZeroParts = new List<Part>();
            _zoneOneParts = new List<Part>();
            _zoneTwoParts = new List<Part>();
            _zoneThreeParts = new List<Part>();
            _zoneSixParts = new List<Part>();
            _zoneNoneParts = new List<Part>();
            _platesZoneOne = new List<ContourPlate>();
            _randomParts = new List<Part>();
            _mainPart = null;
            _outsideContourPlates = new List<List<ContourPlate>>();
            _insideContourPlates = new List<List<ContourPlate>>();
            _nailLines = new List<Part>();
            _stanchionParts = new List<Beam>();
            _bottomTracks = new List<Part>();
            _topTracks = new List<Part>();
        }

        /// <summary>
        /// Setting this before MakeAssembly overrides its fallback choice. The part need not be in
        /// any zone list; it is still tagged zone 0.
        /// </summary>
        public static void SetMainPart(Part mainPart)
        {
            _mainPart = mainPart;
        }
        /// <summary>
        /// Each zone Add method creates its list on first use and appends without checking for null
        /// or duplicates. Any exception is logged, not thrown.
        /// </summary>
        public static void AddZoneMinThreePart(Part part)
        {
            try
            {
                if (_zoneMinThreeParts == null)
                {
                    _zoneMinThreeParts = new List<Part>();
                }
                _zoneMinThreeParts.Add(part);
            }
            catch (Exception e)
            {
                e.LogError("Error in AddZoneMinThreePart in PartTracker", e);
            }
        }

        public static void AddZoneMinTwoPart(Part part)
        {
            try
            {
                if (_zoneMinTwoParts == null)
                {
                    _zoneMinTwoParts = new List<Part>();
                }
                _zoneMinTwoParts.Add(part);
            }
            catch (Exception e)
            {
                e.LogError("Error in AddZoneMinTwoPart in PartTracker", e);
            }
        }

        public static void AddZoneMinOnePart(Part part)
        {
            try
            {
                if (_zoneMinOneParts == null)
                {
                    _zoneMinOneParts = new List<Part>();
                }
                _zoneMinOneParts.Add(part);
            }
            catch (Exception e)
            {
                e.LogError("Error in AddZoneMinOnePart in PartTracker", e);
            }
        }

        public static void AddZoneZeroPart(Part part)
        {
            try
            {
                if (_zoneZeroParts == null)
                {
                    _zoneZeroParts = new List<Part>();
                }
                _zoneZeroParts.Add(part);
            }
            catch (Exception e)
            {
                e.LogError("Error in AddZoneZeroPart in PartTracker", e);
            }
        }

        public static void AddZoneOnePart(Part part)
        {
            try
            {
                if (_zoneOneParts == null)
                {
                    _zoneOneParts = new List<Part>();
                }
                _zoneOneParts.Add(part);
                // A contour plate is kept in both lists; other part types go only to
                // _zoneOneParts.
                var plate = part as ContourPlate;
                if (plate != null)
                {
                    // Unlike the zone list, _platesZoneOne is not created here, so it relies on
                    // Clear or the setter having run. Otherwise the exception is logged and the
                    // part stays only in _zoneOneParts.
                    _platesZoneOne.Add(plate);
                }
            }
            catch (Exception e)
            {
                e.LogError("Error in AddZoneOnePart in PartTracker", e);
            }
        }

        public static void AddZoneTwoPart(Part part)
        {
            try
            {
                if (_zoneTwoParts == null)
                {
                    _zoneTwoParts = new List<Part>();
                }
                _zoneTwoParts.Add(part);
            }
            catch (Exception e)
            {
                e.LogError("Error in AddZoneTwoPart in PartTracker", e);
            }
        }

        public static void AddZoneThreePart(Part part)
        {
            try
            {
                if (_zoneThreeParts == null)
                {
                    _zoneThreeParts = new List<Part>();
                }
                _zoneThreeParts.Add(part);
            }
            catch (Exception e)
            {
                e.LogError("Error in AddZoneThreePart in PartTracker", e);
            }
        }
        public static void AddZoneSixPart(Part part)
        {
            try
            {
                if (_zoneSixParts == null)
                {
                    _zoneSixParts = new List<Part>();
                }
                _zoneSixParts.Add(part);
            }
            catch (Exception e)
            {
                e.LogError("Error in AddZoneSixPart in PartTracker", e);
            }
        }

        /// <summary>
        /// Parts added here end up with ZONE set to int.MinValue in MakeAssembly.
        /// </summary>
        public static void SetNoZonePart(Part part)
        {
            try
            {
                if (_zoneNoneParts == null)
                {
                    _zoneNoneParts = new List<Part>();
                }
                _zoneNoneParts.Add(part);
            }
            catch (Exception e)
            {
                e.LogError("Error in AddZoneSixPart in PartTracker", e);
            }
        }
        /// <summary>
        /// Builds the assembly from the tracked lists. The main part is the one set earlier, else
        /// the first zone zero part, else the first random part; with none of these, nothing
        /// happens. Each list is walked in zone order from -3 to 6 and then the no-zone list,
        /// skipping null entries and parts whose Identifier is not valid. Any exception, including
        /// one from an empty RcValues list, is logged and stops the method before Modify runs.
        /// </summary>
        public static void MakeAssembly(PluginInput input)
        {
            try
            {
                if (_mainPart == null)
                {
                    // _zoneZeroParts and _randomParts are read without a null check, so Clear must
                    // have run; otherwise the exception is caught at the bottom.
                    if (_zoneZeroParts.Any())
                    {
                        _mainPart = _zoneZeroParts.First();
                    }
                    if (_mainPart == null)
                    {
                        if (_randomParts.Any())
                        {
                            _mainPart = _randomParts.First();
                        }
                    }
                }
                if (_mainPart != null)
                {
                    // The main part is always tagged zone 0, whichever list it came from.
                    _mainPart.SetUserProperty("ZONE", 0);
                    // Parts join the main part's existing assembly. Without one, the method stops
                    // before any other part is tagged.
                    Assembly assembly = _mainPart.GetAssembly();
                    if (assembly == null)
                    {
                        return;
                    }
                    if (_zoneMinThreeParts != null)
                    {
                        foreach (var p in _zoneMinThreeParts)
                        {
                            if (p == null)
                                continue;
                            if (p.Identifier.IsValid())
                            {
                                p.SetUserProperty("ZONE", -3);
                                assembly.Add(p);
                            }
                        }
                    }
                    if (_zoneMinTwoParts != null)
                    {
                        foreach (var p in _zoneMinTwoParts)
                        {
                            if (p == null)
                                continue;
                            if (p.Identifier.IsValid())
                            {
                                p.SetUserProperty("ZONE", -2);
                                assembly.Add(p);
                            }
                        }
                    }
                    if (_zoneMinOneParts != null)
                    {
                        foreach (var p in _zoneMinOneParts)
                        {
                            if (p == null)
                                continue;
                            if (p.Identifier.IsValid())
                            {
                                p.SetUserProperty("ZONE", -1);
                                assembly.Add(p);
                            }
                        }
                    }
                    if (_zoneZeroParts != null)
                    {
                        foreach (var p in _zoneZeroParts)
                        {
                            if (p == null)
                                continue;
                            if (p.Identifier.IsValid())
                            {
                                // Skips the main part by ID so it is not added to its own assembly
                                // again.
                                if (p.Identifier.ID.Equals(_mainPart.Identifier.ID))
                                {
                                    continue;
                                }
                                p.SetUserProperty("ZONE", 0);
                                assembly.Add(p);
                            }
                        }
                    }
                    if (_zoneOneParts != null)
                    {
                        foreach (var p in _zoneOneParts)
                        {
                            if (p == null)
                                continue;
                            if (p.Identifier.IsValid())
                            {
                                p.SetUserProperty("ZONE", 1);
                                assembly.Add(p);
                            }
                        }
                    }
                    if (_zoneTwoParts != null)
                    {
                        foreach (var p in _zoneTwoParts)
                        {
                            if (p == null)
                                continue;
                            if (p.Identifier.IsValid())
                            {
                                p.SetUserProperty("ZONE", 2);
                                assembly.Add(p);
                            }
                        }
                    }
                    if (_zoneThreeParts != null)
                    {
                        foreach (var p in _zoneThreeParts)
                        {
                            if (p == null)
                                continue;
                            if (p.Identifier.IsValid())
                            {
                                p.SetUserProperty("ZONE", 3);
                                assembly.Add(p);
                            }
                        }
                    }
                    if (_zoneSixParts != null)
                    {
                        foreach (var p in _zoneSixParts)
                        {
                            if (p == null)
                                continue;
                            if (p.Identifier.IsValid())
                            {
                                p.SetUserProperty("ZONE", 6);
                                assembly.Add(p);
                            }
                        }
                    }
                    if (_zoneNoneParts != null)
                    {
                        foreach (var p in _zoneNoneParts)
                        {
                            if (p == null)
                                continue;
                            if (p.Identifier.IsValid())
                            {
                                // int.MinValue marks the parts registered through SetNoZonePart.
                                p.SetUserProperty("ZONE", int.MinValue);
                                assembly.Add(p);
                            }
                        }
                    }
                    
                    // An empty name or prefix leaves the assembly's current value in place.
                    if (!string.IsNullOrEmpty(input.ViewModel.General.AssemblyProperty.AssemblyName))
                    {
                        assembly.Name = input.ViewModel.General.AssemblyProperty.AssemblyName;
                    }
                    if (!string.IsNullOrEmpty(input.ViewModel.General.AssemblyProperty.AssemblyPrefix))
                    {
                        assembly.AssemblyNumber.Prefix = input.ViewModel.General.AssemblyProperty.AssemblyPrefix;
                    }
                    // Any non-zero number, negative ones included, becomes the start number; zero
                    // keeps the current one.
                    if (Math.Abs(input.ViewModel.General.AssemblyProperty.AssemblyNumber) > 0)
                    {
                        assembly.AssemblyNumber.StartNumber = input.ViewModel.General.AssemblyProperty.AssemblyNumber;
                    }
                    if (input.ViewModel.General.Information != null)
                    {
                        // Attribute names come from the information model, so each value goes to
                        // whatever user property that model names.
                        assembly.SetUserProperty(input.ViewModel.General.Information.PercentageAttribute, input.ViewModel.General.Information.PercentageValue);
                        assembly.SetUserProperty(input.ViewModel.General.Information.GrossAttribute, input.ViewModel.General.Information.GrossArea);
                        assembly.SetUserProperty(input.ViewModel.General.Information.NetAttribute, input.ViewModel.General.Information.NetArea);
                        assembly.SetUserProperty(input.ViewModel.General.Information.LengthAttribute, input.ViewModel.General.Information.Length);
                        assembly.SetUserProperty(input.ViewModel.General.Information.HeightAttribute, input.ViewModel.General.Information.Height);
                        if (input.ViewModel.General.Information.RcValues != null)
                        {
                            // Interpolates Rc between table rows. For example, PercentageValue
                            // 12.3 gives floor 12, ceiling 13 and multiplier 0.7. If the rows
                            // nearest 12 and 13 have Rc 2.0 and 2.5, difference is 0.5, factor is
                            // 0.35, result is 0.15 and the value is 2.15: the lower Rc plus the
                            // fractional part times the difference.
                            var flooredPercentage = Math.Floor(input.ViewModel.General.Information.PercentageValue);
                            var ceiledPercentage = Math.Ceiling(input.ViewModel.General.Information.PercentageValue);
                            var multiplier = ceiledPercentage - input.ViewModel.General.Information.PercentageValue;
                            // A whole-number percentage makes floor and ceiling equal and
                            // multiplier 0, so the else branch takes the nearest row instead.
                            if (multiplier > 0)
                            {
                                // Aggregate keeps the row whose Percentage is closest to the
                                // target; because the comparison is strict, the later row wins a
                                // tie. An empty RcValues makes Aggregate throw.
                                var closestLowerRc = input.ViewModel.General.Information.RcValues.Aggregate((RcValue s1, RcValue s2) => Math.Abs(s1.Percentage - flooredPercentage) < Math.Abs(s2.Percentage - flooredPercentage) ? s1 : s2);

                                var closestHigherRc = input.ViewModel.General.Information.RcValues.Aggregate((RcValue s1, RcValue s2) => Math.Abs(s1.Percentage - ceiledPercentage) < Math.Abs(s2.Percentage - ceiledPercentage) ? s1 : s2);

                                var difference = closestHigherRc.Rc - closestLowerRc.Rc;

                                var factor = multiplier * difference;

                                var result = difference - factor;

                                // The result of Round(2) is written to the assembly and also
                                // stored back on the information model for later readers.
                                var calculatedRValue = (closestLowerRc.Rc + result).Round(2);

                                assembly.SetUserProperty(
                                    input.ViewModel.General.Information.RcAttribute, calculatedRValue);
                                input.ViewModel.General.Information.RcValue = calculatedRValue;
                            }
                            else
                            {
                                // Same nearest-row search as above, but against the exact
                                // percentage and with no interpolation.
                                var closestRc = input.ViewModel.General.Information.RcValues.Aggregate((RcValue s1, RcValue s2) => Math.Abs(s1.Percentage - input.ViewModel.General.Information.PercentageValue) < Math.Abs(s2.Percentage - input.ViewModel.General.Information.PercentageValue) ? s1 : s2);
                                input.ViewModel.General.Information.RcValue = closestRc.Rc;
                                assembly.SetUserProperty(
                                    input.ViewModel.General.Information.RcAttribute, closestRc.Rc);
                            }

                        }
                    }
                    // The first Modify commits the added parts and attributes. SetMainPart then
                    // changes the main part, and the second Modify commits that change.
                    assembly.Modify();
                    assembly.SetMainPart(_mainPart);
                    assembly.Modify();
                    // The property creator receives the assembly only after both commits.
                    var assemblyPropertyCreator = new AssemblyPropertyCreator(input, assembly);
                    assemblyPropertyCreator.Create();
                }
            }
            catch (Exception exception)
            {
                exception.LogError("Error in MakeAssembly in PartTracker", exception);
            }
        }

        public static Part GetMainPart()
        {
            return _mainPart;
        }

        public static void SetBottomPart(Beam teklaBottom)
        {
            _bottomPart = teklaBottom;
        }

        public static Beam GetBottomPart()
        {
            return _bottomPart;
        }

        /// <summary>
        /// Picks a valid phase for the view model and applies it to every zone list and to the
        /// component. A missing phase, or one whose name starts with "no" in any letter case, is
        /// replaced by the lowest-numbered model phase. That choice stays on the view model even if
        /// the method then returns because the component or phase is missing. Random parts, nail
        /// lines, stanchions and tracks are not passed to SetPhaseToPart. Errors, including First
        /// on a model with no phases, go to the console rather than the logger.
        /// </summary>
        public static void SetPhase(PluginInput pluginInput)
        {
            try
            {
                if (pluginInput.ViewModel == null)
                {
                    return;
                }
                var phases = GetPhases();
                if (pluginInput.ViewModel.General.SelectedPhase == null)
                {
                    pluginInput.ViewModel.General.SelectedPhase = phases.First();
                }
                if (pluginInput.ViewModel.General.SelectedPhase.Name.ToLower().StartsWith("no"))
                {
                    pluginInput.ViewModel.General.SelectedPhase = phases.First();
                }

                if (pluginInput.Component == null)
                {
                    return;
                }

                // The null-conditional only guards Phase; SelectedPhase itself was assigned above.
                if (pluginInput.ViewModel.General.SelectedPhase?.Phase == null)
                {
                    return;
                }
                if (string.IsNullOrEmpty(pluginInput.ViewModel.General.SelectedPhase.Name))
                {
                    return;
                }

                // Each list is handled in its own call, so a null list fails and is logged inside
                // SetPhaseToPart without stopping the rest.
                SetPhaseToPart(pluginInput, _zoneMinThreeParts);
                SetPhaseToPart(pluginInput, _zoneMinTwoParts);
                SetPhaseToPart(pluginInput, _zoneMinOneParts);
                SetPhaseToPart(pluginInput, _zoneZeroParts);
                SetPhaseToPart(pluginInput, _zoneOneParts);
                SetPhaseToPart(pluginInput, _zoneTwoParts);
                SetPhaseToPart(pluginInput, _zoneThreeParts);
                SetPhaseToPart(pluginInput, _zoneSixParts);
                SetPhaseToPart(pluginInput, _zoneNoneParts);
                pluginInput.Component.SetPhase(pluginInput.ViewModel.General.SelectedPhase.Phase);
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }

        }

        /// <summary>
        /// Reads the phases of the open model and sorts them by PhaseNumber, so First is the lowest
        /// number. If reading fails part way, the entries gathered so far come back unsorted.
        /// </summary>
        private static List<CustomPhase> GetPhases()
        {
            var phaseNames = new List<CustomPhase>();
            try
            {
                var model = new Model();
                PhaseCollection phases = model.GetPhases();
                foreach (Phase phase in phases)
                {
                    phaseNames.Add(new CustomPhase()
                    {
                        Name = phase.PhaseName,
                        Phase = phase
                    });
                }
                phaseNames = phaseNames.OrderBy(s => s.Phase.PhaseNumber).ToList();
            }
            catch (Exception e)
            {
                e.LogError("Error in GetPhases in PartTracker", e);
            }
            return phaseNames;
        }

        /// <summary>
        /// Skips null entries and parts with an invalid Identifier. A null list throws in foreach
        /// and is logged.
        /// </summary>
        private static void SetPhaseToPart(PluginInput pluginInput, List<Part> parts)
        {
            try
            {
                foreach (var p in parts)
                {
                    if (p == null)
                        continue;
                    if (p.Identifier.IsValid())
                    {
                        p.SetPhase(pluginInput.ViewModel.General.SelectedPhase.Phase);
                    }
                }

            }
            catch (Exception e)
            {
                e.LogError("Error in SetPhaseToPart in PartTracker", e);
            }
        }

        /// <summary>
        /// Returns the live list, which is null if neither Clear nor the setter ran.
        /// </summary>
        public static List<ContourPlate> GetZoneOnePlates()
        {
            return _platesZoneOne;
        }

        /// <summary>
        /// Grows the outer list with empty groups until index exists, then adds the plate. For
        /// example, on an empty list, index 3 adds four groups and puts the plate in the fourth. A
        /// negative index adds no groups, and the indexer then throws, which is logged.
        /// </summary>
        public static void AddOutsidePlateWithIndex(ContourPlate teklaPlate, int index)
        {
            try
            {
                if (_outsideContourPlates == null)
                {
                    _outsideContourPlates = new List<List<ContourPlate>>();
                }
                while (_outsideContourPlates.Count <= index)
                {
                    _outsideContourPlates.Add(new List<ContourPlate>());
                }
                _outsideContourPlates[index].Add(teklaPlate);
            }
            catch (Exception e)
            {
                e.LogError("Error in AddOutsidePlateWithIndex in PartTracker", e);
            }
        }

        /// <summary>
        /// Returns the group at index. It returns null when index is past the end, when the outer
        /// list is null, or when index is negative; in the last two cases the exception is logged.
        /// </summary>
        public static List<ContourPlate> GetOutsidePlateByIndex(int index)
        {
            try
            {
                if (index < _outsideContourPlates.Count)
                {
                    return _outsideContourPlates[index];
                }
            }
            catch (Exception e)
            {
                e.LogError("Error in GetOutsidePlateByIndex in PartTracker", e);
            }
            return null;
        }

        /// <summary>
        /// Same padding rule as AddOutsidePlateWithIndex, applied to the inside groups.
        /// </summary>
        public static void AddInsidePlateWithIndex(ContourPlate teklaPlate, int index)
        {
            try
            {
                if (_insideContourPlates == null)
                {
                    _insideContourPlates = new List<List<ContourPlate>>();
                }
                while (_insideContourPlates.Count <= index)
                {
                    _insideContourPlates.Add(new List<ContourPlate>());
                }
                _insideContourPlates[index].Add(teklaPlate);
            }
            catch (Exception e)
            {
                e.LogError("Error in AddOutsidePlateWithIndex in PartTracker", e);
            }
        }

        /// <summary>
        /// Same null cases as GetOutsidePlateByIndex, applied to the inside groups.
        /// </summary>
        public static List<ContourPlate> GetInsidePlateByIndex(int index)
        {
            try
            {
                if (index < _insideContourPlates.Count)
                {
                    return _insideContourPlates[index];
                }
            }
            catch (Exception e)
            {
                e.LogError("Error in GetInsidePlateByIndex in PartTracker", e);
            }
            return null;
        }

        /// <summary>
        /// The list is used without a null check, so Clear must have run; otherwise the exception
        /// is logged and the nail line is not kept.
        /// </summary>
        public static void AddNailLine(Beam teklaNail)
        {
            try
            {
                _nailLines.Add(teklaNail);
            }
            catch (Exception e)
            {
                e.LogError("Error in teklaNail in PartTracker", e);
            }
        }

        /// <summary>
        /// Adds the nail lines to the main part's assembly after MakeAssembly. Unlike MakeAssembly,
        /// it has no try block, does not choose a main part, does not skip null or invalid entries
        /// and sets no ZONE value on them. Only the main part is tagged zone 0 again.
        /// </summary>
        public static void UpdateAssembly(PluginInput input)
        {
            if (_mainPart != null)
            {
                _mainPart.SetUserProperty("ZONE", 0);
                Assembly assembly = _mainPart.GetAssembly();
                if (assembly == null)
                {
                    return;
                }

                if (_nailLines != null)
                {
                    foreach (var p in _nailLines)
                    {
                        assembly.Add(p);
                    }
                }
                assembly.Modify();
            }
        }

        /// <summary>
        /// Gathers every tracked part for cutting in a fixed order: main part, zones -3 to 6,
        /// no-zone parts, then random parts. Nothing is removed as a duplicate, so a main part that
        /// is also in a zone list appears twice. If a list is null, the exception is logged and the
        /// parts gathered so far are still returned.
        /// </summary>
        public static List<Part> GetAllPartsForCutting()
        {
            var parts = new List<Part>();
            try
            {
                if (_mainPart != null)
                {
                    parts.Add(_mainPart);
                }
                if (_zoneMinThreeParts.Any())
                {
                    parts.AddRange(_zoneMinThreeParts);
                }
                if (_zoneMinTwoParts.Any())
                {
                    parts.AddRange(_zoneMinTwoParts);
                }
                if (_zoneMinOneParts.Any())
                {
                    parts.AddRange(_zoneMinOneParts);
                }
                if (_zoneZeroParts.Any())
                {
                    parts.AddRange(_zoneZeroParts);
                }
                if (_zoneOneParts.Any())
                {
                    parts.AddRange(_zoneOneParts);
                }
                if (_zoneTwoParts.Any())
                {
                    parts.AddRange(_zoneTwoParts);
                }
                if (_zoneThreeParts.Any())
                {
                    parts.AddRange(_zoneThreeParts);
                }
                if (_zoneSixParts.Any())
                {
                    parts.AddRange(_zoneSixParts);
                }
                if (_zoneNoneParts.Any())
                {
                    parts.AddRange(_zoneNoneParts);
                }
                if (_randomParts.Any())
                {
                    parts.AddRange(_randomParts);
                }
            }
            catch (Exception e)
            {
                e.LogError("Error in GetAllPartsForCutting in PartTracker", e);
            }
            // Parts with a null or empty Name are dropped from the result.
            var resultParts = parts.Where(s => !string.IsNullOrEmpty(s.Name)).ToList();
            return resultParts;
        }

        public static List<Part> GetZoneZeroParts()
        {
            return _zoneZeroParts;
        }

        public static void AddRandomPart(Part randomTeklaPart)
        {
            try
            {
                _randomParts.Add(randomTeklaPart);
            }
            catch (Exception e)
            {
                e.LogError("Error in AddRandomPart in PartTracker", e);
            }
        }

        /// <summary>
        /// Returns the first random part whose RANDOM_GUID user attribute equals guid, or null when
        /// none matches. The random list must exist, so Clear has to have run.
        /// </summary>
        public static Part GetRandomPartWithGuid(string guid)
        {
            var part = _randomParts.FirstOrDefault(s =>
                s.GetUserAttributeProperty<string>("RANDOM_GUID").Equals(guid));
            return part;
        }

        /// <summary>
        /// Creates the list on first use; the public setter also lets callers replace it.
        /// </summary>
        public static void AddStanchion(Beam beam)
        {
            try
            {
                if (_stanchionParts == null)
                {
                    _stanchionParts = new List<Beam>();
                }
                _stanchionParts.Add(beam);
            }
            catch (Exception e)
            {
                e.LogError("Error in AddStanchion in PartTracker", e);
            }
        }

        /// <summary>
        /// Returns the live list, which is null before Clear or AddStanchion has run.
        /// </summary>
        public static List<Beam> GetStanchions()
        {
            try
            {
                return _stanchionParts;
            }
            catch (Exception e)
            {
                e.LogError("Error in GetStanchions in PartTracker", e);
            }
            return new List<Beam>();
        }

        /// <summary>
        /// Stored apart from _bottomPart and, like it, kept across Clear.
        /// </summary>
        public static void SetBottomSplitPart(Beam secondBottom)
        {
            _secondBottomPart = secondBottom;
        }
        public static Beam GetSecondBottomPart()
        {
            return _secondBottomPart;
        }

        /// <summary>
        /// Tags each bottom track with TQ_MAIN_TRACK set to TRUE_ plus its position in the list.
        /// For example, the third distinct beam added gets TRUE_2. IndexOf finds the first match,
        /// so a beam added twice gets its first position both times.
        /// </summary>
        public static void AddBottomParts(Beam teklaBottom)
        {
            try
            {
                if (_bottomTracks == null)
                {
                    _bottomTracks = new List<Part>();
                }
                _bottomTracks.Add(teklaBottom);
                var index = _bottomTracks.IndexOf(teklaBottom);
                teklaBottom.SetUserProperty("TQ_MAIN_TRACK", $"TRUE_{index}");
            }
            catch (Exception e)
            {
                e.LogError("Error in AddBottomParts in PartTracker", e);
            }
        }
        public static List<Part> GetBottomTracks()
        {
            return _bottomTracks;
        }

        /// <summary>
        /// Top tracks, filled by AddTopParts and reset by Clear with the other lists.
        /// </summary>
        private static List<Part> _topTracks;
        /// <summary>
        /// Every top track gets TQ_DIM_NAME set to TOP_TRACK; unlike bottom tracks, they carry no
        /// position.
        /// </summary>
        public static void AddTopParts(Beam teklaTop)
        {
            try
            {
                if (_topTracks == null)
                {
                    _topTracks = new List<Part>();
                }
                _topTracks.Add(teklaTop);
                teklaTop.SetUserProperty("TQ_DIM_NAME", "TOP_TRACK");
            }
            catch (Exception e)
            {
                e.LogError("Error in AddBottomParts in PartTracker", e);
            }
        }

        public static List<Part> GetTopTracks()
        {
            return _topTracks;
        }

        /// <summary>
        /// Only the bottom list is replaced, so numbering in AddBottomParts restarts at TRUE_0
        /// while every other list stays as it is.
        /// </summary>
        public static void ResetBottomTracks()
        {
            _bottomTracks = new List<Part>();
        }

        /// <summary>
        /// Returns the live list for a zone, which may be null if it was never created. Zone.None,
        /// Zone.MainPart and any other value give a new empty list, so adding to that result
        /// changes nothing here. Zone.None does not return _zoneNoneParts.
        /// </summary>
        public static List<Part> GetPartsByZone(Zone plateZone)
        {
            switch (plateZone)
            {
                case Zone.None:
                    break;
                case Zone.MainPart:
                    break;
                case Zone.MinThree:
                    return _zoneMinThreeParts;
                case Zone.MinTwo:
                    return _zoneMinTwoParts;
                case Zone.MinOne:
                    return _zoneMinOneParts;
                case Zone.Zero:
                    return _zoneZeroParts;
                case Zone.One:
                    return _zoneOneParts;
                case Zone.Two:
                    return _zoneTwoParts;
                case Zone.Three:
                    return _zoneThreeParts;
                case Zone.Six:
                    return _zoneSixParts;
                default:
                    return new List<Part>();
            }
            return new List<Part>();
        }
    }
}
