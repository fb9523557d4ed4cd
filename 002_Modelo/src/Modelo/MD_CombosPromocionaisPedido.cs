/*
 * Maps the link between an order code and a promotional combo code onto table TMVSCOMBPROMPED.
 * Both columns are registered with the same flags. The two-code constructor assigns through the
 * setters, which set IncField, before it calls Load, and CriaTabela declares both columns for the
 * table engine.
 */
using System.Landix;
using Persistencia;

namespace Modelo
{
    /// <summary>
    /// Descrição resumida de CombosPromocionaisPedido.
    /// </summary>
    public class MD_CombosPromocionaisPedido : ModelBase
	{
		private string _codPedido = "0";
		private string _codComboPromocional = "0";

		
		public MD_CombosPromocionaisPedido() : base( Conexao.Connection )
		{
            MappingTable = new MappingTable("TMVSCOMBPROMPED");
            MappingTable.AddField("CDPED", "_codPedido", true, true);
            MappingTable.AddField("CDCBPR", "_codComboPromocional", true, true);
		}

        public MD_CombosPromocionaisPedido(string codPedido, string codComboPromocional)
            : this()
		{
			// Both codes go through the setters, so their mapping entries are flagged before Load
			// runs.
			CodPedido = codPedido;
			CodComboPromocional = codComboPromocional;
			Load();
		}
		
		
		public string CodPedido{
			get{
				return	_codPedido;
			}
			set{
				_codPedido=value;


				MappingTable.
					Fields.
					Find( delegate( TableField p ){ return p.Atributo == "_codPedido"; } ).
					IncField = true;

			}
		}

		public string CodComboPromocional
		{
			get
			{
				return _codComboPromocional;
			}
			set
			{
			    _codComboPromocional = value;


				MappingTable.
					Fields.
					Find( delegate( TableField p ){ return p.Atributo == "_codComboPromocional"; } ).
					IncField = true;
			}
		}


        /// <summary>
        /// Cria tabela caso ela não exista
        /// </summary>
        /// <param name="nomeTabela">Retorna o nome da tabela a ser montada</param>
        /// <returns>True para tabela criada e false para falha</returns>
        public static bool CriaTabela( out string nomeTabela )
        {
            // The out parameter is assigned inside the constructor argument, so the caller
            // receives the table name whether or not the upgrade succeeds.
            Ldx_EngineTable objTabela = new Ldx_EngineTable( Conexao.Connection, nomeTabela = "TMVSCOMBPROMPED" );

            objTabela.AddField( new Ldx_Field( "CDPED", Ldx_Enum.DataTypes.String, 25, 0, true, "0", true, false ) );
            objTabela.AddField( new Ldx_Field( "CDCBPR", Ldx_Enum.DataTypes.String, 25, 0, true, "0", true, false ) );

            // The engine object is disposed on both paths, and the result of OpenUpgradeTable
            // becomes the return value.
            if ( !objTabela.OpenUpgradeTable() )
            {
                objTabela.Dispose();
                return false;
            }

            objTabela.Dispose();

            return true;
        }
	}
}
