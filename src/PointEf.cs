/*
 * Animates one point token spawned by Manager.PointEffect. It moves toward world position (2, 4)
 * while shaking and reddening. After one second it plays a sound and leaves a short-lived heart.
 * It then refreshes Manager's header and destroys itself.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PointEf : MonoBehaviour {

    public GameObject heartEf;

    private Manager manager;
    private SoundManager soundManager;
    void Start () {
        manager = GameObject.Find("Manager").GetComponent<Manager>();
        soundManager = GameObject.Find("SoundManager").GetComponent<SoundManager>();

        iTween.MoveTo(gameObject, iTween.Hash("x", 2f, "y", 4f, "time", 1f, "easetype", iTween.EaseType.easeInCubic));
        iTween.ShakeScale(gameObject, iTween.Hash("x", 0.5f, "y", 0.5f, "time", 1f, "easetype", iTween.EaseType.easeInCubic));
        iTween.ColorTo(gameObject, Color.red, 1.5f);
        StartCoroutine("HeartEffect");
	}

    private IEnumerator HeartEffect(){
        yield return new WaitForSeconds(1.0f);
        // ハートエフェクトのインスタンス
        soundManager.SEPlay(2);
        GameObject InstClone = Instantiate(heartEf, new Vector2(transform.position.x, transform.position.y + 0.4f), transform.rotation);
        // 上記オブジェクトは遅延破壊
        Destroy(InstClone, 0.6f);
        // The header reloads as each token lands, so it shows the latest saved values.
        manager.HeaderTextReload();
        Destroy(gameObject);
    }
}
