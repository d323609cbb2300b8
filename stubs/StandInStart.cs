// The stand-in start for these Linux machines: it creates the real StereoStudio as Program.Main
// does, turns multisampling off (the virtual display offers no multisample visuals), adds the
// Xbox 360 controller stand-in (VirtualGamePad) and runs the game. Program.Main keeps its lines.
// Mesa's software driver keeps drawing the window at its first size (800x480) until a frame
// buffer is bound again, which the start and controls screens never do: DisplayRefresh does it
// once, in the first frame.
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace StereoStudio
{
    public static class StandInStart
    {
        public static StereoStudio Create()
        {
            StereoStudio game = new StereoStudio();
            ((GraphicsDeviceManager)game.Services.GetService(typeof(IGraphicsDeviceService))).PreferMultiSampling = false;
            game.Components.Add(new VirtualGamePad(game));
            game.Components.Add(new DisplayRefresh(game));
            return game;
        }

        static void Main()
        {
            using (StereoStudio game = Create())
            {
                game.Run();
            }
        }
    }

    class DisplayRefresh : DrawableGameComponent
    {
        public DisplayRefresh(Game game) : base(game) { }

        public override void Draw(GameTime gameTime)
        {
            using (RenderTarget2D target = new RenderTarget2D(GraphicsDevice, 1, 1))
            {
                GraphicsDevice.SetRenderTarget(target);
                GraphicsDevice.SetRenderTarget(null);
            }
            Visible = false;
        }
    }
}
