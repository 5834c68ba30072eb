/*
 * Fades the alpha of the renderer's material colour from 1 to 0 over duration seconds, then
 * destroys the object.
 */
using UnityEngine;

public class FadeOutAndDie : MonoBehaviour {
    public float duration = 3;
    public string materialColourName = "_Color";

    private float _startTime;
    private Color _startColor;

   
    void Start () {
        _startTime = Time.time;
        _startColor = renderer.material.GetColor(materialColourName);
    }
    
    void Update () {
        // u is clamped to 0..1, so with duration 3 the alpha is 0.5 at 1.5 s; the starting alpha
        // is ignored.
        float u = Mathf.InverseLerp(_startTime, _startTime + duration, Time.time);
        Color c = new Color(_startColor.r, _startColor.g, _startColor.b, 1 - u);
        renderer.material.SetColor(materialColourName, c);
        if(u >= 1) Destroy(gameObject);
    }
}
