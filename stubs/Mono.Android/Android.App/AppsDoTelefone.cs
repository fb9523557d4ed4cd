// Stand-in for the Android host (Mono.Android): the apps that a phone has of its own, answering the intents that the
// app sends to no activity of its own. The camera (photo and video) and the sound recorder write a blank placeholder
// file where the intent asks (MediaStore.ExtraOutput) and return Ok; asked for no place, they write it in
// sdcard/DCIM/Camera or sdcard/Sounds and return it as the result's data. The file viewer and the package installer
// (ActionView of a file, of a package's type for the installer) only record what they were given, in Registro, which
// the start prints.
using System;
using System.Collections.Generic;
using System.IO;
using Android.Content;
using Android.OS;
using Android.Provider;

namespace Android.App
{
    public static class AppsDoTelefone
    {
        /// <summary>
        /// What the viewer and the installer were given, in order: "visualizar <uri> (<tipo>)", "instalar <uri>".
        /// </summary>
        public static readonly List<string> Registro = new List<string>();

        // True when an app of the phone answers the intent.
        internal static bool Atende(Intent intent, Activity chamador, int codigoRequisicao)
        {
            switch (intent.Action)
            {
                case MediaStore.ActionImageCapture:
                    return Captura(intent, chamador, codigoRequisicao, "DCIM/Camera", "IMG_", ".jpg");
                case MediaStore.ActionVideoCapture:
                    return Captura(intent, chamador, codigoRequisicao, "DCIM/Camera", "VID_", ".mp4");
                case MediaStore.Audio.Media.RecordSoundAction:
                    return Captura(intent, chamador, codigoRequisicao, "Sounds", "REC_", ".amr");
                case Intent.ActionView:
                    if (intent.Data == null || !intent.Data.ToString().StartsWith("file://"))
                        return false;
                    lock (Registro)
                        Registro.Add(intent.Type == "application/vnd.android.package-archive"
                            ? "instalar " + intent.Data : "visualizar " + intent.Data + " (" + intent.Type + ")");
                    return true;
            }
            return false;
        }

        private static bool Captura(Intent intent, Activity chamador, int codigoRequisicao, string pasta, string prefixo, string extensao)
        {
            Android.Net.Uri saida = intent.GetParcelableExtra(MediaStore.ExtraOutput) as Android.Net.Uri;
            Intent dados = null;
            string caminho;
            if (saida != null)
                caminho = saida.ToString().Substring("file://".Length);
            else
            {
                caminho = Path.Combine(Android.OS.Environment.ExternalStorageDirectory.AbsolutePath, pasta, prefixo + DateTime.Now.ToString("yyyyMMdd_HHmmss") + extensao);
                dados = new Intent();
                dados.SetData(Android.Net.Uri.FromFile(new Java.IO.File(caminho)));
            }
            Directory.CreateDirectory(Path.GetDirectoryName(caminho));
            File.WriteAllBytes(caminho, new byte[0]);
            if (chamador != null && codigoRequisicao >= 0)
                new Handler(Looper.MainLooper).Post(delegate { chamador.RecebeResultado(codigoRequisicao, Result.Ok, dados); });
            return true;
        }
    }
}
