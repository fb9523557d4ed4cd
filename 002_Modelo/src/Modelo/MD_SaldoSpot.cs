/*
 * Keeps a team's spot balance in TMVSSALDOSPOT as three values: the initial and last-received
 * amounts from the incoming MD_SaldoPedidosSpot record, and the seller's running amount.
 * AtualizaSaldoSpotCarga merges a newer incoming record into the stored row for the current user's
 * team. ConsolidaSaldo refreshes the seller amount from that team, and both Descarregar overloads
 * export only that team's row. CriaTabela creates or upgrades the table, and each property setter
 * flags its mapping entry by attribute name.
 */
using System;
using System.Landix;
using Persistencia;

namespace Modelo
{
    public class MD_SaldoSpot : ModelBase
    {
        private string _codEquipe = "0";
        public string CodEquipe
        {
            get { return _codEquipe; }
            set
            {
                _codEquipe = value;
                MappingTable.Fields.Find(p => p.Atributo == "_codEquipe").IncField = true;
            }
        }

        private DateTime _dataSaldo;
        public DateTime DataSaldo
        {
            get { return _dataSaldo; }
            set
            {
                _dataSaldo = value;
                MappingTable.Fields.Find(p => p.Atributo == "_dataSaldo").IncField = true;
            }
        }

        //data de atualização do ultimo saldo enviado pelo gestor.

        private decimal _vlrSaldoInicial;
        public decimal VlrSaldoInicial
        {
            get { return _vlrSaldoInicial; }
            set
            {
                _vlrSaldoInicial = value;
                MappingTable.Fields.Find(p => p.Atributo == "_vlrSaldoInicial").IncField = true;
            }
        }

        private decimal _vlrSaldoAtualizado;
        public decimal VlrSaldoAtualizado
        {
            get { return _vlrSaldoAtualizado; }
            set
            {
                _vlrSaldoAtualizado = value;
                MappingTable.Fields.Find(p => p.Atributo == "_vlrSaldoAtualizado").IncField = true;
            }
        }

        private decimal _vlrSaldoVendedor;
        public decimal VlrSaldoVendedor
        {
            get { return _vlrSaldoVendedor; }
            set
            {
                _vlrSaldoVendedor = value;
                MappingTable.Fields.Find(p => p.Atributo == "_vlrSaldoVendedor").IncField = true;
            }
        }

        public MD_SaldoSpot() : base(Conexao.Connection)
        {
            MappingTable = new MappingTable("TMVSSALDOSPOT");

            MappingTable.AddField("CDEQP", "_codEquipe", true, true);
            MappingTable.AddField("DTATUA", "_dataSaldo", false, true);
            MappingTable.AddField("VLSLIN", "_vlrSaldoInicial", false, true);
            MappingTable.AddField("VLSLAT", "_vlrSaldoAtualizado", false, true);
            MappingTable.AddField("VLSLVE", "_vlrSaldoVendedor", false, true);
        }

        public MD_SaldoSpot(string codEquipe) : this()
        {
            CodEquipe = codEquipe;
            Load();
        }

        /// <summary>
        /// Doubles single quotes so the team code fits inside the quoted WHERE literal; null stays
        /// null.
        /// </summary>
        private static string TrataAspas(string valor)
        {
            return valor == null ? null : valor.Replace("'", "''");
        }

        /// <summary>
        /// Returns true without writing when no row was loaded. Otherwise the seller value becomes
        /// what the user's team returns from SaldoPedidosSpot for an empty argument, and success
        /// means Update reported at least one affected row.
        /// </summary>
        public bool ConsolidaSaldo()
        {
            if (IsEmpty)
                return true;

            VlrSaldoVendedor = MDN_GlobalVars.Usuario.Equipe.SaldoPedidosSpot("");

            return (Update() > 0);
        }

