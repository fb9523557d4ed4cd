/*
 * Shows one client's history events in an Android screen and lets the user filter, view, add, edit
 * and remove them. The client code arrives as an intent extra. The filter comes from a category
 * spinner and two buttons whose text holds the start and end dates as dd/MM/yyyy.
 * CarregaListarEventos loads the matching rows into _DTEVENTOS and binds them to the list.
 * CustomizeEventos then wires each row's long-click and its edit and remove buttons according to
 * the user's rights. Edit and insert open AC_CadastroHistoricoEvento for a result, and an OK
 * result or a successful delete reloads the spinner and the list. _DTEVENTOS.Position is a cursor
 * shared by the row setup and the validation methods, so each of them sets it before reading a
 * field.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Java.Lang;
using System;



using Modelo;
using System.Landix;
using DORTATIX;

namespace Visao
{
    /// <summary>
    /// Orientation and screen-size changes are declared as handled and the screen is fixed to
    /// portrait, so rotation does not recreate the activity and rerun OnCreate.
    /// </summary>
    [Activity(Label = "Histórico de Eventos", WindowSoftInputMode = Android.Views.SoftInput.StateAlwaysHidden | Android.Views.SoftInput.AdjustPan, ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait, ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize)]			
    public class AC_ListaHistoricoEventosCliente : ACN_Base
    {
        /// <summary>
        /// Extra key under which the caller passes the client code; IniciaActivity reads it, and so
        /// does the message button handler.
        /// </summary>
        public const string INTENT_E_COD_CLIENTE                    = "com.landix.flex.AC_ListaHistoricoEventosCliente.INTENT_E_COD_CLIENTE";

        private COB_Spinner spn_categoria;
        private Button btn_dataInicial;
        private Button btn_dataFinal;
        private ListView ltv_eventos;
        
        /// <summary>
        /// Holds the most recent query result, replaced on every CarregaListarEventos call and
        /// disposed in OnDestroy; its Position is moved by row setup and by the edit and remove
        /// checks, so code must set Position before reading fields.
        /// </summary>
        private Ldx_DbDataTable _DTEVENTOS      = null;

        /// <summary>
        /// Rights for the history module, built from the global profile when the activity object is
        /// constructed; the New, View, Edit and Del flags decide which buttons are shown and wired.
        /// </summary>
        private MDN_Direitos _dirHistorico      = new MDN_Direitos(
                                                        MDN_GlobalVars.ParametrosPerfil.Perfil,
                                                        new MDN_Modulo(
                                                            EN_Modulos.HISTORICO_EVENTO_CLIENTE));
        private MD_Cliente _clienteControle     = null;

        /// <summary>
        /// A single request code serves both insert and edit, so ProcessaActivityResult reloads the
        /// same way after either one.
        /// </summary>
        private enum                            EN_RequestCode { EVENTO }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            IniciaActivity();
        }

        protected override void OnDestroy()
        {
            // Still null if OnCreate failed before the first list load.
            if (_DTEVENTOS != null)
                _DTEVENTOS.Dispose();

            base.OnDestroy();
        }

        private void btn_dataInicial_Click(object sender, EventArgs e)
        {            
            // Rebuilds the picker's start value from the button text by position: the day is at
            // index 0 (length 2), the month at index 3 and the year at index 6 (length 4). The
            // month is reduced by one because DatePickerDialog counts months from zero, so March
            // ("03") becomes 2.
            new DatePickerDialog(this, dtp_dataInicial_TimePickerCallback,
                int.Parse(btn_dataInicial.Text.Substring(6, 4)),
                int.Parse(btn_dataInicial.Text.Substring(3, 2)) - 1,
                int.Parse(btn_dataInicial.Text.Substring(0, 2))
                ).Show();
        }

        private void btn_dataFinal_Click(object sender, EventArgs e)
        {
            new DatePickerDialog(this, dtp_dataFinal_TimePickerCallback,
                int.Parse(btn_dataFinal.Text.Substring(6, 4)),
                int.Parse(btn_dataFinal.Text.Substring(3, 2)) - 1,
                int.Parse(btn_dataFinal.Text.Substring(0, 2))
                ).Show();
        }

        /// <summary>
        /// Seta na label o valor da data inicial setado, no padrão dd/mm/aaaa.
        /// </summary>
        void dtp_dataInicial_TimePickerCallback(object sender, DatePickerDialog.DateSetEventArgs e)
        {
            // Writes the chosen date back in the same dd/MM/yyyy layout, because the click
            // handlers and CarregaListarEventos reparse it by fixed character positions.
            btn_dataInicial.SetText(e.Date.ToString("dd/MM/yyyy"), TextView.BufferType.Spannable);
        }

        /// <summary>
        /// Seta na label o valor da data final setado, no padrão dd/mm/aaaa.
        /// </summary>
        void dtp_dataFinal_TimePickerCallback(object sender, DatePickerDialog.DateSetEventArgs e)
        {
            btn_dataFinal.SetText(e.Date.ToString("dd/MM/yyyy"), TextView.BufferType.Spannable);
        }

        private void ltv_historico_LongClick(object sender, EventArgs e)
        {            
            // The sender's Tag holds the event code (CDEHRC) that CustomizeEventos stored, and the
            // event model is rebuilt from that code, the client and the user's team.
            ExibeInfosHistoricoEvento(new MD_HistoricoEventoCliente(((View)sender).Tag.ToString(),
                                      _clienteControle,
                                      MDN_GlobalVars.Usuario.Equipe));
        }


        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            ProcessaActivityResult(requestCode, resultCode, data);
        }

        private void IniciaActivity()
        {
            // Views must exist first, because every later step writes to them or reads from them.
            CarregaComponentesVisuais();

            // The client model comes from the code in the launching intent, and it drives the
            // title, the category list and the event query.
            _clienteControle = new MD_Cliente(Intent.GetStringExtra(INTENT_E_COD_CLIENTE));
            GetTextView(Resource.Id.lblConsiderandoCaminho).Text = "Histórico de Eventos";
            GetTextView(Resource.Id.lblTituloRazaoSocial).Text = _clienteControle.RazaoSocial;

            // Both dates start at today, so the first list is filtered to the current day until
            // the user changes the range.
            btn_dataInicial.Text = DateTime.Now.ToString("dd/MM/yyyy");
            btn_dataFinal.Text = DateTime.Now.ToString("dd/MM/yyyy");

            // The spinner is loaded before the list because CarregaListarEventos reads its
            // selected value as the category filter.
            CarregaSpinnerCategoria();
            CarregaListarEventos();
            
            // Records in the module log that the module was executed, tagged with the client code.
            MDN_GlobalVars.GravaLogModulo(EN_Modulos.HISTORICO_EVENTO_CLIENTE, ENN_AcaoDireito.EXECUTAR,
                                            "CLIENTE: " + _clienteControle.Codigo);

            ACN_Mensagem.ExibeMensagensSeNecessario(EN_Modulos.HISTORICO_EVENTO_CLIENTE,
                                                    _clienteControle.Codigo, this);
        }

        private void CarregaComponentesVisuais()
        {
            SetContentView(Resource.Layout.lay_lista_historico_eventos);

            spn_categoria = GetCobSpinner(Resource.Id.cob_historicoCategoriasCliente);

            btn_dataInicial = FindViewById<Button>(Resource.Id.btn_historicoDataInicial);
            btn_dataFinal = FindViewById<Button>(Resource.Id.btn_historicoDataFinal);

            btn_dataInicial.Click += new EventHandler(btn_dataInicial_Click);
            btn_dataFinal.Click += new EventHandler(btn_dataFinal_Click);            

            ltv_eventos = GetListView(Resource.Id.ltv_historicoEventos);
            
            GetButton(Resource.Id.btn_historicoListar).Click += delegate
            {
                CarregaListarEventos();
            };           

            // Users without the New right never see the insert button, so AbreNovoHistoricoEvento
            // is reachable only with that right.
            if (_dirHistorico.New == false)
            {
                GetButton(Resource.Id.btn_historicoInserir).Visibility = ViewStates.Gone; 
            }
            else
            {
                GetButton(Resource.Id.btn_historicoInserir).Click += delegate
                {
                    AbreNovoHistoricoEvento();
                };
            }

            GetFrameLayout(Resource.Id.frm_mensagemCarregando).Visibility = ViewStates.Visible;

            GetImageButton(Resource.Id.imgbtn_mensagem).Click += delegate
            {
                AbreModuloMensagens(EN_Modulos.NENHUM, Intent.GetStringExtra(INTENT_E_COD_CLIENTE));
            };


            AddDisposable(spn_categoria);
            AddDisposable(btn_dataInicial);
            AddDisposable(btn_dataFinal);
            AddDisposable(ltv_eventos);            
        }

        /// <summary>
        /// Carrega as categorias de eventos do cliente no spinner para ser filtrado.
        /// </summary>
        private void CarregaSpinnerCategoria()
        {
            // Fills the spinner with this client's categories, showing DSCHRC and returning CDCHRC
            // as the selected value used by the list filter.
            spn_categoria.ConfiguraSpinner(this, Resource.Layout.spinner_item, Resource.Layout.spinner_dropdown,
                                            _clienteControle.ListaCategoriaHistoricoEventoCliente());
            spn_categoria.SetDisplayColumn("DSCHRC");
            spn_categoria.SetValueColumn("CDCHRC");
        }

        /// <summary>
        /// Carrega a lista de eventos do cliente informando os devidos filtros para exibição no formato de lista.
        /// </summary>
        private void CarregaListarEventos()
        {
            // The dates are parsed from the same fixed positions as in the click handlers, but the
            // month is not reduced by one here because DateTime months start at 1.
            _DTEVENTOS = _clienteControle.ListaHistoricoEventosCliente(spn_categoria.GetSelectedValue(),
                                                    new DateTime(int.Parse(btn_dataInicial.Text.Substring(6, 4)),
                                                                 int.Parse(btn_dataInicial.Text.Substring(3, 2)),
                                                                 int.Parse(btn_dataInicial.Text.Substring(0, 2))),
                                                    new DateTime(int.Parse(btn_dataFinal.Text.Substring(6, 4)),
                                                                 int.Parse(btn_dataFinal.Text.Substring(3, 2)),
                                                                 int.Parse(btn_dataFinal.Text.Substring(0, 2))));

            // A new adapter is built on every reload, so the field mappings and the Customize hook
            // below have to be registered again each time.
            ltv_eventos.Adapter = new Ldx_ListAdapter(this, Resource.Layout.lay_lista_historico_dados,
                                                        _DTEVENTOS);

            ((Ldx_ListAdapter)ltv_eventos.Adapter).Customize = CustomizeEventos;

            ((Ldx_ListAdapter)ltv_eventos.Adapter).AddCampoLista("DTEHRC", Resource.Id.lblHistoricoData, "01/01/1970",
                Ldx_ListAdapterField.ENB_Format.DATE_TIME);
            ((Ldx_ListAdapter)ltv_eventos.Adapter).AddCampoLista("DSCHRC", Resource.Id.lblHistoricoCategoria, false);
            ((Ldx_ListAdapter)ltv_eventos.Adapter).AddCampoLista("DSEHRC_AND", Resource.Id.lblHistoricoAssunto, false);

            //se existe algum evento de histórico, exibe a lista. Se não, exibe a mensagem dizendo que não há eventos.
            if (((Ldx_ListAdapter)ltv_eventos.Adapter).DataTable.RecordCount > 0)
            {
                ltv_eventos.Visibility = ViewStates.Visible;
                GetTextView(Resource.Id.lblHistoricoNaoExistem).Visibility = ViewStates.Gone;
            }
            else
            {
                ltv_eventos.Visibility = ViewStates.Gone;
                GetTextView(Resource.Id.lblHistoricoNaoExistem).Visibility = ViewStates.Visible;
            }
        }

        /// <summary>
        /// Customiza cada evento da lista em tempo de execução.
        /// </summary>
        /// <param name="view">View corrente da lista.</param>
        /// <param name="dataTable">DataTable com os registros da lista.</param>
        /// <param name="position">Posição atual no dataTable dos registros da lista.</param>
        public void CustomizeEventos(View view, Ldx_DbDataTable dataTable, int position)
        {
            // Moves the shared cursor to this row so that CDEHRC is read from the row being drawn
            // and stored in the view's Tag for the long-click handler.
            _DTEVENTOS.Position = position;

            view.Clickable = true;
            view.Tag = _DTEVENTOS.FieldByName("CDEHRC").AsString;

            // The detail dialog on long-click is attached only when the user has the View right.
            if (_dirHistorico.View == true)
                view.LongClick += new EventHandler<View.LongClickEventArgs>(ltv_historico_LongClick);

            //se tem o direito para inserir um novo evento, pode editar e remover
            if (_dirHistorico.New == true)
            {
                view.FindViewById<ImageButton>(Resource.Id.imgbtn_historicoEditarEvento).Click += delegate
                            {
                                ValidaEdicaoHistorico(position);
                            };

                view.FindViewById<ImageButton>(Resource.Id.imgbtn_historicoRemoverEvento).Click += delegate
                            {                                
                                ValidaRemocaoHistorico(position);
                            };
                return;
            }

            //se tem o direito de editar
            if (_dirHistorico.Edit == true)
            {
                view.FindViewById<ImageButton>(Resource.Id.imgbtn_historicoEditarEvento).Click += delegate
                            {
                                ValidaEdicaoHistorico(position);
                            };
            }
            else
            {
                view.FindViewById<ImageButton>(Resource.Id.imgbtn_historicoEditarEvento).Visibility = ViewStates.Gone;
            }

            //se tem o direito de remover
            if (_dirHistorico.Del == true)
            {
                view.FindViewById<ImageButton>(Resource.Id.imgbtn_historicoRemoverEvento).Click += delegate
                            {
                                ValidaRemocaoHistorico(position);
                            };
            }
            else
            {
                view.FindViewById<ImageButton>(Resource.Id.imgbtn_historicoRemoverEvento).Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Mostra as informações do evento em um alert.
        /// </summary>
        /// <param name="historicoEvento">Objeto do evento de histórico no qual será exibido as informações.</param>
        private void ExibeInfosHistoricoEvento(MD_HistoricoEventoCliente historicoEvento)
        {
            Ldx_AlertDialog alert = new Ldx_AlertDialog(this);

            alert.PreparaLayoutPropriedadeValor("Consulta Histórico de Evento", Resource.Drawable.icn_historico_lista, null);

            // Years up to 1800 count as no date, and "-" is shown in their place.
            alert.AddPropriedadeValor("Data do Evento", historicoEvento.DataHistoricoEvento.Year > 1800 ?
                historicoEvento.DataHistoricoEvento.ToString("dd/MM/yyyy HH:mm") : "-");

            alert.AddPropriedadeValor("Categoria", MDN_GlobalVars.SubstituiVazio(historicoEvento.Categoria.Descricao, "-"));
            
            // The contact name is looked up from the event's contact code and trimmed before the
            // empty check, so a blank name also shows "-".
            alert.AddPropriedadeValor("Contato", MDN_GlobalVars.SubstituiVazio(new MD_Contato(historicoEvento.CodContato).Nome.Trim(), "-"));

            alert.AddPropriedadeValor("Descrição", MDN_GlobalVars.SubstituiVazio(
                                            historicoEvento.DesHistoricoEvento.Trim(), "-"));
            alert.Show();
        }

        /// <summary>
        /// Valida e direciona o usuário para edição do evento de histórico caso ele possa ser editado.
        /// (Caso o evento esteja vindo do backoffice o usuário receberá a mensagem que ele não pode ser editado)
        /// </summary>
        /// <param name="position">Posição do evento de histórico selecionado.</param>
        private void ValidaEdicaoHistorico(int position)
        {
            _DTEVENTOS.Position = position;

            // Rows whose IDEIS is "0" are blocked from editing, and the user gets a negative alert
            // instead of the edit screen.
            if (_DTEVENTOS.FieldByName("IDEIS").AsString == "0")
            {
                Ldx_AlertDialog.Alerta("Histórico de evento selecionado não pode ser excluído!" +
                    "\nSomente eventos cadastrados no SSM podem ser excluídos.",
                                        this, null, false, ENN_TipoAlerta.NEGATIVO);
            }
            else
            {
                // Opens the edit screen with the client code, this row's event code and the EDITAR
                // action; the result returns to OnActivityResult under the EVENTO code.
                Intent cadastroHistoricEvent = new Intent(this, typeof(AC_CadastroHistoricoEvento));
                cadastroHistoricEvent.PutExtra(AC_CadastroHistoricoEvento.INTENT_E_COD_CLIENTE, _clienteControle.Codigo);
                cadastroHistoricEvent.PutExtra(AC_CadastroHistoricoEvento.INTENT_E_COD_EVENTO, _DTEVENTOS.FieldByName("CDEHRC").AsString);
                cadastroHistoricEvent.PutExtra(AC_CadastroHistoricoEvento.INTENT_E_IDF_ACAO, (int)ENN_AcaoDireito.EDITAR);

                StartActivityForResult(cadastroHistoricEvent, (int)EN_RequestCode.EVENTO);
            }
        }

        /// <summary>
        /// Valida e direciona o usuário para remoção do evento de histórico caso ele possa ser removido.
        /// (Caso o evento esteja vindo do backoffice o usuário receberá a mensagem que ele não pode ser removido)
        /// </summary>
        /// <param name="position">Posição do evento de histórico selecionado.</param>
        private void ValidaRemocaoHistorico(int position)
        {
            _DTEVENTOS.Position = position;

            // Uses the same IDEIS "0" rule as editing to refuse removal.
            if (_DTEVENTOS.FieldByName("IDEIS").AsString == "0")
            {
                Ldx_AlertDialog.Alerta("Histórico de evento selecionado não pode ser excluído!" +
                                 "\nSomente eventos cadastrados no SSM podem ser excluídos.",
                                        this, null, false, ENN_TipoAlerta.NEGATIVO);
            }
            else
            {
                // The delegate reads CDEHRC when the user confirms, not when the dialog opens, so
                // it uses whatever row _DTEVENTOS.Position points at at that moment.
                Ldx_AlertDialog.Confirmar("Deseja excluir o histórico de evento selecionado?", this,
                    delegate{RemoveEventoHistorico(_DTEVENTOS.FieldByName("CDEHRC").AsString);},
                    null, true);
            }
        }

        /// <summary>
        /// Remove o evento do banco de dados após a confirmação.
        /// </summary>
        /// <param name="codEvento">Código do evento de histórico a ser removido.</param>
        private void RemoveEventoHistorico(string codEvento)
        {
            // Rebuilds the event model from its code, this client and the user's team so that
            // Delete can act on it.
            MD_HistoricoEventoCliente historicoEvento = new MD_HistoricoEventoCliente(codEvento,
                                                                                       _clienteControle,
                                                                                       MDN_GlobalVars.Usuario.Equipe);

            // A result of zero or less counts as failure; in that case the EXCLUIR action is
            // logged with the event code and an error is shown, and the list is left unchanged.
            if (historicoEvento.Delete() <= 0)
            {
                MDN_GlobalVars.GravaLogModulo(EN_Modulos.HISTORICO_EVENTO_CLIENTE, ENN_AcaoDireito.EXCLUIR,
                                historicoEvento.Codigo);

                Ldx_AlertDialog.Erro("Não foi possível excluir o histórico de evento!", this, null, true);
            }
            else
            {
                // Both the spinner and the list are reloaded, since removing an event can change
                // which categories the client has as well as the rows shown.
                CarregaSpinnerCategoria();
                CarregaListarEventos();
                ShowToast("Histórico excluído com sucesso!", ToastLength.Short);
            }
        }

        /// <summary>
        /// Chama a tela de cadastro de histórico de evento para cadastrar um novo histórico de evento.
        /// </summary>
        private void AbreNovoHistoricoEvento()
        {
            Intent cadastroHistoricEvent = new Intent(this, typeof(AC_CadastroHistoricoEvento));
            cadastroHistoricEvent.PutExtra(AC_CadastroHistoricoEvento.INTENT_E_COD_CLIENTE, _clienteControle.Codigo);
            // Event code "-1" together with the INCLUIR action tells the edit screen to create a
            // new record.
            cadastroHistoricEvent.PutExtra(AC_CadastroHistoricoEvento.INTENT_E_COD_EVENTO, "-1");
            cadastroHistoricEvent.PutExtra(AC_CadastroHistoricoEvento.INTENT_E_IDF_ACAO, (int)ENN_AcaoDireito.INCLUIR);

            StartActivityForResult(cadastroHistoricEvent, (int)EN_RequestCode.EVENTO);
        }

        /// <summary>
        /// Processa o retorno vindo da tela de cadastro do evento.
        /// </summary>
        private void ProcessaActivityResult(int requestCode, Result resultCode, Intent data)
        {
            // Reloads only when the edit screen returns OK under the EVENTO code; a cancel or any
            // other request code leaves the list as it was.
            if ((int)resultCode == (int)Result.Ok && requestCode == ((int)EN_RequestCode.EVENTO))
            {
                CarregaSpinnerCategoria();
                CarregaListarEventos();
            }
        }
    }
}
