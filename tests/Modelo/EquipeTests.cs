/*
 * Tests the team checks: ValidaImeiMac against a TMVSEQP table built by hand in a temp SQLite
 * file, reached through the global user's team, and ValidaSenhaCRC32 rejecting a wrong password.
 */
using System;
using System.IO;
using System.Landix;
using Modelo;
using Persistencia;
using Xunit;

namespace Tests.Modelo
{
    [Collection("Conexao")]
    public class EquipeTests
    {
        [Fact]
        public void ValidaImeiMac_AceitaOAparelhoDaEquipeERecusaOutro()
        {
            Conexao.IdfBanco = Ldx_Enum.BANCO.SQLITE;
            Conexao.SQLiteStringConnection.DataSource = Path.Combine(Path.GetTempPath(), "equipe_" + Guid.NewGuid().ToString("N") + ".db3");
            Conexao.Connection = null;
            Assert.True(Conexao.Connection.Open());
            // Columns have no declared types, so SQLite keeps each value as inserted.
            Conexao.Connection.Execute("CREATE TABLE TMVSEQP (CDEQP, DSNOME, CDPAI, IDSUP, IDPREP, DSIMEI, DSMAC, DSVSSM, CDTAB, CDFILI, CDTRAN, CDGRPR, CDTPPL, IDTPAP, " +
                                       "VLSALD, VLPDMN, PCENFR, PCCOMI, PCALPP, PCALTP, NUGRBN, DSMAAP, DSMOAP, QTMEAP, DSSOAP, DSVSAP)");
            Conexao.Connection.Execute("INSERT INTO TMVSEQP (CDEQP, DSNOME, DSIMEI, DSMAC) VALUES ('E1', 'EQUIPE 1', '358240051111110', 'aa:bb:cc:dd:ee:ff')");

            // ValidaImeiMac is reached through the global user, so that user gets team E1 loaded
            // from the row above.
            MDN_GlobalVars.Usuario = new MDN_Usuario();
            MDN_GlobalVars.Usuario.Equipe = new MD_Equipe("E1");

            // Basta o IMEI ou o MAC (em maiúsculas) conferir com o cadastro da equipe
            Assert.True(MDN_GlobalVars.Usuario.Equipe.ValidaImeiMac("358240051111110", "00:00:00:00:00:00"));
            Assert.True(MDN_GlobalVars.Usuario.Equipe.ValidaImeiMac("", "AA:BB:CC:DD:EE:FF"));
            // Neither the IMEI nor the MAC matches, so the device is refused.
            Assert.False(MDN_GlobalVars.Usuario.Equipe.ValidaImeiMac("358240052222220", "11:22:33:44:55:66"));

            // Closed and cleared so the next test in the collection starts from no connection.
            Conexao.Connection.Close();
            Conexao.Connection = null;
        }

        [Fact]
        public void ValidaSenhaCRC32_RecusaSenhaErrada()
        {
            Assert.False(MDN_GlobalVars.ValidaSenhaCRC32("1234", "EQUIPE 1"));
        }
    }
}
