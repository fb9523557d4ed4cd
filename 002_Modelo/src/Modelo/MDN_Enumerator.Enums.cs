using System;

namespace Modelo
{
    public delegate void DEN_Void();
    public delegate void DEN_VoidRecebeObject(object item);
    public delegate bool DEN_BoolRecebeString(string value);
    public delegate void DEN_AtualizaCallbackRegistro(string registro);
    public delegate void DEN_AtualizaCallbackTabela(string tabela);
    public delegate void DEN_AtualizaMsgStatusLMMC(string msgStatus);
    public delegate void DEN_AtualizaBarraStatusLMMC(int max, int progress);

    #region MDO_System

    public enum ENN_IdfSemana
    {
        IMPAR,
        PAR,
        SEMANAL
    }

    public enum ENN_IdfDiaSemana
    {
        /// <summary>
        /// Starts at 1 so that DOM=1 through SAB=7; CMP follows as 8.
        /// </summary>
        DOM = 1,
        SEG,
        TER,
        QUA,
        QUI,
        SEX,
        SAB,
        CMP
    }

    public enum ENN_AcaoPedido
    {
        ADICIONAR,
        EXCLUIR,
        INICIAR_CAMPANHA
    }

    public enum ENN_IdfCaixaMsg
    {
        ENTRADA,
        SAIDA,
        ENVIADA
    }

    public enum ENN_AcaoDireito
    {
        /// <summary>
        /// The values are bit flags and can be combined with OR; for example VISUALIZAR|EDITAR = 5.
        /// </summary>
        VISUALIZAR = 1,      // 0001
        INCLUIR = 2,         // 0010
        EDITAR = 4,          // 0100
        EXCLUIR = 8,         // 1000
        EXECUTAR = 16        // 0001 0000
    }

    public enum ENN_Mes
    {
        /// <summary>
        /// Starts at 1 so that each value equals the calendar month number, from Janeiro=1 to
        /// Dezembro=12.
        /// </summary>
        Janeiro = 1,
        Fevereiro,
        Março,
        Abril,
        Maio,
        Junho,
        Julho,
        Agosto,
        Setembro,
        Outubro,
        Novembro,
        Dezembro
    };

    public enum ENN_TipoFiltroRetorno
    {
        INICIAL,
        DATA_INICIAL,
        DATA_FINAL,
        CODIGO,
        DESCRICAO,
        FANTASIA,
        RAZAO,
        NUMERO_UNICO
    }

    public enum ENN_Generator
    {
        INC_TMVSLOG
       , INC_TMVSMSG
    }

    public enum EN_Generator
    {
        INC_TMVSCAB
        , INC_TMVOCLI
        , INC_TMVSLVCL
        , INC_TMVSMNVCL
        , INC_TMVSMECL
        , INC_TMVSESTATISTICA
        , INC_TMVSCLPESQ
        , INC_TMVOCONTATO
        , INC_TMVOENDCLI
        , INC_TMVOPROSPEC
        , INC_TMVSEQPGPS
    }

    public enum ENN_StatusPedido
    {
        /// <summary>
        /// The numbers are explicit: 5 is skipped, TRANSMITIDO_PARCIALMENTE is pinned to 6, and
        /// ALL=255 sits apart from the real statuses.
        /// </summary>
        FECHADO = 1,
        TRANSMITIDO,
        DESCARREGADO_VALIDACAO_ESTOQUE,
        DESCARREGADO,
        /// <summary>
        /// Renumbering would shift FECHADO_SALDO_FLEX_NEGATIVO, ABERTO and MINIMIZADO (7, 8, 9), so
        /// the explicit 6 must stay.
        /// </summary>
        TRANSMITIDO_PARCIALMENTE = 6,
        FECHADO_SALDO_FLEX_NEGATIVO,
        ABERTO,
        MINIMIZADO,
        ALL = 255
    }

    public enum ENN_TipoJustificativa
    {
        NAOVENDA,
        /// <summary>
        /// 1 is skipped: NAOVENDA=0, SEQUENCIAROTA=2, CONDPGTOESPECIAL=3.
        /// </summary>
        SEQUENCIAROTA = 2,
        CONDPGTOESPECIAL
    }

    public enum ENN_TipoSyncMsg
    {
        /// <summary>
        /// Starts at 1: RECEBER=1, ENVIAR=2, AMBOS=3.
        /// </summary>
        RECEBER = 1
        , ENVIAR
        , AMBOS
    }

    public enum ENN_TipoSistema
    {
        PRE_VENDA,
        PRONTA_ENTREGA
    }

    public enum ENN_Sistema
    {
        Nenhum,
        SSM,
        Manutencao
    }

