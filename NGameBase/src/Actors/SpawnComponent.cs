/*
 * Counts down a timer each frame and, when it drops below zero, builds an actor with a randomly
 * chosen raindrop name and graphics, physics and sound components. It places the actor at the
 * owner's transform plus an offset and a random jitter inside the spawn area, then adds it and its
 * components to the level and data manager. It can also schedule a timed removal event for the
 * actor. A send count of -1 means no limit.
 */
using System;
using Microsoft.Xna.Framework;
using NGameBase.AssetUtilities;
using NGameBase.Managers;

namespace NGameBase.Actors
{
	[Serializable]
	public class SpawnComponent : ActorComponent, IEventListener
	{
		Random m_Randomizer;

		/// <summary>
		/// -1 spawns without limit; a positive count is decremented per spawn and spawning stops
		/// once it reaches 0.
		/// </summary>
		private int m_TimesToSend = -1;
		private float m_TimeBetweenSpawns = 10;
		private String m_ActorAsset;
		private float m_TimeToNextSpawn;
		private Vector2 m_SpawnOffset;
		private Vector2 m_SpawnAreaSize;
		/// <summary>
		/// In seconds; -1 skips the removal event and 0 blocks spawning entirely through the check
		/// in Update.
		/// </summary>
		private int m_TimeToKeepActorsAlive;

		public SpawnComponent()
		{
			// The first spawn waits one full interval, 10 seconds by default.
			m_TimeToNextSpawn = m_TimeBetweenSpawns;
			m_TimeToKeepActorsAlive = 10;
			m_TimesToSend = -1;
			m_SpawnOffset.Y = -100;
			m_Randomizer = new Random();
		}

		public override void Update(GameTime gametime)
		{
			base.Update(gametime);

			m_TimeToNextSpawn -= (float)gametime.ElapsedGameTime.TotalSeconds;

			// After a spawn the timer restarts at the full interval, so any overshoot below zero
			// is dropped rather than carried over.
			if (m_TimeToNextSpawn < 0 && m_TimesToSend != 0 && m_TimeToKeepActorsAlive != 0)
			{
				SpawnActor();
				m_TimeToNextSpawn = m_TimeBetweenSpawns;

				if (m_TimesToSend != -1)
					--m_TimesToSend;
			}
		}

		public void SpawnActor()
		{
			try
			{
				Actor created_actor = CreateActor();

				var world_transform = Owner.Transform;

				// Random.Next excludes its upper bound, so an area 200 wide gives a jitter in
				// [-100, 99]; an area of 0 gives Next(0, 0), which returns 0.
				world_transform.M41 += (m_SpawnOffset.X + m_Randomizer.Next((int)(-m_SpawnAreaSize.X) / 2, (int)m_SpawnAreaSize.X / 2));
				world_transform.M42 += (m_SpawnOffset.Y + m_Randomizer.Next((int)(-m_SpawnAreaSize.Y) / 2, (int)m_SpawnAreaSize.Y / 2));

				created_actor.Transform = world_transform;

				Singleton<DataManager>.Instance.Level.AddActor(created_actor);

				// The components are registered with the data manager one by one, besides being
				// attached to the actor.
				foreach (ActorComponent actorComponent in created_actor.Components)
					Singleton<DataManager>.Instance.AddActorComponent(actorComponent);
			}
			catch
			{
				// Any exception while creating, placing or adding the actor is caught here and
				// only logged.
				Singleton<Logger>.Instance.Log("Couldn't spawn actor: " + m_ActorAsset + "\n");
			}
		}

		private Actor CreateActor()
		{
			const int raindropVariants = 3;
			// Next(1, 4) yields 1, 2 or 3, giving names like "Raindrop2"; that name also keys the
			// texture, polygon and sound.
			int raindropNumber = m_Randomizer.Next(1, raindropVariants + 1);


			String name = "Raindrop" + raindropNumber;

			Actor actor = Singleton<Factory<Actor>>.Instance.Create();

			actor.Name = name;
			actor.Move(Owner.Position);

			
			// With the default 10, a TimeSpan of 10 seconds is built and a "RemoveActor" event for
			// this actor is queued.
			if (m_TimeToKeepActorsAlive != - 1)
			{
				var ts = new TimeSpan(0, 0, m_TimeToKeepActorsAlive);
				var ev = new TimedEvent("RemoveActor", this, actor, ts);
				Singleton<EventManager>.Instance.RegisterTimedEvent(ev);
			}
			
			Graphics2DComponent graphics2DComponent = (Graphics2DComponent)Singleton<Factory<ActorComponent>>.Instance.Create("Graphics2DComponent");
			graphics2DComponent.Owner = actor;
			graphics2DComponent.Name = name;
			graphics2DComponent.TextureAsset = graphics2DComponent.Name;
			actor.AddComponent(graphics2DComponent);

			Physics2DComponent physics2DComponent = (Physics2DComponent)Singleton<Factory<ActorComponent>>.Instance.Create("Physics2DComponent");
			physics2DComponent.Owner = actor;
			physics2DComponent.Name = name;
			physics2DComponent.Mass = 0.01f;
			physics2DComponent.PolygonAsset = name;
			physics2DComponent.CollisionGroup = 2;

			actor.AddComponent(physics2DComponent);
		

			SoundComponent soundComponent = (SoundComponent)Singleton<Factory<ActorComponent>>.Instance.Create("SoundComponent");
			soundComponent.Owner = actor;
			soundComponent.Name = "SoundComponent";
			soundComponent.PlayOnEvent = "collision";
			// 100 milliseconds.
			soundComponent.WaitTime = new TimeSpan(0, 0, 0, 0, 100);
			soundComponent.SoundName = name;
			actor.AddComponent(soundComponent);

			return actor;
		}


		[System.ComponentModel.TypeConverter(typeof(PropertyContentConverter<ActorAsset>))]
		public String ActorAsset
		{
			get { return m_ActorAsset; }
			set { m_ActorAsset = value; }
		}

		public int TimesToSend
		{
			get { return m_TimesToSend; }
			set { m_TimesToSend = value; }
		}

		public float TimeBetweenSpawns
		{
			get { return m_TimeBetweenSpawns; }
			// Changing the interval also restarts the countdown from the new value.
			set { m_TimeBetweenSpawns = value; m_TimeToNextSpawn = m_TimeBetweenSpawns; }
		}

		public Vector2 SpawnOffset
		{
			get { return m_SpawnOffset; }
			set { m_SpawnOffset = value; }
		}

		public Vector2 SpawnAreaSize
		{
			get { return m_SpawnAreaSize; }
			set { m_SpawnAreaSize = value; }
		}

		public int TimeToKeepActorsAlive
		{
			get { return m_TimeToKeepActorsAlive; }
			set { m_TimeToKeepActorsAlive = value; }
		}

		public override void HandleEvent(GameEvent ev)
		{
			// Events are received but have no effect here.
			if (ev.Name == "")
				return;
		}

	}
}
