/*
 * Dialog for entering a marker's comment and a one-letter shortcut. Key presses in the shortcut
 * box are intercepted and turned into a single letter, which is checked against LstMarkerInfo; a
 * match shows tbInfo, and OK will not close the dialog while tbInfo is visible. After ShowDialog
 * returns true, the caller reads MarkerId, Comment and Shortcut.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using XPromterLite.Models;
using XPromterLite.Tools;

namespace XPromterLite.Views
{
    /// <summary>
    /// Interaction logic for MarkerEditWindow.xaml
    /// </summary>
    public partial class MarkerEditWindow : Window
    {
        /// <summary>
        /// Markers whose shortcuts count as taken; when it is null, no duplicate check is made.
        /// </summary>
        public List<MarkerInfo> LstMarkerInfo { get; set; }
        
        public string MarkerId;
        public string Comment;
        public string Shortcut;
        /// <summary>
        /// Set while the text-changed handler rewrites the box, so that the rewrite does not run
        /// the trimming again.
        /// </summary>
        private bool bSelfEdit = false;


        public MarkerEditWindow()
        {
            InitializeComponent();
            SetLanguage("English");
        }

        private void SetLanguage(string valLanguage)
        {
            lbComment.Text = LanguageHelper.CommentText;
            lbShortcut.Text = LanguageHelper.ShortcutText;
            btnOK.Content = LanguageHelper.OKText;
            btnCancel.Content = LanguageHelper.CancelText;
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // A visible tbInfo means the shortcut matches another marker, so the dialog stays
            // open.
            if (tbInfo.Visibility == Visibility.Visible) return;
            // A new id is made on every OK.
            MarkerId = Guid.NewGuid().ToString();
            Comment = tbComment.Text;
            Shortcut = tbShortcut.Text;
            this.DialogResult = true;
        }

        private void tbShortcut_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (bSelfEdit) return;
            // Keeps only the character at index 1, so "AB" becomes "B".
            if (tbShortcut.Text.Length > 1)
            {
                bSelfEdit = true;
                tbShortcut.Text = tbShortcut.Text.Substring(1, 1);
                bSelfEdit = false;
            }
        }

        private void tbShortcut_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Marking every key as handled stops normal typing, so the box changes only through
            // the assignments below.
            e.Handled = true;
            if (e.Key >= Key.A && e.Key <= Key.Z)
            {
                // The names of keys A to Z are single capital letters, so Key.Q gives "Q".
                tbShortcut.Text = e.Key.ToString();
            }
            else if (e.Key == Key.Back)
            {
                tbShortcut.Text = "";
                tbInfo.Visibility = Visibility.Hidden;
            }


            // Runs after any key, including keys that leave the text unchanged; an empty shortcut
            // matches a marker whose Shortcut is also empty.
            if (LstMarkerInfo != null)
            {
                bool bSameShortcut = (LstMarkerInfo.Find(it => it.Shortcut == tbShortcut.Text) != null);
                tbInfo.Visibility = bSameShortcut ? Visibility.Visible : Visibility.Hidden;
            }
        }
    }
}
