/*
 * About window: sets its title and text from resources and shows the running assembly's version
 * after the localized Version label; the OK button closes it.
 */
using System.Reflection;
using System.Windows;

namespace SolneNo
{
    /// <summary>
    /// 도움말 버튼으로 여는 프로그램 정보 창
    /// </summary>
    public partial class Information : Window
    {
        public Information()
        {
            InitializeComponent();

            Title = Properties.Resources.MainWindow_Title;
            TitleText.Text = Properties.Resources.MainWindow_Title;
            VersionText.Text = Properties.Resources.Version + " " + Assembly.GetExecutingAssembly().GetName().Version;
            Close_Button.Content = Properties.Resources.Button_OK;
        }

        private void Close_Button_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
