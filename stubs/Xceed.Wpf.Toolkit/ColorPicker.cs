/*
 * Stand-in for the Extended WPF Toolkit's ColorPicker, which no package registry here serves.
 * It is a drop-down of the named colours of System.Windows.Media.Colors: picking one sets
 * SelectedColor, and every change of SelectedColor raises SelectedColorChanged.
 */
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Xceed.Wpf.Toolkit
{
    public class ColorPicker : ComboBox
    {
        public static readonly DependencyProperty SelectedColorProperty = DependencyProperty.Register("SelectedColor", typeof(Color?), typeof(ColorPicker),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnSelectedColorChanged));

        public static readonly RoutedEvent SelectedColorChangedEvent = EventManager.RegisterRoutedEvent("SelectedColorChanged", RoutingStrategy.Bubble,
            typeof(RoutedPropertyChangedEventHandler<Color?>), typeof(ColorPicker));

        public ColorPicker()
        {
            // Only the named colours of Colors are offered, unlike the toolkit's picker, which
            // also has a free colour canvas; a SelectedColor outside this list leaves no item
            // selected.
            foreach (PropertyInfo namedColor in typeof(Colors).GetProperties(BindingFlags.Public | BindingFlags.Static))
            {
                Color color = (Color)namedColor.GetValue(null, null);
                Items.Add(new ComboBoxItem() { Content = namedColor.Name, Tag = color, Background = new SolidColorBrush(color) });
            }
        }

        public Color? SelectedColor
        {
            get { return (Color?)GetValue(SelectedColorProperty); }
            set { SetValue(SelectedColorProperty, value); }
        }

        public event RoutedPropertyChangedEventHandler<Color?> SelectedColorChanged
        {
            add { AddHandler(SelectedColorChangedEvent, value); }
            remove { RemoveHandler(SelectedColorChangedEvent, value); }
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            ComboBoxItem picked = SelectedItem as ComboBoxItem;
            if (picked != null)
            {
                SelectedColor = (Color)picked.Tag;
            }
        }

        private static void OnSelectedColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ColorPicker picker = (ColorPicker)d;
            picker.SelectedItem = picker.Items.Cast<ComboBoxItem>().FirstOrDefault(item => ((Color)item.Tag).Equals(e.NewValue));
            picker.RaiseEvent(new RoutedPropertyChangedEventArgs<Color?>((Color?)e.OldValue, (Color?)e.NewValue, SelectedColorChangedEvent));
        }
    }
}
