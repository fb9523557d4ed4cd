// Stand-in for the Android host (Mono.Android): Android.Database.Sqlite.DatabaseOpenFlags.
using System;

namespace Android.Database.Sqlite
{
    [Flags]
    public enum DatabaseOpenFlags
    {
        OpenReadonly = 1
    }
}
