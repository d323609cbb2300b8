/*
 * Checks Sound's play, pause and stop rules, how its setters clamp values and pause, how a removed
 * sound behaves, and how the static Soundbox looks up tags.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework;
using Xunit;

namespace StereoStudio.Tests
{
    public class SoundTests
    {
        static Sound Make()
        {
            // 44100 zero bytes at 22050 Hz mono make one second of 16-bit silence.
            return new Sound("test", new SoundEffect(new byte[44100], 22050, AudioChannels.Mono));
        }

        [Fact]
        public void PlaySetsVolumePitchPanAndLoopOnlyFromStoppedAndResumesAPausedSound()
        {
            Sound sound = Make();
            sound.Play(true, 0.5f, 0.25f, -0.5f);
            Assert.True(sound.Playing);
            Assert.Equal(0.5f, sound.Volume);
            // A second Play while already playing is ignored, so the volume stays 0.5.
            sound.Play(false, 1f, 0f, 0f);
            Assert.Equal(0.5f, sound.Volume);
            sound.Pause();
            Assert.False(sound.Playing);
            // Resuming from pause keeps the first Play's pitch and pan rather than taking this
            // call's 0 and 0.
            sound.Play(false, 1f, 0f, 0f);
            Assert.True(sound.Playing);
            Assert.Equal(0.25f, sound.Pitch);
            Assert.Equal(-0.5f, sound.Pan);
            sound.Stop();
            // Only after Stop does Play take new settings again, here volume 1.
            sound.Play(false, 1f, 0f, 0f);
            Assert.Equal(1f, sound.Volume);
        }

        [Fact]
        public void VolumePausesAtZeroAndResumesAboveItWhilePitchVolumeAndPanAreClamped()
        {
            Sound sound = Make();
            sound.Play(true, 1f, 0f, 0f);
            // Volume 0 pauses, and a later volume of 2 resumes and is clamped to 1, while pitch
            // and pan are held to the range -1 to 1.
            sound.Volume = 0;
            Assert.False(sound.Playing);
            sound.Volume = 2;
            Assert.True(sound.Playing);
            Assert.Equal(1f, sound.Volume);
            sound.Pitch = 1.5f;
            sound.Pan = -3f;
            Assert.Equal(1f, sound.Pitch);
            Assert.Equal(-1f, sound.Pan);
        }

        [Fact]
        public void ARemovedOrNeverCreatedSoundCountsAsDisposedAndIgnoresCalls()
        {
            Sound sound = Make();
            sound.Play(true, 1f, 0f, 0f);
            sound.Remove();
            sound.Play(true, 1f, 0f, 0f);
            Assert.True(sound.IsDisposed);
            Assert.False(sound.Playing);
            Assert.Equal(0, sound.Volume);
            Assert.True(new Sound("none", null).IsDisposed);
        }

        [Fact]
        public void SoundboxServesLoadedTagsIgnoresANullNameAndThrowsForAnUnknownOne()
        {
            // The constructor fills Soundbox's static tag table from the Content folder, so the
            // static calls below need no instance.
            new Soundbox(new ContentManager(new GameServiceContainer(), "Content"));
            Assert.False(Soundbox.CreateSound("music").IsDisposed);
            Soundbox.Play(null, 1f, 0f, 0f);
            Soundbox.Play("click", 1f, 0f, 0f);
            Assert.Throws<KeyNotFoundException>(() => Soundbox.Play("bang", 1f, 0f, 0f));
            Assert.Throws<KeyNotFoundException>(() => Soundbox.CreateSound("bang"));
        }
    }
}
