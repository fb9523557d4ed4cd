/*
 * Looks up a volume-discount band in TMVOFAIXADESC for the activity branch of an order's client.
 * The band is chosen by where the order's VolumeItensNegociados falls, and when bands overlap the
 * highest PCDESC wins. Every value is read-only and is filled only by the constructor.
 */
using Persistencia;
using System;
using System.Landix;
namespace Modelo
{
    #region MD_DescontoVolume
    class MD_DescontoVolume
    {
        #region Atributos
        /// <summary>
        /// Stays null unless a band row was found.
        /// </summary>
        private MD_CadRamoAtividade _ramoAtividade;
        private decimal _qtdeInicial = 0;
        private decimal _qtdeFinal = 0;
        private decimal _percDesconto = 0;
        private bool _isEmpty = true;
        #endregion Atributos

        #region Propriedades
        public MD_CadRamoAtividade RamoAtividade
        {
            get { return _ramoAtividade; }
        }
        public decimal QtdeInicial
        {
            get { return _qtdeInicial; }
        }
        public decimal QtdeFinal
        {
            get { return _qtdeFinal; }
        }
        public decimal PercDesconto
        {
            get { return _percDesconto; }
        }
        public bool IsEmpty
        {
            get { return _isEmpty; }
        }
        #endregion Propriedades

        #region Construtores
        public MD_DescontoVolume(MD_PedidoMD1 pedido)
        {
            Load(pedido);
        }
        #endregion Construtores

        #region Métodos privados
        /// <summary>
        /// Doubles single quotes for use inside a SQL string literal; null gives null.
        /// </summary>
        private static string Aspas(object valor)
        {
            return valor == null ? null : valor.ToString().Replace("'", "''");
        }
        private void Load(MD_PedidoMD1 pedido)
        {
            // Runs no query when the order, its client or the client's activity branch is empty,
            // so IsEmpty stays true and RamoAtividade stays null.
            if (pedido.IsEmpty || pedido.Cliente.IsEmpty || pedido.Cliente.RamoAtividade.IsEmpty)
            {
                return;
            }
            // Computed once so both band limits are compared with the same volume, inclusive at
            // each end.
            decimal volumeItensNegociados = pedido.VolumeItensNegociados();
            string selDescVol = "" +
    " SELECT PCDESC, " +
    "        NRININ, " +
    "        NRFIIN " +
    "   FROM TMVOFAIXADESC " +
    "  WHERE CDATIV  = '" + Aspas(pedido.Cliente.RamoAtividade.Codigo) + "' " +
    "    AND NRININ <= " + new Ldx_Object(volumeItensNegociados).Coma2Point().AsString + " " +
    "    AND NRFIIN >= " + new Ldx_Object(volumeItensNegociados).Coma2Point().AsString + " ";
            // Only the first row is read, so the largest matching PCDESC is the one kept.
            selDescVol += " ORDER BY PCDESC DESC ";
            Ldx_DbDataReader reader = Conexao.Connection.SelectReader(selDescVol);
            if (!reader.IsEmpty)
            {
                _percDesconto = reader.FieldByName("PCDESC").AsDecimal;
                _qtdeInicial = reader.FieldByName("NRININ").AsDecimal;
                _qtdeFinal = reader.FieldByName("NRFIIN").AsDecimal;
                _ramoAtividade = pedido.Cliente.RamoAtividade;
                _isEmpty = false;
            }
            reader.Close();
            reader.Dispose();
        }
        #endregion Métodos privados

    }
    #endregion MD_DescontoVolume
}
