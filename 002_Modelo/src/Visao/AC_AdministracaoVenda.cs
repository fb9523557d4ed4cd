using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using Android.Locations;
using Android.Telephony;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Media;
using Java.Lang;
using Mono.Data.Sqlite;
using System.Landix;
using Modelo;
using Persistencia;
using Visao;
using DORTATIX;

namespace Visao
{
    /// <summary>
    /// Orientation changes are handled by the activity itself, so it is not recreated and
    /// IniciaActivity runs only once.
    /// </summary>
    [Activity(Label = "Administração de Vendas", WindowSoftInputMode = SoftInput.StateHidden | SoftInput.AdjustPan, ScreenOrientation = ScreenOrientation.Portrait, ConfigurationChanges = ConfigChanges.Orientation)]			
    public class AC_AdministracaoVenda : ACN_Base
    {
		#region "ESTRUTURAS E VARIÁVEIS INTERNAS"

		private struct ST_IdfRelatorio
		{
			//Estrutura com relatórios exibidos na tela

			#region "VARIÁVEIS PRIVADAS"

			public string DescricaoRelatorio;
			public Intent IntentRelatorio;

			#endregion

			public override string ToString()
			{
				return this.DescricaoRelatorio;
			}
		}

		private ListView ltv_relatorios;

		private ArrayAdapter<ST_IdfRelatorio> _adapterRelatorios;

		#endregion


        #region "EVENTOS INTERNOS DA ACTIVITY"

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
			//Chama função de inicialização da activity
			IniciaActivity();
        }

        protected override void OnResume()
        {
			base.OnResume();
			//Atualiza mensagens não lidas de notificação
			AtualizaStatusMensagensNaoLidas(EN_Modulos.ADMINISTRACAO_VENDAS);
        }
		/// <summary>
		/// Opens the report bound to the tapped position.
		/// </summary>
		private void listaRelatorios_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
		{
			//Click no item da lista que chama o relatório selecionado
			StartActivity(_adapterRelatorios.GetItem(e.Position).IntentRelatorio);
		}
        #endregion


        #region "ROTINAS INTERNAS DA ACTIVITY"

		/// <summary>
		/// Order matters: views load first, then the log, then the rights-filtered list.
		/// </summary>
		private void IniciaActivity()
		{
			//Carrega componentes visuais na tela
			this.CarregaComponentesVisuais();

			//Grava parametro de log da tela
			MDN_GlobalVars.GravaLogModulo(EN_Modulos.ADMINISTRACAO_VENDAS, ENN_AcaoDireito.EXECUTAR, "");

			//Exibe título da activity
			this.GetTextView(Resource.Id.txvCAB_02).Text = "Módulo Administração de Vendas";

			//Preenche lista de relatórios disponíveis para o representante
			List<ST_IdfRelatorio> relList = this.MontaListaRelatoriosPermitidos();

			//Valida se o represenante possui algum relatório disponível
			if (relList.Count <= 0)
			{
				//Fecha o módulo e exibe alerta
				Ldx_AlertDialog.Alerta("Não existe nenhum relatório disponível!", this, null, true, ENN_TipoAlerta.NENHUM);
				return;
			}

			//Inicia armazenamento dos dados com disparador
			this._adapterRelatorios = new ArrayAdapter<ST_IdfRelatorio>(this, Resource.Layout.lsv_relatorios, Resource.Id.txv_des_relatorio, relList);

			//Atribui conteúdo à lista de relatórios
			this.ltv_relatorios.Adapter = this._adapterRelatorios;
			// The handler starts the intent stored with the tapped entry, so list position must
			// match the adapter contents.
			this.ltv_relatorios.ItemClick += listaRelatorios_ItemClick;

			//Exibe mensagens pendentes não lidas pelo representante
			ACN_Mensagem.ExibeMensagensSeNecessario(EN_Modulos.ADMINISTRACAO_VENDAS, "", this);
		}

		/// <summary>
		/// Must run before the list is used, because ltv_relatorios is assigned here.
		/// </summary>
		private void CarregaComponentesVisuais()
		{
			//Carrega layout principal da tela
			SetContentView(Resource.Layout.AC_AdministracaoVenda);

			//Recupera list view dos relatórios
			this.ltv_relatorios = FindViewById<ListView>(Resource.Id.ltv_relatorios);

            //Carrega layout do botão de menu principal
			this.GetFrameLayout(Resource.Id.fly_BOTAO_MENU).Visibility = ViewStates.Visible;

			//Carrega eventos do clique do botão para chamada do módulo de mensagens
			this.GetImageButton(Resource.Id.imb_botao_menu).Click += delegate
			{   //Abre tela de mensagens
				this.AbreModuloMensagens(EN_Modulos.ADMINISTRACAO_VENDAS);
			};

			//Adiciona objetos na lista de descarte automático da tela
			this.AddDisposable(ltv_relatorios);
		}

