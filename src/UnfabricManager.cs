using UnityEngine;

using System.Collections.Generic;
using System.Collections;

/// <summary>
/// Manages the playing process of all audio events, and supports a simple
/// API for playing events around the scene. 
/// </summary>
public class UnfabricManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake; a later manager replaces an earlier one, so the static API always talks to the
    /// most recently awoken instance.
    /// </summary>
    private static UnfabricManager instance;

    //
    // Public settigns
    //

    /// <summary>
    /// Prints warnings in the console about use of nonexisting events. Otherwise silent.
    /// </summary>
    public bool logWarnings = false;

    /// <summary>
    /// The maximum number of audio players available at any time. If audio items are being
    /// cut off or fail to play that means that the pool size is too low.
    /// </summary>
   public int audioPoolSize = 30;

    //
    // Private variables
    //
   private List<UnfabricEvent> eventList = new List<UnfabricEvent>();
   /// <summary>
   /// Fixed-size pool built in Awake; each entry keeps its own AudioSource for the whole lifetime
   /// of the manager.
   /// </summary>
   private UnfabricPlayProcess[] playProcesses;



    /// <summary>
    /// Returns true if the Unfabric manager is available.
    /// </summary>
    public static bool ManagerInScene
    {
        get { return instance != null; }
    }

    /// <summary>
    /// Play an audiosource and return the play process. 
    /// The event must exist in the scene for the event to be played.
    /// </summary>
    /// <param name="audioName">The name of the audio event.</param>
    /// <param name="location">The gameobject the audio event follows.</param>
    /// <returns>An UnfabricPlayProcess with information about the state of the playing.</returns>
   public static UnfabricPlayProcess PlayEvent(string audioName, GameObject location = null)
    {
        if (instance == null)
        {
            Debug.LogError("No UnfabricManager in scene!");
        }
        else if (!string.IsNullOrEmpty(audioName))
        {
            // Matches on the GameObject name, so two events with the same name resolve to the
            // first one found by FindObjectsOfType.
            UnfabricEvent evt = instance.eventList.Find(x => x.gameObject.name == audioName);
            if (evt == null)
            {
                // Event not found
                if (instance.logWarnings)
                    Debug.LogWarning("No audio event '" + audioName + "' exists in this scene.");
            }
            else
            {
                // Event found!
                return instance.StartPlayProcess(evt, location);
            }
        }
        return null;
    }


    /// <summary>
    /// Play the audiosource loaded from the Resource folder and return the play process.
    /// </summary>
    /// <param name="audioName">The name of the audio event.</param>
    /// <param name="templateAudioSource">An audio source to take all the attributes from.</param>
    /// <returns>An UnfabricPlayProcess with information about the state of the playing.</returns>
   public static UnfabricPlayProcess PlayResource(string audioName, AudioSource templateAudioSource, GameObject location = null)
   {
       if (instance == null)
       {
           Debug.LogError("No UnfabricManager in scene!");
       }
       else if (!string.IsNullOrEmpty(audioName))
       {
           // A fresh event object per call; the template AudioSource supplies the volume and the
           // routing and mixing settings.
           UnfabricResourceEvent evt = new UnfabricResourceEvent();
           evt.source = templateAudioSource;
           evt.clip = Resources.Load<AudioClip>(audioName);
           evt.Initialize();
           // Initialize is a no-op for resource events, so a missing resource is only detected
           // here, after Resources.Load returns null.
           if (evt.clip != null)
           {
               // Event found!
               return instance.StartPlayProcess(evt, location);
           }
           else
           {
               Debug.LogError("UnfabricEvent failed to load resource: " + audioName);
           }
       }
       return null;
   }


    /// <summary>
    /// Returns true if an audio event is playing. An optional location can be set.
    /// If no Unfabric manager exists in the scene it will return false. 
    /// </summary>
    /// <returns>True if an audio event is currently playing.</returns>
   public static bool IsEventActive(string audioName, GameObject location = null)
   {
       if (instance == null)
       {
           Debug.LogError("No UnfabricManager in scene!");
       }
       else if (!string.IsNullOrEmpty(audioName))
       {
           for (int i = 0; i < instance.playProcesses.Length; i++)
           {
               if (instance.playProcesses[i].active &&
                    instance.playProcesses[i].eventType.EventName() == audioName)
               {
                   // A null location matches every process with this event name, whatever it
                   // follows.
                   if (location == instance.playProcesses[i].location || location == null)
                       return true;
               }
           }
       }
       return false;
   }


    /// <summary>
    /// Stop an active event. If no matching event exists nothing will hapen. 
    /// Only events with the same name and location will be stopped. 
    /// </summary>
    /// <param name="audioName">The name of the audio event.</param>
    /// <param name="location">The gameobject with the audio event. If null all 
    /// active events with a matching event name will be stopped.</param>
   public static void StopEvent(string audioName, GameObject location = null)
   {
       if (instance == null)
       {
           Debug.LogError("No UnfabricManager in scene!");
       }
       else if (!string.IsNullOrEmpty(audioName))
       {
           for (int i = 0; i < instance.playProcesses.Length; i++)
           {
               if (instance.playProcesses[i].active && 
                    instance.playProcesses[i].eventType.EventName() == audioName)
               {
                   if (location == instance.playProcesses[i].location || location == null)
                   {
                       // Fade times under 0.01s stop at once; otherwise the fade is restarted from
                       // the current multiplier (where the fade-in has got to) down to zero, and
                       // DoPlayAudio stops the process when the volume reaches zero.
                       if(instance.playProcesses[i].eventType.GetPlaySettings().fadeOutTime < 0.01f)
                       {
                           instance.StopPlayProcess(instance.playProcesses[i]);
                       }
                       else if(instance.playProcesses[i].volumeMltpFadeTo > 0.0f)
                       {
                           instance.playProcesses[i].volumeFadeFrom = Mathf.Lerp(instance.playProcesses[i].volumeFadeFrom, instance.playProcesses[i].volumeMltpFadeTo, (Time.time - instance.playProcesses[i].startFadeTime) / Mathf.Max(instance.playProcesses[i].eventType.GetPlaySettings().fadeInTime, 0.01f));
                           instance.playProcesses[i].startFadeTime = Time.time;
                           instance.playProcesses[i].volumeMltpFadeTo = 0.0f;
                       }
                   }
               }
           }
       }
   }


    /// <summary>
    /// Returns and Unfabric event. If no right event exists, null will be returned.
    /// </summary>
    /// <param name="eventName"></param>
    /// <returns>The UnfabricEvent with the supplied name.</returns>
   public static UnfabricEvent GetEvent(string eventName)
    {
        if (instance == null)
        {
            Debug.LogError("No UnfabricManager in scene!");
            return null;
        }

        // Compares the component's name, which is the GameObject name, so this matches the same
        // events as PlayEvent.
        return instance.eventList.Find(x => x.name == eventName);
    }


 



    //
    // Private functions
    //
    void Awake()
    {
        // Duplicates are only logged; the newer manager still takes over the static instance.
        if (instance != null)
        {
            Debug.LogError("More than one Unfabric manager in scene!");
            Debug.Log(this.gameObject);
        }
        instance = this;


        // Find all events in the scene, and setup the event
        eventList.AddRange(FindObjectsOfType<UnfabricEvent>());
        for (int i = 0; i < eventList.Count; i++)
        {
            eventList[i].Initialize();
        }


        // Setup playing pool
        playProcesses = new UnfabricPlayProcess[audioPoolSize];

        
        // All pooled players live under one child so they follow the manager and stay grouped in
        // the hierarchy.
        GameObject folder = new GameObject();
        folder.name = "AudioSource Pool";
        folder.transform.parent = transform;
        folder.transform.position = transform.position;
        for (int i = 0; i < audioPoolSize; i++)
        {

            GameObject go = new GameObject();
            go.transform.parent = folder.transform;
            go.name = "free";
            go.transform.position = this.transform.position;
            playProcesses[i] = new UnfabricPlayProcess();
            playProcesses[i].audioSource = go.AddComponent<AudioSource>();
            playProcesses[i].audioSource.playOnAwake = false;
            // Idle players stay inactive; StartPlayProcess activates one when it is claimed.
            go.SetActive(false);
        }
    }


   void Update()
   {
       for (int i = 0; i < playProcesses.Length; i++)
       {
           // Restarts the play loop for any active process whose coroutine is null, for example
           // one cleared by a stopped coroutine.
           if (playProcesses[i].active && playProcesses[i].coroutine == null)
           {
               // Start audio play process
               playProcesses[i].coroutine = StartCoroutine(DoPlayAudio(i));
           }
       }
   }



    /// <summary>
    /// Start a new audio play process and return it.
    /// 
    /// Returns null if no free audiosource is available.
    /// </summary>
    /// <param name="audioEvent"></param>
    /// <param name="location"></param>
    /// <returns></returns>
   private UnfabricPlayProcess StartPlayProcess(IUnfabricEvent audioEvent, GameObject location)
   {
       // Find an available audio process
       UnfabricPlayProcess process = null;
       // Picks the first inactive slot. When every slot is busy, null is returned and the sound is
       // dropped, not queued.
       int processIndex = 0;
       for (int i = 0; i < playProcesses.Length; i++)
       {
           if (!playProcesses[i].active)
           {
               processIndex = i;
               process = playProcesses[i];
               break;
           }
       }
       if (process == null)
       {
           // No process available
           return null;
       }


       UnfabricPlaySettings playSettings = audioEvent.GetPlaySettings();

       // Setup audio
       process.audioSource.gameObject.SetActive(true);
       process.audioSource.gameObject.name = audioEvent.EventName();
       // Fade-in runs from zero to a multiplier of one, starting now.
       process.startFadeTime = Time.time;
       process.volumeFadeFrom = 0.0f;
       process.volumeMltpFadeTo = 1.0f;
       AudioClip clip = audioEvent.GetAudioClip();
       // The slot has already been activated and renamed but not marked active, so it stays free
       // for reuse.
       if (clip == null)
       {
           return null;
       }

       // Preload audio clip
       if (!clip.preloadAudioData && clip.loadState == AudioDataLoadState.Unloaded)
       {
           clip.LoadAudioData();
       }


       process.audioSource.outputAudioMixerGroup = audioEvent.AudioSource.outputAudioMixerGroup;
       process.audioSource.mute = audioEvent.AudioSource.mute;
       process.audioSource.bypassEffects = audioEvent.AudioSource.bypassEffects;
       process.audioSource.bypassListenerEffects = audioEvent.AudioSource.bypassListenerEffects;
       process.audioSource.bypassReverbZones = audioEvent.AudioSource.bypassReverbZones;
       process.audioSource.loop = audioEvent.AudioSource.loop;
       process.audioSource.priority = audioEvent.AudioSource.priority;
       // Pitch variance is added to the template pitch. For example, 1.0 with variance (-0.1, 0.1)
       // gives a pitch between 0.9 and 1.1.
       process.audioSource.pitch = audioEvent.AudioSource.pitch + UnityEngine.Random.Range(playSettings.randomPitchVariance.x, playSettings.randomPitchVariance.y);
       process.audioSource.panStereo = audioEvent.AudioSource.panStereo;
       process.audioSource.spatialBlend = audioEvent.AudioSource.spatialBlend;
       process.audioSource.reverbZoneMix = audioEvent.AudioSource.reverbZoneMix;
       process.audioSource.dopplerLevel = audioEvent.AudioSource.dopplerLevel;
       process.audioSource.spread = audioEvent.AudioSource.spread;
       process.audioSource.rolloffMode = audioEvent.AudioSource.rolloffMode;
       process.audioSource.minDistance = audioEvent.AudioSource.minDistance;
       process.audioSource.maxDistance = audioEvent.AudioSource.maxDistance;
       process.audioSource.time = 0.0f;

       while (true)
       {
           // Hack to be able to start from a time != 0. This waits
           // until the clip is set before settimg the time!
           process.audioSource.clip = clip;
           if (process.audioSource.clip != null) break;
       }
       // Starts silent; DoPlayAudio raises the volume through the fade on its first frame.
       process.audioSource.volume = 0.0f;
       process.audioSource.Play();
       // The start time is set after Play, so a randomized start takes effect on the playing clip.
       if (playSettings.randomizeFileStart)
           process.audioSource.time = UnityEngine.Random.Range(0.0f, process.audioSource.clip.length);
       else
           process.audioSource.time = 0.0f;


       process.active = true;
       process.location = location;
       process.eventType = audioEvent;
       // DoPlayAudio uses the slot index, not the process object, so indices must stay stable for
       // the life of the pool.
       process.coroutine = StartCoroutine(DoPlayAudio(processIndex));

       return process;
   }

   private void StopPlayProcess(UnfabricPlayProcess process)
   {
       // Resets the shared pooled source so the next event starts from a clean state.
       process.audioSource.volume = 0;
       process.audioSource.playOnAwake = false;
       process.audioSource.Stop();
       AudioClip clip = process.audioSource.clip;
       process.audioSource.clip = null;
       process.audioSource.transform.position = this.transform.position;
       process.audioSource.gameObject.SetActive(false);
       process.audioSource.gameObject.name = "free";
       // Stopping the coroutine must come after the clip is cleared; when called from inside
       // DoPlayAudio this ends the current run.
       if (process.coroutine != null) StopCoroutine(process.coroutine);
       process.coroutine = null;
       process.location = null;
       process.active = false;

       // Only resource clips are unloaded, since scene events keep their clips for reuse, and only
       // once no other process still plays the same clip.
       if (process.eventType.GetType() == typeof(UnfabricResourceEvent) && !System.Array.Exists(playProcesses, p => p.active && p.audioSource.clip == clip))
       {
           clip.UnloadAudioData();
       }
   }

   IEnumerator DoPlayAudio(int pIndex)
   {
       if (playProcesses[pIndex].audioSource.clip.loadState == AudioDataLoadState.Unloaded)
       {
           playProcesses[pIndex].audioSource.clip.LoadAudioData();
       }
       // Polls each frame until Unity finishes the asynchronous load.
       while (playProcesses[pIndex].audioSource.clip.loadState == AudioDataLoadState.Loading)
       {
           yield return new WaitForEndOfFrame();
       }

       if (playProcesses[pIndex].audioSource.clip.loadState == AudioDataLoadState.Failed)
       {
           StopPlayProcess(playProcesses[pIndex]);
           yield break;
       }

       float playStartTime = Time.time;
       float playStartOffset = playProcesses[pIndex].audioSource.time;
       // Real playback length scales with pitch. For example, a 4s clip at pitch 2 lasts 2s.
       float audioDuration = (playProcesses[pIndex].audioSource.clip.length / playProcesses[pIndex].audioSource.pitch);
       // Subtracts the start offset, scaled by pitch as well, so a randomized start ends the event sooner.
       float endTime = playStartTime + (audioDuration - playStartOffset / playProcesses[pIndex].audioSource.pitch);

       bool audioEnabled = true;


       UnfabricPlaySettings playSettings = playProcesses[pIndex].eventType.GetPlaySettings();
       // Volume variance is rolled once per play and added to the event's maximum volume.
       float maxVolume = playProcesses[pIndex].eventType.GetMaxVolume() + UnityEngine.Random.Range(playSettings.randomVolumeVariance.x, playSettings.randomVolumeVariance.y);
       while (true)
       {
           // Update positions
           if (playProcesses[pIndex].location != null)
           {
               playProcesses[pIndex].audioSource.transform.position = playProcesses[pIndex].location.transform.position;
           }


           // Calculate fading
           float distFactor = (Camera.main.transform.position - playProcesses[pIndex].audioSource.transform.position).magnitude / Mathf.Max(playProcesses[pIndex].audioSource.maxDistance, 0.01f);
           // The fade direction picks the duration: rising uses fadeInTime, falling uses
           // fadeOutTime; the 0.01 floor avoids dividing by zero.
           float fadeLerp = (Time.time - playProcesses[pIndex].startFadeTime) / Mathf.Max(playProcesses[pIndex].volumeFadeFrom < playProcesses[pIndex].volumeMltpFadeTo ? playSettings.fadeInTime : playSettings.fadeOutTime,0.01f);
           fadeLerp = Mathf.Clamp01(fadeLerp);
           float fadeMultiplier = Mathf.Lerp(playProcesses[pIndex].volumeFadeFrom, playProcesses[pIndex].volumeMltpFadeTo, fadeLerp);
                
           float currentVolume = maxVolume * fadeMultiplier;
           // Extra linear roll-off past half of maxDistance, scaled by spatialBlend. For example,
           // distFactor 0.75 with blend 1 halves the volume, and it reaches zero at maxDistance.
           if (distFactor > 0.5f && playProcesses[pIndex].audioSource.rolloffMode == AudioRolloffMode.Logarithmic)
           {
               currentVolume *= 1.0f - ((distFactor-0.5f)*2 * playProcesses[pIndex].audioSource.spatialBlend);
           }

           playProcesses[pIndex].audioSource.volume = currentVolume;


           // Turn off audio when outside audible range
           bool isInRange = distFactor <= 1.0f || playProcesses[pIndex].audioSource.spatialBlend < 0.9f;
           bool gameIsPaused = Time.timeScale < 0.1f;
           if (audioEnabled && (!isInRange || gameIsPaused))
           {
               playProcesses[pIndex].audioSource.Stop();
               playProcesses[pIndex].audioSource.gameObject.SetActive(false);
               audioEnabled = false;
           }
           else if (!audioEnabled && isInRange && !gameIsPaused)
           {
               playProcesses[pIndex].audioSource.gameObject.SetActive(true);
               playProcesses[pIndex].audioSource.Play();
               // Adjust with delay to better synch this sample with the others for the event
               playProcesses[pIndex].audioSource.time = (playStartOffset + (Time.time - playStartTime) * playProcesses[pIndex].audioSource.pitch) % playProcesses[pIndex].audioSource.clip.length; // <- Important!
               audioEnabled = true;
           }


           // Handle fadeout
           if (!playProcesses[pIndex].audioSource.loop && playProcesses[pIndex].volumeMltpFadeTo > 0.0 && endTime-Time.time < playSettings.fadeOutTime)
           {
               playProcesses[pIndex].startFadeTime = (endTime - playSettings.fadeOutTime);
               playProcesses[pIndex].volumeFadeFrom = fadeMultiplier;
               playProcesses[pIndex].volumeMltpFadeTo = 0.0f;
           }


           // Repeat until audio is finished
           if ((!playProcesses[pIndex].audioSource.loop && Time.time >= endTime) || 
               (playProcesses[pIndex].volumeMltpFadeTo <= 0.0f && playProcesses[pIndex].audioSource.volume <= 0.0f))
           {
               break;
           }


           yield return new WaitForEndOfFrame();
       }
       StopPlayProcess(playProcesses[pIndex]);
   }
}
