/*
 * Spins an object around an axis at a speed picked once between min and max, either smoothly each
 * frame or in jumps every interval seconds, using scaled or unscaled time, and can restore its
 * starting rotation when disabled.
 */
using UnityEngine;

public class RotateObject : MonoBehaviour 
{
    public Vector3 axis;
    public float minSpeed;
    public float maxSpeed;
    public bool started;
    public bool ignoreTimescale;
    public bool resetOnDisable;

    public float interval;

    float speed;

    Vector3 rot;

    float interv;

    void Start () 
    {
        // The starting rotation is kept for the reset in OnDisable.
        rot = transform.localEulerAngles;
        speed = Random.Range(minSpeed, maxSpeed);

        interv = interval;
	}
	
	void Update()
    {
        if (!started)
            return;

        //rotation without interval

        if (ignoreTimescale)
        {
            // An interval of 0 means smooth rotation every frame.
            if (interval == 0)
            {
                transform.Rotate(axis, speed * Time.unscaledDeltaTime);
                return;
            }
        }
        else
        {
            if (interval == 0)
            {
                transform.Rotate(axis, speed * Time.deltaTime);
                return;
            }
        }

        //rotation with interval

        if (ignoreTimescale)
        {
            interv = Mathf.MoveTowards(interv, 0, Time.unscaledDeltaTime);
            if (interv == 0)
            {
                interv = interval;
                // The jump equals the angle covered over one interval, so the average rate matches
                // smooth mode: speed 90 and interval 0.5 give 45 degrees every half second.
                transform.Rotate(axis, speed * interv);
            }
        }
        else
        {
            interv = Mathf.MoveTowards(interv, 0, Time.deltaTime);
            if (interv == 0)
            {
                interv = interval;
                transform.Rotate(axis, speed * interv);
            }
        }
    }

	void GoGoGo()
	{
		started = true;
	}

    void OnDisable()
    {
        // The object must be started again after being re-enabled.
        if (resetOnDisable)
        {
            started = false;
            transform.localEulerAngles = rot;
        }
    }
}
