/*
 * Abstract wheel-set interface that VehicleController drives every physics step: steer, wheel RPM
 * and braking go in, while forward, sideways, rolling-friction and engine-feedback values and
 * ground contact come back.
 */
using UnityEngine;

public abstract class VehicleChassis : MonoBehaviour
{
    public string id;

    public abstract void SetRPM(float value);
    public abstract void SetSteer(float value);
    public abstract void Brake(float value);
    public abstract void Handbrake(bool value);

    public abstract void Stabilizer(float power, float distance);

    public abstract float GetDifferenceVelocity();
    public abstract float GetForwardValue();
    public abstract float GetSidewaysValue();
    public abstract float GetEngineFeedback();
    public abstract float GetRollingFriction();

    public abstract float GetGroundRPM();
	public abstract float GetSuspensionDistance();
	public abstract int GroundCount();

}
