/*
 * Builds small scene trees in memory and checks how nodes relate through them. A point on a nested
 * mesh is mapped to the world and back, both with one GetTransformTo call and by composing each
 * level's transform in turn, and the same mesh is looked up by user ID and by name. A duplicated
 * skinned mesh is checked for its own skeleton, and MergeGroups for joining groups of the same
 * name and copying the rest.
 */
using cynovik.m3g;
using microedition.m3g;
using World = microedition.m3g.World;
using Vectormath.Aos;
using Xunit;

namespace Tests.M3G
{
    public class SceneGraphTests
    {
        /// <summary>
        /// Compares each component to four decimal places, since the 90 degree turn leaves float
        /// rounding where exact zeros are expected.
        /// </summary>
        static void Near(Vector4 expected, Vector4 actual)
        {
            Assert.Equal(expected.mX, actual.mX, 4);
            Assert.Equal(expected.mY, actual.mY, 4);
            Assert.Equal(expected.mZ, actual.mZ, 4);
            Assert.Equal(expected.mW, actual.mW, 4);
        }

        [Fact]
        public void TransformsComposeDownTheTree()
        {
            World world = new World();
            Group arm = new Group();
            arm.SetTranslation(10f, 0f, 0f);
            Group joint = new Group();
            joint.SetOrientation(90f, 0f, 0f, 1f);
            Mesh hand = new Mesh();
            hand.SetTranslation(1f, 0f, 0f);
            hand.SetScale(2f, 2f, 2f);
            hand.SetUserID(7);
            hand.SetName("hand");
            world.AddChild(arm);
            arm.AddChild(joint);
            joint.AddChild(hand);

            // (1,0,0) scaled by 2 -> (2,0,0), moved by (1,0,0) -> (3,0,0), turned 90 degrees about z -> (0,3,0),
            // moved by (10,0,0) -> (10,3,0)
            Transform t = new Transform();
            Assert.True(hand.GetTransformTo(world, t));
            Near(new Vector4(10f, 3f, 0f, 1f), t.GetMatrix() * new Vector4(1f, 0f, 0f, 1f));
            // The reverse direction is the inverse transform: (10,3,0) in world space goes back to
            // (1,0,0) in the hand's space.
            Assert.True(world.GetTransformTo(hand, t));
            Near(new Vector4(1f, 0f, 0f, 1f), t.GetMatrix() * new Vector4(10f, 3f, 0f, 1f));

            // the same, one level at a time
            t.SetIdentity();
            // Composed from the outermost group inward, starting at identity, which gives the same
            // matrix as hand.GetTransformTo(world).
            arm.GetCompositeTransformCumulative(ref t);
            joint.GetCompositeTransformCumulative(ref t);
            hand.GetCompositeTransformCumulative(ref t);
            Near(new Vector4(10f, 3f, 0f, 1f), t.GetMatrix() * new Vector4(1f, 0f, 0f, 1f));

            Assert.Same(hand, world.Find(7));
            Assert.Same(hand, world.Find("hand"));
            Assert.Same(hand, MeshUtil.FindChild(joint, "hand"));
            // A fresh group shares no tree with the hand, so no transform between them exists and
            // the call answers false.
            Assert.False(hand.GetTransformTo(new Group(), t));
        }

        // A copy of a skinned mesh has its own skeleton, and its bones are that skeleton's nodes.
        [Fact]
        public void ACopiedSkinnedMeshFollowsItsOwnSkeleton()
        {
            SkinnedMesh mesh = new SkinnedMesh();
            Group skeleton = new Group();
            Group bone = new Group();
            // An empty first child puts the bone at index 1, so the check on the copy shows the
            // bone maps to the node in the same place.
            skeleton.AddChild(new Group());
            skeleton.AddChild(bone);
            mesh.SetSkeleton(skeleton);
            mesh.SetBonePaletteSize(1);
            mesh.SetBonePaletteEntry(0, bone);

            SkinnedMesh copy = (SkinnedMesh)mesh.Duplicate();
            Assert.NotSame(skeleton, copy.GetSkeleton());
            Assert.Same(copy.GetSkeleton().GetChild(1), copy.GetBones()[0].GetNode());
            // The original mesh keeps its own bone node after duplication.
            Assert.Same(bone, mesh.GetBones()[0].GetNode());
        }

        [Fact]
        public void MergeGroupsJoinsNamedGroupsAndCopiesTheRest()
        {
            Group base_ = new Group();
            Group wheels = new Group();
            wheels.SetName("wheels");
            base_.AddChild(wheels);

            Group other = new Group();
            Group otherWheels = new Group();
            otherWheels.SetName("wheels");
            Mesh wheel = new Mesh();
            wheel.SetTranslation(1f, 2f, 3f);
            otherWheels.AddChild(wheel);
            other.AddChild(otherWheels);
            // This unnamed mesh has no match in base_, so it is copied in as base_'s second child.
            other.AddChild(new Mesh());

            MeshUtil.MergeGroups(base_, other);

            Assert.Equal(2, base_.GetChildCount());
            Assert.Equal(1, wheels.GetChildCount());
            Node copy = wheels.GetChild(0);
            // The wheel is joined into the existing "wheels" group as a copy with the same
            // translation, not moved across.
            Assert.NotSame(wheel, copy);
            float[] xyz = new float[3];
            copy.GetTranslation(ref xyz);
            Assert.Equal(new float[] { 1f, 2f, 3f }, xyz);
        }
    }
}
