/*
 * Board settings carried by a plate: the board profile, offsets at the start and end, a list of
 * distances with a distance option, and a target distance.
 */
using System.Collections.Generic;
using TimberFrame.PluginCode.Plugin.Creators.PlateObjectCreators.Enums;
using TimberFrame.PluginCode.Plugin.Creators.PlateObjectCreators.PlateBoardCreators.Profiles;
using TimberFrame.PluginCode.PluginSetup;

namespace TimberFrame.PluginCode.Plugin.Creators.PlateObjectCreators.PlateBoardCreators.Models
{
    public class OutsideBoard
    {
        public BoardQ BoardQ { get; set; }
        public double StartOffset { get; set; }
        public double EndOffset { get; set; }
        public List<double> Distances { get; set; }
        public DistanceBoardOption DistanceOption { get; set; }
        public double TargetDistance { get; set; }
        /// <summary>
        /// Each call builds a new board profile and list. The defaults are 200 at the start and the
        /// end, seven distances of 600 and a target of 600; DistanceOption is left at the enum's
        /// zero value.
        /// </summary>
        public static OutsideBoard GetDefault()
        {
            return new OutsideBoard()
            {
                BoardQ = BoardQ.GetDefault(),
                StartOffset = 200,
                EndOffset = 200,
                Distances = new List<double>() 
                {
                    600,
                    600,
                    600,
                    600,
                    600,
                    600,
                    600,
                },
                TargetDistance = 600,
            };
        }
        
    }
}
