// Stand-in for the Android host (Mono.Android): Android.Runtime.ResourceIdManager, which finds the app's Resource class;
// the stand-in also maps its ids to resource names and finds the resource files copied beside the build.
using System;
using System.IO;
using System.Reflection;

namespace Android.Runtime
{
    public static class ResourceIdManager
    {
        private static bool _atualizado;
        private static Type _recursoApp;

        /// <summary>
        /// Folder of the app's Android resources (layout/, values/, drawable/ ...), copied beside the build.
        /// </summary>
        public static string PastaRecursos = Path.Combine(AppContext.BaseDirectory, "Resources");

        // Calls the app's Resource.UpdateIdValues once, which hands the app's ids to the libraries.
        public static void UpdateIdValues()
        {
            if (_atualizado)
                return;
            Type recurso = RecursoApp;
            if (recurso == null)
                return;
            _atualizado = true;
            recurso.GetMethod("UpdateIdValues", BindingFlags.Public | BindingFlags.Static).Invoke(null, null);
        }

        /// <summary>
        /// The app's Resource class: the loaded class named Resource that has UpdateIdValues.
        /// </summary>
        internal static Type RecursoApp
        {
            get
            {
                if (_recursoApp != null)
                    return _recursoApp;
                foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
                {
                    if (assembly.IsDynamic)
                        continue;
                    foreach (Type tipo in assembly.GetExportedTypes())
                    {
                        if (tipo.Name == "Resource" && tipo.GetMethod("UpdateIdValues", BindingFlags.Public | BindingFlags.Static) != null)
                            return _recursoApp = tipo;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Name of the resource id of a kind ("Layout", "Id", "Drawable" ...), or null when the app has none.
        /// </summary>
        internal static string NomeDoId(string tipo, int id)
        {
            Type classe = RecursoApp == null ? null : RecursoApp.GetNestedType(tipo);
            if (classe == null)
                return null;
            foreach (FieldInfo campo in classe.GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                if (campo.FieldType == typeof(int) && (int)campo.GetValue(null) == id)
                    return campo.Name;
            }
            return null;
        }

        /// <summary>
        /// Id of a named resource of a kind, or 0 when the app has none.
        /// </summary>
        internal static int IdDoNome(string tipo, string nome)
        {
            Type classe = RecursoApp == null ? null : RecursoApp.GetNestedType(tipo);
            FieldInfo campo = classe == null ? null : classe.GetField(nome, BindingFlags.Public | BindingFlags.Static);
            return campo == null || campo.FieldType != typeof(int) ? 0 : (int)campo.GetValue(null);
        }

        /// <summary>
        /// The text of a resource attribute: "@string/name" is read from values/*.xml, anything else is the text itself.
        /// </summary>
        internal static string Texto(string valor)
        {
            if (valor == null || !valor.StartsWith("@string/"))
                return valor;
            string nome = valor.Substring("@string/".Length);
            System.Xml.Linq.XElement e = Valor("string", nome);
            if (e == null)
                throw new Android.Content.Res.Resources.NotFoundException("String resource " + valor);
            return e.Value;
        }

        /// <summary>
        /// The element of a value resource (string, color, dimen, string-array ...) of values/*.xml, found by its name;
        /// null when there is none.
        /// </summary>
        internal static System.Xml.Linq.XElement Valor(string elemento, string nome)
        {
            string pasta = Path.Combine(PastaRecursos, "values");
            if (Directory.Exists(pasta))
            {
                foreach (string arquivo in Directory.GetFiles(pasta, "*.xml"))
                {
                    foreach (System.Xml.Linq.XElement e in System.Xml.Linq.XDocument.Load(arquivo).Root.Elements())
                    {
                        // <color name=...> or <item type="color" name=...>
                        if ((e.Name.LocalName == elemento || e.Name.LocalName == "item" && (string)e.Attribute("type") == elemento) && (string)e.Attribute("name") == nome)
                            return e;
                    }
                }
            }
            return null;
        }
    }
}
