using UnityEngine;

public class SoundManager : MonoBehaviour
{

    // Clip n of each array is what BGMPlay(n) and SEPlay(n) play.
    public AudioClip[] bgm;
    public AudioClip[] se;

    private AudioSource audioSource;

    //////////////////////
    //  初期設定    //
    /////////////////////
    private void Awake(){
        audioSource = GetComponent<AudioSource>();
    }
    //////////////////////
    //  BGM再生    //
    /////////////////////
    public void BGMPlay(int num){
        audioSource.clip = bgm[num];
        audioSource.Play();
    }
    //////////////////////
    //  SE再生    //
    /////////////////////
    public void SEPlay(int num){
        audioSource.PlayOneShot(se[num]);
    }
}
