/*
 * Maps a freight region row of TMVOFRETEREG and offers a static query that lists all regions for
 * selection. The constructor registers the columns, the setters set IncField on their entries, and
 * the keyed constructor sets Codigo and then loads.
 */
using System.Landix;
using Persistencia;

namespace Modelo
{
    public class MD_FreteRegiao : ModelBase
    {
        #region Atributos

        private string _codigo = "0";
        private string _descricao = "";
        private decimal _vlrFrete;

        #endregion Atributos

        #region Propriedades

        public string Codigo
        {
            get
            {
                return _codigo;
            }
            set
            {
                _codigo = value;
                this.MappingTable.Fields.Find(p => p.Atributo == "_codigo").IncField = true;
            }
        }

        public string Descricao
        {
            get
            {
                return _descricao;
            }
            set
            {
                _descricao = value;
                this.MappingTable.Fields.Find(p => p.Atributo == "_descricao").IncField = true;
            }
        }

        public decimal ValorFrete
        {
            get { return _vlrFrete; }
            set
            {
                _vlrFrete = value;
                this.MappingTable.Fields.Find(p => p.Atributo == "_vlrFrete").IncField = true;
            }
        }

        #endregion Propriedades

        #region Metodos

        public MD_FreteRegiao()
            : base(Persistencia.Conexao.Connection)
        {
            this.MappingTable = new Persistencia.MappingTable("TMVOFRETEREG");
            this.MappingTable.AddField("CDRGFR", "_codigo", true, true);
            this.MappingTable.AddField("DSRGFR", "_descricao", false, true);
            this.MappingTable.AddField("VLFRET", "_vlrFrete", false, true);
        }

        public MD_FreteRegiao(string codigo)
            : this()
        {
            this.Codigo = codigo;

            this.Load();
        }

        /// <summary>
        /// Shortcut that always asks for the leading blank row.
        /// </summary>
        public static Ldx_DbDataTable SelecionaFreteRegiao()
        {
            return MD_FreteRegiao.SelecionaFreteRegiao(true);
        }

        public static Ldx_DbDataTable SelecionaFreteRegiao(bool firstLineBlank)
        {
            // With the flag, a row of two empty strings is joined by UNION to the region list. The
            // closing ORDER BY sorts the combined result by DSRGFR, and an empty string sorts
            // before any non-empty text, so the blank row comes first. Without the flag, the
            // prefix is just a space.
            string sqlComando = (firstLineBlank ? " SELECT '' AS CDRGFR, '' AS DSRGFR  UNION "
                                                   : " ") +
                                " SELECT CDRGFR, DSRGFR FROM TMVOFRETEREG ORDER BY DSRGFR ";

            // The table is returned undisposed, so the caller takes it over.
            return Persistencia.Conexao.Connection.SelectTable(sqlComando);
        }

        #endregion Metodos
    }
}
