/*
 * Lists the criteria by which products can be selected, spanning code and text lookups, sales
 * history, stock state, barcodes and catalogue groupings.
 */
namespace Modelo 
{
	public enum EN_TipoSelecaoProduto 
	{
        /// <summary>
        /// Values run from zero in declaration order, so CODIGO is the default and inserting a
        /// member renumbers all later ones.
        /// </summary>
        CODIGO,
        DESCRICAO,
        LEVANTADOS,
        TODOS,
        ULTIMOS,
        VENDIDOS,
        ZERADO,
        PROMOCAO,
        DESCRICAO_INICIAL,
        GRUPO_PRODUTO,
        NAO_POSITIVADOS,
        PESQUISADOS,
        VENDAS_ANTERIORES,
        ITENS_NAO_NEGOCIADOS,
        DESC_QUANTIDADE,
        COD_BARRAS_CAIXA,
        COD_BARRAS_PRODUTO,
        NOVO_NO_ESTOQUE,
        APRESENTADO_NA_ABERTURA,
        PRODUTO_SUGESTAO,
        DESEJADOS_CATALOGO,
        EMBALAGEM,
        EM_OFERTA,
        COD_SKU,
        FORNECEDOR,
        EMPRESA,
        PRODUTO_CONDICAO,
        BUSCA_COMPLETA,
        CODIGO_FABRICANTE_PRODUTO,
        DESCRICAO_FABRICANTE_PRODUTO,
        CARACTERISTICA_PRODUTO,
        PRODUTO_SIMILAR,
        APLICACAO,
        PRODUTOS_SEM_ESTOQUE,
        FAMILIA,
        NENHUM,
        QUANT_ZERO,
        GRUPO_ITEM,
        SUBGRUPO_ITEM,
        DESC_QUANT_RESUMO
    }
}
