namespace StereoStudio
{
  /// <summary>
  /// The main class.
  /// </summary>
  static class Program
  {
    /// <summary>
    /// The main entry point for the application.
    /// </summary>
    static void Main()
    {
      // Disposing the game after Run returns releases its graphics device and content even if Run
      // throws.
      using (StereoStudio game = new StereoStudio())
      {
        game.Run();
      }
    }
  }
}
