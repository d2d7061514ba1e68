/*
 * Resizes GridLayoutGroup cells whenever children change, so the counted children fill the
 * RectTransform. A positive col or row is used as given, and the other dimension is the ceiling of
 * the counted children divided by it.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(GridLayoutGroup))]
[RequireComponent(typeof(RectTransform))]
public class DynamicGrid : MonoBehaviour
{
	public int col = 0;
	public int row = 0;

	private GridLayoutGroup _gridLayout;
	private RectTransform _transform;

	private int _rows;
	private int _cols;

	private void UpdateGrid()
	{
		if (_gridLayout == null)
			_gridLayout = GetComponent<GridLayoutGroup>();
		if (_transform == null)
			_transform = GetComponent<RectTransform>();

		// One child is left out of the count that sizes the grid.
		int childCount = _transform.childCount - 1;

		// Example: col 3 with 7 counted children gives 7 / 3 = 2 rows, plus 1 for the remainder,
		// so 3 rows.
		_rows = row <= 0 ? childCount / col + (childCount % col <= 0 ? 0 : 1) : row;
		_cols = col <= 0 ? childCount / row + (childCount % row <= 0 ? 0 : 1) : col;

		_gridLayout.cellSize = new Vector2(_transform.rect.width / _cols, _transform.rect.height / _rows);
	}

	private void OnTransformChildrenChanged()
	{
		UpdateGrid();
	}
}
