/*
 * Modal dialog that shows a predicted scene and lets the user choose another one. The caller
 * passes the prediction through SetUI, which seeds both PredictScene and Mode; a checked radio
 * button then overwrites Mode. The window is its own DataContext and raises PropertyChanged, so
 * XAML bindings refresh when either property changes. OK sets DialogResult true and the close
 * button sets it false, after which the caller reads Mode.
 */
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using PluginAPI;
using UISmartSceneDetection.ViewModels;

namespace UISmartSceneDetection
{
    /// <summary>
    /// Interaction logic for ChangeErrorWindow.xaml
    /// </summary>
    public partial class ChangeErrorWindow : Window , INotifyPropertyChanged
    {
        private Mode _mode = Mode.Smart;

        public event PropertyChangedEventHandler PropertyChanged;
        protected internal virtual void OnPropertyChanged(string propertyName)
        {
            // With no bindings attached there are no subscribers, so the event is skipped.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public Mode Mode
        {
            get { return _mode; }
            set
            {
                _mode = value;
                this.OnPropertyChanged("Mode");
            }
        }

        private Mode _scene_predict = Mode.Smart;
        public Mode PredictScene
        {
            get { return _scene_predict; }
            set
            {
                _scene_predict = value;
                this.OnPropertyChanged("PredictScene");
            }
        }



        public ChangeErrorWindow()
        {
            InitializeComponent();
            // Bindings in the XAML resolve against this window's own Mode and PredictScene.
            this.DataContext = this;

            double scale = AssistTool.GetScaleValue(this);

            // Example: a designed width of 400 at a scale of 1.5 gives a minimum and starting
            // width of 600.
            this.MinWidth = this.Width * scale;
            this.MinHeight = this.Height * scale;
            this.Width = this.MinWidth;
            this.Height = this.MinHeight;
        }

        public void SetUI(Mode predictScene)
        {
            this.PredictScene = predictScene;

            // Mode starts equal to the prediction until the user picks a scene.
            this.Mode = predictScene;
        }
        

        /// <summary>
        /// The scene the user picks becomes Mode, which OK returns.
        /// </summary>
        private void Scene_Checked(object sender, RoutedEventArgs e)
        {
            // Each radio button's Tag must hold a Mode value, or this cast throws.
            this.Mode = (Mode)((RadioButton)sender).Tag;
        }

        private void CloseBtn_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }

        private void OKBtn_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
            this.Close();
        }

        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Keeps the window placed on screen after each resize.
            AssistTool.SetWindowLocationInScreen(this);
        }

    }
}
