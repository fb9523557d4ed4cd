// Stand-in for the Android host (Mono.Android): Android.Views.LayoutInflater, which reads the layout file of an id
// from the resource folder (layout/<name of the Resource.Layout constant>.xml) and builds the views it names.
using System;
using System.IO;
using System.Reflection;
using System.Xml.Linq;
using Android.Content;
using Android.Runtime;
using Android.Util;

namespace Android.Views
{
    public class LayoutInflater : Java.Lang.Object
    {
        internal const string NsAndroid = "http://schemas.android.com/apk/res/android";

        private readonly Context _contexto;

        internal LayoutInflater(Context context) { _contexto = context; }

        /// <summary>
        /// Gives a new inflater on each call, while Android returns the context's layout inflater
        /// service, one per context.
        /// </summary>
        public static LayoutInflater From(Context context) { return new LayoutInflater(context); }

        public static LayoutInflater FromContext(Context context) { return From(context); }

        public View Inflate(int resource, ViewGroup root)
        {
            return Inflate(resource, root, root != null);
        }

        public View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            View plataforma = LayoutDaPlataforma(resource);
            if (plataforma != null)
            {
                if (root != null && attachToRoot)
                {
                    root.AddView(plataforma);
                    return root;
                }
                return plataforma;
            }
            XElement raiz = LeLayout(resource);
            if (raiz.Name.LocalName == "merge")
            {
                if (root == null || !attachToRoot)
                    throw new InflateException("<merge /> can be used only with a valid ViewGroup root and attachToRoot=true");
                CriaFilhos(raiz, root);
                return root;
            }
            // Unlike Android, a given root is never asked to make the view's layout params,
            // whether the view is attached or not.
            View view = CriaView(raiz);
            if (root != null && attachToRoot)
            {
                root.AddView(view);
                return root;
            }
            return view;
        }

        // The platform's layouts: a text of id text1, or two texts of ids text1 and text2.
        private View LayoutDaPlataforma(int resource)
        {
            switch (resource)
            {
                case Android.Resource.Layout.SimpleListItem1:
                case Android.Resource.Layout.SimpleSpinnerItem:
                case Android.Resource.Layout.SimpleSpinnerDropDownItem:
                    return new Android.Widget.TextView(_contexto) { Id = Android.Resource.Id.Text1 };
                case Android.Resource.Layout.SimpleListItem2:
                    // Android's simple_list_item_2 has a TwoLineListItem at its root, not a
                    // vertical LinearLayout.
                    var dois = new Android.Widget.LinearLayout(_contexto) { Orientation = Android.Widget.Orientation.Vertical };
                    dois.AddView(new Android.Widget.TextView(_contexto) { Id = Android.Resource.Id.Text1 });
                    dois.AddView(new Android.Widget.TextView(_contexto) { Id = Android.Resource.Id.Text2 });
                    return dois;
            }
            return null;
        }

        private static XElement LeLayout(int resource)
        {
            string nome = ResourceIdManager.NomeDoId("Layout", resource);
            string arquivo = nome == null ? null : Path.Combine(ResourceIdManager.PastaRecursos, "layout", nome + ".xml");
            // As on Android, where resource files are lower case, names that differ only in case are one file
            // (the build copies one of them).
            if (arquivo != null && !File.Exists(arquivo) && Directory.Exists(Path.GetDirectoryName(arquivo)))
                arquivo = Array.Find(Directory.GetFiles(Path.GetDirectoryName(arquivo)), f => string.Equals(Path.GetFileName(f), nome + ".xml", StringComparison.OrdinalIgnoreCase)) ?? arquivo;
            if (arquivo == null || !File.Exists(arquivo))
                throw new Android.Content.Res.Resources.NotFoundException("Resource ID #0x" + resource.ToString("x") + (nome == null ? "" : " (layout/" + nome + ")"));
            return XDocument.Load(arquivo).Root;
        }

        private View CriaView(XElement elemento)
        {
            Type tipo = TipoDaView(elemento.Name.LocalName);
            View view = (View)Activator.CreateInstance(tipo, _contexto, (IAttributeSet)new Atributos(elemento));
            if (view is ViewGroup)
                CriaFilhos(elemento, (ViewGroup)view);
            return view;
        }

        private void CriaFilhos(XElement elemento, ViewGroup pai)
        {
            // A requestFocus child is skipped, while Android gives the focus to its parent.
            foreach (XElement filho in elemento.Elements())
            {
                // Only the include's layout attribute is read, while Android also puts the
                // include's id, visibility and layout sizes on the included root.
                if (filho.Name.LocalName == "include")
                {
                    string layout = (string)filho.Attribute("layout");
                    Inflate(ResourceIdManager.IdDoNome("Layout", layout.Substring(layout.IndexOf('/') + 1)), pai, true);
                }
                else if (filho.Name.LocalName != "requestFocus")
                {
                    pai.AddView(CriaView(filho));
                }
            }
        }

        // A plain name is a widget of Android.Widget, Android.Webkit or Android.Views; a dotted name is a class
        // of the app, whose namespace layouts write in lower case.
        private static Type TipoDaView(string nome)
        {
            if (nome.IndexOf('.') < 0)
            {
                Type tipo = typeof(View).Assembly.GetType("Android.Widget." + nome) ?? typeof(View).Assembly.GetType("Android.Webkit." + nome)
                    ?? typeof(View).Assembly.GetType("Android.Views." + nome);
                if (tipo != null)
                    return tipo;
            }
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (assembly.IsDynamic)
                    continue;
                foreach (Type tipo in assembly.GetExportedTypes())
                {
                    if (string.Equals(tipo.FullName, nome, StringComparison.OrdinalIgnoreCase) && typeof(View).IsAssignableFrom(tipo))
                        return tipo;
                }
            }
            throw new InflateException("Error inflating class " + nome);
        }

        private class Atributos : IAttributeSet
        {
            private readonly XElement _elemento;

            public Atributos(XElement elemento) { _elemento = elemento; }

            public string GetAttributeValue(string namespaceUri, string name)
            {
                XAttribute atributo = _elemento.Attribute(XName.Get(name, namespaceUri ?? ""));
                return atributo == null ? null : atributo.Value;
            }
        }
    }

    public class InflateException : Android.Util.AndroidRuntimeException
    {
        public InflateException(string message) : base(message) { }
    }
}
