/*
 * Runs the game's screen flow, affection-point progression and save data. Awake caches scene
 * objects by name and starts loading an interstitial ad. Start restores saved values from
 * PlayerPrefs, shows the title screen and starts music. Area buttons pick a random event that fits
 * the player's level and hand it to EventManager. sceneChange swaps which UI panels are visible.
 * Level thresholds follow level³ + level + 8; LevelUpComboCheck, NextPointSet, GaugeAnim and
 * ReviewBonus all use this formula, and the heart gauge shows progress between the previous
 * threshold and the next.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Manager : MonoBehaviour
{

    /// <summary>
    /// Found by object name in Awake, so the scene must contain objects named EventManager and
    /// SoundManager.
    /// </summary>
    private EventManager eventManager;
    private SoundManager soundManager;

    public int scene;
    public int areaNum;
    public int eventNum;
    public int lovePoint;
    public int lovePointMax;
    public int playerLevelMax;
    /// <summary>
    /// Overwritten by LoadState, which defaults to 1 when nothing is saved.
    /// </summary>
    public int playerLevel = 1;
    /// <summary>
    /// Points needed for the next level and for the current level, kept in step with playerLevel by
    /// LevelUpComboCheck.
    /// </summary>
    public int nextPoint;
    public int nextPointBefore;
    public string charaName;
    public string playerName;
    public string degree = "无名少女  ";

    /// <summary>
    /// Minimum level for each area. Its length sets how many AreaButtonN objects Awake looks up.
    /// </summary>
    public int[] areaLv;

    public GameObject pointEf;
    public GameObject heartEf;
    public GameObject flashEf;

    /// <summary>
    /// Divisor in PointEffect, so it must be nonzero.
    /// </summary>
    public int effectRatio;

    /// <summary>
    /// 0 until ReviewBonus has paid out, then 1. It is saved so the bonus is granted once.
    /// </summary>
    public int reviewSwitch;

    // デバッグ用
    public int debugID;

    // 変数保存用キー
    private string lovePointKey;
    /// <summary>
    /// The keys are assigned in LoadState, so SaveState must not run before Start.
    /// </summary>
    private string playerLevelKey;
    private string playerNameKey;
    private string reviewSwitchKey;

    // 各画面のGameObject
    private GameObject uiMessage;
    private GameObject uiTitle;
    private GameObject uiMenu;
    private GameObject[] areaButton;
    private GameObject uiResult;
    private GameObject uiHeader;

    // 背景
    private SpriteRenderer eventManagerSp;
    // ゲージ
    private Image heartGauge;
    // テキスト群
    private Text headerLvText;
    private Text headerPointText;
    private Text sampleNameText;
    private InputField inputField;

    /// <summary>
    /// AdCounter shows an interstitial every AdNum title visits. Because AdCount starts at 1, the
    /// first visit does not show one.
    /// </summary>
    public int AdNum;
    private int AdCount = 1;


    /// <summary>
    /// Set by Twitter. Not read in this class.
    /// </summary>
    public bool webEvent;

    private NendAdBanner nendBanner1;

    // イベント判定用ログ
    private int eventLog;

    //////////////////////
    //  初期設定    //
    /////////////////////
    private void Awake(){

        // 広告読み込み（コルーチン）
        StartCoroutine(LoadAd());

        // コンポーネントのセット
        soundManager   = GameObject.Find("SoundManager").GetComponent<SoundManager>();
        // GameObject.Find only returns active objects, so every named panel must be active at
        // load. sceneChange hides the unused panels afterwards.
        eventManager   = GameObject.Find("EventManager").GetComponent<EventManager>();
        uiMessage      = GameObject.Find("Message");
        uiTitle        = GameObject.Find("Title");
        uiMenu         = GameObject.Find("Menu");
        uiResult       = GameObject.Find("Result");
        uiHeader       = GameObject.Find("Header");
        // The EventManager's sprite serves as the full-screen background that sceneChange swaps.
        eventManagerSp = eventManager.GetComponent<SpriteRenderer>();
        // Buttons are named from 1, so areaLv[0] pairs with AreaButton1.
        areaButton     = new GameObject[areaLv.Length];
        for (int i = 0; i < areaLv.Length; i++)
        {
            areaButton[i] = GameObject.Find("AreaButton" + (i + 1));
        }
        heartGauge     = GameObject.Find("HeartGauge").GetComponent<Image>();
        headerLvText   = GameObject.Find("LevelNumText").GetComponent<Text>();
        headerPointText= GameObject.Find("PointNumText").GetComponent<Text>();
        sampleNameText = GameObject.Find("SampleName").GetComponent<Text>();
        inputField     = GameObject.Find("InputField").GetComponent<InputField>();
        nendBanner1    = GameObject.Find("NendAdBanner1").GetComponent<NendAdBanner>();
    }

    // 以下、コルーチンでインタースティシャル広告の読み込み
    IEnumerator LoadAd()
    {
        String apiKey = String.Empty;
        string spotId = String.Empty;
        apiKey = "YOUR_NEND_API_KEY";
        spotId = "YOUR_NEND_SPOT_ID";
        // Shows the large platform spinner while the ad loads.
        Handheld.SetActivityIndicatorStyle(AndroidActivityIndicatorStyle.Large);
        Handheld.StartActivityIndicator();
        // 少しだけ待つ
        yield return new WaitForSeconds(0.1f);
        NendAdInterstitial.Instance.Load(apiKey, spotId);
    }
    ///////////////////
    //  起動のお約束   //
    ///////////////////
    private void Start()
    {
        // LoadState must run first, since it sets the save keys, the level and the gauge that the
        // menu and header rely on.
        LoadState();
        sceneChange(0);
        soundManager.BGMPlay(1);
    }
    //////////////////////////
    //   シーン毎のボタンメソッド   //
    /////////////////////////
    public void GameStartButton(){
        soundManager.SEPlay(1);
        sceneChange(1);
    }
    public void AreaStart_1()
    {
        // areaNum counts from 1. EventSelect reads sheet areaNum - 1.
        areaNum = 1;
        EventSelect();
        soundManager.SEPlay(1);
    }
    public void AreaStart_2()
    {
        areaNum = 2;
        EventSelect();
        soundManager.SEPlay(1);
    }
    public void AreaStart_3()
    {
        areaNum = 3;
        EventSelect();
        soundManager.SEPlay(1);
    }
    public void AreaStart_4()
    {
        areaNum = 4;
        EventSelect();
        soundManager.SEPlay(1);
    }
    public void AreaStart_5()
    {
        areaNum = 5;
        EventSelect();
        soundManager.SEPlay(1);
    }

    public void NameInput()
    {
        soundManager.SEPlay(1);
        // Empty input keeps the current name and skips saving. Any other input saves the whole
        // state, not just the name.
        if (inputField.text == string.Empty)
        {
            sampleNameText.text = "【" + playerName + "】作为主角名称";
        }
        else
        {
            playerName = inputField.text;
            SaveState();
            sampleNameText.text = "【" + playerName + "】作为主角名称";
        }
    }
    //////////////////////
    //  イベント分岐メソッド   //
    /////////////////////
    private void EventSelect(){
        // Matching events are packed at the front of eventID and point. statChk counts them, and
        // the random pick draws only from that range.
        var eventList = eventManager.entityEventList;
        int statChk = 0;

        int[] eventID = new int[eventList.sheets[areaNum -1].list.Count];
        int[] point = new int[eventList.sheets[areaNum - 1].list.Count];

        for (int i = 0; i < eventList.sheets[areaNum - 1].list.Count; i++){

            //プレイヤーレベルに合致するイベントを取得
            if(playerLevel >= eventList.sheets[areaNum - 1].list[i].LvMin && playerLevel <= eventList.sheets[areaNum - 1].list[i].LvMax){
                eventID[statChk] = eventList.sheets[areaNum - 1].list[i].eventID;
                point[statChk] = eventList.sheets[areaNum - 1].list[i].lovePoint;
                statChk++;
            }
        }
        //Random.Rangeの最大値は含まれない
        int rndCount = UnityEngine.Random.Range(0, statChk);
        eventNum = eventID[rndCount];
        eventManager.addlovePoint = point[rndCount];
        // This avoids repeating the last event when there is another choice. With candidates {10,
        // 11, 12} and last event 11, a roll of 1 moves to 10. If the last event was 10 and the
        // roll is 0, it moves to 11.
        if(statChk > 1 && eventLog == eventNum){
            if(rndCount > 0 ){
                eventNum = eventID[rndCount - 1];
                eventManager.addlovePoint = point[rndCount -1];
            } else if(rndCount == 0){
                eventNum = eventID[rndCount + 1];
                eventManager.addlovePoint = point[rndCount + 1];
            }
        }
        // Recorded before the debug override, so the repeat check compares against the random
        // pick.
        eventLog = eventNum;

        if(debugID != 0){
            eventNum = debugID;
        }
        // EventStart reads eventNum and the addlovePoint set above.
        eventManager.EventStart();
    }
    //////////////////////
    //  シーン変更メソッド   //
    /////////////////////
	public void sceneChange(int sceneNum){
        // Each case stores the scene index and enables only that screen's panels. The header shows
        // on the menu and result screens.
        switch (sceneNum){
            case 0:
                scene = 0;
                Debug.Log("TitleScene");
                Sprite titleBg = Resources.Load<Sprite>("img/title");
                eventManagerSp.sprite = titleBg;
                uiMessage.SetActive(false);
                uiTitle.SetActive(true);
                uiMenu.SetActive(false);
                uiResult.SetActive(false);
                uiHeader.SetActive(false);
                // The ad count advances only on entering the title screen.
                AdCounter();
                break;
            case 1:
                scene = 1;
                Debug.Log("MenuScene");
                Sprite menuBg = Resources.Load<Sprite>("img/menu");

                // Unlocks areas whose minimum level has been reached. With areaLv {1, 3, 5} at
                // level 3, the first two buttons show.
                for (int i = 0; i < areaLv.Length; i++)
                {
                    if(areaLv[i] <= playerLevel)
                    {
                        areaButton[i].SetActive(true);
                    }else
                    {
                        areaButton[i].SetActive(false);
                    }
                }
                eventManagerSp.sprite = menuBg;
                uiMessage.SetActive(false);
                uiTitle.SetActive(false);
                uiMenu.SetActive(true);
                uiResult.SetActive(false);
                uiHeader.SetActive(true);
                nendBanner1.Show();
                break;
			case 2:
                scene = 2;
                Debug.Log("EventScene");
                uiMessage.SetActive(true);
                uiTitle.SetActive(false);
                uiMenu.SetActive(false);
                uiResult.SetActive(false);
                uiHeader.SetActive(false);
                break;
			case 3:
                scene = 3;
                Debug.Log("ResultScene");
                uiMessage.SetActive(false);
                uiTitle.SetActive(false);
                uiMenu.SetActive(false);
                uiResult.SetActive(true);
                uiHeader.SetActive(true);
                // Review buttons on EventManager are hidden every time the result screen opens.
                eventManager.reviweButtonBonus.SetActive(false);
                eventManager.reviweButton.SetActive(false);
                break;
			default:
				break;
		}
	}
    /////////////////////////////////////
    //  以下、ステータスメソッド：セーブ＆ロード   //
    ////////////////////////////////////
    public void SaveState(){
        // 変数セーブ
        PlayerPrefs.SetInt(lovePointKey, lovePoint);
        // Save is called after each write, so every value is persisted right away.
        PlayerPrefs.Save();
        PlayerPrefs.SetInt(playerLevelKey, playerLevel);
        PlayerPrefs.Save();
        PlayerPrefs.SetInt(reviewSwitchKey, reviewSwitch);
        PlayerPrefs.Save();

        // 文字列セーブ
        String str = System.Convert.ToBase64String(System.Text.Encoding.Unicode.GetBytes(playerName));
        // The name is stored as Base64 of its UTF-16 bytes, and LoadState reverses the same
        // encoding.
        PlayerPrefs.SetString(playerNameKey, str);
        PlayerPrefs.Save();
    }
    /////////////////////////////////////
    //  ロードはStart時です   //
    ////////////////////////////////////
    private void LoadState(){
        // intをロード
        lovePointKey = "lovepoint";
        // Defaults when nothing is saved: 0 points, level 1, review bonus not taken.
        lovePoint = PlayerPrefs.GetInt(lovePointKey, 0);
        playerLevelKey = "playerlevel";
        playerLevel = PlayerPrefs.GetInt(playerLevelKey, 1);
        reviewSwitchKey = "reviewSwitch";
        reviewSwitch = PlayerPrefs.GetInt(reviewSwitchKey, 0);

        // 文字列ロード
        playerNameKey = "playername";
        // The fallback is the current playerName encoded, so on first run the name set in the
        // inspector is kept.
        String str = PlayerPrefs.GetString(playerNameKey, System.Convert.ToBase64String(System.Text.Encoding.Unicode.GetBytes(playerName)));
        playerName = System.Text.Encoding.Unicode.GetString( System.Convert.FromBase64String( str ) );

        // ゲージセット
        NextPointSet();
    }
    /////////////////////////////////////
    //  レベルアップ処理チェック   //
    ////////////////////////////////////
    public void LevelUpComboCheck(){
        Debug.Log("LevelUpComboCheck");
        // Level 1 needs 10 and level 2 needs 18. Level 1 uses 0 as its lower bound rather than the
        // formula's 8, so the gauge starts from zero.
        nextPoint = (playerLevel * playerLevel * playerLevel) + (playerLevel + 8);
        int before = playerLevel - 1;
        if (playerLevel > 1){
            nextPointBefore = (before * before * before) + (before + 8);
        }else{
            nextPointBefore = 0;
        }
    }
    /////////////////////////////////////
    //  次までのポイントセット   //
    ////////////////////////////////////
    public void NextPointSet(){
        Debug.Log("NextPointSet");
        LevelUpComboCheck();
        // ゲージセット
        float pointNow = lovePoint - nextPointBefore;
        float pointHi = nextPoint - nextPointBefore;
        // At level 2 with 14 points, the fill is (14 - 10) / (18 - 10) = 0.5.
        heartGauge.fillAmount = pointNow / pointHi;
        HeaderTextReload();
    }
    /////////////////////////////////////
    //  ヘッダーテキスト入れ替え   //
    ////////////////////////////////////
    public void HeaderTextReload(){
        // Shown as level/max level and points/next threshold.
        headerLvText.text = playerLevel.ToString() + "/" + playerLevelMax.ToString();
        headerPointText.text = lovePoint.ToString() + "/" + nextPoint.ToString();
    }
    /////////////////////////////////////
    //  ゲージ増やす（エフェクト込み   //
    ////////////////////////////////////
    public void GaugeEvent(int AddPoint){
        // Works out the target fill for lovePoint + AddPoint using the current thresholds, which
        // can exceed 1. lovePoint itself is not changed here.
        int levelNum = playerLevel;
        float pointNow = lovePoint + AddPoint - nextPointBefore;
        float pointHi = nextPoint - nextPointBefore;
        float nextGauge = pointNow / pointHi;
        // Both coroutines run at the same time: tokens fly while the gauge waits one second, then
        // fills.
        StartCoroutine(PointEffect(AddPoint));
        StartCoroutine(GaugeAnim(nextGauge, levelNum, AddPoint, lovePoint));
    }
    ///////////////////////
    // ポイントエフェクト //
    ///////////////////////
    private IEnumerator PointEffect(int AddPointNum){
        //獲得ポイントのeffectRatio分の1の数
        int instantiateNum = AddPointNum / effectRatio;
        // The count is clamped to 1–50. With effectRatio 10 and 35 points, 3 tokens appear 1/3 s
        // apart, so the burst lasts about one second.
        if(instantiateNum >= 50){
            instantiateNum = 50;
        }
        if (instantiateNum < 1){
            instantiateNum = 1;
        }
        //演出の時間比
        float effectSpeed = 1.0f  / instantiateNum;
        for (int i = 0; i < instantiateNum; i++){
            // Each spawned token plays its own sound. PointEf then plays another when it lands.
            soundManager.SEPlay(3);
            // エフェクトの出現位置をランダムに出す
            float randPosX = UnityEngine.Random.Range(-0.5f, 0.5f);
            float randPosY = UnityEngine.Random.Range(-0.5f, 0.5f);
            // ポイントエフェクトのインスタンス
            Instantiate(pointEf, new Vector2(randPosX, randPosY), transform.rotation);
            // フラッシュエフェクトのインスタンス
            GameObject InstClone = Instantiate(flashEf, new Vector2(randPosX, randPosY + 0.4f), transform.rotation);
            // 上記オブジェクトは遅延破壊
            Destroy(InstClone, 0.6f);
            // 等間隔に待つ
            yield return new WaitForSeconds(effectSpeed);
        }
    }
    ////////////////////
    // ゲージ増加演出 //
    ///////////////////
    private IEnumerator GaugeAnim(float nextGauge, int levelNum, int AddPointNow, int lovePointNow){
        // The one-second wait matches the one-second delay before each PointEf token lands.
        yield return new WaitForSeconds(1.0f);
        // The step is a tenth of the starting distance, computed once, so the gauge rises in about
        // ten 0.1 s ticks. The same step is kept after a level-up.
        float addAmount = (nextGauge - heartGauge.fillAmount) * 0.1f;
        while (nextGauge > heartGauge.fillAmount){
            //0.1秒ごとにゲージを動かす
            heartGauge.fillAmount = heartGauge.fillAmount + addAmount;
            yield return new WaitForSeconds(0.1f);
            // On passing full, the gauge resets and the target is recomputed with the next level's
            // bounds using only local values; playerLevel is untouched. At level 1 with 5 points
            // plus 10, the target is 1.5 and the step is 0.1. After the wrap, the target is (15 -
            // 10) / (18 - 10) = 0.625.
            if (heartGauge.fillAmount >= 1)
            {
                //レベルアップ
                heartGauge.fillAmount = 0;
                Debug.Log("UP!!!!!!!");
                levelNum = levelNum + 1;
                int nextPointNow = (levelNum * levelNum * levelNum) + (levelNum + 8);
                int plLvBefore = levelNum - 1;
                int nextPointBeforeNow = (plLvBefore * plLvBefore * plLvBefore) + (plLvBefore + 8);
                float pointNow = lovePointNow + AddPointNow - nextPointBeforeNow;
                float pointHi = nextPointNow - nextPointBeforeNow;
                nextGauge = pointNow / pointHi;
                Debug.Log("nextGauge" + nextGauge);
                Debug.Log("addAmount" + addAmount);
            }
        }
    }
    /////////////////////////
    // レベルアップエフェクト //
    ////////////////////////
    public void LvupEffect(){
        // Started by name, so it can also be stopped by name.
        StartCoroutine("LvupEffectCount");
    }
    ///////////////////////
    // レベルアップ演出 //
    ///////////////////
    private IEnumerator LvupEffectCount(){
        // One heart per level plus ten, capped at 50, spread over about a second. At level 5, 15
        // hearts appear 1/15 s apart.
        float effectLevel = playerLevel + 10;
        if(effectLevel >= 50){
            effectLevel = 50;
        }
        for (int i = 0; i < effectLevel; i++){
            float timeRatio = 1.0f / effectLevel;
            // ハートエフェクトの出現位置をランダムに出す
            float randPosX = UnityEngine.Random.Range(-1.0f, 1.0f);
            float randPosY = UnityEngine.Random.Range(-2.0f, 2.0f);
            // ハートエフェクトのインスタンス
            GameObject InstClone = Instantiate(heartEf, new Vector2(randPosX, randPosY), transform.rotation);
            // 上記オブジェクトは遅延破壊
            Destroy(InstClone, 0.6f);
            // 等間隔に待つ
            yield return new WaitForSeconds(timeRatio);
        }
    }
    /////////////////////////
    // シーン遷移AdNum回で広告  //
    ///////////////////////
    private void AdCounter(){
        // With AdNum 3, the count runs 1, 2, 0. The ad shows on the visit that finds 0, which is
        // every third title visit after the first two.
        if (AdCount == 0){
            NendAdInterstitial.Instance.Show();
        }
        AdCount++;

        if (AdCount >= AdNum){
            AdCount = 0;
        }
    }
    /////////////////////////
    //Twitterツイート        //
    ///////////////////////
    public void Twitter(){
        webEvent = true;

        string urlFormat = "https://twitter.com/intent/tweet?&text={0}";
        // The tweet text holds the level and the current event message, and is URL-escaped before
        // it goes into the intent query.
        string url = string.Format(
                        urlFormat,
                        // WWW.EscapeURLメソッドでURLをエンコードしておく
                        WWW.EscapeURL(
                            "マニアート第" 
                            + playerLevel
                            + "話『"
                            + eventManager.messageText.text
                            + "』 https://play.google.com/store/apps/details?id=com.example.app #マニアート"
                        )
                     );
        Application.OpenURL(url);
    }
    /////////////////////////
    //Reviewbutton          //
    ///////////////////////
    public void ReviewBonus(){
        // The store page opens every time, but the 300-point bonus is granted only while
        // reviewSwitch is 0.
        Application.OpenURL("https://play.google.com/store/apps/details?id=com.example.app");
        // 初回遷移時にボーナスポイント券をセットする
        if (reviewSwitch == 0){
            //ボーナスポイント獲得
            lovePoint += 300;
            reviewSwitch = 1;
            if (lovePoint > lovePointMax)
            {
                lovePoint = lovePointMax;
            }
            // Levels up until the points fall below the threshold or the max level is reached.
            // From level 1 with 300 points, thresholds 10, 18, 38, 76, 138 and 230 are passed,
            // ending at level 7 (next 358) if the max allows.
            while (lovePoint >= nextPoint)
            {
                if (playerLevel < playerLevelMax)
                {
                    //レベルアップ
                    playerLevel++;
                    LevelUpComboCheck();
                }
                else
                {
                    break;
                }
            }
            // Refreshes the gauge and header for the new level, then persists points, level and
            // switch.
            NextPointSet();
            SaveState();
        }
    }
    /////////////////////////
    //Reviewbutton          //
    ///////////////////////
    public void Review()
    {
        // Opens the developer's store listing. No points or state change.
        Application.OpenURL("https://play.google.com/store/apps/developer?id=ExampleDeveloper");
    }
    /////////////////////////
    //OtherApplication      //
    ///////////////////////
    public void GraBanner()
    {
    }
}
