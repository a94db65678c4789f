/*
 * Turns a Tekla component's view model into a JObject and builds display tree nodes from it.
 * Create does all the work and must run first; until then GetJObject and GetProperties both return
 * null. The tree nodes hold tokens from the same JObject that GetJObject hands out, so a change
 * made through either one is seen by the other.
 */
using TimberFrame.DashboardCode.SubSettingCreators.Models;
using Tekla.Structures.Model;
using TimberFrame.DashboardCode.SubSettingCreators.TreeViewCreators;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using System.Collections.ObjectModel;
using Britemex.Logger.BaseLogger.Extensions;
using System;
using TimberFrame.Framework.BaseFramework.ExternalDatabase;

namespace TimberFrame.DashboardCode.SubSettingCreators
{
    public class SubSettingCreator
    {
        private readonly Component? _component;
        public ObservableCollection<TreeViewViewModel> _properties { get; set; } = null!;
        private JObject? _jObject;
        private readonly ObservableCollection<SubSettingToken> _selectedTokens;

        public SubSettingCreator(Component? component)
        {
            _component = component;
            _selectedTokens = new ObservableCollection<SubSettingToken>();
        }

        public void Create()
        {
            try
            {
                var viewModel = _component.GetViewModel();
                var jsonSerializerSettings = new JsonSerializer()
                {
                    ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor
                };
                _jObject = JObject.FromObject(viewModel, jsonSerializerSettings);
                var frameTreeCreator = new TreeCreator(_jObject, "General.Frame.TopQ", "Frame");
               var  treeViewViewModel = frameTreeCreator.Create();
                // TreeCreator keeps only name properties, so this Boven tree holds General.Frame's
                // own name property, with its value as a leaf below it.
                var treeCreator = new TreeCreator(_jObject, "General.Frame", "Boven");
                _properties = new ObservableCollection<TreeViewViewModel>
                {
                    treeCreator.Create()
                };
            }
            catch (Exception _exception)
            {
                // On failure the error is logged and the fields keep whatever they held before.
                this.LogError("Error in Create in SubSettingCreator", _exception);
            }
        }

        public ObservableCollection<TreeViewViewModel> GetProperties()
        {
            return _properties;
        }

        public JObject? GetJObject()
        {
            return _jObject;
        }
    }
}
