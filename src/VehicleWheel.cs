/*
 * Simulates one raycast wheel. FixedUpdate casts downward, pushes the Rigidbody found on this
 * object or an ancestor with a spring and damper, and places the optional visual model. The
 * vehicle drives it through the VehicleChassis overrides: SetRPM compares the forward speed
 * measured from the wheel's movement with the driven speed to get slip, friction and engine
 * feedback, which the query overrides return. Brake input waits in brakeValue until the next
 * SetRPM uses and clears it. Update lays skid marks while slip is high, chaining them through
 * skidmarkID.
 */
using UnityEngine;

public class VehicleWheel : VehicleChassis
{
    public VehicleController vehicle;

    public float wheelRadius;
    public float suspensionDistance;
    public float spring;
    public float damper;
    /// <summary>
    /// Height of the visual bounce, scaled by speed.
    /// </summary>
    public float bumping;

    /// <summary>
    /// Degrees the visual model tilts about the forward axis as the suspension moves;
    /// rotationCenterPos is the compression fraction with no tilt.
    /// </summary>
    public float suspensionRotation;
    public float rotationCenterPos;

    /// <summary>
    /// Steering multiplier; 0 leaves this wheel unsteered.
    /// </summary>
    public float steer;
    public bool motor;
    public bool brake;
    public bool handbrake;

    public VehicleFriction vehicleFriction;
    public Transform visual;

    public float skidmarkWidth;

    new Rigidbody rigidbody;

    RaycastHit hit;
    bool touchGround;
    /// <summary>
    /// Compression fraction from 0 (extended or airborne) to 1; lastDistance only updates while
    /// grounded and feeds the damper.
    /// </summary>
    float distance;
    float lastDistance;

    float steerAngle;
    /// <summary>
    /// Accumulated spin of the visual model in degrees.
    /// </summary>
    float rot;

    /// <summary>
    /// Wheel radius times 2π/60, so RPM times this is surface speed: radius 0.35 gives 0.0367, and
    /// 1000 RPM gives 36.7 m/s.
    /// </summary>
    float rpmValue;
    float groundRPM;
    float diffVelocity;
    float forwardValue;
    float engineFeedback;
    float brakeValue;
    bool handbrakeValue;

    Vector3 lastPosition;

    Vector2 wheelVelocity;

    /// <summary>
    /// Running index of this wheel's last skid mark, or -1 to start a new strip.
    /// </summary>
    int skidmarkID = -1;

    Vector3 hitPoint;
    float time;

    void Start()
    {
        GameObject move = gameObject;

        // Searches this object and then its ancestors, up to 100 levels, for the Rigidbody that
        // suspension forces act on.
        for (int i = 0; i < 100; i++)
        {
            rigidbody = move.GetComponent<Rigidbody>();
            if (rigidbody == null)
            {
                move = move.transform.parent.gameObject;
                continue;
            }
            break;
        }

        rpmValue = wheelRadius * 0.10472f;
        rotationCenterPos = Mathf.Clamp(rotationCenterPos, 0, 1);
        lastPosition = transform.position;
    }

    void FixedUpdate()
    {
        distance = 0;
        // Forward speed from the displacement along the wheel's forward axis since the last
        // physics step.
        wheelVelocity.y = Vector3.Dot(gameObject.transform.position - lastPosition,
                                      gameObject.transform.forward) / Time.fixedDeltaTime;
        lastPosition = gameObject.transform.position;

        bool castResult = Physics.Raycast(transform.position,
                                          -transform.up,
                                          out hit,
                                          suspensionDistance + wheelRadius);

        Vector3 hitDown = Vector3.zero;
        float hitDistance = 0;

        if (castResult)
        {
            // Moving the contact down by the friction's depth lengthens hitDistance, so it can
            // exceed the ray length and is checked again below.
            hitDown = hit.point - transform.up * vehicleFriction.deep;
            hitDistance = Vector3.Distance(hitDown, transform.position);

            hitPoint = hitDown;
        }

        // Only colliders tagged "ground" carry the wheel; any other hit is handled like no hit at
        // all.
        if ((castResult) &&
            (hitDistance <= suspensionDistance + wheelRadius) &&
            (hit.collider.tag == "ground"))
        {
            float speedRatio = Mathf.Min(vehicle.GetSpeed() / vehicle.body.maxSpeed, 1);

            // Phase of the visual bounce, advancing faster with speed at a random rate each step.
            time += Random.Range(25f, 40f) * speedRatio * Time.fixedDeltaTime;

            if (visual != null)
            {
                visual.transform.position = hitDown + transform.up * 
                    (wheelRadius + (bumping * speedRatio * Mathf.Sin(time)));
            }
            touchGround = true;

            // Example: suspension 0.2, radius 0.3 and hitDistance 0.4 give 1 − 0.4/0.5 = 0.2.
            distance = 1 - hitDistance / (suspensionDistance + wheelRadius);
            distance = distance < 0 ? 0 : distance;

            float force = distance * spring;
            float damp = ((distance - lastDistance) * damper);

            lastDistance = distance;

            // Scaling by mass makes spring and damper act as accelerations, so tuning does not
            // depend on vehicle mass.
            rigidbody.AddForceAtPosition(transform.up * (force + damp) * rigidbody.mass, transform.position);
        } 
        else
        {
            if (visual != null)
            {
                visual.transform.position = transform.position - transform.up * suspensionDistance;
            }
            touchGround = false;
        }

        if (visual != null)
        {
            visual.transform.rotation = transform.rotation * Quaternion.Euler(rot, steerAngle, 0);

            if (suspensionRotation != 0)
            {
                float factor = 0;
                // Maps compression to −1..1 around rotationCenterPos; with centre 0.5, distance
                // 0.75 gives 0.5. With distance in 0..1 and the centre clamped, neither branch
                // divides by zero.
                if (distance > rotationCenterPos)
                {
                    factor = (distance - rotationCenterPos) / (1 - rotationCenterPos);
                }
                else if (distance < rotationCenterPos)
                {
                    factor = (distance - rotationCenterPos) / rotationCenterPos;
                }
                visual.transform.RotateAround(transform.position, transform.forward, factor * suspensionRotation);
            }
        }
    }

