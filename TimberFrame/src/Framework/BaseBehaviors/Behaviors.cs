/*
 * Lets XAML attach an ICommand to a user control so that the command runs whenever the control
 * receives focus. Setting the FocusCommand attached property hooks or unhooks one static GotFocus
 * handler. That handler recognises five control types, checks CanExecute with the control's Value,
 * then executes with its FilterCheckBox's Attribute. Errors in either step are logged rather than
 * thrown. A separate small class holds a parameter and event arguments together.
 */
#region

using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;
using TimberFrame.Framework.BaseFramework.Controls.DialogControls;
using Britemex.Logger.BaseLogger.Extensions;

#endregion

namespace TimberFrame.Framework.BaseBehaviors;

public class FocusBehavior : Behavior<FrameworkElement>
{
    /// <summary>
    /// Defaults to null; the change callback runs on each new value, which keeps the GotFocus
    /// subscription in step with the property.
    /// </summary>
    public static readonly DependencyProperty FocusCommandProperty =
        DependencyProperty.RegisterAttached(
            "FocusCommand",
            typeof(ICommand),
            typeof(FocusBehavior),
            new PropertyMetadata(null, OnFocusChangedCommandChanged));

    public static ICommand? GetFocusCommand(DependencyObject obj)
    {
        // Returns null when the property was never set, since the registered default is null.
        return (ICommand)obj.GetValue(FocusCommandProperty);
    }

    public static void SetFocusCommand(DependencyObject obj, ICommand? value)
    {
        obj.SetValue(FocusCommandProperty, value);
    }

    /// <summary>
    ///     If the FocusCommand property changes, attach or detach the focus event handler.
    /// </summary>
    private static void OnFocusChangedCommandChanged(
        DependencyObject d,
        DependencyPropertyChangedEventArgs e)
    {
        try
        {
            // Objects that are not UserControls are ignored, so attaching the command to them has
            // no effect.
            if (d is not UserControl box)
            {
                return;
            }

            // Removing before adding means that replacing command A with B leaves exactly one
            // subscription: the old value's branch drops the handler and the new value's branch
            // adds it back once. Setting null only removes it.
            if (e.OldValue is not null)
            {
                box.GotFocus -= TextBox_GotFocus;
            }

            // Subscribe only if a command has been provided.
            if (e.NewValue is not null)
            {
                box.GotFocus += TextBox_GotFocus;
            }
        }
        catch (Exception exception)
        {
            exception.LogError(
                "Error in TextBox_GotFocus in FocusBehavior", exception);
        }
    }

    /// <summary>
    ///     When a control gets focus, invoke the contained ICommand.
    /// </summary>
    private static void TextBox_GotFocus(object sender, RoutedEventArgs e)
    {
        try
        {
            // The five type checks are separate ifs, and a UserControl of any other type gets
            // focus without any command running.
            if (sender is TextBoxControl textBox)
            {
                if (GetFocusCommand(textBox) is { } command && command.CanExecute(textBox.Value))
                {
                    // CanExecute is asked about the control's Value, while Execute receives
                    // FilterCheckBox.Attribute; the same pattern repeats for each control type
                    // below.
                    command.Execute(textBox.FilterCheckBox.Attribute);
                }
            }

            if (sender is DistanceListControl distanceListControl)
            {
                if (GetFocusCommand(distanceListControl) is { } command &&
                    command.CanExecute(distanceListControl.Value))
                {
                    command.Execute(distanceListControl.FilterCheckBox.Attribute);
                }
            }

            if (sender is EnumControl enumControl)
            {
                if (GetFocusCommand(enumControl) is { } command &&
                    command.CanExecute(enumControl.Value))
                {
                    command.Execute(enumControl.FilterCheckBox.Attribute);
                }
            }

            if (sender is MaterialControl materialControl)
            {
                if (GetFocusCommand(materialControl) is { } command && command.CanExecute(materialControl.Value))
                {
                    command.Execute(materialControl.FilterCheckBox.Attribute);
                }
            }

            if (sender is ProfileControl profileControl)
            {
                if (GetFocusCommand(profileControl) is { } command && command.CanExecute(profileControl.Value))
                {
                    command.Execute(profileControl.FilterCheckBox.Attribute);
                }
            }
        }
        catch (Exception exception)
        {
            exception.LogError(
                "Error in TextBox_GotFocus in FocusBehavior", exception);
        }
    }
}

/// <summary>
/// Plain holder pairing a parameter with event arguments; both start as null.
/// </summary>
public class CommandParameters
{
    public object? Parameter { get; set; }

    public object? EventArgs { get; set; }
}
