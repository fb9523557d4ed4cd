/*
 * Shows a report of invoiced orders on two pages of a ViewFlipper: a header list filtered by
 * Intent extras, and the item list of one chosen header. OnCreate builds the views and starts the
 * header query through AST_Generica, tagged with an EN_IdAsyncTask value.
 * OnPosPostExecuteAsyncTask uses that tag to store the result in _DTCAB or _DTITE and build the
 * matching list. Customize wires each header row so its button starts the item query and a long
 * press opens a details dialog. The shared _lockChange flag turns away a new query while one is
 * pending, and only the post-execute handler clears it.
 */
using System;

using Android.Runtime;
using Android.OS;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Database;
using Android.Graphics;
using Android.Provider;
using Android.Net;
using Android.Text;
using Android.Text.Method;
using Android.Views;
using Android.Widget;
using Android.Views.InputMethods;
using Java.IO;
using Modelo;
using Object = System.Object;
using Activity = Android.App.Activity;
using Android.Locations;
using System.Landix;
using Android.Telephony;
using DORTATIX;


namespace Visao {
    [Activity(Label = "Relatório de Pedidos Faturados",
        ScreenOrientation = ScreenOrientation.Portrait,
        ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize,
        WindowSoftInputMode = SoftInput.StateAlwaysHidden | SoftInput.AdjustPan)]
    public class AC_RelPedFaturadoCompleto : ACN_Base {
        /// <summary>
        /// The numeric value of each member is passed as the task ID, and OnPosPostExecuteAsyncTask
        /// compares against it to tell a header result from an item result.
        /// </summary>
        private enum EN_IdAsyncTask {
            CABECALHO,
            ITENS
        }

        //Chaves
        public const string INTENT_E_DATA_INICIO = "com.landix.flex.AC_RelPedFaturadoCompleto.INTENT_E_DATA_INICIO";
        public const string INTENT_E_DATA_FIM = "com.landix.flex.AC_RelPedFaturadoCompleto.INTENT_E_DATA_FIM";
        public const string INTENT_E_EQUIPE = "com.landix.flex.AC_RelPedFaturadoCompleto.INTENT_E_EQUIPE";
        public const string INTENT_E_CIDADE = "com.landix.flex.AC_RelPedFaturadoCompleto.INTENT_E_CIDADE";
        public const string INTENT_E_CLIENTE = "com.landix.flex.AC_RelPedFaturadoCompleto.INTENT_E_CLIENTE";
        public const string INTENT_E_OPERACAO = "com.landix.flex.AC_RelPedFaturadoCompleto.INTENT_E_OPERACAO";
        public const string INTENT_E_EXIBE_PEDIDOS = "com.landix.flex.AC_RelPedFaturadoCompleto.INTENT_E_EXIBE_PEDIDOS";
        public const string INTENT_E_UF = "com.landix.flex.AC_RelPedFaturadoCompleto.INTENT_E_UF";
        public const string INTENT_E_EXIBE_CIDADE = "com.landix.flex.AC_RelPedFaturadoCompleto.INTENT_E_EXIBE_CIDADE";

        //variaveis layout
        private ListView ltv_cabecalhos;
        private ListView ltv_itens;
        private TextView txv_listaVaziaCab;
        private TextView txv_listaVaziaIte;
        private ViewFlipper vfl_principal;

        //Tabelas em memoria
        private Ldx_DbDataTable _DTCAB;
        /// <summary>
        /// _DTCAB holds the header rows and _DTITE the items of the last chosen header; each is
        /// replaced when its query returns and disposed in OnDestroy.
        /// </summary>
        private Ldx_DbDataTable _DTITE;

        //Bloqueio de multiplo click
        private Boolean _lockChange;

        /// <summary>
        /// Filter values read from the Intent in SelecionaListaCabecalhos, kept in fields and then
        /// passed positionally to the header query.
        /// </summary>
        private DateTime _dataInicio;
        private DateTime _dataFim;
        private String _equipe;
        private String _cidade;
        private String _cliente;
        private String _operacao;
        private Boolean _exibePedidos;
        private String _uf;
        private Boolean _exibeCidade;

