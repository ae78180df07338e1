/*
 * Fills one leaderboard row from either a global entry or a social entry. Both overloads mark the
 * local player's own row through an animator bool. Only social rows show a picture, which is
 * fetched through ImageCache.
 */
using UnityEngine;
using BitStrap;
using UnityEngine.UI;

public class LeaderboardViewEntry : MonoBehaviour
{
  public Animator animator;
  public BoolAnimationParameter isSelfParameter;
  public GameObject pictureMask;
  public RawImage picture;
  public Text positionText;
  public Text nameText;
  public Text scoreText;
  public Texture2D defaultPlayerImage;
  string pictureUrl;

  public void Setup(BcLeaderboard<PlayerSummaryData>.LeaderboardData data)
  {
    // The row counts as the player's own when the entry's player id equals the active profile's
    // id.
    isSelfParameter.Set(animator, data.playerId == PlayerProfile.ActiveProfile.id);
    positionText.text = data.rank.ToString();
    nameText.text = data.DisplayName;
    scoreText.text = data.score.ToString();
    pictureMask.SetActive(false);
  }

  public void Setup(BcSocialLeaderboard<PlayerSummaryData>.LeaderboardData data)
  {
    isSelfParameter.Set(animator, data.playerId == PlayerProfile.ActiveProfile.id);
    positionText.text = data.position.ToString();
    nameText.text = data.DisplayName;
    scoreText.text = data.score.ToString();
    pictureMask.SetActive(true);

    // Records which URL this row currently expects, so the callback below can tell if the row has
    // been reused.
    pictureUrl = data.pictureUrl;
    Singleton<ImageCache>.Instance.GetImage(data.pictureUrl, (t) =>
    {
      // Pooled rows are reused, so a late image is applied only if this row still expects the same
      // URL. A null image falls back to the default picture.
      if (pictureUrl == data.pictureUrl)
        picture.texture = t ?? defaultPlayerImage;
    });
  }
}
