/*
 * Maps one record of table TPMNPPESQ, which ties a survey, a route and a sample to a reason code,
 * a registration date and a transmitted flag, and offers static helpers for that table. Each
 * property setter stores its value, then sets IncField on the MappingTable entry whose attribute
 * name matches its private field. Setters search that map, so the parameterless constructor, which
 * builds it, must run before any of them. The other constructors chain to it, assign codes and
 * then load. The static methods work on the whole table: they check for untransmitted rows, export
 * them, delete them, and create or upgrade the table.
 */
using System;
using System.Landix;
using Persistencia;

namespace Modelo
{
    public class MDS_PesquisaMotivoNaoPesquisa : ModelBase
    {
        #region Atributos e Propriedades

        string _codigo = "";
        public string Codigo
        {
            get { return _codigo; }
            // Find matches the attribute string given as the second AddField argument. If the
            // field is renamed without renaming that string, Find returns no entry and this setter
            // throws.
            set { _codigo = value; MappingTable.Fields.Find(p => p.Atributo == "_codigo").IncField = true; }
        }

        string _codPesquisa = "";
        public string CodPesquisa
        {
            get { return _codPesquisa; }
            set { _codPesquisa = value; MappingTable.Fields.Find(p => p.Atributo == "_codPesquisa").IncField = true; }
        }

        string _codRoteiro = "";
        public string CodRoteiro
        {
            get { return _codRoteiro; }
            set { _codRoteiro = value; MappingTable.Fields.Find(p => p.Atributo == "_codRoteiro").IncField = true; }
        }

        string _codAmostra = "";
        public string CodAmostra
        {
            get { return _codAmostra; }
            set { _codAmostra = value; MappingTable.Fields.Find(p => p.Atributo == "_codAmostra").IncField = true; }
        }

        string _codMotivo = "";
        public string CodMotivo
        {
            get { return _codMotivo; }
            set { _codMotivo = value; MappingTable.Fields.Find(p => p.Atributo == "_codMotivo").IncField = true; }
        }

        /// <summary>
        /// Defaults to the moment the object is built, so a new record carries its creation time
        /// unless DataRegistro is assigned.
        /// </summary>
        DateTime _dataRegistro = DateTime.Now;
        public DateTime DataRegistro
        {
            get { return _dataRegistro; }
            set { _dataRegistro = value; MappingTable.Fields.Find(p => p.Atributo == "_dataRegistro").IncField = true; }
        }

        /// <summary>
        /// Kept as the text "0" or "1" to fit the one-character IDSTS column. The bool property
        /// converts in both directions, and any stored text other than "1" reads as false.
        /// </summary>
        string _idfTransmitido = "0";
        public bool IdfTransmitido
        {
            get { return _idfTransmitido == "1"; }
            set { _idfTransmitido = value ? "1" : "0"; MappingTable.Fields.Find(p => p.Atributo == "_idfTransmitido").IncField = true; }
        }

        /// <summary>
        /// Has no initial value, so it stays null until assigned, unlike the other string fields,
        /// which start empty.
        /// </summary>
        string _cod_mw;
        public string CodMW {
            get { return _cod_mw; }
            set { _cod_mw = value; MappingTable.Fields.Find(p => p.Atributo == "_cod_mw").IncField = true; }
        }
       

        #endregion

        #region Construtores

        public MDS_PesquisaMotivoNaoPesquisa() : base(Persistencia.Conexao.Connection)
        {
            // In each entry the first argument is the table column and the second is the private
            // field the setters look up. CDMNPQ is the only entry with true in the third argument,
            // and it is the same column CriaTabela marks in its seventh argument.
            this.MappingTable = new MappingTable("TPMNPPESQ");
            this.MappingTable.AddField("CDMNPQ", "_codigo", true, true);
            this.MappingTable.AddField("CDPESQ", "_codPesquisa", false, true);
            this.MappingTable.AddField("CDROTE", "_codRoteiro", false, true);
            this.MappingTable.AddField("CDAMOS", "_codAmostra", false, true);
            this.MappingTable.AddField("CDMNPE", "_codMotivo", false, true);
            this.MappingTable.AddField("DTGRMN", "_dataRegistro", false, true);
            this.MappingTable.AddField("IDSTS", "_idfTransmitido", false, true);
            this.MappingTable.AddField("CDMW", "_cod_mw", false, false);
        }

