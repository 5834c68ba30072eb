// Stand-in for Unity 4's Component, Behaviour, MonoBehaviour and coroutines.
using System;
using System.Collections;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject m_gameObject = GameObject.s_adding;
		internal bool m_awoken, m_enabledSent, m_started, m_destroying, m_queued;

		public GameObject gameObject { get { return m_gameObject; } }
		public Transform transform { get { return m_gameObject.transform; } }
		public Renderer renderer { get { return m_gameObject.renderer; } }
		public Collider collider { get { return m_gameObject.collider; } }
		public Animation animation { get { return m_gameObject.animation; } }
		public Camera camera { get { return m_gameObject.camera; } }
		public ParticleSystem particleSystem { get { return m_gameObject.particleSystem; } }

		public T GetComponent<T>() where T : Component { return m_gameObject.GetComponent<T>(); }
		public T[] GetComponents<T>() where T : Component { return m_gameObject.GetComponents<T>(); }
		public T GetComponentInChildren<T>() where T : Component { return m_gameObject.GetComponentInChildren<T>(); }
		public Component[] GetComponentsInChildren(Type type) { return m_gameObject.GetComponentsInChildren(type, false); }
		public T[] GetComponentsInChildren<T>() where T : Component { return m_gameObject.GetComponentsInChildren<T>(false); }

		public void SendMessage(string methodName) { m_gameObject.SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { m_gameObject.SendMessage(methodName, value, options); }
	}

	public class Behaviour : Component
	{
		internal bool m_enabled = true;
		public bool enabled
		{
			get { return m_enabled; }
			set { if (m_enabled == value) return; m_enabled = value; Engine.UpdateState(this); }
		}
	}

	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			var co = new Coroutine { m_owner = this, m_routine = routine };
			if (!m_gameObject.activeInHierarchy || m_destroyed)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				co.m_done = true;
				return co;
			}
			Engine.s_coroutines.Add(co);
			co.Step();
			return co;
		}

		public void StopAllCoroutines()
		{
			foreach (Coroutine c in Engine.s_coroutines) if (c.m_owner == this) c.m_done = true;
		}
	}

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_seconds;
		public WaitForSeconds(float seconds) { m_seconds = seconds; }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_owner;
		internal IEnumerator m_routine;
		internal bool m_done;
		internal int m_resumeFrame;
		internal float m_waitUntil;
		internal Coroutine m_waitFor;

		internal bool Ready
		{
			get
			{
				return !m_done && Time.frameCount >= m_resumeFrame && Time.time + 1e-4f >= m_waitUntil
					&& (m_waitFor == null || m_waitFor.m_done);
			}
		}

		internal void Step()
		{
			bool more;
			try { more = m_routine.MoveNext(); }
			catch (Exception e) { Debug.LogException(e); more = false; }
			if (!more)
			{
				m_done = true;
				foreach (Coroutine c in Engine.s_coroutines.ToArray())
					if (c.m_waitFor == this && !c.m_done) { c.m_waitFor = null; c.Step(); }
				return;
			}
			object y = m_routine.Current;
			m_resumeFrame = Time.frameCount + 1;
			// Only a WaitForSeconds or another Coroutine is waited on. Any other yielded object,
			// such as a WWW, just resumes on the next frame, whereas Unity waits for such an
			// instruction to complete.
			m_waitUntil = y is WaitForSeconds ? Time.time + ((WaitForSeconds)y).m_seconds : 0f;
			m_waitFor = y as Coroutine;
		}
	}
}
