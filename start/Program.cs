// O start: faz o papel do telefone para o app. Cria a classe [Application] do app, inicia a activity
// MainLauncher e mostra a tela; depois lê da entrada padrão um toque por linha e mostra a tela após cada um:
//   tap ID | type ID TEXTO | pick ID POSICAO | menu TITULO | dialog TEXTO-DO-BOTAO (ou seu ID) | back | show | quit
// O resto é o código do próprio app, rodando sobre o stand-in do Android (stubs/Mono.Android).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace Start
{
    public static class Program
    {
        // Nome de cada id de Resource.Id do app, para mostrar as views pelo nome
        private static readonly Dictionary<int, string> _nomesIds = new Dictionary<int, string>();
        private static Toast _ultimoToast;

        public static int Main(string[] args)
        {
            Assembly app = Assembly.Load("002_Modelo");
            Type[] tipos;
            try { tipos = app.GetTypes(); }
            catch (ReflectionTypeLoadException e) { tipos = e.Types.Where(t => t != null).ToArray(); }

            Type recurso = tipos.FirstOrDefault(t => t.Name == "Resource" && t.GetNestedType("Id") != null);
            if (recurso != null)
                foreach (FieldInfo campo in recurso.GetNestedType("Id").GetFields(BindingFlags.Public | BindingFlags.Static))
                    if (campo.FieldType == typeof(int))
                        _nomesIds[(int)campo.GetValue(null)] = campo.Name;

            Type tipoApp = tipos.FirstOrDefault(t => t.GetCustomAttribute<ApplicationAttribute>() != null)
                ?? tipos.FirstOrDefault(t => t.Name == "MDN_Application");
            Type principal = tipos.FirstOrDefault(t => typeof(Activity).IsAssignableFrom(t)
                && t.GetCustomAttribute<ActivityAttribute>() != null && t.GetCustomAttribute<ActivityAttribute>().MainLauncher);
            if (principal == null)
            {
                Console.WriteLine("O app (" + app.GetName().Name + ") não tem activity marcada [Activity(MainLauncher = true)]: nada a iniciar.");
                return 1;
            }
            // Como no Android, a pasta pessoal do app (SpecialFolder.Personal: Dados/pckdb.db3, Log/ ...) fica no
            // armazenamento do telefone (ANDROID_STORAGE), e não na HOME desta máquina; no Linux o .NET a dá como
            // $HOME/Documents, e só quando ela existe
            string pastaApp = Path.Combine(Android.OS.Environment.DataDirectory.AbsolutePath, "Documents");
            Directory.CreateDirectory(pastaApp);
            System.Environment.SetEnvironmentVariable("HOME", Android.OS.Environment.DataDirectory.AbsolutePath);
            Console.WriteLine("Armazenamento: " + Path.GetFullPath(Android.OS.Environment.PastaArmazenamento) + " (pasta do app: " + pastaApp + ")");

            Executa(delegate
            {
                // A Application do app: construtor sem parâmetros ou o da referência Java, como o Xamarin a cria
                Application aplicacao = null;
                if (tipoApp != null)
                {
                    aplicacao = tipoApp.GetConstructor(Type.EmptyTypes) != null
                        ? (Application)Activator.CreateInstance(tipoApp)
                        : (Application)Activator.CreateInstance(tipoApp, IntPtr.Zero, JniHandleOwnership.DoNotTransfer);
                    aplicacao.OnCreate();
                }
                Context contexto = Application.Context;
                contexto.StartActivity(new Intent(contexto, principal));
            });
            Mostra();

            string linha;
            while ((linha = Console.ReadLine()) != null)
            {
                linha = linha.Trim();
                if (linha.Length == 0)
                    continue;
                Console.WriteLine("> " + linha);
                if (linha == "quit")
                    break;
                Executa(delegate { Toca(linha); });
                Mostra();
            }
            // As threads de fundo do app não seguram o fim do programa
            System.Environment.Exit(0);
            return 0;
        }

        // Roda a ação e depois a fila da interface, esperando os posts das threads de fundo (AsyncTasks):
        // enquanto um ProgressDialog está aberto, até 2 minutos; senão, até 1 s sem mensagem nova.
        private static void Executa(Action acao)
        {
            DateTime limite = DateTime.UtcNow.AddMinutes(2);
            while (true)
            {
                try
                {
                    if (acao != null)
                        acao();
                    acao = null;
                    Looper.MainLooper.ProcessaPendentes();
                    bool aguardando = Dialog.Abertos.Any(d => d is ProgressDialog) && DateTime.UtcNow < limite;
                    if (!Looper.MainLooper.AguardaMensagem(1000) && !aguardando)
                        return;
                }
                catch (Exception e)
                {
                    acao = null;
                    Console.WriteLine("!! " + e.GetType().Name + ": " + e.Message);
                    if (!(e is ArgumentException))
                        Console.Error.WriteLine(e);
                }
            }
        }

        private static void Toca(string linha)
        {
            string[] partes = linha.Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
            string comando = partes[0], arg = partes.Length > 1 ? partes[1] : null;
            Activity topo = Activity.Pilha.LastOrDefault();
            Dialog dialogo = Dialog.Abertos.LastOrDefault();
            switch (comando)
            {
                case "show":
                    return;
                case "back":
                    if (dialogo != null)
                        dialogo.OnBackPressed();
                    else if (topo != null)
                        topo.OnBackPressed();
                    return;
                case "tap":
                    AchaView<View>(arg).PerformClick();
                    return;
                case "type":
                    EditText campo = AchaView<EditText>(arg);
                    campo.Text = "";
                    campo.Digita(partes.Length > 2 ? partes[2] : "");
                    return;
                case "pick":
                    AdapterView lista = AchaView<AdapterView>(arg);
                    int posicao = int.Parse(partes[2]);
                    if (lista is AbsSpinner)
                        ((AbsSpinner)lista).SetSelection(posicao, false);
                    else
                        lista.PerformItemClick(lista.GetChildAt(posicao), posicao,
                            lista is AbsListView && ((AbsListView)lista).Adapter != null ? ((AbsListView)lista).Adapter.GetItemId(posicao) : posicao);
                    return;
                case "menu":
                    string titulo = linha.Substring(4).Trim();
                    IMenu menu = topo.AbreMenu();
                    for (int i = 0; i < menu.Size(); i++)
                    {
                        IMenuItem item = menu.GetItem(i);
                        if (item.IsVisible && string.Equals(item.Title, titulo, StringComparison.OrdinalIgnoreCase))
                        {
                            topo.OnOptionsItemSelected(item);
                            return;
                        }
                        if (item.IsVisible)
                            Console.WriteLine("  menu: " + item.Title);
                    }
                    if (titulo.Length > 0)
                        Console.WriteLine("Não há item de menu \"" + titulo + "\".");
                    return;
                case "dialog":
                    string texto = linha.Substring(6).Trim();
                    Button botao = dialogo == null ? null : View.Visiveis(dialogo.Window.Conteudo).OfType<Button>()
                        .FirstOrDefault(b => string.Equals(b.Text.Trim(), texto, StringComparison.OrdinalIgnoreCase) || NomeId(b) == texto);
                    if (botao == null)
                        Console.WriteLine("Não há diálogo aberto com o botão \"" + texto + "\".");
                    else
                        botao.PerformClick();
                    return;
            }
            Console.WriteLine("Comandos: tap ID | type ID TEXTO | pick ID POSICAO | menu TITULO | dialog BOTAO | back | show | quit");
        }

        // A view visível de nome ID no diálogo aberto por cima, ou senão na activity do topo
        private static T AchaView<T>(string nome) where T : View
        {
            Dialog dialogo = Dialog.Abertos.LastOrDefault();
            Activity topo = Activity.Pilha.LastOrDefault();
            View raiz = dialogo != null ? dialogo.Window.Conteudo : topo == null ? null : topo.Window.Conteudo;
            T view = View.Visiveis(raiz).OfType<T>().FirstOrDefault(v => NomeId(v) == nome);
            if (view == null)
                throw new ArgumentException("não há " + typeof(T).Name + " visível \"" + nome + "\" na tela");
            return view;
        }


        private static string NomeId(View view)
        {
            string nome;
            return _nomesIds.TryGetValue(view.Id, out nome) ? nome : null;
        }

        // Mostra a tela: a activity do topo, os diálogos abertos e o toast novo
        private static void Mostra()
        {
            Activity topo = Activity.Pilha.LastOrDefault();
            if (topo == null)
                Console.WriteLine("== nenhuma activity aberta ==");
            else
            {
                ActivityAttribute atributo = topo.GetType().GetCustomAttribute<ActivityAttribute>();
                string rotulo = topo.Title ?? (atributo == null ? null : atributo.Label);
                Console.WriteLine("== " + rotulo + " (" + topo.GetType().FullName + ") ==");
                MostraView(topo.Window.Conteudo, 1, "");
            }
            foreach (Dialog dialogo in Dialog.Abertos)
            {
                Console.WriteLine("-- diálogo " + dialogo.GetType().Name + (dialogo is ProgressDialog ? ": " + ((ProgressDialog)dialogo).Message : "") + " --");
                MostraView(dialogo.Window.Conteudo, 1, "");
            }
            if (Toast.Ultimo != null && Toast.Ultimo != _ultimoToast)
                Console.WriteLine("-- toast: " + Toast.Ultimo.Text);
            _ultimoToast = Toast.Ultimo;
            // O que o visualizador e o instalador do telefone receberam desde a última tela
            lock (AppsDoTelefone.Registro)
            {
                foreach (string aberto in AppsDoTelefone.Registro)
                    Console.WriteLine("-- app do telefone: " + aberto);
                AppsDoTelefone.Registro.Clear();
            }
        }

        // Uma linha por view visível com nome ou texto: nome do id, tipo, texto e estado; os itens de listas com a posição
        private static void MostraView(View view, int nivel, string prefixo)
        {
            if (view == null || view.Visibility != ViewStates.Visible)
                return;
            string nome = NomeId(view);
            string texto = view is TextView ? ((TextView)view).Text : null;
            bool mostra = nome != null || !string.IsNullOrEmpty(texto) || prefixo.Length > 0;
            if (mostra)
            {
                string linha = new string(' ', nivel * 2) + prefixo + (nome ?? "-") + " " + view.GetType().Name;
                if (view is CompoundButton)
                    linha += ((CompoundButton)view).Checked ? " [x]" : " [ ]";
                if (view is AbsSpinner)
                    linha += " selecionado=" + ((AbsSpinner)view).SelectedItemPosition;
                if (!view.Enabled)
                    linha += " (desabilitado)";
                if (!string.IsNullOrEmpty(texto))
                    linha += " \"" + texto.Replace("\n", "\\n") + "\"";
                Console.WriteLine(linha);
                nivel++;
            }
            ViewGroup grupo = view as ViewGroup;
            for (int i = 0; grupo != null && i < grupo.ChildCount; i++)
                MostraView(grupo.GetChildAt(i), nivel, view is AdapterView ? "[" + i + "] " : "");
        }
    }
}
