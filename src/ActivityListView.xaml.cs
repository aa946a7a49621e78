using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.IO;
using System.Diagnostics;
using System.Threading;
using SolneNo.Properties;
using static SolneNo.DocUtil;

namespace SolneNo
{
    /// <summary>
    /// 문서 리스트 컨트롤
    /// </summary>
    public partial class ActivityListView : UserControl
    {
        /// <summary>
        /// 바인딩 필드, 원본 DataSource
        /// </summary>
        public List<DocItemTemplate> ItemsSource = new List<DocItemTemplate>();

        /// <summary>
        /// 문서 아이템 복사 커맨드 결합 키보드 단축키 Alt+P
        /// </summary>
        public static readonly RoutedCommand CopyFullPath = new RoutedCommand();

        /// <summary>
        /// 폴더 아이템 복사 커맨드 결합 키보드 단축키 Alt+C
        /// </summary>
        public static readonly RoutedCommand CopyDirPath = new RoutedCommand();

        /// <summary>
        /// 아이템 폴더 열기 커맨드 결합 키보드 단축키 Alt+A
        /// </summary>
        public static readonly RoutedCommand OpenDirectory = new RoutedCommand();

        /// <summary>
        /// 선택된 항목 바인딩 필드
        /// </summary>
        public DocItemTemplate SelectedItem;

        /// <summary>
        /// 선택 항목 변경 이벤트 핸들러
        /// 현재 컨트롤 다른 문서 정보 컨트롤이 SelectionChanged에 바인딩
        /// </summary>
        public SelectionChangedEventHandler SelectionChanged;

        /// <summary>
        /// updateLock 객체 업데이트 스레드가 동시에 들어올 경우 오류 발생하지 않도록 함
        /// </summary>
        private object updateLock = new object();

        /// <summary>
        /// 목록을 업데이트하는 스레드
        /// </summary>
        private Thread updateThread;

        /// <summary>
        /// 월 정보 계산을 위한 변수
        /// </summary>
        public string Month = "";

        /// <summary>
        /// 문서 리스트 컨트롤 생성자. 
        /// </summary>
        public ActivityListView()
        {
          

            // The context menu is built in XAML, so its items can be looked up by index. Items 0
            // to 2 have to stay in the order CopyFullPath, CopyDirPath, OpenDirectory.
            InitializeComponent();

            //Locale에 따라 목록 컨텍스트 메뉴 헤더 변경
            MenuItem copyPath = (MenuItem)ScrollView.ContextMenu.Items[0];
            MenuItem copyDir = (MenuItem)ScrollView.ContextMenu.Items[1];
            MenuItem openDir = (MenuItem)ScrollView.ContextMenu.Items[2];
            copyPath.Header = Properties.Resources.ActivityPage_CopyFullPath;
            copyDir.Header = Properties.Resources.ActivityPage_CopyDirectoryPath;
            openDir.Header = Properties.Resources.ActivityPage_OpenDirectory;

            //단축키 바인딩
            InputBindings.Add(new KeyBinding(CopyFullPath, new KeyGesture(Key.P, ModifierKeys.Alt)));
            InputBindings.Add(new KeyBinding(CopyDirPath, new KeyGesture(Key.C, ModifierKeys.Alt)));
            InputBindings.Add(new KeyBinding(OpenDirectory, new KeyGesture(Key.A, ModifierKeys.Alt)));

            //파일 목록 MonthListView 이름을 업데이트 하기 위해 쓰임
            Month = DateTime.Now.ToString("yyyy-MM");

            //리스트 업데이트
            Update();
        }

