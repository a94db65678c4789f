// Stand-in for Tekla.Structures.Model.UI and Tekla.Structures.Model.Operations (the Tekla Structures
// host's user interface): see README. Selections and picks are set by the caller (the example host or
// a test); prompts and macros are recorded.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Tekla.Structures.Geometry3d;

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
            PICK_ONE_POINT,
            PICK_TWO_POINTS,
            PICK_POLYGON,
            PICK_LINE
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
        /// <summary>What was shown in the status bar, last first.</summary>
        public static List<string> Prompts { get; } = new List<string>();

        /// <summary>The macros that were run.</summary>
        public static List<string> Macros { get; } = new List<string>();

        public static void DisplayPrompt(string message) => Prompts.Insert(0, message);

        public static bool RunMacro(string fileName)
        {
            Macros.Add(fileName);
            return true;
        }
    }
}
