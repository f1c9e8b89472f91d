/*
 * Serializable set of vehicle tuning values that the inspector edits inline, with the force
 * position fields under their own heading.
 */
using UnityEngine;

[System.Serializable]
public class VehicleBody 
{
    public Transform centerOfMass;
    public float steer;
    public float steerSpeed;
    public float motor;
    public float maxSpeed;
    public float flightStabilizer;
	[Header("Force Position")]
    public Vector3 forwardPosition;
    public Vector3 sidewaysPosition;
    public AnimationCurve forwardFriction;
    public AnimationCurve sidewaysFriction;
}
