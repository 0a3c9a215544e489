// Stand-in for Android.Runtime.ResourceIdManager: the stand-in phone looks up no Android resource,
// so there are no resource ids to update.
namespace Android.Runtime
{
    public static class ResourceIdManager
    {
        public static void UpdateIdValues() { }
    }
}
