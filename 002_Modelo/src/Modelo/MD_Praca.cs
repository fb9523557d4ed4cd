/*
 * Maps a row of TMVOPRACA (code, description and a percentage) and offers a static query that
 * lists the places for selection. The single-argument constructor sets the code and then loads the
 * row.
 */
using System;
using Persistencia;
using System.Landix;

namespace Modelo
{
    public class MD_Praca : ModelBase
    {
        private String _codigo = "0";
        private String _descricao = "";
        private decimal _percMinPrec;
        /// <summary>
        /// Código da Praça
        /// </summary>
        public String Codigo
        {
            get { return _codigo; }
            set
            {
                _codigo = value;
                MappingTable.Fields.Find(delegate(TableField p) { return p.Atributo == "_codigo"; }).IncField = true;
            }
        }
        /// <summary>
        /// Descrição da Praça
        /// </summary>
        public String Descricao
        {
            get { return _descricao; }
            set
            {
                _descricao = value;
                MappingTable.Fields.Find(delegate(TableField p) { return p.Atributo == "_descricao"; }).IncField = true;
            }
        }
        
        /// <summary>
        /// Percentual de Encargo (Diferença de Preço entre a Praça do Representante e a do Cliente)
        /// </summary>
        public Decimal PercEncargo
        {
            // The public name PercEncargo is backed by _percMinPrec, which maps to column PCMINP;
            // setters must use the field name when looking up the mapping entry.
            get { return _percMinPrec; }
            set
            {
                _percMinPrec = value;
                MappingTable.Fields.Find(delegate(TableField p) { return p.Atributo == "_percMinPrec"; }).IncField = true;
            }
        }

        public MD_Praca()
            : base(Conexao.Connection)
        {
            MappingTable = new MappingTable("TMVOPRACA");
            MappingTable.AddField("CDPRAC", "_codigo", true);
            // DSPRAC is registered with two extra flags, unlike the other columns, so it may take
            // part in persistence differently.
            MappingTable.AddField("DSPRAC", "_descricao", false, false);
            MappingTable.AddField("PCMINP", "_percMinPrec");
        }

        public MD_Praca(String codigo)
            : this()
        {
            this.Codigo = codigo;
            this.Load();
        }

        public static Ldx_DbDataTable SelecionaPraca()
        {
            // Without an argument, the list includes the blank leading row.
            return SelecionaPraca(true);
        }

        public static Ldx_DbDataTable SelecionaPraca(bool firstLineBlank)
        {
            // With firstLineBlank, a row of empty code and description is joined by UNION; the
            // ORDER BY applies to the combined result, and UNION also removes duplicate rows.
            String sql = (firstLineBlank ? " SELECT '' AS CDPRAC, '' AS DSPRAC  UNION " : " ") +
                         " SELECT CDPRAC, DSPRAC FROM TMVOPRACA ORDER BY DSPRAC ";
            return Persistencia.Conexao.Connection.SelectTable(sql);
        }
    }
}
