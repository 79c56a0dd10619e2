/*
 * Draws a flat shadow quad under a car by rewriting five vertex positions of a loaded mesh every
 * frame. The mesh is loaded when the required components are added, and rebuilt into a
 * centre-plus-four-corners fan when the actor enters the scene. Each Update computes a rectangle
 * around the chassis: aligned with the chassis axes while a wheel is on the ground, or a
 * horizontal rectangle of smallest width found by an angle search while airborne. WritePositions
 * then drops the centre and corners onto the track height and uploads them. The box bounds come
 * from serialized Min and Max values, and the track reference is refreshed on activation.
 */
using System;
using System.Collections.Generic;
using System.Text;

using cynovik.componentsold;
using cynovik.componentsold.m3g;
using microedition.m3g;
using general.components;
using Vectormath.Aos;

using cynovik.serialization;
using sydaro.car;
using sydaro.track;

using cynovik.componentsold.transforms;
using cynovik.debug;
using cynovik.math;
using sydaro.layers;
using sydaro.physics;
using sydaro.debug;
using cynovik;

namespace sydaro.car
{
    public class ShadowComponent : UpdateComponent
    {
        /// <summary>
        /// Holds the eight corners of the car's local bounding box, filled by SetBounds from the
        /// serialized Min and Max. Both corner calculations read all eight.
        /// </summary>
        Vector3[] m_Corners = new Vector3[8];

        /// <summary>
        /// Holds the shadow rectangle's corners as offsets from the chassis position, in the order
        /// (min,min), (max,min), (min,max), (max,max) of the two projection axes. Mesh vertex k
        /// uses entry k - 1.
        /// </summary>
        Vector3[] m_LocalCorners = new Vector3[4];

        private const int ELEMENTS = 3; // x, y, z
        /// <summary>
        /// Four triangles fan out from the centre vertex to the four corners, which needs the five
        /// vertices below.
        /// </summary>
        private const int TRIS = 4;
        private const int VERTS = 5;

        private TrackComponent m_Track;
        private Mesh m_ShadowMesh;
        private MeshComponent m_ShadowMeshComponent;
        private RaycastCarComponent m_Car;
        /// <summary>
        /// float.MaxValue means no in-air angle has been chosen yet, which switches off the turn
        /// limit in CalculatePositionsInAir.
        /// </summary>
        private float m_LastAngle;

        /// <summary>
        /// Scratch buffer of five xyz positions, with vertex i at index 3 * i. It is rewritten on
        /// every Update and copied into the mesh.
        /// </summary>
        private float[] vertices = new float[(VERTS * ELEMENTS)];

        static ComponentType result = new ComponentType("ShadowComponent", UpdateComponent.Type(), Create, Deserialize);
        TransformComponent m_ChassisTransform;




        public ShadowComponent()
        {
            m_Track = null;
            m_ShadowMeshComponent = null;
            m_LastAngle = float.MaxValue;
        }

        /// <summary>
        /// Destroys the mesh and its component before the base teardown and nulls both references,
        /// so a second call skips them.
        /// </summary>
        public override void Destructor()
        {
            if (m_ShadowMesh != null)
            {
                m_ShadowMesh.Destructor();
            }
            m_ShadowMesh = null;

            if (m_ShadowMeshComponent != null)
            {
                m_ShadowMeshComponent.Destructor();
            }
            m_ShadowMeshComponent = null;

            base.Destructor();
        }


        public static ComponentType Type()
        {
            return result;
        }

        public override ComponentType GetType()
        {
            return Type();
        }

        public static Component Create()
        {
            return new ShadowComponent();
        }

        /// <summary>
        /// Min and Max are the box extents handed to SetBounds. LayerName is stored on the
        /// inherited layer field.
        /// </summary>
        public static void Deserialize(Component component, cynovik.serialization.Object object_, SceneDeserializer sceneDeserializer)
        {
            ShadowComponent shadow = component as ShadowComponent;

            Vector3 min = general.math.MathUtilities.DeserializeVector(object_.GetObject("Min"));
            Vector3 max = general.math.MathUtilities.DeserializeVector(object_.GetObject("Max"));

            shadow.SetBounds(min, max);
            shadow.m_LayerName = object_.GetString("LayerName");
        }

