/*
 * Picks the starting sale value from the table price or its maximum or minimum bounds.
 */
namespace Modelo 
{
	public enum EN_ValorVendaInicial 
	{
		VALOR_TABELA,
		VALOR_TABELA_MAX_E_ACRESC_MAX,
		VALOR_TABELA_MIN_E_DESC_MAX
	}
}
