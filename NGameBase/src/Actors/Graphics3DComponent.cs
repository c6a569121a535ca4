/*
 * Loads a model asset and derives an axis-aligned box from its mesh bounding spheres. Setting
 * ModelAsset loads the model and rebuilds that box; GetBoundingBox then scales it and adds the
 * component offset. Scale and ParallaxFactor are kept within range by their setters, and Draw
 * returns at once when no model is loaded.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using NGameBase.Managers;
using NGameBase.AssetUtilities;

namespace NGameBase.Actors
{
    [Serializable()]
    public class Graphics3DComponent : DrawableComponent
    {
        #region members
        /// <summary>
        /// Not serialized; set only when ModelAsset is assigned.
        /// </summary>
        [NonSerialized]
        private Model m_Model;
        [NonSerialized]
        private BoundingBox m_BB;

        /// <summary>
        /// Multiplies the model box in GetBoundingBox; the setter turns negatives into 0.
        /// </summary>
        private float m_Scale;

        private Vector2 m_ParallaxFactor;

        private string m_Filename;

        #endregion

        #region properties
        public float Scale
        {
            get
            {
                return m_Scale;
            }
            set
            {
                m_Scale = Math.Max(0, value);
            }
        }

        public Vector2 ParallaxFactor
        {
            get
            {
                return m_ParallaxFactor;
            }
            set
            {
                // Each axis clamped to [0, 1].
                m_ParallaxFactor = new Vector2(Math.Max(0, Math.Min(1, value.X)), Math.Max(0, Math.Min(1, value.Y)));
            }
        }

        [TypeConverter(typeof(PropertyContentConverter<ModelAsset>))]
        public string ModelAsset
        {
            get
            {
                return m_Filename;
            }
            // The box starts empty for each model, so it holds only that model's meshes.
            set
            {
                m_Filename = value;
                m_Model = AssetManager.Instance.GetAsset<ModelAsset, Model>(m_Filename);
                m_BB = new BoundingBox(new Vector3(float.MaxValue), new Vector3(float.MinValue));
                foreach (var mesh in m_Model.Meshes)
                {
                    // Each mesh adds the cube enclosing its sphere: centre (0, 2, 0) with radius 1
                    // gives Y from 1 to 3. With no meshes, Min stays at float.MaxValue and Max at
                    // float.MinValue.
                    m_BB.Min.X = Math.Min(m_BB.Min.X, mesh.BoundingSphere.Center.X - mesh.BoundingSphere.Radius);
                    m_BB.Min.Y = Math.Min(m_BB.Min.Y, mesh.BoundingSphere.Center.Y - mesh.BoundingSphere.Radius);
                    m_BB.Min.Z = Math.Min(m_BB.Min.Z, mesh.BoundingSphere.Center.Z - mesh.BoundingSphere.Radius);

                    m_BB.Max.X = Math.Max(m_BB.Max.X, mesh.BoundingSphere.Center.X + mesh.BoundingSphere.Radius);
                    m_BB.Max.Y = Math.Max(m_BB.Max.Y, mesh.BoundingSphere.Center.Y + mesh.BoundingSphere.Radius);
                    m_BB.Max.Z = Math.Max(m_BB.Max.Z, mesh.BoundingSphere.Center.Z + mesh.BoundingSphere.Radius);
                }
            }
        }
        #endregion

        #region constructor / destructor
        public Graphics3DComponent()
        {
            m_Scale = 1.0f;
            m_ParallaxFactor = new Vector2(0, 0);
        }
        #endregion

        #region methods

        #region drawing
        public override void Draw(GameTime gametime)
        {
            if (m_Model == null)
            {
                return;
            }
        }
        #endregion

        public override BoundingBox GetBoundingBox()
        {
            // Corners are scaled about the model origin before the offset is added, so the offset
            // itself is not scaled.
            return new BoundingBox(m_Scale * m_BB.Min + m_Offset, m_Scale * m_BB.Max + m_Offset);
        }

        #endregion
    }
}
