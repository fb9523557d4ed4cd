/*
 * Shows an about screen with three version strings: the application assembly version, the SQLite
 * version and the client version from a new MDN_LdxMMC instance. Each is written into its own text
 * view once, at creation.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Widget;
using Modelo;
using System.Landix;
using DORTATIX;

namespace Visao
{
	[Activity(
		Label = "Sobre",
		WindowSoftInputMode = Android.Views.SoftInput.AdjustResize | Android.Views.SoftInput.StateHidden,
		ScreenOrientation = ScreenOrientation.Portrait,
		ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation )]
	public class ACN_Sobre : ACN_Base
	{
		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);

			this.SetContentView(Resource.Layout.cn_sobre);

			((TextView)this.FindViewById(Resource.Id.ctv_versao)).Text = "Versão: " + MDN_AssemblyInformation.Version;
			((TextView)this.FindViewById(Resource.Id.ctv_versao_sqlite)).Text = "SQLite: " + Ldx_SQLiteConnection.VersaoSQLite();
			((TextView)this.FindViewById(Resource.Id.ctv_versao_lmmc)).Text = "lmmcwrp: " + new MDN_LdxMMC().ClientVer();
		}
	}
}
