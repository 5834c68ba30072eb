using UnityEngine;

/// <summary>
/// Custom mesh particle emitter: an emitter that emits from a provided mesh
/// </summary>
[AddComponentMenu("Particles/Custom Mesh Particle Emitter")]
public class CustomMeshParticleEmitter : MonoBehaviour
{
	/// <summary>
	/// mesh source
	/// </summary>
	public MeshFilter m_meshLink;

	/// <summary>
	/// mesh source (alternative)
	/// </summary>
	public MeshCollider m_colliderLink;

	/// <summary>
	/// _unit area
	/// </summary>
	public float m_unitArea;

	/// <summary>
	/// _emit
	/// </summary>
	public bool m_emit = true;



	/// <summary>
	/// _mesh
	/// </summary>
	protected Mesh m_mesh;

	/// <summary>
	/// _total area
	/// </summary>
	protected float m_totalArea;

	/// <summary>
	/// _cumulative area m/nf t/i
	/// </summary>
	protected float[] m_cumulativeArea;

	/// <summary>
	/// _emitter
	/// </summary>
	protected ParticleEmitter m_emitter;

	/// <summary>
	/// The particle system that we use to emit particles.
	/// </summary>
	protected ParticleSystem m_system;

	/// <summary>
	/// _particles to emit f/n emit
	/// </summary>
	protected float m_particlesToEmit;

	/// <summary>
	/// Number of unhandled particles when dealing with the particle system.
	/// </summary>
	protected int m_unhandledSystemParticles;

	/// <summary>
	/// Amount of time to simulate the particle system.
	/// </summary>
	protected float m_unhandledSystemTime;

	/// <summary>
	/// Use this for local in system emitter.
	/// Use force otherwise.
	/// </summary>
	public bool m_systemLocalSpace;
	
	/// <summary>
	/// simulates by a timeStep
	/// </summary>
	/// <param name="deltaTime"></param>
	public void Simulate(float deltaTime)
	{
		// Manual stepping also simulates the emitter now, or queues the time for the system's
		// LateUpdate.
		Simulate(deltaTime, true);
	}

	/// <summary>
	/// simulates by a timeStep
	/// </summary>
	/// <param name="deltaTime"></param>
	/// <param name="simEmitter">If the emitter should be simulated as well,
	/// or Update will take care of that</param>
	protected void Simulate(float deltaTime, bool simEmitter)
	{
		// While emission is off nothing is sampled and the fractional carry stays untouched.
		if (m_emit)
		{
			if (m_mesh == null)
			{
				// The mesh may not have been available at Awake, so it is looked up again here,
				// and the stats are computed only once it is found.
				if (m_meshLink != null)
					m_mesh = m_meshLink.mesh;
				else if (m_colliderLink != null)
					m_mesh = m_colliderLink.sharedMesh;

				if (m_mesh == null)
				{
					Debug.LogWarning("Mesh Unrecoverable! Particles will not be emitted", this);
					return;
				}
				else
				{
					CalcMeshStats();
				}
			}
			
			// A mesh with no triangles gives an empty array, and there is nothing to sample from.
			if (m_cumulativeArea.Length == 0) return;

			// When both components are present, the emitter wins and the particle system is never
			// driven.
			if (m_emitter)
			{
				SimEmitter(deltaTime, simEmitter);
			}
			else if (m_system)
			{
				SimSystem(deltaTime, simEmitter);
			}
		}
	}

	/// <summary>
	/// Initializes the emitter.
	/// </summary>
	void Awake() {
		m_emitter = GetComponent<ParticleEmitter>();
		m_system = GetComponent<ParticleSystem>();

		//check to see we can get a mesh for our shape
		if (m_meshLink != null)
		{
			m_mesh = m_meshLink.mesh;
			// Vertices are mapped through this object's transform, so it is expected to sit below
			// the mesh's object.
			if (!transform.IsChildOf(m_meshLink.transform))
			{
				Debug.LogWarning("CustomMeshParticleEmitter is not child of mesh specifier", this);
			}
		}
		else if (m_colliderLink != null)
		{
			m_mesh = m_colliderLink.sharedMesh;
			if (!transform.IsChildOf(m_colliderLink.transform))
			{
				Debug.LogWarning("CustomMeshParticleEmitter is not child of mesh specifier", this);
			}
		}

		//if we have the mesh, we activate the stats we need for the rest of the calculation
		if (m_mesh != null)
			CalcMeshStats();
	}

