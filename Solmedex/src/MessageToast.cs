/*
 * Registered IMessage implementation that appends every message, long or short alike, to the
 * static Shown list instead of displaying it.
 */
using System.Collections.Generic;
using Xamarin.Forms;

[assembly: Dependency(typeof(Solmedex.MessageToast))]
namespace Solmedex
{
    public class MessageToast : IMessage
    {
        /// <summary>
        /// Static, so every instance shares one growing list.
        /// </summary>
        public static readonly List<string> Shown = new List<string>();

        public void LongTime(string message)
        {
            Shown.Add(message);
        }

        public void ShortTime(string message)
        {
            Shown.Add(message);
        }
    }
}
