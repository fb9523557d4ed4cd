/*
 * Maps client event history rows of TMVOHERC and exports the rows marked with IDEIS = '1'. An
 * instance loads a row by code, client and team, and builds its category, client and team objects
 * lazily from the stored codes. The static methods share the IDEIS = '1' filter: ExisteDescarga
 * counts those rows, the two Descarregar overloads attach them to an export package, and RemoveALL
 * deletes them. All four therefore act on the same set of rows.
 */
using System;
using System.Landix;
using Persistencia;

namespace Modelo
{
    public class MD_HistoricoEventoCliente : ModelBase
    {
        #region Atributos

        private string _codigo;
        private string _codCategoria;
        private MD_CategoriaHistoricoEvento _categoria;
        private string _codCliente;
        private MD_Cliente _cliente;
        private string _codEquipe;
        private MD_Equipe _equipe;
        private string _codContato = "";
        private DateTime _dataHistoricoEvento;
        private string _desHistoricoEvento = "";
        /// <summary>
        /// Defaults to "0", so an instance's row falls outside the IDEIS = '1' set used by the
        /// static export and delete methods unless this property is changed.
        /// </summary>
        private string _idfEventoIncluidoSSM = "0";

        #endregion Atributos

        #region Propriedades

        public string Codigo
        {
            get
            {
                return _codigo;
            }
            set
            {
                _codigo = value;
                this.MappingTable.Fields.Find(p => p.Atributo == "_codigo").IncField = true;
            }
        }

        /// <summary>
        /// Built from _codCategoria on first read and then cached; the setter replaces both the
        /// object and the code, and it throws on a null value.
        /// </summary>
        public MD_CategoriaHistoricoEvento Categoria
        {
            get
            {
                if (_categoria == null)
                {
                    _categoria = new MD_CategoriaHistoricoEvento(_codCategoria);
                }
                return _categoria;
            }
            set
            {
                _categoria = value;
                _codCategoria = _categoria.Codigo;

                this.MappingTable.Fields.Find(p => p.Atributo == "_codCategoria").IncField = true;
            }
        }

        public MD_Cliente Cliente
        {
            get
            {
                if (_cliente == null)
                {
                    _cliente = new MD_Cliente(_codCliente);
                }
                return _cliente;
            }
            set
            {
                _cliente = value;
                _codCliente = _cliente.Codigo;

                this.MappingTable.Fields.Find(p => p.Atributo == "_codCliente").IncField = true;
            }
        }

        public MD_Equipe Equipe
        {
            get
            {
                if (_equipe == null)
                {
                    _equipe = new MD_Equipe(_codEquipe);
                }
                return _equipe;
            }
            set
            {
                _equipe = value;
                _codEquipe = _equipe.Codigo;

                this.MappingTable.Fields.Find(p => p.Atributo == "_codEquipe").IncField = true;
            }
        }

        public string CodContato
        {
            get
            {
                return _codContato;
            }
            set
            {
                _codContato = value;
                this.MappingTable.Fields.Find(p => p.Atributo == "_codContato").IncField = true;
            }
        }

        public DateTime DataHistoricoEvento
        {
            get
            {
                return _dataHistoricoEvento;
            }
            set
            {
                _dataHistoricoEvento = value;
                this.MappingTable.Fields.Find(p => p.Atributo == "_dataHistoricoEvento").IncField = true;
            }
        }

        public string DesHistoricoEvento
        {
            get
            {
                return _desHistoricoEvento;
            }
            set
            {
                _desHistoricoEvento = value;
                this.MappingTable.Fields.Find(p => p.Atributo == "_desHistoricoEvento").IncField = true;
            }
        }

        public string IdfEventoIncluidoSSM
        {
            get
            {
                return _idfEventoIncluidoSSM;
            }
            set
            {
                _idfEventoIncluidoSSM = value;
                this.MappingTable.Fields.Find(p => p.Atributo == "_idfEventoIncluidoSSM").IncField = true;
            }
        }

        #endregion Propriedades

        #region Metodos

