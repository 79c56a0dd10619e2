/*
 * Task base sleeping 0.05 seconds between render polls, exposing a game layer.
 */
using cynovik;

namespace sydaro.layers
{
	public abstract class LayerLoaderTask : Task
	{
		public abstract cynovik.Layer GetGameLayer();

		public LayerLoaderTask()
			: base(0.05f)
		{

		}
	}
}
