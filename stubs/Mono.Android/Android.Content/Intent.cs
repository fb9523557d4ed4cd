// Stand-in for the Android host (Mono.Android): Android.Content.Intent, ComponentName and ActivityNotFoundException; an intent names the
// activity to start and carries its extras.
using System;

namespace Android.Content
{
    /// <summary>
    /// Extras is a live Bundle that always exists here, where Android's Extras gives null when
    /// nothing was put and otherwise a copy. A null context is accepted when naming a component.
    /// </summary>
    public class Intent : Java.Lang.Object, Android.OS.IParcelable
    {
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionDial = "android.intent.action.DIAL";
        public const string ActionChooser = "android.intent.action.CHOOSER";
        public const string ExtraIntent = "android.intent.extra.INTENT";
        public const string ExtraTitle = "android.intent.extra.TITLE";
        public const string ExtraInitialIntents = "android.intent.extra.INITIAL_INTENTS";

        public Intent() { Extras = new Android.OS.Bundle(); }

        public Intent(string action) : this() { Action = action; }

        /// <summary>
        /// ClassName is the .NET full name of the type here, where Xamarin uses the Java name of
        /// the type's generated class.
        /// </summary>
        public Intent(Context packageContext, Type type) : this() { Component = new ComponentName(packageContext == null ? null : packageContext.PackageName, type.FullName); }

        public string Action { get; set; }

        public ComponentName Component { get; set; }

        public Android.Net.Uri Data { get; private set; }

        public string Package { get; private set; }

        public string Type { get; private set; }

        public Android.OS.Bundle Extras { get; private set; }

        /// <summary>
        /// Only the component is set here, where Android also sets the main action, the launcher
        /// category and the new-task and clear-task flags.
        /// </summary>
        public static Intent MakeRestartActivityTask(ComponentName mainActivity)
        {
            return new Intent { Component = mainActivity };
        }

        public Intent SetClass(Context packageContext, Type cls)
        {
            Component = new ComponentName(packageContext == null ? null : packageContext.PackageName, cls.FullName);
            return this;
        }

        public Intent SetPackage(string packageName)
        {
            Package = packageName;
            return this;
        }

        public Intent SetData(Android.Net.Uri data)
        {
            Data = data;
            Type = null;
            return this;
        }

        // An intent that asks the user to choose the activity for target.
        public static Intent CreateChooser(Intent target, string title)
        {
            var chooser = new Intent(ActionChooser);
            chooser.PutExtra(ExtraIntent, target);
            chooser.PutExtra(ExtraTitle, title);
            return chooser;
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

        public bool HasExtra(string name) { return Extras.ContainsKey(name); }

        public Intent PutExtras(Android.OS.Bundle extras) { Extras.PutAll(extras); return this; }

        public Intent PutExtra(string name, bool value) { Extras.Poe(name, value); return this; }

        public Intent PutExtra(string name, float value) { Extras.Poe(name, value); return this; }

        public Intent PutExtra(string name, long value) { Extras.Poe(name, value); return this; }

        public Intent PutExtra(string name, int[] value) { Extras.Poe(name, value); return this; }

        public Intent PutExtra(string name, string[] value) { Extras.Poe(name, value); return this; }

        public Intent PutExtra(string name, Android.OS.IParcelable value) { Extras.Poe(name, value); return this; }

        public Intent PutExtra(string name, Android.OS.IParcelable[] value) { Extras.Poe(name, value); return this; }

        public Intent PutStringArrayListExtra(string name, System.Collections.Generic.IList<string> value) { Extras.Poe(name, value); return this; }

        public bool GetBooleanExtra(string name, bool defaultValue) { return Extras.Le(name, defaultValue); }

        public float GetFloatExtra(string name, float defaultValue) { return Extras.Le(name, defaultValue); }

        public long GetLongExtra(string name, long defaultValue) { return Extras.Le(name, defaultValue); }

        public int[] GetIntArrayExtra(string name) { return Extras.Le<int[]>(name, null); }

        public System.Collections.Generic.IList<string> GetStringArrayListExtra(string name) { return Extras.Le<System.Collections.Generic.IList<string>>(name, null); }

        public Android.OS.IParcelable GetParcelableExtra(string name) { return Extras.Le<Android.OS.IParcelable>(name, null); }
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