    public enum ENN_IdfPlataforma
    {
        NENHUM,
        WHANDHELD,
        WINDOWS,
        WEB,
        ANDROID
    };

    #endregion

    #region Modulo Pedido

    public enum ENN_ModeloImpressora
    {
        Nenhuma,
        Datecs,
        Zebra_EPL,
        Epson_ESCP,
        Star_DP,
        Lukhan,
        Datamax,
        Leopardo_A7
    }

    public enum EN_EstadoPerguntas
    {
        PERGUNTA_RESPONDIDA = 1,
        PERGUNTA_NAO_RESPONDIDA,
        PERGUNTA_OBRIGATORIA
    }

    public enum EN_EstadoPesquisas
    {
        PESQUISA_FINALIZADA = 1,
        PESQUISA_INICIADA,
        PESQUISA_MOTIVO_NAO_PESQUISA,
        PESQUISA_PENDENTE,
        PESQUISA_OBRIGATORIA
    }

    public enum EN_ModuloPedido
    {
        /// <summary>
        /// INDEFINIDO=-1 puts MODULO_1 at 0 and MODULO_2 at 1.
        /// </summary>
        INDEFINIDO = -1,
        MODULO_1,
        MODULO_2
    }

    #endregion

    #region MDO_Modulos

    /// <summary>
    /// Tipos de situação do cliente
    /// </summary>
    public enum EN_ModulosSituacaoCliente
    {
        /// <summary>
        /// Situação geral do cliente
        /// </summary>
        GERAL,
        /// <summary>
        /// Detalhe de títulos em aberto do cliente
        /// </summary>
        TITULOS
    }
    #endregion

    #region MDO_Modulo

    public enum EN_Size
    {
        HEIGHT,
        WIDTH
    }

    public enum ENN_Size
    {
        HEIGHT,
        WIDTH
    }

