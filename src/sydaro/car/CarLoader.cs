/*
 * Builds car actors from prefab files and prepares their meshes for rendering. LoadPrefab and
 * LoadFrontendPrefab deserialize a prefab, tint the paint meshes through ApplyColor, and then run
 * a processing step that ends in Optimize. Optimize folds several chassis meshes into the windows
 * mesh, and through MergeLights it folds right-side light and wheel meshes into their left-side
 * counterparts. Each merge goes through CombineMesh, which decodes both meshes' positions and UVs
 * to floats, appends the second mesh after the first, requantizes the result to 16-bit with BoxFit
 * and concatenates the submesh 0 indices. Colour has to be applied before Optimize, because vertex
 * colours survive a merge only when both meshes already carry them.
 */
using System.Collections.Generic;
using System.IO;
using cynovik;
using cynovik.app;
using cynovik.componentsold;
using cynovik.componentsold.m3g;
using cynovik.componentsold.transforms;
using cynovik.m3g;
using cynovik.math;
using general.math;
using microedition.m3g;
using sydaro.cameras;
using sydaro.debug;
using sydaro.lighting;
using sydaro.physics;
using Vectormath.Aos;
using general.rendering;

namespace sydaro.car
{
	public class CarLoader
	{
		/// <summary>
		/// Scratch list shared by every call to CreateNitroCameraSpaceEffect. It is cleared after
		/// each use so the next call starts empty.
		/// </summary>
		static private List<NitroComponent> nitroComponents = new List<NitroComponent>();
		/// <summary>
		/// Lowest HSV value a car colour may have after ScaleCarColour, on whatever scale
		/// MathUtilities.ConvertRGBtoHSV uses.
		/// </summary>
		private const float MINIMUM_COLOUR_VALUE = 10f;
		/// <summary>
		/// Path filter passed to the deserializer on the low tier. If a path contains MESH_metal,
		/// it tries the MESH_metal_lod variant, then MESH_lod, and keeps the original path when
		/// neither object exists in the file. The file name is never changed.
		/// </summary>
		private static void AssetFilter(AssetCollection collection, string file, string path, out string newfile,
			out string newpath)
		{
			newfile = file;
			newpath = path;
			int index = newpath.IndexOf("MESH_metal");
			if (index != -1)
			{
				string prefix = newpath.Substring(0, index);
				// 10 is the length of "MESH_metal", so postfix is whatever follows it. For
				// example, "Chassis/MESH_metal/mesh" gives prefix "Chassis/" and postfix "/mesh",
				// and the candidate becomes "Chassis/MESH_metal_lod/mesh". Only the first
				// occurrence is replaced.
				string postfix = newpath.Substring(index + 10);
				newpath = prefix + "MESH_metal_lod" + postfix;
				// Candidate paths are looked up only under the first object of the loaded file.
				List<Object3D> objs = collection.GetM3GFile(newfile);
				Object3D result = AssetCollection.FindM3GObject(objs[0], newpath);
				if (result == null)
				{
					// Second candidate: the postfix is kept, but the whole MESH_metal segment is
					// replaced by MESH_lod.
					newpath = prefix + "MESH_lod" + postfix;
					result = AssetCollection.FindM3GObject(objs[0], newpath);
					if (result == null)
					{
						newpath = path;
					}
				}
			}
		}

		public CarLoader()
		{
			
		}
		
		public Actor LoadPrefab(string prefabFilename, ObjectCache cache)
		{
			return LoadPrefab(prefabFilename, cache, Color.WHITE);
		}

		/// <summary>
		/// Loads an in-game car. Colour is applied before ProcessPrefabActor because that step runs
		/// Optimize, and on the low tier Optimize merges the paint mesh into another mesh. The
		/// colour written here is what gets carried into that merge.
		/// </summary>
		public Actor LoadPrefab(string prefabFilename, ObjectCache cache, Color color)
		{
			Actor carActor;
			// Only the low tier substitutes LOD meshes through AssetFilter. Other tiers load the
			// prefab paths exactly as written.
			if (Application.GetApplication().GetTier() == Application.Tier.TIER_LOW)
			{
				carActor = SceneDeserializer.DeserializePrefab(prefabFilename, "root", cache, AssetFilter);
			}
			else
			{
				carActor = SceneDeserializer.DeserializePrefab(prefabFilename, "root", cache);
			}

			// Passing true means that on the low tier ApplyColor writes per-vertex colours.
			// CombineMesh keeps colours only when both meshes have them, so this lets the paint
			// colour survive the later Optimize merge.
			ApplyColor(carActor, color, true);
			ProcessPrefabActor(carActor);
			return carActor;
		}

		public Actor LoadFrontendPrefab(string prefabFilename, ObjectCache cache, bool blurWheels)
		{
			return LoadFrontendPrefab(prefabFilename, cache, blurWheels, Color.WHITE);
		}
		
		/// <summary>
		/// Loads a car for frontend display. It passes false to both ApplyColor and, later,
		/// Optimize, so paint is always written as vertex colours and the low-tier paint merge is
		/// skipped.
		/// </summary>
		public Actor LoadFrontendPrefab(string prefabFilename, ObjectCache cache, bool blurWheels, Color color)
		{
			Actor carActor = SceneDeserializer.DeserializePrefab(prefabFilename, "root", cache);
			ApplyColor(carActor, color, false);
			ProcessFrontendPrefabActor(carActor, cache, blurWheels);
			return carActor;
		}
		
