/*
 * Fills the TMVSCLNCP table and exports it. It also maps one of its rows to properties through
 * ModelBase. GeraInformacoes empties the table and refills it from TMVOVIS, TMVOCLI and TMVOVDCL
 * for the logged-in user's team and the date in MD_GlobalVars.DataDiaVisita. The parameterless
 * Descarregar regenerates the table and then attaches it to an export package, while the ref
 * overload attaches whatever the table already holds. CriaTabela creates or upgrades the table
 * layout and RemoveAll empties it. Each property setter stores its value and sets IncField on the
 * mapping entry registered for that field in the constructor.
 */
using System.Landix;
using System;
using Persistencia;

namespace Modelo
{
    public class MD_ClientesNaoCompraram : ModelBase
    {
        int _codIncremental = 0;
        private string _codCliente = "0";
        private string _codEquipe = "0";
        DateTime _dataNaoCompra;
        int _idfDia = 0;

        public int CodIncremental
        {
            get { return _codIncremental; }
            set
            {
                _codIncremental = value;
                // The attribute string must match exactly the name passed to AddField in the
                // constructor, because Find looks the entry up by that text; every setter below
                // follows the same rule.
                this.MappingTable.Fields.Find(p => p.Atributo == "_codIncremental").IncField = true;
            }
        }
        public string CodCliente
        {
            get { return _codCliente; }
            set
            {
                _codCliente = value;
                this.MappingTable.Fields.Find(p => p.Atributo == "_codCliente").IncField = true;
            }
        }
        public string CodEquipe
        {
            get { return _codEquipe; }
            set
            {
                _codEquipe = value;
                this.MappingTable.Fields.Find(p => p.Atributo == "_codEquipe").IncField = true;
            }
        }
        public DateTime DataNaoCompra
        {
            get { return _dataNaoCompra; }
            set
            {
                _dataNaoCompra = value;
                this.MappingTable.Fields.Find(p => p.Atributo == "_dataNaoCompra").IncField = true;
            }
        }
        public int IdfDia
        {
            get { return _idfDia; }
            set
            {
                _idfDia = value;
                this.MappingTable.Fields.Find(p => p.Atributo == "_idfDia").IncField = true;
            }
        }

        /// <summary>
        /// Registers each column-to-field pair, and only CDINC gets true as its first flag. Every
        /// setter looks up its entry in MappingTable, so it must be built here before any property
        /// is set.
        /// </summary>
        public MD_ClientesNaoCompraram() : base(Conexao.Connection)
        {
            MappingTable = new MappingTable("TMVSCLNCP");
            MappingTable.AddField("CDINC", "_codIncremental", true, true);
            MappingTable.AddField("CDCL", "_codCliente", false, true);
            MappingTable.AddField("CDEQP", "_codEquipe", false, true);
            MappingTable.AddField("DTNCO", "_dataNaoCompra", false, true);
            MappingTable.AddField("IDDIA", "_idfDia", false, true);
        }

        /// <summary>
        /// Chains to the parameterless constructor so the mapping exists before Load reads the row
        /// keyed by the given code.
        /// </summary>
        public MD_ClientesNaoCompraram(int codIncremental): this()
        {
            _codIncremental = codIncremental;
            Load();
        }

