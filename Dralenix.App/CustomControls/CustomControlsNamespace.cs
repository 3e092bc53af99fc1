// The payment pages import this namespace of the framework but use no type from it; it holds only an
// internal marker so that the import resolves.
namespace Dralenix.App.CustomControls
{
    internal static class CustomControlsNamespace
    {
    }
}