		/// <summary>
		/// Tints the paint and bonnet meshes with the colour after ScaleCarColour has clamped its
		/// brightness. It also hands that colour to the car's RaycastCarComponent when one exists.
		/// </summary>
		public static void ApplyColor(Actor carActor, Color color, bool performDirtyMerge)
		{
			List<Mesh> colorableMeshes = new List<Mesh>();
			GetColorableMeshes(carActor, colorableMeshes);
			
			Color scaledColour = ScaleCarColour(color);
			DebugOptions.LogCarColour();
			
			// A single mesh-wide colour is used only when a merge was requested and the tier is
			// not low. In every other case each mesh gets a fresh per-vertex colour array from
			// ColourMesh, which CombineMesh can carry through a merge.
			if(performDirtyMerge && Application.GetApplication().GetTier() != Application.Tier.TIER_LOW)
			{
				for(int index = 0; index < colorableMeshes.Count; index++)
				{
					colorableMeshes[index].SetColor((uint) scaledColour.GetARGB());
				}
			}
			else
			{
				for(int index = 0; index < colorableMeshes.Count; index++)
				{
					ColourMesh(colorableMeshes[index], scaledColour);
				}
			}

			RaycastCarComponent carComponent = carActor.GetComponent<RaycastCarComponent>(RaycastCarComponent.Type());
			if(carComponent != null)
			{
				carComponent.SetColor(scaledColour);
			}
		}

		/// <summary>
		/// Raises very dark colours to a minimum brightness. When the HSV value is below 10,
		/// saturation is scaled down by value/10 and value is set to 10. For example, S=200 and V=5
		/// become S=100 and V=10. Brighter colours pass through the conversion unchanged apart from
		/// rounding.
		/// </summary>
		public static Color ScaleCarColour(Color color)
		{
			int[] hsv = new int[3];
			MathUtilities.ConvertRGBtoHSV(hsv, color.GetRed(), color.GetGreen(), color.GetBlue());
			if (hsv[2] < MINIMUM_COLOUR_VALUE)
			{
				hsv[1] = (int) (hsv[1] * (hsv[2] / MINIMUM_COLOUR_VALUE));
				hsv[2] = (int) MINIMUM_COLOUR_VALUE;
			}
			
			int[] rgb = new int[3];
			MathUtilities.ConvertHSVtoRGB(rgb, hsv[0], hsv[1], hsv[2]);
			// Alpha is forced to fully opaque whatever the input alpha was.
			return new Color((byte)255, (byte) rgb[0], (byte) rgb[1], (byte) rgb[2]);
		}
		
		/// <summary>
		/// Adds a HemisphereMapComponent covering the paint, windows and bonnet meshes. It does
		/// nothing when the actor is null or none of those meshes exist.
		/// </summary>
		public static void AddHemisphereMap(Actor carActor, Texture2D hemisphereMap, CameraControllerManager cameraControllerManager)
		{
			if (carActor == null)
			{
				return;
			}
			
			List<Mesh> hemisphereMappedMeshes = new List<Mesh>();
			GetHemisphereMappedMeshes(carActor, hemisphereMappedMeshes);
			if (hemisphereMappedMeshes.Count > 0)
			{
				HemisphereMapComponent hemisphereMapComponent = new HemisphereMapComponent(hemisphereMappedMeshes, hemisphereMap, cameraControllerManager);
				carActor.AddComponent(hemisphereMapComponent);
			}
		}

		/// <summary>
		/// Only the first NitroComponent found among the actor's children gets a camera-space
		/// effect. The shared list is emptied on both paths, so stale entries never carry into the
		/// next call.
		/// </summary>
		public static void CreateNitroCameraSpaceEffect(Actor carActor)
		{
			carActor.GetComponentsInChildren<NitroComponent>(nitroComponents);
			if (nitroComponents.Count == 0)
			{
				nitroComponents.Clear();
				return;
			}
			
			nitroComponents[0].CreateCameraSpaceEffect();
			nitroComponents.Clear();
		}

		public static Mesh GetMesh(Actor carActor, string actorName)
		{
			MeshComponent meshComponent = GetMeshComponent(carActor, actorName);
			if (meshComponent != null)
			{
				return meshComponent.GetMesh();
			}
			return null;
		}
		
		/// <summary>
		/// Resolves a slash-separated path relative to the car actor. It returns null when the
		/// actor is null, the path is not found, or the found actor has no mesh component.
		/// </summary>
		public static MeshComponent GetMeshComponent(Actor carActor, string actorName)
		{
			if (carActor == null)
			{
				return null;
			}
			
			Actor relativeActor = carActor.FindRelativeActor(actorName);
			if (relativeActor != null && relativeActor.GetMeshComponent() != null)
			{
				return relativeActor.GetMeshComponent();
			}

			return null;
		}

