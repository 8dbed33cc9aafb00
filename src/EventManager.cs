using UnityEngine;
using UnityEngine.UI;

public class EventManager : MonoBehaviour
{

    private Manager manager;

    // イベントデータ
    public Entity_EventList entityEventList;
    // The points of the chosen event, set by Manager.EventSelect.
    public int addlovePoint;
    // メッセージウィンドウ
    public Text messageText;
    // レビューボタン
    public GameObject reviweButtonBonus;
    public GameObject reviweButton;

    //////////////////////
    //  初期設定    //
    /////////////////////
    private void Awake(){
        manager = GameObject.Find("Manager").GetComponent<Manager>();
    }
    //////////////////////
    //  イベント開始   //
    /////////////////////
    public void EventStart(){
        manager.sceneChange(2);
        // eventNum may be a debugID from any area, so every sheet is searched.
        foreach (var sheet in entityEventList.sheets){
            foreach (var param in sheet.list){
                if (param.eventID == manager.eventNum){
                    messageText.text = param.info;
                }
            }
        }
    }
    //////////////////////////////
    //  イベント終了（メッセージタップ）  //
    /////////////////////////////
    public void EventEnd(){
        manager.sceneChange(3);
        // The gauge animates from the points held before this event.
        manager.GaugeEvent(addlovePoint);
        int levelBefore = manager.playerLevel;
        manager.lovePoint += addlovePoint;
        if (manager.lovePoint > manager.lovePointMax){
            manager.lovePoint = manager.lovePointMax;
        }
        // Levels rise one at a time, as in ReviewBonus, stopping at playerLevelMax.
        while (manager.lovePoint >= manager.nextPoint && manager.playerLevel < manager.playerLevelMax){
            manager.playerLevel++;
            manager.LevelUpComboCheck();
        }
        if (manager.playerLevel > levelBefore){
            manager.LvupEffect();
        }
        manager.SaveState();
        // The bonus review button until the bonus is taken, the plain one after.
        if (manager.reviewSwitch == 0){
            reviweButtonBonus.SetActive(true);
        }else{
            reviweButton.SetActive(true);
        }
    }
}
