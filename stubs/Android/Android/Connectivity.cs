// Stands in for Mono.Android's Android.Bluetooth and Android.Nfc: the phone's Bluetooth and NFC adapters.
using System;
using Android.App;
using Android.Content;
using Android.OS;

namespace Android.Bluetooth
{
    /// <summary>
    /// The phone's Bluetooth adapter: present and switched on.
    /// </summary>
    public sealed class BluetoothAdapter : Java.Lang.Object
    {
        public static BluetoothAdapter DefaultAdapter { get; } = new BluetoothAdapter();

        public bool IsEnabled { get; private set; } = true;

        public bool Enable()
        {
            IsEnabled = true;
            return true;
        }

        public bool Disable()
        {
            IsEnabled = false;
            return true;
        }
    }
}

namespace Android.Nfc
{
    [Flags]
    public enum NfcReaderFlags
    {
        NfcA = 0x1,
        SkipNdefCheck = 0x80,
    }

    public sealed class Tag : Java.Lang.Object
    {
    }

    /// <summary>
    /// The phone's NFC adapter: present and switched on. Reader mode is kept per activity.
    /// </summary>
    public sealed class NfcAdapter : Java.Lang.Object
    {
        static readonly NfcAdapter adapter = new NfcAdapter();

        public static NfcAdapter GetDefaultAdapter(Context context) => adapter;

        public bool IsEnabled => true;

        /// <summary>
        /// The activity in reader mode, or null: while set, the phone does not act as a contactless card.
        /// </summary>
        public Activity ReaderModeActivity { get; private set; }

        public void EnableReaderMode(Activity activity, IReaderCallback callback, NfcReaderFlags flags, Bundle extras)
        {
            ReaderModeActivity = activity;
        }

        public void DisableReaderMode(Activity activity)
        {
            ReaderModeActivity = null;
        }

        public interface IReaderCallback
        {
            void OnTagDiscovered(Tag tag);
        }
    }
}
