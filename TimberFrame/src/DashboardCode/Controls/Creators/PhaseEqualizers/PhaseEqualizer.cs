/*
 * Copies each top-level assembly's phase down to its parts and sub-assemblies and renumbers those
 * parts. Create first collects every assembly whose HIERARCHY_LEVEL report property is 0. For each
 * one that has a phase, it sets the main part's start number to phase number times StartNumber. It
 * then copies the phase onto the direct secondaries, renumbering them only when ChangeStartNumber
 * is set, and onto each sub-assembly and that sub-assembly's secondaries. The final prompt counts
 * top-level assemblies found, including those without a phase.
 */
using TimberFrame.DashboardCode.Controls.Creators.PhaseEqualizers.Models;
using System;
using System.Collections;
using System.Collections.Generic;
using Tekla.Structures.Model;
using Tekla.Structures.Model.Operations;
using Britemex.Logger.BaseLogger.Extensions;

namespace TimberFrame.DashboardCode.Controls.Creators.PhaseEqualizers
{
    public class PhaseEqualizer
    {
        /// <summary>
        /// Supplies the StartNumber multiplier and the ChangeStartNumber switch used during
        /// renumbering.
        /// </summary>
        private readonly PhaseEqualizerData _data;

        public PhaseEqualizer(PhaseEqualizerData data)
        {
            _data = data;
        }

        public void Create()
        {
            try
            {
                // Set explicitly because ConstructionObjectRemover switches this static flag off.
                ModelObjectEnumerator.AutoFetch = true;
                Model myModel = new Model();
                ModelObjectEnumerator enumerator = myModel.GetModelObjectSelector()
                    .GetAllObjectsWithType(ModelObject.ModelObjectEnum.ASSEMBLY);

                // Holds only top-level assemblies. Nested ones are reached later through
                // GetSubAssemblies.
                List<Assembly> selectedAssemblies = new List<Assembly>();
                while (enumerator.MoveNext())
                {
                    if (enumerator.Current is Assembly assembly)
                    {
                        int hierarchy = 0;
                        assembly.GetReportProperty("HIERARCHY_LEVEL", ref hierarchy);
                        if (hierarchy == 0)
                        {
                            selectedAssemblies.Add(assembly);
                        }
                    }
                }

                foreach (Assembly assembly in selectedAssemblies)
                {
                    assembly.GetPhase(out Phase phase);

                    if (phase != null)
                    {
                        ModelObject mainPart = assembly.GetMainPart();
                        if (mainPart is Part mp)
                        {
                            // For example, phase 3 with StartNumber 1000 gives start number 3000,
                            // and with the default StartNumber 1 it gives 3. The main part is
                            // renumbered whatever ChangeStartNumber says.
                            mp.PartNumber.StartNumber = phase.PhaseNumber * _data.StartNumber;
                            mp.Modify();
                        }

                        // Errors while handling the direct secondaries are swallowed, so the
                        // sub-assembly step below still runs for this assembly.
                        try
                        {
                            ArrayList secondaries = assembly.GetSecondaries();
                            foreach (object obj in secondaries)
                                if (obj is Part part)
                                {
                                    part.SetPhase(phase);
                                    if (_data.ChangeStartNumber)
                                    {
                                        part.PartNumber.StartNumber = phase.PhaseNumber * _data.StartNumber;
                                        part.Modify();
                                    }
                                }
                        }
                        catch (Exception e)
                        {
                        }

                        // Only one level of sub-assemblies is visited. Their own sub-assemblies
                        // are not reached.
                        try
                        {
                            ArrayList sc = assembly.GetSubAssemblies();
                            foreach (object obj in sc)
                                if (obj is Assembly assemblyLocal)
                                {
                                    assemblyLocal.SetPhase(phase);

                                    ArrayList scPart = assemblyLocal.GetSecondaries();
                                    foreach (object obj2 in scPart)
                                        if (obj2 is Part part)
                                        {
                                            part.SetPhase(phase);
                                            // Parts inside sub-assemblies are renumbered without
                                            // checking ChangeStartNumber.
                                            part.PartNumber.StartNumber = phase.PhaseNumber * _data.StartNumber;
                                            part.Modify();
                                        }
                                }
                        }
                        catch (Exception e)
                        {
                        }
                    }
                }

                Operation.DisplayPrompt($"{selectedAssemblies.Count} bijgewerekt in het model.");
            }
            catch (Exception e)
            {
                this.LogError("Error in Create in PhaseEqualizer", e);
            }
        }
    }
}