		/// <summary>
		/// Reduces draw calls by merging meshes into the windows mesh, which this method holds as
		/// metalMesh. Plastic and lights are always merged, and badges are merged only on the low
		/// tier. Each merged component is then removed from its actor. The windows mesh's normals
		/// are then exposed as texture coordinates, MergeLights runs, and on the low tier with
		/// performDirtyMerge the paint mesh is merged in as well.
		/// </summary>
		public static void Optimize(Actor carActor, bool performDirtyMerge)
		{
			Mesh metalMesh = GetMesh(carActor, "Chassis/MESH_windows/mesh");
			if (metalMesh != null)
			{
				Appearance app = metalMesh.GetAppearance(0);
				// Normals are halved before merging, and merged meshes (except plastic, whose
				// normals are overwritten instead) are halved too, so every normal in the combined
				// buffer shares the same scale.
				ScaleNormals(metalMesh, 0.5f);

				MeshComponent plastic = GetMeshComponent(carActor, "Chassis/MESH_plastic/mesh");
				if (plastic != null)
				{
					if (plastic.GetMesh() != null)
					{
						// Plastic normals are overwritten with -128 in every component before the
						// merge.
						NukeNormals(plastic.GetMesh());
						CombineMesh(metalMesh, plastic.GetMesh());
					}

					// The component is removed even when it had no mesh, so nothing from it is
					// left to render separately.
					plastic.GetActorUnsafe().RemoveComponent(plastic);
				}

				if (Application.GetApplication().GetTier() == Application.Tier.TIER_LOW)
				{
					MeshComponent badges = GetMeshComponent(carActor, "Chassis/MESH_badging/mesh");
					if (badges != null)
					{
						if (badges.GetMesh() != null)
						{
							// The windows appearance takes the badge appearance's alpha threshold,
							// because the badges will be drawn as part of the windows mesh.
							app.GetCompositingMode().SetAlphaThreshold(badges.GetMesh().GetAppearance(0).GetCompositingMode().GetAlphaThreshold());
							ScaleNormals(badges.GetMesh(), 0.5f);
							CombineMesh(metalMesh, badges.GetMesh());
						}

						badges.GetActorUnsafe().RemoveComponent(badges);
					}
				}

				MeshComponent lights = GetMeshComponent(carActor, "Chassis/MESH_lights/mesh");
				if (lights != null)
				{
					if (lights.GetMesh() != null)
					{
						ScaleNormals(lights.GetMesh(), 0.5f);
						CombineMesh(metalMesh, lights.GetMesh());
					}

					lights.GetActorUnsafe().RemoveComponent(lights);
				}

				// Runs after all merges so that the texture-coordinate view covers the normals of
				// the combined vertex buffer.
				ConvertNormalsToTexCoords(metalMesh, 0.5f);
			}

			MergeLights(carActor);
			Mesh paintMesh = GetMesh(carActor, "Chassis/MESH_metal/mesh");
			// Low-tier dirty merge. The paint mesh is appended to the windows mesh, the paint
			// component is pointed at the combined mesh, and the windows component is removed, so
			// one mesh draws both.
			if (performDirtyMerge &&
			    Application.GetApplication().GetTier() == Application.Tier.TIER_LOW &&
			    metalMesh != null && paintMesh != null)
			{
				// The windows mesh gets white per-vertex colours so that both meshes carry colours
				// and CombineMesh keeps the paint colour written earlier by ApplyColor.
				ColourMesh(metalMesh, Color.WHITE);
				CombineMesh(metalMesh, paintMesh);

				MeshComponent paintComponent = GetMeshComponent(carActor, "Chassis/MESH_metal/mesh");
				// The paint component now renders the combined mesh, which is why the windows
				// component is removed next: otherwise that geometry would be drawn twice.
				paintComponent.SetMesh(metalMesh);

				MeshComponent windowsComponent = GetMeshComponent(carActor, "Chassis/MESH_windows/mesh");
				windowsComponent.GetActorUnsafe().RemoveComponent(windowsComponent);
			}
		}

		/// <summary>
		/// Shows a car as locked. It hides the light-effect and badge meshes, points every
		/// TextureSwapComponent at the locked texture, and puts that texture on the body, light,
		/// plastic and wheel meshes. Meshes missing from the prefab are skipped by ApplyTexture's
		/// null check.
		/// </summary>
		public static void ApplyLocked(Actor carActor, ObjectCache cache, string lockedTextureFilename)
		{
			Mesh fxMesh = GetMesh(carActor, "Chassis/MESH_lightfx/mesh");
			if (fxMesh != null)
			{
				fxMesh.SetRenderingEnable(false);
			}

			List<TextureSwapComponent> textureComponents = new List<TextureSwapComponent>();
			carActor.GetComponentsInChildren(textureComponents);
			foreach (TextureSwapComponent swapComponent in textureComponents)
			{
				swapComponent.SetTextureFilename(lockedTextureFilename);
			}
			
			// The texture file must already be in the cache, and its first object is treated as
			// the image.
			List<Object3D> array = cache.GetObjects(lockedTextureFilename);
			Object3D obj3D = array[0];
			Image2D image = Image2D.m3g_cast(obj3D);
			image.LoadTexture();

			Texture2D texture = new Texture2D(image);
			ApplyTexture(GetMesh(carActor, "Chassis/MESH_windows/mesh"), texture);
			ApplyTexture(GetMesh(carActor, "Chassis/MESH_metal/mesh"), texture);

			Mesh badges = GetMesh(carActor, "Chassis/MESH_badging/mesh");
			if (badges != null)
			{
				badges.SetRenderingEnable(false);
			}
			
			ApplyTexture(GetMesh(carActor, "Chassis/MESH_cop/mesh"), texture);
			ApplyTexture(GetMesh(carActor, "Chassis/MESH_lights/mesh"), texture);
			ApplyTexture(GetMesh(carActor, "Chassis/MESH_plastic/mesh"), texture);
			ApplyTexture(GetMesh(carActor, "Chassis/RearAxle/Locator_suspension_rear_left/MESH_wheel_rear_left/mesh"), texture);
			ApplyTexture(GetMesh(carActor, "Chassis/RearAxle/Locator_suspension_rear_right/MESH_wheel_rear_right/mesh"), texture);
			ApplyTexture(GetMesh(carActor, "Chassis/FrontAxle/Locator_suspension_front_left/MESH_wheel_front_left/mesh"), texture);
			ApplyTexture(GetMesh(carActor, "Chassis/FrontAxle/Locator_suspension_front_right/MESH_wheel_front_right/mesh"), texture);
		}

		/// <summary>
		/// Sets up an in-game car: collision group Car with mask 63, full optimization with the
		/// dirty merge allowed, and unit scale. The actor must have both a RigidBodyComponent and a
		/// TransformComponent.
		/// </summary>
		private void ProcessPrefabActor(Actor carActor)
		{
			RigidBodyComponent rigidBodyComponent = carActor.GetComponent<RigidBodyComponent>(RigidBodyComponent.Type());
			rigidBodyComponent.SetCollisionGroup((short)CollisionGroup.collisionGroup.CollisionGroup_Car);
			rigidBodyComponent.SetCollisionMask(63);
			Optimize(carActor, true);
			
			TransformComponent transformComponent = carActor.GetComponent<TransformComponent>(TransformComponent.Type());
			transformComponent.SetLocalScale(new Vector3(1f));
		}

