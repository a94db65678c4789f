// Stand-in for Tekla.Structures.Model.UI and Tekla.Structures.Model.Operations (the Tekla Structures
// host's user interface): see README. Selections and picks are set by the caller (the example host or
// a test); prompts are not shown, macros are looked up in the macro folder and recorded.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Tekla.Structures.Model.UI
{
    public class ModelObjectSelector
    {
        private static List<int> _selected = new List<int>();

        public ModelObjectEnumerator GetSelectedObjects() =>
            new ModelObjectEnumerator(_selected.Where(ModelStore.Objects.ContainsKey).Select(ModelStore.Read).ToList());

        public bool Select(ArrayList objects)
        {
            _selected = objects.Cast<ModelObject>().Select(o => o.Identifier.ID).ToList();
            return true;
        }
    }

    /// <summary>Picks of the user: the caller queues them in <see cref="Picks"/> before they are asked for.</summary>
    public class Picker
    {
        public enum PickPointEnum
        {
            PICK_TWO_POINTS,
            PICK_POLYGON
        }

        public static Queue<ArrayList> Picks { get; } = new Queue<ArrayList>();

        public ArrayList PickPoints(PickPointEnum type, string prompt)
        {
            if (Picks.Count == 0)
            {
                throw new ApplicationException("User interrupt: " + prompt);
            }

            return Picks.Dequeue();
        }
    }
}

namespace Tekla.Structures.Model.Operations
{
    public static class Operation
    {
        /// <summary>The full paths of the macros that were run.</summary>
        public static List<string> Macros { get; } = new List<string>();

        public static void DisplayPrompt(string message)
        {
        }

        /// <summary>
        /// Runs a macro file: its name is taken from the macro folder's "modeling" folder ("drawings"
        /// while a drawing is open); the macro folder is the first of XS_MACRO_DIRECTORY. False when
        /// there is no such file. The script itself is not run here.
        /// </summary>
        public static bool RunMacro(string fileName)
        {
            var directories = string.Empty;
            TeklaStructuresSettings.GetAdvancedOption("XS_MACRO_DIRECTORY", ref directories);
            var folder = new Drawing.DrawingHandler().GetActiveDrawing() != null ? "drawings" : "modeling";
            var path = Path.GetFullPath(Path.Combine(directories.Split(';')[0], folder, fileName.Replace('\\', Path.DirectorySeparatorChar)));
            if (!File.Exists(path))
            {
                return false;
            }

            Macros.Add(path);
            return true;
        }

        /// <summary>A macro runs to its end inside RunMacro, so none is ever running in between.</summary>
        public static bool IsMacroRunning() => false;
    }
}
