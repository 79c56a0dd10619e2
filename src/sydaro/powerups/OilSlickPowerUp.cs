/*
 * Implements the oil-slick power-up, which drops up to eight textured squares behind the user's
 * car and hits any car whose track position comes within range of one of them. It reports the
 * user's success once a non-traffic opponent is caught. All squares share one vertex array written
 * by AddOilSlick and drawn through one of two meshes: slot 0 holds the current slicks, and slot 1
 * holds an older set that StartFadeOut swaps there and UpdateFadeOut fades. Per-slot ENABLED and
 * PROTECTED bits in m_ModelRenderFlags decide mesh visibility, while a separate animated model
 * plays activate, active and deactivate phases at the car's nitro locator.
 */
using cynovik;
using cynovik.app;
using cynovik.componentsold;
using cynovik.componentsold.transforms;
using microedition.m3g;
using sydaro.car;
using sydaro.debug;
using sydaro.layers;
using sydaro.rendering;
using sydaro.track;
using System;
using System.Collections.Generic;
using Vectormath.Aos;

#pragma warning disable 1591

namespace sydaro.powerups
{
    public class OilSlickPowerUp : PowerUp, AnimPlayer3D.TriggerListener
    {
        /// <summary>
        /// Each slick uses four corners of three floats, so the shared vertex array holds 8 * 12 =
        /// 96 floats and each mesh indexes 32 vertices.
        /// </summary>
        private const uint OIL_SLICK_COUNT = 8;

        /// <summary>
        /// A slot's mesh is rendered while either of its two bits is set: ENABLED is set by
        /// AddOilSlick and cleared in OnDeactivate, while PROTECTED keeps the slicks showing past
        /// deactivation.
        /// </summary>
        private const byte RENDER_SLICK_0_ENABLED = 1 << 0;
        private const byte RENDER_SLICK_0_PROTECTED = 1 << 1;
        private const byte RENDER_SLICK_1_ENABLED = 1 << 2;
        private const byte RENDER_SLICK_1_PROTECTED = 1 << 3;

        public OilSlickPowerUp()
            :
            base(PowerUpID.OilSlick)
        {
            m_ModelRenderFlags = 0;
            m_FadeOutInProgress = false;

            Model.SetTextureRoots("/published/textures/", "/published/uncompressed/");
            // One appearance is shared by both meshes: alpha blended, with no depth writes and no
            // culling, so the flat decal draws whatever its triangle winding.
            CompositingMode compositingMode = new CompositingMode();
            compositingMode.SetBlending(CompositingMode.ALPHA);
            compositingMode.SetDepthOffset(0.0f, 0.0f);
            compositingMode.SetDepthWriteEnable(false);
            PolygonMode polygonMode = new PolygonMode();
            polygonMode.SetCulling(PolygonMode.CULL_NONE);
            Appearance appearance = new Appearance();
            appearance.SetLayer(50);
            appearance.SetTexture(0, new Texture2D(Model.LoadImage2D("fx/texture_fx_oilslick_splat.m3g")));
            appearance.SetCompositingMode(compositingMode);
            appearance.SetPolygonMode(polygonMode);

            // The 8 here matches OIL_SLICK_COUNT, giving 4 vertices and 6 indices (two triangles)
            // per slick.
            uint vertexCount = 8 * 4;
            uint indexCount = 8 * 6;

            int[] indexBufferData = new int[indexCount];
            float[] uvs = new float[vertexCount * 2];

            uvs[0] = 0.0f;
            uvs[1] = 0.0f;
            uvs[2] = 1.0f;
            uvs[3] = 0.0f;
            uvs[4] = 1.0f;
            uvs[5] = 1.0f;
            uvs[6] = 0.0f;
            uvs[7] = 1.0f;

            // Each quad's UVs are the previous quad's rotated by one corner, so consecutive splats
            // appear turned by 90 degrees; quad 0 is (0,0),(1,0),(1,1),(0,1) and quad 1 becomes
            // (1,0),(1,1),(0,1),(0,0).
            for (int i = 1; i < 8; ++i)
            {
                int j = i * 8;

                uvs[j + 0] = uvs[j - 6];
                uvs[j + 1] = uvs[j - 5];
                uvs[j + 2] = uvs[j - 4];
                uvs[j + 3] = uvs[j - 3];
                uvs[j + 4] = uvs[j - 2];
                uvs[j + 5] = uvs[j - 1];
                uvs[j + 6] = uvs[j - 8];
                uvs[j + 7] = uvs[j - 7];
            }

            // Quad i uses vertices 4i to 4i+3, split into triangles (v,v+1,v+2) and (v,v+2,v+3);
            // for i = 2 that gives 8,9,10 and 8,10,11.
            for (int i = 0; i < 8; ++i)
            {
                int j = i * 6;
                int v = i * 4;

                indexBufferData[j + 0] = v + 0;
                indexBufferData[j + 1] = v + 1;
                indexBufferData[j + 2] = v + 2;

                indexBufferData[j + 3] = v + 0;
                indexBufferData[j + 4] = v + 2;
                indexBufferData[j + 5] = v + 3;
            }

            // Both slots get identical buffers built from the vertex array's current contents;
            // they start hidden and are only shown through AddRenderFlags.
            for (int slickIndex = 0; slickIndex < 2; ++slickIndex)
            {
                VertexArray uvArray = new VertexArray((int)vertexCount, 2, 4);
                VertexArray vaArray = new VertexArray((int)vertexCount, 3, 4);

                uvArray.Set(0, (int)vertexCount, uvs);
                vaArray.Set(0, (int)vertexCount, m_OilSlickVertices);

                IndexBuffer ibo = new IndexBuffer(8, (int)indexCount / 3, indexBufferData);
                VertexBuffer vbo = new VertexBuffer();
                vbo.SetPositions(vaArray, 1.0f, null);
                vbo.SetTexCoords(0, uvArray, 1.0f, null);
                vbo.SetDefaultColor(-1);

                m_OilSlicksMesh[slickIndex] = new Mesh(vbo, ibo, appearance);
                m_OilSlicksMesh[slickIndex].SetRenderingEnable(false);
            }

            m_Model = new Model();
            m_Model.Load("/published/models/cars/fx_oilslick.m3g");
        }

