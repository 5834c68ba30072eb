using UnityEngine;

/// <summary>
/// The pages shown before the first Valrilia game; its buttons are ValriliaTutorialButtons.
/// </summary>
public class ValriliaTutorial : MonoBehaviour
{
	[SerializeField] protected GameObject[] m_pages = new GameObject[0];

	private int m_page;

	public void Go()
	{
		gameObject.SetActive(true);
		ShowPage(0);
	}

	public void NextPage()
	{
		// With no pages this is Mathf.Min(1, -1) = -1, which ShowPage stores as the page.
		ShowPage(Mathf.Min(m_page + 1, m_pages.Length - 1));
	}

	public void PrevPage()
	{
		ShowPage(Mathf.Max(m_page - 1, 0));
	}

	public void EndTutorial()
	{
		gameObject.SetActive(false);
		ValriliaManager.Instance.EndTutorial();
	}

	protected void ShowPage(int page)
	{
		m_page = page;
		for (int i = 0; i < m_pages.Length; i++)
			m_pages[i].SetActive(i == page);
	}
}
