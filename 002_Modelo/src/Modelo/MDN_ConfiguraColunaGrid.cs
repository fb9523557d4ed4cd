/*
 * Reads and writes grid column settings per table name in TMVSCFGCOL: column name, width and
 * position. An instance loads the settings of one table into DTCAMPOS, ordered by NRORD, as soon
 * as it is built. The static methods check for, insert and delete rows for a table name directly
 * against the connection. Text values pass through TextoSql before they are put into the SQL,
 * while widths and positions are concatenated as integers.
 */
using System;
using System.Landix;

using Persistencia;



namespace Modelo
{
    // ---------------------------------------------------------------------------------
    // Descrição: Manipulação da Configuração da Coluna do Grid
    // ---------------------------------------------------------------------------------
    public class MDN_ConfiguraColunaGrid : ModelBase
    {
        private string _nomeTabela = "";

        /// <summary>
        /// Holds the DSCOL, VLLARG and NRORD rows of the table this instance was built for. Dispose
        /// releases it.
        /// </summary>
        public Ldx_DbDataTable DTCAMPOS;
        public MDN_ConfiguraColunaGrid(string nomeTabela)
            : base(Persistencia.Conexao.Connection)
        {
            _nomeTabela = nomeTabela;
            CarregaCamposCadastro();
        }

        /// <summary>
        /// Carrega a configuração das colunas da tabela.
        /// </summary>
        private void CarregaCamposCadastro()
        {
            // Releases any table loaded earlier before replacing it. On the first call from the
            // constructor it is still null.
            if (DTCAMPOS != null)
                DTCAMPOS.Dispose();

            string sSql = 
                  "   SELECT DSCOL, VLLARG, NRORD " +
                  "     FROM TMVSCFGCOL" +
                  "    WHERE DSTAB = '" + TextoSql(_nomeTabela) + "'" +
                  " ORDER BY NRORD";

            DTCAMPOS =  Persistencia.Conexao.Connection.SelectTable(sSql);
        }

        // Descrição:   Verifica se existe colunas configuradas para tabela.
        //              Se não existisse retorna False assim pode inserir a configuração padrão
        public static bool PossuiColunasConfiguradas(string nomeTabela)
        {
            string sSql = " SELECT DSTAB " +
                  "   FROM TMVSCFGCOL " +
                  "  WHERE DSTAB = '" + TextoSql(nomeTabela) + "' ";

            return Persistencia.Conexao.Connection.Select(sSql);
        }

        // Descrição: Insere Dados na Tabela de Config
        public static bool InsereConfiguracaoPadraoColunas(string nomeTabela, string nomeCampo, int vlrLargura, int posColuna)
        {
            string sSql =
                  " INSERT INTO TMVSCFGCOL " + " (DSTAB, DSCOL, VLLARG, NRORD) " +
                  " VALUES " +
                  " ('" + TextoSql(nomeTabela) + "', '" + TextoSql(nomeCampo) + "', " + vlrLargura + ", " + posColuna + ")";
                  
            // Any non-negative result from Execute counts as success.
            return Persistencia.Conexao.Connection.Execute(sSql) >= 0;
        }

        // Descrição: Deletar Configuração de Coluna Grid
        public static bool DeletaConfiguracaoColunas(string nomeTabela)
        {
            string sSql = " DELETE FROM TMVSCFGCOL " +
                        " WHERE DSTAB = '" + TextoSql(nomeTabela) + "'";

            // Deleting zero rows still returns true, because only a negative result from Execute
            // counts as failure.
            return Persistencia.Conexao.Connection.Execute(sSql) >= 0;
        }

        // Atualiza a configuração da coluna grid
        public static bool AtualizaConfiguracaoColunas(string nomeTabela, string nomeCampo, int vlrLargura, int posColuna)
        {
            // Builds the same INSERT text as InsereConfiguracaoPadraoColunas, so each call adds a
            // row for the column.
            string sSql =
                  " INSERT INTO TMVSCFGCOL " + " (DSTAB, DSCOL, VLLARG, NRORD) " +
                  " VALUES " +
                  " ('" + TextoSql(nomeTabela) + "', '" + TextoSql(nomeCampo) + "', " + vlrLargura + ", " + posColuna + ")";

            return Persistencia.Conexao.Connection.Execute(sSql) >= 0;
        }

        // Protege o valor texto antes de colocá-lo no comando SQL
        private static string TextoSql(string valor)
        {
            // Null becomes an empty string and each single quote is doubled. For example, a'b is
            // written as 'a''b' inside the statement.
            return (valor ?? "").Replace("'", "''");
        }

        public void Dispose()
        {
            // Disposes DTCAMPOS but leaves the reference set.
            if (DTCAMPOS != null)
                DTCAMPOS.Dispose();
        }



        public static bool CriaTabela(out string nome_tabela)
        {
            // DSTAB and DSCOL are 25-character strings with the same flags as the code columns of
            // TMVSITEDESEJO, followed by integer width and position. The table name reaches the
            // caller through the out parameter before the open is attempted.
            Ldx_EngineTable et = new Ldx_EngineTable(Persistencia.Conexao.Connection, nome_tabela = "TMVSCFGCOL");

            et.AddField(new Ldx_Field("DSTAB", Ldx_Enum.DataTypes.String, 25, 0, true, "", true, false));
            et.AddField(new Ldx_Field("DSCOL", Ldx_Enum.DataTypes.String, 25, 0, true, "", true, false));
            et.AddField(new Ldx_Field("VLLARG", Ldx_Enum.DataTypes.Integer, 10, 0, false, "", false, false));
            et.AddField(new Ldx_Field("NRORD", Ldx_Enum.DataTypes.Integer, 10, 0, false, "", false, false));


            // The engine table is disposed on both outcomes, and false means OpenUpgradeTable
            // failed.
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
