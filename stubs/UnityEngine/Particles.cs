// Stand-in for Unity 4's ParticleSystem (Shuriken) and legacy ParticleEmitter: particle counts and arrays kept up to date lazily from Time.time; no drawing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public struct Particle
	{
		public Vector3 position;
		public Vector3 velocity;
		public float energy;
		public float startEnergy;
		public float size;
		public Color color;
	}

	public sealed class ParticleSystem : Component
	{
		public struct Particle
		{
			public Vector3 position;
			public Vector3 velocity;
			public float lifetime;
			public float startLifetime;
			public float size;
			public Color32 color;
		}

		public float duration = 5f;
		public bool loop = true;
		public bool playOnAwake = true;
		public float startLifetime = 5f;
		public float startSpeed = 5f;
		public float startSize = 1f;
		public Color startColor = Color.white;
		public float emissionRate = 10f;
		public bool enableEmission = true;
		public int maxParticles = 1000;
		public float playbackSpeed = 1f;
		[NonSerialized] List<Particle> m_particles = new List<Particle>();
		[NonSerialized] bool m_playing, m_paused;
		[NonSerialized] float m_elapsed, m_acc, m_last = Time.time;

		// Brings the particles up to Time.time.
		void Advance()
		{
			float dt = Time.time - m_last;
			m_last = Time.time;
			if (dt > 0f && !m_paused) Step(dt * playbackSpeed);
		}

		void Step(float dt)
		{
			for (int i = m_particles.Count - 1; i >= 0; i--)
			{
				Particle p = m_particles[i];
				p.lifetime -= dt;
				p.position += p.velocity * dt;
				if (p.lifetime <= 0f) m_particles.RemoveAt(i); else m_particles[i] = p;
			}
			if (!m_playing) return;
			float window = loop ? dt : Mathf.Clamp(duration - m_elapsed, 0f, dt);
			if (enableEmission && window > 0f)
			{
				m_acc += emissionRate * window;
				int n = (int)m_acc;
				m_acc -= n;
				for (int k = 0; k < n; k++) Add(dt - window * (k + 1) / n);
			}
			m_elapsed += dt;
			if (!loop && m_elapsed >= duration && m_particles.Count == 0) m_playing = false;
		}

		void Add(float age)
		{
			if (age >= startLifetime || m_particles.Count >= maxParticles) return;
			// In this stub every particle starts at the local origin and moves along +Z at
			// startSpeed with no gravity, ignoring the transform and any emitter shape, unlike
			// Unity, which spreads emission over the system's shape at its position.
			Vector3 v = Vector3.forward * startSpeed;
			m_particles.Add(new Particle { position = v * age, velocity = v, lifetime = startLifetime - age, startLifetime = startLifetime, size = startSize, color = startColor });
		}

		ParticleSystem[] Targets(bool withChildren) { return withChildren ? GetComponentsInChildren<ParticleSystem>() : new[] { this }; }

		public void Play() { Play(true); }
		public void Play(bool withChildren)
		{
			foreach (ParticleSystem s in Targets(withChildren))
			{
				s.Advance();
				if (!s.m_paused && !s.m_playing) { s.m_elapsed = 0f; s.m_acc = 0f; }
				s.m_paused = false;
				s.m_playing = true;
			}
		}

		public void Stop() { Stop(true); }
		public void Stop(bool withChildren) { foreach (ParticleSystem s in Targets(withChildren)) { s.Advance(); s.m_playing = s.m_paused = false; } }

		// Runs the system forward by t seconds (starting it if stopped), then leaves it paused.
		public void Simulate(float t) { Simulate(t, true); }
		public void Simulate(float t, bool withChildren)
		{
			foreach (ParticleSystem s in Targets(withChildren))
			{
				s.Advance();
				if (!s.m_playing) { s.m_playing = true; s.m_elapsed = 0f; s.m_acc = 0f; }
				s.Step(t);
				s.m_paused = s.m_playing;
			}
		}

		public bool IsAlive() { return IsAlive(true); }
		public bool IsAlive(bool withChildren)
		{
			foreach (ParticleSystem s in Targets(withChildren))
			{
				s.Advance();
				if ((s.m_playing && (s.loop || s.m_elapsed < s.duration)) || s.m_particles.Count > 0) return true;
			}
			return false;
		}

		public bool isPlaying { get { Advance(); return m_playing && !m_paused; } }
		public bool isStopped { get { Advance(); return !m_playing && !m_paused; } }
		public int particleCount { get { Advance(); return m_particles.Count; } }

		public void Emit(int count)
		{
			Advance();
			for (int i = 0; i < count; i++) Add(0f);
		}

		public int GetParticles(Particle[] particles)
		{
			Advance();
			int n = Math.Min(particles.Length, m_particles.Count);
			m_particles.CopyTo(0, particles, 0, n);
			return n;
		}

		// Particles whose lifetime is over are dropped.
		public void SetParticles(Particle[] particles, int size)
		{
			Advance();
			m_particles.Clear();
			for (int i = 0; i < Math.Min(size, particles.Length); i++) if (particles[i].lifetime > 0f) m_particles.Add(particles[i]);
		}

		void OnEnable() { m_last = Time.time; if (playOnAwake) Play(false); }
		void OnDisable() { m_playing = m_paused = false; m_particles.Clear(); }
	}

	public class ParticleEmitter : Component
	{
		public bool enabled = true;
		public bool emit = true;
		public float minSize = 0.1f, maxSize = 0.1f;
		public float minEnergy = 3f, maxEnergy = 3f;
		public float minEmission = 50f, maxEmission = 50f;
		public Vector3 worldVelocity, localVelocity;
		public bool useWorldSpace = true;
		[NonSerialized] List<Particle> m_particles = new List<Particle>();
		[NonSerialized] float m_acc, m_last = Time.time;

		void Advance()
		{
			float dt = Time.time - m_last;
			m_last = Time.time;
			if (dt > 0f) Step(dt);
		}

		void Step(float dt)
		{
			for (int i = m_particles.Count - 1; i >= 0; i--)
			{
				Particle p = m_particles[i];
				p.energy -= dt;
				p.position += p.velocity * dt;
				if (p.energy <= 0f) m_particles.RemoveAt(i); else m_particles[i] = p;
			}
			if (!emit || !enabled) return;
			m_acc += Random.Range(minEmission, maxEmission) * dt;
			int n = (int)m_acc;
			m_acc -= n;
			for (int k = 0; k < n; k++) Add(dt * (n - 1 - k) / n);
		}

		void Add(float age)
		{
			float energy = Random.Range(minEnergy, maxEnergy);
			if (age >= energy) return;
			Vector3 v = worldVelocity + transform.TransformDirection(localVelocity);
			if (!useWorldSpace) v = transform.InverseTransformDirection(v);
			Vector3 start = useWorldSpace ? transform.position : Vector3.zero;
			m_particles.Add(new Particle { position = start + v * age, velocity = v, energy = energy - age, startEnergy = energy, size = Random.Range(minSize, maxSize), color = Color.white });
		}

		public void Emit() { Emit(Mathf.RoundToInt(Random.Range(minEmission, maxEmission))); }

		public void Emit(int count)
		{
			Advance();
			for (int i = 0; i < count; i++) Add(0f);
		}

		public void Simulate(float deltaTime) { Advance(); Step(deltaTime); }

		public int particleCount { get { Advance(); return m_particles.Count; } }

		// Assigned particles whose energy is over are dropped.
		public Particle[] particles
		{
			get { Advance(); return m_particles.ToArray(); }
			set { Advance(); m_particles = new List<Particle>(Array.FindAll(value ?? new Particle[0], p => p.energy > 0f)); }
		}
	}
}
