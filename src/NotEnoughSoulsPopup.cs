/*
 * Popup whose Awake publishes it as the static instance that callers fill.
 */
using UnityEngine;

public class NotEnoughSoulsPopup : UIPopup
{

    public static NotEnoughSoulsPopup instance;

    protected override void Awake()
    {
        instance = this;
    }
}
