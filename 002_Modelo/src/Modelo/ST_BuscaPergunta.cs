/*
 * Wraps only the application state for a question search.
 */
namespace Modelo 
{
    public struct ST_BuscaPergunta
    {
        public EN_EstadoAplicacao Estado;
	}
}