        public void SetTrackComponent(TrackComponent trackComponent)
        {
            m_Track = trackComponent;
        }

        /// <summary>
        /// Loading the shadow here makes the mesh exist before OnActorAddedToScene, which reads
        /// m_ShadowMesh without a null check.
        /// </summary>
        public override void AddRequiredComponents(Actor actor)
        {
            base.AddRequiredComponents(actor);

            actor.AddRequiredComponent<TransformComponent>(TransformComponent.Type());

            LoadShadow(GetActor());
        }

        /// <summary>
        /// Assumes this actor has a parent chassis actor. The vehicle is taken to be the topmost
        /// ancestor. The first RaycastCarComponent found among its children supplies the grounded
        /// test; if none is found, Update always uses the ground calculation.
        /// </summary>
        public override void OnActorAddedToScene(Scene scene)
        {
            Actor chassisActor = GetActorUnsafe().GetParent();
            m_ChassisTransform = chassisActor.GetTransformComponent();

            Actor vehicleActor = chassisActor;
            while (vehicleActor.GetParent() != null)
            {
                vehicleActor = vehicleActor.GetParent();
            }

            List<RaycastCarComponent> cars = new List<RaycastCarComponent>();
            vehicleActor.GetComponentsInChildren(cars);
            if (cars.Count > 0)
            {
                m_Car = cars[0];
            }

            TransformComponent transformComponent = GetActorUnsafe().GetTransformComponent();
            // Placing the shadow actor in world space at the origin with no rotation means the
            // world positions written each frame are drawn exactly where they are computed.
            transformComponent.SetWorldSpace(true);
            transformComponent.SetLocalPosition(new Vector3(0f));
            transformComponent.SetLocalRotation(Quat.identity());

            // Every attribute of the loaded mesh is cleared and replaced, so only the fan layout,
            // texture coordinates and position array set below are used.
            VertexBuffer vertexBuffer = m_ShadowMesh.GetVertexBuffer();
            vertexBuffer.SetTexCoords(0, null, 0f, null);
            vertexBuffer.SetColors(null);
            vertexBuffer.SetPositions(null, 0f, null);
            vertexBuffer.SetNormals(null);
            // Triangles (0,2,1), (0,4,2), (0,3,4) and (0,1,3) all share centre vertex 0, which is
            // why WritePositions must also fill that vertex.
            int[] indices = new int[] { 0, 2, 1, 0, 4, 2, 0, 3, 4, 0, 1, 3 };
            m_ShadowMesh.SetIndexBuffer(0, new IndexBuffer(8, 4, indices));

            VertexArray VertexArray_t0 = new VertexArray(VERTS, 2, 4);
            float[] uvs = new float[] { 0.25f, 0.8203125f, 0.49023438f, 0.9902344f, 0.009765625f, 0.9902344f, 0.009765625f, 0.9902344f, 0.49023438f, 0.9902344f };
            VertexArray_t0.Set(0, VERTS, uvs);
            vertexBuffer.SetTexCoords(0, VertexArray_t0, 1f, null);

            // Starts as fifteen zero floats, which Update overwrites each frame through
            // GetPositions.
            VertexArray positions = new VertexArray(VERTS, 3, 4);
            float[] positionsArray = new float[3 * 5];
            positions.Set(0, VERTS, positionsArray);
            vertexBuffer.SetPositions(positions, 1f, null);
        }

