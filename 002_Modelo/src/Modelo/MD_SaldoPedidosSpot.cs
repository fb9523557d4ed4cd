/*
 * Holds a team's incoming spot balance from TMVOSLDSPOT: a value, its date and a flag stored as
 * the string "0" or "1". Building it with a team code sets CodEquipe and then loads that row.
 * MD_SaldoSpot.AtualizaSaldoSpotCarga reads it to update its own record.
 */
using System;
using System.Landix;
using Persistencia;

namespace Modelo
{
    public class MD_SaldoPedidosSpot : ModelBase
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

        //0 = espelha o saldo vendedor
        //1 = atualiza a partir do ponto desse carregamento
        private string _idfAtualizaSaldoInicial = "0";

        /// <summary>
        /// Reads true only for the stored string "1", so any other stored value reads as false; the
        /// setter writes "1" or "0" and flags the column.
        /// </summary>
        public bool IdfAtualizaSaldoInicial
        {
            get { return _idfAtualizaSaldoInicial == "1"; }
            set
            {
                _idfAtualizaSaldoInicial = (value ? "1" : "0");
                MappingTable.Fields.Find(p => p.Atributo == "_idfAtualizaSaldoInicial").IncField = true;
            }
        }

        private decimal _vlrSaldo;
        public decimal VlrSaldo
        {
            get { return _vlrSaldo; }
            set
            {
                _vlrSaldo = value;
                MappingTable.Fields.Find(p => p.Atributo == "_vlrSaldo").IncField = true;
            }
        }

        public MD_SaldoPedidosSpot() : base(Conexao.Connection)
        {
            MappingTable = new MappingTable("TMVOSLDSPOT");

            MappingTable.AddField("CDEQP", "_codEquipe", true, true);
            MappingTable.AddField("DTSALD", "_dataSaldo", false, true);
            MappingTable.AddField("IDATUA", "_idfAtualizaSaldoInicial", false, true);
            MappingTable.AddField("VLSLST", "_vlrSaldo", false, true);
        }

        /// <summary>
        /// The code is set before Load so the read uses it; callers then check IsEmpty to see
        /// whether a row was found.
        /// </summary>
        public MD_SaldoPedidosSpot(string codEquipe) : this()
        {
            CodEquipe = codEquipe;
            Load();
        }
    }
}