    public void Update()
    {
        // Marks appear while slip per step exceeds 0.1, at an intensity of the excess capped at
        // 0.2; with a 0.02 s step, diffVelocity 7.5 gives 0.05. Any frame below the threshold
        // resets the chain.
        if ((Skidmarks.instance != null) &&
            (touchGround) &&
            (Mathf.Abs(diffVelocity) * Time.fixedDeltaTime > 0.1f))
        {
            skidmarkID = Skidmarks.instance.AddSkidMark((visual != null) ? visual.transform.position - transform.up * wheelRadius : hitPoint,
                transform.up, Mathf.Min(Mathf.Abs(diffVelocity) * Time.fixedDeltaTime - 0.1f, 0.2f), skidmarkID, skidmarkWidth);
        }
        else
        {
            skidmarkID = -1;
        }
    }

    #region COMMAND
    /// <summary>
    /// Pushes toward a target compression with a signed square of the error: at 0.6 against a
    /// target of 0.4 it adds 0.04 × power upward, and below the target it pulls down.
    /// </summary>
    public override void Stabilizer(float power, float distance)
    {
        if (touchGround)
        {
            float value = this.distance - distance;
            value = value < 0 ? value * (-value) : value * value;
            rigidbody.AddForceAtPosition(transform.up * value * power * rigidbody.mass, transform.position);
        }
    }

    public override void SetSteer(float value)
    {
        if (steer != 0)
        {
            steerAngle = Mathf.Lerp(steerAngle, value * steer, 10 * Time.fixedDeltaTime);
        }
    }

    public override void SetRPM(float wheelRPM)
    {
        float newWheelRPM = wheelRPM;

        // The tiny nonzero RPM keeps the motor branch running, so slip is measured against an
        // almost stopped wheel; full brake likewise leaves 0.0001.
        if (handbrakeValue)
        {
            newWheelRPM = 0.0001f;
        }

        if (brakeValue > 0)
        {
            newWheelRPM = 0.0001f + newWheelRPM * (1 - brakeValue);
        }

        engineFeedback = 0;
        diffVelocity = 0;
        forwardValue = 0;
        groundRPM = wheelVelocity.y / rpmValue;

        if ((motor) && (newWheelRPM != 0))
        {
            // RPM × 6 is degrees per second, since one revolution is 360 degrees and a minute is
            // 60 seconds.
            rot += newWheelRPM * 6 * Time.fixedDeltaTime;

            // Positive when the ground moves faster than the driven wheel surface.
            diffVelocity = wheelVelocity.y - newWheelRPM * rpmValue;

            if (touchGround)
            {
                // The body's curve, read at slip per step, scales the friction; the sign follows
                // diffVelocity.
                forwardValue = vehicleFriction.forwardFriction *
                    vehicle.body.forwardFriction.Evaluate(Mathf.Abs(diffVelocity) * Time.fixedDeltaTime);

                forwardValue = diffVelocity > 0 ? forwardValue : -forwardValue;

                // With the handbrake alone brakeValue is 0, so the feedback is zero.
                if ((handbrakeValue) || (brakeValue > 0))
                {
                    engineFeedback = -forwardValue * brakeValue;
                }
                else
                {
                    engineFeedback = forwardValue;
                }
            }
        }
        else
        {
            // Wheels without drive spin at the speed measured over the ground.
            rot += groundRPM * 6 * Time.fixedDeltaTime;
        }

        // Brake must be called again before each SetRPM, or braking stops.
        brakeValue = 0;
    }

    public override void Brake(float value)
    {
        if (brake)
        {
            value = value > 1 ? 1 : value < 0 ? 0 : value;
            brakeValue = value;
        }
    }

    public override void Handbrake(bool value)
    {
        if (handbrake)
        {
            handbrakeValue = value;
        }
    }
    #endregion

    #region QUERY
    public override float GetRollingFriction()
    {
        return touchGround ? vehicleFriction.rollingFriction : 0;
    }

    public override float GetSuspensionDistance()
    {
        return distance;
    }

    public override float GetGroundRPM()
    {
        return groundRPM;
    }

    public override float GetDifferenceVelocity()
    {
        return diffVelocity;
    }

    public override float GetForwardValue()
    {
        return forwardValue;
    }

    public override float GetSidewaysValue()
    {
        return vehicleFriction.sidewaysFriction;
    }

    public override float GetEngineFeedback()
    {
        return engineFeedback;
    }

    /// <summary>
    /// Gives 1 or 0, so the vehicle can sum grounded wheels.
    /// </summary>
    public override int GroundCount()
    {
        return touchGround ? 1 : 0;
    }

    public Vector3 GetHitPoint()
    {
        return hitPoint;
    }
    #endregion
}
