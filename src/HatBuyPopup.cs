/*
 * Confirmation popup for buying a hat: Yes buys it via HatManager and closes; Awake publishes the
 * static instance.
 */
using UnityEngine;

public class HatBuyPopup : UIPopup
{

    public static HatBuyPopup instance;

    protected override void Awake()
    {
        instance = this;
    }

    public override void pressedYes()
    {
        // Buys the hat before closing the popup.
        HatManager.instance.buyHat();
        close();
    }
}
