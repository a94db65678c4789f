namespace System.Windows.Interactivity { internal class _Placeholder {} }
