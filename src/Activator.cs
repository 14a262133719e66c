/*
 * Turns on every GameObject in the assigned list when this component awakes.
 */
using System.Collections.Generic;
using UnityEngine;

public class Activator : MonoBehaviour
{
  public List<GameObject> list;

  void Awake()
  {
    foreach (GameObject _child in list)
    {
      _child.gameObject.SetActive(true);
    }
  }
}
