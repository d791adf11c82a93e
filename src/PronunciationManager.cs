using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;
using UnityEngine.Events;

// class to play back voiceover pronunciations of the objects in resources/voiceovers, mapped to the object tag
[System.Serializable]
public class PronunciationManager : MonoBehaviourSingleton<PronunciationManager>
{
    //manage a collection of audioclips that can be dynamically loaded using the object id

    // dictionary accessed by object ID
    private Dictionary<string, string> clipLinks;

    private const string resourcePath = "voiceovers/";
    private const string linkXMLPath = "VOLinks";


    private string currentVOName;
    private AudioClip currentVO;

    private AudioSource soundSource;
    private bool wasPlaying;

    public UnityEvent soundHasFinished;

    void Start()
    {
        clipLinks = new Dictionary<string, string>();
        ReadLinks(linkXMLPath);
        soundSource = GameObject.Find("Main Camera").GetComponent("AudioSource") as AudioSource;
    }

    void Update()
    {
        // Raises soundHasFinished once, on the first frame after playback stops; wasPlaying holds
        // the previous frame's state, so a clip that never started does not fire it.
        if (wasPlaying && !soundSource.isPlaying && soundHasFinished != null)
        {
            soundHasFinished.Invoke();
        }

        wasPlaying = soundSource.isPlaying;
    }

    // entry point from the UI: strip the object ID to its sound ID, then load and play its clip
    public void PlaySound(string objectID)
    {
        // The lookup uses the stripped ID, so the same "@" and view-suffix rules apply here as in
        // DoesSoundExistForID.
        objectID = GetSoundID(objectID);
        if (clipLinks.ContainsKey(objectID))
        {
            AnalyticsWrapper.SendEvent("3D views", "Sound button");
            string loadName = clipLinks[objectID];

            Debug.Log("Playing clip: " + loadName + " for " + objectID);

            // Reloads only when the mapped file name changes; repeated presses on the same object
            // replay the cached clip.
            if (currentVO == null || currentVOName != loadName)
            {
                Debug.Log("Loading clip...");
                currentVOName = loadName;
                Debug.Log("subtitle path: " + resourcePath + loadName);
                currentVO = Resources.Load<AudioClip>(resourcePath + loadName);
            }
            PlaySoundInternal();
        }
    }

    private void PlaySoundInternal()
    {
        if (soundSource != null && currentVO != null)
        {
            Debug.Log("Playing clip...");
            //playback the loaded audio clip
            soundSource.clip = currentVO;
            soundSource.Play();
        }
    }


    public bool DoesSoundExistForObject(string objectName)
    {
        string dummy;
        return DoesSoundExistForObject(objectName, out dummy);
    }

    private bool DoesSoundExistForObject(string objectName, out string id_number)
    {
        //return true if there's a link for this object in the xml
        bool retVal = false;
        int splitLoc = objectName.IndexOf("~");
        id_number = null;
        if (splitLoc != -1)
        {
            // Everything after the first '~' is the ID, e.g. "mesh~2012" gives "2012", stripped as
            // in PlaySound; names without '~' report no sound.
            id_number = GetSoundID(objectName.Substring(splitLoc + 1, objectName.Length - (splitLoc + 1)));
            retVal = DoesSoundExistForID(id_number);

        }
        return retVal;
    }

    private string GetSoundID(string id_number)
    {
        // A leading "@" removes every "@" in the string; otherwise the text from the first "@"
        // onward is dropped, e.g. "newmesh.stl@guid coronal" becomes "newmesh.stl".
        if (id_number.StartsWith("@"))
        {
            id_number = id_number.Replace("@", string.Empty);
        }
        else if (id_number.Contains("@"))
        {
            id_number = id_number.Substring(0, id_number.IndexOf("@"));
        }


        // newmesh.stl@0f4a8676-1e98-4246-85f8-a114155ad3bb coronal~2012
        if (id_number.IndexOf("coronal") > 0)
            id_number = id_number.Substring(0, id_number.IndexOf("coronal") - 1);

        // newmesh.stl@0f4a8676-1e98-4246-85f8-a114155ad3bb sagittal~2012
        if (id_number.IndexOf("sagittal") > 0)
            id_number = id_number.Substring(0, id_number.IndexOf("sagittal") - 1);

        return id_number;
    }

    public bool DoesSoundExistForID(string id_number)
    {
        id_number = GetSoundID(id_number);

        return clipLinks.ContainsKey(id_number);
    }

    public bool DoesSoundFileExistForObject(string objectName)
    {
        string id_number;
        bool retVal = DoesSoundExistForObject(objectName, out id_number);

        // This tries to load the clip to see if it's available.
        if (retVal == true)
        {
            string loadName = clipLinks[id_number];
            // Loading replaces the cached clip, so its name is kept with it.
            currentVOName = loadName;
            currentVO = Resources.Load<AudioClip>(resourcePath + loadName);
            if(currentVO == null)
            {
                retVal = false;
            }
        }


        return retVal;
    }

    void ReadLinks(string fileName)
    {
        string objectID = string.Empty, clipFileName = string.Empty;

        UtilityFunctions.LoadXmlElementOnly(fileName,
           (XmlTextReader textReader) =>
           {
               // name of model to apply
               objectID = textReader.GetAttribute("id");
               clipFileName = textReader.GetAttribute("file");

               // The first entry for an ID wins; later duplicates and entries without an id are
               // ignored.
               if (objectID != null && !clipLinks.ContainsKey(objectID))
               {
                   clipLinks.Add(objectID, clipFileName);
               }
        });
    }
}
