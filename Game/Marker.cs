/*
 * Holds three inspector-editable float values and has no behavior of its own.
 */
using System;
using Boo.Lang.Runtime;
using UnityEngine;

[Serializable]
public class Marker : MonoBehaviour
{
    public float topl;
    
    public float midl;
    
    public float botl;
    
    public Marker()
    { }
    
    public void Main()
    { }
}
