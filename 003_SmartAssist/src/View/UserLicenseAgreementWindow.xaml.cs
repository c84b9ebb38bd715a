/*
 * Setting DialogResult in either button handler closes the modal window; refusing, or closing it
 * any other way, leaves ShowDialog returning false.
 */
using System.Windows;

namespace SmartAssist.View
{
    /// <summary>
    /// 用户许可协议：同意时 ShowDialog 返回 true
    /// </summary>
    public partial class UserLicenseAgreementWindow : Window
    {
        public UserLicenseAgreementWindow()
        {
            InitializeComponent();
        }

        private void Agree_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void Refuse_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
