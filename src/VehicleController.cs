/*
 * Drives a Rigidbody car from player touch or tilt input, or from waypoint-following bot logic.
 * Each FixedUpdate reads throttle and steering and chooses forward drive, reverse or braking. It
 * then runs the engine and then the gearbox, and passes the resulting wheel RPM and steer to the
 * chassis. It reads the chassis' forward, sideways and rolling values back and turns them into
 * velocity changes on the Rigidbody; off the ground it uses drag and a flight stabilizer instead.
 * Collisions add a decaying yaw push, sparks and sounds, and waypoint triggers advance the target
 * the car turns toward. Start must run first, since it fetches the Rigidbody and the first
 * waypoint.
 */
using UnityEngine;

public class VehicleController : MonoBehaviour
{
    public bool isBot;

    public VehicleBody body;
	
    public VehicleEngine engine;
    public VehicleGearbox gearbox;
    public VehicleChassis chassis;

    public ParticleSystem dustParticle;    

    public GameObject shadowProjector;
    public ParticleSystem nitroParticle;
    public ParticleSystem sparksParticle;
    public AudioSource driftSound;

    public AudioSource nitroSound;

    public AudioSource crashSound;
    
    /// <summary>
    /// Fetched in Start; every physics call below assumes it is set.
    /// </summary>
    private new Rigidbody rigidbody;

    /// <summary>
    /// Signed forward speed in km/h, positive when moving forward. It is refreshed part-way through
    /// FixedUpdate, so the input branches at the top of the step still see the previous step's
    /// value.
    /// </summary>
    private float speed;
    /// <summary>
    /// Current steering value, ramped by body.steerSpeed and clamped to body.steer scaled by speed.
    /// It also sets the yaw rate applied at the start of the next step.
    /// </summary>
    private float steer;
    /// <summary>
    /// Speed-based steering factor between 0.25 and 1, reset to 1 every step.
    /// </summary>
    private float steerMax = 1;

    private bool handbrake;

    private bool isGround = true;
    /// <summary>
    /// Until GoGoGo is called, input reads as zero and the brakes are held.
    /// </summary>
    private bool started = false;

    /// <summary>
    /// Touch steering and throttle, each -1, 0 or 1, set by the Touch* handlers.
    /// </summary>
    private float touchX;
    private float touchY;

    /// <summary>
    /// Extra yaw torque set by wall and car contacts and decayed toward zero every physics step.
    /// </summary>
    private float collisionRotation = 0;
    
    private int wayPointID;
    private Transform wayPointTransform;
    
    /// <summary>
    /// Point the car turns toward: the current waypoint shifted sideways at random. For bots,
    /// GetInputX overwrites its height with the car's own height.
    /// </summary>
    private Vector3 targetPos;
    private float wpDistance;    
	
    /// <summary>
    /// Dust start size taken from the inspector and scaled down with speed.
    /// </summary>
    private float maxStartSize;
	
    /// <summary>
    /// Multiplier on the sideways grip curve, set from outside through SetSidewaysFrictionModifier.
    /// </summary>
    private float sidewaysFrictionMod = 1;
	
    private bool isNitro;
    /// <summary>
    /// Nitro sound fade level, from 0 to 1.
    /// </summary>
    private float nitroVol;

    /// <summary>
    /// Previous stabilizer angles in degrees, used as the damping term in FlightStabilizer.
    /// </summary>
    private float lastAngleZ = 0;
    private float lastAngleX = 0;

    public void Start()
    {
        rigidbody = GetComponent<Rigidbody>();
		
        // The body's centre-of-mass marker sets the Rigidbody centre of mass. NextWayPoint then
        // needs WayPointList.instance to exist already.
        rigidbody.centerOfMass = body.centerOfMass.localPosition;
        NextWayPoint();

        if (dustParticle != null)
            maxStartSize = dustParticle.startSize;

        SoundUpdate();
    }

    public void GoGoGo()
    {
        started = true;
    }

