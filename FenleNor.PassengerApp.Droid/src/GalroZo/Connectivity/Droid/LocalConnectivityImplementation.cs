using System;
using Android.App;
using Android.Bluetooth;
using Android.Content;
using Android.Nfc;
using Android.OS;

namespace GalroZo.Connectivity.Droid
{
    /// <summary>
    /// The Preserve attribute with AllMembers keeps the Xamarin linker from stripping members of
    /// this class, even if they are only reached through the interface.
    /// </summary>
    [Android.Runtime.Preserve(AllMembers = true)]

    public class LocalBluetoothImplementation : GalroZo.Connectivity.IBlueooth
    {
        #region Implementation of ISettings

        /// <summary>
        /// Set by Init and used by OpenSettings to launch the settings screen, so Init must run
        /// with an Activity before OpenSettings is called.
        /// </summary>
        private Activity baseActivity;
        public bool CanAutoEnable()
        {
            return true;
        }

        /// <summary>
        /// True only when a default adapter exists and reports enabled; on a device without
        /// Bluetooth the adapter is null and this yields false.
        /// </summary>
        public bool IsEnabled => BluetoothAdapter.DefaultAdapter is {IsEnabled: true };

        public void Disable()
        {
            // Disables only an adapter that exists and is on, so calling this when Bluetooth is
            // off or absent does nothing.
            if (BluetoothAdapter.DefaultAdapter is {IsEnabled: true })
            {
                BluetoothAdapter.DefaultAdapter.Disable();
            }
        }

        public void Enable()
        {
            // A null adapter matches neither pattern, so Enable is also a no-op on devices without
            // Bluetooth.
            if (BluetoothAdapter.DefaultAdapter is {IsEnabled: false})
            {
                BluetoothAdapter.DefaultAdapter.Enable();
            }
        }

        public void OpenSettings()
        {
            if ( BluetoothAdapter.DefaultAdapter is not null)
            {
                var intent = new Intent("android.settings.BLUETOOTH_SETTINGS");
                baseActivity.StartActivity(intent);
            }
        }

        public void Init(object context)
        {

            // Throws InvalidCastException if the context passed is not an Activity.
            baseActivity = (Activity)context;
        }

        #endregion
    }
    
    [Android.Runtime.Preserve(AllMembers = true)]
    public class LocalNfcImplementation : INfc
    {
        #region Implementation of ISettings

        private Activity baseActivity;

      
        /// <summary>
        /// Returns false because Enable and Disable here only open the NFC settings screen for the
        /// user to act on.
        /// </summary>
        public bool CanAutoEnable()
        {
            return false;
        }

        public bool IsEnabled => NfcAdapter.GetDefaultAdapter(Application.Context) is {IsEnabled: true };


        public void Disable()
        {
            // Disable and Enable open the same settings screen and differ only in which adapter
            // state allows it.
            if (NfcAdapter.GetDefaultAdapter(Application.Context) is {IsEnabled: true })
            {
                // Creates an intent that opens your device's NFC settings.
                var intent = new Intent("android.settings.NFC_SETTINGS");
                baseActivity.StartActivity(intent);
            }
        }

        public void Enable()
        {
            if (NfcAdapter.GetDefaultAdapter(Application.Context) is {IsEnabled: false})
            {
                // Creates an intent that opens your device's NFC settings.
                var intent = new Intent("android.settings.NFC_SETTINGS");
                baseActivity.StartActivity(intent);
            }
        }

        public void Init(object context)
        {

            baseActivity = (Activity)context;
        }

        public void OpenSettings()
        {
           
            if ( NfcAdapter.GetDefaultAdapter(Application.Context) is not null)
            {
                // Creates an intent that opens your device's NFC settings.
                var intent = new Intent("android.settings.NFC_SETTINGS");
                baseActivity.StartActivity(intent);
            }
        }

        #endregion

        #region Implementation of INfc

        public void BlockPayment()
        {
            try
            {
                var gfgAdapter = NfcAdapter.GetDefaultAdapter(Application.Context);
                // Reader mode makes the NFC controller poll only for NFC-A tags for this activity
                // and stop acting as an emulated card, which is what blocks payments. Any
                // exception, such as a null adapter, is caught and ignored.
                gfgAdapter.EnableReaderMode(this.baseActivity, new AdapterCallback(),
                    NfcReaderFlags.NfcA | NfcReaderFlags.SkipNdefCheck, null);
            }
            catch (Exception e)
            {
            }
        }

        public void UnblockPayment()
        {
            try
            {
                var gfgAdapter = NfcAdapter.GetDefaultAdapter(Application.Context);
                
                // Must be given the same activity that was passed to EnableReaderMode.
                gfgAdapter.DisableReaderMode(this.baseActivity);
            }
            catch (Exception e)
            {

            }
        }

        #endregion

        /// <summary>
        /// Derives from Java.Lang.Object so it can be passed to the Android NFC API; it exists only
        /// so reader mode can be enabled.
        /// </summary>
        private class AdapterCallback : Java.Lang.Object, NfcAdapter.IReaderCallback
        {
            #region Implementation of IReaderCallback

            public void OnTagDiscovered(Tag tag)
            {


            }

            #endregion
        }
    }
}
