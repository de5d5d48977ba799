/*
 * Draws a line grid over a RectTransform, in edit mode too, by cloning a child line template. Each
 * Update destroys every child except the template, derives row and column counts from the
 * container and cell sizes, and clones one line per cell boundary. Lines are placed from the
 * top-left corner.
 */
using UnityEngine;
using GameGUI;
using Platform;

namespace Other
{
[ExecuteInEditMode]
public class GUIGrid : MonoBehaviour
{
	#region grid params

	[SerializeField]
	private float _lineThickness = 1f;

	[SerializeField]
	private Vector2 _cellSize = new Vector2(20f, 20f);

	#endregion

	[SerializeField]
	private GameObject _line;

	private Vector2 ZeroOne = new Vector2(0f, 1f);

	#region unity interface

	private Rect _containerSize;
	private bool _changing;

	private void Update()
	{
		if(null==_line)
		{
			Debug.LogError("no _line prefab specified");
			return;
		}
		if(_line.transform.parent!=transform)
		{
			Debug.LogError("_line prefab must be GUIGrid's child");
			return;
		}

		Rect containerSize = GetComponent<RectTransform>().rect;
		bool resized = _containerSize==containerSize;
		_containerSize = containerSize;

		// remove old stuff
		SceneUtils.destroyChildren(transform, true, go => go!=_line);

		// Counts truncate: height 105 with 20-unit cells gives 5 rows, so six lines at 0 to 100
		// from the top and no line closing the last 5 units.
		int rowsNum = (int)(_containerSize.height / _cellSize.y);
		int columnsNum = (int)(_containerSize.width / _cellSize.x);

		float halfThickness = _lineThickness/2f;

		// draw horizontal lines
		for(int row=0; row<= rowsNum; ++row)
		{
			drawHorizontal(row, halfThickness);
		}
		// draw vertical lines
		for(int column=0; column<=columnsNum; ++column)
		{
			drawVertical(column, halfThickness);
		}
	}
	#endregion

	#region draw routines

	private void drawHorizontal(int row, float thickness)
	{
		GameObject line = _line.dupe();
		var line_Trs = line.GetComponent<RectTransform>();
		// Stretches across the top edge; for row 2, cell 20 and half-thickness 0.5, it spans 39.5
		// to 40.5 units below the top.
		line_Trs.anchorMin = ZeroOne;
		line_Trs.anchorMax = Vector2.one;
		line_Trs.offsetMin = new Vector2(0f, -_cellSize.y*row-thickness);
		line_Trs.offsetMax = new Vector2(0f, -_cellSize.y*row+thickness);

		// Each clone is shown whatever the template's own active state.
		line.SetActive(true);
	}

	private void drawVertical(int column, float thickness)
	{
		GameObject line = _line.dupe();
		var line_Trs = line.GetComponent<RectTransform>();
		// Stretches the full height along the left edge; the offsets move it right by column times
		// cell width.
		line_Trs.anchorMin = Vector2.zero;
		line_Trs.anchorMax = ZeroOne;
		line_Trs.offsetMin = new Vector2(_cellSize.x*column-thickness, 0f);
		line_Trs.offsetMax = new Vector2(_cellSize.x*column+thickness, 0f);

		line.SetActive(true);
		}

	#endregion
}

}
