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
	[Activity(Label = "Validar Inscrição Estadual", WindowSoftInputMode = SoftInput.StateHidden | SoftInput.AdjustPan, ScreenOrientation = ScreenOrientation.Portrait, ConfigurationChanges = ConfigChanges.Orientation)]			
	public class AC_ValidarIE : ACN_Base
	{
        #region "ENCAPSULAMENTOS"

        public const string INTENT_E_COD_CLIENTE = "com.landix.flex.AC_ValidarIE.INTENT_E_COD_CLIENTE";

        #endregion


        #region "VARIÁVEIS PRIVADAS"

        //Objetos visuais
		private EditText edt_numIE;
        private COB_Spinner spn_uf;
		private MD_Cliente _clienteControle;
        private bool _lockChange;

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
			//Atualiza contagem de mensagens na tela
			AtualizaStatusMensagensNaoLidas(EN_Modulos.NENHUM);
		}

		public override void OnBackPressed()
		{
			//Encerra tela
			Intent returnIntent = new Intent();
			// Back always returns Canceled, so callers see no change unless confirmation
			// succeeded.
			this.SetResult(Result.Canceled, returnIntent);        
			this.Finish();
		}

		#endregion


		#region "ROTINAS INTERNAS DA ACTIVITY"

		private void IniciaActivity()
		{
			//Carrega componentes visuais na tela
			this.CarregaComponentesVisuais();

			//Reliza busca do cliente selecionado
			this._clienteControle = new MD_Cliente(Intent.GetStringExtra(INTENT_E_COD_CLIENTE));

			//Trata problemas de carregamento do cliente
			if (this._clienteControle.IsEmpty)
			{
				// The alert closes the screen through CancelaAbertura, and returning here leaves
				// the views without data.
				Ldx_AlertDialog.Alerta("Não foi possível carregar os dados do cliente!", this, (s, e) => { this.CancelaAbertura();}, false, ENN_TipoAlerta.NENHUM);
				return;
			}

			//Grava log das ações do representante
			MDN_GlobalVars.GravaLogModulo(EN_Modulos.CADASTRO_CLIENTE_INCLUIR, ENN_AcaoDireito.EXECUTAR, "CLIENTE: " + _clienteControle.Codigo);

			//Exibe título da activity
			this.GetTextView(Resource.Id.txvCAB_02).Text = "Validar Inscrição Estadual";

			//Exibe informações de cabeçalho na tela
			this.GetTextView(Resource.Id.txvCAB_03).Text = _clienteControle.RazaoSocial;

			//Exibe o controle de inscrição estadual
			this._lockChange = true;
			// The lock is raised around the programmatic text set so change handling guarded by
			// _lockChange does not react to loading the stored value.
			this.edt_numIE.Text = _clienteControle.NumIE;
			this._lockChange = false;

			//Carrega Ufs para validar a IE
			this.CarregaSpinnerUfs();
		}

		private void CarregaComponentesVisuais()
		{
			//Carrega layout principal da tela
			SetContentView(Resource.Layout.AC_ValidarIE);

			//Recupera layout do botão de menu principal
			this.GetFrameLayout(Resource.Id.fly_BOTAO_MENU).Visibility = ViewStates.Visible;

			//Carrega eventos do clique do botão para chamada do módulo de mensagens
			this.GetImageButton(Resource.Id.imb_botao_menu).Click += delegate
			{   //Abre tela de mensagens
				this.AbreModuloMensagens(EN_Modulos.NENHUM);
			};

			//Recupera objetos de tela
			this.edt_numIE = this.GetEditText(Resource.Id.edt_numIE);
			this.spn_uf = this.GetCobSpinner(Resource.Id.spn_uf);
			//Carregamento eventos de click dos botões
			this.GetImageButton(Resource.Id.imb_botao_confirmar).Click += delegate
			{
				Confirmar();
			};

			//Adiciona objetos na lista de descarte automático da tela
			this.AddDisposable(edt_numIE);
			this.AddDisposable(spn_uf);
		}

		/// <summary>
		/// Fills the state picker from the customer's address rows; returns at once while
		/// _lockChange is raised.
		/// </summary>
		public void CarregaSpinnerUfs()
		{
			//Valida se a mudança do código do cliente é bloqueada
			if (this._lockChange)
			{
				return;
			}

            //Trava mudanças no controle
            this._lockChange = true;
			//Recupera lista de Uf's do cliente
			var diDT = Conexao.Connection.SelectTable("SELECT DISTINCT * FROM TMVOENDCLI WHERE CDCL = '" + ("" + this._clienteControle.Codigo).Replace("'", "''") + "'");
            //Monta dados do spinner
            this.spn_uf.ConfiguraSpinner(this, Resource.Layout.spn_default, Resource.Layout.spn_default_item, diDT);
            // The state column serves as both the shown text and the value passed to the
            // registration check.
            this.spn_uf.SetDisplayColumn("DSUF");
            this.spn_uf.SetValueColumn("DSUF");
            //Libera mudanças no controle
            this._lockChange = false;
		}

		/// <summary>
		/// Separators are stripped only for validation; the text as typed, not the stripped form,
		/// is what gets stored.
		/// </summary>
		private void Confirmar()
		{
            //Prepara Ie a ser validada
            string ie = (new Ldx_Object(this.edt_numIE.Text.Trim())).RemoveChars('-', '.', '/').AsString;
            //Valida Ie com os dados informados
            if (ie.ToUpper() != "ISENTO" && !Ldx_IE.Valida(ie, this.spn_uf.GetSelectedValue()))
            {
                //Exibe mensagem de erro na tela
                Ldx_AlertDialog.Alerta("Inscrição Estadual inválida!\n\nDigite um número de inscrição estadual válido para " + this._clienteControle.NomeEstado(this.spn_uf.GetSelectedValue()) + " ou digite ISENTO para clientes isentos.", this, null, true);
                this.edt_numIE.RequestFocus();
                return;
            }
            //Grava a IE validada no cliente
			this._clienteControle.NumIE = this.edt_numIE.Text;
			//Trata problemas ao tentar atualizar o cliente
			if (this._clienteControle.Update() <= 0)
			{
				//Exibe mensagem de erro na tela
                Ldx_AlertDialog.Erro("Não foi possível atualizar os dados do cliente!", this);
				this.SetResult(Result.Canceled);
				return;
            }
            else
            {
				this.SetResult(Result.Ok);
			}

            //Exibe informações na tela
            this.ShowToast("Inscrição estadual validada com sucesso!", ToastLength.Short);

            //Fecha activity
            this.Finish();
        }

        #endregion
	}
}