		/// <summary>
		/// Builds the menu in display order, adding an entry only when the representative holds the
		/// right for that report; returns an empty list when no right is held.
		/// </summary>
		private List<ST_IdfRelatorio> MontaListaRelatoriosPermitidos()
		{
			//Declara lista de retorno
			List<ST_IdfRelatorio> relList = new List<ST_IdfRelatorio>();

			// Inicia a estrutura para exibir na tela
			ST_IdfRelatorio item;

			#region "VALIDAÇÃO PARA EXIBIR OS RELATÓRIOS EM TELA"

			//Campanhas Mensais
			if (MDN_Direitos.PossuiDireitoModulo(EN_Modulos.ADMIN_VENDA_CAMP_MENSAL))
			{
				// The struct local is reused across blocks; both fields are overwritten before
				// each Add, and Add stores a copy, so earlier entries keep their own description
				// and intent.
				item.DescricaoRelatorio = "Campanhas Mensais";
				var intentRelatorio = new Intent(this, typeof(AC_RelCampanhasMensais));
				item.IntentRelatorio = intentRelatorio;
				relList.Add(item);
			}

			//Carteira de Títulos
			if (MDN_Direitos.PossuiDireitoModulo(EN_Modulos.ADMIN_VENDA_CART_TITULOS))
			{
				item.DescricaoRelatorio = "Carteira de Títulos";
				var intentRelatorio = new Intent(this, typeof(AC_RelTitulosFaturarFaturados));
				// The same report activity serves several entries; the TIPO_RELATORIO extra
				// chooses the variant (3 here, 11 and 10 for the two order critiques).
				intentRelatorio.PutExtra("com.landix.AC_RelTitulosFaturarFaturados.TIPO_RELATORIO", 3);
				item.IntentRelatorio = intentRelatorio;
				relList.Add(item);
			}

			//Crítica de Pedidos (SAM)
			if (MDN_Direitos.PossuiDireitoModulo(EN_Modulos.ADMIN_VENDA_CRTCA_PED_SAM))
			{
				item.DescricaoRelatorio = "Crítica de Pedidos (SAM)";
				var intentRelatorio = new Intent(this, typeof(AC_RelTitulosFaturarFaturados));
				intentRelatorio.PutExtra("com.landix.AC_RelTitulosFaturarFaturados.TIPO_RELATORIO", 11);
				item.IntentRelatorio = intentRelatorio;
				relList.Add(item);
			}

			//Crítica de Pedidos (SG)
			if (MDN_Direitos.PossuiDireitoModulo(EN_Modulos.ADMIN_VENDA_CRTCA_PED_SG))
			{
				item.DescricaoRelatorio = "Crítica de Pedidos (SG)";
				var intentRelatorio = new Intent(this, typeof(AC_RelTitulosFaturarFaturados));
				intentRelatorio.PutExtra("com.landix.AC_RelTitulosFaturarFaturados.TIPO_RELATORIO", 10);
				item.IntentRelatorio = intentRelatorio;
				relList.Add(item);
			}

			//Débito/Crédito
			if (MDN_Direitos.PossuiDireitoModulo(EN_Modulos.ADMIN_VENDA_DEBI_CREDI))
			{
				item.DescricaoRelatorio = "Débito/Crédito";
				var intentRelatorio = new Intent(this, typeof(AC_RelDebitoCredito));
				item.IntentRelatorio = intentRelatorio;
				relList.Add(item);
			}

			//Demonstrativo de Pagamentos
			if (MDN_Direitos.PossuiDireitoModulo(EN_Modulos.ADMIN_VENDA_DEMOSTRA_PGTO))
			{
				item.DescricaoRelatorio = "Demonstrativo de Pagamentos";
				var intentRelatorio = new Intent(this, typeof(AC_RelDemonstrativoPagamento));
				item.IntentRelatorio = intentRelatorio;
				relList.Add(item);
			}

			//Desempenho de Visitas
			if (MDN_Direitos.PossuiDireitoModulo(EN_Modulos.ADMIN_VENDA_DESEMPENH_VIS))
			{
				item.DescricaoRelatorio = "Desempenho de Visitas";
				var intentRelatorio = new Intent(this, typeof(AC_RelDesempenhoVisitas));
				item.IntentRelatorio = intentRelatorio;
				relList.Add(item);
			}

			//Metas de Faturamento
			if (MDN_Direitos.PossuiDireitoModulo(EN_Modulos.ADMIN_VENDA_META_FATUR))
			{
				item.DescricaoRelatorio = "Metas de Faturamento";
				var intentRelatorio = new Intent(this, typeof(AC_RelMetasFaturamento));
				item.IntentRelatorio = intentRelatorio;
				relList.Add(item);
			}

			//Metas por Grupo de Produtos
			if (MDN_Direitos.PossuiDireitoModulo(EN_Modulos.ADMIN_VENDA_META_GRP_PROD))
			{
				item.DescricaoRelatorio = "Metas por Grupo de Produto";
				var intentRelatorio = new Intent(this, typeof(AC_RelMetasGrupo));
				item.IntentRelatorio = intentRelatorio;
				relList.Add(item);
			}

			//Metas por Produto
			if (MDN_Direitos.PossuiDireitoModulo(EN_Modulos.ADMIN_VENDA_META_PRODUTO))
			{
				item.DescricaoRelatorio = "Metas por Produto";
				var intentRelatorio = new Intent(this, typeof(AC_RelMetasProduto));
				item.IntentRelatorio = intentRelatorio;
				relList.Add(item);
			}

			//Motivos de Não Venda
			if (MDN_Direitos.PossuiDireitoModulo(EN_Modulos.ADMIN_VENDA_MTV_NAO_VENDA))
			{
				item.DescricaoRelatorio = "Motivos de Não Venda";
				var intentRelatorio = new Intent(this, typeof(AC_RelMotivosNaoVenda));
				item.IntentRelatorio = intentRelatorio;
				relList.Add(item);
			}

			//Positivação de Clientes
			if (MDN_Direitos.PossuiDireitoModulo(EN_Modulos.ADMIN_VENDA_POSIT_CLIENTE))
			{
				item.DescricaoRelatorio = "Positivação de Clientes";
				var intentRelatorio = new Intent(this, typeof(AC_RelPositivacao));
				// Both positivation entries open the same activity and differ only by this extra:
				// 11 for customers, 9 for products.
				intentRelatorio.PutExtra("com.landix.AC_RelPositivacao.TIPO_RELATORIO", 11);
				item.IntentRelatorio = intentRelatorio;
				relList.Add(item);
			}

			//Positivação de Produtos
			if (MDN_Direitos.PossuiDireitoModulo(EN_Modulos.ADMIN_VENDA_POSIT_PRODUTO))
			{
				item.DescricaoRelatorio = "Positivação de Produtos";
				var intentRelatorio = new Intent(this, typeof(AC_RelPositivacao));
				intentRelatorio.PutExtra("com.landix.AC_RelPositivacao.TIPO_RELATORIO", 9);
				item.IntentRelatorio = intentRelatorio;
				relList.Add(item);
			}

			//Resultado de Campanhas
			if (MDN_Direitos.PossuiDireitoModulo(EN_Modulos.ADMIN_VENDA_RESULT_CAMPAN))
			{
				item.DescricaoRelatorio = "Resultado de Campanhas";
				var intentRelatorio = new Intent(this, typeof(AC_RelResultadoCampanhas));
				item.IntentRelatorio = intentRelatorio;
				relList.Add(item);
			}

			//TOP 10
			if (MDN_Direitos.PossuiDireitoModulo(EN_Modulos.ADMIN_VENDA_TOP_10))
			{
				item.DescricaoRelatorio = "TOP 10";
				var intentRelatorio = new Intent(this, typeof(AC_RelTop10Filtro));
				item.IntentRelatorio = intentRelatorio;
				relList.Add(item);
			}

			//Transmissões
			if (MDN_Direitos.PossuiDireitoModulo(EN_Modulos.ADMIN_VENDA_TRANMISSOES))
			{
				item.DescricaoRelatorio = "Transmissões";
				var intentRelatorio = new Intent(this, typeof(AC_RelTransmissoes));
				item.IntentRelatorio = intentRelatorio;
				relList.Add(item);
			}
			#endregion

			//Retorna dados de relatorios
			return relList;
		}

        #endregion
    }
}
