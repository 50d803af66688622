using System;
using System.Collections.Generic;

namespace GartaNix
{
    /// <summary>
    /// Runs jobs on the main thread once their delay has passed, from the wrapper's update. Jobs may
    /// be added from any thread and from inside a running job.
    /// </summary>
    public static class JobScheduler
    {
        private class Job
        {
            public Action Action;
            public float TimeLeft;
        }

        private static readonly List<Job> jobs = new List<Job>();

        public static void AddJobs(Action job, float delaySeconds = 0f)
        {
            lock (jobs)
            {
                jobs.Add(new Job { Action = job, TimeLeft = delaySeconds });
            }
        }

        public static void Update(float dt)
        {
            List<Job> due = new List<Job>();
            lock (jobs)
            {
                for (int i = 0; i < jobs.Count; i++)
                {
                    jobs[i].TimeLeft -= dt;
                    if (jobs[i].TimeLeft <= 0f)
                    {
                        due.Add(jobs[i]);
                        jobs.RemoveAt(i--);
                    }
                }
            }

            for (int i = 0; i < due.Count; i++)
            {
                due[i].Action();
            }
        }
    }
}
