using UnityEngine;

/// <summary>
/// This class, when attached to a gameobject, destroys itself once all of its particles die.
/// </summary>
public class AutoDestructParticleSystem : MonoBehaviour {

    void LateUpdate()
    {
        if (!particleSystem.IsAlive())
        {
            Destroy(gameObject);
        }
    }
}