        /// <summary>
        /// Construtor que carrega os dados da estrutura usando a chave primária (Codigo)
        /// </summary>
        /// <param name="codigo">Código que representa de forma única a entidade</param>
        public MDS_PesquisaMotivoNaoPesquisa(string codigo) : this()
        {
            // Setting Codigo before the inherited Load also flags the key field.
            this.Codigo = codigo;
            this.Load();
        }

        public MDS_PesquisaMotivoNaoPesquisa(string codPesquisa, string codRoteiro, string codAmostra) : this()
        {
            // Assigns the three codes through their setters so each is flagged, then calls
            // LoadSemChave with Codigo still empty.
            this.CodPesquisa = codPesquisa;
            this.CodRoteiro = codRoteiro;
            this.CodAmostra = codAmostra;
            this.LoadSemChave();
        }

        #endregion
        #region Métodos Static onde passa algum codigo

        public static bool ExisteDescarga()
        {
            // IDSTS '0' is what IdfTransmitido false writes, so this counts untransmitted rows.
            // The result table is disposed before returning.
            Ldx_DbDataTable DT = Conexao.Connection.SelectTable("SELECT COUNT(1) AS TOTAL FROM TPMNPPESQ WHERE IDSTS = '0'");
            bool retorno = (DT.FieldByName("TOTAL").AsInteger > 0);
            DT.Dispose();
            
            return retorno;
        }

        public static bool RemoveAll()
        {
            // Deletes every row, whether transmitted or not. Any Execute result of zero or more
            // counts as success, so an empty table still returns true.
            return Conexao.Connection.Execute("DELETE FROM TPMNPPESQ") >= 0;
        }

        public static bool Descarregar(ref MDN_LdxZFX descarga)
        {
            // The filter is empty, so the whole table is exported, not only rows with IDSTS '0'.
            return descarga.Export_Attach_Table("TPMNPPESQ", "", "LDXED");
        }

        public static bool CriaTabela(out String nomeTabela)
        {
            // The name is assigned before anything can fail, so the caller gets it even when false
            // is returned.
            nomeTabela = "TPMNPPESQ";
            
            Ldx_EngineTable et = new Ldx_EngineTable(Persistencia.Conexao.Connection, nomeTabela);
            et.AddField(new Ldx_Field("CDMNPQ", Ldx_Enum.DataTypes.String, 36, 0, true, "", true, false));
            et.AddField(new Ldx_Field("CDPESQ", Ldx_Enum.DataTypes.String, 36, 0, true, "", false, false));
            et.AddField(new Ldx_Field("CDMNPE", Ldx_Enum.DataTypes.String, 36, 0, true, "", false, false));
            et.AddField(new Ldx_Field("CDROTE", Ldx_Enum.DataTypes.String, 36, 0, true, "", false, false));
            et.AddField(new Ldx_Field("CDAMOS", Ldx_Enum.DataTypes.String, 36, 0, true, "", false, false));
            et.AddField(new Ldx_Field("DTGRMN", Ldx_Enum.DataTypes.DateTime, 10, 0, true, "0", false, false));
            et.AddField(new Ldx_Field("IDSTS", Ldx_Enum.DataTypes.String, 1, 0, true, "0", false, false));
            et.AddField(new Ldx_Field("CDMW", Ldx_Enum.DataTypes.String, 36, 0, true, "0", false, false));
            // The engine table is disposed on both the failure path and the success path.
            if (!et.OpenUpgradeTable()) {
                et.Dispose();
                return false;
            }
            et.Dispose();

            return true;
        }
        #endregion
    }
}
