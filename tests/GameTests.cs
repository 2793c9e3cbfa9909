/*
 * Drives the whole game through a Host, the way a player would. Each test first points the static
 * DataController.FILE_PATH at a new temporary file, optionally fills it with a BinaryFormatter
 * save, and only then builds the Host, which loads or writes that file. Commands such as levels,
 * play, click, wait, pause and menu return the screen as text, which the tests match. The tests
 * also read the static state the game leaves behind: GameManager.level, LevelManager.instance and
 * DataController.saveData. Play walks through the level selector, which shows three levels a page.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using Xunit;

// The game's state is static, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// What a player does, through the scene and the commands of the start.
/// </summary>
public class GameTests
{
    // A new save file in a folder of its own, and the game's scene loaded on it.
    public static Host Start(object saved = null)
    {
        // Each call gets a fresh temporary folder, so no save from an earlier test is seen.
        // FILE_PATH is static, so the new path holds for everything that runs afterwards.
        DataController.FILE_PATH = Path.Combine(Directory.CreateTempSubdirectory().FullName, "save.sav");
        // With no saved object, no file is written; the first test shows the Host then creates one
        // from the default save data.
        if (saved != null)
            using (var file = File.Create(DataController.FILE_PATH))
                new BinaryFormatter().Serialize(file, saved);
        return new Host();
    }

    /// <summary>
    /// SaveData takes the level index, the locked flag and the star count. Count 4, for example,
    /// unlocks levels 1 to 4, so the selector's second page holds only level 4.
    /// </summary>
    static LevelSaveData Unlocked(int count = 6) => new LevelSaveData { saveData = Enumerable.Range(1, count).Select(i => new SaveData(i, false, 0)).ToList() };

    public static Host Play(int level, bool unlocked = false)
    {
        Host host = Start(unlocked ? Unlocked() : null);
        host.Run("levels");
        // Levels 4 to 6 are on the second selector page. Playing a locked level leaves the
        // selector showing instead of starting the level.
        if (level > 3)
            host.Run("nextpage");
        host.Run("play " + level);
        return host;
    }

    /// <summary>
    /// Trains are the children of trainParent, listed in child order, so index 0 is the first train
    /// spawned.
    /// </summary>
    static List<Transform> Trains() => LevelManager.instance.trainParent.Cast<Transform>().ToList();

    [Fact]
    public void StartWritesOrLoadsTheSaveData()
    {
        Assert.Contains("screens: Main Screen", Start().Screen());
        Assert.True(File.Exists(DataController.FILE_PATH));
        Assert.Same(GameManager.instance.defaultSaveData, DataController.saveData);
        // In a fresh save only level 1 is open. Each entry shows its number, or lock, followed by
        // three marks: * for an earned star and - for one not earned.
        Assert.Contains("levels: 1 --- | lock --- | lock ---", Start().Run("levels"));

        var saved = Unlocked();
        saved.saveData[0].stars = 2;
        // Two stars on level 1 show as **-.
        Assert.Contains("levels: 1 **- | 2 --- | 3 ---", Start(saved).Run("levels"));

        // A file that does not hold a save falls back to the default data.
        File.WriteAllText(DataController.FILE_PATH, "not a save");
        Assert.Contains("levels: 1 --- | lock --- | lock ---", new Host().Run("levels"));
    }

    [Fact]
    public void SelectorShowsThreeEntriesAPage()
    {
        Host host = Start(Unlocked());
        host.Run("levels");
        // prevpage on the first page stays there, and nextpage on the last page stays there too.
        Assert.Contains("levels: 1 --- | 2 --- | 3 ---", host.Run("prevpage"));
        Assert.Contains("levels: 4 --- | 5 --- | 6 ---", host.Run("nextpage"));
        Assert.Contains("levels: 4 --- | 5 --- | 6 ---", host.Run("nextpage"));
        Assert.Contains("levels: 1 --- | 2 --- | 3 ---", host.Run("prevpage"));

        // A last page with fewer entries than a page holds.
        host = Start(Unlocked(4));
        host.Run("levels");
        // EndsWith shows that nothing follows the single entry on the short last page.
        Assert.EndsWith("levels: 4 ---", host.Run("nextpage"));
        Assert.EndsWith("levels: 4 ---", host.Run("nextpage"));
    }

    [Fact]
    public void PlayBuildsTheLevelAndSpawnsItsTrains()
    {
        Host host = Start();
        host.Run("levels");
        // Level 2 is locked in a fresh save, so play 2 stays on the selector.
        Assert.Contains("screens: Level Selector", host.Run("play 2"));

        host = Play(2, true);
        Tile[,] tiles = GameManager.level.tiles;
        Assert.Equal(9, tiles[1, 1].track.layer);
        // Same shows the track piece still shares the manager's material. Reading
        // Renderer.material would have given it a copy instead.
        Assert.Same(host.levelManager.trackInteractable, tiles[1, 1].track.transform.GetChild(0).GetComponent<Renderer>().sharedMaterial);
        Assert.True(tiles[1, 2].track.transform.rotation.y != 0);
        Assert.Equal(TileType.MainStation, tiles[0, 1].type);
        Assert.Equal(GameManager.level.spawnPoint, tiles[0, 1].position);
        Assert.Contains("levers: 3x", host.Screen());

        // The first train appears about three seconds in, at the main station on [0, 1].
        Assert.Contains("train: Blue Fast Train at [0, 1]", host.Run("wait 3.1"));
        Assert.Single(Trains());
        host.Run("wait 4");
        // Four seconds later a second train has spawned. The speeds are listed in spawn order, and
        // the second train is red.
        Assert.Equal(new[] { 7f, 3f }, Trains().Select(t => t.GetComponent<Train>().speed));
        Assert.Same(host.levelManager.trainMaterials.GetMaterial(TrainColor.Red), Trains()[1].GetComponent<MeshRenderer>().sharedMaterial);
    }

    [Fact]
    public void TrainsRunAndTurnOnCurves()
    {
        Host host = Play(1);
        // Level 1's curve on [1, 1] leads onto empty ground, as RuleTests shows. Clicking it
        // before the first train arrives lets the train go on.
        host.Run("click 1 1");
        Assert.Contains("train: Red Normal Train at [0, 1]", host.Run("wait 3.1"));
        // The train spawns facing +x. After 1.5 s it is on [1, 2] facing +z, so it turned on the
        // curve.
        Assert.True(Trains()[0].forward == Vector3.right);
        Assert.Contains("train: Red Normal Train at [1, 2]", host.Run("wait 1.5"));
        Assert.True(Trains()[0].forward == Vector3.forward);
    }

    [Fact]
    public void ClickTurnsASwitchAndUsesALever()
    {
        Host host = Play(5, true);
        Transform piece = GameManager.level.tiles[1, 1].track.transform.GetChild(0);
        Quaternion before = piece.rotation;
        // A click on [1, 0] uses no lever.
        Assert.Contains("levers: 3x", host.Run("click 1 0"));
        Assert.Contains("levers: 2x", host.Run("click 1 1"));
        // A second click while the piece is still turning uses no lever either.
        Assert.Contains("levers: 2x", host.Run("click 1 1"));
        host.Run("wait 1");
        // One second in, the piece is part way round its turn.
        Assert.InRange(piece.right.x, -0.8f, -0.6f);
        host.Run("wait 1");
        // After two seconds its right axis is the old back axis: a quarter turn. A train entering
        // along that axis now leaves along forward.
        Assert.True(piece.right == before * Vector3.back);
        Assert.True(GameManager.level.tiles[1, 1].track.GetComponent<Interactable>().getNextDirection(piece.right) == piece.forward);
        Assert.Contains("levers: 1x", host.Run("click 2 1"));
        Assert.Contains("levers: 0x", host.Run("click 1 1"));
        // With no levers left, clicking [2, 1] no longer turns it, so its forward axis is
        // unchanged.
        host.Run("wait 2.1");
        Quaternion turned = GameManager.level.tiles[2, 1].track.transform.GetChild(0).rotation;
        host.Run("click 2 1");
        host.Run("wait 1");
        Assert.True(GameManager.level.tiles[2, 1].track.transform.GetChild(0).forward == turned * Vector3.forward);
    }

    [Fact]
    public void CrashStopsTrainsAndSpawns()
    {
        Host host = Play(2, true);
        // After 3.2 s the first train exists. The click sends it into a crash within half a
        // second.
        host.Run("wait 3.2");
        host.Run("click 1 1");
        Assert.Contains("screens: Crash Screen", host.Run("wait 0.5"));
        Vector3 at = Trains()[0].position;
        // After the crash, six seconds bring no new train and no movement.
        host.Run("wait 6");
        Assert.Single(Trains());
        Assert.Equal(at, Trains()[0].position);

        host = Play(3, true);
        // Level 3 crashes with no clicks at all, with two trains on the track.
        Assert.Contains("screens: Crash Screen", host.Run("wait 12"));
        Assert.Equal(2, Trains().Count);
        // The line break right after Main Screen shows that no other screen is still listed.
        Assert.Contains("screens: Main Screen" + Environment.NewLine, host.Run("menu"));
    }

    [Fact]
    public void WrongStationStopsTrains()
    {
        Host host = Play(2, true);
        // With no clicks, a train on level 2 reaches the wrong station within 12 s, and the second
        // train then stays still.
        Assert.Contains("screens: Wrong Station Screen", host.Run("wait 12"));
        Vector3 at = Trains()[1].position;
        host.Run("wait 1");
        Assert.Equal(at, Trains()[1].position);
    }

    [Fact]
    public void WinShowsStarsAndSavesProgress()
    {
        Host host = Play(1);
        host.Run("click 1 1");
        // One click on level 1 earns all three stars.
        string screen = host.Run("wait 6");
        Assert.Contains("screens: Win Screen", screen);
        Assert.Contains("stars: ***", screen);
        Assert.Contains("levels: 1 *** | 2 --- | lock ---", host.Run("levels"));
        // A new Host reads the file again and shows the same stars and the unlocked level 2, so
        // the win was saved.
        Assert.Contains("levels: 1 *** | 2 --- | lock ---", new Host().Run("levels"));
    }

    [Fact]
    public void PauseHaltsTrainsAndSpawning()
    {
        Host host = Play(1);
        host.Run("pause");
        // Paused from the start, four seconds spawn no train, so the spawn timer waits as well.
        Assert.Contains("screens: Pause Screen", host.Run("wait 4"));
        Assert.Empty(Trains());
        host.Run("continue");
        host.Run("wait 0.5");
        Vector3 at = Trains()[0].position;
        host.Run("pause");
        host.Run("wait 1");
        Assert.Equal(at, Trains()[0].position);
        host.Run("continue");
        host.Run("wait 0.5");
        Assert.NotEqual(at, Trains()[0].position);
    }

    [Fact]
    public void RestartNextMenuAndQuit()
    {
        Host host = Play(1);
        host.Run("click 1 1");
        host.Run("wait 6");
        // next clears every screen and loads the following level, here with levelIndex 1.
        Assert.Contains("screens: none", host.Run("next"));
        Assert.Equal(1, GameManager.level.levelIndex);
        host.Run("wait 3.1");
        // restart removes the train that had spawned.
        Assert.DoesNotContain("train:", host.Run("restart"));
        Assert.Contains("screens: Main Screen", host.Run("menu"));
        host.Run("levels");
        host.Run("play 2");
        host.Run("pause");
        Assert.Contains("screens: Main Screen" + Environment.NewLine, host.Run("menu"));
        // The save file is deleted before quit. Reading level 2 as unlocked afterwards shows that
        // quit writes the save again.
        File.Delete(DataController.FILE_PATH);
        host.Run("quit");
        Assert.True(Engine.hasQuit);
        Assert.False(DataController.loadSaveData().saveData[1].locked);

        // next on level 6, the last level, goes back to the level selector.
        Assert.Contains("screens: Level Selector", Play(6, true).Run("next"));
    }

    [Fact]
    public void WheelSendsItsClampedMotion()
    {
        Host host = Start();
        // Holding up for 0.1 s gives 0.05. Longer holds stop at 0.25 up or -0.25 down.
        Assert.Contains("motion: 0.05", host.Run("hold up 0.1"));
        Assert.Contains("motion: 0.25", host.Run("hold up 1"));
        Assert.Contains("motion: -0.25", host.Run("hold down 2"));
    }
}
