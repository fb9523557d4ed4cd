/*
 * Maps TMVOFAMILIA rows keyed by CDFORN and CDFAM. The supplier object is built from
 * _codFornecedor on first read and cached after that. ListarFamilias returns the families for a
 * supplier, or all of them, with a '-1' entry added for selection.
 */
using Persistencia;
using System;
using System.Landix;

namespace Modelo
{
    public class MD_Familia : ModelBase
    {

        MD_Fornecedor _fornecedor;

        string _codFornecedor = "0";
        string _codFamilia = "0";
        string _descricao = "";

        public MD_Fornecedor Fornecedor
        {
            get { 
                if (this._fornecedor == null)
                    this._fornecedor = new MD_Fornecedor(this._codFornecedor);

                return this._fornecedor; 
            }
            // Assigning a supplier copies its Codigo into the key field, so value must not be
            // null.
            set {
                this._fornecedor = value;
                this._codFornecedor = this._fornecedor.Codigo;
                this.MappingTable.Fields.Find(p => p.Atributo == "_codFornecedor").IncField = true;
            }
        }
        public string CodFamilia
        {
            get { return this._codFamilia; }
            set {
                this._codFamilia = value;
                this.MappingTable.Fields.Find(p => p.Atributo == "_codFamilia").IncField = true;
            }
        }
        public string Descricao
        {
            get { return this._descricao; }
            set {
                this._descricao = value;
                this.MappingTable.Fields.Find(p => p.Atributo == "_descricao").IncField = true;
            }
        }

        /// <summary>
        /// Construtor padrão.
        /// </summary>
        public MD_Familia() : base(Conexao.Connection)
        {
            this.MappingTable = new MappingTable("TMVOFAMILIA");

            this.MappingTable.AddField("CDFORN", "_codFornecedor", true, true);
            this.MappingTable.AddField("CDFAM", "_codFamilia", true, true);
            this.MappingTable.AddField("DSFAM", "_descricao", false, false);
        }

        /// <summary>
        /// Construtor que já carrega o objeto.
        /// </summary>
        public MD_Familia(MD_Fornecedor fornecedor, string codFamilia) : this()
        {
            // The supplier is assigned before CodFamilia and Load, so both key fields are filled
            // when the row is read.
            this.Fornecedor = fornecedor;
            this.CodFamilia = codFamilia;
            this.Load();
        }

        public static Ldx_DbDataTable ListarFamilias(string codForn)
        {
            // The '-1' row comes from TMVSPARAMGL. UNION removes duplicates, so it appears once
            // however many rows that table holds, and not at all if it is empty. The WHERE added
            // below applies only to the second SELECT.
            string sql = @" SELECT  '-1' AS CDFAM,
                                    '<Todas as Famílias>' AS DSFAM
                             FROM  TMVSPARAMGL 
                              UNION 
                             SELECT  TMVOFAMILIA.CDFAM,
                                     TMVOFAMILIA.DSFAM 
                             FROM  TMVOFAMILIA ";

            // A null or empty code, or "9999", leaves the list unfiltered. Single quotes in the
            // code are doubled before splicing.
            if (!string.IsNullOrEmpty(codForn) && codForn != "9999")
                sql += " WHERE  TMVOFAMILIA.CDFORN = '" + codForn.Replace("'", "''") + "'";

            sql += " ORDER BY  DSFAM ";

            return Conexao.Connection.SelectTable(sql, "TMVOFAMILIA");
        }
    }
}
