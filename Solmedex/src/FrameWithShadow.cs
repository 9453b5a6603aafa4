/*
 * Empty Frame subclass that gives a distinct type with no added behavior.
 */
using Xamarin.Forms;

namespace Solmedex
{
    public class FrameWithShadow : Frame
    {
    }
}
