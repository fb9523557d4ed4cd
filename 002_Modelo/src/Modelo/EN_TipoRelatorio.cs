/*
 * Names the report kinds, numbered from zero in declaration order.
 */
namespace Modelo 
{
	public enum EN_TipoRelatorio 
	{
        REL_DESEMPENHO_DIARIO,
        REL_DESEMPENHO_SEMANAL,
        REL_DESEMPENHO_HIERARQUIA,
        REL_CARTEIRA_TITULOS,
        REL_PEDIDOS_A_FATURAR,
        REL_PEDIDOS_FATURADOS,
        REL_POSITIVACAO_CLIENTES,
        REL_POSITIVACAO_PRODUTOS,
        REL_TITULOS_VENDEDOR,        
        ADMIN_VENDA_POSITIVACAO_PRODUTOS,
        ADMIN_VENDA_CRTCA_PED_SG,
        ADMIN_VENDA_POSITIVACAO_CLIENTES,
        /// <summary>
        /// Equals ADMIN_VENDA_POSITIVACAO_CLIENTES, which also counts to 11, so the two are
        /// indistinguishable as values.
        /// </summary>
        ADMIN_VENDA_CRTCA_PED_SAM = 11
    }
}
