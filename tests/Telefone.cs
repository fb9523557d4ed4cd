// O telefone dos testes: como o start (start/Program.cs), faz o papel do telefone para o app sobre o stand-in
// (stubs/Mono.Android). Cada teste cria um Telefone (numa classe [Collection("Conexao")]): processo do app e
// armazenamento novos; Inicia cria a MDN_Application e abre a activity; os toques rodam a fila da interface.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Modelo;
using Persistencia;

namespace Tests
{
    public sealed class Telefone : IDisposable
    {
        // Um armazenamento só para o processo dos testes: as pastas do app (MDN_Diretorios) são lidas uma vez
        public static readonly string Armazenamento = Path.Combine(Path.GetTempPath(), "telefone_" + Guid.NewGuid().ToString("N"));

        private static readonly Dictionary<int, string> _nomesIds = typeof(DORTATIX.Resource.Id)
            .GetFields(BindingFlags.Public | BindingFlags.Static).Where(c => c.FieldType == typeof(int))
            .GroupBy(c => (int)c.GetValue(null)).ToDictionary(g => g.Key, g => g.First().Name);

        // Como o start: a pasta pessoal do app (SpecialFolder.Personal = $HOME/Documents) fica no armazenamento
        [ModuleInitializer]
        internal static void Liga()
        {
            Android.OS.Environment.PastaArmazenamento = Armazenamento;
            global::System.Environment.SetEnvironmentVariable("HOME", Android.OS.Environment.DataDirectory.AbsolutePath);
            Directory.CreateDirectory(Documentos);
        }

        private static string Documentos { get { return Path.Combine(Armazenamento, "data", "Documents"); } }

        public Telefone()
        {
            Encerra();
            // Armazenamento vazio, mas a pasta pessoal fica (sem ela, SpecialFolder.Personal é "")
            foreach (string item in Directory.GetFileSystemEntries(Armazenamento, "*", SearchOption.AllDirectories).Reverse())
                if (!Documentos.StartsWith(item))
                    if (Directory.Exists(item)) Directory.Delete(item, true); else if (File.Exists(item)) File.Delete(item);
            Directory.CreateDirectory(Path.GetDirectoryName(Banco));
        }

        public string Banco { get { return Path.Combine(Documentos, "Dados", "pckdb.db3"); } }

        // O banco do app feito do schema.sql e dos comandos dados, com os valores @p0, @p1...
        public void CriaBanco(string comandos, params object[] valores)
        {
            using (var conexao = new Microsoft.Data.Sqlite.SqliteConnection("Data Source=" + Banco + ";Pooling=false"))
            {
                conexao.Open();
                var comando = conexao.CreateCommand();
                comando.CommandText = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Assets", "schema.sql"));
                comando.ExecuteNonQuery();
                comando.CommandText = comandos;
                for (int i = 0; i < valores.Length; i++)
                    comando.Parameters.AddWithValue("@p" + i, valores[i]);
                comando.ExecuteNonQuery();
            }
        }

        // O banco do schema.sql com os comandos dados (@p0 a versão do app, @p1 a senha "123" cifrada, os valores
        // dados a partir de @p2), a equipe de carga 1 gravada como a configuração inicial a grava e o logon do vend
        public void Entra(string comandos, params object[] valores)
        {
            CriaBanco(comandos, new object[] { MDN_AssemblyInformation.Version, new lmmcwrp.Ldx_LandixUtil().PasswdCrypt("123") }.Concat(valores).ToArray());
            string tabela;
            Xunit.Assert.True(Visao.ACN_Base.VerificaConectaBanco() && MD_Equipe.CriaTabela(out tabela) && MD_Equipe.AtualizaEquipeInicial("1"));
            Inicia();
            Digita("edt_Usuario", "vend");
            Digita("edt_Senha", "123");
            Toca("btn_Confirmar");
        }

        // Cria a Application do app e abre a activity (a MainLauncher quando nenhuma é dada)
        public void Inicia(Type activity = null, Action<Intent> extras = null)
        {
            Executa(delegate
            {
                var aplicacao = new MDN_Application(IntPtr.Zero, JniHandleOwnership.DoNotTransfer);
                aplicacao.OnCreate();
                var intent = new Intent(aplicacao, activity ?? typeof(Visao.ACN_Inicializacao));
                if (extras != null)
                    extras(intent);
                aplicacao.StartActivity(intent);
            });
        }

        // A activity do topo, o diálogo aberto por cima e o último toast
        public Activity Tela { get { return Activity.Pilha.LastOrDefault(); } }
        public Dialog Dialogo { get { return Dialog.Abertos.LastOrDefault(); } }
        public string Toast { get { return Android.Widget.Toast.Ultimo == null ? null : Android.Widget.Toast.Ultimo.Text; } }

        // Os textos do diálogo aberto: título e textos das views visíveis
        public List<string> TextosDialogo
        {
            get
            {
                return new[] { Dialogo.Title }.Concat(Android.Views.View.Visiveis(Dialogo.Window.Conteudo).OfType<TextView>().Select(t => t.Text))
                    .Where(t => !string.IsNullOrEmpty(t)).ToList();
            }
        }

        // A view visível de nome dado na raiz dada, ou no diálogo aberto por cima, ou senão na activity do topo;
        // null se não há
        public T View<T>(string nome, View raiz = null) where T : View
        {
            raiz = raiz ?? (Dialogo != null ? Dialogo.Window.Conteudo : Tela == null ? null : Tela.Window.Conteudo);
            return Android.Views.View.Visiveis(raiz).OfType<T>().FirstOrDefault(v => NomeId(v) == nome);
        }

