// Stand-in for Fusion (the Tekla Structures UI framework): see README.
// The running application and the features it has loaded.
using System;
using System.Collections.Generic;
using System.IO;

namespace Fusion
{
    public class App
    {
        public static App Current { get; } = new App();

        /// <summary>The loaded features (a Host adds those it loads).</summary>
        public ICollection<Feature> Features { get; } = new List<Feature>();

        /// <summary>The application's data folder: $FUSION_DATA_FOLDER, else Fusion under the user's application data.</summary>
        public static string DataFolder => Environment.GetEnvironmentVariable("FUSION_DATA_FOLDER")
            ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Fusion");

        /// <summary>The application's settings file, in its data folder.</summary>
        public static string SettingsPath => Path.Combine(DataFolder, "settings.json");
    }
}
