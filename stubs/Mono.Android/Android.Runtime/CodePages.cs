// Stand-in for the Mono runtime of Xamarin.Android: its code pages (I18N), such as 1252, which the app
// reads and writes through Encoding.GetEncoding; on .NET they come from CodePagesEncodingProvider.
using System.Runtime.CompilerServices;
using System.Text;

namespace Android.Runtime
{
    internal static class CodePages
    {
        [ModuleInitializer]
        internal static void Registra()
        {
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        }
    }
}
