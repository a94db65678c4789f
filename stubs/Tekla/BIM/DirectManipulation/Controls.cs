// Stand-in for the direct-manipulation API of the Tekla Structures host (Tekla.BIM.DirectManipulation):
// see README. Controls: groups of tool controls a feature shows; the user's input to a value box is
// fed by the caller through ChangeValue.
using System;
using System.Collections.Generic;

namespace Tekla.BIM.DirectManipulation.Services.Controls
{
    public enum ControlsGroupType
    {
        DrawingModeTool
    }

    public enum ValueControlType
    {
        Numeric
    }

    public interface IControlsGroup
    {
        ControlsGroupType Type { get; set; }

        int Count { get; }

        void Add(ControlBase control);

        void Insert(int index, ControlBase control);

        void RemoveAt(int index);

        void Show();

        void Hide();
    }

    /// <summary>Opens the control groups of one connection.</summary>
    public class ControlManager
    {
        private readonly List<ControlsGroup> _groups = new List<ControlsGroup>();

        public IReadOnlyList<ControlsGroup> Groups => _groups;

        public IControlsGroup OpenContext()
        {
            var group = new ControlsGroup();
            _groups.Add(group);
            return group;
        }

        /// <summary>Removes every group.</summary>
        public void Clear() => _groups.Clear();
    }

    public class ControlsGroup : IControlsGroup
    {
        private readonly List<ControlBase> _controls = new List<ControlBase>();

        public ControlsGroupType Type { get; set; }

        public IReadOnlyList<ControlBase> Controls => _controls;

        public int Count => _controls.Count;

        public void Add(ControlBase control) => _controls.Add(control);

        public void Insert(int index, ControlBase control) => _controls.Insert(index, control);

        public void RemoveAt(int index) => _controls.RemoveAt(index);

        public void Show()
        {
        }

        public void Hide()
        {
        }
    }

    public abstract class ControlBase
    {
        public event Action<ControlBase> StateChanged;

        protected void OnStateChanged() => StateChanged?.Invoke(this);
    }

    public class ValueBoxControl : ControlBase
    {
        public ValueBoxControl(double value, ValueControlType type)
        {
            Value = value;
        }

        public double Value { get; private set; }

        /// <summary>The user enters a value.</summary>
        public void ChangeValue(double value)
        {
            Value = value;
            OnStateChanged();
        }
    }
}
