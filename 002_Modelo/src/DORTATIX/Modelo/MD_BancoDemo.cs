using System;
using System.IO;

using Android.App;
using Android.OS;
using Android.Widget;
using Android.Locations;

using Android.Content;
using Android.Database;
using Android.Runtime;
using Android.Database.Sqlite;
using Android.Content.Res;

using static Persistencia.Conexao;
using Landix = System.Landix;

    namespace DORTATIX.Modelo
{
    /// <summary>
    /// Helper used only to copy the bundled demo database and images zip out of the assets; it
    /// never builds or migrates a schema itself.
    /// </summary>
    public class MD_BancoDemo : SQLiteOpenHelper
    {
        //Configura DataBase
        static String ZIP_IMAGENS = "imagens.zip";
        private SQLiteDatabase myDb;
        private readonly Context myContext;
        /// <summary>
        /// Overwritten by the constructor, so this initial path only applies if the field is read
        /// before construction finishes.
        /// </summary>
        private String DB_PATH = "/data/data/com.example.app/files/Dados/";
        private String DB_NAME = "pckdb.db3";

        /// <summary>
        /// No constructor será passado o caminho, e Nome do Banco de Dados a ser Sobrescrito
        /// </summary>
        public MD_BancoDemo(Context context, string path, string name)
            : base(context, name, null, 1)
        {
            // The context is kept because the copy methods read from its Assets.
            this.myContext = context;
            // The path is joined to the name by plain concatenation, so it must end with a
            // separator, e.g. ".../Dados/" + "pckdb.db3".
            DB_PATH = path;
            DB_NAME = name;
        }

        /// <summary>
        /// Checa se o Banco de Dados Existe, Caso Contrário, Copiar o Banco dos assets para o diretório informado
        /// </summary>
        public bool CreateDatabase()
        {
            // Copies only when the file cannot be opened, so an existing database is never
            // overwritten.
            if (CheckDatabase() == false)
            {
                // Only a disk IO failure is rethrown here; any other exception from the copy also
                // propagates unchanged.
                try
                {
                    this.CopyDatabase();
                }
                catch (SQLiteDiskIOException e)
                {
                    throw e;
                }
                // True means a copy was made; false means the database already existed.
                return true;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// Verifica se o DataBase Existe
        /// </summary>
        private bool CheckDatabase()
        {
            // Stays null if opening fails, and that is how a missing file is detected.
            SQLiteDatabase checkDB = null;
            //Informa Diretório do Banco de Dados e o nome.
            string myPath = DB_PATH + DB_NAME;
            // The open is read-only, so this check never creates the file.
            try
            {
                // An existing but unreadable or corrupt file also lands in the catch and is
                // reported as missing.
                checkDB = SQLiteDatabase.OpenDatabase(myPath, null, DatabaseOpenFlags.OpenReadonly);
            }
            catch (SQLiteException)
            {
            }

            bool registro = false;
            if (checkDB != null)
            {
                registro = true;
                // Closed at once; this handle is only a probe and must not stay open beside the
                // helper's own connection.
                checkDB.Close();
            }
            return registro;
        }

        /// <summary>
        /// Copia o Banco de Dados dos assets para o diretório informado
        /// </summary>
        private void CopyDatabase()
        {
            //Informa Diretório do Banco de Dados e o nome.
            string outDir = DB_PATH + DB_NAME;
            //Copia o arquivo do Banco de Dados dos assets para o diretório de destino
            Stream myInput = myContext.Assets.Open(DB_NAME);
            // Create truncates an existing file (one that could not be opened as a database), so
            // no bytes of an older, longer file remain.
            FileStream myOutput = new FileStream(outDir, FileMode.Create);
            //Escreve no Arquivo de Destino
            byte[] buffer = new byte[1024];
            // Always zero, so each pass fills and writes the buffer from its start.
            int posicaoOffSet = 0;
            int length;
            // Read may return fewer than 1024 bytes, so only the count actually read is written.
            while ((length = myInput.Read(buffer, posicaoOffSet, 1024)) > 0)
            {
                myOutput.Write(buffer, posicaoOffSet, length);
            }
            //Salva e Fecha a Conexão
            myOutput.Flush();
            // The output is closed before the input; neither is closed if the loop throws.
            myOutput.Close();
            myInput.Close();
        }

        /// <summary>
        /// Copia imagens.zip do assets para o diretório desejável.
        /// </summary>
        public String CopyImagens(String toDir)
        {
            // toDir must end with a separator, since the zip name is joined to it directly.
            string dirDestino = toDir + ZIP_IMAGENS;

            // Abre arquivo das imagens
            Stream stmZipOr = myContext.Assets.Open(ZIP_IMAGENS);
            // Create truncates an existing zip, so no bytes of an older, longer file remain.
            FileStream stmZipDest = new FileStream(dirDestino, FileMode.Create);
            // Escreve no Arquivo de Destino
            byte[] buffer = new byte[1024];
            int posicaoOffSet = 0;
            int length;
            while ((length = stmZipOr.Read(buffer, posicaoOffSet, 1024)) > 0)
            {
                stmZipDest.Write(buffer, posicaoOffSet, length);
            }
            // Salva e Fecha a Conexão dos arquivos.
            stmZipDest.Flush();
            stmZipDest.Close();
            stmZipOr.Close();

            // Returns only the file name, not the full destination path; the caller joins it to
            // the folder itself.
            return ZIP_IMAGENS;
        }

        public static void UpdateDataCarga(Landix.Ldx_DbConnection db)
        {
            // The load date is stored as a Unix-style value from the Connection helper, with no
            // WHERE clause, so every row in the table gets it.
            string cmd = "UPDATE TMVSPARAMGL SET DTCRG = " + Connection.DateTimeToDateTimeUnix(DateTime.Now);
            db.Execute(cmd);
        }

        public static String GetUsuarioCarga(Landix.Ldx_DbConnection db)
        {
            // The inner select must yield one team code; the login is the user tied to the load's
            // team.
            string cmd = "SELECT DSLOGN FROM TMVSUSU WHERE CDEQP = (SELECT CDEQP FROM TMVSEQPCARGA)";
            String login = "";
            Landix.Ldx_DbDataReader reader = db.SelectReader(cmd);
            // The field is read before the null check below, so a null reader fails here, not
            // there.
            login = reader.FieldByName("DSLOGN").AsString;
            if (reader != null)
            {
                reader.Close();
                reader.Dispose();
            }
            return login;
        }

        /// <summary>
        /// Empty on purpose: the schema comes from the copied asset file, not from SQL run here.
        /// </summary>
        public override void OnCreate(SQLiteDatabase db)
        {
        }

        public override void OnUpgrade(SQLiteDatabase db, int oldVersion, int newVersion)
        {
        }

        /// <summary>
        /// Adds nothing beyond the base close.
        /// </summary>
        public override void Close()
        {
            base.Close();
        }
    }
}
