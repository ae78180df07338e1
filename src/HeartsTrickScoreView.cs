/*
 * Shows a trick's points as a negative number with an animation, only when above zero.
 */
using UnityEngine;
using UnityEngine.UI;

public class HeartsTrickScoreView : MonoBehaviour
{
    public Text text;
    public Animator animator;

    public void Show(int score)
    {
        if (score > 0)
        {
            text.text = "-" + score;
            animator.SetTrigger("Appear");
        }
    }
}
