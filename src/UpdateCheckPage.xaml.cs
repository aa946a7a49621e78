/*
 * Runs the update check when the page loads. It creates Check_UpdateMain, initializes and connects
 * the protocol, and only on OK asks whether any product needs an update, then reports the outcome
 * through MainWindow.IsUpdateLatest.
 */
using SolneNo.UpdateCheck.UpdateControl;
using SolneNo.UpdateCheck.UpdateControl.Util;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Security.Permissions;

namespace SolneNo
{
    /// <summary>
    /// Interaction logic for UpdateCheckPage.xaml
    /// </summary>
    public partial class UpdateCheckPage : System.Windows.Controls.Page
    {
        public enum UpdateStepEnum
        {
            Ready,
            Abort
        }

        public static UpdateStepEnum CurrentUpdateStep = UpdateStepEnum.Ready;

        private Check_UpdateMain m_UpdateServer = null;

        //  최신버전으로 업데이트가 되어있는지 확인.
        void Page_Loaded(object sender, RoutedEventArgs e)
        {
            Init();
        }

        public UpdateCheckPage()
        {
            InitializeComponent();
        }

        private void Init()
        {
            m_UpdateServer = new Check_UpdateMain();

            //  Update Server에 초기화
            UpdateServerResult Result = m_UpdateServer.Protocol_Init();
            // If initialization fails, no check runs and nothing is passed to MainWindow.
            if (Result == UpdateServerResult.OK)
            {
                LatestVersionCheck();
            }
        }

        private void LatestVersionCheck()
        {
            UpdateServerResult Result = m_UpdateServer.IsOccurUpdate();
            if (Result == UpdateServerResult.Success_No_Update)
            {
                MainWindow.IsUpdateLatest(true);
            }
            else if ((Result == UpdateServerResult.Error_Process_Packet00) ||
                     (Result == UpdateServerResult.Error_Unknown_Update_Server) ||
                     (Result == UpdateServerResult.Error_Recevie_Packet))
            {
            }
            else
            {
                MainWindow.IsUpdateLatest(false);
            }
        }
    }
}
