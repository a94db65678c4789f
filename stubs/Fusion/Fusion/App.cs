// Stand-in for Fusion (the Tekla Structures UI framework): see README.
// The running application and its features; the host (the example or a test) adds the features.
using System.Collections.Generic;

namespace Fusion
{
    public class App
    {
        public static App Current { get; } = new App();

        public List<Feature> Features { get; } = new List<Feature>();
    }

    /// <summary>A feature of the application; Host is set once the host has loaded it.</summary>
    public class Feature
    {
        public IHost Host { get; set; }
    }
}