	/// <summary>
	/// Using Update for emitter.
	/// </summary>
	void Update()
	{
		// Passing false lets Unity step the emitter itself and stores no system time.
		Simulate(Time.deltaTime, false);
	}

	/// <summary>
	/// Using LateUpdate for particle system.
	/// </summary>
	void LateUpdate()
	{
		if (m_system)
		{
			// This runs after Update's Emit, so particles emitted this frame are already in the
			// system when they are placed on the mesh.
			SimSystemLate();
		}
	}

	/// <summary>
	/// calibrates triArea s/t such that cumulative area [length-1] gives sum
	/// of all tri areas and fills in the cumulativeArea array so it maps
	/// tri-indices to cumulative area
	/// </summary>
	protected void CalcMeshStats()
	{
		//set to amount of triangles
		m_cumulativeArea = new float[m_mesh.triangles.Length/3];
		
		//reset total area
		m_totalArea = 0;
		
		//go through all the triangles
		for (int i = 0; i < m_mesh.triangles.Length; i += 3)
		{
			//get the points of the triangle
			Vector3 a = m_mesh.vertices[m_mesh.triangles[i]];
			Vector3 b = m_mesh.vertices[m_mesh.triangles[i+1]];
			Vector3 c = m_mesh.vertices[m_mesh.triangles[i+2]];
			
			//calc the area
			float area = Mathfx.TriangleArea(a, b, c);
			
			//accumulate the area
			m_totalArea += area;
			
			//save the area
			//to the cumulative area array	          (i % 3 == 0)
			m_cumulativeArea[i/3] = m_totalArea;
		}
	}

	/// <summary>
	/// Simulates the emitter.
	/// </summary>
	/// <param name="deltaTime"></param>
	/// <param name="simEmitter"></param>
	protected void SimEmitter(float deltaTime, bool simEmitter)
	{
		//calculate how many particles we need to emit
		if (m_unitArea != 0)
		{
			// The rate is per unit area, e.g. 10 per second with total area 4 and unit area 2
			// gives 20 per second.
			m_particlesToEmit += deltaTime * Random.Range(m_emitter.minEmission, m_emitter.maxEmission)
										   * (m_totalArea / m_unitArea);
		}
		else
		{
			m_particlesToEmit += deltaTime * Random.Range(m_emitter.minEmission, m_emitter.maxEmission);
		}
		
		//we must emit whole particles
		int particlesToActuallyEmit = Mathf.FloorToInt(m_particlesToEmit);
		
		//save the float
		m_particlesToEmit -= particlesToActuallyEmit;
		
		//emit the integer amount of particles
		m_emitter.Emit(particlesToActuallyEmit);
		
		//get the particles
		Particle[] parts = m_emitter.particles;
		
		//walk through the accumulated particles
		for (int i = parts.Length - particlesToActuallyEmit; i < parts.Length; i++)
		{
			//get a random triangle index
			int triIndex = RandomTriangleIndex();
			
			//find a random point in the triangle
			parts[i].position = Randomx.PointInTriangle(m_mesh.vertices[m_mesh.triangles[triIndex * 3]],
														m_mesh.vertices[m_mesh.triangles[triIndex * 3 + 1]],
														m_mesh.vertices[m_mesh.triangles[triIndex * 3 + 2]]);
			//account for transform
			if (m_emitter.useWorldSpace)
				//check for world space
				parts[i].position = transform.TransformPoint(parts[i].position);
			else
				//otherwise it just scale by local scale
				parts[i].position = Vector3.Scale(parts[i].position, transform.lossyScale);
		}
		
		//insert the particles
		m_emitter.particles = parts;
		
		//if we need to simulate the emitter right now
		if (simEmitter)
			m_emitter.Simulate(deltaTime);
	}

