using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Full-screen overlays over the game view: a flash whose alpha falls by deltaTime × speed, and a
/// tint that stays until it is switched off.
/// </summary>
public class CameraManager : MonoBehaviour
{
    public static CameraManager instance;

    public Image flashImage;
    public Image grayscaleImage;

    private float flashSpeed;

    void Awake()
    {
        instance = this;
    }

    void Update()
    {
        if (flashImage.color.a > 0f)
        {
            flashImage.color = new Color(flashImage.color.r, flashImage.color.g, flashImage.color.b, Mathf.Max(0f, flashImage.color.a - Time.deltaTime * flashSpeed));
        }
    }

    public void flash(Color color, float speed)
    {
        flashSpeed = speed;
        flashImage.color = color;
    }

    public void toggleGrayscale(bool on, Color color)
    {
        grayscaleImage.color = color;
        grayscaleImage.enabled = on;
    }
}