    public enum EN_Modulos
    {
        /// <summary>
        /// Negative values mark the states with no module; the real modules start at 1000.
        /// </summary>
        INDEFINIDO = -2,
        NENHUM = -1
        ,
        /// <summary>
        /// The codes are explicit and have gaps (1037, 1056, 1062-1069, 1084), so a new entry needs
        /// its own unused number, not the next position.
        /// </summary>
        HOME = 1000
        , CLIENTES = 1001
        , CARGA_COMPLETA = 1002
        , DESCARREGAR = 1003
        , CARGA_PARCIAL = 1004
        , ATUALIZAR_SISTEMA = 1005
        , TROCAR_ROTA = 1006
        , REENVIAR_DESCARGA = 1007
        , CONFIGURAR_CONEXAO = 1008
        , CONFIGURAR_BACKUP = 1009
        , PEDIDO = 1010
        , MOTIVO_NAO_VENDA = 1011
        , MENSAGENS = 1012
        , CONSULTAR_PRECOS = 1013
        , CONSULTAR_RELATORIOS = 1014
        , REL_CARTEIRA_TITULOS = 1015
        , REL_PEDIDOS_A_FATURAR = 1016
        , REL_PEDIDOS_FATURADOS = 1017
        , REL_METAS_FATURAMENTO = 1018
        , REL_PEDIDOS_NAO_TRANSMIT = 1019
        , SITUACAO_CLIENTE = 1020
        , CADASTRO_CLIENTE = 1021
        , CADASTRO_CLIENTE_VIEW = 1022
        , CADASTRO_CLIENTE_INCLUIR = 1023
        , CADASTRO_CLIENTE_EDITAR = 1024
        , CADASTRO_CLIENTE_EXCLUIR = 1025
        , ITENS_NEGOCIADOS = 1026
        , ITENS_EM_PROMOCAO = 1027
        , VENDAS_ANTERIORES_PRODUTO = 1028
        , RESUMO_PEDIDO = 1029
        , CABECALHO_PEDIDO = 1030
        , EXCLUIR_PEDIDO = 1031
        , LOGON = 1032
        , MANTER_PEDIDOS = 1033
        , DESCONTO_COMISSAO = 1034
        , MANTER_AUDIO_VIDEO = 1035
        , HELP = 1036
        , SINCRONIZAR_MENSAGENS = 1038
        , BRINDES = 1039
        , CONSULTAR_ABA_PED_FATURADOS = 1040
        , CONSULTAR_ABA_TITULO = 1041
        , CONSULTAR_ABA_CREDITO = 1042
        , CONSULTAR_ABA_CADASTRO = 1043
        , CONSULTAR_ABA_PED_FAT = 1044
        , REL_DEBITO_CREDITO = 1045
        , RELATORIO_STATUS_PEDIDOS = 1046
        , MURAL_DE_INFORMACOES = 1047
        , REL_POSITIVACAO_CLIENTES = 1048
        , REL_POSITIVACAO_PRODUTOS = 1049
        , RETORNOS = 1050
        , REL_METAS_GRUPO = 1051
        , LOCALIZAR_CLIENTES = 1052
        , REL_CORTES = 1053
        , REL_OBJETIVOS_VENDEDOR = 1054
        , PESQUISA_PRECOS = 1055
        , VENDAS_ANTERIORES_CLIENTE = 1057
        , DESCONTO_POR_QUANTIDADE = 1058
        , VISAO_CATALOGO = 1059
        , CADASTRO_ENDERECO = 1060
        , INFORMACAO_EMPRESA = 1061
        , REL_DESEMPENHO_DIARIO = 1070
        , REL_DESEMPENHO_SEMANAL = 1071
        , REL_DESEMPENHO_HIERARQUIA = 1072
        , LEVANTAR_ESTOQUE = 1073
        , BUSCA_CLIENTE_RECEBEDOR = 1074
        , DIA_VISITA = 1075
        , VIS_IMAGENS_PRODUTO = 1076
        , DESCONTO_PE_PEDIDO = 1077
        , ATUALIZAR_RETORNOS = 1078
        , REL_CAMPANHAS = 1079
        , REL_DEMONSTRATIVO_PAG = 1080
        , REL_ALTERACOES_PRODUTOS = 1081
        , REL_DEVOLUCOES = 1082
        , REL_CARTEIRA_TITULOS_VEND = 1083
        , REL_SINTESE_VENDAS = 1085
        , CADASTRO_CONTATOS = 1086
        , REL_RESULTADO_CAMPANHA = 1087
        , ATUALIZAR_IMAGENS = 1088
        , REL_VEND_DEV_FAT = 1089
        , REL_COTA_PESO_FAM = 1090
        , PESQUISA_SURVEY = 1091
        , CLIENTE_PROSPECCAO = 1092
        , ATUALIZAR_PRECOS = 1093
        , ATUALIZAR_PRODUTOS = 1094
        , REL_CAMPANHAS_MENSAIS = 1095
        , ATUALIZAR_SIT_FIN_CLIENTE = 1096
        , SOLICITA_CARGA_COMPLETA = 1097
        , SOLICITA_CARGA_PARCIAL = 1098
        , ADMINISTRACAO_VENDAS = 1099
        , ADMIN_VENDA_CART_TITULOS = 1100
        , ADMIN_VENDA_CRTCA_PED_SG = 1101
        , ADMIN_VENDA_DEBI_CREDI = 1102
        , ADMIN_VENDA_DEMOSTRA_PGTO = 1103
        , ADMIN_VENDA_DESEMPENH_VIS = 1104
        , ADMIN_VENDA_META_FATUR = 1105
        , ADMIN_VENDA_META_GRP_PROD = 1106
        , ADMIN_VENDA_META_PRODUTO = 1107
        , ADMIN_VENDA_MTV_NAO_VENDA = 1108
        , ADMIN_VENDA_POSIT_PRODUTO = 1109
        , ADMIN_VENDA_RESULT_CAMPAN = 1110
        , ADMIN_VENDA_TOP_10 = 1111
        , ADMIN_VENDA_TRANMISSOES = 1112
        , ADMIN_VENDA_CAMP_MENSAL = 1113
        , HISTORICO_EVENTO_CLIENTE = 1114
        , CONSULTAR_PRECO_ESTOQUE = 1115
        , CONSULTAR_ABA_DEVOLUCOES = 1116
        , DIVISAO_QTDE_NEGOCIADA = 1117
        , ADMIN_VENDA_POSIT_CLIENTE = 1118
        , ADMIN_VENDA_CRTCA_PED_SAM = 1119
        , APROVACAO_PEDIDOS = 1120

    }

    public enum EN_ModulosBotoes
    {
        BTN_NONE,
        /// <summary>
        /// These button codes do not match the EN_Modulos values of the same name: for example
        /// BTN_HOME_CARGA_COMPLETA is 1000, while EN_Modulos.CARGA_COMPLETA is 1002.
        /// </summary>
        BTN_HOME_CARGA_COMPLETA = 1000
        , BTN_HOME_CLIENTES = 1001
        , BTN_HOME_CARGA_PARCIAL = 1002
        , BTN_HOME_DESCARREGAR = 1003
        , BTN_HOME_CONFIGURAR_CONEXAO = 1004
        , BTN_HOME_ATUALIZAR_SISTEMA = 1005
        , BTN_HOME_TROCAR_ROTA = 1006
        , BTN_HOME_REENVIAR_DESCARGA = 1007
        , BTN_HOME_CONFIGURAR_BACKUP = 1008
        , BTN_HOME_SAIR = 1009
        , BTN_CLIENTES_PEDIDO = 1012
        , BTN_CLIENTES_MOTIVO_NAO_VENDA = 1013
        , BTN_CLIENTES_CONSULTAR_CLIENTE = 1014
        , BTN_HOME_RETORNO = 1016
        , BTN_HOME_SOLICITA_CARGA_COMPLETA = 1017
        , BTN_HOME_SOLICITA_CARGA_PARCIAL = 1018
        , BTN_HOME_MODULO_ADMIN_VENDA = 1019
        , BTN_HOME_ATUALIZAR_RETORNOS = 1078
        , BTN_HOME_APROVACAO_PEDIDOS = 1120
        , BTN_HOME_CHECK_PRICE_STOCK = 1121
    }

