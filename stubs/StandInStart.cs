// The stand-in start for these Linux machines: it creates the real StereoStudio as Program.Main
// does, turns multisampling off (the virtual display offers no multisample visuals), adds the
// Xbox 360 controller stand-in (VirtualGamePad) and runs the game. Program.Main keeps its lines.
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
}
