// Stand-in for the Android host (Mono.Android): Android.Text.Html, which turns HTML into its text: line breaks and
// paragraphs become new lines, other tags go and entities are decoded (no styles are kept).
using System.Text.RegularExpressions;

namespace Android.Text
{
    public static class Html
    {
        public static ISpanned FromHtml(string source)
        {
            string texto = Regex.Replace(source, @"\s+", " ");
            texto = Regex.Replace(texto, @"<br\s*/?>|</p>|</div>", "\n", RegexOptions.IgnoreCase);
            texto = Regex.Replace(texto, "<[^>]*>", "");
            return new SpannableStringBuilder(System.Net.WebUtility.HtmlDecode(texto));
        }
    }
}
