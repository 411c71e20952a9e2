using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Prinovio
{
	/// <summary>
	/// A vertical list on a ScrollRect that creates cells only for the visible rows. Cells that
	/// scroll out of view are parked by reuseIdentifier and handed back by GetReusableCell.
	/// </summary>
	[RequireComponent(typeof(ScrollRect))]
	public class TableView : MonoBehaviour
	{
		public ITableViewDataSource dataSource;

		private ScrollRect _scrollRect;
		private float[] _rowTops = new float[0];
		private float _contentHeight;
		private Range _visibleRowRange = new Range(0, 0);
		private readonly Dictionary<int, TableViewCell> _visibleCells = new Dictionary<int, TableViewCell>();
		private readonly Dictionary<string, LinkedList<TableViewCell>> _reusableCells = new Dictionary<string, LinkedList<TableViewCell>>();
		private float _lastScrollPosition = -1;

		public void ReloadData()
		{
			if (_scrollRect == null)
			{
				_scrollRect = GetComponent<ScrollRect>();
			}

			foreach (int row in new List<int>(_visibleCells.Keys))
			{
				HideRow(row);
			}
			_visibleRowRange = new Range(0, 0);

			int rows = dataSource == null ? 0 : dataSource.GetNumberOfRowsForTableView(this);
			_rowTops = new float[rows];
			_contentHeight = 0;
			for (int i = 0; i < rows; i++)
			{
				_rowTops[i] = _contentHeight;
				_contentHeight += dataSource.GetHeightForRowInTableView(this, i);
			}

			RectTransform content = _scrollRect.content;
			content.sizeDelta = new Vector2(content.sizeDelta.x, _contentHeight);
			UpdateVisibleRows();
		}

		/// <summary>
		/// Null when no cell with that identifier is parked.
		/// </summary>
		public TableViewCell GetReusableCell(string reuseIdentifier)
		{
			LinkedList<TableViewCell> cells;
			if (!_reusableCells.TryGetValue(reuseIdentifier, out cells) || cells.Count == 0)
			{
				return null;
			}
			TableViewCell cell = cells.First.Value;
			cells.RemoveFirst();
			return cell;
		}

		void Update()
		{
			if (_scrollRect != null && _scrollRect.verticalNormalizedPosition != _lastScrollPosition)
			{
				UpdateVisibleRows();
			}
		}

		private void UpdateVisibleRows()
		{
			_lastScrollPosition = _scrollRect.verticalNormalizedPosition;
			Range range = CalculateVisibleRowRange();

			for (int row = _visibleRowRange.from; _visibleRowRange.count > 0 && row <= _visibleRowRange.Last(); row++)
			{
				if (!range.Contains(row))
				{
					HideRow(row);
				}
			}
			for (int row = range.from; range.count > 0 && row <= range.Last(); row++)
			{
				if (!_visibleCells.ContainsKey(row))
				{
					ShowRow(row);
				}
			}
			_visibleRowRange = range;
		}

		private Range CalculateVisibleRowRange()
		{
			int rows = _rowTops.Length;
			if (rows == 0)
			{
				return new Range(0, 0);
			}

			float viewHeight = ((RectTransform)transform).rect.height;
			float scrollable = Mathf.Max(0, _contentHeight - viewHeight);
			float top = (1 - Mathf.Clamp01(_scrollRect.verticalNormalizedPosition)) * scrollable;
			float bottom = top + viewHeight;

			int first = 0;
			while (first < rows - 1 && RowBottom(first) <= top)
			{
				first++;
			}
			int last = first;
			while (last < rows - 1 && _rowTops[last + 1] < bottom)
			{
				last++;
			}
			return new Range(first, last - first + 1);
		}

		private float RowBottom(int row)
		{
			return row + 1 < _rowTops.Length ? _rowTops[row + 1] : _contentHeight;
		}

		private void ShowRow(int row)
		{
			TableViewCell cell = dataSource.GetCellForRowInTableView(this, row);
			RectTransform cellTransform = (RectTransform)cell.transform;
			cellTransform.SetParent(_scrollRect.content, false);
			cellTransform.anchoredPosition = new Vector2(0, -_rowTops[row]);
			cellTransform.sizeDelta = new Vector2(cellTransform.sizeDelta.x, RowBottom(row) - _rowTops[row]);
			cell.gameObject.SetActive(true);
			_visibleCells[row] = cell;
		}

		private void HideRow(int row)
		{
			TableViewCell cell = _visibleCells[row];
			_visibleCells.Remove(row);
			cell.gameObject.SetActive(false);

			LinkedList<TableViewCell> cells;
			if (!_reusableCells.TryGetValue(cell.reuseIdentifier, out cells))
			{
				_reusableCells[cell.reuseIdentifier] = cells = new LinkedList<TableViewCell>();
			}
			cells.AddLast(cell);
		}
	}
}
