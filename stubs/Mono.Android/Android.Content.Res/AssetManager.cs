// Stand-in for the Android host (Mono.Android): Android.Content.Res.AssetManager, reading the app's assets from the
// Assets folder copied beside the build.
using System;
using System.IO;

namespace Android.Content.Res
{
    public class AssetManager : Java.Lang.Object
    {
        /// <summary>
        /// Folder of the app's assets.
        /// </summary>
        public static string PastaAssets = Path.Combine(AppContext.BaseDirectory, "Assets");

        public Stream Open(string fileName)
        {
            string arquivo = Path.Combine(PastaAssets, fileName);
            if (!File.Exists(arquivo))
                throw new Java.IO.FileNotFoundException(fileName);
            return File.OpenRead(arquivo);
        }
    }
}