		/// <summary>
		/// Sets up a car for frontend display. The chassis is placed at its rest height and each
		/// wheel is placed so its centre sits one radius above the chassis's zero height. Wheel
		/// meshes can optionally get the blurry texture, ambient lighting is turned off, and
		/// Optimize runs without the dirty merge.
		/// </summary>
		private void ProcessFrontendPrefabActor(Actor carActor, ObjectCache cache, bool blurWheels)
		{
			TransformComponent transformComponent = carActor.GetComponent<TransformComponent>(TransformComponent.Type());
			transformComponent.SetLocalScale(new Vector3(1f));
			
			List<RaycastAxleComponent> axleComponents = new List<RaycastAxleComponent>();
			carActor.GetComponentsInChildren(axleComponents);

			Texture2D blurredWheelTexture = null;
			if (blurWheels)
			{
				List<Object3D> objects = cache.GetObjects("/published/textures/cars/texture_wheels_blurry.m3g");
				Object3D obj3D = objects[0];
				Image2D filter = Image2D.m3g_cast(obj3D);
				filter.LoadTexture();
				blurredWheelTexture = new Texture2D(filter);
			}
			
			RaycastCarComponent carComponent = carActor.GetComponent<RaycastCarComponent>(RaycastCarComponent.Type());
			foreach (RaycastAxleComponent axleComponent in axleComponents)
			{
				// Set up wheels.
				axleComponent.FindRaycastWheelComponents();
				axleComponent.GetRadius();
				
				List<RaycastAxleComponent.WheelAttachment> wheelAttachments = axleComponent.GetWheelAttachments();
				foreach (RaycastAxleComponent.WheelAttachment wheelAttachment in wheelAttachments)
				{
					float wheelRadius = wheelAttachment.GetWheel().GetRadius();
					// Wheel local Y becomes -(restHeight - radius). For example, with rest height
					// 0.5 and radius 0.3 the wheel sits at -0.2, and with the chassis raised to
					// 0.5 below, the wheel centre ends up at 0.3, exactly one radius up.
					float wheelDistance = carComponent.GetChassisRestHeight() - wheelRadius;
					Vector3 wheelPos = wheelAttachment.GetWheel().GetActorUnsafe().GetTransformComponent().GetLocalPosition();
					wheelPos.mY = -wheelDistance;
					wheelAttachment.GetWheel().GetActorUnsafe().GetTransformComponent().SetLocalPosition(wheelPos);

					// Retroactively apply blurred texture to wheels.
					List<Actor> wheelActors = wheelAttachment.GetWheel().GetActorUnsafe().GetChildren();
					for(int i = 0; i < wheelActors.Count; i++)
					{
						// Looks at wheel children whose names do not contain "mesh" but that have
						// children of their own, and takes the mesh from the first grandchild.
						// When blurWheels is false this loop finds meshes but changes nothing.
						if(wheelActors[i].GetName().IndexOf("mesh") < 0 && wheelActors[i].GetChildren().Count > 0)
						{
							MeshComponent meshComponent = wheelActors[i].GetChildren()[0].GetMeshComponent();
							if(meshComponent != null)
							{
								if(blurWheels)
								{
									Mesh mesh = meshComponent.GetMesh();
									Appearance wheelAppearance = mesh.GetAppearance(0);
									if(wheelAppearance != null)
									{
										wheelAppearance.SetTexture(0, blurredWheelTexture);
									}
								}
							}
						}
					}
				}
			}
			
			AmbientLightingComponent ambientLightingComponent = carActor.GetComponent<AmbientLightingComponent>(AmbientLightingComponent.Type());
			if (ambientLightingComponent != null)
			{
				ambientLightingComponent.SetEnabled(false);
			}
			
			Vector3 localPosition = carActor.GetTransformComponent().GetLocalPosition();
			// Raising the chassis to its rest height pairs with the wheel offsets above.
			localPosition.mY = carComponent.GetChassisRestHeight();
			carActor.GetTransformComponent().SetLocalPosition(localPosition);
			// Passing false keeps the paint mesh separate on every tier.
			Optimize(carActor, false);
		}
		
		/// <summary>
		/// Meshes tinted by ApplyColor: paint and bonnet, each only if present.
		/// </summary>
		private static void GetColorableMeshes(Actor carActor, List<Mesh> meshes)
		{
			Mesh metalMesh = GetMesh(carActor, "Chassis/MESH_metal/mesh");
			if (metalMesh != null)
			{
				meshes.Add(metalMesh);
			}

			Mesh bonnetMesh = GetMesh(carActor, "Bonnet/mesh");
			if (bonnetMesh != null)
			{
				meshes.Add(bonnetMesh);
			}
		}
		
		/// <summary>
		/// Meshes given the hemisphere map: paint, windows and bonnet, each only if present, in
		/// that order.
		/// </summary>
		private static void GetHemisphereMappedMeshes(Actor carActor, List<Mesh> meshes)
		{
			Mesh metalMesh = GetMesh(carActor, "Chassis/MESH_metal/mesh");
			if (metalMesh != null)
			{
				meshes.Add(metalMesh);
			}
			
			Mesh windowsMesh = GetMesh(carActor, "Chassis/MESH_windows/mesh");
			if (windowsMesh != null)
			{
				meshes.Add(windowsMesh);
			}
			
			Mesh bonnetMesh = GetMesh(carActor, "Bonnet/mesh");
			if (bonnetMesh != null)
			{
				meshes.Add(bonnetMesh);
			}
		}
		
		private static void GetLitMeshes(Actor carActor, List<Mesh> meshes)
		{
			Mesh metalMesh = GetMesh(carActor, "Chassis/MESH_metal/mesh");
			if (metalMesh != null)
			{
				meshes.Add(metalMesh);
			}
			
			Mesh badgesMesh = GetMesh(carActor, "Chassis/MESH_badging/mesh");
			if (badgesMesh != null)
			{
				meshes.Add(badgesMesh);
			}
			
			Mesh plasticMesh = GetMesh(carActor, "Chassis/MESH_plastic/mesh");
			if (plasticMesh != null)
			{
				meshes.Add(plasticMesh);
			}
			
			Mesh windowsMesh = GetMesh(carActor, "Chassis/MESH_windows/mesh");
			if (windowsMesh != null)
			{
				meshes.Add(windowsMesh);
			}
			
			Mesh copMesh = GetMesh(carActor, "Chassis/MESH_cop/mesh");
			if (copMesh != null)
			{
				meshes.Add(copMesh);
			}

			Mesh bonnetMesh = GetMesh(carActor, "Bonnet/mesh");
			if (bonnetMesh != null)
			{
				meshes.Add(bonnetMesh);
			}
		}

