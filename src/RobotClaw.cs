/*
 * Animates a chain of prismatic and revolute joints so the tip reaches a list of targets and plays
 * an effect on each one. Go runs the whole sequence through _Go: a warning animation, deploy, then
 * seek, effect and callback for each target, then rest and undeploy. Seek solves the pose at once
 * with a Jacobian-transpose loop, DoIK, and then eases the joints from the old pose to the solved
 * one. m_playing and m_aborting are shared by every stage. Targets passed to Go while a run is in
 * progress go into m_queuedTargets and are merged into the running list at several checkpoints.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class RobotClaw : MonoBehaviour
{
	/* SERIALIZED DATA */

	[SerializeField] protected RobotClawJoint[] m_joints = null;
	[SerializeField] protected GameObject[] m_testTargets = null;
	[SerializeField] protected GameObject m_tip = null;
	/// <summary>
	/// In DoIK, m_speed and each joint's m_rate scale the Jacobian result. m_maxSpeed caps a
	/// revolute joint's change before it is scaled by the time step.
	/// </summary>
	[SerializeField] protected float m_speed;
	[SerializeField] protected float m_maxSpeed;
	/// <summary>
	/// Scales the angular row of the error vector in DoIK, and so how strongly the tip's heading is
	/// steered.
	/// </summary>
	[SerializeField] protected float m_orientationWeight;
	/// <summary>
	/// The deploy and undeploy animations last m_deployTimeStage1 seconds, and the seek and rest
	/// animations last m_deployTimeStage2 seconds.
	/// </summary>
	[SerializeField] protected float m_deployTimeStage1;
	[SerializeField] protected float m_deployTimeStage2;
	[SerializeField] protected ParticleSystem m_particles = null;
	[SerializeField] protected SpriteAnimation m_covering = null;
	[SerializeField] protected Sprite m_warningSprite = null;
	[SerializeField] protected AudioClip m_sfxDeploy = null;
	[SerializeField] protected AudioClip m_sfxRest = null;
	[SerializeField] protected AudioClip m_sfxSeek = null;
	[SerializeField] protected AudioClip m_sfxUndeploy = null;
	[SerializeField] protected AudioClip m_sfxEffect = null;

	/* DATA */

	private bool m_aborting = false;
	/// <summary>
	/// True for the whole of _Go, so Go queues targets instead of starting a second run.
	/// </summary>
	private bool m_playing = false;

	/* FUNCTIONS */

	public Coroutine Deploy()
	{
		return StartCoroutine(_Deploy());
	}

	public Coroutine Undeploy()
	{
		return StartCoroutine(_Undeploy());
	}

	public Coroutine Seek(GameObject target)
	{
		return StartCoroutine(_Seek(target));
	}

	public Coroutine Rest()
	{
		return StartCoroutine(_Rest());
	}

	public Coroutine Warn()
	{
		return StartCoroutine(_Warn());
	}

	public Coroutine Go(IList<GameObject> targets, Action<GameObject> onEffectCompleteCallback)
	{
		if(targets.Count == 0 && m_queuedTargets.Count == 0)
			return null;

		if(m_playing)
		{
			// Clearing a pending abort lets the remaining steps of the running sequence go ahead
			// with the newly queued targets.
			m_aborting = false;
			m_queuedTargets.AddRange(targets);
			return null;
		}
		else
		{
			m_aborting = false;
			// The list is copied because _Go appends queued targets to it, and the caller's list
			// must not change.
			return StartCoroutine(_Go(new List<GameObject>(targets), onEffectCompleteCallback));
		}
	}

	[ContextMenu("Stop")]
	public void Stop()
	{
		// Does not halt any coroutine directly. Stages see the flag and finish early, and _Rest
		// and _Undeploy still run to completion if their earlier stages ran.
		m_aborting = true;
		m_queuedTargets.Clear();
	}

	/* IMPLEMENTATION */

	private List<GameObject> m_queuedTargets = new List<GameObject>();

	[ContextMenu("Deploy Test")]
	public void Test()
	{
		StartCoroutine(_Test());
	}

	protected void Awake()
	{
		foreach(RobotClawJoint joint in m_joints)
		{
			// StartLength is measured from the scene positions before the joint is reset to its
			// folded deploy-start pose.
			joint.StartLength = Vector3.Distance(joint.m_jointBase.transform.position, joint.m_jointTip.transform.position);
			joint.Length = joint.m_deployStartLength;
			joint.Angle = joint.m_deployStartAngle;
			joint.ForwardsKinematics();
		}
	}

	protected IEnumerator _Test()
	{
		// Repeats the test run forever, one second apart. If Go returns null, the yield just waits
		// a frame.
		while(true)
		{
			yield return Go(m_testTargets, null);
			yield return new WaitForSeconds(1f);
		}
	}

	protected IEnumerator _Go(List<GameObject> targets, Action<GameObject> onEffectCompleteCallback)
	{
		m_playing = true;

		yield return Warn();
		// An abort during the warning skips deploy, and this flag also keeps Undeploy from running
		// later.
		bool didDeploy = !m_aborting;
		if(didDeploy)
			yield return Deploy();

		// Adds targets that were queued during the warning or deploy.
		if(m_queuedTargets.Count > 0)
		{
			targets.AddRange(m_queuedTargets);
			m_queuedTargets.Clear();
		}

		// Taken once, before the loop, so Rest runs after each pass only if seeking was allowed at
		// this point.
		bool didSeek = !m_aborting;
		bool hasQueued;
		do
		{
			// targets.Count is read on every iteration, so targets appended at the end of an
			// iteration are visited in the same pass.
			for(int i = 0; i < targets.Count; i++)
			{
				if(!m_aborting)
					yield return Seek(targets[i]);

				if(!m_aborting)
				{
					AudioManager.PlaySFX(m_sfxEffect);
					// The particle object is switched off and on before Play, so each target
					// starts the effect anew.
					m_particles.gameObject.SetActive(false);
					m_particles.gameObject.SetActive(true);
					m_particles.Play();
				}

				// Waits half the particle duration, fires the callback, then waits the other half.
				// For example, with a duration of 2 s the callback fires after about 1 s and the
				// next target starts after about 2 s.
				for(float t = 0; t < m_particles.duration / 2 && !m_aborting; t += Time.deltaTime)
				{
					yield return 0;
				}
				if(!m_aborting && onEffectCompleteCallback != null)
				{
					onEffectCompleteCallback(targets[i]);
				}
				for(float t = 0; t < m_particles.duration / 2 && !m_aborting; t += Time.deltaTime)
				{
					yield return 0;
				}

				// The loop does not break on abort, so the remaining targets are still stepped
				// through, with every action skipped.
				if(m_aborting)
				{
					m_particles.Stop();
				}
				else if(m_queuedTargets.Count > 0)
				{
					targets.AddRange(m_queuedTargets);
					m_queuedTargets.Clear();
				}
			}

			if(didSeek)
				yield return Rest();

			// The next pass starts again at index 0 over the whole accumulated list, so targets
			// from earlier passes are visited again.
			hasQueued = m_queuedTargets.Count > 0;
			if(hasQueued)
			{
				targets.AddRange(m_queuedTargets);
				m_queuedTargets.Clear();
			}
		}
		while(hasQueued);

		if(didDeploy)
			yield return Undeploy();
		m_warningSprite.renderer.enabled = false;

		m_aborting = false;
		m_playing = false;

		// Targets queued during Undeploy start a fresh run. m_playing was cleared above, so Go
		// takes its start branch with an empty list, and _Go picks the queued targets up at its
		// first merge.
		if(m_queuedTargets.Count > 0)
			Go(new List<GameObject>(), onEffectCompleteCallback);
	}

	protected IEnumerator _Deploy()
	{
		// The covering plays forward here and is played backwards at the end of _Undeploy.
		m_covering.Play();
		if(m_sfxDeploy)
			AudioManager.PlaySFX(m_sfxDeploy);

		for(int i = 0; i < m_joints.Length; i++)
		{
			m_joints[i].Length = m_joints[i].m_deployStartLength;
			m_joints[i].Angle = m_joints[i].m_deployStartAngle;
		}
		// Only prismatic joints move while deploying, and revolute joints keep their deploy-start
		// angle. Mathfx.SmoothStep01 eases the fraction of time elapsed.
		for(float t = 0; t < m_deployTimeStage1; t += Time.deltaTime)
		{
			float u = Mathfx.SmoothStep01(t / m_deployTimeStage1);
			for(int i = 0; i < m_joints.Length; i++)
			{
				if(m_joints[i].JointType == RobotClawJointType.Prismatic)
				{ // Extend length, rather than increase angle.
					m_joints[i].Length = Mathf.Lerp(m_joints[i].m_deployStartLength, m_joints[i].m_deployEndLength, u);
				}
				m_joints[i].ForwardsKinematics();
			}
			yield return 0;
		}
		// Snaps to the exact end length, because the last frame of the loop stops before t reaches
		// the full time.
		for(int i = 0; i < m_joints.Length; i++)
		{
			if(m_joints[i].JointType == RobotClawJointType.Prismatic)
			{ // Extend length, rather than increase angle.
				m_joints[i].Length = m_joints[i].m_deployEndLength;
			}
			m_joints[i].ForwardsKinematics();
		}
	}
	protected IEnumerator _Seek(GameObject target)
	{
		// Records the current pose before DoIK moves the joints, so the arm can be eased from here
		// to the solved pose.
		float[] startLengths = new float[m_joints.Length];
		for(int i = 0; i < m_joints.Length; i++)
		{
			startLengths[i] = m_joints[i].Length;
		}

		Quaternion[] startRotations = new Quaternion[m_joints.Length];
		for(int i = 0; i < m_joints.Length; i++)
		{
			startRotations[i] = m_joints[i].m_jointBase.transform.localRotation;
		}

		int ikCount = 0;
		// DoIK runs with a fixed step of 0.05 and writes the joint transforms. It stops when the
		// tip is within 2 units of the target or after 1000 steps, whichever comes first.
		while(ikCount < 1000 && Vector3.Distance(m_tip.transform.position, target.transform.position) > 2f)
		{ // Run the full IK solve now, until the tip reaches the target. Caps iteration count for safety.
			DoIK(target, 0.05f);
			++ikCount;
		}

		float[] endLengths = new float[m_joints.Length];
		for(int i = 0; i < m_joints.Length; i++)
		{
			endLengths[i] = m_joints[i].Length;
		}

		Quaternion[] endRotations = new Quaternion[m_joints.Length];
		for(int i = 0; i < m_joints.Length; i++)
		{
			endRotations[i] = m_joints[i].m_jointBase.transform.localRotation;
		}

		if(m_sfxSeek)
			AudioManager.PlaySFX(m_sfxSeek);

		// An abort ends the easing early and leaves the joints part-way between the two poses.
		for(float t = 0; t < m_deployTimeStage2 && !m_aborting; t += Time.deltaTime)
		{
			float u = Mathfx.SmoothStep01(t / m_deployTimeStage2);
			for(int i = 0; i < m_joints.Length; i++)
			{
				if(m_joints[i].JointType == RobotClawJointType.Prismatic)
				{ // Extend length, rather than increase angle.
					m_joints[i].Length = Mathf.Lerp(startLengths[i], endLengths[i], u);
				}
				if(m_joints[i].JointType == RobotClawJointType.Revolute)
				{
					// Slerp between the recorded rotations takes the shorter way round, and only
					// the z Euler angle is kept as the joint angle.
					m_joints[i].Angle = Quaternion.Slerp(startRotations[i], endRotations[i], u).eulerAngles.z;
				}
				m_joints[i].ForwardsKinematics();
			}
			yield return 0;
		}
	}
	protected IEnumerator _Rest()
	{
		// Eases back to the pose left by _Deploy: deploy-end lengths and deploy-start angles. It
		// ignores m_aborting, so it always runs for the full time.
		float[] startLengths = new float[m_joints.Length];
		for(int i = 0; i < m_joints.Length; i++)
		{
			startLengths[i] = m_joints[i].Length;
		}

		Quaternion[] startRotations = new Quaternion[m_joints.Length];
		for(int i = 0; i < m_joints.Length; i++)
		{
			startRotations[i] = m_joints[i].m_jointBase.transform.localRotation;
		}

		if(m_sfxRest)
			AudioManager.PlaySFX(m_sfxRest);

		for(float t = 0; t < m_deployTimeStage2; t += Time.deltaTime)
		{
			float u = Mathfx.SmoothStep01(t / m_deployTimeStage2);
			for(int i = 0; i < m_joints.Length; i++)
			{
				if(m_joints[i].JointType == RobotClawJointType.Prismatic)
				{ // Extend length, rather than increase angle.
					m_joints[i].Length = Mathf.Lerp(startLengths[i], m_joints[i].m_deployEndLength, u);
				}
				if(m_joints[i].JointType == RobotClawJointType.Revolute)
				{
					m_joints[i].Angle = Quaternion.Slerp(startRotations[i], Quaternion.Euler(0f, 0f, m_joints[i].m_deployStartAngle), u).eulerAngles.z;
				}
				m_joints[i].ForwardsKinematics();
			}
			yield return 0;
		}
	}
	protected IEnumerator _Undeploy()
	{
		if(m_sfxUndeploy)
			AudioManager.PlaySFX(m_sfxUndeploy);

		// Retracts the prismatic joints from the deploy-end length to the deploy-start length.
		for(float t = 0; t < m_deployTimeStage1; t += Time.deltaTime)
		{
			float u = Mathfx.SmoothStep01(t / m_deployTimeStage1);
			for(int i = 0; i < m_joints.Length; i++)
			{
				if(m_joints[i].JointType == RobotClawJointType.Prismatic)
				{ // Extend length, rather than increase angle.
					m_joints[i].Length = Mathf.Lerp(m_joints[i].m_deployEndLength, m_joints[i].m_deployStartLength, u);
				}
				m_joints[i].ForwardsKinematics();
			}
			yield return 0;
		}
		m_covering.PlayBackwards();
	}
	protected IEnumerator _Warn()
	{
		m_warningSprite.animation.Play();
		// Waits until the warning animation finishes or an abort arrives. On abort the animation
		// is stopped.
		while(m_warningSprite.animation.isPlaying && !m_aborting)
		{
			yield return 0;
		}
		if(m_aborting)
			m_warningSprite.animation.Stop();
	}
	/// <summary>
	/// One Jacobian-transpose step. A six-part error (position, then angle about z) is multiplied
	/// by the transposed Jacobian to give one change per joint.
	/// </summary>
	protected void DoIK(GameObject target, float timeStep)
	{
		// Calculate Jacobian.
		float[,] jacobian = GetTransposedJacobian();

		// Get position difference, and use it to set desired motion.
		Vector3 toTarget = target.transform.position - m_tip.transform.position;
		// The angular error is the difference in degrees between the direction from the tip to the
		// target and the direction opposite the target's localPosition. Mathfx.NormalizeAngle
		// normalises it before the weight is applied.
		Vector3 toTargetAngular = m_orientationWeight * new Vector3(0f, 0f, Mathfx.NormalizeAngle(180f / Mathf.PI * (Mathf.Atan2(toTarget.y, toTarget.x) - Mathf.Atan2(-target.transform.localPosition.y, -target.transform.localPosition.x))));

		// Calculate result of matrix multiply.
		float[] results = MatrixMultiply(jacobian, new float[]{ toTarget.x,toTarget.y,toTarget.z, toTargetAngular.x,toTargetAngular.y,toTargetAngular.z });

		// Apply results.
		for(int i = 0; i < m_joints.Length; i++)
		{
			if(m_joints[i].JointType == RobotClawJointType.Revolute)
			{
				// With m_maxSpeed 90 and timeStep 0.05, a revolute joint turns at most 4.5 degrees
				// per step. A prismatic length is clamped to its min and max instead.
				m_joints[i].Angle += Mathf.Clamp(results[i] * m_speed * m_joints[i].m_rate, -m_maxSpeed, m_maxSpeed) * timeStep;
			}
			else
			{
				m_joints[i].Length = Mathf.Clamp(m_joints[i].Length + results[i] * m_speed * m_joints[i].m_rate * timeStep, m_joints[i].m_minLength, m_joints[i].m_maxLength);
			}
			m_joints[i].ForwardsKinematics();
		}

		// Set the joint transformations.
		foreach(RobotClawJoint joint in m_joints)
		{
			// Writes each joint's angle to its base as a z rotation, and its length to the tip as
			// an offset along local x.
			joint.m_jointBase.transform.localRotation = Quaternion.Euler(0f, 0f, joint.Angle);
			joint.m_jointTip.transform.localPosition = new Vector3(joint.Length, 0f, 0f);
		}
	}
	protected float[,] GetTransposedJacobian()
	{
		// One row per joint and six columns: three linear, then three angular. Because it is
		// stored transposed, MatrixMultiply gives the joint changes directly. A joint of neither
		// type keeps a zero row and does not move.
		float[,] transposedJacobian = new float[m_joints.Length,6];
		for(int i = 0; i < m_joints.Length; i++)
		{
			if(m_joints[i].JointType == RobotClawJointType.Revolute)
			{
				// Rotation:
				Vector3 jAxis = new Vector3(0f, 0f, 1f);
				Vector3 rIJ_j0 = m_tip.transform.position - m_joints[i].m_jointBase.transform.position;
				// Shows how rotating about z moves the tip. For example, a base at the origin and
				// a tip at (1,0,0) give (0,1,0): turning the joint moves the tip along +y.
				Vector3 cross = Vector3.Cross(jAxis, rIJ_j0);
				transposedJacobian[i, 0] = cross.x;
				transposedJacobian[i, 1] = cross.y;
				transposedJacobian[i, 2] = cross.z;

				// Angular:
				transposedJacobian[i, 3] = jAxis.x;
				transposedJacobian[i, 4] = jAxis.y;
				transposedJacobian[i, 5] = jAxis.z;
			}
			if(m_joints[i].JointType == RobotClawJointType.Prismatic)
			{
				// Extending the joint moves the tip along the base's right axis and does not
				// change its angle.
				transposedJacobian[i, 0] = m_joints[i].m_jointBase.transform.right.x;
				transposedJacobian[i, 1] = m_joints[i].m_jointBase.transform.right.y;
				transposedJacobian[i, 2] = m_joints[i].m_jointBase.transform.right.z;

				transposedJacobian[i, 3] = 0;
				transposedJacobian[i, 4] = 0;
				transposedJacobian[i, 5] = 0;
			}
		}

		return transposedJacobian;
	}
	protected float[] MatrixMultiply(float[,] jacobian, float[] toTarget)
	{
		// Expects six entries in toTarget to match the Jacobian's columns.
		float[] results = new float[m_joints.Length];
		for(int i = 0; i < m_joints.Length; i++)
		{
			for(int j = 0; j < 6; j++)
			{
				results[i] += jacobian[i,j] * toTarget[j];
			}
		}
		return results;
	}
}
