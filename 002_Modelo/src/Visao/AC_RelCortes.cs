/*
 * Shows a two-page report in a ViewFlipper: the header rows for one seller and date range taken
 * from the Intent extras, and the item rows of one chosen header. Each load runs on an
 * AST_Generica background task, and its result comes back to OnPosPostExecuteAsyncTask, where the
 * EN_IdAsyncTask value passed as ID tells the two tables apart. The header table _DTCAB is shared:
 * its Position is moved to the tapped row before that row's fields are read, both for the details
 * dialog and for the CDNF key that selects the items. _lockChange is set before each load starts
 * and cleared when its result arrives, so taps during a pending load are ignored.
 */
using System;
using System.Landix;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;

using Modelo;
using DORTATIX;

namespace Visao
{
    [Activity(ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.KeyboardHidden, Label = "Relatório de Cortes", WindowSoftInputMode = SoftInput.AdjustPan | SoftInput.StateHidden, ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class AC_RelCortes : ACN_Base
    {
        /// <summary>
        /// Extra keys read in SelecionaListaCabecalhos: the seller code, and two date strings whose
        /// characters 0–1, 3–4 and 6–9 hold day, month and year.
        /// </summary>
        public const string INTENT_E_COD_VENDEDOR = "com.landix.flex.AC_RelCortes.INTENT_E_COD_VENDEDOR";
        public const string INTENT_E_DATA_INICIAL = "com.landix.flex.AC_RelCortes.INTENT_E_DATA_INICIAL";
        public const string INTENT_E_DATA_FINAL = "com.landix.flex.AC_RelCortes.INTENT_E_DATA_FINAL";

        /// <summary>
        /// Passed as the task ID and compared in OnPosPostExecuteAsyncTask to decide which table
        /// the result fills.
        /// </summary>
        private enum EN_IdAsyncTask
        {
            CABECALHO, ITENS
        }

        private ListView ltv_cabecalhos;
        private ListView ltv_itens;
        private TextView txv_listaVaziaCab;
        private TextView txv_listaVaziaIte;
        private ViewFlipper vfl_principal;
        
        /// <summary>
        /// Header rows, replaced by each header task result and disposed in OnDestroy; its Position
        /// is the row the last tap or long click pointed at.
        /// </summary>
        private Ldx_DbDataTable _DTCAB;
        /// <summary>
        /// Item rows of the header chosen last, replaced on every item load.
        /// </summary>
        private Ldx_DbDataTable _DTITE;

        /// <summary>
        /// Set while a background load is pending; SelecionaListaCabecalhos and SelecionaListaItens
        /// return at once while it is true.
        /// </summary>
        private bool _lockChange = false;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            IniciaActivity(bundle);
        }

        protected override void OnDestroy()
        {
            // Both tables stay null until their first task result arrives, so the activity may be
            // destroyed before either exists.
            if (_DTCAB != null)
                _DTCAB.Dispose();

            if (_DTITE != null)
                _DTITE.Dispose();

            base.OnDestroy();
        }

        protected override void OnResume()
        {
            base.OnResume();

            AtualizaStatusMensagensNaoLidas(EN_Modulos.REL_CORTES);
        }

        #region Métodos dos Controles

        void btn_itens_ItemClick(object sender, EventArgs e)
        {
            // Customize stores the row position as a string in the Tag, so it is parsed back to
            // pick the header row.
            SelecionaListaItens(int.Parse((sender as View).Tag.ToString()));
        }

        void ltv_cabecalho_LongClick(object sender, EventArgs args)
        {
            // Uses the same Tag position as the item button, but opens the header details dialog
            // instead.
            AbreInfosCabecalho(int.Parse((sender as View).Tag.ToString()));
        }

        #endregion

        private void IniciaActivity(Bundle bundle)
        {
            // The views must be loaded first, because the title, the flipper and the lists are all
            // looked up from the layout set here.
            CarregaComponentesVisuais();

            GetTextView(Resource.Id.txv_titulo).Text = "Relatório de Cortes";

            MDN_GlobalVars.GravaLogModulo(EN_Modulos.REL_CORTES, ENN_AcaoDireito.EXECUTAR, "");

            SelecionaListaCabecalhos();
        }

        private void CarregaComponentesVisuais()
        {
            SetContentView(Resource.Layout.AC_RelCortes);

            GetFrameLayout(Resource.Id.fly_alertaNaoLidos).Visibility= ViewStates.Visible;
            GetImageButton(Resource.Id.btn_alertaNaoLidos).Click +=
                delegate
                {
                    AbreModuloMensagens(EN_Modulos.REL_CORTES);
                };

            ltv_cabecalhos = FindViewById(Resource.Id.ltv_CabVoc) as ListView;
            ltv_itens = FindViewById(Resource.Id.ltv_ItensVoc) as ListView;
            txv_listaVaziaCab = GetTextView(Resource.Id.txv_listaVaziaCabVoc);
            txv_listaVaziaIte = GetTextView(Resource.Id.txv_listaVaziaIteVoc);
            vfl_principal = FindViewById(Resource.Id.vfl_principalVoc) as ViewFlipper;

            GetImageButton(Resource.Id.btn_volta).Click +=
                delegate
                {
                    // On the header page, back closes the activity; on the item page, it only
                    // returns to the headers.
                    if (vfl_principal.DisplayedChild == 0)
                        Finish();
                    else
                        VoltaFilpperCabecalhos();
                };

            AddDisposable(txv_listaVaziaCab);
            AddDisposable(txv_listaVaziaIte);
            AddDisposable(ltv_cabecalhos);
            AddDisposable(ltv_itens);
            AddDisposable(vfl_principal);
        }

        private void SelecionaListaCabecalhos()
        {
            if (_lockChange)
                return;

            string cdVendedor = Intent.GetStringExtra(INTENT_E_COD_VENDEDOR);
            string auxData = Intent.GetStringExtra(INTENT_E_DATA_INICIAL);
            // Takes day from characters 0–1, month from 3–4 and year from 6–9, skipping whatever
            // sits at 2 and 5; a shorter string or non-digit parts throw, as does an impossible
            // day or month in the DateTime constructor.
            DateTime dataInicial = new DateTime(Int32.Parse(auxData.Substring(6, 4)), Int32.Parse(auxData.Substring(3, 2)), Int32.Parse(auxData.Substring(0, 2)));

            auxData = Intent.GetStringExtra(INTENT_E_DATA_FINAL);
            DateTime dataFinal = new DateTime(Int32.Parse(auxData.Substring(6, 4)), Int32.Parse(auxData.Substring(3, 2)), Int32.Parse(auxData.Substring(0, 2)));

            // The lock is set only after both dates parse, so a parse exception leaves it clear.
            _lockChange = true;
            new AST_Generica
            {
                OnPosPostExecute = OnPosPostExecuteAsyncTask,
                MetodoExecucao = SelecionaCabecalhos,
                Context = this,
                ExibeProgressDialog = true,
                ID = (int)EN_IdAsyncTask.CABECALHO
            }.Execute(cdVendedor, dataInicial, dataFinal);
        }

        /// <summary>
        /// Runs in the background task; param holds the Execute arguments in order: seller code,
        /// start date, end date.
        /// </summary>
        private object SelecionaCabecalhos(object[] param)
        {
            return MDN_GlobalVars.Usuario.Equipe.SelecionaNotasCorte((param[0].ToString()),
                (DateTime)param[1], (DateTime)param[2]);
        }

        private void MontaListaCabecalhos()
        {
            // A new adapter is set even when there are no rows, so any list shown earlier is
            // replaced.
            ltv_cabecalhos.Adapter = new Ldx_ListAdapter(this, Resource.Layout.COM_GridCabecalhoVoc, _DTCAB);

            // Field bindings and Customize are only added when rows exist; otherwise only the
            // empty-list label is shown.
            if (_DTCAB.RecordCount > 0)
            {
                (ltv_cabecalhos.Adapter as Ldx_ListAdapter).Customize = Customize;
                txv_listaVaziaCab.Visibility = ViewStates.Gone;
                ltv_cabecalhos.Visibility = ViewStates.Visible;

                (ltv_cabecalhos.Adapter as Ldx_ListAdapter).AddCampoLista("DSRAZ", Resource.Id.txv_razaoConsultaVoc, false);
                (ltv_cabecalhos.Adapter as Ldx_ListAdapter).AddCampoLista("NRNF", Resource.Id.txv_docConsultaVoc, false);
                (ltv_cabecalhos.Adapter as Ldx_ListAdapter).AddCampoLista("DATA", Resource.Id.txv_dataConsultaVoc, "", Ldx_ListAdapterField.ENB_Format.DATE, 0, false);
                (ltv_cabecalhos.Adapter as Ldx_ListAdapter).AddCampoLista("VLNF", Resource.Id.txv_valorConsultaVoc, "0", Ldx_ListAdapterField.ENB_Format.CURRENCY, MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais, false);
                (ltv_cabecalhos.Adapter as Ldx_ListAdapter).AddCampoLista("VLUNIT", Resource.Id.txv_valorCorteVoc, "0", Ldx_ListAdapterField.ENB_Format.CURRENCY, MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais, false);
            }
            else
            {
                txv_listaVaziaCab.Visibility = ViewStates.Visible;
                ltv_cabecalhos.Visibility = ViewStates.Gone;
            }

            // Puts the flipper back on the header page after a header load; does nothing when it
            // is already there.
            VoltaFilpperCabecalhos();
        }

        private void AbreInfosCabecalho(int position)
        {
            // Moves the shared cursor, so every FieldByName read below refers to the long-clicked
            // row.
            _DTCAB.Position = position;

            Ldx_AlertDialog Alerta = new Ldx_AlertDialog(this);
            Alerta.PreparaLayoutPropriedadeValor(
                "Pedido: "+ _DTCAB.FieldByName("CDPED").AsString,
                0, null);
            Alerta.AddPropriedadeValor("Número da Nota", _DTCAB.FieldByName("NRNF").AsString);
            Alerta.AddPropriedadeValor("Série", _DTCAB.FieldByName("NRSRIE").AsString);
            Alerta.AddPropriedadeValor("Cliente", _DTCAB.FieldByName("DSRAZ").AsString);
            Alerta.AddPropriedadeValor("Data do Pedido", _DTCAB.FieldByName("DATA").AsDateTime.ToString("dd/MM/yyyy"));
            Alerta.AddPropriedadeValor("Valor da Nota", MDN_GlobalVars.SubstituiVazio(
                new Ldx_Object(_DTCAB.FieldByName("VLNF").AsDecimal).DecimalFormatCurrency(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString, "-"));
            Alerta.AddPropriedadeValor("Valor do Corte", MDN_GlobalVars.SubstituiVazio(
                new Ldx_Object(_DTCAB.FieldByName("VLUNIT").AsDecimal).DecimalFormatCurrency(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString, "-"));
            Alerta.Show();
        }

        private void SelecionaListaItens(int position)
        {
            if (_lockChange)
                return;

            // Position must be set before Execute, because the CDNF passed to the task is read
            // from the current row.
            _DTCAB.Position = position;

            _lockChange = true;
            new AST_Generica
            {
                OnPosPostExecute = OnPosPostExecuteAsyncTask,
                MetodoExecucao = SelecionaItens,
                Context = this,
                ExibeProgressDialog = true,
                ID = (int)EN_IdAsyncTask.ITENS
            }.Execute(_DTCAB.FieldByName("CDNF").AsString);
        }

        private object SelecionaItens(object[] param)
        {
            return MDN_GlobalVars.Usuario.Equipe.SelecionaItensCorte((param[0].ToString()));
        }

        private void MontaListaItens()
        {
            // As with the headers, the adapter is always replaced, and bindings are added only
            // when items exist.
            ltv_itens.Adapter = new Ldx_ListAdapter(this, Resource.Layout.COM_GridItensVoc, _DTITE);

            if (_DTITE.RecordCount > 0)
            {
                (ltv_itens.Adapter as Ldx_ListAdapter).Customize = Customize;
                txv_listaVaziaIte.Visibility = ViewStates.Gone;
                ltv_itens.Visibility = ViewStates.Visible;

                (ltv_itens.Adapter as Ldx_ListAdapter).AddCampoLista("DSITEM", Resource.Id.txv_descProdutoVoc, false);
                (ltv_itens.Adapter as Ldx_ListAdapter).AddCampoLista("DSDRV", Resource.Id.txv_descDerivacaoItePrc, false);
                (ltv_itens.Adapter as Ldx_ListAdapter).AddCampoLista("QTPED", Resource.Id.txv_qtPedido, false);
                (ltv_itens.Adapter as Ldx_ListAdapter).AddCampoLista("QTCORTE", Resource.Id.txv_qtDevido, false);
            }
            else
            {
                txv_listaVaziaIte.Visibility = ViewStates.Visible;
                ltv_itens.Visibility = ViewStates.Gone;
            }

            // Item loads start from the header page (child 0), so this normally slides in the item
            // page with the left animations.
            AlteraExibicaoFlipperFaturar();
        }

        /// <summary>
        /// Toggles between the two flipper pages. Child 0 is the header list and any other child is
        /// the item list.
        /// </summary>
        private void AlteraExibicaoFlipperFaturar()
        {
            if (vfl_principal.DisplayedChild == 0)
            {
                vfl_principal.SetOutAnimation(this, Resource.Animation.left_out);
                vfl_principal.SetInAnimation(this, Resource.Animation.left_in);
                vfl_principal.ShowNext();
            }
            else
            {
                VoltaFilpperCabecalhos();
            }
        }

        private void VoltaFilpperCabecalhos()
        {
            // The guard stops ShowPrevious on page 0, where ViewFlipper would wrap around to the
            // last child.
            if (vfl_principal.DisplayedChild != 0)
            {
                vfl_principal.SetOutAnimation(this, Resource.Animation.right_out);
                vfl_principal.SetInAnimation(this, Resource.Animation.right_in);
                vfl_principal.ShowPrevious();
            }
        }

        public void Customize(View view, Ldx_DbDataTable dataTable, int position)
        {
            if (dataTable != null)
            {
                // Both list adapters share this callback; a table named "TMVOCNFS" marks header
                // rows, and any other table is treated as item rows.
                if (dataTable.TableName == "TMVOCNFS")
                {
                    view.Clickable = true;
                    // The position string stored here is what the long-click handler parses to
                    // find the row.
                    view.Tag = position.ToString();
                    // Handlers are removed and added again each time a row view is customized, so a
                    // reused row view carries only one handler.
                    view.LongClick -= new EventHandler<View.LongClickEventArgs>(ltv_cabecalho_LongClick);
                    view.LongClick += new EventHandler<View.LongClickEventArgs>(ltv_cabecalho_LongClick);

                    // The row layout's btn_itens gets the same position, so tapping it loads that
                    // header's items.
                    Button btn_itens = (Button)view.FindViewById(Resource.Id.btn_itens);
                    btn_itens.Tag = position.ToString();
                    btn_itens.Click -= btn_itens_ItemClick;
                    btn_itens.Click += btn_itens_ItemClick;
                }
                else
                {
                    view.Clickable = true;
                    view.Tag = position.ToString();

                    // With derivations off, the derivation text of each item row is hidden.
                    if (!MDN_GlobalVars.ParametrosGlobais.IdfUtilizaDerivacao)
                        view.FindViewById (Resource.Id.txv_descDerivacaoItePrc).Visibility = ViewStates.Gone;

                    ImageView imv_Produto = view.FindViewById<ImageView>(Resource.Id.imv_Produto);

                    string cdPro = dataTable.FieldByName("CDPROD").AsString;
                    string cdDrv = dataTable.FieldByName("CDDRV").AsString;
                    string dsPro = dataTable.FieldByName("DSITEM").AsString;
                    string cdSku = dataTable.FieldByName("CDSKU").AsString;

                    // Images are shown only when the profile flag is on; one mask for the list and
                    // one for the image panel go to ControlaExibicaoImagemProduto, and the
                    // derivation code is part of both masks only when derivations are in use.
                    if (MDN_GlobalVars.ParametrosPerfil.idfExibeImagensRelatorioCorte)
                    {
                        if (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaDerivacao)
                            ControlaExibicaoImagemProduto(imv_Produto, MD_GlobalVars.ObtemMascaraImagem(cdPro, cdDrv, MD_GlobalVars.EN_TipoMascaraImagem.LISTA, cdSku),
                                MD_GlobalVars.ObtemMascaraImagem(cdPro, cdDrv, MD_GlobalVars.EN_TipoMascaraImagem.PAINEL_IMAGENS, cdSku), dsPro, true);
                        else
                            ControlaExibicaoImagemProduto(imv_Produto, MD_GlobalVars.ObtemMascaraImagem(cdPro, MD_GlobalVars.EN_TipoMascaraImagem.LISTA, cdSku),
                                MD_GlobalVars.ObtemMascaraImagem(cdPro, MD_GlobalVars.EN_TipoMascaraImagem.PAINEL_IMAGENS, cdSku), dsPro, true);
                    }
                    else
                    {
                        imv_Produto.Visibility = ViewStates.Gone;
                    }
                }
            }
        }

        public void OnPosPostExecuteAsyncTask(int idAsyncTask, object result)
        {
            if (idAsyncTask == (int)EN_IdAsyncTask.CABECALHO)
            {
                _DTCAB = (Ldx_DbDataTable)result;
                // On an empty result, the alert's button cancels the activity's opening; the list
                // is still built below, so the empty label sits behind the dialog.
                if (_DTCAB.IsEmpty)
                    Ldx_AlertDialog.Alerta("Não existem dados para gerar o relatório!", this, (object sender, EventArgs e) =>
                        {
                            this.CancelaAbertura();
                        }, false, ENN_TipoAlerta.NENHUM);

                MontaListaCabecalhos();
                // The lock is released only after the list is built, so no item tap can act on a
                // half-set adapter.
                _lockChange = false;
            }
            else if (idAsyncTask == (int)EN_IdAsyncTask.ITENS)
            {
                _DTITE = (Ldx_DbDataTable)result;
                MontaListaItens();
                // Releases the lock so another header's items can be requested.
                _lockChange = false;
            }
        }
    }
}