		/// <summary>
		/// For each submesh, creates an appearance if one is missing, sets both the mesh and
		/// appearance colour to white, and binds the texture. A null mesh or texture makes this a
		/// no-op.
		/// </summary>
		private static void ApplyTexture(Mesh mesh, Texture2D texture)
		{
			if(mesh != null && texture != null)
			{
				for(int i = 0; i < mesh.GetSubmeshCount(); i++)
				{
					Appearance app = mesh.GetAppearance(i);
					if(app == null)
					{
						app = new Appearance();
						mesh.SetAppearance(i, app);
					}
					mesh.SetColor((uint)Color.WHITE.GetARGB());
					app.SetColor((uint)Color.WHITE.GetARGB());
					// The texture unit index used is the submesh index, so submesh 1 gets the
					// texture on unit 1, and so on.
					app.SetTexture(i, texture);
				}
			}
		}

		/// <summary>
		/// Merges right-side meshes into matching left-side meshes and then removes the right-side
		/// components. The pairs are brakelights, headlights (trying two naming layouts), the rear
		/// wheel meshes held as leftTaillight, and a second brakelight layout. Front and rear wheel
		/// meshes under Locator_wheel are merged only inside the second brakelight block, when its
		/// left mesh exists.
		/// </summary>
		private static void MergeLights(Actor carActor)
		{
			Mesh leftBrakelight = GetMesh(carActor, "Chassis/Locator_brakelight_left/Locator_brakelight_left/mesh");
			if (leftBrakelight != null)
			{
				// inverse(left locator) multiplied by the right locator maps vertices from the
				// right locator's space into the left locator's space, which is where the left
				// mesh's vertices live.
				Matrix4 inverseLocatorTransform = Matrix4.inverse(GetTransform(carActor, "Chassis/Locator_brakelight_left"));
				MeshComponent rightBrakelightComponent = GetMeshComponent(carActor, "Chassis/Locator_brakelight_right/Locator_brakelight_right/mesh");
				if (rightBrakelightComponent != null)
				{
					if (rightBrakelightComponent.GetMesh() != null)
					{
						Matrix4 rightTransform = inverseLocatorTransform * GetTransform(carActor, "Chassis/Locator_brakelight_right");
						CombineMesh(leftBrakelight, rightBrakelightComponent.GetMesh(), rightTransform);
					}

					// The right component is removed whenever it is found, even if it had no mesh
					// to merge.
					rightBrakelightComponent.GetActorUnsafe().RemoveComponent(rightBrakelightComponent);
				}
			}
			
			Mesh leftHeadlight = GetMesh(carActor, "Chassis/Locator_headlight_left/Locator_headlight_left/mesh");
			// Falls back to the MESH_headlight layout when the Locator_headlight_left child mesh
			// is missing. The right side does the same below.
			if (leftHeadlight == null)
			{
				leftHeadlight = GetMesh(carActor, "Chassis/Locator_headlight_left/MESH_headlight/mesh");
			}
			if (leftHeadlight != null)
			{
				Matrix4 inverseLocatorTransform = Matrix4.inverse(GetTransform(carActor, "Chassis/Locator_headlight_left"));
				MeshComponent rightHeadlightComponent = GetMeshComponent(carActor, "Chassis/Locator_headlight_right/Locator_headlight_right/mesh");
				if (rightHeadlightComponent == null)
				{
					rightHeadlightComponent = GetMeshComponent(carActor, "Chassis/Locator_headlight_right/MESH_headlight/mesh");
				}
				if (rightHeadlightComponent != null)
				{
					if (rightHeadlightComponent.GetMesh() != null)
					{
						Matrix4 rightTransform = inverseLocatorTransform * GetTransform(carActor, "Chassis/Locator_headlight_right");
						CombineMesh(leftHeadlight, rightHeadlightComponent.GetMesh(), rightTransform);
					}

					rightHeadlightComponent.GetActorUnsafe().RemoveComponent(rightHeadlightComponent);
				}
			}

			Mesh leftTaillight = GetMesh(carActor, "Chassis/RearAxle/Locator_suspension_rear_left/MESH_wheel_rear_left/mesh");
			if (leftTaillight != null)
			{
				// The left locator is combined with an X mirror before inverting, so the right
				// mesh is mirrored into the left mesh's space. The resulting negative determinant
				// makes CombineMesh reverse the triangle winding.
				Matrix4 inverseLocatorTransform = Matrix4.inverse(GetTransform(carActor, "Chassis/RearAxle/Locator_suspension_rear_left") * Matrix4.scale(new Vector3(-1f, 1f, 1f)));
				MeshComponent rightTaillightComponent = GetMeshComponent(carActor, "Chassis/RearAxle/Locator_suspension_rear_right/MESH_wheel_rear_right/mesh");
				if (rightTaillightComponent != null)
				{
					if (rightTaillightComponent.GetMesh() != null)
					{
						Matrix4 rightTransform = inverseLocatorTransform * GetTransform(carActor, "Chassis/RearAxle/Locator_suspension_rear_right");
						CombineMesh(leftTaillight, rightTaillightComponent.GetMesh(), rightTransform);
					}

					rightTaillightComponent.GetActorUnsafe().RemoveComponent(rightTaillightComponent);
				}
			}
			
			Mesh leftBrakelight2 = GetMesh(carActor, "Chassis/Locator_brakelight_left/MESH_brakelight/mesh");
			if (leftBrakelight2 != null)
			{
				Matrix4 inverseLocatorTransform = Matrix4.inverse(GetTransform(carActor, "Chassis/Locator_brakelight_left"));
				MeshComponent rightBrakelight2Component = GetMeshComponent(carActor, "Chassis/Locator_brakelight_right/MESH_brakelight/mesh");
				if (rightBrakelight2Component != null)
				{
					if (rightBrakelight2Component.GetMesh() != null)
					{
						Matrix4 rightTransform = inverseLocatorTransform * GetTransform(carActor, "Chassis/Locator_brakelight_right");
						CombineMesh(leftBrakelight2, rightBrakelight2Component.GetMesh(), rightTransform);
					}

					rightBrakelight2Component.GetActorUnsafe().RemoveComponent(rightBrakelight2Component);
				}
				
				// These wheel merges sit inside the second brakelight block, so they run only when
				// Chassis/Locator_brakelight_left/MESH_brakelight/mesh exists.
				Mesh frontLeftWheel = GetMesh(carActor, "Chassis/Locator_wheel_front_left/FrontWheelLeftMesh/mesh");
				if (frontLeftWheel != null)
				{
					Matrix4 inverseLocatorTransform2 = Matrix4.inverse(GetTransform(carActor, "Chassis/Locator_wheel_front_left") * Matrix4.scale(new Vector3(-1f, 1f, 1f)));
					MeshComponent rightFrontWheelComponent = GetMeshComponent(carActor, "Chassis/Locator_wheel_front_right/FrontWheelRightMesh/mesh");
					if (rightFrontWheelComponent != null)
					{
						if (rightFrontWheelComponent.GetMesh() != null)
						{
							Matrix4 rightTransform = inverseLocatorTransform2 * GetTransform(carActor, "Chassis/Locator_wheel_front_right");
							CombineMesh(frontLeftWheel, rightFrontWheelComponent.GetMesh(), rightTransform);
						}

						rightFrontWheelComponent.GetActorUnsafe().RemoveComponent(rightFrontWheelComponent);
					}
				}

				Mesh leftRearWheel = GetMesh(carActor, "Chassis/Locator_wheel_rear_left/RearWheelLeftMesh/mesh");
				if (leftRearWheel != null)
				{
					Matrix4 inverseLocatorTransform2 = Matrix4.inverse(GetTransform(carActor, "Chassis/Locator_wheel_rear_left") * Matrix4.scale(new Vector3(-1f, 1f, 1f)));
					MeshComponent rightRearWheelComponent = GetMeshComponent(carActor, "Chassis/Locator_wheel_rear_right/RearWheelRightMesh/mesh");
					if (rightRearWheelComponent != null)
					{
						if (rightRearWheelComponent.GetMesh() != null)
						{
							Matrix4 rightTransform = inverseLocatorTransform2 * GetTransform(carActor, "Chassis/Locator_wheel_rear_right");
							CombineMesh(leftRearWheel, rightRearWheelComponent.GetMesh(), rightTransform);
						}

						rightRearWheelComponent.GetActorUnsafe().RemoveComponent(rightRearWheelComponent);
					}
				}
			}
		}

