/*
 * Maps GPS readings for a team onto table TMVSEQPGPS. Each reading has latitude, longitude,
 * collection time, distance, distance method and an exported flag in IDSTS. CriaTabela declares
 * the column layout. ExisteDescarga and both Descarregar overloads work on rows whose IDSTS is
 * '0'. UpdateStatusDescarregado then sets IDSTS to '1' on every row of the table. The
 * IdfDescarregado property maps that same column to a bool.
 */
using System;
using System.Landix;
using Persistencia;

namespace Modelo
{
    public class MD_CoordenadasGeograficas : ModelBase
    {
        private string _codEquipe = "0";
        private string _codigo = "0";
        private string _latitude = "";
        private string _longitude = "";
        /// <summary>
        /// Defaults to the time at which the object was constructed, so a new reading carries that
        /// time unless DataColeta is set.
        /// </summary>
        private DateTime _dataColeta = DateTime.Now;
        private decimal _distancia = 0;
        private string _idfMetCalcDistancia = "";
        /// <summary>
        /// Stored as "0" or "1". "0" is the value that the export queries select.
        /// </summary>
        private string _idfDescarregado = "0";
        
        
		public MD_CoordenadasGeograficas() : base( Conexao.Connection )
		{
            MappingTable = new MappingTable("TMVSEQPGPS");
            MappingTable.AddField("CDEQP", "_codEquipe", true, true);
            MappingTable.AddField("CDINC", "_codigo", true, true);
            MappingTable.AddField("VLLAT", "_latitude");
            MappingTable.AddField("VLLONG", "_longitude");
            MappingTable.AddField("DTCLTA", "_dataColeta", false, true);
            MappingTable.AddField("VLDIST", "_distancia", false, true);
            MappingTable.AddField("IDMTCA", "_idfMetCalcDistancia", false, true);
            MappingTable.AddField("IDSTS", "_idfDescarregado", false, true);
		}


		public MD_CoordenadasGeograficas( string codEquipe, string codigo ) : this()
		{
			// Both key parts go through the setters, so their mapping entries are flagged before
			// Load runs.
			CodEquipe = codEquipe;
            Codigo = codigo;
			Load();
        }


        public string CodEquipe {
            get {
				return _codEquipe;
            }
            set {
				_codEquipe=value;


				MappingTable.
					Fields.
					Find( delegate( TableField p ){ return p.Atributo == "_codEquipe"; } ).
					IncField = true;

			}
        }


        public string Codigo {
            get {
				return _codigo;
            }
            set {
				_codigo=value;


				MappingTable.
					Fields.
					Find( delegate( TableField p ){ return p.Atributo == "_codigo"; } ).
					IncField = true;

			}
        }


        public string Latitude {
            get {
				return _latitude;
            }
            set {
				_latitude=value;


				MappingTable.
					Fields.
					Find( delegate( TableField p ){ return p.Atributo == "_latitude"; } ).
					IncField = true;

			}
        }


        public string Longitude {
            get {
				return _longitude;
            }
            set {
				_longitude=value;


				MappingTable.
					Fields.
					Find( delegate( TableField p ){ return p.Atributo == "_longitude"; } ).
					IncField = true;

			}
        }


        public DateTime DataColeta {
            get {
				return _dataColeta;
            }
            set {
				_dataColeta=value;


				MappingTable.
					Fields.
					Find( delegate( TableField p ){ return p.Atributo == "_dataColeta"; } ).
					IncField = true;

			}
        }


        public decimal Distancia {
            get {
				return _distancia;
            }
            set {
				_distancia=value;


				MappingTable.
					Fields.
					Find( delegate( TableField p ){ return p.Atributo == "_distancia"; } ).
					IncField = true;

			}
        }


        public string IdfMetCalcDistancia
        {
            get
            {
                return _idfMetCalcDistancia;
            }
            set
            {
                _idfMetCalcDistancia = value;


                MappingTable.
                    Fields.
                    Find(delegate(TableField p) { return p.Atributo == "_idfMetCalcDistancia"; }).
                    IncField = true;

            }
        }


