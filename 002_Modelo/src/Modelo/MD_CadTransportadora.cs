/*
 * Maps a carrier row of TMVOTRANSP to a code and a description, and each setter flags its mapping
 * entry with IncField. The code constructor builds the mapping first, assigns the code and then
 * calls Load.
 */
using System;
using Persistencia;

namespace Modelo
{
    public class MD_CadTransportadora : ModelBase
    {
        #region Propriedades
        public String Codigo
        {
            set
            {
                // The string "_codigo" must match the attribute name passed to AddField in the
                // constructor, or the lookup finds no entry.
                _codigo = value; MappingTable.Fields.Find(p => p.Atributo == "_codigo").IncField = true;
            }
            get { return _codigo; }
        }
        public String Descricao
        {
            set
            {
                _descricao = value; MappingTable.Fields.Find(p => p.Atributo == "_descricao").IncField = true;
            }
            get { return _descricao; }
        }
        #endregion

        #region Atributos
        private String _codigo = "0";
        private String _descricao = "";
        #endregion

        #region Construtores
        public MD_CadTransportadora()
            : base(Conexao.Connection)
        {
            MappingTable = new MappingTable("TMVOTRANSP");

            MappingTable.AddField("CDTRAN", "_codigo", true, true);
            MappingTable.AddField("DSTRAN", "_descricao", false, false);
        }

        public MD_CadTransportadora(String codigo)
            : this()
        {
            Codigo = codigo;
            Load();
        }
        #endregion
    }
}
