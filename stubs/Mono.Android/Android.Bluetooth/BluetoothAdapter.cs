// Stand-in for the Android host (Mono.Android): Android.Bluetooth (BluetoothAdapter, BluetoothDevice, BluetoothSocket,
// Bond). This machine has no Bluetooth: DefaultAdapter is null, as on a phone without it, so no device or socket is
// ever made.
using System.Collections.Generic;
using System.IO;

namespace Android.Bluetooth
{
    public sealed class BluetoothAdapter : Java.Lang.Object
    {
        public const string ActionDiscoveryStarted = "android.bluetooth.adapter.action.DISCOVERY_STARTED";
        public const string ActionDiscoveryFinished = "android.bluetooth.adapter.action.DISCOVERY_FINISHED";

        private BluetoothAdapter() { }

        public static BluetoothAdapter DefaultAdapter { get { return null; } }

        public bool IsDiscovering { get; private set; }

        public ICollection<BluetoothDevice> BondedDevices { get { return new BluetoothDevice[0]; } }

        public bool StartDiscovery() { return false; }

        public bool CancelDiscovery() { IsDiscovering = false; return true; }

        public BluetoothDevice GetRemoteDevice(string address) { return new BluetoothDevice(address); }
    }

    public sealed class BluetoothDevice : Java.Lang.Object, Android.OS.IParcelable
    {
        public const string ActionFound = "android.bluetooth.device.action.FOUND";
        public const string ActionBondStateChanged = "android.bluetooth.device.action.BOND_STATE_CHANGED";
        public const string ExtraDevice = "android.bluetooth.device.extra.DEVICE";

        internal BluetoothDevice(string address) { Address = address; }

        public string Address { get; private set; }

        public string Name { get; private set; }

        public Bond BondState { get { return Bond.None; } }

        public BluetoothSocket CreateRfcommSocketToServiceRecord(Java.Util.UUID uuid) { return new BluetoothSocket(); }
    }

    public sealed class BluetoothSocket : Java.Lang.Object
    {
        internal BluetoothSocket() { }

        public Stream OutputStream { get { return Stream.Null; } }

        public void Connect() { throw new Java.IO.IOException("read failed, socket might closed or timeout"); }

        public void Close() { }
    }

    public enum Bond
    {
        None = 10,
        Bonding = 11,
        Bonded = 12
    }
}
