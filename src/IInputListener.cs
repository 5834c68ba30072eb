/*
 * The same up, down and drag callbacks, taking a position and a hit object, returning nothing.
 */
using UnityEngine;

public interface IInputListener
{
    void InputUp(Vector3 inputPosition, GameObject hitObject);
    void InputDown(Vector3 inputPosition, GameObject hitObject);
    void InputDrag(Vector3 inputPosition, GameObject hitObject);
}