        public Actor GetOilSlick()
        {
            return null;
        }

        public uint GetOilSlickCount()
        {
            return m_OilSlickCount;
        }

        /// <summary>
        /// Averages the slick's four corners; for example, index 2 reads floats 24 to 35. Only
        /// indices below m_OilSlickCount refer to slicks laid since the last ClearOilSlicks.
        /// </summary>
        public Vector3 GetOilSlickPosition(uint index)
        {
            float xPos = 0.0f;
            float yPos = 0.0f;
            float zPos = 0.0f;

            for (int vertexBase = (int)index * 4 * 3; vertexBase < (long)((index + 1) * 4 * 3); vertexBase += 3)
            {
                xPos += m_OilSlickVertices[vertexBase + 0];
                yPos += m_OilSlickVertices[vertexBase + 1];
                zPos += m_OilSlickVertices[vertexBase + 2];
            }

            xPos *= 1.0f / 4.0f;
            yPos *= 1.0f / 4.0f;
            zPos *= 1.0f / 4.0f;

            return new Vector3(xPos, yPos, zPos);
        }

        /// <summary>
        /// Releases the effect model and both meshes, nulling each one so a repeated call skips it,
        /// before the base class cleanup runs.
        /// </summary>
        public override void Destructor()
        {
            if (m_Model != null)
            {
                m_Model.Destructor();
            }

            m_Model = null;

            for (int i = 0; i < 2; ++i)
            {
                if (m_OilSlicksMesh[i] != null)
                {
                    m_OilSlicksMesh[i].Destructor();
                    m_OilSlicksMesh[i] = null;
                }
            }

            base.Destructor();
        }

        public void OnAnimTrigger(string triggerId, AnimPlayer3D source)
        {
            // When the one-shot activate animation ends, the looping active state starts; when the
            // deactivate animation ends, the model is hidden.
            if (triggerId == "EndActivate")
            {
                source.SetAnim("ACTIVE", 56);
            }
            else if (triggerId == "EndDeactivate")
            {
                m_Model.GetGroup().SetRenderingEnable(false);
            }
        }

        public override Vector3 GetWorldPosition() // from PowerUp
        {
            return m_WorldPosition;
        }

        public override Vector3 GetWorldFacing() // from PowerUp
        {
            return m_WorldFacing;
        }

