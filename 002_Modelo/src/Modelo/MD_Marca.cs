/*
 * Maps brands from TMVOMARCA, keyed by a string code, and offers static lookups by code or by
 * partial description. The setters flag their field by the attribute name registered in the
 * constructor, and the keyed constructor loads one brand.
 */
using Persistencia;
using System.Landix;

namespace Modelo
{
    public class MD_Marca : ModelBase
    {
        #region ATRIBUTOS

        private string _codigo = "0";
        private string _descricao = "";
        #endregion

        #region PROPRIEDADES

        public string Codigo
        {
            get { return _codigo; }
            set
            {
                _codigo = value;
                MappingTable.Fields.Find(p => p.Atributo == "_codigo").IncField = true;
            }
        }
        public string Descricao
        {
            get { return _descricao; }
            set
            {
                _descricao = value;
                MappingTable.Fields.Find(p => p.Atributo == "_descricao").IncField = true;
            }
        }

        #endregion

        #region CONSTRUTORES

        public MD_Marca()
            : base(Conexao.Connection)
        {
            MappingTable = new MappingTable("TMVOMARCA");

            MappingTable.AddField("CDMARC", "_codigo", true, false);
            MappingTable.AddField("DSMARC", "_descricao", false, false);
        }

        /// <summary>
        /// Construtor que carrega o objeto pelo codigo
        /// </summary>
        /// <param name="codigo">Chave primária</param>
        public MD_Marca(string codigo)
            : this()
        {
            // Writes the field directly, so unlike the Codigo setter it does not set IncField
            // before Load.
            _codigo = codigo;
            Load();
        }
        #endregion
        /// <summary>
        /// 1 - Codigo
        /// 2 - Descrição
        /// </summary>
        public static Ldx_DbDataTable SelecionaMarcas(EN_TipoBuscaMarca idfBusca, string busca)
        {
            string sql = " SELECT CDMARC, "
                       + "        DSMARC "
                       + " FROM TMVOMARCA ";
            // Values other than CODIGO and DESCRICAO add no WHERE, so every brand is returned,
            // sorted by description.
            switch (idfBusca)
            {
                case EN_TipoBuscaMarca.CODIGO:
                    sql += " WHERE CDMARC = '" + MD_GlobalVars.TrataAspasSimples(busca) + "'";
                    break;
                case EN_TipoBuscaMarca.DESCRICAO:
                    sql += " WHERE DSMARC LIKE '%" + MD_GlobalVars.TrataAspasSimples(busca) + "%'";
                    break;
            }
            sql += " ORDER BY DSMARC ";

            return Conexao.Connection.SelectTable(sql);
        }

        public static string BuscaMarca(string codigoMarca)
        {
            string sql = " SELECT CDMARC, "
                       + "        DSMARC "
                       + " FROM TMVOMARCA "
                       + " WHERE CDMARC = '" + MD_GlobalVars.TrataAspasSimples(codigoMarca) + "' ORDER BY DSMARC ";

            // Returns the description of the first row, or "" when the code matches nothing; the
            // ORDER BY matters only if CDMARC repeats.
            Ldx_DbDataTable dados = Conexao.Connection.SelectTable(sql);
            if (dados.RecordCount > 0)
            {
                return dados.FieldByName("DSMARC").AsString;
            }
            return "";
        }
    }
}
