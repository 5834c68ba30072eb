using UnityEngine;
using System.Linq;

/// <summary>
/// DetailTray component takes care if cycling throught the details,
/// keeping specified number of them at a time visible
/// </summary>
public class DetailTray : MonoBehaviour
{
	/// <summary>
	/// The camera that can see this tray.
	/// </summary>
	[SerializeField]
	protected Camera m_inCamera = null;

	/// <summary>
	/// Tray slots to hold the details.
	/// </summary>
	[SerializeField]
	protected GameObject[] m_slots = null;

	/// <summary>
	/// Details that are currently present in the tray.
	/// </summary>
	protected Detail[] m_activeDetails;
	
	/// <summary>
	/// Active details property.
	/// </summary>
	public Detail[] ActiveDetails
	{
		get
		{
			return m_activeDetails;
		}
	}

	/// <summary>
	/// Camera that can see this tray.
	/// </summary>
	public Camera InCamera
	{
		get
		{
			return m_inCamera;
		}

		set
		{
			m_inCamera = value;
		}
	}

	/// <summary>
	/// All the details that can go into the tray.
	/// </summary>
	protected Detail[] m_detailPool;

	/// <summary>
	/// Shows details from the pool in this carousel.
	/// Note this assumes that we'll always have complete set of details, even the ones that were put into drop zones.
	/// </summary>
	/// <param name="details"></param>
	public void Show(Detail[] details)
	{
		foreach (var detail in details) detail.GetComponent<Draggable>().m_inCamera = InCamera;
		gameObject.SetActive (true);

		// Store a pool of pieces that remain to be placed.
		Detail[] unplacedetails = System.Array.FindAll(details, (Detail x) => !x.Locked);
		m_detailPool = new Detail[unplacedetails.Length];
		unplacedetails.CopyTo(m_detailPool, 0);

		// Hide them all.
		for (int detailIndex = 0; detailIndex < m_detailPool.Length; detailIndex++)
		{
			m_detailPool[detailIndex].gameObject.SetActive(false);
		}

		// Create an array for tray details
		m_activeDetails = new Detail[Mathf.Min(m_slots.Length, m_detailPool.Length)];
		HideSlotObjects();
		RefreshPool();
	}

	/// <summary>
	/// Hide this tray.
	/// </summary>
	public void Hide()
	{
		gameObject.SetActive(false);
	}

	/// <summary>
	/// Put a detail that can be seen by this camera into one of the probed slots.
	/// </summary>
	public void RefreshPool()
	{
		// Look through the active details to check for any detail vacancies.
		for (int activeIndex = 0; activeIndex < m_activeDetails.Length; activeIndex++)
		{
			if (m_activeDetails[activeIndex] == null || m_activeDetails[activeIndex].Locked)
			{
				// Figure out the "next" detail.
				Detail nextDetail = GetNextFromPool();
				if (nextDetail)
				{
					m_activeDetails[activeIndex] = nextDetail;
					PutDetailInSlot(nextDetail, m_slots[activeIndex]);
				}
			}
		}
	}

	/// <summary>
	/// Put a detail into the specified slot.
	/// </summary>
	/// <param name="detail"></param> Detail objecct
	/// <param name="slot"></param> Slot object
	protected void PutDetailInSlot(Detail detail, GameObject slot)
	{
		// Parent to the gameObject with layout information.
		detail.gameObject.SetActive(true);
		detail.transform.parent = slot.transform;
		detail.transform.localPosition = Vector3.zero;
		detail.transform.localRotation = Quaternion.identity;
		detail.transform.localScale = Vector3.one;
		detail.RestPosition = detail.transform.position;
	}

	/// <summary>
	/// Hides tray objects
	/// </summary>
	protected void HideSlotObjects()
	{
		for (int index = 0; index < m_slots.Length; index++)
		{
			m_slots[index].renderer.enabled = false;
		}
	}

	/// <summary>
	/// Gets the next detail from pool.
	/// </summary>
	/// <returns>The next from pool.</returns>
	protected Detail GetNextFromPool()
	{
		for (int index = 0; index < m_detailPool.Length; index++)
		{
			if (!m_detailPool[index].Locked && !m_activeDetails.Contains(m_detailPool[index]))
			{
				return m_detailPool[index];
			}
		}

		return null;
	}
}
