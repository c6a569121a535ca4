using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;

namespace NGameBase.Managers
{
   /// <summary>
    /// manages game-issued events
   /// </summary>
    public class GameEvent
    {
        /// <summary>
        /// name of the event
        /// </summary>
        public string Name
        {
            get
            {
                return m_Name;
            }
            set
            {
                m_Name = value;
            }
        }

        /// <summary>
        /// object that sent the event
        /// </summary>
        public object Sender
        {
            get
            {
                return m_Sender;
            }
            set
            {
                m_Sender = value;
            }
        }

        /// <summary>
        /// data that was sent with the event.
        /// </summary>
        public object Data
        {
            get
            {
                return m_Data;
            }
            set
            {
                m_Data = value;
            }
        }

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="name">name of the event</param>
        /// <param name="sender">object that sent the event</param>
        /// <param name="data">data that was sent with the event</param>
        public GameEvent(string name, object sender, object data)
        {
            m_Name = name;
            m_Sender = sender;
            m_Data = data;
        }

        /// <summary>
        /// name of the event
        /// </summary>
        private string m_Name;

        /// <summary>
        /// object that sent the event
        /// </summary>
       private object m_Sender;

        /// <summary>
        /// data that was sent with the event.
        /// </summary>
       private object m_Data;
    }

    public class TimedEvent : GameEvent
    {
        public TimedEvent(string name, object sender, object data, TimeSpan time)
            : base(name, sender, data)
        {
            m_Time = time;
        }
        public TimeSpan Time
        {
            get { return m_Time; }
            set { m_Time = value; }
        }
        private TimeSpan m_Time;
    }

    /// <summary>
    /// manages the game events.
    /// 
    /// the game event is a class that has the name of the event, the object 
    /// that sent the event and the data that was sent with the event.
    /// 
    /// so the event manager is conceptually listening to string information
    /// and delegating it to (other) systems.
    /// </summary>
    public class EventManager : Singleton<EventManager>
    {
        private Dictionary<string, LinkedList<IEventListener>> m_EventListeners;
        private LinkedList<TimedEvent> m_TimedEvents;

        /// <summary>
        /// ontains the event listeners. the key is the eventname and value in
        /// the linked list is the object that listens to said event.
        /// 
        /// ctor.
        /// </summary>
        private EventManager()
        {
            m_EventListeners = new Dictionary<string, LinkedList<IEventListener>>();
            m_TimedEvents = new LinkedList<TimedEvent>();
        }
        /// <summary>
        /// sends an event to interested listeners
        /// </summary>
        /// <param name="gameevent">event containing name of event</param>
        public void SendEvent(GameEvent gameevent)
        {
            if (m_EventListeners.ContainsKey(gameevent.Name))
            {
                // A copy is walked, so a listener may register or unregister for this same name
                // during HandleEvent.
                foreach (IEventListener listener in m_EventListeners[gameevent.Name].ToList())
                {
                    listener.HandleEvent(gameevent);
                }
            }
        }

        /// <summary>
        /// registers a timed event
        /// </summary>
        /// <param name="gameevent"></param>
        public void RegisterTimedEvent(TimedEvent gameevent)
        {
            // Time is turned from a delay into an absolute game time. The event passed in is
            // changed.
            gameevent.Time += Singleton<DataManager>.Instance.GameTime.TotalGameTime;
            foreach (TimedEvent item in m_TimedEvents)
            {
                // The list is kept with the latest time first. A new event goes before the first
                // item that is due sooner.
                if (item.Time < gameevent.Time)
                {
                    m_TimedEvents.AddBefore(m_TimedEvents.Find(item), gameevent);
                    return;
                }

            }
            m_TimedEvents.AddLast(gameevent);
        }


        public void SendTimedEvents(GameTime time)
        {
            List<TimedEvent> sentevents= new List<TimedEvent>();
            // Due events are gathered first and removed after, because removing during a
            // LinkedList foreach would throw; a copy is walked, so a handler may register more.
            foreach (TimedEvent tev in m_TimedEvents.ToList())
            {
                // Strictly before: an event due exactly now waits one more frame.
                if (tev.Time < time.TotalGameTime)
                {
                    SendEvent(tev);
                    sentevents.Add(tev);
                }
            }
            foreach (TimedEvent tev in sentevents)
            {
                m_TimedEvents.Remove(tev);
            }
        }




        /// <summary>
        /// registers a listener for an event
        /// </summary>
        /// <param name="eventname">name of event</param>
        /// <param name="listener">listening object</param>
        public void RegisterListener(string eventname, IEventListener listener)
        {
            if (!m_EventListeners.ContainsKey(eventname))
            {
                m_EventListeners.Add(eventname, new LinkedList<IEventListener>());
            }
            // Duplicates are ignored, so each listener gets an event at most once.
            if (!m_EventListeners[eventname].Contains(listener))
            {
                m_EventListeners[eventname].AddLast(listener);
            }
        }

        /// <summary>
        /// unregisters a listener for an event
        /// </summary>
        /// <param name="eventname">name of event</param>
        /// <param name="listener">listening object</param>
        public void UnregisterListener(string eventname, IEventListener listener)
        {
            if (m_EventListeners.ContainsKey(eventname))
            {
                if (m_EventListeners[eventname].Contains(listener))
                {
                    m_EventListeners[eventname].Remove(listener);
                    // An empty list is dropped so SendEvent's lookup stays cheap and the
                    // dictionary does not grow.
                    if (m_EventListeners[eventname].Count == 0)
                    {
                        m_EventListeners.Remove(eventname);
                    }
                }
            }
        }
    }
}
