/*
 * Plays named sound clips, each on its own child AudioSource, and mutes or unmutes all of them
 * from the profile's audio setting. Start builds the sources and applies the stored setting once
 * login completes. SetAudioState and ToggleAudioState save the new value to the settings entity
 * and broadcast it through onAudioStateChanged. The static Play and Stop find entries by name and
 * do nothing when the controller or the name is missing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using BitStrap;
public class AudioController : Singleton<AudioController> {
    [Serializable]
    public class AudioEntry{
        public string name;
        public AudioClip clip;
        public bool playOver = false;
        private AudioSource source;
        /// <summary>
        /// Must run before SetMute, Play or Stop, which all use the source it creates.
        /// </summary>
        public void Setup(Transform transform){
            GameObject go = new GameObject(name);
            source = go.AddComponent<AudioSource>();
            source.clip = clip;
            go.transform.SetParent(transform);
        }
        public void SetMute(bool active){
            // Active means audible, so the source is muted when active is false.
            source.mute = !active;
        }
        public void Play(){
            // Without playOver, a clip that is already playing keeps running instead of
            // restarting.
            if(source.isPlaying == false || playOver == true){
                source.Play();
            }
        }
        public void Stop(){
            if(source.isPlaying){
                source.Stop();
            }
        }
    }
    public List<AudioEntry> audioEntries;
    public static SafeAction<bool> onAudioStateChanged = new SafeAction<bool>();
    void Start () {
        foreach(AudioEntry entry in audioEntries){
            entry.Setup(transform);
        }
        onAudioStateChanged.Register(OnAudioStateChanged);

        BraincloudAuthenticator.Instance.onLoginComplete.Register(delegate() {
            OnAudioStateChanged(PlayerProfile.ActiveProfile.settings.data.Audio);
        });
    }
    void OnAudioStateChanged(bool state){
        foreach(AudioEntry entry in audioEntries){
            entry.SetMute(state);
        }
    }
    public static void SetAudioState(bool active){
        PlayerProfile.ActiveProfile.settings.data.Audio = active;
        PlayerProfile.ActiveProfile.settings.Update();
        onAudioStateChanged.Call(active);
    }
    public static void ToggleAudioState(){
        var newState = !PlayerProfile.ActiveProfile.settings.data.Audio;
        PlayerProfile.ActiveProfile.settings.data.Audio = newState;
        PlayerProfile.ActiveProfile.settings.Update();
        onAudioStateChanged.Call(newState);
    }
    public static AudioEntry Find(string audioName){
        if(AudioController.Instance == null) {return null;}
        // The first entry with a matching name is used.
        return AudioController.Instance.audioEntries.FirstOrDefault(e => e.name == audioName);
    }
    public static void Play(string audioName){
        AudioEntry entry = Find(audioName);
        if(entry == null){return;}
        entry.Play();
    }
    public static void Stop(string audioName){
        AudioEntry entry = Find(audioName);
        if(entry == null){return;}
        entry.Stop();
    }
}
