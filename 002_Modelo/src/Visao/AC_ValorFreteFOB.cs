using System;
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
	[Activity(Label = "Valor de Frete do Pedido", WindowSoftInputMode = SoftInput.StateHidden | SoftInput.AdjustPan, ScreenOrientation = ScreenOrientation.Portrait, ConfigurationChanges = ConfigChanges.Orientation)]			
	public class AC_ValorFreteFOB : ACN_Base
	{
        #region "ENCAPSULAMENTOS"

        public const string INTENT_E_COD_PEDIDO = "com.landix.flex.AC_ValorFreteFOB.INTENT_E_COD_PEDIDO";

        #endregion
        
        
        #region "VARIÁVEIS PRIVADAS"

        //Objetos visuais
		private EditText edt_vlrFrete;
		private EditText edt_percFrete;
        private TextView txv_vlrComFrete;
        //Variaveis internas
        private MD_PedidoMD1 _pedidoControle;
		/// <summary>
		/// Percentage kept apart from the order, since only the freight value is stored on the
		/// order.
		/// </summary>
		private decimal _percFrete;
		/// <summary>
		/// Set while one field is written from code so its TextChanged handler does not recalculate
		/// the other field and loop.
		/// </summary>
		private bool _lockChange;

        #endregion


		#region "EVENTOS INTERNOS DA ACTIVITY"

		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);
			//Chama função de inicialização do módulo
			this.IniciaActivity();
		}

		protected override void OnResume()
		{
			base.OnResume();
			//Atualiza mensagens não lidas de notificação
			AtualizaStatusMensagensNaoLidas(EN_Modulos.NENHUM);
		}

		#endregion


		#region "ROTINAS INTERNAS DA ACTIVITY"

		private void IniciaActivity()
		{
			//Carrega componentes visuais na tela
			this.CarregaComponentesVisuais();

            //Reliza busca do pedido selecionado
            this._pedidoControle = new MD_PedidoMD1(Intent.GetStringExtra(INTENT_E_COD_PEDIDO), "TMVSCAB");

			//Trata problemas de carregamento do pedido
			if (this._pedidoControle.IsEmpty)
			{
				Ldx_AlertDialog.Alerta("Não foi possível carregar os dados do pedido!", this, (s, e) => { this.CancelaAbertura();}, false, ENN_TipoAlerta.NENHUM);
				return;
			}

			//Grava parametro de log da tela
			MDN_GlobalVars.GravaLogModulo(EN_Modulos.PEDIDO, ENN_AcaoDireito.EXECUTAR, "PEDIDO: " + _pedidoControle.Codigo + " - CLIENTE: " + _pedidoControle.Cliente.Codigo);

			//Exibe informações na tela
			this.GetTextView(Resource.Id.txvCAB_02).Text = "Valor de Frete do Pedido";
			this.GetTextView(Resource.Id.txvCAB_03).Text = _pedidoControle.Cliente.RazaoSocial;
			this.GetTextView(Resource.Id.txv_vlrPedido).Text = (new Ldx_Object(_pedidoControle.VlrPedido)).DecimalFormatCurrency(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString;

			// The lock stops the value handler from firing here; the percentage is then derived
			// once explicitly.
			this._lockChange = true;
			this.edt_vlrFrete.Text = (new Ldx_Object(this._pedidoControle.VlrFrete)).DecimalFormat(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString;
			this._lockChange = false;
			this.AtualizaPercentualFrete();
		}

		private void CarregaComponentesVisuais()
		{
			//Carrega layout principal da tela
			SetContentView(Resource.Layout.AC_ValorFreteFOB);

			//Recupera layout do botão de menu principal
			this.GetFrameLayout(Resource.Id.fly_BOTAO_MENU).Visibility = ViewStates.Visible;

			//Carrega eventos do clique do botão para chamada do módulo de mensagens
			this.GetImageButton(Resource.Id.imb_botao_menu).Click += delegate
			{   //Abre tela de mensagens
				this.AbreModuloMensagens(EN_Modulos.NENHUM);
			};

			//Recupera objetos de tela
			this.edt_vlrFrete = this.GetEditText(Resource.Id.edt_vlrFrete);
			this.edt_percFrete = this.GetEditText(Resource.Id.edt_percFrete);
            this.txv_vlrComFrete = this.GetTextView(Resource.Id.txv_vlrComFrete);
            //Carregamento eventos de click dos botões
			this.GetImageButton(Resource.Id.imb_botao_confirmar).Click += delegate
			{
				ConfirmaPercentual();
			};
			//Carregamento eventos de change dos controles
            this.edt_vlrFrete.TextChanged += delegate(object s, Android.Text.TextChangedEventArgs e)
			{
				this.AtualizaPercentualFrete();
			};
            this.edt_percFrete.TextChanged += delegate(object s, Android.Text.TextChangedEventArgs e)
			{
                this.AtualizaValorFrete();
            };

            //Aplica mascara decimal nos campos de valor do frete
            this.edt_vlrFrete.SetFilters(Ldx_InputFilter.DecinalSemSinal(this.edt_vlrFrete, 9, 2, "0"));
            this.edt_percFrete.SetFilters(Ldx_InputFilter.DecinalSemSinal(this.edt_percFrete, 9, 2, "0"));

			//Adiciona objetos na lista de descarte automático da tela
			this.AddDisposable(edt_vlrFrete);
			this.AddDisposable(edt_percFrete);
            this.AddDisposable(txv_vlrComFrete);
        }

		/// <summary>
		/// Value to percentage: a 50.00 freight on a 1000.00 order gives 5.00 percent, rounded to
		/// the configured decimal places.
		/// </summary>
		private void AtualizaPercentualFrete()
		{
			if (this._lockChange)
			{
				return;
			}

			// An empty field counts as zero freight.
			this._pedidoControle.VlrFrete = ((this.edt_vlrFrete.Text.Trim().Length > 0) ? decimal.Parse(this.edt_vlrFrete.Text.Trim()) : 0.0000M);
			// A zero order value gives a zero percentage.
			this._percFrete = (this._pedidoControle.VlrPedido != 0) ? (new Ldx_Object(this._pedidoControle.VlrFrete/this._pedidoControle.VlrPedido*100)).Round(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsDecimal : 0.0000M;
			this._lockChange = true;
			this.edt_percFrete.Text = (new Ldx_Object(this._percFrete)).DecimalFormat(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString;
			this._lockChange = false;
			AtualizaValorComFrete();
		}

		/// <summary>
		/// Percentage to value: 5 percent of a 1000.00 order gives 50.00; rounding happens here
		/// only in CALCULO rounding mode.
		/// </summary>
		private void AtualizaValorFrete()
		{
			if (this._lockChange)
			{
				return;
			}

			this._percFrete = (this.edt_percFrete.Text.Trim().Length > 0) ? decimal.Parse(this.edt_percFrete.Text.Trim()) : 0.0000M;
			if (MDN_GlobalVars.ParametrosGlobais.IdfModoArredondamento == EN_ModoArredondamento.TODOS_CALCULOS)
			{
				this._pedidoControle.VlrFrete = (new Ldx_Object(this._pedidoControle.VlrPedido*(this._percFrete/100))).Round(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsDecimal;
			}
			else
			{
				this._pedidoControle.VlrFrete = this._pedidoControle.VlrPedido*(this._percFrete/100);
			}
			this._lockChange = true;
			this.edt_vlrFrete.Text = (new Ldx_Object(this._pedidoControle.VlrFrete)).DecimalFormat(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString;
			this._lockChange = false;
			AtualizaValorComFrete();
		}

		/// <summary>
		/// CIF with carrier display, or IdfFrete "1", adds freight to the order total; any other
		/// case subtracts it.
		/// </summary>
		private void AtualizaValorComFrete()
		{
			if (MDN_GlobalVars.ParametrosPerfil.IdfExibeTransportadoraPedido && this._pedidoControle.IdfTipoFrete == "0")
			{
				this.txv_vlrComFrete.Text = (new Ldx_Object(this._pedidoControle.VlrPedido + this._pedidoControle.VlrFrete)).DecimalFormatCurrency(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString;
			}
			else if (MDN_GlobalVars.ParametrosGlobais.IdfFrete == "1")
			{
				this.txv_vlrComFrete.Text = (new Ldx_Object(this._pedidoControle.VlrPedido + this._pedidoControle.VlrFrete)).DecimalFormatCurrency(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString;
			}
			else
			{
				this.txv_vlrComFrete.Text = (new Ldx_Object(this._pedidoControle.VlrPedido - this._pedidoControle.VlrFrete)).DecimalFormatCurrency(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString;
			}
		}

		/// <summary>
		/// CIF orders with carrier display are checked against the carrier's minimum; any other
		/// order is checked against the FOB maximum percentage.
		/// </summary>
		private void ConfirmaPercentual()
        {
            //Valida se o cliente é CIF e se é para exibir a tranportadora no pedido
			if (MDN_GlobalVars.ParametrosPerfil.IdfExibeTransportadoraPedido && this._pedidoControle.IdfTipoFrete == "0")
			{
				MD_CadFrete freteControle = new MD_CadFrete(this._pedidoControle.Transportadora.Codigo);
				decimal vlrMinimo = 0.0000M;
				//Trata validação do percentual minimo
				if (this._pedidoControle.VlrPedido < freteControle.VlrMinimoPedido)
				{
					vlrMinimo = freteControle.VlrMinimoFrete;
				}
				else
				{
					vlrMinimo = this._pedidoControle.VlrFinal*(freteControle.PercMinimoFrete/100);
				}

                // The minimum is rounded to 2 places whatever the configured decimal count.
                vlrMinimo = (new Ldx_Object(vlrMinimo)).Round(2).AsDecimal;

                //Trata validação do valor do frete com valor mínimo da transportadora
				if (this._pedidoControle.VlrFrete < vlrMinimo)
				{
					//Exibe mensagem de erro na tela
					Ldx_AlertDialog.Alerta("O valor do frete está menor que o valor mínimo para o frete de: " + (new Ldx_Object(vlrMinimo)).DecimalFormat(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString + "!\n\nPercentual não permitido.", this, null, true);
					this.edt_vlrFrete.SelectAll();
					this.edt_vlrFrete.RequestFocus();
					return;
				}
			}
			else if (_percFrete > ((new Ldx_Object(MDN_GlobalVars.ParametrosGlobais.PercMaxFreteFOB)).Round(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsDecimal))
			{
				//Exibe mensagem de erro na tela
				Ldx_AlertDialog.Alerta("O percentual do frete está maior que o percentual máximo permitido de: " + (new Ldx_Object(MDN_GlobalVars.ParametrosGlobais.PercMaxFreteFOB)).DecimalFormat(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString + "%!\n\nPercentual não permitido.", this, null, true);
				this.edt_percFrete.SelectAll();
				this.edt_percFrete.RequestFocus();
				return;
			}

			//Atualiza valor final do pedido
			this._pedidoControle.AtualizaValorFinal();

			//Trata problemas ao tentar atualizar o frete do pedido
			if (this._pedidoControle.Update() <= 0)
			{
				//Exibe mensagem de erro na tela
				Ldx_AlertDialog.Erro("Não foi possível atualizar o valor de frete do pedido!", this);
				this.SetResult(Result.Canceled);
			}
			else
			{
				this.SetResult(Result.Ok);
			}

            //Fecha activity
            this.Finish();
        }

        #endregion
	}
}
