// Stand-in for the Android host (Mono.Android): Android.Bluetooth (BluetoothAdapter, BluetoothDevice, BluetoothSocket,
// Bond). The phone has an adapter, present and on; its paired devices are the setting ANDROID_BLUETOOTH_PAIRED
// ("name=MAC;name=MAC..."; none when not set). No other device is in range, so a search finds nothing new. A socket to
// a paired device (a printer) connects, and what the app writes to it is added to the file
// sdcard/bluetooth/<MAC with '-' for ':'>.prn of the storage.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Android.Bluetooth
{
    public sealed class BluetoothAdapter : Java.Lang.Object
    {
        public const string ActionDiscoveryStarted = "android.bluetooth.adapter.action.DISCOVERY_STARTED";
        public const string ActionDiscoveryFinished = "android.bluetooth.adapter.action.DISCOVERY_FINISHED";

        private static readonly BluetoothAdapter _adaptador = new BluetoothAdapter();

        private BluetoothAdapter() { }

        public static BluetoothAdapter DefaultAdapter { get { return _adaptador; } }

        public bool IsEnabled { get { return true; } }

        public bool IsDiscovering { get; private set; }

        // The paired devices of the setting, read at each call.
        public ICollection<BluetoothDevice> BondedDevices
        {
            get
            {
                return (System.Environment.GetEnvironmentVariable("ANDROID_BLUETOOTH_PAIRED") ?? "")
                    .Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries)
                    .Select(p => p.Split('=')).Where(p => p.Length == 2)
                    .Select(p => new BluetoothDevice(p[1].Trim().ToUpperInvariant(), p[0].Trim())).ToList();
            }
        }

        // Nothing else is in range: no search is started.
        public bool StartDiscovery() { return false; }

        public bool CancelDiscovery() { IsDiscovering = false; return true; }

        public BluetoothDevice GetRemoteDevice(string address)
        {
            return BondedDevices.FirstOrDefault(d => string.Equals(d.Address, address, StringComparison.OrdinalIgnoreCase))
                ?? new BluetoothDevice(address, null);
        }
    }

    public sealed class BluetoothDevice : Java.Lang.Object, Android.OS.IParcelable
    {
        public const string ActionFound = "android.bluetooth.device.action.FOUND";
        public const string ActionBondStateChanged = "android.bluetooth.device.action.BOND_STATE_CHANGED";
        public const string ExtraDevice = "android.bluetooth.device.extra.DEVICE";

        internal BluetoothDevice(string address, string name) { Address = address; Name = name; }

        public string Address { get; private set; }

        public string Name { get; private set; }

        public Bond BondState { get { return Name != null ? Bond.Bonded : Bond.None; } }

        public BluetoothSocket CreateRfcommSocketToServiceRecord(Java.Util.UUID uuid) { return new BluetoothSocket(this); }

        // The hidden createInsecureRfcommSocket(int) of Android, reached by the app through JNI only.
        internal BluetoothSocket CreateInsecureRfcommSocket(int channel) { return new BluetoothSocket(this); }
    }

    public sealed class BluetoothSocket : Java.Lang.Object
    {
        private readonly BluetoothDevice _dispositivo;
        private Stream _saida;

        internal BluetoothSocket(BluetoothDevice dispositivo) { _dispositivo = dispositivo; }

        public Stream OutputStream
        {
            get
            {
                if (_saida == null)
                    throw new Java.IO.IOException("socket not connected");
                return _saida;
            }
        }

        // Only a paired device is in range.
        public void Connect()
        {
            if (_dispositivo.BondState != Bond.Bonded)
                throw new Java.IO.IOException("read failed, socket might closed or timeout");
            string pasta = Path.Combine(Android.OS.Environment.ExternalStorageDirectory.AbsolutePath, "bluetooth");
            Directory.CreateDirectory(pasta);
            _saida = new FileStream(Path.Combine(pasta, _dispositivo.Address.Replace(':', '-') + ".prn"), FileMode.Append, FileAccess.Write);
        }

        public void Close()
        {
            if (_saida != null)
                _saida.Dispose();
            _saida = null;
        }
    }

    public enum Bond
    {
        None = 10,
        Bonding = 11,
        Bonded = 12
    }
}
