/*
 * Keeps a client's addresses in table TMVOENDCLI. An instance maps its fields to the columns,
 * loads either by address code or by client and address type, and lazily builds the client, city
 * and neighbourhood objects from the stored codes. Every property setter stores the value and sets
 * IncField on the mapping entry named after the field. Static methods run SQL on the same table to
 * list a client's addresses, move addresses saved under client code "0" to a real client, and
 * delete or mark a client's addresses. Through the IDIAE status column, they also find, export and
 * then clear the rows marked as included, changed or excluded.
 */
using System;
using System.Data;
using System.Landix;
using Persistencia;

namespace Modelo
{
    public class MD_ClienteEnderecos : ModelBase
    {
        // Campo do cadastro (CHCAMP) do endereço principal.
        public const string DEFINE_DSENDP = "DSENDP";

        #region Fields
        private string _codigo = "0";
        /// <summary>
        /// Client code "0" marks an address not yet tied to a client; AtualizaClienteDoEndereco and
        /// ExisteEnderecoSemCliente look for exactly this value.
        /// </summary>
        private string _codigoCliente = "0";
        private string _descricao = "";
        private string _CEP = "";
        private string _fone = "";
        private string _fax = "";
        /// <summary>
        /// The defaults for a new address are neighbourhood code "-1", type "P" and a
        /// default-address flag of "0".
        /// </summary>
        private string _codigoBairro = "-1";
        private string _descricaoCidade = "";
        private string _uf = "";
        private string _descricaoBairro = "";
        private string _tpEndereco = "P";
        private string _idfEnderecoPadrao = "0";
        private string _idfIAE = "";
        private string _numeroEndereco = "";
        private string _complementoEndereco = "";
        private string _referenciaEndereco = "";

        //Objetos
        private MD_Cliente _cliente;
        /// <summary>
        /// Unlike the neighbourhood code, the city code has no default, so it stays null until it
        /// is set through Cidade or filled from CDCID.
        /// </summary>
        private string _codigoCidade;
        private MD_Cidade _cidade;
        private MD_Bairro _bairro;
        #endregion

        #region Properties

