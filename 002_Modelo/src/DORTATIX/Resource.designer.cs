namespace DORTATIX {
    
    
    /// <summary>
    ///Classe que representa os Recursos de Interface do Aplicativo
    ///</summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "1.0.0.0")]
    public partial class Resource {
        
        static Resource() {
            global::Android.Runtime.ResourceIdManager.UpdateIdValues();
        }

		public static void UpdateIdValues() {
			global::System.Landix.And.Resource.Color.colb_divider = global::DORTATIX.Resource.Color.colb_divider;
			global::System.Landix.And.Resource.Color.colb_pressed_item = global::DORTATIX.Resource.Color.colb_pressed_item;
			global::System.Landix.And.Resource.Drawable.DRB_selector_PressedItem = global::DORTATIX.Resource.Drawable.DRB_selector_PressedItem;
			global::System.Landix.And.Resource.Id.cob_treeNodeCheck_cbx_check = global::DORTATIX.Resource.Id.cob_treeNodeCheck_cbx_check;
			global::System.Landix.And.Resource.Id.cob_treeNodeCheck_imb_collapse = global::DORTATIX.Resource.Id.cob_treeNodeCheck_imb_collapse;
			global::System.Landix.And.Resource.Id.cob_treeNodeCheck_lnl_click = global::DORTATIX.Resource.Id.cob_treeNodeCheck_lnl_click;
			global::System.Landix.And.Resource.Id.cob_treeNodeCheck_lnl_main = global::DORTATIX.Resource.Id.cob_treeNodeCheck_lnl_main;
			global::System.Landix.And.Resource.Id.cob_treeNodeCheck_lnl_nodes = global::DORTATIX.Resource.Id.cob_treeNodeCheck_lnl_nodes;
			global::System.Landix.And.Resource.Id.cob_treeNodeCheck_txv_text = global::DORTATIX.Resource.Id.cob_treeNodeCheck_txv_text;
			global::System.Landix.And.Resource.Id.cob_treeNodeCheck_viw_checkGuide = global::DORTATIX.Resource.Id.cob_treeNodeCheck_viw_checkGuide;
			global::System.Landix.And.Resource.Id.cob_treeNodeCheck_viw_checkGuide2 = global::DORTATIX.Resource.Id.cob_treeNodeCheck_viw_checkGuide2;
			global::System.Landix.And.Resource.Id.contentFrame = global::DORTATIX.Resource.Id.contentFrame;
			global::System.Landix.And.Resource.Drawable.png_b_treeNodeCollapsed = global::DORTATIX.Resource.Drawable.png_b_treeNodeCollapsed;
			global::System.Landix.And.Resource.Drawable.png_b_treeNodeExpanded = global::DORTATIX.Resource.Drawable.png_b_treeNodeExpanded;
			global::System.Landix.And.Resource.Layout.LAB_COB_TreeNodeCheck = global::DORTATIX.Resource.Layout.LAB_COB_TreeNodeCheck;
			global::System.Landix.And.Resource.Layout.zxingscanneractivitylayout = global::DORTATIX.Resource.Layout.zxingscanneractivitylayout;
			global::System.Landix.And.Resource.Layout.zxingscannerfragmentlayout = global::DORTATIX.Resource.Layout.zxingscannerfragmentlayout;
		}
        
        public partial class Animation {
            
            // aapt resource value: 0x7f040000
            public const int ANN_BaixoParaCimaIn = 2130968576;
            
            // aapt resource value: 0x7f040001
            public const int ANN_BaixoParaCimaOut = 2130968577;
            
            // aapt resource value: 0x7f040002
            public const int ANN_CimaParaBaixoIn = 2130968578;
            
            // aapt resource value: 0x7f040003
            public const int ANN_CimaParaBaixoOut = 2130968579;
            
            static Animation() {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }
            
            private Animation() {
            }
        }
        
        public partial class Array {
            
            // aapt resource value: 0x7f080000
            public const int stra_diasSemanaCompleta = 2131230720;
            
            // aapt resource value: 0x7f08000b
            public const int stra_estadosTodos = 2131230731;
            
            // aapt resource value: 0x7f080001
            public const int stra_idfSemana012 = 2131230721;
            
            // aapt resource value: 0x7f080002
            public const int stra_idfSemana12 = 2131230722;
            
            // aapt resource value: 0x7f080008
            public const int stra_meses = 2131230728;
            
            // aapt resource value: 0x7f080009
            public const int stra_mesesTodos = 2131230729;
            
            // aapt resource value: 0x7f080003
            public const int stra_tipoBuscaCliente = 2131230723;
            
            // aapt resource value: 0x7f080007
            public const int stra_tipoCampanha = 2131230727;
            
            // aapt resource value: 0x7f080004
            public const int stra_tipoFretePedido = 2131230724;
            
            // aapt resource value: 0x7f080006
            public const int stra_tipoMeta = 2131230726;
            
            // aapt resource value: 0x7f08000a
            public const int stra_tipoOperacao = 2131230730;
            
            // aapt resource value: 0x7f080005
            public const int stra_tipoPessoa = 2131230725;
            
            static Array() {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }
            
            private Array() {
            }
        }
        
        public partial class Attribute {
            
            // aapt resource value: 0x7f010010
            public const int ambientEnabled = 2130771984;
            
            // aapt resource value: 0x7f010014
            public const int buttonSize = 2130771988;
            
            // aapt resource value: 0x7f010001
            public const int cameraBearing = 2130771969;
            
            // aapt resource value: 0x7f010002
            public const int cameraTargetLat = 2130771970;
            
            // aapt resource value: 0x7f010003
            public const int cameraTargetLng = 2130771971;
            
            // aapt resource value: 0x7f010004
            public const int cameraTilt = 2130771972;
            
            // aapt resource value: 0x7f010005
            public const int cameraZoom = 2130771973;
            
            // aapt resource value: 0x7f010013
            public const int circleCrop = 2130771987;
            
            // aapt resource value: 0x7f010015
            public const int colorScheme = 2130771989;
            
            // aapt resource value: 0x7f010012
            public const int imageAspectRatio = 2130771986;
            
            // aapt resource value: 0x7f010011
            public const int imageAspectRatioAdjust = 2130771985;
            
            // aapt resource value: 0x7f010006
            public const int liteMode = 2130771974;
            
            // aapt resource value: 0x7f010000
            public const int mapType = 2130771968;
            
            // aapt resource value: 0x7f010016
            public const int scopeUris = 2130771990;
            
            // aapt resource value: 0x7f010007
            public const int uiCompass = 2130771975;
            
            // aapt resource value: 0x7f01000f
            public const int uiMapToolbar = 2130771983;
            
            // aapt resource value: 0x7f010008
            public const int uiRotateGestures = 2130771976;
            
            // aapt resource value: 0x7f010009
            public const int uiScrollGestures = 2130771977;
            
            // aapt resource value: 0x7f01000a
            public const int uiTiltGestures = 2130771978;
            
            // aapt resource value: 0x7f01000b
            public const int uiZoomControls = 2130771979;
            
            // aapt resource value: 0x7f01000c
            public const int uiZoomGestures = 2130771980;
            
            // aapt resource value: 0x7f01000d
            public const int useViewLifecycle = 2130771981;
            
            // aapt resource value: 0x7f01000e
            public const int zOrderOnTop = 2130771982;
            
            static Attribute() {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }
            
            private Attribute() {
            }
        }
        
        public partial class Color {
            
            // aapt resource value: 0x7f07002c
            public const int col_amarelo_padrao = 2131165228;
            
            // aapt resource value: 0x7f07001a
            public const int col_fundo_actionbar = 2131165210;
            
            // aapt resource value: 0x7f07001b
            public const int col_fundo_actionbar_bottom = 2131165211;
            
            // aapt resource value: 0x7f070016
            public const int col_fundo_claro = 2131165206;
            
            // aapt resource value: 0x7f070018
            public const int col_fundo_escuro = 2131165208;
            
            // aapt resource value: 0x7f070013
            public const int col_fundo_info_padrao = 2131165203;
            
            // aapt resource value: 0x7f070017
            public const int col_fundo_medio = 2131165207;
            
            // aapt resource value: 0x7f070015
            public const int col_fundo_muito_claro = 2131165205;
            
            // aapt resource value: 0x7f070019
            public const int col_fundo_muito_escuro = 2131165209;
            
            // aapt resource value: 0x7f070014
            public const int col_fundo_padrao = 2131165204;
            
            // aapt resource value: 0x7f070031
            public const int col_fundo_shadow = 2131165233;
            
            // aapt resource value: 0x7f070032
            public const int col_ltv_apl7 = 2131165234;
            
            // aapt resource value: 0x7f07002f
            public const int col_ltv_normal = 2131165231;
            
            // aapt resource value: 0x7f070030
            public const int col_ltv_pressionada = 2131165232;
            
            // aapt resource value: 0x7f070029
            public const int col_principal = 2131165225;
            
            // aapt resource value: 0x7f07002a
            public const int col_principal_dark = 2131165226;
            
            // aapt resource value: 0x7f070028
            public const int col_stroke_mural_informacoes = 2131165224;
            
            // aapt resource value: 0x7f07001c
            public const int col_texto_actionbar = 2131165212;
            
            // aapt resource value: 0x7f070021
            public const int col_texto_claro = 2131165217;
            
            // aapt resource value: 0x7f070023
            public const int col_texto_escuro = 2131165219;
            
            // aapt resource value: 0x7f070026
            public const int col_texto_logon = 2131165222;
            
            // aapt resource value: 0x7f070025
            public const int col_texto_logon_versao = 2131165221;
            
            // aapt resource value: 0x7f070022
            public const int col_texto_medio = 2131165218;
            
            // aapt resource value: 0x7f070020
            public const int col_texto_muito_claro = 2131165216;
            
            // aapt resource value: 0x7f070024
            public const int col_texto_muito_escuro = 2131165220;
            
            // aapt resource value: 0x7f07001f
            public const int col_texto_padrao = 2131165215;
            
            // aapt resource value: 0x7f07001e
            public const int col_texto_padrao_desabilitado = 2131165214;
            
            // aapt resource value: 0x7f070027
            public const int col_texto_splash = 2131165223;
            
            // aapt resource value: 0x7f07001d
            public const int col_texto_titulo_dialog = 2131165213;
            
            // aapt resource value: 0x7f07002b
            public const int col_verde_padrao = 2131165227;
            
            // aapt resource value: 0x7f07002e
            public const int col_vermelho = 2131165230;
            
            // aapt resource value: 0x7f07002d
            public const int col_vermelho_padrao = 2131165229;
            
            // aapt resource value: 0x7f070012
            public const int colb_divider = 2131165202;
            
            // aapt resource value: 0x7f070011
            public const int colb_pressed_item = 2131165201;
            
            // aapt resource value: 0x7f07003c
            public const int coln_azul_claro = 2131165244;
            
            // aapt resource value: 0x7f07003d
            public const int coln_azul_claro2 = 2131165245;
            
            // aapt resource value: 0x7f07003e
            public const int coln_azul_escuro1 = 2131165246;
            
            // aapt resource value: 0x7f07003f
            public const int coln_azul_escuro2 = 2131165247;
            
            // aapt resource value: 0x7f07003b
            public const int coln_azul_muito_claro = 2131165243;
            
            // aapt resource value: 0x7f070039
            public const int coln_botao_focus = 2131165241;
            
            // aapt resource value: 0x7f070038
            public const int coln_botao_normal = 2131165240;
            
            // aapt resource value: 0x7f07003a
            public const int coln_botao_pressionado = 2131165242;
            
            // aapt resource value: 0x7f070044
            public const int coln_branco = 2131165252;
            
            // aapt resource value: 0x7f070034
            public const int coln_cinza_claro = 2131165236;
            
            // aapt resource value: 0x7f070036
            public const int coln_cinza_escuro = 2131165238;
            
            // aapt resource value: 0x7f070035
            public const int coln_cinza_medio = 2131165237;
            
            // aapt resource value: 0x7f070033
            public const int coln_cinza_muito_claro = 2131165235;
            
            // aapt resource value: 0x7f070037
            public const int coln_cinza_muito_escuro = 2131165239;
            
            // aapt resource value: 0x7f070040
            public const int coln_modulo_mensagem_texto_claro = 2131165248;
            
            // aapt resource value: 0x7f070041
            public const int coln_modulo_mensagem_texto_medio = 2131165249;
            
            // aapt resource value: 0x7f070042
            public const int coln_texto_escuro = 2131165250;
            
            // aapt resource value: 0x7f070043
            public const int coln_texto_medio = 2131165251;
            
            // aapt resource value: 0x7f070008
            public const int common_action_bar_splitter = 2131165192;
            
            // aapt resource value: 0x7f070045
            public const int common_google_signin_btn_text_dark = 2131165253;
            
            // aapt resource value: 0x7f070009
            public const int common_google_signin_btn_text_dark_default = 2131165193;
            
            // aapt resource value: 0x7f07000b
            public const int common_google_signin_btn_text_dark_disabled = 2131165195;
            
            // aapt resource value: 0x7f07000c
            public const int common_google_signin_btn_text_dark_focused = 2131165196;
            
            // aapt resource value: 0x7f07000a
            public const int common_google_signin_btn_text_dark_pressed = 2131165194;
            
            // aapt resource value: 0x7f070046
            public const int common_google_signin_btn_text_light = 2131165254;
            
            // aapt resource value: 0x7f07000d
            public const int common_google_signin_btn_text_light_default = 2131165197;
            
            // aapt resource value: 0x7f07000f
            public const int common_google_signin_btn_text_light_disabled = 2131165199;
            
            // aapt resource value: 0x7f070010
            public const int common_google_signin_btn_text_light_focused = 2131165200;
            
            // aapt resource value: 0x7f07000e
            public const int common_google_signin_btn_text_light_pressed = 2131165198;
            
            // aapt resource value: 0x7f070047
            public const int common_plus_signin_btn_text_dark = 2131165255;
            
            // aapt resource value: 0x7f070000
            public const int common_plus_signin_btn_text_dark_default = 2131165184;
            
            // aapt resource value: 0x7f070002
            public const int common_plus_signin_btn_text_dark_disabled = 2131165186;
            
            // aapt resource value: 0x7f070003
            public const int common_plus_signin_btn_text_dark_focused = 2131165187;
            
            // aapt resource value: 0x7f070001
            public const int common_plus_signin_btn_text_dark_pressed = 2131165185;
            
            // aapt resource value: 0x7f070048
            public const int common_plus_signin_btn_text_light = 2131165256;
            
            // aapt resource value: 0x7f070004
            public const int common_plus_signin_btn_text_light_default = 2131165188;
            
            // aapt resource value: 0x7f070006
            public const int common_plus_signin_btn_text_light_disabled = 2131165190;
            
            // aapt resource value: 0x7f070007
            public const int common_plus_signin_btn_text_light_focused = 2131165191;
            
            // aapt resource value: 0x7f070005
            public const int common_plus_signin_btn_text_light_pressed = 2131165189;
            
            static Color() {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }
            
            private Color() {
            }
        }
        
        public partial class Dimension {
            
            // aapt resource value: 0x7f090008
            public const int btn_flat_corner_radius = 2131296264;
            
            // aapt resource value: 0x7f09000c
            public const int btn_flat_margin = 2131296268;
            
            // aapt resource value: 0x7f09000a
            public const int btn_flat_min_height = 2131296266;
            
            // aapt resource value: 0x7f090009
            public const int btn_flat_min_width = 2131296265;
            
            // aapt resource value: 0x7f09000b
            public const int btn_flat_padding = 2131296267;
            
            // aapt resource value: 0x7f090005
            public const int dim_btn_pac = 2131296261;
            
            // aapt resource value: 0x7f090006
            public const int dim_heightActionBar = 2131296262;
            
            // aapt resource value: 0x7f090004
            public const int dim_ltv_altura_linha_padrao = 2131296260;
            
            // aapt resource value: 0x7f090003
            public const int dim_ltv_buscaAvancada_altura_linha = 2131296259;
            
            // aapt resource value: 0x7f090000
            public const int dim_ltv_clientes_altura_linha = 2131296256;
            
            // aapt resource value: 0x7f090002
            public const int dim_ltv_legendaCores_altura_linha = 2131296258;
            
            // aapt resource value: 0x7f090001
            public const int dim_ltv_produtos_altura_linha = 2131296257;
            
            // aapt resource value: 0x7f090007
            public const int dim_minHeightBotaoHome = 2131296263;
            
            // aapt resource value: 0x7f090023
            public const int dimn_btn_inferior_width = 2131296291;
            
            // aapt resource value: 0x7f09001b
            public const int dimn_btn_padraoPadding = 2131296283;
            
            // aapt resource value: 0x7f090013
            public const int dimn_gdv_espacamento = 2131296275;
            
            // aapt resource value: 0x7f090024
            public const int dimn_glr_miniatuaras = 2131296292;
            
            // aapt resource value: 0x7f09001c
            public const int dimn_lay_padding = 2131296284;
            
            // aapt resource value: 0x7f090021
            public const int dimn_ltv_simples = 2131296289;
            
            // aapt resource value: 0x7f090025
            public const int dimn_marginRotaInicialLogon = 2131296293;
            
            // aapt resource value: 0x7f090020
            public const int dimn_minSide_muralInformacoes = 2131296288;
            
            // aapt resource value: 0x7f09001e
            public const int dimn_padding_muralInformacoes = 2131296286;
            
            // aapt resource value: 0x7f09001d
            public const int dimn_radius_muralInformacoes = 2131296285;
            
            // aapt resource value: 0x7f09001f
            public const int dimn_stroke_muralInformacoes = 2131296287;
            
            // aapt resource value: 0x7f09001a
            public const int dimn_tab_bottom = 2131296282;
            
            // aapt resource value: 0x7f090014
            public const int dimn_tab_espaco = 2131296276;
            
            // aapt resource value: 0x7f090015
            public const int dimn_tab_espacoMaior = 2131296277;
            
            // aapt resource value: 0x7f090016
            public const int dimn_tab_espacoTop = 2131296278;
            
            // aapt resource value: 0x7f090018
            public const int dimn_tab_height = 2131296280;
            
            // aapt resource value: 0x7f090017
            public const int dimn_tab_raioCanto = 2131296279;
            
            // aapt resource value: 0x7f090019
            public const int dimn_tab_top = 2131296281;
            
            // aapt resource value: 0x7f090011
            public const int dimn_texto_grande = 2131296273;
            
            // aapt resource value: 0x7f090010
            public const int dimn_texto_medio = 2131296272;
            
            // aapt resource value: 0x7f090012
            public const int dimn_texto_muito_grande = 2131296274;
            
            // aapt resource value: 0x7f09000e
            public const int dimn_texto_muito_pequeno = 2131296270;
            
            // aapt resource value: 0x7f09000d
            public const int dimn_texto_padrao = 2131296269;
            
            // aapt resource value: 0x7f09000f
            public const int dimn_texto_pequeno = 2131296271;
            
            // aapt resource value: 0x7f090026
            public const int dims_texto_padrao = 2131296294;
            
            // aapt resource value: 0x7f090027
            public const int dims_texto_pequeno = 2131296295;
            
            // aapt resource value: 0x7f090022
            public const int resn_texto_normal = 2131296290;
            
            static Dimension() {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }
            
            private Dimension() {
            }
        }
		
        public partial class Drawable {
            
            // aapt resource value: 0x7f020000
            public const int common_full_open_on_phone = 2130837504;
            
            // aapt resource value: 0x7f020001
            public const int common_google_signin_btn_icon_dark = 2130837505;
            
            // aapt resource value: 0x7f020002
            public const int common_google_signin_btn_icon_dark_disabled = 2130837506;
            
            // aapt resource value: 0x7f020003
            public const int common_google_signin_btn_icon_dark_focused = 2130837507;
            
            // aapt resource value: 0x7f020004
            public const int common_google_signin_btn_icon_dark_normal = 2130837508;
            
            // aapt resource value: 0x7f020005
            public const int common_google_signin_btn_icon_dark_pressed = 2130837509;
            
            // aapt resource value: 0x7f020006
            public const int common_google_signin_btn_icon_light = 2130837510;
            
            // aapt resource value: 0x7f020007
            public const int common_google_signin_btn_icon_light_disabled = 2130837511;
            
            // aapt resource value: 0x7f020008
            public const int common_google_signin_btn_icon_light_focused = 2130837512;
            
            // aapt resource value: 0x7f020009
            public const int common_google_signin_btn_icon_light_normal = 2130837513;
            
            // aapt resource value: 0x7f02000a
            public const int common_google_signin_btn_icon_light_pressed = 2130837514;
            
            // aapt resource value: 0x7f02000b
            public const int common_google_signin_btn_text_dark = 2130837515;
            
            // aapt resource value: 0x7f02000c
            public const int common_google_signin_btn_text_dark_disabled = 2130837516;
            
            // aapt resource value: 0x7f02000d
            public const int common_google_signin_btn_text_dark_focused = 2130837517;
            
            // aapt resource value: 0x7f02000e
            public const int common_google_signin_btn_text_dark_normal = 2130837518;
            
            // aapt resource value: 0x7f02000f
            public const int common_google_signin_btn_text_dark_pressed = 2130837519;
            
            // aapt resource value: 0x7f020010
            public const int common_google_signin_btn_text_light = 2130837520;
            
            // aapt resource value: 0x7f020011
            public const int common_google_signin_btn_text_light_disabled = 2130837521;
            
            // aapt resource value: 0x7f020012
            public const int common_google_signin_btn_text_light_focused = 2130837522;
            
            // aapt resource value: 0x7f020013
            public const int common_google_signin_btn_text_light_normal = 2130837523;
            
            // aapt resource value: 0x7f020014
            public const int common_google_signin_btn_text_light_pressed = 2130837524;
            
            // aapt resource value: 0x7f020015
            public const int common_ic_googleplayservices = 2130837525;
            
            // aapt resource value: 0x7f020016
            public const int common_plus_signin_btn_icon_dark = 2130837526;
            
            // aapt resource value: 0x7f020017
            public const int common_plus_signin_btn_icon_dark_disabled = 2130837527;
            
            // aapt resource value: 0x7f020018
            public const int common_plus_signin_btn_icon_dark_focused = 2130837528;
            
            // aapt resource value: 0x7f020019
            public const int common_plus_signin_btn_icon_dark_normal = 2130837529;
            
            // aapt resource value: 0x7f02001a
            public const int common_plus_signin_btn_icon_dark_pressed = 2130837530;
            
            // aapt resource value: 0x7f02001b
            public const int common_plus_signin_btn_icon_light = 2130837531;
            
            // aapt resource value: 0x7f02001c
            public const int common_plus_signin_btn_icon_light_disabled = 2130837532;
            
            // aapt resource value: 0x7f02001d
            public const int common_plus_signin_btn_icon_light_focused = 2130837533;
            
            // aapt resource value: 0x7f02001e
            public const int common_plus_signin_btn_icon_light_normal = 2130837534;
            
            // aapt resource value: 0x7f02001f
            public const int common_plus_signin_btn_icon_light_pressed = 2130837535;
            
            // aapt resource value: 0x7f020020
            public const int common_plus_signin_btn_text_dark = 2130837536;
            
            // aapt resource value: 0x7f020021
            public const int common_plus_signin_btn_text_dark_disabled = 2130837537;
            
            // aapt resource value: 0x7f020022
            public const int common_plus_signin_btn_text_dark_focused = 2130837538;
            
            // aapt resource value: 0x7f020023
            public const int common_plus_signin_btn_text_dark_normal = 2130837539;
            
            // aapt resource value: 0x7f020024
            public const int common_plus_signin_btn_text_dark_pressed = 2130837540;
            
            // aapt resource value: 0x7f020025
            public const int common_plus_signin_btn_text_light = 2130837541;
            
            // aapt resource value: 0x7f020026
            public const int common_plus_signin_btn_text_light_disabled = 2130837542;
            
            // aapt resource value: 0x7f020027
            public const int common_plus_signin_btn_text_light_focused = 2130837543;
            
            // aapt resource value: 0x7f020028
            public const int common_plus_signin_btn_text_light_normal = 2130837544;
            
            // aapt resource value: 0x7f020029
            public const int common_plus_signin_btn_text_light_pressed = 2130837545;
            
            // aapt resource value: 0x7f02002a
            public const int DR_gradient_Padrao = 2130837546;
            
            // aapt resource value: 0x7f02002b
            public const int DR_gradient_PadraoInvertido = 2130837547;
            
            // aapt resource value: 0x7f02002c
            public const int DR_layer_lnl_Shadow = 2130837548;
            
            // aapt resource value: 0x7f02002d
            public const int DR_layer_tab_Normal = 2130837549;
            
            // aapt resource value: 0x7f02002e
            public const int DR_layer_tab_Pressionada = 2130837550;
            
            // aapt resource value: 0x7f02002f
            public const int DR_layer_tab_Selecionada = 2130837551;
            
            // aapt resource value: 0x7f020030
            public const int DR_selector_btn_Amarelo = 2130837552;
            
            // aapt resource value: 0x7f020031
            public const int DR_selector_btn_Branco = 2130837553;
            
            // aapt resource value: 0x7f020032
            public const int DR_selector_btn_Flat = 2130837554;
            
            // aapt resource value: 0x7f020033
            public const int DR_selector_btn_Home = 2130837555;
            
            // aapt resource value: 0x7f020034
            public const int DR_selector_btn_PAC = 2130837556;
            
            // aapt resource value: 0x7f020035
            public const int DR_selector_btn_Padrao = 2130837557;
            
            // aapt resource value: 0x7f020036
            public const int DR_selector_btn_Verde = 2130837558;
            
            // aapt resource value: 0x7f020037
            public const int DR_selector_btn_Vermelho = 2130837559;
            
            // aapt resource value: 0x7f020038
            public const int DR_selector_ckb_Padrao = 2130837560;
            
            // aapt resource value: 0x7f020039
            public const int DR_selector_edt_Logon = 2130837561;
            
            // aapt resource value: 0x7f02003a
            public const int DR_selector_edt_Padrao = 2130837562;
            
            // aapt resource value: 0x7f02003b
            public const int DR_selector_ibt_Busca = 2130837563;
            
            // aapt resource value: 0x7f02003c
            public const int DR_selector_ibt_OcultaDown = 2130837564;
            
            // aapt resource value: 0x7f02003d
            public const int DR_selector_ibt_OcultaUp = 2130837565;
            
            // aapt resource value: 0x7f02003e
            public const int DR_selector_ltv_Padrao = 2130837566;
            
            // aapt resource value: 0x7f02003f
            public const int DR_selector_rbt_Padrao = 2130837567;
            
            // aapt resource value: 0x7f020040
            public const int DR_selector_spn_Padrao = 2130837568;
            
            // aapt resource value: 0x7f020041
            public const int DR_selector_tab_Indicator = 2130837569;
            
            // aapt resource value: 0x7f020042
            public const int DR_selector_txt_Padrao = 2130837570;
            
            // aapt resource value: 0x7f020043
            public const int DR_shape_dialog_Padrao = 2130837571;
            
            // aapt resource value: 0x7f020044
            public const int DR_shape_txt_OvalMsgActionBar = 2130837572;
            
            // aapt resource value: 0x7f020045
            public const int DRB_selector_PressedItem = 2130837573;
            
            // aapt resource value: 0x7f020046
            public const int DRN_rotate_pgb_Padrao = 2130837574;
            
            // aapt resource value: 0x7f020047
            public const int DRN_selector_edt_PadraoSemFocus = 2130837575;
            
            // aapt resource value: 0x7f020048
            public const int DRN_selector_ibt_CatalogoAddRemove = 2130837576;
            
            // aapt resource value: 0x7f020049
            public const int DRN_selector_ibt_CatalogoRemove = 2130837577;
            
            // aapt resource value: 0x7f02004a
            public const int DRN_selector_lay_Padrao = 2130837578;
            
            // aapt resource value: 0x7f02004b
            public const int DRN_selector_lnl_AlertDialog = 2130837579;
            
            // aapt resource value: 0x7f02004c
            public const int DRN_shape_pgb_Padrao = 2130837580;
            
            // aapt resource value: 0x7f02004d
            public const int DRN_view_button = 2130837581;
            
            // aapt resource value: 0x7f02004e
            public const int png_anexo = 2130837582;
            
            // aapt resource value: 0x7f02004f
            public const int png_arquivo = 2130837583;
            
            // aapt resource value: 0x7f020050
            public const int png_arrow_right = 2130837584;
            
            // aapt resource value: 0x7f020051
            public const int png_b_treeNodeCollapsed = 2130837585;

            // aapt resource value: 0x7f020052
            public const int png_b_treeNodeExpanded = 2130837586;

            // aapt resource value: 0x7f020053
            public const int png_backup_abrir = 2130837587;

            // aapt resource value: 0x7f020054
            public const int png_btn_aprovar_ativado = 2130837588;

            // aapt resource value: 0x7f020055
            public const int png_btn_aprovar_desativado = 2130837589;

            // aapt resource value: 0x7f020056
            public const int png_btn_check_off = 2130837590;

            // aapt resource value: 0x7f020057
            public const int png_btn_check_off_disabled = 2130837591;

            // aapt resource value: 0x7f020058
            public const int png_btn_check_off_pressed = 2130837592;

            // aapt resource value: 0x7f020059
            public const int png_btn_check_on = 2130837593;

            // aapt resource value: 0x7f02005a
            public const int png_btn_check_on_disabled = 2130837594;

            // aapt resource value: 0x7f02005b
            public const int png_btn_check_on_pressed = 2130837595;

            // aapt resource value: 0x7f02005c
            public const int png_btn_menu = 2130837596;

            // aapt resource value: 0x7f02005d
            public const int png_btn_radio_off = 2130837597;

            // aapt resource value: 0x7f02005e
            public const int png_btn_radio_off_disabled = 2130837598;

            // aapt resource value: 0x7f02005f
            public const int png_btn_radio_off_pressed = 2130837599;

            // aapt resource value: 0x7f020060
            public const int png_btn_radio_on = 2130837600;

            // aapt resource value: 0x7f020061
            public const int png_btn_radio_on_disabled = 2130837601;

            // aapt resource value: 0x7f020062
            public const int png_btn_radio_on_pressed = 2130837602;

            // aapt resource value: 0x7f020063
            public const int png_btn_reprovar_ativado = 2130837603;

            // aapt resource value: 0x7f020064
            public const int png_btn_reprovar_desativado = 2130837604;

            // aapt resource value: 0x7f020065
            public const int png_btnAdicionar = 2130837605;

            // aapt resource value: 0x7f020066
            public const int png_btnAjuda = 2130837606;

            // aapt resource value: 0x7f020067
            public const int png_btnBusca = 2130837607;

            // aapt resource value: 0x7f020068
            public const int png_btnBuscaBlack = 2130837608;

            // aapt resource value: 0x7f020069
            public const int png_btnCatalogo = 2130837609;

            // aapt resource value: 0x7f02006a
            public const int png_btnCodBarras = 2130837610;

            // aapt resource value: 0x7f02006b
            public const int png_btnConfirmar = 2130837611;

            // aapt resource value: 0x7f02006c
            public const int png_btnDescontoCascata = 2130837612;

            // aapt resource value: 0x7f02006d
            public const int png_btnDividir = 2130837613;

            // aapt resource value: 0x7f02006e
            public const int png_btnEditar = 2130837614;

            // aapt resource value: 0x7f02006f
            public const int png_btnEditarPedido = 2130837615;

            // aapt resource value: 0x7f020070
            public const int png_btnExcluir = 2130837616;

            // aapt resource value: 0x7f020071
            public const int png_btnExcluirPedido = 2130837617;

            // aapt resource value: 0x7f020072
            public const int png_btnFiltro = 2130837618;

            // aapt resource value: 0x7f020073
            public const int png_btnImagensItem = 2130837619;

            // aapt resource value: 0x7f020074
            public const int png_btnImprimirPedido = 2130837620;

            // aapt resource value: 0x7f020075
            public const int png_btnInfo = 2130837621;

            // aapt resource value: 0x7f020076
            public const int png_btnMais = 2130837622;

            // aapt resource value: 0x7f020077
            public const int png_btnMenos = 2130837623;

            // aapt resource value: 0x7f020078
            public const int png_btnMensagem = 2130837624;

            // aapt resource value: 0x7f020079
            public const int png_btnMicrofone = 2130837625;

            // aapt resource value: 0x7f02007a
            public const int png_btnMotNaoPesquisa = 2130837626;

            // aapt resource value: 0x7f02007b
            public const int png_btnNovoPedido = 2130837627;

            // aapt resource value: 0x7f02007c
            public const int png_btnPlay = 2130837628;

            // aapt resource value: 0x7f02007d
            public const int png_btnRemover = 2130837629;

            // aapt resource value: 0x7f02007e
            public const int png_btnResumoPedido = 2130837630;

            // aapt resource value: 0x7f02007f
            public const int png_btnSincronizarPedidosAprovacao = 2130837631;

            // aapt resource value: 0x7f020080
            public const int png_bumerangues = 2130837632;

            // aapt resource value: 0x7f020081
            public const int png_catalogoAddRemoveOff = 2130837633;

            // aapt resource value: 0x7f020082
            public const int png_catalogoAddRemoveOffPressed = 2130837634;

            // aapt resource value: 0x7f020083
            public const int png_catalogoAddRemoveOn = 2130837635;

            // aapt resource value: 0x7f020084
            public const int png_catalogoAddRemoveOnPressed = 2130837636;

            // aapt resource value: 0x7f020085
            public const int png_catalogoAjuda = 2130837637;

            // aapt resource value: 0x7f020086
            public const int png_catalogoIcone = 2130837638;

            // aapt resource value: 0x7f020087
            public const int png_catalogoLegendaSemImagem = 2130837639;

            // aapt resource value: 0x7f020088
            public const int png_catalogoMaximizar = 2130837640;

            // aapt resource value: 0x7f020089
            public const int png_catalogoNegociado = 2130837641;

            // aapt resource value: 0x7f02008a
            public const int png_catalogoPromocao = 2130837642;

            // aapt resource value: 0x7f02008b
            public const int png_catalogoRestaurar = 2130837643;

            // aapt resource value: 0x7f02008c
            public const int png_circle_green = 2130837644;

            // aapt resource value: 0x7f02008d
            public const int png_circle_grey = 2130837645;

            // aapt resource value: 0x7f02008e
            public const int png_confirmar = 2130837646;

            // aapt resource value: 0x7f02008f
            public const int png_desejadoNegociado = 2130837647;

            // aapt resource value: 0x7f020090
            public const int png_desejadoPromocao = 2130837648;

            // aapt resource value: 0x7f020091
            public const int png_desejadoRemover = 2130837649;

            // aapt resource value: 0x7f020092
            public const int png_desejadoRemoverPressed = 2130837650;

            // aapt resource value: 0x7f020093
            public const int png_dialogAlerta = 2130837651;

            // aapt resource value: 0x7f020094
            public const int png_dialogErro = 2130837652;

            // aapt resource value: 0x7f020095
            public const int png_dialogInfo = 2130837653;

            // aapt resource value: 0x7f020096
            public const int png_dialogSucesso = 2130837654;

            // aapt resource value: 0x7f020097
            public const int png_digiteParaBuscar = 2130837655;

            // aapt resource value: 0x7f020098
            public const int png_down = 2130837656;

            // aapt resource value: 0x7f020099
            public const int png_downUp = 2130837657;

            // aapt resource value: 0x7f02009a
            public const int png_edt_chaves = 2130837658;

            // aapt resource value: 0x7f02009b
            public const int png_edt_padraodisabled = 2130837659;

            // aapt resource value: 0x7f02009c
            public const int png_edt_padraonormal = 2130837660;

            // aapt resource value: 0x7f02009d
            public const int png_edt_padraopressed = 2130837661;

            // aapt resource value: 0x7f02009e
            public const int png_edt_padraoselected = 2130837662;

            // aapt resource value: 0x7f02009f
            public const int png_edt_padraoselectedpressed = 2130837663;

            // aapt resource value: 0x7f0200a0
            public const int png_edt_usuario = 2130837664;

            // aapt resource value: 0x7f0200a1
            public const int png_envelope = 2130837665;

            // aapt resource value: 0x7f0200a2
            public const int png_home = 2130837666;

            // aapt resource value: 0x7f0200a3
            public const int png_homeAdminVenda = 2130837667;

            // aapt resource value: 0x7f0200a4
            public const int png_homeAprovacaoPedidos = 2130837668;

            // aapt resource value: 0x7f0200a5
            public const int png_homeAtualizarRetornos = 2130837669;

            // aapt resource value: 0x7f0200a6
            public const int png_homeAtualizarSistema = 2130837670;

            // aapt resource value: 0x7f0200a7
            public const int png_homeCapa = 2130837671;

            // aapt resource value: 0x7f0200a8
            public const int png_homeCargaCompleta = 2130837672;

            // aapt resource value: 0x7f0200a9
            public const int png_homeCargaParcial = 2130837673;

            // aapt resource value: 0x7f0200aa
            public const int png_homeClientes = 2130837674;

            // aapt resource value: 0x7f0200ab
            public const int png_homeClientesAtualizar = 2130837675;

            // aapt resource value: 0x7f0200ac
            public const int png_homeConfigurarBackup = 2130837676;

            // aapt resource value: 0x7f0200ad
            public const int png_homeConfigurarConexao = 2130837677;

            // aapt resource value: 0x7f0200ae
            public const int png_homeDadosPendentes = 2130837678;

            // aapt resource value: 0x7f0200af
            public const int png_homeDescargaPendente = 2130837679;

            // aapt resource value: 0x7f0200b0
            public const int png_homeDescarregar = 2130837680;

            // aapt resource value: 0x7f0200b1
            public const int png_homeReenviarDescarga = 2130837681;

            // aapt resource value: 0x7f0200b2
            public const int png_homeRetorno = 2130837682;

            // aapt resource value: 0x7f0200b3
            public const int png_homeSolCarga = 2130837683;

            // aapt resource value: 0x7f0200b4
            public const int png_homeSolParcial = 2130837684;

            // aapt resource value: 0x7f0200b5
            public const int png_homeTrocarRota = 2130837685;

            // aapt resource value: 0x7f0200b6
            public const int png_iconeApp = 2130837686;

            // aapt resource value: 0x7f0200b7
            public const int png_impressora = 2130837687;

            // aapt resource value: 0x7f0200b8
            public const int png_info = 2130837688;

            // aapt resource value: 0x7f0200b9
            public const int png_ltv_exibeInfos = 2130837689;

            // aapt resource value: 0x7f0200ba
            public const int png_ltv_ocultaInfos = 2130837690;

            // aapt resource value: 0x7f0200bb
            public const int png_manutencao = 2130837691;

            // aapt resource value: 0x7f0200bc
            public const int png_marker = 2130837692;

            // aapt resource value: 0x7f0200bd
            public const int png_mensagemAdd = 2130837693;

            // aapt resource value: 0x7f0200be
            public const int png_mnv = 2130837694;

            // aapt resource value: 0x7f0200bf
            public const int png_next = 2130837695;

            // aapt resource value: 0x7f0200c0
            public const int png_ocultaDownNormal = 2130837696;

            // aapt resource value: 0x7f0200c1
            public const int png_ocultaUpNormal = 2130837697;

            // aapt resource value: 0x7f0200c2
            public const int png_pacCadastroCliente = 2130837698;

            // aapt resource value: 0x7f0200c3
            public const int png_pacCadastroEndereco = 2130837699;

            // aapt resource value: 0x7f0200c4
            public const int png_pacConsultarPrecoEstoque = 2130837700;

            // aapt resource value: 0x7f0200c5
            public const int png_pacConsultarPrecos = 2130837701;

            // aapt resource value: 0x7f0200c6
            public const int png_pacContatos = 2130837702;

            // aapt resource value: 0x7f0200c7
            public const int png_pacCopiarPedido = 2130837703;

            // aapt resource value: 0x7f0200c8
            public const int png_pacDiasVisita = 2130837704;

            // aapt resource value: 0x7f0200c9
            public const int png_pacHistoricoEventos = 2130837705;

            // aapt resource value: 0x7f0200ca
            public const int png_pacLevantarEstoque = 2130837706;

            // aapt resource value: 0x7f0200cb
            public const int png_pacMotivoNaoVenda = 2130837707;

            // aapt resource value: 0x7f0200cc
            public const int png_pacPedido = 2130837708;

            // aapt resource value: 0x7f0200cd
            public const int png_pacSituacaoCliente = 2130837709;

            // aapt resource value: 0x7f0200ce
            public const int png_pasta = 2130837710;

            // aapt resource value: 0x7f0200cf
            public const int png_pedido = 2130837711;

            // aapt resource value: 0x7f0200d0
            public const int png_pedidoOrcamento = 2130837712;

            // aapt resource value: 0x7f0200d1
            public const int png_pesquisaObrigatoria = 2130837713;

            // aapt resource value: 0x7f0200d2
            public const int png_pesquisaPergAnt = 2130837714;

            // aapt resource value: 0x7f0200d3
            public const int png_pesquisaProxiPerg = 2130837715;

            // aapt resource value: 0x7f0200d4
            public const int png_pesquisar = 2130837716;

            // aapt resource value: 0x7f0200d5
            public const int png_pesquisaresumo = 2130837717;

            // aapt resource value: 0x7f0200d6
            public const int png_postIt = 2130837718;

            // aapt resource value: 0x7f0200d7
            public const int png_prior = 2130837719;

            // aapt resource value: 0x7f0200d8
            public const int png_prodConcorrente = 2130837720;

            // aapt resource value: 0x7f0200d9
            public const int png_prodDesejado = 2130837721;

            // aapt resource value: 0x7f0200da
            public const int png_prodPositivado = 2130837722;

            // aapt resource value: 0x7f0200db
            public const int png_rbt_backup_off = 2130837723;

            // aapt resource value: 0x7f0200dc
            public const int png_rbt_backup_on = 2130837724;

            // aapt resource value: 0x7f0200dd
            public const int png_semImagemCatalogo = 2130837725;

            // aapt resource value: 0x7f0200de
            public const int png_semImagemLista = 2130837726;

            // aapt resource value: 0x7f0200df
            public const int png_Similar = 2130837727;

            // aapt resource value: 0x7f0200e0
            public const int png_splash = 2130837728;

            // aapt resource value: 0x7f0200e1
            public const int png_splash_beta = 2130837729;

            // aapt resource value: 0x7f0200e2
            public const int png_spn_padraodisabled = 2130837730;

            // aapt resource value: 0x7f0200e3
            public const int png_spn_padraonormal = 2130837731;

            // aapt resource value: 0x7f0200e4
            public const int png_spn_padraopressed = 2130837732;

            // aapt resource value: 0x7f0200e5
            public const int png_spn_padraoselected = 2130837733;

            // aapt resource value: 0x7f0200e6
            public const int png_tipoarq_imagem = 2130837734;

            // aapt resource value: 0x7f0200e7
            public const int png_tipoarq_som = 2130837735;

            // aapt resource value: 0x7f0200e8
            public const int png_tipoarq_video = 2130837736;

            // aapt resource value: 0x7f0200e9
            public const int png_up = 2130837737;
            
            static Drawable() {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }
            
            private Drawable() {
            }
        }
    }
}
