/*
 * Splits one chassis into left and right child chassis, acting as an axle with a partly lockable
 * differential. Commands go to both children; RPM is first multiplied by gearRatio and shared
 * according to the lock. Readings come back summed (forward, sideways, feedback, rolling friction,
 * ground count) or averaged (ground RPM, suspension distance, difference velocity). Each physics
 * step it also feeds each side's stabilizer the other side's suspension distance. Because it is
 * itself a VehicleChassis, it can be nested or used directly as a controller's chassis.
 */
using UnityEngine;

public class VehicleDifferential : VehicleChassis
{
    public VehicleChassis left;
    public VehicleChassis right;

    /// <summary>
    /// 1 forces equal RPM on both sides, and lower values let a side drift further toward its own
    /// ground RPM. Start clamps values set outside the inspector range.
    /// </summary>
    [Range(0, 1)]
    public float differentialLock;

    /// <summary>
    /// Anti-roll strength; 0 turns it off.
    /// </summary>
    public float stabilizer = 0;

    public float gearRatio = 1;

    private void Start()
    {
        differentialLock = Mathf.Clamp(differentialLock, 0, 1);
    }

    private void FixedUpdate()
    {
        if (stabilizer > 0 && left != null && right != null)
        {
            // Skipped unless both sides touch the ground.
            if (left.GroundCount() == 0 || right.GroundCount() == 0) return;

            // Each side gets the opposite side's suspension distance, which links the two sides.
            left.Stabilizer(stabilizer, right.GetSuspensionDistance());
            right.Stabilizer(stabilizer, left.GetSuspensionDistance());
        }
    }
        
    public override void SetRPM(float value)
    {
        value *= gearRatio;

        // Fully locked, or only one side connected: each side gets exactly the same RPM.
        if (differentialLock == 1 || left == null || right == null)
        {
            if (left != null)
                left.SetRPM(value);

            if (right != null)
                right.SetRPM(value);
        }
        else
        {
            if (left != null && right != null)
            {
                // Zero drive, in neutral or while shifting, reaches both wheels unchanged.
                if (value == 0)
                {
                    left.SetRPM(0);
                    right.SetRPM(0);

                    return;
                }

                float forward_l = Mathf.Abs(left.GetForwardValue());
                float forward_r = Mathf.Abs(right.GetForwardValue());

                // The side with more forward grip moves toward its own ground RPM by (1 - lock) of
                // the gap, and the other side moves the same amount the other way, so both still
                // average to value. For example, value 100, lock 0.5 and left ground RPM 140 give
                // c 20, left 120 and right 80.
                if (forward_l > forward_r)
                {
                    float c = (left.GetGroundRPM() - value) * (1 - differentialLock);

                    left.SetRPM(value + c);
                    right.SetRPM(value - c);
                }
                else if (forward_l < forward_r)
                {
                    float c = (right.GetGroundRPM() - value) * (1 - differentialLock);

                    left.SetRPM(value - c);
                    right.SetRPM(value + c);
                }
                else
                {
                    // Equal grip means no split.
                    left.SetRPM(value);
                    right.SetRPM(value);
                }
            }
        }

    }

    public override void SetSteer(float value)
    {
        if (left != null)
            left.SetSteer(value);

        if (right != null)
            right.SetSteer(value);
    }

    public override void Brake(float value)
    {
        if (left != null)
            left.Brake(value);

        if (right != null)
            right.Brake(value);
    }

    public override void Handbrake(bool value)
    {
        if (left != null)
            left.Handbrake(value);

        if (right != null)
            right.Handbrake(value);
    }

    /// <summary>
    /// Forwarded unchanged to both sides.
    /// </summary>
    public override void Stabilizer(float power, float distance)
    {
        if (left != null)
            left.Stabilizer(power, distance);

        if (right != null)
            right.Stabilizer(power, distance);
    }

    public override float GetDifferenceVelocity()
    {
        // Averages only the sides reporting a non-zero value. If just one does, its value is
        // returned; otherwise the result is 0.
        if (left != null && left.GetDifferenceVelocity() != 0 && right != null && right.GetDifferenceVelocity() != 0)
        {
            return (left.GetDifferenceVelocity() + right.GetDifferenceVelocity()) / 2;
        }

        if (left != null && left.GetDifferenceVelocity() != 0)
            return left.GetDifferenceVelocity();

        if (right != null && right.GetDifferenceVelocity() != 0)
            return right.GetDifferenceVelocity();

        return 0;
    }

    public override float GetForwardValue()
    {
        float value = 0;

        if (left != null)
            value += left.GetForwardValue();

        if (right != null)
            value += right.GetForwardValue();

        return value;
    }

    public override float GetSidewaysValue()
    {
        float value = 0;

        if (left != null)
            value += left.GetSidewaysValue();

        if (right != null)
            value += right.GetSidewaysValue();

        return value;
    }

    public override float GetEngineFeedback()
    {
        float value = 0;
        if (left != null)
            value += left.GetEngineFeedback();

        if (right != null)
            value += right.GetEngineFeedback();

        return value;
    }

    public override float GetGroundRPM()
    {
        // If left is missing, right's value is used.
        if (left != null && right != null)
        {
            return (left.GetGroundRPM() + right.GetGroundRPM()) / 2;
        }

        if (left != null)
            return left.GetGroundRPM();
        else
            return right.GetGroundRPM();
    }

    public override float GetRollingFriction()
    {
        float value = 0;

        if (left != null)
            value += left.GetRollingFriction();

        if (right != null)
            value += right.GetRollingFriction();

        return value;
    }

    public override float GetSuspensionDistance()
    {
        if (left != null && right != null)
        {
            return (left.GetSuspensionDistance() + right.GetSuspensionDistance()) / 2;
        }

        if (left != null)
            return left.GetSuspensionDistance();
        else
            return right.GetSuspensionDistance();
    }

	/// <summary>
	/// Summed, so the controller treats the car as grounded while any wheel touches.
	/// </summary>
	public override int GroundCount()
	{
        int value = 0;

        if (left != null)
            value += left.GroundCount();

        if (right != null)
            value += right.GroundCount();

        return value;
    }

}
