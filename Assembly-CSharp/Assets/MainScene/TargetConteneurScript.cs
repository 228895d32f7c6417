/*
 * Holds a list of transforms assigned in the Unity inspector.
 */
using System.Collections.Generic;
using UnityEngine;

public class TargetConteneurScript : MonoBehaviour
{
    public List<Transform> targetList = new List<Transform>();

}
