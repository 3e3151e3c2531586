/*
 * Central audio controller that the rest of the game reaches through the static instance. On Awake
 * it reads the sound and music switches from PlayerPrefs, and when they are toggled it writes them
 * back and shows them on two Toggler controls. Each effect method checks soundOn, sets a clip and
 * plays it on one of several AudioSources, so effects that share a source cut each other off.
 * Music changes go through playSoundTrack, whose coroutine fades the soundtrack out, swaps the
 * clip and fades it back in, while Update sets source pitches from the game state every frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AudioManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so if several AudioManagers awaken, the last one assigned wins.
    /// </summary>
    public static AudioManager instance;

    public bool soundOn;
    public bool musicOn;

    public Toggler soundToggler;
    public Toggler musicToggler;

    //MENU
    public AudioClip buttonClip;
    public AudioClip scrollClip;

    //MUSIC
    public AudioClip menuClip;
    public AudioClip gameClip;
    public AudioClip bossMusic;

    //EFFECT
    public AudioClip startingClip;
    public AudioClip endingClip;
    public AudioClip shieldClip;
    public AudioClip lightningClip;
    public AudioClip drainClip;
    public AudioClip slowClip;
    //GAME

    public AudioClip[] spiderClips;
    public AudioClip[] gruntClips;

    /// <summary>
    /// Taken from this GameObject in Initialize and used only for menu button and scroll sounds.
    /// </summary>
    AudioSource audioSource;

    public AudioSource hitSource;
    public AudioSource swingSource;
    public AudioSource soundtrackSource;
    public AudioSource effect1Source;
    public AudioSource effect2Source;

    /// <summary>
    /// Holds the last name passed to playSoundTrack, even when music was off and nothing played.
    /// </summary>
    string activeSoundTrack;

    void Awake()
    {
        instance = this;
        Initialize();
    }

    public void toggleSound()
    {
        // The click plays before soundOn flips, so switching sound off still clicks and switching
        // it on is silent.
        instance.playButtonSound();
        soundOn = !soundOn;
        if (soundOn)
        {
            PlayerPrefs.SetInt("soundOn", 1);
        }
        else
        {
            PlayerPrefs.SetInt("soundOn", 0);
        }
        soundToggler.update(soundOn);
    }

    public void toggleMusic()
    {
        instance.playButtonSound();
        musicOn = !musicOn;
        if (musicOn)
        {
            // Music always restarts on the menu clip here without fading, and activeSoundTrack is
            // left as it was.
            soundtrackSource.clip = menuClip;
            soundtrackSource.Play();
            PlayerPrefs.SetInt("musicOn", 1);
        }
        else
        {
            soundtrackSource.Stop();
            PlayerPrefs.SetInt("musicOn", 0);
        }
        musicToggler.update(musicOn);
    }

    public void Initialize()
    {
        audioSource = GetComponent<AudioSource>();
        // The default of 1 makes both switches start on when no preference has been saved yet.
        soundOn = PlayerPrefs.GetInt("soundOn", 1) == 1;
        musicOn = PlayerPrefs.GetInt("musicOn", 1) == 1;

        if (soundOn)
        {
            // A rotation of 180 degrees shows the on position and 0 the off position. It is set
            // before update so the Toggler starts from the saved state.
            soundToggler.animator.transform.rotation = Quaternion.Euler(new Vector3(0, 0, 180));
        }
        else
        {
            soundToggler.animator.transform.rotation = Quaternion.Euler(new Vector3(0, 0, 0));
        }

        if (musicOn)
        {
            musicToggler.animator.transform.rotation = Quaternion.Euler(new Vector3(0, 0, 180));
        }
        else
        {
            musicToggler.animator.transform.rotation = Quaternion.Euler(new Vector3(0, 0, 0));
        }

        soundToggler.update(soundOn);
        musicToggler.update(musicOn);
    }

    public void playButtonSound()
    {
        if (soundOn)
        {
            audioSource.clip = buttonClip;
            audioSource.Play();
        }
    }

    public void playScrollSound()
    {
        if (soundOn)
        {
            audioSource.clip = scrollClip;
            audioSource.Play();
        }
    }

    public void playSwingSound()
    {
        if (soundOn)
        {
            swingSource.clip = WeaponManager.instance.getSwingSound();
            swingSource.Play();
        }
    }

    public void playHitSound()
    {
        if (soundOn)
        {
            hitSource.clip = WeaponManager.instance.getHitSound();
            hitSource.Play();
        }
    }

    public void playSoundTrack(string name)
    {
        // Repeated calls with the same name do nothing. While music is off the name is still
        // recorded, so the same name will not start music later.
        if (name != activeSoundTrack)
        {
            activeSoundTrack = name;
            if (musicOn)
            {
                // Stops any earlier fade, so only the latest soundtrack request finishes.
                StopAllCoroutines();
                StartCoroutine(play(name));
            }
        }
    }

    public void playStarting()
    {
        if (soundOn)
        {
            effect1Source.clip = startingClip;
            effect1Source.Play();
        }
    }

    public void playEnding()
    {
        if (soundOn)
        {
            effect1Source.clip = endingClip;
            effect1Source.Play();
        }
    }

    void Update()
    {
        if (soundOn)
        {
            float speed = 1;
            // During a boss fight the effects slow to 0.3 while the music stays at normal pitch.
            // Outside boss states, all pitches follow Time.timeScale, so a timeScale of 0.5 plays
            // everything at half pitch.
            if (GameManager.instance.state == "bossFight")
            {
                speed = 0.3f;
                soundtrackSource.pitch = 1;
            }
            else if (GameManager.instance.state == "bossFightClosing" || GameManager.instance.state == "bossFightLost")
            {
                speed = 1;
                soundtrackSource.pitch = speed;
            }
            else
            {
                speed = Time.timeScale;
                soundtrackSource.pitch = speed;
            }
            hitSource.pitch = speed;
            swingSource.pitch = speed;
            effect1Source.pitch = speed;
            effect2Source.pitch = speed;
        }
    }

    public IEnumerator play(string name)
    {
        float targetVolume = 1;
        // Volume falls by deltaTime each frame, about one unit per second, so a fade from 1 takes
        // roughly one second before the clip is swapped.
        while (soundtrackSource.volume > 0)
        {
            soundtrackSource.volume -= Time.deltaTime;
            yield return false;
        }
        // The last step can go below zero, so the volume is clamped before the new clip starts.
        soundtrackSource.volume = 0;
        if (name == "menu")
        {
            targetVolume = 1;
            soundtrackSource.clip = menuClip;
        }
        else if (name == "game")
        {
            targetVolume = 1;
            soundtrackSource.clip = gameClip;
        }
        else if (name == "boss")
        {
            targetVolume = 1;
            soundtrackSource.clip = bossMusic;
        }
        else
        {
            // Any unknown name leaves the soundtrack playing no clip, which gives silence.
            soundtrackSource.clip = null;
        }
        soundtrackSource.Play();
        while (soundtrackSource.volume < targetVolume)
        {
            soundtrackSource.volume += Time.deltaTime;
            yield return false;
        }
        soundtrackSource.volume = targetVolume;
    }

    public void playSpiderSound()
    {
        if (soundOn)
        {
            // The integer Random.Range excludes its upper bound, so this picks from every clip
            // except the last. For example, with four clips it picks an index from 0 to 2.
            effect1Source.clip = spiderClips[Random.Range(0, spiderClips.Length - 1)];
            effect1Source.Play();
        }
    }

    public void playGruntSound()
    {
        if (soundOn)
        {
            swingSource.clip = gruntClips[Random.Range(0, gruntClips.Length)];
            swingSource.Play();
        }
    }

    public void playSpiderDeath()
    {
        if (soundOn)
        {
            // The last spider clip is kept for the death sound.
            effect1Source.clip = spiderClips[spiderClips.Length - 1];
            effect1Source.Play();
        }
    }
    public void playShield()
    {
        if (soundOn)
        {
            effect1Source.clip = shieldClip;
            effect1Source.Play();
        }
    }
    public void playLightning()
    {
        if (soundOn)
        {
            effect2Source.clip = lightningClip;
            effect2Source.Play();
        }
    }
    public void playDrain()
    {
        if (soundOn)
        {
            effect1Source.clip = drainClip;
            effect1Source.Play();
        }
    }
    public void playSlow()
    {
        if (soundOn)
        {
            effect2Source.clip = slowClip;
            effect2Source.Play();
        }
    }

}