        protected override void OnCreate(Bundle bundle) {
            base.OnCreate(bundle);
            IniciaActivity(bundle);
        }

        /// <summary>
        /// Null checks cover a destroy that comes before the matching query has returned.
        /// </summary>
        protected override void OnDestroy() {
            if (_DTCAB != null) _DTCAB.Dispose();
            if (_DTITE != null) _DTITE.Dispose();
            base.OnDestroy();
        }

        protected override void OnResume() {
            base.OnResume();
            // Refreshes the unread-message indicator for the module on every resume, so it also
            // updates after returning from the messages screen.
            AtualizaStatusMensagensNaoLidas(EN_Modulos.REL_CORTES, null);
        }
        #region Funcoes Genericas

        private void btn_itens_ItemClick(Object sender, EventArgs e) {
            // The Tag holds the row position as a string, set in Customize, so it is parsed back
            // to select the same row of _DTCAB.
            SelecionaListaItens(Int32.Parse(((View)sender).Tag.ToString()));
        }

        private void ltv_cabecalho_LongClick(Object sender, EventArgs args) {
            AbreInfosCabecalho(Int32.Parse(((View)sender).Tag.ToString()));
        }

        #endregion

        #region Iniciar

        /// <summary>
        /// Views must be loaded before the query starts, because the result handler fills the lists
        /// and labels found here.
        /// </summary>
        private void IniciaActivity(Bundle bundle) {
            CarregaComponentesVisuais();
            GetTextView(Resource.Id.txv_titulo_cabecalho).Text = "Relatório de Pedidos Faturados";
            MDN_GlobalVars.GravaLogModulo(EN_Modulos.REL_CORTES, ENN_AcaoDireito.EXECUTAR, "");
            SelecionaListaCabecalhos();
        }

        private void CarregaComponentesVisuais() {
            base.SetContentView(Resource.Layout.pdv_pedido_faturado_completa);
            //titulo
            GetFrameLayout(Resource.Id.vie_cabecalho).Visibility = ViewStates.Visible;
            // The header image button opens the messages module.
            GetImageButton(Resource.Id.btn_cabecalho).Click += delegate {
                this.AbreModuloMensagens(EN_Modulos.REL_PEDIDOS_FATURADOS, null);
            };
            ltv_cabecalhos = (ListView)FindViewById(Resource.Id.ltv_cabecalhos);
            ltv_itens = (ListView)FindViewById(Resource.Id.ltv_itens);
            txv_listaVaziaCab = GetTextView(Resource.Id.txv_listavaziaCab);
            txv_listaVaziaIte = GetTextView(Resource.Id.txv_listavaziaIte);
            vfl_principal = (ViewFlipper)FindViewById(Resource.Id.vfl_principal);
            // The back button toggles the flipper: from the items page it returns to the headers,
            // but on the headers page it would move forward to the items page.
            GetImageButton(Resource.Id.btn_voltaFlipper).Click += delegate {
                AlteraExibicaoFlipperFaturar();
            };
            AddDisposable(txv_listaVaziaCab);
            AddDisposable(txv_listaVaziaIte);
            AddDisposable(ltv_cabecalhos);
            AddDisposable(ltv_itens);
            AddDisposable(vfl_principal);
        }

