/*
 * Decides when interstitials appear. Every third lobby entry (the 3rd, 6th, 9th) shows one, and
 * the first return to the menu after a game shows one. enteredGame is set by loading the Multi or
 * Single scene or by ending a multiplayer game. It is cleared by entering the lobby, by finishing
 * single player, or by the menu ad.
 */
using BitStrap;
using System;
using UnityEngine;

public class InterstitialsController : Singleton<InterstitialsController>
{
    int timesInLobby;
    bool enteredGame;
	
    public void EnteredLobby(){
        timesInLobby++;
        if((timesInLobby % 3) == 0){
            AdsController.Instance.ShowInterstitial("EnterLobby");
        }
        enteredGame = false;
    }
    public void EnteredMenu(){
        if(enteredGame){
            AdsController.Instance.ShowInterstitial("EnterMenuFromGame");
            enteredGame = false;
        }
    }
    public void SinglePlayerMiddle(){
        AdsController.Instance.ShowInterstitial("SinglePlayerGameMiddle");
    }
    public void SinglePlayerFinished(){
        enteredGame = false;
    }
    public void OnMultiplayerGameEnd(){
        enteredGame = true;
    }
    public void OnLevelWasLoaded(int level){
        if(Application.loadedLevelName == "Multi" || Application.loadedLevelName == "Single")
        {
            enteredGame = true;
        }
    }
}
