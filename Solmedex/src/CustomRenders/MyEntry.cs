/*
 * Entry subclass with no added members, giving a distinct type only.
 */
using Xamarin.Forms;

namespace Solmedex.CustomRenders
{
    public class MyEntry : Entry
    {
        public MyEntry()
        {
        }
    }
}
