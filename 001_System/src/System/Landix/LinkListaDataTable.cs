/*
 * Internal pair of two int positions, PosicaoNaLista and PosicaoNoDataTable, with no behaviour.
 */
using System.Landix;

namespace System.Landix
{
    internal struct LinkListaDataTable
    {
        internal int PosicaoNaLista;
        internal int PosicaoNoDataTable;
    }
}
