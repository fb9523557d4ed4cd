/*
 * Maps a client contact row of TMVOCONTATO and records in IDIAE whether the row was included,
 * altered or excluded locally, so pending changes can be exported. Insert draws the contact code
 * from a generator and marks the row as included. Update marks it as altered unless it is still an
 * unsent inclusion, and Delete removes unsent inclusions outright while marking other rows as
 * excluded. ExisteDescarga and both Descarregar overloads select rows in those three states, and
 * RemoveALL deletes included and excluded rows and resets altered ones. Cliente, Bairro and Cidade
 * are cached objects, rebuilt from the stored codes whenever those codes no longer match.
 */
using System;
using System.Linq;
using System.Landix;
using Persistencia;
namespace Modelo
{
    public class MD_Contato : ModelBase
    {
        #region Atributos

        /// <summary>
        /// A value of "-1" marks a code not yet set. Insert refuses to save while _codigoCliente is
        /// still "-1".
        /// </summary>
        private string _codigo = "-1";
        private string _codigoCliente = "-1";
        private string _cgcCpfCliente = "";
        private string _nome = "";
        private string _cgcCpf = "";
        /// <summary>
        /// A new contact takes the moment of creation as its birth date until the field is set or
        /// loaded.
        /// </summary>
        private DateTime _dataNascimento = DateTime.Now;
        private string _hobbie = "";
        private string _cargo = "";
        private string _telefone = "";
        private string _celular = "";
        private string _tipoPessoa = "";
        private string _email = "";
        private string _endereco = "";
        private string _descricaoBairro = "";
        private string _codigoBairro = "-1";
        private string _descricaoCidade = "";
        private string _codigoCidade = "-1";
        private string _uf = "";
        private string _cep = "";
        /// <summary>
        /// Left null until Load, Insert or the status setter fills it.
        /// </summary>
        private string _idIae;
        private MD_Cliente _cliente;
        private MD_Bairro _bairro;
        private MD_Cidade _cidade;

        #endregion

