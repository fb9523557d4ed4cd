/*
 * Android screen where the user records why a sale was not made to one customer, whose code
 * arrives in the intent. On creation it loads that customer and the customer's last stored reason,
 * builds the layout, then fills a radio group with the reasons from the reason table, pre-checking
 * the stored one. Confirm saves the checked reason: it inserts a new record when none exists or
 * the stored one has IdfDescarregado set, and updates it otherwise. The delete button is offered
 * only when a stored reason exists. Each successful save or delete sets Result.Ok and closes the
 * screen, and failures show an alert.
 */
using System;
using System.Collections.Generic;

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
	//-----------------------------------------------------------------------------------------
	[Activity (Label = "Motivo de Não Venda", WindowSoftInputMode = SoftInput.AdjustPan | SoftInput.StateAlwaysHidden, ScreenOrientation=ScreenOrientation.Portrait, ConfigurationChanges=Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize)]
	public class AC_MotivoNaoVenda : ACN_Base
	{
		/// <summary>
		/// Extra key for the customer code that IniciaActivity reads from the launching intent.
		/// </summary>
		public const string INTENT_E_COD_CLIENTE = "com.landix.flex.AC_MotivoNaoVenda.INTENT_ES_COD_CLIENTE";

		private RadioGroup rdg_motivos;

		/// <summary>
		/// Holds the buttons in the same order they are added to rdg_motivos. Each button's Tag
		/// holds the reason code that ConfirmaMotivo saves.
		/// </summary>
		private List<RadioButton> _listaMotivos = new List<RadioButton>();
		/// <summary>
		/// Replaced in IniciaActivity by the customer's last reason. Its IsEmpty state decides
		/// whether the delete button is shown and whether GravaMotivo inserts or updates.
		/// </summary>
		private MD_MotivoNaoVenda _motivo = new MD_MotivoNaoVenda(); 
		private MD_Cliente _cliente;
		//-----------------------------------------------------------------------------------------
		private string[] _codClientes = new string[0];
		//-----------------------------------------------------------------------------------------
		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate (bundle);
			IniciaActivity ();
		}
		//-----------------------------------------------------------------------------------------
		protected override void OnResume()
		{
			base.OnResume();

			// OnResume also runs right after OnCreate, so _cliente is already loaded at this
			// point.
			AtualizaStatusMensagensNaoLidas( EN_Modulos.MOTIVO_NAO_VENDA, _cliente.Codigo );

		}
		//-----------------------------------------------------------------------------------------
		private void IniciaActivity()
		{
			_cliente = new MD_Cliente( Intent.GetStringExtra( INTENT_E_COD_CLIENTE ) );

			// This must run before CarregaComponentesVisuais, which checks _motivo.IsEmpty to show
			// or hide the delete button, and before CarregaMotivosDisponvieis, which pre-checks
			// the matching reason.
			_motivo = new MD_MotivoNaoVenda( _cliente.UltimoMotivoNaoVenda() );
			
			CarregaComponentesVisuais();
		
			// The message check below runs in both branches, so it reads _cliente.Codigo even
			// when the customer failed to load.
			if( _cliente.IsEmpty )
			{
				Ldx_AlertDialog.Alerta ("Não foi possível carregar os dados do cliente!", this, 
				    delegate {
					CancelaAbertura();
				}
				, false, ENN_TipoAlerta.NENHUM);
			}
			else
			{
				CarregaMotivosDisponvieis();
			
				GetTextView (Resource.Id.lcl_nom).Text = "Motivo de Não Venda";

				GetTextView (Resource.Id.lbl_nome_cliente).Text = _cliente.RazaoSocial;

				MDN_GlobalVars.GravaLogModulo( EN_Modulos.MOTIVO_NAO_VENDA, ENN_AcaoDireito.EXECUTAR, "CLIENTE: " +_motivo.Cliente.Codigo );
				
				// The messages button handler is only wired when the customer loaded.
				GetImageButton( Resource.Id.f_sr_imgmsg ).Click += delegate {
					AbreModuloMensagens( EN_Modulos.MOTIVO_NAO_VENDA, _cliente.Codigo );
				};
			}

			ACN_Mensagem.ExibeMensagensSeNecessario( EN_Modulos.MOTIVO_NAO_VENDA, _cliente.Codigo, this );
		}
		//-----------------------------------------------------------------------------------------		
		private void CarregaComponentesVisuais()
		{
			SetContentView (Resource.Layout.AC_MotivoNaoVenda);
			GetFrameLayout (Resource.Id.f_sr_layoutmsg).Visibility = ViewStates.Visible;
			rdg_motivos = FindViewById<RadioGroup>(Resource.Id.rdg_motivos);

			GetImageButton( Resource.Id.f_droper_btnconfirmar ).Click += delegate 
			{
				ConfirmaMotivo(); 
			};

			// With no stored reason the delete button is hidden, so ExcluiMotivo is only reachable
			// for an existing record.
			if( _motivo.IsEmpty )
			{
				this.GetImageButton( Resource.Id.f_droper_btnexcluir ).Visibility = ViewStates.Gone;
			}
			else
			{
				this.GetImageButton( Resource.Id.f_droper_btnexcluir ).Click += delegate
				{
					Ldx_AlertDialog.Confirmar( "Deseja realmente excluir o motivo de não venda?",
						this, delegate { ExcluiMotivo(); } );
				};
			}

			AddDisposable( rdg_motivos );
		}
		//-----------------------------------------------------------------------------------------		
		private void CarregaMotivosDisponvieis()
		{			
			// Reads the code and description columns, sorted by upper-cased description, so the
			// buttons appear in case-insensitive alphabetical order.
			Ldx_DbDataTable dtMotivos = new MD_CadMotivoNaoVenda().RetrieveALL( "CDMOT, DSMOT","", "ORDER BY UPPER(DSMOT)");
			
			if( !dtMotivos.IsEmpty )
			{
				RadioButton radioBtn;
				int indexSelected = -1;

				// One layout-params instance is shared by every button.
				RadioGroup.LayoutParams paramsRadioBtn = new RadioGroup.LayoutParams( ViewGroup.LayoutParams.FillParent,ViewGroup.LayoutParams.WrapContent);

				// The do-while reads the current row before calling Next. The IsEmpty check above
				// ensures at least one row exists.
				do
				{
					radioBtn = new RadioButton( this);
					radioBtn.Text = " " + dtMotivos.FieldByName( "DSMOT").AsString;
					radioBtn.Tag = dtMotivos.FieldByName( "CDMOT").AsString;
					radioBtn.LayoutParameters = paramsRadioBtn;
					radioBtn.SetTextColor( this.Resources.GetColor( Resource.Color.verde_letra));
					radioBtn.Focusable = true;

					// Count is taken before Add, so it equals the index the new button gets. For
					// example, if the stored reason is the third row, Count is 2 at this point and
					// indexSelected becomes 2.
					if( _motivo.Motivo.Codigo == dtMotivos.FieldByName( "CDMOT").AsString)
						indexSelected = _listaMotivos.Count;

					rdg_motivos.AddView( radioBtn);
					
					_listaMotivos.Add( radioBtn);
				}
				while( dtMotivos.Next());

				// If the stored reason code is not in the current table, no button is checked.
				if( indexSelected != -1)
				{
					_listaMotivos[ indexSelected ].Checked = true;
					_listaMotivos[ indexSelected ].RequestFocus();
				}
			}
		}
		//-----------------------------------------------------------------------------------------		
		private void ConfirmaMotivo()
		{
			// Only the first checked button is used. The return skips the "select a reason" alert
			// once a save has been attempted.
			foreach( RadioButton rbtn in _listaMotivos)
			{
				if (rbtn.Checked)
				{
					GravaMotivo( rbtn.Tag.ToString() );
			
					return;
				}
			}
			
			Ldx_AlertDialog.Alerta ("Selecione um motivo de não venda!", this, null);
		}
		//-----------------------------------------------------------------------------------------		
		private void GravaMotivo( string codigo)
		{
			// The date is overwritten on every save, edits included.
			_motivo.DataMotivo = DateTime.Now;
			_motivo.Motivo = new MD_CadMotivoNaoVenda( codigo);
			_motivo.Observacao = GetEditText( Resource.Id.txb_observacao).Text.ToString();
			
			// The coordinates are copied when either one is non-empty. Otherwise the values
			// already in _motivo stay as they are.
			if( MD_GlobalVars.latitude != "" || MD_GlobalVars.longitude != "" )
			{
				_motivo.Latitude = MD_GlobalVars.latitude;					
				_motivo.Longitude = MD_GlobalVars.longitude;					
			}

		    // A record with IdfDescarregado set is not updated: it gets a fresh code from the
		    // generator and is inserted as a new record, with the flag reset to false.
		    if( _motivo.IsEmpty || _motivo.IdfDescarregado )
			{
				_motivo.Codigo = new MDN_Generator( EN_Generator.INC_TMVSMNVCL.ToString() ).NextVal();
				_motivo.Cliente = _cliente;
				_motivo.Equipe = MDN_GlobalVars.Usuario.Equipe;
				_motivo.IdfDescarregado = false;
				
				if( _motivo.Insert() > 0 )
				{
					MDN_GlobalVars.GravaLogModulo( EN_Modulos.MOTIVO_NAO_VENDA, ENN_AcaoDireito.INCLUIR, "CLIENTE: " + _motivo.Cliente.Codigo );
					ShowToast( "Motivo de não venda registrado com sucesso!" );	
					
					this.SetResult(Result.Ok);
					
					Finish();
					return;
				}
			}
			else
			{
				// On edit the flag is also reset to false, matching the insert path.
				_motivo.IdfDescarregado = false;
				
				if( _motivo.Update() > 0 )
				{
					MDN_GlobalVars.GravaLogModulo( EN_Modulos.MOTIVO_NAO_VENDA, ENN_AcaoDireito.EDITAR, "CLIENTE: " + _motivo.Cliente.Codigo );
					ShowToast( "Motivo de não venda registrado com sucesso!" );	
					
					this.SetResult(Result.Ok);
					
					Finish();
					return;
				}
			}
			
			// This is reached only when Insert or Update returned zero or less. The screen stays
			// open so the user can retry.
			Ldx_AlertDialog.Alerta ("Não foi possível incluir/editar o motivo de não venda!",
			                             this, null, true, ENN_TipoAlerta.NENHUM);
		}
		//-----------------------------------------------------------------------------------------		
		private void ExcluiMotivo()
		{
			// A result above zero counts as success. On failure the log entry gets an "ERRO"
			// prefix and the screen stays open.
			if( _motivo.Delete() > 0 )
			{
				MDN_GlobalVars.GravaLogModulo( EN_Modulos.MOTIVO_NAO_VENDA, ENN_AcaoDireito.EXCLUIR, "CLIENTE: " + _motivo.Cliente.Codigo );
				ShowToast( "Motivo de não venda excluído com sucesso!" );
				
				this.SetResult(Result.Ok);
				
				Finish();
			}
			else
			{
				MDN_GlobalVars.GravaLogModulo( EN_Modulos.MOTIVO_NAO_VENDA, ENN_AcaoDireito.EXCLUIR, "ERRO CLIENTE: " + _motivo.Cliente.Codigo );
				Ldx_AlertDialog.Erro ("Não foi possível excluir o motivo de não venda!", this, null);
			}
		}
	}
}
