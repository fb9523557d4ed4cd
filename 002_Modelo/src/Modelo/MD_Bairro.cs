/*
 * Models a neighbourhood identified by its code, city code and state together, mapped to
 * TMVOBAIRRO. The constructor stores those three codes and loads the rest of the row.
 * BuscarBairros lists the neighbourhoods of one city, optionally with a blank first row for
 * pickers.
 */
using System;

using Android.Runtime;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Widget;

using Persistencia;

using System.Landix;

namespace Modelo
{
    public class MD_Bairro : ModelBase
    {
        // Colunas das consultas de bairros.
        public const string DEFINE_CDBAIR = "CDBAIR";
        public const string DEFINE_DSBAIR = "DSBAIR";

        //Atributos de controle interno
        string _codigo = "-1";
        string _uf = "";
        string _codigoCidade = "-1";
        string _descricao = "";
        MD_Cidade _cidade;

        public string Codigo
        {
            get
            {
                return this._codigo;
            }
        }

        /// <summary>
        /// Reuses the cached city only while its code and UF still match this neighbourhood's;
        /// otherwise it builds and caches a new MD_Cidade.
        /// </summary>
        public MD_Cidade Cidade
        {
            get
            {
                if (this._cidade == null || this._cidade.Codigo != this._codigoCidade || this._cidade.UF != this._uf)
                    this._cidade = new MD_Cidade(this._codigoCidade, this._uf);

                return this._cidade;
            }
        }

        public string Descricao
        {
            get
            {
                return this._descricao;
            }
        }

        /// <summary>
        /// Fields are filled before Load, since Load looks the row up by their values.
        /// </summary>
        public MD_Bairro(string codigo, string codigoCidade, string descricaoUF)
            : base(Conexao.Connection)
        {
            this.MappingTable = new MappingTable("TMVOBAIRRO");
            this.MappingTable.AddField("CDBAIR", "_codigo", true, true);
            this.MappingTable.AddField("CDCID", "_codigoCidade", true, true);
            this.MappingTable.AddField("DSUF", "_uf", true, true);
            this.MappingTable.AddField("DSBAIR", "_descricao", false, false);
            this._codigo = codigo;
            this._codigoCidade = codigoCidade;
            this._uf = descricaoUF;

            Load();
        }

        /// <summary>
        /// The blank row gets ORDEM 0 and real rows get 1, so ordering by ORDEM and then DSBAIR
        /// puts the blank entry first and the others in name order. With adicionaEmBranco false,
        /// only the city's rows are returned.
        /// </summary>
        public static Ldx_DbDataTable BuscarBairros(string codigoCidade, string descricaoUf, bool adicionaEmBranco)
        {
            string sql =
                "SELECT " +
                "    CDBAIR, " +
                "    CDCID, " +
                "    DSUF, " +
                "    DSBAIR, " +
                "    1 AS ORDEM " +
                "FROM " +
                "    TMVOBAIRRO " +
                "WHERE " +
                "    CDCID = '" + EscapaSql(codigoCidade) + "' AND " +
                "    DSUF = '" + EscapaSql(descricaoUf) + "' " +
                (adicionaEmBranco ? "UNION " +
                    "SELECT " +
                    "    '' AS CDBAIR, " +
                    "    '' AS CDCID, " +
                    "    '' AS DSUF, " +
                    "    '' AS DSBAIR, " +
                    "    0 AS ORDEM " : "") +
                "ORDER BY " +
                "    ORDEM, DSBAIR ";

            return Conexao.Connection.SelectTable(sql, "TMVOBAIRRO");
        }

        /// <summary>
        /// Doubles each single quote so the value stays inside its quoted SQL literal; null becomes
        /// an empty string. Example: a'b becomes a''b.
        /// </summary>
        private static string EscapaSql(string valor)
        {
            return (valor ?? "").Replace("'", "''");
        }

        /// <summary>
        /// Only an object of exactly this type can be equal, and only when the neighbourhood code,
        /// UF and city code all match.
        /// </summary>
        public override bool Equals(Object obj)
        {
            if (obj == null || obj.GetType() != typeof(MD_Bairro))
                return false;

            MD_Bairro objComparar = (MD_Bairro)obj;
            return (this._codigo == objComparar.Codigo && this._uf == objComparar._uf && this._codigoCidade == objComparar._codigoCidade);
        }
    }
}
