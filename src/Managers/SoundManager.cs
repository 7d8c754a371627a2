/*
 * Wraps the static AudioController API for the game. Init sets the music and sound category
 * volumes from PlayerPrefs, and the music methods start and stop music while keeping the id of the
 * last track. The remaining methods map UI actions and tower attacks or skills onto fixed sound
 * ids. Every named Play method ends in Play(audioID), so each sound effect goes through one
 * AudioController.Play call. Pause and Resume share two saved-volume fields and are meant to be
 * called as a pair.
 */
using UnityEngine;
using System;
using VELTEVEX.Business;
using VELTEVEX.Services;

namespace VELTEVEX.Managers
{
    public class SoundManager : MonoBehaviour, IDisposable
    {
        /// <summary>
        /// Id last passed to PlayMusic. It is null until then, and PlayMusicPlaylist leaves it
        /// unchanged.
        /// </summary>
        private string _currentMusic;

        /// <summary>
        /// Category volumes captured by Pause and written back by Resume. Both start at 0, so
        /// calling Resume before any Pause sets music and sound to 0.
        /// </summary>
        private float _orgMusicVolume;
        private float _orgSFXVolume;

        public void Init()
        {
            // Missing keys default to 1, which is full volume. The values go straight into the
            // category setters below, and nothing in this class writes these keys back.
            MusicVolume = PlayerPrefs.GetFloat("music_volume", 1);
            SoundVolume = PlayerPrefs.GetFloat("sound_volume", 1);
        }

        // Music
        public string MusicBackgroundMusic { get { return "background_music"; } }

        public void PlayMusicPlaylist()
        {
            AudioController.PlayMusicPlaylist();
        }

        public void PlayMusic(string audioID)
        {
            _currentMusic = audioID;
            AudioController.PlayMusic(audioID);
        }

        public void ResumeMusic()
        {
            // Replays whatever PlayMusic last stored. After PlayMusicPlaylist this returns to the
            // earlier single track, or passes null if PlayMusic was never called.
            AudioController.PlayMusic(_currentMusic);
        }

        public void StopMusic()
        {
            AudioController.StopMusic();
        }

        public void Play(string audioID)
        {
            AudioController.Play(audioID);
        }

        public void Stop(string audioID)
        {
            AudioController.Stop(audioID);
        }

        public bool IsPlaying(string audioID)
        {
            return AudioController.IsPlaying(audioID);
        }

        /// <summary>
        /// Neither volume property stores a value of its own. Each read and write goes to the
        /// AudioController category named "Sound" or "Music".
        /// </summary>
        public float SoundVolume {
            get {
                return AudioController.GetCategoryVolume("Sound");
            }
            set {
                AudioController.SetCategoryVolume("Sound", value);
            }

        }

        public float MusicVolume {
            get {
                return AudioController.GetCategoryVolume("Music");
            }
            set {
                AudioController.SetCategoryVolume("Music", value);
            }
            
        }

        public void Pause()
        {
            // Volumes are saved before being lowered. Calling Pause twice without Resume saves
            // 0.01 the second time, and Resume then restores 0.01 instead of the earlier level.
            _orgMusicVolume = MusicVolume;
            _orgSFXVolume = SoundVolume;

            MusicVolume = 0.01f;
            SoundVolume = 0.01f;
        }

        public void Resume()
        {
            MusicVolume = _orgMusicVolume;
            SoundVolume = _orgSFXVolume;
        }
        
        // Public Methods - UI


        public void PlayButtonGeneral()
        {
            Play("sfx_button_general");
        }

        public void PlayButtonUpgrade()
        {
            Play("sfx_button_upgrade");
        }

        public void PlayButtonClose()
        {
            Play("sfx_close_panel");
        }

        public void PlayOpenTowerGachaPanel()
        {
            Play("sfx_enter_portal");
        }

		//Sound Play when activated skill 

		public void PlaySkillCast()
		{
			Play ("sfx_skill_cast");
		}

        public void PlayTowerAttackSound(UserTower UserTower)
        {
            // Throws NullReferenceException if UserTower is null. Several ids share a sound: ids
            // 5, 21, 25 and ids 6, 9, 12, 15, 26 all reach PlayShootSmash. Any id not listed, for
            // example 7, falls to PlayShootOrb.
            switch (UserTower.TowerId)
            {
                case 13:
                case 16:
                    PlayShootFireball();
                    break;
                case 5:
                case 21:
                case 25:
                    PlayShootSmash();
                    break;
                case 8:
                case 17:
                    PlayShootIce();
                    break;
                case 6:
                case 9:
                case 12:
                case 15:
                case 26:
                    PlayShootSmash();
                    break;
                case 22:
                    PlayShootRock();
                    break;
				case 23:
				case 24:
					PlayShootSpark();
					break;
                default:
                    PlayShootOrb();
                    break;
            }
            
        }

        public void PlayTowerSkillSound(UserTower UserTower)
        {
            // Differs from the attack mapping for the same ids. Tower 13 plays laser here but
            // fireball on attack, and 23 and 24 play lightning instead of spark. Ids 7 and 27 get
            // their own sounds here, while the attack switch gives both the orb.
            switch (UserTower.TowerId)
            {
                case 8:
                case 13:
                    PlayShootLaser();
                    break;
                case 5:
                case 25:
                    PlayShootBite();
                    break;
                case 6:
                case 12:
                    PlayShootSmash();
                    break;
                case 7:
                    PlayShootDeathBall();
                    break;
                case 9:
                case 26:
                    PlayShootStomp();
                    break;
                case 16:
                    PlayShootFireball();
                    break;
                case 15:
                case 17:
                    PlayShootIce();
                    break;
                case 22:
                    PlayShootRock();
                    break;
				case 23:
				case 24:
					PlayShootLightning();
					break;
				case 27:
					PlayShootOrbImpact();
					break;
                default:
                    PlayShootOrb();
                    break;
            }
        }


        // For Tower

        public void PlayShootFireball()
        {
            // Each PlayShoot method is one fixed sfx id passed to Play. Changing a string here
            // changes the sound for every tower id that both switches above map to it.
            Play("sfx_shoot_fireball");
        }

        public void PlayShootIce()
        {
            Play("sfx_shoot_ice");
        }

        public void PlayShootDeathBall()
        {
            Play("sfx_shoot_death_ball");
        }
        public void PlayShootBite()
        {
            Play("sfx_shoot_bite");
        }

        public void PlayShootSmash()
        {
            Play("sfx_shoot_smash");
        }

        public void PlayShootRock()
        {
            Play("sfx_shoot_rock");
        }

        public void PlayShootRockImpact()
        {
            Play("sfx_shoot_rock_impact");
        }

        public void PlayShootOrb()
        {
            Play("sfx_shoot_orb");
        }

        public void PlayShootOrbImpact()
        {
            Play("sfx_shoot_orb_impact");
        }

        public void PlayShootLaser()
        {
            Play("sfx_shoot_laser");
        }

        public void PlayShootStomp()
        {
            Play("sfx_shoot_stomp");
        }

        public void PlayShootSpark()
        {
            Play("sfx_shoot_spark");
        }

        public void PlayShootLightning()
        {
            Play("sfx_shoot_lightning");
        }

        #region Dispose
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool isDisposing)
        {
            if (isDisposing)
            {
            }
        }
        #endregion
    }

}
