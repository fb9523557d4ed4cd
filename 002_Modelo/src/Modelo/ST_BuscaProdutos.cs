/*
 * Collects the product search mode with the optional criteria and filter text it may use, plus the
 * application state.
 */
namespace Modelo 
{
	public struct ST_BuscaProdutos 
	{
		/// <summary>
		/// Defaults to CODIGO, the zero member, when left unset.
		/// </summary>
		public EN_TipoSelecaoProduto TipoSelecao;
		public string Fornecedor;
		public string Familia;
		public string CodGrupo;
		public string CodFabricante;
		public string Embalagem;
		public string Empresa;
		public string TabPreco;
		public bool LimpaFiltro;
		public string Filtro;
		public string FiltroBusca;
		public string CodSimilar;
		public EN_EstadoAplicacao Estado;
		/// <summary>
        /// Código da aplicação.
        /// </summary>
		public string CodAplicacao;
		public string CodBarras;
	}
}
