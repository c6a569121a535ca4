/*
 * Holds animation data as two integer tile values and a dictionary from animation name to an
 * ordered list of integer/boolean pairs. Every member is a public read-write property, so XML
 * serialization can round-trip the data, and the dictionary exists from construction, so it stays
 * non-null until replaced.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using NGameBase.Serializing;

namespace NGameBase.Actors
{
    /// <summary>
    /// This class handles the settings of an animation.
    /// </summary>
    [Serializable]
    public class AnimationSettings
    {
        private int m_TileX;
        private int m_TileY;

        public int TileX
        {
            get { return m_TileX; }
            set { m_TileX = value; }
        }
        public int TileY
        {
            get { return m_TileY; }
            set { m_TileY = value; }
        }

        public SerializableDictionary<string, List<Pair<int, bool> > > Animations
        {
            get { return m_Animations; }
            set { m_Animations = value; }
        }
        private SerializableDictionary<string, List<Pair<int, bool> > > m_Animations = new SerializableDictionary<string, List<Pair<int, bool> > >();
    }
}
