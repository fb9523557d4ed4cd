/*
 * Loads the screen states of one application type from TMVSESTAPL, each with a foreground and a
 * background color, and turns each state into Android state drawables and color lists.
 * MDN_Aplicacao reads the rows on the first access to Estados and builds one MDN_AplicacaoEstado
 * per row, in IDPRIO order. Each state then builds its StateListDrawable or ColorStateList from
 * its own two colors. DataSetCarregaDescricaoLegenda runs a separate query with the same filter
 * and order, returning state codes with their descriptions.
 */
using System;
using System.Collections.Generic;

using Android.Graphics.Drawables;
using Android.Graphics;
using Android.Content.Res;

using System.Landix;

using Persistencia;

namespace Modelo
{
    // ---------------------------------------------------------------------------------
    // Cores da Aplicção
    //
    // Esta classe contém informações sobre os Estados da telas (Fore e BackGround)
    // ---------------------------------------------------------------------------------
    public class MDN_Aplicacao
    {
        private EN_TipoAplicacaoCores _aplicacao;
        /// <summary>
        /// Null until Estados is first read. After that it holds the list, even an empty one, so
        /// later reads reuse it and never query again.
        /// </summary>
        private List<MDN_AplicacaoEstado> _estados;
        
        public EN_TipoAplicacaoCores IdfAplicacao
        {
            get { return _aplicacao; }
        }

        public List<MDN_AplicacaoEstado> Estados
        {
            get
            {
                if (_estados == null)
                    _estados = GetListaEstados();
                return _estados;
            }
        }

        public MDN_Aplicacao(EN_TipoAplicacaoCores aplicacao)
        {
            _aplicacao = aplicacao;
        }

        /// <summary>
        /// Filters by the integer value of the application enum and keeps IDPRIO order. For each
        /// row, the CDRGF columns become the foreground and the CDRGB columns the background, each
        /// given to Color.Rgb as red, green and blue.
        /// </summary>
        private List<MDN_AplicacaoEstado> GetListaEstados()
        {
            List<MDN_AplicacaoEstado> lst = new List<MDN_AplicacaoEstado>();
            string sSql = "SELECT CDEST, CDRGBR, CDRGBG, CDRGBB, CDRGFR, CDRGFG, CDRGFB FROM TMVSESTAPL " +
                          "WHERE CDAPL = " + ((int)_aplicacao).ToString() +
                          " ORDER BY IDPRIO";
            Ldx_DbDataReader DR = Conexao.Connection.SelectReader(sSql);
            if (!DR.IsEmpty)
            {
                // A do-while is used because a non-empty reader already sits on its first row, and
                // Next moves on until it returns false after the last row. On an empty result the
                // loop is skipped and an empty list is returned.
                do
                {
                    // The constructor takes the foreground before the background, so the F columns
                    // go in the third argument and the B columns in the fourth.
                    lst.Add(new MDN_AplicacaoEstado(this,
                                                    (EN_EstadoAplicacao)DR.FieldByName("CDEST").AsInteger,
                                                    Android.Graphics.Color.Rgb(DR.FieldByName("CDRGFR").AsInteger, DR.FieldByName("CDRGFG").AsInteger, DR.FieldByName("CDRGFB").AsInteger),
                                                    Android.Graphics.Color.Rgb(DR.FieldByName("CDRGBR").AsInteger, DR.FieldByName("CDRGBG").AsInteger, DR.FieldByName("CDRGBB").AsInteger)));
                }
                while (DR.Next());
            }
            // Reached on both the empty and the non-empty path, so the reader is closed and
            // disposed before the list is returned.
            DR.Close();
            DR.Dispose();
            return lst;
        }

        /// <summary>
        /// Queries again on every call, with the same CDAPL filter and IDPRIO order as Estados, and
        /// hands the resulting table to the caller.
        /// </summary>
        public Ldx_DbDataTable DataSetCarregaDescricaoLegenda()
        {
            // carrega dados na combo_Legenda
            string sSQL = " SELECT CDEST,        DSEST " +
                          " FROM TMVSESTAPL " +
                          " WHERE CDAPL = " + ((int)_aplicacao).ToString() +
                          " ORDER BY IDPRIO ";
            Ldx_DbDataTable DT = Conexao.Connection.SelectTable(sSQL, "TMVSESTAPL");
            return DT;
        }
    }

    // ---------------------------------------------------------------------------------
    // Descrição: Aplicação e seus estados
    // ---------------------------------------------------------------------------------
    public class MDN_AplicacaoEstado
    {
        private MDN_Aplicacao _aplicacao;
        private EN_EstadoAplicacao _aplicestado;
        private Color _foreColor;
        private Color _backColor;

