/*
 * Turns arrow keys and touch starts into left/right events raised through OnClicked, skipping all
 * input while the UI is paused or time is stopped. Nothing is read when no handler is subscribed.
 */
using UnityEngine;
using UnityEngine.UI;

public class InputManager : MonoBehaviour {

    public static InputManager instance;

    private bool isMobile;
    private void Awake() {
        instance = this;
    }
    private void Update() {
        if (UIManager.instance.paused || Time.timeScale <= 0f) {
            return;
        }

        if (OnClicked != null) {
            if(Input.GetKeyDown(KeyCode.RightArrow)) {
                OnClicked(true);
            } else if(Input.GetKeyDown(KeyCode.LeftArrow)) {
                OnClicked(false);
            }
            //check touch
            for (int i = 0; i < Input.touchCount; i++) {
                if (Input.GetTouch(i).phase == TouchPhase.Began) {
                    Vector2 clickPosition = Input.GetTouch(i).position;
                    // The left half of the screen means left. On the right half, a touch counts as
                    // right only outside the top-right corner: at 1200x600, a touch at (1100, 550)
                    // is ignored because x >= 1000 and y >= 500.
                    if (clickPosition.x < Screen.width / 2) {
                        OnClicked(false);
                    } else if (clickPosition.x < Screen.width / 1.2f || clickPosition.y < Screen.height / 1.2f) {
                        OnClicked(true);
                    }
                }
            }
        }
    }

    public delegate void ClickAction(bool isRight);
    public event ClickAction OnClicked;

    public void OnMobileClick()
    {
    }
}
