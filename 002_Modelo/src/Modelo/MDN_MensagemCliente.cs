/*
 * Links a message to a client through rows of table TMVSASSMSGCLI, keyed by message code CDMSG and
 * client code CDCL. The parameterless constructor only builds the column mapping. The other
 * constructor assigns the message and the client code, sets IncField on both key fields and calls
 * Load. The Mensagem and Cliente properties keep each object and its code in step, building the
 * object from its code on first read. Incluir copies the message code from Mensagem before Insert,
 * and MensagensCliente lists the messages linked to a given client.
 */
using System;
using System.Collections.Generic;
using Persistencia;
using System.Landix;

namespace Modelo
{
    /// <summary>
    /// 
    /// Classe para envio da mensagem de 1x1
    /// 
    /// </summary>
    public class MDN_MensagemCliente : ModelBase
    {
        private string _cod_mensagem = "";
        private string _cod_cliente = "";
        private MDN_Mensagem _mensagem;
        private MD_Cliente _cliente;

        public MDN_MensagemCliente()
            : base(Persistencia.Conexao.Connection)
        {
            // Each AddField ties a column to the private field named in the second argument; the
            // setters and constructors below look fields up by that name, so renaming a private
            // field means changing these strings too.
            MappingTable = new MappingTable("TMVSASSMSGCLI");
            MappingTable.AddField("CDMSG", "_cod_mensagem", true, true);
            MappingTable.AddField("CDCL", "_cod_cliente", true, true);
        }


        public MDN_MensagemCliente(MDN_Mensagem mensagem, string cod_cliente)
            : this()
        {
            this.Mensagem = mensagem;
            this._cod_cliente = cod_cliente;
            this.MappingTable.Fields.Find(p => p.Atributo == "_cod_mensagem").IncField = true;
            this.MappingTable.Fields.Find(p => p.Atributo == "_cod_cliente").IncField = true;

            Load();
        }

        public MDN_Mensagem Mensagem
        {
            get
            {
                // Built from the stored code on first read and then cached, so a later change of
                // _cod_mensagem does not replace an object already built.
                if (this._mensagem == null)
                {
                    this._mensagem = new MDN_Mensagem(this._cod_mensagem);
                }
                return this._mensagem;
            }
            set
            {
                // A null value throws NullReferenceException when Codigo is read on the next line.
                this._mensagem = value;
                this._cod_mensagem = this._mensagem.Codigo;
                this.MappingTable.Fields.Find(p => p.Atributo == "_cod_mensagem").IncField = true;
            }
        }

        public MD_Cliente Cliente
        {
            get
            {
                if (this._cliente == null)
                {
                    this._cliente = new MD_Cliente(this._cod_cliente);
                }
                return this._cliente;
            }
            set
            {
                this._cliente = value;
                this._cod_cliente = this._cliente.Codigo;
                this.MappingTable.Fields.Find(p => p.Atributo == "_cod_cliente").IncField = true;
            }
        }



        #region Static methods

        public static bool CriaTabela(out string nome_tabela)
        {
            Ldx_EngineTable tabela;

            tabela = new Ldx_EngineTable(Persistencia.Conexao.Connection, nome_tabela = "TMVSASSMSGCLI");
            tabela.AddField(new Ldx_Field("CDMSG", Ldx_Enum.DataTypes.String, 25, 0, false, "", true, false));
            tabela.AddField(new Ldx_Field("CDCL", Ldx_Enum.DataTypes.String, 25, 0, false, "", true, false));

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

        public List<MDN_Mensagem> MensagensCliente(MD_Cliente cliente)
        {
            List<MDN_Mensagem> list_obj = new List<MDN_Mensagem>();
            // Single quotes in the client code are doubled so the value stays inside the SQL
            // literal, e.g. O'B becomes O''B; a null code becomes an empty string.
            string strSQL = " SELECT CDMSG "+
           " FROM TMVSASSMSGCLI "+
           " WHERE CDCL = '" + (cliente.Codigo ?? "").Replace("'", "''") + "'";

            Ldx_DbDataReader dr = Persistencia.Conexao.Connection.SelectReader(strSQL);

            // The reader starts on its first row, so the do-while adds that row before Next moves
            // on; an empty result returns an empty list.
            if (!dr.IsEmpty)
            {
                do
                list_obj.Add (new MDN_Mensagem(dr.FieldByName("CDMSG").AsString));
                    
                while (dr.Next());
            }
            dr.Close();
            dr.Dispose();

            return list_obj;
        }

        #region Methods
        public bool Incluir()
        {
            this._cod_mensagem = this.Mensagem.Codigo;

            return (this.Insert() > 0);
        }

        #endregion

    }

}