    public enum ENN_BotaoToolBar
    {
        FECHAR
        , MENSAGEM
        , AJUDA
        , BUSCA
        , CALCULADORA
        , CLIP
        , NENHUM
    }

    public enum ENN_AcaoBotao
    {
        CONFIRMAR
        , CANCELAR
        , ENVIAR
        , REENVIAR
        , SALVAR
        , VISUALIZAR
        , VOLTAR
        , NENHUMA
    }
    #endregion

    #region MDN_Imp

    public enum ENN_LarguraPagina
    {
        /// <summary>
        /// Starts at 1: 3 inches=1, 4 inches=2.
        /// </summary>
        POLEGADAS_3 = 1,
        POLEGADAS_4
    }

    public enum ENN_Linguagem
    {
        /// <summary>
        /// Starts at 1: ESCP=1, EPL=2, ZPL=3.
        /// </summary>
        ESCP = 1,
        EPL,
        ZPL
    }

    public enum ENN_CodigoBarras_PosicaoHRI
    {
        NaoImprime,
        Acima,
        Abaixo,
        AcimaEEmbaixo
    }

    public enum ENN_TipoCodigoBarras
    {
        UPCA,
        UPCE,
        EAN8,
        EAN13,
        ITF,
        CODBAR,
        CODE39,
        CODE93,
        CODE128,
        CODE128Auto
    }

    public enum ENN_TipoCodigoBarras2D
    {
        PDF417,
        QRCode
    }

    public enum ENN_TipoPDF417
    {
        Padrao,
        Truncar
    }

    public enum ENN_PDF417_ModoEncode
    {
        Automatico,
        Binario
    }
    #endregion

    #region MDO_Pedido

    public enum ENN_TipoPessoa
    {
        INDEFINIDO,
        FISICA,
        JURIDICA
    }

    public enum EN_TipoPesquisa
    {
        FLUXO_CONDICIONAL,
        LISTA_PERGUNTAS
    }

    public enum EN_TipoDadoPergunta
    {
        NENHUM,
        INTEIRO,
        DECIMAL,
        DATA,
        TEXTO,
        HORA,
        LISTA
    }

    public enum EN_IdfSelecaoTabelaPreco
    {
        PEDIDO,
        ITEM
    }

    public enum EN_MargemMinima
    {
        TABELA_MARGEM_MIN,
        TABELA_PRACA_CLI
    }

    public enum EN_IdfTipoPerfil
    {
        MW,
        SSM,
        SSU
    }

    /// <summary>
    /// The values are grouped in bands: 1xx and 2xx for client states, 3xx and 4xx for product
    /// states, 5xx for survey items, 6xx for further product states, 7xx for bonuses and 13xx for
    /// approvals. The MD1 and MD2 suffixes match EN_ModuloPedido.
    /// </summary>
    public enum EN_EstadoAplicacao
    {
        NONE = 0,

        /// <summary>
        /// Cliente pendente no pedido - Mostrar o nome do cliente do pedido.
        /// </summary>
        CLIENTE_PEDIDO_MD1 = 100,

        /// <summary>
        /// Cliente com motivo de não venda - Mostrar somente motivo de não venda. (Obs.:Algumas condições para abrir esse status: "Configuração Aceitar Atendimento Posterior Motivo Não Venda Não Transmitido", "Helper do Cliente exibe motivo de não venda pendente").
        /// </summary>
        CLIENTE_MOTIVO_MD1 = 101,

        /// <summary>
        /// Cliente Inativo - Mostrar somente o motivo de inativação. (Obs.:Algumas condições para abrir esse status: "Configuração Histórico de Alterações Cadastrais do Cliente" = 2, "Configuração Campanha de Desconto Rentabilidade Ativa" = 1, "Configuração Campanha de Desconto Verifica Positivação do Cliente" = 1, "Helper do Cliente exibe Inativo" ).
        /// </summary>
        CLIENTE_BLOQUEADO_MD1 = 102,

