/*
 * Walks an M3G object graph depth-first, calling the abstract Visit on each object before anything
 * below it. Any result other than continue keeps the walk out of that object's children,
 * appearances and skeleton and is handed back to the caller. Only an abort is passed on further
 * up. Group children are walked first, then the appearance of each submesh, then a skinned mesh's
 * skeleton. The two shorter overloads set both flags to true.
 */
using microedition.m3g;

public abstract class M3GVisitor
{
    public enum Result 
    {
        RESULT_CONTINUE=0,
        RESULT_ABORT=1,
        RESULT_SKIPTREE=2,
    };

    public static Result Apply( M3GVisitor visitor, Object3D node )
    {
        return Apply( visitor, node, true );
    }

    public static Result Apply( M3GVisitor visitor, Object3D node, bool visitSkeletons )
    {
        return Apply( visitor, node, visitSkeletons, true );
    }

    public static Result Apply( M3GVisitor visitor, Object3D node, bool visitSkeletons, bool visitAppearances )
    {
        Result result = visitor.Visit( node );
        // A skip-tree result returns here to the parent's loop, which only stops on abort, so it
        // prunes just this subtree.
        if ( result != Result.RESULT_CONTINUE )
        {
            return result;
        }
        Group group = Group.m3g_cast( node );
        if ( group != null )
        {
            int childcount = group.GetChildCount();
            for ( int i = 0; i < childcount; i++ )
            {
                Node child = group.GetChild( i );
                // The child's skip-tree or continue lets the next sibling be visited; only abort
                // ends the loop and unwinds the whole walk.
                if ( Apply( visitor, child, visitSkeletons, visitAppearances ) == Result.RESULT_ABORT )
                {
                    return Result.RESULT_ABORT;
                }
            }
        }
        if ( visitAppearances )
        {
            Mesh mesh = Mesh.m3g_cast( node );
            if ( mesh != null )
            {
                int submeshCount = mesh.GetSubmeshCount();
                for ( int i = 0; i < submeshCount; i++ )
                {
                    Object3D appearance = mesh.GetAppearance( i );
                    if ( Apply( visitor, appearance, visitSkeletons, visitAppearances ) == Result.RESULT_ABORT )
                    {
                        return Result.RESULT_ABORT;
                    }
                }
            }
        }
        // The skeleton is walked after the mesh's own children and appearances, with the same
        // flags passed down.
        if ( visitSkeletons )
        {
            SkinnedMesh skinnedMesh = SkinnedMesh.m3g_cast( node );
            if ( skinnedMesh != null )
            {
                Node skeleton = skinnedMesh.GetSkeleton();
                if ( Apply ( visitor,skeleton,visitSkeletons,visitAppearances ) == Result.RESULT_ABORT )
                {
                    return Result.RESULT_ABORT;
                }
            }
        }
        return Result.RESULT_CONTINUE;
    }
    public abstract Result Visit(Object3D node);
}
