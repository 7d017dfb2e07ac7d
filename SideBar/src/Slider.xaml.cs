using System.Windows;

namespace SideBar_v2._0
{
    /// <summary>
    /// Interaction logic for Slider.xaml
    /// </summary>
    public partial class Slider : Window
    {

        private ProgramData _programData;

        public Slider()
        {
            InitializeComponent();
        }

        public Slider(ProgramData programData)
        {
            InitializeComponent();

            _programData = programData;
            DataContext = _programData;
            // Wired here, not in XAML: Minimum="1" moves the slider's value while the XAML loads,
            // before _programData is set.
            sliderOpacity.ValueChanged += sliderOpacity_ValueChanged;
            sliderOpacity.Value = _programData.WindowOpacity * 100;
        }

        private void sliderOpacity_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            _programData.WindowOpacity = e.NewValue * .01;
            txtPercent.Text = _programData.WindowOpacity.ToString("P");
        }
    }
}