        /// <summary>
        /// Does nothing until OnActorAddedToScene has found the chassis transform. The car counts
        /// as airborne only when it is known and no wheel is grounded.
        /// </summary>
        public override void Update(Timestep timestep)
        {
            if (m_ChassisTransform != null)
            {
                if (m_Car != null && m_Car.IsOneWheelGrounded() == false)
                {
                    CalculatePositionsInAir();
                }
                else
                {
                    CalculatePositionsOnGround();
                }

                WritePositions(vertices);

                VertexBuffer vertexBuffer = m_ShadowMesh.GetVertexBuffer();
                VertexArray vertexArray = vertexBuffer.GetPositions();

                vertexArray.Set(0, VERTS, vertices);
                // This is needed after every Set on the positions array, so the buffer treats its
                // position data as changed.
                vertexBuffer.InvalidateVertexData(VertexBuffer.InvalidVertexData.POSITIONS);
            }
        }

        /// <summary>
        /// Without a race layer the track is cleared, and WritePositions falls back to a fixed
        /// height.
        /// </summary>
        protected override void OnActivated()
        {
            RaceLayer raceLayer = cynovik.app.Application.GetApplication().GetRaceLayer();
            if (raceLayer != null)
            {
                m_Track = raceLayer.GetNFSScene().GetTrackComponent();
            }
            else
            {
                m_Track = null;
            }
        }

        /// <summary>
        /// Called after every ground frame, so the first airborne frame picks its angle freely
        /// instead of being held within 15 degrees of an old one.
        /// </summary>
        public void ResetInAirOrientation()
        {
            m_LastAngle = float.MaxValue;
        }

        public MeshComponent GetMeshComponent()
        {
            return m_ShadowMeshComponent;
        }

        #region Private methods

        /// <summary>
        /// Follows first children down until it reaches a node that is not a Group, and casts that
        /// node to the mesh. The appearance turns off back-face culling and tests depth without
        /// writing it. It also applies a negative depth offset, so the flat quad lying on the road
        /// passes the depth test against the road and does not hide anything drawn afterwards.
        /// </summary>
        private void LoadShadow(Actor actor)
        {
            List<Object3D> meshes = microedition.m3g.Loader.Load("/published/models/cars/car_shadow.m3g");

            Group group = Group.m3g_cast(meshes[0]);
            Node node = group.GetChild(0);

            while (node is Group)
            {
                node = Group.m3g_cast(node).GetChild(0);
            }

            m_ShadowMesh = Mesh.m3g_cast(node);
            m_ShadowMeshComponent = new MeshComponent(m_ShadowMesh);
            actor.AddComponent(m_ShadowMeshComponent);

            m_ShadowMesh.SetTransform();
            Appearance app = m_ShadowMesh.GetAppearance(0);
            app.GetPolygonMode().SetCulling(PolygonMode.CULL_NONE);
            app.SetLayer(2);
            Fog app_fog = new Fog();
            app_fog.SetMode(-1);
            app.SetFog(app_fog);
            CompositingMode app_blend = app.GetCompositingMode();
            app_blend.SetDepthTestEnable(true);
            app_blend.SetDepthOffset(-0.1f, -0.1f);
            app_blend.SetDepthWriteEnable(false);
        }

        /// <summary>
        /// Expands the two extreme points into the eight box corners. For example, Min (-1, 0, -2)
        /// and Max (1, 1, 2) give corner 1 = (-1, 1, -2) and corner 5 = (1, 0, 2).
        /// </summary>
        private void SetBounds(Vector3 min, Vector3 max)
        {
            m_Corners[0] = new Vector3(min);
            m_Corners[1] = new Vector3(min.mX, max.mY, min.mZ);
            m_Corners[2] = new Vector3(max.mX, min.mY, min.mZ);
            m_Corners[3] = new Vector3(max.mX, max.mY, min.mZ);
            m_Corners[4] = new Vector3(max);
            m_Corners[5] = new Vector3(max.mX, min.mY, max.mZ);
            m_Corners[6] = new Vector3(min.mX, max.mY, max.mZ);
            m_Corners[7] = new Vector3(min.mX, min.mY, max.mZ);
        }

