/*
 * Selects the item detail kind: general details, previous sales or per-branch stock.
 */
namespace Modelo 
{
    public enum En_TipoDetalhesItem
	{
	    DETALHES,
        VENDAS_ANTERIORES,
        ESTOQUE_FILIAL
	}
}