        private void SelecionaListaCabecalhos() {
            //bloqueio de multiplo click
            if (_lockChange) return;
            // The dates are read by fixed positions: day from characters 0–1, month from 3–4 and
            // year from 6–9, so a value shaped like dd/MM/yyyy is expected. A missing extra makes
            // Substring throw on null, and a shorter string throws an out-of-range error.
            String periIni = Intent.GetStringExtra(INTENT_E_DATA_INICIO);
            String periFim = Intent.GetStringExtra(INTENT_E_DATA_FIM);
            _dataInicio = new DateTime(
                                    Int32.Parse(periIni.Substring(6, 4)),
                                    Int32.Parse(periIni.Substring(3, 2)),
                                    Int32.Parse(periIni.Substring(0, 2))
                                );
            _dataFim = new DateTime(
                                Int32.Parse(periFim.Substring(6, 4)),
                                Int32.Parse(periFim.Substring(3, 2)),
                                Int32.Parse(periFim.Substring(0, 2))
                            );
            _equipe = Intent.GetStringExtra(INTENT_E_EQUIPE);
            _cidade = Intent.GetStringExtra(INTENT_E_CIDADE);
            _cliente = Intent.GetStringExtra(INTENT_E_CLIENTE);
            _operacao = Intent.GetStringExtra(INTENT_E_OPERACAO);
            _exibePedidos = Intent.GetBooleanExtra(INTENT_E_EXIBE_PEDIDOS, false);
            _uf = Intent.GetStringExtra(INTENT_E_UF);
            _exibeCidade = Intent.GetBooleanExtra(INTENT_E_EXIBE_CIDADE, false);

            //executa
            _lockChange = true;
            // The Execute arguments form an object array that SelecionaCabecalhos reads by index,
            // so their order must match its casts. A missing string extra arrives as null and
            // fails at its ToString call there.
            new AST_Generica() {
                OnPosPostExecute = OnPosPostExecuteAsyncTask,
                MetodoExecucao = SelecionaCabecalhos,
                Context = this,
                ExibeProgressDialog = true,
                ID = (int)EN_IdAsyncTask.CABECALHO
            }.Execute(_dataInicio, _dataFim, _equipe, _cidade, _cliente, _operacao, _exibePedidos, _uf, _exibeCidade);
        }

        /// <summary>
        /// Unpacks the positional parameters: indexes 0–1 as dates, 6 and 8 as booleans, the rest
        /// as strings. The final argument to the query is always true.
        /// </summary>
        private Object SelecionaCabecalhos(Object[] param) {
            return MDN_GlobalVars.Usuario.Equipe.SelecionaPedidosFaturadosCompletos(
                                                                                        (DateTime)param[0],
                                                                                        (DateTime)param[1],
                                                                                        param[2].ToString(),
                                                                                        param[3].ToString(),
                                                                                        param[4].ToString(),
                                                                                        param[5].ToString(),
                                                                                        (Boolean)param[6],
                                                                                        param[7].ToString(),
                                                                                        (Boolean)param[8],
                                                                                        true
                                                                                    );
        }

