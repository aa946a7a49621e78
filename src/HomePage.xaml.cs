/*
 * Runs a WPF page that shows two groups of apps as canvases, where picking one shows its icon,
 * version and a single action button that runs, downloads or installs it. At startup the page
 * reads DPI, an option XML file and the registry to set the font size and decide which canvases
 * show, then selects the first visible one. A selection fills instance fields (paths, names,
 * tooltip) that the button, shortcut and context-menu handlers read afterwards. Downloads go into
 * the static DownloadWaiting queue, which a thread-pool worker drains one entry at a time while
 * updating shared progress controls through the dispatcher. This is why static copies of those
 * controls exist for the static download methods. Finished setups are launched, and when a
 * launched setup exits the action button is refreshed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management;
using System.Net;
using System.Net.NetworkInformation;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shell;
using System.Xml;
using Microsoft.Win32;

namespace SolneNo
{
    public partial class HomePage : Page
    {
        /// <summary>
        /// Set from the length of the matching Constants array in HomePageInit, and used as the
        /// loop bound when canvases, title margins and jump list items are set up.
        /// </summary>
        private int EssentialAppsCount = 0;             // 오피스 앱 개수(동적으로 tool tip, 단축아이콘 배치)
        private int ToolsAppsCount = 0;                 // 도구 모음 개수(동적으로 tool tip, 단축아이콘 배치)
        /// <summary>
        /// Filled by CreateJumpList during HomePageInit and handed to the application once, after
        /// all items are added.
        /// </summary>
        private JumpList SolneNo_JumpList = new JumpList();    //점프목록 추가

        /// <summary>
        /// The fields from here down to ShortCutName describe the selected app:
        /// Apps_MouseButtonDown fills them and the button, shortcut and context-menu handlers read
        /// them, so they hold only the last selection's values.
        /// </summary>
        private string AppPath = null;                  // 선택한 앱의 앱파일 경로
        private string ExecutePath = null;              // 선택한 앱의 실행파일 경로
        private string DownloadPath = null;             // 다운로드 경로
        private string DownloadName = null;             // 다운로드 이름
        private string ToolTips = null;                 // 툴팁
        /// <summary>
        /// Holds the selected canvas's Tag, e.g. "203"; static so the download worker can compare
        /// it with DownloadIndex to decide whether the visible controls belong to the entry it is
        /// processing.
        /// </summary>
        public static string SelectIndex = null;        // 선택한 앱의 인덱스
        /// <summary>
        /// Tag of the queue entry the worker is processing, or null when nothing is downloading;
        /// Cancel_Button_Change treats null as meaning a newly queued entry will start at once.
        /// </summary>
        public static string DownloadIndex = null;      // 선택한 앱의 다운로드 인덱스
        private System.Drawing.Bitmap WorkspaceBitmap = null;          // 작업공간 비트맵 이미지
        private string WorkspaceName = null;            // 작업공간 이름
        private string ShortCutName = null;             // 바로 가기 아이콘 이름

        private double GlobalFontSize = 12;              // 전체 폰트 사이즈
        /// <summary>
        /// These four flags are filled by GetDataFromOptionInfo before AppsInit runs, and AppsInit
        /// relies on them to hide canvases or swap icons.
        /// </summary>
        private bool IsTFOffice = false;                 // TFOffice 체크
        private bool IsLightSize = false;                // 경량화 체크
        private bool IsIntAddinActive = false;           // IntAddin 활성화 체크
        private bool IsNetffice = false;                 // 넷피스 체크

        /// <summary>
        /// True while a worker thread is draining the queue; Execute_Button_Click checks it so that
        /// at most one worker is queued at a time.
        /// </summary>
        public static bool IsDowning = false;           // 다운로드 체크
        /// <summary>
        /// Raised by Cancel_Button_Click during an active download, checked by Download and
        /// ProcessDownloadEach, and cleared by the worker after each queue entry.
        /// </summary>
        public static bool IsDownloadAbort = false;     // 다운로드 중단 여부
        /// <summary>
        /// Queue of AppInfo entries; entry 0 is the one being downloaded and is removed only after
        /// it finishes, so a lookup by DownloadIndex also finds the active item.
        /// </summary>
        public static System.Collections.ArrayList DownloadWaiting = new System.Collections.ArrayList();   // 다운로드 리스트

        // 오피스 앱, 도구 모음 실행 시 사용되는 프로세스
        Process[] ProcessList = new System.Diagnostics.Process[20];

        /// <summary>
        /// Border and title of the selected canvas, kept so the highlight can be moved on a new
        /// selection and restored when the pointer leaves a canvas.
        /// </summary>
        private Border PreviousSelectBorder = null;
        private TextBox PreviousSelectTitle = null;

        /// <summary>
        ///  다운로드 대기 표시
        /// </summary>
        public static System.Windows.Controls.Border DownloadWait_Text;
        /// <summary>
        /// Used as the coordinate reference when the percentage text and the waiting text are laid
        /// over the progress bar.
        /// </summary>
        public static System.Windows.Controls.StackPanel WS_Panel;

        /// <summary>
        /// 실행, 중단, 다운로드 등을 위한 프로그레스바 버튼들
        /// </summary>
        public static StackPanel MainProgress_Panel;
        public static StackPanel ExecuteButton_Panel;
        public static ProgressBar MainProgress;
        public static TextBlock MainProgress_Value;
        public static Button executeButton;
        public static Button cancelButton;
        public static TextBlock cancelButtonText;

        /// <summary>
        /// The constructor mirrors the whole page for the ar-SA culture, then wires resources and
        /// initialises the app list.
        /// </summary>
        public HomePage()
        {

            InitializeComponent();  // 클래스 초기화

            if(SolneNo.Properties.Resources.Culture.IetfLanguageTag == "ar-SA") // Right-To_Left
            {
                this.FlowDirection = System.Windows.FlowDirection.RightToLeft;
            }

            // Must run before HomePageInit, because selecting the first canvas there touches the
            // static control references assigned in ResourceInit.
            ResourceInit();

            HomePageInit();
        }
        /// <summary>
        /// Copies the generated control fields into static fields so that static methods such as
        /// ProcessDownloadEach and ProgressValue, which run without an instance on the worker
        /// thread, can reach them; also sets localized button texts.
        /// </summary>
        private void ResourceInit()
        {
            Execute_Button.Content = SolneNo.Properties.Resources.Execute_Button;
            ToolTip.Text = SolneNo.Properties.Resources.HomePage_ToolTip;
            Cancel_Button_Text.Text = SolneNo.Properties.Resources.UpdatePage_ResStr_ButtonText_Cancel;

            executeButton = Execute_Button;
            cancelButton = Cancel_Button;
            cancelButtonText = Cancel_Button_Text;

            DownloadWait_Text = DownloadWaiting_Text;
            ExecuteButton_Panel = Button_Panel;

            WS_Panel = WorkSpace_Panel;

            MainProgress = progress;
            MainProgress_Panel = ProgressBar_Panel;
            MainProgress_Value = progress_value;

            Constants.SetResource();
        }
        /// <summary>
        /// Picks a font size from the screen DPI: LogPixels first, then AppliedDPI, and -2 marks
        /// that neither value was read. Each higher DPI band lowers the size by one point.
        /// </summary>
        private void SetFontSize()
        {
            string DPIvalue = "";
            int DPI = -2;

            if (Constants.RegGetString(Registry.CurrentUser, "Control Panel\\Desktop\\", "LogPixels", ref DPIvalue))
            {
                DPI = Convert.ToInt32(DPIvalue);
            }
            else if (Constants.RegGetString(Registry.CurrentUser, "Control Panel\\Desktop\\WindowMetrics", "AppliedDPI", ref DPIvalue))
            {
                DPI = Convert.ToInt32(DPIvalue);
            }
            else
            {
                GlobalFontSize = 12;
            }
            // Worked bands: DPI 96 gives 12, 120 gives 11, 144 gives 10, 168 gives 9, 240 gives 8,
            // 288 gives 7, and anything above 288 gives 6.
            if (DPI != -2)
            {
                if (-1 < DPI && DPI <= 96)
                {
                    GlobalFontSize = 12;
                }
                else if (96 < DPI && DPI <= 120)
                {
                    GlobalFontSize = 11;
                }
                else if (120 < DPI && DPI <= 144)
                {
                    GlobalFontSize = 10;
                }
                else if (144 < DPI && DPI <= 192)
                {
                    GlobalFontSize = 9;
                }
                else if (192 < DPI && DPI <= 240)
                {
                    GlobalFontSize = 8;
                }
                else if (240 < DPI && DPI <= 288)
                {
                    GlobalFontSize = 7;
                }
                else
                {
                    GlobalFontSize = 6;
                }
            }
            else
            {
                GlobalFontSize = 12;
            }
        }
        /// <summary>
        /// Only reports a missing install path; the path itself is fetched again from Constants
        /// wherever it is needed.
        /// </summary>
        private void SetInstallPath()
        {
            //설치 경로 가져오기
            if (Constants.GetInstallPath() == null)
            {
                MessageBox.Show("Find error InstallPath!", "Error", MessageBoxButton.OK);
            }
        }
        /// <summary>
        /// Reads the TFOffice and LightSize options and a server URL from OptionInfo.xml, checks
        /// the registry for the fixed product ID, and then derives IsIntAddinActive from the two
        /// options.
        /// </summary>
        private void GetDataFromOptionInfo() // OptionInfo.xml에서 경량화, TFOffice 여부 등 체크
        {
            XmlDocument doc = new XmlDocument();

            //AppData\Common\SolneNo\OptionInfo.xml에서 TFOffice, 경량화 옵션 체크
            try
            {
                bool IsPreInstalled = false;
                string CommonPath = System.Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData); //로컬 앱 경로
                // The copy under the roaming AppData folder wins when present; the file under the
                // install path is loaded only when that copy is missing.
                if (Directory.Exists(CommonPath + Constants.GetAppdataCommonPath()) && File.Exists(CommonPath + Constants.GetAppdataCommonPath() + @"\OptionInfo.xml")) //인스톨러 선행 설치된 버전 확인
                {
                    doc.Load(CommonPath + Constants.GetAppdataCommonPath() + @"\OptionInfo.xml");
                    IsPreInstalled = true;
                }

                if (!IsPreInstalled)
                {
                    doc.Load(Constants.GetInstallPath() + Constants.GetBinOptionInfoPath());
                }


                try
                {
                    // Any attribute equal to "1" on any TFOffice node turns the flag on; nothing
                    // here turns it back off, so it keeps its default of false otherwise.
                    XmlNodeList nodeList = doc.SelectNodes("/root/Common/OptionInfo/TFOffice");
                    foreach (XmlNode node in nodeList)
                    {
                        foreach (XmlAttribute att in node.Attributes)
                        {
                            if (att.Value == "1")
                            {
                                IsTFOffice = true;
                            }
                        }
                    }
                }
                catch (Exception)
                {
                    IsTFOffice = false;
                }

                try
                {
                    XmlNodeList lightlist = doc.SelectNodes("/root/Common/OptionInfo/LightSize");
                    foreach (XmlNode node in lightlist)
                    {
                        foreach (XmlAttribute att in node.Attributes)
                        {
                            if (att.Value == "1")
                            {
                                IsLightSize = true;
                            }
                        }
                    }
                }
                catch (Exception)
                {
                    IsLightSize = false;
                }

            }
            catch (Exception)
            {
                IsTFOffice = false;
            }

            //넷피스 여부 확인
            try
            {
                string productID = null;
                // 현재 설치된 netffice가 기관계약용이면 product ID로 확인
                if (Constants.RegGetString(Registry.LocalMachine, Constants.regNetfficePath, "productID", ref productID))
                {
                    if (productID == "4148020-3054242-8231568-1845463")
                    {
                        IsNetffice = true;
                    }
                }
            }
            catch (Exception)
            {
            }

            //넷피스 주소 변경 체크
            try
            {
                // Every non-empty attribute on these nodes replaces the URL with its value plus
                // "/download", so with several attributes the last one read wins.
                XmlNodeList nodeList = doc.SelectNodes("/root/Common/OptionInfo/NetfficeTestServer");
                foreach (XmlNode node in nodeList)
                {
                    foreach (XmlAttribute att in node.Attributes)
                    {
                        if (att.Value != null && att.Value != "")
                        {
                            Constants.MalangMalangDramezaSpaceUrl = att.Value + "/download"; //지정된 서버 주소로 변경
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

            // 경량과 통합설치를 체크하여 통합설치의 IntAddin을 다운로드 여부 체크
            if (IsTFOffice || !IsLightSize) // TFOffice이거나 weboffice(경량)를 선택하지 않은 경우 필요 없음
            {
                IsIntAddinActive = false;
            }
            else //Office Float
            {
                IsIntAddinActive = true;
            }
        }
        /// <summary>
        /// For each name in AppsArray it finds the canvas and sets its visibility from the install
        /// state and the option flags, then styles the visible ones. It writes ExecutePath as a
        /// scratch value, which Apps_MouseButtonDown later recomputes. FirstSelectedCanvas is
        /// passed by ref so that a second call continues from the first call's result.
        /// </summary>
        private void AppsInit(int AppsCount, StackPanel Apps_Panel, string[] AppsArray, string[] AppsPath, string[] AppsDownloadURL, string Type, ref Canvas FirstSelectedCanvas) //초기 앱 가시성 및 아이콘 등 설정
        {
            for (int i = 0; i < AppsCount; i++)
            {
                object c = Apps_Panel.FindName(AppsArray[i]);
                if (c != null)
                {
                    Canvas canvas = (Canvas)c;
                    if (canvas != null)
                    {
                        // The canvas Tag is the app index string that the IntAddin and TFOffice
                        // lists and Apps_MouseButtonDown all use.
                        string Canvastag = canvas.Tag.ToString();

                        // 앱의 ExecutePath 찾기
                        string AppFile = AppsPath[i];
                        // Visibility rule: the canvas shows if the executable exists. If it is
                        // missing but has a download URL, it shows, except that IntAddin apps show
                        // only when IsIntAddinActive. With neither the executable nor a URL, it is
                        // hidden.
                        ExecutePath = GetExecutePath(AppFile);

                        // 앱의 실행 파일 및 다운로드 파일 경로 체크
                        if (File.Exists(ExecutePath))
                        {
                            canvas.Visibility = Visibility.Visible;
                        }
                        else if (AppsDownloadURL[i] != null)
                        {
                            if (Constants.IntAddinAppsIndex.Contains(Canvastag))
                            {
                                if (IsIntAddinActive)
                                {
                                    canvas.Visibility = Visibility.Visible;
                                }
                                else
                                {
                                    canvas.Visibility = Visibility.Hidden;
                                }
                            }
                            else
                            {
                                canvas.Visibility = Visibility.Visible;
                            }
                        }
                        else
                        {
                            canvas.Visibility = Visibility.Hidden;
                        }

                        //TFOffice 버전에서 보이지 않을 앱들.
                        if ((canvas.Visibility == Visibility.Visible) && IsTFOffice && Constants.TFOfficeExceptAppsIndex.Contains(Canvastag))
                        {
                            canvas.Visibility = Visibility.Hidden;
                        }

                        if (canvas.Visibility == Visibility.Visible)
                        {
                            //캔버스, 경우에 따라 아이콘 업데이트(오피스 앱)
                            var Cimage = canvas.Children.OfType<Image>().FirstOrDefault();
                            IntPtr hBitmap;
                            ImageSource bitmapSource;

                            // The Type check is needed because i indexes the essential icon array;
                            // a tools canvas with the same i must not take an essential icon.
                            if (Type == "Essential" && Constants.EssentialAppsNetfficeIcon[i] != null && IsNetffice)
                            {
                                // GetHbitmap creates a GDI bitmap. Once WPF has its own copy in
                                // bitmapSource, the handle is released with DeleteObject, so
                                // repeated calls do not pile up GDI handles.
                                hBitmap = Constants.EssentialAppsNetfficeIcon[i].GetHbitmap();
                                bitmapSource = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(hBitmap, IntPtr.Zero, Int32Rect.Empty, System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
                                IconUtil.DeleteObject(hBitmap);
                                Cimage.Source = bitmapSource;
                            }

                            // 캔버스, 앱 이름(RichTextBox)
                            var Ctext = canvas.Children.OfType<TextBox>().FirstOrDefault();
                            if (Ctext != null)
                            {
                                Ctext.FontSize = GlobalFontSize;
                            }

                            // 작업공간의 앱 초기앱 선택
                            if (FirstSelectedCanvas == null)
                            {
                                FirstSelectedCanvas = canvas;
                            }

                            // 아랍어 미러링
                            if (SolneNo.Properties.Resources.Culture.IetfLanguageTag == "ar-SA")
                            {
                                // Scaling X by -1 about the centre (0.5, 0.5) flips the icon
                                // horizontally in place instead of moving it out of its slot.
                                Cimage.RenderTransformOrigin = new System.Windows.Point(0.5, 0.5);
                                ScaleTransform flipTrans = new ScaleTransform();
                                flipTrans.ScaleX = -1;
                                Cimage.RenderTransform = flipTrans;
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Order matters: font size and option flags must be set before AppsInit reads them, and
        /// the install path is checked first because the later steps build paths from it.
        /// </summary>
        private void HomePageInit()
        {
            // 오피스 앱, 도구 모음 Visibility, 설치 경로 초기화
            EssentialAppsCount = Constants.EssentialAppsArray.Length;
            ToolsAppsCount = Constants.ToolsAppsArray.Length;

            //설치경로 찾기
            SetInstallPath();

            //폰트 적용
            SetFontSize();

            //OptionInfo에서 TFOffice, LightSize, IntAddinActive, IsNetffice, NetfficeTestServer 체크
            GetDataFromOptionInfo();

            // 선택한 앱 없을 시 첫번째 앱으로 선택
            Canvas FirstSelectedCanvas = null;
            AppsInit(EssentialAppsCount, Essential_Panel, Constants.EssentialAppsArray, Constants.EssentialAppsPath, Constants.EssentialAppsDownloadURL, "Essential", ref FirstSelectedCanvas);
            AppsInit(ToolsAppsCount, Tools_Panel, Constants.ToolsAppsArray, Constants.ToolsAppsPath, Constants.ToolsAppsDownloadURL, "Tools", ref FirstSelectedCanvas);

            
            // No download is active at startup. The workspace stays hidden unless a visible canvas
            // is selected below, because Apps_MouseButtonDown is what shows it.
            DownloadIndex = null;
            WorkSpace_Panel.Visibility = System.Windows.Visibility.Hidden;

            if (FirstSelectedCanvas != null)
            {
                // Passing null event args skips the double-click check, so startup only selects
                // the app and never launches it.
                Apps_MouseButtonDown(FirstSelectedCanvas, null);
            }

            // 점프목록 추가     
            for (int i = 0; i < EssentialAppsCount; i++)
            {
                CreateJumpList("오피스 앱",
                                 Constants.EssentialAppsName[i],
                                 Constants.EssentialAppsToolTip[i],
                                 Constants.EssentialAppsPath[i]);
            }
            JumpList.SetJumpList(Application.Current, SolneNo_JumpList);

        }

        /// <summary>
        /// Decodes the canvas Tag into a group (the hundreds digit) and an array slot (the last two
        /// digits). For example, "105" is essential slot 5 and "203" is tools slot 3. It then
        /// refreshes the selection fields, the button state, the highlight and the workspace
        /// details.
        /// </summary>
        private void Apps_MouseButtonDown(object sender, MouseButtonEventArgs e)
        {
            Canvas CanvasTemp = (Canvas)sender;
            SelectIndex = CanvasTemp.Tag.ToString();
            int TIndex = Convert.ToInt32(SelectIndex);

            switch (TIndex / 100)
            {
                case 1:                                             // 오피스 앱
                    AppPath = Constants.EssentialAppsPath[TIndex % 100];
                    DownloadPath = Constants.EssentialAppsDownloadURL[TIndex % 100];
                    DownloadName = Constants.EssentialAppsArray[TIndex % 100];
                    ToolTips = Constants.EssentialAppsToolTip[TIndex % 100];
                    if (IsNetffice)
                    {
                        WorkspaceBitmap = Constants.EssentialAppsNetfficeIcon[TIndex % 100];
                    }
                    else
                    {
                        WorkspaceBitmap = Constants.EssentialAppsImagePng[TIndex % 100];
                    }
                    WorkspaceName = Constants.EssentialAppsName[TIndex % 100];
                    ShortCutName = Constants.EssentialShortCutName[TIndex % 100];                    
                    break;
                case 2:                                             // 도구 모음
                    AppPath = Constants.ToolsAppsPath[TIndex % 100];
                    DownloadPath = Constants.ToolsAppsDownloadURL[TIndex % 100];
                    DownloadName = Constants.ToolsAppsArray[TIndex % 100];
                    ToolTips = Constants.ToolsAppsToolTip[TIndex % 100];
                    WorkspaceBitmap = Constants.ToolsAppsImagePng[TIndex % 100];
                    WorkspaceName = Constants.ToolsAppsName[TIndex % 100];
                    ShortCutName = Constants.ToolsShortCutName[TIndex % 100];
                    break;
                // Any other hundreds digit only shows an error box; the selection fields keep
                // their previous values.
                default:
                    MessageBox.Show("Get Apps Path Error!", "Error", MessageBoxButton.OK);
                    break;
            }

            //ExecutePath 정의
            ExecutePath = GetExecutePath(AppPath);

            // 통합 다운로드 인덱스로 변경
            if (Constants.IntAddinAppsIndex.Contains(TIndex.ToString()))
            {
                DownloadName = Constants.IntAddinSetup;
            }

            // 다운로드 대기(중) 여부 판단
            bool IsWaiting = false;
            // An IntAddin app counts as waiting whenever the shared package is downloading; any
            // other app counts as waiting only when its own tag is in the queue.
            if (DownloadWaiting != null)
            {
                if (Constants.IntAddinAppsIndex.Contains(SelectIndex) && Constants.IsIntAddinDownloading())
                {
                    // 통합 다운로드, 클릭한 오피스앱이 통합 다운로드에 있으면 다운로드 대기 중(프로그레스 바)
                    IsWaiting = true;
                }
                else
                {
                    // 다운로드 대기 중(프로그레스바)
                    foreach (AppInfo Element in DownloadWaiting)
                    {
                        if (Element.DownloadIndex == SelectIndex)
                        {
                            IsWaiting = true;
                            break;
                        }
                    }
                }
            }

            // 다운로드 대기(중)이 아닌 경우                   
            if (!IsWaiting)
            {
                //프로그래스 바 & 실행 버튼 활성화
                Application.Current.Dispatcher.Invoke(new Action(() => {
                    // Not waiting: the progress overlay is hidden and the action button returns,
                    // and Execute_Button_Change then chooses Execute, Download or Install.
                    MainProgress_Panel.Visibility = Visibility.Hidden;
                    MainProgress.Visibility = Visibility.Visible;
                    MainProgress_Value.Visibility = Visibility.Hidden;
                    ExecuteButton_Panel.Visibility = Visibility.Visible;
                    DownloadWait_Text.Visibility = Visibility.Hidden;
                }));
                Execute_Button_Change();
                UpdateLayout();
            }
            else    // 다운로드 대기(중) 인 경우
            {
                //프로그레스 바 & 캔슬 버튼 활성화
                Cancel_Button_Change();
            }

            // ToolTip 변경 부분
            Execute_ToolTip.SetValue(TextBlock.TextProperty, ToolTips);
            // Only a real double left-click launches; programmatic calls pass null and Space key
            // selection never has a ClickCount of 2. The fields are already updated at this point,
            // so the click acts on this canvas.
            if (e != null && e.LeftButton == MouseButtonState.Pressed && e.ClickCount == 2)
            {
                Execute_Button_Click(null, null);
            }


            // The previous selection's border is hidden and its title set to "Off"; the "Checked"
            // tag on the new border is what Apps_PreviewKeyDown reads before Return runs the app.
            var Cborder = CanvasTemp.Children.OfType<Border>().FirstOrDefault();
            var Ctitle = CanvasTemp.Children.OfType<TextBox>().FirstOrDefault();
            if (Cborder != null)
            {
                if (PreviousSelectBorder != null)
                {
                    PreviousSelectBorder.Visibility = System.Windows.Visibility.Hidden;
                    PreviousSelectTitle.Tag = "Off";
                }
                Cborder.Visibility = System.Windows.Visibility.Visible;
                Cborder.Tag = "Checked";
                Ctitle.Tag = "On";
                PreviousSelectBorder = Cborder;
                PreviousSelectTitle = Ctitle;
            }

            if (WorkSpace_Panel.Visibility == Visibility.Hidden)
            {
                WorkSpace_Panel.Visibility = Visibility.Visible;
            }

            IntPtr hBitmap;
            ImageSource bitmapSource;

            if (WorkspaceBitmap != null)
            {

                // Same GDI handling as in AppsInit: the handle is deleted once WPF holds its own
                // copy.
                hBitmap = WorkspaceBitmap.GetHbitmap();
                bitmapSource = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(hBitmap, IntPtr.Zero, Int32Rect.Empty, System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
                IconUtil.DeleteObject(hBitmap);

                WorkSpace_Icon.Source = bitmapSource;
            }

            // The version is hidden for the three titles launched with a URL argument, since
            // GetExecutePath can return a browser path for them and that file's version would be
            // shown instead.
            if (ExecutePath != null && File.Exists(ExecutePath) && ShortCutName != SolneNo.Properties.Resources.HomePage_Netffice24Title && ShortCutName != SolneNo.Properties.Resources.HomePage_TalretecTTTitle && ShortCutName != SolneNo.Properties.Resources.HomePage_MalangMalangPlatfomTitle)
            {
                FileVersionInfo FileVersion = FileVersionInfo.GetVersionInfo(ExecutePath);
                WorkSpace_Version.Visibility = Visibility.Visible;
                WorkSpace_Version.Text = SolneNo.Properties.Resources.Version + " " + FileVersion.FileVersion;
            }
            else
            {
                WorkSpace_Version.Visibility = Visibility.Hidden;
            }
            if (WorkspaceName != null)
            {
                WorkSpace_Name.Text = WorkspaceName;
            }
        }

        /// <summary>
        /// Shows the border on hover, but the selected canvas keeps its "Checked" tag so Return
        /// still works on it.
        /// </summary>
        private void Apps_MouseEnter(object sender, MouseEventArgs e)
        {
            Canvas CanvasTemp = (Canvas)sender;
            var Cborder = CanvasTemp.Children.OfType<Border>().FirstOrDefault();
            var Ctitle = CanvasTemp.Children.OfType<TextBox>().FirstOrDefault();
            Cborder.Visibility = System.Windows.Visibility.Visible;
            if (PreviousSelectBorder != Cborder)
            {
                Cborder.Tag = "Hover";
                Ctitle.Tag = "On";
            }
        }

        /// <summary>
        /// Leaving hides this canvas's border even if it is the selected one; the check below then
        /// shows the selected border again, so the selection highlight survives hovering across
        /// canvases.
        /// </summary>
        private void Apps_MouseLeave(object sender, MouseEventArgs e)
        {
            Canvas CanvasTemp = (Canvas)sender;
            var Cborder = CanvasTemp.Children.OfType<Border>().FirstOrDefault();
            var Ctitle = CanvasTemp.Children.OfType<TextBox>().FirstOrDefault();
            Cborder.Visibility = System.Windows.Visibility.Hidden;
            Ctitle.Tag = "Off";
            if (PreviousSelectBorder != null && PreviousSelectBorder.Visibility != System.Windows.Visibility.Visible)
            {
                PreviousSelectBorder.Visibility = System.Windows.Visibility.Visible;
                PreviousSelectTitle.Tag = "On";
            }
        }

        /// <summary>
        /// Keyboard focus reuses the hover visuals; the mouse handlers ignore their event argument,
        /// so null is accepted.
        /// </summary>
        private void Apps_GotFocus(object sender, RoutedEventArgs e)
        {
            Apps_MouseEnter(sender, null);
        }

        private void Apps_LostFocus(object sender, RoutedEventArgs e)
        {
            Apps_MouseLeave(sender, null);
        }

        /// <summary>
        /// Return runs the app only if this canvas is the checked one, and Space selects it the
        /// same way a click does, without the double-click path.
        /// </summary>
        private void Apps_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            Canvas SelectedCanvas = (Canvas)sender;
            Border Cborder = SelectedCanvas.Children.OfType<Border>().FirstOrDefault();
            if (e.Key == Key.Return)
            {
                if (Cborder.Tag.ToString() == "Checked")
                {
                    Execute_Button_Click(null, null);
                }
            }
            if (e.Key == Key.Space)
            {
                Apps_MouseButtonDown(sender, null);
            }
        }

        /// <summary>
        /// Acts on the Tag that Execute_Button_Change last set: "Execute" launches the app,
        /// "Download" queues the package, and "Install" runs the downloaded setup.
        /// </summary>
        private void Execute_Button_Click(object sender, RoutedEventArgs e)
        {

            if (executeButton.Tag.ToString() == "Execute")
            {
                if (ExecutePath != null && File.Exists(ExecutePath))
                {
                    // Any running process with the update name is killed before launching, and the
                    // working directory is the executable's folder with its trailing backslash,
                    // e.g. "C:\A\b.exe" gives "C:\A\".
                    UpdateProcessClose();
                    string WorkingDirectory = ExecutePath.Substring(0, ExecutePath.LastIndexOf('\\') + 1);
                    string Argument = "";

                    // The three URL-launched titles pass their address as the argument; the first
                    // one does so only when its own program is not installed and ExecutePath
                    // points to a browser.
                    if (ShortCutName == SolneNo.Properties.Resources.HomePage_Netffice24Title && !Constants.IsNetfficeInstalled)
                        Argument = Constants.MalangMalangDramezaSpaceUrl;

                    if (ShortCutName == SolneNo.Properties.Resources.HomePage_TalretecTTTitle)
                        Argument = Constants.MalangMalngTalretecTTUrl;

                    if (ShortCutName == SolneNo.Properties.Resources.HomePage_MalangMalangPlatfomTitle)
                        Argument = Constants.MalangMalngPlatfomUrl;

                    RunProcess(ExecutePath, WorkingDirectory, Argument, true);
                }
            }
            else if (executeButton.Tag.ToString() == "Download")
            {
                if (DownloadPath != null)
                {
                    AppInfo tAppInfo = new AppInfo();
                    // The shared IntAddin package gets its URL from
                    // Constants.PrepareIntAddinSetup; every other app uses the URL captured at
                    // selection.
                    if (DownloadName == Constants.IntAddinSetup)
                        tAppInfo.UpdateURL = Constants.PrepareIntAddinSetup();
                    else
                        tAppInfo.UpdateURL = DownloadPath;
                    tAppInfo.Product = DownloadName;
                    tAppInfo.DownloadIndex = SelectIndex;
                    bool DowningThisFile = false;

                    // Entries are matched by URL, so the shared IntAddin package is queued only
                    // once no matter which of its apps asked for it.
                    foreach (AppInfo Element in DownloadWaiting)
                    {
                        if (Element.UpdateURL == tAppInfo.UpdateURL)
                        {
                            DowningThisFile = true;
                        }
                    }

                    if (!DowningThisFile)
                    {
                        if (DownloadName == Constants.IntAddinSetup)
                        {
                            // Records which tag queued the shared package, so Cancel_Button_Click
                            // can find that entry when another IntAddin app is selected.
                            Constants.IntAddinIndex = SelectIndex;
                        }
                        DownloadWaiting.Add(tAppInfo);

                        Cancel_Button_Change();

                        // A worker is started only when none is running; a running worker picks up
                        // this entry because it loops until the queue is empty.
                        if (!IsDowning)
                        {
                            IsDowning = true;
                            ThreadPool.QueueUserWorkItem(ProcessDownloadThread);
                        }
                    }
                }
            }
            else if (executeButton.Tag.ToString() == "Install")
            {
                // No working directory is passed, so RunProcess attaches the Exited handler and
                // the button is refreshed after the setup closes.
                if (File.Exists(Constants.AppDownloadDir + DownloadName + "_Setup.exe"))
                {
                    RunProcess(Constants.AppDownloadDir + DownloadName + "_Setup.exe", null, null, false);
                }
            }
        }
        /// <summary>
        /// Tag "Cancel" means the selected app is the active download, so only the abort flag is
        /// raised and the worker removes the entry. Tag "WaitCancel" removes the still-queued entry
        /// directly.
        /// </summary>
        private void Cancel_Button_Click(object sender, RoutedEventArgs e)
        {
            //다운로드 중지
            if (cancelButton.Tag.ToString() == "Cancel")
            {
                IsDownloadAbort = true;
            }
            else if (DownloadWaiting != null)
            {
                int Target = 0;

                if (Constants.IntAddinAppsIndex.Contains(SelectIndex))
                {
                    //통합설치 다운로드 목록에서 삭제
                    Target = 0;
                    foreach (AppInfo Element in DownloadWaiting)
                    {
                        if (Element.DownloadIndex == Constants.IntAddinIndex)
                        {
                            // Breaking right after RemoveAt stops the loop before the ArrayList
                            // enumerator would notice the change on its next step; Target tracks
                            // the position because foreach gives no index.
                            DownloadWaiting.RemoveAt(Target);

                            MainProgress_Panel.Visibility = Visibility.Hidden;
                            MainProgress.Visibility = Visibility.Visible;
                            ExecuteButton_Panel.Visibility = Visibility.Visible;
                            DownloadWait_Text.Visibility = Visibility.Hidden;
                            Constants.IntAddinIndex = ""; //통합설치 아이콘 삭제

                            break;
                        }
                        Target += 1;
                    }
                }
                else
                {
                    //다운로드 목록에서 삭제
                    Target = 0;
                    foreach (AppInfo Element in DownloadWaiting)
                    {
                        if (Element.DownloadIndex == SelectIndex)
                        {
                            DownloadWaiting.RemoveAt(Target);

                            MainProgress_Panel.Visibility = Visibility.Hidden;
                            MainProgress.Visibility = Visibility.Visible;
                            ExecuteButton_Panel.Visibility = Visibility.Visible;
                            DownloadWait_Text.Visibility = Visibility.Hidden;
                            break;
                        }
                        Target += 1;
                    }
                }
            }
            // Runs after either branch, so the button reflects the file state again; after an
            // abort the worker also resets the controls once Download returns.
            Execute_Button_Change();
        }
        /// <summary>
        /// Picks the button state from the files on disk. A null ExecutePath disables the button
        /// but keeps its old text and tag. A missing executable with no URL gives a disabled
        /// Execute. A downloaded setup named AppDownloadDir + DownloadName + "_Setup.exe" gives
        /// Install, otherwise Download. An existing executable gives Execute.
        /// </summary>
        private void Execute_Button_Change()
        {
            // Execute Button Change
            Application.Current.Dispatcher.Invoke(new Action(() => {
                executeButton.Visibility = Visibility.Visible;

                if (ExecutePath == null)
                {
                    executeButton.IsEnabled = false;
                }
                else if (!File.Exists(ExecutePath))
                {
                    if (DownloadPath == null)
                    {
                        executeButton.Content = SolneNo.Properties.Resources.Execute_Button;
                        executeButton.Tag = "Execute";
                        executeButton.IsEnabled = false;
                    }
                    else
                    {
                        if (File.Exists(Constants.AppDownloadDir + DownloadName + "_Setup.exe"))
                        {
                            executeButton.Content = SolneNo.Properties.Resources.Install_Button;
                            executeButton.Tag = "Install";
                            executeButton.IsEnabled = true;
                        }
                        else
                        {
                            executeButton.Content = SolneNo.Properties.Resources.Download_Button;
                            executeButton.Tag = "Download";
                            executeButton.IsEnabled = true;
                        }
                    }
                }
                else
                {
                    executeButton.Content = SolneNo.Properties.Resources.Execute_Button;
                    executeButton.Tag = "Execute";
                    executeButton.IsEnabled = true;
                }
            }));
        }
        /// <summary>
        /// "Cancel" with a live progress bar is chosen when the selection is the active download,
        /// when nothing is downloading yet (the entry just queued will start first), or when both
        /// are IntAddin apps sharing the package; otherwise "WaitCancel" with the waiting text.
        /// </summary>
        private void Cancel_Button_Change()
        {
            // Cencel Button Change
            if ((SelectIndex == DownloadIndex || DownloadIndex == null) ||
                 (Constants.IntAddinAppsIndex.Contains(SelectIndex) &&
                  Constants.IsIntAddinDownloading() && Constants.IntAddinAppsIndex.Contains(DownloadIndex))
               )
            {
                cancelButtonText.Text = SolneNo.Properties.Resources.UpdatePage_ResStr_ButtonText_Cancel;
                cancelButton.Tag = "Cancel";
                cancelButton.IsEnabled = true;

                Application.Current.Dispatcher.Invoke(new Action(() => {
                    MainProgress_Panel.Visibility = Visibility.Visible;
                    MainProgress.Visibility = Visibility.Visible;
                    MainProgress_Value.Visibility = Visibility.Visible;
                    // The overlay is aligned by translating the progress panel's origin into
                    // WS_Panel coordinates and adding WS_Panel's margin; ActualWidth and
                    // ActualHeight are zero until layout has run.
                    MainProgress_Value.Width = MainProgress.ActualWidth;
                    Point Position = MainProgress_Panel.TranslatePoint(new Point(0, 0), WS_Panel);
                    MainProgress_Value.Margin = new Thickness(Position.X + WS_Panel.Margin.Left, Position.Y + WS_Panel.Margin.Top, 0, 0);
                    ExecuteButton_Panel.Visibility = Visibility.Hidden;
                    DownloadWait_Text.Visibility = Visibility.Hidden;
                }));
            }
            else
            {
                cancelButtonText.Text = SolneNo.Properties.Resources.UpdatePage_ResStr_ButtonText_Cancel;
                cancelButton.Tag = "WaitCancel";
                cancelButton.IsEnabled = true;

                Application.Current.Dispatcher.Invoke(new Action(() => {
                    MainProgress_Panel.Visibility = Visibility.Visible;
                    MainProgress.Visibility = Visibility.Visible;
                    MainProgress_Value.Visibility = Visibility.Hidden;
                    DownloadWait_Text.Visibility = Visibility.Visible;
                    // The waiting text takes the bar's size and position so it covers the bar,
                    // which is then hidden.
                    DownloadWait_Text.Width = MainProgress.ActualWidth;
                    DownloadWait_Text.Height = MainProgress.ActualHeight;
                    Point Position = MainProgress_Panel.TranslatePoint(new Point(0, 0), WS_Panel);
                    DownloadWait_Text.Margin = new Thickness(Position.X + WS_Panel.Margin.Left, Position.Y + WS_Panel.Margin.Top, 0, 0);
                    ExecuteButton_Panel.Visibility = Visibility.Hidden;
                    MainProgress.Visibility = Visibility.Hidden;
                }));
            }
            UpdateLayout();
        }

        /// <summary>
        /// Drains the queue head-first on a thread-pool thread; every UI change goes through
        /// Dispatcher.Invoke, and each entry is removed only after it has been processed and any
        /// setup launched.
        /// </summary>
        private void ProcessDownloadThread(object obj)
        {
            IsDowning = true;

            // DownloadWaiting List 크기가 0이 될 때까지 다운로드 반복
            while (DownloadWaiting.Count != 0)
            {
                AppInfo TargetInfo = (AppInfo)DownloadWaiting[0];
                bool IsDownloaded = false;

                // 각각 다운로드 프로세스 진행
                DownloadIndex = TargetInfo.DownloadIndex;
                IsDownloaded = ProcessDownloadEach(TargetInfo);

                // Resets the bar to 0% so the next entry starts from zero.
                ProgressValue(0, 100, 2);

                // UI Refresh
                //다운로드A, 이동B:다운로드 -> 실행버튼 전환
                //다운로드A, 이동C:다운로드 -> 실행버튼 전환 + progress해제
                //다운로드A, 이동A:다운로드 -> 실행버튼 전환 + progress해제

                if (DownloadIndex == SelectIndex && IsDownloaded != false || (IsDownloaded && Constants.IntAddinAppsIndex.Contains(SelectIndex) && Constants.IntAddinAppsIndex.Contains(DownloadIndex)))
                {
                    Application.Current.Dispatcher.Invoke(new Action(() => {
                        executeButton.Visibility = Visibility.Visible;
                        executeButton.Content = SolneNo.Properties.Resources.Install_Button;
                        executeButton.Tag = "Install";
                        executeButton.IsEnabled = true;
                        ExecuteButton_Panel.Visibility = Visibility.Visible;
                        MainProgress_Panel.Visibility = Visibility.Hidden;
                        MainProgress.Visibility = Visibility.Visible;
                        MainProgress_Value.Visibility = Visibility.Hidden;
                        DownloadWait_Text.Visibility = Visibility.Hidden;
                    }));
                }
                else if ((DownloadIndex == SelectIndex && IsDownloaded == false) || (IsDownloaded == false && Constants.IntAddinAppsIndex.Contains(SelectIndex) && Constants.IntAddinAppsIndex.Contains(DownloadIndex)))
                {
                    Application.Current.Dispatcher.Invoke(new Action(() => {
                        executeButton.Visibility = Visibility.Visible;
                        executeButton.Content = SolneNo.Properties.Resources.Download_Button;
                        executeButton.Tag = "Download";
                        executeButton.IsEnabled = true;
                        ExecuteButton_Panel.Visibility = Visibility.Visible;
                        MainProgress_Panel.Visibility = Visibility.Hidden;
                        MainProgress.Visibility = Visibility.Visible;
                        MainProgress_Value.Visibility = Visibility.Hidden;
                        DownloadWait_Text.Visibility = Visibility.Hidden;
                    }));
                }

                // 프로세스 실행
                // 다운로드 완료 시 실행
                if (IsDownloaded && File.Exists(Constants.AppDownloadDir + TargetInfo.Product + "_Setup.exe"))
                {
                    RunProcess(Constants.AppDownloadDir + TargetInfo.Product + "_Setup.exe", null, null, false);
                }

                //다운로드 목록에서 다운로드 완료된 앱 제거 (UI 스레드가 목록을 도는 중에 바뀌지 않도록 UI 스레드에서)
                DownloadIndex = null;
                IsDownloadAbort = false;
                Application.Current.Dispatcher.Invoke(new Action(() => DownloadWaiting.RemoveAt(0)));
            }
            IsDowning = false;
        }

        /// <summary>
        /// Returns true without downloading when the setup file already exists. Otherwise it shows
        /// the progress bar if the entry is the selected app, downloads, and reports failures that
        /// were not caused by an abort.
        /// </summary>
        static public bool ProcessDownloadEach(AppInfo TargetInfo)
        {
            bool IsDownloaded = false;

            if (File.Exists(Constants.AppDownloadDir + TargetInfo.Product + "_Setup.exe"))
            {
                IsDownloaded = true;
            }
            else
            {
                if (IsDownloadAbort)
                {
                    return IsDownloaded; //false
                }

                // 다운로드
                if (DownloadIndex == SelectIndex)
                {
                    Application.Current.Dispatcher.Invoke(new Action(() => {
                        cancelButtonText.Text = SolneNo.Properties.Resources.UpdatePage_ResStr_ButtonText_Cancel;
                        cancelButton.Tag = "Cancel";
                        cancelButton.IsEnabled = true;
                        MainProgress_Panel.Visibility = Visibility.Visible;
                        MainProgress.Visibility = Visibility.Visible;
                        MainProgress_Value.Visibility = Visibility.Visible;
                        DownloadWait_Text.Visibility = Visibility.Hidden;
                        MainProgress_Value.Width = MainProgress.ActualWidth;
                        Point Position = MainProgress_Panel.TranslatePoint(new Point(0, 0), WS_Panel);
                        MainProgress_Value.Margin = new Thickness(Position.X + WS_Panel.Margin.Left, Position.Y + WS_Panel.Margin.Top, 0, 0);
                    }));
                }
                IsDownloaded = Download(TargetInfo);
                if (IsDownloaded)
                {
                    Application.Current.Dispatcher.Invoke(new Action(() => {
                        MainProgress.Value = 100;
                        MainProgress_Value.Text = "100%";
                    }));
                }
                else
                {
                    if (IsDownloadAbort)
                    {
                        return IsDownloaded; //false
                    }
                    else
                    {
                        // Invoke is synchronous and ShowDialog is modal, so the worker waits until
                        // the user closes the failure box before moving to the next entry.
                        Application.Current.Dispatcher.Invoke(new Action(() => {
                            Window Msg = new HomePageMsgBox("HomepageAppDownloadFailed");
                            Msg.ShowDialog();
                        }));
                    }
                }
            }

            return IsDownloaded;
        }

        /// <summary>
        /// Finds a slot in ProcessList: the first empty slot, or the first whose process has exited
        /// or whose state can no longer be read, which is closed and reused. Running processes are
        /// skipped. It then starts FileName with the given options.
        /// </summary>
        private void RunProcess(string FileName, string WorkingDirectory, string Argument, bool UseShellExecute)
        {
            int index = 0;
            foreach (Process p in ProcessList)
            {
                if (p == null)
                {
                    break;
                }
                try
                {
                    if (p.HasExited)
                    {
                        ProcessList[index].Close();
                        break;
                    }
                    else
                    {
                        //Process Running
                    }
                }
                catch (Exception)
                {
                    // HasExited throws on a Process that was already closed, for example by
                    // DownloadedProcess_Exited, so such a slot is closed again and reused.
                    ProcessList[index].Close();
                    break;
                }
                index += 1;
            }


            ProcessList[index] = new Process();
            ProcessStartInfo psi = new ProcessStartInfo();


            if (FileName != null && FileName != "")
            {
                psi.FileName = FileName;
                // The shared IntAddin setup always gets this argument, which replaces whatever the
                // caller passed.
                if (FileName.Contains(Constants.IntAddinSetup)) //통합 다운로드이면 설치 마법사 띄우지 않는 옵션 추가
                {
                    Argument = "/OneClick /NoCancel";
                }
            }
            else
            {
                return;
            }


            // 다운로드만 한 얘들은 실행 후 실행 버튼 갱신
            if (WorkingDirectory != null && WorkingDirectory != "")
            {
                psi.WorkingDirectory = WorkingDirectory;
            }
            else
            {
                ProcessList[index].EnableRaisingEvents = true;
                ProcessList[index].Exited += new System.EventHandler(DownloadedProcess_Exited);
            }

            if (Argument != null && Argument != "")
            {
                psi.Arguments = Argument;
            }
            if (UseShellExecute)
            {
                psi.UseShellExecute = true;
            }

            ProcessList[index].StartInfo = psi;
            try
            {
                ProcessList[index].Start();
            }
            catch (System.ComponentModel.Win32Exception ex)
            {
                // A start failure with native error code 1223 is ignored without a message; every
                // other failure shows its message through the dispatcher, because this method also
                // runs on the worker thread.
                if (ex.NativeErrorCode == 1223)
                {
                    // handle UAC rejection here
                }
                else
                {
                    Application.Current.Dispatcher.Invoke(new Action(() => new HomePageMsgBox(ex.Message).Show()));
                }
            }

        }

        /// <summary>
        /// Exited is raised on a thread-pool thread. ExecutePath is recomputed from the current
        /// selection's AppPath so that a freshly installed executable flips the button to Execute,
        /// and every finished Process object is closed.
        /// </summary>
        private void DownloadedProcess_Exited(object sender, EventArgs e)
        {
            ExecutePath = GetExecutePath(AppPath);
            Execute_Button_Change();

            for (int i = 0; i < ProcessList.Length; i++)
            {
                if (ProcessList[i] != null)
                {
                    try
                    {
                        if (ProcessList[i].HasExited)
                        {
                            ProcessList[i].Close();
                        }
                        else
                        {
                            //Process Running
                        }
                    }
                    catch (Exception)
                    {
                        ProcessList[i].Close();
                    }
                }
            }
        }

        /// <summary>
        /// Returns true only for a 2xx status with Complete set. For example 200 or 206 (206/100 =
        /// 2) pass, while 404 or 500 fail; a null status, a null URL or a raised abort flag all
        /// return false before or after the request.
        /// </summary>
        static public bool Download(AppInfo TargetInfo)
        {
            if (TargetInfo == null)
            {
                return false;
            }

            if (TargetInfo.UpdateURL == null)
            {
                return false;
            }

            if (IsDownloadAbort)
            {
                return false;
            }

            AppsDownloadClient AppsDownloader = new AppsDownloadClient(TargetInfo);

            HttpStatusCode? Error = AppsDownloader.DownloadApps();

            if (Error == null)
            {
                return false;
            }
            else if (((int)Error) / 100 != 2 || AppsDownloader.Complete == false)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Rounds value/total to a percentage. For example value 37.456 and total 100 with 2 places
        /// gives a bar value of 37.46 and the text "37%"; the cast to int truncates rather than
        /// rounds for the label.
        /// </summary>
        static public void ProgressValue(double value, double total, int decimalplaces)
        {
            // 프로그레스바 갱신
            double act_value = Math.Round((value * 100.0) / total, decimalplaces);
            int temp_value = (int)(act_value);
            Application.Current.Dispatcher.Invoke(new Action(() => {
                MainProgress.Value = Math.Round((value * 100.0) / total, decimalplaces);
                MainProgress_Value.Text = temp_value.ToString() + "%";
            }));
        }

        /// <summary>
        /// Builds a .lnk in the desktop or start-menu folder through WSH. Names are flattened to
        /// one line. The three URL-launched titles also get their address as Arguments and an icon
        /// file written under AppDownloadDir.
        /// </summary>
        internal static void CreateShortCut(string ShortcutType, string ShortcutName, string ShortcutTarget, string ShortcutDesc)
        {
            IWshRuntimeLibrary.WshShell wsh = new IWshRuntimeLibrary.WshShell();
            //desktop fullname example : C:\Users\[user]\Desktop\한셀.lnk
            string StrShortcutPath = null;

            // Display titles may contain line breaks, which cannot appear in a file name, so both
            // CRLF and bare LF are turned into spaces.
            if (ShortcutName.Contains(Environment.NewLine))
            {
                ShortcutName = ShortcutName.Replace(Environment.NewLine, " ");
            }

            if (ShortcutName.Contains("\n"))
            {
                ShortcutName = ShortcutName.Replace("\n", " ");
            }

            switch (ShortcutType)
            {
                case "Desktop":
                    {
                        object refIndex = "Desktop";
                        //seems to be a bug already in VSTO that it doesn't automatically resolve overloads with a reference type argument,
                        //if one of the overloads has an enum type on the same argument position.
                        StrShortcutPath = (string)(wsh.SpecialFolders.Item(ref refIndex)) + "\\" + ShortcutName + ".lnk";
                        break;
                    }

                case "StartMenu":   // SolneNo_AD
                    {
                        StrShortcutPath = GetStartMenuFolder() + "\\" + ShortcutName + ".lnk";
                        break;
                    }

                default:
                    {
                        break;
                    }
            }

            // CreateShortcut only builds the object in memory; nothing is written until Save at
            // the end.
            IWshRuntimeLibrary.IWshShortcut shortcut = (IWshRuntimeLibrary.IWshShortcut)wsh.CreateShortcut(StrShortcutPath);
            shortcut.Description = ShortcutDesc;
            shortcut.TargetPath = ShortcutTarget;
            
            //office24인 경우 줄바꿈이 2번째 줄에 되는 것을 제거
            string StrNetffice24Title = SolneNo.Properties.Resources.HomePage_Netffice24Title;
            // The resource title is flattened the same way as ShortcutName so that the comparison
            // below can match.
            if (StrNetffice24Title.Contains(Environment.NewLine))
            {
                StrNetffice24Title = StrNetffice24Title.Replace(Environment.NewLine, " ");
            }

            if (StrNetffice24Title.Contains("\n"))
            {
                StrNetffice24Title = StrNetffice24Title.Replace("\n", " ");
            }

            if (ShortcutName == StrNetffice24Title && !Constants.IsNetfficeInstalled)
            {

                shortcut.Arguments = Constants.MalangMalangDramezaSpaceUrl;

                if (!Directory.Exists(Constants.AppDownloadDir))
                {
                    Directory.CreateDirectory(Constants.AppDownloadDir);
                }

                // 아이콘 추출
                string NewIconPath = Path.Combine(Constants.AppDownloadDir, StrNetffice24Title + ".ico");
                // The icon resource is saved next to the downloads and named after the title, and
                // the shortcut points at that file.
                using (var fileStream = new FileStream(NewIconPath, FileMode.OpenOrCreate, FileAccess.Write))
                {
                    SolneNo.Properties.Resources.Netffice24.Save(fileStream);//FileStream写入磁盘 
                }
                shortcut.IconLocation = NewIconPath;
            }

            //TalretecTT의 줄개행 제거
            string StrTalretecTTTitle = SolneNo.Properties.Resources.HomePage_TalretecTTTitle;
            if (StrTalretecTTTitle.Contains(Environment.NewLine))
            {
                StrTalretecTTTitle = StrTalretecTTTitle.Replace(Environment.NewLine, " ");
            }

            if (StrTalretecTTTitle.Contains("\n"))
            {
                StrTalretecTTTitle = StrTalretecTTTitle.Replace("\n", " ");
            }

            if (ShortcutName == StrTalretecTTTitle)
            {
                shortcut.Arguments = Constants.MalangMalngTalretecTTUrl;

                if (!Directory.Exists(Constants.AppDownloadDir))
                {
                    Directory.CreateDirectory(Constants.AppDownloadDir);
                }

                // 아이콘 추출
                string NewIconPath = Path.Combine(Constants.AppDownloadDir, StrTalretecTTTitle + ".ico");
                using (var fileStream = new FileStream(NewIconPath, FileMode.OpenOrCreate, FileAccess.Write))
                {
                    SolneNo.Properties.Resources.MalangMalangTalretecTT.Save(fileStream);//FileStream写入磁盘 
                }
                shortcut.IconLocation = NewIconPath;
            }

            //선물하기의 string.contains줄개행 제거
            string StrMalangMalangPlatfomTitle = SolneNo.Properties.Resources.HomePage_MalangMalangPlatfomTitle;
            if (StrMalangMalangPlatfomTitle.Contains(Environment.NewLine))
            {
                StrMalangMalangPlatfomTitle = StrMalangMalangPlatfomTitle.Replace(Environment.NewLine, " ");
            }

            if (StrMalangMalangPlatfomTitle.Contains("\n"))
            {
                StrMalangMalangPlatfomTitle = StrMalangMalangPlatfomTitle.Replace("\n", " ");
            }

            if (ShortcutName == StrMalangMalangPlatfomTitle)
            {
                shortcut.Arguments = Constants.MalangMalngPlatfomUrl;

                if (!Directory.Exists(Constants.AppDownloadDir))
                {
                    Directory.CreateDirectory(Constants.AppDownloadDir);
                }

                // 아이콘 추출
                string NewIconPath = Path.Combine(Constants.AppDownloadDir, StrMalangMalangPlatfomTitle + ".ico");
                using (var fileStream = new FileStream(NewIconPath, FileMode.OpenOrCreate, FileAccess.Write))
                {
                    SolneNo.Properties.Resources.MalangMalangPlatfom.Save(fileStream);//FileStream写入磁盘 
                }
                shortcut.IconLocation = NewIconPath;
            }
            // Writes the .lnk file with whatever arguments and icon were set above.
            shortcut.Save();




        }

        /// <summary>
        /// Refuses to overwrite an existing desktop shortcut and shows a non-modal notice;
        /// otherwise it targets the current ExecutePath with the tooltip as description.
        /// </summary>
        private void Desktop_ShortCut_Click(object sender, RoutedEventArgs e)
        {
            if (ShortCutName == null)
            {
                return;
            }
            IWshRuntimeLibrary.WshShell wsh = new IWshRuntimeLibrary.WshShell();
            string StrDesktop = null; //desktop fullname example : C:\Users\[user]\Desktop\한셀.lnk
            object refIndex = "Desktop";

            //바로 가기 이름 줄바꿈 제거
            string CleanName = ShortCutName;
            if (CleanName.Contains(Environment.NewLine))
            {
                CleanName = CleanName.Replace(Environment.NewLine, " ");
            }

            if (CleanName.Contains("\n"))
            {
                CleanName = CleanName.Replace("\n", " ");
            }

            StrDesktop = (string)(wsh.SpecialFolders.Item(ref refIndex)) + "\\" + CleanName + ".lnk";


            if (File.Exists(StrDesktop))
            {
                Window Msg = new HomePageMsgBox("DesktopShortCutAlreadyExists");
                Msg.Show();
                return;
            }

            CreateShortCut("Desktop", CleanName, ExecutePath, ToolTips);
        }
        /// <summary>
        /// Checks for an existing link in the folder from GetStartMenuFolder; creating it is left
        /// to MainWindow.CreateShortCut_AD, keyed by the selected tag.
        /// </summary>
        private void StartMenu_ShortCut_Click(object sender, RoutedEventArgs e)
        {
            if (ShortCutName == null)
            {
                return;
            }

            //바로 가기 이름 줄바꿈 제거
            string CleanName = ShortCutName;
            if (CleanName.Contains(Environment.NewLine))
            {
                CleanName = CleanName.Replace(Environment.NewLine, " ");
            }

            if (CleanName.Contains("\n"))
            {
                CleanName = CleanName.Replace("\n", " ");
            }

            string StrFullname = GetStartMenuFolder();
            string StrFullname_lnk = StrFullname + "\\" + CleanName + ".lnk";
            if (File.Exists(StrFullname_lnk))
            {
                Window Msg = new HomePageMsgBox("StartMenuShortCutAlreadyExists");
                Msg.Show();
                return;
            }

            MainWindow.CreateShortCut_AD("StartMenu", SelectIndex);
        }

        /// <summary>
        /// 시작 메뉴의 오피스 바로 가기 폴더. SolneNo_AD도 이 폴더에 바로 가기를 만든다.
        /// </summary>
        public static string GetStartMenuFolder()
        {
            //startmenu fullname example : c:\users\[user]\appdata\roaming\microsoft\windows\start menu\programs\bribezo
            string StrStartMenu = Environment.GetFolderPath(Environment.SpecialFolder.CommonPrograms);
            // Tries the "bribezo" folder first; if it is missing, both the folder and the
            // subfolder prefix switch to their alternate literals.
            string StrDrameza = "bribezo";
            string StrFullname = System.IO.Path.Combine(StrStartMenu, StrDrameza);
            string[] directories = null;
            string StrDramezaOffice = "한컴오피스 2020";
            if (!Directory.Exists(StrFullname))
            {
                StrDrameza = "Drameza";
                StrDramezaOffice = "Drameza Office 2020";
                StrFullname = System.IO.Path.Combine(StrStartMenu, StrDrameza);
            }
            // Of the subfolders matching the prefix, the last one returned is used; with none, the
            // bare prefix name is used.
            directories = Directory.Exists(StrFullname) ? Directory.GetDirectories(StrFullname, StrDramezaOffice + "*") : new string[0];
            string Directory_lnk_Exist = null;
            foreach (string directory in directories)
            {
                Directory_lnk_Exist = directory;
            }

            if (Directory_lnk_Exist == null)
            {
                Directory_lnk_Exist = StrDramezaOffice;
            }

            // A match from GetDirectories is already a full path, and Path.Combine drops the
            // earlier parts when a later part is rooted, so the result is that directory itself.
            StrFullname = System.IO.Path.Combine(StrStartMenu, StrDrameza, Directory_lnk_Exist);
            return StrFullname;
        }

        /// <summary>
        /// Adds a task to the jump list only when the install path plus the relative Path exists;
        /// the same file supplies both the target and the icon.
        /// </summary>
        private void CreateJumpList(string Category, string Title, string Description, string Path)
        {
            string TargetPath = Constants.GetInstallPath() + Path;
            if (File.Exists(TargetPath))
            {
                //제목 줄바꿈 제거
                if (Title.Contains(Environment.NewLine))
                {
                    Title = Title.Replace(Environment.NewLine, " ");
                }

                JumpTask item = new JumpTask
                {
                    Title = Title,
                    Description = Description,
                    CustomCategory = Category,
                    ApplicationPath = TargetPath,
                    IconResourcePath = TargetPath
                };
                SolneNo_JumpList.JumpItems.Add(item);
            }
        }

        /// <summary>
        /// Enables all context-menu items only when ExecutePath exists on disk; a null ExecutePath
        /// leaves them disabled.
        /// </summary>
        private void Apps_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            Canvas SelectCanvas = (Canvas)sender;
            ContextMenu CurrentContextMenu = SelectCanvas.ContextMenu;
            ItemCollection SelectItemCollection = CurrentContextMenu.Items;
            bool value = false;
            if (ExecutePath != null && File.Exists(ExecutePath) == false)
            {
                value = false;
            }
            else if (ExecutePath != null && File.Exists(ExecutePath) == true)
            {
                value = true;
            }
            foreach (MenuItem item in SelectItemCollection)
            {
                if (item != null)
                {
                    item.IsEnabled = value;
                }
            }
        }

        /// <summary>
        /// Resolves where an app's executable lives, from the registry for some apps and from the
        /// install path or a browser for others. For DramezaSpace.exe it also sets
        /// Constants.IsNetfficeInstalled, which Execute_Button_Click and CreateShortCut read later.
        /// </summary>
        internal static string GetExecutePath(string app_path)
        {
            string ExecutePath = null;
            switch (app_path)
            {
                case "DramezaSpace.exe":     // netffice
                    {
                        string netfficePath = null;
                        if (!Constants.RegGetString(Registry.LocalMachine, Constants.regNetfficeInstallPath, "", ref netfficePath))
                        {
                            // netffice가 설치되지 않은 경우
                            ExecutePath = Constants.GetBrowserPath();
                            Constants.IsNetfficeInstalled = false;
                            break;
                        }

                        if (netfficePath != null && netfficePath != "" && File.Exists(netfficePath))
                        {
                            // Cuts the registry value after the executable name, e.g.
                            // "C:\P\DramezaSpace.exe,0" becomes "C:\P\DramezaSpace.exe".
                            ExecutePath = netfficePath.Substring(0, netfficePath.IndexOf("DramezaSpace.exe")) + "DramezaSpace.exe";
                            Constants.IsNetfficeInstalled = true;
                            break;
                        }
                        else
                        {
                            ExecutePath = Constants.GetBrowserPath();
                            Constants.IsNetfficeInstalled = false;
                            break;
                        }
                    }
                case "Wepubl.exe":
                    {
                        if (!Constants.RegGetString(Registry.ClassesRoot, Constants.regWepublInstallPath, "", ref ExecutePath))
                        {
                            // wepubl가 설치되지 않은 경우
                            ExecutePath = Constants.GetInstallPath(app_path) + app_path;
                            break;
                        }
                        else
                        {
                            ExecutePath = ExecutePath.Substring(0, ExecutePath.IndexOf("Wepubl.exe")) + "Wepubl.exe";
                            break;
                        }
                    }
                case "Talkafe.exe":
                    {
                        if (!Constants.RegGetString(Registry.CurrentUser, Constants.regTalkafeInstallPath, "ProgramPath", ref ExecutePath))
                        {
                            // talkafe가 설치되지 않은 경우
                            ExecutePath = Constants.GetInstallPath(app_path) + app_path;
                            break;
                        }
                        else
                        {
                            ExecutePath = ExecutePath.Substring(0, ExecutePath.IndexOf("Talkafe.exe")) + "Talkafe.exe";
                            break;
                        }
                    }
                // These two always launch through the browser; the install path is used only when
                // no browser path is found.
                case "MalangMalangTalretecTT.exe":
                case "MalangMalangPlatfom.exe":
                    {
                        ExecutePath = Constants.GetBrowserPath();
                        if (ExecutePath == null)
                        {
                            ExecutePath = Constants.GetInstallPath(app_path) + app_path;
                        }
                        break;
                    }
                default:
                    {
                        ExecutePath = Constants.GetInstallPath(app_path) + app_path;
                        break;
                    }
            }
            return ExecutePath;
        }

        /// <summary>
        /// Runs after layout, which SetTitleMargin needs because it reads ActualHeight.
        /// </summary>
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            SetTitleMargin(Essential_Panel, EssentialAppsCount, Constants.EssentialAppsArray);
            SetTitleMargin(Tools_Panel, ToolsAppsCount, Constants.ToolsAppsArray);
        }

        /// <summary>
        /// Pushes single-line titles down by half their height so they sit level with two-line
        /// titles. For example, a top margin of 4 and ActualHeight 16 gives a new top of 12;
        /// multi-line titles are left unchanged.
        /// </summary>
        private void SetTitleMargin(StackPanel Panel_Object, int Object_Count, string[] Object_Info)
        {
            for (int i = 0; i < Object_Count; i++)
            {
                object c = Panel_Object.FindName(Object_Info[i]);
                if (c != null)
                {
                    Canvas canvas = (Canvas)c;
                    if (canvas != null)
                    {
                        if (canvas.Visibility == Visibility.Visible)
                        {
                            var Ctext = canvas.Children.OfType<TextBox>().FirstOrDefault();
                            double Top = Ctext.Margin.Top;
                            if (!Ctext.Text.Contains("\r\n") && !Ctext.Text.Contains("\n"))
                            {
                                Ctext.Margin = new Thickness(0, Top + (Ctext.ActualHeight / 2), 0, 0);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Kills every process with the update process name, making ten passes and swallowing
        /// errors, so a process that fails to die on one pass is tried again on the next.
        /// </summary>
        private void UpdateProcessClose()
        {
            //업데이트 프로세스가 실행중인지 확인
            Process[] processes = Process.GetProcessesByName("TalretecUpdateProcess2020");
            if (processes.Length < 1)
            {
                return;
            }

            for(int i = 0; i < 10; ++i)
            {
                try
                {
                    foreach (Process process in processes)
                    {
                        process.Kill();
                    }
                }
                catch (Exception)
                {
                }
            }
        }
    }
}
