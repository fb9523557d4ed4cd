/*
 * Holds three UI helpers for activities. ASTN_RemontaBancoDados runs VACUUM on the shared
 * connection. OnPreExecute shows a progress dialog, RunInBackground runs the command and records
 * the outcome in MDN_GlobalVars, and OnPostExecute hides the dialog and then either shows a
 * blocking error or invokes the success callback. Ldx_AlertDialog loads one themed layout and
 * offers static helpers that fill its title, body and buttons for confirm, alert, error, info and
 * blank-field messages, along with instance methods that build a list of property/value rows.
 * Ldx_InputDialog shows a single text field, applies input filters and hands the text to a
 * callback that decides whether the dialog closes.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Locations;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using Persistencia;
using Android.Graphics;
using Android.Net;
using System.Landix;
using Android.Telephony;
using Java.Net;
using Android.Net.Wifi;
using Android.Text;
using Modelo;
using Visao;
using DORTATIX;
namespace Modelo
{
    /// <summary>
    /// ResultadoAssync carries the success flag and the user message from the background step to
    /// OnPostExecute.
    /// </summary>
    public class ASTN_RemontaBancoDados : Ldx_AsyncTask<object, string, ASTN_RemontaBancoDados.ResultadoAssync>
    {
        /// <summary>
        /// Supplies the progress dialog and serves as the context for the error dialog, in both
        /// OnPreExecute and OnPostExecute.
        /// </summary>
        private ACN_Base _atividade;
        /// <summary>
        /// Optional; it is invoked only after a successful VACUUM.
        /// </summary>
        private DEL_AposExecucao _metodoAposExecucaoSucesso;

        public ASTN_RemontaBancoDados(ACN_Base atividade, DEL_AposExecucao metodoAposExecucaoSucesso)
        {
            MDN_GlobalVars.EscreveLogGeral("ASTN_RemontaBancoDados.ASTN_RemontaBancoDados(Visao.ACN_Base atividade, DEL_AposExecucao metodoAposExecucaoSucesso)", Ldx_Log.EN_NiveisLog.SEQUENCIA_METODOS);

            _atividade = atividade;
            _metodoAposExecucaoSucesso = metodoAposExecucaoSucesso;
        }


        /// <summary>
        /// Returns false with a message for the user when Execute throws; on success, mensagemErro
        /// is left as the caller passed it.
        /// </summary>
        private bool ExecutaVacuum(ref string mensagemErro)
        {
            MDN_GlobalVars.EscreveLogGeral("ASTN_RemontaBancoDados.ExecutaVacuum(ref string mensagemErro)", Ldx_Log.EN_NiveisLog.SEQUENCIA_METODOS);

            try
            {
                MDN_GlobalVars.EscreveLogGeral("Vai executar o comando Vacuum", Ldx_Log.EN_NiveisLog.DETALHADO);

                Conexao.Connection.Execute("VACUUM");

                MDN_GlobalVars.EscreveLogGeral("Comando Vacuum executado com sucesso", Ldx_Log.EN_NiveisLog.DETALHADO);
            }
            catch (Exception ex)
            {
                MDN_GlobalVars.EscreveLogGeral("Erro ao executar comando vacuum: Erro: " + ex.Message, Ldx_Log.EN_NiveisLog.ERRO);

                mensagemErro = "Não foi possível recuperar a base de dados.\nEntre em contato com o suporte imediatamente.";

                return false;
            }

            return true;

        }


        protected override ResultadoAssync RunInBackground(object[] parametros)
        {
            MDN_GlobalVars.EscreveLogGeral("ASTN_RemontaBancoDados.RunInBackground(object[] parametros)", Ldx_Log.EN_NiveisLog.SEQUENCIA_METODOS);
          
            // Starts empty, so a successful run returns an empty message.
            string mensagemErro = "";
            bool resultadoAssync = ExecutaVacuum(ref mensagemErro);

            //Seta estado da conexão após executar comando.
            MDN_GlobalVars.SetaEstadoBanco(resultadoAssync);

            return new ResultadoAssync(resultadoAssync, mensagemErro);
        }

        protected override void OnPreExecute()
        {
            MDN_GlobalVars.EscreveLogGeral("ASTN_RemontaBancoDados.OnPreExecute()", Ldx_Log.EN_NiveisLog.SEQUENCIA_METODOS);

            // Show is called on the object that ProgressDialogShow returns.
            _atividade.ProgressDialogShow("Aguarde...\nRemontando a base de dados").Show();
        }

        protected override void OnPostExecute(ResultadoAssync resultado)
        {
            MDN_GlobalVars.EscreveLogGeral("ASTN_RemontaBancoDados.OnPostExecute(ResultadoAssync resultado)", Ldx_Log.EN_NiveisLog.SEQUENCIA_METODOS);

            // Hidden first, so it never remains over the error dialog or over anything the
            // callback opens.
            _atividade.ProgressDialogHide();

            if (!resultado.ResutadlExecucao)
            {
                // cancelable is false and no handler is given, so this dialog closes only through
                // OK, and the success callback is never reached on this path.
                Ldx_AlertDialog.Erro("Ocorreu um erro ao remontar base de dados.\nNão será possível utilizar o sistema até que esse problema seja resolvido.\nEntre em contato com o suporte imediatamente.", _atividade, null, false);

                return;
            }

            // The callback runs only when the VACUUM succeeded and a callback was supplied.
            if (_metodoAposExecucaoSucesso != null)
            {
                MDN_GlobalVars.EscreveLogGeral("Comando Vacuum executado com sucesso. Chamando callback de execução com sucesso", Ldx_Log.EN_NiveisLog.DETALHADO);
                _metodoAposExecucaoSucesso();
            }
        }

        /// <summary>
        /// An immutable pair. A default-constructed value reads as failure with a null message.
        /// </summary>
        public struct ResultadoAssync
        {
            private bool _resultadoExecucao;
            private string _mensagemErroExecucao;

            public bool ResutadlExecucao
            {
                get
                {
                    return _resultadoExecucao;
                }
            }

            public string MensagemErroExecucao
            {
                get
                {
                    return _mensagemErroExecucao;
                }
            }

            public ResultadoAssync(bool resultadoExecucao, string mensagemErroExecucao)
            {
                _resultadoExecucao = resultadoExecucao;
                _mensagemErroExecucao = mensagemErroExecucao;
            }
        }

        /// <summary>
        /// The signature of the success callback: no arguments and no result.
        /// </summary>
        public delegate void DEL_AposExecucao();

    }



    /// <summary>
    /// A themed Dialog whose constructor loads the shared layout and looks up every view, so the
    /// static helpers can fill fields right after new. Each static helper builds a fresh dialog,
    /// wires its buttons and shows it immediately.
    /// </summary>
    class Ldx_AlertDialog : Dialog
    {
        #region Componentes Visuais
        /// <summary>
        /// Kept for inflating property/value rows in the Add methods.
        /// </summary>
        private LayoutInflater _inflater;
        private Context _context;

        private TextView txv_titulo;

        private ImageView img_corpo_sucesso;
        private ImageView img_corpo_erro;
        private ImageView img_corpo_alerta;
        private ImageView img_corpo_info;

        private TextView txv_corpo;

        private Button btn_sim;
        private Button btn_nao;

        private LinearLayout lnl_corpo;
        private LinearLayout lnl_principal;

        private LinearLayout lnl_botoes;
        #endregion

        /// <summary>
        /// A single instance shared by every row added through the Add methods. Each of those calls
        /// sets TopMargin to 3 on it, and all rows reference this same object.
        /// </summary>
        private LinearLayout.LayoutParams _param = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.WrapContent,
                                                        LinearLayout.LayoutParams.WrapContent, 1.0f);

        /// <summary>
        /// Sets the main layout's minimum width to 70% of the display width: on a 1080-pixel
        /// display, 1080 - 324 = 756.
        /// </summary>
        public Ldx_AlertDialog(Context context) : base(context,Resource.Style.Ldx_ThemeAlertDialog)
        {
            _context = context;

            CarregaComponentesVisuais();

            FindViewById<LinearLayout>(Resource.Id.lnl_principal).SetMinimumWidth((int)((this.Window.WindowManager.DefaultDisplay.Width) - (this.Window.WindowManager.DefaultDisplay.Width * 0.30)));
        }

        /// <summary>
        /// Returning false keeps the search key from opening a search over the dialog.
        /// </summary>
        public override bool OnSearchRequested()
        {
            return false;
        }

        /// <summary>
        /// Runs from the constructor before any other member, because SetContentView(View) and all
        /// the helpers read the fields it fills.
        /// </summary>
        private void CarregaComponentesVisuais()
        {
            //Orientação do LayoutInflater atual
            _inflater = (LayoutInflater)_context.GetSystemService(Context.LayoutInflaterService);

            //Seta o layout principal
            this.SetContentView(Resource.Layout.Ldx_AlertDialog);

            // The int overload above loads the full layout; only the View overload is redirected
            // into the body.
            txv_titulo = (TextView)this.FindViewById(Resource.Id.txv_titulo);
            txv_corpo = (TextView)this.FindViewById(Resource.Id.txv_corpo);

            img_corpo_sucesso = (ImageView)this.FindViewById(Resource.Id.img_corpo_sucesso);
            img_corpo_erro = (ImageView)this.FindViewById(Resource.Id.img_corpo_erro);
            img_corpo_alerta = (ImageView)this.FindViewById(Resource.Id.img_corpo_alerta);
            img_corpo_info = (ImageView)this.FindViewById(Resource.Id.img_corpo_info);

            lnl_corpo = (LinearLayout)this.FindViewById(Resource.Id.lnl_corpo);
            lnl_principal = (LinearLayout)this.FindViewById(Resource.Id.lnl_principal);

            lnl_botoes = (LinearLayout)this.FindViewById(Resource.Id.lnl_botoes);

            btn_sim = (Button)this.FindViewById(Resource.Id.btn_sim);
            btn_nao = (Button)this.FindViewById(Resource.Id.btn_nao);
        }

        /// <summary>
        /// Places a caller's view inside the body area instead of replacing the whole dialog,
        /// clearing whatever the body held. lnl_corpo must already be loaded.
        /// </summary>
        public override void SetContentView(View view)
        {
            lnl_corpo.RemoveAllViews();
            lnl_corpo.AddView(view);
        }

        /// <summary>
        /// Turns the dialog into a titled list of rows: it clears the body, keeps only an OK button
        /// and hides the title when title is null. A null ok adds no handler. ok runs before the
        /// dismiss handler because it is attached first. Calling this twice attaches both handlers
        /// twice.
        /// </summary>
        public void PreparaLayoutPropriedadeValor(string title, EventHandler ok = null)
        {
            // Remove todas as visões do corpo da notificação
            lnl_corpo.RemoveAllViews();

            lnl_principal.SetMinimumWidth((int)((Window.WindowManager.DefaultDisplay.Width) - (Window.WindowManager.DefaultDisplay.Width * 0.30)));

            btn_sim.Text = "OK";

            btn_sim.Click += ok;
            btn_sim.Click += delegate
            {
                Dismiss();
            };

            btn_nao.Visibility = ViewStates.Gone;

            if (title != null)
                txv_titulo.Text = title;
            else
                txv_titulo.Visibility = ViewStates.Gone;
        }

        /// <summary>
        /// Same as the other overload, then stacks the body rows vertically.
        /// </summary>
        public void PreparaLayoutPropriedadeValor(string title, int idIcone, EventHandler ok = null)
        {
            PreparaLayoutPropriedadeValor(title, ok);
            lnl_corpo.Orientation = Android.Widget.Orientation.Vertical;

        }

        /// <summary>
        /// Inflates one row, fills both labels, pads them 8 px left and right and 1 px top and
        /// bottom, appends the row to the body and returns it for further changes.
        /// </summary>
        public View AddPropriedadeValor(string propriedade, string valor)
        {
            View view_layout_prop_val = _inflater.Inflate(Resource.Layout.Ldx_AlertDialog_PropriedadeValor, null);
            _param.TopMargin = 3;
            view_layout_prop_val.LayoutParameters = _param;

            view_layout_prop_val.FindViewById<TextView>(Resource.Id.edt_8_Ldx_AlertDialog_PropriedadeValor_Propriedade).Text = propriedade;
            view_layout_prop_val.FindViewById<TextView>(Resource.Id.edt_8_Ldx_AlertDialog_PropriedadeValor_Valor).Text = valor;

            view_layout_prop_val.FindViewById<TextView>(Resource.Id.edt_8_Ldx_AlertDialog_PropriedadeValor_Propriedade).SetPadding(8, 1, 8, 1);
            view_layout_prop_val.FindViewById<TextView>(Resource.Id.edt_8_Ldx_AlertDialog_PropriedadeValor_Valor).SetPadding(8, 1, 8, 1);

            lnl_corpo.AddView(view_layout_prop_val);

            return view_layout_prop_val;
        }

        /// <summary>
        /// Uses the same row layout with the property label hidden, so only the value shows;
        /// nothing is returned.
        /// </summary>
        public void AddValor(string valor)
        {
            View view_layout_prop_val = _inflater.Inflate(Resource.Layout.Ldx_AlertDialog_PropriedadeValor, null);
            _param.TopMargin = 3;

            view_layout_prop_val.LayoutParameters = _param;

            view_layout_prop_val.FindViewById<TextView>(Resource.Id.edt_8_Ldx_AlertDialog_PropriedadeValor_Propriedade).Visibility = ViewStates.Gone;
            view_layout_prop_val.FindViewById<TextView>(Resource.Id.edt_8_Ldx_AlertDialog_PropriedadeValor_Valor).Text = valor;

            view_layout_prop_val.FindViewById<TextView>(Resource.Id.edt_8_Ldx_AlertDialog_PropriedadeValor_Valor).SetPadding(8, 1, 8, 1);

            lnl_corpo.AddView(view_layout_prop_val);
        }

        /// <summary>
        /// The mirror of AddValor: only the property label shows.
        /// </summary>
        public void AddPropriedade(string propriedade)
        {
            View view_layout_prop_val = _inflater.Inflate(Resource.Layout.Ldx_AlertDialog_PropriedadeValor, null);
            _param.TopMargin = 3;
            view_layout_prop_val.LayoutParameters = _param;

            view_layout_prop_val.FindViewById<TextView>(Resource.Id.edt_8_Ldx_AlertDialog_PropriedadeValor_Propriedade).Text = propriedade;
            view_layout_prop_val.FindViewById<TextView>(Resource.Id.edt_8_Ldx_AlertDialog_PropriedadeValor_Valor).Visibility = ViewStates.Gone;

            view_layout_prop_val.FindViewById<TextView>(Resource.Id.edt_8_Ldx_AlertDialog_PropriedadeValor_Propriedade).SetPadding(8, 1, 8, 1);

            lnl_corpo.AddView(view_layout_prop_val);
        }

        /// <summary>
        /// Resolves the label from a string resource id, then delegates to the string overload.
        /// </summary>
        public View AddPropriedadeValor(int idString, string valor)
        {
            return AddPropriedadeValor(_context.GetString(idString), valor);
        }

        private void SetIcone(int id)
        {
        }

        /// <summary>
        /// A two-button dialog: each button runs its handler, if any, and then dismisses. With
        /// cancelable set to false the back key cannot close it, so one of the buttons must be
        /// pressed.
        /// </summary>
        public static void Confirmar(string msgConfirmar, Context context, EventHandler eSim, EventHandler eNao = null, bool cancelable = true)
        {
            Ldx_AlertDialog dialog = new Ldx_AlertDialog(context);

            dialog.txv_titulo.Text = "Confirma ...";
            dialog.txv_corpo.Text = msgConfirmar;

            dialog.btn_sim.Click += eSim;
            dialog.btn_sim.Click += delegate
            {
                dialog.Dismiss();
            };

            dialog.btn_nao.Click += eNao;
            dialog.btn_nao.Click += delegate
            {
                dialog.Dismiss();
            };

            dialog.SetCancelable(cancelable);
            dialog.Show();
        }

        /// <summary>
        /// tipoAlerta picks the look. NEGATIVO shows the alert icon. POSITIVO hides the title,
        /// centers the body, shows the success icon and recolors the text. NENHUM leaves every icon
        /// as the layout sets it.
        /// </summary>
        public static void Alerta(string msgAlerta, Context context, EventHandler eOk = null, bool cancelable = true, ENN_TipoAlerta tipoAlerta = ENN_TipoAlerta.NENHUM)
        {
            Ldx_AlertDialog dialog = new Ldx_AlertDialog(context);

            dialog.txv_titulo.Text = "Alerta ...";
            dialog.txv_corpo.Text = msgAlerta;

            dialog.btn_sim.Click += eOk;
            dialog.btn_sim.Click += delegate
            {
                dialog.Dismiss();
            };

            if (tipoAlerta == ENN_TipoAlerta.NEGATIVO)
                dialog.img_corpo_alerta.Visibility = ViewStates.Visible;
            else if (tipoAlerta == ENN_TipoAlerta.POSITIVO)
            {
                dialog.txv_titulo.Visibility = ViewStates.Gone;

                dialog.lnl_corpo.SetGravity(GravityFlags.Center);
                dialog.lnl_botoes.SetPadding(16, 0, 16, 16);

                dialog.img_corpo_sucesso.Visibility = ViewStates.Visible;

                dialog.txv_corpo.SetTextColor(new Color(67, 160, 71));
            }

            // Single-button form: the no button is hidden and the yes button is relabeled OK. The
            // other helpers below repeat this pattern.
            dialog.btn_sim.Text = "OK";
            dialog.btn_nao.Visibility = ViewStates.Gone;

            dialog.SetCancelable(cancelable);
            dialog.Show();
        }

        /// <summary>
        /// Shows the error icon and recolors the body text; otherwise it is built like Alerta, with
        /// a single OK button.
        /// </summary>
        public static void Erro(string msgErro, Context context, EventHandler eOk = null, bool cancelable = true)
        {
            Ldx_AlertDialog dialog = new Ldx_AlertDialog(context);

            dialog.txv_titulo.Text = "Erro ...";
            dialog.txv_corpo.Text = msgErro;

            dialog.btn_sim.Click += eOk;
            dialog.btn_sim.Click += delegate
            {
                dialog.Dismiss();
            };

            dialog.img_corpo_erro.Visibility = ViewStates.Visible;
            dialog.txv_corpo.SetTextColor(new Color(255, 37, 30));
            dialog.btn_sim.Text = "OK";
            dialog.btn_nao.Visibility = ViewStates.Gone;

            dialog.SetCancelable(cancelable);
            dialog.Show();
        }

        /// <summary>
        /// Shows the info icon with a single OK button and no color change.
        /// </summary>
        public static void Informacao(string msgInfo, Context context, EventHandler eOk = null, bool cancelable = true)
        {
            Ldx_AlertDialog dialog = new Ldx_AlertDialog(context);

            dialog.txv_titulo.Text = "Informa ...";
            dialog.txv_corpo.Text = msgInfo;

            dialog.btn_sim.Click += eOk;
            dialog.btn_sim.Click += delegate
            {
                dialog.Dismiss();
            };

            dialog.img_corpo_info.Visibility = ViewStates.Visible;

            dialog.btn_sim.Text = "OK";
            dialog.btn_nao.Visibility = ViewStates.Gone;

            dialog.SetCancelable(cancelable);
            dialog.Show();
        }

        /// <summary>
        /// Builds the body from the field description: Nome yields "Campo em branco: Nome!".
        /// </summary>
        public static void CampoBranco(string desCampo, Context context, EventHandler eOk = null, bool cancelable = true)
        {
            Ldx_AlertDialog dialog = new Ldx_AlertDialog(context);

            dialog.txv_titulo.Text = "Alerta ...";
            dialog.txv_corpo.Text = "Campo em branco: " + desCampo + "!";

            dialog.btn_sim.Click += eOk;
            dialog.btn_sim.Click += delegate
            {
                dialog.Dismiss();
            };

            dialog.img_corpo_alerta.Visibility = ViewStates.Visible;

            dialog.btn_sim.Text = "OK";
            dialog.btn_nao.Visibility = ViewStates.Gone;

            dialog.SetCancelable(cancelable);
            dialog.Show();
        }
    }

    /// <summary>
    /// A dialog with one text field. The OK button passes the text to retornaInput, and the back
    /// key calls eVoltar before the dialog is cancelled.
    /// </summary>
    class Ldx_InputDialog : Dialog
    {
        private EditText edt_input;

        private DEN_BoolRecebeString _retornaInput;
        private DEN_Void _clickVoltar;

        /// <summary>
        /// The layout is loaded before edt_input is touched. A non-null filter array replaces all
        /// filters, and maxLength is then ignored. With null, only a length filter of maxLength
        /// applies; for example, 10 caps input at 10 characters.
        /// </summary>
        public Ldx_InputDialog(Context context, DEN_BoolRecebeString retornaInput, DEN_Void eVoltar, string titulo, string inputInicial, IInputFilter[] filter, bool password, int maxLength) : base(context, Resource.Style.Ldx_ThemeAlertDialog)
        {
            _clickVoltar = eVoltar;

            _retornaInput = retornaInput;

            CarregaComponentesVisuais();

            edt_input.Text = inputInicial;

            if (password)
                edt_input.TransformationMethod = Android.Text.Method.PasswordTransformationMethod.Instance;

            if (filter != null)
                edt_input.SetFilters(filter);
            else
                edt_input.SetFilters(new Android.Text.IInputFilter[] { new Android.Text.InputFilterLengthFilter(maxLength) });

            FindViewById<TextView>(Resource.Id.txv_Titulo).Text = titulo;

            FindViewById<Button>(Resource.Id.btn_OK).Click += delegate
            {
                RetornaInput();
            };
        }

        /// <summary>
        /// eVoltar runs before the base handling, which cancels the dialog when it is cancelable.
        /// </summary>
        public override void OnBackPressed()
        {
            if (_clickVoltar != null)
                _clickVoltar();

            base.OnBackPressed();
        }

        private void CarregaComponentesVisuais()
        {
            SetContentView(Resource.Layout.Ldx_AlertDialog_Input);

            edt_input = (EditText)FindViewById(Resource.Id.edt_Input);
        }

        /// <summary>
        /// When a callback exists, the dialog closes only if the callback returns true; false keeps
        /// it open with the text so it can be corrected. Without a callback the dialog closes.
        /// </summary>
        private void RetornaInput()
        {
            if (_retornaInput != null)
            {
                if (_retornaInput(edt_input.Text))
                    Dismiss();
                else
                    return;
            }

            Dismiss();
        }

        /// <summary>
        /// Replaces whatever filters the constructor set. The numeric types also switch the raw
        /// input type to the phone class, so a phone-style keypad opens. CUSTOM, UPPER_CASE and
        /// LOWER_CASE keep the current input type. A value outside the listed cases changes
        /// nothing. maxLength is used only by the UPPER_CASE and LOWER_CASE cases.
        /// </summary>
        public void SetFilter(Ldx_InputFilter.EN_TipoInput tipoInput, string vlrDefault, int numCasasInteiras, int numCasasDecimais, int maxLength, string erCustomizada = "")
        {
            switch (tipoInput)
            {
                case Ldx_InputFilter.EN_TipoInput.DECIMAL_SIGNAL:
                    edt_input.SetFilters(Ldx_InputFilter.DecinalComSinal(edt_input, numCasasInteiras, numCasasDecimais, vlrDefault));
                    edt_input.SetRawInputType(Android.Text.InputTypes.ClassPhone);
                    break;
                case Ldx_InputFilter.EN_TipoInput.INTEGER_SIGNAL:
                    edt_input.SetFilters(Ldx_InputFilter.InteiroComSinal(edt_input, numCasasInteiras, vlrDefault));
                    edt_input.SetRawInputType(Android.Text.InputTypes.ClassPhone);
                    break;
                case Ldx_InputFilter.EN_TipoInput.INTEGER:
                    edt_input.SetFilters(Ldx_InputFilter.InteiroSemSinal(edt_input, numCasasInteiras, vlrDefault));
                    edt_input.SetRawInputType(Android.Text.InputTypes.ClassPhone);
                    break;
                case Ldx_InputFilter.EN_TipoInput.DECIMAL:
                    edt_input.SetFilters(Ldx_InputFilter.DecinalSemSinal(edt_input, numCasasInteiras, numCasasDecimais, vlrDefault));
                    edt_input.SetRawInputType(Android.Text.InputTypes.ClassPhone);
                    break;
                // erCustomizada is read only in this case.
                case Ldx_InputFilter.EN_TipoInput.CUSTOM:
                    edt_input.SetFilters(Ldx_InputFilter.Customizado(erCustomizada, vlrDefault));
                    break;
                case Ldx_InputFilter.EN_TipoInput.UPPER_CASE:
                    edt_input.SetFilters(Ldx_InputFilter.UpperCase(maxLength));
                    break;
                case Ldx_InputFilter.EN_TipoInput.LOWER_CASE:
                    edt_input.SetFilters(Ldx_InputFilter.LowerCase(maxLength));
                    break;
            }
        }
    }
}
