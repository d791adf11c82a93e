using UnityEngine;

// 0.0.11.50 is rewritten to put selected landmark's ID in scroll box, and pop up over all screen sizes
// 0.0.11.60 now populates with the appropriate landmark, latin name, and definition
public class LandmarkBoxManager : ContentOrLandmarkBoxManager
{
	/// <summary>
	/// Used as both title and Latin text when Populate is called with an empty ID.
	/// </summary>
	protected string currID; // our current landmark selection


	protected override bool isActive { get { return MonoBehaviourSingleton<UIAnimator>.instance.GetAnimation<ContentBoxAnimation>("landmarkContentBox").active; } }



	public void Init(string id)
	{
		currID = id;
		// An empty string means show currID raw rather than looking up data.
		Populate(string.Empty);
	}

	public override void Populate(string id)
	{
		if (id == string.Empty)
			PopulateWithData(currID, currID);
		else
		{
			// Need to hide our latin name and play sound header if not available
			PopulateLatinAndSound(id, out string latinName);

			// IDs containing "|" map to files with "_" in their place, e.g. "a|b" reads
			// "landmarks/a_b".
			PopulateWithData(AssetList.BoneView.selectionStrategy.GetDataByID(id).name, latinName, SystemLoader.ReadDefinition("landmarks/" + (id.Replace("|", "_"))));
		}
	}

	protected override void OnDisable()
	{
		base.OnDisable();

		// The landmark strategy stays loaded while notes mode or the telestrator is active, so
		// they keep its data.
		if (AssetList.BoneView.selectionStrategy != null && !MonoBehaviourSingleton<AssetViewerManager>.instance.notesModeEnabled && !MonoBehaviourSingleton<NotecardManager>.instance.telestraterIsActive)
			AssetList.BoneView.selectionStrategy.Unload();
	}
}
