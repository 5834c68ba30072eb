/*
 * A serializable element that pairs a meta-state id with a GameObject, so arrays of it can be kept
 * in step by MetaState.StandardSync.
 */
using System;
using UnityEngine;

[Serializable]
public class LinkedGameObject : IMetaStateLinked
{
  [SerializeField]
  protected int m_id;
  [SerializeField]
  protected GameObject m_gameObject;

  public int StateID
  {
    get
    {
      return m_id;
    }
    set
    {
      m_id = value;
    }
  }

  public GameObject GameObject
  {
    get
    {
      return m_gameObject;
    }
    set
    {
      m_gameObject = value;
    }
  }
}