        #region Propriedades
        /// <summary>
        /// Read-only, because the code comes only from the constructor, Load or Insert.
        /// </summary>
        public string Codigo
        {
            get { return _codigo; }
        }
        public MD_Cliente Cliente
        {
            get { 
                // Builds a new client when none is cached or the cached one's code differs from
                // _codigoCliente, for example after Load replaced the code. Otherwise the same
                // instance is returned.
                if (_cliente == null || _cliente.Codigo != _codigoCliente)
                { 
                    _cliente = new MD_Cliente(_codigoCliente);
                }
                return _cliente;
            }
            set { _cliente = value;
                    // Copies both the client's code and its CGC/CPF into this row, so the two
                    // columns always come from the same client. A null value fails here because
                    // Codigo is read before anything else.
                    _codigoCliente = _cliente.Codigo;
                    _cgcCpfCliente = _cliente.NumCGCCPF;
                    this.MappingTable.Fields.Find(p => p.Atributo == "_codigoCliente").IncField = true;
                    this.MappingTable.Fields.Find(p => p.Atributo == "_cgcCpfCliente").IncField = true;
                }
        }
        public string Nome
        {
            get { return _nome; }
            set
            {
                _nome = value;
                // The attribute string must match the name registered with AddField in the
                // constructor; every setter in this class depends on that.
                this.MappingTable.Fields.Find(p => p.Atributo == "_nome").IncField = true;
            }
        }
        public string CGCCPF
        {
            get { return _cgcCpf;  }
            set
            {
                _cgcCpf = value;
                this.MappingTable.Fields.Find(p => p.Atributo == "_cgcCpf").IncField = true;
            }
        }
        public DateTime DataNascimento
        {
            get { return  _dataNascimento;  }
            set
            {
                _dataNascimento = value;
                this.MappingTable.Fields.Find(p => p.Atributo == "_dataNascimento").IncField = true;
            }
        }
        public string Hobbie
        {
            get { return _hobbie;  }
            set
            {
                _hobbie = value;
                this.MappingTable.Fields.Find(p => p.Atributo == "_hobbie").IncField = true;
            }
        }
        public string Cargo
        {
            get { return _cargo;  }
            set
            {
                _cargo = value;
                this.MappingTable.Fields.Find(p => p.Atributo == "_cargo").IncField = true;
            }
        }
        public string Telefone
        {
            get { return _telefone;  }
            set
            {
                _telefone = value;
                this.MappingTable.Fields.Find(p => p.Atributo == "_telefone").IncField = true;
            }
        }
        public string Celular
        {
            get { return _celular; }
            set
            {
                _celular = value;
                this.MappingTable.Fields.Find(p => p.Atributo == "_celular").IncField = true;
            }
        }
        public ENN_TipoPessoa TipoPessoa
        {
            // The stored single character is converted back to ENN_TipoPessoa. The setter stores
            // the character produced by ConvertEnumToChar, the same scheme the IDIAE status uses.
            get { return (ENN_TipoPessoa)MDN_Enumerator.ConvertCharToEnum(typeof(ENN_TipoPessoa), this._tipoPessoa); }
            set {
                    _tipoPessoa = MDN_Enumerator.ConvertEnumToChar(value);
                    this.MappingTable.Fields.Find(p => p.Atributo == "_tipoPessoa").IncField = true;
                }
        }
        public string Email
        {
            get { return _email ; }
            set {
                    _email =  value;
                    this.MappingTable.Fields.Find(p => p.Atributo == "_email").IncField = true;
                }
        }
        public string Endereco
        {
            get { return _endereco; }
            set
            {
                _endereco = value;
                this.MappingTable.Fields.Find(p => p.Atributo == "_endereco").IncField = true;
            }
        }
        public string DescricaoBairro
        {
            get { return _descricaoBairro; }
            set
            {
                _descricaoBairro = value;
                this.MappingTable.Fields.Find(p => p.Atributo == "_descricaoBairro").IncField = true;
            }
        }
        public MD_Bairro Bairro
        {
            get {
                // Rebuilds the neighbourhood when its own code, its city's code or its city's UF
                // differs from the stored values.
                if (_bairro == null || _bairro.Codigo != _codigoBairro || _bairro.Cidade.Codigo != _codigoCidade || _bairro.Cidade.UF != _uf)
                {
                    _bairro = new MD_Bairro(_codigoBairro, _codigoCidade, _uf);
                }
                return _bairro;
            }
            set {
                _bairro = value;
                // Only the neighbourhood code is copied, and the city code and UF stay as they
                // were. If the assigned neighbourhood belongs to another city, the next get
                // rebuilds it from the stored city and UF, so Cidade should be assigned first to
                // keep the two consistent.
                _codigoBairro = _bairro.Codigo;
                this.MappingTable.Fields.Find(p => p.Atributo == "_codigoBairro").IncField = true;
            }
        }
        public string DescricaoCidade
        {
            get { return _descricaoCidade; }
            set
            {
                _descricaoCidade = value;
                this.MappingTable.Fields.Find(p => p.Atributo == "_descricaoCidade").IncField = true;
            }
        }
        public MD_Cidade Cidade
        {
            get {
                // Rebuilt from _codigoCidade and _uf whenever either one differs from the cached
                // city.
                if (_cidade == null || _cidade.Codigo != _codigoCidade || _cidade.UF != _uf)
                {
                    _cidade = new MD_Cidade(_codigoCidade, _uf);
                }
                return _cidade;
            }
            // Copies code and state, and flags both columns.
            set {   _cidade = value;
                    _codigoCidade =  _cidade.Codigo;
                    _uf =  _cidade.UF;
                    this.MappingTable.Fields.Find(p => p.Atributo == "_codigoCidade").IncField = true;
                    this.MappingTable.Fields.Find(p => p.Atributo == "_uf").IncField = true;
                }
        }
        /// <summary>
        /// When the city table is in use, changing the state reloads the city with the old city
        /// code and adopts the code that lookup returns; the new city code is flagged here.
        /// </summary>
        public string UF
        {
            get { return _uf; }
            set
            {
                _uf = value;
                if ((MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabCidade))
                {
                    _cidade = new MD_Cidade(_codigoCidade, _uf);
                    _codigoCidade = _cidade.Codigo;
                    this.MappingTable.Fields.Find(p => p.Atributo == "_codigoCidade").IncField = true;
                }
                this.MappingTable.Fields.Find(p => p.Atributo == "_uf").IncField = true;
            }
        }
        public string Cep
        {
            get { return _cep; }
            set
            {
                _cep = value;
                this.MappingTable.Fields.Find(p => p.Atributo == "_cep").IncField = true;
            }
        }
        public ENN_StatusRegistro IdfIncluidoAlteradoExcluido
        {
            get { return (ENN_StatusRegistro)MDN_Enumerator.ConvertCharToEnum( typeof(ENN_StatusRegistro), _idIae); }
            set { _idIae = MDN_Enumerator.ConvertEnumToChar(value);
                this.MappingTable.Fields.Find(p => p.Atributo == "_idIae").IncField = true;
                }
        }
        #endregion

