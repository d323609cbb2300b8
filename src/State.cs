/*
 * Numbers the program's screens from startup through menu and models to credits.
 */
namespace StereoStudio
{
  public enum State
  {
    Startup = 0,
    Controls = 1,
    Menu = 2,
    Premodels = 3,
    Models = 4,
    Credits = 5,
  }
}
