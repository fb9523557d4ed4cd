/*
 * Bundles an order-status search: a date range, free text, filter kind and two flags.
 */
using System;

namespace Modelo 
{
    public struct STN_BuscaStatusPedidos
    {
        public DateTime DataInicial;
        public DateTime DataFinal;
        public string Busca;
        public Boolean IdfBuscaData;
        public ENN_TipoFiltroRetorno TipoBusca;
        public bool LimpaCampoBusca;
	}
}
