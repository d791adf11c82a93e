/*
 * Loads the body anatomy scene, plus at most one extra scene and one extra prefab model, and
 * indexes every object under them for the rest of the app. LoadAnatomy runs first: it reads
 * scene_data and model_data once, builds the duplicate pairs and the base exception groups, then
 * walks the hierarchy through BuildChildren. That walk registers each named object in
 * activeStructures, sets its layer, and gives leaf renderers their own colour and materials. Extra
 * content is indexed after the shared stores are split, and those stores are cleared when it is
 * removed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using System;

public class SystemLoader : MonoBehaviourSingleton<SystemLoader> {
	public bool loadedFirstScene { get; private set; }
	
	public Transform circulatorySystem { get; private set; }
	public Transform veinsA { get; private set; }
	public Transform veinsB { get; private set; }
	public Transform arteriesA { get; private set; }
	public Transform arteriesB { get; private set; }
	
	[SerializeField]
	private Transform m_AnatomyContainer;
	public Transform anatomyContainer {
		get {
			return m_AnatomyContainer;
		}
	}
	
	[SerializeField]
	private ColorManager m_ColorManager;
	public ColorManager colorManager {
		get {
			return m_ColorManager;
		}
	}
	
	/// <summary>
	/// Keyed by the text after "~" in an object's name. ActiveStructuresR casts with "as", so it
	/// gives null for an entry without a renderer and throws for an absent key.
	/// </summary>
	public ReplacementDict<string, BodyStructure> activeStructures { get; private set; }
	public BodyStructureWithRenderer ActiveStructuresR(string key) {
		return activeStructures[key] as BodyStructureWithRenderer;
	}
	
	/// <summary>
	/// Maps each paired object's ID to the other object of its pair, filled from "d" elements.
	/// </summary>
	private Dictionary<string, GameObject> duplicateObjects;
	
	private ExceptionCollection exceptionObjects;
	public string currExtraScene { get; private set; }
	
	private string currExtraModelName { get; set; }
	private GameObject currExtraModel { get; set; }
	
	private class ExceptionsObject {
		public List<string> exceptions;
		public List<List<string>> exceptionLists;
		
		public ExceptionsObject() {
			exceptions = new List<string>();
			exceptionLists = new List<List<string>>();
		}
	}
	private class SceneObject : ExceptionsObject {
		public string objName;
		
		public SceneObject() : base() {}
	}
	private class ExternalModelObject : ExceptionsObject {
		public Vector3 scale;
		
		public ExternalModelObject(Vector3 s) : base() {
			scale = s;
		}
	}
	
	private Dictionary<string, SceneObject> extraSceneData;
	private Dictionary<string, ExternalModelObject> extraModelData;
	
	public bool isLoadComplete { get; private set; }
	
	private ReplacementList<Renderer> allRenderers;
	
	YieldInstruction sceneLoader;
	
	protected override void Awake() {
		base.Awake();
		
		ReadLatin("latin_terms");
		
		currExtraScene = string.Empty;
		
		exceptionObjects = new ExceptionCollection();
		duplicateObjects = new Dictionary<string, GameObject>();
		activeStructures = new ReplacementDict<string, BodyStructure>();
		allRenderers = new ReplacementList<Renderer>();
		
		extraSceneData = new Dictionary<string, SceneObject>();
		extraModelData = new Dictionary<string, ExternalModelObject>();
		
		if(m_ColorManager == null)
			m_ColorManager = new ColorManager();
		colorManager.Init();
	}
	
	public IEnumerator LoadAnatomy() {
		// The GUI is locked until indexing ends, and isLoadComplete stays false for the same span.
		GUIMisc.interactable = false;
		isLoadComplete = false;
		Debug.Log("Loading anatomy...");
		// Devices that are not retina load the "_no_tangents" variant of the scene.
		sceneLoader = Application.LoadLevelAdditiveAsync("full_body" + (ScaleFactor.retina ? string.Empty : "_no_tangents"));
		yield return sceneLoader;
		Debug.Log("Done");
		// The empty id makes this the parsing pass, and it also applies the base anatomy's
		// exceptions.
		LoadExceptionsAndDuplicates(string.Empty);
		
		// These transforms stay null when the loaded scene lacks the objects.
		if(GameObject.Find("Veins#dummy~000365") != null) {
			veinsA = GameObject.Find("Veins#dummy~000365").transform;
			veinsB = GameObject.Find("Veins#dummyVeins#~000715").transform;
			arteriesA = GameObject.Find("Arteries#dummyArteries#~000021").transform;
			arteriesB = GameObject.Find("Arteries#dummyArteries#~000708").transform;
		}
		
		if(GameObject.Find("Circulatory (Cardiovascular) System#dummy~000001") != null) {
			circulatorySystem = GameObject.Find("Circulatory (Cardiovascular) System#dummy~000001").transform;
		}
		
		// The "component" root is moved under anatomyContainer before indexing, so BuildChildren
		// and the renderer scan reach it. Later extra objects are parented under "component" too.
		GameObject.Find("component").transform.SetParent(anatomyContainer);
		AddToGamObjHash(anatomyContainer);
		foreach(Transform bone in anatomyContainer)
			BuildChildren(bone);
		allRenderers.AddRange(anatomyContainer.GetComponentsInChildren<Renderer>());
		Main_VB.instance.SetLights(false);
		
		isLoadComplete = true;
		GUIMisc.interactable = true;
	}
	
	/// <summary>
	/// For the empty id this parses both XML files, filling extraSceneData, extraModelData and
	/// duplicateObjects. For any id it copies that scene's exception groups and lists into
	/// exceptionObjects. currScene and eList are shared by both parses: "el" values gather in eList
	/// until the second callback meets "l", which attaches the list to the current scene or model
	/// and starts a new one.
	/// </summary>
	private void LoadExceptionsAndDuplicates(string scene) {
		if(scene == string.Empty) {
			string currScene = null;
			
			Dictionary<string, string> dups = new Dictionary<string, string>();
			List<string> eList = new List<string>();
			
			UtilityFunctions.LoadXmlElementOnly("scene_data",
				delegate(XmlTextReader reader) {
					switch(reader.Name) {
						case "scene":
							currScene = reader.GetAttribute("id");
							// Dictionary.Add throws if a scene id repeats.
							extraSceneData.Add(currScene, new SceneObject());
							if(currScene != string.Empty)
								extraSceneData[currScene].objName = reader.GetAttribute("obj");
							break;
						case "e": //exception
							if(reader.Read())
								extraSceneData[currScene].exceptions.Add(reader.Value);
							break;
						case "el":
							if(reader.Read())
								eList.Add(reader.Value);
							break;
						case "d": //duplicate
							string val = null;
							// The first "d" with a given id stores its text, and the second
							// completes the pair in both directions. For example, texts A then B
							// give [GetID(A)] = Find(B) and [GetID(B)] = Find(A).
							if(dups.TryGetValue(reader.GetAttribute("id"), out val) && reader.Read()) {
								duplicateObjects.Add(UtilityFunctions.GetID(val), GameObject.Find(reader.Value));
								duplicateObjects.Add(UtilityFunctions.GetID(reader.Value), GameObject.Find(val));
							} else {
								val = reader.GetAttribute("id");
								
								if(reader.Read()) {
									dups.Add(val, reader.Value);
								}
							}
							break;
						default:
							break;
					}
				},
				delegate(XmlTextReader reader) {
					if(reader.Name == "l") {
						extraSceneData[currScene].exceptionLists.Add(eList);
						eList = new List<string>();
					}
				});
			
			UtilityFunctions.LoadXmlElementOnly("model_data",
				delegate(XmlTextReader reader) {
					switch(reader.Name) {
						case "model":
							currScene = reader.GetAttribute("id");
							
							Vector3 v = Vector3.one;
							// A missing scale attribute leaves that axis at 1; the values carry dot
							// decimals whatever the device's culture.
							if(reader.GetAttribute("xScale") != null)
								v.x = Convert.ToSingle(reader.GetAttribute("xScale"), CultureInfo.InvariantCulture);
							if(reader.GetAttribute("yScale") != null)
								v.y = Convert.ToSingle(reader.GetAttribute("yScale"), CultureInfo.InvariantCulture);
							if(reader.GetAttribute("zScale") != null)
								v.z = Convert.ToSingle(reader.GetAttribute("zScale"), CultureInfo.InvariantCulture);
							extraModelData.Add(currScene, new ExternalModelObject(v));
							break;
						case "e": //exception
							if(reader.Read())
								extraModelData[currScene].exceptions.Add(reader.Value);
							break;
						case "el":
							if(reader.Read())
								eList.Add(reader.Value);
							break;
						default:
							break;
					}
				},
				delegate(XmlTextReader reader) {
					if(reader.Name == "l") {
						extraModelData[currScene].exceptionLists.Add(eList);
						eList = new List<string>();
					}
				});
		}
		
		// The scene must have an entry in extraSceneData, or the lookup throws.
		foreach(string s in extraSceneData[scene].exceptions)
			exceptionObjects.AddGroup(s);
		foreach(List<string> list in extraSceneData[scene].exceptionLists)
			exceptionObjects.AddList(list);
		
		if(scene == string.Empty) {
			// The base entry is dropped once applied, so the empty-id pass can run only once.
			extraSceneData.Remove(string.Empty);
			GC.Collect();
		}
	}
	
	private void DestroyExtraScenes() {
		if(currExtraScene != string.Empty) {
			ClearDataStructures();
			
			// The extra scene is removed by destroying its root object, found by the objName read
			// from scene_data.
			Destroy(GameObject.Find(extraSceneData[currExtraScene].objName));
			Resources.UnloadUnusedAssets();
			
			currExtraScene = string.Empty;
		}
	}
	
	private void DestroyExtraModels() {
		if(currExtraModel != null) {
			ClearDataStructures();
			
			Destroy(currExtraModel);
			currExtraModel = null;
			Resources.UnloadUnusedAssets();
			
			currExtraModelName = string.Empty;
		}
	}
	
	private void ClearDataStructures() {
		allRenderers.Clear();
		activeStructures.Clear();
		exceptionObjects.Clear();
		colorManager.Clear();
	}
	
	public void Unload() {
		DestroyExtraScenes();
		DestroyExtraModels();
		Main_VB.instance.SetCullingMask(0, -1, true);
		Main_VB.instance.SetLights(false);
	}
	
	public Coroutine StartLoadExtraScene(string scene, Action onComplete = null) {
		return StartCoroutine(LoadExtraScene(scene, onComplete));
	}
	
	public Coroutine StartLoadExtraModel(string model, Action onComplete = null) {
		return StartCoroutine(LoadExtraModel(model, onComplete));
	}
	
	/// <summary>
	/// Returns false and leaves the stores untouched when the object is null. Otherwise it splits
	/// all four stores before adding entries, so the extra object's data sits apart from the
	/// anatomy's until ClearDataStructures.
	/// </summary>
	private bool SetUpExtraObject(GameObject currExtraObj) {
		if(currExtraObj != null) {
		    currExtraObj.transform.parent = GameObject.Find("component").transform;
			
			allRenderers.Split();
			activeStructures.Split();
			exceptionObjects.Split();
			colorManager.Split();
			
			AddToGamObjHash(currExtraObj.transform);
			foreach(Transform t in currExtraObj.transform)
				BuildChildren(t);
			allRenderers.AddRange(currExtraObj.GetComponentsInChildren<Renderer>());
			
			Main_VB.instance.SetLights(true);
			
			return true;
		} else {
			return false;
		}
	}
	
	private IEnumerator LoadExtraScene(string scene, Action onComplete) {
		// Asking for the scene already loaded skips reloading but still completes and calls
		// onComplete. Asking for an empty scene only unloads the current one.
		if(currExtraScene != scene) {
			DestroyExtraScenes();
			
			currExtraScene = scene;
			if(currExtraScene != string.Empty) {
				isLoadComplete = false;
				Application.backgroundLoadingPriority = ThreadPriority.High;
				
				sceneLoader = Application.LoadLevelAdditiveAsync(scene + (ScaleFactor.retina ? string.Empty : "_no_tangents"));
				yield return sceneLoader;
				
				// Exceptions are added only when the scene's root object is found.
				if(SetUpExtraObject(GameObject.Find(extraSceneData[scene].objName))) {
					LoadExceptionsAndDuplicates(scene);
				}
			}
		}
		
		isLoadComplete = true;
		if(onComplete != null)
			onComplete();
	}
	
	private IEnumerator LoadExtraModel(string model, Action onComplete) {
		// The model needs an entry in model_data, since the scale lookup below throws otherwise.
		if(currExtraModelName != model) {
			DestroyExtraModels();
			
			currExtraModelName = model;
			isLoadComplete = false;
			DontDestroyOnLoad(GameObject.Find("Occlusion Area"));
			
			Application.backgroundLoadingPriority = ThreadPriority.High;
			ResourceRequest modelLoader = Resources.LoadAsync("models/" + model);
			yield return modelLoader;
			
			currExtraModel = Instantiate(modelLoader.asset) as GameObject;
			if(SetUpExtraObject(currExtraModel)) {
				// The scale comes from model_data, with a missing axis at 1.
				currExtraModel.transform.localScale = extraModelData[model].scale;
				currExtraModel.transform.localRotation = Quaternion.identity;
				StaticBatchingUtility.Combine(currExtraModel);
				
				foreach(string s in extraModelData[model].exceptions)
					exceptionObjects.AddGroup(s);
				foreach(List<string> list in extraModelData[model].exceptionLists)
					exceptionObjects.AddList(list);
			}
		}
		
		isLoadComplete = true;
		if(onComplete != null)
			onComplete();
	}
	
    /// <summary>
    /// Resolves the definition resource in order: the ID as given, then the ID with "@" removed,
    /// then the default ID. A found file whose trimmed text does not end in "&gt;" holds another
    /// ID, resolved in objID's folder. For example, "a/b" containing "c" loads "definitions/a/c".
    /// The default file is never redirected.
    /// </summary>
    public static string ReadDefinition(string objID) {
        string retVal = null;
		
		string prefix = string.Empty;
		if(objID.Contains("/")) {
			prefix = objID.Substring(0, objID.LastIndexOf("/") + 1);
		}
		
		UtilityFunctions.LoadXml(delegate() {
			TextAsset file = Resources.Load<TextAsset>("definitions/" + objID);
			if(file == null && objID.Contains("@")) {
				file = Resources.Load<TextAsset>("definitions/" + objID.Replace("@", string.Empty));
			}
			if(file == null) {
				file = Resources.Load<TextAsset>("definitions/" + defaultDefinitionID);
			} else if(!file.text.Trim().EndsWith(">")) {
				file = Resources.Load<TextAsset>("definitions/" + prefix + file.text.Trim());
			}
			return file;
		},
		delegate(XmlTextReader textReader) {
			// Stops at the first element named after the current language and takes the value of
			// the node that follows it.
			while(textReader.Read()) {
				switch(textReader.NodeType) {
					case XmlNodeType.Element:
						if(textReader.Name == Localizer.currentLanguage) {
							if(textReader.Read()) {
								retVal = textReader.Value;
							}
						}
						break;
					default:
						break;
				}
				if(retVal != null) {
					break;
				}
			}
		});
		
		// No element for the current language gives an empty definition.
		retVal = (retVal ?? string.Empty).Replace("[br]", "\n");
		retVal = retVal.Replace("[Br]", "\n");
		
		return retVal;
    }
	private static string defaultDefinitionID { get { return "001796"; } }
	
	public Dictionary<string, string> latinHash { get; private set; }
	/// <summary>
	/// Maps each "|"-separated name in an element's objs attribute to that element's term. Elements
	/// without objs are skipped, and a name that appears again takes the later term.
	/// </summary>
	private void ReadLatin(string fileName) {
		latinHash = new Dictionary<string, string>();
		
		string objs = string.Empty;
		string term = string.Empty;
		
		UtilityFunctions.LoadXmlElementOnly(fileName,
			delegate(XmlTextReader textReader) {
				term = textReader.GetAttribute("term");
				
				objs = textReader.GetAttribute("objs");
				if(objs != null) {
					string[] objArr = objs.Split('|');
					for(int i = 0; i < objArr.Length; ++i) {
						latinHash[objArr[i]] = term;
					}
				}
			},
			null);
    }
	
	//iterates over the exception list and runs the arguement on all transforms in the same list as the provided transform
    public void RunOnMatchingExceptions(GameObject target, Action<GameObject> action) {
		// An object found in several lists makes the action run once per list, so the same object
		// can be visited more than once.
		foreach(List<GameObject> ll in exceptionObjects) {
			if(ll.Contains(target)) {
				foreach(GameObject go in ll) {
					action(go);
				}
			}
		}
    }
	
	// ---- dynamic on-field functions ---- //
	public void RunOnAllRenderers(Action<Renderer> action) {
		allRenderers.ForAll(action);
	}
    public void RunOnActiveRenderers(Action<Renderer> action) {
		foreach(Renderer r in allRenderers) {
            action(r);
		}
    }
	
	public GameObject GetDuplicate(string id) {
		// Throws KeyNotFoundException for an unknown ID; TryGetDuplicate is the form that does not
		// throw.
		return duplicateObjects[id];
	}
	public bool TryGetDuplicate(string id, out GameObject obj) {
		return duplicateObjects.TryGetValue(id, out obj);
	}
	
    public void RunOnDuplicates(Action<string, GameObject> action) {
		foreach(KeyValuePair<string, GameObject> ll in duplicateObjects) {
            action(ll.Key, ll.Value);
		}
    }
	
	private void AddToGamObjHash(Transform objectTransform) {
		// Root transforms and direct children of "Body" are neither registered nor given a layer.
		if(objectTransform.parent != null && objectTransform.parent.name != "Body") {
			string objectName = objectTransform.gameObject.name;
			int boneNoStart = objectName.IndexOf("~");
			if(boneNoStart != -1) {
				// The key is everything after the first "~". For example, "x@y~123" gives "123",
				// which then becomes "@123".
				string key = objectName.Substring(boneNoStart + 1, objectName.Length - (boneNoStart+1));
				
				if(objectName.Contains("@") && !key.Contains("@")) key = "@" + key;
				
				// Objects with a renderer get the renderer-aware structure that
				// InitIndividualColor later fills.
				if(objectTransform.gameObject.GetComponent<Renderer>() == null) {
					activeStructures.Add(key, new BodyStructure(objectTransform.gameObject));
				} else {
					activeStructures.Add(key, new BodyStructureWithRenderer(objectTransform.gameObject));
				}
			}
			
			//decide which layer we are in
			objectTransform.gameObject.layer = GetLayerForObj(objectName);
		}
	}
	
	public static int GetLayerForObj(string objName) {
		objName = objName.ToLower();
		// "#female" is tested first, so a name carrying both marks goes to FemaleLayer.
		if(objName.IndexOf("#female") != -1 || objName.IndexOf("#veinfemale") != -1) {
			return LayerMask.NameToLayer("FemaleLayer");
		} else if(objName.IndexOf("#male") != -1 || objName.IndexOf("#veinmale") != -1) {
			return LayerMask.NameToLayer("MaleLayer");
		} else {
			return LayerMask.NameToLayer("Default");
		}
	}
	
	private void BuildG(Transform buildNow) {
		AddToGamObjHash(buildNow);
	}
	
	private void BuildM(Transform buildNow) {
		AddToGamObjHash(buildNow);
		
		buildNow.gameObject.tag = "xmlObject";
		InitIndividualColor(buildNow.gameObject);
	}
	
	/// <summary>
	/// Inner nodes are only registered. Leaves are also tagged and coloured, so only leaves get
	/// individual colours.
	/// </summary>
	private void BuildChildren(Transform node)  {
		if(node.childCount > 0) {
			BuildG(node);
			foreach(Transform t in node)
				BuildChildren(t);
		} else {
			BuildM(node);
		}
	}
	
	/// <summary>
	/// Draws a colour from colorManager even when the object has no renderer. The structure lookups
	/// expect UtilityFunctions.GetID(obj) to match the key AddToGamObjHash just registered.
	/// </summary>
	private void InitIndividualColor(GameObject obj) {
		Color color = colorManager.GetColor();
		
		Material trans = null;
		if(obj.GetComponent<Renderer>() != null) {
			Vector3 k;
			// The shared material's old _SecretColor is passed to GetKeyAndAdd, and it is replaced
			// with the new colour only when that call returns true.
			if(colorManager.GetKeyAndAdd(obj, obj.GetComponent<Renderer>().sharedMaterials[0].GetColor("_SecretColor"), out k)) {
				obj.GetComponent<Renderer>().sharedMaterials[0].SetColor("_SecretColor", color);
			}
			
			Material baseMaterial = obj.GetComponent<Renderer>().sharedMaterials[0];
			
			// Reading materials gives this renderer its own instance. The instance carries the
			// reveal shader and is kept as secretColor.
			obj.GetComponent<Renderer>().materials[0].shader = colorManager.revealSecretShader;
			obj.GetComponent<Renderer>().materials[0].SetColor("_SecretColor", color);
			
			ActiveStructuresR(UtilityFunctions.GetID(obj)).secretColor = obj.GetComponent<Renderer>().materials[0];
			
			// A transparent copy is built only for base shaders whose name lacks "lpha". Otherwise
			// transparent stays null.
			if(baseMaterial.shader.name.IndexOf("lpha") == -1) {
				int transQueue = 0;
				trans = new Material(baseMaterial);
				if(trans.HasProperty("_TransQueue")) {
					transQueue = trans.GetInt("_TransQueue");
				}
				
				trans.shader = colorManager.transSecretShader;
				// Colour channel index 3 is adjusted by transLevel. The material's _TransQueue,
				// when present and nonzero, becomes its render queue.
				trans.color = UtilityFunctions.ModifySingleColor(trans.color, 3, colorManager.transLevel);
				if(transQueue != 0) {
					trans.renderQueue = transQueue;
				}
			}
			
			ActiveStructuresR(UtilityFunctions.GetID(obj)).transparent = trans;
			ActiveStructuresR(UtilityFunctions.GetID(obj)).baseMaterial = baseMaterial;
			
			// The renderer draws the original shared material again, while the instance and the
			// transparent copy wait on the structure.
			obj.GetComponent<Renderer>().sharedMaterial = baseMaterial;
			// This replaces the "xmlObject" tag set in BuildM for leaves that have a renderer.
			obj.tag = "secretObject";
		}
	}
}
