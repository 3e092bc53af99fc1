// The head's effects, resolved by the shared code as "Xamarin.<name>" (the group is set in Effects.cs).
using FenleNor.PassengerApp.Droid.Effects;
using Xamarin.Forms;

[assembly: ExportEffect(typeof(SearchBarRemoveIconEffect), nameof(SearchBarRemoveIconEffect))]
[assembly: ExportEffect(typeof(SearchBarRemoveCancelEffect), nameof(SearchBarRemoveCancelEffect))]
[assembly: ExportEffect(typeof(SearchBarWhiteBarEffect), nameof(SearchBarWhiteBarEffect))]
[assembly: ExportEffect(typeof(ScreenshotSecureEffect), nameof(ScreenshotSecureEffect))]
[assembly: ExportEffect(typeof(SelectTransparentEffect), nameof(SelectTransparentEffect))]
