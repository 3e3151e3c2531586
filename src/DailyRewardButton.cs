using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Visual state of one daily reward slot: state 1 swaps the claim marker for the claimed marker,
/// and state 2 highlights the slot with glow, full opacity and rotation.
/// </summary>
public class DailyRewardButton : MonoBehaviour {

    public GameObject glowImage;
    public GameObject claimed;
    public GameObject claim;
    public Rotate rotater;
    public Rotate rotater2;
    public CanvasGroup canvasGroup;

    /// <summary>
    /// Day number compared with DailyReward's counter to pick this slot.
    /// </summary>
    public int day;
    public long souls;

    public void setState(int state)
    {
        // Any value other than 1 or 2 changes nothing.
        if (state == 1)
        {
            claim.SetActive(false);
            claimed.SetActive(true);
        }
        else if (state == 2)
        {
            glowImage.SetActive(true);
            canvasGroup.alpha = 1f;
            rotater.enabled = true;
            rotater2.enabled = true;
        }
    }
}
