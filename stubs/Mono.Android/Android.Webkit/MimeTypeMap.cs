// Stand-in for the Android host (Mono.Android): Android.Webkit.MimeTypeMap and Java.Net.URLConnection's guess, from
// one table of the common file extensions.
using System.Collections.Generic;

namespace Android.Webkit
{
    public class MimeTypeMap : Java.Lang.Object
    {
        /// <summary>
        /// Only these extensions are known here; others give null even where Android maps them.
        /// </summary>
        internal static readonly Dictionary<string, string> Tipos = new Dictionary<string, string>
        {
            { "pdf", "application/pdf" }, { "txt", "text/plain" }, { "htm", "text/html" }, { "html", "text/html" },
            { "xml", "text/xml" }, { "csv", "text/csv" }, { "jpg", "image/jpeg" }, { "jpeg", "image/jpeg" },
            { "png", "image/png" }, { "gif", "image/gif" }, { "bmp", "image/bmp" }, { "zip", "application/zip" },
            { "doc", "application/msword" }, { "xls", "application/vnd.ms-excel" }, { "mp3", "audio/mpeg" },
            { "mp4", "video/mp4" }, { "3gp", "video/3gpp" }, { "apk", "application/vnd.android.package-archive" }
        };

        private static readonly MimeTypeMap _singleton = new MimeTypeMap();

        public static MimeTypeMap Singleton { get { return _singleton; } }

        public string GetMimeTypeFromExtension(string extension)
        {
            string tipo;
            return extension != null && Tipos.TryGetValue(extension.TrimStart('.').ToLowerInvariant(), out tipo) ? tipo : null;
        }
    }
}
