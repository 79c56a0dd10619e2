/*
 * Static helpers for building and combining scene graph content: copying vertex positions with
 * scale and offset, shifting and joining index buffers, merging group trees by child name,
 * matching bones between skinned meshes by name, moving animation targets between nodes, and
 * flipping the polygon winding on copies of appearances. Each helper works on its own arguments
 * and keeps no state between calls. MergeGroups relies on FindChild, GetBoneMap relies on
 * GetBoneNameMap, and ReversePolygonWinding relies on DuplicateReversePolygonWinding.
 */
using System;
using System.Collections.Generic;
using microedition.m3g;

namespace cynovik.m3g
{
	public class MeshUtil
	{
		public static Node FindChild(Group group, string name)
		{
			// Looks only at direct children and returns the first whose name equals the one given,
			// or null if none does.
			for (int i = 0; i < group.GetChildCount(); ++i)
			{
				Node child = group.GetChild(i);
				if (child.GetName() == name)
				{
					return child;
				}
			}
			return null;
		}

		public static void ApplyScaleAndBias(
			float[] result, 
			int index,
			VertexArray vertexArray, 
			float[] scaleBias)
		{
			// scaleBias is laid out as scale, then the X, Y and Z offsets; the Z offset is read
			// even when the vertices have only two components.
			float scale = scaleBias[0];
			float offsetX = scaleBias[1];
			float offsetY = scaleBias[2];
			float offsetZ = scaleBias[3];

			int vertCount = vertexArray.GetVertexCount();
			int compCount = vertexArray.GetComponentCount();

			float[] vertices = new float[vertCount * compCount];
			vertexArray.Get(0, vertCount, ref vertices);

			// result must have room for vertCount * compCount floats starting at index; the scale
			// and offset are then applied in place in result.
			Array.Copy(vertices, 0, result, index, vertices.Length);

			int countOfFloats = 0;
			for (int v = 0; v < vertCount; ++v)
			{
				// Example: vertex (1, 2, 3) with scale 2 and offsets (10, 0, -1) becomes (12, 4,
				// 5).
				result[countOfFloats + index] = result[countOfFloats + index] * scale + offsetX;
				result[countOfFloats + index + 1] = result[countOfFloats + index + 1] * scale + offsetY;

				if (compCount > 2)
				{
					result[countOfFloats + index + 2] = result[countOfFloats + index + 2] * scale + offsetZ;
					countOfFloats += 3;
				}
				else
				{
					countOfFloats += 2;
				}
			}
		}

		public static IndexBuffer DuplicateOffsetIndexBuffer(
			IndexBuffer indexBuffer,
			int offset)
		{
			short[] indices = indexBuffer.GetExplicitIndices();
			int indicesLength = indices.Length;

			int[] shiftedIndices = new int[indicesLength];
			for (int i = 0; i < indicesLength; ++i)
			{
				// Each index is widened to int before the offset is added, so the result can go
				// above the short range. Example: an offset of 100 turns 0, 1, 2 into 100, 101,
				// 102.
				shiftedIndices[i] = indices[i] + offset;
			}

			// For strips the strip lengths are copied unchanged; otherwise the primitive count is
			// carried over from the source buffer.
			if (indexBuffer.IsStripped()) // has values - we should process
			{
				ushort[] lengths = indexBuffer.GetStripLengths();
				int lengthsCount = lengths.Length;

				int[] shiftedLengths = new int[lengthsCount];
				for (int i = 0; i < lengthsCount; ++i)
				{
					shiftedLengths[i] = lengths[i];
				}

				return new IndexBuffer(
					indexBuffer.GetPrimitiveType(),	// Primitive type	
					shiftedLengths,					// Strip lengths
					shiftedIndices					// Indices
					);
			}
			else
			{
				return new IndexBuffer(
					indexBuffer.GetPrimitiveType(),	// Primitive type	
					indexBuffer.GetPrimitiveCount(),// Primitive count
					shiftedIndices					// Indices
					);
			}
		}

		//
		// Concatenates the two submeshes together.
		//
		public static IndexBuffer ConcatIndexBuffers(
			IndexBuffer left, 
			IndexBuffer right)
		{
			// Implicit, stripped or mixed primitive type inputs all give a default-constructed
			// IndexBuffer, not null.
			if (left.IsImplicit() || right.IsImplicit())
			{
				// Implicit is not supported currently.
				return new IndexBuffer();
			}

			if (left.IsStripped() || right.IsStripped())
			{
				// Stripped is not supported currently.
				return new IndexBuffer();
			}

			if (left.GetPrimitiveType() != right.GetPrimitiveType())
			{
				// Cannot concat different primitive types.
				return new IndexBuffer();
			}

			short[] leftIndices = left.GetExplicitIndices();
			short[] rightIndices = right.GetExplicitIndices();

			// The left indices come first, then the right ones, with no offset added, so the right
			// indices keep the values they had.
			int[] indices = new int[leftIndices.Length + rightIndices.Length];
			for (int i = 0; i < leftIndices.Length; ++i)
			{
				indices[i] = leftIndices[i];
			}
			for (int i = 0; i < rightIndices.Length; ++i)
			{
				indices[i + leftIndices.Length] = rightIndices[i];
			}

			// Set explicit indices.
			IndexBuffer concated = new IndexBuffer(
				left.GetPrimitiveType(),			// Primitive type	
				left.GetPrimitiveCount() + 
				right.GetPrimitiveCount(),			// Primitive count
				indices								// Indices
				);

			// Add ranges.
			List<IndexBuffer.IndexRange> ranges = concated.GetIndexRanges();
			// Edits the new buffer's range list in place: it is cleared, then filled with the left
			// ranges followed by the right ones.
			ranges.Clear();
			ranges.AddRange(left.GetIndexRanges());
			ranges.AddRange(right.GetIndexRanges());

			return concated;
		}

