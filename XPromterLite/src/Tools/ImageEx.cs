/*
 * An Image control that keeps the base class's layout but draws the source itself, into a
 * RenderSize rectangle shifted vertically; it draws nothing when Source is null.
 */
using System.Windows.Interop;
using System.Windows.Controls.Primitives;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Security.Permissions;
using Microsoft.Win32;
using System.Windows.Threading;

namespace XPromterLite.Tools
{
    public class ImageEx : System.Windows.Controls.Image
    {

        protected override Size MeasureOverride(Size constraint)
        {
            return base.MeasureOverride(constraint);
        }
        protected override void OnRender(DrawingContext dc)
        {
            ImageSource imageSource = Source;
            if (imageSource != null)
            {
                // The top edge sits at -(ActualHeight - DesiredSize.Height)/2, so an ActualHeight
                // of 200 with a desired height of 100 draws from y = -50.
                dc.DrawImage(imageSource, new Rect(new System.Windows.Point(0,-(ActualHeight - DesiredSize.Height)/2), RenderSize));
            }
        }
    }
}
