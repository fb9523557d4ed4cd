/*
 * Gathers client search criteria and filter flags into one value. As a struct it is copied on
 * assignment, so changes made by a receiver do not reach the caller.
 */
namespace Modelo
{
    public struct ST_BuscaCliente
    {
        public EN_TipoBuscaCliente TipoBusca;
        public string TextoBusca;
        public string CodEquipe;
        public string IdfCidade;
        public bool IdfCompleta;
        public string IdfDiaSemana;
        public string IdfSemana;
        public string IdfUF;
        public string CampoTemp;
        public bool LimpaFiltro;
        public string Filtro;
        public EN_EstadoAplicacao Estado;
        public string Roteiro;
    }
}
