/*
 * Writes a view model onto a Tekla component as JSON under the dynamic string property VIEW_MODEL.
 */
using Newtonsoft.Json;
using TimberFrame.Framework.BaseFramework.Interfaces;
using Tekla.Structures.Model;

namespace TimberFrame.Framework.BaseFramework.Senders;

public class ViewModelSender
{
    private readonly BaseComponent _component;
    private readonly IBritemexViewModel _britemexViewModel;

    public ViewModelSender(BaseComponent component, IBritemexViewModel britemexViewModel)
    {
        _component = component;
        _britemexViewModel = britemexViewModel;
    }

    public void SendViewModel()
    {
        SetViewModel();
    }


    private void SetViewModel()
    {
        // Default Newtonsoft settings are used, so the view model's own JSON attributes decide
        // which members are written.
        var serializedInput = JsonConvert.SerializeObject(_britemexViewModel);
        _component.SetDynamicStringProperty("VIEW_MODEL", serializedInput);
    }
}
