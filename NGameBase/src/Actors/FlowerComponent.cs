using System;
using System.Linq;
using Microsoft.Xna.Framework;
using NGameBase.Managers;
using System.Xml.Serialization;
using NGameBase.Serializing;

namespace NGameBase.Actors
{
    /// <summary>
    /// flower that grows when it rains nearby
    ///  
    /// you should only create this from xml file / serialized actor.
    /// there are events associated with it
    /// 
    /// </summary>
    [Serializable()]
    public class FlowerComponent : ActorComponent, IGameSerializable
    {
        private float m_AccumulatedTime;
        private EColor m_Color;
        private int m_TriggerDistance;
        private int m_Growth;
        private int m_Size;
        private float m_TimeToShrink;
        private float m_AccumulatedShrink;

        public FlowerComponent()
        {
        }

        #region Properties
        public EColor Color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }

        public int TriggerDistance
        {
            get { return m_TriggerDistance; }
            set { m_TriggerDistance = value; }
        }

        /// <summary>
        /// growth will be clamped from 1 to 64 as max.
        /// size will be updated
        /// </summary>
        public int Growth
        {
            get { return m_Growth; }
            set
            {
                m_Growth = Math.Max(1, value);
                m_Growth = Math.Min(64, m_Growth);
                if (Owner != null)
                {
                    UpdateGraphics();
                }
            }
        }

        /// <summary>
        /// size will be clamped from 1 to 6
        /// </summary>
        public int Size
        {
            get { return m_Size; }
            set
            {
                m_Size = Math.Max(1, value);
                m_Size = Math.Min(6, m_Size);
                if (Owner != null)
                {
                    UpdateGraphics();
                }
            }
        }

        public float TimeToShrink
        {
            get { return m_TimeToShrink; }
            set { m_TimeToShrink = value; }
        }

        #endregion

        public override void Update(GameTime gametime)
        {
            // Rain is checked before shrink and size change, so growth from this frame shows in
            // this frame's size and texture.
            CheckForRain();
            CheckForShrink(gametime);
            CheckForSizeChange();
            UpdateScore(gametime);
        }

        private void UpdateScale()
        {
            // GetOwnerGraphics can return null, and then this line throws.
            Graphics2DComponent gfx = GetOwnerGraphics();
            gfx.Scale = 1 + GetDistToNextSize();
        }

        /// <summary>
        /// size max is 6
        /// </summary>
        /// <returns>float between 0 and 1</returns>
        private float GetDistToNextSize()
        {
            int this_size_start = GetRequiredGrowth(Size);
            int next_size_start = GetRequiredGrowth(Size + 1);
            // At size 6 both bounds come from m_Growth. They are equal, so this returns 1 and
            // avoids a divide by zero.
            if (this_size_start == next_size_start)
            {
                return 1.0f;
            }
            // Growth at or past 36 lands here. E.g. growth 12 at size 3 gives (12-9)/(16-9), about
            // 0.43.
            return (float)(m_Growth - this_size_start) / (next_size_start - this_size_start);
        }

        /// <summary>
        /// use sqrt because the growth grows quadratically.
        /// growth 1 == size 1
        /// growth 4 == size 2
        /// growth 9 == size 3
        /// growth 16 == size 4
        /// growth 25 == size 5
        /// growth 36 == size 6
        /// 
        ///  if size is more than 6 (the max size) then use the current growth
        /// </summary>
        /// <param name="size">size to get max growth for - max is 6</param>
        /// <returns>max growth</returns>
        private int GetRequiredGrowth(int size)
        {
            // Past size 6 the start of the next size is taken as the current growth. This makes
            // the band zero wide so the caller can catch it.
            if (size > 6)
            {
                return m_Growth;
            }
            return size * size;
        }

        private void UpdateScore(GameTime gametime)
        {
            m_AccumulatedTime += (float)gametime.ElapsedGameTime.TotalSeconds;
            // update score once every second.
            if (m_AccumulatedTime > 1.0f)
            {
                // Subtract one second instead of resetting, so the once-per-second rate does not
                // drift.
                m_AccumulatedTime -= 1.0f;
                GameEvent ev = new GameEvent("FlowerScore", this, null);
                Singleton<EventManager>.Instance.SendEvent(ev);
            }
        }

