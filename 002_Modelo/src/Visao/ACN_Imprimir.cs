/*
 * Activity that lets the user choose a Bluetooth printer and print the file generated for one
 * order. OnCreate reads the order code and title from the Intent, fills the paired-device list and
 * the printer-model spinner, and starts discovery. The nested Receiver then feeds discovery and
 * bond-change broadcasts into the two device lists. Tapping a device stores it in
 * _dispositivoSelecionado and asks for confirmation; the confirm callbacks start an
 * AST_ImpressaoBluetooth task that pairs with the device, or that generates, sends and closes the
 * print job. Progress and results are reported back through the dialog, toasts and, after a
 * successful print, the activity result.
 */
namespace Visao
{

    using Android.App;
    using Android.Content;
    using Android.OS;
    using Android.Widget;
    using System.Landix;
    using System;
    using System.Threading;
    using System.IO;
    using Android.Bluetooth;
    using Java.Util;
    using Android.Content.PM;
    using Android.Views;
    using Modelo;
    using DORTATIX;

    [Activity(Label = "Impressão", ScreenOrientation = ScreenOrientation.Portrait, ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize, WindowSoftInputMode = SoftInput.StateAlwaysHidden | SoftInput.AdjustPan)]
    public class ACN_Imprimir : ACN_Base
    {
        #region Constantes
        /// <summary>
        /// Intent extra key for the order code; the value is passed unchanged to the print task as
        /// its third parameter.
        /// </summary>
        public const string CODIGO_PEDIDO = "CODIGO_PEDIDO";
        /// <summary>
        /// Intent extra key for the text placed in txv_titulo.
        /// </summary>
        public const string EXTRA_TITULO_ACTIVITY = "EXTRA_TITULO_ACTIVITY";
        /// <summary>
        /// Key of the boolean extra in the result Intent built by Finaliza; it is true together
        /// with Result.Ok and false with Result.Canceled.
        /// </summary>
        public const string IMPRESSAO_FINALIZADA = "IMPRESSAO_FINALIZADA";
        #endregion
        #region Variaveis
        private TextView txv_titulo;
        private ListView ltv_dispositivosPareados;
        private ListView ltv_dispositivosNaoPareados;
        private ProgressBar pgb_Progresso;
        private Button btn_buscarDispositivos;
        private Spinner spn_impressora;
        /// <summary>
        /// Created at the end of OnCreate and shown only when a print starts; DIALOG progress
        /// messages replace its text, and it is cancelled when the task finishes.
        /// </summary>
        private ProgressDialog _dialog;
        /// <summary>
        /// Pairing and printing tasks are kept in separate fields, so starting a new task cancels
        /// only the previous one of the same kind, and OnDestroy can cancel both.
        /// </summary>
        private AST_ImpressaoBluetooth _threadParear;
        private AST_ImpressaoBluetooth _threadImpressao;
        /// <summary>
        /// Shared by the pairing socket and by the fallback socket in Conectar.
        /// </summary>
        private static UUID UUID_Dispositivo = UUID.FromString("00001101-0000-1000-8000-00805F9B34FB");
        /// <summary>
        /// Taken from BluetoothAdapter.DefaultAdapter on the first BuscaDispositivos call; Parear
        /// and Imprimir use it directly and rely on that call in OnCreate.
        /// </summary>
        private BluetoothAdapter _bluetoothAdapter;
        /// <summary>
        /// One receiver instance is registered for all four Bluetooth actions and unregistered in
        /// OnDestroy.
        /// </summary>
        private Receiver _receiver;
        private string _codigoPedido;
        Context contextoAtual;
        /// <summary>
        /// Chooses the work that RunInBackground runs and how OnPostExecute reacts to the result.
        /// </summary>
        private enum EN_AtividadesAssync
        {
            IMPRIMIR = 0,
            PAREAR = 1
        }

        /// <summary>
        /// Always stored as element 0 of the task's result array.
        /// </summary>
        private enum EN_RetornoAssync
        {
            SUCESSO = 0,
            FALHA = 1
        }

        /// <summary>
        /// Element 0 of every progress message; it decides whether the text goes to a toast or into
        /// the dialog.
        /// </summary>
        private enum EN_TipoMensagem
        {
            TOAST = 0,
            DIALOG = 1,
        }
        #endregion
        #region Overrides

