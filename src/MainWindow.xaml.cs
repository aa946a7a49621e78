/*
 * Hosts the studio's main window, where four menus each own a Frame and the menu handlers swap
 * which frame is visible. Update checks are handed to a separate SolneNo_AD helper process through
 * a 2048-byte shared memory region named "HSSM". The update handler writes the window position and
 * an "OpenUpdate" request, starts the helper if none is running, waits for the request to be
 * consumed, and then hides the window. While the window is hidden, HelperPollTimer reads the
 * region for the helper's reply naming a menu, restores the position and update badge, and shows
 * the window again; if no helper is left, it shuts the app down instead. Static members let code
 * outside this instance set the update badge or ask the helper for a Start menu shortcut, and
 * unhandled exceptions are appended to text files in the roaming application data folder.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.ComponentModel;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shell;
using System.Windows.Threading;
using System.Diagnostics;
using System.Threading;
using System.Linq;
using System.IO;

namespace SolneNo
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Polls the shared memory while the window is hidden for the helper. It is started when
        /// the window hides and stopped once the helper's reply brings the window back.
        /// </summary>
        System.Windows.Threading.DispatcherTimer HelperPollTimer = new System.Windows.Threading.DispatcherTimer();
        /// <summary>
        /// Becomes true when a helper is known to be running for a hand-off. The update handler
        /// sets it when it finds or starts a helper, and CreateShortCut_AD sets it after a
        /// successful start.
        /// </summary>
        public static bool IsHSADRun = false;
        /// <summary>
        /// Set from the "/update" command line switch in Window_ContentRendered. The update handler
        /// consumes it once: it passes "/update" to a helper it starts and then clears the flag.
        /// </summary>
        public static bool IsUpdateCalled = false;

        /// <summary>
        /// Relative URIs of the four pages. They are built in Window_Loaded and assigned to their
        /// frames there.
        /// </summary>
        Uri HomePageUri;
        Uri ActivityPageUri;
        Uri DownloadCenterPageUri;
        Uri UpdatePageUri;

        /// <summary>
        /// Static handles to the update menu text, the badge image and this window, copied in
        /// Window_Loaded so the static IsUpdateLatest and the timer's restore action can reach
        /// them. They stay null until Window_Loaded runs.
        /// </summary>
        public static TextBlock Menu_UpdateText;
        public static Image Menu_UpdateImage;
        public static Window MainStudioWindow;

        /// <summary>
        /// Names the menu whose frame is showing: "Main", "Activity" or "Download". Each menu
        /// handler compares against it, so clicking the current menu again does nothing.
        /// </summary>
        string MenuState = "Main";
        /// <summary>
        /// Records the activation state shown in the title bar, so Activated and Deactivated each
        /// apply their changes only once per transition.
        /// </summary>
        bool IsActivated = false;

        /// <summary>
        /// This instance's handle to the "HSSM" region, shared by the update hand-off and the poll
        /// timer. It is disposed when the window closes.
        /// </summary>
        SharedMemoryHelper SharedMemory = new SharedMemoryHelper();

        public MainWindow()
        {
            InitializeComponent();

            // Single-instance check by process name. The first "SolneNo" found is counted as this
            // process. If a second one is found, this instance shuts down, even if it is the older
            // one.
            Process[] ps = Process.GetProcesses();

            bool IsFirstTime_CS = true;
            foreach (var p in ps)
            {
                if (p.ProcessName == "SolneNo")
                {
                    if (IsFirstTime_CS)
                    {
                        IsFirstTime_CS = false;
                    }
                    else
                    {
                        // The loop has no break, so later processes are still examined, and the
                        // rest of the constructor still runs after Shutdown is requested.
                        System.Windows.Application.Current.Shutdown();
                    }
                }
            }

            // Arabic resources flip the whole layout to right-to-left and swap in the mirrored
            // icon element. Every other culture keeps the left-to-right layout.
            if (Properties.Resources.Culture.IetfLanguageTag == "ar-SA")
            {
                FlowDirection = FlowDirection.RightToLeft;
                Icon.Visibility = Visibility.Collapsed;
                Icon_RTL.Visibility = Visibility.Visible;
            }

            // All three handlers only append a log entry; none of them marks the exception
            // handled.
            Dispatcher.UnhandledException += Dispatcher_UnhandledException;
            Dispatcher.UnhandledExceptionFilter += Dispatcher_UnhandledExceptionFilter;
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;

            // Title and menu text come from the localized resources chosen by
            // Properties.Resources.Culture.
            Title.Text = Properties.Resources.MainWindow_Title;
            MainMenu_Text.Text = Properties.Resources.MainWindow_MainMenu;
            ActivityMenu_Text.Text = Properties.Resources.MainWindow_ActivityMenu;
            DownloadMenu_Text.Text = Properties.Resources.MainWindow_DownloadMenu;
            UpdateMenu_Text.Text = Properties.Resources.MainWindow_UpdateMenu;

            // The TimeSpan(long) constructor counts 100-nanosecond ticks, so this interval is 10
            // microseconds and ticks come as often as the dispatcher schedules them.
            HelperPollTimer.Interval = new TimeSpan(100);
            HelperPollTimer.Tick += new EventHandler(HelperPollTimer_Tick);
            // At construction the timer starts only if the window is already hidden. Otherwise the
            // update handler starts it when it hides the window.
            if (Visibility == Visibility.Hidden)
            {
                HelperPollTimer.Start();
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            HomePageUri = new Uri("HomePage.xaml", UriKind.Relative);
            ActivityPageUri = new Uri("ActivityPage.xaml", UriKind.Relative);
            DownloadCenterPageUri = new Uri("DownloadCenterPage.xaml", UriKind.Relative);
            UpdatePageUri = new Uri("UpdateCheckPage.xaml", UriKind.Relative);

            Menu_UpdateText = UpdateMenu_Text;
            Menu_UpdateImage = UpdateImage;
            MainStudioWindow = StudioWindow;

            // A frame gets its page only if its menu is visible, so the page of a collapsed menu
            // is never loaded.
            if (MainMenu.Visibility == Visibility.Visible)
            {
                Main_Frame.Source = HomePageUri;
            }

            if (ActivityMenu.Visibility == Visibility.Visible)
            {
                Activity_Frame.Source = ActivityPageUri;
            }

            if (DownloadMenu.Visibility == Visibility.Visible)
            {
                DownloadCenter_Frame.Source = DownloadCenterPageUri;
            }

            if (UpdateMenu.Visibility == Visibility.Visible)
            {
                Update_Frame.Source = UpdatePageUri;
            }

            // Starts on the Main menu, with the same Tag, frame and MenuState settings that
            // MainMenu_Button_MouseLeftButtonDown applies. The other frames keep the visibility
            // set in XAML.
            MainMenu.Tag = "On";
            SetMainMenu(true);
            MenuState = "Main";
        }

        private void Window_ContentRendered(object sender, EventArgs e)
        {
            // When "/update" is on the command line, the window runs the update hand-off at once,
            // as if the update menu had been clicked. The null arguments are fine because the
            // handler never reads them.
            IsUpdateCalled = Environment.GetCommandLineArgs().Contains("/update");
            if(IsUpdateCalled)
            {
                UpdateMenu_Button_MouseLeftButtonDown(null, null);
            }
        }

        #region Window & Menu 버튼 이벤트 함수

        /// <summary>
        /// DragMove needs the left mouse button to be down, which is true inside this handler.
        /// </summary>
        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            //Window 이동.
            DragMove();
        }

        /// <summary>
        /// Close Button 클릭
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Close_Button_MouseLeftButtonDown(object sender, RoutedEventArgs e)
        {
            // Paints the pressed colors on the button, then ends the process at once with exit
            // code 0.
            var bc = new BrushConverter();

            Button target = (Button)sender;
            target.Background = (Brush)bc.ConvertFrom("#FFC0CDEC");
            target.BorderBrush = (Brush)bc.ConvertFrom("#FF90A5DC");

            Environment.Exit(0);
        }

        /// <summary>
        /// Minimized Button 클릭
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Minimized_Button_MouseLeftButtonDown(object sender, RoutedEventArgs e)
        {
            var bc = new BrushConverter();

            Button target = (Button)sender;
            target.Background = (Brush)bc.ConvertFrom("#FFC0CDEC");
            target.BorderBrush = (Brush)bc.ConvertFrom("#FF90A5DC");

            //Windows의 최소화 버튼 반응코드.
            WindowState = WindowState.Minimized;
        }

        /// <summary>
        /// Main Menu 버튼 클릭
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MainMenu_Button_MouseLeftButtonDown(object sender, RoutedEventArgs e)
        {
            // All three menu handlers follow one pattern. If another menu is current, the chosen
            // menu's Tag is set to "On" and the other Tags to "Off", MenuState is recorded, and
            // the chosen frame is shown while the other two are hidden. The update frame's
            // visibility is never changed here.
            if (MenuState != "Main")
            {
                MainMenu.Tag = "On";
                ActivityMenu.Tag = "Off";
                DownloadMenu.Tag = "Off";
                UpdateMenu.Tag = "Off";

                MenuState = "Main";

                SetMainMenu(true);
                SetActivityMenu(false);
                SetDownloadMenu(false);
            }
        }

        /// <summary>
        /// Download Menu 버튼 클릭
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DownloadMenu_Button_MouseLeftButtonDown(object sender, RoutedEventArgs e)
        {
            // Same pattern as the Main handler, selecting the download center frame.
            if (MenuState != "Download")
            {
                DownloadMenu.Tag = "On";
                ActivityMenu.Tag = "Off";
                MainMenu.Tag = "Off";
                UpdateMenu.Tag = "Off";

                MenuState = "Download";

                SetDownloadMenu(true);
                SetMainMenu(false);
                SetActivityMenu(false);
            }
        }

        /// <summary>
        /// Activity Menu 버튼 클릭
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ActivityMenu_Button_MouseLeftButtonDown(object sender, RoutedEventArgs e)
        {
            // Same pattern as the Main handler, selecting the activity frame.
            if (MenuState != "Activity")
            {
                ActivityMenu.Tag = "On";
                DownloadMenu.Tag = "Off";
                MainMenu.Tag = "Off";
                UpdateMenu.Tag = "Off";

                MenuState = "Activity";

                SetActivityMenu(true);
                SetMainMenu(false);
                SetDownloadMenu(false);
            }
        }

        /// <summary>
        /// Update Menu 버튼 클릭
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UpdateMenu_Button_MouseLeftButtonDown(object sender, RoutedEventArgs e)
        {
            // UpdateMenu.Tag acts as a busy flag. It reads "Activate" while a hand-off is running,
            // so a second click returns at once. Every normal exit below sets it back to
            // "Deactivate".
            if (UpdateMenu.Tag.ToString() == "Activate")
            {
                return;
            }
            else if (UpdateMenu.Tag.ToString() == "Deactivate")
            {
                UpdateMenu.Tag = "Activate";
            }

            // If the region can't be opened, nothing is sent and the flag is simply reset at the
            // end.
            if (SharedMemory.OpenSharedMemory("HSSM", 2048))
            {
                //Update로만 들어가도록 쓰기.
                SharedMemory.WriteMemory("Left:" + MainStudioWindow.Left.ToString());
                // The window's current position goes out with the request. The helper's reply
                // carries "Left:" and "Top:" fields that the timer applies back to this window.
                SharedMemory.WriteMemory("Top:" + MainStudioWindow.Top.ToString());
                SharedMemory.WriteMemory("OpenUpdate");

                // A process already named SolneNo_AD is reused rather than starting a second
                // helper; the request written above is left in the region for it to take.
                Process[] ps = Process.GetProcesses();

                bool existProcess = false;
                foreach (var p in ps)
                {
                    if (p.ProcessName == "SolneNo_AD")
                    {
                        existProcess = true;
                        break;
                    }
                }

                IsHSADRun = existProcess;
                if (!existProcess)
                {
                    Process HSAD = new Process();
                    ProcessStartInfo ADStartInfo = new ProcessStartInfo();

                    // The helper is looked up next to this executable. TrimEnd drops a trailing
                    // backslash so that exactly one separates the folder and the file name, giving
                    // for example C:\App\SolneNo_AD.exe from C:\App\.
                    string tempPath = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('\\');
                    tempPath += "\\SolneNo_AD.exe";

                    ADStartInfo.FileName = tempPath;
                    ADStartInfo.WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory;
                    // UseShellExecute starts the helper through the shell, which lets the helper's
                    // launch go through an elevation prompt.
                    ADStartInfo.UseShellExecute = true;

                    HSAD.StartInfo = ADStartInfo;

                    // The "/update" switch goes only to a helper started here, and only once,
                    // since IsUpdateCalled is cleared straight after.
                    if (IsUpdateCalled)
                    {
                        ADStartInfo.Arguments = "/update";
                        IsUpdateCalled = false;
                    }

                    try
                    {
                        HSAD.Start();
                        IsHSADRun = true;
                    }
                    catch(System.ComponentModel.Win32Exception we)
                    {
                        // The request written above is discarded so that no helper acts on
                        // it later. 1223 is the Win32 code for an operation cancelled by the
                        // user, such as declining an elevation prompt; any other failure is
                        // shown. IsHSADRun stays false, and the window stays visible.
                        SharedMemory.ResetMemory();
                        if(we.NativeErrorCode != 1223)
                        {
                            HomePageMsgBox msg = new HomePageMsgBox(we.Message);
                            msg.Show();
                        }
                    }
                }

                // IsHSADRun is true when a helper runs for this hand-off, one already running or
                // the one started above.
                if (IsHSADRun)
                {
                    string memoryText;
                    // Waits on the UI thread, reading every 10 ms, until the helper has consumed
                    // the request and the memory reads as empty. A request that no helper takes
                    // within 10 seconds is discarded, and the window stays visible.
                    Stopwatch waited = Stopwatch.StartNew();
                    do
                    {
                        memoryText = SharedMemory.ReadMemory();
                        Thread.Sleep(10);
                    } while (memoryText != "" && waited.ElapsedMilliseconds < 10000);

                    if (memoryText != "")
                    {
                        SharedMemory.ResetMemory();
                        UpdateMenu.Tag = "Deactivate";
                        return;
                    }

                    // After a short pause the window hides. From here HelperPollTimer watches the
                    // region for the helper's reply and brings the window back.
                    Thread.Sleep(50);
                    this.Visibility = Visibility.Hidden;

                    // This check avoids starting a timer that is already running, such as one
                    // started in the constructor.
                    if (!HelperPollTimer.IsEnabled)
                    {
                        HelperPollTimer.Start();
                    }
                }
            }

            // Reached when the region could not be opened, when no helper runs, or after the
            // window was hidden. In each case the busy flag is released.
            UpdateMenu.Tag = "Deactivate";
        }

        #endregion

        #region 메뉴 설정 함수

        /// <summary>
        /// Main Page 설정
        /// </summary>
        /// <param name="State"></param>
        private void SetMainMenu(bool State)
        {
            // Showing the main frame also shows DevineLine_3. Hiding the frame leaves the line
            // alone, and nothing in this window hides it again.
            if (State == true)
            {
                Main_Frame.Visibility = Visibility.Visible;
                DevineLine_3.Visibility = Visibility.Visible;
            }
            else
            {
                Main_Frame.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Download Page 설정
        /// </summary>
        /// <param name="State"></param>
        private void SetDownloadMenu(bool State)
        {
            // Only the frame is toggled; DevineLine_3 is not touched by this menu.
            if (State == true)
            {
                DownloadCenter_Frame.Visibility = Visibility.Visible;
            }
            else
            {
                DownloadCenter_Frame.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Activity Page 설정
        /// </summary>
        /// <param name="State"></param>
        private void SetActivityMenu(bool State)
        {
            // Like SetMainMenu, showing this frame also shows DevineLine_3, and hiding it leaves
            // the line as it is.
            if (State == true)
            {
                Activity_Frame.Visibility = Visibility.Visible;
                DevineLine_3.Visibility = Visibility.Visible;
            }
            else
            {
                Activity_Frame.Visibility = Visibility.Hidden;
            }
        }

        #endregion

        #region Caption Bar 버튼 이벤트

        /// <summary>
        /// 마우스 Enter시, 버튼 색상을 각 버튼에 맞게 변경.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_MouseEnter(object sender, MouseEventArgs e)
        {
            // Applies the hover colors. The button's Tag ("Close", "Minimized" or "Information")
            // picks the matching hover image, and a button with any other Tag keeps its image.
            var bc = new BrushConverter();

            Button target = (Button)sender;
            target.Background = (Brush)bc.ConvertFrom("#FFE9EEFB");
            target.BorderBrush = (Brush)bc.ConvertFrom("#FF90A5DC");

            switch (target.Tag.ToString())
            {
                case "Close":
                    ButtonImageChange(Properties.Resources.titlebutton_close_Hover, "Close");
                    break;
                case "Minimized":
                    ButtonImageChange(Properties.Resources.titlebutton_min_Hover, "Minimized");
                    break;
                case "Information":
                    ButtonImageChange(Properties.Resources.titlebutton_help_Hover, "Information");
                    break;
            }
        }


        /// <summary>
        /// 마우스 Leave시, 버튼 색상을 일반 색상으로 변경
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_MouseLeave(object sender, MouseEventArgs e)
        {
            // Restores the resting colors and the normal image, keyed by Tag the same way as
            // Button_MouseEnter.
            var bc = new BrushConverter();

            Button target = (Button)sender;
            target.Background = (Brush)bc.ConvertFrom("#FFFAFAFA");
            target.BorderBrush = (Brush)bc.ConvertFrom("#FFFAFAFA");

            switch (target.Tag.ToString())
            {
                case "Close":
                    ButtonImageChange(Properties.Resources.titlebutton_close, "Close");
                    break;
                case "Minimized":
                    ButtonImageChange(Properties.Resources.titlebutton_min, "Minimized");
                    break;
                case "Information":
                    ButtonImageChange(Properties.Resources.titlebutton_help, "Information");
                    break;
            }
        }

        /// <summary>
        /// 도움말 Button 클릭
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Information_Button_MouseLeftButtonDown(object sender, RoutedEventArgs e)
        {
            // ShowDialog blocks this handler until the information window closes. Setting Owner
            // ties that window to this one.
            Window window = new Information();
            window.Owner = this;
            window.ShowDialog();
        }
        #endregion

        #region IsUpdateLatest
        /// <summary>
        /// Sets the update badge. False means an update is available: the text's Tag becomes
        /// "Update" and the image is shown. True sets the Tag to "None" and collapses the image.
        /// The timer reads this Tag back to learn the previous state, and the static handles must
        /// already be filled by Window_Loaded.
        /// </summary>
        public static void IsUpdateLatest(bool latest)
        {
            if (latest == false)
            {
                Menu_UpdateText.Tag = "Update";
                Menu_UpdateImage.Visibility = Visibility.Visible;
            }
            else
            {
                Menu_UpdateText.Tag = "None";
                Menu_UpdateImage.Visibility = Visibility.Collapsed;
            }
            // Focus returns to the main window after the badge changes.
            MainStudioWindow.Focus();
        }
        #endregion

        /// <summary>
        /// 마우스 이벤트시, 버튼 이미지를 교체한다.
        /// </summary>
        /// <param name="ChangeImage"></param>
        /// <param name="Type"></param>
        private void ButtonImageChange(System.Drawing.Bitmap ChangeImage, string Type)
        {
            // GetHbitmap creates a GDI bitmap for each hover change; WPF copies it, and the
            // handle is deleted.
            IntPtr pictureHandle = ChangeImage.GetHbitmap();
            // Int32Rect.Empty converts the whole bitmap, and FromEmptyOptions keeps its original
            // size.
            ImageSource iSourceObj = Imaging.CreateBitmapSourceFromHBitmap(
                pictureHandle,
                IntPtr.Zero,
                Int32Rect.Empty,
                BitmapSizeOptions.FromEmptyOptions());
            IconUtil.DeleteObject(pictureHandle);

            // A Type that matches none of the three cases leaves every image unchanged.
            switch (Type)
            {
                case "Close":
                    Close_Image.Source = iSourceObj;
                    break;
                case "Minimized":
                    Minimized_Image.Source = iSourceObj;
                    break;
                case "Information":
                    Information_Image.Source = iSourceObj;
                    break;
            }
        }

        /// <summary>
        /// The Title check skips events raised before the title element exists. Activation restores
        /// full opacity and re-enables the caption buttons that deactivation turned off.
        /// </summary>
        private void StudioWindow_Activated(object sender, EventArgs e)
        {
            //Title Text 조작.
            //비활성화된 창과 활성화된 창을 구분하기 위해, 비활성화시 TextBlock의 Opacity를 0.3으로 조정.
            if (IsActivated == false && Title != null)
            {
                Title.Opacity = 1;
                Information_Button.IsEnabled = true;
                Minimized_Button.IsEnabled = true;
                Close_Button.IsEnabled = true;

                IsActivated = true;
            }
        }

        /// <summary>
        /// Deactivation dims the title and disables the three caption buttons until the window is
        /// activated again.
        /// </summary>
        private void StudioWindow_Deactivated(object sender, EventArgs e)
        {
            //Title Text 조작.
            //비활성화된 창과 활성화된 창을 구분하기 위해, 비활성화시 TextBlock의 Opacity를 0.3으로 조정.
            if (IsActivated == true && Title != null)
            {
                Title.Opacity = 0.3;
                Information_Button.IsEnabled = false;
                Minimized_Button.IsEnabled = false;
                Close_Button.IsEnabled = false;

                IsActivated = false;
            }
        }

        /// <summary>
        /// While the window is hidden, each tick looks for the helper's reply and then checks that
        /// a helper process still exists. While the window is visible, the tick only sleeps.
        /// </summary>
        private void HelperPollTimer_Tick(object sender, EventArgs e)
        {
            if (Visibility == Visibility.Hidden)
            {
                if (SharedMemory.OpenSharedMemory("HSSM", 2048))
                {
                    string redata = SharedMemory.ReadMemory();
                    //Left:;Top:;OpenUpdate/OpenHome/OpenActivity;Latest:Update/None

                    var currentlatest = "";
                    // A null Tag means IsUpdateLatest has not run yet; it counts as "Update", so a
                    // first "None" reply also refreshes the home page.
                    if (Menu_UpdateText.Tag == null)
                    {
                        currentlatest = "Update";
                    }
                    else
                    {
                        currentlatest = Menu_UpdateText.Tag.ToString();
                    }

                    // A reply that doesn't split into exactly four ';'-separated fields is ignored
                    // and left in the region for a later tick.
                    string[] redata_split = redata.Split(';');
                    if (redata_split.Length == 4)
                    {
                        string Left;
                        if (redata_split[0].Contains("Left:"))
                        {
                            // Each field keeps the text after its prefix. "Left:" is 5 characters,
                            // so "Left:120" yields "120"; "Top:" is 4 characters and "Latest:" is
                            // 7. A field without its prefix yields null and is not applied.
                            Left = redata_split[0].Substring(5, redata_split[0].Length - 5);
                        }
                        else
                        {
                            Left = null;
                        }

                        string Top;
                        if (redata_split[1].Contains("Top:"))
                        {
                            Top = redata_split[1].Substring(4, redata_split[1].Length - 4);
                        }
                        else
                        {
                            Top = null;
                        }

                        // This local hides the MenuState field. Only "OpenHome" and "OpenActivity"
                        // restore the window, so a reply naming any other menu is ignored.
                        string MenuState;
                        if (redata_split[2].Contains("OpenHome"))
                        {
                            MenuState = "OpenHome";
                        }
                        else if (redata_split[2].Contains("OpenActivity"))
                        {
                            MenuState = "OpenActivity";
                        }
                        else
                        {
                            MenuState = null;
                        }

                        string latest;
                        if (redata_split[3].Contains("Latest:"))
                        {
                            latest = redata_split[3].Substring(7, redata_split[3].Length - 7);
                        }
                        else
                        {
                            latest = null;
                        }

                        // Example: "Left:120;Top:80;OpenHome;Latest:None" moves the window to
                        // (120, 80) and clears the badge. The home page is refreshed if the badge
                        // previously read "Update". The window is then shown topmost, polling
                        // stops, the Main menu is selected and the region is reset.
                        if (MenuState != null)
                        {
                            // The tick already runs on the UI thread, so Invoke runs the action
                            // synchronously, before the window is made visible.
                            Dispatcher ds = Application.Current.Dispatcher;
                            Action ac = () =>
                            {
                                if (Left != null)
                                {
                                    MainStudioWindow.Left = Convert.ToDouble(Left);
                                }
                                if (Top != null)
                                {
                                    MainStudioWindow.Top = Convert.ToDouble(Top);
                                }
                                if (latest != null)
                                {
                                    if (latest == "Update")
                                    {
                                        IsUpdateLatest(false);
                                    }
                                    else if (latest == "None")
                                    {
                                        IsUpdateLatest(true);
                                        if (currentlatest == "Update")
                                        {
                                            // The home page is reloaded only when the badge
                                            // changes from "Update" to "None".
                                            Main_Frame.NavigationService.Refresh();
                                        }
                                    }
                                }

                                this.UpdateLayout();
                            };
                            ds.Invoke(ac);

                            this.Visibility = Visibility.Visible;
                            this.Topmost = true;
                            if (HelperPollTimer.IsEnabled)
                            {
                                HelperPollTimer.Stop();
                            }

                            // The menu is selected through the normal handler after the window is
                            // shown, so nothing changes if that menu is already current.
                            switch (MenuState)
                            {
                                case "OpenHome":
                                    MainMenu_Button_MouseLeftButtonDown(null, null);
                                    break;
                                case "OpenActivity":
                                    ActivityMenu_Button_MouseLeftButtonDown(null, null);
                                    break;
                            }

                            // Clearing the region marks the reply as consumed, so later ticks
                            // don't act on it again.
                            SharedMemory.ResetMemory();
                        }
                    }
                }

                // While hidden, the window depends on the helper to bring it back. If no
                // "SolneNo_AD" process is running, the app shuts down instead of staying
                // invisible.
                Process[] ps = Process.GetProcesses();

                bool existProcess = false;
                foreach (var p in ps)
                {
                    if (p.ProcessName == "SolneNo_AD")
                    {
                        existProcess = true;
                        break;
                    }
                }

                if (!existProcess)
                {
                    Application.Current.Shutdown();
                }
            }
            // This 1 ms sleep runs on the UI thread on every tick, whether or not the window is
            // hidden.
            Thread.Sleep(1);
        }

        /// <summary>
        /// Studio 종료시 공유메모리 삭제
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void StudioWindow_Closing(object sender, CancelEventArgs e)
        {
            // Any exception from disposing the region is swallowed so that the window still
            // closes.
            try
            {
                SharedMemory.Dispose();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Lets any caller ask the helper for a Start menu shortcut without a window instance. It
        /// opens its own region handle, writes "CreateStartMenuShortCut" and the selected index,
        /// starts the helper if none is running, and disposes the handle. Unlike the update
        /// hand-off, it doesn't wait for the helper to take the request or hide any window.
        /// </summary>
        public static void CreateShortCut_AD(string Kind, string SelectIndex)
        {
            SharedMemoryHelper SharedMemory = new SharedMemoryHelper();

            if (SharedMemory.OpenSharedMemory("HSSM", 2048))
            {
                SharedMemory.WriteMemory("CreateStartMenuShortCut");
                SharedMemory.WriteMemory("SelectIndex:" + SelectIndex);

                Process[] ps = Process.GetProcesses();

                bool existProcess = false;
                foreach (var p in ps)
                {
                    if (p.ProcessName == "SolneNo_AD")
                    {
                        existProcess = true;
                        break;
                    }
                }

                // Launch and error handling match the update handler, but no "/update" switch is
                // passed. On failure the request is cleared from the region.
                if (!existProcess)
                {
                    Process HSAD = new Process();
                    ProcessStartInfo ADStartInfo = new ProcessStartInfo();

                    string tempPath = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('\\');
                    tempPath += "\\SolneNo_AD.exe";

                    ADStartInfo.FileName = tempPath;
                    ADStartInfo.WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory;
                    ADStartInfo.UseShellExecute = true;

                    HSAD.StartInfo = ADStartInfo;

                    try
                    {
                        HSAD.Start();
                        IsHSADRun = true;
                    }
                    catch(System.ComponentModel.Win32Exception we)
                    {
                        SharedMemory.ResetMemory();
                        if(we.NativeErrorCode != 1223)
                        {
                            HomePageMsgBox msg = new HomePageMsgBox(we.Message);
                            msg.Show();
                        }
                    }
                }
            }

            // Dispose runs whether or not the region opened and whether or not the helper started.
            SharedMemory.Dispose();
        }

        #region Exception 로그 저장
        /// <summary>
        /// Appends the sender's type and the exception object's text to its own file. A new
        /// StreamWriter is opened in append mode for each event and closed afterwards.
        /// </summary>
        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            string StrLogPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            StrLogPath += @"\Studio_CurrentDomain_UnhandledException.txt";

            StreamWriter writer = new StreamWriter(StrLogPath, true, System.Text.Encoding.UTF8);

            writer.WriteLine("[Sender]");
            writer.WriteLine(sender.GetType().ToString());
            writer.WriteLine("");
            writer.WriteLine("[UnhandledExceptionEventArgs.ExceptionObject]");
            writer.WriteLine(e.ExceptionObject.ToString());

            writer.Close();
        }
        /// <summary>
        /// Handled is left false, so the exception still proceeds as unhandled after it is logged.
        /// The filter handler below is raised first for the same exception, so one failure can
        /// appear in both files.
        /// </summary>
        private void Dispatcher_UnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            string StrLogPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            StrLogPath += @"\Studio_Dispatcher_UnhandledException.txt";

            StreamWriter writer = new StreamWriter(StrLogPath, true, System.Text.Encoding.UTF8);

            ExceptionWrite(ref writer, e.Exception);

            writer.Close();
        }
        /// <summary>
        /// Logs each exception that reaches the dispatcher's filter stage, before the handler
        /// above, without changing whether it is caught.
        /// </summary>
        private void Dispatcher_UnhandledExceptionFilter(object sender, DispatcherUnhandledExceptionFilterEventArgs e)
        {
            string StrLogPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            StrLogPath += @"\Studio_Dispatcher_UnhandledExceptionFilter.txt";

            StreamWriter writer = new StreamWriter(StrLogPath, true, System.Text.Encoding.UTF8);

            ExceptionWrite(ref writer, e.Exception);

            writer.Close();
        }
        /// <summary>
        /// Writes the message, source, stack trace, help link and the Data collection's text, then
        /// recurses into each inner exception under a "&lt;&lt; Inner exception &gt;&gt;" marker. A
        /// chain of three exceptions therefore writes three blocks to the same writer.
        /// </summary>
        private void ExceptionWrite(ref StreamWriter writer, Exception e)
        {
            writer.WriteLine("[e.Message]");
            writer.WriteLine(e.Message);
            writer.WriteLine("");
            writer.WriteLine("[e.Source]");
            writer.WriteLine(e.Source);
            writer.WriteLine("");
            writer.WriteLine("[e.StackTrace]");
            writer.WriteLine(e.StackTrace);
            writer.WriteLine("");
            writer.WriteLine("[e.HelpLink]");
            writer.WriteLine(e.HelpLink);
            writer.WriteLine("");
            writer.WriteLine("[e.Data]");
            writer.WriteLine(e.Data.ToString());
            writer.WriteLine("");
            writer.WriteLine("");

            if (e.InnerException != null)
            {
                writer.WriteLine("<< Inner exception >>");
                ExceptionWrite(ref writer, e.InnerException);
            }
        }
        #endregion

        /// <summary>
        /// Leaving the Main or Activity menu turns off the Topmost flag that the timer set when it
        /// restored the window.
        /// </summary>
        private void MainMenu_MouseLeave(object sender, MouseEventArgs e)
        {
            this.Topmost = false;
        }

        private void ActivityMenu_MouseLeave(object sender, MouseEventArgs e)
        {
            this.Topmost = false;
        }
    }
}
