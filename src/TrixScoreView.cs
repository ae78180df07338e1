/*
 * Shows an animated score label, either from a localized text key or from a number.
 */
using UnityEngine;
using UnityEngine.UI;

public class TrixScoreView : MonoBehaviour
{
    public Animator animator;
    public Text text;

    public void Show(string t)
    {
        text.text = LocalizationHelper.Localized(t);
        animator.SetTrigger("Appear");
    }

    public void Show(int score)
    {
        // A zero score changes nothing and does not trigger the animation.
        if (score != 0)
        {
            text.text = string.Format("{0}", score);
            animator.SetTrigger("Appear");
        }
    }
}
