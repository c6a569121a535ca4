/*
 * Raises a named event through the event manager while matching actors in the current level are
 * near the owner. Each Update scans every level actor except the owner, optionally filtering by a
 * name substring, and sends one event per actor in range. The event repeats every update for as
 * long as that actor stays close.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using NGameBase.Managers;
using NGameBase.AssetUtilities;

namespace NGameBase.Actors
{
    [Serializable()]
    public class TriggerComponent : ActorComponent
    {
        #region constants
        public enum ETriggerType
        {
            EPlayer,
            EControllable,
            ENonControllable,
            EAnything
        }
        #endregion


        #region fields
        ETriggerType m_TriggerType;
        int m_TriggerDistance;
        string m_TriggerName;
        string m_ActorName;
        #endregion


        #region constructor / destructor / enabling
        public TriggerComponent()
        {
        }


        #endregion

        #region properties
        public ETriggerType TriggerType
        {
            get
            {
                return m_TriggerType;
            }
            set
            {
                m_TriggerType = value;
            }
        }

        public int TriggerDistance
        {
            get
            {
                return m_TriggerDistance;
            }
            set
            {
                m_TriggerDistance = value;
            }
        }

        public string TriggerName
        {
            get
            {
                return m_TriggerName;
            }
            set
            {
                m_TriggerName = value;
            }
        }
        public string ActorName
        {
            get
            {
                return m_ActorName;
            }
            set
            {
                m_ActorName = value;
            }
        }
        #endregion

        public override void Update(Microsoft.Xna.Framework.GameTime gametime)
        {
            List<Actor> actors = DataManager.Instance.Level.Actors;
            foreach(Actor actor in actors)
            {
                // A null or empty ActorName matches every other actor; otherwise the name only has
                // to contain it.
                if (actor != Owner && (string.IsNullOrEmpty(ActorName) || actor.Name.Contains(ActorName)))
                {
                    Vector3 dif = Owner.Position - actor.Position;
                    // Distance is truncated before the strict comparison: with TriggerDistance 10,
                    // 10.9 becomes 10 and does not fire, while 9.9 becomes 9 and does.
                    if ((int)dif.Length() < TriggerDistance)
                    {
                        // Sender is the owner and data is null, so several nearby actors produce
                        // several identical events in one update.
                        GameEvent ev = new GameEvent(TriggerName, Owner, null);
                        EventManager.Instance.SendEvent(ev);
                    }
                }
            }
        }
    }
}
