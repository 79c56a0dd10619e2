using cynovik;
using cynovik.app;
using microedition.m3g;
using sydaro.layers;

namespace sydaro.layers
{
  class SYDAROBackgroundLayer : cynovik.BackgroundLayer
  {
    public SYDAROBackgroundLayer(Color color): base(color)
    {

    }
    /// <summary>
    /// Minimap textures are refreshed before the clear, and only once both the race layer and its
    /// HUD layer exist.
    /// </summary>
    public override void OnDraw(Renderer renderer)
    {
      //To ensure that the opponent minimap icons are updates, we need to render the minimap layers onto their textures
      //Without the race layer components being updated, however, we cannot access the minimap
      if (Application.GetApplication().GetRaceLayer() != null && Application.GetApplication().GetRaceLayer().GetHUDLayer() != null)
      {
        Application.GetApplication().GetRaceLayer().GetHUDLayer().RenderMinimapTexture();
      }
      renderer.Clear(GetBackground());
    }
  }
}
