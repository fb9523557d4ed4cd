// Substituto do serviço de consulta de CNPJ (stand-in de um serviço de fora): um servidor HTTP ligado só a 127.0.0.1
// que responde GET /v1/cnpj/<CNPJ> com o cadastro da pasta dada, o arquivo <CNPJ>.json (14 dígitos), acrescido de
// "status": "OK"; um CNPJ sem arquivo, ou que não tem 14 dígitos, tem como resposta {"status": "ERROR", "message": ...}.
//   dotnet run --project stubs/ReceitaCnpj -- PASTA [PORTA]     (porta padrão: 8055)
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace ReceitaCnpj
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 1 || !Directory.Exists(args[0]))
            {
                Console.Error.WriteLine("uso: ReceitaCnpj PASTA-DOS-CADASTROS [PORTA]  (um arquivo <CNPJ>.json por CNPJ)");
                return 1;
            }
            string pasta = Path.GetFullPath(args[0]);
            string prefixo = "http://127.0.0.1:" + (args.Length > 1 ? args[1] : "8055") + "/";
            var servidor = new HttpListener();
            servidor.Prefixes.Add(prefixo);
            servidor.Start();
            Console.WriteLine("Consulta de CNPJ em " + prefixo + "v1/cnpj/ (cadastros de " + pasta + ")");
            while (true)
            {
                HttpListenerContext contexto = servidor.GetContext();
                string cnpj = contexto.Request.Url.AbsolutePath.StartsWith("/v1/cnpj/") ? contexto.Request.Url.AbsolutePath.Substring("/v1/cnpj/".Length) : null;
                JsonObject resposta = Consulta(pasta, cnpj);
                Console.WriteLine(contexto.Request.HttpMethod + " " + contexto.Request.Url.AbsolutePath + " -> " + resposta["status"]);
                byte[] corpo = Encoding.UTF8.GetBytes(resposta.ToJsonString(new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }));
                contexto.Response.StatusCode = cnpj == null ? 404 : 200;
                contexto.Response.ContentType = "application/json; charset=utf-8";
                contexto.Response.OutputStream.Write(corpo, 0, corpo.Length);
                contexto.Response.Close();
            }
        }

        // O cadastro do CNPJ com status OK, ou o erro
        private static JsonObject Consulta(string pasta, string cnpj)
        {
            if (cnpj == null || cnpj.Length != 14 || !cnpj.All(char.IsDigit))
                return new JsonObject { ["status"] = "ERROR", ["message"] = "CNPJ inválido" };
            string arquivo = Path.Combine(pasta, cnpj + ".json");
            if (!File.Exists(arquivo))
                return new JsonObject { ["status"] = "ERROR", ["message"] = "CNPJ " + cnpj + " não encontrado" };
            JsonObject cadastro = JsonNode.Parse(File.ReadAllText(arquivo)).AsObject();
            cadastro["status"] = "OK";
            return cadastro;
        }
    }
}
