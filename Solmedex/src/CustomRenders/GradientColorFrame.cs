/*
 * Frame carrying start and end colors as plain properties, not bindable ones.
 */
using Xamarin.Forms;

namespace Solmedex.CustomRenders
{
    public class GradientColorFrame : Frame
    {
        public Color StartColor { get; set; }
        public Color EndColor { get; set; }

    }
}
