// O start: faz o papel do telefone para o app. Cria a classe [Application] do app, inicia a activity
// MainLauncher (ou a outra activity de launcher que o argumento nomeia) e mostra a tela; depois lê da entrada padrão
// um toque por linha e mostra a tela após cada um:
//   tap ID | tap ID N | tap TEXTO | longtap (o mesmo) | type ID TEXTO | pick ID POSICAO | menu TITULO
//   | dialog TEXTO-DO-BOTAO (ou seu ID) | back | show | quit
// O resto é o código do próprio app, rodando sobre o stand-in do Android (stubs/Mono.Android).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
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
            // Outro ícone do app no launcher: a activity de nome dado com filtro MAIN/LAUNCHER
            if (args.Length > 0)
            {
                Type[] launchers = tipos.Where(t => typeof(Activity).IsAssignableFrom(t) && t.GetCustomAttributes<IntentFilterAttribute>()
                    .Any(f => f.Actions.Contains("android.intent.action.MAIN") && f.Categories != null && f.Categories.Contains("android.intent.category.LAUNCHER"))).ToArray();
                principal = launchers.Concat(new[] { principal }).FirstOrDefault(t => t.Name == args[0] || t.FullName == args[0]);
                if (principal == null)
                {
                    Console.WriteLine("O app não tem activity de launcher \"" + args[0] + "\"; as que tem: " + string.Join(", ", launchers.Select(t => t.Name)));
                    return 1;
                }
                ActivityManager.AtividadeDoLauncher = principal.FullName;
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

        // Roda a ação e depois a fila da interface, esperando os posts das threads de fundo (AsyncTasks): enquanto
        // um diálogo de progresso (ProgressDialog ou com barra de progresso) está por cima (não sob uma pergunta),
        // até 2 minutos; senão, até 1 s sem mensagem nova.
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
                    bool aguardando = Dialog.Abertos.Skip(Dialog.Abertos.Count - 1).Any(d => d is ProgressDialog || View.Visiveis(d.Window.Conteudo).OfType<ProgressBar>().Any()) && DateTime.UtcNow < limite;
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
                    if (PopupMenu.Aberto != null)
                        PopupMenu.Aberto.Dismiss();
                    else if (topo != null && topo.MenuContexto != null)
                        topo.FechaMenuContexto();
                    else if (dialogo != null)
                        dialogo.OnBackPressed();
                    else if (topo != null)
                        topo.OnBackPressed();
                    return;
                case "tap":
                case "longtap":
                    Toque(linha.Substring(comando.Length).Trim(), comando == "longtap");
                    return;
                case "type":
                    // Como no teclado: o campo limpo e depois cada tecla num passo próprio, com a fila da interface
                    // (e os posts das threads de fundo) rodando depois de cada um
                    EditText campo = AchaView<EditText>(arg);
                    Executa(delegate { campo.Text = ""; });
                    foreach (char tecla in partes.Length > 2 ? partes[2] : "")
                        Executa(delegate { campo.Digita(tecla.ToString()); });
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
                    // O menu popup aberto, ou o menu de contexto aberto, ou senão o menu de opções
                    string titulo = linha.Substring(4).Trim();
                    PopupMenu popup = PopupMenu.Aberto;
                    IMenu menu = popup != null ? popup.Menu : topo.MenuContexto ?? topo.AbreMenu();
                    for (int i = 0; i < menu.Size(); i++)
                    {
                        IMenuItem item = menu.GetItem(i);
                        if (item.IsVisible && string.Equals(item.Title, titulo, StringComparison.OrdinalIgnoreCase))
                        {
                            if (popup != null)
                                popup.EscolheItem(item);
                            else if (menu == topo.MenuContexto)
                                topo.EscolheItemMenuContexto(item);
                            else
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
            Console.WriteLine("Comandos: tap ID | tap ID N | tap TEXTO | longtap ... | type ID TEXTO | pick ID POSICAO | menu TITULO | dialog BOTAO | back | show | quit");
        }

        // Toque (ou toque longo) numa view: a de nome ID; com "ID N", o item N da lista ID ou a view ID da linha N de
        // uma lista (ou senão a N-ésima view ID da tela); senão a view que mostra esse texto. Como no Android, o toque
        // que a view não trata vai ao item da lista em que ela está.
        private static void Toque(string alvo, bool longo)
        {
            Dialog dialogo = Dialog.Abertos.LastOrDefault();
            Activity topo = Activity.Pilha.LastOrDefault();
            List<View> visiveis = View.Visiveis(dialogo != null ? dialogo.Window.Conteudo : topo == null ? null : topo.Window.Conteudo).ToList();
            List<AdapterView> listas = visiveis.OfType<AdapterView>().ToList();
            View view = visiveis.FirstOrDefault(v => NomeId(v) == alvo);
            int espaco = alvo.LastIndexOf(' '), n;
            if (view == null && espaco > 0 && int.TryParse(alvo.Substring(espaco + 1), out n))
            {
                string nome = alvo.Substring(0, espaco);
                AdapterView lista = listas.FirstOrDefault(l => NomeId(l) == nome);
                if (lista != null && n >= 0 && n < lista.ChildCount)
                {
                    ToqueItem(lista, n, longo);
                    return;
                }
                view = listas.Where(l => n >= 0 && n < l.ChildCount).Select(l => View.Visiveis(l.GetChildAt(n)).FirstOrDefault(v => NomeId(v) == nome))
                    .FirstOrDefault(v => v != null) ?? visiveis.Where(v => NomeId(v) == nome).Skip(n).FirstOrDefault();
            }
            if (view == null)
                view = visiveis.FirstOrDefault(v => v is TextView && string.Equals((((TextView)v).Text ?? "").Trim(), alvo, StringComparison.OrdinalIgnoreCase));
            if (view == null)
                throw new ArgumentException("não há view visível \"" + alvo + "\" (id, id e linha, ou texto) na tela");
            bool tratou = longo ? view.PerformLongClick() : view.PerformClick() || view is Button || view is ImageButton || view is EditText;
            foreach (AdapterView lista in tratou ? new AdapterView[0] : listas.AsEnumerable().Reverse().ToArray())
                for (int i = 0; i < lista.ChildCount; i++)
                    if (View.Visiveis(lista.GetChildAt(i)).Contains(view))
                    {
                        ToqueItem(lista, i, longo);
                        return;
                    }
        }

        // O toque longo vai à view da linha quando a tela escuta nela, senão ao item da lista, como no Android
        private static void ToqueItem(AdapterView lista, int posicao, bool longo)
        {
            long id = lista is AbsListView && ((AbsListView)lista).Adapter != null ? ((AbsListView)lista).Adapter.GetItemId(posicao) : posicao;
            if (longo && !lista.GetChildAt(posicao).PerformLongClick())
                lista.PerformItemLongClick(lista.GetChildAt(posicao), posicao, id);
            else if (!longo)
                lista.PerformItemClick(lista.GetChildAt(posicao), posicao, id);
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
                // Os mapas da tela: seus marcadores
                Android.Support.V4.App.FragmentActivity comFragmentos = topo as Android.Support.V4.App.FragmentActivity;
                foreach (Android.Gms.Maps.SupportMapFragment mapa in comFragmentos == null ? new Android.Gms.Maps.SupportMapFragment[0]
                    : comFragmentos.SupportFragmentManager.Fragmentos.OfType<Android.Gms.Maps.SupportMapFragment>().Where(f => f.Mapa != null).ToArray())
                {
                    string nome;
                    Console.WriteLine("  mapa em " + (_nomesIds.TryGetValue(mapa.ContainerId, out nome) ? nome : "-") + ": " + mapa.Mapa.Marcadores.Count + " marcador(es)");
                    foreach (Android.Gms.Maps.Model.Marker marcador in mapa.Mapa.Marcadores)
                        Console.WriteLine("    marcador \"" + marcador.Title + "\" " + (marcador.Snippet ?? "").Replace("\n", "\\n") + " ("
                            + marcador.Position.Latitude.ToString(System.Globalization.CultureInfo.InvariantCulture) + ", "
                            + marcador.Position.Longitude.ToString(System.Globalization.CultureInfo.InvariantCulture) + ")");
                }
            }
            foreach (Dialog dialogo in Dialog.Abertos)
            {
                Console.WriteLine("-- diálogo " + dialogo.GetType().Name + (dialogo is ProgressDialog ? ": " + ((ProgressDialog)dialogo).Message : "") + " --");
                MostraView(dialogo.Window.Conteudo, 1, "");
            }
            // O menu de contexto ou o popup aberto, com seus itens
            IMenu aberto = PopupMenu.Aberto != null ? PopupMenu.Aberto.Menu : topo == null ? null : topo.MenuContexto;
            if (aberto != null)
            {
                Console.WriteLine(PopupMenu.Aberto != null ? "-- menu popup --" : "-- menu de contexto" + (topo.TituloMenuContexto == null ? "" : ": " + topo.TituloMenuContexto) + " --");
                for (int i = 0; i < aberto.Size(); i++)
                    if (aberto.GetItem(i).IsVisible)
                        Console.WriteLine("  menu: " + aberto.GetItem(i).Title);
            }
            if (Toast.Ultimo != null && Toast.Ultimo != _ultimoToast)
                Console.WriteLine("-- toast: " + Toast.Ultimo.Text);
            _ultimoToast = Toast.Ultimo;
            // O que o visualizador e o instalador do telefone receberam desde a última tela
            lock (AppsDoTelefone.Registro)
            {
                foreach (string recebido in AppsDoTelefone.Registro)
                    Console.WriteLine("-- app do telefone: " + recebido);
                AppsDoTelefone.Registro.Clear();
            }
        }

        // O conteúdo de uma WebView como texto: o HTML dado (ou o do arquivo do endereço file://) sem marcas, uma linha
        // por linha de tabela, parágrafo ou quebra, as células separadas por " | "
        private static IEnumerable<string> TextoWeb(Android.Webkit.WebView web)
        {
            string html = web.Dados;
            string arquivo = web.Url != null && web.Url.StartsWith("file://") ? Uri.UnescapeDataString(web.Url.Substring(7)) : null;
            if (html == null && arquivo != null && File.Exists(arquivo))
            {
                // Na codificação que a página declara (meta charset ou http-equiv), senão na padrão da WebView (UTF-8);
                // como no navegador, iso-8859-1 é lida como windows-1252
                Match charset = Regex.Match(File.ReadAllText(arquivo, System.Text.Encoding.Latin1), @"<meta[^>]*charset\s*=\s*[""']?([\w-]+)", RegexOptions.IgnoreCase);
                string codificacao = !charset.Success ? "utf-8" : charset.Groups[1].Value.ToLowerInvariant() == "iso-8859-1" ? "windows-1252" : charset.Groups[1].Value;
                html = File.ReadAllText(arquivo, System.Text.Encoding.GetEncoding(codificacao));
            }
            if (html == null)
                return web.Url == null ? new string[0] : new[] { web.Url };
            html = Regex.Replace(html, @"<(script|style)[^>]*>.*?</\1\s*>", "", RegexOptions.Singleline | RegexOptions.IgnoreCase);
            html = Regex.Replace(html, @"<br\s*/?>|</(tr|p|div|h\d|li|table|title|caption)\s*>", "\n", RegexOptions.IgnoreCase);
            html = Regex.Replace(html, @"</t[dh]\s*>", " | ", RegexOptions.IgnoreCase);
            html = System.Net.WebUtility.HtmlDecode(Regex.Replace(html, "<[^>]*>", ""));
            return html.Split('\n').Select(l => Regex.Replace(l, @"\s+", " ").Trim().TrimEnd('|').Trim()).Where(l => l.Length > 0).ToList();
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
            if (view is Android.Webkit.WebView)
                foreach (string linhaWeb in TextoWeb((Android.Webkit.WebView)view))
                    Console.WriteLine(new string(' ', nivel * 2) + "| " + linhaWeb);
            ViewGroup grupo = view as ViewGroup;
            for (int i = 0; grupo != null && i < grupo.ChildCount; i++)
                MostraView(grupo.GetChildAt(i), nivel, view is AdapterView ? "[" + i + "] " : "");
        }
    }
}
