/*
 * Holds the track's waypoints, this object's children in order, and tracks race progress by racer
 * name. Each NextWayPoint call advances that name's waypoint count and records the time. Player
 * place, lap and the finish are derived from these counts.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class WayPointList : MonoBehaviour
{
    public static WayPointList instance;
    [System.NonSerialized]
    public Transform[] points;

    /// <summary>
    /// Waypoints passed per name, counting up without wrapping; timeWP holds when each count was
    /// last reached.
    /// </summary>
    SortedList<string, int> currWP = new SortedList<string, int>();
    SortedList<string, float> timeWP = new SortedList<string, float>();

    public const int laps = 3;

    void Awake()
    {
        instance = this;

        points = new Transform[transform.childCount];
        for (int i = 0; i < points.Length; i++)
        {
            points[i] = transform.GetChild(i);
        }
    }

    public int NextWayPoint(string name)
    {
        int result = 0;

        // The first call for a name registers it at 0 and returns 0.
        if (currWP.ContainsKey(name))
        {
            result = currWP[name] + 1;
            currWP[name] = result;

            timeWP[name] = Time.timeSinceLevelLoad;

            // With 10 points and 3 laps, the finish fires when the count reaches 31.
            if ((name == GameManager.player.name) && ((result - 1f) / points.Length == WayPointList.laps))
            {
                GameManager.instance.Finish();
            }
        }
        else
        {
            currWP.Add(name, result);
            timeWP.Add(name, Time.timeSinceLevelLoad);
        }

        return result;
    }

    public Transform GetWayPointTransform(int wp)
    {
        // Modulo wraps the running count onto the track.
        return instance.points[wp % instance.points.Length];
    }

    public int GetPlayerWayPoint()
    {
        if (currWP.ContainsKey(GameManager.player.name))
        {
            return currWP[GameManager.player.name];
        }
        return 0;
    }

    public int GetPlayerPos()
    {
        // Starts at last place and moves up once per racer behind: fewer waypoints, or the same
        // count reached later. The player's own entry never counts.
        int result = GameManager.bot.Length + 1;

        if (currWP.ContainsKey(GameManager.player.name))
        {
            int wp = currWP[GameManager.player.name];
            float time = timeWP[GameManager.player.name];

            for (int j = 0; j < currWP.Count; j++)
            {
                if ((currWP.Values[j] < wp) || ((currWP.Values[j] == wp) && (timeWP.Values[j] > time)))
                {
                    result--;
                }
            }
        }

        return result;
    }

    public int GetPlayerLap()
    {
        int result = 1;

        if (currWP.ContainsKey(GameManager.player.name))
        {
            // Integer division: with 10 points, count 15 gives lap 2.
            result += (currWP[GameManager.player.name] - 1) / points.Length;
        }

        return result;
    }

    public float GetPlayerTime()
    {
        return Time.timeSinceLevelLoad - 3f;
    }
}