        /// <summary>
        /// Does nothing when no incoming record exists. With no stored row, all three values and
        /// the date are copied from the incoming record and inserted. A stored row changes only
        /// when the incoming date is later, so an equal or earlier date leaves it as it is.
        /// </summary>
        public static void AtualizaSaldoSpotCarga()
        {
            MD_SaldoSpot mD_SaldoSpot = new MD_SaldoSpot(MDN_GlobalVars.Usuario.Equipe.Codigo);

            MD_SaldoPedidosSpot mD_SaldoPedidosSpot = new MD_SaldoPedidosSpot(MDN_GlobalVars.Usuario.Equipe.Codigo);

            if (mD_SaldoPedidosSpot.IsEmpty)
                return;

            if (mD_SaldoSpot.IsEmpty)
            {
                mD_SaldoSpot.VlrSaldoInicial = mD_SaldoPedidosSpot.VlrSaldo;
                mD_SaldoSpot.VlrSaldoAtualizado = mD_SaldoPedidosSpot.VlrSaldo;
                mD_SaldoSpot.VlrSaldoVendedor = mD_SaldoPedidosSpot.VlrSaldo;
                mD_SaldoSpot.DataSaldo = mD_SaldoPedidosSpot.DataSaldo;
                mD_SaldoSpot.Insert();
            }
            else
            {
                // With the flag on, all three values restart from the incoming amount, which
                // discards the seller's own movement.
                if (mD_SaldoPedidosSpot.DataSaldo > mD_SaldoSpot.DataSaldo && mD_SaldoPedidosSpot.IdfAtualizaSaldoInicial)
                {
                    mD_SaldoSpot.VlrSaldoInicial = mD_SaldoPedidosSpot.VlrSaldo;
                    mD_SaldoSpot.VlrSaldoAtualizado = mD_SaldoPedidosSpot.VlrSaldo;
                    mD_SaldoSpot.VlrSaldoVendedor = mD_SaldoPedidosSpot.VlrSaldo;
                    mD_SaldoSpot.DataSaldo = mD_SaldoPedidosSpot.DataSaldo;
                    mD_SaldoSpot.Update();
                }
                else if (mD_SaldoPedidosSpot.DataSaldo > mD_SaldoSpot.DataSaldo && !mD_SaldoPedidosSpot.IdfAtualizaSaldoInicial)
                {
                    // With the flag off, the seller amount moves by the change in the incoming
                    // amount since the last merge and so keeps its own movement. Example:
                    // Atualizado 100, Vendedor 80 and incoming 150 give Vendedor 80 + (150 - 100)
                    // = 130 and Atualizado 150, and VlrSaldoInicial stays as it was.
                    mD_SaldoSpot.VlrSaldoVendedor = mD_SaldoSpot.VlrSaldoVendedor + (mD_SaldoPedidosSpot.VlrSaldo - mD_SaldoSpot.VlrSaldoAtualizado); 
                    mD_SaldoSpot.VlrSaldoAtualizado = mD_SaldoPedidosSpot.VlrSaldo;
                    mD_SaldoSpot.DataSaldo = mD_SaldoPedidosSpot.DataSaldo;
                    mD_SaldoSpot.Update();
                }
            }
        }

        /// <summary>
        /// Filters the export by the current user's team code with its quotes doubled, so only that
        /// team's row is exported.
        /// </summary>
        public static bool Descarregar()
        {
            Ldx_PckEd engine = new Ldx_PckEd(Conexao.Connection);
            return engine.ExpAnexarTabela("TMVSSALDOSPOT", "WHERE CDEQP = '" + TrataAspas(MDN_GlobalVars.Usuario.Equipe.Codigo) + "'");
        }

        /// <summary>
        /// Método para exportar tabela com automação.
        /// </summary>
        public static bool Descarregar(ref MDN_LdxZFX descarga)
        {
            // Uses the same filter as the other overload, passed through the supplied descarga
            // object, and returns whatever Export_Attach_Table reports.
            if (descarga.Export_Attach_Table("TMVSSALDOSPOT", "WHERE CDEQP = '" + TrataAspas(MDN_GlobalVars.Usuario.Equipe.Codigo) + "'", "LDXED"))
                return true;
            return false;
        }

        /// <summary>
        /// nome_tabela is set before OpenUpgradeTable runs, so callers get TMVSSALDOSPOT on either
        /// outcome; the engine is disposed on both paths.
        /// </summary>
        public static bool CriaTabela(out string nome_tabela)
        {
            Ldx_EngineTable engineTable = new Ldx_EngineTable(Conexao.Connection, nome_tabela = "TMVSSALDOSPOT");
            engineTable.AddField(new Ldx_Field("CDEQP", Ldx_Enum.DataTypes.String, 25, 0, true, "0", true, false));
            engineTable.AddField(new Ldx_Field("DTATUA", Ldx_Enum.DataTypes.DateTime, 10, 0, true, "0", false, false));
            engineTable.AddField(new Ldx_Field("VLSLIN", Ldx_Enum.DataTypes.Decimal, 15, 4, true, "0", false, false));
            engineTable.AddField(new Ldx_Field("VLSLAT", Ldx_Enum.DataTypes.Decimal, 15, 4, true, "0", false, false));
            engineTable.AddField(new Ldx_Field("VLSLVE", Ldx_Enum.DataTypes.Decimal, 15, 4, true, "0", false, false));

            if (!engineTable.OpenUpgradeTable())
            { engineTable.Dispose(); return false; }
            engineTable.Dispose();
            return true;
        }
    }
}
