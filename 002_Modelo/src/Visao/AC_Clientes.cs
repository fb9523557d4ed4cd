/*
 * Lists clients, narrows them with the filters chosen on the search screen, and hands a touched
 * client to the client panel. CarregaClientes runs one SQL query built from the _buscaCliente
 * filters and binds the rows to the list. FiltraClientes then filters that same table in memory by
 * the typed text, so a reload always ends with the text filter applied again. OnActivityResult
 * dispatches by request code: it saves the returned filters, reloads after the panel, a
 * registration or an upload, and finishes after a data download. That last case sets a static flag
 * on AC_Home that the home screen reads.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using Modelo;
using System.Landix;
using DORTATIX;

namespace Visao
{
    /// <summary>
    /// Lista de clientes aberta pela Home: busca pelo texto digitado (ou por voz), filtros de
    /// AC_BuscaClientes, painel do cliente (AC_PAC) no toque e o menu de clientes.
    /// Escrita a partir dos chamadores: a Home espera o resultado e lê idfReiniciarAppAposBuscarCarga.
    /// </summary>
    [Activity(Label = "Clientes", WindowSoftInputMode = SoftInput.StateAlwaysHidden | SoftInput.AdjustPan, ScreenOrientation = ScreenOrientation.Portrait, ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize)]
    public class AC_Clientes : ACN_Base
    {
        /// <summary>
        /// Request codes passed to StartActivityForResult. OnActivityResult casts the returned int
        /// back to this enum, so each value must stay unique.
        /// </summary>
        private enum EN_RequestCode
        {
            BUSCA = 0,
            PAC = 1,
            BUSCA_POR_VOZ = 2,
            CARGA = 3,
            CADASTRO = 4,
            DESCARGA = 5
        };

        // Clientes ativos: só os excluídos ficam fora; os incluídos no aparelho (IDIAE 'I') são listados (os em prospecção ficam em TMVOPROSPEC).
        private const string SELECT_CLIENTES = "SELECT CDCL, DSRAZ, DSFAN, DSCGCP, DSCIDP, DSUFP, CDCIDP, CDROT, VLLAT, VLLONG FROM TMVOCLI WHERE IDIAE <> 'E' ORDER BY DSRAZ";

        private ListView ltv_clientes;
        private EditText edt_busca;
        private TextView txv_listaVazia;
        /// <summary>
        /// Rows from the last CarregaClientes run. FiltraClientes and the item click both work on
        /// this table, so it must be loaded before either of them runs.
        /// </summary>
        private Ldx_DbDataTable _DTCLI;
        /// <summary>
        /// Current search filters. They start as a name search with an empty week and day, are sent
        /// to AC_BuscaClientes by AbreBusca, and are replaced when that screen returns OK.
        /// </summary>
        private ST_BuscaCliente _buscaCliente = new ST_BuscaCliente() { TipoBusca = EN_TipoBuscaCliente.RAZAO, IdfSemana = "", IdfDiaSemana = "" };

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.LA_AC_Clientes);
            ltv_clientes = GetListView(Resource.Id.ac_clientes_ltv_clientes);
            edt_busca = GetEditText(Resource.Id.ac_clientes_edt_busca);
            txv_listaVazia = GetTextView(Resource.Id.ac_clientes_txt_listaVazia);

            // The filter button opens the search screen, and the voice button starts speech
            // recognition. Its result comes back as BUSCA_POR_VOZ.
            GetImageButton(Resource.Id.ac_clientes_ibt_filtros).Click += delegate { AbreBusca(); };
            GetImageButton(Resource.Id.ac_clientes_ibt_voz).Click += delegate { AbreBuscaPorVoz((int)EN_RequestCode.BUSCA_POR_VOZ); };
            // Every edit re-filters the loaded table in memory. It does not run a new query.
            edt_busca.AfterTextChanged += delegate { FiltraClientes(); };
            ltv_clientes.ItemClick += ltv_clientes_ItemClick;

            MDN_GlobalVars.GravaLogModulo(EN_Modulos.CLIENTES, ENN_AcaoDireito.VISUALIZAR, "");

            // The first load runs with the default filters, so every non-deleted client appears,
            // ordered by company name.
            CarregaClientes();
        }

        protected override void OnResume()
        {
            base.OnResume();

            AtualizaStatusMensagensNaoLidas(EN_Modulos.CLIENTES, null);
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            MenuInflater.Inflate(Resource.Menu.MN_AC_Clientes, menu);

            // Cada opção aparece conforme os direitos do perfil e os parâmetros, como nas telas que a abrem
            menu.FindItem(Resource.Id.mn_ac_cliente_opt_addCliente).SetVisible(new MDN_Direitos(MDN_GlobalVars.Usuario.Perfil, new MDN_Modulo(EN_Modulos.CADASTRO_CLIENTE)).New);
            menu.FindItem(Resource.Id.mn_ac_cliente_opt_ClienteProspeccao).SetVisible(MDN_Direitos.PossuiDireitoModulo(EN_Modulos.CLIENTE_PROSPECCAO));
            menu.FindItem(Resource.Id.mn_ac_cliente_opt_muralInfo).SetVisible(MDN_Direitos.PossuiDireitoModulo(EN_Modulos.MURAL_DE_INFORMACOES));
            menu.FindItem(Resource.Id.mn_ac_cliente_opt_relatorios).SetVisible(MDN_Direitos.PossuiDireitoModulo(EN_Modulos.CONSULTAR_RELATORIOS));
            menu.FindItem(Resource.Id.mn_ac_cliente_opt_descarregar).SetVisible(MDN_Direitos.PossuiDireitoModulo(EN_Modulos.DESCARREGAR));
            menu.FindItem(Resource.Id.mn_ac_cliente_opt_atualizarRetornos).SetVisible(MDN_Direitos.PossuiDireitoModulo(EN_Modulos.ATUALIZAR_RETORNOS));
            menu.FindItem(Resource.Id.mn_ac_cliente_opt_localizarClientes).SetVisible(MDN_Direitos.PossuiDireitoModulo(EN_Modulos.LOCALIZAR_CLIENTES));
            menu.FindItem(Resource.Id.mn_ac_cliente_opt_moduloMensagens).SetVisible(MDN_GlobalVars.IdfModuloMensagem);
            menu.FindItem(Resource.Id.mn_ac_cliente_opt_atualizarImagens).SetVisible(MDN_Direitos.PossuiDireitoModulo(EN_Modulos.ATUALIZAR_IMAGENS));
            menu.FindItem(Resource.Id.mn_ac_cliente_opt_atualizarPrecos).SetVisible(MDN_Direitos.PossuiDireitoModulo(EN_Modulos.ATUALIZAR_PRECOS));
            menu.FindItem(Resource.Id.mn_ac_cliente_opt_atualizarProdutos).SetVisible(MDN_Direitos.PossuiDireitoModulo(EN_Modulos.ATUALIZAR_PRODUTOS));
            menu.FindItem(Resource.Id.mn_ac_cliente_opt_atualizarSitFinCliente).SetVisible(MDN_Direitos.PossuiDireitoModulo(EN_Modulos.ATUALIZAR_SIT_FIN_CLIENTE));
            menu.FindItem(Resource.Id.mn_ac_cliente_opt_pedidosMinimizados).SetVisible(MDN_GlobalVars.ParametrosGlobais.IdfMantemPedidoMinimizado);
            return true;
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                // New-client registration gets code "-1" and the INCLUIR action. The CADASTRO
                // result then reloads the list so the new client appears.
                case Resource.Id.mn_ac_cliente_opt_addCliente:
                    Intent cadastro = new Intent(this, typeof(AC_CadastroCliente));
                    cadastro.PutExtra(AC_CadastroCliente.INTENT_E_COD_CLIENTE, "-1");
                    cadastro.PutExtra(AC_CadastroCliente.INTENT_E_IDF_ACAO, (int)ENN_AcaoDireito.INCLUIR);
                    StartActivityForResult(cadastro, (int)EN_RequestCode.CADASTRO);
                    break;
                case Resource.Id.mn_ac_cliente_opt_muralInfo: new DIN_MuralInformacoes(this).Show(); break;
                case Resource.Id.mn_ac_cliente_opt_descarregar: IniciaDescarregar(); break;
                case Resource.Id.mn_ac_cliente_opt_atualizarImagens: AbreCarga(EN_Modulos.ATUALIZAR_IMAGENS); break;
                case Resource.Id.mn_ac_cliente_opt_atualizarPrecos: AbreCarga(EN_Modulos.ATUALIZAR_PRECOS); break;
                case Resource.Id.mn_ac_cliente_opt_atualizarSitFinCliente: AbreCarga(EN_Modulos.ATUALIZAR_SIT_FIN_CLIENTE); break;
                case Resource.Id.mn_ac_cliente_opt_relatorios: StartActivity(typeof(AC_Relatorios)); break;
                case Resource.Id.mn_ac_cliente_opt_ClienteProspeccao: StartActivity(typeof(AC_ListaClienteProspeccao)); break;
                case Resource.Id.mn_ac_cliente_opt_atualizarRetornos: StartActivity(typeof(ACN_AtualizarRetornos)); break;
                case Resource.Id.mn_ac_cliente_opt_pedidosMinimizados: StartActivity(typeof(AC_PedidosMinimizados)); break;
                case Resource.Id.mn_ac_cliente_opt_sobre: StartActivity(typeof(ACN_Sobre)); break;
                case Resource.Id.mn_ac_cliente_opt_moduloMensagens: AbreModuloMensagens(EN_Modulos.CLIENTES, null); break;
                case Resource.Id.mn_ac_cliente_opt_legendaCores:
                    Intent legenda = new Intent(this, typeof(AC_LegendaCores));
                    legenda.PutExtra(AC_LegendaCores.INTENT_E_IDF_LEGENDA, (int)EN_TipoAplicacaoCores.LISTA_CLIENTES_MD1);
                    StartActivity(legenda);
                    break;
                case Resource.Id.mn_ac_cliente_opt_localizarClientes:
                    Intent localizar = new Intent(this, typeof(ACN_LocalizarClientes));
                    // Passes the same query text as SELECT_CLIENTES, so the locate screen reads
                    // every non-deleted client and ignores the filters active here.
                    localizar.PutExtra(ACN_LocalizarClientes.INTENT_E_SQLCLIENTES, SELECT_CLIENTES);
                    StartActivity(localizar);
                    break;
                // The update-products option starts a partial data download.
                case Resource.Id.mn_ac_cliente_opt_atualizarProdutos: AbreCarga(EN_Modulos.CARGA_PARCIAL); break;
                // Ids not handled here go to the base class, which decides the return value.
                default: return base.OnOptionsItemSelected(item);
            }
            return true;
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            // Stops on a non-OK result unless the request was an upload, and on missing data
            // unless it was a download or an upload. Example: a cancelled download (Canceled,
            // request 3) stops here. A download with OK and null data goes on. An upload with any
            // result and null data goes on, so the list is always reloaded after an upload.
            if ((resultCode != Result.Ok && requestCode != (int)EN_RequestCode.DESCARGA) || (data == null && requestCode != (int)EN_RequestCode.CARGA && requestCode != (int)EN_RequestCode.DESCARGA))
            {
                return;
            }

            switch ((EN_RequestCode)requestCode)
            {
                case EN_RequestCode.BUSCA:
                    // Copies each filter back from the search screen. A missing string extra
                    // becomes null, which ValorFiltro treats as no filter.
                    _buscaCliente.CodEquipe = data.GetStringExtra(AC_BuscaClientes.INTENT_ES_COD_VENDEDOR);
                    _buscaCliente.IdfCidade = data.GetStringExtra(AC_BuscaClientes.INTENT_ES_COD_CIDADE);
                    _buscaCliente.IdfUF = data.GetStringExtra(AC_BuscaClientes.INTENT_ES_UF);
                    _buscaCliente.IdfSemana = data.GetStringExtra(AC_BuscaClientes.INTENT_ES_SEMANA);
                    _buscaCliente.IdfDiaSemana = data.GetStringExtra(AC_BuscaClientes.INTENT_ES_DIA);
                    // A missing search type reads as 0, the int value of whichever
                    // EN_TipoBuscaCliente member is 0.
                    _buscaCliente.TipoBusca = (EN_TipoBuscaCliente)data.GetIntExtra(AC_BuscaClientes.INTENT_ES_TIPO_BUSCA, 0);
                    _buscaCliente.IdfCompleta = data.GetBooleanExtra(AC_BuscaClientes.INTENT_ES_IDF_COMPLETA, false);
                    _buscaCliente.CampoTemp = data.GetStringExtra(AC_BuscaClientes.INTENT_ES_CAMPO_TEMP);
                    _buscaCliente.Roteiro = data.GetStringExtra(AC_BuscaClientes.INTENT_ES_ROTEIRO);
                    CarregaClientes();
                    break;
                case EN_RequestCode.BUSCA_POR_VOZ:
                    // Only the first recognition result is used. Writing it into the search field
                    // fires AfterTextChanged, which runs FiltraClientes.
                    var resultados = data.GetStringArrayListExtra(Android.Speech.RecognizerIntent.ExtraResults);
                    if (resultados != null && resultados.Count > 0)
                        edt_busca.Text = resultados[0];
                    break;
                case EN_RequestCode.PAC:
                    // O painel pede nova leitura da lista quando alterou o cliente.
                    if (data.GetBooleanExtra(AC_PAC.INTENT_S_IDF_LISTA, false))
                        CarregaClientes();
                    break;
                case EN_RequestCode.CADASTRO:
                    // O cliente incluído entra na lista.
                    CarregaClientes();
                    break;
                case EN_RequestCode.DESCARGA:
                    // Depois do envio a lista é lida de novo (os clientes incluídos no aparelho saem com a descarga) e,
                    // com sucesso, a busca de carga segue o parâmetro, como na Home.
                    CarregaClientes();
                    // Example: after a successful upload with the parameter set to "1", a full
                    // download opens. With "2", a partial download opens. Any other value, or a
                    // failed upload, only reloads the list.
                    if (resultCode == Result.Ok && MDN_GlobalVars.ParametrosGlobais.IdfBuscaCargaAposDescarga == "1")
                        AbreCarga(EN_Modulos.CARGA_COMPLETA);
                    else if (resultCode == Result.Ok && MDN_GlobalVars.ParametrosGlobais.IdfBuscaCargaAposDescarga == "2")
                        AbreCarga(EN_Modulos.CARGA_PARCIAL);
                    break;
                case EN_RequestCode.CARGA:
                    // A Home reinicia o aplicativo ao receber o resultado quando houve busca de carga.
                    AC_Home.idfReiniciarAppAposBuscarCarga = true;
                    Finish();
                    break;
            }
        }

        /// <summary>
        /// Sends the current filters so the search screen opens with them already selected. The
        /// BUSCA result brings them back.
        /// </summary>
        private void AbreBusca()
        {
            Intent intent = new Intent(this, typeof(AC_BuscaClientes));
            intent.PutExtra(AC_BuscaClientes.INTENT_ES_COD_VENDEDOR, _buscaCliente.CodEquipe);
            intent.PutExtra(AC_BuscaClientes.INTENT_ES_COD_CIDADE, _buscaCliente.IdfCidade);
            intent.PutExtra(AC_BuscaClientes.INTENT_ES_UF, _buscaCliente.IdfUF);
            intent.PutExtra(AC_BuscaClientes.INTENT_ES_SEMANA, _buscaCliente.IdfSemana);
            intent.PutExtra(AC_BuscaClientes.INTENT_ES_DIA, _buscaCliente.IdfDiaSemana);
            intent.PutExtra(AC_BuscaClientes.INTENT_ES_TIPO_BUSCA, (int)_buscaCliente.TipoBusca);
            intent.PutExtra(AC_BuscaClientes.INTENT_ES_IDF_COMPLETA, _buscaCliente.IdfCompleta);
            intent.PutExtra(AC_BuscaClientes.INTENT_ES_CAMPO_TEMP, _buscaCliente.CampoTemp);
            intent.PutExtra(AC_BuscaClientes.INTENT_ES_ROTEIRO, _buscaCliente.Roteiro);
            StartActivityForResult(intent, (int)EN_RequestCode.BUSCA);
        }

        /// <summary>
        /// Como na Home: o arquivo de descarga pendente vai primeiro; senão, gera a descarga quando há
        /// registros pendentes e ValidaDescarga os aceita.
        /// </summary>
        private void IniciaDescarregar()
        {
            // A pending upload file is offered first and the function returns either way.
            // Declining the confirmation does nothing, and no new upload is generated while that
            // file exists.
            if (Ldx_File.Existe(MDN_Diretorios.DirExportacao + MD_DescargaDiaria.s_NomeArquivoDescargaPendente))
            {
                Ldx_AlertDialog.Confirmar("Existe um arquivo de descarga para ser processado." + "\n\n" + "Deseja enviá-lo agora?", this, (b, d) =>
                {
                    StartActivityForResult(typeof(ACN_Descarregar), (int)EN_RequestCode.DESCARGA);
                }, null, false);
                return;
            }

            // ValidaDescarga fills this by ref with the text shown when it rejects the upload.
            string sMensagem = "";
            if (!MD_DescargaDiaria.VerificaRegistrosPendentes())
                Ldx_AlertDialog.Alerta("Não existem novas informações para geração de descarga!", this, null, true, ENN_TipoAlerta.NENHUM);
            else if (!MD_DescargaDiaria.ValidaDescarga(ref sMensagem))
                Ldx_AlertDialog.Alerta(sMensagem, this, null, true, ENN_TipoAlerta.NENHUM);
            else
                StartActivityForResult(typeof(ACN_Descarregar), (int)EN_RequestCode.DESCARGA);
        }

        private void AbreCarga(EN_Modulos modulo)
        {
            // Downloads are blocked while there are records not yet uploaded. Both this menu and
            // the post-upload path go through this check.
            if (MD_DescargaDiaria.VerificaRegistrosPendentes())
            {
                Ldx_AlertDialog.Alerta("Existe(m) registro(s) pendente(s) para ser(em) descarregado(s)!" + "\n\n" + "Busca de carga não permitida.", this, null, true, ENN_TipoAlerta.NENHUM);
                return;
            }

            Intent intent = new Intent(this, typeof(ACN_Carga));
            intent.PutExtra(ACN_Carga.INTENT_E_MODULO, (int)modulo);
            // The delegate (preposto) team is used when it is set. Otherwise the user's own team
            // is sent.
            intent.PutExtra(ACN_Carga.INTENT_E_COD_EQUIPE, (!MDN_GlobalVars.Usuario.EquipePreposto.IsEmpty) ? MDN_GlobalVars.Usuario.EquipePreposto.Codigo : MDN_GlobalVars.Usuario.Equipe.Codigo);
            intent.PutExtra(ACN_Carga.INTENT_E_IDF_DELETA, true);
            // Any download that returns OK ends in the CARGA branch, which finishes this screen.
            StartActivityForResult(intent, (int)EN_RequestCode.CARGA);
        }

        /// <summary>
        /// Lê os clientes pelos filtros de AC_BuscaClientes: equipe (TMVOVDCL), dia e semana de visita
        /// (TMVOVIS, fora na busca completa; semana '0' vale para todas), não compradores (sem pedido
        /// fechado, como MD_ClientesNaoCompraram), cidade, UF e roteiro; na sequência de visita, pela
        /// sequência do dia (SEQDIA).
        /// </summary>
        private void CarregaClientes()
        {
            // ValorFiltro maps null and "-1" to "". Each SQL condition below is written as (:pN =
            // '' OR ...), so an empty value turns that condition off.
            string equipe = ValorFiltro(_buscaCliente.CodEquipe);
            // A complete search ignores the visit day.
            string dia = _buscaCliente.IdfCompleta ? "" : ValorFiltro(_buscaCliente.IdfDiaSemana);
            // A complete search, or week "0", ignores the week filter.
            string semana = _buscaCliente.IdfCompleta || _buscaCliente.IdfSemana == "0" ? "" : ValorFiltro(_buscaCliente.IdfSemana);
            // Shared visit-table fragment. p0 is the team, p1 the day, p2 the week. A visit whose
            // week is '0' matches any chosen week. Example: with week "2", visits in weeks '0' and
            // '2' count.
            string visitas = " FROM TMVOVIS VIS WHERE VIS.CDCL = CLI.CDCL AND VIS.CDEQP = :p0 AND (:p1 = '' OR VIS.IDDIA = :p1) AND (:p2 = '' OR VIS.SEMANA IN ('0', :p2))";

            // SEQDIA is the lowest visit sequence among this client's matching visits. It is null
            // when no visit matches, and it is used only for ordering.
            string sql = "SELECT CLI.CDCL AS CDCL, CLI.DSRAZ AS DSRAZ, CLI.DSFAN AS DSFAN, CLI.DSCGCP AS DSCGCP, CLI.DSCIDP AS DSCIDP, CLI.DSUFP AS DSUFP, " +
                         "       CLI.CDCIDP AS CDCIDP, CLI.CDROT AS CDROT, CLI.VLLAT AS VLLAT, CLI.VLLONG AS VLLONG, (SELECT MIN(VIS.SEQDIA)" + visitas + ") AS SEQDIA " +
                         "  FROM TMVOCLI CLI " +
                         " WHERE CLI.IDIAE <> 'E' " +
                         "   AND (:p3 = '' OR CLI.CDCL IN (SELECT CDCL FROM TMVOVDCL WHERE CDEQP = :p3)) " +
                         "   AND ((:p1 = '' AND :p2 = '') OR EXISTS (SELECT 1" + visitas + ")) " +
                         "   AND (:p4 = '' OR CLI.CDCIDP = :p4) AND (:p5 = '' OR CLI.DSUFP = :p5) AND (:p6 = '' OR CLI.CDROT = :p6) ";
            // The not-buying search removes clients that have an order with IDSTS '1' and IDORCA
            // '0'.
            if (_buscaCliente.TipoBusca == EN_TipoBuscaCliente.NAO_COMPRA)
                sql += " AND CLI.CDCL NOT IN (SELECT CDCL FROM TMVSCAB WHERE IDSTS = '1' AND IDORCA = '0') ";
            // The sequence search orders by SEQDIA first and then by name. All other types order
            // by name only.
            sql += _buscaCliente.TipoBusca == EN_TipoBuscaCliente.SEQUENCIA ? " ORDER BY SEQDIA, CLI.DSRAZ" : " ORDER BY CLI.DSRAZ";

            // p0 falls back to the user's team so the visit subqueries always have a team, while
            // p3 stays empty. Example: team "-1" gives equipe "", so visits are checked against
            // the user's team and the TMVOVDCL filter is off.
            _DTCLI = MD_Cliente.SelecionaSql(sql, equipe != "" ? equipe : MDN_GlobalVars.Usuario.Equipe.Codigo, dia, semana, equipe,
                                             ValorFiltro(_buscaCliente.IdfCidade), ValorFiltro(_buscaCliente.IdfUF), ValorFiltro(_buscaCliente.Roteiro));

            // A new adapter is bound on each reload. Fantasy name, city and state show "" when
            // empty.
            Ldx_ListAdapter adapter = new Ldx_ListAdapter(this, Resource.Layout.LA_ltv_Clientes, _DTCLI);
            adapter.AddCampoLista("DSRAZ", Resource.Id.ltv_clientes_txv_descricao);
            adapter.AddCampoLista("CDCL", Resource.Id.ltv_clientes_txv_info1);
            adapter.AddCampoLista("DSFAN", Resource.Id.ltv_clientes_txv_info2, "");
            adapter.AddCampoLista("DSCIDP", Resource.Id.ltv_clientes_txv_info3, "");
            adapter.AddCampoLista("DSUFP", Resource.Id.ltv_clientes_txv_info4, "");
            ltv_clientes.Adapter = adapter;

            // Applies the typed text again to the freshly loaded table, so the search text
            // survives a reload.
            FiltraClientes();
        }

        // Valor de um filtro de AC_BuscaClientes: nulo e "-1" (todos) valem como vazio
        private static string ValorFiltro(string valor)
        {
            return valor == null || valor == "-1" ? "" : valor;
        }

        /// <summary>
        /// Filtra a tabela carregada pelo texto, na coluna do tipo de busca.
        /// </summary>
        private void FiltraClientes()
        {
            // Single quotes are doubled so the typed text stays inside the SQL literal below. A
            // null Text counts as empty.
            string texto = (edt_busca.Text ?? "").Replace("'", "''");
            string condicao = "1 = 1";

            // Empty text leaves "1 = 1", which keeps every loaded row.
            if (texto != "")
            {
                switch (_buscaCliente.TipoBusca)
                {
                    // Code and CNPJ match as a prefix, while fantasy name and company name match
                    // anywhere. Example: "ab" with CODIGO gives "1 = 1 AND CDCL LIKE 'ab%'". Any
                    // type not listed searches the company name.
                    case EN_TipoBuscaCliente.CODIGO: condicao += " AND CDCL LIKE '" + texto + "%'"; break;
                    case EN_TipoBuscaCliente.FANTASIA: condicao += " AND DSFAN LIKE '%" + texto + "%'"; break;
                    case EN_TipoBuscaCliente.CNPJ: condicao += " AND DSCGCP LIKE '" + texto + "%'"; break;
                    default: condicao += " AND DSRAZ LIKE '%" + texto + "%'"; break;
                }
            }

            // Filters the table in place. The adapter wraps the same table, so it only needs the
            // change notice.
            _DTCLI.Filter(condicao);
            ((BaseAdapter)ltv_clientes.Adapter).NotifyDataSetChanged();
            // The empty-list message depends on the filtered count, not on the loaded count.
            ExibeOcultaListaVazia(ltv_clientes, txv_listaVazia, _DTCLI.RecordCount == 0);
        }

        private void ltv_clientes_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            // Moves the table cursor to the touched row so FieldByName reads that client's code
            // and route.
            _DTCLI.Position = e.Position;

            Intent intent = new Intent(this, typeof(AC_PAC));
            intent.PutExtra(AC_PAC.INTENT_ES_COD_CLIENTE, _DTCLI.FieldByName("CDCL").AsString);
            intent.PutExtra(AC_PAC.INTENT_E_COD_ROTEIRO, _DTCLI.FieldByName("CDROT").AsString);
            // The panel returns its INTENT_S_IDF_LISTA flag through the PAC result.
            StartActivityForResult(intent, (int)EN_RequestCode.PAC);
        }
    }
}
