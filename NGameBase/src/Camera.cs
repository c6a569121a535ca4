/*
 * Each Update builds a box around all controlled actors, and also flowers and "Cloud" actors when
 * there are no controllers or a player holds the second ability. It eases the center toward that
 * box's middle, or toward a set target, and eases the zoom toward a value that fits the box plus a
 * 300-unit margin. The transform methods map world points to camera space (offset from center,
 * scaled so the window height spans 2 units), camera space to pixels with Y flipped, and pixels
 * back to world. Update refreshes the internal scale from the window size, so transforms reflect
 * the current window only after it runs.
 */
#region Usings


using Microsoft.Xna.Framework;
using NGameBase.Actors;
using NGameBase.Managers;


#endregion


namespace NGameBase
{
	public class Camera
	{
		private Vector2 m_ScreenOffset;
		/// <summary>
		/// Equals 2 divided by a 600-pixel window height until Update recomputes it.
		/// </summary>
		private float m_InternalZoom = 0.0033333334f;
		private bool m_IsTargetting;
		private Vector2 m_CurrentTarget;
		public float m_parallax_zoom;
		private float m_ZoomTarget;
		private float m_Zoom = 1f;
		private Vector2 m_Center;

		public Camera()
		{
			m_ScreenOffset = new Vector2(Singleton<GraphicsManager>.Instance.WindowWidth / 3, Singleton<GraphicsManager>.Instance.WindowHeight / 3);

			m_Center = new Vector2(0, 0);
		}

		public bool IsTargetting
		{
			get
			{
				return m_IsTargetting;
			}
			set
			{
				m_IsTargetting = value;
			}
		}
		public Vector2 CurrentTarget
		{
			get
			{
				return m_CurrentTarget;
			}
			set
			{
				m_CurrentTarget = value;
			}
		}

