/*
 * Shows a searchable list of products with price and stock in one of two modes, chosen by an
 * integer intent extra: seller mode, where a price-table spinner (and, for one profile setting, a
 * seller-tables checkbox) drives the query, or customer mode, where a customer loaded from a
 * string extra supplies the table and payment condition. Search buttons and spinner changes go
 * through IniciaSelecaoProdutos, which runs SelecionaProdutos on an AST_Generica background task
 * and binds the returned table in OnPosPostExecuteAsyncTask. The _lockChange flag makes these
 * entry points return early while setup or another search start is in progress.
 */
using System;
using System.Landix;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using Modelo;
using DORTATIX;

namespace Visao
{
	[Activity(Label = "Consultar Preço/Estoque", ScreenOrientation = ScreenOrientation.SensorPortrait, ConfigurationChanges = ConfigChanges.KeyboardHidden | ConfigChanges.Orientation, WindowSoftInputMode = SoftInput.StateAlwaysVisible | SoftInput.AdjustPan)]
	public class AC_ConsultaPrecoEstoque : ACN_Base
	{
		/// <summary>
		/// Intent key for the customer code string, read only in customer mode.
		/// </summary>
		public const string INTENT_I_COD_COSTUMER = "com.landix.flex.AC_ConsultaPrecoEstoque.INTENT_I_COD_COSTUMER";
		/// <summary>
		/// Intent key for the integer cast to EN_TypeConsultPriceStock; a missing extra reads as 0.
		/// </summary>
		public const string INTENT_I_TYPE_CONSULT = "com.landix.flex.AC_ConsultaPrecoEstoque.INTENT_I_TYPE_CONSULT";

		#region Controles
		private ListView ltv_produtos;
		private TextView txv_listaVazia;
		private EditText edt_busca;
		private COB_Spinner spn_priceTable;
		private CheckBox ckb_sellerTables;
		#endregion

		#region Variaveis
		/// <summary>
		/// Stays null in seller mode, which is how OnResume tells the modes apart.
		/// </summary>
		private MD_Cliente _clienteControle = null;
		private MD_Equipe _teamControl;
		/// <summary>
		/// While true, the spinner handler and IniciaSelecaoProdutos return at once, so selection
		/// events raised while setting up controls don't start a search.
		/// </summary>
		private bool _lockChange = false;
		private EN_TypeConsultPriceStock _idfTypePriceStock = EN_TypeConsultPriceStock.COSTUMER;
		#endregion

