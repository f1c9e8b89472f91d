/*
 * Tracks the gear as a signed number (positive forward, negative reverse, 0 neutral) and turns
 * engine RPM into wheel RPM through the ratio tables. Update runs each physics step after the
 * engine. It shifts on the Q and Z keys, or automatically once RPM has stayed outside the
 * gearDownRPM..gearUpRPM band for maxRPMDelay seconds. Every gear change holds the clutch for
 * gearChangeDelay seconds, and GetRPM returns 0 during that time.
 */
using UnityEngine;

[System.Serializable]
public class VehicleGearbox
{
    public float gearRatio = 1;

    public bool automatic = true;
    public float[] forwardGearRatios;
    public float[] reverseGearRatios;

    public float gearUpRPM = 6000;
    public float gearDownRPM = 1500;
    public float gearChangeDelay;

    /// <summary>
    /// Forward gear n uses forwardGearRatios[n - 1], and gear -n uses reverseGearRatios[n - 1].
    /// </summary>
    public int currentGear = 0;

    private float changeDelay = 0;

    private float engineRPM;

    private float changeRPMDelay = 0;
    private float maxRPMDelay = 0.5f;

    private bool clutch = false;

    public void Update(float engineRPM, float inputY)
    {
        this.engineRPM = engineRPM;

        // An automatic shift waits until RPM has stayed outside the band for maxRPMDelay seconds.
        if (engineRPM >= gearUpRPM || engineRPM <= gearDownRPM)
            changeRPMDelay -= Time.deltaTime;
        else
            changeRPMDelay = maxRPMDelay;

        // Gear shift over manual control (Input.keyboard)
        if (!automatic)
        {
            // Q also shifts up out of reverse toward neutral, and Z shifts down out of first into
            // neutral and then reverse.
            if (Input.GetKeyDown("q") && currentGear < forwardGearRatios.Length) // We can gear up AND Q key is pressed
            {
                GearUp();
            }
            else if (Input.GetKeyDown("z") && -currentGear < reverseGearRatios.Length)
            {
                GearDown();
            }
        }

        // Gear shift over automatic settings
        if (automatic && (changeRPMDelay <= 0))
        {
            if (IsForward())  // We are going forwards or have been going forwards recently
            {
                // Shifts up only under forward throttle. Dropping from first to neutral requires
                // no forward throttle, so a car pulling away at low RPM stays in gear.
                if (engineRPM >= gearUpRPM && currentGear < forwardGearRatios.Length && inputY > 0)
                {
                    GearUp();
                }
                else if (engineRPM <= gearDownRPM && currentGear > 1)
                {
                    GearDown();
                }
                else if (engineRPM <= gearDownRPM && currentGear == 1 && inputY <= 0)
                {
                    GearDown();
                }
            }
            else if (IsReverse())
            {
                // Reverse mirrors the forward rules with negative gear numbers: GearDown goes
                // deeper into reverse, and GearUp moves toward neutral.
                if (engineRPM >= gearUpRPM && -currentGear < reverseGearRatios.Length && inputY < 0)
                {
                    GearDown();
                }
                else if (engineRPM <= gearDownRPM && -currentGear > 1)
                {
                    GearUp();
                }
                else if (engineRPM <= gearDownRPM && -currentGear == 1 && inputY >= 0)
                {
                    GearUp();
                }
            }
        }

        // We are actively shifting gear
        if (changeDelay > 0)
        {
            changeDelay -= Time.deltaTime;
            clutch = true;
        }
        else
            clutch = false;

    }

    private void GearUp()
    {
        // Ignored mid-shift. A completed shift resets the RPM timer, so the next automatic shift
        // waits at least maxRPMDelay.
        if (changeDelay <= 0)
        {
            changeDelay = gearChangeDelay;
            currentGear++;
            changeRPMDelay = maxRPMDelay;
        }
    }

    private void GearDown()
    {
        if (changeDelay <= 0)
        {
            changeDelay = gearChangeDelay;
            currentGear--;
            changeRPMDelay = maxRPMDelay;
        }
    }

    public float GetRatio()
    {
        float value = 0;

        // Reverse ratios come back negative, so reverse wheel RPM is negative. Neutral, or a gear
        // beyond the table, gives 0.
        if (IsForward() && currentGear <= forwardGearRatios.Length)
            value = forwardGearRatios[currentGear - 1];
        else if (IsReverse() && -currentGear <= reverseGearRatios.Length)
            value = -reverseGearRatios[-currentGear - 1];

        return value * gearRatio;
    }

    public void SetNeutral()
    {
        // The shift delay starts only when the gear actually changes; SetForward and SetReverse
        // work the same way.
        if (currentGear != 0)
        {
            changeDelay = gearChangeDelay;
            currentGear = 0;
        }
    }

    public void SetForward()
    {
        if (currentGear <= 0)
        {
            changeDelay = gearChangeDelay;
            currentGear = 1;
        }

    }

    public void SetReverse()
    {
        if (currentGear >= 0)
        {
            changeDelay = gearChangeDelay;
            currentGear = -1;
        }

    }

    public bool IsNeutral()
    {
        return currentGear == 0;
    }

    public bool IsForward()
    {
        return currentGear > 0;
    }

    public bool IsReverse()
    {
        return currentGear < 0;
    }

    public float GetRPM()
    {
        if (IsNeutral() || clutch)
            return 0;

        // For example, 3000 engine RPM with ratio 3 and gearRatio 1 gives 1000, and reverse ratio
        // 3 gives -1000.
        return engineRPM / GetRatio();
    }

    public bool GetClutch()
    {
        return clutch;
    }
}