		/// <summary>
		/// Merge without a transform: the default matrix is passed but ignored because useTransform
		/// is false.
		/// </summary>
		private static void CombineMesh(Mesh base_, Mesh additional)
		{
			CombineMesh(base_, additional, default(Matrix4), false);
		}

		private static void CombineMesh(Mesh base_, Mesh additional, Matrix4 transform)
		{
			CombineMesh(base_, additional, transform, true);
		}

		/// <summary>
		/// Appends additional's vertices after base_'s and replaces base_'s vertex buffer.
		/// Positions and UVs are decoded to floats, optionally transformed, and refitted to 16-bit
		/// with BoxFit. Colours are combined only when both meshes have them, and normals are
		/// always concatenated. Only submesh 0 of each mesh is merged, with the added indices
		/// shifted past the base vertices.
		/// </summary>
		private static void CombineMesh(Mesh base_, Mesh additional, Matrix4 transform, bool useTransform)
		{
			// Base vertex count, used as the index offset for the appended vertices. For example,
			// with 100 base vertices, an added index 5 becomes 105.
			int vertOffs = base_.GetVertexBuffer().GetVertexCount();
			VertexBuffer baseVB = base_.GetVertexBuffer();
			VertexBuffer addVB = additional.GetVertexBuffer();
			float[] baseScale = new float[4];
			float[] addScale = new float[4];
			VertexArray basePositions = baseVB.GetPositions(ref baseScale);
			VertexArray addPositions = addVB.GetPositions(ref addScale);
			float[] baseUVScale = new float[4];
			float[] addUVScale = new float[4];
			VertexArray baseUVs = baseVB.GetTexCoords(0, ref baseUVScale);
			VertexArray addUVs = addVB.GetTexCoords(0, ref addUVScale);
			float[] outScaleBias = new float[4];
			// The float array holds every vertex of both meshes, with the base vertices first and
			// the added vertices starting at baseCount × componentCount.
			float[] combinePositions = new float[(base_.GetVertexBuffer().GetVertexCount() + additional.GetVertexBuffer().GetVertexCount()) * basePositions.GetComponentCount()];
			short[] combinePositions16 = new short[(base_.GetVertexBuffer().GetVertexCount() + additional.GetVertexBuffer().GetVertexCount()) * basePositions.GetComponentCount()];
			MeshUtil.ApplyScaleAndBias(combinePositions,  0, basePositions, baseScale);
			MeshUtil.ApplyScaleAndBias(combinePositions, base_.GetVertexBuffer().GetVertexCount() * basePositions.GetComponentCount(), addPositions, addScale);
			if(useTransform)
			{
				// Only the appended vertices are transformed. TransformArray steps by 3, so
				// positions are read as xyz triples.
				TransformArray(combinePositions, base_.GetVertexBuffer().GetVertexCount() * basePositions.GetComponentCount(), transform, additional.GetVertexBuffer().GetVertexCount());
			}
			// A fresh scale and per-axis centre are computed over the combined positions, so both
			// meshes share one quantization.
			BoxFit(combinePositions, combinePositions16, outScaleBias, 3, base_.GetVertexBuffer().GetVertexCount() + additional.GetVertexBuffer().GetVertexCount());
			// Arguments are vertex count, 3 components and 2-byte components, giving 16-bit
			// positions that match BoxFit's short output.
			VertexArray newVerts = new VertexArray(baseVB.GetVertexCount() + addVB.GetVertexCount(), 3, 2);
			newVerts.Set(0, base_.GetVertexBuffer().GetVertexCount() + additional.GetVertexBuffer().GetVertexCount(), combinePositions16);
			VertexBuffer newBuffer = new VertexBuffer();
			newBuffer.SetPositions(newVerts, outScaleBias[0], outScaleBias, 1);
			combinePositions = null;
			combinePositions16 = null;
			// UVs go through the same decode, combine and refit steps as positions, with 2
			// components and no transform, reusing outScaleBias.
			combinePositions = new float[(base_.GetVertexBuffer().GetVertexCount() + additional.GetVertexBuffer().GetVertexCount()) * baseUVs.GetComponentCount()];
			combinePositions16 = new short[(base_.GetVertexBuffer().GetVertexCount() + additional.GetVertexBuffer().GetVertexCount()) * baseUVs.GetComponentCount()];
			MeshUtil.ApplyScaleAndBias(combinePositions,  0, baseUVs, baseUVScale);
			MeshUtil.ApplyScaleAndBias(combinePositions, base_.GetVertexBuffer().GetVertexCount() * baseUVs.GetComponentCount(), addUVs, addUVScale);
			BoxFit(combinePositions, combinePositions16, outScaleBias, 2, base_.GetVertexBuffer().GetVertexCount() + additional.GetVertexBuffer().GetVertexCount());
			VertexArray newUVs = new VertexArray(baseVB.GetVertexCount() + addVB.GetVertexCount(), 2, 2);
			newUVs.Set(0, base_.GetVertexBuffer().GetVertexCount() + additional.GetVertexBuffer().GetVertexCount(), combinePositions16);
			combinePositions = null;
			combinePositions16 = null;
			newBuffer.SetTexCoords(0, newUVs, outScaleBias[0], outScaleBias, 1);
			
			// Deal with normals and colours.
			if (baseVB.GetColors() != null && addVB.GetColors() != null)
			{
				// When either mesh lacks colours, the new buffer gets no colours at all.
				newBuffer.SetColors(CombineByteVertexArray(baseVB.GetColors(), addVB.GetColors()));
			}
			
			// Indices of the added mesh are shifted by vertOffs because its vertices now follow
			// the base vertices.
			IndexBuffer ib = MeshUtil.DuplicateOffsetIndexBuffer(additional.GetSubmesh(0).GetIndexBuffer(), vertOffs);
			// A negative determinant in the rotation/scale part means the transform mirrors
			// geometry, which would flip triangle facing, so the winding is reversed to keep faces
			// pointing outward.
			if(useTransform && Matrix3.determinant(transform.getUpper3x3()) < 0)
			{
				ib = ReverseWinding(ib);
			}

			// Normals are byte arrays and are copied unchanged, because a rotation applied to
			// positions is not applied to them.
			newBuffer.SetNormals(CombineByteVertexArray(baseVB.GetNormals(), addVB.GetNormals()));
			
			// The new index buffer is base_'s submesh 0 indices followed by the shifted added
			// indices.
			base_.GetSubmesh(0).SetIndexBuffer(MeshUtil.ConcatIndexBuffers(base_.GetSubmesh(0).GetIndexBuffer(), ib));
			base_.SetVertexBuffer(newBuffer);
		}
		
