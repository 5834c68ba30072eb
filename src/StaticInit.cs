/*
 * Initializes the challenge graph and loads settings on Awake, then destroys its own GameObject.
 */
using UnityEngine;

[AddComponentMenu("Utilities/Static Init")]
public class StaticInit : MonoBehaviour {
public TextAsset m_challengeGraph;

void Awake () {
	ChallengeGraph.Initialize( m_challengeGraph );
	GameSettings.LoadSettings();
	Destroy( gameObject );
}
}
