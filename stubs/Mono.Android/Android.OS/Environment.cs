// Stand-in for the Android host (Mono.Android): Android.OS.Environment. The phone's storage is one folder on disk,
// given by the setting ANDROID_STORAGE (default: android-storage under the working folder), holding sdcard/, data/ and system/.
using System.IO;

namespace Android.OS
{
    public class Environment : Java.Lang.Object
    {
        public const string MediaMounted = "mounted";

        /// <summary>
        /// The folder that stands for the phone's storage.
        /// </summary>
        public static string PastaArmazenamento = System.Environment.GetEnvironmentVariable("ANDROID_STORAGE")
            ?? Path.Combine(Directory.GetCurrentDirectory(), "android-storage");

        public static Java.IO.File ExternalStorageDirectory { get { return Pasta("sdcard"); } }

        public static Java.IO.File DataDirectory { get { return Pasta("data"); } }

        public static Java.IO.File RootDirectory { get { return Pasta("system"); } }

        public static string ExternalStorageState { get { return MediaMounted; } }

        private static Java.IO.File Pasta(string nome)
        {
            string caminho = Path.Combine(Path.GetFullPath(PastaArmazenamento), nome);
            Directory.CreateDirectory(caminho);
            return new Java.IO.File(caminho);
        }
    }
}
