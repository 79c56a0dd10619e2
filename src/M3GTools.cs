/*
 * Scene-graph visitors, each overriding Visit to handle one Object3D and always returning
 * RESULT_CONTINUE so that visiting carries on past every node. Some change the graph: they set a
 * default vertex color on meshes, give meshes copies of their appearances, set keyframe sequences
 * to loop, or optimize skinned meshes. The collectors take a collection from the caller, clear it
 * in the constructor and add to it on each Visit, so it holds the results of every visit since
 * construction. Only the appearance duplicator and the collectors keep state between calls.
 */
using System.Xml.Serialization;
using System.Collections.Generic;
using microedition.m3g;

public class M3GVisitorDefaultColorSolids : M3GVisitor
{
    /// <summary>
    /// Packed int color, passed unchanged to SetDefaultColor.
    /// </summary>
    private int m_Color;

    public M3GVisitorDefaultColorSolids(int color)
    {
        m_Color = color;
    }

    public override Result Visit(Object3D node)
    {
        Mesh m = Mesh.m3g_cast(node);

        // Nodes that are not meshes cast to null, and meshes without a vertex buffer are skipped
        // entirely.
        if (m != null && m.GetVertexBuffer() != null)
        {
            for (int i = 0; i < m.GetSubmeshCount(); i++)
            {
                Appearance app = m.GetAppearance(i);
                if (app != null)
                {
                    if (app.GetCompositingMode() != null)
                    {
                        // One submesh with blending mode 65 or 66 leaves the whole mesh untouched,
                        // because the return leaves Visit before SetDefaultColor. For example, if
                        // submesh 0 has no compositing mode and submesh 1 blends with 65, the mesh
                        // keeps its color.
                        if (app.GetCompositingMode().GetBlending() == 65 || app.GetCompositingMode().GetBlending() == 66)
                        {
                            return Result.RESULT_CONTINUE;
                        }
                    }
                }
            }

            // Reached only after every submesh was checked and none matched.
            m.GetVertexBuffer().SetDefaultColor(m_Color);
        }

        return Result.RESULT_CONTINUE;
    }
}

public class M3GVisitorCollectAppearances : M3GVisitor
{
    /// <summary>
    /// Used as a set of distinct appearances. The values are always 0.
    /// </summary>
    public Dictionary<Appearance, int> m_Result;

    public M3GVisitorCollectAppearances(Dictionary<Appearance, int> result)
    {
        m_Result = result;
        m_Result.Clear();
    }

    public override Result Visit(Object3D node)
    {
        Mesh m = Mesh.m3g_cast(node);

        if (m != null)
        {
            int submeshCount = m.GetSubmeshCount();

            for (int i = 0; i < submeshCount; i++ )
            {
                Appearance app = m.GetAppearance(i);
                // Indexer assignment instead of Add, so an appearance shared by several submeshes
                // or meshes is stored once without throwing on the repeat.
                m_Result[app] = 0;
            }
        }

        return Result.RESULT_CONTINUE;
    }
}

public class M3GVisitorDuplicateAppearances : M3GVisitor
{
    /// <summary>
    /// Maps each original appearance to its single copy. It persists across Visit calls, which
    /// keeps shared appearances shared.
    /// </summary>
    public Dictionary<Appearance, Appearance> m_AppMap = new Dictionary<Appearance, Appearance>();

    public M3GVisitorDuplicateAppearances()
    {
        m_AppMap.Clear();
    }


    public override Result Visit(Object3D node)
    {
        Mesh m = Mesh.m3g_cast(node);

        if(m != null)
        {
            int submeshCount = m.GetSubmeshCount();

            for (int i = 0; i < submeshCount; i++)
            {
                Appearance app = m.GetAppearance(i);
                Appearance newApp = null;

                // The first sighting of an appearance duplicates it, and later sightings reuse
                // that copy. For example, if meshes A and B share X, A triggers one Duplicate to
                // make X', and both A and B end up pointing at X'.
                if (m_AppMap.TryGetValue(app, out newApp) == false)
                {
                    newApp = app.Duplicate() as Appearance;
                    m_AppMap.Add(app, newApp);
                    m.SetAppearance(i, newApp);
                }
                else
                {
                    m.SetAppearance(i, newApp);
                }
            }
        }

        return Result.RESULT_CONTINUE;
    }
}

public class M3GVisitorCollectMeshes : M3GVisitor
{
    public List<Mesh> m_Result;
    /// <summary>
    /// Null means every mesh is collected. Otherwise a mesh is kept if any of its submesh
    /// appearances has this name.
    /// </summary>
    public string m_AppName;

    public M3GVisitorCollectMeshes(List<Mesh> result)
    {
        m_Result = result;
        m_AppName = null;
        m_Result.Clear();
    }

    public M3GVisitorCollectMeshes(List<Mesh> result, string appName)
    {
        m_Result = result;
        m_AppName = appName;
        m_Result.Clear();
    }

