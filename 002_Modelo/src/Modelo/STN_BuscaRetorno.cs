/*
 * Holds return-search criteria untyped, so readers must cast each field back.
 */
namespace Modelo 
{
    public struct STN_BuscaRetorno
    {
        public object DataInicial;
        public object DataFinal;
        public object Codigo;
        public object Descricao;
	}
}
