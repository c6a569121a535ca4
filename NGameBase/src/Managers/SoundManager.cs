/*
 * Singleton that owns the audio engine plus separate wave and sound banks for effects and for
 * music, all loaded from fixed files when the instance is created. Effects start at once by cue
 * name. Music is only recorded by PlayMusic and started later by Update, which must keep being
 * called both to advance the audio engine and to switch the music cue.
 */
using System;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework;

namespace NGameBase.Managers
{
    public class SoundManager : Singleton<SoundManager>
    {
        #region Members

        private AudioEngine m_AudioEngine;
        private WaveBank m_SoundEffectWaveBank;
        private SoundBank m_SoundEffectSoundBank;
        private WaveBank m_MusicWaveBank;
        private SoundBank m_MusicSoundBank;
        private Cue m_Music;
        private string m_QueuedMusic;
        #endregion

        #region Methods

        private SoundManager()
        {
            m_AudioEngine = new AudioEngine("Sound\\" + "RaguEffects.xgs");
            m_SoundEffectWaveBank = new WaveBank(m_AudioEngine, "Sound\\" + "RaguEffectsWaveBank.xwb");
            m_SoundEffectSoundBank = new SoundBank(m_AudioEngine, "Sound\\" + "RaguEffectsSoundBank.xsb");
            m_MusicWaveBank = new WaveBank(m_AudioEngine, "Sound\\" + "MusicWaveBank.xwb");
            m_MusicSoundBank = new SoundBank(m_AudioEngine, "Sound\\" + "MusicSoundBank.xsb");    
        }

        public void Update(GameTime gametime)
        {
           m_AudioEngine.Update();
           //note: really queud not real queud
           if (!string.IsNullOrEmpty(m_QueuedMusic))
           {
               // m_QueuedMusic is never cleared, so when a cue finishes, a fresh cue with the same
               // name is created and the last requested track starts again.
               if (m_Music == null || !m_Music.IsPlaying)
               {
                   // A new name only takes over after the playing cue has finished; it does not
                   // cut it off. The finished cue is released first.
                   if (m_Music != null)
                   {
                       m_Music.Dispose();
                   }
                   m_Music = m_MusicSoundBank.GetCue(m_QueuedMusic);
                   m_Music.Play();                   
               }
           }
        }

        public void PlaySound(string sound)
        {
            try
            {
               // A failure here, such as an unknown cue name, is caught and logged below, so the
               // caller keeps running.
               m_SoundEffectSoundBank.PlayCue(sound);
            }
            catch(Exception e)
            {
               Logger.Instance.Log("Could not play sound " + sound);
            }          
        }

        public void PlayMusic(string music)
        {
            try
            {
                // Only the name is stored here, and Update starts it once the current cue has
                // stopped.
                m_QueuedMusic = music;
            }
            catch (Exception e)
            {
                Logger.Instance.Log("Could not play music " + music);
            }
        }
        #endregion
    }
}
