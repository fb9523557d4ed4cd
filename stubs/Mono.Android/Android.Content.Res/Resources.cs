// Stand-in for the Android host (Mono.Android): Android.Content.Res.Resources, the app's resources read from the resource
// folder (values/*.xml and drawable*/), with the fixed screen of the stand-in (480 x 800 pixels, 1.5 pixels a dp).
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using Android.Graphics;
using Android.Runtime;
using Android.Util;

namespace Android.Content.Res
{
    public class Resources : Java.Lang.Object
    {
        public class NotFoundException : Android.Util.AndroidRuntimeException
        {
            public NotFoundException(string message) : base(message) { }
        }

        public DisplayMetrics DisplayMetrics { get { return new DisplayMetrics(); } }

        public Configuration Configuration { get { return new Configuration(); } }

        private static string Nome(string tipo, int id)
        {
            string nome = ResourceIdManager.NomeDoId(tipo, id);
            if (nome == null)
                throw new NotFoundException("Resource ID #0x" + id.ToString("x"));
            return nome;
        }

        private static XElement Valor(string elemento, string tipo, int id)
        {
            XElement valor = ResourceIdManager.Valor(elemento, Nome(tipo, id));
            if (valor == null)
                throw new NotFoundException(elemento + " resource ID #0x" + id.ToString("x"));
            return valor;
        }

        public string GetString(int id) { return ResourceIdManager.Texto("@string/" + Nome("String", id)); }

        public string[] GetStringArray(int id)
        {
            return Valor("string-array", "Array", id).Elements("item").Select(i => ResourceIdManager.Texto(i.Value)).ToArray();
        }

        // A colour is written #RGB, #ARGB, #RRGGBB or #AARRGGBB, or names another colour.
        public Color GetColor(int id) { return Cor(Valor("color", "Color", id).Value.Trim()); }

        private static Color Cor(string valor)
        {
            if (valor.StartsWith("@color/"))
            {
                XElement outra = ResourceIdManager.Valor("color", valor.Substring("@color/".Length));
                if (outra == null)
                    throw new NotFoundException("Color resource " + valor);
                return Cor(outra.Value.Trim());
            }
            string hex = valor.TrimStart('#');
            if (hex.Length <= 4)
                hex = string.Concat(hex.Select(c => new string(c, 2)));
            if (hex.Length == 6)
                hex = "FF" + hex;
            return new Color(unchecked((int)uint.Parse(hex, NumberStyles.HexNumber)));
        }

        // A dimension in pixels: dp and sp times the density, pt and in and mm by the screen's dots an inch.
        public float GetDimension(int id)
        {
            string valor = Valor("dimen", "Dimension", id).Value.Trim();
            int fim = valor.Length;
            while (fim > 0 && char.IsLetter(valor[fim - 1]))
                fim--;
            float numero = float.Parse(valor.Substring(0, fim), CultureInfo.InvariantCulture);
            DisplayMetrics metricas = DisplayMetrics;
            switch (valor.Substring(fim))
            {
                case "px": return numero;
                case "pt": return numero * metricas.Xdpi / 72;
                case "in": return numero * metricas.Xdpi;
                case "mm": return numero * metricas.Xdpi / 25.4f;
                // dp, sp and any other suffix are all multiplied by Density here, while Android
                // scales sp by ScaledDensity, which follows the user's font size.
                default: return numero * metricas.Density;
            }
        }

        // An image file, a colour of values/ (<drawable name="...">#...</drawable>), or a drawable file of xml.
        public Android.Graphics.Drawables.Drawable GetDrawable(int id)
        {
            Bitmap imagem = BitmapFactory.DecodeResource(this, id);
            if (imagem != null)
                return new Android.Graphics.Drawables.BitmapDrawable(imagem);
            string nome = Nome("Drawable", id);
            XElement cor = ResourceIdManager.Valor("drawable", nome);
            if (cor != null)
                return cor.Value.Trim() == "@null" ? null : new Android.Graphics.Drawables.ColorDrawable(Cor(cor.Value.Trim()));
            if (System.IO.Directory.Exists(ResourceIdManager.PastaRecursos))
            {
                foreach (string pasta in System.IO.Directory.GetDirectories(ResourceIdManager.PastaRecursos, "drawable*"))
                {
                    // This method does not read an xml drawable; it passes on only its name, while
                    // Android inflates the file into the drawable it describes.
                    if (System.IO.File.Exists(System.IO.Path.Combine(pasta, nome + ".xml")))
                        return new Android.Graphics.Drawables.Drawable.DoArquivo(nome);
                }
            }
            throw new NotFoundException("Drawable resource ID #0x" + id.ToString("x"));
        }
    }
}
