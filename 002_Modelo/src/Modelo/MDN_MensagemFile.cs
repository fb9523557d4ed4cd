/*
 * Links a message to a file through table TMVSASSMSGARQ, keyed by CDMSG and CDFILE. Objects can be
 * built from two codes or from a message and a file object, and both paths end in Load. The
 * Mensagem and Arquivo properties build their objects lazily from the stored codes. When either
 * property is set, it copies the object's key back into the code field and sets that field's
 * IncField flag. CriaTabela creates or upgrades the table, and Incluir inserts the pair.
 */
using System;
using System.Landix;
using Persistencia;

namespace Modelo
{
    /// <summary>
    /// Classe para interrelacionamento entre mensagem e arquivo
    /// </summary>
    public class MDN_MensagemFile : ModelBase
    {
        private string _cod_mensagem = "";
        private string _cod_file = "";
        private MDN_Mensagem _mensagem;
        private MDN_File _file;

        public MDN_MensagemFile() : base(Persistencia.Conexao.Connection)
        {
            MappingTable = new MappingTable("TMVSASSMSGARQ");
            MappingTable.AddField("CDMSG", "_cod_mensagem", true, true);
            MappingTable.AddField("CDFILE", "_cod_file", true, true);
        }

        public MDN_MensagemFile(string cod_mensagem, string cod_file)
            : this()
        {
            // Unlike the object-based constructor, this one writes the codes straight into the
            // fields and does not touch the IncField flags.
            this._cod_mensagem = cod_mensagem;
            this._cod_file = cod_file;
            Load();

        }

        public MDN_MensagemFile(MDN_Mensagem mensagem, MDN_File arquivo)
            : this()
        {
            this.Mensagem = mensagem;
            this.Arquivo = arquivo;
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

        public MDN_File Arquivo
        {
            get
            {
                if (_file == null)
                {
                    _file = new MDN_File(_cod_file);
                }
                return _file;
            }
            set
            {
                _file = value;
                // The file key is the file's Nome, not a Codigo, so CDFILE holds the name; the
                // getter above passes that same value to the MDN_File constructor.
                _cod_file = _file.Nome;
                MappingTable.Fields.Find(p => p.Atributo == "_cod_file").IncField = true;
            }
        }

        #region static methods
        /// <summary>
        /// 
        /// Cria a tabela de interrelacionamento entre mensagens e arquivos (TMVSASSMSGARQ)
        /// </summary>
        public static bool CriaTabela(out string nome_tabela)
        {
            Ldx_EngineTable tabela;

            tabela = new Ldx_EngineTable(Persistencia.Conexao.Connection, nome_tabela = "TMVSASSMSGARQ");
            tabela.AddField(new Ldx_Field("CDMSG", Ldx_Enum.DataTypes.String, 25, 0, false, "", true, false));
            tabela.AddField(new Ldx_Field("CDFILE", Ldx_Enum.DataTypes.String, 25, 0, false, "", true, false));

            // The table object is disposed on both branches; the boolean from OpenUpgradeTable is
            // passed straight to the caller.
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
        #region Public methods
        public bool Incluir()
        {
            // This reads the property, which loads the message from its code if no message
            // object was assigned first.
            this._cod_mensagem = this.Mensagem.Codigo;

            return (this.Insert() > 0);
        }

        #endregion
}
}