		public void Update()
		{
			// Makes the window height span 2 camera units; a 600-pixel window gives 0.00333.
			m_InternalZoom = 2f / Singleton<GraphicsManager>.Instance.WindowHeight;

			// Wider than 4:3 scales by width, so 1920 wide gives about 0.85; otherwise by height.
			if (Singleton<GraphicsManager>.Instance.m_Aspect > 4.0f / 3.0f)
			{
				m_parallax_zoom = Singleton<GraphicsManager>.Instance.WindowWidth / 2260f;
			}
			else
			{
				m_parallax_zoom = Singleton<GraphicsManager>.Instance.WindowHeight / 1600f;
			}

			// Don't zoom or track when we are paused...
			if (Singleton<DataManager>.Instance.RunState != DataManager.GameRunState.RunWithInput)
				return;

			int framed_count = 0;
			// Starting at the infinities lets the first Min and Max simply take that actor's
			// edges.
			var bounds_min = new Vector2(float.PositiveInfinity, float.PositiveInfinity);
			var bounds_max = new Vector2(float.NegativeInfinity, float.NegativeInfinity);

			foreach (ControllerComponent controllerComponent in Singleton<DataManager>.Instance.ControllerComponents)
			{
				++framed_count;
				// Bounding boxes are relative to the owner, so adding the position gives world
				// edges.
				bounds_min.X = System.Math.Min(bounds_min.X, controllerComponent.Owner.BoundingBox.Min.X + controllerComponent.Owner.Position.X);
				bounds_min.Y = System.Math.Min(bounds_min.Y, controllerComponent.Owner.BoundingBox.Min.Y + controllerComponent.Owner.Position.Y);
				bounds_max.X = System.Math.Max(bounds_max.X, controllerComponent.Owner.BoundingBox.Max.X + controllerComponent.Owner.Position.X);
				bounds_max.Y = System.Math.Max(bounds_max.Y, controllerComponent.Owner.BoundingBox.Max.Y + controllerComponent.Owner.Position.Y);
			}

			if (Singleton<DataManager>.Instance.ControllerComponents.Count == 0 || PlayerWantsToSeeFlowers())
			{
				foreach (FlowerComponent flower in Singleton<DataManager>.Instance.GetFlowerComponents())
				{
					++framed_count;
					bounds_min.X = System.Math.Min(bounds_min.X, flower.Owner.BoundingBox.Min.X + flower.Owner.Position.X);
					bounds_min.Y = System.Math.Min(bounds_min.Y, flower.Owner.BoundingBox.Min.Y + flower.Owner.Position.Y);
					bounds_max.X = System.Math.Max(bounds_max.X, flower.Owner.BoundingBox.Max.X + flower.Owner.Position.X);
					bounds_max.Y = System.Math.Max(bounds_max.Y, flower.Owner.BoundingBox.Max.Y + flower.Owner.Position.Y);
				}

				foreach (var actor in Singleton<DataManager>.Instance.Level.Actors)
				{
					if (actor.Name.Contains("Cloud"))
					{
						++framed_count;
						bounds_min.X = System.Math.Min(bounds_min.X, actor.BoundingBox.Min.X + actor.Position.X);
						bounds_min.Y = System.Math.Min(bounds_min.Y, actor.BoundingBox.Min.Y + actor.Position.Y);
						bounds_max.X = System.Math.Max(bounds_max.X, actor.BoundingBox.Max.X + actor.Position.X);
						bounds_max.Y = System.Math.Max(bounds_max.Y, actor.BoundingBox.Max.Y + actor.Position.Y);
					}
				}
			}

			// With nothing counted and no target there is no box to frame, so center and zoom stay.
			if (framed_count == 0 && !IsTargetting)
				return;

			{
				// A t of 1 snaps to the box center; targeting eases 5% per call and the flower
				// view 3%, which wins even when targeting.
				float t = 1f;
				Vector2 new_center = (bounds_max + bounds_min) / 2f;
				if (IsTargetting)
				{
					new_center = m_CurrentTarget;
					// Targeting replaces the counted box with a 600 by 600 square around the
					// target.
					bounds_min = m_CurrentTarget - new Vector2(300);
					bounds_max = m_CurrentTarget + new Vector2(300);
					t = 0.05f;
				}

				if (PlayerWantsToSeeFlowers())
				{
					t = 0.03f;
				}

				// From center 0 toward 100 with t 0.05, the center moves to 5.
				m_Center += (new_center - m_Center) * t;

				// The margin is added after the center is chosen, so it widens the view without
				// moving it.
				bounds_max += new Vector2(300.0f);

				bounds_min -= new Vector2(300.0f);

				// Extents are measured from the eased center, and the farther side decides, so
				// both edges fit; with the 600-pixel scale an edge 600 units away gives extent 2
				// and zoom 0.5.
				float max_y_extent = m_InternalZoom * System.Math.Abs(m_Center.Y - bounds_max.Y);
				float min_y_extent = m_InternalZoom * System.Math.Abs(m_Center.Y - bounds_min.Y);
				float zoom_fit_y = 1f / System.Math.Max(max_y_extent, min_y_extent);

				float max_x_extent = m_InternalZoom * System.Math.Abs(m_Center.X - bounds_max.X);
				float min_x_extent = m_InternalZoom * System.Math.Abs(m_Center.X - bounds_min.X);
				// The horizontal half-width in camera units is the aspect ratio, not 1.
				float zoom_fit_x = Singleton<GraphicsManager>.Instance.m_Aspect / System.Math.Max(max_x_extent, min_x_extent);

				// Capped at 1, so the camera never zooms in past the base scale.
				m_ZoomTarget = System.Math.Min(1f, System.Math.Min(zoom_fit_x, zoom_fit_y));
			}

			// Both branches close 10% of the gap per call: zoom 1 toward 0.5 becomes 0.95.
			if (m_ZoomTarget < m_Zoom)
			{
				if (PlayerWantsToSeeFlowers())
				{
					m_Zoom += (m_ZoomTarget - m_Zoom) * 0.1f;
				}
				else
				{
					m_Zoom += (m_ZoomTarget - m_Zoom) * 0.1f;
				}
			}
			else
			{
				// Raising to the power 1 leaves the difference unchanged, so zooming in also eases
				// 10% per call.
				var delta = (float)System.Math.Pow(m_ZoomTarget - m_Zoom, 1);

				m_Zoom += delta * 0.1f;
			}
		}

