/*
 * Reads the installed package's name, version name and version code through the Android
 * application context. Both version properties query the package manager again on every read. Each
 * looks up the package by the name that PackageName returns.
 */
using System;

using Android.App;
using Android.Content;
using Android.Content.PM;

namespace Modelo
{
    // ---------------------------------------------------------------------------------
    // Descrição: Class Verifica as Informações do Pacote Instalado
    // ---------------------------------------------------------------------------------
    public static class MDN_AssemblyInformation
    {
        public static string PackageName
        {
            get
            {
                return Application.Context.PackageName;
            }
        }

        public static string Version
        {
            get
            {
                return Application.Context.PackageManager.GetPackageInfo(PackageName, PackageInfoFlags.MatchDefaultOnly).VersionName;
            }
        }

        public static string VersionNumber
        {
            get
            {
                return Application.Context.PackageManager.GetPackageInfo(PackageName, PackageInfoFlags.MatchDefaultOnly).VersionCode.ToString();
            }
        }
    }
}
