/*
 * Simple RPM model. Throttle adds RPM through a ramping force plus one-shot wheel feedback, Update
 * decays RPM and clamps it to minRPM..maxRPM, and the gearbox clutch blocks feedback and caps
 * throttle at mid-range.
 */
using UnityEngine;

[System.Serializable]
public class VehicleEngine
{
    public float minRPM;
    public float maxRPM;

    public float rpm;
    public float rpmAdd;

    private float engineForce;
    private float feedback;

    public AudioSource engineSound;

    private bool clutch;


    public void Update(float inputY)
    {
        if (rpm > minRPM)
        {
            // Decays by rpmAdd per second times a factor of at least 0.7. For example, rpmAdd
            // 3000, maxRPM 7000 and rpm 3500 give max(0.475, 0.7), so 2100 per second.
            rpm -= rpmAdd * Mathf.Max(0.95f * rpm / maxRPM, 0.7f) * Time.fixedDeltaTime;
        }

        if (rpm > maxRPM)
        {
            rpm = maxRPM;
        }
        else if (rpm < minRPM)
        {
            rpm = minRPM;
        }

        engineForce = Mathf.Lerp(engineForce, 0, Time.fixedDeltaTime);
    }

    public void AddRPM(float val = 1)
    {
        if (rpm < maxRPM)
        {
            // While shifting, throttle can't raise RPM past the middle of the range.
            if (!(clutch && rpm >= (minRPM + ((maxRPM - minRPM) / 2))))
            {
                rpm += val * rpmAdd * (engineForce + feedback) * Time.fixedDeltaTime;
                engineForce = Mathf.Lerp(engineForce, 1, Time.fixedDeltaTime * 10);

                // Feedback is used once and then cleared.
                feedback = 0;
            }
        }
    }

    public void SetFeedback(float value)
    {
        if (!clutch)
            feedback = value;
    }

   public float GetRPM()
    {
        if (rpm < minRPM)
            rpm = minRPM;

        return rpm;
    }

   private float GetRpmProgress()
    {
        return (rpm - minRPM) / (maxRPM - minRPM);
    }

    public void SoundUpdate(Vector3 position)
    {
        if (engineSound == null) return;

        engineSound.volume = (20 - Vector3.Distance(position, GameManager.player.transform.position)) / 20;
        // Pitch runs from 0.5 at zero RPM to 1.5 at maxRPM.
        engineSound.pitch = Mathf.Lerp(engineSound.pitch, 0.5f + rpm / maxRPM * 1f, Time.deltaTime * 10);
        if (!engineSound.isPlaying)
        {
            engineSound.pitch = 0.5f + rpm / maxRPM * 1f;

            engineSound.Play();
        }
    }

    public void SetClutch(bool value)
    {
        clutch = value;
    }
}
