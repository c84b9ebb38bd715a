/*
 * Shows a modal prompt for the password of the Wi-Fi network whose name the caller passes in. The
 * password can be typed into a masked PasswordBox or, while the password_show box is checked, into
 * a plain TextBox, and text is copied across on each toggle. The OK button is enabled only while
 * the active field holds at least 8 characters, and Enter in the masked box acts as OK. After the
 * dialog closes with DialogResult true, the caller reads the entry through GetPassword.
 */
using PluginAPI;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
namespace UISmartWireless
{
    /// <summary>
    /// PasswordPop.xaml 的交互逻辑
    /// </summary>
    public partial class PasswordPop : Window
    {
        private static PasswordPop g_instance = null;
        public static PasswordPop Instance
        {
            get { return g_instance; }
            set { g_instance = value; }
        }

        public PasswordPop(string wifi_name)
        {
            InitializeComponent();
            // This must run after InitializeComponent so that Width and Height already hold the
            // XAML sizes; for example, Width 400 and scale 1.5 give MinWidth and Width 600.
            // Setting MinWidth first keeps the new Width from falling below the minimum.
            double scale = AssistTool.GetScaleValue(this);
            this.MinWidth = this.Width * scale;
            this.MinHeight = this.Height * scale;
            this.Width = this.MinWidth;
            this.Height = this.MinHeight;
            texe_wifi_name.Text = wifi_name;
            this.Loaded += new RoutedEventHandler(PasswordPop_Loaded);
        }

        private void PasswordPop_Loaded(object sender, RoutedEventArgs e)
        {
            // Focus is set on Loaded rather than in the constructor, so the user can type right
            // away once the window is shown.
            password_Box.Focus();
        }

        //显示密码文字
        private void password_show_Checked(object sender, RoutedEventArgs e)
        {
            password_Text.Visibility = Visibility.Visible;
            password_Box.Visibility = Visibility.Hidden;
            // This carries over whatever was typed while masked, so switching views keeps the same
            // text.
            password_Text.Text = password_Box.Password;
        }

        private void password_show_Unchecked(object sender, RoutedEventArgs e)
        {
            password_Text.Visibility = Visibility.Hidden;
            password_Box.Visibility = Visibility.Visible;
            password_Box.Password = password_Text.Text;
        }

        private void password_Box_PasswordChanged(object sender, RoutedEventArgs e)
        {
            // Seven characters disable OK and eight enable it; the check runs again on every edit,
            // including the copy made when the view is toggled.
            if (password_Box.Password.Length < 8)
            {
                btn_ok.IsEnabled = false;
            }
            else
            {
                btn_ok.IsEnabled = true;
            }
        }

        private void password_Text_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (password_Text.Text.Length < 8)
            {
                btn_ok.IsEnabled = false;
            }
            else
            {
                btn_ok.IsEnabled = true;
            }
        }

        private void cancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            this.Close();
        }

        private void btn_ok_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            this.Close();
        }

        public string GetPassword()
        {
            // IsChecked is a nullable bool, so a null state counts as unchecked and the masked box
            // is read.
            if (password_show.IsChecked == true)
            {
                return password_Text.Text;
            }
            else
            {
                return password_Box.Password;
            }
        }

        private void password_Box_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                try
                {
                    // Enter closes the dialog only when OK is enabled, so it keeps the same
                    // 8-character rule. Setting DialogResult throws InvalidOperationException if
                    // the window was not opened with ShowDialog, and the catch turns that into a
                    // message box.
                    if (btn_ok.IsEnabled )
                    {
                        DialogResult = true;
                        this.Close();
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message + "Error");
                }
            }
        }
    }
}