    public void FixedUpdate()
    {

        // Applies yaw from the previous step's steer and speed. The target yaw rate is steer / 100
        // times speed in m/s, halved; e.g. steer 30 at 72 km/h gives 0.3 * 20 / 2 = 3. Steer does
        // nothing off the ground.
        Steer(GetSteer() / 100 * (GetSpeed() / 3.6f) / 2);

        if (GetInputY() > 0)
        {
            // The 5 km/h margin makes forward throttle brake first while the car still rolls
            // backward faster than 5 km/h, and only then select a forward gear. The reverse branch
            // below mirrors this.
            if (GetSpeed() > -5) // We are NOT going backward 
            {
                gearbox.SetForward();

                Acceleration(GetInputY());
            }

            if (GetSpeed() <= -5) // We ARE going or have been going backward recently
                Brake(GetInputY());

        }
        else if (GetInputY() < 0)
        {
            if (GetSpeed() < 5) // We are not going forward
            {
                gearbox.SetReverse();

                Acceleration(-GetInputY());
            }

            if (GetSpeed() >= 5) // We ARE going or have been going forward recently
                Brake(-GetInputY());

        }

        // GetInputY is 0 before the start, so this only holds the car still.
        if (!started)
            Brake(1);

        speed = Vector3.Dot(rigidbody.velocity, transform.forward) * 3.6f;

        // Neutralize gear on switch - "If we are in gear unit (0,1) and trying to go in that direction - revert to neutral
        if ((gearbox.currentGear == 1 && GetInputY() < 0) || (gearbox.currentGear == -1 && GetInputY() > 0))
        {
            // Only reached while braking. With negative input below 5 km/h, SetReverse has already
            // left gear 1, so gear 1 here means the car still moves forward at 5 km/h or more and
            // brakes in neutral.
            gearbox.SetNeutral();
        }

        // Update engine RPM
        engine.Update(GetInputY());

        // Set up Gearbox parameters
        gearbox.Update(engine.GetRPM(), GetInputY());

        // Set up engine and chassis 
        engine.SetClutch(gearbox.GetClutch());
        // Engine RPM divided by gear ratio.
        var wheelRPM = gearbox.GetRPM(); // wheel RPM from the gearbox, 0 in neutral or while shifting

        // Reset every step, so the return-to-centre branches and the division below use 1 when not
        // steering into a turn.
        steerMax = 1;
        // Control the steering
        if ((GetInputX() > 0 && steer >= 0) || (GetInputX() < 0 && steer <= 0 ))
        {
            // Steering into the turn, or out from centre, slows and narrows as speed rises. With
            // maxSpeed 200, 100 km/h gives 0.5, and anything from 150 km/h up gives the 0.25
            // floor.
            steerMax = 1 - Mathf.Abs(speed) / body.maxSpeed;

            steerMax = (steerMax < 0.25f) ? 0.25f : steerMax;

            steer += steerMax * body.steerSpeed * GetInputX() * Time.fixedDeltaTime;

            float max = body.steer * steerMax * Mathf.Abs(GetInputX());

            steer = Mathf.Clamp(steer, -max, max);
        }
        else if (steer > 0)
        {
            // With no input, or input against the current steer, steer returns toward zero at
            // steerSpeed per second without passing it.
            steer -= body.steerSpeed * Time.fixedDeltaTime;
            steer = (steer < 0) ? 0 : steer;
        }
        else if (steer < 0)
        {
            steer += body.steerSpeed * Time.fixedDeltaTime;
            steer = (steer > 0) ? 0 : steer;
        }

        // Dividing by steerMax undoes the speed limit for the wheels. At full input the chassis
        // gets up to body.steer at any speed, while the steer value used for yaw stays scaled
        // down. steerMax is at least 0.25, so this never divides by zero.
        chassis.SetSteer(steer / steerMax); 
        chassis.SetRPM(wheelRPM); 

        float forwardValue = chassis.GetForwardValue();
		
        float rollingFriction = chassis.GetRollingFriction();
		
        float engineFeedback = chassis.GetEngineFeedback();

        // One touching wheel is enough to count as grounded.
        isGround = chassis.GroundCount() > 0;

        // WE ARE ACTUALLY CONTROLLING THE CAR
        
        // We are on the ground
        if (isGround)
        {
            // On the ground the custom friction forces below replace drag.
            rigidbody.drag = 0; 
            rigidbody.angularDrag = .05f;
			
            if (forwardValue != 0)
            {
                float difVel = chassis.GetDifferenceVelocity();
				
                // Caps the magnitude at |difVel| / dt, so the velocity change applied below
                // (forwardValue * dt) is at most |difVel|. For example, difVel 0.5 at dt 0.02 caps
                // it at 25.
                if (Mathf.Abs(forwardValue) > Mathf.Abs(difVel) / Time.fixedDeltaTime)
                    forwardValue = Mathf.Abs(difVel) / Time.fixedDeltaTime * ((forwardValue > 0) ? -1 : 1);


                // Applied as a velocity change at body.forwardPosition, so an offset point also
                // adds torque.
                rigidbody.AddForceAtPosition(-transform.forward * forwardValue * Time.fixedDeltaTime, transform.position + body.forwardPosition, ForceMode.VelocityChange);

                // No feedback in neutral. In gear, the wheels' feedback is capped the same way,
                // then scaled by mass and dt and divided by the gear ratio and body.motor.
                // VehicleEngine ignores it while the clutch is engaged.
                if (!gearbox.IsNeutral())
                {
                    if (Mathf.Abs(engineFeedback) > Mathf.Abs(difVel) / Time.fixedDeltaTime)
                        engineFeedback = Mathf.Abs(difVel) / Time.fixedDeltaTime * ((engineFeedback > 0) ? -1 : 1);

                    var feedback = engineFeedback * rigidbody.mass * Time.fixedDeltaTime / gearbox.GetRatio() / body.motor;

                    engine.SetFeedback(feedback);
                }

            }
			
            float sidewaysSpeed = Vector3.Dot(rigidbody.velocity, transform.right);

            float sidewaysSpeedMag = Mathf.Abs(sidewaysSpeed);

            // Grip comes from the body's curve, sampled at the sideways distance travelled this
            // step, times the chassis' sideways value and the external modifier.
            float val = sidewaysFrictionMod * body.sidewaysFriction.Evaluate(sidewaysSpeedMag * Time.fixedDeltaTime) * chassis.GetSidewaysValue();
			
            // Caps the acceleration so one step never removes more than the whole sideways speed.
            // For example, 3 m/s at dt 0.02 caps val at 150, which is a change of exactly 3 m/s.
            if (val * Time.fixedDeltaTime > sidewaysSpeedMag)
                val = sidewaysSpeedMag / Time.fixedDeltaTime;
				
            val = (sidewaysSpeed >= 0) ? val : -val;
						
			// Multiplying by mass makes val an acceleration, pushing against the slide.
			rigidbody.AddForceAtPosition(-transform.right * val * rigidbody.mass, transform.position + body.sidewaysPosition);

            if (rollingFriction != 0)
            {
                // Rolling resistance grows with the square of forward speed in m/s. At 36 km/h, s
                // is 10 and s2 is 1, so the base value doubles.
                float s = Mathf.Abs(speed / 3.6f);
                float s2 = (s * s ) / 100;

                rollingFriction = rollingFriction + (rollingFriction * s2);

                // Capped at 90% of forward speed, so one step's velocity change cannot reverse the
                // car.
                if (rollingFriction > s * 0.9f)
                    rollingFriction = s * 0.9f;

                // Rolling resistance drops while the car slides sideways.
                rollingFriction *= 1 - sidewaysSpeedMag * Time.fixedDeltaTime;
                rigidbody.AddForce(-rigidbody.velocity.normalized * rollingFriction, ForceMode.VelocityChange);
            }

            // Collision yaw keeps 70% per step on the ground and only 10% in the air.
            collisionRotation = Mathf.Lerp(collisionRotation, 0, .3f);


            if (dustParticle != null)
            {
                // Dust reaches full size at two thirds of maxSpeed.
                dustParticle.startSize = Mathf.Min(1.5f * GetSpeed() / body.maxSpeed, 1f) * maxStartSize;

                if (!dustParticle.isPlaying)
                    dustParticle.Play();
            }


            if (isNitro)
            {
                // Acts as 12 m/s² of push while nitro is on, since every step adds 12 * dt as a
                // velocity change.
                AddSpeedForward(12f * Time.fixedDeltaTime);
            }

        }
        // We are NOT on the ground
        else
        {

            // In the air, light drag replaces the grip forces and the stabilizer levels the car.
            rigidbody.drag = 0.1f;
            rigidbody.angularDrag = 0.1f;

            FlightStabilizer();
            collisionRotation = Mathf.Lerp(collisionRotation, 0, .9f);

            if (dustParticle != null)
            {
                if (dustParticle.isPlaying)
                    dustParticle.Stop();
            }
        }

        // Runs both on and off the ground, for bots and the player alike. It combines the
        // collision yaw with a turn toward targetPos scaled by the target's sideways direction in
        // local space.
        rigidbody.AddTorque(transform.up * (collisionRotation + transform.InverseTransformPoint(targetPos).normalized.x * 500));
    }