        /// <summary>
        /// Cliente com limite negativo - Mostrar somente limite negativo. (Obs.:Algumas condições para abrir esse status: "Configuração Aceitar Pedido Com Limite Negativo" = 2, "Configuração Aceitar Pedido Com Limite Negativo" = 3, "Configuração Aceitar Atendimento Posterior Limite Negativo Não Transmitido" = 1, "Configuração Valida Crítica Pedido Titulos Vencidos" = 2, "Configuração Valida Crítica Pedido Titulos Vencidos" = 3, "Helper do Cliente exibe estourado" ).
        /// </summary>
        CLIENTE_LIMITE_MD1 = 103,

        /// <summary>
        /// Cliente com títulos vencidos - Mostrar somente títulos vencidos. (Obs.:Algumas condições para abrir esse status: "Configuração Aceitar Pedido Com Titulos Vencidos" = 0, "Configuração Aceitar Pedido Com Titulos Vencidos" = 1, "Configuração Aceitar Atendimento Posterior Titulo Vencido Não Transmitido" = 1, "Configuração Valida Crítica Pedido Titulos Vencidos" = 1, "Configuração Valida Crítica Pedido Titulos Vencidos" = 3, "Helper do Cliente exibe vencido" ).
        /// </summary>
        CLIENTE_TITULO_VENCIDO_MD1 = 104,

        /// <summary>
        /// Cliente com Limite estourado - Mostrar somente limite estourado e títulos vencidos. (Obs.:Algumas condições para abrir esse status: "Configuração Aceitar Atendimento Posterior Titulo Vencido Não Transmitido" = 1, "Configuração Aceitar Atendimento Posterior Limite Negativo Não Transmitido" = 1, "Configuração Valida Crítica Pedido Titulos Vencidos" = 3, "Configuração Aceitar Pedido Com Limite Negativo" = 2, "Configuração Aceitar Pedido Com Titulos Vencidos" = 0, "Helper do Cliente exibe estourado" , "Helper do Cliente exibe vencido" ).
        /// </summary>
        CLIENTE_LIMITE_E_TITULO_VENCIDO_MD1 = 105,

        /// <summary>
        /// Cliente com Ruptura - Mostrar somente ruptura de estoque. (Obs.:Algumas condições para abrir esse status: "Configuração Aceitar Atendimento Posterior Pedidos Com Ruptura" = 1, "Configuração Considera Pré-venda Crítica Ruptura de Estoque" = 2, "Configuração Considera Pré-venda Crítica Ruptura de Estoque" = 3 ).
        /// </summary>
        CLIENTE_RUPTURA_MD1 = 106,

        /// <summary>
        /// Cliente com pedidos orçados - Mostrar somente quantidade de pedidos orçados. (Obs.:Considerar o cliente Online).
        /// </summary>
        CLIENTE_ORCAMENTO_MD1 = 107,

        /// <summary>
        /// Cliente sem pendência verificada - Mostrar somente o cliente sem pendências.
        /// </summary>
        CLIENTE_TOTALMENTEPOSITIVADO_MD1 = 108,

        /// <summary>
        /// Cliente com pendências verificada - Mostrar todas as informações de pendências. (Algumas condições: exibir pendências para Limite, Título vencido, orçamento).
        /// </summary>
        CLIENTE_PARCIALMENTEPOSITIVADO_MD1 = 109,

        /// <summary>
        /// Cliente sem compra verificada - Mostrar todas as informações de pendências e  ;"Sem Compras";(last touch). (Algumas condições: exibir pendências para Limite, Título vencido, orçamento.Determinar se o cliente tem alguma pendência para mostrar ;"sem compras";(last touch)).
        /// </summary>
        CLIENTE_NAOPOSITIVADO_MD1 = 110,

        /// <summary>
        /// Possui pesquisa obrigatória.
        /// </summary>
        CLIENTE_COM_PESQUISA = 111,

        /// <summary>
        /// Possui pesquisa obrigatória respondida.
        /// </summary>
        CLIENTE_COM_PESQUISA_RESPONDIDA = 112,

        /// <summary>
        /// Valida Atendimento Cliente.
        /// </summary>
        CLIENTE_ATENDIDO_NA_SEQUENCIA_DE_VISITA = 113,

        /// <summary>
        /// Cliente com Pedido(s) Transmitido(s).
        /// </summary>
        CLIENTE_PEDIDO_TRANSMITIDO = 114,

        /// <summary>
        /// Cliente pendente no pedido - Mostrar o nome do cliente pendente de pedido.
        /// </summary>
        CLIENTE_PEDIDO_MD2 = 200,

