// Stand-in for the publisher SDK's countdown (atlas.Timer). JustDone is true once each time the
// countdown ends; a timer made with startDone is done at once, so its first JustDone is true.
namespace atlas
{
    public class Timer
    {
        readonly float m_duration;
        float m_remaining;
        bool m_justDone;

        public Timer(float seconds, bool startDone)
        {
            m_duration = seconds;
            m_remaining = startDone ? 0f : seconds;
            m_justDone = startDone;
        }

        public void Update(float dt)
        {
            if (m_remaining > 0f)
            {
                m_remaining -= dt;
                m_justDone = m_remaining <= 0f;
            }
        }

        public bool JustDone()
        {
            bool justDone = m_justDone;
            m_justDone = false;
            return justDone;
        }

        public void Reset()
        {
            m_remaining = m_duration;
            m_justDone = false;
        }

        public void ForceDone()
        {
            m_remaining = 0f;
            m_justDone = true;
        }
    }
}
