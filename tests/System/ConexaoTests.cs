/*
 * Runs each test against its own SQLite file in the temp folder. The constructor points the static
 * Conexao settings at a new file, opens it and seeds table T with the rows ('a', 1) and ('b', 2).
 * Dispose closes the connection and removes the file.
 */
using System;
using System.IO;
using System.Landix;
using Persistencia;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Persistencia.Conexao is static: every test class that uses it joins this collection.
    /// </summary>
    [Collection("Conexao")]
    public class ConexaoTests : IDisposable
    {
        private readonly string _arquivo = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".db3");

        public ConexaoTests()
        {
            Conexao.IdfBanco = Ldx_Enum.BANCO.SQLITE;
            Conexao.SQLiteStringConnection.DataSource = _arquivo;
            Conexao.DiretorioBanco = _arquivo;
            // Cleared so no connection left by an earlier test is reused; the assertion checks
            // that the next read opens this test's file.
            Conexao.Connection = null;
            Assert.True(Conexao.Connection.Open());
            Conexao.Connection.Execute("CREATE TABLE T (NOME VARCHAR(10), QT INTEGER)");
            Conexao.Connection.Execute("INSERT INTO T VALUES ('a', 1), ('b', 2)");
        }

        public void Dispose()
        {
            Conexao.Connection.Dispose();
            // Nulled so the next test starts with no connection; the file is deleted only after
            // Dispose, since an open connection can hold it.
            Conexao.Connection = null;
            File.Delete(_arquivo);
        }

        [Fact]
        public void SelectTableEReader_LeemOsRegistrosPeloNomeDoCampo()
        {
            // Rows are ordered by QT, so the table starts on 'a', read as "a!" once %$CONCAT%
            // joins the two values; Next then moves to 'b' with QT 2.
            Ldx_DbDataTable dt = Conexao.Connection.SelectTable("SELECT NOME %$CONCAT% '!' AS NOME, QT FROM T ORDER BY QT");
            Ldx_DbDataReader dr = Conexao.Connection.SelectReader("SELECT COUNT(*) AS N FROM T");

            Assert.Equal("a!", dt.FieldByName("NOME").AsString);
            Assert.True(dt.Next());
            Assert.Equal(2, dt.FieldByName("QT").AsInteger);
            Assert.False(dr.IsEmpty);
            Assert.Equal(2, dr.FieldByName("N").AsInteger);
            dr.Close();
        }

        [Fact]
        public void Rollback_DesfazOQueATransacaoGravou()
        {
            Conexao.Connection.StartInicaTransaction();
            // Execute returns the affected row count, here both seeded rows, which Rollback must
            // bring back.
            Assert.Equal(2, Conexao.Connection.Execute("DELETE FROM T"));
            Conexao.Connection.Rollback();

            Assert.False(Conexao.Connection.InTransaction);
            Assert.Equal(2, Conexao.Connection.SelectTable("SELECT * FROM T").RecordCount);
        }
    }
}
