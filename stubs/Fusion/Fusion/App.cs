// Stand-in for Fusion (the Tekla Structures UI framework): see README.
// The running application and the features it has loaded.
using System.Collections.Generic;

namespace Fusion
{
    public class App
    {
        public static App Current { get; } = new App();

        /// <summary>The loaded features (a Host adds those it loads).</summary>
        public ICollection<Feature> Features { get; } = new List<Feature>();
    }
}
