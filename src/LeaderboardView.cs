/*
 * Shows world, country or friends leaderboards in a fixed pool of row views. Each Show* call
 * selects its tab, resets the tracked positions and starts a load. The reply arrives in
 * OnReceivedLeaderboard or OnReceivedSocialLeaderboard, which stores that board and nulls the
 * other kind. The four paging methods then act on whichever kind arrived last. Global boards ask
 * the service for another page, while the friends board is held whole and sliced locally by
 * SetSocialLeaderboardPage.
 */
using System.Collections.Generic;
using BitStrap;
using UnityEngine;
using UnityEngine.UI;

public class LeaderboardView : Singleton<LeaderboardView>
{
  public const string GlobalLeaderboard = "elo_leaderboard";
  public const string CountryLeaderboardFormat = "elo_leaderboard_{0}";
  /// <summary>
  /// Rows requested per page. The row pool holds one more than this because a local friends page
  /// can span nine rows.
  /// </summary>
  public const int MaxLeaderboardEntries = 8;

  public string openTrigger;
  public string closeTrigger;

  public LeaderboardViewEntry viewEntryPrefab;
  public Transform layoutGroup;

  public Button worldLeaderboardButton;
  public Button countryLeaderboardButton;
  public Button friendsLeaderboardButton;

  public CanvasGroup loadingObject;
  public CanvasGroup leaderboardContent;

  /// <summary>
  /// True while the view is open, so repeated Show or Hide calls fire each animator trigger only
  /// once.
  /// </summary>
  private bool state;
  Animator animator;
  Button[] allButtons;
  int nextPosition;

  List<LeaderboardViewEntry> entries = new List<LeaderboardViewEntry>();

  /// <summary>
  /// Inclusive index range of the rows on screen, or -1 before any leaderboard has arrived.
  /// </summary>
  int currentFirstPosition = -1;
  int currentLastPosition = -1;

  BcSocialLeaderboard<PlayerSummaryData> currentSocialLeaderboard;
  BcLeaderboard<PlayerSummaryData> currentGlobalLeaderboard;

  void Start()
  {
    animator = GetComponent<Animator>();
    state = false;

    allButtons = new Button[] { worldLeaderboardButton, countryLeaderboardButton, friendsLeaderboardButton };

    // Builds nine hidden rows once; after that, rows are only toggled and filled again, never
    // recreated.
    for (int i = 0; i < (MaxLeaderboardEntries + 1); ++i)
    {
      var view = GameObject.Instantiate(viewEntryPrefab.gameObject).GetComponent<LeaderboardViewEntry>();
      view.transform.SetParent(layoutGroup, false);

      view.gameObject.SetActive(false);
      entries.Add(view);
    }
  }

  void ShowLoading()
  {
    loadingObject.alpha = 1f;
    leaderboardContent.alpha = 0f;
  }

  void ShowContent()
  {
    loadingObject.alpha = 0f;
    leaderboardContent.alpha = 1f;
  }

  public void Open()
  {
    Show();
    ShowWorldLeaderboard();
    friendsLeaderboardButton.gameObject.SetActive(true);
    // Shows the country tab only when the profile has a country code, which is needed to build the
    // board name.
    countryLeaderboardButton.gameObject.SetActive(PlayerProfile.ActiveProfile.HasCountry);
  }

  public void Toggle()
  {
    if (state)
      Hide();
    else
      Show();
  }

  public void Show()
  {
    if (state)
      return;
    animator.SetTrigger(openTrigger);
    state = true;
  }

  public void Hide()
  {
    if (!state)
      return;
    animator.SetTrigger(closeTrigger);
    state = false;
  }

  void ActivateTab(Button b)
  {
    foreach (var button in allButtons)
    {
      button.interactable = true;
    }

    // Disables the chosen tab so it reads as selected and cannot be clicked to reload.
    b.interactable = false;
  }

  void LoadWorldLeaderboard()
  {
    ShowLoading();
    BcLeaderboard<PlayerSummaryData>.GetLeaderboard(GlobalLeaderboard, MaxLeaderboardEntries, OnReceivedLeaderboard);
  }

  void LoadCountryLeaderboard()
  {
    ShowLoading();
    // The board name comes from the format; for example, country code "de" gives
    // "elo_leaderboard_de".
    BcLeaderboard<PlayerSummaryData>.GetLeaderboard(string.Format(CountryLeaderboardFormat, PlayerProfile.ActiveProfile.countryCode), MaxLeaderboardEntries, OnReceivedLeaderboard);
  }

  void LoadFriendsLeaderboard()
  {
    ShowLoading();
    BcSocialLeaderboard<PlayerSummaryData>.GetLeaderboard(GlobalLeaderboard, OnReceivedSocialLeaderboard);
  }

  public void ShowWorldLeaderboard()
  {
    ActivateTab(worldLeaderboardButton);
    // Positions are cleared before loading, so paging never uses values left over from the
    // previous tab.
    nextPosition = currentFirstPosition = currentLastPosition = -1;
    LoadWorldLeaderboard();
  }