        /// <summary>
        /// 리스트를 백그라운드 스레드에서 다시 로드함. 업데이트 스레드가 이미 실행중일 경우 기존 스레드 중단
        /// </summary>
        public void Update()
        {
            //이미 업데이트 스레드가 실행중일 경우, 기존 스레드 중단
            if (updateThread != null)
            {
                // Only a thread in the Running state is aborted; a thread that is blocked on
                // Invoke is in another state and is left alone. The lock keeps the two builds from
                // running at the same time.
                if (updateThread.ThreadState == System.Threading.ThreadState.Running)
                {
                    updateThread.Abort();
                }
            }
            updateThread = new Thread(() =>
            {
                lock (updateLock)
                {
                    // Every change to StackPanel goes through the UI Dispatcher with a blocking
                    // Invoke, because the build runs on a background thread.
                    Application.Current.Dispatcher.Invoke(new Action(() => StackPanel.Children.Clear()));
                    string dt_prev = null;
                    string dt_cur = null;
                    ActivityListItem item_header = null;
                    ActivityListItem item_last = null;                    
                    // ItemsSource has to be ordered by Date: a header is added each time Date
                    // differs from the previous item, so when the same date turns up in two places
                    // the list gets two headers for it.
                    foreach (DocItemTemplate item in ItemsSource)
                    {
                        //문서가 실존하지 않을 경우 리스트에서 제외
                        if (File.Exists(item.Path) == false) { continue; }
                        dt_cur = item.Date;
                        // Missing files are skipped before dt_prev is updated. When a whole date
                        // group is gone, it produces no header at all.
                        if (dt_prev == null || !dt_prev.Equals(dt_cur))
                        {
                            Application.Current.Dispatcher.Invoke(new Action(() =>
                            {
                                //마지막 항목에 하단 Border 적용
                                if (item_last != null)
                                {
                                    item_last.LastItem = true;
                                }
                                item_header = new ActivityListItem(dt_cur);
                                // Count is 0 only for the first header, because the Clear above
                                // runs inside the same lock.
                                if (StackPanel.Children.Count == 0)
                                {
                                    item_header.FirstHeader = true;
                                }
                                StackPanel.Children.Add(item_header);
                            }));
                        }
                        Application.Current.Dispatcher.Invoke(new Action(
                            () =>
                            {
                                var uiItem = new ActivityListItem(item);
                                // A document row carries its group's date in HeaderText, so
                                // ToggleFold can match the header and all of its rows on a single
                                // string.
                                uiItem.HeaderText = dt_cur;
                                StackPanel.Children.Add(uiItem);
                                item_last = uiItem;
                            }));
                        // A row is closed off when the next header arrives; the last row of the
                        // final group is closed after the loop.
                        dt_prev = item.Date;
                    }
                    if (item_last != null)
                    {
                        Application.Current.Dispatcher.Invoke(new Action(() => item_last.LastItem = true));
                    }
                }
            });
            updateThread.Start();
        }


        /// <summary>
        /// MonthListView에서 받은 이벤트를 처리하는 메서드
        /// </summary>
        public void ScrollIntoDate(string date)
        {

            double offsetAdjust = 0;

            double scrollOver = 0;
            double remain = 0;
            ActivityListItem emptyItem;
            ActivityListItem targetItem = null;

            //리스트 끝에 이전에 생성된 ScrollOver용 더미 아이템 제거
            foreach (ActivityListItem item in StackPanel.Children)
            {
                if (item.ScrollOver > 0)
                {
                    targetItem = item; break;
                }
            }
            // Remove(null) does nothing, so having no earlier filler is fine here.
            StackPanel.Children.Remove(targetItem);
            targetItem = null;

            foreach (ActivityListItem item in StackPanel.Children)
            {
                // Every child, including a document row, is expected to have a non-null
                // HeaderText. Only the header constructor and Update set it.
                if (item.Header && item.HeaderText.Equals(date))
                {
                    targetItem = item;
                }
                //선택된 날짜를 지나가기 전까지 Header 항목과 Folded 되지 않은 ItemListItem 높이 계산
                if (targetItem == null)
                {
                    // The offset is the summed height of every row above the target header. For
                    // example, two headers and three open rows give 2*26 + 3*64 = 244.
                    offsetAdjust += item.Header ? 26 : item.Folded || !item.Relevant ? 0 : 64;
                }
                //선택된 날짜 이후에도 현재 ScrolledGuest의 Height 보다 전체 높이가 낮으면 스크롤이 튀어 오르는 버그가 있어서
                //마지막 항목인 경우 emptyItem 생성해서 부족한 픽셀 Height을 채워준다
                else
                {
                    // This is the content height from the target header to the end of the list.
                    // When it is smaller than the viewport, the scroll offset cannot reach the
                    // target.
                    scrollOver += item.Header ? 26 : item.Folded || !item.Relevant ? 0 : (item.ScrollOver != 0) ? 0 : 64;
                }
            }
            // No filler is added when the target is at the top (offset 0) or when the rest of the
            // list already fills the viewport minus one header height. If ListViewBorder.Height
            // was never set, it is NaN, the comparison is false and no filler is added.
            if (offsetAdjust != 0 && scrollOver < ListViewBorder.Height - 26)
            {
                emptyItem = new ActivityListItem("");
                // For example, with a viewport of 400 and 150 of content below the target, the
                // filler is 250, which lets the target header scroll to the top.
                remain = ListViewBorder.Height - scrollOver;
                emptyItem.ScrollOver = remain;
                StackPanel.Children.Add(emptyItem);
            }

            //Scroll 이동
            ScrollView.ScrollToVerticalOffset(offsetAdjust);
        }

