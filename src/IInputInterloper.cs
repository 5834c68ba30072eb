/*
 * Up, down and drag input callbacks taking a position and a hit object, each returning bool.
 */
using UnityEngine;

public interface IInputInterloper
{
    bool InputUp(Vector3 inputPosition, GameObject hitObject);
    bool InputDown(Vector3 inputPosition, GameObject hitObject);
    bool InputDrag(Vector3 inputPosition, GameObject hitObject);
}
