/*
 * Find-and-replace tool window that reports each button press through ClickEvent, passing the
 * contents of both text boxes. The subscriber does the search and can write a status message
 * through ShowInfo. Closing only hides the window unless NeedExit is set.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using XPromterLite.Tools;

namespace XPromterLite.Views
{
    /// <summary>
    /// Interaction logic for ReplaceWindow.xaml
    /// </summary>
    public partial class ReplaceWindow : Window
    {
        public bool NeedExit = false;
        public string ShowInfo { set { tbInfo.Text = value; } }

        /// <summary>
        /// valFindOrReplace is true for Find Next and false for Replace, and both buttons here pass
        /// valForward as true.
        /// </summary>
        public delegate void FindEventHandler(object sender, bool valFindOrReplace, bool valForward, string valFindStr, string valReplaceStr);
        public FindEventHandler ClickEvent;
        
        
        public ReplaceWindow()
        {
            InitializeComponent();
            SetLanguage("English");
        }

        private void SetLanguage(string valLanguage)
        {
            lbFind.Text = LanguageHelper.FindText;
            lbReplace.Text = LanguageHelper.ReplaceText;
            btnFindNext.Content = LanguageHelper.FindNextText;
            btnReplace.Content = LanguageHelper.ReplaceText;
            Title = LanguageHelper.FindReplaceText;
        }

        private void btnReplace_Click(object sender, RoutedEventArgs e)
        {
            this.ClickEvent?.Invoke(sender, false, true, tbFind.Text, tbReplace.Text);
        }

        private void btnFindNext_Click(object sender, RoutedEventArgs e)
        {
            this.ClickEvent?.Invoke(sender, true, true, tbFind.Text, tbReplace.Text);
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Hiding keeps the window and its entered text for the next time it is shown.
            if (NeedExit == false)
            {
                e.Cancel = true;
                this.Hide();
            }
        }

        /// <summary>
        /// Clears the status message.
        /// </summary>
        internal void Reset()
        {
            ShowInfo = "";
        }
    }
}
