/*
 * Provides a dialog field for editing a list of distances through a text box, holding them as a
 * List<double> in a two-way dependency property. Label is localized into LocalizedLabel. When
 * Value is bound, each change passes the binding path to the filter check box and checks it;
 * Attribute is copied to that check box, and AllowFilterCheckBox shows or hides it. Two text box
 * handlers support editing: one selects all text of the sending text box, and Enter pushes the
 * text box's current text to its binding source at once.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Shapes;
using Britemex.Logger.BaseLogger.Extensions;
using TimberFrame.Framework.BaseFramework.Controls.SaveLoadControls;
using TimberFrame.Framework.BaseFramework.Localization;
using TimberFrame.Framework.BaseFramework.StaticHelpers;

namespace TimberFrame.Framework.BaseFramework.Controls.DialogControls
{
    /// <summary>
    /// Interaction logic for DistanceListControl.xaml
    /// </summary>
    public partial class DistanceListControl
    {
        public DistanceListControl()
        {
            InitializeComponent();
        }

        #region Label Property

        public static readonly DependencyProperty LabelProperty = DependencyProperty.Register(
            "Label", typeof(string), typeof(DistanceListControl),
            new FrameworkPropertyMetadata(OnLabelSet)
            {
                BindsTwoWayByDefault = true
            });

        public string Label
        {
            get => (string)GetValue(LabelProperty);
            set => SetValue(LabelProperty, value);
        }

        /// <summary>
        /// Refreshes LocalizedLabel from the localization lookup whenever Label changes.
        /// </summary>
        private static void OnLabelSet(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is DistanceListControl distanceListControl)
            {
                distanceListControl.LocalizedLabel = BritemexLocalization.GetText(distanceListControl.Label);
            }
        }

        public static readonly DependencyProperty LocalizedLabelProperty =
            DependencyProperty.Register("LocalizedLabel", typeof(string),
                typeof(DistanceListControl));

        public string LocalizedLabel
        {
            get => (string)GetValue(LocalizedLabelProperty);
            private set => SetValue(LocalizedLabelProperty, value);
        }

        #endregion

        /// <summary>
        /// Change detection compares the list reference, so adding to or removing from the same
        /// List&lt;double&gt; instance does not run OnPropertySet; only assigning a different list
        /// does.
        /// </summary>
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            "Value", typeof(List<double>), typeof(DistanceListControl),
            new FrameworkPropertyMetadata(OnPropertySet)
            {
                BindsTwoWayByDefault = true
            });

        public List<double> Value
        {
            get => (List<double>)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        private static void OnPropertySet(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is DistanceListControl filter)
            {
                // Only a data-bound Value has a path to report; an unbound Value leaves the check
                // box untouched.
                Binding valueBinding = BindingOperations.GetBinding(filter, ValueProperty);

                if (valueBinding != null)
                {
                    var checkBox = ChildControlHelper<DistanceListControl>.GetBindingProperty(d, ValueProperty);
                    if (checkBox != null)
                    {
                        // Every change of a bound value sets the check box's attribute to the path
                        // text and checks it again, even if the user had unchecked it.
                        checkBox.Attribute = valueBinding.Path.Path;
                        checkBox.IsChecked = true;
                    }
                }
            }
        }
        
        // Using a DependencyProperty as the backing store for Attribute.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty AttributeProperty =
            DependencyProperty.Register("Attribute", typeof(string), typeof(DistanceListControl), new FrameworkPropertyMetadata("", OnMyTextChanged));
        
        public string Attribute
        {
            get => (string)GetValue(AttributeProperty);
            set => SetValue(AttributeProperty, value);
        }

        /// <summary>
        /// Forwards each new attribute text to the filter check box, passing null for a non-string
        /// value; it is not called for the default empty string.
        /// </summary>
        private static void OnMyTextChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
             if (dependencyObject is DistanceListControl distanceListControl)
                 distanceListControl.FilterCheckBox.Attribute = e.NewValue as string;
         }

        /// <summary>
        /// Defaults to true; as the callback runs only on a change, the check box keeps its markup
        /// visibility until the property takes a different value.
        /// </summary>
        public static readonly DependencyProperty AllowFilterCheckBoxProperty = DependencyProperty.Register("AllowFilterCheckBox", typeof(bool), typeof(DistanceListControl),
            new FrameworkPropertyMetadata()
            {
                DefaultValue = true, 
                BindsTwoWayByDefault = true,
                PropertyChangedCallback = OnAllowFilterCheckBoxChanged
            });
        
        public bool AllowFilterCheckBox
        {
            get => (bool)GetValue(AllowFilterCheckBoxProperty);
            set => SetValue(AllowFilterCheckBoxProperty, value);
        }

        private static void OnAllowFilterCheckBoxChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is DistanceListControl filter)
            {
                filter.FilterCheckBox.Visibility = e.NewValue != null && (bool)e.NewValue ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        #region Events
        
        /// <summary>
        /// Selects the whole text of the sending text box so the next keystroke replaces the entire
        /// list text; a sender that is not a TextBox is ignored.
        /// </summary>
        private void OnFocus(object sender, RoutedEventArgs e)
        {
            TextBox textBox = sender as TextBox;

            if (textBox != null)
            {
                textBox.SelectAll();
            }
        }

        private void DistanceListTextBox_OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                // Enter forces the text box's binding to write its current text to the source
                // right away instead of waiting for the binding's normal update trigger; e.Handled
                // is left false, so the key still reaches later handlers.
                if (e.Key == Key.Return)
                {
                    TextBox textBox = sender as TextBox;

                    if (textBox != null)
                    {
                        var bindingExpression = textBox.GetBindingExpression(TextBox.TextProperty);
                        // A text box without a binding on Text has no expression, and the
                        // null-conditional call then does nothing.
                        bindingExpression?.UpdateSource();
                    }
                }
            }
            catch (Exception exc)
            {
                // Errors while pushing the value are logged rather than rethrown, so they do not
                // escape the key handler.
                this.LogError("Error in DistanceListTextBox_OnPreviewKeyDown in DistanceListControl", exc);
            }
        }
        
        #endregion
    }
}
