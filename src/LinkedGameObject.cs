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
      return this.m_id;
    }
    set
    {
      this.m_id = value;
    }
  }

  public GameObject GameObject
  {
    get
    {
      return this.m_gameObject;
    }
    set
    {
      this.m_gameObject = value;
    }
  }
}