  public void ShowCountryLeaderboard()
  {
    ActivateTab(countryLeaderboardButton);
    nextPosition = currentFirstPosition = currentLastPosition = -1;
    LoadCountryLeaderboard();
  }

  public void ShowFriendsLeaderboard()
  {
    ActivateTab(friendsLeaderboardButton);
    nextPosition = currentFirstPosition = currentLastPosition = -1;
    LoadFriendsLeaderboard();
  }

  public void SkipLeft()
  {
    if (currentGlobalLeaderboard != null)
    {
      currentGlobalLeaderboard.SkipToStart(OnReceivedLeaderboard);
    }
    else if (currentSocialLeaderboard != null)
    {
      SetSocialLeaderboardPage(0, MaxLeaderboardEntries);
    }
  }

  public void MoveLeft()
  {
    if (currentGlobalLeaderboard != null)
    {
      currentGlobalLeaderboard.PreviousPage(OnReceivedLeaderboard);
    }
    else if (currentSocialLeaderboard != null)
    {
      // Steps back eight from the first shown row, never below 0. For example, a first row of 10
      // gives rows 2 to 10, which puts nine rows on screen.
      int start = Mathf.Clamp(currentFirstPosition - MaxLeaderboardEntries, 0, int.MaxValue);
      int end = start + MaxLeaderboardEntries;
      SetSocialLeaderboardPage(start, end);
    }
  }

  public void MoveRight()
  {
    if (currentGlobalLeaderboard != null)
    {
      currentGlobalLeaderboard.NextPage(OnReceivedLeaderboard);
    }
    else if (currentSocialLeaderboard != null)
    {
      // Moves the last row forward eight, capped at the final index, and starts eight before it.
      // For example, last row 7 in a list of 30 gives rows 7 to 15.
      int end = Mathf.Clamp(currentLastPosition + MaxLeaderboardEntries, 0, currentSocialLeaderboard.social_leaderboard.Count - 1);
      int start = end - MaxLeaderboardEntries;
      SetSocialLeaderboardPage(start, end);
    }
  }

  public void SkipRight()
  {
    if (currentGlobalLeaderboard != null)
    {
      currentGlobalLeaderboard.SkipToEnd(OnReceivedLeaderboard);
    }
    else if (currentSocialLeaderboard != null)
    {
      var last = currentSocialLeaderboard.social_leaderboard.Count;
      // Shows the tail of the list; for example, 20 friends gives rows 11 to 19. With fewer
      // friends, the negative start is clamped to 0 in SetSocialLeaderboardPage.
      SetSocialLeaderboardPage(last - 1 - MaxLeaderboardEntries, last - 1);
    }
  }

  void OnReceivedSocialLeaderboard(BcSocialLeaderboard<PlayerSummaryData> leaderboard)
  {
    currentGlobalLeaderboard = null;
    currentSocialLeaderboard = leaderboard;

    // Rows are hidden before the null check, so a null result leaves no stale rows. The loading
    // state stays on because ShowContent is skipped.
    entries.ForEach(x => x.gameObject.SetActive(false));

    if (leaderboard == null)
      return;

    // The first page is rows 0 to 7 inclusive, which is eight rows.
    SetSocialLeaderboardPage(0, MaxLeaderboardEntries - 1);
  }

  void SetSocialLeaderboardPage(int start, int end)
  {
    entries.ForEach(x => x.gameObject.SetActive(false));

    // Both ends are clamped into the list. The loop then draws every index in between, inclusive,
    // into consecutive pool rows starting from the first.
    currentFirstPosition = Mathf.Clamp(start, 0, currentSocialLeaderboard.social_leaderboard.Count - 1);
    currentLastPosition = Mathf.Clamp(end, 0, currentSocialLeaderboard.social_leaderboard.Count - 1);

    int j = 0;
    for (int i = currentFirstPosition; i <= currentLastPosition; ++i)
    {
      entries[j].gameObject.SetActive(true);
      entries[j].Setup(currentSocialLeaderboard.social_leaderboard[i]);
      ++j;
    }
    ShowContent();
  }

  void OnReceivedLeaderboard(BcLeaderboard<PlayerSummaryData> leaderboard)
  {
    currentSocialLeaderboard = null;
    currentGlobalLeaderboard = leaderboard;

    entries.ForEach(x => x.gameObject.SetActive(false));

    if (leaderboard == null)
      return;

    // The service reports which absolute indices this page covers. The rows themselves are always
    // drawn from the start of the pool.
    currentFirstPosition = leaderboard.MinIndex;
    currentLastPosition = leaderboard.MaxIndex;

    Debug.LogFormat("{0} - {1} : {2}", currentFirstPosition, currentLastPosition, leaderboard.leaderboardSize);

    for (int i = 0; i < leaderboard.leaderboard.Count; ++i)
    {
      entries[i].gameObject.SetActive(true);
      entries[i].Setup(leaderboard.leaderboard[i]);
    }
    ShowContent();
  }
}