        protected override bool OnUpdateActive(Timestep timestep)
        {
            // The older slot-1 slicks keep fading while the new set is being laid.
            UpdateFadeOut(timestep);

            m_Model.GetAnimPlayer3D().UpdateAnim(timestep.GetMilliseconds());
            m_Model.GetGroup().SetTransformTo(m_NitroTransform.GetWorldTransform());

            // The timer counts milliseconds since the last slick was added, and a new slick drops
            // once it passes 50 ms, so all eight are down after a little over 400 ms; after that
            // the timer keeps growing.
            m_OilSlickTimer += (uint)timestep.GetMilliseconds();
            if (m_OilSlickTimer > 50)
            {
                if (m_OilSlickCount < OIL_SLICK_COUNT)
                {
                    AddOilSlick();
                    m_OilSlickTimer = 0;
                }
                else if (m_Model.GetAnimPlayer3D().GetAnimID() == "ACTIVE")
                {
                    m_Model.GetAnimPlayer3D().SetAnim("DEACTIVATE", 48);
                }
            }

            if (m_OilSlickCount != 0)
            {
                // The effect can end only when all eight slicks exist and no driver in the loop
                // below clears this flag.
                bool beingUpdated = (m_OilSlickCount == OIL_SLICK_COUNT);

                // check collisions with other cars
                RaycastDriver appliedBy = GetDriver();
                List<Driver> alldrivers = GetAllDrivers();
                foreach (Driver d in alldrivers)
                {
                    if (d.IsEnabled())
                    {
                        // The user's own car is skipped for the first second after the last slick
                        // was added, and during that second the effect cannot end.
                        if (d == appliedBy)
                        {
                            if (m_OilSlickTimer < 1000)
                            {
                                beingUpdated = false;
                                continue;
                            }
                        }
                        // Collision uses the car's track spline position, so a car that is off the
                        // track or whose vehicle actor is disabled is never hit.
                        if (d.IsEnabled() && d.GetTrackPositionComponent().IsOnTrack() && d.GetVehicleActor().IsEnabled())
                        {
                            Vector3 carPos = d.GetTrackPositionComponent().GetSplinePointInfo().GetPosition();
                            for (uint i = 0; i < m_OilSlickCount; ++i)
                            {
                                float distanceSq = Vector3.lengthSqr(carPos - GetOilSlickPosition(i));
                                if (distanceSq < Tweaks.GetOilSlickHitRangeSq())
                                {
                                    // A hit is applied on every update the car stays within range
                                    // of any slick; breaking after the first slick found means
                                    // each car is hit at most once per update.
                                    d.OnHitByPowerUp(GetType());

                                    if (!m_SuccessMessageShown && d != appliedBy && !d.IsTraffic())
                                    {
                                        GetDriver().OnPowerUpSuccessful(GetType());
                                        m_SuccessMessageShown = true;
                                    }
                                    // A traffic hit breaks without clearing beingUpdated, so
                                    // traffic driving through the slicks does not delay the end.
                                    if (d.IsTraffic()) {
                                        break;
                                    }
                                    beingUpdated = false;
                                    break;
                                }
                                else if (distanceSq < Tweaks.GetOilSlickDespawnRangeSq() && !d.IsTraffic()) {
                                    // extend the life of the oil slicks if there are cars near it even if they hand't run over it yet
                                    beingUpdated = false;
                                }
                            }
                        }
                    }
                }

                // Returning true reports the active phase as over; false keeps the slicks live for
                // another update.
                if (beingUpdated)
                {
                    return true;
                }
            }

            return false;
        }

        protected override void OnUpdateInactive(Timestep timestep)
        {
        }

