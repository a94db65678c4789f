namespace Fusion { public partial class App { } public partial class Feature { } }