        public string Codigo
        {
            get { return this._codigo; }
            set
            {
                this._codigo = value;
                this.MappingTable.Fields.Find(p => p.Atributo == "_codigo").IncField = true;
            }
        }
        public MD_Cliente Cliente
        {
            get
            {
                // The client is rebuilt whenever the cached client's code no longer matches
                // _codigoCliente, so a changed client code shows on the next read; each rebuild
                // constructs a new MD_Cliente from that code.
                if ((this._cliente == null) || (this._cliente.Codigo != _codigoCliente))
                {
                    this._cliente = new MD_Cliente(_codigoCliente);

                }
                return this._cliente;
            }
            set
            {
                this._cliente = value;
                this._codigoCliente = this._cliente.Codigo;
                this.MappingTable.Fields.Find(p => p.Atributo == "_codigoCliente").IncField = true;
            }
        }
        public string Descricao
        {
            get { return this._descricao; }
            set
            {
                this._descricao = value;
                this.MappingTable.Fields.Find(p => p.Atributo == "_descricao").IncField = true;
            }
        }
        public string CEP
        {
            get { return this._CEP; }
            set
            {
                this._CEP = value;
                this.MappingTable.Fields.Find(p => p.Atributo == "_CEP").IncField = true;
            }
        }
        public string Fone
        {
            get { return this._fone; }
            set
            {
                this._fone = value;
                this.MappingTable.Fields.Find(p => p.Atributo == "_fone").IncField = true;
            }
        }
        public string Fax
        {
            get { return this._fax; }
            set
            {
                this._fax = value;
                this.MappingTable.Fields.Find(p => p.Atributo == "_fax").IncField = true;
            }
        }
        public MD_Cidade Cidade
        {
            get
            {
                // The cached city is reused only when both its code and its UF match the stored
                // ones; a difference in either builds a new MD_Cidade from the stored pair.
                if ((this._cidade == null) || (this._cidade.Codigo != _codigoCidade || this._cidade.UF != _uf))
                {
                    this._cidade = new MD_Cidade(_codigoCidade, _uf);

                }
                return this._cidade;
            }
            set
            {
                this._cidade = value;
                this._codigoCidade = this._cidade.Codigo;
                this._uf = this._cidade.UF;
                // City code and state come together from the city, so both are flagged.
                this.MappingTable.Fields.Find(p => p.Atributo == "_codigoCidade").IncField = true;
                this.MappingTable.Fields.Find(p => p.Atributo == "_uf").IncField = true;
            }
        }
        public MD_Bairro Bairro
        {
            get
            {
                // Reuse requires the neighbourhood code and its city's code and UF to match the
                // stored ones, so changing only UF, or the city through Cidade, makes the next
                // read build a new neighbourhood.
                if ((this._bairro == null) || (this._bairro.Codigo != _codigoBairro || this._bairro.Cidade.Codigo != _codigoCidade || this._bairro.Cidade.UF != _uf))
                {
                    this._bairro = new MD_Bairro(_codigoBairro, _codigoCidade, _uf);

                }
                return this._bairro;
            }
            // Only the neighbourhood code is stored and its city is not copied. Unless Cidade is
            // set to the same city, the next Bairro read finds a mismatch and builds a
            // neighbourhood from the stored city code and UF.
            set
            {
                this._bairro = value;
                this._codigoBairro = this._bairro.Codigo;
                this.MappingTable.Fields.Find(p => p.Atributo == "_codigoBairro").IncField = true;
            }
        }
        public string DescricaoCidade
        {
            get { return this._descricaoCidade; }
            set
            {
                this._descricaoCidade = value;
                this.MappingTable.Fields.Find(p => p.Atributo == "_descricaoCidade").IncField = true;
            }
        }
        /// <summary>
        /// Changing UF alone leaves the city code unchanged, and the cached Cidade and Bairro are
        /// then rebuilt on their next read.
        /// </summary>
        public string UF
        {
            get { return this._uf; }
            set
            {
                this._uf = value;
                this.MappingTable.Fields.Find(p => p.Atributo == "_uf").IncField = true;
            }
        }
        public string DescricaoBairro
        {
            get { return this._descricaoBairro; }
            set
            {
                this._descricaoBairro = value;
                this.MappingTable.Fields.Find(p => p.Atributo == "_descricaoBairro").IncField = true;
            }
        }
        /// <summary>
        /// The type is stored as a one-character string that MD_Enumerator converts in both
        /// directions; the list queries below compare it with 'P', 'C' and 'E'.
        /// </summary>
        public EN_TipoEndereco TpEndereco
        {
            get { return (EN_TipoEndereco)MD_Enumerator.ConvertCharToEnum(typeof(EN_TipoEndereco), this._tpEndereco); }
            set
            {
                this._tpEndereco = MD_Enumerator.ConvertEnumToChar(value);
                this.MappingTable.Fields.Find(p => p.Atributo == "_tpEndereco").IncField = true;
            }
        }
        public Boolean IdfEnderecoPadrao
        {
            // Only "1" reads as true; "0" or any other stored text reads as false.
            get { return this._idfEnderecoPadrao == "1"; }
            set
            {
                this._idfEnderecoPadrao = value ? "1" : "0";
                this.MappingTable.Fields.Find(p => p.Atributo == "_idfEnderecoPadrao").IncField = true;
            }
        }
        public string IdfIAE
        {
            get { return this._idfIAE; }
            set
            {
                this._idfIAE = value;
                this.MappingTable.Fields.Find(p => p.Atributo == "_idfIAE").IncField = true;
            }
        }
        public string NumeroEndereco
        {
            get { return this._numeroEndereco; }
            set
            {
                this._numeroEndereco = value;
                this.MappingTable.Fields.Find(p => p.Atributo == "_numeroEndereco").IncField = true;
            }
        }
        public string ComplementoEndereco
        {
            get { return this._complementoEndereco; }
            set
            {
                this._complementoEndereco = value;
                this.MappingTable.Fields.Find(p => p.Atributo == "_complementoEndereco").IncField = true;
            }
        }
        public string ReferenciaEndereco
        {
            get { return this._referenciaEndereco; }
            set
            {
                this._referenciaEndereco = value;
                this.MappingTable.Fields.Find(p => p.Atributo == "_referenciaEndereco").IncField = true;
            }
        }

        #endregion