        protected override void OnActivate()
        {
            RaycastDriver driver = GetDriver();

            // The meshes and the model are attached to the race world only on first activation,
            // and the nitro locator transform is looked up at that point and reused afterwards.
            for (uint idx = 0; idx < 2; ++idx)
            {
                if (m_OilSlicksMesh[idx].GetParent() == null)
                {
                    Application.GetApplication().GetRaceLayer().GetM3GWorld().AddChild(m_OilSlicksMesh[idx]);
                }
            }

            if (m_Model.GetGroup().GetParent() == null)
            {
                Application.GetApplication().GetRaceLayer().GetM3GWorld().AddChild(m_Model.GetGroup());
                m_NitroTransform = driver.GetVehicleActor().FindRelativeActor("Chassis/Locator_nitro_01").GetComponent<TransformComponent>(TransformComponent.Type());
            }

            m_Model.GetAnimPlayer3D().SetAnim("ACTIVATE", 48);
            m_Model.GetAnimPlayer3D().SetTriggerListener(this);
            m_Model.GetGroup().SetRenderingEnable(true);

            // Setting the count to zero makes mesh 0 draw no primitives; the old vertex data stays
            // in the array until it is overwritten.
            ClearOilSlicks();

            m_OilSlickTimer = 0;
            // Only slot 0 is reset to full opacity, because after a swap it may be the mesh that
            // was faded out earlier.
            m_OilSlicksMesh[0].SetAlphaFactor(1.0f);

            m_SuccessMessageShown = false;

            // The reported world position and facing are the user's spline point and tangent at
            // activation, not the positions of the slicks.
            m_WorldPosition = driver.GetTrackPositionComponent().GetSplinePointInfo().GetPosition();
            m_WorldFacing = driver.GetTrackPositionComponent().GetSplinePointInfo().GetTangent();

            driver.GetSounds().StartOilSlickSound();

            Application.GetApplication().GetSpecialObjectManager().TriggerOilSlick(this);
        }

        protected override void OnDeactivate()
        {
            // If no non-traffic opponent was hit before deactivation, the activation is reported
            // as a failure.
            if (!m_SuccessMessageShown)
            {
                GetDriver().OnPowerUpFailure(GetType());
            }
            Application.GetApplication().GetSpecialObjectManager().EndOilSlick(this);

            // Adding the two distinct bits gives the same mask as OR (1 + 4 = 5); only the ENABLED
            // bits are cleared, so a slot with its PROTECTED bit set stays visible until
            // OnKillGraphicAfterDeactivated.
            RemoveRenderFlags(RENDER_SLICK_0_ENABLED + RENDER_SLICK_1_ENABLED);
        }

        protected override void OnReactivate()
        {
            StartFadeOut();
        }

        /// <summary>
        /// Converts each slot's ENABLED bit into its PROTECTED bit, so the slicks stay visible
        /// after OnDeactivate clears ENABLED.
        /// </summary>
        public override void OnKeepGraphicAfterDeactivated()
        {
            byte renderFlags = 0;
            if ((m_ModelRenderFlags & RENDER_SLICK_0_ENABLED) != 0)
            {
                renderFlags |= RENDER_SLICK_0_PROTECTED;
            }
            if ((m_ModelRenderFlags & RENDER_SLICK_1_ENABLED) != 0)
            {
                renderFlags |= RENDER_SLICK_1_PROTECTED;
            }
            if (renderFlags != 0)
            {
                AddRenderFlags(renderFlags);
            }
        }

        public override void OnKillGraphicAfterDeactivated()
        {
            RemoveRenderFlags(RENDER_SLICK_0_PROTECTED + RENDER_SLICK_1_PROTECTED);
        }

