using UnityEngine;
using System.Collections;

/// <summary>
/// A collection behavior similar to AmethystFairy that collects automatically.
/// Does not attach to MetaState.
/// </summary>
public class AmethystFairyAutoCollect : MonoBehaviour
{
    public AudioClip m_pickupSFX;
    public GameObject m_collectionEffect;

    // Use this for initialization
	IEnumerator Start () 
    {
        var pos = transform.position;
        pos.z = Amethyst.Position.z;
        transform.position = pos;

        yield return StartCoroutine(Bounce());

        AudioManager.PlaySFX(m_pickupSFX, true);
        Instantiate(m_collectionEffect, pos, Quaternion.identity);

        Destroy(gameObject);
	}

    private IEnumerator Bounce()
    {
        var startPosition = transform.position;
        var bounce = new Vector3(Random.Range(-20, 20), Random.Range(40, 60), 0);

        var t = 0f;
        while (t < 1f)
        {
            var u = t;
            transform.position = startPosition + Mathfx.Cerp01(1f, -3f, u) * bounce;
            yield return 1;
            t += Time.deltaTime;
        }
    }
}
