/*
 * Lets a view attach an ICommand through the FocusCommand attached property and run it when the
 * element gets keyboard focus. Setting the property on a UserControl subscribes one shared static
 * handler to GotFocus, and clearing it unsubscribes. When focus arrives, the handler matches the
 * sender against five control types, reads the command back from the same property, and executes
 * it with that control's filter checkbox attribute. Errors in either step are logged rather than
 * thrown.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;
using Britemex.Logger.BaseLogger.Extensions;
using TimberDimensions.Framework.BaseFramework.Controls.DialogControls;

namespace TimberDimensions.Framework.BaseBehaviors
{
    /// <summary>
    /// Attached Properties
    /// Gets or sets the function to execute when get focus. <see cref="DependencyProperty"/> for OnFocusCommand.
    /// </summary>
    public class FocusBehavior : Behavior<FrameworkElement>
    {
        /// <summary>
        /// Registered with a null default and a change callback, so the GotFocus subscription
        /// follows every assignment of the property without separate setup code.
        /// </summary>
        public static readonly DependencyProperty FocusCommandProperty =
            DependencyProperty.RegisterAttached("FocusCommand", typeof(ICommand), typeof(FocusBehavior),
                new PropertyMetadata(null, OnFocusChangedCommandChanged));

        public static ICommand GetFocusCommand(DependencyObject obj)
        {
            return (ICommand)obj.GetValue(FocusCommandProperty);
        }

        public static void SetFocusCommand(DependencyObject obj, ICommand value)
        {
            obj.SetValue(FocusCommandProperty, value);
            
        }
        /// <summary>
        /// Attaches or removes a command to the Got Focus event.
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        private static void OnFocusChangedCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Only UserControl targets get the handler; on any other element the value is stored
            // but never acts.
            try
            {
                // Execute your command when GotFocus.
                if (d is UserControl control)
                {
                    // Detaching before attaching keeps a single subscription when one command
                    // replaces another: both values are non-null, so the handler is removed and
                    // then added, not added twice.
                    if (e.OldValue != null)
                        control.GotFocus -= TextBox_GotFocus;

                    if (e.NewValue != null)
                        control.GotFocus += TextBox_GotFocus;
                }
            }
            catch (System.Exception exc)
            {
                exc.LogError("Error in TextBox_GotFocus in FocusBehavior", exc);
            }
          
        }
        /// <summary>
        /// Event handler for the got focus event.
        /// Binds the method to the focus command and executes it.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void TextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                // The type checks are separate ifs, not else-if. Each branch repeats the same
                // steps for its control type: get the command stored on that control, ask
                // CanExecute with the control's current Value, then Execute with its
                // FilterCheckBox.Attribute. A control with no command set does nothing.
                if (sender is TextBoxControl textBox)
                {
                    ICommand focusCmd = GetFocusCommand(textBox);

                    if (focusCmd != null && focusCmd.CanExecute(textBox.Value))
                        focusCmd.Execute(textBox.FilterCheckBox.Attribute);
                }
                if (sender is DistanceListControl distanceCombobox)
                {
                    ICommand focusCmd = GetFocusCommand(distanceCombobox);

                    if (focusCmd != null && focusCmd.CanExecute(distanceCombobox.Value))
                        focusCmd.Execute(distanceCombobox.FilterCheckBox.Attribute);
                }
                if (sender is EnumControl enumCombobox)
                {
                    ICommand focusCmd = GetFocusCommand(enumCombobox);

                    if (focusCmd != null && focusCmd.CanExecute(enumCombobox.Value))
                        focusCmd.Execute(enumCombobox.FilterCheckBox.Attribute);
                }
                if (sender is MaterialControl materialCombobox)
                {
                    ICommand focusCmd = GetFocusCommand(materialCombobox);

                    if (focusCmd != null && focusCmd.CanExecute(materialCombobox.Value))
                        focusCmd.Execute(materialCombobox.FilterCheckBox.Attribute);
                }
                if (sender is ProfileControl profileCombobox)
                {
                    ICommand focusCmd = GetFocusCommand(profileCombobox);

                    if (focusCmd != null && focusCmd.CanExecute(profileCombobox.Value))
                        focusCmd.Execute(profileCombobox.FilterCheckBox.Attribute);
                }
            }
            catch (System.Exception exc)
            {
                exc.LogError("Error in TextBox_GotFocus in FocusBehavior", exc);
            }
        }
    }
}