        public void Toca(string nome) { Executa(delegate { Acha<View>(nome).PerformClick(); }); }

        // Como o start: a aplicação e a activity abertas pelo ícone do launcher dessa activity
        public void IniciaPeloLauncher(Type activity)
        {
            ActivityManager.AtividadeDoLauncher = activity.FullName;
            Inicia(activity);
        }

        // Escolhe pelo título um item do menu de contexto aberto ou, sem ele, do menu de opções da tela
        public void Menu(string titulo)
        {
            Executa(delegate
            {
                IMenu menu = Tela.MenuContexto ?? Tela.AbreMenu();
                IMenuItem item = Enumerable.Range(0, menu.Size()).Select(menu.GetItem).First(i => i.IsVisible && i.Title == titulo);
                if (menu == Tela.MenuContexto)
                    Tela.EscolheItemMenuContexto(item);
                else
                    Tela.OnOptionsItemSelected(item);
            });
        }

        public void Digita(string nome, string texto)
        {
            Executa(delegate
            {
                EditText campo = Acha<EditText>(nome);
                campo.Text = "";
                campo.Digita(texto);
            });
        }

        public void Escolhe(string nome, int posicao)
        {
            Executa(delegate
            {
                AdapterView lista = Acha<AdapterView>(nome);
                if (lista is AbsSpinner)
                    ((AbsSpinner)lista).SetSelection(posicao, false);
                else
                    lista.PerformItemClick(lista.GetChildAt(posicao), posicao,
                        lista is AbsListView && ((AbsListView)lista).Adapter != null ? ((AbsListView)lista).Adapter.GetItemId(posicao) : posicao);
            });
        }

        // Aperta o botão do diálogo aberto pelo texto (ou pelo nome do id)
        public void Aperta(string botao)
        {
            Executa(delegate
            {
                AguardaTela(() => Dialogo != null);
                Android.Views.View.Visiveis(Dialogo.Window.Conteudo).OfType<Button>()
                    .First(b => string.Equals(b.Text.Trim(), botao, StringComparison.OrdinalIgnoreCase) || NomeId(b) == botao).PerformClick();
            });
        }

        public void Volta() { Executa(delegate { if (Dialogo != null) Dialogo.OnBackPressed(); else Tela.OnBackPressed(); }); }

        // Como o start: roda a ação e a fila da interface, esperando os posts das threads de fundo (enquanto um
        // ProgressDialog ou diálogo com barra de progresso está por cima (não sob uma pergunta), até 2 minutos; senão,
        // até 1 s, ou a espera dada em ms, sem mensagem nova)
        public void Executa(Action acao, int espera = 1000)
        {
            DateTime limite = DateTime.UtcNow.AddMinutes(2);
            acao();
            while (true)
            {
                Looper.MainLooper.ProcessaPendentes();
                bool aguardando = Dialog.Abertos.Skip(Dialog.Abertos.Count - 1).Any(d => d is ProgressDialog || Android.Views.View.Visiveis(d.Window.Conteudo).OfType<ProgressBar>().Any()) && DateTime.UtcNow < limite;
                if (!Looper.MainLooper.AguardaMensagem(espera) && !aguardando)
                    return;
            }
        }

        // Numa máquina carregada a tela seguinte pode demorar mais que a espera sem mensagem nova (uma
        // AsyncTask sem ProgressDialog): a fila segue sendo drenada até a tela estar pronta, por até 30 s
        private static void AguardaTela(Func<bool> pronta)
        {
            DateTime limite = DateTime.UtcNow.AddSeconds(30);
            while (!pronta() && DateTime.UtcNow < limite)
                Looper.MainLooper.AguardaMensagem(100);
        }

        // A view visível de nome dado ou, senão, a que mostra o texto dado (as views sem id)
        private T Acha<T>(string nome) where T : View
        {
            T view = null;
            AguardaTela(() => (view = View<T>(nome) ?? Android.Views.View.Visiveis(Dialogo != null ? Dialogo.Window.Conteudo : Tela == null ? null : Tela.Window.Conteudo)
                .OfType<T>().FirstOrDefault(v => v is TextView && (v as TextView).Text == nome)) != null);
            if (view == null)
                throw new ArgumentException("não há " + typeof(T).Name + " visível \"" + nome + "\" na tela");
            return view;
        }


        public static string NomeId(View view)
        {
            string nome;
            return _nomesIds.TryGetValue(view.Id, out nome) ? nome : null;
        }

        // Fim do processo do app: fecha o banco e esquece as telas
        private static void Encerra()
        {
            Application.EncerraProcesso();
            ActivityManager.AtividadeDoLauncher = null;
            // O que o app guarda por processo: o sistema iniciado (vendas ou manutenção) e o direito às mensagens
            MDN_GlobalVars.sistemaIniciado = default(ENN_Sistema);
            typeof(MDN_GlobalVars).GetField("_idfModuloMensagem", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, "-1");
            if (Conexao.Connection != null && Conexao.Connection.IsOpen)
                Conexao.Connection.Close();
            Conexao.Connection = null;
            Conexao.IdfBanco = null;
            Conexao.SQLiteStringConnection.DataSource = Conexao.DiretorioBanco = "";
        }

        public void Dispose() { Encerra(); }
    }
}
