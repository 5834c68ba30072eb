using UnityEngine;

/// <summary>
/// Indicate to the player when the title is complete. Must
/// be placed on Node objects.
/// </summary>
[AddComponentMenu("Node/Node Complete")]
public class NodeComplete : MonoBehaviour, IStateListener
{
	public StateVariableChecker[] m_checks = new StateVariableChecker[0];
	
	public void OnStateChange()
	{
		CheckStatus(true);
	}
	
	protected void Start()
	{
		foreach(StateVariableChecker svc in m_checks)
		{
			StateManager.Subscribe(svc.Relevant(), this);
		}
		
		// if the title is init-only, don't check it yet; the title transition animation will handle that
		if(!GetComponent<Node>().m_titleInitOnly)
			CheckStatus(false);
	}
	
	protected void Reset()
	{
		m_checks = new StateVariableChecker[0];
	}
	
	protected void OnDisable()
	{
		foreach(StateVariableChecker svc in m_checks)
		{
			StateManager.Unsubscribe(svc.Relevant(), this);
		}
	}
	
	protected void CheckStatus(bool animate)
	{
		if(m_checks.Length == 0)
		{
			NodeCompleteBadge.Hide();
		}
		else if(System.Array.TrueForAll(m_checks, svc => svc.Check()))
		{
			if(animate)
				NodeCompleteBadge.Animate();
			else
				NodeCompleteBadge.Show();
		}
		else
		{
			NodeCompleteBadge.Hide();
		}
	}
}