        public EN_EstadoAplicacao Estado
        {
            get { return _aplicestado; }
        }

        public Color ForeCor
        {
            get { return _foreColor; }
        }
        
        public Color BackCor
        {
            get { return _backColor; }
        }

        public MDN_AplicacaoEstado(MDN_Aplicacao aplicacao, EN_EstadoAplicacao aplicestado, Color forecor, Color backcor)
        {
            _aplicacao = aplicacao;
            _aplicestado = aplicestado;
            _foreColor = forecor;
            _backColor = backcor;
        }
        
        /// <summary>
        /// Cria uma StateListDrawable com as propriedades desta cor
        /// </summary>
        public StateListDrawable StateListDrawable(Color foreColor, Color backColor)
        {
            // Android uses the first entry whose state set matches the view. The selected and
            // pressed entries therefore come first, and the empty set, which matches any state,
            // goes last as the default. This overload uses the colors passed in, not this state's
            // fields.
            StateListDrawable Drawable = new StateListDrawable();
            Drawable.AddState(new int[] {Android.Resource.Attribute.StateWindowFocused, Android.Resource.Attribute.StateEnabled, Android.Resource.Attribute.StateSelected}, new ColorDrawable(foreColor));
            Drawable.AddState(new int[] {Android.Resource.Attribute.StateWindowFocused, Android.Resource.Attribute.StateEnabled, Android.Resource.Attribute.StatePressed}, new ColorDrawable(foreColor));
            Drawable.AddState(new int[] {}, new ColorDrawable(backColor));
            return Drawable;
        }
        public StateListDrawable StateListDrawable(int colGradient)
        {
            StateListDrawable Drawable = new StateListDrawable();
            // The normal drawable runs from colGradient at the top to the back color at the
            // bottom. The selected drawable uses the same two colors bottom to top, so a state
            // change shows as a flipped gradient.
            GradientDrawable gradientDrawableNormal = new GradientDrawable(Android.Graphics.Drawables.GradientDrawable.Orientation.TopBottom,
                                                                          new int[] { colGradient, _backColor});
            GradientDrawable gradientDrawableSelected = new GradientDrawable(Android.Graphics.Drawables.GradientDrawable.Orientation.BottomTop,
                                                                          new int[] { colGradient, _backColor });
            // One drawable serves both selected and pressed, and the empty set stays last as the
            // fallback.
            Drawable.AddState(new int[] { Android.Resource.Attribute.StateWindowFocused, Android.Resource.Attribute.StateEnabled, Android.Resource.Attribute.StateSelected }, gradientDrawableSelected);
            Drawable.AddState(new int[] { Android.Resource.Attribute.StateWindowFocused, Android.Resource.Attribute.StateEnabled, Android.Resource.Attribute.StatePressed }, gradientDrawableSelected);
            Drawable.AddState(new int[] { }, gradientDrawableNormal);
            return Drawable;
        }

        /// <summary>
        /// Cria um ColorStateList com estas propriedades
        /// </summary>
        public Android.Content.Res.ColorStateList ColorStateLists()
        {
            // Pairs EstadosFonte with CoresFonte index by index. A focused, enabled view that is
            // selected or pressed resolves to the back color, and any other state resolves to the
            // fore color. For example, fore white and back blue give blue when pressed and white
            // otherwise.
            return new Android.Content.Res.ColorStateList(EstadosFonte(), CoresFonte());
        }

        public int[][] EstadosFonte()
        {
            return new int[][] { 
                new int[]{Android.Resource.Attribute.StateWindowFocused, Android.Resource.Attribute.StateEnabled, Android.Resource.Attribute.StateSelected},
                new int[]{Android.Resource.Attribute.StateWindowFocused, Android.Resource.Attribute.StateEnabled, Android.Resource.Attribute.StatePressed},
                new int[]{}
            }; 
        }
        /// <summary>
        /// Order must match EstadosFonte: selected, pressed, then the default.
        /// </summary>
        private int[] CoresFonte()
        {
            return new int[] { _backColor, _backColor, _foreColor };
        }
        /// <summary>
        /// Returns the three arguments in the order EstadosFonte expects, so a caller can pair them
        /// with those states in a color list of its own.
        /// </summary>
        public int[] CoresFonte(int selectedColor, int pressedColor, int normalColor)
        {
            return new int[] { selectedColor, pressedColor, normalColor };
        }
    }
}