        void AddOilSlick()
        {
            // The array has room for only eight slicks, so further calls do nothing.
            if (m_OilSlickCount >= OIL_SLICK_COUNT)
            {
                return;
            }

            Vector3 position = m_NitroTransform.GetWorldPosition();
            // The first column of the locator's rotation (its local X axis in world space), scaled
            // by a random value in [-0.5, 0.5), shifts the drop point sideways.
            Vector3 bias = m_NitroTransform.GetWorldTransform().getUpper3x3() * new Vector3(1.0f, 0.0f, 0.0f);

            position += bias * (float)(m_Random.NextDouble() - 0.5);

            // Slick n's corners start at float 12n, and the square spans 3 units in world X and Z
            // around the jittered point, whatever the car's heading.
            uint offset = m_OilSlickCount * (4 * 3);
            float offsetLength = 1.5f;
            m_OilSlickVertices[offset++] = position.mX - offsetLength;
            m_OilSlickVertices[offset++] = position.mY;
            m_OilSlickVertices[offset++] = position.mZ - offsetLength;
            m_OilSlickVertices[offset++] = position.mX + offsetLength;
            m_OilSlickVertices[offset++] = position.mY + 10.0f;
            m_OilSlickVertices[offset++] = position.mZ - offsetLength;
            m_OilSlickVertices[offset++] = position.mX + offsetLength;
            m_OilSlickVertices[offset++] = position.mY;
            m_OilSlickVertices[offset++] = position.mZ + offsetLength;
            m_OilSlickVertices[offset++] = position.mX - offsetLength;
            m_OilSlickVertices[offset++] = position.mY;
            m_OilSlickVertices[offset++] = position.mZ + offsetLength;

            TrackComponent trackComponent = GetDriver().GetTrackPositionComponent().GetTrackComponent();
            // Each corner whose track height lookup succeeds is placed 0.1 above the track
            // surface; if the lookup fails, the corner keeps the Y written above.
            for (uint i = 0; i < 4; ++i)
            {
                uint vertexOffset = m_OilSlickCount * (4 * 3) + i * 3;
                float height = 0.0f;
                if (trackComponent.GetHeight(new Vector3(m_OilSlickVertices[vertexOffset + 0], m_OilSlickVertices[vertexOffset + 1], m_OilSlickVertices[vertexOffset + 2]), ref height))
                {
                    m_OilSlickVertices[vertexOffset + 1] = height + 0.1f;
                }
            }

            // The whole 32-vertex array is copied into mesh 0 and its positions are marked stale
            // on every call, since only slot 0 receives new slicks.
            VertexArray posArray = m_OilSlicksMesh[0].GetVertexBuffer().GetPositions();
            posArray.Set(0, (int)(4 * OIL_SLICK_COUNT), m_OilSlickVertices);
            m_OilSlicksMesh[0].GetVertexBuffer().InvalidateVertexData(VertexBuffer.InvalidVertexData.POSITIONS);

            ++m_OilSlickCount;

            // Drawing count * 2 triangles shows exactly the slicks laid so far; after the third
            // slick, for example, 6 triangles cover quads 0 to 2.
            m_OilSlicksMesh[0].GetIndexBuffer(0).SetPrimitiveCount((int)m_OilSlickCount * 2);

            AddRenderFlags(RENDER_SLICK_0_ENABLED);
        }

        void ClearOilSlicks()
        {
            m_OilSlicksMesh[0].GetIndexBuffer(0).SetPrimitiveCount(0);
            m_OilSlickCount = 0;
        }


        /// <summary>
        /// Only switches meshes on: after merging, each slot's mesh is enabled if either of its
        /// bits is set.
        /// </summary>
        void AddRenderFlags(byte flags)
        {
            m_ModelRenderFlags |= flags;

            if ((m_ModelRenderFlags & (RENDER_SLICK_0_ENABLED | RENDER_SLICK_0_PROTECTED)) != 0)
            {
                m_OilSlicksMesh[0].SetRenderingEnable(true);
            }
            if ((m_ModelRenderFlags & (RENDER_SLICK_1_ENABLED | RENDER_SLICK_1_PROTECTED)) != 0)
            {
                m_OilSlicksMesh[1].SetRenderingEnable(true);
            }
        }

        /// <summary>
        /// Only switches meshes off: a slot's mesh is hidden once neither of its bits remains.
        /// </summary>
        void RemoveRenderFlags(byte flags)
        {
            m_ModelRenderFlags &= (byte)~flags;

            if ((m_ModelRenderFlags & (RENDER_SLICK_0_ENABLED | RENDER_SLICK_0_PROTECTED)) == 0)
            {
                m_OilSlicksMesh[0].SetRenderingEnable(false);
            }
            if ((m_ModelRenderFlags & (RENDER_SLICK_1_ENABLED | RENDER_SLICK_1_PROTECTED)) == 0)
            {
                m_OilSlicksMesh[1].SetRenderingEnable(false);
            }
        }

        void SwapRenderFlags()
        {
            byte tempFlags = 0;

            if ((tempFlags & RENDER_SLICK_0_ENABLED) != 0)
            {
                m_ModelRenderFlags |= RENDER_SLICK_1_ENABLED;
            }

            if ((tempFlags & RENDER_SLICK_0_PROTECTED) != 0)
            {
                m_ModelRenderFlags |= RENDER_SLICK_1_PROTECTED;
            }

            if ((tempFlags & RENDER_SLICK_1_ENABLED) != 0)
            {
                m_ModelRenderFlags |= RENDER_SLICK_0_ENABLED;
            }

            if ((tempFlags & RENDER_SLICK_1_PROTECTED) != 0)
            {
                m_ModelRenderFlags |= RENDER_SLICK_0_PROTECTED;
            }
        }

