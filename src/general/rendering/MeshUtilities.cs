/*
 * Computes axis-aligned bounding boxes for a mesh, optionally moved by a matrix, and for an actor
 * by merging the boxes of every MeshComponent in its children, each under its actor's world
 * transform. Each vertex is decoded as raw position times scale plus bias, transformed as a point
 * and folded into min and max per axis. The two static arrays are scratch storage shared by every
 * call.
 */
using System.Collections.Generic;
using Vectormath.Aos;
using microedition.m3g;
using cynovik.componentsold;
using cynovik.componentsold.m3g;

namespace general.rendering
{
	public class MeshUtilities
	{
		public static void CalculateBounds(Mesh mesh, ref Vector3 min, ref Vector3 max)
		{
			CalculateBounds(mesh, Matrix4.identity(), ref min, ref max);
		}

		public static void CalculateBounds(Mesh mesh, Matrix4 transform, ref Vector3 min, ref Vector3 max)
		{
			// Starts as an inverted box, min at float.MaxValue and max at float.MinValue; a null
			// mesh or one with no vertices returns it unchanged.
			min = new Vector3(float.MaxValue);
			max = new Vector3(float.MinValue);

			if (mesh != null)
			{
				VertexArray posBuffer = mesh.GetVertexBuffer().GetPositions(ref posScaleBias);
				float posScale = posScaleBias[0];
				Vector3 posBias = new Vector3(posScaleBias[1], posScaleBias[2], posScaleBias[3]);

				int numVertices = posBuffer.GetVertexCount();
				int numComponents = posBuffer.GetComponentCount();
				int numElements = numVertices * numComponents;

				float[] positions;
				// The shared buffer is used only when the data is strictly smaller than its 16384
				// floats, e.g. 1000 vertices of 3 components is 3000 elements; larger meshes
				// allocate a new array.
				if (numElements < positions_.Length)
				{
					positions = positions_;
				}
				else
				{
					positions = new float[numElements];
				}
				posBuffer.Get(0, numVertices, ref positions);

				for (int i = 0; i < numVertices; ++i)
				{
					Vector3 vertex = new Vector3 (
						positions[(i*3)+0] * posScale + posBias.mX,
						positions[(i*3)+1] * posScale + posBias.mY,
						positions[(i*3)+2] * posScale + posBias.mZ);

					vertex = (transform * new Vector4(vertex.mX, vertex.mY, vertex.mZ, 1.0f)).getXYZ();

					min = Vector3.minPerElem(min, vertex);
					max = Vector3.maxPerElem(max, vertex);
				}
			}
		}

		public static void CalculateBounds(Actor actor, ref Vector3 min, ref Vector3 max)
		{
			List<MeshComponent> listOfMeshComponents = new List<MeshComponent>();
			actor.GetComponentsInChildren<MeshComponent>(listOfMeshComponents);

			min = new Vector3(float.MaxValue);
			max = new Vector3(float.MinValue);

			foreach (MeshComponent comp in listOfMeshComponents)
			{
				Vector3 tempMin = default(Vector3);
				Vector3 tempMax = default(Vector3);

				CalculateBounds(comp.GetMesh(), comp.GetActorUnsafe().GetTransformComponent().GetWorldTransform(), ref tempMin, ref tempMax);

				min = Vector3.minPerElem(min, tempMin);
				max = Vector3.maxPerElem(max, tempMax);
			}

			listOfMeshComponents.Clear();
		}

		private static float[] posScaleBias = new float[4];
		private static float[] positions_ = new float[16*1024];
	}
}
