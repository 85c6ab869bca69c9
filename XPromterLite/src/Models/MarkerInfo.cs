using System.Windows.Documents;

namespace XPromterLite.Models
{
    /// <summary>
    /// A marker in the script: a row of MarkerWindow's grid and the place it jumps to.
    /// </summary>
    public class MarkerInfo
    {
        /// <summary>
        /// 1-based row number, rewritten by MarkerWindow.RefreshUI.
        /// </summary>
        public string No { get; set; }
        public string MarkerId { get; set; }
        public string Comment { get; set; }
        /// <summary>
        /// A letter A to Z whose key jumps to the marker, or empty.
        /// </summary>
        public string Shortcut { get; set; }
        /// <summary>
        /// Where the marker stands in the editor's document. A TextPointer moves with the text
        /// around it, so edits before the marker keep it on its place.
        /// </summary>
        public TextPointer Position { get; set; }
    }
}
