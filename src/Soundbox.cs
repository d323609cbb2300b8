/*
 * Loads a fixed set of named sound effects into a static table so that any code can play one by
 * name or wrap it in a Sound.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;

namespace StereoStudio
{
    public class Soundbox
    {
        ContentManager content;
        /// <summary>
        /// loaded sounds to play
        /// </summary>
        static Dictionary<string, SoundEffect> sounds;

        public Soundbox(ContentManager content)
        {
            this.content = content;
            // The table is static but filled here, so a Soundbox must be built before CreateSound
            // or Play is called, and building another Soundbox replaces the table.
            sounds = new Dictionary<string, SoundEffect>();

            AddSound("click", "sounds\\click");
            AddSound("voice_start", "sounds\\voice_start");
            AddSound("voice_on", "sounds\\voice_on");
            AddSound("voice_off", "sounds\\voice_off");
            AddSound("music", "sounds\\music");
        }

        void AddSound(string name, string filepath)
        {
            // Dictionary.Add throws if a name is added twice.
            sounds.Add(name, content.Load<SoundEffect>(filepath));
        }

        public static Sound CreateSound(string tag)
        {
            return new Sound(tag, sounds[tag]);
        }

        public static void Play(string name, float volume, float pitch, float pan)
        {
            // A null name is skipped, while an unknown name throws KeyNotFoundException.
            if (name != null)
                sounds[name].Play(volume, pitch, pan);
        }
    }
}
