// Stand-in for the Android host (Mono.Android): Android.Util.Log, writing each line to standard error.
namespace Android.Util
{
    public static class Log
    {
        public static int Error(string tag, string msg) { return Escreve("E", tag, msg); }

        public static int Info(string tag, string msg) { return Escreve("I", tag, msg); }

        private static int Escreve(string nivel, string tag, string msg)
        {
            string linha = nivel + "/" + tag + ": " + msg;
            System.Console.Error.WriteLine(linha);
            return linha.Length;
        }
    }
}
