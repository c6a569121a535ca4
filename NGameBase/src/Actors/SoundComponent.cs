/*
 * Plays a named sound through the SoundManager when an event with the configured name reaches it,
 * at most once per wait interval. The constructor registers the component with the EventManager
 * under a default event name, and setting PlayOnEvent moves that registration to the new name.
 * Update records the total game time, and HandleEvent compares it with the time of the last play.
 */
using System;
using NGameBase.Managers;
using Microsoft.Xna.Framework;
using System.Xml.Serialization;

namespace NGameBase.Actors
{
    [Serializable()]
    public class SoundComponent : ActorComponent, IEventListener
    {
        private TimeSpan m_LastPlayed;
        private TimeSpan m_TotalTime;

        public string SoundName
        {
            get { return m_SoundName; }
            set { m_SoundName = value; }
        }
        private string m_SoundName;

        public TimeSpan WaitTime
        {
            get { return m_WaitTime; }
            set { m_WaitTime = value; }
        }
        private TimeSpan m_WaitTime;

        public string PlayOnEvent
        {
            get { return m_PlayOnEvent; }
            set
            {
                // The old name is dropped first so the component stays registered under one name
                // at a time; UnregisterListener does nothing for a name that has no listeners.
                Singleton<EventManager>.Instance.UnregisterListener(m_PlayOnEvent, this);
                m_PlayOnEvent = value;
                Singleton<EventManager>.Instance.RegisterListener(m_PlayOnEvent, this);
            }
        }
        private string m_PlayOnEvent;

        /// <summary>
        /// ctor
        /// </summary>
        public SoundComponent()
        {
            m_PlayOnEvent = "default_sound_event";
            Singleton<EventManager>.Instance.RegisterListener(m_PlayOnEvent, this);
        }

        /// <summary>
        /// events are listened to.
        /// 
        /// when events are listened to the sound is played.
        /// </summary>
        /// <param name="ev"></param>
        public override void HandleEvent(GameEvent ev) {
            //Have we waited enough to play the sound again?
            if (ev.Name == m_PlayOnEvent && m_TotalTime - m_LastPlayed > m_WaitTime)
            {
                // Example: WaitTime 2 s, last played at 10 s, event at 11 s gives 1 s, not more
                // than 2 s, so it is skipped. Before Update has run, the difference is zero and
                // the test fails unless WaitTime is negative.
                Singleton<SoundManager>.Instance.PlaySound(m_SoundName);
                m_LastPlayed = m_TotalTime;
            }
        }

        public override void Update(GameTime gametime) {
            m_TotalTime = gametime.TotalGameTime;
        }
    }
}
