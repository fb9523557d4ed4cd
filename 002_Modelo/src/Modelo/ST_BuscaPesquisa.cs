/*
 * Carries only the application state, the same shape as ST_BuscaPergunta.
 */
namespace Modelo 
{
    public struct ST_BuscaPesquisa
    {
        public EN_EstadoAplicacao Estado;
	}
}
