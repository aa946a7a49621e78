using System.Windows;

namespace SolneNo
{
    /// <summary>
    /// 메시지 창. 이름이 같은 문자열 리소스가 있으면 그 문자열을, 없으면 받은 글을 그대로 보여준다.
    /// </summary>
    public partial class HomePageMsgBox : Window
    {
        public HomePageMsgBox(string message)
        {
            InitializeComponent();

            Title = Properties.Resources.MainWindow_Title;
            MessageText.Text = Properties.Resources.ResourceManager.GetString(message, Properties.Resources.Culture) ?? message;
            OK_Button.Content = Properties.Resources.Button_OK;
        }

        private void OK_Button_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
