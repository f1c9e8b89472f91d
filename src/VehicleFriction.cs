/*
 * Serializable group of four friction-related float settings, with no logic of its own.
 */
using UnityEngine;

[System.Serializable]
public class VehicleFriction
{
    public float forwardFriction;
    public float sidewaysFriction;
	
    public float deep;
	
	public float rollingFriction;
}
