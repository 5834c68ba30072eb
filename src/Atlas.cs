/*
 * Creates one Material per SpriteMaterial value on first request, using that value's shader and
 * this atlas's texture, and caches it for later calls.
 */
using UnityEngine;

public class Atlas : ScriptableObject
{
	public Texture2D texture;

	public string hash;

	protected Material[] m_materials;

	public Material GetMaterial(SpriteMaterial m)
	{
		int index = (int)m;
		// If Sprite.ShaderCount has changed, the cache is replaced and every material made earlier
		// is dropped.
		if (m_materials == null || m_materials.Length != Sprite.ShaderCount)
		{
			m_materials = new Material[Sprite.ShaderCount];
		}
		if (m_materials[index] == null)
		{
			m_materials[index] = new Material(Sprite.GetShaderForMaterial(m));
			m_materials[index].mainTexture = texture;
			m_materials[index].name = name + ": " + m;
		}
		return m_materials[index];
	}
}