        /// <summary>
        /// Cliente com motivo de não venda - Mostrar somente motivo de não venda.(Algumas condições para abrir esse status: "Configuração Aceitar Atendimento Posterior Motivo Não Venda Não Transmitido").
        /// </summary>
        CLIENTE_MOTIVO_MD2 = 201,

        /// <summary>
        /// Cliente Inativo - Mostrar somente o motivo de inativação. (Algumas condições para abrir esse status: "Configuração Histórico de Alterações Cadastrais do Cliente" = 2, "Configuração Campanha de Desconto Rentabilidade Ativa" = 1, "Configuração Campanha de Desconto Verifica Positivação do Cliente" = 1)
        /// </summary>
        CLIENTE_BLOQUEADO_MD2 = 202,

        /// <summary>
        /// Cliente com títulos vencidos - Mostrar somente títulos vencidos.(Algumas condições para abrir esse status: "Configuração Aceitar Pedido Com Titulos Vencidos" = 0, "Configuração Aceitar Pedido Com Titulos Vencidos" = 1, "Configuração Aceitar Atendimento Posterior Titulo Vencido Não Transmitido" = 1, "Configuração Valida Crítica Pedido Titulos Vencidos" = 1, "Configuração Valida Crítica Pedido Titulos Vencidos" = 3).
        /// </summary>
        CLIENTE_TITULO_VENCIDO_MD2 = 203,

        /// <summary>
        /// Produto em promoção - Mostrar somente milestone.
        /// </summary>
        PRODUTO_PROMOCAO_MD1 = 300,

        /// <summary>
        /// Produto em promoção exclusiva do cliente - Mostrar milestone e o nome do cliente exclusivo para ele comprar
        /// </summary>
        PRODUTO_PROMOCAO_CLIENTE_MD1 = 301,

        /// <summary>
        /// Produto já vendido - Mostrar somente milestone.
        /// </summary>
        PRODUTO_VENDIDO_MD1 = 302,

        /// <summary>
        /// Produto com desconto por quantidade - Mostrar somente milestone.
        /// </summary>
        PRODUTO_DESC_QUANTIDADE_MD1 = 303,

        /// <summary>
        /// Explicit values continue the 3xx product band; a new product state needs an unused
        /// number in this band.
        /// </summary>
        PRODUTO_GERA_BRINDE = 304,

        /// <summary>
        /// Produto com política com restrição de venda - As solicitações devem ser tratadas como prioridade na exibição desta política.
        /// </summary>
        PRODUTO_RESTRITIVO_DA_POLITICA_COMERCIAL = 305,

        /// <summary>
        /// Produto com política comercial - Tratar a exibição com a seguinte prioridade: bonificação/brinde/desconto/sem regra.
        /// </summary>
        PRODUTO_TEM_POLITICA_COMERCIAL = 306,

        /// <summary>
        /// Produto positivado - Mostrar positivação com símbolo.
        /// </summary>
        PRODUTO_POSITIVADO = 307,

        /// <summary>
        /// Produto não positivado - Não Mostrar positivação com símbolo (Só para indicar ao usuario do sistema que o processamento carregou e nao deu erro e nao encontrou o produto positivado).
        /// </summary>
        PRODUTO_NAOPOSITIVADO = 308,

        PRODUTO_SEMESTOQUE = 309,

        PRODUTO_EM_OFERTA = 310,

        PRODUTO_POSITIVADO_CLIENTE = 311,

        PRODUTO_COM_SIMILAR = 312,

        PRODUTO_CAMPANHA_DESCONTO = 313,

        PRODUTO_ESTOQUE_BAIXO = 314,

        PRODUTO_PRECO_FIXO = 315,

        /// <summary>
        /// Produto vendido - Mostrar somente milestone.
        /// </summary>
        PRODUTO_VENDIDO_MD2 = 400,

        /// <summary>
        /// Produto pedido cliente.
        /// </summary>
        PRODUTO_LEVANTADO_MD2 = 401,

        /// <summary>
        /// Item pesquisado - Identificação no cabeçalho da pesquisa que existe algum item pesquisado. (Algumas condições: Tabela AND_RESULTADO_PESQUISA_PRODUTO).
        /// </summary>
        ITEM_PESQUISADO = 500,

        /// <summary>
        /// Item Concorrência - Identificação na pesquisa de Preços que existe algum item em Concorrência  (Algumas condições:Tabela AND_RESULTADO_PESQUISA_PRODUTO).
        /// </summary>
        ITEM_CONCORRENCIA = 501,

        /// <summary>
        /// 6xx values are separate from the 3xx states with similar names, such as
        /// PRODUTO_POSITIVADO=307 and PRODUTO_POSITIVADO_MD1=600.
        /// </summary>
        PRODUTO_POSITIVADO_MD1 = 600,

        PRODUTO_NAOPOSITIVADO_MD1 = 601,