    private void Update()
    {
        // Sounds follow the rendered frame and use Time.deltaTime for their fades.
        SoundUpdate();
    }

    private void SoundUpdate()
    {
        engine.SoundUpdate(transform.position);

        if (driftSound)
        {
            // Drift volume follows the chassis difference velocity and is silenced off the ground.
            // It then falls linearly to zero at 20 units from GameManager.player; the nitro, crash
            // and engine sounds use the same distance scaling.
            float target_volume = Mathf.Min(3f * Mathf.Abs(chassis.GetDifferenceVelocity() * Time.fixedDeltaTime), 1f);
            if (chassis.GroundCount() == 0)
                target_volume = 0;

            target_volume *= (20 - Vector3.Distance(transform.position, GameManager.player.transform.position)) / 20;

            driftSound.volume = Mathf.Lerp(driftSound.volume, target_volume, Time.deltaTime * 10);

            // A newly started source jumps straight to the target volume instead of fading in.
            if (!driftSound.isPlaying)
            {
                driftSound.volume = target_volume;
                driftSound.Play();
            }
        }

        if (nitroSound)
        {
            // Fades at 3 per second, so a full change on or off takes about a third of a second.
            nitroVol = Mathf.MoveTowards(nitroVol, (isNitro) ? 1f : 0f, 3f * Time.deltaTime);
            float target_volume = nitroVol * (20 - Vector3.Distance(transform.position, GameManager.player.transform.position)) / 20;
            nitroSound.volume = target_volume;

            if (!nitroSound.isPlaying)
            {
                nitroSound.Play();
            }
        }

    }

