using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Britemex.Logger.BaseLogger.Extensions;
using TimberDimensions.Framework.BaseFramework.Controls.SaveLoadControls;
using TimberDimensions.Framework.BaseFramework.Localization;
using TimberDimensions.Framework.BaseFramework.StaticHelpers;

namespace TimberDimensions.Framework.BaseFramework.Controls.DialogControls
{
    public partial class ToggleButton
    {
        #region events

        /// <summary>
        /// Raised for both the checked and the unchecked transition of the inner toggle, so
        /// handlers must read the new state themselves rather than infer it from the event.
        /// </summary>
        public event System.EventHandler CheckChanged;

        #endregion

        #region constructors

        /// <summary>
        /// The XAML must be loaded before any property callback touches FilterCheckBox, which only
        /// exists after InitializeComponent.
        /// </summary>
        public ToggleButton()
        {
            InitializeComponent();
        }

        #endregion

        #region Label

        /// <summary>
        /// Identified the Label dependency property.
        /// </summary>
        /// <returns>
        /// The identifier for the Label dependency property.
        /// </returns>                        
        public static readonly DependencyProperty LabelProperty =
                            DependencyProperty.Register("Label",
                            typeof(System.String), typeof(ToggleButton), new FrameworkPropertyMetadata(
                                OnLabelSet
                            )
                            {
                                BindsTwoWayByDefault = true
                            });

        /// <summary>
        /// Gets or sets the Label. This is a dependency property.
        /// </summary>
        /// <value>
        /// The Label.
        /// </value>
        public string Label
        {
            get => (string)GetValue(LabelProperty);
            set => SetValue(LabelProperty, value);
        }

        /// <summary>
        /// Called when [Label is set].
        /// </summary>
        /// <param name="d">The DependencyObject.</param>
        /// <param name="e">The <see cref="DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
        private static void OnLabelSet(
            DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            // The localized text is recomputed only when Label changes, so a language switch after
            // the label is set leaves LocalizedLabel on the old text.
            if (d is ToggleButton control)
                control.LocalizedLabel = BritemexLocalization.GetText(control.Label);
        }

        #endregion

        #region LocalizedLabel

        /// <summary>
        /// Identified the LocalizedLabel dependency property.
        /// </summary>
        /// <returns>
        /// The identifier for the LocalizedLabel dependency property.
        /// </returns>
        public static readonly DependencyProperty LocalizedLabelProperty =
                            DependencyProperty.Register("LocalizedLabel",
                            typeof(System.String), typeof(ToggleButton));

        /// <summary>
        /// Gets or sets the LocalizedLabel. This is a dependency property.
        /// </summary>
        /// <value>
        /// The LocalizedLabel.
        /// </value>
        public string LocalizedLabel
        {
            get => (string)GetValue(LocalizedLabelProperty);
            private set => SetValue(LocalizedLabelProperty, value);
        }

        #endregion

        #region Value

        /// <summary>
        /// Identified the Value dependency property.
        /// </summary>
        /// <returns>
        /// The identifier for the Value dependency property.
        /// </returns>                        
        public static readonly DependencyProperty ValueProperty =
                            DependencyProperty.Register("Value",
                            typeof(System.Boolean), typeof(ToggleButton), new FrameworkPropertyMetadata(
                                OnPropertySet)
                            {
                                BindsTwoWayByDefault = true, 
                                DefaultValue = true
                            });

