using microedition.m3g;

// The visitors behind Model's finders and appliers.

public class M3GVisitorFindNode : M3GVisitor
{
    /// <summary>
    /// Stays null if no node with that name was visited.
    /// </summary>
    public Node m_Result;
    private string m_Name;

    public M3GVisitorFindNode(string name)
    {
        m_Name = name;
        m_Result = null;
    }

    public override Result Visit(Object3D node)
    {
        Node n = node as Node;
        if (n != null && n.GetName() == m_Name)
        {
            m_Result = n;
            // ABORT stops the traversal, so the first match in visiting order wins.
            return Result.RESULT_ABORT;
        }
        return Result.RESULT_CONTINUE;
    }
}

public class M3GVisitorFindAppearance : M3GVisitor
{
    public Appearance m_Result;
    private string m_Name;

    public M3GVisitorFindAppearance(string name)
    {
        m_Name = name;
        m_Result = null;
    }

    public override Result Visit(Object3D node)
    {
        Mesh m = Mesh.m3g_cast(node);
        if (m != null)
        {
            // Only the submesh appearances of meshes are searched, and null appearances are
            // skipped.
            for (int i = 0; i < m.GetSubmeshCount(); i++)
            {
                Appearance app = m.GetAppearance(i);
                if (app != null && app.GetName() == m_Name)
                {
                    m_Result = app;
                    return Result.RESULT_ABORT;
                }
            }
        }
        return Result.RESULT_CONTINUE;
    }
}

public class M3GVisitorFindAnimationController : M3GVisitor
{
    public AnimationController m_Result;
    private string m_Name;

    public M3GVisitorFindAnimationController(string name)
    {
        m_Name = name;
        m_Result = null;
    }

    public override Result Visit(Object3D node)
    {
        // Checks the controllers on the node's own animation tracks, skipping tracks without a
        // controller.
        for (int i = 0; i < node.GetAnimationTrackCount(); i++)
        {
            AnimationController controller = node.GetAnimationTrack(i).GetController();
            if (controller != null && controller.GetName() == m_Name)
            {
                m_Result = controller;
                return Result.RESULT_ABORT;
            }
        }
        return Result.RESULT_CONTINUE;
    }
}

public class M3GVisitorCommit2 : M3GVisitor
{
    public override Result Visit(Object3D node)
    {
        Mesh m = Mesh.m3g_cast(node);
        // Meshes without a vertex buffer are not committed.
        if (m != null && m.GetVertexBuffer() != null)
        {
            m.Commit();
        }
        return Result.RESULT_CONTINUE;
    }
}

/// <summary>
/// Applies one alpha factor to every Node in the traversal and leaves other objects unchanged.
/// </summary>
public class M3GVisitorAlphaFactor : M3GVisitor
{
    private float m_Alpha;

    public M3GVisitorAlphaFactor(float alpha)
    {
        m_Alpha = alpha;
    }

    public override Result Visit(Object3D node)
    {
        Node n = node as Node;
        if (n != null)
        {
            n.SetAlphaFactor(m_Alpha);
        }
        return Result.RESULT_CONTINUE;
    }
}

/// <summary>
/// Unlike M3GVisitorDefaultColorSolids, this colours every mesh that has a vertex buffer, whatever
/// its blending.
/// </summary>
public class M3GVisitorDefaultColor : M3GVisitor
{
    private int m_Color;

    public M3GVisitorDefaultColor(int color)
    {
        m_Color = color;
    }

    public override Result Visit(Object3D node)
    {
        Mesh m = Mesh.m3g_cast(node);
        if (m != null && m.GetVertexBuffer() != null)
        {
            m.GetVertexBuffer().SetDefaultColor(m_Color);
        }
        return Result.RESULT_CONTINUE;
    }
}
