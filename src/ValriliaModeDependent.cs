/*
 * Keeps its GameObject active only when ValriliaManager.Instance.RelaxedMode equals m_relaxedMode.
 * It checks in Awake when the manager exists, and otherwise once in the first Update.
 */
using UnityEngine;

public class ValriliaModeDependent : MonoBehaviour
{
    [SerializeField] protected bool m_relaxedMode;

    protected void Awake()
    {
        if (ValriliaManager.Instance != null)
        {
            enabled = false;
            gameObject.SetActive(ValriliaManager.Instance.RelaxedMode == m_relaxedMode);
        }
    }

    protected void Update()
    {
        enabled = false;
        gameObject.SetActive(ValriliaManager.Instance.RelaxedMode == m_relaxedMode);
    }
}
