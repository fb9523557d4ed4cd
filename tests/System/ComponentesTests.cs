/*
 * Checks components the app builds on: an async task that returns its result through the main
 * looper, a decimal input filter, a spinner and list adapters fed from Ldx_DbDataTable, deleting
 * rows while walking a table, and zip compression of a file. The task test waits on
 * Looper.MainLooper, and the spinner and adapter tests drain it with ProcessaPendentes at the end,
 * so no message is left for other tests in the collection. The data comes from in-memory
 * DataTables or temporary files, with no database.
 */
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.IO.Compression;
using System.Landix;
using System.Threading;
using Android.Content;
using Android.OS;
using Android.Widget;
using Xunit;

namespace Tests.System
{
    // A fila da interface (Looper.MainLooper) é uma só: fora da coleção, estes testes a drenariam junto com os de telas
    [Collection("Conexao")]
    public class ComponentesTests
    {
        /// <summary>
        /// Adds two ints in the background and records the result and the thread it arrived on, so
        /// the test can tell where OnPostExecute ran.
        /// </summary>
        private class SomaTask : Ldx_AsyncTask<int, int, int>
        {
            /// <summary>
            /// -1 marks that OnPostExecute never ran, since the sum of 2 and 3 cannot give it.
            /// </summary>
            public int Resultado = -1;
            public Thread ThreadDoResultado;

            protected override int RunInBackground(int[] @params)
            {
                // Only the first two parameters are used; Execute below passes exactly 2 and 3.
                return @params[0] + @params[1];
            }

            protected override void OnPostExecute(int result)
            {
                Resultado = result;
                ThreadDoResultado = Thread.CurrentThread;
            }
        }

        [Fact]
        public void AsyncTask_EntregaResultadoNaThreadDaInterface()
        {
            var task = new SomaTask();
            task.Execute(new[] { 2, 3 });

            // Waits up to 5000 for the task's message on the main looper; false would mean nothing
            // arrived in time.
            Assert.True(Looper.MainLooper.AguardaMensagem(5000));
            Assert.Equal(5, task.Resultado);
            // The test thread is the one that drained the main looper, so OnPostExecute ran here
            // and not on the background thread.
            Assert.Same(Thread.CurrentThread, task.ThreadDoResultado);
        }

        [Fact]
        public void InputFilterDecimal_RecusaTerceiraCasaEAceitaPontoComoVirgula()
        {
            var edit = new EditText(new Context());
            // Two decimal places and no sign; only the first filter of the returned array is
            // tested.
            var filtro = Ldx_InputFilter.DecinalSemSinal(edit, 10, 2, "")[0];

            // Typing "5" at the end of "12,34" would make a third decimal, so the filter returns
            // an empty replacement.
            var recusado = filtro.FilterFormatted(new Java.Lang.String("5"), 0, 1, new Android.Text.SpannableStringBuilder("12,34"), 5, 5);
            // A "." typed after "12" comes back as ",".
            var aceito = filtro.FilterFormatted(new Java.Lang.String("."), 0, 1, new Android.Text.SpannableStringBuilder("12"), 2, 2);

            Assert.Equal("", recusado.ToString());
            Assert.Equal(",", aceito.ToString());
        }

        [Fact]
        public void Spinner_SelecionaPeloValorEDevolveODisplay()
        {
            var tabela = new DataTable();
            tabela.Columns.Add("CODIGO");
            tabela.Columns.Add("NOME");
            tabela.Rows.Add("1", "Um");
            tabela.Rows.Add("2", "Dois");
            var spinner = new COB_Spinner(new Context());
            spinner.ConfiguraSpinner(new Context(), 0, new Ldx_DbDataTable(tabela));
            spinner.SetValueColumn("CODIGO");
            spinner.SetDisplayColumn("NOME");

            // "2" is found in CODIGO, so its row is selected and NOME "Dois" is returned; "3"
            // matches no row and the call returns false.
            Assert.True(spinner.SetSelectedValue("2"));
            Assert.Equal("Dois", spinner.GetSelectedDisplay());
            Assert.False(spinner.SetSelectedValue("3"));
            // Como no telefone, a seleção vai aos ouvintes pela fila da interface; ela fica vazia para os outros testes
            Looper.MainLooper.ProcessaPendentes();
        }

