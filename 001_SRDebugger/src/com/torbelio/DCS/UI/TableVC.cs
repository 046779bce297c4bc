using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace com.torbelio.DCS.UI
{

	/// <summary>
	/// A scrolling list of sections laid one after another along one axis (top to bottom, or left
	/// to right when horizontal). Only the sections inside the viewport have a cell; cells that
	/// scroll out are kept for GetReusableCell. The cells' toggles share one group, so at most one
	/// section is selected.
	/// </summary>
	[RequireComponent(typeof(ScrollRect))]
	public class TableVC : MonoBehaviour
	{
		[Serializable]
		public class SectionVisibilityChangeEvent : UnityEvent<int, bool> {}

		public struct SectionRange
		{
			public int from;
			public int count;
		}

		[SerializeField]
		private bool _horizontal;

		public TableCellVC.CellSelectionChangeEvent SectionSelectionChanged = new TableCellVC.CellSelectionChangeEvent();
		public SectionVisibilityChangeEvent SectionVisibilityChanged = new SectionVisibilityChangeEvent();
		public ScrollRect.ScrollRectEvent TableScrollViewPositionChanged = new ScrollRect.ScrollRectEvent();

		public ITableDataSource DataSource { get; set; }

		public bool Awaken { get; private set; }

		public bool IsEmpty { get { return _sizes.Count == 0; } }

		public SectionRange VisibleSectionRange { get; private set; }

		private ScrollRect _scrollRect;
		private ToggleGroup _cellsGroup;
		private readonly List<float> _sizes = new List<float>();
		private readonly List<float> _offsets = new List<float>();
		private readonly Dictionary<int, TableCellVC> _cells = new Dictionary<int, TableCellVC>();
		private readonly Dictionary<string, Queue<TableCellVC>> _reusableCells = new Dictionary<string, Queue<TableCellVC>>();
		private UnityAction<TableCellVC, bool> _onCellSelectionChanged;
		private bool _updatingCells;


		private UnityAction<TableCellVC, bool> CellListener
		{
			get
			{
				if (_onCellSelectionChanged == null)
				{
					_onCellSelectionChanged = OnCellSelectionChanged;
				}
				return _onCellSelectionChanged;
			}
		}


		private ScrollRect ScrollRect
		{
			get
			{
				if (_scrollRect == null)
				{
					_scrollRect = GetComponent<ScrollRect>();
					_scrollRect.onValueChanged.AddListener(OnScrollRectMoved);
				}
				return _scrollRect;
			}
		}

		private ToggleGroup CellsGroup
		{
			get
			{
				if (_cellsGroup == null)
				{
					_cellsGroup = GetComponent<ToggleGroup>();
					if (_cellsGroup == null)
					{
						_cellsGroup = gameObject.AddComponent<ToggleGroup>();
					}
					// A selected section can be unselected again.
					_cellsGroup.allowSwitchOff = true;
				}
				return _cellsGroup;
			}
		}

		private RectTransform Content { get { return ScrollRect.content; } }

		private int Axis { get { return _horizontal ? 0 : 1; } }

		private float ContentLength
		{
			get { return _offsets.Count == 0 ? 0f : _offsets[_offsets.Count - 1] + _sizes[_sizes.Count - 1]; }
		}

		private float ViewportLength { get { return ScrollRect.viewport.rect.size[Axis]; } }

		/// <summary>
		/// How far the content is scrolled from its start, along the table's axis.
		/// </summary>
		public float ScrollCoord
		{
			get { return _horizontal ? -Content.anchoredPosition.x : Content.anchoredPosition.y; }
			set
			{
				float max = Mathf.Max(0f, ContentLength - ViewportLength);
				float coord = Mathf.Clamp(value, 0f, max);
				float normalized = max > 0f ? coord / max : 0f;
				Vector2 position = ScrollRect.normalizedPosition;
				ScrollRect.normalizedPosition = _horizontal ? new Vector2(normalized, position.y) : new Vector2(position.x, 1f - normalized);
				Content.anchoredPosition = _horizontal ? new Vector2(-coord, Content.anchoredPosition.y) : new Vector2(Content.anchoredPosition.x, coord);
				UpdateVisibleCells();
			}
		}


		protected virtual void Awake()
		{
			// Looked up now, so that scrolling before the first reload is heard.
			Awaken = ScrollRect != null && CellsGroup != null;
		}

		/// <summary>
		/// Asks the data source again for every section: sizes, content length and the visible
		/// cells. The scroll position is kept as far as the new content allows.
		/// </summary>
		public void ReloadData()
		{
			// Put aside in section order, so unchanged data gets its cells back in the same order.
			List<int> shown = new List<int>(_cells.Keys);
			shown.Sort();
			foreach (int section in shown)
			{
				HideCell(section);
			}

			_sizes.Clear();
			_offsets.Clear();
			int count = DataSource != null ? DataSource.NumberOfSectionsForTable(this) : 0;
			float offset = 0f;
			for (int i = 0; i < count; i++)
			{
				float size = DataSource.SizeForSectionInTable(this, i);
				_offsets.Add(offset);
				_sizes.Add(size);
				offset += size;
			}
			Content.SetSizeWithCurrentAnchors(_horizontal ? RectTransform.Axis.Horizontal : RectTransform.Axis.Vertical, offset);

			ScrollCoord = ScrollCoord;
		}

		/// <summary>
		/// A cell put aside earlier under this reuse identifier, or null when there is none.
		/// </summary>
		public TableCellVC GetReusableCell(string reuseIdentifier)
		{
			Queue<TableCellVC> queue;
			if (_reusableCells.TryGetValue(reuseIdentifier, out queue))
			{
				while (queue.Count > 0)
				{
					TableCellVC cell = queue.Dequeue();
					if (cell != null)
					{
						return cell;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// The cell showing the section, or null when the section is not visible.
		/// </summary>
		public TableCellVC GetCellAtSection(int section)
		{
			TableCellVC cell;
			return _cells.TryGetValue(section, out cell) ? cell : null;
		}

		public float GetScrollCoordForSection(int section)
		{
			if (_offsets.Count == 0)
			{
				return 0f;
			}
			return _offsets[Mathf.Clamp(section, 0, _offsets.Count - 1)];
		}


		private void OnScrollRectMoved(Vector2 position)
		{
			UpdateVisibleCells();
			TableScrollViewPositionChanged.Invoke(position);
		}

		private void UpdateVisibleCells()
		{
			if (_updatingCells)
			{
				return;
			}
			_updatingCells = true;
			try
			{
				float start = ScrollCoord;
				float end = start + ViewportLength;
				int from = 0;
				while (from < _sizes.Count && _offsets[from] + _sizes[from] <= start)
				{
					from++;
				}
				int to = from;
				while (to < _sizes.Count && _offsets[to] < end)
				{
					to++;
				}
				VisibleSectionRange = new SectionRange { from = from, count = to - from };

				foreach (int section in new List<int>(_cells.Keys))
				{
					if (section < from || section >= to)
					{
						HideCell(section);
						SectionVisibilityChanged.Invoke(section, false);
					}
				}
				for (int section = from; section < to; section++)
				{
					if (!_cells.ContainsKey(section) && ShowCell(section))
					{
						SectionVisibilityChanged.Invoke(section, true);
					}
				}
			}
			finally
			{
				_updatingCells = false;
			}
		}

		private bool ShowCell(int section)
		{
			TableCellVC cell = DataSource.CellForSectionInTable(this, section);
			if (cell == null)
			{
				return false;
			}

			RectTransform rect = (RectTransform)cell.transform;
			rect.SetParent(Content, false);
			if (_horizontal)
			{
				rect.anchorMin = new Vector2(0f, 0f);
				rect.anchorMax = new Vector2(0f, 1f);
				rect.pivot = new Vector2(0f, 0.5f);
				rect.sizeDelta = new Vector2(_sizes[section], 0f);
				rect.anchoredPosition = new Vector2(_offsets[section], 0f);
			}
			else
			{
				rect.anchorMin = new Vector2(0f, 1f);
				rect.anchorMax = new Vector2(1f, 1f);
				rect.pivot = new Vector2(0.5f, 1f);
				rect.sizeDelta = new Vector2(0f, _sizes[section]);
				rect.anchoredPosition = new Vector2(0f, -_offsets[section]);
			}

			cell.Toggle.isOn = false;
			cell.gameObject.SetActive(true);
			cell.Index = section;
			cell.Toggle.group = CellsGroup;
			cell.CellSelectionChanged.RemoveListener(CellListener);
			cell.CellSelectionChanged.AddListener(CellListener);
			_cells[section] = cell;
			return true;
		}

		private void HideCell(int section)
		{
			TableCellVC cell = _cells[section];
			_cells.Remove(section);
			if (cell == null)
			{
				return;
			}
			cell.CellSelectionChanged.RemoveListener(CellListener);
			cell.gameObject.SetActive(false);

			Queue<TableCellVC> queue;
			if (!_reusableCells.TryGetValue(cell.ReuseIdentifier, out queue))
			{
				queue = new Queue<TableCellVC>();
				_reusableCells[cell.ReuseIdentifier] = queue;
			}
			queue.Enqueue(cell);
		}

		private void OnCellSelectionChanged(TableCellVC cell, bool selected)
		{
			SectionSelectionChanged.Invoke(cell, selected);
		}
	}
}
