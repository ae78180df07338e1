/*
 * Collects room settings from this popup and passes them to Lobby.CreateRoom. Opening the popup
 * prefills the room name with the player's name and clears the password. SetRoomName and
 * SetPassword copy the input fields into CustomString holders. Create then reads those holders
 * plus the first active toggle in each group. Lobby also calls Create directly when a random join
 * fails, so it reuses whatever the popup last stored.
 */
using CalnoBex;
using UnityEngine;
using UnityEngine.UI;
using BitStrap;

public class CreateRoomPopup : UguiWindow
{
  public InputField roomNameText;
  public InputField roomPasswordText;
  public GameObject buyLockedRoomIapButton;
  public ToggleGroup gameSpeedToggle;
  public ToggleGroup gameTypeToggle;
  public Toggle rankedGameToggle;

  CustomString roomNameString = new CustomString();
  public CustomString roomPasswordString = new CustomString();

  #region Singleton
  protected static CreateRoomPopup _instance = null;
  public static CreateRoomPopup instance
  {
    get
    {
      if (_instance == null)
      {
        // Searches the scene only when Init has not run yet. If no popup exists, it logs a warning
        // and returns null.
        _instance = (CreateRoomPopup)FindObjectOfType(typeof(CreateRoomPopup));
        if (_instance == null)
        {
          Debug.LogWarning("Didn't find a object of type " + typeof(CreateRoomPopup).Name + "!");
        }
      }
      return _instance;
    }
  }

  public override void Init()
  {
    _instance = this;
  }
  #endregion

  public override void OpenSelf()
  {
    base.OpenSelf();
    roomNameText.text = PlayerProfile.ActiveProfile.playerName;
    roomPasswordText.text = string.Empty;
    roomPasswordString = string.Empty;
    buyLockedRoomIapButton.SetActive(!PlayerProfile.ActiveProfile.HasLockedRoomsIap);
    // Sends the prefilled name through the same path as a user edit, so roomNameString matches the
    // field.
    SetRoomName();
  }

  public void SetRoomName()
  {
    // An empty field is ignored, and the previously stored name stays in place.
    if (string.IsNullOrEmpty(roomNameText.text))
      return;
    roomNameString = roomNameText.text;
    roomNameText.text = roomNameString.String;
  }

  public void SetPassword()
  {
    // An empty field is ignored here. OpenSelf is what resets the stored password to empty.
    if (string.IsNullOrEmpty(roomPasswordText.text))
      return;
    roomPasswordString = roomPasswordText.text;
    roomPasswordText.text = roomPasswordString.String;
  }

  public void Create()
  {
    var roomName = roomNameString.data;
    var pw = roomPasswordString.data;
    var gameSpeed = string.Empty;
    var gameMode = string.Empty;
    var ranked = rankedGameToggle.isOn;

    // Takes the GameObject name of the first active toggle, and leaves the value empty if none is
    // on. These names become the "s" and "m" room properties, which room list entries uppercase
    // into localization terms.
    foreach (var speed in gameSpeedToggle.ActiveToggles())
    {
      gameSpeed = speed.name;
      break;
    }

    foreach (var type in gameTypeToggle.ActiveToggles())
    {
      gameMode = type.name;
      break;
    }

    Lobby.instance.CreateRoom(roomName, pw, gameSpeed, gameMode, ranked);
    Close();
  }

  public void OpenIapWindow()
  {
    StoreWindow.Instance.Open();
  }
}
