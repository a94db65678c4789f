#region

using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interactivity;
using Britemex.Logger.BaseLogger.Extensions;

#endregion

namespace TimberFrame.Framework.BaseBehaviors;

/// <summary>
///     Hands an event of a view, with its arguments, to a command of the view model. The attached
///     property named like the event holds the command: a grid's or combo box's SelectionChanged (set on a
///     panel, it serves every grid inside it), KeyDown, PreviewKeyDown, and the save/load panels'
///     SourceChanged, PreviewSaveClicked and PreviewLoadClicked.
/// </summary>
public class EventCommandBehavior : Behavior<FrameworkElement>
{
    public static readonly DependencyProperty SelectionChangedProperty = Register("SelectionChanged");
    public static readonly DependencyProperty KeyDownProperty = Register("KeyDown");
    public static readonly DependencyProperty PreviewKeyDownProperty = Register("PreviewKeyDown");
    public static readonly DependencyProperty SourceChangedProperty = Register("SourceChanged");
    public static readonly DependencyProperty PreviewSaveClickedProperty = Register("PreviewSaveClicked");
    public static readonly DependencyProperty PreviewLoadClickedProperty = Register("PreviewLoadClicked");

    /// <summary>
    ///     The events already hooked on an element, so each is hooked once whatever commands it gets.
    /// </summary>
    private static readonly DependencyProperty HookedProperty =
        DependencyProperty.RegisterAttached("Hooked", typeof(List<string>), typeof(EventCommandBehavior));

    public static ICommand? GetSelectionChanged(DependencyObject obj) => (ICommand)obj.GetValue(SelectionChangedProperty);
    public static void SetSelectionChanged(DependencyObject obj, ICommand? value) => obj.SetValue(SelectionChangedProperty, value);
    public static ICommand? GetKeyDown(DependencyObject obj) => (ICommand)obj.GetValue(KeyDownProperty);
    public static void SetKeyDown(DependencyObject obj, ICommand? value) => obj.SetValue(KeyDownProperty, value);
    public static ICommand? GetPreviewKeyDown(DependencyObject obj) => (ICommand)obj.GetValue(PreviewKeyDownProperty);
    public static void SetPreviewKeyDown(DependencyObject obj, ICommand? value) => obj.SetValue(PreviewKeyDownProperty, value);
    public static ICommand? GetSourceChanged(DependencyObject obj) => (ICommand)obj.GetValue(SourceChangedProperty);
    public static void SetSourceChanged(DependencyObject obj, ICommand? value) => obj.SetValue(SourceChangedProperty, value);
    public static ICommand? GetPreviewSaveClicked(DependencyObject obj) => (ICommand)obj.GetValue(PreviewSaveClickedProperty);
    public static void SetPreviewSaveClicked(DependencyObject obj, ICommand? value) => obj.SetValue(PreviewSaveClickedProperty, value);
    public static ICommand? GetPreviewLoadClicked(DependencyObject obj) => (ICommand)obj.GetValue(PreviewLoadClickedProperty);
    public static void SetPreviewLoadClicked(DependencyObject obj, ICommand? value) => obj.SetValue(PreviewLoadClickedProperty, value);

    private static DependencyProperty Register(string eventName)
    {
        return DependencyProperty.RegisterAttached(
            eventName,
            typeof(ICommand),
            typeof(EventCommandBehavior),
            new PropertyMetadata(null, OnCommandChanged));
    }

    /// <summary>
    ///     When the first command arrives, hook the event of the property's name. The hook runs the
    ///     command the property holds when the event comes, so a later command needs no new hook and
    ///     a null one runs nothing.
    /// </summary>
    private static void OnCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        try
        {
            var hooked = (List<string>?)d.GetValue(HookedProperty) ?? new List<string>();
            if (e.NewValue is null || hooked.Contains(e.Property.Name))
            {
                return;
            }

            var command = new EventCommand(d, e.Property);
            var run = typeof(EventCommand).GetMethod(nameof(EventCommand.Run));

            // SelectionChanged is routed: hooked as such, an element that is no selector (a panel
            // holding grids) also gets it from the grids inside it.
            if (e.Property == SelectionChangedProperty && d is UIElement element)
            {
                element.AddHandler(
                    Selector.SelectionChangedEvent,
                    Delegate.CreateDelegate(Selector.SelectionChangedEvent.HandlerType, command, run));
            }
            else if (d.GetType().GetEvent(e.Property.Name) is { } eventInfo)
            {
                eventInfo.AddEventHandler(d, Delegate.CreateDelegate(eventInfo.EventHandlerType, command, run));
            }
            else
            {
                d.LogError($"Error in OnCommandChanged in EventCommandBehavior: {d.GetType().Name} has no event {e.Property.Name}");
                return;
            }

            hooked.Add(e.Property.Name);
            d.SetValue(HookedProperty, hooked);
        }
        catch (Exception exception)
        {
            // Errors are logged and not rethrown, so a bad binding cannot break the property change.
            exception.LogError("Error in OnCommandChanged in EventCommandBehavior", exception);
        }
    }

    /// <summary>
    ///     The hook of one event on one element.
    /// </summary>
    private class EventCommand
    {
        private readonly DependencyObject _element;
        private readonly DependencyProperty _property;

        public EventCommand(DependencyObject element, DependencyProperty property)
        {
            _element = element;
            _property = property;
        }

        /// <summary>
        ///     Runs the element's command with the event's arguments (SelectionChangedEventArgs,
        ///     KeyEventArgs, SubSaveLoadPanelControlEventArgs, ...), which the handlers read.
        /// </summary>
        public void Run(object sender, EventArgs args)
        {
            try
            {
                if (_element.GetValue(_property) is ICommand command && command.CanExecute(args))
                {
                    command.Execute(args);
                }
            }
            catch (Exception exception)
            {
                exception.LogError("Error in Run in EventCommandBehavior", exception);
            }
        }
    }
}
