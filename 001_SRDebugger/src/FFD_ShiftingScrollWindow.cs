/*
 * A vertical list that snaps the row nearest the viewport's center as the selected item. Blank
 * rows are padded on both sides so the end items can reach the center. Clicks and jumps set
 * pending targets that Update consumes each frame, either by easing the scroll position or by
 * setting it directly. Outside a drag, the scroll eases back toward the centered row or back
 * within range after an overshoot.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class FFD_ShiftingScrollWindow : FFD_ListControl {
	public GameObject blankPrefab;
	public bool forceCentering = true;
	public ScrollRect scrolllink;
	public Transform centerpoint;
	public Transform[] sidepoints;
	
	public int bufferindex = 0;
	// calculated for best user experience
	
	private float windowheight;
	private float itemheight;
	private bool dragging = false;
	
	private int ClickedIndex = -1;
	// for when we pushed a button to move to a certain item
	
	private int jumpIndex = -1;
	// for when we want to re-center our list please
	
	private void Awake() {
		if(scrolllink == null) {
			this.scrolllink = this.GetComponent<ScrollRect>();
		}
	}
	
	public override void LoadData(List<ListFormat> _data, int index = 0) {
		Debug.Log("LoadData items: " + _data.Count.ToString());
		
		RectTransform rt = this.scrolllink.viewport;
		this.windowheight = rt.rect.height;

		RectTransform rti = this.listPrefab.GetComponent<RectTransform>();
		this.itemheight = rti.rect.height;
		
		// The number of blank rows needed on each side to center an edge item; a 500-high window
		// with 100-high items gives ceil(400/2/100) = 2.
		this.bufferindex = Mathf.CeilToInt((this.windowheight - this.itemheight) / 2 / this.itemheight);
		
		ListFormat blanker = new ListFormat();
		blanker.items = new string[]{""};
		blanker.blank = true;
		
		for(int i=0; i<this.bufferindex; i++) {
			// Adds blanks through the base overload with blankPrefab, once per buffer row before
			// and after the real data.
			this.LoadData(blanker, this.blankPrefab);
		}
		
		base.LoadData(_data, 0);
		
		for(int j=0; j<this.bufferindex; j++) {
			this.LoadData(blanker, this.blankPrefab);
		}
		
		// The initial index goes through the eased-scroll path, not a jump.
		this.ListClicked(index);
	}
	
	
	public override void ListClicked(int _index) {
		Debug.Log("ListClicked: " + _index.ToString());
		// Only records a target; Update scrolls toward it, and UpdateIndex reports the index to
		// the base once the row reaches center.
		this.ClickedIndex = _index;
	}
	
	public void JumpTo(int _index) {
		Debug.Log("JumpTo: " + _index.ToString());
		// Handled on the next Update by setting the scroll position directly, with no easing.
		this.jumpIndex = _index;
	}
	
	
	private void UpdateIndex(int _index) {
		Debug.Log("UpdateIndex: " + _index.ToString());
		
		base.ListClicked(_index);
	}
	
	public override void Select(int _index) {
		base.Select(_index);
	}
	
	public void StartDrag() {
		this.dragging = true;
	}
	
	public void EndDrag() {
		this.dragging = false;
	}
	
	private void Update() {
		// pos of content (top=0)
		// max = content.height - windowheight
		float centerY = this.scrolllink.content.localPosition.y + (this.windowheight/2);
		
		int rowCount = data.Count + this.bufferindex*2;
		// data.Count/2 is integer division; the 0.5 correction below applies when the total row
		// count is even.
		float centerPosition = centerY / this.itemheight + this.data.Count/2;
		
		
		if(this.isEven(rowCount)) {
			centerPosition -= 0.5f;
		}
		
		int cnt_index = Mathf.RoundToInt(centerPosition);
		
		// check range
		if(cnt_index < 0 || cnt_index >= this.data.Count) {
			// A center outside the real data, for example over the blank padding, means no
			// selection (-1).
			cnt_index = -1;
		}
		if(cnt_index < -1) {
			cnt_index = -1;
		}
		
		
		if(this.index != cnt_index) {
			// Index changes are not reported while a jump is pending.
			if(this.jumpIndex == -1) {
				this.UpdateIndex(cnt_index);
			}
		}
		
		
		// if one of our jumping flags are thrown, we're gonna perform some actions
		if(this.jumpIndex != -1) {
			
			/*
			 * 5 items -> 0, .25, .50, .75, 1
			 *         -> 0, .20, .40, .60, .80, 1
			 */
			float cellsize = 1f/this.data.Count;
			// Aims at the middle of the target's cell, with 1 as the top. For 5 items and
			// jumpIndex 2, the cell size is 0.2, so the position is 1 - (0.4 + 0.1) = 0.5.
			this.scrolllink.verticalNormalizedPosition = 1 - ((float)this.jumpIndex * cellsize + (cellsize/2));
			
			this.ClickedIndex = -1;
			this.jumpIndex = -1;
		} else {
			
			// if dragging, stop some code from following through
			if(!this.dragging) {
				float dist = centerPosition - index;
				
				// The checks run in priority order: a pending click target first, then overshoot
				// past either end, then snapping toward the current index with a 0.01 dead zone.
				// StopMovement cancels inertia so it does not fight these adjustments.
				if(this.ClickedIndex != -1 && centerPosition > this.ClickedIndex) {
					this.scrolllink.StopMovement();
					this.scrolllink.verticalNormalizedPosition += 2 * Time.deltaTime;
				}
				else if(this.ClickedIndex != -1 && centerPosition < this.ClickedIndex) {
					this.scrolllink.StopMovement();
					this.scrolllink.verticalNormalizedPosition -= 2 * Time.deltaTime;
				}			
				else if(centerPosition > this.data.Count - 1) {
					// overshoot
					float overshoot = Mathf.Abs(centerPosition - (this.data.Count-1));
					
					this.scrolllink.StopMovement();
					// The pull-back grows with the distance past the end.
					this.scrolllink.verticalNormalizedPosition += 2 * overshoot * Time.deltaTime;
				}
				else if(centerPosition < 0) {
					// overshoot
					float overshoot = Mathf.Abs(centerPosition);
					
					this.scrolllink.StopMovement();
					this.scrolllink.verticalNormalizedPosition -= 2 * overshoot * Time.deltaTime;
				}
				else if(dist > 0.01f) {
					this.scrolllink.StopMovement();
					this.scrolllink.verticalNormalizedPosition += 10 * dist * Time.deltaTime;
				}
				else if(dist < -0.01f) {
					this.scrolllink.StopMovement();
					this.scrolllink.verticalNormalizedPosition += 10 * dist * Time.deltaTime;
				}
			}
		}
		
		// if we've almost reached the clicked index, reset the clicked index and remove the inertia
		if(this.ClickedIndex == this.index) {
			// Clears the click target once the centered index reaches it, so the list stops moving
			// toward it.
			ClickedIndex = -1;
		}
	}
	
	private bool isEven(int _num) {
		return _num % 2 == 0;
	}
	
	
	
	public class TextItems {
		public string name;
		public Text link;
	}
}
