/*
 * Lets the LineDrawer draw while active, but only when the pointer is outside every registered
 * off-limit rectangle, pause is off and no notecard textbox is in use. Zones are added, updated
 * and removed by key. When a stroke changes the drawing, the manager marks it modified and adopts
 * the "VectorCanvas" object as its child.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class TelestraterManager : MonoBehaviour {
	[System.NonSerialized]
	public bool pause; //pause is on if the modulebar is active for whatever reason
	[SerializeField]
	private LineDrawer drawer;
	
	public bool isActive { get; private set; }
	
	[System.NonSerialized]
	public bool hasBeenModifiedSinceSave = false;
	
	private Dictionary<string, Rect> offLimitRects = new Dictionary<string, Rect>();
	
	public void AddOffLimitZone(string key, Rect limitZone) {
		// A repeated key is ignored, and the first rectangle is kept.
		if(!offLimitRects.ContainsKey(key)) {
			offLimitRects.Add(key, limitZone);
		}
	}
	public void RemoveOffLimitZone(string key) {
		if(offLimitRects.ContainsKey(key)) {
			offLimitRects.Remove(key);
		}
	}
	public void UpdateOffLimitZone(string key, Rect newValue) {
		if(offLimitRects != null && offLimitRects.ContainsKey(key)) {
			offLimitRects[key] = newValue;
		}
	}
	public bool CheckOffLimitZones() {
		Vector2 mp = Input.mousePosition;
		// Input's y runs up from the bottom, so it is flipped to compare with top-origin
		// rectangles.
		mp.y = Screen.height - mp.y;
		Rect rec;
		foreach(KeyValuePair<string, Rect> pair in offLimitRects) {
			rec = pair.Value;
			// The comparisons are strict, so a point on a zone's edge counts as outside it.
			if(mp.x > rec.x && mp.x < rec.x + rec.width && mp.y > rec.y && mp.y < rec.y + rec.height) {
				return false;
			}
		}
		return true;
	}
	
	public void SetActive(bool active) {
		isActive = active;
		if(active) {
		} else {
			drawer.Deactivate();
		}
	}
	
	private void Update() {
		if(isActive) {
			// UpdateLine is still called when drawing is not allowed, but it is given false in
			// that case.
			if(drawer.UpdateLine(CheckOffLimitZones() && !pause && !NotecardManager.instance.InteractingWithTextbox())) {
				hasBeenModifiedSinceSave = true;
				
				// "VectorCanvas" is looked up only while this object has no children, so it is
				// adopted once.
				if(transform.childCount == 0) {
					GameObject go = GameObject.Find("VectorCanvas");
					if(go != null) {
						go.transform.parent = transform;
					}
				}
			}
		}
	}
}
