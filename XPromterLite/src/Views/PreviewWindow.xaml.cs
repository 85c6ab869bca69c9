/*
 * Borderless window hosting the plPreview control, whose native handle it exposes, along with
 * controls that drive XPromterLiteService. A one-second DispatcherTimer polls the service for
 * speed and position and pushes them into the slider and progress bar. Slider moves and buttons
 * send speed, position and mirror changes back to the service. Chapter, page and key handling are
 * forwarded to mainWindow, and dragging on plPreview moves the whole window through the Win32
 * system move command.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using XPromterLite.Tools;

namespace XPromterLite.Views
{
    /// <summary>
    /// Interaction logic for PreviewWindow.xaml
    /// </summary>
    public partial class PreviewWindow : Window
    {
        /* 无边框拖动窗口 */
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern bool ReleaseCapture();
        [DllImportAttribute("user32.dll", CharSet = CharSet.Auto)]
        public static extern bool SendMessage(IntPtr hwnd, int wMsg, int wParam, int lParam);

        /// <summary>
        /// Sending WM_SYSCOMMAND with SC_MOVE + HTCAPTION starts a system move of the window, as if
        /// its caption were being dragged.
        /// </summary>
        public const int WM_SYSCOMMAND = 274;
        public const int SC_MOVE = 61456;
        public const int HTCAPTION = 2;


        public MainWindow mainWindow;
        /// <summary>
        /// This is the native handle of the hosted plPreview control, not of this window.
        /// </summary>
        public IntPtr Handle { get { return plPreview.Handle ; } }

        private bool bMirror = false;

        public PreviewWindow()
        {
            InitializeComponent();

            timer.Tick += Timer_Tick;
            timer.Interval = TimeSpan.FromSeconds(1);
            timer.Start();

            SetLanguage("English");
        }

        private void SetLanguage(string valLanguage)
        {
            btnToTop.ToolTip = LanguageHelper.ToTopText;
            btnMirror.ToolTip = LanguageHelper.MirrorText;
            btnPrevChapter.ToolTip = LanguageHelper.PrevChapterText;
            btnNextChapter.ToolTip = LanguageHelper.NextChapterText;
            btnPageUp.ToolTip = LanguageHelper.PageUpText;
            btnPageDown.ToolTip = LanguageHelper.PageDownText;
        }

        System.Windows.Threading.DispatcherTimer timer = new System.Windows.Threading.DispatcherTimer();
        /// <summary>
        /// Cleared while the timer writes the slider, so the resulting ValueChanged is not sent
        /// back to the service.
        /// </summary>
        private bool bCanUpdateSpeed = true;

        private void Timer_Tick(object sender, EventArgs e)
        {
            int iCurSpeed = XPromterLiteService.GetCurSpeed();
            // The slider value is truncated to int before the comparison, so only whole-number
            // differences cause an update.
            if (iCurSpeed != (int)sliderSpeed.Value)
            {
                bCanUpdateSpeed = false;
                sliderSpeed.Value = iCurSpeed;
                bCanUpdateSpeed = true;
            }

            int iCurPos = XPromterLiteService.GetCurPos();
            int iMaxPos = XPromterLiteService.GetMoveHeight();
            // Progress is a percentage, so position 250 of height 1000 gives 25; a height of 0
            // leaves the bar unchanged and avoids dividing by zero.
            if (iMaxPos > 0) progressBar.Value = iCurPos * 100 / iMaxPos;
        }

        private void sliderSpeed_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (bCanUpdateSpeed == false) return;
            XPromterLiteService.SetSpeed((int)sliderSpeed.Value);
        }

        private void btnTop_Click(object sender, RoutedEventArgs e)
        {
            XPromterLiteService.SetCurPos(0);
        }

        private void plPreview_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // Releasing the mouse capture first lets the system move loop take over the drag.
            ReleaseCapture();
            IntPtr intPtr = new WindowInteropHelper(this).Handle;
            SendMessage(intPtr, WM_SYSCOMMAND, SC_MOVE + HTCAPTION, 0);
        }
        
        private void btnMirror_Click(object sender, RoutedEventArgs e)
        {
            // The flag is kept locally, and its new value is sent to the service each time.
            bMirror = !bMirror;
            XPromterLiteService.SetMirror(bMirror);
        }

        public void Reset()
        {
            // Because bCanUpdateSpeed is true, this also sends speed 0 to the service through
            // sliderSpeed_ValueChanged, if the value changed.
            this.sliderSpeed.Value = 0;
            XPromterLiteService.SetCurPos(0);
        }

        private void btnPrevChapter_Click(object sender, RoutedEventArgs e)
        {
            // Does nothing when mainWindow has not been assigned.
            mainWindow?.doChapterUp();
        }

        private void btnNextChapter_Click(object sender, RoutedEventArgs e)
        {
            mainWindow?.doChapterDown();
        }

        private void btnPrevPage_Click(object sender, RoutedEventArgs e)
        {
            mainWindow?.doPageUp();
        }

        private void btnNextPage_Click(object sender, RoutedEventArgs e)
        {
            mainWindow?.doPageDown();
        }

        private void Window_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            // Unlike the buttons, this does not check mainWindow, so it must be assigned before
            // keys reach this window.
            mainWindow.Window_PreviewKeyUp(sender, e);
        }
    }
}
