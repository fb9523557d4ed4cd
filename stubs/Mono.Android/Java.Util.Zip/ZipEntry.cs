// Stand-in for the Android host (Mono.Android): Java.Util.Zip.ZipEntry, an entry name of a zip file.
namespace Java.Util.Zip
{
    public class ZipEntry : Java.Lang.Object
    {
        public ZipEntry(string name) { Name = name; }

        public string Name { get; private set; }
    }
}