		/// <summary>
		/// Optimally scales an input floating point buffer as a 16-bit integer. Includes an AABB.
		/// </summary>
		/// <param name="input">Floating point buffer</param>
		/// <param name="output">Output integer buffer</param>
		/// <param name="outscalebias">Scale Bias that can be passed into Mesh.setVertices functions.</param>
		/// <param name="components">Number of components in each vector of the input.</param>
		/// <param name="count">Number of vectors in the input.</param>
		private static void BoxFit(float[] input, short[] output, float[] outscalebias, int components, int count)
		{
			// Per-axis minimum and maximum are seeded from the first vector. The arrays have four
			// slots, which covers the 2- and 3-component callers.
			float[] low = new float[4];
			float[] high = new float[4];
			for (int i = 0; i < components; i++)
			{
				low[i] = input[i];
				high[i] = input[i];
			}
			for (int i = 1; i < count; i++)
			{
				for (int j = 0; j < components; j++)
				{
					if (low[j] > input[(i * components) + j])
						low[j] = input[(i * components) + j];
					if (high[j] < input[(i * components) + j])
						high[j] = input[(i * components) + j];
				}
			}
			// The longest axis span sets one uniform scale for all axes. Each axis's centre goes
			// into outscalebias from index 1, and unused bias slots stay 0.
			float maxAxis = (high[0] - low[0]);
			outscalebias[1] = ((high[0] + low[0]) / 2);
			outscalebias[2] = 0;
			outscalebias[3] = 0;
			for (int j = 1; j < components; j++)
			{
				float sz = (high[j] - low[j]);
				if (sz > maxAxis)
					maxAxis = sz;
				outscalebias[j+1] = ((high[j] + low[j]) / 2);
			}
			// Maps the longest span to 65500 units around its centre. For example, a span from -1
			// to 1 gives a factor of 32750, so 1 quantizes to 32750, and the stored scale is
			// 2/65500.
			maxAxis = 65500 / maxAxis;
			outscalebias[0] = 1f / maxAxis;
			for (int i = 0; i < count; i++)
			{
				for (int j = 0; j < components; j++)
				{
					// Each value is recentred on its axis midpoint and scaled, so it lands within
					// about ±32750.
					output[(i * components) + j] = (short)((input[(i * components) + j]  - outscalebias[j + 1]) * maxAxis);
				}
			}
		}

		/// <summary>
		/// Transforms count xyz triples in place, starting at float offset index.
		/// </summary>
		private static void TransformArray(float[] input, int index, Matrix4 transform, int count)
		{
			for (int i = 0; i < count; i++)
			{
				Vector3 o = new Vector3(input[(i * 3) + index], input[(i * 3) + index + 1], input[(i * 3) + index + 2]);
				transform.transform(ref o);
				input[(i * 3) + index] = o.mX;
				input[(i * 3) + index + 1] = o.mY;
				input[(i * 3) + index + 2] = o.mZ;
			}
		}
		
