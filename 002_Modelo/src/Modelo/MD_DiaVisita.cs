/*
 * Maps one visit-schedule row of TMVOVIS through ModelBase, keyed by client, team, day and route.
 * Each property setter stores its value and then sets IncField on the mapping entry whose
 * attribute name matches the backing field. The constructors set key values through those setters
 * and then load, so the flags are set before loading. Static helpers export rows whose IDIAE is I,
 * A or E, and clean the table afterwards.
 */
using Persistencia;
using System.Landix;
using System.Linq;
namespace Modelo
{
    public class MD_DiaVisita : ModelBase
    {
        #region Atributos
        /// <summary>
        /// Backing fields are bound by name in the constructor's AddField calls. Renaming a field
        /// without updating those strings and the Find lookups breaks mapping, and Find then
        /// returns null, so the setter throws.
        /// </summary>
        private string _codCliente = "0";
        private string _codEquipe = "0";
        private int _idfDia;
        private string _idfSemana = "";
        private int _sequencia;
        private string _idfIAE = "I";
        private int _nroSequencia1;
        private int _nroSequencia2;
        /// <summary>
        /// Default "0" is the code used when Roteiro is read before any route is set.
        /// </summary>
        protected string _codRoteiro = "0";

        private MD_Roteiro _roteiro;
        #endregion Atributos

        #region Propriedades
        public string CodCliente
        {
            get { return _codCliente; }
            set
            {
                _codCliente = value;
                // The attribute text must match the name given to AddField, otherwise Find returns
                // null and this line throws.
                MappingTable.Fields.Find(p => p.Atributo == "_codCliente").IncField = true;
            }
        }
        public string CodEquipe
        {
            get { return _codEquipe; }
            set
            {
                _codEquipe = value;
                MappingTable.Fields.Find(p => p.Atributo == "_codEquipe").IncField = true;
            }
        }
        public int IdfDia
        {
            get { return _idfDia; }
            set
            {
                _idfDia = value;
                MappingTable.Fields.Find(p => p.Atributo == "_idfDia").IncField = true;
            }
        }
        public string IdfSemana
        {
            get { return _idfSemana; }
            set
            {
                _idfSemana = value;
                MappingTable.Fields.Find(p => p.Atributo == "_idfSemana").IncField = true;
            }
        }
        public int Sequencia
        {
            get { return _sequencia; }
            set
            {
                _sequencia = value;
                MappingTable.Fields.Find(p => p.Atributo == "_sequencia").IncField = true;
            }
        }
        public string IdfIAE
        {
            get { return _idfIAE; }
            set
            {
                _idfIAE = value;
                MappingTable.Fields.Find(p => p.Atributo == "_idfIAE").IncField = true;
            }
        }
        public int NroSequencia1
        {
            get { return _nroSequencia1; }
            set
            {
                _nroSequencia1 = value;
                MappingTable.Fields.Find(p => p.Atributo == "_nroSequencia1").IncField = true;
            }
        }
        public int NroSequencia2
        {
            get { return _nroSequencia2; }
            set
            {
                _nroSequencia2 = value;
                MappingTable.Fields.Find(p => p.Atributo == "_nroSequencia2").IncField = true;
            }
        }
        /// <summary>
        /// The getter builds an MD_Roteiro from _codRoteiro on first access and caches it. The
        /// setter copies the route's code into the mapped field, so a null value throws.
        /// </summary>
        public MD_Roteiro Roteiro
        {
            get
            {
                if (_roteiro == null)
                {
                    _roteiro = new MD_Roteiro(_codRoteiro);
                }
                return _roteiro;
            }
            set
            {
                _roteiro = value;
                _codRoteiro = _roteiro.Codigo;
                MappingTable.Fields.Find(p => p.Atributo == "_codRoteiro").IncField = true;
            }
        }
        #endregion Propriedades