    public void Acceleration(float value)
    {
        engine.AddRPM(value);
    }

    public void Brake(float value)
    {
        // The sign of the input doesn't matter; the chassis always gets a non-negative brake
        // amount.
        if (value < 0)
            value = -value;

        chassis.Brake(value);
    }

    public void Handbrake(bool value)
    {
        chassis.Handbrake(value);
        handbrake = value;
    }

    public void Steer(float value)
    {
        if (!isGround) return;

        // val works out to value minus the current yaw rate. It is applied as a VelocityChange
        // torque about the car's up axis to bring the yaw rate to value.
        float angularVelocity = Vector3.Dot(rigidbody.angularVelocity, transform.up);

        float val = Mathf.Abs(value - angularVelocity);
        val = (value >= angularVelocity) ? val : -val;

        rigidbody.AddTorque(transform.up * val, ForceMode.VelocityChange);
    }

    void FlightStabilizer()
    {
        if (body.flightStabilizer <= 0) return;

        // Euler angles are remapped to -180..180 so small tilts either way stay small numbers;
        // e.g. 350° becomes -10.
        Vector3 localAngles = rigidbody.transform.localRotation.eulerAngles;
        if (localAngles.x > 180) localAngles.x = localAngles.x - 360;
        if (localAngles.z > 180) localAngles.z = localAngles.z - 360;

        float deltaAngleX = localAngles.x - lastAngleX;
        float deltaAngleZ = localAngles.z - lastAngleZ;

        // Proportional-plus-damping correction on pitch and roll, both multiplied by
        // flightStabilizer. The damping term uses the change since the last call.
        rigidbody.AddTorque(-transform.right * (localAngles.x * 2 + deltaAngleX * body.flightStabilizer) * body.flightStabilizer);
        rigidbody.AddTorque(-transform.forward * (localAngles.z * 2 + deltaAngleZ * body.flightStabilizer) * body.flightStabilizer);

        // Also yaws the car toward targetPos while airborne.
        rigidbody.AddTorque(transform.up * transform.InverseTransformPoint(targetPos).normalized.x * body.flightStabilizer * 20);

        lastAngleX = localAngles.x;
        lastAngleZ = localAngles.z;
    }