		public static void MergeGroups(
			Group base_,
			Group other)
		{
			// A named child group whose name matches a group already in base_ is merged into that
			// group recursively. Every other child, including unnamed groups and nodes that are
			// not groups, is duplicated and added to base_.
			for (int i = 0; i < other.GetChildCount(); ++i)
			{
				Node child = other.GetChild(i);
				Group childGroup = child as Group;
				if (childGroup != null)
				{
					string name = childGroup.GetName();
					if (name != null && name.Length > 0)
					{
						Node node = FindChild(base_, name);
						if (node != null)
						{
							Group group = node as Group;
							if (group != null)
							{
								MergeGroups(group, childGroup);
								continue;
							}
						}
					}
				}
				base_.AddChild((Node)child.Duplicate());
			}
		}

		public static Dictionary<string, sbyte> GetBoneNameMap(SkinnedMesh skinnedMesh)
		{
			Dictionary<string, sbyte> nameMap = new Dictionary<string, sbyte>();
			List<SkinnedMesh.Bone> bones = skinnedMesh.GetBones();
			foreach (SkinnedMesh.Bone bone in bones)
			{
				string name = bone.GetNode().GetName();
				// Each new name gets the count of names seen so far, which equals the bone's
				// position when all names are different. Example: bones A, B, C map to 0, 1, 2.
				int length = nameMap.Count;
				nameMap[name] = (sbyte)length;
			}
			return nameMap;
		}

		public static List<sbyte> GetBoneMap(SkinnedMesh base_, SkinnedMesh other)
		{
			Dictionary<string, sbyte> nameMap = GetBoneNameMap(base_);
			List<sbyte> linkageMap = new List<sbyte>();

			List<SkinnedMesh.Bone> bones = other.GetBones();
			// Produces one entry per bone of other, in other's order: the index of the same-named
			// bone in base_, or -1 when base_ has no such bone.
			foreach (SkinnedMesh.Bone bone in bones)
			{
				string name = bone.GetNode().GetName();
				sbyte match;
				if (nameMap.TryGetValue(name, out match))
				{
					linkageMap.Add(match);
				}
				else
				{
					linkageMap.Add(-1);
				}
			}

			return linkageMap;
		}

		public static void MoveAnimationGroup(Node dest, Node src)
		{
			// Does nothing when src has no animation group; otherwise every target is added to
			// dest before src's group is removed.
			if (!src.HasAnimationGroup())
			{
				return;
			}
			List<AnimationGroup.Target> targets = src.GetAnimationGroup().GetTargets();
			foreach (AnimationGroup.Target target in targets)
			{
				dest.AddAnimationTarget(
					target.object_,
					target.property,
					target.keyframeSequence);
			}
			src.RemoveAnimationGroup();
		}

		public static AppearanceBase DuplicateReversePolygonWinding(AppearanceBase appearance)
		{
			// The polygon mode is duplicated as well, so flipping the winding does not change a
			// PolygonMode object that other appearances may share.
			AppearanceBase cloned = (AppearanceBase)appearance.Duplicate();
			PolygonMode polyMode = cloned.GetPolygonMode();
			if (polyMode != null)
			{
				polyMode = (PolygonMode)polyMode.Duplicate();
			}
			else
			{
				polyMode = new PolygonMode();
			}
			cloned.SetPolygonMode(polyMode);
			// Any winding other than CCW, including the starting winding of a newly created mode,
			// is set to CCW.
			if (polyMode.GetWinding() == PolygonMode.WINDING_CCW)
			{
				polyMode.SetWinding(PolygonMode.WINDING_CW);
			}
			else
			{
				polyMode.SetWinding(PolygonMode.WINDING_CCW);
			}
			return cloned;
		}

		//
		// Assumes that the appearance of the submeshes do not contain
		// shared elements that should remain CCW or CW.
		//
		public static void ReversePolygonWinding(Mesh mesh)
		{
			List<Submesh> submeshes = mesh.GetSubmeshes();
			foreach (Submesh submesh in submeshes)
			{
				// Null submeshes and submeshes without an appearance are skipped; each of the
				// others gets its own reversed copy, so an appearance shared between submeshes is
				// no longer shared afterwards.
				if (submesh != null && submesh.GetAppearance() != null)
				{
					AppearanceBase cloned = DuplicateReversePolygonWinding(submesh.GetAppearance());
					submesh.SetAppearance(cloned);
				}
			}
		}
	}
} /* namespace cynovik.m3g */
