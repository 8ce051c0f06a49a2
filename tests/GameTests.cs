/*
 * Exercises the hex-board merging game from start to finish. Each test starts the scene through
 * Play, often from a save string of cell=value pairs, and feeds input with Scene.Run. It then
 * compares the model in Calculate.hexagons with the drawn board, the labels, the save file and the
 * undo tags. Static script state is shared, so every test begins with Play.Start or Play.Load,
 * which reset it.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class GameTests
{
    //竖列2（0,12,18,15,6）两个2相邻可合并
    const string Save = "0=2 12=2 6=4 2=8";
    //满盘且三个方向都没有相等的相邻格
    static readonly int[] Full = { 8, 2, 4, 2, 8, 2, 4, 2, 8, 2, 4, 2, 4, 8, 4, 8, 4, 8, 2 };

    [Fact]
    public void NewGameShowsTwoTilesAndScoreZero()
    {
        // With no cells argument no save file is written, so the scene opens a fresh game.
        Play.Start();
        Assert.Equal(2, Play.Tiles);
        Assert.All(Calculate.hexagons.Where(h => h.value > 0), h => Assert.Contains(h.value, new[] { 2, 4 }));
        Assert.Equal(Play.Board(), Play.Shown());
        Assert.Equal("0", UiManager.Get.Score.text);
        Assert.Equal("0", Play.Text("Canvas/Top"));
    }

    [Fact]
    public void SwipeMovesMergesScoresAddsTilesAndSaves()
    {
        Play.Start("18=2 6=2 10=4 2=8");
        // A short 20,20 drag must leave the board untouched; the assertion lists the same four
        // tiles ordered by index.
        Scene.Run("swipe 20 20");
        Assert.Equal("2=8 6=2 10=4 18=2", Play.Board());
        // A swipe up slides column 0,12,18,15,6: the 2s at 18 and 6 merge into a 4 at cell 0,
        // three tiles remain and two new ones make five, and the score gains the merged 4.
        Scene.Run("swipe 0 300");
        Assert.Equal(new[] { 4, 8, 4 }, new[] { 0, 2, 10 }.Select(i => Calculate.hexagons[i].value));
        Assert.Equal(5, Play.Tiles);
        Assert.Equal(Play.Board(), Play.Shown());
        Assert.Equal("4", UiManager.Get.Score.text);
        Assert.Contains("sound: combine", Play.Output.ToString());
        // The save written after the move must equal the snapshot Calculate builds.
        Assert.Equal(Calculate.GetRecord(), Record.record.Read());
    }

    [Fact]
    public void CameraGrowsOnlyOnNarrowerScreens()
    {
        Play.Start(width: 1080, height: 2340);
        // 13.1625 is 10.8 × 2340 / 1920, so the narrower 1080x2340 screen widens the view while
        // 1920 keeps the base size.
        Assert.Equal(13.1625f, Camera.main.orthographicSize, 3);
        Play.Start(width: 1080, height: 1920);
        Assert.Equal(10.8f, Camera.main.orthographicSize, 3);
    }

    /// <summary>
    /// First row: four 2s with head true give two 4s, not an 8. Second row: with head false the
    /// tiles pack toward cell 6, and the new 4 stays apart from the 4 moved from 18. Third row: a
    /// column with no equal neighbours, already at the head, moves nothing.
    /// </summary>
    [Theory]
    [InlineData("0=2 12=2 18=2 15=2", Calculate.Direction.Up, true, "0=4 12=4", 3)]
    [InlineData("0=2 12=2 18=4 4=8", Calculate.Direction.Up, false, "4=8 6=4 15=4", 3)]
    [InlineData("0=2 12=4 18=2 10=8", Calculate.Direction.Up, true, "0=2 10=8 12=4 18=2", 0)]
    public void LinesSlideAndMergeOnce(string cells, Calculate.Direction dir, bool head, string after, int moving)
    {
        Play.Start(cells);
        Calculate.AllWay(dir, head);
        Assert.Equal(after, Play.Board());
        Assert.Equal(moving, Manager.MovingCount);
        // A new tile may be created only after at least one tile moved.
        Assert.Equal(moving > 0, Manager.AgreeCreate);
    }

    [Fact]
    public void GameIsOverOnlyWhenFullWithNoEqualNeighbours()
    {
        Play.Start();
        //一对相等的邻格：竖线、左上线、右上线；再一个空格
        foreach (var change in new[] { new int[0], new[] { 10, 9 }, new[] { 0, 1 }, new[] { 11, 10 }, new[] { 18 } })
        {
            for (int i = 0; i < Manager.Count; i++)
            {
                // A pair entry sets both cells to 16 to make equal neighbours, the single entry
                // empties cell 18, and other cells take Full.
                Calculate.hexagons[i].value = change.Contains(i) ? (change.Length == 1 ? 0 : 16) : Full[i];
            }
            // Only the unchanged full board counts as over.
            Assert.Equal(change.Length == 0, Calculate.IsGameOver());
        }
    }

    [Fact]
    public void CreateAddsTwoTilesWhileTwelveCellsAreEmpty()
    {
        Play.Start();
        foreach (var (tiles, added) in new[] { (7, 2), (8, 1) })
        {
            for (int i = 0; i < Manager.Count; i++)
            {
                Calculate.hexagons[i].value = i < tiles ? 8 : 0;
            }
            Calculate.Create();
            // Seven filled cells get two new tiles and eight get one, while the 8s already placed
            // stay untouched.
            Assert.Equal(tiles + added, Play.Tiles);
            Assert.All(Calculate.hexagons.Take(tiles), h => Assert.Equal(8, h.value));
        }
    }

    [Fact]
    public void UndoKeepsTheLastThreeRecords()
    {
        Play.Start();
        for (int score = 1; score <= 4; score++)
        {
            Calculate.Score = score;
            // The score is set first, so each temporary record, then committed, carries it.
            WithdrawTag.Get.AddTempRecord();
            WithdrawTag.Get.AddRecord();
        }
        Assert.Equal(3, Play.RedTags);
        // Records come back newest first; index 19 holds the score, and the oldest of the four,
        // score 1, was dropped.
        Assert.Equal(new[] { 4, 3, 2 }, Enumerable.Range(0, 3).Select(_ => WithdrawTag.Get.ReadRecord()[19]));
        // Once the three kept records are read, the next read returns null.
        Assert.Null(WithdrawTag.Get.ReadRecord());
        Assert.Equal(0, Play.RedTags);
    }

    [Fact]
    public void SaveOfThreeTilesStartsANewGame()
    {
        // Here the save is ignored and new tiles are 2 or 4, so no 8 remains.
        Play.Start("0=8 1=8 2=8");
        Assert.Equal(2, Play.Tiles);
        Assert.DoesNotContain(Calculate.hexagons, h => h.value == 8);
    }

    [Fact]
    public void SavedGameResumesAndBestScoreRises()
    {
        // The extra text adds Score and Top keys after the cell lines.
        Play.Start(Save, "Score=100\nTop=102\n");
        Assert.Equal("0=2 2=8 6=4 12=2", Play.Shown());
        Assert.Equal("100", UiManager.Get.Score.text);
        Assert.Equal("102", Play.Text("Canvas/Top"));
        // Merging the two 2s adds 4 to 100, and 104 passes the stored best of 102, so Top follows
        // it.
        Scene.Run("swipe 0 300");
        Assert.Equal("104", Play.Text("Canvas/Top"));
        string board = Play.Board();
        // Reloading in the same directory must restore the board, score and best from what the
        // move saved.
        Play.Load();
        Assert.Equal(board, Play.Shown());
        Assert.Equal("104", UiManager.Get.Score.text);
        Assert.Equal("104", Play.Text("Canvas/Top"));
    }

    [Fact]
    public void WithdrawTakesBackMovesUntilNoneIsLeft()
    {
        Play.Start(Save);
        string start = Play.Board();
        Scene.Run("swipe 0 300");
        string first = Play.Board(), score = UiManager.Get.Score.text;
        Scene.Run("swipe 0 -300");
        Assert.Equal(2, Play.RedTags);
        Scene.Run("withdraw");
        Assert.Equal(first, Play.Board());
        Assert.Equal(first, Play.Shown());
        Assert.Equal(score, UiManager.Get.Score.text);
        Assert.Equal(1, Play.RedTags);
        Scene.Run("withdraw");
        // The third withdraw has no record left and changes nothing, so the starting board stays.
        Scene.Run("withdraw");
        Assert.Equal(start, Play.Shown());
        Assert.Equal("0", UiManager.Get.Score.text);
    }

    [Fact]
    public void GameOverPanelRestartsTheGame()
    {
        // Full written as a save gives a board with no moves, so the game-over panel shows on
        // load.
        Play.Start(string.Join(" ", Full.Select((value, i) => $"{i}={value}")));
        Assert.True(Scene.InView("Canvas/GameOverReset"));
        Scene.Run("over");
        Assert.False(Scene.InView("Canvas/GameOverReset"));
        Assert.Equal(2, Play.Tiles);
        Assert.Equal("0", UiManager.Get.Score.text);
        // Restart also writes the zeroed score back to the save file.
        Assert.Contains("Score=0", File.ReadAllText("PlayerPrefs.txt"));
    }

    [Fact]
    public void MenuResetAsksToConfirmAndIgnoresSwipes()
    {
        Play.Start(Save);
        Scene.Run("swipe 0 300");
        string board = Play.Board();
        Scene.Run("menu");
        // With the menu open this swipe must be ignored; the board is checked after the menu
        // closes.
        Scene.Run("swipe 0 -300");
        // The first reset only asks to confirm; return cancels and restores the labels.
        Scene.Run("reset");
        Assert.Equal("确认", Play.Text("Canvas/Menu/Reset/Text"));
        Assert.Equal("取消", Play.Text("Canvas/Menu/Return/Text"));
        Scene.Run("return");
        Assert.Equal("重新开始", Play.Text("Canvas/Menu/Reset/Text"));
        Assert.Equal("返回", Play.Text("Canvas/Menu/Return/Text"));
        Assert.Equal(board, Play.Shown());
        // A second reset in a row confirms: new game, zero score, no undo tags.
        Scene.Run("reset");
        Scene.Run("reset");
        Assert.Equal(2, Play.Tiles);
        Assert.Equal(Play.Board(), Play.Shown());
        Assert.Equal("0", UiManager.Get.Score.text);
        Assert.Equal(0, Play.RedTags);
        Scene.Run("return");
        Assert.False(Scene.InView("Canvas/Menu"));
    }

    [Fact]
    public void VolumeIsAppliedAndRestored()
    {
        Play.Start(Save);
        Scene.Run("menu");
        Scene.Run("volume 0.3");
        Scene.Run("return");
        Scene.Run("swipe 0 300");
        // The slider value reaches the sound of the next merge.
        Assert.Contains("sound: combine, volume 0.3", Play.Output.ToString());
        Play.Load();
        Assert.Equal(0.3f, GameObject.Find("Canvas/Menu/Sound/Slider").GetComponent<Slider>().value);
        Assert.Equal(0.3f, Manager.Get.source.volume);
    }

    [Fact]
    public void BoardTurnsAndSwipesFollowIt()
    {
        Play.Start(Save);
        Scene.Run("menu");
        Record.record.ChangeDirection(false);
        // One frame after turning, the view is only part way to its 30 degree turn.
        Engine.Frame();
        Assert.Equal(1.7f, Manager.Get.View.localEulerAngles.z, 3);
        Scene.Run("return");
        Assert.Equal(30f, Manager.Get.View.localEulerAngles.z);
        // Each tile's number turns back by 30 degrees so it stays upright on the turned board.
        Assert.All(Play.Mobiles, mobile => Assert.Equal(-30f, mobile.number.transform.localEulerAngles.z));
        //沿转过的竖线向上
        Scene.Run("swipe -150 260");
        // The drag -150,260 points about 30 degrees left of straight up (150/260 ≈ tan 30°), along
        // the turned column, so it acts as up.
        Assert.Equal(new[] { 4, 4 }, new[] { 0, 12 }.Select(i => Calculate.hexagons[i].value));
        Assert.Equal(Play.Board(), Play.Shown());
        // The turn is saved, so after reload the view and Manager.Euler start at 30.
        Play.Load();
        Assert.Equal(30f, Manager.Get.View.localEulerAngles.z);
        Assert.Equal(30f, Manager.Get.Euler);
    }
}
