using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A text that floats up once; an empty string keeps the text it already shows.
/// </summary>
public class FloatingText : MonoBehaviour
{
    public Text text;
    public Animator animator;

    public void init(string value)
    {
        if (value != string.Empty)
        {
            text.text = value;
        }
        animator.Play("Show", 0, 0f);
    }
}
