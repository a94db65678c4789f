// Stand-in for Tekla.Structures.Ui.WpfKit (the host's WPF kit), kept in the Fusion stand-in: see README.
// A command a feature adds to the host's command repository (ribbon).
using System;

namespace Tekla.Structures.Ui.WpfKit.Commands
{
    /// <summary>Where the host offers a command: in the model only, or everywhere (drawings too).</summary>
    public enum CommandAvailabilities
    {
        Always,
        Model,
    }

    public class TsCommand
    {
        private Action<object> _execute;

        public string Name { get; private set; }

        public string FullText { get; set; }

        public string ShortText { get; set; }

        public string BigIcon { get; set; }

        public string SmallIcon { get; set; }

        public string ToolTip { get; set; }

        /// <summary>A command of that name that runs the action; the context lets its maker change it later.</summary>
        public static TsCommand Create(string name, CommandAvailabilities availability, Action<object> execute, out TsCommandContext context)
        {
            context = new TsCommandContext();
            return new TsCommand { Name = name, _execute = execute };
        }

        /// <summary>What the host does when the user clicks the command.</summary>
        public void Execute(object parameter) => _execute(parameter);
    }

    /// <summary>What the maker of a command keeps of it.</summary>
    public class TsCommandContext
    {
    }
}