        // IDDIA: dia da semana + 1
        public const int const_idfDomingo = 1;
        /// <summary>
        /// These are the values (int)DayOfWeek + 1 yields: DayOfWeek.Wednesday is 3, so IDDIA is 4.
        /// </summary>
        public const int const_idfSegunda = 2;
        public const int const_idfTerca = 3;
        public const int const_idfQuarta = 4;
        public const int const_idfQuinta = 5;
        public const int const_idfSexta = 6;
        public const int const_idfSabado = 7;

        #region Construtores
        public MD_DiaVisita()
            : base(Conexao.Connection)
        {
            // The first four columns are registered with both flags true and the rest with both
            // false; setters rely on every attribute name being registered here.
            this.MappingTable = new MappingTable("TMVOVIS");

            this.MappingTable.AddField("CDCL", "_codCliente", true, true);
            this.MappingTable.AddField("CDEQP", "_codEquipe", true, true);
            this.MappingTable.AddField("IDDIA", "_idfDia", true, true);
            this.MappingTable.AddField("CDROT", "_codRoteiro", true, true);
            this.MappingTable.AddField("SEMANA", "_idfSemana", false, false);
            this.MappingTable.AddField("SEQDIA", "_sequencia", false, false);
            this.MappingTable.AddField("IDIAE", "_idfIAE", false, false);
            this.MappingTable.AddField("NUSEQ1", "_nroSequencia1", false, false);
            this.MappingTable.AddField("NUSEQ2", "_nroSequencia2", false, false);
        }
        public MD_DiaVisita(string codCliente, string codEquipe, int idfDia)
            : this()
        {
            // Key values go through the setters, so their IncField flags are set before Load reads
            // the row.
            this.CodCliente = codCliente;
            this.CodEquipe = codEquipe;
            this.IdfDia = idfDia;
            this.Load();
        }
        public MD_DiaVisita(string codCliente, string codEquipe)
            : this()
        {
            this.CodCliente = codCliente;
            this.CodEquipe = codEquipe;
            // Loads through LoadSemChave because the day is not given.
            this.LoadSemChave();
        }
        public MD_DiaVisita(string codCliente, string codEquipe, string codRoteiro)
            : this()
        {
            this.CodCliente = codCliente;
            this.CodEquipe = codEquipe;
            // Assigning through Roteiro copies the route code into _codRoteiro before LoadSemChave
            // runs.
            this.Roteiro = new MD_Roteiro(codRoteiro);
            this.LoadSemChave();
        }
        #endregion Construtores

        #region Métodos públicos
        /// <summary>
        /// Returns the result of Select for rows whose IDIAE is I, A or E.
        /// </summary>
        public static bool ExisteDescarga()
        {
            return Conexao.Connection.Select("SELECT CDCL FROM TMVOVIS WHERE IDIAE IN ('I', 'A', 'E')");
        }
        /// <summary>
        /// Both overloads export the same IDIAE filter: this one through a new Ldx_PckEd, the other
        /// through the caller's descarga object with "LDXED".
        /// </summary>
        public static bool Descarregar()
        {
            Ldx_PckEd pkg = new Ldx_PckEd(Conexao.Connection);
            return pkg.ExpAnexarTabela("TMVOVIS", "WHERE IDIAE IN ('I', 'A', 'E')");
        }
        public static bool Descarregar(ref MDN_LdxZFX descarga)
        {
            return (descarga.Export_Attach_Table("TMVOVIS", "WHERE IDIAE IN ('I', 'A', 'E')", "LDXED"));
        }
        public static bool RemoveALL()
        {
            string update = "" +
            " DELETE FROM TMVOVIS " +
            "  WHERE CDCL IN (SELECT CDCL FROM TMVOCLI WHERE IDIAE IN ('I', 'E')) " +
            "     OR IDIAE = 'E'";
            if (Conexao.Connection.Execute(update) >= 0)
            {
                update = " UPDATE TMVOVIS SET IDIAE = '' ";
                return (Conexao.Connection.Execute(update) >= 0);
            }
            return false;
        }
        #endregion Métodos públicos
    }
}
