/*
 * Loads a race track scene and prepares it for play, reporting progress on the given task. Load
 * spends 60% of the state increment deserializing the scene. It then scans the root actors for the
 * track, check lines and check-line lists and adjusts transform scales. The remaining 40% covers
 * loading each track piece's height map and finding the start piece, after which the ground and
 * wall collision bodies are configured. LoadFrontEndScene loads a scene without a track and adds a
 * default camera.
 */
using System;
using System.Collections.Generic;
using cynovik;
using cynovik.componentsold;
using cynovik.componentsold.cameras;
using cynovik.componentsold.transforms;
using sydaro;
using sydaro.CollisionGroup;
using sydaro.physics;
using Vectormath.Aos;

namespace sydaro.track
{	
	public class TrackLoaderSB : TrackLoader
	{
		public TrackLoaderSB()
		{
		}

		#region TrackLoader Members

		public override TrackLoader.Result Load(SceneDeserializer sceneDeserializer, Task task, float stateInc)
		{
            // Load main scene
			Scene scene = sceneDeserializer.Deserialize(task, stateInc * 6.0f / 10.0f);

			// Prepare outputs
			TrackComponent trackComponent = null;
			List<CheckLineComponent> checkLineComponents = new List<CheckLineComponent>();
			List<CheckLineListComponent> checkLineListComponents = new List<CheckLineListComponent>();

			// Find track, check lines and track piece instance
			List<Actor> rootActors = scene.GetRootActors();
			foreach (Actor actor in rootActors)
			{
				// Only the first actor with a TrackComponent becomes the track; any later ones are
				// ignored.
				if (trackComponent == null)
				{
					TrackComponent component = actor.GetComponent<TrackComponent>(TrackComponent.Type());
					if (component != null)
					{
						trackComponent = component;

						// Force decal on track by adjusting position and scale
						TransformComponent transformComponent = actor.GetComponent<TransformComponent>(TransformComponent.Type());
						if (transformComponent != null)
						{
							transformComponent.SetLocalPosition(new Vector3(0.0f));
							// The track actor is moved to the origin and scaled by 1.001 here,
							// then scaled by 1.0001 again below like every root actor, ending at
							// about 1.0011 times its original scale.
							transformComponent.SetLocalScale(transformComponent.GetLocalScale() * 1.001f);
						}
					}
				}

				CheckLineComponent checkLineComponent = actor.GetComponent<CheckLineComponent>(CheckLineComponent.Type());
				if (checkLineComponent != null)
					checkLineComponents.Add(checkLineComponent);

				CheckLineListComponent checkLineListComponent = actor.GetComponent<CheckLineListComponent>(CheckLineListComponent.Type());
				if (checkLineListComponent != null)
					checkLineListComponents.Add(checkLineListComponent);

				// Volumes need a hair more scale
				TransformComponent transformComponent1 = actor.GetComponent<TransformComponent>(TransformComponent.Type());
				if (transformComponent1 != null)
					transformComponent1.SetLocalScale(transformComponent1.GetLocalScale() * 1.0001f);		
			}
			
			// Load track pieces
			TrackPieceComponent startTrackPiece = null;
			HeightMapLoader heightMapLoader = new HeightMapLoader();
			if (trackComponent != null)
			{
				// Piece-loop progress is split into one step per four pieces using integer
				// division. For example, 10 pieces give 10 / 4 = 2 steps of 0.2 × stateInc each,
				// added at indices 4 and 8, for 0.4 × stateInc in total.
				float trackPieceProgressPerStep = (stateInc * 4.0f / 10.0f) / (trackComponent.GetTrackPieces().Count / 4);

				List<TrackPieceComponent> trackPieceComponents = trackComponent.GetTrackPieces();
				int totalChunks = trackPieceComponents.Count;
				int index = 0;
				foreach (TrackPieceComponent trackPiece in trackPieceComponents)
				{
					HeightMapComponent heightMapComponent = trackPiece.GetActorUnsafe().GetComponent<HeightMapComponent>(HeightMapComponent.Type());
					if(heightMapComponent != null)
					{
						heightMapComponent.Load(heightMapLoader);
					}

					// If several pieces carry a StartTrackPieceComponent, the last one in list
					// order wins.
					if (trackPiece.GetActorUnsafe().GetComponent<StartTrackPieceComponent>(StartTrackPieceComponent.Type()) != null)
						startTrackPiece = trackPiece;

					// Update progress bar
					if (index > 0 && (index % 4) == 0)
					{
						task.SetProgress(task.GetProgress() + trackPieceProgressPerStep);
					}
					index++;
				}
			}

			// The ground and wall colliders are child actors found by name; SetupRigidBody skips
			// any that are missing.
			SetupRigidBody(trackComponent.GetActor(), "ground_collider", CollisionGroup.collisionGroup.CollisionGroup_TrackGround);
			SetupRigidBody(trackComponent.GetActor(), "wall_collider", CollisionGroup.collisionGroup.CollisionGroup_TrackWall);

			// Return result
			return new TrackLoader.Result(scene, trackComponent, startTrackPiece, checkLineComponents, checkLineListComponents);
		}

		public TrackLoader.Result LoadFrontEndScene(SceneDeserializer sceneDeserializer)
		{
            // Load main scene
			Scene scene = sceneDeserializer.Deserialize();

			List<Actor> rootActors = scene.GetRootActors();
			foreach (Actor actor in rootActors)
			{		
				// Volumes need a hair more scale
				TransformComponent transformComponent1 = actor.GetComponent<TransformComponent>(TransformComponent.Type());
				if (transformComponent1 != null)
					transformComponent1.SetLocalScale(transformComponent1.GetLocalScale() * 1.001f);		
			}

			// Also change FOV
			Actor cameraActor = new Actor("Camera");
			CameraComponent cameraComponent = new CameraComponent();
			cameraComponent.SetFarClip(300.0f);
			cameraComponent.SetFovy(90.0f);
			cameraActor.AddComponent(cameraComponent);
			scene.SetDefaultCamera(cameraComponent);
			scene.AddRootActor(cameraActor);

			// Return result
			return new TrackLoader.Result(scene, null, null, new List<CheckLineComponent>(), new List<CheckLineListComponent>());
		}

		#endregion

		/// <summary>
		/// Configures a named collider child of the track. It enables the custom material callback,
		/// assigns the given collision group and mask 63, and allows deactivation. It also resets
		/// the local position to the origin and the rotation to identity, so the collider sits
		/// exactly on the track actor's transform.
		/// </summary>
		private void SetupRigidBody(Actor trackActor, string childActorName, collisionGroup collisionGroup)
		{
			Actor groundColliderActor = trackActor.FindRelativeActor(childActorName);
			if (groundColliderActor != null)
			{
				RigidBodyComponent rigidBody = groundColliderActor.GetComponent<RigidBodyComponent>(RigidBodyComponent.Type());
				if (rigidBody != null)
				{
					rigidBody.EnableCustomMaterialCallback();
					rigidBody.SetCollisionGroup((short)collisionGroup);
					rigidBody.SetCollisionMask(63);
					rigidBody.EnableDeactivation();
				}

				TransformComponent transformComponent = groundColliderActor.GetComponent<TransformComponent>(TransformComponent.Type());
				if (transformComponent != null)
				{
					transformComponent.SetLocalPosition(new Vector3(0.0f));
					transformComponent.SetLocalRotation(Quat.identity());
				}
			}
		}
	};
}
