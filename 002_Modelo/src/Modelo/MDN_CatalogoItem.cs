/*
 * Maps one row of TMVSITEDESEJO, a wished-for catalog item, to private fields through the
 * MappingTable that ModelBase uses. The constructor registers each column against a field name,
 * and every property setter flags its field with IncField after storing the value. The keyed
 * constructor sets the order, product and derivation codes through those setters and then calls
 * Load. CriaTabela declares the same eight columns for the table engine and opens or upgrades the
 * table.
 */
using System;

using Persistencia;

namespace Modelo
{
    // ---------------------------------------------------------------------------------
    // Descrição: Manipulação de Item no Catálogo de Produtos
    // ---------------------------------------------------------------------------------
    public class MDN_CatalogoItem : ModelBase
    {
        #region Campos Privados

        /// <summary>
        /// These defaults are written straight to the fields, not through the setters, so they
        /// leave IncField untouched. The three "0" codes match the "0" defaults declared for those
        /// columns in CriaTabela.
        /// </summary>
        private string _codPedido = "0";
        private string _codProduto = "0";
        private string _codDerivacao = "0";
        private string _idfNegociado = "0";
        private string _idfPromocao = "0";
        private decimal _qtdDesejada = 0;
        private string _desUnidade = "";
        /// <summary>
        /// Starts as null. MDN_Catalogo fills it with a new Guid string, whose 36 characters match
        /// the 36 given for CDMW in CriaTabela.
        /// </summary>
        private string _cod_mw;

        #endregion

        #region Propriedades

        public string CodPedido
        {
            get
            {
                return _codPedido;
            }

            set
            {
                _codPedido = value;
                // The name passed to Find must equal the attribute name registered with AddField,
                // or Find returns null and this assignment throws. The same rule holds for every
                // setter below.
                MappingTable.Fields.Find(p => p.Atributo == "_codPedido").IncField = true;
            }
        }

        public string CodProduto
        {
            get
            {
                return _codProduto;
            }

            set
            {
                _codProduto = value;
                MappingTable.Fields.Find(p => p.Atributo == "_codProduto").IncField = true;
            }
        }

        public string CodDerivacao
        {
            get
            {
                return _codDerivacao;
            }

            set
            {
                _codDerivacao = value;
                MappingTable.Fields.Find(p => p.Atributo == "_codDerivacao").IncField = true;
            }
        }

        public string IdfNegociado
        {
            get
            {
                return _idfNegociado;
            }

            set
            {
                _idfNegociado = value;
                MappingTable.Fields.Find(p => p.Atributo == "_idfNegociado").IncField = true;
            }
        }

        public string IdfPromocao
        {
            get
            {
                return _idfPromocao;
            }

            set
            {
                _idfPromocao = value;
                MappingTable.Fields.Find(p => p.Atributo == "_idfPromocao").IncField = true;
            }
        }

        public decimal QtdDesejada
        {
            get
            {
                return _qtdDesejada;
            }

            set
            {
                _qtdDesejada = value;
                MappingTable.Fields.Find(p => p.Atributo == "_qtdDesejada").IncField = true;
            }
        }

        public string DesUnidade
        {
            get
            {
                return _desUnidade;
            }

            set
            {
                _desUnidade = value;
                MappingTable.Fields.Find(p => p.Atributo == "_desUnidade").IncField = true;
            }
        }

        public string CodMW
        {
            get
            {
                return _cod_mw;
            }

            set
            {
                _cod_mw = value;
                MappingTable.Fields.Find(p => p.Atributo == "_cod_mw").IncField = true;
            }
        }

        #endregion

        // *************************************************************************************
        // Configura MappingTable
        // *************************************************************************************
        public MDN_CatalogoItem() : base(Persistencia.Conexao.Connection)
        {
            // The MappingTable must exist before any setter runs, because every setter searches
            // its Fields. The three code columns are registered with both flags true and the other
            // five with both false.
            MappingTable = new MappingTable("TMVSITEDESEJO");
            MappingTable.AddField("CDPED", "_codPedido", true, true);
            MappingTable.AddField("CDPROD", "_codProduto", true, true);
            MappingTable.AddField("CDDRV", "_codDerivacao", true, true);
            MappingTable.AddField("IDNEG", "_idfNegociado", false, false);
            MappingTable.AddField("IDPROM", "_idfPromocao", false, false);
            MappingTable.AddField("QTDDES", "_qtdDesejada", false, false);
            MappingTable.AddField("DSUNID", "_desUnidade", false, false);
            MappingTable.AddField("CDMW", "_cod_mw", false, false);
        }

        public MDN_CatalogoItem(string codPedido, string codProduto, string codDerivacao)
            : this()
        {
            // The codes go through the setters, so their IncField flags are raised before Load is
            // called.
            CodPedido = codPedido;
            CodProduto = codProduto;
            CodDerivacao = codDerivacao;
            Load();
        }

        public static bool CriaTabela(out string nomeTabela)
        {
            // The out parameter is assigned inside the constructor call, so the caller gets the
            // table name even when opening fails.
            System.Landix.Ldx_EngineTable et = new System.Landix.Ldx_EngineTable(Persistencia.Conexao.Connection, nomeTabela = "TMVSITEDESEJO");

            et.AddField(new System.Landix.Ldx_Field("CDPED", System.Landix.Ldx_Enum.DataTypes.String, 25, 0, true, "0", true, false));
            et.AddField(new System.Landix.Ldx_Field("CDPROD", System.Landix.Ldx_Enum.DataTypes.String, 25, 0, true, "0", true, false));
            et.AddField(new System.Landix.Ldx_Field("CDDRV", System.Landix.Ldx_Enum.DataTypes.String, 25, 0, true, "0", true, false));
            et.AddField(new System.Landix.Ldx_Field("IDNEG", System.Landix.Ldx_Enum.DataTypes.String, 1, 0, false, "0", false, false));
            et.AddField(new System.Landix.Ldx_Field("IDPROM", System.Landix.Ldx_Enum.DataTypes.String, 1, 0, false, "0", false, false));
            et.AddField(new System.Landix.Ldx_Field("QTDDES", System.Landix.Ldx_Enum.DataTypes.Decimal, 15, 4, false, "", false, false));
            et.AddField(new System.Landix.Ldx_Field("DSUNID", System.Landix.Ldx_Enum.DataTypes.String, 10, 0, false, "", false, false));
            et.AddField(new System.Landix.Ldx_Field("CDMW", System.Landix.Ldx_Enum.DataTypes.String, 36, 0, false, "", false, false));

            // The engine table is disposed on both outcomes, and false is returned only when
            // OpenUpgradeTable fails.
            if (!et.OpenUpgradeTable())
            {
                et.Dispose();
                return false;
            }

            et.Dispose();
            return true;
        }
    }
}