    public bool IsGround()
    {
        return isGround;
    }

    public Rigidbody GetRigidbody()
    {
        return rigidbody;
    }

    public float GetSpeed()
    {
        return speed;
    }

    public float GetSteer()
    {
        return steer;
    }

    public void TouchLeft()
    {
        touchX = -1;
    }

    public void TouchRight()
    {
        touchX = 1;
    }

    public void TouchUpLeft()
    {
        // Releasing left clears only a left press, so a right press made in the meantime stays.
        if (touchX < 0)
            touchX = 0;
    }

    public void TouchUpRight()
    {
        if (touchX > 0)
            touchX = 0;
    }

    public void TouchBack()
    {
        touchY = -1;
    }

    public void TouchForward()
    {
        touchY = 1;
    }

    public void TouchUpY()
    {
        touchY = 0;
    }

    public void SetBot(bool isBot)
    {
        this.isBot = isBot;
    }

    public float GetInputX()
    {
        float value = 0;

        // Before the start all steering input is zero.
        if (!started) return 0;

        if (isBot)
        {
            // The flattened height is written into targetPos itself, so the final torque in
            // FixedUpdate also uses it.
            targetPos.y = transform.position.y;

            var localTarget = transform.InverseTransformPoint(targetPos);

            Vector3 pos = localTarget.normalized;
            // Steers by the target's normalized sideways offset, times 1.5.
            value = pos.x * 1.50f;

            wpDistance = Vector3.Distance(transform.position, targetPos);

            // Within 25 units the bot also lines up with the waypoint's own forward direction,
            // more strongly as it gets closer; at 10 units the weight is 2.5.
            if (wpDistance < 25f)
            {
                value += (25f - wpDistance) / 6f * transform.InverseTransformDirection(wayPointTransform.forward).normalized.x;
            }
        }
        else
        {
            // Tilt input is doubled and clamped to ±1.
            if (Settings.isGyro())
                value += Mathf.Clamp(Input.acceleration.x * 2, -1, 1);
            else
                value += touchX;
        }

        return value;
    }

    public float GetInputY()
    {

        float value = 1;

        if (!started) return 0;

        if (isBot)
        {

            // Any car within 3.75 units in front (local z > 0) sets throttle to 0.5 at once. Cars
            // behind or beside are ignored.
            Collider[] colliders = Physics.OverlapSphere(transform.position, 3.75f, LayerMask.GetMask("Car"));

            if (colliders != null)
            {
                for (int i = 0; i < colliders.Length; i++)
                {
                    if (transform.InverseTransformPoint(colliders[i].transform.position).z > 0)
                        return 0.5f;
                }
            }

            // Otherwise throttle is 1.02 minus 0.01 times GetPlayerPos(); a result of 2 gives
            // exactly 1.
            value = 1.02f - 0.01f * WayPointList.instance.GetPlayerPos();
        }
        else
        {
            value = touchY;
            // With no touch, the player's car accelerates; only Back (-1) changes that.
            if (value == 0)
                value = 1;

        }
        return value;
    }

    private void OnTriggerEnter(Collider coll)
    {
        // Only the current waypoint's trigger advances the target; any other trigger has no
        // effect.
        if (coll.transform == wayPointTransform)
            NextWayPoint();
    }