        #region Construtor
        public MD_Contato() : base(Persistencia.Conexao.Connection)
        {
            // Only CDCONT gets true as its first flag. Every setter looks up its entry in this
            // mapping, so it must be built before any property is set.
            MappingTable = new MappingTable("TMVOCONTATO");
            MappingTable.AddField("CDCONT", "_codigo", true, true);
            MappingTable.AddField("CDCL", "_codigoCliente", false, true);
            MappingTable.AddField("DSCGCP", "_cgcCpfCliente", false, true);
            MappingTable.AddField("DSCONT", "_nome", false, true);
            MappingTable.AddField("NUCGCC", "_cgcCpf", false, false);
            MappingTable.AddField("DTNASC", "_dataNascimento", false, false);
            MappingTable.AddField("DSHOBB", "_hobbie", false, false);
            MappingTable.AddField("DSCARG", "_cargo", false, false);
            MappingTable.AddField("NUTEL", "_telefone", false, false);
            MappingTable.AddField("NUCEL", "_celular", false, false);
            MappingTable.AddField("IDTIPO", "_tipoPessoa", false, true);
            MappingTable.AddField("DSMAIL", "_email", false, false);
            MappingTable.AddField("DSEND", "_endereco", false, false);
            MappingTable.AddField("DSBAIR", "_descricaoBairro", false, false);
            MappingTable.AddField("CDBAIR", "_codigoBairro", false, false);
            MappingTable.AddField("CDCID", "_codigoCidade", false, false);
            MappingTable.AddField("DSCID", "_descricaoCidade", false, false);
            MappingTable.AddField("DSUF", "_uf", false, false);
            MappingTable.AddField("CEP", "_cep", false, false);
            MappingTable.AddField("IDIAE", "_idIae", false, false);
        }

        /// <summary>
        /// Chains to the mapping constructor, sets the key without flagging it and loads that row.
        /// </summary>
        public MD_Contato(string codigo) : this()
        {
            _codigo = codigo;
            Load();
        }
        #endregion

        #region Métodos

        public override int Insert()
        {
            // A new code is drawn from the INC_TMVOCONTATO generator on every call, replacing any
            // earlier value.
            _codigo = (new MDN_Generator(EN_Generator.INC_TMVOCONTATO.ToString())).NextVal().ToString();
            // Marking INCLUIDO here makes later Update calls keep that mark and makes Delete
            // remove the row physically.
            this.IdfIncluidoAlteradoExcluido = ENN_StatusRegistro.INCLUIDO;
            // A contact whose Cliente was never assigned raises before base.Insert runs.
            if (_codigoCliente == "-1") throw new Exception("Não foi informado um cliente para esse contato");
            return base.Insert();
        }

        public override int Update()
        {
            // A row still marked INCLUIDO keeps that mark, so it is still exported as new; any
            // other state becomes ALTERADO.
            if (this.IdfIncluidoAlteradoExcluido != ENN_StatusRegistro.INCLUIDO) this.IdfIncluidoAlteradoExcluido = ENN_StatusRegistro.ALTERADO;
            return base.Update();
        }


        /// <summary>
        /// Retorna os contatos de um cliente que não foram excluídos
        /// </summary>
        /// <param name="codigoCliente">Código do cliente</param>
        /// <returns>DBDatatable com os dados dos contatos</returns>
        public static Ldx_DbDataTable BuscarContatos(string codigoCliente)
        {
            // Only excluded contacts are filtered out, so altered and unmarked ones are returned.
            // The client code has its quotes doubled, and a null becomes an empty string.
            string qry = " SELECT " +
            "     CDCONT, " +
            "     DSCONT, " +
            "     DSCARG, " +
            "     NUCEL, " +
            "     DSMAIL " +
            " FROM " +
            "     TMVOCONTATO " +
            " WHERE " +
            "     CDCL = '" + (codigoCliente ?? "").Replace("'", "''") + "' AND " +
            "     IDIAE <> '" + MDN_Enumerator.ConvertEnumToChar(ENN_StatusRegistro.EXCLUIDO) + "' ";

            return Persistencia.Conexao.Connection.SelectTable(qry, "TMVOCONTATO");
        }
        

