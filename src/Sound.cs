/*
 * Wraps one sound effect instance for play, pause, resume and stop, with clamped volume, pitch and
 * pan. Every member first checks that the instance exists and is not disposed, so after a failed
 * construction or a call to Remove all commands do nothing and the getters return 0 or false. Play
 * starts only a stopped instance and otherwise resumes a paused one.
 */
using Microsoft.Xna.Framework.Audio;

namespace StereoStudio
{
  public class Sound
  {
    string filename;
    public SoundState state;
    SoundEffectInstance instance;
    float distance;

    /// <summary>
    /// Any exception while creating the instance is swallowed, leaving the instance null so the
    /// object behaves as already removed.
    /// </summary>
    public Sound(string filename, SoundEffect effect)
    {
      try
      {
        this.filename = filename;
        instance = effect.CreateInstance();
      }
      catch
      { }
    }

    /// <summary>
    /// Stops before disposing and clears the reference, so repeated calls do nothing and so does
    /// every later call.
    /// </summary>
    public void Remove()
    {
      if (instance != null && !instance.IsDisposed)
      {
        instance.Stop();
        instance.Dispose();
        instance = null;
      }
    }

    public void Play(bool loop, float volume, float pitch, float pan)
    {
      if (instance != null && !instance.IsDisposed)
      {
        // Volume, pitch, pan and looping apply only from the stopped state; a paused sound resumes
        // with its earlier settings and a playing one is left alone.
        if (instance.State == SoundState.Stopped)
        {
          instance.Volume = volume;
          instance.Pitch = pitch;
          instance.Pan = pan;
          // Looping is only ever switched on here, so a later Play with loop false still loops.
          if (loop && !instance.IsLooped)
          {
            instance.IsLooped = true;
          }
          instance.Play();
        }
        else
        {
          if (instance.State == SoundState.Paused)
          {
            instance.Resume();
          }
        }
      }
    }

    public void Pause()
    {
      if (instance != null && !instance.IsDisposed)
      {
        if (instance.State == SoundState.Playing)
        {
          instance.Pause();
        }
      }
    }

    public void Resume()
    {
      if (instance != null && !instance.IsDisposed)
      {
        if (instance.State == SoundState.Paused)
        {
          instance.Resume();
        }
      }
    }

    public void Stop()
    {
      if (instance != null && !instance.IsDisposed)
      {
        if (instance.State == SoundState.Playing || instance.State == SoundState.Paused)
        {
          instance.Stop();
        }
      }
    }

    // Sound Handlers
    public float Volume
    {
      get
      {
        if (instance != null && !instance.IsDisposed)
        {
          return instance.Volume;
        }
        else
        {
          return 0;
        }
      }
      set // Set volume
      {
        if (instance != null && !instance.IsDisposed)
        {
          // Volume doubles as a pause switch: 0 or less pauses at silence, while any positive
          // value resumes, with 1.5 clamped to 1.
          if (value <= 0)
          {
            instance.Volume = 0;
            instance.Pause();
          }
          else if (value > 1)
          {
            instance.Volume = 1;
            instance.Resume();
          }
          else
          {
            instance.Volume = value;
            instance.Resume();
          }
        }
      }
    }

    public float Pitch
    {
      get
      {
        if (instance != null && !instance.IsDisposed)
        {
          return instance.Pitch;
        }
        else
        {
          return 0;
        }
      }
      set // Set pitch
      {
        if (instance != null && !instance.IsDisposed)
        {
          // Values are clamped to the range -1 to 1; for example -3 becomes -1.
          if (value < -1)
          {
            instance.Pitch = -1;
          }
          else if (value > 1)
          {
            instance.Pitch = 1;
          }
          else
          {
            instance.Pitch = value;
          }
        }
      }
    }

    public float Pan
    {
      get
      {
        if (instance != null && !instance.IsDisposed)
        {
          return instance.Pan;
        }
        else
        {
          return 0;
        }
      }
      set // Set pan
      {
        if (instance != null && !instance.IsDisposed)
        {
          // Same clamp as pitch, so 2 becomes 1.
          if (value < -1)
          {
            instance.Pan = -1;
          }
          else if (value > 1)
          {
            instance.Pan = 1;
          }
          else
          {
            instance.Pan = value;
          }
        }
      }
    }

    public bool Playing // Check if playing
    {
      get
      {
        if (instance != null && !instance.IsDisposed)
        {
          // A paused sound reports false here.
          return instance.State == SoundState.Playing;
        }
        return false;
      }
    }

    public bool IsDisposed // Check if disposed
    {
      get
      {
        // Also reports true when no instance was ever created.
        if (instance == null || instance.IsDisposed)
        {
          return true;
        }
        return instance.IsDisposed;
      }
    }
  }
}
