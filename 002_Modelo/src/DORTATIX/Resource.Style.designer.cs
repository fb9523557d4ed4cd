#pragma warning disable 1591

namespace DORTATIX
{
	public partial class Resource
	{
		
		public partial class Style
		{
			
			public const int TemaBase = 2131361810;
			
			public const int TemaDialog = 2131361813;
			
			public const int TemaPadrao = 2131361809;
			
			public const int TemaPadrao_SemTitulo = 2131361811;
			
			public const int TemaPadrao_SemTitulo_PopUp = 2131361812;
			
			public const int resn_dialog = 2131361827;
			
			public const int sty_btn_flat = 2131361826;
			
			public const int sty_btn_padrao = 2131361817;
			
			public const int sty_ckb_padrao = 2131361823;
			
			public const int sty_dialog_Catalogo = 2131361815;
			
			public const int sty_dialog_Padrao = 2131361814;
			
			public const int sty_edt_padrao = 2131361821;
			
			public const int sty_ibt_branco = 2131361819;
			
			public const int sty_ibt_padrao = 2131361818;
			
			public const int sty_linha_divisora_1dp = 2131361808;
			
			public const int sty_ltv_padrao = 2131361816;
			
			public const int sty_rbt_dimPadrao_colPadrao_styNormal = 2131361825;
			
			public const int sty_rbt_padrao = 2131361822;
			
			public const int sty_report_grupoDetalhe = 2131361806;
			
			public const int sty_report_grupoFilho1 = 2131361804;
			
			public const int sty_report_grupoFilho2 = 2131361805;
			
			public const int sty_report_grupoPai = 2131361803;
			
			public const int sty_report_grupoRodapePai = 2131361807;
			
			public const int sty_spn_dropDown = 2131361824;
			
			public const int sty_spn_padrao = 2131361820;
			
			public const int sty_txv_descricaoPadraoBold = 2131361794;
			
			public const int sty_txv_descricaoPadraoNormal = 2131361792;
			
			public const int sty_txv_descricaoVermelhaNormal = 2131361793;
			
			public const int sty_txv_dimMuitoPequeno_colEscura_styNormal = 2131361802;
			
			public const int sty_txv_dimPadrao_colEscura_styBold = 2131361796;
			
			public const int sty_txv_dimPadrao_colEscura_styNormal = 2131361795;
			
			public const int sty_txv_dimPequeno_colPadrao_styBold = 2131361798;
			
			public const int sty_txv_dimPequeno_colPadrao_styNormal = 2131361797;
			
			public const int sty_txv_listaVazia = 2131361799;
			
			public const int sty_txv_tituloActivity = 2131361800;
			
			public const int sty_txv_tituloGrupo = 2131361801;
			
			public const int styn_linha_divisora_vertical_1dp = 2131361828;
			
			static Style()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Style()
			{
			}
		}
		
		public class Styleable
		{
			
			public static int[] LoadingImageView = new int[] {
					2130771985,
					2130771986,
					2130771987};
			
			// aapt resource value: 2
			public const int LoadingImageView_circleCrop = 2;
			
			// aapt resource value: 1
			public const int LoadingImageView_imageAspectRatio = 1;
			
			// aapt resource value: 0
			public const int LoadingImageView_imageAspectRatioAdjust = 0;
			
			public static int[] MapAttrs = new int[] {
					2130771968,
					2130771969,
					2130771970,
					2130771971,
					2130771972,
					2130771973,
					2130771974,
					2130771975,
					2130771976,
					2130771977,
					2130771978,
					2130771979,
					2130771980,
					2130771981,
					2130771982,
					2130771983,
					2130771984};
			
			// aapt resource value: 16
			public const int MapAttrs_ambientEnabled = 16;
			
			// aapt resource value: 1
			public const int MapAttrs_cameraBearing = 1;
			
			// aapt resource value: 2
			public const int MapAttrs_cameraTargetLat = 2;
			
			// aapt resource value: 3
			public const int MapAttrs_cameraTargetLng = 3;
			
			// aapt resource value: 4
			public const int MapAttrs_cameraTilt = 4;
			
			// aapt resource value: 5
			public const int MapAttrs_cameraZoom = 5;
			
			// aapt resource value: 6
			public const int MapAttrs_liteMode = 6;
			
			// aapt resource value: 0
			public const int MapAttrs_mapType = 0;
			
			// aapt resource value: 7
			public const int MapAttrs_uiCompass = 7;
			
			// aapt resource value: 15
			public const int MapAttrs_uiMapToolbar = 15;
			
			// aapt resource value: 8
			public const int MapAttrs_uiRotateGestures = 8;
			
			// aapt resource value: 9
			public const int MapAttrs_uiScrollGestures = 9;
			
			// aapt resource value: 10
			public const int MapAttrs_uiTiltGestures = 10;
			
			// aapt resource value: 11
			public const int MapAttrs_uiZoomControls = 11;
			
			// aapt resource value: 12
			public const int MapAttrs_uiZoomGestures = 12;
			
			// aapt resource value: 13
			public const int MapAttrs_useViewLifecycle = 13;
			
			// aapt resource value: 14
			public const int MapAttrs_zOrderOnTop = 14;
			
			// aapt resource value: { 0x7f010014,0x7f010015,0x7f010016 }
			public static int[] SignInButton = new int[] {
					2130771988,
					2130771989,
					2130771990};
			
			// aapt resource value: 0
			public const int SignInButton_buttonSize = 0;
			
			// aapt resource value: 1
			public const int SignInButton_colorScheme = 1;
			
			// aapt resource value: 2
			public const int SignInButton_scopeUris = 2;
			
			static Styleable()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Styleable()
			{
			}
		}
	}
}
#pragma warning restore 1591
