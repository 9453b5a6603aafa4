// Stands in for Android.Runtime (Xamarin.Android) as the resource designer calls it.
namespace Android.Runtime
{
    public static class ResourceIdManager
    {
        public static void UpdateIdValues()
        {
        }
    }
}
