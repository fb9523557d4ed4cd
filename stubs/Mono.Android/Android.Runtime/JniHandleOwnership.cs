// Stand-in for the Android host (Mono.Android): Android.Runtime.JniHandleOwnership, taken by the handle constructors.
namespace Android.Runtime
{
    public enum JniHandleOwnership
    {
        DoNotTransfer = 0,
        TransferLocalRef = 1,
        TransferGlobalRef = 2
    }
}