        /// <summary>
        /// The table is wiped first, so each run replaces the previous contents. A client qualifies
        /// only if four things hold: its TMVOVIS row is for the user's team, its IDDIA equals
        /// DiaSemanaData(DataDiaVisita) plus one, its TMVOCLI row is not marked 'E' and it is
        /// linked to the same team in TMVOVDCL. It must also have no TMVSCAB row with IDSTS '1' and
        /// IDORCA '0'. Every inserted row gets the same DTNCO, built from the visit date by
        /// DateTimeToDateTimeUnix.
        /// </summary>
        public static bool GeraInformacoes()
        {
            //Limpa a tabela atual
            Conexao.Connection.Execute("DELETE FROM TMVSCLNCP");

            //Gera o script de população da tabela.
            string q = " INSERT INTO TMVSCLNCP " +
                        " (      CDINC, " +
                        "      CDCL, " +
                        "       CDEQP, " +
                        "      DTNCO, " +
                        "      IDDIA " +
                        "  ) " +
                        " SELECT (SELECT (MAX(CDINC) + 1) FROM TMVSCLNCP), " +
                        "          CLI.CDCL, " +
                        "           VIS.CDEQP, " +
                        Conexao.Connection.DateTimeToDateTimeUnix(MD_GlobalVars.DataDiaVisita) + ", " +
                        "          VIS.IDDIA " +
                        " FROM TMVOVIS VIS " +
                        "       INNER JOIN TMVOCLI CLI " +
                        "          ON (CLI.CDCL = VIS.CDCL AND " +
                        "              CLI.IDIAE <> 'E') " +
                        "       INNER JOIN TMVOVDCL VDC " +
                        "          ON (VDC.CDCL = VIS.CDCL AND " +
                        "              VDC.CDEQP = '" + MDN_GlobalVars.Usuario.Equipe.Codigo + "') " +
                        " WHERE VIS.CDEQP = '" + MDN_GlobalVars.Usuario.Equipe.Codigo + "' " +
                        "   AND VIS.IDDIA = '" + (MDN_GlobalVars.DiaSemanaData(MD_GlobalVars.DataDiaVisita) + 1) + "' " +
                        "   AND VIS.CDCL NOT IN (SELECT CDCL FROM TMVSCAB WHERE IDSTS = '1' AND IDORCA = '0') ";

            //Informa o filtro de semana (caso tenha)
            if (MDN_GlobalVars.ParametrosPerfil.IdfFiltroTipoSemana)
            {
                // Odd week numbers pick '1' and even ones '2', with '0' always accepted. For
                // example, week 7 gives 7 % 2 = 1, so SEMANA IN ('0','1'), and week 8 gives SEMANA
                // IN ('0','2').
                q += " AND SEMANA IN ( '0', '" + (MD_GlobalVars.NumeroSemana(MD_GlobalVars.DataDiaVisita) % 2 > 0 ? 1 : 2) + "' ) ";
            }

            // Appended after the optional week filter so that it closes the WHERE clause. Grouping
            // on the client code yields one row per client even when several visits match.
            q += " GROUP BY VIS.CDCL ";

            // Any non-negative count counts as success, so a run where no client qualifies still
            // returns true.
            return Conexao.Connection.Execute(q) >= 0;
        }

        public static bool Descarregar()
        {
            // The && short-circuits, so if regeneration fails the table is not attached and false
            // is returned.
            return GeraInformacoes() && (new Ldx_PckEd(Conexao.Connection)).ExpAnexarTabela("TMVSCLNCP");
        }

        public static bool Descarregar(ref MDN_LdxZFX descarga)
        {
            // Attaches the table as it stands with an empty filter and does not regenerate it, so
            // the export carries whatever the last fill left there.
            return descarga.Export_Attach_Table("TMVSCLNCP", "", "LDXED");
        }

        public static bool RemoveAll()
        {
            string q = "DELETE FROM TMVSCLNCP";

            return Conexao.Connection.Execute(q) >= 0;
        }

        public static bool CriaTabela(out string nome_tabela)
        {
            Ldx_EngineTable ldxeng;
            // The out parameter is assigned inside the argument list, before the engine is
            // constructed.
            ldxeng = new Ldx_EngineTable(Persistencia.Conexao.Connection, nome_tabela = "TMVSCLNCP");
            ldxeng.AddField(new Ldx_Field("CDINC", Ldx_Enum.DataTypes.Integer, 10, 0, true, "0", true, false));
            ldxeng.AddField(new Ldx_Field("CDCL", Ldx_Enum.DataTypes.String, 25, 0, true, "0", false, false));
            ldxeng.AddField(new Ldx_Field("CDEQP", Ldx_Enum.DataTypes.String, 25, 0, true, "0", false, false));
            ldxeng.AddField(new Ldx_Field("DTNCO", Ldx_Enum.DataTypes.DateTime, 10, 0, true, "0", false, false));
            ldxeng.AddField(new Ldx_Field("IDDIA", Ldx_Enum.DataTypes.Integer, 10, 0, true, "0", false, false));
            // The engine is disposed on both paths, and the return value mirrors OpenUpgradeTable.
            if (!ldxeng.OpenUpgradeTable())
            {
                ldxeng.Dispose();
                return false;
            }
            else
            {
                ldxeng.Dispose();
                return true;
            }
        }
    }
}