        /// <summary>
        /// Scales each box corner by 1.125 about the local origin, moves it to world space and
        /// subtracts the chassis position. It then projects the corner onto the chassis right
        /// (column 0) and forward (column 2) axes. The smallest and largest projections on each
        /// axis span a rectangle that turns with the car. The i == 0 tests seed the extremes from
        /// the first corner, so the zero starting values never count as a projection.
        /// </summary>
        private void CalculatePositionsOnGround()
        {
            // On ground
            float edgeExtension = 1.125f;

            Matrix4 transform = m_ChassisTransform.GetWorldTransform();
            Vector3 right = transform.mCol0.getXYZ();
            Vector3 forward = transform.mCol2.getXYZ();
            Vector3 position = transform.getTranslation();

            float maxRight = 0.0f;
            float minRight = 0.0f;
            float maxForward = 0.0f;
            float minForward = 0.0f;

            for (int i = 0; i < 8; i++)
            {
                Vector3 corner = (transform * new Vector4(m_Corners[i] * edgeExtension, 1.0f)).getXYZ() - position;

                float dotRight = Vector3.dot(right, corner);
                float dotForward = Vector3.dot(forward, corner);

                if (i == 0 || dotRight > maxRight) { maxRight = dotRight; }
                if (i == 0 || dotForward > maxForward) { maxForward = dotForward; }
                if (i == 0 || dotRight < minRight) { minRight = dotRight; }
                if (i == 0 || dotForward < minForward) { minForward = dotForward; }
            }

            m_LocalCorners[0] = minRight * right + minForward * forward;
            m_LocalCorners[1] = maxRight * right + minForward * forward;
            m_LocalCorners[2] = minRight * right + maxForward * forward;
            m_LocalCorners[3] = maxRight * right + maxForward * forward;

            // Clearing the stored angle here lets a fresh jump start without the turn limit.
            ResetInAirOrientation();
        }