        /// <summary>
        /// 마우스 좌 우 클릭 이벤트, 문서 항목이 클릭될 경우 인스턴스 변수 SelectedItem에 클릭된 항목 바인딩
        /// </summary>
        public void OnClick(object sender, MouseButtonEventArgs e)
        {
            //문서의 항목 컨트롤을 찾아 UserControl 받기
            ActivityListItem _target = null;
            foreach (ActivityListItem item in StackPanel.Children)
            {
                if (item.MouseHit)
                {
                    _target = item;
                    break;
                }
            }

            if (_target != null)
            {
                // A left click on a header folds its group. A right click on a header goes on to
                // selection, so SelectedItem becomes null (a header has no DocItem).
                if (_target.Header && e.ChangedButton == MouseButton.Left)
                {
                    ToggleFold(_target.HeaderText);
                }
                else
                {
                    ToggleSelection(_target);
                }
            }
        }

        /// <summary>
        /// 폴딩 시키는 함수, ToggleFold를 실행하면 클릭 및 키보드 입력으로 인한 SelectedItem이 일시적으로 null이 됨. 문서 정보 컨트롤은 빈 항목을 유지함
        /// </summary>
        public void KeyDown_Space()
        {
            //문서의 항목 컨트롤을 찾아 UserControl 받기
            ActivityListItem _target = null;
            foreach (ActivityListItem item in StackPanel.Children)
            {
                if (item.MouseHit)
                {
                    _target = item;
                    break;
                }
            }

            if (_target != null)
            {
                if (_target.Header)
                {
                    ToggleFold(_target.HeaderText);
                }
                else
                {
                    ToggleSelection(_target);
                }
            }
        }


