/*
 * On input up, clears the presenter's Wait so the trophy sequence resumes.
 */
using UnityEngine;

public class ValriliaTrophyPresenterContinuer : MonoBehaviour
{
    [SerializeField] protected ValriliaTrophyPresenter m_presenter;

    private void OnInputUp()
    {
        m_presenter.Wait = false;
    }
}
