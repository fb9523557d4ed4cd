/*
 * Static int ids for the library's colors, drawables, view ids and layouts, grouped in nested
 * partial classes by resource kind. Every field is a plain static int, so each reads 0 until some
 * code assigns it. A view or layout lookup made before that assignment therefore receives 0 rather
 * than a real resource id.
 */
namespace System.Landix.And
{
	/// <summary>
	/// Ids dos recursos da biblioteca. O app define os valores em Resource.UpdateIdValues, no início.
	/// </summary>
	public partial class Resource
	{
		public static partial class Color
		{
			public static int colb_divider;
			public static int colb_pressed_item;
		}

		public static partial class Drawable
		{
			public static int DRB_selector_PressedItem;
			public static int png_b_treeNodeCollapsed;
			public static int png_b_treeNodeExpanded;
		}

		public static partial class Id
		{
			public static int cob_treeNodeCheck_cbx_check;
			public static int cob_treeNodeCheck_imb_collapse;
			public static int cob_treeNodeCheck_lnl_click;
			public static int cob_treeNodeCheck_lnl_main;
			public static int cob_treeNodeCheck_lnl_nodes;
			public static int cob_treeNodeCheck_txv_text;
			public static int cob_treeNodeCheck_viw_checkGuide;
			public static int cob_treeNodeCheck_viw_checkGuide2;
			public static int contentFrame;
		}

		public static partial class Layout
		{
			public static int LAB_COB_TreeNodeCheck;
			public static int zxingscanneractivitylayout;
			public static int zxingscannerfragmentlayout;
		}
	}
}