        /// <summary>
        /// Draws one slick's outline as four green lines joining its corners in stored order.
        /// </summary>
        private void DebugDrawOilSlick(uint index)
        {
            uint vertexOffset = index * 4 * 3;

            Vector3[] vertices = new Vector3[4];
            vertices[0] = new Vector3(m_OilSlickVertices[vertexOffset + 0], m_OilSlickVertices[vertexOffset + 1], m_OilSlickVertices[vertexOffset + 2]);
            vertices[1] = new Vector3(m_OilSlickVertices[vertexOffset + 3], m_OilSlickVertices[vertexOffset + 4], m_OilSlickVertices[vertexOffset + 5]);
            vertices[2] = new Vector3(m_OilSlickVertices[vertexOffset + 6], m_OilSlickVertices[vertexOffset + 7], m_OilSlickVertices[vertexOffset + 8]);
            vertices[3] = new Vector3(m_OilSlickVertices[vertexOffset + 9], m_OilSlickVertices[vertexOffset + 10], m_OilSlickVertices[vertexOffset + 11]);

            DrawLine(vertices[0], vertices[1], Color.GREEN);
            DrawLine(vertices[1], vertices[2], Color.GREEN);
            DrawLine(vertices[2], vertices[3], Color.GREEN);
            DrawLine(vertices[3], vertices[0], Color.GREEN);
        }

        private void StartFadeOut()
        {
            // The meshes are swapped only when slot 0 is showing, so the old slicks keep rendering
            // from slot 1 while the new set is laid into the mesh now in slot 0.
            if ((m_ModelRenderFlags & RENDER_SLICK_0_ENABLED) != 0)
            {
                // another oil slick has been activated, and the old one should fade out
                Mesh tempMesh = m_OilSlicksMesh[0];
                m_OilSlicksMesh[0] = m_OilSlicksMesh[1];
                m_OilSlicksMesh[1] = tempMesh;

                // begin the fade out process
                m_FadeOutTimer = 0;
                m_FadeOutInProgress = true;
            }
            else
            {
                m_FadeOutInProgress = false;
            }
        }
        /// <summary>
        /// Advances the fade in milliseconds; once it passes the fade-out tweak, slot 1's ENABLED
        /// bit (1 &lt;&lt; 2) is cleared, and until then slot 1's alpha factor drops from 1 as the
        /// timer grows.
        /// </summary>
        private void UpdateFadeOut(Timestep timestep)
        {
            if (m_FadeOutInProgress)
            {
                m_FadeOutTimer += (uint)timestep.GetMilliseconds();

                if (m_FadeOutTimer > Tweaks.GetOilSlickFadeOutTime())
                {
                    RemoveRenderFlags(1 << 2);

                    m_FadeOutInProgress = false;
                }
                else
                {
                    // update the alpha of the old oil slick
                    float alpha = (float)m_FadeOutTimer / (float)Tweaks.GetSpikeStripFadeOutTime();

                    m_OilSlicksMesh[1].SetAlphaFactor(1.0f - alpha);
                }
            }
        }

        private Model m_Model;

        private TransformComponent m_NitroTransform;

        private Mesh[] m_OilSlicksMesh = new Mesh[2];

        private uint m_OilSlickCount;
        /// <summary>
        /// Positions of all slicks, 12 floats per slick (x, y, z for four corners), copied into
        /// whichever mesh is in slot 0 when a slick is added.
        /// </summary>
        private float[] m_OilSlickVertices = new float[OIL_SLICK_COUNT * (4 * 3)];

        /// <summary>
        /// Milliseconds since activation or since the last slick was added.
        /// </summary>
        private uint m_OilSlickTimer;
        private uint m_FadeOutTimer;

        private Random m_Random = new Random();
        private byte m_ModelRenderFlags;

        private bool m_SuccessMessageShown;
        private bool m_FadeOutInProgress;

        /// <summary>
        /// Spline position and tangent captured in OnActivate and returned by the PowerUp getters.
        /// </summary>
        private Vector3 m_WorldPosition;
        private Vector3 m_WorldFacing;
    }
}