        public bool IdfDescarregado {
            get {
				// True only for "1". The setter writes "1" or "0", matching the IDSTS values used
				// by the export queries and by UpdateStatusDescarregado.
				return _idfDescarregado == "1";
            }
            set {
				_idfDescarregado=value ? "1" : "0";


				MappingTable.
					Fields.
					Find( delegate( TableField p ){ return p.Atributo == "_idfDescarregado"; } ).
					IncField = true;

			}

        }



        public static bool CriaTabela(out string nomeTabela)
        {
            // The out parameter receives the table name inside the constructor argument, before
            // any field is added.
            Ldx_EngineTable objTabela = new Ldx_EngineTable(Conexao.Connection, nomeTabela = "TMVSEQPGPS");

            objTabela.AddField(new Ldx_Field("CDEQP", Ldx_Enum.DataTypes.String, 25, 0, true, "", true, false));
            // CDINC is declared with length 36 and CDEQP with length 25. VLDIST is a decimal with
            // 15 digits and 4 decimal places.
            objTabela.AddField(new Ldx_Field("CDINC", Ldx_Enum.DataTypes.String, 36, 0, true, "0", true, false));
            objTabela.AddField(new Ldx_Field("VLLAT", Ldx_Enum.DataTypes.String, 25, 0, false, "", false, false));
            objTabela.AddField(new Ldx_Field("VLLONG", Ldx_Enum.DataTypes.String, 25, 0, false, "", false, false));
            objTabela.AddField(new Ldx_Field("DTCLTA", Ldx_Enum.DataTypes.DateTime, 10, 0, true, "0", false, false));
            objTabela.AddField(new Ldx_Field("VLDIST", Ldx_Enum.DataTypes.Decimal, 15, 4, true, "0", false, false));
            objTabela.AddField(new Ldx_Field("IDMTCA", Ldx_Enum.DataTypes.String, 1, 0, false, "", false, false));
            objTabela.AddField(new Ldx_Field("IDSTS", Ldx_Enum.DataTypes.String, 1, 0, true, "0", false, false));

            // Disposes the engine object on both paths and reports whether OpenUpgradeTable
            // succeeded.
            if (!objTabela.OpenUpgradeTable())
            {
                objTabela.Dispose();
                return false;
            }

            objTabela.Dispose();
            return true;
        }


        public static bool ExisteDescarga()
        {
            // Returns what Select reports for a query on readings that still have IDSTS '0'.
            return Conexao.Connection.Select("SELECT CDINC FROM TMVSEQPGPS WHERE IDSTS = '0'");
        }





        public static bool Descarregar()
        {
            Ldx_PckEd packageModelo;

            packageModelo = new Ldx_PckEd( Conexao.Connection );

            // Attaches to an Ldx_PckEd package the readings with IDSTS '0', the same filter that
            // ExisteDescarga checks.
            return packageModelo.ExpAnexarTabela("TMVSEQPGPS", "WHERE IDSTS = '0'");
        }


        public static bool Descarregar(ref MDN_LdxZFX descarga)
        {
            // Same '0' filter, exported through the caller's MDN_LdxZFX with the "LDXED" argument.
            return ( descarga.Export_Attach_Table("TMVSEQPGPS", "WHERE IDSTS = '0'", "LDXED") );
        }

        public static bool UpdateStatusDescarregado()
        {
            // There is no WHERE clause, so every row in TMVSEQPGPS gets IDSTS '1', not only the
            // rows picked by the export filter.
            string strSQL = " UPDATE TMVSEQPGPS " +
                            " SET IDSTS = '1' ";

            // The count returned by Execute is discarded, and the method returns true whatever the
            // update did.
            Conexao.Connection.Execute(strSQL);
            return true;
        }
    }
}
