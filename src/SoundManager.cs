/*
 * Plays one-shot sound effects and a single looping background track through a singleton. Effect
 * names gain a "_sound" suffix and load from Resources/Sounds, and each plays on a temporary
 * GameObject that is destroyed after its duration. With bShouldCheck, the name is recorded in
 * playingSoundDic and removed later by a coroutine, so repeats within that window are skipped.
 * Music uses a lazily created looping AudioSource and reloads only when the track name changes.
 * bMute blocks new effects and tracks but does not stop ones already playing.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SoundManager : Singleton<SoundManager>
{
	public AudioSource musicSource;
	string currBgmName;

	public bool bMute;

	Dictionary<string, bool> playingSoundDic = new Dictionary<string, bool>();

	protected SoundManager ()
	{
	}

	void init() {
		musicSource = this.gameObject.AddComponent<AudioSource> ();
		musicSource.loop = true;
	}


	/**
	 * play sound effect.
	 */
	public static void playError() {
		SoundManager.play ("error");
	}

	public static void playPickUp() {
		Vector3 pos = Camera.main.transform.position;
		// The 0.02 factor blocks a repeat only for 2% of the clip length, so rapid pickups stay
		// audible without stacking.
		SoundManager.play ("pickup", pos, 0, -1, true, 0.02f);
	}

	public static void playJump() {
		Vector3 pos = Camera.main.transform.position;
		SoundManager.play ("jump", pos, 0, -1, true, 0.02f);
	}

	public static void play(string soundEffectName, float pitchOffset=0, bool bShouldCheck=false) {
		// Camera.main must exist, since its position is read first.
		Vector3 pos = Camera.main.transform.position;
		SoundManager.play (soundEffectName, pos, pitchOffset, -1, bShouldCheck);
	}

	public static void play(string soundEffectName, Vector3 pos, float pitchOffset=0, float duration=-1, bool bShouldCheck=false, float playingDurFactor=0.5f) {
		// A null or empty name only logs a warning.
		if (!string.IsNullOrEmpty (soundEffectName)) {
			Singleton<SoundManager>.Instance._playSoundEffect (soundEffectName, pos, pitchOffset, duration, bShouldCheck, playingDurFactor);
		} else {
			Utils.logWarning ("soundEffectName is null!");
		}
	}

	void _playSoundEffect(string soundEffectName, Vector3 pos, float pitchOffset=0, float duration=-1, bool bShouldCheck=false, float playingDurFactor=0.5f) {
		if (!Singleton<SoundManager>.Instance.bMute) {
			// The suffix check keeps names from doubling, so "craft" and "craft_sound" load the
			// same clip.
			if (!soundEffectName.EndsWith ("_sound")) {
				soundEffectName += "_sound";
			}
			// With checking on, a name still in the dictionary is skipped without loading.
			if (!bShouldCheck || (bShouldCheck && !isAlreadyPlaying (soundEffectName))) {
				AudioClip audioClip = Resources.Load ("Sounds/" + soundEffectName) as AudioClip;
				if (audioClip != null) {
					// Z is set to the camera's depth so the source lies in the camera plane.
					pos.z = Camera.main.transform.position.z;
					float volume = 0.5f;
					if (GameData.instance != null) {
						volume = GameData.instance.sfxVolume;
					}
					// A negative duration means the full clip length.
					if (duration < 0) {
						duration = audioClip.length;
					}
					SoundManager.PlayAudioClip (audioClip, pos, volume, pitchOffset, duration);
					if (bShouldCheck) {
						addPlayingSound (soundEffectName);
						// A 2-second clip with factor 0.5 blocks repeats for 1 second.
						StartCoroutine (removePlayingSound (soundEffectName, duration * playingDurFactor));	
					}

				} else {
					Utils.logWarning ("cannot get the clip data! soundEffectName: " + soundEffectName);
				}
			}
		}
	}

	bool isAlreadyPlaying(string soundEffectName) {
		return playingSoundDic.ContainsKey (soundEffectName);
	}

	void addPlayingSound(string soundEffectName) {
		if (!playingSoundDic.ContainsKey (soundEffectName)) {
			playingSoundDic.Add (soundEffectName, true);
		}
	}

	IEnumerator removePlayingSound(string soundEffectName, float delay) {
		yield return new WaitForSeconds (delay);
		if (playingSoundDic.ContainsKey (soundEffectName)) {
			playingSoundDic.Remove (soundEffectName);
		}
	}

	public static AudioSource PlayAudioClip(AudioClip clip, Vector3 position, float volume, float pitchOffset=0, float duration=-1)
	{
		if (clip != null)
		{
			GameObject obj = new GameObject("One shot audio");
			obj.transform.position = position;
			AudioSource source = obj.AddComponent<AudioSource>() as AudioSource;
			source.clip = clip;
			source.volume = volume;
			// Pitch is randomized only for a positive offset; 0.1 picks a pitch between 0.9 and
			// 1.1.
			if (pitchOffset > 0) {
				float minPitch = 1 - pitchOffset;
				float maxPitch = 1 + pitchOffset;
				source.pitch = Utils.randomWithin (minPitch, maxPitch);
			}
			source.Play();
			if (duration < 0) {
				duration = clip.length;
			}
			// A duration shorter than the clip cuts it off when the object is destroyed.
			Destroy(obj, duration);
			return source;
		}
		else
		{
			Utils.logWarning ("clip is null!");
		}
		return null;
	}


	/**
	 * play BGM
	 */
	public static void resumeBGM() {
		// Resuming requires a track to have been started with playBGM earlier.
		if (Singleton<SoundManager>.Instance.currBgmName != null) {
			AudioSource music = Singleton<SoundManager>.Instance.musicSource;
			if (music != null) {
				music.Play ();
			}
		} else {
			Utils.logWarning ("currBgmName is null!");
		}
	}

	public static void playBGM(string bgmName) {
		Singleton<SoundManager>.Instance._playBGM(bgmName);
	}
	public static void stopBGM() {
		Singleton<SoundManager>.Instance._stopBGM();
	}

	void _playBGM(string bgmName) {
		if (!Singleton<SoundManager>.Instance.bMute) {
			// Requesting the current track does nothing, so after stopBGM the same track must be
			// restarted with resumeBGM.
			if (bgmName != currBgmName) {
				AudioSource music = Singleton<SoundManager>.Instance.musicSource;
				if (music == null) {
					// The music source is created on first use and added to this object.
					init ();
					music = Singleton<SoundManager>.Instance.musicSource;
				}
				if (music != null) {
					float volume = 0.5f;
					if (GameData.instance != null) {
						volume = GameData.instance.bgmVolume;
					}
					music.clip = Resources.Load ("BGMs/" + bgmName) as AudioClip;
					music.volume = volume;
					music.Play ();
					currBgmName = bgmName;
				} else {
					Utils.logWarning ("there is no music source...");
				}
			}
		}
	}

	void _stopBGM() {
		AudioSource music = Singleton<SoundManager>.Instance.musicSource;
		if (music != null) {
			music.Stop ();	
		}
	}

	/// <summary>
	/// Only the live source changes; GameData's stored volume is left as it is.
	/// </summary>
	public static void setBGMVolume(float val) {
		AudioSource music = Singleton<SoundManager>.Instance.musicSource;
		if (music != null) {
			music.volume = val;
		}
	}
}
