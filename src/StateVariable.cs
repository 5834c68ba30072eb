using UnityEngine;

public abstract class StateVariable : ScriptableObject
{
    // Serialization structures children design responsibilities for a get/set
    public abstract string Serialize();

    public abstract void Deserialize(string s);

    public virtual void Reset() { }
}