		/// <summary>
		/// Replaces the mesh's colours with a new byte array holding the same RGBA value for every
		/// vertex.
		/// </summary>
		private static void ColourMesh(Mesh mesh, Color colour)
		{
			byte r = colour.GetRed();
			byte g = colour.GetGreen();
			byte b = colour.GetBlue();
			byte a = colour.GetAlpha();

			// Arguments are vertex count, 4 components and 1-byte components, and the loop writes
			// r, g, b, a in that order per vertex.
			VertexArray newColors = new VertexArray(mesh.GetVertexBuffer().GetVertexCount(), 4, 1);
			MemoryStream writer = newColors.GetData();
			BinaryWriter binaryWriter = new BinaryWriter(writer);
			for (int j = 0; j < mesh.GetVertexBuffer().GetVertexCount(); j++)
			{
				binaryWriter.Write(r);
				binaryWriter.Write(g);
				binaryWriter.Write(b);
				binaryWriter.Write(a);
			}
			mesh.GetVertexBuffer().SetColors(newColors);
		}
		
		/// <summary>
		/// Overwrites all three normal components of every vertex with -128, writing through the
		/// normals' data stream.
		/// </summary>
		private static void NukeNormals(Mesh base_)
		{
			MemoryStream data = base_.GetVertexBuffer().GetNormals().GetData();
			BinaryWriter writer = new BinaryWriter(data);
			for (int i = 0; i < base_.GetVertexBuffer().GetVertexCount(); i++)
			{
				writer.Write((sbyte) (sbyte.MinValue));
				writer.Write((sbyte) (sbyte.MinValue));
				writer.Write((sbyte) (sbyte.MinValue));
			}
		}
		
		/// <summary>
		/// Multiplies every signed byte normal component by scale and clamps the result to the
		/// sbyte range.
		/// </summary>
		private static void ScaleNormals(Mesh base_, float scale)
		{
			// Scale normals so as not to overbrighten after merges
			MemoryStream data = base_.GetVertexBuffer().GetNormals().GetData();
			// The whole normal array, three bytes per vertex, is read into a buffer first, and the
			// stream is fetched again for writing.
			byte[] holder = new byte[base_.GetVertexBuffer().GetVertexCount() * 3];
			data.Read(holder, 0, holder.Length);
			data = base_.GetVertexBuffer().GetNormals().GetData();
			BinaryWriter writer = new BinaryWriter(data);
			for (int i = 0; i < base_.GetVertexBuffer().GetVertexCount() * 3; i++)
			{
				int val = holder[i];
				// Converts the unsigned byte read back to a signed value. For example, 200 becomes
				// -56, which at scale 0.5 is written as -28.
				if (val >= 128)
				{
					val -= 256;
				}
				writer.Write((sbyte)math.clamp((int) (val * scale), (int) sbyte.MinValue, (int) sbyte.MaxValue));
			}
		}

		/// <summary>
		/// Reuses the normals array as texture coordinate set 1 with zero bias. It returns without
		/// change when there are no normals, when the component type is not 1, or when the count is
		/// not 3.
		/// </summary>
		private static void ConvertNormalsToTexCoords(Mesh base_, float scale)
		{
			VertexArray normals = base_.GetVertexBuffer().GetNormals();
			if (normals == null)
			{
				return;
			}
			
			if (normals.GetComponentType() != 1 || normals.GetComponentCount() != 3)
			{
				return;
			}
			
			// The scale is 2/255 divided by the earlier normal scale. At scale 0.5 that is 4/255,
			// so a halved normal byte of 63 reads as about 0.99.
			float scaleValue = 1f / 255f * 2f * (1f / scale);
			float[] scaleBias = new float[3];
			base_.GetVertexBuffer().SetTexCoords(1, normals, scaleValue, scaleBias);
		}
		
		/// <summary>
		/// Similar to <see cref="VertexArray.Set"/> where the startIndex is zero,
		/// except the output is simply (left + right).
		/// </summary>
		private static VertexArray CombineByteVertexArray(VertexArray left, VertexArray right)
		{
			// The result uses left's component count and 1-byte components, so both inputs are
			// expected to be byte arrays with the same layout.
			VertexArray result = new VertexArray(left.GetVertexCount() + right.GetVertexCount(), left.GetComponentCount(), 1);
			
			byte[] leftData = new byte[left.GetComponentCount() * left.GetVertexCount()];
			left.Get(0, left.GetVertexCount(), ref leftData);
			result.Set(0, left.GetVertexCount(), leftData);

			byte[] rightData = new byte[right.GetComponentCount() * right.GetVertexCount()];
			right.Get(0, right.GetVertexCount(), ref rightData);
			result.Set(left.GetVertexCount(), right.GetVertexCount(), rightData);

			return result;
		}
		
		/// <summary>
		/// Rebuilds a triangle-list index buffer with the second and third index of each triangle
		/// swapped. For example, (0,1,2) becomes (0,2,1), which reverses the facing.
		/// </summary>
		private static IndexBuffer ReverseWinding(IndexBuffer ib)
		{
			short[] originalData = ib.GetExplicitIndices();
			int originalCount = ib.GetIndexCount();
			int triCount = ib.GetIndexCount()/3;
			int[] revData = new int[originalCount];
			for (int i = 0, j = 0; i < triCount; i++, j+=3)
			{
				revData[j] = originalData[i*3];
				revData[j + 2] = originalData[(i * 3) + 1];
				revData[j + 1] = originalData[(i * 3) + 2];
			}
			IndexBuffer result = new IndexBuffer(8, triCount, revData);
			return result;
		}

		/// <summary>
		/// Returns the local transform of the actor at the relative path, or default(Matrix4) when
		/// the path or its transform component is missing.
		/// </summary>
		private static Matrix4 GetTransform(Actor carActor, string actorName)
		{
			Actor relativeActor = carActor.FindRelativeActor(actorName);
			if (relativeActor != null && relativeActor.GetTransformComponent() != null)
			{
				return relativeActor.GetTransformComponent().GetLocalTransform();
			}
			return default(Matrix4);
		}
	}
}
