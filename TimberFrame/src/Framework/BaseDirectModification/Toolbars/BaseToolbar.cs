/*
 * Base for feature toolbars. Construction clears the connection's control manager and opens a new
 * controls group. Subclasses fill that group through AddControl or edit it through GetControls,
 * and Show and Hide display or hide it as a whole.
 */
using Tekla.BIM.DirectManipulation.Features;
using Tekla.BIM.DirectManipulation.Services.Controls;

namespace TimberFrame.Framework.BaseDirectModification.Toolbars;

public abstract class BaseToolbar
{
    private readonly IControlsGroup _controls;
    
    protected BaseToolbar(FeatureActivationEventArgs eventArgs)
    {
        // Clearing comes before OpenContext so controls from an earlier toolbar do not stay next
        // to the new group.
        eventArgs.Connection.ControlManager.Clear();
        _controls = eventArgs.Connection.ControlManager.OpenContext();
    }
    protected void AddControl(ControlBase control)
    {
        _controls.Add(control);
    }
    protected void AddControl(ControlBase control, int index)
    {
        _controls.Insert(index, control);
    }

    public void Show()
    {
        _controls.Show();
    }

    public void Hide()
    {
        _controls.Hide();
    }

    protected IControlsGroup GetControls() => _controls;

    protected void RemoveControl(int index)
    {
        // An index at or past Count is skipped without error.
        if (index < _controls.Count)
        {
            _controls.RemoveAt(index);
        }
    }
}
