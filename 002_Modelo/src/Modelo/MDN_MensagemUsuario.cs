/*
 * Tracks each message sent to a user in table TMVSASSMSGUSU: the key pair CDMSG/CDUSU plus
 * first-read date DTPLMS, last-read date DTULMS and the sent flag IDMSEN. Constructors build the
 * mapping, set the key codes from strings or objects, and call the overridden Load. That Load
 * first resets both dates to 1970-01-01, so Lida can tell unread rows from read ones. Property
 * setters set IncField on their mapped field; Incluir inserts a new row and Editar updates an
 * existing one. CriaTabela creates the table and an index on user and first-read date.
 */
using System;
using System.Landix;
using Persistencia;

namespace Modelo
{
    /// <summary>
    /// 
    /// Classe para interrelacionamento entre mensagem e usuários
    /// tabela TMVSASSMSGUSU
    /// 
    /// </summary>
    public class MDN_MensagemUsuario : ModelBase
    {
        #region Atributos
        private string _cod_mensagem = "";
        private string _cod_usuario = "";
        private MDN_Mensagem _mensagem;
        private MDN_Usuario _usuario;
        /// <summary>
        /// Unset, these hold DateTime.MinValue; Load replaces both with 1970-01-01 before reading.
        /// </summary>
        private DateTime _dat_pr_leitura;
        private DateTime _dat_ult_leitura;
        private string _idf_enviada = "";
        #endregion

        #region Construtores
        public MDN_MensagemUsuario()
            : base(Persistencia.Conexao.Connection)
        {
            MappingTable = new MappingTable("TMVSASSMSGUSU");
            MappingTable.AddField("CDMSG", "_cod_mensagem", true, true);
            MappingTable.AddField("CDUSU", "_cod_usuario", true, true);
            MappingTable.AddField("DTPLMS", "_dat_pr_leitura", false, false);
            MappingTable.AddField("DTULMS", "_dat_ult_leitura", false, false);
            MappingTable.AddField("IDMSEN", "_idf_enviada", false, false);
        }


        public MDN_MensagemUsuario(string cod_mensagem, string cod_usuario)
            : this()
        {
            this._cod_mensagem = cod_mensagem;
            this._cod_usuario = cod_usuario;
            this.MappingTable.Fields.Find(p => p.Atributo == "_cod_mensagem").IncField = true;
            this.MappingTable.Fields.Find(p => p.Atributo == "_cod_usuario").IncField = true;

            Load();
        }

        /// <summary>
        /// No explicit IncField lines are needed here because the Mensagem and Usuario setters
        /// already set the flag on both key fields.
        /// </summary>
        public MDN_MensagemUsuario(MDN_Mensagem mensagem, MDN_Usuario usuario)
            : this()
        {
            this.Mensagem = mensagem;
            this.Usuario = usuario;

            Load();
        }
        #endregion

        #region Propriedades
        public MDN_Mensagem Mensagem
        {
            get
            {
                if (this._mensagem == null)
                {
                    this._mensagem = new MDN_Mensagem(this._cod_mensagem);
                }
                return this._mensagem;
            }
            set
            {
                this._mensagem = value;
                this._cod_mensagem = this._mensagem.Codigo;
                this.MappingTable.Fields.Find(p => p.Atributo == "_cod_mensagem").IncField = true;
            }
        }

        public MDN_Usuario Usuario
        {
            get
            {
                if (this._usuario == null)
                {
                    this._usuario = new MDN_Usuario(this._cod_usuario);
                }
                return this._usuario;
            }
            set
            {
                this._usuario = value;
                this._cod_usuario = this._usuario.Codigo;
                this.MappingTable.Fields.Find(p => p.Atributo == "_cod_usuario").IncField = true;
            }
        }

        public DateTime DatPrLeitura
        {
            get { return _dat_pr_leitura; }
            set
            {
                _dat_pr_leitura = value;
                MappingTable.Fields.Find(p => p.Atributo == "_dat_pr_leitura").IncField = true;

            }
        }

