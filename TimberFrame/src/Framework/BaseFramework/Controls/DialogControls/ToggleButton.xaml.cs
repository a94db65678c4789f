/*
 * WPF user control wrapping a check box with a localized caption and an optional filter check box.
 * Setting Label looks up localized text and stores it in the read-only LocalizedLabel. Attribute
 * is copied to the filter check box, and AllowFilterCheckBox shows or collapses it. When Value
 * changes while bound, the binding path is written into the matching CustomCheckBox and that box
 * is checked. Checked and unchecked events from the markup are forwarded through CheckChanged.
 */
using Britemex.Logger.BaseLogger.Extensions;
using TimberFrame.Framework.BaseFramework.Localization;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using TimberFrame.Framework.BaseFramework.StaticHelpers;
using TimberFrame.Framework.BaseFramework.Controls.SaveLoadControls;

namespace TimberFrame.Framework.BaseFramework.Controls.DialogControls
{
	/// <summary>
	/// Interaction logic for ToggleButton.xaml
	/// </summary>
	public partial class ToggleButton : UserControl
	{
		#region Dependency Properties
		/// <summary>
		/// The name of the field used for localization of the label.
		/// </summary>
		public static readonly DependencyProperty LabelProperty =
			DependencyProperty.Register("Label", typeof(string), typeof(ToggleButton),
				new FrameworkPropertyMetadata(OnLabelSet) { BindsTwoWayByDefault = true });

		/// <summary>
		/// This property has a private setter, so it is set only by OnLabelSet whenever Label
		/// changes.
		/// </summary>
		public static readonly DependencyProperty LocalizedLabelProperty =
			DependencyProperty.Register("LocalizedLabel", typeof(string), typeof(ToggleButton));

		/// <summary>
		/// Value defaults to true and binds two-way unless told otherwise.
		/// </summary>
		public static readonly DependencyProperty ValueProperty =
			DependencyProperty.Register("Value", typeof(bool), typeof(ToggleButton), new FrameworkPropertyMetadata(OnPropertySet) { BindsTwoWayByDefault = true, DefaultValue = true });

		public static readonly DependencyProperty AttributeProperty =
			DependencyProperty.Register("Attribute",
				typeof(string), typeof(ToggleButton),
				new FrameworkPropertyMetadata("", OnMyTextChanged));
		/// <summary>
		/// The default of true keeps the filter check box visible until a caller turns it off.
		/// </summary>
		public static readonly DependencyProperty AllowFilterCheckBoxProperty =
			DependencyProperty.Register("AllowFilterCheckBox", typeof(bool), typeof(ToggleButton), new FrameworkPropertyMetadata() { DefaultValue = true, BindsTwoWayByDefault = true, PropertyChangedCallback = OnAllowFilterCheckBoxChanged });

		/// <summary>
		/// Raised for both checking and unchecking, passing on the original sender and event
		/// arguments.
		/// </summary>
		public event EventHandler CheckChanged;

		#endregion Dependency Properties
		public ToggleButton()
		{
			InitializeComponent();
		}
		#region MyProperties

		public string Label
		{
			get => (string)GetValue(LabelProperty);
			set => SetValue(LabelProperty, value);
		}

		/// <summary>
		/// Retrieves localized caption from the dependency property 'Label' and sends it to dependency property 'LocalizedLabel'.
		/// </summary>
		private static void OnLabelSet(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			if (d is ToggleButton dialog)
			{
				// The Label text serves as the lookup key, and the localized result becomes the
				// displayed caption.
				dialog.LocalizedLabel = BritemexLocalization.GetText(dialog.Label);
			}
		}

		public string LocalizedLabel
		{
			get => (string)GetValue(LocalizedLabelProperty);
			private set => SetValue(LocalizedLabelProperty, value);
		}

		public bool Value
		{
			get => (bool)GetValue(ValueProperty);
			set => SetValue(ValueProperty, value);
		}
		private static void OnPropertySet(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			if (d is ToggleButton thisObject)
			{
				// Only a bound Value carries a path that can be handed to the filter check box, so
				// unbound changes do nothing here.
				Binding binding = BindingOperations.GetBinding(thisObject, ValueProperty);
				if (binding != null)
				{
					// The helper looks for a CustomCheckBox tied to ValueProperty. If Value is
					// bound to "IsEnabled", for example, its Attribute becomes "IsEnabled" and it
					// is checked.
					CustomCheckBox controlFound = ChildControlHelper<ToggleButton>.GetBindingProperty(d, ValueProperty);
					if (controlFound != null)
					{
						controlFound.Attribute = binding.Path.Path;
						controlFound.IsChecked = true;
					}
				}
			}
		}
		public string Attribute
		{
			get => (string)GetValue(AttributeProperty);
			set => SetValue(AttributeProperty, value);
		}

		private static void OnMyTextChanged(DependencyObject dependencyObject,
			DependencyPropertyChangedEventArgs e)
		{
			// The new Attribute text is pushed straight into the filter check box on every change.
			if (dependencyObject is ToggleButton txtBox)
				txtBox.FilterCheckBox.Attribute = e.NewValue as string;
		}

		public bool AllowFilterCheckBox
		{
			get => (bool)GetValue(AllowFilterCheckBoxProperty);
			set => SetValue(AllowFilterCheckBoxProperty, value);
		}

		private static void OnAllowFilterCheckBoxChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			// A null or false value collapses the filter box, so it takes no layout space.
			if (d is ToggleButton dialog)
				dialog.FilterCheckBox.Visibility = e.NewValue != null && (bool)e.NewValue ? Visibility.Visible : Visibility.Collapsed;
		}

		private void ToggleButton_OnChecked(object sender, RoutedEventArgs e)
		{
			try
			{
				// Exceptions thrown by subscribers are logged instead of propagated, so a failing
				// handler does not break the check box event.
				CheckChanged?.Invoke(sender, e);
			}
			catch (Exception ex)
			{
				this.LogError("Error in ToggleButton_OnChecked in ToggleButton", ex);
			}
		}

		private void ToggleButton_OnUnchecked(object sender, RoutedEventArgs e)
		{
			try
			{
				// Unchecking raises the same event as checking, so subscribers read the new state
				// from Value or the sender.
				CheckChanged?.Invoke(sender, e);
			}
			catch (Exception ex)
			{
				this.LogError("Error in ToggleButton_OnUnchecked in ToggleButton", ex);
			}
		}
		#endregion
	}
}