        private void MontaListaCabecalhos() {
            // A new adapter is set even when there are no rows, so rows from an earlier query do
            // not remain on screen. The column mappings and Customize hook are added only when
            // rows exist.
            ltv_cabecalhos.Adapter = new Ldx_ListAdapter(this, Resource.Layout.pdv_li_pedido_faturado_cab, _DTCAB);
            if (_DTCAB.RecordCount > 0) {
                ((Ldx_ListAdapter)ltv_cabecalhos.Adapter).Customize = Customize;
                txv_listaVaziaCab.Visibility = ViewStates.Gone;
                ltv_cabecalhos.Visibility = ViewStates.Visible;
                //campos
                ((Ldx_ListAdapter)ltv_cabecalhos.Adapter).AddCampoLista("DATA_AND", Resource.Id.txv_data, "", Ldx_ListAdapterField.ENB_Format.DATE, 0, false);
                ((Ldx_ListAdapter)ltv_cabecalhos.Adapter).AddCampoLista("CDNF_AND", Resource.Id.txv_pedido, false);
                ((Ldx_ListAdapter)ltv_cabecalhos.Adapter).AddCampoLista("DSNOME_AND", Resource.Id.txv_representante, false);
                ((Ldx_ListAdapter)ltv_cabecalhos.Adapter).AddCampoLista("DSRAZ_AND", Resource.Id.txv_cliente, false);
                ((Ldx_ListAdapter)ltv_cabecalhos.Adapter).AddCampoLista("DSSITU_AND", Resource.Id.txv_status, false);
                ((Ldx_ListAdapter)ltv_cabecalhos.Adapter).AddCampoLista("DSMOTO_AND", Resource.Id.txv_motorista, false);
                ((Ldx_ListAdapter)ltv_cabecalhos.Adapter).AddCampoLista("VLNF_AND", Resource.Id.txv_valor, "0", Ldx_ListAdapterField.ENB_Format.CURRENCY, MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais, false);
            } else {
                txv_listaVaziaCab.Visibility = ViewStates.Visible;
                ltv_cabecalhos.Visibility = ViewStates.Gone;
            }

            //Monta totalizadores
            Object soma = _DTCAB.Compute("SUM(VALOR)", "");
            // SUM over no rows gives a value whose text is empty. It is replaced by 0.0 so the
            // currency formatting below shows zero instead of failing.
            soma = (soma.ToString() == "") ? 0.0 : soma;

            //valor
            GetTextView(Resource.Id.txv_totval).Text = new Ldx_Object(soma).DecimalFormatCurrency(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString;
            GetTextView(Resource.Id.txv_totqtd).Text = _DTCAB.RecordCount.ToString();

            // Each header load ends on the headers page. VoltaFilpperCabecalhos does nothing if
            // that page is already shown.
            VoltaFilpperCabecalhos();
        }

        private void AbreInfosCabecalho(Int32 position) {
            // Moving Position first makes each FieldByName call below read the long-pressed row.
            _DTCAB.Position = position;
            Ldx_AlertDialog adb = new Ldx_AlertDialog(this);
            adb.PreparaLayoutPropriedadeValor("Nota: " + _DTCAB.FieldByName("CDNF").AsString);
            adb.AddPropriedadeValor("Vendedor", _DTCAB.FieldByName("DSNOME").AsString);
            adb.AddPropriedadeValor("Cliente", _DTCAB.FieldByName("DSRAZ").AsString);
            adb.AddPropriedadeValor("Situação", _DTCAB.FieldByName("DSSITU").AsString);
            adb.AddPropriedadeValor("Motorista", _DTCAB.FieldByName("DSMOTO").AsString);
            adb.AddPropriedadeValor("Data", _DTCAB.FieldByName("DATA").AsDateTime.ToString("dd/MM/yyyy"));
            // Formats the value as currency with the configured number of decimals and shows "-"
            // if the formatted text is empty.
            adb.AddPropriedadeValor("Valor", MDN_GlobalVars.SubstituiVazio(new Ldx_Object(_DTCAB.FieldByName("VLNF").AsDecimal).DecimalFormatCurrency(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString, "-"));
            adb.Show();
        }

        /// <summary>
        /// Uses the same lock as the header query, so only one query runs at a time.
        /// </summary>
        private void SelecionaListaItens(Int32 position) {
            //bloqueio de multiplo click
            if (_lockChange) return;
            _lockChange = true;
            //guarda posicao
            _DTCAB.Position = position;
            //executa
            new AST_Generica() {
                OnPosPostExecute = OnPosPostExecuteAsyncTask,
                MetodoExecucao = SelecionaItens,
                Context = this,
                ExibeProgressDialog = true,
                ID = (int)EN_IdAsyncTask.ITENS
            }.Execute(_DTCAB.FieldByName("CDNF").AsString);
        }

        private Object SelecionaItens(Object[] param) {
            return MDN_GlobalVars.Usuario.Equipe.ListaItensPedCompleto(param[0].ToString());
        }

        private void MontaListaItens() {
            ltv_itens.Adapter = new Ldx_ListAdapter(this, Resource.Layout.pdv_li_pedido_faturado_ite, _DTITE);
            if (_DTITE.RecordCount > 0) {
                ((Ldx_ListAdapter)ltv_itens.Adapter).Customize = Customize;
                txv_listaVaziaIte.Visibility = ViewStates.Gone;
                ltv_itens.Visibility = ViewStates.Visible;
                //campos
                ((Ldx_ListAdapter)ltv_itens.Adapter).AddCampoLista("CDPROD_AND", Resource.Id.txv_codigo, false);
                ((Ldx_ListAdapter)ltv_itens.Adapter).AddCampoLista("DSITEM_AND", Resource.Id.txv_descricao, false);
                // The derivation column is mapped only when the global parameter enables
                // derivations, so its view stays unfilled otherwise.
                if (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaDerivacao) {
                    ((Ldx_ListAdapter)ltv_itens.Adapter).AddCampoLista("DSDRV_AND", Resource.Id.txv_derivacao, false);
                }
                ((Ldx_ListAdapter)ltv_itens.Adapter).AddCampoLista("QTPED_AND", Resource.Id.txv_quantidade, false);
                ((Ldx_ListAdapter)ltv_itens.Adapter).AddCampoLista("VLUNIT_AND", Resource.Id.txv_preco, false);
            } else {
                txv_listaVaziaIte.Visibility = ViewStates.Visible;
                ltv_itens.Visibility = ViewStates.Gone;
            }

            // The total comes from the VLNF field of the current row of _DTITE, not from summing
            // the items, and the count is the number of item rows.
            GetTextView(Resource.Id.txv_totvalFai).Text = new Ldx_Object(_DTITE.FieldByName("VLNF").AsDecimal).DecimalFormatCurrency(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString;
            GetTextView(Resource.Id.txv_totqtdFai).Text = _DTITE.RecordCount.ToString();

            // After the first item load the headers page is showing, so this toggle moves to the
            // items page.
            AlteraExibicaoFlipperFaturar();
        }
        #endregion

        #region Alteração componentes visuais

        private void AlteraExibicaoFlipperFaturar() {
            // Child 0 is the headers page. From it the flipper moves forward to the items; from
            // any other page it goes back.
            if (vfl_principal.DisplayedChild == 0) {
                vfl_principal.SetOutAnimation(this, Resource.Animation.out_left_to_right);
                vfl_principal.SetInAnimation(this, Resource.Animation.in_left_to_right);
                vfl_principal.ShowNext();
            } else {
                VoltaFilpperCabecalhos();
            }
        }

        private void VoltaFilpperCabecalhos() {
            // The guard makes the call a no-op on the headers page, so MontaListaCabecalhos can
            // call it every time without changing pages.
            if (vfl_principal.DisplayedChild != 0) {
                vfl_principal.SetOutAnimation(this, Resource.Animation.out_right_to_left);
                vfl_principal.SetInAnimation(this, Resource.Animation.in_right_to_left);
                vfl_principal.ShowPrevious();
            }
        }
        #endregion

        #region Customização listview

        public void Customize(View view, Ldx_DbDataTable dataTable, int position) {
            // Only rows of a table named TMVOCNFS, the header table, get handlers; rows of other
            // tables are left unchanged.
            if (dataTable != null) {
                //linha dos cabecalhos
                if (dataTable.TableName == "TMVOCNFS") {
                    view.Clickable = true;
                    // The position is kept as text in the Tag and later read by the click
                    // handlers. Removing the LongClick handler before adding it stops a reused row
                    // view from collecting repeated handlers.
                    view.Tag = position.ToString();
                    view.LongClick -= ltv_cabecalho_LongClick;
                    view.LongClick += ltv_cabecalho_LongClick;
                    Button btn_itens = (Button)view.FindViewById(Resource.Id.btn_itens);
                    btn_itens.Tag = position.ToString();
                    btn_itens.Click += btn_itens_ItemClick;
                }
            }
        }
        #endregion

        #region AsyncTask
        /// <summary>
        /// Runs when an AST_Generica task finishes, with the ID given at launch. Each branch stores
        /// the table before building its list, because the build methods read the fields. The lock
        /// is cleared only after the build, so an exception there leaves further queries blocked.
        /// </summary>
        public void OnPosPostExecuteAsyncTask(int idAsyncTask, Object result) {
            if (idAsyncTask == (int)EN_IdAsyncTask.CABECALHO) {
                _DTCAB = (Ldx_DbDataTable)result;
                if (_DTCAB.IsEmpty) {
                    // An empty result shows an alert whose dismissal calls CancelaAbertura. The
                    // list is still built meanwhile, showing the empty-list label and zero totals,
                    // and the lock is cleared.
                    Ldx_AlertDialog.Alerta("Não existem dados para gerar o relatório!", this, delegate {
                        CancelaAbertura();
                    }, false, ENN_TipoAlerta.NENHUM);
                }
                MontaListaCabecalhos();
                _lockChange = false;
            } else if (idAsyncTask == (int)EN_IdAsyncTask.ITENS) {
                // Item results need no empty check here; MontaListaItens shows the empty label and
                // a count of zero when there are no rows.
                _DTITE = (Ldx_DbDataTable)result;
                MontaListaItens();
                _lockChange = false;
            }
        }
        #endregion
    }
}
