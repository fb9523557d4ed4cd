/*
 * Maps one payment condition row of TMVOCNDPGTO to typed properties and offers queries on that
 * table. Flag columns are held as "1"/"0" strings and exposed as bools, while codes, descriptions
 * and numeric limits pass through unchanged. Every setter stores its value and then sets IncField
 * on the entry registered for that field in the parameterless constructor. That constructor must
 * therefore have run first, and the constructor taking a code chains to it before calling Load.
 * SelecionaCondicaoPagamento returns a code/description list, optionally led by a blank row, and
 * ExisteCadastroCondicaoPagamento checks the current Codigo against the table.
 */
using System;
using Persistencia;
using System.Landix;

namespace Modelo
{
    /// <summary>
    /// Representa a condição de pagamento da empresa
    /// </summary>
    public class MD_CondicaoPagamento : ModelBase
    {
        #region Atributos

        /// <summary>
        /// "0" is also the key value until the code constructor or the setter replaces it.
        /// </summary>
        private string _codigo = "0";
        private int _codColunaPreco = 0;
        private string _descricao = "";
        private string _idfAceitaBoleto = "0";
        /// <summary>
        /// Defaults to "N" until loaded or set. The other flag fields start at "0" except
        /// _idfCondicaoAtiva, which starts at "1", so a fresh instance reads as active.
        /// </summary>
        private string _idfTipo = "N";
        private decimal _percEncargo = 0;
        private decimal _pesoMinimo = 0;
        private decimal _prazoMedio = 0;
        private decimal _qtdMinimaItens = 0;
        private decimal _vlrMinimoPedido = 0;
        private string _idfSuprimeFormaPag = "0";
        private int _codColunaPrecoSemOferta = 0;
        private int _codColunaPrecoClienteSemST = 0;
        private string _idfConsideraAgrupMinimo = "0";
        private string _idfCondicaoAtiva = "1";

        #endregion

        #region Propriedades

        public string Codigo
        {
            get { return _codigo; }
            set
            {
                _codigo = value;
                // The attribute string must match the name passed to AddField in the constructor
                // exactly; every setter in this class relies on that match.
                this.MappingTable.Fields.Find(p => p.Atributo == "_codigo").IncField = true;
            }
        }

        public int CodColunaPreco
        {
            get { return _codColunaPreco; }
            set
            {
                _codColunaPreco = value;
                this.MappingTable.Fields.Find(p => p.Atributo == "_codColunaPreco").IncField = true;
            }
        }

        public string Descricao
        {
            get { return _descricao; }
            set
            {
                _descricao = value;
                this.MappingTable.Fields.Find(p => p.Atributo == "_descricao").IncField = true;
            }
        }

        public bool IdfAceitaBoleto
        {
            // Only the exact string "1" reads as true, and any other stored value reads as false.
            // The setter writes back only "1" or "0".
            get { return _idfAceitaBoleto == "1"; }
            set
            {
                _idfAceitaBoleto = value ? "1" : "0";
                this.MappingTable.Fields.Find(p => p.Atributo == "_idfAceitaBoleto").IncField = true;
            }
        }

        public string IdfTipo
        {
            get { return _idfTipo; }
            set
            {
                _idfTipo = value;
                this.MappingTable.Fields.Find(p => p.Atributo == "_idfTipo").IncField = true;
            }
        }

        public decimal PercEncargo
        {
            get { return _percEncargo; }
            set
            {
                _percEncargo = value;
                this.MappingTable.Fields.Find(p => p.Atributo == "_percEncargo").IncField = true;
            }
        }

        public decimal PesoMinimo
        {
            get { return _pesoMinimo; }
            set
            {
                _pesoMinimo = value;
                this.MappingTable.Fields.Find(p => p.Atributo == "_pesoMinimo").IncField = true;
            }
        }

        public decimal PrazoMedio
        {
            get { return _prazoMedio; }
            set
            {
                _prazoMedio = value;
                this.MappingTable.Fields.Find(p => p.Atributo == "_prazoMedio").IncField = true;
            }
        }

        public decimal QtdMinimaItens
        {
            get { return _qtdMinimaItens; }
            set
            {
                _qtdMinimaItens = value;
                this.MappingTable.Fields.Find(p => p.Atributo == "_qtdMinimaItens").IncField = true;
            }
        }

        public decimal VlrMinimoPedido
        {
            get { return _vlrMinimoPedido; }
            set
            {
                _vlrMinimoPedido = value;
                this.MappingTable.Fields.Find(p => p.Atributo == "_vlrMinimoPedido").IncField = true;
            }
        }

        public bool IdfSuprimeFormaPag
        {
            // Reads true only when the stored flag is "1" and the profile parameter
            // IdfLocalSelCondPgto is "0". The setter writes just the stored flag, so after setting
            // true the getter still returns false whenever that parameter holds anything else.
            get { return _idfSuprimeFormaPag == "1" && MDN_GlobalVars.ParametrosPerfil.IdfLocalSelCondPgto == "0"; }
            set
            {
                _idfSuprimeFormaPag = value ? "1" : "0";
                this.MappingTable.Fields.Find(p => p.Atributo == "_idfSuprimeFormaPag").IncField = true;
            }
        }