        private void CheckForSizeChange()
        {
            int new_size = GetSize();
            if (new_size != Size)
            {
                // The setter clamps to 1..6 and already calls UpdateGraphics when there is an
                // owner.
                Size = new_size;
                UpdateGraphics();
            }
        }

        private void UpdateGraphics()
        {
            if (Size > 0 && Size < 7)
            {
                String texture_name = "";
                if (Color == EColor.EPink)
                {
                    texture_name += "Pink";
                }
                else if (Color == EColor.EYellow)
                {
                    texture_name += "Yellow";
                }
                else if (Color == EColor.EWhite)
                {
                    texture_name += "White";
                }
                // The texture name is the colour prefix, then "Plant", then the size, e.g.
                // "PinkPlant3". An unknown colour gives just "Plant3".
                texture_name += "Plant" + Size.ToString();
                try
                {
                    // With no graphics component gfx is null, and the exception is caught and
                    // logged below.
                    Graphics2DComponent gfx = GetOwnerGraphics();
                    gfx.TextureAsset = texture_name;
                }
                catch (Exception)
                {
                    Singleton<Logger>.Instance.Log("flower could not change to " + texture_name + "\n");
                }
            }
        }

        /// <summary>
        /// gets the graphics component belonging to the origin actor, only searching
        /// for 1 depth inside the actor.
        /// </summary>
        /// <returns>graphis component or null if none</returns>
        private Graphics2DComponent GetOwnerGraphics()
        {
            // Only the owner's direct components are searched. The first Graphics2DComponent found
            // wins.
            foreach (ActorComponent ac in Owner.Components)
            {
                if (ac is Graphics2DComponent)
                {
                    return (Graphics2DComponent)ac;
                }
            }

            return null;
        }

        private void CheckForShrink(GameTime gametime)
        {
            m_AccumulatedShrink += (float)gametime.ElapsedGameTime.TotalSeconds;
            // Only one step is taken per frame even if several periods have passed. With
            // TimeToShrink at zero or below, growth drops by one every frame.
            if (m_AccumulatedShrink > m_TimeToShrink)
            {
                // Goes through the property so the 1..64 clamp holds and the texture refreshes.
                Growth--;
                // Subtract rather than reset, so time left over carries into the next shrink
                // period.
                m_AccumulatedShrink -= m_TimeToShrink;
            }
        }

        /// <summary>
        /// checks the OWNER's distance to raindrops.
        /// WARNING: this function originates from the actor itself.
        /// </summary>
        private void CheckForRain()
        {
            foreach (Actor ac in Singleton<DataManager>.Instance.Level.Actors)
            {
                if (ac != Owner && ac.Name.Contains("Raindrop"))
                {
                    Vector3 diff = Owner.Position - ac.Position;
                    // The distance is truncated to int before the check, so a drop at 9.9 counts
                    // as 9.
                    if ((int)diff.Length() < TriggerDistance)
                    {
                        // Each raindrop inside TriggerDistance adds one growth, clamped at 64.
                        Growth++;
                        // This only queues the drop for removal. The level's actor list is not
                        // changed during this loop, and the drop is skipped in later frames.
                        Singleton<DataManager>.Instance.Level.RemoveActor(ac);
                        Singleton<SoundManager>.Instance.PlaySound("Raindrop4");
                    }
                }
            }
        }

        /// <summary>
        /// size is square root of growth
        /// </summary>
        /// <returns>one of (0, 1, 2, 3, 4, 5, 6) - 0 only if growth is 0 or negative</returns>
        private int GetSize()
        {
            // With Growth clamped to 1..64 this gives 1..8. Size then clamps that to 6, so growth
            // 49 and above stays at size 6.
            return (int)(Math.Sqrt(Growth));
        }

        public void OnDeserialized()
        {
            // update everything the get the correct gfx.
            CheckForSizeChange();
            UpdateGraphics();
        }
    }
}
