/*
 * Holds the settings for one slot cut: whether to cut, height, bottom width, top width and plane
 * offset. SlotCreator reads these to shape the cut. GetDefault supplies the values used when none
 * are set, and equality goes by Guid alone.
 */
using System;
using Britemex.Logger.BaseLogger.Extensions;

namespace TimberFrame.PluginCode.Plugin.Creators.SlotCreators.Models
{
    public class Slot
    {
        public Guid Guid { get; set; }
        public bool Create { get; set; }
        public double Height { get; set; }
        public double Width { get; set; }
        public double TopWidth { get; set; }
        public double PlaneOffset { get; set; }

        /// <summary>
        /// Returns a new slot with a fresh Guid and Create set to false, so a default slot produces
        /// no cut until it is switched on.
        /// </summary>
        public static Slot GetDefault()
        {
            return new Slot()
            {
                Guid = Guid.NewGuid(),
                Create = false,
                Height = 15,
                Width = 30,
                TopWidth = 15,
                PlaneOffset = 0
            };
        }

        public override string ToString()
        {
            return "";
        }

        /// <summary>
        /// Two slots are equal only when their Guids match; every other property is ignored, and a
        /// null or non-Slot argument gives false.
        /// </summary>
        public override bool Equals(object obj)
        {
            try
            {
                if (obj is Slot slot)
                {
                    if (Guid.Equals(slot.Guid))
                    {
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                this.LogError("Error in Equals in Slot", ex);
            }

            return false;
        }

        public override int GetHashCode()
        {
            return 0;
        }
    }
}
