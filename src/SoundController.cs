using my;
using UnityEngine;

/// <summary>
/// Plays the music tracks on one looping source and the effects on another. It lives in the boot
/// scene and persists across scenes. Music plays only while DataController.Music is on, effects
/// only while DataController.Effect is on.
/// </summary>
public class SoundController : MonoBehaviour
{
    public static SoundController instance;

    public AudioSource music;
    public AudioSource effect;

    public Sound wait;
    public Sound battle;
    public Sound uiEffect;
    public Sound buttonClick;
    public Sound win;
    public Sound lose;
    public Sound coin;
    public Sound batch;
    public Sound die;
    public Sound bbTan;

    private void Awake()
    {
        instance = this;
        DontDestroyOnLoad(this);
    }

    public void PlayWait()
    {
        PlayMusic(wait);
    }

    public void PlayBattle()
    {
        PlayMusic(battle);
    }

    public void StopAllMusic()
    {
        music.Stop();
    }

    public void PlayUIEffect()
    {
        PlayEffect(uiEffect);
    }

    public void ButtonClick()
    {
        PlayEffect(buttonClick);
    }

    public void Win()
    {
        PlayEffect(win);
    }

    public void Lose()
    {
        PlayEffect(lose);
    }

    public void Coin()
    {
        PlayEffect(coin);
    }

    public void Batch()
    {
        PlayEffect(batch);
    }

    public void Die()
    {
        PlayEffect(die);
    }

    public void BBTan()
    {
        PlayEffect(bbTan);
    }

    /// <summary>
    /// Switches the music source to the sound's clip and plays it looping.
    /// </summary>
    void PlayMusic(Sound sound)
    {
        if (DataController.instance.Music)
        {
            music.clip = sound.clip;
            music.loop = true;
            music.Play();
        }
    }

    void PlayEffect(Sound sound)
    {
        if (DataController.instance.Effect)
        {
            effect.PlayOneShot(sound.clip);
        }
    }
}
