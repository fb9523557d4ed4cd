/*
 * Minimal Dialog subclass whose constructors and lifecycle overrides forward straight to Android's
 * Dialog. Subclasses get a shared parent and can pick a theme through the two-argument
 * constructor.
 */
using Android.App;
using Android.Content;
using Android.OS;
using System.Landix;
using Modelo;
using Android.Content.PM;
namespace Visao
{
    public class DIN_Base:Dialog
    {
        #region Construtores
        public DIN_Base(Context context)
            : base(context)
        {
        }

        public DIN_Base(Context context, int theme)
            : base(context, theme)
        {
        }

        #endregion
        #region Métodos
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        /// <summary>
        /// Returns the base state untouched; DIN_GaugeTransmissao overrides this to close its
        /// server session first.
        /// </summary>
        public override Bundle OnSaveInstanceState()
        {
            return base.OnSaveInstanceState();
        }

        public override void OnRestoreInstanceState(Bundle savedInstanceState)
        {
            base.OnRestoreInstanceState(savedInstanceState);
        }

        protected override void OnStop()
        {
            base.OnStop();
        }
        #endregion
    }
}
