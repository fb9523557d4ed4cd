// Stand-in for the Android host (Mono.Android): Android.Content.Intent, ComponentName and ActivityNotFoundException; an intent names the
// activity to start and carries its extras.
using System;

namespace Android.Content
{
    public class Intent : Java.Lang.Object
    {
        public const string ActionView = "android.intent.action.VIEW";

        public Intent() { Extras = new Android.OS.Bundle(); }

        public Intent(string action) : this() { Action = action; }

        public Intent(Context packageContext, Type type) : this() { Component = new ComponentName(packageContext == null ? null : packageContext.PackageName, type.FullName); }

        public string Action { get; set; }

        public ComponentName Component { get; set; }

        public Android.Net.Uri Data { get; private set; }

        public string Type { get; private set; }

        public Android.OS.Bundle Extras { get; private set; }

        public static Intent MakeRestartActivityTask(ComponentName mainActivity)
        {
            return new Intent { Component = mainActivity };
        }

        public Intent SetDataAndType(Android.Net.Uri data, string type)
        {
            Data = data;
            Type = type;
            return this;
        }

        public Intent PutExtra(string name, string value) { Extras.PutString(name, value); return this; }

        public string GetStringExtra(string name) { return Extras.GetString(name); }

        public Intent PutExtra(string name, int value) { Extras.PutInt(name, value); return this; }

        public int GetIntExtra(string name, int defaultValue) { return Extras.GetInt(name, defaultValue); }
    }

    public class ComponentName : Java.Lang.Object
    {
        public ComponentName(string pkg, string cls)
        {
            PackageName = pkg;
            ClassName = cls;
        }

        public string PackageName { get; private set; }

        public string ClassName { get; private set; }
    }

    public class ActivityNotFoundException : Java.Lang.RuntimeException
    {
        public ActivityNotFoundException(string message) : base(message) { }
    }
}