		private bool PlayerWantsToSeeFlowers()
		{
			foreach (Player player in Singleton<DataManager>.Instance.Players)
			{
				// True as soon as any player holds the second ability.
				if (player.Controller.IsButtonPressed(ESpecialGameButtons.SecondAbility))
					return true;
			}

			return false;
		}

		/// <summary>
		/// Transforms a point from world-space into camera space
		/// </summary>
		public Vector2 TransformWorldToCamera(Vector2 position)
		{
			// The center maps to (0,0); at zoom 1 in a 600-pixel window, a point 300 units above
			// it maps to Y 1, the top edge.
			Vector2 transformed_pos = position - m_Center;
			transformed_pos.X *= m_Zoom * m_InternalZoom; // zoom-factor
			transformed_pos.Y *= m_Zoom * m_InternalZoom; // zoom-factor

			return transformed_pos;
		}

		/// <summary>
		/// Transforms a point from camera space into screen space
		/// </summary>
		public Vector2 TransformCameraToScreen(Vector2 position)
		{
			Vector2 pos = position;
			// Shifts X from [-aspect, aspect] and Y from [-1, 1] into [0, 1], flipping Y so camera
			// up becomes pixel row 0; camera (0,0) lands at the window center.
			pos.X += Singleton<GraphicsManager>.Instance.m_Aspect;
			pos.X /= (Singleton<GraphicsManager>.Instance.m_Aspect * 2);
			pos.Y += 1;
			pos.Y /= 2;
			pos.Y = 1 - pos.Y;

			pos.X *= Singleton<GraphicsManager>.Instance.WindowWidth;
			pos.Y *= Singleton<GraphicsManager>.Instance.WindowHeight;
			return pos;
		}

		public Vector2 TransformWorldToScreen(Vector2 position)
		{
			// Same mapping as TransformCameraToScreen, applied to the world-to-camera result.
			Vector2 pos = TransformWorldToCamera(position);
			pos.X += Singleton<GraphicsManager>.Instance.m_Aspect;
			pos.X /= (Singleton<GraphicsManager>.Instance.m_Aspect * 2);
			pos.Y += 1;
			pos.Y /= 2;
			pos.Y = 1 - pos.Y;

			pos.X *= Singleton<GraphicsManager>.Instance.WindowWidth;
			pos.Y *= Singleton<GraphicsManager>.Instance.WindowHeight;
			return pos;
		}

		public Vector2 TransformScreenToWorld(Vector2 screen_pos)
		{
			// Undoes TransformWorldToScreen step by step: pixels to [0, 1], then to camera units,
			// then divides by the zoom and adds the center.
			Vector2 transformed_pos = screen_pos / new Vector2(Singleton<GraphicsManager>.Instance.WindowWidth, Singleton<GraphicsManager>.Instance.WindowHeight);
			transformed_pos.Y = 2 * (1 - transformed_pos.Y) - 1;
			transformed_pos.X = Singleton<GraphicsManager>.Instance.m_Aspect * (transformed_pos.X * 2 - 1);

			Vector2 world_pos = transformed_pos / (m_Zoom * m_InternalZoom) + m_Center;
			return world_pos;
		}

		public float Zoom
		{
			get { return m_Zoom; }
			// Update keeps easing this toward its own target, so a value set here drifts away
			// while the game runs with input.
			set { m_Zoom = value; }
		}

		public Vector2 Center
		{
			get { return m_Center; }
			set { m_Center = value; }
		}

	}
}
