/*
 * Plays one of six assigned AudioSources, chosen by an audioSources value, but only while the
 * sounds setting in UltimateController is on. A value with no matching case plays nothing.
 */
using UnityEngine;

public class SoundManager : MonoBehaviour
{
    public AudioSource distribute;
    public AudioSource draw;
    public AudioSource gold;
    public AudioSource finish;
    public AudioSource endRound;
    public AudioSource click;

    public void Play(audioSources type)
    {
        // The setting is read on every call, so turning sounds off takes effect at once, though
        // clips already playing are not stopped.
        if (MonoSingleton<UltimateController>.Instance.settingsClass.sounds)
        {
            switch (type)
            {
                case audioSources.distribute:
                    distribute.Play();
                    break;
                case audioSources.draw:
                    draw.Play();
                    break;
                case audioSources.gold:
                    gold.Play();
                    break;
                case audioSources.finish:
                    finish.Play();
                    break;
                case audioSources.endRound:
                    endRound.Play();
                    break;
                case audioSources.click:
                    click.Play();
                    break;
            }
        }
    }
}