    private void NextWayPoint()
    {
        // Asks for the next waypoint by this object's name. The target is then offset along the
        // waypoint's right axis by up to a sixth of its x scale either way; a scale of 12 gives
        // ±2.
        wayPointID = WayPointList.instance.NextWayPoint(name);
        wayPointTransform = WayPointList.instance.GetWayPointTransform(wayPointID);
        targetPos = wayPointTransform.position + wayPointTransform.right * Random.Range(-wayPointTransform.localScale.x / 6, wayPointTransform.localScale.x / 6);

    }

    void OnCollisionStay(Collision coll)
    {
        // Runs every physics step while the car touches a "bound" or "car" collider.
        if (coll.collider.tag == "bound" || coll.collider.tag == "car")
        {
            // Only the first contact point sets the push direction.
            Vector3 lp = transform.InverseTransformPoint(coll.contacts[0].point);
            var lp_n = lp.normalized;

            // A grounded hit ahead sets a yaw push away from the side that was hit, twice as
            // strong for boundaries as for cars. For example, a boundary hit at normalized x 0.5
            // sets -100000; FixedUpdate then decays it.
            if (isGround && lp_n.z > 0)
            {
                if (coll.collider.tag == "bound")
                    collisionRotation = -lp_n.x * 200000;
                else
                    collisionRotation = -lp_n.x * 100000;
            }

            // Levels pitch and roll while in contact, even on the ground.
            FlightStabilizer();

            if (!isBot)
            {
                // For the player, any contact except a car behind runs an extra engine RPM decay
                // this step.
                if (!(coll.collider.tag == "car" && lp_n.z < 0))
                {
                    engine.Update(0);
                }
            }

            if (coll.collider.tag == "car")
            {
                // Pushes this car 1 m/s away from the other car's origin every step they touch.
                rigidbody.AddForce((transform.position - coll.transform.position).normalized, ForceMode.VelocityChange);
            }

            if (sparksParticle != null)
            {
                // Emits five sparks at each contact point.
                for (int i = 0; i < coll.contacts.Length; i++)
                {
                    sparksParticle.transform.position = coll.contacts[i].point;
                    sparksParticle.Emit(5);
                }
            }
        }
    }

    void OnCollisionEnter(Collision coll)
    {
        if (coll.collider.tag == "bound" || coll.collider.tag == "car")
        {

            if (crashSound)
            {
                // Harder impacts are louder, from 0.3 to 1 before distance scaling.
                float target_volume = Mathf.Clamp(coll.relativeVelocity.magnitude * Time.fixedDeltaTime, 0.3f, 1f);
                target_volume *= (20 - Vector3.Distance(transform.position, GameManager.player.transform.position)) / 20;
                crashSound.volume = target_volume;
                crashSound.pitch = Random.Range(0.8f, 1.2f);

                crashSound.Play();
            }
        }
    }

    public void AddSpeedForward(float val)
    {
        // The push is forward rotated against the sideways slide. RotateTowards with a negative
        // angle turns away from transform.right, by 4 * sideways speed * dt radians; sliding right
        // at 5 m/s with dt 0.02 tilts the push 0.4 rad left.
        rigidbody.AddForceAtPosition(Vector3.RotateTowards(transform.forward, transform.right, -4f * Vector3.Dot(rigidbody.velocity, transform.right) * Time.fixedDeltaTime, 0) * val, transform.position + body.forwardPosition, ForceMode.VelocityChange);
    }

    public void SetSidewaysFrictionModifier(float val)
    {
        sidewaysFrictionMod = val;
    }

	public void StartNitro()
    {
        isNitro = true;

        if (nitroParticle != null)
        {
            nitroParticle.Play();
        }
    }

    public void EndNitro()
    {
        isNitro = false;

        if (nitroParticle != null)
        {
            if (nitroParticle.isPlaying)
                nitroParticle.Stop();
        }
    }

    public Transform GetWayPoint()
    {
        return wayPointTransform;
    }

}
