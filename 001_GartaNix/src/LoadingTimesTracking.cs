/*
 * Measures a span with Time.unscaledTime, which ignores Time.timeScale. It then builds a tracking
 * event tagged by whether the PlayerPrefs first-launch flag was already set, adds the span in
 * whole seconds, and queues its sending through JobScheduler.
 */
using GartaNix;
using UnityEngine;


public class LoadingTimesTracking
{
    private static float startTime;
    private static float endTime;

    public static void StartTimer()
    {
        startTime = Time.unscaledTime;
    }

    public static void EndTimer()
    {
        endTime = Time.unscaledTime;
    }

    public static void TrackLaunch()
    {
        LoopWrapper.TrackingEvent ev = Singleton<LoopWrapper>.Instance.CreateTrackingEvent(51903);

        if (!PlayerPrefs.HasKey("FirstTimeLaunched") || PlayerPrefs.GetInt("FirstTimeLaunched") == 0)
        {
            ev.AddParameter("action_name", 108490);

            PlayerPrefs.SetInt("FirstTimeLaunched", 1);
        }
        else
        {
            ev.AddParameter("action_name", 108491);
        }

        // The cast truncates, so a 2.9 s span is sent as 2.
        ev.AddParameter("time_spent", (int)(endTime - startTime));

        JobScheduler.AddJobs(() =>
        {
            ev.Send();
        }, 5.0f);
    }
}