    public override Result Visit(Object3D node)
    {
        Mesh m = Mesh.m3g_cast(node);

        if (m != null)
        {
            if (m_AppName != null)
            {
                int submeshCount = m.GetSubmeshCount();

                for (int i = 0; i < submeshCount; i++)
                {
                    // String == compares by value. The break keeps a mesh from being added once
                    // per matching submesh.
                    if (m.GetAppearance(i).GetName() == m_AppName)
                    {
                        m_Result.Add(m);
                        break;
                    }
                }
            }
            else
            {
                m_Result.Add(m);
            }
        }

        return Result.RESULT_CONTINUE;
    }
}

public class M3GVisitorCollectNodes : M3GVisitor
{
    public List<Node> m_Result;
    /// <summary>
    /// Null collects every visited node. Otherwise only nodes whose name equals this by value are
    /// collected.
    /// </summary>
    public string m_Name;

    public M3GVisitorCollectNodes(List<Node> result)
    {
        m_Result = result;
        m_Name = null;
        m_Result.Clear();
    }

    public M3GVisitorCollectNodes(List<Node> result, string name)
    {
        m_Result = result;
        m_Name = name;
        m_Result.Clear();
    }

    public override Result Visit(Object3D node)
    {
        if(m_Name != null)
        {
            if (node.GetName() == m_Name)
            {
                m_Result.Add(node as Node);
            }
        }
        else
        {
            m_Result.Add(node as Node);
        }

        return Result.RESULT_CONTINUE;
    }
}

public class M3GVisitorCollectAnimationTrackReferences : M3GVisitor
{
    /// <summary>
    /// Each track maps to every object found holding it, whether a node or a submesh appearance. An
    /// object visited twice is listed twice.
    /// </summary>
    public Dictionary<AnimationTrack, List<Object3D>> m_Result;

    public M3GVisitorCollectAnimationTrackReferences(Dictionary<AnimationTrack, List<Object3D>> result)
    {
        m_Result = result;
        m_Result.Clear();
    }

    public override Result Visit(Object3D node)
    {
        int animationTrackCount = node.GetAnimationTrackCount();

        for (int i = 0; i < animationTrackCount; i++ )
        {
            AnimationTrack anim = node.GetAnimationTrack(i);
            List<Object3D> list = null;

            // The first reference to a track creates its list, and later references append to it.
            if(m_Result.TryGetValue(anim, out list))
            {
                list.Add(node);
            }
            else
            {
                list = new List<Object3D>();
                list.Add(node);
                m_Result.Add(anim, list);
            }
        }

        // if we're a mesh, check our appearances too
        Mesh m = Mesh.m3g_cast(node);

        if (m != null)
        {
            int submeshCount = m.GetSubmeshCount();

            for (int i = 0; i < submeshCount; i++)
            {
                // The submesh and its appearance are each checked for null before their tracks are
                // read.
                if (m.GetSubmesh(i) != null)
                {
                    if (m.GetSubmesh(i).GetAppearance() != null)
                    {
                        int trackCount = m.GetSubmesh(i).GetAppearance().GetAnimationTrackCount();

                        for (int j = 0; j < trackCount; j++ )
                        {
                            AnimationTrack anim = m.GetSubmesh(i).GetAppearance().GetAnimationTrack(j);
                            List<Object3D> list = null;

                            if (m_Result.TryGetValue(anim, out list))
                            {
                                // The appearance is recorded, not the mesh, so callers see which
                                // object actually owns the track.
                                list.Add(m.GetSubmesh(i).GetAppearance());
                            }
                            else
                            {
                                list = new List<Object3D>();
                                list.Add(m.GetSubmesh(i).GetAppearance());
                                m_Result.Add(anim, list);
                            }
                        }
                    }
                }
            }
        }

        return Result.RESULT_CONTINUE;
    }
}

public class M3GVisitorSetLooping : M3GVisitor
{
    public override Result Visit(Object3D node)
    {
        // Only tracks attached directly to the node are changed. Unlike the reference collector,
        // this does not reach into mesh appearances.
        int animationTrackCount = node.GetAnimationTrackCount();

        for (int i = 0; i < animationTrackCount; i++)
        {
            AnimationTrack anim = node.GetAnimationTrack(i);
            KeyframeSequence seq = anim.GetKeyframeSequence();

            // A sequence shared by several tracks is simply set to LOOP again.
            seq.SetRepeatMode(KeyframeSequence.LOOP);
        }

        return Result.RESULT_CONTINUE;
    }
}

public class M3GVisitorOptimizeSkinnedMeshes : M3GVisitor
{
    public override Result Visit(Object3D node)
    {
        // The cast gives null for anything but a skinned mesh, so all other nodes pass through
        // unchanged.
        SkinnedMesh m = SkinnedMesh.m3g_cast(node);

        if (m != null)
        {
            // Each skinned mesh visited is passed once per visit to Model.OptimizeSkinnedMesh.
            Model.OptimizeSkinnedMesh(m);
        }

        return Result.RESULT_CONTINUE;
    }
}
