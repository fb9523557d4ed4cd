namespace Modelo 
{
	/// <summary>
	/// As a struct this is copied when passed, and in a default instance the strings are null and
	/// ConsideraDerivacao is false.
	/// </summary>
	public struct ST_AlertasProduto 
	{
		public bool ConsideraDerivacao; // Consideração ou não a derivação do item.
		public string CodigoProduto;    // Código do produto.
		public string CodigoDerivacao;  // Código da derivação do produto.
		public string CodigoEquipe;	 	// Equipe do cliente ligada a tabela de preço.
		public string CodigoCliente;  	// Código do cliente ligado a tabela de preço.
		public EN_TipoAlertaProduto Tipo;
	}
}
