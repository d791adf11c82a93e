/*
 * Builds, once on Awake, one toggle per body system in a shared toggle group, stacked from the
 * bottom with a fixed height. The sprite is looked up by system id, and the label is the system's
 * number string followed by names[i]. The component then removes itself.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;

[RequireComponent(typeof(ToggleGroupOverride))]
public class SystemsPopulator : MonoBehaviour {
	[System.Serializable]
	public struct SpriteSet {
		public string id;
		public Sprite sprite;
	}
	public SpriteSet[] toggleSprites;
	
	public static List<string> names = new List<string>();
	
	[SerializeField]
	private GameObject togglePrefab;
	[SerializeField]
	private float toggleHeight; //universal so adding them is easy
	
	private void Awake() {
		// ToDictionary throws on repeated ids, and a system id with no sprite makes the lookup
		// below throw.
		Dictionary<string, SpriteSet> dict = toggleSprites.ToDictionary(s => s.id);
		
		ToggleGroupOverride group = GetComponent<ToggleGroupOverride>();
		for(int i = 0; i < Singleton<DataLoader>.instance.systemCount; ++i) {
			ColorAndSpriteToggle toggle = Instantiate(togglePrefab).GetComponent<ColorAndSpriteToggle>();
			toggle.group = group;
			toggle.GetComponentInChildren<Image>().sprite = dict[Singleton<DataLoader>.instance.GetSystemIDByIndex(i)].sprite;
			toggle.GetComponentInChildren<Text>().text = 
				Singleton<DataLoader>.instance.GetNumberStringForSystem(i) + 
				names[i];
			if(i == 0)
				toggle.isOn = true;
			
			toggle.transform.SetParent(transform, false);
			RectTransform rt = (RectTransform)toggle.transform;
			rt.anchorMin = new Vector2(0, rt.anchorMin.y);
			rt.anchorMax = new Vector2(1, rt.anchorMax.y);
			rt.sizeDelta = new Vector2(0, rt.sizeDelta.y);
			rt.anchoredPosition = new Vector2(0, rt.anchoredPosition.y);
            // Toggle i sits i heights above the bottom. For example, height 40 with 3 systems
            // gives insets 0, 40 and 80 and a container 120 tall.
            rt.SetInsetAndSizeFromParentEdge(RectTransform.Edge.Bottom, i * toggleHeight, toggleHeight);
		}
        ((RectTransform)transform).SetInsetAndSizeFromParentEdge(RectTransform.Edge.Bottom, 0, Singleton<DataLoader>.instance.systemCount * toggleHeight);
		
		// Only this component is destroyed; the toggles and the GameObject stay.
		Destroy(this);
	}
}
