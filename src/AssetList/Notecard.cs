/*
 * Models a saved notecard whose picture and XML record live under the app's persistent data
 * folder, all keyed by one generated fileID. The constructors build that ID and call Init. Init
 * asks DataLoader for a numberID and an index, taken from a chapter or, for an unknown asset, from
 * the system that follows the target. Execute reads the full PNG into NotecardViewer. Thumbnails
 * are read from disk once and cached until Unload. Save writes the object as XML, and Delete
 * removes its three files and its favorites entry.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;
using System.Xml.Serialization;
using UnityEngine;

namespace AssetList
{
	[Serializable]
	public class Notecard : AssetListObjectLoadable
	{
		/// <summary>
		/// Cached thumbnail texture. It is kept out of the XML so that only file metadata is saved.
		/// </summary>
		[XmlIgnore]
		private Texture2D thumb;
		
		/// <summary>
		/// XmlSerializer needs a public parameterless constructor. This one neither makes a fileID
		/// nor calls Init, so deserialization must fill those properties.
		/// </summary>
		public Notecard()
			: base(string.Empty, string.Empty)
		{
		}
		
		private Notecard(string n, string t, bool ua)
			: base(n, t)
		{
			this.name = n;
			// Ticks plus a random number in [0, 1048576), for example "638000000000000000_52113".
			// The empty prefix adds nothing.
			this.fileID = string.Format("{0}{1}_{2}", new object[]{
				string.Empty,
				DateTime.UtcNow.Ticks,
				UnityEngine.Random.Range(0, 1048576)
			});
			this.unknownAsset = ua;
			// Init runs before the public constructors set fileWidth and fileHeight.
			this.Init(null);
		}
		
		public Notecard(string n, int w, int h, string system)
			: this(n, system, true)
		{
			this.fileWidth = w;
			this.fileHeight = h;
		}
		
		public Notecard(string n, string assetID, int w = -1, int h = -1)
			: this(n, assetID, false)
		{
			// Any negative size, including the default -1, falls back to the current screen size.
			this.fileWidth = ((w >= 0) ? w : Screen.width);
			this.fileHeight = ((h >= 0) ? h : Screen.height);
		}
		
		public Notecard(string n, Chapter lnk, int w = -1, int h = -1)
			: this(n, lnk.id, false)
		{
			this.fileWidth = ((w >= 0) ? w : Screen.width);
			this.fileHeight = ((h >= 0) ? h : Screen.height);
		}
		
		public bool unknownAsset { get; set; }
		
		public string fileID { get; set; }

		public int fileWidth { get; set; }
		
		public int fileHeight { get; set; }
		
		public string baseName
		{
			get
			{
				return this.m_Name;
			}
			set
			{
				this.m_Name = value;
			}
		}

		public override string name
		{
			get
			{
				// For example "3.2 Heart", or "??? Heart" when unknownAsset is set.
				return this.numberID + " " + m_Name;
			}
		}
		
		[XmlIgnore]
		public override string numberID
		{
			get
			{
				return (!this.unknownAsset) ? this.m_NumberID : "???";
			}
			protected set
			{
				this.m_NumberID = value;
			}
		}

		public override int contentIconID
		{
			get
			{
				return 3;
			}
		}
		
		public override string animTarget
		{
			get
			{
				return "notecardViewer";
			}
		}

		/// <summary>
		/// The setter discards its value, so the thumbnail name always follows fileID.
		/// </summary>
		protected override string thumbFileName
		{
			get
			{
				return this.fileID + "_t.png";
			}
			set
			{
			}
		}
		
		public string targetImgPath
		{
			get
			{
				return Application.persistentDataPath + "/ViewsAndNotecards/imgs/" + this.fileID + ".png";
			}
		}
		
		public string thumbFilePath
		{
			get
			{
				return Application.persistentDataPath + "/ViewsAndNotecards/thumbs/" + this.thumbFileName;
			}
		}
		
		public string saveLocation
		{
			get
			{
				return Application.persistentDataPath + "/ViewsAndNotecards/" + this.fileID + ".notecard";
			}
		}
		
		public override IEnumerator Execute(Action onComplete)
		{
			RateRegisterDialogBox.IncrementRateCounter();

			byte[] fileData;
			// FileMode.Open throws if the image file is missing. The whole file is read into
			// memory.
			FileStream fileStream = new FileStream(this.targetImgPath, FileMode.Open);
			using (BinaryReader binaryReader = new BinaryReader(fileStream)) {
				fileData = binaryReader.ReadBytes((int)fileStream.Length);
			}

			// LoadImage resizes the texture to the PNG's own dimensions, so fileWidth and
			// fileHeight only set its starting size.
			Texture2D texture = new Texture2D(this.fileWidth, this.fileHeight, 
										     TextureFormat.RGB24, false);
			texture.LoadImage(fileData);
			texture.Apply();
			NotecardViewer.instance.InitWithContent(this.baseName, texture);
			// Waits one frame before calling onComplete.
			yield return null;

			if (onComplete != null)
			{
				onComplete();
			}
			yield break;
		}
		
		public override IEnumerator LoadThumbnailSprite(Action<Sprite> loadComplete)
		{
			return this.LoadThumbnailTex(delegate(Texture2D tex)
			{
				if (loadComplete != null)
				{
					// Centre pivot at 100 pixels per unit, matching the synchronous overload.
					loadComplete(Sprite.Create(tex, new Rect(0f, 0f, (float)tex.width, (float)tex.height), new Vector2(0.5f, 0.5f), 100f));
				}
			});
		}
		
		public override IEnumerator LoadThumbnailTex(Action<Texture2D> loadComplete)
		{
			// Loading is synchronous. The coroutine only delays the callback by one frame.
			this.LoadThumbnailTex();
			yield return null;
			if (loadComplete != null)
			{
				loadComplete(this.thumb);
			}
			yield break;
		}
		
		public override Sprite LoadThumbnailSprite()
		{
			Texture2D tex = this.LoadThumbnailTex();
			return Sprite.Create(tex, new Rect(0f, 0f, (float)tex.width, (float)tex.height), new Vector2(0.5f, 0.5f), 100f);
		}
		
		public override Texture2D LoadThumbnailTex()
		{
			if (this.thumb == null)
			{
				byte[] fileData;
				FileStream fileStream = new FileStream(this.thumbFilePath, FileMode.Open);
				using (BinaryReader binaryReader = new BinaryReader(fileStream)) {
					fileData = binaryReader.ReadBytes((int)fileStream.Length);
				}

				// Zero size is fine because LoadImage replaces it.
				Texture2D loadThumb = new Texture2D(0, 0, TextureFormat.RGB24, false);
				loadThumb.LoadImage(fileData);
				loadThumb.Apply();
				this.thumb = loadThumb;
			}
			return this.thumb;
		}
		
		public override void BackButtonFunctionality()
		{
			NotecardViewer.instance.OnReturnHome();
			UIAnimator.instance.AnimateTransition("notecardViewer", "home");
		}
		
		public Notecard Init(Chapter targetChptr = null)
		{
			if (this.unknownAsset)
			{
				// Example: if the target system has index 2, nextSystem is 3 and index becomes
				// that system's section position minus 1. If the target is the last system, index
				// becomes the topic count.
				int nextSystem = DataLoader.instance.GetSystemIndexByID(this.target) + 1;
				if (nextSystem == DataLoader.instance.systemCount)
				{
					this.index = DataLoader.instance.GetTopics(DataLoader.Orderings.Course).Count;
				}
				else
				{
					int sectionIndex = DataLoader.instance.GetSectionMap(nextSystem);
					this.index = DataLoader.instance.GetSection(DataLoader.Orderings.Course, sectionIndex) - 1;
				}
			}
			else
			{
				if (targetChptr == null)
				{
					// When no chapter is passed in, it is looked up by target in course order.
					targetChptr = DataLoader.instance.GetAssetByID<Chapter>(DataLoader.Orderings.Course, this.target);
				}
				this.numberID = targetChptr.numberID;
				this.index = targetChptr.index;
			}
			return this;
		}
		
		public void Unload()
		{
			this.thumb = null;
		}
		
		public void Save()
		{
			// Overwrites any existing file with UTF-8 XML.
			using (StreamWriter streamWriter = new StreamWriter(this.saveLocation, false, Encoding.GetEncoding("UTF-8")))
			{
				XmlSerializer xmlSerializer = new XmlSerializer(typeof(Notecard));
				xmlSerializer.Serialize(streamWriter, this);
			}
		}
		
		public void Delete()
		{
			if (File.Exists(this.saveLocation))
			{
				File.Delete(this.saveLocation);
			}
			if (File.Exists(this.thumbFilePath))
			{
				File.Delete(this.thumbFilePath);
			}
			if (File.Exists(this.targetImgPath))
			{
				File.Delete(this.targetImgPath);
			}
			// The favorites entry is removed even when none of the files existed.
			FavoritesManager.instance.RemoveFromEntryList(this);
		}
	}
}
