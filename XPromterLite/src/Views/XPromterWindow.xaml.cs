/*
 * Renders the text of an off-screen RichTextBox into pixel strips for a prompter created through
 * XPromterLiteTool.CreatePromter, and forwards speed, mirror, loop, play-state and position calls
 * to that prompter's handle. Setting PromterWidth and then PromterHeight resizes the box and,
 * through RefreshRender, recreates the prompter with RequireTextureProc as its callback. That
 * callback scrolls the box to each requested offset, captures full and scaled bitmaps, and passes
 * their pixels back through UpdateTexture. SetContent copies an editor's document into the box
 * after a one-second quiet period and keeps the prompter's global height in step with the box's
 * extent. Box access is marshalled through its dispatcher, which lets the callback and the edit
 * worker run off the UI thread.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using XPromterLite.Tools;

namespace XPromterLite.Views
{
    /// <summary>
    /// XPromterWindow.xaml 的交互逻辑
    /// </summary>
    public partial class XPromterWindow : Window
    {
        /// <summary>
        /// Fallback font used by SetContent when reading the editor's font fails.
        /// </summary>
        private FontFamily fontFamily = new FontFamily("Microsoft YaHei");
        /// <summary>
        /// Kept in a field so the callback delegate stays referenced for as long as the prompter
        /// created with it may call it.
        /// </summary>
        private XPromterLiteTool.DelRequireTextureEvent delRequireEvent;
        /// <summary>
        /// Set by the PromterWidth setter when the width changes, then read and cleared by the
        /// PromterHeight setter, so a width change alone does not recreate the prompter until a
        /// height is assigned.
        /// </summary>
        private bool bNeedRefresh = false;
        private int promterWidth = 0;
        private int promterHeight = 0;
        /// <summary>
        /// Non-null while a SetContent worker is pending, so repeated edits share one worker
        /// instead of each starting its own.
        /// </summary>
        private Action acEditAsync = null;
        /// <summary>
        /// Deadline that each SetContent call pushes one second ahead; the worker waits until it
        /// has passed.
        /// </summary>
        private DateTime editUpdateTime = DateTime.MinValue;
        /// <summary>
        /// Preview target passed to CreatePromter; set it with SetPreviewHandle before
        /// RefreshRender runs.
        /// </summary>
        private IntPtr handlePrev = IntPtr.Zero;
        private IntPtr handlePromter = IntPtr.Zero;

        /// <summary>
        /// Capture buffers sized for 1920 by 1080 at 4 bytes per pixel (8,294,400 bytes); a larger
        /// capture makes CopyPixels throw, and the catch then shows a message box.
        /// </summary>
        private byte[] imageData = new byte[1920 * 1080 * 4];
        private byte[] imagePrevData = new byte[1920 * 1080 * 4];

        /// <summary>
        /// orgX and orgY are the hidden position; showX and showY are the shown position that SetXY
        /// sets.
        /// </summary>
        private int orgX = 0, orgY = 0, showX = 0, showY = 0;
        private int strideMain = 0;
        private int stridePrev = 0;
        /// <summary>
        /// Rectangles of the last capture, kept as fields because UpdateTexture reads their heights
        /// after the dispatcher call, even when an out-of-range request returns without replacing
        /// them.
        /// </summary>
        private Int32Rect tmpRect = new Int32Rect();
        private Int32Rect tmpPrevRect = new Int32Rect();

        public int PromterWidth
        {
            get
            {
                return promterWidth;
            }
            set
            {
                bNeedRefresh = value != promterWidth;
                rtbMain.Dispatcher.Invoke(new Action(() =>
                {
                    // ColumnWidth is set together with Width so the document wraps at the prompter
                    // width; Invoke is synchronous, so the getter returns the new width straight
                    // away.
                    rtbMain.Width = promterWidth = (int)(rtbMain.Document.ColumnWidth = value);
                }));
            }
        }

        public int PromterHeight
        {
            get
            {
                return promterHeight;
            }
            set
            {
                // A pending width change keeps the flag set, so the prompter is recreated even if
                // the height is unchanged; with neither changed, the setter returns without doing
                // anything.
                if (!bNeedRefresh)
                {
                    bNeedRefresh = value != promterHeight;
                }
                if (!bNeedRefresh) { return; }
                bNeedRefresh = false;
                // BeginInvoke means the getter can still return the old height until this runs.
                // The text box is as high as the prompter, so each capture holds a whole strip.
                rtbMain.Dispatcher.BeginInvoke(new Action(() =>
                {
                    rtbMain.Height = promterHeight = value;
                    // Runs after promterHeight is updated, so CreatePromter inside RefreshRender
                    // receives the new size.
                    RefreshRender();
                }));
            }
        }

        public int MoveHeight
        {
            get
            {
                int ret = 0;
                // Invoke blocks the caller until the UI thread has read the extent, which makes
                // the getter usable from other threads.
                rtbMain.Dispatcher.Invoke(new Action(() =>
                {
                    // Distance the text can scroll before its end meets the bottom of the
                    // prompter; for example, extent 5000 and height 1080 give 3920, and a text
                    // shorter than the prompter gives a negative value.
                    ret = (int)(rtbMain.ExtentHeight - promterHeight);
                }));
                return ret;
            }
        }

        public int CurPos
        {
            get
            {
                // Uses the current prompter handle, which is IntPtr.Zero until RefreshRender first
                // creates one.
                return XPromterLiteTool.GetCurPos(handlePromter);
            }
            set
            {
                XPromterLiteTool.SetCurPos(handlePromter, value);
            }
        }

        public bool IsLoopPlay
        {
            set
            {
                XPromterLiteTool.SetLoopMode(handlePromter, value ? 1 : 0);
            }
        }

        public int ExtentHeight
        {
            get
            {
                int ret = 0;
                rtbMain.Dispatcher.Invoke(new Action(() =>
                {
                    ret = (int)rtbMain.ExtentHeight;
                }));
                return ret;
            }
        }

        public XPromterWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Callback through which the prompter asks for the strip of text starting at offset ypos
        /// and height rows high, plus a copy scaled by scale for the preview. It scrolls rtbMain in
        /// one dispatcher call, captures in a second one, and then calls UpdateTexture from the
        /// calling thread.
        /// </summary>
        public void RequireTextureProc(int ypos, int height, double scale)
        {
            int mod = 0;
            int tmpypos = 0;
            bool tmpValidPos = false;
            rtbMain.Dispatcher.Invoke(new Action(() =>
            {
                try
                {
                    // An offset at or past the end of the text marks the request as empty, and the
                    // capture step then zeroes both buffers.
                    tmpValidPos = ypos < rtbMain.ExtentHeight;
                    // True when ypos lies in the same height-sized strip as the end of the text,
                    // that is, the last and usually partial strip. The box cannot scroll past its
                    // end, so it is scrolled back until its bottom meets the end of the text, and
                    // only the last mod rows are copied later. Example: extent 2500, height 1000,
                    // ypos 2000 gives 2 == 2, mod 500 and a scroll to 1500, and rows 500 to 999 of
                    // the capture then hold text 2000 to 2499.
                    if (ypos / (height) == ((int)rtbMain.ExtentHeight) / (height))
                    {
                        mod = ((int)rtbMain.ExtentHeight) % height;
                        // At ypos 0 the whole text fits in one strip, so mod becomes the full
                        // height, the scroll is 0 and the whole capture is used.
                        mod = ypos == 0 ? height : mod;
                        tmpypos = ypos - (height - mod);
                        // Clamped so that a short text is never scrolled to a negative offset.
                        tmpypos = tmpypos < 0 ? 0 : tmpypos;
                        rtbMain.ScrollToVerticalOffset(tmpypos);
                    }
                    else
                    {
                        rtbMain.ScrollToVerticalOffset(ypos);
                    }
                }
                catch (Exception e)
                {
                    MessageBox.Show($"Msg[{e.Message}] Stack[{e.StackTrace}]");
                }
            }));

            // Short pause between scrolling and capturing; the capture call also runs UpdateLayout
            // so the new offset is laid out before rendering.
            Thread.Sleep(5);

            RenderTargetBitmap tmpBmp = null;
            RenderTargetBitmap tmpPrevBmp = null;
            rtbMain.Dispatcher.Invoke(new Action(() =>
            {
                try
                {
                    if (!tmpValidPos)
                    {
                        // An out-of-range request sends all-zero buffers, so the prompter receives
                        // a blank strip.
                        Array.Clear(imageData, 0, imageData.Length);
                        Array.Clear(imagePrevData, 0, imagePrevData.Length);
                        return;
                    }
                    rtbMain.UpdateLayout();
                    if (ypos / (height) == ((int)rtbMain.ExtentHeight) / (height))
                    {
                        XPromterLiteTool.CreateScreenshotMeasureWithScale(rtbMain, scale, out tmpBmp, out tmpPrevBmp);
                        // Bytes per row; for example, 32 bits per pixel at 1920 wide gives 7680.
                        strideMain = tmpBmp.Format.BitsPerPixel * ((int)tmpBmp.Width) / 8;
                        // Only the bottom mod rows are copied, matching the scroll-back above.
                        tmpRect = new Int32Rect(0, height - mod, (int)tmpBmp.Width, mod);
                        tmpBmp.CopyPixels(tmpRect, imageData, strideMain, 0);

                        // The preview row length uses the main bitmap's pixel format with the
                        // scaled width, so 1920 wide at scale 0.25 gives 480 pixels, or 1920 bytes
                        // at 32 bits per pixel; the rectangle is the main one scaled.
                        stridePrev = tmpBmp.Format.BitsPerPixel * ((int)(tmpBmp.Width * scale)) / 8;
                        tmpPrevRect = new Int32Rect(0, (int)(tmpRect.Y * scale), (int)(tmpRect.Width * scale), (int)(tmpRect.Height * scale));
                        // Keeps at least one row when scaling rounds the height down; for example,
                        // 3 rows at scale 0.25 truncate to 0 and become 1.
                        if (tmpPrevRect.Height == 0) { tmpPrevRect.Height = 1; }
                        tmpPrevBmp.CopyPixels(tmpPrevRect, imagePrevData, stridePrev, 0);
                    }
                    else
                    {
                        XPromterLiteTool.CreateScreenshotMeasureWithScale(rtbMain, scale, out tmpBmp, out tmpPrevBmp);
                        strideMain = tmpBmp.Format.BitsPerPixel * ((int)tmpBmp.Width) / 8;
                        tmpRect = new Int32Rect(0, 0, (int)tmpBmp.Width, (int)tmpBmp.Height);
                        // Int32Rect.Empty copies the whole bitmap, and tmpRect records that same
                        // full size for UpdateTexture.
                        tmpBmp.CopyPixels(Int32Rect.Empty, imageData, strideMain, 0);

                        stridePrev = tmpBmp.Format.BitsPerPixel * ((int)(tmpBmp.Width * scale)) / 8;
                        tmpPrevRect = new Int32Rect(0, (int)(tmpRect.Y * scale), (int)(tmpRect.Width * scale), (int)(tmpRect.Height * scale));
                        if (tmpPrevRect.Height == 0) { tmpPrevRect.Height = 1; }
                        tmpPrevBmp.CopyPixels(tmpPrevRect, imagePrevData, stridePrev, 0);
                    }
                }
                catch (Exception e)
                {
                    MessageBox.Show($"Msg[{e.Message}] Stack[{e.StackTrace}]");
                }
            }));

            // Runs only after both dispatcher calls have returned, so the buffers hold the
            // finished capture or zeros.
            XPromterLiteTool.UpdateTexture(handlePromter, imageData, strideMain, ypos, tmpRect.Height, imagePrevData, stridePrev, 0, tmpPrevRect.Height);
        }

        /// <summary>
        /// Only stores the handle; it takes effect when RefreshRender next creates the prompter.
        /// </summary>
        public void SetPreviewHandle(IntPtr valHandle)
        {
            handlePrev = valHandle;
        }

        public void SetSpeed(int valSpeed)
        {
            XPromterLiteTool.SetSpeed(handlePromter, valSpeed);
        }

        public int GetSpeed()
        {
            return XPromterLiteTool.GetSpeed(handlePromter);
        }

        public void SetMirror(bool valMirror)
        {
            // The tool takes 1 for mirrored and 0 otherwise; GetMirror maps the value back by
            // comparing it with 1.
            XPromterLiteTool.SetMirror(handlePromter, valMirror ? 1 : 0);
        }

        public void SetCurPos(int valPos)
        {
            XPromterLiteTool.SetCurPos(handlePromter, valPos);
        }

        public bool GetMirror()
        {
            return XPromterLiteTool.GetMirror(handlePromter) == 1;
        }

        /// <summary>
        /// Debounced copy of an editor's content into rtbMain. Each call moves the deadline one
        /// second ahead, and only the first call starts a worker, which waits until a full second
        /// passes with no further call; calls at 0, 0.4 and 0.9 s give one copy at about 1.9 s.
        /// </summary>
        public void SetContent(System.Windows.Controls.RichTextBox valContent)
        {
            editUpdateTime = DateTime.Now.AddMilliseconds(1000);
            if (acEditAsync == null)
            {
                acEditAsync = new Action(() =>
                {
                    while (editUpdateTime > DateTime.Now)
                    {
                        Thread.Sleep(1);
                    }
                    // Cleared before copying, so an edit that arrives during the copy starts a
                    // fresh worker and is copied as well.
                    acEditAsync = null;
                    //Get 
                    string flowDocument = "";
                    double tmpFontSize = 60;
                    FontStyle tmpFontStyle = FontStyles.Normal;
                    FontWeight tmpFontWeight = FontWeights.Normal;
                    FontFamily tmpFontFamily = fontFamily;
                    Color tmpForeground = Colors.White;
                    bool tmpEmptyBlock = false;
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        try
                        {
                            // The document is serialized to a XAML string on the application
                            // dispatcher and parsed on rtbMain's dispatcher, so rtbMain gets its
                            // own copy instead of sharing the editor's FlowDocument.
                            flowDocument = System.Windows.Markup.XamlWriter.Save(valContent.Document);
                            tmpFontSize = valContent.FontSize;
                            tmpFontStyle = valContent.FontStyle;
                            tmpFontWeight = valContent.FontWeight;
                            tmpFontFamily = valContent.FontFamily;
                            // Requires a SolidColorBrush foreground; any other brush makes this
                            // line throw, and a message box is shown.
                            tmpForeground = (valContent.Foreground as SolidColorBrush).Color;
                            tmpEmptyBlock = valContent.Document.Blocks.Count == 0;
                        }
                        catch (Exception e)
                        {
                            MessageBox.Show($"Msg[{e.Message}] Stack[{e.StackTrace}]");
                        }
                    }));
                    //Set
                    rtbMain.Dispatcher.Invoke(new Action(() =>
                    {
                        try
                        {
                            rtbMain.Document = System.Windows.Markup.XamlReader.Parse(flowDocument) as System.Windows.Documents.FlowDocument;
                            rtbMain.FontSize = tmpFontSize;
                            rtbMain.FontStyle = tmpFontStyle;
                            rtbMain.FontWeight = tmpFontWeight;
                            rtbMain.FontFamily = tmpFontFamily;
                            rtbMain.Foreground = new SolidColorBrush(tmpForeground);
                            // Keeps an empty source empty in the copy.
                            if (tmpEmptyBlock)
                            {
                                rtbMain.Document.Blocks.Clear();
                            }
                        }
                        catch (Exception e)
                        {
                            MessageBox.Show($"Msg[{e.Message}] Stack[{e.StackTrace}]");
                        }
                    }));
                    rtbMain.Dispatcher.Invoke(new Action(() =>
                    {
                        try
                        {
                            // Invoke on the dispatcher's own thread runs inline, so the nested
                            // ExtentHeight read does not block here.
                            XPromterLiteTool.SetGlobalHeight(handlePromter, ExtentHeight);
                        }
                        catch (Exception e)
                        {
                            MessageBox.Show($"Msg[{e.Message}] Stack[{e.StackTrace}]");
                        }
                    }));
                    // Rechecks the extent twice, one second apart, and sends it again only when
                    // the prompter holds a different value, so a height that settles after layout
                    // still reaches the prompter.
                    for (int i = 0; i < 2; i++)
                    {
                        Thread.Sleep(1000);
                        rtbMain.Dispatcher.Invoke(new Action(() =>
                        {
                            try
                            {
                                if (ExtentHeight != XPromterLiteTool.GetGlobalHeight(handlePromter))
                                {
                                    XPromterLiteTool.SetGlobalHeight(handlePromter, ExtentHeight);
                                }
                            }
                            catch (Exception e)
                            {
                                MessageBox.Show($"Msg[{e.Message}] Stack[{e.StackTrace}]");
                            }
                        }));
                    }
                });
                // BeginInvoke on the delegate runs the worker on a thread-pool thread, so
                // SetContent returns at once.
                acEditAsync.BeginInvoke(null, null);
            }
        }

        public void SetPlayState(XPromterLiteTool.EPlayState valState)
        {
            XPromterLiteTool.SetPlayState(handlePromter, valState);
        }

        public XPromterLiteTool.EPlayState GetPlayState()
        {
            return XPromterLiteTool.GetPlayState(handlePromter);
        }

        /// <summary>
        /// Replaces the prompter: any existing handle is deleted first, then a new one is created
        /// at the hidden position with the current size, preview handle and RequireTextureProc, and
        /// its global height is set from the text. Any exception, such as a PromterX or PromterY
        /// value that int.Parse rejects, is shown in a message box and can leave the handle at
        /// IntPtr.Zero.
        /// </summary>
        private void RefreshRender()
        {
            try
            {
                int extWidth = System.Windows.Forms.Screen.AllScreens.Length > 1 ? System.Windows.Forms.Screen.AllScreens[0].WorkingArea.Width : 0;
                if (handlePromter != IntPtr.Zero)
                {
                    XPromterLiteTool.DeletePromter(handlePromter);
                    handlePromter = IntPtr.Zero;
                }
                if (handlePromter == IntPtr.Zero)
                {
                    delRequireEvent = new XPromterLiteTool.DelRequireTextureEvent(RequireTextureProc);
                    string posx = ConfigHelper.GetValue("PromterX");
                    string posy = ConfigHelper.GetValue("PromterY");
                    orgX = int.Parse(posx);
                    orgY = int.Parse(posy);
                    // The hidden X is fixed at -8000 whatever PromterX holds, so HidePromter moves
                    // the prompter far to the left.
                    orgX = -8000;
                    handlePromter = XPromterLiteTool.CreatePromter(IntPtr.Zero, handlePrev, orgX, orgY, PromterWidth, PromterHeight, delRequireEvent);
                    XPromterLiteTool.SetGlobalHeight(handlePromter, ExtentHeight);

                    // The cue image is sent two seconds later from a background task, which posts
                    // RefreshCueColor back to the dispatcher.
                    System.Threading.Tasks.Task.Factory.StartNew(() =>
                    {
                        Thread.Sleep(2000);
                        this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            try
                            {
                                RefreshCueColor();
                            }
                            catch (Exception e)
                            {
                                MessageBox.Show($"Msg[{e.Message}] Stack[{e.StackTrace}]");
                            }
                        }));
                    });
                }
            }
            catch (Exception e) { MessageBox.Show($"Msg[{e.Message}] Stack[{e.StackTrace}]"); }
        }

        /// <summary>
        /// Paints the cue shape in the configured CueColor, renders gridCue to a bitmap and sends
        /// its pixels as image texture 1. An empty setting falls back to a default color, while an
        /// unparsable one makes ConvertFromString throw before anything is drawn. Both dispatcher
        /// calls are synchronous, so this can be called from any thread.
        /// </summary>
        public void RefreshCueColor()
        {
            string valColor = ConfigHelper.GetValue("CueColor");
            if (string.IsNullOrEmpty(valColor)) { valColor = "#e000ff7f"; }
            System.Windows.Media.Color tmpColor = (System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString(valColor);
            this.Dispatcher.Invoke(new Action(() =>
            {
                pathCue.Fill = new SolidColorBrush(tmpColor);
            }));

            this.Dispatcher.Invoke(new Action(() =>
            {
                RenderTargetBitmap tmpBmp = XPromterLiteTool.CreateScreenshotMeasure(gridCue);
                // Buffer of width times height times 4 bytes, which fits a bitmap of 32 bits per
                // pixel.
                byte[] tmpBmpData = new byte[(int)((tmpBmp.Width * tmpBmp.Height) * 4)];
                int stride = tmpBmp.Format.BitsPerPixel * ((int)tmpBmp.Width) / 8;
                tmpBmp.CopyPixels(Int32Rect.Empty, tmpBmpData, stride, 0);

                XPromterLiteTool.UpdateImageTexture(handlePromter, tmpBmpData, 1, (int)tmpBmp.Width, (int)tmpBmp.Height);
            }));
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Frees the prompter when the window closes; the handle field keeps its old value
            // afterwards.
            XPromterLiteTool.DeletePromter(handlePromter);
        }

        public void ShowPromter()
        {
            // showX and showY stay 0,0 until SetXY is called.
            XPromterLiteTool.SetPromterPos(handlePromter, showX, showY);
        }

        public void HidePromter()
        {
            XPromterLiteTool.SetPromterPos(handlePromter, orgX, orgY);
        }

        public void SetXY(int x, int y)
        {
            // Stores the position and moves the prompter there at once.
            this.showX = x; showY = y; ShowPromter();
        }
    }
}