        /// <summary>
        /// Remove um contato caso ainda não foi enviado para o servidor. Caso contrário, é marcado como excluído
        /// </summary>
        public override int Delete()
        {
            // An INCLUIDO row has never been exported, so it is removed by a direct DELETE on its
            // quote-doubled code, and the count from Execute is returned.
            if (this.IdfIncluidoAlteradoExcluido == ENN_StatusRegistro.INCLUIDO)
            {
                string sql = "DELETE FROM TMVOCONTATO " + 
                              "WHERE     CDCONT = '" + (_codigo ?? "").Replace("'", "''") + "'";
                return Persistencia.Conexao.Connection.Execute(sql);
            }
            else
            {
                // Exported rows stay in the table as EXCLUIDO so the deletion itself can be
                // exported. base.Update is called instead of this Update, because this Update
                // would overwrite EXCLUIDO with ALTERADO.
                this.IdfIncluidoAlteradoExcluido = ENN_StatusRegistro.EXCLUIDO;
                return base.Update();
            }
        }

        /// <summary>
        /// Verifica se há contatos para descarregar
        /// </summary>
        /// <returns>Verdadeiro caso existam contatos para descarregar</returns>
        public static bool ExisteDescarga()
        {
            // True when any row is INCLUIDO, ALTERADO or EXCLUIDO, the same three states that both
            // Descarregar overloads export.
            return Persistencia.Conexao.Connection.Select("SELECT 1 FROM TMVOCONTATO WHERE IDIAE IN ('" + MDN_Enumerator.ConvertEnumToChar(ENN_StatusRegistro.INCLUIDO) + "', '" + MDN_Enumerator.ConvertEnumToChar(ENN_StatusRegistro.ALTERADO) + "', '" + MDN_Enumerator.ConvertEnumToChar(ENN_StatusRegistro.EXCLUIDO) + "') ");
        }
        /// <summary>
        /// Método usado na descarga  para anexar a tabela a descargar
        /// </summary>
        public static bool Descarregar()
        {
            // Attaches only the rows in the three pending states, using the same filter as
            // ExisteDescarga.
            return (new Ldx_PckEd(Persistencia.Conexao.Connection)).ExpAnexarTabela("TMVOCONTATO", "WHERE IDIAE IN ('" + MDN_Enumerator.ConvertEnumToChar(ENN_StatusRegistro.INCLUIDO) + "', '" + MDN_Enumerator.ConvertEnumToChar(ENN_StatusRegistro.ALTERADO) + "', '" + MDN_Enumerator.ConvertEnumToChar(ENN_StatusRegistro.EXCLUIDO) + "') ");
        }

        public static bool Descarregar(ref MDN_LdxZFX descarga)
        {
            // Uses the same filter as the parameterless overload, but hands it to the supplied
            // export package instead of a new Ldx_PckEd.
            string q = "WHERE IDIAE IN ('" + MDN_Enumerator.ConvertEnumToChar(ENN_StatusRegistro.INCLUIDO) + "', '" + MDN_Enumerator.ConvertEnumToChar(ENN_StatusRegistro.ALTERADO) + "', '" + MDN_Enumerator.ConvertEnumToChar(ENN_StatusRegistro.EXCLUIDO) + "') ";
            return descarga.Export_Attach_Table("TMVOCONTATO", q, "LDXED");
        }

        public static bool RemoveALL()
        {
            string q;

            q = // Apaga todos os registros incluídos ou excluídos
                    " DELETE FROM TMVOCONTATO " +
                    " WHERE IDIAE IN ('" + MDN_Enumerator.ConvertEnumToChar(ENN_StatusRegistro.INCLUIDO) + "', '" + MDN_Enumerator.ConvertEnumToChar(ENN_StatusRegistro.EXCLUIDO) + "')";

            // The reset of altered rows runs only if the delete succeeded. A negative result
            // returns false and leaves ALTERADO rows untouched.
            if (Conexao.Connection.Execute(q) < 0) return false;

            q = // Apaga todas as Alterações
                    " UPDATE TMVOCONTATO " +
                    " SET IDIAE = ' ' " +
                    " WHERE IDIAE = '" + MDN_Enumerator.ConvertEnumToChar(ENN_StatusRegistro.ALTERADO) + "' ";

            // ALTERADO rows are kept, but their IDIAE becomes a blank, so none of the three
            // pending marks remains on them.
            return Conexao.Connection.Execute(q) >= 0;
        }

        #endregion
    }
}
