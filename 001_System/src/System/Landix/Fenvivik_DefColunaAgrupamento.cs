/*
 * Declares two callback delegates that receive an Android view with an Ldx_DbDataTable, an
 * internal position-and-sum pair, and two aggregation enums; ENB_TipoAgrupamento repeats
 * ENB_TipoSoma's four numbered values and adds NONE = 4.
 */
using System;
using Android.Views;

namespace System.Landix
{
    public delegate void DEB_Customize(Android.Views.View view, Ldx_DbDataTable dataTable, Int32 position);

    public delegate void EditaItem(Ldx_Grupo grupo, Android.Views.View view, Int32 posicaoNaLista,
                               Ldx_DbDataTable datatable);

    internal struct IndexSomas
    {
        internal int PosicaoNaLista;
        internal decimal Soma;
    }

    public enum ENB_TipoAgrupamento
    {
        SUM = 0,
        COUNT = 1,
        MAX = 2,
        MIN = 3,
        NONE = 4
    };

    public enum ENB_TipoSoma
    {
        SUM = 0,
        COUNT = 1,
        MAX = 2,
        MIN = 3
    };
}
