/*
 * Each frame, in edit mode too, writes the inverse of this transform's local TRS matrix to the
 * target's shared material as _LightMatrix.
 */
using UnityEngine;

[AddComponentMenu("Scripts/SetLightMatrix")]
[ExecuteInEditMode]
public class SetLightMatrix : MonoBehaviour 
{
    [SerializeField]
    protected Renderer target;

    protected void Update()
    {
        if (target && target.sharedMaterial)
        {
            target.sharedMaterial.SetMatrix("_LightMatrix", Matrix4x4.TRS(
                transform.localPosition,
                transform.localRotation,
                transform.localScale).inverse);
        }
    }
}