        public DateTime DatUltLeitura
        {
            get { return _dat_ult_leitura; }
            set
            {
                _dat_ult_leitura = value;
                MappingTable.Fields.Find(p => p.Atributo == "_dat_ult_leitura").IncField = true;
            }
        }


        public string IdfEnviada
        {
            get { return _idf_enviada; }
            set
            {
                _idf_enviada = value;
                MappingTable.Fields.Find(p => p.Atributo == "_idf_enviada").IncField = true;
            }
        }

        /// <summary>
        /// True only when the first-read date is after 1970-01-01, the value Load puts in place; a
        /// date left at DateTime.MinValue or at exactly midnight of that day reads as unread.
        /// </summary>
        public bool Lida
        {
            get
            {
                return _dat_pr_leitura > new DateTime(1970, 1, 1);
            }
        }
        #endregion

        #region Metodos publicos
        #region Sobrescrita

        /// <summary>
        /// Sobreposição para inicializar datas não preenchidas com 01/01/1970
        /// </summary>
        public override bool Load()
        {
            // Going through the properties rather than the fields also sets IncField on both date
            // fields. If base.Load does not overwrite them, they keep 1970-01-01 and Lida returns
            // false.
            DatPrLeitura = new DateTime(1970, 1, 1, 0, 0, 0);
            DatUltLeitura = new DateTime(1970, 1, 1, 0, 0, 0);

            return base.Load();
        }
        #endregion
        #endregion

        #region Metodos estaticos
        /// <summary>
        /// 
        /// Método para criação da tabela 
        /// 
        /// </summary>
        public static bool CriaTabela(out string nome_tabela)
        {
            Ldx_EngineTable tabela;

            tabela = new Ldx_EngineTable(Persistencia.Conexao.Connection, nome_tabela = "TMVSASSMSGUSU");
            tabela.AddField(new Ldx_Field("CDMSG", Ldx_Enum.DataTypes.String, 25, 0, true, "", true, false));
            tabela.AddField(new Ldx_Field("CDUSU", Ldx_Enum.DataTypes.String, 25, 0, true, "", true, false));
            tabela.AddField(new Ldx_Field("DTPLMS", Ldx_Enum.DataTypes.DateTime, 10, 0, false, "", false, false));
            tabela.AddField(new Ldx_Field("DTULMS", Ldx_Enum.DataTypes.DateTime, 10, 0, false, "", false, false));
            tabela.AddField(new Ldx_Field("IDMSEN", Ldx_Enum.DataTypes.String, 1, 0, false, "0", false, false));

            // On a failed upgrade the method returns false before the index step; on success it
            // goes on to the index.
            if (tabela.OpenUpgradeTable())
            {
                tabela.Dispose();
            }
            else
            {
                tabela.Dispose();
                return false;
            }
            // The index on (CDUSU, DTPLMS) is created only when ExistIndex reports it missing, so
            // repeated calls do not try to create it twice.
            string strSQL = "CREATE INDEX TMVSASSMSGUSU_X1 ON TMVSASSMSGUSU (CDUSU,DTPLMS)";
            if (!Persistencia.Conexao.Connection.ExistIndex("TMVSASSMSGUSU_X1"))
            {
                Persistencia.Conexao.Connection.Execute(strSQL);
            }
            return true;
        }

        #endregion

        public bool Incluir()
        {

            // The code is taken from the message object only when one was assigned; otherwise
            // the code already held is kept.
            if (this._mensagem != null)
                this._cod_mensagem = this._mensagem.Codigo;

            return (this.Insert() > 0);
        }

        public bool Editar()
        {
            // Any result of zero or more counts as success, so an update that matches no row still
            // returns true; only a negative Update result gives false.
            return (this.Update() >= 0);
        }
    }
}