        PRODUTO_DERIVACAO_CAMPANHA_DESCONTO = 602,
        PRODUTO_DERIVACAO_ESTOQUE_BAIXO = 603,
        PRODUTO_COM_SIMILAR_MD1 = 604,

        /// <summary>
        /// Validação bonificação neste pedido MD1 - Sem positivação, troca de meta até que o cliente atinja um estouro de bonificação. (Necessita de um processamento de cálculo de bonificação para validar a bonificação nessa posição).
        /// </summary>
        PEDIDO_BONIFICADO = 700,

        /// <summary>
        /// Bonifição gerada - Na posição da planilha de Calculo Destinado para a bonificação aparecerá um milestone exibindo que e o item foi preenchido automaticamente para alcançar um estouro de bonificação.
        /// </summary>
        BONIFICACAO_GERADA = 701,

        /// <summary>
        /// Percentual de desconto estourado no pedido.
        /// </summary>
        APROVACAO_EXCEDIDO_PEDIDO = 1300,

        /// <summary>
        /// Percentual de desconto estourado no preço do produto.
        /// </summary>
        APROVACAO_EXCEDIDO_PE_PEDIDO = 1301,

        /// <summary>
        /// Sem alçada (100%).
        /// </summary>
        APROVACAO_SEM_ALCADA = 1302,

        /// <summary>
        /// Percentual de desconto estourado no pedido e no preço do produto.
        /// </summary>
        APROVACAO_EXCEDIDO_AMBOS = 1303
    }

    public enum ENN_StatusRegistro
    {
        INCLUIDO,
        ALTERADO,
        EXCLUIDO,
        CLIENTE,
        INDEFINIDO
    }

    public enum ENN_StatusPrevisao
    {
        INCLUIDO,
        ALTERADO,
        EXCLUIDO
    }

    public enum ENN_TipoBuscaCatalogo
    {
        DESEJADOS,
        GRUPO,
        PROMOCAO,
        TODOS,
        NENHUM
    }

    public enum EN_TipoBuscaMarca
    {
        CODIGO,
        DESCRICAO,
        INICIAL
    }

    public enum EN_TipoBuscaCliente
    {
        CODIGO,
        RAZAO,
        FANTASIA,
        SEQUENCIA,
        NAO_COMPRA,
        CNPJ,
    }

    public enum EN_CategoriaPedido
    {
        NORMAL,
        BRINDE
    }

    public enum EN_StatusAprovacaoSuperior
    {
        SEM_APROVACAO,
        PENDENTE_APROVACAO,
        APROVADO,
        REPROVADO
    }

    public enum EN_TipoAlertaProduto
    {
        ABERTURA,
        CONFIRMACAO
    }

    public enum EN_ListaProdutosCatalogo
    {
        LISTA_VAZIA,
        TODOS_OS_PRODUTOS,
        GRUPO_PRODUTOS_PADRAO
    }

    public enum EN_TipoAplicacaoCores
    {
        NONE = 0,
        LISTA_CLIENTES_MD1 = 1,
        LISTA_CLIENTES_MD2 = 2,
        LISTA_PRODUTOS_MD1 = 3,
        LISTA_PRODUTOS_MD2 = 4,
        LISTA_PESQUISA_PRECOS = 5,
        LISTA_PRODUTOS_DRV_MD1 = 6,
        LISTA_STATUS_PEDIDOS = 7,
        /// <summary>
        /// The values are explicit, and 8 to 12 are skipped before LISTA_PEDIDOS_APROVACAO=13.
        /// </summary>
        LISTA_PEDIDOS_APROVACAO = 13
    }

    public enum ENN_TipoEnvelope
    {
        NONE,
        MENSAGEM,
        FILES_REGRA,
        MENSAGEM_TS,
        HTML,
        ATUALIZACAO_IMAGENS
    }

    public enum ENN_TipoFile
    {
        /// <summary>
        /// DESCONHECIDO=-1 puts AUDIO at 0.
        /// </summary>
        DESCONHECIDO = -1,
        AUDIO,
        VIDEO,
        IMAGEM,
        HTML
    }

    public enum EN_PreencheQtdePedidoCopiao
    {
        QTD_ORIGEM_PEDIDO,
        QTD_PADRAO_PEDIDO
    }

    public enum EN_TipoAplicacaoPercentualFrente
    {
        SOMENTE_CIF,
        CIF_E_FOB
    }

    public enum EN_FiltroTipoPed
    {
        FILTRAR_CLI_VEND,
        FILTRAR_CLIENTE
    }

    public enum EN_TipoNota
    {
        NFE,
        NF1A
    }