        #region Constructors
        /// <summary>
        /// Registers each column with the field it fills. Only CDEND is passed true as the third
        /// argument, and only CDEND, CDCL, IDTPEN and IDENDP are passed true as the fourth.
        /// </summary>
        public MD_ClienteEnderecos()
            : base(Conexao.Connection)
        {

            this.MappingTable = new MappingTable("TMVOENDCLI");

            //adiconar campos na tabela mapeada          
            this.MappingTable.AddField("CDEND", "_codigo", true, true);
            this.MappingTable.AddField("CDCL", "_codigoCliente", false, true);
            this.MappingTable.AddField("DSEND", "_descricao", false, false);
            this.MappingTable.AddField("DSCEP", "_CEP", false, false);
            this.MappingTable.AddField("DSFONE", "_fone", false, false);
            this.MappingTable.AddField("DSFAX", "_fax", false, false);
            this.MappingTable.AddField("CDCID", "_codigoCidade", false, false);
            this.MappingTable.AddField("CDBAIR", "_codigoBairro", false, false);
            this.MappingTable.AddField("DSCID", "_descricaoCidade", false, false);
            this.MappingTable.AddField("DSUF", "_uf", false, false);
            this.MappingTable.AddField("DSBAI", "_descricaoBairro", false, false);
            this.MappingTable.AddField("IDTPEN", "_tpEndereco", false, true);
            this.MappingTable.AddField("IDENDP", "_idfEnderecoPadrao", false, true);
            this.MappingTable.AddField("IDIAE", "_idfIAE", false, false);
            this.MappingTable.AddField("NUEND", "_numeroEndereco", false, false);
            this.MappingTable.AddField("DSCOMP", "_complementoEndereco", false, false);
            this.MappingTable.AddField("DSREFE", "_referenciaEndereco", false, false);
        }

        /// <summary>
        /// Codigo is assigned first so the key field has its value and IncField flag before Load
        /// reads the row.
        /// </summary>
        public MD_ClienteEnderecos(string codigo) : this()
        {
            this.Codigo = codigo;
            this.Load();
        }

        //Construtor que carrega baseado no cliente e tipo de endereco
        public MD_ClienteEnderecos(MD_Cliente cliente, EN_TipoEndereco tpEndereco) : this()
        {
            // Client and type are assigned through their setters, which sets the flags of CDCL and
            // IDTPEN before LoadSemChave runs.
            this.Cliente = cliente;
            this.TpEndereco = tpEndereco;
            //carrega tudo do cliente, menos a chave primaria
            this.LoadSemChave();
        }
        #endregion

        /// <summary>
        /// Doubles single quotes so a value such as it's is written as it''s inside the quoted SQL
        /// literals below; null stays null and concatenates as empty text.
        /// </summary>
        private static string EscapaSql(string valor)
        {
            return valor == null ? null : valor.Replace("'", "''");
        }

        /// <summary>
        /// Prefixes "INC" to the next value of the INC_TMVOENDCLI generator; for example, a next
        /// value of 42 gives "INC42".
        /// </summary>
        public string GeraNovoCodigo()
        {
            return "INC" + new MDN_Generator(EN_Generator.INC_TMVOENDCLI.ToString()).NextVal().ToString();
        }