        /// <summary>
        /// Finds the yaw angle at which a horizontal rectangle around the projected box has the
        /// smallest short side. It uses a coarse sweep refined over several rounds, then an
        /// optional bisection, then a turn limit against the previous frame. The Tweaks values set
        /// the number of rounds, the samples per round, the bisection steps and whether debug lines
        /// are drawn.
        /// </summary>
        private void CalculatePositionsInAir()
        {
            float edgeExtension = 1.125f;
            Matrix4 transform = m_ChassisTransform.GetWorldTransform();
            Vector3 position = transform.getTranslation();

            Vector3[] cornerPoints = new Vector3[8];
            for (int i = 0; i < 8; i++)
            {
                cornerPoints[i] = (transform * new Vector4(m_Corners[i] * edgeExtension, 1.0f)).getXYZ() - position;
            }

            float bestAngle = 0.0f;
            float neighbourAngle = 0.0f;
            float previousAngle = 0.0f;
            float bestCornerPoint = float.MaxValue;
            float neighbourCornerPoint = float.MaxValue;
            float previousCornerPoint = float.MaxValue;
            float rangeMinAngle = 0.0f;
            float rangeMaxAngle = 2 * (float)Math.PI;

            // After each round the range narrows to the span between the best sample and its
            // neighbour. That span may run downward, which the interpolation handles because it
            // only scales the difference.
            for (int depth = Tweaks.GetShadowLinearSearchDepth(), e = 0; e < depth; e++)
            {
                bestCornerPoint = float.MaxValue;
                neighbourCornerPoint = float.MaxValue;
                previousCornerPoint = float.MaxValue;

                int skip = 1;

                for (int iterations = Tweaks.GetShadowLinearSearchIterations() + skip, i = 0; i < iterations; i++)
                {
                    // Because i runs up to iterations - skip inclusive, each round tests
                    // iterations + 1 angles, including both ends of the range. With 4 iterations,
                    // the first round tests 0, π/2, π, 3π/2 and 2π.
                    float angle = rangeMinAngle + (rangeMaxAngle - rangeMinAngle) * i / (iterations - skip);
                    float cornerPoint = CalculateOBB(angle, cornerPoints, false);

                    // A new best takes the previous sample as its neighbour. When the best was the
                    // previous sample, a following sample that scores lower replaces that
                    // neighbour. The neighbour therefore ends as the lower of the two samples
                    // beside the best; for a best at a round's first sample, it is the sample
                    // after it.
                    if (cornerPoint < bestCornerPoint)
                    {
                        bestAngle = angle;
                        bestCornerPoint = cornerPoint;

                        neighbourAngle = previousAngle;
                        neighbourCornerPoint = previousCornerPoint;
                    }
                    else if (bestCornerPoint == previousCornerPoint && cornerPoint < neighbourCornerPoint)
                    {
                        neighbourAngle = angle;
                        neighbourCornerPoint = cornerPoint;
                    }

                    previousAngle = angle;
                    previousCornerPoint = cornerPoint;
                }

                rangeMinAngle = bestAngle;
                rangeMaxAngle = neighbourAngle;
            }

            {
                // Binary search
                int iterations = Tweaks.GetShadowBinarySearchIterations();
                // Bisects between the neighbour and the best, moving whichever end scores worse to
                // the midpoint and keeping the last midpoint as the answer. With zero iterations,
                // the sweep result stands.
                if (iterations > 0)
                {
                    float searchMin = neighbourAngle;
                    float searchMax = bestAngle;

                    float val1 = CalculateOBB(searchMin, cornerPoints, false);
                    float val2 = CalculateOBB(searchMax, cornerPoints, false);

                    for (int i = 0; i < iterations; i++)
                    {
                        float x = (searchMax + searchMin) / 2.0f;
                        float e = CalculateOBB(x, cornerPoints, false);

                        if (val1 > val2)
                        {
                            searchMin = x;
                            val1 = e;
                        }
                        else
                        {
                            searchMax = x;
                            val2 = e;
                        }

                        bestAngle = x;
                    }
                }
            }

            // Rejects a turn of more than 15 degrees from last frame's angle, while differences
            // above 345 degrees count as small because they wrap around 2π. For example, a stored
            // 10 degrees with a new 30 keeps 10, while a stored 5 with a new 355 accepts 355.
            if (m_LastAngle != float.MaxValue)
            {
                float minDeltaAngle = cynovik.math.math.radians(15f);
                float maxDeltaAngle = 2 * (float)Math.PI - minDeltaAngle;

                float deltaAngle = Math.Abs(bestAngle - m_LastAngle);

                if (deltaAngle > minDeltaAngle && deltaAngle < maxDeltaAngle)
                {
                    bestAngle = m_LastAngle;
                }
            }
            m_LastAngle = bestAngle;

            // This final call only writes m_LocalCorners for the chosen angle; its return value is
            // 0.
            CalculateOBB(bestAngle, cornerPoints, true);

            if (Tweaks.GetShadowShowLines())
            {
                Vector3[] debugLines = new Vector3[4];
                for (int i = 0; i < 4; i++)
                {
                    debugLines[i] = m_ChassisTransform.GetWorldTransform().getTranslation() + m_LocalCorners[i];
                }

                LineGraphics debugLineGraphics = LineGraphics.GetLineGraphics();
                debugLineGraphics.DrawArrow(debugLines[0], debugLines[1], new Color(0xff00ff00));
                debugLineGraphics.DrawArrow(debugLines[0], debugLines[2], new Color(0xff0000ff));
                debugLineGraphics.DrawArrow(debugLines[1], debugLines[3], new Color(0xffffff00));
                debugLineGraphics.DrawArrow(debugLines[2], debugLines[3], new Color(0xffff0000));
            }
        }