        public int CodColunaPrecoSemOferta
        {
            get { return _codColunaPrecoSemOferta; }
            set
            {
                _codColunaPrecoSemOferta = value;
                this.MappingTable.Fields.Find(p => p.Atributo == "_codColunaPrecoSemOferta").IncField = true;
            }
        }

        public int CodColunaPrecoClienteSemST
        {
            get { return _codColunaPrecoClienteSemST; }
            set
            {
                _codColunaPrecoClienteSemST = value;
                this.MappingTable.Fields.Find(p => p.Atributo == "_codColunaPrecoClienteSemST").IncField = true;
            }
        }

        public bool IdfConsideraAgrupMinimo
        {
            get { return _idfConsideraAgrupMinimo == "1"; }
            set
            {
                _idfConsideraAgrupMinimo = value ? "1" : "0";
                this.MappingTable.Fields.Find(p => p.Atributo == "_idfConsideraAgrupMinimo").IncField = true;
            }
        }

        public bool IdfCondicaoAtiva
        {
            get { return _idfCondicaoAtiva == "1"; }
            set
            {
                _idfCondicaoAtiva = value ? "1" : "0";
                this.MappingTable.Fields.Find(p => p.Atributo == "_idfCondicaoAtiva").IncField = true;
            }
        }
                
        #endregion

        #region Construtores

        /// <summary>
        /// Registers each column-to-field pair, and only CDCNPG, the column for _codigo, gets true
        /// as its first flag. MappingTable must exist before any setter runs, since each setter
        /// looks up its entry there.
        /// </summary>
        public MD_CondicaoPagamento() : base(Conexao.Connection)
        {
            MappingTable = new MappingTable("TMVOCNDPGTO");
            MappingTable.AddField("CDCNPG", "_codigo", true, true);
            MappingTable.AddField("CDCLPR", "_codColunaPreco", false, true);
            MappingTable.AddField("DSCNPG", "_descricao", false, false);
            MappingTable.AddField("IDBLT", "_idfAceitaBoleto", false, true);
            MappingTable.AddField("IDTPCN", "_idfTipo", false, true);
            MappingTable.AddField("PCENC", "_percEncargo", false, false);
            MappingTable.AddField("VLPSMN", "_pesoMinimo", false, false);
            MappingTable.AddField("NRPRMD", "_prazoMedio", false, true);
            MappingTable.AddField("QTMIN", "_qtdMinimaItens", false, true);
            MappingTable.AddField("VLMIN", "_vlrMinimoPedido", false, true);
            MappingTable.AddField("IDSPFP", "_idfSuprimeFormaPag", false, true);
            MappingTable.AddField("CDCLPO", "_codColunaPrecoSemOferta", false, true);
            MappingTable.AddField("CDCLST", "_codColunaPrecoClienteSemST", false, false);
            MappingTable.AddField("IDAGRM", "_idfConsideraAgrupMinimo", false, false);
            MappingTable.AddField("IDATIV", "_idfCondicaoAtiva", false, true);
        }

        /// <summary>
        /// Sets the key field directly, bypassing the setter and its flag, and then loads the row
        /// for that code.
        /// </summary>
        public MD_CondicaoPagamento(string codigo) : this()
        {
            _codigo = codigo;
            Load();
        }

        #endregion

        #region Métodos
        /// <summary>
        /// Retorna uma lista de Condições de Pagamento.
        /// </summary>
        /// <returns>DbDataTable com as colunas CDCNPG e DSCNPG</returns>
        public static Ldx_DbDataTable SelecionaCondicaoPagamento()
        {
            // Passes firstLineBlank as true, so callers of this overload always get the leading
            // blank row.
            return SelecionaCondicaoPagamento(true);
        }

        public static Ldx_DbDataTable SelecionaCondicaoPagamento(bool firstLineBlank)
        {
            // With the blank row the query becomes a UNION, and ORDER BY DSCNPG sorts the combined
            // result. The empty description sorts ahead of any non-empty one, so the blank row
            // comes first. UNION also drops duplicate code/description pairs, which the query
            // without the blank row would keep.
            string q = (firstLineBlank ? (" SELECT '' AS CDCNPG, '' AS DSCNPG " + " UNION ") : " ") +
                        " SELECT CDCNPG, DSCNPG " +
                        " FROM TMVOCNDPGTO " +
                        " ORDER BY DSCNPG ";

            return Conexao.Connection.SelectTable(q);
        }
        #endregion
        /// <summary>
        /// Queries the table for the current Codigo instead of relying on an earlier Load, so it
        /// sees rows written after this instance was filled. Single quotes are doubled, and a null
        /// code becomes an empty string before it is placed in the literal.
        /// </summary>
        public bool ExisteCadastroCondicaoPagamento()
        {
            bool controle = false;
            string sql = " SELECT CDCNPG " +
                         "   FROM TMVOCNDPGTO " +
                         "  WHERE CDCNPG = '" + (this.Codigo ?? "").Replace("'", "''") + "'";

            Ldx_DbDataReader DReader = Conexao.Connection.SelectReader(sql);
            // Any returned row makes the result true, and an absent code leaves it false.
            if ( !(DReader.IsEmpty) )
            {
                controle = true;
            }

            // The reader is closed and disposed on both outcomes before the result is returned.
            DReader.Close();
            DReader.Dispose();

            return controle;
        }
    }

}
