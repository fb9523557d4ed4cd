/*
 * Holds one printer's settings: identity, model, port, print type and printing language.
 */
namespace Modelo 
{
	public struct ST_ImpressoraConfig 
	{
		public string Codigo;
		public ENN_ModeloImpressora Modelo;
		public string Nome;
		public string Porta;
		public ENN_TipoNF TipoImpressao;
		public ENN_Linguagem LinguagemImpressao;
	}
}