        [Fact]
        public void ListAdapter_AMesmaTabelaDeNovoSoAtualizaALista()
        {
            var tabela = new DataTable();
            tabela.Columns.Add("CODIGO");
            tabela.Rows.Add("1");
            tabela.Rows.Add("2");
            var dt = new Ldx_DbDataTable(tabela);
            var adaptador = new Ldx_ListAdapter(new Context(), 0, dt);
            // Como no catálogo: a tabela mudada no lugar volta ao adaptador para a lista se refazer
            adaptador.DataTable = dt;

            Assert.Equal(2, adaptador.Count);
            Looper.MainLooper.ProcessaPendentes();
        }

        [Fact]
        public void DbDataTable_DeleteNoPercursoNaoPulaOProximoRegistro()
        {
            var tabela = new DataTable();
            tabela.Columns.Add("CODIGO");
            tabela.Rows.Add("1");
            tabela.Rows.Add("2");
            tabela.Rows.Add("3");
            var dt = new Ldx_DbDataTable(tabela);
            // Como na legenda de cores: apaga no percurso e segue com Next
            do
            {
                // Rows "1" and "2" are deleted in turn; Next must land on the row after the
                // deleted one for "3" to be reached and kept.
                if (dt.FieldByName("CODIGO").AsString != "3")
                    dt.Delete();
            } while (dt.Next());
            // Como nos spinners: a linha em branco acrescentada sai com Delete seguido de Post
            dt.Append();
            dt.FieldByName("CODIGO").AsString = "-99";
            dt.Post();
            // Locate moves back to the appended row, so Delete removes it and not whichever row
            // was current.
            dt.Locate("CODIGO = '-99'");
            dt.Delete();
            dt.Post();

            // Only "3" remains after the loop deletions and the removal of "-99".
            Assert.Equal(1, dt.RecordCount);
            dt.First();
            Assert.Equal("3", dt.FieldByName("CODIGO").AsString);
        }

        [Fact]
        public void ListAdapterCheckBox_MostraAsMudancasDaTabelaComOFiltro()
        {
            var tabela = new DataTable();
            tabela.Columns.Add("CDCL");
            tabela.Columns.Add("DSRAZ");
            tabela.Rows.Add("1", "MERCADO UM");
            tabela.Rows.Add("2", "PADARIA DOIS");
            var adaptador = new Ldx_ListAdapter_CheckBox(new Context(), new Ldx_DbDataTable(tabela), "CDCL", "DSRAZ");
            // Keeps names starting with M, at first only "MERCADO UM".
            adaptador.Filtrar("DSRAZ LIKE 'M%'");
            // Depois do adaptador pronto, um cliente sai da tabela e outro entra
            tabela.Rows[0].Delete();
            tabela.Rows.Add("3", "MERCEARIA TRES");

            // MERCADO UM is deleted and PADARIA DOIS fails the filter, leaving only the new
            // MERCEARIA TRES.
            Assert.Equal(1, adaptador.Count);
            // The check box is the row layout's first child and carries the DSRAZ text.
            var linha = (LinearLayout)adaptador.GetView(0, null, null);
            Assert.Equal("MERCEARIA TRES", ((CheckBox)linha.GetChildAt(0)).Text);
            Looper.MainLooper.ProcessaPendentes();
        }

        [Fact]
        public void CompactaLista_GuardaOsBytesDoArquivoEOFecha()
        {
            string pasta = Path.Combine(Path.GetTempPath(), "compacta-" + global::System.Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(pasta);
            string banco = Path.Combine(pasta, "pckdb.db3");
            // Bytes que não são texto, como os de um banco ou de uma imagem
            byte[] conteudo = { 0x53, 0x51, 0x00, 0xFF, 0xC3, 0x28, 0x80, 0x0D, 0x0A };
            // Written as raw bytes, so any text conversion during compression would change what is
            // read back.
            File.WriteAllBytes(banco, conteudo);
            string zip = Path.Combine(pasta, "BD_Backups_VEND.zip");
            string mensagem = "";

            Assert.True(Ldx_File.Compacta(zip, new List<string> { banco }, ref mensagem));
            using (ZipArchive arquivo = ZipFile.OpenRead(zip))
            using (var lido = new MemoryStream())
            {
                // The entry is named by the file name alone, without the folder.
                using (Stream entrada = arquivo.GetEntry("pckdb.db3").Open())
                    entrada.CopyTo(lido);
                Assert.Equal(conteudo, lido.ToArray());
            }
            // Fechado pela compactação, o arquivo abre sem compartilhar
            new FileStream(banco, FileMode.Open, FileAccess.ReadWrite, FileShare.None).Dispose();
            // Removes the folder with the database file and the zip.
            Directory.Delete(pasta, true);
        }
    }
}
