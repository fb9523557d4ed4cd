/*
 * Stores per-module delivery filters for messages in table TMVSASSMSGMOD, one row per pair of
 * message code CDMSG and module code CDMODL. Both non-default constructors set the two codes, set
 * IncField on both key fields and call Load. One builds from raw codes, the other from
 * MDN_Mensagem and MDN_Modulo objects. The Mensagem and Modulo properties build their objects
 * lazily and keep the codes in step when assigned. Incluir refreshes the message code from
 * Mensagem before Insert.
 */
using System;
using Persistencia;
using System.Landix;

namespace Modelo
{
    /// <summary>
    /// Classe com os filtros de envios por módulo
    /// </summary>
    public class MDN_MensagemModulo : ModelBase
    {
        private string _cod_mensagem = "";
        private string _cod_modulo = "";
        private MDN_Mensagem _mensagem;
        private MDN_Modulo _modulo;

        public MDN_MensagemModulo()
            : base(Persistencia.Conexao.Connection)
        {
            MappingTable = new MappingTable("TMVSASSMSGMOD");
            MappingTable.AddField("CDMSG", "_cod_mensagem", true, true);
            MappingTable.AddField("CDMODL", "_cod_modulo", true, true);
        }


        public MDN_MensagemModulo(string cod_mensagem, string cod_modulo)
            : this()
        {
            this._cod_mensagem = cod_mensagem;
            this._cod_modulo = cod_modulo;
            this.MappingTable.Fields.Find(p => p.Atributo == "_cod_mensagem").IncField = true;
            this.MappingTable.Fields.Find(p => p.Atributo == "_cod_modulo").IncField = true;

            Load();
        }

        public MDN_MensagemModulo(MDN_Mensagem mensagem, MDN_Modulo modulo)
            : this()
        {
            this.Mensagem = mensagem;
            this.Modulo = modulo;
            this.MappingTable.Fields.Find(p => p.Atributo == "_cod_mensagem").IncField = true;
            this.MappingTable.Fields.Find(p => p.Atributo == "_cod_modulo").IncField = true;

            Load();
        }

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

        public MDN_Modulo Modulo
        {
            get
            {
                // If no module was assigned, the object is built from _cod_modulo on first read;
                // with the default empty code this runs MDN_Modulo's Load for an empty key.
                if (this._modulo == null)
                {
                    this._modulo = new MDN_Modulo(this._cod_modulo);
                }
                return this._modulo;
            }
            set
            {
                this._modulo = value;
                // Assigning null throws NullReferenceException here when Codigo is read.
                this._cod_modulo = this._modulo.Codigo;
                this.MappingTable.Fields.Find(p => p.Atributo == "_cod_modulo").IncField = true;
            }
        }


        #region Static methods
        /// <summary>
        /// 
        /// Cria a tabela de interrelacionamento entre mensagens e módulos (TMVSASSMSGMOD)
        /// </summary>
        public static bool CriaTabela(out string nome_tabela)
        {
            Ldx_EngineTable tabela;

            tabela = new Ldx_EngineTable(Persistencia.Conexao.Connection, nome_tabela = "TMVSASSMSGMOD");
            tabela.AddField(new Ldx_Field("CDMSG", Ldx_Enum.DataTypes.String, 25, 0, false, "", true, false));
            tabela.AddField(new Ldx_Field("CDMODL", Ldx_Enum.DataTypes.String, 25, 0, false, "", true, false));

            if (tabela.OpenUpgradeTable())
            {
                tabela.Dispose();
                return true;
            }
            else
            {
                tabela.Dispose();
                return false;
            }
        }
        #endregion

        #region Methods
        public bool Incluir()
        {

            // Reading Mensagem here builds the message from _cod_mensagem if none was assigned, so
            // the code written is that object's Codigo.
            this._cod_mensagem = this.Mensagem.Codigo;

            // Succeeds only when Insert reports a result greater than zero.
            return (this.Insert() > 0);
        }


        #endregion
    }
}
