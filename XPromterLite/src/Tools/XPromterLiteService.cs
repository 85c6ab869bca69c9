using XPromterLite.Views;

namespace XPromterLite.Tools
{
    /// <summary>
    /// Static front over the one prompter window that MainWindow creates, for the windows that
    /// hold no reference to it.
    /// </summary>
    public class XPromterLiteService
    {
        /// <summary>
        /// Set by MainWindow before any window that calls the service exists.
        /// </summary>
        public static XPromterWindow PromterWindow;

        public static int GetCurSpeed()
        {
            return PromterWindow.GetSpeed();
        }

        public static int GetCurPos()
        {
            return PromterWindow.CurPos;
        }

        public static int GetMoveHeight()
        {
            return PromterWindow.MoveHeight;
        }

        public static void SetSpeed(int valSpeed)
        {
            PromterWindow.SetSpeed(valSpeed);
        }

        public static void SetCurPos(int valPos)
        {
            PromterWindow.SetCurPos(valPos);
        }

        public static void SetMirror(bool valMirror)
        {
            PromterWindow.SetMirror(valMirror);
        }
    }
}