    public enum ENN_TipoNF
    {
        /// <summary>
        /// Starts at 1: NF1A=1, NFe=2, AMBOS=3; the order differs from EN_TipoNota, where NFE=0.
        /// </summary>
        NF1A = 1,
        NFe,
        AMBOS
    }
    #endregion

    #region EN_MAO
    public enum EN_AcaoAprovacao
    {
        ENVIAR_APROVACOES,
        BUSCAR_PEDIDOS_APROVAR
    }
    #endregion

    public enum EN_Rotacao
    {
        HORARIO,
        ANTI_HORARIO
    }

    /// <summary>
    /// Enum com os diferentes tipos de Codificação de Caracteres na String
    /// A enumeração possui as codificações que o sistema reconhece
    /// </summary>
    public enum ENN_Codificacao
    {
        /// <summary>
        /// The value is the code page number, so it can be passed directly where a code page
        /// integer is expected.
        /// </summary>
        WESTERN_1252 = 1252
    }

    public enum EN_IdfStatusCampanhaDesconto
    {
        ABERTA,
        FECHADA
    }

    public enum EN_IdfTipoPoliticaComercial
    {
        NORMAL,
        BRINDE,
        RESTRITIVA
    }

    public enum EN_IdfStatusPoliticaComercial
    {
        ABERTA,
        FECHADA
    }

    public enum EN_IdfElementoPoliticaComercial
    {
        PRODUTO,
        GRUPO_PRODUTO,
        FORNECEDOR,
        FORNECEDOR_FAMILIA
    }

    public enum EN_ModoArredondamento
    {
        TODOS_CALCULOS,
        APENAS_EXIBICAO
    }

    public enum EN_LocalAplicacaoDescQuant
    {
        VALOR_TABELA,
        VALOR_VENDA
    }

    public enum EN_RegraEstouroDesconto
    {
        NAO,
        SIM_E_EXIBE_MENSAGEM,
        SIM_E_NAO_EXIBE_MENSAGEM
    }

    public enum EN_RetornoReceita
    {
        BUSCA_NAO_REALIZADA,
        RETORNO_ERRO,
        RETORNO_SUCESSO
    }

    public enum EN_BuscaCodBarras
    {
        DINAMICA_1,
        DINAMICA_2
    }

    public enum EN_DinamicaBuscaCodProd
    {
        CODIGO_COMPLETO,
        TRECHO_CODIGO
    }

    public enum EN_Calculo_Sub_Tribu
    {
        NAO,
        SIM_PADRAO,
        SIM_ICMS_ST
    }

    public enum EN_BloqueiaInclusaoItemCaixaAberta
    {
        NAO_BLOQUEIA,
        NAO_BLOQUEIA_MAS_AVISA,
        BLOQUEIA_E_AVISA
    }

    public enum EN_BloqueiaAtendimentoSequencia
    {
        NAO_BLOQUEIA,
        BLOQUEIA_POR_DIA_VISITA,
        BLOQUEIA_POR_ROTEIRO
    }

    public enum EN_TipoDebitoCredito
    {
        NAO_CALCULA,
        CALCULA_POR_VENDEDOR,
        CALCULA_POR_PEDIDO
    }

    public enum EN_TipoLegendaPesquisa
    {
        /// <summary>
        /// The values are explicit: LEGENDA_PESQUISA=1, LEGENDA_PERGUNTA=2.
        /// </summary>
        NENHUM = 0,
        LEGENDA_PESQUISA = 1,
        LEGENDA_PERGUNTA = 2,
    }

    public enum ENN_TipoAlerta
    {
        NENHUM,
        POSITIVO,
        NEGATIVO
    }

    public enum EN_TipoDescCascata
    {
        PE_PEDIDO,
        ITEM_PEDIDO
    }

    public enum EN_TipoDescontoEstourado
    {
        DESCONTO_NAO_ESTOURADO,
        DESCONTO_TOTAL_PEDIDO,
        DESCONTO_PE_PEDIDO,
        DESCONTO_AMBOS
    }

    public enum EN_PendenciaGrupo
    {
        NENHUMA,
        CLIENTE_BLOQUEADO,
        TITULO_VENCIDO
    }

    public enum EN_TipoDescQuant
    {
        NENHUM,
        PRODUTO,
        SUBGRUPO,
        GRUPO
    }

    public enum EN_ResultadoValidacao
    {
        VALIDADO,
        ALERTA,
        CONFIRMA,
        INVALIDADO
    }

    public enum EN_TipoEndereco
    {
        COBRANCA,
        ENTREGA,
        PRINCIPAL
    }

    /// <summary>
    /// Funções do processador de comandos do servidor LMMS (ExecutaComandoLMMS)
    /// </summary>
    public enum EN_ComandoLMMS
    {
        DESCARGA = 21
    }
}
