/*
 * Provides a dialog field for picking a class number from a combo box whose entries pair each
 * class with a color code. The constructor fills the combo box with fourteen default entries for
 * classes 1 to 14. The Enter handler on the text box and the Value change callback both rebuild
 * that list with one extra entry for a class outside it, borrowing a default color by cycling
 * through the fourteen. Label is turned into LocalizedLabel through the localization lookup, and
 * when Value is data-bound the binding path is handed to the filter check box, which is then
 * checked; AllowFilterCheckBox shows or hides that check box.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using TimberFrame.Framework.BaseFramework.Controls.SaveLoadControls;
using TimberFrame.Framework.BaseFramework.Localization;
using TimberFrame.Framework.BaseFramework.StaticHelpers;

namespace TimberFrame.Framework.BaseFramework.Controls.DialogControls
{
    /// <summary>
    /// Interaction logic for ClassControl.xaml
    /// </summary>
    public partial class ClassControl
    {
        public ClassControl()
        {
            InitializeComponent();
            
            // Starts with only the default entries; a class above 14 appears only after the Enter
            // handler or the Value callback adds it.
            ColorComboBox.ItemsSource = GetDefaultColor();
        }

        /// <summary>
        /// Builds a new collection on every call, so callers can add to it freely; each rebuild
        /// drops any extra class an earlier call appended, leaving only the most recent extra class
        /// listed.
        /// </summary>
        private static ObservableCollection<Color> GetDefaultColor()
        {
            return new ObservableCollection<Color>
            {
                new Color {ColorCode = "#9D9DA9", Class = 1},
                new Color {ColorCode = "#E7535C", Class = 2}, 
                new Color {ColorCode = "#5B9723", Class = 3}, 
                new Color {ColorCode = "#1E4383", Class = 4}, 
                new Color {ColorCode = "#21CA9C", Class = 5}, 
                new Color {ColorCode = "#FFE500", Class = 6}, 
                new Color {ColorCode = "#9238B1", Class = 7}, 
                new Color {ColorCode = "#B56733", Class = 8}, 
                new Color {ColorCode = "#C0298D", Class = 9}, 
                new Color {ColorCode = "#AEC766", Class = 10}, 
                new Color {ColorCode = "#0C8ACF", Class = 11}, 
                new Color {ColorCode = "#AF81C0", Class = 12}, 
                new Color {ColorCode = "#F4B100", Class = 13}, 
                new Color {ColorCode = "#3D00A3", Class = 14}, 
            };
        }

        private void TextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                try
                {
                    TextBox textbox = sender as TextBox;

                    if (textbox != null)
                    {
                        ObservableCollection<Color> colors = GetDefaultColor();
                        // Text that is not a whole number, including empty text, makes
                        // Convert.ToInt32 throw, and the catch below leaves the combo box as it
                        // was; a negative number not divisible by 14 yields a negative index and
                        // also ends in the catch.
                        int classValue = Convert.ToInt32(textbox.Text);

                        // Maps the class onto the fourteen defaults cyclically: class 17 gives 17
                        // % 14 = 3 and so colors[2], the entry for class 3; class 28 gives 0,
                        // which picks the last entry, class 14; class 15 gives 1 and so class 1.
                        int index = classValue % colors.Count;
                        Color lastColor = colors[index == 0 ? colors.Count - 1 : index - 1];

                        colors.Add(new Color
                        {
                            Class = Convert.ToInt32(textbox.Text),
                            ColorCode = lastColor.ColorCode
                        });

                        // Assigns a copy so the combo box gets a new source object and shows the
                        // enlarged list.
                        ColorComboBox.ItemsSource = new ObservableCollection<Color>(colors);
                        ColorComboBox.SelectedValue = textbox.Text;
                    }
                }
                catch (Exception)
                {
                    //ignore
                }
            }
        }


        #region Label Property

        public static readonly DependencyProperty LabelProperty = DependencyProperty.Register(
            "Label", typeof(string), typeof(ClassControl),
            new FrameworkPropertyMetadata(OnLabelSet)
            {
                BindsTwoWayByDefault = true
            });

        public string Label
        {
            get => (string) GetValue(LabelProperty);
            set => SetValue(LabelProperty, value);
        }

        /// <summary>
        /// Looks the raw label up through BritemexLocalization.GetText and stores the result; in
        /// this class LocalizedLabel is written only here, as its setter is private.
        /// </summary>
        private static void OnLabelSet(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is ClassControl classControl)
            {
                classControl.LocalizedLabel = BritemexLocalization.GetText(classControl.Label);
            }
        }

        public static readonly DependencyProperty LocalizedLabelProperty =
            DependencyProperty.Register("LocalizedLabel", typeof(string),
                typeof(ClassControl));

        public string LocalizedLabel
        {
            get => (string)GetValue(LocalizedLabelProperty);
            private set => SetValue(LocalizedLabelProperty, value);
        }

        #endregion

        /// <summary>
        /// Holds the selected class number, bound two-way by default; each change runs
        /// OnPropertySet.
        /// </summary>
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            "Value", typeof(int), typeof(ClassControl),
            new FrameworkPropertyMetadata(OnPropertySet)
            {
                BindsTwoWayByDefault = true
            });

        public int Value
        {
            get => (int) GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        private static void OnPropertySet(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is ClassControl filter)
            {
                // The filter check box is wired up only when Value is data-bound; it receives the
                // binding's path text as its attribute and is checked, even if it had been
                // unchecked.
                Binding valueBinding = BindingOperations.GetBinding(filter, ValueProperty);

                if (valueBinding != null)
                {
                    var checkBox = ChildControlHelper<ClassControl>.GetBindingProperty(d, ValueProperty);
                    if (checkBox != null)
                    {
                        checkBox.Attribute = valueBinding.Path.Path;
                        checkBox.IsChecked = true;
                    }
                }
                
                // Classes 1 to 14 are already among the defaults, so only higher values need an
                // extra entry; the color follows the same cycle as the Enter handler, so Value 20
                // gives 20 % 14 = 6 and takes colors[5], the color of class 6.
                if (filter.Value > 14)
                {
                    ObservableCollection<Color> colors = GetDefaultColor();
                    int classValue = Convert.ToInt32(filter.Value);

                    int index = classValue % colors.Count;
                    Color lastColor = colors[index == 0 ? colors.Count - 1 : index - 1];
                    
                    colors.Add(new Color
                    {
                        Class = Convert.ToInt32(filter.Value),
                        ColorCode = lastColor.ColorCode
                    });

                    filter.ColorComboBox.ItemsSource = new ObservableCollection<Color>(colors);
                    filter.ColorComboBox.SelectedValue = filter.Value;
                }
            }
        }
        
        // Using a DependencyProperty as the backing store for Attribute.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty AttributeProperty =
            DependencyProperty.Register("Attribute", typeof(string), typeof(ClassControl), new FrameworkPropertyMetadata("", OnMyTextChanged));
        
        public string Attribute
        {
            get => (string)GetValue(AttributeProperty);
            set => SetValue(AttributeProperty, value);
        }

        private static void OnMyTextChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
        }
        
        /// <summary>
        /// Defaults to true; because WPF raises the change callback only on an actual change, the
        /// check box keeps its visibility from the markup until the property takes a different
        /// value.
        /// </summary>
        public static readonly DependencyProperty AllowFilterCheckBoxProperty = DependencyProperty.Register("AllowFilterCheckBox", typeof(bool), typeof(ClassControl),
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
            // Only true shows the check box; false collapses it so it takes no layout space.
            if (d is ClassControl filter)
                filter.FilterCheckBox.Visibility = e.NewValue != null && (bool)e.NewValue ? Visibility.Visible : Visibility.Collapsed;
        }
    }

    /// <summary>
    /// Pairs a class number with its color code string for the combo box entries. Inside this
    /// namespace the name Color resolves to this type rather than System.Windows.Media.Color,
    /// because types of the enclosing namespace are found before imported ones.
    /// </summary>
    public class Color
    {
        public string ColorCode { get; set; }
        public int Class { get; set; }
    }
}
