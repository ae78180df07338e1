/*
 * Plays the named sound when a Button on the same object is clicked or a Toggle on it is switched
 * on; switching a toggle off makes no sound.
 */
using UnityEngine;
using UnityEngine.UI;
[RequireComponent(typeof(Selectable))]
public class PlayAudioOnButtonClick : MonoBehaviour
{
    public string audioName;
    Button button;
    Toggle toggle;
    void Start()
    {
        button = GetComponent<Button>();
        toggle = GetComponent<Toggle>();
        if(button != null){
            button.onClick.AddListener(PlaySound);
        }
        if(toggle != null){
            toggle.onValueChanged.AddListener(PlaySound);
        }
    }
    void PlaySound(bool v){
        if(v){
            PlaySound();
        }
    }
    void PlaySound(){
        AudioController.Play(audioName);
    }

}