		#region Eventos Activity

		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);
			this.IniciaActivity(bundle);
		}

		protected override void OnSaveInstanceState(Bundle outState)
		{
			base.OnSaveInstanceState(outState);
		}

		protected override void OnResume()
		{
			base.OnResume();

			// Unread-message status is tied to a customer code, so seller mode skips it.
			if(_clienteControle != null)
				this.AtualizaStatusMensagensNaoLidas(EN_Modulos.CONSULTAR_PRECO_ESTOQUE, _clienteControle.Codigo);
		}
		#endregion

		#region Eventos Componentes
		private void spn_tabelasPreco_ItemSelected(object sender, Android.Widget.AdapterView.ItemSelectedEventArgs e)
		{
			if (_lockChange)
				return;

			IniciaSelecaoProdutos(EN_TipoSelecaoProduto.TODOS);
		}

		/// <summary>
		/// Toggling the checkbox reloads the spinner rows from LoadPriceTables with the new checked
		/// state.
		/// </summary>
		private void ckb_sellerTables_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
		{
			FillPriceTable();
		}

		#endregion

		#region Metodos
		private void IniciaActivity(Bundle bundle)
		{
			_idfTypePriceStock = (EN_TypeConsultPriceStock) Intent.GetIntExtra(INTENT_I_TYPE_CONSULT, 0);
			// Held until setup finishes so spinner events fired by FillPriceTable are ignored.
			_lockChange = true;

			// Seller mode starts no search here; the list fills only through the spinner handler
			// or the search buttons.
			if(_idfTypePriceStock == EN_TypeConsultPriceStock.SELLER)
			{
				this.CarregaComponentesVisuais();
				this.FillPriceTable();
				_teamControl = MDN_GlobalVars.Usuario.Equipe;

				(GetImageButton(Resource.Id.ibtn_opcaoMensagens)).Click += delegate
				{
					this.AbreModuloMensagens(EN_Modulos.CONSULTAR_PRECO_ESTOQUE, null);
				};

				MDN_GlobalVars.GravaLogModulo(EN_Modulos.CONSULTAR_PRECO_ESTOQUE, ENN_AcaoDireito.VISUALIZAR, "VENDEDOR: " + _teamControl.Codigo);
				_lockChange = false;
			}
			else if(_idfTypePriceStock == EN_TypeConsultPriceStock.COSTUMER)
			{
				// Must be built before CarregaComponentesVisuais, which reads its price table and
				// payment condition.
				_clienteControle = new MD_Cliente(Intent.GetStringExtra(INTENT_I_COD_COSTUMER));

				this.CarregaComponentesVisuais();

				// An empty customer shows an alert whose callback cancels opening, and _lockChange
				// stays true.
				if(_clienteControle.IsEmpty)
				{
					Modelo.Ldx_AlertDialog.Alerta("Não foi possível carregar os dados do cliente!", this, delegate {
						this.CancelaAbertura();
					}, false, ENN_TipoAlerta.NENHUM);
				}
				else
				{
					(GetImageButton(Resource.Id.ibtn_opcaoMensagens)).Click += delegate
					{
						this.AbreModuloMensagens(EN_Modulos.CONSULTAR_PRECO_ESTOQUE, _clienteControle.Codigo);
					};

					GetTextView(Resource.Id.txv_titControle).Text = "Consultar Preço/Estoque";
					GetTextView(Resource.Id.txv_descControl).Text = _clienteControle.RazaoSocial;

					MDN_GlobalVars.GravaLogModulo(EN_Modulos.CONSULTAR_PRECO_ESTOQUE, ENN_AcaoDireito.VISUALIZAR, "CLIENTE: " + _clienteControle.Codigo);
					_lockChange = false;

					ACN_Mensagem.ExibeMensagensSeNecessario(EN_Modulos.CONSULTAR_PRECO_ESTOQUE, _clienteControle.Codigo, this);
					this.IniciaSelecaoProdutos(EN_TipoSelecaoProduto.TODOS);
				}
			}
		}

		private void CarregaComponentesVisuais()
		{
			#region Carrega controles basicos
			SetContentView(Resource.Layout.AC_ConsultaPrecoEstoque);
			#endregion

			if (_idfTypePriceStock == EN_TypeConsultPriceStock.SELLER)
			{
				GetTextView(Resource.Id.txv_titControle).Text = "Consultar Preço/Estoque";
				GetTextView(Resource.Id.txv_labelAviso).Text = "Os valores poderão sofrer alterações no pedido, devido a cálculos de regras para clientes e condições de pagamento!";
				GetTextView(Resource.Id.txv_tabelaPreco).Visibility = ViewStates.Gone;

				spn_priceTable = this.FindViewById<COB_Spinner>(Resource.Id.spn_tabelasDePreco);
				// Removing before adding keeps the handler from being attached twice if this
				// method runs again.
				spn_priceTable.ItemSelected -= new EventHandler<AdapterView.ItemSelectedEventArgs>(spn_tabelasPreco_ItemSelected);
				spn_priceTable.ItemSelected += new EventHandler<AdapterView.ItemSelectedEventArgs>(spn_tabelasPreco_ItemSelected);

				ckb_sellerTables = this.GetCheckBox(Resource.Id.ckb_tabelaDoVendedor);
				ckb_sellerTables.CheckedChange += new EventHandler<CompoundButton.CheckedChangeEventArgs>(ckb_sellerTables_CheckedChange);

				// The checkbox stays visible only when the profile's price-table type equals "3".
				if(MDN_GlobalVars.ParametrosPerfil.IdfTipoTabelaPrecos != "3")
					ckb_sellerTables.Visibility = ViewStates.Gone;

				this.AddDisposable(spn_priceTable);
			}
			else if (_idfTypePriceStock == EN_TypeConsultPriceStock.COSTUMER)
			{
				// Empty code or description is shown as "-".
				GetTextView(Resource.Id.txv_tabelaPreco).Text = _clienteControle.CodTabelaPreco != "" ? _clienteControle.CodTabelaPreco : "-";
				GetTextView(Resource.Id.txv_condicaoPagamento).Text = _clienteControle.CondicaoPagamento.Descricao != "" ? _clienteControle.CondicaoPagamento.Descricao : "-";
				GetTableRow(Resource.Id.lnl_linhaTabelaPreco).Visibility = ViewStates.Gone;
				GetCheckBox(Resource.Id.ckb_tabelaDoVendedor).Visibility = ViewStates.Gone;
			}

			GetFrameLayout(Resource.Id.frm_controleNaoGrid).Visibility = ViewStates.Visible;

			ltv_produtos = (ListView) FindViewById(Resource.Id.ltv_produtos);
			txv_listaVazia = GetTextView(Resource.Id.txv_listaVazia);

			edt_busca = GetEditText(Resource.Id.edt_busca);
			GetButton(Resource.Id.btn_buscarPorCodigo).Click += delegate
			{
				this.IniciaSelecaoProdutos(EN_TipoSelecaoProduto.CODIGO);
			};
			GetButton(Resource.Id.btn_buscarPorDescInicial).Click += delegate
			{
				this.IniciaSelecaoProdutos(EN_TipoSelecaoProduto.DESCRICAO_INICIAL);
			};
			GetButton(Resource.Id.btn_buscarPorDescricao).Click += delegate
			{
				this.IniciaSelecaoProdutos(EN_TipoSelecaoProduto.DESCRICAO);
			};

			// Registered so the base class can dispose these views with the activity.
			AddDisposable(ltv_produtos);
			AddDisposable(txv_listaVazia);
			AddDisposable(edt_busca);
		}

		private void IniciaSelecaoProdutos(EN_TipoSelecaoProduto tipoBusca)
		{
			// Guards against a second start while this one is setting up the task.
			if (_lockChange)
				return;
			else
				_lockChange = true;

			if(tipoBusca == EN_TipoSelecaoProduto.CODIGO && edt_busca.Text.Trim() == "")
			{
				Ldx_AlertDialog.Alerta("Digite um código para a busca!", this, delegate {
					edt_busca.RequestFocus();
				}, true, ENN_TipoAlerta.NENHUM);
			}
			else
			{
				// The task calls SelecionaProdutos off the UI thread with the array below, then
				// hands its result to OnPosPostExecuteAsyncTask.
				new AST_Generica()
				{
					OnPosPostExecute = delegate(int idAsyncTask, object result) { OnPosPostExecuteAsyncTask(idAsyncTask, result); },
					MetodoExecucao = SelecionaProdutos,
					Context = this,
					ExibeProgressDialog = true
				}.Execute(new object[] { tipoBusca, edt_busca.Text.Trim() });
			}

			// Released as soon as the task is launched, not when it finishes.
			_lockChange = false;
		}

		/// <summary>
		/// param must be [EN_TipoSelecaoProduto, string] in the order given to Execute. Seller mode
		/// filters by the spinner's selected CDTAB value, customer mode by the customer; neither
		/// mode yields null.
		/// </summary>
		private object SelecionaProdutos(params object[] param)
		{
			EN_TipoSelecaoProduto tipoBusca = (EN_TipoSelecaoProduto) param[0];
			string textoBusca = (string) param[1];

			if (_idfTypePriceStock == EN_TypeConsultPriceStock.SELLER)
				return MD_Produto.SelecionaItensConsultaPrecoEstoque(tipoBusca, textoBusca, spn_priceTable.GetSelectedValue());
			else if (_idfTypePriceStock == EN_TypeConsultPriceStock.COSTUMER)
				return MD_Produto.SelecionaItensConsultaPrecoEstoque(_clienteControle, tipoBusca, textoBusca);

			return null;
		}
		#endregion

		#region Retorno Assincrono

		/// <summary>
		/// Método chamado quando encerra a execução o método assincrono, em caso de cancelamento do método este não será chamado
		/// </summary>
		/// <param name="idAsyncTask">Identificador do Processo (Passado pelo parametro)</param>
		/// <param name="result">Reultado do processo assincrono (Chamada do método OnPostExecute do AsyncTask)</param>
		public void OnPosPostExecuteAsyncTask(int idAsyncTask, object result)
		{
			// A new adapter replaces the old one on each search, mapping result columns to row
			// views below.
			ltv_produtos.Adapter = new Ldx_ListAdapter(this, Resource.Layout.Ldx_MDA_ListaConsultaPrecoEstoque, (Ldx_DbDataTable) result);

			((Ldx_ListAdapter) ltv_produtos.Adapter).AddCampoLista("CDPROD", Resource.Id.txv_cdprod, false);
			((Ldx_ListAdapter) ltv_produtos.Adapter).AddCampoLista("DSITEM", Resource.Id.txv_dsitem, false);
			((Ldx_ListAdapter) ltv_produtos.Adapter).AddCampoLista("CDDRV", Resource.Id.txv_corivarianteProduto, false);
			((Ldx_ListAdapter) ltv_produtos.Adapter).AddCampoLista("PRECO", Resource.Id.txv_valunitario, "R$ 0,00", Ldx_ListAdapterField.ENB_Format.CURRENCY, MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais, false);
			((Ldx_ListAdapter) ltv_produtos.Adapter).AddCampoLista("QTESTM", Resource.Id.txv_lbestoqueProduto, false);

			// With rows, the list is shown and the search box cleared; with none, the empty-list
			// message shows and the typed text is kept for editing.
			if (((Ldx_ListAdapter) ltv_produtos.Adapter).DataTable.RecordCount > 0)
			{
				txv_listaVazia.Visibility = ViewStates.Gone;
				ltv_produtos.Visibility = ViewStates.Visible;
				edt_busca.Text = "";
			}
			else
			{
				ltv_produtos.Visibility = ViewStates.Gone;
				txv_listaVazia.Visibility = ViewStates.Visible;
			}

			_lockChange = false;
		}

		/// <summary>
		/// The spinner's data table is reloaded from the user's team, showing DSTAB and returning
		/// CDTAB as the value.
		/// </summary>
		private void FillPriceTable()
		{
			spn_priceTable.ConfiguraSpinner(this, Resource.Layout.MDA_LinhaSpinnerTitulo, Resource.Layout.MDA_LinhaSpinnerRodape, MDN_GlobalVars.Usuario.Equipe.LoadPriceTables(ckb_sellerTables.Checked));
			spn_priceTable.SetDisplayColumn("DSTAB");
			spn_priceTable.SetValueColumn("CDTAB");

			// With more than one row, the row whose CDTAB is '-1' is located and deleted; a single
			// row is left as it is.
			if (spn_priceTable.Count > 1)
			{
				spn_priceTable.DataTable.Locate("CDTAB = '-1'");
				spn_priceTable.DataTable.Delete();
				spn_priceTable.DataTable.Post();
			}

			// Selects the first remaining row, which can raise ItemSelected and a search unless
			// _lockChange is set.
			spn_priceTable.SetSelection(0);
		}
		#endregion
	}
}
