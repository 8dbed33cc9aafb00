/*
 * Runs the game without a device on the stub engine and checks what its buttons do to panels,
 * header texts, saved prefs and printed device lines. xUnit builds a new instance for every test,
 * so the constructor runs each time: it deletes the save file, captures console output and calls
 * Start. Start builds the scene and runs three seconds of frames, so Awake and Start have already
 * run. Tests then call Manager and EventManager methods directly, move the clock with Engine.Run
 * or Engine.Frame, and read the scene back through GameObject.Find. Calling Start again inside a
 * test acts as a restart: Engine.Reset rereads PlayerPrefs from the file, so only what was saved
 * survives.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts the game as host/ does, with no saved game, and presses its buttons.
public class GameTests
{
    private readonly StringWriter output = new StringWriter();
    private Manager manager;
    private EventManager events;

    public GameTests()
    {
        // File.Delete does nothing when the file is missing; removing it makes every test begin
        // with no saved game.
        File.Delete("PlayerPrefs.json");
        // Printed searches this writer, so from here on every line the stubs print is captured.
        Console.SetOut(output);
        Start();
    }

    private void Start()
    {
        manager = Scene.Build();
        events = GameObject.Find("EventManager").GetComponent<EventManager>();
        Engine.Run(3f);
    }

    private static void Press(Action button)
    {
        button();
        Engine.Run(3f);
    }

    private static bool Shown(string name) => GameObject.Find(name) != null;
    private static string Panels() => string.Join(" ", "Title Menu Message Result Header".Split(' ').Where(Shown));
    private static string TextOf(string name) => GameObject.Find(name).GetComponent<Text>().text;
    /// <summary>
    /// The sprite name is the Resources path it was loaded from, as the stub's Resources.Load names
    /// it.
    /// </summary>
    private string Background() => events.GetComponent<SpriteRenderer>().sprite.name;
    /// <summary>
    /// Counts whole printed lines equal to the text, so a test can tell one sound or ad call from
    /// two.
    /// </summary>
    private int Printed(string line) => output.ToString().Split('\n').Count(printed => printed == line);

    [Fact]
    public void StartShowsTheTitleWithTheLoadedStateAndItsMusic()
    {
        Assert.Equal("Title", Panels());
        Assert.Equal("img/title", Background());
        Assert.Equal("1/30", TextOf("LevelNumText"));
        Assert.Equal(1, Printed("[audio] plays bgm1"));
        Assert.Equal(1, Printed("[ad] interstitial loaded for spot YOUR_NEND_SPOT_ID"));
    }

    [Fact]
    public void GameStartShowsTheMenuWithTheAreasThatTheLevelUnlocks()
    {
        manager.playerLevel = 3;
        Press(manager.GameStartButton);
        Assert.Equal("Menu Header", Panels());
        Assert.Equal("img/menu", Background());
        Assert.Equal(1, Printed("[audio] plays once se1"));
        Assert.Equal(1, Printed("[ad] banner shown"));
        Assert.True(Shown("AreaButton2"));
        // areaLv begins 1, 3, 5: level 3 unlocks areas 1 and 2, while area 3 waits for level 5.
        Assert.False(Shown("AreaButton3"));
    }

    [Fact]
    public void AnAreaShowsOneOfItsEventsOpenAtTheLevel()
    {
        Press(manager.AreaStart_1);
        Entity_EventList.Param chosen = events.entityEventList.sheets[0].list.Single(e => e.eventID == manager.eventNum);
        Assert.Equal("Message", Panels());
        Assert.Equal(chosen.info, events.messageText.text);
        Assert.Equal(chosen.lovePoint, events.addlovePoint);
    }

    [Fact]
    public void EventsComeFromTheLevelRangeNeverTwiceInARowAndADebugIdKeepsThePickedPoints()
    {
        // At level 1 area 1 has events 101 and 102 open; 103 opens at level 5.
        int last = 0;
        // last starts at 0, which is no event, so the first pick passes; after that each pick must
        // differ from the one before, which with two open events means they alternate.
        for (int i = 0; i < 20; i++)
        {
            manager.AreaStart_1();
            Assert.Contains(manager.eventNum, new[] { 101, 102 });
            Assert.NotEqual(last, manager.eventNum);
            last = manager.eventNum;
        }
        manager.debugID = 502;
        manager.AreaStart_1();
        Assert.Equal(502, manager.eventNum);
        Assert.Equal("教堂的钟声为你们响起。", events.messageText.text);
        // EventStart found the text of 502 in another sheet, but addlovePoint keeps the value of
        // the event picked by level, which the test expects to be 12 or 25.
        Assert.Contains(events.addlovePoint, new[] { 12, 25 });
    }

    [Fact]
    public void FinishingAnEventAddsItsPointsLevelsUpSavesAndOffersTheReviewBonus()
    {
        manager.AreaStart_1();
        int points = events.addlovePoint;
        events.EventEnd();
        Engine.Run(0.3f);
        Assert.NotNull(GameObject.Find("heartEf(Clone)"));
        Engine.Run(3f);
        Assert.Equal("Result Header", Panels());
        // From level 1 the thresholds are 10 and 18, so 18 or more points reach level 3 and fewer
        // reach level 2.
        Assert.Equal(points >= 18 ? 3 : 2, manager.playerLevel);
        Assert.Equal(manager.playerLevel + "/30", TextOf("LevelNumText"));
        Assert.Equal(points + "/" + manager.nextPoint, TextOf("PointNumText"));
        Assert.Equal(points, PlayerPrefs.GetInt("lovepoint", 0));
        Assert.True(Shown("ReviewBonusButton"));
        Assert.False(Shown("ReviewButton"));
    }

    [Fact]
    public void FinishingAnEventHoldsPointsAndLevelAtTheirMaxAndOffersThePlainReviewAfterTheBonus()
    {
        manager.playerLevel = 29;
        manager.lovePoint = 24000;
        manager.reviewSwitch = 1;
        manager.NextPointSet();
        events.addlovePoint = 5000;
        Press(events.EventEnd);
        // 24000 + 5000 = 29000 is cut to lovePointMax 27038, and the level loop stops at
        // playerLevelMax 30.
        Assert.Equal((27038, 30), (manager.lovePoint, manager.playerLevel));
        Assert.True(Shown("ReviewButton"));
        Assert.False(Shown("ReviewBonusButton"));
    }

    [Fact]
    public void APointEffectLandsAsAHeartAndRefreshesTheHeader()
    {
        manager.GaugeEvent(5);
        // GaugeEvent only animates and the caller adds the points, as EventEnd does, so this value
        // and the level 1 threshold of 10 give the header its 5/10.
        manager.lovePoint = 5;
        Engine.Run(1.1f);
        GameObject heart = GameObject.Find("heartEf(Clone)");
        Assert.Null(GameObject.Find("pointEf(Clone)"));
        Assert.Equal(2.0, heart.transform.position.x, 0.001);
        Assert.Equal(4.4, heart.transform.position.y, 0.001);
        Assert.Equal(1, Printed("[audio] plays once se2"));
        Assert.Equal("5/10", TextOf("PointNumText"));
        Engine.Run(0.6f);
        Assert.Null(GameObject.Find("heartEf(Clone)"));
    }

    [Fact]
    public void TheGaugeShowsTheLevelsShareAndFillsAcrossSeveralLevelsInOneGain()
    {
        manager.playerLevel = 2;
        manager.lovePoint = 14;
        manager.NextPointSet();
        // Level 2 spans 10 to 18 points, so 14 points fill (14 - 10) / (18 - 10) = 0.5 of the
        // gauge.
        Assert.Equal(0.5f, GameObject.Find("HeartGauge").GetComponent<Image>().fillAmount);
        Assert.Equal("14/18", TextOf("PointNumText"));
        manager.playerLevel = 1;
        manager.lovePoint = 0;
        manager.NextPointSet();
        // 40 points from level 1 pass the thresholds 10, 18 and 38.
        Press(() => manager.GaugeEvent(40));
        // Each threshold passed prints one UP line.
        Assert.Equal(3, Printed("UP!!!!!!!"));
    }

    [Fact]
    public void LevelUpShowsLevelPlusTenHeartsAtMostFifty()
    {
        foreach ((int level, int count) in new[] { (5, 15), (45, 50) })
        {
            HashSet<GameObject> hearts = new HashSet<GameObject>();
            manager.playerLevel = level;
            manager.LvupEffect();
            // Hearts are destroyed as they finish, so two seconds of frames are watched and each
            // distinct clone ever seen is counted once; level 5 gives 5 + 10 = 15, level 45 gives
            // 55, held to 50.
            for (int frame = 0; frame < 100; frame++)
            {
                hearts.UnionWith(Engine.scene.Where(heart => heart.name == "heartEf(Clone)"));
                Engine.Frame(0.02f);
            }
            Assert.Equal(count, hearts.Count);
        }
    }

    [Fact]
    public void ANameIsSavedAndAnEmptyEntryKeepsIt()
    {
        InputField field = GameObject.Find("InputField").GetComponent<InputField>();
        field.text = "Alice";
        Press(manager.NameInput);
        field.text = "";
        Press(manager.NameInput);
        // The second, empty entry left the name in place; Start then reads it back from the file.
        Assert.Equal("【Alice】作为主角名称", TextOf("SampleName"));
        Start();
        Assert.Equal("Alice", manager.playerName);
    }

    [Fact]
    public void TheSavedStateComesBackAfterARestart()
    {
        (manager.lovePoint, manager.playerLevel, manager.reviewSwitch, manager.playerName) = (100, 4, 1, "Bob");
        manager.SaveState();
        Start();
        Assert.Equal((100, 4, 1, "Bob"), (manager.lovePoint, manager.playerLevel, manager.reviewSwitch, manager.playerName));
        // The header shows points over the next threshold, which is 76 at level 4.
        Assert.Equal("100/76", TextOf("PointNumText"));
    }

    [Fact]
    public void SceneButtonsGoToTheMenuAndBackToTheTitle()
    {
        Press(() => manager.sceneChange(1));
        Assert.Equal("Menu Header", Panels());
        Press(() => manager.sceneChange(0));
        Assert.Equal("Title", Panels());
    }

    [Fact]
    public void TheInterstitialShowsOnEveryThirdTitleVisit()
    {
        // The start was the first visit.
        for (int visit = 2; visit <= 6; visit++)
        {
            manager.sceneChange(0);
            // Visits 2 to 6 give visit / 3 = 0, 1, 1, 1, 2: the ad shows on visits 3 and 6.
            Assert.Equal(visit / 3, Printed("[ad] interstitial shown"));
        }
    }

    [Fact]
    public void ShareOpensTheTweetWithTheLevelAndTheEventText()
    {
        events.messageText.text = "雨";
        manager.Twitter();
        Assert.Contains("[browser] opens https://twitter.com/intent/tweet?&text=" + WebUtility.UrlEncode("マニアート第1話『雨』"), output.ToString());
    }

    [Fact]
    public void TheReviewBonusOpensTheStoreAndGivesItsPointsOnceHeldAtTheMax()
    {
        manager.ReviewBonus();
        manager.ReviewBonus();
        Assert.Equal(2, Printed("[browser] opens https://play.google.com/store/apps/details?id=com.example.app"));
        // The second press opens the store again but adds nothing: 300 points and level 7 come
        // from the first alone.
        Assert.Equal((300, 7), (manager.lovePoint, manager.playerLevel));
        Assert.Equal("7/30", TextOf("LevelNumText"));
        Assert.Equal(300, PlayerPrefs.GetInt("lovepoint", 0));
        (manager.reviewSwitch, manager.lovePoint) = (0, 26900);
        // With the switch reset, 26900 + 300 = 27200 is held to 27038, and the level climbs to the
        // max of 30.
        manager.ReviewBonus();
        Assert.Equal((27038, 30), (manager.lovePoint, manager.playerLevel));
    }

    [Fact]
    public void ReviewOpensTheDeveloperPage()
    {
        manager.Review();
        Assert.Equal(1, Printed("[browser] opens https://play.google.com/store/apps/developer?id=ExampleDeveloper"));
    }

    [Theory]
    [InlineData(1080, 2400, 0, 0.100625, 1, 0.79875)]
    [InlineData(1080, 1620, 0.077465, 0, 0.84507, 1)]
    public void TheCameraLetterboxesATallerOrWiderScreenThenRemovesItself(int width, int height, double x, double y, double w, double h)
    {
        (Screen.width, Screen.height) = (width, height);
        // Screen is static and shared by all tests, so the default size is put back once the scene
        // has started.
        Start();
        (Screen.width, Screen.height) = (1080, 1920);
        GameObject camera = GameObject.Find("Main Camera");
        Rect rect = camera.GetComponent<Camera>().rect;
        // The view is centred: x = (1 - width) / 2, e.g. (1 - 0.84507) / 2 = 0.077465, and for the
        // taller screen y = (1 - 0.79875) / 2 = 0.100625.
        Assert.Equal(x, rect.x, 0.001);
        Assert.Equal(y, rect.y, 0.001);
        Assert.Equal(w, rect.width, 0.001);
        Assert.Equal(h, rect.height, 0.001);
        Assert.Null(camera.GetComponent<UICamera>());
    }

    [Fact]
    public void EveryUnlockedAreaHasAnEventAtEveryLevel()
    {
        for (int level = 1; level <= manager.playerLevelMax; level++)
        {
            for (int area = 0; area < manager.areaLv.Length; area++)
            {
                // Sheet i holds the events of area i; an area counts only from its areaLv level,
                // so level 1 checks area 1 alone and level 12 checks all five.
                Assert.True(manager.areaLv[area] > level || events.entityEventList.sheets[area].list.Any(e => e.LvMin <= level && level <= e.LvMax));
            }
        }
    }
}