        /// <summary>
        /// 리스트 폴딩 함수, 받은 Header 문자열에 부합하는 항목을 폴딩 상태로 바꿈
        /// </summary>
        /// <param name="header"></param>
        public void ToggleFold(string header)
        {
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                //바인딩 변수 리셋
                SelectedItem = null;
                foreach (ActivityListItem item in StackPanel.Children)
                {
                    if (item.HeaderText.Equals(header))
                    {
                        item.Folded = !item.Folded;
                    }
                }
            }));
        }

        /// <summary>
        /// 리스트 항목 체크 함수, 기존의 체크는 해제시키고 받은 ListViewItem 체크함
        /// </summary>
        public void ToggleSelection(ActivityListItem target)
        {
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                foreach (ActivityListItem item in StackPanel.Children)
                {
                    item.Selected = false;
                }
                target.Selected = true;
                SelectedItem = target.DocItem;
                if (SelectionChanged != null)
                {
                    // The handler receives the DocItemTemplate as its sender, and the event args
                    // are null.
                    SelectionChanged(target.DocItem, null);
                }
            }));
        }

        /// <summary>
        /// 리스트 항목 더블클릭 이벤트, 해당 항목의 경로로 연결되는 프로그램 실행
        /// </summary>
        private void OnDoubleClick(object sender, MouseButtonEventArgs e)
        {
            DocItemTemplate _target = null;
            foreach (ActivityListItem item in StackPanel.Children)
            {
                if (item.MouseHit)
                {
                    _target = item.DocItem;
                    break;
                }
            }
            if (_target != null && e.ChangedButton == MouseButton.Left)
            {
                if (File.Exists(_target.Path))
                {
                    // Process.Start opens the path with the shell's associated program. Without an
                    // association it throws, and the error is shown.
                    try
                    {
                        Process.Start(_target.Path);
                    }
                    catch (System.ComponentModel.Win32Exception ex)
                    {
                        HomePageMsgBox msg = new HomePageMsgBox(ex.Message);
                        msg.Show();
                    }
                }
                else
                {
                    HomePageMsgBox msg = new HomePageMsgBox(Properties.Resources.ActivityPage_FileNotExist.Replace("%s", _target.Path));
                    msg.Show();
                }
            }
        }

        /// <summary>
        /// 리스트 항목 Enter 키 이벤트, 해당 항목의 경로로 연결되는 프로그램 실행
        /// </summary>
        private void KeyDown_Enter()
        {
            DocItemTemplate _target = null;
            foreach (ActivityListItem item in StackPanel.Children)
            {
                if (item.MouseHit)
                {
                    _target = item.DocItem;
                    break;
                }
            }
            if (_target != null)
            {
                if (File.Exists(_target.Path))
                {
                    try
                    {
                        Process.Start(_target.Path);
                    }
                    catch (System.ComponentModel.Win32Exception ex)
                    {
                        HomePageMsgBox msg = new HomePageMsgBox(ex.Message);
                        msg.Show();
                    }
                }
                else
                {
                    HomePageMsgBox msg = new HomePageMsgBox(Properties.Resources.ActivityPage_FileNotExist.Replace("%s", _target.Path));
                    msg.Show();
                }
            }
        }

        /// <summary>
        /// 컨텍스트 메뉴 > 전체 경로 복사 클릭 핸들러
        /// </summary>
        public void ListViewItem_CopyFullPath(object sender, ExecutedRoutedEventArgs e)
        {
            DocItemTemplate _target = SelectedItem;
            if (_target != null)
            {
                Clipboard.SetText(_target.Path);
            }
        }

        /// <summary>
        /// 컨텍스트 메뉴 > 폴더 경로 복사 클릭 핸들러
        /// </summary>
        public void ListViewItem_CopyDirectoryPath(object sender, ExecutedRoutedEventArgs e)
        {
            DocItemTemplate _target = SelectedItem;
            //경로 문제가 생길 가능성이 있어서 path.GetDirectoryName을 사용함. 파일이 없어도 존재하는 경로 복사 가능.
            if (_target != null && !string.IsNullOrWhiteSpace(_target.Path))
            {
                Clipboard.SetText(Path.GetDirectoryName(_target.Path));
            }
        }

        /// <summary>
        /// 컨텍스트 메뉴 > 폴더 열기 클릭 핸들러
        /// </summary>
        public void ListViewItem_OpenDirectory(object sender, ExecutedRoutedEventArgs e)
        {
            DocItemTemplate _target = SelectedItem;
            if (_target != null && !string.IsNullOrWhiteSpace(_target.Path))
            {
                string dir = Path.GetDirectoryName(_target.Path);

                //문서가 존재할 경우 문서 선택 상태로 폴더 우선 열기
                if (File.Exists(_target.Path))
                {
                    // Explorer's /select argument opens the folder with the file highlighted. The
                    // path is quoted so that spaces in it are kept.
                    Process.Start("explorer.exe", "/select, \"" + _target.Path + "\"");
                }
                //경로는 존재하지만 선택한 문서는 존재하지 않는 케이스가 생길수 있으므로 조건 분리
                else if (Directory.Exists(dir))
                {
                    Process.Start("explorer.exe", dir);
                }
                else
                {
                    MessageBox.Show(Properties.Resources.ActivityPage_FileNotExist.Replace("%s", _target.Path), Properties.Resources.MainWindow_Title);
                }
            }
        }

        private void ScrollView_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Space)
            {
                KeyDown_Space();
            }

            if (e.Key == Key.Enter)
            {
                KeyDown_Enter();
            }
        }
    }
}
