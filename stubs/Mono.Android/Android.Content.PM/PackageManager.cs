// Stand-in for the Android host (Mono.Android): Android.Content.PM.PackageManager and PackageInfo; what it says of
// the app comes from AndroidManifest.xml copied beside the build, and its launcher from the activity marked MainLauncher.
using System;
using System.IO;
using System.Reflection;
using System.Xml.Linq;
using Android.App;

namespace Android.Content.PM
{
    public class PackageManager : Java.Lang.Object
    {
        internal class Manifesto
        {
            internal static string Arquivo = Path.Combine(AppContext.BaseDirectory, "AndroidManifest.xml");

            internal static string Pacote { get { return Atributo(null, "package") ?? "app"; } }

            internal static string Atributo(string ns, string nome)
            {
                if (!File.Exists(Arquivo))
                    return null;
                XAttribute atributo = XDocument.Load(Arquivo).Root.Attribute(XName.Get(nome, ns ?? ""));
                return atributo == null ? null : atributo.Value;
            }
        }

        public class NameNotFoundException : Java.Lang.Exception
        {
            public NameNotFoundException(string message) : base(message) { }
        }

        /// <summary>
        /// Any package other than the app throws NameNotFoundException here, even one that Android
        /// has installed. The flags are ignored, and a missing versionCode reads as 0.
        /// </summary>
        public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
        {
            const string android = "http://schemas.android.com/apk/res/android";
            if (packageName != Manifesto.Pacote || !File.Exists(Manifesto.Arquivo))
                throw new NameNotFoundException(packageName);
            return new PackageInfo
            {
                PackageName = packageName,
                VersionName = Manifesto.Atributo(android, "versionName"),
                VersionCode = int.Parse(Manifesto.Atributo(android, "versionCode") ?? "0")
            };
        }

        // Only the app is installed here.
        public System.Collections.Generic.IList<PackageInfo> GetInstalledPackages(PackageInfoFlags flags)
        {
            return new[] { new PackageInfo { PackageName = Manifesto.Pacote } };
        }

        // Only the app's own activities are here: an intent that names one of them resolves to it, any other to none.
        public System.Collections.Generic.IList<ResolveInfo> QueryIntentActivities(Intent intent, PackageInfoFlags flags)
        {
            var lista = new System.Collections.Generic.List<ResolveInfo>();
            if (intent.Component != null && Activity.TipoDaActivity(intent.Component.ClassName) != null)
                lista.Add(new ResolveInfo());
            return lista;
        }

        // Null when the package is not the app or it has no launcher activity.
        public Intent GetLaunchIntentForPackage(string packageName)
        {
            if (packageName != Manifesto.Pacote)
                return null;
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (assembly.IsDynamic)
                    continue;
                foreach (Type tipo in assembly.GetExportedTypes())
                {
                    var atributo = (ActivityAttribute)Attribute.GetCustomAttribute(tipo, typeof(ActivityAttribute));
                    // The returned intent names only the component. Android's launch intent also
                    // carries the MAIN action and the LAUNCHER category.
                    if (atributo != null && atributo.MainLauncher)
                        return new Intent { Component = new ComponentName(packageName, tipo.FullName) };
                }
            }
            return null;
        }
    }

    public class ResolveInfo : Java.Lang.Object
    {
    }

    public class PackageInfo : Java.Lang.Object
    {
        public string PackageName { get; internal set; }

        public string VersionName { get; internal set; }

        public int VersionCode { get; internal set; }
    }

    [Flags]
    public enum PackageInfoFlags
    {
        MatchDefaultOnly = 65536
    }

    public enum ScreenOrientation
    {
        Unspecified = -1,
        Landscape = 0,
        Portrait = 1,
        Sensor = 4,
        SensorPortrait = 7
    }

    [Flags]
    public enum ConfigChanges
    {
        Keyboard = 16,
        KeyboardHidden = 32,
        Orientation = 128,
        ScreenSize = 1024
    }
}
