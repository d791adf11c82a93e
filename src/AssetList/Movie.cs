/*
 * Describes a movie asset. Execute picks the screen sprite named by thumbFileName and then runs
 * the shared chapter Execute. ProcessNode reads the movie element's wipe direction and description
 * into AssetViewerManager. ReloadLanguageRelevantData refreshes only the description, and
 * targetPath adds the language so each language has its own XML.
 */
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

namespace AssetList {
	public class Movie : Chapter {

		public Movie(string i, string n, string cNum, int vNum, string trgt, string thumb) :
		base(i, n, cNum, vNum, trgt, thumb) {

		}
		public override string animTarget { get { return "movieViewer"; } }
		protected override string thumbnailPath { get { return "movie/"; } }
		public override int contentIconID { get { return 2; } }
		protected override string reactiveOnboarding { get { return "ob_anim_illus"; } }

		protected override string targetPath {
			get {
				return base.targetPath + "_" + Localizer.currentLanguage;
			}
		}

		public override IEnumerator Execute(System.Action onComplete) {
			yield return null; //allow time for UI to update before setting loading screen

			// Takes the first sprite under moviescreens/ named by thumbFileName. That folder must
			// hold at least one sprite or the [0] index fails.
			MonoBehaviourSingleton<AssetViewerManager>.instance.movieScreenSprite = Resources.LoadAll<Sprite>("moviescreens/" + thumbFileName)[0];
			yield return MonoBehaviourSingleton<SystemLoader>.instance.StartCoroutine(base.Execute(onComplete));
		}

		protected override void SendAnalytics() {
			SendAnalytics(name, "Animation");
		}

		protected override IEnumerator ProcessNode(XmlTextReader reader, object[] attrs) {
			switch(reader.Name) {
				case "movie":
					// reverseWipe is true unless subLoc is exactly "top", which includes the case
					// where subLoc is absent.
					var reverseWipe = reader.GetAttribute("subLoc") == null || reader.GetAttribute("subLoc") != "top";
					MonoBehaviourSingleton<AssetViewerManager>.instance.SetupMovieData(thumbFileName, reverseWipe);
					// Reads one node ahead so that the element's text becomes the description.
					if(reader.Read()) {
						MonoBehaviourSingleton<AssetViewerManager>.instance.assetDescription = reader.Value;
					}
					break;
			}
			yield return null;
		}

		protected override void ReloadLanguageRelevantData(XmlTextReader reader) {
			if(reader.Name == "movie"){
				if(reader.Read()) {
					MonoBehaviourSingleton<AssetViewerManager>.instance.assetDescription = reader.Value;
				}
			}
		}
	}
}