        /// <summary>
        /// Lists a client's addresses for display and leaves out rows whose IDIAE holds the
        /// EXCLUIDO character. Rows with a NULL IDIAE are left out too, because comparing NULL with
        /// &lt;&gt; is not true.
        /// </summary>
        public static Ldx_DbDataTable BuscarEnderecos(string codigoCliente)
        {
            // The IDTPEN alias carries a label instead of the code: 'P' gives Principal, 'C' gives
            // Cobrança and any other value gives Entrega. City and neighbourhood names come from
            // their tables when a code is stored, or from the free-text DSCID and DSBAI columns
            // when the code is NULL; a code with no matching row yields NULL.
            var sql = "SELECT " +
                      "    CDEND, " +
                      "    (CASE WHEN IDTPEN = 'P' THEN 'Principal' WHEN IDTPEN = 'C' THEN 'Cobrança' ELSE 'Entrega' END) AS IDTPEN, " +
                      "    DSEND, " +
                      "    DSCEP, " +
                      "    (CASE WHEN CDCID IS NULL THEN DSCID ELSE (SELECT CIDADE.DSCID FROM TMVOCIDADE CIDADE WHERE CIDADE.CDCID = TMVOENDCLI.CDCID AND CIDADE.DSUF = TMVOENDCLI.DSUF ) END) AS DSCID, " +
                      "    (CASE WHEN CDBAIR IS NULL THEN DSBAI ELSE (SELECT BAIRRO.DSBAIR FROM TMVOBAIRRO BAIRRO WHERE BAIRRO.CDCID = TMVOENDCLI.CDCID AND BAIRRO.DSUF = TMVOENDCLI.DSUF AND BAIRRO.CDBAIR = TMVOENDCLI.CDBAIR ) END) AS DSBAIR, " +
                      "    NUEND, " +
                      "    DSCOMP, " +
                      "    DSREFE " +
                      "FROM " +
                      "    TMVOENDCLI " +
                      "WHERE " +
                      "    CDCL = '" + EscapaSql(codigoCliente) + "' AND " +
                      "    IDIAE <> '" + MDN_Enumerator.ConvertEnumToChar(ENN_StatusRegistro.EXCLUIDO) + "' ";
            return Conexao.Connection.SelectTable(sql, "TMVOENDERECOS");
        }

        /// <summary>
        /// Returns only the client's delivery addresses (IDTPEN 'E') and excludes rows marked
        /// excluded.
        /// </summary>
        public static Ldx_DbDataTable SelecionaEnderecosEntrega(string codigoCliente)
        {
            // The number is appended after a comma only when one is stored, so "Rua A" with number
            // 12 becomes "Rua A, 12" and an empty number leaves "Rua A". Sorting by IDENDP
            // descending puts the default address ("1") ahead of the rest, and each group is then
            // sorted by text.
            var sql = "SELECT " +
                      "    CDEND, " +
                      "    DSEND||(CASE WHEN NUEND IS NOT NULL AND LENGTH(NUEND) > 0 THEN ', '||NUEND ELSE '' END) AS DSEND, " +
                      "    IDENDP " +
                      "FROM " +
                      "    TMVOENDCLI " +
                      "WHERE " +
                      "    CDCL = '" + EscapaSql(codigoCliente) + "' AND " +
                      "    IDTPEN = 'E' AND " +
                      "    IDIAE <> '" + MDN_Enumerator.ConvertEnumToChar(ENN_StatusRegistro.EXCLUIDO) + "' " +
                      "ORDER BY IDENDP DESC, DSEND ";
            return Conexao.Connection.SelectTable(sql, "TMVOENDENTREGA");
        }

        /// <summary>
        /// Moves every address still stored under client code "0" to the given client in one
        /// statement.
        /// </summary>
        public static void AtualizaClienteDoEndereco(string codCliente)
        {
            var sql = " UPDATE TMVOENDCLI " +
                      " SET CDCL = '" + EscapaSql(codCliente) + "' WHERE CDCL = '0' ";
            Conexao.Connection.Execute(sql);
        }

        public void AtualizaPedidoDoEndereco()
        {
            // Runs only for delivery addresses ('E'); each TMVSCAB row of this client that points
            // to this address then gets CDENDE '0'. Reading Cliente may construct an MD_Cliente
            // from the stored client code.
            if (this._tpEndereco == "E")
            {
                var sql = " UPDATE TMVSCAB " +
                          " SET CDENDE = '0' " +
                          " WHERE CDENDE = '" + EscapaSql(this.Codigo) + "'" +
                          "    AND CDCL = '" + EscapaSql(this.Cliente.Codigo) + "' ";
                Conexao.Connection.Execute(sql);
            }
        }

        /// <summary>
        /// When clienteIncluidoEmCampo is true, the client's address rows are deleted; otherwise
        /// they stay in the table and their IDIAE is set to 'E'.
        /// </summary>
        public static void ExcluiEnderecosDoCliente(string codCliente, bool clienteIncluidoEmCampo)
        {
            string sql = " ";
            if (clienteIncluidoEmCampo)
            {
                sql = " DELETE FROM TMVOENDCLI " +
                      " WHERE CDCL = '" + EscapaSql(codCliente) + "'";
            }
            else
            {
                sql = " UPDATE TMVOENDCLI " +
                      " SET IDIAE  = 'E'  " +
                      " WHERE CDCL = '" + EscapaSql(codCliente) + "'";
            }
            Conexao.Connection.Execute(sql);
        }

