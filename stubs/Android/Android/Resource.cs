// Stands in for Mono.Android's Android.Resource: the framework's own resource ids (none are read by constant here).
namespace Android
{
    public sealed partial class Resource
    {
    }
}
