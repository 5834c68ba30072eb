/*
 * Closes the open zoomup on input release, unless it is still transitioning.
 */
using UnityEngine;

[AddComponentMenu( "Zoomup/ZoomupBlocker" )]
public class ZoomupBlocker : MonoBehaviour
{
    protected void OnInputUp()
    {
        if ( Zoomup.Current != null && !Zoomup.Current.Transitioning )
            Zoomup.Current.Close();
    }
}