        /// <summary>
        /// COUNT without GROUP BY always returns one row, so the reader is read directly without an
        /// IsEmpty check; the result is true when at least one address still has client code "0".
        /// </summary>
        public static bool ExisteEnderecoSemCliente()
        {
            string sql = " SELECT COUNT(1) AS NROENDERECOSEMCLIENTE " +
                         " FROM TMVOENDCLI " +
                         " WHERE CDCL = '0' ";
            var rder = Conexao.Connection.SelectReader(sql);
            var find = rder.FieldByName("NROENDERECOSEMCLIENTE").AsInteger > 0;
            rder.Close();
            rder.Dispose();
            return find;
        }

        /// <summary>
        /// ExisteDescarga and both Descarregar overloads filter on the same three statuses; this
        /// method returns what Select reports for the query.
        /// </summary>
        public static bool ExisteDescarga()
        {
            return Conexao.Connection.Select("SELECT 1 FROM TMVOENDCLI WHERE IDIAE IN ('" + MDN_Enumerator.ConvertEnumToChar(ENN_StatusRegistro.INCLUIDO) + "', '" + MDN_Enumerator.ConvertEnumToChar(ENN_StatusRegistro.ALTERADO) + "', '" + MDN_Enumerator.ConvertEnumToChar(ENN_StatusRegistro.EXCLUIDO) + "') ");
        }

        /// <summary>
        /// Exports through a new Ldx_PckEd on the shared connection by attaching the TMVOENDCLI
        /// rows with status INCLUIDO, ALTERADO or EXCLUIDO, and returns the result of
        /// ExpAnexarTabela.
        /// </summary>
        public static bool Descarregar()
        {
            var ped = new Ldx_PckEd(Conexao.Connection);
            return ped.ExpAnexarTabela("TMVOENDCLI", "WHERE IDIAE IN ('" + MDN_Enumerator.ConvertEnumToChar(ENN_StatusRegistro.INCLUIDO) + "', '" + MDN_Enumerator.ConvertEnumToChar(ENN_StatusRegistro.ALTERADO) + "', '" + MDN_Enumerator.ConvertEnumToChar(ENN_StatusRegistro.EXCLUIDO) + "') ");
        }

        /// <summary>
        /// Uses the same row filter but attaches the rows to the export object the caller supplies,
        /// with "LDXED" as the third argument; the ref parameter is not reassigned here.
        /// </summary>
        public static bool Descarregar(ref MDN_LdxZFX descarga)
        {
            string sql = "WHERE IDIAE IN ('" + MDN_Enumerator.ConvertEnumToChar(ENN_StatusRegistro.INCLUIDO) + "', '" + MDN_Enumerator.ConvertEnumToChar(ENN_StatusRegistro.ALTERADO) + "', '" + MDN_Enumerator.ConvertEnumToChar(ENN_StatusRegistro.EXCLUIDO) + "') ";
            return descarga.Export_Attach_Table("TMVOENDCLI", sql, "LDXED");
        }

        /// <summary>
        /// Deletes rows marked INCLUIDO or EXCLUIDO, then sets the status of ALTERADO rows to a
        /// single space, so when both statements succeed no row carries any of the three status
        /// characters.
        /// </summary>
        public static bool RemoveALL()
        {
            var sql = " DELETE FROM TMVOENDCLI " +
                      " WHERE IDIAE IN ('" + MDN_Enumerator.ConvertEnumToChar(ENN_StatusRegistro.INCLUIDO) + "', '" + MDN_Enumerator.ConvertEnumToChar(ENN_StatusRegistro.EXCLUIDO) + "')";

            // The update runs only if the delete reported a non-negative count; otherwise the
            // ALTERADO rows keep their status and false is returned.
            if (Conexao.Connection.Execute(sql) >= 0)
            {
                sql = " UPDATE TMVOENDCLI SET IDIAE = ' ' " +
                      " WHERE IDIAE = '" + MDN_Enumerator.ConvertEnumToChar(ENN_StatusRegistro.ALTERADO) + "' ";
                return (Conexao.Connection.Execute(sql) >= 0);
            }
            return false;
        }
    }
}
