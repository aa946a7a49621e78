using System.Globalization;
using System.Windows;

namespace SolneNo
{
    public partial class App : Application
    {
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            // MainWindow, HomePage and the calendar read Culture.IetfLanguageTag, so it has to be
            // set before the window is created.
            SolneNo.Properties.Resources.Culture = CultureInfo.CurrentUICulture;
        }
    }
}