	/// <summary>
	/// Simulates the particle system.
	/// </summary>
	/// <param name="deltaTime"></param>
	/// <param name="simEmitter"></param>
	protected void SimSystem(float deltaTime, bool simEmitter)
	{
		//calculate how many particles we need to emit
		
		//how many particles per unit area?
		if (m_unitArea != 0)
		{
			// The rate is per unit area, e.g. rate 10 with total area 4 and unit area 2 gives 20
			// per second.
			m_particlesToEmit += deltaTime * m_system.emissionRate * (m_totalArea / m_unitArea);
		}
		else
		{
			m_particlesToEmit += deltaTime * m_system.emissionRate;
		}
		
		//make sure we emit the right number of particles
		int particlesToActuallyEmit = Mathf.FloorToInt(m_particlesToEmit);
		// Only whole particles are emitted and the fraction carries over, so 0.3 per frame gives
		// one particle every few frames.
		m_particlesToEmit -= particlesToActuallyEmit;
		
		// These are repositioned in LateUpdate as the last entries of the particle array.
		m_unhandledSystemParticles += particlesToActuallyEmit;
		m_system.Emit(particlesToActuallyEmit);
		
		//need to simulate the emitter?
		if (simEmitter)
		{
			// Time is collected rather than simulated now, so it can run after the new particles
			// are repositioned.
			m_unhandledSystemTime += deltaTime;
		}
	}

	/// <summary>
	/// Simulates particle system particles.
	/// </summary>
	protected void SimSystemLate()
	{
		// Get particles.
		var parts = new ParticleSystem.Particle[m_system.particleCount];
		m_system.GetParticles(parts);
		
		//walk through the accumulated particles
		for (int i = Mathf.Max(0, parts.Length - m_unhandledSystemParticles); i < parts.Length; i++)
		{
			//get a random triangle index
			int triIndex = RandomTriangleIndex();
			
			//find a random point in the triangle
			parts[i].position = Randomx.PointInTriangle(m_mesh.vertices[m_mesh.triangles[triIndex * 3]],
														m_mesh.vertices[m_mesh.triangles[triIndex * 3 + 1]],
														m_mesh.vertices[m_mesh.triangles[triIndex * 3 + 2]]);
			//account for transform
			if (!m_systemLocalSpace)
				//check for world space
				parts[i].position = transform.TransformPoint(parts[i].position);
			else
				//otherwise it just scale by local scale
				parts[i].position = Vector3.Scale(parts[i].position, transform.lossyScale);
		}
		
		//insert the particles
		m_system.SetParticles(parts, parts.Length);
		
		// This is cleared so that older particles are not moved again next frame.
		m_unhandledSystemParticles = 0;
		
		//if we need to simulate the emitter right now
		if (m_unhandledSystemTime > 0)
		{
			// Simulate leaves the system paused, which is why Play follows.
			m_system.Simulate(m_unhandledSystemTime);
			m_unhandledSystemTime = 0;
			m_system.Play();
		}
	}

	/// <summary>
	/// prandoms the triangle index.
	/// </summary>
	/// <returns>a random triangle index</returns>
	private int RandomTriangleIndex()
	{
		//get what a random area is
		float areaToFind = Random.Range(0, m_totalArea);
		
		//binary search the cumulative areas for the triangle holding that area
		int low = 0;
		// This finds the first triangle whose cumulative area reaches the target, so triangles are
		// picked in proportion to their area. For areas 2, 3 and 5 (cumulative 2, 5, 10), a target
		// of 6 lands on index 2.
		int high = m_cumulativeArea.Length;
		int middle = (high - low) / 2 + low;
		while (true)
		{
			if (m_cumulativeArea[middle] >= areaToFind)
			{
				// The previous entry is below the target, so this is the first index that reaches
				// it.
				if (middle == 0 || m_cumulativeArea[middle - 1] < areaToFind)
					return middle;

				high = middle;
			}
			else
			{
				low = middle;
			}

			middle = (high - low) / 2 + low;
		}
	}
}