        /// <summary>
        /// Order matters: the views must be found before the adapters are attached, the adapters
        /// must exist before BuscaDispositivos fills the paired list, and _receiver must exist
        /// before BuscaDispositivos registers it.
        /// </summary>
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            contextoAtual = this;
            //declarar variveis carregadas na carga do app
            _codigoPedido = Intent.GetStringExtra(CODIGO_PEDIDO);

            SetContentView(Resource.Layout.ACN_Imprimir);

            CarregaComponentesVisuais();

            // With the app-wide action bar flag set, the title goes into the bar; otherwise the
            // bar layout is removed from view.
            if (MD_GlobalVars.IdfUtilizaActionBar)
            {
                GetTextView(Resource.Id.actionbar_title).Text = "Impressão";
            }
            else
            {
                GetLinearLayout(Resource.Id.llbActionBar).Visibility = ViewStates.Gone;
            }

            txv_titulo.Text = Intent.GetStringExtra(EXTRA_TITULO_ACTIVITY);

            InstanciaAdapters();
            CarregaSpinnerImpressora();


            _receiver = new Receiver(this);

            BuscaDispositivos();

            // Only needed once a print is confirmed, so creating it after discovery has started is
            // enough.
            _dialog = new ProgressDialog(this);
        }

        /// <summary>
        /// Cancels any running task and any active discovery before unregistering the receiver, so
        /// no further broadcasts reach the activity while it is torn down.
        /// </summary>
        protected override void OnDestroy()
        {
            if (_threadImpressao != null)
                _threadImpressao.Cancel();
            if (_threadParear != null)
                _threadParear.Cancel();
            if (_bluetoothAdapter != null && _bluetoothAdapter.IsDiscovering)
                _bluetoothAdapter.CancelDiscovery();

            UnregisterReceiver(_receiver);

            base.OnDestroy();
        }