        /// <summary>
        /// Builds two perpendicular horizontal axes from the angle, (cos a, 0, -sin a) and (-sin a,
        /// 0, -cos a), projects all eight corners onto them and measures the extent along each.
        /// Since the axes have no y part, the result is a flat rectangle. Turning a by 90 degrees
        /// swaps the axes up to sign, so the returned value repeats every π/2, and the 0 to 2π
        /// sweep covers that period four times. It returns the shorter extent, or writes the
        /// corners and returns 0 when writeLocalCorners is set.
        /// </summary>
        private float CalculateOBB(float angleRad, Vector3[] corners, bool writeLocalCorners)
        {
            float dirX = (float)Math.Cos(angleRad);
            float dirZ = -(float)Math.Sin(angleRad);

            Vector3 right = new Vector3(dirX, 0f, dirZ);
            Vector3 forward = new Vector3(right.mZ, 0f, -right.mX);

            float maxRight = 0.0f;
            float minRight = 0.0f;
            float maxForward = 0.0f;
            float minForward = 0.0f;

            for (int i = 0; i < 8; i++)
            {
                Vector3 corner = corners[i];

                float dotRight = Vector3.dot(forward, corner);
                float dotForward = Vector3.dot(right, corner);

                if (i == 0 || dotRight > maxRight) { maxRight = dotRight; }
                if (i == 0 || dotForward > maxForward) { maxForward = dotForward; }
                if (i == 0 || dotRight < minRight) { minRight = dotRight; }
                if (i == 0 || dotForward < minForward) { minForward = dotForward; }
            }

            if (writeLocalCorners)
            {
                m_LocalCorners[0] = minRight * forward + minForward * right;
                m_LocalCorners[1] = maxRight * forward + minForward * right;
                m_LocalCorners[2] = minRight * forward + maxForward * right;
                m_LocalCorners[3] = maxRight * forward + maxForward * right;
                return 0.0f;
            }

            float lenForwardDir = maxRight - minRight;
            float lenRightDir = maxForward - minForward;

            if (lenForwardDir < lenRightDir)
            {
                return lenForwardDir;
            }

            return lenRightDir;
        }

        /// <summary>
        /// Runs from vertex 4 down to 0 so the four corners are written before vertex 0, whose x
        /// and z are the mean of the corners' x and z. Each y is the track height under the point
        /// plus 0.03 when GetHeight reports success; otherwise it is whatever the ref argument
        /// holds after the call. With no track, every y is 0.01.
        /// </summary>
        private void WritePositions(float[] vertices)
        {
            Vector3 position = m_ChassisTransform.GetWorldTransform().getTranslation();
            for (int i = (int)VERTS; i-- > 0; )
            {
                int offset = i * (int)ELEMENTS;
                switch (i)
                {
                    case 0:
                        {
                            // Averages the corner x values at offsets 3, 6, 9 and 12.
                            vertices[offset] = ((vertices[3 + 0] + vertices[6 + 0]) / 2.0f
                                + (vertices[9 + 0] + vertices[12 + 0]) / 2.0f) / 2.0f;
                            vertices[offset + 2] = ((vertices[3 + 2] + vertices[6 + 2]) / 2.0f
                                + (vertices[9 + 2] + vertices[12 + 2]) / 2.0f) / 2.0f;

                            if (m_Track != null)
                            {
                                if (m_Track.GetHeight(new Vector3(vertices[offset], 0.0f, vertices[offset + 2]), ref vertices[offset + 1]))
                                {
                                    vertices[offset + 1] += 0.03f;
                                }
                            }
                            else
                            {
                                vertices[offset + 1] = 0.01f;
                            }
                            break;
                        }
                    case 1:
                    case 2:
                    case 3:
                    case 4:
                        {
                            Vector3 corner = m_LocalCorners[i - 1];
                            // Adds the corner offset to the chassis position to get the world
                            // point. Its x and z are copied, and its y is replaced by the track
                            // height.
                            Vector3 point = position + corner;

                            for (int j = 0; j < 3; j++)
                            {
                                if (j != 1)
                                {
                                    vertices[offset + j] = point[j];
                                    continue;
                                }

                                if (m_Track != null)
                                {
                                    if (m_Track.GetHeight(point, ref vertices[offset + j]))
                                    {
                                        vertices[offset + j] += 0.03f;
                                    }
                                }
                                else
                                {
                                    vertices[offset + j] = 0.01f;
                                }
                            }
                        }
                        break;
                }
            }
        }

        #endregion //Private methods
    }
}
