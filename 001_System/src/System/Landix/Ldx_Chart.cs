using Android.Graphics;

namespace System.Landix
{
    /// <summary>
    /// Gráfico de pizza dos relatórios: as fatias (valores) e suas cores sobre o bitmap da tela.
    /// Aqui não há tela onde desenhar, então o gráfico guarda o que lhe foi pedido.
    /// </summary>
    public static class Ldx_ChartPie
    {
        public static Color[] Cores;
        public static int[] Valores;
        public static int[] ValoresCor;

        public static void Draw(ref Bitmap bitmap, Color[] cores, int[] valores, int[] valoresCor)
        {
            Cores = cores;
            Valores = valores;
            ValoresCor = valoresCor;
        }
    }

    /// <summary>
    /// Gráfico de barras dos relatórios: a altura (valores) e a largura (valoresCor) de cada barra e
    /// suas cores; como o de pizza, só guarda o que lhe foi pedido.
    /// </summary>
    public static class Ldx_ChartBar
    {
        public static Color[] Cores;
        public static int[] Valores;
        public static int[] ValoresCor;

        public static void Draw(ref Bitmap bitmap, Color[] cores, int[] valores, int[] valoresCor)
        {
            Cores = cores;
            Valores = valores;
            ValoresCor = valoresCor;
        }
    }
}