        public MD_HistoricoEventoCliente()
            : base(Persistencia.Conexao.Connection)
        {
            this.MappingTable = new Persistencia.MappingTable("TMVOHERC");
            this.MappingTable.AddField("CDEHRC", "_codigo", true, true);
            this.MappingTable.AddField("CDCHRC", "_codCategoria", false, true);
            this.MappingTable.AddField("CDCL", "_codCliente", false, true);
            this.MappingTable.AddField("CDEQP", "_codEquipe", false, false);
            this.MappingTable.AddField("CDCONT", "_codContato", false, false);
            this.MappingTable.AddField("DTEHRC", "_dataHistoricoEvento", false, false);
            this.MappingTable.AddField("DSEHRC", "_desHistoricoEvento", false, false);
            this.MappingTable.AddField("IDEIS", "_idfEventoIncluidoSSM", false, true);
        }

        /// <summary>
        /// Chains to the parameterless constructor so the mapping exists. It then sets the key, the
        /// client and the team through their setters, which copy the codes and flag their entries,
        /// before loading. A null client or team throws before Load is reached.
        /// </summary>
        public MD_HistoricoEventoCliente(string codigo, MD_Cliente cliente, MD_Equipe equipe)
            : this()
        {
            this.Codigo = codigo;
            this.Cliente = cliente;
            this.Equipe = equipe;

            this.Load();
        }

        /// <summary>
        /// Builds a new package on the shared connection and attaches every TMVOHERC row with IDEIS
        /// = '1'; the library's success flag is passed back unchanged.
        /// </summary>
        public static bool Descarregar()
        {
            // Cria o Pacote de Dados
            Ldx_PckEd packageFile = new Ldx_PckEd(Persistencia.Conexao.Connection);

            // Adiciona a tabela de históricos de eventos incluídos ao pacote
            bool exportOk = packageFile.ExpAnexarTabela(
                "TMVOHERC",
                "WHERE IDEIS = '1'"
                );

            return exportOk;
        }

        /// <summary>
        /// Selects the same rows as the other overload but attaches them to a package the caller
        /// already holds, with the extra argument "LDXED"; the reference is not reassigned here.
        /// </summary>
        public static bool Descarregar(ref MDN_LdxZFX descarga)
        {
            // Adiciona a tabela de históricos de eventos incluídos à descarga
            bool exportOk = descarga.Export_Attach_Table(
                "TMVOHERC",
                "WHERE IDEIS = '1'",
                "LDXED"
                );

            return exportOk;
        }

        /// <summary>
        /// True when at least one row has IDEIS = '1'; the counting table is disposed before the
        /// result is returned.
        /// </summary>
        public static bool ExisteDescarga()
        {
            Ldx_DbDataTable totDados = Persistencia.Conexao.Connection.SelectTable(
                "SELECT COUNT(1) AS TOTAL FROM TMVOHERC WHERE IDEIS = '1'"
                );

            // COUNT(1) without GROUP BY always yields exactly one row, so TOTAL can be read
            // without checking for an empty result.
            bool totalOK = totDados.FieldByName("TOTAL").AsInteger > 0;

            totDados.Dispose();

            return totalOK;
        }

        /// <summary>
        /// Removes only the rows flagged with IDEIS = '1', leaving all others in place, and writes
        /// the number removed to the general log.
        /// </summary>
        public static bool RemoveALL()
        {
            // Log de Ocorrencia
            MDN_GlobalVars.EscreveLogGeral("MD_HistoricoEventoCliente.RemoveAll()", Ldx_Log.EN_NiveisLog.SEQUENCIA_METODOS);

            // Delete de todos os registro, somente para os status IDEIS = 1
            int totRemovidos = Conexao.Connection.Execute("DELETE FROM TMVOHERC WHERE IDEIS = '1'");

            MDN_GlobalVars.EscreveLogGeral("Quantidade de históricos de eventos removidos: " + totRemovidos.ToString(), Ldx_Log.EN_NiveisLog.DINAMICA_DE_USO);

            // Zero removed rows still counts as success; only a negative count from Execute
            // returns false.
            return totRemovidos >= 0;
        }

        #endregion Metodos
    }
}
