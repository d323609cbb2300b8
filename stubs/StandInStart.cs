// The stand-in start for these Linux machines: it creates the real StereoStudio as Program.Main
// does, turns multisampling off (the virtual display offers no multisample visuals), adds the
// Xbox 360 controller stand-in (VirtualGamePad) and runs the game. Program.Main keeps its lines.
// Mesa's software driver keeps drawing the window at its first size (800x480) until a frame
// buffer is bound again, which the start and controls screens never do: DisplayRefresh does it
// each frame, as the X server may take the window's new size after the first.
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
        RenderTarget2D target;

        public DisplayRefresh(Game game) : base(game) { }

        protected override void LoadContent()
        {
            target = new RenderTarget2D(GraphicsDevice, 1, 1);
        }

        // Before the game draws: MonoGame clears the back buffer when it is bound again.
        public override void Update(GameTime gameTime)
        {
            GraphicsDevice.SetRenderTarget(target);
            GraphicsDevice.SetRenderTarget(null);
        }
    }
}