        /// <summary>
        /// Gets or sets the Value. This is a dependency property.
        /// </summary>
        /// <value>
        /// The Value.
        /// </value>
        public bool Value
        {
            get => (bool)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        /// <summary>
        /// Called when [Property is set].
        /// </summary>
        /// <param name="d">The DependencyObject.</param>
        /// <param name="e">The <see cref="DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
        private static void OnPropertySet(
            DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            // Only a bound Value is tracked; a plain assigned value leaves the filter checkbox
            // untouched.
            if (d is not ToggleButton control) return;
            var binding = BindingOperations.GetBinding(control, ValueProperty);
            if (binding is null) return;

            // The binding path becomes the filter checkbox attribute name and the box is forced
            // on, so every change of a bound Value re-checks the filter.
            var childControl = ChildControlHelper<ToggleButton>.GetBindingProperty(d, ValueProperty);
            if (childControl is not null)
            {
                // For a binding such as {Binding ShowWidth}, the attribute becomes "ShowWidth",
                // with no source object or converter involved.
                childControl.Attribute = binding.Path.Path;
                childControl.IsChecked = new bool?(true);
            }
        }

        #endregion

        #region Attribute

        /// <summary>
        /// Identified the Attribute dependency property.
        /// </summary>
        /// <returns>
        /// The identifier for the Attribute dependency property.
        /// </returns>                        
        public static readonly DependencyProperty AttributeProperty =
            DependencyProperty.Register("Attribute",
                typeof(System.String),
                typeof(ToggleButton),
                new FrameworkPropertyMetadata("",
                    new PropertyChangedCallback(OnMyTextChanged)));

        /// <summary>
        /// Gets or sets the Attribute. This is a dependency property.
        /// </summary>
        /// <value>
        /// The Attribute.
        /// </value>
        public string Attribute
        {
            get => (string)GetValue(AttributeProperty);
            set => SetValue(AttributeProperty, value);
        }
        /// <summary>
        /// Mirrors Attribute onto the filter checkbox so both name the same stored setting; a
        /// non-string value arrives as null.
        /// </summary>
        private static void OnMyTextChanged(DependencyObject dependencyObject,
            DependencyPropertyChangedEventArgs e)
        {
            if (dependencyObject is ToggleButton control)
                control.FilterCheckBox.Attribute = e.NewValue as string;
        }

        #endregion

        #region AllowFilterCheckBox

        /// <summary>
        /// Identified the AllowFilterCheckBox dependency property.
        /// </summary>
        /// <returns>
        /// The identifier for the AllowFilterCheckBox dependency property.
        /// </returns>                        
        public static readonly DependencyProperty AllowFilterCheckBoxProperty =
            DependencyProperty.Register("AllowFilterCheckBox",
                typeof(bool), typeof(ToggleButton), new FrameworkPropertyMetadata
                {
                    DefaultValue = true,
                    BindsTwoWayByDefault = true,
                    PropertyChangedCallback = OnAllowFilterCheckBoxChanged
                });

        /// <summary>
        /// Gets or sets a value indicating whether [allow filter check box].
        /// </summary>
        /// <value>
        /// <c>true</c> if [allow filter check box]; otherwise, <c>false</c>.
        /// </value>
        public bool AllowFilterCheckBox
        {
            get => (bool)GetValue(AllowFilterCheckBoxProperty);
            set => SetValue(AllowFilterCheckBoxProperty, value);
        }

        /// <summary>
        /// Called when [allow filter check box changed].
        /// </summary>
        /// <param name="d">The DependencyObject.</param>
        /// <param name="e">The <see cref="DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
        private static void OnAllowFilterCheckBoxChanged(
            DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            // Defaults to true, so the checkbox shows unless a caller opts out; a null new value
            // hides it.
            if (d is ToggleButton control)
                control.FilterCheckBox.Visibility = e.NewValue is not null && ((bool)e.NewValue)
                    ? Visibility.Visible : Visibility.Collapsed;
        }

        #endregion

        #region events
        /// <summary>
        /// Handler exceptions are logged rather than rethrown so a faulty subscriber cannot break
        /// the dialog.
        /// </summary>
        private void ToggleButton_OnChecked(object sender, RoutedEventArgs e)
        {
            try
            {
                CheckChanged?.Invoke(sender, e);
            }
            catch (System.Exception exception)
            {
                this.LogError("Error in ToggleButton_OnChecked in ToggleButton", exception);
            }
        }

        /// <summary>
        /// Same guarding as the checked handler; both forward the inner toggle as sender.
        /// </summary>
        private void ToggleButton_OnUnchecked(object sender, RoutedEventArgs e)
        {
            try
            {
                CheckChanged?.Invoke(sender, e);
            }
            catch (System.Exception exception)
            {
                this.LogError("Error in ToggleButton_OnUnchecked in ToggleButton", exception);
            }
        }
        #endregion
    }
}
