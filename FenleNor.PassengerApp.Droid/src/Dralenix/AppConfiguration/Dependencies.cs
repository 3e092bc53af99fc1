// The head's implementations of the shared app's DependencyService contracts.
[assembly: Xamarin.Forms.Dependency(typeof(FenleNor.PassengerApp.Droid.Version_Android))]
[assembly: Xamarin.Forms.Dependency(typeof(FenleNor.PassengerApp.Droid.Services.FirebaseMessagingBackgroundDependency_Android))]
[assembly: Xamarin.Forms.Dependency(typeof(FenleNor.PassengerApp.Droid.Helpers.CrossPlatform.PlatformSpecific))]
[assembly: Xamarin.Forms.Dependency(typeof(GalroZo.Connectivity.Droid.LocalNfcImplementation))]
[assembly: Xamarin.Forms.Dependency(typeof(GalroZo.Connectivity.Droid.LocalBluetoothImplementation))]