        #endregion
        #region Listeners
        /// <summary>
        /// Set by the last list tap. Parear and Imprimir run later as confirmation callbacks, and
        /// they read the device from here instead of taking it as an argument.
        /// </summary>
        private Dispositivo _dispositivoSelecionado;
        /// <summary>
        /// A tap on the unpaired list offers pairing.
        /// </summary>
        void lsv_dispositivosNaoPareados_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            var item = ((ArrayAdapter<Dispositivo>)ltv_dispositivosNaoPareados.Adapter).GetItem(e.Position);
            _dispositivoSelecionado = item;
            Ldx_AlertDialog.Confirmar("Deseja realmente parear com a impressora " + item.Nome + "?", this, Parear);
        }

        /// <summary>
        /// A tap on the paired list offers printing on that device.
        /// </summary>
        void lsv_dispositivosPareados_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            var item = ((ArrayAdapter<Dispositivo>)ltv_dispositivosPareados.Adapter).GetItem(e.Position);
            _dispositivoSelecionado = item;
            Ldx_AlertDialog.Confirmar("Deseja realmente realizar a impressão na impressora " + item.Nome + "?", this, Imprimir);
        }

        private void btn_buscarDispositivos_Click(object sender, EventArgs e)
        {
            BuscaDispositivos();
        }
        #endregion

        /// <summary>
        /// The list and button handlers are attached here once; later searches reuse the same
        /// views.
        /// </summary>
        void CarregaComponentesVisuais()
        {
            txv_titulo = FindViewById<TextView>(Resource.Id.txv_titulo);
            ltv_dispositivosPareados = FindViewById<ListView>(Resource.Id.ltv_dispositivosPareados);
            ltv_dispositivosPareados.ItemClick += lsv_dispositivosPareados_ItemClick;
            ltv_dispositivosNaoPareados = FindViewById<ListView>(Resource.Id.ltv_dispositivosNaoPareados);
            ltv_dispositivosNaoPareados.ItemClick += lsv_dispositivosNaoPareados_ItemClick;
            pgb_Progresso = FindViewById<ProgressBar>(Resource.Id.pgb_Progresso);
            btn_buscarDispositivos = FindViewById<Button>(Resource.Id.btn_buscarDispositivos);
            btn_buscarDispositivos.Click += btn_buscarDispositivos_Click;
            spn_impressora = FindViewById<Spinner>(Resource.Id.spn_impressora);
            AddDisposable(spn_impressora);
        }

        /// <summary>
        /// The title and first message are fixed; later DIALOG progress updates replace the
        /// message.
        /// </summary>
        void ExibeDialogoAtualizacao()
        {
            _dialog.SetTitle("Aguarde..");
            _dialog.SetMessage("Realizando a impressão");
            _dialog.Show();
        }
        void AtualizaDialogoAtualizacao(string novoTexto)
        {
            _dialog.SetMessage(novoTexto);
        }
        void EscondeDialogoAtualizacao()
        {
            _dialog.Cancel();
        }

        /// <summary>
        /// Both lists use the same row layout; ArrayAdapter writes each Dispositivo's ToString
        /// (name, newline, MAC) into txv_nomeMac.
        /// </summary>
        public void InstanciaAdapters()
        {
            var pareados = new ArrayAdapter<Dispositivo>(this, Resource.Layout.ACN_Imprimir_LinhaDispositivo, Resource.Id.txv_nomeMac);
            ltv_dispositivosPareados.Adapter = pareados;
            var naoPareados = new ArrayAdapter<Dispositivo>(this, Resource.Layout.ACN_Imprimir_LinhaDispositivo, Resource.Id.txv_nomeMac);
            ltv_dispositivosNaoPareados.Adapter = naoPareados;
        }

        /// <summary>
        /// Array positions 0 to 4 must stay in the same order as the position-to-model mapping in
        /// Imprimir; reordering one requires reordering the other.
        /// </summary>
        void CarregaSpinnerImpressora()
        {
            string[] impressoras = new string[] { "Impressora Datecs", "Impressora Zebra", "Impressora Lukhan", "Impressora Epson", "Impressora Leopardo" };

            var adapter = new ArrayAdapter<string>(this, Resource.Layout.ACN_Selector_Copia_Linha, impressoras);
            adapter.SetDropDownViewResource(Resource.Layout.ACN_Selector_Copia);
            spn_impressora.Adapter = adapter;
            spn_impressora.SetSelection(0);
        }

        /// <summary>
        /// The first call fetches the default adapter. Later calls return at once while a discovery
        /// is still running, so repeated button taps don't restart it. Otherwise the paired list is
        /// rebuilt, the receiver is registered and a new discovery starts.
        /// </summary>
        void BuscaDispositivos()
        {
            if (_bluetoothAdapter == null)
                _bluetoothAdapter = BluetoothAdapter.DefaultAdapter;
            else if (_bluetoothAdapter.IsDiscovering)
            {
                return;
            }

            MostraDispositivosPareados();


            // These are the four actions handled in Receiver.OnReceive.
            IntentFilter filtroDescoberta = new IntentFilter(BluetoothDevice.ActionFound);
            IntentFilter filtroInicioDescoberta = new IntentFilter(BluetoothAdapter.ActionDiscoveryStarted);
            IntentFilter filtroFimDescoberta = new IntentFilter(BluetoothAdapter.ActionDiscoveryFinished);
            IntentFilter filtroAlteracaoBonding = new IntentFilter(BluetoothDevice.ActionBondStateChanged);
            this.RegisterReceiver(_receiver, filtroDescoberta);
            this.RegisterReceiver(_receiver, filtroFimDescoberta);
            this.RegisterReceiver(_receiver, filtroInicioDescoberta);
            this.RegisterReceiver(_receiver, filtroAlteracaoBonding);

            // Results arrive asynchronously through Receiver. The unpaired list is not cleared
            // first, so devices found by earlier searches stay, and
            // AdicionarNovoDispositivoNaoPareado filters out repeats.
            _bluetoothAdapter.StartDiscovery();

        }

        /// <summary>
        /// Rebuilds the paired list from scratch from the adapter's bonded devices, and marks each
        /// entry Pareado = true.
        /// </summary>
        public void MostraDispositivosPareados()
        {
            ((ArrayAdapter<Dispositivo>)ltv_dispositivosPareados.Adapter).Clear();
            foreach (BluetoothDevice dispositivo in _bluetoothAdapter.BondedDevices)
            {
                ((ArrayAdapter<Dispositivo>)ltv_dispositivosPareados.Adapter).Add(new Dispositivo(dispositivo.Name, dispositivo.Address, true));
                ((ArrayAdapter<Dispositivo>)ltv_dispositivosPareados.Adapter).NotifyDataSetChanged();
            }
        }

        /// <summary>
        /// Does a linear search with Dispositivo.Equals (name and MAC), so repeated ActionFound
        /// broadcasts for one device still give a single row.
        /// </summary>
        public void AdicionarNovoDispositivoNaoPareado(Dispositivo novoDispositivo)
        {
            var adapterNaoPareados = (ArrayAdapter<Dispositivo>)ltv_dispositivosNaoPareados.Adapter;

            bool jaExiste = false;
            for (int i = 0; i < adapterNaoPareados.Count; i++)
            {
                if (adapterNaoPareados.GetItem(i).Equals(novoDispositivo))
                {
                    jaExiste = true;
                    break;
                }
            }
            if (!jaExiste)
            {
                adapterNaoPareados.Add(novoDispositivo);
                adapterNaoPareados.NotifyDataSetChanged();
            }
        }



        /// <summary>
        /// Moves a device whose bond state changed into the list that matches the new state. It
        /// removes the first equal entry from the other list, then adds the device to the target
        /// list if it is not already there. Example: once pairing succeeds, a bonded device leaves
        /// the lower list and appears in the paired list, so tapping it now offers printing instead
        /// of pairing.
        /// </summary>
        public void adicionarDispositivoAlterado(Dispositivo novoDispositivo)
        {
            var adapterNaoPareados = (ArrayAdapter<Dispositivo>)ltv_dispositivosNaoPareados.Adapter;
            var adapterPareados = (ArrayAdapter<Dispositivo>)ltv_dispositivosPareados.Adapter;
            if (novoDispositivo.Pareado)
            {
                for (int i = 0; i < adapterNaoPareados.Count; i++)
                {
                    if (adapterNaoPareados.GetItem(i).Equals(novoDispositivo))
                    {
                        adapterNaoPareados.Remove(adapterNaoPareados.GetItem(i));
                        adapterNaoPareados.NotifyDataSetChanged();
                        break;
                    }
                }

                bool jaExiste = false;
                for (int i = 0; i < adapterPareados.Count; i++)
                {
                    if (adapterPareados.GetItem(i).Equals(novoDispositivo))
                    {
                        jaExiste = true;
                        break;
                    }
                }


                if (!jaExiste)
                {
                    adapterPareados.Add(novoDispositivo);
                    adapterPareados.NotifyDataSetChanged();
                }
            }



            else
            {
                for (int i = 0; i < adapterPareados.Count; i++)
                {
                    if (adapterPareados.GetItem(i).Equals(novoDispositivo))
                    {
                        adapterPareados.Remove(adapterPareados.GetItem(i));
                        adapterPareados.NotifyDataSetChanged();
                        break;
                    }
                }

                bool jaExiste = false;
                for (int i = 0; i < adapterNaoPareados.Count; i++)
                {
                    if (adapterNaoPareados.GetItem(i).Equals(novoDispositivo))
                    {
                        jaExiste = true;
                        break;
                    }
                }


                if (!jaExiste)
                {
                    adapterNaoPareados.Add(novoDispositivo);
                    adapterNaoPareados.NotifyDataSetChanged();
                }

            }
        }


        /// <summary>
        /// Shown on ActionDiscoveryStarted; Receiver hides the bar again on
        /// ActionDiscoveryFinished.
        /// </summary>
        public void ExibeBarraProgresso()
        {
            pgb_Progresso.Visibility = ViewStates.Visible;
        }


        #region Funções
        /// <summary>
        /// Confirmation callback for pairing. It stops discovery, replaces any earlier pairing
        /// task, and runs a new one on the selected device. The task opens and closes a secure
        /// socket, and any resulting bond changes reach the lists through Receiver.
        /// </summary>
        public void Parear(object sender, EventArgs e)
        {
            if (_bluetoothAdapter.IsDiscovering)
                _bluetoothAdapter.CancelDiscovery();
            if (_threadParear != null)
            {
                _threadParear.Cancel();
                _threadParear = null;
            }

            _threadParear = new AST_ImpressaoBluetooth(EN_AtividadesAssync.PAREAR, this);
            _threadParear.Execute(_dispositivoSelecionado);
        }

        /// <summary>
        /// Confirmation callback for printing. The dialog is shown before the task starts, so the
        /// task's first DIALOG update has something to write into.
        /// </summary>
        private void Imprimir(object sender, EventArgs e)
        {
            if (_bluetoothAdapter.IsDiscovering)
                _bluetoothAdapter.CancelDiscovery();

            if (_threadImpressao != null)
            {
                _threadImpressao.Cancel();
                _threadImpressao = null;
            }

            ExibeDialogoAtualizacao();

            // Maps the spinner position to a printer model. Example: position 3 gives Epson_ESCP.
            // A position outside 0 to 4 leaves Nenhuma.
            int p = spn_impressora.SelectedItemPosition;
            ENN_ModeloImpressora modeloImpressora = ENN_ModeloImpressora.Nenhuma;

            modeloImpressora = ENN_ModeloImpressora.Nenhuma;
            if (p == 0)
            {
                modeloImpressora = ENN_ModeloImpressora.Datecs;
            }
            else if (p == 1)
            {
                modeloImpressora = ENN_ModeloImpressora.Zebra_EPL;
            }
            else if (p == 2)
            {
                modeloImpressora = ENN_ModeloImpressora.Lukhan;
            }
            else if (p == 3)
            {
                modeloImpressora = ENN_ModeloImpressora.Epson_ESCP;
            }
            else if (p == 4)
            {
                modeloImpressora = ENN_ModeloImpressora.Leopardo_A7;
            }



            _threadImpressao = new AST_ImpressaoBluetooth(EN_AtividadesAssync.IMPRIMIR, this);
            // The parameter order must match the unpacking in RunInBackground: device, model,
            // order code.
            _threadImpressao.Execute(_dispositivoSelecionado, modeloImpressora, _codigoPedido);
        }


        private void ExibeMensagemToast(string mensagem)
        {
            Toast.MakeText(this, mensagem, ToastLength.Long).Show();
        }
        /// <summary>
        /// Returns to the caller with Ok and an extra of true, or Canceled and false, then closes
        /// the activity.
        /// </summary>
        private void Finaliza(bool impressoComSucesso)
        {
            Intent retorno = new Intent();
            retorno.PutExtra(IMPRESSAO_FINALIZADA, impressoComSucesso);
            SetResult(impressoComSucesso ? Result.Ok : Result.Canceled, retorno);
            Finish();
        }
        #endregion
        #region Classes Internas


        /// <summary>
        /// Row item for both device lists; the lists rely on Equals to find the same device.
        /// </summary>
        public class Dispositivo
        {
            public string Nome;
            public string Mac;
            public bool Pareado;

            public Dispositivo(string nome, string mac, bool pareado)
            {
                Nome = nome;
                Mac = mac;
                Pareado = pareado;
            }

            /// <summary>
            /// Shown by the list rows through ArrayAdapter.
            /// </summary>
            public override string ToString()
            {
                return Nome + "\n" + Mac;
            }

            /// <summary>
            /// Compares the exact type, then MAC and name, and ignores Pareado. The same physical
            /// device is therefore equal in both lists, which lets adicionarDispositivoAlterado
            /// find and move it.
            /// </summary>
            public override bool Equals(object obj)
            {
                if (obj.GetType() != typeof(Dispositivo))
                    return false;

                Dispositivo d = (Dispositivo)obj;
                if (!string.Equals(Mac, d.Mac) || !string.Equals(Nome, d.Nome))
                    return false;


                return true;
            }

            public override int GetHashCode()
            {
                return base.GetHashCode();
            }
        }
        /// <summary>
        /// Turns the four registered Bluetooth broadcasts into calls on the owning activity, which
        /// runs on its main thread.
        /// </summary>
        public class Receiver : BroadcastReceiver
        {
            private ACN_Imprimir _contexto;

            public override void OnReceive(Context contexto, Intent intent)
            {
                var action = intent.Action;

                if (action.Equals(BluetoothAdapter.ActionDiscoveryStarted))
                {
                    _contexto.ExibeBarraProgresso();
                }
                else if (action.Equals(BluetoothDevice.ActionFound))
                {
                    var dispositivo = (BluetoothDevice)intent.GetParcelableExtra(BluetoothDevice.ExtraDevice);
                    // Bonded devices are skipped because MostraDispositivosPareados already lists
                    // them from BondedDevices.
                    if (dispositivo.BondState != Bond.Bonded)
                    {
                        _contexto.AdicionarNovoDispositivoNaoPareado(new Dispositivo(dispositivo.Name, dispositivo.Address, false));
                    }
                }
                else if (action.Equals(BluetoothDevice.ActionBondStateChanged))
                {
                    var dispositivo = (BluetoothDevice)intent.GetParcelableExtra(BluetoothDevice.ExtraDevice);
                    // Pareado is true only for Bond.Bonded, so any other bond state sends the
                    // device to the unpaired list.
                    _contexto.adicionarDispositivoAlterado(new Dispositivo(dispositivo.Name, dispositivo.Address, dispositivo.BondState == Bond.Bonded));
                }
                else if (action.Equals(BluetoothAdapter.ActionDiscoveryFinished))
                {
                    _contexto.pgb_Progresso.Visibility = ViewStates.Gone;
                }
            }

            public Receiver(ACN_Imprimir contexto)
            {
                _contexto = contexto;
            }
        }
        /// <summary>
        /// Background worker for both jobs; _id selects the job, and parameters and results travel
        /// as untyped object arrays.
        /// </summary>
        private class AST_ImpressaoBluetooth : Ldx_AsyncTask<object, object, object[]>
        {
            private EN_AtividadesAssync _id = EN_AtividadesAssync.IMPRIMIR;
            private BluetoothSocket _btSocket;
            /// <summary>
            /// Filled through ref by MD_Pedido.GerarArquivoImpressao and read back by Imprimir.
            /// </summary>
            private string _caminhoArquivo = "";

            /// <summary>
            /// Last error text, written by file generation, connect, send or close; OnPostExecute
            /// adds it to the print-failure toast.
            /// </summary>
            private string _msgErro = "";
            ACN_Imprimir _contexto;

            public AST_ImpressaoBluetooth(EN_AtividadesAssync id, ACN_Imprimir contexto)
            {
                _id = id;
                _contexto = contexto;
            }
            #region META-EXECUTAR
            /// <summary>
            /// Runs the print steps in order: generate file, connect, send, close. Any failed step
            /// returns FALHA at once. After a send failure the socket is closed here because
            /// Desconectar is never reached; a connect failure is already handled inside Conectar.
            /// </summary>
            private object[] ControlarImpressao(Dispositivo disp, ENN_ModeloImpressora modeloImpressora, string codigoPedido)
            {
                //gerar o arquivo de impresao
                if (!MD_Pedido.GerarArquivoImpressao(codigoPedido, modeloImpressora, ref _caminhoArquivo, ref _msgErro))
                    return new object[] { EN_RetornoAssync.FALHA };

                //conectar ao dispositivo
                if (!Conectar(disp))
                    return new object[] { EN_RetornoAssync.FALHA };

                //enviar o arquivo de impressão para o dispositivo                
                if (!Imprimir(modeloImpressora))
                {
                    try { _btSocket.Close(); } catch { }
                    return new object[] { EN_RetornoAssync.FALHA };
                }

                //desconectar do dispositivo (finaliza a stream de saída de dados)
                if (!Desconectar())
                    return new object[] { EN_RetornoAssync.FALHA };

                return new object[] { EN_RetornoAssync.SUCESSO };
            }


            /// <summary>
            /// Builds a socket for the device's MAC and connects it. On a connect failure it closes
            /// the socket, sets a fixed error message and returns false.
            /// </summary>
            private bool Conectar(Dispositivo disp)
            {
                PublishProgress((object)new object[] { EN_TipoMensagem.DIALOG, "Conectando à impressora" });

                BluetoothDevice d = BluetoothAdapter.DefaultAdapter.GetRemoteDevice(disp.Mac);


                try
                {
                    // Looks up the Java method by name and JNI signature (one int argument,
                    // returns a BluetoothSocket) and calls it with the int 1.
                    IntPtr method = Android.Runtime.JNIEnv.GetMethodID(d.Class.Handle, "createInsecureRfcommSocket", "(I)Landroid/bluetooth/BluetoothSocket;");
                    IntPtr tmp = Android.Runtime.JNIEnv.CallObjectMethod(d.Handle, method, new Android.Runtime.JValue(1));
                    // TransferLocalRef gives ownership of the returned local JNI reference to the
                    // managed wrapper.
                    _btSocket = Java.Lang.Object.GetObject<BluetoothSocket>(tmp, Android.Runtime.JniHandleOwnership.TransferLocalRef);
                }
                catch (Exception)
                {
                    // Fallback when the reflective call throws: a secure socket found
                    // through the SPP UUID service record.
                    _btSocket = d.CreateRfcommSocketToServiceRecord(UUID_Dispositivo);
                }

                try
                {
                    _btSocket.Connect();
                }
                catch
                {
                    try
                    {
                        _btSocket.Close();
                    }
                    catch
                    {
                    }
                    _msgErro = "Não foi possível conectar à impressora";
                    return false;
                }
                return true;
            }

            /// <summary>
            /// Reads the whole generated file into memory, then writes it to the connected socket
            /// in a way that depends on the model.
            /// </summary>
            private bool Imprimir(ENN_ModeloImpressora modeloImpressora)
            {
                PublishProgress((object)new object[] { EN_TipoMensagem.DIALOG, "Imprimindo" });

                FileStream fstream = null;
                try
                {
                    fstream = File.OpenRead(_caminhoArquivo);
                }
                catch (Exception e)
                {
                    _msgErro = e.Message;
                    return false;
                }
                // The buffer size comes from the file length cast to int.
                byte[] bytes = new byte[(int)fstream.Length];
                try
                {
                    fstream.Read(bytes, 0, (int)fstream.Length);
                }
                catch (Exception e)
                {
                    _msgErro = e.Message;
                    return false;
                }
                fstream.Close();



                // For these four models the bytes go out in 42-byte chunks, with a 150 ms pause
                // after each. Example with 100 bytes: at i=0 it sends 42, at i=42 it sends 42, and
                // at i=84, since 84+42 is not below 100, it sends the remaining 16.
                if (modeloImpressora == ENN_ModeloImpressora.Epson_ESCP || modeloImpressora == ENN_ModeloImpressora.Datecs || modeloImpressora == ENN_ModeloImpressora.Lukhan || modeloImpressora == ENN_ModeloImpressora.Leopardo_A7)
                {
                    int bytesPerTunr = 42;
                    int remaining = 0;
                    for (int i = 0; i < bytes.Length; i = i + bytesPerTunr)
                    {
                        if (i + bytesPerTunr < bytes.Length)
                            remaining = bytesPerTunr;
                        else
                            remaining = (bytes.Length - i);
                        try
                        {
                            _btSocket.OutputStream.Write(bytes, i, remaining);
                            Thread.Sleep(150);
                        }
                        catch (Exception e)
                        {
                            _msgErro = e.Message;
                            return false;
                        }

                    }
                }
                else if (modeloImpressora == ENN_ModeloImpressora.Zebra_EPL)
                {
                    try
                    {
                        // Zebra_EPL receives the whole buffer in a single write.
                        _btSocket.OutputStream.Write(bytes, 0, bytes.Length);
                        Thread.Sleep(150);

                    }
                    catch (Exception e)
                    {
                        _msgErro = e.Message;
                        return false;
                    }
                }

                // A model outside both branches, such as Nenhuma, sends nothing and still returns
                // true.
                return true;
            }

            /// <summary>
            /// Closing the socket also ends the output stream; a close error becomes the failure
            /// message.
            /// </summary>
            private bool Desconectar()
            {
                try
                {
                    _btSocket.Close();
                    return true;
                }
                catch (Exception ex)
                {
                    _msgErro = ex.Message;
                    return false;
                }
            }

            /// <summary>
            /// Pairing works by opening a secure socket through the UUID service record,
            /// connecting, and closing it again. Success only means the connection opened; the
            /// socket is closed either way.
            /// </summary>
            private object[] Parear(Dispositivo disp)
            {
                PublishProgress((object)new object[] { EN_TipoMensagem.TOAST, "Pareando" });
                BluetoothDevice d = BluetoothAdapter.DefaultAdapter.GetRemoteDevice(disp.Mac);

                try
                {
                    _btSocket = d.CreateRfcommSocketToServiceRecord(UUID_Dispositivo);
                }
                catch (IOException e)
                {
                    _msgErro = "Erro ao criar o socket: " + e.Message;
                    return new object[] { EN_RetornoAssync.FALHA, e.Message };
                }


                try
                {
                    _btSocket.Connect();
                }
                catch (Exception e)
                {
                    try
                    {
                        _btSocket.Close();
                    }
                    catch { }

                    return new object[] { EN_RetornoAssync.FALHA, e.Message };
                }

                try { _btSocket.Close(); } catch { }

                return new object[] { EN_RetornoAssync.SUCESSO };
            }
            #endregion

            /// <summary>
            /// Runs off the UI thread. It unpacks the arguments in the order Imprimir passed them,
            /// and the boxed model enum goes through Convert.ToInt32 before the cast back.
            /// </summary>
            protected override object[] RunInBackground(object[] parametros)
            {
                switch (_id)
                {
                    case EN_AtividadesAssync.IMPRIMIR:
                        return ControlarImpressao((Dispositivo)parametros[0], (ENN_ModeloImpressora)Convert.ToInt32(parametros[1]), parametros[2].ToString());
                    case EN_AtividadesAssync.PAREAR:
                        return Parear((Dispositivo)parametros[0]);
                    default:
                        return new object[] { "Ação desconhecida para essa AssyncTask" };
                }
            }

            /// <summary>
            /// Runs on the UI thread and reads the status from element 0. A successful print shows
            /// a toast, closes the dialog and finishes the activity with Ok. A failed print shows
            /// the error and closes the dialog, but leaves the activity open so another printer can
            /// be tried. A successful pairing only shows a toast; the list update comes from
            /// Receiver.
            /// </summary>
            protected override void OnPostExecute(object[] result)
            {
                if (result == null)
                    return;

                EN_RetornoAssync retEn = (EN_RetornoAssync)result[0];

                switch (_id)
                {
                    case EN_AtividadesAssync.IMPRIMIR:
                        if (retEn == EN_RetornoAssync.SUCESSO)
                        {
                            _contexto.ExibeMensagemToast("Impressão realizada com sucesso!");
                            _contexto.EscondeDialogoAtualizacao();
                            _contexto.Finaliza(true);
                        }
                        else
                        {
                            _contexto.ExibeMensagemToast("Não foi possível realizar a impressão.\n" + _msgErro);
                            _contexto.EscondeDialogoAtualizacao();
                        }
                        break;
                    case EN_AtividadesAssync.PAREAR:
                        if (retEn == EN_RetornoAssync.SUCESSO)
                        {
                            _contexto.ExibeMensagemToast("Pareado com sucesso.");
                        }
                        else
                        {
                            _contexto.EscondeDialogoAtualizacao();
                        }

                        break;
                    default:
                        {
                            _contexto.ExibeMensagemToast(result[0].ToString());
                            _contexto._dialog.Cancel();
                            Cancel();
                        }
                        break;
                }

            }

            /// <summary>
            /// Each progress message is a two-element array of [EN_TipoMensagem, text], published
            /// by Conectar, Imprimir and Parear.
            /// </summary>
            protected override void OnProgressUpdate(object progresso)
            {
                object[] values = (object[])progresso;
                // The boxed enum's ToString gives its name, and Enum.Parse turns that name back
                // into the value.
                EN_TipoMensagem x = (EN_TipoMensagem)Enum.Parse(typeof(EN_TipoMensagem), values[0].ToString());

                switch (x)
                {

                    case EN_TipoMensagem.TOAST:
                        _contexto.ExibeMensagemToast(values[1].ToString());
                        break;
                    case EN_TipoMensagem.DIALOG:
                        _contexto.AtualizaDialogoAtualizacao(values[1].ToString());
                        break;
                }
            }
        }

        #endregion
    }
}
