/*
 * Provides the window and view model for making detail drawings from beams selected in the model.
 * The constructor loads the default setting, reads the current selection into SelectedDetails, and
 * lists the names of the available drawing (.gd) and view (.vi) attribute files. CreateDrawing
 * passes the setting and the loaded details to DrawingCreator. The order matters: LoadDetails
 * returns early while Setting is null, and GetSelectedObjects reads the attribute names from the
 * setting. SourceChanged swaps in a setting loaded from the save and load panel.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Fusion;
using Britemex.Logger.BaseLogger.Extensions;
using TimberFrame.DashboardCode.Windows.DrawingDetailWindows;
using TimberFrame.Framework.BaseExtensions;
using TimberFrame.Framework.BaseFramework.Controls.PanelControls;

namespace TimberFrame.DashboardCode.Windows.DrawingDetailWindows
{
    public partial class DrawingDetailWindow : Window
    {
        /// <summary>
        /// The code-behind only builds the XAML; all behaviour lives in the view model.
        /// </summary>
        public DrawingDetailWindow()
        {
           InitializeComponent();
        }
    }

    public class DrawingDetailWindowViewModel : WindowViewModel
    {
        private Models.DrawingDetailSetting _setting;
        public  Models.DrawingDetailSetting Setting
        {
            get { return _setting; }
            set { SetValue(ref _setting, value); }
        }
        private ObservableCollection<Creators.DrawingCreators.Models.DrawingData> _selectedDetails;
        public  ObservableCollection<Creators.DrawingCreators.Models.DrawingData> SelectedDetails
        {
            get { return _selectedDetails; }
            set { SetValue(ref _selectedDetails, value); }
        }

        private ObservableCollection<string> _generalViewSettings;
        public ObservableCollection<string> GeneralViewSettings
        {
            get { return _generalViewSettings; }
            set { SetValue(ref _generalViewSettings, value); }
        }

        private ObservableCollection<string> _detailViewSettings;
        public ObservableCollection<string> DetailViewSettings
        {
            get { return _detailViewSettings; }
            set { SetValue(ref _detailViewSettings, value); }
        }



        /* Constructors */
        public DrawingDetailWindowViewModel()
        {
            // Has to run before LoadDetails, which otherwise returns without reading the
            // selection.
            Setting = Models.DrawingDetailSetting.GetDefault();
            LoadDetails();
            GeneralViewSettings = GetGeneralDrawingSettings();
            DetailViewSettings = GetGeneralDrawingViewSettings();
        }

        [CommandHandler]
        public void SourceChanged(object obj)
        {
            try
            {
                // Arguments of any other type, or events carrying another object, are ignored and
                // leave Setting unchanged.
                if(obj is SubSaveLoadPanelControlEventArgs e)
                {
                    if (e.Object is Models.DrawingDetailSetting setting)
                    {
                        // Clearing first means the final assignment always comes from null, so it
                        // differs from the previous value.
                        Setting = null;
                        Setting = setting;
                    } 
                }
            }
            catch (Exception e)
            {
                this.LogError("Error in SourceChanged in DrawingDetailWindowViewModel", e);
            }
        }

        [CommandHandler]
        public void PreviewSaveClicked()
        {
            try
            {
                
            }
            catch (Exception e)
            {
                this.LogError("Error in PreviewSaveClicked in DrawingDetailWindowViewModel", e);
            }
        }


        private ObservableCollection<string> GetGeneralDrawingSettings()
        {
            try
            {
                // Names are returned without their extension; if the lookup fails an empty list is
                // returned, so the picker stays empty instead of the constructor throwing.
                ObservableCollection<string> files = Tekla.Structures.Dialog.UIControls.EnvironmentFiles.GetAttributeFiles(".gd").ToObservableCollection();
                files = files.Select(f => Path.GetFileNameWithoutExtension(f)).ToList().ToObservableCollection();
                return new ObservableCollection<string>(files);
            }
            catch (Exception e)
            {
                this.LogError("Error in GetGeneralDrawingSettings in DrawingDashboardControlViewModel", e);
                return new ObservableCollection<string>();
            }
        }

        private ObservableCollection<string> GetGeneralDrawingViewSettings()
        {
            try
            {
                // Same as GetGeneralDrawingSettings, but for view attribute files.
                ObservableCollection<string> files = Tekla.Structures.Dialog.UIControls.EnvironmentFiles.GetAttributeFiles(".vi").ToObservableCollection();
                files = files.Select(f => Path.GetFileNameWithoutExtension(f)).ToList().ToObservableCollection();
                return new ObservableCollection<string>(files);
            }
            catch (Exception e)
            {
                this.LogError("Error in GetGeneralDrawingViewSettings in DrawingDashboardControlViewModel", e);
                return new ObservableCollection<string>();
            }
        }

        [CommandHandler]
        public void CreateDrawing()
        {
            try
            {
                // A missing setting or detail list ends the command silently, while an empty
                // selection shows a message window asking the user to select detail blocks.
                if(Setting == null)
                {
                    return;
                }
                if(SelectedDetails== null)
                {
                    return;
                }
                if (!SelectedDetails.Any())
                {
                    this.LogMessageWindow(new Britemex.Logger.Windows.MessageWindows.Models.MessageWindowInput()
                    {
                        Title = "Geen details geselecteerd",
                        Message = "Er zijn geen detail blokjes geselecteerd in het model. Maak een selectie. "
                    });
                    return;
                }
                // Uses the details from the last LoadDetails call, not a new read of the model
                // selection.
                var creator = new Creators.DrawingCreators.DrawingCreator(Setting, SelectedDetails);
                creator.Create();
            }
            catch(Exception e)
            {
                this.LogError("Error in CreateDrawing in DrawingDetailWindowViewModel", e);
            }
        }
    
        [CommandHandler]
        public void LoadDetails()
        {
            try
            {
                if(Setting == null)
                {
                    return;
                }
              SelectedDetails = new ObservableCollection<Creators.DrawingCreators.Models.DrawingData>(
                  GetSelectedObjects());
              
            }
            catch (Exception e)
            {
                this.LogError("Error in LoadDetails in DrawingDetailWindowViewModel", e);
            }
        }

        private List<Creators.DrawingCreators.Models.DrawingData> GetSelectedObjects()
        {
            List<Creators.DrawingCreators.Models.DrawingData> results = new List<Creators.DrawingCreators.Models.DrawingData>();
            try
            {
                // Walks the current model selection and considers only beams; every other object
                // type is skipped.
                var selector = new Tekla.Structures.Model.UI.ModelObjectSelector();
                var enu = selector.GetSelectedObjects();
                while(enu.MoveNext())
                {
                    if(enu.Current is Tekla.Structures.Model.Beam beam)
                    {
                        // The first attribute wins, and the second is read only when the first is
                        // missing or empty. For example, a beam with DET_NUMBER empty and
                        // DET_NUMBER2 set to D12 gives Uda D12, while a beam with both empty is
                        // left out. Null attribute names are replaced before the lookup.
                        var detail = beam.GetUserAttributeProperty<string>(_setting.DetailUda?? "");
                        if(string.IsNullOrEmpty(detail))
                        {
                            detail = beam.GetUserAttributeProperty<string>(_setting.DetailSecondUda ?? "");
                        }
                        if(!string.IsNullOrEmpty(detail))
                        {
                            results.Add(new Creators.DrawingCreators.Models.DrawingData() { Beam = beam, Uda = detail });
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // An exception stops the walk, but the beams collected before it are still
                // returned.
                this.LogError($"Error in GetSelectedObjects in DrawingCreator", e);
            }

            return results;
        }
    }
}
