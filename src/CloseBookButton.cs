/*
 * On input release, closes the book and hides the hint display.
 */
using UnityEngine;

[AddComponentMenu("GUI/Close Book Button")]
public class CloseBookButton : MonoBehaviour
{
    protected void OnInputUp()
    {
        Book.Open = false;
        HintDisplay.Hide();
    }
}
