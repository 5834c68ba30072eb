using UnityEngine;

/// <summary>
/// Places child objects in a circle around this object's origin in the xy plane.
/// </summary>
[ExecuteInEditMode]
public class RadialAlignmentTool : MonoBehaviour
{
	public Transform[] m_controlled;
	public float m_radius;
	public float m_spread;
	public float m_offset;
	
	private void Reset()
	{
		m_controlled = new Transform[0];
	}
	
	// Update is called once per frame
	void Update ()
	{
		for(int i = 0, imax = m_controlled.Length; i < imax; i++)
		{
			if(m_controlled[i] != null)
			{
				m_controlled[i].transform.localPosition = new Vector3(
					Mathf.Cos(Mathf.Deg2Rad * (m_spread * i + m_offset)) * m_radius,
					Mathf.Sin(Mathf.Deg2Rad * (m_spread * i + m_offset)) * m_radius,
					m_controlled[i].transform.localPosition.z
				);
				var s = m_controlled[i].GetComponent<Sprite>();
				if(s) s.AlignToScreen();
			}
		}      
	}
}
