/*
 * Contract for showing a message to the user, with a longer and a shorter display variant.
 */
namespace Solmedex
{
    public interface IMessage
    {
        void LongTime(string message);
        void ShortTime(string message);
    }
}
